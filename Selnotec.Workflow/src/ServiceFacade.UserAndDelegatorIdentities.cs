/*
 * Resolves which user a service operation acts on and which delegator a caller may act for,
 * loading identities from the read-only database and rejecting unknown, archived, inactive or
 * disallowed cases with InvalidOperationException. The operation-user lookups reuse the viewer
 * when the requested user is the viewer and otherwise load a new identity; their out flag is the
 * input HasViewerAccessToUser expects. The username-based delegator lookup turns the name into an
 * id and then calls the id-based overload, so both paths share one set of checks. The four lookups
 * trace entry, throws and return values through GetTrace, while the access check and GetServer do
 * not trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        /// <summary>
        /// Matches by id only. With viewer id 7, a userId of 7 returns the viewer object without a
        /// database query and sets the flag true; a userId of 9 loads a new identity and throws if
        /// it is not identified.
        /// </summary>
        private WorkflowUserIdentity GetCurrentOperationUserIdentity(WorkflowUserIdentity viewer, int userId, out bool isSameAsViewer)
        {
            // The out parameter is logged as null because it has no value yet on entry.
            TraceMethod traceMethod = GetTrace("GetCurrentOperationUserIdentity", new List<KeyValuePair<string, object>>()
      {
        new KeyValuePair<string, object>("viewer", viewer),
        new KeyValuePair<string, object>(nameof (userId), userId),
        new KeyValuePair<string, object>(nameof (isSameAsViewer), null)
      });
            traceMethod.TraceEnter();
            WorkflowUserIdentity userInfo;
            if (viewer.UserId != userId)
            {
                userInfo = new WorkflowUserIdentity(userId, readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
                if (!userInfo.IsIdentified)
                {
                    InvalidOperationException operationException = new InvalidOperationException("The user ID does not exist.");
                    traceMethod.TraceThrow(operationException);
                    throw operationException;
                }
            }
            else
                userInfo = viewer;
            // The flag comes from the resolved identity's id, not from which branch ran.
            isSameAsViewer = viewer.UserId == userInfo.UserId;
            traceMethod.TraceReturnValue(userInfo);
            return userInfo;
        }

        /// <summary>
        /// Matches by name. A null or empty userName falls back to the viewer. The comparison
        /// ignores case, so "ABC" and "abc" both reuse the viewer.
        /// </summary>
        private WorkflowUserIdentity GetCurrentOperationUserIdentity(WorkflowUserIdentity viewer, string userName, out bool isSameAsViewer)
        {
            TraceMethod traceMethod = GetTrace("GetCurrentOperationUserIdentity", new List<KeyValuePair<string, object>>()
      {
        new KeyValuePair<string, object>("viewer", viewer),
        new KeyValuePair<string, object>(nameof (userName), userName),
        new KeyValuePair<string, object>(nameof (isSameAsViewer), null)
      });
            traceMethod.TraceEnter();
            WorkflowUserIdentity userInfo;
            if (!string.IsNullOrEmpty(userName) && !string.Equals(viewer.Username, userName, StringComparison.InvariantCultureIgnoreCase))
            {
                // The domain-prefix setting goes to the constructor, so the stored name it matches
                // can differ from the raw userName string.
                userInfo = new WorkflowUserIdentity(userName, readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString, settings.ApplicationSecurityRemoveDomainPrefix);
                if (!userInfo.IsIdentified)
                {
                    InvalidOperationException operationException = new InvalidOperationException("The username does not exist.");
                    traceMethod.TraceThrow(operationException);
                    throw operationException;
                }
            }
            else
                userInfo = viewer;
            // Because this compares ids, a name that differs from the viewer's text but loads the
            // viewer's id still yields true.
            isSameAsViewer = viewer.UserId == userInfo.UserId;
            traceMethod.TraceReturnValue(userInfo);
            return userInfo;
        }

        /// <summary>
        /// The checks run in a fixed order. The setting and self-delegation tests need no database,
        /// so they run before the identity is loaded. The account-state tests then run in turn, and
        /// the first failing one decides the message.
        /// </summary>
        private WorkflowDelegatedUserIdentity GetDelegatorIdentity(int delegatorId, int delegateeId)
        {
            TraceMethod traceMethod = GetTrace("GetDelegatorIdentity", new List<KeyValuePair<string, object>>()
      {
        new KeyValuePair<string, object>(nameof (delegatorId), delegatorId),
        new KeyValuePair<string, object>(nameof (delegateeId), delegateeId)
      });
            traceMethod.TraceEnter();
            if (!settings.PortalEnableDelegation)
            {
                InvalidOperationException operationException = new InvalidOperationException("Delegation service is disabled.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            // Equal ids are rejected before any lookup. For example, 5 and 5 throws here, while 5
            // and 6 goes on to the load.
            if (delegatorId == delegateeId)
            {
                InvalidOperationException operationException = new InvalidOperationException("Delegation to itself is not supported.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            WorkflowDelegatedUserIdentity delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegatorId, delegateeId, readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            if (!delegatedUserIdentity.IsIdentified)
            {
                InvalidOperationException operationException = new InvalidOperationException("The delegator is not a valid user.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            if (delegatedUserIdentity.Archived)
            {
                InvalidOperationException operationException = new InvalidOperationException("The delegator account is archived.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            if (!delegatedUserIdentity.Active)
            {
                InvalidOperationException operationException = new InvalidOperationException("The delegator account is inactive.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            // An identified, active delegator with an empty participant list still fails, because
            // the pair has no delegation in force.
            if (delegatedUserIdentity.Participants.Count == 0)
            {
                InvalidOperationException operationException = new InvalidOperationException("There are no active delegations.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            traceMethod.TraceReturnValue(delegatedUserIdentity);
            return delegatedUserIdentity;
        }

        /// <summary>
        /// The name is resolved here, but every delegation rule is applied by the id-based
        /// overload. That includes the self-delegation test, which then runs against the resolved
        /// id.
        /// </summary>
        private WorkflowDelegatedUserIdentity GetDelegatorIdentity(string delegatorUserName, int delegateeId)
        {
            TraceMethod traceMethod = GetTrace("GetDelegatorIdentity", new List<KeyValuePair<string, object>>()
      {
        new KeyValuePair<string, object>("delegatorUserName", delegatorUserName),
        new KeyValuePair<string, object>(nameof (delegateeId), delegateeId)
      });
            traceMethod.TraceEnter();
            if (!settings.PortalEnableDelegation)
            {
                InvalidOperationException operationException = new InvalidOperationException("Delegation service is disabled.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }
            WorkflowUserIdentity userIdentity = new WorkflowUserIdentity(delegatorUserName, readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString, settings.ApplicationSecurityRemoveDomainPrefix);
            if (!userIdentity.IsIdentified)
            {
                InvalidOperationException operationException = new InvalidOperationException("The username does not exist.");
                traceMethod.TraceThrow(operationException);
                throw operationException;
            }

            // This call checks the delegation setting a second time, so a change to either
            // overload's checks affects both entry points.
            WorkflowDelegatedUserIdentity delegatedUserIdentity = GetDelegatorIdentity(userIdentity.UserId, delegateeId);
            traceMethod.TraceReturnValue(delegatedUserIdentity);
            return delegatedUserIdentity;
        }

        /// <summary>
        /// Grants access in three cases: an administrator not acting as a member, the viewer
        /// themselves, or a user in delegation mode whose DelegatedUserId is the viewer.
        /// </summary>
        private static bool HasViewerAccessToUser(WorkflowUserIdentity viewer, bool viewerAsMember, WorkflowUserIdentity user, bool isArgUserSameAsViewer)
        {
            // Passing viewerAsMember as true removes the administrator override, and the rules
            // below apply as for any other viewer.
            if (viewer.IsAdministrator && !viewerAsMember)
                return true;
            if (isArgUserSameAsViewer)
                return true;
            // For example, viewer 7 may see user 9 only if user 9 is in delegation mode with
            // DelegatedUserId 7.
            return user.IsDelegationMode && viewer.UserId == user.DelegatedUserId;
        }
        
        object GetServer()
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return new { version = versionInfo.FileMajorPart.ToString() + "." + versionInfo.FileMinorPart.ToString() + "." + versionInfo.FileBuildPart.ToString(), commentsEnabled = settings.PortalEnableComments, delegationEnabled = settings.PortalEnableDelegation };
        }
    }
}
