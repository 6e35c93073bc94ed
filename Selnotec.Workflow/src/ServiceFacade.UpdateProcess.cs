/*
 * Handles a process-update request: it reads the process number, optional folder and client
 * mutation id from the payload input, has a process definitions manager on the main database apply
 * the selected input fields, and returns the client mutation id with the process's global id.
 */
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region UpdateProcess

        dynamic UpdateProcess(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            int id = GetProcessNumber(payload.args.input);
            // Field names handed to GetFieldsFromInput to choose which input values reach the
            // update.
            var fields             = new List<string> { "accessLevel", "categoryNames", 
                                                        "description", "isActionDataArchived", "isBuiltInForm", "isDatabaseStorageForFiles", 
                                                        "isSubProcess", "leadTime", "leadTimeUnit", "leadTimeUseWorkingDays", "name", 
                                                        "notifyRequesterOnClosure", "helpEmail", "helpText", "helpUrl", "state" };

            // Stays null when the input has no folderId; otherwise the global id becomes a numeric
            // ProcessFolder id.
            var folderId            =  HasProperty(payload.args.input, "folderId")          ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.ProcessFolder, payload.args.input.folderId) : null;
            // Null when absent, so the response then carries a null clientMutationId.
            var clientMutationId    =  HasProperty(payload.args, "input.clientMutationId")  ? (string)payload.args.input.clientMutationId : null;

            var manager = new Selnotec.Workflow.Processes.Design.ProcessDefinitionsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            manager.UpdateProcess(GetFieldsFromInput(fields, payload.args.input), viewer, id, folderId, this.settings);

            return new 
            { 
                clientMutationId,
                process = ToGlobalId(WorkflowSchemaTypes.Process, id)
            }; 
        }

        #endregion
    }
}
