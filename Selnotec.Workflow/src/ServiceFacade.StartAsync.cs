/*
 * Traces entry on the service-host and database-installer traces, then has a DatabaseInstaller
 * carry out its steps up to stepID, and always returns null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.My.Diagnostics;
using Selnotec.My.Security.Principal;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        public async Task<object> StartAsync(object payload)
        {
            const int stepID = 7;
            // TraceOrNull gives null when method tracing is off, so each trace call is guarded.
            TraceMethod traceMethod = Traces.ServiceHostTrace.TraceOrNull(TraceLevel.Method);
            ThreadPrincipal.SetDalviVio();
            if (traceMethod != null)
            {
                traceMethod.Enter(payload);
                traceMethod.Write("Setting up RuntimePrincipal for pooled thread.");
            }

            // The same variable is reused for the installer trace.
            traceMethod = Traces.DatabaseInstallerTrace.TraceOrNull(TraceLevel.Method);
            if (traceMethod != null)
                traceMethod.Enter(payload);

            DatabaseInstaller databaseInstaller = new DatabaseInstaller();
            // StepUntil is given the constant stepID.
            databaseInstaller.StepUntil(stepID);
            return null;
        }
    }
}
