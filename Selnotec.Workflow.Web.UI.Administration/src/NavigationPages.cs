/*
 * Renders the administration module's navigation pages as raw HTML and script, all written through
 * the PageController passed to each static method: the frameset that hosts the header and main
 * frames, the header menu bar, the home page, the custom menu page, and the handling of the
 * user-settings post. The frameset loads the header with QUERY=TOC and the main frame with a
 * chosen query. Header and home-page links then drive the frame named WFG_ADM_MAIN or post small
 * hidden forms back to the script path. Custom menu entries come from the XML document returned by
 * Helper.GetCustomMenuDocument and are filtered by their profile, showInMenuBar and showInHomepage
 * attributes, using the same test in several places. No fields are kept, so state between requests
 * travels only through form fields, cookies and the current user identity.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Web.UI.Administration;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.My.Collections;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using System.Data.Common;
using ProcessesManager = Selnotec.Workflow.Processes.Design.ProcessesManager;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Static page renderers with no instance state. Each public method writes one complete
    /// response for one administration query value.
    /// </summary>
    public class NavigationPages
    {
        #region Navigation Toc

        /// <summary>
        /// Builds the header frame. It writes client scripts for logout and session expiry, a title
        /// cell with the version, the user's name with a settings button and logout link, and data
        /// arrays for the user-settings popup. It ends with a menu row whose links target the main
        /// frame, and the user's role flags decide which links appear.
        /// </summary>
        public static void ShowToc(PageController pageController)
        {
            // Check user profile

            bool userIsAdmin = (pageController.CurrentUserIdentity.IsAdministrator);
            // Folder managers get the folders link as well as administrators. The participants,
            // applications and categories links stay limited to administrators through
            // userCanAssignTasks.
            bool userCanManageFolders = (pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessFolderManager);
            bool userCanAssignTasks = (pageController.CurrentUserIdentity.IsAdministrator);

            // The page scripts below are written after the header call and before this method
            // writes </head> itself, so they land inside the document head.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false);

            // The manager is used only further down, to tell the client script whether the current
            // user's password is managed by the application, which the settings popup needs.
            PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            pageController.Write("<script type=\"text/javascript\">");
            // Posting FORM_PREFERENCES reloads the whole window with QUERY=CONTEXT, because the
            // form targets _top.
            pageController.Write("function changePreferences()");
            pageController.Write("{");
            pageController.Write(" document.getElementById('FORM_PREFERENCES').submit();");
            pageController.Write("}");
            // Setting SESSION_EXPIRES to Y before the post makes ShowContext expire the session
            // and show its session-closed page instead of the frameset.
            pageController.Write("function expireSession()");
            pageController.Write("{");
            pageController.Write(" document.getElementById('FORM_PREFERENCES').SESSION_EXPIRES.value = 'Y';");
            pageController.Write(" document.getElementById('FORM_PREFERENCES').submit();");
            pageController.Write("}");
            // Used for single sign-on providers. It sets a logoutInitiated cookie on path / that
            // expires five minutes from now, then posts the empty FORM_REDIR form to ../logout in
            // the top window.
            pageController.Write(@"
                function logoutJwtAuth() {
                    var now = new Date();
                    var time = now.getTime();
                    var expireTime = time + 1000 * 60 * 5; // 5 minutes

                    now.setTime(expireTime);
                    document.cookie = 'logoutInitiated=true;expires=' + now.toGMTString() + ';path=/';
                    document.getElementById('FORM_REDIR').submit();
                }
            ");
            // Renames the top window only when a frame named WFG_ADM_MAIN exists, which is the
            // case when this header is loaded inside the frameset from ShowContext.
            pageController.Write("function init()");
            pageController.Write("{");
            pageController.Write("if (typeof(top.WFG_ADM_MAIN)!='undefined')");
            pageController.Write("top.document.title='" + pageController.AdministrationDisplayName + "';");
            pageController.Write("}");
            pageController.Write("</script>");

            // The session-check scripts go in the head and the matching iframe is written right
            // after <body> opens, so the two calls must stay on either side of the body tag.
            pageController.BuildAuthCheckSessionScripts();

            pageController.Write("</head>");
            pageController.Write("<body class=\"HeaderAdmin\" onload=\"javascript:{init();}\" >");

            pageController.BuildAuthCheckSessionIFrame();

            pageController.Write("<table class=\"PageHeader\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The version parts are joined with dots and passed as a label argument. For example,
            // major 8, minor 2 and build 1 give "8.2.1" in the header title.
            string mytext = pageController.GetLabel("AdministrationHeaderTitle", pageController.VersionMajor + "." + pageController.VersionMinor + "." + pageController.VersionBuild);
            pageController.Write("<td class=\"CellProcess\">", false);
            pageController.Write("<span class=\"Label\">", false);
            pageController.Write(mytext, false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td style=\"width:100%\"></td>");
            pageController.Write("<td class=\"CellUser\">", false);
            pageController.Write("<span class=\"Label\">", false);
            // The full name comes from the user's directory data, so it is HTML-encoded before
            // being placed in the page.
            pageController.Write(pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", pageController.CurrentUserIdentity.Firstname, pageController.CurrentUserIdentity.Lastname)), false);
            pageController.Write("</span>", false);
            pageController.Write("<img id=\"SettingsButton\" name=\"SettingsButton\" class=\"SettingsButton\" src=\"" + pageController.ImagesFolderPath + "control_panel_s.svg\" width=\"16\" height=\"16\" onclick=\"toggleUserSettingsPopup()\"/>", false);

            // For these five authentication providers, logout goes through logoutJwtAuth and the
            // logout endpoint. For any other provider, a logout link appears only when a session
            // timeout is configured, and it calls expireSession. With a zero timeout and another
            // provider, no logout link is written.
            if (pageController.ApplicationSecurityAuthProvider == "azure-v1" || pageController.ApplicationSecurityAuthProvider == "auth0" || pageController.ApplicationSecurityAuthProvider == "okta" || pageController.ApplicationSecurityAuthProvider == "adfs" || pageController.ApplicationSecurityAuthProvider == "ms-identity-v2")
            {
                // SSO
                pageController.Write("<a class=\"Link\" href=\"javascript:logoutJwtAuth();\">" + pageController.GetLabel("TocHomePanelLogout") + "</a>", false);
            }
            else if (pageController.ApplicationSessionTimeOut != 0)
            {
                // WFGEN
                pageController.Write("<a class=\"Link\" href=\"javascript:expireSession();\">" + pageController.GetLabel("TocHomePanelLogout") + "</a>", false);
            }

            // Both lists feed the settings popup. Cultures are read from the App_GlobalResources
            // folder, with en-US supplied as an extra culture, and each culture is named in
            // English.
            TimeZoneInformation[] timeZones = TimeZoneInformation.GetTimeZones();
            KeyedList availableCultures = CulturesHelper.GetAvailableCultures(pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")), new string[] { "en-US" }, CulturesHelper.CultureLiteralName.EnglishCultureName);

            pageController.Write("<script>");
            pageController.Write("var arrayTimeZones = [];");
            pageController.Write("var arrayLanguages = [];");
            // These globals are read by the popup script: the minimum password length, whether the
            // password can be changed here, and whether a language choice is offered.
            pageController.Write("var ApplicationSecurityMinimumPasswordLength = " + pageController.ApplicationSecurityMinimumPasswordLength + ";");
            pageController.Write("var isPasswordManagedByWfgen = " + portalsManager.IsPasswordManagedByWfgen(pageController.CurrentUserIdentity.DirectoryId).ToString().ToLower() + ";");
            // The language selector is enabled only when no single administration language is
            // configured. Any non-empty AdministrationUniqueLanguage turns it off.
            pageController.Write("var isLanguageEnabled = " + (string.IsNullOrEmpty(pageController.AdministrationUniqueLanguage) ? "true" : "false") + ";");
            pageController.Write("var localStrings = [];");
            // Labels are copied into localStrings, keyed by their resource name, so the
            // client-side popup can show localized text without another request.
            pageController.Write("localStrings['ForgotPasswordResetPasswordErrorMatch'] = \"" + pageController.GetLabel("ForgotPasswordResetPasswordErrorMatch") + "\";");
            // The minimum-length label takes the configured length as its argument. For example, a
            // length of 8 produces a message mentioning 8 characters.
            pageController.Write("localStrings['ForgotPasswordResetPasswordErrorMinChars'] = \"" + pageController.GetLabel("ForgotPasswordResetPasswordErrorMinChars", pageController.ApplicationSecurityMinimumPasswordLength) + "\";");
            pageController.Write("localStrings['UserSettingsWindowTitle'] = \"" + pageController.GetLabel("UserSettingsWindowTitle") + "\";");
            pageController.Write("localStrings['UserSettingsWindowTimezone'] = \"" + pageController.GetLabel("UserSettingsWindowTimezone") + "\";");
            pageController.Write("localStrings['UserSettingsWindowLang'] = \"" + pageController.GetLabel("UserSettingsWindowLang") + "\";");
            pageController.Write("localStrings['UserSettingsWindowOldPassword'] = \"" + pageController.GetLabel("UserSettingsWindowOldPassword") + "\";");
            pageController.Write("localStrings['UserSettingsChangePasswordTitle'] = \"" + pageController.GetLabel("UserSettingsChangePasswordTitle") + "\";");
            pageController.Write("localStrings['UserSettingsLanguageAndTimeZoneTitle'] = \"" + pageController.GetLabel("UserSettingsLanguageAndTimeZoneTitle") + "\";");
            pageController.Write("localStrings['UserSettingsTimeZoneTitle'] = \"" + pageController.GetLabel("UserSettingsTimeZoneTitle") + "\";");
            pageController.Write("localStrings['UserSettingsWindowNewPassword'] = \"" + pageController.GetLabel("UserSettingsWindowNewPassword") + "\";");
            pageController.Write("localStrings['UserSettingsWindowConfirmPassword'] = \"" + pageController.GetLabel("UserSettingsWindowConfirmPassword") + "\";");
            pageController.Write("localStrings['UserSettingsWindowCancel'] = \"" + pageController.GetLabel("UserSettingsWindowCancel") + "\";");
            pageController.Write("localStrings['UserSettingsWindowOk'] = \"" + pageController.GetLabel("UserSettingsWindowOk") + "\";");
            pageController.Write("localStrings['UserSettingsLanguageOptionEmpty'] = \"" + pageController.GetLabel("UserSettingsLanguageOptionEmpty") + "\";");
            // Pushes one entry per time zone. The entry whose Identifier equals the user's
            // TimeZoneId gets selected: true, and every other entry gets false.
            foreach (TimeZoneInformation tz in timeZones)
            {
                pageController.Write("arrayTimeZones.push({ id:\"" + tz.Identifier.ToString() + "\",");
                pageController.Write("name: \"" + tz.DisplayName + "\",");
                pageController.Write("selected: " + (pageController.CurrentUserIdentity.TimeZoneId == tz.Identifier ? "true" : "false") + " });");
            }
            // The cast requires KeyedList.Keys to be a List<object> at run time. Each key becomes
            // an option id, and the value stored under that key becomes its display name.
            foreach (object culture in (List<object>)availableCultures.Keys)
            {
                pageController.Write("arrayLanguages.push({ id:\"" + (culture != null ? culture.ToString() : null) + "\",");
                pageController.Write("name: \"" + availableCultures[culture]?.ToString() + "\",");
                // A language is marked selected when its key text matches the user's Language
                // string exactly.
                pageController.Write("selected: " + (pageController.CurrentUserIdentity.Language == culture.ToString() ? "true" : "false") + " });");
            }
            pageController.Write("</script>");

            pageController.Write("</td>");
            // Posts QUERY=CONTEXT back to the script path in the top window, which rebuilds the
            // frameset through ShowContext. The hidden fields registered next belong to this form.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PREFERENCES\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"_top\">", false);
            pageController.RegisterHiddenField("QUERY", "CONTEXT");
            // When the user clicks on the iframe check session, the SESSION_EXPIRES is set to Y and the FORM_PREFERENCES is submitted.
            pageController.RegisterHiddenField("SESSION_EXPIRES", string.Empty);
            pageController.Write("</form>");
            // This form has no fields. It exists only so logoutJwtAuth can post to the logout
            // endpoint in the top window.
            pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"../logout\" target=\"_top\">");
            pageController.Write("</form>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Browsers reported as IE get a separate highlight class. The chosen class name is
            // placed into every menu cell's mouseover handler below.
            string cellHighLightClass = (pageController.Request.Browser.Browser == "IE") ? "CellHighLightMSIE" : "CellHighLight";
            pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
            pageController.Write("<tr class=\"Row\">");
            // Each menu cell swaps between the highlight class and Cell on hover. The link targets
            // WFG_ADM_MAIN, so only the main frame navigates.
            pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
            pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=WELCOME\" target=\"WFG_ADM_MAIN\"\" >" + pageController.GetLabel("TocHomePanel") + "</a>", false);
            pageController.Write("</td>");
            // Directory management is shown only to administrators.
            if (userIsAdmin)
            {
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=DIRECTORY_HOME\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocDirectoriesPanelDirectories") + "</a>", false);
                pageController.Write("</td>");
            }
            if (userCanManageFolders)
            {
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=PROCESS_FOLDER_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocProcessesPanelFolders") + "</a></td>");
            }
            // Participants, applications and categories share the administrator-only flag computed
            // at the top.
            if (userCanAssignTasks)
            {
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=PARTICIPANT_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocGlobalInfoPanelParticipants") + "</a></td>");
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=APPLICATION_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocGlobalInfoPanelApplications") + "</a></td>");

                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=CATEGORY_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocGlobalInfoPanelCategories") + "</a></td>");
            }
            // Global lists are open to global list managers as well as administrators.
            if (pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsGlobalListManager)
            {
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=GLOBAL_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("TocGlobalListsLink") + "</a></td>");
            }

            pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
            // The portal link points to the parent folder and opens in a new window, not in a
            // frame.
            pageController.Write("<a class=\"Link\" href=\"../\" target=\"_blank\">" + pageController.GetLabel("TocPortalLink") + "</a></td>");
            // The custom menu link appears only when the custom menu XML yields a visible title.
            // An empty string hides it.
            string menuItemTitle = GetCustomMenuItemTitle(pageController);
            if (!string.IsNullOrEmpty(menuItemTitle))
            {
                pageController.Write("<td class=\"Cell\" onmouseover=\"this.className='" + cellHighLightClass + "';\" onmouseout=\"this.className='Cell';\">", false);
                pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=MY_LINKS\" target=\"WFG_ADM_MAIN\">" + menuItemTitle + "</a></td>");
            }
            // A trailing empty cell fills the rest of the row after the variable number of menu
            // cells.
            pageController.Write("<td class=\"EmptyCell\">&nbsp;</td>", false);
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Returns the title of the first menuItem under the custom menu document's root when the
        /// current user may see it in the menu bar. Otherwise it returns an empty string, and
        /// ShowToc treats the empty string as "no custom link".
        /// </summary>
        static string GetCustomMenuItemTitle(PageController pageController)
        {
            string title = "";
            bool isUserOperationAllowedForUser = false;
            XmlDocument document;

            // Any failure while loading the document yields an empty title, so a broken custom
            // menu hides the header link instead of breaking the whole header frame.
            try
            {
                document = Helper.GetCustomMenuDocument(pageController);
            }
            catch
            {
                return "";
            }
            if (document == null) return "";

            bool isAdmin = (pageController.CurrentUserIdentity.IsAdministrator);
            // SelectNodes searches only the root's direct menuItem children. Indexing an empty
            // XmlNodeList returns null, which the next line turns into an empty title.
            XmlNode mainNode = document.DocumentElement.SelectNodes("menuItem")?[0];
            if (mainNode == null) return title;

            // The flag is set when the profile attribute has a value other than "user", or when
            // the value is "user" and the viewer is an administrator. For example, profile "admin"
            // sets it for everyone, while profile "user" sets it only for administrators.
            string attributeValue = Helper.GetXmlAttributeInnerText("profile", mainNode);
            if (!string.IsNullOrEmpty(attributeValue))
            {
                if (attributeValue.ToLower() == "user" && !pageController.CurrentUserIdentity.IsAdministrator)
                {
                    // no need of changes...
                }
                else
                {
                    isUserOperationAllowedForUser = true;
                }
            }
            attributeValue = Helper.GetXmlAttributeInnerText("showInMenuBar", mainNode);
            // A missing or empty showInMenuBar counts as true. Any other value goes through
            // Convert.ToBoolean, which accepts "true" or "false" in any case and throws
            // FormatException for other text; nothing here catches that exception.
            bool showInMenuBar = string.IsNullOrEmpty(attributeValue) || Convert.ToBoolean(attributeValue);

            // Worked cases: no profile gives a visible title; profile "user" with a
            // non-administrator gives a visible title; profile "admin" with a non-administrator
            // gives an empty title; an administrator sees the title whatever the profile. In every
            // case showInMenuBar must also be true.
            if ((!isUserOperationAllowedForUser || isAdmin) && showInMenuBar)
            {
                title = Helper.GetXmlAttributeInnerText("title", mainNode);
            }
            return title;
        }

        #endregion

        #region Navigation Home

        /// <summary>
        /// Builds the main-frame home page in this order. It resolves the quick-list sort order and
        /// computes role flags and folder filters, then writes scripts and hidden forms. It then
        /// writes the recent-process quick list for administrators and folder managers, tile panels
        /// that depend on the role, a resources tile, and finally a panel of custom menu tiles from
        /// the XML document.
        /// </summary>
        public static void ShowHome(PageController pageController)
        {
            string urlTarget = "";
            bool isUserOperationAllowedForUser = false;
            bool isUserOperationAllowedForUserInWebPart = false;
            // Toggled once per listed process to alternate the row classes.
            bool lastAssignedWebPartItemCountEven = false;
            int index = 0;
            // The custom menu panel wraps to a new table row after this many tiles and sizes its
            // title colspan from it.
            int numberOfItemsByRow = 8;
            int lineIndex = 0;
            DataSet dataSetList = null;

            // The token is obtained before any output and is written later as the WFGEN_CSRF_TOKEN
            // hidden field, which SaveUserSettings checks through IsDalviVioCsrfTokenValid.
            string csrfToken = pageController.GetDalviVioCsrfToken(true);

            // Get cookies to sort instance list
            string sortBy = pageController.GetHttpParameter("SORTBY", "");
            // Precedence: when both SORTBY and ORDER come in the request, they are stored in
            // cookies and used. Otherwise both stored cookies are used if present. Otherwise the
            // order falls back to DATE_UPDATE descending, which is stored as well. For example, a
            // post with SORTBY=NAME and ORDER=ASC sorts by name and is remembered for later
            // visits.
            string order = pageController.GetHttpParameter("ORDER", "");

            if (!string.IsNullOrEmpty(sortBy) && !string.IsNullOrEmpty(order))
            {
                // Set the cookie
                Helper.SetCookie(pageController, "HOME_QUICKLIST_SORTBY", sortBy, 30);
                Helper.SetCookie(pageController, "HOME_QUICKLIST_ORDERBY", order, 30);
            }
            else if (!string.IsNullOrEmpty(Helper.GetCookie(pageController, "HOME_QUICKLIST_SORTBY")) && !string.IsNullOrEmpty(Helper.GetCookie(pageController, "HOME_QUICKLIST_ORDERBY")))
            {
                // Get the cookie
                sortBy = Helper.GetCookie(pageController, "HOME_QUICKLIST_SORTBY");
                order = Helper.GetCookie(pageController, "HOME_QUICKLIST_ORDERBY");
            }
            else
            {
                // Default order by
                sortBy = "DATE_UPDATE";
                order = "DESC";
                // Set the cookie
                Helper.SetCookie(pageController, "HOME_QUICKLIST_SORTBY", sortBy, 30);
                Helper.SetCookie(pageController, "HOME_QUICKLIST_ORDERBY", order, 30);
            }

            // The local flag is reused by the custom menu tile filter near the end of the method.
            bool isAdmin = (pageController.CurrentUserIdentity.IsAdministrator);

            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, false, true, "HTML 5", false, true, true);

            // Check user profile
            foreach (object allowedUser in pageController.ApplicationConfigAllowedUsersLogin)
            {
                // The user name is compared case-insensitively with each configured allowed login,
                // and the loop stops at the first match. Only a matching administrator later gets
                // the configuration tile.
                if (allowedUser.ToString().Equals(pageController.CurrentUserIdentity.Username, StringComparison.OrdinalIgnoreCase))
                {
                    isUserOperationAllowedForUserInWebPart = true;
                    break;
                }
            }

            // Display configuration panel if admin
            bool userCanDisplayPanelConfig = (pageController.CurrentUserIdentity.IsAdministrator & isUserOperationAllowedForUserInWebPart);

            // Both managers are built from the same provider and connection string. The folder
            // manager is used only for the visible-folder count, and the process manager for the
            // quick list.
            ProcessesManager processManager = new ProcessesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // The keys of the folders the user manages are joined into a comma list. For example,
            // keys 3 and 7 give "3,7", which is used as an In filter.
            string idFolderList = StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys);
            FilterCriteriaCollection filterProcessFolder = new FilterCriteriaCollection();
            int numberOfVisibleProcess;
            // A non-administrator who manages no folders gets a count of 0 without a database
            // call, so the quick-list New link later leads to the folder page instead of a new
            // process.
            if (string.IsNullOrEmpty(idFolderList) && !pageController.CurrentUserIdentity.IsAdministrator)
            {
                numberOfVisibleProcess = 0;
                // for the user does not see processes
                filterProcessFolder.Add(new FilterCriteria("ID_FOLDER", "-1", ComparisonOperators.In));
            }
            else
            {
                // Administrators are not filtered by folder. Managers are limited to their own
                // folders, and the count uses the filter before the archive criterion is added.
                if (!pageController.CurrentUserIdentity.IsAdministrator)
                {
                    filterProcessFolder.Add(new FilterCriteria("ID_FOLDER", idFolderList, ComparisonOperators.In));
                }
                numberOfVisibleProcess = processFoldersManager.CountProcessFolders(filterProcessFolder);
            }
            // The archive exclusion is added after counting, so it narrows only the process
            // quick-list query and not the folder count.
            filterProcessFolder.Add(new FilterCriteria("ID_PROCESS_STATUS", "ARCHIVE", ComparisonOperators.Different));
            // Build head tags
            pageController.Write("<!--[if lt IE 9]>");
            pageController.Write("<script>");
            pageController.Write("  document.createElement('section');");
            pageController.Write("</script>");
            pageController.Write("<![endif]-->");

            pageController.Write("<script>");
            pageController.Write("function openDalviVioClub() {");
            pageController.Write("  window.open('http://resources.example/');");
            pageController.Write("}");
            // Every navigation helper fills FORM_REDIR's hidden fields and posts it to the script
            // path. newProcess asks for the process definition form with ID_PROCESS set to -2 and
            // the other fields cleared.
            pageController.Write("function newProcess() {");
            pageController.Write("  var formRedir = document.getElementById('FORM_REDIR');");
            pageController.Write("  formRedir.QUERY.value='PROCESS_DEFINITION_FORM';");
            pageController.Write("  formRedir.ID_PROCESS.value=-2;");
            pageController.Write("  formRedir.ID_FOLDER.value='';");
            pageController.Write("  formRedir.VERSION.value='';");
            pageController.Write("  formRedir.submit();");
            pageController.Write("}");
            // Used as the New link's action when no folder is visible, sending the user to the
            // folder list.
            pageController.Write("function newFolder() {");
            pageController.Write("  var formRedir = document.getElementById('FORM_REDIR');");
            pageController.Write("  formRedir.QUERY.value='PROCESS_FOLDER_LIST';");
            pageController.Write("  formRedir.submit();");
            pageController.Write("}");
            // Opens the workflow list of one process version, posting its id, folder and version.
            pageController.Write("function gotoProcess(processId, folderId, processVersion) {");
            pageController.Write("  var formRedir = document.getElementById('FORM_REDIR');");
            pageController.Write("  formRedir.QUERY.value='PROCESS_WORKFLOW_LIST';");
            pageController.Write("  formRedir.ID_PROCESS.value=processId;");
            pageController.Write("  formRedir.ID_FOLDER.value=folderId;");
            pageController.Write("  formRedir.VERSION.value=processVersion;");
            pageController.Write("  formRedir.submit();");
            pageController.Write("}");
            // Opens the process list of a folder and clears the process id and version left from a
            // previous call.
            pageController.Write("function gotoFolder(folderId) {");
            pageController.Write("  var formRedir = document.getElementById('FORM_REDIR');");
            pageController.Write("  formRedir.QUERY.value='PROCESS_LIST';");
            pageController.Write("  formRedir.ID_FOLDER.value=folderId;");
            pageController.Write("  formRedir.ID_PROCESS.value='';");
            pageController.Write("  formRedir.VERSION.value='';");
            pageController.Write("  formRedir.submit();");
            pageController.Write("}");
            // After confirmation, posts the process id as P with QUERY=START to ../show.aspx in a
            // window named WFGEN_TEST, so a test request runs outside the administration frames.
            pageController.Write("function testProcess(processId) {");
            // The label passes through StringsHelper.FormatUnicodeStringToHexa before it is placed
            // inside the single-quoted confirm literal.
            pageController.Write("  if (confirm('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessQuickListConfirmTest")) + "')) {");
            pageController.Write("    var formTest = document.getElementById('FORM_TEST');");
            pageController.Write("    formTest.P.value=processId;");
            pageController.Write("    formTest.submit();");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"HomeAdminPage\">");
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            // Configuration panel form
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_CONFIG\" action=\"Config.aspx\" method=\"POST\" >", false);
            pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.CurrentUserIdentity.Language);
            pageController.Write("</form>");
            // Filter form
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            pageController.RegisterHiddenField("QUERY", "WELCOME");
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ORDER", order);
            pageController.Write("</form>");
            // Redirect form (for create process or folder, open workflow process)
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_DEFINITION_FORM");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("VERSION", string.Empty);
            pageController.RegisterHiddenField("ID_FOLDER", string.Empty);
            pageController.Write("</form>");
            // Form for test process
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_TEST\" action=\"../show.aspx\" method=\"post\" target=\"WFGEN_TEST\">", false);
            pageController.RegisterHiddenField("QUERY", "START");
            pageController.RegisterHiddenField("P", string.Empty);
            pageController.Write("</form>");

            pageController.Write("<table class=\"Header\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Title\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeHeaderTitleWelcome") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"Header\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"ExtraTitle\">", false);
            pageController.Write("<span class=\"Label\">", false);
            pageController.Write(pageController.GetLabel("HomeHeaderExtraTitleWelcome"), false);
            // The last-visit date is parsed from the WFGEN_DATELASTVISIT cookie with
            // Convert.ToDateTime and shown in local time, using the long date and short time
            // patterns. The cookie must be present and hold a parseable date for this line to
            // succeed.
            pageController.Write(pageController.FormatUtcToLocal(Convert.ToDateTime(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value), pageController.DateTimeFormat.LongDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
            pageController.Write("</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Only administrators and process folder managers get the recent-process quick list.
            // Everyone else goes straight to the tile panels.
            if (pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessFolderManager)
            {
                // Each comma-separated sort column is added with the same direction. For example,
                // the user column's sort key with order DESC adds two keys, both descending.
                KeyedList orderBy = new KeyedList();
                if (!string.IsNullOrEmpty(sortBy))
                {
                    string[] sortByList = sortBy.Split(',');
                    for (int i = 0; i < sortByList.Length; i++)
                    {
                        orderBy.Add(sortByList[i], order);
                    }
                }

                try
                {
                    // Requests the first page of processes, up to
                    // AdministrationProcessQuickListSize rows, with the listed columns. The folder
                    // filter and archive exclusion built earlier apply.
                    dataSetList = processManager.GetProcesses(1, pageController.AdministrationProcessQuickListSize, new string[] { "ID_PROCESS", "NAME", "VERSION", "ID_PROCESS_STATUS", "FOLDER_NAME", "ID_FOLDER", "DATE_UPDATE", "LAST_UPDATE_FIRSTNAME", "LAST_UPDATE_LASTNAME" }, orderBy, filterProcessFolder, false);
                }
                catch (Exception ex)
                {
                    // On a query failure an error message is written and the rest of the home page
                    // is not rendered.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    if (dataSetList != null) dataSetList.Dispose();
                    return;
                }

                // Show list of recent processes Web Part
                pageController.Write("<table class=\"WebPart WebPartNoBorder\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"RowTitle\">");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeProcessesQuickListWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"RowContent\">");
                pageController.Write("<td class=\"CellProcessQuickList\">");
                // Show menu
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // When at least one folder is visible, New creates a process. Otherwise it points
                // to the folder list, since a process needs a folder.
                if (numberOfVisibleProcess > 0)
                {
                    pageController.Write("<td class=\"Item\" width=\"10%\"><a class=\"Link\" href=\"javascript:{newProcess();}\">" + pageController.GetLabel("HomeProcessesQuickListNew") + "</a></td>");
                }
                else
                {
                    pageController.Write("<td class=\"Item\" width=\"10%\"><a class=\"Link\" href=\"javascript:{newFolder();}\">" + pageController.GetLabel("HomeProcessesQuickListNew") + "</span></td>");
                }
                pageController.Write("<td class=\"Item\" width=\"10%\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').submit();}\">" + pageController.GetLabel("HomeProcessesQuickListRefresh") + "</a></td>");
                pageController.Write("<td class=\"EmptyItem\" width=\"80%\">&nbsp;</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                string containerSize = "small";
                // The container class grows with the row count: under 8 rows gives small, 8 to 9
                // smallPlus, 10 to 11 medium, 12 to 13 mediumPlus, and 14 or more large. For
                // example, 9 rows give smallPlus and 20 rows give large.
                if (dataSetList.Tables["WFPROCESS"].Rows.Count >= 8 && dataSetList.Tables["WFPROCESS"].Rows.Count < 10)
                {
                    containerSize = "smallPlus";
                }
                else if (dataSetList.Tables["WFPROCESS"].Rows.Count >= 10 && dataSetList.Tables["WFPROCESS"].Rows.Count < 12)
                {
                    containerSize = "medium";
                }
                else if (dataSetList.Tables["WFPROCESS"].Rows.Count >= 12 && dataSetList.Tables["WFPROCESS"].Rows.Count < 14)
                {
                    containerSize = "mediumPlus";
                }
                else if (dataSetList.Tables["WFPROCESS"].Rows.Count >= 14)
                {
                    containerSize = "large";
                }
                // Administrators and managers get different container ids. The overflow script at
                // the end of the list uses the same choice to find the container.
                pageController.Write("<section><div id=\"" + (pageController.CurrentUserIdentity.IsAdministrator ? "ProcessQuickListContainer" : "ProcessQuickListContainerAsManager") + "\" class=\"" + containerSize + "\">");
                pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\" style=\"border-top:0px\"><thead>");
                pageController.Write("<tr>");
                // Each header receives the column or columns it sorts by, a width, and the current
                // order and sort so it can mark the active column. The widths match the body cells
                // written for each row.
                pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("ProcessQuickListBodyCellHeaderName"), "610", order, sortBy, null);
                pageController.ShowListCellHeaderHome("ID_PROCESS_STATUS", pageController.GetLabel("ProcessQuickListBodyCellHeaderStatus"), "200", order, sortBy, "Text");
                pageController.ShowListCellHeaderHome("FOLDER_NAME", pageController.GetLabel("ProcessQuickListBodyCellHeaderFolderName"), "410", order, sortBy, "Text");
                pageController.ShowListCellHeaderHome("DATE_UPDATE", pageController.GetLabel("ProcessQuickListBodyCellHeaderLastModDate"), "180", order, sortBy, "Date");
                // This header sorts on two columns at once, last name then first name, which the
                // split on commas above turns into two sort keys.
                pageController.ShowListCellHeaderHome("LAST_UPDATE_LASTNAME, LAST_UPDATE_FIRSTNAME", pageController.GetLabel("ProcessQuickListBodyCellHeaderLastModUser"), "", order, sortBy, "Text");
                pageController.Write("</tr>");
                pageController.Write("</thead><tbody>");
                if (dataSetList.Tables["WFPROCESS"].Rows.Count > 0)
                {
                    // The rows are read through DefaultView in the order returned by the query, so
                    // the database sort decides the display order.
                    IEnumerator enumRow = dataSetList.Tables["WFPROCESS"].DefaultView.GetEnumerator();
                    while (enumRow.MoveNext())
                    {
                        DataRowView viewRow = (DataRowView)enumRow.Current;
                        // Missing values fall back to defaults: -1 for the process and folder ids,
                        // 1 for the version, and DateTime.MinValue for the update date.
                        int processId = DataAccess.GetInt32FieldValue(viewRow, "ID_PROCESS", -1);
                        string name = DataAccess.GetStringFieldValue(viewRow, "NAME");
                        int version = DataAccess.GetInt32FieldValue(viewRow, "VERSION", 1);
                        string status = DataAccess.GetStringFieldValue(viewRow, "ID_PROCESS_STATUS");
                        string folderName = DataAccess.GetStringFieldValue(viewRow, "FOLDER_NAME");
                        int folderId = DataAccess.GetInt32FieldValue(viewRow, "ID_FOLDER", -1);
                        DateTime lastModDate = DataAccess.GetDateTimeFieldValue(viewRow, "DATE_UPDATE", DateTime.MinValue);
                        string lastModUser = pageController.GetLabel("FullNamePattern", DataAccess.GetStringFieldValue(viewRow, "LAST_UPDATE_FIRSTNAME"), DataAccess.GetStringFieldValue(viewRow, "LAST_UPDATE_LASTNAME"));

                        // The flag flips before each row is written. The first row therefore gets
                        // AltRow and the second gets Row, and so on.
                        lastAssignedWebPartItemCountEven = !lastAssignedWebPartItemCountEven;
                        // Row ids run line0, line1, and so on, counted by lineIndex.
                        pageController.Write("<tr class=\"" + ((!lastAssignedWebPartItemCountEven) ? "Row" : "AltRow") + "\" " + "id=\"line" + Convert.ToString(lineIndex) + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");

                        pageController.Write("<td class=\"CellText\" width=\"610\">");
                        // The tooltip shows the full encoded name and version, while the link text
                        // is cut to 40 characters. Processes in TEST status get the test icon.
                        pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(name) + " v" + version + "\" href=\"javascript:{gotoProcess(" + processId + ", " + folderId + ", " + version + ");}\"><img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + ((status == "TEST") ? "process_test_s.gif" : "process_s.gif") + "\" border=\"0\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(name,40)) + "</a> v" + version, false);
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" width=\"200\">");
                        // A TEST process links to testProcess only for users who are members of
                        // that process's requesters. Others see the status as plain text.
                        if (status.Equals("TEST"))
                        {
                            if (pageController.CurrentUserIdentity.IsMemberOfProcessRequester(processId))
                            {
                                // The status label key is built by appending the status code. For
                                // example, TEST gives DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_TEST.
                                pageController.Write("<span class=\"Label\"><a title=\"" + pageController.GetLabel("TooltipLaunchATestRequest") + "\" class=\"Link\" href=\"javascript:{testProcess(" + processId + ");}\">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_" + status) + "</a></span>");
                            }
                            else
                            {
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_TEST") + "</span>");
                            }
                        }
                        else
                        {
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_" + status) + "</span>");
                        }
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" width=\"410\">");
                        // The folder name is truncated to AdministrationTruncateValue characters
                        // for display, and the full encoded name stays in the tooltip.
                        pageController.Write("<span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel("FolderListTooltipShow", pageController.Server.HtmlEncode(folderName)) + "\" href=\"javascript:{gotoFolder(" + folderId + ");}\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(folderName, pageController.AdministrationTruncateValue)) + "</a></span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellDate\" width=\"180\">");
                        pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(lastModDate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" width=\"200\" style=\"border-right-width:0px;\">");
                        pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(lastModUser) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(lastModUser, pageController.AdministrationTruncateValue)) + "</span>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");

                        lineIndex = lineIndex + 1;
                    }
                    // Close ADO.NET objects
                    dataSetList.Dispose();
                }
                // Short lists are padded with blank rows up to 6. For example, 2 processes get 4
                // empty rows, so the list keeps a steady height.
                if (dataSetList.Tables["WFPROCESS"].Rows.Count < 6)
                {
                    for (int i = 0; i < 6 - dataSetList.Tables["WFPROCESS"].Rows.Count; i++)
                    {
                        pageController.Write("<tr class=\"Row\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                        pageController.Write("<td class=\"CellText\" width=\"610\">");
                        pageController.Write("<span class=\"Label\">&nbsp;</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" width=\"200\">");
                        pageController.Write("<span class=\"Label\">&nbsp;</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" width=\"410\">");
                        pageController.Write("<span class=\"Label\">&nbsp;</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellDate\" width=\"180\">");
                        pageController.Write("<span class=\"Label\">&nbsp;</span>");
                        pageController.Write("</td>");
                        pageController.Write("<td class=\"CellText\" style=\"border-right-width:0px;\">");
                        pageController.Write("<span class=\"Label\">&nbsp;</span>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");
                    }
                }
                pageController.Write("</tbody></table>");
                pageController.Write("</div></section>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                // With 6 rows or fewer the container's overflow is hidden using jQuery's $, so no
                // scrollbar appears for a list that fits.
                if (dataSetList.Tables["WFPROCESS"].Rows.Count <= 6)
                {
                    pageController.Write("<script>$(\"#" + (pageController.CurrentUserIdentity.IsAdministrator ? "ProcessQuickListContainer" : "ProcessQuickListContainerAsManager") + "\").css(\"overflow\",\"hidden\");</script>");
                }
            }

            // Show configuration panel if admin
            if (pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Show administration Web Parts
                pageController.Write("<table class=\"WebPart\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"RowTitle\">");
                // The title row splits into four process-related columns and two global-list
                // columns (the tile and a filler), matching the content row below.
                pageController.Write("<td class=\"Cell\" colspan=\"4\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeProcessesWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\" colspan=\"2\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeGlobalListsWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"RowContent\">");
                pageController.Write("<td class=\"CellItem\">");
                // Each tile navigates the current frame through window.location to the matching
                // show.aspx query.
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "process_folder_l.svg", pageController.GetLabel("HomeProcessFoldersTitle"), "window.location.href='show.aspx?QUERY=PROCESS_FOLDER_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "participants_l.svg", pageController.GetLabel("HomeParticipantsTitle"), "window.location.href='show.aspx?QUERY=PARTICIPANT_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "applications_l.svg", pageController.GetLabel("HomeApplicationsTitle"), "window.location.href='show.aspx?QUERY=APPLICATION_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "categories_l.svg", pageController.GetLabel("HomeCategoriesTitle"), "window.location.href='show.aspx?QUERY=CATEGORY_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td id=\"GlobalListsItem\" class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "global_lists_l.svg", pageController.GetLabel("HomeGlobalListsTitle"), "window.location.href='show.aspx?QUERY=GLOBAL_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellNoItem\">&nbsp;</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // The second panel holds user-management tiles, then a settings column whose title
                // and tile appear only when userCanDisplayPanelConfig is true, then the resources
                // column.
                pageController.Write("<table class=\"WebPart\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"RowTitle\">");
                pageController.Write("<td class=\"Cell\" colspan=\"6\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeUserManagementWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                if (userCanDisplayPanelConfig)
                {
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeSettingsWebPartTitle") + "</span>", false);
                }
                else
                {
                    pageController.Write("&nbsp;");
                }
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeResourcesWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"RowContent\">");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "directories_l.svg", pageController.GetLabel("HomeDirectoriesTitle"), "window.location.href='show.aspx?QUERY=DIRECTORY_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "users_l.svg", pageController.GetLabel("HomeUsersTitle"), "window.location.href='show.aspx?QUERY=USER_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "groups_l.svg", pageController.GetLabel("HomeGroupsTitle"), "window.location.href='show.aspx?QUERY=GROUP_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "delegate_l.svg", pageController.GetLabel("HomeDelegationsTitle"), "window.location.href='show.aspx?QUERY=DELEGATION_LIST'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellItem\">");
                // The synchronization history tile opens already sorted by date.
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "dirsynchrologs_l.svg", pageController.GetLabel("HomeDirectoriesSynchronizationTitle"), "window.location.href='show.aspx?QUERY=DIRECTORY_SYNCHRO_HIST&SORTBY=Date'");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellNoItem\">&nbsp;</td>");
                pageController.Write("<td id=\"ConfigPanelItem\" class=\"CellItem\">");
                if (userCanDisplayPanelConfig)
                {
                    // Config 
                    BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "control_panel_l.svg", pageController.GetLabel("HomeMainPanelContentEditConfiguration"), "window.location.href='config.aspx'");
                }
                // The row and table are left open here. The shared resources cell after the role
                // branches closes them, and the other two branches rely on the same arrangement.
                pageController.Write("</td>");
            }
            else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
            {
                // Process folder managers who are not administrators get a folders tile. The title
                // spans two columns when they also manage global lists, so a global lists tile
                // fits beside it.
                pageController.Write("<table class=\"WebPart\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"RowTitle\">");
                if (!pageController.CurrentUserIdentity.IsGlobalListManager)
                {
                    pageController.Write("<td class=\"Cell\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeProcessManagersWebPartTitle") + "</span>", false);
                    pageController.Write("</td>");
                }
                else
                {
                    pageController.Write("<td class=\"Cell\" colspan=\"2\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeProcessManagersWebPartTitle") + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"Cell\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeGlobalListsWebPartTitle") + "</span>", false);
                    pageController.Write("</td>");
                }
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeResourcesWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"RowContent\">");
                if (!pageController.CurrentUserIdentity.IsGlobalListManager)
                {
                    // The last role tile in the row takes the full remaining width, which pushes
                    // the resources tile to the right edge.
                    pageController.Write("<td class=\"CellItem\" style=\"width:100%\">");
                    BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "process_folder_l.svg", pageController.GetLabel("HomeProcessFoldersTitle"), "window.location.href='show.aspx?QUERY=PROCESS_FOLDER_LIST'");
                    pageController.Write("</td>");
                }
                else
                {
                    pageController.Write("<td class=\"CellItem\">");
                    BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "process_folder_l.svg", pageController.GetLabel("HomeProcessFoldersTitle"), "window.location.href='show.aspx?QUERY=PROCESS_FOLDER_LIST'");
                    pageController.Write("</td>");
                    pageController.Write("<td id=\"GlobalListsItem\" class=\"CellItem\" style=\"width:100%\">");
                    BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "global_lists_l.svg", pageController.GetLabel("HomeGlobalListsTitle"), "window.location.href='show.aspx?QUERY=GLOBAL_LIST'");
                    pageController.Write("</td>");
                }
            }
            else
            {
                // Show only global lists Web Part
                pageController.Write("<table class=\"WebPart\" cellspacing=\"0\" cellpadding=\"0\">");
                // Users who are neither administrators nor folder managers see only the global
                // lists tile beside resources.
                pageController.Write("<tr class=\"RowTitle\">");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeGlobalListsWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeResourcesWebPartTitle") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"RowContent\">");
                pageController.Write("<td class=\"CellItem\" style=\"width:100%\">");
                BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "global_lists_l.svg", pageController.GetLabel("HomeGlobalListsTitle"), "window.location.href='show.aspx?QUERY=GLOBAL_LIST'");
                pageController.Write("</td>");
            }
            // Written for every role. This cell closes the row and table opened by whichever
            // branch ran above.
            pageController.Write("<td id=\"ResourcesItem\" class=\"CellItem\">");
            BuildWebPartItemHtml(pageController, pageController.ImagesFolderPath + "dalvivioclub_l.svg", pageController.GetLabel("HomeMainPanelContentDalviVioClubTitle"), "javascript:{openDalviVioClub();}");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Show custom menu Web Part
            XmlDocument document;
            // Only AdministrationException is turned into an error message, and the page then
            // stops. Unlike GetCustomMenuItemTitle, other exceptions are not caught here.
            try
            {
                document = Helper.GetCustomMenuDocument(pageController);
            }
            catch (AdministrationException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message);
                return;
            }
            // A null document makes mainNode null, which skips the custom panel but still closes
            // the page.
            XmlNode mainNode = document?.DocumentElement.SelectNodes("menuItem")[0];
            if (mainNode != null)
            {
                // Applies the same profile test as GetCustomMenuItemTitle, but checks
                // showInHomepage instead of showInMenuBar.
                string attributeValue = Helper.GetXmlAttributeInnerText("profile", mainNode);
                if (!string.IsNullOrEmpty(attributeValue))
                {
                    if (attributeValue.ToLower() == "user" && !pageController.CurrentUserIdentity.IsAdministrator)
                    {
                        // no need of changes...
                    }
                    else
                    {
                        isUserOperationAllowedForUser = true;
                    }
                }
                attributeValue = Helper.GetXmlAttributeInnerText("showInHomepage", mainNode);
                bool showInHomepage = string.IsNullOrEmpty(attributeValue) || Convert.ToBoolean(attributeValue);

                if ((!isUserOperationAllowedForUser || isAdmin) && showInHomepage)
                {
                    attributeValue = Helper.GetXmlAttributeInnerText("title", mainNode);
                    pageController.Write("<table class=\"WebPart\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"RowTitle\">");
                    // The title spans one column per tile in a full row plus the trailing filler.
                    // With 8 tiles per row this is 9.
                    pageController.Write("<td class=\"Cell\" colspan=\"" + (numberOfItemsByRow + 1) + "\">", false);
                    pageController.Write("<span class=\"Label\">" + attributeValue + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"RowContent\">");
                    // Each child is judged on its own attributes. The flag is reset first so the
                    // parent's result does not leak into a child's check.
                    foreach (XmlNode childNode in mainNode.SelectNodes("menuItem"))
                    {
                        // Check user profile
                        isUserOperationAllowedForUser = false;

                        // As with the parent, a missing or empty showInHomepage means the tile is
                        // shown, and other values go through Convert.ToBoolean.
                        attributeValue = Helper.GetXmlAttributeInnerText("showInHomepage", childNode);
                        showInHomepage = string.IsNullOrEmpty(attributeValue) || Convert.ToBoolean(attributeValue);

                        attributeValue = Helper.GetXmlAttributeInnerText("profile", childNode);
                        if (!string.IsNullOrEmpty(attributeValue))
                        {
                            if (attributeValue.ToLower() == "user" && !pageController.CurrentUserIdentity.IsAdministrator)
                            {
                                // no need of changes...
                            }
                            else
                            {
                                isUserOperationAllowedForUser = true;
                            }
                        }
                        if (!isUserOperationAllowedForUser || isAdmin)
                        {
                            if (showInHomepage)
                            {
                                if (!string.IsNullOrEmpty(Helper.GetXmlAttributeInnerText("url", childNode)))
                                {
                                    // A target of "_new" in any case opens the URL in a new
                                    // window. Any other target replaces the current page.
                                    if (Helper.GetXmlAttributeInnerText("target", childNode).ToLower() == "_new")
                                    {
                                        urlTarget = "window.open('" + Helper.GetXmlAttributeInnerText("url", childNode) + "', '');\"";
                                    }
                                    else
                                    {
                                        urlTarget = "window.location.href='" + Helper.GetXmlAttributeInnerText("url", childNode) + "';\"";
                                    }
                                }

                                attributeValue = Helper.GetXmlAttributeInnerText("icon", childNode);
                                string icon;
                                if (string.IsNullOrEmpty(attributeValue))
                                {
                                    icon = pageController.ImagesFolderPath + "defaultcustomlink_l.svg";
                                }
                                else if (attributeValue.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                                {
                                    icon = attributeValue;
                                }
                                else
                                {
                                    icon = pageController.ImagesFolderPath + Helper.GetXmlAttributeInnerText("icon", childNode);
                                }

                                string title = Helper.GetXmlAttributeInnerText("title", childNode);
                                // An empty title becomes a non-breaking space, so the tile keeps
                                // its title line.
                                title = string.IsNullOrEmpty(title) ? "&nbsp;" : title;
                                pageController.Write("<td class=\"CellItem\">");
                                BuildWebPartItemHtml(pageController, icon, title, urlTarget);
                                pageController.Write("</td>");
                                // After every 8 tiles a filler cell closes the row and a new row
                                // opens. For example, 10 visible tiles give one row of 8 and a
                                // second row of 2, which the filler below closes.
                                index++;
                                if (index == numberOfItemsByRow)
                                {
                                    index = 0;
                                    pageController.Write("<td class=\"CellNoItem\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"RowContent\">");
                                }
                            } 
                        }
                    }
                    // The final filler and closing tags run whatever the count, including when no
                    // child tile was shown.
                    pageController.Write("<td class=\"CellNoItem\">&nbsp;</td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                }
            }
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        #endregion

        #region Navigation Context

        /// <summary>
        /// Serves QUERY=CONTEXT. It either closes the window for an expired login, shows a
        /// session-closed page after an explicit logout, or builds the two-frame layout that loads
        /// the header and the main page.
        /// </summary>
        public static void ShowContext(PageController pageController)
        {
            // Only an explicit Y, sent by the header's expireSession script, triggers the
            // session-closed page. A missing parameter defaults to N.
            bool sessionExpiredWhenloginIn = (pageController.GetHttpParameter("SESSION_EXPIRES", "N") == "Y");
            if (pageController.Request.Cookies["SessionLoginExpiry"] != null)
            {
                // When the login-expiry cookie holds a time earlier than the current UTC time, the
                // cookie is removed and the response is just a script that closes the window.
                if (Convert.ToDateTime(pageController.Request.Cookies["SessionLoginExpiry"]?.Value) < DateTime.UtcNow)
                {
                    pageController.DeleteCookie("SessionLoginExpiry");
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("window.close();");
                    pageController.Write("</script>");
                    return;
                }
            }

            if (sessionExpiredWhenloginIn)
            {
                // The session is expired before the page is built, so the log-in link that follows
                // starts a fresh session.
                pageController.ExpireCurrentSession();
                pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);
                pageController.Write("<body class=\"Error\">");
                pageController.Write("<span class=\"Title\">" + pageController.GetLabel("NavigationPagesShowContextSessionClosedTitle") + "</span>");
                pageController.Write("<span class=\"SubTitle\">" + pageController.GetLabel("NavigationPagesShowContextSessionClosedSubTitle") + "</span>");
                pageController.Write("<a class=\"CustomBackButton\" href=\"./\">" + pageController.GetLabel("NavigationPagesShowContextSessionClosedLogIn") + "</a>");
                pageController.Write("</body>");
                pageController.Write("</html>");
                return;
            }

            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false);
            pageController.Response.Write("<script>");
            // The title is written to the top window through a script, with the label passed
            // through FormatUnicodeStringToHexa first.
            pageController.Response.Write("top.document.title='" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PageTitle")) + "';");
            pageController.Response.Write("</script>");
            pageController.Response.Write("</head>");
            // The first row is a fixed 68-pixel header frame, and the main frame takes the rest.
            // The frame names are the targets used by the header links and scripts.
            pageController.Write("<frameset ROWS=\"68,*\" frameborder=no border=0 framespacing=0>");
            pageController.Write("<frame noresize src=\"show.aspx?QUERY=TOC\" scrolling=\"no\" marginheight=\"0\" marginwidth=\"0\" name=\"WFG_ADM_TOC\"/>");
            // The main frame opens the query given in CONTEXT_QUERY, HTML-encoded before
            // insertion, or the home page (WELCOME) when none is given.
            pageController.Write("<frame noresize src=\"show.aspx?QUERY=" + pageController.Server.HtmlEncode(pageController.GetHttpParameter("CONTEXT_QUERY", "WELCOME")) + "\" scrolling=\"vertical\" marginheight=\"0\" marginwidth=\"0\" name=\"WFG_ADM_MAIN\"/>");
            pageController.Write("</frameset>");
            pageController.Response.Write("</html>");
        }

        #endregion

        #region Process custom menu

        /// <summary>
        /// Renders the main-frame page behind the custom menu link. It shows a header with the root
        /// menuItem's icon and title, then one clickable row per visible child item, using the same
        /// profile rule as the header and home page and the showInMenuBar flag.
        /// </summary>
        public static void ShowCustomMenu(PageController pageController)
        {
            bool isUserCustomMenuVisible = false;
            XmlDocument document;
            try
            {
                document = Helper.GetCustomMenuDocument(pageController);
            }
            catch (AdministrationException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ex.Message);
                return;
            }
            // When the document is null the method returns before writing anything.
            if (document == null) return;
            bool isAdmin = (pageController.CurrentUserIdentity.IsAdministrator);

            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false);
            pageController.Write("<body class=\"HomeAdminPage\">");

            XmlNode mainNode = document.DocumentElement.SelectNodes("menuItem")?[0];
            if (mainNode != null)
            {
                // Same rule as elsewhere: a profile other than "user", or an administrator viewer,
                // sets the flag. The section below is written when the flag is false or the viewer
                // is an administrator.
                string attributeValue = Helper.GetXmlAttributeInnerText("profile", mainNode);
                if (!string.IsNullOrEmpty(attributeValue))
                {
                    if (attributeValue.ToLower() == "user" && !pageController.CurrentUserIdentity.IsAdministrator)
                    {
                        // no need of changes...
                    }
                    else
                    {
                        isUserCustomMenuVisible = true;
                    }
                }
                attributeValue = Helper.GetXmlAttributeInnerText("showInMenuBar", mainNode);
                bool showInMenuBar = string.IsNullOrEmpty(attributeValue) || Convert.ToBoolean(attributeValue);

                if ((!isUserCustomMenuVisible || isAdmin) && showInMenuBar)
                {
                    pageController.Write("<table class=\"CustomMenuHeader\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    // The icon cell spans both header rows and is written only when the root item
                    // names an icon. The title cell's class then depends on whether that icon
                    // exists.
                    string iconName = Helper.GetXmlAttributeInnerText("icon", mainNode);
                    bool iconExists = !string.IsNullOrEmpty(iconName);
                    if (iconExists)
                    {
                        pageController.Write("<td class=\"Icon\" rowspan=\"2\">", false);
                        pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + iconName + "\">", false);
                        pageController.Write("</td>");
                    }
                    attributeValue = "";
                    bool extraTitleExists = (!string.IsNullOrEmpty(attributeValue));
                    pageController.Write(iconExists ? "<td class=\"ExtraTitle\">" : "<td class=\"ExtraTitleNoIcon\">", false);
                    pageController.Write("<span class=\"Label\">", false);
                    pageController.Write(attributeValue, false);
                    pageController.Write("</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    attributeValue = Helper.GetXmlAttributeInnerText("title", mainNode);
                    pageController.Write("<tr class=\"RowTitle\">");
                    if (iconExists)
                    {
                        if (extraTitleExists)
                        {
                            pageController.Write("<td class=\"Title\"><span class=\"Label\">" + attributeValue + "</span></td>");
                        }
                        else
                        {
                            pageController.Write("<td class=\"TitleIconNoExtraTitle\"><span class=\"Label\">" + attributeValue + "</span></td>");
                        }
                    }
                    else if (extraTitleExists)
                    {
                        pageController.Write("<td class=\"TitleNoIconExtraTitle\"><span class=\"Label\">" + attributeValue + "</span></td>");
                    }
                    else
                    {
                        pageController.Write("<td class=\"TitleNoIcon\"><span class=\"Label\">" + attributeValue + "</span></td>");
                    }
                    pageController.Write("</tr>");
                    pageController.Write("</table>");

                    pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellLeft\">");
                    // Child items are filtered one by one, with the visibility flag reset before
                    // each.
                    foreach (XmlNode childNode in mainNode.SelectNodes("menuItem"))
                    {
                        // Check user profile
                        isUserCustomMenuVisible = false;

                        attributeValue = Helper.GetXmlAttributeInnerText("showInMenuBar", childNode);
                        showInMenuBar = string.IsNullOrEmpty(attributeValue) || Convert.ToBoolean(attributeValue);
                        // The profile is read from the attribute collection here. A present but
                        // empty profile therefore counts as "not user" and sets the flag, while an
                        // absent one leaves it false.
                        if (childNode.Attributes["profile"] != null)
                        {
                            if (childNode.Attributes["profile"].Value.ToLower() != "user" || pageController.CurrentUserIdentity.IsAdministrator)
                            {
                                isUserCustomMenuVisible = true;
                            }
                        }
                        if (!isUserCustomMenuVisible || isAdmin)
                        {
                            if (showInMenuBar)
                            {
                                pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\">");
                                pageController.Write("<tr class=\"Row\"");
                                // A row gets a click handler only when the item has a url. A
                                // "_new" target opens a new window, and any other target navigates
                                // the current frame.
                                if (!string.IsNullOrEmpty(Helper.GetXmlAttributeInnerText("url", childNode)))
                                {
                                    if (Helper.GetXmlAttributeInnerText("target", childNode).ToLower() == "_new")
                                    {
                                        pageController.Write(" onclick=\"window.open('" + Helper.GetXmlAttributeInnerText("url", childNode) + "', '');\"", false);
                                    }
                                    else
                                    {
                                        pageController.Write(" onclick=\"window.location.href='" + Helper.GetXmlAttributeInnerText("url", childNode) + "';\"", false);
                                    }
                                }
                                pageController.Write(">");
                                pageController.Write("<td class=\"CellImage\">", false);
                                attributeValue = Helper.GetXmlAttributeInnerText("icon", childNode);
                                if (string.IsNullOrEmpty(attributeValue))
                                {
                                    pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "defaultcustomlink_l.svg\">", false);
                                }
                                else if (attributeValue.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                                {
                                    pageController.Write("<img class=\"Image\" src=\"" + attributeValue + "\">", false);
                                }
                                else
                                {
                                    pageController.Write("<img class=\"Image\" src=\"" + pageController.ImagesFolderPath + Helper.GetXmlAttributeInnerText("icon", childNode) + "\">", false);
                                }
                                pageController.Write("</td>");
                                pageController.Write("<td class=\"CellOption\">", false);
                                // The title and description are written as given in the XML, each
                                // on its own line in the option cell.
                                pageController.Write("<span class=\"Title\">" + Helper.GetXmlAttributeInnerText("title", childNode) + "</span><br>", false);
                                pageController.Write("<span class=\"Description\">" + Helper.GetXmlAttributeInnerText("description", childNode) + "</span></td>");
                                pageController.Write("</tr>");
                                pageController.Write("</table>");
                            }
                        }
                    }
                }
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        #endregion

        /// <summary>
        /// Writes one home-page tile: a table holding an icon row and a title row. Hover swaps the
        /// table class, and a click runs onClickUrl as the onclick script. Callers pass either
        /// window.location or window.open statements, or a javascript: call, and the title is
        /// written without encoding, which lets callers pass a non-breaking space entity.
        /// </summary>
        private static void BuildWebPartItemHtml(PageController pageController, string iconSrc, string title, string onClickUrl)
        {
            pageController.Write("<table class=\"ItemLayoutTable\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='ItemLayoutTableHighLight'\" onmouseout=\"this.className='ItemLayoutTable'\" onclick=\"" + onClickUrl + "\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellIcon\"><img class=\"Image\" src=\"" + iconSrc + "\"/></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellTitle\"><span class=\"Title\">" + title + "</span><br></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }

        /// <summary>
        /// Handles the settings popup's post. After the CSRF check it reads the time zone,
        /// passwords and language, clears values that are not recognized, and lets
        /// PortalsManager.SaveUserSettings apply them. It turns known failure codes into error
        /// messages, writes nothing for other codes, and shows a generic error for any exception.
        /// </summary>
        public static void SaveUserSettings(PageController pageController)
        {
            // CSRF check
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                // An invalid or missing token stops the request before any parameter is read or
                // saved.
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }

            int userId = pageController.CurrentUserIdentity.UserId;
            // A missing or non-numeric TIMEZONE becomes -1.
            int timeZone = pageController.GetInt32HttpParameter("TIMEZONE", -1);
            int minPasswordLength = pageController.ApplicationSecurityMinimumPasswordLength;
            string oldPassword = pageController.GetHttpParameter("OLD_PASSWORD", "");
            string newPassword = pageController.GetHttpParameter("NEW_PASSWORD", "");
            string lang = pageController.GetHttpParameter("LANGUAGE", "");

            try
            {
                // A language that is not among the cultures found in App_GlobalResources, with
                // en-US added, is replaced by an empty string before saving.
                if (!string.IsNullOrEmpty(lang) && !CulturesHelper.GetAvailableCultures(pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")), new string[] { "en-US" }, CulturesHelper.CultureLiteralName.EnglishCultureName).Contains(lang))
                {
                    lang = string.Empty;
                }

                // A positive time zone id with no matching TimeZoneInformation is replaced by -1.
                // Zero and negative values are passed on unchanged.
                if (timeZone > 0 && TimeZoneInformation.GetTimeZone(timeZone) == null)
                {
                    timeZone = -1;
                }

                PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                // The password management mode and minimum length are passed along, so length and
                // mode checks happen inside PortalsManager. The cast enum values in the cases give
                // the numeric codes 1 to 6 noted beside them.
                switch (portalsManager.SaveUserSettings(userId, timeZone, oldPassword, newPassword, lang, pageController.ApplicationSecurityPasswordManagementMode, minPasswordLength))
                {
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorUpdatingLanguage: // 1
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorUpdatingLang"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorUpdatingTimezone: // 2
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorUpdatingTimezone"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorVerifyingOldPassword: // 3
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorVerifyingOldPassword"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorCreatingNewPassword: // 4
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorCreatingNewPassword"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.OutdatedPassword: // 5
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorOldPasswordDoesNotMatch"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.NewPasswordIsTooShort: // 6
                        // The minimum length is inserted into the message. For example, a minimum
                        // of 8 names 8 characters.
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("ForgotPasswordResetPasswordErrorMinChars", minPasswordLength));
                        break;
                }
            }
            catch
            {
                // Any exception, from culture lookup, time zone lookup or the save itself, is
                // reported with the same generic save error.
                pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorSave"));
            }
        }
    }
}
