/*
 * Decides and runs what follows when a workflow action (an activity instance row) closes, and
 * launches the automatic actions that result. HandleOnActionClosed is the entry point: it cancels
 * a running synchronous sub-request when the action ended with an exception, calls
 * ManageActionsOnActionClosed, and sends additional notifications. ManageActionsOnActionClosed
 * uses CreateActionsOnActionClosed to build the next actions, either by evaluating transitions or
 * by looping the activity back onto itself. It then passes them to LaunchActions, or closes the
 * request when nothing follows. LaunchActions dispatches to the sub-process, system application
 * and route launchers. Every method shares the myDataAccess connection and its transaction, so
 * which method commits matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
	public partial class WorkflowsManager
	{
		#region "Methods"

		/// <summary>
		/// Evaluates the transitions following the closed action, creates the next actions
		/// and returns the list of the next actions to perform.
		/// </summary>
		private System.Collections.Generic.List<int> CreateActionsOnActionClosed(System.Data.DataRow action, Selnotec.Workflow.Security.WorkflowUserIdentity connectedUser, Selnotec.Workflow.Security.WorkflowUserIdentity assignee, out System.Collections.Generic.List<int> directLoopSystemActionIds)
		{
			var trace = this.GetTrace("CreateActionsOnActionClosed", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("action", action),
new KeyValuePair<string, object>("connectedUser", connectedUser),
new KeyValuePair<string, object>("assignee", assignee)
});
			trace.TraceEnter();
			// Identifiers of the closed action; the process and activity ids point at the
			// definition, the instance ids at this request's rows.
			int intProcessInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
			int intActivityInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
			int intProcessId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_PROCESS");
			int intActivityId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY");
            string strActivityType = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE");
            // SPLIT defaults to "N", so a missing value makes a route count as non-split for the
            // direct-loop test below.
            bool boolSplit = (Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "SPLIT", "N") == "Y");
			int? intBlockInstanceId = Selnotec.My.Data.DataAccess.GetNullableInt32FieldValue(action, "ID_ACTIVITY_INST_BLOCK");
			int? intParentBlockInstanceId = Selnotec.My.Data.DataAccess.GetNullableInt32FieldValue(action, "ID_ACTIVITY_INST_PBLOCK");
			// When a closed route ends a block, the next actions belong to the enclosing block, so
			// the block scope moves up one level.
			if (strActivityType == "ROUTE" && this.ProcessesManager.IsActivityRouteEndBlock(intProcessId, intActivityId))
			{
				// For example, with block 7 nested in parent block 3, the new actions get block 3
				// and the parent becomes the parent of block 3. A null parent leaves both null.
				intBlockInstanceId = intParentBlockInstanceId;
				if (intBlockInstanceId.HasValue)
				{
					intParentBlockInstanceId = this.ProcessesManager.GetParentBlockId(intProcessInstanceId, intBlockInstanceId.Value);
				}
			}
			//---------------------------------------------
			//CreateActionsOnActionClosed
			//---------------------------------------------

			//Results
			var results = new List<int>();
			// The evaluator works out, from the closed action and the block scope, which child
			// activities are validated and which routes still have to be evaluated.
			ActionTransitionEngine evaluator = new ActionTransitionEngine(this.Settings, connectedUser, action, intBlockInstanceId, myDataAccess);
            // Assigned before any return so the out parameter is always set. It stays empty unless
            // the direct-loop branch is taken.
            directLoopSystemActionIds = new List<int>();

            //Direct loop mode: route evaluation skipped
            if (evaluator.ValidatedChildActivities.Count == 1 && intActivityId == evaluator.ValidatedChildActivities[0])
			{
                // A direct loop means the only validated child is the closed activity itself. It
                // applies to APPLICATION and MANUAL activities and to split routes; any other type
                // falls through to normal evaluation. With DIRECT_LOOP_HISTORY "N", the same
                // activity instance is reset with a fresh date limit and its loop counter is
                // incremented. Otherwise, including when the field is missing, a new instance is
                // created with DIRECT_LOOP_COUNT + 1, so a count of 2 gives 3.
                if (strActivityType == "APPLICATION" || strActivityType == "MANUAL" || (strActivityType == "ROUTE" && boolSplit))
                {
                    //Add ActivityId who will be put back in 'Not Started' and 'open' mode
                    directLoopSystemActionIds.Add(intActivityId);

					//N - No history of actions
					if (Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "DIRECT_LOOP_HISTORY", "Y") == "N")
					{
						//Same action, same activity-instance, restarts at first step
						ResetAction(intProcessInstanceId, intActivityInstanceId, GetActionDateLimit(intProcessInstanceId, intActivityInstanceId), true);
						// The reset instance is returned as the next action, so LaunchActions can
						// run it again if it is automatic.
						results.Add(intActivityInstanceId);
					}
					//Y - History of actions
					else
					{
						//Create a new request for each action
						results.AddRange(this.CreateActions(connectedUser, intProcessInstanceId, intProcessId, intActivityId, assignee, Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "DIRECT_LOOP_COUNT", 0) + 1, intBlockInstanceId, intParentBlockInstanceId));
					}

					//Commit transaction created by CloseAction()
					if (myDataAccess.IsActiveTransaction)
					{
						// The transaction is committed here, before LaunchActions runs in the
						// caller, so the looped action is visible in the database when it is
						// relaunched.
						trace.TraceInformation("Action #" + intProcessInstanceId.ToString() + "-" + intActivityInstanceId.ToString() + " | Action in direct loop | Commit transaction created by CloseAction()");
						trace.TraceCommitTransaction();
						myDataAccess.CommitTransaction();
					}

					trace.TraceInformation("Action #" + intProcessInstanceId.ToString() + "-" + intActivityInstanceId.ToString() + " | Action in direct loop | Skip route to evaluate");
					trace.TraceReturnValue(results);

					// Returning here skips route evaluation entirely for a direct loop.
					return results;
				}
			}

            // Reached for a normal transition and also for a self-loop whose activity type does
            // not qualify above.
            trace.TraceInformation("Action #" + intProcessInstanceId.ToString() + "-" + intActivityInstanceId.ToString() + " | Action not in direct loop");

            foreach (int nextActivityId in evaluator.ValidatedChildActivities)
            {
				// Each validated child activity gets new actions with a loop count of 0, inside
				// the current block scope.
				results.AddRange(this.CreateActions(connectedUser, intProcessInstanceId, intProcessId, nextActivityId, assignee, 0, intBlockInstanceId, intParentBlockInstanceId));
			}
            //Evaluation and creation routes next
            foreach (int routeId in evaluator.EvaluateRoutes())
            {
                trace.TraceInformation("Create route activity " + routeId + " after close of action #" + intProcessInstanceId + "-" + intActivityInstanceId);
                try
                {
					// Route activities are created one at a time. A failure on one route does not
					// stop the others.
					results.Add(this.CreateAction(intProcessInstanceId, intProcessId, routeId, assignee, connectedUser, -1, 0, intBlockInstanceId, intParentBlockInstanceId));
                }
                catch (Exception ex)
                {
                    // Every exception from CreateAction is logged as an already existing route and
                    // swallowed, so a route reached by several branches is created only once.
                    trace.TraceInformation("Route activity " + routeId + " already exists after close of action #" + intProcessInstanceId + "-" + intActivityInstanceId);
                    trace.TraceCatch(ex);
                    //Ignore action already created
                }
            }

			//Commit transaction created by CloseAction()
			if (myDataAccess.IsActiveTransaction)
			{
				// Commits whatever transaction is still open, so the new actions are persisted
				// before the caller launches them.
				trace.TraceInformation("Action #" + intProcessInstanceId.ToString() + "-" + intActivityInstanceId.ToString() + " | Action not in direct loop | Commit transaction created by CloseAction()");
				trace.TraceCommitTransaction();
				myDataAccess.CommitTransaction();
			}

			trace.TraceReturnValue(results);

			return results;
		}

		/// <summary>
		/// Runs after an action is closed. It takes one of two paths depending on
		/// ID_EXCEPTION_TYPE, then sends additional notifications. The isSystem parameter is not
		/// read in this method.
		/// </summary>
		private void HandleOnActionClosed(DataRow action, WorkflowUserIdentity connectedUser, bool isSystem = false, WorkflowException workflowException = null)
        {
			var trace = this.GetTrace("HandleOnActionClosed", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("action", action),
new KeyValuePair<string, object>("connectedUser", connectedUser),
new KeyValuePair<string, object>("isSystem", isSystem),
new KeyValuePair<string, object>("workflowException", workflowException)
});
			trace.TraceEnter();

			int intProcessInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
			int intActivityInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
			// A missing assignee gives -1, which is still wrapped into an identity and passed on
			// as the assignee of the next actions.
			int intAssignId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_USER_ASSIGNEE", -1);
            string strExceptionTypeId = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_EXCEPTION_TYPE", null);
            // An empty or null exception type means the action completed normally, so the next
            // steps are evaluated right away.
            if (string.IsNullOrEmpty(strExceptionTypeId))
            {
                // BEGIN Standard flow
                this.ManageActionsOnActionClosed(action, connectedUser, new Selnotec.Workflow.Security.WorkflowUserIdentity(intAssignId, myDataAccess));
				// END Standard flow
            }
            else
            {
				// BEGIN Error management
				int? intSubProcessInstanceId = Selnotec.My.Data.DataAccess.GetNullableInt32FieldValue(action, "ID_SUBPROCESS_INST");
				// ID_EXEC_TYPE "SYNCHR" marks an embedded sub-process that keeps the parent action
				// running, so aborting the parent must also end the child request.
				string strExecution = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_EXEC_TYPE");
                if (intSubProcessInstanceId.HasValue && strExecution == "SYNCHR")
				{
					// The child is closed only while its state is "open", so a child that already
					// finished is left alone.
					if (Selnotec.My.Data.DataAccess.GetStringFieldValue(this.GetRequest(intSubProcessInstanceId.Value), "ID_STATE") == "open")
					{
						trace.TraceInformation("Cancel the embedded sub-request " + intSubProcessInstanceId);
						// The child request is closed with the same exception type and exception
						// as the parent action.
						this.CloseRequest(intSubProcessInstanceId.Value, connectedUser, true, strExceptionTypeId, workflowException, true);
					}
					else
					{
						trace.TraceInformation("The embedded sub-request " + intSubProcessInstanceId + " is already closed");
					}
				}

				// Closing the sub-request can end the parent request too. That is why the state is
				// read again before next actions are planned.
				if (Selnotec.My.Data.DataAccess.GetStringFieldValue(this.GetRequest(intProcessInstanceId), "ID_STATE") == "open")
				{
					trace.TraceInformation("The action has been aborted but the request is still open");
                // Perform post-processing of the cancelled action
                    this.ManageActionsOnActionClosed(action, connectedUser, new Selnotec.Workflow.Security.WorkflowUserIdentity(intAssignId, myDataAccess));
				}
				else
				{
					trace.TraceInformation("The action has been aborted and the request is closed");
				}

				//Commit transaction created by CloseAction()
				if (myDataAccess.IsActiveTransaction)
				{
					// Commits any transaction still open after the error path, before
					// notifications are sent.
					trace.TraceInformation("Action #" + intProcessInstanceId.ToString() + "-" + intActivityInstanceId.ToString() + " | Commit transaction created by CloseAction()");
					trace.TraceCommitTransaction();
					myDataAccess.CommitTransaction();
				}
				// END Error management
			}

			//Additional notifications sent AFTER exception managements
			NotificationsManager.NotificationType notifNotificationType;
            // A null or unknown exception type falls to default and is reported as a normal close.
            // "TIMEOUT" maps to the Overdue notification.
            switch (strExceptionTypeId)
            {
                case "CANCEL":
					notifNotificationType = NotificationsManager.NotificationType.Cancel;
                    break;
                case "ERROR":
					notifNotificationType = NotificationsManager.NotificationType.Error;
                    break;
                case "TIMEOUT":
					notifNotificationType = NotificationsManager.NotificationType.Overdue;
                    break;
                case "ASSIGNMENT_ERROR":
					notifNotificationType = NotificationsManager.NotificationType.ErrorAssign;
                    break;
                default:
					notifNotificationType = NotificationsManager.NotificationType.Closed;
                    break;
            }

			try
            {
				// Notifications use the same data access, so they see the rows written above.
				NotificationsManager notifs = new NotificationsManager(this.Settings, connectedUser, myDataAccess);
				notifs.SendActionAdditionalNotifications(intProcessInstanceId, intActivityInstanceId, notifNotificationType, workflowException);
            }
            catch (WorkflowException workflowNotificationException)
            {
                // Only ErrorSendingNotification is swallowed. Other WorkflowExceptions are
                // rethrown below, and exceptions of any other type are not caught here at all.
                trace.TraceCatch(workflowNotificationException);
                //Errors sending the notifications are ignored. AdditionalNotifications are NOT an error management.
                if (workflowNotificationException.Number != WorkflowException.ExceptionCode.ErrorSendingNotification)
                {
                    trace.TraceThrow(workflowNotificationException);
                    throw;
                }
            }

			trace.TraceReturn();
		}

		/// <summary>
		/// Determines what needs to happen next following the action closure (next actions to launch or request to close).
		/// </summary>
		private void ManageActionsOnActionClosed(System.Data.DataRow action, Selnotec.Workflow.Security.WorkflowUserIdentity connectedUser, Selnotec.Workflow.Security.WorkflowUserIdentity assignee)
        {
			var trace = this.GetTrace("ManageActionsOnActionClosed", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("action", action),
new KeyValuePair<string, object>("connectedUser", connectedUser),
new KeyValuePair<string, object>("assignee", assignee)
});
			trace.TraceEnter();
			System.Collections.Generic.List<int> lstNextActionIds;
			System.Collections.Generic.List<int> lstDirectLoopSystemActionIds;
			// Creating the next actions also commits the active transaction, so launching below
			// starts from committed state.
			lstNextActionIds = this.CreateActionsOnActionClosed(action,connectedUser,assignee, out lstDirectLoopSystemActionIds);
			int intProcessInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            int intActivityInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
			// When any action follows, the request stays open; the request-close check below is
			// not reached.
			if (lstNextActionIds.Count > 0)
			{
				//Direct loops must be revived here AND NOT inside CreateActionsOnActionClosed(), because of nested transactions
				trace.TraceInformation("On close of action #" + intProcessInstanceId + "-" + intActivityInstanceId + ": " + lstNextActionIds.Count + " actions to launch");
				// The direct-loop ids let LaunchActions run a looped system action at once, even
				// when it has a date limit.
				this.LaunchActions(intProcessInstanceId, lstNextActionIds, connectedUser, lstDirectLoopSystemActionIds);
				trace.TraceReturn();
				return;
			}
			trace.TraceInformation("On close of action #" + intProcessInstanceId + "-" + intActivityInstanceId + ": No actions to launch");

			string strExceptionType = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_EXCEPTION_TYPE", null);
			// With no next actions, IsRequestToClose decides whether the request is finished. If
			// not, other actions are still pending and nothing more happens.
			if (this.IsRequestToClose(intProcessInstanceId, intActivityInstanceId, strExceptionType) == false)
			{
				trace.TraceReturn();
				return;
			}
			trace.TraceInformation("On close of action #" + intProcessInstanceId + "-" + intActivityInstanceId + ": Close request");
			// The request is closed as an exception close when the action carried an exception
			// type, with that same type, for example "CANCEL".
			this.CloseRequest(intProcessInstanceId, connectedUser, (strExceptionType != null), strExceptionType, null, true);
			trace.TraceReturn();
        }

		/// <summary>
		/// Launches a batch of actions.
		/// </summary>
		/// <remarks>
		/// Only the system, subprocess and route actions that are open and not started are launched.
		/// </remarks>
		private void LaunchActions(int processInstanceId, System.Collections.Generic.List<int> actionIds, Selnotec.Workflow.Security.WorkflowUserIdentity connectedUser, System.Collections.Generic.List<int> directLoopSystemActionIds = null)
		{
			var trace = this.GetTrace("LaunchActions", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("actionIds", actionIds),
new KeyValuePair<string, object>("connectedUser", connectedUser),
new KeyValuePair<string, object>("directLoopSystemActionIds", directLoopSystemActionIds)
});
			trace.TraceEnter();
			// Both arguments are checked before any query runs; an empty list returns at once with
			// nothing launched.
			if (connectedUser == null)
			{
				var ex = new ArgumentNullException("connectedUser");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (actionIds == null)
			{
				var ex = new ArgumentNullException("actionIds");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (actionIds.Count == 0)
			{
				trace.TraceReturn("No possible actions to launch");
				return;
			}

			// Get the actions that can be launched
			string strActionIds = string.Join(",", actionIds.ConvertAll<string>(x => x.ToString()).ToArray());
			// The ids are joined into the IN list, for example [12, 15] becomes "12,15". The query
			// keeps only open, not started APPLICATION, SUBFLOW or ROUTE actions. APPLICATION
			// actions must have no application type or one of the listed automatic types, so
			// manual and interactive actions in the batch are silently ignored.
			string strQuery = "SELECT PAI.ID_PROCESS_INST,PAI.ID_ACTIVITY_INST,PAI.DATE_LIMIT,PA.ID_ACTIVITY_TYPE, PA.ID_ACTIVITY, PA.SKIP_FIRST_DELAY FROM WFACTIVITY_INST PAI INNER JOIN WFACTIVITY PA ON PAI.ID_PROCESS = PA.ID_PROCESS AND PAI.ID_ACTIVITY = PA.ID_ACTIVITY LEFT JOIN WFAPPLICATION APP ON PA.ID_APPLICATION = APP.ID_APPLICATION WHERE PAI.ID_PROCESS_INST=@ID_PROCESS_INST AND PAI.ID_ACTIVITY_INST IN (" + strActionIds + ") AND PAI.ID_STATE = 'open' AND PAI.ID_SUBSTATE = 'not_running.not_started' AND PA.ID_ACTIVITY_TYPE IN ('APPLICATION','SUBFLOW','ROUTE') AND (  APP.ID_APP_TYPE IS NULL  OR  ( APP.ID_APP_TYPE IS NOT NULL AND APP.ID_APP_TYPE IN ('ASSEMBLY','WEBSERVICE','WEBPROC','WEBPROCASYNC', 'WCFSERVICE')) )";
			Hashtable arguments = new Hashtable();
			arguments["@ID_PROCESS_INST"] = processInstanceId;
			DataSet actions = myDataAccess.ExecuteQuery(strQuery, arguments, "WFACTIVITY_INST");
			// Nothing in the batch can run automatically, for example when every action is manual.
			if (actions.Tables[0].Rows.Count == 0)
			{
				actions.Dispose();
				trace.TraceReturn("No automatic actions found");
				return;
			}

			foreach (DataRow action in actions.Tables[0].Rows)
            {
				int intActivityId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY");
				int intActivityInstanceId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
				string strActivityType = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE");
				// SKIP_FIRST_DELAY defaults to "Y" when missing.
				bool boolSkipFirstDelay = Selnotec.My.Data.DataAccess.GetStringFieldValue(action, "SKIP_FIRST_DELAY", "Y") == "Y";
				try
                {
                    switch (strActivityType)
                    {
                        // A system action with a DATE_LIMIT is left for the scheduler unless it
                        // was not restarted by a direct loop and SKIP_FIRST_DELAY is "Y". Example:
                        // a date limit with SKIP_FIRST_DELAY "Y" runs now on a normal transition.
                        // The same action restarted by a direct loop waits, and so does one with
                        // "N". An action without a date limit always runs now.
                        case "APPLICATION":
                            // Scheduled system actions wait for their date limit, unless the first delay is skipped outside a direct loop
                            if (Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(action, "DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue
								&& !((directLoopSystemActionIds == null || directLoopSystemActionIds.Count == 0 || !directLoopSystemActionIds.Contains(intActivityId)) //Action not restarted by a direct loop
									&& boolSkipFirstDelay))
							{
								break;
							}
							// The state is read again, since an earlier action in this batch may
							// have already started or closed this one.
							if (this.IsActionOpenAndNotStarted(processInstanceId, intActivityInstanceId))
							{
								this.LaunchSystemActionApplication(processInstanceId, intActivityInstanceId, connectedUser);
							}
							break;
						case "SUBFLOW":
							// Sub-process actions are launched with no date-limit check.
							this.LaunchSubProcessAction(processInstanceId, intActivityInstanceId, connectedUser);
							break;
						case "ROUTE":
							DateTime dtmDateLimit = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(action, "DATE_LIMIT", DateTime.MinValue);
							// A route closes itself when it has no date limit or its limit,
							// compared in UTC, has passed. A future limit leaves it open for a
							// later scheduled run.
							if (dtmDateLimit.Equals(DateTime.MinValue) || dtmDateLimit <= DateTime.UtcNow)
							{
								// Automatically close route activities for Schedule or empty for AND activities
								this.CompleteAction(this.GetAction(processInstanceId, intActivityInstanceId), connectedUser, null, true);
							}
							break;
					}
                }
                catch (WorkflowException ex)
                {
                    // A failed launch closes the action as an exception. A missing sub-process
                    // requester maps to "ASSIGNMENT_ERROR"; every other WorkflowException maps to
                    // "ERROR".
                    trace.TraceCatch(ex);
					//ErrorAssign
					var exceptionCode = ex.Number == WorkflowException.ExceptionCode.ErrorSubprocessUserNotRequester
						? "ASSIGNMENT_ERROR"
						: "ERROR";
                    try
                    {
                        // Closing the failed action starts the usual close handling, which may
                        // cancel or close the whole request.
                        this.CloseAction(this.GetAction(processInstanceId, intActivityInstanceId), connectedUser, true, exceptionCode, ex);
						trace.TraceInformation("The action has been cancelled with exceptionTypeId: " + exceptionCode);

						var querySql =
							"SELECT COUNT(*) FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_STATE='closed'";
						// The query reuses the @ID_PROCESS_INST argument. A count of 1 means the
						// request is now closed, so the rest of the batch is dropped.
						if (DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(querySql, arguments, 0), 0) == 1)
						{
							trace.TraceReturn("The request has been aborted.");
							return;
						}
					}
                    catch (WorkflowException ex2)
                    {
                        // An action already closed, for example by an earlier close in this batch,
                        // is skipped and the loop moves on. Any other failure while closing stops
                        // the batch.
                        trace.TraceCatch(ex2);
						//Ignore action already closed
						if (ex2.Number == WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed)
						{
							trace.TraceInformation("ErrorActivityAlreadyClosed exception ignored");
							continue;
						}
						trace.TraceThrow(ex2);
						throw;
					}
                    catch (Exception exc)
                    {
                        trace.TraceCatch(exc);
                        trace.TraceThrow(exc);
                        throw;
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions other than WorkflowException are not turned into an action close;
                    // they stop the batch and propagate.
                    trace.TraceCatch(exc);
                    //No possible cancel (for example not an running application error, meaning no possible cancel)
                    trace.TraceThrow(exc);
                    throw;
                }
            }

			actions.Dispose();
			trace.TraceReturn();
		}

		/// <summary>
		/// Launches an action with a subprocess.
		/// </summary>
		/// <remarks>
		/// The child request is created immediately, before this method returns.
		/// By default, its creation is done within the same transaction as the action used to launch it.
		/// Typically, the batch calling this method is the result of an action closure.
		/// This means that the subprocess is created BEFORE the ID of the last action to close the request are known.
		/// </remarks>
		private void LaunchSubProcessAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
		{
			var trace = this.GetTrace("LaunchSubProcessAction", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
new KeyValuePair<string, object>("connectedUser", connectedUser)
});
			trace.TraceEnter();
			//first, let's do the following:
			//Get the activity instance
			//Get the subprocess from the activity instance.
			//create the subprocess
			//then complete the action
			//Get the activity instance
			string query =
				"SELECT PAI.ID_PROCESS_INST, PAI.ID_ACTIVITY_INST, PAI.ID_USER_ASSIGNEE, PA.SUBPROCESS,PA.SUBPROCESS_VERSION,PA.ID_EXEC_TYPE, PA.ID_PROCESS, PA.ID_ACTIVITY " +
				"FROM WFACTIVITY_INST PAI,WFACTIVITY PA " +
				"WHERE PAI.ID_PROCESS_INST=@ID_PROCESS_INST AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
				"AND PAI.ID_PROCESS=PA.ID_PROCESS AND PAI.ID_ACTIVITY=PA.ID_ACTIVITY";
			Hashtable arguments = new Hashtable();
			arguments["@ID_PROCESS_INST"] = processInstanceId;
			arguments["@ID_ACTIVITY_INST"] = activityInstanceId;
			// One row joins the activity instance with its definition, which gives the sub-process
			// name, version and execution type.
			DataSet dsActivityInstance = myDataAccess.ExecuteQuery(query, arguments, "WFACTIVITY_INST");
			if (dsActivityInstance.Tables[0].Rows.Count == 0)
			{
				dsActivityInstance.Dispose();
				var ex = new InvalidOperationException("The action does not exist.");
				trace.TraceThrow(ex);
				throw ex;
			}
			DataRow activityInstance = dsActivityInstance.Tables[0].Rows[0];
			// The action's assignee becomes the requester of the child request; -1 means no
			// assignee is set.
			int intRequesterId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activityInstance, "ID_USER_ASSIGNEE", -1);
			string executionType = Selnotec.My.Data.DataAccess.GetStringFieldValue(activityInstance, "ID_EXEC_TYPE");
			string subProcessName = Selnotec.My.Data.DataAccess.GetStringFieldValue(activityInstance, "SUBPROCESS");
			int subProcessVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activityInstance, "SUBPROCESS_VERSION", -1);
			dsActivityInstance.Dispose();

			// LaunchActions maps this exception code to "ASSIGNMENT_ERROR" when it closes the
			// action.
			if (intRequesterId.Equals(-1))
			{
				var ex = new WorkflowException(WorkflowException.ExceptionCode.ErrorSubprocessUserNotRequester
					, trace.MethodName, string.Format("An error occurred while starting a sub-process instance: No requester defined for {0} v{1}."
						, subProcessName
						, subProcessVersion));
				trace.TraceThrow(ex);
				throw ex;
			}
			WorkflowUserIdentity requester = new WorkflowUserIdentity(intRequesterId, myDataAccess);
			// The comparison is ordinal and case-sensitive, so only exactly "SYNCHR" is embedded.
			bool blnIsEmbedded = string.Equals(executionType, "SYNCHR", StringComparison.Ordinal);
			if (blnIsEmbedded == true)
			{
				// An embedded action is marked started before the child exists, and it stays
				// running until the child request closes it.
				this.StartActionCore(processInstanceId, activityInstanceId, connectedUser);
			}
			int intReferencedProcessId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activityInstance, "ID_PROCESS");
			int intReferencedActivityId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(activityInstance, "ID_ACTIVITY");
			//Get the subprocess from the activity
			DataRow subProcess;
			try
			{
				// Any failure to resolve the sub-process definition is reported as
				// ErrorSubprocessUnavailable. The version is added to the message only when it is
				// above 0.
				subProcess = ProcessesManager.GetSubProcessActivityProcess(intReferencedProcessId, intReferencedActivityId);
			}
			catch (Exception exc)
			{
				trace.TraceCatch(exc);
				//No need to retrieve Processname and processversion from returned row, if we get here, it's one or the other.
				var ex = new WorkflowException(WorkflowException.ExceptionCode.ErrorSubprocessUnavailable, trace.MethodName, "An error occurred while starting a sub-process instance: The sub-process " + subProcessName + (subProcessVersion > 0 ? " v" + subProcessVersion.ToString() : string.Empty) + " was not found.");
				trace.TraceThrow(ex);
				throw ex;
			}
			//Create the subprocess instance
			int intRequestId = CreateRequest(subProcess, requester, connectedUser, null, activityInstance);
			// Embedded: return with the action still running.
			if (blnIsEmbedded == true)
			{
				trace.TraceReturn(string.Format("Embedded sub request {0} created", intRequestId));
				return;
			}
			//No actions to wait for close from
			this.CompleteAction(this.GetAction(processInstanceId, activityInstanceId), connectedUser, null, true);
			trace.TraceReturn();
		}

		/// <summary>
		/// Runs an automatic application action. It prepares the action data and context, marks the
		/// action started, runs the executor, then completes the action with the executor's
		/// results. Exceptions propagate to the caller, which closes the action as an error.
		/// </summary>
		private void LaunchSystemActionApplication(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
        {
			var trace = this.GetTrace("LaunchSystemActionApplication", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
new KeyValuePair<string, object>("connectedUser", connectedUser)
});
			trace.TraceEnter();

			//prepare the variable context
			InitializeActionDataset(processInstanceId, activityInstanceId ,new WorkflowUserIdentity(connectedUser.UserId, myDataAccess));
            DataSet processContext = this.GetActionContext(processInstanceId, activityInstanceId, connectedUser);
            //Set status to started
            this.StartActionCore(processInstanceId, activityInstanceId, connectedUser);
            ActionApplicationExecutor executor = new ActionApplicationExecutor(this.Settings, myDataAccess, processInstanceId, activityInstanceId);
            DataSet results = executor.Execute(processContext);
            if (processContext != null)
            {
                CompleteAction(GetAction(processInstanceId, activityInstanceId), connectedUser, results, true);
            }

			trace.TraceReturn();
		}

		/// <summary>
		/// Public entry to rerun an action. The user must be allowed to restart it, based on the
		/// system-activities timeout setting. Otherwise InvalidOperationException is thrown.
		/// </summary>
		public void RestartAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
        {
			var trace = this.GetTrace("RestartAction", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
new KeyValuePair<string, object>("connectedUser", connectedUser)
});
			trace.TraceEnter();

			if (!connectedUser.CanRestartAction(processInstanceId, activityInstanceId, Settings.EngineServiceSystemActivitiesTimeOut))
            {
				var ex = new InvalidOperationException( "Action restart not authorized.");
				trace.TraceThrow(ex);
				throw ex;
            }

            // The action is reset with no date limit, then relaunched through LaunchActions. Only
            // automatic actions that pass its filter run again; a reset manual action just waits
            // as open and not started.
            ResetAction(processInstanceId, activityInstanceId);
            //Launch the action 
            this.LaunchActions(processInstanceId, new List<int>() { activityInstanceId }, connectedUser);

			trace.TraceReturn();
		}

		/// <summary>
		/// Resets an action into its start.
		/// </summary>
		/// <param name="processInstanceId">The request id</param>
		/// <param name="activityInstanceId">The action id</param>
		private void ResetAction(int processInstanceId, int activityInstanceId, System.Nullable<System.DateTime> dateLimit = default, bool isIncrementDirectLoopCount = false)
        {
			// Puts an action back to open and not started, clearing its start, close and
			// real-assignee fields and every application error field. The direct-loop path passes
			// a new date limit and increments DIRECT_LOOP_COUNT.
			var trace = this.GetTrace("ResetAction", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
new KeyValuePair<string, object>("dateLimit", dateLimit),
new KeyValuePair<string, object>("isIncrementDirectLoopCount", isIncrementDirectLoopCount)
});
			trace.TraceEnter();
	        // BeginTransaction reports whether a new transaction was started. When a caller
	        // already holds one, this method neither commits nor rolls back, and ownership stays
	        // with that caller.
	        bool blnIsStartingTransaction = myDataAccess.BeginTransaction();
			trace.TraceBeginTransaction(blnIsStartingTransaction);
			// lock request
            try
            {
                // The request is locked before the update so concurrent work on the same request
                // is held off inside this transaction.
                AcquireRequestLock(processInstanceId, activityInstanceId, blnIsStartingTransaction);
                Hashtable arguments = new Hashtable();
                arguments["@ID_PROCESS_INST"] = processInstanceId;
                arguments["@ID_ACTIVITY_INST"] = activityInstanceId;
                arguments["@ID_STATE"] = "open";
                arguments["@ID_SUBSTATE"] = "not_running.not_started";
                arguments["@DATE_UPDATE"] = DateTime.UtcNow;
                arguments["@DATE_STATE_UPDATE"] = DateTime.UtcNow;
                arguments["@DATE_START"] = DBNull.Value;
                arguments["@DATE_CLOSE"] = DBNull.Value;
                // DATE_LIMIT is cleared unless a date limit is supplied. RestartAction passes
                // none, so a restarted action has no limit.
                arguments["@DATE_LIMIT"] = DBNull.Value;
                arguments["@ID_USER_ASSIGNEE_REAL"] = DBNull.Value;
                arguments["@ID_EXCEPTION_TYPE"] = DBNull.Value;
                arguments["@APP_ERROR_CODE"] = DBNull.Value;
                arguments["@APP_ERROR_MSG"] = DBNull.Value;
                arguments["@APP_ERROR_SOURCE"] = DBNull.Value;
                arguments["@APP_ERROR_NUMBER"] = DBNull.Value;
                // The pattern match fails on a null Nullable<DateTime>, so a missing dateLimit
                // keeps DBNull.
                if (dateLimit is DateTime dateLimitValue)
                {
                    arguments["@DATE_LIMIT"] = dateLimitValue;
                }

                // reset the action
                var sql = "UPDATE WFACTIVITY_INST SET "
                        + "  ID_STATE=@ID_STATE, "
                        + "  ID_SUBSTATE=@ID_SUBSTATE, "
                        + "  DATE_UPDATE=@DATE_UPDATE, "
                        + "  DATE_STATE_UPDATE=@DATE_STATE_UPDATE, "
                        + "  DATE_START=@DATE_START, "
                        + "  DATE_CLOSE=@DATE_CLOSE, "
                        + "  DATE_LIMIT=@DATE_LIMIT, "
                        + "  ID_USER_ASSIGNEE_REAL=@ID_USER_ASSIGNEE_REAL, "
                        + "  ID_EXCEPTION_TYPE=@ID_EXCEPTION_TYPE, "
                        + "  APP_ERROR_CODE=@APP_ERROR_CODE, "
                        + "  APP_ERROR_MSG=@APP_ERROR_MSG, "
                        + "  APP_ERROR_SOURCE=@APP_ERROR_SOURCE, "
                        + "  APP_ERROR_NUMBER=@APP_ERROR_NUMBER "
                        + (isIncrementDirectLoopCount == true ? ", DIRECT_LOOP_COUNT=DIRECT_LOOP_COUNT+1 " : string.Empty)
                        + "WHERE ID_PROCESS_INST=@ID_PROCESS_INST "
                        + "  AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";

                this.myDataAccess.ExecuteNonQuery(sql, arguments);
                // Commits only a transaction this method started itself.
                if (blnIsStartingTransaction)
                {
					trace.TraceCommitTransaction();
					this.myDataAccess.CommitTransaction();
                }
            }
			catch (Exception ex)
			{
				trace.TraceCatch(ex);
				// On failure a transaction started here is rolled back. An outer transaction is
				// left for its owner to roll back.
				if (blnIsStartingTransaction)
				{
					trace.TraceRollbackTransaction();
					this.myDataAccess.RollbackTransaction();
				}
				trace.TraceThrow(ex);
				throw;
			}

			trace.TraceReturn();
        }

		/// <summary>
		/// Run the scheduled for system action
		/// </summary> 
		private void RunScheduledSystemAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
        {
			var trace = this.GetTrace("RunScheduledSystemAction", new List<KeyValuePair<string, object>>(){
new KeyValuePair<string, object>("processInstanceId", processInstanceId),
new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
new KeyValuePair<string, object>("connectedUser", connectedUser)
});
			trace.TraceEnter();
			// Called for a system action whose date limit has come. It runs the application and
			// turns a WorkflowException into an "ERROR" close of the action.
			try
            {
				this.LaunchSystemActionApplication(processInstanceId, activityInstanceId, connectedUser);
            }
            catch (WorkflowException ex)
            {
				trace.TraceCatch(ex);
				// Unlike LaunchActions, every WorkflowException here is closed as "ERROR",
				// including a missing requester.
				try
                {
                   //ErrorAssign not applicable in this case
                    this.CloseAction(this.GetAction(processInstanceId, activityInstanceId), connectedUser, true, "ERROR", ex);
					trace.TraceInformation("The action #" + processInstanceId + "-" + activityInstanceId + " has been cancelled with exceptionTypeId: " + "ERROR");
                }
                catch (WorkflowException ex2)
                {
					// If the action was closed in the meantime, the close error is ignored and the
					// method returns normally. Other close failures propagate.
					trace.TraceCatch(ex2);
					//Ignore action already closed
					if (ex2.Number == WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed)
					{
						trace.TraceInformation("ErrorActivityAlreadyClosed exception ignored");
						trace.TraceReturn();
						return;
					}
					trace.TraceThrow(ex2);
					throw;
				}
                catch (Exception exc)
                {
					trace.TraceCatch(exc);
					trace.TraceThrow(exc);
                    throw;
                }
            }
            catch (Exception exc)
            {
				// Exceptions that are not WorkflowExceptions leave the action as it is and
				// propagate to the caller.
				trace.TraceCatch(exc);
                //No possible cancel
				trace.TraceThrow(exc);
                throw;
            }

			trace.TraceReturn();
		}

		#endregion

	}
}
