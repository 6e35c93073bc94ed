/*
 * Builds the SQL for the lists of actions a user must assign, then runs it through the base
 * class's count and page helpers. FromWhere does the shared work: it writes the FROM and WHERE
 * text and fills the parameter table the caller passes in. Each public method makes a new
 * Hashtable and passes it to FromWhere, then hands that same table to Count, Page or its own
 * caller, because the SQL text and its bound values must stay together.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The actions a user assigns (list of the portal's "to assign" and "assigned"): actions of
    /// activities assigned manually by the coordinator of their participant, by the requester, or
    /// by the assignee of another action of the request.
    /// </summary>
    public class AssignmentListManager : RuntimeListManager
    {
        #region Constants

        /// <summary>
        /// The process name is selected twice, as NAME and PROCESS_NAME, so readers of either
        /// column name find it.
        /// </summary>
        private const string Columns =
            "AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_PROCESS, AI.ID_ACTIVITY, WFPROCESS.NAME, WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION," +
            " AI.NAME AS ACTIVITY_NAME, AI.DESCRIPTION AS ACTIVITY_DESCRIPTION, AI.ID_STATE, AI.ID_SUBSTATE, AI.DATE_OPEN, AI.DATE_ASSIGN, AI.DATE_LIMIT, AI.DATE_CLOSE," +
            " AI.ID_USER_ASSIGNEE, AI.ID_USER_ASSIGNED_BY, A.ID_APPLICATION, A.ID_PARTICIPANT, A.ID_ASSIGN_TYPE, PI.ID_USER_REQUESTER, PI.TEST";

        #endregion

        #region Constructors

        public AssignmentListManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public AssignmentListManager(DataAccess dataAccess) : base(dataAccess) { }

        public AssignmentListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Lists

        /// <summary>
        /// The criteria name the assigner (ID_USER) and the state; an open action is to assign
        /// while it has no assignee unless IS_ASSIGNED ("Y" or "N") says otherwise.
        /// </summary>
        internal static string FromWhere(bool isCoordinator, string processName, Hashtable criteria, string valueDataName, Hashtable parameters)
        {
            // The assigner comes from the criteria, so the criteria must carry ID_USER; every
            // assignment branch below compares against @ID_USER.
            parameters["@ID_USER"] = criteria["ID_USER"];
            string sql = ActionsListManager.From;
            if (valueDataName != null)
            {
                // String.Replace changes each " WHERE " in the base FROM, which puts FromWithValue
                // ahead of the conditions; the data name then limits the joined values to one
                // process data.
                sql = sql.Replace(" WHERE ", ActionsListManager.FromWithValue) + " AND WFRELDATA.NAME=@DATA_NAME ";
                parameters["@DATA_NAME"] = valueDataName;
            }
            // An action qualifies through one of three assignment types. By coordinator: only when
            // isCoordinator, and only if the user is a coordinator mapped to the action's
            // participant. By requester: the user is the request's requester. By action assignee:
            // the user is the assignee of an action of activity ID_ACTIVITY_ASSIGN_AS in the same
            // request.
            sql += " AND (" +
                   (isCoordinator ? "(A.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD' AND EXISTS (SELECT ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@ID_USER AND ID_PARTICIPANT=A.ID_PARTICIPANT)) OR " : string.Empty) +
                   " (A.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' AND PI.ID_USER_REQUESTER=@ID_USER)" +
                   " OR (A.ID_ASSIGN_TYPE='PUSH_MANUAL_BYACTION_ASSIGNEE' AND EXISTS (SELECT AI2.ID_ACTIVITY_INST FROM WFACTIVITY_INST AI2 WHERE AI2.ID_PROCESS_INST=AI.ID_PROCESS_INST AND AI2.ID_ACTIVITY=A.ID_ACTIVITY_ASSIGN_AS AND AI2.ID_USER_ASSIGNEE=@ID_USER))) ";
            if (!string.IsNullOrEmpty(processName))
            {
                sql += " AND WFPROCESS.NAME=@PROCESS_NAME ";
                parameters["@PROCESS_NAME"] = processName;
            }
            // Only the string values "Y" and "N" match. For example, {ID_STATE: "open"} lists
            // unassigned actions, and adding IS_ASSIGNED "Y" lists assigned ones. Any other state
            // without IS_ASSIGNED adds no assignee filter.
            object isAssigned = criteria.ContainsKey("IS_ASSIGNED") ? criteria["IS_ASSIGNED"] : null;
            if ("Y".Equals(isAssigned))
                sql += " AND AI.ID_USER_ASSIGNEE IS NOT NULL ";
            else if ("N".Equals(isAssigned) || (isAssigned == null && "open".Equals(criteria["ID_STATE"])))
                sql += " AND AI.ID_USER_ASSIGNEE IS NULL ";
            return sql + HashtableWhere(criteria, parameters);
        }

        public int CountListOfAssignment(bool isCoordinator, string processName, Hashtable criteria, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            Hashtable parameters = new Hashtable();
            // The viewer-access text comes after FromWhere and puts its values in the same
            // parameter table.
            return Count(FromWhere(isCoordinator, processName, criteria, null, parameters) + ViewerAccess(sqlQueryForUserAccess, viewer, parameters), parameters);
        }

        public DataSet GetListOfAssignment(int pageNumber, int pageSize, bool isCoordinator, string processName, string sortBy, string order, Hashtable criteria,
            bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            Hashtable parameters = new Hashtable();
            // AI.ID_PROCESS_INST and AI.ID_ACTIVITY_INST follow the chosen sort, so rows with
            // equal sort values keep a fixed order across pages.
            return Page(Columns, FromWhere(isCoordinator, processName, criteria, null, parameters) + ViewerAccess(sqlQueryForUserAccess, viewer, parameters),
                OrderBy(sortBy, order, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        /// <summary>
        /// The list sorted on the value of the process data named by sortBy.
        /// </summary>
        public DataSet GetListOfAssignmentWithValue(int pageNumber, int pageSize, bool isCoordinator, string processName, string sortBy, string order, string sortByDataType, Hashtable criteria)
        {
            Hashtable parameters = new Hashtable();
            // Here sortBy is the data name given to FromWhere, not a column. The sort runs on the
            // value column chosen by the data type, with DV.VALUE_TEXT as fallback, and no
            // viewer-access text is added.
            return Page(Columns, FromWhere(isCoordinator, processName, criteria, sortBy, parameters),
                OrderBy(ActionsListManager.ValueColumn(sortByDataType), order, "DV.VALUE_TEXT") + ", AI.ID_PROCESS_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public string GetSQLQueryForRequestIdOfMyActionAssignments(bool isCoordinator, string processName, Hashtable criteria, out Hashtable subQueryParameters)
        {
            subQueryParameters = new Hashtable();
            // Returns only request IDs, for use as a subquery; the caller must add
            // subQueryParameters to its own query's parameters.
            return "SELECT AI.ID_PROCESS_INST " + FromWhere(isCoordinator, processName, criteria, null, subQueryParameters);
        }

        #endregion
    }
}
