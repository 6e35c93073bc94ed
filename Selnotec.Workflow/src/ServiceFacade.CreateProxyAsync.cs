/*
 * Builds a proxy object whose single invoke member forwards a payload to InvokeAsync under a time
 * limit. CreateProxyAsync checks and applies the configuration once, then returns the delegate
 * wrapped in an anonymous object. Each later invoke call races InvokeAsync against the facade's
 * operationTimeout and either returns its result or throws a TimeoutException.
 */
using System;
using System.Collections.Generic;
using Selnotec.My.Diagnostics;
using System.Threading.Tasks;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Creates a proxy asynchronously.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <returns>A task containing the proxy.</returns>
        public async Task<dynamic> CreateProxyAsync(dynamic config)
        {
            #region Execution tracing

            const string id = nameof(CreateProxyAsync);
            var trace = GetTrace(id, new List<KeyValuePair<string, dynamic>> { new KeyValuePair<string, dynamic>(nameof(config), config) });
            trace.TraceEnter();

            #endregion

            #region Preconditions

            if (config == null)
            {
                var ex = new ArgumentException("The configuration is required.");
                trace.TraceThrow(ex);
                throw ex;
            }

            // This runs before the delegate is built, and an exception from it leaves without a
            // TraceThrow entry.
            this.Initialize(config);

            #endregion

            #region Body

            Func<dynamic, Task<dynamic>> result = async payload =>
            {
                #region Execution tracing (lambda)

                var traceLambda = GetTrace("InvokeAsyncLambda", null);
                traceLambda.TraceEnter();

                #endregion

                Task<dynamic> task = InvokeAsync(payload);

                // WhenAny does not rethrow a failure of the task, so the check below decides the
                // outcome.
                await Task.WhenAny(task, Task.Delay(this.operationTimeout));

                // IsCompleted is also true for faulted or cancelled tasks, so their exception
                // resurfaces from the await below rather than as a timeout.
                if (task.IsCompleted)
                {
                    #region Execution tracing (lambda)

                    traceLambda.TraceReturn();

                    #endregion

                    return await task;
                }
                else
                {
                    #region Execution tracing (lambda)

                    var ex = new TimeoutException("The operation has timed out.");
                    traceLambda.TraceThrow(ex);
                    throw ex;

                    #endregion
                }
            };

            #endregion

            #region Execution tracing

            trace.TraceReturn();

            #endregion

            return new { invoke = result };
        }
    }
}
