/*
 * Runs the engine's periodic sweeps that cancel or complete workflow actions whose time has run
 * out, and provides the public entry points that complete a single action. Each sweep rejects a
 * null or unauthorized caller, loads candidate rows through a query helper, and then calls
 * CloseAction, CancelActionAssignment or the private CompleteAction for each row. Per-row failures
 * are collected into the returned list so that one bad row does not stop the sweep. Two sweeps
 * share the mutex Mut, which guards their counters and in-progress request sets, so concurrent
 * runs skip requests already being handled and stop at a configured maximum. The public completion
 * methods resolve the action row, check the caller, build an output context, and funnel into the
 * private CompleteAction, which validates state, updates action data and locks, and then closes
 * the action.
 */
namespace Selnotec.Workflow.Engine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using Selnotec.My.DateTimes;
    using Selnotec.My.Diagnostics;
    using Selnotec.Workflow.Security;
    using DalviVio.My.Data;
    using System.Data;
    using Selnotec.My.Data;

    /// <summary>
    /// Workflows service manager
    /// </summary>
    public partial class WorkflowsManager
    {
        /// <summary>
        /// Service that cancels the system actions
        /// </summary>
        public List<string> CancelSystemActionsInTimeout(WorkflowUserIdentity connectedUser)
        {
            // Every entry point builds a trace tagged with its name and arguments, and each exit
            // path below reports through it (TraceReturnValue, TraceReturn or TraceThrow), so the
            // log pairs with TraceEnter.
            var trace = GetTrace(nameof(CancelSystemActionsInTimeout),
                                 new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>(nameof(connectedUser), connectedUser)});
            trace.TraceEnter();

            // The null check must come before the permission check, because
            // CanCancelSystemActionsInTimeout is called on connectedUser itself.
            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (!connectedUser.CanCancelSystemActionsInTimeout())
            {
                var exception = new UnauthorizedAccessException("System actions in timeout cancellation not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }
			// Selects open action instances that have started, have no DATE_LIMIT, and whose
			// application type is one of the four listed automated types. Each row carries the
			// ids, names and start date used by the loop.
			string query = "SELECT WAI.NAME AS ACTION_NAME, APP.NAME AS APP_NAME, WAI.ID_PROCESS_INST,WAI.ID_ACTIVITY_INST,WAI.DATE_START FROM WFACTIVITY WA, WFACTIVITY_INST WAI, WFAPPLICATION APP WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY AND WA.ID_PROCESS=WAI.ID_PROCESS AND WA.ID_APPLICATION=APP.ID_APPLICATION AND WAI.ID_STATE='open' AND WAI.DATE_START IS NOT NULL AND WAI.DATE_LIMIT IS NULL AND APP.ID_APP_TYPE IN ('WEBPROC','WEBSERVICE','WCFSERVICE','ASSEMBLY')";
			// The result table is named "ActionsToCheck", and the loop below reads it by that
			// name.
			var dataSet = myDataAccess.ExecuteQuery(query, "ActionsToCheck");
			var debugMessages = new List<string>();
			// With no candidate rows, the data set is disposed and an empty message list is
			// returned.
			if (dataSet.Tables[0].Rows.Count == 0)
			{
                dataSet.Dispose();
				trace.TraceReturnValue(debugMessages);
				return debugMessages;
			}
			foreach(DataRow actionToCheck in dataSet.Tables["ActionsToCheck"].Rows)
			{
				// A missing id falls back to -1 instead of throwing.
				int processInstanceId = DataAccess.GetInt32FieldValue(actionToCheck, "ID_PROCESS_INST", -1);
				int activityInstanceId = DataAccess.GetInt32FieldValue(actionToCheck, "ID_ACTIVITY_INST", -1);
				string actionName = DataAccess.GetStringFieldValue(actionToCheck, "ACTION_NAME", string.Empty);
				string appName = DataAccess.GetStringFieldValue(actionToCheck, "APP_NAME", string.Empty);
				// The query excludes a null DATE_START, so this direct cast never meets DBNull.
				var dateStart = (DateTime)actionToCheck["DATE_START"];
                // Age is measured against DateTime.UtcNow, so DATE_START is compared as a UTC
                // time. Example: a start at 10:00:00 with the current time 10:05:00 gives 300
                // seconds.
                TimeSpan timeSpan = DateTime.UtcNow - dateStart;
				// The comparison is strict. With a setting of 240, an age of 300 s takes the
				// timeout branch, while an age of exactly 240 s is reported as ok.
				if (timeSpan.TotalSeconds > Settings.EngineServiceSystemActivitiesTimeOut)
				{
					// Each row adds one debug line, timeout or ok, and the caller gets these lines
					// back. Timed-out actions are closed as system actions with state "ERROR" and
					// an ErrorAutoActivityTimeout exception.
					debugMessages.Add(String.Format("DEBUG: Request #: {0} Action: {1} Application: {2} is in timeout ({3}s)", processInstanceId, actionName, appName, timeSpan.TotalSeconds));
					// close the action
					CloseAction(GetAction(processInstanceId, activityInstanceId), connectedUser, true, "ERROR", new WorkflowException(WorkflowException.ExceptionCode.ErrorAutoActivityTimeout, "CheckAutoActivitiesTimeout", "Execution timeout, the action has been cancelled by the system"));
				}
				else
				{
					// Rows within the limit are only reported and are left untouched.
					debugMessages.Add(String.Format("DEBUG: Request #: {0} Action: {1} Application: {2} is ok ({3}s)", processInstanceId, actionName, appName, timeSpan.TotalSeconds));
				}
			}
			trace.TraceReturnValue(debugMessages);
			return debugMessages;            
        }

        /// <summary>
        /// Service that cancels the overdue actions
        /// </summary>
        public IEnumerable<KeyValuePair<string, Exception>> CancelOverdueActionsWithException(WorkflowUserIdentity connectedUser)
        {
            var trace = GetTrace(nameof(CancelOverdueActionsWithException),
                                 new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>(nameof(connectedUser), connectedUser)});
            trace.TraceEnter();

            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (!connectedUser.CanCancelOverdueActionsWithException())
            {
                var exception = new UnauthorizedAccessException("Overdue actions with exception cancellation not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            // Errors are collected per row. The method throws only for a null caller, a refused
            // caller, or a failing query.
            var errors = new List<KeyValuePair<string, Exception>>();

            DataSet dataSet;
            try
            {
                // A failure loading the overdue rows is traced and rethrown with throw;, which
                // keeps the original stack.
                dataSet = GetOverdueActionsWithException();
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                trace.TraceThrow(exception);
                throw;
            }

            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                try
                {
                    // Each overdue row is closed as a system action with state "TIMEOUT". Its ids
                    // are read without defaults.
                    CloseAction(GetAction(DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST"), DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST")), connectedUser, true, "TIMEOUT");
                }
                catch (Exception exception)
                {
                    // A failure on one row is recorded under a fixed key and the loop moves on to
                    // the next row.
                    trace.TraceCatch(exception);
                    errors.Add(new KeyValuePair<string, Exception>("AbortOverdueActivityInstancesWithException", exception));
                }
            }
            dataSet.Dispose();
            trace.TraceReturnValue(errors);
            return errors;
        }

        /// <summary>
        /// Service that cancels the overdue action assignments
        /// </summary>
        public IEnumerable<KeyValuePair<string, Exception>> CancelOverdueActionAssignments(WorkflowUserIdentity cancelledByUser)
        {
            var trace = GetTrace(nameof(CancelOverdueActionAssignments),
                                 new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>(nameof(cancelledByUser), cancelledByUser)});
            trace.TraceEnter();

            // The caller's right to cancel assignments is checked before any data is read.
            if (!cancelledByUser.CanCancelOverdueActionAssignments())
            {
                var exception = new UnauthorizedAccessException("Overdue action assignments cancellation not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            var errors = new List<KeyValuePair<string, Exception>>();

            DataSet dataSet;
            try
            {
                // A failure loading candidate rows is traced and rethrown. Per-row failures
                // further down are collected instead.
                dataSet = GetActionsWithOverdueAssignment();
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                trace.TraceThrow(exception);
                throw;
            }

            // A row is reassigned only if it passes three nested guards: it has an assignee, an
            // overdue duration with a unit, and a DATE_LIMIT.
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // Only rows with an assignee id above zero qualify. A missing id defaults to -1
                // and is skipped.
                if (DataAccess.GetInt32FieldValue(row, "ID_USER_ASSIGNEE", -1) > 0)
                {
                    // Both the duration and its unit must be present. -1 and the empty string are
                    // the defaults that mark them as absent.
                    if (!DataAccess.GetInt32FieldValue(row, "OVERDUE_DURATION", -1).Equals(-1) && 
                        !DataAccess.GetStringFieldValue(row, "OVERDUE_DURATION_UNIT", string.Empty).Equals(string.Empty))
                    {
                        // DateTime.MaxValue is the default for a missing DATE_LIMIT, so rows
                        // without a limit are skipped.
                        if (!DataAccess.GetDateTimeFieldValue(row, "DATE_LIMIT", DateTime.MaxValue).Equals(DateTime.MaxValue))
                        {
                            DateTime dateReassignDelay;
                            // DURATION_WORKHOUR equal to "Y" selects working-time arithmetic. The
                            // default "N" sends a missing value to the calendar branch.
                            if (DataAccess.GetStringFieldValue(row, "DURATION_WORKHOUR", "N").Equals("Y"))
                            {
                                // Working-time variant. It adds the overdue duration to DATE_LIMIT
                                // using the engine time zone, the work-hour start and end, the
                                // resource path, and comma-split lists of special days off and
                                // week days off plus the country days-off setting.
                                dateReassignDelay = DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone,
                                                                                 DataAccess.GetStringFieldValue(row, "OVERDUE_DURATION_UNIT", string.Empty),
                                                                                 DataAccess.GetInt32FieldValue(row, "OVERDUE_DURATION", -1),
                                                                                 DataAccess.GetDateTimeFieldValue(row, "DATE_LIMIT", DateTime.MaxValue),
                                                                                 Settings.EngineWorkHourStart,
                                                                                 Settings.EngineWorkHourEnd,
                                                                                 Settings.ApplicationGlobalResourcesPath,
                                                                                 Settings.EngineSpecialDaysOff.Split(','),
                                                                                 Settings.EngineCountryDaysOff,
                                                                                 Settings.EngineWeekDaysOff.Split(','));
                            }
                            else
                            {
                                // Calendar variant. It takes only the unit, the amount and
                                // DATE_LIMIT, with none of the work-hour settings.
                                dateReassignDelay = DateTimesHelper.DateAdd(DataAccess.GetStringFieldValue(row, "OVERDUE_DURATION_UNIT", string.Empty),
                                                                            DataAccess.GetInt32FieldValue(row, "OVERDUE_DURATION", -1),
                                                                            DataAccess.GetDateTimeFieldValue(row, "DATE_LIMIT", DateTime.MaxValue));
                            }

                            // Reassignment happens only when the computed date is strictly earlier
                            // than now. Example: a limit of 08:00 plus 2 hours gives 10:00; at
                            // 10:30 the assignment is cancelled, and at exactly 10:00 it is not.
                            if (!(dateReassignDelay >= DateTime.UtcNow))
                            {
                                try
                                {
                                    // The assignment is cancelled as a system action and
                                    // DATE_REASSIGN_DELAY is then stamped with the current UTC
                                    // time. Both calls share one try, so a failed cancel skips the
                                    // stamp.
                                    CancelActionAssignment(DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST"), DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST"), cancelledByUser, true);
                                    UpdateActionDateField(DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST"), DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST"), "DATE_REASSIGN_DELAY", DateTime.UtcNow);
                                }
                                catch (Exception exception)
                                {
                                    trace.TraceCatch(exception);
                                    // The failure is recorded under a fixed key and the remaining
                                    // rows are still processed.
                                    errors.Add(new KeyValuePair<string, Exception>("CancelOverdueActivityInstanceAssignments", exception));
                                }
                            }
                        }
                    }
                }
            }
            dataSet.Dispose();
            trace.TraceReturnValue(errors);
            return errors;
        }

        /// <summary>
        /// Service that cancels the system actions with exception.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Exception>> CancelSystemActionsInTimeoutWithException(WorkflowUserIdentity connectedUser)
        {
            var trace = GetTrace(nameof(CancelSystemActionsInTimeoutWithException),
                new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(nameof(connectedUser), connectedUser) });
            trace.TraceEnter();

            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (!connectedUser.CanCancelSystemActionsInTimeout())
            {
                var exception = new UnauthorizedAccessException("System actions in timeout cancellation not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            var errors = new List<KeyValuePair<string, Exception>>();

            // Mut guards timeoutSystemActionsCounter and TimeoutSystemActionRequestsInProgress,
            // which concurrent calls share. Every WaitOne below is paired with a ReleaseMutex on
            // each path.
            Mut.WaitOne();
            // When the concurrency cap is already reached, the method returns an empty error list
            // without querying.
            if (timeoutSystemActionsCounter >= Settings.EngineServiceMaxTimeoutSystemActions)
            {
                Mut.ReleaseMutex();
                trace.TraceInformation("Maximum concurrent timeout system actions have been reached.");
                trace.TraceReturnValue(errors);
                return errors;
            }

            DataSet dataSet;
            try
            {
                // The in-progress set is passed to the query while the mutex is held, so the set
                // cannot change during the read.
                dataSet = GetSystemActionsInTimeoutWithException(TimeoutSystemActionRequestsInProgress);
                Mut.ReleaseMutex();
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                // The mutex is released before rethrowing, so a failed query does not block other
                // callers.
                Mut.ReleaseMutex();
                trace.TraceThrow(exception);
                throw;
            }

            trace.TraceInformation($"systemActions count: {dataSet.Tables[0].Rows.Count}");

            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // This flag records whether this row claimed a slot. The finally block undoes only
                // claims made here, so rows that break or continue leave the shared state
                // untouched.
                bool timeoutSystemActionInProcess = false;
                int processInstanceId = DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST");
                int activityInstanceId = DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST");
                try
                {
                    // The cap is checked again for each row because other callers may have claimed
                    // slots since the first check. Reaching the cap ends the whole loop, not just
                    // this row.
                    Mut.WaitOne();
                    if (timeoutSystemActionsCounter >= Settings.EngineServiceMaxTimeoutSystemActions)
                    {
                        Mut.ReleaseMutex();
                        trace.TraceInformation("Maximum concurrent timeout system actions have been reached.");
                        break;
                    }

                    // At most one cancellation runs per request. If any action of this process
                    // instance is already being cancelled, the row is skipped.
                    if (TimeoutSystemActionRequestsInProgress.Contains(processInstanceId))
                    {
                        Mut.ReleaseMutex();
                        trace.TraceInformation($"A system action of the request #{processInstanceId} is already in cancellation.");
                        continue;
                    }

                    // A slot is claimed by adding the request and incrementing the counter under
                    // the mutex. Example: with a maximum of 3 and a counter of 2, this claim makes
                    // 3, and the next row breaks out. The mutex is released before the slow
                    // CloseAction so other callers can proceed.
                    TimeoutSystemActionRequestsInProgress.Add(processInstanceId);
                    timeoutSystemActionsCounter++;
                    trace.TraceInformation($"Request #{processInstanceId} added to the timeout system action requests in progress list.");
                    trace.TraceInformation($"TimeoutSystemActionRequestsInProgress.Count: {TimeoutSystemActionRequestsInProgress.Count} | timeoutSystemActionsCounter: {timeoutSystemActionsCounter}");
                    Mut.ReleaseMutex();
                    timeoutSystemActionInProcess = true;

                    // Closes the action as a system action with state "ERROR" and an
                    // ErrorAutoActivityTimeout exception naming this method.
                    CloseAction(GetAction(processInstanceId, activityInstanceId), connectedUser, true, "ERROR", 
                                  new WorkflowException(WorkflowException.ExceptionCode.ErrorAutoActivityTimeout, nameof(CancelSystemActionsInTimeoutWithException), "Execution timeout: The action has been cancelled by the system"));

                    trace.TraceInformation($"System action #{processInstanceId}-{activityInstanceId} cancellation completed.");
                }
                catch (WorkflowException exception)
                {
                    trace.TraceCatch(exception);
                    // ErrorActivityAlreadyClosed means the action was closed by some other path,
                    // so it is not reported. Every other workflow error is collected.
                    if (exception.Number != WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed)
                    {
                        errors.Add(new KeyValuePair<string, Exception>($"CancelSystemActionsInTimeoutWithException | Action #{processInstanceId}-{activityInstanceId}", exception));
                    }
                }
                catch (Exception exception)
                {
                    trace.TraceCatch(exception);
                    errors.Add(new KeyValuePair<string, Exception>($"CancelSystemActionsInTimeoutWithException | Action #{processInstanceId}-{activityInstanceId}", exception));
                }
                finally
                {
                    // The claimed slot is released whether CloseAction succeeded or threw, keeping
                    // the counter equal to the number of requests in the set.
                    if (timeoutSystemActionInProcess)
                    {
                        Mut.WaitOne();
                        timeoutSystemActionsCounter--;
                        TimeoutSystemActionRequestsInProgress.Remove(processInstanceId);
                        trace.TraceInformation($"Request #{processInstanceId} is removed from the timeout system action requests in progress list.");
                        trace.TraceInformation($"TimeoutSystemActionRequestsInProgress.Count: {TimeoutSystemActionRequestsInProgress.Count} | timeoutSystemActionsCounter: {timeoutSystemActionsCounter}");
                        Mut.ReleaseMutex();
                    }
                }
            }
            dataSet.Dispose();
            trace.TraceReturnValue(errors);
            return errors;            
        }

        /// <summary>
        /// Service that completes synchronization actions that have time limits.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Exception>> CompleteSynchronizationActionsWithTimeLimit(WorkflowUserIdentity connectedUser)
        {
            var trace = GetTrace(nameof(CompleteSynchronizationActionsWithTimeLimit),
                                 new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>(nameof(connectedUser), connectedUser)});
            trace.TraceEnter();

            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (!connectedUser.CanCompleteSynchronizationActionsWithTimeLimit())
            {
                var exception = new UnauthorizedAccessException("Synchronization actions with time limit completion not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            var errors = new List<KeyValuePair<string, Exception>>();

            // The same mutex also guards pausedSynchroActionsCounter and
            // PausedSynchroActionRequestsInProgress. An early return here yields an empty list
            // when the cap is reached.
            Mut.WaitOne();
            if (pausedSynchroActionsCounter >= Settings.EngineServiceMaxPausedSynchroActions)
            {
                Mut.ReleaseMutex();
                trace.TraceInformation("Maximum concurrent paused synchronization actions have been reached.");
                trace.TraceReturnValue(errors);
                return errors;
            }

            DataSet dataSet;
            try
            {
                // Overdue synchronization rows are loaded under the mutex. On failure the mutex is
                // released before the exception is rethrown.
                dataSet = GetOverdueSynchronizationActions(PausedSynchroActionRequestsInProgress);
                Mut.ReleaseMutex();
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                Mut.ReleaseMutex();
                trace.TraceThrow(exception);
                throw;
            }

            trace.TraceInformation($"synchroActions count: {dataSet.Tables[0].Rows.Count}");

            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                bool pausedSynchroActionInProcess = false;
                int processInstanceId = DataAccess.GetInt32FieldValue(row, "ID_PROCESS_INST");
                int activityInstanceId = DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST");
                try
                {
                    // The cap is checked again for each row. Reaching it stops the loop, leaving
                    // the remaining rows for a later run.
                    Mut.WaitOne();
                    if (pausedSynchroActionsCounter >= Settings.EngineServiceMaxPausedSynchroActions)
                    {
                        Mut.ReleaseMutex();
                        trace.TraceInformation("Maximum concurrent paused synchronization actions have been reached.");
                        break;
                    }

                    // A request that already has a synchronization action in progress is skipped,
                    // so each request has at most one.
                    if (PausedSynchroActionRequestsInProgress.Contains(processInstanceId))
                    {
                        Mut.ReleaseMutex();
                        trace.TraceInformation($"A synchro action of the request #{processInstanceId} is already in progress.");
                        continue;
                    }

                    // The slot is claimed under the mutex, and the flag marks the claim so the
                    // finally block releases it after CompleteAction.
                    PausedSynchroActionRequestsInProgress.Add(processInstanceId);
                    pausedSynchroActionsCounter++;
                    trace.TraceInformation($"Request #{processInstanceId} added to the paused synchro action requests in progress list.");
                    trace.TraceInformation($"PausedSynchroActionRequestsInProgress.Count: {PausedSynchroActionRequestsInProgress.Count} | pausedSynchroActionsCounter: {pausedSynchroActionsCounter}");
                    Mut.ReleaseMutex();
                    pausedSynchroActionInProcess = true;

                    // Completes the action as a system action with no context. The private
                    // CompleteAction rejects human actions, and that InvalidOperationException
                    // ends up in the error list.
                    CompleteAction(GetAction(processInstanceId, activityInstanceId), connectedUser, null, true);

                    trace.TraceInformation($"Synchro action #{processInstanceId}-{activityInstanceId} completed.");
                }
                catch (WorkflowException exception)
                {
                    trace.TraceCatch(exception);
                    // Only ErrorActivityAlreadyClosed is ignored, because the action was already
                    // completed elsewhere.
                    if (exception.Number != WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed)
                    {
                        errors.Add(new KeyValuePair<string, Exception>($"CompleteSynchronizationActionsWithTimeLimit | Action #{processInstanceId}-{activityInstanceId}", exception));
                    }
                }
                catch (Exception exception)
                {
                    trace.TraceCatch(exception);
                    errors.Add(new KeyValuePair<string, Exception>($"CompleteSynchronizationActionsWithTimeLimit | Action #{processInstanceId}-{activityInstanceId}", exception));
                }
                finally
                {
                    // Releases the slot claimed above. Rows that were skipped or hit the cap never
                    // set the flag.
                    if (pausedSynchroActionInProcess)
                    {
                        Mut.WaitOne();
                        pausedSynchroActionsCounter--;
                        PausedSynchroActionRequestsInProgress.Remove(processInstanceId);
                        trace.TraceInformation($"Request #{processInstanceId} is removed from the paused synchro action requests in progress list.");
                        trace.TraceInformation($"PausedSynchroActionRequestsInProgress.Count: {PausedSynchroActionRequestsInProgress.Count} | pausedSynchroActionsCounter: {pausedSynchroActionsCounter}");
                        Mut.ReleaseMutex();
                    }
                }
            }
            dataSet.Dispose();
            trace.TraceReturnValue(errors);
            return errors;
        }

        /// <summary>
        /// Completes an action.
        /// </summary>
        /// <param name="processInstanceId">Request id</param>
        /// <param name="activityInstanceId">Action id</param>
        /// <param name="connectedUser">The connected user</param>
        /// <param name="context">The action context</param>
		public void CompleteAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser, DataSet context = null)
        {
            var trace = GetTrace(nameof(CompleteAction),
                                 new List<KeyValuePair<string, object>>
                                 {
                                     new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                                     new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
                                     new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
                                     new KeyValuePair<string, object>(nameof(context), context)
                                 });
            trace.TraceEnter();
            // The check covers this action and the data-protection lock timeout. A refusal raises
            // InvalidOperationException rather than UnauthorizedAccessException.
            if (!connectedUser.CanCompleteAction(processInstanceId, activityInstanceId, Settings.EngineDataProtectionLockTimeout))
            {
                var exception = new InvalidOperationException("Action completion not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            // Delegates to the private overload with isSystem left false, so human actions may be
            // completed here.
            CompleteAction(GetAction(processInstanceId, activityInstanceId), connectedUser, context);
            trace.TraceReturn();
        }

        /// <summary>
        /// Completes an action
        /// </summary>
        private void CompleteAction(DataRow action, WorkflowUserIdentity connectedUser, DataSet context = null, bool isSystem = false)
        {
            var trace = GetTrace(nameof(CompleteAction),
                                 new List<KeyValuePair<string, object>>
                                 {
                                     new KeyValuePair<string, object>(nameof(action), action),
                                     new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
                                     new KeyValuePair<string, object>(nameof(context), context),
                                     new KeyValuePair<string, object>(nameof(isSystem), isSystem)
                                 });
            trace.TraceEnter();

            // Both arguments are required, because every later step reads the row and the user.
            if (action is null)
            {
                var exception = new ArgumentNullException(nameof(action));
                trace.TraceThrow(exception);
                throw exception;
            }

            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            int processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            int activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
            // A closed action raises ErrorActivityAlreadyClosed, which the sweeps above treat as
            // harmless.
            if (DataAccess.GetStringFieldValue(action, "ID_STATE", string.Empty) == "closed")
            {
                var exception = new WorkflowException(WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed,
                                                        trace.MethodName,
                                                        "Action " + processInstanceId + "-" + activityInstanceId + " has already been completed.");
                trace.TraceThrow(exception);
                throw exception;
            }

            string activityType = DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE", string.Empty);
            int? userAssigneeId = DataAccess.GetNullableInt32FieldValue(action, "ID_USER_ASSIGNEE");
            // An action counts as human when it has an assignee and is not a SUBFLOW. Example: an
            // APPLICATION with assignee 12 is human, while a SUBFLOW with an assignee, or any
            // action without one, is not.
            bool isHumanAction = userAssigneeId is object && activityType != "SUBFLOW";

            // System callers such as the synchronization sweep may only complete non-human
            // actions.
            if (isSystem && isHumanAction)
            {
                var exception = new InvalidOperationException("The system cannot complete a human action.");
                trace.TraceThrow(exception);
                throw exception;
            }

            int? subRequestId = DataAccess.GetNullableInt32FieldValue(action, "ID_SUBPROCESS_INST");

            // It will be an application action if it's an actual app or a subrequest with a synchronous execution type.
            bool isApplicationAction = false;
            // A SUBFLOW must point to a sub-request. It is treated as an application action only
            // when ID_EXEC_TYPE is exactly "SYNCHR" under ordinal comparison.
            if(activityType == "SUBFLOW")
            {
                if(subRequestId is null)
                {
                    var exception = new InvalidOperationException("The action is not associated to a sub-request");
                    trace.TraceThrow(exception);
                    throw exception;
                }
                isApplicationAction = string.Equals(DataAccess.GetStringFieldValue(action, "ID_EXEC_TYPE"), "SYNCHR", StringComparison.Ordinal);
            }

            // Only APPLICATION actions and synchronous subflows get data set handling. Every other
            // type goes straight to CloseAction.
            if (activityType == "APPLICATION" || isApplicationAction)
            {
                // Creates the action data set when it is missing, so the update below always has a
                // target.
                if (!ActionDatasetExists(processInstanceId, activityInstanceId))
                {
                    trace.TraceInformation($"Action {processInstanceId}-{activityInstanceId} has no associated data");

                    CreateActionDataset(processInstanceId, activityInstanceId);
                }
                else
                {
                    trace.TraceInformation($"Action {processInstanceId}-{activityInstanceId} has already associated data");
                }

                // Lock handling applies only to human APPLICATION actions. If the caller's user id
                // yields any locks, completion stops with the exception built from them, before
                // any data changes.
                bool haveCompleteLocks = isHumanAction && activityType == "APPLICATION";
                if (haveCompleteLocks)
                {

                    ArrayList actionDataLocks = GetActionDataLocks(processInstanceId, activityInstanceId, connectedUser.UserId);
                    if (actionDataLocks.Count > 0)
                    {
                        throw GetActionDataLocksException(actionDataLocks, connectedUser);
                    }
                }

                // Writes the given context, which may be null, into the action data set.
                UpdateActionDataset(processInstanceId, activityInstanceId, context);

                if (isApplicationAction)
                {
                    // The cast cannot fail, because isApplicationAction is set only in the SUBFLOW
                    // branch, which already rejected a null sub-request id.
                    DeleteRequestContextTemporaryFiles((int)subRequestId);
                }

                if (haveCompleteLocks)
                {
                    // Locks are removed only after the data update has succeeded.
                    RemoveActionDataLocks(processInstanceId, activityInstanceId);
                }

                // For PULL assignment, the action is assigned to the connected user, who is passed
                // both as assignee and as the user doing the assignment, before it is closed.
                if (DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE", string.Empty) == "PULL")
                {
                    AssignAction(processInstanceId, activityInstanceId, connectedUser, connectedUser);
                }
            }

            // Every action type ends here. isSystem is passed on to CloseAction.
            CloseAction(action, connectedUser, isSystem);
            trace.TraceReturn();
        }

        /// <summary>
        /// Completes an action
        /// </summary>
        /// <param name="threadIndex">Thread unique index</param>
        /// <param name="connectedUser">The connected user</param>
        /// <param name="xmlContext">The action output context</param>
        public void CompleteAction(string threadIndex, WorkflowUserIdentity connectedUser, string xmlContext)
        {
            var trace = GetTrace(nameof(CompleteAction),
                                 new List<KeyValuePair<string, object>>
                                 {
                                     new KeyValuePair<string, object>(nameof(threadIndex), threadIndex),
                                     new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
                                     new KeyValuePair<string, object>(nameof(xmlContext), xmlContext)
                                 });
            trace.TraceEnter();

            if (connectedUser is null)
            {
                var exception = new ArgumentNullException(nameof(connectedUser));
                trace.TraceThrow(exception);
                throw exception;
            }

            // The thread index identifies the action, so null and empty values are rejected before
            // lookup.
            if (string.IsNullOrEmpty(threadIndex))
            {
                var exception = new ArgumentException("The thread index cannot be null or empty", nameof(threadIndex));
                trace.TraceThrow(exception);
                throw exception;
            }

            var action = GetAction(threadIndex);
            // The permission check runs on the resolved row and uses the data-protection lock
            // timeout.
            if (!connectedUser.CanCompleteAction(action, Settings.EngineDataProtectionLockTimeout))
            {
                var exception = new InvalidOperationException("Action completion not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            DataSet context;
            try
            {
                // An empty or null XML gives an empty context. Any parse failure is traced and
                // replaced by an ArgumentException naming xmlContext.
                context = !string.IsNullOrEmpty(xmlContext) ? ContextHelper.GetContextFromXml(xmlContext) : ContextHelper.GetEmptyContext();
            }
            catch (Exception exception)
            {
                trace.TraceCatch(exception);
                var newException = new ArgumentException("The xml context is not valid", nameof(xmlContext));
                trace.TraceThrow(newException);
                throw newException;
            }

            // Goes through the private overload as a non-system completion.
            CompleteAction(action, connectedUser, context);
            trace.TraceReturn();
        }

        /// <summary>
        /// Completes an action of the web form type
        /// </summary>
        /// <param name="processInstanceId">Request id</param>
        /// <param name="activityInstanceId">Action id</param>
        /// <param name="contextParameters">The context parameters given by the portal</param>
        /// <param name="connectedUser">The connected user</param>
        public void CompleteWebFormAction(int processInstanceId, int activityInstanceId, ContextParameters contextParameters, WorkflowUserIdentity connectedUser)
        {
            var trace = GetTrace(nameof(CompleteWebFormAction),
                                 new List<KeyValuePair<string, object>>
                                 {
                                     new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                                     new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
                                     new KeyValuePair<string, object>(nameof(contextParameters), contextParameters),
                                     new KeyValuePair<string, object>(nameof(connectedUser), connectedUser)
                                 });
            trace.TraceEnter();

            // Unlike the other overloads, this one reads the row first and checks permission on
            // the row itself.
            var action = GetAction(processInstanceId, activityInstanceId);
            if (!connectedUser.CanCompleteAction(action, Settings.EngineDataProtectionLockTimeout))
            {
                var exception = new InvalidOperationException("Action completion not authorized.");
                trace.TraceThrow(exception);
                throw exception;
            }

            try
            {
                // Start the action if not yet started
                StartInteractiveActionCore(action, connectedUser);

                // Get the existing context parameters
                var existingContextParameters = new ContextParameters(GetActionContext(processInstanceId, activityInstanceId, connectedUser));
                // Merges the posted parameters into the action's existing context parameters.
                ContextHelper.UpdateContextParameters(contextParameters, existingContextParameters, true);

                // Update the form data with the posted form
                var updatedContextParameters = new ContextParameters(existingContextParameters.GetXml());
                // Computes, from the merged set and the posted set, the parameters that the
                // archive update receives.
                var contextParametersToUpdate = this.GetContextParametersToUpdate(updatedContextParameters, contextParameters);

                // The temp folder is found by cutting EngineDataSetPath at its last "DataSet\" and
                // appending "Temp". Example: C:\Engine\DataSet\Files becomes C:\Engine\Temp. If
                // the marker is absent, LastIndexOf returns -1 and Substring throws.
                string tempDataSetPath = Settings.EngineDataSetPath.Substring(0, Settings.EngineDataSetPath.LastIndexOf(@"DataSet\", StringComparison.Ordinal)) + @"Temp";
                FormDataHelper.UpdateFormData(existingContextParameters, updatedContextParameters, tempDataSetPath);

                // Update the form archive with the posted form
                var requestContextParametersToRetrieve = new List<string> { "FORM_HTML", "FORM_ARCHIVE" };
                // Only FORM_HTML and FORM_ARCHIVE are fetched from the request context for the
                // archive update.
                var requestContextParameters = new ContextParameters(GetRequestContext(processInstanceId, requestContextParametersToRetrieve));
                FormArchiveHelper.UpdateFormArchive(processInstanceId, activityInstanceId, requestContextParameters, existingContextParameters, updatedContextParameters, contextParametersToUpdate, connectedUser.Language, Settings.PortalUrl, tempDataSetPath);

                // Get the action output context
                var outputContext = ContextHelper.GetContextFromXml(existingContextParameters.GetXml());

                // Get the temp file path
                var tempFormDataParameter = (ContextFileReference)existingContextParameters["FORM_DATA"].Value;
                // Both file references are read before completion so the finally block can delete
                // their temp files afterwards.
                var tempFormArchiveParameter = (ContextFileReference)existingContextParameters["FORM_ARCHIVE"].Value;

                // Close the action
                try
                {
                    // Completion runs inside try/finally, so the temp form files are deleted
                    // whether it succeeds or throws.
                    CompleteAction(action, connectedUser, outputContext);
                }
                finally
                {
                    // Delete file form data file
                    string tempFile = tempFormDataParameter.Path;
                    // A missing path or file is only logged as an error and never throws, so
                    // cleanup cannot hide the completion result.
                    if (!string.IsNullOrEmpty(tempFile))
                    {
                        if (File.Exists(tempFile))
                        {
                            trace.TraceInformation($"Delete temp form data file {tempFile}");
                            File.Delete(tempFile);
                        }
                        else
                        {
                            trace.TraceError($"Temp form data {tempFile} does not exist");
                        }
                    }
                    else
                    {
                        trace.TraceError("Temp form data path is null or empty");
                    }

                    // Delete file form archive file
                    tempFile = tempFormArchiveParameter.Path;
                    // The archive file gets the same cleanup as the form data file: deleted if
                    // present, logged otherwise.
                    if (!string.IsNullOrEmpty(tempFile))
                    {
                        if (File.Exists(tempFile))
                        {
                            trace.TraceInformation($"Delete temp form archive file {tempFile}");
                            File.Delete(tempFile);
                        }
                        else
                        {
                            trace.TraceError($"Temp form archive {tempFile} does not exist");
                        }
                    }
                    else
                    {
                        trace.TraceError("Temp form archive path is null or empty");
                    }
                }
            }
            catch (Exception exception)
            {
                // The outer handler only traces and rethrows, keeping the original exception and
                // stack.
                trace.TraceThrow(exception);
                throw;
            }
            trace.TraceReturn();
        }
    }
}
