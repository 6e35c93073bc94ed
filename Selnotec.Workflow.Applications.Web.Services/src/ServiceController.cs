namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Web.Configuration;
    using Selnotec.My.Logs;

    /// <summary>
    /// This class permits the initialization of the web service and also contains shared 
    /// methods 
    /// </summary>
    public class ServiceController
    {
        internal const string TransactionFileName = "transactions.xml";
        /// <summary>
        /// Starts with a backslash because it is appended directly to the data path.
        /// </summary>
        internal const string LogFolderSubPath = @"\LogFiles\XmlToDatabase";

        /// <summary>
        /// These statics stay empty until LoadConfiguration has run, and one call sets them for the
        /// whole process.
        /// </summary>
        internal static string TransactionFilePathValue;
        internal static string TransactionPathValue;
        internal static string LogPathValue;
        internal static bool TestModeValue;
        internal static bool TraceModeValue;

        /// <summary>
        /// Get the transaction file path
        /// </summary>
        public static string TransactionFilePath
        {
            get { return TransactionFilePathValue; }
        }

        /// <summary>
        /// Get the transaction path
        /// </summary>
        public static string TransactionPath
        {
            get { return TransactionPathValue; }
        }

        /// <summary>
        /// Get the log path
        /// </summary>
        public static string LogPath
        {
            get { return LogPathValue; }
        }

        /// <summary>
        /// Get the value for the test mode
        /// </summary>
        public static bool TestMode
        {
            get { return TestModeValue; }
        }

        /// <summary>
        /// Get the value of the trace mode
        /// </summary>
        public static bool TraceMode
        {
            get { return TraceModeValue; }
        }

        /// <summary>
        /// Loads the application configuration
        /// </summary>
        /// <param name="applicationConfigFilePath">The application configuration (Eg. Web.Config, app.config) file path</param>
        /// <param name="applicationDataPath">The expected application data path</param>
        public static void LoadConfiguration(
            string applicationConfigFilePath, string applicationDataPath
        ) {
            // isWeb indique si le service tourne sur serveur Web ou sous Windows.
            // Une differencie importante dans la facon d acceder aux chemins physiques
            bool isWeb = ServiceController.IsWebService();
            System.Configuration.Configuration cfgFile = null;
            string strApplicationConfigFilePath = null;
            string strApplicationDataPath = null;

            if (!String.IsNullOrEmpty(applicationConfigFilePath)) {
                cfgFile = ServiceController.OpenConfigurationFile(applicationConfigFilePath);
                strApplicationConfigFilePath = cfgFile.FilePath;
            } else if (isWeb) {
                cfgFile = WebConfigurationManager.OpenWebConfiguration("/");
                // The last "bin" in the path becomes a backslash, and the path is returned in
                // lower case. Every "bin" in the path is replaced, including those inside other
                // folder names.
                strApplicationConfigFilePath = (cfgFile.FilePath.ToLower().Contains("bin")) ?
                                                   cfgFile.FilePath.ToLower().
                                                       Replace("bin", @"\") :
                                                   cfgFile.FilePath;
            } else {
                cfgFile = ServiceController.OpenConfigurationFile(
                    ConfigurationManager.AppSettings["ExeConfigFile"]
                );
                strApplicationConfigFilePath = cfgFile.FilePath;
            }

            if(!String.IsNullOrEmpty(applicationDataPath)){
                strApplicationDataPath = applicationDataPath;
            } else if (isWeb) {
                // In web mode, settings come from ConfigurationManager, so cfgFile is not read for
                // them.
                strApplicationDataPath = ServiceController.ResolveMappedDataPath(
                    ServiceController.GetSetting(isWeb, cfgFile, "DataFolder")
                );
            } else {
                strApplicationDataPath = ServiceController.ResolveMappedDataPath(
                    strApplicationConfigFilePath,
                    ServiceController.GetSetting(isWeb, cfgFile, "DataFolder")
                );
            }
            // Transaction and log folders sit under the data path, for example
            // <data>\Transactions\transactions.xml.
            TransactionPathValue = strApplicationDataPath + "\\Transactions";
            TransactionFilePathValue = TransactionPathValue + "\\" + TransactionFileName;
            LogPathValue = strApplicationDataPath + LogFolderSubPath;

            // Only "true", in any case, turns a mode on; a missing or different value turns it
            // off.
            TestModeValue = ServiceController.GetSetting(isWeb, cfgFile, "TestMode", false);
            TraceModeValue = ServiceController.GetSetting(isWeb, cfgFile, "TraceMode", false);
        }

        /// <summary>
        /// Write log entry
        /// </summary>
        /// <param name="newLogEntry">Log entry</param>
        public static void WriteLog(string newLogEntry)
        {
            string filePath = null;
            DateTime date;
            int nbOfTries = 0;

            // With trace mode off, nothing is written and nothing is thrown.
            if (TraceModeValue)
            {
                try
                {
                    date = DateTime.Now.ToUniversalTime();
                    // One file per UTC day, named yyyyMMdd.txt: 5 March 2024 gives 20240305.txt.
                    filePath = LogPathValue + "\\" + String.Format("{0}{1}{2}.txt", date.Year.ToString("0000"), date.Month.ToString("00"), date.Day.ToString("00"));

                    Directory.CreateDirectory(LogPathValue);
                    if(!File.Exists(filePath)){
                        File.CreateText(filePath).Close();
                    }                    
                }
                catch (Exception e)
                {
                    throw new Exception(ResourceStrings.LogWriteFailed + e.Message);
                }

                // Up to three attempts, 100 ms apart, to allow for brief file locks from
                // concurrent writers; the third failure is thrown.
                while (nbOfTries < 3)
                {
                    try
                    {
                        // ANSI colour escape sequences such as ESC[31m are removed before writing.
                        LogsHelper.LogFile.WriteLogEntry(filePath, Regex.Replace(newLogEntry, @"\x1b\[[0-9\;]*m", String.Empty));
                    }
                    catch (Exception e)
                    {
                        nbOfTries++;
                        Thread.Sleep(100);
                        if (nbOfTries == 3)
                        {
                            throw new Exception(ResourceStrings.LogWriteFailed + e.Message);
                        }
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Checks whether the service will run from a Web application
        /// </summary>
        /// <returns>True if the service is running from the Web else False</returns>
        private static bool IsWebService()
        {
            return (HttpContext.Current != null);
        }

        /// <summary>
        /// Opens a mapped configuration file
        /// </summary>
        /// <param name="configurationFile">The configuration file path</param>
        /// <returns>Return the openned configuration file</returns>
        private static System.Configuration.Configuration OpenConfigurationFile(
            string configurationFile
        ) {
            FileInfo file = new FileInfo(configurationFile);
            VirtualDirectoryMapping v_mapping =
                new VirtualDirectoryMapping(
                file.DirectoryName, true, file.Name
            );
            // The file's folder is mapped as the virtual root, so a file with any name can be
            // opened as that root's web configuration.
            return WebConfigurationManager.OpenMappedWebConfiguration(
                new WebConfigurationFileMap()
                {
                    VirtualDirectories = { { "/", v_mapping } }
                }, // end of WebConfigurationFileMap initialization
                "/"
            );
        }

        /// <summary>
        /// Gets the application configuration setting value
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <param name="parameterName">The configuration setting name</param>
        /// <returns>Return the configuration setting value</returns>
        private static string GetSetting(
            bool isWeb, System.Configuration.Configuration configurationFile,
            string parameterName
        ) {
            return ServiceController.GetSetting(isWeb, configurationFile, parameterName, null);
        }

        /// <summary>
        /// Gets the application configuration setting value
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <param name="parameterName">The configuration setting name</param>
        /// <param name="defaultValue">The default value</param>   
        /// <returns>Return the configuration setting value</returns>    
        private static string GetSetting(
            bool isWeb, System.Configuration.Configuration configurationFile,
            string parameterName, string defaultValue
        ) {
            if (isWeb) {
                // In web mode cfgFile is ignored, and the running application's settings are read
                // instead.
                if (ConfigurationManager.AppSettings[parameterName] == null) {
                    return defaultValue;
                } else {
                    return ConfigurationManager.AppSettings[parameterName];
                }
            } else {
                if (configurationFile.AppSettings.Settings[parameterName] == null) {
                    return defaultValue;
                } else {
                    return configurationFile.AppSettings.Settings[parameterName].Value;
                }
            }
        }

        /// <summary>
        /// Gets the application configuration setting value and convert it to boolean
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <param name="parameterName">The configuration setting name</param>
        /// <param name="defaultValue">The default value</param>   
        /// <returns>Return the configuration setting value cast into a boolean</returns>         
        private static bool GetSetting(
            bool isWeb, System.Configuration.Configuration configurationFile,
            string parameterName, bool defaultValue
        ) {
            if (ServiceController.GetSetting(isWeb, configurationFile, parameterName) == null)
            {
                return defaultValue;
            }
            else
            {
                // A non-null value that is not "TRUE" in any case gives false, not the default.
                return ServiceController.GetSetting(isWeb, configurationFile, parameterName).ToUpper() == "TRUE";
            }
        }

        /// <summary>
        /// Gets the application configuration setting value and convert it to natural
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <param name="parameterName">The configuration setting name</param>
        /// <param name="defaultValue">The default value</param>   
        /// <returns>Return the configuration setting value cast into natural</returns>        
        private static int GetSetting(
            bool isWeb, System.Configuration.Configuration configurationFile,
            string parameterName, int defaultValue
        ) {
            int val = 0;

            if (ServiceController.GetSetting(isWeb, configurationFile, parameterName) == null) {
                return defaultValue;
            }

            // A value that is not a whole number falls back to the default.
            if (!Int32.TryParse(
                    ServiceController.
                        GetSetting(isWeb, configurationFile, parameterName),
                    out val
                )) {
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        /// Gets the application configuration setting value and convert it to TimeSpan
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <param name="parameterName">The configuration setting name</param>
        /// <param name="defaultValue">The default value</param>   
        /// <returns>Return the configuration setting value cast into TimeSpan</returns>     
        private static TimeSpan GetSetting(
            bool isWeb, System.Configuration.Configuration configurationFile,
            string parameterName, TimeSpan defaultValue
        ) {
            if (ServiceController.GetSetting(isWeb, configurationFile, parameterName) == null) {
                return defaultValue;
            }

            // A value with ":" is read as a TimeSpan, and any other value as a number of hours:
            // "1.5" gives 1 h 30 min.
            if (ServiceController.
                GetSetting(isWeb, configurationFile, parameterName).Contains(":"))
            {
                TimeSpan val = new TimeSpan(0, 0, 0);
                if (!TimeSpan.TryParse(
                        ServiceController.GetSetting(
                            isWeb, configurationFile, parameterName
                        ), out val
                    )) {
                    return defaultValue;
                }

                return val;
            } else {
                double val = 0;

                // Parsed with the current culture, so the decimal mark depends on the server.
                if (!Double.TryParse(
                        ServiceController.
                        GetSetting(isWeb, configurationFile, parameterName),
                        out val
                    )) {
                    return defaultValue;
                }

                return TimeSpan.FromHours(val);
            }
        }

        /// <summary>
        /// Gets the application connection strings
        /// </summary>
        /// <param name="isWeb">True if the service is running from the Web else False</param>
        /// <param name="configurationFile">The application configuration object</param>
        /// <returns>Return application connection strings collections</returns>        
        private static ConnectionStringSettingsCollection GetConnectionStrings(bool isWeb,
                System.Configuration.Configuration configurationFile) {
            if (isWeb) {
                return ConfigurationManager.ConnectionStrings;
            } else {
                return configurationFile.ConnectionStrings.ConnectionStrings;
            }
        }

        /// <summary>
        /// Resolves the give physical/relative data path
        /// </summary>
        /// <param name="dataPath">The expected data path</param>
        /// <returns>Return a resolved physical data path</returns>          
        private static string ResolveMappedDataPath(string dataPath) {
            if (String.IsNullOrEmpty(dataPath)) {
                // Used when no DataFolder is set. HttpContext.Current must be present here, or
                // this line throws.
                string tmpPath = HttpContext.Current.Server.MapPath("~/App_Data");
                if (!String.IsNullOrEmpty(tmpPath) && tmpPath.ToLower().Contains(@"\bin\")) {
                    tmpPath = tmpPath.ToLower().Replace(@"\bin\", @"\");
                }
                return tmpPath;
            } else {
                if (dataPath.StartsWith("/")) {
                    return HttpContext.Current.Server.MapPath(dataPath);
                } else {
                    return dataPath;
                }
            }
        }

        /// <summary>
        /// Resolves the give physical/relative data path
        /// </summary>
        /// <param name="configurationFilePath">The application configuration (Eg. Web.Config, app.config) file path</param>
        /// <param name="dataPath">The expected data path</param>
        /// <returns>Return a resolved physical data path</returns>          
        private static string ResolveMappedDataPath(string configurationFilePath, string dataPath) {
            if (String.IsNullOrEmpty(dataPath)) {
                // The data folder is App_Data beside the configuration file, and the path is in
                // lower case. The configuration file name must end the path for the trailing
                // separator to remain.
                if (configurationFilePath.ToLower().EndsWith("web.config")) {
                    return configurationFilePath.ToLower().Replace("web.config",
                            String.Empty).Replace("/", @"\") + "App_Data";
                } else {
                    return Path.Combine(Path.GetDirectoryName(configurationFilePath).ToLower(),
                            "App_Data");
                }
            } else {
                return dataPath;
            }
        }

    }
}
