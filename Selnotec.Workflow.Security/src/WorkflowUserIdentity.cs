/*
 * Decides what one workflow user may do with processes, requests, actions, comments and attached
 * files, and builds the SQL filters that limit request lists to what that user may see. Most
 * checks read role lists (participants, processes managed, supervised, requested or viewed,
 * activities) that the matching property loads from the database on first read and keeps for the
 * life of the instance, so rights changed in the database later are not seen by an existing
 * identity. Public checks usually try cached role tests such as administrator or process manager
 * first, then fall back to parameterized queries through InnerDataAccess. A supervisor's reach can
 * be narrowed by per-participant data source queries, which GetSupervisorLimitedScopeSQLQuery
 * rewrites into SQL fragments that expect the aliases P_INST and U. Most methods open a
 * TraceMethod that tags entries with this instance's id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Text;
using Selnotec.Security;

namespace Selnotec.Workflow.Security
{
	/// <summary>
	/// Builds on UserIdentity, whose UserId, DirectoryId, Username, IsAdministrator, Active,
	/// Archived and InnerDataAccess supply the identity and the database access that every check
	/// here relies on.
	/// </summary>
	public class WorkflowUserIdentity : UserIdentity
	{
		#region Trace

		/// <summary>
		/// Static, so all instances write to one source; its name is the class's full name, so
		/// trace configuration under that name governs every identity.
		/// </summary>
		private static readonly System.Diagnostics.TraceSource MyTraceSource = new System.Diagnostics.TraceSource(typeof(WorkflowUserIdentity).FullName);
		/// <summary>
		/// A per-instance id and creation time, attached to every trace so that entries from one
		/// identity can be grouped.
		/// </summary>
		private readonly string classInstanceId = Guid.NewGuid().ToString("N");
		/// <summary>
		/// DateTime.Now is local time, unlike the UTC times used for delegation windows and action
		/// locks further down.
		/// </summary>
		private readonly DateTime classInstanceCreatedAt = DateTime.Now;

		#endregion

		#region Structures, enums, classes

		/// <summary>
		/// Bit flags stored in WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS. A participant's value
		/// can combine them, for example 3 = reassign + cancel.
		/// </summary>
		private enum SupervisorRights
		{
			/// <summary>
			/// Powers of two, so each right is a single bit that the two
			/// HasProcessSupervisor...Right methods test with a bitwise AND.
			/// </summary>
			ReassignAction = 1,
			CancelRequest = 2
		}

		#endregion
		
		#region Class variables

		/// <summary>
		/// Turned on only by InitProcessFoldersAsManager when the user manages at least one folder;
		/// read it through IsProcessFolderManager, which runs that load first.
		/// </summary>
		private bool isProcessFolderManager;
		/// <summary>
		/// Turned on only by InitGlobalListsAsManager when the user owns at least one global list
		/// through a participant.
		/// </summary>
		private bool isGlobalListManager;
		/// <summary>
		/// Computed once by InitStatisticsAccess and then kept; read it through
		/// HasStatisticsAccess.
		/// </summary>
		private bool hasStatisticsAccess;
		/// <summary>
		/// Each Hashtable is keyed by id and filled by its Init method; it stays null until that
		/// load runs, which is why callers go through the properties rather than these fields.
		/// </summary>
		private Hashtable participantsAsProcessManagerList;
		private Hashtable processFoldersAsManagerList;
		private Hashtable globalListsAsManagerList;
		private Hashtable processesAsManagerList;
		/// <summary>
		/// Per-process cache of visible request data ids, filled one process at a time by
		/// HasProcessDataAccess and created there on first use.
		/// </summary>
		private Dictionary<int, List<int>> processesRelDataAccessList;
		/// <summary>
		/// Each flag is set at the end of its Init method, on the early-return path too, so a
		/// completed load is not repeated for this instance.
		/// </summary>
		private bool isParticipantsAsProcessManagerListInitialized;
		private bool isProcessFoldersAsManagerListInitialized;
		private bool isGlobalListsAsManagerListInitialized;
		private bool isProcessesAsManagerListInitialized;
		private bool isHasStatisticsAccessInitialized;

		#endregion

		#region Public methods
		
		/// <summary>
		/// Any one of three rights is enough: administrator, manager of the process, or a user
		/// mapped to the participant of that exact activity. Being a participant of another
		/// activity in the same process does not count.
		/// </summary>
		public bool HasActivityQuickApprovalParametersAccess(int processId, int activityId)
		{
			TraceMethod tracer = GetTrace("HasActivityQuickApprovalParametersAccess", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("processId", processId), 
					new KeyValuePair<string, object>("activityId", activityId)
				});
			tracer.TraceEnter();
			// The three tests are ordered cheapest first; && stops at the first one that grants
			// access.
			if (!IsAdministrator &&
                !IsMemberOfProcessManager(processId) &&
				!IsMemberOfActivitiesParticipant(processId, activityId))
			{
				tracer.TraceReturnValue(false);
				return false;
			}
			tracer.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Decides whether the user may open a file attached to process data, request data or
		/// action data. The row must carry a file name, otherwise it throws.
		/// </summary>
		public bool HasAccessToFileData(DataRow fileDataValue)
		{
			// The row must carry the three column groups P_*, PI_* and AI_* read below, as
			// produced by whatever query joins a file value to its owners; a missing column makes
			// the indexer throw.
			TraceMethod tracer = GetTrace("HasAccessToFileData", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("fileDataValue", fileDataValue)
				});
			tracer.TraceEnter();

			// Checked before the administrator shortcut, so even administrators get an exception
			// for a row that is not a file value.
			if (DataAccess.GetStringFieldValue(fileDataValue, "VALUE_FILE_NAME") == null)
			{
				InvalidOperationException ex = new InvalidOperationException("The workflow data file value is invalid.");
				tracer.TraceThrow(ex);
				throw ex;
			}

			// Administrators skip every role and data restriction for files.
			if (IsAdministrator)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// -1 marks an id that the row did not supply. A row where no group is complete leaves
			// processId at -1, and the role tests below then look up process -1.
			int processId = -1;
			int reldataId = -1;
			int requestId = -1;
			// The column groups are tried in this order: process-level data, then request data,
			// then action data. Process-level data has no request, so requestId stays -1. If no
			// group is complete, all three ids stay -1.
			if (fileDataValue["P_ID_PROCESS"] != DBNull.Value && fileDataValue["P_ID_RELDATA"] != DBNull.Value)
			{
				// process data
				processId = DataAccess.GetInt32FieldValue(fileDataValue, "P_ID_PROCESS");
				// Process-level data: the file belongs to the process definition's data rather
				// than to a request, so no request id is read.
				reldataId = DataAccess.GetInt32FieldValue(fileDataValue, "P_ID_RELDATA");
			}
			else if (fileDataValue["PI_ID_PROCESS"] != DBNull.Value && fileDataValue["PI_ID_RELDATA"] != DBNull.Value && fileDataValue["PI_ID_PROCESS_INST"] != DBNull.Value)
			{
				// request data
				processId = DataAccess.GetInt32FieldValue(fileDataValue, "PI_ID_PROCESS");
				reldataId = DataAccess.GetInt32FieldValue(fileDataValue, "PI_ID_RELDATA");
				// Request data carries the request id, which enables the supervisor and acted-in
				// checks below.
				requestId = DataAccess.GetInt32FieldValue(fileDataValue, "PI_ID_PROCESS_INST");
			}
			else if (fileDataValue["AI_ID_PROCESS"] != DBNull.Value && fileDataValue["AI_ID_RELDATA"] != DBNull.Value && fileDataValue["AI_ID_PROCESS_INST"] != DBNull.Value)
			{
				// action data
				processId = DataAccess.GetInt32FieldValue(fileDataValue, "AI_ID_PROCESS");
				reldataId = DataAccess.GetInt32FieldValue(fileDataValue, "AI_ID_RELDATA");
				// Action data is handled like request data: the same three ids, read from the AI_
				// columns.
				requestId = DataAccess.GetInt32FieldValue(fileDataValue, "AI_ID_PROCESS_INST");
			}

			// Managers see any file of their process regardless of data restrictions.
			if (IsMemberOfProcessManager(processId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Supervisors need both the process role and supervision of this specific request.
			if (requestId != -1 && IsMemberOfProcessSupervisor(processId) && IsRequestSupervisor(requestId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Request viewers are participants flagged ACCESS_ALL_REQUESTS='Y'; they see files of
			// every request of the process without the per-data restriction check that ordinary
			// users face.
			if (IsMemberOfProcessRequestViewer(processId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Everyone else must have acted in the request and have access to that data id.
			bool result = HasActedInRequest(requestId) && HasProcessDataAccess(processId, reldataId);

			// Example: a user who assigned an action in request 40 but whose participants are
			// excluded from data 7 by WFPROCESS_RELDATA_RESTRICT gets false for a file in data 7
			// of that request.
			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// The setting is a comma-separated user list, compared case-insensitively after trimming.
		/// A null or empty setting grants nothing.
		/// </summary>
		public bool HasSystemAccess(string setting)
		{
			TraceMethod tracer = GetTrace("HasSystemAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("setting", setting)
				});
			tracer.TraceEnter();

			// Tested before splitting, so a null setting never reaches Split.
			if (string.IsNullOrEmpty(setting))
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			List<string> users = new List<string>(setting.Split(','));
			users = users.ConvertAll(user => user.Trim().ToLowerInvariant());

			// First try: the full username, domain prefix included, lowercased with the invariant
			// culture so the comparison does not depend on the current culture.
			if (users.Contains(Username.ToLowerInvariant()))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Second try without the domain part. IndexOf returns -1 when there is no backslash,
			// so Substring(0) keeps the whole name. Example: CORP\\User2 becomes User2 and matches
			// the entry user2.
			string usernameWithoutDomain = Username.Substring(Username.IndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
			bool result = users.Contains(usernameWithoutDomain.ToLowerInvariant());

			tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanRemoveRequestComment(int processInstanceId, int commentNumber)
		{
			TraceMethod tracer = GetTrace("CanRemoveRequestComment", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("commentNumber", commentNumber)
				});
			tracer.TraceEnter();
			
			// Delegates entirely to CanUpdateRequestComment, so any change to the edit rule
			// changes the removal rule too.
			bool result = CanUpdateRequestComment(processInstanceId, commentNumber);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// True when the user maps to any participant of any process with R or RW comment rights.
		/// </summary>
		public bool CanReadComments()
		{
			TraceMethod tracer = GetTrace("CanReadComments");
			tracer.TraceEnter();

			// The user side of the mapping accepts a direct user match, a directory match, or
			// membership in a mapped group; the same three-way test recurs in most queries of this
			// class. This count spans every process, so one R right anywhere is enough.
			string query = @"SELECT COUNT(*) FROM
							(
								SELECT WFPROCESS_PARTICIPANT.ID_PROCESS 
								FROM WFPARTICIPANT_MAPTO, WFPROCESS_PARTICIPANT
								WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT = WFPROCESS_PARTICIPANT.ID_PARTICIPANT
								  AND ((WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS = N'R') OR (WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS = N'RW'))
								  AND (
										WFPARTICIPANT_MAPTO.ID_USER=@ID_USER
										OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										OR EXISTS (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)
									  )
							) RESULT";
			
			Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			// COUNT(*) yields one row even when nothing matches, so the scalar is 0 rather than
			// missing in that case.
			bool result = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0;

            tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Throws if the request does not exist. Super users read comments without a participant
		/// right.
		/// </summary>
		public bool CanReadRequestComments(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("CanReadComments", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			// Uses a COUNT query instead of GetRequest, so a missing request is reported by this
			// method's own exception before any rights are evaluated.
			if (!RequestExists(processInstanceId))
			{
				throw new InvalidOperationException("The request does not exist.");
			}

			// IsRequestSuperUser covers administrators, process managers and process supervisors
			// of the request's process, so they read comments without any COMMENTS_PERMISSIONS
			// right.
			if (IsRequestSuperUser(processInstanceId))
			{
				return true;
			}

			// Unlike CanReadComments, the join through WFPROCESS_INST limits the match to
			// participants of this request's process.
			string query = @"SELECT COUNT(*) FROM
							(
								SELECT WFPROCESS_PARTICIPANT.ID_PROCESS 
								FROM WFPARTICIPANT_MAPTO, WFPROCESS_PARTICIPANT, WFPROCESS_INST 
								WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT = WFPROCESS_PARTICIPANT.ID_PARTICIPANT
								  AND WFPROCESS_PARTICIPANT.ID_PROCESS = WFPROCESS_INST.ID_PROCESS
								  AND WFPROCESS_INST.ID_PROCESS_INST = @PROCESS_INST_ID
								  AND ((WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS = N'R') OR (WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS = N'RW'))
								  AND (
										WFPARTICIPANT_MAPTO.ID_USER=@ID_USER
										OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										OR EXISTS (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)
									  )
							) RESULT";
			
			Hashtable parameters = new Hashtable
				{
					{ "@PROCESS_INST_ID", processInstanceId },
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			bool result = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0;

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanAddRequestComments(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("CanAddRequestComments", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			// Order of checks: existence and open state first, then super user, then the RW right
			// on a participant of the request's process.
			tracer.TraceEnter();

			// GetRequest throws when the request does not exist. The state must be exactly "open".
			DataRow request = GetRequest(processInstanceId);

			// Closed request can not receive comments
			if (request["ID_STATE"].ToString() != "open")
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			// Tested after the state check, so even super users cannot comment on a request that
			// is not open.
			if (IsRequestSuperUser(processInstanceId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Adding needs exactly RW; a participant with R alone can read but not add.
			string query = @"SELECT COUNT(*) FROM
							(
								SELECT WFPROCESS_PARTICIPANT.ID_PROCESS 
								FROM WFPARTICIPANT_MAPTO, WFPROCESS_PARTICIPANT, WFPROCESS_INST 
								WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT = WFPROCESS_PARTICIPANT.ID_PARTICIPANT
								  AND WFPROCESS_PARTICIPANT.ID_PROCESS = WFPROCESS_INST.ID_PROCESS
								  AND WFPROCESS_INST.ID_PROCESS_INST = @PROCESS_INST_ID
								  AND (WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS = N'RW')
								  AND (
										WFPARTICIPANT_MAPTO.ID_USER=@ID_USER
										OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										OR EXISTS (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)
									  )
							) RESULT";
			
			Hashtable parameters = new Hashtable
				{
					{ "@PROCESS_INST_ID", processInstanceId },
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			bool result = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0;

            tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Editing and removal need the right to add comments, and then either authorship or
		/// super-user status.
		/// </summary>
		public bool CanUpdateRequestComment(int processInstanceId, int commentNumber)
		{
			TraceMethod tracer = GetTrace("CanUpdateRequestComment", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("commentNumber", commentNumber)
				});
			tracer.TraceEnter();

			// This also brings the open-state rule and the existence check, because
			// CanAddRequestComments calls GetRequest, which throws for a missing request.
			if (!CanAddRequestComments(processInstanceId))
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			// Looked up only after the add check passes, so a missing comment throws only for
			// users who could add comments at all.
			int commentAuthorId = GetRequestCommentAuthorId(processInstanceId, commentNumber);

			// Example: a user with RW who wrote comment 4 may edit it; the same user may edit
			// comment 5, written by someone else, only as a super user.
			bool result = IsRequestSuperUser(processInstanceId) || (commentAuthorId == UserId);

            tracer.TraceReturnValue(result);
			return result;
		}

		private int GetRequestCommentAuthorId(int processInstanceId, int commentNumber)
		{
			TraceMethod tracer = GetTrace("GetRequestCommentAuthorId", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("commentNumber", commentNumber)
				});
			tracer.TraceEnter();

			// Throws when the comment does not exist or its author no longer has a USERS row.
			string query = @"SELECT ID_USER_AUTHOR FROM WFPROCESS_INST_COMMENT PIC, USERS 
							WHERE PIC.ID_PROCESS_INST=@PROCESS_INST_ID
							  AND PIC.NUM_COMMENT=@NUM_COMMENT
							  AND PIC.ID_USER_AUTHOR=USERS.ID_USER";
			
			Hashtable parameters = new Hashtable
				{
					{ "@PROCESS_INST_ID", processInstanceId },
					{ "@NUM_COMMENT", commentNumber }
				};

			// The table name passed to ExecuteQuery is the name looked up on the next line.
			DataSet commentData = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST_COMMENT");

			if (commentData.Tables["WFPROCESS_INST_COMMENT"].Rows.Count <= 0)
			{
				throw new InvalidOperationException("The comment does not exist.");
			}

			// Rows without a matching USERS entry are dropped by the join, so the first row always
			// carries an author id here.
			int commentAuthorId = Convert.ToInt32(commentData.Tables[0].Rows[0]["ID_USER_AUTHOR"]);

            tracer.TraceReturnValue(commentAuthorId);
			return commentAuthorId;
		}

		/// <summary>
		/// Returns null, not an empty array, for empty input or when the user has no processes.
		/// Administrators get the input back unfiltered.
		/// </summary>
		public int[] AuthorizeProcesses(int[] ids)
		{
			TraceMethod tracer = GetTrace("AuthorizeProcesses", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("ids", ids)
				});
			// ids must not be null, since its Length is read first.
			tracer.TraceEnter();

			// No ids in the list
			if (ids.Length == 0)
			{
                tracer.TraceReturnValue(null);
				return null;
			}

			// Administrator may do everything
			if (IsAdministrator)
			{
                // The caller's own array instance is returned, not a copy.
                tracer.TraceReturnValue(ids);
				return ids;
			}

			// Only the ids that the user has access to
			int[] processIds = Processes.Count == 0 ? null : Intersect(ids, Processes.Keys);

            // Example: ids {3, 5, 9} and Processes keys {5, 9, 12} give {5, 9}; when nothing
            // matches the result is an empty array, while a user with no processes at all gets
            // null.
            tracer.TraceReturnValue(processIds);
			return processIds;
		}

		public int[] AuthorizeProcesses(ICollection idCol)
		{
			TraceMethod tracer = GetTrace("AuthorizeProcesses", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("idCol", idCol)
				});
			tracer.TraceEnter();

			// No ids in the list
			if (idCol.Count == 0)
			{
                // An empty collection gives null, the same result as an empty array in the other
                // overload.
                tracer.TraceReturnValue(null);
				return null;
			}

            // The collection must hold ints, or CopyTo into int[] throws.
            var ids = new int[idCol.Count];
            // CopyTo keeps the collection's enumeration order; the array overload then applies the
            // administrator and intersection rules.
            idCol.CopyTo(ids, 0);
            int[] filteredIds = AuthorizeProcesses(ids);

            tracer.TraceReturnValue(filteredIds);
			return filteredIds;
		}

		private DataSet GetProcessParticipantAccessRights(int processId)
		{
			TraceMethod tracer = GetTrace("GetProcessParticipantAccessRights", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Returns every SUPERVISOR participant of the process with its rights value, whether
			// or not this user maps to it; GetProcessSupervisorAccessRights filters by membership
			// afterwards.
			string query = "SELECT ID_PARTICIPANT, SUPERVISOR_ACCESSRIGHTS " +
			               " FROM WFPROCESS_PARTICIPANT " +
			               " WHERE WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS " +
			               " AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='SUPERVISOR'";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS", processId }
				};

			DataSet processParticipantsAccessRights = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT");

            tracer.TraceReturnValue(processParticipantsAccessRights);
			return processParticipantsAccessRights;
		}

        private List<int> GetProcessRelDataAccessList(int processId)
		{
			TraceMethod tracer = GetTrace("GetProcessRelDataAccessList", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// The != test in SQL also fails when RESTRICT_ALL is NULL, so only rows with a
			// non-null value other than 'Y' pass that part of the filter.
			const string YesFlag = "Y";

			// Returns the request data ids of a process that the user may see. Data flagged
			// RESTRICT_ALL='Y' is never returned. Data without restriction rows is visible to all.
			// Restricted data is visible only if the user maps to one of its restriction
			// participants.
			string query = "SELECT PR.ID_RELDATA FROM WFPROCESS_RELDATA PR WHERE PR.ID_PROCESS=@ID_PROCESS" +
						   "   AND PR.RESTRICT_ALL!=@RESTRICT_ALL" +
						   "   AND (" +
						   "         NOT EXISTS (" +
						   "                      SELECT PRR.ID_RELDATA" +
						   "                      FROM WFPROCESS_RELDATA_RESTRICT PRR" +
						   "                      WHERE PRR.ID_PROCESS=@ID_PROCESS AND PRR.ID_RELDATA=PR.ID_RELDATA" +
						   "                    )" +
						   "         OR" +
						   "         EXISTS     (" +
						   "                      SELECT PRR.ID_RELDATA" +
						   "                      FROM WFPROCESS_RELDATA_RESTRICT PRR" +
						   "                      WHERE PRR.ID_PROCESS=@ID_PROCESS AND PRR.ID_RELDATA=PR.ID_RELDATA" +
						   "                        AND EXISTS ( ";

			// The query text is finished in one of two branches below, and the delegation branch
			// adds parameters of its own, so the table is created before the branches and the
			// shared parameters are added after them.
			Hashtable parameters = new Hashtable();
			List<int> reldataIds = new List<int>();

			// In partial delegation, the restriction participant must also be one that the
			// delegator delegated to this user. The delegation must be undated or cover the
			// current time.
			if (IsDelegationMode && !IsFullyDelegated)
			{
				// UserId is the delegator here and DelegatedUserId the delegate acting for them;
				// the WFDELEGATE row must name both.
				parameters.Add("@ID_USER_DELEGATE", DelegatedUserId);

				// Both bounds get the same instant, so the delegation must have started by now and
				// not ended yet.
				parameters.Add("@DATE_BEGIN", DateTime.UtcNow);
				parameters.Add("@DATE_END", DateTime.UtcNow);

				// A restriction participant opens the data only if the user maps to it and the
				// user has delegated that participant, with ID_PROCESS and ID_PARTICIPANT set, to
				// this delegate within a current window.
				query += "                                    SELECT PM.ID_PARTICIPANT " +
						 "                                    FROM WFPARTICIPANT_MAPTO PM, WFDELEGATE D " +
						 "                                    WHERE PM.ID_PARTICIPANT=D.ID_PARTICIPANT AND PM.ID_PARTICIPANT=PRR.ID_PARTICIPANT" +
						 "                                      AND ((D.DATE_BEGIN IS NULL AND D.DATE_END IS NULL) OR (D.DATE_BEGIN<=@DATE_BEGIN AND D.DATE_END>=@DATE_END))" +
						 "                                      AND D.ID_USER=@ID_USER" +
						 "                                      AND D.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
						 "                                      AND D.ID_PROCESS IS NOT NULL" +
						 "                                      AND D.ID_PARTICIPANT IS NOT NULL" +
						 "                                      AND (PM.ID_USER=@ID_USER OR PM.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@ID_USER AND UG.ID_GROUP=PM.ID_GROUP))";
			}
			else
			{
				// Outside partial delegation, any mapping of the user to a restriction participant
				// opens the data.
				query += "                                    SELECT PM.ID_PARTICIPANT " +
						 "                                    FROM WFPARTICIPANT_MAPTO PM " +
						 "                                    WHERE PM.ID_PARTICIPANT=PRR.ID_PARTICIPANT" +
						 "                                      AND (" +
						 "                                             PM.ID_USER=@ID_USER" +
						 "                                             OR PM.ID_DIRECTORY=@ID_DIRECTORY" +
						 "                                             OR EXISTS (" +
						 "                                                         SELECT UG.ID_GROUP" + 
						 "                                                         FROM USERS_GROUPS UG" + 
						 "                                                         WHERE UG.ID_USER=@ID_USER" +
						 "                                                           AND UG.ID_GROUP=PM.ID_GROUP" +
						 "                                                       )" +
						 "                                           ) ";
			}

			// Closes the EXISTS, the restriction subquery and the outer AND group opened in the
			// first part of the query.
			query += "                                  )" +
					 "                    )" +
					 "       )";

			// Added after the branches so both query forms share them; @ID_PROCESS serves the
			// outer query and both restriction subqueries.
			parameters.Add("@ID_PROCESS", processId);
			parameters.Add("@RESTRICT_ALL", YesFlag);
			parameters.Add("@ID_USER", UserId);
			parameters.Add("@ID_DIRECTORY", DirectoryId);

			DataSet reldataAccess = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_RELDATA");

			foreach (DataRow reldataAccessRow in reldataAccess.Tables["WFPROCESS_RELDATA"].Rows)
			{
				// Skips duplicate ids. A null ID_RELDATA would be read as -1.
				if (!reldataIds.Contains(DataAccess.GetInt32FieldValue(reldataAccessRow, "ID_RELDATA", -1)))
				{
					// Example: rows 7, 7, 9 give the list [7, 9].
					reldataIds.Add(DataAccess.GetInt32FieldValue(reldataAccessRow, "ID_RELDATA", -1));
				}
			}

			tracer.TraceReturnValue(reldataIds);
			return reldataIds;
		}

		/// <summary>
		/// Returns -1 when the user maps to no SUPERVISOR participant of the process. Otherwise it
		/// returns the bitwise union of the SUPERVISOR_ACCESSRIGHTS of every supervisor participant
		/// the user belongs to. Example: rights 1 and 2 give 3.
		/// </summary>
		public int GetProcessSupervisorAccessRights(int processId)
		{
			TraceMethod tracer = GetTrace("GetProcessSupervisorAccessRights", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// accessRights collects the final value, j serves as bit counter and loop index, and
			// participantAccessRights first holds the largest rights value and later the vector
			// length.
			int accessRights = 0;
			int j = 0;
		    int participantAccessRights = 0;

            // Keyed by participant id, mapping each supervisor participant of this user to its raw
            // rights value.
            Hashtable supervisorParticipants = new Hashtable();
			
            bool isProcessSupervisor = false;
            
            DataSet processParticipantsAccessRights = GetProcessParticipantAccessRights(processId);

            foreach (DataRow supervisorDetails in processParticipantsAccessRights.Tables["WFPROCESS_PARTICIPANT"].Rows)
            {
                int supervisorParticipantId = DataAccess.GetInt32FieldValue(supervisorDetails, "ID_PARTICIPANT", -1);
                // A null rights value reads as -1. Such a participant still makes the user a
                // supervisor but sets no bits, so the result can be 0.
                int supervisorRights = DataAccess.GetInt32FieldValue(supervisorDetails, "SUPERVISOR_ACCESSRIGHTS", -1);

                // Membership uses the cached Participants list, so no query runs per row.
                if (IsMemberOfParticipant(supervisorParticipantId))
                {
                    isProcessSupervisor = true;
                    supervisorParticipants.Add(supervisorParticipantId, supervisorRights);

                    // Keeps the largest single rights value; it only sizes the bit vector below.
                    if (participantAccessRights < supervisorRights)
                    {
                        participantAccessRights = supervisorRights;
                    }
                }
            }

            // -1 means not a supervisor at all and differs from 0, which means a supervisor whose
            // participants carry no rights bits.
            if (!isProcessSupervisor)
			{
				tracer.TraceReturnValue(-1);
				return -1;
			}
			
			// Counts the bits needed for the largest value. Example: for 5, the checks 1<=5, 2<=5
			// and 4<=5 pass and 8 fails, so j ends at 3.
			while (Math.Pow(2, j) <= participantAccessRights)
			{
				j++;
			}

			// One slot more than the bit count. The extra top slot stays 0 and adds nothing to the
			// result.
			participantAccessRights = j+1;

			// Example: a largest value of 3 gives j = 2 and a vector of length 3, indices 0 to 2.
			int[] reconstituedVector = new int[participantAccessRights];
			
			for (j = 0; j < participantAccessRights; j++)
			{
				reconstituedVector[j] = 0;
			}

            // Example: participants with rights 5 and 3. The largest is 5, so the vector has 4
            // slots; 5 sets indices 2 and 0, 3 sets indices 1 and 0, giving [1,1,1,0] and a
            // rebuilt value of 7.
            foreach (int supervisorParticipantRights in supervisorParticipants.Values)
			{
				int tmpUserRight = supervisorParticipantRights;

				// Peels off the highest set bit on each pass. Example: 5 sets index 2 and leaves
				// 1, then sets index 0. Rights that are 0 or negative set nothing.
				while (tmpUserRight > 0)
				{
					j = 0;
					// Finds the highest set bit: the loop stops at the first power above
					// tmpUserRight, so j - 1 is that bit. Example: for 6, j ends at 3 and bit 2
					// (value 4) is taken, leaving 2.
					while (Math.Pow(2, j) <= tmpUserRight)
					{
						j++;
					}
					
					reconstituedVector[j - 1] = 1;
					tmpUserRight = tmpUserRight - Convert.ToInt32(Math.Pow(2, j - 1));
				}
			}

			// Rebuilds the integer from the bit vector, so any bit set by any participant is kept.
			for (j = 0; j < participantAccessRights; j++)
			{
				// Example: vector [1,0,1,0] adds 1 and 4, returning 5.
				if (reconstituedVector[j] == 1)
				{
					accessRights += Convert.ToInt32(Math.Pow(2, j));
				}
			}

			tracer.TraceReturnValue(accessRights);
			return accessRights;
		}

		private DataSet GetProcessSupervisorParticipantsOrderedByDataSourceQuery(WorkflowUserIdentity user, int processId)
		{
			TraceMethod tracer = GetTrace("GetProcessSupervisorParticipantsOrderedByDataSourceQuery", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("user", user), 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Unlike GetProcessParticipantAccessRights, this keeps only supervisor participants
			// that the given user maps to. The ORDER BY decides in which order callers meet
			// restricted and unrestricted participants; where NULL sorts depends on the database.
			string query = "SELECT ID_PROCESS, ID_PARTICIPANT, DATASOURCE_QUERY FROM WFPROCESS_PARTICIPANT " +
						   "WHERE ID_PARTICIPANT_ROLE='SUPERVISOR' " +
						   " AND EXISTS (SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
						   "    FROM WFPARTICIPANT_MAPTO " +
						   "    WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
						   "    AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER" +
						   "        OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY" +
						   "        OR EXISTS" +
						   "            (SELECT USERS_GROUPS.ID_GROUP" +
						   "            FROM USERS_GROUPS" +
						   "            WHERE USERS_GROUPS.ID_USER=@ID_USER" +
						   "            AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)))" +
						   " AND ID_PROCESS=@ID_PROCESS ORDER BY DATASOURCE_QUERY";

			// The identity is taken from the user argument rather than this, although the callers
			// shown pass this.
			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS", processId },
					{ "@ID_USER", user.UserId },
					{ "@ID_DIRECTORY", user.DirectoryId }
				};

			DataSet processSupervisorParticipants = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT");

			tracer.TraceReturnValue(processSupervisorParticipants);
			return processSupervisorParticipants;
		}

		/// <summary>
		/// Throws if the process does not exist. Access comes from the process list or, failing
		/// that, from having acted in one of its requests, which in delegation mode also needs
		/// participation.
		/// </summary>
		public bool HasProcessAccess(int processId)
		{
			TraceMethod tracer = GetTrace("HasProcessAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Throws if the process does not exist 
			GetProcess(processId);

			// AuthorizeProcesses returns null or an empty array when denied, so both count as no
			// access; administrators always pass here because their ids come back unfiltered.
			int[] authorizedProcesses = AuthorizeProcesses(new[] { processId });
			if (authorizedProcesses != null && authorizedProcesses.Length > 0)
			{	
				tracer.TraceReturnValue(true);
				return true;
			}

			if (IsDelegationMode)
			{
				if (IsMemberOfProcessParticipant(processId))
				{
					if (HasActedInProcessRequests(processId))
					{
						tracer.TraceReturnValue(true);
						return true;
					}
				}
			}
			else
			{
				// Outside delegation, having acted in any request of the process is enough, even
				// without a current participant mapping.
				if (HasActedInProcessRequests(processId))
				{
					tracer.TraceReturnValue(true);
					return true;
				}
			}

			tracer.TraceReturnValue(false);
			return false;
		}

		public bool HasProcessGraphicalViewAccess(int processId)
		{
			TraceMethod tracer = GetTrace("HasProcessGraphicalViewAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			if (IsAdministrator || IsMemberOfProcessManager(processId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Lists participants flagged VIEW_GRAPHICS='Y'; the loop then checks this user's
			// cached membership for each, stopping at the first hit.
			string query = "SELECT ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND VIEW_GRAPHICS='Y'";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS", processId }
				};

			DataSet reldataAccess = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_PARTICIPANT");
			foreach (DataRow reldataAccessRow in reldataAccess.Tables[0].Rows)
			{
				if (IsMemberOfParticipant(DataAccess.GetInt32FieldValue(reldataAccessRow, "ID_PARTICIPANT")))
				{
					// The DataSet is disposed on both exits of the loop.
					reldataAccess.Dispose();
					tracer.TraceReturnValue(true);
					return true;
				}
			}
			reldataAccess.Dispose();

			tracer.TraceReturnValue(false);
			return false;
		}

		public bool HasProcessSupervisorRequestCancellationRight(int processId)
		{
			TraceMethod tracer = GetTrace("HasProcessSupervisorRequestCancellationRight", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Tests the CancelRequest bit (value 2) of the combined supervisor rights.
			int supervisorAccessRights = GetProcessSupervisorAccessRights(processId);
			// Example: rights 3 gives 3 & 2 = 2, so true; rights 1 gives 0, so false. The -1 test
			// comes first because -1 has every bit set and would otherwise pass.
			bool result = supervisorAccessRights != -1 && Convert.ToBoolean(supervisorAccessRights & (int) SupervisorRights.CancelRequest);

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool HasProcessSupervisorActionReassignmentRight(int processId)
		{
			TraceMethod tracer = GetTrace("HasProcessSupervisorActionReassignmentRight", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Tests the ReassignAction bit (value 1) of the combined supervisor rights.
			int supervisorAccessRights = GetProcessSupervisorAccessRights(processId);
			// Example: rights 1 or 3 pass; rights 2 alone does not.
			bool result = supervisorAccessRights != -1 && Convert.ToBoolean(supervisorAccessRights & (int)SupervisorRights.ReassignAction);

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool HasProcessDataAccess(int processId, int relDataId)
		{
			TraceMethod tracer = GetTrace("HasProcessDataAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId), 
					new KeyValuePair<string, object>("relDataId", relDataId)
				});
			tracer.TraceEnter();

			// The per-process list is loaded once and kept for this identity's lifetime. Later
			// changes to data restrictions are not seen by the same instance.
			if (processesRelDataAccessList == null)
			{
				processesRelDataAccessList = new Dictionary<int, List<int>>();
			}
            if (!processesRelDataAccessList.ContainsKey(processId))
            {
                processesRelDataAccessList.Add(processId, GetProcessRelDataAccessList(processId));
            }
            // Example: visible ids [7, 9] and relDataId 8 give false.
            bool result = processesRelDataAccessList[processId].Contains(relDataId);

			tracer.TraceReturnValue(result);
			return result;
		}

		public bool IsProcessSuperUser(int processId)
		{
			TraceMethod tracer = GetTrace("IsProcessSuperUser", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // Process supervisors count here for the whole process, without the per-request scope
            // check that IsRequestSupervisor applies to limited supervisors.
            bool result = IsAdministrator ||
                          IsMemberOfProcessManager(processId) ||
                          IsMemberOfProcessSupervisor(processId);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Rules, in order: closed actions, ROUTE/SUBFLOW activities and system-assigned actions
		/// are never assignable. Super users then pass. Otherwise the assignment type decides.
		/// </summary>
		public bool CanAssignAction(int processInstanceId, int activityInstanceId, bool isSuperUserMode)
		{
			TraceMethod tracer = GetTrace("CanAssignAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
					new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode)
				});
			tracer.TraceEnter();
			
			const string PullAssignType = "PULL";
			const string PushManualByInitiatorAssignType = "PUSH_MANUAL_BYINITIATOR";
			const string PushManualByActionAssigneeAssignType = "PUSH_MANUAL_BYACTION_ASSIGNEE";
			const string PushManualByCoordinatorAssignType = "PUSH_MANUAL_BYCOORD";
			const string PushAutoHumanAssignType = "PUSH_AUTO_HUMAN";
			const string PushAutoInitiatorActivityAssignType = "PUSH_AUTO_INITIATOR";
			const string PushAutoInitiatorManagerActivityAssignType = "PUSH_AUTO_INITIATOR_MANAGER";
			const string PushAutoRequesterActivityAssignType = "PUSH_AUTO_REQUESTER";
			const string PushAutoRequesterManagerActivityAssignType = "PUSH_AUTO_REQUESTER_MANAGER";
			const string SameAsActivityAssignType = "SAME_AS";
			const string SameAsActivityManagerAssignType = "SAME_AS_MANAGER";

			const string ClosedState = "closed";
			const string RouteActivityType = "ROUTE";
			const string SubflowActivityType = "SUBFLOW";
			const string PushAutoSystemAssignType = "PUSH_AUTO_SYSTEM";

			// GetAction throws when the action does not exist, so every check below has a row.
			DataRow oActivity = GetAction(processInstanceId, activityInstanceId);

			// Missing integer columns take the -1 default and missing strings the empty default
			// passed here, so a null assign type ends in the default case and returns false.
			int processId = DataAccess.GetInt32FieldValue(oActivity, "ID_PROCESS", -1);
			string activityType = DataAccess.GetStringFieldValue(oActivity, "ID_ACTIVITY_TYPE", string.Empty);
			int reldataIdAssign = DataAccess.GetInt32FieldValue(oActivity, "ID_RELDATA_ASSIGN", -1);
			int activityAssignId = DataAccess.GetInt32FieldValue(oActivity, "ID_ACTIVITY_ASSIGN_AS", -1);
			int userAssignee = DataAccess.GetInt32FieldValue(oActivity, "ID_USER_ASSIGNEE", -1);
            int userRequester = DataAccess.GetInt32FieldValue(oActivity, "ID_USER_REQUESTER", -1);
			int processAssignId = DataAccess.GetInt32FieldValue(oActivity, "ID_PROCESS_ASSIGN", -1);
			string assignType = DataAccess.GetStringFieldValue(oActivity, "ID_ASSIGN_TYPE", string.Empty);
			int participantId = DataAccess.GetInt32FieldValue(oActivity, "ID_PARTICIPANT", -1);
			string state = DataAccess.GetStringFieldValue(oActivity, "ID_STATE", string.Empty);

			// An action with an assignee counts as already started. The manual push types below
			// only allow assignment before that.
			bool isActivityAlreadyStarted = userAssignee != -1;
			// These three refusals come before the super-user checks, so not even administrators
			// can assign closed, routing, subflow or system-assigned actions.
			if (state == ClosedState)
			{
				tracer.TraceReturnValue(false);
				return false;
			}
			if (activityType == RouteActivityType || activityType == SubflowActivityType)
			{
				tracer.TraceReturnValue(false);
				return false;
			}
			if (assignType == PushAutoSystemAssignType)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			// Super user host mode management
			bool isSupervisorMode = false;
			bool supervisorCanAssignAction = false;
			// The caller's super-user flag is only a request. It is re-checked against the actual
			// roles, and a request supervisor is treated as super user only with the reassign
			// right.
			if (isSuperUserMode)
			{	
				isSuperUserMode = IsAdministrator || IsMemberOfProcessManager(processId);
                if (!isSuperUserMode && IsRequestSupervisor(processInstanceId))
                {
                    isSupervisorMode = true;
                    isSuperUserMode = true;
                    supervisorCanAssignAction = HasProcessSupervisorActionReassignmentRight(processId);
                }
			}

			if (isSuperUserMode)
			{
				// Example: a request supervisor without the reassign bit leaves this block and is
				// judged by the assignment type like any other user.
				bool isAbleToReassignAction = !isSupervisorMode || supervisorCanAssignAction;
				if (isAbleToReassignAction)
				{
					tracer.TraceReturnValue(true);
					return true;
				}
			}

			bool result;
			switch (assignType)
			{
				// Automatic and same-as types never allow manual assignment except through the
				// super-user path above.
				case PushAutoHumanAssignType:
				case PushAutoInitiatorActivityAssignType:
				case PushAutoInitiatorManagerActivityAssignType:
				case PushAutoRequesterActivityAssignType:
				case PushAutoRequesterManagerActivityAssignType:
				case SameAsActivityAssignType:
				case SameAsActivityManagerAssignType:
					result = false;
					break;

				// Check that the user is a process requester
				// and if the activity is not started
				case PushManualByInitiatorAssignType:
					// Only the requester of the request may push-assign, and only while nobody
					// holds the action.
					if (userRequester != -1)
					{
						// Example: the requester may push-assign action 31 while it has no
						// assignee; once it has one, even the requester gets false.
						result = userRequester == UserId && !isActivityAlreadyStarted;
					}
					else
					{
						result = false;
					}
					break;

				// Check that the user is the activity assignee
				// and if the activity is not started
				case PushManualByActionAssigneeAssignType:
					// The assigner is whoever last held the referenced activity in this request,
					// taken as the highest action instance id with an assignee.
					int requestActivityLastActionAssignee = GetRequestActivityLastActionAssignee(processInstanceId, activityAssignId);
					if (requestActivityLastActionAssignee != -1)
					{
						// Compared against this user's id; a request where the referenced activity
						// never had an assignee yields -1 and therefore false.
						result = requestActivityLastActionAssignee == UserId && !isActivityAlreadyStarted;
					}
					else
					{
						result = false;
					}
					break;

				// Check that the user is a coordinator
				// or data driven coordinator
				case PushManualByCoordinatorAssignType:
					// Coordinator membership comes from COORDINATOR='Y' mappings of the user,
					// direct, by directory or by group; whether the action already has an assignee
					// is not checked.
					result = IsMemberOfCoordinator(participantId);
					break;

				// Check that the user belongs to the activity participant
				// or data driven participant if the activity is the pull assignment type
				case PullAssignType:
					// For self service, a data-driven pool is checked against the per-instance
					// user list; otherwise participant membership is checked.
					result = reldataIdAssign != -1 ?
						IsAssignableToAction(processInstanceId, activityInstanceId) :
						IsMemberOfParticipant(participantId);
					break;

				default:
					result = false;
					break;
			}

			// Only the PULL case and the three manual push cases can return true from this switch.
			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Checks both sides: this user must be allowed to assign the action, and the assignee must
		/// be active, not archived, and a participant of the activity. The assignee check applies
		/// even to super users.
		/// </summary>
		public bool CanAssignUserToAction(int processInstanceId, int activityInstanceId, WorkflowUserIdentity assignee, bool isSuperUserMode)
		{
			TraceMethod tracer = GetTrace("CanAssignUserToAction", new List<KeyValuePair<string,object>>
				{
					new KeyValuePair<string,object>("processInstanceId", processInstanceId),
					new KeyValuePair<string,object>("activityInstanceId", activityInstanceId),
					new KeyValuePair<string,object>("assignee", assignee),
					new KeyValuePair<string,object>("isSuperUserMode", isSuperUserMode)
				});
			tracer.TraceEnter();

			const string PullAssignType = "PULL";

			// Checked before anything else so a null assignee throws rather than failing a later
			// member access.
			if (assignee == null)
			{
				ArgumentNullException ex = new ArgumentNullException("assignee");
				tracer.TraceThrow(ex);
				throw ex;
			}

			// Checks if the supervisor can reassign the action yet.
			bool isSupervisorMode = false;
			bool supervisorCanAssignAction = false;

			// The assignee's account state is tested before any query, so an inactive or archived
			// assignee is refused without reading the action.
			if (!assignee.Active || assignee.Archived)
			{
				tracer.TraceReturnValue(false);
				return false;
			}
		
			// Loaded here although CanAssignAction loads the same row again; this method needs the
			// columns for its own checks.
			DataRow oActivity = GetAction(processInstanceId, activityInstanceId);

			int processId = DataAccess.GetInt32FieldValue(oActivity, "ID_PROCESS", -1);
			int activityId = DataAccess.GetInt32FieldValue(oActivity, "ID_ACTIVITY", -1);
			string state = DataAccess.GetStringFieldValue(oActivity, "ID_STATE", string.Empty);
			string assignType = DataAccess.GetStringFieldValue(oActivity, "ID_ASSIGN_TYPE", string.Empty);
			int participantId = DataAccess.GetInt32FieldValue(oActivity, "ID_PARTICIPANT", -1);
			int reldataIdAssign = DataAccess.GetInt32FieldValue(oActivity, "ID_RELDATA_ASSIGN", -1);

			// Check that the user can assign an action to someone else
			if (!CanAssignAction(processInstanceId, activityInstanceId, isSuperUserMode))
			{
				// CanAssignAction applies its own super-user promotion, and the block below
				// repeats it because this method needs the outcome to decide on the pool check.
				tracer.TraceReturnValue(false);
				return false;
			}

			// Check that the assignee belongs to the participant or to the coordinator of the activity
			if (!assignee.IsMemberOfActivitiesParticipant(processId, activityId))
			{
				// Evaluated on the assignee's identity, so it loads the assignee's activity list,
				// not this user's. This applies even in super-user mode.
				tracer.TraceReturnValue(false);
				return false;
			}

			// Supervisor rights management
			if (isSuperUserMode)
			{
                // Same promotion rules as in CanAssignAction: the flag is re-derived from real
                // roles, and a request supervisor counts only with the reassign bit.
                isSuperUserMode = IsAdministrator || IsMemberOfProcessManager(processId);
                if (!isSuperUserMode && IsRequestSupervisor(processInstanceId))
                {
                    isSupervisorMode = true;
                    isSuperUserMode = true;
                    supervisorCanAssignAction = HasProcessSupervisorActionReassignmentRight(processId);
                }
			}

			// Check that the assignee inherits from a participant or a coordinator
			if (isSuperUserMode && (!isSupervisorMode || supervisorCanAssignAction))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// When the pool comes from request data, the assignee must appear in the user list
			// resolved from that data. A null list means nobody qualifies.
			if (reldataIdAssign != -1)
			{
				// Coordinator or participant defined by a data and the assignee is not on the user list defined by a data
                DataSet pDSUser = GetParticipantUsersFromRequestData(participantId, processInstanceId, reldataIdAssign, false);

				if (pDSUser == null)
				{
					// isCoordinator is false, so the ordinary participant mapping defines the
					// pool, not the coordinator flag.
					tracer.TraceReturnValue(false);
					return false;
				}

				DataView dtView = pDSUser.Tables[0].DefaultView;
				// DataView.Find searches the sort key, so the sort must be set before Find.
				dtView.Sort = "ID_USER";
				// Find returns the row index or -1; the value is matched against the ID_USER sort
				// column.
				if (dtView.Find(assignee.UserId) < 0)
				{
					dtView.Dispose();
					pDSUser.Dispose();
					tracer.TraceReturnValue(false);
					return false;
				}

				dtView.Dispose();
				pDSUser.Dispose();
			}

			// Check that the assignee is the user
			if (assignType == PullAssignType)
			{
                // For self service the only allowed assignee is the caller itself, which amounts
                // to taking the action.
                tracer.TraceReturnValue(UserId == assignee.UserId);
				return UserId == assignee.UserId;
			}

			// For the manual push types, passing CanAssignAction plus the assignee checks above is
			// enough.
			tracer.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Cancellation needs an open action with a CANCEL exception transition or a default
		/// exception transition. Without such a transition, even administrators cannot cancel.
		/// </summary>
		public bool CanCancelAction(int processInstanceId, int activityInstanceId)
		{
			TraceMethod tracer = GetTrace("CanCancelAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
				});
			tracer.TraceEnter();

			// One row per qualifying outgoing transition of the action's activity; the action
			// columns repeat on every row, so the first row supplies the process and the assignee.
			string query = "SELECT PAI.ID_PROCESS, PAI.ID_USER_ASSIGNEE, PT.CONDITION, PT.ID_CONDITION_TYPE, PT.ID_EXCEPTION_TYPE " +
			               " FROM WFPROCESS_TRANSITION PT, WFACTIVITY_INST PAI " +
			               " WHERE PT.ID_PROCESS=PAI.ID_PROCESS " +
			               " AND PT.ID_ACTIVITY_FROM=PAI.ID_ACTIVITY " +
			               " AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST " +
						   " AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
						   " AND PAI.ID_STATE='open'" +
						   " AND ((PT.ID_CONDITION_TYPE='EXCEPTION' AND PT.ID_EXCEPTION_TYPE='CANCEL') OR PT.ID_CONDITION_TYPE='DEFAULTEXCEPTION')";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY_INST", activityInstanceId }
				};

			DataSet exceptionCancel = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_TRANSITION");

			// No row means either a closed or missing action or no CANCEL or default exception
			// leaving its activity.
			if (exceptionCancel.Tables[0].Rows.Count == 0)
			{
				tracer.TraceInformation("The activity instance is closed or no valid exception management has been found");
				tracer.TraceReturnValue(false);
				return false;
			}

		    int processId = DataAccess.GetInt32FieldValue(exceptionCancel.Tables[0].Rows[0], "ID_PROCESS", -1);

			// Admin and process manager always may cancel
			if (IsAdministrator || IsMemberOfProcessManager(processId))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Request exception management as the process participant
			if (DataAccess.GetInt32FieldValue(exceptionCancel.Tables[0].Rows[0], "ID_USER_ASSIGNEE", -1) == UserId)
			{
				// The assignee may cancel through a default exception, through a cancel exception
				// with no condition, or through one whose condition is the user token; any other
				// condition leaves that transition to someone else.
				foreach (DataRow dtRow in exceptionCancel.Tables[0].Rows)
				{
					// Both values are typed string, so == compares their contents.
					string conditionType = DataAccess.GetStringFieldValue(dtRow, "ID_CONDITION_TYPE", null);
					string condition = DataAccess.GetStringFieldValue(dtRow, "CONDITION", null);
// ReSharper disable PossibleUnintendedReferenceComparison
					if (conditionType == "DEFAULTEXCEPTION" || condition == null || condition == "<WF_EXCEPTION_CANCEL_USER>")
// ReSharper restore PossibleUnintendedReferenceComparison
					{
						tracer.TraceReturnValue(true);
						return true;
					}
				}
			}

			// Request exception management as the supervisor
			if (IsMemberOfProcessSupervisor(processId) && IsRequestSupervisor(processInstanceId))
			{
				// Same rule as for the assignee, with the supervisor token as the accepted
				// condition; reached only when the user is a process supervisor whose scope covers
				// this request.
				foreach (DataRow dtRow in exceptionCancel.Tables[0].Rows)
				{
					string conditionType = DataAccess.GetStringFieldValue(dtRow, "ID_CONDITION_TYPE", null);
					string condition = DataAccess.GetStringFieldValue(dtRow, "CONDITION", null);
// ReSharper disable PossibleUnintendedReferenceComparison
					if (conditionType == "DEFAULTEXCEPTION" || condition == null || condition == "<WF_EXCEPTION_CANCEL_SUPERVISOR>")
// ReSharper restore PossibleUnintendedReferenceComparison
					{
						tracer.TraceReturnValue(true);
						return true;
					}
				}
			}

			tracer.TraceReturnValue(false);
			return false;
		}

		/// <summary>
		/// Undoing an assignment needs an open, assigned, non-routing, non-system action. Super
		/// users pass; the holder may release it for the manual and self-service types; a
		/// coordinator may release coordinator-pushed actions.
		/// </summary>
		public bool CanCancelActionAssignment(int processInstanceId, int activityInstanceId, bool isSuperUserMode)
		{
			TraceMethod tracer = GetTrace("CanCancelActionAssignment", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
					new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode)
				});
			tracer.TraceEnter();

			const string RouteActivityType = "ROUTE";
			const string SubflowActivityType = "SUBFLOW";
			const string PullAssignType = "PULL";
			const string PushManualByInitiatorAssignType = "PUSH_MANUAL_BYINITIATOR";
			const string PushManualByActionAssigneeAssignType = "PUSH_MANUAL_BYACTION_ASSIGNEE";
			const string PushManualByCoordinatorAssignType = "PUSH_MANUAL_BYCOORD";
			const string PushAutoSystemAssignType = "PUSH_AUTO_SYSTEM";
			const string ClosedState = "closed";

			// GetAction throws when the action does not exist.
			DataRow oActivity = GetAction(processInstanceId, activityInstanceId);
		    bool isSupervisorMode = false;
		    bool supervisorCanReassignAction = false;

			int processId = DataAccess.GetInt32FieldValue(oActivity, "ID_PROCESS", -1);
			int activityId = DataAccess.GetInt32FieldValue(oActivity, "ID_ACTIVITY", -1);
			string activityType = DataAccess.GetStringFieldValue(oActivity, "ID_ACTIVITY_TYPE", string.Empty);
			int reldataIdAssign = DataAccess.GetInt32FieldValue(oActivity, "ID_RELDATA_ASSIGN", -1);
			int activityAssignId = DataAccess.GetInt32FieldValue(oActivity, "ID_ACTIVITY_ASSIGN_AS", -1);
			int userAssignee = DataAccess.GetInt32FieldValue(oActivity, "ID_USER_ASSIGNEE", -1);
			int userRequester = DataAccess.GetInt32FieldValue(oActivity, "ID_USER_REQUESTER", -1);
			int processAssignId = DataAccess.GetInt32FieldValue(oActivity, "ID_PROCESS_ASSIGN", -1);
			string assignType = DataAccess.GetStringFieldValue(oActivity, "ID_ASSIGN_TYPE", string.Empty);
			int participantId = DataAccess.GetInt32FieldValue(oActivity, "ID_PARTICIPANT", -1);
			string state = DataAccess.GetStringFieldValue(oActivity, "ID_STATE", string.Empty);

			if (state == ClosedState)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			// An unassigned action has no assignment to undo, even for super users.
			if (userAssignee == -1)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			if (activityType == RouteActivityType || activityType == SubflowActivityType)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			if (assignType == PushAutoSystemAssignType)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			if (isSuperUserMode)
			{
                // Same promotion as in the assignment checks: the caller's flag becomes real only
                // for administrators, process managers, or request supervisors with the reassign
                // bit.
                isSuperUserMode = IsAdministrator || IsMemberOfProcessManager(processId);
                if (!isSuperUserMode && IsRequestSupervisor(processInstanceId))
                {
                    isSupervisorMode = true;
                    isSuperUserMode = true;
                    supervisorCanReassignAction = HasProcessSupervisorActionReassignmentRight(processId);
                }
			}

			if (isSuperUserMode && (!isSupervisorMode || supervisorCanReassignAction))
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// The holder may release these four types; for automatic types only the super-user
			// path above can return true.
			if (assignType == PullAssignType ||
                assignType == PushManualByInitiatorAssignType ||
				assignType == PushManualByActionAssigneeAssignType ||
				assignType == PushManualByCoordinatorAssignType)
			{
				if (UserId == userAssignee)
				{
					tracer.TraceReturnValue(true);
					return true;
				}
			}

			// A coordinator who is not the holder may still release a coordinator-pushed action.
			bool result = assignType == PushManualByCoordinatorAssignType && IsMemberOfCoordinator(participantId);

            tracer.TraceReturnValue(result);
            return result;
		}

		public bool CanCancelSystemActionsInTimeout()
		{
			TraceMethod tracer = GetTrace("CanCancelSystemActionsInTimeout");
			tracer.TraceEnter();

			// Administrator only; no process-level right applies to this batch operation.
			bool result = IsAdministrator;

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanCancelOverdueActionsWithException()
		{
			TraceMethod tracer = GetTrace("CanCancelOverdueActionsWithException");
			tracer.TraceEnter();

			// Administrator only, whatever the process of the overdue actions.
			bool result = IsAdministrator;

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanCancelOverdueActionAssignments()
		{
			TraceMethod tracer = GetTrace("CanCancelOverdueActionAssignments");
			tracer.TraceEnter();

			// Administrator only, like the other engine-wide batch operations.
			bool result = IsAdministrator;

            tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanCompleteAction(int processInstanceId, int activityInstanceId, int engineDataProtectionLockTimeout)
		{
			TraceMethod tracer = GetTrace("CanCompleteAction", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("processInstanceId", processInstanceId),
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout)
				});
			tracer.TraceEnter();

			// Loads the row and defers to the DataRow overload, so both entry points apply
			// identical rules; GetAction throws for an unknown action.
			DataRow oActivity = GetAction(processInstanceId, activityInstanceId);

			bool result = CanCompleteAction(oActivity, engineDataProtectionLockTimeout);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Administrators and managers skip the participant checks but still cannot open parameters
		/// of closed, routing, subflow, manual or system actions. Other users also need completion
		/// rights.
		/// </summary>
		public bool HasActionInteractiveParametersAccess(DataRow action, int engineDataProtectionLockTimeout)
		{
			TraceMethod tracer = GetTrace("HasActionInteractiveParametersAccess", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("action", action),
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout)
				});
			tracer.TraceEnter();

			int processId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS", -1);
			string activityType = DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE", string.Empty);

			if (!IsAdministrator && !IsMemberOfProcessManager(processId))
			{
				// MANUAL is tested first so such actions are refused without running the
				// completion checks.
				if (activityType == "MANUAL" || !CanCompleteAction(action, engineDataProtectionLockTimeout))
				{
					tracer.TraceReturnValue(false);
					return false;
				}
			}
			else
			{
				// Administrators and managers face the same exclusions CanCompleteAction applies,
				// plus MANUAL, but none of its participant, assignee or lock checks.
				string state = DataAccess.GetStringFieldValue(action, "ID_STATE", string.Empty);
				string assignType = DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE", string.Empty);

				if (state == "closed" || activityType == "ROUTE" || activityType == "SUBFLOW" || activityType == "MANUAL" || assignType == "PUSH_AUTO_SYSTEM")
				{
					tracer.TraceReturnValue(false);
					return false;
				}
			}
			tracer.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Also used for starting an action. Assignment is not required because an open
		/// self-service action can be in the task list without an assignee.
		/// </summary>
		public bool CanCompleteAction(DataRow action, int engineDataProtectionLockTimeout)
		{
			TraceMethod tracer = GetTrace("CanCompleteAction", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("action", action),
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout)
				});

			// Note that the assignee is not mandatory here because the action can be in the task list but not assigned
			tracer.TraceEnter();
			if (action == null)
			{
				ArgumentNullException ex = new ArgumentNullException("action");
				tracer.TraceThrow(ex);
				throw ex;
			}

			// The checks run in this order: state, activity type, system assignment, activity
			// participation, assignee, then the self-service rules.
			if (DataAccess.GetStringFieldValue(action, "ID_STATE", string.Empty) == "closed")
			{
				tracer.TraceInformation("The action is closed");
				tracer.TraceReturnValue(false);
				return false;
			}

			string activityType = DataAccess.GetStringFieldValue(action, "ID_ACTIVITY_TYPE", string.Empty);
			if (activityType == "ROUTE" || activityType == "SUBFLOW")
			{
				tracer.TraceInformation("The action is a synchronization or a subprocess");
				tracer.TraceReturnValue(false);
				return false;
			}

			const string PullAssignType = "PULL";
			const string PushAutoSystemAssignType = "PUSH_AUTO_SYSTEM";

			string assignType = DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE", string.Empty);

			if (assignType == PushAutoSystemAssignType)
			{
				tracer.TraceInformation("The action assignment is automatic to the system");
				tracer.TraceReturnValue(false);
				return false;
			}

			// Membership is per activity through ActivitiesAsParticipant, so being a participant
			// elsewhere in the process does not count, and the assignee must pass this test as
			// well.
			int processId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS", -1);
			int activityId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY", -1);
			
			// User or administrator must be a member of the process
			if (!IsMemberOfActivitiesParticipant(processId, activityId))
			{
				tracer.TraceInformation("The user is not a process participant");
				tracer.TraceReturnValue(false);
				return false;
			}

			// Nullable read: a null assignee stays null, so the equality below is false and an
			// unassigned action falls through to the self-service rules.
			int? userId = DataAccess.GetNullableInt32FieldValue(action, "ID_USER_ASSIGNEE");

			// User is the assignee
			if (userId == UserId)
			{
				tracer.TraceInformation("The user is the assignee");
				tracer.TraceReturnValue(true);
				return true;
			}

			// If the user is not the assignee, the action type must be self service
			if (assignType != PullAssignType)
			{
				tracer.TraceInformation("The user is not the assignee and the action is not in self service");
				tracer.TraceReturnValue(false);
				return false;
			}

			// Null here means the self-service pool is the participant mapping rather than a list
			// built from request data.
			int? reldataIdAssign = DataAccess.GetNullableInt32FieldValue(action, "ID_RELDATA_ASSIGN");
			// GetAction's row carries these through PAI.*; a row from elsewhere must include them
			// too.
			int processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
			int activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST");

			// Check that the user can access the assignee mapped to a data
			if (reldataIdAssign != null && !IsAssignableToSelfServiceMapToDataAction(processInstanceId, activityInstanceId))
			{
				tracer.TraceInformation("The user is not a self service user defined by a process data");
				tracer.TraceReturnValue(false);
				return false;
			}

			// User is not the assignee, the action type is self service and not assigned, the request status is valid
			if (userId == null)
			{
				tracer.TraceInformation("The user is a self service member and the action is not assigned to him");
				tracer.TraceReturnValue(true);
				return true;
			}

			// User is not the assignee, the action type is self service and assigned to someone, at least one data is not locked
			DateTime dateStart = DataAccess.GetDateTimeFieldValue(action, "DATE_START", DateTime.MinValue);
			// Example: timeout 30 and DATE_START 10 minutes ago give 10 <= 30, so another
			// self-service member is refused; at 45 minutes the action is open to them. The span
			// is measured against UtcNow.
			TimeSpan lockTimeSpan = DateTime.UtcNow - dateStart;

			// If the action is not locked (DATE_START is null), the user can always start the action when it is in self service 
			// Otherwise the user can start the action only when the data is not locked
			if (dateStart != DateTime.MinValue &&
                lockTimeSpan.TotalMinutes <= Convert.ToDouble(engineDataProtectionLockTimeout))
			{
				tracer.TraceInformation("The user is a self service member but the action has some data locks");
				tracer.TraceReturnValue(false);
				return false;
			}

			tracer.TraceInformation("The user is a self service member and the action has no data locks");
			tracer.TraceReturnValue(true);
			return true;
		}

		/// <summary>
		/// Looks for a delegator on whose behalf this user may complete the action. For an assigned
		/// action that is only the assignee. For an unassigned self-service action it is the first
		/// active delegator who qualifies.
		/// </summary>
		public bool CanCompleteActionAsDelegatee(int processInstanceId, int activityInstanceId, int engineDataProtectionLockTimeout, out WorkflowDelegatedUserIdentity delegatee)
		{
			TraceMethod tracer = GetTrace("CanCompleteActionAsDelegatee", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout), 
					new KeyValuePair<string, object>("delegatee", null as WorkflowDelegatedUserIdentity)
				});
			tracer.TraceEnter();

			// GetAction throws for an unknown action before any delegation is considered.
			DataRow action = GetAction(processInstanceId, activityInstanceId);
			int assigneeId = DataAccess.GetInt32FieldValue(action, "ID_USER_ASSIGNEE", -1);

			// The out value is set before any branch, so it is null on every false return.
			delegatee = null;
			bool canComplete = false;

			if (assigneeId != -1)
			{
				// The delegated identity evaluates the delegator's rights, with this user recorded
				// as delegate.
				WorkflowDelegatedUserIdentity assignee = new WorkflowDelegatedUserIdentity(assigneeId, UserId, InnerDataAccess.ProviderName, InnerDataAccess.ConnectionString);
				// The delegated identity is built for the assignee with this user as delegate. One
				// with no participants is skipped without running CanCompleteAction.
				if (assignee.Participants.Count > 0 && assignee.CanCompleteAction(action, engineDataProtectionLockTimeout))
				{
					canComplete = true;
					delegatee = assignee;
				}
			}
			else if (DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE", string.Empty) == "PULL")
			{
				// Delegations are active when undated or when they cover the current UTC time.
				string query = "SELECT DISTINCT ID_USER FROM WFDELEGATE WHERE ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
							   "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE";

				// Both bounds receive the same instant, so a dated delegation must have begun and
				// not yet ended.
				Hashtable parameters = new Hashtable
					{
						{ "@DATE_BEGIN", DateTime.UtcNow },
						{ "@DATE_END", DateTime.UtcNow },
						{ "@ID_USER_DELEGATE", UserId }
					};
				
				DataSet usersDelegate = InnerDataAccess.ExecuteQuery(query, parameters, "WFDELEGATE");
				// The first qualifying delegator wins; the query sets no order, so with several
				// delegators the one chosen is not fixed.
				foreach (DataRow userLineDelegate in usersDelegate.Tables["WFDELEGATE"].Rows)
				{
					WorkflowDelegatedUserIdentity userDelegate = new WorkflowDelegatedUserIdentity(DataAccess.GetInt32FieldValue(userLineDelegate, "ID_USER", -1), UserId, InnerDataAccess.ProviderName, InnerDataAccess.ConnectionString);
					if (userDelegate.Participants.Count > 0 && userDelegate.CanCompleteAction(action, engineDataProtectionLockTimeout))
					{
						canComplete = true;
						delegatee = userDelegate;
						break;
					}
				}
			}

			tracer.TraceReturnValue(canComplete);
			return canComplete;
		}

		public bool CanRunScheduledSystemActions()
		{
			TraceMethod tracer = GetTrace("CanRunScheduledSystemActions");
			tracer.TraceEnter();

            // Administrator only; scheduled system actions have no process-level right.
            bool result = IsAdministrator;
			
            tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanCompleteSynchronizationActionsWithTimeLimit()
		{
			TraceMethod tracer = GetTrace("CanCompleteSynchronizationActionsWithTimeLimit");
			tracer.TraceEnter();

			// Administrator only, like the other engine-wide operations.
			bool result = IsAdministrator;

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Only open, automatic system application actions that are not WEBPROCASYNC can be
		/// restarted. Only administrators or managers may restart them, and only after the timeout
		/// in seconds since DATE_START.
		/// </summary>
		public bool CanRestartAction(int processInstanceId, int activityInstanceId, int engineServiceSystemActivitiesTimeOut)
		{
			TraceMethod tracer = GetTrace("CanRestartAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
					new KeyValuePair<string, object>("engineServiceSystemActivitiesTimeOut", engineServiceSystemActivitiesTimeOut)
				});
			tracer.TraceEnter();

			// The inner joins to WFACTIVITY and WFAPPLICATION mean an activity without an
			// application returns no row and cannot be restarted.
			string query = "SELECT A.ID_PROCESS, AI.DATE_OPEN, AI.DATE_START" +
						   " FROM WFACTIVITY_INST AI, WFACTIVITY A, WFAPPLICATION APP" +
						   " WHERE AI.ID_PROCESS=A.ID_PROCESS" +
						   "   AND AI.ID_ACTIVITY=A.ID_ACTIVITY" +
						   "   AND A.ID_APPLICATION=APP.ID_APPLICATION" +
						   "   AND AI.ID_PROCESS_INST=@ID_PROCESS_INST" +
						   "   AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
						   "   AND AI.ID_STATE='open'" +
						   "   AND A.ID_ACTIVITY_TYPE='APPLICATION'" +
						   "   AND A.ID_ASSIGN_TYPE='PUSH_AUTO_SYSTEM'" +
						   "   AND APP.ID_APP_TYPE<>'WEBPROCASYNC'";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY_INST", activityInstanceId }
				};

			DataSet openSystemActivity = InnerDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");

			if (openSystemActivity.Tables["WFACTIVITY_INST"].Rows.Count == 0)
			{
				openSystemActivity.Dispose();
				tracer.TraceReturnValue(false);
				return false;
			}

			DataRow openSystemActivityRow = openSystemActivity.Tables[0].Rows[0];
			// The process id is needed only for the manager test; the restart window below does
			// not depend on it.
			int processId = DataAccess.GetInt32FieldValue(openSystemActivityRow, "ID_PROCESS");

			if (!IsAdministrator && !IsMemberOfProcessManager(processId))
			{
				openSystemActivity.Dispose();
				tracer.TraceReturnValue(false);
				return false;
			}

			// Example: timeout 300 and DATE_START 6 minutes ago give 360 > 300, so restart is
			// allowed; at 4 minutes it is not.
			DateTime dateStart = DataAccess.GetDateTimeFieldValue(openSystemActivityRow, "DATE_START", DateTime.MinValue);
			// A null DATE_START becomes MinValue, so the span is huge and the timeout always
			// counts as passed.
			if ((DateTime.UtcNow - dateStart).TotalSeconds > engineServiceSystemActivitiesTimeOut)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			tracer.TraceReturnValue(false);
			return false;
		}

		public bool CanStartAction(int processInstanceId, int activityInstanceId, int engineDataProtectionLockTimeout)
		{
			TraceMethod tracer = GetTrace("CanStartAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), 
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout)
				});
			tracer.TraceEnter();

			// Starting uses the completion rule unchanged, including the data-lock window.
			bool result = CanCompleteAction(processInstanceId, activityInstanceId, engineDataProtectionLockTimeout);

			tracer.TraceReturnValue(result);
			return result;
		}

		public bool CanStartAction(DataRow action, int engineDataProtectionLockTimeout)
		{
			TraceMethod tracer = GetTrace("CanStartAction", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("action", action),
					new KeyValuePair<string, object>("engineDataProtectionLockTimeout", engineDataProtectionLockTimeout)
				});
			tracer.TraceEnter();

			// Same rule as the id overload, for callers that already hold the action row.
			bool result = CanCompleteAction(action, engineDataProtectionLockTimeout);

			tracer.TraceReturnValue(result);
			return result;
		}

		private DataRow GetAction(int processInstanceId, int activityInstanceId)
		{
			TraceMethod tracer = GetTrace("GetAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
				});
			tracer.TraceEnter();

			// PAI.* brings every action-instance column, including ID_STATE, ID_USER_ASSIGNEE,
			// ID_USER_REQUESTER, ID_PROCESS_INST and DATE_START read by the checks; the PA columns
			// add the activity's design settings such as assign type and participant.
			string query = "SELECT PA.ID_PROCESS_ASSIGN, PA.ID_RELDATA_ASSIGN, PA.ID_PARTICIPANT, PA.ID_ACTIVITY_TYPE, PA.ID_APPLICATION, " +
			               " PA.ID_ASSIGN_TYPE, PA.ID_ACTIVITY_ASSIGN_AS, PA.ID_EXEC_TYPE, PAI.*" +
			               " FROM WFACTIVITY PA, WFACTIVITY_INST PAI" +
			               " WHERE PA.ID_PROCESS=PAI.ID_PROCESS" +
			               " AND PA.ID_ACTIVITY=PAI.ID_ACTIVITY" +
			               " AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST" +
			               " AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY_INST", activityInstanceId }
				};

			DataSet activity = InnerDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");
			

			if (activity.Tables[0].Rows.Count == 0)
			{
				activity.Dispose();
				InvalidOperationException ex = new InvalidOperationException("The action does not exist.");
				tracer.TraceThrow(ex);
				throw ex;
			}

			// The row stays attached to its DataSet, which is not disposed here, so callers can
			// keep reading it after return.
			DataRow result = activity.Tables[0].Rows[0];
			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Resolves a data-driven pool. Value 1 of the request data holds comma-separated
		/// usernames. Only active users who also map to the participant are kept. Returns null when
		/// the data is empty or no user qualifies.
		/// </summary>
		private DataSet GetParticipantUsersFromRequestData(int participantId, int processInstanceId, int reldataAssignId, bool isCoordinator)
		{
			TraceMethod tracer = GetTrace("GetParticipantUsersFromRequestData", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("participantId", participantId), 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("reldataAssignId", reldataAssignId), 
					new KeyValuePair<string, object>("isCoordinator", isCoordinator)
				});
			tracer.TraceEnter();

			string query = "SELECT DV.VALUE_TEXT FROM WFPROCESS_INST_RELDATA PR,WFDATASET_VALUE DV WHERE PR.ID_PROCESS_INST=@ID_PROCESS_INST AND PR.ID_RELDATA=@ID_RELDATA " +
			               "AND PR.ID_DATASET=DV.ID_DATASET AND DV.NUM_VALUE=1";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_RELDATA", reldataAssignId }
				};

			// The scalar is read as text; an absent value gives the empty default, which the next
			// test treats as no users.
			string participantUsers = DataAccess.GetStringFieldValue(InnerDataAccess.ExecuteScalar(query, parameters, ""), string.Empty);

			// Whitespace-only text is treated like empty.
			if (String.IsNullOrEmpty(participantUsers) || participantUsers.Trim() == string.Empty)
			{
				tracer.TraceReturnValue(null);
				return null;
			}

			IEnumerator usernameEnum = participantUsers.Split(',').GetEnumerator();
			int i = 0;
			List<string> parameterNames = new List<string>();
			// Each username becomes its own parameter. Example: "a, b" gives @U1='a' and @U2='b'.
			while (usernameEnum.MoveNext())
			{
				i++;
				parameterNames.Add("@U" + i);
				parameters.Add("@U" + i, Convert.ToString(usernameEnum.Current).Trim());
			}

			// Both filters must hold: USERNAME IN (@U1, @U2, ...) keeps only names from the data,
			// and ID_USER IN (...) keeps only active users mapped to the participant.
			query = "SELECT ID_USER, ID_DIRECTORY, DATE_CREATION, DATE_UPDATE, LASTNAME, FIRSTNAME, USERNAME, EMAIL, ACTIVE, READONLY, BUILTIN, PHONE, MOBILE, PAGER, FAX, OFFICE, DEPARTMENT, COMPANY, " +
			        "JOBTITLE, INITIALS, PERSONALTITLE, EMPLOYEENUMBER, EMPLOYEETYPE, POSTALADDRESS, POSTALCODE, CITY, STATE, COUNTRY, ADS_PATH, ADS_DN, ADS_CN, ARCHIVE, DATE_ARCHIVE, DATE_LAST_VISIT, " +
			        "EXTATT_1, EXTATT_2, EXTATT_3, EXTATT_4, EXTATT_5, OBJECTSID, SYNCHRO, LANGUAGE, LANGUAGE_PREF, ID_USER_MANAGER, ID_TIMEZONE FROM USERS " +
			        "WHERE ID_USER IN (" + GetParticipantUsersSQLQuery(isCoordinator) + ") AND USERNAME IN (" + String.Join(",", parameterNames.ToArray()) + ") ORDER BY LASTNAME, FIRSTNAME";

			// Used by the participant subquery built by GetParticipantUsersSQLQuery.
			parameters.Add("@ID_PARTICIPANT", participantId);

			DataSet users = InnerDataAccess.ExecuteQuery(query, parameters, "USERS");

			// An empty match returns null, the same as empty request data, so callers test only
			// for null.
			if (users.Tables[0].Rows.Count == 0)
			{
				tracer.TraceReturnValue(null);
				return null;
			}

			tracer.TraceReturnValue(users);
			return users;
		}

		private string GetParticipantUsersSQLQuery(bool isCoordinator, string filterIdUsers = null)
		{
			TraceMethod tracer = GetTrace("GetParticipantUsersSQLQuery", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("isCoordinator", isCoordinator),
					new KeyValuePair<string, object>("filterIdUsers", filterIdUsers)
				});
			tracer.TraceEnter();

			// Builds a UNION of the three mapping kinds, user, group and directory, each limited
			// to active users of the @ID_PARTICIPANT participant; with isCoordinator only
			// COORDINATOR='Y' mappings count.
			string result = "SELECT ID_USER FROM (" +
							"SELECT USERS.ID_USER FROM USERS, WFPARTICIPANT_MAPTO PAM WHERE USERS.ID_USER=PAM.ID_USER";
			// filterIdUsers is inserted as raw text into IN (...), so it must be a comma-separated
			// list of ids; the same filter is added to each of the three branches.
			if (!string.IsNullOrEmpty(filterIdUsers))
			{
				result += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
			}
			result += " AND USERS.ACTIVE='Y' AND PAM.MAPTO='USERS' AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" + (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
					  " UNION SELECT USERS_GROUPS.ID_USER FROM USERS, USERS_GROUPS, WFPARTICIPANT_MAPTO PAM WHERE USERS.ID_USER=USERS_GROUPS.ID_USER";
			if (!string.IsNullOrEmpty(filterIdUsers))
			{
				result += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
			}
			result += " AND USERS_GROUPS.ID_GROUP=PAM.ID_GROUP AND USERS.ACTIVE='Y' AND PAM.MAPTO='GROUPS' AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" + (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
					  " UNION SELECT USERS.ID_USER FROM USERS, WFPARTICIPANT_MAPTO PAM WHERE USERS.ID_DIRECTORY=PAM.ID_DIRECTORY";
			if (!string.IsNullOrEmpty(filterIdUsers))
			{
				result += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
			}
			// GROUP BY ID_USER leaves one row per user, whatever the number of mappings that reach
			// them.
			result += " AND USERS.ACTIVE='Y' AND PAM.MAPTO='DIRECTORY' AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" + (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
					  " ) SI1 GROUP BY ID_USER";

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// The scalar read is the first column of the first row, which is the action instance id
		/// itself, not a count. A match therefore counts only if that id is positive; no row gives
		/// 0.
		/// </summary>
		public bool IsAssignableToAction(int processInstanceId, int activityInstanceId)
		{
			TraceMethod tracer = GetTrace("IsAssignableToAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
				});
			tracer.TraceEnter();

			// First branch: open, unassigned self-service actions whose pool is the participant
			// mapping. This branch looks up the user's directory itself instead of taking
			// @ID_DIRECTORY.
			string query = "SELECT PAI.ID_ACTIVITY_INST" +
							" FROM WFACTIVITY_INST PAI, WFACTIVITY A, WFPARTICIPANT_MAPTO PM" +
							" WHERE PAI.ID_USER_ASSIGNEE IS NULL" +
							"   AND PAI.ID_STATE='open'" +
							"   AND A.ID_RELDATA_ASSIGN IS NULL" +
							"   AND A.ID_ASSIGN_TYPE='PULL'" +
							"   AND PAI.ID_PROCESS=A.ID_PROCESS" +
							"   AND PAI.ID_ACTIVITY=A.ID_ACTIVITY" +
							"   AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST" +
							"   AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
							"   AND A.ID_PARTICIPANT=PM.ID_PARTICIPANT" +
							"   AND ( " +
							"	PM.ID_USER=@ID_USER" +
							"   OR EXISTS (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND ID_GROUP=PM.ID_GROUP)" +
							"   OR PM.ID_DIRECTORY=(SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER)" +
							"       )";

			// Second branch: the same action state, but the pool is data-driven and the user must
			// be in the action's own WFACTIVITY_INST_MAPTO list.
			query = query + " UNION " +
			        "SELECT PAI.ID_ACTIVITY_INST" +
			        " FROM WFACTIVITY_INST PAI,WFACTIVITY A, WFACTIVITY_INST_MAPTO PAIM" +
			        " WHERE PAI.ID_USER_ASSIGNEE IS NULL" +
			        "   AND PAI.ID_STATE='open'" +
			        "   AND A.ID_RELDATA_ASSIGN IS NOT NULL" +
			        "   AND A.ID_ASSIGN_TYPE='PULL'" +
			        "   AND PAI.ID_PROCESS=A.ID_PROCESS" +
			        "   AND PAI.ID_ACTIVITY=A.ID_ACTIVITY" +
					"   AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST" +
					"   AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
			        "   AND PAI.ID_PROCESS_INST=PAIM.ID_PROCESS_INST" +
			        "   AND PAI.ID_ACTIVITY_INST=PAIM.ID_ACTIVITY_INST" +
			        "   AND PAIM.ID_USER=@ID_USER";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY_INST", activityInstanceId },
					{ "@ID_USER", UserId }
				};

			bool result = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0;

			tracer.TraceReturnValue(result);
			return result;
		}

		// Specific function that checks that the assignee mapped to a data is on the list or not
		private bool IsAssignableToSelfServiceMapToDataAction(int processInstanceId, int activityInstanceId)
		{
			TraceMethod tracer = GetTrace("IsAssignableToSelfServiceMapToDataAction", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityInstanceId", activityInstanceId)
				});
			tracer.TraceEnter();

			// Unlike IsAssignableToAction it does not require the action to be unassigned, because
			// CanCompleteAction also calls it for self-service actions that someone already holds.
			string query = "SELECT PAI.ID_ACTIVITY_INST" +
							" FROM WFACTIVITY_INST PAI,WFACTIVITY A, WFACTIVITY_INST_MAPTO PAIM" +
							" WHERE PAI.ID_STATE='open'" +
							"   AND A.ID_RELDATA_ASSIGN IS NOT NULL" +
							"   AND A.ID_ASSIGN_TYPE='PULL'" +
							"   AND PAI.ID_PROCESS=A.ID_PROCESS" +
							"   AND PAI.ID_ACTIVITY=A.ID_ACTIVITY" +
							"   AND PAI.ID_PROCESS_INST=@ID_PROCESS_INST" +
							"   AND PAI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST" +
							"   AND PAI.ID_PROCESS_INST=PAIM.ID_PROCESS_INST" +
							"   AND PAI.ID_ACTIVITY_INST=PAIM.ID_ACTIVITY_INST" +
							"   AND PAIM.ID_USER=@ID_USER";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY_INST", activityInstanceId },
					{ "@ID_USER", UserId }
				};

			bool result = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0;

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Super users may cancel any open request. Otherwise only the requester may, and only
		/// while every action of the request is open and assigned to the requester. A request with
		/// no actions passes.
		/// </summary>
		public bool CanCancelRequest(int processInstanceId, bool isSuperUserMode)
		{
			TraceMethod tracer = GetTrace("CanCancelRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("isSuperUserMode", isSuperUserMode)
				});
			tracer.TraceEnter();

			const string ClosedState = "closed";

			// GetRequest throws for an unknown request.
			DataRow request = GetRequest(processInstanceId);

			int processId = DataAccess.GetInt32FieldValue(request, "ID_PROCESS", -1);
			string state = DataAccess.GetStringFieldValue(request, "ID_STATE", string.Empty);
			int requesterId = DataAccess.GetInt32FieldValue(request, "ID_USER_REQUESTER", -1);
			
			// Request already closed
			if (state == ClosedState)
			{
				tracer.TraceInformation("The request is already closed");
				tracer.TraceReturnValue(false);
				return false;
			}

			// Admin, process manager or supervisor can always cancel the request
			if (isSuperUserMode)
			{
				// isSuperUserMode only opens these checks; a user who fails them continues below
				// as an ordinary requester.
				if (IsAdministrator || IsMemberOfProcessManager(processId))
				{
					tracer.TraceInformation("In super user mode, the user is an administrator or process folder manager");
					tracer.TraceReturnValue(true);
					return true;
				}

                // A request supervisor also needs the CancelRequest bit of the combined supervisor
                // rights.
                if (IsRequestSupervisor(processInstanceId) && HasProcessSupervisorRequestCancellationRight(processId))
                {
                    tracer.TraceInformation("In super user mode, the supervisor can cancel");
                    tracer.TraceReturnValue(true);
                    return true;
                }

				tracer.TraceInformation("In super user mode, user is not a super user");
			}

			// User is not the requester
			if (requesterId != UserId)
			{
				tracer.TraceInformation("The user is not the requester");
				tracer.TraceReturnValue(false);
				return false;
			}

			// Check user assignee, state and assign type
			string query = "SELECT ID_ACTIVITY_INST, ID_USER_ASSIGNEE, ID_STATE " +
			               " FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";

			// Reads every action of the request, whatever its state, so a closed action among them
			// blocks cancellation by the requester.
			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId }
				};

			DataSet action = InnerDataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");

			// Example: actions 11 (open, held by the requester) and 12 (unassigned) fail at 12.
			// The loop returns at the first action that breaks the rule.
			foreach (DataRow actionRow in action.Tables[0].Rows)
			{
				int activityInstanceId = DataAccess.GetInt32FieldValue(actionRow, "ID_ACTIVITY_INST");
				int? userAssignee = DataAccess.GetNullableInt32FieldValue(actionRow, "ID_USER_ASSIGNEE");
				string actionState = DataAccess.GetStringFieldValue(actionRow, "ID_STATE");

				// Check that the action is assigned to someone
				if (userAssignee == null)
				{
					tracer.TraceInformation(string.Format(CultureInfo.CurrentCulture, "Action {0} is not assigned", activityInstanceId));
					tracer.TraceReturnValue(false);
					return false;
				}

				// Check that the action is assigned to the user
				if (userAssignee != UserId)
				{
					tracer.TraceInformation(string.Format(CultureInfo.CurrentCulture, "Action {0} is assigned to another user", activityInstanceId));
					tracer.TraceReturnValue(false);
					return false;
				}

				// If an assigned action is in a state different that open
				if (!actionState.Equals("open"))
				{
					tracer.TraceInformation(string.Format(CultureInfo.CurrentCulture, "Action {0} is closed", activityInstanceId));
					tracer.TraceReturnValue(false);
					return false;
				}
			}
			action.Dispose();

			tracer.TraceReturnValue(true);
			return true;
		}

		public bool CanCreateRequest(int processId)
		{
			TraceMethod tracer = GetTrace("CanCreateRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// GetProcess throws for an unknown process before any right is checked.
			bool result = CanCreateRequest(GetProcess(processId));

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// ACTIVE and ARCHIVE processes accept requests from their requesters. TEST processes
		/// accept them only from administrators or managers who are also requesters.
		/// </summary>
		public bool CanCreateRequest(DataRow process)
		{
			const string ActiveProcessStatus = "ACTIVE";
			const string ArchiveProcessStatus = "ARCHIVE";
			const string TestProcessStatus = "TEST";

			TraceMethod tracer = GetTrace("CanCreateRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("process", process)
				});
			tracer.TraceEnter();

			if (process == null)
			{
				ArgumentNullException ex = new ArgumentNullException("process");
				tracer.TraceThrow(ex);
				throw ex;
			}

			bool canCreate = false;
			int processId = DataAccess.GetInt32FieldValue(process, "ID_PROCESS");
			string status = DataAccess.GetStringFieldValue(process, "ID_PROCESS_STATUS");

			// Any status other than the three listed gives false; for TEST, the administrator or
			// manager test comes first and the requester test must still pass.
			if (status == ActiveProcessStatus || status == ArchiveProcessStatus || (status == TestProcessStatus && (IsAdministrator || IsMemberOfProcessManager(processId))))
			{
				canCreate = IsMemberOfProcessRequester(processId);
			}

            tracer.TraceReturnValue(canCreate);
			return canCreate;
		}

		public bool CanDeleteGhostRequest()
		{
			TraceMethod tracer = GetTrace("CanDeleteGhostRequest");
			tracer.TraceEnter();

			bool result = IsAdministrator;

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Subrequests are never deleted directly. Test requests can be deleted by managers and
		/// request supervisors. Real requests need the engine setting as well.
		/// </summary>
		public bool CanDeleteRequest(int processInstanceId, bool engineAllowManagerToDeleteRealProcessInstances)
		{
			TraceMethod tracer = GetTrace("CanDeleteRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("engineAllowManagerToDeleteRealProcessInstances", engineAllowManagerToDeleteRealProcessInstances)
				});
			tracer.TraceEnter();

			// GetRequest throws when the request does not exist.
			DataRow request = GetRequest(processInstanceId);

			int processId = DataAccess.GetInt32FieldValue(request, "ID_PROCESS", -1);

			// A sub process can not be deleted, only its parent
			if (DataAccess.GetInt32FieldValue(request, "ID_PARENTPROCESS_INST", -1) != -1)
			{
				tracer.TraceReturnValue(false);
                return false;
			}

			// The admin can delete a process
			if (IsAdministrator)
			{
                tracer.TraceReturnValue(true);
				return true;
			}
		
			// TEST holds 'Y' for test requests; any other value, including null, is treated as a
			// real request.
			const string YesFlag = "Y";

			// Process manager or supervisor can always delete the tests
			if (DataAccess.GetStringFieldValue(request, "TEST") == YesFlag)
			{
				// Supervisors need both the process role and a scope that covers this request;
				// being a requester or participant is not enough.
				bool result = IsMemberOfProcessManager(processId) || (IsMemberOfProcessSupervisor(processId) && IsRequestSupervisor(processInstanceId));

				tracer.TraceReturnValue(result);
				return result;
			}

			// Engine configuration does not allow to the manager to delete the real requests
			if (!engineAllowManagerToDeleteRealProcessInstances)
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			// Manager, process supervisor can always delete a real process
			bool results = IsMemberOfProcessManager(processId) || (IsMemberOfProcessSupervisor(processId) && IsRequestSupervisor(processInstanceId));
			 
			// Same rule as for test requests, reached only when the engine setting allows real
			// requests to be deleted.
			tracer.TraceReturnValue(results);
			return results;
		}
		public bool CanUpdateRequestDataset(int processInstanceId, string processesRuntimeWebServiceAllowedUsers)
		{
			TraceMethod tracer = GetTrace("CanUpdateRequestDataset", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("processesRuntimeWebServiceAllowedUsers", processesRuntimeWebServiceAllowedUsers)
				});
			tracer.TraceEnter();

			// The right depends only on the allowed-users setting; processInstanceId is only
			// traced.
			bool result = HasSystemAccess(processesRuntimeWebServiceAllowedUsers);

			tracer.TraceReturnValue(result);
			return result;
		}


		private DataRow GetProcess(int processId)
		{
			TraceMethod tracer = GetTrace("GetProcess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Throws for an unknown id, so callers such as HasProcessAccess call it purely to
			// validate the id.
			string query = "SELECT ID_PROCESS, NAME, DESCRIPTION, LIMIT, ID_DURATION_UNIT, DURATION_WORKHOUR, " +
						   "ID_PROCESS_STATUS, SUBFLOW, ACCESSLEVEL, NOTIFY_COMPLETE, ARCHIVE_ACTIVITY_RESULT FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";

			Hashtable parameters = new Hashtable
			{
				{ "@ID_PROCESS", processId }
			};

			DataSet process = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS");
			if (process.Tables[0].Rows.Count == 0)
			{
				process.Dispose();
				InvalidOperationException ex = new InvalidOperationException("The process does not exist.");
				tracer.TraceThrow(ex);
				throw ex;
			}
			
			DataRow result = process.Tables[0].Rows[0];
			tracer.TraceReturnValue(result);
			return result;
		}

		private DataRow GetRequest(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("GetRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			// Callers read ID_STATE, ID_PROCESS, ID_USER_REQUESTER, TEST and ID_PARENTPROCESS_INST
			// from this row.
			string query = "SELECT ID_PROCESS_INST, NAME, DATE_OPEN, DATE_LIMIT, ID_STATE, ID_SUBSTATE, " +
					       "ID_USER_REQUESTER, ID_PROCESS, TEST, ID_PARENTPROCESS_INST, ID_EXEC_TYPE " +
					       "FROM WFPROCESS_INST " +
					       " WHERE ID_PROCESS_INST=@ID_PROCESS_INST";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId }
				};

			DataSet request = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS_INST");
			if (request.Tables[0].Rows.Count == 0)
			{
				request.Dispose();
				InvalidOperationException ex = new InvalidOperationException("The request does not exist.");
				tracer.TraceThrow(ex);
				throw ex;
			}

			DataRow result = request.Tables[0].Rows[0];
			tracer.TraceReturnValue(result);
			return result;
		}

		private DataRow GetRequestProcess(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("GetRequestProcess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			// Joins the request to its process; callers use it where only the process of a request
			// is needed, and a missing request throws the request message.
			string query = "SELECT P.ID_PROCESS,P.NAME,P.DESCRIPTION,P.ID_PROCESS_STATUS,P.VERSION " +
					       "FROM WFPROCESS P,WFPROCESS_INST PI " +
					       "WHERE P.ID_PROCESS=PI.ID_PROCESS AND PI.ID_PROCESS_INST=@ID_PROCESS_INST";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId }
				};

			DataSet process = InnerDataAccess.ExecuteQuery(query, parameters, "WFPROCESS");
			if (process.Tables["WFPROCESS"].Rows.Count == 0)
			{
				process.Dispose();
				InvalidOperationException ex = new InvalidOperationException("The request does not exist.");
				tracer.TraceThrow(ex);
				throw ex;
			}

			DataRow result = process.Tables["WFPROCESS"].Rows[0];
			tracer.TraceReturnValue(result);
			return result;
		}

		private int GetRequestActivityLastActionAssignee(int processInstanceId, int activityId)
		{
			TraceMethod tracer = GetTrace("GetRequestActivityLastActionAssignee", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("activityId", activityId)
				});
			tracer.TraceEnter();

			// The inner MAX picks the latest action of that activity in the request that has an
			// assignee; the outer select reads that assignee. Example: actions 20 (user 5) and 23
			// (user 8) give 8.
			string query = "SELECT ID_USER_ASSIGNEE FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST" +
						   " AND ID_ACTIVITY_INST=(SELECT MAX(ID_ACTIVITY_INST) FROM WFACTIVITY_INST " +
						   " WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY=@ID_ACTIVITY AND ID_USER_ASSIGNEE IS NOT NULL)";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId },
					{ "@ID_ACTIVITY", activityId }
				};

			// -1 is used as the default for both the scalar and the read, so no match returns -1.
			int requestActivityLastActionAssignee = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters, -1), -1);

            tracer.TraceReturnValue(requestActivityLastActionAssignee);
			return requestActivityLastActionAssignee;
		}

		public bool HasActedInRequest(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("HasActedInRequest", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			// Only the request id is given, so every query below filters on ID_PROCESS_INST.
			bool result = HasActedInRequests(null, processInstanceId);

			tracer.TraceReturnValue(result);
			return result;
		}

		public bool HasActedInProcessRequests(int processId)
		{
			TraceMethod tracer = GetTrace("HasActedInProcessRequests", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

			// Only the process id is given, so the queries look at every request of the process.
			bool result = HasActedInRequests(processId, null);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Exactly one of the two ids must be given; passing both or neither returns false. The
		/// checks run from cheapest to widest and stop at the first hit.
		/// </summary>
		private bool HasActedInRequests(int? processId, int? processInstanceId)
		{
			TraceMethod tracer = GetTrace("HasActedInRequests", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId), 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			if ((processId == null && processInstanceId == null) ||
				(processId != null && processInstanceId != null))
			{
				tracer.TraceReturnValue(false);
				return false;
			}

			Hashtable parameters = new Hashtable();
			// Request-level involvement first: requester or aborter of the request itself.
			string query = "SELECT COUNT(*) FROM WFPROCESS_INST WHERE " +
				((processId != null) ? "ID_PROCESS=@ID_PROCESS" : "ID_PROCESS_INST=@ID_PROCESS_INST") +
				"  AND (ID_USER_REQUESTER=@ID_USER OR ID_USER_ABORTED=@ID_USER) ";

			if (processId != null)
			{
				parameters.Add("@ID_PROCESS", processId);
			}
			else
			{
				parameters.Add("@ID_PROCESS_INST", processInstanceId);
			}

			parameters.Add("@ID_USER", UserId);

			// Each query runs only if the previous one found nothing, so at most four round trips
			// are made.
			if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Action-level involvement: requester, assignee, assigner or aborter of any action.
			query = "SELECT COUNT(*) FROM WFACTIVITY_INST WHERE " +
				((processId != null) ? "ID_PROCESS=@ID_PROCESS" : "ID_PROCESS_INST=@ID_PROCESS_INST") +
				"  AND (" +
				"        ID_USER_REQUESTER=@ID_USER" +
				"        OR ID_USER_ASSIGNEE=@ID_USER" +
				"        OR ID_USER_ASSIGNED_BY=@ID_USER" +
				"        OR ID_USER_ABORTED=@ID_USER" +
				"      )";

			if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Coordinator of a PUSH_MANUAL_BYCOORD action. Only direct user mappings flagged
			// COORDINATOR='Y' count.
			query = " SELECT COUNT (*) FROM WFACTIVITY_INST AI, WFACTIVITY A" +
					" WHERE (A.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD' AND EXISTS (SELECT ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@ID_USER AND ID_PARTICIPANT=A.ID_PARTICIPANT))" +
					"   AND A.ID_PROCESS=AI.ID_PROCESS" +
					"   AND A.ID_ACTIVITY=AI.ID_ACTIVITY" +
					"   AND " + ((processId != null) ? "AI.ID_PROCESS=@ID_PROCESS" : "AI.ID_PROCESS_INST=@ID_PROCESS_INST");

			if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			// Member of the self-service pool of any action. This covers both the participant
			// mapping and the per-instance user list. SUM adds the two counts; UNION could merge
			// equal counts, but any positive count still makes the sum positive.
			query = "SELECT SUM(NB) FROM (" +
					"   SELECT COUNT(*) AS NB" +
					"   FROM WFACTIVITY_INST AI,WFACTIVITY A" +
					"   WHERE A.ID_ASSIGN_TYPE='PULL' AND" +
					"     AI.ID_PROCESS=A.ID_PROCESS AND" +
					"     AI.ID_ACTIVITY=A.ID_ACTIVITY AND" +
					"     A.ID_RELDATA_ASSIGN IS NULL AND" +
					"     (SELECT COUNT(*) FROM WFPARTICIPANT_MAPTO WHERE " +
					"       ID_PARTICIPANT=A.ID_PARTICIPANT AND" +
					"       (ID_USER=@ID_USER OR ID_GROUP IN (SELECT DISTINCT ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER) OR ID_DIRECTORY=@ID_DIRECTORY)) > 0 AND" +
					"     " + ((processId != null) ? "AI.ID_PROCESS=@ID_PROCESS" : "AI.ID_PROCESS_INST=@ID_PROCESS_INST") +
					"  UNION " +
					"   SELECT COUNT(*) AS NB" +
					"   FROM WFACTIVITY_INST AI,WFACTIVITY A, WFACTIVITY_INST_MAPTO PAIM" +
					"   WHERE A.ID_ASSIGN_TYPE='PULL' AND" +
					"     AI.ID_PROCESS=A.ID_PROCESS AND" +
					"     AI.ID_ACTIVITY=A.ID_ACTIVITY AND" +
					"     A.ID_RELDATA_ASSIGN IS NOT NULL AND" +
					"     (SELECT COUNT(*) FROM WFPARTICIPANT_MAPTO WHERE" +
					"       ID_PARTICIPANT=A.ID_PARTICIPANT AND" +
					"       (ID_USER=@ID_USER OR ID_GROUP IN (SELECT DISTINCT ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER) OR ID_DIRECTORY=@ID_DIRECTORY))" +
					"       > 0 AND" +
					"     AI.ID_PROCESS_INST=PAIM.ID_PROCESS_INST AND" +
					"     AI.ID_ACTIVITY_INST=PAIM.ID_ACTIVITY_INST AND" +
					"     PAIM.ID_USER=@ID_USER AND " + ((processId != null) ? "AI.ID_PROCESS=@ID_PROCESS" : "AI.ID_PROCESS_INST=@ID_PROCESS_INST") + ") T1";

			// @ID_DIRECTORY is added only here because only this last query uses it. The parameter
			// table is shared by all four queries.
			parameters.Add("@ID_DIRECTORY", DirectoryId);
			if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0)
			{
				tracer.TraceReturnValue(true);
				return true;
			}

			tracer.TraceReturnValue(false);
			return false;
		}

		/// <summary>
		/// In delegation mode, administrator and manager rights are ignored. The delegated rights
		/// must show process participation plus having acted in the request or being a request
		/// viewer.
		/// </summary>
		public bool HasRequestAccess(int processInstanceId)
		{
			// The checks run in order of reach: administrator, manager, scoped supervisor, request
			// viewer, then personal involvement.
			TraceMethod tracer = GetTrace("HasRequestAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			// GetRequestProcess throws for an unknown request before any rights are checked.
			int processId = DataAccess.GetInt32FieldValue(GetRequestProcess(processInstanceId), "ID_PROCESS");

			// Delegation mode, check the delegator rights
			if (IsDelegationMode)
			{
				if (!IsMemberOfProcessParticipant(processId))
				{
					tracer.TraceInformation("The user is in delegation mode and he is not a process participant");
					tracer.TraceReturnValue(false);
					return false;
				}
				if (!HasActedInRequest(processInstanceId) && !IsMemberOfProcessRequestViewer(processId))
				{
					tracer.TraceInformation("The user is in delegation mode, he has not acted in the request and is not a request viewer");
					tracer.TraceReturnValue(false);
					return false;
				}
				tracer.TraceInformation("The user is in delegation mode, he has acted in the request or is a request viewer");
				tracer.TraceReturnValue(true);
				return true;
			}

			// Admins always have access
			if (IsAdministrator)
			{
				tracer.TraceInformation("The user is an admin, he does have access to the request");
				tracer.TraceReturnValue(true);
				return true;
			}

			// Process managers always have access
			if (IsMemberOfProcessManager(processId))
			{
				tracer.TraceInformation("The user is a process manager, he does have access to the request");
				tracer.TraceReturnValue(true);
				return true;
			}

            // Supervisors need both the process role and a scope that covers this request.
            if (IsMemberOfProcessSupervisor(processId) && IsRequestSupervisor(processInstanceId))
            {
                tracer.TraceInformation("The user is a process supervisor, he does have access to the request");
                tracer.TraceReturnValue(true);
                return true;
            }

			// View of all the requests
			if (IsMemberOfProcessRequestViewer(processId))
			{
				tracer.TraceInformation("The user is a request viewer, he does have access to the request");
				tracer.TraceReturnValue(true);
				return true;
			}

			// User is one of the participant
			if (HasActedInRequest(processInstanceId))
			{
				tracer.TraceInformation("The user has acted in the request, he does have access to the request");
				tracer.TraceReturnValue(true);
				return true;
			}

			tracer.TraceReturnValue(false);
			return false;
		}

		/// <summary>
		/// First the given user must have access. This identity then passes as that user, as that
		/// user's delegate, or as administrator; otherwise it needs its own access too.
		/// </summary>
		public bool HasViewerRequestAccess(int processInstanceId, WorkflowUserIdentity user)
		{
			TraceMethod tracer = GetTrace("HasViewerRequestAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("user", user)
				});
			tracer.TraceEnter();

			// user must not be null; its own access is checked first, using its own cached lists.
			if (!user.HasRequestAccess(processInstanceId))
			{
				tracer.TraceInformation("The user does not have access to the request");
				tracer.TraceReturnValue(false);
				return false;
			}

			bool isTheViewer = (user.UserId == UserId);
			// Example: if the viewer is in delegation mode and its DelegatedUserId equals this
			// user's id, this user passes as that delegate.
			bool isTheDelegatee = (user.IsDelegationMode && user.DelegatedUserId == UserId);

			// Administrator or  viewer have access to the request
			 if (isTheViewer || isTheDelegatee || IsAdministrator)
			{
				tracer.TraceInformation("The viewer is the user or is an admin, He does have access to the request");
				tracer.TraceReturnValue(true);
				return true;
			}

			bool result = HasRequestAccess(processInstanceId);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// True when the user supervises the request's process and, for supervisors with a
		/// data-driven scope, when the request matches that scope.
		/// </summary>
		public bool IsRequestSupervisor(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("IsRequestSupervisor", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			bool isCurrentSupervisor = false;
			// GetRequestProcess throws for an unknown request, so the transaction below is never
			// begun for one.
			int processId = DataAccess.GetInt32FieldValue(GetRequestProcess(processInstanceId), "ID_PROCESS", -1);

			// The supervisor queries run inside a transaction only if none was open. The commit is left to
			// whoever began the transaction, so an outer one is not ended here.
			bool hasBegunTransaction = InnerDataAccess.BeginTransaction();
			tracer.TraceBeginTransaction(hasBegunTransaction);

			// The flags come from InitProcessesAsSupervisor: IsProcessSupervisor means any
			// supervised process, and the limited flag means at least one supervised, unmanaged
			// process whose first row has a scope query.
			if (IsProcessSupervisor)
			{
				if (!IsProcessSupervisorWithLimitedAccessRight)
				{
					// Without any limited process, the process role alone decides.
					isCurrentSupervisor = IsMemberOfProcessSupervisor(processId);
				}
				else
				{
					// Limited-access supervisors are checked against the generated scope filter
					// correlated to PI, for this process only.
					string query = "SELECT COUNT(*) FROM WFPROCESS_INST PI WHERE PI.ID_PROCESS_INST=@ID_PROCESS_INST" +
								   "   AND PI.ID_PROCESS_INST IN (" + GetRequestsForSupervisorOnlySQLQuery("PI", new List<int> { processId}) + ")";

					// The generated filter fixes USERS U to this user and correlates to PI, so the
					// outer query needs only PI and this one parameter.
					Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };

					if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0)
					{
						isCurrentSupervisor = true;
					}
				}
			}

			// Committed only when this method began the transaction.
			if (hasBegunTransaction)
			{
				tracer.TraceCommitTransaction();
				InnerDataAccess.CommitTransaction();
			}

			tracer.TraceReturnValue(isCurrentSupervisor);
			return isCurrentSupervisor;
		}

		public bool IsRequestSuperUser(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("IsRequestSuperUser", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

            int processId;
            // The process id is discarded; use the other overload when the caller needs it.
            bool isRequestSuperUser = IsRequestSuperUser(processInstanceId, out processId);

            tracer.TraceReturnValue(isRequestSuperUser);
			return isRequestSuperUser;
		}

		public bool IsRequestSuperUser(int processInstanceId, out int processId)
		{
			TraceMethod tracer = GetTrace("IsRequestSuperUser", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId), 
					new KeyValuePair<string, object>("processId", null as int?)
				});
			tracer.TraceEnter();

			DataRow oProcess = GetRequestProcess(processInstanceId);
			// processId is assigned only after GetRequestProcess succeeds; if that throws, no
			// value is returned.
			processId = DataAccess.GetInt32FieldValue(oProcess, "ID_PROCESS");

			bool result = IsProcessSuperUser(processId);
			tracer.TraceReturnValue(result);
			return result;
		}

		private bool RequestExists(int processInstanceId)
		{
			TraceMethod tracer = GetTrace("RequestExists", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceId", processInstanceId)
				});
			tracer.TraceEnter();

			string query = "SELECT COUNT(ID_PROCESS_INST) FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_PROCESS_INST", processInstanceId}
				};

			// A count above 0 means the request exists; nothing else about it is read.
			bool result = (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters), 0) > 0);

			tracer.TraceReturnValue(result);
			return result;
		}

		/// <summary>
		/// Builds the full request list query. It always filters by this user's access and, when a
		/// different viewer is given, also by the viewer's access, so a row must satisfy both.
		/// </summary>
		public string GetRequestsSQLQueryWithUserAccess(string[] selectedColumns, bool isActionScope, bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList)
		{
			TraceMethod tracer = GetTrace("GetRequestsSQLQueryWithUserAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("selectedColumns", selectedColumns),
					new KeyValuePair<string, object>("isActionScope", isActionScope),
					new KeyValuePair<string, object>("userAsMember", userAsMember),
					new KeyValuePair<string, object>("viewer", viewer),
					new KeyValuePair<string, object>("viewerAsMember", viewerAsMember),
					new KeyValuePair<string, object>("processList", processList)
				});
			tracer.TraceEnter();

			string dataSetColumns;
			Hashtable columns = new Hashtable();

			// Null selects every column of all joined tables; otherwise BuildSelectStatement turns
			// the names into the select list. The names must be distinct, since Hashtable.Add
			// throws on a repeated key.
			if (selectedColumns == null)
			{
				dataSetColumns = "*";
			}
			else
			{
				foreach (string selectedColumn in selectedColumns)
				{
					columns.Add(selectedColumn, null);
				}

				dataSetColumns = InnerDataAccess.BuildSelectStatement(columns);
			}


			// The base query joins request, process and the process's REQUESTER participant rows;
			// in action scope it also joins each action and its activity, so action columns can be
			// selected and filtered.
			string query = " SELECT " + dataSetColumns +
						   "    FROM WFPROCESS_INST PI, WFPROCESS_PARTICIPANT, WFPROCESS " + (isActionScope ? ", WFACTIVITY_INST AI, WFACTIVITY A " : "") +
						   " WHERE PI.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
						   "     AND PI.ID_PROCESS=WFPROCESS.ID_PROCESS" +
						   "     AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " + (isActionScope ? " AND AI.ID_PROCESS_INST=PI.ID_PROCESS_INST AND AI.ID_PROCESS = A.ID_PROCESS AND AI.ID_ACTIVITY=A.ID_ACTIVITY " : "");
			// The & applies the action-member restriction only when the list is both action-scoped
			// and requested as a member.
			query += GetRequestsSQLSubQueryWithUserAccess(userAsMember, false, isActionScope & userAsMember, processList);

			// No viewer filter is needed when there is no viewer, or when the viewer is an
			// administrator who is not asking for membership.
			if (viewer == null || ((viewer.IsAdministrator) && (!viewerAsMember)))
			{
				tracer.TraceReturnValue(query);
				return query;
			}

			// The viewer filter is skipped when the viewer is this user, or the delegator in
			// delegation mode, because the first filter already covers it.
			if ((!IsDelegationMode && viewer.UserId != UserId) || (IsDelegationMode && viewer.UserId != DelegatedUserId))
			{
				// Called on the viewer, so the viewer's own lists and flags build this filter;
				// isViewer makes it use @ID_VIEWER and @ID_VIEWER_DIRECTORY, which the caller must
				// supply along with the user's parameters.
				query += viewer.GetRequestsSQLSubQueryWithUserAccess(viewerAsMember, true, false, processList);
			}

			tracer.TraceReturnValue(query);
			return query;
		}

		public string GetRequestsSQLSubQueryWithUserAccess(bool userAsMember, bool isViewer, bool isActionMember, List<int> processList)
		{
			TraceMethod tracer = GetTrace("GetRequestsSQLSubQueryWithUserAccess", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("userAsMember", userAsMember), 
					new KeyValuePair<string, object>("isViewer", isViewer), 
					new KeyValuePair<string, object>("isActionMember", isActionMember), 
					new KeyValuePair<string, object>("processList", processList)
				});
			tracer.TraceEnter();

			// Every fragment starts with AND, so the result can be appended after a WHERE clause;
			// an empty string adds nothing.
			string subQuery = "";
			// Viewer filters use different parameter names so that the user's and the viewer's
			// filters can sit in one statement without clashing.
			string key = isViewer ? "ID_VIEWER" : "ID_USER";
			string directoryKey = isViewer ? "ID_VIEWER_DIRECTORY" : "ID_DIRECTORY";

			// In partial delegation, requests are first limited to the delegated processes. The
			// "-1" fallback keeps "IN ()" from being empty SQL.
			if (IsDelegationMode && !IsFullyDelegated)
			{
				// Example: delegated processes 4 and 7 give " AND PI.ID_PROCESS IN (4,7) ".
				subQuery += " AND PI.ID_PROCESS IN (" + (Processes.Count > 0 ? StringsHelper.Join(",", Processes.Keys) : "-1") + ") ";
			}

			// Administrators browsing as themselves get no membership filter, only the delegation
			// restriction if any.
			if (IsAdministrator && !userAsMember)
			{
				tracer.TraceReturnValue(subQuery);
				return subQuery;
			}

			// Every branch below is ORed inside this parenthesis, which is closed at the end. The
			// pieces that end in " OR " must come before the COUNT clause that follows them.
			subQuery += " AND (";

			// In member mode the request-viewer shortcut is not offered; only actual involvement
			// counts.
			if (ProcessesAsRequestViewer.Count > 0 && !userAsMember)
			{
				subQuery += " PI.ID_PROCESS IN (" + StringsHelper.Join(",", ProcessesAsRequestViewer.Keys) + ")  OR ";
			}
			// In action scope as a member, only the action's own actors count, so request-level
			// requester and aborter matches are left out.
			if (!isActionMember)
			{
				subQuery += " PI.ID_USER_REQUESTER=@" + key + " OR PI.ID_USER_ABORTED=@" + key + " OR ";
			}
			// Counts actions of the request, or only the current AI row in action-member mode,
			// where the user was requester, assignee, assigner or aborter.
			subQuery += "    (SELECT COUNT(*)" +
						"     FROM WFACTIVITY_INST " +
						"     WHERE ID_PROCESS_INST=PI.ID_PROCESS_INST " + (isActionMember ? " AND ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST " : "") +
						"       AND (ID_USER_REQUESTER=@" + key + " " +
						"        OR ID_USER_ASSIGNEE=@" + key + " " +
						"        OR ID_USER_ASSIGNED_BY=@" + key + " " +
						"        OR ID_USER_ABORTED=@" + key + ")) > 0";

			// Coordinator match uses only a direct ID_USER mapping with COORDINATOR='Y'. Group or
			// directory mappings do not make a coordinator here.
			subQuery += " OR     (SELECT COUNT (*) " +
						"     FROM WFACTIVITY_INST AI2,WFACTIVITY A" +
						"     WHERE (A.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD' AND EXISTS (SELECT ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@" + key + " AND ID_PARTICIPANT=A.ID_PARTICIPANT))" +
						"      AND A.ID_PROCESS=AI2.ID_PROCESS " +
						"       AND A.ID_ACTIVITY=AI2.ID_ACTIVITY " + (isActionMember ? " AND AI2.ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST " : "") +
						"      AND AI2.ID_PROCESS_INST=PI.ID_PROCESS_INST) > 0 ";

			// The first branch covers self-service actions whose pool is the participant mapping.
			// The second covers self-service actions whose pool is a per-instance user list
			// (WFACTIVITY_INST_MAPTO). The user must also belong to the participant.
			subQuery += " OR  (" +
					"    EXISTS (" +
					"        SELECT AI3.ID_PROCESS_INST " +
					"      FROM WFACTIVITY_INST AI3,WFACTIVITY A" +
					"      WHERE A.ID_ASSIGN_TYPE='PULL' AND " +
					"        AI3.ID_PROCESS=A.ID_PROCESS AND " +
					"        AI3.ID_ACTIVITY=A.ID_ACTIVITY AND " +
					"        A.ID_RELDATA_ASSIGN IS NULL AND " +
					"        (SELECT COUNT(*) FROM WFPARTICIPANT_MAPTO WHERE " +
					"        ID_PARTICIPANT=A.ID_PARTICIPANT AND " +
					"        (ID_USER=@" + key + " OR ID_GROUP IN (SELECT DISTINCT ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@" + key + ") OR ID_DIRECTORY=@" + directoryKey + ")) > 0 AND " +
					"        AI3.ID_PROCESS_INST=PI.ID_PROCESS_INST " + (isActionMember ? " AND AI3.ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST " : "") +
					"      )" +
					"    OR" +
					"    EXISTS (" +
					"      SELECT AI4.ID_PROCESS_INST " +
					"      FROM WFACTIVITY_INST AI4,WFACTIVITY A, WFACTIVITY_INST_MAPTO PAIM " +
					"      WHERE A.ID_ASSIGN_TYPE='PULL' AND " +
					"        AI4.ID_PROCESS=A.ID_PROCESS AND " +
					"        AI4.ID_ACTIVITY=A.ID_ACTIVITY AND " +
					"        A.ID_RELDATA_ASSIGN IS NOT NULL AND " +
					"        (SELECT COUNT(*) FROM WFPARTICIPANT_MAPTO WHERE " +
					"        ID_PARTICIPANT=A.ID_PARTICIPANT AND  " +
					"        (ID_USER=@" + key + " OR ID_GROUP IN (SELECT DISTINCT ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@" + key + ") OR ID_DIRECTORY=@" + directoryKey + ")) > 0 AND " +
					"        AI4.ID_PROCESS_INST=PAIM.ID_PROCESS_INST AND " +
					"        AI4.ID_ACTIVITY_INST=PAIM.ID_ACTIVITY_INST AND " +
					"        PAIM.ID_USER=@" + key + " AND " + (isActionMember ? " AI4.ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST AND " : "") + "" +
					"       AI4.ID_PROCESS_INST=PI.ID_PROCESS_INST " +
					"    ) " +
					"  )";

			// Folder managers see every request of processes in folders they manage, unless the
			// list asks for membership only.
			if (IsProcessFolderManager && !userAsMember)
			{
				// Folder managers match through MANAGER permissions on the folder of the request's
				// process, with the same user, directory and group test.
				subQuery += " OR"
					+ "    (SELECT COUNT(*)"
					+ "       FROM WFPROCESS, WFFOLDER_PERM, WFPARTICIPANT_MAPTO"
					+ "   WHERE WFPROCESS.ID_FOLDER=WFFOLDER_PERM.ID_FOLDER"
					+ "     AND WFFOLDER_PERM.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT"
					+ "     AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'"
					+ "     AND (WFPARTICIPANT_MAPTO.ID_USER=@" + key + " OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@" + directoryKey + " OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@" + key + " AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))"
					+ "     AND PI.ID_PROCESS=WFPROCESS.ID_PROCESS) > 0";
			}

			if (IsProcessSupervisor)
			{
				// Unrestricted supervisors see all requests of the supervised processes.
				// Supervisors with any data-driven scope go through the per-request filter
				// instead.
				if (!IsProcessSupervisorWithLimitedAccessRight)
				{
			    	// Any SUPERVISOR participant of the request's process that the user maps to
			    	// grants all its requests.
			    	subQuery += " OR"
						+ "    (SELECT COUNT(*)"
						+ "       FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO"
						+ "   WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT"
						+ "     AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='SUPERVISOR'"
						+ "     AND (WFPARTICIPANT_MAPTO.ID_USER=@" + key + " OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@" + directoryKey + " OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@" + key + " AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))"
						+ "     AND PI.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS) > 0";
				}
				else
				{
					// processList narrows which processes the scope filter covers; a null or empty
					// list covers every supervised process.
					subQuery += " OR PI.ID_PROCESS_INST IN (" + GetRequestsForSupervisorOnlySQLQuery("PI", processList) + ") ";
				}
			   }

			// Closes the parenthesis opened with " AND (".
			subQuery += ")";

			tracer.TraceReturnValue(subQuery);
			return subQuery;
		}

		/// <summary>
		/// Builds a subquery that returns the request ids visible to this user as process manager
		/// or supervisor. It returns an empty string when the user is neither, so the caller must
		/// handle an empty result.
		/// </summary>
		public string GetRequestsForSuperUsersSQLQuery(string processInstanceTablePrefix, List<int> processes)
		{
			TraceMethod tracer = GetTrace("GetRequestsForSuperUsersSQLQuery", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceTablePrefix", processInstanceTablePrefix), 
					new KeyValuePair<string, object>("processes", processes)
				});
			tracer.TraceEnter();

			// The empty-string return is a signal to the caller, not SQL; wrapping it in IN ()
			// would not be valid.
			if (ProcessesAsManager.Count == 0 && ProcessesAsSupervisor.Count == 0)
			{
				tracer.TraceReturnValue(string.Empty);
				return string.Empty;
			}

			StringBuilder requestFilterSubQuery = new StringBuilder();
			// The join to USERS U is fixed to this user because the supervisor scope filters refer
			// to U. When a prefix is given, the subquery is correlated to that outer alias's
			// ID_PROCESS_INST.
			requestFilterSubQuery.Append("SELECT P_INST.ID_PROCESS_INST FROM WFPROCESS_INST P_INST, USERS U WHERE (U.ID_USER=" + UserId.ToString(CultureInfo.CurrentCulture) + ") " + (!string.IsNullOrEmpty(processInstanceTablePrefix) ? " AND P_INST.ID_PROCESS_INST=" + processInstanceTablePrefix + ".ID_PROCESS_INST" : string.Empty));

			// Collects the OR terms, each ending in " OR ", and is trimmed once at the end.
			StringBuilder requestFilter = new StringBuilder();

			// Every managed process in the requested set grants all its requests, with no scope
			// filter.
			foreach (object processId in ProcessesAsManager.Keys)
			{
				// A null or empty process list means no restriction on processes.
				if (processes == null || processes.Count == 0 || processes.Contains(Convert.ToInt32(processId)))
				{
					requestFilter.Append("(P_INST.ID_PROCESS=" + Convert.ToString(processId) + ") OR ");
				}
			}

			foreach (object processId in ProcessesAsSupervisor.Keys)
			{
                int processIdValue = Convert.ToInt32(processId);

                if (processes == null || processes.Count == 0 || processes.Contains(processIdValue))
                {
                    // Managers already see the whole process, so supervisor scope filters are only
                    // added for processes the user does not manage.
                    if (!ProcessesAsManager.Contains(processIdValue))
                    {
                        DataSet supervisors = GetProcessSupervisorParticipantsOrderedByDataSourceQuery(this, processIdValue);

                        // Each supervisor participant with a data source query adds one restricted
                        // OR term. The first participant without a query grants the whole process
                        // and stops the loop. Any restricted terms already added stay, but they
                        // are harmless because the terms are ORed.
                        foreach (DataRow supervisorRow in supervisors.Tables["WFPROCESS_PARTICIPANT"].Rows)
                        {
                            string dataSourceQuery = DataAccess.GetStringFieldValue(supervisorRow, "DATASOURCE_QUERY", string.Empty);

                            if (string.IsNullOrEmpty(dataSourceQuery))
                            {
                                requestFilter.Append(string.Format("(P_INST.ID_PROCESS={0}) OR ", processIdValue));
                                break;
                            }
                            requestFilter.Append(string.Format("((P_INST.ID_PROCESS={0}) AND ({1})) OR ", processIdValue, GetSupervisorLimitedScopeSQLQuery(dataSourceQuery)));
                        }
                        supervisors.Dispose();
                    }
                }
            }

		    // Removes the trailing " OR " (4 characters). With no terms at all, ID_PROCESS = -1
		    // keeps the SQL valid while selecting no regular process.
		    requestFilterSubQuery.Append(requestFilter.Length > 0 ? string.Format(" AND ({0})", requestFilter.Remove(requestFilter.Length - 4, 4)) : " AND (P_INST.ID_PROCESS = -1)");

			// Example: managed process 3 and a scoped supervised process 8 give "... AND
			// ((P_INST.ID_PROCESS=3) OR ((P_INST.ID_PROCESS=8) AND (scope)))".
			tracer.TraceReturnValue(requestFilterSubQuery.ToString());
			return requestFilterSubQuery.ToString();
		}

		/// <summary>
		/// Same construction as GetRequestsForSuperUsersSQLQuery but for supervisor rights only,
		/// without the manager shortcut. An empty string is returned when the user supervises
		/// nothing.
		/// </summary>
		public string GetRequestsForSupervisorOnlySQLQuery(string processInstanceTablePrefix, List<int> processList)
		{
			TraceMethod tracer = GetTrace("GetRequestsForSupervisorOnlySQLQuery", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processInstanceTablePrefix", processInstanceTablePrefix), 
					new KeyValuePair<string, object>("processList", processList)
				});
			tracer.TraceEnter();

			if (ProcessesAsSupervisor.Count <= 0)
			{
				tracer.TraceReturnValue(string.Empty);
				return string.Empty;
			}

			StringBuilder requestFilterSubQuery = new StringBuilder();
			// Same base as the super-user version: U is fixed to this user, and a given prefix
			// correlates the subquery to the outer request alias.
			requestFilterSubQuery.Append("SELECT P_INST.ID_PROCESS_INST FROM WFPROCESS_INST P_INST, USERS U WHERE (U.ID_USER=" + UserId.ToString(CultureInfo.CurrentCulture) + ") " + (!string.IsNullOrEmpty(processInstanceTablePrefix) ? " AND P_INST.ID_PROCESS_INST=" + processInstanceTablePrefix + ".ID_PROCESS_INST " : string.Empty));

			StringBuilder requestFilter = new StringBuilder();

			foreach (object processId in ProcessesAsSupervisor.Keys)
			{
				int processIdValue = Convert.ToInt32(processId);

				// Example: with processList [8] and supervised processes 8 and 9, only process 8
				// gets a term.
				if (processList == null || processList.Count == 0 || processList.Contains(processIdValue))
				{
					// Rows come ordered by DATASOURCE_QUERY. Hitting a participant without a query
					// grants the whole process and ends the scan for that process.
					DataSet supervisors = GetProcessSupervisorParticipantsOrderedByDataSourceQuery(this, processIdValue);

					foreach (DataRow supervisorRow in supervisors.Tables["WFPROCESS_PARTICIPANT"].Rows)
					{
						string dataSourceQuery = DataAccess.GetStringFieldValue(supervisorRow, "DATASOURCE_QUERY", string.Empty);

						if (string.IsNullOrEmpty(dataSourceQuery))
						{
							requestFilter.Append("(P_INST.ID_PROCESS=" + processIdValue + ") OR ");
							break;
						}
						// Restricted terms only apply to requests of that process, and each
						// participant's scope is expanded separately.
						requestFilter.Append("((P_INST.ID_PROCESS=" + processIdValue + ") AND (" + GetSupervisorLimitedScopeSQLQuery(dataSourceQuery) + ")) OR ");
					}
					supervisors.Dispose();
				}
			}

			if (requestFilter.Length > 0)
			{
				// Drops the trailing " OR " before closing the filter.
				requestFilterSubQuery.Append(" AND (" + requestFilter.Remove(requestFilter.Length - 4, 4) + ")");
			}
			else
			{
				requestFilterSubQuery.Append(" AND (P_INST.ID_PROCESS = -1)");
			}
            tracer.TraceReturnValue(requestFilterSubQuery.ToString());
			return requestFilterSubQuery.ToString();
		}

		private string GetSupervisorLimitedScopeSQLQuery(string dataSourceQuery)
		{
			TraceMethod tracer = GetTrace("GetSupervisorLimitedScopeSQLQuery", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("dataSourceQuery", dataSourceQuery)
				});
			tracer.TraceEnter();

			// Each @name token in a supervisor's data source query becomes a subquery that reads
			// value 1 of the request data with that name. The subquery refers to P_INST, so the
			// text built here only works inside a statement that aliases WFPROCESS_INST as P_INST.
			const string RelDataGetValueQueryFormat = "SELECT DSV.VALUE_TEXT FROM WFPROCESS_INST_RELDATA PIR, WFRELDATA RD, WFDATASET_VALUE DSV WHERE PIR.ID_RELDATA=RD.ID_RELDATA AND PIR.ID_DATASET=DSV.ID_DATASET AND DSV.NUM_VALUE=1 AND RD.NAME='{0}' " +
			                                          " AND PIR.ID_PROCESS_INST=P_INST.ID_PROCESS_INST";

			// Replace @ occurrences in the DataSourceQuery
			string userSupervisorSQL = dataSourceQuery;
			// The match must start with one character that is not a letter, digit, underscore or
			// quote, followed by @ and a word. Example: in "X = @Amount", the match is " @Amount".
			// Substring(2) gives the data name "Amount", and Substring(1) gives "@Amount", which
			// is the text replaced.
			Regex regExpRegex = new Regex(@"([^A-Za-z0-9_']@[^\W]*)", RegexOptions.IgnoreCase);

			// The matches are taken from the text before any replacement; each Replace then
			// changes every occurrence of that @name at once.
			MatchCollection matches = regExpRegex.Matches(userSupervisorSQL);
			foreach (Match match in matches)
			{
				// The data name is written into RD.NAME='{0}' as text, not passed as a parameter.
				string relDataGetValueQuery = String.Format(CultureInfo.CurrentCulture, RelDataGetValueQueryFormat, match.Value.Substring(2));
				userSupervisorSQL = userSupervisorSQL.Replace(match.Value.Substring(1), "(" + relDataGetValueQuery + ")");
			}

			// Order matters: @ tokens are expanded first, then ISMEMBER, ISMANAGER and
			// ISSTAFFMEMBER. None of the inserted subqueries contains one of these keywords, so a
			// later loop does not rewrite an earlier one's output.
			int i = 0;
			// Expands each {ISMEMBER(value)} into a group-membership test on U.ID_USER, so the
			// caller's statement must also join USERS as U. The ISMEMBER keyword is searched
			// without regard to case.
			while (userSupervisorSQL.IndexOf("ISMEMBER", i, StringComparison.OrdinalIgnoreCase) > -1)
			{
				// j points just past "ISMEMBER(", which is 9 characters. The keyword is then
				// rewritten in upper case, so the exact "{ISMEMBER(" + value + ")}" replacement
				// below can find it.
				int j = userSupervisorSQL.IndexOf("ISMEMBER", i, StringComparison.OrdinalIgnoreCase) + 9;
				// Example: "isMember(" is rewritten to "ISMEMBER(" wherever that exact spelling
				// occurs.
				userSupervisorSQL = userSupervisorSQL.Replace(userSupervisorSQL.Substring(j - 9, 8), "ISMEMBER");
				// The value runs up to the next ")}". If no ")}" follows, IndexOf returns -1, the
				// length becomes negative and Substring throws.
				string userSupervisorValue = userSupervisorSQL.Substring(j, userSupervisorSQL.IndexOf(")}", j, StringComparison.Ordinal) - j);
				// simulate a like
				bool isContainingWildcard = userSupervisorValue.Contains("%");
				// Holds the bare value written into the SQL literal.
				string removePrimeCharacter;
				// A quoted value is unquoted and its doubled quotes are collapsed; the value is
				// then re-escaped when written into the SQL. Example: 'O''Neil' becomes O'Neil and
				// is written as 'O''Neil'.
				if (userSupervisorValue.StartsWith("'") && userSupervisorValue.EndsWith("'"))
				{
					removePrimeCharacter = userSupervisorValue.Substring(1, userSupervisorValue.Length - 2);
					removePrimeCharacter = removePrimeCharacter.Replace("''", "'");
				}
				else
				{
					removePrimeCharacter = userSupervisorValue;
				}

				// A % anywhere in the value switches the comparison from = to LIKE, so 'Sales%'
				// matches every group whose name starts with Sales.
				string isMemberQuery = " (SELECT COUNT(*) FROM USERS_GROUPS UG, GROUPS G WHERE UG.ID_GROUP=G.ID_GROUP AND GROUPNAME" + (isContainingWildcard ? " like '" : "='") + removePrimeCharacter.Replace("'", "''") + "' AND UG.ID_USER = U.ID_USER)>0";
				// The whole "{ISMEMBER(value)}" token, braces included, is replaced. Example:
				// "{ISMEMBER('Sales')}" becomes a COUNT over USERS_GROUPS and GROUPS with
				// GROUPNAME='Sales' and UG.ID_USER = U.ID_USER, tested for > 0.
				userSupervisorSQL = userSupervisorSQL.Replace("{ISMEMBER(" + userSupervisorValue + ")}", isMemberQuery);

				// The search restarts after the inserted subquery, so text inside it is never
				// scanned again as a keyword.
				i = userSupervisorSQL.IndexOf(isMemberQuery, StringComparison.Ordinal) + isMemberQuery.Length - 1;
			}

			// The ISMANAGER scan starts again at position 0 of the text already rewritten for
			// ISMEMBER.
			i = 0;
			// ISMANAGER(value) becomes a test that U is the manager of the user named by value. j
			// skips "ISMANAGER(", which is 10 characters.
			while (userSupervisorSQL.IndexOf("ISMANAGER", i, StringComparison.OrdinalIgnoreCase) > -1)
			{
				int j = userSupervisorSQL.IndexOf("ISMANAGER", i, StringComparison.OrdinalIgnoreCase) + 10;
				// As for ISMEMBER, the value runs up to the next ")}" and a missing ")}" makes
				// Substring throw.
				string userValue = userSupervisorSQL.Substring(j, userSupervisorSQL.IndexOf(")}", j, StringComparison.Ordinal) - j);

				// simulate a like
				bool isContainingWildcard = userValue.Contains("%");

				string removePrimeCharacter;
				if (userValue.StartsWith("'") && userValue.EndsWith("'"))
				{
					removePrimeCharacter = userValue.Substring(1, userValue.Length - 2);
					removePrimeCharacter = removePrimeCharacter.Replace("''", "'");
				}
				else
				{
					removePrimeCharacter = userValue;
				}

				// The value is read before the keyword's case is normalised here. This differs
				// from the ISMEMBER loop but gives the same result, because the keyword and the
				// value do not overlap.
				userSupervisorSQL = userSupervisorSQL.Replace(userSupervisorSQL.Substring(j - 10, 9), "ISMANAGER");

				// Example: "{ISMANAGER('user1')}" becomes a test that is true when U's ID_USER
				// equals the ID_USER_MANAGER of user1, that is, when U is user1's manager.
				string isManagerQuery = " (U.ID_USER=(SELECT ID_USER_MANAGER FROM USERS WHERE USERNAME" + (isContainingWildcard ? " like '" : "='") + removePrimeCharacter.Replace("'", "''") + "'))";
				userSupervisorSQL = userSupervisorSQL.Replace("{ISMANAGER(" + userValue + ")}", isManagerQuery);

				// The next search starts inside the inserted text, so any ISMANAGER keyword after
				// it is found but none inside it.
				i = userSupervisorSQL.IndexOf(isManagerQuery, StringComparison.Ordinal) + isManagerQuery.Length - 1;
			}

			i = 0;
			// ISSTAFFMEMBER(value) becomes a test that U's manager is the user named by value. j
			// skips "ISSTAFFMEMBER(", which is 14 characters.
			while (userSupervisorSQL.IndexOf("ISSTAFFMEMBER", i, StringComparison.OrdinalIgnoreCase) > -1)
			{
				// Same parsing as the two loops above: keyword, value up to ")}", optional quotes,
				// optional % wildcard.
				int j = userSupervisorSQL.IndexOf("ISSTAFFMEMBER", i, StringComparison.OrdinalIgnoreCase) + 14;
				string value = userSupervisorSQL.Substring(j, userSupervisorSQL.IndexOf(")}", j, StringComparison.Ordinal) - j);

				// simulate a like
				bool isContainingWildcard = value.Contains("%");

				string removePrimeCharacter;
				if (value.StartsWith("'") && value.EndsWith("'"))
				{
					removePrimeCharacter = value.Substring(1, value.Length - 2);
					removePrimeCharacter = removePrimeCharacter.Replace("''", "'");
				}
				else
				{
					removePrimeCharacter = value;
				}

				userSupervisorSQL = userSupervisorSQL.Replace(userSupervisorSQL.Substring(j - 14, 13), "ISSTAFFMEMBER");

				// Example: "{ISSTAFFMEMBER('user1')}" becomes a test that is true when U's
				// ID_USER_MANAGER is the id of user1.
				string isSatffMemberQuery = " (U.ID_USER_MANAGER=(SELECT ID_USER FROM USERS WHERE USERNAME" + (isContainingWildcard ? " like '" : "='") + removePrimeCharacter.Replace("'", "''") + "'))";
				userSupervisorSQL = userSupervisorSQL.Replace("{ISSTAFFMEMBER(" + value + ")}", isSatffMemberQuery);

				i = userSupervisorSQL.IndexOf(isSatffMemberQuery, StringComparison.Ordinal) + isSatffMemberQuery.Length - 1;
			}
			
			// The result is a boolean SQL expression that still refers to P_INST and U, so it is
			// only usable inside the subqueries built by the two GetRequestsFor... methods.
			tracer.TraceReturnValue(userSupervisorSQL);
			return userSupervisorSQL;
		}

		public bool IsMemberOfProcessFolderManager(int processFolderId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessFolderManager", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processFolderId", processFolderId)
				});
			tracer.TraceEnter();
			
            // Requires both the folder-manager flag and the folder in the managed list; the flag
            // is set from that same list, so the two agree.
            bool result = IsProcessFolderManager && ProcessFoldersAsManager.ContainsKey(processFolderId);
			
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfGlobalListManager(int globalListId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfGlobalListManager", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("globalListId", globalListId)
				});
			tracer.TraceEnter();

            // The flag and the list come from the same load, so the flag test only short-cuts
            // users with no lists.
            bool result = IsGlobalListManager && GlobalListsAsManager.ContainsKey(globalListId);
			
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcessManager(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessManager", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // Manager status comes only from MANAGER folder permissions: a process is managed when
            // its folder is.
            bool result = ProcessesAsManager.ContainsKey(processId);
			
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcessSupervisor(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessSupervisor", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // Covers limited and unlimited supervisors alike; scope is checked separately by
            // IsRequestSupervisor.
            bool result = ProcessesAsSupervisor.ContainsKey(processId);
			
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcessRequester(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessRequester", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // From participants with the REQUESTER role.
            bool result = ProcessesAsRequester.ContainsKey(processId);
		
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcessParticipant(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessParticipant", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // Any role on the process counts.
            bool result = ProcessesAsParticipant.ContainsKey(processId);
	
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcessRequestViewer(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfProcessRequestViewer", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // From participants with ACCESS_ALL_REQUESTS='Y'.
            bool result = ProcessesAsRequestViewer.ContainsKey(processId);
		
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfActivitiesParticipant(int processId, int activityId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfActivitiesParticipant", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId), 
					new KeyValuePair<string, object>("activityId", activityId)
				});
			tracer.TraceEnter();

            // Key format must match InitActivitiesAsParticipant, for example "12,3".
            bool result = ActivitiesAsParticipant.ContainsKey(Convert.ToString(processId) + "," + Convert.ToString(activityId));
		
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfProcess(int processId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfActivitiesParticipant", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("processId", processId)
				});
			tracer.TraceEnter();

            // Processes holds every process for administrators, so this is true for them whenever
            // the process exists.
            bool result = Processes.ContainsKey(processId);
		
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfParticipant(int participantId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfParticipant", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("participantId", participantId)
				});
			tracer.TraceEnter();

            // True for direct, group and directory mappings alike.
            bool result = Participants.ContainsKey(participantId);
			
            tracer.TraceReturnValue(result);
            return result;
		}

		public bool IsMemberOfCoordinator(int participantId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfCoordinator", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("participantId", participantId)
				});
			tracer.TraceEnter();


            // Filled from COORDINATOR='Y' mappings only.
            bool result = ParticipantsAsCoordinator.ContainsKey(participantId);
			
            tracer.TraceReturnValue(result);
            return result; 	
		}

		public bool IsMemberOfParticipantAsProcessManager(int participantId)
		{
			TraceMethod tracer = GetTrace("IsMemberOfParticipantAsProcessManager", new List<KeyValuePair<string, object>>
				{ 
					new KeyValuePair<string, object>("participantId", participantId)
				});
			tracer.TraceEnter();

			// ParticipantsAsProcessManager holds every participant of every process in a managed
			// folder, not only participants the user maps to.
			bool result = ParticipantsAsProcessManager.ContainsKey(participantId);

			tracer.TraceReturnValue(result);
			return result;
		}

	    /// <summary>
	    /// Protected state shared with subclasses, which may preset lists through the protected
	    /// setters or override the Init methods; each list pairs with an is...Initialized flag
	    /// below.
	    /// </summary>
	    protected bool isParticipantCoordinator;
        protected bool isProcessSupervisor;
        /// <summary>
        /// Set when any supervisor row of the user carries a data source query, even for a process
        /// the user also manages.
        /// </summary>
        protected bool isProcessSupervisorWithLimitedScope;
        /// <summary>
        /// Set only for a supervised process that is not managed and whose first supervisor row has
        /// a data source query; it switches request filtering to the per-request scope subquery.
        /// </summary>
        protected bool isProcessSupervisorWithLimitedAccessRight;
        protected Hashtable participantsList;
        protected Hashtable participantsAsCoordinatorList;
        protected Hashtable participantsAsProcessMemberList;
        protected Hashtable participantsAsRequestViewerList;
        protected Hashtable processesList;
        protected Hashtable processesAsParticipantList;
        protected Hashtable processesAsRequestViewerList;
        protected Hashtable processesAsSupervisorList;
        protected Hashtable processesAsSupervisorWithLimitedScopeList;
        protected Hashtable processesAsRequesterList;
        protected Hashtable activitiesAsParticipantList;
        protected List<string> pushTokensList;
        protected bool isParticipantsListInitialized;
        protected bool isParticipantsAsCoordinatorListInitialized;
        protected bool isParticipantsAsProcessMemberListInitialized;
        protected bool isParticipantsAsRequestViewerListInitialized;
        protected bool isProcessesListInitialized;
        protected bool isProcessesAsParticipantListInitialized;
        protected bool isProcessesAsRequestViewerListInitialized;
        protected bool isProcessesAsSupervisorListInitialized;
        protected bool isProcessesAsRequesterListInitialized;
        protected bool isActivitiesAsParticipantListInitialized;
        protected bool isPushTokensListInitialized;
        /// <summary>
        /// Paired with isFullyDelegatedInitialized; the base class computes false.
        /// </summary>
        protected bool isFullyDelegated;
        protected bool isFullyDelegatedInitialized;

        /// <summary>
        /// Participants the user maps to directly, through a group or through a directory. Most
        /// other lists return early when this list is empty.
        /// </summary>
        protected virtual void InitParticipants()
        {
            TraceMethod tracer = GetTrace("InitParticipants");

            tracer.TraceEnter();
            // DISTINCT gives one row per participant, however many ways the user maps to it.
            string query = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE " +
                           "(WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                           "OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                           "AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";

            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            participantsList = new Hashtable();
            InnerDataAccess.FillHashtableFromQuery(participantsList, query, par, "ID_PARTICIPANT");

            // No early return: an empty list is still marked loaded, and the other Init methods
            // test its Count to skip their queries.
            if (participantsList.Count == 0)
            {
                tracer.TraceInformation("The user has no participants");
            }

            isParticipantsListInitialized = true;
            tracer.TraceReturn();
        }

        protected virtual void InitParticipantsAsCoordinator()
        {
            TraceMethod tracer = GetTrace("InitParticipantsAsCoordinator");
            tracer.TraceEnter();

            // The list is created before the early return, so readers get an empty table, never
            // null.
            participantsAsCoordinatorList = new Hashtable();
            if (Participants.Count == 0)
            {
                isParticipantsAsCoordinatorListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            string query =
                "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "FROM WFPARTICIPANT_MAPTO " +
                "WHERE WFPARTICIPANT_MAPTO.COORDINATOR='Y' " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS " +
                "WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";

            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(participantsAsCoordinatorList, query, par, "ID_PARTICIPANT");

            // The flag is only turned on here, never off.
            if (participantsAsCoordinatorList.Count > 0)
            {
                isParticipantCoordinator = true;
            }

            isParticipantsAsCoordinatorListInitialized = true;
            tracer.TraceReturn();
        }

        protected virtual void InitParticipantsAsProcessMember()
        {
            TraceMethod tracer = GetTrace("InitParticipantsAsProcessMember");
            tracer.TraceEnter();
         
            participantsAsProcessMemberList = new Hashtable();
            if (Participants.Count == 0)
            {
                isParticipantsAsProcessMemberListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            // Returns every participant of any process in which the user holds some participant,
            // including participants the user does not map to, which widens
            // GetAuthorizedParticipants beyond the user's own participants.
            string query =
                "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                "FROM WFPROCESS_PARTICIPANT " +
                "WHERE WFPROCESS_PARTICIPANT.ID_PROCESS IN (SELECT WFPROCESS_PARTICIPANT.ID_PROCESS " +
                "                                            FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO " +
                "                                            WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "                                                AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "                                                    OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP) " +
                "                                                )" +
                "                                           )";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(participantsAsProcessMemberList, query, par, "ID_PARTICIPANT");

            isParticipantsAsProcessMemberListInitialized = true;
            tracer.TraceReturn();
        }

        protected virtual void InitParticipantsAsRequestViewer()
        {
            TraceMethod tracer = GetTrace("InitParticipantsAsRequestViewer");
            tracer.TraceEnter();

            // Created first so the no-participant path returns an empty table.
            participantsAsRequestViewerList = new Hashtable();
            if (Participants.Count == 0)
            {
                isParticipantsAsRequestViewerListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            string query =
                "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                "FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO " +
                "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y' " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "           OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                "               AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(participantsAsRequestViewerList, query, par, "ID_PARTICIPANT");

            isParticipantsAsRequestViewerListInitialized = true;
            tracer.TraceReturn();
        }

		private void InitParticipantsAsProcessManager()
		{
			TraceMethod tracer = GetTrace("InitParticipantsAsProcessManager");
			tracer.TraceEnter();
			
            participantsAsProcessManagerList = new Hashtable();
			// Depends on ProcessFoldersAsManager, which depends on Participants, so reading this
			// list can trigger both loads first.
			if (ProcessFoldersAsManager.Count == 0)
			{
				isParticipantsAsProcessManagerListInitialized = true;
				tracer.TraceReturn();
				return;
			}

			// Unlike ProcessesAsManager, this returns participants of the managed processes rather
			// than the processes.
			const string query = @"SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PARTICIPANT
										FROM WFPROCESS, WFFOLDER_PERM, WFPARTICIPANT_MAPTO, WFPROCESS_PARTICIPANT
										WHERE WFPROCESS.ID_FOLDER=WFFOLDER_PERM.ID_FOLDER
										  AND WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS
										  AND WFFOLDER_PERM.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT
										  AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'
										  AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										      OR EXISTS (SELECT USERS_GROUPS.ID_GROUP
														 FROM USERS_GROUPS
														 WHERE USERS_GROUPS.ID_USER=@ID_USER
														   AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			InnerDataAccess.FillHashtableFromQuery(participantsAsProcessManagerList, query, parameters, "ID_PARTICIPANT");

			isParticipantsAsProcessManagerListInitialized = true;
			tracer.TraceReturn();
		}

        /// <summary>
        /// Administrators get every process. Folder managers get participant processes plus managed
        /// ones. Others get participant processes.
        /// </summary>
        protected virtual void InitProcesses()
        {
            TraceMethod tracer = GetTrace("InitProcesses");
            tracer.TraceEnter();

            processesList = new Hashtable();

            if (IsAdministrator)
            {
                // Administrators get every process id in WFPROCESS, whatever their participants.
                InnerDataAccess.FillHashtableFromQuery(processesList, "SELECT WFPROCESS.ID_PROCESS FROM WFPROCESS", new Hashtable(), "ID_PROCESS");
            }
            else if (IsProcessFolderManager)
            {
                // MergeHashtable changes and returns its first table, so ProcessesAsParticipant
                // itself gains the managed processes.
                processesList = MergeHashtable(ProcessesAsParticipant, ProcessesAsManager);
            }
            else
            {
                // The same Hashtable instance as ProcessesAsParticipant is stored, so both
                // properties return one object.
                processesList = ProcessesAsParticipant;
            }

            isProcessesListInitialized = true;
            tracer.TraceReturn();
        }

		private void InitProcessFoldersAsManager()
		{
			TraceMethod tracer = GetTrace("InitProcessFoldersAsManager");
			tracer.TraceEnter();

			processFoldersAsManagerList = new Hashtable();
			if (Participants.Count == 0)
			{
				isProcessFoldersAsManagerListInitialized = true;
				tracer.TraceReturn();
				return;
			}

			const string query = @"SELECT DISTINCT WFFOLDER_PERM.ID_FOLDER
										FROM WFFOLDER_PERM, WFPARTICIPANT_MAPTO
										WHERE WFFOLDER_PERM.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT
										  AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'
										  AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										      OR EXISTS (SELECT USERS_GROUPS.ID_GROUP
													     FROM USERS_GROUPS
													     WHERE USERS_GROUPS.ID_USER=@ID_USER
														   AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			 InnerDataAccess.FillHashtableFromQuery(processFoldersAsManagerList, query, parameters, "ID_FOLDER");

			// The flag is only turned on here, never off.
			if (processFoldersAsManagerList.Count > 0)
			{
				isProcessFolderManager = true;
			}

			isProcessFoldersAsManagerListInitialized = true;
			tracer.TraceReturn();
		}

		/// <summary>
		/// Also sets the supervisor flags. A supervisor of a process they do not manage, whose
		/// participant has a data source query, is limited in access.
		/// </summary>
		protected virtual void InitProcessesAsSupervisor()
		{
			TraceMethod tracer = GetTrace("InitProcessesAsSupervisor");
			tracer.TraceEnter();

            processesAsSupervisorList = new Hashtable();
            processesAsSupervisorWithLimitedScopeList = new Hashtable();

		    if (Participants.Count == 0)
			{
				isProcessesAsSupervisorListInitialized = true;
				tracer.TraceReturn();
				return;
			}

			// Rows are ordered by process, then by DATASOURCE_QUERY, so all rows of one process
			// are consecutive.
			const string query = @"SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO
										WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT
										  AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='SUPERVISOR'
										  AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										      OR EXISTS (SELECT USERS_GROUPS.ID_GROUP
													     FROM USERS_GROUPS
													     WHERE USERS_GROUPS.ID_USER=@ID_USER
														   AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)) ORDER BY WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY";
            
		    
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};
            
            DataSet processesAsSupervisor = new DataSet();
			InnerDataAccess.FillTableFromQuery(query, parameters, processesAsSupervisor, "PROCESS_SUPERVISOR");

            foreach (DataRow processAsSupervisorRow in processesAsSupervisor.Tables[0].Rows)
			{
				int iProcessId = DataAccess.GetInt32FieldValue(processAsSupervisorRow, "ID_PROCESS", -1);
				string datasourceQuery = DataAccess.GetStringFieldValue(processAsSupervisorRow, "DATASOURCE_QUERY", string.Empty);
				// The limited-access test runs only on the first row seen for each process. By the
				// ORDER BY, that is the row with the lowest DATASOURCE_QUERY.
				if (!processesAsSupervisorList.Contains(iProcessId))
				{
					processesAsSupervisorList.Add(iProcessId, iProcessId);

					// Reads ProcessesAsManager, which may load the folder and manager lists first.
					// Example: supervising process 5 with a scope query while not managing it sets
					// the limited flag; managing process 5 leaves it clear.
					if (!IsAdministrator && !ProcessesAsManager.Contains(iProcessId) && !isProcessSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(datasourceQuery))
					{
						isProcessSupervisorWithLimitedAccessRight = true;
					}
				}

                // Records any process where at least one of the user's supervisor rows has a scope
                // query, whatever the row order.
                if (!processesAsSupervisorWithLimitedScopeList.Contains(iProcessId) && !string.IsNullOrEmpty(datasourceQuery))
                {
                    processesAsSupervisorWithLimitedScopeList.Add(iProcessId, iProcessId);
                }
			}

			processesAsSupervisor.Dispose();

			if (processesAsSupervisorList.Count > 0)
			{
				isProcessSupervisor = true;
			}

            if (processesAsSupervisorWithLimitedScopeList.Count > 0)
            {
                isProcessSupervisorWithLimitedScope = true;
            }
     
            isProcessesAsSupervisorListInitialized = true;
			tracer.TraceReturn();
		}

		private void InitProcessesAsManager()
		{
			TraceMethod tracer = GetTrace("InitProcessesAsManager");
			tracer.TraceEnter();

			processesAsManagerList = new Hashtable();
			if (ProcessFoldersAsManager.Count == 0)
			{
				isProcessesAsManagerListInitialized = true;
				tracer.TraceReturn();
				return;
			}

			// Same folder-permission test as InitProcessFoldersAsManager, returning the processes
			// inside those folders.
			const string query = @"SELECT DISTINCT WFPROCESS.ID_PROCESS
										FROM WFPROCESS, WFFOLDER_PERM, WFPARTICIPANT_MAPTO
										WHERE WFPROCESS.ID_FOLDER=WFFOLDER_PERM.ID_FOLDER
										  AND WFFOLDER_PERM.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT
										  AND WFFOLDER_PERM.ID_PERM_TYPE='MANAGER'
										  AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY
										      OR EXISTS (SELECT USERS_GROUPS.ID_GROUP
													     FROM USERS_GROUPS
													     WHERE USERS_GROUPS.ID_USER=@ID_USER
														   AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";

			Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_DIRECTORY", DirectoryId }
				};

			InnerDataAccess.FillHashtableFromQuery(processesAsManagerList, query, parameters, "ID_PROCESS");

			isProcessesAsManagerListInitialized = true;
			tracer.TraceReturn();
		}

	    protected virtual void InitProcessesAsParticipant()
	    {
            TraceMethod tracer = GetTrace("InitProcessesAsParticipant");
            tracer.TraceEnter();

            processesAsParticipantList = new Hashtable();
            if (Participants.Count == 0)
            {
                isProcessesAsParticipantListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            // Any participant role on the process counts, so this list is a superset of the
            // requester and viewer process lists.
            string query =
                "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS " +
                "FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO " +
                "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "           OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                "               AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(processesAsParticipantList, query, par, "ID_PROCESS");

            isProcessesAsParticipantListInitialized = true;
            tracer.TraceReturn();
	    }

        protected virtual void InitProcessesAsRequestViewer()
        {
            TraceMethod tracer = GetTrace("InitProcessesAsRequestViewer");
            tracer.TraceEnter();

            processesAsRequestViewerList = new Hashtable();
            if (Participants.Count == 0)
            {
                isProcessesAsRequestViewerListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            // Same mapping test as InitProcessesAsParticipant, limited to participants flagged
            // ACCESS_ALL_REQUESTS='Y'.
            string query =
                "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS " +
                "FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO " +
                "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y' " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "           OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                "               AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(processesAsRequestViewerList, query, par, "ID_PROCESS");

            isProcessesAsRequestViewerListInitialized = true;
            tracer.TraceReturn();
        }

        protected virtual void InitProcessesAsRequester()
        {
            TraceMethod tracer = GetTrace("InitProcessesAsRequester");
            tracer.TraceEnter();

            processesAsRequesterList = new Hashtable();
            if (Participants.Count == 0)
            {
                isProcessesAsRequesterListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            // Same mapping test, limited to the REQUESTER role; CanCreateRequest relies on this
            // list.
            string query =
                "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS " +
                "FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO " +
                "WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "           OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                "               AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            InnerDataAccess.FillHashtableFromQuery(processesAsRequesterList, query, par, "ID_PROCESS");

            isProcessesAsRequesterListInitialized = true;
            tracer.TraceReturn();
        }

	    protected virtual void InitFullyDelegated()
        {
            TraceMethod tracer = GetTrace("InitFullyDelegated");
            tracer.TraceEnter();

            // The base identity is never in full delegation; a subclass can override this method
            // or use the IsFullyDelegated setter.
            isFullyDelegated = false;
            isFullyDelegatedInitialized = true;

            tracer.TraceReturn();
        }
        
        private void InitGlobalListsAsManager()
		{
			TraceMethod tracer = GetTrace("InitGlobalListsAsManager");
			tracer.TraceEnter();

			globalListsAsManagerList = new Hashtable();
			if (Participants.Count == 0)
			{
				isGlobalListsAsManagerListInitialized = true;
				tracer.TraceReturn();
				return;
			}

			// A list is managed when its owning participant, WFLIST.ID_PARTICIPANT, is one the
			// user maps to.
			string query = "SELECT DISTINCT WFLIST.ID_LIST " +
			               "  FROM WFLIST " +
						   " WHERE WFLIST.ID_PARTICIPANT IN (SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
						   "   FROM WFPARTICIPANT_MAPTO " +
						   "  WHERE (ID_USER=@ID_USER OR ID_DIRECTORY=@ID_DIRECTORY " +
						   "    OR EXISTS (SELECT ID_GROUP " +
						   "    FROM USERS_GROUPS " +
						   "   WHERE ID_USER=@ID_USER " +
						   "   AND ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)))";

		    Hashtable parameters = new Hashtable();
			parameters.Add("@ID_USER", UserId);
			parameters.Add("@ID_DIRECTORY", DirectoryId);

			InnerDataAccess.FillHashtableFromQuery(globalListsAsManagerList, query, parameters, "ID_LIST");

			if (globalListsAsManagerList.Count > 0)
			{
				isGlobalListManager = true;
			}

			isGlobalListsAsManagerListInitialized = true;
			tracer.TraceReturn();
		}

        protected virtual void InitActivitiesAsParticipant()
        {
            TraceMethod tracer = GetTrace("InitActivitiesAsParticipant");
            tracer.TraceEnter();

            activitiesAsParticipantList = new Hashtable();
            if (Participants.Count == 0)
            {
                isActivitiesAsParticipantListInitialized = true;
                tracer.TraceReturn();
                return;
            }

            // The GROUP BY on the two selected columns leaves one row per activity, so the Add
            // below never meets a duplicate key.
            string query =
                "SELECT DISTINCT WFACTIVITY.ID_PROCESS, WFACTIVITY.ID_ACTIVITY FROM WFACTIVITY, WFPARTICIPANT_MAPTO " +
                "WHERE WFACTIVITY.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
                "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY " +
                "           OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER " +
                "               AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)) " +
                "GROUP BY WFACTIVITY.ID_ACTIVITY, WFACTIVITY.ID_PROCESS";
                
            Hashtable par = new Hashtable();
            par.Add("@ID_USER", UserId);
            par.Add("@ID_DIRECTORY", DirectoryId);

            // Filled through FillTableFromQuery because the key is built from two columns.
            DataSet pDSActivity = new DataSet();
            InnerDataAccess.FillTableFromQuery(query, par, pDSActivity, "ACTIVITY_PARTICIPANT");
            foreach (DataRow pDRActivity in pDSActivity.Tables[0].Rows)
            {
                // The key format "processId,activityId", for example "12,3", must match the lookup
                // in IsMemberOfActivitiesParticipant.
                activitiesAsParticipantList.Add(Convert.ToString(DataAccess.GetInt32FieldValue(pDRActivity, "ID_PROCESS", -1)) + "," + Convert.ToString(DataAccess.GetInt32FieldValue(pDRActivity, "ID_ACTIVITY", -1)), Convert.ToString(DataAccess.GetInt32FieldValue(pDRActivity, "ID_PROCESS", -1)) + "," + Convert.ToString(DataAccess.GetInt32FieldValue(pDRActivity, "ID_ACTIVITY", -1)));
            }
            // The DataSet is disposed once the string keys are built.
            pDSActivity.Dispose();

            isActivitiesAsParticipantListInitialized = true;
            tracer.TraceReturn();
        }

		private void InitStatisticsAccess()
		{
			TraceMethod tracer = GetTrace("InitStatisticsAccess");
			tracer.TraceEnter();

			// Administrators and folder managers always have statistics access. Supervisors need a
			// supervisor participant with VIEW_STATISTICS='Y'. Everyone else stays false.
			if (IsAdministrator || IsProcessFolderManager)
			{
				// Administrators and folder managers are granted without a query.
				hasStatisticsAccess = true;

				isHasStatisticsAccessInitialized = true;
				tracer.TraceReturn();
				return;
			}
			else if (IsProcessSupervisor)
			{
				string query = "SELECT COUNT(*) FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO" +
				               "   WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
				               "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
				               "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='SUPERVISOR'" +
				               "   AND WFPROCESS_PARTICIPANT.VIEW_STATISTICS='Y'";

				Hashtable parameters = new Hashtable
					{
						{ "@ID_USER", UserId },
						{ "@ID_DIRECTORY", DirectoryId }
					};

				// Any supervisor participant of the user with VIEW_STATISTICS='Y' is enough, in
				// any process.
				hasStatisticsAccess = DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(query, parameters, 0), 0) > 0;
			}
			
			isHasStatisticsAccessInitialized = true;
			tracer.TraceReturn();
		}

	   protected virtual void InitPushTokensList()
        {
            TraceMethod tracer = GetTrace("InitPushTokensList");
            tracer.TraceEnter();

            // Loads every token stored for the user, in the order the query returns them.
            string query = "SELECT PUSH_TOKEN FROM USERS_PUSH_TOKENS WHERE ID_USER=@ID_USER";
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId }
				};

            DataSet tokensDs = new DataSet();
            InnerDataAccess.FillTableFromQuery(query, parameters, tokensDs, "PUSH_TOKENS");

            pushTokensList = new List<string>();
            foreach (DataRow userRow in tokensDs.Tables[0].Rows)
            {
                // A null token is added as an empty string.
                string pushToken = DataAccess.GetStringFieldValue(userRow, "PUSH_TOKEN", "");
                pushTokensList.Add(pushToken);
            }

            isPushTokensListInitialized = true;
            tracer.TraceReturn();
        }

       // Merge two Hashtables. The destination is table1
        private static Hashtable MergeHashtable(Hashtable table1, Hashtable table2)
        {
            // Both tables must exist; keys already in table1 keep their entries.
            if (table1 == null)
            {
                throw new ArgumentNullException("table1");
            }

            if (table2 == null)
            {
                throw new ArgumentNullException("table2");
            }

            foreach (DictionaryEntry entry in table2)
            {
                if (!table1.Contains(entry.Key))
                {
                    table1.Add(entry.Value, entry.Key);
                }
            }

            // table1 itself is changed and returned, so callers that pass a cached list change
            // that cache.
            return table1;
        }

	    /// <summary>
	    /// Returns null for administrators not asking for membership, meaning no filtering.
	    /// Otherwise it returns the participant ids the user may use, intersected with ids when ids
	    /// is given.
	    /// </summary>
	    public int[] GetAuthorizedParticipants(int[] ids, bool userAsMember)
	    {
            TraceMethod tracer = GetTrace("GetAuthorizedParticipants", 
                new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("ids",ids), new KeyValuePair<string, object>("userAsMember",userAsMember) });
            tracer.TraceEnter();

            // Null tells callers not to filter at all, which differs from an empty array meaning
            // no participant.
            if (IsAdministrator && !userAsMember)
            {
                tracer.TraceReturnValue(null);
                return null;
            }

            int[] participants;

            Hashtable participantList = Participants;

            if (userAsMember)
            {
                // Member mode: only the participants the user maps to, taken from the table's
                // values.
                int[] userParticipants = new int[participantList.Values.Count];
                participantList.Values.CopyTo(userParticipants, 0);

                participants = userParticipants;
            }
            else
            {
                Hashtable processMemberParticipantList = ParticipantsAsProcessMember;
                
                if (IsProcessFolderManager)
                {
                    // Folder managers also see participants of managed processes and global-scope
                    // participants.
                    participants = Union(Union(ParticipantsAsProcessManager.Values, Union(participantList.Values, processMemberParticipantList.Values)), GetGlobalParticipants());

                    if (ids != null && ids.Length > 0)
                    {
                        participants = Intersect(participants, ids);
                    }
                }
                else
                {
                    // Others get their own participants plus all participants of the processes
                    // they take part in.
                    participants = Union(participantList.Values, processMemberParticipantList.Values);
                }
            }

            if (ids != null && ids.Length > 0)
            {
                // Example: ids {2, 4, 6} and authorized {4, 6, 9} give {4, 6}; the order follows
                // ids.
                participants = Intersect(ids, participants);
            }

            tracer.TraceReturnValue(participants);
            return participants;
	    }

	    private int[] GetGlobalParticipants()
        {
            TraceMethod tracer = GetTrace("GetGlobalParticipants");
            tracer.TraceEnter();

            // Global-scope participants do not depend on the user, so the overload without
            // parameters is used.
            string query = "SELECT ID_PARTICIPANT FROM WFPARTICIPANT WHERE GLOBAL_SCOPE = 'Y'";

            DataSet participants = InnerDataAccess.ExecuteQuery(query, "WFPARTICIPANT");
            int[] result = new int[participants.Tables[0].Rows.Count];

            for (int i = 0; i < participants.Tables[0].Rows.Count; i++)
            {
                // A null id reads as -1.
                result[i] = DataAccess.GetInt32FieldValue(participants.Tables[0].Rows[i], "ID_PARTICIPANT", -1);
            }
            
            tracer.TraceReturnValue(result);
            return result;
        }

	    public bool HasLocalProcessParticipantAssociationsAccess(int participantId)
	    {
			TraceMethod tracer = GetTrace("HasLocalProcessParticipantAssociationsAccess", 
                new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("participantId",participantId)});
            tracer.TraceEnter();

			if (IsAdministrator)
			{
				// Administrators return before any trace return entry is written.
				return true;
			}
			
            // A folder manager may change associations only of participants that belong to
            // processes in managed folders.
            bool result = IsProcessFolderManager && this.IsMemberOfParticipantAsProcessManager(participantId);

            tracer.TraceReturnValue(result);
            return result;
	    }

	    public bool HasGlobalParticipantAssociationsAccess()
        {
			TraceMethod tracer = GetTrace("HasGlobalParticipantAssociationsAccess"); 
				
            tracer.TraceEnter();

            // Global associations are open to administrators and to any folder manager, whatever
            // the folder.
            bool result = IsAdministrator || IsProcessFolderManager;

            tracer.TraceReturnValue(result);
            return result;
        }

	    /// <summary>
	    /// Result keeps array1's order with duplicates removed; it is empty if either side is
	    /// empty.
	    /// </summary>
	    private static int[] Intersect(int[] array1, ICollection col2)
        {
            if (array1.Length == 0 || col2.Count == 0)
            {
                return new int[0];
            }

            // The collection is copied to an array so LINQ can work on typed ints; its elements
            // must be ints.
            int[] array2 = new int[col2.Count];
            col2.CopyTo(array2, 0);

            int[] results = array1.Intersect(array2).ToArray();

            return results;
        }

        /// <summary>
        /// Duplicates are removed only when both sides are non-empty; a single non-empty side is
        /// copied as is.
        /// </summary>
        private static int[] Union(ICollection col1, ICollection col2)
        {
            if (col1.Count == 0 && col2.Count == 0)
            {
                return new int[0];
            }
            if (col1.Count != 0)
            {
                if (col2.Count != 0)
                {
                    int[] array1 = new int[col1.Count];
                    int[] array2 = new int[col2.Count];

                    col1.CopyTo(array1, 0);
                    col2.CopyTo(array2, 0);

                    // Enumerable.Union keeps first-appearance order: col1's items, then col2's new
                    // ones. Example: {1, 2} and {2, 3} give {1, 2, 3}.
                    int[] results = array1.Union(array2).ToArray();

                    return results;
                }
                else // (col2.Count == 0)
                {
                    int[] array1 = new int[col1.Count];
                    col1.CopyTo(array1, 0);

                    return array1;
                }
            }
            else // (col1.Count == 0)
            {
                int[] array2 = new int[col2.Count];
                col2.CopyTo(array2, 0);

                return array2;
            }
        }

        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            // A new TraceMethod per call, carrying the method name, its parameter pairs and this
            // instance's id and creation time.
            TraceMethod trace = new TraceMethod(MyTraceSource, methodName, parameters, this.classInstanceId, this.classInstanceCreatedAt);
            return trace;
        }

		#endregion

		#region Constructors

        /// <summary>
        /// The base constructor resolves the user from the full username; removeDomainPrefix is
        /// passed through to it unchanged.
        /// </summary>
        public WorkflowUserIdentity(string fullUsername, string providerName, string connectionString, IEnumerator removeDomainPrefix) :
			base(fullUsername, providerName, connectionString, removeDomainPrefix)
		{
			TraceMethod tracer = GetTrace("WorkflowUserIdentity",
			                              new List<KeyValuePair<string, object>>
				                              {
					                              new KeyValuePair<string, object>("fullUsername", fullUsername),
					                              new KeyValuePair<string, object>("providerName", providerName),
					                              new KeyValuePair<string, object>("connectionString", connectionString),
					                              new KeyValuePair<string, object>("removeDomainPrefix", removeDomainPrefix)
				                              });
			tracer.TraceEnter();
			// Without delegation, the delegated id is the user's own id; delegation modes set
			// their own values.
			DelegatedUserId = UserId;
			tracer.TraceReturn();
		}

        public WorkflowUserIdentity(string fullUsername, DataAccess dataAccess, IEnumerator removeDomainPrefix) :
			base(fullUsername, dataAccess, removeDomainPrefix)
		{
			TraceMethod tracer = GetTrace("WorkflowUserIdentity",
			                              new List<KeyValuePair<string, object>>
				                              {
					                              new KeyValuePair<string, object>("fullUsername", fullUsername),
					                              new KeyValuePair<string, object>("dataAccess", dataAccess),
					                              new KeyValuePair<string, object>("removeDomainPrefix", removeDomainPrefix)
				                              });
			tracer.TraceEnter();
			
            // Same default as the other constructors: not delegating and acting as itself.
            DelegatedUserId = UserId;
			
            tracer.TraceReturn();
		}

        public WorkflowUserIdentity(int userId, string providerName, string connectionString) :
			base(userId, providerName, connectionString)
		{ 
			TraceMethod tracer = GetTrace("WorkflowUserIdentity", 
							              new List<KeyValuePair<string, object>>
				                              {
					                              new KeyValuePair<string, object>("userId", userId),
					                              new KeyValuePair<string, object>("providerName", providerName),
					                              new KeyValuePair<string, object>("connectionString", connectionString)
				                              });
			tracer.TraceEnter();

            // No role list is loaded here; each loads on first read of its property.
            DelegatedUserId = UserId;

            tracer.TraceReturn();
		}

        public WorkflowUserIdentity(int userId, DataAccess dataAccess) :
			base(userId, dataAccess)
		{
			TraceMethod tracer = GetTrace("WorkflowUserIdentity", 
							              new List<KeyValuePair<string, object>>
				                              {
					                              new KeyValuePair<string, object>("userId", userId),
					                              new KeyValuePair<string, object>("dataAccess", dataAccess)
				                              });
			tracer.TraceEnter();

            // IsDelegationMode keeps its default of false, so this identity acts as itself.
            DelegatedUserId = UserId;

            tracer.TraceReturn();
		}

		#endregion

		#region properties


		/// <summary>
		/// Inactive or archived accounts cannot receive delegations.
		/// </summary>
		public bool IsAPossibleDelegatee // If no account or account not enabled or archived, he is not a possible delegatee
		{
			get
			{
				// Only the account state decides; roles and participants are not consulted.
				if (!Active || Archived)
				{
					return false;
				}

				return true;
			}
		}

		public bool IsCoordinator
		{
			get
			{
				// Reading triggers InitParticipantsAsCoordinator, which sets the flag as a side
				// effect.
				if (isParticipantsAsCoordinatorListInitialized == false)
					InitParticipantsAsCoordinator();

				return isParticipantCoordinator;
			}

			// The setter changes the flag without marking the list loaded, so a later first read
			// still runs the load, which can turn the flag on but never off.
			protected set { isParticipantCoordinator = value; }
		}

		public bool IsProcessFolderManager
		{
			get
			{
				if (isProcessFoldersAsManagerListInitialized == false)
					InitProcessFoldersAsManager();

				return isProcessFolderManager;
			}
			// Same rule as the coordinator setter: a later load can only turn the flag on.
			protected set { isProcessFolderManager = value; }
		}

		public bool IsGlobalListManager
		{
			get
			{
				if (isGlobalListsAsManagerListInitialized == false)
					InitGlobalListsAsManager();

				return isGlobalListManager;
			}
			// Same rule as the other flag setters: a later load can only turn the flag on.
			protected set { isGlobalListManager = value; }
		}

		public bool IsProcessSupervisor
		{
			get
			{
				if (isProcessesAsSupervisorListInitialized == false)
					InitProcessesAsSupervisor();

				return isProcessSupervisor;
			}
			// InitProcessesAsSupervisor only ever sets this to true, so a preset true value
			// survives a later load.
			protected set { isProcessSupervisor = value; }
		}

        public bool IsProcessSupervisorWithLimitedScope
        {
            get
            {
                if (isProcessesAsSupervisorListInitialized == false)
                    InitProcessesAsSupervisor();

                return isProcessSupervisorWithLimitedScope;
            }
            protected set { isProcessSupervisorWithLimitedScope = value; }
        }

        public bool IsProcessSupervisorWithLimitedAccessRight
        {
            get
            {
                if (isProcessesAsSupervisorListInitialized == false)
                    InitProcessesAsSupervisor();

                return isProcessSupervisorWithLimitedAccessRight;
            }
            protected set { isProcessSupervisorWithLimitedAccessRight = value; }
        }

        /// <summary>
        /// Auto-property, false unless a subclass sets it.
        /// </summary>
        public bool IsDelegationMode
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set to UserId by every constructor here; a subclass in delegation mode sets the
        /// delegate's id.
        /// </summary>
        public int DelegatedUserId
        {
            get; 
            protected set;
        }

        /// <summary>
        /// The setter also marks the value loaded, so InitFullyDelegated then never runs.
        /// </summary>
        public bool IsFullyDelegated
        {
            get
            {
                if (isFullyDelegatedInitialized == false)
                    InitFullyDelegated();

                return isFullyDelegated;
            }
            protected set
            {
                isFullyDelegated = value;
                isFullyDelegatedInitialized = true;
            }
        }

		/// <summary>
		/// No setter: the value always comes from InitStatisticsAccess.
		/// </summary>
		public bool HasStatisticsAccess
		{
			get
			{
				if (isHasStatisticsAccessInitialized == false)
					InitStatisticsAccess();

				return hasStatisticsAccess;
			}
		}

        /// <summary>
        /// Every list property loads lazily on first read and caches for the instance. A protected
        /// setter marks the list as loaded, so a subclass can preset it.
        /// </summary>
        public Hashtable Participants
        {
            get
            {
                if (isParticipantsListInitialized == false)
                    InitParticipants();

                return participantsList;
            }
            protected set
            {
                participantsList = value;
                isParticipantsListInitialized = true;
            }
        }

        public Hashtable ParticipantsAsCoordinator
        {
            get
            {
                if (isParticipantsAsCoordinatorListInitialized == false)
                    InitParticipantsAsCoordinator();

                return participantsAsCoordinatorList;
            }
            protected set
            {
                participantsAsCoordinatorList = value;
                isParticipantsAsCoordinatorListInitialized = true;
            }
        }

        public Hashtable ParticipantsAsProcessMember
        {
            get
            {
                if (isParticipantsAsProcessMemberListInitialized == false)
                    InitParticipantsAsProcessMember();

                return participantsAsProcessMemberList;
            }
            protected set
            {
                participantsAsProcessMemberList = value;
                isParticipantsAsProcessMemberListInitialized = true;
            }
        }

        public Hashtable ParticipantsAsRequestViewer
        {
            get
            {
                if (isParticipantsAsRequestViewerListInitialized == false)
                    InitParticipantsAsRequestViewer();

                return participantsAsRequestViewerList;
            }
            protected set
            {
                participantsAsRequestViewerList = value;
                isParticipantsAsRequestViewerListInitialized = true;
            }
        }

	    public Hashtable ParticipantsAsProcessManager
		{
			get
			{
				if (isParticipantsAsProcessManagerListInitialized == false)
					InitParticipantsAsProcessManager();

				return participantsAsProcessManagerList;
			}
			protected set
			{
				participantsAsProcessManagerList = value;
				isParticipantsAsProcessManagerListInitialized = true;
			}
		}

	    public Hashtable ProcessFoldersAsManager
		{
			get
			{
				if (isProcessFoldersAsManagerListInitialized == false)
					InitProcessFoldersAsManager();

				return processFoldersAsManagerList;
			}
			protected set
			{
				processFoldersAsManagerList = value;
				isProcessFoldersAsManagerListInitialized = true;
			}
		}

	    public Hashtable GlobalListsAsManager
		{
			get
			{
				if (isGlobalListsAsManagerListInitialized == false)
					InitGlobalListsAsManager();

				return globalListsAsManagerList;
			}
			protected set
			{
				globalListsAsManagerList = value;
				isGlobalListsAsManagerListInitialized = true;
			}
		}

	    public Hashtable ProcessesAsManager
		{
			get
			{
				if (isProcessesAsManagerListInitialized == false)
					InitProcessesAsManager();

				return processesAsManagerList;
			}
			protected set
			{
				processesAsManagerList = value;
				isProcessesAsManagerListInitialized = true;
			}
		}

        /// <summary>
        /// ProcessesAsSupervisor, ProcessesAsSupervisorWithLimitedScope and the three supervisor
        /// flags share one load and one loaded flag.
        /// </summary>
        public Hashtable ProcessesAsSupervisor
        {
            get
            {
                if (isProcessesAsSupervisorListInitialized == false)
                    InitProcessesAsSupervisor();

                return processesAsSupervisorList;
            }
            protected set
            {
                processesAsSupervisorList = value;
                isProcessesAsSupervisorListInitialized = true;
            }
        }

        public Hashtable ProcessesAsSupervisorWithLimitedScope
        {
            get
            {
                if (isProcessesAsSupervisorListInitialized == false)
                    InitProcessesAsSupervisor();

                return processesAsSupervisorWithLimitedScopeList;
            }
            // Shares the supervisor loaded flag, so setting it counts as having loaded both
            // supervisor lists and the supervisor flags.
            protected set
            {
                processesAsSupervisorWithLimitedScopeList = value;
                isProcessesAsSupervisorListInitialized = true;
            }
        }

        public Hashtable ProcessesAsParticipant
        {
            get
            {
                if (isProcessesAsParticipantListInitialized == false)
                    InitProcessesAsParticipant();

                return processesAsParticipantList;
            }
            protected set
            {
                processesAsParticipantList = value;
                isProcessesAsParticipantListInitialized = true;
            }
        }

        public Hashtable ProcessesAsRequestViewer
        {
            get
            {
                if (isProcessesAsRequestViewerListInitialized == false)
                    InitProcessesAsRequestViewer();

                return processesAsRequestViewerList;
            }
            protected set
            {
                processesAsRequestViewerList = value;
                isProcessesAsRequestViewerListInitialized = true;
            }
        }

        public Hashtable ProcessesAsRequester
        {
            get
            {
                if (isProcessesAsRequesterListInitialized == false)
                    InitProcessesAsRequester();

                return processesAsRequesterList;
            }
            protected set
            {
                processesAsRequesterList = value;
                isProcessesAsRequesterListInitialized = true;
            }
        }

        /// <summary>
        /// Reading it may load ProcessesAsParticipant and, for folder managers, the folder and
        /// manager lists first.
        /// </summary>
        public Hashtable Processes
        {
            get
            {
                if (isProcessesListInitialized == false)
                    InitProcesses();

                return processesList;
            }
            protected set
            {
                processesList = value;
                isProcessesListInitialized = true;
            }
        }

        /// <summary>
        /// Keys are "processId,activityId" strings.
        /// </summary>
        public Hashtable ActivitiesAsParticipant
        {
            get
            {
                if (isActivitiesAsParticipantListInitialized == false)
                    InitActivitiesAsParticipant();

                return activitiesAsParticipantList;
            }
            protected set
            {
                activitiesAsParticipantList = value;
                isActivitiesAsParticipantListInitialized = true;
            }
        }

        /// <summary>
        /// Loaded on first read like the role lists, so tokens added later are not seen by this
        /// instance.
        /// </summary>
        public List<string> PushTokensList
        {
            get
            {
                if (isPushTokensListInitialized == false)
                    InitPushTokensList();

                return pushTokensList;
            }
            protected set
            {
                pushTokensList = value;
                isPushTokensListInitialized = true;
            }
        }
		#endregion
	}
}
