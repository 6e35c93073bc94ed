/******************************************************************************

## Description ##

Main file of the service lib.
This file is used for both the console application and the Windows Service application.

It consists in the first hand to read the current vnext web site configuration, and then launch the synchronization process.

******************************************************************************/

using System;
using System.Xml;
using System.Collections.Generic;
using Selnotec.Directories.Synchronization;

namespace Selnotec.Directories.Win.Services.SynchronizationService
{
    public class ServiceController
    {
        /// <summary>
        /// This is appended to the application data path, which has no trailing separator, so the
        /// leading backslash is required.
        /// </summary>
        private const string DIRECTORY_LOGFILES_PATH = @"\LogFiles\Dir\Synchro\";
        private const string APPLICATION_GLOBALRESOURCES_PATH = @"\App_GlobalResources";

        // Web configuration file variables

        private int directorySynchronizationMonthDay;
        private int directorySynchronizationWeekDay;
        private string connectionString;
        private string providerName;
        private string webConfigPath;
        private string applicationDataPath;

        // The only variable specific to the console application version.

        private List<String> directoriesList;
        /// <summary>
        /// The fields from directoriesList through silenceMode are set only by the console
        /// constructor. In service mode they keep their defaults of null and false.
        /// </summary>
        private bool forceSynch;
        private bool testMode;
        private bool consoleMode;
        private bool silenceMode;

        private DateTime directorySynchronizationStartHour;
        private SynchronizationDefaultProperties defaultProperties;

        /// <summary>
        /// Creates a new instance of ServiceController
        /// A Windows Service or a Scheduled task runs the default synchronization process.
        /// </summary>
        /// <param name="webConfigPath"></param>
        public ServiceController( string webConfigPath )
        {
            this.webConfigPath = webConfigPath;
            // Configuration is read on construction, so a missing or malformed web.config, or a
            // non-numeric setting, makes the constructor throw.
            LoadConfiguration();
        }

        /// <summary>
        /// Creates a new instance of ServiceController     
        /// A Console Application is used to run a manual synchronization process using 
        /// directoriesList, forceSynch, testMode and silenceMode variables.
        /// </summary>
        /// <param name="webConfigPath"></param>
        /// <param name="directoriesList"></param>
        /// <param name="forceSynch"></param>
        /// <param name="testMode"></param>
        /// <param name="silenceMode"></param>
        public ServiceController( string webConfigPath, List<String> directoriesList, bool forceSynch, bool testMode, bool silenceMode )
        {
            // This flag selects the console overload of PerformSynchronization in Synchronize().
            this.consoleMode = true;
            this.directoriesList = directoriesList;
            this.forceSynch = forceSynch;
            this.testMode = testMode;
            this.silenceMode = silenceMode;

            this.webConfigPath = webConfigPath;
            LoadConfiguration();
        }

        /// <summary>
        /// Day of the month of when the automatic synchronizations should run.
        /// </summary>
        public int DirectorySynchronizationMonthDay
        {
            get { return directorySynchronizationMonthDay; }
        }

        /// <summary>
        /// Day number of the week of when the automatic synchronization should run.
        /// </summary>
        public int DirectorySynchronizationWeekDay
        {
            get { return directorySynchronizationWeekDay; }
        }

        /// <summary>
        /// ADO.NET connection string used to connect to the vNext Directory databse.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// ADO.NET provider name used to create a database connection.
        /// Default value is System.Data.SqlClient
        /// </summary>
        public string ProviderName
        {
            get { return providerName; }
        }

        /// <summary>
        /// Hour of the day of when the automatic synchronizations should be triggered.
        /// </summary>
        public DateTime DirectorySynchronizationStartHour
        {
            get { return directorySynchronizationStartHour; }
        }

        /// <summary>
        /// Additional options for managing the specifics of the synchronization outputs.
        /// </summary>
        public SynchronizationDefaultProperties DefaultProperties
        {
            get { return defaultProperties; }
        }

        /// <summary>
        /// Loads vnext application web config settings into the ServiceController.
        /// </summary>
        private void LoadConfiguration()
        {
            // Check if we are in presence of a web.config with a MS namespace.
            string prefix = null;
            XmlDocument xmldoc = null;
            XmlNamespaceManager nSpaces = null;

            xmldoc = new XmlDocument();
            xmldoc.Load(webConfigPath);

            // A config file whose root element has a default namespace needs prefixed XPath;
            // otherwise the unprefixed names would match nothing. When the root has no prefix,
            // "ww" is bound to its URI.
            if (!string.IsNullOrEmpty(xmldoc.DocumentElement.NamespaceURI))
            {
                prefix = xmldoc.DocumentElement.Prefix;
                prefix = string.IsNullOrEmpty(prefix) ? "ww" : prefix;

                nSpaces = new XmlNamespaceManager(xmldoc.NameTable);
                nSpaces.AddNamespace(prefix, xmldoc.DocumentElement.NamespaceURI);
                // The colon is added after registration because XmlNamespaceManager expects the
                // bare prefix, while the XPath built later needs "ww:".
                prefix += ":";
            }

            // Synchro Engine appSettings           
            directorySynchronizationMonthDay = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationMonthDay"));
            // Convert.ToInt32(null) returns 0, so a missing key yields 0 rather than throwing. A
            // present but non-numeric value throws FormatException.
            directorySynchronizationWeekDay = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationWeekDay"));
            // Convert.ToDateTime(null) returns DateTime.MinValue. A value is parsed with the
            // current culture, and only its time of day is meaningful here.
            directorySynchronizationStartHour = Convert.ToDateTime(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationStartHour"));

            // Database connection string settigns
            connectionString = GetWebConfigSetting(xmldoc, nSpaces, prefix, "connectionString");
            providerName = GetWebConfigSetting(xmldoc, nSpaces, prefix, "providerName");

            applicationDataPath = GetWebConfigSetting(xmldoc, nSpaces, prefix, "ApplicationDataPath");

            // Context object being used to run a Directory synchronization.
            defaultProperties = new SynchronizationDefaultProperties();
            // Unlike GetApplicationDataPath, this matches only "\web.config" after backslash
            // conversion. The whole path is lower-cased, for example "E:/Site/Web.config" becomes
            // "e:\site\App_GlobalResources".
            defaultProperties.ApplicationGlobalResourcesPath = webConfigPath.ToLower().Replace("/", "\\").Replace(@"\web.config", APPLICATION_GLOBALRESOURCES_PATH);   // e:\site\web.config -> e:\site\App_GlobalResources
            defaultProperties.DirectorySynchronizationTextUserPrefix = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationTextUserPrefix");
            defaultProperties.DirectorySynchronizationTextGroupPrefix = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationTextGroupPrefix");
            defaultProperties.DirectorySynchronizationHistoryLogs = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationHistoryLogs"));

            string retval = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationMaxUserDeletionCount");
            int DirectorySynchronizationMaxUserDeletionCount;
            // This value is assigned only when it parses, so when it is missing or invalid the
            // property keeps the default set by SynchronizationDefaultProperties.
            if (!string.IsNullOrEmpty(retval) && int.TryParse(retval, out DirectorySynchronizationMaxUserDeletionCount))
            {
                defaultProperties.DirectorySynchronizationMaxUserDeletionCount = DirectorySynchronizationMaxUserDeletionCount;
            }

            defaultProperties.DirectorySynchronizationLogFilePath = Helper.GetApplicationDataPath(webConfigPath, applicationDataPath) + DIRECTORY_LOGFILES_PATH;
            // Only an exact, case-sensitive "Y" turns these flags on. "y", "yes" or a missing key
            // all give false.
            defaultProperties.DirectorySynchronizationWarningLogs = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationWarningLogs") == "Y" ? true : false;
            defaultProperties.DirectorySynchronizationDetailedLogs = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationDetailedLogs") == "Y" ? true : false;
            defaultProperties.DirectorySynchronizationDeleteTempFiles = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationDeleteTempFiles") == "Y" ? true : false;
            defaultProperties.DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly") == "Y" ? true : false;
            defaultProperties.DirectoryNewUserDefaultLanguage = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectoryNewUserDefaultLanguage");
            defaultProperties.DirectoryNewUserDefaultTimezone = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectoryNewUserDefaultTimezone"));
            defaultProperties.DirectoryNewUserDefaultProfile = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectoryNewUserDefaultProfile"));
            defaultProperties.DeletionRulesAssemblyQualifiedName = GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectoryDeletionRulesAssemblyQualifiedName");
            defaultProperties.DirectorySynchronizationQueryPageSize = Convert.ToInt32(GetWebConfigSetting(xmldoc, nSpaces, prefix, "DirectorySynchronizationQueryPageSize"));
            defaultProperties.ApplicationSerialNumber = GetWebConfigSetting(xmldoc, nSpaces, prefix, "ApplicationSerialNumber");           
        }

        /// <summary>
        /// Gets a specific setting value of the web.config (xmldoc).
        /// </summary>
        /// <param name="xmldoc">A XmlDocument describing the web.config file.</param>
        /// <param name="xmlNamespaces">Namespaces to be seeked into the web.config.</param>
        /// <param name="prefix">The namespace prefix (with colon) to use in the xpath expressions, if any.</param>
        /// <param name="setting">The setting to be seeked into the web.config.</param>
        /// <returns>The hit value or null if the setting was not found.</returns>
        private string GetWebConfigSetting( XmlDocument xmldoc, XmlNamespaceManager xmlNamespaces, String prefix, String setting )
        {
            String configPath = null;
            String attr = null;
            XmlNode node;

            // The conn string use different xpath expressions.
            if (setting == "connectionString" || setting == "providerName")
            {
                // Connection strings are read from the first <add> element that has the attribute,
                // whatever its name. The connection string and the provider name can therefore
                // come from different entries.
                configPath = "/" + prefix + "configuration/" + prefix + "connectionStrings/" + prefix + "add[@{0}]";
                attr = setting;
            }
            else
            {
                configPath = "/" + prefix + "configuration/" + prefix + "appSettings/" + prefix + "add[@key='{0}']";
                attr = "value";
            }

            // A null namespace manager is passed when the file has no namespace, and then prefix
            // is null and concatenates to nothing.
            node = xmldoc.SelectSingleNode(String.Format(configPath, setting), xmlNamespaces);
            try
            {
                // A missing node or attribute throws NullReferenceException here, and that is
                // turned into a null return. Any other failure is also swallowed as null.
                return node.Attributes[attr].Value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Performs a directory synchronization based on a generic or a custom configuration.
        /// Requirements: Connection string and providerName are required
        ///               Synchronization target will use its the SynchronizationDefaultProperties
        /// </summary>
        public void Synchronize()
        {
            if (consoleMode)
            {
                // Console app
                Synchronization.PerformSynchronization(this, this.testMode, this.forceSynch, this.directoriesList, this.silenceMode);
            }
            else
            {
                // Windows service
                Synchronization.PerformSynchronization(this);
            }
        }
    }
}
