using System;
using System.Collections.Generic;
using System.Collections;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// The WorkflowsProperties class represents all the settings used for Workflow Generator processes.
    /// </summary>
    public class WorkflowsProperties
    {
        /// <summary>
        /// Defaults of 1, 150 and 3 apply until they are set; fields without an initializer start
        /// at false, 0 or null.
        /// </summary>
        internal int engineNotificationLogLevel = 1;
        internal int portalDefaultProcessDataColumnSize = 150;
        internal int remoteApprovalLogTraceLevel = 3;
        internal bool administrationRestrictNamesToAnsi;
        /// <summary>
        /// These flags start as true. The other bool fields start as false.
        /// </summary>
        internal bool portalDisplayCodeNames = true;
        internal bool portalEnableComments;
        internal bool engineNotificationEnabled = true;
        internal bool engineNotificationTextDetection = true;
        internal bool applicationShowAssociatedDataWithEmptyValue = true;
        internal bool administrationRestrictManagerToModifyGlobalParticipant = true;

        /// <summary>
        /// Every string setting starts as null until it is assigned; nothing here checks whether a
        /// value is empty or valid.
        /// </summary>
        internal string databaseConnectionString;
        internal string databaseProviderName;
        internal string engineServiceImpersonificationUsername;
        internal string applicationConfigFilePath;
        internal string applicationDataPath;
        internal string applicationWebFormsPath;
        internal string applicationUrl;
        internal string applicationWebServiceProxiesPath;
        internal string applicationTempApiFilesPath;
        internal string portalUrl;
        internal string portalUniqueLanguage;
        /// <summary>
        /// Root under which WorkflowDataSetsManager builds the Run-Time and Process dated folders.
        /// </summary>
        internal string engineDataSetPath;
        internal string engineXpdlSchemaUrl;
        internal string engineNotificationDefaultLanguage;
        internal string applicationSmtpDeliveryMethod;
        internal string applicationSmtpServer;
        internal string applicationSmtpPickupDirectory;
        internal string engineNotificationDefaultSender;
        internal string engineNotificationDefaultSenderName;
        internal string engineNotificationDefaultReplyTo;
        internal string engineNotificationEmailTemplatePath;
        internal string engineSpecialDaysOff;
        internal string engineWeekDaysOff;
        internal string engineCountryDaysOff;
        internal string applicationGlobalResourcesPath;
        internal string engineTracePath;
        internal string applicationHostUrl;
        internal string applicationDefaultProcessDataFileStorageMethod;
        internal string applicationSecurityPasswordManagementMode;
        internal string applicationSecurityPasswordSymmetricEncryptionMode;
        /// <summary>
        /// Held as plain text in memory and returned unchanged by its property.
        /// </summary>
        internal string applicationSecurityPasswordSymmetricEncryptionKey;
        internal string directoryNewUserDefaultLanguage;
        internal string directoryDeletionRulesAssemblyQualifiedName;
        internal string processesRuntimeWebServiceAllowedUsers;

        /// <summary>
        /// These int settings start at 0, and nothing here enforces a range.
        /// </summary>
        internal int engineNotificationMaxNotifiedUser;
        internal int engineNotificationMaxFileAttSize;
        internal int applicationSmtpServerTimeout;
        internal int engineServiceSystemActivitiesTimeOut;
        internal int engineServiceInactiveDelegationLifespan;
        internal int engineServiceInactiveRequestLifespan;
        internal int engineWorkHourTimeZone;
        internal int engineMaxActivityInstancePerProcessInstance;
        internal int engineDataProtectionLockTimeout;
        internal int applicationSmtpPort;
        internal string applicationSmtpUsername;
        /// <summary>
        /// Held as plain text and returned unchanged by its property.
        /// </summary>
        internal string applicationSmtpPassword;
        internal int applicationSecurityMinimumPasswordLength;
        internal int directoryNewUserDefaultTimeZoneId;
        internal int directoryNewUserDefaultProfileId;
        /// <summary>
        /// Both TimeSpans default to zero, and nothing here checks that the start comes before the
        /// end.
        /// </summary>
        internal TimeSpan engineWorkHourStart;
        internal TimeSpan engineWorkHourEnd;
        /// <summary>
        /// Null until it is set, so readers must check for null.
        /// </summary>
        internal Hashtable macroLabelCollection;

        internal bool applicationSmtpEnableSsl;

        internal bool engineTraceMode;
        internal bool engineNotificationAllowSelfNotify;
        internal bool isWfgScheduledTasks;
        internal bool applicationServerResponseDownloadFiles;
        internal bool portalEnableDelegation;
        internal bool administrationAllowManagerToDeleteRealProcessInstances;
        internal bool engineSelfServiceDataAssignExceptionEnabled;
        /// <summary>
        /// Stored as an enumerator, not a collection. It can be walked once, then it must be reset
        /// or replaced.
        /// </summary>
        internal IEnumerator applicationSecurityRemoveDomainPrefix;

        /// <summary>
        /// Sets no values; every setting keeps its field initializer or default.
        /// </summary>
        public WorkflowsProperties()
        {
        }

        /// <summary>
        /// Gets or sets the database connection string.
        /// </summary>
        /// <value>The database connection string.</value>
        public string DatabaseConnectionString
        {
            get { return this.databaseConnectionString; }
            set { this.databaseConnectionString = value; }
        }
        /// <summary>
        /// Gets or sets the name of the database provider.
        /// </summary>
        /// <value>The name of the database provider.</value>
        public string DatabaseProviderName
        {
            get { return this.databaseProviderName; }
            set { this.databaseProviderName = value; }
        }

        /// <summary>
        /// Gets or sets the engine service impersonification username.
        /// </summary>
        /// <value>The engine service impersonification username.</value>
        public string EngineServiceImpersonificationUsername
        {
            get { return this.engineServiceImpersonificationUsername; }
            set { this.engineServiceImpersonificationUsername = value; }
        }

        /// <summary>
        /// Gets or sets the maximum time in hours the system activities are allowed to run before considering them slow.
        /// </summary>
        /// <value>The maximum time in hours.</value>
        public int EngineServiceSystemActivitiesTimeOut
        {
            // The unit is taken from the doc comment; the value is stored without any conversion.
            get { return this.engineServiceSystemActivitiesTimeOut; }
            set { this.engineServiceSystemActivitiesTimeOut = value; }
        }



        /// <summary>
        /// Gets or sets the application config file path.
        /// </summary>
        /// <value>The application config file path.</value>
        public string ApplicationConfigFilePath
        {
            get { return this.applicationConfigFilePath; }
            set { this.applicationConfigFilePath = value; }
        }

        /// <summary>
        /// Gets or sets the application data path.
        /// </summary>
        /// <value>The application data path.</value>
        public string ApplicationDataPath
        {
            get { return this.applicationDataPath; }
            set { this.applicationDataPath = value; }
        }

        /// <summary>
        /// Gets or sets the application web forms path.
        /// </summary>
        /// <value>The application web forms path.</value>
        public string ApplicationWebFormsPath
        {
            get { return this.applicationWebFormsPath; }
            set { this.applicationWebFormsPath = value; }
        }

        /// <summary>
        /// Gets or sets the application URL.
        /// </summary>
        /// <value>The application URL.</value>
        public string ApplicationUrl
        {
            get { return this.applicationUrl; }
            set { this.applicationUrl = value; }
        }

        /// <summary>
        /// Gets or sets the application web service proxies path.
        /// </summary>
        /// <value>The application web service proxies path.</value>
        public string ApplicationWebServiceProxiesPath
        {
            get { return this.applicationWebServiceProxiesPath; }
            set { this.applicationWebServiceProxiesPath = value; }
        }

        /// <summary>
        /// Gets or sets the tempory application api uploaded file path.
        /// </summary>
        /// <value>The application temp API upload path.</value>
        public string ApplicationTempApiFilesPath
        {
            get { return this.applicationTempApiFilesPath; }
            set { this.applicationTempApiFilesPath = value; }
        }

        /// <summary>
        /// Gets or sets the portal URL.
        /// </summary>
        /// <value>The portal URL.</value>
        public string PortalUrl
        {
            get { return this.portalUrl; }
            set { this.portalUrl = value; }
        }

        /// <summary>
        /// Gets or sets the portal unique language.
        /// </summary>
        /// <value>The portal unique language.</value>
        public string PortalUniqueLanguage
        {
            get { return this.portalUniqueLanguage; }
            set { this.portalUniqueLanguage = value; }
        }

        /// <summary>
        /// Gets or sets the engine data set path.
        /// </summary>
        /// <value>The engine data set path.</value>
        public string EngineDataSetPath
        {
            get { return this.engineDataSetPath; }
            set { this.engineDataSetPath = value; }
        }

        /// <summary>
        /// Gets or sets the engine XPDL schema URL.
        /// </summary>
        /// <value>The engine XPDL schema URL.</value>
        public string EngineXpdlSchemaUrl
        {
            get { return this.engineXpdlSchemaUrl; }
            set { this.engineXpdlSchemaUrl = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification default language.
        /// </summary>
        /// <value>The engine notification default language.</value>
        public string EngineNotificationDefaultLanguage
        {
            get { return this.engineNotificationDefaultLanguage; }
            set { this.engineNotificationDefaultLanguage = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP delivery method.
        /// </summary>
        /// <value>The application SMTP delivery method.</value>
        public string ApplicationSmtpDeliveryMethod
        {
            get { return this.applicationSmtpDeliveryMethod; }
            set { this.applicationSmtpDeliveryMethod = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP server.
        /// </summary>
        /// <value>The application SMTP server.</value>
        public string ApplicationSmtpServer
        {
            get { return this.applicationSmtpServer; }
            set { this.applicationSmtpServer = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP pickup directory.
        /// </summary>
        /// <value>The application SMTP pickup directory.</value>
        public string ApplicationSmtpPickupDirectory
        {
            get { return this.applicationSmtpPickupDirectory; }
            set { this.applicationSmtpPickupDirectory = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP server timeout.
        /// </summary>
        /// <value>The application SMTP server timeout.</value>
        public int ApplicationSmtpServerTimeout
        {
            get { return this.applicationSmtpServerTimeout; }
            set { this.applicationSmtpServerTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification default sender.
        /// </summary>
        /// <value>The engine notification default sender.</value>
        public string EngineNotificationDefaultSender
        {
            get { return this.engineNotificationDefaultSender; }
            set { this.engineNotificationDefaultSender = value; }
        }

        /// <summary>
        /// Gets or sets the name of the engine notification default sender.
        /// </summary>
        /// <value>The name of the engine notification default sender.</value>
        public string EngineNotificationDefaultSenderName
        {
            get { return this.engineNotificationDefaultSenderName; }
            set { this.engineNotificationDefaultSenderName = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification default reply to.
        /// </summary>
        /// <value>The engine notification default reply to.</value>
        public string EngineNotificationDefaultReplyTo
        {
            get { return this.engineNotificationDefaultReplyTo; }
            set { this.engineNotificationDefaultReplyTo = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification email template path.
        /// </summary>
        /// <value>The engine notification email template path.</value>
        public string EngineNotificationEmailTemplatePath
        {
            get { return this.engineNotificationEmailTemplatePath; }
            set { this.engineNotificationEmailTemplatePath = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [application SMTP enable SSL].
        /// </summary>
        /// <value><c>true</c> if [application SMTP enable SSL]; otherwise, <c>false</c>.</value>
        public bool ApplicationSmtpEnableSsl
        {
            get { return this.applicationSmtpEnableSsl; }
            set { this.applicationSmtpEnableSsl = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP port.
        /// </summary>
        /// <value>The application SMTP port.</value>
        public int ApplicationSmtpPort
        {
            get { return this.applicationSmtpPort; }
            set { this.applicationSmtpPort = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP username.
        /// </summary>
        /// <value>The application SMTP username.</value>
        public string ApplicationSmtpUsername
        {
            get { return this.applicationSmtpUsername; }
            set { this.applicationSmtpUsername = value; }
        }

        /// <summary>
        /// Gets or sets the application SMTP password.
        /// </summary>
        /// <value>The application SMTP password.</value>
        public string ApplicationSmtpPassword
        {
            get { return this.applicationSmtpPassword; }
            set { this.applicationSmtpPassword = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [engine allow manager to delete real process instances].
        /// </summary>
        /// <value>
        /// <c>true</c> if [engine allow manager to delete real process instances]; otherwise, <c>false</c>.
        /// </value>
        public bool EngineAllowManagerToDeleteRealProcessInstances
        {
            // The property and its backing field have different prefixes; the field is the
            // administration one.
            get { return this.administrationAllowManagerToDeleteRealProcessInstances; }
            set { this.administrationAllowManagerToDeleteRealProcessInstances = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [engine notification text detection].
        /// </summary>
        /// <value><c>true</c> if [engine notification text detection]; otherwise, <c>false</c>.</value>
        public bool EngineNotificationTextDetection
        {
            get { return this.engineNotificationTextDetection; }
            set { this.engineNotificationTextDetection = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [portal enable delegation].
        /// </summary>
        /// <value><c>true </c>if [portal enable delegation] is enabled; otherwise, <c>false</c>.</value>
        public bool PortalEnableDelegation
        {
            get { return this.portalEnableDelegation; }
            set { this.portalEnableDelegation = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [portal enable comments].
        /// </summary>
        /// <value><c>true </c>if [portal enable comments] is enabled; otherwise, <c>false</c>.</value>
        public bool PortalEnableComments
        {
            get { return this.portalEnableComments; }
            set { this.portalEnableComments = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [administration restrict names to ANSI].
        /// </summary>
        /// <value>true if administration restrict names to ANSI is enabled; otherwise, false.</value>
        public bool AdministrationRestrictNamesToAnsi
        {
            get { return this.administrationRestrictNamesToAnsi; }
            set { this.administrationRestrictNamesToAnsi = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [administration restrict manager to modify global participant].
        /// </summary>
        /// <value>
        /// <c>true</c> if [administration restrict manager to modify global participant]; otherwise, <c>false</c>.
        /// </value>
        public bool AdministrationRestrictManagerToModifyGlobalParticipant
        {
            get { return this.administrationRestrictManagerToModifyGlobalParticipant; }
            set { this.administrationRestrictManagerToModifyGlobalParticipant = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [application show associated data with empty value].
        /// </summary>
        /// <value>
        /// <c>true</c> if [application show associated data with empty value]; otherwise, <c>false</c>.
        /// </value>
        public bool ApplicationShowAssociatedDataWithEmptyValue
        {
            get { return this.applicationShowAssociatedDataWithEmptyValue; }
            set { this.applicationShowAssociatedDataWithEmptyValue = value; }
        }

        /// <summary>
        /// Gets or sets the engine special days off.
        /// </summary>
        /// <value>The engine special days off.</value>
        public string EngineSpecialDaysOff
        {
            get { return this.engineSpecialDaysOff; }
            set { this.engineSpecialDaysOff = value; }
        }

        /// <summary>
        /// Gets or sets the engine week days off.
        /// </summary>
        /// <value>The engine week days off.</value>
        public string EngineWeekDaysOff
        {
            get { return this.engineWeekDaysOff; }
            set { this.engineWeekDaysOff = value; }
        }

        /// <summary>
        /// Gets or sets the engine country days off.
        /// </summary>
        /// <value>The engine country days off.</value>
        public string EngineCountryDaysOff
        {
            get { return this.engineCountryDaysOff; }
            // Getter and setter only, with no validation, as in all the properties here.
            set { this.engineCountryDaysOff = value; }

        }

        /// <summary>
        /// Gets or sets the application global resources path.
        /// </summary>
        /// <value>The application global resources path.</value>
        public string ApplicationGlobalResourcesPath
        {
            get { return this.applicationGlobalResourcesPath; }
            set { this.applicationGlobalResourcesPath = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification max notified users.
        /// </summary>
        /// <value>The engine notification max notified users.</value>
        public int EngineNotificationMaxNotifiedUser
        {
            get { return this.engineNotificationMaxNotifiedUser; }
            set { this.engineNotificationMaxNotifiedUser = value; }
        }

        /// <summary>
        /// Gets or sets the size of the engine notification max file.
        /// </summary>
        /// <value>The size of the engine notification max file.</value>
        public int EngineNotificationMaxFileAttSize
        {
            get { return this.engineNotificationMaxFileAttSize; }
            set { this.engineNotificationMaxFileAttSize = value; }
        }

        /// <summary>
        /// Gets or sets the engine notification log level.
        /// </summary>
        /// <value>The engine notification log level.</value>
        public int EngineNotificationLogLevel
        {
            get { return this.engineNotificationLogLevel; }
            // Starts at 1 from its field initializer.
            set { this.engineNotificationLogLevel = value; }
        }

        /// <summary>
        /// Gets or sets the engine trace path.
        /// </summary>
        /// <value>The engine trace path.</value>
        public string EngineTracePath
        {
            get { return this.engineTracePath; }
            set { this.engineTracePath = value; }
        }

        /// <summary>
        /// Gets or sets the engine work hour start.
        /// </summary>
        /// <value>The engine work hour start.</value>
        public TimeSpan EngineWorkHourStart
        {
            get { return this.engineWorkHourStart; }
            set { this.engineWorkHourStart = value; }
        }

        /// <summary>
        /// Gets or sets the engine work hour end.
        /// </summary>
        /// <value>The engine work hour end.</value>
        public TimeSpan EngineWorkHourEnd
        {
            get { return this.engineWorkHourEnd; }
            set { this.engineWorkHourEnd = value; }
        }

        /// <summary>
        /// Gets or sets the engine work hour time zone.
        /// </summary>
        /// <value>The engine work hour time zone.</value>
        public int EngineWorkHourTimeZone
        {
            get { return this.engineWorkHourTimeZone; }
            set { this.engineWorkHourTimeZone = value; }
        }

        /// <summary>
        /// Gets or sets the engine service inactive delegation lifespan.
        /// </summary>
        /// <value>The engine service inactive delegation lifespan.</value>
        public int EngineServiceInactiveDelegationLifespan
        {
            get { return this.engineServiceInactiveDelegationLifespan; }
            set { this.engineServiceInactiveDelegationLifespan = value; }
        }

        /// <summary>
        /// Gets or sets the engine service inactive request lifespan.
        /// </summary>
        /// <value>The engine service inactive request lifespan.</value>
        public int EngineServiceInactiveRequestLifespan
        {
            get { return this.engineServiceInactiveRequestLifespan; }
            set { this.engineServiceInactiveRequestLifespan = value; }
        }

        /// <summary>
        /// Gets or sets the engine max activity instance per process instance.
        /// </summary>
        /// <value>The engine max activity instance per process instance.</value>
        public int EngineMaxActivityInstancePerProcessInstance
        {
            get { return this.engineMaxActivityInstancePerProcessInstance; }
            set { this.engineMaxActivityInstancePerProcessInstance = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [engine notification enabled].
        /// </summary>
        /// <value><c>true</c> if [engine notification enabled]; otherwise, <c>false</c>.</value>
        public bool EngineNotificationEnabled
        {
            get { return this.engineNotificationEnabled; }
            set { this.engineNotificationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [engine notification allow self notify].
        /// </summary>
        /// <value>
        /// <c>true</c> if [engine notification allow self notify]; otherwise, <c>false</c>.
        /// </value>
        public bool EngineNotificationAllowSelfNotify
        {
            get { return this.engineNotificationAllowSelfNotify; }
            set { this.engineNotificationAllowSelfNotify = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is WFG scheduled tasks].
        /// </summary>
        /// <value><c>true</c> if [is WFG scheduled tasks]; otherwise, <c>false</c>.</value>
        public bool IsWfgScheduledTasks
        {
            get { return this.isWfgScheduledTasks; }
            set { this.isWfgScheduledTasks = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [application server response download files].
        /// </summary>
        /// <value>
        /// <c>true</c> if [application server response download files]; otherwise, <c>false</c>.
        /// </value>
        public bool ApplicationServerResponseDownloadFiles
        {
            get { return this.applicationServerResponseDownloadFiles; }
            set { this.applicationServerResponseDownloadFiles = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [engine trace mode].
        /// </summary>
        /// <value><c>true</c> if [engine trace mode]; otherwise, <c>false</c>.</value>
        public bool EngineTraceMode
        {
            get { return this.engineTraceMode; }
            set { this.engineTraceMode = value; }
        }

        /// <summary>
        /// Gets or sets the application host URL.
        /// </summary>
        /// <value>The application host URL.</value>
        public string ApplicationHostUrl
        {
            get { return this.applicationHostUrl; }
            set { this.applicationHostUrl = value; }
        }

        /// <summary>
        /// Gets or sets the application default process data file storage method.
        /// </summary>
        /// <value>The application default process data file storage method.</value>
        public string ApplicationDefaultProcessDataFileStorageMethod
        {
            get { return this.applicationDefaultProcessDataFileStorageMethod; }
            set { this.applicationDefaultProcessDataFileStorageMethod = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [engine self service data assign exception enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [engine self service data assign exception enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool EngineSelfServiceDataAssignExceptionEnabled
        {
            get { return this.engineSelfServiceDataAssignExceptionEnabled; }
            set { this.engineSelfServiceDataAssignExceptionEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the engine data protection lock timeout.
        /// </summary>
        /// <value>The engine data protection lock timeout.</value>
        public int EngineDataProtectionLockTimeout
        {
            get { return this.engineDataProtectionLockTimeout; }
            set { this.engineDataProtectionLockTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the portal default process data column size.
        /// </summary>
        /// <value>The portal default process data column size.</value>
        public int PortalDefaultProcessDataColumnSize
        {
            get { return this.portalDefaultProcessDataColumnSize; }
            // Starts at 150 from its field initializer.
            set { this.portalDefaultProcessDataColumnSize = value; }
        }

        /// <summary>
        /// Gets or sets the macro label collection.
        /// </summary>
        /// <value>The macro label collection.</value>
        public Hashtable MacroLabelCollection
        {
            get { return this.macroLabelCollection; }
            // Returns the same Hashtable instance, so callers that change it change the shared
            // settings.
            set { this.macroLabelCollection = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [portal display code names].
        /// </summary>
        /// <value><c>true</c> if [portal display code names]; otherwise, <c>false</c>.</value>
        public bool PortalDisplayCodeNames
        {
            get { return this.portalDisplayCodeNames; }
            set { this.portalDisplayCodeNames = value; }
        }

        /// <summary>
        /// Gets or sets the application security minimum password length.
        /// </summary>
        /// <value>The application security minimum password length.</value>
        public int ApplicationSecurityMinimumPasswordLength
        {
            get { return this.applicationSecurityMinimumPasswordLength; }
            set { this.applicationSecurityMinimumPasswordLength = value; }
        }

        /// <summary>
        /// Gets or sets the application security password management mode.
        /// </summary>
        /// <value>The application security password management mode.</value>
        public string ApplicationSecurityPasswordManagementMode
        {
            get { return this.applicationSecurityPasswordManagementMode; }
            set { this.applicationSecurityPasswordManagementMode = value; }
        }

        /// <summary>
        /// Gets or sets the application security password symmetric encryption mode.
        /// </summary>
        /// <value>The application security password symmetric encryption mode.</value>
        public string ApplicationSecurityPasswordSymmetricEncryptionMode
        {
            get { return this.applicationSecurityPasswordSymmetricEncryptionMode; }
            set { this.applicationSecurityPasswordSymmetricEncryptionMode = value; }
        }

        /// <summary>
        /// Gets or sets the application security password symmetric encryption key.
        /// </summary>
        /// <value>The application security password symmetric encryption key.</value>
        public string ApplicationSecurityPasswordSymmetricEncryptionKey
        {
            get { return this.applicationSecurityPasswordSymmetricEncryptionKey; }
            // The key is returned as stored, with no masking.
            set { this.applicationSecurityPasswordSymmetricEncryptionKey = value; }
        }

        /// <summary>
        /// Gets or sets the new user default profile id.
        /// </summary>
        /// <value>The directory new user default profile id.</value>
        public int DirectoryNewUserDefaultProfileId
        {
            get { return this.directoryNewUserDefaultProfileId; }
            set { this.directoryNewUserDefaultProfileId = value; }
        }

        /// <summary>
        /// Gets or sets the directory new user default time zone id.
        /// </summary>
        /// <value>The directory new user default time zone id.</value>
        public int DirectoryNewUserDefaultTimeZoneId
        {
            get { return this.directoryNewUserDefaultTimeZoneId; }
            set { this.directoryNewUserDefaultTimeZoneId = value; }
        }

        /// <summary>
        /// Gets or sets the new user default language.
        /// </summary>
        /// <value>The new user default language ID.</value>
        public string DirectoryNewUserDefaultLanguage
        {
            get { return this.directoryNewUserDefaultLanguage; }
            set { this.directoryNewUserDefaultLanguage = value; }
        }

        /// <summary>
        /// Gets or sets the remote approval log trace level.
        /// </summary>
        /// <value>The remote approval log trace level.</value>
        public int RemoteApprovalLogTraceLevel
        {
            get { return this.remoteApprovalLogTraceLevel; }
            // Starts at 3 from its field initializer.
            set { this.remoteApprovalLogTraceLevel = value; }
        }



        /// <summary>
        /// Gets or sets the name of the directory deletion rules assembly qualified.
        /// </summary>
        /// <value>The name of the directory deletion rules assembly qualified.</value>
        public string DirectoryDeletionRulesAssemblyQualifiedName
        {
            get { return this.directoryDeletionRulesAssemblyQualifiedName; }
            set { this.directoryDeletionRulesAssemblyQualifiedName = value; }
        }

        /// <summary>
        /// Gets or sets the application security remove domain prefix.
        /// </summary>
        /// <value>The application security remove domain prefix.</value>
        public IEnumerator ApplicationSecurityRemoveDomainPrefix
        {
            // Hands out the same enumerator to every caller, so its position is shared between
            // them.
            get { return this.applicationSecurityRemoveDomainPrefix; } 
            set { this.applicationSecurityRemoveDomainPrefix = value; }
        }

        /// <summary>
        /// Gets or sets the processes runtime web service allowed users.
        /// </summary>
        /// <value>The processes runtime web service allowed users.</value>
        public string ProcessesRuntimeWebServiceAllowedUsers
        {
            get { return this.processesRuntimeWebServiceAllowedUsers; }
            set { this.processesRuntimeWebServiceAllowedUsers = value; }
        }
     }
}
