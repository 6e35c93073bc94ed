/*
 * Builds a WorkflowsProperties object from an ASP.NET configuration file, given either as a path
 * or as an already opened Configuration. GetConfiguration maps the file's folder as the root
 * virtual directory and opens it through WebConfigurationManager. GetWorkflowsProperties then
 * reads the main connection string and a long series of appSettings keys through small typed
 * readers that fall back to a default when a key is absent. Several folders are derived from the
 * config file path, or from the ApplicationDataPath setting, by string replacement and by
 * appending the relative path constants below. The class keeps no state, so every call reads the
 * configuration again.
 */
using System;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Globalization;
using System.Collections;

using Selnotec.My.Security;
using Selnotec.Workflow.Engine;

using System.Web.Configuration;
using System.Web.Hosting;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides tools to configure DalviVio.
    /// </summary>
    public static class WorkflowConfigurationHelper
    {
        /// <summary>
        /// Appended to ApplicationUrl to form PortalUrl; a slash is inserted only when the URL does
        /// not already end with one.
        /// </summary>
        const string PortalScriptPath = "show.aspx";
        /// <summary>
        /// Relative folders appended to the application data path, so each begins with a backslash
        /// and the data path is expected to end without one, e.g. "c:\site\app_data" +
        /// "\Files\Dataset\" gives "c:\site\app_data\Files\Dataset\". Only the dataset path ends
        /// with a trailing separator.
        /// </summary>
        const string EngineDatasetPath = "\\Files\\Dataset\\";
        const string EmailTemplatePath = "\\Templates\\Emails";
        const string WebServicesProxyPath = "\\Ws\\Proxies";
        /// <summary>
        /// Not appended to anything; it replaces the "\web.config" (or "\ws\web.config") tail of
        /// the config path in GetApplicationWebFormsPath.
        /// </summary>
        const string WebFormsPath = "\\wfapps\\webforms";
        const string APITempPath = "\\Files\\API\\Temp";

        /// <summary>
        /// Names of connection string entries; only the main one is read in this class.
        /// </summary>
        public const string MainDatabaseSource = "MainDbSource";
        public const string ReadOnlyDatabaseSource = "ReadonlyDbSource";

        /// <summary>
        /// Retrieve the WebConfig configuration at a given location.
        /// </summary>
        /// <param name="configPath">The path to the web.config</param>
        public static Configuration GetConfiguration(string configPath)
        {
            // Only the folder and the file name are used; the file name becomes the base name of
            // the config file, so a file not called web.config can also be opened.
            FileInfo fileInfo = new System.IO.FileInfo(configPath);

            // The second argument marks the folder as an application root, so the mapped
            // configuration is resolved as if the folder were a site's root application.
            System.Web.Configuration.VirtualDirectoryMapping vdm = 
                new System.Web.Configuration.VirtualDirectoryMapping(fileInfo.DirectoryName, true, fileInfo.Name);
            System.Web.Configuration.WebConfigurationFileMap wcfm = new System.Web.Configuration.WebConfigurationFileMap();

            // Registering the mapping under "/" lets the open calls below refer to the file by
            // that virtual path.
            wcfm.VirtualDirectories.Add("/", vdm);
            // siteName stays null when GetSiteName cannot be reached, for example when
            // ApplicationHost is null outside a hosted web application and the call throws.
            string siteName = null;
            try
            {
                //This is to avoid a crash when using this tool from an App.config file.
                //( this is because HostingEnvironment.ApplicationHost can be null )
                siteName = System.Web.Hosting.HostingEnvironment.ApplicationHost.GetSiteName();
            }
            catch { }

            System.Configuration.Configuration configuration = null;
            // With no site name, the mapped configuration is opened by virtual path alone; inside
            // a hosted application the current site name is passed as well.
            if (String.IsNullOrEmpty(siteName))
                configuration = System.Web.Configuration.WebConfigurationManager.OpenMappedWebConfiguration(wcfm, "/");
            else
                configuration = System.Web.Configuration.WebConfigurationManager.OpenMappedWebConfiguration(wcfm, "/", siteName);

            return configuration;
        }

        /// <summary>
        /// Create a <see cref="WorkflowsProperties"/> from the configuration of DalviVio web application
        /// located at the specified web.config path.
        /// </summary>
        /// <param name="configPath">Absolute path to web.config of DalviVio.</param>
        [CLSCompliant(false)]
        public static WorkflowsProperties GetWorkflowsProperties(string configPath)
        {
            // Convenience overload that opens the file with GetConfiguration and then delegates to
            // the Configuration overload.
            return GetWorkflowsProperties(GetConfiguration(configPath));
        }

        /// <summary>
        /// Create a <see cref="WorkflowsProperties"/> from the configuration of DalviVio web application.
        /// </summary>
        /// <param name="webConfig">Configuration of DalviVio.</param>
        [CLSCompliant(false)]
        public static WorkflowsProperties GetWorkflowsProperties(Configuration webConfig)
        {
            // A null configuration is rejected with an ArgumentException naming the parameter,
            // before any member of it is read.
            if (webConfig == null)
                throw new System.ArgumentException("A configuration is required.", "webConfig");

            // The configuration must contain a connection string entry named by
            // MainDatabaseSource; both its provider name and its connection string are copied as
            // they are.
            string provider = webConfig.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ProviderName;
            string constr = webConfig.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ConnectionString;
            // FilePath is the physical path of the opened config file, and every folder derived
            // below starts from it.
            string config_Path = webConfig.FilePath;
            string appDataPath = GetStringConfigSetting(webConfig, "ApplicationDataPath", "");

            // The order of the assignments matters: ApplicationDataPath is set before the paths
            // built from it, the encryption mode and key are set before the SMTP password is
            // decrypted, and ApplicationUrl is set before PortalUrl.
            WorkflowsProperties wfp = new WorkflowsProperties();
            wfp.DatabaseProviderName = provider;
            wfp.DatabaseConnectionString = constr;
            wfp.ApplicationConfigFilePath = config_Path;
            // The path is lowercased, every "web.config" is removed and slashes become
            // backslashes, e.g. "C:/Site/Web.config" gives "c:\site\App_GlobalResources".
            wfp.ApplicationGlobalResourcesPath = config_Path.ToLowerInvariant().Replace("web.config", "").Replace("/", "\\") + "App_GlobalResources";
            wfp.ApplicationHostUrl = GetStringConfigSetting(webConfig, "ApplicationHostUrl", "");
            wfp.ApplicationServerResponseDownloadFiles = GetBoolConfigSetting(webConfig, "ApplicationServerResponseDownloadFiles", true);
            // The comma-separated list is split and only its enumerator is stored; a missing or
            // empty setting still yields one empty element.
            wfp.ApplicationSecurityRemoveDomainPrefix = GetStringConfigSetting(webConfig, "ApplicationSecurityRemoveDomainPrefix", "").Split(Convert.ToChar(",", CultureInfo.InvariantCulture)).GetEnumerator();
            wfp.ApplicationSecurityMinimumPasswordLength = GetIntConfigSetting(webConfig, "ApplicationSecurityMinimumPasswordLength", 0);
            wfp.ApplicationSecurityPasswordManagementMode = GetStringConfigSetting(webConfig, "ApplicationSecurityPasswordManagementMode", "V5");
            wfp.ApplicationSecurityPasswordSymmetricEncryptionMode = GetStringConfigSetting(webConfig, "ApplicationSecurityPasswordSymmetricEncryptionMode", "V5");
            wfp.ApplicationSecurityPasswordSymmetricEncryptionKey = GetStringConfigSetting(webConfig, "ApplicationSecurityPasswordSymmetricEncryptionKey", "");
            wfp.ApplicationSmtpDeliveryMethod = GetStringConfigSetting(webConfig, "ApplicationSmtpDeliveryMethod", "SmtpServer");
            wfp.ApplicationSmtpServer = GetStringConfigSetting(webConfig, "ApplicationSmtpServer", "");
            wfp.ApplicationSmtpServerTimeout = GetIntConfigSetting(webConfig, "ApplicationSmtpServerTimeout", 3000);
            wfp.ApplicationSmtpPort = GetIntConfigSetting(webConfig, "ApplicationSmtpPort", 0);
            wfp.ApplicationSmtpUsername = GetStringConfigSetting(webConfig, "ApplicationSmtpUsername", "");
            // The password is decrypted only when the setting is non-empty. Mode "AES" uses
            // DecryptAes with the configured key; any other mode uses Decrypt, the keyless
            // overload when no key is configured and the keyed overload otherwise. When the
            // setting is missing or empty, the property is not assigned here at all.
            if (!string.IsNullOrEmpty(GetStringConfigSetting(webConfig, "ApplicationSmtpPassword", "")))
            {
                if (wfp.ApplicationSecurityPasswordSymmetricEncryptionMode == "AES")
                    wfp.ApplicationSmtpPassword = CryptographyHelper.DecryptAes(GetStringConfigSetting(webConfig, "ApplicationSmtpPassword", ""), wfp.ApplicationSecurityPasswordSymmetricEncryptionKey);
                else
                    if (String.IsNullOrEmpty(wfp.ApplicationSecurityPasswordSymmetricEncryptionKey))
                    wfp.ApplicationSmtpPassword = CryptographyHelper.Decrypt(GetStringConfigSetting(webConfig, "ApplicationSmtpPassword", ""));
                else
                    wfp.ApplicationSmtpPassword = CryptographyHelper.Decrypt(GetStringConfigSetting(webConfig, "ApplicationSmtpPassword", ""), wfp.ApplicationSecurityPasswordSymmetricEncryptionKey);
            }
            wfp.ApplicationSmtpEnableSsl = GetBoolConfigSetting(webConfig, "ApplicationSmtpEnableSsl", false);
            // When the key is absent, a fixed local folder is used as the default pickup
            // directory.
            wfp.ApplicationSmtpPickupDirectory = GetStringConfigSetting(webConfig, "ApplicationSmtpPickupDirectory", @"C:\inetpub\mailroot\Pickup");
            wfp.ApplicationUrl = GetStringConfigSetting(webConfig, "ApplicationUrl", "");
            // An explicit ApplicationDataPath setting is used unchanged; otherwise App_Data beside
            // the config file is derived, and the proxy, temporary API, dataset and email template
            // folders are all built on this value.
            wfp.ApplicationDataPath = GetApplicationDataPath(config_Path, appDataPath);
            wfp.ApplicationWebServiceProxiesPath = wfp.ApplicationDataPath + WebServicesProxyPath;
            // An explicit ApplicationWebFormsPath setting overrides the folder derived from the
            // config file location.
            wfp.ApplicationWebFormsPath = GetApplicationWebFormsPath(config_Path, WebFormsPath, GetStringConfigSetting(webConfig, "ApplicationWebFormsPath", ""));
            wfp.ApplicationTempApiFilesPath = wfp.ApplicationDataPath + APITempPath;
            wfp.ApplicationShowAssociatedDataWithEmptyValue = GetBoolConfigSetting(webConfig, "ApplicationShowAssociatedDataWithEmptyValue", true);
            // Settings in this group default to null rather than to an empty string, so consumers
            // can tell a missing key apart from an empty value.
            wfp.DirectoryDeletionRulesAssemblyQualifiedName = GetStringConfigSetting(webConfig, "DirectoryDeletionRulesAssemblyQualifiedName", null);
            wfp.DirectoryNewUserDefaultLanguage = GetStringConfigSetting(webConfig, "DirectoryNewUserDefaultLanguage", null);
            // The setting keys here differ from the property names
            // ("DirectoryNewUserDefaultProfile", "DirectoryNewUserDefaultTimezone"); an unparsable
            // or missing value gives 0.
            wfp.DirectoryNewUserDefaultProfileId = GetIntConfigSetting(webConfig, "DirectoryNewUserDefaultProfile", 0);
            wfp.DirectoryNewUserDefaultTimeZoneId = GetIntConfigSetting(webConfig, "DirectoryNewUserDefaultTimezone", 0);
            wfp.EngineAllowManagerToDeleteRealProcessInstances = GetBoolConfigSetting(webConfig, "EngineAllowManagerToDeleteRealProcessInstances", false);
            wfp.EngineServiceImpersonificationUsername = GetStringConfigSetting(webConfig, "EngineServiceImpersonificationUsername", null);
            wfp.EngineCountryDaysOff = GetStringConfigSetting(webConfig, "EngineCountryDaysOff", null);
            wfp.EngineDataSetPath = wfp.ApplicationDataPath + EngineDatasetPath;
            wfp.EngineMaxActivityInstancePerProcessInstance = GetIntConfigSetting(webConfig, "EngineMaxActivityInstancePerProcessInstance", 0);
            wfp.EngineSpecialDaysOff = GetStringConfigSetting(webConfig, "EngineSpecialDaysOff", null);
            wfp.EngineTraceMode = GetBoolConfigSetting(webConfig, "EngineTraceMode", false);
            wfp.EngineWeekDaysOff = GetStringConfigSetting(webConfig, "EngineWeekDaysOff", null);
            wfp.EngineWorkHourTimeZone = GetIntConfigSetting(webConfig, "EngineWorkHourTimeZone", 0);
            // Both bounds default to a zero TimeSpan when missing or unparsable; a value like
            // "17.5" gives 17 hours 30 minutes, and "8:30" gives 8 hours 30 minutes.
            wfp.EngineWorkHourEnd = GetTimeSpanConfigSetting(webConfig, "EngineWorkHourEnd", new TimeSpan());
            wfp.EngineWorkHourStart = GetTimeSpanConfigSetting(webConfig, "EngineWorkHourStart", new TimeSpan());
            wfp.EngineSelfServiceDataAssignExceptionEnabled = GetBoolConfigSetting(webConfig, "EngineSelfServiceDataAssignExceptionEnabled", false);
            wfp.EngineDataProtectionLockTimeout = GetIntConfigSetting(webConfig, "EngineDataProtectionLockTimeout", 0);
            wfp.EngineNotificationAllowSelfNotify = GetBoolConfigSetting(webConfig, "EngineNotificationAllowSelfNotify", false);
            wfp.EngineNotificationDefaultLanguage = GetStringConfigSetting(webConfig, "EngineNotificationDefaultLanguage", null);
            wfp.EngineNotificationDefaultSender = GetStringConfigSetting(webConfig, "EngineNotificationDefaultSender", null);
            wfp.EngineNotificationDefaultSenderName = GetStringConfigSetting(webConfig, "EngineNotificationDefaultSenderName", null);
            wfp.EngineNotificationDefaultReplyTo = GetStringConfigSetting(webConfig, "EngineNotificationDefaultReplyTo", null);
            // Recomputes the same data path as ApplicationDataPath from the same inputs, so the
            // result equals that property followed by "\Templates\Emails".
            wfp.EngineNotificationEmailTemplatePath = GetApplicationDataPath(config_Path, appDataPath) + EmailTemplatePath;
            wfp.EngineNotificationEnabled = GetBoolConfigSetting(webConfig, "EngineNotificationEnabled", false);
            wfp.EngineNotificationMaxNotifiedUser = GetIntConfigSetting(webConfig, "EngineNotificationMaxNotifiedUser", 0);
            wfp.EngineNotificationMaxFileAttSize = GetIntConfigSetting(webConfig, "EngineNotificationMaxFileAttSize", 0);
            wfp.EngineNotificationTextDetection = GetBoolConfigSetting(webConfig, "EngineNotificationTextDetection", true);
            // Unlike most integer settings here, the two log levels have non-zero defaults (1 and
            // 3).
            wfp.EngineNotificationLogLevel = GetIntConfigSetting(webConfig, "EngineNotificationLogLevel", 1);
            wfp.EngineServiceInactiveDelegationLifespan = GetIntConfigSetting(webConfig, "EngineServiceInactiveDelegationLifespan", 0);
            wfp.EngineServiceInactiveRequestLifespan = GetIntConfigSetting(webConfig, "EngineServiceInactiveRequestLifespan", 0);
            wfp.RemoteApprovalLogTraceLevel = GetIntConfigSetting(webConfig, "RemoteApprovalLogTraceLevel", 3);
            // Always set to true by this method, whatever the configuration contains.
            wfp.IsWfgScheduledTasks = true;
            wfp.MacroLabelCollection = GetDummyMacrosLabelCollection();
            // ApplicationUrl defaults to "" when missing, so the result is then "/show.aspx";
            // "app" gives "app/show.aspx" and "app/" gives "app/show.aspx".
            wfp.PortalUrl = wfp.ApplicationUrl + (wfp.ApplicationUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? PortalScriptPath : @"/" + PortalScriptPath);
            wfp.PortalUniqueLanguage = GetStringConfigSetting(webConfig, "PortalUniqueLanguage", null);
            wfp.PortalDisplayCodeNames = GetBoolConfigSetting(webConfig, "PortalDisplayCodeNames", false);
            wfp.PortalEnableDelegation = GetBoolConfigSetting(webConfig, "PortalEnableDelegation", false);
            wfp.PortalEnableComments = GetBoolConfigSetting(webConfig, "PortalEnableComments", false);
            // Defaults to an empty string rather than null when the key is missing.
            wfp.ProcessesRuntimeWebServiceAllowedUsers = GetStringConfigSetting(webConfig, "ProcessesRuntimeWebServiceAllowedUsers", "");
            return wfp;
        }

        /// <summary>
        /// Returns a string setting from a specified key Configuration.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="key">Application setting key.</param>
        /// <param name="defaultValue">Value returned if the key does not exist.</param>
        private static string GetStringConfigSetting(Configuration configuration, string key, string defaultValue)
        {
            // The appSettings indexer yields null for a missing key, which selects the default; a
            // key that is present with an empty value returns that empty value.
            return configuration.AppSettings.Settings[key] != null ? configuration.AppSettings.Settings[key].Value : defaultValue;
        }

        /// <summary>
        /// Returns a boolean setting from a specified key Configuration.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="key">Application setting key.</param>
        /// <param name="defaultValue">Value returned if the key does not exist.</param>
        /// <returns><c>true</c> if the value is equal to 'Y'</returns>
        private static bool GetBoolConfigSetting(Configuration configuration, string key, bool defaultValue)
        {
            // Only "Y" or "y" reads as true; any other present value, including "yes", "true" or
            // an empty string, gives false rather than the default, which applies only when the
            // key is absent.
            return configuration.AppSettings.Settings[key] != null ? configuration.AppSettings.Settings[key].Value.ToUpperInvariant() == "Y" : defaultValue;
        }

        /// <summary>
        /// Returns an interger setting from a specified key Configuration.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="key">Application setting key.</param>
        /// <param name="defaultValue">Value returned if the key does not exist or if the value associated to the key is not a valid interger.</param>
        private static int GetIntConfigSetting(Configuration configuration, string key, int defaultValue)
        {
            // A missing key returns the default without attempting a parse.
            if (configuration.AppSettings.Settings[key] == null)
                return defaultValue;

            int outputVal;
            // Parsing uses int.TryParse with the current culture; a value such as "12a" or one
            // beyond the Int32 range returns the default instead of throwing.
            return int.TryParse(configuration.AppSettings.Settings[key].Value, out outputVal) ? outputVal : defaultValue;
        }

        /// <summary>
        /// Returns a timespan setting from a specified key Configuration.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="key">Application setting key.</param>
        /// <param name="defaultValue">Value returned if the key does not exist, or if the value associated to the key is neither a valid <see cref="TimeSpan"/> (when it contains ':') nor a number of hours.</param>
        private static TimeSpan GetTimeSpanConfigSetting(Configuration configuration, string key, TimeSpan defaultValue)
        {
            if (configuration.AppSettings.Settings[key] == null)
                return defaultValue;

            // A colon selects TimeSpan parsing, so "9:15" gives 9 hours 15 minutes; an unparsable
            // value with a colon returns the default.
            if (configuration.AppSettings.Settings[key].Value.Contains(":"))
            {
                TimeSpan result = new TimeSpan();
                return TimeSpan.TryParse(configuration.AppSettings.Settings[key].Value, out result) ? result : defaultValue;
            }
            else
            {
                double hours;
                // Without a colon the value is read as a number of hours in invariant culture, so
                // "7.5" gives 7 hours 30 minutes and "1,000" is accepted as 1000 hours because of
                // AllowThousands.
                return Double.TryParse(configuration.AppSettings.Settings[key].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out hours) ? TimeSpan.FromHours(hours) : defaultValue;
            }
        }

        /// <summary>
        /// Returns the configured path unchanged when one is given; otherwise it lowercases the
        /// config path, strips "web.config", converts slashes and appends "App_Data", e.g.
        /// "C:/Site/Web.config" gives "c:\site\App_Data".
        /// </summary>
        private static string GetApplicationDataPath(string webConfigPath, string applicationDataPath)
        {
            return string.IsNullOrEmpty(applicationDataPath) ? webConfigPath.ToLowerInvariant().Replace("web.config", "").Replace("/", "\\") + "App_Data" : applicationDataPath;
        }

        /// <summary>
        /// Derives the web forms folder from the config location unless a shared path is
        /// configured, in which case that path is returned untouched.
        /// </summary>
        private static string GetApplicationWebFormsPath(string webConfigPath, string webFormsPath, string sharedWebFormsPath)
        {
            if (string.IsNullOrEmpty(sharedWebFormsPath))
            {
                // A config file inside a "ws" subfolder maps to the folder above it, so
                // "c:\site\ws\web.config" gives "c:\site\wfapps\webforms", just as
                // "c:\site\web.config" does.
                if (webConfigPath.ToLowerInvariant().EndsWith(@"ws\web.config", StringComparison.OrdinalIgnoreCase))
                    return webConfigPath.ToLowerInvariant().Replace("/", "\\").Replace(@"\ws\web.config", webFormsPath);
                else
                    return webConfigPath.ToLowerInvariant().Replace("/", "\\").Replace(@"\web.config", webFormsPath);
            }
            else
                return sharedWebFormsPath;
        }

        /// <summary>
        /// Builds a fresh table on each call in which every macro key maps to its own name as the
        /// label.
        /// </summary>
        private static Hashtable GetDummyMacrosLabelCollection()
        {
            return new Hashtable()
            {
                {"MacroDate", "MacroDate"},
                {"MacroDateTime", "MacroDateTime"},
                {"MacroTime", "MacroTime"},
                {"MacroYear", "MacroYear"},
                {"MacroMonth", "MacroMonth"},
                {"MacroDay", "MacroDay"},
                {"MacroLanguage", "MacroLanguage"},
                {"MacroNull", "MacroNull"},
                {"MacroIdentifier", "MacroIdentifier"},
                {"MacroName", "MacroName"},
                {"MacroDescription", "MacroDescription"},
                {"MacroRelativeIdentifier", "MacroRelativeIdentifier"},
                {"MacroMonthRelativeIdentifier", "MacroMonthRelativeIdentifier"},
                {"MacroYearRelativeIdentifier", "MacroYearRelativeIdentifier"},
                {"MacroCreationDate", "MacroCreationDate"},
                {"MacroDeadline", "MacroDeadline"},
                {"MacroParticipantName", "MacroParticipantName"},
                {"MacroLastname", "MacroLastname"},
                {"MacroFirstname", "MacroFirstname"},
                {"MacroUsername", "MacroUsername"},
                {"MacroEmail", "MacroEmail"},
                {"MacroPhone", "MacroPhone"},
                {"MacroMobile", "MacroMobile"},
                {"MacroPager", "MacroPager"},
                {"MacroFax", "MacroFax"},
                {"MacroOffice", "MacroOffice"},
                {"MacroDepartment", "MacroDepartment"},
                {"MacroCompany", "MacroCompany"},
                {"MacroFunction", "MacroFunction"},
                {"MacroManager", "MacroManager"},
                {"MacroInitials", "MacroInitials"},
                {"MacroTitle", "MacroTitle"},
                {"MacroEmployeeNumber", "MacroEmployeeNumber"},
                {"MacroEmployeeType", "MacroEmployeeType"},
                {"MacroPostalAddress", "MacroPostalAddress"},
                {"MacroZipCode", "MacroZipCode"},
                {"MacroStateArea", "MacroStateArea"},
                {"MacroCountry", "MacroCountry"},
                {"MacroSystemIdentifier", "MacroSystemIdentifier"},
                {"MacroExtendedAttribute1", "MacroExtendedAttribute1"},
                {"MacroExtendedAttribute2", "MacroExtendedAttribute2"},
                {"MacroExtendedAttribute3", "MacroExtendedAttribute3"},
                {"MacroExtendedAttribute4", "MacroExtendedAttribute4"},
                {"MacroExtendedAttribute5", "MacroExtendedAttribute5"},
                {"MacroSystem", "MacroSystem"},
                {"MacroProcess", "MacroProcess"},
                {"MacroRequest", "MacroRequest"},
                {"MacroAction", "MacroAction"},
                {"MacroCurrentAction", "MacroCurrentAction"},
                {"MacroRequester", "MacroRequester"},
                {"MacroInitiator", "MacroInitiator"},
                {"MacroCurrentUser", "MacroCurrentUser"},
                {"MacroAssignedUser", "MacroAssignedUser"},
            };

        }

    }
}
