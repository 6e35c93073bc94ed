using System;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CancelAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            int num;
            int num2;
            // The first out value becomes the schema number and the second the request number, and
            // both are echoed under those names in the result.
            GetActionNumbersFromInput(payload, out num2, out num);
            bool flag;
            WorkflowUserIdentity value = this.GetCurrentOperationUserIdentity(viewer, payload, out flag);
            WorkflowsManager workflowsManager = new WorkflowsManager(this.settings, null);
            // Access is checked before any input field is read or the cancellation runs, so a
            // refused caller gets an exception and the step is left unchanged.
            if (!viewer.HasRequestAccess(num2))
            {
                throw new UnauthorizedAccessException("Action cancellation not authorized.");
            }
            string text = (!HasProperty(payload.args, "input.clientMutationId")) ? null : ((string)payload.args.input.clientMutationId);
            // When no type is sent, the cancellation defaults to "CANCEL".
            string text2 = (!HasProperty(payload.args, "input.type")) ? "CANCEL" : ((string)payload.args.input.type);
            string text3 = (!HasProperty(payload.args, "input.exception.message")) ? null : ((string)payload.args.input.exception.message);
            string text4 = (!HasProperty(payload.args, "input.exception.source")) ? null : ((string)payload.args.input.exception.source);
            WorkflowException ex = null;
            // An error is attached only when a non-empty message is given; a source without a
            // message is ignored and null is passed.
            if (!string.IsNullOrEmpty(text3))
            {
                ex = new WorkflowException(WorkflowException.ExceptionCode.Custom, text4, text3);
            }
            workflowsManager.CancelAction(num2, num, value, text2, ex, false);
            // onBehalfOf is echoed from the input, while viewerWhenDelegating is set only when the
            // operation identity is in delegation mode.
            return new
            {
                clientMutationId = text,
                id = ServiceFacade.RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.Action, num2, num),
                requestNumber = num,
                schemaNumber = num2,
                onBehalfOf = (!HasProperty(payload.args, "input.onBehalfOf")) ? null : ((string)payload.args.input.onBehalfOf),
                viewerWhenDelegating = (!value.IsDelegationMode) ? null : ((UserIdentity)value).Username
            };
        }
    }
}
