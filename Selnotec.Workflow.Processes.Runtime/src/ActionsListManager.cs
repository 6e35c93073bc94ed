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
    /// The actions list of the portal ("my actions"): actions (AI) with their activity (A),
    /// request (PI) and process (WFPROCESS), in one table named WFPROCESS_INST.
    /// </summary>
    public class ActionsListManager : RuntimeListManager
    {
        #region Constants

        internal const string Columns =
            "AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_PROCESS, AI.ID_ACTIVITY, AI.NAME, AI.DESCRIPTION, AI.NAME AS ACTIVITY_NAME, AI.DESCRIPTION AS ACTIVITY_DESCRIPTION," +
            " AI.ID_STATE, AI.ID_SUBSTATE, AI.DATE_OPEN, AI.DATE_START, AI.DATE_ASSIGN, AI.DATE_LIMIT, AI.DATE_CLOSE, AI.ID_USER_ASSIGNEE, AI.ID_USER_ASSIGNED_BY," +
            " A.ID_APPLICATION, A.ID_PARTICIPANT, A.ID_ASSIGN_TYPE, A.ID_ACTIVITY_TYPE, PI.ID_USER_REQUESTER, PI.TEST, PI.DATE_OPEN AS PI_DATE_OPEN," +
            " WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.NAME AS PNAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION, WFPROCESS.VERSION";

        internal const string From =
            "FROM WFACTIVITY_INST AI, WFACTIVITY A, WFPROCESS_INST PI, WFPROCESS" +
            " WHERE AI.ID_PROCESS=A.ID_PROCESS AND AI.ID_ACTIVITY=A.ID_ACTIVITY AND AI.ID_PROCESS_INST=PI.ID_PROCESS_INST AND PI.ID_PROCESS=WFPROCESS.ID_PROCESS ";

        /// <summary>
        /// The value of one process data of the request, to sort on (the criteria name it on
        /// WFRELDATA.NAME).
        /// </summary>
        internal const string FromWithValue =
            ", WFPROCESS_INST_RELDATA PIR, WFRELDATA, WFDATASET_VALUE DV" +
            " WHERE PIR.ID_PROCESS_INST=PI.ID_PROCESS_INST AND PIR.ID_RELDATA=WFRELDATA.ID_RELDATA AND DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1 AND ";

        #endregion

        #region Constructors

        public ActionsListManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ActionsListManager(DataAccess dataAccess) : base(dataAccess) { }

        public ActionsListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Lists

        /// <summary>
        /// The FROM and WHERE of the list: the criteria, the state (open or closed, empty for
        /// every state) and the viewer's access sub-query.
        /// </summary>
        private string FromWhere(FilterCriteriaCollection filters, string state, string sqlQueryForUserAccess, WorkflowUserIdentity viewer, Hashtable parameters)
        {
            string sql = From + Where(filters, parameters, "A", "AI.DATE_LIMIT");
            if (!string.IsNullOrEmpty(state))
            {
                sql += " AND AI.ID_STATE=@STATE ";
                parameters["@STATE"] = state;
            }
            return sql + ViewerAccess(sqlQueryForUserAccess, viewer, parameters);
        }

        public int CountListOfAction(FilterCriteriaCollection filters, string state, string sortBy, string order, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null, bool isByRequest = false)
        {
            Hashtable parameters = new Hashtable();
            return Count(FromWhere(filters, state, sqlQueryForUserAccess, viewer, parameters), parameters);
        }

        /// <summary>
        /// One page of the list (pageNumber from 1; 0 for every row). The actions of one request
        /// (isByRequest) keep their creation order under the sort.
        /// </summary>
        public DataSet GetListOfActions(FilterCriteriaCollection filters, string state, string sortBy, string order, int pageNumber, int pageSize,
            bool isWebServiceCall = false, string sqlQueryForUserAccess = null, WorkflowUserIdentity viewer = null, bool isByRequest = false)
        {
            Hashtable parameters = new Hashtable();
            string orderBy = OrderBy(sortBy, order, "AI.DATE_OPEN") + (isByRequest ? ", AI.ID_ACTIVITY_INST" : ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST");
            return Page(Columns, FromWhere(filters, state, sqlQueryForUserAccess, viewer, parameters), orderBy, parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public int CountActionListWithValue(FilterCriteriaCollection filters, string sortByDataType, string order)
        {
            Hashtable parameters = new Hashtable();
            return Count(From.Replace(" WHERE ", FromWithValue) + Where(filters, parameters, "A", "AI.DATE_LIMIT"), parameters);
        }

        /// <summary>
        /// The list sorted on the value of the process data named in the criteria, whose type
        /// (TEXT, NUMERIC, DATETIME, FILE) says which value column to sort on.
        /// </summary>
        public DataSet GetActionsListWithValue(FilterCriteriaCollection filters, string sortByDataType, string order, int pageNumber, int pageSize)
        {
            Hashtable parameters = new Hashtable();
            return Page(Columns, From.Replace(" WHERE ", FromWithValue) + Where(filters, parameters, "A", "AI.DATE_LIMIT"),
                OrderBy(ValueColumn(sortByDataType), order, "DV.VALUE_TEXT") + ", AI.ID_PROCESS_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        internal static string ValueColumn(string dataType)
        {
            switch ((dataType ?? string.Empty).ToUpperInvariant())
            {
                case "NUMERIC": return "DV.VALUE_NUMERIC";
                case "DATETIME": return "DV.VALUE_DATETIME";
                case "FILE": return "DV.VALUE_FILE_NAME";
                default: return "DV.VALUE_TEXT";
            }
        }

        /// <summary>
        /// The request ids of the list, as a sub-query whose values are in parameters.
        /// </summary>
        public string GetSQLQueryForRequestIdOfMyActions(FilterCriteriaCollection filters, out Hashtable parameters)
        {
            parameters = new Hashtable();
            return "SELECT AI.ID_PROCESS_INST " + From + Where(filters, parameters, "A", "AI.DATE_LIMIT");
        }

        /// <summary>
        /// The actions the user may see (as member, or through every right when userAsMember is
        /// false), seen by the viewer, filtered by the criteria and by processList when given.
        /// </summary>
        public int CountActions(WorkflowUserIdentity user, FilterCriteriaCollection filters, bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList)
        {
            Hashtable parameters = new Hashtable();
            return Count("FROM (" + UserActionsQuery(user, filters, userAsMember, viewer, viewerAsMember, processList, parameters) + ") T", parameters);
        }

        public DataSet GetActions(WorkflowUserIdentity user, FilterCriteriaCollection filters, string state, string sortBy, string order, int pageNumber, int pageSize,
            bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList)
        {
            Hashtable parameters = new Hashtable();
            string sql = UserActionsQuery(user, filters, userAsMember, viewer, viewerAsMember, processList, parameters);
            if (!string.IsNullOrEmpty(state))
            {
                sql += " AND AI.ID_STATE=@STATE ";
                parameters["@STATE"] = state;
            }
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + OrderBy(sortBy, order, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        private string UserActionsQuery(WorkflowUserIdentity user, FilterCriteriaCollection filters, bool userAsMember, WorkflowUserIdentity viewer, bool viewerAsMember, List<int> processList, Hashtable parameters)
        {
            AddUserParameters(parameters, user, viewer);
            // One column entry written as it is: DISTINCT, as a request can join several requester roles.
            string sql = user.GetRequestsSQLQueryWithUserAccess(new[] { "DISTINCT " + Columns }, true, userAsMember, viewer, viewerAsMember, processList);
            if (processList != null && processList.Count > 0)
                sql += " AND PI.ID_PROCESS IN (" + ParameterList(parameters, "ID_PROCESS_LIST", processList) + ") ";
            return sql + Where(filters, parameters, "A", "AI.DATE_LIMIT");
        }

        #endregion

        #region Delegation

        /// <summary>
        /// A sub-query of the participants whose actions the delegator handed to the delegate:
        /// only the delegations in force when currentDelegationsOnly, else every one.
        /// </summary>
        public string GetUserParticipantsSqlQuery(bool currentDelegationsOnly, WorkflowUserIdentity currentUser, WorkflowUserIdentity delegatedUser)
        {
            return "SELECT ID_PARTICIPANT FROM WFDELEGATE WHERE ID_PARTICIPANT IS NOT NULL" +
                   " AND ID_USER=" + delegatedUser.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   " AND ID_USER_DELEGATE=" + currentUser.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   (currentDelegationsOnly ? " AND ((DATE_BEGIN IS NULL AND DATE_END IS NULL) OR (DATE_BEGIN<=GETUTCDATE() AND DATE_END>=GETUTCDATE()))" : string.Empty);
        }

        #endregion
    }
}
