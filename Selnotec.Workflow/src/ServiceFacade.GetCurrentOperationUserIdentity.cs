/*
 * Works out which user identity an operation runs as, from the optional arguments in payload.args.
 * It starts from the viewer and may switch to a user picked by global ID or by name through the
 * overloads that take the viewer. It then may switch again to a delegator identity, picked by ID
 * or by name, either at the top level or under a nested input object. A missing or null ID becomes
 * -1 and a missing name becomes null, and these values mean "not given". Arguments that clash are
 * traced and then thrown as ArgumentException.
 */
using System;
using System.Collections.Generic;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Private Methods

        private WorkflowUserIdentity GetCurrentOperationUserIdentity(WorkflowUserIdentity viewer, dynamic payload, out bool isSameAsViewer)
        {
            // isSameAsViewer is logged as null because the out parameter has no value yet on
            // entry.
            TraceMethod trace = GetTrace("GetCurrentOperationUserIdentity", new List<KeyValuePair<string, object>>
                                         {
                                             new KeyValuePair<string, object>("viewer", viewer),
                                             new KeyValuePair<string, object>("payload", payload),
                                             new KeyValuePair<string, object>("isSameAsViewer", null)
                                         });
            trace.TraceEnter();

            dynamic input = payload.args;

            // The global ID string becomes a numeric user ID. A missing userId property and a null
            // value both give the -1 sentinel.
            int userIdNumericId = HasProperty(input, "userId")
                                      ? ((string)input.userId == null ? -1 : FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)input.userId))
                                      : -1;
            string userName = HasProperty(input, "userName") ? (string)input.userName : null;

            if (userIdNumericId != -1 && userName != null)
            {
                ArgumentException e = new ArgumentException("The user ID and userName arguments cannot both be defined.");
                trace.TraceThrow(e);
                throw e;
            }

            WorkflowUserIdentity currentUser;

            // With neither a user ID nor a user name given, the viewer is used as is. Otherwise
            // the matching overload chooses the user and sets isSameAsViewer.
            if (userIdNumericId == -1 && userName == null)
            {
                currentUser = viewer;
                isSameAsViewer = true;
            }

            else currentUser = userIdNumericId != -1
                                   ? GetCurrentOperationUserIdentity(viewer, userIdNumericId, out isSameAsViewer)
                                   : GetCurrentOperationUserIdentity(viewer, userName, out isSameAsViewer);

            int delegatorId = HasProperty(input, "onBehalfOf")
                                  ? ((string)input.onBehalfOf == null ? -1 : FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)input.onBehalfOf))
                                  : -1;

            string delegatorName = HasProperty(input, "onBehalfOfUserName") ? (string)input.onBehalfOfUserName : null;

            // Reads the onBehalfOf value nested under input.input. It is checked on its own, so it
            // may be given together with the top-level onBehalfOf.
            int inputDelegatorId = HasProperty(input, "input.onBehalfOf")
                                       ? ((string)input.input.onBehalfOf == null ? -1 : FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)input.input.onBehalfOf))
                                       : -1;

            string inputDelegatorName = HasProperty(input, "input.onBehalfOfUserName") ? (string)input.input.onBehalfOfUserName : null;

            // Only a mix of ID and name forms is rejected. Two ID forms, or two name forms, pass
            // this check.
            if (delegatorId != -1 || inputDelegatorId != -1)
            {
                if (delegatorName != null || inputDelegatorName != null)
                {
                    ArgumentException e2 = new ArgumentException("The onBehalfOf and onBehalfOfUserName arguments cannot both be defined.");
                    trace.TraceThrow(e2);
                    throw e2;
                }
            }

            // Precedence is top-level ID, then nested ID, then top-level name, then nested name.
            // For example, with both onBehalfOf and input.onBehalfOf set, only the top-level value
            // is used. The delegator is looked up with the already-resolved user's UserId, which
            // is not always the viewer's.
            if (delegatorId != -1)
            {
                currentUser = GetDelegatorIdentity(delegatorId, currentUser.UserId);
                isSameAsViewer = false;
            }

            else if (inputDelegatorId != -1)
            {
                currentUser = GetDelegatorIdentity(inputDelegatorId, currentUser.UserId);
                isSameAsViewer = false;
            }

            else if (delegatorName != null)
            {
                currentUser = GetDelegatorIdentity(delegatorName, currentUser.UserId);
                isSameAsViewer = false;
            }

            else if (inputDelegatorName != null)
            {
                currentUser = GetDelegatorIdentity(inputDelegatorName, currentUser.UserId);
                isSameAsViewer = false;
            }

            trace.TraceReturnValue(currentUser);
            return currentUser;
        }

        #endregion
    }
}
