/*
 * Handles a create-process mutation: it converts the optional global folder and source-process ids
 * in the input to numeric ids, then passes the selected input fields, the viewer and the settings
 * to ProcessDefinitionsManager.CreateProcess. It returns the new process's global id and echoes
 * back the caller's clientMutationId.
 */
using System.Collections.Generic;
using Selnotec.My;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CreateProcess(WorkflowUserIdentity viewer, dynamic payload)
        {
            // When the property is absent, the id stays null and no conversion is attempted.
            int? folderId = HasProperty(payload.args.input, "folderId") ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.ProcessFolder, payload.args.input.folderId) : default(int?);
            int? fromProcessId = HasProperty(payload.args.input, "fromProcessId") ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.input.fromProcessId) : default(int?);

            // The field names handed to GetFieldsFromInput together with the raw input.
            List<string> fields = new List<string>
            {
                "accessLevel", "categoryNames", "description", "folderId", "folderName", "isActionDataArchived", "isBuiltInForm", "isDatabaseStorageForFiles", "isSubProcess", 
                "leadTime", "leadTimeUnit", "leadTimeUseWorkingDays", "name", "notifyRequesterOnClosure", "helpEmail", "helpText", "helpUrl", "state"
            };

            // The presence check uses the nested path, and the value is null when it is absent.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            int? processId = processDefinitionsManager.CreateProcess(
                GetFieldsFromInput(fields, payload.args.input),
                viewer,
                fromProcessId,
                folderId,
                settings
            );

            // The nullable processId is passed straight to ToGlobalId.
            return new
            {
                clientMutationId,
                id = ToGlobalId(WorkflowSchemaTypes.Process, processId)
            };
        }
    }
}
