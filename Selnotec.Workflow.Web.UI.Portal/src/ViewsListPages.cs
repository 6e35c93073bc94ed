/*
 * Renders and handles the portal pages that list, edit, share, import, export and delete a user's
 * saved views. ShowList builds the list page from the filter bar (ShowHeader), the view rows and a
 * set of client functions. Its FORM_ACTION form posts the fields that Save and Delete read,
 * including the CSRF token both handlers check first. Save and Delete end by writing a
 * self-submitting form that posts the filter, sort and page state back to the list in the
 * WFGEN_MAIN frame. ShowForm's popup hands its values to saveView or updateView on window.opener.
 * ImportView and ExportViewToXml move one view definition to and from XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text; 
using Selnotec.Security;
using Selnotec.Web.UI; 
using Selnotec.Web.UI.Views;
#region Selnotec Workflow 
using Selnotec.Workflow.Processes.Runtime; 
using Selnotec.Workflow.Web.UI.Portal;
#endregion  
namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds static handlers only. Each takes the request's PageController, reads its inputs from
    /// HTTP parameters and writes HTML, script or XML straight to the controller's output. No state
    /// is kept between calls, so every handler rebuilds its managers from the controller's
    /// connection settings.
    /// </summary>
    internal class ViewsListPages
    {
        /// <summary>
        /// Persists one view from the fields ShowList's FORM_ACTION posts: NUM_VIEW, DESCRIPTION,
        /// PORTAL_VIEW, SHARED, PARTICIPANTS, VIEW_PROCESSID and ID_USER. It then writes a page
        /// that posts the list's filter, sort and page state back, so the user returns to the list
        /// position they left. The order is fixed: parse the participants, check the CSRF token,
        /// pass the security gate, save, then redirect.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // The caller's own id is the fallback value handed over for ID_USER. That id is also
            // passed separately as the last SaveView argument, so the manager sees both the view's
            // owner and the user doing the save.
            int ID_USER = pageController.GetInt32HttpParameter("ID_USER", pageController.CurrentUserIdentity.UserId);
            // FILTER_PROCESSID, SORTBY, ORDER, VIEWS_QUERY, ABSOLUTE_PAGE, PORTAL and
            // FILTER_SHARED play no part in saving. They are only copied into FORM_REDIR's hidden
            // fields so the list reopens with the same state. ORDER defaults to empty here, while
            // ShowList defaults it to ASC.
            int intIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string strSortBy = pageController.GetHttpParameter("SORTBY", "UV.DESCRIPTION");
            string strOrder = pageController.GetHttpParameter("ORDER", string.Empty);
            string strViewsQuery = pageController.GetHttpParameter("VIEWS_QUERY", string.Empty);
            int intPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string strPortalFilter = pageController.GetHttpParameter("PORTAL", string.Empty);
            string strSharedFilter = pageController.GetHttpParameter("FILTER_SHARED", string.Empty);
            string strPortalView = pageController.GetHttpParameter("PORTAL_VIEW", string.Empty);
            string strDescription = pageController.GetHttpParameter("DESCRIPTION", string.Empty);
            // int.MinValue is the fallback for a view number that is not posted. It goes to
            // SaveView unchanged, and the manager decides what such a number means.
            int intNumView = pageController.GetInt32HttpParameter("NUM_VIEW", int.MinValue);
            // Falling back to int.MinValue keeps this value below -1 unless the post carries a
            // process id. Only a posted id of 0 or more selects the longer SaveView overload
            // further down.
            int intIdProcessView = pageController.GetInt32HttpParameter("VIEW_PROCESSID", int.MinValue);
            // Only the exact string "Y" makes the view shared. "N", a lowercase "y" or any other
            // value gives false.
            bool shared = pageController.GetHttpParameter("SHARED") == "Y";
            string participants = pageController.GetHttpParameter("PARTICIPANTS", string.Empty);
            // Uses the single-database constructor. Unlike ShowList and ShowHeader, Save does not
            // switch on the license edition.
            ViewsListManager viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The page header is written before the CSRF check. A failed check therefore writes
            // its error message after a header that has already been started.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);
            // PARTICIPANTS arrives as the comma-joined string that saveView builds with
            // arrParticipants.join(). Any entry that fails Int32.TryParse is dropped without an
            // error. For example, "12,,abc,7" gives [12, 7], and an empty string gives an empty
            // list.
            List<int> listOfParticipants = new List<int>();
            foreach (string numParticipant in participants.Split(','))
            {
                int numberParticipant;
                if (Int32.TryParse(numParticipant, out numberParticipant))
                {
                    listOfParticipants.Add(numberParticipant);
                }
            }

            // Checks the token that ShowList wrote into FORM_ACTION's WFGEN_CSRF_TOKEN field. On
            // failure nothing is saved, the error is written, and no redirect form is built, so
            // the user stays on the error.
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // Saving happens only when CheckForSecurityBeforeSave accepts the description, the
            // owner id and the shared flag. When it refuses, no view is written, but the redirect
            // below still runs and the user lands back on the list without a message from this
            // method.
            if (AdvancedViewHelper.CheckForSecurityBeforeSave(pageController, strDescription, ID_USER, shared))
            {
                // Chooses the SaveView overload by process id. A value of 0 or more uses the
                // overload that also takes two null arguments and the view's process id. Any lower
                // value, including the int.MinValue fallback, uses the shorter overload that has
                // no process id.
                if (intIdProcessView > -1)
                {

                    viewsListManager.SaveView(ID_USER, intNumView, strDescription, null, null, intIdProcessView, strPortalView == "Y", shared, listOfParticipants, pageController.CurrentUserIdentity.UserId);
                }
                else
                {
                    viewsListManager.SaveView(ID_USER, intNumView, strDescription, strPortalView == "Y", shared, listOfParticipants, pageController.CurrentUserIdentity.UserId);
                }
            }

            // The body holds only FORM_REDIR, and the inline script below submits it at once. It
            // posts QUERY CUSTOM_VIEWS_LIST into the WFGEN_MAIN frame, the same QUERY that
            // ShowHeader's filter form posts, so the result is a fresh list page.
            pageController.Write("<body>");
            pageController.Write("<form method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
            pageController.RegisterHiddenField("QUERY", "CUSTOM_VIEWS_LIST");
            // These hidden fields echo the values read at the top, so sort, page and filters
            // survive the save round trip. For example, ABSOLUTE_PAGE 3 posted in is posted back
            // as 3, and ShowList steps back a page itself if page 3 turns out to be empty.
            pageController.RegisterHiddenField("FILTER_PROCESSID", intIdProcess);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intPage);
            pageController.RegisterHiddenField("PORTAL", strPortalFilter);
            pageController.RegisterHiddenField("FILTER_SHARED", strSharedFilter);
            pageController.RegisterHiddenField("VIEWS_QUERY", strViewsQuery);
            pageController.Write("</form>");
            pageController.Write("<script>");
            pageController.Write("document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Deletes every view named in VIEW_DELETE, then returns to the list the same way Save
        /// does. Each entry has the form "userId_viewNum", the value ShowList gives every row
        /// checkbox. For example, "5_3,8_1" calls DeleteView(5, 3, ...) and then DeleteView(8, 1,
        /// ...).
        /// </summary>
        public static void Delete(PageController pageController)
        {
            // As in Save, these parameters only feed the redirect form. The list's sort, page and
            // filters come back unchanged after the deletion.
            int intIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string strSortBy = pageController.GetHttpParameter("SORTBY", "UV.DESCRIPTION");
            string strOrder = pageController.GetHttpParameter("ORDER", string.Empty);
            string strViewsQuery = pageController.GetHttpParameter("VIEWS_QUERY", string.Empty);
            int intPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string strPortalFilter = pageController.GetHttpParameter("PORTAL", string.Empty);
            string strSharedFilter = pageController.GetHttpParameter("FILTER_SHARED", string.Empty);
            string strPortalView = pageController.GetHttpParameter("PORTAL_VIEW", string.Empty);
            int intNumView = pageController.GetInt32HttpParameter("NUM_VIEW", int.MinValue);
            string strViewDelete = pageController.GetHttpParameter("VIEW_DELETE", string.Empty);
            // The token is checked before any deletion. With a missing or invalid token, the
            // method writes the error and returns without touching the database or building the
            // redirect page.
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // An empty VIEW_DELETE skips the manager entirely and goes straight to the redirect.
            // The client's deleteViews function does not submit when no box is checked, so this
            // mainly covers direct posts.
            if (!string.IsNullOrEmpty(strViewDelete))
            {
                ViewsListManager viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                // Several checked boxes with the same name reach the server as one comma-joined
                // value under ASP.NET. Splitting on ',' therefore gives one "userId_viewNum" entry
                // per checked row, and each entry becomes its own DeleteView call, handled in
                // posted order.
                foreach (string strI in strViewDelete.Split(','))
                {
                    // arrUserViews[0] is the owner's user id and arrUserViews[1] is the view
                    // number, matching how ShowList builds the checkbox value as userId + "_" +
                    // viewNum.
                    string[] arrUserViews = strI.Split('_');
                    int intIdUser = Convert.ToInt32(arrUserViews[0]);
                    int intView = Convert.ToInt32(arrUserViews[1]);
                    // Along with the owner id and view number, DeleteView receives the caller's id
                    // and three role flags: administrator, process folder manager and process
                    // supervisor. The permission decision stays with the manager, because the list
                    // page only disables checkboxes in the browser.
                    viewsListManager.DeleteView(intIdUser, intView, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.IsAdministrator, pageController.CurrentUserIdentity.IsProcessFolderManager, pageController.CurrentUserIdentity.IsProcessSupervisor);
                }
            }

            // Unlike Save, the header is written after the deletions. The redirect form below uses
            // the same fields and the same WFGEN_MAIN target as Save's.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);
            pageController.Write("<body>");
            pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">");
            pageController.RegisterHiddenField("QUERY", "CUSTOM_VIEWS_LIST");
            pageController.RegisterHiddenField("FILTER_PROCESSID", intIdProcess);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intPage);
            pageController.RegisterHiddenField("PORTAL", strPortalFilter);
            pageController.RegisterHiddenField("FILTER_SHARED", strSharedFilter);
            pageController.RegisterHiddenField("VIEWS_QUERY", strViewsQuery);
            pageController.Write("</form>");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Imports one view definition from the first uploaded file. Every outcome is reported
        /// through a written alert script built from two strings: a message and the error dialog
        /// title. Nothing is redirected, and no HTML page structure is written around the alert.
        /// </summary>
        public static void ImportView(PageController pageController)
        {
            // On an invalid token, the alert carries a fixed English message instead of a label,
            // and the import is never attempted.
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.Write("<script>");
                pageController.Write("      alert( ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa("Security CSRF Detection: The DalviVio CSRF token is missing or invalid!") + "\" , ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
                pageController.Write("      );");
                pageController.Write("</script>");
                return;
            }
            ViewsListManager viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // There are four possible outcomes. No uploaded file gives ImportViewFileProblem. A
            // file name that is empty or not ".xml" gives ImportViewXmlFileRequiredError. A
            // completed import shows the label named by the manager's result. Any exception gives
            // ImportViewImportProblem.
            if (pageController.Request.Files.Count > 0)
            {
                try
                {
                    // Only the first uploaded file is read. Any further files in the same request
                    // are ignored.
                    var file = pageController.Request.Files[0];
                    // The check looks only at the name, without regard to case. "VIEW.XML" passes,
                    // while "view.xml.txt" or a part with no file name fails. The content itself
                    // is not examined until LoadXml parses it.
                    if (String.IsNullOrEmpty(file.FileName) || !file.FileName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        pageController.Write("<script>");
                        pageController.Write("      alert( ");
                        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ImportViewXmlFileRequiredError")) + "\" , ");
                        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
                        pageController.Write("      );");
                        pageController.Write("</script>");
                    }
                    else
                    {
                        // The reader decodes the upload's stream into one string. LoadXml then
                        // parses the whole document in memory, so the file's full size is held at
                        // once.
                        var sr = new System.IO.StreamReader(file.InputStream);
                        string fileContent = sr.ReadToEnd();
                        var viewFileContent = new System.Xml.XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch external resources,
                        // such as DTDs or entities, that the uploaded document refers to.
                        viewFileContent.XmlResolver = null;
                        viewFileContent.LoadXml(fileContent);
                        // ImportListFromXml returns a label key, not display text. The key goes
                        // through GetLabel, and the alert is shown under the
                        // ProcessDialogTitleError title whatever the result, success included.
                        string resultImport = viewsListManager.ImportListFromXml(viewFileContent, pageController.CurrentUserIdentity.UserId);
                        pageController.Write("<script>");
                        pageController.Write("      alert( ");
                        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(resultImport)) + "\" , ");
                        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
                        pageController.Write("      );");
                        pageController.Write("</script>");
                    }
                }
                catch
                {
                    pageController.Write("<script>");
                    pageController.Write("      alert( ");
                    pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ImportViewImportProblem")) + "\" , ");
                    pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
                    pageController.Write("      );");
                    pageController.Write("</script>");
                }
            }
            else
            {
                // Reached when the request has no uploaded file at all, for example when the
                // upload field was left empty.
                pageController.Write("<script>");
                pageController.Write("      alert( ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ImportViewFileProblem")) + "\" , ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
                pageController.Write("      );");
                pageController.Write("</script>");
            }


        }
        
        /// <summary>
        /// Writes the page's title banner and the filter bar: a screen dropdown, a portal checkbox,
        /// a shared checkbox and a Search button. Its FORM_FILTER form posts QUERY
        /// CUSTOM_VIEWS_LIST back to ShowList. ShowList's sortBy script and the paging links also
        /// write into and submit this same form, so its SORTBY and ORDER fields carry the list's
        /// sort state.
        /// </summary>
        private static void ShowHeader(PageController pageController)
        {
            int intIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string strSortBy = pageController.GetHttpParameter("SORTBY", "UV.DESCRIPTION");
            // ORDER defaults to ASC here, the same default ShowList uses, so the filter form and
            // the list agree on the starting sort direction.
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            string strViewsQuery = pageController.GetHttpParameter("VIEWS_QUERY", string.Empty);
            // PORTAL and FILTER_SHARED have no default. The checkboxes below are checked only when
            // the posted value is exactly "Y".
            string strPortalFilter = pageController.GetHttpParameter("PORTAL");
            string strSharedFilter = pageController.GetHttpParameter("FILTER_SHARED");

            ViewsListManager viewsListManager;
            // Cloud and customer editions build the manager from lists of providers and connection
            // strings, plus the distributed-sources flag. Every other edition, and a null
            // LicenseProperties, uses the single database.
            if (pageController.LicenseProperties != null && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.CloudEnvironment || pageController.LicenseProperties.Edition == LicenseProperties.Editions.CustomerEdition))
            {
                viewsListManager = new ViewsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceViews);
            }
            else
            {
                viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            string strBannerKey = pageController.GetLabel("ViewsListPagesShowHeaderHeaderTitle");
            pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "MyViews_l.svg\"><span class=\"Title\">" + strBannerKey + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
            pageController.RegisterHiddenField("QUERY", "CUSTOM_VIEWS_LIST");
            pageController.RegisterHiddenField("FILTER_PROCESSID", intIdProcess);
            // SHOWLIST is posted empty. The Search button's onclick sets it to 'Y' just before the
            // form submits, which tells an explicit search apart from submits made by sortBy or
            // paging.
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            // ABSOLUTE_PAGE is posted empty rather than carrying the current page number over, so
            // a new search does not reopen a page that may no longer exist.
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ViewsListPagesFormFilterScreen") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">&nbsp;", false);
            pageController.Write("<select name=\"VIEWS_QUERY\" class=\"Select\">", false);
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ViewsListPagesFormFilterScreenAll") + "</option>", false);
            // Each dropdown entry is keyed by the view's QUERY code, and its value is that code's
            // label. The WELCOME screen shows HomeViewDesc instead. Sorting by value orders the
            // options by the text the user sees, and BuildSelectOptions marks the entry whose key
            // matches the current VIEWS_QUERY.
            KeyedList sortList = new KeyedList();
            // The screens are fetched with the current user's id, directory id and administrator
            // flag. These are the same three values ShowList passes to GetListOfViews.
            DataSet webScreens = viewsListManager.GetListOfScreens(pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator);
            foreach (DataRow row in webScreens.Tables["USERS_VIEWS"].Rows)
            {
                sortList.Add(DataAccess.GetStringFieldValue(row, "QUERY", string.Empty), DataAccess.GetStringFieldValue(row, "QUERY", string.Empty) == "WELCOME" ? pageController.GetLabel("HomeViewDesc") : pageController.GetLabel(DataAccess.GetStringFieldValue(row, "QUERY", string.Empty)));
            }
            sortList.Sort(KeyedListSortOrder.ByValue);
            pageController.BuildSelectOptions(sortList, strViewsQuery);

            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ViewsListPagesFormFilterPortal") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><input class=\"CheckBox\" type=\"checkbox\" " + (strPortalFilter == "Y" ? " checked=\"checked\"" : string.Empty) + " name=\"PORTAL\" value=\"Y\" /></td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ViewsListPagesFormFilterShared") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><input class=\"CheckBox\" type=\"checkbox\" " + (strSharedFilter == "Y" ? " checked=\"checked\"" : string.Empty) + " name=\"FILTER_SHARED\" value=\"Y\" /></td>");
            pageController.Write("<td class=\"CellValue\"><input type=\"submit\" id=\"SUBMIT_BTN\"  class=\"Button\" value=\"" + pageController.GetLabel("PortalPagesFormFilterButtonSearch") + "\" onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y';}\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</form>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The DataSet is disposed only after the loop has copied every screen into sortList
            // and the options have been written.
            webScreens.Dispose();
        }



        /// <summary>
        /// Renders the add/edit popup for a single view. NUM_VIEW -1, the fallback, means add mode:
        /// the form lists the user's existing views so one can be picked for replacement. Any other
        /// number loads that view for editing and stops with a not-found message if no row matches.
        /// The popup saves nothing itself; its submit script passes the values to functions on
        /// window.opener.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            int thisProcId;
            int intIdUser = pageController.GetInt32HttpParameter("ID_USER", pageController.CurrentUserIdentity.UserId);
            int intNumView = pageController.GetInt32HttpParameter("NUM_VIEW", -1);
            ViewManager viewManager = new ViewManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ManageInstancesManager manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The query is always filtered on ID_USER. NUM_VIEW is added only in edit mode, so add
            // mode fetches all of the user's views for the replace dropdown, sorted by DESCRIPTION
            // in ascending order.
            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("ID_USER", intIdUser, ComparisonOperators.Equal));
            if (intNumView != -1)
            {
                filter.Add(new FilterCriteria("NUM_VIEW", intNumView, ComparisonOperators.Equal));
            }
            KeyedList sort = new KeyedList { { "DESCRIPTION", "ASC" } };
            DataSet userViews = viewManager.GetViews(0, 0, new[] { "NAME", "NUM_VIEW", "DESCRIPTION", "VALUE", "PORTAL", "SHARED" }, sort, filter);
            if (intNumView != -1)
            {
                if (userViews.Tables["USERS_VIEWS"].Rows.Count > 0) 
                {
                    pageController.BuildHtmlHeader(pageController.GetLabel("ViewsFormPagesShowFormPageTitle"), false);
                    // The VALUE column holds the view's saved parameters as an XML-serialized
                    // KeyedList. FILTER_PROCESSID is read from it, and -1 is used when the key is
                    // missing. Convert.ToInt32 turns whatever object the list stores into an int.
                    StringReader strReader = new StringReader(DataAccess.GetStringFieldValue(userViews.Tables["USERS_VIEWS"].Rows[0], "VALUE", string.Empty));
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(KeyedList));
                    KeyedList keyValues = (KeyedList)xmlSerializer.Deserialize(strReader);
                    thisProcId = keyValues.Contains("FILTER_PROCESSID") ? Convert.ToInt32(keyValues["FILTER_PROCESSID"]) : -1;
                }
                else
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ViewsListPagesNotExistsTitle"), pageController.GetLabel("ViewsListPagesNotExistsMessage"));
                    return;
                }

            }
            else
            {
                // In add mode no stored view exists, so the process id comes from the request's
                // FILTER_PROCESSID instead, again with -1 as the fallback.
                pageController.BuildHtmlHeader(pageController.GetLabel("ViewsFormPagesShowFormAddModePageTitle"), false);
                thisProcId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
                string thisProc = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
                string procVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
            }
            // A process id of -1 means there is no process, so the name lookup only runs for a
            // real id.
            if (thisProcId != -1)
            {
                manageInstancesManager.GetProcessName(thisProcId);
            }

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<link href=\"" + pageController.CssFolderPath + "Default.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("$(document).ready(function(){");
            // Pressing Enter inside FORM_VIEW has its default action cancelled and calls
            // submit(true) instead. The form, which has no action, therefore never performs a
            // native submit; Enter acts like Save & Close.
            pageController.Write("  $('#FORM_VIEW').keypress(function(event) {");
            pageController.Write("    if (event.keyCode == '13') {");
            pageController.Write("       event.preventDefault();");
            pageController.Write("       submit(true);");
            pageController.Write("    }");
            pageController.Write("  });");
            pageController.Write("});");
            // addItem copies the selected options from LIST_ITEM into SELECTED_ITEM, skipping any
            // whose value is already present, so SELECTED_ITEM holds no duplicate values.
            // removeItem deletes the selected options from SELECTED_ITEM.
            pageController.Write("function addItem() {");
            pageController.Write("  $(\"#LIST_ITEM :selected\").each(function() {");
            pageController.Write("    if (!$(\"#SELECTED_ITEM option\").is(\"[value=\"+this.value+\"]\")) {");
            pageController.Write("      $(\"#SELECTED_ITEM\").append($(this).clone());");
            pageController.Write("    }");
            pageController.Write("  });");
            pageController.Write("}");
            pageController.Write("function removeItem() {");
            pageController.Write("  $(\"#SELECTED_ITEM :selected\").each(function() {");
            pageController.Write("    $(this).remove();");
            pageController.Write("  });");
            pageController.Write("}");
            // submit(closeWindow) gathers the fields, validates them, then calls back into the
            // opener. viewId is the server's intNumView written into the script, so -1 means add
            // mode. In add mode, a description check runs only when the blank option (0) is
            // chosen. When an existing view is chosen, the check is skipped because the
            // description box is disabled. In edit mode the description is always checked.
            pageController.Write("function submit(closeWindow) {");
            pageController.Write("  var viewId = " + intNumView + ";");
            pageController.Write("  var viewDescription = document.getElementById('VIEW_DESCRIPTION').value;");
            pageController.Write("  var portal = document.getElementById('PORTAL').checked ? 'Y' : 'N';");
            // The SHARED element is looked up and may be absent, so a missing checkbox is treated
            // as 'N' instead of throwing on .checked.
            pageController.Write("  var shared = (document.getElementById('SHARED') != null && document.getElementById('SHARED').checked) ? 'Y' : 'N';");
            // The participant ids come from every option left in SELECTED_ITEM, not only the
            // highlighted ones. This is the array saveView later joins into PARTICIPANTS.
            pageController.Write("  var arrParticipants = $(\"#SELECTED_ITEM option\").map(function() {return this.value}).get();");
            pageController.Write("  var replacedViewNum;");
            pageController.Write("  if (viewId == -1) {");
            pageController.Write("      replacedViewNum = document.getElementById('REPLACED_VIEW').value;");
            pageController.Write("      if (replacedViewNum == 0) {");
            // If we are in creation mode, the user has not selected any view in the dropdown list, so let's check for mandatory criterias before saving
            pageController.Write("          if(!checkFormFieldInformation(document.getElementById('VIEW_DESCRIPTION'), \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ViewsFormPagesShowFormAddFieldsRequiredError")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ViewsFormPagesShowFormAddFieldsRequiredSpaceCharError")) + "\"))");
            pageController.Write("              {");
            pageController.Write("                  return false;");
            pageController.Write("              }");
            pageController.Write("      }");
            pageController.Write("  } else {");
            pageController.Write("      if(!checkFormFieldInformation(document.getElementById('VIEW_DESCRIPTION'), \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ViewsFormPagesShowFormUpdateFieldsRequiredError")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ViewsFormPagesShowFormAddFieldsRequiredSpaceCharError")) + "\"))");
            pageController.Write("      {");
            pageController.Write("      return false;");
            pageController.Write("      }");
            pageController.Write("  }");
            // Without an opener window the values would have nowhere to go, so an error alert is
            // shown instead. With an opener, add mode calls saveView with the chosen
            // replacedViewNum, and edit mode calls updateView with viewId. closeWindow decides
            // whether the popup then closes.
            pageController.Write("  if (window.opener) {");
            pageController.Write("      if (viewId == -1) {");
            pageController.Write("          window.opener.saveView(viewDescription, replacedViewNum, portal, shared, arrParticipants);");
            pageController.Write("      } else {");
            pageController.Write("          window.opener.updateView(viewId, viewDescription, portal, shared, arrParticipants);");
            pageController.Write("      }");
            pageController.Write("      if (closeWindow) {");
            pageController.Write("          window.close();");
            pageController.Write("      }");
            pageController.Write("  } else {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ViewsFormPagesShowFormContextError")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("      );");
            pageController.Write("  }");
            pageController.Write("");
            pageController.Write("}");
            pageController.Write("</script>");
            pageController.Write("</head>");
            // Focus is placed on the description box when the page loads, so the user can type a
            // name straight away.
            pageController.Write("<body class=\"PortalDialogPage\" onload=\"document.getElementById('FORM_VIEW').VIEW_DESCRIPTION.focus();\" >");
            pageController.Write("<table class=\"Header\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "MyViews_l.svg\"></td>");
            if (intNumView != -1)
            {
                pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ViewsFormPagesShowFormTitle") + "</span></td>");
            }
            else
            {
                pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ViewsFormPagesShowFormAddModePageTitle") + "</span></td>");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<div class=\"Content\">");
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_VIEW\" name=\"FORM_VIEW\">");
            pageController.Write("<table class=\"FormBody\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ViewsFormPagesShowFormName") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"FieldValue\" colspan=\"3\">", false);
            // The 100-character maxlength is enforced only by the browser.
            pageController.Write("<input class=\"InputText\" style=\"width:516px\" maxlength=\"100\" type=\"text\" id=\"VIEW_DESCRIPTION\" name=\"VIEW_DESCRIPTION\"", false);
            if (intNumView != -1)
            {
                pageController.Write(" value=\"", false);
                // The stored description is user text placed inside an attribute value, so it is
                // written through WriteEncoded rather than raw.
                pageController.WriteEncoded(DataAccess.GetStringFieldValue(userViews.Tables["USERS_VIEWS"].Rows[0], "DESCRIPTION"));
                pageController.Write("\"", false);
            }

            pageController.Write(">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // The replace dropdown appears only in add mode. Option 0 is the blank entry, the
            // other options carry NUM_VIEW values from userViews, and choosing anything other than
            // 0 disables the description box through the onchange handler.
            if (intNumView == -1)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"FieldCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ViewsFormPagesShowFormExistingViews") + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"FieldValue\" colspan=\"3\">", false);
                pageController.Write("<select class=\"Select\" style=\"width:516px\" id=\"REPLACED_VIEW\" name=\"REPLACED_VIEW\" onchange=\"document.getElementById('VIEW_DESCRIPTION').disabled=(this.value!='0');\">", false);
                pageController.Write("<option value=\"0\">" + pageController.GetLabel("ViewsFormPagesShowFormExistingViewsBlankOption") + "</option>", false);
                pageController.BuildSelectOptions(userViews.Tables["USERS_VIEWS"], "NUM_VIEW", "DESCRIPTION", null);
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ViewsFormPagesShowFormPortal") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"FieldValue\" colspan=\"3\">", false);
            pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"PORTAL\" name=\"PORTAL\"", false);
            // In edit mode the portal checkbox shows the stored PORTAL value, checked only for
            // "Y". In add mode it starts checked.
            if (intNumView != -1)
            {
                pageController.Write(DataAccess.GetStringFieldValue(userViews.Tables["USERS_VIEWS"].Rows[0], "PORTAL") == "Y" ? " checked=\"checked\"" : string.Empty, false);
            }
            else
            {
                pageController.Write(" checked=\"checked\"", false);
            }
            pageController.Write("/>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ViewsFormPagesShowFormPortalText") + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</div>");
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // Buttons to display depend on page display mode
            if (intNumView == -1)
            {
                // In add mode the footer offers OK, which submits and closes, and Cancel. In edit
                // mode, the branch below offers Save (the window stays open), Save & Close, and
                // Close.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ViewsFormPagesShowFormFooterButtonOk") + "\" id=\"SAVE_CLOSE\" name=\"SAVE_CLOSE\" onclick=\"submit(true);\" />&nbsp;", false);
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ViewsFormPagesShowFormFooterButtonCancel") + "\" id=\"CLOSE\" name=\"CLOSE\" onclick=\"window.close();\" />", false);
            }
            else
            {
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ViewsFormPagesShowFormFooterButtonSave") + "\" id=\"SAVE\" name=\"SAVE\" onclick=\"submit(false);\" />&nbsp;", false);
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ViewsFormPagesShowFormFooterButtonSaveAndClose") + "\" id=\"SAVE_CLOSE\" name=\"SAVE_CLOSE\" onclick=\"submit(true);\" />&nbsp;", false);
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ViewsFormPagesShowFormFooterButtonClose") + "\" id=\"CLOSE\" name=\"CLOSE\" onclick=\"window.close();\" />", false);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // These empty divs become jQuery UI dialogs in the trailing script. Creating them with
            // autoOpen false means they exist but stay closed until opened.
            pageController.Write("<div id=\"WFD_ViewsPages_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");
            // This script is written after </html>, and it fills LabelsPopup for the dialog
            // buttons. Its keys use ProcessWorkflowDesign* names, while the texts come from the
            // ProcessDialog* labels.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();"); 
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";"); 
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";"); 
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            pageController.Write("  $WFD_ViewsPages_LVL2 = $(\"#WFD_ViewsPages_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_ViewsPages_DOC = window;");
            pageController.Write("</script>");
            // Disposed last, because the description, portal flag and replace options above all
            // read from userViews.
            userViews.Dispose();
        }

        #region show list
        /// <summary>
        /// Builds the whole list page in order: the head with styles, libraries and client
        /// functions; the filter header; the FORM_ACTION form with its state fields; one table row
        /// per view on the current page; the JSON data used by the edit and share popups; and the
        /// footer paging. Filter, sort and page come from the request. A fresh CSRF token is
        /// embedded in the form and in the favorite URLs.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            bool rowIsAlternate = false;
            int intRowsFound;
            int intCont = 0;
            DataSet userViews;
            ViewsListManager viewsListManager;
            ManageInstancesManager manageInstancesManager;

            // The token is fetched once and then written into FORM_ACTION's WFGEN_CSRF_TOKEN field
            // and both favorite URLs. Save and Delete check this field before they do any work.
            string blActionToken = pageController.GetDalviVioCsrfToken(true);
            int intIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string strSortBy = pageController.GetHttpParameter("SORTBY", "UV.DESCRIPTION");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            string strViewsQuery = pageController.GetHttpParameter("VIEWS_QUERY", string.Empty);
            int intPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string strPortalFilter = pageController.GetHttpParameter("PORTAL", string.Empty);
            string strSharedFilter = pageController.GetHttpParameter("FILTER_SHARED", string.Empty);
             // The same edition switch as in ShowHeader, applied to both the views manager and the
             // instances manager. FavoritesManager below always uses the single database.
             if (pageController.LicenseProperties != null && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.CloudEnvironment || pageController.LicenseProperties.Edition == LicenseProperties.Editions.CustomerEdition))
            {
                viewsListManager = new ViewsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceViews);
                manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceViews);
            }
            else
            {
                viewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }
            FavoritesManager favoritesManager = new FavoritesManager(pageController.DatabaseProviderName , pageController.DatabaseConnectionString);
            int currentUserId = pageController.CurrentUserIdentity.UserId;

            if (pageController.Request.UserAgent.Contains("MSIE 8.0"))
            {
                pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, false, true, "HTML 5", false, false, true);
            }
            else
            {
                pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, false, true, "HTML 5", false, false, true); 
            }

            // Loads the jQuery UI theme, jqWidgets core, buttons and window, the validation plugin
            // and the save and import/export window scripts. The inline handlers below call
            // objects from these scripts by name: saveWindow, saveHomeViewWindow and
            // importExportViewWindow.
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.CssCommonFolderPath + "smoothness/1.13.2/jquery-ui.min.css\" type=\"text/css\" />");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "fixedDialog.css?v=" + pageController.Version + "\" type=\"text/css\" />");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.base.css?v=" + pageController.Version + "\" type=\"text/css\" />");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.JsCommonFolderPath + "jqwidgets/styles/jqx.ui-smoothness.css?v=" + pageController.Version + "\" type=\"text/css\" />");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<style>");
            pageController.Write("  div#shareViewWindow");
            pageController.Write("  {");
            pageController.Write("      width:503px !important;");
            pageController.Write("  }");
            pageController.Write("</style>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.validate.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxcore.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxbuttons.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "jqwidgets/jqxwindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "advancedgrid.savewindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "home.savewindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "view.importexportwindow.js?v=" + pageController.Version + "\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            // saveWindowLabels maps fixed keys to label texts for the save and import windows. The
            // texts are written directly between double quotes inside the script.
            pageController.Write("var saveWindowLabels = [];");
            pageController.Write("saveWindowLabels[\"name\"] = \"" + pageController.GetLabel("HomeViewName") + "\";");
            pageController.Write("saveWindowLabels[\"setDefaultHomeView\"] = \"" + pageController.GetLabel("HomeViewSetAsDefault") + "\";");
            pageController.Write("saveWindowLabels[\"displayLinkHomePage\"] = \"" + pageController.GetLabel("HomeViewDisplayHome") + "\";");
            pageController.Write("saveWindowLabels[\"cancel\"] = \"" + pageController.GetLabel("HomeViewCancel") + "\";");
            pageController.Write("saveWindowLabels[\"save\"] = \"" + pageController.GetLabel("HomeViewSaveButton") + "\";");
            pageController.Write("saveWindowLabels[\"replace\"] = \"" + pageController.GetLabel("ReportingSaveView") + "\";");
            pageController.Write("saveWindowLabels[\"createNewView\"] = \"" + pageController.GetLabel("ReportingSaveCreateNewView") + "\";");
            pageController.Write("saveWindowLabels[\"selectAView\"] = \"" + pageController.GetLabel("ReportingSaveSelectAView") + "\";");
            pageController.Write("saveWindowLabels[\"illegalCharsAgainstXSS\"] = \"" + pageController.GetLabel("ReportingNameContainsIllegalChars") + "\";");
            pageController.Write("saveWindowLabels[\"cannotBeEmpty\"] = \"" + pageController.GetLabel("ReportingViewNameCantBeEmpty") + "\";");
            pageController.Write("saveWindowLabels[\"chooseViewDefinitionFile\"] = \"" + pageController.GetLabel("ViewsListPagesImportExportChooseFile") + "\";");
            pageController.Write("saveWindowLabels[\"ProcessDialogTitleError\"] = \"" + pageController.GetLabel("ProcessDialogTitleError") + "\";");
            pageController.Write("saveWindowLabels[\"ImportViewLoadingLabel\"] = \"" + pageController.GetLabel("ImportViewLoadingLabel") + "\";");
            pageController.Write("saveWindowLabels[\"ImportViewImportButtonLabel\"] = \"" + pageController.GetLabel("ImportViewImportButtonLabel") + "\";");
            pageController.Write("saveWindowLabels[\"ImportViewFileRequiredError\"] = \"" + pageController.GetLabel("ImportViewFileRequiredError") + "\";");
            pageController.Write("function edit(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
            pageController.Write("    document.getElementById('FORM_CONSULT').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("    document.getElementById('FORM_CONSULT').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
            pageController.Write("    document.getElementById('FORM_CONSULT').submit();");
            pageController.Write("}");
            // actualIdOfSaveDialog holds the "userId.viewNum" key of the row whose save window is
            // open, or -1 when none is. Clicking Edit twice on the same row closes the window
            // instead of reopening it. For example, user 5 and view 3 give the key "5.3".
            pageController.Write("  var actualIdOfSaveDialog = -1;");
            pageController.Write("  var configs = {'isAllowToShareView' : true }; ");
            pageController.Write("  var participants = []; ");
            pageController.Write("  var viewsOfUsers = [];");
            // showUpdateForm builds a small module object that exposes the current view and its
            // localized strings, then passes it to saveWindow.initialize. It first destroys any
            // open share dialog and removes the old div#saveWindow, so initialize always starts
            // from fresh markup. saveHomeViewWindow is closed on every call.
            pageController.Write("function showUpdateForm(userId, viewNum, viewName, isShowOnPortal, isShared, processId, isAllowToShareView, currentElement) {");
            pageController.Write("  if(actualIdOfSaveDialog != userId + '.' + viewNum){");
            pageController.Write("      var advancedGrid = (function ($) {");
            pageController.Write("          var my = {};");
            // These labels are serialized into the script as the localization object. The
            // HtmlEncodeForInlineJson converter is applied so label text can sit inline inside a
            // script block.
            CustomCulture labels = new CustomCulture
            {
                SaveDone = pageController.GetLabel("ReportingSaveDone"),
                SaveError = pageController.GetLabel("ReportingSaveError"),
                Save = pageController.GetLabel("ReportingColumnWindowSave"),
                Cancel = pageController.GetLabel("ReportingColumnWindowCancel"),
                SaveLoading = pageController.GetLabel("ReportingSaveLoading"),
                ViewName = pageController.GetLabel("ReportingSaveViewName"),
                SelectAView = pageController.GetLabel("ReportingSaveSelectAView"),
                ShowLinkOnPortal = pageController.GetLabel("ViewsFormPagesShowFormPortalText"),
                ShareThisViewWithParticipants = pageController.GetLabel("ReportingSaveShareThisView"),
                NameContainsIllegalChars = pageController.GetLabel("ReportingNameContainsIllegalChars"),
                ImagesFolderPath = pageController.ImagesFolderPath
            };
            // The view object reads participantsOfSharingList and availableParticipantsList, which
            // are only written after the table. That works because the lookup happens when a row's
            // Edit link is clicked, after the whole page has loaded.
            pageController.Write("          var view = {'Id':viewNum, 'name':viewName, 'isShowOnPortal':isShowOnPortal, 'isShared':isShared, 'isCurrentUserAllowToReplaceSave':true, 'participantsOfSharing':participantsOfSharingList[userId + '.' + viewNum], 'participantsAvailable' : availableParticipantsList[processId] };");
            pageController.Write("          var localization = " + Newtonsoft.Json.JsonConvert.SerializeObject(labels, new Selnotec.Workflow.Processes.Runtime.HtmlEncodeForInlineJson()) + ";");
            pageController.Write("          my.getCurrentViewId = function(){");
            pageController.Write("              return view.Id;");
            pageController.Write("          }");
            pageController.Write("          my.getCurrentView = function(){");
            pageController.Write("              return view;");
            pageController.Write("          }");
            pageController.Write("          my.getLocalizedString = function(key){");
            pageController.Write("              return localization[key];");
            pageController.Write("          }");
            // setViewTitle is given as a function that does nothing, so any call from the save
            // window has no effect on this page.
            pageController.Write("          my.setViewTitle = function(title){}");
            pageController.Write("          return my;");
            pageController.Write("      }(jQuery));");
            pageController.Write("      configs.isAllowToShareView = isAllowToShareView; ");
            pageController.Write("      if (sharedViewDialog && sharedViewDialog.hasClass('ui-dialog-content')) {");
            pageController.Write("          sharedViewDialog.dialog('destroy').remove(); ");
            pageController.Write("          actualIdOfSharedDialog = -1;");
            pageController.Write("      } ");
            pageController.Write("      $('div#saveWindow').remove();");
            pageController.Write("      saveWindow.initialize(advancedGrid, $(currentElement), 'Right', false);");
            pageController.Write("      saveWindow.toggleWindow();");
            pageController.Write("      actualIdOfSaveDialog = userId + '.' + viewNum; ");
            pageController.Write("  }else{");
            pageController.Write("      saveWindow.closeWindow();");
            pageController.Write("      actualIdOfSaveDialog = -1; ");
            pageController.Write("  }");
            pageController.Write("  saveHomeViewWindow.closeWindow();");
            pageController.Write("}");
            // saveView copies its arguments into the FORM_ACTION fields that Save reads and posts
            // the form with QUERY still VIEW_SAVE. PARTICIPANTS becomes the array joined with
            // commas. VIEW_PROCESSID is set only when a processId is passed, and otherwise keeps
            // its registered value.
            pageController.Write("function saveView(viewDescription, viewNum,portal, shared, arrParticipants,processId) {");
            pageController.Write("    document.getElementById('FORM_ACTION').NUM_VIEW.value=viewNum;");
            pageController.Write("    document.getElementById('FORM_ACTION').DESCRIPTION.value=viewDescription");
            pageController.Write("    document.getElementById('FORM_ACTION').PORTAL_VIEW.value=portal;");
            pageController.Write("    document.getElementById('FORM_ACTION').SHARED.value = shared;");
            pageController.Write("    document.getElementById('FORM_ACTION').PARTICIPANTS.value=arrParticipants.join();");
            pageController.Write("    (typeof processId != 'undefined') ? document.getElementById('FORM_ACTION').VIEW_PROCESSID.value=processId :'';");
            pageController.Write("    document.getElementById('FORM_ACTION').submit();");
            pageController.Write("}");
            // deleteViews handles both shapes of VIEW_DELETE. With one row it is a single
            // checkbox; with several it is a collection. Either way the function returns without a
            // prompt when nothing is checked. After confirmation it clears NUM_VIEW and
            // PORTAL_VIEW, switches QUERY to VIEW_DELETE and posts the checked "userId_viewNum"
            // values.
            pageController.Write("function deleteViews() {");
            pageController.Write("    var isChecked=false;");
            pageController.Write("    if(!document.getElementById('FORM_ACTION').VIEW_DELETE.length){");
            pageController.Write("      if(document.getElementById('FORM_ACTION').VIEW_DELETE.checked == false)return;");
            pageController.Write("    }else{");
            pageController.Write("      for(i=0; i < document.getElementById('FORM_ACTION').VIEW_DELETE.length;i++){");
            pageController.Write("          if(document.getElementById('FORM_ACTION').VIEW_DELETE[i].checked)isChecked=true;");
            pageController.Write("      }");
            pageController.Write("     if(!isChecked)return");
            pageController.Write("    }");
            pageController.Write("      $.confirm(");
            pageController.Write("          \"" + Helper.ReplaceJs(pageController.GetLabel("ViewsListPagesShowListConfirmMessage")) + "\", ");
            pageController.Write("          \"" + Helper.ReplaceJs(pageController.GetLabel("ViewsListPagesShowListConfirmTitle")) + "\", ");
            pageController.Write("          function(){  ");
            pageController.Write("              document.getElementById('FORM_ACTION').NUM_VIEW.value='';");
            pageController.Write("              document.getElementById('FORM_ACTION').PORTAL_VIEW.value='';");
            pageController.Write("              document.getElementById('FORM_ACTION').QUERY.value='VIEW_DELETE';");
            pageController.Write("              document.getElementById('FORM_ACTION').submit();");
            pageController.Write("          },");
            pageController.Write("          function(){ return false; } ");
            pageController.Write("      ); ");
            pageController.Write("}");
            // sortBy resets the order to ASC when the field changes and flips ASC and DESC when it
            // stays the same. For example, clicking UV.QUERY while sorted on UV.DESCRIPTION gives
            // UV.QUERY ASC, and clicking it again gives DESC. It then submits FORM_FILTER.
            pageController.Write("function sortBy(field){");
            pageController.Write("  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
            pageController.Write("    document.getElementById('FORM_FILTER').ORDER.value='ASC';");
            pageController.Write("  }else{");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
            pageController.Write("    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {");
            pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='DESC';");
            pageController.Write("    }else{");
            pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='ASC';");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");
            pageController.Write("var sharedViewDialog;");
            pageController.Write("var actualIdOfSharedDialog = -1;");
            // showSharedWindow builds a share link and an iframe snippet for one view and shows
            // them in a dialog next to the clicked element. It first destroys any share dialog and
            // closes an open save window. Clicking the same row again toggles the dialog off. For
            // user 5 and view 3, the URL carries ID_USER=5&NUM_VIEW=3, the encoded query and
            // EMBED=TRUE.
            pageController.Write("function showSharedWindow(userId, viewId, element,query){");
            pageController.Write("  if (sharedViewDialog && sharedViewDialog.hasClass('ui-dialog-content')) {");
            pageController.Write("    sharedViewDialog.dialog('destroy').remove(); ");
            pageController.Write("  } ");
            pageController.Write("  if(actualIdOfSaveDialog != -1){");
            pageController.Write("      saveWindow.closeWindow();");
            pageController.Write("      actualIdOfSaveDialog = -1;");
            pageController.Write("  }");
            pageController.Write("  if(actualIdOfSharedDialog != userId + '.' + viewId){");
            pageController.Write("      var URL = '" + pageController.PortalUrl + "?QUERY=_GOTO_VIEW&ID_USER='+userId+'&NUM_VIEW='+viewId+'&QRY='+query+'&EMBED=TRUE';");
            pageController.Write("      var s =     '<div id=\"shareViewWindow\">' ");
            pageController.Write("                  +'   <span id=\"shareViewUrlTitle\" class=\"h3\">" + pageController.GetLabel("ViewsListPagesShowListURL") + " </span><br />'");
            pageController.Write("                  +'   <input type=\"text\" id=\"shareViewUrlValue\" style=\"width: 490px;border: solid 1px #888;color:#777;\" value=\"'+URL+'\" /><br />'");
            pageController.Write("                  +'   <span id=\"shareViewHtmlTitle\" class=\"h3\">" + pageController.GetLabel("ViewsListPagesShowListCopyIframe") + "</span><br />'");
            pageController.Write("                  +'   <textarea rows=\"5\" cols=\"82\" id=\"shareViewHtmlValue\" style=\"border:solid 1px #888; width:490px; color:#777;\">' ");
            pageController.Write("                  +       '<iframe width=\"425\" height=\"350\" frameborder=\"0\" marginheight=\"0\" marginwidth=\"0\" src=\"'+URL+'\"></iframe>' ");
            pageController.Write("                  +   '</textarea>'");
            pageController.Write("                  +   '<br />'");
            pageController.Write("                  +   '<span style=\"color:#777; margin-top:5px; font-style:italic;\">" + pageController.GetLabel("ViewsListPagesShowListWarningShareParticipant") + "</span> '");
            pageController.Write("                  +'</div>';  ");
            pageController.Write("      $(\"body\").append(s);");
            pageController.Write("      sharedViewDialog = $('div#shareViewWindow').dialog({");
            pageController.Write("          height: 220, ");
            pageController.Write("          width: 545, ");
            pageController.Write("          autoOpen:true, ");
            pageController.Write("          draggable:false, ");
            pageController.Write("          resizable:false, ");
            pageController.Write("          dialogClass: 'noTitleBarDialog  fixedDialog fixedDialogArrowRight', ");
            pageController.Write("          position: { my: 'right center', at: 'left-20 center', of: element }, ");
            // Closing the dialog destroys it and removes its element, so div#shareViewWindow does
            // not pile up across repeated openings.
            pageController.Write("          close: function( event, ui ) {    $(this).dialog('destroy').remove();    }");
            pageController.Write("      });");
            pageController.Write("      actualIdOfSharedDialog = userId + '.' + viewId;");
            pageController.Write("  }else{");
            pageController.Write("      actualIdOfSharedDialog = -1;");
            pageController.Write("  }");
            pageController.Write("} ");
            pageController.Write("  var applicationData = {}; ");
            pageController.Write("  applicationData.scriptPath = \"" + pageController.ScriptPath + "\";");
            // The administrator flag is written as the lowercase text of the .NET boolean, so it
            // reads as the JavaScript literal true or false.
            pageController.Write("  applicationData.isAdministrator = " + pageController.CurrentUserIdentity.IsAdministrator.ToString().ToLower() + ";");
            pageController.Write("  applicationData.ImagesFolderPath = \"" + pageController.ImagesFolderPath + "\";");
            pageController.Write("  applicationData.currentLanguage = \"" + pageController.CurrentUserIdentity.LanguageCode + "\";");
            // The favorite endpoints get the CSRF token in their query strings, since these calls
            // are not sent through FORM_ACTION.
            pageController.Write("  var strUrlRemoveFavorite  = '" + pageController.ScriptPath + "?QUERY=REMOVE_FAVORITE_FROM_DB&WFGEN_CSRF_TOKEN=" + blActionToken + "'");
            pageController.Write("  var strUrlInsertFavorite  = '" + pageController.ScriptPath + "?QUERY=INSERT_FAVORITE_INTO_DB&WFGEN_CSRF_TOKEN=" + blActionToken + "'");
            pageController.Write("  var isProcessingFavorite  = false;");
            pageController.Write("  var addFavoriteToolTip  = '" + pageController.GetLabel("AddFavoriteToolTip") + "'; ");
            pageController.Write("  var removeFavoriteToolTip  = '" + pageController.GetLabel("RemoveFavoriteToolTip") + "'; ");
            pageController.Write("</script>");
            pageController.Write("<script src=\"" + pageController.JsFolderPath + "favorites.js?v=" + pageController.Version + "\" type=\"text/javascript\"  ></script>");
            pageController.Write("</head>");
            pageController.Write("<body class=\"Portal\" onload=\"javascript:{formRefresh(document.getElementById('FORM_ACTION'));}\">");
            pageController.Write("<div id=\"callingCardDialogWindow\"></div>");
            pageController.Write("<script>$(\"#callingCardDialogWindow\").dialog({ dialogClass: 'dialogWindow', autoOpen: false, width: 415, height: 430 });</script>");
            // Script run by the refresh function. When the delegated user differs from the form's
            // current one, QUERY is reset to WELCOME. The function then copies the process filter
            // and the delegated id into FORM_FILTER_REFRESH_PAGE, writing the same id into both
            // ID_USER_DELEGATE and ID_USER_DELEGATOR.
            string strRefreshBehind = "if(document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATE.value!=lngUserDelegated){document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='WELCOME';}document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATE.value=lngUserDelegated;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserDelegated;";
            // These three fields are handed to CreateJsRefreshFunction, each with an empty value.
            Hashtable clearFilterRefresh = new Hashtable { { "FILTER_PROCESSID", string.Empty }, { "ID_USER_DELEGATE", string.Empty }, { "ID_USER_DELEGATOR", string.Empty } };
            Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserDelegated)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, strRefreshBehind,null, clearFilterRefresh);
            // ShowHeader writes FORM_FILTER here, ahead of FORM_ACTION. The sortBy function and
            // the paging calls below target that form.
            ShowHeader(pageController);

            // Each criterion is added only when its parameter is not empty. The UV-qualified
            // column names match the UV alias in the column list passed to GetListOfViews.
            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            if (!string.IsNullOrEmpty(strViewsQuery))
            {
                filter.Add(new FilterCriteria("QUERY", strViewsQuery, "UV.QUERY", ComparisonOperators.Equal));
            }
            if (!string.IsNullOrEmpty(strPortalFilter))
            {
                filter.Add(new FilterCriteria("PORTAL", strPortalFilter, "UV.PORTAL", ComparisonOperators.Equal));
            }
            if (!string.IsNullOrEmpty(strSharedFilter))
            {
                filter.Add(new FilterCriteria("SHARED", strSharedFilter, "UV.SHARED", ComparisonOperators.Equal));
            }
            if (intIdProcess != -1)
            {
                // Expands the filtered process into a list of process ids. The result's content
                // then decides whether an In or an Equal criterion on UV.FILTER_ID_PROCESS is
                // added.
                string sIdProcesses = viewsListManager.GetProcessIdList(intIdProcess);
                if (!string.IsNullOrEmpty(sIdProcesses))
                {
                    filter.Add((sIdProcesses.IndexOf(',') != 0) ? new FilterCriteria("FILTER_ID_PROCESS", sIdProcesses, "UV.FILTER_ID_PROCESS", ComparisonOperators.In) : new FilterCriteria("FILTER_ID_PROCESS", sIdProcesses, "UV.FILTER_ID_PROCESS", ComparisonOperators.Equal));
                }
                else
                {
                    // When no ids come back, the criterion FILTER_ID_PROCESS = -1 is added instead
                    // of leaving out the process filter. The list stays restricted by process
                    // rather than showing every view.
                    filter.Add(new FilterCriteria("FILTER_ID_PROCESS", "-1", "UV.FILTER_ID_PROCESS", ComparisonOperators.Equal));
                }
            }
            KeyedList sort = new KeyedList();
            // SORTBY may name several comma-separated columns, and each one gets the same ORDER.
            // For example, "U.FIRSTNAME,U.LASTNAME" with DESC sorts by both columns in descending
            // order. This is the form the "shared by" column header produces.
            if (strSortBy.Contains(","))
            {
                foreach (string sSort in strSortBy.Split(','))
                {
                    sort.Add(sSort, strOrder);
                }
            }
            else
            {
                sort.Add(strSortBy, strOrder);
            }
            try
            {
                userViews = viewsListManager.GetListOfViews(intPage, pageController.PortalListPageSize, new[] { "UV.ID_USER", "UV.NUM_VIEW", "UV.DESCRIPTION", "UV.QUERY", "UV.PORTAL", "UV.SHARED", "UV.VALUE", "UV.FILTER_ID_PROCESS", "U.FIRSTNAME", "U.LASTNAME" }, sort, filter, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator);
                // An empty page that is not the first, such as page 3 after its last view was
                // deleted, is fetched again one page earlier. This happens only once, and page 1
                // is never fetched again.
                if (userViews.Tables["USERS_VIEWS"].Rows.Count == 0)
                {
                    if (intPage > 1)
                    {
                        intPage--;
                        userViews = viewsListManager.GetListOfViews(intPage, pageController.PortalListPageSize, new[] { "UV.ID_USER", "UV.NUM_VIEW", "UV.DESCRIPTION", "UV.QUERY", "UV.PORTAL", "UV.SHARED", "UV.VALUE", "UV.FILTER_ID_PROCESS", "U.FIRSTNAME", "U.LASTNAME" }, sort, filter, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator);
                    }
                }
                // The count uses the same filter and user context as the page query, so the total
                // and the page numbers describe the same set of views.
                intRowsFound = viewsListManager.CountListOfView(filter, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator);

            }
            catch (Exception ex)
            {
                // Any failure in the queries above ends the page with the unexpected-error
                // message. The head and filter bar have already been written by then.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            // intPrevTotPages and intTotPages hold the same value. The header and footer paging
            // read one each.
            int intPrevTotPages = pageController.CountPages(intRowsFound);
            int intTotPages = intPrevTotPages;
            // FORM_ACTION starts with QUERY VIEW_SAVE. deleteViews switches it to VIEW_DELETE
            // before posting. The filter, sort and page fields let Save and Delete rebuild the
            // list state.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_ACTION\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
            pageController.RegisterHiddenField("QUERY", "VIEW_SAVE");
            pageController.RegisterHiddenField("FILTER_PROCESSID", intIdProcess);
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intPage);
            pageController.RegisterHiddenField("PORTAL", strPortalFilter);
            pageController.RegisterHiddenField("FILTER_SHARED", strSharedFilter);
            pageController.RegisterHiddenField("VIEWS_QUERY", strViewsQuery);
            pageController.RegisterHiddenField("NUM_VIEW", string.Empty);
            pageController.RegisterHiddenField("DESCRIPTION", string.Empty);
            pageController.RegisterHiddenField("PORTAL_VIEW", string.Empty);
            // SHARED, PARTICIPANTS, ID_USER and VIEW_PROCESSID are registered with no value.
            // saveView fills in the ones it needs just before posting.
            pageController.RegisterHiddenField("SHARED");
            pageController.RegisterHiddenField("PARTICIPANTS");
            pageController.RegisterHiddenField("ID_USER");
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", blActionToken);
            pageController.RegisterHiddenField("VIEW_PROCESSID");
            pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("ViewsListPagesShowListRequestsFound", intRowsFound) + "</span></td>");
            pageController.Write("<td class=\"LinksMenu\">");

            // The Import link is always shown, while the Export link starts hidden.
            pageController.Write("<span class=\"Label\" id=\"importView\">", false);
            pageController.Write("<a id=\"importLink\" class=\"Link\" href=\"javascript:{importExportViewWindow.toggleWindow();}\">Import</a>", false);
            pageController.Write("</span>");

            pageController.Write("<span class=\"Label\" id=\"exportView\" style=\"display:none;\">", false);
            pageController.Write("<a id=\"exportLink\" class=\"Link\" href=\"javascript:{importExportViewWindow.exportView()}\">Export</a>", false);
            pageController.Write("</span>");
            // The Delete link is written only when the filter matches at least one view. It starts
            // hidden, and the row checkboxes call showDeleteLink when clicked.
            if (intRowsFound > 0)
            {
                pageController.Write("<span class=\"Label\" id=\"delete\" style=\"display:none;\">", false);
                pageController.Write("<a class=\"Link\" href=\"javascript:{deleteViews();}\">" + pageController.GetLabel("ViewsListPagesFormDelete") + "</a>", false);
                pageController.Write("</span>");
            }
            pageController.Write("</td>");
            // Paging controls appear only with two or more pages. A single page gets an empty
            // Paging cell, so the header table keeps its layout.
            if (intPrevTotPages < 2)
            {
                pageController.Write("<td class=\"Paging\">&nbsp;</td>");
            }
            else
            {
                pageController.Paging("CUSTOM_VIEWS_LIST", intPage, intPrevTotPages, "FORM_FILTER");
            }

            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The column header row is written only when the current page has rows.
            if (userViews.Tables["USERS_VIEWS"].Rows.Count != 0)
            {
                pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"ClickableCellHeaderCheckbox\" width=\"25px\"><input onClick=\"javascript:{selectionAll(document.getElementById('FORM_ACTION'))}\" type=\"checkbox\" id=\"VIEW_DELETE_ALL\" class=\"CheckBox\"></td>");
                pageController.ShowListColHeader("UV.DESCRIPTION", pageController.GetLabel("ViewsListPagesShowListColHeaderName"), "335px", strOrder, strSortBy, "Text");
                pageController.ShowListColHeader("UV.QUERY", pageController.GetLabel("ViewsListPagesShowListColHeaderScreen"), "300px", strOrder, strSortBy, "Text");
                pageController.ShowListColHeader("UV.PORTAL", pageController.GetLabel("ViewsListPagesShowListColHeaderPortal"), "50px", strOrder, strSortBy, "Text");
                pageController.ShowListColHeader("UV.SHARED", pageController.GetLabel("ViewsListPagesShowListColHeaderShared"), "50px", strOrder, strSortBy, "Text");
                // The sort key of the "shared by" column is built from the FullNameOrderPattern
                // label filled with U.FIRSTNAME and U.LASTNAME. Its column order follows that
                // label, and when the key holds a comma, the SORTBY splitting above turns it into
                // one sort entry per column.
                pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", new[] { "U.FIRSTNAME", "U.LASTNAME" }), pageController.GetLabel("ViewsListPagesShowListColHeaderSharedBy"), "175px", strOrder, strSortBy, "Text");
                pageController.ShowListColHeader("UV.EDIT", "&nbsp;", "75px", "Text");
                pageController.ShowListColHeader(null, "&nbsp;", string.Empty, "Text");
                pageController.Write("</tr>");
            }

            // These three collections are filled during the row loop and serialized into the
            // script after the table. viewsInfo's index equals the row's intCont,
            // availableParticipantsList is keyed by process id, and participantsOfSharingList is
            // keyed by "userId.viewNum".
            List<Dictionary<string,object>> viewsInfo = new List<Dictionary<string,object>>();
            Dictionary<int, List<Participant>> availableParticipantsList = new Dictionary<int, List<Participant>>();
            Dictionary<string, List<int>> participantsOfSharingList = new Dictionary<string, List<int>>();
            // Loaded once, before the loop, for the current user. Its USERS_VIEWS_MAPTO rows pair
            // NUM_VIEW with ID_PARTICIPANT and are scanned again for each row the current user
            // owns.
            DataSet viewsMapTo = viewsListManager.GetViewInformationWithNoSecurityCheck(new[] { "NAME" }, pageController.CurrentUserIdentity.UserId,true);
            foreach (DataRowView row in userViews.Tables["USERS_VIEWS"].DefaultView)
            {
                // rowClass is taken before the flag flips, so rows 0, 1, 2 get "", "Alternate", ""
                // and so on.
                string rowClass = rowIsAlternate ? "Alternate" : string.Empty;
                rowIsAlternate = !rowIsAlternate;
                int userId = DataAccess.GetInt32FieldValue(row, "ID_USER", int.MinValue);
                int viewNum = DataAccess.GetInt32FieldValue(row, "NUM_VIEW", int.MinValue);
                string strDescription = DataAccess.GetStringFieldValue(row, "DESCRIPTION", string.Empty);
                string query = DataAccess.GetStringFieldValue(row, "QUERY", string.Empty);
                string title = pageController.GetLabel(query);
                bool isPortal = DataAccess.GetStringFieldValue(row, "PORTAL") == "Y";
                bool shared = DataAccess.GetStringFieldValue(row, "SHARED") == "Y";
                // One favorites lookup per row, using the view number, its owner and the current
                // user.
                bool isFavoriteView = favoritesManager.IsFavoriteView(viewNum, userId, currentUserId);
                // Every row's entry starts with userId and numView, which is enough for the Share
                // link. Rows the current user owns get the extra fields the Edit link reads.
                Dictionary<string,object> viewInfo = new Dictionary<string,object>{
                    {"userId", userId },
                    {"numView",viewNum }
                };

                if (query == "WELCOME")
                {
                    title = pageController.GetLabel("HomeViewDesc");
                }
                pageController.Write("<tr class=\"ListRow\" id=\"line" + intCont + "\" onmouseover=\"javascript:{setTableRowStyle(this);}\" onmouseout=\"javascript:{setTableRowStyle(this);}\">");
                pageController.Write("<td class=\"CellCheckbox" + rowClass + "\" width=\"25px\">", false);
                // The value "userId_viewNum" is the format Delete splits. The box is disabled
                // unless the current user is an administrator or owns the view.
                pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" id=\"VIEW_DELETE\" name=\"VIEW_DELETE\" onclick=\"showDeleteLink(this,document.getElementById('FORM_ACTION')," + intCont + ");document.getElementById('FORM_ACTION').VIEW_DELETE_ALL.checked=false;\" value=\"" + userId + "_" + viewNum + "\"" + (pageController.CurrentUserIdentity.IsAdministrator || userId == pageController.CurrentUserIdentity.UserId ? string.Empty : " disabled=\"disabled\"") + ">", false);
                pageController.Write("</td>");
                if (!isFavoriteView)
                {
                    pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"335px\"><span class=\"Label FavoriteViewDescription\">", false);
                }
                else
                {
                    pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"335px\"><span class=\"Label\">", false);
                }
                // The description is cut to 70 characters by Ellipses before HtmlEncode. The query
                // code passes through FormatUnicodeStringToHexa before it is placed inside the
                // goToView string literal.
                pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ViewsListPagesShowListRowToolTip") + "\" href=\"javascript:{goToView('show.aspx'," + userId + "," + viewNum + ",'" + StringsHelper.FormatUnicodeStringToHexa(query) + "');}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "MyViews_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescription, 70)) + "</a>", false);
                // The star's id is "MyView_" + viewNum + "_" + userId, for example MyView_3_5. The
                // insert and remove handlers receive that element, the current user, the view
                // number and the owner.
                if (!isFavoriteView)//adding new favorite
                {
                    pageController.Write("<img class=\"Icon IconFavorite\" title=\"" + pageController.GetLabel("AddFavoriteToolTip") + "\" style=\"margin-left:5px;\" id=\"MyView_" + viewNum + "_" + userId + "\"  src=\"" + pageController.ImagesFolderPath + "favorites_empty.svg\" onclick=\"javascript:insertFavoriteInDatabase(getElementById('MyView_" + viewNum + "_" + userId + "'),true, " + currentUserId + ", null, " + viewNum + ", " + userId + ", false)\">", false);
                }
                else
                {
                    pageController.Write("<img class=\"Icon IconFavoriteSelected\" title=\"" + pageController.GetLabel("RemoveFavoriteToolTip") + "\" style=\"margin-left:5px;\" id=\"MyView_" + viewNum + "_" + userId + "\" src=\"" + pageController.ImagesFolderPath + "favorites.svg\" onclick=\"javascript:removeFavoriteFromDatabase(getElementById('MyView_" + viewNum + "_" + userId + "'),true, " + currentUserId + ", null, " + viewNum + ", " + userId + ", false)\">", false);
                }
                pageController.Write("</span>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"300px\"><span class=\"Label\">", false);
                // The screen label is cut to 40 characters. For WELCOME it is HomeViewDesc,
                // replaced above.
                pageController.Write(StringsHelper.Ellipses(title, 40), false);
                pageController.Write("</span></td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"50px\"><span class=\"Label\">", false);
                // Both flags show the generic Yes or No label, from the stored values compared
                // against "Y".
                pageController.Write(isPortal ? pageController.GetLabel("GenericLiteralYes") : pageController.GetLabel("GenericLiteralNo"), false);
                pageController.Write("</span></td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"50px\"><span class=\"Label\">", false);
                pageController.Write(shared ? pageController.GetLabel("GenericLiteralYes") : pageController.GetLabel("GenericLiteralNo"), false);
                pageController.Write("</span></td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\" width=\"175px\">", false);
                // Calling card
                Helper.CallingCard(pageController, userId, DataAccess.GetStringFieldValue(row, "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(row, "LASTNAME", string.Empty), false,pageController.PortalEnableCallingCard);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\">");
                // Only the owner gets an Edit link and the sharing data. Views shared by others
                // show just the Share link.
                if (userId == pageController.CurrentUserIdentity.UserId)
                {
                    int currentViewProcessId = DataAccess.GetInt32FieldValue(row,"FILTER_ID_PROCESS",-1);
                    // Each process's available participants are fetched once and reused by every
                    // later row with the same FILTER_ID_PROCESS. A view with no process uses the
                    // -1 fallback as its key.
                    if (!availableParticipantsList.ContainsKey(currentViewProcessId))
                    {
                        availableParticipantsList.Add(currentViewProcessId, viewsListManager.GetParticipantsAvailableForSharing(currentViewProcessId, manageInstancesManager));
                    }

                    List<int> participants = new List<int>();
                    // Collects the ids of the participants this view is shared with by matching
                    // NUM_VIEW in the mapping rows loaded above.
                    foreach (DataRow mapToRow in viewsMapTo.Tables["USERS_VIEWS_MAPTO"].Rows)
                    {
                        if (int.Parse(mapToRow["NUM_VIEW"].ToString()) == viewNum)
                        {
                            participants.Add(int.Parse(mapToRow["ID_PARTICIPANT"].ToString()));
                        }
                    }
                    participantsOfSharingList.Add(userId + "." + viewNum, participants);

                    viewInfo.Add("currentDescription", strDescription);
                    viewInfo.Add("isPortal", isPortal);
                    viewInfo.Add("isShared", shared);
                    viewInfo.Add("processId", currentViewProcessId);
                    // The sharing permission is worked out per row for the view's process and
                    // stored for the Edit handler to pass on.
                    viewInfo.Add("IsAllowToShareView", AdvancedViewHelper.IsAllowToShareView(pageController, currentViewProcessId));
                    // The home-page view (WELCOME) opens saveHomeViewWindow's edit window, and
                    // every other screen opens showUpdateForm. Both receive the same arguments
                    // read from viewsInfo by row index.
                    if (query == "WELCOME")
                    {
                        //edit view 
                        pageController.Write("<a class=\"Link EditView\" title=\"" + pageController.GetLabel("ViewsListPagesShowListEditLink") + " " + pageController.Server.HtmlEncode(strDescription) + "\" href=\"javascript:void(0);\" onClick=\"saveHomeViewWindow.openWindowEdit(viewsInfo[" + intCont + "].userId, viewsInfo[" + intCont + "].numView, viewsInfo[" + intCont + "].currentDescription, viewsInfo[" + intCont + "].isPortal, viewsInfo[" + intCont + "].isShared, viewsInfo[" + intCont + "].processId, viewsInfo[" + intCont + "].IsAllowToShareView, this)\">" + pageController.GetLabel("ViewsListPagesShowListEditLink") + "</a>"); 
                    }else{
                        //edit view 
                        pageController.Write("<a class=\"Link EditView\" title=\"" + pageController.GetLabel("ViewsListPagesShowListEditLink") + " " + pageController.Server.HtmlEncode(strDescription) + "\" href=\"javascript:void(0);\" onClick=\"showUpdateForm(viewsInfo[" + intCont + "].userId, viewsInfo[" + intCont + "].numView, viewsInfo[" + intCont + "].currentDescription, viewsInfo[" + intCont + "].isPortal, viewsInfo[" + intCont + "].isShared, viewsInfo[" + intCont + "].processId, viewsInfo[" + intCont + "].IsAllowToShareView, this)\">" + pageController.GetLabel("ViewsListPagesShowListEditLink") + "</a>");
                    }
                }
                // The Share link is written for every row, whoever owns the view.
                pageController.Write("<a class=\"Link ShareView\" title=\"" + pageController.GetLabel("ViewsListPagesShowListShareLink") + "\" href=\"#\" onclick=\"showSharedWindow(viewsInfo[" + intCont + "].userId, viewsInfo[" + intCont + "].numView, this, '" + StringsHelper.FormatUnicodeStringToHexa(query) + "')\">" + pageController.GetLabel("ViewsListPagesShowListShareLink") + "</a>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellText" + rowClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                pageController.Write("</tr>");
                // Added for every row, owned or not, so viewsInfo[intCont] always belongs to the
                // row whose handlers use that index.
                viewsInfo.Add(viewInfo);
                intCont++;
            }
            pageController.Write("</table>");
            pageController.Write("<script>");
            // The dictionaries are written with the HtmlEncodeForInlineJson converter so that data
            // from the database can sit inside this script block.
            pageController.Write("  var availableParticipantsList = " + Newtonsoft.Json.JsonConvert.SerializeObject(availableParticipantsList, new Selnotec.Workflow.Processes.Runtime.HtmlEncodeForInlineJson()) + " ; ");
            pageController.Write("  var participantsOfSharingList = " + Newtonsoft.Json.JsonConvert.SerializeObject(participantsOfSharingList, new Selnotec.Workflow.Processes.Runtime.HtmlEncodeForInlineJson()) + " ; ");
            pageController.Write("  var viewsInfo = " + Newtonsoft.Json.JsonConvert.SerializeObject(viewsInfo, new Selnotec.Workflow.Processes.Runtime.HtmlEncodeForInlineJson()) + " ; ");
            pageController.Write("</script>");
            pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The footer repeats the hidden Delete link when the filter matches any view.
            if (intRowsFound > 0)
            {
                pageController.Write("<td class=\"LinksMenu\"><span class=\"Label\" id=\"delete\" style=\"display:none;\">", false);
                pageController.Write("<a class=\"Link\" href=\"javascript:{deleteViews();}\">" + pageController.GetLabel("ViewsListPagesFormDelete") + "</a>", false);
                pageController.Write("</span></td>");
            }
            if (intTotPages < 2)
            {
                pageController.Write("<td class=\"Paging\"></td>");
            }
            else
            {
                pageController.Paging("CUSTOM_VIEWS_LIST", intPage, intTotPages, "FORM_FILTER");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("<div id=\"windowsWrapper\"></div>");
            pageController.Write("<div id=\"WFD_VIEWSLIST_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");
            // This trailing script extends LabelsPopup with the error title and the favorite add
            // and remove error labels, then creates the closed dialogs for the divs above.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";"); 
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";"); 
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessDialogTitleError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\";");
            pageController.Write("  LabelsPopup[\"FavoritesErrorOnAdding\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnAdding")) + "\";");
            pageController.Write("  LabelsPopup[\"FavoritesErrorOnRemoving\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnRemoving")) + "\";");
            pageController.Write("  $WFD_VIEWSLIST_LVL2 = $(\"#WFD_VIEWSLIST_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_VIEWSLIAT_DOC = window;");
            pageController.Write("</script>");
            // userViews is disposed last, because the row loop is the last code that reads it.
            if (userViews != null) { userViews.Dispose(); }
        }
        #endregion

        /// <summary>
        /// Downloads one view definition as an XML attachment after checking the CSRF token.
        /// viewNum and userId are parsed with int.Parse. The manager receives them along with the
        /// current version string. For example, viewNum 12 is downloaded as viewdefinition_12.xml.
        /// </summary>
        public static void ExportViewToXml(PageController pageController)
        {
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            int viewNum = int.Parse(pageController.GetHttpParameter("viewNum"));
            int userId = int.Parse(pageController.GetHttpParameter("userId"));
            string exportResult = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).ExportListToXml(viewNum, GetCurrentWfgenVersion(pageController), userId);
            // Clearing drops any output already buffered, so the download holds only the XML text.
            pageController.Response.Clear();
            pageController.Response.AddHeader("content-disposition", "attachment; filename=viewdefinition_" + viewNum + ".xml");
            pageController.Write(exportResult);
            // The content type and UTF-8 encoding are set on the response after the XML is
            // written. They describe the downloaded file.
            pageController.Response.ContentType = "text/xml";
            pageController.Response.ContentEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Builds the version string as VersionMajor, VersionMinor and VersionBuild joined with
        /// dots. It is passed into the exported definition.
        /// </summary>
        private static String GetCurrentWfgenVersion(PageController pageController)
        {
            return pageController.VersionMajor + "." + pageController.VersionMinor + "." + pageController.VersionBuild;
        }
    }
}
