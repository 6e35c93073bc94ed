/*
 * Handles a create-group mutation by checking that the viewer is an administrator, reading fields
 * from the dynamic payload's args.input, and building a Hashtable of group columns for
 * DirectoriesManager to insert. It returns an anonymous object that echoes the client mutation id
 * and gives the new group's global id. Name and directoryId are required, every other string field
 * defaults to null, and Synchronized defaults to false.
 */
using System;
using System.Security.Principal;
using System.Collections;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Groups

        /// <summary>
        /// Create group with payload.args.input then completes with
        /// Payload&lt;string, string&gt; containing the ClientMutationId and the resulting Group/&lt;id&gt;
        /// </summary>
        /// <param name="viewer">The viewer.</param>
        /// <param name="payload">The payload.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="System.UnauthorizedAccessException">Group creation not authorized.</exception>
        /// <exception cref="System.ArgumentException">The group name is required.
        /// or
        /// The directory ID is required..</exception>
        private object CreateGroup(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, object payload)
        {
            // The authorization check runs before the payload is read, so a non-administrator gets
            // UnauthorizedAccessException even when the input is malformed.
            if (!viewer.IsAdministrator)
                throw new UnauthorizedAccessException("Group creation not authorized.");
            // clientMutationId is optional; when it is absent it stays null and is returned as
            // null.
            string clientMutationId = HasProperty(((dynamic)payload).args, "input.clientMutationId") ? (string)((dynamic)payload).args.input.clientMutationId : null;
            if (!HasProperty(((dynamic)payload).args, "input.name"))
                throw new ArgumentException("The group name is required.");
            string name = (string)((dynamic)payload).args.input.name;

            if (!HasProperty(((dynamic)payload).args, "input.directoryId"))
                throw new ArgumentException("The directory ID is required.");
            // directoryId arrives as a global id string and is converted to its numeric key using
            // the Directory schema type.
            int directoryId = FromGlobalIdToNumericId(ServiceFacade
                .WorkflowSchemaTypes.Directory, (string)((dynamic)payload).args.input.directoryId);

            // Keys are the column names the manager reads; Hashtable.Add throws on a duplicate
            // key, so each key may appear only once.
            Hashtable group = new Hashtable();
            group.Add("Name", name);
            group.Add("Description", HasProperty(((dynamic)payload).args, "input.description") ? (string)((dynamic)payload).args.input.description : null);
            group.Add("DirectoryId", directoryId);
            group.Add("Email", HasProperty(((dynamic)payload).args, "input.email") ? (string)((dynamic)payload).args.input.email : null);
            group.Add("DistinguishedName", HasProperty(((dynamic)payload).args, "input.distinguishedName") ? (string)((dynamic)payload).args.input.distinguishedName : null);
            group.Add("CommonName", HasProperty(((dynamic)payload).args, "input.commonName") ? (string)((dynamic)payload).args.input.commonName : null);
            group.Add("LDAP_ADsPath", HasProperty(((dynamic)payload).args, "input.ldapADsPath") ? (string)((dynamic)payload).args.input.ldapADsPath : null);
            group.Add("Code", HasProperty(((dynamic)payload).args, "input.code") ? (string)((dynamic)payload).args.input.code : null);
            group.Add("DataSourceQuery", HasProperty(((dynamic)payload).args, "input.query") ? (string)((dynamic)payload).args.input.query : null);
            group.Add("SystemIdentifier", HasProperty(((dynamic)payload).args, "input.systemIdentifier") ? (string)((dynamic)payload).args.input.systemIdentifier : null);
            // The short-circuit && reads isSynchronized only when it exists, so a missing value
            // gives false.
            group.Add("Synchronized", HasProperty(((dynamic)payload).args, "input.isSynchronized") && (bool)((dynamic)payload).args.input.isSynchronized);
            // The manager uses the facade's main database provider and connection string, and the
            // numeric id it returns is wrapped below as a Group global id.
            int groupId = new Selnotec.Workflow.Directories.DirectoriesManager
                (mainDataBaseProviderName, mainDataBaseConnectionString).CreateGroupWithBusinessLogic(group, false, true);
            return new
            {
                clientMutationId,
                group = ToGlobalId(ServiceFacade.WorkflowSchemaTypes
                    .Group, groupId)
            };
        }
        #endregion

    }
}
