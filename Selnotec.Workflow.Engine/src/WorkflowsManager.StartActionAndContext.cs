/*
 * Runs scheduled system actions, starts actions, and builds action context datasets for the
 * workflow manager. RunScheduledSystemActions reads pending actions while holding the shared mutex
 * Mut. It claims each action by adding a "process-activity" key to
 * ScheduledSystemActionsInProgress and raising scheduledSystemActionsCounter, runs it without the
 * mutex, and gives the claim back in a finally block. StartAction and the StartInteractiveAction
 * overloads check the user's permission and end in StartActionCore, which marks the
 * WFACTIVITY_INST row open/running inside a transaction. The GetActionContext overloads all reach
 * the id-based version, which fills a session row and one parameter row per activity parameter
 * from mapped data, macros or scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using DalviVio.My.Data;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
  #region Partial Class WorkflowsManager

	  public partial class WorkflowsManager
	  {

		  #region Public Methods


		  /// <summary>
		  /// Executes all scheduled system actions referenced in the scheduled action trigger table (WFACTIVITY_SCHEDULED).
		  /// </summary>
		  /// <exception cref="WorkflowException">Scheduled system actions execution error.</exception>
		  /// <exception cref="ArgumentNullException">connectedUser is null.</exception>
		  /// <exception cref="UnauthorizedAccessException">Current user is not authorized to run scheduled system actions.</exception>
		  public IEnumerable<KeyValuePair<string, Exception>> RunScheduledSystemActions(WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("RunScheduledSystemActions", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
if (connectedUser == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(connectedUser));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }

			  // Permission is checked before any shared state is touched, so a refused user never
			  // takes the mutex.
			  if (!connectedUser.CanRunScheduledSystemActions())
			  {
				  var unauthorizedAccessException = new UnauthorizedAccessException("Scheduled system actions start not authorized.");
				  trace.TraceThrow(unauthorizedAccessException);
				  throw unauthorizedAccessException;
			  }
			  
			  // Failures are gathered per action instead of thrown, so one failing action does not
			  // stop the rest of the batch; the list is empty when nothing failed or the limit was
			  // already reached.
			  var errors = new List<KeyValuePair<string, Exception>>(); // Init errors list

			  // The counter and the in-progress set are only read or changed while Mut is held,
			  // and every path from a WaitOne reaches exactly one ReleaseMutex.
			  Mut.WaitOne(); // Synchronization with mutex

			  // Early exit before querying: with a limit of 5 and 5 actions already claimed by
			  // other calls, this call returns an empty list at once.
			  if (scheduledSystemActionsCounter >= Settings.EngineServiceMaxScheduledSystemActions)
			  {
				  Mut.ReleaseMutex(); // Exit synchronization with mutex
				  
				  // Return empty error list
				  trace.TraceInformation($"Maximum concurrent scheduled system actions have been reached.");
				  trace.TraceReturnValue(errors);
				  return errors;
			  }
			  
			  DataSet scheduledSystemActionsToPerform;
			  // The query also runs under the mutex; the catch releases it before rethrowing so a
			  // database error cannot leave the mutex held.
			  try
			  {
				  scheduledSystemActionsToPerform = GetScheduledSystemActionsToRun(); // Get system actions to start
				  Mut.ReleaseMutex(); // Exit synchronization with mutex
			  }
			  catch (Exception exception)
			  {
				  trace.TraceCatch(exception);
				  Mut.ReleaseMutex(); // Exit synchronization with mutex
				  trace.TraceThrow(exception);
				  throw;
			  }
			  
			  trace.TraceInformation($"systemActions count: {scheduledSystemActionsToPerform.Tables[0].Rows.Count}");

			  foreach (DataRow scheduledSystemActionToPerform in scheduledSystemActionsToPerform.Tables[0].Rows) // For each system action to start
			  {
				  // Marks whether this iteration claimed a slot, so the finally block only gives
				  // back a slot that was really taken; skipped, refused or duplicate actions leave
				  // the counter untouched.
				  var syncIsOk = false; // Custom synchronization with mutex variable
				  
				  var processInstanceId = DataAccess.GetInt32FieldValue(scheduledSystemActionToPerform, "ID_PROCESS_INST");
				  var newActivityInstanceId = DataAccess.GetInt32FieldValue(scheduledSystemActionToPerform, "ID_ACTIVITY_INST");
				  
				  try
				  {
				  	// Rows read earlier may no longer be pending, so each action's state is
				  	// checked again just before it is claimed.
				  	if (IsActionOpenAndNotStarted(processInstanceId, newActivityInstanceId)) // If system action is open and not started
					  {
			  			Mut.WaitOne(); // Synchronization with mutex

			  			// Checked again because other calls may have claimed slots since the first
			  			// check; break leaves the remaining rows for a later run, and the finally
			  			// block runs with syncIsOk still false.
			  			if (scheduledSystemActionsCounter >= Settings.EngineServiceMaxScheduledSystemActions)
			  			{
			  				Mut.ReleaseMutex(); // Exit synchronization with mutex
			  				trace.TraceInformation($"Maximum concurrent scheduled system actions have been reached.");
			  				break;
			  			}

			  			//  If action has already been started, we do not start it again.
			  			if (ScheduledSystemActionsInProgress.Contains($"{processInstanceId}-{newActivityInstanceId}"))
						{
							Mut.ReleaseMutex(); // Exit synchronization with mutex
				  			trace.TraceInformation($"The action #{processInstanceId}-{newActivityInstanceId} has already been started.");
				  			continue;
						}
			  			
			  			// The key joins both ids, e.g. process 12 and activity 34 give "12-34";
			  			// the same string is removed in the finally block.
			  			ScheduledSystemActionsInProgress.Add($"{processInstanceId}-{newActivityInstanceId}");
			  			scheduledSystemActionsCounter++;

			  			trace.TraceInformation($"Action #{processInstanceId}-{newActivityInstanceId} added to the scheduled system actions in progress list.");
			  			trace.TraceInformation($"ScheduledSystemActionsInProgress.Count: {ScheduledSystemActionsInProgress.Count} | scheduledSystemActionsCounter: {scheduledSystemActionsCounter}");
			  			
			  			// The mutex is released before the action runs so a long action does not
			  			// block other calls from claiming theirs.
			  			Mut.ReleaseMutex(); // Exit synchronization with mutex
			  			syncIsOk = true;
						
						// Any exception thrown here is caught below and recorded against this
						// action, and the loop moves on to the next row.
						RunScheduledSystemAction(processInstanceId, newActivityInstanceId, connectedUser); // Start system action
									  
						trace.TraceInformation($"System action #{processInstanceId}-{newActivityInstanceId} start completed.");
					} 
				  	else
				  	{
				  		trace.TraceInformation($"The system action #{processInstanceId}-{newActivityInstanceId} has already been started or completed.");	
				  	}
				  }
				  catch (WorkflowException exception)
				  {
					  trace.TraceCatch(exception);
					  // Only record the exception if it is not a "This action has already been closed by another thread" error.
					  if (exception.Number != WorkflowException.ExceptionCode.ErrorActivityAlreadyClosed)
					  {
						  // The key names the method and the action ids so the caller can tell
						  // which action failed.
						  errors.Add(new KeyValuePair<string, Exception>($"RunScheduledSystemActions | Action #{processInstanceId}-{newActivityInstanceId}", exception));  
					  }
				  }
				  catch (Exception exception)
				  {
					  trace.TraceCatch(exception);
					  errors.Add(new KeyValuePair<string, Exception>($"RunScheduledSystemActions | Action #{processInstanceId}-{newActivityInstanceId}", exception));
				  }
				  finally
				  {
					  // Undoes exactly what was done at the claim: the counter is decremented and
					  // the key removed, under the mutex, whether the action succeeded or threw.
					  if (syncIsOk)
					  {
						  // Free resources by action
						  Mut.WaitOne(); // Synchronization with mutex
						  
						  scheduledSystemActionsCounter--;
						  ScheduledSystemActionsInProgress.Remove($"{processInstanceId}-{newActivityInstanceId}");
						  
						  trace.TraceInformation($"Action #{processInstanceId}-{newActivityInstanceId} is removed from the scheduled system actions in progress list.");
						  trace.TraceInformation($"ScheduledSystemActionsInProgress.Count: {ScheduledSystemActionsInProgress.Count} | scheduledSystemActionsCounter: {scheduledSystemActionsCounter}");
						  
						  Mut.ReleaseMutex(); // Exit synchronization with mutex
					  }
				  }
			  } // Next scheduled system action
			  
			  // Reached after the loop ends normally or by break, since every per-action exception
			  // is caught inside the loop.
			  scheduledSystemActionsToPerform.Dispose(); // Free resources

			  trace.TraceReturnValue(errors);
			  return errors;
		  }
		  
		  #endregion Public Methods



		  #region Private Methods

	
		  /// <summary>
		  /// Sends the notifications for a newly created action, chosen by the flags and the
		  /// assignment type; the order matters because an automatic system assignment returns
		  /// before the additional and error notifications.
		  /// </summary>
		  private void SendNewActionNotifications(int processInstanceId, int newActivityInstanceId, WorkflowUserIdentity connectedUser, bool isNotifyPullOrToAssign, bool isNotifyToDo, string assignType, int userIdAssigneeDb, bool isAssignmentError)
		  {
TraceMethod trace = GetTrace("SendNewActionNotifications", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(newActivityInstanceId), newActivityInstanceId),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
				  new KeyValuePair<string, object>(nameof(isNotifyPullOrToAssign), isNotifyPullOrToAssign),
				  new KeyValuePair<string, object>(nameof(isNotifyToDo), isNotifyToDo),
				  new KeyValuePair<string, object>(nameof(assignType), assignType),
				  new KeyValuePair<string, object>(nameof(userIdAssigneeDb), userIdAssigneeDb),
				  new KeyValuePair<string, object>(nameof(isAssignmentError), isAssignmentError),
			  });
trace.TraceEnter();
			  
			  // A new NotificationsManager is built per call, sharing this manager's settings and
			  // data access.
			  var myNotificationsManager = new NotificationsManager(Settings, connectedUser, myDataAccess); // Init notification manager
			  

			  if (isNotifyPullOrToAssign) // Action assignment
			  {
				  // Send action self service assignment notifications
				  myNotificationsManager.SendActionSelfServiceAssignmentNotifications(processInstanceId, newActivityInstanceId, NotificationsManager.NotificationType.Assign);
			  }
			  
			  if (isNotifyToDo)
			  {
				  // Send action assignment notification
				  myNotificationsManager.SendActionAssignmentNotification(processInstanceId, newActivityInstanceId, false);
			  }
			  
			  // An automatic system assignment gets only the self-service and to-do notifications
			  // above; nothing after this point is sent.
			  if (assignType == "PUSH_AUTO_SYSTEM")
			  {
				  trace.TraceReturn();
				  return;
			  }
			  // Additional notifications are skipped only for a manual push with no assignee:
			  // "PUSH_MANUAL" with userIdAssigneeDb 0 sends nothing here, while the same type with
			  // assignee 7 sends them.
			  if (assignType.IndexOf("PUSH_MANUAL", StringComparison.Ordinal) == -1 || userIdAssigneeDb > 0)
			  {
				  // Send additional notifications
				  myNotificationsManager.SendActionAdditionalNotifications(processInstanceId, newActivityInstanceId, NotificationsManager.NotificationType.Assign, null);
			  }

			  // Error notifications are sent on top of, not instead of, the ones above.
			  if (isAssignmentError)
			  {
				  // Send additional notifications (on error)
				  myNotificationsManager.SendActionAdditionalNotifications(processInstanceId, newActivityInstanceId, NotificationsManager.NotificationType.ErrorAssign, null);
			  }
			  
			  trace.TraceReturn();
		  }

		  #endregion Private Methods

		  


		  #region Forward: SelfService



		  #region Public Methods
		  
		  /// <summary>
		  /// Starts the action (running state) by explicitly setting its state.
		  /// </summary>
		  /// <exception cref="ArgumentNullException">connectedUser is null</exception>
		  /// <exception cref="InvalidOperationException">The user is not authorized to start the action.</exception>
		  public void StartAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartAction", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
if (connectedUser == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(connectedUser));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }

			  // The permission check uses the data protection lock timeout from settings; a
			  // refusal is reported as InvalidOperationException here, unlike the
			  // UnauthorizedAccessException of the scheduled path.
			  if (!connectedUser.CanStartAction(processInstanceId, activityInstanceId, Settings.EngineDataProtectionLockTimeout))
			  {
				  var invalidOperationException = new InvalidOperationException("Action start not authorized.");
				  trace.TraceThrow(invalidOperationException);
				  throw invalidOperationException;
			  }

			  // All database work is done in StartActionCore, which other private paths also call
			  // once their own checks are done.
			  StartActionCore(processInstanceId, activityInstanceId, connectedUser);
			  
			  trace.TraceReturn();
		  }

		  #endregion Public Methods



		  #region Private Methods

		  /// <summary>
		  /// Marks one action as started: state open, substate running, start and update dates set,
		  /// and the real assignee set to the user's delegated id.
		  /// </summary>
		  private void StartActionCore(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartActionCore", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
// Checked here as well because StartInteractiveActionCore reaches this method directly, and the
// user's DelegatedUserId is read below.
if (connectedUser == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(connectedUser));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }

			  // Only when this flag is true does this method request the lock, commit or roll
			  // back; otherwise those steps are left to the transaction already open.
			  var isInTransaction = myDataAccess.BeginTransaction();
			  trace.TraceBeginTransaction(isInTransaction);
			  
			  // The select lists the key columns plus every column changed below, and the same
			  // text is passed to CreateAdapter later to write the changes back.
			  const string query = @"SELECT ID_PROCESS_INST, ID_ACTIVITY_INST, ID_STATE, ID_SUBSTATE, DATE_UPDATE, DATE_STATE_UPDATE, DATE_START, ID_USER_ASSIGNEE_REAL FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";

			  var queryParameters = new Hashtable {{"@ID_PROCESS_INST", processInstanceId}, {"@ID_ACTIVITY_INST", activityInstanceId}};

			  try
			  {
				  // The lock is requested before the read so the row read and its update happen
				  // under it.
				  AcquireRequestLock(processInstanceId, activityInstanceId: activityInstanceId, isAcquireLock: isInTransaction); // Get a lock on the database
				  var actionsToStartDataSet = myDataAccess.ExecuteQuery(query, queryParameters, "WFACTIVITY_INST"); // Get the actions to start

				  // Assumes the action exists; if no row matches, indexing the first row throws
				  // and the catch rolls back and rethrows.
				  var actionToStart = actionsToStartDataSet.Tables["WFACTIVITY_INST"].Rows[0];

				  // The three dates come from separate DateTime.UtcNow calls, so they are UTC and
				  // can differ by a few ticks.
				  actionToStart["ID_STATE"] = "open";
				  actionToStart["ID_SUBSTATE"] = "running";
				  actionToStart["DATE_UPDATE"] = DateTime.UtcNow;
				  actionToStart["DATE_STATE_UPDATE"] = DateTime.UtcNow;
				  actionToStart["DATE_START"] = DateTime.UtcNow;
				  actionToStart["ID_USER_ASSIGNEE_REAL"] = connectedUser.DelegatedUserId;
				  
				  myDataAccess.ExecuteUpdates(myDataAccess.CreateAdapter(query, true), actionsToStartDataSet, "WFACTIVITY_INST"); // Update database
				  
				  if (isInTransaction)
				  {
					  trace.TraceCommitTransaction();
					  myDataAccess.CommitTransaction();
				  }

				  actionsToStartDataSet.Dispose(); // Free the resources
			  }
			  catch(Exception exception)
			  {
				  trace.TraceCatch(exception);
				  // A rollback happens only if this method opened the transaction; throw keeps the
				  // original stack trace.
				  if (isInTransaction)
				  {
					  trace.TraceRollbackTransaction();
					  myDataAccess.RollbackTransaction();
				  }

				  trace.TraceCatch(exception);
				  throw;
			  }
			  
			  trace.TraceReturn();
		  }

		  #endregion Private Methods



		  
		  #region Forward: Interactive Actions



		  #region Public Methods
		  
		  public void StartInteractiveAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartInteractiveAction", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
// Resolves the action row by its ids, then follows the same checks as the DataRow overload.
DataRow action = GetAction(processInstanceId, activityInstanceId);
			  StartInteractiveAction(action, connectedUser);
			  
			  trace.TraceReturn();
		  }

		  public void StartInteractiveAction(string threadIndex, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartInteractiveAction", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(threadIndex), threadIndex),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
// Resolves the action row from its thread index, then follows the same checks as the DataRow
// overload.
DataRow action = GetAction(threadIndex);
			  StartInteractiveAction(action, connectedUser);
			  
			  trace.TraceReturn();
		  }

		  public void StartInteractiveAction(DataRow action, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartInteractiveAction", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(action), action),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
			  // The permission check here works on the row itself, using the same lock timeout
			  // setting as StartAction.
			  if (!connectedUser.CanStartAction(action, Settings.EngineDataProtectionLockTimeout))
			  {
				  var invalidOperationException = new InvalidOperationException("The user is not authorized to start the action.");
				  trace.TraceThrow(invalidOperationException);
				  throw invalidOperationException;
			  }

			  // The permission check above is the only gate; the core method does not check rights
			  // again.
			  StartInteractiveActionCore(action, connectedUser);
			  
			  trace.TraceReturn();
		  }

		  #endregion Public Methods



		  #region Private Methods

		  /// <summary>
		  /// Prepares an action for interactive work before marking it started: data actions get
		  /// their dataset and data locks, manual actions are taken over by the user if needed.
		  /// </summary>
		  private void StartInteractiveActionCore(DataRow action, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("StartInteractiveActionCore", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(action), action),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
			  var processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
			  var activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");
			  // Nullable because an action may have no assignee; null is then treated as different
			  // from the user below.
			  var actionAssigneeId = DataAccess.GetNullableInt32FieldValue(action, "ID_USER_ASSIGNEE");

			  // For ADMIN action types, the user starts an action from his To-do mailbox
			  if (DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE", string.Empty) != "MANUAL") // NOT admin action
			  {
				  // A missing type reads as an empty string, so it takes this non-manual path; the
				  // dataset is initialized before the locks are tried.
				  InitializeActionDataset(processInstanceId, activityInstanceId, connectedUser);

				  // If another holder owns some of the data, the returned node instance ids are
				  // used to build the exception and the action is not started.
				  if (!TryCreateActionDataLocks(action, connectedUser, out var existingNodeInstIDs))
				  {
					  throw GetActionDataLocksException(existingNodeInstIDs, connectedUser);
				  }
			  }
			  else // Manual activity
			  {
				  // An unassigned action (null assignee) or one assigned to someone else is
				  // assigned to the connected user first, passing that user for both user
				  // arguments.
				  if (actionAssigneeId != connectedUser.UserId)
				  {
					  AssignAction(processInstanceId, activityInstanceId, connectedUser, connectedUser);
				  }
			  }

			  // Update the action properties
			  StartActionCore(processInstanceId, activityInstanceId, connectedUser);
			  
			  trace.TraceReturn();
		  }

		  /// <summary>
		  /// Sets one date column of an action row, inside its own transaction when none is open,
		  /// using the same lock pattern as StartActionCore.
		  /// </summary>
		  private void UpdateActionDateField(int processInstanceId, int activityInstanceId, string fieldName, DateTime fieldValue)
		  {
TraceMethod trace = GetTrace("UpdateActionDateField", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
				  new KeyValuePair<string, object>(nameof(fieldValue), fieldValue),
			  });
trace.TraceEnter();
			  // Start transaction if not already in one
			  var isInTransaction = myDataAccess.BeginTransaction();
			  trace.TraceBeginTransaction(isInTransaction);

			  try
			  {
				  // The name is validated after the lock inside the try, so a bad name throws
				  // through the catch and rolls back any transaction opened here.
				  AcquireRequestLock(processInstanceId, activityInstanceId: activityInstanceId, isAcquireLock: isInTransaction); // Get a lock on the database
				  // The field name is part of the SQL text, so it must be a plain column identifier
				  if (fieldName == null || !Regex.IsMatch(fieldName, "^[A-Za-z_][A-Za-z0-9_]*$"))
				  {
					  throw new ArgumentException("Invalid field name.", nameof(fieldName));
				  }

				  // For "DATE_START" this gives UPDATE WFACTIVITY_INST SET DATE_START=@DATE_START
				  // WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST.
				  var query = "UPDATE WFACTIVITY_INST SET " + fieldName + "=@" + fieldName + " WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST";

				  // The value parameter is named after the column so it matches the placeholder
				  // built in the query text.
				  var queryParameters = new Hashtable {{"@" + fieldName, fieldValue}, {"@ID_PROCESS_INST", processInstanceId}, {"@ID_ACTIVITY_INST", activityInstanceId}};

				  myDataAccess.ExecuteNonQuery(query, queryParameters);

				  if (isInTransaction)
				  {
					  trace.TraceCommitTransaction();
					  myDataAccess.CommitTransaction();
				  }
			  }
			  catch (Exception exception)
			  {
				  trace.TraceCatch(exception);

				  // Validate if transaction is active
				  if (isInTransaction)
				  {
					  trace.TraceRollbackTransaction();
					  myDataAccess.RollbackTransaction();
				  }

				  trace.TraceThrow(exception);
				  throw;
			  }
			  
			  trace.TraceReturn();
		  }
		  
		  #endregion Private Methods

		  #endregion Forward: Interactive Actions



		  #region Forward: Contexts



		  #region Public Methods
		  
		  /// <summary>
		  /// Returns the action context with all parameters values.
		  /// </summary>
		  /// <exception cref="ArgumentNullException">connectedUser is null</exception>
		  public DataSet GetActionContext(int processInstanceId, int activityInstanceId, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("GetActionContext", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
				  new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
if (connectedUser == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(connectedUser));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }
			  // The empty context supplies the session and parameter tables filled below.
			  var contextDataset = ContextHelper.GetEmptyContext();

			  // Fill Session
			  var sessionRow = contextDataset.Tables["session"].NewRow();
			  // The session row is added before any lookup, so even an empty result carries the
			  // action's ids.
			  sessionRow["processInstanceId"] = processInstanceId;
			  sessionRow["activityInstanceId"] = activityInstanceId;
			  contextDataset.Tables["session"].Rows.Add(sessionRow);

			  // Joins the action instance to its activity's parameter definitions; the left join
			  // adds the data type of the mapped data, which stays null for parameters with no
			  // ID_RELDATA.
			  const string query = @"SELECT AR.*, RD.ID_DATATYPE 
									FROM WFACTIVITY_INST AI, 
										 WFACTIVITY_PARAM AR 
									LEFT JOIN WFRELDATA RD ON AR.ID_RELDATA = RD.ID_RELDATA
									WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST AND 
										  AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND 
										  AI.ID_PROCESS=AR.ID_PROCESS AND 										          
										  AI.ID_ACTIVITY=AR.ID_ACTIVITY";

			  // These parameters are reused later for the mapped data query, which needs the same
			  // two ids.
			  var queryParameters = new Hashtable {{"@ID_PROCESS_INST", processInstanceId}, {"@ID_ACTIVITY_INST", activityInstanceId}};
			  var dataSet = myDataAccess.ExecuteQuery(query, queryParameters, "WFACTIVITY_PARAM");

			  // Test activity exists
			  if (dataSet.Tables[0].Rows.Count == 0)
			  {
				  trace.TraceReturnValue(contextDataset);
				  return contextDataset;
			  }

			  // One scripting engine serves every parameter of this action, for macros and
			  // expressions alike.
			  var actionScriptingEngine = new ActionScriptingEngine(Settings, myDataAccess, connectedUser, processInstanceId, activityInstanceId, true);

			  foreach (DataRow parameterRow in dataSet.Tables[0].Rows)
			  {
				  var paramName = DataAccess.GetStringFieldValue(parameterRow, "PARAM");
				  var paramDirection = DataAccess.GetStringFieldValue(parameterRow, "DIRECTION");
				  
				  var paramMapTo = DataAccess.GetStringFieldValue(parameterRow, "MAPTO");
				  // A null ID_RELDATA reads as -1.
				  var paramReldataId = DataAccess.GetInt32FieldValue(parameterRow, "ID_RELDATA", -1);
				  var paramReldataIdDefault = DataAccess.GetNullableInt32FieldValue(parameterRow, "ID_RELDATA_DEFAULT");
				  
				  // Only MAPTO "RELDATA" counts as mapped; those parameters take their data type
				  // from the join.
				  var paramIsMapToData = paramMapTo.Equals("RELDATA");

				  var paramTextIsScript = DataAccess.GetStringFieldValue(parameterRow, "PARAM_LANG");
				  // A non-empty PARAM_LANG means the text is an expression; its value is handed to
				  // the evaluator with the text.
				  var isScript = !string.IsNullOrEmpty(paramTextIsScript);
				  
				  var paramTextValue = DataAccess.GetStringFieldValue(parameterRow, "VALUE_TEXT");
				  var paramDatatype = DataAccess.GetStringFieldValue(parameterRow, "ID_DATATYPE");
				  
				  var contextRow = contextDataset.Tables["parameter"].NewRow();
				  contextRow["name"] = paramName;
				  contextRow["direction"] = paramDirection;

				  trace.TraceInformation($"{paramName}: {paramDirection}: Is mapto data: {paramIsMapToData} with dataType: {paramDatatype}");

				  // Starts true only for mapped parameters; the INOUT case below can turn it off
				  // to use the default text instead.
				  var valueExists = false;
				  if (paramIsMapToData)
				  {
					  contextRow["dataType"] = paramDatatype;
					  valueExists = true;
				  }
				  // OUT parameters are added with name, direction and any mapped type but no
				  // value; INOUT may swap in a default data id or a default text; IN and other
				  // values keep the flags above.
				  switch (paramDirection)
				  {
					  case "OUT":
						  trace.TraceInformation($"{paramName}: {paramDirection}: no need to retrieve a value");

						  contextDataset.Tables["parameter"].Rows.Add(contextRow);
						  continue;
					  case "INOUT":
						  // Test default value mapto
						  if (paramReldataIdDefault != null)
						  {
							  trace.TraceInformation($"{paramName}: {paramDirection}: A default data value is defined");
							  // Example: an INOUT parameter mapped to data 4 with default data 9
							  // reads data 9; for an unmapped parameter this id is never used.
							  paramReldataId = paramReldataIdDefault.Value;
						  }
						  // Test default value text
						  else if(!string.IsNullOrEmpty(paramTextValue))
						  {
							  trace.TraceInformation($"{paramName}: {paramDirection}: A default text value is defined");
							  // Ignore mapto, a default value is defined
							  valueExists = false;
						  }

						  break;
				  }

				  // Text path: no mapping, or mapping overridden by default text.
				  if (!valueExists) // Data mapto processing ignored
				  {
					  // With neither mapping nor text, the row carries a data type (TEXT if none)
					  // but no value.
					  if (string.IsNullOrEmpty(paramTextValue)) // No text value defined
					  {
						  trace.TraceInformation($"{paramName}: {paramDirection}: No mapto data and no text value");

						  // Ensure the data type is defined
						  if (contextRow["dataType"] == DBNull.Value)
						  {
							  trace.TraceInformation($"{paramName}: {paramDirection}: Datatype set to TEXT");
							  contextRow["dataType"] = "TEXT";
						  }

						  contextDataset.Tables["parameter"].Rows.Add(contextRow);
					  }
					  else // A text value is defined
					  {
						  // No script in the text value
						  if (!isScript)
						  {
							  // A text that resolves as a macro keeps the macro's own value and
							  // type, unless a mapped type is already set.
							  if (actionScriptingEngine.TryGetMacroValue(paramTextValue, out var macroValue, out var macroType))
							  {
						  		  trace.TraceInformation($"{paramName}: {paramDirection}: No mapto data and text value with a single macro");
						  		  
								  // Ensure the data type is defined
								  if (contextRow["dataType"] == DBNull.Value)
								  {
									  trace.TraceInformation($"{paramName}: {paramDirection}: Datatype set to {macroType} from the macro");
									  contextRow["dataType"] = macroType;
								  }

								  // Use the raw data of the macro
								  SetContextParameterValue(contextRow, macroValue);

								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
							  }
							  else
							  {
								  trace.TraceInformation($"{paramName}: {paramDirection}: No mapto data and text value without scripting: TEXT datatype is used");

								  // Here TEXT is forced even over a mapped type, because the
								  // result is a string after macro replacement.
								  contextRow["dataType"] = "TEXT"; // Ensure the data type
								  contextRow["textValue"] = actionScriptingEngine.ReplaceMacros(paramTextValue); // We will take the values stored in the macro
								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
							  }
						  }
						  else // A script expression is defined
						  {
							  trace.TraceInformation($"{paramName}: {paramDirection}: No mapto data and text value with scripting");

							  // A script is defined
							  if (actionScriptingEngine.TryEvaluateExpression(paramTextValue, paramTextIsScript, out var result))
							  {
								  // Ensure the data type
								  if (!paramIsMapToData)
								  {
									  trace.TraceInformation($"{paramName}: {paramDirection}: Datatype set to TEXT");
									  contextRow["dataType"] = "TEXT"; // Ensure the data type
								  }

								  // Evaluate the expression and add the context parameter
								  SetContextParameterValue(contextRow, result);

								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
							  }
							  else // Invalid expression defined
							  {
								  trace.TraceInformation($"{paramName}: {paramDirection}: Invalid script expression in text value");

								  // Ensure the data type is defined
								  if (contextRow["dataType"] == DBNull.Value)
								  {
									  trace.TraceInformation($"{paramName}: {paramDirection}: TEXT datatype defined");
									  contextRow["dataType"] = "TEXT";
								  }

								  // For a string, return an empty string
								  if ((string)contextRow["dataType"] == "TEXT")
								  {
									  trace.TraceInformation($"{paramName}: {paramDirection}: Empty text value defined");
									  contextRow["textValue"] = string.Empty;
								  }

								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
							  }
						  }
					  }
				  }
				  else // Use the mapto data value. Execute the script if the text value has a script.
				  {
					  // Mapped path: reads the first value (NUM_VALUE=1) of the dataset linked to
					  // this action instance for the chosen data id.
					  var dataType = paramDatatype;
					  trace.TraceInformation($"{paramName}: {paramDirection}: Mapto data datatype: {dataType}");
					  // Get the data value
					  const string query1 = @"SELECT DV.*, DS.ID_DATATYPE 
											 FROM WFACTIVITY_INST_RELDATA AID,
											 WFDATASET_VALUE DV, 
											 WFDATASET DS 
											 WHERE AID.ID_PROCESS_INST=@ID_PROCESS_INST AND 
												   AID.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND 
												   AID.ID_DATASET=DV.ID_DATASET AND 
												   DS.ID_DATASET=DV.ID_DATASET AND
												   DV.NUM_VALUE=1";

					  // The data id is an int, so only digits and a sign can enter the SQL text,
					  // e.g. 9 gives "AND AID.ID_RELDATA=9".
					  var query2 = $"{query1} " + $"AND AID.ID_RELDATA={paramReldataId}"; // Add the data filter
					  
					  var dataParamDataSet = myDataAccess.ExecuteQuery(query2, queryParameters, "WFDATASET_VALUE");

					  // A missing data value still yields a parameter row, with its type but no
					  // value.
					  if (dataParamDataSet.Tables[0].Rows.Count == 0) // Test data value not found
					  {
						  trace.TraceInformation($"{paramName}: {paramDirection}: Mapto data value not found");
						  dataParamDataSet.Dispose();

						  contextDataset.Tables["parameter"].Rows.Add(contextRow);
					  }
					  else
					  {
						  var dataParamRow = dataParamDataSet.Tables[0].Rows[0];
						  if (!isScript) // No script, data value is sent as its original data type
						  {
							  trace.TraceInformation($"{paramName}: {paramDirection}: Mapto data without scripting");

							  // Without a script the stored value is kept in its own type through
							  // the overload that reads the data row.
							  SetContextParameterValue(contextRow, dataParamRow, actionScriptingEngine);

							  contextDataset.Tables["parameter"].Rows.Add(contextRow);

							  dataParamDataSet.Dispose();
						  }
						  else // A script is defined
						  {
							  // With a script, the expression evaluated is the stored data text,
							  // not the parameter's own text.
							  var dataParamValueText = DataAccess.GetStringFieldValue(dataParamRow, "VALUE_TEXT");

							  // Use the script engine

							  if (actionScriptingEngine.TryEvaluateExpression(dataParamValueText, paramTextIsScript, out var scriptResult))
							  {
								  trace.TraceInformation($"{paramName}: {paramDirection}: Mapto data with scripting result:{scriptResult}");

								  SetContextParameterValue(contextRow, scriptResult);

								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
								  dataParamDataSet.Dispose();
							  }
							  else
							  {
								  trace.TraceInformation($"{paramName}: {paramDirection}: Mapto data with Invalid script expression");

								  // Script evaluation has failed
								  if (dataType == "TEXT")
								  {
									  contextRow["textValue"] = string.Empty;
								  }

								  dataParamDataSet.Dispose();

								  contextDataset.Tables["parameter"].Rows.Add(contextRow);
							  }
							  
						  }
					  }
				  }
			  }
			  
			  trace.TraceReturnValue(contextDataset);
			  return contextDataset;
		  }

		  public DataSet GetActionContext(string threadIndex, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("GetActionContext", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(threadIndex), threadIndex),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
// Resolves the action from its thread index and then follows the DataRow overload, including its
// null checks.
DataRow action = GetAction(threadIndex);
			  DataSet dataSet = GetActionContext(action, connectedUser);
			  
			  trace.TraceReturnValue(dataSet);
			  return dataSet;
		  }

		  public DataSet GetActionInteractiveParameters(DataRow action, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("GetActionInteractiveParameters", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(action), action),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
			  DataSet dataSet = null;
			  // Without access this returns null instead of throwing, so callers must check the
			  // result.
			  if (connectedUser.HasActionInteractiveParametersAccess(action, Settings.EngineDataProtectionLockTimeout))
			  {
				  dataSet = GetActionContext(action, connectedUser);
			  }
			  
			  trace.TraceReturnValue(dataSet);
			  return dataSet;
		  }
		  
		  /// <summary>
		  /// Returns the action context with all parameters values.
		  /// </summary>
		  /// <exception cref="ArgumentNullException">action is null</exception>
		  /// <exception cref="ArgumentNullException">connectedUser is null</exception>
		  public DataSet GetActionContext(DataRow action, WorkflowUserIdentity connectedUser)
		  {
TraceMethod trace = GetTrace("GetActionContext", new List<KeyValuePair<string, object>>
			  {
				  new KeyValuePair<string, object>(nameof(action), action),
				  new KeyValuePair<string, object>(nameof(connectedUser), connectedUser),
			  });
trace.TraceEnter();
if (action == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(action));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }

			  if (connectedUser == null)
			  {
				  var argumentNullException = new ArgumentNullException(nameof(connectedUser));
				  trace.TraceThrow(argumentNullException);
				  throw argumentNullException;
			  }

			  // The row is used only for its two ids; everything else comes from the id-based
			  // overload.
			  var processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
			  var activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");

			  var result = GetActionContext(processInstanceId, activityInstanceId, connectedUser);
			  
			  trace.TraceReturnValue(result);
			  return result;
		  }
		  
		  #endregion Public Methods

		  #endregion Forward: Contexts
		  #endregion Forward: SelfService
	  }
	  
	  #endregion Partial Class WorkflowsManager
}
