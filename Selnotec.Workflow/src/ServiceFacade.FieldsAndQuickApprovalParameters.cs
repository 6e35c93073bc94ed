/*
 * Returns the quick approval parameters of one workflow activity as a list page.
 * GetActivityQuickApprovalParameters reads the process and activity numbers from the payload and
 * resolves the identity the call acts as. It checks process access before loading the parameter
 * rows through ProcessesManager. Each row is then turned by
 * GetActivityQuickApprovalParametersResponse into an anonymous object. The fields hold endpoint
 * paths, connection strings, size, page and timeout settings, and an id and creation time for each
 * facade instance.
 */
namespace Selnotec.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Selnotec.My.Data;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Security;

    public partial class ServiceFacade
    {
        private const string SendFileEndpoint = "/graphql/workflow/data/files/";
        private const string SendProcessDefinitionEndpoint = "/graphql/processes/{0}/xpdl";
        private const string SendGlobalListDefinitionEndpoint = "/graphql/globallists/{0}/definition";
        private const int DistributedDatabaseSourceModeWebServiceApi = 4096;

        private string mainDataBaseProviderName;
        private string mainDataBaseConnectionString;
        private string readOnlyDataBaseProviderName;
        private string readOnlyDataBaseConnectionString;
        private string inputFileAllowedFolders;
        private string inputFileAllowedHttpUrls;
        private Settings settings;
        private int maxInputFileContentSize;
        private int maxInputFileSize = 10240;
        private int inputFileDownloadTimeout = 60000;
        private int maxPageSize = 100;
        private int defaultPageNumber = 1;
        private int defaultPageSize = 20;
        private int maxBatchSize = 100;
        private int operationTimeout = 60000;
        private int sendFileBufferSize = 65536;
        /// <summary>
        /// Each ServiceFacade instance gets its own GUID, formatted with "N" as 32 hex digits
        /// without hyphens, beside the local time it was created.
        /// </summary>
        private readonly string classInstanceId = Guid.NewGuid().ToString("N");
        private readonly DateTime classInstanceCreatedAt = DateTime.Now;

        #region Private methods

        #region Processes

        #region Quick Approval Parameters

        /// <summary>
        /// Has three outcomes: null when the manager returns no data set, an empty list page when
        /// the parameter table has no rows, and otherwise one page holding every row.
        /// </summary>
        private object GetActivityQuickApprovalParameters(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActivityNumberFromPayload(payload, out int processNumber, out int activityNumber);
            
            // isSameAsViewer reports whether the acting identity is the viewer itself, which
            // decides whether the second access check below runs.
            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);

            // Access is checked before any query, so a denied call throws without loading data.
            if (!identity.HasProcessAccess(processNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            // When the viewer acts for another user, the viewer must also have access to the process.
            // Checking only the acting identity would let a viewer reach a process through another
            // user's identity.
            if (!isSameAsViewer && !viewer.HasProcessAccess(processNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            var manager = new ProcessesManager(settings, null);
            var results = manager.GetActivityQuickApprovalParameters(processNumber, activityNumber, identity);

            // A null data set is passed back as null rather than as an empty page, so callers can
            // tell the two apart.
            if (results == null)
            {
                return null;
            }

            var count = results.Tables["WFACTIVITY_PARAM"].Rows.Count;

            if (count == 0)
            {
                return GetEmptyListPage();
            }
            List<Object> nodes = new List<Object>();

            // All rows go into one page, so startIndex stays 0 and rowCount ends equal to count. With 3
            // rows, this gives count 3, rowCount 3 and startIndex 0.
            var rowCount = 0;
            var startIndex = 0;
            foreach (DataRow row in results.Tables[0].Rows)
            {
                nodes.Add(GetActivityQuickApprovalParametersResponse(row, processNumber, activityNumber));
                rowCount++;
            }

            return GetListPage(count, rowCount, startIndex, nodes);
        }

        /// <summary>
        /// dataType falls back to "TEXT" when ID_DATATYPE is DB null. hasValue compares VALUE_TEXT
        /// with DBNull directly, so a stored empty string still counts as a value, while a DB null
        /// gives hasValue false.
        /// </summary>
        private static dynamic GetActivityQuickApprovalParametersResponse(DataRow row, int processNumber, int activityNumber)
        {
            return new
            {
                internalId = RelativeIdToGlobalId(WorkflowSchemaTypes.ActivityParameter, processNumber, activityNumber, row["PARAM"]),
                name = DataAccess.GetStringFieldValue(row["PARAM"]),
                dataType = row["ID_DATATYPE"] != DBNull.Value ? DataAccess.GetStringFieldValue(row["ID_DATATYPE"]) : "TEXT",
                direction = DataAccess.GetStringFieldValue(row["DIRECTION"]),
                value = DataAccess.GetStringFieldValue(row["VALUE_TEXT"], null),
                hasValue = row["VALUE_TEXT"] != DBNull.Value
            };
        }

        #endregion
        #endregion

        #endregion
    }
}
