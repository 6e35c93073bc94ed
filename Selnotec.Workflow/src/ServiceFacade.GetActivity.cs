/*
 * Parses request identifiers out of a dynamic request payload and loads a single activity record
 * for a web request. The parsing helper turns a global action-parameter id into a request number,
 * an action number and a parameter name. GetActivity reads process and activity numbers from the
 * payload and checks process access for the operation user and the viewer. It then queries the
 * read-only database for the activity row and hands that row to GetActivityResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Web;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Security;
using System.Data.SqlClient;
using System.Net.Mime;
namespace Selnotec.Workflow
{
    #region ServiceFacade
    /// <summary>
    /// A class that provides a more streamlined and simplified API for DalviVio's web-based request form applications.
    /// </summary>
    public partial class ServiceFacade
    {
        #region utilities

        /// <summary>
        /// Fails with an ArgumentException when payload.args has no id or when the id cannot be
        /// split and parsed.
        /// </summary>
        private static void GetActionParameterNumbersFromPayload(dynamic payload, out int requestNumber, out int actionNumber, out string nameParameter)
        {
            requestNumber = -1;
            actionNumber = -1;
            nameParameter = String.Empty;

            if (HasProperty(payload.args, "id"))
            {
                try
                {
                    // Any failure here, such as fewer than three parts or a non-numeric part, is
                    // replaced by one generic ArgumentException and the original error is
                    // discarded; parts "12", "3", "name" give 12, 3 and "name".
                    string[] ids = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ActionParameter, (string)payload.args.id);

                    requestNumber = Int32.Parse(ids[0], CultureInfo.InvariantCulture);
                    actionNumber = Int32.Parse(ids[1], CultureInfo.InvariantCulture);
                    nameParameter = ids[2];
                }
                catch
                {
                    throw new ArgumentException("The action parameter ID is invalid.");
                }
            }
            else
            {
                throw new ArgumentException("An action parameter ID is required.");
            }
        }

        /// <summary>
        /// The result is built from the first matching row, and the method throws when access is
        /// denied or when no row matches.
        /// </summary>
        private object GetActivity(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processNumber;
            int activityNumber;
            bool isSameAsViewer;

            GetActivityNumberFromPayload(payload, out processNumber, out activityNumber);

            // The operation user can differ from the viewer; isSameAsViewer reports which case
            // applies.
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            if (!operationUser.HasProcessAccess(processNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }
            else if (!isSameAsViewer && !viewer.HasProcessAccess(processNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            FilterCriteriaCollection fcc = new FilterCriteriaCollection();

            fcc.Add(new FilterCriteria("ID_PROCESS", processNumber, ComparisonOperators.Equal));
            fcc.Add(new FilterCriteria("ID_ACTIVITY", activityNumber, ComparisonOperators.Equal));

            ProcessWorkflowsManager pwm = new ProcessWorkflowsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            IEnumerator rows = pwm.GetProcessWorkflow(
                1,
                1,
                GetActivityTableColumns(),
                null,
                fcc,
                false
            ).Tables[0].DefaultView.GetEnumerator();

            // An empty result set means the activity number does not exist in that process.
            if (!rows.MoveNext())
            {
                throw new InvalidOperationException("The activity does not exist.");
            }

            // The response receives the viewer, not the operation user.
            return GetActivityResponse((DataRowView)rows.Current, payload, viewer);
        }

        #endregion


    }
    #endregion
}
