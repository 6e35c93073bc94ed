/*
 * Updates, deletes, archives and disables directory user records, manages push notification
 * tokens, and searches users and groups, all through the shared InnerDataAccess.
 * UpdateUserWithBusinessLogic loads the user's DataSet with GetUser and checks the request against
 * the stored rows. It then rebuilds group associations and writes profile, time-zone and language
 * preference rows into that same DataSet. One UpdateUser call saves the result, inside a
 * transaction it opens only when none is already active. The search methods turn plain arguments
 * into FilterCriteriaCollection and KeyedList sort lists and pass them to overloads that assemble
 * parameterized SQL through BuildFilterCriteria(s) and BuildOrderByStatement. The paged GetUsers
 * overloads each fill in one default and forward, ending in FillUsers.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;

namespace Selnotec.Workflow.Directories
{
    /// <summary>
    /// The user management class contains functions that allow you to
    /// access and manage the user directories.
    /// </summary>
    public partial class DirectoriesManager
    {
        /// <summary>
        /// Updates a user using business logic.
        /// </summary>
        /// <remarks>
        /// This function also takes user group association into account.
        /// Use this function to update a user, rather than calling
        /// UpdateUser directly.
        /// </remarks>
        /// <param name="username">The username.</param>
        /// <param name="userUpdate">User fields to update.</param>
        /// <param name="ignoreMissingAssociations">Ignore missing groups when trying to associate a user to non existant groups.</param>
        public void UpdateUserWithBusinessLogic(string username, DirectoriesManager.User userUpdate, bool ignoreMissingAssociations, int applicationSecurityMinimumPasswordLength, string applicationSecurityPasswordManagementMode)
        {
            // Captured before any work so this method begins, commits and rolls back only a
            // transaction it opened itself; when a caller already has one active, commit or
            // rollback is left to that caller.
            bool initiatedTransaction = !this.InnerDataAccess.IsActiveTransaction;
            DataSet userDataSet = null;
            DataSet groupDataSet = null;
            bool changeDirectory = false;
            bool updateAssociations = false;

            // This check runs before the try block, so a null update throws before any read or
            // transaction happens.
            if (userUpdate == null)
            {
                throw new Exception("There is no field to update.");
            }

            // Property validation runs before the stored user is loaded, so a malformed request
            // fails without touching the database.
            userUpdate.ValidateAllProperties(this);

            try
            {
                // The rest of the method reads and edits the USERS, USERS_PROFILE, USERS_GROUPS,
                // USERS_PREFS_ID_TIMEZONE_PREF and USERS_PREFS_LANGUAGE_PREF tables of this set
                // and hands the whole set back to UpdateUser, so the edits and the load share one
                // object.
                userDataSet = this.GetUser(username, true);

                if (userDataSet.Tables["USERS"].Rows.Count == 0)
                {
                    throw new Exception(username + " does not exists.");
                }

                DataRow user = userDataSet.Tables["USERS"].Rows[0];
                // The profile row is read without a count check; an empty USERS_PROFILE table
                // throws here, and the catch block rethrows it.
                DataRow userProfile = userDataSet.Tables["USERS_PROFILE"].Rows[0];

                // The archive, read-only and last-name checks all run before BeginTransaction, so
                // these rejections leave no transaction to roll back.
                if (user["ARCHIVE"].ToString() == "Y")
                {
                    throw new Exception(username + " is archived and can not be updated.");
                }

                if (user["READONLY"].ToString() == "Y")
                {
                    throw new Exception(username + " is read-only and can not be updated.");
                }

                // Since we don't always send the whole user,
                // we have to check if the updated user is valid.
                if (userUpdate.LastName != null && userUpdate.LastName.Trim() == string.Empty)
                {
                    throw new Exception(username + "'s last name is required and cannot be empty.");
                }

                // The transaction starts here, before the username check and before the
                // association deletes, so every later failure is undone by the rollback in the
                // catch block.
                if (initiatedTransaction)
                {
                    this.InnerDataAccess.BeginTransaction();
                }

                // The id is always taken from the stored row. Association rows, preference rows,
                // the deletion-rule check and DeleteRelationShips therefore use the real key,
                // whatever Id the caller sent.
                userUpdate.Id = Convert.ToInt32(user["ID_USER"]);

                // UserExists is consulted only when the new name differs under a culture-aware,
                // case-insensitive comparison. Renaming "jdoe" to "JDoe" skips the lookup, so a
                // case-only change is not reported as a clash with the user itself.
                if (userUpdate.Username != null && !string.Equals(userUpdate.Username, username, StringComparison.CurrentCultureIgnoreCase) && this.UserExists(userUpdate.Username))
                {
                    throw new DuplicateNameException("Could not update " + username + " because the specified username " + userUpdate.Username + " is already in use.");
                }

                // With neither a directory id nor a name supplied, the stored directory is kept
                // and validated. Otherwise the id is compared with the stored one. Because
                // DirectoryId is nullable, a null id here makes the lifted != comparison true and
                // counts as a change.
                if (userUpdate.DirectoryId == null && userUpdate.DirectoryName == null)
                {
                    userUpdate.DirectoryId = Convert.ToInt32(user["ID_DIRECTORY"]);
                    userUpdate.ValidateDirectory(this);
                }
                else if (userUpdate.DirectoryId != Convert.ToInt32(user["ID_DIRECTORY"]))
                {
                    // A directory change later selects the one-argument DeleteRelationShips
                    // overload instead of the (id, false) one used for a group-only update.
                    changeDirectory = true;
                }

                // A password is demanded only when the skip flag is false, no new password is
                // given, and the stored PASSWORD is DBNull; a user who already has a stored
                // password can be updated without sending one.
                if ((bool)!userUpdate.DirectoryPasswordSkip && userUpdate.Password == null && user["PASSWORD"] == System.DBNull.Value)
                {
                    throw new Exception("The password is required.");
                }

                // Deletion rules are consulted only for a change from stored "Y" to inactive. A
                // null Active, or deactivating a user who is already inactive, skips the check.
                if (userUpdate.Active != null && userUpdate.Active == false && user["ACTIVE"].ToString() == "Y")
                {
                    WorkflowDirectoryDeletionRules rules = new WorkflowDirectoryDeletionRules(this);

                    if (!rules.IsUserDeletionAllowed((int)userUpdate.Id))
                    {
                        throw new Exception(username + " is required by a participant and can not be deactivated.");
                    }
                }

                // Validate and encrypt the user password
                if (userUpdate.Password != null)
                {
                    // The two application-security arguments are used only here. Because Password
                    // stays non-null afterwards, the CONN_ATTEMPTS reset further down also runs.
                    userUpdate.ValidateAndEncryptPassword(applicationSecurityMinimumPasswordLength, applicationSecurityPasswordManagementMode);
                }

                // A null Groups array leaves associations untouched. An empty array still sets
                // updateAssociations, but groupDataSet stays null, so existing associations are
                // deleted below and none are added, clearing all of the user's groups.
                if (userUpdate.Groups != null)
                {
                    updateAssociations = true;

                    if (userUpdate.Groups.Length > 0)
                    {
                        FilterCriteriaCollection filterGroup;

                        // The lookup mode is chosen from the first element only: ids if it has an
                        // Id, otherwise names. The whole array is then read in that mode, which is
                        // why mixed ids and names are refused.
                        if (userUpdate.Groups[0].Id != null)
                        {
                            int[] groupIds = new int[userUpdate.Groups.Length];

                            for (int i = 0; i < userUpdate.Groups.Length; i++)
                            {
                                int id = (int)userUpdate.Groups[i].Id;

                                // Zero and negative ids are rejected; only positive ids go into
                                // the IN list.
                                if (id > 0)
                                {
                                    groupIds[i] = id;
                                }
                                else
                                {
                                    throw new Exception("Some group associations have an invalid id. The user was not created.");
                                }
                            }

                            filterGroup = new FilterCriteriaCollection();
                            // The ID_DIRECTORY criterion limits matches to the user's target
                            // directory. A group id from another directory finds no row and then
                            // fails the count check below.
                            filterGroup.Add(new FilterCriteria("GROUP_IDS_IN", groupIds, ComparisonOperators.In));
                            filterGroup.Add(new FilterCriteria("ID_DIRECTORY", userUpdate.DirectoryId, ComparisonOperators.Equals));
                        }
                        else if (!string.IsNullOrEmpty(userUpdate.Groups[0].Name))
                        {
                            string[] groupNames = new string[userUpdate.Groups.Length];

                            for (int i = 0; i < userUpdate.Groups.Length; i++)
                            {
                                // Later elements are checked only against the empty string; the
                                // first element was already confirmed non-empty by the branch
                                // condition.
                                if (userUpdate.Groups[i].Name != string.Empty)
                                {
                                    groupNames[i] = userUpdate.Groups[i].Name;
                                }
                                else
                                {
                                    throw new Exception("Some group associations are missing a name. The user was not created.");
                                }
                            }

                            filterGroup = new FilterCriteriaCollection();
                            filterGroup.Add(new FilterCriteria("GROUP_NAMES_IN", groupNames, ComparisonOperators.In));
                            filterGroup.Add(new FilterCriteria("ID_DIRECTORY", userUpdate.DirectoryId, ComparisonOperators.Equals));
                        }
                        else
                        {
                            throw new Exception("Some group associations are missing an id or a name. The user was not created. All groups must have either an id or a name, the API does not support mixed ids and names.");
                        }

                        // Groups whose DATASOURCE_QUERY is set never match, so asking for one is
                        // counted as a missing association by the check below.
                        filterGroup.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNull));

                        // Only ID_GROUP is requested, because that column is the only one read
                        // when the association rows are built.
                        groupDataSet = this.GetGroups(0, 0, new string[] { "ID_GROUP" }, null, filterGroup);

                        // The row count is compared with the array length. With 3 groups requested
                        // and 2 found, the update throws unless ignoreMissingAssociations is true,
                        // in which case only the 2 found are linked. The same id listed twice
                        // returns one row for an IN query, so 1 != 2 also throws.
                        if (!ignoreMissingAssociations && userUpdate.Groups != null && groupDataSet.Tables["GROUPS"].Rows.Count != userUpdate.Groups.Length)
                        {
                            throw new Exception("Some group associations could not be added. The user was not created.");
                        }
                    }
                }

                // Existing relationships are removed before the new association rows are staged
                // and saved, so the saved set replaces the old links instead of adding to them.
                if (changeDirectory)
                {
                    DeleteRelationShips((int)userUpdate.Id);
                }
                else if (updateAssociations)
                {
                    DeleteRelationShips((int)userUpdate.Id, false);
                }

                if (updateAssociations && groupDataSet != null)
                {
                    // Add user group associations.
                    foreach (DataRow dataRow in groupDataSet.Tables["GROUPS"].Rows)
                    {
                        // New rows are added to the USERS_GROUPS table of the loaded set. They are
                        // written by the single UpdateUser call near the end, inside the same
                        // transaction.
                        DataRow associationRow = userDataSet.Tables["USERS_GROUPS"].NewRow();
                        associationRow["ID_USER"] = userUpdate.Id;
                        associationRow["ID_GROUP"] = Convert.ToInt32(dataRow["ID_GROUP"]);

                        userDataSet.Tables["USERS_GROUPS"].Rows.Add(associationRow);
                    }
                }

                // Supplied fields are copied onto the row only after every validation has passed.
                // DATE_UPDATE is set afterwards in UTC, so it is stamped whatever MapToDataRow
                // wrote.
                userUpdate.MapToDataRow(user);
                user["DATE_UPDATE"] = DateTime.UtcNow;

                // The password is valid, so we reset the number of wrong connection attempts.
                if (userUpdate.Password != null)
                {
                    user["CONN_ATTEMPTS"] = DBNull.Value;
                }

                // USERS_PROFILE
                if (userUpdate.ProfileId != null)
                {
                    // The profile is changed only when a ProfileId is supplied; otherwise the
                    // stored profile row keeps its value.
                    userProfile["ID_PROFILE"] = userUpdate.ProfileId;
                }

                // USERS_PREFS: ID_TIMEZONE_PREF
                if (userUpdate.TimeZoneId != null)
                {
                    // Both -1 and 0 are saved as VALUE 0. Any other id must pass GetTimeZone; 5,
                    // for example, is validated and stored as 5. Other negative ids also go
                    // through GetTimeZone but are still stored as 0 by the id > 0 tests below.
                    int id = (int)userUpdate.TimeZoneId;

                    // If the value is -1, default the time zone.
                    // If the value is 0, default the time zone.
                    // Any other value has to be a valid time zone.

                    if (id != -1 && id != 0)
                    {
                        // Ensure the time zone is valid.
                        if (TimeZoneInformation.GetTimeZone(id) == null)
                        {
                            throw new Exception("Time zone id is invalid: \"" + id + "\".");
                        }
                    }

                    DataRow timeZonePrefsRow;

                    // The existing preference row is updated when there is one; otherwise a new
                    // row named ID_TIMEZONE_PREF is added to the same table, so the user keeps a
                    // single row for this preference.
                    if (userDataSet.Tables["USERS_PREFS_ID_TIMEZONE_PREF"].Rows.Count > 0)
                    {
                        timeZonePrefsRow = userDataSet.Tables["USERS_PREFS_ID_TIMEZONE_PREF"].Rows[0];

                        // Update.
                        if (id > 0)
                        {
                            timeZonePrefsRow["VALUE"] = id;
                        }
                        else
                        {
                            timeZonePrefsRow["VALUE"] = 0;
                        }
                    }
                    else
                    {
                        timeZonePrefsRow = userDataSet.Tables["USERS_PREFS_ID_TIMEZONE_PREF"].NewRow();

                        // Insert.
                        timeZonePrefsRow["ID_USER"] = userUpdate.Id;
                        timeZonePrefsRow["NAME"] = "ID_TIMEZONE_PREF";

                        if (id > 0)
                        {
                            timeZonePrefsRow["VALUE"] = id;
                        }
                        else
                        {
                            timeZonePrefsRow["VALUE"] = 0;
                        }
                        

                        // Add.
                        userDataSet.Tables["USERS_PREFS_ID_TIMEZONE_PREF"].Rows.Add(timeZonePrefsRow);
                    }
                }

                if (userUpdate.Language != null)
                {
                    string languagePref = userUpdate.Language;
                    // The value is trimmed before both the check and the save. " en-US " is
                    // validated and stored as "en-US". "  " becomes empty, skips the culture check
                    // and clears VALUE to DBNull.
                    languagePref = languagePref.Trim();

                    if (languagePref != string.Empty)
                    {

                        if (!Selnotec.My.Globalization.CulturesHelper.IsCultureSupported(languagePref))
                        {
                            throw new Exception("Language is invalid: \"" + languagePref + "\".");
                        }
                    }

                    DataRow languagePrefsRow;

                    // As with the time zone, an existing LANGUAGE_PREF row is updated in place and
                    // a new one is inserted only when none was loaded.
                    if (userDataSet.Tables["USERS_PREFS_LANGUAGE_PREF"].Rows.Count > 0)
                    {
                        languagePrefsRow = userDataSet.Tables["USERS_PREFS_LANGUAGE_PREF"].Rows[0];

                        // Update.
                        if (!string.IsNullOrEmpty(languagePref))
                        {
                            languagePrefsRow["VALUE"] = languagePref;
                        }
                        else
                        {
                            languagePrefsRow["VALUE"] = DBNull.Value;
                        }
                    }
                    else
                    {
                        languagePrefsRow = userDataSet.Tables["USERS_PREFS_LANGUAGE_PREF"].NewRow();

                        // Insert.
                        languagePrefsRow["ID_USER"] = userUpdate.Id;
                        languagePrefsRow["NAME"] = "LANGUAGE_PREF";
                        if(!string.IsNullOrEmpty(languagePref)) {
                            languagePrefsRow["VALUE"] = languagePref;
                        }
                        else {
                            languagePrefsRow["VALUE"] = DBNull.Value;
                        }

                        // Add.
                        userDataSet.Tables["USERS_PREFS_LANGUAGE_PREF"].Rows.Add(languagePrefsRow);
                    }
                }

                // All staged changes to the user, profile, associations and preferences are saved
                // together from the one DataSet.
                this.UpdateUser(userDataSet);

                if (initiatedTransaction)
                {
                    this.InnerDataAccess.CommitTransaction();
                }
            }
            catch
            {
                // Rollback happens only when this call began the transaction. The bare throw then
                // rethrows the original exception with its stack intact.
                if (initiatedTransaction)
                {
                    this.InnerDataAccess.RollbackTransaction();
                }

                throw;
            }
            finally
            {
                // Both sets are disposed on success and on failure; groupDataSet is null when
                // Groups was null or empty.
                if (userDataSet != null)
                {
                    userDataSet.Dispose();
                }

                if (groupDataSet != null)
                {
                    groupDataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes a user with all business logic.
        /// </summary>
        /// <param name="username">The username.</param>
        public void DeleteUserWithBusinessLogic(string username)
        {
            // The user is loaded by name only to get its id; the deletion rules then decide from
            // that id.
            WorkflowDirectoryDeletionRules rules = new WorkflowDirectoryDeletionRules(this);

            using (DataSet dataSet = this.GetUser(username, false))
            {
                if (dataSet.Tables["USERS"].Rows.Count == 0)
                {
                    throw new Exception("User does not exist.");
                }

                int userId = Convert.ToInt32(dataSet.Tables["USERS"].Rows[0]["ID_USER"]);

                DirectoryDeletionLevels deleteAction = rules.GetUserDeleteAction(userId);

                // Only the Delete level removes the user. Any other level the rules return throws,
                // and nothing is changed.
                if (deleteAction == DirectoryDeletionLevels.Delete)
                {
                    this.DeleteUser(userId);
                }
                else
                {
                    throw new Exception("The user could not be deleted because one or more deletion rules are not met.");
                }
            }
        }

        public void RegisterPushNotificationToken(int userId, string pushNotificationToken)
        {
			// A null or empty token is rejected before any database call.
			if (string.IsNullOrEmpty(pushNotificationToken)) {
				throw new Exception("The push notification token value is invalid.");
			}

			// If the pair already exists, the method returns without deleting or inserting
			// anything, so repeated registration is a no-op.
			if(IsPushNotificationTokenAssignedToUser(userId, pushNotificationToken)) {
				return;
			}

			// Remove this push notification token from another user if it's there (assume the token was passed around to a different user).
			UnregisterPushNotificationToken(pushNotificationToken);

            // Register this new user and push notification token pair.
            RegisterPushNotification(userId, pushNotificationToken);
        }

		/// <summary>
		/// Validates whether the specified push notification token is already assigned to the specified user.
		/// </summary>
		/// <param name="userId">Id of the user to check.</param>
		/// <param name="pushNotificationToken">Push notification token to check.</param>
		/// <returns>True if user is registered, False otherwise.</returns>
		private bool IsPushNotificationTokenAssignedToUser(int userId, string pushNotificationToken) {
			Hashtable parameters = new Hashtable {
				{ "@PUSH_TOKEN", pushNotificationToken },
				{ "@ID_USER", userId }
			};

			// COUNT returns a single value. GetInt32FieldValue falls back to 0, so any non-zero
			// count means the pair exists.
			string sqlString = "SELECT COUNT(PUSH_TOKEN) FROM USERS_PUSH_TOKENS WHERE PUSH_TOKEN=@PUSH_TOKEN AND ID_USER=@ID_USER";
			return DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlString, parameters), 0) != 0;
		}

		/// <summary>
		/// Unregisters any user (might be multiple if bug occurred) from the specified push notification token.
		/// </summary>
		/// <param name="pushNotificationToken">Push notification token to unregister user from for.</param>
		public void UnregisterPushNotificationToken(string pushNotificationToken) {
			// Same guard as in RegisterPushNotificationToken, because this method is public and
			// can be called directly.
			if (string.IsNullOrEmpty(pushNotificationToken)) {
				throw new Exception("The push notification token value is invalid.");
			}

			Hashtable parameters = new Hashtable {
				{ "@PUSH_TOKEN", pushNotificationToken }
			};

			string sqlString = "DELETE FROM USERS_PUSH_TOKENS WHERE PUSH_TOKEN=@PUSH_TOKEN";
			// Every row holding this token is deleted, whichever user it belongs to.
			InnerDataAccess.ExecuteNonQuery(sqlString, parameters);
		}

		/// <summary>
		/// Register (assign) a new push notification token to a specified user.
		/// </summary>
		/// <param name="userId">Id of the user to register new push notification token for.</param>
		/// <param name="pushNotificationToken">Push notification token to add.</param>
		private void RegisterPushNotification(int userId, string pushNotificationToken) {
			Hashtable parameters = new Hashtable {
				{"@ID_USER", userId },
				{"@PUSH_TOKEN", pushNotificationToken }
			};

			// A plain insert with no existence check; RegisterPushNotificationToken runs the check
			// and the unregister step first.
			InnerDataAccess.ExecuteNonQuery("INSERT INTO USERS_PUSH_TOKENS (ID_USER, PUSH_TOKEN) VALUES (@ID_USER, @PUSH_TOKEN)", parameters);
		}

        /// <summary>
        /// This method archives a specific account.
        /// When a user account is archived, it is disabled and it cannot be activated again unless unarchived.
        /// </summary>
        /// <param name="userId">The user for whom the account must be archived.</param>
        private void ArchiveUser(int userId)
        {
            // The suffix grows across loop passes but is always appended to the same base name.
            int suffix = 0;

            DataSet dataSet = this.GetUser(userId);

            if (dataSet.Tables["USERS"].Rows.Count > 0)
            {

                // Archiving both deactivates the user and sets the archive flag and UTC timestamp
                // on the same row.
                dataSet.Tables["USERS"].Rows[0]["ACTIVE"] = "N";
                dataSet.Tables["USERS"].Rows[0]["ARCHIVE"] = "Y";
                dataSet.Tables["USERS"].Rows[0]["DATE_ARCHIVE"] = DateTime.UtcNow;

                // A name that already starts with "ARCHIVED_" is left as it is, so archiving twice
                // does not stack prefixes.
                if (!(DataAccess.GetStringFieldValue(dataSet.Tables["USERS"].Rows[0]["USERNAME"]).StartsWith("ARCHIVED_")))
                {
                    // Autonum with underscore in the name of the archived user account.
                    string newUsername = "ARCHIVED_" + DataAccess.GetStringFieldValue(dataSet.Tables["USERS"].Rows[0]["USERNAME"]);
                    string uniqueUsername = newUsername;

                    // The loop probes until a name is free. For "jdoe" it tries "ARCHIVED_jdoe",
                    // then "ARCHIVED_jdoe_1", then "ARCHIVED_jdoe_2", and so on, each built from
                    // the base name plus the new suffix.
                    while (this.UserExists(uniqueUsername))
                    {
                        suffix++;
                        uniqueUsername = newUsername + "_" + suffix.ToString();
                    }

                    dataSet.Tables["USERS"].Rows[0]["USERNAME"] = uniqueUsername;
                }
            }

            // UpdateUser runs whether or not a row was found; with no row there are no staged
            // changes from this method.
            this.UpdateUser(dataSet);
            dataSet.Dispose();
        }

        /// <summary>
        /// Disables the user account de-activating the user account.
        /// </summary>
        /// This method disables the account of a specific user.
        /// <param name="userId">The user for whom the account must be disabled. </param>
        public void DisableUser(int userId)
        {
            DataSet dataSet = this.GetUser(userId);

            if (dataSet.Tables["USERS"].Rows.Count > 0)
            {
                // Only ACTIVE is changed; unlike UpdateUserWithBusinessLogic, no deletion rules
                // are consulted before deactivation.
                dataSet.Tables["USERS"].Rows[0]["ACTIVE"] = "N";
            }

            this.UpdateUser(dataSet);

            dataSet.Dispose();
        }

        /// <summary>
        /// Gets the users belonging to a specific group.
        /// </summary>
        /// <param name="groupId">The id of the group whose users must be returned.</param>
        /// <returns>Returns a <see cref="DataSet" /> containing the <see cref="Selnotec.Workflow.Directories.DirectoriesManager.User" /> objects associated to the group.</returns>
        public DataSet GetUsers(int groupId)
        {
            // Create the parameters.
            Hashtable parameters = new Hashtable();
            parameters.Add("@ID_GROUP", groupId);

            // USERS and USERS_GROUPS are joined in the WHERE clause. Results are ordered by last
            // name, then first name.
            string sqlString = "SELECT USERS.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME "
                             + "FROM USERS,USERS_GROUPS WHERE USERS.ID_USER = USERS_GROUPS.ID_USER "
                             + "AND ID_GROUP = @ID_GROUP ORDER BY LASTNAME,FIRSTNAME";
            return this.InnerDataAccess.ExecuteQuery(sqlString, parameters, "USERS");
        }

        /// <summary>
        /// Gets the users contained in a specific list of user ids.
        /// </summary>
        /// <param name="usersId">The list of user ids, values must be comma-delimited.</param>
        /// <returns>Returns a <see cref="DataSet" /> containing the resulting <see cref="Selnotec.Workflow.Directories.DirectoriesManager.User" /> objects.</returns>
        public DataSet GetUsers(string usersId)
        {
            // Create the parameters
            Hashtable parameters = new Hashtable();
            // Each comma-separated piece becomes its own parameter. "4,7,9" yields
            // "@ID_USER0,@ID_USER1,@ID_USER2" bound to the strings "4", "7" and "9". An empty
            // string yields a single parameter holding "", and a null argument throws at Split.
            string[] listIds = usersId.Split(new char[] { ',' });
            string indidualParam = "";
            for (int i = 0; i < listIds.Length; i++)
            {
                parameters.Add("@ID_USER" + i, listIds[i]);

                if (i != 0)
                {
                    indidualParam += ",";
                }
                indidualParam += "@ID_USER" + i;
            }

            string sqlString = "SELECT ID_USER,LASTNAME,FIRSTNAME FROM USERS WHERE ID_USER IN (" + indidualParam + ") ORDER BY LASTNAME,FIRSTNAME";
            return this.InnerDataAccess.ExecuteQuery(sqlString, parameters, "USERS");
        }

        /// <summary>
        /// Gets the users based on directory id and lastname.
        /// </summary>
        /// <param name="directoryId">The directory id.</param>
        /// <param name="lastName">Last Name.</param>
        /// <returns>Returns a <see cref="DataSet" /> containing the resulting <see cref="Selnotec.Workflow.Directories.DirectoriesManager.User" /> objects.</returns>
        public DataSet GetUsers(int directoryId, string lastName)
        {
            // Create the parameters
            Hashtable parameters = new Hashtable();
            parameters.Add("@ID_DIRECTORY", directoryId);
            // The "%" makes this a prefix match: "Sm" becomes "Sm%". A null lastName concatenates
            // to just "%", which matches every non-null last name.
            parameters.Add("@FILTER_USER", lastName + "%");

            string sqlString = "SELECT ID_USER, LASTNAME, FIRSTNAME " +
                    "FROM USERS " +
                    "WHERE ID_DIRECTORY = @ID_DIRECTORY " +
                    "AND (LASTNAME) LIKE @FILTER_USER " +
                    "ORDER BY LASTNAME, FIRSTNAME, USERNAME";
            return this.InnerDataAccess.ExecuteQuery(sqlString, parameters, "USERS");
        }

        /// <summary>
        /// Gets an empty user.
        /// An empty user can be used as a template when adding
        /// a user into the directory.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyUser()
        {
            return this.GetEmptyUser(null);
        }

        public DataSet GetEmptyUser(string[] selectedColumns)
        {
            // The id -1 is passed together with the requested columns; the returned set serves as
            // the template described in the summary above.
            return GetUser(-1, selectedColumns, true);
        }

        public DataSet GetUsersSearch(string filterValue, int directoryId, string activeFilter, string archiveFilter)
        {
            FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
            FilterCriteria filterLastName = new FilterCriteria("LASTNAME", filterValue, ComparisonOperators.Like);
            // Only the SQL column is upper-cased; filterValue is passed as given. The same holds
            // for the first-name and username criteria below.
            filterLastName.SqlField = "UPPER(LASTNAME)";

            filterCriteriaCollection.Add(filterLastName);


            FilterCriteria filterFirstName = new FilterCriteria("FIRSTNAME", filterValue, ComparisonOperators.Like);
            filterFirstName.SqlField = "UPPER(FIRSTNAME)";

            filterCriteriaCollection.Add(filterFirstName);

            FilterCriteria filterUserName = new FilterCriteria("USERNAME", filterValue, ComparisonOperators.Like);
            filterUserName.SqlField = "UPPER(USERNAME)";

            filterCriteriaCollection.Add(filterUserName);

            // Directory, active and archive filters are added only when given. Zero or a negative
            // directoryId searches all directories, and null or empty flag filters are dropped.
            if (directoryId > 0)
            {
                filterCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equals));
            }

            if (!string.IsNullOrEmpty(activeFilter))
            {
                filterCriteriaCollection.Add(new FilterCriteria("ACTIVE", activeFilter, ComparisonOperators.Equals));
            }

            if (!string.IsNullOrEmpty(archiveFilter))
            {
                filterCriteriaCollection.Add(new FilterCriteria("ARCHIVE", archiveFilter, ComparisonOperators.Equals));
            }

            KeyedList sortColumns = new KeyedList();
            sortColumns.Add("LASTNAME", "ASC");
            sortColumns.Add("FIRSTNAME", "ASC");
            sortColumns.Add("USERNAME", "ASC");

            // All three name criteria are present, so the overload below joins them with OR rather
            // than AND.
            return GetUsersSearch(filterCriteriaCollection, sortColumns);
        }

        public DataSet GetUsersSearch(FilterCriteriaCollection filterCriteriaCollection, KeyedList sortColumns)
        {
            Hashtable parameters = new Hashtable();
            string sqlString = "SELECT ID_USER, LASTNAME, FIRSTNAME, USERNAME FROM USERS";

            // The OR grouping applies only when all three keys are present. With just one or two
            // of them, every criterion is ANDed through BuildFilterCriterias.
            if (filterCriteriaCollection.Contains("FIRSTNAME") && filterCriteriaCollection.Contains("LASTNAME") && filterCriteriaCollection.Contains("USERNAME"))
            {
                // The three criteria are copied as Like criteria with their SqlField kept, so the
                // grouped clause uses the UPPER(...) expressions the caller set.
                FilterCriteriaCollection tempFilterCriteriaCollection = new FilterCriteriaCollection();

                FilterCriteria filterCriteria = filterCriteriaCollection["LASTNAME"];
                FilterCriteria tempFilterCriteria = new FilterCriteria(filterCriteria.Name, filterCriteria.Value, ComparisonOperators.Like);
                tempFilterCriteria.SqlField = filterCriteria.SqlField;
                tempFilterCriteriaCollection.Add(tempFilterCriteria);

                filterCriteria = filterCriteriaCollection["FIRSTNAME"];
                tempFilterCriteria = new FilterCriteria(filterCriteria.Name, filterCriteria.Value, ComparisonOperators.Like);
                tempFilterCriteria.SqlField = filterCriteria.SqlField;
                tempFilterCriteriaCollection.Add(tempFilterCriteria);

                filterCriteria = filterCriteriaCollection["USERNAME"];
                tempFilterCriteria = new FilterCriteria(filterCriteria.Name, filterCriteria.Value, ComparisonOperators.Like);
                tempFilterCriteria.SqlField = filterCriteria.SqlField;
                tempFilterCriteriaCollection.Add(tempFilterCriteria);

                // These keys are removed from the caller's own collection so BuildFilterCriterias
                // does not emit them a second time; a caller reusing the collection will find them
                // gone.
                filterCriteriaCollection.Remove("LASTNAME");
                filterCriteriaCollection.Remove("FIRSTNAME");
                filterCriteriaCollection.Remove("USERNAME");

                // The three conditions are wrapped in parentheses so the OR between them does not
                // bind with the AND of the remaining criteria.
                sqlString = sqlString + " WHERE (";
                sqlString = sqlString + InnerDataAccess.BuildFilterCriteria(parameters, tempFilterCriteriaCollection["LASTNAME"]);
                sqlString = sqlString + InnerDataAccess.BuildFilterCriteria(parameters, tempFilterCriteriaCollection["FIRSTNAME"], "OR");
                sqlString = sqlString + InnerDataAccess.BuildFilterCriteria(parameters, tempFilterCriteriaCollection["USERNAME"], "OR");
                sqlString = sqlString + ")";

                // " AND" is appended only when other criteria remain; with just the three name
                // filters the statement ends after the closing parenthesis.
                if (filterCriteriaCollection.Count > 0)
                {
                    sqlString = sqlString + " AND";
                }
            }
            else
            {
                // WHERE is added only when there is something to filter, so an empty collection
                // selects every user.
                if (filterCriteriaCollection.Count > 0)
                {
                    sqlString = sqlString + " WHERE ";
                }
            }

            sqlString = sqlString + InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection);

            // A null sort list leaves the result unordered.
            if (sortColumns != null)
            {
                sqlString = sqlString + InnerDataAccess.BuildOrderByStatement(sortColumns);
            }

            return InnerDataAccess.ExecuteQuery(sqlString, parameters, "USERS");
        }

        public DataSet GetGroupsSearch(string filterValue, int directoryId)
        {
            FilterCriteria filterGroupName = new FilterCriteria("GROUPNAME", filterValue, ComparisonOperators.Like);
            filterGroupName.SqlField = "UPPER(GROUPNAME)";

            FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();

            filterCriteriaCollection.Add(filterGroupName);

            // As in the user search, a directory filter is added only for positive ids.
            if (directoryId > 0)
            {
                filterCriteriaCollection.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.Equals));
            }

            KeyedList sortColumns = new KeyedList();
            sortColumns.Add("GROUPNAME", "ASC");

            DataSet search= this.GetGroupsSearch(filterCriteriaCollection, sortColumns);

            return search;
        }

        public DataSet GetGroupsSearch(FilterCriteriaCollection filterCriteriaCollection, KeyedList sortColumns)
        {
            Hashtable parameters = new Hashtable();
            // The base query already has a WHERE clause for the join, so the criteria below are
            // appended with an AND connector.
            string sqlString = "SELECT GROUPNAME, GROUPS.ID_GROUP  FROM GROUPS, DIRECTORY WHERE DIRECTORY.ID_DIRECTORY = GROUPS.ID_DIRECTORY";
            if (filterCriteriaCollection.Count > 0)
            {
                // ID_DIRECTORY exists in both GROUPS and DIRECTORY, so the unqualified name would
                // be ambiguous in this query.
                if (filterCriteriaCollection.Contains("ID_DIRECTORY"))
                {
                    filterCriteriaCollection["ID_DIRECTORY"].SqlField = "GROUPS.ID_DIRECTORY"; // HACK: since we do a join in the query
                }
                sqlString = sqlString + InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "AND");
            }

            if (sortColumns != null)
            {
                sqlString = sqlString + InnerDataAccess.BuildOrderByStatement(sortColumns);
            }

            return InnerDataAccess.ExecuteQuery(sqlString, parameters, "GROUPS");
        }

        /// <summary>
        /// Gets a list of all existing users (paged).
        /// </summary>
        /// <param name="pageNumber">The index of the page to return.</param>
        /// <param name="pageSize">The required page size.</param>
        /// <returns>
        /// Returns a <see cref="DataSet"/> containing the resulting
        /// <see cref="User"/> objects.
        /// </returns>
        /// <remarks>For now, the list returned by this method only contains
        /// basic information (that is, Username, LastName, FirstName)
        /// in order to make this function faster.</remarks>
        public DataSet GetUsers(int pageNumber, int pageSize)
        {
            // Each paged overload supplies one default and forwards: null sort and filter here,
            // null columns next, then the "ALL" license type.
            return GetUsers(pageNumber, pageSize, null, null);
        }

        public DataSet GetUsers(int pageNumber, int pageSize, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            return this.GetUsers(pageNumber, pageSize, null, sortColumns, filterCriteriaCollection);
        }

        public DataSet GetUsers(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            return GetUsers(pageNumber, pageSize, selectedColumns, sortColumns, filterCriteriaCollection, "ALL");
        }

        public DataSet GetUsers(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection, string filterLicenseType)
        {
            // A new DataSet is created for every call, and FillUsers fills its USERS table;
            // disposing it is up to the caller.
            DataSet dataSet = new DataSet();

            this.FillUsers(dataSet, "USERS", pageNumber, pageSize, selectedColumns, sortColumns, filterCriteriaCollection, filterLicenseType);

            return dataSet;
        }

        public void FillUsersGroupsRelationships(DataSet dataSet, string tableIdentifier, Hashtable selectedColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            Hashtable parameters = new Hashtable();
            Hashtable newSelectedColumns = new Hashtable();

            // Joins are decided from the filter keys. USERS_DIRECTORY brings in USERS, and
            // GROUPS_DIRECTORY brings in GROUPS.
            bool relateUsersTable = filterCriteriaCollection.Contains("USERS_DIRECTORY");
            bool relateGroupsTable = filterCriteriaCollection.Contains("GROUPS_DIRECTORY");

            if (selectedColumns == null)
            {
                // A null column map selects every USERS_GROUPS column.
                newSelectedColumns.Add("USERS_GROUPS.*", null);
            }
            else
            {
                foreach (string key in selectedColumns.Keys)
                {
                    switch (key)
                    {
                        case "*":
                            newSelectedColumns.Add("USERS_GROUPS.*", selectedColumns[key]);
                            break;
                        case "ID_USER":
                            newSelectedColumns.Add("USERS_GROUPS.ID_USER", selectedColumns[key]);
                            break;
                        case "ID_GROUP":
                            newSelectedColumns.Add("USERS_GROUPS.ID_GROUP", selectedColumns[key]);
                            break;
                        // ID_DIRECTORY lives on GROUPS, not USERS_GROUPS, so selecting it forces
                        // the GROUPS join even with no GROUPS_DIRECTORY filter.
                        case "ID_DIRECTORY":
                            newSelectedColumns.Add("GROUPS.ID_DIRECTORY", selectedColumns[key]);
                            relateGroupsTable = true;
                            break;
                        default:
                            // Any other key is passed to the select builder unchanged, so callers
                            // may give already-qualified column names.
                            newSelectedColumns.Add(key, selectedColumns[key]);
                            break;
                    }
                }
            }

            string selectClause = InnerDataAccess.BuildSelectStatement(newSelectedColumns);

            string sqlString = "SELECT " + selectClause + " FROM USERS_GROUPS";

            // Tables are comma-joined, and the join condition is added as a SqlJoin criterion to
            // the caller's collection, which keeps it after the call. With selected column
            // ID_DIRECTORY and a USERS_DIRECTORY filter, the query reads FROM
            // USERS_GROUPS,USERS,GROUPS with both join criteria.
            if (relateUsersTable)
            {
                sqlString = sqlString + ",USERS";

                filterCriteriaCollection.Add(new FilterCriteria("RELATES_USERS_GROUPS_TO_USERS", "USERS_GROUPS.ID_USER", "USERS.ID_USER", ComparisonOperators.SqlJoin));
            }

            if (relateGroupsTable)
            {
                sqlString = sqlString + ",GROUPS";

                filterCriteriaCollection.Add(new FilterCriteria("RELATES_USERS_GROUPS_TO_GROUPS", "USERS_GROUPS.ID_GROUP", "GROUPS.ID_GROUP", ComparisonOperators.SqlJoin));
            }


            // These alias keys are mapped to qualified columns so they resolve against the joined
            // tables.
            if (filterCriteriaCollection.Contains("USERS_DIRECTORY"))
            {
                filterCriteriaCollection["USERS_DIRECTORY"].SqlField = "USERS.ID_DIRECTORY";
            }

            if (filterCriteriaCollection.Contains("GROUPS_DIRECTORY"))
            {
                filterCriteriaCollection["GROUPS_DIRECTORY"].SqlField = "GROUPS.ID_DIRECTORY";
            }
            if (filterCriteriaCollection.Contains("GROUPS_SYNCHRO"))
            {
                filterCriteriaCollection["GROUPS_SYNCHRO"].SqlField = "GROUPS.SYNCHRO";
            }
            if (filterCriteriaCollection.Contains("USERS_SYNCHRO"))
            {
                filterCriteriaCollection["USERS_SYNCHRO"].SqlField = "USERS.SYNCHRO";
            }

            // "WHERE" is passed as the connector for the filter criteria appended to the query.
            sqlString = sqlString + InnerDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");


            // The rows go into the caller's DataSet under tableIdentifier, so one set can gather
            // several result tables.
            InnerDataAccess.FillTableFromQuery(sqlString, parameters, dataSet, tableIdentifier);
        }

        public void FillUsers(DataSet dataSet, string tableIdentifier, int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            // This overload applies the same "ALL" license-type default as the paged GetUsers
            // chain.
            FillUsers(dataSet, tableIdentifier, pageNumber, pageSize, selectedColumns, sortColumns, filterCriteriaCollection, "ALL");
        }
    }
}
