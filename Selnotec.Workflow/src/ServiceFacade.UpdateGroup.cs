/*
 * Updates a directory group from a mutation payload: the caller must be an administrator and the
 * input must carry a group ID. A Hashtable is then filled with only the fields present in the
 * input and passed to DirectoriesManager in a single call. String fields that are present but null
 * are stored as empty strings, so sending null clears a field while omitting it leaves it out of
 * the update. The result echoes clientMutationId and the group's global ID.
 */
namespace Selnotec.Workflow
{
    using Selnotec.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Security;
    using System;
    using System.Collections;

    /// <summary>
    /// Public functions implemented by the service
    /// </summary>
    public partial class ServiceFacade
    {
        #region Group
        private object UpdateGroup(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The administrator check runs before any payload is read, so a non-administrator gets
            // UnauthorizedAccessException even when the input is malformed.
            if (!viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Group update not authorized.");
            }

            // clientMutationId is optional; when it is absent the response carries null for it.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;

            if (!HasProperty(payload.args, "input.id"))
            {
                throw new ArgumentException("A group ID is required.");
            }

            // The numeric ID is stored under "groupId" and reused at the end to build the returned
            // global ID.
            int groupId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)payload.args.input.id);

            Hashtable properties = new Hashtable
            {
                { "groupId", groupId }
            };

            // Each block adds its key only when HasProperty finds the path; for example, input
            // {id, name: null} yields {groupId, Name: ""} and no other keys.
            if (HasProperty(payload.args, "input.name"))
            {
                properties.Add("Name", payload.args.input.name != null ? (string)payload.args.input.name : string.Empty);
            }
            if (HasProperty(payload.args, "input.description"))
            {
                properties.Add("Description", payload.args.input.description != null ? (string)payload.args.input.description : string.Empty);
            }
            // Unlike the string fields, directoryId has no null-to-empty fallback and goes through
            // the same global-ID conversion as the group ID, typed as Directory.
            if (HasProperty(payload.args, "input.directoryId"))
            {
                properties.Add("DirectoryId", FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (string)payload.args.input.directoryId));
            }
            if (HasProperty(payload.args, "input.query"))
            {
                properties.Add("DataSourceQuery", payload.args.input.query != null ? (string)payload.args.input.query : string.Empty);
            }
            if (HasProperty(payload.args, "input.email"))
            {
                properties.Add("Email", payload.args.input.email != null ? (string)payload.args.input.email : string.Empty);
            }
            if (HasProperty(payload.args, "input.code"))
            {
                properties.Add("Code", payload.args.input.code != null ? (string)payload.args.input.code : string.Empty);
            }
            if (HasProperty(payload.args, "input.ldapADsPath"))
            {
                properties.Add("LDAP_ADsPath", payload.args.input.ldapADsPath != null ? (string)payload.args.input.ldapADsPath : string.Empty);
            }
            if (HasProperty(payload.args, "input.commonName"))
            {
                properties.Add("CommonName", payload.args.input.commonName != null ? (string)payload.args.input.commonName : string.Empty);
            }
            if (HasProperty(payload.args, "input.distinguishedName"))
            {
                properties.Add("DistinguishedName", payload.args.input.distinguishedName != null ? (string)payload.args.input.distinguishedName : string.Empty);
            }
            if (HasProperty(payload.args, "input.systemIdentifier"))
            {
                properties.Add("SystemIdentifier", payload.args.input.systemIdentifier != null ? (string)payload.args.input.systemIdentifier : string.Empty);
            }
            if (HasProperty(payload.args, "input.isSynchronized"))
            {
                // The value is cast straight to bool, with no null fallback.
                properties.Add("Synchronized", (bool)payload.args.input.isSynchronized);
            }

            // A fresh manager is built from the main database settings on each call, and the full
            // property set is passed in one call with true as the second argument.
            new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString).UpdateGroupWithBusinessLogic(properties, true);

            return new
            {
                clientMutationId = clientMutationId,
                group = ToGlobalId(WorkflowSchemaTypes.Group, groupId),
            };
        }
        #endregion
    }
}
