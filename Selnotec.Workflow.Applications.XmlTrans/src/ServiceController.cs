/*
 * Holds process-wide XmlTrans settings in static fields and writes trace log entries.
 * LoadConfiguration picks a configuration source, resolves the data folder and fills the file
 * path, log path and two flags; until it runs, TraceMode is false and WriteLog does nothing. Every
 * typed GetSetting overload reads through the string overload, which inside a web request reads
 * the site's app settings and otherwise the opened configuration object.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Configuration;
namespace Selnotec.Workflow.Applications.XmlTrans
{
	public class ServiceController
	{
		internal const string SERVICE_DEFAULT_DATA_PATH = "\\Files\\" + "XmlTrans";

		internal const string SERVICE_DEFAULT_LOG_PATH = "\\LogFiles\\" + "XmlTrans";

		internal static string _ApplicationFilesPath;

		internal static string _LogPath;

		internal static bool _PreviousFilesCleanUp;

		internal static bool _TraceMode;

		public static string ApplicationFilesPath
		{
			get
			{
				return _ApplicationFilesPath;
			}
		}

		public static string LogPath
		{
			get
			{
				return _LogPath;
			}
		}

		public static bool PreviousFilesCleanUp
		{
			get
			{
				return _PreviousFilesCleanUp;
			}
		}

		public static bool TraceMode
		{
			get
			{
				return _TraceMode;
			}
		}

		public static void LoadConfiguration(string applicationConfigFilePath, string applicationDataPath)
		{
			// A current HttpContext is taken to mean the code runs inside a web request.
			bool flag = IsInternetApplication();
			Configuration configuration = null;
			string text = null;
			string text2 = null;
			if (!string.IsNullOrEmpty(applicationConfigFilePath))
			{
				configuration = OpenConfigurationFile(applicationConfigFilePath);
				text = configuration.FilePath;
			}
			else if (flag)
			{
				configuration = WebConfigurationManager.OpenWebConfiguration("/" + "" + "");
				text = ((configuration.FilePath.ToLower().Contains("/bin")) ? configuration.FilePath.ToLower().Replace("/bin", "\\") : configuration.FilePath);
			}
			else
			{
				// Outside a web request and with no explicit path, the config file location must
				// come from the WorkflowEvolutionWebConfigPath app setting of the hosting process.
				configuration = OpenConfigurationFile(ConfigurationManager.AppSettings["WorkflowEvolutionWebConfigPath"]);
				text = configuration.FilePath;
			}
			// The data folder comes from the explicit argument first, then the site setting mapped
			// through GetDataPath, then the configured value or the App_Data folder beside the
			// config file.
			if (!string.IsNullOrEmpty(applicationDataPath))
			{
				text2 = applicationDataPath;
			}
			else if (flag)
			{
				text2 = GetDataPath(GetSetting(isInternetApplication: true, configuration, "ApplicationDataPath"));
			}
			else
			{
				text2 = GetSetting(flag, configuration, "ApplicationDataPath");
				if (string.IsNullOrEmpty(text2))
				{
					text2 = Path.Combine(Path.GetDirectoryName(text), "App_Data");
				}
			}
			// Example: a data folder C:\Data gives C:\Data\Files\XmlTrans and
			// C:\Data\LogFiles\XmlTrans.
			_ApplicationFilesPath = text2 + "\\Files\\XmlTrans";
			_LogPath = text2 + "\\LogFiles\\XmlTrans";
			_PreviousFilesCleanUp = GetSetting(flag, configuration, "PreviousFilesCleanUp", defaultValue: false);
			_TraceMode = GetSetting(flag, configuration, "TraceMode", defaultValue: false);
		}

		public static void WriteLog(string newLogEntry)
		{
			string text = null;
			if (!_TraceMode)
			{
				return;
			}
			try
			{
				DateTime now = DateTime.Now.ToUniversalTime();
				// One log file per UTC day, named yyyyMMdd with no extension, directly under the
				// log folder.
				text = _LogPath + "\\" + string.Format("{0}{1}{2}", now.Year.ToString("0000"), now.Month.ToString("00"), now.Day.ToString("00"));
				if (!Directory.Exists(LogPath))
				{
					Directory.CreateDirectory(LogPath);
				}
				if (!File.Exists(text))
				{
					// Creates the empty file and closes the returned writer at once so no handle
					// stays open.
					File.CreateText(text).Close();
				}
			}
			catch (Exception ex)
			{
				// A failure creating the folder or file is rethrown with the resource message
				// prefixed.
				throw new Exception(Resources.WriteLogError + ex.Message);
			}
			int num = 0;
			// Up to three write attempts with a 100 ms pause after each failure; the third failure
			// is rethrown.
			while (true)
			{
				if (num >= 3)
				{
					break;
				}
				try
				{
					// Any element whose tag name contains password, in any case, is removed
					// together with its content before writing, so <UserPassword>x</UserPassword>
					// disappears entirely.
					Selnotec.My.Logs.LogsHelper.LogFile.WriteLogEntry(text, Regex.Replace(newLogEntry, "(<[^<>]*password[^<>]*>)([^<>]*)([^<>]*</[^<>]*password[^<>]*>)", string.Empty, RegexOptions.IgnoreCase));
					break;
				}
				catch (Exception ex2)
				{
					num++;
					Thread.Sleep(100);
					if (num == 3)
					{
						throw new Exception(Resources.WriteLogError + ex2.Message);
					}
				}
			}
		}

		private static bool IsInternetApplication()
		{
			return HttpContext.Current != null;
		}

		private static Configuration OpenConfigurationFile(string applicationConfigFilePath)
		{
			FileInfo fileInfo = new FileInfo(applicationConfigFilePath);
			// Maps the file's folder as the application root with the file name as its config
			// file, so a file of any name can be opened as a web configuration.
			VirtualDirectoryMapping directory = new VirtualDirectoryMapping(fileInfo.DirectoryName, isAppRoot: true, fileInfo.Name);
			return WebConfigurationManager.OpenMappedWebConfiguration(new WebConfigurationFileMap
			{
				VirtualDirectories = 
				{
					{
						"/",
						directory
					}
				}
			}, "/" + "" + "");
		}

		private static string GetSetting(bool isInternetApplication, Configuration configuration, string settingKey)
		{
			return GetSetting(isInternetApplication, configuration, settingKey, null);
		}

		private static string GetSetting(bool isInternetApplication, Configuration configuration, string settingKey, string defaultValue)
		{
			// In a web request the configuration argument is not consulted; values come from the
			// running site's app settings.
			if (isInternetApplication)
			{
				if (ConfigurationManager.AppSettings[settingKey] == null)
				{
					return defaultValue;
				}
				return ConfigurationManager.AppSettings[settingKey];
			}
			if (configuration.AppSettings.Settings[settingKey] == null)
			{
				return defaultValue;
			}
			return configuration.AppSettings.Settings[settingKey].Value;
		}

		private static bool GetSetting(bool isInternetApplication, Configuration configuration, string settingKey, bool defaultValue)
		{
			if (GetSetting(isInternetApplication, configuration, settingKey) == null)
			{
				return defaultValue;
			}
			// Only a case-insensitive TRUE counts as true; values such as yes or 1 give false.
			return GetSetting(isInternetApplication, configuration, settingKey).ToUpper() == "TRUE";
		}

		private static int GetSetting(bool isInternetApplication, Configuration configuration, string settingKey, int defaultValue)
		{
			if (GetSetting(isInternetApplication, configuration, settingKey) == null)
			{
				return defaultValue;
			}
			int result = 0;
			// Missing or unparseable values fall back to defaultValue.
			if (!int.TryParse(GetSetting(isInternetApplication, configuration, settingKey), out result))
			{
				return defaultValue;
			}
			return result;
		}

		private static TimeSpan GetSetting(bool isInternetApplication, Configuration configuration, string settingKey, TimeSpan defaultValue)
		{
			if (GetSetting(isInternetApplication, configuration, settingKey) == null)
			{
				return defaultValue;
			}
			// Values with a colon are parsed as a TimeSpan, such as 01:30; other values are read
			// as a number of hours, so 1.5 becomes 90 minutes.
			if (GetSetting(isInternetApplication, configuration, settingKey).Contains(":"))
			{
				TimeSpan result = new TimeSpan(0, 0, 0);
				if (!TimeSpan.TryParse(GetSetting(isInternetApplication, configuration, settingKey), out result))
				{
					return defaultValue;
				}
				return result;
			}
			double result2 = 0.0;
			if (!double.TryParse(GetSetting(isInternetApplication, configuration, settingKey), out result2))
			{
				return defaultValue;
			}
			return TimeSpan.FromHours(result2);
		}

		private static ConnectionStringSettingsCollection GetConnectionStringSettingsCollection(bool isInternetApplication, Configuration configuration)
		{
			if (isInternetApplication)
			{
				return ConfigurationManager.ConnectionStrings;
			}
			return configuration.ConnectionStrings.ConnectionStrings;
		}

		private static string GetDataPath(string configuredDataPath)
		{
			if (string.IsNullOrEmpty(configuredDataPath))
			{
				// With no configured path, the data folder comes from a resource path mapped
				// through the current request, which requires HttpContext.Current.
				string text = HttpContext.Current.Server.MapPath($"{DalviVio.My.Resources.Application_Paths.Data_Path}");
				if (!string.IsNullOrEmpty(text) && text.ToLower().Contains("/bin"))
				{
					text = text.ToLower().Replace("/bin", "\\");
				}
				return text;
			}
			if (configuredDataPath.StartsWith("/"))
			{
				// Paths starting with / are virtual and mapped; anything else is returned as a
				// physical path.
				return HttpContext.Current.Server.MapPath(configuredDataPath);
			}
			return configuredDataPath;
		}

		private static string GetExpectedConfigurationFilePath(string applicationUrl, string applicationConfigurationPath)
		{
			if (string.IsNullOrEmpty(applicationConfigurationPath))
			{
				if (applicationUrl.ToLower().EndsWith("xmltrans.asmx"))
				{
					// The URL is lowercased, the service file name is removed and slashes become
					// backslashes, so /app/XmlTrans.asmx gives \app\Web.config.
					return applicationUrl.ToLower().Replace("xmltrans.asmx", string.Empty).Replace("/", "\\") + "Web.config";
				}
				// Any other URL is handled the same way with wfusersecurity.asmx removed; a URL
				// ending in neither name only has its slashes converted before Web.config is
				// appended.
				return applicationUrl.ToLower().Replace("wfusersecurity.asmx", string.Empty).Replace("/", "\\") + "Web.config";
			}
			return applicationConfigurationPath;
		}
	}
}
