/*
 * Returns one delegation record for a request, after checking that delegation is enabled, that the
 * viewer acts for themselves or is an administrator, and that the payload carries an id. The id is
 * matched against ID_DELEGATE in the read-only database, also filtered by the acting user for
 * non-administrators, and the first matching row becomes the response.
 */
#region using Directives
using System;
using System.Data;
using System.Web;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Data;
#endregion

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object GetDelegation(WorkflowUserIdentity viewer, dynamic payload)
        {
			// This check runs before any identity or payload work, so when the setting is off
			// every caller is rejected.
			if (!settings.PortalEnableDelegation)
			{
				throw new InvalidOperationException("Delegation service is disabled.");
			}

			bool isSameAsViewer = false;
			// The identity returned here, not the viewer, supplies the user id for the ownership
			// filter.
			WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            // Only viewers acting for themselves or administrators get past this check, so the
            // ownership filter below applies only to viewers acting for themselves who are not
            // administrators.
            if (!isSameAsViewer && !viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Unauthorized access to the delegation.");
            }

            int delegationId;
            if (HasProperty(payload, "args.id"))
            {
                // The payload carries a global id; the numeric id it yields is what the
                // ID_DELEGATE filter compares.
                delegationId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Delegation, payload.args.id);
            }
            else
            {
                throw new ArgumentException("The delegation ID is required.");
            }

            FilterCriteriaCollection conditions = new FilterCriteriaCollection();
            conditions.Add(new FilterCriteria("ID_DELEGATE", delegationId, ComparisonOperators.Equals));

            if (!viewer.IsAdministrator)
            {
                conditions.Add(new FilterCriteria("ID_USER", identity.UserId, ComparisonOperators.Equals));
            }

            DataView delegations = new DelegationsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString)
                .GetDelegations(1, 1, GetDelegationTableColumns(), null, conditions).Tables[0].DefaultView;
            var iterator = delegations.GetEnumerator();

            // For non-administrators, a delegation owned by someone else is filtered out, so it
            // raises the same error as an unknown id.
            if (!iterator.MoveNext())
            {
                throw new InvalidOperationException("The delegation does not exist.");
            }

            return GetDelegationResponse((DataRowView)iterator.Current);
        }
    }
}
