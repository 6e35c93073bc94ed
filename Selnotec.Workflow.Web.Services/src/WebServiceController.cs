/*
 * Reads a workflow configuration file, turns it into a Settings object and copies its database
 * sources, distributed-source flags, portal URL and current user identity into this controller's
 * properties. The configuration comes from an explicit path, from the running web application's
 * root config, or from a path named in the WebConfigPath app setting. The properties are set only
 * inside LoadSettings, so it must run before they are read. Loading fails with an exception unless
 * the current identity is found, active and not archived. IsAllowedUser works on its own, checking
 * a username against a comma-separated list in the app settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Selnotec.My.Configuration;
using Selnotec.My.Collections;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using System.Web.Services.Protocols;
using System.Web.Configuration;

namespace Selnotec.Workflow.Web.Services
{
    public class WebServiceController : AbstractWebServiceController
    {
        public string DalviVioConnectionString { get; private set; }

        public string DalviVioProviderName { get; private set; }

        public KeyedList DalviVioConnectionStrings { get; private set; }

        public KeyedList DalviVioProviderNames { get; private set; }

        public string WorkflowEngineUrl { get; private set; }

        public string CurrentIdentityFullUsername { get; private set; }

        public string CurrentIdentityUsername { get; private set; }

        public IEnumerator ApplicationSecurityRemoveDomainPrefix { get; private set; }

        public string PortalPortletXslUrl { get; } = "";

        public bool ApplicationEnableDistributedDatabaseSource { get; private set; }

        public int ApplicationDistributedDatabaseSourceMode { get; private set; }

        public bool ApplicationEnableDistributedDatabaseSourceWebServiceApi
        {
            get
            {
                // The mode is a bit mask: a mode of 4097 gives 4097 & 4096 = 4096, which is
                // greater than 0, so the result is true when the feature is enabled; a mode of 1
                // gives 0, so the result is false.
                return ApplicationEnableDistributedDatabaseSource && ((ApplicationDistributedDatabaseSourceMode & ((int)DistributedDatabaseSourceModeList.WebServiceApi)) > 0);
            }
        }

        public Settings LoadSettings()
        {
            // Passing nulls makes the overload choose the configuration source from the runtime,
            // not from an explicit path.
            return this.LoadSettings(null, null);
        }

        public override Settings LoadSettings(string applicationConfigFilePath, string applicationDataPath)
        {
            System.Configuration.Configuration m_webConfig;
            // Counts as a web runtime only when HttpContext.Current is not null.
            bool isWebAppRuntime = IsWebAppRuntime();

            if (!string.IsNullOrEmpty(applicationConfigFilePath))
            {
                m_webConfig = Selnotec.My.Configuration.Configuration.GetWebConfiguration(applicationConfigFilePath);
            }
            else
            {
                // Inside a web application the root configuration "~" is opened; outside one, the
                // file path is read from the WebConfigPath app setting.
                m_webConfig = isWebAppRuntime ? WebConfigurationManager.OpenWebConfiguration("~") : Selnotec.My.Configuration.Configuration.GetWebConfiguration(ConfigurationManager.AppSettings["WebConfigPath"]);
            }

            Settings settings = new Settings(m_webConfig);

            // Both lists are created anew on each call, so entries from an earlier load are
            // dropped.
            DalviVioConnectionStrings = new KeyedList();
            DalviVioProviderNames = new KeyedList();

            DalviVioProviderName = settings.DatabaseProviderName;
            DalviVioConnectionString = settings.DatabaseConnectionString;

            // The two fixed keys are filled from Settings before any other connection string is
            // added.
            DalviVioProviderNames.Add("MainDbSource", settings.DatabaseProviderName);
            DalviVioConnectionStrings.Add("MainDbSource", settings.DatabaseConnectionString);
            DalviVioProviderNames.Add("ReadonlyDbSource", settings.ReadOnlyDatabaseProviderName);
            DalviVioConnectionStrings.Add("ReadonlyDbSource", settings.ReadOnlyDatabaseConnectionString);


            // In a web runtime the entries come from ConfigurationManager.ConnectionStrings
            // instead of the opened configuration.
            foreach (ConnectionStringSettings connectionString in GetConnectionStrings(isWebAppRuntime, m_webConfig))
            {
                string name = connectionString.Name;
                // Reserved names are skipped so the fixed entries are not added twice:
                // "mainDbSource" and "ReadonlyDbSource2" are both skipped, while "Reports" is
                // added.
                if (
                    name != null &&
                    !name.Equals("MainDbSource", StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith("ReadonlyDbSource", StringComparison.OrdinalIgnoreCase)
                   )
                {
                    DalviVioProviderNames.Add(name, connectionString.ProviderName);
                    DalviVioConnectionStrings.Add(name, connectionString.ConnectionString);
                }
            }

            ApplicationEnableDistributedDatabaseSource = settings.ApplicationEnableDistributedDatabaseSource;
            ApplicationDistributedDatabaseSourceMode = settings.ApplicationDistributedDatabaseSourceMode;

            WorkflowEngineUrl = settings.PortalUrl;

            // An empty web identity falls back to the impersonation username configured in
            // Settings.
            CurrentIdentityFullUsername = isWebAppRuntime ? HttpContext.Current.User.Identity.Name : settings.EngineServiceImpersonificationUsername;

            if (string.IsNullOrEmpty(CurrentIdentityFullUsername))
            {
                CurrentIdentityFullUsername = settings.EngineServiceImpersonificationUsername;
            }

            // For example "CORP\svc1" becomes "svc1"; a name without a backslash is kept as it is.
            CurrentIdentityUsername = (CurrentIdentityFullUsername.Contains(@"\"))
                                          ? CurrentIdentityFullUsername.Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries)[1]
                                          : CurrentIdentityFullUsername;

            ApplicationSecurityRemoveDomainPrefix = settings.ApplicationSecurityRemoveDomainPrefix;


            // The identity is looked up in the main database, using the same domain-prefix setting
            // that is exposed as a property.
            UserIdentity currentUserIdentity = new UserIdentity(CurrentIdentityFullUsername, settings.DatabaseProviderName, settings.DatabaseConnectionString, settings.ApplicationSecurityRemoveDomainPrefix);

            if (!currentUserIdentity.IsIdentified)
            {
                throw new Exception("Invalid current identity username: " + CurrentIdentityFullUsername + ".");
            }

            if (currentUserIdentity.Active == false || currentUserIdentity.Archived == true)
            {
                // Raised as a SOAP client fault, so a web service caller receives a fault
                // response.
                throw new SoapException("The connected user cannot be set as inactive or be archived to access the web services.", SoapException.ClientFaultCode);
            }
            return settings;
        }

        /// <summary>
        /// Determines whether [is allowed user] [the specified username].
        /// </summary>
        /// <param name="username">The username.</param>
        /// <returns>
        /// 	<c>true</c> if [is allowed user] [the specified username]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsAllowedUser(string username, string configName)
        {
            // A missing key means there is no restriction, so every user is allowed.
            if (ConfigurationManager.AppSettings[configName] == null)
            {
                return true;
            }

            // For example " svc1, CORP\svc2" becomes ["svc1", "corp\svc2"] after the split, trim
            // and lowercase steps.
            List<string> allowedUsers = new List<string>(ConfigurationManager.AppSettings[configName].Split(','));

            allowedUsers = allowedUsers.ConvertAll(
                delegate (string configUser)
                {
                    return configUser.Trim().ToLower();
                }
            );

            // The full name, including any domain prefix, is compared first.
            if (allowedUsers.Contains(username.ToLower()))
            {
                // user is on list as present
                return true;
            }


            // IndexOf returns -1 when there is no backslash, so Substring(0) keeps the whole name;
            // "CORP\svc1" becomes "svc1".
            string userWithoutDomain = username.Substring((username.IndexOf(@"\", StringComparison.Ordinal) + 1));

            return allowedUsers.Contains(userWithoutDomain.ToLower());
        }

        private static bool IsWebAppRuntime()
        {
            var context = HttpContext.Current;
            return context != null;
        }

        private static ConnectionStringSettingsCollection GetConnectionStrings(bool useConfigurationManager, System.Configuration.Configuration configuration)
        {
            // This uses the same source choice that LoadSettings applies to the connection
            // strings.
            return !useConfigurationManager ? configuration.ConnectionStrings.ConnectionStrings : ConfigurationManager.ConnectionStrings;
        }

        private enum DistributedDatabaseSourceModeList
        {
            /// <summary>
            /// 4096 is the single bit that ApplicationEnableDistributedDatabaseSourceWebServiceApi
            /// tests in the mode.
            /// </summary>
            WebServiceApi = 4096,
        }
    }
}
