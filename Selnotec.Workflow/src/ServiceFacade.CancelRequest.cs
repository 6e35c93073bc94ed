/*
 * Handles a cancel-request mutation: it reads the request number and optional flags from the
 * payload's input, resolves the user the operation runs as, checks that the viewer may access that
 * request, has a WorkflowsManager cancel it, and returns an object echoing the client mutation id
 * and identifying the request.
 */
using System;

using Selnotec.Workflow.Engine;

using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Requests/CancelRequest

        private object CancelRequest(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Retreiving cancel request properties:
            var input = payload.args.input;
            int requestId = GetRequestNumberFromField(input);
            var clientMutationId = HasProperty(input, "clientMutationId")
                                    ? (string)input.clientMutationId
                                    : null;
            // Missing flags default to false, and because && short-circuits, the bool cast runs
            // only when the property exists.
            bool notifyParticipant = HasProperty(input, "notifyParticipant")
                                    && (bool)input.notifyParticipant;
            bool isSuperUserMode = HasProperty(input, "isSuperUserMode")
                                    && (bool)input.isSuperUserMode;

            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer,
                                                        payload,
                                                        out bool isSameAsViewer);

            // This check comes before the manager is created, so a caller without access gets an
            // UnauthorizedAccessException and nothing is cancelled.
            if (!viewer.HasViewerRequestAccess(requestId, operationUser))
            {
                throw new UnauthorizedAccessException(
                    "Unauthorized access to the request."
                );
            }

            var wfMgr = new WorkflowsManager(settings);
            wfMgr.CancelRequest(
                requestId,
                operationUser,
                isSuperUserMode,
                notifyParticipant,
                false,
                "CANCEL"
            );


            // onBehalfOf is echoed from the input when present, and delegator is set only when the
            // operation user is in delegation mode.
            return new
            {
                clientMutationId = clientMutationId,
                input = ToGlobalId(WorkflowSchemaTypes.Request, requestId),
                requestNumber = requestId,
                onBehalfOf = HasProperty(input, "onBehalfOf")
                                ? (string)input.onBehalfOf
                                : null,
                delegator = operationUser.IsDelegationMode
                                ? operationUser.Username
                                : null,
            };
        }
        #endregion
    }
}
