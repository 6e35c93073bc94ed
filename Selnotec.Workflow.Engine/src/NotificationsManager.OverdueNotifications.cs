/*
 * Sends batches of overdue and prior-overdue notifications for workflow actions, and records when
 * they were sent. Each public Send method loads a DataSet of action rows, sends one notification
 * per row, and catches per-row failures into the returned list, so one bad row does not stop the
 * batch. A failure while loading the rows is traced and rethrown instead. The two private writers,
 * UpdateOverdueNotificationDate and UpdateActionDateField, follow the same sequence on the shared
 * data access object. They begin a transaction, stamp the request's DATE_LOCK through
 * AcquireRequestLock, and write. They then commit, or roll back and rethrow, only when they
 * started the transaction themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Provides the methods related to the management of notifications.
    /// </summary>
    public partial class NotificationsManager
    {
        // Types
        internal enum NotificationType
        {
            // An assignment cancelled by hand (ActionAssignmentCancelledNotificationType.Cancelled, cast);
            // declared before Assign so that the value still prints as Assign.
            Confirmed = 0,
            /// <summary>
            /// Assign and Confirmed both have value 0, so any comparison against Assign also
            /// matches Confirmed, and code cannot tell the two apart.
            /// </summary>
            Assign = 0,
            Closed = 1,
            Overdue = 2,
            PriorOverdue = 3,
            CancelAssign = 4,
            Cancel = 5,
            Error = 6,
            ErrorAssign = 7
        }

        internal enum RequestNotificationType
        {
            Cancelled = 0,
            Completed = 1
        }

        internal enum ActionAssignmentCancelledNotificationType
        {
            Cancelled = 0,
            CancelledForDelayAssignedBy = 1,
            CancelledForDelayAssignee = 2
        }

        /// <summary>
        /// A TraceSource is matched to the diagnostics configuration by this name, so renaming it
        /// detaches any existing trace listeners for the class.
        /// </summary>
        private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.NotificationsManager");

        /// <summary>
        /// Inserts a new row into WFACTIVITY_INST_NOTIFY_OVERDUE that records the time notification
        /// number notifyNumber was sent for one action.
        /// </summary>
        private void UpdateOverdueNotificationDate(int processInstanceId, int activityInstanceId, int processId, int activityId, int notifyNumber)
        {
            var trace = this.GetTrace("UpdateOverdueNotificationDate", new List<KeyValuePair<string, object>> {
                 new KeyValuePair<string, object>("processInstanceId",  processInstanceId),
                 new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                 new KeyValuePair<string, object>("processId",          processId),
                 new KeyValuePair<string, object>("activityId",         activityId),
                 new KeyValuePair<string, object>("notifyNumber",       notifyNumber)
                });
            trace.TraceEnter();

            var parameters = new Hashtable {
                {"@ID_PROCESS_INST", processInstanceId},
                {"@ID_ACTIVITY_INST", activityInstanceId},
                {"@ID_PROCESS", processId},
                {"@ID_ACTIVITY", activityId},
                {"@NUM_NOTIFY", notifyNumber} };
            // The keyed SELECT mainly provides a DataSet whose table has the right columns for
            // NewRow. The same text is passed to CreateAdapter, so the adapter works against the
            // same table and column list.
            string query = "SELECT ID_PROCESS_INST,ID_ACTIVITY_INST,ID_PROCESS,ID_ACTIVITY,NUM_NOTIFY,DATE_NOTIFY " +
                     " FROM WFACTIVITY_INST_NOTIFY_OVERDUE " +
                     " WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
                     "   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
                     "   AND ID_PROCESS=@ID_PROCESS" +
                     "   AND ID_ACTIVITY=@ID_ACTIVITY" +
                     "   AND NUM_NOTIFY=@NUM_NOTIFY";
            DataSet notifyOverdue = myDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST_NOTIFY_OVERDUE");
            // Rows.Add puts the row in the Added state, which is what makes ExecuteUpdates write
            // it as an insert. Rows already loaded by the query are unchanged and are not written.
            var row = notifyOverdue.Tables["WFACTIVITY_INST_NOTIFY_OVERDUE"].NewRow();
            row["ID_PROCESS_INST"] = processInstanceId;
            row["ID_ACTIVITY_INST"] = activityInstanceId;
            row["ID_PROCESS"] = processId;
            row["ID_ACTIVITY"] = activityId;
            row["NUM_NOTIFY"] = notifyNumber;
            // The stamp is taken in UTC, like every other date this file writes.
            row["DATE_NOTIFY"] = DateTime.UtcNow;
            notifyOverdue.Tables["WFACTIVITY_INST_NOTIFY_OVERDUE"].Rows.Add(row);
                     
            // The returned flag drives three things: whether the request lock is taken, whether
            // this method commits, and whether it rolls back. When it is false, none of the three
            // happen here.
            var isTransactionModeActive = myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(isTransactionModeActive);
                      
            try
            {
                // Because the second argument is an int, this call resolves to the (int, int?,
                // bool) overload. The activity id there only appears in trace text.
                this.AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionModeActive);
                DbDataAdapter da = myDataAccess.CreateAdapter(query, true);
                myDataAccess.ExecuteUpdates(da, notifyOverdue, "WFACTIVITY_INST_NOTIFY_OVERDUE");

                if (isTransactionModeActive)
                {
                    trace.TraceCommitTransaction();
                    myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exc)
            {
                trace.TraceCatch(exc);
                // The rollback is issued only when this method opened the transaction. Otherwise
                // the error is left for whoever owns the transaction.
                if (isTransactionModeActive)
                {
                    trace.TraceRollbackTransaction();
                    myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(exc);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }

            trace.TraceReturn();            
        }

        /// <summary>
        /// Sends the overdue notification to the actions' assignees.
        /// </summary>
        /// <returns>A collection of the failed operations and their exceptions.</returns>
        public IEnumerable<KeyValuePair<string, Exception>> SendOverdueActionsNotifications()
        {
            var trace = this.GetTrace("SendOverdueActionsNotifications");
            trace.TraceEnter();

            var failedCalls = new List<KeyValuePair<string, Exception>>();
            DataSet actionsData;
            try
            {
                // If loading the list fails, nothing has been sent yet, so the exception
                // propagates instead of being added to failedCalls.
                actionsData = this.GetOverdueActionsToNotify();
            }
            catch(Exception exc)
            {
                trace.TraceCatch(exc);
                trace.TraceThrow(exc);
                throw;
            }

            // This method reads the table by the name WFACTIVITY_INST, while the other two Send
            // methods take Tables[0].
            foreach (DataRow actionsRow in actionsData.Tables["WFACTIVITY_INST"].Rows)
            {
                int processId = DataAccess.GetInt32FieldValue(actionsRow, "ID_PROCESS_INST");
                int actionId = DataAccess.GetInt32FieldValue(actionsRow, "ID_ACTIVITY_INST");
                // A null assignee reads as -1. Any value of zero or below takes the self-service
                // branch, so only a positive id counts as a real assignee.
                int assigneeId = DataAccess.GetInt32FieldValue(actionsRow, "ID_USER_ASSIGNEE", -1);
                if (assigneeId > 0)
                {
                    try
                    {
                        // For assigned actions, the overdue notice goes out through the
                        // assignment-notification path.
                        this.SendActionAssignmentNotification(processId, actionId, true);
                        // DATE_NOTIFY_DELAY is stamped only after the send returns without an
                        // exception. If the stamp itself fails, the notice has already gone out,
                        // yet the row is still recorded as a failure.
                        this.UpdateActionDateField(processId, actionId, "DATE_NOTIFY_DELAY", DateTime.UtcNow);
                    }
                    catch (Exception exc)
                    {
                        trace.TraceCatch(exc);
                        failedCalls.Add(new KeyValuePair<string, Exception>("SendOverdueActionAssignmentNotification", exc));
                    }
                }
                else
                {
                    try
                    {
                        // Actions with no assignee go through the self-service path, with
                        // NotificationType.Overdue selecting the overdue content.
                        this.SendActionSelfServiceAssignmentNotifications(processId, actionId, NotificationType.Overdue);
                        this.UpdateActionDateField(processId, actionId, "DATE_NOTIFY_DELAY", DateTime.UtcNow);
                    }
                    catch (Exception exc)
                    {
                        trace.TraceCatch(exc);
                        failedCalls.Add(new KeyValuePair<string, Exception>("SendOverdueActionSelfServiceAssignmentNotifications", exc));
                    }
                }
            }
            // Dispose runs after the loop. Every per-row exception is caught, so no row failure
            // skips it.
            actionsData.Dispose();

            trace.TraceReturnValue(failedCalls);
            return failedCalls;
        }

        /// <summary>
        /// Sends the additional overdue notifications to the actions' assignees.
        /// </summary>
        /// <returns>A collection of the failed operations and their exceptions.</returns>
        public IEnumerable<KeyValuePair<string, Exception>> SendOverdueActionsAdditionalNotifications()
        {
            var trace = this.GetTrace("SendOverdueActionsAdditionalNotifications");
            trace.TraceEnter();

            var results = new List<KeyValuePair<string, Exception>>();
            DataSet actions;
            try
            {
                // Unlike SendOverdueActionsNotifications, this path writes no date back after
                // sending. It only collects failures.
                actions = this.GetOverdueActionsWithOverdueAdditionalNotifications();
            }
            catch (Exception exc)
            {
                trace.TraceCatch(exc);
                trace.TraceThrow(exc);
                throw;
            }

            foreach (DataRow row in actions.Tables[0].Rows)
            {
                try
                {
                    // A null id column is read as -1 and passed on unchanged.
                    this.SendActionAdditionalNotifications(DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST", -1), DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST", -1), NotificationType.Overdue, null);
                }
                catch (Exception exc)
                {
                    trace.TraceCatch(exc);
                    results.Add(new KeyValuePair<string, Exception>("SendOverdueActionAdditionalNotifications", exc));
                }
            }
            actions.Dispose();

            trace.TraceReturnValue(results);
            return results;
        }

        /// <summary>
        /// Sends the prior overdue notification to the actions' assignees.
        /// </summary>
        /// <returns>A collection of the failed operations and their exceptions.</returns>
        public IEnumerable<KeyValuePair<string, Exception>> SendPriorOverdueActionsNotifications()
        {
            var trace = this.GetTrace("SendPriorOverdueActionsNotifications");
            trace.TraceEnter();

            var results = new List<KeyValuePair<string, Exception>>();
            DataSet actions;
            try
            {
                // This follows the same flow as the additional overdue batch, but passes
                // NotificationType.PriorOverdue (value 3) to the same sender.
                actions = this.GetActionsWithPriorOverdueAdditionalNotifications();
            }
            catch (Exception exc)
            {
                trace.TraceCatch(exc);
                trace.TraceThrow(exc);
                throw;
            }

            foreach (DataRow row in actions.Tables[0].Rows)
            {
                try
                {
                    this.SendActionAdditionalNotifications(DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST", -1), DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST", -1), NotificationType.PriorOverdue, null);
                }
                catch (Exception exc)
                {
                    trace.TraceCatch(exc);
                    results.Add(new KeyValuePair<string, Exception>("SendPriorOverdueActionAdditionalNotifications", exc));
                }
            }
            actions.Dispose();

            trace.TraceReturnValue(results);
            return results;
        }

        #region Utility methods

        private void UpdateActionDateField(int processInstanceId, int activityInstanceId, string fieldName, DateTime fieldValue)
        {
            var trace = this.GetTrace("UpdateActionDateField"
                , new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                new KeyValuePair<string, object>("fieldValue", fieldValue),
                });
            trace.TraceEnter();

            var isTransactionModeActive = this.myDataAccess.BeginTransaction();
            trace.TraceBeginTransaction(isTransactionModeActive);

            try
            {
                // The lock update runs first, inside the same transaction, so the request row is
                // touched before the action row changes.
                this.AcquireRequestLock(processInstanceId, activityInstanceId, isTransactionModeActive);
                var queryToExecute = "UPDATE WFACTIVITY_INST" +
                                     " SET " + fieldName + "=@" + fieldName +
                                     " WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
                                     "   AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";
                var parameters = new Hashtable {{"@" + fieldName, fieldValue},
                                                {"@ID_PROCESS_INST", processInstanceId},
                                                {"@ID_ACTIVITY_INST", activityInstanceId}};
                // The affected-row count is ignored. A process or activity pair that matches
                // nothing changes no row and raises no error.
                this.myDataAccess.ExecuteNonQuery(queryToExecute, parameters);
                                
                if (isTransactionModeActive)
                {
                    trace.TraceCommitTransaction();
                    this.myDataAccess.CommitTransaction();
                }
            }
            catch (Exception exc)
            {
                trace.TraceCatch(exc);
                if (isTransactionModeActive)
                {
                    trace.TraceRollbackTransaction();
                    // The rollback is issued only when this method opened the transaction, and the
                    // exception is then rethrown unchanged.
                    this.myDataAccess.RollbackTransaction();
                }
                trace.TraceThrow(exc);
                throw;
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Acquires a shared exclusive lock for the request referenced by the
        /// specified identifier.
        /// </summary>
        /// <param name="processInstanceId">The identifier of the request for which
        /// to acquire and keep a lock.</param>
        /// <param name="isAcquireLock"></param>
        private void AcquireRequestLock(int processInstanceId, bool isAcquireLock = true)
        {
            var trace = this.GetTrace("AcquireRequestLock", new List<KeyValuePair<string, object>>() {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("isAcquireLock", isAcquireLock)
                });
            trace.TraceEnter();
            // Passing null explicitly selects the int? overload. Both overloads then share one
            // code path, with no activity id shown in trace text.
            this.AcquireRequestLock(processInstanceId, null, isAcquireLock);
            trace.TraceReturn();
        }

        /// <summary>
        /// Acquires a shared exclusive lock for the request referenced by the
        /// specified identifier.
        /// </summary>
        /// <param name="processInstanceId">The identifier of the request for which
        /// to acquire and keep a lock.</param>
        /// <param name="activityInstanceId"></param>
        /// <param name="isAcquireLock"></param>
        private void AcquireRequestLock(int processInstanceId, int? activityInstanceId = null, bool isAcquireLock = true)
        {
            var trace = this.GetTrace("AcquireRequestLock", new List<KeyValuePair<string, object>>() {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("isAcquireLock", isAcquireLock)
                });
            trace.TraceEnter();
            // When false, no SQL runs. Callers pass their BeginTransaction result here, so the
            // lock is only taken inside a transaction they own.
            if (!isAcquireLock)
            {
                // For example, process 12 with activity 34 traces "Skip acquire request lock for
                // #12-34". Without an activity id, it traces just "#12".
                trace.TraceReturn(String.Format("Skip acquire request lock for #{0}", processInstanceId) + (activityInstanceId.HasValue ? String.Format("-{0}", activityInstanceId) : String.Empty));
                return;
            }
            // The lock is the row update itself: the changed DATE_LOCK row stays locked by the
            // open transaction until the caller commits or rolls back.
            var parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@DATE_LOCK", DateTime.UtcNow } };
            // The WHERE clause uses only the process instance id. Every action of one request
            // therefore contends for the same WFPROCESS_INST row, and the activity id has no
            // effect on locking.
            this.myDataAccess.ExecuteNonQuery("UPDATE WFPROCESS_INST SET DATE_LOCK=@DATE_LOCK WHERE ID_PROCESS_INST=@ID_PROCESS_INST", parameters);
            trace.TraceReturn(String.Format("Acquired request lock by #{0}", processInstanceId) + (activityInstanceId.HasValue ? String.Format("-{0}", activityInstanceId) : String.Empty));
        }

        #endregion
    }
}
