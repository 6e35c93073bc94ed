/*
 * Returns one group's details to administrators or process folder managers, reading it over the
 * read-only database connection and shaping its first row into a response. A helper resolves a
 * directory number from a payload's id or name.
 */
using System;
using System.Data;
using System.Web;

/* Workflow-Related Namespaces */
using Selnotec.My;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// An "id" in payload.args wins over a "name" when both are present, and having neither
        /// throws ArgumentException.
        /// </summary>
        private void GetDirectoryNumbersFromPayload(dynamic payload, out int directoryId)
        {
            directoryId = -1;

            if (HasProperty(payload.args, "id"))
            {
                directoryId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (string)payload.args.id);
            }
            else if (HasProperty(payload.args, "name"))
            {
                DirectoriesManager directoriesManager = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
                directoryId = directoriesManager.GetDirectoryId((string)payload.args.name);
            }
            else
            {
                throw new ArgumentException("A directory ID or name is required.");
            }
        }
        private object GetGroup(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The check runs before the payload is read, so unauthorized viewers are refused even
            // when the payload is malformed.
            if (!viewer.IsAdministrator && !viewer.IsProcessFolderManager)
            {
                throw new UnauthorizedAccessException("Unauthorized access to the group.");
            }

            int groupId;
            GetGroupNumbersFromPayload(payload, out groupId);

            DirectoriesManager directories = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            DataSet group = directories.GetGroup(groupId, GetGroupTableColumns(), false);
            // Zero rows means no group matched groupId, which throws InvalidOperationException;
            // otherwise only the first row is used.
            if (group.Tables[0].Rows.Count > 0)
            {
                return GetGroupResponse(group.Tables[0].DefaultView[0], viewer);
            }
            else
            {
                throw new InvalidOperationException("The group does not exist.");
            }
        }
    }
}
