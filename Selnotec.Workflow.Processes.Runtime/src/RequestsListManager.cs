/*
 * Builds and runs the SQL of the request lists, always naming the result table WFPROCESS_INST.
 * There are three sources. From joins requests to their process, FromWithValue also joins the
 * first value of each request's data so a list can sort on it, and UserRequestsQuery starts from
 * the access SQL that WorkflowUserIdentity produces. Each public method creates a fresh parameters
 * table and hands it to every clause builder before running with it. Page, Count, Where and
 * OrderBy are inherited.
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
    /// The requests list of the portal: requests (PI) with their process (WFPROCESS), in one
    /// table named WFPROCESS_INST.
    /// </summary>
    public class RequestsListManager : RuntimeListManager
    {
        #region Constants

        /// <summary>
        /// WFPROCESS.NAME is selected twice, as PROCESS_NAME and as PNAME. GetListOfRequest removes
        /// the PROCESS_NAME entry by its exact text, so that fragment must keep its leading space
        /// and trailing comma.
        /// </summary>
        private const string Columns =
            "PI.ID_PROCESS_INST, PI.ID_PROCESS, PI.NAME, PI.DESCRIPTION, PI.ID_STATE, PI.ID_SUBSTATE, PI.DATE_OPEN, PI.DATE_START, PI.DATE_LIMIT, PI.DATE_CLOSE," +
            " PI.ID_USER_REQUESTER, PI.ID_USER_REQUESTER_REAL, PI.ID_USER_ABORTED, PI.ID_PARENTPROCESS_INST, PI.ID_PARENTACTIVITY_INST, PI.TEST, WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.NAME AS PNAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION, WFPROCESS.VERSION";

        /// <summary>
        /// Ends inside the WHERE with a trailing space, so conditions starting with AND can follow
        /// directly.
        /// </summary>
        private const string From = "FROM WFPROCESS_INST PI, WFPROCESS WHERE PI.ID_PROCESS=WFPROCESS.ID_PROCESS ";

        /// <summary>
        /// The inner joins drop requests that have no first value for any data. A request appears
        /// once for each valued data unless the criteria narrow WFRELDATA.
        /// </summary>
        private const string FromWithValue = "FROM WFPROCESS_INST PI, WFPROCESS, WFPROCESS_INST_RELDATA PIR, WFRELDATA, WFDATASET_VALUE DV" +
            " WHERE PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST AND PIR.ID_RELDATA=WFRELDATA.ID_RELDATA AND DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1 AND PI.ID_PROCESS=WFPROCESS.ID_PROCESS ";

        #endregion

        #region Constructors

        public RequestsListManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public RequestsListManager(DataAccess dataAccess) : base(dataAccess) { }

        public RequestsListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Lists

        /// <summary>
        /// Appends the parts in order, all sharing one parameters table: the criteria from Where,
        /// then the state, then ViewerAccess. A null or empty state adds no state condition.
        /// </summary>
        private string FromWhere(FilterCriteriaCollection filters, string state, string sqlQueryForUserAccess, WorkflowUserIdentity viewer, Hashtable parameters)
        {
            string sql = From + Where(filters, parameters, "PI", "PI.DATE_LIMIT");
            if (!string.IsNullOrEmpty(state))
            {
                sql += " AND PI.ID_STATE=@STATE ";
                parameters["@STATE"] = state;
            }
            return sql + ViewerAccess(sqlQueryForUserAccess, viewer, parameters);
        }

        public int CountListOfRequest(FilterCriteriaCollection filters, string state, string sortBy, string order, bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            Hashtable parameters = new Hashtable();
            // Counts over the same clause that GetListOfRequest pages through.
            return Count(FromWhere(filters, state, sqlQueryForUserAccess, viewer, parameters), parameters);
        }

        /// <summary>
        /// The sort falls back to PI.DATE_OPEN and always ends with PI.ID_PROCESS_INST, so rows
        /// with equal sort values keep the same order across pages.
        /// </summary>
        public DataSet GetListOfRequest(FilterCriteriaCollection filters, string state, string sortBy, string order, int pageNumber, int pageSize,
            bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null)
        {
            Hashtable parameters = new Hashtable();
            // The web service names the process PNAME only (it renames PNAME to PROCESS_NAME).
            return Page(isWebServiceCall ? Columns.Replace(" WFPROCESS.NAME AS PROCESS_NAME,", string.Empty) : Columns, FromWhere(filters, state, sqlQueryForUserAccess, viewer, parameters), OrderBy(sortBy, order, "PI.DATE_OPEN") + ", PI.ID_PROCESS_INST",
                parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public int CountRequestListWithValue(FilterCriteriaCollection filters, string sortByDataType, string order)
        {
            Hashtable parameters = new Hashtable();
            // Uses the same FromWithValue clause and criteria as GetRequestListWithValue.
            return Count(FromWithValue + Where(filters, parameters, "PI", "PI.DATE_LIMIT"), parameters);
        }

        /// <summary>
        /// The list sorted on the value of the process data that the criteria name on
        /// WFRELDATA.NAME.
        /// </summary>
        public DataSet GetRequestListWithValue(FilterCriteriaCollection filters, string sortByDataType, string order, int pageNumber, int pageSize)
        {
            Hashtable parameters = new Hashtable();
            // The sort column is ActionsListManager.ValueColumn(sortByDataType), with
            // DV.VALUE_TEXT handed to OrderBy as the fallback and the request id as the
            // tie-breaker.
            return Page(Columns, FromWithValue + Where(filters, parameters, "PI", "PI.DATE_LIMIT"),
                OrderBy(ActionsListManager.ValueColumn(sortByDataType), order, "DV.VALUE_TEXT") + ", PI.ID_PROCESS_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public string GetSQLQueryForRequestIdOfMyRequests(FilterCriteriaCollection filters, out Hashtable parameters)
        {
            parameters = new Hashtable();
            // Returns only the id query, without state or viewer access, and hands its parameters
            // back through the out table. A caller that embeds this SQL must bind those parameters
            // too.
            return "SELECT PI.ID_PROCESS_INST " + From + Where(filters, parameters, "PI", "PI.DATE_LIMIT");
        }

        /// <summary>
        /// The requests the user may see (as member, or through every right when userAsMember is
        /// false), seen by the viewer, filtered by the criteria and by processList when given.
        /// </summary>
        public int CountRequests(WorkflowUserIdentity user, FilterCriteriaCollection filters, bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList)
        {
            Hashtable parameters = new Hashtable();
            // The user query is wrapped as the derived table T so Count can run over it. The
            // DISTINCT inside makes each request count once.
            return Count("FROM (" + UserRequestsQuery(user, filters, userAsMember, viewer, viewerAsMember, processList, parameters) + ") T", parameters);
        }

        public DataSet GetRequests(WorkflowUserIdentity user, FilterCriteriaCollection filters, string state, string sortBy, string order, int pageNumber, int pageSize,
            bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList)
        {
            Hashtable parameters = new Hashtable();
            string sql = UserRequestsQuery(user, filters, userAsMember, viewer, viewerAsMember, processList, parameters);
            // Unlike CountRequests, a state condition can be appended here, after the criteria.
            // The full statement then gets its ORDER BY here and goes straight to ExecuteQuery
            // rather than through Page.
            if (!string.IsNullOrEmpty(state))
            {
                sql += " AND PI.ID_STATE=@STATE ";
                parameters["@STATE"] = state;
            }
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + OrderBy(sortBy, order, "PI.DATE_OPEN") + ", PI.ID_PROCESS_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        private string UserRequestsQuery(WorkflowUserIdentity user, FilterCriteriaCollection filters, bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList, Hashtable parameters)
        {
            // The user and viewer values go into the shared table before the access SQL is built.
            AddUserParameters(parameters, user, viewer);
            // One column entry written as it is: DISTINCT, as a request can join several requester roles.
            string sql = user.GetRequestsSQLQueryWithUserAccess(new[] { "DISTINCT " + Columns }, false, userAsMember, viewer, viewerAsMember, processList);
            // processList is used twice: it is handed to GetRequestsSQLQueryWithUserAccess and,
            // when non-empty, added as a parameter list named from ID_PROCESS_LIST. Null or empty
            // adds no IN clause.
            if (processList != null && processList.Count > 0)
                sql += " AND PI.ID_PROCESS IN (" + ParameterList(parameters, "ID_PROCESS_LIST", processList) + ") ";
            // The criteria go last, so they have to fit after the access SQL's own conditions.
            return sql + Where(filters, parameters, "PI", "PI.DATE_LIMIT");
        }

        public int GetProcessId(int processInstanceId)
        {
            // -1 is the default handed to GetInt32FieldValue for the process id read.
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_PROCESS FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }), -1);
        }

        #endregion
    }
}
