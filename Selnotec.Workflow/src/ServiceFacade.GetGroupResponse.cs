/*
 * Turns group rows into response objects and works out which group a request payload names.
 * GetGroupTableColumns lists the columns a group query selects, and GetGroupResponse reads those
 * same fields back from a row, withholding most of them unless the viewer is an administrator.
 * GetGroupNumbersFromPayload takes either a global id or a group name plus directory name, and
 * looks the pair up through the read-only database connection.
 */
using System;
using System.Data;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Each of the twelve names matches a field that GetGroupResponse reads, under the name
        /// without the GROUPS. prefix, so a column added here is only returned once it is also read
        /// there.
        /// </summary>
        private static string[] GetGroupTableColumns()
        {
            return new string[12]
            {
                "ID_GROUP",
                "GROUPS.GROUPNAME",
                "GROUPS.DESCRIPTION",
                "GROUPS.GROUPNUMBER",
                "GROUPS.ADS_PATH",
                "GROUPS.ADS_CN",
                "GROUPS.ADS_DN",
                "GROUPS.OBJECTSID",
                "GROUPS.SYNCHRO",
                "GROUPS.ID_DIRECTORY",
                "GROUPS.EMAIL",
                "DATASOURCE_QUERY"
            };
        }

        /// <summary>
        /// Only id, name and description reach every viewer; each other field is null unless the
        /// viewer's role allows it.
        /// </summary>
        private static object GetGroupResponse(DataRowView row, WorkflowUserIdentity viewer)
        {
            string id = ToGlobalId(WorkflowSchemaTypes.Group, row["ID_GROUP"]);
            string name = DataAccess.GetStringFieldValue(row["GROUPNAME"]);
            string description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            string email = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["EMAIL"]) : null);
            string dataSourceQuery = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["DATASOURCE_QUERY"]) : null);
            string groupNumber = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["GROUPNUMBER"]) : null);
            string adsPath = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["ADS_PATH"]) : null);
            string adsCn = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["ADS_CN"]) : null);
            string adsDn = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["ADS_DN"]) : null);
            string objectSid = (viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["OBJECTSID"]) : null);
            // A nullable bool lets non-administrators get null instead of a misleading false.
            bool? hasAdSynchronization = (viewer.IsAdministrator ? new bool?(ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["SYNCHRO"]))) : null);
            // The parent directory is the one field that process folder managers see alongside
            // administrators.
            string parentId = ((viewer.IsAdministrator || viewer.IsProcessFolderManager) ? ToGlobalId(WorkflowSchemaTypes.Directory, row["ID_DIRECTORY"]) : null);
            return new
            {
                id = id,
                name = name,
                description = description,
                email = email,
                dataSourceQuery = dataSourceQuery,
                groupNumber = groupNumber,
                adsPath = adsPath,
                adsCn = adsCn,
                adsDn = adsDn,
                objectSid = objectSid,
                hasAdSynchronization = hasAdSynchronization,
                directoryId = parentId
            };
        }

        /// <summary>
        /// An id in args wins when both forms are present; the name lookup only runs when both name
        /// and directoryName exist.
        /// </summary>
        private void GetGroupNumbersFromPayload(dynamic payload, out int groupId)
        {
            groupId = -1;
            if (HasProperty(payload.args, "id"))
            {
                groupId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)payload.args.id);
                return;
            }
            if (HasProperty(payload.args, "name") && HasProperty(payload.args, "directoryName"))
            {
                // The lookup uses the read-only provider and connection string, not a writable
                // one.
                DirectoriesManager directoriesManager = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
                string groupName = (string)payload.args.name;
                string directoryName = (string)payload.args.directoryName;
                groupId = directoriesManager.GetGroupId(groupName, directoryName);
                return;
            }
            // Thrown when args has neither an id nor the full name and directory pair, for example
            // a name alone.
            throw new ArgumentException("A group ID or a group name and a directory name are required.");
        }
    }
}
