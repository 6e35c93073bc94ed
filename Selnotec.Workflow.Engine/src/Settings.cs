using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Text.RegularExpressions;

using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Diagnostics;
using Selnotec.My.Configuration;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// The settings of database, URL and Engine actions
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Static logger information.
        /// </summary>
        private static readonly TraceSource Trace = new TraceSource("Selnotec.Workflow.Engine.Settings");

        #region Paths
        private const string AppDataPath = @"\App_Data";
        private const string EngineDatasetPath = @"\Files\DataSet\";
        private const string EngineLogPath = @"\LogFiles\Engine";
        private const string EngineNotificationsLogPath = @"\LogFiles\Notifications";
        private const string EmailTemplatePath = @"\Templates\Emails";
        private const string WebServicesProxyPath = @"\Ws\Proxies";
        private const string ApiTempRelativePath = "\\Files\\API\\Temp";
        private const string AppGlobalResourcesPath = @"\App_GlobalResources";
        private const string WebFormsPath = @"\wfapps\webforms";
        private const string ScriptFilename = "show.aspx";
        #endregion
        #region Settings Keys
        private const string MainDatabaseSource = "MainDbSource";
        private const string ReadOnlyDatabaseSource = "ReadonlyDbSource";
        #endregion
        #region Tracing
        readonly string classInstanceId = Guid.NewGuid().ToString("N");
        readonly DateTime classInstanceCreatedAt = DateTime.Now;

        /// <summary>
        /// Each trace carries this instance's id and creation time, so entries from different
        /// Settings objects can be told apart.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(Trace, methodName, parameters, classInstanceId, classInstanceCreatedAt);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        /// <param name="configFilePath">The config file path.</param>
        public Settings(string configFilePath)
        {
            TraceMethod trace = GetTrace("Settings", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("configFilePath", configFilePath) });
            trace.TraceEnter();

            // Reads the file's web configuration and loads from it. A null result reaches the
            // ArgumentException check in LoadSettings.
            LoadSettings(Selnotec.My.Configuration.Configuration.GetWebConfiguration(configFilePath));

            trace.TraceReturn();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        /// <param name="config">The config.</param>
        public Settings(System.Configuration.Configuration config)
        {
            TraceMethod trace = GetTrace("Settings", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("config", config) });
            trace.TraceEnter();

            LoadSettings(config);

            trace.TraceReturn();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the database connection string.
        /// </summary>
        /// <value>
        /// The database connection string.
        /// </value>
        public string DatabaseConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the connection provider.
        /// </summary>
        /// <value>
        /// The database provider name.
        /// </value>
        public string DatabaseProviderName { get; set; }

        /// <summary>
        /// Gets or sets the database read only connection string.
        /// </summary>
        /// <value>
        /// The database read only connection string.
        /// </value>
        public string ReadOnlyDatabaseConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the database provider name.
        /// </summary>
        /// <value>
        /// The database read only provider name.
        /// </value>
        public string ReadOnlyDatabaseProviderName { get; set; }

        /// <summary>
        /// Gets or sets the engine service impersonification username.
        /// </summary>
        /// <value>
        /// The engine service impersonification username.
        /// </value>
        public string EngineServiceImpersonificationUsername { get; set; }

        /// <summary>
        /// Gets the engine service system activities time out.
        /// </summary>
        /// <value>
        /// The engine service system activities time out.
        /// </value>
        public int EngineServiceSystemActivitiesTimeOut { get; set; }

        /// <summary>
        /// Gets or sets the size in kilobytes of the chunks in which a file is sent to a client.
        /// </summary>
        public int SendFileChunkSize { get; set; }

        /// <summary>
        /// Gets or sets the application config file path.
        /// </summary>
        /// <value>
        /// The application config file path.
        /// </value>
        public string ApplicationConfigFilePath { get; set; }

        /// <summary>
        /// Gets or sets the application path.
        /// </summary>
        /// <value>
        /// The application path.
        /// </value>
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Gets or sets the application data path.
        /// </summary>
        /// <value>
        /// The application data path.
        /// </value>
        public string ApplicationDataPath { get; set; }

        /// <summary>
        /// Gets or sets the application web forms path.
        /// </summary>
        /// <value>
        /// The application web forms path.
        /// </value>
        public string ApplicationWebFormsPath { get; set; }

        /// <summary>
        /// Gets or sets the application URL.
        /// </summary>
        /// <value>
        /// The application URL.
        /// </value>
        public string ApplicationUrl { get; set; }

        /// <summary>
        /// Gets or sets the base URL of the application.
        /// </summary>
        /// <value>
        /// Only the scheme, hostname and port are retained in the format http(s)://[ip or hostname]:[port].
        /// </value>
        public string ApplicationBaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the application web service proxies path.
        /// </summary>
        /// <value>
        /// The application web service proxies path.
        /// </value>
        public string ApplicationWebServiceProxiesPath { get; set; }

        /// <summary>
        /// Gets or sets the application temporary api files path.
        /// </summary>
        /// <value>
        /// The application temp api files.
        /// </value>
        public string ApplicationTempApiFilesPath { get; set; }

        /// <summary>
        /// Gets or sets the portal URL.
        /// </summary>
        /// <value>
        /// The portal URL.
        /// </value>
        public string PortalUrl { get; set; }

        /// <summary>
        /// Gets or sets the portal unique language.
        /// </summary>
        /// <value>
        /// The portal unique language.
        /// </value>
        public string PortalUniqueLanguage { get; set; }

        /// <summary>
        /// Gets or sets the engine data set path.
        /// </summary>
        /// <value>
        /// The engine data set path.
        /// </value>
        public string EngineDataSetPath { get; set; }

        /// <summary>
        /// Gets or sets the engine log files path.
        /// </summary>
        /// <value>
        /// The engine log files path.
        /// </value>
        public string EngineLogFilesPath { get; set; }

        /// <summary>
        /// Gets or sets the engine notifications log files path.
        /// </summary>
        /// <value>
        /// The engine notification log path.
        /// </value>
        public string EngineNotificationsLogFilesPath { get; set; }

        /// <summary>
        /// Gets or sets the engine xpdl schema URL.
        /// </summary>
        /// <value>
        /// The engine xpdl schema URL.
        /// </value>
        public string EngineXpdlSchemaUrl { get; set; }

        /// <summary>
        /// Gets or sets the engine notification default language.
        /// </summary>
        /// <value>
        /// The engine notification default language.
        /// </value>
        public string EngineNotificationDefaultLanguage { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP delivery method.
        /// </summary>
        /// <value>
        /// The SMTP Delivery method.
        /// </value>
        public string ApplicationSmtpDeliveryMethod { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP server.
        /// </summary>
        /// <value>
        /// The SMTP Host server.
        /// </value>
        public string ApplicationSmtpServer { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP pickup directory.
        /// </summary>
        /// <value>
        /// The SMTP pickup directory.
        /// </value>
        public string ApplicationSmtpPickupDirectory { get; set; }

        /// <summary>
        /// Gets or sets the application smtp server timeout.
        /// </summary>
        /// <value>
        /// The application SMTP server timeout.
        /// </value>
        public int ApplicationSmtpServerTimeout { get; set; }

        /// <summary>
        /// Gets or sets the engine notification default sender email address.
        /// </summary>
        /// <value>
        /// The sender email address.
        /// </value>
        public string EngineNotificationDefaultSender { get; set; }

        /// <summary>
        /// Gets or sets the engine notification default sender.
        /// </summary>
        /// <value>
        /// The name of the sender.
        /// </value>
        public string EngineNotificationDefaultSenderName { get; set; }

        /// <summary>
        /// Gets or sets the engine notification default reply to email address.
        /// </summary>
        /// <value>
        /// The reply to email address.
        /// </value>
        public string EngineNotificationDefaultReplyTo { get; set; }

        /// <summary>
        /// Gets or sets the engine notification email template path.
        /// </summary>
        /// <value>
        /// The email template path.
        /// </value>
        public string EngineNotificationEmailTemplatePath { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP enable SSL.
        /// </summary>
        /// <value>
        /// The SMTP enable SSL.
        /// </value>
        public bool ApplicationSmtpEnableSsl { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP port.
        /// </summary>
        /// <value>
        /// The SMTP Port.
        /// </value>
        public int ApplicationSmtpPort { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP credentials.
        /// </summary>
        /// <value>
        /// The SMTP username.
        /// </value>
        public string ApplicationSmtpUsername { get; set; }

        /// <summary>
        /// Gets or sets the application SMTP credentials.
        /// </summary>
        /// <value>
        /// The SMTP password.
        /// </value>
        public string ApplicationSmtpPassword { get; set; }

        /// <summary>
        /// Gets or sets the engine allow manager to delete process instance.
        /// </summary>
        /// <value>
        /// <c>true</c> if [engine allow manager to delete real process instance]; otherwise, <c>false</c>.
        /// </value>
        public bool EngineAllowManagerToDeleteRealProcessInstances { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if url can be detected in text to automatically create a url button.
        /// </summary>
        /// <value>
        /// <c>True</c> deactivate url detection in text otherwise <c>false</c>.
        /// </value>
        public bool EngineNotificationTextDetection { get; set; }

        /// <summary>
        /// Gets or sets the portal enable delegation.
        /// </summary>
        /// <value>
        /// <c>true</c> if [portal enable delegation]; otherwise, <c>false</c>.
        /// </value>
        public bool PortalEnableDelegation { get; set; }

        /// <summary>
        /// Gets or sets the portal enable comments.
        /// </summary>
        /// <value>
        /// <c>true</c> if [portal enable comments]; otherwise, <c>false</c>.
        /// </value>
        public bool PortalEnableComments { get; set; }

        /// <summary>
        /// Portal config for the portal interface
        /// </summary>
        public bool PortalDisplayAssignedTeamAction { get; set; }

        /// <summary>
        /// Gets or sets the administration restrict names to ansi.
        /// </summary>
        /// <value>
        /// <c>true</c> if [administration restrict names to ansi]; otherwise, <c>false</c>.
        /// </value>
        public bool AdministrationRestrictNamesToAnsi { get; set; }

        /// <summary>
        /// Gets or sets the administration restrict manager to modify global participant.
        /// </summary>
        /// <value>
        /// admintration restrict manager to modify global participant
        /// </value>
        public bool AdministrationRestrictManagerToModifyGlobalParticipant { get; set; }

        /// <summary>
        /// Gets or sets the application show associated data with empty value.
        /// </summary>
        /// <value>
        /// A flag indicating whether data fields with empty values will be shown to external user
        /// or not.
        /// </value>
        public bool ApplicationShowAssociatedDataWithEmptyValue { get; set; }

        /// <summary>
        /// Gets or sets the engine special days off.
        /// </summary>
        /// <value>
        /// The engine special days off.
        /// </value>
        public string EngineSpecialDaysOff { get; set; }

        /// <summary>
        /// Gets or sets the engine week days off.
        /// </summary>
        /// <value>
        /// The engine week days off.
        /// </value>
        public string EngineWeekDaysOff { get; set; }

        /// <summary>
        /// Gets or sets the engine country days off.
        /// </summary>
        /// <value>
        /// The engine country days off.
        /// </value>
        public string EngineCountryDaysOff { get; set; }

        /// <summary>
        /// Gets or sets the application global resources path.
        /// </summary>
        /// <value>
        /// The application global resources path.
        /// </value>
        public string ApplicationGlobalResourcesPath { get; set; }

        /// <summary>
        /// Gets or sets the engine notification max notified user.
        /// </summary>
        /// <value>
        /// The engine notification max notified user.
        /// </value>
        public int EngineNotificationMaxNotifiedUser { get; set; }

        /// <summary>
        /// Gets or sets the engine notification max notification file attachment size.
        /// </summary>
        /// <value>
        /// The engine notification max file att size.
        /// </value>
        public int EngineNotificationMaxFileAttSize { get; set; }

        /// <summary>
        /// Gets or sets the engine notification log level.
        /// </summary>
        /// <value>
        /// The engine notification log level.
        /// </value>
        public int EngineNotificationLogLevel { get; set; }

        /// <summary>
        /// Gets or sets the engine trace path.
        /// </summary>
        /// <value>
        /// The engine trace path.
        /// </value>
        public string EngineTracePath { get; set; }

        /// <summary>
        /// Gets or sets the engine work hour start.
        /// </summary>
        /// <value>
        /// The engine work hour start.
        /// </value>
        public TimeSpan EngineWorkHourStart { get; set; }

        /// <summary>
        /// Gets or sets the engine work hour end.
        /// </summary>
        /// <value>
        /// The engine work hour end.
        /// </value>
        public TimeSpan EngineWorkHourEnd { get; set; }

        /// <summary>
        /// Gets or sets the engine work hour time zone.
        /// </summary>
        /// <value>
        /// The engine work hour time zone.
        /// </value>
        public int EngineWorkHourTimeZone { get; set; }

        /// <summary>
        /// Gets or sets the engine service inactive delegation lifespan.
        /// </summary>
        /// <value>
        /// The engine service inactive delegation lifespan.
        /// </value>
        public int EngineServiceInactiveDelegationLifespan { get; set; }

        /// <summary>
        /// Gets or sets the engine service inactive request lifespan.
        /// </summary>
        /// <value>
        /// The engine service inactive request lifespan.
        /// </value>
        public int EngineServiceInactiveRequestLifespan { get; set; }

        /// <summary>
        /// Gets or sets the engine service inactive request lifespan unit.
        /// </summary>
        /// <value>
        /// The engine service inactive request lifespan unit.
        /// </value>
        public string EngineServiceInactiveRequestLifespanUnit { get; set; }

        /// <summary>
        /// Gets or sets the engine activity per request no.
        /// </summary>
        /// <value>
        /// The engine activity per request no.
        /// </value>
        public int EngineMaxActivityInstancePerProcessInstance { get; set; }

        /// <summary>
        /// Gets or sets the engine notification enabled.
        /// </summary>
        /// <value>
        /// The engine notification enabled.
        /// </value>
        public bool EngineNotificationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the engine push notification send expo API url.
        /// </summary>
        /// <value>
        /// The engine push notification send expo API url.
        /// </value>
        public string EnginePushNotificationSendExpoApiUrl { get; set; }

        /// <summary>
        /// Gets or sets the engine allow notified user to self notify.
        /// </summary>
        /// <value>
        /// TRUE if [engine allow notified user to self notify]; otherwise, FALSE.
        /// </value>
        public bool EngineNotificationAllowSelfNotify { get; set; }

        /// <summary>
        /// Gets or sets the engine notify delegator when delegated activity is taken.
        /// </summary>
        /// <value>
        /// TRUE if [engine notify delegator when delegated activity is taken]; otherwise, FALSE.
        /// </value>
        public bool EngineNotificationNotifyDelegator { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is engine service.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is engine service; otherwise, <c>false</c>.
        /// </value>
        public bool IsEngineService { get; set; }

        /// <summary>
        /// Gets or sets the application host URL to be use as reference while validating HttpRequest.
        /// </summary>
        /// <value>
        /// The application host URL.
        /// </value>
        public string ApplicationHostUrl
        {
            get
            {
                return applicationHostUrl;
            }
            set
            {
                applicationHostUrl = value;
            }
        }

        private string applicationHostUrl = "";

        /// <summary>
        /// Gets or sets the default process data file storage method.
        /// </summary>
        /// <value>
        /// The default process data file storage method.
        /// </value>
        public string ApplicationDefaultProcessDataFileStorageMethod { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether automatic assignment of data to be updated in a draft process instance
        /// raises an exception or not.
        /// </summary>
        public bool EngineSelfServiceDataAssignExceptionEnabled { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of minutes locked data remain protected if they are not
        /// updated by the assignee.
        /// </summary>
        public int EngineDataProtectionLockTimeout { get; set; }

        /// <summary>
        /// Gets or sets the default process data field size (in pixel).
        /// </summary>
        public int PortalDefaultProcessDataColumnSize { get; set; }

        /// <summary>
        /// Gets or sets the collection of app settings to be replaced in macros based on the EngineMacroAppSettings value in the configuration file.
        /// </summary>
        public Dictionary<string, string> EngineMacroAppSettings { get; set; }

        /// <summary>
        /// Gets or sets the setting controlling whether or not internal activity codes will be displayed in the GUI.
        /// </summary>
        public bool PortalDisplayCodeNames { get; set; }

        /// <summary>
        /// Gets or sets minimum characters for user password creation
        /// </summary>
        public int ApplicationSecurityMinimumPasswordLength { get; set; }

        /// <summary>
        /// Gets or sets password management mode
        /// </summary>
        public string ApplicationSecurityPasswordManagementMode { get; set; }

        /// <summary>
        /// Gets or sets password symmetric encryption mode
        /// </summary>
        public string ApplicationSecurityPasswordSymmetricEncryptionMode { get; set; }

        /// <summary>
        /// Gets or sets password symmetric encryption key
        /// </summary>
        public string ApplicationSecurityPasswordSymmetricEncryptionKey { get; set; }

        /// <summary>
        /// Gets or sets the id of default user profile for new user
        /// </summary>
        public int DirectoryNewUserDefaultProfileId { get; set; }

        /// <summary>
        /// Gets or sets the id of default timezone for new user 
        /// </summary>
        public int DirectoryNewUserDefaultTimeZoneId { get; set; }

        /// <summary>
        /// Gets or sets the code of default language for new user 
        /// </summary>
        public string DirectoryNewUserDefaultLanguage { get; set; }

        /// <summary>
        ///  Gets or sets the level of remote log.
        /// </summary>
        /// <value>
        ///  0 = NO LOG
        ///  1 = Activity updated to Assigned,
        ///  2 = Activity updated with Invalid Datatype or Throws an exception ,
        ///  3 = Activity updated with Mandatory not set only when Request Initiated by Remote Approval
        /// </value>
        public int RemoteApprovalLogTraceLevel { get; set; }

        /// <summary>
        /// Gets or sets the hold of list of domain to removed prefix
        /// </summary>
        public IEnumerator ApplicationSecurityRemoveDomainPrefix { get; set; }

        /// <summary>
        /// For processes runtime using web services processExternalAccess.cs: represents the allowed supplementary users.
        /// </summary>
        public string ProcessesRuntimeWebServiceAllowedUsers { get; set; }

        /// <summary>
        /// For user selection in the portal, defines the maximum number of users that can appear in a map to users popup
        /// </summary>
        public int PortalMaxMapToUsers { get; set; }

        /// <summary>
        /// For distributed databases setup, the mode for determining where requests should be served from
        /// </summary>
        public int ApplicationDistributedDatabaseSourceMode { get; set; }

        /// <summary>
        /// For distributed databases setup, a flag indicating whether the distributed database source mode is active or not
        /// </summary>
        public bool ApplicationEnableDistributedDatabaseSource { get; set; }

        /// <summary>
        /// Gets or sets the engine service check time limit frequency.
        /// </summary>
        /// <value>
        /// The engine service check time limit frequency.
        /// </value>
        public Double EngineServiceCheckTimeLimitFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service notification frequency.
        /// </summary>
        /// <value>
        /// The engine service notification frequency.
        /// </value>
        public Double EngineServiceNotificationFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service cancellation frequency.
        /// </summary>
        /// <value>
        /// The engine service cancellation frequency.
        /// </value>
        public Double EngineServiceCancellationFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service synchronize action frequency.
        /// </summary>
        /// <value>
        /// The engine service synchronize action frequency.
        /// </value>
        public Double EngineServiceSynchroActionFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service scheduled system action frequency.
        /// </summary>
        /// <value>
        /// The engine service scheduled system action frequency.
        /// </value>
        public Double EngineServiceScheduledSystemActionFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service timeout system action frequency.
        /// </summary>
        /// <value>
        /// The engine service timeout system action frequency.
        /// </value>
        public Double EngineServiceTimeoutSystemActionFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service cleanup frequency.
        /// </summary>
        /// <value>
        /// The engine service cleanup frequency.
        /// </value>
        public Double EngineServiceCleanupFrequency { get; set; }

        /// <summary>
        /// Gets or sets the engine service max paused synchro actions.
        /// </summary>
        /// <value>
        /// The engine service max paused synchro actions.
        /// </value>
        public int EngineServiceMaxPausedSynchroActions { get; set; }

        /// <summary>
        /// Gets or sets the engine service max scheduled system actions.
        /// </summary>
        /// <value>
        /// The engine service max scheduled system actions.
        /// </value>
        public int EngineServiceMaxScheduledSystemActions { get; set; }

        /// <summary>
        /// Gets or sets the engine service max timeout system actions.
        /// </summary>
        /// <value>
        /// The engine service max timeout system actions.
        /// </value>
        public int EngineServiceMaxTimeoutSystemActions { get; set; }

        /// <summary>
        /// Gets or sets the engine service temporary API files lifespan.
        /// </summary>
        /// <value>
        /// The engine service temp API files lifespan.
        /// </value>
        public int EngineServiceTempApiFilesLifespan { get; set; }

        /// <summary>
        /// Gets or sets the administration portal URL.
        /// </summary>
        /// <value>
        /// The admin URL.
        /// </value>
        public string AdminUrl { get; set; }

        /// <summary>
        /// Gets or sets the connection strings.
        /// </summary>
        /// <value>
        /// The connection strings.
        /// </value>
        public Dictionary<string, ConnectionStringSettings> ConnectionStrings { set; get; }
        #endregion

        #region Private Methods

        private void LoadSettings(System.Configuration.Configuration config)
        {
            TraceMethod trace = GetTrace("LoadSettings", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("config", config) });
            trace.TraceEnter();

            // Both constructors reach this check. The trace records the exception before it is
            // thrown so the failure shows up in the log.
            if (config == null)
            {
                ArgumentException exception = new ArgumentException("A Configuration is required.");
                trace.TraceThrow(exception);
                throw exception;
            }

            // The main connection string is required: if "MainDbSource" is absent the indexer
            // returns null and this line throws a NullReferenceException, aborting construction.
            DatabaseProviderName = config.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ProviderName;
            DatabaseConnectionString = config.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ConnectionString;

            // When no read-only source is configured, read-only access falls back to the main
            // database, so callers can always use the read-only pair without a null check.
            if (config.ConnectionStrings.ConnectionStrings[ReadOnlyDatabaseSource] != null)
            {
                ReadOnlyDatabaseProviderName = config.ConnectionStrings.ConnectionStrings[ReadOnlyDatabaseSource].ProviderName;
                ReadOnlyDatabaseConnectionString = config.ConnectionStrings.ConnectionStrings[ReadOnlyDatabaseSource].ConnectionString;
            }
            else
            {
                ReadOnlyDatabaseProviderName = DatabaseProviderName;
                ReadOnlyDatabaseConnectionString = DatabaseConnectionString;
            }

            // ConnectionStrings stays null when the section is empty, so callers must check for
            // null before enumerating. The entry names "LocalSqlServer" and "OraAspNetConString"
            // are left out of the dictionary. Add throws on a duplicate name, and both Add calls
            // depend on the collection keeping names unique.
            if (config.ConnectionStrings.ConnectionStrings.Count > 0)
            {
                ConnectionStrings = new Dictionary<string, ConnectionStringSettings>();
                foreach (ConnectionStringSettings connectionString in config.ConnectionStrings.ConnectionStrings)
                {
                    if (connectionString.Name != "LocalSqlServer" && connectionString.Name != "OraAspNetConString")
                    {
                        ConnectionStrings.Add(connectionString.Name, connectionString);
                    }
                }
            }

            // Normalises the path so the replacements below match regardless of case or slash
            // style: forward slashes turned to backslashes, and a "\ws\" segment dropped (in any
            // case). A config under the web services folder therefore resolves to the application
            // root, e.g. "C:/Site/Ws/Web.config" becomes "C:\Site\Web.config". The letter case is
            // kept, since file names are case-sensitive on Linux.
            ApplicationConfigFilePath = Regex.Replace(config.FilePath.Replace("/", "\\"), @"\\ws\\", "\\", RegexOptions.IgnoreCase);
            // "\web.config" is stripped in any case; with a config file of any other name,
            // ApplicationPath keeps the file name and every derived path is built beneath it.
            ApplicationPath = Regex.Replace(ApplicationConfigFilePath, @"\\web\.config", "", RegexOptions.IgnoreCase);
            ApplicationGlobalResourcesPath = ApplicationPath + AppGlobalResourcesPath;

            KeyValueConfigurationCollection appSettings = config.AppSettings.Settings;

            // An explicit, non-empty setting replaces the default folder under the application
            // path. An empty value counts as unset.
            string extendedWebFormsPath = appSettings["ApplicationWebFormsPath"]?.Value ?? "";
            ApplicationWebFormsPath = !string.IsNullOrEmpty(extendedWebFormsPath) ? extendedWebFormsPath : ApplicationPath + WebFormsPath;
            // All data, log, template, proxy and temp paths below derive from ApplicationDataPath,
            // so this assignment must come before them. The default is "<app>\App_Data", and with
            // it the engine log path becomes "<app>\App_Data\LogFiles\Engine".
            string extendedDataPath = appSettings["ApplicationDataPath"]?.Value ?? "";
            ApplicationDataPath = !string.IsNullOrEmpty(extendedDataPath) ? extendedDataPath : ApplicationPath + AppDataPath;
            ApplicationWebServiceProxiesPath = ApplicationDataPath + WebServicesProxyPath;
            ApplicationTempApiFilesPath = ApplicationDataPath + ApiTempRelativePath;
            // The dataset constant ends in a backslash while the other relative paths don't, so
            // only this path keeps a trailing separator.
            EngineDataSetPath = ApplicationDataPath + EngineDatasetPath;
            EngineLogFilesPath = ApplicationDataPath + EngineLogPath;
            EngineNotificationsLogFilesPath = ApplicationDataPath + EngineNotificationsLogPath ;

            ApplicationEnableDistributedDatabaseSource = ConvertHelper.Parse(appSettings["ApplicationEnableDistributedDatabaseSource"]?.Value, false);
            ApplicationDistributedDatabaseSourceMode = ConvertHelper.Parse(appSettings["ApplicationDistributedDatabaseSourceMode"]?.Value, 0);
            ApplicationHostUrl = appSettings["ApplicationHostUrl"]?.Value ?? "";
            // The split yields one empty entry when the setting is absent. This is a single
            // enumerator over the array, so it can be walked only once per load unless Reset is
            // called, and every consumer shares the same position.
            ApplicationSecurityRemoveDomainPrefix = (appSettings["ApplicationSecurityRemoveDomainPrefix"]?.Value ?? "").Split(',').GetEnumerator();
            ApplicationSecurityMinimumPasswordLength = ConvertHelper.Parse(appSettings["ApplicationSecurityMinimumPasswordLength"]?.Value, 8);
            ApplicationSecurityPasswordManagementMode = appSettings["ApplicationSecurityPasswordManagementMode"]?.Value ?? "V5";
            ApplicationSecurityPasswordSymmetricEncryptionMode = appSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"]?.Value ?? "V5";
            ApplicationSecurityPasswordSymmetricEncryptionKey = appSettings["ApplicationSecurityPasswordSymmetricEncryptionKey"]?.Value ?? "";
            ApplicationSmtpDeliveryMethod = appSettings["ApplicationSmtpDeliveryMethod"]?.Value ?? "SmtpServer";
            ApplicationSmtpServer = appSettings["ApplicationSmtpServer"]?.Value ?? "";
            // Numeric settings that are missing fall back to the defaults given here, for example
            // a 3000 SMTP timeout or port 0.
            ApplicationSmtpServerTimeout = ConvertHelper.Parse(appSettings["ApplicationSmtpServerTimeout"]?.Value, 3000);
            ApplicationSmtpPort = ConvertHelper.Parse(appSettings["ApplicationSmtpPort"]?.Value, 0);
            ApplicationSmtpUsername = appSettings["ApplicationSmtpUsername"]?.Value ?? "";
            ApplicationSmtpPassword = appSettings["ApplicationSmtpPassword"]?.Value ?? "";
            ApplicationSmtpEnableSsl = ConvertHelper.Parse(appSettings["ApplicationSmtpEnableSsl"]?.Value, false);
            ApplicationSmtpPickupDirectory = appSettings["ApplicationSmtpPickupDirectory"]?.Value ?? "C:\\inetpub\\mailroot\\Pickup";
            // Unlike the other settings, a missing "ApplicationUrl" leaves this null with no
            // default. The next line passes that null to GetBaseUrl, where Regex.IsMatch throws an
            // ArgumentNullException. A trailing slash is trimmed so the "/" joins used for
            // PortalUrl and AdminUrl don't double it.
            ApplicationUrl = appSettings["ApplicationUrl"]?.Value.TrimEnd('/');
            ApplicationBaseUrl = GetBaseUrl(ApplicationUrl);
            ApplicationShowAssociatedDataWithEmptyValue = ConvertHelper.Parse(appSettings["ApplicationShowAssociatedDataWithEmptyValue"]?.Value, false);
            ApplicationDefaultProcessDataFileStorageMethod    = appSettings["ApplicationDefaultProcessDataFileStorageMethod"]?.Value ?? "File";
            EngineAllowManagerToDeleteRealProcessInstances = ConvertHelper.Parse(appSettings["EngineAllowManagerToDeleteRealProcessInstances"]?.Value, false);
            EngineServiceImpersonificationUsername = appSettings["EngineServiceImpersonificationUsername"]?.Value ?? "";
            EngineCountryDaysOff = appSettings["EngineCountryDaysOff"]?.Value ?? "en-US";
            EngineMaxActivityInstancePerProcessInstance = ConvertHelper.Parse(appSettings["EngineMaxActivityInstancePerProcessInstance"]?.Value, 1000);
            EngineSpecialDaysOff = appSettings["EngineSpecialDaysOff"]?.Value ?? "";
            // The default "7,1" is kept as the raw comma-separated string; interpreting the
            // numbers is left to the consumer.
            EngineWeekDaysOff = appSettings["EngineWeekDaysOff"]?.Value ?? "7,1";
            EngineWorkHourTimeZone = ConvertHelper.Parse(appSettings["EngineWorkHourTimeZone"]?.Value, 0);
            // Values that are missing or don't parse fall back to 9:00 to 18:00, which is a
            // nine-hour working day.
            EngineWorkHourStart = ConvertHelper.Parse(appSettings["EngineWorkHourStart"]?.Value, TimeSpan.Parse("9:00"));
            EngineWorkHourEnd = ConvertHelper.Parse(appSettings["EngineWorkHourEnd"]?.Value, TimeSpan.Parse("18:00"));
            // The config key here is "EngineEnableSelfServiceDataAssignException", which differs
            // from the property name.
            EngineSelfServiceDataAssignExceptionEnabled = ConvertHelper.Parse(appSettings["EngineEnableSelfServiceDataAssignException"]?.Value, false);
            EngineDataProtectionLockTimeout = ConvertHelper.Parse(appSettings["EngineDataProtectionLockTimeout"]?.Value, 5);
            EngineNotificationAllowSelfNotify = ConvertHelper.Parse(appSettings["EngineNotificationAllowSelfNotify"]?.Value, false);
            EngineNotificationNotifyDelegator = ConvertHelper.Parse(appSettings["EngineNotificationNotifyDelegator"]?.Value, false);
            EngineNotificationDefaultLanguage = appSettings["EngineNotificationDefaultLanguage"]?.Value ?? "en-US";
            EngineNotificationDefaultSender = appSettings["EngineNotificationDefaultSender"]?.Value ?? "";
            EngineNotificationDefaultSenderName = appSettings["EngineNotificationDefaultSenderName"]?.Value ?? "";
            EngineNotificationDefaultReplyTo = appSettings["EngineNotificationDefaultReplyTo"]?.Value ?? "";
            EngineNotificationEmailTemplatePath = ApplicationDataPath + EmailTemplatePath;
            EngineNotificationEnabled = ConvertHelper.Parse(appSettings["EngineNotificationEnabled"]?.Value, false);
            EngineNotificationMaxNotifiedUser = ConvertHelper.Parse(appSettings["EngineNotificationMaxNotifiedUser"]?.Value, 100);
            EngineNotificationMaxFileAttSize = ConvertHelper.Parse(appSettings["EngineNotificationMaxFileAttSize"]?.Value, 10);
            EngineNotificationTextDetection = ConvertHelper.Parse(appSettings["EngineNotificationTextDetection"]?.Value, false); 
            EngineNotificationLogLevel = ConvertHelper.Parse(appSettings["EngineNotificationLogLevel"]?.Value, 1);
            EngineServiceInactiveDelegationLifespan = ConvertHelper.Parse(appSettings["EngineServiceInactiveDelegationLifespan"]?.Value, 15);
            EngineServiceInactiveRequestLifespan = ConvertHelper.Parse(appSettings["EngineServiceInactiveRequestLifespan"]?.Value, 3);
            EngineServiceInactiveRequestLifespanUnit = appSettings["EngineServiceInactiveRequestLifespanUnit"]?.Value ?? "d";
            // Absent keys take these literal defaults, while the empty-string defaults used
            // elsewhere mean the option is unset.
            EnginePushNotificationSendExpoApiUrl = appSettings["EnginePushNotificationSendExpoApiUrl"]?.Value ?? "https://exp.host/--/api/v2/push/send"; 

            // Unknown units, including "D" in upper case since the comparison is case-sensitive,
            // reset to days. The lifespan number is kept unchanged, so 3 with an invalid unit
            // means 3 days.
            if(!new List<string>() { "d", "h", "m" }.Contains(EngineServiceInactiveRequestLifespanUnit))
            {
                EngineServiceInactiveRequestLifespanUnit = "d";
            }
            
            // Built from the whole section rather than the settings collection, so macros see
            // every app setting the filter allows. This includes the SMTP password and the
            // encryption key when "*" or a matching prefix is used.
            EngineMacroAppSettings = GetEngineMacroAppSettings(config.AppSettings);
            // The check-time-limit frequency is read first because each of the six frequencies
            // below defaults to it. If only this one is set to 60000, all seven run at 60000.
            EngineServiceCheckTimeLimitFrequency = ConvertHelper.Parse(appSettings["EngineServiceCheckTimeLimitFrequency"]?.Value, 180000d);
            EngineServiceNotificationFrequency = ConvertHelper.Parse(appSettings["EngineServiceNotificationFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceCancellationFrequency = ConvertHelper.Parse(appSettings["EngineServiceCancellationFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceSynchroActionFrequency = ConvertHelper.Parse(appSettings["EngineServiceSynchroActionFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceScheduledSystemActionFrequency = ConvertHelper.Parse(appSettings["EngineServiceScheduledSystemActionFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceTimeoutSystemActionFrequency = ConvertHelper.Parse(appSettings["EngineServiceTimeoutSystemActionFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceCleanupFrequency = ConvertHelper.Parse(appSettings["EngineServiceCleanupFrequency"]?.Value, EngineServiceCheckTimeLimitFrequency);
            EngineServiceMaxPausedSynchroActions = ConvertHelper.Parse(appSettings["EngineServiceMaxPausedSynchroActions"]?.Value, 25);
            EngineServiceMaxScheduledSystemActions = ConvertHelper.Parse(appSettings["EngineServiceMaxScheduledSystemActions"]?.Value, 25);
            EngineServiceMaxTimeoutSystemActions = ConvertHelper.Parse(appSettings["EngineServiceMaxTimeoutSystemActions"]?.Value, 25);
            EngineServiceTempApiFilesLifespan = ConvertHelper.Parse(appSettings["EngineServiceTempApiFilesLifespan"]?.Value, 2);
            EngineServiceSystemActivitiesTimeOut = ConvertHelper.Parse(appSettings["EngineServiceSystemActivitiesTimeOut"]?.Value, 600);
            SendFileChunkSize = ConvertHelper.Parse(appSettings["SendFileChunkSize"]?.Value, 64);
            EngineXpdlSchemaUrl = appSettings["EngineXpdlSchemaUrl"]?.Value ?? "http://www.schemas.example/xsd/xpdl/schema-v1-0.xsd";
            DirectoryNewUserDefaultLanguage = appSettings["DirectoryNewUserDefaultLanguage"]?.Value ?? "en-US";
            // The config keys "DirectoryNewUserDefaultProfile" and
            // "DirectoryNewUserDefaultTimezone" lack the "Id" suffix the properties carry.
            DirectoryNewUserDefaultProfileId = ConvertHelper.Parse(appSettings["DirectoryNewUserDefaultProfile"]?.Value, 2);
            DirectoryNewUserDefaultTimeZoneId = ConvertHelper.Parse(appSettings["DirectoryNewUserDefaultTimezone"]?.Value, 9);
            AdministrationRestrictNamesToAnsi = ConvertHelper.Parse(appSettings["AdministrationRestrictNamesToAnsi"]?.Value, false);
            AdministrationRestrictManagerToModifyGlobalParticipant = ConvertHelper.Parse(appSettings["AdministrationRestrictManagerToModifyGlobalParticipant"]?.Value, false);
            // Built from ApplicationUrl after trimming. If ApplicationUrl were null, string
            // concatenation would give "/show.aspx", but the base URL step above throws first.
            PortalUrl = ApplicationUrl + "/" + ScriptFilename;
            PortalUniqueLanguage = appSettings["PortalUniqueLanguage"]?.Value ?? "";
            PortalDisplayCodeNames = ConvertHelper.Parse(appSettings["PortalDisplayCodeNames"]?.Value, false);
            PortalEnableDelegation = ConvertHelper.Parse(appSettings["PortalEnableDelegation"]?.Value, false);
            PortalEnableComments = ConvertHelper.Parse(appSettings["PortalEnableComments"]?.Value, false);
            PortalDefaultProcessDataColumnSize = ConvertHelper.Parse(appSettings["PortalDefaultProcessDataColumnSize"]?.Value, 150);
            PortalMaxMapToUsers = ConvertHelper.Parse(appSettings["PortalMaxMapToUsers"]?.Value, 100);
            PortalDisplayAssignedTeamAction = ConvertHelper.Parse(appSettings["PortalDisplayAssignedTeamAction"]?.Value, false);
            RemoteApprovalLogTraceLevel = ConvertHelper.Parse(appSettings["RemoteApprovalLogTraceLevel"]?.Value, 3);
            ProcessesRuntimeWebServiceAllowedUsers = appSettings["ProcessesRuntimeWebServiceAllowedUsers"]?.Value ?? "";
            AdminUrl = ApplicationUrl + "/admin/" + ScriptFilename;
            // A load always marks the instance as not the engine service. A host that is the
            // service has to set this after construction.
            IsEngineService = false;

            trace.TraceReturn();
        }

        /// <summary>
        /// Builds the app settings macros may substitute, based on the "EngineMacroAppSettings"
        /// value. If that value is empty or missing, nothing is exposed. A value of "*" exposes
        /// everything. Otherwise the value is a comma list of exact keys, or of prefixes ending in
        /// "*". For example, "Smtp*, PortalUrl" exposes every key starting with "Smtp" and the key
        /// "PortalUrl" if it exists.
        /// </summary>
        private Dictionary<string, string> GetEngineMacroAppSettings(AppSettingsSection appSettings)
        {
            TraceMethod trace = GetTrace("GetEngineMacroAppSettings", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("appSettings", appSettings) });
            trace.TraceEnter();

            var engineMacroAppSettings = new Dictionary<string, string>();
            var engineMacroAppSettingsValue = appSettings.Settings["EngineMacroAppSettings"]?.Value ?? "";
            if (string.IsNullOrEmpty(engineMacroAppSettingsValue))
            {
                trace.TraceReturnValue(engineMacroAppSettings);
                return engineMacroAppSettings;
            }

            // Only a value of exactly "*" counts as the wildcard; " *" with a space falls to the
            // list branch, where it works as an empty prefix and gives the same result.
            if (engineMacroAppSettingsValue == "*") // Allow all app settings values to be replacable in the macro
            {
                foreach (string appSettingKey in appSettings.Settings.AllKeys)
                {
                    // The ContainsKey checks let overlapping entries or prefixes pass without Add
                    // throwing; the first match wins.
                    if (!engineMacroAppSettings.ContainsKey(appSettingKey))
                    {
                        engineMacroAppSettings.Add(appSettingKey, appSettings.Settings[appSettingKey]?.Value ?? "");
                    }
                }
                trace.TraceReturnValue(engineMacroAppSettings);
                return engineMacroAppSettings;
            }

            // Do not allow all app settings values to be replacable in the macro. Check engineMacroAppSettingsValue to see which keys are allowed.
            foreach(string key in engineMacroAppSettingsValue.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries))
            {
                string allowedKey = key.Trim();
                if (!allowedKey.EndsWith("*")) // Not a key filter.
                {
                    // Exact keys that don't exist in the config are skipped silently rather than
                    // added with an empty value.
                    if (appSettings.Settings[allowedKey] != null && !engineMacroAppSettings.ContainsKey(allowedKey))
                    {
                        engineMacroAppSettings.Add(allowedKey, appSettings.Settings[allowedKey]?.Value ?? "");
                    }
                }
                else // The key contains * which can be used to filter the key
                {
                    // A bare "*" inside the list trims to an empty prefix, which every key starts
                    // with. StartsWith uses culture-sensitive, case-sensitive comparison.
                    allowedKey = allowedKey.TrimEnd('*');
                    foreach (string appSettingKey in appSettings.Settings.AllKeys)
                    {
                        if (appSettingKey.StartsWith(allowedKey) &&  !engineMacroAppSettings.ContainsKey(appSettingKey))
                        {
                            engineMacroAppSettings.Add(appSettingKey, appSettings.Settings[appSettingKey]?.Value ?? "");
                        }
                    }
                }
            }
            trace.TraceReturnValue(engineMacroAppSettings);
            return engineMacroAppSettings;
        }

        /// <summary>
        /// Gets the base URL of the application
        /// </summary>
        /// <remarks>
        /// Returns the base URL of the application by extracting the scheme, hostname or IP and port number.
        /// If no base URL could be extracted, return the URL given in parameter.
        /// </remarks>
        /// <param name="url">The URL of the application.</param>
        /// <returns>The base URL of the application.</returns>
        private string GetBaseUrl(string url)
        {
            TraceMethod trace = GetTrace("GetBaseUrl", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("url", url) });
            trace.TraceEnter();

            // Built on each call; the method runs once per load.
            Regex re = new Regex(@"(https?://[a-zA-Z0-9\.\-\:]*)", RegexOptions.IgnoreCase); // Capture the scheme, hostname and port.
            var result = re.IsMatch(url) ? re.Match(url).Groups[1].Value : url;

            trace.TraceReturnValue(result);
            return result;
        }

        #endregion

    }
}
