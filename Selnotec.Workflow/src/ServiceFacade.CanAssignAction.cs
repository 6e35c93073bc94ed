/*
 * Decides whether the operation's user may assign a case activity, using the case and activity
 * numbers and a super-user flag read from a dynamic payload.
 */
namespace Selnotec.Workflow
{
    using Selnotec.Workflow.Security;

    public partial class ServiceFacade
    {
        #region RBAC

        private object CanAssignAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersFromPayload(payload, out int casNumber, out int activityNumber);
            // Super-user mode defaults to true when the payload lacks input.isSuperUserMode;
            // otherwise that value is cast to bool.
            bool isSuperUserMode = !HasProperty(payload.args, "input.isSuperUserMode") || (bool)payload.args.input.isSuperUserMode;
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);

            return operationUser.CanAssignAction(casNumber, activityNumber, isSuperUserMode);
        }
        #endregion
    }
}
