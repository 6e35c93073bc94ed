/*
 * Reads the workflow tables for the notifications manager: action and process instances, activity
 * definitions, additional notifications, requesters, assignees, participant users and request
 * data. Each method builds parameterized SQL, runs it through the shared myDataAccess object and
 * records its entry, its return value or its exception with a TraceMethod.
 * GetAdditionalNotifications filters rows by evaluating each notification's script condition. It
 * gets that condition through GetActivityNotificationCondition, which uses GetActivityNotification
 * and then GetActivityNotifications. The three overdue scans open a read-uncommitted transaction
 * only when none is already active. GetPushNotificationUrl builds its link from GetGlobalId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
	public partial class NotificationsManager
	{
		// Private Methods

		private DataRow GetActionWithNotificationInfo(int processInstanceId, int activityInstanceId)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetActionWithNotificationInfo), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
			});
			traceMethod.TraceEnter();

			string sqlQuery = @"SELECT PI.NAME AS PROCESS_NAME, PI.DESCRIPTION AS PROCESS_DESCRIPTION,
       PAI.*, WFA.ID_ASSIGN_TYPE, WFA.ID_PARTICIPANT, WFA.NOTIFY_TODO, WFA.NOTIFY_DELAY,
       WFA.NOTIFY_ASSIGN_TODO, WFA.NOTIFY_CANCEL_ASSIGN, WFA.ID_APPLICATION,
       WFA.SUBPROCESS, WFA.ID_ACTIVITY_ASSIGN_AS, WFA.ID_RELDATA_ASSIGN
  FROM WFACTIVITY_INST PAI, WFPROCESS_INST PI, WFACTIVITY WFA
 WHERE PAI.ID_PROCESS_INST=PI.ID_PROCESS_INST
      AND PAI.ID_PROCESS=WFA.ID_PROCESS
      AND PAI.ID_ACTIVITY=WFA.ID_ACTIVITY
      AND PAI.ID_PROCESS_INST=@processInstanceId
      AND PAI.ID_ACTIVITY_INST=@activityInstanceId";

			Hashtable sqlParameters = new Hashtable{
				{ "@processInstanceId", processInstanceId },
				{ "@activityInstanceId", activityInstanceId }
			};

			DataSet tempDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "DATA");
			// The dataset is disposed before throwing because the caller never receives it; on
			// success it is not disposed, since the returned row still belongs to its table.
			if (tempDataSet.Tables[0].Rows.Count == 0)
			{
				tempDataSet.Dispose();
				InvalidOperationException invalidOperationException = new InvalidOperationException("The action does not exist.");
				traceMethod.TraceThrow(invalidOperationException);
				throw invalidOperationException;
			}

			DataRow actionRow = tempDataSet.Tables[0].Rows[0];
			traceMethod.TraceReturnValue(actionRow);
			return actionRow;
		}

		/// <summary>
		/// Finds open, non-route and non-system-assigned actions whose limit date is still in the
		/// future. For each one, at least one 'prior_overdue' notification defined on its activity
		/// must have no NUM_NOTIFY recorded yet in WFACTIVITY_INST_NOTIFY_OVERDUE for that action
		/// instance.
		/// </summary>
		private DataSet GetActionsWithPriorOverdueAdditionalNotifications()
		{
			TraceMethod traceMethod = GetTrace(nameof(GetActionsWithPriorOverdueAdditionalNotifications));
			traceMethod.TraceEnter();

			// The flag is true when no transaction is active. This method then opens and commits
			// its own read-uncommitted transaction. When a caller already holds a transaction, the
			// query runs inside it and is left for the caller to commit.
			bool processAlreadyEncapsulatedWithTransaction = !myDataAccess.IsActiveTransaction;
			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
			}

			string sqlQuery = @"SELECT WAI.ID_PROCESS_INST, WAI.ID_ACTIVITY_INST, WAI.ID_USER_ASSIGNEE, WAI.ID_USER_ASSIGNED_BY, WAI.DATE_NOTIFY_DELAY, WAI.DATE_LIMIT
  FROM WFACTIVITY WA, WFACTIVITY_INST WAI
  WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY
    AND WA.ID_PROCESS=WAI.ID_PROCESS
    AND WA.ID_ACTIVITY_TYPE<>'ROUTE'
    AND WA.ID_ASSIGN_TYPE<>'PUSH_AUTO_SYSTEM'
    AND WAI.ID_STATE='open'
    AND WAI.DATE_LIMIT > @ACTIVITY_DATE_LIMIT
   AND WAI.DATE_LIMIT IS NOT NULL
    AND ((SELECT COUNT(*)
          FROM WFACTIVITY_NOTIFY WAN
          WHERE WAN.ID_PROCESS=WAI.ID_PROCESS
            AND WAN.ID_ACTIVITY=WAI.ID_ACTIVITY
            AND WAN.ID_NOTIFY_TYPE='prior_overdue'
            AND WAN.NUM_NOTIFY NOT IN (SELECT WAI_NO.NUM_NOTIFY
                                       FROM WFACTIVITY_INST_NOTIFY_OVERDUE WAI_NO
                                       WHERE WAI_NO.ID_PROCESS=WAI.ID_PROCESS
                                         AND WAI_NO.ID_ACTIVITY=WAI.ID_ACTIVITY
                                         AND WAI_NO.ID_PROCESS_INST=WAI.ID_PROCESS_INST
                                         AND WAI_NO.ID_ACTIVITY_INST=WAI.ID_ACTIVITY_INST)) > 0)";

			// DATE_LIMIT is compared against the current UTC time, so a limit later than now
			// counts as not yet overdue.
			Hashtable sqlParameters = new Hashtable {{ "@ACTIVITY_DATE_LIMIT", DateTime.UtcNow }};

			DataSet actionDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "WFPRIOROVERDUEACT");

			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.CommitTransaction();
			}

			traceMethod.TraceReturnValue(actionDataSet);
			return actionDataSet;
		}

		/// <summary>
		/// Looks up one additional notification by its full key (process, activity, notification
		/// number) and returns only the requested columns. GetActivityNotifications applies the
		/// column mapping and the join with WFNOTIFY_TYPE. Throws InvalidOperationException when
		/// the key matches nothing.
		/// </summary>
		private DataRow GetActivityNotification(int processId, int activityId, int numNotify, string[] selectedColumns)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetActivityNotification), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processId", processId),
				new KeyValuePair<string, object>("activityId", activityId),
				new KeyValuePair<string, object>("numNotify", numNotify)
			});
			traceMethod.TraceEnter();

			FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
			filterCriteria.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
			filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", activityId, ComparisonOperators.Equal));
			filterCriteria.Add(new FilterCriteria("NUM_NOTIFY", numNotify, ComparisonOperators.Equal));
			DataSet tempDataSet = GetActivityNotifications(selectedColumns, null, filterCriteria);
			if (tempDataSet.Tables["WFACTIVITY_NOTIFY"].Rows.Count == 0)
			{
				tempDataSet.Dispose();
				InvalidOperationException invalidOperationException = new InvalidOperationException("The additional notification does not exist.");
				traceMethod.TraceThrow(invalidOperationException);
				throw invalidOperationException;
			}

			DataRow emailRow = tempDataSet.Tables["WFACTIVITY_NOTIFY"].Rows[0];
			traceMethod.TraceReturnValue(emailRow);
			return emailRow;
		}

		/// <summary>
		/// Returns the script condition text of one additional notification and reports its
		/// language through scriptLanguage. A missing CONDITION yields an empty string, which
		/// GetAdditionalNotifications treats as "no condition". A missing CONDITION_LANG falls back
		/// to VbScriptLanguage.
		/// </summary>
		public string GetActivityNotificationCondition(int processId, int activityId, int numNotify, out string scriptLanguage)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetActivityNotificationCondition), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processId", processId),
				new KeyValuePair<string, object>("activityId", activityId),
				new KeyValuePair<string, object>("numNotify", numNotify)
			});
			traceMethod.TraceEnter();

			DataRow emailRow = GetActivityNotification(processId, activityId, numNotify, new []{ "CONDITION", "CONDITION_LANG" });
			string scriptCondition = DataAccess.GetStringFieldValue(emailRow, "CONDITION", string.Empty);
			scriptLanguage = DataAccess.GetStringFieldValue(emailRow, "CONDITION_LANG", VbScriptLanguage);
			traceMethod.TraceReturnValue(scriptCondition);
			return scriptCondition;
		}

		/// <summary>
		/// Builds a SELECT over WFACTIVITY_NOTIFY joined to WFNOTIFY_TYPE from a column list,
		/// optional sort columns and filter criteria. filterCriteria is dereferenced without a null
		/// check, so callers must pass a collection, even an empty one. The result table is named
		/// WFACTIVITY_NOTIFY.
		/// </summary>
		private DataSet GetActivityNotifications(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteria)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetActivityNotifications), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("selectedColumns", selectedColumns),
				new KeyValuePair<string, object>("sortColumns", sortColumns),
				new KeyValuePair<string, object>("filterCriteria", filterCriteria)
			});
			traceMethod.TraceEnter();

			string sqlQueryColumns;
			Hashtable sqlParameters = new Hashtable();
            KeyedList tempKeyedList = new KeyedList();

			// A null column list selects every WFACTIVITY_NOTIFY column, not the columns of the
			// joined type table.
			if (selectedColumns == null)
			{
				sqlQueryColumns = "WFACTIVITY_NOTIFY.*";
			}
			else
			{
				foreach (string columnName in selectedColumns)
				{
					// Both joined tables have an ID_NOTIFY_TYPE column, so that name is qualified
					// with WFNOTIFY_TYPE to keep the query unambiguous. "*" is narrowed to
					// WFACTIVITY_NOTIFY.* for the same reason. Any other name passes through
					// unchanged. The continue statements skip the generic Add at the end of the
					// loop body.
					switch (columnName)
					{
						case "*":
							tempKeyedList.Add("WFACTIVITY_NOTIFY.*", null);
							continue;
						case "ID_NOTIFY_TYPE":
							tempKeyedList.Add("WFNOTIFY_TYPE.ID_NOTIFY_TYPE", null);
							continue;
					}
					tempKeyedList.Add(columnName, null);
				}
				sqlQueryColumns = myDataAccess.BuildSelectStatement(tempKeyedList);
			}

			string sqlQuery = "SELECT " + sqlQueryColumns + " " +
				"FROM WFACTIVITY_NOTIFY, WFNOTIFY_TYPE " +
				"WHERE WFACTIVITY_NOTIFY.ID_NOTIFY_TYPE=WFNOTIFY_TYPE.ID_NOTIFY_TYPE";

			// The same qualification is applied to a filter on ID_NOTIFY_TYPE. This changes the
			// SqlField of the caller's criterion object itself, not a copy.
			if (filterCriteria.Contains("ID_NOTIFY_TYPE"))
			{
				filterCriteria["ID_NOTIFY_TYPE"].SqlField = "WFNOTIFY_TYPE.ID_NOTIFY_TYPE";
			}

			sqlQuery += myDataAccess.BuildFilterCriterias(sqlParameters, filterCriteria, "AND");

			// Without explicit sort columns, rows come back in the display order of their
			// notification type.
			if (sortColumns != null)
			{
				sqlQuery += myDataAccess.BuildOrderByStatement(sortColumns);
			}
			else
			{
				sqlQuery += " ORDER BY WFNOTIFY_TYPE.DISP_ORDER";
			}

			DataSet notificationsDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "WFACTIVITY_NOTIFY");

			traceMethod.TraceReturnValue(notificationsDataSet);
			return notificationsDataSet;
		}

		/// <summary>
		/// Returns the additional notifications of one type defined on an action's activity, along
		/// with the action assignee, the process requester and the action requester, the last
		/// exposed as WAI_ID_USER_REQUESTER. Rows whose script condition evaluates false are
		/// removed. For overdue and prior-overdue types, notifications already recorded for this
		/// action are excluded first.
		/// </summary>
		private DataSet GetAdditionalNotifications(int processInstanceId, int activityInstanceId, NotificationType notificationType)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetAdditionalNotifications), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
				new KeyValuePair<string, object>("notificationType", notificationType)
			});
			traceMethod.TraceEnter();

			Hashtable sqlParameters = new Hashtable {
				{ "@ID_NOTIFY_TYPE", GetNotificationTypeTextValue(notificationType) },
				{ "@ID_PROCESS_INST", processInstanceId },
				{ "@ID_ACTIVITY_INST", activityInstanceId }
			};

			string sqlQuery =
				"SELECT WFN.*,WAI.ID_USER_ASSIGNEE,WPI.ID_USER_REQUESTER,WAI.ID_USER_REQUESTER AS WAI_ID_USER_REQUESTER " +
				"FROM WFACTIVITY_NOTIFY WFN,WFACTIVITY_INST WAI,WFPROCESS_INST WPI " +
				"WHERE WFN.ID_PROCESS=WAI.ID_PROCESS " +
					"AND WFN.ID_ACTIVITY=WAI.ID_ACTIVITY " +
					"AND WAI.ID_PROCESS_INST=WPI.ID_PROCESS_INST " +
					"AND WAI.ID_PROCESS_INST=@ID_PROCESS_INST " +
					"AND WAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST " +
					"AND WFN.ID_NOTIFY_TYPE=@ID_NOTIFY_TYPE";

			// Overdue-type notifications are excluded once their NUM_NOTIFY appears in
			// WFACTIVITY_INST_NOTIFY_OVERDUE for this process, activity and instance pair. A later
			// call then returns only those not yet recorded.
			if (notificationType == NotificationType.Overdue
                || notificationType == NotificationType.PriorOverdue)
			{
				sqlQuery +=
                    @"       AND WFN.NUM_NOTIFY NOT IN (
           SELECT NUM_NOTIFY
               FROM WFACTIVITY_INST_NOTIFY_OVERDUE
               WHERE ID_PROCESS_INST=WAI.ID_PROCESS_INST
                   AND ID_ACTIVITY_INST=WAI.ID_ACTIVITY_INST
                   AND ID_PROCESS=WFN.ID_PROCESS
                   AND ID_ACTIVITY=WFN.ID_ACTIVITY
                   AND NUM_NOTIFY=WFN.NUM_NOTIFY )";
			}

			DataSet notificationDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "DATA");
			if (notificationDataSet.Tables["DATA"].Rows.Count == 0)
			{
				notificationDataSet.Dispose();
				traceMethod.TraceReturnValue(notificationDataSet);
				return notificationDataSet;
			}

			// One scripting engine is created for the action and reused to evaluate every row's
			// condition.
			ActionScriptingEngine scriptingEngine = new ActionScriptingEngine(settings, myDataAccess, connectedUser, processInstanceId, activityInstanceId, false);
			List<DataRow> rowsToRemove = new List<DataRow>();

			foreach (DataRow notificationConditionRow in notificationDataSet.Tables["DATA"].Rows)
			{
                string scriptLanguage;
				// The condition is fetched with a separate query per row. Each key column that is
				// absent becomes -1, and GetActivityNotification throws when that key matches no
				// notification.
				string scriptCondition = GetActivityNotificationCondition(DataAccess.GetInt32FieldValue(notificationConditionRow, "ID_PROCESS", -1), DataAccess.GetInt32FieldValue(notificationConditionRow, "ID_ACTIVITY", -1), DataAccess.GetInt32FieldValue(notificationConditionRow, "NUM_NOTIFY", -1), out scriptLanguage);
				// A notification with an empty condition is always kept. One whose condition
				// cannot be evaluated is treated as false and dropped.
				if (!string.IsNullOrEmpty(scriptCondition))
				{
					if (!scriptingEngine.TryEvaluateCondition(scriptCondition, scriptLanguage, out bool isConditionTrue))
					{
						isConditionTrue = false;
					}

					if (!isConditionTrue)
					{
						rowsToRemove.Add(notificationConditionRow);
					}
				}				
			}

			// Rows are removed only after the loop, because removing from Rows while enumerating
			// it would invalidate the enumerator.
			foreach (DataRow rowToRemove in rowsToRemove)
			{
				notificationDataSet.Tables["DATA"].Rows.Remove(rowToRemove);
			}

			traceMethod.TraceReturnValue(notificationDataSet);
			return notificationDataSet;
		}

		/// <summary>
		/// Builds an opaque identifier by Base64-encoding UTF-8 text. An action produces
		/// "Action:{process}---{activity}", for example "Action:12---34". Without an activity
		/// instance id, the text is "Request:{process}", for example "Request:12". Equal inputs
		/// always give the same string.
		/// </summary>
		private string GetGlobalId(int processInstanceId, int? activityInstanceId = null)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetGlobalId), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
			});
			traceMethod.TraceEnter();

			string globalId = activityInstanceId != null
				? Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"Action:{processInstanceId}---{activityInstanceId}"))
				: Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"Request:{processInstanceId}"));

			traceMethod.TraceReturnValue(globalId);
			return globalId;
		}

		/// <summary>
		/// Returns a localized label and rejects a null culture or key with ArgumentNullException.
		/// The ResourceManager is created on the first call from the current settings and kept in
		/// resourcesManager for later calls.
		/// </summary>
		private string GetLabel(string culture, string key)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetLabel), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("culture", culture),
				new KeyValuePair<string, object>("key", key)
			});
			traceMethod.TraceEnter();

			if (culture == null)
			{
				ArgumentNullException argumentNullException = new ArgumentNullException(nameof(culture));
				traceMethod.TraceThrow(argumentNullException);
				throw argumentNullException;
			}

			if (key == null)
			{
				ArgumentNullException argumentNullException = new ArgumentNullException(nameof(key));
				traceMethod.TraceThrow(argumentNullException);
				throw argumentNullException;
			}

			if (resourcesManager == null)
			{
				resourcesManager = new ResourceManager(settings);
			}

			string labelText = resourcesManager.GetLabel(culture, key);
			traceMethod.TraceReturnValue(labelText);
			return labelText;
		}

		private string GetNotificationTypeTextValue(NotificationType notificationType)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetNotificationTypeTextValue), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("notificationType", notificationType)
			});
			traceMethod.TraceEnter();

			string notificationTypeName;
			switch (notificationType)
			{
				case NotificationType.Assign:
					notificationTypeName = "assign";
					break;
				case NotificationType.Cancel:
					notificationTypeName = "cancel";
					break;
				case NotificationType.CancelAssign:
					notificationTypeName = "cancel_assign";
					break;
				case NotificationType.Closed:
					notificationTypeName = "closed";
					break;
				case NotificationType.Error:
					notificationTypeName = "error";
					break;
				case NotificationType.ErrorAssign:
					notificationTypeName = "error_assign";
					break;
				case NotificationType.Overdue:
					notificationTypeName = "overdue";
					break;
				case NotificationType.PriorOverdue:
					notificationTypeName = "prior_overdue";
					break;
				default:
					ArgumentException ex = new ArgumentException("Invalid notificationType.");
					traceMethod.TraceThrow(ex);
					throw ex;
			}

			traceMethod.TraceReturnValue(notificationTypeName);
			return notificationTypeName;
		}

		/// <summary>
		/// Finds open, non-route and non-system-assigned actions whose activity has NOTIFY_DELAY
		/// set to 'Y' and whose limit date has passed the current UTC time. DATE_NOTIFY_DELAY must
		/// still be null, meaning no delay notification date has been stored for the action.
		/// Returns every action-instance column plus NOTIFY_DELAY in a table named WFACTIVITY_INST.
		/// </summary>
		private DataSet GetOverdueActionsToNotify()
		{
			TraceMethod traceMethod = GetTrace(nameof(GetOverdueActionsToNotify));
			traceMethod.TraceEnter();

			// The transaction is opened here only when none is active and committed only in that
			// case. This follows the same pattern as the other overdue scans.
			bool processAlreadyEncapsulatedWithTransaction = !myDataAccess.IsActiveTransaction;
			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
			}

			string sqlQuery = @"SELECT WAI.*, WA.NOTIFY_DELAY
  FROM WFACTIVITY WA,WFACTIVITY_INST WAI
 WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY
    AND WA.ID_PROCESS=WAI.ID_PROCESS
    AND WA.ID_ACTIVITY_TYPE<>'ROUTE'
    AND WA.ID_ASSIGN_TYPE<>'PUSH_AUTO_SYSTEM'
    AND WA.NOTIFY_DELAY='Y'
    AND WAI.ID_STATE='open'
    AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT
    AND WAI.DATE_LIMIT IS NOT NULL
    AND WAI.DATE_NOTIFY_DELAY IS NULL";

			Hashtable sqlParameters = new Hashtable {{ "@ACTIVITY_DATE_LIMIT", DateTime.UtcNow }};

			DataSet actionDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "WFACTIVITY_INST");

			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.CommitTransaction();
			}

			traceMethod.TraceReturnValue(actionDataSet);
			return actionDataSet;
		}

		/// <summary>
		/// Mirrors the prior-overdue scan, with two differences: the limit date must already be
		/// past the current UTC time, and the pending notifications must be of type 'overdue'. An
		/// action qualifies while at least one of its activity's overdue notifications has no
		/// NUM_NOTIFY recorded for this instance.
		/// </summary>
		private DataSet GetOverdueActionsWithOverdueAdditionalNotifications()
		{
			TraceMethod traceMethod = GetTrace(nameof(GetOverdueActionsWithOverdueAdditionalNotifications));
			traceMethod.TraceEnter();

			bool processAlreadyEncapsulatedWithTransaction = !myDataAccess.IsActiveTransaction;
			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
			}

			string sqlQuery = @"SELECT WAI.ID_PROCESS_INST, WAI.ID_ACTIVITY_INST, WAI.ID_USER_ASSIGNEE, WAI.ID_USER_ASSIGNED_BY, WAI.DATE_NOTIFY_DELAY, WAI.DATE_LIMIT
  FROM WFACTIVITY WA, WFACTIVITY_INST WAI
  WHERE WA.ID_ACTIVITY=WAI.ID_ACTIVITY
    AND WA.ID_PROCESS=WAI.ID_PROCESS
    AND WA.ID_ACTIVITY_TYPE<>'ROUTE'
    AND WA.ID_ASSIGN_TYPE<>'PUSH_AUTO_SYSTEM'
    AND WAI.ID_STATE='open'
    AND WAI.DATE_LIMIT < @ACTIVITY_DATE_LIMIT
    AND WAI.DATE_LIMIT IS NOT NULL
    AND ((SELECT COUNT(*)
          FROM WFACTIVITY_NOTIFY WAN
          WHERE WAN.ID_PROCESS=WAI.ID_PROCESS
            AND WAN.ID_ACTIVITY=WAI.ID_ACTIVITY
            AND WAN.ID_NOTIFY_TYPE='overdue'
            AND WAN.NUM_NOTIFY NOT IN (SELECT WAI_NO.NUM_NOTIFY
                                       FROM WFACTIVITY_INST_NOTIFY_OVERDUE WAI_NO
                                       WHERE WAI_NO.ID_PROCESS=WAI.ID_PROCESS
                                         AND WAI_NO.ID_ACTIVITY=WAI.ID_ACTIVITY
                                         AND WAI_NO.ID_PROCESS_INST=WAI.ID_PROCESS_INST
                                         AND WAI_NO.ID_ACTIVITY_INST=WAI.ID_ACTIVITY_INST)) > 0)";

			Hashtable sqlParameters = new Hashtable
			{
				{ "@ACTIVITY_DATE_LIMIT", DateTime.UtcNow }
			};

			DataSet actionDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "WFOVERDUEACT");

			if (processAlreadyEncapsulatedWithTransaction)
			{
				myDataAccess.CommitTransaction();
			}

			traceMethod.TraceReturnValue(actionDataSet);
			return actionDataSet;
		}

		/// <summary>
		/// Returns the participant configured on an activity definition, or -1 when the query
		/// yields no usable value.
		/// </summary>
		private int GetProcessActivityParticipantId(int processId, int activityId)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetProcessActivityParticipantId), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processId", processId),
				new KeyValuePair<string, object>("activityId", activityId)
			});
			traceMethod.TraceEnter();

			string sqlQuery = "SELECT ID_PARTICIPANT FROM WFACTIVITY " +
				"WHERE ID_PROCESS=@ID_PROCESS " +
				"  AND ID_ACTIVITY=@ID_ACTIVITY";

			Hashtable sqlParameters = new Hashtable {
				{ "@ID_PROCESS", processId },
				{ "@ID_ACTIVITY", activityId }
			};

			int participantId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlQuery, sqlParameters), -1);
			traceMethod.TraceReturnValue(participantId);
			return participantId;
		}

		/// <summary>
		/// Returns the participant holding the REQUESTER role on a process definition, or -1 when
		/// the query yields no usable value.
		/// </summary>
		private int GetProcessRequesterParticipantId(int processId)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetProcessRequesterParticipantId), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processId", processId)
			});
			traceMethod.TraceEnter();

			string sqlQuery = "SELECT ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT " +
				"WHERE ID_PROCESS=@ID_PROCESS " + 
				"  AND ID_PARTICIPANT_ROLE='REQUESTER'";

			Hashtable sqlParameters = new Hashtable {
				{ "@ID_PROCESS", processId }
			};

			int participantId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlQuery, sqlParameters), -1);
			traceMethod.TraceReturnValue(participantId);
			return participantId;
		}

		/// <summary>
		/// Builds a push-notification link on a custom URI scheme, using the action id when an
		/// activity instance is given and the request id otherwise. When a delegator is given, an
		/// onBehalfOf parameter is appended holding Base64 of "User:{id}". Example: process 12,
		/// activity 34 and delegator 5 give "...open?action=" + Base64("Action:12---34") +
		/// "&amp;onBehalfOf=" + Base64("User:5").
		/// </summary>
		private string GetPushNotificationUrl(int processInstanceId, int? activityInstanceId, int? delegatorUserId)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetPushNotificationUrl), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
				new KeyValuePair<string, object>("delegatorUserId", delegatorUserId)
			});
			traceMethod.TraceEnter();

			string notificationUrl = (activityInstanceId != null
				? "dalvivioplus://open?action=" + GetGlobalId(processInstanceId, activityInstanceId)
				: "dalvivioplus://open?request=" + GetGlobalId(processInstanceId)) +
				(delegatorUserId != null
                    ? "&onBehalfOf=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"User:{delegatorUserId}"))
					: "");

			traceMethod.TraceReturnValue(notificationUrl);
			return notificationUrl;
		}

		/// <summary>
		/// Returns the assignee of the most recent instance of an activity within a request. The
		/// inner query picks the highest ID_ACTIVITY_INST that has a non-null assignee, so
		/// unassigned later instances are skipped. -1 is passed as the fallback when no value comes
		/// back.
		/// </summary>
		private int GetRequestActivityLastActionAssignee(int processInstanceId, int activityId)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetRequestActivityLastActionAssignee), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("activityId", activityId)
			});
			traceMethod.TraceEnter();

			string sqlQuery = "SELECT ID_USER_ASSIGNEE FROM WFACTIVITY_INST " +
				"WHERE ID_PROCESS_INST=@ID_PROCESS_INST " +
					"AND ID_ACTIVITY_INST=(SELECT MAX(ID_ACTIVITY_INST) " +
					"FROM WFACTIVITY_INST " +
					"WHERE ID_PROCESS_INST=@ID_PROCESS_INST " +
						"AND ID_ACTIVITY=@ID_ACTIVITY " +
						"AND ID_USER_ASSIGNEE IS NOT NULL)";

			Hashtable sqlParameters = new Hashtable {
				{ "@ID_PROCESS_INST", processInstanceId },
				{ "@ID_ACTIVITY", activityId }
			};

			int assigneeId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sqlQuery, sqlParameters, -1), -1);
			traceMethod.TraceReturnValue(assigneeId);
			return assigneeId;
		}

		/// <summary>
		/// Resolves the users named in a request data value, restricted to members of a
		/// participant. Returns null when that value is empty or blank, or when no user matches,
		/// rather than returning an empty dataset.
		/// </summary>
		private DataSet GetRequestParticipantUsers(int participantId, int processInstanceId, int reldataAssignId, bool isCoordinator)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetRequestParticipantUsers), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("participantId", participantId),
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("reldataAssignId", reldataAssignId),
				new KeyValuePair<string, object>("isCoordinator", isCoordinator)
			});
			traceMethod.TraceEnter();

			// Reads the first value (NUM_VALUE=1) of the dataset bound to the given request data
			// in this process instance. That value is expected to hold comma-separated usernames.
			string sqlQuery = "SELECT DV.VALUE_TEXT " +
				"FROM WFPROCESS_INST_RELDATA PR,WFDATASET_VALUE DV " +
				"WHERE PR.ID_PROCESS_INST=@ID_PROCESS_INST " +
				"  AND PR.ID_RELDATA=@ID_RELDATA " +
				"  AND PR.ID_DATASET=DV.ID_DATASET " +
				"  AND DV.NUM_VALUE=1";

			Hashtable sqlParameters = new Hashtable {
				{ "@ID_PROCESS_INST", processInstanceId },
				{ "@ID_RELDATA", reldataAssignId }
			};

            string assignedUserNames = DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar(sqlQuery, sqlParameters, ""), string.Empty);
            if (string.IsNullOrEmpty(assignedUserNames) || assignedUserNames.Trim() == string.Empty)
			{
				traceMethod.TraceReturnValue(null);
				return null;
			}

			//parse assigned usernames and set them in sql parameters
			IEnumerator itervalues = assignedUserNames.Split(',').GetEnumerator();
			int index = 0;
			List<string> parameterList = new List<string>();
			while (itervalues.MoveNext())
			{
				index++;
				parameterList.Add("@U" + Convert.ToString(index));
				sqlParameters.Add("@U" + Convert.ToString(index), Convert.ToString(itervalues.Current).Trim());
			}

			// The query text written here does not name @ID_PARTICIPANT. Any use of that parameter
			// therefore comes from the fragment returned by GetParticipantUsersSQLQuery.
			sqlQuery = "SELECT ID_USER, ID_DIRECTORY, DATE_CREATION, DATE_UPDATE, LASTNAME, FIRSTNAME, USERNAME, EMAIL, ACTIVE, READONLY, BUILTIN, PHONE, MOBILE, PAGER, FAX, OFFICE, DEPARTMENT, COMPANY, JOBTITLE, INITIALS, PERSONALTITLE, EMPLOYEENUMBER, EMPLOYEETYPE, POSTALADDRESS, POSTALCODE, CITY, STATE, COUNTRY, ADS_PATH, ADS_DN, ADS_CN, ARCHIVE, DATE_ARCHIVE, DATE_LAST_VISIT, EXTATT_1, EXTATT_2, EXTATT_3, EXTATT_4, EXTATT_5, OBJECTSID, SYNCHRO, LANGUAGE, LANGUAGE_PREF, ID_USER_MANAGER, ID_TIMEZONE " +
				"FROM USERS " +
				"WHERE ID_USER IN (" + ParticipantMembersManager.GetParticipantUsersSQLQuery(isCoordinator, null) + ") " +
					"AND USERNAME IN (" + string.Join(",", parameterList.ToArray()) + ") " +
				"ORDER BY LASTNAME, FIRSTNAME";

			sqlParameters.Add("@ID_PARTICIPANT", participantId);

			DataSet usersDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "USERS");
			if (usersDataSet.Tables[0].Rows.Count == 0)
			{
				traceMethod.TraceReturnValue(null);
				return null;
			}

			traceMethod.TraceReturnValue(usersDataSet);
			return usersDataSet;
		}

		/// <summary>
		/// Returns the request data of a process instance. Each row combines the data definition,
		/// its formatting options, the instance value columns and the process-level VISIBLE flag,
		/// ordered by display order and then name. A null or empty dataNames list returns all data;
		/// otherwise only the listed names are returned.
		/// </summary>
		private DataSet GetRequestDataset(int processInstanceId, List<string> dataNames = null)
		{
			TraceMethod traceMethod = GetTrace(nameof(GetRequestDataset), new List<KeyValuePair<string, object>> {
				new KeyValuePair<string, object>("processInstanceId", processInstanceId),
				new KeyValuePair<string, object>("dataNames", dataNames)
			});
			traceMethod.TraceEnter();

			string sqlQuery = "SELECT R.NAME,R.ID_DATATYPE,R.DESCRIPTION,R.FORMAT_STRING,R.FORMAT_CULTURE," +
					"R.FORMAT_PRECISION,R.FORMAT_TIMEZONE,PI.ID_PROCESS,PIR.*, PR.VISIBLE " +
				"FROM WFRELDATA R,WFPROCESS_INST_RELDATA PIR,WFPROCESS_RELDATA PR,WFPROCESS_INST PI " +
				"WHERE PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
					"AND PR.ID_PROCESS=PI.ID_PROCESS " +
					"AND PIR.ID_PROCESS_INST=@processInstanceId " +
					"AND PIR.ID_RELDATA=R.ID_RELDATA " +
					"AND R.ID_RELDATA=PR.ID_RELDATA";

			Hashtable sqlParameters = new Hashtable { { "@processInstanceId", processInstanceId } };

			if (dataNames != null && dataNames.Count > 0)
			{
				// Example: names ["A","B"] append " AND R.NAME IN (@NAME1,@NAME2,". The trailing
				// comma is then removed before ")" is added.
				sqlQuery += "  AND R.NAME IN (";
				int nameIndex = 0;
				foreach (string name in dataNames)
				{
					nameIndex++;
					sqlQuery += "@NAME" + Convert.ToString(nameIndex) + ",";
					sqlParameters.Add("@NAME" + Convert.ToString(nameIndex), name);
				}
				sqlQuery = sqlQuery.Remove(sqlQuery.Length - 1);
				sqlQuery += ")";
			}

			sqlQuery += " ORDER BY PR.DISP_ORDER,R.NAME";

			DataSet requestDataSet = myDataAccess.ExecuteQuery(sqlQuery, sqlParameters, "DATA");

			traceMethod.TraceReturnValue(requestDataSet);
			return requestDataSet;
		}
	}
}
