/*
 * Creates a workflow process definition from XPDL and returns its global ID. Optional folder and
 * source-process global IDs become numeric IDs, a fixed set of input fields plus any XPDL content
 * or URL go into a Hashtable, and ProcessDefinitionsManager builds the process. The caller's
 * clientMutationId is echoed back.
 */
using Selnotec.My;
using Selnotec.Security;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My;
using System.Collections;
using System.Collections.Generic;
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CreateProcessFromXpdl(WorkflowUserIdentity viewer, dynamic payload)
        {
            // When the key is absent, no conversion is tried and null is passed on. The same holds
            // for fromProcessId.
            int? fromFolderId = HasProperty(payload.args.input, "folderId") ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.ProcessFolder, payload.args.input.folderId) : (int?)null;
            int? fromProcessId = HasProperty(payload.args.input, "fromProcessId") ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.input.fromProcessId) : (int?)null;
            // Only these input fields are copied into the inputFields table by GetFieldsFromInput;
            // any field left off this list is not passed to the manager.
            List<string> fields = new List<string>() { "addNewParticipantsAsGlobal", "addSelfToParticipant", "addGlobalParticipantAssociations", "folderName", "name", "newVersionIfExists", "useVersionNumber", "state" };
            // HasProperty is given a dotted path here, so a missing input object also yields null
            // rather than a member access on it.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            var manager = new ProcessDefinitionsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            Hashtable inputFields = GetFieldsFromInput(fields, payload.args.input);
            // Content and URL are checked separately, so either, both or neither key may be added.
            if (HasProperty(payload.args, "input.xpdl.content"))
            {
                inputFields.Add("xpdlFileContent", (string)payload.args.input.xpdl.content);
            }
            if (HasProperty(payload.args, "input.xpdl.url"))
            {
                inputFields.Add("xpdlFileUrl", (string)payload.args.input.xpdl.url);
            }
            var processId = new int?(manager.CreateProcessFromXpdl(inputFields, viewer, fromProcessId, fromFolderId, this.settings));
            // The response echoes clientMutationId unchanged, which is null when none was sent.
            return new { clientMutationId, processId = ToGlobalId(WorkflowSchemaTypes.Process, processId) };
        }
    }
}
