using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// This is the design-time manager for process participants. Every query and transaction runs
    /// through one DataAccess instance. Writing methods begin a transaction only when none is
    /// active on that instance, so callers sharing the instance can group several calls into one
    /// commit; the business-rule methods begin their own.
    /// </summary>
    public class ProcessParticipantsManager
    {
        #region private properties

        /// <summary>
        /// This instance is shared by every call on this manager and handed to the other managers
        /// created here, so their work joins the same transaction. The IsActiveTransaction checks
        /// depend on that sharing.
        /// </summary>
        private readonly DataAccess myDataAccess;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the ProcessParticipantsManager class.
        /// </summary>
        /// <param name="providerName">A string representing the target db provider name. Valid constants are OLEDB and SQLSERVER.</param>
        /// <param name="connectionString">The connection string to the target data source.</param>
        public ProcessParticipantsManager(string providerName, string connectionString)
        {
            // A new DataAccess gives this manager its own transaction state, separate from any
            // other manager's.
            myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the ProcessParticipantsManager class.
        /// </summary>
        /// <param name="parentDataAccess">The Selnotec.My.Data.DataAccess object instance with which to instantiate the ProcessParticipantsManager.</param>
        public ProcessParticipantsManager(DataAccess parentDataAccess)
        {
            // The given instance is used by reference, so this manager runs inside any transaction
            // the parent has already begun.
            myDataAccess = parentDataAccess;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds an existing process participant to the specified workflow process participant list. The associated role is set to
        /// Requester when the process has no requester yet, else to Actor.
        /// </summary>
        /// <param name="participantId">The identifier of the participant to add to the process participant list.</param>
        /// <param name="processId">The identifier of workflow process to which to add the participant.</param>
        /// <param name="currentUser">The current user's identity. </param>
        /// <remarks>A supervisor scope query cannot be defined when adding the participant to the process participant list.</remarks>
        public void AddParticipantToProcess(int participantId, int processId, WorkflowUserIdentity currentUser)
        {
            // This loads the link and process tables so UpdateParticipant creates their adapters
            // and finds the process row it stamps. The process must therefore exist.
            DataSet participantDataSet =
                GetParticipant(participantId,
                               processId,
                               null,
                               new[] { "WFPROCESS_PARTICIPANT", "WFPROCESS" },
                               null);

            DataRow processParticipantDataRow = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].NewRow();
            processParticipantDataRow["ID_PROCESS"] = processId;
            processParticipantDataRow["ID_PARTICIPANT"] = participantId;

            // The first participant added to a process becomes its REQUESTER and every later one
            // an ACTOR; -1 counts every holder of the role.
            if (CountParticipantRoleFromProcess(-1, processId, "REQUESTER") == 0)
            {
                processParticipantDataRow["ID_PARTICIPANT_ROLE"] = "REQUESTER";
            }
            else
            {
                processParticipantDataRow["ID_PARTICIPANT_ROLE"] = "ACTOR";
            }

            // The defaults are graphical view on and every other right off, with a supervisor mask
            // of 0.
            processParticipantDataRow["VIEW_GRAPHICS"] = "Y";
            processParticipantDataRow["ACCESS_ALL_REQUESTS"] = "N";
            processParticipantDataRow["REASSIGN_ACTION"] = "N";
            processParticipantDataRow["CANCEL_REQUEST"] = "N";
            processParticipantDataRow["VIEW_STATISTICS"] = "N";
            processParticipantDataRow["SUPERVISOR_ACCESSRIGHTS"] = 0;

            int participantDispOrder = GetNewProcessParticipantDispOrder(processId);
            processParticipantDataRow["DISP_ORDER"] = participantDispOrder;

            participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(processParticipantDataRow);

            // Without an open transaction UpdateParticipant commits on its own; with one, this
            // call joins it.
            UpdateParticipant(participantId, participantDataSet, currentUser, false);
        }

        /// <summary>
        /// Counts the process activities associated to the specified process participant identifier.
        /// </summary>
        /// <param name="participantId">The participant identifier.</param>
        /// <returns>Returns the count of participant associated process activities.</returns>
        public int CountActionFromParticipant(int participantId)
        {
            // The cast picks the FilterCriteriaCollection overload; a bare null would match both
            // this and the string overload and not compile. With no criteria, every WFACTIVITY row
            // of the participant is counted, across all processes.
            return CountActionFromParticipant(participantId, (FilterCriteriaCollection)null);
        }

        /// <summary>
        /// Counts the process activities associated to the specified process participant identifier and specified assign type.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="assignType">An activity assignment type.</param>
        /// <returns>Returns the count of participant associated process activities of the specified assign
        /// type.</returns>
        public int CountActionFromParticipant(int participantId, string assignType)
        {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_ASSIGN_TYPE", assignType, ComparisonOperators.Equal));

            return CountActionFromParticipant(participantId, filterCriterias);
        }

        /// <summary>
        /// Counts the process activity associated to the specified process participant identifier, satisfying specified criterias.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns the count of process activity associated to the specified process participant identifier,
        /// satisfying specified criterias.</returns>
        public int CountActionFromParticipant(int participantId, FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable();
            var sqlQuery = "";

            sqlQuery += " SELECT COUNT(ID_PROCESS) " +
                          "FROM WFACTIVITY " +
                         "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
            parameters.Add("@ID_PARTICIPANT", participantId);

            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the specified process participant's user, group or directory associations to workflow processes.
        /// </summary>
        /// <param name="participantId">An process participant identifier.</param>
        /// <param name="type">An association type from process participant (USERS | GROUPS | DIRECTORIES | ALL).</param>
        /// <returns>Returns the count of the specified process participant.</returns>
        public int CountAssociationFromParticipant(int participantId, string type)
        {
            // Each named type returns the sum of the two other association types, not of itself.
            // USERS gives groups plus directories; GROUPS gives active users plus directories;
            // DIRECTORIES gives active users plus groups. For example, 2 active users, 1 group and
            // 3 directories with type GROUPS give 2 + 3 = 5. ALL adds all three. Any other value,
            // null included, falls to the default and gives 0.
            switch (type)
            {
                case "USERS":
                    return CountGroupsFromParticipant(participantId) + CountDirectoriesFromParticipant(participantId);
                case "GROUPS":
                    return CountActiveUsersFromParticipant(participantId) + CountDirectoriesFromParticipant(participantId);
                case "DIRECTORIES":
                    return CountActiveUsersFromParticipant(participantId) + CountGroupsFromParticipant(participantId);
                case "ALL":
                    return CountActiveUsersFromParticipant(participantId) + CountGroupsFromParticipant(participantId) + CountDirectoriesFromParticipant(participantId);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Counts the coordinators associated to the specified process participant identifier.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <returns>Returns the process participant number of coordinators.</returns>
        public int CountCoordinatorsFromParticipant(int participantId)
        {
            var parameters = new Hashtable();
            // This counts every mapping flagged as coordinator, whatever its MAPTO value.
            var sqlQuery = "Select count(ID_PARTICIPANT) " +
                             "FROM WFPARTICIPANT_MAPTO " +
                            "WHERE ID_PARTICIPANT = @ID_PARTICIPANT " +
                              "AND WFPARTICIPANT_MAPTO.COORDINATOR='Y'";

            parameters.Add("@ID_PARTICIPANT", participantId);
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the directories associated to the specified process participant identifier.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <returns>Returns the process participant number of directories.</returns>
        public int CountDirectoriesFromParticipant(int participantId)
        {
            // MAPTO uses 'DIRECTORY' (singular) for directories and 'GROUPS' (plural) for groups.
            // GetParticipant and IsUserMemberParticipant use the same literals, so they must
            // change together.
            var sqlQuery = "Select count(ID_DIRECTORY) " +
                             "FROM WFPARTICIPANT_MAPTO " +
                            "WHERE ID_PARTICIPANT = @ID_PARTICIPANT " +
                              "AND WFPARTICIPANT_MAPTO.MAPTO='DIRECTORY'";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the groups associated to the specified process participant identifier.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <returns>Returns the process participant number of groups.</returns>
        public int CountGroupsFromParticipant(int participantId)
        {
            string sqlQuery = "Select count(ID_GROUP) " +
                                "FROM WFPARTICIPANT_MAPTO " +
                               "WHERE ID_PARTICIPANT = @ID_PARTICIPANT " +
                                 "AND WFPARTICIPANT_MAPTO.MAPTO='GROUPS'";

            var parameters = new Hashtable {{"@ID_PARTICIPANT", participantId}};
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the participants that belong to a workflow process.
        /// </summary>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns the number of process participants satisfying specified criterias.</returns>
        /// <remarks>
        /// The Selnotec.My.Data.FilterCriteriaCollection must contain the processId criteria. The FilterCriteria's SqlField associated to processId must be WFPROCESS_PARTICIPANT.ID_PROCESS.
        /// </remarks>
        public int CountParticipantsFromProcess(FilterCriteriaCollection filterCriterias)
        {
            bool isGlobalScopeSpecified = false;
            var parameters = new Hashtable();

            // filterCriterias must not be null. A GLOBAL_SCOPE criterion refers to WFPARTICIPANT,
            // so that table is added to the FROM list only in that case.
            if (filterCriterias.Contains("GLOBAL_SCOPE"))
            {
                isGlobalScopeSpecified = true;
            }

            //							Must pass the filter to fetch the processes using GLOBAL_SCOPE column
            string sqlQuery = "SELECT COUNT(WFPROCESS_PARTICIPANT.ID_PARTICIPANT) " +
                                "FROM WFPROCESS_PARTICIPANT " + (isGlobalScopeSpecified ? ", WFPARTICIPANT " : String.Empty);

            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");

            if (isGlobalScopeSpecified)
            {
                // The join condition is appended after the filters with AND. This relies on the
                // filters having opened a WHERE clause, which the GLOBAL_SCOPE criterion provides
                // whenever this branch runs.
                sqlQuery += " AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT = WFPARTICIPANT.ID_PARTICIPANT";
            }

            object count = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(count, 0);
        }

        /// <summary>
        /// Counts the specified role associated to a participant identifier in a workflow process identifier.
        /// </summary>
        /// <param name="participantId">The participant identifier. A value of -1 indicates the participant is ignored.</param>
        /// <param name="processId">The process identifier.</param>
        /// <param name="participantRole">The participant role to count.</param>
        /// <returns>Returns the specified role count.</returns>
        public int CountParticipantRoleFromProcess(int participantId, int processId, string participantRole)
        {
            var parameters = new Hashtable();
            var filterCriterias = new FilterCriteriaCollection();

            //				Must pass filters to fetch processes
            filterCriterias.Add(new FilterCriteria("ID_PARTICIPANT_ROLE", participantRole, ComparisonOperators.Equal));
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));

            // With a real participant id the criterion is NotEqual, so the count covers the other
            // participants holding the role, not this one. -1 drops the criterion and counts every
            // holder. For example, if participant 5 is the only REQUESTER, participant 5 gives 0
            // while -1 gives 1.
            if (participantId != -1)
                filterCriterias.Add(new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.NotEqual));

            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFPROCESS_PARTICIPANT";

            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the number of users in the directory manager.
        /// </summary>
        /// <returns>Returns the number of users.</returns>
        public int CountUsers()
        {
            string sqlQuery = "SELECT COUNT(ID_USER) " +
                                "FROM USERS";

            object result = myDataAccess.ExecuteScalar(sqlQuery);
            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the total number of process participant's users.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <returns>Returns the total number of process participant's users.</returns>
        public int CountUsersFromParticipant(int participantId)
        {
            // This unions the active users mapped directly, through a group and through a
            // directory. UNION drops duplicates and the outer GROUP BY keeps one row per user, so
            // a user reached both directly and through a mapped group counts 1, not 2. Coordinator
            // mappings are not excluded here.
            string sqlQuery = "(SELECT COUNT(ID_USER) " +
                                 "FROM (SELECT ID_USER " +
                                         "FROM ( SELECT USERS.ID_USER " +
                                                  "FROM USERS,WFPARTICIPANT_MAPTO PAM " +
                                                 "WHERE USERS.ID_USER=PAM.ID_USER " +
                                                   "AND USERS.ACTIVE='Y' " +
                                                   "AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT " +

                                                 "UNION " +

                                                "SELECT USERS_GROUPS.ID_USER " +
                                                  "FROM USERS,USERS_GROUPS,WFPARTICIPANT_MAPTO PAM " +
                                                 "WHERE USERS.ID_USER=USERS_GROUPS.ID_USER " +
                                                   "AND USERS_GROUPS.ID_GROUP=PAM.ID_GROUP " +
                                                   "AND USERS.ACTIVE='Y' " +
                                                   "AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT " +
                                               "UNION " +
                                        "SELECT USERS.ID_USER " +
                                          "FROM USERS,WFPARTICIPANT_MAPTO PAM " +
                                         "WHERE USERS.ID_DIRECTORY=PAM.ID_DIRECTORY " +
                                           "AND USERS.ACTIVE='Y' " +
                                           "AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT " +
                                                        ") SI1 " +
                                     "GROUP BY ID_USER) SI2)";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Counts the distinct number of participants' associated active users. The users must be active (active flag = Y).
        /// </summary>
        /// <param name="participantId">The participants identifier.</param>
        /// <returns>The distinct number of participants' associated active users.</returns>
        public int CountActiveUsersFromParticipant(int participantId)
        {
            // Users are matched on the ID_USER of the mapping row only, excluding coordinator
            // mappings and users whose ACTIVE flag is not 'Y'.
            string sqlQuery = " SELECT COUNT(USERS.ID_USER) " +
                                "FROM USERS, WFPARTICIPANT_MAPTO " +
                               "WHERE USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER " +
                                 "AND WFPARTICIPANT_MAPTO.COORDINATOR = 'N' " +
                                 "AND USERS.ACTIVE='Y' " +
                                 "AND WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0);
        }

        /// <summary>
        /// Deletes a user from a process participant's delegates table.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="userId">A user identifier.</param>
        public void DeleteDelegate(int participantId, int userId)
        {
            DbDataAdapter deleteDataAdapter = null;
            DataSet delegateDataSet = null;

            // A transaction is begun only when the caller has none. Commit and rollback below are
            // done only by the call that began it, so an outer transaction stays under the
            // caller's control.
            bool isNoTransact = !myDataAccess.IsActiveTransaction;
            if(isNoTransact)
                myDataAccess.BeginTransaction();

            try
            {
                const string sqlQuery = "DELETE " +
                                          "FROM WFDELEGATE " +
                                         "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                                           "AND ID_USER=@ID_USER";

                deleteDataAdapter = myDataAccess.CreateDeleteAdapter(sqlQuery);
                delegateDataSet = GetDelegateUser(participantId, userId);

                // GetDelegate groups by user and participant, so at most one row matches. When
                // none does, nothing is marked and the update has nothing to delete.
                if (delegateDataSet.Tables["WFDELEGATE"].Rows.Count > 0)
                    delegateDataSet.Tables["WFDELEGATE"].Rows[0].Delete();

                myDataAccess.ExecuteUpdates(deleteDataAdapter, delegateDataSet, "WFDELEGATE");

                if(isNoTransact)
                    myDataAccess.CommitTransaction();
            }
            catch
            {
                if(isNoTransact)
                    myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                if (deleteDataAdapter != null)
                    deleteDataAdapter.Dispose();

                // The DataSet is created and owned here, so it is disposed along with the adapter.
                if (delegateDataSet != null)
                    delegateDataSet.Dispose();
            }
        }

        /// <summary>
        /// Deletes a participant.
        /// </summary>
        /// <param name="participantId">The process participant identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <param name="currentUser">The current user's identity. </param>
        /// <remarks>participantId and processId must have valid values. This operation performs a physical delete of the
        /// participant row and updates the modification date of the given process.</remarks>
        public void DeleteParticipant(int participantId, int processId, WorkflowUserIdentity currentUser)
        {
            DataSet dataSetParticipant = null;
            KeyedList updateAdapterList = null;

            // This follows the same nesting rule as DeleteDelegate.
            bool isNoTransaction = !myDataAccess.IsActiveTransaction;
            if (isNoTransaction)
                myDataAccess.BeginTransaction();

            try
            {
                updateAdapterList = new KeyedList();

                string sqlQuery = "SELECT WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME, WFPARTICIPANT.DESCRIPTION, WFPARTICIPANT.GLOBAL_SCOPE, WFPARTICIPANT.ID_PROCESS, WFPARTICIPANT.ID_PARTICIPANT_TYPE " +
                                    "FROM WFPARTICIPANT " +
                                   "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";

                // Only WFPARTICIPANT and WFPROCESS get adapters, so only the participant row is
                // deleted and the process row stamped. Mappings, links, activities and delegations
                // of the participant are not touched here.
                updateAdapterList.Add("WFPARTICIPANT", myDataAccess.CreateAdapter(sqlQuery, true));

                dataSetParticipant = GetParticipant(participantId, processId, null, new[] { "WFPROCESS" }, null);
                // A missing participant leaves nothing to delete, but the process is still
                // stamped.
                if (dataSetParticipant.Tables["WFPARTICIPANT"].Rows.Count > 0)
                    dataSetParticipant.Tables["WFPARTICIPANT"].Rows[0].Delete();

                // Rows[0] requires the process to exist. Otherwise the exception rolls back a
                // transaction begun here.
                DataRow processRow = dataSetParticipant.Tables["WFPROCESS"].Rows[0];
                processRow["DATE_UPDATE"] = DateTime.UtcNow;
                processRow["ID_USER_UPDATE"] = currentUser.UserId;

                sqlQuery = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.ID_FOLDER, WFPROCESS.NAME, WFPROCESS.DESCRIPTION, WFPROCESS.VERSION, WFPROCESS.LIMIT, WFPROCESS.ID_DURATION_UNIT, WFPROCESS.ID_PROCESS_STATUS, WFPROCESS.DATE_CREATION, WFPROCESS.DATE_UPDATE, WFPROCESS.ID_USER_CREATION, WFPROCESS.ID_USER_UPDATE, WFPROCESS.HELP, WFPROCESS.HELP_LINK, WFPROCESS.HELP_MAIL, WFPROCESS.ARCHIVE_ACTIVITY_RESULT, WFPROCESS.NOTIFY_COMPLETE, WFPROCESS.XPDL_WF, WFPROCESS.DURATION_WORKHOUR, WFPROCESS.SUBFLOW, WFPROCESS.ACCESSLEVEL " +
                             "FROM  WFPROCESS " +
                            "WHERE ID_PROCESS=@ID_PROCESS";

                updateAdapterList.Add("WFPROCESS", myDataAccess.CreateAdapter(sqlQuery, true));

                myDataAccess.ExecuteUpdates(updateAdapterList, dataSetParticipant);

                if (isNoTransaction)
                    myDataAccess.CommitTransaction();
            }
            catch
            {
                if (isNoTransaction)
                    myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                if (updateAdapterList != null)
                {
                    foreach (object item in updateAdapterList.Values)
                    {
                        DbDataAdapter adapter = (DbDataAdapter)item;
                        adapter.Dispose();
                    }
                }
                if (dataSetParticipant != null) dataSetParticipant.Dispose();
            }
        }

        /// <summary>
        /// Deletes a participant from a process participant list.
        /// </summary>
        /// <param name="participantId">The process participant identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <param name="currentUser">The current user's identity. </param>
        /// <remarks>participantId and processId must have valid values.</remarks>
        public void DeleteParticipantFromProcess(int participantId, int processId, WorkflowUserIdentity currentUser)
        {
            KeyedList updateAdapterList = null;
            DataSet participantDataSet = null;

            bool isNoTransaction = !myDataAccess.IsActiveTransaction;
            if (isNoTransaction)
                myDataAccess.BeginTransaction();

            try
            {
                updateAdapterList = new KeyedList();

                // Only the key columns of WFPARTICIPANT are loaded. No adapter is made for
                // WFPARTICIPANT below, so the participant itself survives; only its link to this
                // process and the data tied to that link are removed.
                participantDataSet =
                    GetParticipant(participantId,
                                   processId,
                                   new[] { "ID_PARTICIPANT", "ID_PROCESS" },
                                   new[] { "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFPROCESS_RELDATA_RESTRICT", "WFACTIVITY_NOTIFY" },
                                   null);

                string sqlQuery = "SELECT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.ID_PARTICIPANT, WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE, WFPROCESS_PARTICIPANT.VIEW_GRAPHICS, WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS, WFPROCESS_PARTICIPANT.REASSIGN_ACTION, WFPROCESS_PARTICIPANT.CANCEL_REQUEST, WFPROCESS_PARTICIPANT.VIEW_STATISTICS, WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY, WFPROCESS_PARTICIPANT.DISP_ORDER " +
                                    "FROM WFPROCESS_PARTICIPANT " +
                                   "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                                     "AND ID_PROCESS=@ID_PROCESS";

                updateAdapterList.Add("WFPROCESS_PARTICIPANT", myDataAccess.CreateAdapter(sqlQuery, true));

                // The link is keyed by participant and process, so there is at most one row.
                if (participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Count > 0)
                    participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0].Delete();

                sqlQuery = "SELECT WFPROCESS_RELDATA_RESTRICT.ID_PROCESS, WFPROCESS_RELDATA_RESTRICT.ID_RELDATA, WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT " +
                             "FROM WFPROCESS_RELDATA_RESTRICT " +
                            "WHERE WFPROCESS_RELDATA_RESTRICT.ID_PROCESS=@ID_PROCESS " +
                              "AND WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT=@ID_PARTICIPANT";

                updateAdapterList.Add("WFPROCESS_RELDATA_RESTRICT", myDataAccess.CreateAdapter(sqlQuery, true));

                // This removes every workflow data restriction of the participant in this process.
                foreach (DataRow row in participantDataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
                {
                    row.Delete();
                }

                sqlQuery = "SELECT WFACTIVITY_NOTIFY.ID_PROCESS, WFACTIVITY_NOTIFY.ID_ACTIVITY, WFACTIVITY_NOTIFY.NUM_NOTIFY, WFACTIVITY_NOTIFY.MAPTO, WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE, WFACTIVITY_NOTIFY.ID_PARTICIPANT, WFACTIVITY_NOTIFY.ID_PROCESS_NOTIFY, WFACTIVITY_NOTIFY.ID_ACTIVITY_NOTIFY, WFACTIVITY_NOTIFY.EMAILS_ADDR, WFACTIVITY_NOTIFY.CONDITION, WFACTIVITY_NOTIFY.ID_RELDATA, WFACTIVITY_NOTIFY.ID_RELDATA_TEMPLATE " +
                             "FROM WFACTIVITY_NOTIFY " +
                            "WHERE WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS " +
                              "AND WFACTIVITY_NOTIFY.ID_PARTICIPANT=@ID_PARTICIPANT " +
                              "AND WFACTIVITY_NOTIFY.MAPTO='PARTICIPANT'";

                updateAdapterList.Add("WFACTIVITY_NOTIFY", myDataAccess.CreateAdapter(sqlQuery, true));

                // Only notifications addressed to the participant (MAPTO 'PARTICIPANT') in this
                // process were loaded, so only those are removed.
                foreach (DataRow row in participantDataSet.Tables["WFACTIVITY_NOTIFY"].Rows)
                {
                    row.Delete();
                }

                // This is the same stamp as in DeleteParticipant, so the process must exist.
                DataRow processRow = participantDataSet.Tables["WFPROCESS"].Rows[0];
                processRow["DATE_UPDATE"] = DateTime.UtcNow;
                processRow["ID_USER_UPDATE"] = currentUser.UserId;

                sqlQuery = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.ID_FOLDER, WFPROCESS.NAME, WFPROCESS.DESCRIPTION, WFPROCESS.VERSION, WFPROCESS.LIMIT, WFPROCESS.ID_DURATION_UNIT, WFPROCESS.ID_PROCESS_STATUS, WFPROCESS.DATE_CREATION, WFPROCESS.DATE_UPDATE, WFPROCESS.ID_USER_CREATION, WFPROCESS.ID_USER_UPDATE, WFPROCESS.HELP, WFPROCESS.HELP_LINK, WFPROCESS.HELP_MAIL, WFPROCESS.ARCHIVE_ACTIVITY_RESULT, WFPROCESS.NOTIFY_COMPLETE, WFPROCESS.XPDL_WF, WFPROCESS.DURATION_WORKHOUR, WFPROCESS.SUBFLOW, WFPROCESS.ACCESSLEVEL " +
                             "FROM  WFPROCESS " +
                            "WHERE ID_PROCESS=@ID_PROCESS";

                updateAdapterList.Add("WFPROCESS", myDataAccess.CreateAdapter(sqlQuery, true));

                myDataAccess.ExecuteUpdates(updateAdapterList, participantDataSet);

                if (isNoTransaction)
                    myDataAccess.CommitTransaction();
            }
            catch
            {
                if (isNoTransaction)
                    myDataAccess.RollbackTransaction();
                throw;
            }
            finally
            {
                if (updateAdapterList != null)
                {
                    foreach (object item in updateAdapterList.Values)
                    {
                        DbDataAdapter adapter = (DbDataAdapter)item;
                        adapter.Dispose();
                    }
                }
                if (participantDataSet != null) participantDataSet.Dispose();
            }
        }

        /// <summary>
        /// Retrieves the process activities rows for a participant.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="processId">A process identifier.</param>
        /// <returns>Returns the DataSet of the participant associated activities.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>
        /// The WFACTIVITY table is the key source for the DataSet.
        /// </remarks>
        public DataSet GetActivity(int participantId, int processId)
        {
            // No extra criteria are applied; the query keeps only its fixed conditions.
            return GetActivity(participantId, processId, null);
        }

        /// <summary>
        /// Retrieves the process activities rows for a participant. Use FilterCriteriaCollection to impose filters to the query.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="processId">The process identifier.</param>
        /// <param name="filterCriteria">Filter criterias to satisfy.</param>
        /// <returns>Returns the DataSet of the participant associated activities satisfying specified rules.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>
        /// The WFACTIVITY table is the key source for the DataSet.
        /// </remarks>
        public DataSet GetActivity(int participantId, int processId, FilterCriteriaCollection filterCriteria)
        {
            var parameters = new Hashtable();
            var sqlQuery = "SELECT WFACTIVITY.* " +
                             "FROM WFACTIVITY " +
                            "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                              "AND ID_PROCESS=@ID_PROCESS";

            parameters.Add("@ID_PARTICIPANT", participantId);
            parameters.Add("@ID_PROCESS", processId);

            // Criteria follow the fixed WHERE with AND.
            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "AND");
            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFACTIVITY");
        }

        /// <summary>
        /// Retrieves a process participant's delegation rows.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns the DataSet of participant delegations.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        public DataSet GetDelegate(int participantId, FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable();
            var sqlQuery = "SELECT ID_USER,ID_PARTICIPANT " +
                             "FROM WFDELEGATE " +
                            "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";

            parameters.Add("@ID_PARTICIPANT", participantId);
            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");

            // GROUP BY collapses duplicate delegation rows into one row per user and participant.
            sqlQuery += " GROUP BY ID_USER,ID_PARTICIPANT";

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFDELEGATE");
        }

        /// <summary>
        /// Retrieves a process participant's delegation row for the specified user identifier.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="userId">A user identifier.</param>
        /// <returns>Returns the specified delegations.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        public DataSet GetDelegateUser(int participantId, int userId)
        {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_USER", userId, ComparisonOperators.Equal));
            return GetDelegate(participantId, filterCriterias);
        }

        /// <summary>
        /// Retrieves a DataSet containing a list of available directories.
        /// </summary>
        /// <param name="selectedColumns">An array of strings containing the column names to return. Specify null to include all
        /// columns.</param>
        /// <param name="sortColumns">List of columns to sort.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns a DataSet containing the table of directories satisfying the specified criterias.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>		
        /// <remarks>Row access: the DIRECTORY table is the key source for the DataSet. The rows visible to the current
        /// user all rows of this table.</remarks>		
        /// <remarks>Uses the "DIRECTORY" key for the returned DataSet.</remarks>		
        public DataSet GetDirectories(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string dataColumns = "";
            bool joinTables = false;

            var parameters = new Hashtable();
            var selectedColumnsPair = new Hashtable();

            // Null selects every DIRECTORY column. Column names are Hashtable keys, so naming the
            // same column twice throws ArgumentException.
            if (selectedColumns == null)
            {
                dataColumns += "DIRECTORY.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectedColumnsPair.Add("DIRECTORY.*", null);
                            break;
                        case "ID_DIRECTORY":
                            selectedColumnsPair.Add("DIRECTORY.ID_DIRECTORY", null);
                            break;
                        // Selecting ID_PARTICIPANT is what pulls WFPARTICIPANT_MAPTO into the
                        // query. The other names are qualified because both tables carry
                        // ID_DIRECTORY.
                        case "ID_PARTICIPANT":
                            selectedColumnsPair.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            joinTables = true;
                            break;
                        default:
                            selectedColumnsPair.Add(selectedColumn, null);
                            break;
                    }
                }
                dataColumns += myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " +
                             "FROM DIRECTORY";

            if (joinTables)
            {
                sqlQuery += ",WFPARTICIPANT_MAPTO " +
                            "WHERE DIRECTORY.ID_DIRECTORY=WFPARTICIPANT_MAPTO.ID_DIRECTORY";
            }
            // With the join the WHERE already exists, so filters are added with AND; without it,
            // the filters open the WHERE.
            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, joinTables ? "AND" : "WHERE");

            if (sortColumns != null)
            {
                sqlQuery += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "DIRECTORY");
        }

        /// <summary>
        /// Retrieves an empty WFPARTICIPANT DataSet.
        /// </summary>
        /// <param name="processId">The process participant identifier.</param>
        /// <param name="includeRelations">Indicates if related tables should be included in the result DataSet.</param>
        /// <returns>Returns an empty WFPARTICIPANT DataSet.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        public DataSet GetEmptyParticipant(int processId, bool includeRelations)
        {
            // Participant id -1 matches no participant row as long as identifiers are positive.
            // The tables still come back with their columns, ready for new rows, and with the
            // process row for the update stamp.
            return GetParticipant(-1, processId, null, includeRelations ? new[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS" } : null, null);
        }

        /// <summary>
        /// Retrieves a DataSet containing a list of available groups and their directories.
        /// </summary>
        /// <param name="selectedColumns">An array of strings containing the column names to return. Specify null to include all
        /// columns.</param>
        /// <param name="sortColumns">List of columns to sort.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns a DataSet containing the table of groups satisfying the specified criterias.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the GROUPS table is the key source for the DataSet. The rows visible to the current user
        /// all rows of this table.</remarks>
        /// <remarks>Uses the GROUPS key for the returned DataSet.</remarks>	
        public DataSet GetGroups(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string dataColumns;
            bool joinTables = false;

            var parameters = new Hashtable();
            var selectedColumnsPair = new Hashtable();

            if (selectedColumns == null)
            {
                dataColumns = "GROUPS.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectedColumnsPair.Add("GROUPS.*", null);
                            break;
                        case "ID_GROUP":
                            selectedColumnsPair.Add("GROUPS.ID_GROUP", null);
                            break;
                        case "ID_DIRECTORY":
                            selectedColumnsPair.Add("DIRECTORY.ID_DIRECTORY", null);
                            break;
                        case "DIRNAME":
                            selectedColumnsPair.Add("DIRECTORY.DIRNAME", null);
                            break;
                        case "NB_UTILIZATION":
                            // NB_UTILIZATION counts the groups, in any directory, that share this
                            // group's name. For example, a name used in two directories gives 2 on
                            // both rows.
                            selectedColumnsPair.Add("NB_UTILIZATION", "(SELECT COUNT(G.ID_GROUP) FROM GROUPS G WHERE G.GROUPNAME=GROUPS.GROUPNAME)");
                            break;
                        case "ID_PARTICIPANT":
                            selectedColumnsPair.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            joinTables = true;
                            break;
                        default:
                            selectedColumnsPair.Add(selectedColumn, null);
                            break;
                    }
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " +
                             "FROM GROUPS, DIRECTORY" + (joinTables ? ",WFPARTICIPANT_MAPTO" : "") + " " +
                            "WHERE GROUPS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY" + (joinTables ? " AND GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP" : "");

            if (filterCriterias != null && filterCriterias.Contains("ID_DIRECTORY"))
            {
                // GROUPS and DIRECTORY both have ID_DIRECTORY, so the criterion is pinned to
                // DIRECTORY. The caller's criterion object is changed in place.
                filterCriterias["ID_DIRECTORY"].SqlField = "DIRECTORY.ID_DIRECTORY";
            }

            // The fixed join already opened the WHERE, so filters always use AND.
            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
            if (sortColumns != null)
            {
                sqlQuery += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "GROUPS");
        }

        /// <summary>
        /// Gets next Mapto's number of the process participant.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <returns>Returns the next Mapto number.</returns>
        public int GetMaptoNumber(int participantId)
        {
            string sqlQuery = "SELECT MAX(NUM_MAPTO) " +
                                "FROM WFPARTICIPANT_MAPTO " +
                               "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            // Numbering is per participant. For example, a highest NUM_MAPTO of 3 gives 4.
            return DataAccess.GetInt32FieldValue(result, 0) + 1;
        }

        /// <summary>
        /// Gets the new participant identifier using the current maximum identifier.
        /// </summary>
        /// <returns>Returns the new process participant identifier.</returns>
        public int GetNewParticipantIdentifier()
        {
            string sqlQuery = "SELECT MAX(ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT";

            object identifier = myDataAccess.ExecuteScalar(sqlQuery);

            // This is one sequence over all participants, not per process. For example, a highest
            // identifier of 41 gives 42. The value is only read, not reserved.
            return DataAccess.GetInt32FieldValue(identifier, 0) + 1;
        }
        
        /// <summary>
        /// Gets the new process participant display order using the current maximum display order.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <returns>Returns the next process participant display order.</returns>
        public int GetNewProcessParticipantDispOrder(int processId)
        {
            const string sqlQuery = "SELECT MAX(DISP_ORDER) " +
                                      "FROM WFPROCESS_PARTICIPANT " +
                                     "WHERE WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable {{ "@ID_PROCESS", processId }};
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            // Gaps are not filled. For example, DISP_ORDER values 1, 2 and 5 in the process give
            // 6.
            return DataAccess.GetInt32FieldValue(result, 0) + 1;
        }

        /// <summary>
        /// Retrieves a DataSet containing a specific workflow process participant and related tables.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="processId">A process participant identifier.</param>
        /// <param name="selectedColumns">An array of strings containing the column names to return of the participant. Specify null to include all
        /// columns.</param>
        /// <param name="relationsTableName">A list of related tables to return (WFPARTICIPANT_MAPTO, WFPROCESS_PARTICIPANT, WFPROCESS, WFACTIVITY, WFACTIVITY_NOTIFY, WFPROCESS_RELDATA_RESTRICT, WFDELEGATE).</param>
        /// <param name="cat">Type of required data related to WFPARTICIPANT_MAPTO (USERS | GROUPS | DIRECTORIES | COORDINATORS | COORD_USERS | COORD_GROUP | COORD_DIR | GROUP_DIR).</param>
        /// <returns>Returns a DataSet containing the participant and the specified related tables.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: no access control is inforced.</remarks>
        /// <remarks>Uses the "WFPARTICIPANT" key for the returned DataSet.</remarks>
        public DataSet GetParticipant(int participantId, int processId, string[] selectedColumns, string[] relationsTableName, string cat)
        {
            string dataColumns;
            var parameters = new Hashtable();
            var selectedColumnsPair = new Hashtable();
            var filterCriterias = new FilterCriteriaCollection();

            if (selectedColumns == null)
            {
                dataColumns = "WFPARTICIPANT.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectedColumnsPair.Add("WFPARTICIPANT.*", null);
                            break;
                        case "NB_UTIL_PROCESS":
                            // NB_UTIL_PROCESS is the number of processes linked to the
                            // participant. FOLDER_PERM is the number of WFFOLDER_PERM rows that
                            // name it.
                            selectedColumnsPair.Add(selectedColumn, "(SELECT COUNT(ID_PROCESS) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            break;
                        case "FOLDER_PERM":
                            selectedColumnsPair.Add(selectedColumn, "(SELECT COUNT(ID_FOLDER) FROM WFFOLDER_PERM WHERE ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT)");
                            break;
                        default:
                            selectedColumnsPair.Add(selectedColumn, null);
                            break;
                    }
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " +
                             "FROM WFPARTICIPANT " +
                            "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";

            parameters.Add("@ID_PARTICIPANT", participantId);
            // @ID_PROCESS is unused by the main query, but this Hashtable is shared with the
            // related-table queries below, which do use it. Removing it would break those queries.
            parameters.Add("@ID_PROCESS", processId);

            DataSet participantData = myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFPARTICIPANT");

            // Without relations, only the WFPARTICIPANT table is returned.
            if (relationsTableName == null)
                return participantData;

            // Unknown relation names are skipped. Every related table is filled into the same
            // DataSet, so UpdateParticipant later finds an adapter target for each table that is
            // present.
            foreach (string relationTableName in relationsTableName)
            {
                switch (relationTableName)
                {
                    case "WFPARTICIPANT_MAPTO":
                        sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT, WFPARTICIPANT_MAPTO.NUM_MAPTO, WFPARTICIPANT_MAPTO.MAPTO, WFPARTICIPANT_MAPTO.ID_DIRECTORY, WFPARTICIPANT_MAPTO.ID_GROUP, WFPARTICIPANT_MAPTO.ID_USER, WFPARTICIPANT_MAPTO.COORDINATOR " +
                                     "FROM WFPARTICIPANT_MAPTO " +
                                    "WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";

                        // cat only affects WFPARTICIPANT_MAPTO; null or an unknown value loads
                        // every mapping. The first four values become filter criteria, while the
                        // COORD_ and GROUP_DIR values are written into the SQL directly. For
                        // example, COORD_GROUP yields coordinator user mappings plus group
                        // mappings.
                        switch (cat)
                        {
                            case "USERS":
                                filterCriterias.Add(new FilterCriteria("MAPTO", "USERS", ComparisonOperators.Equal));
                                filterCriterias.Add(new FilterCriteria("COORDINATOR", "N", ComparisonOperators.Equal));
                                break;
                            case "GROUPS":
                                filterCriterias.Add(new FilterCriteria("MAPTO", "GROUPS", ComparisonOperators.Equal));
                                break;
                            case "DIRECTORIES":
                                filterCriterias.Add(new FilterCriteria("MAPTO", "DIRECTORY", ComparisonOperators.Equal));
                                break;
                            case "COORDINATORS":
                                filterCriterias.Add(new FilterCriteria("MAPTO", "USERS", ComparisonOperators.Equal));
                                filterCriterias.Add(new FilterCriteria("COORDINATOR", "Y", ComparisonOperators.Equal));
                                break;
                            case "COORD_USERS":
                                sqlQuery += " AND WFPARTICIPANT_MAPTO.MAPTO = 'USERS'";
                                break;
                            case "COORD_GROUP":
                                sqlQuery += " AND ((WFPARTICIPANT_MAPTO.MAPTO = 'USERS' AND WFPARTICIPANT_MAPTO.COORDINATOR = 'Y') OR WFPARTICIPANT_MAPTO.MAPTO = 'GROUPS')";
                                break;
                            case "COORD_DIR":
                                sqlQuery += " AND ((WFPARTICIPANT_MAPTO.MAPTO = 'USERS' AND WFPARTICIPANT_MAPTO.COORDINATOR = 'Y') OR WFPARTICIPANT_MAPTO.MAPTO = 'DIRECTORY')";
                                break;
                            case "GROUP_DIR":
                                sqlQuery += " AND (WFPARTICIPANT_MAPTO.MAPTO = 'GROUPS' OR WFPARTICIPANT_MAPTO.MAPTO = 'DIRECTORY')";
                                break;
                        }

                        sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFPARTICIPANT_MAPTO");

                        break;
                    case "WFPROCESS_PARTICIPANT":
                        sqlQuery = "SELECT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.ID_PARTICIPANT, WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE, WFPROCESS_PARTICIPANT.VIEW_GRAPHICS, WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS, WFPROCESS_PARTICIPANT.REASSIGN_ACTION, WFPROCESS_PARTICIPANT.CANCEL_REQUEST, WFPROCESS_PARTICIPANT.VIEW_STATISTICS, WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY, WFPROCESS_PARTICIPANT.DISP_ORDER, WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS " +
                                     "FROM WFPROCESS_PARTICIPANT " +
                                    "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=@ID_PARTICIPANT " +
                                      "AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";

                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFPROCESS_PARTICIPANT");
                        break;
                    case "WFPROCESS":
                        sqlQuery = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.ID_FOLDER, WFPROCESS.NAME, WFPROCESS.DESCRIPTION, WFPROCESS.VERSION, WFPROCESS.LIMIT, WFPROCESS.ID_DURATION_UNIT, WFPROCESS.ID_PROCESS_STATUS, WFPROCESS.DATE_CREATION, WFPROCESS.DATE_UPDATE, WFPROCESS.ID_USER_CREATION, WFPROCESS.ID_USER_UPDATE, WFPROCESS.HELP, WFPROCESS.HELP_LINK, WFPROCESS.HELP_MAIL, WFPROCESS.ARCHIVE_ACTIVITY_RESULT, WFPROCESS.NOTIFY_COMPLETE, WFPROCESS.XPDL_WF, WFPROCESS.DURATION_WORKHOUR, WFPROCESS.SUBFLOW, WFPROCESS.ACCESSLEVEL " +
                                     "FROM WFPROCESS " +
                                    "WHERE WFPROCESS.ID_PROCESS=@ID_PROCESS";

                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFPROCESS");
                        break;
                    // Activities are loaded for the participant in every process; there is no
                    // process condition here.
                    case "WFACTIVITY":
                        sqlQuery = "SELECT  " +
                                    "WFACTIVITY.ID_PROCESS, WFACTIVITY.ID_ACTIVITY, WFACTIVITY.NAME, WFACTIVITY.DESCRIPTION, WFACTIVITY.ID_PARTICIPANT, WFACTIVITY.ID_APPLICATION, WFACTIVITY.ID_ACTIVITY_TYPE, WFACTIVITY.HELP, WFACTIVITY.HELP_LINK, WFACTIVITY.HELP_MAIL, WFACTIVITY.LIMIT, WFACTIVITY.ID_DURATION_UNIT, WFACTIVITY.ID_ASSIGN_TYPE, WFACTIVITY.ID_PROCESS_ASSIGN_AS, WFACTIVITY.ID_ACTIVITY_ASSIGN_AS, WFACTIVITY.ID_PROCESS_ASSIGN, WFACTIVITY.ID_RELDATA_ASSIGN, WFACTIVITY.ID_RELDATA_LIMIT, WFACTIVITY.OVERDUE_DURATION, WFACTIVITY.OVERDUE_DURATION_UNIT, WFACTIVITY.DISP_ORDER, WFACTIVITY.VISIBLE, WFACTIVITY.NOTIFY_ASSIGN_TODO, WFACTIVITY.NOTIFY_TODO, WFACTIVITY.NOTIFY_DELAY, WFACTIVITY.NOTIFY_CANCEL_ASSIGN, WFACTIVITY.NOTIFY_ERROR_ASSIGN, WFACTIVITY.DURATION_WORKHOUR, WFACTIVITY.ID_EXEC_TYPE, WFACTIVITY.SUBPROCESS, WFACTIVITY.SUBPROCESS_VERSION, WFACTIVITY.COMPLETE_ASYNC, WFACTIVITY.SKIP_FIRST_DELAY, WFACTIVITY.DIRECT_LOOP_HISTORY, WFACTIVITY.SPLIT, WFACTIVITY.ID_ACTIVITY_BLOCK " +
                                     "FROM WFACTIVITY " +
                                    "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";

                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFACTIVITY");
                        break;
                    case "WFACTIVITY_NOTIFY":
                        sqlQuery = "SELECT WFACTIVITY_NOTIFY.ID_PROCESS, WFACTIVITY_NOTIFY.ID_ACTIVITY, WFACTIVITY_NOTIFY.NUM_NOTIFY, WFACTIVITY_NOTIFY.MAPTO, WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE, WFACTIVITY_NOTIFY.ID_PARTICIPANT, WFACTIVITY_NOTIFY.ID_PROCESS_NOTIFY, WFACTIVITY_NOTIFY.ID_ACTIVITY_NOTIFY, WFACTIVITY_NOTIFY.EMAILS_ADDR, WFACTIVITY_NOTIFY.CONDITION, WFACTIVITY_NOTIFY.ID_RELDATA, WFACTIVITY_NOTIFY.ID_RELDATA_TEMPLATE " +
                                     "FROM WFACTIVITY_NOTIFY " +
                                    "WHERE WFACTIVITY_NOTIFY.ID_PROCESS=@ID_PROCESS " +
                                      "AND WFACTIVITY_NOTIFY.ID_PARTICIPANT=@ID_PARTICIPANT " +
                                      "AND WFACTIVITY_NOTIFY.MAPTO='PARTICIPANT'";
                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFACTIVITY_NOTIFY");
                        break;
                    case "WFPROCESS_RELDATA_RESTRICT":
                        sqlQuery = "SELECT WFPROCESS_RELDATA_RESTRICT.ID_PROCESS, WFPROCESS_RELDATA_RESTRICT.ID_RELDATA, WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT " +
                                     "FROM WFPROCESS_RELDATA_RESTRICT " +
                                    "WHERE WFPROCESS_RELDATA_RESTRICT.ID_PROCESS=@ID_PROCESS AND WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT=@ID_PARTICIPANT";
                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFPROCESS_RELDATA_RESTRICT");
                        break;
                    // Delegations are not tied to a process.
                    case "WFDELEGATE":
                        sqlQuery = "SELECT ID_USER,ID_PARTICIPANT " + "FROM WFDELEGATE " + "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                        myDataAccess.FillTableFromQuery(sqlQuery, parameters, participantData, "WFDELEGATE");
                        break;
                }
            }

            return participantData;
        }

        /// <summary>
        /// Retrieves the ParticipantRow for the specified participant identifier and process identifier.
        /// </summary>
        /// <param name="participantId">The process participant identifier.</param>
        /// <param name="processId">A worflow process identifier.</param>
        /// <param name="selectedColumns">An array of strings containing the column names to return for the workflow process
        /// participant. Specify null to include all columns.</param>
        /// <returns>Returns a DataSet containing the specified workflow process participant.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the WFPROCESS_PARTICIPANT table is the key source for the DataSet. The rows visible to the
        /// current user all rows of this table.</remarks>
        /// <remarks>Uses the WFPROCESS_PARTICIPANT key for the returned DataSet.</remarks>
        public DataSet GetParticipantFromProcess(int participantId, int processId, string[] selectedColumns = null)
        {
            string dataColumns;

            var parameters = new Hashtable();
            var selectedColumnsPair = new Hashtable();

            if (selectedColumns == null)
            {
                dataColumns = "WFPROCESS_PARTICIPANT.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    // "*" expands to every link column; other names are used as given.
                    selectedColumnsPair.Add(selectedColumn == "*" ? "WFPROCESS_PARTICIPANT.*" : selectedColumn, null);
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " +
                             "FROM WFPROCESS_PARTICIPANT " +
                            "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                              "AND ID_PROCESS=@ID_PROCESS";

            parameters.Add("@ID_PARTICIPANT", participantId);
            parameters.Add("@ID_PROCESS", processId);

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFPROCESS_PARTICIPANT");
        }

        /// <summary>
        /// Retrieves the WFPARTICIPANT rows for the specified process.
        /// </summary>
        /// <param name="pageNumber">Number of the page to return. Specify -1 to return all rows.</param>
        /// <param name="pageSize">Number of rows per page. Specify -1 to return all rows.</param>
        /// <param name="selectedColumns">An array of strings containing the column names to return. Specify null to include all columns.</param>
        /// <param name="sortColumns">List of columns to sort.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns a DataSet containing the table of participant from a process satisfying the specified criterias.</returns>
        /// <remarks>The filterCriterias parameter may contain the ID_PROCESS criteria and the ID_PARTICIPANT_ROLE criteria. The SQL field of the ID_PROCESS criteria is set to WFPROCESS_PARTICIPANT.ID_PROCESS to avoid ambiguous SQL expression.</remarks>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the WFPARTICIPANT table is the key source for the DataSet. The rows visible to the current
        /// user all rows of this table.</remarks>
        /// <remarks>Uses the WFPARTICIPANT key for the returned DataSet.</remarks>
        public DataSet GetParticipantsFromProcess(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string dataColumns;

            var parameters = new Hashtable();
            var selectedColumnsPair = new Hashtable();

            if (selectedColumns == null)
            {
                dataColumns = "WFPARTICIPANT.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectedColumnsPair.Add("WFPARTICIPANT.*", null);
                            break;
                        case "NAME":
                            // Each alias maps to a qualified column, because the four joined
                            // tables share columns such as NAME, DESCRIPTION, ID_PARTICIPANT,
                            // ID_PROCESS and DISP_ORDER.
                            selectedColumnsPair.Add("NAME", "WFPARTICIPANT.NAME");
                            break;
                        case "DESCRIPTION":
                            selectedColumnsPair.Add("DESCRIPTION", "WFPARTICIPANT.DESCRIPTION");
                            break;
                        case "ID_PARTICIPANT":
                            selectedColumnsPair.Add("ID_PARTICIPANT", "WFPARTICIPANT.ID_PARTICIPANT");
                            break;
                        case "ID_PARTICIPANT_ROLE":
                            selectedColumnsPair.Add("ID_PARTICIPANT_ROLE", "WFPARTICIPANT_ROLE.ID_PARTICIPANT_ROLE");
                            break;
                        case "ID_PROCESS":
                            selectedColumnsPair.Add("ID_PROCESS", "WFPROCESS_PARTICIPANT.ID_PROCESS");
                            break;
                        case "DISP_ORDER":
                            selectedColumnsPair.Add("DISP_ORDER", "WFPROCESS_PARTICIPANT.DISP_ORDER");
                            break;
                        default:
                            selectedColumnsPair.Add(selectedColumn, null);
                            break;
                    }
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " +
                             "FROM WFPARTICIPANT,WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_ROLE " +
                            "WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS " +
                              "AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                              "AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE=WFPARTICIPANT_ROLE.ID_PARTICIPANT_ROLE";

            // filterCriterias must not be null, since its indexer is read directly. The caller's
            // ID_PROCESS criterion is changed in place, because WFPROCESS and
            // WFPROCESS_PARTICIPANT both carry ID_PROCESS.
            if (filterCriterias["ID_PROCESS"] != null)
            {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_PARTICIPANT.ID_PROCESS";
            }

            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");

            if (sortColumns != null)
            {
                // The caller's sort list is changed in place: DISP_ORDER is replaced by the
                // qualified column, keeping the same direction.
                if (sortColumns.IndexOf("DISP_ORDER") > -1)
                {
                    sortColumns.Replace(sortColumns.IndexOf("DISP_ORDER"), "WFPROCESS_PARTICIPANT.DISP_ORDER", sortColumns[sortColumns.IndexOf("DISP_ORDER")]);
                }
                sqlQuery += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // -1 in either paging argument returns every row. Any other pair, 0 and 0 included,
            // goes to the paged query.
            return (pageNumber == -1 || pageSize == -1) ? myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFPARTICIPANT") : myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFPARTICIPANT", pageNumber, pageSize);
        }

        /// <summary>
        /// Moves a process participant's display order. That is, changes the order of a participant in a process participant list.
        /// </summary>
        /// <param name="identifier">A process participant identifier.</param>
        ///<param name="moveAction">An action of move.</param>
        ///<param name="sortColumns">List of columns to sort.</param>
        ///<param name="filterCriterias">Filter criterias to satisfy.</param>
        ///<param name="dataSetProcessParticipant">The dataset that contain processes participants associated to a process.</param>
        ///<remarks>Row access: the WFPROCESS_PARTICIPANT table is the key source for the DataSet. The rows visible to
        ///the current user all rows of this table.</remarks>
        public void MoveProcessParticipantsDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, DataSet dataSetProcessParticipant)
        {
            bool isNoTransact = !myDataAccess.IsActiveTransaction;
            if (isNoTransact) myDataAccess.BeginTransaction();

            try
            {
                // ReOrderColumn runs over the caller's rows before the move and in the same
                // transaction, so a failed move also rolls back the renumbering.
                myDataAccess.ReOrderColumn("DISP_ORDER", new[] { "ID_PROCESS", "ID_PARTICIPANT" }, "WFPROCESS_PARTICIPANT", dataSetProcessParticipant);
                //Change the order of interface value to correspond to the original treatment
                myDataAccess.MoveRow(identifier, moveAction, "DISP_ORDER", new[] { "ID_PARTICIPANT", "ID_PROCESS" }, "WFPROCESS_PARTICIPANT", filterCriterias, sortColumns, false);

                if (isNoTransact) myDataAccess.CommitTransaction();
            }
            catch
            {
                if (isNoTransact) myDataAccess.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Moves a process participant's display order. That is, changes the order of a participant in a process particpant list. Up to the number of positions specified.
        /// </summary>
        /// <param name="identifier">A process participant identifier.</param>
        ///<param name="moveAction">An action of move.</param>
        ///<param name="sortColumns">List of columns to sort.</param>
        ///<param name="filterCriterias">Filter criterias to satisfy.</param>
        ///<param name="dataSetProcessParticipant">The dataset that contain processes participants associated to a process.</param>
        /// <param name="numberPosition">The number of positions to squeeze.</param>
        ///<remarks>Row access: the WFPROCESS_PARTICIPANT table is the key source for the DataSet. The rows visible to
        ///the current user all rows of this table.</remarks>
        public void MoveProcessParticipantsDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, DataSet dataSetProcessParticipant, int numberPosition)
        {
            bool isNoTransact = !myDataAccess.IsActiveTransaction;
            if (isNoTransact) myDataAccess.BeginTransaction();

            try
            {
                myDataAccess.ReOrderColumn("DISP_ORDER", new[] { "ID_PROCESS", "ID_PARTICIPANT" }, "WFPROCESS_PARTICIPANT", dataSetProcessParticipant);

                // This makes one single-step move per position, and the identifier shifts by one
                // each step: down for Up, up otherwise. For example, identifier 7 moved Up 3
                // positions moves 7, then 6, then 5. A count of zero or less only runs the
                // renumbering above.
                for (int i = 0; i < numberPosition; i++)
                {
                    //Change the order of interface value to correspond to the original treatment
                    myDataAccess.MoveRow(moveAction == RowMoveAction.Up ? identifier - i : identifier + i, moveAction, "DISP_ORDER", new[] { "ID_PARTICIPANT", "ID_PROCESS" }, "WFPROCESS_PARTICIPANT", filterCriterias, sortColumns, false);
                }

                if (isNoTransact) myDataAccess.CommitTransaction();
            }
            catch
            {
                if (isNoTransact) myDataAccess.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Retrieves the workflow process row for the specified process.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <returns>Returns a DataSet containing a specific workflow process.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the WFPROCESS table is the key source for the DataSet. The rows visible to the current
        /// user all rows of this table.</remarks>
        /// <remarks>Uses the WFPROCESS key for the returned DataSet.</remarks>
        public DataSet GetProcess(int processId)
        {
            string sqlQuery = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.ID_FOLDER, WFPROCESS.NAME, WFPROCESS.DESCRIPTION, WFPROCESS.VERSION, WFPROCESS.LIMIT, WFPROCESS.ID_DURATION_UNIT, WFPROCESS.ID_PROCESS_STATUS, WFPROCESS.DATE_CREATION, WFPROCESS.DATE_UPDATE, WFPROCESS.ID_USER_CREATION, WFPROCESS.ID_USER_UPDATE, WFPROCESS.HELP, WFPROCESS.HELP_LINK, WFPROCESS.HELP_MAIL, WFPROCESS.ARCHIVE_ACTIVITY_RESULT, WFPROCESS.NOTIFY_COMPLETE, WFPROCESS.XPDL_WF, WFPROCESS.DURATION_WORKHOUR, WFPROCESS.SUBFLOW, WFPROCESS.ACCESSLEVEL " +
                                "FROM WFPROCESS " +
                               "WHERE WFPROCESS.ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PROCESS", processId } };
            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFPROCESS");
        }

        /// <summary>
        /// Retrieves the participants that are not associated to the specified process. Use FilterCriteriaCollection to impose filters to
        /// the query.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <param name="sortColumns">List of columns to sort.</param>
        /// <returns>The <see cref="DataSet"/> of the participants not associated to the specified process.</returns>
        /// <remarks>
        /// The WFPARTICIPANT table is the key source for the <see cref="DataSet"/>.
        /// </remarks>
        public DataSet GetProcessParticipants(int processId, FilterCriteriaCollection filterCriterias, KeyedList sortColumns)
        {
            // This returns the participants not yet linked to the process. Filters follow the
            // fixed WHERE with AND.
            const string sqlQuery = " SELECT ID_PARTICIPANT, NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT NOT IN (SELECT ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS = @ID_PROCESS)";

            var parameters = new Hashtable { { "@ID_PROCESS", processId } };

            var builder = sqlQuery;
            builder += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");

            if (sortColumns != null)
            {
                builder += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return myDataAccess.ExecuteQuery(builder, parameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// Retrieves the folders rows satisfying filterCriterias.
        /// </summary>
        /// <param name="selectedColumns">An array of strings containing the column names to return for the folders. Specify null to include all
        /// columns.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns a DataSet containing the specified folders.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the WFFOLDER table is the key source for the DataSet. The rows visible to the current
        /// user all rows of this table.</remarks>
        /// <remarks>Uses the WFFOLDER key for the returned DataSet.</remarks>
        public DataSet GetProcessFolders(string[] selectedColumns, FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable();
            var dataColumns = "WFFOLDER.*";
            var selectedColumnsPair = new Hashtable();

            if (selectedColumns != null)
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    selectedColumnsPair.Add(selectedColumn, null);
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " " + "FROM WFFOLDER";
            sqlQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");

            return myDataAccess.ExecuteQuery(sqlQuery, parameters, "WFFOLDER");
        }

        /// <summary>
        /// Retrieves the available participant roles.
        /// </summary>
        /// <returns>Returns a DataSet containing the available participant roles.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Uses the "WFPARTICIPANT_ROLE" key for the returned DataSet.</remarks>
        public DataSet GetParticipantRoles()
        {
            return GetParticipantRoles(null);
        }

        /// <summary>
        /// Retrieves the available participant roles.
        /// </summary>
        /// <param name="filterCriterias">Filter criterias to satisfy to get participant roles.
        /// You can set null is you don't want to apply a specific criteria.</param>
        /// <returns>Returns a DataSet containing the available participant roles.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column definitions.</remarks>
        /// <remarks>Uses the "WFPARTICIPANT_ROLE" key for the returned DataSet.</remarks>
        public DataSet GetParticipantRoles(FilterCriteriaCollection filterCriterias)
        {
            var orderByColumns = new KeyedList();
            var parameters = new Hashtable();

            const string sqlQuery = "SELECT ID_PARTICIPANT_ROLE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER " +
                                      "FROM WFPARTICIPANT_ROLE";

            var builder = sqlQuery;

            builder += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");

            // Results are always sorted by DISP_ORDER ascending. Null criteria are accepted and
            // add no condition.
            orderByColumns.Add("DISP_ORDER", "ASC");
            builder += myDataAccess.BuildOrderByStatement(orderByColumns);

            return myDataAccess.ExecuteQuery(builder, parameters, "WFPARTICIPANT_ROLE");
        }

        /// <summary>
        /// Gets the participant role description based on the language of the user.
        /// </summary>
        /// <param name="participantRole">A participant role.</param>
        /// <param name="userLanguageCode">A language code. (EN | FR).</param>
        /// <returns>The participant role description in the user language.</returns>
        /// <remarks>The language code is taken in consideration as a flat value.</remarks>
        public string GetParticipantRoleDescription(string participantRole, string userLanguageCode)
        {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PARTICIPANT_ROLE", participantRole, ComparisonOperators.Equal));

            DataSet dsRole = GetParticipantRoles(filterCriterias);
            // Rows[0] requires the role to exist. Only "FR" picks French; any other code, null
            // included, picks English.
            return DataAccess.GetStringFieldValue(dsRole.Tables[0].Rows[0], userLanguageCode == "FR" ? "DESCRIPTION_FR" : "DESCRIPTION_EN");
        }

        /// <summary>
        /// Retrieves all participant types.
        /// </summary>
        /// <returns>The available participant types.</returns>
        /// <remarks>
        /// Columns in the result set: Refer to Runtime Database Schema document for exact column
        /// definitions.
        /// Uses the "WFPARTICIPANT_TYPE" key for the returned <see cref="DataSet"/>.
        /// </remarks>
        public DataSet GetParticipantTypes()
        {
            return GetParticipantTypes(null);
        }

        /// <summary>
        /// Gets all participant types.
        /// </summary>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>The available participant type.</returns>
        /// <remarks>
        /// Columns in the result set: Refer to Runtime Database Schema document for exact column
        /// definitions.
        /// Uses the "WFPARTICIPANT_TYPE" key for the returned <see cref="DataSet"/>.
        /// </remarks>
        public DataSet GetParticipantTypes(FilterCriteriaCollection filterCriterias)
        {
            var orderByColumns = new KeyedList();
            var parameters = new Hashtable();

            const string sqlQuery = "SELECT ID_PARTICIPANT_TYPE, DESCRIPTION_EN, DESCRIPTION_FR, DISP_ORDER " +
                                      "FROM WFPARTICIPANT_TYPE";

            var builder = sqlQuery;

            builder += myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");

            orderByColumns.Add("DISP_ORDER", "ASC");
            builder += myDataAccess.BuildOrderByStatement(orderByColumns);

            return myDataAccess.ExecuteQuery(builder, parameters, "WFPARTICIPANT_TYPE");
        }

        /// <summary>
        /// Gets the participant unique identifer from the participant's name and the process.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <param name="participantName">A participant's name.</param>
        /// <returns>The participant unique identifier. -1 if no identifier is found.</returns>
        public int GetProcessParticipantIdentifier(int processId, string participantName)
        {
            string sqlQuery = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                                "FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT " +
                               "WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                                 "AND WFPARTICIPANT.NAME=@NAME " +
                                 "AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PROCESS", processId }, { "@NAME", participantName } };

            object identifier = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            // -1 means no participant with that name is linked to the process.
            return DataAccess.GetInt32FieldValue(identifier, -1);
        }

        /// <summary>
        /// Retrieves the list of relative users.
        /// </summary>
        /// <param name="selectedColumns">An array of strings containing the column names to return. Specify null to include all
        /// columns.</param>
        /// <param name="sortColumns">List of columns to sort.</param>
        /// <param name="filterCriterias">Filter criterias to satisfy.</param>
        /// <returns>Returns a DataSet containing a list of users satisfying the specified criterias.</returns>
        /// <remarks>Columns in the result set: Refer to Core Workflow Engine Database Schema document for exact column
        /// definitions.</remarks>
        /// <remarks>Row access: the USERS table is the key source for the DataSet. The rows visible to the current user
        /// all rows of this table.</remarks>
        /// <remarks>Uses the USERS key for the returned DataSet.</remarks>
        public DataSet GetUsers(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias)
        {
            string dataColumns;
            bool joinTablesWfpMapTo = false;
            bool joinTablesDirectory = false;

            var fieldCriterias = new Hashtable();
            var selectedColumnsPair = new Hashtable();

            if (selectedColumns == null)
            {
                dataColumns = "USERS.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "*":
                            selectedColumnsPair.Add("USERS.*", null);
                            break;
                        case "ID_USER":
                            selectedColumnsPair.Add("USERS.ID_USER", null);
                            break;
                        case "DIRNAME":
                            selectedColumnsPair.Add("DIRECTORY.DIRNAME", null);
                            joinTablesDirectory = true;
                            break;
                        case "NB_UTILIZATION":
                            // NB_UTILIZATION counts the users who share this user's first and last
                            // name.
                            selectedColumnsPair.Add("NB_UTILIZATION", "(SELECT COUNT(U.ID_USER) FROM USERS U WHERE U.LASTNAME=USERS.LASTNAME AND U.FIRSTNAME=USERS.FIRSTNAME)");
                            break;
                        case "ID_PARTICIPANT":
                            // Selecting ID_PARTICIPANT also returns COORDINATOR and joins
                            // WFPARTICIPANT_MAPTO.
                            selectedColumnsPair.Add("WFPARTICIPANT_MAPTO.ID_PARTICIPANT", null);
                            selectedColumnsPair.Add("WFPARTICIPANT_MAPTO.COORDINATOR", null);
                            joinTablesWfpMapTo = true;
                            break;
                        default:
                            selectedColumnsPair.Add(selectedColumn, null);
                            break;
                    }
                }
                dataColumns = myDataAccess.BuildSelectStatement(selectedColumnsPair);
            }

            var sqlQuery = "SELECT " + dataColumns + " FROM USERS " + (joinTablesDirectory ? ", DIRECTORY" : String.Empty) + (joinTablesWfpMapTo ? ", WFPARTICIPANT_MAPTO" : String.Empty);
            
            // The directory join opens the WHERE when present, and the mapping join then follows
            // with AND. Otherwise the mapping join opens the WHERE itself.
            if (joinTablesDirectory)
            {
                sqlQuery += " WHERE USERS.ID_DIRECTORY=DIRECTORY.ID_DIRECTORY ";
                if (joinTablesWfpMapTo)
                {
                    sqlQuery += " AND USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER ";
                }
            }
            else
            {
                if(joinTablesWfpMapTo)
                    sqlQuery += " WHERE USERS.ID_USER=WFPARTICIPANT_MAPTO.ID_USER ";
            }

            // filterCriterias must not be null. When both names are given, they are matched as
            // starts-with and joined by OR, then removed from the caller's collection. For
            // example, LASTNAME "Ma" and FIRSTNAME "Ma" find users whose last name or first name
            // starts with "Ma"; the operators the caller set are not used.
            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME"))
            {
                //this is a hack since we don't want the filter to get interpreted as
                //((LASTNAME like 'x%' AND FIRSTNAME like 'x%') AND ID_DIRECTORY=x)
                FilterCriteriaCollection pairPrototype = new FilterCriteriaCollection();
                pairPrototype.Add(new FilterCriteria("LASTNAME", filterCriterias["LASTNAME"].Value, ComparisonOperators.StartsWith));
                pairPrototype.Add(new FilterCriteria("FIRSTNAME", filterCriterias["FIRSTNAME"].Value, ComparisonOperators.StartsWith));
                filterCriterias.Remove("LASTNAME");
                filterCriterias.Remove("FIRSTNAME");
                // With any join the WHERE is already open, so filters use AND.
                string criteriaSql = (joinTablesDirectory | joinTablesWfpMapTo ? myDataAccess.BuildFilterCriterias(fieldCriterias, filterCriterias, "AND") : myDataAccess.BuildFilterCriterias(fieldCriterias, filterCriterias, "WHERE"));
                sqlQuery += criteriaSql;
                sqlQuery += (joinTablesDirectory | joinTablesWfpMapTo || !String.IsNullOrWhiteSpace(criteriaSql)) ? " AND (" : " WHERE (";
                sqlQuery += myDataAccess.BuildFilterCriteria(fieldCriterias, pairPrototype["LASTNAME"]);
                sqlQuery += myDataAccess.BuildFilterCriteria(fieldCriterias, pairPrototype["FIRSTNAME"], "OR");
                sqlQuery += ")";
            }
            else
            {
                sqlQuery += (joinTablesDirectory | joinTablesWfpMapTo ? myDataAccess.BuildFilterCriterias(fieldCriterias, filterCriterias, "AND") : myDataAccess.BuildFilterCriterias(fieldCriterias, filterCriterias, "WHERE"));
            }

            if (sortColumns != null)
            {
                sqlQuery += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            return myDataAccess.ExecuteQuery(sqlQuery, fieldCriterias, "USERS");
        }

        /// <summary>
        /// Checks whether the given participant is global.
        /// </summary>
        /// <returns><c>true</c> if the participant is global, else <c>false</c>.</returns>
        public bool IsGlobalParticipant(int participantId)
        {
            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT " +
                               "WHERE GLOBAL_SCOPE = 'Y' " +
                                 "AND ID_PARTICIPANT=@ID_PARTICIPANT";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            // A participant that does not exist reads as not global.
            return DataAccess.GetInt32FieldValue(result, 0) > 0;
        }

        /// <summary>
        /// Verifies if the participant name is unique within the process. Participants at global scope are not compared.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="participantName">A participant name.</param>
        /// <param name="processId">A process identifier.</param>
        /// <returns>Returns true if the process participant name is unique within the process.</returns>
        public bool IsProcessParticipantUnique(int participantId, string participantName, int processId)
        {
            string sqlQuery = "SELECT COUNT(WFPARTICIPANT.ID_PARTICIPANT) " +
                                "FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT " +
                               "WHERE WFPARTICIPANT.NAME=@NAME " +
                                 "AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                                 "AND WFPARTICIPANT.GLOBAL_SCOPE='N' " +
                                 "AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS " +
                                 "AND WFPARTICIPANT.ID_PARTICIPANT<>@ID_PARTICIPANT";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId }, { "@NAME", participantName }, { "@ID_PROCESS", processId } };

            object uniqueName = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            // This first check looks for local participants (GLOBAL_SCOPE 'N') linked to the
            // process under the same name, excluding the participant itself.
            if (DataAccess.GetInt32FieldValue(uniqueName, 0) > 0)
            {
                //participant already exists in process
                return false;
            }

            // This check matches any global participant with the name, in any process. No id is
            // excluded here, so a global participant checked against its own name gets false.
            sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                         "FROM WFPARTICIPANT " +
                        "WHERE WFPARTICIPANT.NAME=@NAME " +
                          "AND WFPARTICIPANT.GLOBAL_SCOPE='Y'";

            uniqueName = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            //participant already exists as global
            return DataAccess.GetInt32FieldValue(uniqueName, 0) == 0;
        }

        /// <summary>
        /// Verifies if participant can be deleted. If any process activity is associated to the participant,
        /// the participant cannot be deleted.
        /// </summary>
        /// <param name="participantId">The process participant identifier.</param>
        /// <param name="processId">A process identifier.</param>
        /// <returns><c>true</c> if no process activity is associated to the participant.</returns>
        public bool IsProcessParticipantDeletionAllowed(int participantId, int processId)
        {
            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFACTIVITY " +
                               "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                                 "AND ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId }, { "@ID_PROCESS", processId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            // Deletion is blocked while any activity of the process is assigned to the
            // participant.
            return DataAccess.GetInt32FieldValue(result, 0) == 0;
        }

        /// <summary>
        /// Indicates if a process is read-only.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Returns true if given process is read-only else false</returns>
        /// <remarks>
        /// A process is read-only when its status is ACTIVE or ARCHIVE.
        /// </remarks>
        public bool IsProcessReadOnly(int processId)
        {
            const string sqlQuery = "SELECT COUNT(ID_PROCESS) " +
                                      "FROM WFPROCESS " +
                                     "WHERE ID_PROCESS=@ID_PROCESS " +
                                       "AND ID_PROCESS_STATUS IN ('ARCHIVE','ACTIVE')";

            var parameters = new Hashtable { { "@ID_PROCESS", processId } };
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            // A process that does not exist reads as not read-only.
            return DataAccess.GetInt32FieldValue(result, 0) > 0;
        }

        /// <summary>
        /// Indicates whether the process uses built-in forms.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <returns>Returns whether the process uses built-in forms or not.</returns>
        public bool IsProcessBuiltInForm(int processId)
        {
            const string sqlQuery = "SELECT BUILTIN_FORM " +
                                      "FROM WFPROCESS " +
                                     "WHERE ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PROCESS", processId } };
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            // Only 'Y' counts; a missing process or any other value gives false.
            return DataAccess.GetStringFieldValue(result, "N") == "Y";
        }

        /// <summary>
        /// Checks whether the user is associated to the given participant.
        /// </summary>
        /// <param name="userId">A user identifier.</param>
        /// <param name="participantId">A participant identifier.</param>
        /// <returns><c>true</c> if the user is associated, else <c>false</c>.</returns>
        public bool IsUserMemberParticipant(int userId, int participantId)
        {
            var parameters = new Hashtable { { "@ID_USER", userId }, { "@ID_PARTICIPANT", participantId } };

            // Is direct user?
            string sqlQuery = "SELECT COUNT(WFPARTICIPANT_MAPTO.ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT_MAPTO " +
                               "WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO='USERS' AND ID_USER=@ID_USER";

            // The direct check does not look at COORDINATOR, so a coordinator mapping also makes
            // the user a member. The three checks stop at the first one that matches.
            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            if (DataAccess.GetInt32FieldValue(result, 0) > 0) return true;

            // Is member of group?
            sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                         "FROM WFPARTICIPANT_MAPTO " +
                        "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                          "AND MAPTO='GROUPS' " +
                          "AND ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)";

            // This query and the next select the participant id rather than a count. The test then
            // treats any id above 0 as a match, so it holds only while participant ids are
            // positive.
            result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            if (DataAccess.GetInt32FieldValue(result, 0) > 0) return true;

            // Is member of directory?
            sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                         "FROM WFPARTICIPANT_MAPTO " +
                        "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                          "AND MAPTO='DIRECTORY' " +
                          "AND ID_DIRECTORY IN (SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER)";

            // Directory membership comes from the user's own ID_DIRECTORY.
            result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            return DataAccess.GetInt32FieldValue(result, 0) > 0;
        }

        /// <summary>
        /// Verifies if update of assignment type for this participant is allowed.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="processId">A process identifier.</param>
        /// <param name="participantType">A participant type. (BUSINESS_RULE | HUMAN)</param>
        /// <returns>True when the participant type changes to HUMAN.</returns>
        public bool IsUpdateAssignTypeAllowed(int participantId, int processId, string participantType)
        {
            DataSet dsParticipant = GetParticipant(participantId, processId, new[] { "ID_PARTICIPANT_TYPE" }, null, null);

            // Rows[0] requires the participant to exist. The result is true only when the stored
            // type differs and the new type is HUMAN. Staying HUMAN, or changing to any other
            // type, gives false.
            bool isTypeChanged = participantType != DataAccess.GetStringFieldValue(dsParticipant.Tables["WFPARTICIPANT"].Rows[0], "ID_PARTICIPANT_TYPE") && participantType == "HUMAN";

            dsParticipant.Dispose();
            return isTypeChanged;
        }

        /// <summary>
        /// Verifies the existence of the given participant identifier.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <returns><c>true</c> if the participant is found, else <c>false</c>.</returns>
        public bool ProcessParticipantExists(int participantId)
        {
            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT " +
                               "WHERE ID_PARTICIPANT = @ID_PARTICIPANT";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0) > 0;
        }

        /// <summary>
        /// In the context of a local algorithm participant, returns the identifier of the process which is associated to the specified participant.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <returns>
        /// The identifier of the process which is associated to given participant, or <c>null</c> if no such process exists.
        /// </returns>
        private int? GetLocalParticipantProcess(int participantId)
        {
            string sqlQuery = "SELECT ID_PROCESS FROM WFPARTICIPANT WHERE ID_PARTICIPANT = @ID_PARTICIPANT";
            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId } };

            object result = DataAccess.GetFieldValue(myDataAccess.ExecuteScalar(sqlQuery, parameters));

            // Null means the participant has no owning process; callers turn this into an
            // ArgumentException.
            return result != null ? (int?)Convert.ToInt32(result) : null;
        }

        /// <summary>
        /// Verifies the existence of the process participant.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <param name="processId">A process identifier.</param>
        /// <returns><c>true</c> if exists, <c>false</c> otherwise.</returns>
        public bool ProcessParticipantExists(int participantId, int processId)
        {
            const string sqlQuery = "SELECT COUNT(ID_PROCESS) " +
                                      "FROM WFPROCESS_PARTICIPANT " +
                                     "WHERE ID_PARTICIPANT = @ID_PARTICIPANT " +
                                       "AND ID_PROCESS = @ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId }, { "@ID_PROCESS", processId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            return DataAccess.GetInt32FieldValue(result, 0) > 0;
        }

        /// <summary>
        /// Verifies the existence of the given participant name.
        /// </summary>
        /// <param name="participantName">A participant name.</param>
        /// <returns><c>true</c> if the participant is found, else <c>false</c>.</returns>
        public bool ProcessParticipantExists(string participantName)
        {
            const string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                      "FROM WFPARTICIPANT " +
                                     "WHERE NAME = @PARTICIPANT_NAME";

            var parameters = new Hashtable { { "@PARTICIPANT_NAME", participantName } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);

            return DataAccess.GetInt32FieldValue(result, 0) != 0;
        }

        /// <summary>
        /// Verifies that there is no other participant having the same name.
        /// </summary>
        /// <param name="participantName">A participant name.</param>
        /// <param name="participantId">A participant identifier.</param>
        /// <returns><c>true</c> if no other participant has the same name, else <c>false</c>.</returns>
        public bool ProcessParticipantExists(string participantName, int participantId)
        {
            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT " +
                               "WHERE NAME=@PNAME AND ID_PARTICIPANT <> @ID_PARTICIPANT";

            var parameters = new Hashtable { { "@PNAME", participantName }, { "@ID_PARTICIPANT", participantId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            // This returns true when no other participant has the name, so a participant keeps its
            // own name without conflict.
            return DataAccess.GetInt32FieldValue(result, 0) == 0;
        }

        /// <summary>
        /// Verifies whether a participant with the given name is associated to the specified process.
        /// </summary>
        /// <param name="participantName">A participant name.</param>
        /// <param name="processId">A process identifier.</param>
        /// <returns><c>true</c> if a participant has the same name in the process specified, else <c>false</c>.</returns>
        public bool ProcessParticipantNameExistsInProcess(string participantName, int processId)
        {
            // This compares against WFPARTICIPANT.ID_PROCESS, which is set only for participants
            // owned by a process. Global participants linked through WFPROCESS_PARTICIPANT are not
            // seen here.
            string sqlQuery = "SELECT COUNT(ID_PARTICIPANT) " +
                                "FROM WFPARTICIPANT " +
                               "WHERE NAME = @PNAME AND ID_PROCESS = @ID_PROCESS";

            var parameters = new Hashtable { { "@PNAME", participantName }, { "@ID_PROCESS", processId } };

            object result = myDataAccess.ExecuteScalar(sqlQuery, parameters);
            return DataAccess.GetInt32FieldValue(result, 0) != 0;
        }

        /// <summary>
        /// Checks participant users which are indirectly associated using group and directories mapping to check if the delegates belong to this list.
        /// Otherwise, the delegation is removed. 
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        public void RefreshParticipantDelegations(int participantId)
        {
            DataSet dsDelegate = GetDelegate(participantId, null);
            // There is nothing to check without delegations.
            if (dsDelegate.Tables[0].Rows.Count <= 0) return;

            foreach (DataRow currentRow in dsDelegate.Tables[0].Rows)
            {
                int userId = DataAccess.GetInt32FieldValue(currentRow, "ID_USER", -1);
                int pId = DataAccess.GetInt32FieldValue(currentRow, "ID_PARTICIPANT", -1);

                // Membership counts direct, group and directory mappings, so a delegate is kept
                // while any of them still reaches the user. Each DeleteDelegate joins the caller's
                // transaction when there is one, and otherwise commits on its own.
                if (!IsUserMemberParticipant(userId, pId))
                {
                    DeleteDelegate(pId, userId);
                }
            }
        }

        #endregion

        #region Business Rules

        /// <summary>
        /// Adds or Updates the given process participant profile.
        /// </summary>
        /// <param name="inputFields">A <see cref="System.Collections.Hashtable"/> containing the following field name/field
        /// value pairs:
        /// <list type="table">
        /// <listheader>
        /// <term>Field name</term>
        /// <description>description</description>
        /// </listheader>
        /// <item>
        /// <term>role</term>
        /// <description>A participant role (REQUESTER | ACTOR | SUPERVISOR). Required when adding a profile. A process can only have one REQUESTER participant.</description>
        /// </item>
        /// <item>
        /// <term>canViewGraphicalFollowUp</term>
        /// <description>True if the process view permission is allowed. False otherwise. Set to True by default.</description>
        /// </item>
        /// <item>
        /// <term>canAccessAllRequests</term>
        /// <description>True if the access all requests permission is allowed. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>canReassignActions</term>
        /// <description>True if the supervisor can reassign actions to participants. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>canCancelRequests</term>
        /// <description>True if the supervisor can cancel requests of the specified process. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>canViewStatistics</term>
        /// <description>True if the supervisor can view statistics of the specified process. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>canReadComments</term>
        /// <description>True if the process participant can read the comments for requests of the specified process. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>canWriteComments</term>
        /// <description>True if the process participant can write comments for requests of the specified process. False otherwise. Set to False by default.</description>
        /// </item>
        /// <item>
        /// <term>query</term>
        /// <description>A valid supervisor process scope query.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="currentUserIdentity">
        /// The current user's identity.
        /// </param>
        /// <param name="processId">A process identifier.</param>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="settings">The Workflow settings.</param>
        /// <param name="isUpdateMode">True if this is an update action.</param>
        /// <exception cref="System.ArgumentException">If inputFields is not valid.</exception>
        /// <exception cref="System.UnauthorizedAccessException">If the user is not the administrator or a process manager of the specified process identifier.</exception>
        /// <exception cref="System.ArgumentException">
        /// If the process does not exits or the participant does not exist or the participant is a local participant 
        /// or the process status is READ ONLY.
        /// </exception>
        public void AddOrUpdateProcessParticipantProfile(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int processId, int participantId, Settings settings, bool isUpdateMode)
        {
            // Authorization comes before any read, so an unauthorized caller gets the same
            // exception whether or not the participant and process exist.
            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfProcessManager(processId))
            {
                throw new UnauthorizedAccessException("Process participant profile addition or update not authorized.");
            }

            // Check for process and participant existence. Return datasets are also used for other purposes.
            var participantRelations = new[] { "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFPROCESS_RELDATA_RESTRICT" };
            var userIdentity = currentUserIdentity;
            // GLOBAL_SCOPE is the only participant column needed. The three related tables serve
            // the checks below, and they also give UpdateParticipant the tables to save and the
            // process row to stamp.
            var updatedData = GetParticipant(participantId, processId, new[] { "GLOBAL_SCOPE" }, participantRelations, null);

            // Update requires the link row to exist; add requires it to be absent.
            if (isUpdateMode && updatedData.Tables["WFPROCESS_PARTICIPANT"].Rows.Count == 0)
            {
                throw new ArgumentException("The process participant profile does not exist.");
            }

            if (!isUpdateMode && updatedData.Tables["WFPROCESS_PARTICIPANT"].Rows.Count > 0)
            {
                throw new ArgumentException("A process participant profile already exists for the specified participant.");
            }

            if (!isUpdateMode)
            {
                if (updatedData.Tables["WFPARTICIPANT"].Rows.Count == 0)
                {
                    throw new ArgumentException("The participant does not exist.");
                }

                if (updatedData.Tables["WFPROCESS"].Rows.Count == 0)
                {
                    throw new ArgumentException("The process does not exist.");
                }

                // Profiles are only for global participants. Local participants get their link
                // through CreateOrUpdateLocalProcessParticipant.
                if (DataAccess.GetStringFieldValue(updatedData.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") != "Y")
                {
                    throw new ArgumentException("A process participant profile cannot be added to a local participant.");
                }
            }

            string processStatus = DataAccess.GetStringFieldValue(updatedData.Tables["WFPROCESS"].Rows[0], "ID_PROCESS_STATUS");
            bool isProcessReadOnly = processStatus == "ACTIVE" || processStatus == "ARCHIVE";
            // ACTIVE and ARCHIVE make the process read-only, as in IsProcessReadOnly. Adding is
            // refused outright, while updating is limited below.
            if (!isUpdateMode && isProcessReadOnly)
            {
                throw new ArgumentException("The process participant profile cannot be added.");
            }

            // Set the supervisor participant role.
            string role = null;
            DataRow participantRow;

            if (isUpdateMode)
            {
                participantRow = updatedData.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
                role = DataAccess.GetStringFieldValue(participantRow, "ID_PARTICIPANT_ROLE");
            }
            else
            {
                participantRow = updatedData.Tables["WFPROCESS_PARTICIPANT"].NewRow();
            }

            // Update participant profile
            bool hasRole = inputFields.Contains("role");
            bool hasView = inputFields.Contains("canViewGraphicalFollowUp");
            bool hasAccess = inputFields.Contains("canAccessAllRequests");
            bool hasReassignActions = inputFields.Contains("canReassignActions");
            bool hasCancel = inputFields.Contains("canCancelRequests");
            bool hasStats = inputFields.Contains("canViewStatistics");
            bool hasQuery = inputFields.Contains("query");

            // origRole starts as the requested role. After the role block it holds the role the
            // row will have, and the rest of the method branches on it.
            string origRole = hasRole ? (string)inputFields["role"] : null;

            // These two are presence flags only. The values themselves are read from inputFields
            // further down.
            bool canReadComments = inputFields.Contains( "canReadComments" );
            bool canWriteComments = inputFields.Contains( "canWriteComments" );

            if (isUpdateMode & isProcessReadOnly)
            {
                // In a read-only process any role entry is refused, even one equal to the stored
                // role. A stored SUPERVISOR may not send comment flags either. The other flags may
                // still change.
                if (hasRole || !hasRole && role == "SUPERVISOR" && (canReadComments|canWriteComments))
                {
                    throw new ArgumentException("The process participant profile cannot be updated.");
                }
            }

            // In a read-only process the whole role block is skipped and the stored role stays in
            // force.
            if (!isProcessReadOnly)
            {
                if (!isUpdateMode)
                {
                    participantRow["ID_PROCESS"] = processId;
                    participantRow["ID_PARTICIPANT"] = participantId;
                }

                // A role is required on add. On update, an explicit role entry may not be null or
                // empty either.
                if (!isUpdateMode | hasRole)
                {
                    if (String.IsNullOrEmpty(origRole))
                    {
                        throw new ArgumentException("A process participant role is required.");
                    }
                }

                if (hasRole)
                {
                    // An unchanged role on update skips validation and leaves the column as it is.
                    if (!isUpdateMode || origRole != role)
                    {
                        if (origRole != "REQUESTER" && origRole != "ACTOR" && origRole != "SUPERVISOR")
                        {
                            throw new ArgumentException("The process participant role is invalid.");
                        }

                        // The count includes every holder, so a second REQUESTER is refused.
                        // During an update the participant itself is not a REQUESTER at this
                        // point, since its role is changing.
                        if (origRole == "REQUESTER" && CountParticipantRoleFromProcess(-1, processId, "REQUESTER") > 0)
                        {
                            throw new ArgumentException("The process already has a REQUESTER participant.");
                        }

                        // Here role is the stored role. A REQUESTER may not change role while any
                        // of its activities in this process uses PUSH_AUTO_REQUESTER assignment.
                        if (isUpdateMode && role == "REQUESTER")
                        {
                            var criteria = new FilterCriteriaCollection();
                            var filterCriteria = new FilterCriteria("ID_ASSIGN_TYPE", "PUSH_AUTO_REQUESTER", ComparisonOperators.Equal);

                            criteria.Add(filterCriteria);
                            if (GetActivity(participantId, processId, criteria).Tables["WFACTIVITY"].Rows.Count > 0)
                            {
                                throw new ArgumentException("The participant role cannot be updated.");
                            }
                        }

                        participantRow["ID_PARTICIPANT_ROLE"] = origRole;
                    }
                    else
                        origRole = role;
                }
                else
                    origRole = role;
            }
            else
                origRole = role;

            if (hasView)
            {
                // The value must be a bool; any other type throws InvalidCastException. An absent
                // flag keeps the stored value on update and takes the default on add.
                participantRow["VIEW_GRAPHICS"] = (bool)inputFields["canViewGraphicalFollowUp"] ? "Y" : "N";
            }
            else if (!isUpdateMode)
            {
                participantRow["VIEW_GRAPHICS"] = "Y";
            }

            if (hasAccess)
            {
                participantRow["ACCESS_ALL_REQUESTS"] = (bool)inputFields["canAccessAllRequests"] ? "Y" : "N";
            }
            else if (!isUpdateMode)
            {
                participantRow["ACCESS_ALL_REQUESTS"] = "N";
            }

            var rightReassignActions = false;
            var rightCancel = false;
            var rightStats = false;
            var hasReldataRestrict = false;

            // From here on, origRole is the effective role, either new or stored.
            if (origRole != "SUPERVISOR")
            {
                // Raise error if these attributes are set.
                if (hasReassignActions)
                {
                    throw new ArgumentException("CanReassignActions property is not supported in " + origRole + " role.");
                }

                if (hasCancel)
                {
                    throw new ArgumentException("CanCancelRequests property is not supported in " + origRole + " role.");
                }

                if (hasStats)
                {
                    throw new ArgumentException("CanViewStatistics property is not supported in " + origRole + " role.");
                }

                if (hasQuery)
                {
                    throw new ArgumentException("Query property is not supported in " + origRole + " role.");
                }

                // Set unused flags for other roles.
                if (!isUpdateMode || role != origRole)
                {
                    // These are reset when adding or when the role changed, so a participant
                    // leaving SUPERVISOR keeps no rights, no mask and no scope query.
                    participantRow["REASSIGN_ACTION"] = "N";
                    participantRow["CANCEL_REQUEST"] = "N";
                    participantRow["VIEW_STATISTICS"] = "N";
                    participantRow["DATASOURCE_QUERY"] = "";
                    participantRow["SUPERVISOR_ACCESSRIGHTS"] = 0;
                }
            }
            else
            {
                // Manage supervisor rights.
                int origAccessRights = isUpdateMode ? DataAccess.GetInt32FieldValue(participantRow, "SUPERVISOR_ACCESSRIGHTS", 0) : 0;

                // On add the stored mask counts as 0, so any right not sent stays off. On update,
                // a right that is not sent comes from its bit in the stored
                // SUPERVISOR_ACCESSRIGHTS, not from its Y/N column, and that column is then left
                // untouched.
                if (hasReassignActions)
                {
                    rightReassignActions = (bool)inputFields["canReassignActions"];
                    participantRow["REASSIGN_ACTION"] = rightReassignActions ? "Y" : "N";
                }
                else if (!isUpdateMode)
                {
                    participantRow["REASSIGN_ACTION"] = "N";
                }
                else
                {
                    rightReassignActions = Convert.ToBoolean(origAccessRights & 1);
                }

                if (hasCancel)
                {
                    rightCancel = (bool)inputFields["canCancelRequests"];
                    participantRow["CANCEL_REQUEST"] = rightCancel ? "Y" : "N";
                }
                else if (!isUpdateMode)
                {
                    participantRow["CANCEL_REQUEST"] = "N";
                }
                else
                {
                    rightCancel = Convert.ToBoolean(origAccessRights & 2);
                }

                if (hasStats)
                {
                    rightStats = (bool)inputFields["canViewStatistics"];
                    participantRow["VIEW_STATISTICS"] = rightStats ? "Y" : "N";
                }
                else if (!isUpdateMode)
                {
                    participantRow["VIEW_STATISTICS"] = "N";
                }
                else
                {
                    rightStats = Convert.ToBoolean(origAccessRights & 4);
                }

                // Calculate the supervisor rights
                int accessRights = (rightReassignActions ? 1 : 0) + (rightCancel ? 2 : 0) + (rightStats ? 4 : 0);
                // SUPERVISOR_ACCESSRIGHTS is a bit mask: reassign is 1, cancel is 2, statistics is
                // 4. For example, reassign plus statistics gives 1 + 4 = 5, and a stored 5 reads
                // back as reassign and statistics on, cancel off. The mask is rebuilt on every
                // call, so each right comes either from inputFields or from its bit in the stored
                // mask.
                participantRow["SUPERVISOR_ACCESSRIGHTS"] = accessRights;

                // Activate supervisor scope
                var scopeQuery = hasQuery ? (string)inputFields["query"] : "";

                // An empty or absent query keeps the stored query on update, so it cannot be
                // cleared through this path. On add the column is set to an empty string.
                if (!String.IsNullOrEmpty(scopeQuery))
                {
                    ParticipantsManager pm = new ParticipantsManager(myDataAccess);
                    if (!pm.IsProcessSupervisorScopeQueryValid(scopeQuery))
                    {
                        throw new ArgumentException("The supervisor scope query is invalid.");
                    }

                    participantRow["DATASOURCE_QUERY"] = scopeQuery;
                }
                else if (!isUpdateMode)
                {
                    participantRow["DATASOURCE_QUERY"] = "";
                }

                // For a supervisor, any existing workflow data restrictions lead to their deletion
                // after the save.
                if (updatedData.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
                {
                    hasReldataRestrict = true;
                }
            }

            if (origRole != "SUPERVISOR")
            {
                bool rightReadComments = false;
                bool rightWriteComments = false;

                // On update the stored value seeds both flags: "RW" means read and write, "R"
                // means read only, and anything else means neither. Flags that are sent then
                // override them one by one.
                switch (isUpdateMode ? DataAccess.GetStringFieldValue(participantRow, "COMMENTS_PERMISSIONS") : "")
                {
                    case "RW":
                        rightReadComments = true;
                        rightWriteComments = true;
                        break;
                    case "R":
                        rightReadComments = true;
                        break;
                }

                if (canReadComments)
                {
                    rightReadComments = (bool)inputFields["canReadComments"];
                }

                if (canWriteComments)
                {
                    rightWriteComments = (bool)inputFields["canWriteComments"];
                }

                // Write implies read. Read false with write true gives "RW"; read true with write
                // false gives "R"; both false give "". The column is only written on add or when a
                // comment flag was sent, so an update without comment flags keeps the stored
                // value.
                if(!isUpdateMode|canReadComments|canWriteComments)
                    participantRow["COMMENTS_PERMISSIONS"] = rightWriteComments ? "RW" : rightReadComments ? "R" : "";
            }
            else
            {
                // Supervisors always get "RW", whatever comment flags were sent.
                participantRow["COMMENTS_PERMISSIONS"] = "RW";
            }

            if (!isUpdateMode)
            {
                // The new link goes after the current last display position.
                participantRow["DISP_ORDER"] = GetNewProcessParticipantDispOrder(processId);
                updatedData.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(participantRow);
            }

            // Local transaccion to rollback on error.
            myDataAccess.BeginTransaction();
            // This method begins its transaction without checking for an active one.
            // UpdateParticipant then finds a transaction active and leaves the commit to this
            // method, so the save, the restriction delete and the XPDL refresh commit or roll back
            // together.
            try
            {
                UpdateParticipant(participantId, updatedData, userIdentity, false);
                // An update on supervisor restriction workflow data attributes may be needed.
                if (hasReldataRestrict)
                {
                    // This runs after UpdateParticipant has saved the loaded restriction rows
                    // unchanged. The direct DELETE then removes every restriction row of this
                    // participant in this process, whatever the inputs were.
                    DeleteReldataRestrict(participantId, processId);
                }

                // Refresh the XPDL participants of the process.
                ProcessWorkflowsManager pwm = new ProcessWorkflowsManager(myDataAccess);
                // The process XPDL is rebuilt from the participant list after the change, inside
                // the same transaction.
                pwm.RefreshXpdlParticipants(processId, userIdentity.LanguageCode, settings.EngineXpdlSchemaUrl, settings);

                myDataAccess.CommitTransaction();
            }
            catch (Exception)
            {
                myDataAccess.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Removes the given process participant profile.
        /// </summary>
        /// <param name="currentUserIdentity">
        /// The current user's identity.
        /// </param>
        /// <param name="processId">A process identifier.</param>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="settings">The Workflow settings.</param>
        /// <exception cref="System.UnauthorizedAccessException">If the user is not the administrator or a process manager of the specified process identifier.</exception>
        /// <exception cref="System.ArgumentException">
        /// If the process participant profile does not exist or the participant is a local participant 
        /// or the participant is associated to a task or the process status is READ ONLY.
        /// </exception>
        /// <remarks>
        /// The process participant profile associated to the given process is deleted and the process participants are reordered.
        /// </remarks>
        public void RemoveProcessParticipantProfile(WorkflowUserIdentity currentUserIdentity, int processId, int participantId, Settings settings)
        {
            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfProcessManager(processId))
            {
                throw new UnauthorizedAccessException("Process participant profile removal not authorized.");
            }

            // Check for process and participant existence. Return datasets are also used for other purposes.
            DataSet updatedData = GetParticipant(participantId, processId, new[] { "GLOBAL_SCOPE" }, new[] { "WFPROCESS_PARTICIPANT" }, null);
            if (updatedData.Tables["WFPROCESS_PARTICIPANT"].Rows.Count == 0)
            {
                throw new ArgumentException("The process participant profile does not exist.");
            }

            // Only global participants carry profiles. Local participants are removed with
            // DeleteLocalProcessParticipant.
            if (DataAccess.GetStringFieldValue(updatedData.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") != "Y")
            {
                throw new ArgumentException("A process participant profile cannot be removed from a local participant.");
            }

            // A read-only process, or any activity of this process assigned to the participant,
            // blocks removal.
            if (IsProcessReadOnly(processId) || !IsProcessParticipantDeletionAllowed(participantId, processId))
            {
                throw new ArgumentException("The process participant profile cannot be removed.");
            }

            // Local transaccion to rollback on error.
            var userIdentity = currentUserIdentity;
            myDataAccess.BeginTransaction();
            try
            {
                // Both calls and the XPDL refresh join the transaction begun here, so a failure in
                // any of them undoes the link removal.
                DeleteParticipantFromProcess(participantId, processId, userIdentity);
                ReOrderProcessParticipants(processId);

                // Refresh the XPDL participants of the process.
                ProcessWorkflowsManager pwm = new ProcessWorkflowsManager(myDataAccess);
                pwm.RefreshXpdlParticipants(processId, userIdentity.LanguageCode, settings.EngineXpdlSchemaUrl, settings);
                
                myDataAccess.CommitTransaction();
            }
            catch (Exception)
            {
                myDataAccess.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Creates a process local algorithm participant with the specified properties in the specified process.
        /// </summary>
        /// <param name="inputFields">A <see cref="Hashtable"/> containing the following field name/field value pairs:
        /// <list type="table">
        /// <listheader>
        /// <term>Field name</term>
        /// <description>description</description>
        /// </listheader>
        /// <item>
        /// <term>type</term>
        /// <description>A participant type (BUSINESS_RULE | HUMAN). BUSINESS_RULE by default.</description>
        /// </item>
        /// <item>
        /// <term>name</term>
        /// <description>A unique participant name.</description>
        /// </item>
        /// <item>
        /// <term>description</term>
        /// <description>A participant description. Optional.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="currentUserIdentity">
        /// Current user identity.
        /// </param>
        /// <param name="processId">A process identifier.</param>
        /// <param name="userIds">An array containing the user identifiers to be associated to the participant.</param>
        /// <param name="groupIds">An array containing the group identifiers to be associated to the participant.</param>
        /// <param name="directoryIds">An array containing the directory identifiers to be associated to the participant.</param>
        /// <param name="coordinatorIds">An array containing the coordinator identifiers to be associated to the participant.</param>
        /// <param name="settings">The Workflow settings.</param>
        /// <returns>A participant identifier for the newly created participant.</returns>
        /// <exception cref="UnauthorizedAccessException">If the user is not the administrator or a process manager of the specified process</exception>
        /// <exception cref="ArgumentException">If the process does not exist or inputFields argument is not valid.</exception>
        public int CreateLocalProcessParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int processId, int[] userIds, int[] groupIds, int[] directoryIds, int[] coordinatorIds, Settings settings)
        {
            // No mapping flags are passed on create, so the business rules receive null for each
            // of them.
            return CreateOrUpdateLocalProcessParticipant(inputFields, currentUserIdentity, processId, null, null, userIds, null, groupIds, null, directoryIds, null, coordinatorIds, settings, false);
        }
        
        /// <summary>
        /// Updates a process local algorithm participant with the specified properties. The specified participant must be located at the local scope.
        /// </summary>
        /// <param name="inputFields">A <see cref="Hashtable"/> containing the following field name/field value pairs:
        /// <list type="table">
        /// <listheader>
        /// <term>Field name</term>
        /// <description>description</description>
        /// </listheader>
        /// <item>
        /// <term>name</term>
        /// <description>A unique participant name.</description>
        /// </item>
        /// <item>
        /// <term>description</term>
        /// <description>A participant description. Optional.</description>
        /// </item>
        /// <item>
        /// <term>query</term>
        /// <description>
        /// A query that returns a set of users to which to associate the participant. The table name must be
        /// USERS, else this table name will be associated to the query, independently of the value specified. You can
        /// also specify qualifying values, such as "DIRECTORY.DIRNAME=...". Use the ECMASCRIPT syntax.
        /// </description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="currentUserIdentity">Current user identity.</param>
        /// <param name="participantId">A process participant identifier.</param>
        /// <param name="hasUserIds">True if mapping to users must take place.</param>
        /// <param name="userIds">An array containing the user identifiers to be associated to the participant.</param>
        /// <param name="hasGroupIds">True if mapping to groups must take place.</param>
        /// <param name="groupIds">An array containing the group identifiers to be associated to the participant.</param>
        /// <param name="hasDirectoryIds">True if mapping to directories must take place.</param>
        /// <param name="directoryIds">An array containing the directory identifiers to be associated to the participant.</param>
        /// <param name="hasCoordinatorIds">True if mapping to coordinators must take place.</param>
        /// <param name="coordinatorIds">An array containing the coordinator identifiers to be associated to the participant.</param>
        /// <param name="settings">The Workflow settings.</param>
        /// <returns>The updated process participant identifier.</returns>
        /// <exception cref="UnauthorizedAccessException">If the user is not the administrator or a process manager of the
        /// specified process</exception>
        /// <exception cref="ArgumentException">If the process does not exist or inputFields argument is not valid.</exception>
        public int UpdateLocalProcessParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int participantId, bool hasUserIds, int[] userIds, bool hasGroupIds, int[] groupIds, bool hasDirectoryIds, int[] directoryIds, bool hasCoordinatorIds, int[] coordinatorIds, Settings settings)
        {
            // processId is null here; the owning process is read from the participant.
            return CreateOrUpdateLocalProcessParticipant(inputFields, currentUserIdentity, null, participantId, hasUserIds, userIds, hasGroupIds, groupIds, hasDirectoryIds, directoryIds, hasCoordinatorIds, coordinatorIds, settings, true);
        }

        #region Private Business Rules

        /// <summary>
        /// This is the shared body of CreateLocalProcessParticipant and
        /// UpdateLocalProcessParticipant. On create, processId names the process and the has-flags
        /// are null. On update, processId is null and the process is the participant's owner. It
        /// returns the participant identifier.
        /// </summary>
        private int CreateOrUpdateLocalProcessParticipant(Hashtable inputFields, WorkflowUserIdentity currentUserIdentity, int? processId, int? participantId, bool? hasUserIds, IReadOnlyList<int> userIds, bool? hasGroupIds, IReadOnlyCollection<int> groupIds, bool? hasDirectoryIds, IReadOnlyCollection<int> directoryIds, bool? hasCoordinatorIds, IReadOnlyCollection<int> coordinatorIds, Settings settings, bool isUpdateMode)
        {
            // pid is the owning process. It is resolved before authorization because on update
            // only the participant is known.
            int? pid = null;

            if (isUpdateMode)
            {
                // Check for local process applications identifiers.
                if (participantId != null && !ProcessParticipantExists(participantId.Value))
                {
                    throw new ArgumentException("The local process participant does not exist.");
                }

                if (participantId != null && IsGlobalParticipant(participantId.Value))
                {
                    throw new ArgumentException("The participant does not have a local process scope.");
                }

                if (participantId != null)
                {
                    pid = GetLocalParticipantProcess(participantId.Value);

                    if (pid == null)
                    {
                        throw new ArgumentException("The participant is not associated to any process.");
                    }
                }
            }
            else
            {
                pid = processId;
            }

            // On update with a null participantId none of the checks above runs, and the call ends
            // here.
            if (pid == null)
            {
                throw new ArgumentException("The process does not exist.");
            }

            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfProcessManager(pid.Value))
            {
                throw new UnauthorizedAccessException("Local process participant creation or update not authorized.");
            }

            // Check for the process existence. Return datasets are also used for other purposes if ok.
            ProcessesManager pm = new ProcessesManager(myDataAccess);
            // The process row supplies the status; a missing row is reported as ArgumentException.
            DataSet localParentProcess = pm.GetProcess(pid.Value, true);

            if (localParentProcess.Tables[0].Rows.Count == 0)
            {
                throw new ArgumentException("The process does not exist.");
            }

            DataSet updatedData;
            int pId;
            string processStatus = DataAccess.GetStringFieldValue(localParentProcess.Tables[0].Rows[0], "ID_PROCESS_STATUS");
            bool isProcessReadOnly = processStatus == "ACTIVE" || processStatus == "ARCHIVE";

            if (!isUpdateMode)
            {
                // Check for process status which impacts update of some attributes.
                if (isProcessReadOnly)
                {
                    throw new ArgumentException("The local process participant cannot be added.");
                }

                updatedData = GetEmptyParticipant(pid.Value, true);
                // The new identifier is read before the transaction, as the maximum over all
                // participants plus one.
                pId = GetNewParticipantIdentifier();
            }
            else
            {
                if (isProcessReadOnly)
                {
                    // In a read-only process the participant's own fields are frozen, but its
                    // mappings may still be replaced.
                    if (inputFields.Contains("name") || inputFields.Contains("description") || inputFields.Contains("type"))
                    {
                        throw new ArgumentException("The local process participant cannot be updated.");
                    }
                }

                pId = participantId.Value;
                updatedData = GetParticipant(pId, pid.Value, null, new[] { "WFPROCESS_PARTICIPANT", "WFPARTICIPANT_MAPTO", "WFPROCESS" }, null);
            }

            // Update the local process participant.
            ParticipantsManager participantsManager = new ParticipantsManager(myDataAccess);
            (DataSet participantData, bool replaceUsers, bool replaceGroups, bool replaceDirectories, bool replaceCoordinators) =
                participantsManager.UpdateParticipantWithBusinessRules(updatedData,
                                                                       inputFields,
                                                                       pId,
                                                                       pid,
                                                                       hasUserIds,
                                                                       userIds,
                                                                       hasGroupIds,
                                                                       groupIds,
                                                                       hasDirectoryIds,
                                                                       directoryIds,
                                                                       hasCoordinatorIds,
                                                                       coordinatorIds,
                                                                       settings,
                                                                       isUpdateMode,
                                                                       false);
            // A new participant is local: GLOBAL_SCOPE 'N' and ID_PROCESS set to the owning
            // process.
            DataRow processRow = participantData.Tables["WFPARTICIPANT"].Rows[0];
            if (!isUpdateMode)
            {
                processRow["GLOBAL_SCOPE"] = "N";
                processRow["ID_PROCESS"] = pid;
            }

            // Update relations
            myDataAccess.BeginTransaction();
            try
            {
                if (isUpdateMode)
                {
                    // Each replace flag from the business rules removes the stored associations of
                    // that kind inside the transaction, before UpdateParticipant saves the new
                    // rows.
                    if (replaceUsers)
                        participantsManager.DeleteParticipantUsersAssociations(pId, userIds);

                    if (replaceGroups)
                        participantsManager.DeleteParticipantGroupsAssociations(pId, groupIds);

                    if (replaceDirectories)
                        participantsManager.DeleteParticipantDirectoriesAssociations(pId, directoryIds);

                    if (replaceCoordinators)
                        participantsManager.DeleteParticipantCoordinatorsAssociations(pId, coordinatorIds);
                }
                else
                {
                    // A new local participant is linked to its process as ACTOR, with every
                    // supervisor right off, no scope query and no comment rights, and is placed
                    // last. Unlike in AddParticipantToProcess, it never becomes REQUESTER.
                    DataRow participantRow = participantData.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                    participantRow["ID_PROCESS"] = pid.Value;
                    participantRow["ID_PARTICIPANT"] = pId;
                    participantRow["ID_PARTICIPANT_ROLE"] = "ACTOR";
                    participantRow["VIEW_GRAPHICS"] = "Y";
                    participantRow["ACCESS_ALL_REQUESTS"] = "N";
                    participantRow["REASSIGN_ACTION"] = "N";
                    participantRow["CANCEL_REQUEST"] = "N";
                    participantRow["VIEW_STATISTICS"] = "N";
                    participantRow["SUPERVISOR_ACCESSRIGHTS"] = 0;
                    participantRow["DATASOURCE_QUERY"] = "";
                    participantRow["COMMENTS_PERMISSIONS"] = "";
                    participantRow["DISP_ORDER"] = GetNewProcessParticipantDispOrder(pid.Value);
                    participantData.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(participantRow);
                }

                // This runs inside the transaction begun above, so UpdateParticipant does not
                // commit on its own.
                UpdateParticipant(pId, participantData, currentUserIdentity, false);

                // Refresh the XPDL participants of the process.
                ProcessWorkflowsManager pwm = new ProcessWorkflowsManager(myDataAccess);
                pwm.RefreshXpdlParticipants(pid.Value, currentUserIdentity.LanguageCode, settings.EngineXpdlSchemaUrl, settings);

                myDataAccess.CommitTransaction();
            }
            catch (Exception)
            {
                myDataAccess.RollbackTransaction();
                throw;
            }

            return pId;
        }

        /// <summary>
        /// Deletes a local algorithm participant from a process.
        /// </summary>
        /// <param name="participantId">A process participant identifier.</param>
        /// <param name="currentUserIdentity">
        /// The current user's identity.
        /// </param>
        /// <param name="settings">The Workflow settings.</param>
        /// <exception cref="UnauthorizedAccessException">If the user is not the administrator or a process manager of the specified process</exception>
        /// <exception cref="ArgumentException">If the participant does not exist or do not have a local scope or is not associated to any process.</exception>
        /// <exception cref="InvalidOperationException">If the participant cannot be deleted.</exception>
        public void DeleteLocalProcessParticipant(int participantId, WorkflowUserIdentity currentUserIdentity, Settings settings)
        {
            // Check for participant id existence and scope
            if (!ProcessParticipantExists(participantId))
            {
                throw new ArgumentException("The local process participant does not exist.");
            }

            if (IsGlobalParticipant(participantId))
            {
                throw new ArgumentException("The participant does not have a local process scope.");
            }

            int? pid = GetLocalParticipantProcess(participantId);

            if (pid == null)
            {
                throw new ArgumentException("The participant is not associated to any process.");
            }

            // Check for process authorization.
            if (!currentUserIdentity.IsAdministrator && !currentUserIdentity.IsMemberOfProcessManager(pid.Value))
            {
                throw new UnauthorizedAccessException("Local process participant deletion not authorized.");
            }

            // This is the same rule as for profile removal, but it is reported as
            // InvalidOperationException.
            if (IsProcessReadOnly(pid.Value) || !IsProcessParticipantDeletionAllowed(participantId, pid.Value))
            {
                throw new InvalidOperationException("The local process participant cannot be deleted.");
            }

            // Update
            myDataAccess.BeginTransaction();
            try
            {
                // Both calls and the XPDL refresh join the transaction begun here.
                DeleteParticipant(participantId, pid.Value, currentUserIdentity);
                ReOrderProcessParticipants(pid.Value);

                // Refresh the XPDL participants of the process.
                ProcessWorkflowsManager pwm = new ProcessWorkflowsManager(myDataAccess);
                pwm.RefreshXpdlParticipants(pid.Value, currentUserIdentity.LanguageCode, settings.EngineXpdlSchemaUrl, settings);

                myDataAccess.CommitTransaction();
            }
            catch (Exception)
            {
                myDataAccess.RollbackTransaction();
                throw;
            }
        }

        #endregion Private Business Rules

        #endregion Business Rules

        #region protected operation

        /// <summary>
        /// Deletes the workflow data restrictions of a process participant.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="processId">A process identifier.</param>
        private void DeleteReldataRestrict(int participantId, int processId)
        {
            const string sqlQuery = "DELETE " + 
                                      "FROM WFPROCESS_RELDATA_RESTRICT " + 
                                     "WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                                       "AND ID_PROCESS=@ID_PROCESS";

            var parameters = new Hashtable { { "@ID_PARTICIPANT", participantId }, { "@ID_PROCESS", processId } };

            // This has no transaction of its own; it runs in whatever transaction the caller
            // holds.
            myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
        }

        /// <summary>
        /// Updates a participant and its relations.
        /// </summary>
        /// <param name="participantId">A participant identifier.</param>
        /// <param name="updatedData">The data to be updated.</param>
        /// <param name="currentUser">The current user's identity. </param>
        /// <param name="refreshDelegation">Indicates whether to refresh the delegation or not.</param>
        /// <remarks>
        /// The participant tables are updated using an internal transaction when no transaction is active; if an error occurs,
        /// all updates will be discarded.
        /// </remarks>
        public void UpdateParticipant(int participantId, DataSet updatedData, WorkflowUserIdentity currentUser, bool refreshDelegation)
        {
            KeyedList updateAdapterList = null;

            bool isNoTransaction = !myDataAccess.IsActiveTransaction;
            if (isNoTransaction)
                myDataAccess.BeginTransaction();
            try
            {
                updateAdapterList = new KeyedList();
                //		Prepare a DbDataAdapter for the process participant table
                string sqlQuery = "SELECT ID_PARTICIPANT, NAME, DESCRIPTION, GLOBAL_SCOPE, ID_PROCESS, ID_PARTICIPANT_TYPE " +
                                    "FROM WFPARTICIPANT " +
                                   "WHERE ID_PARTICIPANT=@ID_PARTICIPANT";
                // WFPARTICIPANT and WFPROCESS adapters are always created. The other tables get an
                // adapter only when present in the DataSet, so leaving a table out of the DataSet
                // leaves it untouched.
                updateAdapterList.Add("WFPARTICIPANT", myDataAccess.CreateAdapter(sqlQuery, true));

                //		Prepare the DbDataAdapters for each managed table
                if (updatedData.Tables.Contains("WFPARTICIPANT_MAPTO"))
                {
                    //				Prepare the adapter for WFPARTICIPANT_MAPTO table
                    sqlQuery = "SELECT ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_DIRECTORY, ID_GROUP, ID_USER, COORDINATOR " +
                                 "FROM WFPARTICIPANT_MAPTO " +
                                "WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=@ID_PARTICIPANT";
                    updateAdapterList.Add("WFPARTICIPANT_MAPTO", myDataAccess.CreateAdapter(sqlQuery, true));
                }

                if(updatedData.Tables.Contains("WFPROCESS_RELDATA_RESTRICT"))
                {
                    sqlQuery = "SELECT ID_PROCESS, ID_RELDATA, ID_PARTICIPANT " +
                                   "FROM WFPROCESS_RELDATA_RESTRICT "+
                                   "WHERE WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT=@ID_PARTICIPANT AND WFPROCESS_RELDATA_RESTRICT.ID_PROCESS=@ID_PROCESS";
                    updateAdapterList.Add("WFPROCESS_RELDATA_RESTRICT",myDataAccess.CreateAdapter(sqlQuery,true));
                }

                if (updatedData.Tables.Contains("WFPROCESS_PARTICIPANT"))
                {
                    //				Prepare the adapter for WFPROCESS_PARTICIPANT table
                    sqlQuery = "SELECT ID_PROCESS, ID_PARTICIPANT, ID_PARTICIPANT_ROLE, VIEW_GRAPHICS, ACCESS_ALL_REQUESTS, REASSIGN_ACTION, CANCEL_REQUEST, VIEW_STATISTICS, SUPERVISOR_ACCESSRIGHTS, DATASOURCE_QUERY, DISP_ORDER, COMMENTS_PERMISSIONS " +
                                 "FROM WFPROCESS_PARTICIPANT " +
                                "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=@ID_PARTICIPANT " +
                                  "AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";
                    updateAdapterList.Add("WFPROCESS_PARTICIPANT", myDataAccess.CreateAdapter(sqlQuery, true));
                }

                if (updatedData.Tables.Contains("WFACTIVITY"))
                {
                    //				Prepare the adapter for WFACTIVITY table
                    sqlQuery = "SELECT ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK " +
                                 "FROM WFACTIVITY " +
                                "WHERE WFACTIVITY.ID_PARTICIPANT=@ID_PARTICIPANT";
                    updateAdapterList.Add("WFACTIVITY", myDataAccess.CreateAdapter(sqlQuery, true));
                }

                // The DataSet must contain a WFPROCESS row. Every save stamps the process with the
                // UTC time and the caller's user id.
                DataRow processRow = updatedData.Tables["WFPROCESS"].Rows[0];
                processRow["DATE_UPDATE"] = DateTime.UtcNow;
                processRow["ID_USER_UPDATE"] = currentUser.UserId;

                //				Prepare the DbDataAdapter for the process table
                sqlQuery = "SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL " +
                             "FROM  WFPROCESS " +
                             "WHERE ID_PROCESS=@ID_PROCESS";
                updateAdapterList.Add("WFPROCESS", myDataAccess.CreateAdapter(sqlQuery, true));
                myDataAccess.ExecuteUpdates(updateAdapterList, updatedData);
            
                // This runs after the mapping changes are saved and in the same transaction, so
                // the membership checks see the new mappings.
                if (refreshDelegation)
                    RefreshParticipantDelegations(participantId);
                
                if(isNoTransaction)
                    myDataAccess.CommitTransaction();            
            }
            catch
            {
                if (isNoTransaction)
                    myDataAccess.RollbackTransaction();            
                throw;
            }
            finally
            {
                // The adapters are owned here. The DataSet belongs to the caller and is not
                // disposed.
                if (updateAdapterList != null)
                {
                    foreach (object item in updateAdapterList.Values)
                    {
                        DbDataAdapter adapter = (DbDataAdapter)item;
                        adapter.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Reorders process participants display order.
        /// </summary>
        /// <param name="processId">Process identifier.</param>
        public void ReOrderProcessParticipants(int processId)
        {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));

            var pOrderByColumns = new KeyedList { { "DISP_ORDER", "ASC" } };

            // Rows are read in ascending DISP_ORDER so ReOrderColumn receives them in their
            // current display order.
            var dSet = GetParticipantsFromProcess(0, 0, new[] { "ID_PROCESS", "ID_PARTICIPANT", "DISP_ORDER" }, pOrderByColumns, filterCriterias);
            myDataAccess.ReOrderColumn("DISP_ORDER", new[] { "ID_PROCESS", "ID_PARTICIPANT" }, "WFPROCESS_PARTICIPANT", dSet);
            dSet.Dispose();
        }
        #endregion
    }
}
