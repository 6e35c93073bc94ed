/*
 * Reads a workflow request's relevant data from the database through a shared data access object,
 * and resolves it into the forms other workflow operations use: the rows linking a process
 * instance to its relevant data, file values kept outside the database, names of data whose lock
 * has not expired, and user ids built from usernames stored as text. The constructor stores the
 * settings and picks or builds the data access object, which every query below depends on. Each
 * method opens a trace for its name and arguments, logs entry, then logs the value it returns or
 * the exception it throws. Helper managers for participants, processes and workflow data are built
 * only when first used and share the same settings and data access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// An object providing a set of methods for managing workflow tasks
    /// </summary>
    public partial class WorkflowsManager
    {
        #region Private Properties

        /// <summary>
        /// Static, so one trace source under this name serves every instance of the class.
        /// </summary>
        private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.WorkflowsManager");

        /// <summary>
        /// Static, so every instance in the process shares this list and the two below; none of
        /// them is read or changed in this part of the class.
        /// </summary>
        private static readonly List<int> PausedSynchroActionRequestsInProgress = new List<int>();

        private static readonly List<string> ScheduledSystemActionsInProgress = new List<string>();

        private static readonly List<int> TimeoutSystemActionRequestsInProgress = new List<int>();

        /// <summary>
        /// Created without a name, so this mutex is local to the process and is shared by all
        /// instances through the static field.
        /// </summary>
        private static readonly Mutex Mut = new Mutex();

        #endregion

        #region Public Properties

        /// <summary>
        /// The Settings object contains connection strings needed to access the database and the portal
        /// </summary>
        public Settings Settings { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowsManager"/> class
        /// </summary>
        /// <param name="settings">The Settings object contains connection strings needed to access the database and the portal.</param>
        /// <param name="dataAccess">The data access to use; if it is null, a new one is created from the settings</param>
        public WorkflowsManager(Settings settings, DataAccess dataAccess = null)
        {
            // The trace records both arguments as given, so a null dataAccess shows up in the
            // entry trace even though a new one is created below.
            var traceMethod = GetTrace("WorkflowsManager", new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("settings", settings),
                new KeyValuePair<string, object>("dataAccess", dataAccess),
            });

            traceMethod.TraceEnter();

            Settings = settings;
            // A supplied data access object is used as given and its connection settings take
            // precedence; only when it is null is a new one built from the provider name and
            // connection string in the settings.
            myDataAccess = dataAccess ?? new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            traceMethod.TraceReturn(null);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up the link between a request and one relevant data item by the item's name,
        /// returning the process id, relevant data id and dataset id of the first matching row.
        /// </summary>
        public DataRow GetRequestData(int processInstanceId, string dataName)
        {
            var traceMethod = GetTrace("GetRequestData",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("dataName", dataName)
                });
            traceMethod.TraceEnter();
            const string myCommandText =
                "SELECT WFRELDATA.ID_PROCESS, WFPROCESS_INST_RELDATA.ID_RELDATA, WFPROCESS_INST_RELDATA.ID_DATASET FROM WFPROCESS_INST_RELDATA, WFRELDATA " +
                "WHERE WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND " +
                "       WFRELDATA.NAME=@DATA_NAME AND " +
                "       WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@ID_PROCESS_INST";
            var paramArray = new Hashtable
            {
                {"@ID_PROCESS_INST", processInstanceId},
                {"@DATA_NAME", dataName}
            };
            var myDataSet = myDataAccess.ExecuteQuery(myCommandText, paramArray, "WFPROCESS_INST_RELDATA");
            // An empty result counts as an error: the dataset is disposed and an
            // InvalidOperationException is traced and thrown, so a caller never receives null.
            if (myDataSet.Tables[0].Rows.Count == 0)
            {
                myDataSet.Dispose();
                var ex = new InvalidOperationException("The request data does not exist.");
                traceMethod.TraceThrow(ex);
                throw ex;
            }
            // Only the first row is returned; if the name matches more than one row, the rest are
            // ignored. The row stays attached to its table in the query's dataset.
            var result = myDataSet.Tables[0].Rows[0];
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Same lookup and error handling as the name-based overload, but it matches the relevant
        /// data by its id, so both overloads return the same three columns.
        /// </summary>
        public DataRow GetRequestData(int processInstanceId, int relevantDataId)
        {
            var traceMethod = GetTrace("GetRequestData",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("relevantDataId", relevantDataId)
                });
            traceMethod.TraceEnter();
            const string myCommandText =
                "SELECT WFRELDATA.ID_PROCESS, WFPROCESS_INST_RELDATA.ID_RELDATA, WFPROCESS_INST_RELDATA.ID_DATASET FROM WFPROCESS_INST_RELDATA, WFRELDATA " +
                "WHERE WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND " +
                "       WFRELDATA.ID_RELDATA=@ID_RELDATA AND " +
                "       WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@ID_PROCESS_INST";
            var paramArray = new Hashtable
            {
                {"@ID_PROCESS_INST", processInstanceId},
                {"@ID_RELDATA", relevantDataId}
            };
            var myDataSet = myDataAccess.ExecuteQuery(myCommandText, paramArray, "WFPROCESS_INST_RELDATA");
            if (myDataSet.Tables[0].Rows.Count == 0)
            {
                myDataSet.Dispose();
                var ex = new InvalidOperationException("The request data does not exist.");
                traceMethod.TraceThrow(ex);
                throw ex;
            }
            var result = myDataSet.Tables[0].Rows[0];
            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Returns, for a request, the first value (NUM_VALUE=1) of each runtime FILE dataset whose
        /// content is not stored in the database, along with its file name, creation date and
        /// dataset id.
        /// </summary>
        private DataSet GetRequestFileDataset(int processInstanceId)
        {
            var traceMethod = GetTrace("GetRequestFileDataset",
                new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>("processInstanceId", processInstanceId)});
            traceMethod.TraceEnter();
            // Under standard SQL, STOREINDB <> 'Y' is not true when STOREINDB is NULL, so datasets
            // with a null flag are left out as well as those flagged 'Y'.
            const string myCommandText =
                "SELECT DV.ID_DATASET,DV.NUM_VALUE,D.RUNTIME,D.DATE_CREATION,DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME"
                + " FROM WFPROCESS_INST_RELDATA PIR,WFDATASET_VALUE DV,WFDATASET D"
                + " WHERE DV.ID_DATASET=D.ID_DATASET AND PIR.ID_DATASET=D.ID_DATASET AND PIR.ID_PROCESS_INST=@ID_PROCESS_INST AND D.ID_DATATYPE='FILE' AND D.RUNTIME='Y' AND DV.NUM_VALUE=1 AND"
                + " D.STOREINDB <> 'Y'";
            var paramArray = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };
            var dataset = myDataAccess.ExecuteQuery(myCommandText, paramArray, "WFDATASET_VALUE");

            traceMethod.TraceReturnValue(dataset);
            return dataset;
        }

        /// <summary>
        /// Builds the upper-case names of the request's relevant data that are flagged as locked
        /// and whose lock is still within the configured timeout.
        /// </summary>
        private List<string> GetRequestLockedData(int processInstanceId)
        {
            var traceMethod = GetTrace("GetRequestLockedData",
                new List<KeyValuePair<string, object>> {new KeyValuePair<string, object>("processInstanceId", processInstanceId)});
            traceMethod.TraceEnter();
            var lockedData = new List<string>();
            const string myCommandText =
                "SELECT WFRELDATA.NAME, WFPROCESS_INST_RELDATA.DATE_LOCK " +
                "FROM WFPROCESS_INST_RELDATA, WFRELDATA " +
                "WHERE (WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA)" +
                "   AND (WFPROCESS_INST_RELDATA.ID_PROCESS_INST=@ID_PROCESS_INST)" +
                "   AND (WFPROCESS_INST_RELDATA.DATALOCK='Y')";
            var paramArray = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };
            var myDataSet = myDataAccess.ExecuteQuery(myCommandText, paramArray, "WFPROCESS_INST_RELDATA");
            // Taken once in UTC before the loop, so every row is compared with the same instant;
            // this assumes DATE_LOCK is stored in UTC.
            var nowDate = DateTime.UtcNow;
            foreach (DataRow reldata in myDataSet.Tables["WFPROCESS_INST_RELDATA"].Rows)
            {
                // A missing lock date becomes DateTime.MinValue, so such a row always counts as
                // expired and is skipped.
                var lockDate = DataAccess.GetDateTimeFieldValue(reldata, "DATE_LOCK", DateTime.MinValue);
                // A lock expires once the timeout has passed. Example with a 30 minute timeout and
                // a lock at 10:00: at 10:29 the name is added, at 10:30 it is skipped. Names
                // already present in upper case are skipped too, so "Doc" and "DOC" appear once.
                if (nowDate >= lockDate.AddMinutes(Settings.EngineDataProtectionLockTimeout) ||
                    lockedData.Contains(DataAccess.GetStringFieldValue(reldata, "NAME", string.Empty).ToUpper()))
                {
                    continue;
                }

                lockedData.Add(DataAccess.GetStringFieldValue(reldata, "NAME", string.Empty).ToUpper());
            }

            myDataSet.Dispose();

            traceMethod.TraceReturnValue(lockedData);
            return lockedData;
        }

        /// <summary>
        /// Returns the text of the first value (NUM_VALUE=1) of the dataset bound to the given
        /// relevant data of the request. Callers below treat it as one username, a comma-separated
        /// list, or "*".
        /// </summary>
        private string GetUsernamesFromRequestData(int processInstanceId, int reldataAssignId)
        {
            var traceMethod = GetTrace("GetUsernamesFromRequestData",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("reldataAssignId", reldataAssignId)
                });
            traceMethod.TraceEnter();
            const string whereClause =
                "SELECT DV.VALUE_TEXT FROM WFPROCESS_INST_RELDATA PR,WFDATASET_VALUE DV WHERE PR.ID_PROCESS_INST=@ID_PROCESS_INST AND PR.ID_RELDATA=@ID_RELDATA AND PR.ID_DATASET=DV.ID_DATASET "
                + " AND DV.NUM_VALUE=1";
            var paramArray = new Hashtable { { "@ID_RELDATA", reldataAssignId }, { "@ID_PROCESS_INST", processInstanceId } };
            var result = DataAccess.GetStringFieldValue(myDataAccess.ExecuteScalar(whereClause, paramArray));

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Finds the id of an active user with exactly this username; a null username is rejected
        /// with an ArgumentException.
        /// </summary>
        private int GetUserId(string username)
        {
            var traceMethod = GetTrace("GetUserId",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("username", username)
                });
            traceMethod.TraceEnter();
            if (username == null)
            {
                var ex = new ArgumentException("A username is required");
                traceMethod.TraceThrow(ex);
                throw ex;
            }
            const string whereClause =
                "SELECT ID_USER FROM USERS WHERE ACTIVE='Y' AND USERNAME=@USERNAME";
            var paramArray = new Hashtable { { "@USERNAME", username } };
            // The -1 passed in both calls is the result when no active user matches, and callers
            // test for that value to detect an unknown username.
            var result = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(whereClause, paramArray, -1), -1);

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Get the user Id (in database) with the username specified in the request data
        /// </summary>
        /// <param name="processInstanceId">ID of the request</param>
        /// <param name="reldataAssignId">ID of the process relevant data associated to the task</param>
        /// <returns>The Id of the user the task is assigned to.</returns>
        public int GetUserIdFromRequestData(int processInstanceId, int reldataAssignId)
        {
            var traceMethod = GetTrace("GetUserIdFromRequestData",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("reldataAssignId", reldataAssignId)
                });
            traceMethod.TraceEnter();
            // The whole text is treated as one username, with no splitting on commas.
            var username = GetUsernamesFromRequestData(processInstanceId, reldataAssignId);
            // A null or blank value ends the lookup with -1, the same result as an unknown user,
            // so callers cannot tell the cases apart from the return value alone.
            if (username == null)
            {
                traceMethod.TraceInformation("Username is null");
                traceMethod.TraceReturnValue(-1);
                return -1;
            }

            username = username.Trim();
            if (username == string.Empty)
            {
                traceMethod.TraceInformation("Username contains an empty string");
                traceMethod.TraceReturnValue(-1);
                return -1;
            }
            username = username.Trim();

            var result = GetUserId(username);

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Get the list of user Ids (in database) with the username specified in the request data
        /// </summary>
        /// <param name="processInstanceId">ID of the request</param>
        /// <param name="reldataAssignId">ID of the process relevant data associated to the task</param>
        /// <param name="participantId">The unique identifier of the participant to which this task is assigned to. Use -1 if the task is assigned to a nameset (only a list of users)</param>
        /// <param name="includeAllUserId">True if -1 userIds should be included in result; false otherwise</param>
        /// <returns>The Ids of the users the task is assigned to.</returns>
        private List<int> GetUserIdListFromRequestData(int processInstanceId, int reldataAssignId, int participantId, bool includeAllUserId)
        {
            // Unlike GetUserIdFromRequestData, this method accepts a list and a wildcard and
            // returns an empty list rather than -1 when nothing is stored.
            var traceMethod = GetTrace("GetUserIdListFromRequestData",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("reldataAssignId", reldataAssignId),
                    new KeyValuePair<string, object>("participantId", participantId),
                    new KeyValuePair<string, object>("includeAllUserId", includeAllUserId)
                });

            traceMethod.TraceEnter();

            var userIdList = new List<int>();
            var usernameList = GetUsernamesFromRequestData(processInstanceId, reldataAssignId);

            if (usernameList == null)
            {
                traceMethod.TraceInformation("Usernames list is null");
                traceMethod.TraceReturnValue(userIdList);
                return userIdList;
            }

            usernameList = usernameList.Trim();
            if (usernameList == string.Empty)
            {
                traceMethod.TraceInformation("Usernames list contains an empty string");
                traceMethod.TraceReturnValue(userIdList);
                return userIdList;
            }

            // "*" expands to every user of the participant only when a real participant id is
            // given; with participantId -1 it falls through and "*" is looked up as an ordinary
            // username.
            if (usernameList == "*" && participantId != -1)
            {
                userIdList = ParticipantMembersManager.GetParticipantUserIdList(participantId);
                traceMethod.TraceReturnValue(userIdList);
                return userIdList;
            }

            // Each entry is trimmed and resolved on its own. Example " alice, ,bob" where bob is
            // unknown: with includeAllUserId false the result is [alice's id]; with true it is
            // [alice's id, -1, -1], one -1 for the blank entry and one for bob.
            var users = usernameList.Split(',');
            foreach (var user in users)
            {
                var userId = -1;
                var username = user.Trim();
                if (username != string.Empty)
                {
                    userId = GetUserId(username);
                    if (userId == -1)
                    {
                        // An unknown username is logged as an error but does not stop the loop; it
                        // just yields -1.
                        traceMethod.TraceError("Username " + username + " not found");
                    }
                }
                else
                {
                    traceMethod.TraceInformation("Username contains an empty string");
                }

                // With includeAllUserId true, the list keeps one entry per comma-separated item,
                // so positions line up with the stored names.
                if (includeAllUserId || userId != -1)
                {
                    userIdList.Add(userId);
                }
            }

            traceMethod.TraceReturnValue(userIdList);
            return userIdList;
        }

        /// <summary>
        /// Get the language of a user
        /// The portal unique language has priority (if it's defined)
        /// </summary>
        /// <param name="user">A user</param>
        /// <returns>The language</returns>
        private string GetUserLanguage(WorkflowUserIdentity user)
        {
            var traceMethod = GetTrace("GetUserLanguage",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("user", user)
                });
            traceMethod.TraceEnter();

            // Any non-empty portal-wide language overrides the user's own setting, so user is not
            // read in that case.
            if (!string.IsNullOrEmpty(Settings.PortalUniqueLanguage))
            {
                traceMethod.TraceReturnValue(Settings.PortalUniqueLanguage);
                return Settings.PortalUniqueLanguage;
            }

            // Otherwise the user's language is used, and if it is null or empty the default
            // notification language applies. Example: no portal language and user.Language ""
            // gives the configured default.
            var language = !string.IsNullOrEmpty(user.Language)
                ? user.Language
                : Settings.EngineNotificationDefaultLanguage;

            traceMethod.TraceReturnValue(language);
            return language;
        }

        /// <summary>
        /// Loads one user row by id with the username and names of their manager.
        /// </summary>
        private DataSet GetUsers(int userId)
        {
            var traceMethod = GetTrace("GetUsers",
                new List<KeyValuePair<string, object>>()
                {
                    new KeyValuePair<string, object>("userId", userId)
                });
            traceMethod.TraceEnter();
            // The LEFT JOIN keeps users with no manager or an unknown manager id; their MANAGER
            // columns are null. An unknown user id gives an empty USERS table, not an error.
            const string myCommandText =
                "SELECT U1.*, U2.USERNAME AS MANAGER, U2.LASTNAME AS MANAGER_LASTNAME, U2.FIRSTNAME AS MANAGER_FIRSTNAME FROM USERS U1 " +
                "LEFT JOIN USERS U2 ON U1.ID_USER_MANAGER=U2.ID_USER " +
                "WHERE U1.ID_USER=@ID_USER";
            var paramArray = new Hashtable { { "@ID_USER", userId } };
            var result = myDataAccess.ExecuteQuery(myCommandText, paramArray, "USERS");

            traceMethod.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Tests membership in three steps and stops at the first match: the user mapped directly,
        /// then through one of the user's groups, then through the user's directory.
        /// </summary>
        private bool IsUserAParticipantMember(int userId, int participantId)
        {
            var traceMethod = GetTrace("IsUserAParticipantMember",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("userId", userId),
                    new KeyValuePair<string, object>("participantId", participantId)
                });

            traceMethod.TraceEnter();
            const string whereClause = "SELECT COUNT(WFPARTICIPANT_MAPTO.ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO='USERS' AND ID_USER=@ID_USER";
            // The same parameter table serves all three queries, since each uses only @ID_USER and
            // @ID_PARTICIPANT.
            var paramArray = new Hashtable { { "@ID_USER", userId }, { "@ID_PARTICIPANT", participantId } };
            // A missing count value is read as 0, which counts as not a member.
            var countUsers = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(whereClause, paramArray), 0);
            if (countUsers > 0)
            {
                traceMethod.TraceReturnValue(true);
                return true;
            }

            const string whereClause1 = "SELECT COUNT(WFPARTICIPANT_MAPTO.ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO='GROUPS' AND EXISTS (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER AND USERS_GROUPS.ID_GROUP=WFPARTICIPANT_MAPTO.ID_GROUP)";
            countUsers = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(whereClause1, paramArray), 0);
            if (countUsers > 0)
            {
                traceMethod.TraceReturnValue(true);
                return true;
            }

            // The subquery matches the participant's directory against the directory stored on the
            // user's row; if the user is not found, the subquery gives no value and the count is
            // 0.
            const string whereClause2 = "SELECT COUNT(WFPARTICIPANT_MAPTO.ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID_PARTICIPANT AND MAPTO='DIRECTORY' AND ID_DIRECTORY=(SELECT ID_DIRECTORY FROM USERS WHERE ID_USER=@ID_USER)";
            countUsers = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(whereClause2, paramArray), 0);
            traceMethod.TraceReturnValue(countUsers > 0);
            return countUsers > 0;
        }

        /// <summary>
        /// Generated once per instance in the "N" format, 32 hex digits with no hyphens, so each
        /// manager object has its own id.
        /// </summary>
        private readonly string classInstanceId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Local time, unlike the UTC time used for lock checks.
        /// </summary>
        private readonly DateTime classInstanceCreatedAt = DateTime.Now;

        #endregion

        #region Sub Classes

        /// <summary>
        /// Created on first access and reused for later calls on this instance, with the same
        /// settings and data access; the two properties below follow the same pattern.
        /// </summary>
        private ParticipantMembersManager ParticipantMembersManager => participantMembersManager ?? (participantMembersManager = new ParticipantMembersManager(Settings, myDataAccess));

        private ProcessesManager ProcessesManager => processesManager ?? (processesManager = new ProcessesManager(Settings, myDataAccess));

        private WorkflowDataManager WorkflowDataManager => workflowDataManager ?? (workflowDataManager = new WorkflowDataManager(Settings, myDataAccess));

        #endregion
    }
}
