using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.My.Text;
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
        #region Types

        /// <summary>
        /// The outcome of saving the user's settings (language, time zone, password).
        /// </summary>
        public enum SaveUserSettingsReturnCode
        {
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
            return JoinColumn(dataAccess.ExecuteQuery("SELECT ID_CATEGORY FROM WFCATEGORY WHERE NAME IN (" + ParameterList(parameters, "NAME", Names(categoryNames)) + ") ORDER BY ID_CATEGORY",
                parameters, "WFCATEGORY").Tables[0], "ID_CATEGORY");
        }

        /// <summary>
        /// The ids of the processes of the categories of the given names, empty when none.
        /// </summary>
        public string GetProcessesIdsAttachToCategoriesNames(string categoryNames)
        {
            Hashtable parameters = new Hashtable();
            return JoinColumn(dataAccess.ExecuteQuery("SELECT DISTINCT PC.ID_PROCESS FROM WFPROCESS_CATEGORY PC, WFCATEGORY C WHERE PC.ID_CATEGORY=C.ID_CATEGORY AND C.NAME IN (" +
                ParameterList(parameters, "NAME", Names(categoryNames)) + ") ORDER BY PC.ID_PROCESS", parameters, "WFPROCESS_CATEGORY").Tables[0], "ID_PROCESS");
        }

        private static List<string> Names(string names)
        {
            List<string> result = new List<string>();
            foreach (string name in (names ?? string.Empty).Split(','))
            {
                string trimmed = name.Trim();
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
            return processIds == "-1" || processIds == null ? string.Empty : " AND " + column + " IN (" + IdList(processIds) + ") ";
        }

        private static string Filters(string processIds, string categoryProcessIds, string column, bool overdueOnly, string dateLimitColumn, Hashtable parameters)
        {
            parameters["@NOW"] = DateTime.UtcNow;
            return ProcessFilter(processIds, column) + ProcessFilter(categoryProcessIds, column) + (overdueOnly ? " AND " + dateLimitColumn + "<@NOW " : string.Empty);
        }

        /// <summary>
        /// In delegation mode, test requests are left out and only the delegated processes count
        /// (all of them for a full delegation).
        /// </summary>
        private static string Delegation(bool isDelegationMode, int userId, int delegateUserId, string column, Hashtable parameters)
        {
            if (!isDelegationMode)
                return string.Empty;
            parameters["@ID_USER_DELEGATOR"] = userId;
            parameters["@ID_USER_DELEGATE"] = delegateUserId;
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
            Hashtable parameters = new Hashtable { { "@ID_USER", userId } };
            return Count("FROM WFPROCESS_INST PI WHERE PI.ID_USER_REQUESTER=@ID_USER AND PI.ID_STATE='open' " +
                Filters(processIds, categoryProcessIds, "PI.ID_PROCESS", overdueOnly, "PI.DATE_LIMIT", parameters) + Delegation(isDelegationMode, userId, delegateUserId, "PI.ID_PROCESS", parameters), parameters);
        }

        /// <summary>
        /// The user's requests closed since the last visit (closed after their time limit only,
        /// when asked).
        /// </summary>
        public int CountLastVisitRequest(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, DateTime lastVisitDate, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", userId }, { "@DATE_LAST_VISIT", lastVisitDate } };
            return Count("FROM WFPROCESS_INST PI WHERE PI.ID_USER_REQUESTER=@ID_USER AND PI.ID_STATE='closed' AND PI.DATE_CLOSE>=@DATE_LAST_VISIT " +
                Filters(processIds, categoryProcessIds, "PI.ID_PROCESS", false, null, parameters) + (overdueOnly ? " AND PI.DATE_CLOSE>PI.DATE_LIMIT " : string.Empty) +
                Delegation(isDelegationMode, userId, delegateUserId, "PI.ID_PROCESS", parameters), parameters);
        }

        /// <summary>
        /// The open actions assigned to the user.
        /// </summary>
        public int CountActionsToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", userId } };
            return Count(ActionsListManager.From + " AND AI.ID_USER_ASSIGNEE=@ID_USER AND AI.ID_STATE='open' " +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + Delegation(isDelegationMode, userId, delegateUserId, "AI.ID_PROCESS", parameters), parameters);
        }

        /// <summary>
        /// The open actions the user's team may take.
        /// </summary>
        public int CountTeamActionToDo(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, int directoryId, bool overdueOnly, bool displayAssignedTeamAction)
        {
            Hashtable parameters = new Hashtable();
            Hashtable criteria = new Hashtable { { "ID_USER", userId }, { "ID_DIRECTORY", directoryId }, { "ID_STATE", "open" }, { "ID_USER_DELEGATE", delegateUserId } };
            return Count(TeamListManager.FromWhere(isDelegationMode, null, criteria, displayAssignedTeamAction, null, parameters) +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + (isDelegationMode ? " AND PI.TEST<>'Y' " : string.Empty), parameters);
        }

        /// <summary>
        /// The open actions the user has to assign; delegatedProcessIds limits them ("-1" for no
        /// limit).
        /// </summary>
        public int CountActionToAssign(bool isDelegationMode, string processIds, string categoryProcessIds, bool isCoordinator, int userId, string delegatedProcessIds, bool overdueOnly)
        {
            Hashtable parameters = new Hashtable();
            Hashtable criteria = new Hashtable { { "ID_USER", userId }, { "ID_STATE", "open" } };
            return Count(AssignmentListManager.FromWhere(isCoordinator, null, criteria, null, parameters) + ProcessFilter(delegatedProcessIds, "AI.ID_PROCESS") +
                Filters(processIds, categoryProcessIds, "AI.ID_PROCESS", overdueOnly, "AI.DATE_LIMIT", parameters) + (isDelegationMode ? " AND PI.TEST<>'Y' " : string.Empty), parameters);
        }

        /// <summary>
        /// The open requests the user follows: all of them for an administrator, else those of the
        /// processes the user manages or supervises (within a limited supervisor's scope).
        /// </summary>
        public int CountFollowUpProcessInstances(bool isDelegationMode, string processIds, string categoryProcessIds, int userId, int delegateUserId, bool overdueOnly, WorkflowUserIdentity user, Settings settings)
        {
            Hashtable parameters = new Hashtable();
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

        private static string FollowedRequests(WorkflowUserIdentity user)
        {
            if (user.IsAdministrator)
                return string.Empty;
            List<object> processes = new List<object>();
            foreach (object processId in user.ProcessesAsManager.Keys) processes.Add(processId);
            foreach (object processId in user.ProcessesAsSupervisor.Keys) processes.Add(processId);
            string sql = " AND PI.ID_PROCESS IN (" + IdList(StringsHelper.Join(",", processes)) + ") ";
            string superUsersQuery = user.IsProcessSupervisorWithLimitedAccessRight ? user.GetRequestsForSuperUsersSQLQuery("PI", new List<int>()) : string.Empty;
            return sql + (string.IsNullOrEmpty(superUsersQuery) ? string.Empty : " AND PI.ID_PROCESS_INST IN (" + superUsersQuery + ") ");
        }

        /// <summary>
        /// True when the user is a coordinator of the participant (of any participant for -1).
        /// </summary>
        public bool IsCoordinator(int userId, int participantId)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", userId }, { "@ID_PARTICIPANT", participantId } };
            return Count("FROM WFPARTICIPANT_MAPTO WHERE COORDINATOR='Y' AND ID_USER=@ID_USER" + (participantId == -1 ? string.Empty : " AND ID_PARTICIPANT=@ID_PARTICIPANT"), parameters) > 0;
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
            string sql = "SELECT P.ID_PROCESS, P.NAME, P.DESCRIPTION, P.VERSION, P.ID_PROCESS_STATUS, P.HELP, P.HELP_LINK, C.ID_CATEGORY, C.NAME AS CATEGORY_NAME, C.DESCRIPTION AS CATEGORY_DESCRIPTION" +
                         " FROM WFPROCESS P LEFT JOIN WFPROCESS_CATEGORY PC ON PC.ID_PROCESS=P.ID_PROCESS LEFT JOIN WFCATEGORY C ON C.ID_CATEGORY=PC.ID_CATEGORY" +
                         " WHERE P.ID_PROCESS IN (" + IdList(requesterProcessIds) + ") " + ProcessFilter(processIds, "P.ID_PROCESS") + ProcessFilter(categoryIds, "C.ID_CATEGORY");
            if (activeOnly)
                sql += includeTest ? " AND P.ID_PROCESS_STATUS IN ('ACTIVE','TEST') " : " AND P.ID_PROCESS_STATUS='ACTIVE' ";
            string name = displayCodeNames ? "P.NAME" : "P.DESCRIPTION";
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + (groupByCategory ? "C.NAME, " : string.Empty) + name + ", P.VERSION", null, "WFPROCESS_CATEGORY");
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
            var parameters = new Hashtable { { "@ID_USER", userId } };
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
            if (string.IsNullOrEmpty(newPassword))
            {
                return (int)SaveUserSettingsReturnCode.Success;
            }
            if (newPassword.Length < minPasswordLength)
            {
                return (int)SaveUserSettingsReturnCode.NewPasswordIsTooShort;
            }
            try
            {
                DataSet user = dataAccess.ExecuteQuery("SELECT PASSWORD, SALT FROM USERS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", userId } }, "USERS");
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
