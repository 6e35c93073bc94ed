using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Provides API members to manage requests' participant members.
    /// </summary>
    public class ParticipantMembersManager
    {
        #region Members

        private readonly string classInstanceId;
        private readonly DateTime classInstanceCreatedAt;
        private readonly DataAccess dataAccess;

        private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.ParticipantMembersManager");
        #endregion

        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, this.classInstanceId, this.classInstanceCreatedAt);
        }

        #region SQL query methods

        /// <summary>
        /// Generates a SQL query that retrieves the identifiers of the user 
        /// members of the specified participant.
        /// The query assumes a parameter named @ID_PARTICIPANT has been supplied.
        /// </summary>
        /// <param name="isCoordinator">Indicates whether to retrieve users with
        /// coordinator job attribute only.
        /// True to generate a query that retrieves only coordinator users; otherwise, false.</param>
        /// <param name="filterIdUsers">The filter to apply on user ids. 
        /// Pass null if we want list of all user ids.</param>
        /// <returns>The SQL query SELECT statement.</returns>
        internal string GetParticipantUsersSQLQuery(bool isCoordinator, string filterIdUsers = null)
        {
            var trace = this.GetTrace("GetParticipantUsersSQLQuery", new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("isCoordinator", isCoordinator),
                    new KeyValuePair<string, object>("filterIdUsers", filterIdUsers),
            });
            trace.TraceEnter();

            string sqlQuery =
                "SELECT ID_USER" +
                "  FROM (" +
                "SELECT USERS.ID_USER" +
                " FROM USERS,WFPARTICIPANT_MAPTO PAM" +
                " WHERE USERS.ID_USER=PAM.ID_USER";
            
            // filterIdUsers is inserted as raw SQL, either a list of ids or a subquery returning
            // ID_USER. The same text is repeated in each branch, and callers must build it from
            // parameters, never from user input.
            if (!string.IsNullOrEmpty(filterIdUsers))
            {
                sqlQuery += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
            }

            sqlQuery += " AND USERS.ACTIVE='Y'" +
                " AND PAM.MAPTO='USERS'" +
                " AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
                " UNION" +
                " SELECT USERS_GROUPS.ID_USER" +
                " FROM USERS,USERS_GROUPS,WFPARTICIPANT_MAPTO PAM" +
                " WHERE USERS.ID_USER=USERS_GROUPS.ID_USER";

            if (!string.IsNullOrEmpty(filterIdUsers))
            {
                sqlQuery += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
            }

            sqlQuery += " AND USERS_GROUPS.ID_GROUP=PAM.ID_GROUP" +
                " AND USERS.ACTIVE='Y'" +
                " AND PAM.MAPTO='GROUPS'" +
                " AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
                " UNION" +
                " SELECT USERS.ID_USER" +
                " FROM USERS,WFPARTICIPANT_MAPTO PAM" +
                " WHERE USERS.ID_DIRECTORY=PAM.ID_DIRECTORY";

            if (!string.IsNullOrEmpty(filterIdUsers))
            {
                sqlQuery += " AND USERS.ID_USER IN (" + filterIdUsers + ")";
            }

            sqlQuery += " AND USERS.ACTIVE='Y'" +
                " AND PAM.MAPTO='DIRECTORY'" +
                " AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                (isCoordinator ? " AND PAM.COORDINATOR='Y'" : "") +
                " ) SI1" +
                " GROUP BY ID_USER";

            trace.TraceReturnValue(sqlQuery);
            return sqlQuery;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParticipantMembersManager"/> class, using
        /// the specified engine configuration settings.
        /// </summary>
        /// <param name="settings">The engine configuration settings.</param>
        /// <param name="dataAccess">The database access instance.</param>
        /// <remarks>The <see cref="Settings"/> class instance provides the name and connection
        /// string to use to connect to the catalog database.</remarks>
        public ParticipantMembersManager(Settings settings, DataAccess dataAccess = null)
        {
            this.classInstanceId = Guid.NewGuid().ToString("N");
            // Local time here is used only to identify this instance in traces.
            this.classInstanceCreatedAt = DateTime.Now;
            var trace = this.GetTrace("ParticipantMembersManager", new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("settings",settings),
                new KeyValuePair<string, object>("dataAccess", dataAccess)});
            trace.TraceEnter();

            if (settings == null)
            {
                var exc = new ArgumentNullException("settings");
                trace.TraceThrow(exc);
                throw exc;
            }

            // A DataAccess passed in is shared, so its transaction state is shared too; otherwise
            // this instance opens its own connection from the settings.
            this.dataAccess = dataAccess ?? new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            trace.TraceReturn();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Retrieves the users who can be the assignees of a request's action or
        /// a request, given the following filtering arguments:
        /// - participant
        /// - filter on the first and last name
        /// - isCoordinator
        /// and mapped to the following criteria:
        /// - the user account is the user member of the selected participant
        /// - the user account is a member of a group member of the selected participant
        /// - the user account is a directory member of the selected participant
        /// - user attribute is active.
        /// </summary>
        /// <param name="participantId">
        /// The identifier of the request's participant.</param>
        /// <param name="isCoordinator"></param>
        /// <param name="filterName">The user's first or last name portion to search for.</param>
        /// <param name="maxMapToUser">The maximum number of users linked to a participant's definition.</param>
        /// <param name="isOverLoaded">
        /// Returns true if the number of users found exceeds <paramref name="maxMapToUser"/>;
        /// otherwise, false.</param>
        /// <param name="selectedColumns">The list of names of columns to retrieve.
        /// Pass null to retrieve the default columns.
        /// </param>
        /// <returns>
        /// For each row in the non-empty DataSet, the first column is the request 
        /// participant member's user identifier (USERS column).
        /// If there are no users that satisfy the search criterion, an empty DataSet is returned.
        /// </returns>
        /// <remarks>
        /// <para>
        /// If the number of users in the final list is over the maximum user number value that 
        /// is defined by the <paramref name="maxMapToUser"/> parameter, then no users are returned
        /// and the isOverLoaded parameter is set to true.
        /// If the <paramref name="maxMapToUser"/> parameter value is less than 1, 
        /// no maximum user number is considered for the operation.
        /// </para>
        /// </remarks>
        public DataSet GetParticipantUsers(int participantId, bool isCoordinator, string filterName, int maxMapToUser, out bool isOverLoaded, string[] selectedColumns = null)
        {
            var trace = this.GetTrace("GetParticipantUsers", new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("participantId",participantId),
                new KeyValuePair<string, object>("isCoordinator",isCoordinator),
                new KeyValuePair<string, object>("filterName",filterName),
                new KeyValuePair<string, object>("maxMapToUser",maxMapToUser),
                new KeyValuePair<string, object>("isOverLoaded",null),
                new KeyValuePair<string, object>("selectedColumns", selectedColumns)});
            trace.TraceEnter();

            string availableColumns = selectedColumns == null ? "ID_USER" : this.dataAccess.BuildSelectStatement(selectedColumns);
            string retrieveSubQuery = null;
            var hashTableParams = new Hashtable();
            // The name filter matches the start of "LAST FIRST", "FIRST LAST" or the username,
            // without regard to case. Its parameters go into hashTableParams, which the count and
            // the final query later reuse.
            if (!string.IsNullOrEmpty(filterName))
            {
                retrieveSubQuery = "SELECT ID_USER FROM USERS" +
                                   dataAccess.BuildFilterCriteria(hashTableParams, new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal), "WHERE") +
                                   "AND (" +
                                    dataAccess.BuildFilterCriteria(hashTableParams,
                                        new FilterCriteria("LASTNAME", filterName.ToUpper(), "UPPER(LASTNAME+' '+FIRSTNAME)", ComparisonOperators.Begin)) +
                                    dataAccess.BuildFilterCriteria(hashTableParams,
                                        new FilterCriteria("FIRSTNAME", filterName.ToUpper(), "UPPER(FIRSTNAME+' '+LASTNAME)", ComparisonOperators.Begin), "OR") +
                                     dataAccess.BuildFilterCriteria(hashTableParams,
                                        new FilterCriteria("USERNAME", filterName.ToUpper(), "UPPER(USERNAME)", ComparisonOperators.Begin), "OR") +
                                   ")";
            }
            string usersSubQuery = this.GetParticipantUsersSQLQuery(isCoordinator, retrieveSubQuery);
            hashTableParams.Add("@ID_PARTICIPANT", participantId);
            // The count runs before the real query so that an over-limit participant returns no
            // rows at all. For example, with maxMapToUser 50 and 51 members, the result is empty
            // and isOverLoaded is true. A maxMapToUser of 0 or less turns the limit off.
            var nbMembersFound = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT COUNT(ID_USER) FROM USERS WHERE ID_USER IN (" + usersSubQuery + ")", hashTableParams), 0);

            DataSet usersData;
            if (maxMapToUser > 0 && nbMembersFound > maxMapToUser)
            {
                // ID_USER=-1 is expected to match nothing. It yields an empty table with the
                // requested columns, so callers still get the schema.
                usersSubQuery = "SELECT " + availableColumns + " FROM USERS WHERE ID_USER=-1";
                isOverLoaded = true;
                usersData = dataAccess.ExecuteQuery(usersSubQuery, "USERS");
            }
            else
            {
                // Format the final SQL query
                usersSubQuery =
                    "SELECT " + availableColumns +
                    "  FROM USERS WHERE ID_USER IN (" + usersSubQuery + ") ORDER BY LASTNAME, FIRSTNAME";
                isOverLoaded = false;
                usersData = dataAccess.ExecuteQuery(usersSubQuery, hashTableParams, "USERS");
            }
            trace.TraceReturnValue(usersData);
            return usersData;
        }

        /// <summary>
        /// Retrieves the list of user identifiers given the following parameters:
        /// - participant
        /// - isCoordinator
        /// Only active users are selected.
        /// </summary>
        /// <param name="participantId">The identifier of the process member 
        /// of type participant.</param>
        /// <param name="isCoordinator"></param>
        /// <param name="selectedColumns"></param>
        /// <returns>
        /// For each row in the non-empty DataSet, the first column is the request participant 
        /// member's user identifier (USERS column).
        /// If there are no users that satisfy the search criterion, an empty DataSet is returned.
        /// </returns>
        internal DataSet GetParticipantUsers(int participantId, bool isCoordinator, string[] selectedColumns = null)
        {
            var trace = this.GetTrace("GetParticipantUsers", new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("participantId",participantId),
                new KeyValuePair<string, object>("isCoordinator",isCoordinator),
                new KeyValuePair<string, object>("selectedColumns", selectedColumns)});
            trace.TraceEnter();

            string columns = selectedColumns == null ? "ID_USER" : this.dataAccess.BuildSelectStatement(selectedColumns);
            // Uses EXISTS over the same three mapping paths, so each active user appears once
            // without GROUP BY, and any list of columns can be selected.
            string query =
                "SELECT " + columns +
                "  FROM USERS U1" +
                " WHERE U1.ACTIVE='Y'" +
                " AND EXISTS" +
                "   (SELECT PAM.ID_USER" +
                "   FROM WFPARTICIPANT_MAPTO PAM" +
                "   WHERE U1.ID_USER=PAM.ID_USER" +
                "   AND PAM.MAPTO='USERS'" +
                "   AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                                (isCoordinator ? "   AND PAM.COORDINATOR='Y'" : string.Empty) + "   UNION" +
                "   SELECT UG.ID_USER" +
                "   FROM USERS_GROUPS UG,WFPARTICIPANT_MAPTO PAM" +
                "   WHERE U1.ID_USER=UG.ID_USER" +
                "   AND UG.ID_GROUP=PAM.ID_GROUP" +
                "   AND PAM.MAPTO='GROUPS'" +
                "   AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                                (isCoordinator ? "   AND PAM.COORDINATOR='Y'" : string.Empty) + "   UNION" +
                "   SELECT PAM.ID_USER" +
                "   FROM WFPARTICIPANT_MAPTO PAM" +
                "   WHERE U1.ID_DIRECTORY=PAM.ID_DIRECTORY" +
                "   AND PAM.MAPTO='DIRECTORY'" +
                "   AND PAM.ID_PARTICIPANT=@ID_PARTICIPANT" +
                                (isCoordinator ? "   AND PAM.COORDINATOR='Y'" : string.Empty) + " )";

            var hashTableParams = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            DataSet result = this.dataAccess.ExecuteQuery(query, hashTableParams, "USERS");
            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Retrieves the list of user identifiers given the following parameters:
        /// - participant
        /// Only active users are selected.
        /// </summary>
        /// <param name="participantId">The identifier of the process member of type participant.</param>
        /// <returns></returns>
        internal List<int> GetParticipantUserIdList(int participantId)
        {
            var trace = this.GetTrace("GetParticipantUserIdList", new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("participantId",participantId)});
            trace.TraceEnter();

            var hashTableParams = new Hashtable { { "@ID_PARTICIPANT", participantId } };
            // Always unfiltered and not limited to coordinators. The query returns ID_USER only,
            // so a null value becomes -1 in the list.
            DataSet userData = this.dataAccess.ExecuteQuery(this.GetParticipantUsersSQLQuery(false), hashTableParams, "USERS");
            var userIds = new List<int>();
            foreach (DataRow userRow in userData.Tables["USERS"].Rows)
                    userIds.Add(DataAccess.GetInt32FieldValue(userRow, "ID_USER", -1));
            
            trace.TraceReturnValue(userIds);
            return userIds;
        }

        /// <summary>
        /// Retrieves the users who can be the assignees of a request's action or
        /// a request, given the following filtering arguments:
        /// - participant
        /// - isCoordinator
        /// mapped to the following criteria:
        /// - the user account is the user member of the process participant
        /// - the user account is a member of a group member of the process participant
        /// - the user account is a directory member of the process participant
        /// - user attribute is active
        /// for each value of the USERNAME role of the specified data set of the request.
        /// </summary>
        /// <param name="participantId">
        /// The identifier of the request's participant.</param>
        /// <param name="processInstanceId">The identifier of the request.</param>
        /// <param name="reldataAssignId">The identifier of the relevant data of type USERNAME 
        /// in the associated process definition.</param>
        /// <param name="isCoordinator">Indicates whether to restrict the search to 
        /// mapped entities that are coordinators.</param>
        /// <returns>
        /// For each row in the non-empty DataSet, the first column is the user's identifier 
        /// (USERS column) mapped to request participant.
        /// <para>If there are no relevant data of type USERNAME, or if there are no users that 
        /// satisfy the search criterion, a null reference is returned.</para>
        /// </returns>
        public DataSet GetParticipantUsersFromRequestData(int participantId, int processInstanceId, int reldataAssignId, bool isCoordinator)
        {
            var trace = this.GetTrace("GetParticipantUsersFromRequestData", new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>("participantId",participantId),
                new KeyValuePair<string, object>("processInstanceId",processInstanceId),
                new KeyValuePair<string, object>("reldataAssignId",reldataAssignId),
                new KeyValuePair<string, object>("isCoordinator",isCoordinator)});
            trace.TraceEnter();

            // Get the reldata value
            string excludeQuery =
                "SELECT DV.VALUE_TEXT" +
                " FROM WFPROCESS_INST_RELDATA PR,WFDATASET_VALUE DV" +
                " WHERE PR.ID_PROCESS_INST=@ID_PROCESS_INST" +
                " AND PR.ID_RELDATA=@ID_RELDATA" +
                " AND PR.ID_DATASET=DV.ID_DATASET" +
                " AND DV.NUM_VALUE=1";
            var parameters = new Hashtable {
                                               { "@ID_PROCESS_INST", processInstanceId },
                                               { "@ID_RELDATA", reldataAssignId }
                                           };
            // Only the first value (NUM_VALUE=1) of the data set is read; it holds a
            // comma-separated list of login names.
            string excludeList = DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar(excludeQuery, parameters, string.Empty), string.Empty);
            // Returns null, not an empty DataSet, when the value is missing or blank, and also
            // below when no user matches, so callers must check for null.
            if (string.IsNullOrEmpty(excludeList) || excludeList.Trim() == string.Empty)
            {
                trace.TraceReturnValue(null);
                return null;
            }

            // Build the login name values list
            IEnumerator arrayEnum = excludeList.Split(new[] { ',' }).GetEnumerator();
            int nbParam = 0;
            var paramNames = new List<string>();
            while (arrayEnum.MoveNext())
            {
                nbParam++;
                paramNames.Add("@U" + nbParam);
                parameters.Add("@U" + nbParam, Convert.ToString(arrayEnum.Current).Trim());
            }

            // Get request's participant user list
            excludeQuery =
                "SELECT ID_USER, ID_DIRECTORY, DATE_CREATION, DATE_UPDATE, LASTNAME, FIRSTNAME, USERNAME, EMAIL, " +
                "ACTIVE, READONLY, BUILTIN, PHONE, MOBILE, PAGER, FAX, OFFICE, DEPARTMENT, COMPANY, JOBTITLE, " +
                "INITIALS, PERSONALTITLE, EMPLOYEENUMBER, EMPLOYEETYPE, POSTALADDRESS, POSTALCODE, CITY, STATE, " +
                "COUNTRY, ADS_PATH, ADS_DN, ADS_CN, ARCHIVE, DATE_ARCHIVE, DATE_LAST_VISIT, EXTATT_1, EXTATT_2, " +
                "EXTATT_3, EXTATT_4, EXTATT_5, OBJECTSID, SYNCHRO, LANGUAGE, LANGUAGE_PREF, ID_USER_MANAGER, ID_TIMEZONE" +
                " FROM USERS WHERE ID_USER IN (" + this.GetParticipantUsersSQLQuery(isCoordinator) + ")" +
                " AND USERNAME IN (" + string.Join(",", paramNames.ToArray()) + ") ORDER BY LASTNAME, FIRSTNAME";
            // @ID_PARTICIPANT is added last and shares the Hashtable with @ID_PROCESS_INST and
            // @ID_RELDATA, which the final query does not use.
            parameters.Add("@ID_PARTICIPANT", participantId);
            DataSet usersData = this.dataAccess.ExecuteQuery(excludeQuery, parameters, "USERS");
            if (usersData.Tables[0].Rows.Count == 0)
            {
                trace.TraceReturnValue(null);
                return null;
            }

            trace.TraceReturnValue(usersData);
            return usersData;
        }

        #endregion
    }
}
