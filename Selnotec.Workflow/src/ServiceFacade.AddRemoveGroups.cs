/*
 * Handles two administrator-only mutations that add or remove a user's group memberships. Each one
 * reads payload.args.input and turns the user's global id and the group global ids into numeric
 * ids. It rejects a missing or empty group list, then passes the ids under the "groupIds" key to a
 * DirectoriesManager built from the main database settings. It returns the caller's
 * clientMutationId with the user's global id.
 */
using System;
using System.Collections;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
    //
    // This partial class defines the methods that implement the facade service's
    // GraphQL operations that deal with directories (i.e.: users, groups and roles).
    //
    public partial class ServiceFacade
    {
        object AddGroupsToUser(Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            // The admin check comes first, so a non-administrator is refused before any input is
            // parsed or the database is touched.
            if (viewer.IsAdministrator == false)
                throw new UnauthorizedAccessException("Group associations update not authorized.");

            // Parse the input arguments. Throw an exception should the ids be missing or ill-formed.
            dynamic input = payload.args.input;
            // clientMutationId is optional; it is null when absent and is echoed back unchanged in
            // the result.
            string clientMutationId = (HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null);

            if (!HasProperty(input, "id"))
                throw new ArgumentException("A user ID is required.");
            int userId = FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)input.id);

            if (!HasProperty(input, "groupIds"))
                throw new ArgumentException("Group ids are required.");
            object[] groupgIdsAsGlobalObjects = ((object[])input.groupIds);
            // Each element is read as a Group global id; a null element becomes an empty string
            // first, so ToString is never called on null.
            int[] groupIds = Array.ConvertAll(groupgIdsAsGlobalObjects, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? string.Empty).ToString()));
            // An empty list such as groupIds: [] converts to a zero-length array and is rejected
            // here, so the manager is never called with no groups.
            if (groupIds == null || groupIds.Length == 0)
                throw new ArgumentException("Group ids are required.");

            // Add associations.
            Hashtable theData = new Hashtable() { { "groupIds", groupIds } };
            DirectoriesManager mgr = new DirectoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            mgr.AddGroupsToUser(userId, theData, false);

            // The result carries the user's id re-encoded as a global id, not the group ids.
            return new 
            {
                clientMutationId = clientMutationId,
                id = ToGlobalId(WorkflowSchemaTypes.User, userId)
            };
        }

        /// <summary>
        /// Mirrors AddGroupsToUser step for step, with the same checks and result shape; only the
        /// manager call differs.
        /// </summary>
        object RemoveGroupsFromUser(Security.WorkflowUserIdentity viewer, dynamic payload)
        {
            if (viewer.IsAdministrator == false)
                throw new UnauthorizedAccessException("Group associations update not authorized.");

            // Parse the input arguments. Throw an exception should the ids be missing or ill-formed.
            dynamic input = payload.args.input;
            string clientMutationId = (HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null);

            if (!HasProperty(input, "id"))
                throw new ArgumentException("A user ID is required.");
            int userId = FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)input.id);

            if (!HasProperty(input, "groupIds"))
                throw new ArgumentException("Group ids are required.");
            object[] groupgIdsAsGlobalObjects = ((object[])input.groupIds);
            // The same conversion as in AddGroupsToUser: each element is read as a Group global
            // id, with null elements turned into empty strings first.
            int[] groupIds = Array.ConvertAll(groupgIdsAsGlobalObjects, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? string.Empty).ToString()));
            if (groupIds == null || groupIds.Length == 0)
                throw new ArgumentException("Group ids are required.");

            // Remove associations.
            Hashtable theData = new Hashtable() { { "groupIds", groupIds } };
            DirectoriesManager mgr = new DirectoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            mgr.RemoveGroupsFromUser(userId, theData, false);

            return new 
            { 
                clientMutationId = clientMutationId,
                id = ToGlobalId(WorkflowSchemaTypes.User, userId)
            };
        }
    }
}
