/*
 * Looks up a non-public resolver method by operation name, authorizes the caller from
 * payload.context, makes sure payload.args exists, invokes the resolver, rethrows its original
 * exception and awaits it if it returned a task.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Runs the resolver named by operation (its name, in any letter case) for the caller that
        /// Authorize finds in payload.context. The payload is { args, context } as a
        /// dictionary-backed object (ExpandoObject).
        /// </summary>
        public async Task<object> DispatchAsync(string operation, dynamic payload)
        {
            // Only methods taking exactly (WorkflowUserIdentity, object) match; a dynamic
            // parameter compiles as object. A null operation finds nothing.
            MethodInfo resolver = typeof(ServiceFacade).GetMethod(operation ?? string.Empty,
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase,
                null, new Type[] { typeof(WorkflowUserIdentity), typeof(object) }, null);
            if (resolver == null)
            {
                throw new ArgumentException("The operation " + operation + " does not exist.");
            }

            WorkflowUserIdentity viewer = Authorize(HasProperty(payload, "context") ? payload.context : new ExpandoObject());
            // Adding an empty args lets resolvers read payload.args directly; the cast requires a
            // dictionary-backed payload.
            if (!HasProperty(payload, "args"))
            {
                ((IDictionary<string, object>)payload).Add("args", new ExpandoObject());
            }

            object result;
            try
            {
                result = resolver.Invoke(this, new object[] { viewer, payload });
            }
            catch (TargetInvocationException ex)
            {
                // Surfaces the resolver's own exception with its stack trace; the following throw
                // only satisfies the compiler.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            // Async resolvers return Task<object>, awaited here; other results pass through.
            return result is Task<object> task ? await task : result;
        }
    }
}
