/*
 * Creates one action, which is a row in WFACTIVITY_INST, for a request, and separately creates the
 * start actions of a new request. CreateAction reads the activity definition, checks the
 * per-activity instance cap and works out a deadline. It then resolves an assignee from the
 * activity's assignment type, re-checks that assignee's participant membership and inserts the
 * row, all inside the transaction it begins. After committing, it either closes the new action
 * through an assignment-error transition or sends the new-action notifications.
 * CreateActionsOnRequestCreated finds the activities that have no incoming transition from another
 * activity, creates actions for each through CreateActions, then hands every resulting instance id
 * to LaunchActions in one call.
 */
using Selnotec.My.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using Selnotec.My.DateTimes;
using Selnotec.Workflow.Security;
using System.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Mail;

namespace Selnotec.Workflow.Engine
{
	public partial class WorkflowsManager
	{
        #region CREATE ACTION

        /// <summary>
        /// Returns the new activity instance id, which is also the number prefixed to the action's
        /// NAME. An assigneeId of -1 means no explicit assignee was passed, so assignment falls
        /// back to the activity's rules. The blockId and parentBlockId values only decide the block
        /// columns of the new row.
        /// </summary>
        private int CreateAction(int processInstanceId, int processId, int activityId, WorkflowUserIdentity requester, WorkflowUserIdentity connectedUser, int assigneeId = -1, int directLoopCount = 0, int? blockId = null, int? parentBlockId = null)
		{
			TraceMethod tm = GetTrace("CreateAction", new List<KeyValuePair<string, object>>
			{
				new KeyValuePair<string, object>(nameof (processInstanceId), processInstanceId),
				new KeyValuePair<string, object>(nameof (processId), processId),
				new KeyValuePair<string, object>(nameof (activityId), activityId),
				new KeyValuePair<string, object>(nameof (requester), requester),
				new KeyValuePair<string, object>(nameof (connectedUser), connectedUser),
				new KeyValuePair<string, object>(nameof (assigneeId), assigneeId),
				new KeyValuePair<string, object>(nameof (directLoopCount), directLoopCount),
				new KeyValuePair<string, object>(nameof (blockId), blockId),
				new KeyValuePair<string, object>(nameof (parentBlockId), parentBlockId)
			});
			tm.TraceEnter();
			int activityInstanceId = 0;
			int userId = 0;
			int NBMAPTO1 = 0;
			// NOTIF_TODO marks a directly assigned action, NOTIF_PULL an action still open to a
			// group or needing someone to assign it, and isAssignmentError a failed resolution.
			// All three decide the exception routing and the notifications at the end.
			bool NOTIF_TODO = false, NOTIF_PULL = false, isAssignmentError = false;
			Hashtable parameters = new Hashtable();
			DataSet participantUsersJds = null;
			// This check runs before the transaction is opened, so a null connectedUser leaves no
			// transaction to roll back.
			if (connectedUser == null)
			{
				ArgumentNullException argumentNullException = new ArgumentNullException(nameof (connectedUser));
				tm.TraceThrow(argumentNullException);
				throw argumentNullException;
			}
			// Rollback and commit further down run only when this flag is true. The lock on the
			// request is taken right after, before any workflow table is read.
			bool transaction = this.myDataAccess.BeginTransaction();
			tm.TraceBeginTransaction(transaction);
			AcquireRequestLock(processInstanceId, transaction);
			string query = "SELECT DESCRIPTION,ID_ACTIVITY,ID_ACTIVITY_TYPE,ID_APPLICATION,ID_ASSIGN_TYPE,ID_ACTIVITY_ASSIGN_AS,ID_DURATION_UNIT, ID_PARTICIPANT,ID_PROCESS_ASSIGN,ID_RELDATA_ASSIGN,LIMIT,NAME,ID_RELDATA_LIMIT,DURATION_WORKHOUR,ID_EXEC_TYPE,SUBPROCESS,SUBPROCESS_VERSION FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS   AND ID_ACTIVITY=@ID_ACTIVITY";
			parameters.Add("@ID_PROCESS", processId);
			parameters.Add("@ID_ACTIVITY", activityId);
			DataSet ActjdsOUT = this.myDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY");
			// The activity must exist for this process; with no matching row, indexing Rows[0]
			// throws before anything is written.
			DataRow dataRow = ActjdsOUT.Tables["WFACTIVITY"].Rows[0];
			string name = DataAccess.GetStringFieldValue(dataRow, "NAME");
			string type = DataAccess.GetStringFieldValue(dataRow, "ID_ACTIVITY_TYPE");
			string assignType = DataAccess.GetStringFieldValue(dataRow, "ID_ASSIGN_TYPE");
			int activityAssignAsId = DataAccess.GetInt32FieldValue(dataRow, "ID_ACTIVITY_ASSIGN_AS", -1);
			string description = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION");
			string durationUnitId = DataAccess.GetStringFieldValue(dataRow, "ID_DURATION_UNIT", string.Empty);
			int durationNumeric = DataAccess.GetInt32FieldValue(dataRow, "LIMIT", -1);
			int datasetIdEndDate = DataAccess.GetInt32FieldValue(dataRow, "ID_RELDATA_LIMIT", -1);
			bool isWorkHour = DataAccess.GetStringFieldValue(dataRow, "DURATION_WORKHOUR", string.Empty).Equals("Y");
			int participantId = DataAccess.GetInt32FieldValue(dataRow, "ID_PARTICIPANT", -1);
			int datasetIdAssign = 0;
			// Assignment from request data only counts when ID_PROCESS_ASSIGN is set. Otherwise
			// datasetIdAssign stays 0, and the manual and PULL cases then read candidates from the
			// participant instead.
			bool isProcessDataAssign = DataAccess.GetInt32FieldValue(dataRow, "ID_PROCESS_ASSIGN", -1) != -1;
			if (isProcessDataAssign)
			{
				datasetIdAssign = DataAccess.GetInt32FieldValue(dataRow, "ID_RELDATA_ASSIGN", -1);
			}
			query = "SELECT COUNT(ID_ACTIVITY) AS NB_ACTIVITY_INST FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY=@ID_ACTIVITY";
			parameters.Clear();
			parameters.Add("@ID_PROCESS_INST", processInstanceId);
			parameters.Add("@ID_ACTIVITY", activityId);
			// Caps how many instances one activity may have in a request. For example, with a
			// limit of 50 and 50 existing instances, the 51st call rolls back and throws
			// ErrorActionInstanceOverflow.
			if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) >= this.Settings.EngineMaxActivityInstancePerProcessInstance)
			{
				if (transaction)
				{
					tm.TraceRollbackTransaction();
					this.myDataAccess.RollbackTransaction();
				}
				WorkflowException wfException = new WorkflowException(WorkflowException.ExceptionCode.ErrorActionInstanceOverflow, "MethodName", "The maximum number of actions per activity has been reached for this request. Action: " + name);
				tm.TraceThrow(wfException);
				throw wfException;
			}
			// This still uses the parameters of the count query and binds only @ID_PROCESS_INST.
			// Loading every existing instance of the request gives NewRow the table schema, and
			// the adapter update later inserts only the added row.
			query = "SELECT PAI.* FROM WFACTIVITY_INST PAI WHERE PAI.ID_PROCESS_INST=@ID_PROCESS_INST";
			DataSet ActinstjdsOUT = this.myDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");
			DataRow firstActivityRow = ActinstjdsOUT.Tables["WFACTIVITY_INST"].NewRow();
			firstActivityRow["ID_PROCESS_INST"] = processInstanceId;
			firstActivityRow["ID_PROCESS"] = processId;
			firstActivityRow["ID_ACTIVITY"] = activityId;
			firstActivityRow["DESCRIPTION"] = description;
			firstActivityRow["ID_STATE"] = "open";
			firstActivityRow["ID_SUBSTATE"] = "not_running.not_started";
			firstActivityRow["DATE_OPEN"] = DateTime.UtcNow;
			firstActivityRow["DATE_UPDATE"] = DateTime.UtcNow;
			firstActivityRow["DATE_STATE_UPDATE"] = DateTime.UtcNow;
			firstActivityRow["DIRECT_LOOP_COUNT"] = directLoopCount;
			firstActivityRow["MSG_THREAD_INDEX"] = MailsHelper.GetThreadIndex();
			if (requester != null && requester.UserId > 0)
			{
				firstActivityRow["ID_USER_REQUESTER"] = requester.UserId;
			}
			// A fixed LIMIT takes priority over a limit read from request data. The work-hour
			// variant skips configured off hours and days, using comma-separated lists of days
			// off.
			if (durationNumeric != -1)
			{
				firstActivityRow["DATE_LIMIT"] = isWorkHour ? DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone, durationUnitId, durationNumeric, DateTime.UtcNow, Settings.EngineWorkHourStart, Settings.EngineWorkHourEnd, Settings.ApplicationGlobalResourcesPath, Settings.EngineSpecialDaysOff.Split(','), Settings.EngineCountryDaysOff, Settings.EngineWeekDaysOff.Split(',')) : DateTimesHelper.DateAdd(durationUnitId, durationNumeric, DateTime.UtcNow);
			}
			else if (datasetIdEndDate != -1)
			{
				// Reads only the first value (NUM_VALUE=1) of the dataset bound to the limit's
				// relevant data. If the request has no such value, DATE_LIMIT stays unset.
				query = "SELECT WFD.ID_DATATYPE,WFV.VALUE_NUMERIC,WFV.VALUE_DATETIME FROM WFPROCESS_INST_RELDATA WFR, WFDATASET WFD, WFDATASET_VALUE WFV WHERE WFR.ID_PROCESS_INST=@ID_PROCESS_INST AND WFR.ID_RELDATA=@ID_RELDATA AND WFR.ID_DATASET=WFD.ID_DATASET AND WFD.ID_DATASET=WFV.ID_DATASET AND WFV.NUM_VALUE=1";
				parameters.Clear();
				parameters.Add("@ID_PROCESS_INST", processInstanceId);
				parameters.Add("@ID_RELDATA", datasetIdEndDate);
				DataSet EndDate = this.myDataAccess.ExecuteQuery(query, parameters, "LIMIT");
				if (EndDate.Tables["LIMIT"].Rows.Count > 0)
				{
					DataRow dataDate = EndDate.Tables["LIMIT"].Rows[0];
					switch (DataAccess.GetStringFieldValue(dataDate, "ID_DATATYPE"))
					{
						// A stored date is used as the deadline as it stands. Any data type other
						// than DATETIME or NUMERIC leaves DATE_LIMIT unset.
						case "DATETIME":
							if (DataAccess.GetNullableDateTimeFieldValue(dataDate, "VALUE_DATETIME").HasValue)
							{
								firstActivityRow["DATE_LIMIT"] = DataAccess.GetDateTimeFieldValue(dataDate, "VALUE_DATETIME", DateTime.MinValue);
								break;
							}
							break;
						case "NUMERIC":
							// A numeric value is a duration in the activity's unit, so it needs a
							// non-empty unit. Convert.ToInt32 rounds half to even: 2.5 days
							// becomes 2 and 3.5 becomes 4.
							if (DataAccess.GetNullableDoubleFieldValue(dataDate, "VALUE_NUMERIC").HasValue && !string.IsNullOrEmpty(durationUnitId))
							{
								firstActivityRow["DATE_LIMIT"] = !isWorkHour ? DateTimesHelper.DateAdd(durationUnitId, Convert.ToInt32(DataAccess.GetDoubleFieldValue(dataDate, "VALUE_NUMERIC", -1d)), DateTime.UtcNow) : DateTimesHelper.AddWorkerDay(Settings.EngineWorkHourTimeZone, durationUnitId, Convert.ToInt32(DataAccess.GetDoubleFieldValue(dataDate, "VALUE_NUMERIC", -1d)), DateTime.UtcNow, Settings.EngineWorkHourStart, Settings.EngineWorkHourEnd, Settings.ApplicationGlobalResourcesPath, Settings.EngineSpecialDaysOff.Split(','), Settings.EngineCountryDaysOff, Settings.EngineWeekDaysOff.Split(','));
								break;
							}
							break;
					}
				}
			}
			// Each case sets the assignee column and the three flags. An assignType that matches
			// no case assigns nobody and raises no flag.
			switch (assignType)
			{
				case "PUSH_AUTO_HUMAN":
					// An explicit assigneeId wins over request data. A SUBFLOW activity skips the
					// participant membership check here.
					if (isProcessDataAssign || assigneeId != -1)
					{
						userId = assigneeId == -1 ? GetUserIdFromRequestData(processInstanceId, datasetIdAssign) : assigneeId;
						if (userId > 0 && (type == "SUBFLOW" || (type != "SUBFLOW" && IsUserAParticipantMember(userId, participantId))))
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						isAssignmentError = true;
						break;
					}
					tm.TraceInformation($"CASE 3: NO process data assign and assignee user id received / participantId :{participantId}");
					// With no participant, the first mapping row that has a null participant is
					// used. Otherwise the first row mapped to the participant is used; only
					// Rows[0] is read.
					if (participantId == -1)
					{
						query = "SELECT PM.* FROM WFPARTICIPANT_MAPTO PM WHERE PM.ID_PARTICIPANT IS NULL";
					}
					else
					{
						query = "SELECT PM.* FROM WFPARTICIPANT_MAPTO PM WHERE PM.ID_PARTICIPANT=@ID_PARTICIPANT";
						parameters.Clear();
						parameters.Add("@ID_PARTICIPANT", participantId);
					}
					this.myDataAccess.FillTableFromQuery(query, parameters, ActinstjdsOUT, "WFPARTICIPANT_MAPTO");
					NBMAPTO1 = ActinstjdsOUT.Tables["WFPARTICIPANT_MAPTO"].Rows.Count;
					if (NBMAPTO1 == 0)
					{
						isAssignmentError = true;
						break;
					}
					userId = DataAccess.GetInt32FieldValue(ActinstjdsOUT.Tables["WFPARTICIPANT_MAPTO"].Rows[0], "ID_USER", -1);
					firstActivityRow["ID_USER_ASSIGNEE"] = userId;
					NOTIF_TODO = true;
					break;
				case "SAME_AS":
					// Reuses the last assignee of the activity named in ID_ACTIVITY_ASSIGN_AS. If
					// there is none, the action is flagged as an error and for pull notification.
					userId = GetRequestActivityLastActionAssignee(processInstanceId, activityAssignAsId);
					if (userId > 0)
					{
						firstActivityRow["ID_USER_ASSIGNEE"] = userId;
						NOTIF_TODO = true;
						break;
					}
					isAssignmentError = true;
					NOTIF_PULL = true;
					break;
				case "SAME_AS_MANAGER":
					// Starts as an error with pull notification. Both flags are cleared only once
					// a positive manager id is found for the earlier assignee.
					isAssignmentError = true;
					NOTIF_PULL = true;
					userId = GetRequestActivityLastActionAssignee(processInstanceId, activityAssignAsId);
					if (userId <= 0)
					{
						break;
					}
					query = "SELECT ID_USER_MANAGER FROM USERS WHERE ID_USER=@ID_USER";
					parameters.Clear();
					parameters.Add("@ID_USER", userId);
					DataSet SameManagerJds = this.myDataAccess.ExecuteQuery(query, parameters, "USERS");
					NBMAPTO1 = SameManagerJds.Tables["USERS"].Rows.Count;
					if (NBMAPTO1 <= 0)
					{
						break;
					}
					int managerUserId = DataAccess.GetInt32FieldValue(SameManagerJds.Tables["USERS"].Rows[0], "ID_USER_MANAGER", -1);
					if (managerUserId <= 0)
					{
						break;
					}
					userId = managerUserId;
					firstActivityRow["ID_USER_ASSIGNEE"] = userId;
					NOTIF_TODO = true;
					isAssignmentError = false;
					NOTIF_PULL = false;
					break;
				case "PUSH_AUTO_REQUESTER":
					// Assigns the requester stored on the request row, not the requester argument
					// passed in.
					query = "SELECT ID_USER_REQUESTER FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
					parameters.Clear();
					parameters.Add("@ID_PROCESS_INST", processInstanceId);
					DataSet RequesterjdsOUT = this.myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST");
					NBMAPTO1 = RequesterjdsOUT.Tables["WFPROCESS_INST"].Rows.Count;
					if (NBMAPTO1 > 0)
					{
						userId = DataAccess.GetInt32FieldValue(RequesterjdsOUT.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_REQUESTER", -1);
					}
					if (userId > 0)
					{
						firstActivityRow["ID_USER_ASSIGNEE"] = userId;
						NOTIF_TODO = true;
						break;
					}
					isAssignmentError = true;
					break;
				case "PUSH_AUTO_REQUESTER_MANAGER":
					query = "SELECT USERS.ID_USER_MANAGER FROM WFPROCESS_INST PI, USERS WHERE PI.ID_USER_REQUESTER=USERS.ID_USER AND PI.ID_PROCESS_INST=@ID_PROCESS_INST";
					parameters.Clear();
					parameters.Add("@ID_PROCESS_INST", processInstanceId);
					DataSet RequestermanagerjdsOUT = this.myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST");
					NBMAPTO1 = RequestermanagerjdsOUT.Tables["WFPROCESS_INST"].Rows.Count;
					if (NBMAPTO1 > 0)
					{
						userId = DataAccess.GetInt32FieldValue(RequestermanagerjdsOUT.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_MANAGER", -1);
					}
					if (userId > 0)
					{
						firstActivityRow["ID_USER_ASSIGNEE"] = userId;
						NOTIF_TODO = true;
						break;
					}
					isAssignmentError = true;
					break;
				case "PUSH_AUTO_INITIATOR":
					// Assigns the connected user without setting NOTIF_TODO; membership is still
					// checked after the switch.
					firstActivityRow["ID_USER_ASSIGNEE"] = connectedUser.UserId;
					break;
				case "PUSH_AUTO_INITIATOR_MANAGER":
					// Uses the manager of the requester argument. A null requester or a manager id
					// of 0 or less is an assignment error.
					if (requester != null)
					{
						userId = requester.ManagerUserId;
						if (userId > 0)
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						isAssignmentError = true;
						break;
					}
					isAssignmentError = true;
					break;
				case "PUSH_MANUAL_BYINITIATOR":
					// Candidates come from request data when a dataset is bound, falling back to
					// all participant users if that returns null. No candidate is an error;
					// exactly one is assigned directly. Two or more leave the action unassigned
					// and raise no notification flag.
					participantUsersJds = null;
					if (datasetIdAssign > 0)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsersFromRequestData(participantId, processInstanceId, datasetIdAssign, false);
					}
					if (participantUsersJds == null)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
					}
					NBMAPTO1 = participantUsersJds.Tables["USERS"].Rows.Count;
					if (NBMAPTO1 == 0)
					{
						isAssignmentError = true;
						break;
					}
					if (NBMAPTO1 == 1)
					{
						userId = DataAccess.GetInt32FieldValue(participantUsersJds.Tables["USERS"].Rows[0], "ID_USER", -1);
						if (userId > 0)
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						isAssignmentError = true;
						break;
					}
					break;
				case "PUSH_MANUAL_BYCOORD":
					// Same candidate lookup as assignment by the initiator, but every outcome
					// other than a direct assignment also raises NOTIF_PULL.
					participantUsersJds = null;
					if (datasetIdAssign > 0)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsersFromRequestData(participantId, processInstanceId, datasetIdAssign, false);
					}
					if (participantUsersJds == null)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
					}
					NBMAPTO1 = participantUsersJds.Tables["USERS"].Rows.Count;
					if (NBMAPTO1 == 0)
					{
						isAssignmentError = true;
						NOTIF_PULL = true;
						break;
					}
					if (NBMAPTO1 == 1)
					{
						userId = DataAccess.GetInt32FieldValue(participantUsersJds.Tables["USERS"].Rows[0], "ID_USER", -1);
						if (userId > 0)
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						isAssignmentError = true;
						NOTIF_PULL = true;
						break;
					}
					NOTIF_PULL = true;
					break;
				case "PUSH_MANUAL_BYACTION_ASSIGNEE":
					participantUsersJds = null;
					if (datasetIdAssign > 0)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsersFromRequestData(participantId, processInstanceId, datasetIdAssign, false);
					}
					if (participantUsersJds == null)
					{
						participantUsersJds = ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
					}
					NBMAPTO1 = participantUsersJds.Tables["USERS"].Rows.Count;
					if (NBMAPTO1 == 0)
					{
						isAssignmentError = true;
						NOTIF_PULL = true;
						break;
					}
					if (NBMAPTO1 == 1)
					{
						userId = DataAccess.GetInt32FieldValue(participantUsersJds.Tables["USERS"].Rows[0], "ID_USER", -1);
						if (userId > 0)
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						isAssignmentError = true;
						NOTIF_PULL = true;
						break;
					}
					NOTIF_PULL = true;
					break;
				case "PULL":
					// When request data yields no list, the setting decides between an assignment
					// error and falling back to all participant users. A list can only be
					// null-checked here, since its rows are read right after.
					if (datasetIdAssign > 0)
					{
						participantUsersJds = this.ParticipantMembersManager.GetParticipantUsersFromRequestData(participantId, processInstanceId, datasetIdAssign, false);
						if (participantUsersJds == null)
						{
							if (!Settings.EngineSelfServiceDataAssignExceptionEnabled)
							{
								participantUsersJds = ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
							}
							else
							{
								isAssignmentError = true;
							}
						}
					}
					else
					{
						participantUsersJds = this.ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
					}
					if (isAssignmentError)
					{
						break;
					}
					NBMAPTO1 = participantUsersJds.Tables["USERS"].Rows.Count;
					// A single valid candidate is assigned directly. A single invalid one sets
					// NBMAPTO1 to 0 so no mapping rows are written; several candidates leave the
					// action in the pool.
					if (NBMAPTO1 == 1)
					{
						userId = DataAccess.GetInt32FieldValue(participantUsersJds.Tables["USERS"].Rows[0], "ID_USER", -1);
						if (userId > 0)
						{
							firstActivityRow["ID_USER_ASSIGNEE"] = userId;
							NOTIF_TODO = true;
							break;
						}
						NOTIF_PULL = true;
						NBMAPTO1 = 0;
						break;
					}
					NOTIF_PULL = true;
					break;
				case "PUSH_AUTO_SYSTEM":
					break;
			}
			// Turns the -1 placeholder into a database null so no assignee or requester is stored
			// as -1.
			firstActivityRow["ID_USER_REQUESTER"] = firstActivityRow["ID_USER_REQUESTER"].Equals(-1) ? DBNull.Value : firstActivityRow["ID_USER_REQUESTER"];
			firstActivityRow["ID_USER_ASSIGNEE"] = firstActivityRow["ID_USER_ASSIGNEE"].Equals(-1) ? DBNull.Value : firstActivityRow["ID_USER_ASSIGNEE"];
			if (firstActivityRow["ID_USER_ASSIGNEE_REAL"].Equals(-1))
			{
				firstActivityRow["ID_USER_ASSIGNEE_REAL"] = DBNull.Value;
			}
			int actualAssigneeId = DataAccess.GetInt32FieldValue(firstActivityRow, "ID_USER_ASSIGNEE", -1);
			// Every assignee resolved above must belong to the activity's participants, except for
			// SUBFLOW. On failure the action is left unassigned. This counts as an assignment
			// error for every type but PULL, and PULL plus the coordinator-style types get a pull
			// notification instead. For example, a PULL with one non-member candidate ends
			// unassigned, without error and without mapping rows.
			if (!isAssignmentError && type != "SUBFLOW" && actualAssigneeId > 0)
			{
				WorkflowUserIdentity assignee = new WorkflowUserIdentity(actualAssigneeId, myDataAccess);
				if (!assignee.IsMemberOfActivitiesParticipant(processId, activityId))
				{
					firstActivityRow["ID_USER_ASSIGNEE"] = DBNull.Value;
					firstActivityRow["ID_USER_ASSIGNEE_REAL"] = DBNull.Value;
					actualAssigneeId = -1;
					NBMAPTO1 = 0;
					NOTIF_TODO = false;
					isAssignmentError = assignType != "PULL";
					NOTIF_PULL = assignType == "PULL" || assignType == "SAME_AS" || assignType == "SAME_AS_MANAGER" || assignType == "PUSH_MANUAL_BYCOORD" || assignType == "PUSH_MANUAL_BYACTION_ASSIGNEE";
				}
			}
			tm.TraceInformation($"assignType: {assignType} / userIdAssigneeDb: {actualAssigneeId} / isAssignmentError: {isAssignmentError} / isNotifyToDo: {NOTIF_TODO} / isNotifyPullOrToAssign: {NOTIF_PULL} ");
			parameters.Clear();
			parameters.Add("@ID_PROCESS_INST", processInstanceId);
			// Instance ids are numbered per request as MAX+1, and 1 when the request has none.
			// With 1 to 4 present, the new action gets 5 and is named "5-" plus the activity name.
			int maxActivityInstanceId = DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT MAX(ID_ACTIVITY_INST) FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST", parameters), 0) + 1;
			activityInstanceId = maxActivityInstanceId;
			firstActivityRow["ID_ACTIVITY_INST"] = maxActivityInstanceId;
			firstActivityRow["NAME"] = maxActivityInstanceId + "-" + name;
			// An activity that begins a block starts a block whose id is its own instance id, and
			// the block passed in becomes its parent. Any other activity inherits both the block
			// and the parent block passed in.
			bool isBlockStartingActivity = ProcessesManager.IsActivityBeginBlock(processId, activityId);
			if (isBlockStartingActivity)
			{
				firstActivityRow["ID_ACTIVITY_INST_BLOCK"] = maxActivityInstanceId;
				if (blockId.HasValue)
				{
					firstActivityRow["ID_ACTIVITY_INST_PBLOCK"] = blockId;
				}
			}
			else
			{
				if (blockId.HasValue)
				{
					firstActivityRow["ID_ACTIVITY_INST_BLOCK"] = blockId;
				}
				if (parentBlockId.HasValue)
				{
					firstActivityRow["ID_ACTIVITY_INST_PBLOCK"] = parentBlockId;
				}
			}
			ActinstjdsOUT.Tables["WFACTIVITY_INST"].Rows.Add(firstActivityRow);
			string selectCommandText = "SELECT * FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";
			DbDataAdapter dataAdapter = this.myDataAccess.CreateAdapter(selectCommandText, true);
			try
			{
				// On the first SQL failure the id is recomputed and retried up to ten more times,
				// so there are eleven attempts in all. The last failure rolls back and rethrows.
				this.myDataAccess.ExecuteUpdates(dataAdapter, ActinstjdsOUT, "WFACTIVITY_INST");
			}
			catch (SqlException sqlException)
			{
				tm.TraceCatch(sqlException);
				for (int i = 1; i <= 10; i++)
				{
					try
					{
						// If MAX returns null, the previous candidate id is used as the default,
						// so the next try still advances by one.
						maxActivityInstanceId = DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar("SELECT MAX(ID_ACTIVITY_INST) FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST", parameters), maxActivityInstanceId) + 1;
						activityInstanceId = maxActivityInstanceId;
						firstActivityRow["ID_ACTIVITY_INST"] = maxActivityInstanceId;
						firstActivityRow["NAME"] = maxActivityInstanceId + "-" + name;
						if (isBlockStartingActivity)
						{
							firstActivityRow["ID_ACTIVITY_INST_BLOCK"] = maxActivityInstanceId;
							if (blockId.HasValue)
							{
								firstActivityRow["ID_ACTIVITY_INST_PBLOCK"] = blockId;
							}
						}
						else
						{
							if (blockId.HasValue)
							{
								firstActivityRow["ID_ACTIVITY_INST_BLOCK"] = blockId;
							}
							if (parentBlockId.HasValue)
							{
								firstActivityRow["ID_ACTIVITY_INST_PBLOCK"] = parentBlockId;
							}
						}
						this.myDataAccess.ExecuteUpdates(dataAdapter, ActinstjdsOUT, "WFACTIVITY_INST");
						break;
					}
					catch (Exception exception)
					{
						tm.TraceCatch(exception);
						if (i == 10)
						{
							if (transaction)
							{
								tm.TraceRollbackTransaction();
								this.myDataAccess.RollbackTransaction();
							}
							tm.TraceThrow(exception);
							throw;
						}
					}
				}
			}
			// Writes one mapping row per candidate so each can take the pooled action. It also
			// runs when the sole candidate was assigned directly, adding one row for that user. A
			// failed insert is only traced, so the set written may be partial.
			if (!isAssignmentError && assignType == "PULL" && NBMAPTO1 > 0)
			{
				foreach (DataRow participant in participantUsersJds.Tables["USERS"].Rows)
				{
					try
					{
						query = "INSERT INTO WFACTIVITY_INST_MAPTO (ID_PROCESS_INST, ID_ACTIVITY_INST, ID_USER) " + "VALUES (@ID_PROCESS_INST, @ID_ACTIVITY_INST, @ID_USER)";
						parameters.Clear();
						parameters.Add("@ID_PROCESS_INST", processInstanceId);
						parameters.Add("@ID_ACTIVITY_INST", maxActivityInstanceId);
						parameters.Add("@ID_USER", DataAccess.GetInt32FieldValue(participant, "ID_USER", -1));
						this.myDataAccess.ExecuteNonQuery(query, parameters);
					}
					catch (Exception exception)
					{
						tm.TraceCatch(exception);
					}
				}
			}
			// The action is committed before any exception routing or notification, so those steps
			// run after the row is already stored.
			if (transaction)
			{
				tm.TraceCommitTransaction();
				this.myDataAccess.CommitTransaction();
			}
			ActinstjdsOUT?.Dispose();
			participantUsersJds?.Dispose();
			if (isAssignmentError)
			{
				// Looks for a DEFAULTEXCEPTION transition, or an EXCEPTION transition of type
				// ASSIGNMENT_ERROR, leaving this activity.
				query = "SELECT COUNT(*) FROM WFPROCESS_TRANSITION PT WHERE PT.ID_PROCESS=@ID_PROCESS AND PT.ID_ACTIVITY_FROM=@ID_ACTIVITY_FROM\tAND (PT.ID_CONDITION_TYPE='DEFAULTEXCEPTION' OR (PT.ID_CONDITION_TYPE='EXCEPTION' AND PT.ID_EXCEPTION_TYPE='ASSIGNMENT_ERROR'))";
				parameters.Clear();
				parameters.Add("@ID_PROCESS", processId);
				parameters.Add("@ID_ACTIVITY_FROM", activityId);
				if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(query, parameters), 0) > 0)
				{
					// When such a transition exists, the new action is closed at once with
					// ASSIGNMENT_ERROR and its id is returned without sending any notification.
					CloseAction(GetAction(processInstanceId, activityInstanceId), connectedUser, true, "ASSIGNMENT_ERROR", null);
					tm.TraceReturnValue(activityInstanceId);
					return activityInstanceId;
				}
			}
			// Reached by every action not closed through an exception transition, including failed
			// assignments that have no such transition, which are passed on with isAssignmentError
			// set.
			SendNewActionNotifications(processInstanceId, activityInstanceId, connectedUser, NOTIF_PULL, NOTIF_TODO, assignType, actualAssigneeId, isAssignmentError);
			tm.TraceReturnValue(activityInstanceId);
			return activityInstanceId;
		}

        #endregion
        #region CREATE ACTIONS AFTER REQUEST CREATED

        /// <summary>
        /// Creates the start actions of a new request and launches all of them together once they
        /// exist.
        /// </summary>
        private void CreateActionsOnRequestCreated(int processInstanceId, WorkflowUserIdentity connectedUser, WorkflowUserIdentity requester)
		{
			TraceMethod ts = GetTrace("CreateActionsOnRequestCreated", new List<KeyValuePair<string, object>>
			{
				new KeyValuePair<string, object>(nameof (processInstanceId), processInstanceId),
				new KeyValuePair<string, object>(nameof (connectedUser), connectedUser),
				new KeyValuePair<string, object>(nameof (requester), requester)
			});
			ts.TraceEnter();
			// A start activity has no incoming transition from a different activity, so a
			// self-loop does not disqualify it. With A→B and C→C, for example, A and C are starts
			// and B is not.
			string query = "SELECT PA.ID_PROCESS, PA.ID_ACTIVITY FROM WFACTIVITY PA, WFPROCESS_INST PI WHERE PI.ID_PROCESS_INST=@ID_PROCESS_INST AND PA.ID_PROCESS=PI.ID_PROCESS AND ( \tSELECT COUNT(*)  \tFROM WFPROCESS_TRANSITION PT  \tWHERE PA.ID_PROCESS=PT.ID_PROCESS \tAND PA.ID_ACTIVITY=PT.ID_ACTIVITY_TO \tAND PA.ID_ACTIVITY<>PT.ID_ACTIVITY_FROM ) = 0";
			var parameters = new Hashtable {
				{
					"@ID_PROCESS_INST",
					processInstanceId
				}
			};

			var jds = this.myDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY");
			// A process with no start activity cannot begin, so the dataset is disposed and the
			// call throws.
			if (jds.Tables[0].Rows.Count == 0)
            {
				jds.Dispose();
				InvalidOperationException exception = new InvalidOperationException("No action to create.");
				ts.TraceThrow(exception);
				throw exception;
			}
			var startActivityInstances = new List<int>(); 

			foreach (DataRow activity in jds.Tables[0].Rows)
			{
				int processId = DataAccess.GetInt32FieldValue(activity, "ID_PROCESS");
				int activityId = DataAccess.GetInt32FieldValue(activity, "ID_ACTIVITY");
				// Each start activity is created with a loop count of 0 and no block or parent
				// block. Every instance id returned is collected for the single LaunchActions
				// call.
				startActivityInstances.AddRange(CreateActions(connectedUser, processInstanceId, processId, activityId, requester, 0, null, null));
			}

			jds.Dispose();

			LaunchActions(processInstanceId, startActivityInstances, connectedUser, null);

			ts.TraceReturn(null);
		}

        #endregion
    }
}
