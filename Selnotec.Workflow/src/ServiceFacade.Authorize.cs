/*
 * Turns a dynamic request context into a workflow user identity by checking for four credential
 * properties in a fixed order and delegating to the first one present. A context holding several
 * credentials is decided by the earliest match alone, so a scimToken hides any authUserName. Every
 * exit is traced, either with the returned identity or with the thrown exception.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Authentication;
using System.Dynamic;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private WorkflowUserIdentity Authorize(dynamic context)
        {
            string name = "Authorize";
            // The trace captures the whole context as its only argument.
            TraceMethod trace = GetTrace(name, new List<KeyValuePair<string, dynamic>>
            {
                new KeyValuePair<string, dynamic>("context", context)
            });

            trace.TraceEnter();

            // The order in which credentials are validated is important: SCIM, hook API, app, then user with impersonation

            if (HasProperty(context, "scimToken"))
            {
                // A property value that is not a string makes this dynamic cast fail with a binder
                // error instead of an AuthenticationException.
                WorkflowUserIdentity identity = AuthorizeScimToken((string)context.scimToken);

                trace.TraceReturnValue(identity);
                return identity;
            }
            else if (HasProperty(context, "hookToken"))
            {
                string hookToken = (string)context.hookToken;
                // When impersonateUserName is absent, null is passed on.
                string userName = HasProperty(context, "impersonateUserName") ? (string)context.impersonateUserName : null;
                WorkflowUserIdentity identity = AuthorizeHookToken(hookToken, userName);

                trace.TraceReturnValue(identity);
                return identity;
            }
            else if (HasProperty(context, "appClientId"))
            {
                // Unlike the hook and user branches, impersonateUserName is ignored here even when
                // present.
                WorkflowUserIdentity identity = AuthorizeApplication((string)context.appClientId);

                trace.TraceReturnValue(identity);
                return identity;
            }
            else if (HasProperty(context, "authUserName"))
            {
                string userName = (string)context.authUserName;
                string impersonateUserName = HasProperty(context, "impersonateUserName") ? (string)context.impersonateUserName : null;
                WorkflowUserIdentity identity = AuthorizeUser(userName, impersonateUserName);

                trace.TraceReturnValue(identity);
                return identity;
            }
            else
            {
                var exception = new AuthenticationException("The authentication information is missing.");

                // The exception is traced before it is thrown, so the trace records how the call
                // ended.
                trace.TraceThrow(exception);
                throw exception;
            }
        }
    }
}
