namespace Selnotec.Workflow.Applications.SendHttpPost
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Web;
    using System.Web.Configuration;

    /// <summary>
    /// The SendHttpPost settings that are configurable through the configuration file.
    /// </summary>
    internal class SendHttpPostSettings
    {
        /// <summary>
        /// Holds the value for LogLevel property.
        /// </summary>
        private int logLevel;

        /// <summary>
        /// Gets the log files path.
        /// </summary>
        public string LogFilesPath { get; private set; }

        /// <summary>
        /// Gets the log level.
        /// </summary>
        public int LogLevel
        {
            get
            {
                return this.logLevel;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendHttpPostSettings" /> class.
        /// </summary>
        /// <param name="applicationConfigFilePath">A null or string.empty value indicates an executable file.</param>
        /// <param name="applicationDataPath">A null or string.empty value indicates an executable file.</param>
        public SendHttpPostSettings(string applicationConfigFilePath, string applicationDataPath)
        {
            // Load configuration settings from the appropriate config file.
            this.LoadConfiguration(applicationConfigFilePath, applicationDataPath);

            // Create the log files directory, if it does not exist.
            if (!Directory.Exists(this.LogFilesPath))
            {
                // Creates the logs directory if it does not exist.
                Directory.CreateDirectory(this.LogFilesPath);
            }
        }

        /// <summary>
        /// Loads all the configuration settings from the appropriate config file.
        /// </summary>
        /// <param name="applicationConfigFilePath">A null or string.empty value indicates an executable file.</param>
        /// <param name="applicationDataPath">A null or string.empty value indicates an executable file.</param>
        private void LoadConfiguration(string applicationConfigFilePath, string applicationDataPath)
        {
            // Determine if the call is coming from an asp.net application or a console/executable application.
            bool webAppRuntime = this.IsWebAppRuntime();

            // Get the appropriate configuration.
            Configuration configuration = null;

            // Variable to hold the web.config file path.
            string webConfigPath = null;

            // Variable to hold the App_Data path.
            string dataPath = null;

            // An explicit config path wins over runtime detection, but webAppRuntime still decides
            // below which source settings are read from.
            if (!string.IsNullOrEmpty(applicationConfigFilePath))
            {
                // Called specifies the configuration file for the application.
                configuration = this.GetConfiguration(applicationConfigFilePath);
                webConfigPath = configuration.FilePath;
            }
            else
            {
                if (webAppRuntime)
                {
                    configuration = WebConfigurationManager.OpenWebConfiguration("~");

                    // Fixed a issue with gathering the web.config path in WS application mode.
                    if (configuration.FilePath.ToLower().Contains(@"\ws\"))
                    {
                        // The "\ws\" segment is removed so the path points at the parent
                        // application's web.config. The result is lower-cased, so later
                        // comparisons and paths built from it are lower case. Example:
                        // "C:\Site\WS\web.config" becomes "c:\site\web.config".
                        webConfigPath = configuration.FilePath.ToLower().Replace(@"\ws\", "\\");
                    }
                    else
                    {
                        webConfigPath = configuration.FilePath;
                    }
                }
                else
                {
                    // Standalone runs need a "WebConfigPath" app setting in their own exe config;
                    // if it is missing, a null path reaches FileInfo and construction throws.
                    configuration = this.GetConfiguration(ConfigurationManager.AppSettings["WebConfigPath"]);
                    webConfigPath = configuration.FilePath;
                }
            }

            // Load the App_Data path.
            if (!string.IsNullOrEmpty(applicationDataPath))
            {
                dataPath = applicationDataPath;
            }
            else if (webAppRuntime)
            {
                // In web mode the setting is read through ConfigurationManager, not from the
                // opened configuration, so both must agree on ApplicationDataPath.
                dataPath = this.GetApplicationDataPath(this.GetStringConfigSetting(webAppRuntime, configuration, "ApplicationDataPath"));
            }
            else
            {
                dataPath = this.GetApplicationDataPath(
                                webConfigPath,
                                this.GetStringConfigSetting(webAppRuntime, configuration, "ApplicationDataPath"));
            }

            // Always joins with "\", so dataPath must not end in a separator or the path gets a
            // doubled one.
            this.LogFilesPath = dataPath + @"\LogFiles\SendHttpPost";

            // The level falls back to 0 when the key is absent or not a whole number.
            this.logLevel = this.GetInt32ConfigSetting(webAppRuntime, configuration, "SendHttpPostLogLevel", 0); 
        }

        /// <summary>
        /// Determines if the application is a web application.
        /// </summary>
        /// <returns>A true or false value indicating if the application is a web application.</returns>
        private bool IsWebAppRuntime()
        {
            // Web mode is detected only by a current request; code running in a web app outside a
            // request is treated as a standalone program.
            return (HttpContext.Current != null);
        }

        /// <summary>
        /// Returns the configuration.
        /// </summary>
        /// <param name="configFilePath">The configuration file path.</param>
        /// <returns>The configuration.</returns>
        private Configuration GetConfiguration(string configFilePath)
        {
            FileInfo fileInfo = new FileInfo(configFilePath);
            // The mapping lets the file be opened as a web configuration even when it is not named
            // web.config and no web host is running.
            VirtualDirectoryMapping mappedWebConfigFile = new VirtualDirectoryMapping(fileInfo.DirectoryName, true, fileInfo.Name);

            // Point an application virtual directory at the web config.
            WebConfigurationFileMap fileMap = new WebConfigurationFileMap();
            // The directory is mapped at root "/", so the configuration opened next is that single
            // file as the application root.
            fileMap.VirtualDirectories.Add("/", mappedWebConfigFile);
            return WebConfigurationManager.OpenMappedWebConfiguration(fileMap, "/");
        }

        /// <summary>
        /// Returns the configuration string settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <returns>The string settings value for the given key.</returns>
        private string GetStringConfigSetting(bool useConfigurationManager, Configuration configuration, string key)
        {
            return this.GetStringConfigSetting(useConfigurationManager, configuration, key, null);
        }

        /// <summary>
        /// Returns the configuration string settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The string settings value for the given key.</returns>
        private string GetStringConfigSetting(bool useConfigurationManager, Configuration configuration, string key, string defaultValue)
        {
            // True reads the running process's own app settings and ignores the configuration
            // argument, which may then be null; false needs a non-null configuration.
            if (useConfigurationManager)
            {
                if (ConfigurationManager.AppSettings[key] == null)
                {
                    return defaultValue;
                }

                return ConfigurationManager.AppSettings[key];
            }

            if (configuration.AppSettings.Settings[key] == null)
            {
                return defaultValue;
            }

            return configuration.AppSettings.Settings[key].Value;
        }

        /// <summary>
        /// Returns the configuration bool settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The bool settings value for the given key.</returns>
        private bool GetBoolConfigSetting(bool useConfigurationManager, Configuration configuration, string key, bool defaultValue)
        {
            if (this.GetStringConfigSetting(useConfigurationManager, configuration, key) == null)
            {
                return defaultValue;
            }

            // Only "Y" in any case is true; every other present value is false, not the default.
            return this.GetStringConfigSetting(useConfigurationManager, configuration, key).ToUpper() == "Y";
        }

        /// <summary>
        /// Returns the configuration settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The settings value for the given key.</returns>
        private int GetInt32ConfigSetting(bool useConfigurationManager, Configuration configuration, string key, int defaultValue)
        {
            if (this.GetStringConfigSetting(useConfigurationManager, configuration, key) == null)
            {
                return defaultValue;
            }

            int result = 0;
            // An empty or non-numeric value also yields the default. Parsing uses the current
            // culture.
            if (!int.TryParse(this.GetStringConfigSetting(useConfigurationManager, configuration, key), out result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Returns the configuration settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The settings value for the given key.</returns>
        private double GetDoubleConfigSetting(bool useConfigurationManager, Configuration configuration, string key, double defaultValue)
        {
            if (this.GetStringConfigSetting(useConfigurationManager, configuration, key) == null)
            {
                return defaultValue;
            }

            double result = 0;
            if (!double.TryParse(this.GetStringConfigSetting(useConfigurationManager, configuration, key), out result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Returns the configuration settings value for the given key.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="key">The setting key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The settings value for the given key.</returns>
        private TimeSpan GetTimeSpanConfigSetting(bool useConfigurationManager, Configuration configuration, string key, TimeSpan defaultValue)
        {
            if (this.GetStringConfigSetting(useConfigurationManager, configuration, key) == null)
            {
                return defaultValue;
            }

            // A value with ":" is parsed as a time span ("01:30:00" is 90 minutes); any other
            // value is read as hours, so "1.5" is also 90 minutes.
            if (this.GetStringConfigSetting(useConfigurationManager, configuration, key).Contains(":"))
            {
                TimeSpan timeSpanResult = new TimeSpan(0, 0, 0);
                if (!TimeSpan.TryParse(this.GetStringConfigSetting(useConfigurationManager, configuration, key), out timeSpanResult))
                {
                    return defaultValue;
                }

                return timeSpanResult;
            }

            double doubleResult = 0;
            if (!double.TryParse(this.GetStringConfigSetting(useConfigurationManager, configuration, key), out doubleResult))
            {
                return defaultValue;
            }

            return TimeSpan.FromHours(doubleResult);
        }

        /// <summary>
        /// Returns the configuration connection string settings.
        /// </summary>
        /// <param name="useConfigurationManager">A value indicating whether to using configuration manager.</param>
        /// <param name="config">The configuration.</param>
        /// <returns>The connection string settings.</returns>
        private ConnectionStringSettingsCollection GetConnectionStrings(bool useConfigurationManager, Configuration config)
        {
            if (useConfigurationManager)
            {
                // True returns the process-wide connection strings, not those of the config
                // argument.
                return ConfigurationManager.ConnectionStrings;
            }

            // Note: Use this for none system web scenarios.
            return config.ConnectionStrings.ConnectionStrings;
        }

        /// <summary>
        /// Retrieves the app_data directory for asp.net application mode.
        /// </summary>
        /// <param name="applicationDataPath">configuration value.</param>
        /// <returns>app_data directory.</returns>
        private string GetApplicationDataPath(string applicationDataPath)
        {
            if (string.IsNullOrEmpty(applicationDataPath))
            {
                // Get the app_data path.
                string dataPath = HttpContext.Current.Server.MapPath("~/App_Data");

                // Fixed a issue with gathering the app_data path in WS application mode.
                if (!string.IsNullOrEmpty(dataPath) && dataPath.ToLower().Contains(@"\ws\"))
                {
                    // Same "\ws\" removal as for the web.config path, so the logs share the parent
                    // App_Data. Example: "C:\Site\WS\App_Data" becomes "c:\site\app_data".
                    dataPath = dataPath.ToLower().Replace(@"\ws\", "\\");
                }

                return dataPath;
            }

            // A value starting with "/" is read as a virtual path and mapped; any other non-empty
            // value is used as a physical path unchanged.
            if (applicationDataPath.StartsWith("/"))
            {
                return HttpContext.Current.Server.MapPath(applicationDataPath);
            }

            return applicationDataPath;
        }

        /// <summary>
        /// Retrieves the app_data directory for console application mode.
        /// </summary>
        /// <param name="webConfigPath">current process web.config location.</param>
        /// <param name="applicationDataPath">configuration value.</param>
        /// <returns>app_data directory.</returns>
        private string GetApplicationDataPath(string webConfigPath, string applicationDataPath)
        {
            if (string.IsNullOrEmpty(applicationDataPath))
            {
                // webConfigPath must not be null here; in console mode it always comes from a
                // Configuration.FilePath.
                if (webConfigPath.ToLower().EndsWith(@"ws\web.config"))
                {
                    // The "ws\web.config" tail is dropped so App_Data resolves beside the parent
                    // folder; the result is lower-cased and "/" becomes "\". Example:
                    // "C:\Site\WS\web.config" gives "c:\site\app_data"-style "c:\site\App_Data".
                    return webConfigPath.ToLower().Replace(@"ws\web.config", string.Empty).Replace("/", "\\") + "App_Data";
                }

                // Strips "web.config" and appends App_Data, so webConfigPath must end in a
                // separator before the file name. Example: "C:\Site\Web.config" gives
                // "c:\site\App_Data". The whole path is lower-cased first, and "web.config" is
                // removed wherever it appears, not only at the end.
                return webConfigPath.ToLower().Replace("web.config", string.Empty).Replace("/", "\\") + "App_Data";
            }

            return applicationDataPath;
        }
    }
}
