/*
 * Runs remote approval mail processing on a timer, using settings read from a web.config file
 * whose path comes from the WebConfigPath key in this process's own app settings. Start reads that
 * configuration once, then creates a timer that first calls DoWork after one second and then every
 * refreshInterval milliseconds, whether the read succeeded or not. Each DoWork call rereads the
 * whole configuration into static fields and stops if the read failed or the feature is off.
 * Otherwise it hands those values to a PopImap or Exchange2007_2010 processor, chosen by the mail
 * server type. A workStartTime marker makes a tick that arrives while a run is still going return
 * at once, and problems are written to the Application event log.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using System.Threading;
using Selnotec.My.IO;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    /// <summary>
    /// Remote Approval Controller
    /// Contains methods to start and stop the Remote Approval thread
    /// </summary>

    public class RemoteApprovalController
    {

        // Private constant for default remote approval refresh interval (config values will override this)
        private const int DefaultRefreshInterval = 180000;

        /// <summary>
        /// Event log writer set up once in the constructor; every message of this class goes
        /// through it, under the source "Remote Approval Service" in the Application log.
        /// </summary>
        private readonly EventLog remoteApprovalEventLog;

        /// <summary>
        /// Start time of the DoWork run in progress, with DateTime.MinValue meaning idle. DoWork
        /// sets it before processing and resets it in finally, so a tick that overlaps a long run
        /// is skipped rather than processed twice.
        /// </summary>
        private DateTime workStartTime;
        /// <summary>
        /// Keeps the timer referenced for the controller's lifetime. Start creates it in both the
        /// success and the failure branch, so a configuration problem is retried at every tick
        /// instead of stopping the feature.
        /// </summary>
        private Timer remoteApprovalTimer;
        private TimerCallback remoteApprovalTimerDelegate;

        // Some static variables for use throughout the class
        private static string appRootPath = "";
        /// <summary>
        /// Folder suffixes that start with a backslash and are appended to appRootPath. The
        /// processors receive both, and DoWork uses the log folder for its clean-up of old files.
        /// </summary>
        private static readonly string TempFileFolder = @"\Files\RemoteApproval" + @"\";
        private static readonly string LogFileFolder = @"\LogFiles\RemoteApproval";
        /// <summary>
        /// Milliseconds between ticks. Every configuration pass reads it, but only Start uses it
        /// when building the timer, so a later change in web.config does not alter the period until
        /// Start runs again.
        /// </summary>
        private static int refreshInterval = 180000;
        private static int logTraceLevel;
        /// <summary>
        /// Cleared at the top of GetConfigKeyValues and set to true only when RemoteApprovalEnabled
        /// is exactly "Y"; any exception later in the same pass clears it again.
        /// </summary>
        private static bool isEnabled;
        /// <summary>
        /// True only while Start runs, so startup messages such as the activation state and the
        /// AppData path are written once rather than at every tick.
        /// </summary>
        private static bool isServiceStarting;
        private static string outgoingServerAddress;
        private static string outgoingSenderEmail;
        private static string outgoingSenderName;

        /// <summary>
        /// Outgoing mail settings. A key that is missing leaves the value stored by the previous
        /// pass, while a numeric key that is present but not a number falls back to the value set
        /// in its matching if.
        /// </summary>
        private static string applicationSmtpDeliveryMethod;
        private static string applicationSmtpPickupDirectory;
        private static int applicationSmtpPort;
        private static string applicationSmtpUsername;
        private static string applicationSmtpPassword;
        private static bool applicationSmtpEnableSsl;
        /// <summary>
        /// Value used until a pass reads ApplicationSmtpServerTimeout, and again whenever that key
        /// is present but not an integer.
        /// </summary>
        private static int applicationSmtpServerTimeout = 3000;

        /// <summary>
        /// Incoming mailbox settings; like all fields below, they are read only when remote
        /// approval is enabled.
        /// </summary>
        private static string incomingServerAddress;
        private static string incomingServerUsername;
        private static string incomingServerPassword;
        private static string incomingServerDomain;
        private static string dalviVioDbSource;
        private static string dalviVioDbProvider;
        /// <summary>
        /// When above zero, DoWork passes it to IOHelper.DeleteFiles to clear old files from the
        /// log folder; zero turns that clean-up off.
        /// </summary>
        private static int lifeSpan;
        private static string mailServerType;
        private static int mailServerPort;
        private static string mailServerSecurity;
        private static string caseSensitiveAnswer;
        private static string quickApprovalMode;
        /// <summary>
        /// Filled only when mailServerType is EXCHANGE_EWS_OAUTH2; for other types they keep
        /// whatever an earlier pass stored, null at first.
        /// </summary>
        private static string authClientId;
        private static string authClientSecret;
        private static string authScope;
        private static string authAccessTokenUri;
        private static readonly string EmailHeaderKey = "Thread-Index";
        /// <summary>
        /// The "N" initializer holds only until the first enabled pass, which overwrites it with
        /// the key's value, or with an empty string when the key is missing.
        /// </summary>
        private static string enableSubjectLineValidation = "N";

        /// <summary>
        /// Shared settings object. It is static, so constructing another controller replaces it for
        /// every instance, and each enabled pass writes the web.config trace level back into it.
        /// </summary>
        private static Settings settings;

        // Public properties
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
        }

        /// <summary>
        /// Result of the latest configuration pass made by DoWork. Start does not set it, so it
        /// stays false until the first tick.
        /// </summary>
        public bool InitiateConfigSuccess { get; private set; }

        
        /// <summary>
        /// Constructor for the controller
        /// </summary>
        public RemoteApprovalController(Settings settings)
        {
            // BeginInit and EndInit bracket the Log and Source assignments so the component is
            // configured as one unit before any entry is written.
            remoteApprovalEventLog = new EventLog();
            (remoteApprovalEventLog).BeginInit();
            remoteApprovalEventLog.Log = "Application";
            remoteApprovalEventLog.Source = "Remote Approval Service";
            (remoteApprovalEventLog).EndInit();
            RemoteApprovalController.settings = settings;
            
        }

        /// <summary>
        /// Private method to get and store config key values.
        /// Reads from the web.config file referenced by the WebConfigPath setting.
        /// </summary>
        private bool GetConfigKeyValues()
        {
            // Stays false when the WebConfigPath key is missing or empty, so those cases end in
            // the same error as a path that does not exist.
            bool found = false;

            //open the mapped configuration file according to its absolute path
            String webConfigPath = ConfigurationManager.AppSettings["WebConfigPath"];
            // Cleared before anything is read, so every early return below leaves the feature
            // switched off.
            isEnabled = false;

            if (!string.IsNullOrEmpty(webConfigPath))
            {
                // FileInfo.Exists is false both for a missing file and for a path that names a
                // directory.
                FileInfo fileInfo = new FileInfo(webConfigPath);
                found = fileInfo.Exists;
            }

            if (!found)
            {
                // ["-] Could not find the web.config file.
                //      This may mean that the service was not pointed to a correct WEB config file.
                remoteApprovalEventLog.WriteEntry("Missing or incorrect path for DalviVio configuration file.", EventLogEntryType.Error);

                return false;
            }

            // Mapping the path as an exe configuration lets ConfigurationManager open a web.config
            // from any location, instead of the service's own config file.
            ExeConfigurationFileMap configMap =
                new ExeConfigurationFileMap();
            configMap.ExeConfigFilename = webConfigPath;

            Configuration config = ConfigurationManager.OpenMappedExeConfiguration
              (configMap, ConfigurationUserLevel.None);

            // A missing key or an empty value counts as not activated.
            if (config.AppSettings.Settings["RemoteApprovalEnabled"] != null
                && !string.IsNullOrEmpty(config.AppSettings.Settings["RemoteApprovalEnabled"].Value))
            {
                // The comparison is exact and case sensitive, so values such as "y" or "Yes" leave
                // the feature off.
                if (config.AppSettings.Settings["RemoteApprovalEnabled"].Value == "Y")
                {
                    if ((isServiceStarting && settings.RemoteApprovalLogTraceLevel > 0) || ((isEnabled == false) && settings.RemoteApprovalLogTraceLevel > 3))
                    {
                        remoteApprovalEventLog.WriteEntry("Remote approval is activated", EventLogEntryType.Information);
                    } 
                    isEnabled = true;
                }
                else
                {
                    if ((isServiceStarting && settings.RemoteApprovalLogTraceLevel > 0) || ((isEnabled) && settings.RemoteApprovalLogTraceLevel > 3))
                    {
                        remoteApprovalEventLog.WriteEntry("Remote approval is not activated", EventLogEntryType.Information);
                    }
                    isEnabled = false;
                }
            }
            else
            {
                if ((isServiceStarting && settings.RemoteApprovalLogTraceLevel > 0) || ((isEnabled) && settings.RemoteApprovalLogTraceLevel > 3))
                {
                    remoteApprovalEventLog.WriteEntry("Remote approval is not activated", EventLogEntryType.Information);
                }
                isEnabled = false;
            }

            // Keys read below without a null check, such as the MainDbSource connection string,
            // throw NullReferenceException when absent. The explicit throws below surface as other
            // exceptions, and both catches clear isEnabled and return false.
            try
            {
                // ["-] Try reading refresh interval from config file
                try
                {                   
                    // A missing key throws NullReferenceException on .Value, and an empty or
                    // non-numeric value throws FormatException; both fall back to the default. A
                    // value of 0 is accepted, and a Timer built with period 0 fires only once.
                    refreshInterval = Convert.ToInt32(config.AppSettings.Settings["RemoteApprovalRefreshInterval"].Value);                   
                }
                catch (Exception)
                {
                    // ["-] Did not read a configured refresh interval, set to default
                    if (settings.RemoteApprovalLogTraceLevel > 3)
                    {
                        remoteApprovalEventLog.WriteEntry("Invalid Refresh Interval setting, setting to default " + DefaultRefreshInterval.ToString() + " ms", EventLogEntryType.Warning);
                    }
                    refreshInterval = DefaultRefreshInterval;
                }
                // A disabled configuration still counts as success once the interval is read.
                // DoWork then stops at its IsEnabled check, but the timer keeps polling, so
                // switching the feature on later in web.config takes effect at the next tick.
                if (!IsEnabled)
                {
                    return true;
                }

                // If the MainDbSource connection string is absent, the NullReferenceException
                // lands in the catch that logs the Configuration Panel message.
                dalviVioDbSource = config.ConnectionStrings.ConnectionStrings["MainDbSource"].ConnectionString;
                dalviVioDbProvider = config.ConnectionStrings.ConnectionStrings["MainDbSource"].ProviderName;
                applicationSmtpDeliveryMethod = "SmtpServer"; // By default use SMTP server for sending mails
                // Only the exact value "PickupDirectory" switches delivery away from the SMTP
                // server; any other value keeps "SmtpServer".
                if (config.AppSettings.Settings["ApplicationSmtpDeliveryMethod"] != null && config.AppSettings.Settings["ApplicationSmtpDeliveryMethod"].Value == "PickupDirectory")
                {
                    applicationSmtpDeliveryMethod = config.AppSettings.Settings["ApplicationSmtpDeliveryMethod"].Value;
                }
                outgoingServerAddress = config.AppSettings.Settings["ApplicationSmtpServer"] != null
                                     ? config.AppSettings.Settings["ApplicationSmtpServer"].Value
                                     : string.Empty;

                // TryParse sets the out field to 0 on failure, so it is reassigned here. For
                // example, "abc" gives 3000, while a missing key keeps the previous pass's value.
                if (config.AppSettings.Settings["ApplicationSmtpServerTimeout"] != null && (!int.TryParse(config.AppSettings.Settings["ApplicationSmtpServerTimeout"].Value, out applicationSmtpServerTimeout)))
                    applicationSmtpServerTimeout = 3000;
                
                if (config.AppSettings.Settings["ApplicationSmtpPort"] != null && (!int.TryParse(config.AppSettings.Settings["ApplicationSmtpPort"].Value, out applicationSmtpPort)))
                    applicationSmtpPort = 0;

                if (config.AppSettings.Settings["ApplicationSmtpUsername"] != null)
                    applicationSmtpUsername = config.AppSettings.Settings["ApplicationSmtpUsername"].Value;

                if (config.AppSettings.Settings["ApplicationSmtpPassword"] != null)
                    applicationSmtpPassword = config.AppSettings.Settings["ApplicationSmtpPassword"].Value;

                if (config.AppSettings.Settings["ApplicationSmtpEnableSsl"] != null)
                    applicationSmtpEnableSsl = config.AppSettings.Settings["ApplicationSmtpEnableSsl"].Value == "Y";
                
                // A missing or empty pickup directory falls back to a fixed default path under
                // inetpub; the value is stored even when delivery goes through the SMTP server.
                applicationSmtpPickupDirectory = config.AppSettings.Settings["ApplicationSmtpPickupDirectory"] == null || string.IsNullOrEmpty(config.AppSettings.Settings["ApplicationSmtpPickupDirectory"].Value) ? @"C:\inetpub\mailroot\Pickup" : config.AppSettings.Settings["ApplicationSmtpPickupDirectory"].Value;
                    
                // Only server delivery needs a server name. The exception goes to the generic
                // catch, which logs its message and disables the feature for this pass.
                if (applicationSmtpDeliveryMethod == "SmtpServer" && string.IsNullOrEmpty(outgoingServerAddress))
                {
                    throw new Exception("SMTP incorrectly configured.");
                }

                // The sender address comes from the engine notification reply-to setting, and the
                // sender name from its default sender name.
                outgoingSenderEmail = config.AppSettings.Settings["EngineNotificationDefaultReplyTo"] != null
                                     ? config.AppSettings.Settings["EngineNotificationDefaultReplyTo"].Value
                                     : string.Empty;

                outgoingSenderName = config.AppSettings.Settings["EngineNotificationDefaultSenderName"] != null
                                    ? config.AppSettings.Settings["EngineNotificationDefaultSenderName"].Value
                                    : string.Empty;

                incomingServerAddress = config.AppSettings.Settings["RemoteApprovalIncomingServerAddress"] != null
                                     ? config.AppSettings.Settings["RemoteApprovalIncomingServerAddress"].Value
                                     : string.Empty;

                incomingServerUsername = config.AppSettings.Settings["RemoteApprovalIncomingServerUsername"] != null
                                    ? config.AppSettings.Settings["RemoteApprovalIncomingServerUsername"].Value
                                     : string.Empty;

                incomingServerPassword = (config.AppSettings.Settings["RemoteApprovalIncomingServerPassword"] != null) ? config.AppSettings.Settings["RemoteApprovalIncomingServerPassword"].Value : string.Empty;
                incomingServerDomain = (config.AppSettings.Settings["RemoteApprovalIncomingServerDomain"] != null) ? config.AppSettings.Settings["RemoteApprovalIncomingServerDomain"].Value : string.Empty;
                mailServerType = (config.AppSettings.Settings["RemoteApprovalMailServerType"] != null) ? config.AppSettings.Settings["RemoteApprovalMailServerType"].Value : string.Empty;

                if (config.AppSettings.Settings["RemoteApprovalMailServerPort"] != null && (!int.TryParse(config.AppSettings.Settings["RemoteApprovalMailServerPort"].Value, out mailServerPort)))
                    mailServerPort = 0;

                mailServerSecurity = config.AppSettings.Settings["RemoteApprovalMailServerSecurity"] != null ? config.AppSettings.Settings["RemoteApprovalMailServerSecurity"].Value : string.Empty;


                // OAuth client values are only read for this type, and PopImap is the only
                // processor that receives them.
                if (mailServerType == "EXCHANGE_EWS_OAUTH2")
                {
                    authClientId = (config.AppSettings.Settings["RemoteApprovalAuthClientId"] != null) ? config.AppSettings.Settings["RemoteApprovalAuthClientId"].Value : string.Empty;
                    authClientSecret = (config.AppSettings.Settings["RemoteApprovalAuthClientSecret"] != null) ? config.AppSettings.Settings["RemoteApprovalAuthClientSecret"].Value : string.Empty;
                    authScope = (config.AppSettings.Settings["RemoteApprovalAuthScope"] != null) ? config.AppSettings.Settings["RemoteApprovalAuthScope"].Value : string.Empty;
                    authAccessTokenUri = (config.AppSettings.Settings["RemoteApprovalAuthAccessTokenUri"] != null) ? config.AppSettings.Settings["RemoteApprovalAuthAccessTokenUri"].Value : string.Empty;
                }

                // ReSharper disable once RedundantAssignment
                enableSubjectLineValidation = config.AppSettings.Settings["RemoteApprovalEnableSubjectLineValidation"] != null ? config.AppSettings.Settings["RemoteApprovalEnableSubjectLineValidation"].Value : string.Empty;

                caseSensitiveAnswer = config.AppSettings.Settings["RemoteApprovalCaseSensitiveAnswer"] != null ? config.AppSettings.Settings["RemoteApprovalCaseSensitiveAnswer"].Value : string.Empty;

                quickApprovalMode = config.AppSettings.Settings["RemoteApprovalQuickApprovalMode"] != null ? config.AppSettings.Settings["RemoteApprovalQuickApprovalMode"].Value : string.Empty;

                // A life span that is present but not an integer becomes 0, which turns off the
                // log clean-up in DoWork.
                if (config.AppSettings.Settings["RemoteApprovalLifeSpan"] != null && (!int.TryParse(config.AppSettings.Settings["RemoteApprovalLifeSpan"].Value, out lifeSpan)))
                    lifeSpan = 0;

                               

                // ["-] Set the trace level, default to level 3
                //      At level 3 or lower, the service will still log critical events.
                if (config.AppSettings.Settings["RemoteApprovalLogTraceLevel"] != null && (!int.TryParse(config.AppSettings.Settings["RemoteApprovalLogTraceLevel"].Value, out logTraceLevel)))
                    logTraceLevel = 3;

                // Only an unparsable trace level gives 3; a missing key keeps the previous pass's
                // value, 0 at first. Writing it into settings makes every later trace check in
                // this class use the web.config level, including the checks in Start.
                settings.RemoteApprovalLogTraceLevel = logTraceLevel;

                // Read and set the application root- and web path
                string dataPath = config.AppSettings.Settings["ApplicationDataPath"] != null ? config.AppSettings.Settings["ApplicationDataPath"].Value : string.Empty;

                // A non-empty ApplicationDataPath must name an existing directory, or the pass
                // fails; a trailing backslash is added, so "D:\Data" becomes "D:\Data\". When it
                // is empty, the root comes from the config path, lowercased with "web.config"
                // removed: "C:\Site\Web.config" gives "c:\site\App_Data\".
                if (dataPath != string.Empty)
                {
                    DirectoryInfo awp = new DirectoryInfo(dataPath);
                    if (awp.Exists)
                    {
                        if (!dataPath.EndsWith(@"\"))
                        {
                            dataPath += @"\";
                        }
                        appRootPath = dataPath;

                    }
                    else
                    {
                        throw new Exception("Invalid DalviVio Application Data Path: " + dataPath);
                    }
                }
                else
                {
                    // in this case, the web config should be in the "root" folder of the web site
                    appRootPath = webConfigPath.ToLower().Replace("web.config", "") + @"App_Data\";
                }

                // The resolved path is logged only during Start and only at trace levels above 3.
                if (isServiceStarting && logTraceLevel > 3)
                {
                    remoteApprovalEventLog.WriteEntry(@"AppData Path = " + appRootPath);
                }

                // A blank or whitespace-only value defaults to "N"; the trim is used only for this
                // test, and non-blank values are stored untrimmed.
                if (caseSensitiveAnswer.Trim() == string.Empty)
                {
                    caseSensitiveAnswer = "N";
                }

                if (quickApprovalMode.Trim() == string.Empty)
                {
                    quickApprovalMode = "N";
                }

                // Return true to indicate that all config values are read and stored
                return true;
            }
            catch (NullReferenceException)
            {
                // Most often a required key or connection string missing from web.config. The
                // feature is disabled and DoWork retries the whole read at the next tick.
                isEnabled = false;
                remoteApprovalEventLog.WriteEntry(@"Error reading configuration values of Remote Approval. Please go through the Configuration Panel to correctly set up Remote Approval’s configuration values.", EventLogEntryType.Error);
                return false;
            }
            catch (Exception exp)
            {
                isEnabled = false;
                // The entry carries the exception message followed by its stack trace, when one is
                // present.
                remoteApprovalEventLog.WriteEntry(@"Error reading config values. " + exp.Message + (string.IsNullOrEmpty(exp.StackTrace) ? "" : exp.StackTrace), EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Method to start the thread processing: 
        /// Initiate the Remote Approval settings from the .config file. If there is an error, the settings are read again at each refresh.
        /// Create a timer to callback the processing delegate, pass it the first time then
        /// call it periodically (default every 3 minutes).
        /// </summary>
        public void Start()
        {
            // Marks the startup pass so GetConfigKeyValues writes its startup-only messages at any
            // trace level above 0; it is cleared at the end of Start, even after a failure.
            isServiceStarting = true;
            // Display RemoteApproval resource strings in the log if trace has been ON
            if (settings.RemoteApprovalLogTraceLevel > 3)
            {
                remoteApprovalEventLog.WriteEntry(@"Default refresh interval is " + DefaultRefreshInterval.ToString() + " ms", EventLogEntryType.Information);
            }

            // Stored in a field so the same delegate is handed to whichever timer branch runs
            // below.
            remoteApprovalTimerDelegate = DoWork;

            try
            {
                // Attempts to get the config keys from the web.config before the service is started.  If a failure it will keep trying after the 
                // default refresh interval

                if (settings.RemoteApprovalLogTraceLevel > 3 && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["WebConfigPath"]) && new FileInfo(ConfigurationManager.AppSettings["WebConfigPath"]).Exists)
                {
                    // Found a valid entry in the config for the location of the web.config,
                    // will only display this message if trace flag is on.
                    remoteApprovalEventLog.WriteEntry(@"Reading DalviVio config file (" + ConfigurationManager.AppSettings["WebConfigPath"] + @").", EventLogEntryType.Information);
                }
              
                // Loop the callback every refreshInterval milliseconds
                if (GetConfigKeyValues())
                {

                    // Only shows if the trace flag is on
                    if (settings.RemoteApprovalLogTraceLevel > 3)
                    {
                        remoteApprovalEventLog.WriteEntry(@"Configured refresh interval is " + refreshInterval.ToString() + " ms", EventLogEntryType.Information);
                    }

                    // The first tick comes after one second and then repeats every refreshInterval
                    // milliseconds. A negative interval other than -1 makes the Timer constructor
                    // throw ArgumentOutOfRangeException, which the catch below logs, and no timer
                    // is created.
                    remoteApprovalTimer = new Timer(remoteApprovalTimerDelegate, null, 1000, refreshInterval);
                }
                else
                {
                    // The failure branch still builds the same timer. Because DoWork rereads the
                    // configuration at every tick, a corrected web.config is picked up without
                    // restarting the service.
                    remoteApprovalEventLog.WriteEntry(@"Missing or invalid remote approval configuration elements. Will use the refresh interval of " + refreshInterval.ToString() + " ms to check for updated remote approval configuration.", EventLogEntryType.Information);
                    remoteApprovalTimer = new Timer(remoteApprovalTimerDelegate, null, 1000, refreshInterval);
                }
            }
            catch (Exception ex)
            {
                // ["-] Show any issues found starting the controller.
                remoteApprovalEventLog.WriteEntry(@"Failed to initialize Remote Approval... " + ex, EventLogEntryType.Error);
            }
            //Do not show message refresh interval if the service is just starting.
            //Subsequently, only show refresh interval with the same refresh interval.
            isServiceStarting = false;
        }

        /// <summary>
        /// Timer callback, called on a thread-pool thread with a null state. It rereads the
        /// configuration, skips the run when the feature is off or the read failed, and otherwise
        /// runs one processing pass for the configured mail server type.
        /// </summary>
        private void DoWork(object state)
        {
            // If processing is still running, simply return
            if (workStartTime != DateTime.MinValue)
            {
                if (settings.RemoteApprovalLogTraceLevel > 3)
                {
                    remoteApprovalEventLog.WriteEntry(@"Warning! Worker busy since " + workStartTime.ToLongTimeString(), EventLogEntryType.Warning);
                }

                // Not first timer cycle, but the processing has not completed yet 
                // ["-] DoWork is re-triggered before it has completed, consider increasing
                //      the refresh interval.

                return;
            }

            // Rereading at every tick applies web.config changes without a restart, except the
            // tick period, which is fixed when the timer is created.
            InitiateConfigSuccess = GetConfigKeyValues();
            if (!InitiateConfigSuccess || !IsEnabled)
                return;

            // Marks the run as busy before any processing. The finally below resets it even when a
            // processor throws, so later ticks are not blocked for good.
            workStartTime = DateTime.Now;
            try
            {

            // The log folder path is appRootPath plus LogFileFolder, and lifeSpan is passed
            // through unchanged.
            if (lifeSpan > 0)
            {
                IOHelper.DeleteFiles(appRootPath + LogFileFolder, DateTime.UtcNow, lifeSpan);
            }

            // This is production trace
            string selnotecVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
            // A banner with the executing assembly's product version is written through
            // Helper.WriteLog at the start of every enabled run.
            Helper.WriteLog(appRootPath, "[Remote Approval v." + selnotecVersionInfo + "]", 3, null);

            // Values are compared exactly; any other value, including an empty one, does nothing
            // beyond the banner and the log clean-up.
            switch (mailServerType)
            {
                case "POP":
                case "IMAP":
                case "EXCHANGE_EWS_OAUTH2":
                    // POP, IMAP and the OAuth Exchange type share one processor, which gets the
                    // full SMTP delivery settings and the OAuth values but not the incoming
                    // domain.
                    PopImap popImap = new PopImap
                    {
                        MailServerSecurity = mailServerSecurity,
                        MailServerType = mailServerType,
                        DalviVioDbSource = dalviVioDbSource,
                        DalviVioDbProvider = dalviVioDbProvider,
                        IncomingServerAddress = incomingServerAddress,
                        IncomingServerUsername = incomingServerUsername,
                        IncomingServerPassword = incomingServerPassword,
                        AuthClientId = authClientId,
                        AuthClientSecret = authClientSecret,
                        AuthScope = authScope,
                        AuthAccessTokenUri = authAccessTokenUri,
                        ApplicationSmtpDeliveryMethod = applicationSmtpDeliveryMethod,
                        OutgoingServerAddress = outgoingServerAddress,
                        ApplicationSmtpServerTimeout = applicationSmtpServerTimeout,
                        ApplicationSmtpPort = applicationSmtpPort,
                        ApplicationSmtpUsername = applicationSmtpUsername,
                        ApplicationSmtpPassword = applicationSmtpPassword,
                        ApplicationSmtpEnableSsl = applicationSmtpEnableSsl,
                        ApplicationSmtpPickupDirectory = applicationSmtpPickupDirectory,
                        OutgoingSenderEmail = outgoingSenderEmail,
                        OutgoingSenderName = outgoingSenderName,
                        CaseSensitiveAnswer = caseSensitiveAnswer,
                        QuickApprovalMode = quickApprovalMode,
                        MailServerPort = mailServerPort,
                        LogTraceLevel = logTraceLevel,
                        AppRootPath = appRootPath,
                        EmailHeaderKey = EmailHeaderKey,
                        EnableSubjectLineValidation = enableSubjectLineValidation,
                        TmpFileFolder = TempFileFolder,
                        LogFileFolder = LogFileFolder,
                        Settings = settings
                    };
                    // A non-empty ErrorMessage after StartProcess is logged as an error;
                    // exceptions thrown by the processor reach the catch below instead.
                    popImap.StartProcess();
                    if (popImap.ErrorMessage != string.Empty)
                    {
                        remoteApprovalEventLog.WriteEntry(popImap.ErrorMessage, EventLogEntryType.Error);
                    }
                    break;

                case "EXCHANGE2007":
                case "EXCHANGE2010":
                    // The older Exchange types get the incoming domain but none of the OAuth
                    // values or the SMTP port, credentials, SSL flag or pickup directory.
                    Exchange2007_2010 exc = new Exchange2007_2010
                    {
                        MailServerSecurity = mailServerSecurity,
                        MailServerType = mailServerType,
                        DalviVioDbSource = dalviVioDbSource,
                        DalviVioDbProvider = dalviVioDbProvider,
                        IncomingServerAddress = incomingServerAddress,
                        IncomingServerUsername = incomingServerUsername,
                        IncomingServerPassword = incomingServerPassword,
                        IncomingServerDomain = incomingServerDomain,
                        OutgoingServerAddress = outgoingServerAddress,
                        OutgoingSenderEmail = outgoingSenderEmail,
                        CaseSensitiveAnswer = caseSensitiveAnswer,
                        QuickApprovalMode = quickApprovalMode,
                        MailServerPort = mailServerPort,
                        LogTraceLevel = logTraceLevel,
                        AppRootPath = appRootPath,
                        EmailHeaderKey = EmailHeaderKey,
                        EnableSubjectLineValidation = enableSubjectLineValidation,
                        TmpFileFolder = TempFileFolder,
                        LogFileFolder = LogFileFolder,
                        Settings = settings
                    };
                    exc.StartProcess();
                    if (exc.ErrorMessage != string.Empty)
                    {
                        remoteApprovalEventLog.WriteEntry(exc.ErrorMessage, EventLogEntryType.Error);
                    }
                    break;

                default:
                    break;
            }
            
            }
            catch (Exception ex)
            {
                // The full exception text, with stack trace, is logged, and the timer goes on
                // ticking, so the next pass runs normally.
                remoteApprovalEventLog.WriteEntry(@"Remote approval processing failed. " + ex, EventLogEntryType.Error);
            }
            finally
            {
                // Resetting to MinValue marks the worker idle again, which the check at the top of
                // DoWork relies on.
                workStartTime = DateTime.MinValue;
            }
        }
    }
}
