/*
 * Runs a Windows service that periodically sweeps overdue workflow activities and purges old
 * temporary API files. CheckTimeLimitService reads a web.config path from app settings and builds
 * a ServiceController from that file. It then sets up a self-restarting check timer, an optional
 * cleanup timer and a remote-approval controller. On each check tick it builds a fresh
 * ServiceController, collects that controller's error strings and writes them to the Application
 * event log in size-limited batches. CheckTimeLimit.PerformCheck runs a fixed sequence of abort,
 * notification, unassignment, completion and cleanup phases, and returns every caught failure in
 * one list of XML error strings instead of throwing. CheckTimeLimitServiceInstaller registers the
 * service, its account and its event source at install time.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections.Generic;
using System.Text;
using my = Selnotec.My.Data;
using service = Selnotec.Workflow.Engine;
using System.IO;
using Selnotec.Workflow.Security;

using remoteApproval = Selnotec.Workflow.Win.Services.EngineService.RemoteApproval;

namespace Selnotec.Workflow.Win.Services.EngineService {
    public static class CheckTimeLimit {

        public static string serviceName;

        /// <summary>
        /// Runs the phases in a fixed order against the database reached through the controller's
        /// provider and connection string. The error list is created before the try, so the method
        /// returns it non-null, and empty when nothing failed. Each phase fetches a DataSet,
        /// processes its rows one by one and disposes the DataSet before the next phase reuses the
        /// variable.
        /// </summary>
        public static List<string> PerformCheck(ServiceController serviceController) {

            List<string> errorListMessage = null;
            System.Data.DataSet overdue = null;
            service.ActivityOverdueManager aom = null;
            service.CleanUpManager cum = null;
            service.WorkflowsManager wm = null;
            Boolean isManualNotificationFound = false;

            DateTime limitDate = new DateTime();

            aom = new service.ActivityOverdueManager(serviceController.ProviderName, serviceController.ConnectionString);
            cum = new service.CleanUpManager(serviceController.ProviderName, serviceController.ConnectionString);
            wm = new service.WorkflowsManager(serviceController.WorkflowsProperties);

            errorListMessage = new List<string>();

            // The per-row try/catch blocks keep one failing activity from stopping the rest of its
            // phase. This outer catch sees only failures outside them, such as a fetch throwing or
            // a named table being absent, and then every later phase is skipped for this run.
            try {

                #region Abort Expired Task

                // Each row in WFOVERDUEACT is aborted with reason TIMEOUT. A missing ID column is
                // passed on as -1.
                overdue = aom.GetActivityOverdueException();
                foreach (System.Data.DataRow dr in overdue.Tables["WFOVERDUEACT"].Rows) {
                    try {
                        wm.ActivityInstanceAbort(my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1), "TIMEOUT", true, (service.WorkflowException)null, serviceController.WorkflowUserIdentity);

                    } catch (Exception exLoop) {
                        errorListMessage.Add(Helper.GetXmlErrorDescription("GetActivityOverdueExceptionLoop", exLoop));
                    }
                }
                overdue.Dispose();
                #endregion

                #region Manual Notification

                overdue = aom.GetActivityOverdueAutomaticNotification();
                foreach (System.Data.DataRow dr in overdue.Tables["WFACTIVITY_INST"].Rows) {

                    // Only rows whose NOTIFY_DELAY is exactly "Y" are handled. The comparison is
                    // case-sensitive, and a missing value reads as empty, so such rows are
                    // skipped.
                    if (my.DataAccess.GetStringFieldValue(dr, "NOTIFY_DELAY", string.Empty).Equals("Y")) {
                        #region Specific Resource
                        // An assignee ID above zero means a specific user holds the activity and
                        // is notified directly. A missing or non-positive ID falls to the
                        // self-service notification below, which is sent with the optional
                        // notification type.
                        if (my.DataAccess.GetInt32FieldValue(dr, "ID_USER_ASSIGNEE", -1) > 0) {
                            try {
                                wm.NotifyActivityInstanceAssigned(my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                                    my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                                    my.DataAccess.GetInt32FieldValue(dr, "ID_USER_ASSIGNEE", -1), serviceController.WorkflowUserIdentity);
                            } catch (Exception exLoop) {
                                errorListMessage.Add(Helper.GetXmlErrorDescription("NotifyActivityInstanceAssignedLoop", exLoop));
                            }
                        } else {
                            try {
                                wm.NotifyActivityInstanceSelfServiceAssignment(
                                    Selnotec.My.Data.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                                    Selnotec.My.Data.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                                    serviceController.WorkflowUserIdentity,
                                    Selnotec.Workflow.Engine.WorkflowsManager.NotificationType.optional);
                            } catch (Exception exLoop) {
                                errorListMessage.Add(Helper.GetXmlErrorDescription("NotifyActivityInstanceSelfServiceAssignmentLoop", exLoop));
                            }
                        }
                        #endregion

                        // The stamp is written into the in-memory row outside the try blocks
                        // above, so it is set even when the notification call threw. It reaches
                        // the database only through the batch update after the loop.
                        dr["DATE_NOTIFY_DELAY"] = DateTime.Now.ToUniversalTime();
                        isManualNotificationFound = true;
                    }

                }

                // The whole modified DataSet is saved in one call, and only when at least one row
                // was stamped. A failure here is recorded, but the later phases still run.
                try {
                    if (isManualNotificationFound)
                        aom.UpdateActivityOverdueManualNotification(overdue);
                } catch (Exception ex) {
                    errorListMessage.Add(Helper.GetXmlErrorDescription("UpdateActivityOverdueManualNotification", ex));
                }

                overdue.Dispose();
                #endregion

                #region Automatic Additional Notification

                // Sends extra notifications of the optional type for rows in WFOVERDUEACT. The
                // next phase repeats this for WFPRIOROVERDUEACT with the priorOverdue type.
                overdue = aom.GetActivityOverdueAdditionalNotification();
                foreach (System.Data.DataRow dr in overdue.Tables["WFOVERDUEACT"].Rows) {
                    try {
                        wm.NotifyActivityInstanceExtra(my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                            Selnotec.Workflow.Engine.WorkflowsManager.NotificationType.optional,
                            serviceController.WorkflowUserIdentity, (service.WorkflowException)null);
                    } catch (Exception exLoop) {
                        errorListMessage.Add(Helper.GetXmlErrorDescription("NotifyActivityInstanceExtraLoop", exLoop));
                    }
                }
                overdue.Dispose();
                #endregion

                #region Automatic Prior Overdue Notification
                overdue = aom.GetActivityPriorOverdueAdditionalNotification();
                foreach (System.Data.DataRow dr in overdue.Tables["WFPRIOROVERDUEACT"].Rows) {
                    try {
                        wm.NotifyActivityInstanceExtra(my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                            Selnotec.Workflow.Engine.WorkflowsManager.NotificationType.priorOverdue,
                            serviceController.WorkflowUserIdentity, (service.WorkflowException)null);
                    } catch (Exception exLoop) {
                        errorListMessage.Add(Helper.GetXmlErrorDescription("NotifyActivityInstanceExtraLoop", exLoop));
                    }
                }
                overdue.Dispose();
                #endregion

                #region Automatic Action

                // Cancels the assignment of activities whose DATE_LIMIT plus the configured
                // overdue duration has passed. Some rows are left alone: those without an
                // assignee, without a duration or unit, or without a DATE_LIMIT (read as the
                // DateTime.MaxValue default).
                overdue = aom.GetActivityOverdueUnassignment();
                foreach (System.Data.DataRow dr in overdue.Tables["WFACTIVITY_INST"].Rows) {

                    if (my.DataAccess.GetInt32FieldValue(dr, "ID_USER_ASSIGNEE", -1) > 0) {
                        if (!my.DataAccess.GetInt32FieldValue(dr, "OVERDUE_DURATION", -1).Equals(-1) &&
                            !my.DataAccess.GetStringFieldValue(dr, "OVERDUE_DURATION_UNIT", string.Empty).Equals(string.Empty)) {

                            if (!my.DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT", DateTime.MaxValue).Equals(DateTime.MaxValue)) {

                                // When DURATION_WORKHOUR is "Y", the duration is counted in
                                // working time. That calculation uses the engine time zone, the
                                // user display language, the work-hour start and end, the
                                // comma-separated special days off and week days off, and the
                                // country days off. Any other value, including a missing one, uses
                                // plain calendar arithmetic.
                                if (my.DataAccess.GetStringFieldValue(dr, "DURATION_WORKHOUR", "N").Equals("Y")) {

                                    limitDate = service.Helper.AddWorkerDay(
                                        serviceController.EngineWorkHourTimeZone,
                                        service.Helper.GetUserDisplayLanguage(serviceController.PortalUniqueLanguage,
                                                        serviceController.EngineNotificationUniqueLanguage,
                                                        serviceController.WorkflowUserIdentity),
                                        my.DataAccess.GetStringFieldValue(dr, "OVERDUE_DURATION_UNIT", string.Empty),
                                        my.DataAccess.GetInt32FieldValue(dr, "OVERDUE_DURATION", -1),
                                        my.DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT", DateTime.MaxValue),
                                        serviceController.EngineWorkHourStart,
                                        serviceController.EngineWorkHourEnd,
                                        serviceController.ApplicationGlobalRessourcesPath,
                                        serviceController.EngineSpecialDaysOff.Split(new char[] { ',' }),
                                        serviceController.EngineCountryDaysOff,
                                        serviceController.EngineWeekDaysOff.Split(new char[] { ',' }));

                                } else {

                                    // For example, a DATE_LIMIT of 08:00 shifted by two hours
                                    // gives a limitDate of 10:00, so the assignment is cancelled
                                    // on the first run after 10:00 UTC.
                                    limitDate = service.Helper.DateAdd(
                                        my.DataAccess.GetStringFieldValue(dr, "OVERDUE_DURATION_UNIT", string.Empty),
                                        my.DataAccess.GetInt32FieldValue(dr, "OVERDUE_DURATION", -1),
                                        my.DataAccess.GetDateTimeFieldValue(dr, "DATE_LIMIT", DateTime.MaxValue));

                                }

                                // limitDate is reassigned for the current row before this test is
                                // reached, so a value from an earlier row does not enter this
                                // comparison.
                                if (limitDate < DateTime.Now.ToUniversalTime()) {
                                    try {
                                        // The unassignment time is recorded only after the cancel
                                        // succeeds. If the cancel throws, the update call is
                                        // skipped for that row.
                                        wm.ActivityInstanceCancelAssignement(
                                            my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                                            serviceController.WorkflowUserIdentity);

                                        aom.UpdateActivityOverdueForUnassignment(
                                            my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                                            DateTime.Now.ToUniversalTime());
                                    } catch (Exception exLoop) {
                                        errorListMessage.Add(Helper.GetXmlErrorDescription("GetActivityOverdueUnassignmentLoop", exLoop));
                                    }

                                }
                            }
                        }
                    }
                }
                overdue.Dispose();
                #endregion

                #region Automatic Action at OverDueDate

                // Completes each activity returned for synchronization, acting as the service
                // identity on behalf of a requester identity. That identity is built from
                // ID_USER_REQUESTER (-1 when missing) with the same provider and connection
                // string.
                overdue = aom.GetActivityOverdueSynchronization();
                foreach (System.Data.DataRow dr in overdue.Tables["WFOVERDUEACT"].Rows) {
                    try {
                        wm.ActivityInstanceComplete(my.DataAccess.GetInt32FieldValue(dr, "ID_PROCESS_INST", -1),
                            my.DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_INST", -1),
                            serviceController.WorkflowUserIdentity,
                            new WorkflowUserIdentity(my.DataAccess.GetInt32FieldValue(dr, "ID_USER_REQUESTER", -1),
                                                     serviceController.ProviderName,
                                                     serviceController.ConnectionString));
                    } catch (Exception exLoop) {
                        errorListMessage.Add(Helper.GetXmlErrorDescription("UpdateActivityOverdueForUnassignmentLoop", exLoop));
                    }
                }
                overdue.Dispose();
                #endregion

                #region Inactive Delegation CleanUp
                // Delegation cleanup and ghost-activity cleanup each have their own try, so a
                // failure in the first still lets the second run.
                try {
                    cum.DeleteInactiveDelegation(serviceController.EngineServiceInactiveDelegationLifespan);
                } catch (Exception ex) {
                    errorListMessage.Add(Helper.GetXmlErrorDescription("DeleteInactiveDelegation", ex));
                }
                #endregion

                #region Zombie Cleaner
                try {
                    cum.DeleteGhostActivities(serviceController.WorkflowsProperties);
                } catch (Exception ex) {
                    errorListMessage.Add(Helper.GetXmlErrorDescription("DeleteGhostActivities", ex));
                }
                #endregion
            } catch (Exception ex) {
                errorListMessage.Add(Helper.GetXmlErrorDescription("CheckNotifyUnhandeledException", ex));
            }

            aom = null;
            cum = null;
            wm = null;

            return errorListMessage;
        }

    }

    /// <summary>
    /// The constructor resolves configuration and builds the timers, and OnStart starts them. The
    /// check handler runs on timer threads and stops its own timer for the length of each run.
    /// </summary>
    public class CheckTimeLimitService : ServiceBase {
        private const int msInDay = 86400000; // 1000 * 60 * 60 * 24
        /// <summary>
        /// Interval used when the web.config path is missing: the check handler fires 5 s after
        /// start and then stops the service.
        /// </summary>
        private const int DEFAULT_TIMER_WHEN_WEBCONFIG_NOT_FOUND = 5000;

        private string serviceName;
        private string webConfigPath;
        private int checkTimeLimitCheckIntervalMillisecond;
        /// <summary>
        /// Set by the constructor when the web.config path does not point to a file. The first
        /// check tick then stops the service instead of running a check.
        /// </summary>
        private bool incorrectWebConfig = false;
        private System.Timers.Timer checkTimer;
        private System.Timers.Timer cleanUpTimer;
        /// <summary>
        /// True only when a positive temp-file lifespan was configured. cleanUpTimer is created
        /// only in that case, so OnStart reads this flag before touching it.
        /// </summary>
        private bool isCleanUp = false;
        
        private EventLog logger;
        private EventLog systemLogger;

        private remoteApproval::RemoteApprovalController remApp;

        /// <summary>
        /// The service name comes from the ServiceName app setting and falls back to
        /// DalviVioEngineService when missing or empty. The same name is the event source for both
        /// logs. Any exception during setup is logged with event ID 3 rather than thrown, so the
        /// object is still constructed.
        /// </summary>
        public CheckTimeLimitService() {
            string currentServiceName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];
            if (string.IsNullOrEmpty(currentServiceName)) {
                currentServiceName = "DalviVioEngineService";
            }

            this.ServiceName = currentServiceName;
            this.CanStop = true;

            try {
                this.LoadSettings();

                this.logger = new EventLog();
                this.logger.Log = "Application";
                this.logger.Source = currentServiceName;

                this.systemLogger = new EventLog();
                this.systemLogger.Log = "System";
                this.systemLogger.Source = currentServiceName;

                // When the file exists, the check interval comes from
                // EngineServiceCheckTimeLimitFrequency in milliseconds, and the remote-approval
                // controller is built from the workflow properties.
                if (isWebConfigFileValide(this.webConfigPath)) {
                    var serviceController = new ServiceController(this.webConfigPath);

                    checkTimeLimitCheckIntervalMillisecond = serviceController.EngineServiceCheckTimeLimitFrequency;

                    remApp = new remoteApproval::RemoteApprovalController(serviceController.WorkflowsProperties);

                    // Expired temp API files are purged once right away, then on a timer whose
                    // period equals the lifespan. The lifespan and path are copied into locals so
                    // the timer delegate still has them after serviceController is released below.
                    if (serviceController.EngineServiceTempApiFilesLifespan > 0) {
                        isCleanUp = true;
                        CleanUp(
                            null, null, serviceController.EngineServiceTempApiFilesLifespan, serviceController.ApplicationTempApiFilesPath);
                        var tempApiFilesLifespan = serviceController.EngineServiceTempApiFilesLifespan;
                        var tempApiFilesPath = serviceController.ApplicationTempApiFilesPath;
                        // The timer period is the lifespan in days converted to milliseconds,
                        // capped at the timer's maximum of int.MaxValue ms. For
                        // example, 2 days gives 2 * 86400000 = 172800000 ms.
                        cleanUpTimer = new System.Timers.Timer(Math.Min((double)serviceController.EngineServiceTempApiFilesLifespan * 86400000, int.MaxValue));
                        cleanUpTimer.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs args)
                        {
                            CleanUp(
                                sender, args, tempApiFilesLifespan, tempApiFilesPath);
                        };
                    }
                    //Timer Initialise                 
                    this.checkTimer = new System.Timers.Timer(checkTimeLimitCheckIntervalMillisecond);
                    this.checkTimer.Elapsed += this.CheckTimeLimit;

                    serviceController = null;
                } else {
                    this.checkTimer = new System.Timers.Timer(DEFAULT_TIMER_WHEN_WEBCONFIG_NOT_FOUND);
                    this.checkTimer.Elapsed += this.CheckTimeLimit;
            
                    this.incorrectWebConfig = true;
                    this.LogEntry(Helper.GetXmlErrorDescription(currentServiceName + " ServiceLoad", new Exception("The path of DalviVio's web.config in the app.config of the DalviVio Engine is invalid.")), EventLogEntryType.Error, 3);
                }
            } catch (Exception ex) {
                this.LogEntry(Helper.GetXmlErrorDescription(currentServiceName + " ServiceLoad", ex), EventLogEntryType.Error, 3);
            }
        }

        /// <summary>
        /// Reads the same ServiceName setting and default as the constructor, plus webConfigPath.
        /// That path stays null when the setting is absent, and then fails the file-existence
        /// check.
        /// </summary>
        private void LoadSettings() {
            this.serviceName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];
            if (string.IsNullOrEmpty(this.serviceName))
                this.serviceName = "DalviVioEngineService";

            this.webConfigPath = System.Configuration.ConfigurationManager.AppSettings["webConfigPath"];

        }

        /// <summary>
        /// The cleanup timer and the remote-approval controller are started only when the
        /// constructor created them; otherwise both stay null.
        /// </summary>
        protected override void OnStart(string[] args) {
            this.checkTimer.Start();
            if (isCleanUp) {
                cleanUpTimer.Start();
            }
            if (remApp != null) {
                remApp.Start();
            }
        }

        /// <summary>
        /// Stop, pause and continue act on the check timer only.
        /// </summary>
        protected override void OnStop() {
            this.checkTimer.Stop();
        }

        protected override void OnContinue() {
            this.checkTimer.Start();
        }

        protected override void OnPause() {
            this.checkTimer.Stop();
        }

        /// <summary>
        /// Timer handler for the periodic check. The timer is stopped while the check runs and
        /// restarted in the finally block, so the next interval starts only after this run ends.
        /// </summary>
        private void CheckTimeLimit(object sender, System.Timers.ElapsedEventArgs e) {

            string actualServiceName;
            string logMessage;
            StringBuilder errorMessages;

            actualServiceName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];

            if (string.IsNullOrEmpty(actualServiceName))
                actualServiceName = "DalviVioEngineService";

            this.checkTimer.Stop();

            // This return sits before the try, so the finally block does not run and the timer
            // stays stopped while the service shuts down.
            if (this.incorrectWebConfig) {
                this.Stop();
                return;
            }
        
            try {
                // The file is checked again on every tick, and a new ServiceController is built
                // from it each time. A missing file is logged with event ID 3, and the timer is
                // still restarted.
                if (isWebConfigFileValide(this.webConfigPath)) {

                    var serviceController = new ServiceController(this.webConfigPath);

                    var errorsMessage = serviceController.CheckTimeLimit();

                    // The template is 99 characters, 3 of them the {0} placeholder, so a formatted
                    // entry is 96 characters plus the buffered errors.
                    logMessage = "The DalviVioEngineService returned the following error : <checkNotifyErrors>{0}</checkNotifyErrors>";
                    errorMessages = new StringBuilder();

                    foreach (var error in errorsMessage) {

                        // Errors are batched so each formatted entry stays within 32766
                        // characters, the event-log message limit, which means the buffer plus the
                        // next error may total at most 32670. For example, with 30000 characters
                        // buffered and a 3000-character error, 33000 exceeds that, so the 30000
                        // are logged and the new error starts the next batch.
                        if (logMessage.Length + errorMessages.Length + error.Length - 3 <= 32766) {
                            errorMessages.Append(error);
                        } else {
                            if (errorMessages.Length > 0) {
                                // A buffer longer than 32667 characters arises when a single error
                                // alone is too long, or when an append brought it to 32668–32670.
                                // It is cut to 32667, giving a 32763-character entry.
                                if (errorMessages.Length > 32667) {
                                    LogEntry(String.Format(logMessage, errorMessages.ToString().Substring(0, 32667)), EventLogEntryType.Error, 1);
                                } else {
                                    LogEntry(String.Format(logMessage, errorMessages.ToString()), EventLogEntryType.Error, 1);
                                }  
                            }
                            // The error that did not fit starts the new buffer even if it alone
                            // exceeds the limit. The truncation check handles that case when the
                            // buffer is flushed.
                            errorMessages = new StringBuilder(error);
                        }
                    }

                    // Flushes whatever remains after the loop, using the same truncation rule.
                    if (errorMessages.Length > 0) {
                        if (errorMessages.Length > 32667) {
                            LogEntry(String.Format(logMessage, errorMessages.ToString().Substring(0, 32667)), EventLogEntryType.Error, 1);
                        } else {
                            LogEntry(String.Format(logMessage, errorMessages.ToString()), EventLogEntryType.Error, 1);
                        }  
                    }
                } else {
                    this.LogEntry(Helper.GetXmlErrorDescription("DalviVioEngineService ServiceLoad", new Exception("The path of DalviVio's web.config in the app.config of the DalviVio Engine is invalid.")), EventLogEntryType.Error, 3);
                }
            } catch (System.Exception ex) {
                // Exceptions from building the controller or from the check itself are logged as
                // one entry with event ID 2.
                LogEntry(Helper.GetXmlErrorDescription(actualServiceName, ex), EventLogEntryType.Error, 2);
            } finally {
                // A full collection and a wait for pending finalizers run after every tick, failed
                // ones included, before the timer is restarted.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                this.checkTimer.Start();
            }
        }

        /// <summary>
        /// Deletes the top-level files and subfolders of tempFolder whose last write time is older
        /// than daysKept days; subfolders go with all their contents. For example, daysKept 2 at
        /// 12:00 UTC on the 10th removes items last written before 12:00 UTC on the 8th. sender and
        /// e are not read, so the constructor can call this directly with nulls. A missing folder
        /// does nothing, and the first failure ends the pass and is logged as a warning with event
        /// ID 5.
        /// </summary>
        private void CleanUp(object sender, System.Timers.ElapsedEventArgs e, double daysKept, string tempFolder) {
            try {
                if (Directory.Exists(tempFolder)) {
                    var directory = new DirectoryInfo(tempFolder);

                    foreach (var file in directory.EnumerateFiles()) {
                        if (file.LastWriteTimeUtc < DateTime.UtcNow.AddDays(-daysKept)) {
                            file.Delete();
                        }
                    }
                    foreach (var folder in directory.EnumerateDirectories()) {
                        if (folder.LastWriteTimeUtc < DateTime.UtcNow.AddDays(-daysKept)) {
                            folder.Delete(true);
                        }
                    }
                }
            } catch (Exception ex) {
                LogEntry("There was a problem clearing temporary files and folders in the AppData/Files/API/Temp folder: " + ex.Message, EventLogEntryType.Warning, 5);
            }
        }

        /// <summary>
        /// Only checks that a file exists at the path; a null or empty path gives false.
        /// </summary>
        private bool isWebConfigFileValide(string webConfigPath){
            return File.Exists(webConfigPath);
        }

        /// <summary>
        /// Writes event to application event log
        /// If log is full, writes to system log
        /// </summary>
        public void LogEntry(string message, EventLogEntryType logType, int eventID) {
            // Exception types other than Win32Exception are not caught here and reach the caller.
            try {
                this.logger.WriteEntry(message, logType, eventID);
            } catch (System.ComponentModel.Win32Exception win32Exception) {
                // The fallback runs only when the message equals this exact text. Other
                // Win32Exceptions are dropped silently, and a failure while writing to the System
                // log is swallowed as well.
                if (win32Exception.Message == "The event log file is full") {
                    try {
                        this.systemLogger.WriteEntry("The service 'DalviVio Engine Service' tried to log into the EngineService log when it was full. Please empty the EngineService log and make sure the service 'Selnotec DalviVio Engine Service' is running.", EventLogEntryType.Error, 5);
                    } catch { }

                }
            }
        }

        /// <summary>
        /// Builds nested XML in which the source and message are escaped, the stack trace sits
        /// unescaped inside CDATA, and the type shown is that of the innermost exception. Inner
        /// exceptions are rendered recursively with a suffixed callerId. For example, caller X with
        /// one inner exception yields an inner element whose callerId is X.InnerException.
        /// </summary>
        private static string GetXmlErrorDescription(string callerId, Exception e) {
            string innerExceptionMessage = null;
            innerExceptionMessage = string.Empty;
            if (e.InnerException != null) {
                innerExceptionMessage = GetXmlErrorDescription(callerId + ".InnerException", e.InnerException);
            }
            return string.Format("<exception callerId=\"{5}\"><source>{0}</source><message>{1}</message><type>{2}</type><stackTrace><![CDATA[{3}]]></stackTrace><innerException>{4}</innerException></exception>", System.Security.SecurityElement.Escape(e.Source), System.Security.SecurityElement.Escape(e.Message), e.GetBaseException().GetType().ToString(), e.StackTrace, innerExceptionMessage, callerId);

        }

        /// <summary>
        /// When called through Dispose, the check timer is released before the base class disposes
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {

            if (disposing) {
                this.checkTimer.Dispose();
            }

            base.Dispose(disposing);
        }

    }

    /// <summary>
    /// RunInstaller(true) lets installer tools discover this class in the assembly.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class CheckTimeLimitServiceInstaller : Installer {

        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller serviceProcessInstaller;

        public CheckTimeLimitServiceInstaller() {
            // GetConfigurationValue throws when the key is absent, so the default name covers only
            // a key that is present with an empty value.
            string serviceName = this.GetConfigurationValue("ServiceName");
            if (string.IsNullOrEmpty(serviceName)) {
                serviceName = "DalviVioEngineService";
            }

            this.serviceInstaller = new ServiceInstaller();
            this.serviceProcessInstaller = new ServiceProcessInstaller();

            this.serviceInstaller.ServiceName = serviceName;
            // For a service named MyEngine, the display name becomes DalviVio Engine (MyEngine).
            // The service starts automatically and runs as LocalSystem.
            this.serviceInstaller.DisplayName = "DalviVio Engine (" + serviceName + ")";
            this.serviceInstaller.Description = "DalviVio Engine Service";
            this.serviceInstaller.StartType = ServiceStartMode.Automatic;

            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            //Add Installer to the Collection
            this.Installers.Add(serviceInstaller);
            this.Installers.Add(serviceProcessInstaller);

            // An existing source is deleted and recreated, so the name ends up registered against
            // the Application log whichever log it was tied to before. This happens every time the
            // installer is constructed.
            if (EventLog.SourceExists(serviceName)) {
                EventLog.DeleteEventSource(serviceName);
            }

            if (!EventLog.SourceExists(serviceName)) {
                //Create the source, if it does not already exist.
                EventLog.CreateEventSource(serviceName, "Application");
            }
        }

        /// <summary>
        /// Reads the key from the .config file that belongs to this assembly's own file location,
        /// not from the host process configuration.
        /// </summary>
        private string GetConfigurationValue(string key) {
            var assembly = System.Reflection.Assembly.GetAssembly(typeof(CheckTimeLimitServiceInstaller));
            var containerExeConfig = assembly.Location;

            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(containerExeConfig);

            if (config.AppSettings.Settings[key] != null)
                return config.AppSettings.Settings[key].Value;

            throw new IndexOutOfRangeException("Settings collection does not contain the requested key: " + key);
        }

        /// <summary>
        /// Base disposal runs first, then the two child installers are disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            if (disposing) {
                this.serviceInstaller.Dispose();
                this.serviceProcessInstaller.Dispose();
            }
        }
    }
}
