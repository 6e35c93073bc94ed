/*
 * Saves the general settings posted from an admin page into the web configuration and, where
 * needed, into the database, then writes a small page that reloads or closes the dialog. Save
 * reads request values through the PageController and collects app settings in a Hashtable. It may
 * replace the main and read-only connection strings, and re-encrypts stored application and
 * directory passwords when the symmetric mode or key changes. It also rewrites the authentication
 * HTTP module in system.web or system.webServer. Database changes run in a transaction that is
 * committed only after the configuration is saved. WriteLog is a separate helper that appends
 * timestamped lines to a daily file, retrying on failure.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Xml;
using System.Web.Configuration;
using System.Text;
using System.IO;
using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Directories;
using System.Collections;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// Configuration pages.
    /// </summary>
    public partial class GeneralConfigPages
    {
        /// <summary>
        /// Log timestamp format with a literal Z suffix, which matches the UTC time WriteLog
        /// formats with it, for example 2-digit month and day with a T before the time.
        /// </summary>
        private const string Iso8601Pattern = "yyyy-MM-dd'T'HH:mm:ss'Z'";


        /// <summary>
        /// Saves the general configuration settings of the admin page into the web configuration.
        /// </summary>
        /// <param name="pageController">The current PageController.</param>
        public static void Save(PageController pageController)
        {
            // Only administrators may save; anyone else gets a security error page and nothing is
            // read or written.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            // Stays null unless the license edition allows a read-only source, so the comparison
            // in the transaction only applies to those editions.
            string applicationDbConnectionString = null;

            // Built up later as a comma-separated list of directory ids when the authentication
            // module changes.
            string idDirectories = null;
            // Bit-like sum of the selected distributed database modes; stays 0 when nothing is
            // selected.
            int distributedMode = 0;
            // Set whenever the authentication module entry is added, retyped or removed; it
            // triggers the directory AUTH update after the save.
            bool isAuthenticationChanged = false;
            // True for every authentication mode other than IIS, including the external providers
            // checked further down.
            bool isWindowsAuthSettings = pageController.GetHttpParameter("AUTHENTICATION_MODE") != "IIS";
            string processAuthenticationModule = pageController.GetHttpParameter("AUTHENTICATION_MODE");
            // The value _all is kept as is; otherwise the specific prefix typed in the companion
            // field is stored.
            string removeDomainPrefixValue = pageController.GetHttpParameter("SECURITY_REMOVE_DOMAIN_PREFIX") == "_all" ? "_all" : pageController.GetHttpParameter("SECURITY_REMOVE_DOMAIN_PREFIX_VALUE");

            string httpModule = pageController.GetHttpParameter("HTTP_MODULE");
            string redirectQuery = pageController.GetHttpParameter("REDIRECT_QUERY");
            // Decides at the end whether the result page closes itself or posts back to the form.
            bool closeWindow = pageController.GetHttpParameter("CLOSE") == "Y";

            string deliveryMethod = pageController.GetHttpParameter("SMTP_DELIVERY_METHOD");
            bool savePassword = pageController.GetHttpParameter("SAVE_PASSWORD_SETTINGS") == "Y";

            /**
			 * DO NOT CHANGE THE VALUES OF THESE CONSTANTS
			 */
            const string SQLSERVERDBPROVIDER = "System.Data.SqlClient";

            // Collects every app setting to write; each key is added once, since Hashtable.Add
            // throws on a duplicate key.
            Hashtable appSettings = new Hashtable();
            // Editable copy of the web configuration; ConfigurationManager below still reads the
            // running values, which are the baseline for detecting changes.
            System.Configuration.Configuration configuration = pageController.OpenWebConfiguration();
            string currentDbProviderName = ConfigurationManager.ConnectionStrings["MainDbSource"].ProviderName;
            string currentDbConnectionString = ConfigurationManager.ConnectionStrings["MainDbSource"].ConnectionString;

            // A null license is treated like an edition without the read-only and distributed
            // database options.
            if (pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Ocean)
                {
                    // An absent read-only source counts as an empty string, so an empty posted
                    // value is not seen as a change.
                    applicationDbConnectionString = ConfigurationManager.ConnectionStrings["ReadonlyDbSource"] != null ? ConfigurationManager.ConnectionStrings["ReadonlyDbSource"].ConnectionString : String.Empty;
                }
            }

            // WFG mode always uses the built-in authentication module type, whatever HTTP_MODULE
            // held.
            httpModule = processAuthenticationModule == "WFG" ? "Selnotec.Security.Http.AuthenticationModule" : httpModule;               



            // Works on the currently configured database, not on any new connection string posted
            // in this request.
            DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // A transaction is started, committed and rolled back here only if none is already
            // active, so a caller's own transaction stays under the caller's control.
            bool initiateTransaction = !dataAccess.IsActiveTransaction;

            // The current provider and connection string are passed as second arguments, and the
            // posted values are compared with them just below.
            string providerName = pageController.GetHttpParameter("PROVIDER_NAME", currentDbProviderName);
            string connectionString = pageController.GetHttpParameter("MASTER_CONNECTION_STRING", currentDbConnectionString);

            // A new main connection string is applied only for the SQL Server provider and only if
            // a connection can be made; otherwise the old entry is kept and no message is shown.
            if (providerName != currentDbProviderName || connectionString != currentDbConnectionString)
            {
                if (providerName == SQLSERVERDBPROVIDER)
                {
                    // Changes here touch only the in-memory configuration; nothing is written
                    // until configuration.Save near the end.
                    if (IsDbConnectionAvailable(connectionString, providerName))
                    {
                        ConnectionStringSettings connectionSettings = new ConnectionStringSettings("MainDbSource", connectionString, providerName);

                        // Remove then Add replaces the entry under the same name instead of
                        // creating a duplicate.
                        configuration.ConnectionStrings.ConnectionStrings.Remove("MainDbSource");
                        configuration.ConnectionStrings.ConnectionStrings.Add(connectionSettings);
                    }
                }
            }

            // Everything from here to the save shares one error path: any exception rolls back the
            // transaction, shows its message and returns before the configuration is saved.
            try
            {
                // Opened before password re-encryption so that converted rows can be rolled back
                // if a later step or the save fails.
                if (initiateTransaction) { dataAccess.BeginTransaction(); }

                if (pageController.LicenseProperties != null)
                {
                    if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                        pageController.LicenseProperties.Edition == LicenseProperties.Editions.Ocean)
                    {
                        string readonlyConnectionString = pageController.GetHttpParameter("READONLY_CONNECTION_STRING");
                        // A provider change or a new read-only string leads to the same
                        // availability check and replace as the main source above.
                        if (providerName != currentDbProviderName || readonlyConnectionString != applicationDbConnectionString)
                        {
                            if (providerName == SQLSERVERDBPROVIDER)
                            {
                                if (IsDbConnectionAvailable(readonlyConnectionString, providerName))
                                {
                                    ConnectionStringSettings connectionSettings = new ConnectionStringSettings("ReadonlyDbSource", readonlyConnectionString, providerName);

                                    configuration.ConnectionStrings.ConnectionStrings.Remove("ReadonlyDbSource");
                                    configuration.ConnectionStrings.ConnectionStrings.Add(connectionSettings);
                                }
                            }
                        }
                        // N is passed as the second argument; the mode sum below is computed only
                        // when the posted value is Y.
                        appSettings.Add("ApplicationEnableDistributedDatabaseSource", pageController.GetHttpParameter("MULTI_DATABASE", "N"));
                        if (pageController.GetHttpParameter("MULTI_DATABASE") == "Y")
                        {
                            if (!String.IsNullOrEmpty(pageController.GetHttpParameter("MULTI_DATABASE_MODE")))
                            {
                                // Each checked mode is posted as a number, and they are summed;
                                // for example, MULTI_DATABASE_MODE of 1,4 gives 5. A non-numeric
                                // part throws and ends in the general error handler.
                                foreach (string distributedEnabled in pageController.GetHttpParameter("MULTI_DATABASE_MODE").Split(new char[] { ',' }))
                                {
                                    distributedMode += Convert.ToInt32(distributedEnabled);
                                }
                            }
                        }
                        else if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationDistributedDatabaseSourceMode"]) && !Int32.TryParse(ConfigurationManager.AppSettings["ApplicationDistributedDatabaseSourceMode"], out distributedMode))
                        {
                            distributedMode = 0;
                        }
                        appSettings.Add("ApplicationDistributedDatabaseSourceMode", distributedMode.ToString());
                    }
                }

                appSettings.Add("ApplicationUrl", pageController.GetHttpParameter("APPLICATION_URL"));

                if (savePassword)
                {
                    string passwordManagementMode = pageController.GetHttpParameter("PASSWORD_MANAGEMENT_MODE");
                    // Only these three management modes are stored; any other value leaves the
                    // existing setting unchanged.
                    if(passwordManagementMode == "OWH" || passwordManagementMode == "V5" || passwordManagementMode == "OWH_FIPS")
                    {
                        appSettings.Add("ApplicationSecurityPasswordManagementMode", passwordManagementMode);
                    }
                    // Stored as posted, with no numeric check.
                    appSettings.Add("ApplicationSecurityMaxLoginAttempts", pageController.GetHttpParameter("MAX_LOGIN_ATTEMPTS"));
                    appSettings.Add("ApplicationSecurityMinimumPasswordLength", pageController.GetHttpParameter("MINIMUM_PASSWORD_LENGTH"));


                }

                string passwordSymmetricEncryptionKey = pageController.GetHttpParameter("APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_KEY", String.Empty);
                string passwordSymmetricEncryptionMode = pageController.GetHttpParameter("APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_MODE", "V5");
                // Re-encryption is considered only for AES or V5; any other mode skips it, though
                // the mode and key are still written below.
                if (passwordSymmetricEncryptionMode == "AES" || passwordSymmetricEncryptionMode == "V5")
                {
                    // Nothing is converted when both mode and key match the current settings, so
                    // saving unchanged values leaves the stored passwords alone.
                    if (passwordSymmetricEncryptionMode != pageController.ApplicationSecurityPasswordSymmetricEncryptionMode
                        || passwordSymmetricEncryptionKey != pageController.ApplicationSecurityPasswordSymmetricEncryptionKey)
                    {
                        // In case the symmetric key and/or mode are changed, all the passwords must be decrypted with the old settings and encrypted again with the new settings.
                        ApplicationsManager applicationsManager = new ApplicationsManager(dataAccess);
                        // The criteria select applications with a PASSWORD value for conversion;
                        // rows with an empty password are skipped again in the loop.
                        FilterCriteriaCollection applicationCriteria = new FilterCriteriaCollection();
                        applicationCriteria.Add(new FilterCriteria("PASSWORD", ComparisonOperators.NotEquals));
                        DataSet applicationsDataSet = applicationsManager.GetApplications(0, 0, null, null, applicationCriteria, null, false);

                        if (applicationsDataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow applicationRow in applicationsDataSet.Tables[0].Rows)
                            {
                                string currentPassword = DataAccess.GetStringFieldValue(applicationRow, "PASSWORD");
                                // Empty passwords hold nothing to decrypt and are left as they
                                // are.
                                if (!String.IsNullOrEmpty(currentPassword))
                                {
                                    string applicationName = DataAccess.GetStringFieldValue(applicationRow, "NAME");

                                    try
                                    {
                                        // Arguments go old mode, new mode, old key, new key; the
                                        // converted value replaces the row's password in the
                                        // DataSet until the update call below.
                                        applicationRow["PASSWORD"] = ConvertPasswordSymmetricEncryptionMode(currentPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionMode,
                                                                                                                        passwordSymmetricEncryptionMode, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey,
                                                                                                                        passwordSymmetricEncryptionKey, Encoding.ASCII);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The first failing row stops everything: its application
                                        // name is shown, the transaction is rolled back and the
                                        // method returns before any configuration change is saved.
                                        pageController.WriteErrorMessage(pageController.GetLabel("ConfigurationDialogTitleError"),
                                            pageController.GetLabel("ErrorInvalidPasswordConversion", new string[] { pageController.GetLabel("AdmConfigApplicationConversionError", applicationName), ex.Message }));

                                        if (initiateTransaction) { dataAccess.RollbackTransaction(); }

                                        return;
                                    }
                                }
                            }
                            // All rows are written in one call, and only after every conversion
                            // has succeeded.
                            applicationsManager.UpdateApplicationCore(applicationsDataSet, false);
                        }

                        // Directory passwords follow the same convert-all-then-update pattern as
                        // application passwords, inside the same transaction.
                        DirectoriesManager directoriesManager = new DirectoriesManager(dataAccess);
                        FilterCriteriaCollection directoryCriteria = new FilterCriteriaCollection();
                        directoryCriteria.Add(new FilterCriteria("DIR_PASSWORD", ComparisonOperators.NotEquals));
                        DataSet directoriesDataSet = directoriesManager.GetDirectories(0, 0, null, directoryCriteria);

                        if (directoriesDataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow directorieRow in directoriesDataSet.Tables[0].Rows)
                            {
                                string currentPassword = DataAccess.GetStringFieldValue(directorieRow, "DIR_PASSWORD");
                                if (!String.IsNullOrEmpty(currentPassword))
                                {
                                    // Read only to name the directory in the error message if its
                                    // conversion fails.
                                    string directoryName = DataAccess.GetStringFieldValue(directorieRow, "DIRNAME");

                                    try
                                    {
                                        directorieRow["DIR_PASSWORD"] = ConvertPasswordSymmetricEncryptionMode(currentPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionMode,
                                                                                                                        passwordSymmetricEncryptionMode, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey,
                                                                                                                       passwordSymmetricEncryptionKey, Encoding.ASCII);
                                    }
                                    catch (Exception ex)
                                    {
                                        // As with applications, a failure here also rolls back any
                                        // application passwords already updated in this
                                        // transaction.
                                        pageController.WriteErrorMessage(pageController.GetLabel("ConfigurationDialogTitleError"),
                                           pageController.GetLabel("ErrorInvalidPasswordConversion", new string[] { pageController.GetLabel("AdmConfigDirectoryConversionError", directoryName), ex.Message }));

                                        if (initiateTransaction) { dataAccess.RollbackTransaction(); }

                                        return;
                                    }
                                }
                            }
                            directoriesManager.UpdateDirectory(directoriesDataSet);
                        }
                    }
                }

                // Written even when no conversion ran, so the configuration always names the mode
                // and key the stored passwords now use.
                appSettings.Add("ApplicationSecurityPasswordSymmetricEncryptionMode", passwordSymmetricEncryptionMode);
                appSettings.Add("ApplicationSecurityPasswordSymmetricEncryptionKey", passwordSymmetricEncryptionKey);

                appSettings.Add("ApplicationSmtpDeliveryMethod", pageController.GetHttpParameter("SMTP_DELIVERY_METHOD"));
                if (deliveryMethod == "SmtpServer")
                {
                    appSettings.Add("ApplicationSmtpServer", pageController.GetHttpParameter("SMTP_SERVER"));
                    // The form gives seconds and the setting holds milliseconds, for example 30
                    // becomes 30000; a non-numeric value throws and goes to the general error
                    // handler.
                    appSettings.Add("ApplicationSmtpServerTimeout", (Convert.ToInt32(pageController.GetHttpParameter("SMTP_SERVER_TIMEOUT"))*1000).ToString());
                    // An absent or empty port is stored as an empty string.
                    appSettings.Add("ApplicationSmtpPort", (!String.IsNullOrEmpty(pageController.GetHttpParameter("SMTP_PORT")) ? pageController.GetHttpParameter("SMTP_PORT") : String.Empty));
                    appSettings.Add("ApplicationSmtpUsername", (!String.IsNullOrEmpty(pageController.GetHttpParameter("SMTP_USERNAME")) ? pageController.GetHttpParameter("SMTP_USERNAME", "", true) : String.Empty));
                    // The stored SMTP password is replaced only when the form marks it as updated,
                    // so an untouched password field keeps the old value.
                    if (pageController.GetHttpParameter("SMTP_PASSWORD_UPD") == "Y")
                    {
                        appSettings.Add("ApplicationSmtpPassword", pageController.GetHttpParameter("SMTP_PASSWORD", ""));
                    }
                    // Any value other than Y is stored as N.
                    appSettings.Add("ApplicationSmtpEnableSsl", (pageController.GetHttpParameter("SMTP_ENABLE_SSL") != "Y" ? "N" : pageController.GetHttpParameter("SMTP_ENABLE_SSL")));
                }
                else
                {
                    // With any delivery method other than SmtpServer, only the pickup folder is
                    // stored, and the server settings keep their previous values.
                    appSettings.Add("ApplicationSmtpPickupDirectory", pageController.GetHttpParameter("SMTP_PICKUP_FOLDER"));
                }

                appSettings.Add("SendMessageProvider", pageController.GetHttpParameter("MESSAGING_PROVIDER"));

                appSettings.Add("SendMessageApiUrl", pageController.GetHttpParameter("MESSAGING_API_URL"));
                appSettings.Add("SendMessageFrom", pageController.GetHttpParameter("MESSAGING_FROM_NUMBER"));
                appSettings.Add("SendMessageAuthToken", pageController.GetHttpParameter("MESSAGING_AUTH_TOKEN"));
                appSettings.Add("SendMessageAccountSID", pageController.GetHttpParameter("MESSAGING_ACCOUNT_SID"));
                // Any value other than Y is stored as N.
                if (pageController.GetHttpParameter("MESSAGING_ENABLED_LOGS") != "Y")
                {
                    string sendMessageEnableLog = "N";
                    appSettings.Add("SendMessageEnableLogs", sendMessageEnableLog);
                }
                else
                {
                    appSettings.Add("SendMessageEnableLogs", pageController.GetHttpParameter("MESSAGING_ENABLED_LOGS"));
                }

                // Only these five external providers are stored; any other mode, including WFG,
                // CUSTOM and IIS, stores an empty provider.
                appSettings.Add("ApplicationSecurityAuthProvider",
                    processAuthenticationModule == "auth0" || processAuthenticationModule == "azure-v1" || processAuthenticationModule == "adfs" || processAuthenticationModule == "okta" || processAuthenticationModule == "ms-identity-v2"
                    ? processAuthenticationModule : String.Empty);

                appSettings.Add("ApplicationSecurityAuthSessionRefreshEnableIFrame",
                    pageController.GetHttpParameter("AUTHENTICATION_SILENT_SESSION_REFRESH_IFRAME") == "Y" ? "Y" : "N");

                appSettings.Add("ApplicationSecurityRemoveDomainPrefix", removeDomainPrefixValue);



                appSettings.Add("EngineServiceImpersonificationUsername", pageController.GetHttpParameter("WFG_ADMIN_USERNAME"));
                appSettings.Add("DirectoryNewUserDefaultTimezone", pageController.GetHttpParameter("DEFAULT_TIME_ZONE"));

                appSettings.Add("EngineWeekDaysOff", pageController.GetHttpParameter("WEEK_DAYS_OFF"));
                // Work hours are stored only if they parse as a TimeSpan, for example 08:30; an
                // unparseable value leaves the existing setting unchanged.
                if (TimeSpan.TryParse(pageController.GetHttpParameter("WORK_HOUR_START"), out TimeSpan workHourStart))
                    appSettings.Add("EngineWorkHourStart", pageController.GetHttpParameter("WORK_HOUR_START"));
                if (TimeSpan.TryParse(pageController.GetHttpParameter("WORK_HOUR_END"), out TimeSpan workHourEnd))
                { 
                    appSettings.Add("EngineWorkHourEnd", pageController.GetHttpParameter("WORK_HOUR_END"));
                }
                appSettings.Add("EngineWorkHourTimeZone", pageController.GetHttpParameter("WORK_HOUR_TIMEZONE"));
                appSettings.Add("EngineSpecialDaysOff", pageController.GetHttpParameter("ENGINE_SPECIALS_DAYS_OFF"));
                appSettings.Add("EngineCountryDaysOff", pageController.GetHttpParameter("ENGINE_COUNTRY_DAYS_OFF"));

                // A skin is stored only if it appears in the list of available skins.
                if (GetSkins(pageController).Contains(pageController.GetHttpParameter("SKIN")))
                {
                    appSettings.Add("ApplicationSkinName", pageController.GetHttpParameter("SKIN"));
                }

                // Existing keys are updated in place and missing keys are added, so settings not
                // collected above are never removed.
                foreach (string key in appSettings.Keys)
                {
                    KeyValueConfigurationElement keyValueElement = configuration.AppSettings.Settings[key];
                    if (keyValueElement != null)
                    {
                        keyValueElement.Value = Convert.ToString(appSettings[key]);
                    }
                    else
                    {
                        configuration.AppSettings.Settings.Add(new KeyValueConfigurationElement(key, Convert.ToString(appSettings[key])));
                    }
                }

                // The classic pipeline reads modules from system.web/httpModules; the integrated
                // pipeline reads them from system.webServer, which is edited below as raw XML.
                if (!HttpRuntime.UsingIntegratedPipeline)
                {
                    HttpModulesSection httpModules = (HttpModulesSection)configuration.GetSection("system.web/httpModules");

                    // The module is registered only for non-IIS authentication in WFG or CUSTOM
                    // mode; for CUSTOM its type is the posted HTTP_MODULE.
                    if (isWindowsAuthSettings && (processAuthenticationModule == "WFG" || processAuthenticationModule == "CUSTOM"))
                    {
                        HttpModuleActionCollection httpModuleActions = httpModules.Modules;
                        HttpModuleAction httpModuleAction = null;

                        // Finds the entry by name; the loop stops at the first match.
                        for (int i = 0; i < httpModuleActions.Count; i++)
                        {
                            if (httpModuleActions[i].Name == "ApplicationSecurityAuthenticationModule")
                            {
                                httpModuleAction = httpModuleActions[i];
                                break;
                            }
                        }

                        if (httpModuleAction != null && httpModuleAction.Type == httpModule)
                        {
                            // The existing module is the one needed. Its type is set again, as it is,
                            // so that a save writing only what changed (Mono) keeps the section.
                            httpModuleAction.Type = httpModule;
                        }
                        else
                        {
                            // Remove before Add keeps one entry under this name when the existing
                            // type differs.
                            httpModuleAction = new HttpModuleAction("ApplicationSecurityAuthenticationModule", httpModule);

                            httpModules.Modules.Remove("ApplicationSecurityAuthenticationModule");
                            httpModules.Modules.Add(httpModuleAction);
                            isAuthenticationChanged = true;
                        }
                    }
                    else
                    {
                        // In every other mode the module entry is removed, unless the module type
                        // is the JWT authentication module, which is left registered.
                        if (httpModule != "Selnotec.Security.Http.JWTAuthenticationModule")
                        {
                            httpModules.Modules.Remove("ApplicationSecurityAuthenticationModule");
                            isAuthenticationChanged = true;
                        }
                    }
                }
                else
                {
                    // Re make http modules into system.webServer

                    ConfigurationSection webServerSection = configuration.GetSection("system.webServer");

                    // The section is read as raw XML; a missing section or empty content starts
                    // from an empty system.webServer element.
                    string webServerXml = webServerSection?.SectionInformation.GetRawXml();

                    if (string.IsNullOrEmpty(webServerXml))
                    {
                        webServerXml = @"<system.webServer></system.webServer>";
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(webServerXml);

                    // Looks up the authentication module entry by its name attribute under
                    // modules.
                    XmlNode node = doc.SelectSingleNode("system.webServer/modules/add[@name='ApplicationSecurityAuthenticationModule']");

                    // Create/Update new httpmodule
                    if (isWindowsAuthSettings && (processAuthenticationModule == "WFG" || processAuthenticationModule == "CUSTOM"))
                    {
                        if (node != null)
                        {
                            if (node.Attributes["type"].Value == httpModule)
                            {
                                // Don't do anything: the existing module is the one needed.
                            }
                            else
                            {
                                // The raw XML is written back only when something changed, and the
                                // change is persisted by configuration.Save below.
                                node.Attributes["type"].Value = httpModule;
                                webServerSection.SectionInformation.SetRawXml(doc.OuterXml);
                                isAuthenticationChanged = true;
                            }
                        }
                        else
                        {
                            // modules
                            XmlNode httpModules = doc.SelectSingleNode("system.webServer/modules");
                            if (httpModules == null)
                            {
                                // The new element takes the root's namespace, so it matches the
                                // rest of the section.
                                httpModules = doc.CreateNode(XmlNodeType.Element, "modules", doc.DocumentElement.NamespaceURI);
                                doc.DocumentElement.AppendChild(httpModules);
                            }

                            // add
                            node = doc.CreateNode(XmlNodeType.Element, "add", doc.DocumentElement.NamespaceURI);
                            // Builds an add element with name and type attributes.
                            XmlAttribute name = doc.CreateAttribute("name");
                            name.Value = "ApplicationSecurityAuthenticationModule";
                            node.Attributes.Append(name);
                            XmlAttribute type = doc.CreateAttribute("type");
                            type.Value = httpModule;
                            node.Attributes.Append(type);
                            httpModules.AppendChild(node);

                            // save 
                            webServerSection.SectionInformation.SetRawXml(doc.OuterXml);
                            isAuthenticationChanged = true;
                        }
                    }
                    else
                    {
                        // Mirrors the classic-pipeline branch: the entry is removed in other modes
                        // unless the module is the JWT authentication module.
                        if (node != null && httpModule != "Selnotec.Security.Http.JWTAuthenticationModule")
                        {
                            node.ParentNode.RemoveChild(node);
                            webServerSection.SectionInformation.SetRawXml(doc.OuterXml);
                            isAuthenticationChanged = true;
                        }
                    }
                }

                // Connection strings, app settings and module changes are all written here in one
                // save.
                configuration.Save();

                // Commit follows the save, so if the save throws, the catch rolls back the
                // re-encrypted passwords while the file still names the old key.
                if (initiateTransaction) { dataAccess.CommitTransaction(); }
            }
            catch (Exception ex)
            {
                if (initiateTransaction) { dataAccess.RollbackTransaction(); }
                pageController.WriteErrorMessage(pageController.GetLabel("ConfigurationDialogTitleError"), ex.Message);

                return;
            }

            // Runs only after a successful save, outside the transaction, to bring every
            // directory's AUTH flag in line with the new authentication mode.
            if (isAuthenticationChanged)
            {
                // Set which directories has Windows Authentication
                DirectoriesManager directoryManager = new DirectoriesManager(providerName, connectionString);
                string[] columns = new string[] { "ID_DIRECTORY", "DIRNAME", "AUTH" };
                DataSet dsDirectories = directoryManager.GetDirectories(columns);

                foreach (DataRow directoryRow in dsDirectories.Tables[0].Rows)
                {
                    // Collects the ids with a trailing comma; for example, ids 3 and 7 give 3,7,
                    // and the last comma is cut before the update.
                    idDirectories = idDirectories + DataAccess.GetInt32FieldValue(directoryRow, "ID_DIRECTORY", -1).ToString() + ",";
                    
                    // AUTH is Y only for non-IIS WFG mode; every other mode clears it.
                    if (isWindowsAuthSettings && processAuthenticationModule == "WFG")
                    {
                        directoryRow["AUTH"] = "Y";
                    }
                    else
                    {
                        directoryRow["AUTH"] = "N";
                    }
                }
                // Updates only the three read columns for the listed ids.
                directoryManager.UpdateDirectory(dsDirectories, idDirectories.Substring(0, idDirectories.Length - 1), columns);
                dsDirectories.Dispose();
            }

            // The response is a small page that drives the browser once the save is done.
            pageController.Write("<html>");
            pageController.Write("<body>");
            // Generates a hidden form.

            pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
            // Posts back to the query given by the request, or to GENERAL_FORM if none was given.
            pageController.RegisterHiddenField("QUERY", !String.IsNullOrEmpty(redirectQuery) ? redirectQuery : "GENERAL_FORM");
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());

            pageController.Write("</form>");

            // Sends the hidden form to the web server.
            pageController.Write("<script type=\"text/javascript\">");

            // Reloads the window that opened this dialog, if there is one, so it shows the new
            // settings.
            pageController.Write("if(window.opener != null) window.opener.parent.location.reload(false);");
            pageController.Write(closeWindow ? "self.close();" : "document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
		}

        /// <summary>
        /// Writes a new line in the file server
        /// </summary>
        /// <param name="folderPath">Folder path of the file</param>
        /// <param name="message">Message to write</param>
        public static void WriteLog(string folderPath, string message)
        {
            // The loop condition allows at most 10 attempts, with retries counting 0 to 9 before
            // the increment.
            int retries = 0,
                maxRetries = 10;
            while (retries++ < maxRetries)
            {
                try
                {
                    // One file per UTC day, named by date inside the given folder.
                    FileInfo fileInfo = new FileInfo(folderPath + "\\" + DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");
                    // Creates the folder if needed.
                    fileInfo.Directory.Create();
                    // Each line is a UTC timestamp and the message separated by a semicolon,
                    // appended as UTF-8.
                    File.AppendAllText(fileInfo.FullName, DateTime.UtcNow.ToString(Iso8601Pattern) + ";" + message + Environment.NewLine, Encoding.UTF8);
                }
                catch
                {
                    /*
                     * A lock in the file could happen, is important to continue until all the
                     * time exception stopped happen.
                     */
                    continue;
                }
                // Reached only after a successful write; if all 10 attempts fail, the message is
                // dropped without an error.
                break;
            }
        }
    }
}
