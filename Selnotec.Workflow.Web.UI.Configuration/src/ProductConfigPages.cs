/*
 * Shows administrators a product information page and saves the application serial number back
 * into the web configuration. ShowForm renders the license summary, one version row per local
 * assembly, and a hidden form whose QUERY value of PRODUCT_SAVE sends the next post to Save. Save
 * writes the APP_SERIAL_NUMBER value into appSettings, then emits a self-submitting form that
 * either closes the window or posts back to PRODUCT_FORM, depending on the CLOSE field that
 * ShowForm's script sets. Assembly versions are read from files next to the executing assembly
 * and, when configured, compared against a list returned by a version web service.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Web.UI;
using System.Xml;
using WFC = System.Web.Configuration.WebConfigurationManager;
using Selnotec.My.Collections;
using Selnotec.Web.UI;
using Selnotec.Workflow.Web.UI.Configuration.VersionsListService;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    public class ProductConfigPages
    {
        /// <summary>
        /// Stores the posted serial number under the ApplicationSerialNumber app setting and
        /// answers with a small page that redirects or closes itself. Non-administrators get an
        /// error message, and the configuration is left untouched.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // The check runs before the configuration is opened, so an unauthorized request never
            // reaches config.Save.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            // ShowForm posts this as an empty string, which the redirect below turns into
            // PRODUCT_FORM.
            string redirectQuery = pageController.GetHttpParameter("REDIRECT_QUERY");

            System.Collections.Hashtable table = new System.Collections.Hashtable();
            System.Configuration.Configuration config = pageController.OpenWebConfiguration();

            // If APP_SERIAL_NUMBER is absent, the empty-string default is stored, so the existing
            // setting is overwritten with "" rather than kept.
            table["ApplicationSerialNumber"] =
              pageController.GetHttpParameter("APP_SERIAL_NUMBER", string.Empty);

            // IDictionaryEnumerator allows enumeration through a dictionary. Each item is a DictionaryEntry that contains the item's key (Key).
            IDictionaryEnumerator en = table.GetEnumerator();
            // Each table entry either updates the existing appSettings key in place or adds it, so
            // a repeated save never creates a duplicate key.
            while (en.MoveNext())
            {
                KeyValueConfigurationElement element = config.AppSettings.Settings[en.Key.ToString()];
                if (element != null)
                {
                    element.Value = (string)en.Value; // amend
                }
                else
                {
                    config.AppSettings.Settings.Add(new KeyValueConfigurationElement(en.Key.ToString(), (string)en.Value));
                }
            }

            // The save must follow every change to config.AppSettings, because edits made after it
            // would not reach the file.
            config.Save();

            // The response is a bare body with a form named FORM_REDIR that the inline script acts
            // on as soon as it loads.
            pageController.Write("<body>");
            pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
            // An empty or missing REDIRECT_QUERY falls back to PRODUCT_FORM, so the browser
            // returns to the form this class renders.
            pageController.RegisterHiddenField("QUERY", String.IsNullOrEmpty(redirectQuery) ? "PRODUCT_FORM" : redirectQuery);
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            // CLOSE is "Y" by default in ShowForm's form, so the window closes; submitChanges sets
            // it to "N", and the redirect form is submitted instead.
            pageController.Write(pageController.GetHttpParameter("CLOSE") == "Y" ? "self.close();" : "document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
        /// <summary>
        /// Renders the product page: license version and edition, trial or subscription details,
        /// licensed versus active user counts, legal text, and each local assembly's file version,
        /// colored by whether it matches the web service's list. Only administrators get the page.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            string version = null;
            /* Check Administrators security */
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), 
                pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            XmlNode nodeInstalledAssemblies = null;
            XmlNode assembly = null;

            // The web service is called only when AssembliesWebServiceLocation is a non-empty app
            // setting; otherwise nodeInstalledAssemblies stays null and versions are printed
            // without comparison.
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["AssembliesWebServiceLocation"]))
            {
                /* Get the web service url from the web.config and create a proxy object to call the web service. */
                var versionService = new DalviVioVersions
                {
                    Url = ConfigurationManager.AppSettings["AssembliesWebServiceLocation"]
                };
                try
                {

                    /* Get the latest biggest version of the assembly from the web service. */
                    nodeInstalledAssemblies = versionService.GetAssembliesVersionList();
                }
                catch (Exception)
                {                  
                    // Any failure of the service call leaves nodeInstalledAssemblies null, so the
                    // page still renders, showing local versions in plain text.
                    nodeInstalledAssemblies = null;
                }
            }

            // The title and the local assembly list are gathered before any HTML is written, so an
            // exception while reading the directory stops the page before output starts.
            var title = pageController.GetLabel("AdmDiagHeaderTitle");

            //Get the assemblies from Selnotec 
            var engineAssemblies = GetAllAssembliesVersions(GetExecutingAssemblyLocation(),
                                                          "Selnotec.*", SearchOption.TopDirectoryOnly);

            pageController.BuildHtmlHeader(title, false, false, false, "HTML 5", false, false, true, "");
            pageController.Write("<script type=\"text/javascript\">");
            // submitChanges switches CLOSE to "N" and posts as multipart/form-data, so Save
            // redirects back to the form instead of closing the window.
            pageController.Write("function submitChanges()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SAVE').CLOSE.value='N';");
            pageController.Write("  document.getElementById('FORM_SAVE').encoding='multipart/form-data';");
            pageController.Write("  document.getElementById('FORM_SAVE').submit();");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.GetGlobalJsScript();
            pageController.ShowHeader("PRODUCTINFO");
            pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\">");
            // PRODUCT_SAVE routes the post to Save, and the empty REDIRECT_QUERY makes Save return
            // to PRODUCT_FORM.
            pageController.RegisterHiddenField("QUERY", "PRODUCT_SAVE");
            pageController.RegisterHiddenField("REDIRECT_QUERY", string.Empty);
            pageController.RegisterHiddenField("CLOSE", "Y");
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());

            pageController.Write("<div id=\"formSaveDiv\" class=\"noFooter\">");
            pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\" >");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseInfo") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"><img class=\"SpacerCellLabel\" src=\"" + pageController.ImagesFolderPath + "spacer.gif\"></td>");
            pageController.Write("<td class=\"Cell\">&nbsp;</td>");
            pageController.Write("<td class=\"Cell\"><img class=\"SpacerCellLinkValue\" src=\"" + pageController.ImagesFolderPath + "spacer.gif\"></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellProductInfo\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseVersion") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<span class=\"Label\">DalviVio", false);
            // The version shown comes from the page controller's major, minor and build numbers,
            // not from the assembly files listed further down.
            pageController.Write(" " + pageController.VersionMajor + "." + pageController.VersionMinor + "." + pageController.VersionBuild, false);
            // The edition is appended only for a valid license with properties present; the same
            // condition guards the whole license detail block below.
            if (pageController.IsLicenseValid && pageController.LicenseProperties != null)
            {
                pageController.Write(" " + pageController.LicenseProperties.Edition + " Edition", false);
            }
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");

            if (pageController.IsLicenseValid && pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.IsTrial)
                {
                    // The remaining days are truncated toward zero: a trial ending in 3.9 days
                    // shows "3", with the end date in long date format as the second format
                    // argument.
                    TimeSpan trialPeriod = pageController.LicenseProperties.TrialEnds.Subtract(DateTime.UtcNow);
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellProductInfo\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseExpirationDate") + "</span></td>");
                    pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + string.Format(pageController.GetLabel("ProductConfigMainPanelLicenseExpirationDateValue"),
                                                                               Math.Truncate(trialPeriod.TotalDays).ToString(CultureInfo.InvariantCulture),
                                                                               pageController.LicenseProperties.TrialEnds.ToLongDateString()) + "</span></td>");
                    pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
                else
                {
                    /* Serial number */
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseSerialNumber") + "</span></td>");
                    pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.License.SerialNumber + "</span></td>");
                    pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                    pageController.Write("</tr>");

                    // Everything written inside the following try is swallowed on failure, so a
                    // failing label or format still lets the user count rows render.
                    var expirationDate = pageController.LicenseProperties.SubscriptionEnds.Subtract(DateTime.UtcNow);
                    
                    /* Expiration date */
                    try {
                      pageController.Write("<tr class=\"Row\">");
                      pageController.Write("<td class=\"CellProductInfo\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseExpirationDate") + "</span></td>");
                      pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + string.Format(pageController.GetLabel("ProductConfigMainPanelLicenseExpirationDateValue"),
                                                                                 (Math.Truncate(expirationDate.TotalDays).ToString(CultureInfo.InvariantCulture)),
                                                                                 pageController.LicenseProperties.SubscriptionEnds.ToLongDateString()) + "</span></td>");
                      pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                      pageController.Write("</tr>");
                    }
                    catch { }

                    // A negative administrator limit selects the requester and user rows instead
                    // of the administrator row; the two layouts are exclusive.
                    var nbAdministrators = pageController.LicenseProperties.NbAdministrators;
                    var nbRequesters = pageController.LicenseProperties.NbRequesters;
                    var nbUsers = pageController.LicenseProperties.NbUsers;
                    var requesters = 0;

                    /* Administrators */
                    if (nbAdministrators >= 0)
                    {
                        // The administrator row compares the licensed limit with active
                        // administrators; LicenseUsr001 receives the limit as {0} and the active
                        // count as {1}.
                        var nbAdmins = pageController.CountActiveAdministrators();
                        pageController.Write("<tr class=\"Row\">");
                        pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseAdministrator") + "</span></td>");
                        // The value turns red (#EA6748) only when active administrators exceed the
                        // limit; equal counts stay uncolored.
                        pageController.Write("<td class=\"CellValue\"><span class=\"Label\"" + ((nbAdmins > nbAdministrators) ? " style=\"color:#EA6748;\"" : string.Empty) + ">" + String.Format(pageController.GetLabel("LicenseUsr001"),
                                                                                       nbAdministrators.ToString(),
                                                                                       nbAdmins.ToString()) + "</span></td>");
                        pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                        pageController.Write("</tr>");
                    }
                    else // nbAdministrators -1
                    {
                        /* Requesters */
                        if (nbRequesters >= 1000000)
                        {
                            // A limit of 1000000 or more is shown as unlimited, and active
                            // requesters are not counted for this row.
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseRequester") + "</span></td>");
                            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseUnlimited") + "</span></td>");
                            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                            pageController.Write("</tr>");
                        }
                        else if (nbRequesters >= 0)
                        {
                            // The requester count is kept in requesters so the users row can
                            // subtract it without querying again.
                            requesters = pageController.CountActiveRequesters();
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseRequester") + "</span></td>");
                            pageController.Write("<td class=\"CellValue\"><span class=\"Label\"" + ((requesters > nbRequesters) ? " style=\"color:#EA6748;\"" : string.Empty) + ">" + String.Format(pageController.GetLabel("LicenseUsr001"),
                                                                                           nbRequesters.ToString(),
                                                                                           requesters.ToString()) + "</span></td>");
                            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                            pageController.Write("</tr>");
                        }
                        /* Users */
                        if (nbUsers < 0 || nbUsers >= 1000000)
                        {
                            // A negative user limit and a limit of 1000000 or more are both shown
                            // as unlimited.
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseUser") + "</span></td>");
                            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseUnlimited") + "</span></td>");
                            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                            pageController.Write("</tr>");
                        }
                        else
                        {
                            // Users are counted without requesters whenever a requester limit
                            // exists: 50 active users with 10 active requesters show 40. When the
                            // requester limit was unlimited, requesters were not counted above, so
                            // they are counted here. With a negative requester limit, all active
                            // users count.
                            int users;
                            if (nbRequesters >= 1000000) {
                                users = pageController.CountActiveUsers() - pageController.CountActiveRequesters();
                            }
                            else if (nbRequesters >= 0) {
                                users = pageController.CountActiveUsers() - requesters;
                            }
                            else {
                                users = pageController.CountActiveUsers();
                            }
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLicenseUser") + "</span></td>");
                            pageController.Write("<td class=\"CellValue\"><span class=\"Label\"" + ((users > nbUsers) ? " style=\"color:#EA6748;\"" : string.Empty) + ">" + String.Format(pageController.GetLabel("LicenseUsr001"),
                                                                                           nbUsers.ToString(),
                                                                                           users.ToString()) + "</span></td>");
                            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                            pageController.Write("</tr>");
                        }
                    }
                }
            }
            /* Copyright */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">&nbsp;</span></td>");
            pageController.Write("<td class=\"CellValue\">");

            pageController.Write("<span class=\"Label\">Copyright © Selnotec 2023. " + pageController.GetLabel("ProductConfigMainPanelCopyright") + "</span><br/><br/>");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLegalNotes1") + "</span><br/><br/>");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelLegalNotes2") + "</span><br/><br/>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
            pageController.Write("</tr>");


            /* Assemblies versions */
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProductConfigMainPanelAssemblyVersions") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"RowSpacingSectionTitle\">");
            pageController.Write("<td class=\"Cell\"></td>");        
            pageController.Write("</tr>");

            /* client side assemblies */
            foreach (string assemblyName in engineAssemblies.Keys)
            {
                // One row per local assembly, keyed by its simple name, with the local file
                // version as the value.
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellProductInfo\">", false);

                if (nodeInstalledAssemblies != null)
                {
                    // The service result is searched for an Assembly element whose Name attribute
                    // equals the local assembly name.
                    assembly = nodeInstalledAssemblies.SelectSingleNode("/Assembly[@Name=\"" + assemblyName + "\"]");
                }
                var localeAssembly = (string)engineAssemblies[assemblyName];

                var mojoIsEngine = false;
                if (assembly != null)
                {
                    // The four parts are joined in the same "major.minor.build.private" form that
                    // GetAllAssembliesVersions builds, so the two strings can be compared
                    // directly.
                    var major = assembly.SelectSingleNode("MajorPart").InnerText;
                    var minor = assembly.SelectSingleNode("MinorPart").InnerText;
                    var build = assembly.SelectSingleNode("BuildPart").InnerText;
                    var priv = assembly.SelectSingleNode("PrivatePart").InnerText;
                    version = major + "." + minor + "." + build + "." + priv;
                    mojoIsEngine = version == localeAssembly;
                  
                }                
                pageController.Write("<span class=\"Label\">" + assemblyName + " : </span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellValue\">", false);
                // Green means the local version equals the service's version. Red shows the local
                // version followed by the service's version. With no service data or no matching
                // element, the local version is written uncolored.
                if (mojoIsEngine && nodeInstalledAssemblies != null && assembly != null)
                {
                    pageController.Write("<font color=\"green\">" + localeAssembly + "</font>", false);
                }
                else if (nodeInstalledAssemblies != null && assembly != null)
                {
                    pageController.Write("<font color=\"red\">" + localeAssembly + ", " + pageController.GetLabel("DiagConfigMainPanelLatestVersions") + version + "</font>", false);
                }
                else
                {                                                                          
                    pageController.Write(localeAssembly);
                }             

                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLinkValue\">&nbsp;</td>");
                pageController.Write("</tr>");

            }            
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            pageController.Write("&nbsp;", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");           
            pageController.Write("</body>");
            pageController.Write("</html>");
            
        }

        /// <summary>
        /// Returns the folder of the executing assembly, taken from its CodeBase URI; LocalPath
        /// turns that file URI into an ordinary directory path for Directory.GetFiles.
        /// </summary>
        private static string GetExecutingAssemblyLocation()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        }
        /// <summary>
        /// Builds a KeyedList that maps each assembly's simple name to its file version as
        /// "major.minor.build.private". It loads every matching .dll or .exe in the folder. Files
        /// that are not managed assemblies are skipped, and other exceptions propagate to the
        /// caller.
        /// </summary>
        private static KeyedList GetAllAssembliesVersions(string assembliesLocation, string searchPattern, SearchOption searchOption)
        {
            var kl = new KeyedList();
            foreach (var file in Directory.GetFiles(assembliesLocation, searchPattern, searchOption))
            {
                // Only assembly files are loaded: under Mono, loading a file of another kind (such as
                // a .exe.config) from the shadow-copied bin ends the process instead of throwing.
                if (!file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try
                {
                    // LoadFile loads the file into the current application domain so its name can
                    // be read.
                    var assembly = Assembly.LoadFile(file);
                    // The version comes from the file's version resource, not from the assembly
                    // version, so two builds sharing an assembly version can still differ here.
                    var version = FileVersionInfo.GetVersionInfo(assembly.Location);
                    // An assembly whose simple name is exactly "vshost" is left out of the list.
                    if (assembly.GetName().Name == "vshost")
                    {
                        continue;
                    }
                    // When two files carry the same assembly name, the first one returned by
                    // Directory.GetFiles keeps its entry, and later ones are ignored.
                    if (!kl.Contains(assembly.GetName().Name))
                    {
                        kl.Add(assembly.GetName().Name, version.FileMajorPart + "." + version.FileMinorPart + "." + version.FileBuildPart + "." + version.FilePrivatePart);
                    }
                }
                catch (BadImageFormatException)
                {
                }
            }
            // An empty list, for example from a folder with no matching files, leaves the assembly
            // section of the page with only its title.
            return kl;
        }

       
    }
}
