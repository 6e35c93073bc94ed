/*
 * Keeps per-process counters and moves workflow action instances between assigned and unassigned
 * states in the database. Counter values come from TryIncrementProcessRelativeCounters, which
 * retries IncrementProcessRelativeCounters on concurrency conflicts. The increment runs on its own
 * DataAccess and transaction, and seeds new counters from existing process instances the first
 * time a name is seen. Assignment goes through the public AssignAction or CancelActionAssignment,
 * which check permissions, open a transaction and lock the request, then call the private
 * AssignAction or CancelActionAssignmentCore to rewrite the WFACTIVITY_INST row and send
 * notifications. BindActionReadOnlyDataset repoints read-only action data to the process default
 * dataset and deletes the datasets it replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;
using System.Linq;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// This class manages workflows.
    /// </summary>
    public partial class WorkflowsManager
    {
        /// <summary>
        /// Lock the counter from being updated by other concurrent process
        /// and increment them.
        /// </summary>
        /// <param name="counterName"></param>
        /// <param name="processRelativeCounter"></param>
        /// <param name="perMonthRelativeCounter"></param>
        /// <param name="perYearRelativeCounter"></param>
        private void IncrementProcessRelativeCounters(string counterName, out int processRelativeCounter, out int perMonthRelativeCounter, out int perYearRelativeCounter)
        {
            const string METHOD_NAME = "IncrementProcessRelativeCounters";
            // The out parameters are logged as null because their values are only known when the
            // method returns.
            var mt = GetTrace(METHOD_NAME, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("counterName", counterName),
                new KeyValuePair<string, object>("processRelativeCounter", null),
                new KeyValuePair<string, object>("perMonthRelativeCounter", null),
                new KeyValuePair<string, object>("perYearRelativeCounter", null) });
            mt.TraceEnter();
            // These zeros are what the caller gets for any counter whose row is not found in the
            // existing-counter branch, for example when a ".YEAR." row is missing.
            processRelativeCounter = 0;
            perMonthRelativeCounter = 0;
            perYearRelativeCounter = 0;

            if (counterName == null) { ArgumentNullException ex = new ArgumentNullException("counterName"); mt.TraceThrow(ex); throw ex; }

            // Maps the table name "WFCOUNTER" to the adapter that ExecuteUpdates uses at the end
            // to write every changed and added counter row.
            KeyedList cbl = new KeyedList();
            // Month and year are read once, so every row in this call is compared against the same
            // period. Convert.ToString gives no padding, so month 4 is compared with the text "4",
            // not "04".
            int month_ = DateTime.UtcNow.Month, year_ = DateTime.UtcNow.Year;
            // A separate DataAccess is built on the same provider and connection string, so the
            // BeginTransaction, commit and rollback below act on this instance rather than on
            // myDataAccess.
            var da = new DataAccess(myDataAccess.ProviderName, myDataAccess.ConnectionString);
            bool isOwner = da.BeginTransaction();
            mt.TraceBeginTransaction(isOwner);

            try
            {
                // Whether the exact counter name exists decides the path: increment the stored
                // rows, or seed all three counters from process instance counts.
                string commandText = "SELECT * FROM WFCOUNTER WHERE ID_COUNTER=@counterName";
                Hashtable parameters = new Hashtable { { "@counterName", counterName } };
                Hashtable oldparameters = new Hashtable();
                var counter = da.ExecuteQuery(commandText, parameters, "WFCOUNTER");

                if (counter.Tables["WFCOUNTER"].Rows.Count > 0)
                {
                    // Fetches the base counter and its month and year companions in one dataset,
                    // so all three are updated by a single ExecuteUpdates call.
                    commandText = "SELECT * FROM WFCOUNTER ";
                    commandText += " WHERE ID_COUNTER=@ID_COUNTER_1 OR ID_COUNTER LIKE @ID_COUNTER_2 OR ID_COUNTER LIKE @ID_COUNTER_3";
                    oldparameters.Add("@ID_COUNTER_1", counterName);
                    // "[" is escaped first. Otherwise the brackets added for "_" and "%" would be
                    // escaped again. For example, "A_B" becomes "A[_]B.MONTH.%", so in the LIKE
                    // match the underscore matches only itself, not any character.
                    oldparameters.Add("@ID_COUNTER_2", counterName.Replace("[", "[[]").Replace("_", "[_]").Replace("%", "[%]") + ".MONTH.%");
                    oldparameters.Add("@ID_COUNTER_3", counterName.Replace("[", "[[]").Replace("_", "[_]").Replace("%", "[%]") + ".YEAR.%");

                    counter = da.ExecuteQuery(commandText, oldparameters, "WFCOUNTER");
                    // Each row goes to exactly one branch: the exact name, otherwise any id
                    // containing ".MONTH.", otherwise it is treated as a year counter.
                    foreach (DataRow row in counter.Tables["WFCOUNTER"].Rows)
                    {
                        var idCounter = DataAccess.GetStringFieldValue(row, "ID_COUNTER");
                        var counterValue = DataAccess.GetInt32FieldValue(row, "COUNTER_VALUE", 0);

                        if (idCounter == counterName)
                        {
                            // The new value is read back from the row so the out value matches
                            // what will be written.
                            row["COUNTER_VALUE"] = counterValue + 1;
                            processRelativeCounter = DataAccess.GetInt32FieldValue(row, "COUNTER_VALUE", 0);
                        }
                        else if (idCounter.Contains(".MONTH."))
                        {
                            // The text after the last dot is the stored month. For
                            // "Orders.MONTH.3" during month 3, the value goes from n to n+1.
                            // During month 4, the row is renamed "Orders.MONTH.4" and restarts at
                            // 1.
                            if (idCounter.Substring(idCounter.LastIndexOf('.') + 1).Equals(Convert.ToString(month_)))
                                row["COUNTER_VALUE"] = counterValue + 1;
                            else
                            {
                                // The same row is renamed rather than a new row added, so each
                                // base counter keeps a single month row that rolls over.
                                row["ID_COUNTER"] = idCounter.Substring(0, idCounter.LastIndexOf('.') + 1) + month_.ToString();
                                row["COUNTER_VALUE"] = 1;
                            }
                            perMonthRelativeCounter = DataAccess.GetInt32FieldValue(row, "COUNTER_VALUE", 0);
                        }
                        else
                        {
                            // Same rule as the month row: a matching stored year increments, and a
                            // different one renames the row to year_ and restarts it at 1.
                            if (idCounter.Substring(idCounter.LastIndexOf('.') + 1).Equals(Convert.ToString(year_)))
                                row["COUNTER_VALUE"] = counterValue + 1;
                            else
                            {
                                row["ID_COUNTER"] = idCounter.Substring(0, idCounter.LastIndexOf('.') + 1) + year_.ToString();
                                row["COUNTER_VALUE"] = 1;
                            }
                            perYearRelativeCounter = DataAccess.GetInt32FieldValue(row, "COUNTER_VALUE", 0);
                        }
                    }
                }
                else
                {
                    // Seeding starts from the number of existing instances of the process whose
                    // NAME equals the counter name. COUNT(*) returns one row, so the fallback of 1
                    // applies only if the result table is empty. For example, 12 instances seed
                    // the counter at 12.
                    commandText = "SELECT COUNT(*) AS RES FROM WFPROCESS_INST,WFPROCESS  WHERE WFPROCESS.NAME = @counterName AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ";

                    var processInstances = da.ExecuteQuery(commandText, parameters, "WFPROCESS_INST");
                    int counterValue = processInstances.Tables["WFPROCESS_INST"].Rows.Count > 0 ? DataAccess.GetInt32FieldValue(processInstances.Tables["WFPROCESS_INST"].Rows[0], "RES", 0) : 1;

                    // New rows are added to the table from the first query, which has the
                    // WFCOUNTER schema but no rows, so ExecuteUpdates inserts them.
                    DataRow newRow = counter.Tables["WFCOUNTER"].NewRow();
                    newRow["ID_COUNTER"] = counterName;
                    newRow["COUNTER_VALUE"] = counterValue;
                    counter.Tables["WFCOUNTER"].Rows.Add(newRow);
                    processRelativeCounter = DataAccess.GetInt32FieldValue(newRow, "COUNTER_VALUE", 0);

                    // The monthly seed counts instances opened between the first day of this month
                    // and the first day of next month. Both bounds use inclusive comparisons.
                    commandText = "SELECT COUNT(*) AS RES FROM WFPROCESS_INST,WFPROCESS  WHERE WFPROCESS.NAME = @counterName ";
                    commandText += "AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " ;
                    commandText += " AND WFPROCESS_INST.DATE_OPEN >= @START_DATE ";
                    commandText += " AND WFPROCESS_INST.DATE_OPEN <= @END_DATE";

                    // parameters still holds @counterName from the first query, so only the two
                    // dates are added. In month 4, the range runs from day 1 of month 4 to day 1
                    // of month 5.
                    parameters.Add("@START_DATE", DateTime.Parse(Convert.ToString(DateTime.UtcNow.Year) + "/" + Convert.ToString(DateTime.UtcNow.Month) + "/1"));
                    parameters.Add("@END_DATE", DateTime.Parse(Convert.ToString(DateTime.UtcNow.Year) + "/" + Convert.ToString(DateTime.UtcNow.Month) + "/1").AddMonths(1));

                    processInstances = da.ExecuteQuery(commandText, parameters, "WFPROCESS_INST");
                    counterValue = processInstances.Tables["WFPROCESS_INST"].Rows.Count > 0 ? DataAccess.GetInt32FieldValue(processInstances.Tables["WFPROCESS_INST"].Rows[0], "RES", 0) : 1;

                    newRow = counter.Tables["WFCOUNTER"].NewRow();
                    newRow["ID_COUNTER"] = counterName + ".MONTH." + month_.ToString();
                    newRow["COUNTER_VALUE"] = counterValue;
                    counter.Tables["WFCOUNTER"].Rows.Add(newRow);
                    perMonthRelativeCounter = DataAccess.GetInt32FieldValue(newRow, "COUNTER_VALUE", 0);

                    commandText = "SELECT COUNT(*) AS RES FROM WFPROCESS_INST,WFPROCESS  WHERE WFPROCESS.NAME = @counterName ";
                    commandText += "AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " ;
                    commandText += " AND WFPROCESS_INST.DATE_OPEN >= @START_DATE ";
                    commandText += " AND WFPROCESS_INST.DATE_OPEN <= @END_DATE";

                    // The table is rebuilt rather than extended, because Hashtable.Add throws when
                    // @START_DATE and @END_DATE are already present.
                    parameters = new Hashtable { { "@counterName", counterName } };
                    // The yearly range runs from January 1 of the current year to January 1 of the
                    // next.
                    parameters.Add("@START_DATE", DateTime.Parse(Convert.ToString(DateTime.UtcNow.Year) + "/" + "1/1"));
                    parameters.Add("@END_DATE", DateTime.Parse(Convert.ToString(DateTime.UtcNow.Year) + "/" + "1/1").AddYears(1));
                    processInstances = da.ExecuteQuery(commandText, parameters, "WFPROCESS_INST");
                    counterValue = processInstances.Tables["WFPROCESS_INST"].Rows.Count > 0 ? DataAccess.GetInt32FieldValue(processInstances.Tables["WFPROCESS_INST"].Rows[0], "RES", 0) : 1;

                    newRow = counter.Tables["WFCOUNTER"].NewRow();
                    newRow["ID_COUNTER"] = counterName + ".YEAR." + year_.ToString();
                    newRow["COUNTER_VALUE"] = counterValue;
                    counter.Tables["WFCOUNTER"].Rows.Add(newRow);
                    perYearRelativeCounter = DataAccess.GetInt32FieldValue(newRow, "COUNTER_VALUE", 0);
                }

                // The adapter is built from a SELECT keyed on ID_COUNTER and registered under the
                // table name that ExecuteUpdates looks up in cbl.
                commandText = "SELECT WFCOUNTER.* FROM WFCOUNTER WHERE WFCOUNTER.ID_COUNTER=@ID_COUNTER";
                cbl.Add("WFCOUNTER", da.CreateAdapter(commandText, true));
                // A DBConcurrencyException raised here is the only case
                // TryIncrementProcessRelativeCounters retries. The catch below rolls this attempt
                // back first.
                da.ExecuteUpdates(cbl, counter);

                // Commits only when this call's BeginTransaction reported ownership.
                if (isOwner) { mt.TraceCommitTransaction(); da.CommitTransaction(); }
            }
            catch (System.Exception x)
            {
                mt.TraceCatch(x);
                // Rolls back only an owned transaction, then rethrows with "throw" so the original
                // stack trace is kept for the caller.
                if (isOwner) { mt.TraceRollbackTransaction(); da.RollbackTransaction(); }
                mt.TraceThrow(x);
                throw;
            }
            mt.TraceReturn(String.Format("processRelativeCounter: {0}, perMonthRelativeCounter: {1}, perYearRelativeCounter: {2}", processRelativeCounter, perMonthRelativeCounter, perYearRelativeCounter));
        }

        /// <summary>
        /// Calls IncrementProcessRelativeCounters until it succeeds. It retries only on
        /// DBConcurrencyException and returns false after the thirtieth conflict, or at once for
        /// any other exception, which is traced and not rethrown.
        /// </summary>
        private bool TryIncrementProcessRelativeCounters(string counterName, out int processRelativeCounter, out int perMonthRelativeCounter, out int perYearRelativeCounter)
        {
            const string METHOD_NAME = "TryIncrementProcessRelativeCounters";
            var mt = GetTrace(METHOD_NAME, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("counterName", counterName),
                new KeyValuePair<string, object>("processRelativeCounter", null),
                new KeyValuePair<string, object>("perMonthRelativeCounter", null),
                new KeyValuePair<string, object>("perYearRelativeCounter", null) });
            mt.TraceEnter();
            const int RETRY_MAX = 30;
            int i = 0;
            processRelativeCounter = 0;
            perMonthRelativeCounter = 0;
            perYearRelativeCounter = 0;
            // i becomes 1 through 30 inside the loop, so there are exactly 30 attempts, and i
            // equals RETRY_MAX on the last one.
            while (i++ < RETRY_MAX)
            {
                try
                {
                    // Out arguments are written through as the callee runs, so after a false
                    // return they can hold values from the failed attempt rather than zero.
                    IncrementProcessRelativeCounters(counterName, out processRelativeCounter, out perMonthRelativeCounter, out perYearRelativeCounter);
                }
                catch (DBConcurrencyException x)
                {
                    mt.TraceCatch(x);
                    // A conflict on an earlier attempt starts a new attempt, with a fresh
                    // DataAccess and transaction.
                    if (i == RETRY_MAX) { mt.TraceReturnValue(false); return false; }
                    else continue;
                }
                catch (System.Exception x) { mt.TraceCatch(x); mt.TraceReturnValue(false); return false; }
                // The loop is left on the first successful attempt.
                break;
            }
            mt.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// Assigns an action to a given user. The action is assigned 'as is', which means that the assignment type
        /// of the action involved will be ignored.
        /// </summary>
        /// <param name="processInstanceId">The current process instance id.</param>
        /// <param name="activityInstanceId">The current action instance id.</param>
        /// <param name="assignByUserIdentity">The user identity used for the assignment. Will be saved in the database as the user that actually assigned the action.</param>
        /// <param name="assigneeUserIdentity">The user identity to whom the action will be assigned. Must exist in the database, even if the user ID is positive.</param>
        /// <param name="isSuperUserMode">Indicates whether or not the assignment is to be executed in super user mode (no validation is done on the user's identity or privileges.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="InvalidOperationException"/>
        public void AssignAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity assignByUserIdentity,
            WorkflowUserIdentity assigneeUserIdentity, bool isSuperUserMode)
        {
            const string METHOD_NAME = "AssignAction";
            var mt = GetTrace(
                METHOD_NAME,
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("assignByUserIdentity", assignByUserIdentity),
                    new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode)
                }
            );
            mt.TraceEnter();

            // All three checks run before any transaction is opened, so a rejected call touches no
            // data.
            if (assigneeUserIdentity == null)
            {
                var ex = new ArgumentNullException("assigneeUserIdentity");
                mt.TraceThrow(ex);
                throw ex;
            }

            // The assignee must be identified, whatever its user id.
            if (!assigneeUserIdentity.IsIdentified)
            {
                var ex = new ArgumentException("Assignee username '" + assigneeUserIdentity.Username  + "' does not exist.");
                mt.TraceThrow(ex);
                throw ex;
            }

            // The assigner's identity decides whether the assignee may take this action. The super
            // user flag is passed through to that check.
            if (!assignByUserIdentity.CanAssignUserToAction(
                processInstanceId, activityInstanceId, assigneeUserIdentity, isSuperUserMode))
            {
                var ex = new InvalidOperationException("Assignee username '" + assigneeUserIdentity.Username + "' cannot be assigned to the request action.");
                mt.TraceThrow(ex);
                throw ex;
            }

            // BeginTransaction reports whether this call owns the transaction. When a caller
            // already holds one, only the owner commits or rolls back.
            bool isTransactionOwner = myDataAccess.BeginTransaction();
            mt.TraceBeginTransaction(isTransactionOwner);
            try
            {
                // The request lock is taken here and again inside the private overload, under the
                // same transaction.
                AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionOwner);
                // Without the bool argument, this call resolves to the private four-argument
                // overload, which writes the row and sends notifications.
                AssignAction(processInstanceId, activityInstanceId, assignByUserIdentity, assigneeUserIdentity);

                if (isTransactionOwner) { mt.TraceCommitTransaction(); myDataAccess.CommitTransaction(); }
            }
            catch (Exception x)
            {
                mt.TraceCatch(x);
                // Any failure, including one from the inner overload, rolls back here if this call
                // owns the transaction, and is rethrown.
                if (isTransactionOwner) { mt.TraceRollbackTransaction(); myDataAccess.RollbackTransaction(); }
                mt.TraceThrow(x);
                throw;
            }
            mt.TraceReturn(null);
        }

        /// <summary>
        /// Assigns an action to a given user.
        /// </summary>
        /// <param name="processInstanceId">The current process instance id.</param>
        /// <param name="activityInstanceId">The current action instance id.</param>
        /// <param name="connectedUser">The user identity used for the assignment. Will be saved in the database as the user that actually assigned the action.</param>
        /// <param name="assigneeIdentity">The user identity to whom the action will be assigned. Must exist in the database, even if the user ID is positive.</param>
        private void AssignAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser, WorkflowUserIdentity assigneeIdentity)
        {
            const string METHOD_NAME = "AssignAction";
            var mt = GetTrace(
                METHOD_NAME,
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("assigneeIdentity", assigneeIdentity)
                });
            mt.TraceEnter();

            // Both identities are checked again because this overload can be reached without the
            // public checks.
            if (connectedUser == null)
            {
                var ex = new ArgumentNullException("connectedUser");
                mt.TraceThrow(ex);
                throw ex;
            }

            if (assigneeIdentity == null)
            {
                var ex = new ArgumentNullException("assigneeIdentity");
                mt.TraceThrow(ex);
                throw ex;
            }

            // The assignment type is read before the lock. It stays null when no WFACTIVITY row
            // joins the instance, and it only decides whether notifications are sent at the end.
            string assignType = null;
            string commandText = "SELECT WFACTIVITY.ID_ASSIGN_TYPE FROM WFACTIVITY,WFACTIVITY_INST "
                    + "WHERE WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS  "
                    + "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY  "
                    + "  AND WFACTIVITY_INST.ID_PROCESS_INST=@ID_PROCESS_INST  "
                    + "  AND WFACTIVITY_INST.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
            var parameters = new Hashtable
            {
                { "@ID_PROCESS_INST", processInstanceId },
                { "@ID_ACTIVITY_INST", activityInstanceId }
            };
            var dataSet = myDataAccess.ExecuteQuery(commandText, parameters, "WFACTIVITY");
            if (dataSet.Tables["WFACTIVITY"].Rows.Count > 0) { assignType = DataAccess.GetStringFieldValue(dataSet.Tables["WFACTIVITY"].Rows[0], "ID_ASSIGN_TYPE"); }

            // Nested inside the public AssignAction, this BeginTransaction is not the owner, so
            // commit and rollback are left to the outer call.
            bool isTransactionOwner = myDataAccess.BeginTransaction();
            mt.TraceBeginTransaction(isTransactionOwner);
            try
            {
                AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionOwner);
                // The SELECT lists only the columns written below, and the adapter is built from
                // the same text.
                commandText = "SELECT ID_PROCESS_INST, ID_ACTIVITY_INST, DATE_UPDATE, DATE_ASSIGN, ID_USER_ASSIGNEE, ID_USER_ASSIGNEE_REAL, ID_USER_ASSIGNED_BY FROM WFACTIVITY_INST "
                    + "WHERE ID_PROCESS_INST=@ID_PROCESS_INST "
                    + "  AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                dataSet = myDataAccess.ExecuteQuery(commandText, parameters, "WFACTIVITY_INST");

                // Rows[0] needs the instance row to exist. If it is missing, the exception is
                // caught, the transaction rolled back and the error rethrown.
                var row = dataSet.Tables["WFACTIVITY_INST"].Rows[0];
                row["DATE_UPDATE"] = DateTime.UtcNow;
                row["DATE_ASSIGN"] = DateTime.UtcNow;
                row["ID_USER_ASSIGNEE"] = assigneeIdentity.UserId;
                // ID_USER_ASSIGNEE_REAL is set to database null on every assignment, while the
                // assigner's id is stored in ID_USER_ASSIGNED_BY.
                row["ID_USER_ASSIGNEE_REAL"] = DBNull.Value;
                row["ID_USER_ASSIGNED_BY"] = connectedUser.UserId;

                var cbl = myDataAccess.CreateAdapter(commandText, true);
                // Writes the changed WFACTIVITY_INST row through the adapter built from the same
                // SELECT.
                myDataAccess.ExecuteUpdates(cbl, dataSet, "WFACTIVITY_INST");

                if (isTransactionOwner) { mt.TraceCommitTransaction(); myDataAccess.CommitTransaction(); }
            }
            catch (Exception x)
            {
                mt.TraceCatch(x);
                if (isTransactionOwner) { mt.TraceRollbackTransaction(); myDataAccess.RollbackTransaction(); }
                mt.TraceThrow(x);
                throw;
            }
            finally { dataSet?.Dispose(); }

            // Notifications are sent only after the write has succeeded. They are skipped when the
            // type is unknown or "PULL", so a PULL action is assigned without notice.
            if (assignType == null || assignType.Equals("PULL")) { mt.TraceReturn(null); return; }

            // Notifications are built with the assigning user as context. The assignment notice
            // goes first, then any additional notifications of type Assign.
            var notificationsManager = new NotificationsManager(this.Settings, connectedUser, myDataAccess);
            notificationsManager.SendActionAssignmentNotification(processInstanceId, activityInstanceId, false);
            notificationsManager.SendActionAdditionalNotifications(processInstanceId, activityInstanceId, NotificationsManager.NotificationType.Assign, null);

            mt.TraceReturn(null);
        }

        /// <summary>
        /// Cancels a request action assignment.
        /// </summary>
        /// <param name="processInstanceId">The current process instance id.</param>
        /// <param name="activityInstanceId">The current action instance id.</param>
        /// <param name="cancelBy">The identity that cancels an assignment.</param>
        /// <param name="isSuperUserMode">Indicates whether or not the cancellation is to be executed in super user mode (no validation is done on the user's identity or privileges.</param>
        /// <exception cref="InvalidOperationException"/>
        public void CancelActionAssignment(int processInstanceId, int activityInstanceId,
            WorkflowUserIdentity cancelBy, bool isSuperUserMode)
        {
            const string METHOD_NAME = "CancelActionAssignment";
            var mt = GetTrace(
                METHOD_NAME,
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("cancelBy", cancelBy),
                    new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode)
                });
            mt.TraceEnter();

            // The permission check runs before the transaction, so a refused cancellation changes
            // nothing.
            if (!cancelBy.CanCancelActionAssignment(processInstanceId, activityInstanceId, isSuperUserMode))
            {
                var ex = new InvalidOperationException("Security: the request action assignment cannot be cancelled.");
                mt.TraceThrow(ex);
                throw ex;
            }

            bool isTransactionOwner = myDataAccess.BeginTransaction();
            mt.TraceBeginTransaction(isTransactionOwner);
            try
            {
                // Lock and core share this transaction. The core method takes the lock again and
                // commits only if it owns the transaction.
                AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionOwner);
                // silent is left at false, so the core method sends the cancellation
                // notifications.
                CancelActionAssignmentCore(processInstanceId, activityInstanceId, cancelBy);

                if (isTransactionOwner) { mt.TraceCommitTransaction(); myDataAccess.CommitTransaction(); }
            }
            catch (Exception x)
            {
                mt.TraceCatch(x);
                if (isTransactionOwner) { mt.TraceRollbackTransaction(); myDataAccess.RollbackTransaction(); }
                mt.TraceThrow(x);
                throw;
            }
            mt.TraceReturn(null);
        }

        /// <summary>
        /// Cancels a request action assignment.
        /// </summary>
        /// <param name="processInstanceId">The current process instance id.</param>
        /// <param name="activityInstanceId">The current action instance id.</param>
        /// <param name="connectedUser">The identity of the connected user, that cancels an assignment.</param>
        public void CancelActionAssignmentCore(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser, bool silent = false)
        {
            const string METHOD_NAME = "CancelActionAssignmentCore";
            var mt = GetTrace(
                METHOD_NAME,
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("connectedUser", connectedUser),
                    new KeyValuePair<string, object>("silent", silent)
                });
            mt.TraceEnter();

            // No permission check is made here. Callers of this public method must check first, as
            // CancelActionAssignment does.
            bool isTransactionOwner = myDataAccess.BeginTransaction();
            mt.TraceBeginTransaction(isTransactionOwner);
            // Both values are assigned inside the try block. The compiler accepts their use after
            // it because every catch path rethrows.
            int assignedBy, assignedTo;
            DataSet dataSet = null;
            try
            {
                AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionOwner);
                var commandText = "SELECT ID_PROCESS_INST, ID_ACTIVITY_INST, DATE_UPDATE, DATE_STATE_UPDATE, DATE_ASSIGN, ID_USER_ASSIGNEE, ID_USER_ASSIGNED_BY, ID_SUBSTATE, DATE_START FROM WFACTIVITY_INST "
                    + "WHERE ID_PROCESS_INST=@ID_PROCESS_INST "
                    + "  AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                var parameters = new Hashtable
                {
                    { "@ID_PROCESS_INST", processInstanceId },
                    { "@ID_ACTIVITY_INST", activityInstanceId }
                };
                dataSet = myDataAccess.ExecuteQuery(commandText, parameters, "WFACTIVITY_INST");

                // Rows[0] needs the instance row to exist. Otherwise the exception is rolled back
                // and rethrown.
                var row = dataSet.Tables["WFACTIVITY_INST"].Rows[0];

                // A database null reads as -1, and the "> 0" checks below then skip notifying that
                // user.
                assignedBy = DataAccess.GetInt32FieldValue(row, "ID_USER_ASSIGNED_BY", -1);
                assignedTo = DataAccess.GetInt32FieldValue(row, "ID_USER_ASSIGNEE", -1);

                row["DATE_UPDATE"] = DateTime.UtcNow;
                row["DATE_STATE_UPDATE"] = DateTime.UtcNow;
                row["DATE_ASSIGN"] = DBNull.Value;
                row["ID_USER_ASSIGNEE"] = DBNull.Value;
                row["ID_USER_ASSIGNED_BY"] = DBNull.Value;
                // The substate is reset and DATE_START cleared, so the action returns to a
                // not-started state with no assignee.
                row["ID_SUBSTATE"] = "not_running.not_started";
                row["DATE_START"] = DBNull.Value;

                var cbl = myDataAccess.CreateAdapter(commandText, true);
                myDataAccess.ExecuteUpdates(cbl, dataSet, "WFACTIVITY_INST");

                if (isTransactionOwner) { mt.TraceCommitTransaction(); myDataAccess.CommitTransaction(); }
            }
            catch (Exception x)
            {
                mt.TraceCatch(x);
                if (isTransactionOwner) { mt.TraceRollbackTransaction(); myDataAccess.RollbackTransaction(); }
                mt.TraceThrow(x);
                throw;
            }
            finally { dataSet?.Dispose(); }

            // silent suppresses every notification but not the database changes above.
            if (!silent)
            {
                var notificationsManager = new NotificationsManager(this.Settings, connectedUser, myDataAccess);
                // In the engine service, the former assignee is always notified and the assigner
                // is notified when known, both with delay types. Otherwise only the assigner is
                // notified, and only when someone else cancelled. For example, if user 7 assigned
                // and user 7 cancels, no notice is sent; if user 9 cancels, user 7 is notified.
                if (this.Settings.IsEngineService)
                {
                    notificationsManager.SendActionAssignmentCancellationNotification(processInstanceId, activityInstanceId,
                      assignedTo, NotificationsManager.ActionAssignmentCancelledNotificationType.CancelledForDelayAssignee);
                    if (assignedBy > 0)
                        notificationsManager.SendActionAssignmentCancellationNotification(processInstanceId, activityInstanceId,
                          assignedBy, NotificationsManager.ActionAssignmentCancelledNotificationType.CancelledForDelayAssignedBy);
                }
                else if (assignedBy > 0 && connectedUser != null && assignedBy != connectedUser.UserId)
                {
                    notificationsManager.SendActionAssignmentCancellationNotification(processInstanceId, activityInstanceId, assignedBy,
                      NotificationsManager.ActionAssignmentCancelledNotificationType.Cancelled);
                }

                // Additional CancelAssign notifications go out in both branches.
                notificationsManager.SendActionAdditionalNotifications(processInstanceId, activityInstanceId, NotificationsManager.NotificationType.CancelAssign, null);
            }

            mt.TraceReturn(null);
        }

        /// <summary>
        /// Binds the action dataset in readonly with the default dataset.
        /// </summary>
        /// <param name="processInstanceId">The current process instance id.</param>
        /// <param name="activityInstanceId">The current action instance id.</param>
        private void BindActionReadOnlyDataset(int processInstanceId, int activityInstanceId)
        {
            const string METHOD_NAME = "BindActionReadOnlyDataset";
            var mt = GetTrace(METHOD_NAME, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("activityInstanceId", activityInstanceId) });
            mt.TraceEnter();

            // For this activity instance, selects each data link whose process definition marks it
            // READ_ONLY and whose current dataset has RUNTIME set, along with the process default
            // dataset for that data.
            string commandText = "SELECT AIR.ID_DATASET,AIR.ID_RELDATA,PR.ID_DATASET_DEFAULT FROM WFACTIVITY_INST AI,WFACTIVITY_INST_RELDATA AIR,WFPROCESS_RELDATA PR,WFDATASET D WHERE AI.ID_PROCESS_INST=AIR.ID_PROCESS_INST AND AI.ID_ACTIVITY_INST=AIR.ID_ACTIVITY_INST AND PR.ID_PROCESS=AI.ID_PROCESS AND PR.ID_RELDATA=AIR.ID_RELDATA AND AIR.ID_DATASET=D.ID_DATASET AND AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND PR.READ_ONLY='Y' AND D.RUNTIME='Y'";
            var parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } };
            // Runs inside whatever transaction myDataAccess already holds and begins none itself.
            var dataset = myDataAccess.ExecuteQuery(commandText, parameters, "WFACTIVITY_INST_RELDATA");

            // Keyed by dataset id. Hashtable.Add throws ArgumentException if the same dataset id
            // appears on two rows.
            var toDelete = new Hashtable();

            foreach (DataRow row in dataset.Tables[0].Rows)
            {
                int idReldata = DataAccess.GetInt32FieldValue(row, "ID_RELDATA"), idDataset = DataAccess.GetInt32FieldValue(row, "ID_DATASET"),
                    idDefaultDataset = DataAccess.GetInt32FieldValue(row, "ID_DATASET_DEFAULT");

                // The dataset being replaced is recorded for deletion once the link no longer
                // points to it.
                toDelete.Add(idDataset, idDataset);

                mt.TraceInformation(String.Format("Relink readonly action data {0} with dataset id {1} to {2}", idReldata, idDataset, idDefaultDataset));

                commandText = "UPDATE WFACTIVITY_INST_RELDATA SET ID_DATASET=@ID_DATASET WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND ID_RELDATA=@ID_RELDATA";
                // The same Hashtable is cleared and refilled, because the select above has already
                // run and its parameters are no longer needed.
                parameters.Clear();
                parameters.Add("@ID_PROCESS_INST", processInstanceId);
                parameters.Add("@ID_ACTIVITY_INST", activityInstanceId);
                parameters.Add("@ID_RELDATA", idReldata);
                parameters.Add("@ID_DATASET", idDefaultDataset);
                // Points the link at the process default dataset instead of the action's runtime
                // copy.
                myDataAccess.ExecuteNonQuery(commandText, parameters);
            }

            // Deletion runs only after every selected link has been repointed, so none of them
            // still refers to a dataset being removed.
            foreach (int key in toDelete.Keys)
            {
                mt.TraceInformation(String.Format("Delete unused workflow data {0}", key));
                WorkflowDataManager.DeleteWorkflowData(key);
            }

            // Releases the query dataset once both loops are done with its rows.
            dataset.Dispose();

            mt.TraceReturn(null);
        }
    }
}
