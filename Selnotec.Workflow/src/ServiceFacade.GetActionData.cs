/*
 * Reads request, action and related-data numbers (or an activity name) from the `args.input` part
 * of a dynamic payload and returns the matching action data. GetActionData first resolves the
 * identity for the call, then builds an ActionDataFilters from the payload numbers. It queries a
 * manager bound to the read-only database and passes the result, the identity and the payload on
 * to the dataset response builder.
 */
#region Imports

using System;
using System.Linq;
using System.Data.Common;

using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

#endregion

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        #region methods

        #region private methods

        /// <summary>
        /// Leaves actionNumber at -1 when the activity-name path is taken; otherwise
        /// GetActionNumbersFromInput fills both numbers and activityName stays null.
        /// </summary>
        private static void GetActionNumbersAndActivityNameFromInput(dynamic payload,
                                                                     out Int32 requestNumber,
                                                                     out Int32 actionNumber,
                                                                     out String activityName)
        {
            requestNumber = -1;
            actionNumber = -1;
            activityName = null;

            // Both keys are needed here; a payload with only activityName goes to the numeric path
            // instead.
            if (HasProperty(payload.args, "input.activityName") && HasProperty(payload.args, "input.requestNumber"))
            {
                activityName = (String)payload.args.input.activityName;
                requestNumber = (Int32)payload.args.input.requestNumber;
            }
            else
            {
                GetActionNumbersFromInput(payload, out requestNumber, out actionNumber);
            }
        }

        /// <summary>
        /// The identity is resolved before the query so the manager receives both the viewer and
        /// the acting identity.
        /// </summary>
        private object GetActionData(WorkflowUserIdentity viewer, dynamic payload)
        {
            // retrieve the loggeduser's identity from the viewer's sechssion/the serviceview's security context.
            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out bool useServiceViewSecurityContext);

            // retrieve the payload tag `input` info and construct the filter from it
            GetActionDataNumbersFromPayload(payload, out int requestNumber, out int actionNumber, out int relDataNumber);
            ActionDataFilters filters =
                new ActionDataFilters()
                {
                    RequestNumber = requestNumber,
                    ActionNumber = actionNumber,
                    RelDataNumber = relDataNumber,
                };
            // A new manager is created on each call.
            ActionsDataManager manager = new ActionsDataManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            return GetActionDatasetResponse(manager.GetActionData(viewer, identity, filters), identity, payload);
        }

        #endregion

        #endregion
    }
}
