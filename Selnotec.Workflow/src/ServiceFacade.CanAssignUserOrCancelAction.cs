/*
 * Answers two permission checks on one action named in a request payload: may a given user be
 * assigned to it, and may it be cancelled. Each check reads the process and activity numbers from
 * the payload, resolves the performer from the viewer and payload, and lets that performer's
 * identity decide.
 */
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CanAssignUserToAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processNumericId, activityNumericId;
            GetActionNumbersFromPayload(payload, out processNumericId, out activityNumericId);

            if (!HasProperty(payload.args, "assigneeId"))
            {
                throw new ArgumentException("An assignee ID is required.");
            }

            // The assignee's global ID is turned into a numeric user ID and loaded through the
            // read-only database settings.
            WorkflowUserIdentity assignee = new WorkflowUserIdentity(
                FromGlobalIdToNumericId(
                WorkflowSchemaTypes.User,
                (string)payload.args.assigneeId
                ),
                this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString
                );

            // Superuser mode is on only when input.isSuperUserMode exists and is true; otherwise
            // it is false.
            bool superUserMode =
                HasProperty(payload.args, "input.isSuperUserMode") &&
                (bool)payload.args.input.isSuperUserMode;

            bool isSameAsViewer;
            WorkflowUserIdentity performer = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            return performer
                .CanAssignUserToAction(
                    processNumericId,
                    activityNumericId,
                    assignee,
                    superUserMode
                    );
        }

        private object CanCancelAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processNumericId, activityNumericId;
            GetActionNumbersFromPayload(payload, out processNumericId, out activityNumericId);
            bool isSameAsViewer;
            WorkflowUserIdentity performer = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            // Both checks must pass: the viewer needs request access over the performer, and only
            // then is the performer asked whether it may cancel.
            return viewer.HasViewerRequestAccess(processNumericId, performer)
                && performer.CanCancelAction(processNumericId, activityNumericId);
        }
    }
}
