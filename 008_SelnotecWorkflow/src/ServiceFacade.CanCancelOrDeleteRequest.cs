namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private object CanCancelRequest(
            Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestID = GetRequestNumberFromField(payload.args);
            bool isSuperUserMode = !HasProperty(payload.args, "isSuperUserMode")
                || (bool)payload.args.isSuperUserMode;
            bool isOtherUser;
            Selnotec.Workflow.Security.WorkflowUserIdentity operationUser =
                GetCurrentOperationUserIdentity(viewer, payload, out isOtherUser);
            var result = operationUser.CanCancelRequest(requestID, isSuperUserMode);
            return result;
        }

        private object CanDeleteRequest(
            Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestID = GetRequestNumberFromField(payload.args);
            bool isOtherUser;
            Selnotec.Workflow.Security.WorkflowUserIdentity operationUser =
                GetCurrentOperationUserIdentity(viewer, payload, out isOtherUser);
            var result = operationUser
                .CanDeleteRequest(
                    requestID, 
                    settings.EngineAllowManagerToDeleteRealProcessInstances);
            return result;
        }
    }
}
