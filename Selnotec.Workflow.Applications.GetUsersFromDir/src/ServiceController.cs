using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Configuration;

namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
  /// <summary>
  /// The class that manages the web config file.
  /// </summary>
  public class ServiceController
  {

    #region " Public methods "

    /// <summary>
    /// Loads the configuration for the service.
    /// </summary>
    /// <param name="applicationConfigFilePath">The application config file path or empty if no specific one must be used.</param>
    /// <param name="applicationDataPath">The application data path (where the XML config file is saved).</param>
    public static void LoadConfiguration(string applicationConfigFilePath, string applicationDataPath)
    {
      // The configuration source is picked in this order: an explicit file path, then the web root
      // configuration inside a request, then the file named by the process's own "ConfigFilePath"
      // setting.
      bool inHttpContext = IsInHttpContext();
      Configuration conf = null;
      string configFilePath = null;

      if (!string.IsNullOrEmpty(applicationConfigFilePath))
      {
        conf = GetConfigurationForFilePath(applicationConfigFilePath);
        configFilePath = conf.FilePath;
      }
      else if (inHttpContext)
      {
        conf = WebConfigurationManager.OpenWebConfiguration(CONFIG_ROOT_PATH);
        //NOTE: "*.exe.config" is returned when invoked from a situation where there 
        //are multiple client.config with the same file name (e.g. multi-AD)
        configFilePath = conf.FilePath.ToLower().Contains(EXE_CONFIG) ? conf.FilePath.ToLower().Replace(EXE_CONFIG, @"\") : conf.FilePath;
      }
      else
      {
        // If "ConfigFilePath" is missing, AppSettings returns null and the FileInfo constructor
        // throws ArgumentNullException.
        conf = GetConfigurationForFilePath(ConfigurationManager.AppSettings[CONFIG_FILE_PATH]);
        configFilePath = conf.FilePath;
      }

      // The service folder setting is read only when the caller gives no data path.
      if (string.IsNullOrEmpty(applicationDataPath))
      {
        if (inHttpContext)
        {
          CheckHttpContextPath(GetFileAppSetting(inHttpContext, conf, GetUsersFromDirConfigKey.ServiceConfigFolder));
        }
        else
        {
          CheckFileConfigString(configFilePath, GetFileAppSetting(inHttpContext, conf, GetUsersFromDirConfigKey.ServiceConfigFolder));
        }
      }

      // Falls back to 100 when the key is missing or is not an integer.
      maxResultNb = GetIntAppSetting(inHttpContext, conf, GetUsersFromDirConfigKey.MaxUsersNb, 100);
      // The collection indexer returns null for an unknown name, so a missing connection string
      // entry throws NullReferenceException here.
      databaseProviderName = GetConnectionStringSettingsCollection(inHttpContext, conf)[GetUsersFromDirConfigKey.WGConnectionStringName].ProviderName;
      databaseConnectionString = GetConnectionStringSettingsCollection(inHttpContext, conf)[GetUsersFromDirConfigKey.WGConnectionStringName].ConnectionString;

    }
    #endregion

    /// <summary>
    /// Gets the number max of results in queries.
    /// </summary>
    public static int MaxResultNb
    {
      // Holds 0 until LoadConfiguration runs, and each call replaces it.
      get
      {
        return maxResultNb;
      }
    }

    /// <summary>
    /// Gets the database provider name.
    /// </summary>
    public static string DatabaseProviderName
    {
      // Null until LoadConfiguration runs.
      get
      {
        return databaseProviderName;
      }
    }

    /// <summary>
    /// Gets the database connection string.
    /// </summary>
    public static string DatabaseConnectionString
    {
      // Null until LoadConfiguration runs.
      get
      {
        return databaseConnectionString;
      }
    }

    #region " Private methods "

    #region " Common "

    /// <summary>
    /// Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).
    /// </summary>
    /// <returns>Returns TRUE if the service is in an HTTP context.</returns>
    private static bool IsInHttpContext()
    {
      // Current is null outside a request thread, for example in an EXE or a WCF host without
      // ASP.NET compatibility.
      return HttpContext.Current != null;
    }

    #endregion

    #region " OPEN CONFIGURATION "

    /// <summary>
    /// Gets the configuration for a specified path.
    /// </summary>
    /// <param name="applicationConfigFilePath">The application config file path.</param>
    /// <returns>Returns the configuration object corresponding to the file path.</returns>
    private static Configuration GetConfigurationForFilePath(string applicationConfigFilePath)
    {
      FileInfo localConfigFile = new FileInfo(applicationConfigFilePath);
      // Maps the file's folder as the virtual root, with the file's own name as its configuration
      // file, so any file name can be opened as a root web configuration.
      VirtualDirectoryMapping virtualDirMap = new VirtualDirectoryMapping(localConfigFile.DirectoryName, true, localConfigFile.Name);
      WebConfigurationFileMap webConfigMap = new WebConfigurationFileMap();
      webConfigMap.VirtualDirectories.Add("/", virtualDirMap);
      return WebConfigurationManager.OpenMappedWebConfiguration(webConfigMap, "/");
    }

    #endregion

    #region " Config files "

    /// <summary>
    /// Gets the application setting string value.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <param name="key">The application setting key to get.</param>
    /// <returns>Returns the application setting string value corresponding to the key parameter.</returns>
    private static string GetFileAppSetting(bool inHttpContext, Configuration conf, string key)
    {
      return GetFileAppSetting(inHttpContext, conf, key, null);
    }
    
    /// <summary>
    /// Gets the application setting string value.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <param name="key">The application setting key to get.</param>
    /// <param name="defaultValue">The default value if the key is not found.</param>
    /// <returns>Returns the application setting string value corresponding to the key parameter.</returns>
    private static string GetFileAppSetting(bool inHttpContext, Configuration conf, string key, string defaultValue)
    {
      // In an HTTP context the conf argument is ignored and the process-wide appSettings are read
      // instead. The default applies only to an absent key, and an empty value is returned as
      // empty.
      if (inHttpContext)
      {
        if (ConfigurationManager.AppSettings[key] == null)
        {
          return defaultValue;
        }
        else
        {
          return ConfigurationManager.AppSettings[key];
        }
      }
      else
      {
        if (conf.AppSettings.Settings[key] == null)
        {
          return defaultValue;
        }
        else
        {
          return conf.AppSettings.Settings[key].Value;
        }
      }
    }

    /// <summary>
    /// Gets the application setting boolean value.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <param name="key">The application setting key to get.</param>
    /// <param name="defaultValue">The default value if the key is not found.</param>
    /// <returns>Returns the application setting boolean value corresponding to the key parameter.</returns>
    private static bool GetBoolAppSetting(bool inHttpContext, Configuration conf, string key, bool defaultValue)
    {
      if (GetFileAppSetting(inHttpContext, conf, key) == null)
      {
        return defaultValue;
      }
      else
      {
        // Only "Y" or "y" gives true. Any other present value, including "true", gives false.
        return GetFileAppSetting(inHttpContext, conf, key).ToUpper() == "Y";
      }
    }

    /// <summary>
    /// Gets the application setting integer value.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <param name="key">The application setting key to get.</param>
    /// <param name="defaultValue">The default value if the key is not found.</param>
    /// <returns>Returns the application setting integer value corresponding to the key parameter.</returns>
    private static int GetIntAppSetting(bool inHttpContext, Configuration conf, string key, int defaultValue)
    {
      if (GetFileAppSetting(inHttpContext, conf, key) == null)
      {
        return defaultValue;
      }
      else
      {
        int iResult = 0;

        // An unparsable value also falls back to the default rather than throwing.
        if (!int.TryParse(GetFileAppSetting(inHttpContext, conf, key), out iResult))
        {
          return defaultValue;
        }
        return iResult;
      }
    }

    /// <summary>
    /// Gets the application setting time span value.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <param name="key">The application setting key to get.</param>
    /// <param name="defaultValue">The default value if the key is not found.</param>
    /// <returns>Returns the application setting time span value corresponding to the key parameter.</returns>
    private static TimeSpan GetTimeSpanAppSetting(bool inHttpContext, Configuration conf, string key, TimeSpan defaultValue)
    {
      if (GetFileAppSetting(inHttpContext, conf, key) == null)
      {
        return defaultValue;
      }

      TimeSpan ts;
      // Values with ":" are parsed as a TimeSpan ("01:30" is 90 minutes). Other values are hours
      // in the current culture's number format, so "1.5" is also 90 minutes.
      if (GetFileAppSetting(inHttpContext, conf, key).Contains(":"))
      {
        ts = new TimeSpan(0, 0, 0);
        if (!TimeSpan.TryParse(GetFileAppSetting(inHttpContext, conf, key), out ts))
        {
          return defaultValue;
        }
        return ts;
      }
      double dHours = 0;
      if (!double.TryParse(GetFileAppSetting(inHttpContext, conf, key), out dHours))
      {
        return defaultValue;
      }
      return TimeSpan.FromHours(dHours);
    }

    /// <summary>
    /// Gets the connection strings collection.
    /// </summary>
    /// <param name="inHttpContext">Checks if the service is in an HTTP context (ASMX for example) or not (EXE or WCF for example).</param>
    /// <param name="conf">The client configuration object. Not used in HTTP context.</param>
    /// <returns>Returns the connection strings collection.</returns>
    private static ConnectionStringSettingsCollection GetConnectionStringSettingsCollection(bool inHttpContext, Configuration conf)
    {
      // Uses the same split as GetFileAppSetting, so settings and connection strings always come
      // from the same source.
      if (inHttpContext)
      {
        return ConfigurationManager.ConnectionStrings;
      }
      return conf.ConnectionStrings.ConnectionStrings;
    }

    #endregion

    /// <summary>
    /// Checks if the path is an HTTP context path.
    /// </summary>
    /// <param name="dataPath">The data path.</param>
    /// <returns>Return the absolute HTTP context corresponding to the path parameter.</returns>
    private static string CheckHttpContextPath(string dataPath)
    {
      // An empty setting falls back to the physical application root. A ".exe.config" in that path
      // is replaced by "\" as in LoadConfiguration.
      if (String.IsNullOrEmpty(dataPath))
      {
        string sRes = HttpContext.Current.Server.MapPath("~/");

        if (!string.IsNullOrEmpty(sRes) && sRes.ToLower().Contains(EXE_CONFIG))
        {
          sRes = sRes.ToLower().Replace(EXE_CONFIG, @"\");
        }
        return sRes;
      }

      // A leading "/" marks a virtual path, which is mapped to a physical one. Any other value is
      // returned as written.
      if (dataPath.StartsWith("/"))
      {
        return HttpContext.Current.Server.MapPath(dataPath);
      }

      return dataPath;
    }

    /// <summary>
    /// Checks if the configuration app setting exists.
    /// </summary>
    /// <param name="configFilePath">The config file path (not the config string).</param>
    /// <param name="configString">The config string.</param>
    /// <returns>Returns the config string value.</returns>
    private static string CheckFileConfigString(string configFilePath, string configString)
    {
      if (String.IsNullOrEmpty(configString))
      {
        // ".exe.config" must be tested first because it also ends with ".config". Otherwise
        // "client.exe.config" would yield "client.exe_files/".
        if (configFilePath.ToLower().EndsWith(CONFIG_EXE_EXTENSION))
        {
          // For example "C:/Svc/client.exe.config" gives "c:\svc\client_files/". Replace acts on
          // every occurrence, and the result is lowercase.
          return configFilePath.ToLower().Replace(CONFIG_EXE_EXTENSION, string.Empty).Replace("/", @"\") + "_files/";
        }
        else
        {
          return configFilePath.ToLower().Replace(CONFIG_EXTENSION, string.Empty).Replace("/", @"\") + "_files/";
        }
      }
      return configString;
    }
    #endregion

    /// <summary>
    /// The number max of results in queries.
    /// </summary>
    private static int maxResultNb = 0;

    /// <summary>
    /// The database provider name.
    /// </summary>
    private static string databaseProviderName = null;

    /// <summary>
    /// The database connection string.
    /// </summary>
    private static string databaseConnectionString = null;

    /// <summary>
    /// The key for the client configuration path in "app" mode (e.g., when invoked from EXE).
    /// </summary>
    private const string CONFIG_FILE_PATH = "ConfigFilePath";

    /// <summary>
    /// The "root" path for HTTP context for the config file.
    /// </summary>
    private const string CONFIG_ROOT_PATH = "/";

    /// <summary>
    /// The config EXE file extension.
    /// </summary>
    private const string CONFIG_EXE_EXTENSION = ".exe.config";

    /// <summary>
    /// The config file extension.
    /// </summary>
    private const string CONFIG_EXTENSION = ".config";

    /// <summary>
    /// The "exe config" string.
    /// </summary>
    private const string EXE_CONFIG= ".exe.config";
  }
}
