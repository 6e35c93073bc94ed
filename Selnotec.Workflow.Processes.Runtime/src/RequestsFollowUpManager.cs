/*
 * Reads what a follow-up view shows for one request, a row of WFPROCESS_INST: the request with its
 * child requests, its process data with their first value, its action history, and its open
 * actions grouped by who may act on them. The request queries bind @ID_PROCESS_INST and run
 * through the inherited dataAccess. The to-do, to-assign and team queries share the
 * NextActionColumns select list and append their own FROM and WHERE, and Keyed turns any of their
 * DataSets into an id-to-name KeyedList. AssociatedData, IsRequestCancellable and UserInfos are
 * static and take a DataAccess, so other classes in the assembly can call them without an
 * instance.
 */
using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The follow-up form of one request: the request and its sub-requests, its data, its actions
    /// history and the actions that wait for the user.
    /// </summary>
    public class RequestsFollowUpManager : RuntimeListManager
    {
        #region Constructors

        public RequestsFollowUpManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public RequestsFollowUpManager(DataAccess dataAccess) : base(dataAccess) { }

        /// <summary>
        /// Hands the keyed provider names, the connection strings and the distributed-source flag
        /// to the base manager unchanged.
        /// </summary>
        public RequestsFollowUpManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Request

        /// <summary>
        /// The request (first row) and the requests it started, with their process and requester,
        /// table WFPROCESS_INST.
        /// </summary>
        public DataSet GetRequestWithSubProcess(int processInstanceId)
        {
            // The OR on ID_PARENTPROCESS_INST adds the direct children of the request. Ordering by
            // ID_PROCESS_INST puts the request first only while each child has a higher id than
            // its parent. The LEFT JOIN keeps requests whose requester has no USERS row, with null
            // name columns, while the INNER JOIN drops any request whose process row is absent.
            return dataAccess.ExecuteQuery("SELECT PI.*, P.NAME AS PROCESS_NAME, P.DESCRIPTION AS PDESCRIPTION, P.VERSION, P.ID_FOLDER, U.USERNAME, U.FIRSTNAME, U.LASTNAME" +
                " FROM WFPROCESS_INST PI INNER JOIN WFPROCESS P ON P.ID_PROCESS=PI.ID_PROCESS LEFT JOIN USERS U ON U.ID_USER=PI.ID_USER_REQUESTER" +
                " WHERE PI.ID_PROCESS_INST=@ID_PROCESS_INST OR PI.ID_PARENTPROCESS_INST=@ID_PROCESS_INST ORDER BY PI.ID_PROCESS_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFPROCESS_INST");
        }

        /// <summary>
        /// The open actions of the request that run a sub-request (table WFACTIVITY_INST).
        /// </summary>
        public DataSet GetCurrentSubRequests(int processInstanceId)
        {
            // Only open instances that carry a sub-request id are returned, which are the actions
            // still waiting on a child request. Closed ones are left out.
            return dataAccess.ExecuteQuery("SELECT AI.* FROM WFACTIVITY_INST AI WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_SUBPROCESS_INST IS NOT NULL AND AI.ID_STATE='open' ORDER BY AI.ID_ACTIVITY_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFACTIVITY_INST");
        }

        /// <summary>
        /// The request's data with their values (table WFRELDATA); criteria on R (WFRELDATA) and
        /// PR (WFPROCESS_RELDATA). sortColumns and the page are optional (null, 0).
        /// </summary>
        public DataSet GetAssociatedData(int processInstanceId, FilterCriteriaCollection filters, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            // Where receives this same table, already holding the request id, and AssociatedData
            // later runs with it. The filter alias is R.
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };
            return AssociatedData(dataAccess, Where(filters, parameters, "R", null), sortColumns, parameters, pageNumber, pageSize);
        }

        /// <summary>
        /// The request's data; hidden ones only for a super user.
        /// </summary>
        public DataSet GetAssociatedData(int processInstanceId, int processId, bool isSuperUser)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_PROCESS", processId } };
            // Builds the fixed conditions: PR.ID_PROCESS narrows WFPROCESS_RELDATA to the given
            // process, and non-super users also need PR.VISIBLE='Y'. Null sort columns and 0 for
            // page and size are passed, as the other overload's comment allows.
            return AssociatedData(dataAccess, " AND PR.ID_PROCESS=@ID_PROCESS " + (isSuperUser ? string.Empty : " AND PR.VISIBLE='Y' "), null, parameters, 0, 0);
        }

        internal static DataSet AssociatedData(DataAccess dataAccess, string conditions, KeyedList sortColumns, Hashtable parameters, int pageNumber, int pageSize)
        {
            // An empty result selects the default order PR.DISP_ORDER, R.NAME. Otherwise the built
            // text is appended directly after the WHERE, so it has to carry its own ORDER BY
            // keyword.
            string orderBy = dataAccess.BuildOrderByStatement(sortColumns);
            // Only the first value of each data set is joined (DV.NUM_VALUE=1), and the LEFT JOIN
            // keeps data with no value yet, with null value columns. WFPROCESS_RELDATA is matched
            // on both the request's process and the data id, so a data not declared on that
            // process is dropped.
            string sql = "SELECT PIR.ID_PROCESS_INST, PIR.ID_DATASET, PIR.DATALOCK, R.ID_RELDATA, R.NAME, R.DESCRIPTION, R.ID_DATATYPE, PR.ID_PROCESS, PR.VISIBLE, PR.READ_ONLY, PR.DISP_ORDER," +
                         " DV.NUM_VALUE, DV.VALUE_TEXT, DV.VALUE_NUMERIC, DV.VALUE_DATETIME, DV.VALUE_FILE_NAME, DV.VALUE_FILE_SIZE, DV.VALUE_FILE_CONTENTTYPE, DV.VALUE_FILE_DESCRIPTION, DV.VALUE_FILE_DATELASTMODIFIED" +
                         " FROM WFPROCESS_INST_RELDATA PIR INNER JOIN WFPROCESS_INST PI ON PI.ID_PROCESS_INST=PIR.ID_PROCESS_INST" +
                         " INNER JOIN WFRELDATA R ON R.ID_RELDATA=PIR.ID_RELDATA INNER JOIN WFPROCESS_RELDATA PR ON PR.ID_PROCESS=PI.ID_PROCESS AND PR.ID_RELDATA=PIR.ID_RELDATA" +
                         " LEFT JOIN WFDATASET_VALUE DV ON DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1" +
                         " WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST " + conditions;
            return dataAccess.ExecuteQuery(sql + (orderBy.Length == 0 ? " ORDER BY PR.DISP_ORDER, R.NAME" : orderBy), parameters, "WFRELDATA", pageNumber, pageSize);
        }

        #endregion

        #region Actions

        /// <summary>
        /// The actions of the request, newest first; the hidden ones only for a super user.
        /// </summary>
        public DataSet GetHistoryActions(int processInstanceId, bool isSuperUser, int pageNumber, int pageSize)
        {
            // The select list is ActionsListManager.Columns plus the assignee's names from the
            // LEFT JOIN on USERS. Ties on DATE_OPEN are broken by the instance id, so pages cut
            // the same rows from one call to the next.
            return dataAccess.ExecuteQuery("SELECT " + ActionsListManager.Columns + ", U.FIRSTNAME, U.LASTNAME " + HistoryFrom(isSuperUser) +
                " ORDER BY AI.DATE_OPEN DESC, AI.ID_ACTIVITY_INST DESC", new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFACTIVITY_INST", pageNumber, pageSize);
        }

        /// <summary>
        /// Counts over the same FROM and WHERE as GetHistoryActions, so for the same isSuperUser
        /// the total matches the paged list.
        /// </summary>
        public int CountHistoryActions(int processInstanceId, bool isSuperUser)
        {
            return Count(HistoryFrom(isSuperUser), new Hashtable { { "@ID_PROCESS_INST", processInstanceId } });
        }

        private static string HistoryFrom(bool isSuperUser)
        {
            return "FROM WFACTIVITY_INST AI INNER JOIN WFACTIVITY A ON AI.ID_PROCESS=A.ID_PROCESS AND AI.ID_ACTIVITY=A.ID_ACTIVITY" +
                   " INNER JOIN WFPROCESS_INST PI ON AI.ID_PROCESS_INST=PI.ID_PROCESS_INST INNER JOIN WFPROCESS ON PI.ID_PROCESS=WFPROCESS.ID_PROCESS" +
                   " LEFT JOIN USERS U ON U.ID_USER=AI.ID_USER_ASSIGNEE WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST " + (isSuperUser ? string.Empty : " AND A.VISIBLE='Y' ");
        }

        /// <summary>
        /// The open actions of the request assigned to the user: action id and name, oldest first.
        /// </summary>
        public KeyedList GetRequestNextActionsToDo(int userId, int processInstanceId)
        {
            // Only actions assigned directly to the user through ID_USER_ASSIGNEE count. The list
            // maps each activity instance id to its name, with an empty string given as the
            // fallback for NAME.
            DataSet rows = dataAccess.ExecuteQuery("SELECT ID_ACTIVITY_INST, NAME FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_USER_ASSIGNEE=@ID_USER AND ID_STATE='open' ORDER BY ID_ACTIVITY_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_USER", userId } }, "WFACTIVITY_INST");
            KeyedList actions = new KeyedList();
            foreach (DataRow row in rows.Tables[0].Rows)
                actions.Add(DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST"), DataAccess.GetStringFieldValue(row, "NAME", string.Empty));
            return actions;
        }

        /// <summary>
        /// Shared select list of the next-action queries. NAME comes back twice, once as
        /// ACTIVITY_NAME, and A.ID_PARTICIPANT needs every FROM appended to it to define the alias
        /// A.
        /// </summary>
        private const string NextActionColumns =
            "SELECT AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_PROCESS, AI.ID_ACTIVITY, AI.NAME, AI.NAME AS ACTIVITY_NAME, AI.DESCRIPTION, AI.DATE_OPEN, AI.DATE_LIMIT," +
            " AI.ID_USER_ASSIGNEE, A.ID_PARTICIPANT ";

        /// <summary>
        /// The open actions of the request assigned to the user (table WFACTIVITY_INST); in
        /// delegation mode only those of the given processes.
        /// </summary>
        public DataSet GetActionToDo(bool isDelegationMode, int processInstanceId, int userId, string processIds)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_USER", userId } };
            // In delegation mode the processes are limited to the processIds string run through
            // IdList. When the mode is off, processIds is not read.
            return dataAccess.ExecuteQuery(NextActionColumns + ActionsListManager.From + " AND AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_STATE='open' AND AI.ID_USER_ASSIGNEE=@ID_USER" +
                (isDelegationMode ? " AND AI.ID_PROCESS IN (" + IdList(processIds) + ")" : string.Empty) + " ORDER BY AI.ID_ACTIVITY_INST", parameters, "WFACTIVITY_INST");
        }

        /// <summary>
        /// The open actions of the request that the user is to assign (table WFACTIVITY_INST).
        /// </summary>
        public DataSet GetActionToAssign(bool isDelegationMode, int processInstanceId, int userId, string processIds)
        {
            Hashtable parameters = new Hashtable();
            // The criteria keys have no @ prefix, unlike query parameters. The empty parameters
            // table handed to FromWhere is the one the query later runs with. The coordinator flag
            // comes from IsCoordinator.
            string sql = AssignmentListManager.FromWhere(IsCoordinator(userId), null, new Hashtable { { "ID_USER", userId }, { "ID_STATE", "open" }, { "ID_PROCESS_INST", processInstanceId } }, null, parameters);
            return dataAccess.ExecuteQuery(NextActionColumns + sql + (isDelegationMode ? " AND AI.ID_PROCESS IN (" + IdList(processIds) + ")" : string.Empty) + " ORDER BY AI.ID_ACTIVITY_INST", parameters, "WFACTIVITY_INST");
        }

        public KeyedList GetRequestNextActionsToAssign(int userId, int processInstanceId)
        {
            // Runs GetActionToAssign with delegation mode off and reduces the result to an
            // id-to-name list.
            return Keyed(GetActionToAssign(false, processInstanceId, userId, null));
        }

        /// <summary>
        /// The open actions of the request that the user's team may take (table WFACTIVITY_INST).
        /// </summary>
        public DataSet GetTeamActionToDo(int processInstanceId, int userId, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // The user's ID_DIRECTORY is read first and added to the criteria, with -1 as the
            // default handed to GetInt32FieldValue.
            Hashtable criteria = new Hashtable { { "ID_USER", userId }, { "ID_STATE", "open" }, { "ID_PROCESS_INST", processInstanceId },
                { "ID_DIRECTORY", DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }), -1) } };
            // TeamListManager.FromWhere gets false as its first argument and
            // displayAssignedTeamAction unchanged, and it fills the same parameters table the
            // query runs with.
            return dataAccess.ExecuteQuery(NextActionColumns + TeamListManager.FromWhere(false, null, criteria, displayAssignedTeamAction, null, parameters) + " ORDER BY AI.ID_ACTIVITY_INST", parameters, "WFACTIVITY_INST");
        }

        public KeyedList GetRequestNextTeamActionsTodo(int userId, int processInstanceId, bool displayAssignedTeamAction)
        {
            return Keyed(GetTeamActionToDo(processInstanceId, userId, displayAssignedTeamAction));
        }

        /// <summary>
        /// The open actions of the request other than the listed ones ("1,2,"), table WFACTIVITY_INST.
        /// </summary>
        public DataSet GetOtherActionToDo(int processInstanceId, string shownActivityInstanceIds)
        {
            // Trailing commas are trimmed, so "1,2," becomes "1,2" before IdList. Null, empty or
            // all-comma input leaves an empty string, and then no NOT IN clause is added.
            string shown = (shownActivityInstanceIds ?? string.Empty).TrimEnd(',');
            // Route activities are excluded, and the open actions are not limited to any assignee.
            return dataAccess.ExecuteQuery(NextActionColumns + ActionsListManager.From + " AND AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_STATE='open' AND A.ID_ACTIVITY_TYPE<>'route'" +
                (shown.Length > 0 ? " AND AI.ID_ACTIVITY_INST NOT IN (" + IdList(shown) + ")" : string.Empty) + " ORDER BY AI.ID_ACTIVITY_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFACTIVITY_INST");
        }

        private bool IsCoordinator(int userId)
        {
            // The user is a coordinator when any WFPARTICIPANT_MAPTO row has COORDINATOR='Y' for
            // them. The check is not tied to this request or its process.
            return Count("FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }) > 0;
        }

        private static KeyedList Keyed(DataSet rows)
        {
            // Reads ID_ACTIVITY_INST and NAME from the first table, so it fits the DataSet of any
            // query built on NextActionColumns.
            KeyedList actions = new KeyedList();
            foreach (DataRow row in rows.Tables[0].Rows)
                actions.Add(DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST"), DataAccess.GetStringFieldValue(row, "NAME", string.Empty));
            return actions;
        }

        /// <summary>
        /// True when the system action started longer ago than the timeout (seconds) and is still
        /// open.
        /// </summary>
        public bool HasSystemActionTimedOut(int processInstanceId, int activityInstanceId, int timeout)
        {
            // The cut-off is the current UTC time minus timeout seconds, so DATE_START is compared
            // with a UTC instant. For example, with timeout 300 an open action counts as timed out
            // once it started more than 300 seconds ago. With timeout 0, any open action that
            // started before now counts.
            return Count("FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND ID_STATE='open' AND DATE_START<@DATE_TIMEOUT",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId }, { "@DATE_TIMEOUT", DateTime.UtcNow.AddSeconds(-timeout) } }) > 0;
        }

        #endregion

        #region Rules

        public bool IsRequestCancellable(int processInstanceId, int requesterId, int userId)
        {
            // Runs the static check with this manager's dataAccess.
            return IsRequestCancellable(dataAccess, processInstanceId, requesterId, userId);
        }

        /// <summary>
        /// The requester may cancel his open request.
        /// </summary>
        internal static bool IsRequestCancellable(DataAccess dataAccess, int processInstanceId, int requesterId, int userId)
        {
            // requesterId == userId is tested first and short-circuits, so no query runs for
            // another user. The count then confirms in the database that the request is open and
            // that userId is its requester. A count of 0, or the fallback 0, gives false.
            return requesterId == userId && DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT COUNT(*) FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_USER_REQUESTER=@ID_USER AND ID_STATE='open'",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_USER", userId } }), 0) > 0;
        }

        public DataSet GetUserInfosFromId(int userId)
        {
            return UserInfos(dataAccess, userId);
        }

        internal static DataSet UserInfos(DataAccess dataAccess, int userId)
        {
            // Returns the selected columns of one USERS row in a table named USERS.
            return dataAccess.ExecuteQuery("SELECT ID_USER, USERNAME, FIRSTNAME, LASTNAME, EMAIL, PHONE, MOBILE, JOBTITLE, DEPARTMENT, COMPANY, OFFICE, ID_DIRECTORY, ACTIVE, ARCHIVE FROM USERS WHERE ID_USER=@ID_USER",
                new Hashtable { { "@ID_USER", userId } }, "USERS");
        }

        #endregion
    }
}
