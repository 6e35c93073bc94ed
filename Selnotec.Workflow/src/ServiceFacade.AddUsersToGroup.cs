/*
 * Implements two administrator-only mutations that add users to, or remove users from, one
 * directory group. Each reads payload.args.input, requires id and userIds, converts their global
 * ids to numeric ids, and hands both in a Hashtable to a new DirectoriesManager bound to the main
 * database. Both echo any clientMutationId and return the group's global id rebuilt from its
 * numeric id.
 */
using Selnotec.My;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        private object AddUsersToGroup(WorkflowUserIdentity viewer, dynamic payload) {
            // The administrator check runs before any input is read, so a non-administrator gets
            // the authorization error even when the input is malformed.
            if (!viewer.IsAdministrator)
                throw new UnauthorizedAccessException("User associations update not authorized.");

            var input = payload.args.input;
            // clientMutationId is optional and only echoed back; when it is absent the result
            // carries null.
            string clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null;

            if (!HasProperty(input, "id"))
                throw new ArgumentException("A group ID is required.");

            int groupId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)input.id);

            if (!HasProperty(input, "userIds"))
                throw new ArgumentException("User ids are required.");

            // Each element is converted as a User global id. A null element becomes an empty
            // string first, so it reaches FromGlobalIdToNumericId instead of failing on ToString.
            // An empty array passes the HasProperty check above but fails the length test below.
            int[] userIds = Array.ConvertAll((object[])input.userIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString()));
            if (userIds == null || userIds.Length == 0)
                throw new ArgumentException("User ids are required.");

            var properties = new Hashtable { { "groupId", groupId }, { "userIds", userIds } };

            var dm = new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString);
           
            dm.AddUsersToGroup(properties, null, false);

            return new {
                clientMutationId,
                group = ToGlobalId(WorkflowSchemaTypes.Group, groupId)
            };
        }

        private object RemoveUsersFromGroup(WorkflowUserIdentity viewer, dynamic payload) {
            if (!viewer.IsAdministrator)
                throw new UnauthorizedAccessException("User associations update not authorized.");

            var input = payload.args.input;
            string clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null;

            if (!HasProperty(input, "id"))
                throw new ArgumentException("A group ID is required.");

            int groupId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)input.id);

            if (!HasProperty(input, "userIds"))
                throw new ArgumentException("User ids are required.");

            // The conversion and the empty-array rule match AddUsersToGroup, so both mutations
            // accept the same input shape.
            int[] userIds = Array.ConvertAll((object[])input.userIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString()));
            if (userIds == null || userIds.Length == 0)
                throw new ArgumentException("User ids are required.");

            var properties = new Hashtable { { "groupId", groupId }, { "userIds", userIds } };

            var dm = new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString);

            dm.RemoveUsersFromGroup(properties, null, false);

            return new {
                clientMutationId,
                group = ToGlobalId(WorkflowSchemaTypes.Group, groupId)
            };
        }
    }
}
