/*
 * Keeps the WFDELEGATE table of workflow delegations and answers the queries that list, count and
 * check delegations, users, processes and participants. Every statement goes through one
 * DataAccess held by the instance, and the public write methods begin a transaction only when none
 * is active, so they join a caller's transaction on a shared DataAccess. A create, update or
 * delete is first written for the delegation itself and then carried over, through
 * SynchronizeDelegation, to processes with the same name but another id, where the delegating user
 * is also a member of the matching participant. Those copies are written with synchronize false,
 * so a copy never starts another round. Most query methods build SQL text piece by piece with the
 * DataAccess filter, select and order-by builders, and pass a Hashtable of named parameters with
 * it.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Selnotec.Workflow.Processes.Design
{
    public class DelegationsManager
    {
        /// <summary>
        /// The only connection and transaction context of the instance; it is readonly and set once
        /// by a constructor, and IsActiveTransaction on it decides whether the public write methods
        /// own their transaction.
        /// </summary>
        private readonly DataAccess myDataAccess;

        /// <summary>
        /// Writes the delegation held in the first row of the first table, then carries the change
        /// over to the other versions of its process. The whole operation, copies included, runs in
        /// one transaction: an existing one on myDataAccess, or one started here.
        /// </summary>
        public void CreateOrUpdateDelegation(DataSet delegations)
        {
            // True only when this call starts the transaction, so it commits or rolls back only
            // what it began and leaves a caller's transaction to the caller.
            var transaction = !this.myDataAccess.IsActiveTransaction;

            if (transaction)
                this.myDataAccess.BeginTransaction();

            try
            {
                // Passing true makes this call the one that synchronizes; the synchronize methods
                // call the private overload with false so their copies are not synchronized again.
                this.CreateOrUpdateDelegation(delegations, true);

                if (transaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (transaction)
                    this.myDataAccess.RollbackTransaction();

                // A bare throw rethrows the same exception with its stack trace after the
                // rollback.
                throw;
            }
        }

        /// <summary>
        /// Chooses the synchronization mode before writing, because after ExecuteUpdates the id
        /// would always be found. For example, id 7 with no WFDELEGATE row counts 0 and gives
        /// "INSERT"; an existing id 7 gives "UPDATE". With synchronize false, mode stays null and
        /// nothing is counted.
        /// </summary>
        private void CreateOrUpdateDelegation(DataSet delegations, bool synchronize)
        {
            string mode = null;
            // The adapter is built from this select of the seven delegation columns, the same list
            // as DelegationColumns, so the DataSet passed in must carry those columns under these
            // names.
            var query = "SELECT ID_DELEGATE, ID_PROCESS, ID_PARTICIPANT, ID_USER, ID_USER_DELEGATE, DATE_BEGIN, DATE_END FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE";
            var adapterDelegate = this.myDataAccess.CreateAdapter(query, true);

            if (synchronize)
            {
                var delegateFilter = new FilterCriteriaCollection();
                // The id is read from the first row of the first table, so the DataSet must hold
                // at least one row; an empty table makes the row indexer throw before anything is
                // written.
                delegateFilter.Add(new FilterCriteria("ID_DELEGATE", delegations.Tables[0].Rows[0]["ID_DELEGATE"], ComparisonOperators.Equal));
                mode = this.CountDelegations(delegateFilter) > 0 ? "UPDATE" : "INSERT";
            }

            // Sends the pending changes of the DataSet (added, modified or deleted rows) to
            // WFDELEGATE through the adapter.
            this.myDataAccess.ExecuteUpdates(adapterDelegate, delegations, "WFDELEGATE");

            // Synchronization runs after the write and reads the same DataSet, whose first row
            // then holds the values just written.
            if (synchronize)
                this.SynchronizeDelegation(delegations, mode);

            adapterDelegate.Dispose();
        }

        /// <summary>
        /// Deletes one delegation and the same user's delegations on other processes with the same
        /// name, inside one transaction that is either the caller's or one started here.
        /// </summary>
        public void DeleteDelegation(int delegationId)
        {
            var transaction = !this.myDataAccess.IsActiveTransaction;

            if (transaction)
                this.myDataAccess.BeginTransaction();

            try
            {
                // True makes the same-name copies go as well; the synchronize methods call the
                // private overload with false.
                this.DeleteDelegation(delegationId, true);

                if (transaction)
                    this.myDataAccess.CommitTransaction();
            }
            catch
            {
                if (transaction)
                    this.myDataAccess.RollbackTransaction();

                throw;
            }
        }

        /// <summary>
        /// Deletes every delegation whose end date is more than inactiveDelegationLifespan days
        /// before now (UTC), for the engine service's clean-up. With 0 days any delegation already
        /// ended is deleted; undated delegations never end and are kept.
        /// </summary>
        public void DeleteInactiveDelegations(int inactiveDelegationLifespan)
        {
            // For example, a lifespan of 30 gives a limit 30 days before the current UTC time, and
            // only rows with DATE_END before that limit go; a negative lifespan moves the limit
            // into the future.
            var parameters = new Hashtable
            {
                { "@DATE_END_LIMIT", DateTime.UtcNow.AddDays(-inactiveDelegationLifespan) }
            };

            // One statement with no transaction of its own and no synchronization: each row is
            // removed on its own date, so copies on other processes are removed by the same test.
            this.myDataAccess.ExecuteNonQuery("DELETE FROM WFDELEGATE WHERE DATE_END < @DATE_END_LIMIT", parameters);
        }

        /// <summary>
        /// Reads the delegation twice: once with only ID_DELEGATE, to mark the row deleted for the
        /// delete adapter, and once with all WFDELEGATE columns, kept for synchronization. Both
        /// reads happen before the delete, because afterwards the user, process and participant
        /// could no longer be read. When synchronize is set the id must have a row, since
        /// SynchronizeDelegation reads the first row of the second read.
        /// </summary>
        private void DeleteDelegation(int delegationId, bool synchronize)
        {
            var query = "DELETE FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE";
            var adapterDelegate = this.myDataAccess.CreateDeleteAdapter(query);
            var dsDelegates = this.GetDelegation(delegationId, new[] { "ID_DELEGATE" });
            // The full row is read through GetDelegation, which joins USERS for the delegator and
            // the delegatee, so it is found only when both user rows exist.
            var dsDataDeltas = this.GetDelegation(delegationId);

            // Delete only marks the row as Deleted in the DataSet; the DELETE reaches the database
            // in ExecuteUpdates. An unknown id gives no row, so nothing is marked and nothing is
            // deleted.
            if (dsDelegates.Tables[0].Rows.Count > 0)
                dsDelegates.Tables[0].Rows[0].Delete();

            this.myDataAccess.ExecuteUpdates(adapterDelegate, dsDelegates, "WFDELEGATE");

            // Uses the copy read before the delete, which still holds ID_USER, ID_PROCESS and
            // ID_PARTICIPANT.
            if (synchronize)
                SynchronizeDelegation(dsDataDeltas, "DELETE");

            adapterDelegate.Dispose();
            dsDelegates.Dispose();
        }

        /// <summary>
        /// Takes the user, process and participant of the first row, with -1 as the fallback, looks
        /// up the process and participant names, and sends them to the branch for the mode. Nothing
        /// is carried over when the delegation has no process or participant (a delegation of all
        /// processes), when that process and participant are not linked, or when the mode is not
        /// one of the three handled.
        /// </summary>
        private void SynchronizeDelegation(DataSet delegations, string mode)
        {
            int userId = DataAccess.GetInt32FieldValue(delegations.Tables[0].Rows[0], "ID_USER", -1);
            int processId = DataAccess.GetInt32FieldValue(delegations.Tables[0].Rows[0], "ID_PROCESS", -1);
            int participantId = DataAccess.GetInt32FieldValue(delegations.Tables[0].Rows[0], "ID_PARTICIPANT", -1);

            // Delegations of all processes store NULL process and participant and reach here as
            // -1, so they have no other version to be copied to.
            if (processId == -1 || participantId == -1)
                return;

            // Process and participant names are the link between versions: the other processes are
            // found by name, not by id.
            var processParticipant = this.GetParticipant(processId, participantId);

            if (processParticipant.Tables[0].Rows.Count < 1)
                return;
            
            var processName = DataAccess.GetStringFieldValue(processParticipant.Tables[0].Rows[0], "PROCESS_NAME");
            var participantName = DataAccess.GetStringFieldValue(processParticipant.Tables[0].Rows[0], "PARTICIPANT_NAME");

            switch (mode)
            {
                case "INSERT":
                    SynchronizeDelegationInsert(processId, userId, processName, participantName, delegations);
                    return;
                case "UPDATE":
                    SynchronizeDelegationUpdate(processId, userId, processName, participantName, delegations);
                    return;
                case "DELETE":
                    SynchronizeDelegationDelete(processId, userId, processName);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Copies a new delegation to every other process (other id) with the same name and status
        /// ACTIVE or ARCHIVE that has a participant with the same name, when the delegating user is
        /// a member of that participant. For example, a delegation on process 10 and participant 3,
        /// with process 12 of the same name holding a same-named participant 8, gives a new row
        /// with a fresh id, ID_PROCESS 12 and ID_PARTICIPANT 8, and the same user, delegatee and
        /// dates.
        /// </summary>
        private void SynchronizeDelegationInsert(int processId, int userId, string processName, string participantName, DataSet delegationsInsert)
        {
            var query = @"SELECT WFPROCESS_PARTICIPANT.ID_PROCESS,WFPROCESS_PARTICIPANT.ID_PARTICIPANT FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT,WFPROCESS WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS.ID_PROCESS AND WFPARTICIPANT.NAME=@PARTICIPANTNAME AND WFPROCESS.NAME=@PROCESSNAME AND WFPROCESS.ID_PROCESS_STATUS IN ('ACTIVE','ARCHIVE')	AND	WFPROCESS.ID_PROCESS<>@ID_PROCESS";
            // A null participant name is sent as an empty string.
            var parameters = new Hashtable() { { "@PARTICIPANTNAME", participantName ?? string.Empty }, { "@PROCESSNAME", processName }, { "@ID_PROCESS", processId } };
            var processes = this.myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT");

            var drEnum = processes.Tables[0].DefaultView.GetEnumerator();

            while (drEnum.MoveNext())
            {
                var dr = (DataRowView)drEnum.Current;
                int propagatedProcessId = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1);
                int propagatedParticipantId = DataAccess.GetInt32FieldValue(dr, "ID_PARTICIPANT", -1);

                // Membership is checked for each candidate, so a process version where the user is
                // not mapped to the participant gets no copy.
                if (!this.IsUserParticipantMember(userId, propagatedParticipantId))
                    continue;

                // The same DataRow of the caller's DataSet is reused for each copy, so after the
                // loop it holds the values of the last copy written, not the original delegation.
                var propagatedDelegations = delegationsInsert.Tables[0].Rows[0];
                // The row was just written: it is written again as a new row, the copy.
                propagatedDelegations.SetAdded();
                // Each copy takes a new id from the current maximum, read after the previous copy
                // has been written.
                propagatedDelegations["ID_DELEGATE"] = this.GetNewDelegationIdentifier();
                propagatedDelegations["ID_PROCESS"] = propagatedProcessId;
                propagatedDelegations["ID_PARTICIPANT"] = propagatedParticipantId;

                // False stops this copy from being synchronized in turn.
                this.CreateOrUpdateDelegation(delegationsInsert, false);
            }
        }

        /// <summary>
        /// Carries an update to the user's delegations on other processes with the same name,
        /// whatever their status, whose participant has the same name and includes the user. Each
        /// one is deleted and written again from the updated row, keeping its own id, process,
        /// participant and user, so the delegatee and the dates are what change.
        /// </summary>
        private void SynchronizeDelegationUpdate(int processId, int userId, string processName, string participantName, DataSet delegationsUpdate)
        {
            var parameters = new Hashtable();
            // The query already limits rows to the delegating user, so the ID_USER read below
            // equals userId unless it reads as -1.
            var query = @"SELECT WFDELEGATE.ID_DELEGATE,WFDELEGATE.ID_PROCESS,WFDELEGATE.ID_PARTICIPANT,WFDELEGATE.ID_USER,WFDELEGATE.ID_USER_DELEGATE,WFPARTICIPANT.NAME AS PARTICIPANT_NAME FROM WFDELEGATE,WFPROCESS,WFPARTICIPANT WHERE WFDELEGATE.ID_PROCESS=WFPROCESS.ID_PROCESS AND WFPARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT AND WFPROCESS.NAME=@PROCESSNAME	AND	WFPROCESS.ID_PROCESS<>@ID_PROCESS	AND	WFDELEGATE.ID_USER=@ID_USER";

            parameters.Add("@ID_USER", userId);
            parameters.Add("@ID_PROCESS", processId);
            parameters.Add("@PROCESSNAME", processName ?? string.Empty);

            var processes = this.myDataAccess.ExecuteQuery(query, parameters, "WFDELEGATE");
            var drEnum = processes.Tables[0].DefaultView.GetEnumerator();

            while (drEnum.MoveNext())
            {
                var dr = (DataRowView)drEnum.Current;
                int propagatedDelegationId = DataAccess.GetInt32FieldValue(dr, "ID_DELEGATE", -1);
                int propagatedProcessId = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1);
                int propagatedUserId = DataAccess.GetInt32FieldValue(dr, "ID_USER", -1);
                string propagatedParticipantName = DataAccess.GetStringFieldValue(dr, "PARTICIPANT_NAME");
                int propagatedParticipantId = DataAccess.GetInt32FieldValue(dr, "ID_PARTICIPANT", -1);

                // The names are compared with the C# string operator, which is case-sensitive and
                // ordinal; a participant with the same letters in another case is skipped.
                if (propagatedParticipantName != participantName || !this.IsUserParticipantMember(userId, propagatedParticipantId))
                    continue;

                var propagatedDelegationsUpdate = delegationsUpdate.Tables[0].Rows[0];
                // The copy is written anew, under its own id, from the row just written.
                this.DeleteDelegation(propagatedDelegationId, false);
                propagatedDelegationsUpdate.SetAdded();
                // Setting the found id back keeps the copy under its own key, so references to
                // that id still match after the delete and re-insert.
                propagatedDelegationsUpdate["ID_DELEGATE"] = propagatedDelegationId;
                propagatedDelegationsUpdate["ID_PROCESS"] = propagatedProcessId;
                propagatedDelegationsUpdate["ID_PARTICIPANT"] = propagatedParticipantId;
                propagatedDelegationsUpdate["ID_USER"] = propagatedUserId;

                // The re-insert is not synchronized, since the loop already covers every version.
                this.CreateOrUpdateDelegation(delegationsUpdate, false);
            }
        }

        /// <summary>
        /// Deletes the same user's delegations on every other process of the same name. The
        /// participant is not compared here, so all of that user's delegations on those processes
        /// are removed, each without further synchronization.
        /// </summary>
        private void SynchronizeDelegationDelete(int processId, int userId, string processName)
        {
            var query = @"SELECT WFDELEGATE.ID_DELEGATE FROM WFDELEGATE,WFPROCESS WHERE WFDELEGATE.ID_PROCESS=WFPROCESS.ID_PROCESS AND WFPROCESS.NAME=@PROCESSNAME	AND	WFPROCESS.ID_PROCESS<>@ID_PROCESS	AND	WFDELEGATE.ID_USER=@ID_USER";
            var parameters = new Hashtable() { { "@PROCESSNAME", processName ?? string.Empty }, { "@ID_PROCESS", processId }, { "@ID_USER", userId } };
            var processes = this.myDataAccess.ExecuteQuery(query, parameters, "WFDELEGATE");

            var dr = processes.Tables[0].DefaultView.GetEnumerator();

            while (dr.MoveNext())
            {
                int delegationId = DataAccess.GetInt32FieldValue((DataRowView)dr.Current, "ID_DELEGATE", -1);

                // An id that reads as -1 is skipped; IsDelegationDeletionAllowed as shown returns
                // true for every id.
                if (delegationId != -1 && this.IsDelegationDeletionAllowed(delegationId))
                    this.DeleteDelegation(delegationId, false);
            }
        }

        public DelegationsManager(string providerName, string connectionString)
        {
            // The instance creates and holds its own DataAccess, so no transaction is active until
            // one of the write methods starts one.
            this.myDataAccess = new DataAccess(providerName, connectionString);
        }

        public DelegationsManager(DataAccess myDataAccess)
        {
            // Shares the caller's DataAccess, so a transaction the caller has begun on it is
            // joined by the write methods rather than committed by them.
            this.myDataAccess = myDataAccess;
        }

        /// <summary>
        /// Index 1 is the secondary (read) source and is used only when distributed mode is
        /// requested and a second connection string exists; otherwise index 0 is used.
        /// </summary>
        public DelegationsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            // For example, with two connection strings and distributed mode on, both lists are
            // read at index 1; with one string, or the mode off, both at index 0. The provider
            // list needs an entry at the same index.
            if (useDistributedDatabaseSource && connectionStrings.Count > 1)
                this.myDataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            else
                this.myDataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
        }

        /// <summary>
        /// Counts USERS rows under the ARCHIVE, ACTIVE, FIRSTNAME and LASTNAME criteria; other keys
        /// in the collection are ignored. The first clause written opens with WHERE and later ones
        /// with AND.
        /// </summary>
        public int CountUsers(FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable();
            var query = "SELECT COUNT(ID_USER) FROM USERS";
            // True while no WHERE has been written yet.
            bool and = true;

            if (filterCriterias.Contains("ARCHIVE"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ARCHIVE"], "WHERE");
                and = false;
            }

            if (filterCriterias.Contains("ACTIVE"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ACTIVE"], and ? "WHERE" : "AND");
                and = false;
            }

            // When both names are present and at least one has a value, the two are grouped in
            // parentheses and joined with OR, so a match on either name counts; OR is put in only
            // when the first name has a value. When both values are null this branch is skipped
            // and the next one writes the first-name criterion alone.
            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME") && (filterCriterias["FIRSTNAME"].Value != null || filterCriterias["LASTNAME"].Value != null))
            {
                query += and ? " WHERE (" : " AND  (";
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"]);
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], filterCriterias["FIRSTNAME"].Value != null ? "OR" : "");
                query += ")";
            }
            else if (filterCriterias.Contains("FIRSTNAME"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"], and ? "WHERE" : "AND");
            }
            else if (filterCriterias.Contains("LASTNAME"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], and ? "WHERE" : "AND");
            }

            // A missing or null count reads as 0.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters, 0), 0);
        }

        /// <summary>
        /// Counts the rows of the three-part union built by GetParticipantAssociatedUsersQuery;
        /// UNION drops rows that are identical in all columns, so a user reached both directly and
        /// through a group counts once.
        /// </summary>
        public int CountParticipantAssociatedUsers(FilterCriteriaCollection filterCriterias, int participantId)
        {
            var query = "SELECT COUNT(ID_USER) FROM (";
            Hashtable parameters;

            query += this.GetParticipantAssociatedUsersQuery(filterCriterias, participantId, out parameters);
            query += " ) U1 ";

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters, 0), 0);
        }

        /// <summary>
        /// Counts over T1, a union of delegations joined to their process and participant and
        /// delegations with neither, where those two names are NULL. Wrapping both in T1 lets the
        /// filters use the aliased columns such as DUFNAME and DULNAME. The caller's collection is
        /// changed on the way: a full name pair is removed and added back as case-insensitive LIKE
        /// criteria.
        /// </summary>
        public int CountDelegations(FilterCriteriaCollection filterCriterias, bool? isActive = null)
        {
            string firstname = null;
            string lastname = null;
            string firstnameAlias = null;
            string lastnameAlias = null;
            string firstnameExpression = null;
            string lastnameExpression = null;
            var parameters = new Hashtable();
            var query = @"SELECT COUNT(ID_DELEGATE) FROM (SELECT ID_DELEGATE, WFDELEGATE.ID_USER, WFPROCESS.NAME AS PROCESS_NAME, WFPARTICIPANT.NAME AS PARTICIPANT_NAME, USER_DELEGATE.LASTNAME AS DULNAME, USER_DELEGATE.FIRSTNAME AS DUFNAME, USERS.LASTNAME, USERS.FIRSTNAME, DATE_BEGIN, DATE_END  FROM WFDELEGATE, USERS, USERS USER_DELEGATE, WFPROCESS, WFPARTICIPANT WHERE WFDELEGATE.ID_USER = USERS.ID_USER   AND WFDELEGATE.ID_USER_DELEGATE = USER_DELEGATE.ID_USER   AND WFDELEGATE.ID_PROCESS = WFPROCESS.ID_PROCESS   AND WFDELEGATE.ID_PARTICIPANT = WFPARTICIPANT.ID_PARTICIPANT UNION  SELECT ID_DELEGATE, WFDELEGATE.ID_USER, NULL AS PROCESS_NAME, NULL AS PARTICIPANT_NAME,   USER_DELEGATE.LASTNAME AS DULNAME,USER_DELEGATE.FIRSTNAME AS DUFNAME,   USERS.LASTNAME, USERS.FIRSTNAME, DATE_BEGIN, DATE_END FROM WFDELEGATE, USERS, USERS USER_DELEGATE WHERE WFDELEGATE.ID_USER = USERS.ID_USER   AND WFDELEGATE.ID_USER_DELEGATE = USER_DELEGATE.ID_USER   AND WFDELEGATE.ID_PROCESS IS NULL   AND WFDELEGATE.ID_PARTICIPANT IS NULL) T1";

            // The delegator's name pair takes precedence; the delegatee's pair is used only when
            // the delegator's pair is not complete.
            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME"))
            {
                firstname = "FIRSTNAME";
                lastname = "LASTNAME";
                firstnameAlias = "FIRSTNAME";
                lastnameAlias = "LASTNAME";
                firstnameExpression = "UPPER(FIRSTNAME)";
                lastnameExpression = "UPPER(LASTNAME)";
            }
            else if (filterCriterias.Contains("DELEGATED_USER_LASTNAME") && filterCriterias.Contains("DELEGATED_USER_FIRSTNAME"))
            {
                firstname = "DELEGATED_USER_FIRSTNAME";
                lastname = "DELEGATED_USER_LASTNAME";
                firstnameAlias = "DUFNAME";
                lastnameAlias = "DULNAME";
                firstnameExpression = "UPPER(DUFNAME)";
                lastnameExpression = "UPPER(DULNAME)";
            }

            // The two names are turned into LIKE criteria on the upper-cased T1 columns, removed
            // from the collection while the other criteria are written, and joined in parentheses
            // with OR, so either name may match.
            if (filterCriterias.Contains(firstname) && filterCriterias.Contains(lastname))
            {
                var newFilters = new FilterCriteriaCollection();
                newFilters.Add(new FilterCriteria(firstnameAlias, filterCriterias[firstname].Value, firstnameExpression, ComparisonOperators.Like));
                newFilters.Add(new FilterCriteria(lastnameAlias, filterCriterias[lastname].Value, lastnameExpression, ComparisonOperators.Like));

                filterCriterias.Remove(firstname);
                filterCriterias.Remove(lastname);

                if (filterCriterias.Count > 0)
                {
                    query += this.myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");
                    query += " AND (";
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[firstnameAlias]);
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[lastnameAlias], "OR");
                    query += ")";
                }
                else
                {
                    // With no other criteria the opening "WHERE (" is passed as the joiner of the
                    // first name criterion, and the closing parenthesis is added below.
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[firstnameAlias], "WHERE (");
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[lastnameAlias], "OR");
                    query += ")";
                }

                filterCriterias.Add(new FilterCriteria(firstname, newFilters[firstnameAlias].Value, firstnameExpression, ComparisonOperators.Like));
                filterCriterias.Add(new FilterCriteria(lastname, newFilters[lastnameAlias].Value, lastnameExpression, ComparisonOperators.Like));
            }
            else
            {
                query += this.myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");
            }

            // A query that still ends with the T1 alias has had no filter appended, so the date
            // test opens with WHERE; otherwise it is joined with AND.
            if (isActive != null)
            {
                if ((bool)isActive)
                {
                    // Active means undated, or now within both dates inclusive. A delegation with
                    // only one date, such as a begin in the past and no end, compares against NULL
                    // and matches neither this test nor the inactive one.
                    query += (query.EndsWith("T1") ? " WHERE" : " AND") + " ((DATE_BEGIN IS NULL AND DATE_END IS NULL) OR (DATE_BEGIN <= @FILTER_DATE_UTC_NOW AND @FILTER_DATE_UTC_NOW <= DATE_END))";
                    parameters.Add("@FILTER_DATE_UTC_NOW", DateTime.UtcNow);
                }
                else
                {
                    // Inactive means at least one date is set and now is before the begin or after
                    // the end.
                    query += (query.EndsWith("T1") ? " WHERE" : " AND") + " ((DATE_BEGIN IS NOT NULL OR DATE_END IS NOT NULL) AND (DATE_BEGIN > @FILTER_DATE_UTC_NOW OR @FILTER_DATE_UTC_NOW > DATE_END))";
                    parameters.Add("@FILTER_DATE_UTC_NOW", DateTime.UtcNow);
                }
            }

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0);
        }

        /// <summary>
        /// Returns delegations from the same T1 union as CountDelegations, with the same filtering,
        /// the same date test and the same change to the caller's collection, then sorts and
        /// optionally pages. Each requested column adds one entry to each of two lists, one for the
        /// joined branch and one for the branch without process and participant, so both union
        /// branches get the same columns in the same order.
        /// </summary>
        public DataSet GetDelegations(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, bool? isActive = null)
        {
            string columnsList;
            string columnListAlias = null;
            string firstname = null;
            string lastname = null;
            string firstnameAlias = null;
            string lastnameAlias = null;
            string firstnameExpression = null;
            string lastnameExpression = null;
            var parameters = new Hashtable();
            var columnsDictionary = new KeyedList();
            var columnsAliasDictionary = new KeyedList();

            if (selectedColumns == null)
            {
                // With no column list both branches select all WFDELEGATE columns.
                columnsList = "WFDELEGATE.*";
                columnListAlias = "WFDELEGATE.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columnsDictionary.Add("WFDELEGATE.*", null);
                            columnsAliasDictionary.Add("WFDELEGATE.*", null);
                            break;
                        case "ID_DELEGATE":
                            columnsDictionary.Add("WFDELEGATE.ID_DELEGATE", null);
                            columnsAliasDictionary.Add("WFDELEGATE.ID_DELEGATE", null);
                            break;
                        case "DATE_BEGIN":
                            columnsDictionary.Add("WFDELEGATE.DATE_BEGIN", null);
                            columnsAliasDictionary.Add("WFDELEGATE.DATE_BEGIN", null);
                            break;
                        case "DATE_END":
                            columnsDictionary.Add("WFDELEGATE.DATE_END", null);
                            columnsAliasDictionary.Add("WFDELEGATE.DATE_END", null);
                            break;
                        case "ID_USER":
                            columnsDictionary.Add("WFDELEGATE.ID_USER", null);
                            columnsAliasDictionary.Add("WFDELEGATE.ID_USER", null);
                            break;
                        case "LASTNAME":
                            columnsDictionary.Add("USERS.LASTNAME", null);
                            columnsAliasDictionary.Add("USERS.LASTNAME", null);
                            break;
                        case "FIRSTNAME":
                            columnsDictionary.Add("USERS.FIRSTNAME", null);
                            columnsAliasDictionary.Add("USERS.FIRSTNAME", null);
                            break;
                        case "ID_USER_DELEGATE":
                            columnsDictionary.Add("WFDELEGATE.ID_USER_DELEGATE", null);
                            columnsAliasDictionary.Add("WFDELEGATE.ID_USER_DELEGATE", null);
                            break;
                        case "DELEGATED_USER_LASTNAME":
                            // Entries whose key is an output name carry the source column as
                            // value; entries whose key is already a qualified column carry null.
                            columnsDictionary.Add("DULNAME", "USER_DELEGATE.LASTNAME");
                            columnsAliasDictionary.Add("DULNAME", "USER_DELEGATE.LASTNAME");
                            break;
                        case "DELEGATED_USER_FIRSTNAME":
                            columnsDictionary.Add("DUFNAME", "USER_DELEGATE.FIRSTNAME");
                            columnsAliasDictionary.Add("DUFNAME", "USER_DELEGATE.FIRSTNAME");
                            break;
                        case "PROCESS_NAME":
                            columnsDictionary.Add("PROCESS_NAME", "WFPROCESS.NAME");
                            // Process and participant columns become NULL in the second branch,
                            // which has no WFPROCESS or WFPARTICIPANT to read them from.
                            columnsAliasDictionary.Add("PROCESS_NAME", "NULL");
                            break;
                        case "PROCESS_DESCRIPTION":
                            columnsDictionary.Add("PROCESS_DESCRIPTION", "WFPROCESS.DESCRIPTION");
                            columnsAliasDictionary.Add("PROCESS_DESCRIPTION", "NULL");
                            break;
                        case "ID_PARTICIPANT":
                            columnsDictionary.Add("ID_PARTICIPANT", "WFPARTICIPANT.ID_PARTICIPANT");
                            columnsAliasDictionary.Add("ID_PARTICIPANT", "NULL");
                            break;
                        case "PARTICIPANT_NAME":
                            columnsDictionary.Add("PARTICIPANT_NAME", "WFPARTICIPANT.NAME");
                            columnsAliasDictionary.Add("PARTICIPANT_NAME", "NULL");
                            break;
                        case "PARTICIPANT_DESCRIPTION":
                            columnsDictionary.Add("PARTICIPANT_DESCRIPTION", "WFPARTICIPANT.DESCRIPTION");
                            columnsAliasDictionary.Add("PARTICIPANT_DESCRIPTION", "NULL");
                            break;
                        case "GLOBAL_SCOPE":
                            columnsDictionary.Add("GLOBAL_SCOPE", "WFPARTICIPANT.GLOBAL_SCOPE");
                            columnsAliasDictionary.Add("GLOBAL_SCOPE", "NULL");
                            break;
                        case "ID_PROCESS":
                            // The first branch takes WFPROCESS.ID_PROCESS and the second a NULL
                            // named ID_PROCESS.
                            columnsDictionary.Add("WFPROCESS.ID_PROCESS", null);
                            columnsAliasDictionary.Add("ID_PROCESS", "NULL");
                            break;
                        case "PROCESS_VERSION":
                            columnsDictionary.Add("PROCESS_VERSION", "WFPROCESS.VERSION");
                            columnsAliasDictionary.Add("PROCESS_VERSION", "NULL");
                            break;
                        case "EMAIL":
                            columnsDictionary.Add("USERS.EMAIL", null);
                            columnsAliasDictionary.Add("USERS.EMAIL", null);
                            break;
                        case "DELEGATED_USER_EMAIL":
                            columnsDictionary.Add("DELEGATED_USER_EMAIL", "USER_DELEGATE.EMAIL");
                            columnsAliasDictionary.Add("DELEGATED_USER_EMAIL", "USER_DELEGATE.EMAIL");
                            break;
                        default:
                            // Any other name is passed unchanged into both lists.
                            columnsDictionary.Add(column, null);
                            columnsAliasDictionary.Add(column, null);
                            break;
                    }
                }

                columnsList = this.myDataAccess.BuildSelectStatement(columnsDictionary);
                columnListAlias = this.myDataAccess.BuildSelectStatement(columnsAliasDictionary);
            }

            var query = "SELECT * FROM ( SELECT " + columnsList + " FROM WFDELEGATE, USERS, USERS USER_DELEGATE, WFPROCESS, WFPARTICIPANT WHERE WFDELEGATE.ID_USER = USERS.ID_USER   AND WFDELEGATE.ID_USER_DELEGATE = USER_DELEGATE.ID_USER   AND WFDELEGATE.ID_PROCESS = WFPROCESS.ID_PROCESS   AND WFDELEGATE.ID_PARTICIPANT = WFPARTICIPANT.ID_PARTICIPANT UNION SELECT " + columnListAlias + " FROM WFDELEGATE, USERS, USERS USER_DELEGATE WHERE WFDELEGATE.ID_USER = USERS.ID_USER   AND WFDELEGATE.ID_USER_DELEGATE = USER_DELEGATE.ID_USER   AND WFDELEGATE.ID_PROCESS IS NULL   AND WFDELEGATE.ID_PARTICIPANT IS NULL) T1";

            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME"))
            {
                firstname = "FIRSTNAME";
                lastname = "LASTNAME";
                firstnameAlias = "FIRSTNAME";
                lastnameAlias = "LASTNAME";
                firstnameExpression = "UPPER(FIRSTNAME)";
                lastnameExpression = "UPPER(LASTNAME)";
            }
            else if (filterCriterias.Contains("DELEGATED_USER_LASTNAME") && filterCriterias.Contains("DELEGATED_USER_FIRSTNAME"))
            {
                firstname = "DELEGATED_USER_FIRSTNAME";
                lastname = "DELEGATED_USER_LASTNAME";
                firstnameAlias = "DUFNAME";
                lastnameAlias = "DULNAME";
                firstnameExpression = "UPPER(DUFNAME)";
                lastnameExpression = "UPPER(DULNAME)";
            }

            if (filterCriterias.Contains(firstname) && filterCriterias.Contains(lastname))
            {
                var newFilters = new FilterCriteriaCollection();
                newFilters.Add(new FilterCriteria(firstnameAlias, filterCriterias[firstname].Value, firstnameExpression, ComparisonOperators.Like));
                newFilters.Add(new FilterCriteria(lastnameAlias, filterCriterias[lastname].Value, lastnameExpression, ComparisonOperators.Like));

                filterCriterias.Remove(firstname);
                filterCriterias.Remove(lastname);

                if (filterCriterias.Count > 0)
                {
                    query += this.myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");
                    query += " AND (";
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[firstnameAlias]);
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[lastnameAlias], "OR");
                    query += ")";
                }
                else
                {
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[firstnameAlias], "WHERE (");
                    query += this.myDataAccess.BuildFilterCriteria(parameters, newFilters[lastnameAlias], "OR");
                    query += ")";
                }

                filterCriterias.Add(new FilterCriteria(firstname, newFilters[firstnameAlias].Value, firstnameExpression, ComparisonOperators.Like));
                filterCriterias.Add(new FilterCriteria(lastname, newFilters[lastnameAlias].Value, lastnameExpression, ComparisonOperators.Like));
            }
            else
            {
                query += this.myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");
            }

            if (isActive != null)
            {
                if ((bool)isActive)
                {
                    query += (query.EndsWith("T1") ? " WHERE" : " AND") + " ((DATE_BEGIN IS NULL AND DATE_END IS NULL) OR (DATE_BEGIN <= @FILTER_DATE_UTC_NOW AND @FILTER_DATE_UTC_NOW <= DATE_END))";
                    parameters.Add("@FILTER_DATE_UTC_NOW", DateTime.UtcNow);
                }
                else
                {
                    query += (query.EndsWith("T1") ? " WHERE" : " AND") + " ((DATE_BEGIN IS NOT NULL OR DATE_END IS NOT NULL) AND (DATE_BEGIN > @FILTER_DATE_UTC_NOW OR @FILTER_DATE_UTC_NOW > DATE_END))";
                    parameters.Add("@FILTER_DATE_UTC_NOW", DateTime.UtcNow);
                }
            }

            // A null sort list leaves the order to the database.
            if (sortColumns != null)
                query += this.myDataAccess.BuildOrderByStatement(sortColumns);

            // Either argument at -1 returns every row; any other pair goes to the paged
            // ExecuteQuery.
            if (pageNumber == -1 || pageSize == -1)
                return this.myDataAccess.ExecuteQuery(query, parameters, "T1");

            return this.myDataAccess.ExecuteQuery(query, parameters, "T1", pageNumber, pageSize);
        }

        public DataSet GetDelegation(int delegationId)
        {
            // A null column list selects all WFDELEGATE columns.
            return GetDelegation(delegationId, null);
        }

        /// <summary>
        /// Reads one delegation with its delegator and delegatee users, as the given columns or all
        /// WFDELEGATE columns. The column names go into a Hashtable, so a name given twice makes
        /// Add throw, and the select list follows the Hashtable's enumeration order, not the order
        /// of selectedColumns.
        /// </summary>
        public DataSet GetDelegation(int delegationId, string[] selectedColumns)
        {
            string columnsList;
            var parameters = new Hashtable();
            var columnsDictionary = new Hashtable();

            if (selectedColumns == null)
            {
                columnsList = "WFDELEGATE.*";
            }
            else
            {
                foreach (string column in selectedColumns)
                {
                    switch (column)
                    {
                        case "*":
                            columnsDictionary.Add("WFDELEGATE.*", null);
                            break;
                        case "ID_USER":
                            columnsDictionary.Add("WFDELEGATE.ID_USER", null);
                            break;
                        case "LASTNAME":
                            columnsDictionary.Add("USERS.LASTNAME", null);
                            break;
                        case "FIRSTNAME":
                            columnsDictionary.Add("USERS.FIRSTNAME", null);
                            break;
                        case "USERNAME":
                            columnsDictionary.Add("USERS.USERNAME", null);
                            break;
                        case "ID_USER_DELEGATE":
                            columnsDictionary.Add("WFDELEGATE.ID_USER_DELEGATE", null);
                            break;
                        case "DELEGATED_USER_LASTNAME":
                            columnsDictionary.Add("DELEGATED_USER_LASTNAME", "USER_DELEGATE.LASTNAME");
                            break;
                        case "DELEGATED_USER_FIRSTNAME":
                            columnsDictionary.Add("DELEGATED_USER_FIRSTNAME", "USER_DELEGATE.FIRSTNAME");
                            break;
                        case "DELEGATED_USER_USERNAME":
                            columnsDictionary.Add("DELEGATED_USER_USERNAME", "USER_DELEGATE.USERNAME");
                            break;
                        case "NB_UTILIZATION":
                            // Counts the users whose first and last names equal the delegator's
                            // without regard to case; ISNULL turns a null name into a space so two
                            // null names match, and the delegator always counts itself.
                            columnsDictionary.Add("NB_UTILIZATION", "(SELECT COUNT(ID_USER) FROM USERS U1 WHERE UPPER(ISNULL(U1.FIRSTNAME, ' ')) = UPPER(ISNULL(USERS.FIRSTNAME,' ')) AND UPPER(ISNULL(U1.LASTNAME,' ')) = UPPER(ISNULL(USERS.LASTNAME,' ')))");
                            break;
                        case "DELEGATED_NB_UTILIZATION":
                            columnsDictionary.Add("DELEGATED_NB_UTILIZATION", "(SELECT COUNT(ID_USER) FROM USERS U1 WHERE UPPER(ISNULL(U1.FIRSTNAME,' ')) = UPPER(ISNULL(USER_DELEGATE.FIRSTNAME,' ')) AND UPPER(ISNULL(U1.LASTNAME, ' ')) = UPPER(ISNULL(USER_DELEGATE.LASTNAME, ' ')))");
                            break;
                        default:
                            columnsDictionary.Add(column, null);
                            break;
                    }
                }

                columnsList = this.myDataAccess.BuildSelectStatement(columnsDictionary);
            }

            // Inner joins to USERS for both the delegator and the delegatee, so a delegation whose
            // user rows are missing returns no row.
            var query = "SELECT " + columnsList + " FROM WFDELEGATE, USERS, USERS USER_DELEGATE WHERE WFDELEGATE.ID_USER = USERS.ID_USER AND WFDELEGATE.ID_USER_DELEGATE = USER_DELEGATE.ID_USER AND ID_DELEGATE=@ID_DELEGATE";
            parameters.Add("@ID_DELEGATE", delegationId);

            return this.myDataAccess.ExecuteQuery(query, parameters, "WFDELEGATE");
        }

        public DataSet GetProcessesName()
        {
            // GROUP BY gives each process name once among the ACTIVE and ARCHIVE processes, in
            // alphabetical order.
            var query = "SELECT NAME FROM WFPROCESS WHERE ID_PROCESS_STATUS IN ('ACTIVE','ARCHIVE') GROUP BY NAME ORDER BY NAME";
            return this.myDataAccess.ExecuteQuery(query, "WFPROCESS");
        }

        public DataSet GetProcesses()
        {
            // Lists each ACTIVE or ARCHIVE version separately, ordered by name and then version.
            var query = "SELECT ID_PROCESS, NAME, VERSION FROM WFPROCESS WHERE ID_PROCESS_STATUS IN ('ACTIVE','ARCHIVE') ORDER BY NAME, VERSION";
            return this.myDataAccess.ExecuteQuery(query, "WFPROCESS");
        }

        public DataSet GetParticipants()
        {
            // -1 means no process filter.
            return this.GetParticipants(-1);
        }

        public DataSet GetParticipants(int processId)
        {
            // Stays null when no process filter is added, and the query is run with no parameters.
            Hashtable procHashtable = null;
            var query = @"SELECT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPARTICIPANT.ID_PARTICIPANT, NAME FROM WFPARTICIPANT, WFPROCESS_PARTICIPANT WHERE WFPARTICIPANT.ID_PARTICIPANT = WFPROCESS_PARTICIPANT.ID_PARTICIPANT";

            if (processId != -1)
            {
                query += " AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS";
                procHashtable = new Hashtable(1) { { "@ID_PROCESS", processId } };
            }

            query += " ORDER BY NAME";

            return this.myDataAccess.ExecuteQuery(query, procHashtable, "WFPARTICIPANT");
        }

        /// <summary>
        /// Returns the process and participant names for a linked pair, or no row when
        /// WFPROCESS_PARTICIPANT does not link them.
        /// </summary>
        private DataSet GetParticipant(int processId, int participantId)
        {
            var query = "SELECT WFPROCESS.NAME as PROCESS_NAME, WFPARTICIPANT.NAME as PARTICIPANT_NAME FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT WHERE WFPROCESS.ID_PROCESS = WFPROCESS_PARTICIPANT.ID_PROCESS AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT = WFPARTICIPANT.ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT = @ID_PARTICIPANT AND WFPROCESS_PARTICIPANT.ID_PROCESS = @ID_PROCESS";
            var souplier = new Hashtable(2) { { "@ID_PROCESS", processId }, { "@ID_PARTICIPANT", participantId } };

            return this.myDataAccess.ExecuteQuery(query, souplier, "WFPARTICIPANT");
        }

        public int GetNewDelegationIdentifier()
        {
            // The next id is the current maximum plus one; an empty table gives a NULL maximum,
            // read as 0, so the first id is 1.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT MAX(ID_DELEGATE) FROM WFDELEGATE"), 0) + 1;
        }

        /// <summary>
        /// Same criteria and clause building as CountUsers, returning ID_USER, FIRSTNAME, LASTNAME
        /// and USERNAME ordered by last and then first name.
        /// </summary>
        public DataSet GetUsers(FilterCriteriaCollection filterCriterias)
        {
            var parameters = new Hashtable();
            var query = "SELECT ID_USER, FIRSTNAME, LASTNAME, USERNAME FROM USERS";
            bool and = true;

            if (filterCriterias.Contains("ARCHIVE"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ARCHIVE"], "WHERE");
                and = false;
            }

            if (filterCriterias.Contains("ACTIVE"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ACTIVE"], and ? "WHERE" : "AND");
                and = false;
            }

            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME") && (filterCriterias["FIRSTNAME"].Value != null || filterCriterias["LASTNAME"].Value != null))
            {
                query += and ? " WHERE (" : " AND  (";
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"]);
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], filterCriterias["FIRSTNAME"].Value != null ? "OR" : "");
                query += ")";
            }
            else if (filterCriterias.Contains("FIRSTNAME"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"], and ? "WHERE" : "AND");
            }
            else if (filterCriterias.Contains("LASTNAME"))
            {
                query += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], and ? "WHERE" : "AND");
            }

            query += " ORDER BY LASTNAME, FIRSTNAME";

            return this.myDataAccess.ExecuteQuery(query, parameters, "USERS");
        }

        /// <summary>
        /// Builds a three-part union of a participant's users: those mapped to it directly, those
        /// in a mapped group and those in a mapped directory. The filter text is built once and
        /// appended to each part, so its parameters are shared by all three. Every clause starts
        /// with AND because each part already has its own WHERE.
        /// </summary>
        private string GetParticipantAssociatedUsersQuery(FilterCriteriaCollection filterCriterias, int participantId, out Hashtable parameters)
        {
            var where = string.Empty;
            parameters = new Hashtable();

            if (filterCriterias.Contains("ARCHIVE"))
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ARCHIVE"], "AND");

            if (filterCriterias.Contains("ACTIVE"))
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["ACTIVE"], "AND");

            if (filterCriterias.Contains("FIRSTNAME") && filterCriterias.Contains("LASTNAME") && (filterCriterias["FIRSTNAME"].Value != null || filterCriterias["LASTNAME"].Value != null))
            {
                where += " AND  (";
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"]);
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], filterCriterias["FIRSTNAME"].Value != null ? "OR" : "");
                where += ")";
            }
            else if (filterCriterias.Contains("FIRSTNAME"))
            {
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["FIRSTNAME"], "AND");
            }
            else if (filterCriterias.Contains("LASTNAME"))
            {
                where += this.myDataAccess.BuildFilterCriteria(parameters, filterCriterias["LASTNAME"], "AND");
            }

            var query = " SELECT WFPARTICIPANT_MAPTO.ID_USER,FIRSTNAME,LASTNAME,USERNAME FROM WFPARTICIPANT_MAPTO,USERS WHERE MAPTO='USERS' AND ID_PARTICIPANT=@ID_PARTICIPANT AND WFPARTICIPANT_MAPTO.ID_USER=USERS.ID_USER"
                          + where + " UNION SELECT USERS_GROUPS.ID_USER,USERS.FIRSTNAME,USERS.LASTNAME,USERS.USERNAME FROM WFPARTICIPANT_MAPTO,USERS_GROUPS,USERS WHERE WFPARTICIPANT_MAPTO.ID_GROUP=USERS_GROUPS.ID_GROUP AND USERS_GROUPS.ID_USER=USERS.ID_USER AND MAPTO='GROUPS' AND ID_PARTICIPANT=@ID_PARTICIPANT"
                          + where + " GROUP BY USERS_GROUPS.ID_USER,USERS.FIRSTNAME,USERS.LASTNAME,USERS.USERNAME UNION SELECT USERS.ID_USER,USERS.FIRSTNAME,USERS.LASTNAME,USERS.USERNAME FROM WFPARTICIPANT_MAPTO,USERS WHERE WFPARTICIPANT_MAPTO.ID_DIRECTORY=USERS.ID_DIRECTORY AND MAPTO='DIRECTORY' AND ID_PARTICIPANT=@ID_PARTICIPANT"
                          + where + " GROUP BY USERS.ID_USER,USERS.FIRSTNAME,USERS.LASTNAME,USERS.USERNAME";

            // Added after the filters; the same parameter serves all three parts.
            parameters.Add("@ID_PARTICIPANT", participantId);

            return query;
        }

        public DataSet GetParticipantAssociatedUsers(FilterCriteriaCollection filterCriterias, int participantId)
        {
            var query = "SELECT * FROM (";
            Hashtable parameters;

            // Wrapping the union as U1 lets ORDER BY sort the whole union by the plain column
            // names.
            query += this.GetParticipantAssociatedUsersQuery(filterCriterias, participantId, out parameters);
            query += " ) U1 ";
            query += " ORDER BY LASTNAME, FIRSTNAME";

            return this.myDataAccess.ExecuteQuery(query, parameters, "U1");
        }

        public bool IsDelegationDeletionAllowed(int delegationId)
        {
            // Returns true for every id, so SynchronizeDelegationDelete deletes every same-name
            // delegation it finds.
            return true;
        }

        /// <summary>
        /// Looks for another delegation (any id but delegationId) with the same delegator and
        /// delegatee, the same process and participant and the same dates. A null process or
        /// participant checks for the all-process pair of NULLs, and a null date checks for both
        /// dates NULL; for example process 5 with participant null is checked as a delegation of
        /// all processes.
        /// </summary>
        public bool IsDelegationExists(int delegationId, int? processId, int? participantId, int delegatorUserId, int delegateeUserId, DateTime? beginDate, DateTime? endDate)
        {
            var query = "SELECT COUNT(ID_DELEGATE) FROM WFDELEGATE WHERE ID_DELEGATE <> @ID_DELEGATE "
                      + "  AND ID_USER = @ID_USER "
                      + "  AND ID_USER_DELEGATE = @ID_USER_DELEGATE";
            var parameters = new Hashtable() { { "@ID_DELEGATE", delegationId }, { "@ID_USER", delegatorUserId }, { "@ID_USER_DELEGATE", delegateeUserId } };

            if (processId == null || participantId == null)
            {
                query += " AND ID_PROCESS IS NULL AND ID_PARTICIPANT IS NULL";
            }
            else
            {
                query += " AND ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT";
                parameters.Add("@ID_PROCESS", processId);
                parameters.Add("@ID_PARTICIPANT", participantId);
            }

            if (beginDate == null || endDate == null)
            {
                query += " AND DATE_BEGIN IS NULL AND DATE_END IS NULL";
            }
            else
            {
                query += " AND DATE_BEGIN=@DATE_BEGIN AND DATE_END=@DATE_END";
                parameters.Add("@DATE_BEGIN", beginDate);
                parameters.Add("@DATE_END", endDate);
            }

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters, 0), 0) > 0;
        }

        public bool IsDelegationExists(int delegationId)
        {
            // True only for exactly one row with that id.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(ID_DELEGATE) FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE", 
                                                                                 new Hashtable { {"@ID_DELEGATE", delegationId } }, 0), 0) == 1;
        }

        /// <summary>
        /// True when at least one mapping of the participant reaches the user: directly, through
        /// any of the user's groups or through the user's directory.
        /// </summary>
        private bool IsUserParticipantMember(int userId, int participantId)
        {
            var query = "SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT "
                      + "  AND ((MAPTO='USERS' AND ID_USER=@ID_USER) "
                      + "     OR (MAPTO='GROUPS' AND ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)) "
                      + "     OR (MAPTO='DIRECTORY' AND ID_DIRECTORY IN (SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER)))";

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, new Hashtable() { { "@ID_USER", userId }, { "@ID_PARTICIPANT", participantId } }, 0), 0) > 0;
        }

        /// <summary>
        /// The WFDELEGATE columns that CreateOrUpdateDelegation writes.
        /// </summary>
        private const string DelegationColumns = "ID_DELEGATE, ID_PROCESS, ID_PARTICIPANT, ID_USER, ID_USER_DELEGATE, DATE_BEGIN, DATE_END";

        /// <summary>
        /// An empty WFDELEGATE table with the columns CreateOrUpdateDelegation writes.
        /// </summary>
        public DataSet GetEmptyDelegation()
        {
            // The condition 1=0 matches no row, so only the column structure comes back.
            return this.myDataAccess.ExecuteQuery("SELECT " + DelegationColumns + " FROM WFDELEGATE WHERE 1=0", "WFDELEGATE");
        }

        /// <summary>
        /// The delegation row as CreateOrUpdateDelegation writes it back; no row for an unknown id.
        /// </summary>
        public DataSet GetDelegateInformation(int delegationId)
        {
            return this.myDataAccess.ExecuteQuery("SELECT " + DelegationColumns + " FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE", new Hashtable { { "@ID_DELEGATE", delegationId } }, "WFDELEGATE");
        }

        /// <summary>
        /// True when the user already delegates this process and participant in another
        /// delegation than delegationId (-1 for a new one). Process and participant 0 stand for
        /// all processes and participants, stored as NULL.
        /// </summary>
        public bool DelegationExists(int delegationId, int userId, int processId, int participantId)
        {
            // Unlike IsDelegationExists, the delegatee and the dates are not compared. Only both
            // ids at 0 map to NULL: process 4 with participant 0 is compared as ID_PARTICIPANT=0.
            var query = "SELECT COUNT(ID_DELEGATE) FROM WFDELEGATE WHERE ID_DELEGATE<>@ID_DELEGATE AND ID_USER=@ID_USER";
            var parameters = new Hashtable { { "@ID_DELEGATE", delegationId }, { "@ID_USER", userId } };

            if (processId == 0 && participantId == 0)
            {
                query += " AND ID_PROCESS IS NULL AND ID_PARTICIPANT IS NULL";
            }
            else
            {
                query += " AND ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT";
                parameters.Add("@ID_PROCESS", processId);
                parameters.Add("@ID_PARTICIPANT", participantId);
            }

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters, 0), 0) > 0;
        }

        public bool IsDelegationOwner(int delegationId, int userId)
        {
            // True when the delegation exists and belongs to the user; an unknown id gives false.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(ID_DELEGATE) FROM WFDELEGATE WHERE ID_DELEGATE=@ID_DELEGATE AND ID_USER=@ID_USER",
                                                                                 new Hashtable { { "@ID_DELEGATE", delegationId }, { "@ID_USER", userId } }, 0), 0) > 0;
        }

        public bool IsProcessExists(int processId)
        {
            // A null status list leaves the status out, so a process of any status counts.
            return this.CountProcesses(processId, null) > 0;
        }

        public bool IsProcessActive(int processId)
        {
            // The status list is written literally inside IN, so it carries its own quotes.
            return this.CountProcesses(processId, "'ACTIVE'") > 0;
        }

        public bool IsProcessActiveOrArchive(int processId)
        {
            return this.CountProcesses(processId, "'ACTIVE','ARCHIVE'") > 0;
        }

        private int CountProcesses(int processId, string statusList)
        {
            // For example processId 8 with "'ACTIVE','ARCHIVE'" gives "... WHERE
            // ID_PROCESS=@ID_PROCESS AND ID_PROCESS_STATUS IN ('ACTIVE','ARCHIVE')".
            var query = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS" + (statusList == null ? string.Empty : " AND ID_PROCESS_STATUS IN (" + statusList + ")");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, new Hashtable { { "@ID_PROCESS", processId } }, 0), 0);
        }

        public bool IsParticipantExists(int participantId)
        {
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(ID_PARTICIPANT) FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT",
                                                                                 new Hashtable { { "@ID_PARTICIPANT", participantId } }, 0), 0) > 0;
        }

        public bool IsProcessParticipantExists(int processId, int participantId)
        {
            // True only when WFPROCESS_PARTICIPANT links the two ids.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(ID_PARTICIPANT) FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT=@ID_PARTICIPANT",
                                                                                 new Hashtable { { "@ID_PROCESS", processId }, { "@ID_PARTICIPANT", participantId } }, 0), 0) > 0;
        }

        /// <summary>
        /// The user's row from USERS (table USERS); null columns select every column.
        /// </summary>
        public DataSet GetUser(int userId, string[] selectedColumns)
        {
            return this.myDataAccess.ExecuteQuery("SELECT " + this.myDataAccess.BuildSelectStatement(selectedColumns) + " FROM USERS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }, "USERS");
        }

        public DataSet GetCategories(KeyedList sortColumns)
        {
            // The sort list is turned into the ORDER BY text and appended to the query.
            return this.myDataAccess.ExecuteQuery("SELECT ID_CATEGORY, NAME, DESCRIPTION FROM WFCATEGORY" + this.myDataAccess.BuildOrderByStatement(sortColumns), "WFCATEGORY");
        }

        /// <summary>
        /// The participants of active processes that the user is a member of (directly, through a
        /// group or through the directory), which the user may therefore delegate. A null filter
        /// does not restrict.
        /// </summary>
        private string GetDelegableProcessParticipantsQuery(int userId, int? categoryId, int? processId, int? participantId, Hashtable parameters)
        {
            // Returns the FROM and WHERE part only, so each caller puts its own SELECT list in
            // front. It adds its parameters to the caller's Hashtable, which must then be passed
            // with the query. Only ACTIVE processes are considered, unlike the ACTIVE and ARCHIVE
            // lists elsewhere.
            var query = " FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT"
                      + " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT"
                      + "   AND WFPROCESS.ID_PROCESS_STATUS='ACTIVE'"
                      + "   AND EXISTS (SELECT ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT"
                      + "     AND ((MAPTO='USERS' AND ID_USER=@ID_USER) "
                      + "       OR (MAPTO='GROUPS' AND ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)) "
                      + "       OR (MAPTO='DIRECTORY' AND ID_DIRECTORY IN (SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER))))";
            parameters.Add("@ID_USER", userId);

            if (categoryId != null)
            {
                query += " AND WFPROCESS.ID_PROCESS IN (SELECT ID_PROCESS FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY)";
                parameters.Add("@ID_CATEGORY", categoryId);
            }

            if (processId != null)
            {
                query += " AND WFPROCESS.ID_PROCESS=@ID_PROCESS";
                parameters.Add("@ID_PROCESS", processId);
            }

            if (participantId != null)
            {
                query += " AND WFPARTICIPANT.ID_PARTICIPANT=@ID_PARTICIPANT";
                parameters.Add("@ID_PARTICIPANT", participantId);
            }

            return query;
        }

        public int CountDelegableProcessParticipants(int userId, int? categoryId, int? processId, int? participantId)
        {
            var parameters = new Hashtable();
            // Counts one row for each process and participant pair that the user may delegate.
            var query = "SELECT COUNT(WFPARTICIPANT.ID_PARTICIPANT)" + this.GetDelegableProcessParticipantsQuery(userId, categoryId, processId, participantId, parameters);

            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters, 0), 0);
        }

        /// <summary>
        /// Rows: ID_PROCESS, PROCESS_NAME, PROCESS_DESCRIPTION, ID_PARTICIPANT, PARTICIPANT_NAME,
        /// PARTICIPANT_DESCRIPTION. Page 0 and size 0 return every row.
        /// </summary>
        public DataSet GetDelegableProcessParticipants(int userId, int? categoryId, int? processId, int? participantId, KeyedList sortColumns, int pageNumber = 0, int pageSize = 0)
        {
            var parameters = new Hashtable();
            var query = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.DESCRIPTION AS PROCESS_DESCRIPTION, WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME AS PARTICIPANT_NAME, WFPARTICIPANT.DESCRIPTION AS PARTICIPANT_DESCRIPTION"
                      + this.GetDelegableProcessParticipantsQuery(userId, categoryId, processId, participantId, parameters)
                      + this.myDataAccess.BuildOrderByStatement(sortColumns);

            // Sorted with the given columns and paged with the given page number and size.
            return this.myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT", pageNumber, pageSize);
        }
    
        #region Portal and web service forms

        /// <summary>
        /// The active processes among the given ids (table WFPROCESS: ID_PROCESS, NAME,
        /// DESCRIPTION, VERSION), sorted.
        /// </summary>
        public DataSet GetProcesses(ICollection processIds, KeyedList sortColumns)
        {
            var parameters = new Hashtable();
            var names = new List<string>();
            // Each id gets its own parameter: ids 3 and 9 give "IN (@ID_PROCESS_0,@ID_PROCESS_1)".
            // Each id goes through Convert.ToInt32, so an item that does not convert throws.
            foreach (object processId in processIds)
            {
                names.Add("@ID_PROCESS_" + names.Count);
                parameters.Add(names[names.Count - 1], Convert.ToInt32(processId));
            }
            // An empty collection writes IN (NULL), which matches no row, so no process is
            // returned.
            return this.myDataAccess.ExecuteQuery("SELECT ID_PROCESS, NAME, DESCRIPTION, VERSION FROM WFPROCESS WHERE ID_PROCESS_STATUS='ACTIVE' AND ID_PROCESS IN (" +
                (names.Count == 0 ? "NULL" : string.Join(",", names.ToArray())) + ")" + this.myDataAccess.BuildOrderByStatement(sortColumns), parameters, "WFPROCESS");
        }

        /// <summary>
        /// The user's delegations, with the process, participant and delegatee, in the category
        /// or of the process when given; active ones only when asked (undated, or now within
        /// their dates).
        /// </summary>
        private static string GetUserDelegationsQuery(int userId, int? categoryId, int? processId, bool activeOnly, Hashtable parameters)
        {
            // The delegatee join is inner; the process and participant joins are left, so
            // delegations of all processes, with NULL ids, are kept with NULL names.
            var query = " FROM WFDELEGATE D INNER JOIN USERS DU ON DU.ID_USER=D.ID_USER_DELEGATE LEFT JOIN WFPROCESS P ON P.ID_PROCESS=D.ID_PROCESS" +
                        " LEFT JOIN WFPARTICIPANT PA ON PA.ID_PARTICIPANT=D.ID_PARTICIPANT WHERE D.ID_USER=@ID_USER";
            parameters.Add("@ID_USER", userId);
            // The category and process tests compare D.ID_PROCESS, which is NULL for a delegation
            // of all processes, so either filter drops those delegations.
            if (categoryId != null)
            {
                query += " AND D.ID_PROCESS IN (SELECT ID_PROCESS FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY)";
                parameters.Add("@ID_CATEGORY", categoryId);
            }
            if (processId != null)
            {
                query += " AND D.ID_PROCESS=@ID_PROCESS";
                parameters.Add("@ID_PROCESS", processId);
            }
            if (activeOnly)
            {
                // Now is taken in UTC when the query is built; undated delegations always pass.
                query += " AND ((D.DATE_BEGIN IS NULL AND D.DATE_END IS NULL) OR (D.DATE_BEGIN<=@NOW AND @NOW<=D.DATE_END))";
                parameters.Add("@NOW", DateTime.UtcNow);
            }
            return query;
        }

        public int CountDelegations(int userId, int? categoryId, int? processId, bool activeOnly)
        {
            var parameters = new Hashtable();
            // Counts with the same joins and filters as the paged list below.
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT COUNT(D.ID_DELEGATE)" + GetUserDelegationsQuery(userId, categoryId, processId, activeOnly, parameters), parameters), 0);
        }

        /// <summary>
        /// One page of the user's delegations (table WFDELEGATE), sorted on PROCESS_ and
        /// PARTICIPANT_ NAME or DESCRIPTION.
        /// </summary>
        public DataSet GetDelegations(int userId, int? categoryId, int? processId, bool activeOnly, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            var parameters = new Hashtable();
            // Only the four name and description aliases can be sorted on; any other sort column
            // is dropped.
            var orderBy = this.myDataAccess.BuildOrderByStatement(SortOn(sortColumns, "PROCESS_NAME", "PROCESS_DESCRIPTION", "PARTICIPANT_NAME", "PARTICIPANT_DESCRIPTION"));
            return this.myDataAccess.ExecuteQuery("SELECT D.ID_DELEGATE, D.ID_USER, D.ID_USER_DELEGATE, D.ID_PROCESS, D.ID_PARTICIPANT, D.DATE_BEGIN, D.DATE_END," +
                " P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PROCESS_DESCRIPTION, PA.NAME AS PARTICIPANT_NAME, PA.DESCRIPTION AS PARTICIPANT_DESCRIPTION," +
                " DU.FIRSTNAME AS DELEGATEE_FIRSTNAME, DU.LASTNAME AS DELEGATEE_LASTNAME" + GetUserDelegationsQuery(userId, categoryId, processId, activeOnly, parameters) +
                (orderBy.Length == 0 ? " ORDER BY" : orderBy + ",") + " D.ID_DELEGATE", parameters, "WFDELEGATE", pageNumber, pageSize);
        }

        /// <summary>
        /// The sort columns whose name is one of the given ones.
        /// </summary>
        private static KeyedList SortOn(KeyedList sortColumns, params string[] columns)
        {
            // For example {PROCESS_NAME: "desc", ID_USER: "ASC"} with the four names above gives
            // {PROCESS_NAME: "DESC"}: ID_USER is dropped, and any direction other than DESC, in
            // any case, becomes ASC. A null list gives an empty one.
            var result = new KeyedList();
            if (sortColumns != null)
                foreach (DictionaryEntry column in sortColumns)
                    if (Array.IndexOf(columns, Convert.ToString(column.Key)) != -1)
                        result.Add(column.Key, string.Equals(Convert.ToString(column.Value), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC");
            return result;
        }

        /// <summary>
        /// The number of users GetUsers lists.
        /// </summary>
        public int CountUsers(string nameFilter, string sqlRestrict, int userId)
        {
            // Fetches every matching row, with no paging, and counts them in memory.
            return this.GetUsers(nameFilter, sqlRestrict, userId).Tables["USERS"].Rows.Count;
        }

        /// <summary>
        /// The participants the user may delegate in the processes listed in processIds (ids
        /// joined by commas), one row per process and participant (table DELEGATION: ID_PROCESS,
        /// PNAME, PDESCRIPTION, PVERSION, ID_PARTICIPANT, WNAME, WDESCRIPTION). A process of -1
        /// does not restrict; the category restricts only when qualifyCategory. With activeState
        /// "Y", only the participants the user delegates now (undated, or now within the dates).
        /// Page 0 and size 0 return every row.
        /// </summary>
        public DataSet GetDelegations(int userId, int processId, int categoryId, KeyedList sortColumns, bool qualifyCategory, string activeState, string processIds, int pageNumber, int pageSize)
        {
            var parameters = new Hashtable();
            var query = "SELECT WFPROCESS.ID_PROCESS, WFPROCESS.NAME AS PNAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION, WFPROCESS.VERSION AS PVERSION, WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME AS WNAME, WFPARTICIPANT.DESCRIPTION AS WDESCRIPTION"
                      + this.GetDelegableProcessParticipantsQuery(userId, qualifyCategory ? (int?)categoryId : null, processId != -1 ? (int?)processId : null, null, parameters)
                      + " AND WFPROCESS.ID_PROCESS IN (";
            // processIds must hold at least one integer; for example "4, 7" gives @ID_PROCESS_0 =
            // 4 and @ID_PROCESS_1 = 7, since each part is trimmed before conversion, while a part
            // that does not convert makes Convert.ToInt32 throw.
            string[] ids = processIds.Split(',');

            for (int i = 0; i < ids.Length; i++)
            {
                query += (i > 0 ? "," : string.Empty) + "@ID_PROCESS_" + i;
                parameters.Add("@ID_PROCESS_" + i, Convert.ToInt32(ids[i].Trim()));
            }

            query += ")";

            // Only the exact, case-sensitive "Y" restricts the rows; any other value leaves them
            // unrestricted.
            if (activeState == "Y")
            {
                // The EXISTS ties each pair to a delegation of the user on that very process and
                // participant, so delegations of all processes, with NULL ids, do not count here.
                query += " AND EXISTS (SELECT ID_DELEGATE FROM WFDELEGATE WHERE WFDELEGATE.ID_USER=@ID_USER AND WFDELEGATE.ID_PROCESS=WFPROCESS.ID_PROCESS AND WFDELEGATE.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT"
                       + " AND ((DATE_BEGIN IS NULL AND DATE_END IS NULL) OR (DATE_BEGIN <= @FILTER_DATE_UTC_NOW AND @FILTER_DATE_UTC_NOW <= DATE_END)))";
                parameters.Add("@FILTER_DATE_UTC_NOW", DateTime.UtcNow);
            }

            return this.myDataAccess.ExecuteQuery(query + this.myDataAccess.BuildOrderByStatement(sortColumns), parameters, "DELEGATION", pageNumber, pageSize);
        }

        /// <summary>
        /// The user's delegation of a process participant (process and participant 0 for the
        /// delegation of all processes), with the user and the delegate (table DELEGATION:
        /// DELEGATION_ID, USER_ID, USER_USERNAME, USER_FIRSTNAME, USER_LASTNAME, USER_EMAIL,
        /// DELEGATE_ID, DELEGATE_USERNAME, DELEGATE_FIRSTNAME, DELEGATE_LASTNAME, DELEGATE_EMAIL,
        /// DATE_BEGIN, DATE_END); no row when the user has none.
        /// </summary>
        public DataSet GetDelegationDetails(int userId, int processId, int participantId)
        {
            var parameters = new Hashtable { { "@ID_USER", userId } };
            var query = "SELECT D.ID_DELEGATE AS DELEGATION_ID, U.ID_USER AS USER_ID, U.USERNAME AS USER_USERNAME, U.FIRSTNAME AS USER_FIRSTNAME, U.LASTNAME AS USER_LASTNAME, U.EMAIL AS USER_EMAIL,"
                      + " DU.ID_USER AS DELEGATE_ID, DU.USERNAME AS DELEGATE_USERNAME, DU.FIRSTNAME AS DELEGATE_FIRSTNAME, DU.LASTNAME AS DELEGATE_LASTNAME, DU.EMAIL AS DELEGATE_EMAIL, D.DATE_BEGIN, D.DATE_END"
                      + " FROM WFDELEGATE D, USERS U, USERS DU WHERE D.ID_USER=U.ID_USER AND D.ID_USER_DELEGATE=DU.ID_USER AND D.ID_USER=@ID_USER";

            // Only both ids at 0 select the delegation of all processes; any other pair is
            // compared as given.
            if (processId == 0 && participantId == 0)
            {
                query += " AND D.ID_PROCESS IS NULL AND D.ID_PARTICIPANT IS NULL";
            }
            else
            {
                query += " AND D.ID_PROCESS=@ID_PROCESS AND D.ID_PARTICIPANT=@ID_PARTICIPANT";
                parameters.Add("@ID_PROCESS", processId);
                parameters.Add("@ID_PARTICIPANT", participantId);
            }

            // When the user holds several matching delegations, all are returned in id order.
            return this.myDataAccess.ExecuteQuery(query + " ORDER BY D.ID_DELEGATE", parameters, "DELEGATION");
        }

        public DataSet GetUsers(string nameFilter, string sqlRestrict, int userId)
        {
            // All rows, with the USERS column names.
            return this.GetUsers(nameFilter, sqlRestrict, userId, false, 0, 0);
        }

        /// <summary>
        /// The active users other than the user, to whom the user may delegate (table USERS),
        /// whose first name, last name or username contains nameFilter, further restricted by the
        /// SQL condition sqlRestrict when given. The web services name the columns USER_ID,
        /// USER_USERNAME, USER_FIRSTNAME, USER_LASTNAME, USER_EMAIL, USER_COMPANY, USER_DEPARTMENT;
        /// otherwise they keep their USERS names. Page 0 and size 0 return every row.
        /// </summary>
        public DataSet GetUsers(string nameFilter, string sqlRestrict, int userId, bool webServiceColumns, int pageNumber, int pageSize)
        {
            var parameters = new Hashtable { { "@ID_USER", userId } };
            var query = webServiceColumns
                ? "SELECT ID_USER AS USER_ID, USERNAME AS USER_USERNAME, FIRSTNAME AS USER_FIRSTNAME, LASTNAME AS USER_LASTNAME, EMAIL AS USER_EMAIL, COMPANY AS USER_COMPANY, DEPARTMENT AS USER_DEPARTMENT"
                : "SELECT ID_USER, USERNAME, FIRSTNAME, LASTNAME, EMAIL, COMPANY, DEPARTMENT";
            // Always excludes inactive and archived users and the user asking.
            query += " FROM USERS WHERE ACTIVE='Y' AND ARCHIVE='N' AND ID_USER<>@ID_USER";

            if (!string.IsNullOrEmpty(nameFilter))
            {
                query += " AND (UPPER(FIRSTNAME) LIKE @NAME OR UPPER(LASTNAME) LIKE @NAME OR UPPER(USERNAME) LIKE @NAME)";
                // For example "ann" becomes "%ANN%", matched against the upper-cased first name,
                // last name and username; an empty or null filter adds no name test.
                parameters.Add("@NAME", "%" + nameFilter.ToUpper() + "%");
            }

            if (!string.IsNullOrEmpty(sqlRestrict))
                query += " AND (" + sqlRestrict + ")";

            // Sorted by last and then first name, and paged with the given page number and size.
            return this.myDataAccess.ExecuteQuery(query + " ORDER BY LASTNAME, FIRSTNAME", parameters, "USERS", pageNumber, pageSize);
        }

        #endregion
    }
}
