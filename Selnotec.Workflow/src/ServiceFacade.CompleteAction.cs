/*
 * Completes one workflow action and returns a summary of it. The input gives a request number and
 * either an activity name or an activity instance number. The action row is looked up and its
 * instance number read back. Completion then runs as the resolved runner, with a context built
 * from optional input parameters.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Web;
using static Selnotec.Workflow.Engine.WorkflowsManager;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        object CompleteAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersAndActivityNameFromInput(payload, out int actionSchemaNumber, out int activityInstanceNumber, out string activityName);

            var isClientMutationIdFieldPresent = HasProperty(payload.args, "input.clientMutationId");
            string actionCompletionClientMutationId = isClientMutationIdFieldPresent ? (string)payload.args.input.clientMutationId : null;
            WorkflowUserIdentity runner = GetCurrentOperationUserIdentity(viewer, payload, out bool delegationModeType);
            // Access is checked against the runner, who may differ from the viewer, before any
            // action is looked up.
            if (!viewer.HasViewerRequestAccess(actionSchemaNumber, runner)) throw new UnauthorizedAccessException("Unauthorized access to the request.");

            var workflowsManager = new WorkflowsManager(settings);

            // A non-empty activity name takes priority and selects the open action by name;
            // otherwise the input instance number is used.
            DataRow action = (!string.IsNullOrEmpty(activityName)) ? workflowsManager.GetAction(actionSchemaNumber, activityName, "open") : workflowsManager.GetAction(actionSchemaNumber, activityInstanceNumber);
            // The returned ids match the row actually found, or -1 when the field is absent.
            activityInstanceNumber = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST", -1);

            workflowsManager.CompleteAction(actionSchemaNumber, activityInstanceNumber, runner, CreateContextFromParameters(HasProperty(payload.args, "input.parameters") ? payload.args.input.parameters : null));
            // The client mutation id is echoed back, or null if absent; actionCompletedBy is set
            // only in delegation mode.
            return new
            {
                clientMutationId = actionCompletionClientMutationId,
                actionId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, actionSchemaNumber, activityInstanceNumber),
                taskInstanceId = activityInstanceNumber,
                actionSchemaId = actionSchemaNumber,
                onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null,
                actionCompletedBy = runner.IsDelegationMode ? ((UserIdentity)runner).Username : null
            };
        }
    }
}
