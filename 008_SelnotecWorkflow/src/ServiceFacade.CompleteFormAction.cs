using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using DalviVio.My.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Completes a web form step for the caller, or for a delegator when the operation runs in
        /// delegation mode, and returns the step identifiers.
        /// </summary>
        private object CompleteFormAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersAndActivityNameFromInput(payload, out int actioNum, out int actInstNum, out string actName);

            string mutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            WorkflowUserIdentity _operationUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out bool isDelegated);

            // Access is checked against the operating identity before anything is looked up or
            // submitted, so an unauthorized caller changes nothing.
            if (!viewer.HasViewerRequestAccess(actioNum, _operationUserIdentity))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }

            // -1 stands in when the looked-up action lacks ID_ACTIVITY_INST.
            var analyzer = new WorkflowsManager(settings, null);

            // the currently selected action is used (open is the default to complete a WF form)
            actInstNum = DataAccess.GetInt32FieldValue(
                string.IsNullOrEmpty(actName) ?
                    analyzer.GetAction(actioNum, actInstNum) :           // to pick the default
                    analyzer.GetAction(actioNum, actName, "open"),  // to pick based on name
                "ID_ACTIVITY_INST",
                -1);

            // validate and post the user's input
            analyzer.CompleteWebFormAction(
                actioNum,
                actInstNum,
                new ContextParameters(CreateContextFromParameters(HasProperty(payload.args, "input.parameters") ? payload.args.input.parameters : null)),
                _operationUserIdentity);

            // onBehalfOf is echoed as sent; the identity used to submit came from
            // GetCurrentOperationUserIdentity.
            string onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null;

            // processNumber carries the request number and actionNumber the resolved step
            // instance; viewerUsername is set only in delegation mode.
            return new
            {
                mutationId,
                actionGlobalId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, actioNum, actInstNum),
                actionNumber = actInstNum,
                processNumber = actioNum,
                onBehalfOf,
                viewerUsername = _operationUserIdentity.IsDelegationMode ? ((UserIdentity)_operationUserIdentity).Username : null,
            };
        }
    }
}
