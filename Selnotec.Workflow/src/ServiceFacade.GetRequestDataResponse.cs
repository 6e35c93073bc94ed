/*
 * Turns one request-data database row into an anonymous response object. GetRequestDataResponse
 * reads the row's text, numeric, date and file columns. When a file name is present, it also
 * builds a file descriptor with a portal download URL and a blob URL. The optional userId and
 * onBehalfOf arguments in payload.args are copied into the result as actor and onBehalfOf.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Security.Cryptography;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Because payload is dynamic, each optional argument is read only after HasProperty
        /// confirms it exists.
        /// </summary>
        object GetRequestDataResponse(DataRow row, WorkflowUserIdentity user, dynamic payload)
        {
            string value = DataAccess.GetStringFieldValue(row["VALUE_TEXT"]);
            double? numericValue = DataAccess.GetNullableDoubleFieldValue(row, "VALUE_NUMERIC");
            string dateValue = ToIsoDate(row["VALUE_DATETIME"]);
            dynamic fileValue = null;
            string fileName = DataAccess.GetStringFieldValue(row["VALUE_FILE_NAME"], null);
            // The file descriptor exists only when VALUE_FILE_NAME is non-null. Otherwise
            // filevalue stays null.
            if (fileName != null)
            {
				// ext is filled from VALUE_FILE_DESCRIPTION, not derived from the file name.
				string ext = DataAccess.GetStringFieldValue(row["VALUE_FILE_DESCRIPTION"], null);
                string contenttype = DataAccess.GetStringFieldValue(row["VALUE_FILE_CONTENTTYPE"], "application/octet-stream");
                double fileSize = DataAccess.GetDoubleFieldValue(row["VALUE_FILE_SIZE"], 0.0);
                // A null id column becomes -1 in the query. In delegation mode the user's id is
                // added as ID_USER_DELEGATOR. For example, process 5, reldata 2, dataset 7 and
                // value 1 give
                // "?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=5&ID_RELDATA=2&ID_DATASET=7&NUM_VALUE=1&NO_CHARSET=Y&NO_REDIRECTION=Y".
                string dataurl = settings.PortalUrl + "?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=" + DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1).ToString() + "&ID_RELDATA=" + DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1).ToString() + "&ID_DATASET=" + DataAccess.GetInt32FieldValue(row["ID_DATASET"], -1).ToString() + "&NUM_VALUE=" + DataAccess.GetInt32FieldValue(row["NUM_VALUE"], -1).ToString() + "&NO_CHARSET=Y&NO_REDIRECTION=Y" + (user.IsDelegationMode ? ("&ID_USER_DELEGATOR=" + user.UserId) : "");
                // A missing modification date yields null here instead of being passed to
                // ToIsoDate.
                string lastmodified = (row["VALUE_FILE_DATELASTMODIFIED"] != DBNull.Value) ? ToIsoDate(row["VALUE_FILE_DATELASTMODIFIED"]) : null;
                int datasetid = DataAccess.GetInt32FieldValue(row["ID_DATASET"], -1);
                int valueNumber = DataAccess.GetInt32FieldValue(row["NUM_VALUE"], -1);
                string blobOnBehalfOf = null;
                // The blob URL is given the caller's onBehalfOf argument, when present; otherwise
                // it stays null.
                if (HasProperty(payload.args, "onBehalfOf"))
                {
                    blobOnBehalfOf = (string)payload.args.onBehalfOf;
                }
                fileValue = new
                {
                    name = fileName,
                    ext = ext,
                    contenttype = contenttype,
                    size = fileSize,
                    dataurl = dataurl,
                    lastmodified = lastmodified,
                    blobUrl = GetFileDataBlobUrl(datasetid, valueNumber, blobOnBehalfOf)
                };
            }
            // hasvalue is true when any of the four value columns is not DBNull, so an empty text
            // value still counts.
            bool hasvalue = row["VALUE_TEXT"] != DBNull.Value || row["VALUE_NUMERIC"] != DBNull.Value || row["VALUE_DATETIME"] != DBNull.Value || row["VALUE_FILE_NAME"] != DBNull.Value;
            // The instance is the global id of the owning request, while the id below pairs that
            // instance with ID_RELDATA.
            string instance = ToGlobalId(WorkflowSchemaTypes.Request, row["ID_PROCESS_INST"]);
            string actor = null;
            if (HasProperty(payload.args, "userId"))
            {
                actor = (string)payload.args.userId;
            }
            string onBehalfOf = null;
            if (HasProperty(payload.args, "onBehalfOf"))
            {
                onBehalfOf = (string)payload.args.onBehalfOf;
            }
            // actor and onBehalfOf come from the call arguments, not from the row.
            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.RequestData, row["ID_PROCESS_INST"], row["ID_RELDATA"]),
                name = DataAccess.GetStringFieldValue(row["NAME"]),
                description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
                type = DataAccess.GetStringFieldValue(row["ID_DATATYPE"]),
                value = value,
                numvalue = numericValue,
                datevalue = dateValue,
                filevalue = fileValue,
                hasvalue = hasvalue,
                instance = instance,
                actor = actor,
                onBehalfOf = onBehalfOf
            };
        }
    }
}
