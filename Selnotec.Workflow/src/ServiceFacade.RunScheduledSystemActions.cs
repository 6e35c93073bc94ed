/*
 * Runs the scheduled system actions for the acting user, which is resolved from the caller and the
 * payload, then echoes the payload's clientMutationId and onBehalfOf back to the caller.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object RunScheduledSystemActions(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The nested input path is checked before it is read, so a missing field gives null.
            var clientMutationId = HasProperty(payload.args, "input.clientMutationId") 
                ? (string) payload.args.input.clientMutationId
                : null;

            WorkflowUserIdentity finalViewer = GetCurrentOperationUserIdentity(viewer, payload, out bool viewerSpecifiedInPayload);

            var manager = new WorkflowsManager(settings, (DataAccess)null);
            manager.RunScheduledSystemActions(finalViewer);

            var onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") 
                ? (string) payload.args.input.onBehalfOf 
                : null;

            // Viewer carries the username only when the resolved identity is in delegation mode;
            // otherwise it is null.
            return new
            {
                clientMutationId = clientMutationId,
                onBehalfOf = onBehalfOf,
                viewer = finalViewer.IsDelegationMode ? ((UserIdentity)finalViewer).Username : null
            };
        }
    }
}
