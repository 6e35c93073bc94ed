/*
 * Finds the team's self-service actions: FromWhere builds one FROM/WHERE clause, and every count,
 * page and request-id query reuses it, so a count and its page filter the same rows. Each public
 * call creates a fresh parameters Hashtable. FromWhere, HashtableWhere and ViewerAccess fill it,
 * and Count or Page then runs the query with it. Rows are PULL actions the member can take through
 * participant mapping or per-instance mapping, narrowed in delegation mode and by process name.
 * The value variants also join one process data value and sort on it.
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
    /// The team's actions (self-service): actions of activities taken by any member of their
    /// participant (PULL), open ones still free to take (or taken too, when the portal shows
    /// them), in one table named WFPROCESS_INST whose action columns start with AI_.
    /// </summary>
    public class TeamListManager : RuntimeListManager
    {
        #region Constants

        /// <summary>
        /// Action columns take an AI_ prefix so they stay apart from the process columns;
        /// PROCESS_NAME and PNAME both carry WFPROCESS.NAME.
        /// </summary>
        private const string Columns =
            "AI.ID_PROCESS_INST AS AI_ID_PROCESS_INST, AI.ID_ACTIVITY_INST AS AI_ID_ACTIVITY_INST, AI.ID_PROCESS AS AI_ID_PROCESS, AI.ID_ACTIVITY AS AI_ID_ACTIVITY," +
            " AI.NAME AS AI_NAME, AI.DESCRIPTION AS AI_DESCRIPTION, AI.ID_STATE AS AI_ID_STATE, AI.ID_SUBSTATE AS AI_ID_SUBSTATE, AI.DATE_OPEN AS AI_DATE_OPEN," +
            " AI.DATE_ASSIGN AS AI_DATE_ASSIGN, AI.DATE_LIMIT AS AI_DATE_LIMIT, AI.DATE_CLOSE AS AI_DATE_CLOSE, AI.ID_USER_ASSIGNEE AS AI_ID_USER_ASSIGNEE," +
            " A.ID_APPLICATION, A.ID_PARTICIPANT, PI.ID_USER_REQUESTER, PI.TEST, WFPROCESS.NAME AS PROCESS_NAME, WFPROCESS.NAME AS PNAME, WFPROCESS.DESCRIPTION AS PDESCRIPTION";

        #endregion

        #region Constructors

        public TeamListManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public TeamListManager(DataAccess dataAccess) : base(dataAccess) { }

        /// <summary>
        /// With the distributed flag and two or more connection strings, the second pair is used.
        /// </summary>
        public TeamListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Lists

        /// <summary>
        /// The criteria name the member (ID_USER, ID_DIRECTORY); in delegation mode ID_USER is the
        /// delegator and, unless HAS_FULL_DELEGATION, only the participants delegated to
        /// ID_USER_DELEGATE count.
        /// </summary>
        internal static string FromWhere(bool isDelegationMode, string processName, Hashtable criteria, bool displayAssignedTeamAction, string valueDataName, Hashtable parameters)
        {
            parameters["@ID_USER"] = criteria["ID_USER"];
            // A missing directory becomes -1, so this parameter always has a value.
            parameters["@ID_DIRECTORY"] = criteria["ID_DIRECTORY"] ?? -1;
            string sql = ActionsListManager.From;
            if (valueDataName != null)
            {
                // string.Replace swaps every " WHERE " of the base clause, and the AND conditions
                // added after it need the replacement text to still lead into a WHERE; the data
                // name selects which value row is joined.
                sql = sql.Replace(" WHERE ", ActionsListManager.FromWithValue) + " AND WFRELDATA.NAME=@DATA_NAME ";
                parameters["@DATA_NAME"] = valueDataName;
            }
            // An activity without an assignment data item matches the participant's mapping by
            // user, directory or any group of the user. An activity with one matches only the
            // per-instance mapping for that user.
            sql += " AND A.ID_ASSIGN_TYPE='PULL' AND (" +
                   "(A.ID_RELDATA_ASSIGN IS NULL AND EXISTS (SELECT M.ID_PARTICIPANT FROM WFPARTICIPANT_MAPTO M WHERE M.ID_PARTICIPANT=A.ID_PARTICIPANT" +
                   " AND (M.ID_USER=@ID_USER OR M.ID_DIRECTORY=@ID_DIRECTORY OR M.ID_GROUP IN (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@ID_USER))))" +
                   " OR (A.ID_RELDATA_ASSIGN IS NOT NULL AND EXISTS (SELECT PAIM.ID_USER FROM WFACTIVITY_INST_MAPTO PAIM WHERE PAIM.ID_PROCESS_INST=AI.ID_PROCESS_INST" +
                   " AND PAIM.ID_ACTIVITY_INST=AI.ID_ACTIVITY_INST AND PAIM.ID_USER=@ID_USER))) ";
            // A missing HAS_FULL_DELEGATION counts as false, so in delegation mode only
            // participants that ID_USER delegated to ID_USER_DELEGATE remain.
            if (isDelegationMode && !Convert.ToBoolean(criteria["HAS_FULL_DELEGATION"] ?? false))
            {
                sql += " AND A.ID_PARTICIPANT IN (SELECT D.ID_PARTICIPANT FROM WFDELEGATE D WHERE D.ID_USER=@ID_USER AND D.ID_USER_DELEGATE=@ID_USER_DELEGATE) ";
                parameters["@ID_USER_DELEGATE"] = criteria["ID_USER_DELEGATE"];
            }
            if (!string.IsNullOrEmpty(processName))
            {
                sql += " AND WFPROCESS.NAME=@PROCESS_NAME ";
                parameters["@PROCESS_NAME"] = processName;
            }
            // Only the exact string "open" hides taken actions; HashtableWhere still adds
            // AI.ID_STATE=@H_ID_STATE for it.
            if ("open".Equals(criteria["ID_STATE"]) && !displayAssignedTeamAction)
                sql += " AND AI.ID_USER_ASSIGNEE IS NULL ";
            // The equality parameters HashtableWhere adds are named @H_..., so they do not clash
            // with the ones set above.
            return sql + HashtableWhere(criteria, parameters);
        }

        public int CountListOfTeam(bool isDelegationMode, string processName, string sortBy, string order, Hashtable criteria, bool displayAssignedTeamAction)
        {
            // sortBy and order do not reach the count query.
            return CountListOfTeam(isDelegationMode, processName, sortBy, order, criteria, null, null, displayAssignedTeamAction);
        }

        public int CountListOfTeam(bool isDelegationMode, string processName, string sortBy, string order, Hashtable criteria, string sqlQueryForUserAccess, WorkflowUserIdentity viewer, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // ViewerAccess adds nothing when either the access query or the viewer is missing;
            // otherwise it appends the query and sets @ID_VIEWER and @ID_VIEWER_DIRECTORY.
            return Count(FromWhere(isDelegationMode, processName, criteria, displayAssignedTeamAction, null, parameters) + ViewerAccess(sqlQueryForUserAccess, viewer, parameters), parameters);
        }

        public DataSet GetListOfTeam(int pageNumber, int pageSize, bool isDelegationMode, string processName, string sortBy, string order, Hashtable criteria, bool displayAssignedTeamAction)
        {
            return GetListOfTeam(pageNumber, pageSize, isDelegationMode, processName, sortBy, order, criteria, false, null, null, displayAssignedTeamAction);
        }

        public DataSet GetListOfTeam(int pageNumber, int pageSize, bool isDelegationMode, string processName, string sortBy, string order, Hashtable criteria, bool isWebServiceCall, bool displayAssignedTeamAction)
        {
            return GetListOfTeam(pageNumber, pageSize, isDelegationMode, processName, sortBy, order, criteria, isWebServiceCall, null, null, displayAssignedTeamAction);
        }

        public DataSet GetListOfTeam(int pageNumber, int pageSize, bool isDelegationMode, string processName, string sortBy, string order, Hashtable criteria, bool isWebServiceCall,
            string sqlQueryForUserAccess, WorkflowUserIdentity viewer, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // Example: sortBy "AI.DATE_LIMIT" with order "desc" gives "AI.DATE_LIMIT DESC,
            // AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", while a key with a space falls back to
            // "AI.DATE_OPEN ASC". The trailing ids keep the order fixed across pages.
            return Page(Columns, FromWhere(isDelegationMode, processName, criteria, displayAssignedTeamAction, null, parameters) + ViewerAccess(sqlQueryForUserAccess, viewer, parameters),
                OrderBy(sortBy, order, "AI.DATE_OPEN") + ", AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public int CountTeamListWithValue(string sortByDataType, string sortBy, string order, Hashtable criteria, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // Delegation mode follows from the presence of the ID_USER_DELEGATE key, and sortBy
            // joins the same data value as the page, so both see the same rows.
            return Count(FromWhere(criteria.ContainsKey("ID_USER_DELEGATE"), null, criteria, displayAssignedTeamAction, sortBy, parameters), parameters);
        }

        /// <summary>
        /// The list sorted on the value of the process data named by sortBy.
        /// </summary>
        public DataSet GetTeamListWithValue(int pageNumber, int pageSize, string sortByDataType, string sortBy, string order, Hashtable criteria, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // The sort column comes from ActionsListManager.ValueColumn for the data type; when
            // SortColumn rejects it, DV.VALUE_TEXT is used.
            return Page(Columns, FromWhere(criteria.ContainsKey("ID_USER_DELEGATE"), null, criteria, displayAssignedTeamAction, sortBy, parameters),
                OrderBy(ActionsListManager.ValueColumn(sortByDataType), order, "DV.VALUE_TEXT") + ", AI.ID_PROCESS_INST", parameters, "WFPROCESS_INST", pageNumber, pageSize);
        }

        public string GetSQLQueryForRequestIdOfMyTeamActions(bool isDelegationMode, string processName, Hashtable criteria, out Hashtable parameters, bool displayAssignedTeamAction)
        {
            parameters = new Hashtable();
            // The parameters come back through the out argument and must be passed along with this
            // SQL, which has no ORDER BY.
            return "SELECT AI.ID_PROCESS_INST " + FromWhere(isDelegationMode, processName, criteria, displayAssignedTeamAction, null, parameters);
        }

        /// <summary>
        /// The user's group ids, comma separated ("-1" for none).
        /// </summary>
        public string GetCurrentUserGroupsId(int userId)
        {
            string ids = JoinColumn(dataAccess.ExecuteQuery("SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER ORDER BY ID_GROUP", new Hashtable { { "@ID_USER", userId } }, "USERS_GROUPS").Tables[0], "ID_GROUP");
            // A user without groups gets "-1" rather than an empty string, the same value IdList
            // gives for none.
            return ids.Length == 0 ? "-1" : ids;
        }

        #endregion
    }
}
