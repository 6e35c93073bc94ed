/*
 * Builds and runs request-list queries for a viewer acting on behalf of a user, with every query
 * going through the one DataAccess held by the manager. UpdateRequestFilters must run first on a
 * RequestFilters object: it fills FilterCriterias, SqlQueryForUserAccess,
 * SqlQueryProcessInstancesForSupervisor and ProcessList. CountRequests and GetRequests then read
 * those fields and switch on filters.As to call either RequestsListManager or
 * ManageInstancesManager. GetRequest is separate: it checks the viewer's access to one request
 * number and returns that request's row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    public class RequestsManager
    {
        /// <summary>
        /// Set once by a constructor and passed to every helper manager the methods create, so they
        /// all use the same provider and connection.
        /// </summary>
        private readonly DataAccess dataAccess;

        public RequestsManager(string providerName, string connectionString)
        {
            dataAccess = new DataAccess(providerName, connectionString);
        }

        public RequestsManager(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        /// <summary>
        /// Uses index 1 of both lists only when distributed sources are requested and more than one
        /// connection string exists; otherwise it uses index 0. For example, two connection strings
        /// with the flag set select the second pair, while one connection string with the flag set
        /// still selects the first.
        /// </summary>
        public RequestsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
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

        /// <summary>
        /// The access check runs before any query, so a viewer without access gets
        /// UnauthorizedAccessException even for a request number that does not exist. Only
        /// filters.RequestNumber is read here.
        /// </summary>
        public DataRow GetRequest(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestFilters filters)
        {
            if (!viewer.HasViewerRequestAccess(filters.RequestNumber, user))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }

            var instancesManager = new RequestsFollowUpManager(dataAccess);
            var requests = instancesManager.GetRequestWithSubProcess(filters.RequestNumber);
            // Only the first row of the first table is returned; an empty table becomes
            // InvalidOperationException rather than a null result.
            if (requests.Tables[0].Rows.Count == 0)
            {
                throw new InvalidOperationException("The request does not exist.");
            }

            return requests.Tables[0].Rows[0];
        }

        public void UpdateRequestFilters(WorkflowUserIdentity viewer, WorkflowUserIdentity user, Settings settings, RequestFilters filters)
        {
            // A new collection replaces any earlier one, so calling this method twice on the same
            // filters does not add duplicate criteria.
            filters.FilterCriterias = new FilterCriteriaCollection();

            // Delegation mode forces TEST = N and ignores HasIsTest, so a delegated user never
            // sees test requests through this filter.
            if (user.IsDelegationMode)
            {
                filters.FilterCriterias.Add(new FilterCriteria("TEST", "N", ComparisonOperators.EqualTo));
            }
            else if (filters.HasIsTest)
            {
                filters.FilterCriterias.Add(new FilterCriteria("TEST", filters.IsTest ? "Y" : "N", ComparisonOperators.EqualTo));
            }

            if (filters.HasIsDueDateExceeded)
            {
                // The boolean value is passed as it is, unlike TEST, which is written as "Y" or
                // "N".
                filters.FilterCriterias.Add(new FilterCriteria("IS_DUEDATE_EXCEEDED", filters.IsDueDateExceeded, ComparisonOperators.EqualTo));
            }

            if (filters.HasStatus)
            {
                // Status must be non-null whenever HasStatus is set, because it is lowercased
                // here.
                filters.FilterCriterias.Add(new FilterCriteria("ID_STATE", filters.Status.ToLowerInvariant(), ComparisonOperators.EqualTo));
            }

            if (filters.HasSubStatuses)
            {
                // Each sub-status is wrapped in single quotes, inner quotes are doubled and null
                // becomes an empty quoted value; the joined text is then given a dotted
                // NOT_RUNNING.NOT_STARTED and lowercased. For example, ["RUNNING",
                // "NOT_RUNNING_NOT_STARTED"] becomes 'running','not_running.not_started'. The
                // rename runs before lowercasing, so it only matches the upper-case form.
                filters.FilterCriterias.Add(new FilterCriteria(
                    "ID_SUBSTATE",
                    string.Join(",", Array.ConvertAll(filters.SubStatuses, subStatus => "'" + (subStatus ?? string.Empty).Replace("'", "''") + "'")).Replace("NOT_RUNNING_NOT_STARTED", "NOT_RUNNING.NOT_STARTED").ToLowerInvariant(),
                    "PI.ID_SUBSTATE",
                    ComparisonOperators.In));
            }

            if (filters.HasProcessName)
            {
                // The column alias depends on As: SUPERVISOR queries use P, other queries use
                // WFPROCESS. The version criterion is only added when a process name is also
                // given.
                filters.FilterCriterias.Add(new FilterCriteria("PROCESS_NAME", filters.ProcessName, filters.HasAs && filters.As == "SUPERVISOR" ? "P.NAME" : "WFPROCESS.NAME", ComparisonOperators.EqualTo));
                if (filters.HasProcessVersion)
                {
                    filters.FilterCriterias.Add(new FilterCriteria("PROCESS_VERSION", filters.ProcessVersion, filters.HasAs && filters.As == "SUPERVISOR" ? "P.VERSION" : "WFPROCESS.VERSION", ComparisonOperators.EqualTo));
                }
            }

            if (filters.HasRequesterId)
            {
                filters.FilterCriterias.Add(new FilterCriteria("ID_USER_REQUESTER", filters.RequesterId, "PI.ID_USER_REQUESTER", ComparisonOperators.EqualTo));
            }

            var processesManager = new ProcessesManager(settings, dataAccess);
            if (filters.HasParticipantId)
            {
                // Restricts results to processes in which the participant has a requester role.
                // For example, process IDs [3, 7] give the IN list "3,7". An empty list throws
                // instead of running an unrestricted query.
                var processList = processesManager.GetProcessIdListByRequesterParticipant(filters.ParticipantId);
                if (processList.Count > 0)
                {
                    filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_BY_PAR_REQ", string.Join(",", processList.ToArray()), "PI.ID_PROCESS", ComparisonOperators.In));
                }
                else
                {
                    throw new UnauthorizedAccessException("The participant ID '" + filters.ParticipantGlobalId + "' does not have a REQUESTER role associated to a process.");
                }
            }

            if (filters.HasCreatedSince)
            {
                // GreaterThan keeps only requests opened strictly after CreatedSince.
                filters.FilterCriterias.Add(new FilterCriteria("DATE_OPEN", filters.CreatedSince, "PI.DATE_OPEN", ComparisonOperators.GreaterThan));
            }

                // The switch reads As even when HasAs is false; a null or unmatched value adds
                // nothing.
                switch (filters.As)
                {
                    case "REQUESTER":
                        filters.FilterCriterias.Add(new FilterCriteria("ID_USER_REQUESTER", user.UserId, ComparisonOperators.EqualTo));
                        // A partially delegated requester is limited to the processes delegated as
                        // requester. When there are none, "-1" is used so the IN list is never
                        // empty.
                        if (user.IsDelegationMode && !user.IsFullyDelegated)
                        {
                            filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_DELEGATION", user.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", user.ProcessesAsRequester.Keys) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                        }
                        break;

                    case "SUPERVISOR":
                        // "-1" stands in when the user supervises no process, which keeps the IN
                        // list non-empty.
                        filters.FilterCriterias.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", user.ProcessesAsSupervisor.Count > 0 ? StringsHelper.Join(",", user.ProcessesAsSupervisor.Keys) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                        break;
                }

            // These fields are reset so values from an earlier call cannot carry over into the
            // branches below, which set only some of them.
            filters.SqlQueryForUserAccess = string.Empty;
            filters.SqlQueryProcessInstancesForSupervisor = string.Empty;
            filters.ProcessList = new List<int>();

            switch (filters.As)
            {
                case "REQUESTER":
                    // The access subquery is skipped when the viewer is the argument user, or when
                    // an administrator viewer is not acting as a member. The process-ID list
                    // passed last is only looked up for a limited-access supervisor viewer with a
                    // process name; otherwise it is empty.
                    if (!filters.IsArgUserSameAsViewer && !(viewer.IsAdministrator && !filters.ViewerAsMember))
                    {
                        filters.SqlQueryForUserAccess = viewer.GetRequestsSQLSubQueryWithUserAccess(filters.ViewerAsMember, true, false, (!viewer.IsAdministrator || filters.ViewerAsMember) && viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(filters.ProcessName) ? processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion) : new List<int>());
                    }

                    break;

                case "SUPERVISOR":
                    // A limited-access supervisor user gets an instance subquery aliased PI. It is
                    // narrowed to the IDs of the named process and version when a process name is
                    // set.
                    if (user.IsProcessSupervisorWithLimitedAccessRight)
                    {
                            filters.SqlQueryProcessInstancesForSupervisor = user.GetRequestsForSupervisorOnlySQLQuery("PI", string.IsNullOrEmpty(filters.ProcessName) ? new List<int>() : processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion));
                    }

                    if (!filters.IsArgUserSameAsViewer && !(viewer.IsAdministrator && !filters.ViewerAsMember))
                    {
                        filters.SqlQueryForUserAccess = viewer.GetRequestsSQLSubQueryWithUserAccess(filters.ViewerAsMember, true, false, (!viewer.IsAdministrator || filters.ViewerAsMember) && viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(filters.ProcessName) ? processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion) : new List<int>());
                    }

                    break;

                default:
                {
                    // && binds tighter than ||, so this is true when either the viewer or the user
                    // is a non-administrator limited-access supervisor.
                    if (!viewer.IsAdministrator && viewer.IsProcessSupervisor && viewer.IsProcessSupervisorWithLimitedAccessRight ||
                        !user.IsAdministrator && user.IsProcessSupervisor && user.IsProcessSupervisorWithLimitedAccessRight)
                    {
                        filters.ProcessList = !string.IsNullOrEmpty(filters.ProcessName) ? processesManager.GetProcessIdList(filters.ProcessName, filters.ProcessVersion) : new List<int>();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Depends on the fields set by UpdateRequestFilters, and uses the same three-way dispatch
        /// on As as GetRequests, so a count matches the list it pages through.
        /// </summary>
        public int CountRequests(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestFilters filters)
        {
            switch (filters.As)
            {
                case "REQUESTER":
                    var requestListManagerRequester = new RequestsListManager(dataAccess);
                    // Status is passed separately here even though the criteria may already hold
                    // an ID_STATE entry.
                    return requestListManagerRequester.CountListOfRequest(filters.FilterCriterias, filters.Status, null, null, false, filters.SqlQueryForUserAccess, viewer);
                
                case "SUPERVISOR":
                    var requestsListManagerSupervisor = new ManageInstancesManager(dataAccess);
                    // The limited-access flag comes from the user, not the viewer, matching the
                    // subquery built for the user in UpdateRequestFilters.
                    return requestsListManagerSupervisor.GetRequestListCount(filters.FilterCriterias, string.Empty, new Hashtable(), string.Empty, false, user.IsProcessSupervisorWithLimitedAccessRight, filters.SqlQueryProcessInstancesForSupervisor, filters.SqlQueryForUserAccess, viewer);
            
                default:
                    var requestListManagerDefault = new RequestsListManager(dataAccess);
                    return requestListManagerDefault.CountRequests(user, filters.FilterCriterias, filters.UserAsMember, viewer, filters.ViewerAsMember, filters.ProcessList);
            }
        }

        /// <summary>
        /// Only the first sort column and its direction are used, so sortColumns needs at least one
        /// entry or the indexing below fails.
        /// </summary>
        public DataSet GetRequests(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestFilters filters, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            switch (filters.As)
            {
                case "REQUESTER":
                    var requestListManagerRequester = new RequestsListManager(dataAccess);
                    return requestListManagerRequester.GetListOfRequest(filters.FilterCriterias, filters.Status, (string)sortColumns.Keys[0], (string)sortColumns.Values[0], pageNumber, pageSize, false, filters.SqlQueryForUserAccess, viewer);
    
                case "SUPERVISOR":
                    var requestsListManagerSupervisor = new ManageInstancesManager(dataAccess);
                    return requestsListManagerSupervisor.GetRequestList(filters.FilterCriterias, string.Empty, new Hashtable(), string.Empty, (string)sortColumns.Keys[0], (string)sortColumns.Values[0], pageNumber, pageSize, false, user.IsProcessSupervisorWithLimitedAccessRight, filters.SqlQueryProcessInstancesForSupervisor, false, filters.SqlQueryForUserAccess, viewer);
            
                default:
                    var requestListManagerDefault = new RequestsListManager(dataAccess);
                    // ProcessList is empty unless the default branch of UpdateRequestFilters
                    // filled it for a limited-access supervisor with a process name.
                    return requestListManagerDefault.GetRequests(user, filters.FilterCriterias, null, (string)sortColumns.Keys[0], (string)sortColumns.Values[0], pageNumber, pageSize, filters.UserAsMember, viewer, filters.ViewerAsMember, filters.ProcessList);
            }
        }
    }
}
