namespace Selnotec.Workflow.Processes.Design
{
    using Selnotec.My.Collections;
    using Selnotec.My.Convertion;
    using Selnotec.My.Data;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// ProcessDefinitionsManager.
    /// </summary>
    public class ProcessDefinitionsManager
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////
        // Constants
        private const string TemplateFormsRelativePath = @"\Templates\Forms";


        /////////////////////////////////////////////////////////////////////////////////////////////////////
        // Private fields

        private readonly DataAccess myDataAccess;
        /// <summary>
        /// Maps the lead-time unit names accepted in the "leadTimeUnit" input field to the short
        /// codes stored in WFPROCESS.ID_DURATION_UNIT. CreateOrUpdateProcess translates through it
        /// with TryGetValue, and GetLimitTimeUnitValue does the reverse lookup. The dictionary uses
        /// the default case-sensitive comparer, so "DAYS" becomes "d" while "days" is rejected as
        /// an invalid unit.
        /// </summary>
        private readonly Dictionary<string, string> timeUnits = new Dictionary<string, string>
                                                                    {
                                                                        { "DAYS", "d" },
                                                                        { "HOURS", "h" },
                                                                        { "MONTHS", "m" },
                                                                        { "MINUTES", "n" },
                                                                        { "SECONDS", "s" },
                                                                        { "YEARS", "yyyy" }
                                                                    };


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDefinitionsManager"/> class.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="connectionString">The connection string.</param>
        public ProcessDefinitionsManager (string providerName, string connectionString)
        {
            // Builds a private DataAccess from the provider name and connection string. The helper
            // managers created later in this class (folders, favorites, XPDL import, process data)
            // are given the same two strings rather than this instance.
            myDataAccess = new DataAccess (providerName, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessDefinitionsManager"/> class.
        /// </summary>
        /// <param name="parentDataAccess">The parent data access.</param>
        public ProcessDefinitionsManager (DataAccess parentDataAccess)
        {
            // Shares the caller's DataAccess, so a transaction already open on it is seen through
            // IsActiveTransaction and every write method here then leaves commit and rollback to
            // that caller.
            myDataAccess = parentDataAccess;
        }
        #endregion


        /// <summary>
        /// Updates the categories.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="categoryIds">The category ids.</param>
        #region UpdateCategory ( private )
        private void UpdateCategory (int processId, object categoryIds)
        {
            // Replaces the category links of a process with the ones named in categoryIds. It
            // loads the current links, marks each one deleted, adds one new row for each name that
            // resolves to a category, and hands the whole DataSet to the public overload in one
            // save.
            DataSet dsProcessCategory = GetProcessCategories (processId);

            // Delete only marks the rows in memory; nothing reaches the database until the DataSet
            // is passed to UpdateCategory(DataSet). A category that is both old and requested is
            // therefore marked deleted and added again in the same DataSet.
            foreach (DataRow dataRow in dsProcessCategory.Tables["WFPROCESS_CATEGORY"].Rows)
            {
                //
                // Mark each row with a deleted flag
                //
                dataRow.Delete ();
            }

            // New added categories
            string[] selectedCategories = Array.ConvertAll ((object[])categoryIds, p => (p ?? string.Empty).ToString ());
            // The array built just above comes from casting categoryIds to object[], so any other
            // argument type throws InvalidCastException. Each element is turned into text and null
            // elements become empty strings, which shows that the argument carries category names,
            // not IDs.
            foreach (string categoryName in selectedCategories)
            {
                // Each name is resolved with an exact-match query on WFCATEGORY.NAME; only a
                // positive result is linked, so names that match no category are skipped without
                // an error.
                int categoryId = GetCategoryIdentifierFromName (categoryName);
                if (categoryId > 0)
                {
                    // NewRow takes its columns from the joined query of GetProcessCategories; only
                    // ID_PROCESS and ID_CATEGORY are filled, which are the two columns the
                    // WFPROCESS_CATEGORY adapter of the public overload selects.
                    DataRow dataRow = dsProcessCategory.Tables["WFPROCESS_CATEGORY"].NewRow ();
                    dataRow["ID_PROCESS"] = processId;
                    dataRow["ID_CATEGORY"] = categoryId;
                    dsProcessCategory.Tables["WFPROCESS_CATEGORY"].Rows.Add (dataRow);
                }
            }

            // The public overload picks its WFPROCESS_CATEGORY adapter because
            // GetProcessCategories named the table that way, so the marked and added rows are
            // saved together.
            UpdateCategory (dsProcessCategory);
        }
        #endregion


        /// <summary>
        /// Updates the category.
        /// </summary>
        /// <param name="updatedData">The updated data.</param>
        #region UpdateCategory ( public )
        public void UpdateCategory (DataSet updatedData)
        {
            // Saves edited rows of the WFCATEGORY and WFPROCESS_CATEGORY tables of updatedData. An
            // adapter is created only for each of those table names present, and stored in the
            // keyed list under the table name it serves.
            KeyedList keyedList = null;
            // True only when no transaction is open on the shared DataAccess. This flag alone
            // decides whether this method begins, commits and rolls back, so calls made from
            // CreateOrUpdateProcess or after an outer BeginTransaction stay inside the caller's
            // transaction.
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                string cmdText;
                // A DataSet may carry either table or both; tables with any other name get no
                // adapter here.
                if (updatedData.Tables.Contains ("WFCATEGORY"))
                {
                    // The category adapter is keyed on ID_CATEGORY, so each changed row is matched
                    // to the database row with the same category ID.
                    cmdText = "SELECT ID_CATEGORY, NAME, DESCRIPTION FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";
                    keyedList.Add ("WFCATEGORY", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("WFPROCESS_CATEGORY"))
                {
                    // Process links have a composite key, so the adapter matches rows on both
                    // ID_CATEGORY and ID_PROCESS.
                    cmdText = "SELECT ID_PROCESS, ID_CATEGORY FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY AND ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFPROCESS_CATEGORY", myDataAccess.CreateAdapter (cmdText, true));
                }

                // Both adapters are applied in a single ExecuteUpdates call under the same
                // transaction, so when this method owns the transaction a failure on either table
                // undoes both.
                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                // Only a transaction this method began is rolled back; when the caller owns it,
                // the exception is rethrown and the caller decides.
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                // Adapters are disposed whether the save succeeded or failed; the null check
                // covers a failure before the list was created.
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region CreateOrUpdateDelegation ( public )
        /// <summary>
        /// Creates or updates the delegations.
        /// </summary>
        /// <param name="delegations">The delegations.</param>
        public void CreateOrUpdateDelegation (DataSet delegations)
        {
            // Saves added, changed or deleted rows of the WFDELEGATE table in delegations, using
            // the same transaction rule as the other write methods.
            DbDataAdapter dbDataAdapter = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                // The adapter is keyed on ID_DELEGATE; the table name passed to ExecuteUpdates
                // must be "WFDELEGATE", which is the name GetDelegation gives its table.
                string cmdText = "SELECT ID_DELEGATE, ID_PROCESS, ID_PARTICIPANT, ID_USER, ID_USER_DELEGATE, DATE_BEGIN, DATE_END FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE";
                dbDataAdapter = myDataAccess.CreateAdapter (cmdText, true);
                myDataAccess.ExecuteUpdates (dbDataAdapter, delegations, "WFDELEGATE");

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                // The adapter is released in every case; it is null only when CreateAdapter itself
                // failed.
                if (dbDataAdapter != null)
                {
                    dbDataAdapter.Dispose ();
                }
            }
        }
        #endregion


        #region DeleteProcessDelegations ( public )
        /// <summary>
        /// Deletes process delegations.
        /// </summary>
        /// <param name="processId">The process id.</param>
        public void DeleteProcessDelegations (int processId)
        {
            // Removes every delegation of the process in one statement. CreateOrUpdateProcess
            // calls it when a process moves from ACTIVE or ARCHIVE back to TEST or DEV.
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                // Because a plain statement is executed and no adapter is created, there is
                // nothing to dispose and the method has no finally block.
                var query = "DELETE FROM WFDELEGATE WHERE ID_PROCESS=@ID_PROCESS";
                var parameter = new Hashtable
                                    {
                                        { "@ID_PROCESS", processId }
                                    };
                myDataAccess.ExecuteNonQuery (query, parameter);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
        }
        #endregion


        #region DuplicateProcessDelegations ( public )
        /// <summary>
        /// Duplicates the process delegations.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="processName">The process name.</param>
        public void DuplicateProcessDelegations (int processId, string processName)
        {
            // Copies delegations onto processId from another version of the same process name.
            // GetDelegations excludes processId itself and takes the highest ID_PROCESS among the
            // ARCHIVE versions with that name: with archived versions 10 and 12 and a new process
            // 15, the delegations of 12 are read.
            var dsDel = GetDelegations (processId, processName, "ARCHIVE");
            foreach (DataRow dataRow in dsDel.Tables[0].Rows)
            {
                // ID_USER is the delegating user whose membership is checked below; -1 is the
                // value given for a row without one.
                var userId = DataAccess.GetInt32FieldValue (dataRow, "ID_USER", -1);
                // Participants are matched by name, because the target version has its own
                // participant IDs; GetProcessParticipantIdentifier only looks at participants
                // linked to processId.
                var participantId = GetProcessParticipantIdentifier (processId, DataAccess.GetStringFieldValue (dataRow, "PARTICIPANT_NAME"));

                // A delegation is carried over only when the name resolved to a participant of the
                // new version and the delegating user still belongs to it, directly, through a
                // group or through a directory.
                if ((participantId != 0) && IsUserParticipantMember (userId, participantId))
                {
                    // GetDelegation(-1) serves as an empty WFDELEGATE table with the right schema;
                    // a new one is made for each source row, so each copy is saved on its own.
                    DataSet dsDel2 = GetDelegation (-1);
                    DataRow dataRow2 = dsDel2.Tables["WFDELEGATE"].NewRow ();

                    // The new ID is MAX(ID_DELEGATE)+1 read from the database. Two rows in this
                    // loop get different IDs only because each copy is saved by the call below
                    // before the next ID is read.
                    dataRow2["ID_DELEGATE"] = GetNewDelegationIdentifier ();
                    dataRow2["ID_USER"] = userId;
                    // The delegate and the begin and end dates are copied as they are, so a
                    // delegation keeps its period across versions.
                    dataRow2["ID_USER_DELEGATE"] = dataRow["ID_USER_DELEGATE"];
                    dataRow2["ID_PROCESS"] = processId;
                    dataRow2["ID_PARTICIPANT"] = participantId;
                    dataRow2["DATE_BEGIN"] = dataRow["DATE_BEGIN"];
                    dataRow2["DATE_END"] = dataRow["DATE_END"];
                    dsDel2.Tables["WFDELEGATE"].Rows.Add (dataRow2);

                    // Each copy is written at once, inside the caller's transaction if one is
                    // open, otherwise in its own transaction.
                    CreateOrUpdateDelegation (dsDel2);
                }
            }

            // The source DataSet is disposed only after the loop has finished; an exception inside
            // the loop leaves that to the garbage collector.
            dsDel.Dispose ();
        }
        #endregion


        #region UpdateParticipant ( public )
        /// <summary>
        /// Updates the participant.
        /// </summary>
        /// <param name="updatedData">The updated data.</param>
        public void UpdateParticipant (DataSet updatedData)
        {
            // Saves a participant and, when present, its mapping rows and its process link with
            // permissions, in one transaction owned by this method unless the caller already
            // opened one.
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                // WFPARTICIPANT gets an adapter unconditionally, while the mapping and
                // process-link tables get one only when the DataSet contains them.
                string cmdText = "SELECT ID_PARTICIPANT, NAME, DESCRIPTION, GLOBAL_SCOPE, ID_PROCESS, ID_PARTICIPANT_TYPE FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                keyedList.Add ("WFPARTICIPANT", myDataAccess.CreateAdapter (cmdText, true));
                if (updatedData.Tables.Contains ("WFPARTICIPANT_MAPTO"))
                {
                    // Mapping rows are selected by participant only, although the table also
                    // numbers rows with NUM_MAPTO; GetMaptoNumber gives that next number.
                    cmdText = "SELECT ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_DIRECTORY, ID_GROUP, ID_USER, COORDINATOR FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";
                    keyedList.Add ("WFPARTICIPANT_MAPTO", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("WFPROCESS_PARTICIPANT"))
                {
                    // The process link carries the participant's rights in that process (role,
                    // graphics, all requests, reassign, cancel, statistics, supervisor rights,
                    // data source query, display order, comment permissions) and is keyed on
                    // participant and process.
                    cmdText = "SELECT ID_PROCESS, ID_PARTICIPANT, ID_PARTICIPANT_ROLE, VIEW_GRAPHICS, ACCESS_ALL_REQUESTS, REASSIGN_ACTION, CANCEL_REQUEST, VIEW_STATISTICS, SUPERVISOR_ACCESSRIGHTS, DATASOURCE_QUERY, DISP_ORDER, COMMENTS_PERMISSIONS FROM WFPROCESS_PARTICIPANT WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=@ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFPROCESS_PARTICIPANT", myDataAccess.CreateAdapter (cmdText, true));
                }

                // All adapters run under one ExecuteUpdates call, so participant, mappings and
                // link succeed or fail together when this method owns the transaction.
                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region GetGlobalParticipantIdentifier ( public )
        /// <summary>
        /// Gets the global participant identifier.
        /// </summary>
        /// <param name="participantName">Name of the participant.</param>
        /// <param name="participantType">Type of the participant.</param>
        /// <returns></returns>
        public int GetGlobalParticipantIdentifier (string participantName, string participantType)
        {
            // Finds a participant shared across processes (GLOBAL_SCOPE 'Y') by exact name and
            // participant type; local participants with the same name are not considered.
            string cmdText = "SELECT ID_PARTICIPANT FROM WFPARTICIPANT WHERE NAME=@NAME AND GLOBAL_SCOPE='Y' AND ID_PARTICIPANT_TYPE=@ID_PARTICIPANT_TYPE";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", participantName },
                                     { "@ID_PARTICIPANT_TYPE", participantType }
                                 };
            // The scalar result is read as an integer, with 0 handed over as the default; callers
            // in this class treat 0 as not found.
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region GetProcessParticipantIdentifier ( public )
        /// <summary>
        /// Gets the process participant identifier.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="participantName">Name of the participant.</param>
        /// <returns></returns>
        public int GetProcessParticipantIdentifier (int processId, string participantName)
        {
            // The join keeps only participants linked to processId through WFPROCESS_PARTICIPANT,
            // whatever their scope; DuplicateProcessDelegations relies on this to turn a
            // participant name into the new version's ID.
            string cmdText = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPARTICIPANT.NAME=@NAME AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId },
                                     { "@NAME", participantName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region GetProcessParticipants ( public )
        /// <summary>
        /// Gets the process participants.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessParticipants (int processId)
        {
            // Returns only local participants (GLOBAL_SCOPE 'N') linked to the process.
            // DuplicateProcessRelatedData copies each of these with a new ID, whereas global
            // participants only get their link rows copied.
            string cmdText = @"SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND
	WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS AND
	GLOBAL_SCOPE='N'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_PARTICIPANT");
        }
        #endregion


        #region IsUserParticipantMember ( public )
        /// <summary>
        /// Determines whether [is user participant member] [the specified user id].
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="participantId">The participant id.</param>
        /// <returns>
        /// 	<c>true</c> if [is user participant member] [the specified user id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUserParticipantMember (int userId, int participantId)
        {
            // Counts mapping rows of the participant that reach the user in one of three ways: a
            // USERS row naming the user, a GROUPS row for a group the user belongs to, or a
            // DIRECTORY row for the user's directory. Coordinator rows count as well, unlike in
            // IsUserExistInParticipant.
            var cmdText = @"SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT
	AND ((MAPTO='USERS' AND ID_USER=@ID_USER)
	OR (MAPTO='GROUPS' AND ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER))
	OR (MAPTO='DIRECTORY' AND ID_DIRECTORY IN (SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER)))";

            var parameters = new Hashtable
                                 {
                                     { "@ID_USER", userId },
                                     { "@ID_PARTICIPANT", participantId }
                                 };

            // Any count above zero makes the user a member; one matching route is enough.
            return (DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters, 0), 0) > 0);
        }
        #endregion


        #region GetNewProcessParticipantIdentifier ( public )
        /// <summary>
        /// Gets the new process participant identifier.
        /// </summary>
        /// <returns></returns>
        public int GetNewProcessParticipantIdentifier ()
        {
            // The next participant ID is the current highest plus one: with 41 as the largest
            // ID_PARTICIPANT, 42 is returned. Nothing reserves the number, so two calls without an
            // insert in between return the same value.
            var cmdText = "SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText), 0) + 1;
        }
        #endregion


        #region GetMaptoNumber ( public )
        /// <summary>
        /// Gets the next participant mapto number.
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <returns></returns>
        public int GetMaptoNumber (int participantId)
        {
            // Mapping rows are numbered per participant: a participant whose highest NUM_MAPTO is
            // 3 gets 4 next, and a participant without mappings gets the default plus one.
            string cmdText = "SELECT MAX(NUM_MAPTO) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PARTICIPANT", participantId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) + 1;
        }
        #endregion


        #region GetParticipant ( public )
        /// <summary>
        /// Gets the participant.
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="relationsTableName">Name of the relations table.</param>
        /// <returns></returns>
        public DataSet GetParticipant (int participantId, int processId, string[] selectedColumns, string[] relationsTableName)
        {
            // Loads one participant, optionally with a custom column list and with its mapping
            // rows and process link. Each relation goes into its own table of the same DataSet,
            // named after the database table.
            string cmdText;
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();
            var whereCriteria = new FilterCriteriaCollection ();

            // Null selects every WFPARTICIPANT column. Otherwise each requested name becomes a key
            // of columns, and its value, when not null, is an SQL expression that
            // BuildSelectStatement receives for that column.
            if (selectedColumns == null)
            {
                fields = "WFPARTICIPANT.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        // Replace "*" by "WFPARTICIPANT.*" if specified...
                        case "*":
                            columns.Add ("WFPARTICIPANT.*", null);
                            continue;

                        // Replace [NB_UTIL_PROCESS] by the associated SQL statement
                        case "NB_UTIL_PROCESS":
                            // The count of processes linked to the participant is computed per row
                            // by a correlated subquery.
                            columns.Add (column, "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            continue;

                        // Replace [FOLDER_PERM] by the associated SQL statement
                        case "FOLDER_PERM":
                            // Counts the folder permission rows held by the participant, also as a
                            // correlated subquery.
                            columns.Add (column, "(SELECT COUNT(ID_FOLDER) FROM WFFOLDER_PERM WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            continue;
                    }

                    // Any other name is passed through unchanged; a name given twice makes
                    // Hashtable.Add throw ArgumentException.
                    columns.Add (column, null);
                }

                fields = myDataAccess.BuildSelectStatement (columns);
            }

            // The main query filters on the participant ID only; @ID_PROCESS is added for the
            // WFPROCESS_PARTICIPANT relation query below.
            cmdText = "SELECT " + fields + " FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            parameters.Add ("@ID_PARTICIPANT", participantId);
            // For participant -1, @ID_PROCESS is forced to -1 too, so the empty-participant
            // request cannot pick up link rows of a real process.
            parameters.Add ("@ID_PROCESS", (participantId != -1) ? processId : -1);
            DataSet dsWfParticipant = myDataAccess.ExecuteQuery (cmdText, parameters, "WFPARTICIPANT");

            // Without relation names the DataSet holds only the WFPARTICIPANT table.
            if (relationsTableName == null)
            {
                return dsWfParticipant;
            }

            // Relation names other than the two handled below are ignored, because the switch has
            // no default branch.
            foreach (string table in relationsTableName)
            {
                switch (table)
                {
                    case "WFPARTICIPANT_MAPTO":
                        cmdText = "SELECT WFPARTICIPANT_MAPTO.* FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";
                        // Appends, after AND, whatever whereCriteria holds; whereCriteria gets no
                        // entries in this method.
                        cmdText += myDataAccess.BuildFilterCriterias (parameters, whereCriteria, "AND");
                        // The mappings fill a WFPARTICIPANT_MAPTO table in the same DataSet, which
                        // is the name UpdateParticipant looks for when saving.
                        myDataAccess.FillTableFromQuery (cmdText, parameters, dsWfParticipant, "WFPARTICIPANT_MAPTO");
                        continue;

                    case "WFPROCESS_PARTICIPANT":
                        // The process link is looked up for the given process only, so a
                        // participant linked to several processes yields just the row for
                        // processId.
                        cmdText = "SELECT WFPROCESS_PARTICIPANT.* FROM WFPROCESS_PARTICIPANT WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=@ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";
                        myDataAccess.FillTableFromQuery (cmdText, parameters, dsWfParticipant, "WFPROCESS_PARTICIPANT");
                        continue;
                }
            }

            return dsWfParticipant;

        }
        #endregion


        #region GetEmptyParticipant ( public )
        /// <summary>
        /// Gets the empty participant.
        /// </summary>
        /// <param name="includeRelations">if set to <c>true</c> [include relations].</param>
        /// <returns></returns>
        public DataSet GetEmptyParticipant (bool includeRelations)
        {
            // Asks for participant -1 to obtain the tables' schema for new rows. With
            // includeRelations the mapping and process-link tables are added in the same way,
            // ready for UpdateParticipant.
            return GetParticipant (-1, -1, null, includeRelations ? new[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT" } : null);
        }
        #endregion


        #region GetNewParticipantIdentifier ( public )
        /// <summary>
        /// Gets the new participant identifier.
        /// </summary>
        /// <returns></returns>
        public int GetNewParticipantIdentifier ()
        {
            // Same query as GetNewProcessParticipantIdentifier, so both return the same next
            // participant number: with 41 as the maximum, 42.
            string cmdText = "SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText), 0) + 1;
        }
        #endregion


        #region ParticipantNameExists ( public )
        /// <summary>
        /// Participants the name exists.
        /// </summary>
        /// <param name="participantName">Name of the participant.</param>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool ParticipantNameExists (string participantName, int processId)
        {
            // A name clashes when any global participant has it, or when a local participant of
            // this same process has it. Local participants of other processes do not count, so two
            // processes can each own a local participant with the same name.
            var cmdText = @"SELECT COUNT(NAME) FROM WFPARTICIPANT WHERE NAME=@NAME AND
                                    (GLOBAL_SCOPE='Y' OR
                                    (GLOBAL_SCOPE='N' AND ID_PROCESS=@ID_PROCESS))";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", participantName },
                                     { "@ID_PROCESS", processId }
                                 };
            // A count above zero means the name is taken.
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region CountParticipantName ( public )
        /// <summary>
        /// Count all Participant name which is same with the given participant name.
        /// </summary>
        /// <param name="participantName">Participant name.</param>
        /// <returns>Return the number of participant name in database.</returns>
        public int CountParticipantName (string participantName)
        {
            // Counts participants with exactly this name across every scope and process, unlike
            // ParticipantNameExists.
            var cmdText = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT WHERE NAME=@NAME";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", participantName }
                                 };

            var associatedClause = 1;

            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), associatedClause);
        }
        #endregion


        #region IsUserExistInParticipant ( public )
        /// <summary>
        /// Determines whether [is user exist in participant] [the specified participant id].
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// 	<c>true</c> if [is user exist in participant] [the specified participant id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUserExistInParticipant (int participantId, int userId)
        {
            // Only direct user mappings that are not coordinator rows count. Membership through a
            // group or directory is ignored, unlike IsUserParticipantMember.
            var cmdText = @"SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT = @ID_PARTICIPANT
                                            AND ID_USER = @ID_USER AND MAPTO = 'USERS' AND COORDINATOR = 'N'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PARTICIPANT", participantId },
                                     { "@ID_USER", userId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region IsCoordinatorExistInParticipant ( public )
        /// <summary>
        /// Determines whether [is coordinator exist in participant] [the specified participant id].
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <param name="coordinatorId">The coordinator id.</param>
        /// <returns>
        /// 	<c>true</c> if [is coordinator exist in participant] [the specified participant id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCoordinatorExistInParticipant (int participantId, int coordinatorId)
        {
            // The same check limited to coordinator rows (COORDINATOR 'Y'), so a user mapped both
            // as member and as coordinator is found by both methods.
            var cmdText = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND ID_USER=@ID_USER AND MAPTO='USERS' AND COORDINATOR='Y'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PARTICIPANT", participantId },
                                     { "@ID_USER", coordinatorId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region IsDirectoryExistInParticipant ( public )
        /// <summary>
        /// Determines whether [is directory exist in participant] [the specified participant id].
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <param name="directoryId">The directory id.</param>
        /// <returns>
        /// 	<c>true</c> if [is directory exist in participant] [the specified participant id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDirectoryExistInParticipant (int participantId, int directoryId)
        {
            // Checks for a directory mapping of the participant that is not a coordinator row.
            var cmdText = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND ID_DIRECTORY=@ID_DIRECTORY AND MAPTO = 'DIRECTORY' AND COORDINATOR = 'N'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PARTICIPANT", participantId },
                                     { "@ID_DIRECTORY", directoryId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region IsGroupExistInParticipant ( public )
        /// <summary>
        /// Determines whether [is group exist in participant] [the specified participant id].
        /// </summary>
        /// <param name="participantId">The participant id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>
        /// 	<c>true</c> if [is group exist in participant] [the specified participant id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGroupExistInParticipant (int participantId, int groupId)
        {
            // Checks for a group mapping of the participant that is not a coordinator row.
            var cmdText = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND ID_GROUP=@ID_GROUP AND MAPTO = 'GROUPS' AND COORDINATOR = 'N'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PARTICIPANT", participantId },
                                     { "@ID_GROUP", groupId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region CategoryExists ( public )
        /// <summary>
        /// Categories the exists.
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns></returns>
        public bool CategoryExists (string categoryName)
        {
            // True when at least one category has exactly this name; the count is compared with
            // zero rather than required to equal one.
            string cmdText = "SELECT COUNT(WFCATEGORY.ID_CATEGORY) FROM WFCATEGORY WHERE WFCATEGORY.NAME=@NAME";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", categoryName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) != 0;
        }
        #endregion


        #region GetEmptyCategory ( public )
        /// <summary>
        /// Gets an empty category.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyCategory ()
        {
            // Filters on ID_CATEGORY -1 to obtain an empty WFCATEGORY table with its schema.
            // Because a filter is passed, GetCategories also appends ORDER BY NAME.
            var filterCriterias = new FilterCriteriaCollection
                                      {
                                          new FilterCriteria ("ID_CATEGORY", -1, ComparisonOperators.Equal)
                                      };
            return GetCategories (filterCriterias);
        }
        #endregion


        #region GetCategories ( public )
        /// <summary>
        /// Gets the categories.
        /// </summary>
        /// <param name="filterCriterias">The filter criterias.</param>
        /// <returns></returns>
        public DataSet GetCategories (FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable ();
            string cmdText = "SELECT WFCATEGORY.ID_CATEGORY, WFCATEGORY.NAME, WFCATEGORY.DESCRIPTION FROM WFCATEGORY";
            // BuildFilterCriterias appends the WHERE clause and fills parameters with the values
            // the criteria need.
            cmdText += myDataAccess.BuildFilterCriterias (parameters, filterCriterias, "WHERE");

            // ORDER BY NAME is added only when filterCriterias is not null, so passing null
            // returns the categories without a defined order.
            if (filterCriterias != null)
            {
                cmdText += " ORDER BY NAME";
            }

            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFCATEGORY");
        }
        #endregion


        #region GetProcessCategories ( public )
        /// <summary>
        /// Gets the process categories.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessCategories (int processId)
        {
            // The table is named WFPROCESS_CATEGORY although it also carries category name and
            // description from the join; the private UpdateCategory relies on that name when it
            // edits and saves the links.
            var cmdText = "SELECT WFCATEGORY.ID_CATEGORY, WFCATEGORY.NAME, WFCATEGORY.DESCRIPTION, WFPROCESS_CATEGORY.ID_PROCESS FROM WFPROCESS_CATEGORY, WFCATEGORY WHERE WFPROCESS_CATEGORY.ID_CATEGORY=WFCATEGORY.ID_CATEGORY AND ID_PROCESS=@ID_PROCESS ORDER BY NAME";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_CATEGORY");
        }
        #endregion


        #region GetCategoryIdentifierFromName
        /// <summary>
        /// Gets the category identifier from name.
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns></returns>
        public int GetCategoryIdentifierFromName (string categoryName)
        {
            // Exact name match; the caller in this class treats a result that is not positive as
            // no category.
            var cmdText = "SELECT ID_CATEGORY FROM WFCATEGORY WHERE NAME=@NAME";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", categoryName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region GetNewCategoryIdentifier ( public )
        /// <summary>
        /// Gets the new category identifier.
        /// </summary>
        /// <returns></returns>
        public int GetNewCategoryIdentifier ()
        {
            // The next category ID is the highest plus one: with 9 categories numbered 1 to 9, 10
            // is returned.
            string cmdText = "SELECT MAX(ID_CATEGORY) FROM WFCATEGORY";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText), 0) + 1;
        }
        #endregion


        #region GetDelegation ( public )
        /// <summary>
        /// Gets the delegation.
        /// </summary>
        /// <param name="delegationId">The delegation id.</param>
        /// <returns></returns>
        public DataSet GetDelegation (int delegationId)
        {
            // SELECT * brings the full table schema; DuplicateProcessDelegations calls it with -1
            // to get an empty WFDELEGATE table for new rows.
            var cmdText = "SELECT * FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE";
            var parameters = new Hashtable
                                 {
                                     { "@ID_DELEGATE", delegationId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFDELEGATE");
        }
        #endregion


        #region GetDelegations ( public )
        /// <summary>
        /// Gets the delegations.
        /// </summary>
        /// <param name="newProcessId">New process id.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processStatus">The process status.</param>
        /// <returns></returns>
        public DataSet GetDelegations (int newProcessId, string processName, string processStatus)
        {
            // Reads delegations of one other version of the process. The subquery picks the
            // highest ID_PROCESS with the same name and the given status, excluding newProcessId.
            // GROUP BY over every selected column collapses identical rows, and PARTICIPANT_NAME
            // comes from the participant join so callers can map it to the new version's
            // participants.
            string cmdText = @"SELECT D.ID_USER,D.ID_PARTICIPANT,D.DATE_BEGIN,D.DATE_END,D.ID_USER_DELEGATE,PP.NAME AS PARTICIPANT_NAME
FROM WFDELEGATE D,WFPROCESS P,WFPARTICIPANT PP
WHERE D.ID_PROCESS=P.ID_PROCESS
  AND PP.ID_PARTICIPANT=D.ID_PARTICIPANT
  AND (D.ID_PROCESS=(SELECT MAX(ID_PROCESS)
                     FROM WFPROCESS
                     WHERE NAME=@NAME
                       AND ID_PROCESS_STATUS=@ID_PROCESS_STATUS
                       AND ID_PROCESS<>@ID_PROCESS
                    )
      )
GROUP BY D.ID_USER, D.ID_PARTICIPANT, D.DATE_BEGIN, D.DATE_END, D.ID_USER_DELEGATE, PP.NAME";

            // The three parameters feed only the subquery: @NAME and @ID_PROCESS_STATUS choose the
            // source versions, and @ID_PROCESS keeps the new process itself out.
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", newProcessId },
                                     { "@NAME", processName },
                                     { "@ID_PROCESS_STATUS", processStatus }
                                 };

            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFDELEGATE");
        }
        #endregion


        #region GetNewDelegationIdentifier ( public )
        /// <summary>
        /// Gets the new delegation identifier.
        /// </summary>
        /// <returns></returns>
        public int GetNewDelegationIdentifier ()
        {
            // The next delegation ID is MAX(ID_DELEGATE)+1, so it is only distinct from the next
            // call's value once a row with it has been inserted.
            var cmdText = "SELECT MAX(ID_DELEGATE) FROM WFDELEGATE";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText), 0) + 1;
        }
        #endregion


        #region CreateProcess ( public )
        /// <summary>
        /// Creates the process.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public int CreateProcess (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int? processId, int? folderId, Settings settings)
        {
            // Without processId a new process is created; with a processId the existing process is
            // duplicated as a new version of the same name, because CreateOrUpdateProcess treats a
            // non-update call with an ID as a duplication.
            return CreateOrUpdateProcess (inputFields, currentUserIdentity, processId, folderId, settings, false);
        }

        /// <summary>
        /// Creates the or update process.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="isUpdateMode">if set to <c>true</c> [is update mode].</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">A process ID is required.</exception>
        private int CreateOrUpdateProcess (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int? processId, int? folderId, Settings settings, bool isUpdateMode)
        {
            // ds holds the WFPROCESS table being written; dataRow is the row being filled, and
            // oldDataRow is the stored row of the source process in update and duplication modes.
            DataSet ds;
            DataRow dataRow;
            DataRow oldDataRow = null;

            // Three modes come from two inputs: update when isUpdateMode is set, duplicate when
            // not updating but an ID is given, and creation otherwise. Exactly one of
            // isUpdateMode, duplicate and creation is true.
            var duplicate = !isUpdateMode && processId.HasValue;
            var creation = !isUpdateMode && !duplicate;

            // An update needs the ID of the process to change; a creation never reaches the
            // existence check below.
            if (isUpdateMode && !processId.HasValue)
            {
                throw new ArgumentException ("A process ID is required.");
            }

            // For update and duplication the source process must exist; processId.Value is safe
            // here, since both modes imply HasValue.
            if (!creation && !ProcessExists (processId.Value))
            {
                throw new ArgumentException ("The process does not exist.");
            }

            // The source ID is kept for duplication, because processId is replaced with the new ID
            // below.
            int? oldProcessId = null;
            if (duplicate)
            {
                oldProcessId = processId;
            }

            string oldProcessName = null;
            string oldStatus = null;
            if (!creation)
            {
                // Update and duplication load every column of the stored row, so values that are
                // not given can be copied; oldProcessName and oldStatus later drive the rename,
                // delegation and storage steps.
                ds = GetProcess (null, processId.Value, currentUserIdentity.LanguageCode);
                // Rows[0] is safe because the existence check above has passed.
                oldDataRow = ds.Tables[0].Rows[0];
                oldProcessName = DataAccess.GetStringFieldValue (oldDataRow, "NAME");
                oldStatus = DataAccess.GetStringFieldValue (oldDataRow, "ID_PROCESS_STATUS");
            }
            else
            {
                // Creation uses an empty WFPROCESS table only as the schema for the new row.
                ds = GetEmptyProcess ();
            }

            if (!isUpdateMode)
            {
                // In duplication the new row joins the table that still holds the unchanged source
                // row.
                dataRow = ds.Tables["WFPROCESS"].NewRow ();
                // Creation and duplication both draw the next ID from the WFPROCESS.ID_PROCESS
                // counter, which GetWfCounter increments before reading: a counter at 120 gives
                // 121.
                processId = GetWfCounter ("WFPROCESS.ID_PROCESS");
                dataRow["ID_PROCESS"] = processId;
            }
            else
            {
                // An update edits the loaded row in place, so only the columns changed below
                // differ from their original values.
                dataRow = oldDataRow;
            }

            // Built from the provider name and connection string, not from this instance's
            // DataAccess.
            var foldersManager = new ProcessFoldersManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);

            // A folder ID is required when creating a new process unless the folder name was given (deprecated).
            if (creation)
            {
                // An absent folderName key counts as empty.
                string folderName = inputFields.Contains ("folderName") ? (string)inputFields["folderName"] : string.Empty;

                if (!folderId.HasValue)
                {
                    if (string.IsNullOrEmpty (folderName))
                    {
                        throw new ArgumentException ("A process folder ID or name is required.");
                    }

                    // Resolves the name to an ID; the existence check below then validates
                    // whatever ID came back.
                    folderId = foldersManager.GetProcessFolderId (folderName);
                }
                if (!foldersManager.ProcessFolderExists (folderId.Value))
                {
                    throw new ArgumentException ("The process folder does not exist.");
                }
            }
            else if (isUpdateMode && folderId.HasValue)
            {
                // On update a folder ID is optional, but when given it has to exist.
                if (!foldersManager.ProcessFolderExists (folderId.Value))
                {
                    throw new ArgumentException ("The process folder does not exist.");
                }
                // An ArgumentException is thrown when the process already sits in the given
                // folder; any other existing folder passes this check and is stored below.
                if (ProcessExistInFolder (folderId.Value, processId.Value))
                {
                    throw new ArgumentException ("The process folder ID cannot be updated.");
                }
            }
            else
            {
                // Duplication, and an update without a folder ID, keep the source row's folder;
                // the nullable read allows a process stored without a folder.
                folderId = DataAccess.GetNullableInt32FieldValue (oldDataRow, "ID_FOLDER");
            }
            // Written in all three modes, so the permission check below uses the folder that will
            // actually be stored.
            dataRow["ID_FOLDER"] = folderId;

            // Process manager only needs to be a member of the folder parent.
            if (folderId != null && !currentUserIdentity.IsAdministrator)
            {
                // A non-administrator must be a process folder manager and a member of the
                // managers of this folder; when the folder is null the check is skipped.
                if (!currentUserIdentity.IsProcessFolderManager || !currentUserIdentity.IsMemberOfProcessFolderManager (folderId.Value))
                {
                    throw new UnauthorizedAccessException ("Process creation or update not authorized.");
                }
            }

            int processVersion;
            if (isUpdateMode)
            {
                // An update keeps the stored version and never writes VERSION.
                processVersion = DataAccess.GetInt32FieldValue (oldDataRow, "VERSION", -1);
            }
            else
            {
                // Duplication takes the highest version among processes with the source name, plus
                // one: existing versions 1 and 2 give 3. Creation starts at 1.
                processVersion = duplicate
                                     ? GetNewVersionIdentifier (DataAccess.GetStringFieldValue (oldDataRow, "NAME"))
                                     : 1;
                // VERSION is written only for the new row of a creation or duplication.
                dataRow["VERSION"] = processVersion;
            }

            // The ID drawn from the counter is checked once more for a row that already has it
            // with the same version.
            if (creation && ProcessExists (processId.Value, processVersion))
            {
                throw new ArgumentException ("The process already exists.");
            }

            // Whether the caller supplied a name at all; this also decides the rename cascade and
            // the web folder rename later.
            var nameFieldGiven = inputFields.Contains ("name");
            string processName = null;
            if (nameFieldGiven)
            {
                // The given name is normalised by Helper.EncodeName, honouring the setting that
                // restricts names to ANSI; the uniqueness checks below use this encoded form.
                processName = Helper.EncodeName ((string)inputFields["name"], true, null, settings.AdministrationRestrictNamesToAnsi);
                // These criteria exclude the process itself and look only at the same version
                // number.
                var filterCriterias = new FilterCriteriaCollection
                                          {
                                              new FilterCriteria ("ID_PROCESS", processId.Value, ComparisonOperators.NotEqual),
                                              new FilterCriteria ("VERSION", processVersion, ComparisonOperators.Equal)
                                          };
                // Creation and update reject a name only when another process holds it with the
                // same version number. Duplication under a new name rejects any existing use of
                // that name, while keeping the source name is allowed, since the copy becomes its
                // next version.
                if ((!duplicate && ProcessNameExists (processName, filterCriterias)) || (duplicate && oldProcessName != processName && ProcessNameExists (processName, null)))
                {
                    throw new ArgumentException ("The process name already exists.");
                }
            }
            // A name is required on creation, and a name that is supplied may not be empty after
            // encoding.
            if ((creation || nameFieldGiven) && string.IsNullOrEmpty (processName))
            {
                throw new ArgumentException ("A process name is required.");
            }

            string builtInForm = null;

            // Field edits apply only while the process is neither ACTIVE nor ARCHIVE, or when
            // duplicating. For an ACTIVE or ARCHIVE process under update, name, description, lead
            // time, flags and form setting are left as stored, while state, help fields, archiving
            // and storage below still apply.
            if (!IsProcessReadOnly (processId.Value) || duplicate)
            {
                // Name
                if (nameFieldGiven)
                {
                    dataRow["NAME"] = processName;
                }
                else
                {
                    // Keep the old value (for duplicate only)
                    dataRow["NAME"] = DataAccess.GetStringFieldValue (oldDataRow, "NAME");
                }

                // Description
                var isSpecified = inputFields.Contains ("description");
                // Description follows the same rule as the name: required on creation, and not
                // allowed to be empty when supplied.
                string description = isSpecified ? (string)inputFields["description"] : null;
                if ((creation || isSpecified) && string.IsNullOrEmpty (description))
                {
                    throw new ArgumentException ("A process description is required.");
                }
                if (isSpecified)
                {
                    dataRow["DESCRIPTION"] = description;
                }
                else
                {
                    // Keep the old value (for duplicate only)
                    dataRow["DESCRIPTION"] = DataAccess.GetStringFieldValue (oldDataRow, "DESCRIPTION");
                }

                // Duration
                var duration = inputFields.Contains ("leadTime") ? Convert.ToInt32 (inputFields["leadTime"]) : -1;
                // leadTime is -1 when absent. On update or duplication a negative value falls back
                // to the stored LIMIT; on creation it stays negative and no lead time is written.
                // An explicit 0 is neither negative nor positive, so nothing is written and an
                // update keeps its stored limit.
                if ((duration < 0) && (!creation))
                {
                    duration = DataAccess.GetInt32FieldValue (oldDataRow, "LIMIT", -1);
                }

                var isDurationUnitSpecified = inputFields.Contains ("leadTimeUnit");
                // On update without a unit in the input, the stored code such as "d" is used as it
                // is, without passing through the timeUnits mapping.
                string durationUnitId = null;
                if (isDurationUnitSpecified)
                {
                    durationUnitId = (string)inputFields["leadTimeUnit"];
                    // TryGetValue replaces durationUnitId with the mapped code, so "HOURS" becomes
                    // "h"; an unknown name throws, and a null or empty value is left for the
                    // required-unit check below.
                    if (!string.IsNullOrEmpty (durationUnitId) && !timeUnits.TryGetValue (durationUnitId, out durationUnitId))
                    {
                        throw new ArgumentException ("The given lead time unit is invalid.");
                    }
                }
                else if (!creation)
                {
                    // Keep the old value (if process update)
                    durationUnitId = DataAccess.GetStringFieldValue (oldDataRow, "ID_DURATION_UNIT");
                }
                // Lead-time columns are written only for a positive duration: leadTime 5 with
                // leadTimeUnit "DAYS" stores LIMIT 5 and ID_DURATION_UNIT "d", while 5 with no
                // unit on creation throws the exception below.
                if (duration > 0)
                {
                    if (string.IsNullOrEmpty (durationUnitId))
                    {
                        throw new ArgumentException ("A lead time unit is required.");
                    }

                    dataRow["LIMIT"] = duration;
                    dataRow["ID_DURATION_UNIT"] = durationUnitId;

                    // Whether the lead time counts only working hours; absent on creation means
                    // "N", absent on update or duplication keeps the stored flag.
                    if (inputFields.Contains ("leadTimeUseWorkingDays"))
                    {
                        dataRow["DURATION_WORKHOUR"] = (bool)inputFields["leadTimeUseWorkingDays"] ? "Y" : "N";
                    }
                    else if (creation)
                    {
                        dataRow["DURATION_WORKHOUR"] = "N";
                    }
                    else
                    {
                        // Keep the old value (if process update)
                        dataRow["DURATION_WORKHOUR"] = DataAccess.GetStringFieldValue (oldDataRow, "DURATION_WORKHOUR");
                    }
                }

                // NotifyRequester
                if (inputFields.Contains ("notifyRequesterOnClosure"))
                {
                    // Requester notification at closure is stored as "Y" or "N"; creation defaults
                    // to "Y".
                    dataRow["NOTIFY_COMPLETE"] = (bool)inputFields["notifyRequesterOnClosure"] ? "Y" : "N";
                }
                else if (creation)
                {
                    dataRow["NOTIFY_COMPLETE"] = "Y";
                }
                else
                {
                    // Keep the old value (if process update)
                    dataRow["NOTIFY_COMPLETE"] = DataAccess.GetStringFieldValue (oldDataRow, "NOTIFY_COMPLETE");
                }

                // IsSubProcess
                if (inputFields.Contains ("isSubProcess"))
                {
                    // Sub-process flag, "N" by default on creation; it decides below whether an
                    // access level can be chosen.
                    dataRow["SUBFLOW"] = (bool)inputFields["isSubProcess"] ? "Y" : "N";
                }
                else if (creation)
                {
                    dataRow["SUBFLOW"] = "N";
                }
                else
                {
                    // Keep the old value (if process update)
                    dataRow["SUBFLOW"] = DataAccess.GetStringFieldValue (oldDataRow, "SUBFLOW");
                }

                // Define the sub-process access level.
                if (DataAccess.GetStringFieldValue (dataRow, "SUBFLOW") == "Y")
                {
                    // The access level reads the SUBFLOW value just written to dataRow, so an
                    // isSubProcess change in the same call already counts. Only PRIVATE, PUBLIC
                    // and API are accepted.
                    if (inputFields.Contains ("accessLevel"))
                    {
                        var accessLevel = (string)inputFields["accessLevel"];
                        if (accessLevel != "PRIVATE" && accessLevel != "PUBLIC" && accessLevel != "API")
                        {
                            throw new ArgumentException ("The given process access level is invalid.");
                        }
                        dataRow["ACCESSLEVEL"] = accessLevel;
                    }
                    else if (creation)
                    {
                        // A new sub-process without an explicit level becomes PUBLIC.
                        dataRow["ACCESSLEVEL"] = "PUBLIC";
                    }
                    else
                    {
                        // Keep the old value (if process update)
                        dataRow["ACCESSLEVEL"] = DataAccess.GetStringFieldValue (oldDataRow, "ACCESSLEVEL");
                    }
                }
                else
                {
                    // Not choosed by user, but saved as public
                    dataRow["ACCESSLEVEL"] = "PUBLIC";
                }

                // IsBuiltinForm
                if (inputFields.Contains ("isBuiltInForm"))
                {
                    // builtInForm is kept in a local variable because it also decides, after
                    // saving, whether the form data and web application are created.
                    builtInForm = (bool)inputFields["isBuiltInForm"] ? "Y" : "N";
                }
                else if (creation)
                {
                    builtInForm = "Y";
                }
                else
                {
                    // Keep the old value (if process update)
                    builtInForm = DataAccess.GetStringFieldValue (oldDataRow, "BUILTIN_FORM");
                }
                // Written in every mode that reaches this block; creation defaults to "Y", so new
                // processes get a built-in form unless the caller says otherwise.
                dataRow["BUILTIN_FORM"] = builtInForm;

                // Xpdl_WF
                if (duplicate)
                {
                    // Duplication copies the stored XPDL definition of the source version, read by
                    // its old ID.
                    dataRow["XPDL_WF"] = GetXpdlField (oldProcessId.Value);
                }
            }

            // State
            var stateProvided = inputFields.Contains ("state");
            // An absent key leaves state null, which is distinct from an explicitly empty state
            // that throws below.
            var state = stateProvided ? (string)inputFields["state"] : null;
            // When no state is given, creation stores TEST and duplication DEV, while an update
            // keeps the stored status. state then stays null for an update, which later skips the
            // ACTIVE and delegation steps.
            if (string.IsNullOrEmpty (state))
            {
                if (stateProvided)
                {
                    throw new ArgumentException ("A process state is required.");
                }
                if (duplicate)
                {
                    state = "DEV";
                }
                if (creation)
                {
                    state = "TEST";
                }
                if (!isUpdateMode)
                {
                    dataRow["ID_PROCESS_STATUS"] = state;
                }
            }
            else
            {
                // Only the four known statuses are accepted.
                if (state != "ACTIVE" && state != "TEST" && state != "DEV" && state != "ARCHIVE")
                {
                    throw new ArgumentException ("The given process state is invalid.");
                }
                // A process with open requests cannot be moved to DEV or TEST; the check is
                // skipped for creation.
                if (!creation && IsProcessOpen(processId.Value) && (state == "DEV" || state == "TEST"))
                {
                    throw new ArgumentException("The process state cannot be updated.");
                }
                if (state == "ACTIVE")
                {
                    // Activation requires a valid definition. In duplication the source version is
                    // validated, because the copy's activities and transitions are inserted only
                    // later by DuplicateProcessRelatedData.
                    var validator = new ProcessDefinitionValidator (settings, myDataAccess, (duplicate ? oldProcessId.Value : processId.Value));

                    if (!validator.IsDefinitionValid())
                    {
                        throw new ArgumentException ("The process cannot be activated because its definition is not valid.");
                    }
                }
                // The validated state is stored in every mode, including for ACTIVE or ARCHIVE
                // processes under update.
                dataRow["ID_PROCESS_STATUS"] = state;
            }

            // HelpText
            if (inputFields.Contains ("helpText"))
            {
                // Help fields are written only when supplied, in every mode. Since duplication
                // fills a new row, help texts of the source are not carried over unless they are
                // passed in.
                dataRow["HELP"] = (string)inputFields["helpText"];
            }

            // HelpUrl
            if (inputFields.Contains ("helpUrl"))
            {
                // Same rule as the help text: written only when the key is present.
                dataRow["HELP_LINK"] = (string)inputFields["helpUrl"];
            }

            // HelpEmail
            if (inputFields.Contains ("helpEmail"))
            {
                // Same rule again for the help e-mail address.
                dataRow["HELP_MAIL"] = (string)inputFields["helpEmail"];
            }

            // IsActionDataArchived
            if (inputFields.Contains ("isActionDataArchived"))
            {
                // Whether action results are archived; "N" by default on creation, kept from the
                // stored row otherwise.
                dataRow["ARCHIVE_ACTIVITY_RESULT"] = (bool)inputFields["isActionDataArchived"] ? "Y" : "N";
            }
            else if (creation)
            {
                // Default value on process creation
                dataRow["ARCHIVE_ACTIVITY_RESULT"] = "N";
            }
            else
            {
                // Keep the old value (if process update)
                dataRow["ARCHIVE_ACTIVITY_RESULT"] = DataAccess.GetStringFieldValue (oldDataRow, "ARCHIVE_ACTIVITY_RESULT");
            }

            // IsDatabaseStorageForFiles
            var isProcessDataMethodAllowedChange = true;
            // Set when the requested storage method differs from the stored one, whether or not
            // the change is then allowed.
            var methodChanged = false;
            // The requested file storage method: "Y" for the database, "N" for the file system.
            // When the key is absent, creation uses "N" and the other modes keep the stored value,
            // read with "N" as fallback.
            var method = inputFields.Contains ("isDatabaseStorageForFiles") ? ((bool)inputFields["isDatabaseStorageForFiles"] ? "Y" : "N") : (creation ? "N" : DataAccess.GetStringFieldValue (oldDataRow, "RELDATA_STOREINDB", "N"));

            if (creation)
            {
                // A new process has no data yet, so its storage method is written directly without
                // the change check.
                dataRow["RELDATA_STOREINDB"] = method;
            }
            else
            {
                // During duplication the change check runs against the source process, because the
                // new ID has no data yet.
                var processId2 = duplicate ? oldProcessId.Value : processId.Value;
                var oldMethod = DataAccess.GetStringFieldValue (oldDataRow, "RELDATA_STOREINDB", "N");

                // A change is allowed only while neither the process data nor any request of the
                // process holds a FILE value.
                isProcessDataMethodAllowedChange = IsProcessDataStorageChangeAllowed (processId2);
                // When a change is requested but not allowed, the old method is kept without
                // raising an error; methodChanged still records the request.
                if (oldMethod != method)
                {
                    methodChanged = true;
                    if (isProcessDataMethodAllowedChange)
                    {
                        dataRow["RELDATA_STOREINDB"] = method;
                    }
                    else
                    {
                        dataRow["RELDATA_STOREINDB"] = oldMethod;
                    }
                }
                else
                {
                    dataRow["RELDATA_STOREINDB"] = oldMethod;
                }
            }

            if (!isUpdateMode)
            {
                // Creation or duplication
                // Important: IDs must be provided first.
                dataRow["DATE_CREATION"] = DateTime.UtcNow;
                // The creating user comes from the identity of the caller.
                dataRow["ID_USER_CREATION"] = currentUserIdentity.UserId;
                // The row is added only after all its columns are set, so UpdateProcess inserts a
                // completely filled row.
                ds.Tables["WFPROCESS"].Rows.Add (dataRow);
            }

            // Saves the WFPROCESS row: an insert for creation or duplication, an update otherwise.
            // The methods of this class called afterwards also commit separately when no outer
            // transaction is open, so a later failure leaves this row saved unless the caller
            // began a transaction with BeginTransaction.
            UpdateProcess (ds);

            // Counters named after the process are created once per name: when another version
            // already created them, CountProcessCounter finds the counter with the plain name and
            // nothing is added.
            if (creation && CountProcessCounter (processName) == 0)
            {
                // Creation only
                AddProcessCounter (processName);
            }

            // Stamps DATE_UPDATE and ID_USER_UPDATE by reloading the saved row, so it has to run
            // after the save above.
            UpdateDateProcessUpdate (processId.Value, currentUserIdentity);

            // Runs when the name really changed on an update of a process that is not read-only,
            // or on a duplication under a new name; because && binds tighter than ||, the
            // read-only test only applies to the update case. It renames other versions,
            // sub-process calls, counters and column preferences to the new name.
            if ((!IsProcessReadOnly(processId.Value) && isUpdateMode || duplicate) && nameFieldGiven && processName != oldProcessName && !creation)
            {
                // Update process name in process activity and activity behavior list.
                var processCriterias = new FilterCriteriaCollection ();
                // Every other process still carrying the old name, meaning its other versions, is
                // renamed too, so all versions stay grouped under one name.
                processCriterias.Add (new FilterCriteria ("ID_PROCESS", processId.Value, ComparisonOperators.NotEqual));
                processCriterias.Add (new FilterCriteria ("NAME", oldProcessName, ComparisonOperators.Equal));
                var keyedList = new KeyedList
                                    {
                                        { "WFPROCESS", processCriterias }
                                    };

                var activityCriterias = new FilterCriteriaCollection ();
                // Activities of any process that call the old name as a sub-process are pointed at
                // the new name.
                activityCriterias.Add (new FilterCriteria ("SUBPROCESS", oldProcessName, ComparisonOperators.Equal));
                keyedList.Add ("WFACTIVITY", activityCriterias);

                var counterCriterias = new FilterCriteriaCollection ();
                // GetProcess reads only the value of this criterion and uses it to match the plain
                // counter and its .MONTH. and .YEAR. variants.
                counterCriterias.Add (new FilterCriteria ("ID_COUNTER", oldProcessName, "ID_COUNTER", ComparisonOperators.Equal));
                keyedList.Add ("WFCOUNTER", counterCriterias);

                var usersPrefsCriterias = new FilterCriteriaCollection ();
                // Likewise only the value is used, to match preference names ending in "." plus
                // the old name plus ".COL.ORDER".
                usersPrefsCriterias.Add (new FilterCriteria ("USERS_PREFS_NAME", oldProcessName, "NAME", ComparisonOperators.Equal));
                keyedList.Add ("USERS_PREFS", usersPrefsCriterias);

                // The -1 ID does not limit WFPROCESS, because a WFPROCESS filter is supplied; the
                // three relation tables are filled with their own filters into the same DataSet.
                var dsFilteredProcess = GetProcess (-1, null, new[] { "WFACTIVITY", "WFCOUNTER", "USERS_PREFS" }, keyedList);

                foreach (DataRow dataRow2 in dsFilteredProcess.Tables["WFPROCESS"].Rows)
                {
                    dataRow2["NAME"] = processName;
                }

                foreach (DataRow dataRow2 in dsFilteredProcess.Tables["WFACTIVITY"].Rows)
                {
                    dataRow2["SUBPROCESS"] = processName;
                }

                foreach (DataRow dataRow2 in dsFilteredProcess.Tables["WFCOUNTER"].Rows)
                {
                    // The plain counter takes the new name. Month and year counters keep their
                    // suffix: with old name "Leave" and new name "Absence", "Leave.MONTH.4"
                    // becomes "Absence.MONTH.4".
                    if (dataRow2["ID_COUNTER"].ToString() == oldProcessName)
                    {
                        dataRow2["ID_COUNTER"] = processName;
                    }
                    else
                    {
                        dataRow2["ID_COUNTER"] = processName + dataRow2["ID_COUNTER"].ToString ().Substring (oldProcessName.Length);
                    }
                }

                foreach (DataRow dataRow2 in dsFilteredProcess.Tables["USERS_PREFS"].Rows)
                {
                    // Keeps the text before the old name and rebuilds the end: with old name
                    // "Leave", "grid.Leave.COL.ORDER" has length 20, 20 minus (5 + 10) keeps
                    // "grid.", and the result is "grid.Absence.COL.ORDER".
                    dataRow2["NAME"] = dataRow2["NAME"].ToString ().Substring (0, dataRow2["NAME"].ToString ().Length - (oldProcessName.Length + ".COL.ORDER".Length)) + processName + ".COL.ORDER";
                }

                // All four tables are saved in one UpdateProcess call, which creates an adapter
                // for each of them.
                UpdateProcess (dsFilteredProcess);
            }

            // The new flag is applied to every default data set of the process, only when a change
            // was both requested and allowed.
            if (isProcessDataMethodAllowedChange && methodChanged)
            {
                // The storage method must change...
                UpdateProcessDataStorageMethod (processId.Value, method == "Y");
            }

            // Delete all process delegations when a PROCESS STATUS is ACTIVE/ARCHIVE to TEST/DEV
            if (isUpdateMode)
            {
                // oldStatus is the status stored before this call, and state is null when no state
                // was given, so only an explicit TEST or DEV state triggers the deletion.
                if (oldStatus == "ACTIVE" || oldStatus == "ARCHIVE")
                {
                    if (state == "TEST" || state == "DEV")
                    {
                        DeleteProcessDelegations (processId.Value);
                    }
                }
            }

            // Copies categories, activities, participants, transitions and data of the source onto
            // the new ID; it runs after the new WFPROCESS row has been saved.
            if (duplicate)
            {
                // Process duplication...
                DuplicateProcessRelatedData (processId.Value, oldProcessId.Value, settings);
            }

            // Whenever the given state is ACTIVE and the process is not new, favorites move to
            // this version, other ACTIVE versions of the name are archived, and delegations are
            // copied from an ARCHIVE version.
            if (state == "ACTIVE" && !creation)
            {
                // Reads the name back from the saved row, because processName is null when no name
                // was supplied.
                processName = DataAccess.GetStringFieldValue (dataRow, "NAME");
                var favoritesManager = new FavoritesManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);

                var favoritedProcessId = favoritesManager.GetActiveProcessId (processId.Value, processName);
                // The favorite is moved only when the favorites manager returned a non-zero
                // process that is marked as a favorite.
                if (favoritesManager.IsProcessFavorite (favoritedProcessId) && favoritedProcessId != 0)
                {
                    favoritesManager.UpdateFavoriteProcess (processId.Value, favoritedProcessId);
                }

                // Archiving runs before the delegation copy, so the version that was ACTIVE until
                // now is already among the ARCHIVE versions GetDelegations chooses from.
                UpdatePrecedingActiveProcess (processId.Value, processName);
                DuplicateProcessDelegations (processId.Value, processName);
            }

            if (inputFields.Contains ("categoryNames"))
            {
                // categoryNames replaces all category links of the process with the listed names;
                // the value must be an object array.
                UpdateCategory (processId.Value, inputFields["categoryNames"]);
            }

            // Rename the web process directory...
            if ((isUpdateMode || duplicate) && nameFieldGiven && processName != oldProcessName)
            {
                // Web form folders are named after the process, so a rename moves the folder of
                // the old name, with all its version subfolders, to the new name.
                var webFormsPath = settings.ApplicationWebFormsPath;
                if (new DirectoryInfo (webFormsPath + "\\" + oldProcessName).Exists)
                {
                    try
                    {
                        // Any failure of the move is reported as the folder being in use by the
                        // system.
                        Helper.RenameDirectory (webFormsPath + "\\" + oldProcessName, webFormsPath + "\\" + processName);
                    }
                    catch
                    {
                        throw new Exception ("Unable to rename the process '" + oldProcessName + "' because it is currently in use by the system.");
                    }
                }
            }

            // Creates the form in the application folder...
            if (builtInForm != "Y")
            {
                // Without a built-in form the method ends here. builtInForm is still null when the
                // field block was skipped for an ACTIVE or ARCHIVE update, so such updates also
                // return here.
                return processId.Value;
            }

            // Existing FORM_HTML content is kept, for instance the form copied during duplication;
            // a template is loaded only when the process has none yet.
            var html = GetProcessDataFile (processId.Value, "FORM_HTML", settings);
            if (html == null)
            {
                // Templates live under the data path in Templates\Forms\<language>, with EN used
                // when no folder exists for the user's language code.
                var templatesFormsPath = settings.ApplicationDataPath + TemplateFormsRelativePath + @"\";

                if (Directory.Exists (templatesFormsPath + currentUserIdentity.LanguageCode))
                {
                    templatesFormsPath += currentUserIdentity.LanguageCode;
                }
                else
                {
                    templatesFormsPath += "EN";
                }

                // Default\Default.txt must exist in the chosen folder, or File.ReadAllText throws.
                html = File.ReadAllText (templatesFormsPath + @"\Default\Default.txt", Encoding.UTF8);
            }

            // Creates or refreshes four form fields: the HTML form itself (read-only, hidden), an
            // empty form data file, an empty visible archive file, and a TEXT draft flag set to
            // "N". Fields that already exist are kept and only get a value where one is passed.
            CreateProcessData (processId.Value, "FORM_HTML", "Form", "FILE", true, false, html, "text/html", "HTML Form", "html", settings);
            CreateProcessData (processId.Value, "FORM_DATA", "Form data", "FILE", false, false, null, null, null, null, settings);
            CreateProcessData (processId.Value, "FORM_ARCHIVE", "Form archive", "FILE", false, true, null, null, null, null, settings);
            CreateProcessData (processId.Value, "FORM_DRAFT", "Form draft", "TEXT", false, false, "N", null, null, null, settings);

            // Builds the web application files of the form under the web forms path, from the
            // process data just written.
            var pfm = new ProcessFormManager (processId.Value, myDataAccess, settings);
            pfm.CreateApplication (settings.ApplicationWebFormsPath);

            return processId.Value;
        }
        #endregion


        #region CreateProcessFromXpdl ( public )
        /// <summary>
        /// Creates the process from XPDL, given the XPDL file path or its content.
        /// Note that the file shall not be encoded in UCS2.
        /// Labels are in English.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="folderId">The folder id</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public int CreateProcessFromXpdl (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int? processId, int? folderId, Settings settings)
        {
            // With a processId the XPDL import duplicates that process; without one it creates a
            // new process in the given or named folder.
            return CreateOrUpdateProcessFromXpdl (inputFields, currentUserIdentity, processId, folderId, settings, false);
        }

        /// <summary>
        /// Process update from XPDL.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public int UpdateProcessFromXpdl (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int processId, Settings settings)
        {
            // Merges the XPDL into an existing process; only DEV or TEST processes are accepted.
            return CreateOrUpdateProcessFromXpdl (inputFields, currentUserIdentity, processId, null, settings, true);
        }

        /// <summary>
        /// Creates the or update process from XPDL.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="isUpdateMode">if set to <c>true</c> [is update mode].</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">
        /// The file URI scheme is invalid.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException" />
        /// <exception cref="System.ArgumentException">The specified file URI scheme is not supported.</exception>
        /// <exception cref="System.ArgumentException">The file content in Base64 is invalid.</exception>
        /// <exception cref="System.ArgumentException">An XPDL definition is required.</exception>
        /// <exception cref="System.ArgumentException">An XPDL definition is required.</exception>
        /// <exception cref="System.ArgumentException">The process does not exist.</exception>
        /// <exception cref="System.ArgumentException">A process ID is required.</exception>
        /// <exception cref="System.ArgumentException">The process cannot be updated.</exception>
        /// <exception cref="System.ArgumentException">A process ID is required.</exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        private int CreateOrUpdateProcessFromXpdl (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int? processId, int? folderId, Settings settings, bool isUpdateMode)
        {
            // Stays null unless one of the two input keys supplies a definition.
            string xpdl = null;

            // Validate the XPDL definition...
            if (inputFields.Contains ("xpdlFileUrl"))
            {
                // xpdlFileUrl takes precedence over xpdlFileContent when both keys exist; an empty
                // URL leaves xpdl null and ends in the "definition is required" error.
                var filePath = (string)inputFields["xpdlFileUrl"];

                if (!string.IsNullOrEmpty (filePath))
                {
                    Uri uri;
                    try
                    {
                        // Only absolute URIs parse; a relative path makes the Uri constructor
                        // throw, which is reported as an invalid scheme with the parser's message
                        // appended.
                        uri = new Uri (filePath);
                    }
                    catch (Exception exception)
                    {
                        throw new ArgumentException ("The file URI scheme is invalid. " + exception.Message);
                    }

                    // Only file URIs are read, from their local path as UTF-8; any other scheme is
                    // rejected.
                    if (uri.IsFile)
                    {
                        if (!File.Exists (uri.LocalPath))
                        {
                            throw new FileNotFoundException ("The specified file does not exist.");
                        }

                        using (var streamReader = new StreamReader (uri.LocalPath, Encoding.UTF8))
                        {
                            xpdl = streamReader.ReadToEnd ();
                        }
                    }
                    else
                    {
                        throw new ArgumentException ("The specified file URI scheme is not supported.");
                    }
                }
            }
            else if (inputFields.Contains ("xpdlFileContent"))
            {
                byte[] byteArray;

                try
                {
                    // xpdlFileContent is Base64 text whose bytes are then decoded as UTF-8; a null
                    // value also fails here and is reported as invalid Base64.
                    byteArray = Convert.FromBase64String ((string)inputFields["xpdlFileContent"]);
                }
                catch
                {
                    throw new ArgumentException ("The file content in Base64 is invalid.");
                }

                xpdl = Encoding.UTF8.GetString (byteArray);
            }

            if (string.IsNullOrEmpty (xpdl))
            {
                throw new ArgumentException ("An XPDL definition is required.");
            }

            // Options handed to the XPDL importer. addNewParticipantsAsGlobal,
            // addGlobalParticipantAssociations and useVersionNumber are false unless set to true,
            // while addSelfToParticipant is true unless set to false; labels and settings values
            // travel along.
            Hashtable options = new Hashtable
            {
                { "addNewParticipantsAsGlobal", inputFields.Contains ("addNewParticipantsAsGlobal") && (bool)inputFields["addNewParticipantsAsGlobal"] },
                { "addGlobalParticipantAssociations", inputFields.Contains ("addGlobalParticipantAssociations") && (bool)inputFields["addGlobalParticipantAssociations"] },
                { "addSelfToParticipant", !inputFields.Contains ("addSelfToParticipant") || (bool)inputFields["addSelfToParticipant"] },
                { "useVersionNumber", inputFields.Contains ("useVersionNumber") && (bool)inputFields["useVersionNumber"] },
                { "processDefinition", xpdl },
                { "currentUserIdentity", currentUserIdentity },
                { "labelCollection", GetImportXpdlLabels () },
                { "EngineDataSetPath", settings.EngineDataSetPath },
                { "PortalDefaultProcessDataColumnSize", settings.PortalDefaultProcessDataColumnSize },
                { "AdministrationRestrictNamesToAnsi", settings.AdministrationRestrictNamesToAnsi },
                { "ApplicationDefaultProcessDataFileStorageMethod", settings.ApplicationDefaultProcessDataFileStorageMethod },
                { "ApplicationWebFormsPath", settings.ApplicationWebFormsPath },
                { "Settings", settings }
            };

            // Duplication is inferred as in CreateOrUpdateProcess: not an update, but an ID given.
            var duplicate = !isUpdateMode && processId.HasValue;
            string statusId = null;
            int? version = null;

            if (processId.HasValue)
            {
                // Status and version of the given process decide below whether a merge is allowed
                // and which version is passed on.
                var ds = GetProcess (new[] { "ID_PROCESS_STATUS", "VERSION" }, processId.Value, currentUserIdentity.LanguageCode.ToUpper ());

                // A missing process is reported before the mode is examined, for both duplication
                // and update.
                if (ds.Tables["WFPROCESS"].Rows.Count < 1)
                {
                    throw new ArgumentException ("The process does not exist.");
                }
                var dataRow = ds.Tables["WFPROCESS"].Rows[0];
                statusId = DataAccess.GetStringFieldValue (dataRow, "ID_PROCESS_STATUS");
                version = DataAccess.GetNullableInt32FieldValue (dataRow, "VERSION");
            }

            if (!isUpdateMode)
            {
                // This is a new process...

                if (!duplicate)
                {
                    // An absent folderName key counts as empty; the name is only needed when no
                    // folder ID was given.
                    var folderName = inputFields.Contains ("folderName") ? (string)inputFields["folderName"] : string.Empty;
                    if (!folderId.HasValue)
                    {
                        var foldersManager = new ProcessFoldersManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);

                        if (string.IsNullOrEmpty (folderName))
                        {
                            throw new ArgumentException ("A process folder ID or name is required.");
                        }

                        folderId = foldersManager.GetProcessFolderId (folderName);
                    }

                    // A new process gets the folder ID and name as resolved here.
                    options.Add ("folderId", folderId);
                    options.Add ("folderName", folderName);
                    // newVersionIfExists is true unless the caller passes false.
                    options.Add ("newVersionIfExists", !inputFields.Contains ("newVersionIfExists") || (bool)inputFields["newVersionIfExists"]);
                    // The requested state is passed on unchecked; null when absent.
                    options.Add ("processStatus", inputFields.Contains ("state") ? (string)inputFields["state"] : null);
                    // A given name is encoded the same way as in CreateOrUpdateProcess; null when
                    // no name is supplied.
                    options.Add ("processName", inputFields.Contains ("name") ? Helper.EncodeName ((string)inputFields["name"], true, null, settings.AdministrationRestrictNamesToAnsi) : null);
                }
                else
                {
                    // Duplication passes the source ID with folder -1.
                    options.Add ("processId", processId);
                    options.Add ("folderId", -1);
                }
            }
            else
            {
                // Check process existence...
                if (!processId.HasValue)
                {
                    throw new ArgumentException ("A process ID is required.");
                }
                // Only DEV or TEST processes may be merged; ACTIVE and ARCHIVE ones are refused.
                if (statusId == "TEST" || statusId == "DEV")
                {
                    // Only dev or test process can be updated...
                    options.Add ("processId", processId);
                    options.Add ("isMerge", true);
                    options.Add ("folderId", -1);

                    if (version != null)
                    {
                        // The stored version is passed along only when the process row has one.
                        options.Add ("processVersion", version.Value);
                    }
                }
                else
                {
                    throw new ArgumentException ("The process cannot be updated.");
                }
            }

            var xpdlManager = new ProcessXpdlManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);

            Hashtable resultat;
            try
            {
                // Any failure of the importer is turned into one InvalidOperationException with a
                // fixed message.
                resultat = xpdlManager.ImportProcessCore (options);
            }
            catch
            {
                throw new InvalidOperationException ("The process could not be imported.");
            }

            // The importer's result must contain ID_PROCESS as a boxed int, or the cast throws.
            return (int)resultat["ID_PROCESS"];
        }

        /// <summary>
        /// Gets the labels used by the XPDL import.
        /// </summary>
        /// <returns></returns>
        public static Hashtable GetImportXpdlLabels ()
        {
            // English error texts keyed by name for the XPDL importer; some are fragments that
            // start or end with a space, others carry {0} and {1} placeholders.
            return new Hashtable ()
            {
                {"ProcessXPDLManagerErrorTheApplication", "The application "},
                {"ProcessXPDLManagerErrorUsedByTheProcessWasNotFound", " used by the process was not found"},
                {"ProcessXPDLManagerErrorInsertingDataErrorDetails", "An error occurred while importing the process."},
                {"ProcessXPDLManagerErrorInsertingDataSubprocess", "An error occurred while importing the process.  The sub-process {0} was not found."},
                {"ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable", " was not found."},
                {"ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess", "An error occurred while importing the process.  The parameters of the activity {0} does not match the required parameters of the sub-process {1}"},
                {"ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction", " is not matching the number of parameters for the action "},
                {"ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity", " is not matching the number of parameters for the action "},
                {"ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification", "The participant {0} in the additional notification of action {1} was not defined as process participant!"},
                {"ProcessXPDLManagerErrorXmlNotValidXPDL", "Invalid XPDL file."},
                {"ProcessXPDLManagerErrorVersionNumberTaken", "Process could not be imported. Its version number {0} is already in use."},
                {"ProcessXPDLManagerErrorGlobalParticipantsRights", "Process could not be imported. A process folder manager cannot create global participants."}
            };
        }
        #endregion


        #region CreateProcessData ( public )
        /// <summary>
        /// Creates the process data.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="dataName">Name of the data.</param>
        /// <param name="dataDescription">The data description.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="dataReadonly">if set to <c>true</c> [data readonly].</param>
        /// <param name="dataVisible">if set to <c>true</c> [data visible].</param>
        /// <param name="dataSetValue">The data set value.</param>
        /// <param name="valueContentType">Type of the value content.</param>
        /// <param name="valueDescription">The value description.</param>
        /// <param name="valueExtension">The value extension.</param>
        /// <param name="settings">The settings.</param>
        public void CreateProcessData (int processId, string dataName, string dataDescription, string dataType, bool dataReadonly, bool dataVisible, string dataSetValue, string valueContentType, string valueDescription, string valueExtension, Settings settings)
        {
            // Creates a process data field with its default data set when the name is new for the
            // process, otherwise loads the existing one, and then writes a single value into it if
            // one is given.
            var manager = new ProcessDataManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);
            // Whether files of this process are stored in the database; recorded on a new data set
            // and deciding below where a FILE value goes.
            var isDataStoreInDb = manager.IsProcessRelDataStoreInDatabase (processId);
            DataRow dataSetRow;
            DataSet dataSet;

            // The existence check is by name within the process.
            if (!manager.ProcessDataExists (processId, dataName, -1))
            {
                // Create a new data field...
                dataSet = manager.GetEmptyProcessData ();

                var relDataRow = dataSet.Tables["WFRELDATA"].NewRow ();
                var processReldataRow = dataSet.Tables["WFPROCESS_RELDATA"].NewRow ();
                dataSetRow = dataSet.Tables["WFDATASET"].NewRow ();

                //
                // WFRELDATA
                //
                relDataRow["ID_RELDATA"] = manager.GetNewProcessDataIdentifier ();
                relDataRow["NAME"] = dataName;
                relDataRow["DESCRIPTION"] = dataDescription;
                relDataRow["ID_PROCESS"] = processId;
                relDataRow["ID_DATATYPE"] = dataType;
                relDataRow["FORMAT_STRING"] = DBNull.Value;
                relDataRow["FORMAT_CULTURE"] = DBNull.Value;
                relDataRow["FORMAT_PRECISION"] = DBNull.Value;
                relDataRow["FORMAT_TIMEZONE"] = DBNull.Value;

                //
                // WFPROCESS_RELDATA
                //
                processReldataRow["ID_PROCESS"] = processId;
                processReldataRow["ID_RELDATA"] = relDataRow["ID_RELDATA"];
                // Draws a new data set ID from the WFDATASET.ID_DATASET counter, which increments
                // before reading.
                processReldataRow["ID_DATASET_DEFAULT"] = manager.GetWfCounter ("WFDATASET.ID_DATASET");
                processReldataRow["DIRECTION"] = DBNull.Value;
                processReldataRow["RESTRICT_ALL"] = "N";
                // The field is appended after the existing fields in display order.
                processReldataRow["DISP_ORDER"] = manager.GetNewProcessDataDispOrder (processId);
                processReldataRow["DISP_HOME"] = "N";
                processReldataRow["DISP_LIST"] = "N";
                processReldataRow["DISP_SEARCH"] = "N";
                processReldataRow["DISP_SIZE"] = DBNull.Value;
                processReldataRow["READ_ONLY"] = dataReadonly ? "Y" : "N";
                processReldataRow["VISIBLE"] = dataVisible ? "Y" : "N";

                //
                // WFDATASET
                //
                dataSetRow["ID_DATASET"] = processReldataRow["ID_DATASET_DEFAULT"];
                dataSetRow["ID_DATATYPE"] = dataType;
                dataSetRow["DATE_CREATION"] = DateTime.UtcNow;
                dataSetRow["DATE_UPDATE"] = DateTime.UtcNow;
                dataSetRow["RUNTIME"] = "N";
                dataSetRow["STOREINDB"] = isDataStoreInDb ? "Y" : "N";

                dataSet.Tables["WFRELDATA"].Rows.Add (relDataRow);
                dataSet.Tables["WFPROCESS_RELDATA"].Rows.Add (processReldataRow);
                dataSet.Tables["WFDATASET"].Rows.Add (dataSetRow);

                // The new field is saved first, so its data set exists before a value row refers
                // to it; the final UpdateProcessData call below saves the value.
                manager.UpdateProcessData (dataSet);
            }
            else
            {
                // If the process data already exists...
                var relDataId = manager.GetRelDataId (dataName, processId);
                // The existing field must have its default data set, since Rows[0] is read
                // directly.
                dataSet = manager.GetProcessData (relDataId);
                dataSetRow = dataSet.Tables["WFDATASET"].Rows[0];
            }

            // A null value leaves any stored value untouched. Only value number 1 is written,
            // reusing the first existing value row when there is one.
            if (dataSetValue != null)
            {
                var dataSetValueRow = dataSet.Tables["WFDATASET_VALUE"].Rows.Count == 0 ? dataSet.Tables["WFDATASET_VALUE"].NewRow () : dataSet.Tables["WFDATASET_VALUE"].Rows[0];
                var dataSetId = DataAccess.GetInt32FieldValue (dataSetRow, "ID_DATASET", -1);

                dataSetValueRow["ID_DATASET"] = dataSetId;
                dataSetValueRow["NUM_VALUE"] = 1;
                // Only TEXT and FILE values are handled; for any other type the value row gets
                // only its data set ID and number.
                switch (dataType)
                {
                    case "TEXT":
                        dataSetValueRow["VALUE_TEXT"] = dataSetValue;
                        break;

                    case "FILE":
                        // The file name is <data set id>-1.<extension>: data set 57 with extension
                        // html gives "57-1.html". DuplicateProcessRelatedData recognises this -1
                        // suffix when it renames copied files.
                        var fileName = dataSetRow["ID_DATASET"] + "-1." + valueExtension;
                        dataSetValueRow["VALUE_FILE_NAME"] = fileName;
                        dataSetValueRow["VALUE_FILE_CONTENTTYPE"] = valueContentType;
                        dataSetValueRow["VALUE_FILE_DESCRIPTION"] = valueDescription;
                        dataSetValueRow["VALUE_FILE_DATELASTMODIFIED"] = DateTime.UtcNow;

                        if (isDataStoreInDb)
                        {
                            // Database storage keeps the UTF-8 bytes and their count in the row;
                            // the original path column just repeats the file name.
                            dataSetValueRow["VALUE_FILE_CONTENT"] = new UTF8Encoding ().GetBytes (dataSetValue);
                            dataSetValueRow["VALUE_FILE_SIZE"] = new UTF8Encoding ().GetByteCount (dataSetValue);
                            dataSetValueRow["VALUE_FILE_ORIGINALPATH"] = fileName;
                        }
                        else
                        {
                            // Note that you must not use the File.Create method in this case, because the file header will be truncated...
                            var absPath = new WorkflowDataManager (settings, myDataAccess).GetWorkflowDataFilePath (dataSetId, fileName, DataAccess.GetDateTimeFieldValue (dataSetRow, "DATE_CREATION", DateTime.UtcNow), false, true);

                            // File.WriteAllText with Encoding.UTF8 writes a byte order mark before
                            // the text, so the size read back from the file below is three bytes
                            // larger than the text's byte count: a 100-byte text gives a 103-byte
                            // file.
                            File.WriteAllText (absPath, dataSetValue, Encoding.UTF8);

                            var fileInfo = new FileInfo (absPath);
                            dataSetValueRow["VALUE_FILE_SIZE"] = fileInfo.Length;
                            dataSetValueRow["VALUE_FILE_ORIGINALPATH"] = absPath;
                        }
                        break;
                }

                // The data set's update date is refreshed whenever a value is written.
                dataSetRow["DATE_UPDATE"] = DateTime.UtcNow;

                // A new value row is attached only now, after all its columns are set; an existing
                // row was edited in place.
                if (dataSet.Tables["WFDATASET_VALUE"].Rows.Count == 0)
                {
                    dataSet.Tables["WFDATASET_VALUE"].Rows.Add (dataSetValueRow);
                }
            }

            // Writes the value row together with any other pending changes of the DataSet.
            manager.UpdateProcessData (dataSet);
            dataSet.Dispose ();
        }
        #endregion


        #region DeleteProcess ( public )
        /// <summary>
        /// Deletes the process.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="System.ArgumentException">The process does not exist.</exception>
        /// <exception cref="System.UnauthorizedAccessException"></exception>
        /// <exception cref="System.InvalidOperationException">The process cannot be deleted.</exception>
        public void DeleteProcess (int processId, WorkflowUserIdentity currentUserIdentity, Settings settings)
        {
            // Checks existence, folder permissions and sub-process use before running the full
            // deletion.
            if (!ProcessExists (processId))
            {
                throw new ArgumentException ("The process does not exist.");
            }

            var dataRow = GetProcess (null, processId, currentUserIdentity.LanguageCode).Tables[0].Rows[0];
            // -1 is the folder value used for a process without ID_FOLDER in the membership check
            // below.
            var folderId = DataAccess.GetInt32FieldValue (dataRow, "ID_FOLDER", -1);

            if (!currentUserIdentity.IsAdministrator)
            {
                // A non-administrator must be a process folder manager and a member of the
                // managers of the process's folder.
                if (!currentUserIdentity.IsProcessFolderManager || !currentUserIdentity.IsMemberOfProcessFolderManager (folderId))
                {
                    throw new UnauthorizedAccessException ("Process deletion not authorized.");
                }
            }

            // Deletion is refused while other processes call this one as a sub-process; see
            // IsProcessDeletionAllowed.
            if (!IsProcessDeletionAllowed (processId))
            {
                throw new InvalidOperationException ("The process cannot be deleted.");
            }

            // Deletes with isMerge false, so counters and column preferences of the name also go
            // when this is its last version.
            DeleteProcess (processId, false, settings.ApplicationWebFormsPath, settings, currentUserIdentity);
        }


        /// <summary>
        /// Deletes the process.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="isMerge">if set to <c>true</c> [is merge].</param>
        /// <param name="applicationWebFormsPath">The application web forms path.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="connectedUser">The connected user.</param>
        public void DeleteProcess (int processId, bool isMerge, string applicationWebFormsPath, Settings settings, WorkflowUserIdentity connectedUser)
        {
            // Deletes every request of the process, its built-in web form folder, the counters and
            // preferences of its name (only for the last version and outside a merge), its stored
            // data files and default data sets, and finally its WFPROCESS row.
            int idProcess = processId;
            string idProcessParent = string.Empty;
            string idProcessInst = string.Empty;
            string idStateOpen = string.Empty;
            string idSubstateRunning = string.Empty;
            DateTime dateOpenMin = DateTime.MinValue;
            DateTime dateOpenMax = DateTime.MinValue;
            // Converted exactly as GetProcessInstanceToDelete converts DateTime.MinValue, so both
            // dates compare equal to its minimum and add no date filter.
            dateOpenMin = dateOpenMin.ToUniversalTime ();
            dateOpenMax = dateOpenMax.ToUniversalTime ();

            // With a version other than "ALL" and no id, status or state filter text, this selects
            // every instance of this exact process ID.
            var ds = GetProcessInstanceToDelete (idProcess, idProcessParent, idProcessInst, idStateOpen, idSubstateRunning, dateOpenMin, dateOpenMax);
            var workflowsManager = new WorkflowsManager (settings, myDataAccess);

            // Delete each process instance
            foreach (DataRow dataRow in ds.Tables["WFPROCESS_INST"].Rows)
            {
                // Requests are deleted one by one before this method begins its own transaction,
                // so they are not covered by it.
                workflowsManager.DeleteRequest (DataAccess.GetInt32FieldValue (dataRow, "ID_PROCESS_INST"), connectedUser);
            }

            // Evaluated before the web form folder is removed, while the transaction itself begins
            // only after that removal; file-system changes are not undone by a rollback.
            var isTransactionInitiator = !myDataAccess.IsActiveTransaction;
            try
            {
                // Deletion of web form of process in application web folder...
                if (IsProcessBuiltInForm (processId) && applicationWebFormsPath != null)
                {
                    // The folder is <web forms path>\<name>\V<version>, from
                    // GetProcessWebFormFolder; its parent is the per-name folder shared by all
                    // versions.
                    var processDir = new DirectoryInfo (applicationWebFormsPath + @"\" + GetProcessWebFormFolder (processId));
                    var parentProcessDir = processDir.Parent;

                    if (processDir.Exists)
                    {
                        processDir.Delete (true);

                        // Delete the process folder name if there are no other forms...
                        if (parentProcessDir != null && parentProcessDir.Exists && parentProcessDir.GetDirectories ().Length == 0 && parentProcessDir.GetFiles ().Length == 0)
                        {
                            // The per-name folder is removed only when empty, meaning no other
                            // version still has a form there; Delete(false) is not recursive.
                            parentProcessDir.Delete (false);
                        }
                    }
                }

                if (isTransactionInitiator)
                {
                    myDataAccess.BeginTransaction ();
                }

                // Delete process counter if needed...
                if (CountProcess (processId) == 1 && !isMerge)
                {
                    // Counters and column-order preferences are shared by all versions of a name,
                    // so they are removed only when this is the last version, and never during a
                    // merge.
                    var processName = GetProcessNameFromId (processId);
                    DeleteCounter (processName);

                    var deleteUsersPrefsCmd = "DELETE FROM USERS_PREFS WHERE NAME LIKE @NAME";
                    var deleteUsersPrefsParams = new Hashtable
                                                     {
                                                         { "@NAME", "%." + processName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".COL.ORDER" }
                                                     };
                    // LIKE wildcards in the name are escaped with brackets, as in GetProcess and
                    // GetCounterToDelete, so a name such as "A_B" matches only itself and not
                    // "AxB".
                    myDataAccess.ExecuteNonQuery (deleteUsersPrefsCmd, deleteUsersPrefsParams);
                }

                // RUNTIME 'N' limits the data set deletion to design-time data sets; the same
                // parameter table serves the WFPROCESS delete below.
                var parameters = new Hashtable
                                     {
                                         { "@ID_PROCESS", processId },
                                         { "@RUNTIME", "N" }
                                     };

                // Shares this instance's DataAccess, so its file deletions happen while the
                // transaction begun above is open.
                var dataManager = new WorkflowDataManager (settings, myDataAccess);

                // Delete workflow files in runtime folder...
                var dataSetFilesDataSet = GetProcessDataSetFiles (processId);
                foreach (DataRow dataRow in dataSetFilesDataSet.Tables["WFPROCESS_RELDATA"].Rows)
                {
                    dataManager.DeleteWorkflowDataFile (dataRow);
                }

                var deleteQuery = @"DELETE FROM WFDATASET
WHERE WFDATASET.RUNTIME=@RUNTIME
  AND WFDATASET.ID_DATASET IN (
    SELECT WFPROCESS_RELDATA.ID_DATASET_DEFAULT
    FROM WFPROCESS_RELDATA
    WHERE WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS
    )";
                // Removes the default data sets of the process, selected through its
                // WFPROCESS_RELDATA links.
                myDataAccess.ExecuteNonQuery (deleteQuery, parameters);

                deleteQuery = "DELETE FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
                // The WFPROCESS row itself is deleted last.
                myDataAccess.ExecuteNonQuery (deleteQuery, parameters);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }

                throw;
            }
            finally
            {
                // The instance DataSet is disposed whatever the outcome.
                ds.Dispose ();
            }
        }


        /// <summary>
        /// Deletes the counter.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        public void DeleteCounter (string processName)
        {
            // Deletes the plain, monthly and yearly counters of a process name through a
            // delete-only adapter.
            DbDataAdapter dbDataAdapter = null;
            DataSet updatedData = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                string cmdText = "DELETE FROM WFCOUNTER WHERE ID_COUNTER = @ID_COUNTER";
                dbDataAdapter = myDataAccess.CreateDeleteAdapter (cmdText);
                // GetCounterToDelete leaves out the three system ID counters even if a process had
                // one of their names.
                updatedData = GetCounterToDelete (processName);


                foreach (DataRow dataRow in updatedData.Tables["WFCOUNTER"].Rows)
                {
                    // Rows are only marked here; the DELETE is issued by ExecuteUpdates below.
                    dataRow.Delete ();
                }

                myDataAccess.ExecuteUpdates (dbDataAdapter, updatedData, "WFCOUNTER");

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (dbDataAdapter != null)
                {
                    dbDataAdapter.Dispose ();
                }
                // Both the adapter and the loaded DataSet are released in every case.
                if (updatedData != null)
                {
                    updatedData.Dispose ();
                }
            }
        }
        #endregion


        #region UpdateProcess ( public )
        /// <summary>
        /// Updates the process.
        /// </summary>
        /// <param name="inputFields">The input fields.</param>
        /// <param name="currentUserIdentity">The current user identity.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public int UpdateProcess (Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int processId, int? folderId, Settings settings)
        {
            // Update mode of CreateOrUpdateProcess: the process must exist, and values that are
            // not given are kept from the stored row.
            return CreateOrUpdateProcess (inputFields, currentUserIdentity, processId, folderId, settings, true);
        }
        #endregion


        #region UpdateProcess ( public )
        /// <summary>
        /// Updates the process.
        /// </summary>
        /// <param name="updatedData">The updated data.</param>
        public void UpdateProcess (DataSet updatedData)
        {
            // Saves whichever of WFPROCESS, WFACTIVITY, WFCOUNTER and USERS_PREFS the DataSet
            // contains, in one transaction; CreateOrUpdateProcess uses it both for the main row
            // and for the rename cascade.
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                string cmdText;
                if (updatedData.Tables.Contains ("WFPROCESS"))
                {
                    cmdText = "SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL, RELDATA_STOREINDB, BUILTIN_FORM FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
                    // The process adapter is keyed on ID_PROCESS.
                    keyedList.Add ("WFPROCESS", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("WFACTIVITY"))
                {
                    // Activities are keyed on process and activity ID together.
                    cmdText = "SELECT ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK FROM WFACTIVITY WHERE WFACTIVITY.ID_PROCESS=@ID_PROCESS AND WFACTIVITY.ID_ACTIVITY=@ID_ACTIVITY";
                    keyedList.Add ("WFACTIVITY", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("WFCOUNTER"))
                {
                    cmdText = "SELECT ID_COUNTER, COUNTER_VALUE FROM WFCOUNTER WHERE WFCOUNTER.ID_COUNTER=@ID_COUNTER";
                    // Counters are keyed on their name, ID_COUNTER.
                    keyedList.Add ("WFCOUNTER", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("USERS_PREFS"))
                {
                    // Preferences are keyed on user and name together.
                    cmdText = "SELECT ID_USER, NAME, VALUE FROM USERS_PREFS WHERE USERS_PREFS.ID_USER=@ID_USER AND USERS_PREFS.NAME=@NAME";
                    keyedList.Add ("USERS_PREFS", myDataAccess.CreateAdapter (cmdText, true));
                }

                // All tables present are written in this single call, so a rename across tables
                // succeeds or fails as one when this method owns the transaction.
                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region UpdateDateProcessUpdate
        /// <summary>
        /// Updates the date process update.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="currentUser">The current user.</param>
        public void UpdateDateProcessUpdate (int processId, WorkflowUserIdentity currentUser)
        {
            DbDataAdapter dbDataAdapter = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                // Reloads the process row by ID with all columns and stamps the current UTC time
                // and the user; the read and the write run inside the transaction this method may
                // open.
                var updatedData = GetProcess (processId, null, null, null);

                // The process must exist; for an unknown ID Rows[0] throws and the transaction is
                // rolled back if this method opened it.
                var workflowProcessRow = updatedData.Tables["WFPROCESS"].Rows[0];
                workflowProcessRow["DATE_UPDATE"] = DateTime.UtcNow;
                workflowProcessRow["ID_USER_UPDATE"] = currentUser.UserId;

                var cmdText = @"SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL, RELDATA_STOREINDB FROM 
WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
                dbDataAdapter = myDataAccess.CreateAdapter (cmdText, true);
                // The adapter's column list decides what is written; only DATE_UPDATE and
                // ID_USER_UPDATE were changed in the row.
                myDataAccess.ExecuteUpdates (dbDataAdapter, updatedData, "WFPROCESS");

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (dbDataAdapter != null)
                {
                    dbDataAdapter.Dispose ();
                }
            }
        }
        #endregion


        #region UpdatePrecedingActiveProcess ( public )
        /// <summary>
        /// Updates the preceding active process.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="processName">Name of the process.</param>
        public void UpdatePrecedingActiveProcess (int processId, string processName)
        {
            // After activation, sets every other ACTIVE process with the same name to ARCHIVE,
            // leaving processId as the only ACTIVE version of that name.
            DataSet updatedData = null;
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();



                // Set the statuses to archived for any other active processes...

                KeyedList filterCriteriasCollection = new KeyedList ();

                // These criteria select, through GetProcess, the rows to be archived; the
                // adapter's SELECT below mirrors the same name, status and exclusion.
                FilterCriteriaCollection filterCriteriasForProcess = new FilterCriteriaCollection ();
                filterCriteriasForProcess.Add (new FilterCriteria ("ID_PROCESS", processId, ComparisonOperators.NotEqual));
                filterCriteriasForProcess.Add (new FilterCriteria ("NAME", processName, ComparisonOperators.Equal));   // Just to be safe...
                filterCriteriasForProcess.Add (new FilterCriteria ("ID_PROCESS_STATUS", "ACTIVE", ComparisonOperators.Equal));
                filterCriteriasCollection.Add ("WFPROCESS", filterCriteriasForProcess);

                // The -1 ID does not limit the query, because a WFPROCESS filter is supplied.
                updatedData = GetProcess (-1, null, null, filterCriteriasCollection);

                foreach (DataRow dataRow in updatedData.Tables["WFPROCESS"].Rows)
                {
                    // Only the status column changes, so each row is written back as an update.
                    dataRow["ID_PROCESS_STATUS"] = "ARCHIVE";
                }

                string cmdText = @"SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL, RELDATA_STOREINDB FROM 
WFPROCESS WHERE NAME=@NAME AND ID_PROCESS_STATUS='ACTIVE' AND
	ID_PROCESS<>@ID_PROCESS";
                keyedList.Add ("WFPROCESS", myDataAccess.CreateAdapter (cmdText, true));

                // A single adapter under the table name WFPROCESS, matching the table name
                // GetProcess returns.
                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                // Both the loaded rows and the adapter are released in every case.
                if (updatedData != null)
                {
                    updatedData.Dispose ();
                }
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region UpdateProcessData ( public )
        /// <summary>
        /// Updates the process data.
        /// </summary>
        /// <param name="dataSetProcessData">The data set process data.</param>
        public void UpdateProcessData (DataSet dataSetProcessData)
        {
            // Saves a process data field: WFRELDATA, WFDATASET and WFPROCESS_RELDATA always get
            // adapters, the value and restriction tables only when the DataSet holds them with at
            // least one row.
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                string cmdText = "SELECT ID_RELDATA, NAME, DESCRIPTION, ID_PROCESS, ID_DATATYPE, FORMAT_STRING, FORMAT_CULTURE, FORMAT_PRECISION, FORMAT_TIMEZONE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
                keyedList.Add ("WFRELDATA", myDataAccess.CreateAdapter (cmdText, true));

                cmdText = "SELECT ID_DATASET, ID_DATATYPE, DATE_CREATION, DATE_UPDATE, RUNTIME, STOREINDB FROM WFDATASET WHERE WFDATASET.ID_DATASET=@ID_DATASET";
                keyedList.Add ("WFDATASET", myDataAccess.CreateAdapter (cmdText, true));

                cmdText = "SELECT ID_PROCESS, ID_RELDATA, ID_DATASET_DEFAULT, DIRECTION, RESTRICT_ALL, DISP_ORDER, DISP_HOME, DISP_LIST, DISP_SEARCH, DISP_SIZE, READ_ONLY, VISIBLE FROM WFPROCESS_RELDATA WHERE WFPROCESS_RELDATA.ID_RELDATA=@ID_RELDATA AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
                keyedList.Add ("WFPROCESS_RELDATA", myDataAccess.CreateAdapter (cmdText, true));

                // A value table that exists but is empty gets no adapter.
                if (dataSetProcessData.Tables.Contains ("WFDATASET_VALUE") && dataSetProcessData.Tables["WFDATASET_VALUE"].Rows.Count > 0)
                {
                    cmdText = "SELECT ID_DATASET, NUM_VALUE, VALUE_TEXT, VALUE_DATETIME, VALUE_NUMERIC, VALUE_FILE_NAME, VALUE_FILE_SIZE, VALUE_FILE_CONTENTTYPE, VALUE_FILE_DESCRIPTION, VALUE_FILE_ORIGINALPATH, VALUE_FILE_DATELASTMODIFIED, VALUE_FILE_CONTENT FROM WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET";
                    keyedList.Add ("WFDATASET_VALUE", myDataAccess.CreateAdapter (cmdText, true));
                }
                // Field restrictions by participant are keyed on process, field and participant.
                if (dataSetProcessData.Tables.Contains ("WFPROCESS_RELDATA_RESTRICT") && dataSetProcessData.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
                {
                    cmdText = "SELECT ID_PROCESS, ID_RELDATA, ID_PARTICIPANT FROM WFPROCESS_RELDATA_RESTRICT WHERE WFPROCESS_RELDATA_RESTRICT.ID_RELDATA=@ID_RELDATA AND WFPROCESS_RELDATA_RESTRICT.ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFPROCESS_RELDATA_RESTRICT", myDataAccess.CreateAdapter (cmdText, true));
                }

                // All field tables are written in one call, so definition, data set and value
                // succeed or fail together when this method owns the transaction.
                myDataAccess.ExecuteUpdates (keyedList, dataSetProcessData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region UpdateActivity ( public )
        /// <summary>
        /// Updates the activity.
        /// </summary>
        /// <param name="updatedData">The updated data.</param>
        public void UpdateActivity (DataSet updatedData)
        {
            // Saves an activity and, when present with rows, its parameters and notifications, in
            // one transaction.
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                // The activity adapter is keyed on activity and process ID together.
                string cmdText = "SELECT ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK FROM WFACTIVITY WHERE ID_ACTIVITY=@ID_ACTIVITY AND ID_PROCESS=@ID_PROCESS";
                keyedList.Add ("WFACTIVITY", myDataAccess.CreateAdapter (cmdText, true));

                // Parameter and notification tables get an adapter only when they contain rows.
                if (updatedData.Tables.Contains ("WFACTIVITY_PARAM") && updatedData.Tables["WFACTIVITY_PARAM"].Rows.Count > 0)
                {
                    cmdText = "SELECT ID_PROCESS, ID_ACTIVITY, PARAM, DIRECTION, MAPTO, ID_RELDATA, VALUE_TEXT, ID_RELDATA_DEFAULT, PARAM_LANG FROM WFACTIVITY_PARAM WHERE WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY AND WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFACTIVITY_PARAM", myDataAccess.CreateAdapter (cmdText, true));
                }
                if (updatedData.Tables.Contains ("WFACTIVITY_NOTIFY") && updatedData.Tables["WFACTIVITY_NOTIFY"].Rows.Count > 0)
                {
                    cmdText = "SELECT ID_PROCESS, ID_ACTIVITY, NUM_NOTIFY, MAPTO, ID_NOTIFY_TYPE, ID_PARTICIPANT, ID_PROCESS_NOTIFY, ID_ACTIVITY_NOTIFY, EMAILS_ADDR, CONDITION, ID_RELDATA, ID_RELDATA_TEMPLATE, CONDITION_LANG FROM WFACTIVITY_NOTIFY WHERE WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY AND WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFACTIVITY_NOTIFY", myDataAccess.CreateAdapter (cmdText, true));
                }

                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region UpdateProcessTransition ( public )
        /// <summary>
        /// Updates the process transition.
        /// </summary>
        /// <param name="updatedData">The updated data.</param>
        public void UpdateProcessTransition (DataSet updatedData)
        {
            KeyedList keyedList = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                keyedList = new KeyedList ();

                // Transitions are saved only when the DataSet contains them; their adapter selects
                // by ID_PROCESS alone.
                if (updatedData.Tables.Contains ("WFPROCESS_TRANSITION"))
                {
                    string cmdText = "SELECT ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, CONDITION, CONDITION_LANG, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS";
                    keyedList.Add ("WFPROCESS_TRANSITION", myDataAccess.CreateAdapter (cmdText, true));
                }

                // When the DataSet has no transition table, the keyed list is empty and is still
                // handed to ExecuteUpdates.
                myDataAccess.ExecuteUpdates (keyedList, updatedData);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (keyedList != null)
                {
                    foreach (object dataAdapter in keyedList.Values)
                    {
                        ((DbDataAdapter)dataAdapter).Dispose ();
                    }
                }
            }
        }
        #endregion


        #region UpdateProcessDataStorageMethod ( public )
        /// <summary>
        /// Updates the process data storage method.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="isDatabaseFileStorage">if set to <c>true</c> [is database file storage].</param>
        public void UpdateProcessDataStorageMethod (int processId, bool isDatabaseFileStorage)
        {
            // Sets the storage flag on every default data set of the process; no file is moved
            // here.
            var isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                // UPDATE with a FROM join is SQL Server syntax. CreateOrUpdateProcess calls this
                // only when IsProcessDataStorageChangeAllowed found no FILE values, so there is no
                // stored file to move.
                string cmdText = "UPDATE WFDATASET SET STOREINDB = @STOREINDB FROM WFDATASET,WFPROCESS_RELDATA WHERE WFDATASET.ID_DATASET = WFPROCESS_RELDATA.ID_DATASET_DEFAULT \r\n" + "  AND (WFPROCESS_RELDATA.ID_PROCESS = @ID_PROCESS)";
                var parameters = new Hashtable
                                     {
                                         { "@ID_PROCESS", processId },
                                         { "@STOREINDB", isDatabaseFileStorage ? "Y" : "N" }
                                     };
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
        }
        #endregion


        #region AddProcessCounter ( public )
        /// <summary>
        /// Adds the process counters (global, month and year).
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        public void AddProcessCounter (string processName)
        {
            // Inserts three counters at 0 for a new process name: the plain name,
            // name.MONTH.<current UTC month> and name.YEAR.<current UTC year>.
            DbDataAdapter dbDataAdapter = null;
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                string cmdText = "INSERT INTO WFCOUNTER (ID_COUNTER, COUNTER_VALUE) VALUES (@ID_COUNTER, @COUNTER_VALUE)";
                // An insert-only adapter: every row in the DataSet is new.
                dbDataAdapter = myDataAccess.CreateInsertAdapter (cmdText);

                // GetEmptyCounter supplies the WFCOUNTER schema to hold the new rows.
                DataSet dsCounter = GetEmptyCounter ();

                DataRow dataRow = dsCounter.Tables["WFCOUNTER"].NewRow ();
                dataRow["ID_COUNTER"] = processName;
                dataRow["COUNTER_VALUE"] = 0;
                dsCounter.Tables["WFCOUNTER"].Rows.Add (dataRow);

                dataRow = dsCounter.Tables["WFCOUNTER"].NewRow ();
                // The month number has no leading zero: April gives "Leave.MONTH.4" for a process
                // named "Leave".
                dataRow["ID_COUNTER"] = processName + ".MONTH." + DateTime.UtcNow.Month.ToString ();
                dataRow["COUNTER_VALUE"] = 0;
                dsCounter.Tables["WFCOUNTER"].Rows.Add (dataRow);

                dataRow = dsCounter.Tables["WFCOUNTER"].NewRow ();
                dataRow["ID_COUNTER"] = processName + ".YEAR." + DateTime.UtcNow.Year.ToString ();
                dataRow["COUNTER_VALUE"] = 0;
                dsCounter.Tables["WFCOUNTER"].Rows.Add (dataRow);

                // The three counters are inserted in one call, so they are all created or none
                // when this method owns the transaction.
                myDataAccess.ExecuteUpdates (dbDataAdapter, dsCounter, "WFCOUNTER");

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
            finally
            {
                if (dbDataAdapter != null)
                {
                    dbDataAdapter.Dispose ();
                }
            }
        }
        #endregion


        #region ActiveProcessExists ( public )
        /// <summary>
        /// Determines whether another active version of the process exists.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool ActiveProcessExists (int processId)
        {
            // Counts ACTIVE versions that share the name of processId, excluding processId itself.
            string cmdText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE NAME=(SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS) AND ID_PROCESS_STATUS='ACTIVE' AND ID_PROCESS<>@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region Transactions ( public )
        /// <summary>
        /// Begins a transaction if none is active.
        /// </summary>
        public void BeginTransaction ()
        {
            // Lets a caller group several calls into one transaction: while it is open, each write
            // method here sees IsActiveTransaction and leaves commit and rollback to the caller.
            if (!myDataAccess.IsActiveTransaction)
            {
                myDataAccess.BeginTransaction ();
            }
        }

        /// <summary>
        /// Commits the active transaction.
        /// </summary>
        public void CommitTransaction ()
        {
            // Does nothing when no transaction is open.
            if (myDataAccess.IsActiveTransaction)
            {
                myDataAccess.CommitTransaction ();
            }
        }

        /// <summary>
        /// Rolls back the active transaction.
        /// </summary>
        public void RollBackTransaction ()
        {
            // Does nothing when no transaction is open; the write methods roll back on their own
            // only the transactions they began.
            if (myDataAccess.IsActiveTransaction)
            {
                myDataAccess.RollbackTransaction ();
            }
        }
        #endregion


        #region CountProcessCounter ( public )
        /// <summary>
        /// Counts the process counters.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public int CountProcessCounter (string processName)
        {
            // Checks only the counter with the plain name, not its month or year variants.
            string cmdText = "SELECT COUNT(ID_COUNTER) FROM WFCOUNTER WHERE ID_COUNTER=@ID_COUNTER";
            var parameters = new Hashtable
                                 {
                                     { "@ID_COUNTER", processName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region CountProcessInstances ( public )
        /// <summary>
        /// Counts the process instances.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public int CountProcessInstances (int processId)
        {
            // Counts requests of this exact process ID in any state.
            string cmdText = "SELECT COUNT(WFPROCESS_INST.ID_PROCESS_INST) FROM WFPROCESS_INST WHERE WFPROCESS_INST.ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region CountProcess ( public )
        /// <summary>
        /// Counts the process versions having the same name as the given process.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public int CountProcess (int processId)
        {
            // Counts every version with the name of processId, itself included; DeleteProcess
            // treats 1 as the last version. An unknown ID makes the subquery yield no name, so
            // nothing matches.
            string cmdText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE NAME=(SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS)";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);
        }
        #endregion


        #region CountProcessCopy ( public )
        /// <summary>
        /// Gets the next copy number of the process.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public int CountProcessCopy (string processName)
        {
            // LIKE treats % and _ as wildcards, so "COPY%_Leave" matches names such as
            // "COPY_1_Leave" or "COPY 2_Leave"; two such copies give 3.
            string cmdText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE NAME LIKE @PROCESSNAME";
            var parameters = new Hashtable
                                 {
                                     { "@PROCESSNAME", "COPY%_" + processName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) + 1;
        }
        #endregion


        #region DuplicateProcessRelatedData ( public )
        /// <summary>
        /// Duplicates the data related to a process (categories, actions, participants, transitions and data).
        /// </summary>
        /// <param name="processId">The new process id.</param>
        /// <param name="oldProcessId">The old process id.</param>
        /// <param name="settings">The settings.</param>
        public void DuplicateProcessRelatedData (int processId, int oldProcessId, Settings settings)
        {
            // Copies rows of the source process onto the new ID with INSERT ... SELECT statements,
            // in an order where each step can use rows copied before it: categories, activities
            // with notifications and parameters, participants, transitions and process data, each
            // followed by updates that point copied references at the new IDs.
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                var dataManager = new WorkflowDataManager (settings, myDataAccess);
                // One parameter table serves every statement. Later keys are added once with
                // placeholder values and then reassigned per row, because Hashtable.Add throws on
                // an existing key.
                var parameters = new Hashtable
                                     {
                                         { "@ID_PROCESS", processId },
                                         { "@ID_OLDPROCESS", oldProcessId }
                                     };

                // Categories
                string cmdText = "INSERT INTO WFPROCESS_CATEGORY(ID_PROCESS,ID_CATEGORY) SELECT @ID_PROCESS,ID_CATEGORY FROM WFPROCESS_CATEGORY WHERE ID_PROCESS=@ID_OLDPROCESS";
                // Category links are copied with the new process ID.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                // Activities
                DataSet dsActivities = GetActivity (oldProcessId, null, false);
                parameters.Add ("@ID_ACTIVITY", string.Empty);
                foreach (DataRow dataRow in dsActivities.Tables["WFACTIVITY"].Rows)
                {
                    // The placeholder added just above is replaced with the current activity's ID.
                    parameters["@ID_ACTIVITY"] = DataAccess.GetInt32FieldValue (dataRow, "ID_ACTIVITY", -1);

                    cmdText = "INSERT INTO WFACTIVITY(ID_PROCESS,ID_ACTIVITY,NAME,DESCRIPTION,ID_PARTICIPANT,ID_APPLICATION,ID_ACTIVITY_TYPE,HELP,HELP_LINK,HELP_MAIL,LIMIT,ID_DURATION_UNIT,DURATION_WORKHOUR,ID_ASSIGN_TYPE,ID_PROCESS_ASSIGN_AS,ID_ACTIVITY_ASSIGN_AS,DISP_ORDER,VISIBLE,ID_PROCESS_ASSIGN,ID_RELDATA_ASSIGN,ID_RELDATA_LIMIT,OVERDUE_DURATION,OVERDUE_DURATION_UNIT,NOTIFY_ASSIGN_TODO,NOTIFY_TODO,NOTIFY_DELAY,NOTIFY_CANCEL_ASSIGN,NOTIFY_ERROR_ASSIGN,ID_EXEC_TYPE,SUBPROCESS,SUBPROCESS_VERSION,COMPLETE_ASYNC,SKIP_FIRST_DELAY,DIRECT_LOOP_HISTORY,SPLIT,ID_ACTIVITY_BLOCK) SELECT @ID_PROCESS,ID_ACTIVITY,NAME,DESCRIPTION,ID_PARTICIPANT,ID_APPLICATION,ID_ACTIVITY_TYPE,HELP,HELP_LINK,HELP_MAIL,LIMIT,ID_DURATION_UNIT,DURATION_WORKHOUR,ID_ASSIGN_TYPE,ID_PROCESS_ASSIGN_AS,ID_ACTIVITY_ASSIGN_AS,DISP_ORDER,VISIBLE,ID_PROCESS_ASSIGN,ID_RELDATA_ASSIGN,ID_RELDATA_LIMIT,OVERDUE_DURATION,OVERDUE_DURATION_UNIT,NOTIFY_ASSIGN_TODO,NOTIFY_TODO,NOTIFY_DELAY,NOTIFY_CANCEL_ASSIGN,NOTIFY_ERROR_ASSIGN,ID_EXEC_TYPE,SUBPROCESS,SUBPROCESS_VERSION,COMPLETE_ASYNC,SKIP_FIRST_DELAY,DIRECT_LOOP_HISTORY,SPLIT,ID_ACTIVITY_BLOCK FROM WFACTIVITY WHERE ID_PROCESS=@ID_OLDPROCESS AND ID_ACTIVITY= @ID_ACTIVITY";
                    // Activity IDs are kept, so transitions and references between activities stay
                    // valid once only the process ID is swapped.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "INSERT INTO WFACTIVITY_NOTIFY(ID_PROCESS,ID_ACTIVITY,NUM_NOTIFY,MAPTO,ID_PARTICIPANT,ID_PROCESS_NOTIFY,ID_ACTIVITY_NOTIFY,EMAILS_ADDR,ID_NOTIFY_TYPE,CONDITION,CONDITION_LANG,ID_RELDATA,ID_RELDATA_TEMPLATE) SELECT @ID_PROCESS,ID_ACTIVITY,NUM_NOTIFY,MAPTO,ID_PARTICIPANT,ID_PROCESS_NOTIFY,ID_ACTIVITY_NOTIFY,EMAILS_ADDR,ID_NOTIFY_TYPE,CONDITION,CONDITION_LANG,ID_RELDATA,ID_RELDATA_TEMPLATE FROM WFACTIVITY_NOTIFY WHERE WFACTIVITY_NOTIFY.ID_PROCESS=@ID_OLDPROCESS AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY";
                    // The activity's notifications are copied with the same numbers.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "INSERT INTO WFACTIVITY_PARAM(ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG) SELECT @ID_PROCESS,ID_ACTIVITY,PARAM,DIRECTION,MAPTO,ID_RELDATA,VALUE_TEXT,ID_RELDATA_DEFAULT,PARAM_LANG FROM WFACTIVITY_PARAM WHERE WFACTIVITY_PARAM.ID_PROCESS=@ID_OLDPROCESS AND WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY";
                    // The activity's parameters are copied as they are; their data field IDs are
                    // changed later, once the fields are copied.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);
                }

                cmdText = "UPDATE WFACTIVITY SET ID_PROCESS_ASSIGN_AS=@ID_PROCESS WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY_ASSIGN_AS IS NOT NULL";
                // Assignments that name an activity now name the new process, since activity IDs
                // were kept.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                cmdText = "UPDATE WFACTIVITY_NOTIFY SET ID_PROCESS_NOTIFY=@ID_PROCESS WHERE ID_PROCESS=@ID_PROCESS AND MAPTO='ACTIVITY'";
                // Notifications mapped to an activity are pointed at the new process in the same
                // way.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                // Global participants
                cmdText = "INSERT INTO WFPROCESS_PARTICIPANT(ID_PROCESS,ID_PARTICIPANT,ID_PARTICIPANT_ROLE,VIEW_GRAPHICS,ACCESS_ALL_REQUESTS,REASSIGN_ACTION,CANCEL_REQUEST,VIEW_STATISTICS,SUPERVISOR_ACCESSRIGHTS,DATASOURCE_QUERY,DISP_ORDER,COMMENTS_PERMISSIONS) SELECT @ID_PROCESS,WFPROCESS_PARTICIPANT.ID_PARTICIPANT,ID_PARTICIPANT_ROLE,VIEW_GRAPHICS,ACCESS_ALL_REQUESTS,REASSIGN_ACTION,CANCEL_REQUEST,VIEW_STATISTICS,SUPERVISOR_ACCESSRIGHTS,DATASOURCE_QUERY,DISP_ORDER,COMMENTS_PERMISSIONS FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_OLDPROCESS AND GLOBAL_SCOPE='Y'";
                // Global participants are shared, so only their link rows with rights are copied.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                // Process participants
                DataSet dsParticipants = GetProcessParticipants (oldProcessId);
                parameters.Add ("@ID_PARTICIPANT", string.Empty);
                parameters.Add ("@MAX_ID_PARTICIPANT", string.Empty);
                foreach (DataRow dataRow in dsParticipants.Tables["WFPROCESS_PARTICIPANT"].Rows)
                {
                    parameters["@ID_PARTICIPANT"] = DataAccess.GetInt32FieldValue (dataRow, "ID_PARTICIPANT", -1);

                    // The new ID is MAX+1, so the row inserted here becomes the highest
                    // ID_PARTICIPANT, which the next two statements find again as
                    // MAX(ID_PARTICIPANT).
                    cmdText = "INSERT INTO WFPARTICIPANT(ID_PARTICIPANT,NAME,DESCRIPTION,GLOBAL_SCOPE,ID_PROCESS,ID_PARTICIPANT_TYPE) SELECT " + GetNewProcessParticipantIdentifier ().ToString () + ",NAME,DESCRIPTION,GLOBAL_SCOPE,@ID_PROCESS,ID_PARTICIPANT_TYPE FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // The link row and its rights are copied for the participant just inserted.
                    cmdText = "INSERT INTO WFPROCESS_PARTICIPANT(ID_PROCESS,ID_PARTICIPANT,ID_PARTICIPANT_ROLE,VIEW_GRAPHICS,ACCESS_ALL_REQUESTS,REASSIGN_ACTION,CANCEL_REQUEST,VIEW_STATISTICS,SUPERVISOR_ACCESSRIGHTS,DATASOURCE_QUERY,DISP_ORDER,COMMENTS_PERMISSIONS) SELECT @ID_PROCESS,(SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT),ID_PARTICIPANT_ROLE,VIEW_GRAPHICS,ACCESS_ALL_REQUESTS,REASSIGN_ACTION,CANCEL_REQUEST,VIEW_STATISTICS,SUPERVISOR_ACCESSRIGHTS,DATASOURCE_QUERY,DISP_ORDER,COMMENTS_PERMISSIONS FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // Mapping rows follow the participant to its new ID.
                    cmdText = "INSERT INTO WFPARTICIPANT_MAPTO(ID_PARTICIPANT,NUM_MAPTO,MAPTO,ID_DIRECTORY,ID_GROUP,ID_USER,COORDINATOR) SELECT (SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT),NUM_MAPTO,MAPTO,ID_DIRECTORY,ID_GROUP,ID_USER,COORDINATOR FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // Reads the new ID back so activities and notifications of the new process
                    // that still name the old participant can be repointed: with old participant 7
                    // copied as 42, ID_PARTICIPANT 7 becomes 42.
                    parameters["@MAX_ID_PARTICIPANT"] = DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar ("SELECT MAX(ID_PARTICIPANT) FROM WFPARTICIPANT"), 0);

                    cmdText = "UPDATE WFACTIVITY SET ID_PARTICIPANT=@MAX_ID_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY_NOTIFY SET ID_PARTICIPANT=@MAX_ID_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);
                }

                // Transitions
                cmdText = "INSERT INTO WFPROCESS_TRANSITION(ID_PROCESS,ID_TRANSITION,ID_PROCESS_FROM,ID_ACTIVITY_FROM,ID_PROCESS_TO,ID_ACTIVITY_TO,CONDITION,CONDITION_LANG,ID_CONDITION_TYPE,ID_EXCEPTION_TYPE) SELECT @ID_PROCESS,ID_TRANSITION,ID_PROCESS_FROM,ID_ACTIVITY_FROM,ID_PROCESS_TO,ID_ACTIVITY_TO,CONDITION,CONDITION_LANG,ID_CONDITION_TYPE,ID_EXCEPTION_TYPE FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_OLDPROCESS";
                // Transitions are copied with their IDs and conditions; the process IDs inside
                // them are replaced next.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                cmdText = "UPDATE WFPROCESS_TRANSITION SET ID_PROCESS_FROM=@ID_PROCESS WHERE ID_PROCESS=@ID_PROCESS AND ID_PROCESS_FROM IS NOT NULL";
                // Both ends of each copied transition are pointed at the new process, since
                // activity IDs were kept.
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                cmdText = "UPDATE WFPROCESS_TRANSITION SET ID_PROCESS_TO=@ID_PROCESS WHERE ID_PROCESS=@ID_PROCESS AND ID_PROCESS_TO IS NOT NULL";
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                // Process data
                DataSet dsProcessData = GetProcessDataset (oldProcessId);
                // All copied data sets receive the same creation and update time.
                parameters.Add ("@DATE_CREATION", DateTime.UtcNow);
                parameters.Add ("@DATE_UPDATE", DateTime.UtcNow);
                parameters.Add ("@ID_RELDATA", string.Empty);
                parameters.Add ("@ID_DATASET_DEFAULT", string.Empty);
                parameters.Add ("@DIRECTION", string.Empty);
                parameters.Add ("@TEMP", string.Empty);
                parameters.Add ("@ID_NEWDATA", string.Empty);
                parameters.Add ("@MAX_ID_RELDATA", string.Empty);
                parameters.Add ("@ID_DATASET", string.Empty);
                foreach (DataRow dataRow in dsProcessData.Tables["WFPROCESS_RELDATA"].Rows)
                {
                    // Each default data set gets a fresh ID from the WFDATASET.ID_DATASET counter.
                    int newDataSetId = GetWfCounter ("WFDATASET.ID_DATASET");
                    int oldDataSetId = DataAccess.GetInt32FieldValue (dataRow, "ID_DATASET_DEFAULT", -1);
                    parameters["@TEMP"] = newDataSetId;
                    parameters["@ID_DATASET"] = oldDataSetId;

                    cmdText = "INSERT INTO WFDATASET(ID_DATASET,ID_DATATYPE,DATE_CREATION,DATE_UPDATE,RUNTIME,STOREINDB) SELECT @TEMP,ID_DATATYPE,@DATE_CREATION,@DATE_UPDATE,RUNTIME,STOREINDB FROM WFDATASET WHERE ID_DATASET=@ID_DATASET";
                    // The data set is copied under its new ID with its type, runtime flag and
                    // storage flag.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "INSERT INTO WFDATASET_VALUE(ID_DATASET,NUM_VALUE,VALUE_TEXT,VALUE_DATETIME,VALUE_NUMERIC,VALUE_FILE_NAME,VALUE_FILE_SIZE,VALUE_FILE_CONTENTTYPE,VALUE_FILE_DESCRIPTION,VALUE_FILE_ORIGINALPATH,VALUE_FILE_DATELASTMODIFIED,VALUE_FILE_CONTENT) SELECT @TEMP,NUM_VALUE,VALUE_TEXT,VALUE_DATETIME,VALUE_NUMERIC,VALUE_FILE_NAME,VALUE_FILE_SIZE,VALUE_FILE_CONTENTTYPE,VALUE_FILE_DESCRIPTION,VALUE_FILE_ORIGINALPATH,VALUE_FILE_DATELASTMODIFIED,VALUE_FILE_CONTENT FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET";
                    // Every value of the data set is copied, including file content stored in the
                    // database.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "SELECT WFDATASET.STOREINDB, WFDATASET_VALUE.NUM_VALUE, WFDATASET_VALUE.VALUE_FILE_NAME FROM WFDATASET, WFDATASET_VALUE WHERE WFDATASET.ID_DATASET=WFDATASET_VALUE.ID_DATASET AND WFDATASET.ID_DATATYPE='FILE' AND WFDATASET.ID_DATASET=@ID_DATASET";
                    // Looks for a FILE data set of the source with a value row; other types skip
                    // the file handling.
                    DataSet dsFile = myDataAccess.ExecuteQuery (cmdText, parameters, "WFDATASET");

                    if (dsFile.Tables["WFDATASET"].Rows.Count > 0)
                    {
                        // The highest data set ID is treated as the copy just inserted.
                        int maxDataSetId = DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar ("SELECT MAX(ID_DATASET) FROM WFDATASET"), 0);

                        // Copy the file when it is stored on the file system...
                        if (DataAccess.GetStringFieldValue (dsFile.Tables["WFDATASET"].Rows[0], "STOREINDB", "N") == "N")
                        {
                            // Copies the physical file to the path of the new data set,
                            // overwriting any file already there; when the source file is absent
                            // nothing is copied.
                            string newFilePath = dataManager.GetWorkflowDataFilePath (maxDataSetId, true);
                            string oldFilePath = dataManager.GetWorkflowDataFilePath (oldDataSetId, true);
                            if (File.Exists (oldFilePath))
                            {
                                File.Copy (oldFilePath, newFilePath, true);
                            }
                        }

                        string fileName = DataAccess.GetStringFieldValue (dsFile.Tables["WFDATASET"].Rows[0], "VALUE_FILE_NAME", string.Empty);
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension (fileName);
                        // Names ending in -1, as CreateProcessData writes them, are renamed to the
                        // new ID: "57-1.html" copied to data set 90 becomes "90-1.html". An empty
                        // name also takes the new pattern, and any other name is kept.
                        if (string.IsNullOrEmpty (fileNameWithoutExtension) || fileNameWithoutExtension.EndsWith ("-1"))
                        {
                            // @ID_DATASET is overwritten here; it is set again from the next row
                            // at the top of the loop.
                            parameters["@ID_DATASET"] = maxDataSetId;
                            parameters["@VALUE_FILE_NAME"] = maxDataSetId + "-1" + Path.GetExtension (fileName);
                            myDataAccess.ExecuteNonQuery ("UPDATE WFDATASET_VALUE SET VALUE_FILE_NAME=@VALUE_FILE_NAME WHERE ID_DATASET=@ID_DATASET", parameters);
                        }
                    }

                    dsFile.Dispose ();

                    // The new field ID is MAX(ID_RELDATA)+1, so the field inserted next becomes
                    // the highest ID that the following statements read back.
                    int newDataId = GetNewProcessDataIdentifier ();
                    parameters["@ID_NEWDATA"] = newDataId;
                    parameters["@ID_RELDATA"] = DataAccess.GetInt32FieldValue (dataRow, "ID_RELDATA", -1);

                    cmdText = "INSERT INTO WFRELDATA(ID_RELDATA,NAME,DESCRIPTION,ID_PROCESS,ID_DATATYPE,FORMAT_STRING,FORMAT_CULTURE,FORMAT_PRECISION,FORMAT_TIMEZONE) SELECT @ID_NEWDATA,NAME,DESCRIPTION,@ID_PROCESS,ID_DATATYPE,FORMAT_STRING,FORMAT_CULTURE,FORMAT_PRECISION,FORMAT_TIMEZONE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // Used together with the field ID to find the exact source link row.
                    parameters["@ID_DATASET_DEFAULT"] = DataAccess.GetInt32FieldValue (dataRow, "ID_DATASET_DEFAULT", -1);

                    cmdText = "INSERT INTO WFPROCESS_RELDATA(ID_PROCESS,ID_RELDATA,ID_DATASET_DEFAULT,DIRECTION,RESTRICT_ALL,DISP_ORDER,VISIBLE,DISP_SEARCH,DISP_LIST,DISP_HOME,DISP_SIZE,READ_ONLY) SELECT @ID_PROCESS,(SELECT MAX(ID_RELDATA) FROM WFRELDATA),(SELECT MAX(ID_DATASET) FROM WFDATASET),DIRECTION,RESTRICT_ALL,DISP_ORDER,VISIBLE,DISP_SEARCH,DISP_LIST,DISP_HOME,DISP_SIZE,READ_ONLY FROM WFPROCESS_RELDATA WHERE ID_PROCESS=@ID_OLDPROCESS AND ID_RELDATA=@ID_RELDATA AND ID_DATASET_DEFAULT=@ID_DATASET_DEFAULT";
                    // The link row refers to the field and data set just inserted through their
                    // MAX values.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // Field restrictions are copied by participant name: each restricted
                    // participant of the source is replaced by the participant of the new process
                    // with the same name. It runs after the participant copy, so the names resolve
                    // among the new process's participants.
                    cmdText = @"INSERT INTO WFPROCESS_RELDATA_RESTRICT(ID_PROCESS,ID_RELDATA,ID_PARTICIPANT)
SELECT @ID_PROCESS,@ID_NEWDATA,(SELECT WFPARTICIPANT.ID_PARTICIPANT
                                FROM WFPROCESS_PARTICIPANT,WFPARTICIPANT
                                WHERE WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS
                                  AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT
                                  AND WFPARTICIPANT.NAME=(SELECT NAME
                                                          FROM WFPARTICIPANT
                                                          WHERE ID_PARTICIPANT=WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT))
FROM WFPROCESS_RELDATA_RESTRICT
WHERE ID_PROCESS=@ID_OLDPROCESS AND ID_RELDATA=@ID_RELDATA";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    // The new field ID read back; parameters, limits, assignments and
                    // notifications of the new process that still refer to the old field are
                    // pointed at it.
                    parameters["@MAX_ID_RELDATA"] = DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar ("SELECT MAX(ID_RELDATA) FROM WFRELDATA"), 0);

                    cmdText = "UPDATE WFACTIVITY_PARAM SET ID_RELDATA=@MAX_ID_RELDATA WHERE ID_RELDATA=@ID_RELDATA AND ID_PROCESS=@ID_PROCESS";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY_PARAM SET ID_RELDATA_DEFAULT=@MAX_ID_RELDATA WHERE ID_RELDATA_DEFAULT=@ID_RELDATA AND ID_PROCESS=@ID_PROCESS";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY SET ID_RELDATA_LIMIT=@MAX_ID_RELDATA WHERE ID_RELDATA_LIMIT=@ID_RELDATA AND ID_PROCESS= @ID_PROCESS";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY SET ID_RELDATA_ASSIGN=@MAX_ID_RELDATA,ID_PROCESS_ASSIGN= @ID_PROCESS WHERE ID_RELDATA_ASSIGN=@ID_RELDATA AND ID_PROCESS= @ID_PROCESS";
                    // An assignment taken from a field also gets the new process as
                    // ID_PROCESS_ASSIGN.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY_NOTIFY SET ID_RELDATA=@MAX_ID_RELDATA WHERE ID_RELDATA=@ID_RELDATA AND ID_PROCESS= @ID_PROCESS";
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);

                    cmdText = "UPDATE WFACTIVITY_NOTIFY SET ID_RELDATA_TEMPLATE=@MAX_ID_RELDATA WHERE ID_RELDATA_TEMPLATE=@ID_RELDATA AND ID_PROCESS= @ID_PROCESS";
                    // Notification templates stored in a field follow it to the new ID.
                    myDataAccess.ExecuteNonQuery (cmdText, parameters);
                }

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }
        }
        #endregion


        #region GetProcessStatus ( public )
        /// <summary>
        /// Gets the process status.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public string GetProcessStatus (int processId)
        {
            // IDs of zero or below return null without a query.
            if (processId <= 0)
            {
                return null;
            }

            string cmdText = "SELECT ID_PROCESS_STATUS FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            // null is also given as the default for the lookup.
            return DataAccess.GetStringFieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), (string)null);
        }

        /// <summary>
        /// Gets the process statuses.
        /// </summary>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="filterCriterias">The filter criterias.</param>
        /// <returns></returns>
        public DataSet GetProcessStatus (string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();

            // Null selects every status column; otherwise the listed names are passed to
            // BuildSelectStatement.
            if (selectedColumns == null)
            {
                fields = "WFPROCESS_STATUS.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            string cmdText = "SELECT " + fields + " FROM WFPROCESS_STATUS";
            cmdText += myDataAccess.BuildFilterCriterias (parameters, filterCriterias, "WHERE");
            // Statuses come in their display order.
            cmdText += " ORDER BY DISP_ORDER";
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_STATUS");
        }
        #endregion


        #region GetProcessDataFile ( public )
        /// <summary>
        /// Gets the text content of a process data file.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="relDataName">Name of the process data.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public string GetProcessDataFile (int processId, string relDataName, Settings settings)
        {
            // Returns the text of a FILE field's default value as UTF-8, read from disk or from
            // the database depending on its data set; null when the field, the path or the stored
            // content is not there.
            string content = null;
            var processDataManager = new ProcessDataManager (myDataAccess.ProviderName, myDataAccess.ConnectionString);
            var workflowDataManager = new WorkflowDataManager (settings, myDataAccess);

            int dataSetId = processDataManager.GetDataSetDefaultId (relDataName, processId);
            // -1 means the process has no field with this name.
            if (dataSetId == -1)
            {
                return null;
            }

            if (!processDataManager.IsDataSetFileStoreInDatabase (dataSetId))
            {
                string filePath = workflowDataManager.GetWorkflowDataFilePath (dataSetId, true);
                if (filePath == null)
                {
                    return null;
                }

                if (File.Exists (filePath))
                {
                    // File.ReadAllText with UTF-8 consumes the byte order mark written by
                    // CreateProcessData, so the text reads back unchanged.
                    content = File.ReadAllText (filePath, Encoding.UTF8);
                }
            }
            else
            {
                // Database storage without a stored file returns null.
                if (!processDataManager.IsDataSetFileInDatabaseExists (dataSetId))
                {
                    return null;
                }

                DataRow dataRow = workflowDataManager.GetWorkflowDataValue (dataSetId, new[] { "VALUE_FILE_CONTENT" });
                if (dataRow["VALUE_FILE_CONTENT"] != DBNull.Value)
                {
                    // Database content was stored without a byte order mark, so it decodes
                    // directly.
                    content = new UTF8Encoding ().GetString ((byte[])dataRow["VALUE_FILE_CONTENT"]);
                }
            }

            return content;
        }
        #endregion


        #region GetProcessDataset ( public )
        /// <summary>
        /// Gets the process data sets.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessDataset (int processId)
        {
            // Inner joins to WFRELDATA and WFDATASET drop any link row whose field or data set is
            // absent; DuplicateProcessRelatedData iterates exactly these rows.
            string cmdText = "SELECT WFPROCESS_RELDATA.ID_DATASET_DEFAULT,WFPROCESS_RELDATA.ID_RELDATA,WFPROCESS_RELDATA.DIRECTION FROM WFPROCESS_RELDATA,WFRELDATA,WFDATASET WHERE WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND WFPROCESS_RELDATA.ID_DATASET_DEFAULT=WFDATASET.ID_DATASET AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_RELDATA");
        }
        #endregion


        #region GetProcessDefinition ( public )
        /// <summary>
        /// Gets the process definition.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="processVersion">The process version.</param>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="updateMode">if set to <c>true</c> the version is used as filter.</param>
        /// <returns></returns>
        public DataSet GetProcessDefinition (int processId, int processVersion, string[] selectedColumns, bool updateMode)
        {
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();

            if (selectedColumns == null)
            {
                fields = "WFPROCESS.*";
            }
            else
            {
                // Four names become the creator's names through the USERS join and the last
                // updater's names through subqueries; any other name is passed through.
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "USER_CREATION_LASTNAME":
                            columns.Add (column, "USERS.LASTNAME");
                            continue;

                        case "USER_CREATION_FIRSTNAME":
                            columns.Add (column, "USERS.FIRSTNAME");
                            continue;

                        case "USER_UPDATE_FIRSTNAME":
                            columns.Add (column, "(SELECT FIRSTNAME FROM USERS WHERE WFPROCESS.ID_USER_UPDATE=USERS.ID_USER)");
                            continue;

                        case "USER_UPDATE_LASTNAME":
                            columns.Add (column, "(SELECT LASTNAME FROM USERS WHERE WFPROCESS.ID_USER_UPDATE=USERS.ID_USER)");
                            continue;
                    }

                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            // The USERS join requires a creator row, so a process whose creator is absent from
            // USERS is not returned; the table is named WFPROCESS_USERS.
            string cmdText = "SELECT " + fields + " FROM WFPROCESS,USERS WHERE WFPROCESS.ID_USER_CREATION=USERS.ID_USER AND WFPROCESS.ID_PROCESS=@ID_PROCESS";
            // The version becomes a filter only in update mode.
            if (updateMode)
            {
                parameters.Add ("@VERSION", processVersion);
                cmdText += " AND WFPROCESS.VERSION=@VERSION";
            }
            parameters.Add ("@ID_PROCESS", processId);
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_USERS");
        }
        #endregion


        #region GetProcessDataSetFiles ( public )
        /// <summary>
        /// Gets the process data set files stored on the file system.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessDataSetFiles (int processId)
        {
            // Only design-time FILE values stored on disk are returned; DeleteProcess passes each
            // row to DeleteWorkflowDataFile.
            string cmdText = @"SELECT WFDATASET_VALUE.ID_DATASET,WFDATASET_VALUE.NUM_VALUE,WFDATASET.RUNTIME,WFDATASET.DATE_CREATION,WFDATASET_VALUE.VALUE_FILE_NAME AS DATA_VALUE_FILENAME
FROM WFPROCESS_RELDATA,WFDATASET,WFDATASET_VALUE
WHERE WFPROCESS_RELDATA.ID_DATASET_DEFAULT=WFDATASET.ID_DATASET
  AND WFDATASET.ID_DATASET=WFDATASET_VALUE.ID_DATASET
  AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS
  AND WFDATASET.RUNTIME=@RUNTIME
  AND WFDATASET.ID_DATATYPE=@ID_DATATYPE
  AND WFDATASET.STOREINDB=@STOREINDB";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId },
                                     { "@RUNTIME", "N" },
                                     { "@ID_DATATYPE", "FILE" },
                                     { "@STOREINDB", "N" }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_RELDATA");
        }
        #endregion


        #region GetCounterToDelete ( public )
        /// <summary>
        /// Gets the process counters to delete.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public DataSet GetCounterToDelete (string processName)
        {
            // Selects the plain counter and its .MONTH. and .YEAR. variants while excluding the
            // three ID counters. For process "Leave" the patterns are "Leave", "Leave.MONTH.%" and
            // "Leave.YEAR.%"; "A_B" gives "A[_]B.MONTH.%", so the underscore matches only itself.
            string cmdText = "SELECT WFCOUNTER.* FROM WFCOUNTER WHERE ID_COUNTER <> 'WFDATASET.ID_DATASET' AND ID_COUNTER <> 'WFPROCESS.ID_PROCESS' AND ID_COUNTER <> 'WFPROCESS_INST.ID_PROCESS_INST' AND (ID_COUNTER = @ID_COUNTER_1 OR ID_COUNTER LIKE @ID_COUNTER_2 OR ID_COUNTER LIKE @ID_COUNTER_3)";
            var parameters = new Hashtable
                                 {
                                     { "@ID_COUNTER_1", processName },
                                     { "@ID_COUNTER_2", processName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".MONTH.%" },
                                     { "@ID_COUNTER_3", processName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".YEAR.%" }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFCOUNTER");
        }
        #endregion


        #region GetProcessToDelete ( public )
        /// <summary>
        /// Gets the process to delete.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessToDelete (int processId)
        {
            // Every column of the one process row.
            string cmdText = "SELECT WFPROCESS.* FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS");
        }
        #endregion


        #region GetWfCounter ( public )
        /// <summary>
        /// Increments and gets the given counter.
        /// </summary>
        /// <param name="counterName">Name of the counter.</param>
        /// <returns></returns>
        public int GetWfCounter (string counterName)
        {
            // Increments a named counter and returns its new value, in one transaction when none
            // is open yet, so the value read is the one this call produced: a counter at 120 is
            // stored and returned as 121.
            int counterValue;
            var parameters = new Hashtable ();
            bool isTransactionInitiator = !myDataAccess.IsActiveTransaction;

            if (isTransactionInitiator)
            {
                myDataAccess.BeginTransaction ();
            }

            try
            {
                parameters.Add ("@ID_COUNTER", counterName);

                // The increment happens in the database, so the value read next already includes
                // it.
                string cmdText = "UPDATE WFCOUNTER SET COUNTER_VALUE = COUNTER_VALUE + 1 WHERE ID_COUNTER=@ID_COUNTER";
                myDataAccess.ExecuteNonQuery (cmdText, parameters);

                cmdText = "SELECT COUNTER_VALUE AS NEW_COUNTER FROM WFCOUNTER WHERE ID_COUNTER=@ID_COUNTER";
                counterValue = DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0);

                if (isTransactionInitiator)
                {
                    myDataAccess.CommitTransaction ();
                }
            }
            catch
            {
                if (isTransactionInitiator)
                {
                    myDataAccess.RollbackTransaction ();
                }
                throw;
            }

            return counterValue;
        }
        #endregion


        #region GetXpdlField ( public )
        /// <summary>
        /// Gets the XPDL field of the process.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public string GetXpdlField (int processId)
        {
            // Returns the stored XPDL text of the process.
            string cmdText = "SELECT XPDL_WF FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetStringFieldValue (myDataAccess.ExecuteScalar (cmdText, parameters));
        }
        #endregion


        #region GetNewVersionIdentifier ( public )
        /// <summary>
        /// Gets the new version identifier.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public int GetNewVersionIdentifier (string processName)
        {
            // The next version of a name is its highest plus one: versions 1 to 3 give 4.
            string cmdText = "SELECT MAX(VERSION) FROM WFPROCESS WHERE NAME=@NAME";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", processName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) + 1;
        }
        #endregion


        #region GetEmptyProcess ( public )
        /// <summary>
        /// Gets an empty process.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyProcess ()
        {
            // Requests process -1 to obtain an empty WFPROCESS table with its schema.
            return GetProcess (-1, null, null, null);
        }
        #endregion


        #region GetDurationUnits ( public )
        /// <summary>
        /// Gets the duration units.
        /// </summary>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <returns></returns>
        public DataSet GetDurationUnits (string[] selectedColumns)
        {
            string fields;
            var columns = new Hashtable ();

            // Null selects every column of the unit table.
            if (selectedColumns == null)
            {
                fields = "WFDURATION_UNIT.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            string cmdText = "SELECT " + fields + " FROM WFDURATION_UNIT";
            // Units come in their display order.
            cmdText += " ORDER BY DISP_ORDER";
            return myDataAccess.ExecuteQuery (cmdText, "WFDURATION_UNIT");
        }
        #endregion


        #region GetProcessNameFromId ( public )
        /// <summary>
        /// Gets the process name from its identifier.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public string GetProcessNameFromId (int processId)
        {
            // The name of one process.
            string cmdText = "SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetStringFieldValue (myDataAccess.ExecuteScalar (cmdText, parameters));
        }
        #endregion


        #region GetProcessWebFormFolder ( public )
        /// <summary>
        /// Gets the relative web form folder of the process (NAME\Vn).
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public string GetProcessWebFormFolder (int processId)
        {
            // Returns <NAME>\V<VERSION>, such as "Leave\V3"; null when no row was found.
            string folder = null;
            string cmdText = "SELECT NAME, VERSION FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            DataSet ds = myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS");

            if (ds != null && ds.Tables["WFPROCESS"].Rows.Count > 0)
            {
                folder = ds.Tables["WFPROCESS"].Rows[0]["NAME"]?.ToString () + "\\V" + ds.Tables["WFPROCESS"].Rows[0]["VERSION"]?.ToString ();
            }

            return folder;
        }
        #endregion


        #region GetProcess ( public )
        /// <summary>
        /// Gets the process.
        /// </summary>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="userLanguageCode">The user language code.</param>
        /// <returns></returns>
        public DataSet GetProcess (string[] selectedColumns, int processId, string userLanguageCode)
        {
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();
            // Only "FR" yields French status descriptions; any other code reads DESCRIPTION_EN.
            // userLanguageCode must not be null, since ToUpper is called on it.
            string languageCode = userLanguageCode.ToUpper () == "FR" ? "FR" : "EN";

            if (selectedColumns == null)
            {
                fields = "WFPROCESS.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "USER_FIRSTNAME":
                            // The three user columns describe the last updater, not the creator.
                            columns.Add (column, "(SELECT FIRSTNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
                            continue;

                        case "USER_LASTNAME":
                            columns.Add (column, "(SELECT LASTNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
                            continue;

                        case "USERNAME_UPDATE":
                            columns.Add (column, "(SELECT USERNAME FROM USERS WHERE ID_USER=WFPROCESS.ID_USER_UPDATE)");
                            continue;

                        case "STATUS_DESCRIPTION":
                            // The status description in the chosen language, taken from
                            // WFPROCESS_STATUS.
                            columns.Add (column, "(SELECT DESCRIPTION_" + languageCode + " FROM WFPROCESS_STATUS WHERE ID_PROCESS_STATUS=WFPROCESS.ID_PROCESS_STATUS)");
                            continue;

                        case "CATEGORIES_NUMBER":
                            // Counts the categories linked to each process.
                            columns.Add (column, "(SELECT COUNT(NAME) FROM WFCATEGORY,WFPROCESS_CATEGORY WHERE WFCATEGORY.ID_CATEGORY=WFPROCESS_CATEGORY.ID_CATEGORY AND ID_PROCESS=WFPROCESS.ID_PROCESS)");
                            continue;

                        case "REQUEST_RUNNING":
                            // Running requests are those in state open with substate running;
                            // closed ones are counted separately below.
                            columns.Add (column, "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='open' AND ID_SUBSTATE='running')");
                            continue;

                        case "REQUEST_CLOSED":
                            columns.Add (column, "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_INST WHERE ID_PROCESS=WFPROCESS.ID_PROCESS AND ID_STATE='closed')");
                            continue;
                    }

                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            string cmdText = "SELECT " + fields + " FROM WFPROCESS WHERE ID_PROCESS = @ID_PROCESS";
            parameters.Add ("@ID_PROCESS", processId);
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS");
        }

        /// <summary>
        /// Gets the process and its related tables.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="selectedRelationTables">The selected relation tables.</param>
        /// <param name="filterCriteriasCollection">The filter criterias by table name.</param>
        /// <returns></returns>
        public DataSet GetProcess (int processId, string[] selectedColumns = null, string[] selectedRelationTables = null, KeyedList filterCriteriasCollection = null)
        {
            // Optional filters keyed by table name replace the ID condition on WFPROCESS, and
            // relation tables are filled into the same DataSet. CreateOrUpdateProcess and
            // UpdatePrecedingActiveProcess use the filtered form with processId -1.
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();

            if (selectedColumns == null)
            {
                fields = "WFPROCESS.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            // @ID_PROCESS is added in every case, before the filter criteria add their own
            // parameters to the same table.
            parameters.Add ("@ID_PROCESS", processId);
            string cmdText = "SELECT " + fields + " FROM WFPROCESS";
            if (filterCriteriasCollection != null && filterCriteriasCollection.Contains ("WFPROCESS"))
            {
                cmdText += myDataAccess.BuildFilterCriterias (parameters, (FilterCriteriaCollection)filterCriteriasCollection["WFPROCESS"], "WHERE");
            }
            else
            {
                cmdText += " WHERE ID_PROCESS=@ID_PROCESS";
            }

            DataSet dsProcess = myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS");

            if (selectedRelationTables == null)
            {
                return dsProcess;
            }

            // Relation names other than the three handled below are ignored.
            foreach (string table in selectedRelationTables)
            {
                switch (table)
                {
                    case "WFACTIVITY":
                        cmdText = "SELECT WFACTIVITY.* FROM WFACTIVITY";
                        // Without a WFACTIVITY filter every activity row is loaded.
                        if (filterCriteriasCollection != null && filterCriteriasCollection.Contains ("WFACTIVITY"))
                        {
                            cmdText += myDataAccess.BuildFilterCriterias (parameters, (FilterCriteriaCollection)filterCriteriasCollection["WFACTIVITY"], "WHERE");
                        }
                        myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcess, "WFACTIVITY");
                        continue;

                    case "WFCOUNTER":
                        cmdText = "SELECT WFCOUNTER.* FROM WFCOUNTER";
                        if (filterCriteriasCollection != null && filterCriteriasCollection.Contains ("WFCOUNTER"))
                        {
                            var counterCriterias = (FilterCriteriaCollection)filterCriteriasCollection["WFCOUNTER"];
                            // Only the Value of the first criterion is read; its column name and
                            // operator are ignored, and the plain, month and year counters of that
                            // name are matched.
                            cmdText += " WHERE ID_COUNTER=@FILTER_ID_COUNTER_1 OR ID_COUNTER LIKE @FILTER_ID_COUNTER_2 OR ID_COUNTER LIKE @FILTER_ID_COUNTER_3";
                            string counterName = Convert.ToString (counterCriterias[0].Value);
                            parameters.Add ("@FILTER_ID_COUNTER_1", counterName);
                            parameters.Add ("@FILTER_ID_COUNTER_2", counterName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".MONTH.%");
                            parameters.Add ("@FILTER_ID_COUNTER_3", counterName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".YEAR.%");
                        }
                        myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcess, "WFCOUNTER");
                        continue;

                    case "USERS_PREFS":
                        cmdText = "SELECT USERS_PREFS.* FROM USERS_PREFS";
                        if (filterCriteriasCollection != null && filterCriteriasCollection.Contains ("USERS_PREFS"))
                        {
                            // Likewise only the first value is used, matching preferences named
                            // "%." plus the escaped process name plus ".COL.ORDER".
                            string prefsProcessName = Convert.ToString (((FilterCriteriaCollection)filterCriteriasCollection["USERS_PREFS"])[0].Value);
                            cmdText += " WHERE NAME LIKE @FILTER_USERS_PREFS_NAME";
                            parameters.Add ("@FILTER_USERS_PREFS_NAME", "%." + prefsProcessName.Replace ("[", "[[]").Replace ("_", "[_]").Replace ("%", "[%]") + ".COL.ORDER");
                        }
                        myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcess, "USERS_PREFS");
                        continue;
                }
            }

            return dsProcess;
        }
        #endregion


        #region GetProcessIdFromName ( public )
        /// <summary>
        /// Gets the process identifier from its name (active first, then test, archive and dev).
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public int GetProcessIdFromName (string processName)
        {
            // TOP 1 with a status ranking: ACTIVE first, then TEST, ARCHIVE and DEV, and the
            // highest version within a status. With ACTIVE version 2 and TEST version 3, version
            // 2's ID is returned.
            string cmdText = "SELECT TOP 1 ID_PROCESS FROM WFPROCESS where NAME = @NAME ORDER BY CASE WHEN ID_PROCESS_STATUS = 'ACTIVE' Then 1 WHEN ID_PROCESS_STATUS = 'TEST' Then 2 WHEN ID_PROCESS_STATUS = 'ARCHIVE' Then 3 WHEN ID_PROCESS_STATUS = 'DEV' Then 4 End, VERSION DESC";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", processName }
                                 };
            // A null scalar result becomes -1.
            return Convert.ToInt32 (myDataAccess.ExecuteScalar (cmdText, parameters) ?? -1);
        }

        /// <summary>
        /// Gets the process identifier from its name and version.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processVersion">The process version.</param>
        /// <returns></returns>
        public int GetProcessIdFromNameAndVersion (string processName, int processVersion)
        {
            // Exact name and version; -1 when no row matches.
            string cmdText = "SELECT ID_PROCESS FROM WFPROCESS where NAME = @NAME and VERSION = @VERSION";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", processName },
                                     { "@VERSION", processVersion }
                                 };
            return Convert.ToInt32 (myDataAccess.ExecuteScalar (cmdText, parameters) ?? -1);
        }

        /// <summary>
        /// Gets the latest process identifier from its name and status.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processStatus">The process status.</param>
        /// <returns></returns>
        public int GetProcessIdFromNameAndStatus (string processName, string processStatus)
        {
            // The latest version with the given status; -1 when there is none.
            string cmdText = "SELECT TOP 1 ID_PROCESS FROM WFPROCESS where NAME = @NAME and ID_PROCESS_STATUS = @STATUS ORDER BY VERSION DESC";
            var parameters = new Hashtable
                                 {
                                     { "@NAME", processName },
                                     { "@STATUS", processStatus }
                                 };
            return Convert.ToInt32 (myDataAccess.ExecuteScalar (cmdText, parameters) ?? -1);
        }
        #endregion


        #region GetCounter ( public )
        /// <summary>
        /// Gets an empty counter.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyCounter ()
        {
            // Returns WFCOUNTER with its two columns as a schema; AddProcessCounter adds its new
            // rows to this table.
            string cmdText = "SELECT WFCOUNTER.ID_COUNTER, WFCOUNTER.COUNTER_VALUE FROM WFCOUNTER WHERE ID_COUNTER=@ID_COUNTER";
            var parameters = new Hashtable
                                 {
                                     { "@ID_COUNTER", "" }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFCOUNTER");
        }

        /// <summary>
        /// Gets the counter.
        /// </summary>
        /// <param name="counterId">The counter id.</param>
        /// <returns></returns>
        public DataSet GetCounter (string counterId)
        {
            // One counter row by name.
            string cmdText = "SELECT ID_COUNTER, COUNTER_VALUE FROM WFCOUNTER WHERE ID_COUNTER=@ID_COUNTER";
            var parameters = new Hashtable
                                 {
                                     { "@ID_COUNTER", counterId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFCOUNTER");
        }
        #endregion


        #region GetProcessInstanceToDelete ( public )
        /// <summary>
        /// Gets the process instances to delete.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="version">The version ("ALL" for all the versions).</param>
        /// <param name="filterId">The request id filter (single, list or range).</param>
        /// <param name="filterStatus">The process status filter.</param>
        /// <param name="filterState">The state filter (state or state.substate).</param>
        /// <param name="dateBegin">The begin date.</param>
        /// <param name="dateEnd">The end date.</param>
        /// <returns></returns>
        public DataSet GetProcessInstanceToDelete (int processId, string version, string filterId, string filterStatus, string filterState, DateTime dateBegin, DateTime dateEnd)
        {
            // Builds the instance query step by step: an ID filter, or else status, state and date
            // filters.
            string idList = null;
            string subState = null;
            string[] parts;
            var parameters = new Hashtable ();

            string cmdText = "SELECT WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.ID_PARENTPROCESS_INST FROM WFPROCESS, WFPROCESS_INST WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS";
            // "ALL" widens the selection to every version sharing the process's name.
            if (version != "ALL")
            {
                cmdText += " AND WFPROCESS_INST.ID_PROCESS=@ID_PROCESS";
            }
            else
            {
                cmdText += " AND WFPROCESS.NAME IN ( SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS )";
            }
            parameters.Add ("@ID_PROCESS", processId);

            // filterId must not be null, since Trim is called on it; when it has text, the status,
            // state and date filters are ignored.
            filterId = filterId.Trim ();
            if (!string.IsNullOrEmpty (filterId))
            {
                bool isFiltered = false;
                bool isIntegerList = true;

                // Each comma-separated part, spaces removed, must be an Int32 for the list form:
                // "5, 7,9" qualifies.
                foreach (string id in filterId.Replace (" ", string.Empty).Split (','))
                {
                    if (!ConvertHelper.IsInt32 (id))
                    {
                        isIntegerList = false;
                    }
                }

                if (isIntegerList)
                {
                    // A list with commas is placed in the SQL text once each part has been checked
                    // as an integer; a single number goes through a parameter.
                    if (filterId.IndexOf (",", StringComparison.Ordinal) != -1)
                    {
                        cmdText = cmdText + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + filterId + ")";
                    }
                    else
                    {
                        cmdText += " AND WFPROCESS_INST.ID_PROCESS_INST=@ID_PROCESS_INST";
                        parameters.Add ("@ID_PROCESS_INST", filterId);
                    }
                    isFiltered = true;
                }

                // Range of identifiers
                if (filterId.Contains ("-"))
                {
                    // The range form "a-b" expands to every ID from a to b: "3-6" gives IN (3, 4,
                    // 5, 6). A reversed range such as "6-3" produces no IDs.
                    parts = filterId.Split (new[] { "-" }, StringSplitOptions.None);
                    if (ConvertHelper.IsInt32 (parts[0]) && ConvertHelper.IsInt32 (parts[1]))
                    {
                        for (int id = Convert.ToInt32 (parts[0]); id <= Convert.ToInt32 (parts[1]); id++)
                        {
                            if (idList != null)
                            {
                                idList = idList + ", " + id.ToString ();
                            }
                            else
                            {
                                idList = id.ToString ();
                            }
                        }

                        if (idList != null)
                        {
                            cmdText = cmdText + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + idList + ")";
                            isFiltered = true;
                        }
                    }
                }

                if (!isFiltered)
                {
                    // Text matching neither form filters on ID -1 instead of leaving the selection
                    // open.
                    cmdText += " AND WFPROCESS_INST.ID_PROCESS_INST=-1";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty (filterStatus))
                {
                    // TEST selects test requests (TEST 'Y'); any other status text selects
                    // requests that are not tests.
                    if (filterStatus == "TEST")
                    {
                        cmdText += " AND WFPROCESS_INST.TEST='Y'";
                    }
                    else
                    {
                        cmdText += " AND WFPROCESS_INST.TEST='N'";
                    }
                }

                string state = filterState;
                // "state.substate" splits into both filters: "open.running" filters ID_STATE open
                // and ID_SUBSTATE running. filterState must not be null, since Contains is called
                // on it.
                if (state != string.Empty && filterState.Contains ("."))
                {
                    parts = filterState.Split (new[] { "." }, StringSplitOptions.None);
                    subState = parts[1];
                    state = parts[0];
                }

                if (state != string.Empty)
                {
                    cmdText += " AND WFPROCESS_INST.ID_STATE=@ID_STATE";
                    parameters.Add ("@ID_STATE", state);
                }

                if (subState != null)
                {
                    cmdText += " AND WFPROCESS_INST.ID_SUBSTATE=@ID_SUBSTATE";
                    parameters.Add ("@ID_SUBSTATE", subState);
                }

                // DateTime.MinValue converted to UTC marks an unset date; two set dates give
                // BETWEEN, a single one gives a bound open on the other side.
                DateTime minDate = DateTime.MinValue.ToUniversalTime ();
                if (dateBegin != minDate && dateEnd != minDate)
                {
                    cmdText += " AND WFPROCESS_INST.DATE_OPEN BETWEEN @DATE_BEGIN AND @DATE_END";
                    parameters.Add ("@DATE_BEGIN", dateBegin);
                    parameters.Add ("@DATE_END", dateEnd);
                }
                else if (dateBegin != minDate)
                {
                    cmdText += " AND WFPROCESS_INST.DATE_OPEN>=@DATE_BEGIN";
                    parameters.Add ("@DATE_BEGIN", dateBegin);
                }
                else if (dateEnd != minDate)
                {
                    cmdText += " AND WFPROCESS_INST.DATE_OPEN<=@DATE_END";
                    parameters.Add ("@DATE_END", dateEnd);
                }
            }

            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_INST");
        }
        #endregion


        #region GetProcessFolders ( public )
        /// <summary>
        /// Gets the process folders.
        /// </summary>
        /// <param name="selectedColumns">The selected columns.</param>
        /// <param name="filterCriterias">The filter criterias.</param>
        /// <returns></returns>
        public DataSet GetProcessFolders (string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            string fields;
            var parameters = new Hashtable ();
            var columns = new Hashtable ();

            // Null selects every folder column; folders come sorted by name.
            if (selectedColumns == null)
            {
                fields = "WFFOLDER.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    columns.Add (column, null);
                }
                fields = myDataAccess.BuildSelectStatement (columns);
            }

            string cmdText = "SELECT " + fields + " FROM WFFOLDER";
            cmdText += myDataAccess.BuildFilterCriterias (parameters, filterCriterias, "WHERE");
            cmdText += " ORDER BY NAME ASC";
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFFOLDER");
        }
        #endregion


        #region GetProcessData ( public )
        /// <summary>
        /// Gets an empty process data.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyProcessData ()
        {
            // Requests field -1 to obtain all five field tables empty, with their schema.
            return GetProcessData (-1);
        }

        /// <summary>
        /// Gets the process data and its related tables.
        /// </summary>
        /// <param name="processDataId">The process data id.</param>
        /// <returns></returns>
        public DataSet GetProcessData (int processDataId)
        {
            // Loads a field and its related tables in steps; each later query takes its keys from
            // the first row of the previous table, falling back to -1, so an unknown ID still
            // yields all five tables, empty.
            string cmdText = "SELECT WFRELDATA.ID_RELDATA, WFRELDATA.NAME, WFRELDATA.DESCRIPTION, WFRELDATA.ID_PROCESS, WFRELDATA.ID_DATATYPE, WFRELDATA.FORMAT_STRING, WFRELDATA.FORMAT_CULTURE, WFRELDATA.FORMAT_PRECISION, WFRELDATA.FORMAT_TIMEZONE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
            var parameters = new Hashtable
                                 {
                                     { "@ID_RELDATA", processDataId }
                                 };
            DataSet dsProcessData = myDataAccess.ExecuteQuery (cmdText, parameters, "WFRELDATA");

            cmdText = "SELECT WFPROCESS_RELDATA.ID_PROCESS, WFPROCESS_RELDATA.ID_RELDATA, WFPROCESS_RELDATA.ID_DATASET_DEFAULT, WFPROCESS_RELDATA.DIRECTION, WFPROCESS_RELDATA.RESTRICT_ALL, WFPROCESS_RELDATA.DISP_ORDER, WFPROCESS_RELDATA.DISP_HOME, WFPROCESS_RELDATA.DISP_LIST, WFPROCESS_RELDATA.DISP_SEARCH, WFPROCESS_RELDATA.DISP_SIZE, WFPROCESS_RELDATA.READ_ONLY, WFPROCESS_RELDATA.VISIBLE FROM WFPROCESS_RELDATA WHERE WFPROCESS_RELDATA.ID_RELDATA=@ID_RELDATA AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
            if (dsProcessData.Tables["WFRELDATA"].Rows.Count > 0)
            {
                // The field's own process ID keys the link and restriction queries.
                parameters.Add ("@ID_PROCESS", DataAccess.GetInt32FieldValue (dsProcessData.Tables["WFRELDATA"].Rows[0], "ID_PROCESS", -1));
            }
            else
            {
                parameters.Add ("@ID_PROCESS", -1);
            }
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcessData, "WFPROCESS_RELDATA");

            cmdText = "SELECT WFPROCESS_RELDATA_RESTRICT.ID_PROCESS, WFPROCESS_RELDATA_RESTRICT.ID_RELDATA, WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT FROM WFPROCESS_RELDATA_RESTRICT WHERE ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA";
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcessData, "WFPROCESS_RELDATA_RESTRICT");

            cmdText = "SELECT WFDATASET.ID_DATASET, WFDATASET.ID_DATATYPE, WFDATASET.DATE_CREATION, WFDATASET.DATE_UPDATE, WFDATASET.RUNTIME, WFDATASET.STOREINDB FROM WFDATASET WHERE WFDATASET.ID_DATASET=@ID_DATASET";
            // A fresh parameter table for the data set queries, keyed only on @ID_DATASET.
            parameters = new Hashtable ();
            if (dsProcessData.Tables["WFPROCESS_RELDATA"].Rows.Count > 0)
            {
                // The data set comes from the link row's ID_DATASET_DEFAULT.
                parameters.Add ("@ID_DATASET", DataAccess.GetInt32FieldValue (dsProcessData.Tables["WFPROCESS_RELDATA"].Rows[0], "ID_DATASET_DEFAULT", -1));
            }
            else
            {
                parameters.Add ("@ID_DATASET", -1);
            }
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcessData, "WFDATASET");

            cmdText = "SELECT WFDATASET_VALUE.ID_DATASET, WFDATASET_VALUE.NUM_VALUE, WFDATASET_VALUE.VALUE_TEXT, WFDATASET_VALUE.VALUE_DATETIME, WFDATASET_VALUE.VALUE_NUMERIC, WFDATASET_VALUE.VALUE_FILE_NAME, WFDATASET_VALUE.VALUE_FILE_SIZE, WFDATASET_VALUE.VALUE_FILE_CONTENTTYPE, WFDATASET_VALUE.VALUE_FILE_DESCRIPTION, WFDATASET_VALUE.VALUE_FILE_ORIGINALPATH, WFDATASET_VALUE.VALUE_FILE_DATELASTMODIFIED, WFDATASET_VALUE.VALUE_FILE_CONTENT FROM WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET";
            // Every value of the data set is loaded, in the order the database returns them.
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsProcessData, "WFDATASET_VALUE");

            return dsProcessData;
        }
        #endregion


        #region GetNewProcessDataIdentifier ( public )
        /// <summary>
        /// Gets the new process data identifier.
        /// </summary>
        /// <returns></returns>
        public int GetNewProcessDataIdentifier ()
        {
            // The next field ID is the highest plus one.
            string cmdText = "SELECT MAX(ID_RELDATA) FROM WFRELDATA";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText), 0) + 1;
        }
        #endregion


        #region GetActivity ( public )
        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="activityId">The activity id (all the activities if null).</param>
        /// <param name="includeRelation">if set to <c>true</c> [include relation].</param>
        /// <returns></returns>
        public DataSet GetActivity (int processId, string activityId, bool includeRelation)
        {
            var parameters = new Hashtable ();
            // A null activityId loads every activity of the process.
            string cmdText = "SELECT WFACTIVITY.ID_PROCESS, WFACTIVITY.ID_ACTIVITY, WFACTIVITY.NAME, WFACTIVITY.DESCRIPTION, WFACTIVITY.ID_PARTICIPANT, WFACTIVITY.ID_APPLICATION, WFACTIVITY.ID_ACTIVITY_TYPE, WFACTIVITY.HELP, WFACTIVITY.HELP_LINK, WFACTIVITY.HELP_MAIL, WFACTIVITY.LIMIT, WFACTIVITY.ID_DURATION_UNIT, WFACTIVITY.ID_ASSIGN_TYPE, WFACTIVITY.ID_PROCESS_ASSIGN_AS, WFACTIVITY.ID_ACTIVITY_ASSIGN_AS, WFACTIVITY.ID_PROCESS_ASSIGN, WFACTIVITY.ID_RELDATA_ASSIGN, WFACTIVITY.ID_RELDATA_LIMIT, WFACTIVITY.OVERDUE_DURATION, WFACTIVITY.OVERDUE_DURATION_UNIT, WFACTIVITY.DISP_ORDER, WFACTIVITY.VISIBLE, WFACTIVITY.NOTIFY_ASSIGN_TODO, WFACTIVITY.NOTIFY_TODO, WFACTIVITY.NOTIFY_DELAY, WFACTIVITY.NOTIFY_CANCEL_ASSIGN, WFACTIVITY.NOTIFY_ERROR_ASSIGN, WFACTIVITY.DURATION_WORKHOUR, WFACTIVITY.ID_EXEC_TYPE, WFACTIVITY.SUBPROCESS, WFACTIVITY.SUBPROCESS_VERSION, WFACTIVITY.COMPLETE_ASYNC, WFACTIVITY.SKIP_FIRST_DELAY, WFACTIVITY.DIRECT_LOOP_HISTORY, WFACTIVITY.SPLIT, WFACTIVITY.ID_ACTIVITY_BLOCK FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS" + (activityId != null ? " AND ID_ACTIVITY=@ID_ACTIVITY" : "");

            // A numeric activityId is bound as an int.
            if (ConvertHelper.IsInt32 (activityId))
            {
                parameters.Add ("@ID_ACTIVITY", Convert.ToInt32 (activityId));
            }
            parameters.Add ("@ID_PROCESS", processId);

            DataSet dsActivity = myDataAccess.ExecuteQuery (cmdText, parameters, "WFACTIVITY");

            // The relation queries filter on @ID_ACTIVITY, which is bound only for a numeric
            // activityId.
            if (!includeRelation)
            {
                return dsActivity;
            }

            cmdText = "SELECT WFACTIVITY_PARAM.ID_PROCESS, WFACTIVITY_PARAM.ID_ACTIVITY, WFACTIVITY_PARAM.PARAM, WFACTIVITY_PARAM.DIRECTION, WFACTIVITY_PARAM.MAPTO, WFACTIVITY_PARAM.ID_RELDATA, WFACTIVITY_PARAM.VALUE_TEXT, WFACTIVITY_PARAM.ID_RELDATA_DEFAULT, WFACTIVITY_PARAM.PARAM_LANG FROM WFACTIVITY_PARAM WHERE WFACTIVITY_PARAM.ID_ACTIVITY=@ID_ACTIVITY AND WFACTIVITY_PARAM.ID_PROCESS=@ID_PROCESS";
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsActivity, "WFACTIVITY_PARAM");

            cmdText = "SELECT WFACTIVITY_NOTIFY.ID_PROCESS, WFACTIVITY_NOTIFY.ID_ACTIVITY, WFACTIVITY_NOTIFY.NUM_NOTIFY, WFACTIVITY_NOTIFY.MAPTO, WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE, WFACTIVITY_NOTIFY.ID_PARTICIPANT, WFACTIVITY_NOTIFY.ID_PROCESS_NOTIFY, WFACTIVITY_NOTIFY.ID_ACTIVITY_NOTIFY, WFACTIVITY_NOTIFY.EMAILS_ADDR, WFACTIVITY_NOTIFY.CONDITION, WFACTIVITY_NOTIFY.CONDITION_LANG, WFACTIVITY_NOTIFY.ID_RELDATA, WFACTIVITY_NOTIFY.ID_RELDATA_TEMPLATE FROM WFACTIVITY_NOTIFY WHERE WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS AND WFACTIVITY_NOTIFY.ID_ACTIVITY=@ID_ACTIVITY";
            myDataAccess.FillTableFromQuery (cmdText, parameters, dsActivity, "WFACTIVITY_NOTIFY");

            return dsActivity;
        }

        /// <summary>
        /// Gets an empty activity.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetEmptyActivity (int processId)
        {
            int activityId = -1;
            // "-1" passes the numeric check, yielding the activity table and both relation tables
            // with no rows.
            return GetActivity (processId, activityId.ToString (), true);
        }
        #endregion


        #region GetNewActivityIdentifier ( public )
        /// <summary>
        /// Gets the new activity identifier.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public int GetNewActivityIdentifier (int processId)
        {
            // Activity IDs are numbered per process: a process whose highest activity is 12 gets
            // 13.
            string cmdText = "SELECT MAX(ID_ACTIVITY) FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) + 1;
        }
        #endregion


        #region GetSubProcessParam ( public )
        /// <summary>
        /// Gets the sub-process parameters.
        /// </summary>
        /// <param name="subProcessId">The sub-process id.</param>
        /// <returns></returns>
        public DataSet GetSubProcessParam (int subProcessId)
        {
            // A sub-process's parameters are its fields with a DIRECTION, in display order.
            string cmdText = "SELECT WR.NAME,WR.ID_DATATYPE,WPR.DIRECTION FROM WFRELDATA WR,WFPROCESS_RELDATA WPR WHERE WR.ID_RELDATA=WPR.ID_RELDATA AND WPR.ID_PROCESS=@ID_SUBPROCESS AND WPR.DIRECTION IS NOT NULL ORDER BY WPR.DISP_ORDER";
            var parameters = new Hashtable
                                 {
                                     { "@ID_SUBPROCESS", subProcessId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_RELDATA");
        }
        #endregion


        #region GetSubProcessActivityProcess ( public )
        /// <summary>
        /// Gets the process called by a sub-process activity.
        /// </summary>
        /// <param name="parentProcessId">The parent process id.</param>
        /// <param name="parentActivityId">The parent activity id.</param>
        /// <returns></returns>
        public DataSet GetSubProcessActivityProcess (int parentProcessId, int parentActivityId)
        {
            // Reads the version the activity calls, if any.
            string cmdText = "SELECT A.SUBPROCESS_VERSION FROM WFACTIVITY A WHERE A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", parentProcessId },
                                     { "@ID_ACTIVITY", parentActivityId }
                                 };
            DataSet dsSubProcess;

            // A stored SUBPROCESS_VERSION selects the process with that name and version; -1 is
            // the value given when none is stored.
            if (DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters, -1), -1) != -1)
            {
                // A specific version is used...
                cmdText = @"SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A WHERE A.SUBPROCESS=P.NAME AND A.SUBPROCESS_VERSION=P.VERSION
  AND A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY";
                dsSubProcess = myDataAccess.ExecuteQuery (cmdText, parameters, "SUB_PROCESS");
            }
            else
            {
                // The process calls itself...
                cmdText = @"SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A WHERE A.SUBPROCESS=P.NAME
  AND P.ID_PROCESS=@ID_PROCESS
  AND A.ID_PROCESS=@ID_PROCESS
  AND A.ID_ACTIVITY=@ID_ACTIVITY";
                // Without a version, the calling process is returned first when it calls its own
                // name.
                dsSubProcess = myDataAccess.ExecuteQuery (cmdText, parameters, "SUB_PROCESS");
                if (dsSubProcess.Tables["SUB_PROCESS"].Rows.Count != 0)
                {
                    // A self-call ends the search here.
                    return dsSubProcess;
                }

                // Otherwise the best version by status...
                cmdText = @"SELECT P.ID_PROCESS, P.NAME, P.VERSION, P.ID_PROCESS_STATUS, P.ID_FOLDER FROM WFPROCESS P, WFACTIVITY A WHERE A.SUBPROCESS=P.NAME
  AND A.ID_PROCESS=@ID_PROCESS
  AND A.ID_ACTIVITY=@ID_ACTIVITY
ORDER BY
  CASE
    WHEN P.ID_PROCESS_STATUS='ACTIVE' THEN 1
    WHEN P.ID_PROCESS_STATUS='TEST' THEN 2
    WHEN P.ID_PROCESS_STATUS='ARCHIVE' THEN 3
    WHEN P.ID_PROCESS_STATUS='DEV' THEN 4
  END ASC,
  P.ID_PROCESS DESC";
                // Otherwise every version of the name is returned, ranked ACTIVE, TEST, ARCHIVE,
                // DEV and then by the newest ID first.
                dsSubProcess = myDataAccess.ExecuteQuery (cmdText, parameters, "SUB_PROCESS");
            }

            return dsSubProcess;
        }

        /// <summary>
        /// Gets the identifier of the process called by a sub-process activity.
        /// </summary>
        /// <param name="parentProcessId">The parent process id.</param>
        /// <param name="parentActivityId">The parent activity id.</param>
        /// <returns></returns>
        public int GetSubProcessActivityProcessIdentifier (int parentProcessId, int parentActivityId)
        {
            // Takes the first row of the ranked result; -1 when no process matches.
            int subProcessId = -1;
            DataSet dsSubProcess = GetSubProcessActivityProcess (parentProcessId, parentActivityId);

            if (dsSubProcess.Tables["SUB_PROCESS"].Rows.Count > 0)
            {
                subProcessId = DataAccess.GetInt32FieldValue (dsSubProcess.Tables["SUB_PROCESS"].Rows[0], "ID_PROCESS", -1);
            }

            // The DataSet is disposed before the ID is returned.
            dsSubProcess.Dispose ();
            return subProcessId;
        }
        #endregion


        #region GetNewNumNotifyIdentifier ( public )
        /// <summary>
        /// Gets the new notification number of an activity.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="activityId">The activity id.</param>
        /// <returns></returns>
        public int GetNewNumNotifyIdentifier (int processId, int activityId)
        {
            // Notification numbers are per activity: an activity whose highest NUM_NOTIFY is 2
            // gets 3.
            string cmdText = "SELECT MAX(NUM_NOTIFY) FROM WFACTIVITY_NOTIFY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId },
                                     { "@ID_ACTIVITY", activityId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) + 1;
        }
        #endregion


        #region GetProcessTransition ( public )
        /// <summary>
        /// Gets the process transitions.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public DataSet GetProcessTransition (int processId)
        {
            // All transitions of the process, keyed under WFPROCESS_TRANSITION for
            // UpdateProcessTransition.
            string cmdText = "SELECT WFPROCESS_TRANSITION.ID_PROCESS, WFPROCESS_TRANSITION.ID_TRANSITION, WFPROCESS_TRANSITION.ID_PROCESS_FROM, WFPROCESS_TRANSITION.ID_ACTIVITY_FROM, WFPROCESS_TRANSITION.ID_PROCESS_TO, WFPROCESS_TRANSITION.ID_ACTIVITY_TO, WFPROCESS_TRANSITION.CONDITION, WFPROCESS_TRANSITION.ID_CONDITION_TYPE, WFPROCESS_TRANSITION.CONDITION_LANG, WFPROCESS_TRANSITION.ID_EXCEPTION_TYPE FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return myDataAccess.ExecuteQuery (cmdText, parameters, "WFPROCESS_TRANSITION");
        }

        /// <summary>
        /// Gets an empty process transition.
        /// </summary>
        /// <returns></returns>
        public DataSet GetEmptyProcessTransition ()
        {
            // Requests process -1 to obtain an empty transition table with its schema.
            return GetProcessTransition (-1);
        }
        #endregion


        #region GetLimitTimeUnitValue ( public )
        /// <summary>
        /// Gets the time unit name from its identifier.
        /// </summary>
        /// <param name="timeUnitId">The time unit id.</param>
        /// <returns></returns>
        public string GetLimitTimeUnitValue (string timeUnitId)
        {
            // Reverse lookup: "h" gives "HOURS". An unknown code yields null, the Key of a default
            // KeyValuePair.
            return timeUnits.FirstOrDefault (timeUnit => timeUnit.Value == timeUnitId).Key;
        }
        #endregion


        #region IsProcessDeletionAllowed ( public )
        /// <summary>
        /// Determines whether the process can be deleted (not used as sub-process).
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool IsProcessDeletionAllowed (int processId)
        {
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };

            // First check: any activity of another process that calls this exact name and version
            // blocks deletion.
            string cmdText = @"SELECT COUNT(*) FROM WFACTIVITY A, WFPROCESS P WHERE A.SUBPROCESS=P.NAME
  AND A.SUBPROCESS_VERSION=P.VERSION
  AND A.ID_PROCESS!=P.ID_PROCESS
  AND P.ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0)
            {
                return false;
            }

            // Second check counts the versions of this name when some process with another name
            // calls it without a version. Deletion is refused only when that count is exactly 1:
            // with versions 1 and 2 of "Leave" and an unversioned call from "Main", the count is 2
            // and deletion is allowed; with a single version it is refused.
            cmdText = @"SELECT COUNT(*) FROM WFPROCESS P1 WHERE EXISTS (
  SELECT *
  FROM WFACTIVITY A1, WFPROCESS P2
  WHERE A1.ID_PROCESS=P2.ID_PROCESS
    AND EXISTS (SELECT * FROM WFPROCESS P3 WHERE P3.ID_PROCESS=@ID_PROCESS AND P3.NAME!=P2.NAME AND P3.NAME=A1.SUBPROCESS)
    AND A1.SUBPROCESS_VERSION IS NULL
    AND A1.SUBPROCESS=P1.NAME
)";
            return !(DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) == 1);
        }
        #endregion


        #region IsProcessReadOnly ( public )
        /// <summary>
        /// Determines whether the process is read only (active or archived).
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool IsProcessReadOnly (int processId)
        {
            // ACTIVE and ARCHIVE processes are read-only; an unknown process or ID returns false.
            string status = GetProcessStatus (processId);
            return status != null && (status == "ARCHIVE" || status == "ACTIVE");
        }
        #endregion


        #region IsProcessBuiltInForm ( public )
        /// <summary>
        /// Determines whether the process uses a built-in form.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool IsProcessBuiltInForm (int processId)
        {
            // BUILTIN_FORM equal to "Y"; "N" is given as the default for the lookup.
            string cmdText = "SELECT BUILTIN_FORM FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetStringFieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), "N") == "Y";
        }
        #endregion


        #region IsProcessOpen ( public )
        /// <summary>
        /// Determines whether the process has open requests.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool IsProcessOpen (int processId)
        {
            // Counts requests in state open with any substate.
            string cmdText = @"SELECT COUNT(ID_PROCESS_INST) FROM WFPROCESS_INST WHERE ID_PROCESS=@ID_PROCESS
  AND ID_STATE='open'";
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region IsProcessDataStorageChangeAllowed ( public )
        /// <summary>
        /// Determines whether the file storage method of the process data can be changed (no file yet).
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool IsProcessDataStorageChangeAllowed (int processId)
        {
            // Storage can change only when no file has been stored yet, neither in the process's
            // own data nor in any of its requests.
            var parameters = new Hashtable
                                 {
                                     { "@ID_PROCESS", processId }
                                 };

            // First check: a FILE value on one of the process's default data sets.
            string cmdText = @"SELECT COUNT(WFPROCESS_RELDATA.ID_DATASET_DEFAULT) FROM WFPROCESS_RELDATA, WFDATASET, WFDATASET_VALUE WHERE WFDATASET.ID_DATASET = WFPROCESS_RELDATA.ID_DATASET_DEFAULT
  AND WFDATASET_VALUE.ID_DATASET = WFDATASET.ID_DATASET
  AND (WFPROCESS_RELDATA.ID_PROCESS = @ID_PROCESS)
  AND (WFDATASET.ID_DATATYPE = 'FILE')";
            if (DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) != 0)
            {
                return false;
            }

            // Second check: a FILE value held by any request of the process.
            cmdText = @"SELECT COUNT(WFPROCESS_INST_RELDATA.ID_DATASET) FROM WFPROCESS_INST, WFPROCESS_INST_RELDATA, WFDATASET, WFDATASET_VALUE WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST
  AND WFPROCESS_INST_RELDATA.ID_DATASET = WFDATASET_VALUE.ID_DATASET
  AND WFPROCESS_INST_RELDATA.ID_DATASET = WFDATASET.ID_DATASET
  AND (WFPROCESS_INST.ID_PROCESS = @ID_PROCESS)
  AND (WFDATASET.ID_DATATYPE = 'FILE')";
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) == 0;
        }
        #endregion


        #region ProcessExistInFolder ( public )
        /// <summary>
        /// Determines whether the process exists in the given folder.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool ProcessExistInFolder (int folderId, int processId)
        {
            // True when the process sits in this folder.
            string cmdText = "SELECT COUNT(NAME) FROM WFPROCESS WHERE ID_FOLDER=@ID_FOLDER AND ID_PROCESS=@PROCESS_ID";
            var parameters = new Hashtable
                                 {
                                     { "@ID_FOLDER", folderId },
                                     { "@PROCESS_ID", processId }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region ProcessExists ( public )
        /// <summary>
        /// Determines whether the process exists.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns></returns>
        public bool ProcessExists (int processId)
        {
            // -1 means any version.
            return ProcessExists (processId, -1);
        }

        /// <summary>
        /// Determines whether the process exists with the given version (any version if -1).
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public bool ProcessExists (int processId, int version)
        {
            var parameters = new Hashtable ();
            // The version condition is added only when a version other than -1 is given.
            string cmdText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS" + (version != -1 ? " AND VERSION=@VERSION" : string.Empty);
            parameters.Add ("@ID_PROCESS", processId);
            parameters.Add ("@VERSION", version);
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region ProcessVersionExist ( public )
        /// <summary>
        /// Determines whether the process version exists.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        public bool ProcessVersionExist (int version, string processName)
        {
            // Exact name and version.
            string cmdText = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE VERSION=@VERSION AND NAME=@NAME";
            var parameters = new Hashtable
                                 {
                                     { "@VERSION", version },
                                     { "@NAME", processName }
                                 };
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion


        #region ProcessNameExists ( public )
        /// <summary>
        /// Determines whether the process name exists.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <param name="filterCriterias">The additional filter criterias.</param>
        /// <returns></returns>
        public bool ProcessNameExists (string processName, FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable ();
            string cmdText = "SELECT COUNT(NAME) FROM WFPROCESS WHERE NAME=@NAME";
            // Extra criteria are appended with AND and put their parameters into the same table
            // before @NAME is added.
            cmdText += myDataAccess.BuildFilterCriterias (parameters, filterCriterias, "AND");
            parameters.Add ("@NAME", processName);
            return DataAccess.GetInt32FieldValue (myDataAccess.ExecuteScalar (cmdText, parameters), 0) > 0;
        }
        #endregion
    }
}
