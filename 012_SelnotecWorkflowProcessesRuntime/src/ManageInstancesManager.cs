using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The supervision lists (requests and actions followed by administrators, process managers
    /// and supervisors), in one table named List; the process is aliased P.
    /// </summary>
    public class ManageInstancesManager : RuntimeListManager
    {
        #region Constants

        private const string RequestColumns =
            "PI.ID_PROCESS_INST, PI.ID_PROCESS, PI.NAME, PI.DESCRIPTION, PI.ID_STATE, PI.ID_SUBSTATE, PI.DATE_OPEN, PI.DATE_LIMIT, PI.DATE_CLOSE, PI.TEST," +
            " P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PDESCRIPTION, P.VERSION, U.ID_USER, U.USERNAME, U.FIRSTNAME, U.LASTNAME";

        private const string RequestFrom =
            "FROM WFPROCESS_INST PI INNER JOIN WFPROCESS P ON PI.ID_PROCESS=P.ID_PROCESS LEFT JOIN USERS U ON U.ID_USER=PI.ID_USER_REQUESTER WHERE 1=1 ";

        private const string ActionColumns =
            "AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_PROCESS, AI.ID_ACTIVITY, AI.NAME, AI.DESCRIPTION, AI.ID_STATE, AI.ID_SUBSTATE, AI.DATE_OPEN, AI.DATE_ASSIGN," +
            " AI.DATE_LIMIT, AI.DATE_CLOSE, AI.ID_USER_ASSIGNEE, A.ID_APPLICATION, A.ID_PARTICIPANT, A.ID_ASSIGN_TYPE, PI.TEST, PI.ID_USER_REQUESTER," +
            " P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PDESCRIPTION, P.VERSION, U.ID_USER, U.USERNAME, U.FIRSTNAME, U.LASTNAME";

        private const string ActionFrom =
            "FROM WFACTIVITY_INST AI INNER JOIN WFACTIVITY A ON AI.ID_PROCESS=A.ID_PROCESS AND AI.ID_ACTIVITY=A.ID_ACTIVITY" +
            " INNER JOIN WFPROCESS_INST PI ON AI.ID_PROCESS_INST=PI.ID_PROCESS_INST INNER JOIN WFPROCESS P ON PI.ID_PROCESS=P.ID_PROCESS" +
            " LEFT JOIN USERS U ON U.ID_USER=AI.ID_USER_ASSIGNEE WHERE 1=1 ";

        #endregion

        #region Constructors

        public ManageInstancesManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ManageInstancesManager(DataAccess dataAccess) : base(dataAccess) { }

        public ManageInstancesManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Lists

        /// <summary>
        /// The conditions shared by both lists: the criteria, SQL conditions already written by
        /// the caller (on process data, lateness, the caller's own filter; values in parameters),
        /// the limited supervisor's request sub-query and the viewer's access.
        /// </summary>
        private string Conditions(string from, FilterCriteriaCollection filters, string dateLimitColumn, Hashtable parameters, string[] sqlConditions,
            bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, string sqlQueryForUserAccess, WorkflowUserIdentity viewer)
        {
            string sql = from + Where(filters, parameters, "PI", dateLimitColumn);
            foreach (string condition in sqlConditions)
                if (!string.IsNullOrEmpty(condition))
                    sql += (condition.TrimStart().StartsWith("AND ", StringComparison.OrdinalIgnoreCase) ? " " : " AND ") + condition + " ";
            if (isSupervisorWithLimitedAccessRight && !string.IsNullOrEmpty(requestsForSuperUsersQuery))
                sql += " AND PI.ID_PROCESS_INST IN (" + requestsForSuperUsersQuery + ") ";
            return sql + ViewerAccess(sqlQueryForUserAccess, viewer, parameters);
        }

        /// <summary>
        /// withPastDueActions keeps the requests that have an overdue open action.
        /// </summary>
        public int GetRequestListCount(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, bool withPastDueActions,
            bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            return Count(Conditions(RequestFrom, filters, "PI.DATE_LIMIT", parameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withPastDueActions, parameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer), parameters);
        }

        public DataSet GetRequestList(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, string sortBy, string order, int pageNumber, int pageSize,
            bool withPastDueActions, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            string sql = Conditions(RequestFrom, filters, "PI.DATE_LIMIT", parameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withPastDueActions, parameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer);
            return Page(RequestColumns, sql, OrderBy(sortBy, order, "PI.DATE_OPEN") + ", PI.ID_PROCESS_INST", parameters, "List", pageNumber, pageSize);
        }

        private static string PastDueActions(bool withPastDueActions, Hashtable parameters)
        {
            if (!withPastDueActions)
                return null;
            parameters["@NOW"] = DateTime.UtcNow;
            return "EXISTS (SELECT AI.ID_ACTIVITY_INST FROM WFACTIVITY_INST AI WHERE AI.ID_PROCESS_INST=PI.ID_PROCESS_INST AND AI.ID_STATE='open' AND AI.DATE_LIMIT<@NOW)";
        }

        /// <summary>
        /// viewStatCondition and lateFilter are SQL conditions on the actions (AI) written by the
        /// caller.
        /// </summary>
        public int GetActionListCount(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string viewStatCondition, string lateFilter,
            bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            return Count(Conditions(ActionFrom, filters, "AI.DATE_LIMIT", parameters, new[] { relevantDataCondition, viewStatCondition, lateFilter },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer), parameters);
        }

        public DataSet GetActionList(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order, string sortByDataType, int pageNumber, int pageSize,
            string viewStatCondition, string lateFilter, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, bool isWebServiceCall = false,
            string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            string sql = Conditions(ActionFrom, filters, "AI.DATE_LIMIT", parameters, new[] { relevantDataCondition, viewStatCondition, lateFilter },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer);
            return Page(ActionColumns, sql, OrderBy(sortBy, order, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "List", pageNumber, pageSize);
        }

        #endregion
    }
}
