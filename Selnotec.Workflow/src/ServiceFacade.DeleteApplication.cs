/*
 * Deletes an application for an administrator: reads its number from the payload input, has the
 * applications manager delete it using the main database and the application data path, then
 * echoes back any client mutation id.
 */
using System;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;

using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteApplication( WorkflowUserIdentity viewer, dynamic payload )
        {
            // Checked before the payload is read, so a non-administrator triggers no lookup or
            // deletion.
            if ( !viewer.IsAdministrator )
            {
                throw new UnauthorizedAccessException("Application deletion not authorized.");
            }                      

            int appNumber = GetApplicationNumber(payload.args.input);
            // Null when the input has no clientMutationId.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string) payload.args.input.clientMutationId : null;
        
            var appMgr = new ApplicationsManager(mainDataBaseProviderName, mainDataBaseConnectionString);

            appMgr.DeleteApplication(appNumber, settings.ApplicationDataPath);

            return new
            {
                clientMutationId = clientMutationId
            };
        }
    }
}
