/*
 * Static helpers that let an emailed reply act on a workflow action. They find the process and
 * activity from a message thread index, check that the reply's sender may act on it, load the
 * action context, copy the request's form archive to a temp file and complete the action. All
 * database lookups build a new DataAccess from the static provider and source fields, and every
 * log call uses the static root path and trace level. Set these through the write-only properties
 * before any call. Failures are mostly caught and logged, and the caller gets a sentinel back: 0,
 * -1, an empty string or null.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    public class EngineFacade
    {
        public enum DalviVioErrorType
        {
            Generic = 1,
            DataLocking = 2
        };

        /// <summary>
        /// Write-only configuration. Each value goes into a static field shared by every call and
        /// every thread, so set them once before any lookup runs.
        /// </summary>
        public static string AppRootPath
        {
            set => appRootPath = value;
        }
        public static int LogTraceLevel
        {
            set => logTraceLevel = value;
        }
        public static string DalviVioDbSource
        {
            set => dalviVioDbSource = value;
        }
        public static string DalviVioDbProvider
        {
            set => dalviVioDbProvider = value;
        }

        /// <summary>
        /// CloseWfgAction clears this at its start; it returns its error text rather than storing
        /// it here.
        /// </summary>
        public static string ErrorMessage { get; private set; } = "";
        public static DalviVioErrorType ErrorType { get; } = DalviVioErrorType.Generic;

        private static string appRootPath = "";
        /// <summary>
        /// Stays 2 until LogTraceLevel is set. It is passed into every Helper.WriteLog call, next
        /// to each message's own level.
        /// </summary>
        private static int logTraceLevel = 2;
        /// <summary>
        /// Both database settings stay empty until set, and every method that builds a DataAccess
        /// uses them.
        /// </summary>
        private static string dalviVioDbSource = "";
        private static string dalviVioDbProvider = "";

        /// <summary>
        /// Starts the action as an interactive action and returns its context, parsed from the
        /// context XML. A thread index that is not empty takes precedence, and the numeric ids are
        /// used only when the index is empty. A null index does not equal string.Empty, so it also
        /// takes the thread-index branch. Any exception is swallowed, so the caller only ever sees
        /// null on failure.
        /// </summary>
        public static DalviVio.My.Data.ContextParameters GetWfgContext(string emailThreadIndex, int processInstId, int activityInstId,
            Selnotec.Workflow.Security.WorkflowUserIdentity workflowUserIdentity, Selnotec.Workflow.Engine.WorkflowsManager myWfManager)
        {
            string wfgContextString = string.Empty;

            // Initialize the action and get the instance data.
            try
            {
                if (emailThreadIndex != string.Empty)
                {
                    // The action is started before its context is read. If the start throws, the
                    // read is skipped, the string stays empty and null is returned.
                    myWfManager.StartInteractiveAction(emailThreadIndex, workflowUserIdentity);
                    wfgContextString = myWfManager.GetActionContext(emailThreadIndex, workflowUserIdentity).GetXml();
                }
                else
                {
                    myWfManager.StartInteractiveAction(processInstId, activityInstId, workflowUserIdentity);
                    wfgContextString = myWfManager.GetActionContext(processInstId, activityInstId, workflowUserIdentity).GetXml();
                }

                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetWfgContext : Action context is retrieved ", logTraceLevel, 4);
            }
            catch (Exception)
            {
            }

            // An empty string means either a caught failure or empty XML. Both give null, so
            // callers must check for null before using the context, for example before
            // CloseWfgAction.
            if (wfgContextString == string.Empty)
                return null;

            Helper.WriteLog(appRootPath, "WFGContent string: " + wfgContextString, logTraceLevel, 4);

            return new DalviVio.My.Data.ContextParameters(wfgContextString);
        }
        /// <summary>
        /// Returns the ID_USER_ASSIGNEE of one action. It returns 0 when either id is zero or
        /// negative, when the query throws, or when GetInt32FieldValue falls back to its default of
        /// 0. ValidateApprover treats any value that is not above 0 as "not assigned yet".
        /// </summary>
        public static int GetAssigneeId(int processInstId, int activityInstId)
        {
            int assigneeId = 0;

            if (processInstId <= 0 || activityInstId <= 0)
                return assigneeId;

            try
            {
                DataAccess dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);

                Hashtable parameter = new Hashtable
                {
                    {"@ID_PROCESS_INST", processInstId},
                    {"@ID_ACTIVITY_INST", activityInstId}
                };

                // The ids are bound as named parameters from the hashtable, not concatenated into
                // the SQL.
                assigneeId = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_USER_ASSIGNEE FROM WFACTIVITY_INST " +
                                        "WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST", parameter), 0);
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetAssigneeId : Error getting action assignee user ID: " + ex.Message, logTraceLevel, 3, ex);
            }

            return assigneeId;
        }
        /// <summary>
        /// Maps an email thread index back to its process and activity instance ids. Both out
        /// values stay -1 when the index is empty or shorter than 29 characters, when the query
        /// finds no row, or when it throws. For example, with a 40-character index only its first
        /// 29 characters are searched, with BeginsWith. Any row whose MSG_THREAD_INDEX starts with
        /// them matches, and only the first row returned is used.
        /// </summary>
        public static void GetProcessInstIdActivityInstIdFromThreadIndex(string threadIndex, out int processInstId, out int activityInstId)
        {
            // Initialize out parameters
            processInstId = -1;
            activityInstId = -1;

            // The out parameters are set before these early returns, so callers always get -1 on
            // these paths.
            if (threadIndex == string.Empty)
                return;

            if (threadIndex.Length < 29)
                return;

            try
            {
                var dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);

                FilterCriteriaCollection filters = new FilterCriteriaCollection();

                filters.Add(new FilterCriteria("MSG_THREAD_INDEX", threadIndex.Substring(0, 29), "MSG_THREAD_INDEX",
                    ComparisonOperators.BeginsWith));

                Hashtable parameters = new Hashtable();
                string query = "SELECT ID_PROCESS_INST, ID_ACTIVITY_INST FROM WFACTIVITY_INST" +
                               dataAccess.BuildFilterCriterias(parameters, filters, "WHERE");

                var ds = dataAccess.ExecuteQuery(query, parameters, "WFACTIVITY_INST");

                // With an empty result, Rows[0] throws. The catch below then logs it, and both
                // values keep their earlier -1.
                processInstId = DataAccess.GetInt32FieldValue(ds.Tables[0].Rows[0], "ID_PROCESS_INST", -1);
                activityInstId = DataAccess.GetInt32FieldValue(ds.Tables[0].Rows[0], "ID_ACTIVITY_INST", -1);

                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetProcessInstIdActivityInstIdFromThreadIndex: RequestID/ActionID -> " + processInstId + "/" + activityInstId, logTraceLevel, 4);
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetProcessInstIdActivityInstIdFromThreadIndex: Error getting MSG Thread Index: " + ex.Message,
                    logTraceLevel, 3, ex);
            }
        }
        /// <summary>
        /// The reverse of the thread-index lookup. It returns the MSG_THREAD_INDEX stored for the
        /// pair, or an empty string when an id is zero or negative, on error, or when
        /// GetStringFieldValue falls back to its default.
        /// </summary>
        public static string GetMsgThreadIndex(int processInstId, int activityInstId)
        {
            string threadIndex = string.Empty;

            if (processInstId <= 0 || activityInstId <= 0)
                return threadIndex;

            try
            {
                DataAccess dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);

                Hashtable parameter = new Hashtable
                {
                    {"@ID_PROCESS_INST", processInstId},
                    {"@ID_ACTIVITY_INST", activityInstId}
                };

                threadIndex = DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar("SELECT MSG_THREAD_INDEX FROM WFACTIVITY_INST " +
                                        "WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST", parameter), string.Empty);
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetMsgThreadIndex: Error getting MSG Thread Index: " + ex.Message, logTraceLevel, 3, ex);
            }

            return threadIndex;
        }
        /// <summary>
        /// Finds the active user (ACTIVE = 'Y') whose EMAIL equals the address exactly. It returns
        /// that ID_USER, or 0 when the address is blank, no user matches, or the query fails. The
        /// address must not be null, because Trim is called before the try; ValidateApprover
        /// rejects null before calling.
        /// </summary>
        private static int GetUserIdFromEmail(string emailAddress)
        {
            int userId = 0;

            if (emailAddress.Trim() == string.Empty)
                return userId;

            try
            {
                DataAccess dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);

                Hashtable parameter = new Hashtable
                {
                    {"@EMAIL", emailAddress},
                    {"@ACTIVE", "Y"}
                };
                DataSet usersDataSet =
                    dataAccess.ExecuteQuery(
                        "SELECT USERNAME, ID_USER FROM USERS WHERE EMAIL=@EMAIL AND ACTIVE=@ACTIVE", parameter,
                        "USERS");

                // Several active users can share one address. The query has no ORDER BY, so the
                // user taken is whichever row the database returns first, and that choice is
                // written to the log.
                if (usersDataSet.Tables[0].Rows.Count > 1)
                {
                    Helper.WriteLog(appRootPath, "Warning: there is more than one user associated with this email (" + emailAddress + "). Connected user: " + 
                        DataAccess.GetStringFieldValue(usersDataSet.Tables[0].Rows[0], "USERNAME", string.Empty), logTraceLevel, 1);

                    // The full list of matching usernames is written only when the configured
                    // trace level is above 2.
                    if (logTraceLevel > 2)
                    {
                        //print all users in the log
                        string userList = usersDataSet.Tables[0].Rows.Cast<DataRow>().Aggregate("List of users with the same email : ",
                            (current, row) => current + DataAccess.GetStringFieldValue(row, "USERNAME", string.Empty) + " ");

                        Helper.WriteLog(appRootPath, userList, 3);
                    }
                }


                // Zero rows leaves userId at 0, which ValidateApprover treats as an unknown
                // sender.
                if (usersDataSet.Tables[0].Rows.Count > 0)
                {
                    userId = DataAccess.GetInt32FieldValue(usersDataSet.Tables[0].Rows[0], "ID_USER", 0);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetUserFromEmail: Error getting user info: " + ex.Message,
                    logTraceLevel, 3, ex);
            }

            return userId;
        }
        /// <summary>
        /// Puts a copy of the request's form archive in tempFolderPath as "&lt;datasetId&gt;-1.htm"
        /// and returns that path, or an empty string. The dataset comes from the FORM_ARCHIVE
        /// related data of the process. Its bytes come from the database when
        /// GetProcessFileFromDatabase returns content. Otherwise the file is copied from a dated
        /// subfolder of requestFormDataFolderPath.
        /// </summary>
        public static string PrepareLastFormArchiveFilePath(int processInstId, string requestFormDataFolderPath, string tempFolderPath)
        {
            string formArchivePath = string.Empty;
            string tempFileName1 = string.Empty;

            if (processInstId <= 0 || requestFormDataFolderPath == string.Empty)
                return tempFileName1;

            // GetWfgValue returns an empty string both when no row matches and when the query
            // fails. Both cases reach the final else and log that no dataset was found.
            string datasetId = GetWfgValue(string.Concat(string.Concat(string.Concat("select wir.id_dataset from wfprocess_inst_reldata wir left join wfreldata w on wir.id_reldata=w.id_reldata ",
                    "join wfdataset_value wv on wir.id_dataset=wv.id_dataset join wfprocess_inst wi on wir.id_process_inst=wi.id_process_inst "),
                    "where w.name='FORM_ARCHIVE' "), "and wir.id_process_inst=", processInstId.ToString()));

            // A null result below means STOREINDB is not "Y", no row was found, or the read
            // failed. In each case the code falls back to the archive folder.
            if (datasetId != string.Empty)
            {
                // Verify if STOREINDB flag is set to "Y" --> get data stream from database
                var archiveDataStream = GetProcessFileFromDatabase(Convert.ToInt32(datasetId));

                if (archiveDataStream != null)
                {
                    tempFileName1 = tempFolderPath + "\\" + datasetId + "-1.htm";

                    try
                    {
                        System.IO.File.WriteAllBytes(tempFileName1, archiveDataStream);
                    }
                    catch (Exception ex)
                    { Helper.WriteLog(appRootPath, "Error writing form archive data stream to temp file path: " + tempFileName1, logTraceLevel, ex); }
                    
                }
                else // --> get file from the form archive folder
                {                   
                    string archiveCreationDay = GetWfgValue(string.Concat(string.Concat(string.Concat("select wi.date_open from wfprocess_inst_reldata wir left join wfreldata w on wir.id_reldata=w.id_reldata ",
                        "join wfdataset_value wv on wir.id_dataset=wv.id_dataset join wfprocess_inst wi on wir.id_process_inst=wi.id_process_inst "),
                        "where w.name='FORM_DATA' "), "and wir.id_process_inst=", processInstId.ToString()));

                    // Keeps only the text before the first space, so a value such as "D T" becomes
                    // "D", the date part before Convert.ToDateTime parses it. If the value has no
                    // space, IndexOf gives -1, Substring(0, 0) yields an empty string, and the
                    // path stays empty.
                    archiveCreationDay = archiveCreationDay.Substring(0, (archiveCreationDay.IndexOf(" ", StringComparison.Ordinal) + 1)).Trim();
                    var fullFilePath = string.Empty;
                    if (archiveCreationDay != string.Empty)
                    {
                        // Day and month are padded to two digits, for example 7 becomes "07". A
                        // four-digit year passes through "{0:00}" unchanged. Parsing uses the
                        // current culture.
                        var day = string.Format("{0:00}", Convert.ToDateTime(archiveCreationDay).Day);
                        var month = string.Format("{0:00}", Convert.ToDateTime(archiveCreationDay).Month);
                        var year = string.Format("{0:00}", Convert.ToDateTime(archiveCreationDay).Year);

                        // The "year\month\day\" part is appended straight after
                        // requestFormDataFolderPath, so that folder path needs its own trailing
                        // separator.
                        fullFilePath = year + "\\" + month + "\\" + day + "\\";
                    }

                    if (fullFilePath != string.Empty && datasetId != string.Empty)
                        formArchivePath = requestFormDataFolderPath + fullFilePath + datasetId + "-1.htm";

                    if (formArchivePath != string.Empty)
                    {
                        var formArchiveFile = new System.IO.FileInfo(formArchivePath);

                        if (formArchiveFile.Exists)
                        {
                            tempFileName1 = tempFolderPath + "\\" + datasetId + "-1.htm";
                            // Overwrite is true, so a repeated call for the same dataset replaces
                            // the earlier temp copy.
                            formArchiveFile.CopyTo(tempFileName1, true);
                        }
                        else
                            Helper.WriteLog(appRootPath, "FormArchive Path found but archive file is missing", logTraceLevel, 4);
                    }
                    else
                        Helper.WriteLog(appRootPath, "Unable to get the file path for current form archive", logTraceLevel, 4);
                }
            }
            else
                Helper.WriteLog(appRootPath, "form archive ID_Dataset not found", logTraceLevel);

            return tempFileName1;
        }
        /// <summary>
        /// Returns the stored file bytes for a dataset only when the first joined row has STOREINDB
        /// equal to "Y"; a missing flag reads as "N". It returns null for an id of zero or below,
        /// for no rows, for any other flag, or for an exception. A database NULL in
        /// VALUE_FILE_CONTENT fails the byte[] cast and is caught.
        /// </summary>
        private static byte[] GetProcessFileFromDatabase(int datasetId)
        {
            byte[] content = null;

            if (datasetId <= 0)
                return null;

            try
            {
                var dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);
                var parameter = new Hashtable {{"@ID_DATASET", datasetId}};

                var ds = dataAccess.ExecuteQuery("SELECT DV.VALUE_FILE_CONTENT, D.STOREINDB " +
                                                    " FROM WFDATASET_VALUE DV INNER JOIN WFDATASET D ON DV.ID_DATASET=D.ID_DATASET " +
                                                    " WHERE DV.ID_DATASET=@ID_DATASET", parameter, "WFDATASET_VALUE");

                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], "STOREINDB", "N") == "Y")
                    {
                        Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetProcessFileFromDatabase: STOREINDB is Y, returning byte stream for file data...", logTraceLevel, 4);
                        content = (byte[])ds.Tables[0].Rows[0]["VALUE_FILE_CONTENT"];
                    }
                    else
                        Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetProcessFileFromDatabase: STOREINDB is not Y ", logTraceLevel, 4);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetProcessFileFromDatabase: Error getting WFDATASET value for ID (" + datasetId + "): " + ex.Message,
                    logTraceLevel, 3, ex);
            }

            return content;
        }
        /// <summary>
        /// Decides who the emailed reply acts as. The sender must map to an active user, then is
        /// checked in this order: direct assignee, team member who can be assigned the action, then
        /// delegatee. The first two return the sender's own identity. The delegatee case returns
        /// the identity of the user being delegated for. Anything else returns null. The identity
        /// is built with CoreProcess settings, not with the static DalviVio database fields.
        /// </summary>
        public static Selnotec.Workflow.Security.WorkflowUserIdentity ValidateApprover(string emailAddress, int processInstId, int activityInstId)
        {
            if (!string.IsNullOrEmpty(emailAddress) && emailAddress.Trim() != string.Empty)
            {
                int userIDFromEmail = GetUserIdFromEmail(emailAddress);                

                var userIdentity = new Selnotec.Workflow.Security.WorkflowUserIdentity(userIDFromEmail, CoreProcess.Settings.DatabaseProviderName,
                    CoreProcess.Settings.DatabaseConnectionString);

                // The identity above is built even for an unknown sender, but it is only used
                // inside this branch.
                if (userIDFromEmail != 0)
                {
                    Helper.WriteLog(appRootPath, $"DalviVioRuntimeService: ValidateApprover : approver identified (ID#: {userIDFromEmail})", logTraceLevel, 4);
                    int assignedUserId = GetAssigneeId(processInstId, activityInstId);

                    Helper.WriteLog(appRootPath, assignedUserId > 0
                        ? $"DalviVioRuntimeService: ValidateApprover : action has been assigned to User ID: {assignedUserId}"
                        : "DalviVioRuntimeService: ValidateApprover : action has not been assigned to any user yet", logTraceLevel, 4);

                    // An exact assignee match returns at once, so the team and delegation checks
                    // run only for users other than the assignee.
                    if (assignedUserId == userIdentity.UserId)
                    {
                        Helper.WriteLog(appRootPath, "Approver identity (" + emailAddress + ") OK", logTraceLevel);
                        Helper.WriteLog(appRootPath, $"Approver username : {userIdentity.Username}, email address={emailAddress}, user ID={userIdentity.UserId}", logTraceLevel, 4);

                        return userIdentity;
                    }

                    // Verify if is teamMember
                    if (userIdentity.IsAssignableToAction(processInstId, activityInstId))
                    {
                        Helper.WriteLog(appRootPath, "DalviVioRuntimeService: ValidateApprover"
                                                        + " : " + userIdentity.Username + " is a team action member", logTraceLevel, 4);

                        Helper.WriteLog(appRootPath, "Approver identity (" + emailAddress + ") OK", logTraceLevel);
                        Helper.WriteLog(appRootPath, $"Approver username : {userIdentity.Username}, email address={emailAddress}, user ID={userIdentity.UserId}", logTraceLevel, 4);


                        return userIdentity;
                    }

                    // Verify if is a delegatee
                    Selnotec.Workflow.Security.WorkflowDelegatedUserIdentity delegatedUserIdentity;

                    // Uses the engine lock timeout from settings. On success the out parameter
                    // holds the user being delegated for, and that identity is returned instead of
                    // the sender's.
                    if (userIdentity.CanCompleteActionAsDelegatee(processInstId, activityInstId, CoreProcess.Settings.EngineDataProtectionLockTimeout, out delegatedUserIdentity))
                    {
                        Helper.WriteLog(appRootPath, 
                            $"DalviVioRuntimeService: ValidateApprover : {userIdentity.Username} (user ID={userIdentity.UserId}) is a delegatee of the approver {delegatedUserIdentity.Username} (user ID={delegatedUserIdentity.UserId})"                            , 
                            logTraceLevel, 4
                            );

                        Helper.WriteLog(appRootPath, "Delegatee approver identity (" + emailAddress + ") OK", logTraceLevel);
                        Helper.WriteLog(appRootPath, $"Delegatee approver username : {userIdentity.Username}, email address={emailAddress}, user ID={userIdentity.UserId} " +
                                                        $"on behalf of {delegatedUserIdentity.Username} (user ID={delegatedUserIdentity.UserId})", logTraceLevel, 4);
                        return delegatedUserIdentity;
                    }
                    else
                    { Helper.WriteLog(appRootPath, "DalviVioRuntimeService: ValidateApprover: " + userIdentity.Username + " is not a participant of the action", logTraceLevel); }

                    // The sender is known but is not the assignee, not a team member and not a
                    // delegatee, so the reply is refused.
                    return null;

                }
                else
                { Helper.WriteLog(appRootPath, "DalviVioRuntimeService: ValidateApprover: Email address does not return proper user profile. Make sure reply email address matches the one used in DalviVio user account", logTraceLevel); }
            }
            else
            { Helper.WriteLog(appRootPath, "DalviVioRuntimeService: ValidateApprover: Email address is empty", logTraceLevel); }

            return null;
        }
        /// <summary>
        /// Forwards to the manager's core cancellation for the given pair and user. The last
        /// argument is always true.
        /// </summary>
        public static void CancelAssignment(int processInstanceId, int activityInstanceId, Selnotec.Workflow.Engine.WorkflowsManager myWfManager, Selnotec.Workflow.Security.WorkflowUserIdentity currentUserIdentity)
        {
            myWfManager.CancelActionAssignmentCore(processInstanceId, activityInstanceId, currentUserIdentity, true);
        }
        /// <summary>
        /// Completes the action by thread index, sending the context XML as its output. It returns
        /// an empty string on success, or the exception message on failure. A null context makes
        /// GetXml throw inside the try, so it comes back as an error string and is not propagated.
        /// </summary>
        public static string CloseWfgAction(string threadIndex, DalviVio.My.Data.ContextParameters wfgContext, Selnotec.Workflow.Security.WorkflowUserIdentity currentUserIdentity, Selnotec.Workflow.Engine.WorkflowsManager myWfManager)
        {
            string error = string.Empty;
            ErrorMessage = string.Empty;

            try
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: CloseWfgAction : Preparing to complete approval action...", logTraceLevel, 3);

                // Execute the current process.
                myWfManager.CompleteAction(threadIndex, currentUserIdentity, wfgContext.GetXml());
            }
            catch (Exception exception)
            {
                error = exception.Message;
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: CloseWfgAction: Error closing action: " + exception.Message, logTraceLevel, exception);
            }

            return error;
        }
        /// <summary>
        /// Runs the query text as given, with no parameters, and returns the first column of the
        /// first row as a string. It returns an empty string when the result is null or the query
        /// throws. A database NULL becomes DBNull, whose ToString is also empty. Callers such as
        /// PrepareLastFormArchiveFilePath therefore cannot tell a missing value from a failure.
        /// </summary>
        public static string GetWfgValue(string query)
        {
            string value = "";

            try
            {
                DataAccess dataAccess = new DataAccess(dalviVioDbProvider, dalviVioDbSource);
                var scalarValue = dataAccess.ExecuteScalar(query);

                if (scalarValue != null)
                {
                    value = scalarValue.ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLog(appRootPath, "DalviVioRuntimeService: GetWfgValue: Cannot retrieve WFG value, query = " + query + " --- " + ex.Message,
                    logTraceLevel, 3, ex);
            }

            return value;
        }
    }
}
