/*
 * Deletes one delegation for a mutation request after checking the portal setting and the input,
 * decoding the global ID, and confirming the row exists and belongs to the caller unless they are
 * an administrator.
 */
using System;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private object DeleteDelegation(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!this.settings.PortalEnableDelegation)
                throw new InvalidOperationException("Delegation service is disabled.");

            if (!HasProperty(payload.args, "input.id"))
                throw new ArgumentException("A delegation ID is required.");

            // The global ID is decoded against the delegation schema type and cast to int before
            // the lookup.
            var id = (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.Delegation, payload.args.input.id);
            var clientMutationId = (HasProperty(payload.args, "input.clientMutationId"))
                ? (string)payload.args.input.clientMutationId : null;
            var delegationsManager = new DelegationsManager(new DataAccess(this.settings.DatabaseProviderName, this.settings.DatabaseConnectionString));
            var ds = delegationsManager.GetDelegation(id);

            if (ds.Tables["WFDELEGATE"].Rows.Count == 0)
                throw new InvalidOperationException("The delegation does not exist.");

            // Others may delete only a delegation whose ID_USER equals their user ID; a missing
            // ID_USER is read as -1.
            if (!viewer.IsAdministrator &&
                DataAccess.GetInt32FieldValue(ds.Tables["WFDELEGATE"].Rows[0], "ID_USER", -1) != viewer.UserId)
                throw new UnauthorizedAccessException("Only administrators can delete another users' delegation.");

            delegationsManager.DeleteDelegation(id);
            // The client mutation ID is echoed back, or null when the input omitted it.
            return new { clientMutationId };
        }
    }
}
