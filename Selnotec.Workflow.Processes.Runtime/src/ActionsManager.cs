/*
 * Builds filter sets for workflow actions and sends count and page queries to the list manager
 * that fits the request. A caller first fills an ActionFilters object and passes it to one of the
 * two Update methods. Those methods write into filters.FilterCriterias, using a typed criteria
 * collection or a keyed Hashtable depending on the action type, and also set SQL sub-queries and a
 * process list on the same filters. CountActions and GetActions then read those fields and choose
 * a manager from filters.As, the self-service flags and the request id. GetAction is a separate
 * lookup of a single action, guarded by an access check. Every manager created here shares the one
 * DataAccess held by the instance.
 */
#pragma warning disable
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

#pragma warning disable


namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Stateless apart from the data access object, so one instance can serve several
    /// filter-building and querying calls in turn.
    /// </summary>
    public class ActionsManager
    {
        #region Fields (1) 

        /// <summary>
        /// Assigned once by a constructor and handed to every manager the methods create, so all
        /// queries go through the same provider and connection string.
        /// </summary>
        private readonly DataAccess dataAccess;

        #endregion Fields 

        #region Constructors (3) 

        /// <summary>
        /// Creates its own DataAccess from a provider name and connection string.
        /// </summary>
        public ActionsManager(string providerName, string connectionString)
        {
            dataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Reuses a DataAccess supplied by the caller instead of creating one.
        /// </summary>
        public ActionsManager(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        /// <summary>
        /// Chooses the second connection only when the distributed source is requested and more
        /// than one connection string exists. For example, two connection strings with the flag set
        /// give index 1; otherwise index 0 is used. providerNames must hold an entry at the same
        /// index.
        /// </summary>
        public ActionsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            if (useDistributedDatabaseSource && connectionStrings.Count > 1)
            {
                dataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            }
            else
            {
                dataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
            }
        }

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (5) 

        public DataRow GetAction(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionFilters filters)
        {
            // Checks access before any criteria are built or the database is queried, so an
            // unauthorized viewer never reaches the query.
            if (!viewer.HasViewerRequestAccess(filters.RequestNumber, user))
                throw new UnauthorizedAccessException("Unauthorized access to the request.");

            // Replaces any criteria already on the filters, so only the request and action ids
            // constrain this lookup. The AI alias names the activity-instance table in the
            // manager's query.
            filters.FilterCriterias = new FilterCriteriaCollection();
            filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_INST", filters.RequestNumber, "AI.ID_PROCESS_INST"));
            filters.FilterCriterias.Add(new FilterCriteria("ID_ACTIVITY_INST", filters.ActionNumber, "AI.ID_ACTIVITY_INST"));

            var followupManager = new ActionFollowUpManager(dataAccess);
            DataSet dataSet = followupManager.GetActivityInstanceInfos(filters.FilterCriterias);

            // A missing action is reported as an exception, not as a null row. When several rows
            // come back, only the first is returned.
            if (dataSet.Tables[0].Rows.Count == 0)
                throw new InvalidOperationException("The action does not exist.");

            return dataSet.Tables[0].Rows[0];
        }

        /// <summary>
        /// Rebuilds filters.FilterCriterias as a typed collection for the AsAssignee, AsSupervisor,
        /// ByRequest and All action types. Each block below tests the action type on its own, so
        /// one type can pick up criteria from several blocks in sequence. It also resets or fills
        /// SqlQueryProcessInstancesForSupervisor, ProcessList and SqlQueryForUserAccess, which
        /// CountActions and GetActions read later.
        /// </summary>
        public void UpdateActionFiltersWithFilterCriteriaCollection(ActionType actionType, WorkflowUserIdentity viewer,
            WorkflowUserIdentity user, Settings settings, ActionFilters filters)
        {
            // Starting from a new collection means a repeated call does not stack criteria from an
            // earlier call.
            filters.FilterCriterias = new FilterCriteriaCollection();
            // The workflows manager is used only to look up the process of a request in the
            // supervisor branch.
            var processManager = new WorkflowsManager(settings, null);
            var processesManager = new ProcessesManager(settings, dataAccess);

            if (actionType == ActionType.AsAssignee)
            {
                // Assignee lists are always limited to actions assigned to the user passed in.
                filters.FilterCriterias.Add(new FilterCriteria("ID_USER_ASSIGNEE", user.UserId, "AI.ID_USER_ASSIGNEE"));

                if (user.IsDelegationMode)
                {
                    if (!user.IsFullyDelegated)
                    {
                        // When delegation is partial, the user is limited to the delegated
                        // participants and processes. An empty set becomes "-1" so the IN list is
                        // never empty; for example, participant keys 3 and 7 give "3,7".
                        filters.FilterCriterias.Add(new FilterCriteria("ID_PARTICIPANT",
                            user.Participants.Count > 0 ? StringsHelper.Join(",", user.Participants.Keys) : "-1",
                            "A.ID_PARTICIPANT", ComparisonOperators.In));

                        filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_DELEGATION",
                            user.Processes.Count > 0 ? StringsHelper.Join(",", user.Processes.Keys) : "-1",
                            "A.ID_PROCESS", ComparisonOperators.In));
                    }

                    // In delegation mode, test instances are always excluded and any IsTest filter
                    // is ignored.
                    filters.FilterCriterias.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Difference));
                }
                else if (filters.HasIsTest)
                {
                    // Outside delegation, the test flag filters only when the caller supplied it.
                    filters.FilterCriterias.Add(new FilterCriteria("TEST", (filters.IsTest ? "Y" : "N"), "PI.TEST"));
                }
            }

            if (actionType == ActionType.AsSupervisor)
            {
                if (filters.HasIsTest)
                {
                    filters.FilterCriterias.Add(new FilterCriteria("TEST", (filters.IsTest ? "Y" : "N"), "PI.TEST"));
                }
                // Supervisors see only instances of the processes they supervise, with "-1" used
                // when they supervise none. The key differs from the delegation key so both can
                // coexist.
                filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_NOTADMIN",
                            user.ProcessesAsSupervisor.Count != 0 ? StringsHelper.Join(",", user.ProcessesAsSupervisor.Keys) : "-1",
                            "PI.ID_PROCESS", ComparisonOperators.In));
                // Reset first, so a value left over from an earlier call on the same filters does
                // not stay when the user has full supervisor rights.
                filters.SqlQueryProcessInstancesForSupervisor = string.Empty;
                // For a limited supervisor, the sub-query is scoped to a process id list. A
                // request id gives the single process of that request. Otherwise a process name
                // gives its matching ids, and when neither is set the list is empty.
                if (user.IsProcessSupervisorWithLimitedAccessRight)
                    filters.SqlQueryProcessInstancesForSupervisor =
                        user.GetRequestsForSupervisorOnlySQLQuery("PI", filters.HasRequestId ? new List<int> { processManager.GetRequestProcessId(filters.RequestNumber) } : string.IsNullOrEmpty(filters.ProcessName) ? new List<int>() : processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion));
            }

            if (actionType == ActionType.ByRequest && filters.HasIsVisibleInHistory)
            {
                // Added without a column alias, unlike most criteria here.
                filters.FilterCriterias.Add(new FilterCriteria("VISIBLE", (filters.IsVisibleInHistory ? "Y" : "N")));
            }

            if (actionType == ActionType.All)
            {
                // ProcessList stays null unless the viewer or the user is a limited,
                // non-administrator supervisor. In that case it holds the ids for the process
                // name, or an empty list when no name is given.
                filters.ProcessList = null;
                if ((!viewer.IsAdministrator && viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight) ||
                    (!user.IsAdministrator && user.IsProcessSupervisor && user.IsProcessSupervisorWithLimitedAccessRight))
                    filters.ProcessList = string.IsNullOrEmpty(filters.ProcessName) ? new List<int>() : processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion);
            }

            if ((actionType == ActionType.AsAssignee) || (actionType == ActionType.AsSupervisor))
            {
                // Cleared first so an earlier call's sub-query does not leak into this one.
                filters.SqlQueryForUserAccess = string.Empty;

                // The access sub-query is built only when the viewer differs from the user and is
                // not an administrator acting outside member mode. Process ids are passed only for
                // a limited supervisor viewer with a process name set.
                if (!filters.IsArgUserSameAsViewer)
                    if (!(viewer.IsAdministrator && !filters.ViewerAsMember))
                        filters.SqlQueryForUserAccess =
                            viewer.GetRequestsSQLSubQueryWithUserAccess(
                                filters.ViewerAsMember,
                                true,
                                false,
                                (!(viewer.IsAdministrator && !filters.ViewerAsMember) && (viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(filters.ProcessName))) ? processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion) : new List<int>());
            }

            if (actionType == ActionType.AsSupervisor || actionType == ActionType.All)
            {
                if (filters.HasAssigneeId)
                {
                    // Uses a key distinct from the one added for AsAssignee at the top, so the
                    // assignee filter chosen by the caller has its own entry.
                    filters.FilterCriterias.Add(new FilterCriteria("ID_USER_ASSIGNEE_ID", filters.AssigneeId, "AI.ID_USER_ASSIGNEE"));
                }
            }

            if (actionType == ActionType.ByRequest || actionType == ActionType.All)
            {
                if (user.IsDelegationMode)
                {
                    // For ByRequest and All, delegation mode likewise always hides test instances.
                    filters.FilterCriterias.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Difference));
                }
                else
                {
                    if (filters.HasIsTest)
                    {
                        filters.FilterCriterias.Add(new FilterCriteria("TEST", (filters.IsTest ? "Y" : "N"), "PI.TEST"));
                    }
                }
            }

            if (actionType is ActionType.AsAssignee or ActionType.AsSupervisor or ActionType.ByRequest)
            {
                if (filters.HasRequestId || filters.HasRequestNumber)
                {
                    // RequestNumber supplies the value even when only HasRequestId is set.
                    filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_INST", filters.RequestNumber, "PI.ID_PROCESS_INST"));
                }
            }

            if (actionType is ActionType.AsAssignee or ActionType.AsSupervisor or ActionType.All)
            {
                if (filters.HasProcessName)
                {
                    // Supervisor queries name the process table P, while the other queries name it
                    // WFPROCESS, so the column alias follows the action type.
                    filters.FilterCriterias.Add(
                        new FilterCriteria("PROCESS_NAME", filters.ProcessName,
                                               actionType == ActionType.AsSupervisor ? "P.NAME" : "WFPROCESS.NAME")
                        );

                    // A version filters only together with a process name; a version alone is
                    // ignored.
                    if (filters.HasProcessVersion)
                    {
                        filters.FilterCriterias.Add(
                        new FilterCriteria("PROCESS_VERSION", filters.ProcessVersion,
                                               actionType == ActionType.AsSupervisor ? "P.VERSION" : "WFPROCESS.VERSION")
                        );
                    }
                }

                if (filters.HasParticipantId)
                {
                    filters.FilterCriterias.Add(new FilterCriteria("ID_PARTICIPANT", filters.ParticipantId, "A.ID_PARTICIPANT"));
                }

                if (filters.HasCreatedSince)
                {
                    // Dates are lower bounds: actions opened on or after the given date pass.
                    filters.FilterCriterias.Add(new FilterCriteria("DATE_OPEN", filters.CreatedSince, "AI.DATE_OPEN", ComparisonOperators.GreaterOrEqual));
                }

                if (filters.HasAssignedSince)
                {
                    filters.FilterCriterias.Add(new FilterCriteria("DATE_ASSIGN", filters.AssignedSince, "AI.DATE_ASSIGN", ComparisonOperators.GreaterOrEqual));
                }
            }

            if (actionType is ActionType.AsSupervisor or ActionType.ByRequest or ActionType.All)
            {
                if (filters.HasIsAssigned)
                {
                    // No value is compared; the operator alone chooses assigned (non-null
                    // assignee) or unassigned (null assignee) actions.
                    filters.FilterCriterias.Add(new FilterCriteria("ID_USER_ASSIGNEE", null, "AI.ID_USER_ASSIGNEE", (filters.IsAssigned ? ComparisonOperators.IsNotNull : ComparisonOperators.IsNull)));
                }
            }

            if (actionType is ActionType.AsAssignee or ActionType.AsSupervisor or ActionType.All)
            {
                if (filters.HasSubStatuses)
                {
                    // Each substatus is wrapped in single quotes with embedded quotes doubled,
                    // then joined for an IN list and lowercased. For example,
                    // ["NOT_RUNNING_NOT_STARTED", "o'k"] becomes
                    // "'not_running.not_started','o''k'".
                    filters.FilterCriterias.Add(new FilterCriteria("ID_SUBSTATE", string.Join(",", filters.SubStatuses.Select(s => $"'{s.Replace("'", "''")}'").ToArray()).Replace("NOT_RUNNING_NOT_STARTED", "NOT_RUNNING.NOT_STARTED").ToLowerInvariant(), "AI.ID_SUBSTATE", ComparisonOperators.In));
                }
            }

            if (actionType is ActionType.AsAssignee or ActionType.AsSupervisor or ActionType.ByRequest or ActionType.All)
            {
                if (filters.HasStatus)
                {
                    // The status is lowercased to match the stored state ids.
                    filters.FilterCriterias.Add(new FilterCriteria("ID_STATE", filters.Status.ToLowerInvariant(), "AI.ID_STATE"));
                }

                if (filters.HasActivityName)
                {
                    // Both sides are uppercased, so activity names match regardless of case.
                    filters.FilterCriterias.Add(new FilterCriteria("ACTIVITY_NAME", filters.ActivityName.ToUpperInvariant(), "UPPER(A.NAME)"));
                }

                if (filters.HasIsDueDateExceeded)
                {
                    // Passed without a column alias, as a flag for the query to interpret.
                    filters.FilterCriterias.Add(new FilterCriteria("IS_DUEDATE_EXCEEDED", filters.IsDueDateExceeded));
                }
            }
        }

        /// <summary>
        /// Rebuilds filters.FilterCriterias as a Hashtable of named values for the AsAssignor,
        /// InSelfService and InSelfServiceAsAssignee types. Hashtable.Add throws on a duplicate
        /// key. Keys that appear in more than one branch, such as ID_SUBSTATE, TEST and
        /// ID_USER_ASSIGNEE, are added under action-type conditions that never overlap, so each key
        /// is added at most once per call.
        /// </summary>
        public void UpdateActionFiltersWithFilterCriteriaHashtable(ActionType actionType, WorkflowUserIdentity viewer, WorkflowUserIdentity user, Settings settings, ActionFilters filters)
        {
            filters.FilterCriterias = new Hashtable();
            var processesManager = new ProcessesManager(settings, dataAccess);

            if (actionType == ActionType.AsAssignor)
            {
                if (filters.HasSubStatuses)
                {
                    // For assignors, substatuses are stored as an array of lowercased ids without
                    // quoting. For example, "NOT_RUNNING_NOT_STARTED" becomes
                    // "not_running.not_started".
                    filters.FilterCriterias.Add("ID_SUBSTATE", filters.SubStatuses.Select(substatus => substatus.Replace("NOT_RUNNING_NOT_STARTED", "NOT_RUNNING.NOT_STARTED").ToLowerInvariant()).ToArray());
                }
                if (user.IsDelegationMode)
                {
                    if (!user.IsFullyDelegated)
                    {
                        // A partial delegate is limited to the processes where the user is a
                        // participant, with "-1" standing in for an empty set.
                        filters.FilterCriterias.Add("DELEGATE_PROCESS_LIST",
                            user.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", user.ProcessesAsParticipant.Keys) : "-1");
                    }

                    // Delegation mode always forces "N" here, overriding any IsTest filter.
                    filters.FilterCriterias.Add("TEST", "N");
                }
                else if (filters.HasIsTest)
                {
                    filters.FilterCriterias.Add("TEST", (filters.IsTest ? "Y" : "N"));
                }
            }

            if (actionType == ActionType.InSelfServiceAsAssignee)
            {
                filters.FilterCriterias.Add("ID_USER_ASSIGNEE", user.UserId);
            }

            if (actionType == ActionType.AsAssignor || actionType == ActionType.InSelfService)
            {
                if (filters.HasIsAssigned)
                {
                    filters.FilterCriterias.Add("IS_ASSIGNED", filters.IsAssigned ? "Y" : "N");
                }
                else
                {
                    // The key is always present for these types. A null value means the assignment
                    // state was not filtered.
                    filters.FilterCriterias.Add("IS_ASSIGNED", null);
                }

                if (filters.HasAssigneeId)
                {
                    filters.FilterCriterias.Add("ID_USER_ASSIGNEE", filters.AssigneeId);
                }
            }

            if (actionType == ActionType.InSelfService || actionType == ActionType.InSelfServiceAsAssignee)
            {
                // Self-service lists are scoped to the user's directory.
                filters.FilterCriterias.Add("ID_DIRECTORY", user.DirectoryId);

                if (filters.HasSubStatuses)
                {
                    filters.FilterCriterias.Add("ID_SUBSTATE", string.Join(",", filters.SubStatuses.Select(subStatus => $"'{subStatus.Replace("'", "''")}'").ToArray()).Replace("NOT_RUNNING_NOT_STARTED", "NOT_RUNNING.NOT_STARTED").ToLowerInvariant());
                }

                if (user.IsDelegationMode)
                {
                    // Delegation details are passed as separate values so the query can tell full
                    // delegation from partial delegation.
                    filters.FilterCriterias.Add("HAS_FULL_DELEGATION", user.IsFullyDelegated);
                    filters.FilterCriterias.Add("ID_USER_DELEGATE", user.DelegatedUserId);
                    filters.FilterCriterias.Add("TEST", "N");
                }
                else if (filters.HasIsTest)
                {
                    filters.FilterCriterias.Add("TEST", (filters.IsTest ? "Y" : "N"));
                }
            }

            if (actionType == ActionType.AsAssignor || actionType == ActionType.InSelfService || actionType == ActionType.InSelfServiceAsAssignee)
            {
                // Added for all three hashtable types, alongside any assignee id added above.
                filters.FilterCriterias.Add("ID_USER", user.UserId);

                if (filters.HasRequestId || filters.HasRequestNumber)
                {
                    // As in the collection variant, RequestNumber is the value even when only
                    // HasRequestId is set.
                    filters.FilterCriterias.Add("ID_PROCESS_INST", filters.RequestNumber);
                }

                if (filters.HasStatus)
                {
                    filters.FilterCriterias.Add("ID_STATE", filters.Status.ToLowerInvariant());
                }

                if (filters.HasActivityName)
                {
                    // Only the value is uppercased here, since the hashtable carries no column
                    // expression.
                    filters.FilterCriterias.Add("ACTIVITY_NAME", filters.ActivityName.ToUpperInvariant());
                }

                if (filters.HasIsDueDateExceeded)
                {
                    filters.FilterCriterias.Add("IS_DUEDATE_EXCEEDED", filters.IsDueDateExceeded);
                }

                if (filters.HasProcessName)
                {
                    filters.FilterCriterias.Add("PROCESS_NAME", filters.ProcessName);

                    if (filters.HasProcessVersion)
                    {
                        // A version is stored only together with a process name.
                        filters.FilterCriterias.Add("PROCESS_VERSION", filters.ProcessVersion);
                    }
                }

                if (filters.HasParticipantId)
                {
                    filters.FilterCriterias.Add("ID_PARTICIPANT", filters.ParticipantId);
                }

                if (filters.HasCreatedSince)
                {
                    filters.FilterCriterias.Add("DATE_OPEN", filters.CreatedSince);
                }

                if (filters.HasAssignedSince)
                {
                    filters.FilterCriterias.Add("DATE_ASSIGN", filters.AssignedSince);
                }

                // Same access sub-query rule as in the collection variant. The value is cleared
                // first so it never carries over from an earlier call.
                filters.SqlQueryForUserAccess = string.Empty;

                if (!filters.IsArgUserSameAsViewer)
                    if (!(viewer.IsAdministrator && !filters.ViewerAsMember))
                        filters.SqlQueryForUserAccess =
                            viewer.GetRequestsSQLSubQueryWithUserAccess(
                                filters.ViewerAsMember,
                                true,
                                false,
                                (!(viewer.IsAdministrator && !filters.ViewerAsMember) && (viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(filters.ProcessName))) ? processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion) : new List<int>());
            }
        }

        /// <summary>
        /// Returns the count for the same branch that GetActions would page, so both methods must
        /// keep matching branch conditions. Expects FilterCriterias to have been built by the
        /// matching Update method. Several branches read the first key and value of sortColumns,
        /// which must then hold at least one string entry. Returns 0 when no branch applies.
        /// </summary>
        public int CountActions(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionFilters filters, KeyedList sortColumns)
        {
            switch (filters.As)
            {
                case "ASSIGNEE":
                    // With a self-service flag present, the assignee case leaves the switch and
                    // falls to the checks below.
                    if (!filters.HasIsSelfService)
                        return new ActionsListManager(dataAccess).CountListOfAction(filters.FilterCriterias, string.Empty, null, null, filters.SqlQueryForUserAccess, viewer);

                    break;

                case "ASSIGNOR":
                    if (!filters.HasIsSelfService)
                        return new AssignmentListManager(dataAccess).CountListOfAssignment(user.IsCoordinator, string.Empty, filters.FilterCriterias, filters.SqlQueryForUserAccess, viewer);
                    break;
            }

            // IsSelfService is the flag's value, whereas HasIsSelfService only says it was
            // supplied. When it was supplied as false, no branch below matches and the result is
            // 0.
            if (filters.IsSelfService)
            {
                // Team counting applies when no role is given or the role is ASSIGNEE.
                if (!filters.HasAs || filters.As == "ASSIGNEE")
                    return new TeamListManager(dataAccess).CountListOfTeam(user.IsDelegationMode, null, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], filters.FilterCriterias, filters.SqlQueryForUserAccess, viewer, false);
            }

            if (filters.As == "SUPERVISOR" && !filters.HasIsSelfService)
            {
                // Supervisor counts use the sub-queries set by the collection variant for
                // AsSupervisor.
                return new ManageInstancesManager(dataAccess).GetActionListCount(filters.FilterCriterias, string.Empty, new Hashtable(), string.Empty, string.Empty, string.Empty, user.IsProcessSupervisorWithLimitedAccessRight, filters.SqlQueryProcessInstancesForSupervisor, filters.SqlQueryForUserAccess, viewer);
            }

            if (filters.HasRequestId || filters.HasRequestNumber)
            {
                // Counts within one request only when no role or self-service flag is set, passing
                // the status separately.
                if (!filters.HasAs && !filters.HasIsSelfService)
                    return new ActionsListManager(dataAccess).CountListOfAction(filters.FilterCriterias, filters.Status, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], null, null, true);
            }

            if (!filters.HasRequestId && !filters.HasRequestNumber && !filters.HasAs && !filters.HasIsSelfService)
            {
                // The general count with no role, request or self-service flag, using ProcessList
                // set by the All branch of the collection variant.
                return new ActionsListManager(dataAccess).CountActions(user, filters.FilterCriterias, filters.UserAsMember, viewer, filters.ViewerAsMember, filters.ProcessList);
            }

            return 0;
        }

        /// <summary>
        /// Pages through actions along the same branches and in the same order as CountActions,
        /// passing pageNumber and pageSize unchanged to the chosen manager. Returns null when no
        /// branch applies.
        /// </summary>
        public DataSet GetActions(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionFilters filters, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            switch (filters.As)
            {
                case "ASSIGNEE":
                    if (!filters.HasIsSelfService)
                        return new ActionsListManager(dataAccess).GetListOfActions(filters.FilterCriterias, string.Empty, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], pageNumber, pageSize, false, filters.SqlQueryForUserAccess, viewer);
                    break;
                case "ASSIGNOR":
                    if (!filters.HasIsSelfService)
                        return new AssignmentListManager(dataAccess).GetListOfAssignment(pageNumber, pageSize, user.IsCoordinator, string.Empty, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0],
                            filters.FilterCriterias, false, filters.SqlQueryForUserAccess, viewer);
                    break;
            }

            if (filters.IsSelfService)
            {
                // Self-service team lists cover a missing role or the ASSIGNEE role, as in the
                // count.
                if (!filters.HasAs || filters.As == "ASSIGNEE")
                    return new TeamListManager(dataAccess).GetListOfTeam(pageNumber, pageSize, user.IsDelegationMode, null, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], filters.FilterCriterias, false, filters.SqlQueryForUserAccess, viewer, false);
            }

            if (filters.As == "SUPERVISOR" && !filters.HasIsSelfService)
            {
                // Supervisor pages rely on SqlQueryProcessInstancesForSupervisor and
                // SqlQueryForUserAccess set earlier.
                return new ManageInstancesManager(dataAccess).GetActionList(filters.FilterCriterias, string.Empty, new Hashtable(), (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], string.Empty, pageNumber, pageSize, string.Empty, string.Empty, user.IsProcessSupervisorWithLimitedAccessRight, filters.SqlQueryProcessInstancesForSupervisor, false, filters.SqlQueryForUserAccess, viewer);
            }

            if (filters.HasRequestId || filters.HasRequestNumber)
            {
                if (!filters.HasAs && !filters.HasIsSelfService)
                    return new ActionsListManager(dataAccess).GetListOfActions(filters.FilterCriterias, filters.Status, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], pageNumber, pageSize, false, null, null, true);
            }

            if (!filters.HasRequestId && !filters.HasRequestNumber && !filters.HasAs && !filters.HasIsSelfService)
            {
                // The general listing for the user, limited by ProcessList when it was set for a
                // limited supervisor.
                return new ActionsListManager(dataAccess).GetActions(user, filters.FilterCriterias, filters.Status, (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], pageNumber, pageSize, filters.UserAsMember, viewer, filters.ViewerAsMember, filters.ProcessList);
            }

            return null;
        }

        #endregion Methods 
    }
}
