using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Class ParticipantsManager.
    /// </summary>
    public class ParticipantsManager
    {
        /// <summary>
        /// Every query, adapter and transaction in this class goes through this instance, and every
        /// helper manager this class creates (directories, process definitions, process
        /// participants) is handed the same one. The save and delete methods check
        /// IsActiveTransaction on it, and they only commit or roll back a transaction they began
        /// themselves.
        /// </summary>
        private readonly Selnotec.My.Data.DataAccess myDataAccess;

        /// <summary>
        /// Create a participants manager with its own data access.
        /// </summary>
        /// <param name="providerName">Provider name.</param>
        /// <param name="connectionString">Connection string.</param>
        public ParticipantsManager(string providerName, string connectionString)
        {
            // Builds a DataAccess of its own from the provider name and connection string.
            // Managers created later by this class reuse it rather than opening their own.
            myDataAccess = new Selnotec.My.Data.DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Create a participants manager sharing an existing data access.
        /// </summary>
        /// <param name="parentDataAccess">Data access.</param>
        public ParticipantsManager(Selnotec.My.Data.DataAccess parentDataAccess)
        {
            // Sharing the parent's instance lets writes made here join a transaction the parent
            // already has open, because UpdateParticipant and DeleteParticipant begin a
            // transaction only when none is active.
            myDataAccess = parentDataAccess;
        }

        /// <summary>
        /// Wrapper method.
        /// Add users and/or groups and/or directories and/or coordinators to an existing global, global or process-specific participant.
        /// User must be preintalled and process participants must have the associations added to the process
        /// participant but also to the global participant
        /// If multiple groups have the same name and a group name is specified, this method will throw an exception
        /// if the group name is also not specified
        /// Throw an exception if a participant association is specified but does not exist in the WF, except if ignoreMissingAssociations is true
        /// </summary>
        /// <param name="associationsDefinition">XML string defining the associations to add to a participant</param>
        /// <param name="participantName">The participant name</param>
        /// <param name="participantId">Participant Id, a "-1" value indicates to use the participant name</param>
        /// <param name="processName">Process name</param>
        /// <param name="processVersion">Process version</param>
        /// <param name="processId">Process Id, a "-1" value indicates to use the process name</param>
        /// <param name="ignoreMissingAssociations">Boolean indicating whether a missing association should be ignored or if an error should be thrown</param>
        /// <param name="currentUser">User</param>
        /// <param name="restrictGlobal">If user is a process folder manager, does the setting restrict them from updating a global participant</param>
        public void AddAssociationsToParticipant(string associationsDefinition, string participantName,
            int participantId, string processName, int processVersion, int processId,
            bool ignoreMissingAssociations, WorkflowUserIdentity currentUser, bool restrictGlobal)
        {
            // Stays false unless the caller is a folder manager of the participant's process and
            // restrictGlobal is false. It is the only way a non-administrator gets past the final
            // check for a global participant.
            bool isGlobalParticipantUpdateAllowed = false;

            // The definition is parsed before any database work, so malformed XML fails first. A
            // null or empty string gives four empty lists, and the call then only validates and
            // re-saves the current associations.
            var associations = new Associations(associationsDefinition);

            // If participant ID is "-1" use the process and participant names
            if (participantId < 0)
            {
                // The lookup tries a global participant of that name first and then a
                // process-specific one. processId is passed by ref and may be filled in from
                // processName, and the permission checks below rely on that value.
                participantId = GetParticipantIdFromInfo(participantName, processName, processVersion, ref processId, null);
            }


            // Administrators skip every check in this block. A non-administrator must be a process
            // folder manager. A folder manager who gives no process skips the inner checks but is
            // then rejected by the final condition, which needs a process context for anyone but
            // an administrator.
            if (!currentUser.IsAdministrator)
            {
                if (currentUser.IsProcessFolderManager)
                {
                    // The folder checks only make sense with a process, given either by ID or by
                    // name.
                    if (processId > 0 || !string.IsNullOrEmpty(processName))
                    {
                        var pdm = new ProcessDefinitionsManager(myDataAccess);
                        var processParticipantsManager = new ProcessParticipantsManager(myDataAccess);


                        // This runs only while the ID is still unknown. A positive processVersion
                        // selects that version; otherwise GetProcessIdFromName chooses the process
                        // from the name alone.
                        if (processId < 0 && !string.IsNullOrEmpty(processName))
                        {
                            processId = processVersion > 0
                                ? pdm.GetProcessIdFromNameAndVersion(processName, processVersion)
                                : pdm.GetProcessIdFromName(processName);
                        }

                        // The participant must be linked to this process in WFPROCESS_PARTICIPANT.
                        // Otherwise a folder manager could edit any participant just by naming a
                        // process of their own folder.
                        if (processParticipantsManager.GetParticipantFromProcess(participantId, processId).Tables["WFPROCESS_PARTICIPANT"].Rows.Count > 0)
                        {
                            // Only ID_FOLDER is requested, since the folder is all the membership
                            // test needs.
                            DataSet processDataSet = pdm.GetProcess(processId, new[] { "ID_FOLDER" });

                            if (processDataSet.Tables["WFPROCESS"].Rows.Count > 0)
                            {
                                int folderId = Convert.ToInt32(processDataSet.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"]);

                                // The caller must manage this particular folder; being a process
                                // folder manager somewhere else is not enough.
                                if (!currentUser.IsMemberOfProcessFolderManager(folderId))
                                {
                                    throw new Exception("Security error: User does not have the required privileges.");
                                }

                                // With restrictGlobal true the flag stays false. A folder manager
                                // of the right folder can then still edit a process-specific
                                // participant but is refused for a global one.
                                if (restrictGlobal == false) isGlobalParticipantUpdateAllowed = true;
                            }
                            else
                            {
                                throw new Exception("Cannot find the process.");
                            }
                        }
                        else
                        {
                            throw new Exception("Participant is not part of the process.");
                        }
                    }
                }
                else
                {
                    throw new Exception("Security error: User does not have the required privileges.");
                }
            }

            // The participant is loaded with its relations, so WFPARTICIPANT_MAPTO holds the
            // current association rows that the new ones are compared with and added to.
            DataSet participant = GetParticipant(participantId, null, true, null);
            // An unknown participantId leaves the table empty and Rows[0] throws here. The flag is
            // true only for the stored value Y.
            bool isGlobalParticipant = participant.Tables["WFPARTICIPANT"].Rows[0]["GLOBAL_SCOPE"].ToString() == "Y";

            // Worked cases: an administrator always passes. A folder manager passes for a
            // process-specific participant, and for a global participant only when the flag above
            // was set. With no process named, a non-administrator is always refused.
            if (currentUser.IsAdministrator || ((processId > 0 || !string.IsNullOrEmpty(processName)) && (!isGlobalParticipant || isGlobalParticipantUpdateAllowed)))
            {
                // Rows are added in memory only, and associations already stored are skipped.
                AddAssociationsToParticipantDataSet(associations, ref participant, ignoreMissingAssociations);
                // The resulting association set is checked against the participant type before
                // anything is written. For example, adding a second user to a HUMAN participant
                // throws here, and nothing is saved.
                ValidateParticipantAssociations(participant, true);

                // WFPARTICIPANT and WFPARTICIPANT_MAPTO are saved in one transaction, or inside
                // the caller's transaction if one is already open on the shared DataAccess.
                UpdateParticipant(participant);
            }
            else
            {
                // A non-administrator with no process context, or a global participant without
                // global-update permission, ends here.
                throw new Exception("User does not have the permissions to add associations to a global participant.");
            }
        }

        ///<summary>
        /// This method add associations to the participant data set, but first loads the associated
        /// ids from the fields instead of the index. It also throws an exception if a missing
        /// association is found and if the ignoreMissingAssociations is false
        ///</summary>
        ///<param name="associations">Associations object</param>
        ///<param name="participant">Participant dataset</param>
        ///<param name="ignoreMissingAssociations">Ignore missing associations</param>
        private void AddAssociationsToParticipantDataSet(Associations associations, ref DataSet participant, bool ignoreMissingAssociations)
        {
            // Get the max num mapto + 1.
            int participantId = Convert.ToInt32(participant.Tables["WFPARTICIPANT"].Rows[0]["ID_PARTICIPANT"]);

            // Resolves usernames, group names and directory names to IDs through the same
            // DataAccess. The next NUM_MAPTO is read just below from the database maximum, not
            // from the DataSet, so new numbers start above every stored row, including rows
            // already marked deleted in memory.
            var myDirectoriesManager = new DirectoriesManager(myDataAccess);

            // get the next "num_mapto" value of the participant
            int numMapto = GetMaptoNumber(participantId);

            // A snapshot of the association rows taken before this call adds anything. Duplicates
            // are checked only against this snapshot, not against rows added earlier in the same
            // call.
            var originalParticipantMapTo = participant.Tables["WFPARTICIPANT_MAPTO"].Copy();
            // AcceptChanges on the copy drops rows marked deleted. In UpdateParticipantWrapper,
            // where every existing row was deleted just before this call, each requested
            // association therefore counts as new and is added back with a fresh number.
            originalParticipantMapTo.AcceptChanges();


            // manage users
            foreach (string username in associations.Users)
            {
                // Only a positive ID counts as found; anything else goes to the
                // missing-association branch.
                int userId = myDirectoriesManager.GetUserId(username);
                if (userId > 0)
                {
                    // NewRow creates a detached row with the table's columns. The row joins the
                    // table only at Rows.Add, and only when it is not already present.
                    var assoRow = participant.Tables["WFPARTICIPANT_MAPTO"].NewRow();

                    assoRow["ID_PARTICIPANT"] = participantId;
                    // Each added row takes the current number, and the counter advances only when
                    // a row is really added. Example: stored maximum 4 gives a first number of 5;
                    // three users, one of them already associated, get 5 and 6.
                    assoRow["NUM_MAPTO"] = numMapto;
                    assoRow["MAPTO"] = "USERS";
                    assoRow["ID_USER"] = userId;
                    // A plain user association is COORDINATOR N. The same user may also exist as a
                    // coordinator with Y, and the duplicate check treats the two as different
                    // associations.
                    assoRow["COORDINATOR"] = "N";

                    // ignore dupes in the addition.
                    if (!IsAssociationAlreadyInParticipant(assoRow, originalParticipantMapTo))
                    {
                        participant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                        numMapto += 1;
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // Reached only when missing associations are not ignored. Rows added so far
                    // stay in the DataSet, but the exception stops the caller before anything is
                    // saved.
                    throw new Exception(string.Format("Cannot find user with username: {0}.", username));
                }
            }

            // manage the groups
            foreach ((string groupName, string directoryName) in associations.Groups)
            {
                // Set either from a search across all directories or from a name-and-directory
                // lookup.
                int groupId;
                // if no directory name, assume we're searching for the group name in all the directories
                // if multiple results are returned, throw an exception
                if (string.IsNullOrEmpty(directoryName) && !string.IsNullOrEmpty(groupName))
                {
                    // With no directory given, the group name is searched in every directory. The
                    // count check below then forces the caller to name a directory when the name
                    // is ambiguous.
                    var filters = new FilterCriteriaCollection();
                    var filter = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Eq);
                    filters.Add(filter);
                    var groupDataSet = myDirectoriesManager.GetGroups(0, 0, null, filters);
                    // Two or more matches means the name exists in several directories; the code
                    // refuses to pick one.
                    if (groupDataSet.Tables["GROUPS"].Rows.Count > 1)
                    {
                        throw new Exception(string.Format("The group {0} exists in multiple directories. Please specify the directory.", groupName));
                    }

                    // Zero matches gives -1, which falls through to the missing-association branch
                    // below.
                    groupId = groupDataSet.Tables["GROUPS"].Rows.Count == 1
                        ? Convert.ToInt32(groupDataSet.Tables["GROUPS"].Rows[0]["ID_GROUP"])
                        : -1;

                }
                else
                {
                    // Reached when a directory name is given; Associations keeps only groups with
                    // a non-empty name, so an empty name does not arrive here from the XML parser.
                    groupId = myDirectoriesManager.GetGroupId(groupName, directoryName);
                }


                if (groupId > 0)
                {
                    var assoRow = participant.Tables["WFPARTICIPANT_MAPTO"].NewRow();

                    assoRow["ID_PARTICIPANT"] = participantId;
                    assoRow["NUM_MAPTO"] = numMapto;
                    assoRow["MAPTO"] = "GROUPS";
                    assoRow["ID_GROUP"] = groupId;
                    assoRow["COORDINATOR"] = "N";

                    // For groups the duplicate check compares ID_GROUP alone.
                    if (!IsAssociationAlreadyInParticipant(assoRow, originalParticipantMapTo))
                    {
                        participant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                        numMapto += 1;
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // The directory part of the message is empty when the group was searched
                    // across all directories.
                    throw new Exception(string.Format("Cannot find group: {0} in directory: {1}.", groupName, directoryName));
                }
            }

            // manage the directories
            foreach (string directoryName in associations.Directories)
            {
                // The row is created before the lookup but is only added to the table when the
                // directory exists.
                var assoRow = participant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                int directoryId = myDirectoriesManager.GetDirectoryId(directoryName);

                if (directoryId > 0)
                {
                    assoRow["ID_PARTICIPANT"] = participantId;
                    assoRow["NUM_MAPTO"] = numMapto;
                    // The MAPTO value is the singular DIRECTORY, unlike USERS and GROUPS. Every
                    // Select filter and SQL statement in this class uses these exact strings.
                    assoRow["MAPTO"] = "DIRECTORY";
                    assoRow["ID_DIRECTORY"] = directoryId;
                    assoRow["COORDINATOR"] = "N";

                    if (!IsAssociationAlreadyInParticipant(assoRow, originalParticipantMapTo))
                    {
                        participant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                        numMapto += 1;
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    throw new Exception(string.Format("Cannot find directory: {0}.", directoryName));
                }
            }

            //Add coordinators
            foreach (string username in associations.Coordinators)
            {
                // Coordinators are resolved like plain users, by username.
                int userId = myDirectoriesManager.GetUserId(username);
                if (userId > 0)
                {
                    var assoRow = participant.Tables["WFPARTICIPANT_MAPTO"].NewRow();

                    assoRow["ID_PARTICIPANT"] = participantId;
                    assoRow["NUM_MAPTO"] = numMapto;
                    // Coordinators are stored as USERS rows with COORDINATOR Y; there is no
                    // separate MAPTO value for them.
                    assoRow["MAPTO"] = "USERS";
                    assoRow["ID_USER"] = userId;
                    assoRow["COORDINATOR"] = "Y";

                    // ignore dupes in the addition.
                    if (!IsAssociationAlreadyInParticipant(assoRow, originalParticipantMapTo))
                    {
                        // The coordinator row shares the numbering sequence with all the other
                        // association kinds.
                        participant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                        numMapto += 1;
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // As with the other kinds, unsaved additions are abandoned when this throws.
                    throw new Exception(string.Format("Cannot find coordinator with username: {0}.", username));
                }
            }
        }

        /// <summary>
        /// Remove the users and/or groups and/or directories and/or coordinators associations from an existing
        /// global, process-specific or global participant.
        /// If multiple groups have the same name and a group name is specified, this method will throw an exception
        /// if the group name is also not specified
        /// If the association is a coordinator it will be removed from all the associations, use users to make
        /// part of the actors without being a coordinator
        /// Throw an exception if a participant association is specified but does not exist in the WF, except if ignoreMissingAssociations is true
        /// </summary>
        /// <param name="associationsDefinition">Xml associations</param>
        /// <param name="participantName">Participant name</param>
        /// <param name="participantId">Participant Id</param>
        /// <param name="processName">Process name</param>
        /// <param name="processVersion">Process Version</param>
        /// <param name="processId">Process Id</param>
        /// <param name="ignoreMissingAssociations">Ignore Missing Associations</param>
        /// <param name="currentUser">Workflow user Identity</param>
        /// <param name="restrictGlobal">Bool indicating whether to throw an error if the current User is a process folder manager and is trying to remove an association from a global participant</param>
        public void RemoveAssociationFromParticipant(string associationsDefinition, string participantName,
            int participantId, string processName, int processVersion, int processId, bool ignoreMissingAssociations,
            WorkflowUserIdentity currentUser, bool restrictGlobal)
        {
            // Set only in the folder manager branch below, and only when restrictGlobal is false.
            bool isGlobalParticipantUpdateAllowed = false;

            // Parsed first, so malformed XML fails before any lookup.
            var associations = new Associations(associationsDefinition);

            // If the participant Id is -1 use the process and the participant name
            if (participantId < 0)
            {
                // The name lookup may also fill processId by ref when it resolves a
                // process-specific participant through the process name.
                participantId = GetParticipantIdFromInfo(participantName, processName, processVersion, ref processId, null);
            }

            // The permission flow matches the one used for adding. Non-administrators must be
            // folder managers of the folder that holds the participant's process.
            if (!currentUser.IsAdministrator)
            {
                if (currentUser.IsProcessFolderManager)
                {
                    if (processId > 0 || !string.IsNullOrEmpty(processName))
                    {
                        var pdm = new ProcessDefinitionsManager(myDataAccess);
                        ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(myDataAccess);


                        // The process ID is resolved from the name only if it is still unknown.
                        if (processId < 0 && !string.IsNullOrEmpty(processName))
                        {
                            processId = processVersion > 0
                                ? pdm.GetProcessIdFromNameAndVersion(processName, processVersion)
                                : pdm.GetProcessIdFromName(processName);
                        }

                        // A participant that the named process does not include is refused, even
                        // when the caller manages that folder.
                        if (processParticipantsManager.GetParticipantFromProcess(participantId, processId).Tables["WFPROCESS_PARTICIPANT"].Rows.Count > 0)
                        {
                            DataSet processDataSet = pdm.GetProcess(processId, new[] { "ID_FOLDER" });

                            if (processDataSet.Tables["WFPROCESS"].Rows.Count > 0)
                            {
                                // The folder ID comes from the process row and is used for the
                                // membership test just below.
                                int folderId = Convert.ToInt32(processDataSet.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"]);

                                if (!currentUser.IsMemberOfProcessFolderManager(folderId))
                                {
                                    throw new Exception("Security error: User does not have the required privileges.");
                                }

                                // With restrictGlobal true, a global participant is refused by the
                                // final check.
                                if (restrictGlobal == false) isGlobalParticipantUpdateAllowed = true;
                            }
                            else
                            {
                                throw new Exception("Cannot find the process.");
                            }
                        }
                        else
                        {
                            throw new Exception("Participant is not part of the process.");
                        }
                    }
                }
                else
                {
                    throw new Exception("Security error: User does not have the required privileges.");
                }
            }

            // Loaded with every association row, so the removals below can mark the matching rows
            // deleted.
            DataSet participant = GetParticipant(participantId, null, true, null);
            // An unknown participant leaves the table empty and Rows[0] throws.
            bool isGlobalParticipant = participant.Tables["WFPARTICIPANT"].Rows[0]["GLOBAL_SCOPE"].ToString() == "Y";


            // Example: an administrator always passes. A folder manager of the right folder passes
            // for a process-specific participant, and for a global one only when restrictGlobal
            // was false.
            if (currentUser.IsAdministrator || ((processId > 0 || !string.IsNullOrEmpty(processName)) && (!isGlobalParticipant || isGlobalParticipantUpdateAllowed)))
            {
                // Matching rows are marked deleted in memory. A name that resolves but has no
                // matching row changes nothing and raises no error.
                RemoveAssociationsFromParticipantDataSet(associations, ref participant, ignoreMissingAssociations);
                // The check runs on what remains. Removing the only user of a HUMAN participant,
                // or the last coordinator of a COORDINATOR participant, therefore throws before
                // anything is saved.
                ValidateParticipantAssociations(participant, true);

                // Rows marked deleted are removed from the database by the MAPTO adapter inside
                // UpdateParticipant.
                UpdateParticipant(participant);
            }
            else
            {
                throw new Exception("User does not have the permissions to remove associations from a global participant.");
            }
        }

        ///<summary>
        /// This methods removes the associations from the participant DataSet, but first loads the
        /// associated ids from the fields instead of the indexes. Throw an exception if a missing
        /// association is found, and if the ignoreMissingAssociations is false
        ///</summary>
        ///<param name="associations">Association object</param>
        ///<param name="participant">Participant DataSet</param>
        ///<param name="ignoreMissingAssociations">Ignore Missing Associations</param>
        private void RemoveAssociationsFromParticipantDataSet(Associations associations, ref DataSet participant, bool ignoreMissingAssociations)
        {
            // Names are resolved to IDs in the same way as when adding.
            var myDirectoriesManager = new DirectoriesManager(myDataAccess);

            // Manage users
            foreach (string username in associations.Users)
            {
                int userId = myDirectoriesManager.GetUserId(username);
                if (userId > 0)
                {
                    // Matches only non-coordinator rows, so removing a user here keeps that user's
                    // coordinator row, if there is one.
                    var rows = participant.Tables["WFPARTICIPANT_MAPTO"].Select(String.
                        Format("MAPTO='USERS' and ID_USER={0} and COORDINATOR='N'", userId));
                    foreach (DataRow row in rows)
                    {
                        // Delete only marks the row; its removal reaches the database when the
                        // DataSet is saved.
                        row.Delete();
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // A missing user aborts the whole removal when missing associations are not
                    // ignored. Deletions already marked stay in memory only and are never saved.
                    throw new Exception("Cannot find user with username: " + username + ".");
                }
            }

            // Manage the groups
            foreach ((string groupName, string directoryName) in associations.Groups)
            {
                int groupId;
                // If there is a group name but no directory name, we assume we are searching for the group in all the diretories, if more than one
                // result is returned we will throw an exception
                if (string.IsNullOrEmpty(directoryName) && !string.IsNullOrEmpty(groupName))
                {
                    // The same single-directory rule applies as when adding: a bare group name
                    // found in two directories throws.
                    var filters = new FilterCriteriaCollection();
                    var filter = new FilterCriteria("GROUPNAME", groupName, ComparisonOperators.Eq);
                    filters.Add(filter);
                    var groupDataSet = myDirectoriesManager.GetGroups(0, 0, null, filters);
                    if (groupDataSet.Tables["GROUPS"].Rows.Count > 1)
                    {
                        throw new Exception(string.Format("The group {0} exists in multiple directories. Please specify the directory.", groupName));

                    }

                    // One match gives its ID; none gives -1, which is then handled as a missing
                    // group.
                    groupId = groupDataSet.Tables["GROUPS"].Rows.Count == 1
                        ? Convert.ToInt32(groupDataSet.Tables["GROUPS"].Rows[0]["ID_GROUP"])
                        : -1;
                }
                else
                {
                    // Lookup by group name and directory name together.
                    groupId = myDirectoriesManager.GetGroupId(groupName, directoryName);
                }


                if (groupId > 0)
                {
                    // Group rows are matched with COORDINATOR N; every group row this class
                    // creates carries N.
                    var rows = participant.Tables["WFPARTICIPANT_MAPTO"]
                        .Select(string.Format("MAPTO='GROUPS' and ID_GROUP={0} and COORDINATOR='N'",
                            groupId));
                    foreach (DataRow row in rows)
                    {
                        row.Delete();
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    throw new Exception("Cannot find group: " + groupName + " in directory: " + directoryName + ".");
                }
            }

            // Manage Directories
            foreach (string directoryName in associations.Directories)
            {
                int directoryId = myDirectoriesManager.GetDirectoryId(directoryName);
                if (directoryId > 0)
                {
                    // Directory rows are matched by ID with COORDINATOR N, the value used whenever
                    // this class creates them.
                    var rows = participant.Tables["WFPARTICIPANT_MAPTO"]
                        .Select(string.Format("MAPTO='DIRECTORY' and ID_DIRECTORY={0} and COORDINATOR='N'",
                            directoryId));
                    foreach (DataRow row in rows)
                    {
                        row.Delete();
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // With missing associations ignored, an unknown directory is simply skipped.
                    throw new Exception("Cannot find directory: " + directoryName + ".");
                }
            }

            //Manage coordinators
            foreach (string username in associations.Coordinators)
            {
                int userId = myDirectoriesManager.GetUserId(username);
                if (userId > 0)
                {
                    // Matches only COORDINATOR Y rows, so the same user's plain association, if
                    // any, remains.
                    var rows = participant.Tables["WFPARTICIPANT_MAPTO"].Select(String.
                        Format("MAPTO='USERS' and ID_USER={0} and COORDINATOR='Y'", userId));
                    foreach (DataRow row in rows)
                    {
                        row.Delete();
                    }
                }
                else if (!ignoreMissingAssociations)
                {
                    // A missing coordinator is reported under its own message, separate from plain
                    // users.
                    throw new Exception("Cannot find coordinator with username: " + username + ".");
                }
            }
        }

        /// <summary>
        /// Check if the row is already in the participant table
        /// </summary>
        /// <param name="associationRow">Row the manager is trying to add to the participant</param>
        /// <param name="participant">Participant table</param>
        /// <returns>Bool whether the association is already in the participant</returns>
        private static bool IsAssociationAlreadyInParticipant(DataRow associationRow, DataTable participant)
        {
            // Chooses the comparison from the MAPTO kind of the candidate row, then asks whether
            // the table already holds a row with the same target.
            switch (associationRow["MAPTO"].ToString())
            {
                case "USERS":
                    // For users both ID_USER and COORDINATOR are compared, so user 7 with N and
                    // user 7 with Y are two different associations.
                    return participant.Select(
                        $"MAPTO='USERS' and ID_USER={associationRow["ID_USER"]} and COORDINATOR='{associationRow["COORDINATOR"]}'").Length != 0;

                case "GROUPS":
                    // Groups compare only the group ID.
                    return participant.Select(
                               $"MAPTO='GROUPS' and ID_GROUP={associationRow["ID_GROUP"]}").Length !=
                           0;

                case "DIRECTORY":
                    // Directories compare only the directory ID.
                    return participant.Select(
                               $"MAPTO='DIRECTORY' and ID_DIRECTORY={associationRow["ID_DIRECTORY"]}").Length !=
                           0;
            }

            // Any other MAPTO value is never treated as a duplicate.
            return false;
        }

        /// <summary>
        /// This method create the xml string from the combination of a filter (xml filter) and participant property values.
        /// </summary>
        /// <param name="participant">Participant DataSet</param>
        /// <param name="filterFields">Filtering data</param>
        /// <param name="processParticipant">boolean indicating whether it is a process participant</param>
        /// <returns>System.Xml.XmlDocument.</returns>
        private XmlDocument CreateParticipantXml(DataSet participant, string filterFields, bool processParticipant)
        {
            // Builds the document returned by GetParticipantWrapper. Elements are written in a
            // fixed order, each only while its show flag is still true.
            var participantDocument = new XmlDocument();

            //Create a document for filtering
            var filterDoc = new XmlDocument();
            //Create lists to contain all the users.
            var userListNonCoordinators = new List<string>();
            // Usernames are split by their COORDINATOR value, and each name appears at most once
            // in each list, since one user can come back in several joined rows.
            var userListCoordinators = new List<string>();

            //Create booleans to act as a filter
            bool showId = true;
            // Every flag starts true, so with no filter every element is written. A non-empty
            // filter turns off each element whose tag it does not contain.
            bool showName = true;
            bool showDesc = true;
            bool showType = true;
            bool showScope = true;
            bool showProcess = true;
            bool showAssociation = true;
            bool showRole = true;
            bool showViewGraphics = true;
            bool showAccessAllRequests = true;
            bool showReassignAction = true;
            bool showCancelRequest = true;
            bool showViewStatistics = true;
            bool showCommentsPermissions = true;
            bool showDatasourceQuery = true;

            // Get the participant Information
            DataRow partRow = participant.Tables[0].Rows[0];

            int participantId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(partRow, "ID_PARTICIPANT");
            string name = Selnotec.My.Data.DataAccess.GetStringFieldValue(partRow, "NAME");
            string type = Selnotec.My.Data.DataAccess.GetStringFieldValue(partRow, "ID_PARTICIPANT_TYPE");
            string description = Selnotec.My.Data.DataAccess.GetStringFieldValue(partRow, "DESCRIPTION");
            // Kept as the raw stored flag; it is written as GLOBAL or PROCESS.
            string scope = Selnotec.My.Data.DataAccess.GetStringFieldValue(partRow, "GLOBAL_SCOPE");
            // These stay null and -1 unless the process lookup below runs, and the Process element
            // is then written without children.
            string processName = null;
            int processVersion = -1;

            //Get Manager App & Version Information

            Hashtable appVerInfo = Helper.GetAppVerInfo();
            // Joins the three version parts with dots; for example major 5, minor 2 and build 100
            // give 5.2.100, which is written as the wfgVersion attribute.
            string wfgSchemaVersion = appVerInfo["majorVersion"] + "." + appVerInfo["minorVersion"] + "." + appVerInfo["wfgBuild"];

            //If there is a filter, deselect results that do not meet the criteria
            if (!string.IsNullOrEmpty(filterFields))
            {
                // The filter must be well-formed XML, or LoadXml throws. Only whether each child
                // of Participant is present matters; its content is never read.
                filterDoc.LoadXml(filterFields);
                // Example: a filter of <Participant><Name/></Participant> turns off every other
                // flag, so the output holds only the Name element.
                if (filterDoc.SelectSingleNode("Participant/ID") == null)
                {
                    showId = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Name") == null)
                {
                    showName = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Description") == null)
                {
                    showDesc = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Type") == null)
                {
                    showType = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Scope") == null)
                {
                    showScope = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Process") == null)
                {
                    showProcess = false;
                }
                if (filterDoc.SelectSingleNode("Participant/Associations") == null)
                {
                    showAssociation = false;
                }
                // The process-only elements are filtered only for process participants; for global
                // ones the method returns before reaching them.
                if (processParticipant)
                {
                    if (filterDoc.SelectSingleNode("Participant/Role") == null)
                    {
                        showRole = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/ViewGraphics") == null)
                    {
                        showViewGraphics = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/AccessAllRequests") == null)
                    {
                        showAccessAllRequests = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/ReassignAction") == null)
                    {
                        showReassignAction = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/CancelRequest") == null)
                    {
                        showCancelRequest = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/ViewStatistics") == null)
                    {
                        showViewStatistics = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/CommentsPermissions") == null)
                    {
                        showCommentsPermissions = false;
                    }
                    if (filterDoc.SelectSingleNode("Participant/DatasourceQuery") == null)
                    {
                        showDatasourceQuery = false;
                    }
                }
            }

            // Narrows each of the three association queries to this participant's rows.
            var criterias = new Selnotec.My.Data.FilterCriteriaCollection();
            criterias.Add(new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Eq));

            // Asking for ID_PARTICIPANT makes GetUsers join WFPARTICIPANT_MAPTO and add its
            // COORDINATOR column, which the split below reads.
            DataSet users = GetUsers(new[] { "ID_PARTICIPANT", "USERS.USERNAME", "COORDINATOR" }, null, criterias);
            // ID_PARTICIPANT joins GROUPS to WFPARTICIPANT_MAPTO. GROUPS is always joined to
            // DIRECTORY, which supplies DIRNAME.
            DataSet groups = GetGroups(new[] { "ID_PARTICIPANT", "GROUPNAME", "DIRNAME" }, null, criterias);
            // ID_PARTICIPANT joins DIRECTORY to WFPARTICIPANT_MAPTO, so only directories
            // associated with this participant come back.
            DataSet directories = GetDirectories(new[] { "ID_PARTICIPANT", "DIRNAME" }, null, criterias);

            // A process participant takes ID_PROCESS from its WFPROCESS_PARTICIPANT row; otherwise
            // it comes from WFPARTICIPANT. The table indexer returns null when the DataSet has no
            // such table, which selects the second source.
            int processId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(participant.Tables["WFPROCESS_PARTICIPANT"] == null ? partRow : participant.Tables["WFPROCESS_PARTICIPANT"].Rows[0], "ID_PROCESS");

            if (processId > -1)
            {
                var pdm = new ProcessDefinitionsManager(myDataAccess);
                DataSet ds = pdm.GetProcess(processId, new[] { "NAME, VERSION" });

                // The process name and version are used only by the Process element below.
                processName = Selnotec.My.Data.DataAccess.GetStringFieldValue(ds.Tables["WFPROCESS"].Rows[0], "NAME");
                processVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(ds.Tables["WFPROCESS"].Rows[0], "VERSION");
            }

            //Arrange users, groups and directories
            foreach (DataRow partUser in users.Tables[0].Rows)
            {
                string username = Selnotec.My.Data.DataAccess.GetStringFieldValue(partUser, "USERNAME");

                // A COORDINATOR value of Y sends the username to the coordinator list; any other
                // value sends it to the plain user list.
                if (Selnotec.My.Data.DataAccess.GetStringFieldValue(partUser, "COORDINATOR") == "Y")
                {
                    if (!userListCoordinators.Contains(username))
                    {
                        userListCoordinators.Add(username);
                    }
                }
                else
                {
                    if (!userListNonCoordinators.Contains(username))
                    {
                        userListNonCoordinators.Add(username);
                    }
                }
            }

            //Create XML
            XmlDeclaration xmlDeclaration = participantDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            // The declaration is inserted before the document element; at this point there is none
            // yet, so it becomes the first node.
            participantDocument.InsertBefore(xmlDeclaration, participantDocument.DocumentElement);
            // partNode is reused for every simple element, and rootNode is the Participant
            // element.
            XmlNode partNode, rootNode = participantDocument.CreateElement("Participant");
            // The attribute name is written exactly as spelled here; changing it changes the
            // output format.
            XmlAttribute attr = participantDocument.CreateAttribute("xmlStructureRevisision");
            attr.InnerText = "1.0";
            rootNode.Attributes.Append(attr);
            attr = participantDocument.CreateAttribute("wfgVersion");
            attr.InnerText = wfgSchemaVersion;
            rootNode.Attributes.Append(attr);
            attr = participantDocument.CreateAttribute("createdUtc");
            // InvariantCulture keeps the timestamp format independent of the server's culture
            // settings.
            attr.InnerText = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            rootNode.Attributes.Append(attr);
            // AppendChild returns the root element, which becomes the parent of every element
            // written after it.
            XmlNode parent = participantDocument.AppendChild(rootNode);
            if (showId)
            {
                partNode = participantDocument.CreateElement("ID");
                partNode.InnerText = Convert.ToString(participantId);
                parent.AppendChild(partNode);
            }
            if (showName)
            {
                partNode = participantDocument.CreateElement("Name");
                partNode.InnerText = name;
                parent.AppendChild(partNode);
            }
            if (showDesc)
            {
                partNode = participantDocument.CreateElement("Description");
                partNode.InnerText = description;
                parent.AppendChild(partNode);
            }
            if (showType)
            {
                partNode = participantDocument.CreateElement("Type");
                partNode.InnerText = type;
                parent.AppendChild(partNode);
            }
            if (showScope)
            {
                partNode = participantDocument.CreateElement("Scope");
                // Y maps to GLOBAL, and any other value, including empty, maps to PROCESS.
                partNode.InnerText = scope == "Y" ? "GLOBAL" : "PROCESS";
                parent.AppendChild(partNode);
            }
            // Associations are written whole or not at all. All four sub-elements appear even when
            // they are empty.
            if (showAssociation)
            {
                //Create an association node
                XmlNode associationNode = participantDocument.CreateElement("Associations");
                parent.AppendChild(associationNode);

                //Build User Section
                XmlNode users1Node = participantDocument.CreateElement("Users");
                associationNode.AppendChild(users1Node);

                // Plain users are written as User/Username, the same path the Associations parser
                // reads.
                foreach (string userName in userListNonCoordinators)
                {
                    XmlNode userNode = participantDocument.CreateElement("User");
                    XmlNode usernameNode = participantDocument.CreateElement("Username");
                    usernameNode.InnerText = userName;

                    userNode.AppendChild(usernameNode);
                    users1Node.AppendChild(userNode);
                }

                //Build Group Section
                XmlNode groupsNode = participantDocument.CreateElement("Groups");
                associationNode.AppendChild(groupsNode);
                // One Group is written per query row, with the directory name nested inside it.
                foreach (DataRow partGroup in groups.Tables[0].Rows)
                {
                    string directoryName = Selnotec.My.Data.DataAccess.GetStringFieldValue(partGroup, "DIRNAME");
                    string groupName = Selnotec.My.Data.DataAccess.GetStringFieldValue(partGroup, "GROUPNAME");

                    XmlNode groupNode = participantDocument.CreateElement("Group");
                    XmlNode groupNameNode = participantDocument.CreateElement("Name");
                    groupNameNode.InnerText = groupName;

                    XmlNode directoryNode = participantDocument.CreateElement("Directory");
                    XmlNode directoryNameNode = participantDocument.CreateElement("Name");
                    directoryNameNode.InnerText = directoryName;

                    directoryNode.AppendChild(directoryNameNode);
                    // The group Name is appended before Directory. The parser finds the group name
                    // with .//Name, which takes the first Name in document order, so this order
                    // keeps the group and directory names from being swapped when the XML is read
                    // back.
                    groupNode.AppendChild(groupNameNode);
                    groupNode.AppendChild(directoryNode);
                    groupsNode.AppendChild(groupNode);
                }

                //Build Directory Section
                XmlNode directoriesNode = participantDocument.CreateElement("Directories");
                associationNode.AppendChild(directoriesNode);
                // One Directory element is written per associated directory row.
                foreach (DataRow dir in directories.Tables[0].Rows)
                {
                    string directoryName = Selnotec.My.Data.DataAccess.GetStringFieldValue(dir, "DIRNAME");

                    XmlNode directoryNode = participantDocument.CreateElement("Directory");
                    XmlNode directoryNameNode = participantDocument.CreateElement("Name");
                    directoryNameNode.InnerText = directoryName;

                    directoryNode.AppendChild(directoryNameNode);
                    directoriesNode.AppendChild(directoryNode);
                }

                //Build Coordinator Section
                XmlNode coordinatorsNode = participantDocument.CreateElement("Coordinators");
                associationNode.AppendChild(coordinatorsNode);

                // Coordinators are written under Coordinators with the same User/Username shape as
                // plain users.
                foreach (string userName in userListCoordinators)
                {
                    XmlNode userNode = participantDocument.CreateElement("User");
                    XmlNode usernameNode = participantDocument.CreateElement("Username");
                    usernameNode.InnerText = userName;

                    userNode.AppendChild(usernameNode);
                    coordinatorsNode.AppendChild(userNode);
                }
            }
            if (showProcess)
            {
                XmlNode processNode = participantDocument.CreateElement("Process");
                parent.AppendChild(processNode);

                // Name and Version are written only when the lookup above found a positive process
                // ID, a name and a positive version.
                if (processId > 0 && !string.IsNullOrEmpty(processName) && processVersion > 0)
                {
                    XmlNode processNameNode = participantDocument.CreateElement("Name");
                    processNameNode.InnerText = processName;
                    processNode.AppendChild(processNameNode);

                    XmlNode processVersionNode = participantDocument.CreateElement("Version");
                    processVersionNode.InnerText = Convert.ToString(processVersion);
                    processNode.AppendChild(processVersionNode);
                }
            }

            // Global participants stop here. Only process participants have a
            // WFPROCESS_PARTICIPANT row to read the remaining fields from.
            if (!processParticipant)
            {
                return participantDocument;
            }

            // get the process participant part of the information
            var processParticipant1 = participant.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
            // These process-level fields are read from the WFPROCESS_PARTICIPANT row, not from
            // WFPARTICIPANT.
            var role = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "ID_PARTICIPANT_ROLE");
            var viewGraphics = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "VIEW_GRAPHICS");
            var accessAllRequests =
                Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "ACCESS_ALL_REQUESTS", "N");
            var reassignAction = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "REASSIGN_ACTION");
            var cancelRequest = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "CANCEL_REQUEST");
            var viewStatistics = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "VIEW_STATISTICS");
            var commentsPermissions =
                Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "COMMENTS_PERMISSIONS");
            // The stored DATASOURCE_QUERY is written under the DatasourceQuery element.
            var scopeQuery = Selnotec.My.Data.DataAccess.GetStringFieldValue(processParticipant1, "DATASOURCE_QUERY");

            //Process xml c'ing the participant
            if (showRole)
            {
                partNode = participantDocument.CreateElement("Role");
                partNode.InnerText = role;
                parent.AppendChild(partNode);
            }
            if (showViewGraphics)
            {
                partNode = participantDocument.CreateElement("ViewGraphics");
                partNode.InnerText = viewGraphics;
                parent.AppendChild(partNode);
            }
            if (showAccessAllRequests)
            {
                partNode = participantDocument.CreateElement("AccessAllRequests");
                partNode.InnerText = accessAllRequests;
                parent.AppendChild(partNode);
            }
            if (showReassignAction)
            {
                partNode = participantDocument.CreateElement("ReassignAction");
                partNode.InnerText = reassignAction;
                parent.AppendChild(partNode);
            }
            if (showCancelRequest)
            {
                partNode = participantDocument.CreateElement("CancelRequest");
                partNode.InnerText = cancelRequest;
                parent.AppendChild(partNode);
            }
            if (showViewStatistics)
            {
                partNode = participantDocument.CreateElement("ViewStatistics");
                partNode.InnerText = viewStatistics;
                parent.AppendChild(partNode);
            }
            if (showCommentsPermissions)
            {
                partNode = participantDocument.CreateElement("CommentsPermissions");
                partNode.InnerText = commentsPermissions;
                parent.AppendChild(partNode);
            }
            if (showDatasourceQuery)
            {
                partNode = participantDocument.CreateElement("DatasourceQuery");
                partNode.InnerText = scopeQuery;
                parent.AppendChild(partNode);
            }

            // Returned as a document; the caller turns it into indented text.
            return participantDocument;
        }

        /// <summary>
        /// Wrapper method.
        /// Modify the properties of an existing global or process-specific participant, including associations.
        /// If multiple groups have the same name and a group name is specified, this method will throw an exception
        /// if the group name is also not specified
        /// If a coordinator user association is in both the associations and the coordinators xml node, the coordinator
        /// user association will be contained in the associations list
        /// Throw an exception if a participant association is specified but does not exist in the WF, except if ignoreMissingAssociations is true
        /// </summary>
        /// <param name="participantName">Participant name</param>
        /// <param name="participantId">Participant participantId, a value of -1 indicates to use the participant name</param>
        /// <param name="processName">Process name</param>
        /// <param name="processVersion">Process Version</param>
        /// <param name="processId">Process participantId, a value of -1 indicates to use the process name</param>
        /// <param name="participantDefinition">Participant Xml String</param>
        /// <param name="ignoreMissingAssociations">Indicates whether to ignore a missing participant association</param>
        /// <param name="currentUser">WorkflowUserIdentity</param>
        /// <param name="settings">Settings</param>
        public void UpdateParticipantWrapper(string participantName, int participantId, string processName, int processVersion,
            int processId, string participantDefinition, bool ignoreMissingAssociations, WorkflowUserIdentity currentUser, Settings settings)
        {
            // Set from the arguments, not from the stored participant: giving a process ID or name
            // makes this a process-level update.
            bool isProcessParticipant = false;
            // Marks a change that has to go through the process participant rewrite; both the
            // process status check and the final save path depend on it.
            bool needsOverwrite = false;
            // Granted only to a folder manager of this process's folder when the settings allow
            // managers to edit global participants.
            bool isGlobalParticipantUpdateAllowed = false;
            bool isGlobalParticipant;
            // Despite its name, this means "may edit this global participant": it is set for a
            // global participant when the caller is an administrator or has the global-update
            // permission above.
            bool isAdministrator = false;

            ProcessDefinitionsManager pdm = null;
            ProcessParticipantsManager processParticipantsManager = null;

            string processStatus = null;

            int folderId = -1;


             // Parsing validates each element that is present and throws on a bad value. Elements
             // left out come back null and mean "leave unchanged". The ANSI setting is passed on
             // to the name encoding.
             var participant = new Participant(participantDefinition, settings.AdministrationRestrictNamesToAnsi);

            // Get the necessary information and do some validations
            if (processId > 0 || !string.IsNullOrEmpty(processName))
            {
                // A process context switches loading and saving to the ProcessDefinitionsManager
                // and ProcessParticipantsManager path.
                isProcessParticipant = true;
                pdm = new ProcessDefinitionsManager(myDataAccess);
                processParticipantsManager = new ProcessParticipantsManager(myDataAccess);

                // The process ID is resolved from name and version only when it was not given.
                if (processId < 0 && !string.IsNullOrEmpty(processName))
                {
                    processId = processVersion > 0
                        ? pdm.GetProcessIdFromNameAndVersion(processName, processVersion)
                        : pdm.GetProcessIdFromName(processName);
                }

                // The whole process row is loaded; its status decides at the end whether a process
                // participant may be rewritten.
                DataSet myProcess = pdm.GetProcess(processId);
                if (myProcess.Tables["WFPROCESS"].Rows.Count > 0)
                {
                    // Kept for the ACTIVE and ARCHIVE check near the end.
                    processStatus = myProcess.Tables["WFPROCESS"].Rows[0]["ID_PROCESS_STATUS"].ToString();

                    if (!currentUser.IsAdministrator)
                    {
                        // Non-administrators must be process folder managers of the process's
                        // folder.
                        if (currentUser.IsProcessFolderManager)
                        {
                            if (myProcess.Tables["WFPROCESS"].Rows.Count > 0)
                            {
                                folderId = Convert.ToInt32(myProcess.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"]);
                            }

                            // folderId stays -1 without a process row, which fails this test.
                            if (folderId > 0 && currentUser.IsMemberOfProcessFolderManager(folderId))
                            {
                                // With the restriction setting off, a folder manager may also edit
                                // global participants through this process.
                                if (settings.AdministrationRestrictManagerToModifyGlobalParticipant == false)
                                    isGlobalParticipantUpdateAllowed = true;
                            }
                            else
                            {
                                throw new Exception("Security error: User does not have the required privileges.");
                            }
                        }
                        else
                        {
                            throw new Exception("Security error: User does not have the required privileges.");
                        }
                    }
                }
            }

            // The name lookup also receives pdm, so it reuses that manager; pdm is null for a
            // global update, and the lookup then creates its own manager if it needs one.
            if (participantId < 0)
            {
                participantId = GetParticipantIdFromInfo(participantName, processName, processVersion, ref processId, pdm);
            }


            // A process update loads the participant through ProcessDefinitionsManager together
            // with WFPARTICIPANT_MAPTO and WFPROCESS_PARTICIPANT. A global update loads
            // WFPARTICIPANT and all of its association rows.
            DataSet participantDataSet = isProcessParticipant
                ? pdm.GetParticipant(participantId, processId, null, new[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT" })
                : GetParticipant(participantId, null, true, null);

            // An unknown ID is reported here rather than failing on Rows[0].
            if (participantDataSet.Tables["WFPARTICIPANT"].Rows.Count == 0)
            {
                throw new Exception("Participant was not found.");
            }

            DataRow participantRow = participantDataSet.Tables["WFPARTICIPANT"].Rows[0];

            // The type and name before any edit; they are used by the rename check and by the
            // type-change rules at the end.
            var originalType = participantRow["ID_PARTICIPANT_TYPE"].ToString();
            var originalName = participantRow["NAME"].ToString();

            isGlobalParticipant = participantRow["GLOBAL_SCOPE"].ToString() == "Y";

            // Only meaningful for a global participant; the checks below consult it only in that
            // case.
            if (isGlobalParticipant && (currentUser.IsAdministrator || isGlobalParticipantUpdateAllowed))
            {
                isAdministrator = true;
            }

            // Scope is compared only when the XML gives one. For example, Scope GLOBAL on a
            // process-specific participant throws.
            if (participant.IsGlobal != null && isGlobalParticipant != participant.IsGlobal)
            {
                throw new Exception("Cannot change the scope of a participant.");
            }

            // If the participant name needs to be updated, ensure that it doesn't conflict with another participant name
            if (participant.Name != null && originalName != participant.Name)
            {
                // A global rename is checked against every participant name, global or
                // process-specific.
                if (isGlobalParticipant)
                {
                    // The existence check runs before the permission check just below.
                    if (ParticipantExists(participant.Name))
                    {
                        throw new Exception("Participant name is already in use.");
                    }

                    // Renaming a global participant needs the rights computed above.
                    if (!isAdministrator)
                    {
                        throw new Exception("User is not allowed to modify global participants.");
                    }
                }
                else
                {
                    // A process-specific rename only has to be unique within the process.
                    if (isProcessParticipant && !processParticipantsManager.IsProcessParticipantUnique(participantId,
                        participant.Name, processId))
                    {
                        throw new Exception("Participant name is already in use.");
                    }
                }

                // A renamed process participant goes through the process rewrite path; a renamed
                // global participant is saved directly.
                if (isProcessParticipant) needsOverwrite = true;
                // The value stored is the name already encoded by the Participant parser.
                participantRow["NAME"] = participant.Name;
            }

            // Update the description
            if (participant.Description != null && participantRow["DESCRIPTION"].ToString() !=
                participant.Description)
            {
                // A description change on a global participant needs edit rights; an unchanged
                // description is skipped entirely.
                if (isGlobalParticipant && !isAdministrator)
                {
                    throw new Exception("User is not allowed to modify global participants.");
                }

                participantRow["DESCRIPTION"] = participant.Description;
            }

            // Update the participant type
            if (participant.Type != null)
            {
                // For a global participant without edit rights, only a real change of type is
                // refused; repeating the same type is allowed.
                if (isGlobalParticipant && !isAdministrator && participantRow["ID_PARTICIPANT_TYPE"].ToString() !=
                    participant.Type)
                {
                    throw new Exception("User is not allowed to modify global participants.");
                }

                // The type comes upper-cased from the parser.
                participantRow["ID_PARTICIPANT_TYPE"] = participant.Type;
            }


            // The role and right flags exist only on the WFPROCESS_PARTICIPANT row, so only
            // process updates change them.
            if (isProcessParticipant)
            {
                // Process Participants Element update
                DataRow processParticipants = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];

                // The role before any edit; it decides which role-change rule applies and whether
                // the supervisor rights are revisited.
                string originalRole = processParticipants["ID_PARTICIPANT_ROLE"].ToString();

                // Update the role after checking different cases
                if (participant.Role != null && originalRole != participant.Role)
                {
                    // Leaving REQUESTER is refused while any activity of this participant in the
                    // process is assigned PUSH_AUTO_REQUESTER.
                    if (originalRole == "REQUESTER")
                    {
                        foreach (DataRow row in processParticipantsManager.GetActivity(participantId, processId).Tables["WFACTIVITY"].Rows)
                        {
                            if (Selnotec.My.Data.DataAccess.GetStringFieldValue(row, "ID_ASSIGN_TYPE") ==
                                    "PUSH_AUTO_REQUESTER")
                            {
                                throw new Exception("Process participant role cannot be changed from " + originalRole +
                                                    " because it is used in an action.");
                            }
                        }
                    }
                    else
                    {
                        // Becoming REQUESTER is refused when the process already has one; for
                        // example, a count of 1 from CountParticipantRoleFromProcess throws.
                        if (participant.Role == "REQUESTER")
                        {
                            if (
                                processParticipantsManager.CountParticipantRoleFromProcess(participantId, processId, "REQUESTER") > 0)
                            {
                                throw new Exception("There cannot be more than one " + participant.Role +
                                                    " role in each process.");
                            }
                        }
                    } // end else

                    // update
                    processParticipants["ID_PARTICIPANT_ROLE"] = participant.Role;

                    // reset the scope query if not a supervisor
                    if (processParticipants["ID_PARTICIPANT_ROLE"].ToString() != "SUPERVISOR")
                    {
                        // Only supervisors keep a scope query, so any other new role clears the
                        // stored one.
                        processParticipants["DATASOURCE_QUERY"] = string.Empty;
                    }

                    // A role change always goes through the process rewrite path.
                    needsOverwrite = true;
                }

                // Update the ViewGraphics
                if (participant.ViewGraphics != null)
                {
                    // The nullable flag maps to the stored Y or N, and it counts as a change only
                    // when it differs from the current value.
                    string viewGraphics = participant.ViewGraphics == true ? "Y" : "N";
                    if (processParticipants["VIEW_GRAPHICS"].ToString() != viewGraphics)
                    {
                        processParticipants["VIEW_GRAPHICS"] = viewGraphics;
                        needsOverwrite = true;
                    }
                }

                // Update the accessallrequests
                if (participant.AccessAllRequests != null)
                {
                    // Handled like ViewGraphics: null leaves the stored value alone.
                    string accessAllRequests = participant.AccessAllRequests == true ? "Y" : "N";
                    if (processParticipants["ACCESS_ALL_REQUESTS"].ToString() != accessAllRequests)
                    {
                        processParticipants["ACCESS_ALL_REQUESTS"] = accessAllRequests;
                        needsOverwrite = true;
                    }
                }

                // Update the supervisor rights
                bool supervisorRightsChanged = false;


                // This block runs when a value is given or when the role is or was SUPERVISOR, and
                // an omitted value counts as N. Example: changing SUPERVISOR to ACTOR with
                // ReassignAction omitted stores N, clearing the old right.
                if (participant.ReassignAction != null || participant.Role == "SUPERVISOR" || originalRole == "SUPERVISOR")
                {
                    // The test uses the role already written above, so a request that sets Role
                    // SUPERVISOR in the same call may also grant the right.
                    if (participant.ReassignAction == true && processParticipants["ID_PARTICIPANT_ROLE"].ToString() != "SUPERVISOR")
                    {
                        throw new Exception(
                            "Participant supervisor permissions cannot be changed for a participant with role " +
                            processParticipants["ID_PARTICIPANT_ROLE"] + ".");
                    }
                    // Both an omitted value and false give N here.
                    string reassignAction = participant.ReassignAction == true ? "Y" : "N";
                    if (processParticipants["REASSIGN_ACTION"].ToString() != reassignAction)
                    {
                        processParticipants["REASSIGN_ACTION"] = reassignAction;
                        needsOverwrite = true;
                        // Remembers that the bit mask has to be rebuilt below.
                        supervisorRightsChanged = true;
                    }
                }

                // Same pattern as the reassign right, for CANCEL_REQUEST.
                if (participant.CancelRequest != null || participant.Role == "SUPERVISOR" || originalRole == "SUPERVISOR")
                {
                    if (participant.CancelRequest == true && processParticipants["ID_PARTICIPANT_ROLE"].ToString() != "SUPERVISOR")
                    {
                        throw new Exception(
                            "Participant supervisor permissions cannot be changed for a participant with role " +
                            processParticipants["ID_PARTICIPANT_ROLE"] + ".");
                    }
                    string cancelRequest = participant.CancelRequest == true ? "Y" : "N";
                    if (processParticipants["CANCEL_REQUEST"].ToString() != cancelRequest)
                    {
                        processParticipants["CANCEL_REQUEST"] = cancelRequest;
                        needsOverwrite = true;
                        supervisorRightsChanged = true;
                    }
                }

                // Same pattern again, for VIEW_STATISTICS.
                if (participant.ViewStatistics != null || participant.Role == "SUPERVISOR" || originalRole == "SUPERVISOR")
                {
                    if (participant.ViewStatistics == true && processParticipants["ID_PARTICIPANT_ROLE"].ToString() != "SUPERVISOR")
                    {
                        throw new Exception(
                            "Participant supervisor permissions cannot be changed for a participant with role " +
                            processParticipants["ID_PARTICIPANT_ROLE"] + ".");
                    }
                    string viewStatistics = participant.ViewStatistics == true ? "Y" : "N";
                    if (processParticipants["VIEW_STATISTICS"].ToString() != viewStatistics)
                    {
                        processParticipants["VIEW_STATISTICS"] = viewStatistics;
                        needsOverwrite = true;
                        supervisorRightsChanged = true;
                    }
                }

                // Supervisors are always held at RW comments permission; other roles take the
                // value given.
                if (participant.CommentsPermissions != null || processParticipants["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR")
                {
                    if (processParticipants["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR")
                    {
                        // A supervisor not yet at RW is raised to RW, and any value supplied is
                        // ignored. One already at RW refuses a lower supplied value.
                        if (processParticipants["COMMENTS_PERMISSIONS"].ToString() != "RW")
                        {
                            processParticipants["COMMENTS_PERMISSIONS"] = "RW";
                            needsOverwrite = true;
                        }
                        else
                        {
                            if (participant.CommentsPermissions != null && participant.CommentsPermissions != "RW")
                            {
                                throw new Exception(
                                    "Cannot specify a comments permission for a participant of role SUPERVISOR lesser than Read + Write.");
                            }
                        }
                    }
                    else if (processParticipants["COMMENTS_PERMISSIONS"].ToString() != participant.CommentsPermissions)
                    {
                        // The role here is not SUPERVISOR, so the outer condition means a value
                        // was supplied; it is stored as given, an empty string included.
                        processParticipants["COMMENTS_PERMISSIONS"] = participant.CommentsPermissions;
                        needsOverwrite = true;
                    }
                }

                // A scope query is accepted only for a supervisor, and only after
                // IsProcessSupervisorScopeQueryValid has test-run it.
                if (participant.DatasourceQuery != null && processParticipants["DATASOURCE_QUERY"].ToString() != participant.DatasourceQuery)
                {
                    if (processParticipants["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR")
                    {
                        if (!IsProcessSupervisorScopeQueryValid(participant.DatasourceQuery))
                        {
                            throw new Exception("Supervisor limited scope query is invalid.");
                        }
                        processParticipants["DATASOURCE_QUERY"] = participant.DatasourceQuery;
                        needsOverwrite = true;
                    }
                    else
                    {
                        throw new Exception(
                            "Cannot specify a supervisor limited scope query for a participant of role " +
                            processParticipants["ID_PARTICIPANT_ROLE"] + ". The participant must be SUPERVISOR.");
                    }
                }

                // The bit mask is rebuilt from the request, with omitted rights counted as off.
                // Reassign is 1, cancel 2 and statistics 4, so Y, N, Y gives 5.
                if (supervisorRightsChanged)
                {
                    processParticipants["SUPERVISOR_ACCESSRIGHTS"] =
                        (Convert.ToBoolean(participant.ReassignAction) ? (int)SupervisorRights.ReassignAction : 0) +
                        (Convert.ToBoolean(participant.CancelRequest) ? (int)SupervisorRights.CancelRequest : 0) +
                        (Convert.ToBoolean(participant.ViewStatistics) ? (int)SupervisorRights.ViewStatistic : 0);
                }

                if (needsOverwrite)
                {
                    // The status check comes after all edits, so a request that needs no rewrite
                    // is not refused for an ACTIVE or ARCHIVE process.
                    if (processStatus == "ACTIVE" || processStatus == "ARCHIVE")
                    {
                        throw new Exception(
                            $"Cannot modify a process participant whose process has a status of {processStatus}.");
                    }
                }
            }

            // Update the associations, if any
            if (participant.Associations.Count > 0)
            {
                // Replacing the associations of a global participant needs edit rights.
                if (isGlobalParticipant && !isAdministrator)
                {
                    throw new Exception("User is not allowed to modify global participants.");
                }

                // The associations given replace all existing ones: every current row is marked
                // deleted first.
                foreach (DataRow row in participantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
                {
                    row.Delete();
                }

                // The new rows are numbered from the stored maximum, above the rows just marked
                // deleted.
                AddAssociationsToParticipantDataSet(participant.Associations, ref participantDataSet, ignoreMissingAssociations);

                // The replacement set is checked against the new or current type before saving.
                ValidateParticipantAssociations(participantDataSet, true);
            }
            else
            {
                // Without new associations, the current ones are still checked when the type may
                // change. For example, ROLE changed to HUMAN with two users throws.
                if (originalType != participant.Type)
                {
                    ValidateParticipantAssociations(participantDataSet, true);
                }
            }

            // Throws when this participant's use in activities forbids the type change.
            if (!ValidateParticipantRoleRules(participantId, originalType, participant.Type)) return;

            // Save the information. A global participant is updated directly, while a process participant
            // requires the process definition to be overwritten.
            if (isProcessParticipant == false)
            {
                // A global participant saves WFPARTICIPANT and its association rows directly.
                UpdateParticipant(participantDataSet);
            }
            else if (isProcessParticipant & needsOverwrite)
            {
                // The WFPROCESS table is copied because a DataTable can belong to only one
                // DataSet. ProcessParticipantsManager then receives the participant and process
                // data together.
                DataSet process = pdm.GetProcess(processId);
                participantDataSet.Tables.Add(process.Tables["WFPROCESS"].Copy());

                processParticipantsManager.UpdateParticipant(participantId, participantDataSet, currentUser, true);
            }
        }

        /// <summary>
        /// Parses a participant XML definition into nullable properties; null means the element was
        /// absent, so callers can tell "leave unchanged" from a value. Each element that is present
        /// is validated, and a bad value throws.
        /// </summary>
        private class Participant
        {
            public Participant(string xml, bool isAnsi)
            {
                var xmlDocument = new XmlDocument();
                // Malformed input throws an XmlException before any property is set.
                xmlDocument.LoadXml(xml);

                // Every path is absolute under a root named Participant, except Associations,
                // which is searched at any depth.
                XmlNode definitionNode = xmlDocument.SelectSingleNode("/Participant/Name");
                if (definitionNode == null)
                {
                    Name = null;
                }
                else
                {
                    if (definitionNode.InnerText.Length > 0)
                    {
                        // The name passes through Helper.EncodeName with the ANSI flag. An empty
                        // Name element throws rather than meaning "unset".
                        Name = Helper.EncodeName(definitionNode.InnerText, true, null, isAnsi);
                    }
                    else
                    {
                        throw new Exception("Participant name cannot be empty.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/Description");
                if (definitionNode == null)
                {
                    Description = null;
                }
                else
                {
                    // An empty Description element throws, unlike an absent one.
                    if (definitionNode.InnerText.Length > 0)
                    {
                        Description = definitionNode.InnerText;
                    }
                    else
                    {
                        throw new Exception("Participant description cannot be empty.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/Scope");
                if (definitionNode == null)
                {
                    IsGlobal = null;
                }
                else
                {
                    // Scope is case-insensitive: global gives true, Process gives false, and
                    // anything else throws.
                    if (definitionNode.InnerText.ToUpper() == "PROCESS" || definitionNode.InnerText.ToUpper() == "GLOBAL")
                    {
                        IsGlobal = definitionNode.InnerText.ToUpper() == "GLOBAL";
                    }
                    else
                    {
                        throw new Exception("Participant scope is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/Type");
                if (definitionNode == null)
                {
                    Type = null;
                }
                else
                {
                    // Only HUMAN, ROLE and COORDINATOR are accepted, in any case, and the value is
                    // stored upper-cased.
                    if (definitionNode.InnerText.ToUpper() == "HUMAN" ||
                        definitionNode.InnerText.ToUpper() == "ROLE" ||
                        definitionNode.InnerText.ToUpper() == "COORDINATOR")
                    {
                        Type = definitionNode.InnerText.ToUpper();
                    }
                    else
                    {
                        throw new Exception("Participant type is invalid.");
                    }
                }

                // //Associations matches the first Associations element at any depth. With none,
                // an empty Associations is built, so Count is 0.
                definitionNode = xmlDocument.SelectSingleNode("//Associations");
                Associations = definitionNode == null ? new Associations(null) : new Associations(definitionNode.OuterXml);

                definitionNode = xmlDocument.SelectSingleNode("/Participant/Process");
                if (definitionNode == null)
                {
                    ProcessName = null;
                    ProcessVersion = null;
                }
                else
                {
                    // Check if the process name tag is inserted
                    definitionNode = xmlDocument.SelectSingleNode("/Participant/Process/Name");
                    // A Process element without a Name child leaves ProcessName null, so
                    // CreateParticipantWrapper treats the definition as having no process.
                    if (definitionNode != null)
                    {
                        if (string.IsNullOrEmpty(definitionNode.InnerText))
                        {
                            throw new Exception("Participant process name cannot be empty.");
                        }

                        ProcessName = definitionNode.InnerText;
                    }

                    // Check if the process version tag is inserted
                    definitionNode = xmlDocument.SelectSingleNode("/Participant/Process/Version");
                    if (definitionNode != null)
                    {
                        // Non-numeric text throws from Convert.ToInt32; zero or a negative number
                        // throws the version message below.
                        if (Convert.ToInt32(definitionNode.InnerText) > 0)
                        {
                            ProcessVersion = Convert.ToInt32(definitionNode.InnerText);
                        }
                        else
                        {
                            throw new Exception("Participant process version is invalid.");
                        }
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/Role");
                // From Role on, an empty element counts as absent, unlike Name and Description,
                // which reject empty text.
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    Role = null;
                }
                else
                {
                    // Only REQUESTER, ACTOR and SUPERVISOR are accepted, in any case, and the
                    // value is stored upper-cased.
                    if (definitionNode.InnerText.ToUpper() == "REQUESTER" ||
                        definitionNode.InnerText.ToUpper() == "ACTOR" ||
                        definitionNode.InnerText.ToUpper() == "SUPERVISOR")
                    {
                        Role = definitionNode.InnerText.ToUpper();
                    }
                    else
                    {
                        throw new Exception("Participant role is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/ViewGraphics");
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    ViewGraphics = null;
                }
                else
                {
                    // Only Y or N, in either case, are accepted; they become true and false.
                    if (definitionNode.InnerText.ToUpper() == "Y" || definitionNode.InnerText.ToUpper() == "N")
                    {
                        ViewGraphics = definitionNode.InnerText.ToUpper() == "Y";
                    }
                    else
                    {
                        throw new Exception("Participant view graphics permission is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/AccessAllRequests");
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    AccessAllRequests = null;
                }
                else
                {
                    // Same Y/N rule as ViewGraphics.
                    if (definitionNode.InnerText.ToUpper() == "Y" || definitionNode.InnerText.ToUpper() == "N")
                    {
                        AccessAllRequests = definitionNode.InnerText.ToUpper() == "Y";
                    }
                    else
                    {
                        throw new Exception("Participant access all requests permission is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/ReassignAction");
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    ReassignAction = null;
                }
                else
                {
                    // Same Y/N rule; an empty element leaves the right unspecified.
                    if (definitionNode.InnerText.ToUpper() == "Y" || definitionNode.InnerText.ToUpper() == "N")
                    {
                        ReassignAction = definitionNode.InnerText.ToUpper() == "Y";
                    }
                    else
                    {
                        throw new Exception("Participant reassign action is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/CancelRequest");
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    CancelRequest = null;
                }
                else
                {
                    // Same Y/N rule, for the cancel-request right.
                    if (definitionNode.InnerText.ToUpper() == "Y" || definitionNode.InnerText.ToUpper() == "N")
                    {
                        CancelRequest = definitionNode.InnerText.ToUpper() == "Y";
                    }
                    else
                    {
                        throw new Exception("Participant cancel request permission is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/ViewStatistics");
                if (definitionNode == null || string.IsNullOrEmpty(definitionNode.InnerText))
                {
                    ViewStatistics = null;
                }
                else
                {
                    // Same Y/N rule, for the view-statistics right.
                    if (definitionNode.InnerText.ToUpper() == "Y" || definitionNode.InnerText.ToUpper() == "N")
                    {
                        ViewStatistics = definitionNode.InnerText.ToUpper() == "Y";
                    }
                    else
                    {
                        throw new Exception("Participant view statistics permission is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/CommentsPermissions");
                if (definitionNode == null)
                {
                    CommentsPermissions = null;
                }
                else
                {
                    // Empty, R and RW are accepted. Empty is kept as an empty string, which
                    // differs from an absent element (null), and both wrappers treat the two
                    // differently.
                    if (definitionNode.InnerText == string.Empty || definitionNode.InnerText.ToUpper() == "R" || definitionNode.InnerText.ToUpper() == "RW")
                    {
                        CommentsPermissions = definitionNode.InnerText.ToUpper();
                    }
                    else
                    {
                        throw new Exception("Participant comments permission is invalid.");
                    }
                }

                definitionNode = xmlDocument.SelectSingleNode("/Participant/DatasourceQuery");
                // The query text is kept exactly as given, empty included; it is validated only
                // when applied to a supervisor.
                DatasourceQuery = definitionNode != null ? definitionNode.InnerText : null;
            }

            public string Name { get; }
            public string Description { get; }
            public string Type { get; }
            public Associations Associations { get; }
            /// <summary>
            /// Null when the Scope element was absent.
            /// </summary>
            public bool? IsGlobal { get; }
            public string ProcessName { get; }
            public int? ProcessVersion { get; }
            public string Role { get; }
            public bool? ViewGraphics { get; }
            public bool? AccessAllRequests { get; }
            public bool? ReassignAction { get; }
            public bool? CancelRequest { get; }
            public bool? ViewStatistics { get; }
            public string CommentsPermissions { get; }
            public string DatasourceQuery { get; }
        }

        /// <summary>
        /// Parses an Associations XML fragment into four lists. Group and directory names are
        /// upper-cased; usernames and coordinator names are kept as written.
        /// </summary>
        private class Associations
        {
            public Associations(string xml)
            {
                // The lists are created before the empty check, so a null or empty input still
                // gives four empty, non-null lists.
                Users = new List<string>();
                Groups = new List<Tuple<string, string>>();
                Directories = new List<string>();
                Coordinators = new List<string>();

                if (string.IsNullOrEmpty(xml))
                {
                    return;
                }

                var doc = new XmlDocument();
                // A malformed fragment throws an XmlException here.
                doc.LoadXml(xml);

                // First find all the usernames if present
                XmlNodeList nl = doc.SelectNodes("/Associations/Users/User");

                if (nl != null)
                {
                    foreach (XmlNode currentNode in nl)
                    {
                        // A User with a missing or empty Username is skipped without error.
                        XmlNode username = currentNode.SelectSingleNode(".//Username");
                        if (username != null && username.InnerText.Length > 0)
                        {
                            Users.Add(username.InnerText);
                        }
                    }
                }

                // Find all the group names and directories they belong
                nl = doc.SelectNodes("/Associations/Groups/Group");
                if (nl != null)
                {
                    foreach (XmlNode currentNode in nl)
                    {
                        // .//Name takes the first Name descendant in document order, so a group's
                        // own Name must come before its Directory element.
                        XmlNode groupName = currentNode.SelectSingleNode(".//Name");
                        if (groupName != null)
                        {
                            string groupNameString = groupName.InnerText.ToUpper();
                            if (groupNameString.Length != 0)
                            {
                                // Without Directory/Name the directory stays empty, which makes
                                // the callers search for the group in every directory.
                                var directoryName = "";
                                var directory = currentNode.SelectSingleNode("Directory/Name");
                                if (directory != null)
                                {
                                    directoryName = directory.InnerText.ToUpper();
                                }

                                Groups.Add(new Tuple<string, string>(groupNameString, directoryName));
                            }
                        }
                    }
                }

                // Find all the directory names
                nl = doc.SelectNodes("/Associations/Directories/Directory");
                if (nl != null)
                {
                    foreach (XmlNode currentNode in nl)
                    {
                        // A directory's Name is upper-cased, and an empty one is skipped.
                        XmlNode directoryName = currentNode.SelectSingleNode(".//Name");
                        if (directoryName != null)
                        {
                            string directoryNameString = directoryName.InnerText.ToUpper();
                            if (directoryNameString.Length > 0)
                            {
                                Directories.Add(directoryNameString);
                            }
                        }
                    }
                }

                // Coordinators
                // Get all coordinators.
                nl = doc.SelectNodes("/Associations/Coordinators/User");
                if (nl == null)
                {
                    return;
                }

                foreach (XmlNode currentNode in nl)
                {
                    // Coordinators are read from User/Username under Coordinators, the same shape
                    // as plain users.
                    XmlNode username = currentNode.SelectSingleNode(".//Username");
                    if (username == null) continue;
                    string usernameString = username.InnerText;
                    if (usernameString.Length > 0)
                    {
                        Coordinators.Add(usernameString);
                    }
                }
            }

            /// <summary>
            /// The total of all four lists; UpdateParticipantWrapper replaces the associations only
            /// when this is above zero.
            /// </summary>
            public int Count => Coordinators.Count + Users.Count + Groups.Count + Directories.Count;

            public List<string> Users { get; }

            public List<Tuple<string, string>> Groups { get; }

            public List<string> Directories { get; }

            public List<string> Coordinators { get; }
        }
        /// <summary>
        /// Create a new participant from an XML definition.
        /// </summary>
        /// <param name="participantDefinition">XML string.</param>
        /// <param name="replaceIfExists">Optional.  Boolean true if the method should replace the participant definition.</param>
        /// <param name="ignoreMissingAssociations">Optional.  Indicates whether the method should ignore missing associations.</param>
        /// <param name="currentUser">Current Identity</param>
        /// <param name="settings">Settings</param>
        ///<exception cref="Exception"></exception>
        /// <returns>New Participant Id on success.</returns>
        public int CreateParticipantWrapper(string participantDefinition, bool? replaceIfExists, bool? ignoreMissingAssociations, WorkflowUserIdentity currentUser, Settings settings)
        {
            // Set when the definition names a process, whatever its Scope says.
            bool isProcessParticipant = false;
            bool needsOverwrite = false;
            // Marks the case of linking an existing global participant into a process rather than
            // creating a new participant.
            bool addGlobalToProcess = false;
            // Together with needsOverwrite, this decides whether the participant's own fields and
            // associations are rewritten.
            bool participantExists = false;
            // Set for a folder manager who passes the folder check; below, it forbids that user to
            // create a new global participant.
            bool isGlobalParticipantUpdateAllowed = false;

            DataRow participantRow;
            DataSet processDataSet = null;
            DataRow processParticipantRow = null;
            DataSet participantDataSet;
            string origParType = null;

            int participantId = -1;
            string processStatus = null;
            int processId = -1;
            int folderId = -1;

            ProcessDefinitionsManager pdm = null;
            ProcessParticipantsManager processParticipantsManager = null;

            // Parsing validates every element that is present, with the ANSI name setting applied.
            var participantToAdd = new Participant(participantDefinition, settings.AdministrationRestrictNamesToAnsi);

            // First ensure the required field (name) is present
            if (participantToAdd.Name == null)
            {
                // Name is the only field checked before the process lookups; Description, Type and
                // Scope are checked when they are assigned.
                throw new Exception("Participant definition invalid. Name is missing.");
            }

            // Get the necessary information
            if (participantToAdd.ProcessName != null)
            {
                isProcessParticipant = true;
                pdm = new ProcessDefinitionsManager(myDataAccess);
                processParticipantsManager = new ProcessParticipantsManager(myDataAccess);

                // With a version that version is used; otherwise GetProcessIdFromName chooses the
                // process.
                processId = participantToAdd.ProcessVersion != null
                    ? pdm.GetProcessIdFromNameAndVersion(participantToAdd.ProcessName, Convert.ToInt32(participantToAdd.ProcessVersion))
                    : pdm.GetProcessIdFromName(participantToAdd.ProcessName);

                // Read for the check just below.
                processStatus = pdm.GetProcessStatus(processId);

                // Participants cannot be added to ACTIVE or ARCHIVE processes; this is checked
                // before the permission check.
                if (processStatus == "ACTIVE" || processStatus == "ARCHIVE")
                {
                    throw new Exception("Cannot create a participant associated to a process with status " + processStatus + ".");
                }

                if (!currentUser.IsAdministrator)
                {
                    if (currentUser.IsProcessFolderManager)
                    {
                        // Loaded for the folder check and reused at save time, so the process is
                        // not read twice.
                        processDataSet = pdm.GetProcess(processId);

                        if (processDataSet.Tables["WFPROCESS"].Rows.Count > 0)
                        {
                            folderId = Convert.ToInt32(processDataSet.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"]);
                        }

                        // folderId stays -1 without a process row, which fails the membership
                        // test.
                        if (folderId > 0 && currentUser.IsMemberOfProcessFolderManager(folderId))
                        {
                            isGlobalParticipantUpdateAllowed = true;
                        }
                        else
                        {
                            throw new Exception("Security error: User does not have the required privileges.");
                        }
                    }
                    else
                    {
                        throw new Exception("Security error: User does not have the required privileges.");
                    }
                }
            }
            else
            {
                // Without a process only administrators may create a participant.
                if (!currentUser.IsAdministrator)
                {
                    throw new Exception("Security error: User does not have the required privileges.");
                }
            }

            if (participantToAdd.IsGlobal == true)
            {
                // Looks up an existing global participant with the same name; -1 when there is
                // none.
                participantId = GetGlobalParticipantIdFromName(participantToAdd.Name);

                // A global definition that names a process links the global participant into that
                // process.
                if (isProcessParticipant) addGlobalToProcess = true;

                // A folder manager may link an existing global participant to the process but not
                // create a new global one.
                if (isGlobalParticipantUpdateAllowed && participantId <= 0)
                {
                    throw new Exception("A process manager cannot create a global participant.");
                }
            }
            else
            {
                if (isProcessParticipant)
                {
                    // A process-specific name is looked up only within this process.
                    participantId = GetParticipantIdFromNameAndProcessId(participantToAdd.Name, processId);
                }
            }

            // See if the participant exists, raise an error if it does exist and we should not overwrite the definition
            if (participantId > 0)
            {
                participantExists = true;
                // replaceIfExists is nullable, and only an explicit true overwrites.
                if (replaceIfExists == true)
                {
                    needsOverwrite = true;
                    // The overwrite path loads the current rows so they are updated in place
                    // rather than inserted again.
                    participantDataSet = isProcessParticipant
                        ? pdm.GetParticipant(participantId, processId, null,
                            new[] {"WFPROCESS_PARTICIPANT", "WFPARTICIPANT_MAPTO"})
                        : GetParticipant(participantId, null, true, null);
                    participantRow = participantDataSet.Tables["WFPARTICIPANT"].Rows[0];
                    origParType = participantRow["ID_PARTICIPANT_TYPE"].ToString();

                    // Existing associations are all marked deleted and are then replaced by those
                    // in the definition.
                    foreach (DataRow currentDataRow in participantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        currentDataRow.Delete();
                    }
                }
                else if (addGlobalToProcess)
                {
                    // The global participant is added to the process. Verify it is not already in the current process
                    participantDataSet = pdm.GetParticipant(participantId, processId, null,
                        new[] {"WFPROCESS_PARTICIPANT", "WFPARTICIPANT_MAPTO"});

                    // A global participant already linked to this process counts as a name clash.
                    if (participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Count > 0)
                    {
                        throw new Exception("Participant name is already in use.");
                    }

                    // For a plain link the global participant's own fields and associations are
                    // left as they are; only a WFPROCESS_PARTICIPANT row is added below.
                    participantRow = participantDataSet.Tables["WFPARTICIPANT"].Rows[0];
                    origParType = participantRow["ID_PARTICIPANT_TYPE"].ToString();
                }
                else
                {
                    // An existing participant without replaceIfExists, and not a global link, is a
                    // clash.
                    throw new Exception("Participant name is already in use.");
                }
            }
            else // participant does not yet exist
            {
                // Insert Participant
                if (isProcessParticipant)
                {
                    participantDataSet = pdm.GetEmptyParticipant(true);
                    participantRow = participantDataSet.Tables["WFPARTICIPANT"].NewRow();
                    // A process-specific participant records its process in
                    // WFPARTICIPANT.ID_PROCESS; a global participant linked to a process does not.
                    if (participantToAdd.IsGlobal != true)
                    {
                        participantRow["ID_PROCESS"] = processId;
                    }
                }
                else
                {
                    // GetEmptyParticipant queries ID -1 with relations, which gives the table
                    // layouts used for new rows.
                    participantDataSet = GetEmptyParticipant(true);
                    participantRow = participantDataSet.Tables["WFPARTICIPANT"].NewRow();
                }
                // The highest stored ID plus one; for example, 41 gives 42.
                participantId = GetNewParticipantIdentifier();
                participantRow["ID_PARTICIPANT"] = participantId;
                // The row joins the table only after its key is set.
                participantDataSet.Tables["WFPARTICIPANT"].Rows.Add(participantRow);
            }

            // Continue with the participant update if the participant does not already exist, or if it exists
            // and we want to replace it with the new definition.
            if (!participantExists || needsOverwrite)
            {
                // Fields are written for a new participant and when overwriting, not for a plain
                // global link.
                participantRow["NAME"] = participantToAdd.Name;
                // The ?? throw form rejects a missing Description or Type at the moment it is
                // assigned.
                participantRow["DESCRIPTION"] = participantToAdd.Description ??
                                                throw new Exception(
                                                    "Participant definition invalid. Description is missing.");
                participantRow["ID_PARTICIPANT_TYPE"] = participantToAdd.Type ??
                                                        throw new Exception(
                                                            "Participant definition invalid. Type is missing.");
                // Scope is required for creation and overwrite: GLOBAL stores Y and PROCESS stores
                // N.
                if (participantToAdd.IsGlobal != null)
                {
                    participantRow["GLOBAL_SCOPE"] =
                        Convert.ToBoolean(participantToAdd.IsGlobal) == true ? "Y" : "N";
                }
                else
                {
                    throw new Exception("Cannot create a participant without specifying the scope.");
                }
            }

            // The tags specific to process participants
            if (isProcessParticipant)
            {
                // No WFPROCESS_PARTICIPANT row means the participant is new to this process, which
                // is the case both for a new participant and for linking a global one.
                if (participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Count == 0)
                {
                    processParticipantRow = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                    participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(processParticipantRow);

                    // The display order comes from ProcessParticipantsManager for this process.
                    var dispOrder = processParticipantsManager.GetNewProcessParticipantDispOrder(processId);
                    processParticipantRow["DISP_ORDER"] = dispOrder;
                    processParticipantRow["ID_PROCESS"] = processId;
                    // Starts empty, so the scope-query comparison below treats any query given as
                    // a change that has to be validated.
                    processParticipantRow["DATASOURCE_QUERY"] = "";
                }
                else if (needsOverwrite)
                {
                    // When overwriting, the existing link row is edited in place.
                    processParticipantRow = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
                }

                if (processParticipantRow != null)
                {
                    // The ID is set on both new and reused rows, since a new row has no ID yet.
                    processParticipantRow["ID_PARTICIPANT"] = participantId;

                    // Update ID_PARTICIPANT_ROLE
                    if (participantToAdd.Role != null)
                    {
                        processParticipantRow["ID_PARTICIPANT_ROLE"] = participantToAdd.Role;
                    }
                    else
                    {
                        // A process participant must name a role.
                        throw new Exception("Cannot create a process participant without a role.");
                    }

                    // Update VIEW_GRAPHICS
                    if (participantToAdd.ViewGraphics != null)
                    {
                        // Left unset when omitted, so a new row keeps whatever the empty schema
                        // provides.
                        processParticipantRow["VIEW_GRAPHICS"] =
                            Convert.ToBoolean(participantToAdd.ViewGraphics) == true ? "Y" : "N";
                    }


                    // Update ACCESS_ALL_REQUESTS
                    if (participantToAdd.AccessAllRequests != null)
                    {
                        processParticipantRow["ACCESS_ALL_REQUESTS"] =
                            Convert.ToBoolean(participantToAdd.AccessAllRequests) == true ? "Y" : "N";
                    }

                    // Update REASSIGN_ACTION
                    if (processParticipantRow["ID_PARTICIPANT_ROLE"].ToString() != "SUPERVISOR" &&
                        (participantToAdd.ReassignAction == true ||
                         participantToAdd.CancelRequest == true ||
                         participantToAdd.ViewStatistics == true))
                    {
                        // Granting any supervisor right to a role other than SUPERVISOR throws.
                        throw new Exception("Cannot create a process participant with supervisor permissions when the role is " +
                                            processParticipantRow["ID_PARTICIPANT_ROLE"] + ".");
                    }

                    // Rights not requested are stored as N, so an overwrite clears rights held
                    // before.
                    processParticipantRow["REASSIGN_ACTION"] =
                        Convert.ToBoolean(participantToAdd.ReassignAction) == true ? "Y" : "N";
                    processParticipantRow["CANCEL_REQUEST"] =
                        Convert.ToBoolean(participantToAdd.CancelRequest) == true ? "Y" : "N";
                    processParticipantRow["VIEW_STATISTICS"] =
                        Convert.ToBoolean(participantToAdd.ViewStatistics) == true ? "Y" : "N";

                    // A supervisor needs RW comments: an explicit R or empty value throws, and an
                    // omitted value becomes RW just below.
                    if (processParticipantRow["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR")
                    {
                        if (participantToAdd.CommentsPermissions == "R" || participantToAdd.CommentsPermissions == string.Empty)
                        {
                            throw new Exception(
                                "Cannot create a process participant with comments permissions less than Read + Write.");
                        }
                    }

                    if (processParticipantRow["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR" &&
                        participantToAdd.CommentsPermissions == null)
                    {
                        processParticipantRow["COMMENTS_PERMISSIONS"] = "RW";
                    }
                    else
                    {
                        // Other roles store the value given, which is null when omitted.
                        processParticipantRow["COMMENTS_PERMISSIONS"] =
                            participantToAdd.CommentsPermissions;
                    }

                    // Compared with the row's current query, which is empty for a new link row, so
                    // any non-empty query on a new row is validated.
                    if (participantToAdd.DatasourceQuery != null && processParticipantRow["DATASOURCE_QUERY"].ToString() !=
                        participantToAdd.DatasourceQuery)
                    {
                        if (processParticipantRow["ID_PARTICIPANT_ROLE"].ToString() == "SUPERVISOR")
                        {
                            if (!IsProcessSupervisorScopeQueryValid(participantToAdd.DatasourceQuery))
                            {
                                throw new Exception("Supervisor limited scope query is invalid.");
                            }

                            // Stored only after the test run accepted it.
                            processParticipantRow["DATASOURCE_QUERY"] =
                                participantToAdd.DatasourceQuery;
                        }
                        else
                        {
                            throw new Exception(
                                "Cannot specify a supervisor limited scope query for a participant of role " +
                                processParticipantRow["ID_PARTICIPANT_ROLE"] + ". The participant must be SUPERVISOR.");
                        }
                    }

                    /* Now that we've set the supervisor rights, let's compute the integer value representation to be saved
                    * into the database. Note that processParticipantRow cannot be null at this point.
                    */
                    processParticipantRow["SUPERVISOR_ACCESSRIGHTS"] =
                        (processParticipantRow["REASSIGN_ACTION"].ToString() == "Y" ? (int)SupervisorRights.ReassignAction : 0) +
                        (processParticipantRow["CANCEL_REQUEST"].ToString() == "Y" ? (int)SupervisorRights.CancelRequest : 0) +
                        (processParticipantRow["VIEW_STATISTICS"].ToString() == "Y" ? (int)SupervisorRights.ViewStatistic : 0);
                }
            }
            else
            {
                // Without a process, Scope PROCESS is refused. An omitted scope has already been
                // refused when the fields were set.
                if (participantToAdd.IsGlobal == false)
                {
                    throw new Exception(
                        "Cannot create a participant of scope PROCESS if there is no associated process.");
                }
            }


            // Add the associations (users/groups/directories)
            if (!participantExists || needsOverwrite)
            {
                // Adds the definition's associations and checks them against the type; a plain
                // global link skips this. A null ignoreMissingAssociations counts as false.
                AddAssociationsToParticipantDataSet(participantToAdd.Associations, ref participantDataSet, Convert.ToBoolean(ignoreMissingAssociations));
                ValidateParticipantAssociations(participantDataSet, true);
            }

            if (needsOverwrite)
            {
                // Only an overwrite can change the type of an existing participant, so only then
                // are the type rules checked against its activities.
                ValidateParticipantRoleRules(participantId, origParType, participantToAdd.Type);
            }

            // Save the information
            if (!isProcessParticipant)
            {
                // A global participant without a process saves directly.
                UpdateParticipant(participantDataSet);
            }
            else
            {
                // Reuses the process row loaded during the folder check when there is one.
                if (processDataSet == null)
                {
                    processDataSet = pdm.GetProcess(processId);
                }

                // Copied for the same reason as in the update wrapper: a DataTable can belong to
                // only one DataSet.
                participantDataSet.Tables.Add(processDataSet.Tables["WFPROCESS"].Copy());
                processParticipantsManager.UpdateParticipant(participantId, participantDataSet, currentUser, true);
            }
            // The ID is either the newly generated one or that of the existing participant.
            return participantId;
        }

        /// <summary>
        /// Create or update a global participant from input fields and association identifiers.
        /// </summary>
        /// <param name="inputFields">Participant fields (name, description, type).</param>
        /// <param name="currentUserIdentity">Current user identity.</param>
        /// <param name="participantId">Participant ID, required in update mode.</param>
        /// <param name="hasUserIds">Whether user IDs were specified.</param>
        /// <param name="userIds">User IDs.</param>
        /// <param name="hasGroupIds">Whether group IDs were specified.</param>
        /// <param name="groupIds">Group IDs.</param>
        /// <param name="hasDirectoryIds">Whether directory IDs were specified.</param>
        /// <param name="directoryIds">Directory IDs.</param>
        /// <param name="hasCoordinatorIds">Whether coordinator IDs were specified.</param>
        /// <param name="coordinatorIds">Coordinator IDs.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="isUpdateMode">True to update an existing participant, false to create one.</param>
        /// <returns>The participant ID.</returns>
        private int CreateOrUpdateGlobalParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity,
            int? participantId, bool? hasUserIds, IReadOnlyList<int> userIds, bool? hasGroupIds,
            IReadOnlyCollection<int> groupIds, bool? hasDirectoryIds, IReadOnlyCollection<int> directoryIds,
            bool? hasCoordinatorIds, IReadOnlyCollection<int> coordinatorIds, Settings settings, bool isUpdateMode)
        {
            // Only administrators may create or update global participants through this path.
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Participant creation or update not authorized.");
            }

            DataSet participant;
            int id;

            if (!isUpdateMode)
            {
                // Create mode starts from an empty DataSet and a new ID, the highest stored ID
                // plus one.
                participant = GetEmptyParticipant(true);
                id = GetNewParticipantIdentifier();
            }
            else
            {
                if (!participantId.HasValue)
                {
                    throw new ArgumentException("A participant ID is required.");
                }

                id = participantId.Value;
                // The * column selects WFPARTICIPANT.*, and the relations bring every association
                // row.
                participant = GetParticipant(id, new[] { "*" }, true, null);

                // Refuses both an unknown ID and a process-specific participant.
                if (participant.Tables[0].Rows.Count == 0 ||
                    Selnotec.My.Data.DataAccess.GetStringFieldValue(participant.Tables[0].Rows[0], "GLOBAL_SCOPE") != "Y")
                {
                    throw new ArgumentException("The global participant does not exist.");
                }
            }

            // The rules fill the DataSet and report which association kinds changed; those flags
            // decide the deletes below.
            var (updatedParticipant, usersChanged, groupsChanged, directoriesChanged, coordinatorsChanged) =
                UpdateParticipantWithBusinessRules(participant, inputFields, id, null, hasUserIds, userIds,
                    hasGroupIds, groupIds, hasDirectoryIds, directoryIds, hasCoordinatorIds, coordinatorIds,
                    settings, isUpdateMode, true);

            DataRow participantRow = updatedParticipant.Tables["WFPARTICIPANT"].Rows[0];

            // GLOBAL_SCOPE is forced to Y on a new row, and the ID is set again after the rules
            // have run.
            if (!isUpdateMode)
            {
                participantRow["ID_PARTICIPANT"] = id;
                participantRow["GLOBAL_SCOPE"] = "Y";
            }

            // The deletes and the save share one transaction, so a failure also rolls back the
            // deletes. UpdateParticipant sees the active transaction and leaves the commit to this
            // method.
            myDataAccess.BeginTransaction();

            try
            {
                if (isUpdateMode)
                {
                    if (usersChanged)
                    {
                        // Removes stored user rows whose IDs are not in userIds. Example: stored
                        // users 3 and 5 with a new list of 5 and 8: row 3 is deleted, 5 is kept,
                        // and 8 was added to the DataSet by the rules. An empty list deletes every
                        // plain user row.
                        DeleteParticipantUsersAssociations(id, userIds);
                    }

                    if (groupsChanged)
                    {
                        // Group rows not in the new list are deleted; those kept stay unchanged in
                        // the DataSet.
                        DeleteParticipantGroupsAssociations(id, groupIds);
                    }

                    if (directoriesChanged)
                    {
                        // Directory rows not in the new list are deleted the same way.
                        DeleteParticipantDirectoriesAssociations(id, directoryIds);
                    }

                    if (coordinatorsChanged)
                    {
                        // Coordinator rows are deleted separately from plain user rows because
                        // they are told apart by COORDINATOR.
                        DeleteParticipantCoordinatorsAssociations(id, coordinatorIds);
                    }
                }

                // Inserts the rows added by the rules and updates the participant row.
                UpdateParticipant(updatedParticipant);
                myDataAccess.CommitTransaction();
            }
            catch (Exception)
            {
                // Rolls back the deletes and the save together, then rethrows the original
                // exception.
                myDataAccess.RollbackTransaction();
                throw;
            }

            return id;
        }

        /// <summary>
        /// Create a global participant.
        /// </summary>
        /// <param name="inputFields">Participant fields (name, description, type).</param>
        /// <param name="currentUserIdentity">Current user identity.</param>
        /// <param name="userIds">User IDs.</param>
        /// <param name="groupIds">Group IDs.</param>
        /// <param name="directoryIds">Directory IDs.</param>
        /// <param name="coordinatorIds">Coordinator IDs.</param>
        /// <param name="settings">Settings.</param>
        /// <returns>The new participant ID.</returns>
        public int CreateGlobalParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity,
            int[] userIds, int[] groupIds, int[] directoryIds, int[] coordinatorIds, Settings settings)
        {
            // Create mode passes null for every has-flag. The rules never read those flags in
            // create mode, because each read of .Value sits behind an update-mode check.
            return CreateOrUpdateGlobalParticipant(inputFields, currentUserIdentity, null, null, userIds, null,
                groupIds, null, directoryIds, null, coordinatorIds, settings, false);
        }

        /// <summary>
        /// Update a global participant.
        /// </summary>
        /// <param name="inputFields">Participant fields (name, description, type).</param>
        /// <param name="currentUserIdentity">Current user identity.</param>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="hasUserIds">Whether user IDs were specified.</param>
        /// <param name="userIds">User IDs.</param>
        /// <param name="hasGroupIds">Whether group IDs were specified.</param>
        /// <param name="groupIds">Group IDs.</param>
        /// <param name="hasDirectoryIds">Whether directory IDs were specified.</param>
        /// <param name="directoryIds">Directory IDs.</param>
        /// <param name="hasCoordinatorIds">Whether coordinator IDs were specified.</param>
        /// <param name="coordinatorIds">Coordinator IDs.</param>
        /// <param name="settings">Settings.</param>
        /// <returns>The participant ID.</returns>
        public int UpdateGlobalParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity,
            int participantId, bool hasUserIds, int[] userIds, bool hasGroupIds, int[] groupIds,
            bool hasDirectoryIds, int[] directoryIds, bool hasCoordinatorIds, int[] coordinatorIds, Settings settings)
        {
            // Update mode forwards each has-flag: an omitted list (false) leaves that kind of
            // association alone, while an explicit empty list (true) clears it.
            return CreateOrUpdateGlobalParticipant(inputFields, currentUserIdentity, participantId, hasUserIds,
                userIds, hasGroupIds, groupIds, hasDirectoryIds, directoryIds, hasCoordinatorIds, coordinatorIds,
                settings, true);
        }

        /// <summary>
        /// Apply the business rules to the participant fields and associations, and fill the participant DataSet.
        /// </summary>
        /// <param name="participants">Participant DataSet.</param>
        /// <param name="inputFields">Participant fields (name, description, type).</param>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="processId">Process ID of a process participant.</param>
        /// <param name="hasUserIds">Whether user IDs were specified.</param>
        /// <param name="userIds">User IDs.</param>
        /// <param name="hasGroupIds">Whether group IDs were specified.</param>
        /// <param name="groupIds">Group IDs.</param>
        /// <param name="hasDirectoryIds">Whether directory IDs were specified.</param>
        /// <param name="directoryIds">Directory IDs.</param>
        /// <param name="hasCoordinatorIds">Whether coordinator IDs were specified.</param>
        /// <param name="coordinatorIds">Coordinator IDs.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="isUpdateMode">True to update an existing participant, false to create one.</param>
        /// <param name="isGlobal">Whether the participant is global.</param>
        /// <returns>The participant DataSet and whether the users, groups, directories and coordinators associations changed.</returns>
        public Tuple<DataSet, bool, bool, bool, bool> UpdateParticipantWithBusinessRules(DataSet participants,
            Hashtable inputFields, int participantId, int? processId, bool? hasUserIds, IReadOnlyList<int> userIds,
            bool? hasGroupIds, IReadOnlyCollection<int> groupIds, bool? hasDirectoryIds,
            IReadOnlyCollection<int> directoryIds, bool? hasCoordinatorIds, IReadOnlyCollection<int> coordinatorIds,
            Settings settings, bool isUpdateMode, bool isGlobal)
        {
            DataRow participantRow;
            string originalName = null;
            string originalType = null;
            // Used as the prefix of every Select filter on the association table below.
            string participantFilter = "ID_PARTICIPANT = " + participantId;

            if (!isUpdateMode)
            {
                // A new row is filled here and added to the table only at the end, after every
                // rule has passed.
                participantRow = participants.Tables["WFPARTICIPANT"].NewRow();
                participantRow["ID_PARTICIPANT"] = participantId;
            }
            else
            {
                participantRow = participants.Tables["WFPARTICIPANT"].Rows[0];
                // The stored type and name, compared with the new values for the type-change and
                // rename rules.
                originalType = Selnotec.My.Data.DataAccess.GetStringFieldValue(participantRow, "ID_PARTICIPANT_TYPE");
                originalName = Selnotec.My.Data.DataAccess.GetStringFieldValue(participantRow, "NAME");
            }

            // Name
            bool hasName = inputFields.Contains("name");
            // A name is required when creating. When updating it is checked only if the key is
            // present, and then it must be non-empty.
            if ((!isUpdateMode || hasName) && string.IsNullOrEmpty((string)inputFields["name"]))
            {
                throw new ArgumentException("A participant name is required.");
            }

            if (hasName)
            {
                // The name is encoded first, so the 64-character limit and the uniqueness check
                // both apply to the encoded value.
                string name = Helper.EncodeName((string)inputFields["name"], true, null, settings.AdministrationRestrictNamesToAnsi);

                if (name.Length > 64)
                {
                    throw new ArgumentException("The participant name exceeds the 64-character length limit.");
                }

                // An unchanged name skips the uniqueness check, so saving a participant under its
                // own name passes.
                if (name != originalName)
                {
                    if (isGlobal)
                    {
                        // A global name must be unique among all participants.
                        if (ParticipantExists(name))
                        {
                            throw new ArgumentException("The participant name already exists.");
                        }
                    }
                    else
                    {
                        var processParticipantsManager = new ProcessParticipantsManager(myDataAccess);
                        // A process-specific name is checked only when a processId is given.
                        if (processId.HasValue && processParticipantsManager.ProcessParticipantNameExistsInProcess(name, processId.Value))
                        {
                            throw new ArgumentException("The participant name already exists.");
                        }
                    }
                }

                participantRow["NAME"] = name;
            }

            // Description
            bool hasDescription = inputFields.Contains("description");
            // A key present with a null value reads as null and is then rejected as empty.
            string description = hasDescription ? (string)inputFields["description"] : null;
            if ((!isUpdateMode || hasDescription) && string.IsNullOrEmpty(description))
            {
                throw new ArgumentException("A participant description is required.");
            }

            if (hasDescription)
            {
                // 255 characters at most.
                if (description.Length > 255)
                {
                    throw new ArgumentException("The participant description exceeds the 255-character length limit.");
                }

                participantRow["DESCRIPTION"] = description;
            }

            // Type
            bool hasType = inputFields.Contains("type");
            string type = hasType ? (string)inputFields["type"] : null;
            if ((!isUpdateMode || hasType) && string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("A participant type is required.");
            }

            if (hasType)
            {
                // The type must exist in WFPARTICIPANT_TYPE.
                if (!ParticipantTypeExists(type))
                {
                    throw new ArgumentException("The participant type does not exist.");
                }

                // A type given on update is accepted only when its case below allows it and
                // nothing blocks it; a stored type not handled by the switch is refused.
                if (isUpdateMode)
                {
                    bool isChangeBlocked = false;
                    bool isChangeAllowed = false;

                    switch (originalType)
                    {
                        // ROLE may stay ROLE or become COORDINATOR freely. It becomes HUMAN only
                        // with exactly one user, no group, no directory and no activity.
                        case "ROLE":
                        {
                            if (type == "ROLE" || type == "COORDINATOR")
                            {
                                isChangeAllowed = true;
                            }

                            // One user either stored (exactly one active user reached overall, and
                            // exactly one direct active plain user) or given in the request.
                            // Example: a ROLE with one active user and nothing else, changed to
                            // HUMAN, passes when no activity uses it.
                            bool hasSingleUser =
                                (CountUsersFromParticipant(participantId) == 1 && CountActiveUsersFromParticipant(participantId) == 1) ||
                                (hasUserIds.Value && userIds != null && userIds.Count == 1);
                            // ISNULL(ID_GROUP, -1) <> -1 selects rows whose ID_GROUP is set. There
                            // is no group when the request clears groups or none is stored.
                            bool hasNoGroup =
                                (hasGroupIds.Value && (groupIds == null || groupIds.Count == 0)) ||
                                participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_GROUP, -1) <> -1").Length == 0;
                            // The same test for directories.
                            bool hasNoDirectory =
                                (hasDirectoryIds.Value && (directoryIds == null || directoryIds.Count == 0)) ||
                                participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_DIRECTORY, -1) <> -1").Length == 0;

                            if (type == "HUMAN" && hasSingleUser && hasNoGroup && hasNoDirectory &&
                                CountActionFromParticipant(participantId) == 0)
                            {
                                isChangeAllowed = true;
                            }

                            break;
                        }

                        // An activity assigned PUSH_MANUAL_BYCOORD blocks the change.
                        case "COORDINATOR":
                        {
                            if (CountActionFromParticipant(participantId, "PUSH_MANUAL_BYCOORD") != 0)
                            {
                                isChangeBlocked = true;
                                break;
                            }

                            // There is no coordinator when the request clears coordinators or no
                            // coordinator row is stored.
                            bool hasNoCoordinator =
                                (hasCoordinatorIds.Value && (coordinatorIds == null || coordinatorIds.Count == 0)) ||
                                participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_USER, -1) <> -1 AND COORDINATOR = 'Y'").Length == 0;

                            // COORDINATOR may become ROLE only when no coordinator would remain.
                            if ((type == "ROLE" && hasNoCoordinator) || type == "COORDINATOR")
                            {
                                isChangeAllowed = true;
                            }

                            // A single user means one requested user, or exactly one stored plain
                            // user row whose user is active.
                            bool hasSingleUser =
                                (hasUserIds.Value && userIds != null && userIds.Count == 1) ||
                                (participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_USER, -1) <> -1  AND COORDINATOR = 'N'").Length == 1 &&
                                 CountActiveUsersFromParticipant(participantId) == 1);
                            bool hasNoGroup =
                                (hasGroupIds.Value && (groupIds == null || groupIds.Count == 0)) ||
                                participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_GROUP, -1) <> -1").Length == 0;
                            bool hasNoDirectory =
                                (hasDirectoryIds.Value && (directoryIds == null || directoryIds.Count == 0)) ||
                                participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_DIRECTORY, -1) <> -1").Length == 0;

                            // Becoming HUMAN also needs no coordinator and no activity.
                            if (type == "HUMAN" && hasSingleUser && hasNoGroup && hasNoDirectory && hasNoCoordinator &&
                                CountActionFromParticipant(participantId) == 0)
                            {
                                isChangeAllowed = true;
                            }

                            break;
                        }

                        case "HUMAN":
                            // A HUMAN participant used by any activity cannot be given a type.
                            if (CountActionFromParticipant(participantId) == 0)
                            {
                                isChangeAllowed = true;
                            }
                            else
                            {
                                isChangeBlocked = true;
                            }

                            break;
                    }

                    if (isChangeBlocked || !isChangeAllowed)
                    {
                        throw new ArgumentException("The participant type cannot be updated.");
                    }
                }

                participantRow["ID_PARTICIPANT_TYPE"] = type;
            }
            else
            {
                // With the type omitted on update, the stored type drives the association rules
                // below.
                type = originalType;
            }

            // Associations
            int numMapto = isUpdateMode ? GetMaptoNumber(participantId) : 1;
            bool usersChanged = false;
            bool groupsChanged = false;
            bool directoriesChanged = false;
            bool coordinatorsChanged = false;

            switch (type)
            {
                // HUMAN takes exactly one plain user and nothing else.
                case "HUMAN":
                {
                    if (groupIds != null && groupIds.Count > 0)
                    {
                        throw new ArgumentException("Group associations are not supported in HUMAN type.");
                    }

                    if (directoryIds != null && directoryIds.Count > 0)
                    {
                        throw new ArgumentException("Directory associations are not supported in HUMAN type.");
                    }

                    if (coordinatorIds != null && coordinatorIds.Count > 0)
                    {
                        throw new ArgumentException("Coordinator associations are not supported in HUMAN type.");
                    }

                    // In update mode there is no user when the request clears users or, with users
                    // omitted, no plain user row is stored.
                    bool hasNoUser = isUpdateMode &&
                        ((hasUserIds.Value && (userIds == null || userIds.Count == 0)) ||
                         (!hasUserIds.Value && participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_USER, -1) <> -1 AND COORDINATOR = 'N'").Length == 0));

                    if ((isUpdateMode && hasNoUser) || (!isUpdateMode && (userIds == null || userIds.Count == 0)))
                    {
                        throw new ArgumentException("One user must be associated.");
                    }

                    // Marking the other kinds as changed makes the caller delete every group,
                    // directory and coordinator row, since those lists are empty here and nothing
                    // is skipped.
                    groupsChanged = true;
                    directoriesChanged = true;
                    coordinatorsChanged = true;

                    // With users omitted on update, the stored user stays.
                    if (userIds == null)
                    {
                        break;
                    }

                    // More than one user is refused for HUMAN.
                    if (userIds.Count > 1)
                    {
                        throw new ArgumentException("Only one user can be associated.");
                    }

                    var userFilters = new FilterCriteriaCollection();
                    userFilters.Add(new FilterCriteria("ID_USER", userIds[0], ComparisonOperators.Eq));
                    // ACTIVE and ARCHIVE decide eligibility: an inactive or archived user is
                    // refused.
                    DataSet user = GetUsers(new[] { "ACTIVE", "ARCHIVE" }, null, userFilters);

                    if (user.Tables[0].Rows.Count == 0)
                    {
                        throw new ArgumentException("The user does not exist.");
                    }

                    if (Selnotec.My.Data.DataAccess.GetStringFieldValue(user.Tables[0].Rows[0], "ACTIVE") == "N" ||
                        Selnotec.My.Data.DataAccess.GetStringFieldValue(user.Tables[0].Rows[0], "ARCHIVE") == "Y")
                    {
                        throw new ArgumentException("The user cannot be associated.");
                    }

                    // Set even when the user is already associated, so the caller deletes every
                    // other plain user row and keeps this one.
                    usersChanged = true;

                    // The row is added only when not already stored; numMapto is not advanced,
                    // since at most one row is added.
                    if (participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ID_USER = " + userIds[0] + " AND COORDINATOR = 'N'").Length == 0)
                    {
                        DataRow assoRow = participants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                        assoRow["ID_PARTICIPANT"] = participantId;
                        assoRow["NUM_MAPTO"] = numMapto;
                        assoRow["MAPTO"] = "USERS";
                        assoRow["ID_USER"] = userIds[0];
                        assoRow["COORDINATOR"] = "N";
                        participants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                    }

                    break;
                }

                // ROLE and COORDINATOR share these rules, and only COORDINATOR accepts coordinator
                // IDs.
                case "ROLE":
                case "COORDINATOR":
                {
                    if (type == "ROLE" && coordinatorIds != null && coordinatorIds.Count > 0)
                    {
                        throw new ArgumentException("Coordinator associations are not supported in ROLE type.");
                    }

                    // An explicit empty list marks that kind as changed, and the caller then
                    // deletes all of its stored rows.
                    if (isUpdateMode)
                    {
                        if ((userIds == null || userIds.Count == 0) && hasUserIds.Value)
                        {
                            usersChanged = true;
                        }

                        if ((groupIds == null || groupIds.Count == 0) && hasGroupIds.Value)
                        {
                            groupsChanged = true;
                        }

                        if ((directoryIds == null || directoryIds.Count == 0) && hasDirectoryIds.Value)
                        {
                            directoriesChanged = true;
                        }

                        if ((coordinatorIds == null || coordinatorIds.Count == 0) && hasCoordinatorIds.Value)
                        {
                            coordinatorsChanged = true;
                        }
                    }

                    // Stored rows count toward the one-association minimum only when that kind is
                    // not being cleared.
                    int existingUsers = isUpdateMode && !usersChanged
                        ? participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_USER, -1) <> -1 AND COORDINATOR = 'N'").Length
                        : 0;
                    int existingGroups = isUpdateMode && !groupsChanged
                        ? participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_GROUP, -1) <> -1").Length
                        : 0;
                    int existingDirectories = isUpdateMode && !directoriesChanged
                        ? participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ISNULL(ID_DIRECTORY, -1) <> -1").Length
                        : 0;

                    // Example: an update clearing users with an empty list, groups omitted with
                    // two stored groups and no directories gives 0 + 2 + 0 = 2 and passes;
                    // clearing all three kinds gives 0 and throws.
                    if ((userIds != null ? userIds.Count : 0) + (groupIds != null ? groupIds.Count : 0) +
                        (directoryIds != null ? directoryIds.Count : 0) + existingUsers + existingGroups + existingDirectories == 0)
                    {
                        throw new ArgumentException("At least one user, group or directory must be associated.");
                    }

                    // Users
                    if (userIds != null && userIds.Count > 0)
                    {
                        usersChanged = true;

                        // Duplicate IDs in the request are refused before any lookup.
                        var uniqueUserIds = new List<int>();
                        foreach (int userId in userIds)
                        {
                            if (uniqueUserIds.Contains(userId))
                            {
                                throw new ArgumentException("User IDs must be unique.");
                            }

                            uniqueUserIds.Add(userId);
                        }

                        foreach (int userId in userIds)
                        {
                            var userFilters = new FilterCriteriaCollection();
                            userFilters.Add(new FilterCriteria("ID_USER", userId, ComparisonOperators.Eq));
                            // Each user must exist, be active and not be archived.
                            DataSet user = GetUsers(new[] { "ACTIVE", "ARCHIVE" }, null, userFilters);

                            if (user.Tables[0].Rows.Count == 0)
                            {
                                throw new ArgumentException("The user does not exist.");
                            }

                            if (Selnotec.My.Data.DataAccess.GetStringFieldValue(user.Tables[0].Rows[0], "ACTIVE") == "N" ||
                                Selnotec.My.Data.DataAccess.GetStringFieldValue(user.Tables[0].Rows[0], "ARCHIVE") == "Y")
                            {
                                throw new ArgumentException("The user cannot be associated.");
                            }

                            // In create mode every ID adds a row; in update mode only IDs not
                            // already stored do.
                            if (!isUpdateMode || participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ID_USER = " + userId + " AND COORDINATOR = 'N'").Length == 0)
                            {
                                DataRow assoRow = participants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                assoRow["ID_PARTICIPANT"] = participantId;
                                assoRow["NUM_MAPTO"] = numMapto;
                                assoRow["MAPTO"] = "USERS";
                                assoRow["ID_USER"] = userId;
                                assoRow["COORDINATOR"] = "N";
                                participants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                                // The counter advances only when a row is added, so numbers stay
                                // consecutive.
                                numMapto++;
                            }
                        }
                    }

                    // Groups
                    if (groupIds != null && groupIds.Count > 0)
                    {
                        groupsChanged = true;

                        // Duplicate group IDs are refused.
                        var uniqueGroupIds = new List<int>();
                        foreach (int groupId in groupIds)
                        {
                            if (uniqueGroupIds.Contains(groupId))
                            {
                                throw new ArgumentException("Group IDs must be unique.");
                            }

                            uniqueGroupIds.Add(groupId);
                        }

                        foreach (int groupId in groupIds)
                        {
                            var groupFilters = new FilterCriteriaCollection();
                            groupFilters.Add(new FilterCriteria("ID_GROUP", groupId, ComparisonOperators.Eq));

                            // Only the group's existence is checked.
                            if (GetGroups(new[] { "ID_GROUP" }, null, groupFilters).Tables[0].Rows.Count == 0)
                            {
                                throw new ArgumentException("The group does not exist.");
                            }

                            // A group already stored is not added again.
                            if (!isUpdateMode || participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ID_GROUP = " + groupId).Length == 0)
                            {
                                DataRow assoRow = participants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                assoRow["ID_PARTICIPANT"] = participantId;
                                assoRow["NUM_MAPTO"] = numMapto;
                                assoRow["MAPTO"] = "GROUPS";
                                assoRow["ID_GROUP"] = groupId;
                                assoRow["COORDINATOR"] = "N";
                                participants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                                numMapto++;
                            }
                        }
                    }

                    // Directories
                    if (directoryIds != null && directoryIds.Count > 0)
                    {
                        directoriesChanged = true;

                        // Duplicate directory IDs are refused.
                        var uniqueDirectoryIds = new List<int>();
                        foreach (int directoryId in directoryIds)
                        {
                            if (uniqueDirectoryIds.Contains(directoryId))
                            {
                                throw new ArgumentException("Directory IDs must be unique.");
                            }

                            uniqueDirectoryIds.Add(directoryId);
                        }

                        foreach (int directoryId in directoryIds)
                        {
                            var directoryFilters = new FilterCriteriaCollection();
                            directoryFilters.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Eq));

                            // Only the directory's existence is checked.
                            if (GetDirectories(new[] { "ID_DIRECTORY" }, null, directoryFilters).Tables[0].Rows.Count == 0)
                            {
                                throw new ArgumentException("The directory does not exist.");
                            }

                            // A directory already stored is not added again.
                            if (!isUpdateMode || participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ID_DIRECTORY = " + directoryId).Length == 0)
                            {
                                DataRow assoRow = participants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                assoRow["ID_PARTICIPANT"] = participantId;
                                assoRow["NUM_MAPTO"] = numMapto;
                                assoRow["MAPTO"] = "DIRECTORY";
                                assoRow["ID_DIRECTORY"] = directoryId;
                                assoRow["COORDINATOR"] = "N";
                                participants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                                numMapto++;
                            }
                        }
                    }

                    // Coordinators
                    if (type == "COORDINATOR")
                    {
                        // COORDINATOR needs at least one coordinator: given in the request, or
                        // kept from stored rows when coordinators are omitted.
                        if ((isUpdateMode &&
                             ((hasCoordinatorIds.Value && (coordinatorIds == null || coordinatorIds.Count == 0)) ||
                              (!hasCoordinatorIds.Value && participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND COORDINATOR = 'Y'").Length == 0))) ||
                            (!isUpdateMode && (coordinatorIds == null || coordinatorIds.Count == 0)))
                        {
                            throw new ArgumentException("At least one coordinator must be associated.");
                        }

                        if (coordinatorIds != null && coordinatorIds.Count > 0)
                        {
                            coordinatorsChanged = true;

                            // Duplicate coordinator IDs are refused.
                            var uniqueCoordinatorIds = new List<int>();
                            foreach (int coordinatorId in coordinatorIds)
                            {
                                if (uniqueCoordinatorIds.Contains(coordinatorId))
                                {
                                    throw new ArgumentException("Coordinator IDs must be unique.");
                                }

                                uniqueCoordinatorIds.Add(coordinatorId);
                            }

                            foreach (int coordinatorId in coordinatorIds)
                            {
                                var coordinatorFilters = new FilterCriteriaCollection();
                                coordinatorFilters.Add(new FilterCriteria("ID_USER", coordinatorId, ComparisonOperators.Eq));
                                // A coordinator must be an existing, active, non-archived user.
                                DataSet coordinator = GetUsers(new[] { "ACTIVE", "ARCHIVE" }, null, coordinatorFilters);

                                if (coordinator.Tables[0].Rows.Count == 0)
                                {
                                    throw new ArgumentException("The coordinator does not exist.");
                                }

                                if (Selnotec.My.Data.DataAccess.GetStringFieldValue(coordinator.Tables[0].Rows[0], "ACTIVE") == "N" ||
                                    Selnotec.My.Data.DataAccess.GetStringFieldValue(coordinator.Tables[0].Rows[0], "ARCHIVE") == "Y")
                                {
                                    throw new ArgumentException("The coordinator cannot be associated.");
                                }

                                // A coordinator row is matched on COORDINATOR Y, so the same
                                // user's plain row does not block it.
                                if (!isUpdateMode || participants.Tables["WFPARTICIPANT_MAPTO"].Select(participantFilter + " AND ID_USER = " + coordinatorId + " AND COORDINATOR = 'Y'").Length == 0)
                                {
                                    DataRow assoRow = participants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                    assoRow["ID_PARTICIPANT"] = participantId;
                                    assoRow["NUM_MAPTO"] = numMapto;
                                    assoRow["MAPTO"] = "USERS";
                                    assoRow["ID_USER"] = coordinatorId;
                                    assoRow["COORDINATOR"] = "Y";
                                    participants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(assoRow);
                                    numMapto++;
                                }
                            }
                        }
                    }

                    break;
                }
            }

            // The new participant row joins the table only now, after every check has passed.
            if (!isUpdateMode)
            {
                participants.Tables["WFPARTICIPANT"].Rows.Add(participantRow);
            }

            // The flags tell CreateOrUpdateGlobalParticipant which kinds of stored association
            // rows to prune.
            return new Tuple<DataSet, bool, bool, bool, bool>(participants, usersChanged, groupsChanged,
                directoriesChanged, coordinatorsChanged);
        }

        /// <summary>
        /// Wrapper method.
        /// Delete an existing global or process-specific participant.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <param name="participantId">Participant Id, a value of "-1" indicates that the name will be used instead.</param>
        /// <param name="processName">Process name.</param>
        /// <param name="processVersion">Process version.</param>
        /// <param name="processId">Process Id, a value of "-1" indicates that the name will be used instead.</param>
        /// <param name="currentUser">Current user identity.</param>
        public void DeleteParticipantWrapper(string participantName, int participantId, string processName,
            int processVersion, int processId, WorkflowUserIdentity currentUser)
        {
            int folderId = -1;
            bool isProcessParticipant = false;
            ProcessDefinitionsManager processDefinitionsManager = null;

            // With no ID, the participant is resolved from its name, possibly filling processId.
            if (participantId < 0)
            {
                participantId = GetParticipantIdFromInfo(participantName, processName, processVersion, ref processId, null);
            }

            // Only WFPARTICIPANT is loaded, which is enough to read the scope and the process.
            DataSet participant = GetParticipant(participantId, null, false, null);

            if (participant.Tables[0].Rows.Count == 0)
            {
                throw new Exception("Cannot find the participant.");
            }

            string globalScope = participant.Tables[0].Rows[0]["GLOBAL_SCOPE"].ToString();

            // A process-specific participant always uses its own process, overriding any processId
            // argument.
            if (globalScope == "N")
            {
                // The direct cast requires ID_PROCESS to come back as an Int32.
                processId = (int)participant.Tables[0].Rows[0]["ID_PROCESS"];
            }

            // With a process, a global participant is only removed from that process; with no
            // process, the global participant itself is deleted.
            if (processId > 0 || !string.IsNullOrEmpty(processName))
            {
                isProcessParticipant = true;
                processDefinitionsManager = new ProcessDefinitionsManager(myDataAccess);

                // The ID is resolved from the name only if it is still unknown.
                if (processId < 0)
                {
                    processId = processVersion > 0
                        ? processDefinitionsManager.GetProcessIdFromNameAndVersion(processName, processVersion)
                        : processDefinitionsManager.GetProcessIdFromName(processName);
                }
            }

            if (isProcessParticipant)
            {
                if (!currentUser.IsAdministrator)
                {
                    if (currentUser.IsProcessFolderManager)
                    {
                        DataSet process = processDefinitionsManager.GetProcess(processId);

                        if (process.Tables["WFPROCESS"].Rows.Count > 0)
                        {
                            folderId = Convert.ToInt32(process.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"]);
                        }

                        // folderId stays -1 without a process row, which fails this test.
                        if (folderId <= 0 || !currentUser.IsMemberOfProcessFolderManager(folderId))
                        {
                            throw new Exception("Security error: User does not have the required privileges.");
                        }
                    }
                    else
                    {
                        throw new Exception("Security error: User does not have the required privileges.");
                    }
                }

                var processParticipantsManager = new ProcessParticipantsManager(myDataAccess);

                // ProcessParticipantsManager decides whether the participant is still in use in
                // the process.
                if (!processParticipantsManager.IsProcessParticipantDeletionAllowed(participantId, processId))
                {
                    throw new Exception("Cannot delete the participant because it is in use by the process.");
                }

                // A process-specific participant is deleted, while a global one is only unlinked
                // from this process.
                if (globalScope == "N")
                {
                    processParticipantsManager.DeleteParticipant(participantId, processId, currentUser);
                }
                else
                {
                    processParticipantsManager.DeleteParticipantFromProcess(participantId, processId, currentUser);
                }

                return;
            }

            // Deleting a global participant outright needs an administrator.
            if (!currentUser.IsAdministrator)
            {
                throw new Exception("Only administrator users can delete global participants.");
            }

            if (!ParticipantExists(participantId))
            {
                throw new Exception("Participant to delete does not exist.");
            }

            // Refused while any process links the participant or it holds a MANAGER folder
            // permission.
            if (!IsParticipantDeletionAllowed(participantId))
            {
                throw new Exception("Cannot delete the participant because it is either in use by a process or used as a process folder manager.");
            }

            DeleteParticipant(participantId);
        }

        /// <summary>
        /// Delete a participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public void DeleteParticipant(int participantId)
        {
            DbDataAdapter adapter = null;
            DataSet participant = null;
            // A transaction is begun, committed or rolled back here only when none was active on
            // the shared DataAccess.
            bool noTransactionExist = !myDataAccess.IsActiveTransaction;

            if (noTransactionExist)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                string query = "DELETE FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                // The DELETE adapter removes whatever row is marked deleted in the DataSet; an
                // unknown ID leaves no row marked.
                adapter = myDataAccess.CreateDeleteAdapter(query);

                // Only the key column is loaded, which is all the DELETE statement uses.
                participant = GetParticipant(participantId, new[] { "ID_PARTICIPANT" }, false, null);
                if (participant.Tables["WFPARTICIPANT"].Rows.Count > 0)
                {
                    participant.Tables["WFPARTICIPANT"].Rows[0].Delete();
                }

                myDataAccess.ExecuteUpdates(adapter, participant, "WFPARTICIPANT");

                if (noTransactionExist)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (noTransactionExist)
                {
                    myDataAccess.RollbackTransaction();
                }

                throw;
            }
            finally
            {
                // Disposes the adapter and the DataSet whatever the outcome.
                adapter?.Dispose();
                participant?.Dispose();
            }
        }

        /// <summary>
        /// Delete the user associations of a participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="userIdsToBeSkipped">User IDs whose associations are kept.</param>
        public void DeleteParticipantUsersAssociations(int participantId, IReadOnlyCollection<int> userIdsToBeSkipped)
        {
            // Deletes the participant's plain user rows; coordinator rows are untouched.
            string query = "DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO = 'USERS' AND COORDINATOR = 'N'";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            if (userIdsToBeSkipped != null && userIdsToBeSkipped.Count > 0)
            {
                // Skipped IDs become a NOT IN list; for example, 5 and 8 give AND ID_USER NOT IN
                // (5,8). A null or empty list deletes every plain user row.
                query += " AND ID_USER NOT IN (" + string.Join(",", userIdsToBeSkipped) + ")";
            }

            myDataAccess.ExecuteNonQuery(query, hash);
        }

        /// <summary>
        /// Delete the group associations of a participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="groupIdsToBeSkipped">Group IDs whose associations are kept.</param>
        public void DeleteParticipantGroupsAssociations(int participantId, IReadOnlyCollection<int> groupIdsToBeSkipped)
        {
            // Deletes the participant's group rows, except the IDs to keep.
            string query = "DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO = 'GROUPS'";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            if (groupIdsToBeSkipped != null && groupIdsToBeSkipped.Count > 0)
            {
                // The integer IDs are joined with commas, as for users.
                query += " AND ID_GROUP NOT IN (" + string.Join(",", groupIdsToBeSkipped) + ")";
            }

            myDataAccess.ExecuteNonQuery(query, hash);
        }

        /// <summary>
        /// Delete the directory associations of a participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="directoryIdsToBeSkipped">Directory IDs whose associations are kept.</param>
        public void DeleteParticipantDirectoriesAssociations(int participantId, IReadOnlyCollection<int> directoryIdsToBeSkipped)
        {
            // Deletes the participant's directory rows, except the IDs to keep.
            string query = "DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO = 'DIRECTORY'";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            if (directoryIdsToBeSkipped != null && directoryIdsToBeSkipped.Count > 0)
            {
                query += " AND ID_DIRECTORY NOT IN (" + string.Join(",", directoryIdsToBeSkipped) + ")";
            }

            myDataAccess.ExecuteNonQuery(query, hash);
        }

        /// <summary>
        /// Delete the coordinator associations of a participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="coordinatorIdsToBeSkipped">Coordinator IDs whose associations are kept.</param>
        public void DeleteParticipantCoordinatorsAssociations(int participantId, IReadOnlyCollection<int> coordinatorIdsToBeSkipped)
        {
            // Deletes only coordinator rows, so the same user's plain row survives.
            string query = "DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO = 'USERS' AND COORDINATOR = 'Y'";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            if (coordinatorIdsToBeSkipped != null && coordinatorIdsToBeSkipped.Count > 0)
            {
                query += " AND ID_USER NOT IN (" + string.Join(",", coordinatorIdsToBeSkipped) + ")";
            }

            myDataAccess.ExecuteNonQuery(query, hash);
        }

        /// <summary>
        /// Delete a global participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="currentUserIdentity">Current user identity.</param>
        public void DeleteGlobalParticipant(int participantId, WorkflowUserIdentity currentUserIdentity)
        {
            // The same rules as the global branch of DeleteParticipantWrapper, with typed
            // exceptions instead.
            if (!currentUserIdentity.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Participant deletion not authorized.");
            }

            if (!ParticipantExists(participantId))
            {
                throw new ArgumentException("The participant does not exist.");
            }

            // Refused while any process uses the participant or it holds a MANAGER folder
            // permission.
            if (!IsParticipantDeletionAllowed(participantId))
            {
                throw new InvalidOperationException("The participant cannot be deleted.");
            }

            DeleteParticipant(participantId);
        }

        /// <summary>
        /// Count the number of participants.
        /// </summary>
        /// <param name="filterCriterias">Filtered column names and values.</param>
        /// <returns>The number of participants corresponding to the filter criteria.</returns>
        public int CountParticipants(FilterCriteriaCollection filterCriterias)
        {
            var hash = new Hashtable();

            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT";
            // The criteria are appended after WHERE, and their parameter values are collected in
            // hash for the scalar query.
            query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");
            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Returns the number of active users having the "Administrator" profile in the workflow engine,
        /// using a direct association or being a member of a group or a process participant that has an
        /// association with a profil "Administrator.
        /// </summary>
        /// <returns>The number of active administrators.</returns>
        public int CountActiveAdministrators()
        {
            // A user counts once when active and either holds the Administrator profile directly
            // or is covered by a participant that has a WFFOLDER_PERM row, whether directly,
            // through a group membership or through the user's directory.
            string sqlText = "SELECT COUNT(U.ID_USER) " +
                "FROM USERS U " +
                "WHERE U.ACTIVE=@ACTIVE " +
                "  AND (" +
                "    EXISTS (SELECT UP.ID_USER FROM USERS_PROFILE UP WHERE UP.ID_USER=U.ID_USER AND UP.ID_PROFILE=@ID_PROFILE) " +
                "    OR " +
                "    EXISTS (SELECT FP.ID_PARTICIPANT FROM WFFOLDER_PERM FP, WFPARTICIPANT_MAPTO PM " +
                              "WHERE FP.ID_PARTICIPANT=PM.ID_PARTICIPANT " +
                                "AND (" +
                                  "(PM.MAPTO='USERS' AND PM.ID_USER=U.ID_USER) " +
                                  "OR " +
                                  "(PM.MAPTO='GROUPS' AND EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=U.ID_USER AND UG.ID_GROUP=PM.ID_GROUP)) " +
                                  "OR " +
                                  "(PM.MAPTO='DIRECTORY' AND PM.ID_DIRECTORY=U.ID_DIRECTORY) " +
                                ")" +
                    ")" +
                  ")";

            // Active means ACTIVE Y; the profile ID is the integer value of Profile.Administrator.
            var hashTable = new Hashtable
            {
                {"@ACTIVE", "Y"},
                {"@ID_PROFILE", (int)Profile.Administrator}
            };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlText, hashTable));
        }

        /// <summary>
        /// Count all the users.
        /// </summary>
        public int CountUsers()
        {
            // Counts every row in USERS, active or not.
            string query = "SELECT COUNT(ID_USER) FROM USERS";

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query));
        }

        /// <summary>
        /// Count the users from participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public int CountUsersFromParticipant(int participantId)
        {
            // Counts distinct active users reached through the participant's direct user rows,
            // coordinators included, its groups and its directories. UNION plus GROUP BY keeps
            // each user once; for example, user 3 associated directly and through a group counts
            // as 1.
            string query =
                "(SELECT COUNT(ID_USER) FROM (" + "SELECT ID_USER FROM ( "
                + "SELECT USERS.ID_USER FROM USERS,WFPARTICIPANT_MAPTO PAM "
                + "WHERE USERS.ID_USER=PAM.ID_USER "
                + "  AND USERS.ACTIVE='Y'"
                + "  AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT "
                + "UNION SELECT USERS_GROUPS.ID_USER FROM USERS,USERS_GROUPS,WFPARTICIPANT_MAPTO PAM "
                + "WHERE USERS.ID_USER=USERS_GROUPS.ID_USER"
                + "  AND USERS_GROUPS.ID_GROUP=PAM.ID_GROUP"
                + "  AND USERS.ACTIVE='Y'"
                + "  AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT "
                + "UNION SELECT USERS.ID_USER FROM USERS,WFPARTICIPANT_MAPTO PAM "
                + "WHERE USERS.ID_DIRECTORY=PAM.ID_DIRECTORY"
                + "  AND USERS.ACTIVE='Y'"
                + "  AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT "
                + ") SI1 GROUP BY ID_USER) SI2)";

            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Count the active users from participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public int CountActiveUsersFromParticipant(int participantId)
        {
            // Counts only direct, non-coordinator user rows whose user is active; groups and
            // directories are not expanded.
            string query = " SELECT COUNT(USERS.ID_USER) FROM USERS, WFPARTICIPANT_MAPTO WHERE USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER AND WFPARTICIPANT_MAPTO.COORDINATOR = 'N' AND USERS.ACTIVE='Y' AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Counts the number of process requests in which the participant is acting.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public int CountActionFromParticipant(int participantId)
        {
            // Null criteria count every activity of the participant.
            return CountActionFromParticipant(participantId, filterCriterias: null);
        }

        /// <summary>
        /// Counts the number of process requests in which the participant has a particular assign type.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="assignType">Filter assign type.</param>
        public int CountActionFromParticipant(int participantId, string assignType)
        {
            // Narrows the count to activities with the given assignment type.
            var filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("ID_ASSIGN_TYPE", assignType, ComparisonOperators.Eq));

            return CountActionFromParticipant(participantId, filter);
        }

        /// <summary>
        /// Counts the number of process requests in which the participant is acting.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="filterCriterias">Filtered column names and values.</param>
        public int CountActionFromParticipant(int participantId, FilterCriteriaCollection filterCriterias)
        {
            // Counts WFACTIVITY rows for the participant rather than distinct processes, with any
            // extra criteria appended with AND.
            string query = " SELECT COUNT(ID_PROCESS) FROM WFACTIVITY WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "AND");

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Count the number of associations from participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="page">Page.</param>
        public int CountAssociationFromParticipant(int participantId, string page)
        {
            // Counts the associations other than those of the named page; for example USERS sums
            // groups and directories. ALL sums all three kinds, and any other page gives 0.
            switch (page)
            {
                case "USERS":
                    return CountGroupsFromParticipant(participantId) +
                           CountDirectoriesFromParticipant(participantId);

                case "GROUPS":
                    return CountActiveUsersFromParticipant(participantId) +
                           CountDirectoriesFromParticipant(participantId);

                case "DIRECTORIES":
                    return CountActiveUsersFromParticipant(participantId) +
                           CountGroupsFromParticipant(participantId);

                case "ALL":
                    return CountActiveUsersFromParticipant(participantId) +
                           CountGroupsFromParticipant(participantId) +
                           CountDirectoriesFromParticipant(participantId);

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Count the groups from participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public int CountGroupsFromParticipant(int participantId)
        {
            // Counts group rows of the participant.
            string query = "SELECT COUNT(ID_GROUP) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = @ID_PARTICIPANT "
                + "  AND WFPARTICIPANT_MAPTO.MAPTO='GROUPS'";

            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Count the directories from participant.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public int CountDirectoriesFromParticipant(int participantId)
        {
            // Counts directory rows of the participant.
            string query = "SELECT COUNT(ID_DIRECTORY) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = @ID_PARTICIPANT "
                + "  AND WFPARTICIPANT_MAPTO.MAPTO='DIRECTORY'";

            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Count the coordinators from participant.
        /// </summary>
        /// <param name="participantId">Participant id.</param>
        public int CountCoordinatorsFromParticipant(int participantId)
        {
            // Counts coordinator rows: USERS rows with COORDINATOR Y.
            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = @ID_PARTICIPANT "
                + "  AND WFPARTICIPANT_MAPTO.MAPTO='USERS'"
                + "  AND WFPARTICIPANT_MAPTO.COORDINATOR='Y'";

            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Count the users role from participant.
        /// </summary>
        /// <param name="participantId">Participant Id.</param>
        public int CountUsersRoleFromParticipant(int participantId)
        {
            // Counts plain user rows: USERS rows with COORDINATOR N.
            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = @ID_PARTICIPANT "
                + "  AND WFPARTICIPANT_MAPTO.MAPTO='USERS'"
                + "  AND WFPARTICIPANT_MAPTO.COORDINATOR='N'";

            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash));
        }

        /// <summary>
        /// Returns an empty participant definition.
        /// </summary>
        /// <param name="includeRelations">Whether or not to include related tables.</param>
        public DataSet GetEmptyParticipant(bool includeRelations)
        {
            // Loads WFPARTICIPANT, and WFPARTICIPANT_MAPTO when relations are requested, for ID
            // -1, which gives the table layouts for new rows.
            return GetParticipant(-1, null, includeRelations, null);
        }

        /// <summary>
        /// Get Participants.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        public DataSet GetParticipants(int pageNumber, int pageSize,
            string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string fields;
            var hash = new Hashtable();
            var selFields = new Hashtable();

            // Null columns select WFPARTICIPANT.*; named columns go through the switch, where two
            // names become counting subqueries.
            if (selectedColumns == null)
            {
                fields = "WFPARTICIPANT.*";
            }
            else
            {
                foreach (string coln in selectedColumns)
                {
                    switch (coln)
                    {
                        case "*":
                            selFields.Add("WFPARTICIPANT.*", null);
                            break;

                        case "NB_UTIL_PROCESS":
                            // NB_UTIL_PROCESS counts the processes that link the participant.
                            selFields.Add(coln,
                                "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            break;

                        case "FOLDER_PERM":
                            // FOLDER_PERM counts the folders where the participant has the MANAGER
                            // permission.
                            selFields.Add(coln,
                                "(SELECT COUNT(ID_FOLDER) FROM WFFOLDER_PERM WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT AND ID_PERM_TYPE = 'MANAGER')");
                            break;

                        default:
                            selFields.Add(coln, null);
                            break;
                    }
                }
                // The column list is built from the map of names to optional subqueries.
                fields = myDataAccess.BuildSelectStatement(selFields);
            }

            string query = "SELECT " + fields + " FROM WFPARTICIPANT";

            query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");

            if (sortColumns != null)
            {
                query += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // The result table is named WFPARTICIPANT, with paging applied by the data layer.
            return myDataAccess.ExecuteQuery(query, hash, "WFPARTICIPANT", pageNumber, pageSize);
        }

        /// <summary>
        /// Returns an absolute participant definition.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public DataSet GetParticipant(int participantId)
        {
            return GetParticipant(participantId, null, false, null);
        }

        /// <summary>
        /// Get the participant using Id with the specifield parameters.
        /// </summary>
        /// <param name="participantId">Participent ID.</param>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="includeRelations">Whether or not to include related tables.</param>
        /// <param name="cat">Category of associations to include.</param>
        public DataSet GetParticipant(int participantId, string[] selectedColumns, bool includeRelations, string cat)
        {
            string fields;
            var hash = new Hashtable();
            var selFields = new Hashtable();

            if (selectedColumns == null)
            {
                fields = "WFPARTICIPANT.*";
            }
            else
            {
                foreach (string coln in selectedColumns)
                {
                    switch (coln)
                    {
                        case "*":
                            selFields.Add("WFPARTICIPANT.*", null);
                            break;

                        case "NB_UTIL_PROCESS":
                            selFields.Add(coln,
                                "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            break;

                        case "FOLDER_PERM":
                            selFields.Add(coln,
                                "(SELECT COUNT(ID_FOLDER) FROM WFFOLDER_PERM WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT AND ID_PERM_TYPE='MANAGER')");
                            break;

                        default:
                            selFields.Add(coln, null);
                            break;
                    }
                }
                fields = myDataAccess.BuildSelectStatement(selFields);
            }

            string query = "SELECT " + fields + " FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            hash.Add("@ID_PARTICIPANT", participantId);

            DataSet dsParticipant = myDataAccess.ExecuteQuery(query, hash, "WFPARTICIPANT");

            // Without relations only WFPARTICIPANT is returned.
            if (!includeRelations)
            {
                return dsParticipant;
            }

            query = "SELECT WFPARTICIPANT_MAPTO.* FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";

            var filterCol = new FilterCriteriaCollection();
            // cat narrows the association rows: the first four cases use filter criteria, the
            // COORD_* and GROUP_DIR cases append SQL, and null or any other value loads every row.
            switch (cat)
            {
                case "USERS":
                    filterCol.Add(new FilterCriteria("MAPTO", "USERS", ComparisonOperators.Eq));
                    filterCol.Add(new FilterCriteria("COORDINATOR", "N", ComparisonOperators.Eq));
                    break;

                case "GROUPS":
                    filterCol.Add(new FilterCriteria("MAPTO", "GROUPS", ComparisonOperators.Eq));
                    break;

                case "DIRECTORIES":
                    filterCol.Add(new FilterCriteria("MAPTO", "DIRECTORY", ComparisonOperators.Eq));
                    break;

                case "COORDINATORS":
                    filterCol.Add(new FilterCriteria("MAPTO", "USERS", ComparisonOperators.Eq));
                    filterCol.Add(new FilterCriteria("COORDINATOR", "Y", ComparisonOperators.Eq));
                    break;

                // COORD_USERS keeps all USERS rows, coordinators and plain users alike.
                case "COORD_USERS":
                    query += " AND WFPARTICIPANT_MAPTO.MAPTO = 'USERS'";
                    break;

                case "COORD_GROUP":
                    query +=
                        " AND ((WFPARTICIPANT_MAPTO.MAPTO = 'USERS' AND WFPARTICIPANT_MAPTO.COORDINATOR = 'Y') OR WFPARTICIPANT_MAPTO.MAPTO = 'GROUPS')";
                    break;

                case "COORD_DIR":
                    query +=
                        " AND ((WFPARTICIPANT_MAPTO.MAPTO = 'USERS' AND WFPARTICIPANT_MAPTO.COORDINATOR = 'Y') OR WFPARTICIPANT_MAPTO.MAPTO = 'DIRECTORY')";
                    break;

                case "GROUP_DIR":
                    query +=
                        " AND (WFPARTICIPANT_MAPTO.MAPTO = 'GROUPS' OR WFPARTICIPANT_MAPTO.MAPTO = 'DIRECTORY')";
                    break;
            }

            query += myDataAccess.BuildFilterCriterias(hash, filterCol, "AND");
            // The association rows are added as a second table of the same DataSet.
            myDataAccess.FillTableFromQuery(query, hash, dsParticipant, "WFPARTICIPANT_MAPTO");

            return dsParticipant;
        }

        /// <summary>
        /// Get the Id of the global participant with the specified name.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        public int GetGlobalParticipantIdFromName(string participantName)
        {
            // Only global participants are searched by this name.
            string query = "SELECT ID_PARTICIPANT FROM WFPARTICIPANT where NAME = @NAME AND GLOBAL_SCOPE = 'Y'";
            var hash = new Hashtable { { "@NAME", participantName } };
            return Convert.ToInt32(myDataAccess.ExecuteScalar(query, hash) ?? -1); // will return a null if it doesn't exist
        }

        /// <summary>
        /// Get the Id of the process participant with the specified name.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <param name="processId">Process Id.</param>
        public int GetParticipantIdFromNameAndProcessId(string participantName, int processId)
        {
            // Only process-specific participants of the given process are searched.
            string query = "SELECT ID_PARTICIPANT FROM WFPARTICIPANT where NAME = @NAME AND GLOBAL_SCOPE = 'N' AND ID_PROCESS = @ID_PROCESS";
            var hash = new Hashtable() { { "@NAME", participantName }, { "@ID_PROCESS", processId } };
            return Convert.ToInt32(myDataAccess.ExecuteScalar(query, hash) ?? -1); // will return a null if it doesn't exist

        }

        /// <summary>
        /// Get the new participant identifier.
        /// </summary>
        public int GetNewParticipantIdentifier()
        {
            string query = "SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT";

            // The highest stored ID plus one; for example, 41 gives 42.
            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query)) + 1;
        }

        /// <summary>
        /// Wrapper method.
        /// Get the definition of an existing participant.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <param name="participantId">Participant Id, a value of "-1" indicates that the name will be used instead.</param>
        /// <param name="processName">Process name.</param>
        /// <param name="processVersion">Process version.</param>
        /// <param name="processId">Process Id, a value of "-1" indicates that the name will be used instead.</param>
        /// <param name="filterFields">
        /// participant xml definition how filtering is done:
        ///Field of the definition that are not present are ignored, so the participant returned can contain them blank.
        ///Associations Field that is present will be returned in its entirety. If one association is absent, all are ignored.
        /// </param>
        public string GetParticipantWrapper(string participantName, int participantId, string processName, int processVersion, int processId, string filterFields)
        {
            var isProcessParticipant = false;
            XmlDocument document;

            ProcessDefinitionsManager processDefinitionsManager = null;

            if (participantId < 0)
            {
                participantId = GetParticipantIdFromInfo(participantName, processName, processVersion, ref processId, null);
            }

            // Only WFPARTICIPANT is loaded first, to learn the scope; an unknown ID makes Rows[0]
            // throw just below.
            var result = GetParticipant(participantId, null, false, null);

            // A process-specific participant is always read with its own process.
            if (result.Tables[0].Rows[0]["GLOBAL_SCOPE"].ToString() == "N")
                processId = (int)result.Tables[0].Rows[0]["ID_PROCESS"];


            // Any process context, given or derived, makes this a process read.
            if (processId > 0 || !string.IsNullOrEmpty(processName))
            {
                isProcessParticipant = true;
                processDefinitionsManager = new ProcessDefinitionsManager(myDataAccess);

                if (processId < 0)
                {
                    processId = processVersion > 0
                        ? processDefinitionsManager.GetProcessIdFromNameAndVersion(processName, processVersion)
                        : processDefinitionsManager.GetProcessIdFromName(processName);
                }
            }

            // A process read reloads the participant with its association rows and
            // WFPROCESS_PARTICIPANT, so CreateParticipantXml can read the process-only fields.
            if (isProcessParticipant)
                result = processDefinitionsManager.GetParticipant(participantId, processId, null,
                    new[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT" });

            // CreateParticipantXml queries the associations itself, so a global read needs only
            // the participant row here.
            if (result.Tables[0].Rows.Count > 0)
            {
                document = CreateParticipantXml(result, filterFields, isProcessParticipant);
            }
            else
            {
                throw new Exception("Participant was not found.");
            }

            // Returned as indented XML text.
            return Helper.GetIndentedXmlString(document);
        }

        /// <summary>
        /// Get a participant Id based on its name or process name and version.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <param name="processName">Process name.</param>
        /// <param name="processVersion">Process version.</param>
        /// <param name="processId">Process Id.</param>
        /// <param name="myProcessDefinitionsManager">Optional.  ProcessDefinitionsManager for preexisting use.</param>
        /// <returns>Participant Id.</returns>
        private int GetParticipantIdFromInfo(string participantName, string processName, int processVersion, ref int processId, ProcessDefinitionsManager myProcessDefinitionsManager)
        {
            int participantId;

            // A name is required. A global participant of that name wins; otherwise the name is
            // searched within the process, whose ID is first resolved from its name when needed
            // and written back through ref.
            if (!string.IsNullOrEmpty(participantName))
            {
                participantId = GetGlobalParticipantIdFromName(participantName);

                if (participantId < 0)
                {
                    if (processId < 0 && !string.IsNullOrEmpty(processName))
                    {
                        if (myProcessDefinitionsManager == null)
                        {
                            // Created only when the caller did not supply a manager.
                            myProcessDefinitionsManager = new ProcessDefinitionsManager(myDataAccess);
                        }

                        processId = processVersion > 0
                            ? myProcessDefinitionsManager.GetProcessIdFromNameAndVersion(processName, processVersion)
                            : myProcessDefinitionsManager.GetProcessIdFromName(processName);
                    }

                    participantId = GetParticipantIdFromNameAndProcessId(participantName, processId);
                }

                // Neither a global nor a process-specific match was found.
                if (participantId < 0)
                {
                    throw new Exception("Cannot find the participant.");
                }
            }
            else
            {
                throw new Exception("Participant id or participant name were not specified.");
            }

            return participantId;
        }

        /// <summary>
        /// Get the different type of participant.
        /// </summary>
        /// <param name="filterCriterias">Filter criterias.</param>
        public DataSet GetParticipantTypes(FilterCriteriaCollection filterCriterias)
        {
            var keyedList = new KeyedList();
            var hash = new Hashtable();

            string query = "SELECT ID_PARTICIPANT_TYPE, DESCRIPTION_EN, DISP_ORDER FROM WFPARTICIPANT_TYPE";

            query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");
            // Types are always sorted by DISP_ORDER, ascending.
            keyedList.Add("DISP_ORDER", "ASC");
            query += myDataAccess.BuildOrderByStatement(keyedList);

            return myDataAccess.ExecuteQuery(query, hash, "WFPARTICIPANT_TYPE");
        }

        /// <summary>
        /// Get the participant type.
        /// </summary>
        /// <param name="participantType">Participant type.</param>
        public string GetParticipantTypeKeyLabel(string participantType)
        {
            var filterCriterias = new FilterCriteriaCollection();

            filterCriterias.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", participantType, ComparisonOperators.Eq));

            // Rows[0] requires the type to exist; the method returns the ID_PARTICIPANT_TYPE
            // column of the match.
            return Selnotec.My.Data.DataAccess.GetStringFieldValue(GetParticipantTypes(filterCriterias).Tables[0].Rows[0], "ID_PARTICIPANT_TYPE");
        }

        /// <summary>
        /// Find users in a directory according to filter criterias
        /// keyed list is used as it supports sort order.
        /// </summary>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        public DataSet GetUsers(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            // Page number and size 0 run the query without paging.
            return GetUsers(selectedColumns, sortColumns, filterCriterias, 0, 0);
        }

        /// <summary>
        /// Find users in a directory according to filter criterias
        /// keyed list is used as it supports sort order.
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        /// </summary>
        public DataSet GetUsers(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, int pageNumber, int pageSize)
        {
            string fields;

            bool withAssociation = false;
            bool withDirname = false;
            var hash = new Hashtable();
            var selFields = new Hashtable();

            // Null columns select USERS.*; certain names are qualified or add joins in the switch.
            if (selectedColumns == null)
            {
                fields = "USERS.*";
            }
            else
            {
                foreach (string coln in selectedColumns)
                {
                    switch (coln)
                    {
                        case "*":
                            selFields.Add("USERS.*", null);
                            break;

                        // Names that also exist in joined tables are qualified with their table.
                        case "ID_USER":
                            selFields.Add("USERS.ID_USER", null);
                            break;

                        // DIRNAME adds a join to DIRECTORY.
                        case "DIRNAME":
                            selFields.Add("DIRECTORY.DIRNAME", null);
                            withDirname = true;
                            break;

                        case "NB_UTILIZATION":
                            // NB_UTILIZATION counts the users who share this user's last and first
                            // names.
                            selFields.Add("NB_UTILIZATION",
                                "(SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.LASTNAME=USERS.LASTNAME AND U.FIRSTNAME=USERS.FIRSTNAME)");
                            break;

                        // ID_PARTICIPANT also adds COORDINATOR and a join to WFPARTICIPANT_MAPTO.
                        case "ID_PARTICIPANT":
                            selFields.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            selFields.Add("WFPARTICIPANT_MAPTO.COORDINATOR", null);
                            withAssociation = true;
                            break;

                        default:
                            selFields.Add(coln, null);
                            break;
                    }
                }
                fields = myDataAccess.BuildSelectStatement(selFields);
            }

            // Joined tables appear in FROM and are linked in WHERE, so later criteria must start
            // with AND when there is a join. filterCriterias must not be null here, because
            // Contains is called on it below.
            string query = "SELECT " + fields
            + " FROM USERS " + (withDirname ? ", DIRECTORY" : String.Empty) + (withAssociation ? ", WFPARTICIPANT_MAPTO" : String.Empty);

            if (withDirname)
            {
                query += " WHERE USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY ";
                if (withAssociation)
                {
                    query += " AND USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER ";
                }
            }
            else if (withAssociation)
            {
                query += " WHERE USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER ";
            }

            // Special case for Search firstname or lastname
            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME"))
            {
                // With both FIRSTNAME and LASTNAME given, they become a pair of contains tests
                // joined by OR, so matching either name is enough. Both are removed from the
                // caller's own collection.
                var filterNames = new FilterCriteriaCollection();
                filterNames.Add(new FilterCriteria("LASTNAME", filterCriterias["LASTNAME"].Value, ComparisonOperators.Cont));
                filterNames.Add(new FilterCriteria("FIRSTNAME", filterCriterias["FIRSTNAME"].Value, ComparisonOperators.Cont));
                filterCriterias.Remove("LASTNAME");
                filterCriterias.Remove("FIRSTNAME");
                string criteriaSql;
                // The remaining criteria start with AND when a join already opened the WHERE
                // clause.
                if (withDirname || withAssociation)
                {
                    criteriaSql = myDataAccess.BuildFilterCriterias(hash, filterCriterias, "AND");
                }
                else
                {
                    criteriaSql = myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");
                }
                query += criteriaSql;
                // The OR group opens with AND when a WHERE already exists from the joins or the
                // remaining criteria, and with WHERE otherwise.
                query += (withDirname || withAssociation || !String.IsNullOrWhiteSpace(criteriaSql)) ? " AND (" : " WHERE (";
                query += myDataAccess.BuildFilterCriteria(hash, filterNames["LASTNAME"]);
                query += myDataAccess.BuildFilterCriteria(hash, filterNames["FIRSTNAME"], "OR");
                query += ")";
            }
            else if (withDirname || withAssociation) // Regular case
            {
                query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "AND");
            }
            else
            {
                query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");
            }

            if (sortColumns != null)
            {
                query += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // Paging applies only when both the page number and the page size are positive.
            if (pageNumber > 0 && pageSize > 0)
            {
                return myDataAccess.ExecuteQuery(query, hash, "USERS", pageNumber, pageSize);
            }

            return myDataAccess.ExecuteQuery(query, hash, "USERS");
        }

        /// <summary>
        /// Get all groups.
        /// </summary>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        public DataSet GetGroups(string[] selectedColumns, KeyedList sortColumns,
            FilterCriteriaCollection filterCriterias)
        {
            // Page number and size 0 mean no paging.
            return GetGroups(selectedColumns, sortColumns, filterCriterias, 0, 0);
        }

        /// <summary>
        /// Get all groups.
        /// </summary>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        public DataSet GetGroups(string[] selectedColumns, KeyedList sortColumns,
            FilterCriteriaCollection filterCriterias, int pageNumber, int pageSize)
        {
            string fields;

            bool withParticipantAssoc = false;
            var hash = new Hashtable();
            var selFields = new Hashtable();

            // Null columns select GROUPS.*; names shared with joined tables are qualified in the
            // switch.
            if (selectedColumns == null)
            {
                fields = "GROUPS.*";
            }
            else
            {
                foreach (string coln in selectedColumns)
                {
                    switch (coln)
                    {
                        case "*":
                            selFields.Add("GROUPS.*", null);
                            break;

                        case "ID_GROUP":
                            selFields.Add("GROUPS.ID_GROUP", null);
                            break;

                        case "ID_DIRECTORY":
                            selFields.Add("DIRECTORY.ID_DIRECTORY", null);
                            break;

                        case "DIRNAME":
                            selFields.Add("DIRECTORY.DIRNAME", null);
                            break;

                        // NB_UTILIZATION counts the groups with the same name across all
                        // directories.
                        case "NB_UTILIZATION":
                            selFields.Add("NB_UTILIZATION",
                                "(SELECT COUNT(G.ID_GROUP) FROM GROUPS G WHERE G.GROUPNAME=GROUPS.GROUPNAME)");
                            break;

                        case "ID_PARTICIPANT":
                            // ID_PARTICIPANT adds a join to WFPARTICIPANT_MAPTO on ID_GROUP.
                            selFields.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            withParticipantAssoc = true;
                            break;

                        default:
                            selFields.Add(coln, null);
                            break;
                    }
                }
                fields = myDataAccess.BuildSelectStatement(selFields);
            }

            // GROUPS is always joined to DIRECTORY, so DIRNAME and ID_DIRECTORY can be selected
            // and the criteria always start with AND.
            string query = "SELECT " + fields +
                " FROM GROUPS, DIRECTORY" +
                ((withParticipantAssoc) ? ",WFPARTICIPANT_MAPTO" : "") +
                " WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY" +
                ((withParticipantAssoc) ? " AND GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP" : "");

            // ID_DIRECTORY exists in both tables, so the criterion's SQL field is pointed at
            // DIRECTORY; this changes the caller's criterion object.
            if (filterCriterias != null && filterCriterias.Contains("ID_DIRECTORY"))
            {
                filterCriterias["ID_DIRECTORY"].SqlField = "DIRECTORY.ID_DIRECTORY";
            }

            query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "AND");

            if (sortColumns != null)
            {
                query += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            if (pageNumber > 0 && pageSize > 0)
            {
                return myDataAccess.ExecuteQuery(query, hash, "GROUPS", pageNumber, pageSize);
            }


            return myDataAccess.ExecuteQuery(query, hash, "GROUPS");
        }

        /// <summary>
        /// Get all directories.
        /// </summary>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        public DataSet GetDirectories(string[] selectedColumns, KeyedList sortColumns,
            FilterCriteriaCollection filterCriterias)
        {
            // Page number and size 0 mean no paging.
            return GetDirectories(selectedColumns, sortColumns, filterCriterias, 0, 0);
        }

        /// <summary>
        /// Get all directories.
        /// </summary>
        /// <param name="selectedColumns">Selected columns.</param>
        /// <param name="sortColumns">Sort columns.</param>
        /// <param name="filterCriterias">Filter criterias.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        public DataSet GetDirectories(string[] selectedColumns, KeyedList sortColumns,
            FilterCriteriaCollection filterCriterias, int pageNumber, int pageSize)
        {
            string fields;

            bool withParticipantAssoc = false;
            var hash = new Hashtable();
            var selFields = new Hashtable();

            // Null columns select DIRECTORY.*; ID_PARTICIPANT adds a join in the switch.
            if (selectedColumns == null)
            {
                fields = "DIRECTORY.*";
            }
            else
            {
                foreach (string coln in selectedColumns)
                {
                    switch (coln)
                    {
                        case "*":
                            selFields.Add("DIRECTORY.*", null);
                            break;

                        case "ID_DIRECTORY":
                            selFields.Add("DIRECTORY.ID_DIRECTORY", null);
                            break;

                        case "ID_PARTICIPANT":
                            selFields.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            withParticipantAssoc = true;
                            break;

                        default:
                            selFields.Add(coln, null);
                            break;
                    }
                }
                fields = myDataAccess.BuildSelectStatement(selFields);
            }

            // The WHERE clause exists only with the participant join, which decides below how the
            // criteria start.
            string query = "SELECT " + fields + " FROM DIRECTORY"
            + ((withParticipantAssoc) ? ",WFPARTICIPANT_MAPTO" : "")
            + ((withParticipantAssoc) ? " WHERE DIRECTORY.ID_DIRECTORY=WFPARTICIPANT_MAPTO.ID_DIRECTORY" : "");

            if (withParticipantAssoc == true)
            {
                query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "AND");
            }

            else
            {
                query += myDataAccess.BuildFilterCriterias(hash, filterCriterias, "WHERE");
            }

            if (sortColumns != null)
            {
                query += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // Paging needs both values positive.
            if (pageNumber > 0 && pageSize > 0)
            {
                return myDataAccess.ExecuteQuery(query, hash, "DIRECTORY", pageNumber, pageSize);
            }

            return myDataAccess.ExecuteQuery(query, hash, "DIRECTORY");
        }

        /// <summary>
        /// Get the maximum NUM_MAPTO plus one that corresponds to a specified participant.
        /// </summary>
        /// <param name="participantId">Partipant ID.</param>
        public int GetMaptoNumber(int participantId)
        {
            string query = "SELECT MAX(NUM_MAPTO) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            // The next free NUM_MAPTO for the participant; for example, stored numbers 1, 2 and 4
            // give 5.
            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) + 1;
        }

        /// <summary>
        /// Verify if a participant can be deleted.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public bool IsParticipantDeletionAllowed(int participantId)
        {
            // Process refer this participant
            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            // The same parameter table serves both queries.
            var hash = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            // Any process link blocks the deletion.
            if (Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) > 0)
            {
                return false;
            }

            // Folder Manager refers this participant
            query = "SELECT COUNT(ID_PARTICIPANT) FROM WFFOLDER_PERM WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND ID_PERM_TYPE='MANAGER'";

            // Allowed only when no MANAGER folder permission refers to the participant either.
            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) == 0;
        }

        /// <summary>
        /// Checks the query string to see if it has any modification commands, indicating an SQL injection attempt.
        /// </summary>
        /// <param name="dataSourceQuery">The query string.</param>
        public bool IsProcessSupervisorScopeQueryValid(string dataSourceQuery)
        {
            if (dataSourceQuery.Contains(";") || dataSourceQuery.Contains("--") || dataSourceQuery.Contains("({") || dataSourceQuery.Contains("/*"))
            {
                return false;
            }

            // The translated expression is embedded in a COUNT query, which is run only to see
            // whether the database accepts it; the count itself is ignored.
            string query =
                "SELECT COUNT(P_INST.ID_PROCESS_INST) FROM WFPROCESS_INST P_INST, USERS U WHERE (U.ID_USER=-1) " +
                " AND (((P_INST.ID_PROCESS=-1) AND (" + GetSupervisorLimitedScopeSQLQuery(dataSourceQuery) + ")))"; 

            try
            {
                // Any exception from running the text, such as a syntax error or an unknown
                // column, makes the expression invalid.
                Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalarDirect(query));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parse a scope query and build a new query.
        /// </summary>
        /// <param name="dataSourceQuery">Scope Query.</param>
        private static string GetSupervisorLimitedScopeSQLQuery(string dataSourceQuery)
        {
            // Rewrites three kinds of tokens in turn: @name variables, then {ISMEMBER(x)},
            // {ISMANAGER(x)} and {ISSTAFFMEMBER(x)} calls.
            string expression = dataSourceQuery;

            // Get all the relevant data
            string searchString = @"([^A-Za-z0-9_']@[^\W]*)";

            // Deal with variables
            foreach (Match match in Regex.Matches(expression, searchString, RegexOptions.IgnoreCase))
            {
                // Each @name variable becomes a subquery for the instance's related-data value of
                // that name with NUM_VALUE 1. Example: in x = @Amount the match is " @Amount";
                // Substring(2) gives Amount for the lookup, and Substring(1), @Amount, is the text
                // replaced. A variable at the very start has no preceding character and is not
                // matched.
                string query = "SELECT DSV.VALUE_TEXT FROM WFPROCESS_INST_RELDATA PIR, WFRELDATA RD, WFDATASET_VALUE DSV "
                               + "WHERE PIR.ID_RELDATA=RD.ID_RELDATA AND PIR.ID_DATASET=DSV.ID_DATASET "
                               + "AND DSV.NUM_VALUE=1 AND RD.NAME='" + match.Value.Substring(2) + "' " + " AND PIR.ID_PROCESS_INST=P_INST.ID_PROCESS_INST";

                // Replace substitutes every occurrence of that variable text in the expression.
                expression = expression.Replace(match.Value.Substring(1), "(" + query + ")");
            }

            // Deal with ISMEMBER
            int i = 0;

            // Each {ISMEMBER(x)} token, in any letter case, becomes a group-membership test on the
            // user U; i moves past each replacement so the inserted text is not scanned again.
            while (expression.IndexOf("ISMEMBER", i, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // Adding 9 skips ISMEMBER( and lands on the argument's first character.
                int index = expression.IndexOf("ISMEMBER", i, StringComparison.OrdinalIgnoreCase) + 9;
                // Normalizes the keyword's case so the exact-text Replace below finds the whole
                // token.
                expression = expression.Replace(expression.Substring(index - 9, 8), "ISMEMBER");
                // The argument runs up to the next )}.
                string member = expression.Substring(index, expression.IndexOf(")}", index, StringComparison.Ordinal) - index);
                // A percent sign turns the test into LIKE; otherwise it is an equality.
                bool isWildCard = member.Contains("%");
                string toBeMatchedMember;
                // A quoted argument loses its outer quotes and has doubled quotes undone; quotes
                // are doubled again when the SQL literal is built. Example: 'O''Hara' becomes
                // O'Hara and then GROUPNAME='O''Hara'.
                if (member.StartsWith("'") && member.EndsWith("'"))
                {
                    toBeMatchedMember = member.Substring(1, member.Length - 2);
                    toBeMatchedMember = toBeMatchedMember.Replace("''", "'");
                }
                else
                {
                    toBeMatchedMember = member;
                }

                string replacingString = " (SELECT COUNT(*) FROM USERS_GROUPS UG, GROUPS G WHERE UG.ID_GROUP=G.ID_GROUP AND GROUPNAME"
                    + ((isWildCard) ? " like '" : "='") + toBeMatchedMember.Replace("'", "''") +
                    "' AND UG.ID_USER = U.ID_USER)>0";
                expression = expression.Replace("{ISMEMBER(" + member + ")}", replacingString);
                // The next search starts at the end of the inserted text.
                i = expression.IndexOf(replacingString, StringComparison.Ordinal) + replacingString.Length - 1;
            }

            i = 0;
            // Deal with ISMANAGER
            while (expression.IndexOf("ISMANAGER", i, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // Adding 10 skips ISMANAGER( and lands on the argument.
                int index = expression.IndexOf("ISMANAGER", i, StringComparison.OrdinalIgnoreCase) + 10;
                string manager = expression.Substring(index, expression.IndexOf(")}", index, StringComparison.Ordinal) - index);
                bool isWildCard = manager.Contains("%");
                string toBeMatchedManager;
                if (manager.StartsWith("'") && manager.EndsWith("'"))
                {
                    toBeMatchedManager = manager.Substring(1, manager.Length - 2);
                    toBeMatchedManager = toBeMatchedManager.Replace("''", "'");
                }
                else
                {
                    toBeMatchedManager = manager;
                }

                // The case is normalized after the argument is read; the argument's position does
                // not move, because the keyword keeps its length.
                expression = expression.Replace(expression.Substring(index - 10, 9), "ISMANAGER");

                // True when U is the manager of the named user: U's ID equals that user's
                // ID_USER_MANAGER.
                string replacingString = " (U.ID_USER=(SELECT ID_USER_MANAGER FROM USERS WHERE USERNAME" + ((isWildCard) ? " like '" : "='") + toBeMatchedManager.Replace("'", "''") + "'))";
                expression = expression.Replace("{ISMANAGER(" + manager + ")}", replacingString);
                i = expression.IndexOf(replacingString, StringComparison.Ordinal) + replacingString.Length - 1;
            }

            i = 0;
            // Deal with ISSTAFFMEMBER
            while (expression.IndexOf("ISSTAFFMEMBER", i, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // Adding 14 skips ISSTAFFMEMBER( and lands on the argument.
                int index = expression.IndexOf("ISSTAFFMEMBER", i, StringComparison.OrdinalIgnoreCase) + 14;
                string staffMember = expression.Substring(index, expression.IndexOf(")}", index, StringComparison.Ordinal) - index);
                bool isWildCard = staffMember.Contains("%");
                string toBeMatchedStaff;
                if (staffMember.StartsWith("'") && staffMember.EndsWith("'"))
                {
                    toBeMatchedStaff = staffMember.Substring(1, staffMember.Length - 2);
                    toBeMatchedStaff = toBeMatchedStaff.Replace("''", "'");
                }
                else
                {
                    toBeMatchedStaff = staffMember;
                }

                // The keyword's case is normalized so the exact-text Replace finds the token.
                expression = expression.Replace(expression.Substring(index - 14, 13), "ISSTAFFMEMBER");

                // True when U reports to the named user: U's ID_USER_MANAGER equals that user's
                // ID.
                string replacingString = " (U.ID_USER_MANAGER=(SELECT ID_USER FROM USERS WHERE USERNAME" + ((isWildCard) ? " like '" : "='") + toBeMatchedStaff.Replace("'", "''") + "'))";
                expression = expression.Replace("{ISSTAFFMEMBER(" + staffMember + ")}", replacingString);
                i = expression.IndexOf(replacingString, StringComparison.Ordinal) + replacingString.Length - 1;
            }

            return expression;
        }

        /// <summary>
        /// Check if a participant exists according to the identifier.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        public bool ParticipantExists(int participantId)
        {
            var hash = new Hashtable();

            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT WHERE ID_PARTICIPANT = @ID_PARTICIPANT";
            hash.Add("@ID_PARTICIPANT", participantId);

            // Any row with that ID counts, global or process-specific.
            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) != 0;
        }

        /// <summary>
        /// verify if a participant exists according to the name.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        public bool ParticipantExists(string participantName)
        {
            // The name is matched across all participants, global and process-specific.
            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT WHERE NAME = @PARTICIPANT_NAME";
            var hash = new Hashtable { { "@PARTICIPANT_NAME", participantName } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) != 0;
        }

        /// <summary>
        /// verify if a participant exists according to the name and identifier.
        /// Returns true when no other participant has this name (the edit pages save on true).
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <param name="participantId">Participant ID.</param>
        public bool ParticipantExists(string participantName, int participantId)
        {
            // The meaning is inverted: true when no participant other than this ID uses the name.
            // For example, checking participant 7 against a name held only by participant 7
            // returns true.
            string query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT WHERE NAME=@PNAME AND ID_PARTICIPANT <> @ID_PARTICIPANT";
            var hash = new Hashtable { { "@PNAME", participantName }, { "@ID_PARTICIPANT", participantId } };

            return Selnotec.My.Data.DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(query, hash)) == 0;
        }

        /// <summary>
        /// Checks if a ParticipantType is valid.
        /// </summary>
        /// <param name="type">The type to be verified.</param>
        /// <returns>A boolean true if the ParticipantType exists, False if it is unknown.</returns>
        private bool ParticipantTypeExists(string type)
        {
            var criterias = new FilterCriteriaCollection();
            criterias.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", type, ComparisonOperators.Eq));

            // The type exists when WFPARTICIPANT_TYPE has a row with that ID.
            return GetParticipantTypes(criterias).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Verify if the Participant Role Type can be updated according to the References in the process.
        /// </summary>
        /// <param name="participantId">Participant ID.</param>
        /// <param name="oldType">Old participant type.</param>
        /// <param name="newType">New participant type.</param>
        private bool ValidateParticipantRoleRules(int participantId, string oldType, string newType)
        {
            var isChangeTypeAllowed = false;

            // No change, or no new type given, is always allowed.
            if (oldType != newType && newType != null)
            {
                switch (oldType)
                {
                    // ROLE may become COORDINATOR freely; it may become HUMAN only when no
                    // activity uses the participant.
                    case "ROLE":
                        if (newType == "HUMAN")
                        {
                            if (CountActionFromParticipant(participantId) == 0)
                            {
                                isChangeTypeAllowed = true;
                            }
                        }
                        else
                        {
                            isChangeTypeAllowed = true;
                        }
                        break;

                    // HUMAN may change only when no activity uses the participant.
                    case "HUMAN":
                        if (CountActionFromParticipant(participantId) == 0)
                        {
                            isChangeTypeAllowed = true;
                        }
                        break;

                    // COORDINATOR may become HUMAN with no activity, or ROLE with no
                    // PUSH_MANUAL_BYCOORD activity; any other new value is refused.
                    case "COORDINATOR":
                        if (newType == "HUMAN")
                        {
                            if (CountActionFromParticipant(participantId) == 0)
                            {
                                isChangeTypeAllowed = true;
                            }
                        }
                        else
                        {
                            if (newType == "ROLE")
                            {
                                if (CountActionFromParticipant(participantId, "PUSH_MANUAL_BYCOORD") == 0)
                                {
                                    isChangeTypeAllowed = true;
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                isChangeTypeAllowed = true;
            }

            // A different type from any stored type not handled above is also refused here.
            if (!isChangeTypeAllowed)
            {
                throw new Exception("Cannot change the type of the participant from " +
                        oldType + " to " + newType + " because it is used in a process as an assignment method.");
            }

            // Returns true whenever it does not throw.
            return true;
        }

        /// <summary>
        /// Checks a participant's association rules.
        /// </summary>
        /// <param name="participant">Participant dataset</param>
        /// <param name="throwError">Boolean indicating whether to throw an error if the association rules are not met, or simply return a false</param>
        /// Verify the rules of associations with the type of the participant.
        public bool ValidateParticipantAssociations(DataSet participant, bool throwError)
        {
            // Get the number of users in the PARTICIPANT_MAPTO table
            // if 0, there are no associations and it's invalid
            // else, next check the participant type rules

            string participantType = participant.Tables["WFPARTICIPANT"].Rows[0]["ID_PARTICIPANT_TYPE"].ToString();

            // Works on a copy with AcceptChanges applied, so rows marked deleted drop out and
            // added rows count, while the caller's DataSet keeps its row states for saving.
            var participantClone = participant.Copy();
            participantClone.AcceptChanges();

            int numberOfAssociations = participantClone.Tables["WFPARTICIPANT_MAPTO"].Rows.Count;
            // No association at all is invalid for every type; the message depends on the type.
            if (numberOfAssociations == 0)
            {
                string message;
                switch (participantType)
                {
                    case "HUMAN":
                        message = "A participant with role: " + participantType +
                                  " must have one user associated with it.";
                        break;

                    case "ROLE":
                        message = "A participant with role: " + participantType +
                                  " must have at least one user, group, or directory associated with it.";
                        break;

                    // Any type other than HUMAN or ROLE gets the coordinator message.
                    default: //Coordinator
                        message = "A participant with role: " + participantType +
                                  " must have at least one coordinator user and a least another user, group, or directory associated with it.";
                        break;
                }

                if (throwError)
                {
                    throw new Exception(message);
                }

                return false;
            }

            switch (participantType)
            {
                case "HUMAN": // We previously checked that there is at least one
                    // HUMAN needs exactly one row, and it must be a plain USERS row.
                    if (numberOfAssociations > 1)
                    {
                        if (throwError)
                        {
                            throw new Exception("A participant with role: " + participantType + " cannot have more than one user associated with it.");
                        }

                        return false;
                    }

                    DataRow partMapTo = participantClone.Tables["WFPARTICIPANT_MAPTO"].Rows[0];
                    if (partMapTo["COORDINATOR"].ToString() == "Y" || partMapTo["MAPTO"].ToString() != "USERS")
                    {
                        if (throwError)
                        {
                            throw new Exception("A participant with role: " + participantType + " cannot have a coordinator, group or directory associated with it.");
                        }

                        return false;
                    }

                    break;

                // ROLE accepts any mix of users, groups and directories, but no coordinator row.
                case "ROLE":
                    foreach (DataRow currentDataRow in participantClone.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        if (currentDataRow["COORDINATOR"].ToString() == "Y")
                        {
                            if (throwError)
                            {
                                throw new Exception("A participant with role: " + participantType + " cannot have a coordinator user associated with it.");
                            }

                            return false;
                        }
                    }

                    break;

                // COORDINATOR needs at least one coordinator row and one other row, and the loop
                // stops once both have been seen. Example: one coordinator and one group passes,
                // while two coordinators alone fail the non-coordinator check.
                case "COORDINATOR":
                    bool foundCoord = false;
                    bool foundNonCoord = false;

                    foreach (DataRow currentDataRow in participantClone.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        if (foundCoord && foundNonCoord)
                        {
                            break;
                        }

                        switch (currentDataRow["COORDINATOR"].ToString())
                        {
                            case "Y":
                                foundCoord = true;
                                break;

                            case "N":
                                foundNonCoord = true;
                                break;
                        }
                    }

                    if (!foundNonCoord)
                    {
                        if (throwError)
                        {
                            throw new Exception("A participant with role: " + participantType + " must have at least another (non coordinator) user, group or directory associated with it.");
                        }
                        return false;
                    }

                    if (!foundCoord)
                    {
                        if (throwError)
                        {
                            throw new Exception("A participant with role: " + participantType + " must have at least one coordinator associated with it.");
                        }
                        return false;

                    }

                    break;
            } // End switch statement

            // Any other type passes once it has at least one association.
            return true;
        }
        /// <summary>
        /// Saves like UpdateParticipant, then, when checkAdminLicense is set, counts active
        /// administrators inside the same transaction; when this method began the transaction, a
        /// count above nbAdministrators rolls it back and returns false.
        /// </summary>
        public bool UpdateParticipantWithAdminLicenseCheck(DataSet updatedData, bool checkAdminLicense,
            int nbAdministrators)
        {
            var keyedList = new KeyedList();

            // A transaction is begun here only when none is active on the shared DataAccess.
            bool noTransactionExists = !myDataAccess.IsActiveTransaction;
            if (noTransactionExists)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                keyedList = new KeyedList();
                string query = "SELECT ID_PARTICIPANT, NAME, DESCRIPTION, GLOBAL_SCOPE, ID_PROCESS, ID_PARTICIPANT_TYPE "
                    + "FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                // The adapters are keyed by table name, the same names as the DataSet tables being
                // saved.
                keyedList.Add("WFPARTICIPANT", myDataAccess.CreateAdapter(query, true));

                // Association rows are saved only when the DataSet carries that table.
                if (updatedData.Tables.Contains("WFPARTICIPANT_MAPTO"))
                {
                    query = "SELECT ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_DIRECTORY, ID_GROUP, ID_USER, COORDINATOR "
                        + "FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";

                    keyedList.Add("WFPARTICIPANT_MAPTO", myDataAccess.CreateAdapter(query, true));
                }

                myDataAccess.ExecuteUpdates(keyedList, updatedData);

                if (checkAdminLicense)
                {
                    // Check whether the update exceeds the allowed number of administrators.
                    if (CountActiveAdministrators() > nbAdministrators)
                    {
                        if (noTransactionExists)
                        {
                            myDataAccess.RollbackTransaction();
                            return false;
                        }
                    }
                }

                if (noTransactionExists)
                {
                    myDataAccess.CommitTransaction();
                }

                return true;
            }
            catch
            {
                if (noTransactionExists)
                {
                    myDataAccess.RollbackTransaction();
                }

                throw;
            }
            finally
            {
                // The adapters are disposed whatever the outcome.
                if (keyedList != null)
                {
                    foreach (DbDataAdapter da in keyedList.Values)
                    {
                        da.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Update the participant according to the value contains in the DataSet.
        /// </summary>
        /// <param name="updatedData">Dataset contains participant information (parameters).</param>
        public void UpdateParticipant(DataSet updatedData)
        {
            KeyedList adapters = null;
            // Only a transaction begun here is committed or rolled back here; inside a caller's
            // transaction, as in CreateOrUpdateGlobalParticipant, the caller decides.
            bool noTransactionExist = !myDataAccess.IsActiveTransaction;

            if (noTransactionExist)
            {
                myDataAccess.BeginTransaction();
            }

            try
            {
                adapters = new KeyedList();

                // Create all needed adapters with select, insert, update, delete commands
                string query = "SELECT ID_PARTICIPANT, NAME, DESCRIPTION, GLOBAL_SCOPE, ID_PROCESS, ID_PARTICIPANT_TYPE "
                    + "FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                // The adapters are keyed by table name, the same names as the DataSet tables being
                // saved.
                adapters.Add("WFPARTICIPANT", myDataAccess.CreateAdapter(query, true));

                // A DataSet without association rows saves only the participant row.
                if (updatedData.Tables.Contains("WFPARTICIPANT_MAPTO"))
                {
                    query = "SELECT ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_DIRECTORY, ID_GROUP, ID_USER, COORDINATOR "
                        + "FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";

                    adapters.Add("WFPARTICIPANT_MAPTO", myDataAccess.CreateAdapter(query, true));
                }

                myDataAccess.ExecuteUpdates(adapters, updatedData);

                if (noTransactionExist)
                {
                    myDataAccess.CommitTransaction();
                }
            }
            catch
            {
                if (noTransactionExist)
                {
                    myDataAccess.RollbackTransaction();
                }

                throw;
            }
            finally
            {
                // Each adapter is disposed even when the save fails.
                if (adapters != null)
                {
                    foreach (DbDataAdapter da in adapters.Values)
                    {
                        da.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Bit values summed into SUPERVISOR_ACCESSRIGHTS. Each right has its own bit, so the sums
        /// 0 to 7 encode every combination; for example, 3 means reassign and cancel.
        /// </summary>
        private enum SupervisorRights
        {
            ReassignAction = 1,
            CancelRequest = 2,
            ViewStatistic = 4
        }
    }
}
