/*
 * Answers whether a request may be cancelled or deleted: each handler reads the request number
 * from the payload arguments, resolves the identity acting for the operation from the viewer and
 * payload, and returns that identity's permission check.
 */
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private object CanCancelRequest(
            Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestID = GetRequestNumberFromField(payload.args);
            // Super-user mode defaults to true when the arguments lack the property; only an
            // explicit false turns it off.
            bool isSuperUserMode = !HasProperty(payload.args, "isSuperUserMode")
                || (bool)payload.args.isSuperUserMode;
            bool isSameAsViewer;
            Selnotec.Workflow.Security.WorkflowUserIdentity operationUser =
                GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            var result = operationUser.CanCancelRequest(requestID, isSuperUserMode);
            return result;
        }

        private object CanDeleteRequest(
            Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestID = GetRequestNumberFromField(payload.args);
            bool isSameAsViewer;
            Selnotec.Workflow.Security.WorkflowUserIdentity operationUser =
                GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            // Deletion takes no caller flag; the engine setting decides whether managers may
            // delete real process instances.
            var result = operationUser
                .CanDeleteRequest(
                    requestID, 
                    settings.EngineAllowManagerToDeleteRealProcessInstances);
            return result;
        }
    }
}
