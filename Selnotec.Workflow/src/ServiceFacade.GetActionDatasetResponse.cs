/*
 * Maps one action dataset row to an anonymous response object covering the value's identity, text,
 * number, date and optional attached file. A file sub-object, with a portal download URL and blob
 * properties, is built only when the row has a file name. Arguments read from the dynamic payload
 * supply the on-behalf-of user and the last-used-history fields.
 */
#pragma warning disable 1591

namespace Selnotec.Workflow {
    public partial class ServiceFacade
    {
        private object GetActionDatasetResponse(System.Data.DataRow row, Selnotec.Workflow.Security.WorkflowUserIdentity user, dynamic payload)
        {
			// The global id is built from the process instance, activity instance and related data
			// ids, so it is specific to this one value.
			string globalId = RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.ActionData, row["ID_PROCESS_INST"], row["ID_ACTIVITY_INST"], row["ID_RELDATA"]);
			string name = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["NAME"], null);
			string description = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["DESCRIPTION"], null);
			string dataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["ID_DATATYPE"], null);
			string valueText = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["VALUE_TEXT"], null);
			double? valueNumeric = Selnotec.My.Data.DataAccess.GetNullableDoubleFieldValue(row, "VALUE_NUMERIC");
			// The DBNull check keeps an empty date as null rather than passing it to ToIsoDate.
			string valueDateTime = (row["VALUE_DATETIME"] == System.DBNull.Value) ? null : ToIsoDate(row["VALUE_DATETIME"]);
			
			// The file object stays null when VALUE_FILE_NAME is DBNull. In the download URL, a
			// missing id is written as -1. In delegation mode the user id is appended as
			// ID_USER_DELEGATOR.
			var file = (row["VALUE_FILE_NAME"] == System.DBNull.Value) ? null :
				new {
					fileName = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["VALUE_FILE_NAME"], null),
					description = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["VALUE_FILE_DESCRIPTION"], null),
					contentType = Selnotec.My.Data.DataAccess.GetStringFieldValue(row["VALUE_FILE_CONTENTTYPE"], "application/octet-stream"),
					contentSize = Selnotec.My.Data.DataAccess.GetDoubleFieldValue(row["VALUE_FILE_SIZE"], 0),
					downloadUrl = this.settings.PortalUrl + "?QUERY=DATASET_FILE_DOWNLOAD" +
						"&ID_PROCESS=" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1).ToString() +
						"&ID_RELDATA=" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1).ToString() +
						"&ID_DATASET=" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_DATASET"], -1).ToString() +
						"&NUM_VALUE=" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["NUM_VALUE"], -1).ToString() +
						"&NO_CHARSET=Y&NO_REDIRECTION=Y" +
						((user.IsDelegationMode) ? "&ID_USER_DELEGATOR=" + ((Selnotec.Security.UserIdentity)user).UserId.ToString() : ""),
					modified = row["VALUE_FILE_DATELASTMODIFIED"] != System.DBNull.Value ? ToIsoDate(row["VALUE_FILE_DATELASTMODIFIED"]) : null,
					blobProperties = GetFileDataBlobUrl(Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["ID_DATASET"], -1), 
						Selnotec.My.Data.DataAccess.GetInt32FieldValue(row["NUM_VALUE"], -1),
						(HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null))
				};
			
			// hasData checks the four raw value columns for DBNull, so a stored empty string still
			// counts as data. The _action id omits the related data id and so identifies the
			// owning action. Both lastUsedHistory fields are null when payload.args lacks that
			// property.
			return new
			{
				id = globalId,
				name = name,
				description = description,
				dataType = dataType,
				text = valueText,
				numeric = valueNumeric,
				datetime = valueDateTime,
				_file = file,
				hasData = row["VALUE_TEXT"] != System.DBNull.Value ||
					row["VALUE_NUMERIC"] != System.DBNull.Value ||
					row["VALUE_DATETIME"] != System.DBNull.Value || 
					row["VALUE_FILE_NAME"] != System.DBNull.Value,
				_action = RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.Action, row["ID_PROCESS_INST"], row["ID_ACTIVITY_INST"]),
				lastUsedHistory_userId = HasProperty(payload.args, "userId") ? (string)payload.args.userId : null,
				lastUsedHistory_onBehalfOf = HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null,
			};
        }
    }
}
