/*
 * Builds a paged list of an action's parameters for a viewer, after decoding the action's global
 * ID into request and action numbers and checking the viewer's access to that request. When the
 * args carry a true quick-approval filter, it reads the activity's quick approval parameters
 * instead, and returns null for a closed action. Otherwise it starts the interactive action, reads
 * the action context, and pairs each parameter that has a file name with its related-data row.
 * Each parameter row becomes a response object through a per-row builder, and an empty parameter
 * set yields an empty page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;

using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using ProcessesManager = Selnotec.Workflow.Engine.ProcessesManager;
using Selnotec.Workflow.Processes.Runtime;
using DalviVio.My;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		[Obsolete("GetActionParameters is deprecated. Use GetActivityQuickApprovalParameters to get an activity's quick approval parameters. Use StartInteractiveAction and then GetActionInteractiveParameters to get an action's interactive parameters.")]
		private dynamic GetActionParameters(WorkflowUserIdentity viewer, dynamic payload)
		{
			if (!HasProperty(payload.args, "actionId"))
			{
				throw new ArgumentException("An action ID is required.");
			}
			// The decoded ID holds the request number at index 0 and the action number at index 1;
			// both are parsed with the invariant culture, so a non-numeric part throws.
			string[] idParts = FromGlobalIdToRelativeId(ServiceFacade.WorkflowSchemaTypes.Action, (string)payload.args.actionId);
			int requestNumber = int.Parse(idParts[0], CultureInfo.InvariantCulture);
			int actionNumber = int.Parse(idParts[1], CultureInfo.InvariantCulture);
			bool isSameAsViewer;
			WorkflowUserIdentity workflowUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
			if (!viewer.HasViewerRequestAccess(requestNumber, workflowUserIdentity))
			{
				throw new UnauthorizedAccessException("Unauthorized access to the request.");
			}
			WorkflowsManager workflowsManager = new WorkflowsManager(this.settings, null);
			DataRow action = workflowsManager.GetAction(requestNumber, actionNumber);
			int processId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_PROCESS", -1);
			int activityId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY", -1);
			bool hasQuickApprovalFilter = HasProperty(payload.args, "filter.isQuickApproval");
			// The filter counts as quick approval only when it is present and true; a filter that
			// is present but false still changes the default path below.
			bool isQuickApproval = hasQuickApprovalFilter && (bool)payload.args.filter.isQuickApproval;
			DataSet dataSet = null;
			EnumerableRowCollection<DataRow> parameterRows = null;
			int parameterCount;
			if (hasQuickApprovalFilter && isQuickApproval)
			{
				if (Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_STATE", string.Empty) == "closed")
				{
					return null;
				}
				ProcessesManager processesManager = new ProcessesManager(this.settings, null);
				dataSet = processesManager.GetActivityQuickApprovalParameters(processId, activityId, workflowUserIdentity);
				if (dataSet == null)
				{
					return null;
				}
				parameterCount = dataSet.Tables["WFACTIVITY_PARAM"].Rows.Count;
			}
			else
			{
				// Any failure while starting the action or reading its context yields null rather
				// than an exception.
				try
				{
					workflowsManager.StartInteractiveAction(action, workflowUserIdentity);
					dataSet = workflowsManager.GetActionContext(action, workflowUserIdentity);
					parameterRows = dataSet.Tables[0].AsEnumerable();
					if (hasQuickApprovalFilter)
					{
						// With a filter that is present but false, quick approval fields are
						// dropped; each \d matches one digit, so Q1_KEYWORDS_2 is removed while
						// Q10_KEYWORDS_2 stays.
						Regex regex = new Regex("^Q\\d_KEYWORDS_\\d$|^Q\\d_RESULT_\\d$|^Q\\d_RETURN_FIELDNAME$|^COMMENT_FIELDNAME$");
						parameterRows = from p in parameterRows
							where !regex.IsMatch(p.Field<string>("NAME"))
							select p;
					}
					// parameterRows is a deferred query over the context table, so it is evaluated
					// here for the count and again in the loop below, after dataSet has been
					// replaced.
					parameterCount = parameterRows.Count<DataRow>();
					dataSet = workflowsManager.GetActionFileDataParameters(requestNumber, actionNumber, processId, activityId);
				}
				catch
				{
					return null;
				}
			}
			if (parameterCount == 0)
			{
				return GetEmptyListPage();
			}
			List<object> list = new List<object>();
			int count = 0;
			int startIndex = 0;
			if (hasQuickApprovalFilter && isQuickApproval)
			{
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					dynamic actionParametersQuickApprovalResponse = GetActionParametersQuickApprovalResponse(dataRow, requestNumber, actionNumber);
					list.Add(actionParametersQuickApprovalResponse);
					count++;
				}
			}
			else
			{
				DataRow[] fileDataRows = null;
				foreach (DataRow row in parameterRows)
				{
					if (row["fileName"] != DBNull.Value)
					{
						// Single quotes in the name are doubled so the DataTable.Select filter
						// stays a valid string literal.
						fileDataRows = dataSet.Tables["WFACTIVITY_INST_RELDATA"].Select("PARAM='" + row["NAME"]?.ToString().Replace("'", "''") + "'");
					}
					dynamic actionParametersResponse = this.GetActionParametersResponse(row, requestNumber, actionNumber, workflowUserIdentity, (fileDataRows == null || fileDataRows.Length == 0) ? null : fileDataRows[0], payload);
					list.Add(actionParametersResponse);
					// Resetting keeps a row without a file name from reusing the previous row's
					// match.
					fileDataRows = null;
					count++;
				}
			}
			// All rows are returned on one page starting at index 0.
			return GetListPage(parameterCount, count, startIndex, list);
		}
	}
}
