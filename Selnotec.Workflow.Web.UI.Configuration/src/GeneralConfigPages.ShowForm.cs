/*
 * Renders the general configuration page for administrators as one HTML response with inline
 * JavaScript, written through the PageController. Non-administrators get an error and nothing
 * else. For others, the current settings are read from the application configuration, with
 * defaults for missing entries. The code also detects whether the security HTTP module is
 * registered and builds the days-off country list and the time zone list. These locals drive both
 * the generated script, where some values are baked into function bodies, and the FORM_SAVE
 * markup. A hidden TEST_SETTINGS form, filled by the check functions, posts test requests by AJAX
 * or into a hidden iframe.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Configuration;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.Configuration;
using System.Xml;

using Selnotec.Workflow.Directories;


using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Security.Http;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// GeneralConfigPages class
    /// Class to manage general config Web User Interface
    /// </summary>
    public partial class GeneralConfigPages
    {
        #region ShowForm / static

        /// <summary>
        /// Show form page.
        /// </summary>
        /// <param name="pageController">Instance of the PageController requesting the service.</param>
        public static void ShowForm(PageController pageController)
        {
            // Locals filled by later steps. applicationSmtpPassword stays null unless a password
            // is stored. The seven week-day flags start false and only the EngineWeekDaysOff
            // parsing can set them. The authentication module type stays null unless the module
            // lookup finds a registration that carries a type.
            string applicationSmtpPassword = null;
            bool applicationMessagingEnabledLogs = false;
            string applicationAuthenticationModule = null;
            bool weekDayOffMonday = false;
            bool weekDayOffTuesday = false;
            bool weekDayOffWednesday = false;
            bool weekDayOffThursday = false;
            bool weekDayOffFriday = false;
            bool weekDayOffSaturday = false;
            bool weekDayOffSunday = false;

            // Becomes true only when a module named ApplicationSecurityAuthenticationModule is
            // found in the web configuration. It decides which authentication option is
            // preselected, which password rows are visible on load, and the value of the
            // SAVE_PASSWORD_SETTINGS hidden field.
            bool removeDomainNameActivated = false;

            // Bit mask of distributed database features. It stays 0 when the setting is missing or
            // not an integer, and each MULTI_DATABASE_MODE checkbox is ticked from its own bit.
            int applicationMultiDatabaseMode = 0;

            // Reused for each culture parsed from a DaysOff resource file name; it is read only
            // right after a construction that did not throw.
            CultureInfo applicationCountry = null;

            // Only administrators get the page. Anyone else receives the security error message,
            // and the method returns before any configuration is read or any form markup is
            // written.
            if (!(pageController.CurrentUserIdentity.IsAdministrator))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")); ;

                return;
            }

            // Collect form values from config file
            string masterDatabaseProviderName = ConfigurationManager.ConnectionStrings["MainDbSource"].ProviderName;
            // A missing setting becomes "_all", which ticks the first remove-domain-prefix radio
            // and disables the prefix text box. Any other value, including an empty string, ticks
            // the second radio and shows the value in the box.
            string applicationSecurityRemoveDomainPrefix = ConfigurationManager.AppSettings["ApplicationSecurityRemoveDomainPrefix"] ?? "_all";

            // Only the exact string "Y" enables the distributed source. "y" or a missing entry
            // leave it off, which also writes every feature checkbox as disabled.
            bool applicationEnableDistributedDatabaseSource = (ConfigurationManager.AppSettings["ApplicationEnableDistributedDatabaseSource"] == "Y");
            // An empty or missing setting leaves the mask at 0 without parsing. A non-empty value
            // that fails int.TryParse is forced back to 0. For example, "6" gives 6, while "abc"
            // gives 0.
            if ((!(String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationDistributedDatabaseSourceMode"])) && (!(int.TryParse(ConfigurationManager.AppSettings["ApplicationDistributedDatabaseSourceMode"], out applicationMultiDatabaseMode))))) { applicationMultiDatabaseMode = 0; }
            // Holds the token-based provider name; null or empty means no provider. That emptiness
            // test decides the initial visibility of the iframe refresh row, the HTTP module row,
            // the password rows and the domain prefix row further down.
            string applicationAuthenticationMode = ConfigurationManager.AppSettings["ApplicationSecurityAuthProvider"];
            // Defaults to true: only the exact value "N" turns the silent refresh checkbox off, so
            // a missing setting renders it ticked.
            bool authenticationSilentSessionRefreshIFrame = !(ConfigurationManager.AppSettings["ApplicationSecurityAuthSessionRefreshEnableIFrame"] == "N");
            // Comma-separated day numbers from 1 to 7, parsed into the week-day flags below.
            string engineWeekDaysOff = ConfigurationManager.AppSettings["EngineWeekDaysOff"];
            string engineWorkHourStart = ConfigurationManager.AppSettings["EngineWorkHourStart"];
            string engineWorkHourEnd = ConfigurationManager.AppSettings["EngineWorkHourEnd"];
            string engineWorkHourTimeZone = ConfigurationManager.AppSettings["EngineWorkHourTimeZone"];
            string engineSpecialDaysOff = ConfigurationManager.AppSettings["EngineSpecialDaysOff"];
            string engineCountryDaysOff = ConfigurationManager.AppSettings["EngineCountryDaysOff"];
            string applicationUrl = ConfigurationManager.AppSettings["ApplicationUrl"];
            // Falls back to an empty string; whatever is stored becomes the initial value of the
            // encryption key password input.
            string applicationPasswordSymmetricEncryptionKey = ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionKey"] ?? string.Empty;

            // True when the request carries MAILTEST_SENT with the value "N". In that case a
            // script calling checkSmtpServer is emitted before the form, which toggles the sender
            // and recipient rows.
            bool isMailTestSent = pageController.GetHttpParameter("MAILTEST_SENT") == "N";

            // Both modes default to "V5" when missing or empty. The strings are baked into
            // displayPasswordManagementMessage and displayPasswordSymmetricEncryptionMessage as
            // the old value. They are also passed as the current value when each select's options
            // are built.
            string passwordManagementMode = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"]) ? ConfigurationManager.AppSettings["ApplicationSecurityPasswordManagementMode"] : "V5";
            string passwordSymmetricEncryptionMode = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"]) ? ConfigurationManager.AppSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"] : "V5";

            int maxLoginAttempts;

            // A missing or non-numeric value falls back to 5, because int.TryParse returns false
            // for null as well as for text.
            if (!int.TryParse(ConfigurationManager.AppSettings["ApplicationSecurityMaxLoginAttempts"], out maxLoginAttempts))
                maxLoginAttempts = 5;

            // Missing or empty gives 8. A non-empty value goes through Convert.ToInt32, which
            // throws a FormatException on text that is not an integer, so such a value stops the
            // page instead of falling back.
            int minimumPasswordLength = String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSecurityMinimumPasswordLength"]) ? 8 : Convert.ToInt32(ConfigurationManager.AppSettings["ApplicationSecurityMinimumPasswordLength"]);

            string smtpDeliveryMethod = ConfigurationManager.AppSettings["ApplicationSmtpDeliveryMethod"];
            // Normalised so that exactly one of two values remains. Anything other than
            // "SmtpServer" or "PickupDirectory", including a missing entry, becomes "SmtpServer".
            // The two radio buttons and the visibility of the two settings groups rely on this.
            if (String.IsNullOrEmpty(smtpDeliveryMethod) || ((smtpDeliveryMethod != "SmtpServer") && (smtpDeliveryMethod != "PickupDirectory")))
                smtpDeliveryMethod = "SmtpServer";
                        
            string smtpServer = ConfigurationManager.AppSettings["ApplicationSmtpServer"];

            int smtpServerTimeout;

            // The timeout is stored in milliseconds and defaults to 3000 when missing or not an
            // integer.
            if(!int.TryParse(ConfigurationManager.AppSettings["ApplicationSmtpServerTimeout"], out smtpServerTimeout))
                smtpServerTimeout=3000;
            // Shown to the user in whole seconds by integer division: 3000 becomes "3", 2500
            // becomes "2" and 999 becomes "0".
            string stringSmtpServerTimeout = Convert.ToString(smtpServerTimeout / 1000);

            string smtpServerPort = ConfigurationManager.AppSettings["ApplicationSmtpPort"];
            string smtpServerUsername = ConfigurationManager.AppSettings["ApplicationSmtpUsername"];

            // A null or empty stored password leaves applicationSmtpPassword null, which gives an
            // empty password field and selects the simpler body of isSmtpPasswordUpdated.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPassword"]))
            {
                // Only a run of spaces as long as the stored password is placed in the page; a
                // 7-character password gives 7 spaces. isSmtpPasswordUpdated later compares the
                // field with this same string to tell whether a new password was typed.
                applicationSmtpPassword = String.Empty.PadRight(ConfigurationManager.AppSettings["ApplicationSmtpPassword"].Length, ' ');
            }

            // SSL is on only for the exact value "Y". The messaging log flag below is compared
            // after ToUpper, so "y" counts there but not here.
            bool smtpEnableSsl = (ConfigurationManager.AppSettings["ApplicationSmtpEnableSsl"] == "Y");

            // Provider name and API URL fall back to fixed defaults when empty; both are rendered
            // read-only in the messaging section.
            string messagingProvider = String.IsNullOrEmpty(ConfigurationManager.AppSettings["SendMessageProvider"]) ? "TWILIO" : ConfigurationManager.AppSettings["SendMessageProvider"];
            string messagingApiUrl = String.IsNullOrEmpty(ConfigurationManager.AppSettings["SendMessageApiUrl"]) ? "https://api.twilio.com/2010-04-01/Accounts/" : ConfigurationManager.AppSettings["SendMessageApiUrl"];
            string messagingFromNumber = ConfigurationManager.AppSettings["SendMessageFrom"];
            string messagingAuthToken = ConfigurationManager.AppSettings["SendMessageAuthToken"];
            string messagingAccountSid = ConfigurationManager.AppSettings["SendMessageAccountSID"];
            string messagingEnabledLogs = ConfigurationManager.AppSettings["SendMessageEnableLogs"];
            // A missing entry leaves the flag false. A present one is upper-cased first, so "y"
            // and "Y" both enable logs.
            if (messagingEnabledLogs != null)
                applicationMessagingEnabledLogs = (messagingEnabledLogs.ToUpper() == "Y");

            // An empty or missing entry falls back to a fixed default folder.
            string smtpPickupDirectory = String.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPickupDirectory"]) ? @"C:\inetpub\mailroot\Pickup" : ConfigurationManager.AppSettings["ApplicationSmtpPickupDirectory"];

            string serviceImpersonificationUsername = ConfigurationManager.AppSettings["EngineServiceImpersonificationUsername"];
            // Convert.ToInt32 turns a missing setting (null) into 0, while non-numeric text
            // throws. The result is passed as the current value to the default time zone select.
            int defaultTimeZoneId = Convert.ToInt32(ConfigurationManager.AppSettings["DirectoryNewUserDefaultTimezone"]);

            // Iniatilization
            KeyedList allCountries = new KeyedList();
            // The same time zone array feeds both time zone selects. timeZones is filled from it
            // only later, right before the first of them is written.
            TimeZoneInformation[] allTimeInfos = TimeZoneInformation.GetTimeZones();

            KeyedList timeZones = new KeyedList();

            // Fill boolean mask
            if (!String.IsNullOrEmpty(engineWeekDaysOff))
            {
                // Each comma-separated token is matched exactly against "1" to "7", with 1 meaning
                // Sunday and 7 Saturday. For "1,7" the Sunday and Saturday flags become true.
                // Tokens with spaces such as " 7", or any other text, match no case and are
                // ignored. A repeated token just sets the same flag again.
                IEnumerator blockEnum = engineWeekDaysOff.Split(Convert.ToChar(",")).GetEnumerator();

                while (blockEnum.MoveNext())
                {
                    switch (Convert.ToString(blockEnum.Current))
                    {
                        case "1":
                            weekDayOffSunday = true;
                            break;

                        case "2":
                            weekDayOffMonday = true;
                            break;

                        case "3":
                            weekDayOffTuesday = true;
                            break;

                        case "4":
                            weekDayOffWednesday = true;
                            break;

                        case "5":
                            weekDayOffThursday = true;
                            break;

                        case "6":
                            weekDayOffFriday = true;
                            break;

                        case "7":
                            weekDayOffSaturday = true;
                            break;
                    }
                }
            }

            // Read DaysOff.*.resx files in ~/App_GlobalResources and keep in a keyedlist the
            // culture code found in their names
            foreach (string file in Directory.GetFiles(pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")), "DaysOff.*.resx", SearchOption.TopDirectoryOnly))
            {
                // Paths from Directory.GetFiles are full, so cutting at the last backslash keeps
                // the file name with a leading backslash, e.g. "\DaysOff.fr-FR.resx".
                string value = file.Substring(file.LastIndexOf("\\", StringComparison.Ordinal));

                // Takes the text between the first and last dot. For "\DaysOff.fr-FR.resx" the
                // first dot is at index 8 and the last at 14, so Substring(9, 5) yields "fr-FR".
                value = value.Substring(value.IndexOf(".", StringComparison.Ordinal) + 1, (value.LastIndexOf(".", StringComparison.Ordinal) - value.IndexOf(".", StringComparison.Ordinal)) - 1);

                // A name that CultureInfo rejects throws, and the value is blanked, so that file
                // is skipped. applicationCountry may then still hold the previous culture, but it
                // is not read for an empty value.
                try { applicationCountry = new CultureInfo(value); }
                catch { value = String.Empty; };

                // The key is the culture name, and the shown text swaps the two parts of the
                // display name. For "French (France)" the opening parenthesis is at 7 and the
                // closing one at 14. This gives "France" from Substring(8, 6) and "French" from
                // Substring(0, 6), so the text becomes "France (French)".
                if (!(String.IsNullOrEmpty(value)))
                    allCountries.Add(value, applicationCountry.DisplayName.Substring(applicationCountry.DisplayName.IndexOf("(", StringComparison.Ordinal) + 1, (applicationCountry.DisplayName.IndexOf(")", StringComparison.Ordinal) - applicationCountry.DisplayName.IndexOf("(", StringComparison.Ordinal)) - 1) + " (" + applicationCountry.DisplayName.Substring(0, (applicationCountry.DisplayName.IndexOf("(", StringComparison.Ordinal) - 1)) + ")");
            }

            // Sorting by stored value orders the country select by its displayed text rather than
            // by culture name.
            allCountries.Sort(KeyedListSortOrder.ByStoredValue);

            // Check if IIS is in classic mode and
            if (!HttpRuntime.UsingIntegratedPipeline)
            {
                // Retrieve IIS modules collection
                HttpModuleActionCollection modules = ((HttpModulesSection)(ConfigurationManager.GetSection("system.web/httpModules"))).Modules;

                // Browse them
                for (int scan = 0; (scan < modules.Count); scan++)
                {
                    // If current module has been found
                    if (modules[scan].Name == "ApplicationSecurityAuthenticationModule")
                    {
                        // Set found flag
                        removeDomainNameActivated = true;

                        // Retrieve its type
                        applicationAuthenticationModule = modules[scan].Type;

                        // Abort search
                        break;
                    }
                }
            }
            else
            {
                // Try to open web.config file
                System.Configuration.Configuration applicationConfiguration = WebConfigurationManager.OpenWebConfiguration("~");
                // And retrieve system.webServer section
                string configSection = applicationConfiguration?.GetSection("system.webServer")?.SectionInformation.GetRawXml();
                // If the section has been found
                if (configSection != null)
                {
                    // Try to decode raw xml
                    XmlDocument xmlDocument = new XmlDocument();
                    // The raw XML of the system.webServer section has that element as its root,
                    // hence the XPath starting there. Both pipeline branches produce the same pair
                    // of values. removeDomainNameActivated becomes true when an
                    // ApplicationSecurityAuthenticationModule entry exists, and
                    // applicationAuthenticationModule takes its type. In this branch the type
                    // stays null if the entry has no type attribute. LoadXml throws on malformed
                    // XML.
                    xmlDocument.LoadXml(configSection);
                    // And retrieve IIS module node
                    XmlNode node = xmlDocument.SelectSingleNode("system.webServer/modules/add[@name='ApplicationSecurityAuthenticationModule']");
                    // If module node has been found
                    if (node != null)
                    {
                        // Set found flag
                        removeDomainNameActivated = true;

                        // Retrieve authentication module type
                        applicationAuthenticationModule = node.Attributes["type"]?.Value;
                    }
                }
            }

            // From here on everything goes to the response in document order. The head holds all
            // script functions that the later markup calls by name, so it is written first.
            string title = pageController.GetLabel("GeneralConfigHeaderTitle");

            pageController.BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, true, "configpanel");
            // The dialog script and stylesheet URLs carry the application version as a query
            // parameter, so each version yields a different URL.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            // Write js functions
            pageController.Write("<script type=\"text/javascript\">");
            // ajaxCall posts the TEST_SETTINGS form with ajaxFormPost and reads the reply text
            // after the first "</input>". The part before "~" is the result and the part after it
            // is the message. For a reply ending in "</input>true~Mail sent", the message-titled
            // dialog shows "Mail sent". Any result other than the string "true" uses the error
            // title, and a missing message becomes empty.
            string ajaxCall = @"function ajaxCall(){
                                ajaxFormPost(
                                        '#TEST_SETTINGS', 
                                        function(data){
                                                    var result = data.split('</input>')[1].split('~')[0];
                                                    var msg = data.split('</input>')[1].split('~')[1];
                                                    if(msg == undefined || msg.length < 1)
                                                             msg = '';
                                                    if(result === 'true'){
                                                         " + "alert(msg, '" + pageController.GetLabel("ConfigurationDialogTitleMessage") + "');" + @"
                                                    }else{
                                                         " + "alert(msg, '" + pageController.GetLabel("ConfigurationDialogTitleError") + "');" + @"
                                                    }
                                       });
                             }";
            pageController.Write(ajaxCall);

            // The URL, database and mail checks go through ajaxCall and show a dialog. The three
            // path checks below submit TEST_SETTINGS into the hidden SHOW_TEST iframe instead.
            // Each sends CHECK_APPLICATION_URL with the current URL and blanks every path except
            // the one under test; checkWebSiteUrl blanks all three.
            pageController.Write("function checkWebSiteUrl()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_APPLICATION_URL';");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_URL.value=document.getElementById('FORM_SAVE').APPLICATION_URL.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').STATIC_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SCRIPT_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_DATA_PATH.value=''");
            pageController.Write("   ajaxCall()");
            pageController.Write("}");
            // Same request as the URL check, but with the script files path filled in and sent by
            // a plain submit rather than through ajaxCall.
            pageController.Write("function checkScriptFilesPath()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_APPLICATION_URL';");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_URL.value=document.getElementById('FORM_SAVE').APPLICATION_URL.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SCRIPT_FILES_PATH.value=document.getElementById('FORM_SAVE').SCRIPT_FILES_PATH.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').STATIC_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_DATA_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').submit();");
            pageController.Write("}");
            pageController.Write("function checkStaticFilesPath()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_APPLICATION_URL';");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_URL.value=document.getElementById('FORM_SAVE').APPLICATION_URL.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').STATIC_FILES_PATH.value=document.getElementById('FORM_SAVE').STATIC_FILES_PATH.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SCRIPT_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_DATA_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').submit();");
            pageController.Write("}");
            pageController.Write("function checkApplicationDataPath()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_APPLICATION_URL';");
            pageController.Write("  document.getElementById('TEST_SETTINGS').APPLICATION_URL.value=document.getElementById('FORM_SAVE').APPLICATION_URL.value");
            pageController.Write("  if (document.getElementById('FORM_SAVE').APPLICATION_DATA_PATH.value=='')");
            // An empty data path is tested as "~/App_Data" rather than sent blank.
            pageController.Write("     document.getElementById('TEST_SETTINGS').APPLICATION_DATA_PATH.value='~/App_Data'");
            pageController.Write("  else ");
            pageController.Write("     document.getElementById('TEST_SETTINGS').APPLICATION_DATA_PATH.value=document.getElementById('FORM_SAVE').APPLICATION_DATA_PATH.value");
            pageController.Write("  document.getElementById('TEST_SETTINGS').STATIC_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SCRIPT_FILES_PATH.value=''");
            pageController.Write("  document.getElementById('TEST_SETTINGS').submit();");
            pageController.Write("}");
            // Shared by both Test links of the database section. The master or read-only
            // connection string is passed in together with the selected provider.
            pageController.Write("function checkDbmsConnection(providerName, connectionString)");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_DBMS_CONNECTION';");
            pageController.Write("  document.getElementById('TEST_SETTINGS').PROVIDER_NAME.value=providerName;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').CONNECTION_STRING.value=connectionString;");
            pageController.Write("   ajaxCall()");
            pageController.Write("}");
            // The first click shows the sender and recipient rows and focuses the recipient field;
            // the next click hides them again. The recipient is cleared each time, so a test mail
            // starts from an empty address.
            pageController.Write("function checkSmtpServer()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SAVE').RECIPIENT_MAIL.value=''");
            pageController.Write("  if (document.getElementById('RECIPIENT_MAIL_SECTION').style.display != '')");
            pageController.Write("  {");
            pageController.Write("      document.getElementById('RECIPIENT_MAIL_SECTION').style.display = '';");
            pageController.Write("      document.getElementById('SENDER_MAIL_SECTION').style.display = '';");
            pageController.Write("      document.getElementById('RECIPIENT_MAIL').focus()");
            pageController.Write("  }");
            pageController.Write("  else");
            pageController.Write("  {");
            pageController.Write("      document.getElementById('RECIPIENT_MAIL_SECTION').style.display = 'none';");
            pageController.Write("      document.getElementById('SENDER_MAIL_SECTION').style.display = 'none';");
            pageController.Write("  }");
            pageController.Write("}");
            // Copies every SMTP setting currently typed in FORM_SAVE into TEST_SETTINGS, so
            // unsaved edits are what gets tested. SSL is sent as "Y" or an empty string.
            // SMTP_PASSWORD_UPD is set to Y or N from isSmtpPasswordUpdated, marking whether
            // SMTP_PASSWORD holds a newly typed value or only the padded placeholder.
            pageController.Write("function sendMail()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('TEST_SETTINGS').QUERY.value='CHECK_SMTP_SERVER';");
            // The delivery method is read from the checked radio through a jQuery selector, since
            // FORM_SAVE holds two inputs of that name.
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_DELIVERY_METHOD.value=$(\"[name=SMTP_DELIVERY_METHOD]:checked\").val();");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_SERVER.value=document.getElementById('FORM_SAVE').SMTP_SERVER.value;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_SERVER_TIMEOUT.value=document.getElementById('FORM_SAVE').SMTP_SERVER_TIMEOUT.value;");
            pageController.Write("  if (document.getElementById('FORM_SAVE').SMTP_ENABLE_SSL.checked) {");
            pageController.Write("      document.getElementById('TEST_SETTINGS').SMTP_ENABLE_SSL.value = \"Y\"");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById('TEST_SETTINGS').SMTP_ENABLE_SSL.value = \"\"");
            pageController.Write("  }");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_PORT.value=document.getElementById('FORM_SAVE').SMTP_PORT.value;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_USERNAME.value=document.getElementById('FORM_SAVE').SMTP_USERNAME.value;");
            pageController.Write("  if(isSmtpPasswordUpdated()) {");
            pageController.Write("      document.getElementById('TEST_SETTINGS').SMTP_PASSWORD_UPD.value= \"Y\"; ");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById('TEST_SETTINGS').SMTP_PASSWORD_UPD.value=\"N\"; ");
            pageController.Write("  }");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_PASSWORD.value=document.getElementById('FORM_SAVE').SMTP_PASSWORD.value;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SMTP_PICKUP_FOLDER.value=document.getElementById('FORM_SAVE').SMTP_PICKUP_FOLDER.value;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').RECIPIENT_MAIL.value=document.getElementById('FORM_SAVE').RECIPIENT_MAIL.value;");
            pageController.Write("  document.getElementById('TEST_SETTINGS').SENDER_MAIL.value=document.getElementById('FORM_SAVE').SENDER_MAIL.value;");
            // The sender and recipient rows are hidden again before ajaxCall posts, leaving the
            // layout as it was before the test.
            pageController.Write("      document.getElementById('RECIPIENT_MAIL_SECTION').style.display = 'none';");
            pageController.Write("      document.getElementById('SENDER_MAIL_SECTION').style.display = 'none';");
            pageController.Write(" ajaxCall();");
            pageController.Write("}");
            // Fills the sender from the recipient only when the sender is empty, so an address
            // already typed there is kept.
            pageController.Write("function contentClone()");
            pageController.Write("{");
            pageController.Write("  if (document.getElementById('RECIPIENT_MAIL').value != '' && document.getElementById('SENDER_MAIL').value == '')");
            pageController.Write("  {");
            pageController.Write("      document.getElementById('SENDER_MAIL').value=document.getElementById('RECIPIENT_MAIL').value;");
            pageController.Write("  }");
            pageController.Write("}");
            // checkUNCPath exists only in the Professional edition. The call to it in
            // checkFormValidity is emitted under the same condition, and the two conditions must
            // stay identical or the form check would call an undefined function.
            if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Professional))
            {
                pageController.Write("function checkUNCPath()");
                pageController.Write("{");
                // The eight backslashes in the C# literal become four in the emitted script, which
                // JavaScript reads as two. The test therefore matches values starting with two
                // backslashes, the UNC form. The four fields are checked in turn; the first match
                // alerts, focuses that field and returns false.
                pageController.Write("  if (document.getElementById('APPLICATION_URL').value.substring(0,2) == '\\\\\\\\')");
                pageController.Write("  {");
                // The label goes through StringsHelper.FormatUnicodeStringToHexa before being
                // placed in the single-quoted script string, as with the other alert texts of the
                // form checks.
                pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertUNCNotSupported")) + "');");
                pageController.Write("      document.getElementById('APPLICATION_URL').focus();");
                pageController.Write("      return false;");
                pageController.Write("  }");
                pageController.Write("  if (document.getElementById('SCRIPT_FILES_PATH').value.substring(0,2) == '\\\\\\\\')");
                pageController.Write("  {");
                pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertUNCNotSupported")) + "');");
                pageController.Write("      document.getElementById('SCRIPT_FILES_PATH').focus();");
                pageController.Write("      return false;");
                pageController.Write("  }");
                pageController.Write("  if (document.getElementById('STATIC_FILES_PATH').value.substring(0,2) == '\\\\\\\\')");
                pageController.Write("  {");
                pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertUNCNotSupported")) + "');");
                pageController.Write("      document.getElementById('STATIC_FILES_PATH').focus();");
                pageController.Write("      return false;");
                pageController.Write("  }");
                pageController.Write("  if (document.getElementById('APPLICATION_DATA_PATH').value.substring(0,2) == '\\\\\\\\')");
                pageController.Write("  {");
                pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertUNCNotSupported")) + "');");
                pageController.Write("      document.getElementById('APPLICATION_DATA_PATH').focus();");
                pageController.Write("      return false;");
                pageController.Write("  }");
                pageController.Write("  return true;");
                pageController.Write("}");
            }

            // Runs on submit before validateForm and stops at the first failing rule. The rules
            // run in this order: UNC paths (Professional only), then a read-only connection string
            // when the distributed source is ticked (Enterprise and Trial only), then all seven
            // week days off, then the special days list. allChecked starts true and is cleared by
            // any unticked week-day box.
            pageController.Write("function checkFormValidity()");
            pageController.Write("{");
            pageController.Write("  var allChecked=true;");

            if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Professional))
            {
                pageController.Write("  if(!checkUNCPath())");
                pageController.Write("  {");
                pageController.Write("       return false;");
                pageController.Write("  }");
            }

            // Enterprise and Trial are the editions whose markup includes the read-only connection
            // string field. Only for them is the rule emitted: an empty or whitespace-only value
            // with MULTI_DATABASE ticked blocks saving.
            if (pageController.LicenseProperties != null)
            {
                if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise) || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial))
                {
                    pageController.Write("  if(document.getElementById('FORM_SAVE').MULTI_DATABASE.checked && trim(document.getElementById('FORM_SAVE').READONLY_CONNECTION_STRING.value) == '')");
                    pageController.Write("  {");
                    pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertReadonlyConnectionStringRequired")) + "');");
                    pageController.Write("      document.getElementById('FORM_SAVE').READONLY_CONNECTION_STRING.focus();");
                    pageController.Write("      return false;");
                    pageController.Write("  }");
                }
            }

            // The page writes seven WEEK_DAYS_OFF checkboxes, so the name resolves to a collection
            // with a length. If every box is ticked, allChecked stays true and saving is refused,
            // so at least one day must stay unticked.
            pageController.Write("  if(document.getElementById('FORM_SAVE').WEEK_DAYS_OFF.length != undefined)");
            pageController.Write("  {");
            pageController.Write("  	for (i=0; i<document.getElementById('FORM_SAVE').WEEK_DAYS_OFF.length; i++)");
            pageController.Write("      {");
            pageController.Write("          if(!document.getElementById('FORM_SAVE').WEEK_DAYS_OFF[i].checked)");
            pageController.Write("          {");
            pageController.Write("              allChecked=false;");
            pageController.Write("          }");
            pageController.Write("      }");
            pageController.Write("  }");
            pageController.Write("  if(allChecked)");
            pageController.Write("  {");
            pageController.Write("       alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertWeekDaysOffSelection")) + "');");
            pageController.Write("       return false;");
            pageController.Write("  }");
            // The special days field is optional, and an empty value skips this check. Otherwise
            // the trimmed text is split on commas and each trimmed entry must pass
            // isValidSpecialDayOff. On the first failure the form alerts, focuses the field and
            // returns false.
            pageController.Write("  if(document.getElementById('FORM_SAVE').ENGINE_SPECIALS_DAYS_OFF.value != '')");
            pageController.Write("  {");
            pageController.Write("	    var strSpecial_Day_Off");
            pageController.Write("	    var arrSpecial_Day_Off");
            pageController.Write("	    strSpecial_Day_Off = document.getElementById('FORM_SAVE').ENGINE_SPECIALS_DAYS_OFF.value ");
            pageController.Write("	    arrSpecial_Day_Off = trim(strSpecial_Day_Off).split(',');");
            pageController.Write("	    for (var i=0; i < arrSpecial_Day_Off.length; i++)");
            pageController.Write("      {");
            pageController.Write("		    if (!isValidSpecialDayOff(trim(arrSpecial_Day_Off[i])))");
            pageController.Write("          {");
            pageController.Write("              alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptAlertSpecialDaysOffNotValid")) + "');");
            pageController.Write("			    document.getElementById('FORM_SAVE').ENGINE_SPECIALS_DAYS_OFF.focus();");
            pageController.Write("			    return false;");
            pageController.Write("		    }");
            pageController.Write("	    }");
            // On success the field is rewritten with the result of formatSpecialDaysOff, which is
            // an array; assigning it to value joins the entries with commas. For " 01/05, 25/12 "
            // the field becomes "1/5,25/12" before submission.
            pageController.Write("      document.getElementById('FORM_SAVE').ENGINE_SPECIALS_DAYS_OFF.value = formatSpecialDaysOff(trim(strSpecial_Day_Off));");
            pageController.Write("      return true;");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");
            // displayAuthSections first shows what a method needs, then hideAuthSections hides
            // what it does not. For WFG the password mode warning row reappears only if its label
            // already holds a message. For CUSTOM the HTTP module row is shown. Any other value
            // shows nothing here and relies on hideAuthSections alone.
            pageController.Write("function displayAuthSections(applicativeMethod)");
            pageController.Write("{");
            pageController.Write("  switch(applicativeMethod)");
            pageController.Write("  {");
            pageController.Write("      case 'WFG':");
            pageController.Write("          if(document.getElementById('PasswordManagementModeLabel').innerHTML != \"\")");
            pageController.Write("              document.getElementById('PasswordManagementModeLabelSection').style.display='';");
            pageController.Write("          break;");
            pageController.Write("      case 'CUSTOM':");
            pageController.Write("          document.getElementById('HttpModuleSection').style.display='';");
            pageController.Write("          break;");
            pageController.Write("  }");
            pageController.Write("  hideAuthSections(applicativeMethod);");
            pageController.Write("}");

            // Handler of the authentication select. Every method other than IIS first goes through
            // the APPLICATIVE case, which hides the password settings button and the iframe row
            // and shows the domain prefix row. It then goes through its own case. For okta, the
            // okta case then hides the password and domain prefix rows and shows the iframe
            // refresh row.
            pageController.Write("  function authenticationModeSelect(){");
            pageController.Write("      var selectBox = document.getElementById(\"selecteBoxAthentication\");");
            pageController.Write("      var selectedValue = selectBox.options[selectBox.selectedIndex].value;");
            pageController.Write("      document.FORM_SAVE.AUTHENTICATION_MODE.value = selectedValue;");
            pageController.Write("      if(selectedValue != \"IIS\"){");
            pageController.Write("      displayAuthSections(\"APPLICATIVE\")");
            pageController.Write("      }");
            pageController.Write("      displayAuthSections(selectedValue);");
            pageController.Write("  }");

            // Each case sets the visibility of a fixed set of rows; rows a case does not name keep
            // their current state. The APPLICATIVE pass in authenticationModeSelect therefore sets
            // the baseline that the specific case then adjusts.
            pageController.Write("function hideAuthSections(applicativeMethod)");
            pageController.Write("{");
            pageController.Write("  switch(applicativeMethod)");
            pageController.Write("  {");
            pageController.Write("      case 'APPLICATIVE':");
            pageController.Write("          document.getElementById('ShowPasswordSettingsSection').style.display='none';");
            pageController.Write("          document.getElementById('AuthenticationSilentSessionRefreshIFrameSection').style.display='none';");
            // showPasswordSettings is given the jQuery-wrapped button, the same object the IIS
            // case tests for the Enabled class.
            pageController.Write("          showPasswordSettings($('#ShowPasswordSettingsButton'));");
            pageController.Write("          document.getElementById('RemoveDomainNamePrefixUsername').style.display='';");
            pageController.Write("          break;");
            pageController.Write("      case 'WFG':");
            pageController.Write("          document.getElementById('HttpModuleSection').style.display='none';");
            pageController.Write("          document.getElementById('AuthenticationSilentSessionRefreshIFrameSection').style.display='none';");
            pageController.Write("          document.getElementById('RemoveDomainNamePrefixUsername').style.display='';");
            pageController.Write("          break;");
            pageController.Write("      case 'CUSTOM':");
            pageController.Write("          document.getElementById('AuthenticationSilentSessionRefreshIFrameSection').style.display='none';");
            pageController.Write("          document.getElementById('RemoveDomainNamePrefixUsername').style.display='';");
            pageController.Write("          break;");
            // For IIS the password settings button row is shown. The settings themselves are shown
            // or hidden depending on whether the button currently carries the class Enabled, so
            // switching back to IIS restores the earlier expanded or collapsed state.
            pageController.Write("      case 'IIS':");
            pageController.Write("          document.getElementById('HttpModuleSection').style.display='none';");
            pageController.Write("          document.getElementById('AuthenticationSilentSessionRefreshIFrameSection').style.display='none';");
            pageController.Write("          document.getElementById('ShowPasswordSettingsSection').style.display='';");
            pageController.Write("          document.getElementById('RemoveDomainNamePrefixUsername').style.display='';");
            pageController.Write("          var btn = $(\"#ShowPasswordSettingsButton\");");
            pageController.Write("          if(btn.hasClass(\"Enabled\")) {");
            pageController.Write("          	showPasswordSettings(btn);");
            pageController.Write("          } else {");
            pageController.Write("          	hidePasswordSettings(btn);");
            pageController.Write("          }");
            pageController.Write("          break;");
            // The five token-based providers share one case: it hides the HTTP module, password
            // and domain prefix rows and shows only the silent session refresh row. A new provider
            // option needs a case here too. Otherwise, selecting it would leave the layout set by
            // the APPLICATIVE pass.
            pageController.Write("      case 'auth0':");
            pageController.Write("      case 'okta':");
            pageController.Write("      case 'azure-v1':");
            pageController.Write("      case 'adfs':");
            pageController.Write("      case 'ms-identity-v2':");
            pageController.Write("          document.getElementById('HttpModuleSection').style.display='none';");
            pageController.Write("          document.getElementById('ShowPasswordSettingsSection').style.display='none';");
            pageController.Write("          document.getElementById('PasswordManagementModeSection').style.display='none';");
            pageController.Write("          document.getElementById('MaxLoginAttemptsSection').style.display='none';");
            pageController.Write("          document.getElementById('MinPasswordLengthSection').style.display='none';");
            pageController.Write("          document.getElementById('RemoveDomainNamePrefixUsername').style.display='none';");
            pageController.Write("          document.getElementById('AuthenticationSilentSessionRefreshIFrameSection').style.display='';");
            pageController.Write("          break;");
            pageController.Write("  }");
            pageController.Write("}");
            // Compares the chosen mode with the configured one. Choosing the configured mode hides
            // the message row; each of the six changes between V5, OWH and OWH_FIPS writes a
            // warning. Changes from V5 use the V5ToOWH label with the target mode as argument. The
            // other changes use the not-compatible label with the old and new mode names.
            pageController.Write("function displayPasswordManagementMessage(newValue)");
            pageController.Write("{");
            // The configured mode is written into the function as a string literal. Every
            // comparison is therefore against the value in effect when the page was rendered, not
            // against earlier selections made in the browser.
            pageController.Write("   var oldValue = \"" + passwordManagementMode + "\";");
            pageController.Write("   document.getElementById(\"PasswordManagementModeLabelSection\").style.display='';");
            pageController.Write("   document.getElementById(\"PasswordManagementModeLabel\").innerHTML='';");
            pageController.Write("   if(oldValue == newValue) {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabelSection\").style.display='none'");
            pageController.Write("   } else if((oldValue == \"\" || oldValue == \"V5\") && newValue == \"OWH\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeV5ToOWH", "<b>One-way Hashing (SHA256)</b>") + "\";");
            pageController.Write("   } else if((oldValue == \"\" || oldValue == \"V5\") && newValue == \"OWH_FIPS\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeV5ToOWH", "<b>One-way Hashing (SHA256 FIPS Compliant)</b>") + "\";");
            pageController.Write("   } else if(oldValue == \"OWH\" && newValue == \"V5\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeNotCompatible", new string[] { "<b>One-way Hashing (SHA256)</b>", "<b>Version 5</b>" }) + "\";");
            pageController.Write("   } else if(oldValue == \"OWH_FIPS\" && newValue == \"V5\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeNotCompatible", new string[] { "<b>One-way Hashing (SHA256 FIPS Compliant)</b>", "<b>Version 5</b>" }) + "\";");
            pageController.Write("   } else if(oldValue == \"OWH\" && newValue == \"OWH_FIPS\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeNotCompatible", new string[] { "<b>One-way Hashing (SHA256)</b>", "<b>One-way Hashing (SHA256 FIPS Compliant)</b>" }) + "\";");
            pageController.Write("   } else if(oldValue == \"OWH_FIPS\" && newValue == \"OWH\") {");
            pageController.Write("      document.getElementById(\"PasswordManagementModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementModeNotCompatible", new string[] { "<b>One-way Hashing (SHA256 FIPS Compliant)</b>", "<b>One-way Hashing (SHA256)</b>" }) + "\";");
            pageController.Write("   }");
            pageController.Write("}");
            // Same pattern for the symmetric encryption mode, and it also drives the star before
            // the encryption key. The star is shown whenever the chosen mode is AES, whether
            // configured so or newly chosen from V5. Going from AES back to V5 also removes the
            // error class from the key field.
            pageController.Write("function displayPasswordSymmetricEncryptionMessage(newValue)");
            pageController.Write("{");
            pageController.Write("   var oldValue = \"" + passwordSymmetricEncryptionMode + "\";");
            pageController.Write("   document.getElementById(\"PasswordSymmetricEncryptionModeLabelSection\").style.display='';");
            pageController.Write("   document.getElementById(\"PasswordSymmetricEncryptionModeLabel\").innerHTML='';");
            pageController.Write("   document.getElementById(\"RequiredEncryptionLabel\").innerHTML = \" \";");
            pageController.Write("   if(oldValue == newValue) {");
            // When the selection returns to the configured value, the star follows that value:
            // shown for AES and blank for V5.
            pageController.Write("      if(oldValue == \"AES\") {");
            pageController.Write("          document.getElementById(\"RequiredEncryptionLabel\").innerHTML = \"* \";");
            pageController.Write("      }");
            pageController.Write("      else if(oldValue == \"V5\") {");
            pageController.Write("          document.getElementById(\"RequiredEncryptionLabel\").innerHTML = \" \";");
            pageController.Write("      }");
            pageController.Write("      document.getElementById(\"PasswordSymmetricEncryptionModeLabelSection\").style.display='none'");
            pageController.Write("   } else if((oldValue == \"\" || oldValue == \"V5\") && newValue == \"AES\") {");
            pageController.Write("      document.getElementById(\"PasswordSymmetricEncryptionModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordSymmetricEncryptionModeAES_V5", "<b>AES (FIPS Compliant)</b>") + "\";");
            pageController.Write("      document.getElementById(\"RequiredEncryptionLabel\").innerHTML = \"* \";");
            pageController.Write("   } else if(oldValue == \"AES\" && newValue == \"V5\") {");
            pageController.Write("      document.getElementById(\"PasswordSymmetricEncryptionModeLabel\").innerHTML = \"*" + pageController.GetLabel("AdmConfigMainPanelPasswordSymmetricEncryptionModeAES_V5", "<b>Version 5</b>") + "\";");
            pageController.Write("      document.getElementById(\"APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_KEY\").classList.remove(\"error\")");
            pageController.Write("      document.getElementById(\"RequiredEncryptionLabel\").innerHTML = \" \";");
            pageController.Write("   }");
            pageController.Write("}");
            // - Enable Engine Database Source Mode radio buttons when checkbox has been checked
            pageController.Write("function enableMultiDatabaseModeSection()");
            pageController.Write("{");
            // Enables every MULTI_DATABASE_MODE box when MULTI_DATABASE is ticked and disables
            // them all otherwise. This matches the disabled attribute written for the boxes when
            // the distributed source is off. Disabled checkboxes are not submitted with the form.
            pageController.Write("  for (var i=0; i < document.FORM_SAVE.MULTI_DATABASE_MODE.length; i++)");
            pageController.Write("  {");
            pageController.Write("    document.FORM_SAVE.MULTI_DATABASE_MODE[i].disabled=!document.FORM_SAVE.MULTI_DATABASE.checked;");
            pageController.Write("  }");
            pageController.Write("}");
            // - Enable Domain Prefix text box when radio button has been checked
            pageController.Write("function changeRemoveDomainPrefixValue()");
            pageController.Write("{");
            // Called by the second remove-domain-prefix radio. The first radio disables the text
            // box inline, so the box is editable only while the custom prefix radio is chosen.
            pageController.Write("  document.getElementById('SECURITY_REMOVE_DOMAIN_PREFIX_VALUE').disabled=false;");
            pageController.Write("}");
            // Accepts an entry of the form day/month. An empty entry fails. The day must be a
            // number from 1 to 31 and the month from 1 to 12, each checked on its own, so "31/2"
            // passes. "5" fails because its month part is undefined and isNaN(undefined) is true.
            pageController.Write("function isValidSpecialDayOff(specialDaysOff) {");
            pageController.Write("  if (specialDaysOff == '') {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            // Only the parts before the first and second slash are read, so any text after a
            // second slash is not examined.
            pageController.Write("  var day = specialDaysOff.split('/')[0];");
            pageController.Write("  if (isNaN(day) || !((customParseInt(day) >= 1) && (customParseInt(day) <= 31))) {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  var month = specialDaysOff.split('/')[1];");
            pageController.Write("  if (isNaN(month) || !((customParseInt(month) >= 1) && (customParseInt(month) <= 12))) {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");
            // Normalises each entry to numbers without leading zeros, e.g. "01/05" becomes "1/5".
            // It expects entries that already passed isValidSpecialDayOff, and it returns an
            // array, not a string.
            pageController.Write("function formatSpecialDaysOff(specialDaysOff) {");
            pageController.Write("  var arrSpecialDaysOff = trim(specialDaysOff).split(',');");
            pageController.Write("  for (var i=0; i < arrSpecialDaysOff.length; i++) {");
            pageController.Write("      var day = customParseInt(trim(arrSpecialDaysOff[i]).split('/')[0]);");
            pageController.Write("      var month = customParseInt(trim(arrSpecialDaysOff[i]).split('/')[1]);");
            pageController.Write("      arrSpecialDaysOff[i] = day + '/' + month");
            pageController.Write("  }");
            pageController.Write("  return arrSpecialDaysOff;");
            pageController.Write("}");
            // Older JavaScript engines read a leading zero in parseInt as octal, where "08" and
            // "09" give 0. These two values are therefore mapped directly, and every other value
            // goes to parseInt; "07" gives 7 either way.
            pageController.Write("function customParseInt(value) {");
            pageController.Write("  if (value == '08') {");
            pageController.Write("      return 8;");
            pageController.Write("  } else if (value == '09') {");
            pageController.Write("      return 9;");
            pageController.Write("  } else {");
            pageController.Write("      return parseInt(value);");
            pageController.Write("  }");
            pageController.Write("}");
            // Keeps the SMTP username and password paired: each becomes required exactly when the
            // other is non-empty. Dropping the requirement also removes a leftover error class. It
            // runs on username change and on password blur.
            pageController.Write("function isUsernameOrPasswordRequired() {");
            pageController.Write("  if(!document.getElementById(\"SMTP_USERNAME\").value) {");
            pageController.Write("      document.getElementById(\"SMTP_PASSWORD\").required = false;");
            pageController.Write("      document.getElementById(\"SMTP_PASSWORD\").classList.remove(\"error\")");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById(\"SMTP_PASSWORD\").required = true;");
            pageController.Write("  }");
            pageController.Write("  if (!document.getElementById(\"SMTP_PASSWORD\").value) {");
            pageController.Write("      document.getElementById(\"SMTP_USERNAME\").required = false;");
            pageController.Write("      document.getElementById(\"SMTP_USERNAME\").classList.remove(\"error\")");
            pageController.Write("  }");
            pageController.Write("  else {");
            pageController.Write("      document.getElementById(\"SMTP_USERNAME\").required = true;");
            pageController.Write("  }");
            pageController.Write("}");
            // Two bodies are possible. Without a stored password, the field counts as changed when
            // its trimmed value is non-empty. With one, the field is compared with the padded
            // spaces written as its initial value: any other content, or an empty field, counts as
            // changed. Focusing the field empties it through clearPasswordInput, so clicking into
            // it counts as a change.
            pageController.Write("function isSmtpPasswordUpdated() {");
            if (string.IsNullOrEmpty(applicationSmtpPassword))
            {
                pageController.Write("  return trim(document.getElementById('SMTP_PASSWORD').value) != '';");
            }
            else
            {
                // The placeholder holds only spaces, so it can sit inside the single-quoted script
                // string as it is.
                pageController.Write("  return document.getElementById('SMTP_PASSWORD').value != '" + applicationSmtpPassword + "' || document.getElementById('SMTP_PASSWORD').value == '';");
            }
            pageController.Write("}");
            // Bound to the password field's onfocus, so the padded placeholder is removed before
            // typing starts.
            pageController.Write("function clearPasswordInput() {");
            pageController.Write("  document.getElementById('SMTP_PASSWORD').value = '';");
            pageController.Write("}");

            pageController.Write("</script>");
            pageController.Write("</head>");

            pageController.GetGlobalJsScript();

            if (isMailTestSent)
            {
                pageController.Write("<script type=\"text/javascript\">checkSmtpServer()</script>");
            }

            // The main form posts back to the same script path. Submission runs checkFormValidity
            // first, and validateForm runs only when it returns true, because && stops at the
            // first false operand.
            pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return (checkFormValidity() && validateForm())\">");

            // QUERY is fixed to GENERAL_SAVE for this form. The hidden test form below has its own
            // QUERY, which the check functions overwrite. LANGUAGE_PREF is written into both
            // forms.
            pageController.RegisterHiddenField("QUERY", "GENERAL_SAVE");
            pageController.RegisterHiddenField("REDIRECT_QUERY", String.Empty);
            pageController.RegisterHiddenField("CLOSE", String.Empty);
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
            // - Page header

            pageController.ShowHeader("GENERAL");
            // Everything up to the footer sits in the formSaveDiv container and one MainPanel
            // table of three columns: label, value and a test link or blank cell.
            pageController.Write("<div id=\"formSaveDiv\">");
            pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");
            // - Database connection
            pageController.Write("<tr class=\"Row\">");
            // Each section starts with a title row spanning all three columns; the database one
            // also carries the legend for the required-field star.
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelDbms") + "</span>", false);
            pageController.Write("<div class=\"RequiredLabelTitle\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequiredFieldLabel") + "</span>");
            pageController.Write("</div>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"><img class=\"SpacerCellLabel\" src=\"" + pageController.ImagesFolderPath + "spacer.gif\"></td>");
            pageController.Write("<td class=\"Cell\">&nbsp;</td>");
            pageController.Write("<td class=\"Cell\"><img class=\"SpacerCellLinkValue\" src=\"" + pageController.ImagesFolderPath + "spacer.gif\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelProviderName") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" name=\"PROVIDER_NAME\" onchange=\"blnDataChanged=true\">", false);
            // Only the SQL Server provider is offered. It is marked selected only when the
            // configured provider name matches exactly; otherwise, the single-choice select shows
            // it anyway as its first option.
            pageController.Write("<option value=\"System.Data.SqlClient\"" + ((masterDatabaseProviderName == "System.Data.SqlClient") ? " selected=\"selected\"" : "") + ">Microsoft SQL Server</option>", false);
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel AlignWithTextarea\">", false);

            // Enterprise and Trial editions label this field as the master connection string,
            // matching the extra read-only field those editions get below. Other editions, or
            // missing license properties, get the plain label.
            if ((pageController.LicenseProperties != null) && ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise) || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial)))
            {
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMasterDatabaseConnectionString") + "</span>", false);
            }
            else
            {
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelConnectionString") + "</span>", false);
            }
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The connection string goes into the textarea as stored. The MainDbSource entry must
            // exist, since its ProviderName is read at the start and its ConnectionString here.
            pageController.Write("<textarea class=\"MultiLineInput required\" rows=\"3\" onchange=\"blnDataChanged=true\" name=\"MASTER_CONNECTION_STRING\">" + ConfigurationManager.ConnectionStrings["MainDbSource"].ConnectionString + "</textarea>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("<a class=\"Link Test\" href=\"javascript:checkDbmsConnection(document.getElementById('FORM_SAVE').PROVIDER_NAME.value, document.getElementById('FORM_SAVE').MASTER_CONNECTION_STRING.value);\">" + pageController.GetLabel("GeneralTestLink") + "</a>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // - Read-only database and distributed database options
            if (pageController.LicenseProperties != null)
            {
                // The read-only connection string, the distributed source switch and all feature
                // checkboxes are written only for Enterprise and Trial editions. These are the
                // same editions whose form check requires the read-only string.
                if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise) || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial))
                {
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellLabel AlignWithTextarea\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelReadonlyDatabaseConnectionString") + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">", false);
                    // A missing ReadonlyDbSource entry gives an empty textarea instead of an
                    // error.
                    pageController.Write("<textarea class=\"MultiLineInput\" rows=\"3\" onchange=\"blnDataChanged=true\" name=\"READONLY_CONNECTION_STRING\">" + ((ConfigurationManager.ConnectionStrings["ReadonlyDbSource"] != null) ? ConfigurationManager.ConnectionStrings["ReadonlyDbSource"].ConnectionString : String.Empty) + "</textarea>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellLinkValue\">", false);
                    pageController.Write("<a class=\"Link Test\" href=\"javascript:checkDbmsConnection(document.getElementById('FORM_SAVE').PROVIDER_NAME.value, document.getElementById('FORM_SAVE').READONLY_CONNECTION_STRING.value);\">" + pageController.GetLabel("GeneralTestLink") + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellLabel\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabase") + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">", false);
                    // Ticking or unticking this box runs enableMultiDatabaseModeSection, which
                    // enables or disables every feature checkbox below.
                    pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE\" value=\"Y\" type=\"checkbox\" " + (applicationEnableDistributedDatabaseSource ? "checked=\"checked\" " : string.Empty) + " onClick=\"javascript:enableMultiDatabaseModeSection();\"></input>", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabaseText") + "</span>");
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                    pageController.Write("</tr>");

                    // - Portal GUI
                    pageController.Write("<tr class=\"Row\" >");
                    pageController.Write("<td class=\"CellLabel CellLabelCheckboxAlign\" >", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalSection") + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">");
                    pageController.Write("<table class=\"SubTable SubTable3Column\" cellpadding=\"0\" cellspacing=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    // Each feature box posts a power of two under the shared name
                    // MULTI_DATABASE_MODE. It is ticked when AND-ing the stored mask with its enum
                    // member gives a non-zero result, so a mask of 0 ticks no box. Every box is
                    // written disabled while the distributed source is off.
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"1\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Home) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalHome") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"2\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.NewRequest) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalNewRequest") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"4\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Views) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalViews") + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"8\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Requests) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalRequests") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"16\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Actions) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalActions") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"32\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Assignments) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalAssignments") + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"64\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Team) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalTeam") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"128\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Delegations) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalDelegations") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"256\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Search) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalSearch") + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"512\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.FollowUp) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalFollowUp") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"1024\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.Statistics) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabasePortalStatistics") + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                    pageController.Write("</tr>");

                    // - Modules
                    pageController.Write("<tr class=\"Row\" >");
                    pageController.Write("<td class=\"CellLabel CellLabelCheckboxAlign\" >", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabaseModulesSection") + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellValue\">");
                    pageController.Write("<table class=\"SubTable SubTable3Column\" cellpadding=\"0\" cellspacing=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    // The module features continue the same doubling sequence after the portal
                    // features, with values 2048 and 4096.
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"2048\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.RssPortlet) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabaseModulesRssPortlet") + "</span></td>");
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"MULTI_DATABASE_MODE\" value=\"4096\" type=\"checkbox\"" + ((applicationMultiDatabaseMode & (int)DistributedDatabaseSourceModeList.WebServiceApi) > 0 ? " checked=\"checked\"" : string.Empty) + (applicationEnableDistributedDatabaseSource ? string.Empty : " disabled") + "></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMultiDatabaseModulesWebServiceApi") + "</span></td>");
                    // Add dummy cell to keep the checkboxes aligned with the ones above
                    pageController.Write("<td class=\"Cell CheckboxCell3Columns\" style=\"visibility:hidden;\"><input class=\"CheckBox\" name=\"NULL\" value=\"0\" type=\"checkbox\"></input><span class=\"Label\">null</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            }

            // - Url definition
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelAddress") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWebSiteUrl") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The test functions read this field as FORM_SAVE.APPLICATION_URL, and every path test
            // also sends the URL, so all of them depend on this name.
            pageController.Write("<input class=\"InputText required\" onchange=\"blnDataChanged=true\" name=\"APPLICATION_URL\" value=\"" + applicationUrl + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("<a class=\"Link Test\" href=\"javascript:checkWebSiteUrl()\" >" + pageController.GetLabel("GeneralTestLink") + "</a>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // - SMTP server definition
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtp") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel CellLabelRadioAlign\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpDeliveryMethod") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<table class=\"SubTable\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Only one radio is checked, because smtpDeliveryMethod holds either SmtpServer or
            // PickupDirectory: this one for SmtpServer, the pickup radio otherwise.
            pageController.Write("<td class=\"Cell\"><input type=\"radio\" class=\"RadioButton\" value=\"SmtpServer\" name=\"SMTP_DELIVERY_METHOD\" " + ((smtpDeliveryMethod == "SmtpServer") ? " checked=\"checked\"" : " ") + " onchange=\"blnDataChanged=true\" ></input></td>");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServer") + "</span></td>");
            pageController.Write("<td class=\"Cell\"><input type=\"radio\" class=\"RadioButton\" value=\"PickupDirectory\" name=\"SMTP_DELIVERY_METHOD\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " checked=\"checked\"") + " onchange=\"blnDataChanged=true\" ></input></td>");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpPickupDirectory") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // Every SMTP server row is hidden when the delivery method is PickupDirectory, and the
            // pickup folder row uses the inverse test, so only one group is visible on load.
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerURI") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"SMTP_SERVER\" value=\"" + smtpServer + "\" type=\"text\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("<a href=\"javascript:checkSmtpServer()\" class=\"Link Test\">" + pageController.GetLabel("GeneralTestLink") + "</a>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerPort") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The port is shown as stored, with no default. It is not marked required, unlike the
            // timeout below, which is required and positive.
            pageController.Write("<input class=\"InputText digits maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"SMTP_PORT\" id=\"SMTP_PORT\" value=\"" + smtpServerPort + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerEnableSsl") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Ticked when SSL was exactly Y; sendMail maps its state to Y or an empty string for
            // the test request.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"SMTP_ENABLE_SSL\" name=\"SMTP_ENABLE_SSL\" type=\"checkbox\" value=\"Y\" " + (smtpEnableSsl ? "checked=\"checked\" " : String.Empty) + "></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerUsername") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText username\" onchange =\"isUsernameOrPasswordRequired();blnDataChanged=true\" name=\"SMTP_USERNAME\" id=\"SMTP_USERNAME\" value=\"" + smtpServerUsername + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerPassword") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The field starts with the padded placeholder, not the password. Focus empties it,
            // and blur updates the username requirement. isSmtpPasswordUpdated compares its
            // content against the placeholder.
            pageController.Write("<input type=\"password\" title=\"" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerPassword") + "\" class=\"InputText RaToggle\" onfocus=\"clearPasswordInput();\" onblur=\"isUsernameOrPasswordRequired();\" onchange=\"blnDataChanged=true\" id=\"SMTP_PASSWORD\" name=\"SMTP_PASSWORD\"  value=\"" + (applicationSmtpPassword ?? string.Empty) + "\"></input>", false);
            pageController.Write("<input type=\"hidden\" id=\"SMTP_PASSWORD_UPD\" name=\"SMTP_PASSWORD_UPD\" value=\"N\"  />");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row SmtpServerSettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " " : " style=\"display:none;\" ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpServerTimeout") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Entered and displayed in seconds, from the integer division of the stored
            // milliseconds.
            pageController.Write("<input class=\"InputText required positive digits maxlengthint\" maxlength=\"6\" datatype=\"INT\" onchange=\"blnDataChanged=true\" name=\"SMTP_SERVER_TIMEOUT\" value=\"" + stringSmtpServerTimeout + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // The pickup folder row uses the inverse of the SMTP rows' visibility test. Its Test
            // link calls the same checkSmtpServer toggle as the server URI row.
            pageController.Write("<tr class=\"Row PickupDirectorySettings\" " + ((smtpDeliveryMethod == "SmtpServer") ? " style=\"display:none;\" " : " ") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSmtpPickupDirectoryLocation") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"SMTP_PICKUP_FOLDER\" value=\"" + smtpPickupDirectory + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("<a href=\"javascript:checkSmtpServer()\" class=\"Link Test\">" + pageController.GetLabel("GeneralTestLink") + "</a>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr id=\"SENDER_MAIL_SECTION\" class=\"Row\" style=\"display:none\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSenderMail") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The sender field starts hidden with its row and is prefilled from
            // EngineNotificationDefaultSender; sendMail copies it into the test request.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"SENDER_MAIL\" value=\"" + (ConfigurationManager.AppSettings["EngineNotificationDefaultSender"]) + "\" type=\"text\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr id=\"RECIPIENT_MAIL_SECTION\" class=\"Row\" style=\"display:none\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelRecipientMail") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Changing the recipient runs contentClone, which copies it to the sender when that
            // field is empty. The Send link next to it then calls sendMail.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true;contentClone()\" name=\"RECIPIENT_MAIL\" value=\"\" type=\"text\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("<a href=\"javascript:sendMail()\" class=\"Link Test\">" + pageController.GetLabel("GeneralConfigMainPanelSendMail") + "</a>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // - Messaging definition
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessaging") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingProvider") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Provider and API URL are read-only; a readonly input is still submitted with the
            // form, unlike a disabled one.
            pageController.Write("<input class=\"InputText\" readonly onchange=\"blnDataChanged=true\" name=\"MESSAGING_PROVIDER\" value=\"" + messagingProvider + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingApiUrl") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\" readonly onchange=\"blnDataChanged=true\" name=\"MESSAGING_API_URL\" value=\"" + messagingApiUrl + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingAccountSid") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"MESSAGING_ACCOUNT_SID\" value=\"" + messagingAccountSid + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingToken") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"MESSAGING_AUTH_TOKEN\" value=\"" + messagingAuthToken + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingFromNumber") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"InputText\"  onchange=\"blnDataChanged=true\" name=\"MESSAGING_FROM_NUMBER\" value=\"" + messagingFromNumber + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogs") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Ticked when the log setting was Y in either letter case.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"MESSAGING_ENABLED_LOGS\" name=\"MESSAGING_ENABLED_LOGS\" value=\"Y\" type=\"checkbox\" " + (applicationMessagingEnabledLogs ? "checked=\"checked\" " : String.Empty) + "></input>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMessagingEnableLogsYes") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Anthentification definition
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelAuthentification") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            // - Authentification mode
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelMode") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<table class=\"SubTable\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td td class=\"Cell\">");
            // - Authentication mode selection
            pageController.Write("<select name=\"AUTHENTICATION_MODE\" id=\"selecteBoxAthentication\" onchange=\"authenticationModeSelect();blnDataChanged=true\">");
            // The select posts its value as AUTHENTICATION_MODE, and its change runs
            // authenticationModeSelect. IIS is preselected when no
            // ApplicationSecurityAuthenticationModule registration was found in the configuration.
            pageController.Write("<option  value=\"IIS\" " + (removeDomainNameActivated ? "" : " selected") + ">" + pageController.GetLabel("GeneralConfigMainPanelIISMode") + "</option>");
            // WFG is preselected when the module is registered with the AuthenticationModule type
            // or with no type at all. The non-short-circuit & still gives the same boolean result
            // as && here.
            pageController.Write("<option  value=\"WFG\" " + (((applicationAuthenticationModule == null || applicationAuthenticationModule == "Selnotec.Security.Http.AuthenticationModule") & removeDomainNameActivated) ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelWfgMethod") + "</option>");
            // CUSTOM is preselected for any other registered type except the JWT module type. A
            // registration with the JWT type therefore preselects neither WFG nor CUSTOM, leaving
            // the choice to the provider options below.
            pageController.Write("<option  value=\"CUSTOM\" " + (((applicationAuthenticationModule != null && (applicationAuthenticationModule != "Selnotec.Security.Http.AuthenticationModule") && (applicationAuthenticationModule != "Selnotec.Security.Http.JWTAuthenticationModule")) & removeDomainNameActivated) ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelCustomMethod") + "</option>");
            // The five provider options are preselected from ApplicationSecurityAuthProvider by
            // exact, case-sensitive comparison. Each value must also match a case in
            // hideAuthSections.
            pageController.Write("<option  value=\"azure-v1\" " + ((applicationAuthenticationMode == "azure-v1") ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelAzureV1Method") + "</option>");
            pageController.Write("<option  value=\"auth0\" " + ((applicationAuthenticationMode == "auth0") ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelAuth0Method") + "</option>");
            pageController.Write("<option  value=\"adfs\" " + ((applicationAuthenticationMode == "adfs") ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelADFSMethod") + "</option>");
            pageController.Write("<option  value=\"okta\" " + ((applicationAuthenticationMode == "okta") ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelOktaMethod") + "</option>");
            pageController.Write("<option  value=\"ms-identity-v2\" " + ((applicationAuthenticationMode == "ms-identity-v2") ? " selected" : "") + ">" + pageController.GetLabel("GeneralConfigMainPanelMSIdentityV2Method") + "</option>");
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Authentication silent session refresh IFrame for token based authentication
            pageController.Write("<tr id=\"AuthenticationSilentSessionRefreshIFrameSection\" class=\"Row\" " + (String.IsNullOrEmpty(applicationAuthenticationMode) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelAuthSilentSessionRefreshLabel") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The row holding this box is hidden on load when no provider is configured. The box
            // is ticked unless the setting was exactly N.
            pageController.Write("<input class=\"CheckBox\" onchange=\"blnDataChanged=true\" id=\"AUTHENTICATION_SILENT_SESSION_REFRESH_IFRAME\" name=\"AUTHENTICATION_SILENT_SESSION_REFRESH_IFRAME\" value=\"Y\" type=\"checkbox\" " + (authenticationSilentSessionRefreshIFrame ? "checked=\"checked\" " : String.Empty) + "></input>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelAuthSilentSessionRefreshEnableIFrame") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Http module name
            pageController.Write("<tr id=\"HttpModuleSection\" class=\"Row\"" + ((String.IsNullOrEmpty(applicationAuthenticationModule) || !String.IsNullOrEmpty(applicationAuthenticationMode) || applicationAuthenticationModule == "Selnotec.Security.Http.AuthenticationModule" || applicationAuthenticationModule == "Selnotec.Security.Http.JWTAuthenticationModule") ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelHttpModule") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The row holding this field is visible on load only for a registered type other than
            // the two built-in module types while no provider is set, matching the CUSTOM
            // preselection. The field shows the registered type name.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"HTTP_MODULE\" value=\"" + applicationAuthenticationModule + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // The password settings button row is hidden when a non-empty module type other than
            // the JWT one is known, or a provider is set. It therefore shows when no type is known
            // or the type is JWT, and no provider is set. The hidden SAVE_PASSWORD_SETTINGS
            // written next holds Y when a security module registration was found, N otherwise.
            pageController.Write("<tr id=\"ShowPasswordSettingsSection\" class=\"Row\" " + (((!String.IsNullOrEmpty(applicationAuthenticationModule) && applicationAuthenticationModule != "Selnotec.Security.Http.JWTAuthenticationModule") || !String.IsNullOrEmpty(applicationAuthenticationMode)) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<a id=\"ShowPasswordSettingsButton\" class=\"LinkSmallButton\" href=\"javascript:togglePasswordSettings()\">" + pageController.GetLabel("GeneralConfigMainPanelShowPasswordSettingsButton") + "</a>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // - Save password settings
            pageController.Write("<input type=\"hidden\" id=\"SAVE_PASSWORD_SETTINGS\" name=\"SAVE_PASSWORD_SETTINGS\" value=\"" + (removeDomainNameActivated ? "Y" : "N") + "\"/>");
            // - Password management mode
            Hashtable passwordManagementLabels = new Hashtable();

            // Keys are the stored mode codes and values the option texts; passwordManagementMode
            // is passed to BuildSelectOptions as the current value.
            passwordManagementLabels.Add("V5", "Version 5 (Legacy)");
            passwordManagementLabels.Add("OWH", "One-way Hashing (SHA256)");
            passwordManagementLabels.Add("OWH_FIPS", "One-way Hashing (SHA256 FIPS Compliant)");

            // This row and the login attempt and minimum length rows below share one rule. They
            // are visible on load only when a security module is registered, its type is not the
            // JWT module and no token provider is set.
            pageController.Write("<tr id=\"PasswordManagementModeSection\" class=\"Row\" " + (((!removeDomainNameActivated) || (applicationAuthenticationModule == "Selnotec.Security.Http.JWTAuthenticationModule") || !String.IsNullOrEmpty(applicationAuthenticationMode)) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelPasswordManagementMode") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" onchange=\"blnDataChanged=true; displayPasswordManagementMessage(this.value);\" name=\"PASSWORD_MANAGEMENT_MODE\">", false);
            pageController.BuildSelectOptions(passwordManagementLabels, passwordManagementMode);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Hidden until displayPasswordManagementMessage writes a warning into the span inside
            // it.
            pageController.Write("<tr id=\"PasswordManagementModeLabelSection\" class=\"Row\" style=\"display:none\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<span id=\"PasswordManagementModeLabel\" class=\"Label\" style=\"color:#EA6748;\"></span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // - Max Login Attempts
            pageController.Write("<tr id=\"MaxLoginAttemptsSection\" class=\"Row\" " + (((!removeDomainNameActivated) || (applicationAuthenticationModule == "Selnotec.Security.Http.JWTAuthenticationModule") || !String.IsNullOrEmpty(applicationAuthenticationMode)) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelMaxLoginAttempts") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Required digits field holding the value parsed at the start, 5 by default.
            pageController.Write("<input class=\"InputText digits required maxlengthint\" maxlength=\"6\" onchange=\"blnDataChanged=true\" datatype=\"INT\" name=\"MAX_LOGIN_ATTEMPTS\" value=\"" + maxLoginAttempts.ToString() + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Minimum password length
            pageController.Write("<tr id=\"MinPasswordLengthSection\" class=\"Row\" " + (((!removeDomainNameActivated) || (applicationAuthenticationModule == "Selnotec.Security.Http.JWTAuthenticationModule") || !String.IsNullOrEmpty(applicationAuthenticationMode)) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("AdmConfigMainPanelMinPasswordLength") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Also marked positive; shows 8 when the setting is missing or empty.
            pageController.Write("<input class=\"InputText required digits positive maxlengthint\" maxlength=\"6\" onchange=\"blnDataChanged=true\" name=\"MINIMUM_PASSWORD_LENGTH\" value=\"" + minimumPasswordLength.ToString() + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Remove domain name prefix
            pageController.Write("<tr id=\"RemoveDomainNamePrefixUsername\" class=\"Row\" " + (!String.IsNullOrEmpty(applicationAuthenticationMode) ? "style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellLabel CellLabelRadioAlign\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelRemoveDomainNamePrefix") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<table class=\"SubTable\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The row is hidden on load whenever a token provider is configured, as
            // hideAuthSections also does for those providers. Choosing this radio posts _all and
            // disables the text box. The other radio posts an empty value and enables the box
            // through changeRemoveDomainPrefixValue.
            pageController.Write("<td class=\"Cell\"><input class=\"RadioButton\" value=\"_all\" name=\"SECURITY_REMOVE_DOMAIN_PREFIX\" type=\"radio\"" + ((applicationSecurityRemoveDomainPrefix == "_all") ? " checked=\"checked\"" : "") + " onchange=\"blnDataChanged=true\" onclick=\"document.getElementById('SECURITY_REMOVE_DOMAIN_PREFIX_VALUE').disabled=true\"></input></td>");
            pageController.Write("<td class=\"Cell\" style=\"width:100%\"><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelRemoveDomainNamePrefixAll") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><input class=\"RadioButton\" name=\"SECURITY_REMOVE_DOMAIN_PREFIX\" value=\"\" type=\"radio\"" + ((applicationSecurityRemoveDomainPrefix != "_all") ? " checked=\"checked\" " : "") + " onclick=\"changeRemoveDomainPrefixValue()\" onchange=\"blnDataChanged=true\"></input></td>");
            // Shows the configured prefix unless it is _all, in which case the box is empty and
            // disabled; a disabled input is not submitted.
            pageController.Write("<td class=\"Cell\"><input class=\"InputText\" id=\"SECURITY_REMOVE_DOMAIN_PREFIX_VALUE\" name=\"SECURITY_REMOVE_DOMAIN_PREFIX_VALUE\" type=\"text\" value=\"" + ((applicationSecurityRemoveDomainPrefix == "_all") ? String.Empty : applicationSecurityRemoveDomainPrefix) + "\" onchange=\"blnDataChanged=true\"" + ((applicationSecurityRemoveDomainPrefix == "_all") ? " disabled=\"disabled\"" : "") + "></input></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Misc security settings definition
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSecurity") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            Hashtable passwordSymmetricEncryptionLabels = new Hashtable();

            // Encryption mode codes and their option texts; passwordSymmetricEncryptionMode, V5 by
            // default, is the current value passed to BuildSelectOptions.
            passwordSymmetricEncryptionLabels.Add("AES", "AES (FIPS Compliant)");
            passwordSymmetricEncryptionLabels.Add("V5", "Version 5 (Legacy)");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelConfigPasswordManagementMode") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<table class=\"SubTable\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellValue SecuritySubTable1Column CellWithoutVerticalPadding\">", false);
            pageController.Write("<select class=\"Select \" onchange=\"blnDataChanged=true; displayPasswordSymmetricEncryptionMessage(this.value);\" name =\"APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_MODE\" id =\"APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_MODE\">", false);
            pageController.BuildSelectOptions(passwordSymmetricEncryptionLabels, passwordSymmetricEncryptionMode);
            pageController.Write("</select>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellLabel CellWithoutVerticalPadding\">", false);
            // The star is written here for AES, and displayPasswordSymmetricEncryptionMessage
            // rewrites it when the selection changes.
            pageController.Write("<span class=\"EncryptionLabel\"><span class=\"RequiredLabel\" id=\"RequiredEncryptionLabel\">" + ((passwordSymmetricEncryptionMode == "AES") ? " * " : "") + "</span><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelEncryptionKey") + "</span></span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue CellWithoutVerticalPadding EncryptionKeyCell\">", false);
            // Prefilled with the configured key; focusing the field empties it, so editing always
            // starts from a blank value.
            pageController.Write("<input type=\"password\" class=\"InputText RaToggle passwordencryptionkey\" onfocus=\"javascript:this.value='';\" onchange=\"blnDataChanged=true\" id=\"APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_KEY\" name=\"APPLICATION_PASSWORD_SYMMETRIC_ENCRYPTION_KEY\"  value=\"" + applicationPasswordSymmetricEncryptionKey + "\"></input>", false);
            pageController.Write("</td>");

            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr id=\"PasswordSymmetricEncryptionModeLabelSection\" class=\"Row\" style=\"display:none\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<span id=\"PasswordSymmetricEncryptionModeLabel\" class=\"Label\" style=\"color:#EA6748;\"></span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWfgAdministratorUsername") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Required field showing EngineServiceImpersonificationUsername as stored.
            pageController.Write("<input class=\"InputText required\" onchange=\"blnDataChanged=true\" name=\"WFG_ADMIN_USERNAME\" value=\"" + serviceImpersonificationUsername + "\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // - Working hours configuration
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWorkingDaysAndHours") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\" >", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelDefaultTimeZone") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<select class=\"Select\" name=\"DEFAULT_TIME_ZONE\" onchange=\"blnDataChanged=true\">");
            // timeZones is filled here and used by both time zone selects, so it must be complete
            // before the first BuildSelectOptions call. Each entry maps an identifier to a display
            // name. The default zone is passed as the integer parsed earlier and the working-hour
            // zone as the stored string.
            foreach (Selnotec.My.Globalization.TimeZoneInformation aTimeInfo in allTimeInfos)
            {
                timeZones.Add(aTimeInfo.Identifier, aTimeInfo.DisplayName);
            }
            pageController.BuildSelectOptions(timeZones, defaultTimeZoneId);
            pageController.Write("</select></td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel CellLabelCheckboxAlign\" >", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOff") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<table class=\"SubTable\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Monday to Saturday come first with values 2 to 7, and each box is ticked from its
            // flag. This is the same numbering the EngineWeekDaysOff parsing uses.
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"2\" type=\"checkbox\"" + ((weekDayOffMonday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffMonday") + "</span></td>");
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"3\" type=\"checkbox\"" + ((weekDayOffTuesday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffTuesday") + "</span></td>");
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"4\" type=\"checkbox\"" + ((weekDayOffWednesday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffWednesday") + "</span></td>");
            pageController.Write("<td class=\"Cell\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"5\" type=\"checkbox\"" + ((weekDayOffThursday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffThursday") + "</span></td>");
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"6\" type=\"checkbox\"" + ((weekDayOffFriday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffFriday") + "</span></td>");
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"7\" type=\"checkbox\"" + ((weekDayOffSaturday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffSaturday") + "</span></td>");
            // Sunday is written last but posts 1, matching the "1" case of the week-day parsing.
            pageController.Write("<td class=\"Cell\"><input class=\"CheckBox\" onchange=\"blnDataChanged=true\" name=\"WEEK_DAYS_OFF\" value=\"1\" type=\"checkbox\"" + ((weekDayOffSunday) ? " checked=\"checked\"" : "") + "\"></input><span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWeekDaysOffSunday") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWorkingHourBegin") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Start and end are required and carry the time class; the stored strings are shown as
            // they are.
            pageController.Write("<input class=\"InputText required time\" datatype=\"STRING\" style=\"width:45px\" onchange=\"blnDataChanged=true\" name=\"WORK_HOUR_START\" id=\"WORK_HOUR_START\" value=\"" + engineWorkHourStart + "\" /></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"RequiredLabel\">* </span>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWorkingHourEnd") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<input class=\"InputText required time\" datatype=\"STRING\" style=\"width:45px\" onchange=\"blnDataChanged=true\" name=\"WORK_HOUR_END\" id=\"WORK_HOUR_END\"  value=\"" + engineWorkHourEnd + "\" /></input>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelWorkingHourTimeZone") + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<select class=\"Select\" name=\"WORK_HOUR_TIMEZONE\" onchange=\"blnDataChanged=true\">");
            // An extra first option of value 0 stands for the server's own time zone, ahead of the
            // listed zones.
            pageController.Write("<option value=\"" + 0 + "\" >" + pageController.GetLabel("GeneralConfigMainPanelWorkingHourServerTimeZone") + "</option>");
            pageController.BuildSelectOptions(timeZones, engineWorkHourTimeZone);
            pageController.Write("</select></td>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelDaysOffCountry") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" name=\"ENGINE_COUNTRY_DAYS_OFF\" onchange=\"blnDataChanged=true\">", false);
            // Options come from the sorted country list. The configured EngineCountryDaysOff is
            // matched against each culture name ignoring case, so "fr-fr" selects the "fr-FR"
            // entry.
            foreach (string key in allCountries.Keys)
                pageController.Write("<option value=\"" + key + "\"" + (string.Equals(engineCountryDaysOff, key, StringComparison.CurrentCultureIgnoreCase) ? "selected=\"selected\"" : "") + ">" + allCountries[key]?.ToString() + "</option>", false);
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSpecialsDaysOff") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Shown as stored; checkFormValidity validates and normalises it on submit.
            pageController.Write("<input class=\"InputText\" onchange=\"blnDataChanged=true\" name=\"ENGINE_SPECIALS_DAYS_OFF\" value=\"" + engineSpecialDaysOff + "\" type=\"text\"></input>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            // - Skin configuration
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSkin") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GeneralConfigMainPanelSelectedSkin") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<select class=\"Select\" name=\"SKIN\" onchange=\"blnDataChanged=true\">", false);
            // Skin choices come from GetSkins, with ApplicationSkinName passed as the current
            // value.
            pageController.BuildSelectOptions(GetSkins(pageController), ConfigurationManager.AppSettings["ApplicationSkinName"]);
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");

            // - Form footer
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);

            // A plain button rather than a submit input, so clicking it does not submit the form
            // by itself.
            pageController.Write("<input id=\"formSave\" class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("AdmConfigFooterSaveButton") + "\"></input>", false);
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");

            // - Service test
            pageController.Write("<iframe style=\"display:none\" name=\"SHOW_TEST\" src=\"about:blank\"></iframe>");
            // TEST_SETTINGS posts to the same script path and targets the hidden SHOW_TEST iframe
            // written just before it, so a plain submit from a path check loads its reply there.
            // The check functions assign each hidden field below through TEST_SETTINGS.NAME.value.
            // A field missing here makes that assignment fail.
            pageController.Write("<form id=\"TEST_SETTINGS\" name=\"TEST_SETTINGS\" method=\"post\" target=\"SHOW_TEST\" action=\"" + pageController.ScriptPath + "\">");
            // QUERY starts empty and is set by each check function to CHECK_APPLICATION_URL,
            // CHECK_DBMS_CONNECTION or CHECK_SMTP_SERVER.
            pageController.RegisterHiddenField("QUERY", "");
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
            pageController.RegisterHiddenField("APPLICATION_URL", "");
            pageController.RegisterHiddenField("STATIC_FILES_PATH", "");
            pageController.RegisterHiddenField("SCRIPT_FILES_PATH", "");
            pageController.RegisterHiddenField("APPLICATION_DATA_PATH", "");
            pageController.RegisterHiddenField("PROVIDER_NAME", "");
            pageController.RegisterHiddenField("CONNECTION_STRING", "");
            pageController.RegisterHiddenField("SMTP_SERVER", "");
            pageController.RegisterHiddenField("SMTP_DELIVERY_METHOD", "");
            pageController.RegisterHiddenField("SMTP_PORT", "");
            pageController.RegisterHiddenField("SMTP_USERNAME", "");
            // Receives the Y or N that sendMail computes with isSmtpPasswordUpdated.
            pageController.RegisterHiddenField("SMTP_PASSWORD_UPD", "");
            pageController.RegisterHiddenField("SMTP_PASSWORD", "");
            pageController.RegisterHiddenField("SMTP_ENABLE_SSL", "");
            pageController.RegisterHiddenField("SMTP_PICKUP_FOLDER", "");
            pageController.RegisterHiddenField("SMTP_SERVER_TIMEOUT", "");
            pageController.RegisterHiddenField("RECIPIENT_MAIL", "");
            pageController.RegisterHiddenField("SENDER_MAIL", "");

            pageController.Write("</form>");

            // Containers for the alert and confirm dialogs that are set up at the end of the page.
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            pageController.Write("<script type=\"text/javascript\">");

            // Values read by the dialog script: the images path and the button labels. The labels
            // are formatted through StringsHelper.FormatUnicodeStringToHexa like the alert texts.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavascriptAlertOK")) + "\";");

            // Each dialog is created with autoOpen false, so none opens until script code opens
            // it.
            pageController.Write("  $WFD_DATA = $(\"#WFD_DATA\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_DATA_LVL2 = $(\"#WFD_DATA_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_DOC = null;");

            pageController.Write("</script>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        #endregion
    }
}
