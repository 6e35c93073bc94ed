/*
 * Builds and runs the SQL behind the supervision lists of requests and actions, and the look-ups
 * their filter forms need. Each list method copies the caller's parameter table and lets
 * Conditions assemble the FROM and WHERE text. That text starts from a fixed FROM constant and
 * adds the criteria, the conditions the caller wrote, a supervisor sub-query and viewer access.
 * The result goes with a column list and an ORDER BY to Count or Page. Helpers that write
 * conditions add their values to the same copied table, so a query and its parameters must travel
 * together. The older overloads turn their "ON" flags into the newer conditions before delegating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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

        /// <summary>
        /// P.NAME is selected twice, as PROCESS_NAME and PNAME. The U columns come from a left join
        /// and are null for a request with no matching requester row.
        /// </summary>
        private const string RequestColumns =
            "PI.ID_PROCESS_INST, PI.ID_PROCESS, PI.NAME, PI.DESCRIPTION, PI.ID_STATE, PI.ID_SUBSTATE, PI.DATE_OPEN, PI.DATE_START, PI.DATE_LIMIT, PI.DATE_CLOSE, PI.TEST," +
            " PI.ID_USER_REQUESTER, PI.ID_USER_REQUESTER_REAL, PI.ID_USER_ABORTED, PI.ID_PARENTPROCESS_INST, PI.ID_PARENTACTIVITY_INST," +
            " P.NAME AS PROCESS_NAME, P.NAME AS PNAME, P.DESCRIPTION AS PDESCRIPTION, P.VERSION, U.ID_USER, U.USERNAME, U.FIRSTNAME, U.LASTNAME";

        /// <summary>
        /// Ends in " WHERE 1=1 " so every later condition can be appended with a leading AND.
        /// DataValueJoin searches for that exact text to splice its joins in front of it, so it
        /// must stay as written. The left join on USERS keeps requests whose requester has no user
        /// row.
        /// </summary>
        private const string RequestFrom =
            "FROM WFPROCESS_INST PI INNER JOIN WFPROCESS P ON PI.ID_PROCESS=P.ID_PROCESS LEFT JOIN USERS U ON U.ID_USER=PI.ID_USER_REQUESTER WHERE 1=1 ";

        /// <summary>
        /// PI.TEST and PI.ID_USER_REQUESTER come from the joined request, and P.DESCRIPTION appears
        /// both as PDESCRIPTION and as PROCESS_DESCRIPTION. Here U is the assignee, not the
        /// requester.
        /// </summary>
        private const string ActionColumns =
            "AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_PROCESS, AI.ID_ACTIVITY, AI.NAME, AI.DESCRIPTION, AI.ID_STATE, AI.ID_SUBSTATE, AI.DATE_OPEN, AI.DATE_ASSIGN," +
            " AI.DATE_LIMIT, AI.DATE_CLOSE, AI.ID_USER_ASSIGNEE, A.ID_APPLICATION, A.ID_PARTICIPANT, A.ID_ASSIGN_TYPE, PI.TEST, PI.ID_USER_REQUESTER," +
            " P.NAME AS PROCESS_NAME, P.NAME AS PNAME, P.DESCRIPTION AS PDESCRIPTION, P.DESCRIPTION AS PROCESS_DESCRIPTION, AI.NAME AS AI_NAME, P.VERSION, U.ID_USER, U.USERNAME, U.FIRSTNAME, U.LASTNAME";

        /// <summary>
        /// Joins the request as PI and the process as P. This lets the PI-based criteria,
        /// supervisor sub-query, past-due check and data-value joins work for actions too. The left
        /// join on the assignee keeps unassigned actions, with null user columns, and the text ends
        /// in the same " WHERE 1=1 " marker as RequestFrom.
        /// </summary>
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
            // The parts go in this order: criteria through Where with the PI alias and the list's
            // own date-limit column, then the caller's conditions, then the supervisor sub-query,
            // then viewer access. Each part appends to the text and may add values to parameters,
            // so callers must run the query with this same Hashtable.
            string sql = from + Where(filters, parameters, "PI", dateLimitColumn);
            // Null or empty entries are skipped, so a filter that is switched off (PastDueActions
            // or AssignedCondition returning null) adds nothing. A condition that already starts
            // with AND only gets a space: "AND X=1" and "X=1" both become " AND X=1 ".
            foreach (string condition in sqlConditions)
                if (!string.IsNullOrEmpty(condition))
                    sql += (condition.TrimStart().StartsWith("AND ", StringComparison.OrdinalIgnoreCase) ? " " : " AND ") + condition + " ";
            // The sub-query is pasted in as text, and only when the caller is a limited supervisor
            // and supplied one. It must select a single request-id column and bring its values in
            // parameters.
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
            // A shallow copy, so values added later, such as @NOW, never reach the caller's table;
            // a null table starts out empty.
            parameters = new Hashtable(parameters ?? new Hashtable());
            // The past-due condition is built before Conditions runs, and writes @NOW into the
            // copied table that Count then receives.
            return Count(Conditions(RequestFrom, filters, "PI.DATE_LIMIT", parameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withPastDueActions, parameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer), parameters);
        }

        public DataSet GetRequestList(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, string sortBy, string order, int pageNumber, int pageSize,
            bool withPastDueActions, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            string sql = Conditions(RequestFrom, filters, "PI.DATE_LIMIT", parameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withPastDueActions, parameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, sqlQueryForUserAccess, viewer);
            // PI.ID_PROCESS_INST is added after the chosen sort so that requests sharing a sort
            // value keep one fixed order from page to page. Without a sortBy the list is sorted on
            // the open date.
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
            // For actions the date-limit column given to Where is AI.DATE_LIMIT, while criteria
            // still use the PI alias that ActionFrom provides.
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
            // Ties are broken first on request id, then on action id, so paging stays stable.
            return Page(ActionColumns, sql, OrderBy(sortBy, order, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "List", pageNumber, pageSize);
        }

        /// <summary>
        /// The old form of the request count: sortBy and hasRequestId are not used; withViewStat and
        /// pastDueActions ("ON") together keep the requests that have an overdue open action.
        /// </summary>
        public int GetRequestListCount(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, string sortBy, bool hasRequestId,
            bool withViewStat, string pastDueActions, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery)
        {
            // The past-due filter is on only when withViewStat is true, pastDueActions is exactly
            // "ON" and no request id was given. For example, true, "ON", false turns it on, while
            // "on" in lower case does not. Viewer access keeps its null defaults.
            return GetRequestListCount(filters, relevantDataCondition, parameters, lateFilter, withViewStat && pastDueActions == "ON" && !hasRequestId, isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery);
        }

        /// <summary>
        /// The old form of the request list, sorted on a process data value when sortByDataType
        /// is given.
        /// </summary>
        public DataSet GetRequestList(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, string sortBy, string order, int pageNumber, int pageSize,
            bool hasRequestId, string sortByDataType, bool withViewStat, string pastDueActions, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            // Same switch as in the old count. This overload passes null for both viewer-access
            // arguments, so no viewer restriction is added.
            string sql = Conditions(RequestFrom, filters, "PI.DATE_LIMIT", parameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withViewStat && pastDueActions == "ON" && !hasRequestId, parameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, null, null);
            // With a data type, the value column, its joins and its sort are all added. Without
            // one, the three helpers leave the column list, the text and sortBy unchanged, and the
            // list matches the newer overload.
            return Page(RequestColumns + DataValueColumn(sortByDataType), DataValueJoin(sql, sortBy, sortByDataType, parameters), DataValueOrder(sortBy, order, sortByDataType, "PI.DATE_OPEN") + ", PI.ID_PROCESS_INST", parameters, "List", pageNumber, pageSize);
        }

        /// <summary>
        /// The old form of the action count: the assigned and to-accept filters ("ON") keep the
        /// assigned, or the not yet assigned, open actions.
        /// </summary>
        public int GetActionListCount(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, bool hasRequestId, string lateFilter,
            string assigned, string toAccept, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery)
        {
            // The assigned and to-accept switches become the viewStatCondition argument of the
            // newer count.
            return GetActionListCount(filters, relevantDataCondition, parameters, sortBy, AssignedCondition(assigned, toAccept), lateFilter, isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery);
        }

        public DataSet GetActionList(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string order, int pageNumber, int pageSize,
            bool hasRequestId, string lateFilter, string assigned, string toAccept, string sortByDataType, bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            string sql = Conditions(ActionFrom, filters, "AI.DATE_LIMIT", parameters, new[] { relevantDataCondition, AssignedCondition(assigned, toAccept), lateFilter },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, null, null);
            return Page(ActionColumns + DataValueColumn(sortByDataType), DataValueJoin(sql, sortBy, sortByDataType, parameters), DataValueOrder(sortBy, order, sortByDataType, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "List", pageNumber, pageSize);
        }

        /// <summary>
        /// The ids of the requests of the request list, as a sub-query, and its values.
        /// </summary>
        public string GetSQLQueryForRequestIdOfRequests(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string lateFilter, bool withPastDueActions,
            bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, out Hashtable subQueryParameters)
        {
            // The returned text must be run with subQueryParameters. That table is a copy of
            // parameters to which PastDueActions and Where may add values; with the past-due
            // filter on, @NOW exists only there.
            subQueryParameters = new Hashtable(parameters ?? new Hashtable());
            return "SELECT PI.ID_PROCESS_INST " + Conditions(RequestFrom, filters, "PI.DATE_LIMIT", subQueryParameters, new[] { relevantDataCondition, lateFilter, PastDueActions(withPastDueActions, subQueryParameters) },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, null, null);
        }

        /// <summary>
        /// The ids of the requests of the action list, as a sub-query, and its values.
        /// </summary>
        public string GetSQLQueryForRequestIdOfActions(FilterCriteriaCollection filters, string relevantDataCondition, Hashtable parameters, string sortBy, string viewStatCondition, string lateFilter,
            bool isSupervisorWithLimitedAccessRight, string requestsForSuperUsersQuery, out Hashtable subQueryParameters)
        {
            subQueryParameters = new Hashtable(parameters ?? new Hashtable());
            // Selects AI.ID_PROCESS_INST, so a request appears once per matching action. Repeats
            // do not change the result of an IN list.
            return "SELECT AI.ID_PROCESS_INST " + Conditions(ActionFrom, filters, "AI.DATE_LIMIT", subQueryParameters, new[] { relevantDataCondition, viewStatCondition, lateFilter },
                isSupervisorWithLimitedAccessRight, requestsForSuperUsersQuery, null, null);
        }

        /// <summary>
        /// Exactly one of the two set to "ON" picks either the assigned open actions (assignee
        /// present) or the to-accept ones (no assignee). Both on, or neither, returns null and
        /// filters nothing.
        /// </summary>
        private static string AssignedCondition(string assigned, string toAccept)
        {
            if (assigned == "ON" && toAccept != "ON")
                return "AI.ID_STATE='open' AND AI.ID_USER_ASSIGNEE IS NOT NULL";
            if (toAccept == "ON" && assigned != "ON")
                return "AI.ID_STATE='open' AND AI.ID_USER_ASSIGNEE IS NULL";
            return null;
        }

        /// <summary>
        /// Empty without a data type; otherwise one more column, named DATA_VALUE, built by
        /// ActionsListManager.ValueColumn. DataValueJoin and DataValueOrder make the same
        /// sortByDataType test, so the column, the joins and the sort appear together.
        /// </summary>
        private static string DataValueColumn(string sortByDataType)
        {
            return string.IsNullOrEmpty(sortByDataType) ? string.Empty : ", " + ActionsListManager.ValueColumn(sortByDataType) + " AS DATA_VALUE";
        }

        /// <summary>
        /// With a data type, sortBy names the process data whose value the list is sorted on.
        /// </summary>
        private static string DataValueJoin(string fromWhere, string sortBy, string sortByDataType, Hashtable parameters)
        {
            if (string.IsNullOrEmpty(sortByDataType))
                return fromWhere;
            // sortBy holds a data name here. It is bound as @SORT_DATA_NAME in the table that Page
            // receives, rather than written into the SQL.
            parameters["@SORT_DATA_NAME"] = sortBy;
            // Left joins keep requests or actions that have no value for that data. The join text
            // ends with its own " WHERE 1=1 ", so whatever followed the marker continues
            // unchanged.
            string join = " LEFT JOIN WFPROCESS_INST_RELDATA PIR ON PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST AND PIR.ID_RELDATA IN (SELECT R.ID_RELDATA FROM WFRELDATA R WHERE R.NAME=@SORT_DATA_NAME)" +
                          " LEFT JOIN WFDATASET_VALUE DV ON DV.ID_DATASET=PIR.ID_DATASET WHERE 1=1 ";
            // Finds the first marker, which both FROM constants contain. For example,
            // "...PI.ID_USER_REQUESTER WHERE 1=1  AND X" becomes "...PI.ID_USER_REQUESTER LEFT
            // JOIN ... WHERE 1=1  AND X". Text without the marker gives -1, and Substring then
            // throws.
            int where = fromWhere.IndexOf(" WHERE 1=1 ", StringComparison.Ordinal);
            return fromWhere.Substring(0, where) + join + fromWhere.Substring(where + " WHERE 1=1 ".Length);
        }

        private static string DataValueOrder(string sortBy, string order, string sortByDataType, string defaultColumn)
        {
            // With a data type, the sort is on the value column and sortBy is not used as a column
            // name.
            return string.IsNullOrEmpty(sortByDataType) ? OrderBy(sortBy, order, defaultColumn) : OrderBy(ActionsListManager.ValueColumn(sortByDataType), order, defaultColumn);
        }

        #endregion

        #region Filter conditions

        /// <summary>
        /// The late requests (typeDisplay "1", PI) or actions (AI): open ones past their time limit,
        /// closed ones closed after it; with a number of days, late by at least that many.
        /// </summary>
        public string GetLateFilter(string state, int daysLate, string typeDisplay)
        {
            // "1" selects requests; any other typeDisplay, null included, uses the action alias
            // AI.
            string alias = typeDisplay == "1" ? "PI" : "AI";
            DateTime now = DateTime.UtcNow;
            // The limit goes into the SQL as a literal written by DbmsNativeSql.FormatDateTime for
            // the connection's provider, since the method returns bare SQL with no parameter
            // table. daysLate 3 gives now minus three days; 0 or less gives now.
            string limit = DbmsNativeSql.FormatDateTime(dataAccess.ProviderName, daysLate > 0 ? now.AddDays(-daysLate) : now);
            // With daysLate 3, an open item whose DATE_LIMIT was four days ago matches, while one
            // whose limit was two days ago does not.
            string open = "(" + alias + ".ID_STATE='open' AND " + alias + ".DATE_LIMIT<" + limit + ")";
            // A closed item must have closed after its own limit; when days are given, that limit
            // must also lie before the shifted date.
            string closed = "(" + alias + ".ID_STATE='closed' AND " + alias + ".DATE_CLOSE>" + alias + ".DATE_LIMIT" +
                            (daysLate > 0 ? " AND " + alias + ".DATE_LIMIT<" + limit : string.Empty) + ")";
            // "open" and "closed" each pick one side. Any other state, null included, ORs both
            // inside an outer pair of parentheses, so the OR stays grouped when it is appended
            // after AND.
            if (state == "open")
                return open;
            if (state == "closed")
                return closed;
            return "(" + open + " OR " + closed + ")";
        }

        /// <summary>
        /// The statistics view's condition on the actions: late ones, and the assigned or the
        /// to-accept ones; empty outside that view.
        /// </summary>
        public string GetViewStatCondition(bool viewStat, string late, string assigned, string toAccept, string state, int daysLate)
        {
            // Outside the statistics view the result is empty, which Conditions skips.
            if (!viewStat)
                return string.Empty;
            string condition = AssignedCondition(assigned, toAccept) ?? string.Empty;
            // Only an exact "ON" adds the late part, with "2" choosing the AI alias; it is joined
            // with AND when an assigned condition exists. For example, assigned "ON", late "ON"
            // and state "open" give the open-assigned condition AND the open-late condition.
            if (late == "ON")
                condition += (condition.Length > 0 ? " AND " : string.Empty) + GetLateFilter(state, daysLate, "2");
            return condition;
        }

        /// <summary>
        /// The process data conditions of the search form (table Conditions: SQL_FILTER_CONDITION
        /// AND or OR, SQL on WFRELDATA and the value columns) as one condition on the requests of
        /// the given alias; empty when there are none.
        /// </summary>
        public string GetConditionOnRelevantData(DataSet relevantData, string alias)
        {
            // A null data set, a missing Conditions table or no rows all return an empty string,
            // which Conditions treats as a filter that is switched off.
            if (relevantData == null || relevantData.Tables["Conditions"] == null || relevantData.Tables["Conditions"].Rows.Count == 0)
                return string.Empty;
            string result = string.Empty;
            foreach (DataRow row in relevantData.Tables["Conditions"].Rows)
            {
                // A leading "AND " is removed, matching any case, because the row's SQL is placed
                // directly after AND inside the EXISTS.
                string sql = Convert.ToString(row["SQL"]).Trim();
                if (sql.StartsWith("AND ", StringComparison.OrdinalIgnoreCase))
                    sql = sql.Substring(4);
                // Each row becomes its own EXISTS over the request's process data, tied to the
                // request through the given alias. Different rows may therefore be satisfied by
                // different data of the same request.
                string exists = "EXISTS (SELECT WFPROCESS_INST_RELDATA.ID_PROCESS_INST FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE" +
                                " WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST=" + alias + ".ID_PROCESS_INST AND WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA" +
                                " AND WFDATASET_VALUE.ID_DATASET=WFPROCESS_INST_RELDATA.ID_DATASET AND " + sql + ")";
                // The first row's SQL_FILTER_CONDITION is ignored. Each later row is joined by OR
                // when its value is "or" in any case, otherwise by AND. SQL gives AND priority, so
                // rows A, B (OR) and C (AND) read as A OR (B AND C).
                result += result.Length == 0 ? exists : " " + (Convert.ToString(row["SQL_FILTER_CONDITION"]).ToUpperInvariant() == "OR" ? "OR" : "AND") + " " + exists;
            }
            // The parentheses keep any OR grouped once Conditions appends the result after AND.
            return "(" + result + ")";
        }

        #endregion

        #region Look-ups

        /// <summary>
        /// The process of the given name and version ("ALL" or empty for the newest).
        /// </summary>
        public int GetProcessIdByProcessName(string processName, string version, bool isSuperUser)
        {
            int number;
            // An empty version, "ALL", or any text that is not an integer goes to
            // GetLastVersionProcessIdentifier; "3" looks up version 3 exactly.
            if (string.IsNullOrEmpty(version) || version == "ALL" || !int.TryParse(version, out number))
                return GetLastVersionProcessIdentifier(processName);
            // -1 is the default handed to GetInt32FieldValue together with the scalar result.
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=@NAME AND VERSION=@VERSION",
                new Hashtable { { "@NAME", processName }, { "@VERSION", number } }), -1);
        }

        public List<int> GetProcessListFromCategory(int categoryId)
        {
            List<int> list = new List<int>();
            // One id per row of the category link table; an unknown category gives an empty list.
            foreach (DataRow row in dataAccess.ExecuteQuery("SELECT ID_PROCESS FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY", new Hashtable { { "@ID_CATEGORY", categoryId } }, "WFPROCESS_CATEGORY").Tables[0].Rows)
                list.Add(Convert.ToInt32(row["ID_PROCESS"]));
            return list;
        }

        public int GetCategoryCount()
        {
            // Uses the same Count helper as the lists, with a bare FROM and no values.
            return Count("FROM WFCATEGORY", null);
        }

        public DataSet GetCategoryTable()
        {
            return dataAccess.ExecuteQuery("SELECT ID_CATEGORY, NAME, DESCRIPTION FROM WFCATEGORY ORDER BY DESCRIPTION", null, "WFCATEGORY");
        }

        /// <summary>
        /// The users whose last name, first name or both contain the text, comma separated.
        /// </summary>
        public string GetUserIdList(string name)
        {
            // The text is trimmed, each '*' becomes the SQL wildcard '%', and the result is
            // upper-cased and wrapped in '%': " dup*nt " becomes "%DUP%NT%". The two
            // concatenations let a full name match in either order. A null name becomes "%%",
            // which matches any non-null name.
            return UserIds("UPPER(LASTNAME) LIKE @NAME OR UPPER(FIRSTNAME) LIKE @NAME OR UPPER(FIRSTNAME + ' ' + LASTNAME) LIKE @NAME OR UPPER(LASTNAME + ' ' + FIRSTNAME) LIKE @NAME",
                "%" + (name ?? string.Empty).Trim().Replace("*", "%").ToUpperInvariant() + "%");
        }

        public string GetUserIdListFromUsername(string username)
        {
            // Exact match on the user name.
            return UserIds("USERNAME=@NAME", username);
        }

        private string UserIds(string condition, string name)
        {
            // The condition text is pasted in, while the value is always bound as @NAME.
            // JoinColumn joins the ids from the ID_USER column.
            return JoinColumn(dataAccess.ExecuteQuery("SELECT ID_USER FROM USERS WHERE " + condition, new Hashtable { { "@NAME", name } }, "USERS").Tables[0], "ID_USER");
        }

        /// <summary>
        /// The processes in which a participant of that name takes part, comma separated.
        /// </summary>
        public string GetIdListProcessParticipant(string participantName)
        {
            // DISTINCT keeps each process once, even when several participants share the name.
            return JoinColumn(dataAccess.ExecuteQuery("SELECT DISTINCT PP.ID_PROCESS FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT PA WHERE PP.ID_PARTICIPANT=PA.ID_PARTICIPANT AND PA.NAME=@NAME",
                new Hashtable { { "@NAME", participantName } }, "WFPROCESS_PARTICIPANT").Tables[0], "ID_PROCESS");
        }

        /// <summary>
        /// The participants of that name, comma separated.
        /// </summary>
        public string GetIdListParticipant(string participantName)
        {
            return JoinColumn(dataAccess.ExecuteQuery("SELECT ID_PARTICIPANT FROM WFPARTICIPANT WHERE NAME=@NAME", new Hashtable { { "@NAME", participantName } }, "WFPARTICIPANT").Tables[0], "ID_PARTICIPANT");
        }

        /// <summary>
        /// The participants of the filter list (each NAME shown and kept): those of the chosen
        /// process and version, else of the given processes, else all; "1" (requests) lists the
        /// process participants, otherwise those that perform actions.
        /// </summary>
        public KeyedList GetParticipantList(string type, string restrictedProcessList, string allLabel, string processName, string version)
        {
            Hashtable parameters = new Hashtable();
            string sql = type == "1"
                ? "SELECT DISTINCT PA.NAME FROM WFPARTICIPANT PA, WFPROCESS_PARTICIPANT PP, WFPROCESS P WHERE PA.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=P.ID_PROCESS"
                : "SELECT DISTINCT PA.NAME FROM WFPARTICIPANT PA, WFACTIVITY A, WFPROCESS P WHERE PA.ID_PARTICIPANT=A.ID_PARTICIPANT AND A.ID_PROCESS=P.ID_PROCESS";
            // A process name equal to allLabel counts as no process chosen, so the restricted
            // list, when there is one, applies instead.
            if (!string.IsNullOrEmpty(processName) && processName != allLabel)
            {
                sql += " AND P.NAME=@NAME";
                parameters["@NAME"] = processName;
                int number;
                // A version that is not an integer, such as "ALL", keeps every version of that
                // name.
                if (int.TryParse(version, out number))
                {
                    sql += " AND P.VERSION=@VERSION";
                    parameters["@VERSION"] = number;
                }
            }
            else if (!string.IsNullOrEmpty(restrictedProcessList))
                sql += " AND P.ID_PROCESS IN (" + IdList(restrictedProcessList) + ")";
            // DISTINCT gives one row per name, and each name is both the key and the value of its
            // entry.
            KeyedList participants = new KeyedList();
            foreach (DataRow row in dataAccess.ExecuteQuery(sql + " ORDER BY PA.NAME", parameters, "WFPARTICIPANT").Tables[0].Rows)
                participants.Add(Convert.ToString(row["NAME"]), Convert.ToString(row["NAME"]));
            return participants;
        }

        /// <summary>
        /// The name of the participant of an action; the given text for a system action.
        /// </summary>
        public string GetParticipantName(int processId, int activityId, string systemLabel)
        {
            // The left join keeps an action that has no participant, with a null NAME; that case
            // returns systemLabel. When no action matches, the result is an empty string.
            DataSet rows = dataAccess.ExecuteQuery("SELECT PA.NAME, A.ID_ACTIVITY_TYPE FROM WFACTIVITY A LEFT JOIN WFPARTICIPANT PA ON PA.ID_PARTICIPANT=A.ID_PARTICIPANT WHERE A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY",
                new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } }, "WFACTIVITY");
            if (rows.Tables[0].Rows.Count == 0)
                return string.Empty;
            DataRow row = rows.Tables[0].Rows[0];
            return row.IsNull("NAME") ? systemLabel : Convert.ToString(row["NAME"]);
        }

        /// <summary>
        /// The actions of a process (table ACTIVITIES): of the given version, or of all versions.
        /// </summary>
        public DataSet GetProcessActivities(string processName, int version)
        {
            Hashtable parameters = new Hashtable { { "@NAME", processName } };
            // Route actions are left out, and DISTINCT merges identical rows.
            string sql = "SELECT DISTINCT A.ID_PROCESS, A.ID_ACTIVITY, A.NAME, A.DESCRIPTION FROM WFACTIVITY A, WFPROCESS P WHERE A.ID_PROCESS=P.ID_PROCESS AND P.NAME=@NAME AND A.ID_ACTIVITY_TYPE<>'route'";
            // A version of 0 or less lists the actions of every version of the name.
            if (version > 0)
            {
                sql += " AND P.VERSION=@VERSION";
                parameters["@VERSION"] = version;
            }
            return dataAccess.ExecuteQuery(sql + " ORDER BY A.NAME", parameters, "ACTIVITIES");
        }

        /// <summary>
        /// The versions of a process (table Versions: ID_PROCESS, VERSION); test versions only
        /// for a process manager.
        /// </summary>
        public DataSet GetProcessVersionsFromName(string processName, bool withTestVersions)
        {
            // Without test versions only rows with TEST='N' are kept; rows come in version order.
            return dataAccess.ExecuteQuery("SELECT ID_PROCESS, VERSION, TEST FROM WFPROCESS WHERE NAME=@NAME" + (withTestVersions ? string.Empty : " AND TEST='N'") + " ORDER BY VERSION",
                new Hashtable { { "@NAME", processName } }, "Versions");
        }

        public DataSet GetProcessesNameFromList(string processIds, bool activeOnly, bool withTestVersions)
        {
            // One row per distinct name, ordered by name.
            return ProcessesFromList("SELECT DISTINCT P.NAME FROM WFPROCESS P", processIds, activeOnly, withTestVersions, "P.NAME");
        }

        /// <summary>
        /// The processes of the list, one row per name with the description of its newest version.
        /// </summary>
        public DataSet GetProcessesDescriptionFromList(string processIds, bool activeOnly, bool withTestVersions)
        {
            // The extra condition keeps, for each name, only the row with the highest version
            // among the listed ids. For example, ids 4 and 7, both named Leave with versions 1 and
            // 2, leave only the version 2 row.
            return ProcessesFromList("SELECT P.NAME, P.DESCRIPTION FROM WFPROCESS P", processIds, activeOnly, withTestVersions,
                " AND P.VERSION=(SELECT MAX(P2.VERSION) FROM WFPROCESS P2 WHERE P2.NAME=P.NAME AND P2.ID_PROCESS IN (" + IdList(processIds) + "))", "P.DESCRIPTION");
        }

        private DataSet ProcessesFromList(string select, string processIds, bool activeOnly, bool withTestVersions, string orderBy)
        {
            // Same query with no extra condition.
            return ProcessesFromList(select, processIds, activeOnly, withTestVersions, null, orderBy);
        }

        private DataSet ProcessesFromList(string select, string processIds, bool activeOnly, bool withTestVersions, string extraCondition, string orderBy)
        {
            // IdList turns the comma-separated ids into the IN list. The status, test and extra
            // conditions follow in that order, then the sort.
            string sql = select + " WHERE P.ID_PROCESS IN (" + IdList(processIds) + ")";
            // Active here means a status of ACTIVE or TEST.
            if (activeOnly)
                sql += " AND P.ID_PROCESS_STATUS IN ('ACTIVE','TEST')";
            if (!withTestVersions)
                sql += " AND P.TEST='N'";
            return dataAccess.ExecuteQuery(sql + (extraCondition ?? string.Empty) + " ORDER BY " + orderBy, null, "WFPROCESS");
        }

        /// <summary>
        /// The process data of a process (table RelevantData).
        /// </summary>
        public DataSet GetRelevantData(int processId)
        {
            // GetProcessData receives the condition on PR.ID_PROCESS together with its value.
            return GetProcessData(" AND PR.ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }, "RelevantData");
        }

        /// <summary>
        /// The common process data of the search form: the given names that are text, numeric or
        /// date data (table RelevantData).
        /// </summary>
        public DataSet GetCommonProcessDataListForSearch(List<string> dataNames)
        {
            Hashtable parameters = new Hashtable();
            // The names pass through ParameterList into the same table that GetProcessData then
            // receives. Only text, numeric and date data are kept.
            return GetProcessData(" AND R.NAME IN (" + ParameterList(parameters, "NAME", dataNames) + ") AND R.ID_DATATYPE IN ('TEXT','NUMERIC','DATETIME')", parameters, "RelevantData");
        }

        #endregion
    }
}
