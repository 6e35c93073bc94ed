using System;
using System.Data;
using System.Dynamic;
using System.Web;

using IsolationLevel = System.Data.IsolationLevel;

using DataAccess = Selnotec.My.Data.DataAccess;

using Settings = Selnotec.Workflow.Engine.Settings;
using WorkflowDataManager = Selnotec.Workflow.Engine.WorkflowDataManager;


using WorkflowUserIdentity = Selnotec.Workflow.Security.WorkflowUserIdentity;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides a set of shared methods used by Workflow middleware (Selnotec.Workflow.Php/ServiceFacade.php) and the gRPC microservices backend.
    /// </summary>
    public partial class ServiceFacade
    {
        // This is a backport of the recent implementation using gRPC.

        // Note that some methods provided by this class aren't general purpose and are instead specialized for use by the gRPC services. The reason
        // is simply that the client is expected to do the work of assembling output from multiple sources, instead of the server assembling the
        // output for the client. In some cases, the methods are so specialized that they merely serve to perforn JSON serialization.

        // --- Utilities ---

        #region GetProcessDataResponse()

        // Produces an anonymous object that encapsulates process data (based on the row, or metdata).
        //
        // The object can be serialized by the caller into a GetProcessDataResponse object. It follows the same pattern as the other RPC response
        // objects that return a process data value with the addition of an extra field to notify the caller when an "on_behalf_of" user is defined.
        private object GetProcessDataResponse(DataRow row, WorkflowUserIdentity user, dynamic payload)
        {
            // ID_RELDATA identifies this process data entry within the process and feeds the
            // global id, while ID_DATASET_DEFAULT below points at the stored value.
            int processInternalId = DataAccess.GetInt32FieldValue(row["ID_PROCESS"]), dataSetInternalId = DataAccess.GetInt32FieldValue(row["ID_RELDATA"]);

            int processDataSetInternalId = DataAccess.GetInt32FieldValue(row["ID_DATASET_DEFAULT"]);

            // Only administrators and managers of this process see the stored value; everyone else
            // gets the same wrapper shape with hasValue false, so clients can treat both cases
            // alike.
            dynamic processDataValueWrapper = user.IsAdministrator || user.IsMemberOfProcessManager(processInternalId) ? GetProcessDataValue(processInternalId, dataSetInternalId, processDataSetInternalId) : GetEmptyProcessDataValue();

            string id = RelativeIdToGlobalId(WorkflowSchemaTypes.ProcessData, processInternalId, dataSetInternalId), processId = ToGlobalId(WorkflowSchemaTypes.Process, processInternalId);

            string name = DataAccess.GetStringFieldValue(row, "NAME"), typeOf = DataAccess.GetStringFieldValue(row, "ID_DATATYPE"), direction = DataAccess.GetStringFieldValue(row, "DIRECTION"), description = DataAccess.GetStringFieldValue(row, "DESCRIPTION");

            object hasValue = processDataValueWrapper.hasValue;

            object textValue = processDataValueWrapper.textValue;

            object numericValue = processDataValueWrapper.numericValue;

            object dateTimeValue = processDataValueWrapper.dateTimeValue;

            object fileValue = processDataValueWrapper.fileValue;

            dynamic args = payload.args;

            // The casts assume args.userId and args.onBehalfOf hold strings when present; another
            // type fails at runtime through the dynamic binder.
            string userId = HasProperty(args, "userId") ? (string) args.userId : null;

            string onBehalfOf = HasProperty(args, "onBehalfOf") ? (string) args.onBehalfOf : null;

            // The shape mirrors the other process data value responses plus userId and onBehalfOf,
            // so callers can tell when an on-behalf-of user is set; both stay null when the
            // payload args omit them.
            return new
            {
                id = id,
                processId = processId,
                name = name,
                typeOf = typeOf,
                direction = direction,
                description = description,
                hasValue = hasValue,
                textValue = textValue,
                numericValue = numericValue,
                dateTimeValue = dateTimeValue,
                fileValue = fileValue,
                userId = userId,
                onBehalfOf = onBehalfOf
            };
        }
        #endregion

        // --- Backport of functions with the _v2 suffix that process complex process data ---

        #region GetProcessDataValue()

        // Produces a process data value wrapper as an anonymous object that can be serialized by the caller and attached to a process data value response object.
        //
        // Note that the wrapper features a "has_value" field to signal when the value is NULL.
        private object GetProcessDataValue(int processInternalId, int processDataInternalId, int processDataSetInternalId)
        {
            // A negative default data set id means the process has no default data set, so no
            // lookup is attempted.
            if (processDataSetInternalId < 0)
            {
                return GetEmptyProcessDataValue();
            }
            var workflowDataManager = new WorkflowDataManager(settings);

            string[] fields = new[]
            {
                "ID_DATASET",
                "NUM_VALUE",
                "ID_DATATYPE",
                "VALUE_TEXT",
                "VALUE_NUMERIC",
                "VALUE_DATETIME",
                "VALUE_FILE_NAME",
                "VALUE_FILE_CONTENTTYPE",
                "VALUE_FILE_SIZE",
                "VALUE_FILE_DESCRIPTION",
                "VALUE_FILE_DATELASTMODIFIED"
            };

            // Checking existence first keeps GetWorkflowDataValue from being asked for a row that
            // is not there; a missing row reads as an empty value rather than an error.
            if (!workflowDataManager.WorkflowDataValueExists(processDataSetInternalId))
            {
                return GetEmptyProcessDataValue();
            }

            DataRow data = workflowDataManager.GetWorkflowDataValue(processDataSetInternalId, fields);

            string text = DataAccess.GetStringFieldValue(data, "VALUE_TEXT");
            double? number = DataAccess.GetNullableDoubleFieldValue(data, "VALUE_NUMERIC");
            DateTime? dateTime = DataAccess.GetNullableDateTimeFieldValue(data, "VALUE_DATETIME");
            // The file name alone decides whether a file value exists; a row with a null name
            // yields a null fileValue even if size or content type are set.
            dynamic file = DataAccess.GetStringFieldValue(data, "VALUE_FILE_NAME") == null ? (dynamic) null : new
            {
                fileName = DataAccess.GetStringFieldValue(data, "VALUE_FILE_NAME"),
                description = DataAccess.GetStringFieldValue(data, "VALUE_FILE_DESCRIPTION"),
                contentType = DataAccess.GetStringFieldValue(data, "VALUE_FILE_CONTENTTYPE", "application/octet-stream"),
                size = DataAccess.GetDoubleFieldValue(data, "VALUE_FILE_SIZE"),
                downloadUrl = settings.PortalUrl + "?QUERY=DATASET_FILE_DOWNLOAD&ID_PROCESS=" + processInternalId + "&ID_RELDATA=" + processDataInternalId + "&ID_DATASET=" + DataAccess.GetInt32FieldValue(data, "ID_DATASET") + "&NUM_VALUE=" + DataAccess.GetInt32FieldValue(data, "NUM_VALUE") + "&NO_CHARSET=Y&NO_REDIRECTION=Y",
                date = data["VALUE_FILE_DATELASTMODIFIED"] != DBNull.Value ? ToIsoDate(data["VALUE_FILE_DATELASTMODIFIED"]) : null,
                dataBlobUrl = GetFileDataBlobUrl(DataAccess.GetInt32FieldValue(data, "ID_DATASET"), DataAccess.GetInt32FieldValue(data, "NUM_VALUE"))
            };
            // hasValue is true when any one of text, number, date or file is present, so a row
            // that exists but holds only nulls still reports no value.
            bool hasValue = text != null || number.HasValue || dateTime.HasValue || file != null;

            return new
            {
                hasValue = hasValue,
                textValue = text,
                numericValue = number,
                dateTimeValue = dateTime.HasValue ? ToIsoDate(dateTime) : null,
                fileValue = file
            };
        }
        #endregion

        #region GetEmptyProcessDataValue()

        // Produces a nullish process data value wrapper as an anonymous object that can be serialized by the caller and attached to a process data value response object. This method
        // is used by the sibling "...v2" method but it is also useful for a UI component like the workflow manager that is capable of dealing with nullish properties or attributes.
        private static object GetEmptyProcessDataValue()
        {
            // The casts give each null a typed member, so the empty wrapper exposes the same
            // member names as the filled one and dynamic reads such as wrapper.fileValue still
            // bind.
            return new
            {
                hasValue = false,
                textValue = (string) null,
                numericValue = (double?) null,
                dateTimeValue = (string) null,
                fileValue = (object) null
            };
        }
        #endregion
    }
}
