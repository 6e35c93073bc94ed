/*
 * Builds SQL for the portal's home page and header, and stores the user's home popup views and own
 * settings. The private builders each return a FROM/WHERE fragment and write its values into the
 * Hashtable they are given. Each public counter passes that pair to Count, each list passes it to
 * HomeList, and each GetSQLQueryFor method puts "SELECT ... ID_PROCESS_INST" in front of it and
 * hands the same Hashtable back through its out parameter. Every public method makes a new
 * Hashtable, because the builders set keys such as @ID_USER and @NOW on whatever table they get.
 * SaveUserSettings runs its updates in a fixed order and returns the code of the first step that
 * fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The portal's home page and feed: the counters of the user's requests and actions, and the
    /// processes the user may start.
    /// </summary>
    /// <remarks>
    /// The counters take the user and, in delegation mode, the delegate (the same user otherwise);
    /// processIds and categoryProcessIds are comma-separated process ids, "-1" for no filter.
    /// </remarks>
    public class PortalsManager : RuntimeListManager
    {
        #region Constants

        /// <summary>
        /// PNAME and PDESCRIPTION rename the process's columns so they do not collide with the
        /// request's own NAME and DESCRIPTION in the same row.
        /// </summary>
        private const string RequestColumns =
            "PI.ID_PROCESS_INST, PI.ID_PROCESS, PI.NAME, PI.DESCRIPTION, PI.ID_STATE, PI.ID_SUBSTATE, PI.DATE_OPEN, PI.DATE_LIMIT, PI.DATE_CLOSE, PI.TEST," +
            " P.NAME AS PNAME, P.DESCRIPTION AS PDESCRIPTION, P.VERSION";

        /// <summary>
        /// The string ends inside the WHERE clause, so every fragment appended to it must begin
        /// with " AND".
        /// </summary>
        private const string RequestFrom = "FROM WFPROCESS_INST PI, WFPROCESS P WHERE PI.ID_PROCESS=P.ID_PROCESS";

        #endregion

        #region Types

        /// <summary>
        /// The outcome of saving the user's settings (language, time zone, password).
        /// </summary>
        public enum SaveUserSettingsReturnCode
        {
            /// <summary>
            /// SaveUserSettings returns these as plain ints, so a caller compares its result with
            /// the cast value.
            /// </summary>
            Success = 0,
            ErrorUpdatingLanguage = 1,
            ErrorUpdatingTimezone = 2,
            ErrorVerifyingOldPassword = 3,
            ErrorCreatingNewPassword = 4,
            OutdatedPassword = 5,
            NewPasswordIsTooShort = 6
        }

        #endregion

        #region Constructors

        public PortalsManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public PortalsManager(DataAccess dataAccess) : base(dataAccess) { }

        public PortalsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Filters

        /// <summary>
        /// The ids of every version of the named processes (comma separated names), empty when none.
        /// </summary>
        public string GetProcessIdToFilter(string processNames)
        {
            // Every version of a process shares its NAME, so matching by name returns the ids of
            // all versions; the names are bound as parameters and are never spliced into the SQL
            // text.
            Hashtable parameters = new Hashtable();
            return JoinColumn(dataAccess.ExecuteQuery("SELECT ID_PROCESS FROM WFPROCESS WHERE NAME IN (" + ParameterList(parameters, "NAME", Names(processNames)) + ") ORDER BY ID_PROCESS",
                parameters, "WFPROCESS").Tables[0], "ID_PROCESS");
        }

        /// <summary>
        /// The ids of the categories of the given names (comma separated, quoted or not), empty when
        /// none.
        /// </summary>
        public string GetCategoryIdToFilter(string categoryNames)
        {
            Hashtable parameters = new Hashtable();
            // The query is the same as the process one, but it reads WFCATEGORY, so each name
            // matches at most the categories that carry it.
            return JoinColumn(dataAccess.ExecuteQuery("SELECT ID_CATEGORY FROM WFCATEGORY WHERE NAME IN (" + ParameterList(parameters, "NAME", Names(categoryNames)) + ") ORDER BY ID_CATEGORY",
                parameters, "WFCATEGORY").Tables[0], "ID_CATEGORY");
        }

        /// <summary>
        /// The ids of the processes of the categories of the given names, empty when none.
        /// </summary>
        public string GetProcessesIdsAttachToCategoriesNames(string categoryNames)
        {
            Hashtable parameters = new Hashtable();
            // DISTINCT keeps a process that belongs to two of the named categories from being
            // listed twice.
            return JoinColumn(dataAccess.ExecuteQuery("SELECT DISTINCT PC.ID_PROCESS FROM WFPROCESS_CATEGORY PC, WFCATEGORY C WHERE PC.ID_CATEGORY=C.ID_CATEGORY AND C.NAME IN (" +
                ParameterList(parameters, "NAME", Names(categoryNames)) + ") ORDER BY PC.ID_PROCESS", parameters, "WFPROCESS_CATEGORY").Tables[0], "ID_PROCESS");
        }

        /// <summary>
        /// Splits a comma-separated list of names, trims each one and removes one pair of enclosing
        /// single quotes, turning a doubled quote inside into a single one. Example: "Sales,
        /// 'O''Brien' ,,'x'" gives Sales, O'Brien and x, and the empty entry is dropped. The split
        /// happens before unquoting, so a quoted name that contains a comma comes out as two names.
        /// </summary>
        private static List<string> Names(string names)
        {
            List<string> result = new List<string>();
            foreach (string name in (names ?? string.Empty).Split(','))
            {
                string trimmed = name.Trim();
                // The Length > 1 test keeps a lone "'" from being cut down to nothing; it is kept
                // as a one-character name.
                if (trimmed.Length > 1 && trimmed.StartsWith("'") && trimmed.EndsWith("'"))
                    trimmed = trimmed.Substring(1, trimmed.Length - 2).Replace("''", "'");
                if (trimmed.Length > 0)
                    result.Add(trimmed);
            }
            return result;
        }

        /// <summary>
        /// " AND column IN (ids)"; nothing for "-1" (no filter), no row for an empty list.
        /// </summary>
        private static string ProcessFilter(string processIds, string column)
        {
            // Only the exact string "-1" or null turns the filter off. An empty string still adds
            // an IN clause, and its ids go through IdList rather than being bound as parameters.
            return processIds == "-1" || processIds == null ? string.Empty : " AND " + column + " IN (" + IdList(processIds) + ") ";
        }

        private static string Filters(string processIds, string categoryProcessIds, string column, bool overdueOnly, string dateLimitColumn, Hashtable parameters)
        {
            // @NOW is set on every call, even when overdueOnly is false and the SQL never uses it.
            // Requests are compared with UTC time, so DATE_LIMIT is expected to be stored in UTC.
            parameters["@NOW"] = DateTime.UtcNow;
            // The process filter and the category filter are both applied to the same column. A
            // category filter is therefore a list of process ids, and a row must appear in both
            // lists.
            return ProcessFilter(processIds, column) + ProcessFilter(categoryProcessIds, column) + (overdueOnly ? " AND " + dateLimitColumn + "<@NOW " : string.Empty);
        }

        /// <summary>
        /// In delegation mode, test requests are left out and only the delegated processes count
        /// (all of them for a full delegation).
        /// </summary>
        private static string Delegation(bool isDelegationMode, int userId, int delegateUserId, string column, Hashtable parameters)
        {
            // Outside delegation mode nothing is added and no delegation parameters are set.
            if (!isDelegationMode)
                return string.Empty;
            parameters["@ID_USER_DELEGATOR"] = userId;
            parameters["@ID_USER_DELEGATE"] = delegateUserId;
            // A WFDELEGATE row with a null ID_PROCESS covers every process; otherwise it must
            // match the row's own process column. The check does not look at DATE_BEGIN or
            // DATE_END, unlike GetUserDelegators.
            return " AND PI.TEST<>'Y' AND EXISTS (SELECT D.ID_DELEGATE FROM WFDELEGATE D WHERE D.ID_USER=@ID_USER_DELEGATOR AND D.ID_USER_DELEGATE=@ID_USER_DELEGATE" +
                   " AND (D.ID_PROCESS IS NULL OR D.ID_PROCESS=" + column + ")) ";
        }

        #endregion

        #region Counters

        /// <summary>
        /// The user's open requests (overdue ones only when asked).
        /// </summary>
        public int CountProcessInstances(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            return Count(RequestsInProgress(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, overdueOnly, parameters), parameters);
        }

        /// <summary>
        /// The user is matched as the requester, whether or not delegation mode is on. In
        /// delegation mode the caller passes the delegator as userId, and the EXISTS check then
        /// confirms that delegateUserId holds a matching delegation.
        /// </summary>
        private static string RequestsInProgress(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly, Hashtable parameters)
        {
            parameters["@ID_USER"] = userId;
            // State values are compared as lowercase literals: 'open' here and 'closed' in the
            // fragment below.
            return RequestFrom + " AND PI.ID_USER_REQUESTER=@ID_USER AND PI.ID_STATE='open' " +
                Filters(processIds, categoryProcessIds, "PI.ID_PROCESS", overdueOnly, "PI.DATE_LIMIT", parameters) + Delegation(isDelegationMode, userId, delegateUserId, "PI.ID_PROCESS", parameters);
        }

        /// <summary>
        /// The user's requests closed since the last visit (closed after their time limit only,
        /// when asked).
        /// </summary>
        public int CountLastVisitRequest(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, DateTime lastVisitDate, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            return Count(RequestsClosedSinceLastVisit(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, lastVisitDate, overdueOnly, parameters), parameters);
        }

        private static string RequestsClosedSinceLastVisit(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, DateTime lastVisitDate, bool overdueOnly, Hashtable parameters)
        {
            parameters["@ID_USER"] = userId;
            // The date is compared with >=, so a request closed at exactly the last visit time is
            // counted.
            parameters["@DATE_LAST_VISIT"] = lastVisitDate;
            return RequestFrom + " AND PI.ID_USER_REQUESTER=@ID_USER AND PI.ID_STATE='closed' AND PI.DATE_CLOSE>=@DATE_LAST_VISIT " +
                Filters(processIds, categoryProcessIds, "PI.ID_PROCESS", false, null, parameters) + (overdueOnly ? " AND PI.DATE_CLOSE>PI.DATE_LIMIT " : string.Empty) +
                Delegation(isDelegationMode, userId, delegateUserId, "PI.ID_PROCESS", parameters);
        }

        /// <summary>
        /// The open actions assigned to the user.
        /// </summary>
        public int CountActionsToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            return Count(ActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, overdueOnly, parameters), parameters);
        }

        private static string ActionsToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly, Hashtable parameters)
        {
            parameters["@ID_USER"] = userId;
            // This relies on ActionsListManager.From exposing the aliases AI and PI. The
            // delegation and follow-up fragments use PI.TEST and PI.ID_PROCESS.
            return ActionsListManager.From + " AND AI.ID_USER_ASSIGNEE=@ID_USER AND AI.ID_STATE='open' " +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + Delegation(isDelegationMode, userId, delegateUserId, "AI.ID_PROCESS", parameters);
        }

        /// <summary>
        /// The open actions the user's team may take.
        /// </summary>
        public int CountTeamActionToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, int directoryId, bool overdueOnly, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            return Count(TeamActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, directoryId, overdueOnly, displayAssignedTeamAction, parameters), parameters);
        }

        private static string TeamActionsToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, int directoryId, bool overdueOnly, bool displayAssignedTeamAction, Hashtable parameters)
        {
            // The keys carry no "@" prefix; TeamListManager.FromWhere receives them as criteria.
            // Only the test-request exclusion is added here for delegation mode, and the delegate
            // id goes through the criteria.
            Hashtable criteria = new Hashtable { { "ID_USER", userId }, { "ID_DIRECTORY", directoryId }, { "ID_STATE", "open" }, { "ID_USER_DELEGATE", delegateUserId } };
            return TeamListManager.FromWhere(isDelegationMode, null, criteria, displayAssignedTeamAction, null, parameters) +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + (isDelegationMode ? " AND PI.TEST<>'Y' " : string.Empty);
        }

        /// <summary>
        /// The open actions the user has to assign; delegatedProcessIds limits them ("-1" for no
        /// limit).
        /// </summary>
        public int CountActionToAssign(bool isDelegationMode, string processIds, string categoryProcessIds, bool isCoordinator, int userId, string delegatedProcessIds, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            return Count(ActionsToAssign(isDelegationMode, processIds, categoryProcessIds, isCoordinator, userId, delegatedProcessIds, overdueOnly, parameters), parameters);
        }

        private static string ActionsToAssign(bool isDelegationMode, string processIds, string categoryProcessIds, bool isCoordinator, int userId, string delegatedProcessIds, bool overdueOnly, Hashtable parameters)
        {
            Hashtable criteria = new Hashtable { { "ID_USER", userId }, { "ID_STATE", "open" } };
            // Instead of the WFDELEGATE check, delegatedProcessIds narrows the actions to the
            // delegated processes. "-1" or null means no narrowing, as with the other
            // ProcessFilter calls.
            return AssignmentListManager.FromWhere(isCoordinator, null, criteria, null, parameters) + ProcessFilter(delegatedProcessIds, "AI.ID_PROCESS") +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + (isDelegationMode ? " AND PI.TEST<>'Y' " : string.Empty);
        }

        /// <summary>
        /// The open requests the user follows: all of them for an administrator, else those of the
        /// processes the user manages or supervises (within a limited supervisor's scope).
        /// </summary>
        public int CountFollowUpProcessInstances(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly, WorkflowUserIdentity user, Settings settings)
        {
            Hashtable parameters = new Hashtable();
            // The userId, delegateUserId, isDelegationMode and settings arguments are not read
            // here; only the user identity decides which requests are followed.
            return Count("FROM WFPROCESS_INST PI WHERE PI.ID_STATE='open' " + FollowedRequests(user) +
                Filters(processIds, categoryProcessIds, "PI.ID_PROCESS", overdueOnly, "PI.DATE_LIMIT", parameters), parameters);
        }

        /// <summary>
        /// The open actions of the requests the user follows.
        /// </summary>
        public int CountFollowUpActionInstances(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly, WorkflowUserIdentity user, Settings settings)
        {
            Hashtable parameters = new Hashtable();
            return Count(ActionsListManager.From + " AND AI.ID_STATE='open' " + FollowedRequests(user) +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters), parameters);
        }

        /// <summary>
        /// For a non-administrator, the ids of processes the user manages and supervises are joined
        /// into one IN list. A process held in both roles appears twice, and IN ignores the repeat.
        /// </summary>
        private static string FollowedRequests(WorkflowUserIdentity user)
        {
            if (user.IsAdministrator)
                return string.Empty;
            List<object> processes = new List<object>();
            foreach (object processId in user.ProcessesAsManager.Keys) processes.Add(processId);
            foreach (object processId in user.ProcessesAsSupervisor.Keys) processes.Add(processId);
            string sql = " AND PI.ID_PROCESS IN (" + IdList(StringsHelper.Join(",", processes)) + ") ";
            // Only a supervisor with limited access rights gets the extra sub-query. It is called
            // with an empty id list and used only when it returns text, which narrows the requests
            // to that user's scope.
            string superUsersQuery = user.IsProcessSupervisorWithLimitedAccessRight ? user.GetRequestsForSuperUsersSQLQuery("PI", new List<int>()) : string.Empty;
            return sql + (string.IsNullOrEmpty(superUsersQuery) ? string.Empty : " AND PI.ID_PROCESS_INST IN (" + superUsersQuery + ") ");
        }

        /// <summary>
        /// True when the user is a coordinator of the participant (of any participant for -1).
        /// </summary>
        public bool IsCoordinator(int userId, int participantId)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", userId }, { "@ID_PARTICIPANT", participantId } };
            // @ID_PARTICIPANT is always bound but only appears in the SQL when participantId is
            // not -1. A count above zero means at least one COORDINATOR='Y' mapping exists.
            return Count("FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@ID_USER" + (participantId == -1 ? string.Empty : " AND ID_PARTICIPANT=@ID_PARTICIPANT"), parameters) > 0;
        }

        #endregion

        #region Home page lists

        /// <summary>
        /// The home page's lists, in the order they were opened, and their request ids as a
        /// sub-query with its values (to read the requests' process data).
        /// </summary>
        private DataSet HomeList(string columns, string fromWhere, string orderBy, Hashtable parameters, string tableName)
        {
            // fromWhere must begin with FROM and orderBy must not be empty, since both are joined
            // to the SQL with only a space and " ORDER BY ".
            return dataAccess.ExecuteQuery("SELECT " + columns + " " + fromWhere + " ORDER BY " + orderBy, parameters, tableName);
        }

        public DataSet GetProcessInstances(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId)
        {
            Hashtable parameters = new Hashtable();
            // The list uses the same fragment as CountProcessInstances with overdueOnly false, so
            // the number of rows matches the unfiltered count.
            return HomeList(RequestColumns, RequestsInProgress(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, false, parameters), "PI.DATE_OPEN, PI.ID_PROCESS_INST", parameters, "PROCESS_INST");
        }

        public string GetSQLQueryForRequestIdOfMyRequestsInProgress(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, out Hashtable parameters)
        {
            parameters = new Hashtable();
            // The returned text only works together with the out parameters. It can be used as the
            // EXISTS_PROCESS_DATA criterion of Helper.GetRequestData if these parameters are
            // merged into the ones passed there.
            return "SELECT PI.ID_PROCESS_INST " + RequestsInProgress(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, false, parameters);
        }

        public DataSet GetLastVisitRequestDataSet(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, DateTime lastVisitDate)
        {
            Hashtable parameters = new Hashtable();
            // Rows are sorted by close date, oldest first; the request id breaks ties so the order
            // is stable.
            return HomeList(RequestColumns, RequestsClosedSinceLastVisit(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, lastVisitDate, false, parameters),
                "PI.DATE_CLOSE, PI.ID_PROCESS_INST", parameters, "LAST_VISIT");
        }

        public string GetSQLQueryForRequestIdOfMyRequestsClosedSinceLastVisit(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, DateTime lastVisitDate, out Hashtable parameters)
        {
            parameters = new Hashtable();
            return "SELECT PI.ID_PROCESS_INST " + RequestsClosedSinceLastVisit(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, lastVisitDate, false, parameters);
        }

        public DataSet GetActionTodoDataSet(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId)
        {
            Hashtable parameters = new Hashtable();
            // Actions use ActionsListManager's column list, so these rows have the same shape as
            // its lists.
            return HomeList(ActionsListManager.Columns, ActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, false, parameters), ActionOrder, parameters, "ACTION_TODO");
        }

        public string GetSQLQueryForRequestIdOfMyActionsTodo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, out Hashtable parameters)
        {
            parameters = new Hashtable();
            // This selects AI.ID_PROCESS_INST, the request of each action, so a request with two
            // open actions is returned twice.
            return "SELECT AI.ID_PROCESS_INST " + ActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, false, parameters);
        }

        public DataSet GetTeamActionsToDoDataSet(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, int directoryId, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            // overdueOnly is fixed to false, so the list shows every open team action, including
            // ones the overdue counter would leave out.
            return HomeList(ActionsListManager.Columns, TeamActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, directoryId, false, displayAssignedTeamAction, parameters),
                ActionOrder, parameters, "TEAM_ACTION_TODO");
        }

        public string GetSQLQueryForRequestIdOfMyTeamActionsTodo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, int directoryId, out Hashtable parameters, bool displayAssignedTeamAction)
        {
            parameters = new Hashtable();
            return "SELECT AI.ID_PROCESS_INST " + TeamActionsToDo(isDelegationMode, processIds, categoryProcessIds, userId, delegateUserId, directoryId, false, displayAssignedTeamAction, parameters);
        }

        public DataSet GetActionsToAssignDataSet(bool isDelegationMode, string processIds, string categoryProcessIds, bool isCoordinator, int userId, string delegatedProcessIds, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            // Unlike the other home lists, this one takes and applies overdueOnly.
            return HomeList(ActionsListManager.Columns, ActionsToAssign(isDelegationMode, processIds, categoryProcessIds, isCoordinator, userId, delegatedProcessIds, overdueOnly, parameters),
                ActionOrder, parameters, "ACTIONS_ASSIGN");
        }

        public string GetSQLQueryForRequestIdOfMyActionsToAssign(bool isDelegationMode, string processIds, string categoryProcessIds, bool isCoordinator, int userId, string delegatedProcessIds, out Hashtable parameters)
        {
            parameters = new Hashtable();
            // The sub-query is always built with overdueOnly false, whatever the list above was
            // given.
            return "SELECT AI.ID_PROCESS_INST " + ActionsToAssign(isDelegationMode, processIds, categoryProcessIds, isCoordinator, userId, delegatedProcessIds, false, parameters);
        }

        /// <summary>
        /// Oldest actions come first; the request id and then the action id give rows with the same
        /// open date a fixed order.
        /// </summary>
        private const string ActionOrder = "AI.DATE_OPEN, AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST";

        #endregion

        #region Home popup

        /// <summary>
        /// The user's default home popup (the USERS_PREFS value HOME_POPUP), empty when none.
        /// </summary>
        public string GetDefaultHomePopup(int userId)
        {
            // A missing preference gives an empty string, never null.
            return new UserIdentity.PreferencesCollection(dataAccess, userId)[HomePopupPreference] ?? string.Empty;
        }

        public void UpdateDefaultHomePopup(int userId, string value)
        {
            // The preference is written at once, through a new PreferencesCollection built for
            // this user.
            new UserIdentity.PreferencesCollection(dataAccess, userId)[HomePopupPreference] = value;
        }

        /// <summary>
        /// The key is shared by the getter and the setter above, so both read and write the same
        /// USERS_PREFS entry.
        /// </summary>
        private const string HomePopupPreference = "HOME_POPUP";

        /// <summary>
        /// The user's home page view (VALUE, DESCRIPTION, PORTAL), null when there is none.
        /// </summary>
        public DataRow GetHomePopupValue(int viewNumber, int userId)
        {
            // The view number and QUERY='WELCOME' limit this to home popup views; a view of the
            // same number saved for another query is not returned.
            DataTable views = dataAccess.ExecuteQuery("SELECT NUM_VIEW, DESCRIPTION, VALUE, PORTAL FROM USERS_VIEWS WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW AND QUERY='WELCOME'",
                new Hashtable { { "@ID_USER", userId }, { "@NUM_VIEW", viewNumber } }, "USERS_VIEWS").Tables[0];
            // Only the first matching row is returned.
            return views.Rows.Count == 0 ? null : views.Rows[0];
        }

        /// <summary>
        /// Saves the home popup as a new home page view of the user (and as the default popup
        /// when asked).
        /// </summary>
        public void SaveHomePopupAsView(int userId, string value, string title, bool showOnHome, bool setDefault)
        {
            // The view is stored under the query name "WELCOME", the name GetHomePopupValue and
            // UpdateHomePopupAsView look for.
            new ViewsListManager(dataAccess).SaveView(userId, title, "WELCOME", value, -1, showOnHome, false, null);
            if (setDefault)
                UpdateDefaultHomePopup(userId, value);
        }

        public void UpdateHomePopupAsView(int userId, string value, string title, bool showOnHome, bool setDefault, int viewNumber)
        {
            // PORTAL is stored as "Y" or "N". If no row matches the user and view number, nothing
            // is updated and no error is raised.
            dataAccess.ExecuteNonQuery("UPDATE USERS_VIEWS SET DESCRIPTION=@DESCRIPTION, VALUE=@VALUE, PORTAL=@PORTAL WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW AND QUERY='WELCOME'",
                new Hashtable { { "@DESCRIPTION", title }, { "@VALUE", value }, { "@PORTAL", showOnHome ? "Y" : "N" }, { "@ID_USER", userId }, { "@NUM_VIEW", viewNumber } });
            // The default popup is set even when the UPDATE above matched no row.
            if (setDefault)
                UpdateDefaultHomePopup(userId, value);
        }

        #endregion

        #region Delegators

        /// <summary>
        /// The users who delegate to the user now (table WFDELEGATE_USERS: ID_USER, FIRSTNAME,
        /// LASTNAME), by name.
        /// </summary>
        public DataSet GetUserDelegators(int userId)
        {
            // A null begin or end date leaves that side of the period open, and both ends are
            // inclusive. DISTINCT collapses a delegator who has several WFDELEGATE rows, for
            // example one per process, into one row.
            return dataAccess.ExecuteQuery("SELECT DISTINCT U.ID_USER, U.FIRSTNAME, U.LASTNAME FROM WFDELEGATE D, USERS U WHERE D.ID_USER=U.ID_USER AND D.ID_USER_DELEGATE=@ID_USER" +
                " AND (D.DATE_BEGIN IS NULL OR D.DATE_BEGIN<=@NOW) AND (D.DATE_END IS NULL OR D.DATE_END>=@NOW) ORDER BY U.LASTNAME, U.FIRSTNAME",
                new Hashtable { { "@ID_USER", userId }, { "@NOW", DateTime.UtcNow } }, "WFDELEGATE_USERS");
        }

        #endregion

        #region Processes

        /// <summary>
        /// The processes the user may start (among requesterProcessIds), active ones and test ones
        /// when includeTest, within the process and category filters ("-1" for none); table
        /// WFPROCESS_CATEGORY, by category when groupByCategory, then by name.
        /// </summary>
        public DataSet GetProcesses(bool includeTest, bool activeOnly, string requesterProcessIds, bool groupByCategory, string processIds, string categoryIds, bool displayCodeNames = true)
        {
            // The LEFT JOINs keep processes with no category, which get a null category. A process
            // in two categories comes back once per category. A category filter ("-1" aside) drops
            // uncategorized processes, because a null ID_CATEGORY never matches IN.
            string sql = "SELECT P.ID_PROCESS, P.NAME, P.DESCRIPTION, P.VERSION, P.ID_PROCESS_STATUS, P.HELP, P.HELP_LINK, C.ID_CATEGORY, C.NAME AS CATEGORY_NAME, C.DESCRIPTION AS CATEGORY_DESCRIPTION" +
                         " FROM WFPROCESS P LEFT JOIN WFPROCESS_CATEGORY PC ON PC.ID_PROCESS=P.ID_PROCESS LEFT JOIN WFCATEGORY C ON C.ID_CATEGORY=PC.ID_CATEGORY" +
                         " WHERE P.ID_PROCESS IN (" + IdList(requesterProcessIds) + ") " + ProcessFilter(processIds, "P.ID_PROCESS") + ProcessFilter(categoryIds, "C.ID_CATEGORY");
            // When activeOnly is false the status is not checked at all, and includeTest is
            // ignored.
            if (activeOnly)
                sql += includeTest ? " AND P.ID_PROCESS_STATUS IN ('ACTIVE','TEST') " : " AND P.ID_PROCESS_STATUS='ACTIVE' ";
            string name = displayCodeNames ? "P.NAME" : "P.DESCRIPTION";
            // No parameters are bound; all ids go into the text through IdList. Sorting by
            // category name first keeps each category's processes together, and VERSION orders
            // versions that share a name.
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + (groupByCategory ? "C.NAME, " : string.Empty) + name + ", P.VERSION", null, "WFPROCESS_CATEGORY");
        }

        /// <summary>
        /// The processes of the header's filter: the newest version of each process the user
        /// takes part in (of every process for an administrator or manager), table
        /// WFPROCESS_CATEGORY as GetProcesses.
        /// </summary>
        public DataSet GetHeaderProcesses(string participantProcessIds, bool isAdministratorOrManager, bool groupByCategory, bool displayCodeNames)
        {
            // For a non-administrator the allowed ids restrict only the inner MAX. For example, if
            // a process has versions 1, 2 and 3 and the user takes part in versions 1 and 2, MAX
            // gives 2 and version 2 is listed. A process the user has no version of gives a null
            // MAX and no row.
            string processes = isAdministratorOrManager ? string.Empty : " AND P2.ID_PROCESS IN (" + IdList(participantProcessIds) + ")";
            string sql = "SELECT P.ID_PROCESS, P.NAME, P.DESCRIPTION, P.VERSION, P.ID_PROCESS_STATUS, C.ID_CATEGORY, C.NAME AS CATEGORY_NAME, C.DESCRIPTION AS CATEGORY_DESCRIPTION" +
                         " FROM WFPROCESS P LEFT JOIN WFPROCESS_CATEGORY PC ON PC.ID_PROCESS=P.ID_PROCESS LEFT JOIN WFCATEGORY C ON C.ID_CATEGORY=PC.ID_CATEGORY" +
                         " WHERE P.VERSION=(SELECT MAX(P2.VERSION) FROM WFPROCESS P2 WHERE P2.NAME=P.NAME" + processes + ")";
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + (groupByCategory ? "C.NAME, " : string.Empty) + (displayCodeNames ? "P.NAME" : "P.DESCRIPTION"), null, "WFPROCESS_CATEGORY");
        }

        /// <summary>
        /// The given columns of the process (table WFPROCESS).
        /// </summary>
        public DataSet GetProcessById(int processId, string[] selectedColumns)
        {
            // Column names are screened by Columns, since they are joined into the SQL text and
            // cannot be bound as parameters.
            return dataAccess.ExecuteQuery("SELECT " + Columns(selectedColumns) + " FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }, "WFPROCESS");
        }

        /// <summary>
        /// The versions of the process (table WFPROCESS) within the criteria, sorted.
        /// </summary>
        public DataSet GetProcesses(int processId, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable { { "@ID_PROCESS", processId } };
            string where = Where(filters, parameters);
            // The sub-query finds the name of the given process, and the outer query returns every
            // version with that name. An unknown id gives a null name and so no rows.
            return dataAccess.ExecuteQuery("SELECT " + Columns(selectedColumns) + " FROM WFPROCESS WHERE NAME=(SELECT P.NAME FROM WFPROCESS P WHERE P.ID_PROCESS=@ID_PROCESS)" + where +
                " ORDER BY " + OrderBy(sortColumns, "ID_PROCESS"), parameters, "WFPROCESS");
        }

        /// <summary>
        /// Keeps only the names for which SortColumn returns a value. If none are given, or none
        /// pass, "*" is used so the SELECT stays valid.
        /// </summary>
        private static string Columns(string[] selectedColumns)
        {
            List<string> columns = new List<string>();
            foreach (string column in selectedColumns ?? new string[0])
                if (SortColumn(column, null) != null) columns.Add(column);
            return columns.Count == 0 ? "*" : string.Join(", ", columns.ToArray());
        }

        /// <summary>
        /// The process data of the quick search of a process (table WFRELDATA).
        /// </summary>
        public DataSet GetProcessDataListForQuickSearch(int processId)
        {
            // The extra conditions use the alias PR, which GetProcessData's own query has to
            // define; only data marked DISP_SEARCH='Y' is returned.
            return GetProcessData(" AND PR.ID_PROCESS=@ID_PROCESS AND PR.DISP_SEARCH='Y'", new Hashtable { { "@ID_PROCESS", processId } });
        }

        public bool IsProcessInstanceExists(int processInstanceId)
        {
            return Count("FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST", new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }) > 0;
        }

        #endregion

        #region User settings

        /// <summary>
        /// True when the directory keeps its users' passwords itself (AUTH = 'Y').
        /// </summary>
        public bool IsPasswordManagedByWfgen(int directoryId)
        {
            var parameters = new Hashtable { { "@ID_DIRECTORY", directoryId } };
            // Convert.ToString gives an empty string for a missing row or a null AUTH, so either
            // case returns false.
            return Convert.ToString(dataAccess.ExecuteScalar("SELECT AUTH FROM DIRECTORY WHERE ID_DIRECTORY=@ID_DIRECTORY", parameters)) == "Y";
        }

        /// <summary>
        /// Saves the user's own settings: the language when given, the time zone when positive and,
        /// when a new password is given, the password once the old one is verified. The password
        /// is hashed as passwordManagementMode says (OWH, OWH_FIPS, else MD5). Returns a
        /// SaveUserSettingsReturnCode.
        /// </summary>
        public int SaveUserSettings(int userId, int timeZoneId, string oldPassword, string newPassword, string language, string passwordManagementMode, int minPasswordLength)
        {
            // This one table is reused by every update below. Each step adds its own key, so the
            // later updates also carry the earlier values.
            var parameters = new Hashtable { { "@ID_USER", userId } };
            // An empty or null language leaves the stored one as it is. No transaction is opened
            // here, so an update that succeeded stays in place when a later step returns an error
            // code.
            if (!string.IsNullOrEmpty(language))
            {
                try
                {
                    parameters["@LANGUAGE"] = language;
                    dataAccess.ExecuteNonQuery("UPDATE USERS SET LANGUAGE=@LANGUAGE WHERE ID_USER=@ID_USER", parameters);
                }
                catch (Exception)
                {
                    return (int)SaveUserSettingsReturnCode.ErrorUpdatingLanguage;
                }
            }
            // Zero or a negative id means "no change" rather than an invalid time zone.
            if (timeZoneId > 0)
            {
                try
                {
                    parameters["@ID_TIMEZONE"] = timeZoneId;
                    dataAccess.ExecuteNonQuery("UPDATE USERS SET ID_TIMEZONE=@ID_TIMEZONE WHERE ID_USER=@ID_USER", parameters);
                }
                catch (Exception)
                {
                    return (int)SaveUserSettingsReturnCode.ErrorUpdatingTimezone;
                }
            }
            // With no new password, saving the language and time zone alone already counts as
            // Success.
            if (string.IsNullOrEmpty(newPassword))
            {
                return (int)SaveUserSettingsReturnCode.Success;
            }
            // The length is checked before the old password. A minPasswordLength of zero or less
            // lets any non-empty password through.
            if (newPassword.Length < minPasswordLength)
            {
                return (int)SaveUserSettingsReturnCode.NewPasswordIsTooShort;
            }
            try
            {
                DataSet user = dataAccess.ExecuteQuery("SELECT PASSWORD, SALT FROM USERS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }, "USERS");
                // The old password is hashed with the stored salt and the same mode, then compared
                // with the stored hash as text. A null old password is hashed as an empty string.
                // A missing user row also returns OutdatedPassword, not an error code.
                if (user.Tables["USERS"].Rows.Count == 0
                    || HashPassword(oldPassword ?? string.Empty, DataAccess.GetStringFieldValue(user.Tables["USERS"].Rows[0], "SALT", string.Empty), passwordManagementMode)
                        != DataAccess.GetStringFieldValue(user.Tables["USERS"].Rows[0], "PASSWORD", string.Empty))
                {
                    return (int)SaveUserSettingsReturnCode.OutdatedPassword;
                }
            }
            catch (Exception)
            {
                return (int)SaveUserSettingsReturnCode.ErrorVerifyingOldPassword;
            }
            try
            {
                // Only the OWH and OWH_FIPS modes get a fresh salt, so each new password gets a
                // different salt. Any other mode stores an empty SALT.
                string salt = passwordManagementMode == "OWH" || passwordManagementMode == "OWH_FIPS" ? CryptographyHelper.CreateSalt32Bytes() : string.Empty;
                parameters["@PASSWORD"] = HashPassword(newPassword, salt, passwordManagementMode);
                parameters["@SALT"] = salt;
                dataAccess.ExecuteNonQuery("UPDATE USERS SET PASSWORD=@PASSWORD, SALT=@SALT WHERE ID_USER=@ID_USER", parameters);
            }
            catch (Exception)
            {
                return (int)SaveUserSettingsReturnCode.ErrorCreatingNewPassword;
            }
            return (int)SaveUserSettingsReturnCode.Success;
        }

        /// <summary>
        /// In the OWH modes the salt is put in front of the password before hashing. The default
        /// branch ignores the salt, so the result depends on the password alone. Any mode string
        /// other than the two named ones, null included, takes that default.
        /// </summary>
        private static string HashPassword(string password, string salt, string passwordManagementMode)
        {
            switch (passwordManagementMode)
            {
                case "OWH":
                    return CryptographyHelper.EncryptSHA256(salt + password);
                case "OWH_FIPS":
                    return CryptographyHelper.EncryptSHA256FIPS(salt + password);
                default:
                    return CryptographyHelper.MD5Encrypt(password);
            }
        }

        #endregion
    }
}
