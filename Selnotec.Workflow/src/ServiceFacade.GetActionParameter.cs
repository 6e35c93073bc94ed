/*
 * Returns one named parameter of a request's action on behalf of a viewer, and turns a payload's
 * action data ID into numbers. Access to the request is checked first. A closed action yields
 * null. Otherwise the action is started interactively and its context is read for the parameter
 * row. Parameters that carry a file name also get the matching row of file data.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Xml.XPath;
using DalviVio.My;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		/// <summary>
		/// The attribute's second argument is false, so callers get a compiler warning rather than
		/// an error.
		/// </summary>
		[Obsolete("GetActionParameter is deprecated. Use GetActivityQuickApprovalParameters to get an activity's quick approval parameters. Use StartInteractiveAction and then GetActionInteractiveParameters to get an action's interactive parameters.", false)]
		private object GetActionParameter(WorkflowUserIdentity viewer, dynamic payload)
		{
			int requestNumber;
			int actionNumber;
			string parameterName;
			GetActionParameterNumbersFromPayload(payload, out requestNumber, out actionNumber, out parameterName);
			bool isSameAsViewer;
			WorkflowUserIdentity currentOperationUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
			// The access check is made for the identity the operation runs as, which can differ
			// from the viewer.
			if (!viewer.HasViewerRequestAccess(requestNumber, currentOperationUserIdentity))
			{
				throw new UnauthorizedAccessException("Unauthorized access to the request.");
			}
			WorkflowsManager workflowsManager = new WorkflowsManager(this.settings, null);
			DataRow action = workflowsManager.GetAction(requestNumber, actionNumber);
			// A missing ID_STATE reads as an empty string and so is treated as open.
			if (DataAccess.GetStringFieldValue(action, "ID_STATE", string.Empty) == "closed")
			{
				return null;
			}
			workflowsManager.StartInteractiveAction(action, currentOperationUserIdentity);
			DataSet actionContext = workflowsManager.GetActionContext(action, currentOperationUserIdentity);
			if (actionContext.Tables["parameter"].Rows.Count <= 0)
			{
				throw new InvalidOperationException("The action parameter does not exist.");
			}
			// Doubling single quotes keeps a name such as O'Brien a single literal in the
			// DataTable filter expression, giving name='O''Brien'.
			DataRow[] parameterRows = actionContext.Tables["parameter"].Select(string.Concat(new string[]
			{
				"name='",
				(parameterName ?? string.Empty).Replace("'", "''"),
				"'"
			}));
			if (parameterRows.Length == 0)
			{
				throw new InvalidOperationException("The action parameter does not exist.");
			}
			// Only the first matching row is used; a DBNull file name means no file data is looked
			// up.
			bool hasNoFile = parameterRows[0]["fileName"] is DBNull;
			if (hasNoFile)
			{
				return GetActionParametersResponse(parameterRows[0], requestNumber, actionNumber, currentOperationUserIdentity, null, payload);
			}
			// Both IDs default to -1 when the field is empty.
			int processId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS", -1);
			int activityId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY", -1);
			DataSet actionFileDataParameters = workflowsManager.GetActionFileDataParameters(requestNumber, actionNumber, processId, activityId);
			DataRow[] fileDataRows = actionFileDataParameters.Tables["WFACTIVITY_INST_RELDATA"].Select("PARAM='" + parameterRows[0]["NAME"] + "'");
			// If no WFACTIVITY_INST_RELDATA row matches the parameter name, the response is built
			// with a null file row.
			return GetActionParametersResponse(parameterRows[0], requestNumber, actionNumber, currentOperationUserIdentity, fileDataRows.Length != 0 ? fileDataRows[0] : null, payload);
		}

		/// <summary>
		/// Each out value starts at -1. A missing id throws instead of returning those defaults.
		/// </summary>
		private static void GetActionDataNumbersFromPayload(dynamic payload, out int requestNumber, out int actionNumber, out int relDataNumber)
		{
			requestNumber = -1;
			actionNumber = -1;
			relDataNumber = -1;
			if (ServiceFacade.HasProperty(payload.args, "id"))
			{
				string[] idParts = ServiceFacade.FromGlobalIdToRelativeId(ServiceFacade.WorkflowSchemaTypes.ActionData, (string)payload.args.id);
				// The relative ID must give at least three numeric parts; for example, parts "12",
				// "3" and "7" yield request 12, action 3 and data 7.
				requestNumber = int.Parse(idParts[0], CultureInfo.InvariantCulture);
				actionNumber = int.Parse(idParts[1], CultureInfo.InvariantCulture);
				relDataNumber = int.Parse(idParts[2], CultureInfo.InvariantCulture);
				return;
			}
			throw new ArgumentException("An action data ID is required.");
		}
	}
}
