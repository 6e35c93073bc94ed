/*
 * Handles a request to run scheduled synchronization actions. It resolves the acting identity from
 * the viewer and payload, and throws when that resolution reports the caller as unauthorized.
 * Otherwise a WorkflowsManager built from the facade's settings completes the actions under a time
 * limit, and the optional client mutation id and on-behalf-of values are echoed back.
 */
using System.Dynamic;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Configuration;
using System.Management;
using System.Xml.Xsl;

using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Security;
using DalviVio;
using DalviVio.My;


namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Privates

        private dynamic RunScheduledSynchronizationActions(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Missing input fields yield null rather than an error, so a payload without
            // clientMutationId still runs.
            var clientMutationId =
                HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;

            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out bool isUnauthorized);

            // Throwing before the manager is created means no synchronization work starts for an
            // unauthorized caller.
            if (isUnauthorized)
            {
                throw new System.UnauthorizedAccessException("The current user is not authorized to perform this operation on behalf of the specified user.");
            }

            var manager = new WorkflowsManager(settings);
            manager.CompleteSynchronizationActionsWithTimeLimit(identity);

            var onBehalfOf =
                HasProperty(payload.args, "input.onBehalfOf")
                ? (string)payload.args.input.onBehalfOf
                : null;

            // Viewer carries the resolved username only in delegation mode and is null otherwise.
            return new
            {
                ClientMutationId = clientMutationId,
                OnBehalfOf = onBehalfOf,
                Viewer = identity.IsDelegationMode ? identity.Username : null
            };
        }
        #endregion Privates
    }
}
