/*
 * Cancels the pending actions of one named activity on a request and reports what was cancelled.
 * It reads its inputs from payload.args.input, checks them, and asks the engine manager to do the
 * cancellation. It returns the cancelled action ids as global ids, along with the client's
 * mutation id and any on-behalf-of or delegation details.
 */
using System;
using System.Collections.Generic;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CancelRequestActionsByName(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool isOnBehalfOf;
            // The engine and the delegatedTo result use this resolved identity, while the access
            // check below uses the viewer.
            WorkflowUserIdentity operationUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out isOnBehalfOf);
            if (!HasProperty(payload.args, "input.requestNumber"))
                throw new ArgumentException("A request number is required.");
            var requestNumber = (int)payload.args.input.requestNumber;
            if (!viewer.HasRequestAccess(requestNumber))
                throw new UnauthorizedAccessException("Action cancellation not authorized.");

            if (!HasProperty(payload.args, "input.activityName") || string.IsNullOrEmpty((string)payload.args.input.activityName))
                throw new ArgumentException("An activity name is required.");
            var activityName = (string)payload.args.input.activityName;

            var clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            // When no type is given, the cancellation type defaults to "CANCEL".
            var type = HasProperty(payload.args, "input.type") ? (string)payload.args.input.type : "CANCEL";
            var exceptionMessage = HasProperty(payload.args, "input.exception.message") ? (string)payload.args.input.exception.message : null;
            var exceptionSource = HasProperty(payload.args, "input.exception.source") ? (string)payload.args.input.exception.source : null;

            var mgr = new Engine.WorkflowsManager(settings, null);

            Engine.WorkflowException workflowException = null;
            // An exception is passed only when a message is given; a source with no message is
            // dropped, and the code is always the enum's default value.
            if (!string.IsNullOrEmpty(exceptionMessage))
                workflowException = new Engine.WorkflowException(default(Engine.WorkflowException.ExceptionCode), exceptionSource, exceptionMessage);

            // The engine returns request-relative action ids, so each one is turned into a global
            // id scoped by the request number.
            List<int> actionCancelled = mgr.CancelActions(requestNumber, activityName, operationUserIdentity, type, workflowException);
            var idCancelled = new List<string>();
            foreach (var id in actionCancelled)
                idCancelled.Add(RelativeIdToGlobalId(WorkflowSchemaTypes.Action, requestNumber, id));

            string onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null;
            // delegatedTo is filled only when IsDelegationMode is exactly true; null or false
            // gives null.
            return new
            {
                mutationId = clientMutationId,
                pendingInstancesCancelled = idCancelled,
                onBehalfOf = onBehalfOf,
                delegatedTo = (operationUserIdentity.IsDelegationMode == true) ? operationUserIdentity.Username : null,
            };
        }
    }
}
