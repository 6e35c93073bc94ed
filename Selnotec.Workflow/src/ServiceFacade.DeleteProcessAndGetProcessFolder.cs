/*
 * Two handlers take a viewer identity and a dynamic payload. One deletes a process definition
 * through the main database settings and returns the client's mutation id. The other reads one
 * process folder through the read-only settings and turns its first row into a response.
 */
using System.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteProcess(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processNum = GetProcessNumber(payload.args.input);

            // The mutation id is optional, so when it is absent the result still carries the
            // member, set to null.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ?
                (string)payload.args.input.clientMutationId :
                null;

            ProcessDefinitionsManager manager =
                new ProcessDefinitionsManager(mainDataBaseProviderName,
                                              mainDataBaseConnectionString);
            // The viewer and the facade settings are passed along with the process number.
            manager.DeleteProcess(processNum, viewer, settings);

            return new { clientMutationId };
        }

        private object GetProcessFolder(WorkflowUserIdentity viewer, dynamic payload)
        {
            ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(readOnlyDataBaseProviderName,
                            readOnlyDataBaseConnectionString);
            // Only these five columns are requested for the folder.
            DataSet processFolders = processFoldersManager.GetProcessFolder(GetProcessFolderNumber(payload.args), new string[] { "ID_FOLDER",
                                                                                                                  "NAME",
                                                                                                                  "DESCRIPTION",
                                                                                                                  "ID_MANAGER",
                                                                                                                  "NB_PROCESSES"}, viewer);
            // Only the first row of the first table is read, so at least one row must come back.
            return GetProcessFolderResponse(processFolders.Tables[0].DefaultView[0]);
        }
    }
}
