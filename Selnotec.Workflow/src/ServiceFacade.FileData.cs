/*
 * Serves workflow data files: it returns a file's metadata and streams file content to a response.
 * Each lookup turns a global file ID into a dataset ID and a numeric value, reads the file row
 * through a read-only database connection, and checks the row against the identity the operation
 * runs as. It then builds a metadata object whose ID is rebuilt from the same two numbers.
 * Download URLs are built from these numbers too, so IDs, metadata and URLs stay consistent.
 */
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Returns the same metadata shape as GetFileData, but rejects the request only when the id
        /// value is null, not when it is absent.
        /// </summary>
        private async Task<dynamic> SendFileDataAsync(WorkflowUserIdentity viewer, dynamic payload)
        {
            var args = payload.args;
            var id = args.id;

            if (id == null)
            {
                throw new ArgumentException("A workflow data file ID is required.");
            }

            // Parsing comes before any database work, so a malformed ID fails with
            // ArgumentException without opening a connection.
            GetFileDataRelativeIds((string)args.id, out int datasetId, out int numValue);

            var dao = new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            var manager = new WorkflowDataManager(settings, dao);
            var row = manager.GetWorkflowDataFileValue(datasetId, true);
            var canAccess = false;

            // Access is judged for the identity the operation runs as, which
            // GetCurrentOperationUserIdentity derives from the viewer and payload, not for the
            // viewer alone.
            canAccess |= ((WorkflowUserIdentity)GetCurrentOperationUserIdentity(viewer, payload, out bool _)).HasAccessToFileData(row);

            if (!canAccess)
            {
                throw new UnauthorizedAccessException("Unauthorized access to the workflow data file.");
            }

            // The MIME type falls back to application/octet-stream when the column gives none, and
            // lastModification is null when the date column holds DBNull, otherwise an ISO date
            // string.
            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.WorkflowDataFile, datasetId, numValue),
                name = DataAccess.GetStringFieldValue(row, "VALUE_FILE_NAME"),
                description = DataAccess.GetStringFieldValue(row, "VALUE_FILE_DESCRIPTION"),
                mime = DataAccess.GetStringFieldValue(row, "VALUE_FILE_CONTENTTYPE", "application/octet-stream"),
                size = DataAccess.GetDoubleFieldValue(row, "VALUE_FILE_SIZE"),
                lastModification = (row["VALUE_FILE_DATELASTMODIFIED"] != DBNull.Value)
                    ? ToIsoDate(row["VALUE_FILE_DATELASTMODIFIED"]) : null
            };
        }

        private object GetFileData(WorkflowUserIdentity viewer, dynamic payload)
        {
            var args = payload.args;

            // A payload whose args has no id property fails here, before the ID is parsed.
            if (!HasProperty(args, "id"))
            {
                throw new ArgumentException("A workflow data file ID is required.");
            }

            GetFileDataRelativeIds((string)args.id, out int datasetId, out int numValue);

            var dao = new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            var row = new WorkflowDataManager(settings, dao).GetWorkflowDataFileValue(datasetId, true);
            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out bool isOnBehalfOf);

            // Any identity without access to this row ends the call before any file details are
            // built.
            if (!identity.HasAccessToFileData(row))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the workflow data file.");
            }

            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.WorkflowDataFile, datasetId, numValue),
                name = DataAccess.GetStringFieldValue(row, "VALUE_FILE_NAME"),
                description = DataAccess.GetStringFieldValue(row, "VALUE_FILE_DESCRIPTION"),
                mime = DataAccess.GetStringFieldValue(row, "VALUE_FILE_CONTENTTYPE", "application/octet-stream"),
                size = DataAccess.GetDoubleFieldValue(row, "VALUE_FILE_SIZE"),
                lastModification = (row["VALUE_FILE_DATELASTMODIFIED"] != DBNull.Value)
                    ? ToIsoDate(row["VALUE_FILE_DATELASTMODIFIED"]) : null
            };
        }

        /// <summary>
        /// Sets Content-Type before opening the file, so a missing path throws after the header is
        /// already set; the stream is disposed only after the awaited send finishes and returns its
        /// long result.
        /// </summary>
        private async Task<long> SendFileFromFileSystemAsync(dynamic fileInfo, dynamic setHeader, dynamic writeResponse)
        {
            var filePath = (string)fileInfo.path;

            setHeader("Content-Type", (string)fileInfo.contentTypeHeader);

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return await SendFileFromStreamAsync(stream, writeResponse);
            }
        }

        /// <summary>
        /// Every parse failure becomes the same ArgumentException, including too few parts,
        /// non-numeric text and int overflow; parts "12" and "3" give datasetId 12 and numValue 3.
        /// </summary>
        private static void GetFileDataRelativeIds(string id, out int datasetId, out int numValue)
        {
            try
            {
                var parts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.WorkflowDataFile, id);

                datasetId = int.Parse(parts[0], CultureInfo.InvariantCulture);
                numValue = int.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ArgumentException("The workflow data file ID is invalid.");
            }
        }

        /// <summary>
        /// Builds the download URL from the application URL, the send endpoint and the re-encoded
        /// global ID.
        /// </summary>
        private string GetFileDataBlobUrl(int datasetId, int numValue, string onBehalfOf = null)
        {
            var url = settings.ApplicationUrl + SendFileEndpoint
                + RelativeIdToGlobalId(WorkflowSchemaTypes.WorkflowDataFile, datasetId, numValue);

            // A null or empty onBehalfOf leaves the URL without a query string.
            if (!string.IsNullOrEmpty(onBehalfOf))
            {
                url += "?onBehalfOf=" + onBehalfOf;
            }

            return url;
        }
    }
}
