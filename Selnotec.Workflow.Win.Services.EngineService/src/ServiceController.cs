/*
 * Loads settings from a web.config file once, at construction. It keeps them in private fields
 * behind read-only properties and copies many of them into one WorkflowsProperties object.
 * CheckTimeLimit is the per-run entry point: it reloads the database retry settings from the
 * service's own appSettings and resolves the impersonated user's id, retrying on DbException. It
 * then builds a WorkflowUserIdentity and returns the result of CheckTimeLimit.PerformCheck on this
 * instance. LogEntry writes to the Windows Application event log and falls back to the System log
 * when that log reports it is full. The constructor must succeed before CheckTimeLimit is called,
 * since the user lookup relies on workflowsProperties.
 */
using Selnotec.My.Security;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Xml;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    /// <summary>
    /// ServiceController in charge of checking if there is any action to apply on a specific instance that has time limit.
    /// </summary>
    public class ServiceController
    {
        /// <summary>
        /// Never read from configuration. ApplicationServerResponseDownloadFiles returns it, and
        /// LoadConfiguration copies it into workflowsProperties through that property, so both
        /// always see true.
        /// </summary>
        private const Boolean APPLICATION_DOWNLOAD_FILES_SECURITY = true;
        /// <summary>
        /// Appended to applicationUrl to build workflowsProperties.PortalUrl, with a slash inserted
        /// only when the URL lacks a trailing one.
        /// </summary>
        private const String PORTAL_SCRIPT_NAME = "Show.aspx";
        /// <summary>
        /// Suffixes joined to the result of Helper.GetApplicationDataPath in LoadConfiguration.
        /// Only the dataset suffix ends with a backslash, so EngineDataSetPath ends with a
        /// separator while the template, proxy and temp paths do not.
        /// </summary>
        private const String ENGINE_DATASET_PATH = "\\Files\\Dataset\\";
        private const String EMAIL_TEMPLATE_PATH = "\\Templates\\Emails";
        private const String WS_PROXIES_PATH = "\\Ws\\Proxies";
        private const String API_TEMP_PATH = "\\Files\\API\\Temp";

        #region Attributes
        /// <summary>
        /// Looked up in the database through workflowsProperties on every CheckTimeLimit call to
        /// get the id the service acts as.
        /// </summary>
        private String engineServiceImpersonificationUsername;
        /// <summary>
        /// Raw ApplicationDataPath setting. Each derived folder passes it through
        /// Helper.GetApplicationDataPath together with webConfigPath instead of using it alone.
        /// </summary>
        private String applicationDataPath;
        private String applicationHostUrl;
        private String applicationUrl;
        private String applicationWebServiceProxiesPath;
        private String applicationTempApiFilesPath;
        private String engineNotificationDefaultLanguage;
        /// <summary>
        /// Read from the connectionStrings section rather than appSettings, taken from the first
        /// add element that carries the attribute.
        /// </summary>
        private String connectionString;
        private String engineNotificationDefaultSender;
        private String engineNotificationDefaultSenderName;
        private String engineNotificationDefaultReplyTo;
        private String engineNotificationEmailTemplatePath;
        /// <summary>
        /// Read the same way as connectionString, but selected separately, so it may come from a
        /// different add element.
        /// </summary>
        private String providerName;
        private String applicationGlobalRessourcesPath;
        private String applicationSmtpDeliveryMethod;
        private String applicationSmtpServer;
        /// <summary>
        /// Falls back to 3000 when the key is missing or is not an integer.
        /// </summary>
        private Int32 applicationSmtpServerTimeout;
        /// <summary>
        /// Stays 0 when the key is missing, and is also 0 when the value is not an integer.
        /// </summary>
        private Int32 applicationSmtpPort;
        private String applicationSmtpUsername;
        /// <summary>
        /// Holds the decrypted value, not the text stored in the configuration file; stays null
        /// when the key is empty.
        /// </summary>
        private String applicationSmtpPassword;
        private Boolean applicationSmtpEnableSsl;
        private String applicationSmtpPickupDirectory;
        private String engineSpecialDaysOff;
        private String engineWeekDaysOff;
        private String engineDataSetPath;
        private String engineCountryDaysOff;
        private String serverUrl;
        private String webConfigPath;
        private String portalUniqueLanguage;
        /// <summary>
        /// Both modes default to "V5" when their keys are empty. The encryption mode also picks the
        /// routine used to decrypt the SMTP password.
        /// </summary>
        private String applicationSecurityPassswordManagementMode;
        private String applicationSecurityPassswordSymmetricEncryptionMode;
        private String applicationSecurityPasswordSymmetricEncryptionKey;
        /// <summary>
        /// Set by LoadSettings at the start of each CheckTimeLimit call, not by the constructor, so
        /// both are 0 until that first call.
        /// </summary>
        private Int32 DatabaseConnectionRetry;
        private Int32 DatabaseConnectionRetryInterval;
        /// <summary>
        /// Each work-hour bound accepts either a clock value containing a colon, parsed as a
        /// TimeSpan, or a number of hours; for example 17.5 becomes 17:30.
        /// </summary>
        private TimeSpan engineWorkHourStart;
        private TimeSpan engineWorkHourEnd;
        private Int32 engineWorkHourTimeZone;
        /// <summary>
        /// Read from configuration and exposed through its property only; it is not copied into
        /// workflowsProperties.
        /// </summary>
        private Int32 engineServiceCheckTimeLimitFrequency;
        private Int32 engineServiceInactiveDelegationLifespan;
        private Int32 engineServiceInactiveRequestLifespan;
        /// <summary>
        /// Parsed as a Double with 2 as the fallback, exposed through its property only and not
        /// copied into workflowsProperties.
        /// </summary>
        private Double engineServiceTempApiFilesLifespan;
        private Int32 engineNotificationMaxNotifiedUser;
        private Int32 engineNotificationMaxFileAttSize;
        private Int32 engineMaxActivityInstancePerProcessInstance;
        /// <summary>
        /// The initializer is the value kept when the key is missing, and a non-numeric value is
        /// also reset to 1.
        /// </summary>
        private Int32 engineNotificationLogLevel = 1;
        private Boolean engineNotificationAllowSelfNotify;
        private Boolean engineTraceMode;
        private Boolean engineNotificationEnabled;
        private Boolean isWfgScheduledTasks;
        private Boolean engineSelfServiceDataAssignExceptionEnabled;
        /// <summary>
        /// Same scheme as the notification log level, with 3 as both the initial and the fallback
        /// value.
        /// </summary>
        private Int32 remoteApprovalLogTraceLevel = 3;
        /// <summary>
        /// Both initializers are overwritten unconditionally in LoadConfiguration by a comparison
        /// with "Y", so a missing key yields false, not true.
        /// </summary>
        private Boolean portalDisplayCodeNames = true;
        private Boolean engineNotificationTextDetection = true;
        /// <summary>
        /// Identity of the user the service acts as
        /// </summary>
        private WorkflowUserIdentity workflowUserIdentity;
        /// <summary>
        /// Hashtable containing all macroLabels and their values.
        /// </summary>
        private Hashtable macroLabelCollection;

        /// <summary>
        /// Built at the end of LoadConfiguration. GetUserIdFromName reads it, CheckTimeLimit sets
        /// its IsWfgScheduledTasks flag, and callers reach it through the WorkflowsProperties
        /// property.
        /// </summary>
        private WorkflowsProperties workflowsProperties;

        /// <summary>
        /// Unlike the two flags above, this initializer survives a missing or empty key. Only a
        /// non-empty value replaces it, and that value gives true only when it is "Y".
        /// </summary>
        private Boolean applicationShowAssociatedDataWithEmptyValue = true;
        #endregion

        #region Constructor
        /// <summary>
        /// ServiceController Constructor
        /// </summary>
        /// <param name="webConfigPath">The physical path of the Web.config file.</param>
        public ServiceController(String webConfigPath)
        {
            // Must be assigned before LoadConfiguration, which loads this file and derives the
            // resource path from it. Any load or parse error there propagates out of the
            // constructor.
            this.webConfigPath = webConfigPath;
            LoadConfiguration();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// To check if there are some instances that needs an action to be performed on
        /// and perform those actions.
        /// </summary>
        /// <exception cref="System.Exception" />
        /// <exception cref="DbException" />
        /// <returns>Exception message if there is one.</returns>
        public List<String> CheckTimeLimit()
        {
            // Counts failed lookups and is compared with DatabaseConnectionRetry, which
            // LoadSettings must set first.
            Int32 iTry = 0;

            //recharge the settings from the config file
            LoadSettings();

            // With the defaults of 3 tries and 30000 ms, two failures each sleep 30 seconds and
            // the third rethrows, so the loop can wait about a minute. A retry count of 0 or less
            // skips the loop and leaves workflowUserIdentity as it was.
            while (iTry < DatabaseConnectionRetry)
            {
                try
                {
                    Int32 userId;

                    // Only a DbException is retried. Any other exception from the lookup or from
                    // the identity constructor leaves the method at once.
                    userId = GetUserIdFromName(providerName, connectionString, workflowsProperties);
                    // Replaces the identity on every call, so each run uses a freshly resolved
                    // user id.
                    workflowUserIdentity = new WorkflowUserIdentity(userId, providerName, connectionString);
                    //stop the loop
                    iTry = DatabaseConnectionRetry;
                    break;
                }
                catch (DbException dbe)
                {
                    // Each failed try is logged as an error with event ID 2 before the counter
                    // moves on.
                    LogEntry("Database Error: " + dbe.Message, EventLogEntryType.Error, 2);

                    iTry++;

                    if (iTry == DatabaseConnectionRetry)
                    {
                        // On the last failed try the DbException is wrapped in a plain Exception
                        // that carries only its message, so callers cannot catch it as a
                        // DbException.
                        throw new Exception(dbe.Message);
                    }

                    // Waits only between tries: the throw above comes before the sleep, so no wait
                    // follows the last failure.
                    Thread.Sleep(DatabaseConnectionRetryInterval);
                }
            }

            // Set on the shared properties object right before the hand-off, so PerformCheck sees
            // true whatever was assigned to it since construction.
            workflowsProperties.IsWfgScheduledTasks = true;

            //performing action on the instance that has a time limit
            return Selnotec.Workflow.Win.Services.EngineService.CheckTimeLimit.PerformCheck(this);
        }

        /// <summary>
        /// Method to log entry into the Event Viewer.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="logType">The type of the log to be entered.</param>
        /// <param name="eventID">The event ID of the log to be entered.</param>
        public void LogEntry(String message, EventLogEntryType logType, Int32 eventID)
        {
            // Declared outside the try so the catch can dispose whichever log object was created
            // before the failure.
            EventLog EventLogTmp = null;
            EventLog EventLogException = null;
            String myLogName;

            // The event source name comes from the service's own ServiceName appSetting, with a
            // fixed name used when that key is missing or empty.
            myLogName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];
            if (string.IsNullOrEmpty(myLogName))
            {
                myLogName = "DalviVioEngineService";
            }

            try
            {
                EventLogTmp = new EventLog();
                // Entries go to the Application log under that source, with the message, entry
                // type and event ID passed through unchanged.
                EventLogTmp.Log = "Application";
                EventLogTmp.Source = myLogName;
                EventLogTmp.WriteEntry(message, logType, eventID);

                EventLogTmp.Dispose();
                EventLogTmp.Close();
            }
            catch (System.ComponentModel.Win32Exception w)
            {
                // Only Win32Exception is caught; other exception types from creating or writing
                // the entry reach the caller.
                if (!(EventLogTmp == null))
                {
                    EventLogTmp.Dispose();
                    EventLogTmp.Close();
                }

                // The fallback is chosen by an exact comparison with the exception's message text.
                // Any other Win32 failure is dropped after cleanup, without writing anything.
                if (w.Message == "The event log file is full")
                {
                    try
                    {
                        // Reports the full log as an error with event ID 5 in the System log,
                        // under the same source.
                        EventLogException = new EventLog();
                        EventLogException.Log = "System";
                        EventLogException.Source = myLogName;
                        EventLogException.WriteEntry("The service 'DalviVio Engine Service' tried to log into the EngineService log when it was full. Please empty the EngineService log and make sure the service 'Selnotec DalviVio Engine Service' is running.", EventLogEntryType.Error, 5);

                        EventLogException.Dispose();
                        EventLogException.Close();
                    }
                    catch
                    {
                        // A failure of the fallback write is swallowed after its log object is
                        // disposed.
                        if (!(EventLogException == null))
                        {
                            EventLogException.Dispose();
                            EventLogException.Close();
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the values of settings specific to the service
        /// </summary>
        private void LoadConfiguration()
        {

            // Stays null when the root element has no namespace. Concatenating null adds nothing,
            // so paths then read "/configuration/appSettings/add[@key='X']".
            String prefix = null;
            String datafile = webConfigPath;
            XmlDocument xmldoc = null;
            XmlNamespaceManager xmlNamespaces = null;

            xmldoc = new XmlDocument();
            xmldoc.Load(datafile);

            // A namespaced root needs a prefix registered with the namespace manager, because
            // unprefixed XPath names match only elements in no namespace. A default namespace
            // without a prefix is registered as "ww", giving paths such as
            // "/ww:configuration/ww:appSettings/ww:add[@key='X']".
            if (!String.IsNullOrEmpty(xmldoc.DocumentElement.NamespaceURI))
            {
                prefix = xmldoc.DocumentElement.Prefix;
                prefix = String.IsNullOrEmpty(prefix) ? "ww" : prefix;
                xmlNamespaces = new XmlNamespaceManager(xmldoc.NameTable);
                xmlNamespaces.AddNamespace(prefix, xmldoc.DocumentElement.NamespaceURI);
                prefix += ":";
            }

            // GetWebConfigSetting returns an empty string, never null, for a missing key or
            // attribute, so the code below tests with IsNullOrEmpty or compares with "Y".
            connectionString = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "connectionString");
            providerName = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "providerName");

            engineServiceImpersonificationUsername = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineServiceImpersonificationUsername");
            applicationDataPath = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationDataPath");
            // Built by string edits on the config path: "C:/Site/Web.config" is lower-cased to
            // "c:/site/web.config", loses "web.config", has slashes turned to backslashes, and
            // becomes "c:\site\App_GlobalResources".
            applicationGlobalRessourcesPath = webConfigPath.ToLower().Replace("web.config", "").Replace("/", "\\") + "App_GlobalResources";

            // An empty value selects "V5"; otherwise the configured text is kept as it is, without
            // validation.
            if (String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSecurityPasswordManagementMode")))
            {
                applicationSecurityPassswordManagementMode = "V5";
            }
            else
            {
                applicationSecurityPassswordManagementMode = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSecurityPasswordManagementMode");
            }

            if (String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSecurityPasswordSymmetricEncryptionMode")))
            {
                applicationSecurityPassswordSymmetricEncryptionMode = "V5";
            }
            else
            {
                applicationSecurityPassswordSymmetricEncryptionMode = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSecurityPasswordSymmetricEncryptionMode");
            }

            // Read before the SMTP password, because the password branch below needs both the
            // encryption mode and this key.
            applicationSecurityPasswordSymmetricEncryptionKey = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSecurityPasswordSymmetricEncryptionKey") ?? String.Empty;

            applicationSmtpDeliveryMethod = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpDeliveryMethod");
            // Only the exact, case-sensitive values "SmtpServer" and "PickupDirectory" are kept;
            // anything else, including "smtpserver", becomes "SmtpServer".
            if (String.IsNullOrEmpty(applicationSmtpDeliveryMethod) || (applicationSmtpDeliveryMethod != "SmtpServer" && applicationSmtpDeliveryMethod != "PickupDirectory"))
            {
                applicationSmtpDeliveryMethod = "SmtpServer";
            }

            applicationSmtpServer = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpServer");

            Int32 tempVal;

            // Missing and non-numeric values both give 3000, while a parsed value is kept even if
            // it is zero or negative.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpServerTimeout")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpServerTimeout"), out tempVal))
                {
                    tempVal = 3000;
                }
            }
            else
            {
                tempVal = 3000;
            }

            applicationSmtpServerTimeout = tempVal;

            // A missing key leaves the field at its default of 0, and a failed TryParse also
            // leaves 0.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPort")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPort"), out applicationSmtpPort))
                {
                    applicationSmtpPort = 0;
                }
            }

            applicationSmtpUsername = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpUsername");

            // Decryption runs only when a password is configured. Mode "AES" uses DecryptAes with
            // the key; otherwise Decrypt is called with the key when one is set, and without it
            // when the key is empty.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPassword")))
            {
                if (applicationSecurityPassswordSymmetricEncryptionMode == "AES")
                {
                    applicationSmtpPassword = CryptographyHelper.DecryptAes(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPassword"), applicationSecurityPasswordSymmetricEncryptionKey);
                }
                else if (String.IsNullOrEmpty(applicationSecurityPasswordSymmetricEncryptionKey))
                {
                    applicationSmtpPassword = CryptographyHelper.Decrypt(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPassword"));
                }
                else
                {
                    applicationSmtpPassword = CryptographyHelper.Decrypt(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPassword"), applicationSecurityPasswordSymmetricEncryptionKey);
                }
            }

            // Boolean settings here are true only for the exact text "Y"; "y", "Yes" or "true" all
            // read as false.
            applicationSmtpEnableSsl = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpEnableSsl") == "Y";
            // An empty setting falls back to a fixed local pickup folder.
            applicationSmtpPickupDirectory = String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPickupDirectory")) ? "C:\\inetpub\\mailroot\\Pickup" : GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationSmtpPickupDirectory");

            applicationHostUrl = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationHostUrl");
            applicationUrl = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationUrl");
            // Each derived folder joins Helper.GetApplicationDataPath(webConfigPath,
            // applicationDataPath) with one of the suffix constants.
            applicationWebServiceProxiesPath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath) + WS_PROXIES_PATH;
            applicationTempApiFilesPath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath) + API_TEMP_PATH;
            Int32 hostEnd = applicationUrl.IndexOf("/", applicationUrl.IndexOf("//", 0) + 2);
            serverUrl = hostEnd < 0 ? applicationUrl : applicationUrl.Substring(0, hostEnd);
            portalUniqueLanguage = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "PortalUniqueLanguage");
            portalDisplayCodeNames = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "PortalDisplayCodeNames") == "Y";

            // Only a non-empty value replaces the true initializer.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationShowAssociatedDataWithEmptyValue")))
            {
                applicationShowAssociatedDataWithEmptyValue = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "ApplicationShowAssociatedDataWithEmptyValue") == "Y";
            }

            engineCountryDaysOff = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineCountryDaysOff");
            engineDataSetPath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath) + ENGINE_DATASET_PATH;
            // Convert.ToInt32 cannot read the empty string returned for a missing key and throws
            // FormatException. This key, like the other Convert-based keys below, must therefore
            // be present and numeric for construction to succeed.
            engineMaxActivityInstancePerProcessInstance = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineMaxActivityInstancePerProcessInstance"));
            engineSpecialDaysOff = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineSpecialDaysOff");
            engineTraceMode = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineTraceMode") == "Y";
            engineWeekDaysOff = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWeekDaysOff");
            if (GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourEnd").Contains(":"))
            {
                if (!TimeSpan.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourEnd"), out engineWorkHourEnd))
                {
                    engineWorkHourEnd = new TimeSpan(0, 0, 0);
                }
            }
            else
            {
                engineWorkHourEnd = TimeSpan.FromHours(Convert.ToDouble(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourEnd")));
            }

            if (GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourStart").Contains(":"))
            {
                if (!TimeSpan.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourStart"), out engineWorkHourStart))
                {
                    engineWorkHourStart = new TimeSpan(0, 0, 0);
                }
            }
            else
            {
                engineWorkHourStart = TimeSpan.FromHours(Convert.ToDouble(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourStart")));
            }

            // A missing key keeps the default 0, and a non-numeric value is reset to 0.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourTimeZone")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineWorkHourTimeZone"), out engineWorkHourTimeZone))
                {
                    engineWorkHourTimeZone = 0;
                }
            }

            engineSelfServiceDataAssignExceptionEnabled = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineEnableSelfServiceDataAssignException") == "Y";
            engineNotificationEnabled = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationEnabled") == "Y";
            engineNotificationDefaultSender = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationDefaultSender");
            engineNotificationDefaultSenderName = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationDefaultSenderName");
            engineNotificationDefaultReplyTo = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationDefaultReplyTo");
            engineNotificationDefaultLanguage = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationDefaultLanguage");
            engineNotificationAllowSelfNotify = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationAllowSelfNotify") == "Y";
            // Convert-based like the maximum activity setting, so a missing key throws instead of
            // defaulting.
            engineNotificationMaxNotifiedUser = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationMaxNotifiedUser"));

            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationMaxFileAttSize")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationMaxFileAttSize"), out engineNotificationMaxFileAttSize))
                {
                    engineNotificationMaxFileAttSize = 0;
                }
            }

            engineNotificationEmailTemplatePath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath) + EMAIL_TEMPLATE_PATH;
            engineNotificationTextDetection = GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationTextDetection") == "Y";
            // A missing key keeps the initializer 1. A non-numeric value is reset to 1, because
            // TryParse alone would leave 0.
            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationLogLevel")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineNotificationLogLevel"), out engineNotificationLogLevel))
                {
                    engineNotificationLogLevel = 1;
                }
            }

            // These three have no fallback and must be present and numeric.
            engineServiceCheckTimeLimitFrequency = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineServiceCheckTimeLimitFrequency"));
            engineServiceInactiveDelegationLifespan = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineServiceInactiveDelegationLifespan"));
            engineServiceInactiveRequestLifespan = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineServiceInactiveRequestLifespan"));

            // Unlike the integer settings, a missing key also goes through TryParse, which fails
            // on the empty string and gives 2.
            if (!Double.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineServiceTempApiFilesLifespan"), out engineServiceTempApiFilesLifespan))
            {
                engineServiceTempApiFilesLifespan = 2;
            }

            if (!String.IsNullOrEmpty(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "RemoteApprovalLogTraceLevel")))
            {
                if (!Int32.TryParse(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "RemoteApprovalLogTraceLevel"), out remoteApprovalLogTraceLevel))
                {
                    remoteApprovalLogTraceLevel = 3;
                }
            }

            // CheckTimeLimit sets the same flag again on workflowsProperties before each check.
            isWfgScheduledTasks = true;
            // The Hashtable from Helper is both exposed through MacroLabelCollection and assigned
            // to workflowsProperties below.
            macroLabelCollection = Helper.GetDummyMacrosLabelCollection();

            // A new properties object is built after every field above is set, so it reflects
            // those values. The temp API path, its lifespan and the check frequency are not copied
            // into it and are available only through this class's properties.
            workflowsProperties = new WorkflowsProperties();
            workflowsProperties.DatabaseConnectionString = connectionString;
            workflowsProperties.DatabaseProviderName = providerName;
            workflowsProperties.EngineServiceImpersonificationUsername = engineServiceImpersonificationUsername;
            workflowsProperties.ApplicationGlobalResourcesPath = applicationGlobalRessourcesPath;
            workflowsProperties.ApplicationHostUrl = applicationHostUrl;
            workflowsProperties.ApplicationServerResponseDownloadFiles = ApplicationServerResponseDownloadFiles;
            workflowsProperties.ApplicationSmtpDeliveryMethod = applicationSmtpDeliveryMethod;
            workflowsProperties.ApplicationSmtpServer = applicationSmtpServer;
            workflowsProperties.ApplicationSmtpServerTimeout = applicationSmtpServerTimeout;
            workflowsProperties.ApplicationSmtpPort = applicationSmtpPort;
            workflowsProperties.ApplicationSmtpUsername = applicationSmtpUsername;
            workflowsProperties.ApplicationSmtpPassword = applicationSmtpPassword;
            workflowsProperties.ApplicationSmtpEnableSsl = applicationSmtpEnableSsl;
            workflowsProperties.ApplicationSmtpPickupDirectory = applicationSmtpPickupDirectory;
            workflowsProperties.ApplicationUrl = applicationUrl;
            workflowsProperties.ApplicationWebServiceProxiesPath = applicationWebServiceProxiesPath;
            // Recomputed here instead of using the raw applicationDataPath field.
            workflowsProperties.ApplicationDataPath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath);
            workflowsProperties.ApplicationShowAssociatedDataWithEmptyValue = applicationShowAssociatedDataWithEmptyValue;
            workflowsProperties.ApplicationSecurityPasswordManagementMode = applicationSecurityPassswordManagementMode;
            workflowsProperties.ApplicationSecurityPasswordSymmetricEncryptionMode = applicationSecurityPassswordSymmetricEncryptionMode;
            workflowsProperties.ApplicationSecurityPasswordSymmetricEncryptionKey = applicationSecurityPasswordSymmetricEncryptionKey;
            workflowsProperties.EngineCountryDaysOff = engineCountryDaysOff;
            workflowsProperties.EngineDataSetPath = engineDataSetPath;
            workflowsProperties.EngineMaxActivityInstancePerProcessInstance = engineMaxActivityInstancePerProcessInstance;
            workflowsProperties.EngineSpecialDaysOff = engineSpecialDaysOff;
            workflowsProperties.EngineTraceMode = engineTraceMode;
            workflowsProperties.EngineWeekDaysOff = engineWeekDaysOff;
            workflowsProperties.EngineWorkHourEnd = engineWorkHourEnd;
            workflowsProperties.EngineWorkHourStart = engineWorkHourStart;
            workflowsProperties.EngineWorkHourTimeZone = engineWorkHourTimeZone;
            workflowsProperties.EngineSelfServiceDataAssignExceptionEnabled = engineSelfServiceDataAssignExceptionEnabled;
            // Read straight from the file with no field of its own, and like the other
            // Convert-based keys it must be present and numeric.
            workflowsProperties.EngineDataProtectionLockTimeout = Convert.ToInt32(GetWebConfigSetting(xmldoc, xmlNamespaces, prefix, "EngineDataProtectionLockTimeout"));
            workflowsProperties.EngineNotificationAllowSelfNotify = engineNotificationAllowSelfNotify;
            workflowsProperties.EngineNotificationDefaultLanguage = engineNotificationDefaultLanguage;
            workflowsProperties.EngineNotificationDefaultSender = engineNotificationDefaultSender;
            workflowsProperties.EngineNotificationDefaultSenderName = engineNotificationDefaultSenderName;
            workflowsProperties.EngineNotificationDefaultReplyTo = engineNotificationDefaultReplyTo;
            workflowsProperties.EngineNotificationEmailTemplatePath = engineNotificationEmailTemplatePath;
            workflowsProperties.EngineNotificationEnabled = engineNotificationEnabled;
            workflowsProperties.EngineNotificationMaxNotifiedUser = engineNotificationMaxNotifiedUser;
            workflowsProperties.EngineNotificationMaxFileAttSize = engineNotificationMaxFileAttSize;
            workflowsProperties.EngineNotificationTextDetection = engineNotificationTextDetection;
            workflowsProperties.EngineNotificationLogLevel = engineNotificationLogLevel;
            workflowsProperties.EngineServiceInactiveDelegationLifespan = engineServiceInactiveDelegationLifespan;
            workflowsProperties.EngineServiceInactiveRequestLifespan = engineServiceInactiveRequestLifespan;
            workflowsProperties.RemoteApprovalLogTraceLevel = remoteApprovalLogTraceLevel;
            workflowsProperties.IsWfgScheduledTasks = isWfgScheduledTasks;
            workflowsProperties.MacroLabelCollection = macroLabelCollection;
            workflowsProperties.PortalUrl = applicationUrl + (applicationUrl.EndsWith("/") ? PORTAL_SCRIPT_NAME : "/" + PORTAL_SCRIPT_NAME);
            workflowsProperties.PortalUniqueLanguage = portalUniqueLanguage;
            workflowsProperties.PortalDisplayCodeNames = portalDisplayCodeNames;
        }

        /// <summary>
        /// Loads the database connection retry settings from the service configuration file
        /// </summary>
        private void LoadSettings()
        {
            // Read from the service's own configuration through ConfigurationManager, not from the
            // web.config loaded in the constructor. A missing or empty value gives 3, and a
            // non-numeric one makes Convert.ToInt32 throw FormatException out of CheckTimeLimit.
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionRetry"]))
            {
                DatabaseConnectionRetry = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionRetry"]);
            }
            else
            {
                DatabaseConnectionRetry = 3;
            }

            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionRetryInterval"]))
            {
                DatabaseConnectionRetryInterval = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionRetryInterval"]);
            }
            else
            {
                // Milliseconds, as passed to Thread.Sleep, so the default waits 30 seconds between
                // tries.
                DatabaseConnectionRetryInterval = 30000;
            }
        }

        /// <summary>
        /// Get the user id from his username in the entitymodel database
        /// </summary>
        /// <param name="providerName">The database provider name</param>
        /// <param name="connectionString">The database connection string</param>
        /// <param name="workflowsProperties">The engine properties holding the impersonated username</param>
        /// <returns>The id of the impersonated user</returns>
        private static Int32 GetUserIdFromName(String providerName, String connectionString, WorkflowsProperties workflowsProperties)
        {
            // The lookup goes through a WorkflowsManager built from the properties object, which
            // supplies both the database settings and the username to resolve.
            WorkflowsManager manager = new WorkflowsManager(workflowsProperties);
            return manager.GetUserIdFromUsername(workflowsProperties.EngineServiceImpersonificationUsername);
        }

        /// <summary>
        /// Gets the value of a specific key from the web.config
        /// </summary>
        /// <param name="xmldoc">The document that stores the web.config</param>
        /// <param name="xmlNamespaces">The namespaces manager</param>
        /// <param name="prefix">The namespace prefix</param>
        /// <param name="setting">The setting to return the value of</param>
        /// <returns>The value of the requested setting</returns>
        private String GetWebConfigSetting(XmlDocument xmldoc, XmlNamespaceManager xmlNamespaces, String prefix, String setting)
        {
            String location = null;
            String attribute = null;
            XmlNode node = null;

            // These two names are attributes of an add element under connectionStrings, selected
            // as the first add that has the attribute, e.g.
            // "/configuration/connectionStrings/add[@connectionString]". Every other name is an
            // appSettings key, and its value attribute is read.
            if (setting == "connectionString" || setting == "providerName")
            {
                location = "/" + prefix + "configuration/" + prefix + "connectionStrings/" + prefix + "add[@{0}]";
                attribute = setting;
            }
            else
            {
                location = "/" + prefix + "configuration/" + prefix + "appSettings/" + prefix + "add[@key='{0}']";
                attribute = "value";
            }

            // String.Format puts the setting name in place of {0} without escaping, so a name must
            // not contain an apostrophe. When the root has no namespace, xmlNamespaces is null and
            // the unprefixed path needs no manager.
            node = xmldoc.SelectSingleNode(String.Format(location, setting), xmlNamespaces);
            // A missing element and a missing attribute both return "" rather than null, and the
            // callers rely on this for their IsNullOrEmpty and "Y" checks.
            if (node == null || node.Attributes[attribute] == null)
            {
                return "";
            }
            else
            {
                return node.Attributes[attribute].Value;
            }
        }
        #endregion

        /// <summary>
        /// The public ApplicationUrl property.
        /// </summary>
        public String ApplicationUrl
        {
            // Raw ApplicationUrl setting, from which serverUrl and workflowsProperties.PortalUrl
            // are derived.
            get { return applicationUrl; }
        }

        /// <summary>
        /// The public ApplicationHostUrl property.
        /// </summary>
        public String ApplicationHostUrl
        {
            get { return applicationHostUrl; }
        }

        /// <summary>
        /// The public ApplicationGlobalRessourcesPath property.
        /// </summary>
        public String ApplicationGlobalRessourcesPath
        {
            // A lower-cased, backslash-separated path that ends in App_GlobalResources.
            get { return applicationGlobalRessourcesPath; }
        }

        /// <summary>
        /// The public ApplicationWebServiceProxiesPath property.
        /// </summary>
        public String ApplicationWebServiceProxiesPath
        {
            get { return applicationWebServiceProxiesPath; }
        }

        /// <summary>
        /// The public ApplicationTempApiFilesPath property.
        /// </summary>
        public String ApplicationTempApiFilesPath
        {
            // The data path plus the API temp suffix, with no trailing backslash.
            get { return applicationTempApiFilesPath; }
        }

        /// <summary>
        /// The public PortalUniqueLanguage property.
        /// </summary>
        public String PortalUniqueLanguage
        {
            get { return portalUniqueLanguage; }
        }

        /// <summary>
        /// The public EngineNotificationUniqueLanguage property.
        /// </summary>
        public String EngineNotificationUniqueLanguage
        {
            // Returns the default notification language setting, even though the property name
            // differs from the field it reads.
            get { return engineNotificationDefaultLanguage; }
        }

        /// <summary>
        /// The public EngineNotificationDefaultSender property.
        /// </summary>
        public String EngineNotificationDefaultSender
        {
            get { return engineNotificationDefaultSender; }
        }

        /// <summary>
        /// The public EngineNotificationDefaultSenderName property.
        /// </summary>
        public String EngineNotificationDefaultSenderName
        {
            get { return engineNotificationDefaultSenderName; }
        }

        /// <summary>
        /// The public EngineNotificationDefaultReplyTo property.
        /// </summary>
        public String EngineNotificationDefaultReplyTo
        {
            get { return engineNotificationDefaultReplyTo; }
        }

        /// <summary>
        /// The public ApplicationSmtpDeliveryMethod property.
        /// </summary>
        public String ApplicationSmtpDeliveryMethod
        {
            // After construction this is always either "SmtpServer" or "PickupDirectory".
            get { return applicationSmtpDeliveryMethod; }
        }

        /// <summary>
        /// The public applicationSmtpServer property.
        /// </summary>
        public String ApplicationSmtpServer
        {
            get { return applicationSmtpServer; }
        }

        /// <summary>
        /// The public applicationSmtpServerTimeout property.
        /// </summary>
        public Int32 ApplicationSmtpServerTimeout
        {
            // 3000 unless a valid integer is configured.
            get { return applicationSmtpServerTimeout; }
        }

        /// <summary>
        /// The public applicationSmtpPickupDirectory property.
        /// </summary>
        public String ApplicationSmtpPickupDirectory
        {
            // Never empty after construction, because an empty setting is replaced by the fixed
            // pickup folder.
            get { return applicationSmtpPickupDirectory; }
        }

        /// <summary>
        /// The public EngineNotificationEmailTemplatePath property.
        /// </summary>
        public String EngineNotificationEmailTemplatePath
        {
            get { return engineNotificationEmailTemplatePath; }
        }

        /// <summary>
        /// The public EngineNotificationTextDetection property.
        /// </summary>
        public Boolean EngineNotificationTextDetection
        {
            // False unless the setting is exactly "Y", despite the true initializer.
            get { return engineNotificationTextDetection; }
        }

        /// <summary>
        /// The public EngineDataSetPath property.
        /// </summary>
        public String EngineDataSetPath
        {
            // Ends with a backslash, unlike the other derived folders.
            get { return engineDataSetPath; }
        }

        /// <summary>
        /// The public ConnectionString property.
        /// </summary>
        public String ConnectionString
        {
            // Taken from the first connectionStrings add element that has a connectionString
            // attribute, which may not be the element that supplies ProviderName.
            get { return connectionString; }
        }

        /// <summary>
        /// The public ProviderName property.
        /// </summary>
        public String ProviderName
        {
            get { return providerName; }
        }

        /// <summary>
        /// The public EngineSpecialDaysOff property.
        /// </summary>
        public String EngineSpecialDaysOff
        {
            get { return engineSpecialDaysOff; }
        }

        /// <summary>
        /// The public EngineWeekDaysOff property.
        /// </summary>
        public String EngineWeekDaysOff
        {
            get { return engineWeekDaysOff; }
        }

        /// <summary>
        /// The public EngineCountryDaysOff property.
        /// </summary>
        public String EngineCountryDaysOff
        {
            get { return engineCountryDaysOff; }
        }

        /// <summary>
        /// The public EngineWorkHourStart property.
        /// </summary>
        public TimeSpan EngineWorkHourStart
        {
            // Midnight when a value containing a colon fails to parse.
            get { return engineWorkHourStart; }
        }

        /// <summary>
        /// The public EngineWorkHourEnd property.
        /// </summary>
        public TimeSpan EngineWorkHourEnd
        {
            get { return engineWorkHourEnd; }
        }

        /// <summary>
        /// The public EngineWorkHourTimeZone property.
        /// </summary>
        public Int32 EngineWorkHourTimeZone
        {
            // 0 when the setting is missing or is not an integer.
            get { return engineWorkHourTimeZone; }
        }

        /// <summary>
        /// The public EngineNotificationMaxNotifiedUser property.
        /// </summary>
        public Int32 EngineNotificationMaxNotifiedUser
        {
            get { return engineNotificationMaxNotifiedUser; }
        }

        /// <summary>
        /// The public EngineNotificationMaxFileAttSize property.
        /// </summary>
        public Int32 EngineNotificationMaxFileAttSize
        {
            get { return engineNotificationMaxFileAttSize; }
        }

        /// <summary>
        /// The public EngineServiceCheckTimeLimitFrequency property.
        /// </summary>
        public Int32 EngineServiceCheckTimeLimitFrequency
        {
            // Available only here; workflowsProperties holds no copy.
            get { return engineServiceCheckTimeLimitFrequency; }
        }

        /// <summary>
        /// The public EngineServiceInactiveDelegationLifespan property.
        /// </summary>
        public Int32 EngineServiceInactiveDelegationLifespan
        {
            get { return engineServiceInactiveDelegationLifespan; }
        }

        /// <summary>
        /// The public EngineServiceInactiveRequestLifespan property.
        /// </summary>
        public Int32 EngineServiceInactiveRequestLifespan
        {
            get { return engineServiceInactiveRequestLifespan; }
        }

        /// <summary>
        /// The public EngineServiceTempApiFilesLifespan property.
        /// </summary>
        public Double EngineServiceTempApiFilesLifespan
        {
            // 2 when the setting is missing or is not a number.
            get { return engineServiceTempApiFilesLifespan; }
        }

        /// <summary>
        /// The public EngineMaxActivityInstancePerProcessInstance property.
        /// </summary>
        public Int32 EngineMaxActivityInstancePerProcessInstance
        {
            // Required at construction, because a missing or non-numeric key throws.
            get { return engineMaxActivityInstancePerProcessInstance; }
        }

        /// <summary>
        /// The public EngineNotificationAllowSelfNotify property.
        /// </summary>
        public Boolean EngineNotificationAllowSelfNotify
        {
            get { return engineNotificationAllowSelfNotify; }
        }

        /// <summary>
        /// The public EngineTraceMode property.
        /// </summary>
        public Boolean EngineTraceMode
        {
            get { return engineTraceMode; }
        }

        /// <summary>
        /// The public EngineNotificationEnabled property.
        /// </summary>
        public Boolean EngineNotificationEnabled
        {
            get { return engineNotificationEnabled; }
        }

        /// <summary>
        /// The public EngineSelfServiceDataAssignExceptionEnabled property.
        /// </summary>
        public Boolean EngineSelfServiceDataAssignExceptionEnabled
        {
            get { return engineSelfServiceDataAssignExceptionEnabled; }
        }

        /// <summary>
        /// The public ApplicationServerResponseDownloadFiles property.
        /// </summary>
        public Boolean ApplicationServerResponseDownloadFiles
        {
            // Returns the constant, so it is true for every instance.
            get { return APPLICATION_DOWNLOAD_FILES_SECURITY; }
        }

        /// <summary>
        /// The public IsWfgScheduledTasks property.
        /// </summary>
        public Boolean IsWfgScheduledTasks
        {
            // Set true in LoadConfiguration. CheckTimeLimit does not change this field; it sets
            // the flag on workflowsProperties instead.
            get { return isWfgScheduledTasks; }
        }

        /// <summary>
        /// The public WorkflowUserIdentity property.
        /// </summary>
        public WorkflowUserIdentity WorkflowUserIdentity
        {
            // Null until the first CheckTimeLimit call resolves the user, then replaced on every
            // call.
            get { return workflowUserIdentity; }
        }

        /// <summary>
        /// The public WorkflowsProperties property.
        /// </summary>
        public WorkflowsProperties WorkflowsProperties
        {
            // The object CheckTimeLimit uses for the user lookup and updates before PerformCheck.
            get { return workflowsProperties; }
        }

        /// <summary>
        /// The public MacroLabelCollection property.
        /// </summary>
        public Hashtable MacroLabelCollection
        {
            // Filled during construction from Helper; the same collection is handed to
            // workflowsProperties.
            get { return macroLabelCollection; }
        }

        /// <summary>
        /// The public PortalDisplayCodeNames property.
        /// </summary>
        public Boolean PortalDisplayCodeNames
        {
            // False unless the setting is exactly "Y", so a missing key also gives false.
            get { return portalDisplayCodeNames; }
        }
    }
}
