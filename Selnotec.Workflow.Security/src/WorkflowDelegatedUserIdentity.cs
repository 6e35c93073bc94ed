/*
 * Builds the cached permission lists of a user who acts for another user. Each list builder
 * overrides a hook of the base identity and fills a Hashtable and its initialized flag from one
 * SQL query over the workflow tables. UserId comes from the base, which is built from the
 * delegator arguments, and DelegatedUserId is set afterwards; both go into every query, with
 * currentDateTime fixed when the object is created. When a current WFDELEGATE row names no process
 * and no participant, the delegator's whole participant mapping counts. Otherwise only the
 * participant and process pairs named in current WFDELEGATE rows count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using Selnotec.My.Data;
using Selnotec.My.Diagnostics;


namespace Selnotec.Workflow.Security
	{
    /// <summary>
    /// Overrides the base identity's list builders so that each permission list shows what the
    /// delegator has handed to DelegatedUserId. The builders from InitParticipants to
    /// InitProcessesAsRequester each allocate a fresh Hashtable, fill it from one query and set
    /// their own initialized flag on every exit path, including the early return taken when
    /// Participants is empty. Administrator and manager flags are forced off at construction.
    /// </summary>
    public class WorkflowDelegatedUserIdentity : WorkflowUserIdentity
        {
        /// <summary>
        /// Static, so all instances share it; every TraceMethod built by GetTrace writes through
        /// this one source.
        /// </summary>
        private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Security.WorkflowDelegatedUserIdentity");
        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens. The id is fixed per object, so all trace
        /// entries of one identity carry the same value.
        /// </summary>
        private readonly string classInstanceId = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Local wall-clock time, used only as trace context in GetTrace; the date filters use
        /// currentDateTime instead.
        /// </summary>
        private readonly DateTime classInstanceCreatedAt = DateTime.Now;
        /// <summary>
        /// Captured once in UTC when the object is created and bound to both date parameters, so
        /// every query of this instance tests delegation windows against the same instant, however
        /// late each list is built. C# runs field initializers before the base constructor, so this
        /// value is already set if that constructor reaches an override.
        /// </summary>
        private readonly DateTime currentDateTime = DateTime.UtcNow;

        /// <summary>
        /// Runs from every constructor only after the base constructor has returned. An override
        /// invoked before then would run before DelegatedUserId and IsDelegationMode are assigned
        /// here.
        /// </summary>
        private void InitWorkflowDelegatedUserIdentity(int delegatedUserId)
            {
            TraceMethod tm = GetTrace("InitWorkflowDelegatedUserIdentity", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("delegatedUserId", delegatedUserId)
				});
            tm.TraceEnter();

            // The delegate's id, bound to @ID_USER_DELEGATE in every delegation query below, while
            // UserId keeps the delegator.
            DelegatedUserId = delegatedUserId;
            IsDelegationMode = true;

            // workflow attributes cache for delegation
            ParticipantsAsProcessManager = new Hashtable();
            // Fresh empty tables replace whatever the base constructor may have stored, so the
            // identity starts with no manager entries for participants, process folders, processes
            // or global lists.
            ProcessFoldersAsManager = new Hashtable();
            ProcessesAsManager = new Hashtable();
            GlobalListsAsManager = new Hashtable();

            // workflow attributes cache not allowed for delegation
            IsAdministrator = false;
            // Forced off together with IsAdministrator, so these flags do not carry the
            // delegator's administrator or manager rights into delegation mode.
            IsProcessFolderManager = false;
            IsGlobalListManager = false;

            // TraceReturn is reached only on normal completion; there is no try/finally, so an
            // exception skips it.
            tm.TraceReturn();
            }

        /// <summary>
        /// Decides the mode that every list builder below branches on. COUNT(*) returns one scalar,
        /// and any matching row makes the user fully delegated. The window test accepts a row when
        /// both dates are null or when DATE_BEGIN &lt;= now &lt;= DATE_END. A row with only one
        /// date set fails both halves, because a comparison with NULL is never true in SQL. For
        /// example, a begin date of yesterday with a null end date does not match.
        /// </summary>
        protected override void InitFullyDelegated()
            {
            TraceMethod tm = GetTrace("InitFullyDelegated");
            tm.TraceEnter();

            // a user is fully delegated if the DELEGATE table has a row for the user with no process nor participant
            string sqlCmd = "SELECT COUNT(*) FROM WFDELEGATE WHERE ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "   AND WFDELEGATE.ID_PROCESS IS NULL" +
                            "   AND WFDELEGATE.ID_PARTICIPANT IS NULL";
            // The same instant is bound to both date parameters; the pair stands for one point in
            // time, not for a range.
            Hashtable parameters = new Hashtable
				{
			        { "@DATE_BEGIN", currentDateTime },
			        { "@DATE_END", currentDateTime },
                    { "@ID_USER", UserId },
                    { "@ID_USER_DELEGATE", DelegatedUserId }
				};

            // Only a positive count sets the flag. With no match, isFullyDelegated is left as it
            // was, not set to false here.
            if (DataAccess.GetInt32FieldValue(InnerDataAccess.ExecuteScalar(sqlCmd, parameters), 0) > 0)
                {
                isFullyDelegated = true;
                tm.TraceInformation($"isFullyDelegated: {isFullyDelegated}");
                }

            // Set whether or not a row matched, so a negative result is recorded as initialized
            // too.
            isFullyDelegatedInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Fills participantsList. A participant counts as the delegator's when WFPARTICIPANT_MAPTO
        /// maps it to UserId, to DirectoryId, or to a group that UserId belongs to in USERS_GROUPS;
        /// the same three-way test recurs in every query below. Without full delegation, the join
        /// also needs a current WFDELEGATE row from UserId to DelegatedUserId that names this
        /// participant and a process. So a delegation for participant 4 keeps only 4, even when the
        /// delegator maps to both 3 and 4.
        /// </summary>
        protected override void InitParticipants()
            {
            TraceMethod tm = GetTrace("InitParticipants");
            tm.TraceEnter();

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get participants for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                }
            else
                {
                // get participants for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "   AND WFDELEGATE.ID_PROCESS IS NOT NULL" +
                            "   AND WFDELEGATE.ID_PARTICIPANT IS NOT NULL";
                }

            // Both branches receive all five parameters, though the fully delegated query uses
            // only @ID_USER and @ID_DIRECTORY.
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            // Allocated after the query is chosen, so each call replaces the list instead of
            // adding to it.
            participantsList = new Hashtable();
            // ID_PARTICIPANT is the key column; the DISTINCT in the query gives each participant
            // id one row.
            InnerDataAccess.FillHashtableFromQuery(participantsList, sqlCmd, parameters, "ID_PARTICIPANT");

            if (participantsList.Count == 0)
                {
                tm.TraceInformation("The user has no participants");
                }

            // An empty result still counts as initialized. The other builders test
            // Participants.Count == 0 to skip their own queries.
            isParticipantsListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Fills the coordinator list with participants that the delegator is mapped to with
        /// COORDINATOR='Y'. Under partial delegation, it is limited to participants named, together
        /// with a process, in a current WFDELEGATE row. isParticipantCoordinator is raised when at
        /// least one row comes back.
        /// </summary>
        protected override void InitParticipantsAsCoordinator()
            {
            TraceMethod tm = GetTrace("InitParticipantsAsCoordinator");
            tm.TraceEnter();

            // Allocated before the early return, so that path leaves an empty table behind rather
            // than the previous one.
            participantsAsCoordinatorList = new Hashtable();

            // if the user has no worklfow participant, return, he has no coordinated participants either
            if (Participants.Count == 0)
                {
                // The flag must be set on this path too. The method returns before the query, and
                // isParticipantCoordinator keeps its prior value.
                isParticipantsAsCoordinatorListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get coordinated participants for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND WFPARTICIPANT_MAPTO.COORDINATOR='Y'";
                }
            else
                {
                // get coordinated participants for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPARTICIPANT_MAPTO.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPARTICIPANT_MAPTO.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "   AND WFDELEGATE.ID_PROCESS IS NOT NULL" +
                            "   AND WFDELEGATE.ID_PARTICIPANT IS NOT NULL" +
                            "   AND WFPARTICIPANT_MAPTO.COORDINATOR='Y'";
                }

            // Same parameter set as InitParticipants; the coordinator filter is a literal in the
            // SQL, not a parameter.
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            InnerDataAccess.FillHashtableFromQuery(participantsAsCoordinatorList, sqlCmd, parameters, "ID_PARTICIPANT");

            // Only a non-empty result raises the flag; nothing here lowers it.
            if (participantsAsCoordinatorList.Count > 0)
                {
                isParticipantCoordinator = true;
                }

            isParticipantsAsCoordinatorListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Collects every participant of the ACTIVE or ARCHIVE processes in which the delegator
        /// holds a mapped participant, not just the delegator's own. Example: process 7 has
        /// participants 3 and 4 and the user is mapped to 3, so both 3 and 4 are returned. In
        /// partial delegation, the inner query also joins WFDELEGATE on process and participant.
        /// Equality with a NULL column is never true, so a full-delegation row with a null process
        /// and participant cannot match there.
        /// </summary>
        protected override void InitParticipantsAsProcessMember()
            {
            TraceMethod tm = GetTrace("InitParticipantsAsProcessMember");
            tm.TraceEnter();

            participantsAsProcessMemberList = new Hashtable();

            // if the user has no worklfow participant, return, he has no participants as process member either
            if (Participants.Count == 0)
                {
                // Returns before the query. With no participant of their own, the user cannot
                // share a process with anyone, so the empty table is the answer.
                isParticipantsAsProcessMemberListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get participants for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE WFPROCESS_PARTICIPANT.ID_PROCESS IN (SELECT WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "                                             FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO" +
                            "                                             WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "                                                 AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "                                                 AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "                                                 AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY" +
                            "                                                     OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)" +
                            "                                                 )" +
                            "                                            )";
                }
            else
                {
                // get participants for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE WFPROCESS_PARTICIPANT.ID_PROCESS IN (SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "                                             FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE" +
                            "                                             WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "                                                 AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "                                                 AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "                                                 AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "                                                 AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "                                                 AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY" +
                            "                                                     OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)" +
                            "                                                 )" +
                            "                                                 AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "                                                 AND WFDELEGATE.ID_USER=@ID_USER" +
                            "                                                 AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "                                            )";
                }

            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            // The outer SELECT DISTINCT keeps one row per participant, even when it appears in
            // several matching processes.
            InnerDataAccess.FillHashtableFromQuery(participantsAsProcessMemberList, sqlCmd, parameters, "ID_PARTICIPANT");

            isParticipantsAsProcessMemberListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Returns the ID_PARTICIPANT column of WFPROCESS rows for ACTIVE or ARCHIVE processes in
        /// which one of the delegator's participants has ACCESS_ALL_REQUESTS='Y'. The selected
        /// column belongs to WFPROCESS, not to WFPROCESS_PARTICIPANT, so its values can differ from
        /// the participants the user is mapped to. Partial delegation adds the WFDELEGATE join on
        /// process and participant, with the usual date and user checks.
        /// </summary>
        protected override void InitParticipantsAsRequestViewer()
            {
            TraceMethod tm = GetTrace("InitParticipantsAsRequestViewer");
            tm.TraceEnter();

            participantsAsRequestViewerList = new Hashtable();

            // if the user has no worklfow participant, return, he has no participants as request viewer either
            if (Participants.Count == 0)
                {
                // Same early exit as the other builders: no mapped participant means no process
                // can grant request access through one.
                isParticipantsAsRequestViewerListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get participants for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PARTICIPANT FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y'" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                }
            else
                {
                // get participants for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PARTICIPANT FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE" +
                            " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y'" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE";
                }

            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            // WFPROCESS.ID_PARTICIPANT appears in the result set under its unqualified name, which
            // is the key column named here.
            InnerDataAccess.FillHashtableFromQuery(participantsAsRequestViewerList, sqlCmd, parameters, "ID_PARTICIPANT");

            isParticipantsAsRequestViewerListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Builds the set of process and activity pairs whose activity is assigned to a participant
        /// that the delegator is mapped to, in an ACTIVE or ARCHIVE process. Unlike the other
        /// builders, it reads the rows into a DataSet and builds composite string keys itself, as
        /// each entry combines two id columns.
        /// </summary>
        protected override void InitActivitiesAsParticipant()
            {
            TraceMethod tm = GetTrace("InitActivitiesAsParticipant");
            tm.TraceEnter();

            activitiesAsParticipantList = new Hashtable();

            // if the user has no worklfow participant, return, he has no activities as participant either
            if (Participants.Count == 0)
                {
                // With no participants there can be no activities assigned to them, so the query
                // is skipped and the table stays empty.
                isActivitiesAsParticipantListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get activities for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFACTIVITY.ID_PROCESS, WFACTIVITY.ID_ACTIVITY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFACTIVITY" +
                            " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFACTIVITY.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            " GROUP BY WFACTIVITY.ID_ACTIVITY, WFACTIVITY.ID_PROCESS, WFACTIVITY.NAME";
                }
            else
                {
                // get activities for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFACTIVITY.ID_PROCESS, WFACTIVITY.ID_ACTIVITY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE, WFACTIVITY" +
                            " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFACTIVITY.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFACTIVITY.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            " GROUP BY WFACTIVITY.ID_ACTIVITY, WFACTIVITY.ID_PROCESS, WFACTIVITY.NAME";
                }

            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};
            // Filled under the table name ACTIVITY_PARTICIPANT and read below by index 0, as the
            // first table of this new DataSet.
            DataSet ds = new DataSet();

            InnerDataAccess.FillTableFromQuery(sqlCmd, parameters, ds, "ACTIVITY_PARTICIPANT");

            // The GROUP BY also lists WFACTIVITY.NAME, but DISTINCT over the two selected columns
            // still yields each pair once. This matters because Hashtable.Add throws
            // ArgumentException on a repeated key.
            foreach (DataRow dr in ds.Tables[0].Rows)
                {
                // Key and value are the same string: process id, a comma, then activity id.
                // Process 12 with activity 5 gives "12,5". Lookups must build the string in
                // exactly this form, with no spaces.
                activitiesAsParticipantList.Add(Convert.ToString(DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1)) + "," + Convert.ToString(DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY", -1)),
                            Convert.ToString(DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1)) + "," + Convert.ToString(DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY", -1)));
                }

            // Released once its rows have been copied; the strings kept in the Hashtable do not
            // depend on it.
            ds.Dispose();

            isActivitiesAsParticipantListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Builds two lists from SUPERVISOR role rows: every supervised process, and the processes
        /// where at least one such row carries a DATASOURCE_QUERY. DISTINCT covers both the process
        /// id and the query, so one process can return several rows, and the loop guards each Add
        /// with Contains. Three flags follow from the result: isProcessSupervisor,
        /// isProcessSupervisorWithLimitedScope and isProcessSupervisorWithLimitedAccessRight.
        /// </summary>
        protected override void InitProcessesAsSupervisor()
            {
            TraceMethod tm = GetTrace("InitProcessesAsSupervisor");
            tm.TraceEnter();

            processesAsSupervisorList = new Hashtable();
            // Both lists are reset before the early return, so neither keeps entries from an
            // earlier build.
            processesAsSupervisorWithLimitedScopeList = new Hashtable();

            // if the user has no worklfow participant, return, he has no processes as supervisor either
            if (Participants.Count == 0)
                {
                // Only the list flag is set on this path; the three supervisor flags are left as
                // they were.
                isProcessesAsSupervisorListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get processes for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE=@ID_PARTICIPANT_ROLE";
                }
            else
                {
                // get processes for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE=@ID_PARTICIPANT_ROLE";
                }

            // The role goes in as @ID_PARTICIPANT_ROLE rather than being written into the SQL.
            // InitProcessesAsRequester uses the same query text with REQUESTER.
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime },
					{ "@ID_PARTICIPANT_ROLE", "SUPERVISOR" }
				};
            DataSet ds = new DataSet();

            InnerDataAccess.FillTableFromQuery(sqlCmd, parameters, ds, "PROCESS_SUPERVISOR");

            // Read by table name, matching the name passed to FillTableFromQuery.
            foreach (DataRow dr in ds.Tables["PROCESS_SUPERVISOR"].Rows)
                {
                // Boxed int keys compare by value in a Hashtable, so Contains(processId) finds an
                // id added from an earlier row.
                int processId = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1);
                string datasource_query = DataAccess.GetStringFieldValue(dr, "DATASOURCE_QUERY", string.Empty);

                // The access-right flag is tested only on the row that first adds a process.
                // Example: rows (9, empty) then (9, "q") add 9 without raising that flag, yet the
                // second row still puts 9 in the limited-scope list. With the rows in the other
                // order, both are raised. The query has no ORDER BY, so row order is not fixed.
                if (!processesAsSupervisorList.Contains(processId))
                    {
                    processesAsSupervisorList.Add(processId, processId);

                    // check if the user is a process supervisor with limited access rights
                    if ((!isProcessSupervisorWithLimitedAccessRight) && (!string.IsNullOrEmpty(datasource_query)))
                        {
                        // Once true, it stays true for the rest of the loop; the negated test
                        // above only skips the repeated assignment.
                        isProcessSupervisorWithLimitedAccessRight = true;
                        }
                    }

                // Checked on every row, independently of the block above, so any row with a query
                // puts its process here exactly once.
                if ((!processesAsSupervisorWithLimitedScopeList.Contains(processId)) && (!string.IsNullOrEmpty(datasource_query)))
                    {
                    processesAsSupervisorWithLimitedScopeList.Add(processId, processId);
                    }
                }

            ds.Dispose();

            // Both flags are derived from the final list sizes and are only ever raised here; an
            // empty result leaves them unchanged.
            if (processesAsSupervisorList.Count > 0)
                {
                isProcessSupervisor = true;
                }

            if (processesAsSupervisorWithLimitedScopeList.Count > 0)
                {
                isProcessSupervisorWithLimitedScope = true;
                }

            isProcessesAsSupervisorListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Collects the ACTIVE or ARCHIVE processes in which the delegator holds a mapped
        /// participant. In partial delegation, it is restricted to process and participant pairs
        /// named in a current WFDELEGATE row from UserId to DelegatedUserId. InitProcesses takes
        /// its result from this list.
        /// </summary>
        protected override void InitProcessesAsParticipant()
            {
            TraceMethod tm = GetTrace("InitProcessesAsParticipant");
            tm.TraceEnter();

            processesAsParticipantList = new Hashtable();

            // if the user has no worklfow participant, return, he has no processes as participant either
            if (Participants.Count == 0)
                {
                // Same early exit: without a mapped participant, no process can be reached.
                isProcessesAsParticipantListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get processes for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PROCESS FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                }
            else
                {
                // get processes for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PROCESS FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE";
                }

            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            // Keyed by ID_PROCESS. DISTINCT returns each process once, even when several of the
            // user's participants belong to it.
            InnerDataAccess.FillHashtableFromQuery(processesAsParticipantList, sqlCmd, parameters, "ID_PROCESS");

            isProcessesAsParticipantListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Same shape as InitProcessesAsParticipant, plus the ACCESS_ALL_REQUESTS='Y' test on the
        /// delegator's participant in that process.
        /// </summary>
        protected override void InitProcessesAsRequestViewer()
            {
            TraceMethod tm = GetTrace("InitProcessesAsRequestViewer");
            tm.TraceEnter();

            processesAsRequestViewerList = new Hashtable();

            // if the user has no worklfow participant, return, he has no processes as request viewer either
            if (Participants.Count == 0)
                {
                isProcessesAsRequestViewerListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get processes for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PROCESS FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y'" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))";
                }
            else
                {
                // get processes for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS.ID_PROCESS FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS='Y'" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE";
                }

            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime }
				};

            InnerDataAccess.FillHashtableFromQuery(processesAsRequestViewerList, sqlCmd, parameters, "ID_PROCESS");

            isProcessesAsRequestViewerListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Lists processes in which a participant that the delegator is mapped to has the REQUESTER
        /// role, with the usual WFDELEGATE restriction when not fully delegated.
        /// </summary>
        protected override void InitProcessesAsRequester()
            {
            TraceMethod tm = GetTrace("InitProcessesAsRequester");
            tm.TraceEnter();

            processesAsRequesterList = new Hashtable();

            // if the user has no worklfow participant, return, he has no processes as requester either
            if (Participants.Count == 0)
                {
                isProcessesAsRequesterListInitialized = true;
                tm.TraceReturn();

                return;
                }

            string sqlCmd;

            // the list of participants differs depending on if the user is fully delegated or not
            if (IsFullyDelegated)
                {
                // get processes for which the user is mapped
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE=@ID_PARTICIPANT_ROLE";
                }
            else
                {
                // get processes for which the user is mapped and delegated
                sqlCmd = "SELECT DISTINCT WFPROCESS_PARTICIPANT.ID_PROCESS, WFPROCESS_PARTICIPANT.DATASOURCE_QUERY FROM WFPROCESS, WFPROCESS_PARTICIPANT, WFPARTICIPANT_MAPTO, WFDELEGATE WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT_MAPTO.ID_PARTICIPANT" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFDELEGATE.ID_PROCESS" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFDELEGATE.ID_PARTICIPANT" +
                            "   AND (WFPROCESS.ID_PROCESS_STATUS='ACTIVE' OR WFPROCESS.ID_PROCESS_STATUS='ARCHIVE')" +
                            "   AND (WFPARTICIPANT_MAPTO.ID_USER=@ID_USER OR WFPARTICIPANT_MAPTO.ID_DIRECTORY=@ID_DIRECTORY OR EXISTS (SELECT USERS_GROUPS.ID_GROUP FROM USERS_GROUPS WHERE USERS_GROUPS.ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP))" +
                            "   AND ((WFDELEGATE.DATE_BEGIN IS NULL AND WFDELEGATE.DATE_END IS NULL) OR (WFDELEGATE.DATE_BEGIN<=@DATE_BEGIN AND WFDELEGATE.DATE_END>=@DATE_END))" +
                            "   AND WFDELEGATE.ID_USER=@ID_USER" +
                            "   AND WFDELEGATE.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                            "   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE=@ID_PARTICIPANT_ROLE";
                }

            // Bound the same way as in InitProcessesAsSupervisor, with REQUESTER as the role
            // value.
            Hashtable parameters = new Hashtable
				{
					{ "@ID_USER", UserId },
					{ "@ID_USER_DELEGATE", DelegatedUserId },
					{ "@ID_DIRECTORY", DirectoryId },
					{ "@DATE_BEGIN", currentDateTime },
					{ "@DATE_END", currentDateTime },
					{ "@ID_PARTICIPANT_ROLE", "REQUESTER" }
				};

            InnerDataAccess.FillHashtableFromQuery(processesAsRequesterList, sqlCmd, parameters, "ID_PROCESS");

            isProcessesAsRequesterListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Runs no query of its own. The readable process list is whatever ProcessesAsParticipant
        /// returns, so it follows the same full or partial delegation rule.
        /// </summary>
        protected override void InitProcesses()
            {
            TraceMethod tm = GetTrace("InitProcesses");
            tm.TraceEnter();

            // in delegation mode, the readable processes are the processes as participant
            processesList = ProcessesAsParticipant;

            isProcessesListInitialized = true;
            tm.TraceReturn();
            }

        /// <summary>
        /// Every trace entry of this instance carries classInstanceId and classInstanceCreatedAt,
        /// which tells it apart from other instances writing to MyTraceSource. parameters defaults
        /// to null for methods with no arguments to report.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
            {
            return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
            }

        /// <summary>
        /// All four constructors follow one pattern: the delegator's name or id and the data source
        /// go to the base, then InitWorkflowDelegatedUserIdentity applies delegatedUserId. This one
        /// gives the base a provider name and a connection string, and passes removeDomainPrefix on
        /// unchanged.
        /// </summary>
        public WorkflowDelegatedUserIdentity(string delegatorFullUsername, int delegatedUserId, string providerName, string connectionString, IEnumerator removeDomainPrefix)
            : base(delegatorFullUsername, providerName, connectionString, removeDomainPrefix)
            {
            // The connection string is traced as a fixed mask, so its value does not reach the
            // trace output.
            TraceMethod tm = GetTrace("WorkflowDelegatedUserIdentity", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("delegatorFullUsername", delegatorFullUsername),
					new KeyValuePair<string, object>("delegatedUserId", delegatedUserId),
					new KeyValuePair<string, object>("providerName", providerName),
					new KeyValuePair<string, object>("connectionString", "********"),
					new KeyValuePair<string, object>("removeDomainPrefix", removeDomainPrefix)
				});
            tm.TraceEnter();
            // Runs after the base constructor, so the delegation state is in place before the new
            // object reaches the caller.
            InitWorkflowDelegatedUserIdentity(delegatedUserId);
            tm.TraceReturn();
            }

        /// <summary>
        /// Takes an existing DataAccess instead of a provider name and connection string; that
        /// object is traced as a parameter.
        /// </summary>
        public WorkflowDelegatedUserIdentity(string delegatorFullUsername, int delegatedUserId, DataAccess dataAccess, IEnumerator removeDomainPrefix)
            : base(delegatorFullUsername, dataAccess, removeDomainPrefix)
            {
            TraceMethod tm = GetTrace("WorkflowDelegatedUserIdentity", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("delegatorFullUsername", delegatorFullUsername),
					new KeyValuePair<string, object>("delegatedUserId", delegatedUserId),
					new KeyValuePair<string, object>("dataAccess", dataAccess),
					new KeyValuePair<string, object>("removeDomainPrefix", removeDomainPrefix)
				});
            tm.TraceEnter();
            InitWorkflowDelegatedUserIdentity(delegatedUserId);
            tm.TraceReturn();
            }

        /// <summary>
        /// Identifies the delegator by numeric id instead of full username; this form passes no
        /// removeDomainPrefix to the base.
        /// </summary>
        public WorkflowDelegatedUserIdentity(int delegatorUserId, int delegatedUserId, string providerName, string connectionString)
            : base(delegatorUserId, providerName, connectionString)
            {
            TraceMethod tm = GetTrace("WorkflowDelegatedUserIdentity", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("delegatorUserId", delegatorUserId),
					new KeyValuePair<string, object>("delegatedUserId", delegatedUserId),
					new KeyValuePair<string, object>("providerName", providerName),
					new KeyValuePair<string, object>("connectionString", "********")
				});
            tm.TraceEnter();
            InitWorkflowDelegatedUserIdentity(delegatedUserId);
            tm.TraceReturn();
            }

        /// <summary>
        /// Numeric delegator id with an existing DataAccess; the delegation setup is the same as in
        /// the other constructors.
        /// </summary>
        public WorkflowDelegatedUserIdentity(int delegatorUserId, int delegatedUserId, DataAccess dataAccess)
            : base(delegatorUserId, dataAccess)
            {
            TraceMethod tm = GetTrace("WorkflowDelegatedUserIdentity", new List<KeyValuePair<string, object>>
				{
					new KeyValuePair<string, object>("delegatorUserId", delegatorUserId),
					new KeyValuePair<string, object>("delegatedUserId", delegatedUserId),
					new KeyValuePair<string, object>("dataAccess", dataAccess)
				});
            tm.TraceEnter();
            InitWorkflowDelegatedUserIdentity(delegatedUserId);
            tm.TraceReturn();
            }

        #region public methods

        /// <summary>
        /// Returns a JSON-like description of the user and the delegated user.
        /// </summary>
        public override string ToString()
            {
            // Doubled braces in the interpolated string produce literal braces. UserId 5, Username
            // "alpha" and DelegatedUserId 8 give { "userId": 5, "username": "alpha",
            // "delegatedUserId": 8 }.
            return $"{{ \"userId\": {UserId}, \"username\": \"{Username}\", \"delegatedUserId\": {DelegatedUserId} }}";
            }

        #endregion public methods
        }
    }
