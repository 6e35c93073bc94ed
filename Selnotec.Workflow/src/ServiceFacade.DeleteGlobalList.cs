/*
 * Handles a delete-global-list mutation by reading the list's global ID from the dynamic payload,
 * converting it to a numeric ID, deleting the list for the viewer through ListsManager, and
 * echoing the client mutation ID back.
 */
using System;
using System.Web.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteGlobalList(WorkflowUserIdentity viewer, dynamic payload) {
            int id;
            // A missing input.id throws before any database work is done.
            if (HasProperty(payload.args, "input.id"))
                id = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalList, (string)payload.args.input.id);
            else
                throw new ArgumentException("A global list ID is required.");
            // The client mutation ID is optional; if it is absent, null is returned in its place.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            var listsManager = new ListsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            listsManager.DeleteGlobalList(id, viewer);

            return new { clientMutationId };
        }
    }
}
