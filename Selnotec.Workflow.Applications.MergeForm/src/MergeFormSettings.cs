/*
 * Resolves where the merge step reads its configuration and where it writes temp and log files,
 * then ensures both folders exist. LoadSettings picks a configuration source: an explicit file,
 * the web application's own configuration, or a file named by the Selnotec_ConfigFile app setting.
 * It then derives a data root and reads TempFileLifeSpan and LogLevel. The ConfigurationValueLoad
 * overloads share one string lookup that returns null for a missing key, and the typed overloads
 * turn null or unparsable text into the caller's default. Whether HttpContext.Current is set
 * decides both where values are looked up and how folders are mapped.
 */
using System;

namespace Selnotec.Workflow.Applications.MergeForm
{
    public class MergeFormSettings
    {
        
        /// <summary>
        /// Used when TempFileLifeSpan is missing or not a number; the log level default works the
        /// same way for LogLevel.
        /// </summary>
        internal const double C_DEFAULT_TEMP_FILE_LIFESPAN = 1; // in hours
        internal const int C_DEFAULT_LOW_LEVEL_LOG = 0; // low verbosity as default
                
        internal string mcTempFilesPath;
        internal string mcLogFilesPath;
        internal double mnTempFileLifeSpan = C_DEFAULT_TEMP_FILE_LIFESPAN;
        internal int mnLogLevel;
          
        /// <summary>
        /// Either argument may be null or empty, and LoadSettings then derives it from
        /// configuration. CreateDirectory also creates missing parents, so a new data root gets
        /// Temp and Logs on first use.
        /// </summary>
        public MergeFormSettings(string applicationConfigFilePath, string applicationDataPath)
        {
            
            LoadSettings(applicationConfigFilePath, applicationDataPath);

            // verify if the folders exist for temp files...            
            if (System.IO.Directory.Exists(mcTempFilesPath) == false)
            {
                System.IO.Directory.CreateDirectory(TempFilesPath);
            }

            // verify if the folders exist for log files...            
            if (System.IO.Directory.Exists(mcLogFilesPath) == false)
            {
                System.IO.Directory.CreateDirectory(LogFilesPath);
            }
        }

        public string TempFilesPath
        {
            get
            {
                return mcTempFilesPath;
            }
        }

        public double TempFilesLifeSpan
        {
            get
            {
                return this.mnTempFileLifeSpan;
            }
        }

        public string LogFilesPath
        {
            get
            {
                return mcLogFilesPath;
            }
        }

        public int LogLevel
        {
            get
            {
                return this.mnLogLevel;
            }
        }

        private void LoadSettings(string applicationConfigFilePath, string applicationDataPath)
        {
            
            // get the origin of the application...
            bool lbWebApplication = IsWebApplication();
            
            // get the file path for the configuration...
            System.Configuration.Configuration loHostApplicationConfigFile = null;
            string lsConfigSource = null;
            string lsDataPath = null;
            // An explicit file path wins for web and desktop hosts alike.
            if (string.IsNullOrEmpty(applicationConfigFilePath) == false)
            {
                loHostApplicationConfigFile = OpenLocalConfigurationFile(applicationConfigFilePath);
                lsConfigSource = loHostApplicationConfigFile.FilePath;
            }
            else
            {
                if (lbWebApplication == true)
                {
                    loHostApplicationConfigFile = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
                    // When the path contains applicationmanager in any case, the whole path is
                    // lowered and that word removed; otherwise the path is kept unchanged.
                    lsConfigSource = loHostApplicationConfigFile.FilePath.ToLower().Contains("applicationmanager") ? loHostApplicationConfigFile.FilePath.ToLower().Replace("applicationmanager","") : loHostApplicationConfigFile.FilePath;
                }
                else // assuming it is a desktop application...
                {
                    // A desktop host has to name its config file in the Selnotec_ConfigFile app
                    // setting.
                    loHostApplicationConfigFile = OpenLocalConfigurationFile(System.Configuration.ConfigurationManager.AppSettings["Selnotec_ConfigFile"]);
                    lsConfigSource = loHostApplicationConfigFile.FilePath;
                }
            }

            // get the data path from the configuration, deduced from the application config if none sent in argument
            if (string.IsNullOrEmpty(applicationDataPath) == false)
            {
                lsDataPath = applicationDataPath;
            }
            else
            {
                if (lbWebApplication == true)
                {
                    // An empty SyncFolderPath means the site root, and a value starting with ~ is
                    // mapped to disk.
                    lsDataPath = CleanupFolder(ConfigurationValueLoad(lbWebApplication, loHostApplicationConfigFile, "SyncFolderPath"));
                }
                else // assuming it is a desktop application...
                {
                    // An empty SyncFolderPath derives the root from the config file's folder:
                    // C:\App\bin\Debug\app.config gives c:\app\ServerSync\. A set value is used
                    // unchanged.
                    lsDataPath = CleanupFolder(System.IO.Path.GetDirectoryName(lsConfigSource).TrimEnd('\\') + @"\", ConfigurationValueLoad(lbWebApplication, loHostApplicationConfigFile, "SyncFolderPath"));
                }
            }

            // No separator is added: a root of C:\Data\ gives C:\Data\Temp, while C:\Data gives
            // C:\DataTemp.
            mcTempFilesPath = lsDataPath + "Temp";
            mcLogFilesPath = lsDataPath + "Logs";

            // The default's type picks the overload: the double constant selects double parsing,
            // the int constant int parsing.
            mnTempFileLifeSpan = ConfigurationValueLoad(lbWebApplication, loHostApplicationConfigFile, "TempFileLifeSpan", C_DEFAULT_TEMP_FILE_LIFESPAN);
            mnLogLevel = ConfigurationValueLoad(lbWebApplication, loHostApplicationConfigFile, "LogLevel", C_DEFAULT_LOW_LEVEL_LOG);
        }

        private bool IsWebApplication()
        {
            // HttpContext.Current is set only on a thread serving an ASP.NET request, so any other
            // caller is treated as a desktop host.
            return System.Web.HttpContext.Current != null;
        }

        /// <summary>
        /// Maps the file's folder as a virtual directory whose configuration file name is the given
        /// file name, so a file with any name opens through the web configuration API; a relative
        /// path resolves against the current directory.
        /// </summary>
        private System.Configuration.Configuration OpenLocalConfigurationFile(string psFilePath)
        {
            System.IO.FileInfo loConfigFileInfo = new System.IO.FileInfo(psFilePath);
            System.Web.Configuration.VirtualDirectoryMapping loVirtualDirectoryMapping = new System.Web.Configuration.VirtualDirectoryMapping(loConfigFileInfo.DirectoryName, true, loConfigFileInfo.Name);
            System.Web.Configuration.WebConfigurationFileMap loConfigFileMap = new System.Web.Configuration.WebConfigurationFileMap();
            loConfigFileMap.VirtualDirectories.Add ("/SM_CFG_FILE", loVirtualDirectoryMapping);
            return System.Web.Configuration.WebConfigurationManager.OpenMappedWebConfiguration(loConfigFileMap, "/SM_CFG_FILE");
        }

        private string ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey)
        {
            return ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey, null);
        }

        /// <summary>
        /// Web hosts read the running application's own app settings, not the passed configuration
        /// object, even when an explicit file was opened. Desktop hosts read the passed file. A
        /// missing key returns the default, which the three-argument form sets to null.
        /// </summary>
        private string ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey, string psDefaultValue)
        {
            if (pbWebApplication == true)
            {
                if (System.Configuration.ConfigurationManager.AppSettings[psKey] == null)
                {
                    return psDefaultValue;    
                } 
                else
                {
                    return System.Configuration.ConfigurationManager.AppSettings[psKey];    
                }
                
            }
            else
            {
                if (poHostApplicationConfigFile.AppSettings.Settings[psKey] == null)
                {
                    return psDefaultValue;
                }
                else
                {
                    return poHostApplicationConfigFile.AppSettings.Settings[psKey].Value;
                }
            }
        }

        private bool ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey, bool pbDefaultValue)
        {

            // Only TRUE in any case gives true; any other present value, such as yes or 1, gives
            // false.
            if (ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey) == null)
            {
                return pbDefaultValue;
            }
            else
            {
                return ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey).ToUpper() == "TRUE" ? true : false;
            }
            
        }

        private int ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey, int pnDefaultValue)
        {
            // int.TryParse accepts surrounding whitespace and a sign but no decimals, so 2.5 falls
            // back to the default.
            if (ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey) == null)
            {
                return pnDefaultValue;
            }
            else
            {
                int loHackTryParse = 0;
                
                if (!int.TryParse(ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey), out loHackTryParse))
                {
                    return pnDefaultValue;
                }
                else
                {
                    return loHackTryParse;
                }
            }
        }

        private double ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey, double pnDefaultValue)
        {
            // double.TryParse uses the current culture's number format, so whether 1.5 parses
            // depends on the host's decimal separator; a failure returns the default.
            if (ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey) == null)
            {
                return pnDefaultValue;
            }
            else
            {
                double loHackTryParse = 0.0;
                
                if (!double.TryParse(ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey), out loHackTryParse))
                {
                    return pnDefaultValue;
                }
                else
                {
                    return loHackTryParse;
                }
            }
        }

        /// <summary>
        /// A value containing a colon is parsed as a TimeSpan, and anything else as a number of
        /// hours. Both 01:30:00 and 1.5 give ninety minutes, and unparsable text gives the default.
        /// </summary>
        private TimeSpan ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile, string psKey, TimeSpan pnDefaultValue)
        {
            if (ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey) == null)
            {
                return pnDefaultValue;
            }
            else
            {
                // it may be in a timespan or an integer representing the number of hours...
                if (ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey).Contains(":") == true)
                {
                    // it's a timespan
                    TimeSpan loHackTryParse = new TimeSpan(0, 0, 0);
                    if (!TimeSpan.TryParse(ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey), out loHackTryParse))
                    {
                        return pnDefaultValue;
                    }
                    else
                    {
                        return loHackTryParse;
                    }
                } 
                else
                {
                    // it's a double (to be converted...
                    double loHackTryParse = 0.0;
                    if (!double.TryParse(ConfigurationValueLoad(pbWebApplication, poHostApplicationConfigFile, psKey), out loHackTryParse))
                    {
                        return pnDefaultValue;
                    }
                    else
                    {
                        return TimeSpan.FromHours(loHackTryParse);
                    }
                }
                
            }
        }

        /// <summary>
        /// Takes connection strings from the same source as the string lookup: the application's
        /// own for web hosts, the loaded file's otherwise.
        /// </summary>
        private System.Configuration.ConnectionStringSettingsCollection ConfigurationValueLoad(bool pbWebApplication, System.Configuration.Configuration poHostApplicationConfigFile)
        {
            if (pbWebApplication == true)
            {
                return System.Configuration.ConfigurationManager.ConnectionStrings;
            }
            else
            {
                return poHostApplicationConfigFile.ConnectionStrings.ConnectionStrings;
            }
        }

        /// <summary>
        /// The empty and ~ cases need HttpContext.Current, which is set because only the web branch
        /// calls this overload. An empty value maps the site root, a ~ path is mapped to disk, and
        /// any other value is returned as is.
        /// </summary>
        private string CleanupFolder(string psPath)
        {
            if (string.IsNullOrEmpty(psPath))
            {
                string lsPath = System.Web.HttpContext.Current.Server.MapPath("~");
                
                // change the virtual directory name from the debug version
                if (!string.IsNullOrEmpty(lsPath) && lsPath.ToLower().Contains("applicationmanager"))
                {
                    lsPath = lsPath.ToLower().Replace("applicationmanager", "");
                }

                return lsPath;
            }
            else if (psPath.StartsWith("~"))
            {
                return System.Web.HttpContext.Current.Server.MapPath(psPath);
            }
            else
            {
                return psPath;
            }
        }

        /// <summary>
        /// A set subfolder is returned untouched. Otherwise the root is lowered, bin\debug\ is
        /// stripped when it ends the path or else every bin\ is removed, any ~ is dropped and
        /// ServerSync\ is appended: d:\svc\bin\ gives d:\svc\ServerSync\.
        /// </summary>
        private string CleanupFolder(string psSyncRootFolder, string psSyncSubFolder)
        {
            if (string.IsNullOrEmpty(psSyncSubFolder))
            {
                if (psSyncRootFolder.ToLower().EndsWith(@"bin\debug\"))
                {
                    return psSyncRootFolder.ToLower().Replace(@"bin\debug\", string.Empty).Replace("~", "") + @"ServerSync\";
                }
                else
                {
                    return psSyncRootFolder.ToLower().Replace(@"bin\", string.Empty).Replace("~", "") + @"ServerSync\";
                }
            }
            else
            {
                return psSyncSubFolder;
            }
        }
    }
}
