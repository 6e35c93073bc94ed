#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Security;
using Selnotec.My.Data;

#endregion

namespace Selnotec.Workflow
{
	// Web service API for the Selnotec workflow engine.
	// This class defines methods to work with the actions dashboard.
	public partial class ServiceFacade
	{
		#region Actions Dashboard Methods

		// Gets the interactive parameters required by the specified parameterized action.
		private object GetActionInteractiveParameters(WorkflowUserIdentity viewer, dynamic payload)
		{
			// The action ID is the only required argument. Without it the request fails before
			// anything is decoded.
			if (HasProperty(payload.args, "actionId") == false)
				throw new ArgumentException("An action ID is required.");

			// decode the action ID
			string[] uidParts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Action, (string)payload.args.actionId);

			// The decoded ID holds the request number first and the action number second.
			// Non-numeric parts make int.Parse throw a FormatException.
			int requestNumber = int.Parse(uidParts[0], CultureInfo.InvariantCulture);
			int actionNumber = int.Parse(uidParts[1], CultureInfo.InvariantCulture);

			// get the viewer
			bool isSameAsViewer;
			WorkflowUserIdentity actionViewer = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

			// Access is checked for the effective viewer, who may be a delegator or an
			// on-behalf-of user, before any action data is loaded.
			if (viewer.HasViewerRequestAccess(requestNumber, actionViewer) == false)
				throw new UnauthorizedAccessException("Unauthorized access to the request.");

			// get the action
			var manager = new WorkflowsManager(settings);
			DataRow schemaRow = manager.GetAction(requestNumber, actionNumber);
			DataSet dsParameters = manager.GetActionInteractiveParameters(schemaRow, actionViewer);

			// A null data set means the action has no interactive parameters for this viewer, so
			// the caller gets null rather than an empty page.
			if (dsParameters == null)
				return null;

			// prepare the response that lists the action's parameters
			var rowParameters = dsParameters.Tables[0].AsEnumerable();
			// Count() walks the rows once here, and the loop below walks them again.
			int count = rowParameters.Count();

			// An action whose parameter table has no rows yields an empty list page instead of a
			// null result.
			if (count == 0)
				return GetEmptyListPage();

			// Both numbers default to -1 when the column is null. They select which blob rows are
			// returned for the request and action.
			int processNumber = DataAccess.GetInt32FieldValue(schemaRow, "ID_PROCESS", -1);
			int activityNumber = DataAccess.GetInt32FieldValue(schemaRow, "ID_ACTIVITY", -1);

			// also get the list of blob parameters (request data parameters) taking the default loop iteration into consideration,
			// so that we generate URIs that point to the right blobs
			var dsFileParameters = manager.GetActionFileDataParameters(requestNumber, actionNumber, processNumber, activityNumber);

			var resultItems = new List<object>();
			int itemCount = 0;

			// The list is never paged here. Every parameter is returned starting at offset zero,
			// so count and itemCount end up equal.
			int from = 0;

			DataRow[] drFileData = null;
			foreach (var row in rowParameters)
			{
				// see if the parameter is a blob
				if (row["fileName"] != DBNull.Value)
					drFileData = dsFileParameters.Tables["WFACTIVITY_INST_RELDATA"].Select("PARAM='" + row["NAME"]?.ToString().Replace("'", "''") + "'");

				// add a list item for the parameter
				resultItems.Add(GetActionParametersResponse(row, requestNumber, actionNumber, actionViewer, (drFileData != null && drFileData.Length > 0) ? drFileData[0] : null, payload));

				// Clear the match after each row, so that a parameter without a file name never
				// reuses the blob row found for an earlier parameter.
				drFileData = null;

				++itemCount;
			}

			return GetListPage(count, itemCount, from, resultItems);
		}

		// Gets a parameterized action parameter application/json response "payload".
		private static object GetActionParametersQuickApprovalResponse(DataRow row, int requestNumber, int actionNumber)
		{
			// The global ID is built from the request number, the action number and the parameter
			// name, so the same name under the same action always gives the same ID.
			string id = RelativeIdToGlobalId(WorkflowSchemaTypes.ActionParameter, requestNumber, actionNumber, row["PARAM"]);
			string name = DataAccess.GetStringFieldValue(row["PARAM"]);
			// A parameter with no data type is reported as TEXT.
			string dataType = row["ID_DATATYPE"] != DBNull.Value ? DataAccess.GetStringFieldValue(row["ID_DATATYPE"]) : "TEXT";
			string direction = DataAccess.GetStringFieldValue(row["DIRECTION"]);
			string textValue = DataAccess.GetStringFieldValue(row["VALUE_TEXT"], null);
			// Only the text column decides hasValue in this quick-approval shape. Numeric and date
			// values are not considered.
			bool hasValue = (row["VALUE_TEXT"] != DBNull.Value);

			return new
			{
				id,                                                    // the QA (action) parameter ID (1:8)
				name,                                                  // the QA (action) parameter name
				dataType,                                              // the QA (action) parameter data type
				direction,                                             // the QA (action) parameter direction
				value = textValue,                                     // the value of the text field
				hasValue                                               // a flag indicating whether the parameter has a value
			};
		}

		// Gets an action parameter application/json response "payload".
		private object GetActionParametersResponse(DataRow row, int requestNumber, int actionNumber, WorkflowUserIdentity user, DataRow rowFileData, dynamic payload)
		{
			// Here the ID comes from the "name" column rather than "PARAM", because this row uses
			// the interactive parameter table's column names.
			string id = RelativeIdToGlobalId(WorkflowSchemaTypes.ActionParameter, requestNumber, actionNumber, row["name"]);
			string name = DataAccess.GetStringFieldValue(row["name"]);
			string dataType = DataAccess.GetStringFieldValue(row["dataType"]);
			string direction = DataAccess.GetStringFieldValue(row["direction"]);
			string textValue = DataAccess.GetStringFieldValue(row["textValue"], null);
			var numericValue = DataAccess.GetNullableDoubleFieldValue(row, "numericValue");
			// For file parameters, the block below reads rowFileData unconditionally, so every row
			// with a file name must have a match in WFACTIVITY_INST_RELDATA. The _DEFAULT columns
			// (the default loop iteration) take priority over the plain ones whenever they are not
			// null, and the same choice feeds both the download link and the blob URL.
			var dateTimeValue = (row["dateTimeValue"] != DBNull.Value) ? ToIsoDate(row["dateTimeValue"]) : null;

			// add the extra information relative to a blob (request data) parameter
			var oFileData = (row["fileName"] != DBNull.Value)
				? new
				{
					name = DataAccess.GetStringFieldValue(row["fileName"], null),
					description = DataAccess.GetStringFieldValue(row["fileDescription"], null),
					contentType = DataAccess.GetStringFieldValue(row["fileContentType"], "application/octet-stream"),
					size = DataAccess.GetInt32FieldValue(row["fileSize"], 0),
					location = settings.PortalUrl +
					"?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=" + DataAccess.GetInt32FieldValue(rowFileData["ID_PROCESS"], -1).ToString() +
					"&ID_RELDATA=" + ((rowFileData["ID_RELDATA_DEFAULT"] != DBNull.Value) ? DataAccess.GetInt32FieldValue(rowFileData["ID_RELDATA_DEFAULT"], -1) : DataAccess.GetInt32FieldValue(rowFileData["ID_RELDATA"], -1)).ToString() +
					"&ID_DATASET=" + ((rowFileData["ID_DATASET_DEFAULT"] != DBNull.Value) ? DataAccess.GetInt32FieldValue(rowFileData["ID_DATASET_DEFAULT"], -1) : DataAccess.GetInt32FieldValue(rowFileData["ID_DATASET"], -1)).ToString() +
					"&NUM_VALUE=" + ((rowFileData["NUM_VALUE_DEFAULT"] != DBNull.Value) ? DataAccess.GetInt32FieldValue(rowFileData["NUM_VALUE_DEFAULT"], -1) : DataAccess.GetInt32FieldValue(rowFileData["NUM_VALUE"], -1)).ToString() +
					"&NO_CHARSET=Y&NO_REDIRECTION=Y" +
					(user.IsDelegationMode ? "&ID_USER_DELEGATOR=" + user.UserId.ToString() : ""),
					lastModified = (row["fileDateLastModified"] != DBNull.Value) ? ToIsoDate(row["fileDateLastModified"]) : null,

					blobUrl = GetFileDataBlobUrl(
						(rowFileData["ID_DATASET_DEFAULT"] != DBNull.Value) ? DataAccess.GetInt32FieldValue(rowFileData["ID_DATASET_DEFAULT"], -1) : DataAccess.GetInt32FieldValue(rowFileData["ID_DATASET"], -1),
						(rowFileData["NUM_VALUE_DEFAULT"] != DBNull.Value) ? DataAccess.GetInt32FieldValue(rowFileData["NUM_VALUE_DEFAULT"], -1) : DataAccess.GetInt32FieldValue(rowFileData["NUM_VALUE"], -1),
						HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null
					)
				}
				: null;

			// hasValue is true when any one of the text, numeric, date or file columns is set. A
			// file counts as a value even without text.
			return new
			{
				id,                                                    // the action parameter ID (1:8)
				name,                                                  // the action parameter name
				dataType,                                              // the action parameter data type
				direction,                                             // the action parameter direction
				value = textValue,                                     // the value of the text field
				numericValue,                                          // the value of the numeric value field
				dateTimeValue,                                         // the value of the date/time field
				file = oFileData,                                      // blob-specific fields such as name and URI (file parameters only)
				hasValue = (row["textValue"] != DBNull.Value || row["numericValue"] != DBNull.Value || row["dateTimeValue"] != DBNull.Value || row["fileName"] != DBNull.Value)
			};
		}

		#endregion
	}
}
