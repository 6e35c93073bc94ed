/*
 * Builds the directory administration screens as raw HTML and inline script written through a
 * PageController, and processes the posts those screens send back. The list page and the edit page
 * both call the shared header, which writes the body tag, the title bar and a hidden filter form
 * that their buttons and links submit to move between pages. The edit page holds the settings of
 * one directory, switches the visible connector fields in the browser, and can start a
 * synchronisation or open the mapping editor in a dialog window. Saving or deleting ends with an
 * auto-submitted form that returns to the list or reopens the edit page. The only state between
 * requests is the set of posted parameters (query key, sort, order, page, filters, pending action)
 * that each page writes back as hidden fields.
 */
using System;
using System.Collections;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Web;

using Selnotec.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;

using Selnotec.Workflow;
using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Directories.Synchronization;
using Selnotec.Web.UI;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.Web;



namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Static renderers with no fields of their own. Every method takes the PageController for the
	/// current request and writes markup to it in document order, so output already written stays
	/// on the page when a method returns early with an error message.
	/// </summary>
	public class DirectoryPages
	{
		#region Methods

        /// <summary>
        /// Writes the body tag, the title bar and the FORM_FILTER form. status is compared
        /// case-sensitively against "LIST", "EDIT", "NEW" and "historyLog". Any other value leaves
        /// the title empty and adds no locator row. showFilterFields false still writes the filter
        /// table, hidden with display:none, because the locator links and the list buttons submit
        /// FORM_FILTER. Throws DirectoryAdministrationException when ID_DIRECTORY names no record,
        /// and a plain Exception wrapping any lookup failure. ShowList and ShowForm catch both.
        /// </summary>
        private static void ShowHeader(PageController pageController, string status, Boolean showFilterFields)
        {
            // title stays null unless a case below sets it. directoryName is filled only when an
            // ID_DIRECTORY parameter is present.
            string title = null;
            string directoryName = null;

            // These defaults (page 1, sort by display order ascending) only apply when the request
            // has no values. The values are written back into FORM_FILTER so that going back to
            // the list keeps the caller's paging and sort.
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            // ShowForm defaults SORTBY to the directory name while this method and ShowList
            // default it to the display order. The value a request actually carries always wins
            // over either default.
            string sortBy = pageController.GetHttpParameter("SORTBY", DirectoriesManager.ColumnName.DISPLAY_ORDER);
            string orderBy = pageController.GetHttpParameter("ORDER", DirectoriesManager.SortOrder.ASCENDING);

            // filters
            string filterField = pageController.GetHttpParameter("FILTER_FIELD", DirectoriesManager.ColumnName.DIRECTORY_NAME);
            // Re-encoded into the filter input below, so the last search text stays visible after
            // each round trip.
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE");

            // current directory
            int directoryId = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
            
            // init
            DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Filled only for the filter drop-down. It stays empty when status is "historyLog".
            KeyedList sortFilters = new KeyedList();
            
            // register vars
            if (pageController.Request["QUERY"] == "DIRECTORY_LIST")
            {
                // A request whose QUERY is DIRECTORY_LIST gets the BodyDynamicListPages id. For
                // the list status the onload handler refreshes FORM_SELECTION. For every other
                // status it focuses the DIRNAME input, but only when that field exists and is
                // enabled, so read-only and built-in directories, whose name input is disabled,
                // are not focused.
                pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\""
                    + (status == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\""
                    : " onload=\"javascript:{if (document.getElementById('FORM_SAVE').DIRNAME.disabled != undefined && !document.getElementById('FORM_SAVE').DIRNAME.disabled) {document.getElementById('FORM_SAVE').DIRNAME.focus();}}\"") + ">");
            }
            else
            {
                // Same onload choice as above. Only the body id is left out.
                pageController.Write("<body class=\"AdminPage\""
                    + (status == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\""
                    : " onload=\"javascript:{if (document.getElementById('FORM_SAVE').DIRNAME.disabled != undefined && !document.getElementById('FORM_SAVE').DIRNAME.disabled) {document.getElementById('FORM_SAVE').DIRNAME.focus();}}\"") + ">");
            }
            
            // build header
            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
            // -1 means no current directory. The database is read only to get the name shown as
            // the EDIT title.
            if (directoryId != -1)
            {
                // record is assigned only when a row exists. Otherwise the method throws before
                // record is used.
                DataSet dataset;
                DataRow record;
                try
                {
                    // Requests only the name column because nothing else from the record is shown
                    // in the header.
                    dataset = directoryManager.GetDirectory(directoryId, new string[] { DirectoriesManager.ColumnName.DIRECTORY_NAME });
                }
                catch (Exception ex)
                {
                    // Any failure of the lookup is rethrown as a generic exception with a
                    // localised message and the original as inner exception. The callers show its
                    // Message in their error panel.
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                }
                // An id that matches no row is reported as DirectoryAdministrationException.
                // Callers show only that exception's message and leave out the exception detail.
                if (dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows.Count > 0)
                {
                    record = dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows[0];
                }
                else
                {
                    // Disposed here because the throw on the next line leaves the method.
                    dataset.Dispose();
                    throw new DirectoryAdministrationException(pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                }

                // Read through DataAccess rather than by indexing the row.
                directoryName = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DIRECTORY_NAME);
            }
            // Small standalone form that posts the list query along with the current directory id.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            pageController.RegisterHiddenField("QUERY", "DIRECTORY_LIST");
            pageController.RegisterHiddenField("ID_FOLDER", directoryId);
            pageController.Write("</form>");
			// EDIT and NEW add a locator row whose link submits FORM_FILTER, so the list comes
			// back with the current sort and filter. historyLog links straight to show.aspx with
			// only the list query, so its filters are not carried over. LIST adds no locator.
			switch(status)
			{
					case "LIST":
                        title = pageController.GetLabel("DirectoryHeaderTitleDirectoriesList");
						break;
					case "EDIT":
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"Locator\">",false);
						pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("DirectoryHeaderExtraTitle") + "</a>",false);
						pageController.Write("</td>");
						pageController.Write("</tr>");
                        // Only the EDIT title is HTML-encoded because it comes from stored data.
                        // The other titles are labels taken from the label resources.
                        title = HttpContext.Current.Server.HtmlEncode(directoryName);
						break;
					case "NEW":
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"Locator\">",false);
						pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("DirectoryHeaderExtraTitle") + "</a>",false);
						pageController.Write("</td>");
						pageController.Write("</tr>");
                        title = pageController.GetLabel("DirectoryHeaderTitleNewDirectory");
						break;
					case "historyLog":
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"Locator\">",false);
						pageController.Write("<a class=\"Link\" href=\"show.aspx?QUERY=DIRECTORY_LIST\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("DirectoryHeaderExtraTitle") + "</a>",false);
						pageController.Write("</td>");
						pageController.Write("</tr>");
                        title = pageController.GetLabel("HistoryLogHeader");
						break;
			}
			pageController.Write("<tr class=\"RowTitle\">");
			// title is written without encoding, so whatever the switch put in it must already be
			// markup-ready.
			pageController.Write("<td class=\"Title\"><span class=\"Label\">" + title + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// build filter bar
            pageController.Write("<table style=\"" + (showFilterFields ? "" : "display:none;") + "\" class=\"Filter\" cellpadding=\"0\" cellspacing=\"0\">");
            // FORM_FILTER is the form the list's New and Refresh buttons, the name links and the
            // edit page's locator link all fill and submit.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

            // Always posts back as a list request. The buttons that need the edit page overwrite
            // QUERY in the browser before they submit.
            pageController.RegisterHiddenField("QUERY", "DIRECTORY_LIST");
			// Left empty. The filter submit button sets it to 'Y' when clicked.
			pageController.RegisterHiddenField("SHOWLIST");
            // Current sort, order and page are kept so that a filter submit or a return from the
            // edit page does not reset them.
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ORDER", orderBy);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			// Starts empty. Script on the list page writes the target directory id into this form
			// before submitting it.
			pageController.RegisterHiddenField("ID_DIRECTORY");
			// The filter type is fixed to TEXT here. ShowForm reads it back and echoes it into its
			// save form.
			pageController.RegisterHiddenField("FILTER_DATATYPE", "TEXT");

            // The history log header keeps the hidden fields but gets no filter controls.
            if (status != "historyLog")
			{
			    pageController.Write("<tr>");
				pageController.Write("<td class=\"FormValue\" width=\"100%\">",false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DirectoryFormHeaderFilterOn") + "</span>",false);
                // The filter can target only the name or description columns. ShowList rejects any
                // other FILTER_FIELD a request sends.
                sortFilters.Add(DirectoriesManager.ColumnName.DIRECTORY_NAME, pageController.GetLabel("DirectoryFormHeaderFilterSearchOnName"));
                sortFilters.Add(DirectoriesManager.ColumnName.DESCRIPTION, pageController.GetLabel("DirectoryFormHeaderFilterSearchOnDescription"));
				// Sorted by label, so the option order follows the current language rather than
				// the order of insertion.
				sortFilters.Sort(KeyedListSortOrder.ByValue);
                pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >",false);
                // Marks the current filter field as selected, which by default is the directory
                // name column.
                pageController.BuildSelectOptions(sortFilters, filterField);
				pageController.Write("</select>",false);
                // The echoed value is HTML-encoded so quotes or markup typed into the filter
                // cannot end the attribute early.
                pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + HttpContext.Current.Server.HtmlEncode(filterValue) + "\" />", false);
                // Sets SHOWLIST to 'Y' just before the form submits, so the post can be told apart
                // from the other submits of FORM_FILTER.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("DirectoryFormFilterSubmitButton") + "\" onclick=\"SHOWLIST.value ='Y'\" />", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			    pageController.Write("<tr class=\"ExtraLine\">");
				pageController.Write("<td></td>");
				pageController.Write("</tr>");
			}
			pageController.Write("</form>");
	        pageController.Write("</table>");
        }


        /// <summary>
        /// Renders the edit form for the directory named by the directory id parameter, or an empty
        /// form for a new one when the id is -1. The order of the steps is fixed: head and inline
        /// script first, then the record lookup, then ShowHeader (which writes the body tag), then
        /// the synchronisation form, the mapping form and the FORM_SAVE body. Any failure after the
        /// head is written appends an error message and returns, so the page keeps the output
        /// already sent.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            // Non-administrators get a security error and no form at all.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // All field values start null. For a new directory most of them stay null. Checks such
            // as canModify == "Y" are then false, and the inputs render empty.
            string directoryName = null;
            string description = null;
            string defaultDir = null;
            string auth = null;
            string canModify = null;
            string builtin = null;
            string toPerform = null;
            string type = null;
            string textSeparator = null;
            string ldapPath = null;
            string fileConnectorPath = null;
            string ldapQueryGroup = null;
            string ldapQueryUser = null;
            string directoryUsername = null;
            string directoryPassword = null;
            string syncGroups = null;
            string ldapDeepMode = null;
            string usernameFieldToSync = null;
            string groupnameFieldToSync = null;
            string usernamePrefix = null;
            string groupnamePrefix = null;
            string syncModeUsers = null;
            string syncModeGroups = null;
            string syncAuto = null;
            string synchroFrequency = null;
            string activeNewUser = null;
            string selfActivation = null;
            string userDeletionMode = null;
            // Set only for existing directories, from the rule further down. A new directory never
            // shows the mapping button.
            bool showMappingButton = false;

            // get current import csrf token
            string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken(true);
            
            // A missing id falls back to -1, which turns the page into the new-directory form.
            int directoryId = pageController.GetInt32HttpParameter(DirectoriesManager.ColumnName.DIRECTORY_ID, -1);
            // Overwritten from the record for an existing directory. A new directory keeps the
            // posted value or 0, and Save assigns a fresh order on insert anyway.
            int dispOrder = pageController.GetInt32HttpParameter(DirectoriesManager.ColumnName.DISPLAY_ORDER, 0);
            // Page, sort and order are only carried through into hidden fields of FORM_SAVE, so
            // the list can come back in the same state after the save.
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string sortBy = pageController.GetHttpParameter("SORTBY", DirectoriesManager.ColumnName.DIRECTORY_NAME);
            string orderBy = pageController.GetHttpParameter("ORDER", DirectoriesManager.SortOrder.ASCENDING);
            // A value of "synch" or "test_synch" arrives here after Save redirects back. It is
            // written into FORM_SAVE so that perform() can run the synchronisation the user asked
            // for before saving.
            toPerform = pageController.GetHttpParameter("TO_PERFORM");
            // filters
            string filterField = pageController.GetHttpParameter("FILTER_FIELD");
            // The filter values are only carried through into FORM_SAVE. Save sends them back in
            // its redirect, so the list keeps the same filter.
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE");
            // Holds whatever FILTER_DATATYPE the caller posted. ShowHeader sets it to TEXT in
            // FORM_FILTER.
            string filterTipo = pageController.GetHttpParameter("FILTER_DATATYPE");

            // get SCIM token
            string tokenScim = pageController.GetHttpParameter("SCIM_TOKEN");

            // init
            DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Used only by the footer to decide whether the delete button is enabled.
            WorkflowDirectoryDeletionRules deletionRules = new Selnotec.Workflow.Directories.WorkflowDirectoryDeletionRules(directoryManager);

            // register vars
            bool isNewDirectory = ( directoryId == -1);
            // One KeyedList reused for every drop-down on the page. It is cleared before each new
            // set of options.
            KeyedList connectorsList = new KeyedList();
            // When any directory already uses the SCIM connector, that option is left out of the
            // connector list for other directories.
            bool scimConnectorExist = directoryManager.IsDirectoryWithScimConnectorExists();
            // Same rule for the self-provisioning connector. Save repeats both checks on the
            // server.
            bool selfProvisioningConnectorExist = directoryManager.IsDirectoryWithSelfProvisioningConnectorExists();
            // build html header
            pageController.BuildHtmlHeader(pageController.GetLabel("DirectoryPageTitle"), false, false, false, "HTML 5", true, true, true, "directories.directory");
            // The version number is appended as a query string, so a new version makes browsers
            // fetch the dialog script and style again.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            // Inline script block for the connector, synchronisation, token and delete actions of
            // this page. It must be written before </head>, since the markup below refers to these
            // functions in its event handlers.
            pageController.Write("<script type=\"text/javascript\">");
            // Holds one translated message. Client-side prefix validation can read it from here.
            pageController.Write("var localStrings = [];");
            // The label is HTML-encoded before it goes into a JavaScript double-quoted string.
            pageController.Write("localStrings['ErrorDescriptionUsernamePrefixInvalidCharacters'] = \"" + HttpContext.Current.Server.HtmlEncode(pageController.GetLabel("ErrorDescriptionUsernamePrefixInvalidCharacters")) + "\";");
            // Every editable field sets modified to true on change. The synchronisation launchers
            // read it to decide whether to offer saving first.
            pageController.Write("var modified=false;"); 
            // With no connector only the main table shows and keeps its bottom border. With any
            // connector TABLE_SYNCH follows directly, so the main table switches to the class
            // without a bottom border.
            pageController.Write("function changeTableStyles()");
            pageController.Write("{");
            pageController.Write("  if(document.getElementById('FORM_SAVE').DIRTYPE.value == \"NONE\")");
            pageController.Write("  {");
            pageController.Write("    document.getElementById('TableDirInfo').className=\"FormBody\";");
            pageController.Write("  }");
            pageController.Write("  else");
            pageController.Write("  {");
            pageController.Write("    document.getElementById('TableDirInfo').className=\"FormBodyNoBottomBorder\";");
            pageController.Write("  }");
            pageController.Write("}");
            // Runs on document ready. It looks at the pending action that survived a save round
            // trip, starts the real or test synchronisation, and then clears TO_PERFORM so a later
            // submit of FORM_SAVE does not start it again.
            pageController.Write("function perform()");
            pageController.Write("{");
            pageController.Write("  if(document.getElementById('FORM_SAVE').TO_PERFORM.value == \"synch\")");
            pageController.Write("  {");
            pageController.Write("    launchSynchro();");
            pageController.Write("  }");
            pageController.Write("  else if(document.getElementById('FORM_SAVE').TO_PERFORM.value == \"test_synch\")");
            pageController.Write("  {");
            pageController.Write("    launchTestSynchro();");
            pageController.Write("  }");
            // Cleared in every case, including when nothing was pending.
            pageController.Write("  document.getElementById('FORM_SAVE').TO_PERFORM.value = \"\"");
            pageController.Write("}");
            // Sets TEST_MODE to 'N', then asks for confirmation. When fields changed, a
            // three-button confirm offers saving first (TO_PERFORM set to "synch" and FORM_SAVE
            // submitted) or synchronising with the stored settings. Otherwise a simple confirm
            // opens the dialog and submits SYNCHRO_FORM.
            pageController.Write("function launchSynchro()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('SYNCHRO_FORM').TEST_MODE.value='N'");
            // if datas modified
            pageController.Write("  if(modified==true)");
            // One callback saves and defers the synchronisation to perform() after the reload. The
            // other opens the dialog and posts SYNCHRO_FORM directly, so the unsaved edits are not
            // used.
            pageController.Write("  {");
            // Labels go through FormatUnicodeStringToHexa before they are placed between the
            // double quotes of these JavaScript literals.
            pageController.Write("      confirmWith3Buttons( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormJsModifiedData")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\" ,");
            pageController.Write("        function(){ ");
            // Setting TO_PERFORM before the submit is what lets Save forward it and perform() pick
            // it up when the edit page reloads.
            pageController.Write("          document.getElementById('FORM_SAVE').TO_PERFORM.value=\"synch\"");
            pageController.Write("          document.getElementById('FORM_SAVE').submit();");
            pageController.Write("        },");
            pageController.Write("        function(){ ");
            // The dialog is opened with the window name SynchroWin. SYNCHRO_FORM targets that
            // name, so the synchronisation response loads inside the 800 by 630 dialog and not
            // over the form.
            pageController.Write("          openDialog(null, 'SynchroWin', 800, 630, $WFD_DIRECTORY_LVL2);");
            pageController.Write("          document.getElementById('SYNCHRO_FORM').submit();");
            pageController.Write("        }");
            pageController.Write("      );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  else");
            pageController.Write("  {");
            // The cancel callback is empty, so declining leaves the page unchanged.
            pageController.Write("    $.confirm( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormJsLaunchSynchro")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\" ,");
            pageController.Write("        function(){ ");
            pageController.Write("          openDialog(null, 'SynchroWin', 800, 630, $WFD_DIRECTORY_LVL2);");
            pageController.Write("          document.getElementById('SYNCHRO_FORM').submit();");
            pageController.Write("        },");
            pageController.Write("        function(){ } ");
            pageController.Write("	  );");
            pageController.Write("  }");
            pageController.Write("}");
            // Same flow as launchSynchro. The only difference is TEST_MODE 'Y' and the pending
            // action "test_synch".
            pageController.Write("function launchTestSynchro()");
            pageController.Write("{");
            // TEST_MODE is set first, so the mode is already in SYNCHRO_FORM whichever confirm
            // button is chosen.
            pageController.Write("  document.getElementById('SYNCHRO_FORM').TEST_MODE.value='Y'");
            // if datas modified
            pageController.Write("  if(modified==true)");
            pageController.Write("  {");
            // The save-first callback puts "test_synch" into TO_PERFORM, so after the round trip
            // perform() starts the test run, not the real synchronisation.
            pageController.Write("      confirmWith3Buttons( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormJsModifiedData")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\" ,");
            pageController.Write("        function(){ ");
            pageController.Write("          document.getElementById('FORM_SAVE').TO_PERFORM.value = \"test_synch\"");
            pageController.Write("          document.getElementById('FORM_SAVE').submit();");
            pageController.Write("        },");
            pageController.Write("        function(){ ");
            pageController.Write("          openDialog(null, 'SynchroWin', 800, 630, $WFD_DIRECTORY_LVL2);");
            pageController.Write("          document.getElementById('SYNCHRO_FORM').submit();");
            pageController.Write("        }");
            pageController.Write("      );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  else");
            pageController.Write("  {");
            pageController.Write("    $.confirm( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormJsTestSynchro")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\" ,");
            pageController.Write("        function(){ ");
            pageController.Write("          openDialog(null, 'SynchroWin', 800, 630, $WFD_DIRECTORY_LVL2);");
            pageController.Write("          document.getElementById('SYNCHRO_FORM').submit();");
            pageController.Write("        },");
            pageController.Write("        function(){ } ");
            pageController.Write("	  );");
            pageController.Write("  }");
            pageController.Write("}");
            // Bound to the onsubmit of FORM_SAVE. Returning false from either field check stops
            // the submit, so Save never sees a post that fails these checks.
            pageController.Write("function checkDirectoryInformation()");
            pageController.Write("{");
            // The name check comes first. Its failure stops the function before the description is
            // checked, so only one error dialog appears.
            pageController.Write("if(!checkFormFieldInformation(document.getElementById('DIRNAME_ID'), \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormBodyAlertUniqueName")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormBodyAlertNameSpaceChar")) + "\", \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"))");
            pageController.Write("  {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            // Same check for the description, with its own messages.
            pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormBodyAlertDescription")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("DirectoryFormBodyAlertDescriptionSpaceChar")) + "\", \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"))");
            pageController.Write("  {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("return true;");
            pageController.Write("}");
            // Runs when the connector drop-down changes. It first resets everything: it hides each
            // connector row, disables each connector input and hides TABLE_SYNCH. Then it shows
            // and re-enables only what the chosen type uses. Disabled inputs are not posted, so
            // fields of other connector types do not reach Save.
            pageController.Write("function hideConnectorParameters()");
            pageController.Write("{");
            // The password-management row is shown by default and hidden again only by the SCIM
            // and self-provisioning branches.
            pageController.Write("  document.getElementById('ROW_USER_PASSWORD').style.display = '';");
            pageController.Write("  document.getElementById('ROW_TEXT_PATH').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_LDAP_PATH').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_TEXT_SEPARATOR').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_DIR_USERNAME').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_DIR_PASSWORD').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_SUBTREE').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_LDAP_QUERY_USERS').style.display = 'none';");
            pageController.Write("  document.getElementById('ROW_LDAP_QUERY_GROUPS').style.display = 'none';");
            // The token row is hidden here and no branch below shows it again. The token field
            // therefore appears only when the server renders the page for an existing SCIM
            // directory.
            pageController.Write("  document.getElementById('ROW_SCIM_TOKEN').style.display = 'none';");
            // The separator, path, query, credential and subtree inputs are disabled before the
            // branches re-enable the ones the chosen type uses.
            pageController.Write("  document.getElementById('FORM_SAVE').FILE_PATH.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').TEXT_SEPARATOR.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').LDAP_PATH.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').LDAP_QUERY_USERS.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').LDAP_QUERY_GROUPS.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').DIR_USERNAME.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').DIR_PASSWORD.disabled = true;");
            pageController.Write("  document.getElementById('FORM_SAVE').SUBTREE.disabled = true;");
            // TABLE_SYNCH is hidden by default. The ADS, TEXT, LDAP and SCIM branches show it
            // again. NONE and self-provisioning keep it hidden.
            pageController.Write("  document.getElementById('TABLE_SYNCH').style.display = 'none';");
            // The synchronisation and test buttons are written into the footer only for existing
            // directories. The lines that hide and show them are emitted only then, so the
            // new-directory page never refers to missing elements.
            if (!isNewDirectory)
            {
                pageController.Write("  document.getElementById('BUTTON_SYNCH').style.display = 'none';");
                pageController.Write("  document.getElementById('BUTTON_TESTSYNCH').style.display = 'none';");
                // The mapping button is looked up with a guard before its style is changed.
                pageController.Write("  if (document.getElementById('BUTTON_MAPPING') != undefined)");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('BUTTON_MAPPING').style.display = 'none';");
                pageController.Write("  }");
            }
            // Active Directory shows the LDAP path, credentials and subtree option, plus the
            // common synchronisation rows, and re-enables those four inputs.
            pageController.Write("  if(document.getElementById('FORM_SAVE').DIRTYPE.value == 'ADS')");
            pageController.Write("  {");
            // Only existing directories get their action buttons back. For a new directory this
            // branch instead presets the user and group synchronisation field to OBJECTSID.
            if (!isNewDirectory)
            {
                pageController.Write("    document.getElementById('BUTTON_SYNCH').style.display = '';");
                pageController.Write("    document.getElementById('BUTTON_TESTSYNCH').style.display = '';");
                pageController.Write("    if (document.getElementById('BUTTON_MAPPING') != undefined)");
                pageController.Write("    {");
                pageController.Write("      document.getElementById('BUTTON_MAPPING').style.display = '';");
                pageController.Write("    }");
            }
            else
            {
                // default values for new directory
                pageController.Write("    $('#SYNC_FIELD_USER').val('OBJECTSID');");
                // Both keys exist in the drop-downs rendered below, so the preset selects real
                // options.
                pageController.Write("    $('#SYNC_FIELD_GROUP').val('OBJECTSID');");
            }
            // The rows shown from here on are the ones an ADS directory uses.
            pageController.Write("    document.getElementById('TABLE_SYNCH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_LDAP_PATH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DIR_USERNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DIR_PASSWORD').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SUBTREE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DATA_TO_SYNCHRONIZE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_USER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_GROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_USERNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_GROUPNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEUSER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEGROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_USER_DELETION_MODE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_AUTO').style.display = '';");
            pageController.Write("    document.getElementById('ROW_FREQUENCY').style.display = '';");
            pageController.Write("    document.getElementById('FORM_SAVE').LDAP_PATH.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').DIR_USERNAME.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').DIR_PASSWORD.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').SUBTREE.disabled = false;");
            // The wrapper's max-height becomes the height of the main table plus the
            // synchronisation table plus 3 pixels. For example, tables of 200 and 400 pixels give
            // a limit of 603.
            pageController.Write("      $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight() + $('#TABLE_SYNCH').outerHeight() + 3)");
            pageController.Write("  }");
            // The text-file connector shows the file path and the separator instead of LDAP
            // fields. New directories preset the sync fields to USERNAME and GROUPNAME.
            pageController.Write("  else if(document.getElementById('FORM_SAVE').DIRTYPE.value == 'TEXT')");
            pageController.Write("  {");
            if (!isNewDirectory)
            {
                pageController.Write("    document.getElementById('BUTTON_SYNCH').style.display = '';");
                pageController.Write("    document.getElementById('BUTTON_TESTSYNCH').style.display = '';");
                pageController.Write("    if (document.getElementById('BUTTON_MAPPING') != undefined)");
                pageController.Write("    {");
                pageController.Write("      document.getElementById('BUTTON_MAPPING').style.display = '';");
                pageController.Write("    }");
            }
            else
            {
                // default values for new directory
                pageController.Write("    $('#SYNC_FIELD_USER').val('USERNAME');");
                // Same default pair as the LDAP branch. Only ADS differs.
                pageController.Write("    $('#SYNC_FIELD_GROUP').val('GROUPNAME');");
            }
            pageController.Write("    document.getElementById('TABLE_SYNCH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_TEXT_PATH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DATA_TO_SYNCHRONIZE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_USER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_GROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_USERNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_GROUPNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEUSER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEGROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_USER_DELETION_MODE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_AUTO').style.display = '';");
            pageController.Write("    document.getElementById('ROW_FREQUENCY').style.display = '';");
            pageController.Write("    document.getElementById('ROW_TEXT_SEPARATOR').style.display = '';");
            pageController.Write("    document.getElementById('FORM_SAVE').FILE_PATH.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').TEXT_SEPARATOR.disabled = false;");
            pageController.Write("      $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight() + $('#TABLE_SYNCH').outerHeight() + 3)");
            pageController.Write("  }");
            // The LDAP connector shows the two query text areas and the credentials, but not the
            // path or the subtree option.
            pageController.Write("  else if(document.getElementById('FORM_SAVE').DIRTYPE.value == 'LDAP')");
            pageController.Write("  {");
            if (!isNewDirectory)
            {
                pageController.Write("    document.getElementById('BUTTON_SYNCH').style.display = '';");
                pageController.Write("    document.getElementById('BUTTON_TESTSYNCH').style.display = '';");
                pageController.Write("    if (document.getElementById('BUTTON_MAPPING') != undefined)");
                pageController.Write("    {");
                pageController.Write("      document.getElementById('BUTTON_MAPPING').style.display = '';");
                pageController.Write("    }");
            }
            else
            {
                // default values for new directory
                pageController.Write("    $('#SYNC_FIELD_USER').val('USERNAME');");
                pageController.Write("    $('#SYNC_FIELD_GROUP').val('GROUPNAME');");
            }
            pageController.Write("    document.getElementById('TABLE_SYNCH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_LDAP_QUERY_USERS').style.display = '';");
            pageController.Write("    document.getElementById('ROW_LDAP_QUERY_GROUPS').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DIR_USERNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DIR_PASSWORD').style.display = '';");
            pageController.Write("    document.getElementById('ROW_DATA_TO_SYNCHRONIZE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_USER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_GROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_USERNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_PREFIX_GROUPNAME').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEUSER').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEGROUP').style.display = '';");
            pageController.Write("    document.getElementById('ROW_USER_DELETION_MODE').style.display = '';");
            pageController.Write("    document.getElementById('ROW_SYNC_AUTO').style.display = '';");
            pageController.Write("    document.getElementById('ROW_FREQUENCY').style.display = '';");
            pageController.Write("    document.getElementById('FORM_SAVE').LDAP_QUERY_USERS.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').LDAP_QUERY_GROUPS.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').DIR_USERNAME.disabled = false;");
            pageController.Write("    document.getElementById('FORM_SAVE').DIR_PASSWORD.disabled = false;");
            pageController.Write("      $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight() + $('#TABLE_SYNCH').outerHeight() + 3)");
            pageController.Write("  }");
            // SCIM shows TABLE_SYNCH but hides nearly every row in it. The rows that have no id
            // (new-user status and self-activation) are never toggled, so they stay visible.
            pageController.Write("  else if(document.getElementById('FORM_SAVE').DIRTYPE.value == 'AZURE_SCIM_V2')");
            pageController.Write("  {");
            // SCIM directories hide the password-management option, just as the server render does
            // for this type.
            pageController.Write("    document.getElementById('ROW_USER_PASSWORD').style.display = 'none';");
            // Without this, the new-user rows inside TABLE_SYNCH would be hidden along with the
            // table.
            pageController.Write("    document.getElementById('TABLE_SYNCH').style.display = '';");
            pageController.Write("    document.getElementById('ROW_USER_DELETION_MODE').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_DATA_TO_SYNCHRONIZE').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_USER').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_SYNC_FIELD_GROUP').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_PREFIX_USERNAME').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_PREFIX_GROUPNAME').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEUSER').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_SYNCMODEGROUP').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_SYNC_AUTO').style.display = 'none';");
            pageController.Write("    document.getElementById('ROW_FREQUENCY').style.display = 'none';");
            pageController.Write("      $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight() + $('#TABLE_SYNCH').outerHeight() + 3)");
            pageController.Write("  }");
            // Self-provisioning hides the password-management row and keeps TABLE_SYNCH hidden
            // from the reset, so only the main table remains.
            pageController.Write("  else if(document.getElementById('FORM_SAVE').DIRTYPE.value == 'SELF_PROVISIONING')");
            pageController.Write("  {");
            pageController.Write("    document.getElementById('ROW_USER_PASSWORD').style.display = 'none';");
            // Only the main table's height counts here, since the synchronisation table stays
            // hidden.
            pageController.Write("    $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight())");
            pageController.Write("  }");
            // Reached for NONE or any unlisted type. Only the main table remains, with a 1-pixel
            // allowance.
            pageController.Write("  else");
            pageController.Write("  {");
            pageController.Write("      $('#FormBodyWrapper').css('max-height', $('#TableDirInfo').outerHeight() + 1)");
            pageController.Write("  }");
            pageController.Write("}");
            // FREQUENCY is enabled only while SYNC_AUTO is 'Y'. In every other case the select is
            // disabled, and a disabled select is left out of the post.
            pageController.Write("function disableSynchFrequency()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SAVE').FREQUENCY.disabled = true;");
            // The select is disabled first and re-enabled only on 'Y', so any other value leaves
            // it disabled.
            pageController.Write("  if(document.getElementById('FORM_SAVE').SYNC_AUTO.value == 'Y')");
            pageController.Write("  {");
            pageController.Write("    document.getElementById('FORM_SAVE').FREQUENCY.disabled = false;");
            pageController.Write("  }");
            pageController.Write("}");
            // Puts a new token into SCIM_TOKEN in the browser only. Nothing is stored until
            // FORM_SAVE is submitted.
            pageController.Write("function renewScimToken()");
            pageController.Write("{");
            // Builds a random string in GUID layout. The random digits come from
            // crypto.getRandomValues, not from Math.random.
            pageController.Write("  var guid = ([1e7]+-1e3+-4e3+-8e3+-1e11).replace(/[018]/g, (function (c) {return (c ^ crypto.getRandomValues(new Uint8Array(1))[0] & 15 >> c / 4).toString(16)}))");
            // Base64-encodes the GUID text with btoa. Save produces the same kind of value on the
            // server when the posted token is empty.
            pageController.Write("  document.getElementById('FORM_SAVE').SCIM_TOKEN.value = window.btoa(guid)");
            pageController.Write("}");
            // Opens a 535 by 565 dialog named MappingEditor, then submits FORM_MAPPING, which
            // targets that name.
            pageController.Write("function openMappingEditor()");
            pageController.Write("{");
            // The dialog must exist before the submit, so the response has a named window to load
            // into.
            pageController.Write("  openDialog(null, 'MappingEditor', 535, 565, $WFD_DIRECTORY_LVL2);");
            pageController.Write("  document.getElementById('FORM_MAPPING').submit();");
            pageController.Write("}");
            // After confirmation, FORM_SAVE is submitted with DEL_REQUEST set to 'Y'. Save then
            // takes its single-delete path.
            pageController.Write("function removeDirectory() {");
            pageController.Write("  $.confirm(");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDirectoryDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
            pageController.Write("      function(){ ");
            // Save checks DEL_REQUEST before any other field and goes down the delete path when it
            // is 'Y'.
            pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value = 'Y';");
            // don't delete if renamed
            pageController.Write("          document.getElementById('FORM_SAVE').DIRNAME.value = document.getElementsByName('DIRNAME_ORIG')[0].value;");
            // The name is restored from DIRNAME_ORIG because Save looks the directory up by its
            // name and refuses a delete whose posted name matches no directory.
            pageController.Write("          document.getElementById('FORM_SAVE').submit();");
            pageController.Write("	    }, ");
            pageController.Write("      function(){ } ");
            pageController.Write("  );");
            pageController.Write("}");
            // The script block is closed before </head>. The body content starts only after the
            // record is loaded.
            pageController.Write("</script>");
            // From here on the output is the body, starting with the record lookup and
            // ShowHeader's body tag.
            pageController.Write("</head>");

            // get current values
            if (!isNewDirectory)
            {
                // Existing directories only. The whole record is read once and copied into the
                // locals that the markup below uses.
                DataSet dataset;
                try
                {
                    // ALL plus the user and group counts are requested in a single query.
                    dataset = directoryManager.GetDirectory(directoryId, new string[] { DirectoriesManager.ColumnName.ALL, DirectoriesManager.ColumnName.NB_USERS, DirectoriesManager.ColumnName.NB_GROUPS });
                }
                catch
                {
                    // The head is already written. The error panel follows it, and no form is
                    // rendered.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
                DataRow record;
                // An id with no matching row gives a "record does not exist" message instead of an
                // empty form.
                if (dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows.Count > 0)
                {
                    record = dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows[0];
                }
                else
                {
                    // Disposed before returning, because the method leaves here.
                    dataset.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
                }

                description = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DESCRIPTION);
                directoryName = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DIRECTORY_NAME);
                dispOrder = DataAccess.GetInt32FieldValue(record, DirectoriesManager.ColumnName.DISPLAY_ORDER, 0);
                // A READ_ONLY value of 'Y' is kept in canModify. It disables most inputs below and
                // replaces the footer buttons with a not-updatable message.
                canModify = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.READ_ONLY);
                // Values are compared against 'Y' when rendering. Any other stored value,
                // including null, leaves the checkbox unchecked.
                auth = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.AUTH);
                defaultDir = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DEFAULT_DIR);
                // Built-in directories keep their name and connector type: both inputs are
                // rendered disabled.
                builtin = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.BUILT_IN);

                DataAccess.GetInt32FieldValue(record, DirectoriesManager.ColumnName.NB_GROUPS, 0);
                DataAccess.GetInt32FieldValue(record, DirectoriesManager.ColumnName.NB_USERS, 0);
                // The stored connector type drives which rows the server renders visible, which
                // options the connector list offers, and which footer buttons appear.
                type = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.TYPE);
                textSeparator = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.TEXT_SEPARATOR);
                ldapPath = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.LDAP_PATH);
                fileConnectorPath = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.FILE_PATH);
                ldapQueryGroup = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.LDAP_QUERY_GROUPS);
                ldapQueryUser = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.LDAP_QUERY_USERS);
                directoryUsername = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DIRECTORY_USERNAME);
                // The stored password value is never written to the page. Only a mask derived from
                // it is used as the field value.
                directoryPassword = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.DIRECTORY_PASSWORD);
                DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_USERS);
                // Decides whether the groups checkbox starts checked for an existing directory.
                syncGroups = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_GROUPS);
                // 'Y' checks the subtree box.
                ldapDeepMode = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_SUBTREE);
                usernameFieldToSync = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_FIELD_USER);
                groupnameFieldToSync = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_FIELD_GROUP);
                usernamePrefix = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.PREFIX_USERNAME);
                groupnamePrefix = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.PREFIX_GROUPNAME);
                syncModeUsers = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.MODE_USER);
                syncModeGroups = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.MODE_GROUP);
                // 'Y' enables the frequency select when the page renders.
                syncAuto = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.SYNC_AUTO);
                synchroFrequency = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.FREQUENCY);
                // Drives both the new-user radio buttons and whether the self-activation checkbox
                // starts disabled.
                activeNewUser = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.NEW_USER_ACTIVE);
                selfActivation = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.NEW_USER_SELFACTIVATION);
                // Preselects the matching option of the deletion-mode drop-down.
                userDeletionMode = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.USER_DELETION_MODE);
                // For an existing directory the stored token replaces any posted SCIM_TOKEN, so
                // the field always shows what is saved.
                tokenScim = DataAccess.GetStringFieldValue(record, DirectoriesManager.ColumnName.TOKEN);
                // All needed values are copied out by now, so the dataset can go.
                dataset.Dispose();

                // the mapping editor is only offered for configured connectors
                showMappingButton = (type != "NONE" && (!string.IsNullOrEmpty(ldapPath) || !string.IsNullOrEmpty(fileConnectorPath) || !string.IsNullOrEmpty(ldapQueryGroup) || !string.IsNullOrEmpty(ldapQueryUser)))
                    || type == "TEXT" || type == "ADS" || type == "SELF_PROVISIONING";
            }
            else
            {
                // new directory
                directoryId = -1;
                // default values
                syncModeUsers = "MIRROR";
                // Together with syncModeUsers: a new directory starts in MIRROR mode for both
                // users and groups.
                syncModeGroups = "MIRROR";
                // A new directory starts with subtree search on, manual launch, active new users
                // and no self-activation.
                ldapDeepMode = "Y";
                syncAuto = "N";
                activeNewUser = "Y";
                selfActivation = "N";
            }

            // build form header
            try
            {
                // ShowHeader gets "NEW" or "EDIT", which picks the title and the locator link. Its
                // exceptions are caught separately so the not-found case shows only its own
                // message.
                ShowHeader(pageController, ((isNewDirectory)?"NEW":"EDIT") , false);
                // Registered right after the header output, so the token is written before the
                // form bodies.
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
            }
            catch (DirectoryAdministrationException ex)
            {
                // A DirectoryAdministrationException carries a ready, localised message, so only
                // that message is shown.
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ex.Message);
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is shown with its message, and the exception object is also
                // passed on.
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ex.Message, ex);
                return;
            }
            // Information strip. Existing directories show their id through a formatted label, new
            // ones show a blank cell.
            pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            if (!isNewDirectory)
            {
                // GetLabel is given the directory id as a second argument for the formatted label.
                pageController.Write("<td class=\"Information\">" + pageController.GetLabel("DirectoryFormHeaderDirectoryInformation", directoryId), false);
                pageController.Write("</td>");
            }
            else
            {
                // The strip keeps its height even with no text.
                pageController.Write("<td class=\"Information\">&nbsp;</td>");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");

             // build user synchro process form
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"SYNCHRO_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"SynchroWin\">", false);
			// SYNCHRO_FORM posts the synchronisation query to SynchroWin. TEST_MODE stays empty
			// until launchSynchro or launchTestSynchro fills it.
			pageController.RegisterHiddenField("QUERY", "DIRECTORY_SYNCHRONIZE");
			// Left empty here. The launch functions set it to 'N' or 'Y' before the submit.
			pageController.RegisterHiddenField("TEST_MODE");
			// For a new directory this is -1. The synchronisation buttons are not rendered then,
			// so the form is never submitted.
			pageController.RegisterHiddenField("DIRECTORY_ID", directoryId);
			// FORM_MAPPING follows as a separate form, so the two targets do not mix.
			pageController.Write("</form>");

			// build user synchro mapping editor
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_MAPPING\" action=\"" + pageController.ScriptPath + "\" target=\"MappingEditor\">", false);
			// FORM_MAPPING targets the MappingEditor dialog. Which editor opens depends on the
			// connector.
			pageController.RegisterHiddenField("DIRECTORY_ID", directoryId);
            // An LDAP directory with no user query opens the group mapping form. Every other case,
            // including LDAP with a user query, opens the user mapping form.
            if (type == "LDAP")
            {
    			// For example, ldapQueryUser "(objectClass=person)" opens the user mapping form,
    			// while null or "" opens the group mapping form.
    			pageController.RegisterHiddenField("QUERY", string.IsNullOrEmpty(ldapQueryUser) ? "MAPPING_GROUP_FORM" : "MAPPING_USER_FORM");
            }
            else
            {
    			// Every non-LDAP type, and a null type, takes this branch.
    			pageController.RegisterHiddenField("QUERY", "MAPPING_USER_FORM");
            }
			pageController.Write("</form>");

			// build form body
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return checkDirectoryInformation();\">", false);
			// FORM_SAVE is the form the Save method handles. DUPLICATE_REQUEST and DEL_REQUEST
			// start empty, and removeDirectory fills the latter.
			pageController.RegisterHiddenField("QUERY", "DIRECTORY_SAVE");
			// Save treats a negative id as an insert, so the -1 of a new directory reaches it
			// unchanged.
			pageController.RegisterHiddenField("ID_DIRECTORY", directoryId);
			// Save writes this value back as the display order on update, so the position in the
			// list does not change.
			pageController.RegisterHiddenField("DISP_ORDER", dispOrder);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            // Written empty. Save does not read this field.
            pageController.RegisterHiddenField("DUPLICATE_REQUEST");
			pageController.RegisterHiddenField("DEL_REQUEST");
			// Echoed so the pending action survives one more round trip. perform() clears it in
			// the browser once it runs.
			pageController.RegisterHiddenField("TO_PERFORM", toPerform);
			// New directories always post 'N' for both flags. Existing ones post back exactly what
			// is stored, and Save writes these values unchanged.
			pageController.RegisterHiddenField("READONLY", isNewDirectory ? "N" : canModify);
			pageController.RegisterHiddenField("BUILTIN", isNewDirectory ? "N" : builtin);
			// The filter state is carried into FORM_SAVE so the redirect after saving can restore
			// the list.
			pageController.RegisterHiddenField("FILTER_FIELD", filterField);
			pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
            pageController.RegisterHiddenField("FILTER_DATATYPE", filterTipo);
            // The visible name input is disabled for built-in directories, and disabled inputs are
            // not posted. This hidden DIRNAME keeps the real name in the post for Save's name
            // checks.
            if (builtin == "Y")
            {
                pageController.RegisterHiddenField("DIRNAME", directoryName);
            }
			// Sort and order travel the same way as the filter.
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", orderBy);

            // The wrapper's max-height is adjusted by hideConnectorParameters each time the
            // connector changes.
            pageController.Write("<div id=\"FormBodyWrapper\">");
            // TableDirInfo is the element changeTableStyles reclasses and whose height the script
            // measures.
            pageController.Write("<table class=\"FormBody\" id=\"TableDirInfo\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyNameField") + "</span></td>");
            // The name input has at most 50 characters and is disabled when the directory is
            // read-only or built-in. New directories start empty, and existing names are
            // HTML-encoded into the value.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"DIRNAME_ID\" name=\"DIRNAME\" maxlength=\"50\" ToolTip=\"name\" onchange=\"modified=true;\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(directoryName)) + "\" " + ((canModify == "Y") || (builtin == "Y") ? "disabled=\"disabled\" " : "") + "/>");
            if (!isNewDirectory)
            {
                // Kept so removeDirectory can post the stored name even if the user edited the
                // visible field.
                pageController.RegisterHiddenField("DIRNAME_ORIG", directoryName);
            }
            pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyDescriptionField") + "</span></td>");
            // The description input allows up to 255 characters and is disabled only by the
            // read-only flag, so a built-in directory can still change its description.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" ToolTip=\"description\" minlength=\"1\" name=\"DESCRIPTION\" maxlength=\"255\" onchange=\"modified=true;\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(description)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " /></td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyDefaultDirField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">");
			// Unchecked checkboxes are not posted. Save then falls back to "N", so clearing this
			// box stores 'N'.
			pageController.Write("<input type=\"checkbox\" onchange=\"modified=true;\" class=\"CheckBox\" name=\"DEFAULTDIR\" value=\"Y\"" + (((canModify == "Y") ? " disabled=\"disabled\"" : "")) + ((defaultDir == "Y") ? " checked=\"checked\"" : "") + " />", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyDefaultDirFieldText") + "</span>");
			pageController.Write("</td></tr>");

			// Hidden from the start for SCIM and self-provisioning directories, matching what the
			// script does on a type change.
			pageController.Write("<tr class=\"Row\" id=\"ROW_USER_PASSWORD\" style=\"" + ((type == "AZURE_SCIM_V2" || type == "SELF_PROVISIONING")  ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyUsersPasswordManagementField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">");
			// Disabled when read-only. A disabled box is not posted even when checked, so Save
			// then reads "N".
			pageController.Write("<input type=\"checkbox\" onchange=\"modified=true;\" class=\"CheckBox\" name=\"AUTH\" value=\"Y\"" + (((canModify == "Y") ? " disabled=\"disabled\"" : "")) + ((auth == "Y") ? " checked=\"checked\"" : "") + " />", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DirectoryFormBodyUsersPasswordManagementFieldText") + "</span>");
			pageController.Write("</td></tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyDirectoryConnectorField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
            // Changing the connector marks the form modified, runs hideConnectorParameters, then
            // restyles the main table. Built-in directories get a disabled select, so their
            // connector cannot be changed here.
            pageController.Write("<select class=\"Select\" name=\"DIRTYPE\" onchange=\"modified=true;hideConnectorParameters();changeTableStyles();\" " + (builtin == "Y" ? "disabled=\"disabled\" " : "") + ">", false);
		    // NONE, ADS, LDAP and TEXT are always offered. The last two options depend on the
		    // checks made earlier.
		    connectorsList.Add("NONE", pageController.GetLabel("SynchroConnectorsListNone"));
            connectorsList.Add("ADS", pageController.GetLabel("SynchroConnectorsListActiveDirectory"));
            connectorsList.Add("LDAP", pageController.GetLabel("SynchroConnectorsListLdap"));
            connectorsList.Add("TEXT", pageController.GetLabel("SynchroConnectorsListText"));
            // SCIM is offered when no directory uses it yet, or when this existing directory is
            // the one that does. For example, if another directory already has SCIM, neither a new
            // form nor a TEXT directory's form lists it.
            if (!scimConnectorExist || (!isNewDirectory && type == "AZURE_SCIM_V2"))
            {
                connectorsList.Add("AZURE_SCIM_V2", pageController.GetLabel("SynchroConnectorsListScim"));
            }
            // Same rule for self-provisioning, so at most one directory is offered that connector.
            if (!selfProvisioningConnectorExist || (!isNewDirectory && type == "SELF_PROVISIONING"))
            {
                connectorsList.Add("SELF_PROVISIONING", pageController.GetLabel("SynchroConnectorsListSelfProvisioning"));
            }
            // The stored type is preselected. A new directory passes null as the current value.
            pageController.BuildSelectOptions(connectorsList, type);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

            // The whole synchronisation table starts hidden for NONE, self-provisioning and a new
            // directory whose type is still empty. hideConnectorParameters shows it once a
            // connector is picked.
            pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\" id=\"TABLE_SYNCH\" style=\"" + ((type == "NONE" || type == "SELF_PROVISIONING" || string.IsNullOrEmpty(type)) ? "display:none" : "") + "\">");

			// The list still holds the connector options, so it is cleared before it is refilled
			// with separators.
			connectorsList.Clear();
            // Each connector row is rendered visible when the type matches or is empty. With an
            // empty type the enclosing table is hidden anyway, and the first type change resets
            // every row.
            pageController.Write("<tr class=\"Row\" id=\"ROW_TEXT_SEPARATOR\" style=\"" + (type != "TEXT" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodySeparatorField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
            pageController.Write("<select name=\"TEXT_SEPARATOR\" class=\"Select\" onchange=\"modified=true;\">");
			// Three separators are offered: semicolon, the literal key "TAB", and comma. The
			// stored key is preselected.
			connectorsList.Add(";", pageController.GetLabel("SynchroFormBodySeparatorFieldSemicolon"));
			connectorsList.Add("TAB", pageController.GetLabel("SynchroFormBodySeparatorFieldTab"));
			connectorsList.Add(",", pageController.GetLabel("SynchroFormBodySeparatorFieldComma"));
			pageController.BuildSelectOptions(connectorsList, textSeparator);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// Only ADS shows the LDAP path row. Save stores this one value in both the ADS path
			// and LDAP path columns.
			pageController.Write("<tr class=\"Row\" id=\"ROW_LDAP_PATH\" style=\"" + (type != "ADS" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyLdapPath") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"LDAP_PATH\" maxlength=\"255\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(ldapPath)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " /></td>");
			pageController.Write("</tr>");

			// The user query is a 7-row text area, shown for LDAP.
			pageController.Write("<tr class=\"Row\" id=\"ROW_LDAP_QUERY_USERS\" style=\"" + (type != "LDAP" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\" valign=\"top\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyLdapQueryUsers") + "</span></td>");
			// The stored query is HTML-encoded inside the textarea so any markup in it shows as
			// text.
			pageController.Write("<td class=\"FieldValue\"><textarea onchange=\"modified=true;\" class=\"InputTextArea\" name=\"LDAP_QUERY_USERS\" rows=\"7\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " />" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(ldapQueryUser)) + "</textarea></td>");
			pageController.Write("</tr>");

            // Same layout for the group query. FORM_MAPPING uses this pair to choose between the
            // user and group editors.
            pageController.Write("<tr class=\"Row\" id=\"ROW_LDAP_QUERY_GROUPS\" style=\"" + (type != "LDAP" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\" valign=\"top\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyLdapQueryGroups") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><textarea onchange=\"modified=true;\" class=\"InputTextArea\" name=\"LDAP_QUERY_GROUPS\" rows=\"7\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " />" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(ldapQueryGroup)) + "</textarea></td>");
			pageController.Write("</tr>");

			// Only the text connector shows the file path row.
			pageController.Write("<tr class=\"Row\" id=\"ROW_TEXT_PATH\" style=\"" + (type != "TEXT" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyFilesPathField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"FILE_PATH\" maxlength=\"255\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(fileConnectorPath)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " /></td>");
			pageController.Write("</tr>");
			// The login row shows for every type except TEXT and SCIM. Unlike the rows above, it
			// does not check for an empty type.
			pageController.Write("<tr class=\"Row\" id=\"ROW_DIR_USERNAME\" style=\"" + (type != "TEXT" && type != "AZURE_SCIM_V2" ? "" : "display:none" ) + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyDirectoryLoginField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"DIR_USERNAME\" maxlength=\"100\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(directoryUsername)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " /></td>");
			pageController.Write("</tr>");

			// The password row follows the same visibility rule as the login row.
			pageController.Write("<tr class=\"Row\" id=\"ROW_DIR_PASSWORD\" style=\"" + (type != "TEXT" && type != "AZURE_SCIM_V2" ? "" : "display:none") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyPasswordField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">");
            // The field is cleared when it gets focus, so typing replaces the mask instead of
            // adding to it. Tabbing through the field therefore posts an empty value, and Save
            // stores no password.
            pageController.Write("<input class=\"InputText\" onchange=\"modified=true;\" onfocus=\"javascript:this.value='';\" name=\"DIR_PASSWORD\"  value=\"",false);
            // The field is filled with a mask derived from the stored value. Save masks the stored
            // value the same way and re-encrypts only when the posted text differs. If the field
            // is never touched, both sides match and the stored password stays as it is.
            switch (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode)
            {
                case "AES":
                    // AES mode builds its mask from the stored value with the configured key.
                    pageController.Write(CryptographyHelper.CreateMaskAes(directoryPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '), false);
                    break;
                // Any mode other than "AES", including "V5", uses the MD5 masking path. Save maps
                // the modes the same way, so the masks it computes match.
                default:    // If no special mode are defined, consider Version 5 encryption
                    // An empty key selects the key-less overload. A set key is passed to the mask
                    // function.
                    pageController.Write(string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey) ? CryptographyHelper.MD5CreateMask(directoryPassword, ' ') : CryptographyHelper.MD5CreateMask(directoryPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '), false);
                    break;
            }
            // Read-only directories get a disabled password field, which is left out of the post.
            pageController.Write("\" type=\"password\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + "/>");
			pageController.Write("</td>");
			pageController.Write("</tr>");

            // Hidden only for SCIM, so it stays visible for self-provisioning when the table
            // itself is shown.
            pageController.Write("<tr class=\"Row\" id=\"ROW_DATA_TO_SYNCHRONIZE\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyDataToSynchronizeField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">");
			// Always checked and disabled, so it is never posted. Save decides user
			// synchronisation from the connector type alone.
			pageController.Write("<input type=\"checkbox\" class=\"CheckBox\" name=\"USERS\" onchange=\"modified=true;\" checked=\"checked\" disabled=\"disabled\" value=\"Y\" />", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyUsers") + "</span>", false);

			// Groups are checked by default for a new directory. For an existing one the box
			// follows the stored SYNC_GROUPS flag.
			pageController.Write("&nbsp;&nbsp;<input type=\"checkbox\" class=\"CheckBox\" name=\"GROUPS\"" + (!isNewDirectory ? (syncGroups == "Y" ? " checked=\"checked\"" : "") : " checked=\"checked\"") + " onchange=\"modified=true;\" value=\"Y\" />", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyGroups") + "</span>",false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			// Shown only for ADS, or while the type is empty.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SUBTREE\" style=\"" + (type != "ADS" && !string.IsNullOrEmpty(type) ? "display:none" : "") + "\">");
			pageController.Write("<td id=\"PROFONDEUR\" class=\"FieldCaption\">");
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyGroupsDeepSearchMode") + "</span>", false);
			pageController.Write("</td>");
			pageController.Write("<td  class=\"FieldValue\" id=\"PROFONDEUR\">");
			// Not disabled by the read-only flag, unlike the text inputs.
			pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" onchange=\"modified=true;\" name=\"SUBTREE\"" + (ldapDeepMode == "Y" ? " checked=\"checked\"" : "") + " value=\"Y\" />", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyGroupsDeepSearchModeText") + "</span>", false);

			pageController.Write("</td></tr>");

			// The user synchronisation field is hidden only for SCIM.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SYNC_FIELD_USER\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyUsersSynchronizationField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// The id is what the new-directory presets in hideConnectorParameters select through
			// jQuery.
			pageController.Write("<select id=\"SYNC_FIELD_USER\" name=\"SYNC_FIELD_USER\" onchange=\"modified=true;\" class=\"Select\">");

			// The separator options are still in the list and are dropped here.
			connectorsList.Clear();

			// Each key is a user attribute the synchronisation can match on. The stored key, or
			// the key preset by the script, picks the selected option.
			connectorsList.Add("USERNAME", pageController.GetLabel("SynchroFormBodyUsersSynchOptUserNameField"));
			connectorsList.Add("LASTNAME", pageController.GetLabel("SynchroFormBodyUsersSynchOptLastNameField"));
			connectorsList.Add("FIRSTNAME", pageController.GetLabel("SynchroFormBodyUsersSynchOptFirstNameField"));
			connectorsList.Add("EMAIL", pageController.GetLabel("SynchroFormBodyUsersSynchOptEmailField"));
			connectorsList.Add("PHONE", pageController.GetLabel("SynchroFormBodyUsersSynchOptPhoneField"));
			connectorsList.Add("MOBILE", pageController.GetLabel("SynchroFormBodyUsersSynchOptMobileField"));
			connectorsList.Add("FAX", pageController.GetLabel("SynchroFormBodyUsersSynchOptFaxField"));
			connectorsList.Add("PAGER", pageController.GetLabel("SynchroFormBodyUsersSynchOptPagerField"));
			connectorsList.Add("OFFICE", pageController.GetLabel("SynchroFormBodyUsersSynchOptOfficeField"));
			connectorsList.Add("DEPARTMENT", pageController.GetLabel("SynchroFormBodyUsersSynchOptDepartmentField"));
			connectorsList.Add("COMPANY", pageController.GetLabel("SynchroFormBodyUsersSynchOptCompanyField"));
			connectorsList.Add("JOBTITLE", pageController.GetLabel("SynchroFormBodyUsersSynchOptJobTitleField"));
            connectorsList.Add("EMPLOYEETYPE", pageController.GetLabel("SynchroFormBodyUsersSynchOptEmployeeTypeField"));
			connectorsList.Add("INITIALS", pageController.GetLabel("SynchroFormBodyUsersSynchOptInitialsField"));
			connectorsList.Add("PERSONALTITLE", pageController.GetLabel("SynchroFormBodyUsersSynchOptTitleField"));
            connectorsList.Add("EMPLOYEENUMBER", pageController.GetLabel("SynchroFormBodyUsersSynchOptEmployeeNumberField"));
			connectorsList.Add("POSTALADDRESS", pageController.GetLabel("SynchroFormBodyUsersSynchOptPostalAddressField"));
			connectorsList.Add("POSTALCODE", pageController.GetLabel("SynchroFormBodyUsersSynchOptPostalCodeField"));
			connectorsList.Add("CITY", pageController.GetLabel("SynchroFormBodyUsersSynchOptCityField"));
			connectorsList.Add("STATE", pageController.GetLabel("SynchroFormBodyUsersSynchOptStateAreaField"));
			connectorsList.Add("COUNTRY", pageController.GetLabel("SynchroFormBodyUsersSynchOptCountryField"));
			connectorsList.Add("ADS_PATH", pageController.GetLabel("SynchroFormBodyUsersSynchOptLdapPathField"));
			connectorsList.Add("ADS_CN", pageController.GetLabel("SynchroFormBodyUsersSynchOptDisplayNameField"));
			connectorsList.Add("ADS_DN", pageController.GetLabel("SynchroFormBodyUsersSynchOptDistinctiveNameField"));
			connectorsList.Add("EXTATT_1", pageController.GetLabel("SynchroFormBodyUsersSynchOptExtendedAttribute1Field"));
			connectorsList.Add("EXTATT_2", pageController.GetLabel("SynchroFormBodyUsersSynchOptExtendedAttribute2Field"));
			connectorsList.Add("EXTATT_3", pageController.GetLabel("SynchroFormBodyUsersSynchOptExtendedAttribute3Field"));
			connectorsList.Add("EXTATT_4", pageController.GetLabel("SynchroFormBodyUsersSynchOptExtendedAttribute4Field"));
			connectorsList.Add("EXTATT_5", pageController.GetLabel("SynchroFormBodyUsersSynchOptExtendedAttribute5Field"));
			// OBJECTSID must stay in this list because the ADS preset for new directories selects
			// it.
			connectorsList.Add("OBJECTSID", pageController.GetLabel("SynchroFormBodyUsersSynchOptSystemIdentifierField"));
			
			// The stored field is preselected. For a new directory the script presets a value only
			// after a connector is chosen.
			pageController.BuildSelectOptions(connectorsList, usernameFieldToSync);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// The group synchronisation field is hidden only for SCIM.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SYNC_FIELD_GROUP\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyGroupsSynchronizationField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			pageController.Write("<select id=\"SYNC_FIELD_GROUP\" name=\"SYNC_FIELD_GROUP\" onchange=\"modified=true;\" class=\"Select\">");
			connectorsList.Clear();
			// Three group keys. GROUPNAME and OBJECTSID are the values the new-directory presets
			// select.
			connectorsList.Add("GROUPNAME", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationFieldName"));
			connectorsList.Add("DESCRIPTION", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationFieldDescription"));
			// Needed for the ADS preset, in the same way as the user list.
			connectorsList.Add("OBJECTSID", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationFieldSystemIdentifier"));
			pageController.BuildSelectOptions(connectorsList, groupnameFieldToSync);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

            // The username prefix row. Save rejects a prefix containing ':'.
            pageController.Write("<tr class=\"Row\" id=\"ROW_PREFIX_USERNAME\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyPrefixUsernameField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"PREFIX_USERNAME\" id=\"PREFIX_USERNAME\" maxlength=\"255\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(usernamePrefix)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " />", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\" id=\"ROW_PREFIX_GROUPNAME\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyPrefixGroupnameField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"PREFIX_GROUPNAME\" maxlength=\"255\" value=\"" + (isNewDirectory ? "" : HttpContext.Current.Server.HtmlEncode(groupnamePrefix)) + "\" " + ((canModify == "Y") ? "disabled=\"disabled\" " : "") + " />", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			// The user synchronisation mode. New directories preselect MIRROR.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SYNCMODEUSER\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyUsersSynchronizationTypeField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">");
			// The three mode keys are INCREMENTAL, UPDATE and MIRROR. Save stores the chosen key
			// unchanged.
			pageController.Write("<select name=\"SYNCMODEUSER\" onchange=\"modified=true;\" class=\"Select\">");
			connectorsList.Clear();
			connectorsList.Add("INCREMENTAL", pageController.GetLabel("SynchroFormBodyUsersSynchronizationTypeFieldAdd"));
			connectorsList.Add("UPDATE", pageController.GetLabel("SynchroFormBodyUsersSynchronizationTypeFieldAddUpdate"));
			connectorsList.Add("MIRROR", pageController.GetLabel("SynchroFormBodyUsersSynchronizationTypeFieldAddUpdateDelete"));
			pageController.BuildSelectOptions(connectorsList, syncModeUsers);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// The group synchronisation mode, with the same three keys and the same MIRROR
			// default.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SYNCMODEGROUP\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			pageController.Write("<select name=\"SYNCMODEGROUP\" onchange=\"modified=true;\" class=\"Select\">");
			connectorsList.Clear();
			connectorsList.Add("INCREMENTAL", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeFieldAdd"));
			connectorsList.Add("UPDATE", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdate"));
			connectorsList.Add("MIRROR", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdateDelete"));
			pageController.BuildSelectOptions(connectorsList, syncModeGroups);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

            // This row and the next have no id, so hideConnectorParameters never hides them, for
            // any connector.
            pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyNewUserActiveStatusField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// Choosing "active" unchecks and disables self-activation. A disabled box is not
			// posted, so Save stores 'N' for it.
			pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"NEW_USER_ACTIVE\" value=\"Y\"" + (activeNewUser == "Y" ? " checked=\"checked\"" : string.Empty) + " onclick=\"javascript:{document.getElementById('FORM_SAVE').NEW_USER_SELFACTIVATION.checked = false;document.getElementById('FORM_SAVE').NEW_USER_SELFACTIVATION.disabled = true;modified=true;}\"/>" + "<span class=\"Label\">" + pageController.GetLabel("UserFormBodyStatusActive") + "</span>", false);
			// Choosing "inactive" checks and enables self-activation. Any stored value other than
			// 'Y' selects this radio button.
			pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"NEW_USER_ACTIVE\" value=\"N\"" + (activeNewUser != "Y" ? " checked=\"checked\"" : string.Empty) + " onclick=\"javascript:{document.getElementById('FORM_SAVE').NEW_USER_SELFACTIVATION.checked = true;document.getElementById('FORM_SAVE').NEW_USER_SELFACTIVATION.disabled = false;modified=true;}\"/>" + "<span class=\"Label\">" + pageController.GetLabel("UserFormBodyStatusInactive") + "</span>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyNewUserSelfActivationField") + "</span></td>");
			// The server render matches the radio script: self-activation starts disabled whenever
			// new users are active, including the new-directory default 'Y'.
			pageController.Write("<td class=\"FieldValue\"><input type=\"checkbox\" onchange=\"modified=true;\" class=\"CheckBox\" name=\"NEW_USER_SELFACTIVATION\" value=\"Y\"" + (activeNewUser == "Y" ? " disabled=\"disabled\"" : "") + ((selfActivation == "Y") ? " checked=\"checked\"" : "") + " />", false);
			pageController.Write("</td></tr>");

		    // How users removed from the source are handled. Save forces ARCHIVE for SCIM and
		    // self-provisioning.
		    pageController.Write("<tr class=\"Row\" id=\"ROW_USER_DELETION_MODE\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyUserDeletedField") + "</span></td>");	
			pageController.Write("<td class=\"FieldValue\">", false);
			pageController.Write("<select name=\"USER_DELETION_MODE\" onchange=\"modified=true;\" class=\"Select\" >");
			connectorsList.Clear();
			// Only two keys exist: ARCHIVE and DISABLE.
			connectorsList.Add("ARCHIVE", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeFieldArchive"));
			connectorsList.Add("DISABLE", pageController.GetLabel("SynchroFormBodyGroupsSynchronizationTypeFieldDeactivate"));
			pageController.BuildSelectOptions(connectorsList, userDeletionMode);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// The launch mode select. Its change handler also toggles the frequency select.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SYNC_AUTO\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyLaunchingModeField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// disableSynchFrequency runs before modified is set, on every change.
			pageController.Write("<select name=\"SYNC_AUTO\" class=\"Select\" onchange=\"disableSynchFrequency();modified=true;\">");
			connectorsList.Clear();
			connectorsList.Add("N", pageController.GetLabel("SynchroFormBodyLaunchingModeFieldManual"));
			connectorsList.Add("Y", pageController.GetLabel("SynchroFormBodyLaunchingModeFieldAutomatic"));
			// Sorted by label, so manual and automatic appear in alphabetical order for the
			// current language.
			connectorsList.Sort(KeyedListSortOrder.ByValue);
			pageController.BuildSelectOptions(connectorsList, syncAuto);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// The frequency row is hidden only for SCIM.
			pageController.Write("<tr class=\"Row\" id=\"ROW_FREQUENCY\" style=\"" + (type == "AZURE_SCIM_V2" ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyLaunchingFrequencyField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// Disabled unless the stored mode is automatic. New directories default to manual, so
			// their frequency starts disabled.
			pageController.Write("<select name=\"FREQUENCY\" onchange=\"modified=true;\" class=\"Select\" " + (syncAuto != "Y" ? "disabled=\"disabled\"" : "") + ">");
			connectorsList.Clear();
			// DAY, WEEK and MONTH are the only frequency keys.
			connectorsList.Add("DAY", pageController.GetLabel("SynchroFormBodyLaunchingFrequencyFieldDay"));
			connectorsList.Add("WEEK", pageController.GetLabel("SynchroFormBodyLaunchingFrequencyFieldWeek"));
			connectorsList.Add("MONTH", pageController.GetLabel("SynchroFormBodyLaunchingFrequencyFieldMonth"));
			pageController.BuildSelectOptions(connectorsList, synchroFrequency);
			pageController.Write("</select></td>");
			pageController.Write("</tr>");

			// The token row is visible only for an existing SCIM directory. A new SCIM directory
			// gets its token from Save when the field is empty.
			pageController.Write("<tr class=\"Row\" id=\"ROW_SCIM_TOKEN\" style=\"" + (type != "AZURE_SCIM_V2" || isNewDirectory ? "display:none" : "") + "\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("SynchroFormBodyScimToken") + "</span></td>");
			// Not disabled by the read-only flag. The token is HTML-encoded into the value.
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" onchange=\"modified=true;\" class=\"InputText\" name=\"SCIM_TOKEN\" maxlength=\"255\" value=\"" + HttpContext.Current.Server.HtmlEncode(tokenScim) + "\" />", false);
			// The renew link only fills the field in the browser. The new token is stored on the
			// next save.
			pageController.Write("<a class=\"Link Test\"  href=\"javascript:renewScimToken();\" >" + pageController.GetLabel("DirectoryFormBodyRenewButton") + "</a>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");

			pageController.Write("</table>");

			// Existing directories call dynamicForm with two extra arguments. New ones pass only
			// 200.
			if (!isNewDirectory)
			{
                pageController.Write("<script type = 'text/javascript'> dynamicForm(200 , \"directory\" , \"true\" )");
			}
			else
			{
                pageController.Write("<script type = 'text/javascript'> dynamicForm(200)");
			}
			pageController.Write("</script>");
            // Closes FormBodyWrapper. The footer buttons below are still inside FORM_SAVE.
            pageController.Write("</div>");

            // build main panel
            pageController.Write("<table class=\"FormFooter\">");
            // The footer stays inside FORM_SAVE, so the submit buttons post that form.
            pageController.Write("<tr>");
            pageController.Write("<td class=\"Buttons\">",false);
			// A read-only directory gets only the not-updatable message and no buttons, so this
			// page offers no way to save or delete it.
			if (canModify == "Y")
			{
			    pageController.Write("<span>" + pageController.GetLabel("DirectoryFormFooterDirectoryNotUpdatable") + "</span>", false);
			}
			else
			{
				// Existing directories get Save, Synchronise, Test, Mapping and Delete. New ones
				// get a single Save.
				if (!isNewDirectory)
				{
                    // A submit button, so it triggers the onsubmit check of FORM_SAVE.
                    pageController.Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("DirectoryFormFooterSaveButton") + "\" />", false);
					// Synchronise and Test start hidden for NONE, SCIM, self-provisioning and an
					// empty type. hideConnectorParameters shows them again for ADS, TEXT and LDAP.
					pageController.Write("<input class=\"Button\" id=\"BUTTON_SYNCH\" type=\"button\" name=\"SYNCHRO\" value=\"" + pageController.GetLabel("DirectoryFormFooterSynchButton") + "\" onclick=\"launchSynchro()\" style=\"" + (type == "NONE" || type == "AZURE_SCIM_V2" || type == "SELF_PROVISIONING" || string.IsNullOrEmpty(type) ? "display:none" : "") + "\"/>", false);
					pageController.Write("<input class=\"Button\" id=\"BUTTON_TESTSYNCH\" type=\"button\" name=\"TEST_MODE\" value=\"" + pageController.GetLabel("DirectoryFormFooterSynchTestButton") + "\" onclick=\"launchTestSynchro()\" style=\"" + (type == "NONE" || type == "AZURE_SCIM_V2" || type == "SELF_PROVISIONING" || string.IsNullOrEmpty(type) ? "display:none" : "") + "\"/>", false);
                    // Hidden unless showMappingButton was set when the record was loaded.
                    pageController.Write("<input class=\"LargeButton\" id=\"BUTTON_MAPPING\" type=\"button\" name=\"EDIT_MAPPING\" value=\""+ pageController.GetLabel("DirectoryMenuEditMapping") + "\" onclick=\"javascript:openMappingEditor();\"" + (showMappingButton ? "" : " style=\"display:none;\"" ) + "/>", false);
					// The deletion rules are consulted only when the
					// AdministrationEnableDeletionRulesCheck setting is exactly "Y". Otherwise the
					// delete button is always enabled.
					if(System.Configuration.ConfigurationManager.AppSettings["AdministrationEnableDeletionRulesCheck"] == "Y")
					{
						// When deletion is not allowed, a disabled button with no handler is
						// written instead. Save's delete path checks the rules again through
						// TryToDeleteDirectory.
						if (deletionRules.IsDirectoryDeletionAllowed(directoryId))
						{
						    pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" onclick=\"removeDirectory();\" />", false);
						}
						else
						{
						    // The disabled button has no onclick, so it cannot start
						    // removeDirectory.
						    pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" />", false);
						}
					}
					else
					{
						pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" onclick=\"removeDirectory();\" />", false);
					}
				}
				else
				{
				    // New directories only get an ADD submit, since there is nothing to delete or
				    // synchronise yet.
				    pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("DirectoryFormFooterSaveButton") + "\" />", false);
				}
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			// FORM_SAVE closes only after the footer, so the submit buttons belong to it.
			pageController.Write("</form>");			

            // build jquery and alerts dialogs
            pageController.Write("<div id=\"WFD_DIRECTORY_LVL2\" style=\"display: none;\" ></div>");
            // Hidden containers that the dialog script turns into the alert and confirm dialogs
            // below.
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            // build html footer
		    pageController.Write("</body>");
		    // The remaining script follows the closing tags. It declares the popup labels and
		    // creates the dialogs before the ready handler runs.
		    pageController.Write("</html>");
            pageController.Write("<script type=\"text/javascript\">");
            // The image folder path is exposed to the shared dialog script.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            // Button captions for the shared popups, keyed under the names the popup script reads.
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            // $WFD_DIRECTORY_LVL2 is assigned here, before document ready. perform() may open the
            // synchronisation dialog with it as soon as the page loads.
            pageController.Write("  $WFD_DIRECTORY_LVL2 = $(\"#WFD_DIRECTORY_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			// Exposes this window under a global name for script outside this page.
			pageController.Write("  $WFD_SHOW_FORM_DIRECTORY_DOC = window;"); 
			// Runs after the dialogs exist. The pending synchronisation starts first, then the
			// table style is matched to the current connector.
			pageController.Write("$(document).ready(function() {");
			// Must run after the dialog globals above are assigned, since launchSynchro passes
			// $WFD_DIRECTORY_LVL2 to openDialog.
			pageController.Write("  perform();");
			// Styles management
			pageController.Write("  changeTableStyles();");
			// hideConnectorParameters is not called on load, so row visibility at first display
			// comes from the server render.
			pageController.Write("});");
		    pageController.Write("</script>");
        }
        
        /// <summary>
        /// Renders the administration home page: a title bar and five clickable tiles, each loading
        /// show.aspx with a different query. It reads no data and takes no parameters besides the
        /// admin check.
        /// </summary>
        public static void ShowHome(PageController pageController)
        {
            // The same administrator gate as the other entry points.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // get current import csrf token
            string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken(true);

            // This page passes true as the second argument of BuildHtmlHeader, where the directory
            // pages pass false.
            pageController.BuildHtmlHeader(pageController.GetLabel("HomePageTitle"), true, false, false, "HTML 5", true, true, true, "");
            pageController.Write("<body class=\"HomeAdminPage\">");
			
            // Registered before any form is written.
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
            // The header shows the welcome title and an empty extra-title line.
            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Title\">",false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("HomeHeaderTitleWelcome") + "</span>",false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"ExtraTitle\">",false);
            pageController.Write("<span class=\"Label\">&nbsp;</span>",false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // A two-column panel: the tiles on the left, an empty cell on the right.
            pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLeft\">");

			// The whole tile is the link. Hovering swaps the table class, and clicking loads the
			// directory list.
			pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\" onclick=\"window.location.href='show.aspx?QUERY=DIRECTORY_LIST';\">");
            pageController.Write("<tr class=\"Row\" >");
            pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "directories_l.svg\"></td>");
            pageController.Write("<td class=\"CellOption\">",false);
            pageController.Write("<span class=\"Title\">" + pageController.GetLabel("HomeDirectoriesTitle") + "</span><br>",false);
            pageController.Write("<span class=\"Description\">" + pageController.GetLabel("HomeDirectoriesDescription") + "</span></td></tr>");
            pageController.Write("</table>");

            // The users tile loads the user list.
            pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\" onclick=\"window.location.href='show.aspx?QUERY=USER_LIST';\">");
			pageController.Write("<tr class=\"Row\" >");
			pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "users_l.svg\"></td>");
			pageController.Write("<td class=\"CellOption\">",false);
			pageController.Write("<span class=\"Title\">" + pageController.GetLabel("HomeUsersTitle") + "</span><br>",false);
			pageController.Write("<span class=\"Description\">" + pageController.GetLabel("HomeUsersDescription") + "</span></td></tr>");
			pageController.Write("</table>");

			// The groups tile loads the group list.
			pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\" onclick=\"window.location.href='show.aspx?QUERY=GROUP_LIST';\">");
			pageController.Write("<tr class=\"Row\" >");
			pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "groups_l.svg\"></td>");
			pageController.Write("<td class=\"CellOption\">",false);
			pageController.Write("<span class=\"Title\">" + pageController.GetLabel("HomeGroupsTitle") + "</span><br>",false);
			pageController.Write("<span class=\"Description\">" + pageController.GetLabel("HomeGroupsDescription") + "</span></td></tr>");
			pageController.Write("</table>");

			// The delegations tile loads the delegation list.
			pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\" onclick=\"window.location.href='show.aspx?QUERY=DELEGATION_LIST';\">");
			pageController.Write("<tr class=\"Row\" >");
			pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "delegate_l.svg\"></td>");
			pageController.Write("<td class=\"CellOption\">",false);
			pageController.Write("<span class=\"Title\">" + pageController.GetLabel("HomeDelegationsTitle") + "</span><br>",false);
			pageController.Write("<span class=\"Description\">" + pageController.GetLabel("HomeDelegationsDescription") + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// The synchronisation history tile also passes SORTBY=Date, so the log opens sorted by
			// date.
			pageController.Write("<table class=\"TableContent\" cellspacing=\"0\" cellpadding=\"0\" onmouseover=\"this.className='TableContentHighLight'\" onmouseout=\"this.className='TableContent'\" onclick=\"window.location.href='show.aspx?QUERY=DIRECTORY_SYNCHRO_HIST&SORTBY=Date';\">");
			pageController.Write("<tr class=\"Row\" >");
			pageController.Write("<td class=\"CellImage\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "dirsynchrologs_l.svg\"></td>");
			pageController.Write("<td class=\"CellOption\">",false);
			pageController.Write("<span class=\"Title\">" + pageController.GetLabel("HomeSynchronizationTitle") + "</span><br>",false);
			pageController.Write("<span class=\"Description\">" + pageController.GetLabel("HomeSynchronizationDescription") + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</td>");
			// The right cell only keeps the layout at two columns.
			pageController.Write("<td class=\"RightEmptyCell\">&nbsp;</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</body>");
			pageController.Write("</html>");
        }
        
        /// <summary>
        /// Renders the directory list. It validates the filter, writes the head script, calls
        /// ShowHeader, applies a pending display-order move, counts the filtered directories, and
        /// draws either an empty table or the full list inside FORM_SELECTION. The move runs before
        /// counting and fetching, so the rows shown already reflect it.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            // Non-administrators see the security error and no list.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            
            // local variables
            int rowNumber = 0;
            // Toggled before each row is written, so the first row gets AltRow and rows alternate
            // from there.
            bool alternateFlag = false;
            // Built twice below, once for the move and once for the fetch. Each time it holds a
            // single sort column and direction.
            KeyedList criteriasEditor;
            // Counts rows whose checkbox is enabled under the deletion rules. Zero with the rules
            // on disables select-all.
            int deletableDirectories = 0;

            // get current import csrf token
            string dalviVioCsrfToken = pageController.GetDalviVioCsrfToken(true);
            
            // Holds the display order value of the row to move, posted by setDirectoryPriority. 0
            // means no move was requested.
            int selectedRowId = pageController.GetInt32HttpParameter("SELECTION_ROW_ID", 0);
            // Only written back into FORM_SELECTION.
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            // The list defaults to display order ascending, the one order in which
            // setDirectoryPriority moves rows without asking.
            string sortBy = pageController.GetHttpParameter("SORTBY", DirectoriesManager.ColumnName.DISPLAY_ORDER);
            string orderBy = pageController.GetHttpParameter("ORDER", DirectoriesManager.SortOrder.ASCENDING);
            // filters
            string filterField = pageController.GetHttpParameter("FILTER_FIELD", DirectoriesManager.ColumnName.DIRECTORY_NAME);
            // Empty input means no filter, and then the order column and arrows are shown.
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE");
            // next action
            string next = pageController.GetHttpParameter("ACTION");
            // deletion warning
            string deleteErrorMsg = pageController.GetHttpParameter("DELETE_ERROR_MSG");

            // One manager serves the move, the count and the fetch.
            DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Built from the base rules type, while ShowForm and Save build the workflow rules
            // type.
            BaseDirectoryDeletionRules deletionRules = new Selnotec.Workflow.Directories.BaseDirectoryDeletionRules(directoryManager);
            // Empty unless a filter value was posted, in which case it gets one LIKE criterion.
            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            // filters
            if (!string.IsNullOrEmpty(filterValue))
            {
                // only allow filter on certain fields
                if (filterField != DirectoriesManager.ColumnName.DIRECTORY_NAME && filterField != DirectoriesManager.ColumnName.DESCRIPTION)
                {
                    // Any FILTER_FIELD other than the name or description column stops the page
                    // with an error naming the field. The field name is placed as-is inside the
                    // UPPER(...) expression below.
                    pageController.WriteErrorMessage(pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldErrorTitle"),pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldError",filterField));
                    return;
                }
                // The value is uppercased and the column is wrapped in UPPER, so case is ignored
                // on both sides. For example, "sales" becomes "SALES" and is compared against
                // UPPER of the chosen column.
                filters.Add(new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.Like));
            }

			// build html header
			pageController.BuildHtmlHeader(pageController.GetLabel("DirectoryPageTitle"), false, false, false, "HTML 5", true, true, true, "");
            // Loads the dialog script and style with the version query string, as the edit page
            // does.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            // Page script for the group and user links and the reorder arrows. All three fill a
            // hidden form and submit it.
            pageController.Write("<script>");
            // Sets QUERY to USER_LIST and FILTER_DIRECTORY to the directory id in FORM_REDIRECT,
            // so the user list opens already filtered.
            pageController.Write("function editUser(directoryId)");
			pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_REDIRECT').QUERY.value='USER_LIST'");
            pageController.Write("  document.getElementById('FORM_REDIRECT').FILTER_DIRECTORY.value=directoryId");
            pageController.Write("  document.getElementById('FORM_REDIRECT').submit()");
            pageController.Write("}");
            // The same as editUser, but for the group list.
            pageController.Write("function editGroup(directoryId)");
			pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_REDIRECT').QUERY.value='GROUP_LIST'");
            pageController.Write("  document.getElementById('FORM_REDIRECT').FILTER_DIRECTORY.value=directoryId");
            pageController.Write("  document.getElementById('FORM_REDIRECT').submit()");
            pageController.Write("}");
            // Fills FORM_PRIORITY with the row's display order, the direction ('INCREASE' or
            // 'DECREASE') and the directory id, then posts it back to this list.
            pageController.Write("function setDirectoryPriority(idDirectory,dispOrder,idOrder) ");
            pageController.Write("{");
            // The current sort is read from FORM_PRIORITY's hidden fields, which hold the sort
            // this page was rendered with.
            pageController.Write("	var sortBy = document.getElementById('FORM_PRIORITY').SORTBY.value;");
            pageController.Write("	var orderBy = document.getElementById('FORM_PRIORITY').ORDER.value;");
            // When the list is not sorted by display order ascending, the move is submitted only
            // after confirmation; otherwise it is submitted directly.
            pageController.Write("	if (sortBy!='DISP_ORDER' || orderBy!='ASC')");
            // In this branch the post is delayed until the warning is confirmed.
            pageController.Write("	{");
            // Declining returns without changing any field.
            pageController.Write("      $.confirm( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmSortOrder")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleWarning")) + "\" , ");
            pageController.Write("          function() { ");
            // The confirmed path sets the same three fields as the direct path below.
            pageController.Write("              document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
            pageController.Write("              document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
            pageController.Write("              document.getElementById('FORM_PRIORITY').ID_DIRECTORY.value=idDirectory;");
            pageController.Write("              document.getElementById('FORM_PRIORITY').submit();");
            pageController.Write("          },");
            // 400 is passed to $.confirm as an extra argument.
            pageController.Write("          function(){ return; }, 400");
            pageController.Write("	    );");
            pageController.Write("  }");
            pageController.Write("  else");
            pageController.Write("  {");
            // Sorted by display order ascending, so the move is posted right away.
            pageController.Write("      document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
            pageController.Write("      document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
            pageController.Write("      document.getElementById('FORM_PRIORITY').ID_DIRECTORY.value=idDirectory;");
            pageController.Write("      document.getElementById('FORM_PRIORITY').submit();");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("</script>");
            // The head ends here. ShowHeader writes the body tag next.
            pageController.Write("</head>");
            
            // build form top
            int directoryCount;
            // The header lookup can throw only when an ID_DIRECTORY is present. Both exception
            // kinds are turned into an error panel.
            try
            {
                // The "LIST" status makes the body's onload refresh FORM_SELECTION, and the filter
                // bar is shown.
                ShowHeader(pageController, "LIST", true);
                // Registered right after the header's filter form is closed.
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", dalviVioCsrfToken);
            }
            catch (DirectoryAdministrationException ex)
            {
                // A missing directory shows its localised message alone.
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ex.Message);
                return;
            }
            catch (Exception ex)
            {
                // Any other header failure shows its message together with the exception.
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ex.Message, ex);
                return;
            }

            // move directory
            if ((next != null) && (selectedRowId != 0))
            {
			    // The move uses the current sort column and direction, the same criteria the list
			    // is fetched with.
			    criteriasEditor = new KeyedList ();
				// The key is the sort column and the value is ASC or DESC.
				criteriasEditor.Add(sortBy, orderBy);
                // A move needs both an ACTION and a non-zero row. For example, ACTION=INCREASE
                // with row 3 moves that directory up. Any other non-null ACTION moves it down.
                try
                {
                    // 'INCREASE' maps to MoveUp and every other value to MoveDown. The first
                    // argument is the posted display order, not the directory id.
                    directoryManager.MoveDirectoryDisplayOrder(selectedRowId, (next == "INCREASE") ? RowMoveAction.MoveUp : RowMoveAction.MoveDown, criteriasEditor);
                }
                catch
                {
                    // A failed move stops the page after the header, and the list is not drawn.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
            }

            // build contents
            try
            {
                // The count uses the same filter as the fetch. Zero selects the empty layout,
                // which has no delete button and a disabled select-all box.
                directoryCount = directoryManager.CountDirectories(filters);
            }
            catch
            {
                // A count failure stops the page with the generic error.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                return;
            }
            
            
            // Empty layout: the New and Refresh buttons, the zero-count label and bare column
            // headers.
            if (directoryCount == 0)
            {
                // Menu bar with the two buttons that work without rows.
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // Puts the edit-form query and -1 into FORM_FILTER and submits it, so ShowForm
                // renders the new-directory form with the current filters carried over.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DIRECTORY_FORM';document.getElementById('FORM_FILTER')." + DirectoriesManager.ColumnName.DIRECTORY_ID + ".value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("DirectoryMenuNewDirectory") + "\"/></td>");
                // Refresh resubmits FORM_FILTER as a list request with the same sort and filter.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='" + DirectoriesManager.QueryKey.DIRECTORY_LIST + "';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("DirectoryMenuRefreshDirectoriesList") + "\"/></td>");
                // The fixed zero-count label.
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetLabel("DirectoryListHeaderDirectoriesFound_0") + "</span></td>");
                pageController.Write("<td class=\"EmptyItem\">&nbsp;</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr>");
                // Disabled because there are no rows to select.
                pageController.Write("<td class=\"CellHeaderCheckBox\" width=\"25px\" nowrap><input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\"/></td>");
                // The order column is shown only when no filter value came in, since reordering
                // applies to the whole unfiltered list.
                if (filterValue == null)
                {
                    // Header cell for the display order column, 45 pixels wide.
                    pageController.ShowListCellHeader(DirectoriesManager.ColumnName.DISPLAY_ORDER, pageController.GetLabel("DirectoryListBodyCellHeaderOrder"), "45px", orderBy, sortBy, "DisplayOrder");
                }
                // These headers are always shown, each with its own sort link.
                pageController.ShowListCellHeader(DirectoriesManager.ColumnName.DIRECTORY_NAME, pageController.GetLabel("DirectoryListBodyCellHeaderName"), "250px", orderBy, sortBy);
                pageController.ShowListCellHeader(DirectoriesManager.ColumnName.DESCRIPTION, pageController.GetLabel("DirectoryListBodyCellHeaderDescription"), "350px", orderBy, sortBy);
                pageController.ShowListCellHeader(DirectoriesManager.ColumnName.NB_GROUPS, pageController.GetLabel("DirectoryListBodyCellHeaderGroups"), "115px", orderBy, sortBy);
                pageController.ShowListCellHeader(DirectoriesManager.ColumnName.NB_USERS, pageController.GetLabel("DirectoryListBodyCellHeaderUsers"), "115px", orderBy, sortBy);
                pageController.Write("</tr>");
                pageController.Write("</table>");
            }
            else
            {
			    // A fresh criteria list for the fetch, with the same single sort entry as the
			    // move.
			    criteriasEditor = new KeyedList();
                criteriasEditor.Add(sortBy, orderBy);
                DataSet dataset;
                try
                {
                    // Fetches the six listed columns, sorted by the current criteria and limited
                    // by the name or description filter.
                    dataset = directoryManager.GetDirectories(0, 0, new string[] { DirectoriesManager.ColumnName.DIRECTORY_ID, DirectoriesManager.ColumnName.DIRECTORY_NAME, DirectoriesManager.ColumnName.DESCRIPTION, DirectoriesManager.ColumnName.DISPLAY_ORDER, DirectoriesManager.ColumnName.NB_GROUPS, DirectoriesManager.ColumnName.NB_USERS }, criteriasEditor, filters);
                }
                catch
                {
                    // A fetch failure stops the page before the menu bar is written.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
                
                // only process deletion rules if enabled
                bool rulesEnabled = (System.Configuration.ConfigurationManager.AppSettings["AdministrationEnableDeletionRulesCheck"] == "Y");
                
                // Menu bar for the filled list: New, Refresh, Delete, the count and the error
                // icon.
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DIRECTORY_FORM';document.getElementById('FORM_FILTER')." + DirectoriesManager.ColumnName.DIRECTORY_ID + ".value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("DirectoryMenuNewDirectory") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='" + DirectoriesManager.QueryKey.DIRECTORY_LIST + "';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("DirectoryMenuRefreshDirectoriesList") + "\"/></td>");
                // Delete starts disabled. Checking a row's box enables it through
                // enableDeleteButton. It passes the save query key and the hex-encoded confirm
                // labels to deleteSelectedItemsJQuery.
                pageController.Write("<td class=\"Item\"><input type=\"button\" id=\"listDeleteBtn\" class=\"ListHeaderButton\" onclick=\"deleteSelectedItemsJQuery('" + DirectoriesManager.QueryKey.DIRECTORY_SAVE + "','" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "','" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "')\" disabled=\"disabled\" value=\"" + pageController.GetLabel("DirectoryListHeaderDeleteLink") + "\"/></td>");

                // The count label is formatted by GetCountedLabel from directoryCount.
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("DirectoryListHeaderDirectoriesFound", directoryCount) + "</span></td>");
                pageController.Write("<td class=\"EmptyItem\" style=\"text-align:left; \" > ");
                // The error icon shows only when Save sent back a warning about directories it
                // could not delete. The warning is HTML-encoded into the tooltip, and clicking the
                // icon fades it out.
                pageController.Write("  <img id=\"AjaxErrorImage\" class=\"AjaxImage\" " + (string.IsNullOrEmpty(deleteErrorMsg) ? " style=\" display:none;\" " : " title=\"" + pageController.Server.HtmlEncode(deleteErrorMsg) + "\" ") + "\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator-white.png\" onclick=\"$('#AjaxErrorImage').fadeOut();\">");
                pageController.Write("</td>");

                pageController.Write("</tr>");
                pageController.Write("</table>");
                // The list content starts here. FORM_SELECTION stays open until after the table.
                pageController.Write("<section>");
                // dynamicList is called on this wrapper's content a few lines down.
                pageController.Write("<div id=\"directoryList\" class=\"DynamicListWrapper\">");
                // FORM_PRIORITY is filled only by setDirectoryPriority. It posts back to the list
                // with the current sort so the move and the new fetch agree.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_PRIORITY\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", DirectoriesManager.QueryKey.DIRECTORY_LIST);
                pageController.RegisterHiddenField("SORTBY", sortBy);
                pageController.RegisterHiddenField("ORDER", orderBy);
                pageController.RegisterHiddenField("ACTION");
                pageController.RegisterHiddenField("ID_DIRECTORY");
                pageController.RegisterHiddenField("ABSOLUTE_PAGE");
                pageController.RegisterHiddenField("SELECTION_ROW_ID");
                pageController.Write("</form>");
                // FORM_REDIRECT carries the target query and the directory id for the user and
                // group links.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY");
                pageController.RegisterHiddenField("FILTER_DIRECTORY");
                pageController.Write("</form>");
                // FORM_SELECTION wraps the whole table, so every checked SELECTION box is posted
                // with it together with the filter and sort state.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", DirectoriesManager.QueryKey.DIRECTORY_LIST);
                // Empty here. It is set when the multi-delete is sent through this form, which
                // makes Save take its multi-delete path.
                pageController.RegisterHiddenField("MULTI_DEL_REQUEST");
                // Filter, page and sort are sent along so Save's redirect can rebuild the same
                // list.
                pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
                pageController.RegisterHiddenField("FILTER_FIELD", filterField);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
                pageController.RegisterHiddenField("SORTBY", sortBy);
                pageController.RegisterHiddenField("ORDER", orderBy);

                // Runs dynamicList as soon as this point of the page is parsed.
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<thead>");
                pageController.Write("<tr>");
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                // Select-all toggles every SELECTION box in FORM_SELECTION.
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
                pageController.Write("</div>");
                pageController.Write("</th>");
                // The order header follows the same rule as in the empty layout, using the Home
                // variant of the header method.
                if (filterValue == null)
                {
                    pageController.ShowListCellHeaderHome(DirectoriesManager.ColumnName.DISPLAY_ORDER, pageController.GetLabel("DirectoryListBodyCellHeaderOrder"), null, orderBy, sortBy, "DisplayOrder");
                }
                pageController.ShowListCellHeaderHome(DirectoriesManager.ColumnName.DIRECTORY_NAME, pageController.GetLabel("DirectoryListBodyCellHeaderName"), null, orderBy, sortBy, null);
                pageController.ShowListCellHeaderHome(DirectoriesManager.ColumnName.DESCRIPTION, pageController.GetLabel("DirectoryListBodyCellHeaderDescription"), null, orderBy, sortBy, null);
                pageController.ShowListCellHeaderHome(DirectoriesManager.ColumnName.NB_GROUPS, pageController.GetLabel("DirectoryListBodyCellHeaderGroups"), null, orderBy, sortBy, null);
                pageController.ShowListCellHeaderHome(DirectoriesManager.ColumnName.NB_USERS, pageController.GetLabel("DirectoryListBodyCellHeaderUsers"), null, orderBy, sortBy, null);
                pageController.Write("</tr>");
                pageController.Write("</thead>");
                pageController.Write("<tbody>");
                // Walks the table's DefaultView, so rows come in that view's order.
                foreach (DataRowView row in dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].DefaultView)
                {
                    // A missing id becomes -1. It is also the checkbox value posted for deletion.
                    int directoryId = DataAccess.GetInt32FieldValue(row, DirectoriesManager.ColumnName.DIRECTORY_ID, -1);
                    string directoryName = DataAccess.GetStringFieldValue(row, DirectoriesManager.ColumnName.DIRECTORY_NAME);
                    string directoryDescription = DataAccess.GetStringFieldValue(row, DirectoriesManager.ColumnName.DESCRIPTION);
                    int groupsCount = DataAccess.GetInt32FieldValue(row, DirectoriesManager.ColumnName.NB_GROUPS, 0);
                    int usersCount = DataAccess.GetInt32FieldValue(row, DirectoriesManager.ColumnName.NB_USERS, 0);
                    // A missing display order defaults to 1 in the arrow links.
                    int dispOrder = DataAccess.GetInt32FieldValue(row, DirectoriesManager.ColumnName.DISPLAY_ORDER, 1);
                    
                    // Flipped first, so row 0 gets AltRow.
                    alternateFlag = !alternateFlag;
                    // Row ids run line0, line1 and so on from rowNumber. enableDeleteButton
                    // receives the same number.
                    pageController.Write("<tr class=\"" + (alternateFlag ? "AltRow" : "Row") + "\" id=\"line" + rowNumber.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                    
                    // The checkbox cell. With the rules on, the box depends on the deletion check.
                    pageController.Write("<td class=\"CellCheckBox\">", false);
                    // if user is allowed to delete, they can check the checkbox
                    if (rulesEnabled)
                    {
                        // With the rules on, each row calls IsDirectoryDeletionAllowed once. Only
                        // allowed rows get an active box carrying the directory id.
                        if (deletionRules.IsDirectoryDeletionAllowed(directoryId))
                        {
                            // Counted so select-all can be disabled when no row is deletable.
                            deletableDirectories++;
                            pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + rowNumber.ToString() + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + directoryId.ToString() + "\"/>", false);
                        }
                        else
                        {
                            // Blocked rows get a disabled box with no value, so they can never be
                            // posted for deletion.
                            pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
                        }
                    }
                    else
                    {
                        // With the rules off, every row gets an active box.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + rowNumber.ToString() + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + directoryId.ToString() + "\"/>", false);
                    }
                    
                    pageController.Write("</td>");
                    // Arrow cell only on the unfiltered list, matching the header.
                    if (filterValue == null)
                    {
                        pageController.Write("<td class=\"CellDisplayOrder DirectoryOrder\">", false);
                        // Up passes 'INCREASE', which the server maps to MoveUp.
                        pageController.Write("<a class=\"Link\" href=\"javascript:{setDirectoryPriority(" + directoryId + "," + dispOrder + ",'INCREASE')}\"><img src=\"" + pageController.ImagesFolderPath + "up_s.svg\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" border=\"0\"></img></a>");
                        // Down passes 'DECREASE', which maps to MoveDown.
                        pageController.Write("<a class=\"Link\" href=\"javascript:{setDirectoryPriority(" + directoryId + "," + dispOrder + ",'DECREASE')}\"><img src=\"" + pageController.ImagesFolderPath + "down_s.svg\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" border=\"0\"></img></a>");
                        pageController.Write("</td>");
                    }
                    
                    pageController.Write("<td class=\"CellText DirectoryName TextEllipsis\">", false);
					// The name link opens the edit form through edit(), giving it FORM_FILTER and
					// its id field. The name is HTML-encoded in both the tooltip and the text.
					pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipEdit")+ pageController.Server.HtmlEncode(directoryName) + "\" href=\"javascript:{edit('"+DirectoriesManager.QueryKey.DIRECTORY_FORM +"'," + directoryId.ToString() + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER')." + DirectoriesManager.ColumnName.DIRECTORY_ID +")}\">" + pageController.Server.HtmlEncode(directoryName) + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText DirectoryDesc TextEllipsis\">", false);
					// The description is encoded for the tooltip and the text alike.
					pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(directoryDescription) + "\">" + pageController.Server.HtmlEncode(directoryDescription) + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText DirectoryNbGroups\">", false);
                    // A non-zero group count becomes a link to the group list filtered by this
                    // directory. Zero shows a label instead.
                    if (groupsCount > 0)
                    {
                        pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipShowGroup",pageController.Server.HtmlEncode(directoryName)) + "\" href=\"javascript:{editGroup('" + directoryId + "')}\">" + groupsCount + "</a>", false);
                    }
                    else
                    {
                        // Shown instead of a link when the directory has no groups.
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DirectoryListBodyNoAssociatedGroup") + "</span>",false);
                    }
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText DirectoryNbUsers\">", false);
                    // The same rule for users.
                    if (usersCount > 0)
                    {
                        pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipShowUser",pageController.Server.HtmlEncode(directoryName)) + "\" href=\"javascript:{editUser('" + directoryId + "')}\">" + usersCount + "</a>", false);
                    }
                    else
                    {
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DirectoryListBodyNoAssociatedUser") + "</span>",false);
                    }
                    pageController.Write("</td>");
                    pageController.Write("<td>&nbsp;</td>");
                    pageController.Write("</tr>");
                    // Incremented after the row, so ids start at 0.
                    rowNumber++;
                }
                // All rows are written, so the dataset is no longer needed.
                dataset.Dispose();
                
                pageController.Write("</tbody>");
                pageController.Write("</table>");
                // Closes FORM_SELECTION after the table, so all checkboxes belong to it.
                pageController.Write("</form>");
                pageController.Write("</div>");
                pageController.Write("</section>");
                
                // if no directory can be deleted, don't allow for mass deletion
                if (rulesEnabled && deletableDirectories == 0)
                {
                    // Runs after the form exists. It disables select-all when the rules are on and
                    // no row was deletable.
                    pageController.Write("<script type=\"text/javascript\">");
                    // Without this, select-all would stay enabled while every row checkbox is
                    // disabled.
                    pageController.Write("      document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
                    pageController.Write("</script>");
                }
            }
            
            // build jquery and alerts dialogs
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            // build html footer
            pageController.Write("</body>");
            // The footer script follows. It creates the confirm dialog used by
            // setDirectoryPriority and the delete action.
            pageController.Write("</html>");
            // Only the OK and Cancel captions are defined here, since this page uses no alert or
            // three-button dialogs.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            // autoOpen false keeps the dialog closed until $.confirm opens it.
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
        }
        
        /// <summary>
        /// Handles posts from FORM_SAVE and FORM_SELECTION. A multi-delete request takes
        /// precedence. Otherwise, after name and connector checks, the directory is deleted or
        /// inserted/updated. On success an auto-submitting FORM_REDIR returns to the list after
        /// deletes, or to the edit form after a save, carrying sort, filter, the pending action and
        /// any delete warning. Every failure writes an error panel and returns without redirecting.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // The same administrator gate as the rendering methods, checked before any parameter
            // is read.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Each field is read once from the request below and then written into the row.
            string directoryName;
            string description;
            string defaultDir;
            string auth;
            string multiDelRequest;
            string readOnly;
            string builtin;
            string delRequest;
            string type;
            string textSeparator;
            string ldapPath;
            string filePath;
            string ldapQueryGroups;
            string ldapQueryUsers;
            string syncUsers;
            string syncGroups;
            string ldapDeepMode;
            string usernameFieldToSync;
            string groupnameFieldToSync;
            string usernamePrefix;
            string groupnamePrefix;
            string syncModeUsers;
            string syncModeGroups;
            string syncronisationAuto;
            string synchroFrequency;
            string activeDirectoryDomain;
            string newUserActive;
            string newUserSelfActivation;
            string usersDeletionMode;
            string directoryUsername;
            string directoryPassword;

            // ShowForm posts -1 for a new directory, so any negative id means insert.
            int directoryId = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
            // Written back unchanged on update. Inserts take a fresh order from the manager.
            int dispOrder = pageController.GetInt32HttpParameter("DISP_ORDER", 0);
            // Read raw here and normalised later, before any lookup.
            directoryName = pageController.GetHttpParameter("DIRNAME");
            description = pageController.GetHttpParameter("DESCRIPTION");
            // Unchecked and disabled checkboxes are not posted, so each flag falls back to "N".
            defaultDir = pageController.GetHttpParameter("DEFAULTDIR", "N");
            // The same fallback to "N" as DEFAULTDIR.
            auth = pageController.GetHttpParameter("AUTH", "N");
            // ShowForm posts the stored flags for existing directories and 'N' for new ones.
            readOnly = pageController.GetHttpParameter("READONLY", "N");
            // Built-in directories keep their name through this flag further down.
            builtin = pageController.GetHttpParameter("BUILTIN", "N");
            // Only FORM_SELECTION's field can set this to 'Y', which selects the multi-delete
            // path.
            multiDelRequest = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");
            // 'Y' comes from removeDirectory in the edit form.
            delRequest = pageController.GetHttpParameter("DEL_REQUEST", "N");
            // The posted connector type. It is compared against stored TYPE to decide whether the
            // field mapping is rebuilt.
            type = pageController.GetHttpParameter("DIRTYPE");
            // Stored only for types other than SCIM and self-provisioning.
            textSeparator = pageController.GetHttpParameter("TEXT_SEPARATOR");
            // Path of the base to connect if AD or
            // Path of the root folder if LDAP
            ldapPath = pageController.GetHttpParameter("LDAP_PATH");
            // Queries to exploit directory
            ldapQueryUsers = pageController.GetHttpParameter("LDAP_QUERY_USERS");
            // Both queries are cleared for SCIM and self-provisioning when the row is written.
            ldapQueryGroups = pageController.GetHttpParameter("LDAP_QUERY_GROUPS");
            // File connector path
            filePath = pageController.GetHttpParameter("FILE_PATH");
            // Identifications of the external directory to connect
            directoryUsername = pageController.GetHttpParameter("DIR_USERNAME");
            // Compared later against a mask of the stored password to detect an edit.
            directoryPassword = pageController.GetHttpParameter("DIR_PASSWORD");
            // Users are always synced by the AD, LDAP and text connectors
            if ((type != "NONE") && (type != "AZURE_SCIM_V2") && (type != "SELF_PROVISIONING"))
            {
                // Users are always synchronised for the remaining connector types. Groups follow
                // the posted checkbox, 'N' when it was not checked.
                syncUsers = "Y";
                // Not posted when unchecked, which gives "N".
                syncGroups = pageController.GetHttpParameter("GROUPS", "N");
            }
            else
            {
                // NONE, SCIM and self-provisioning store 'N' here. SCIM and self-provisioning are
                // set to null again when the row is written.
                syncUsers = "N";
                syncGroups = "N";
            }
            // Not posted when unchecked, so the subtree flag defaults to 'N'.
            ldapDeepMode = pageController.GetHttpParameter("SUBTREE", "N");
            usernameFieldToSync = pageController.GetHttpParameter("SYNC_FIELD_USER");
            groupnameFieldToSync = pageController.GetHttpParameter("SYNC_FIELD_GROUP");
            usernamePrefix = pageController.GetHttpParameter("PREFIX_USERNAME");
            groupnamePrefix = pageController.GetHttpParameter("PREFIX_GROUPNAME");
            syncModeUsers = pageController.GetHttpParameter("SYNCMODEUSER");
            syncModeGroups = pageController.GetHttpParameter("SYNCMODEGROUP");
            syncronisationAuto = pageController.GetHttpParameter("SYNC_AUTO", "N");
            synchroFrequency = pageController.GetHttpParameter("FREQUENCY");
            // Automatic provisioning
            activeDirectoryDomain = pageController.GetHttpParameter("DOMAIN");
            // New users default to active. Self-activation defaults to 'N' because the box is
            // disabled, and so not posted, while new users are active.
            newUserActive = pageController.GetHttpParameter("NEW_USER_ACTIVE", "Y");
            // Read on its own, independent of NEW_USER_ACTIVE.
            newUserSelfActivation = pageController.GetHttpParameter("NEW_USER_SELFACTIVATION", "N");
            // Stored as posted, except for SCIM and self-provisioning, which force ARCHIVE.
            usersDeletionMode = pageController.GetHttpParameter("USER_DELETION_MODE");

            // Get SCIM token
            string tokenScim = pageController.GetHttpParameter("SCIM_TOKEN");
            
            // init
            DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The rules are passed to every TryToDeleteDirectory call, single and multiple.
            WorkflowDirectoryDeletionRules deletionRules = new Selnotec.Workflow.Directories.WorkflowDirectoryDeletionRules(directoryManager);

            // local variables
            bool multidel = (multiDelRequest == "Y");
            // A negative id selects insert, as with the -1 posted by the new form.
            bool isNewDirectory = (directoryId < 0);
            // The single-delete path runs only when the multi-delete flag is not set.
            bool deleteDirectory = (delRequest == "Y");
            // Starts null. Concatenating onto null behaves like an empty string, so the first
            // undeletable id produces "3," and not a leading null.
            string deleteWarning = null;
            // Set only on update, when the posted type differs from the stored TYPE.
            bool directoryTypeChanged = false;
            
            // Filled only when a default field mapping has to be serialised.
            Hashtable directoryFieldsMappingGroups = new Hashtable();
            // Keys become field keys and values the field content in the mapping XML.
            Hashtable directoryFieldsMappingUsers = new Hashtable();

            // build html header
            pageController.BuildHtmlHeader(pageController.GetLabel("DirectoryPageTitle"), true , false, false, "HTML 5", true);

            // Multi deletion
            if (multidel)
            {
                // The selected ids arrive as one comma-separated string. An absent SELECTION gives
                // a single empty item, which the integer check skips.
                string[] directoryCriteria = pageController.GetHttpParameter("SELECTION", "").Split(Convert.ToChar(","));
	            // Any failure in the loop, the name lookup or the reordering aborts with the
	            // deletion error and no redirect.
	            try
	            {
                    // Items that are not integers are skipped silently.
                    foreach (string item in directoryCriteria)
                    {
                        // Only whole numbers reach the delete call.
                        if (ConvertHelper.IsInt32(item))
                        {
                            // The checked integer string is converted to the id to delete.
                            int directoryIdToDelete = Convert.ToInt32(item);
                            // DirectoryDeletionLevels.None means nothing was deleted. The id is
                            // then collected for the warning. Other results count as deleted.
                            if (directoryManager.TryToDeleteDirectory(directoryIdToDelete , deletionRules) == DirectoryDeletionLevels.None)
                            {
                                // Ids pile up as "3,7," for two failures. The trailing comma is
                                // trimmed further down.
                                deleteWarning += item?.ToString() + ",";
                            }
                        }
                    }
                    // Only built when at least one directory was kept.
                    if (!string.IsNullOrEmpty(deleteWarning))
                    {
                        // "3,7," becomes "3,7", the form the IN criterion below needs.
                        deleteWarning = deleteWarning.TrimEnd(',');
					    // Used only to turn the kept ids back into names.
					    FilterCriteriaCollection filters = new FilterCriteriaCollection();
                        // One IN query over the kept ids instead of a lookup per id.
                        filters.Add(new FilterCriteria(DirectoriesManager.ColumnName.DIRECTORY_ID, deleteWarning, ComparisonOperators.In));
                        // The names are listed alphabetically.
                        KeyedList orders = new KeyedList() { { DirectoriesManager.ColumnName.DIRECTORY_NAME, DirectoriesManager.SortOrder.ASCENDING } };
                        // Only the name column is needed for the warning.
                        DataSet directoriesInfo = directoryManager.GetDirectories(0, 0, new string[] { DirectoriesManager.ColumnName.DIRECTORY_NAME }, orders, filters);
                        // Joins the names with a newline and dash, so "A" and "B" become "A\n- B".
                        string userDispOrderConcat = StringsHelper.Join("\n- ", directoriesInfo.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows,DirectoriesManager.ColumnName.DIRECTORY_NAME);
                        // The names are now in the string, so the dataset can go.
                        directoriesInfo.Dispose();
                        // Produces the label, a newline, then "- A\n- B". The list page shows this
                        // as the error icon's tooltip.
                        deleteWarning = pageController.GetLabel("WarningUndeletableDirectories") + "\n- " + userDispOrderConcat;
                    }

                    // Runs after every multi-delete, even when some directories were kept.
                    directoryManager.ReOrderDirectories();
                }
                catch
                {
                    // A single generic message covers any failure in this block.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
                }
            }
            else
            {
                
                // normalize the directory name
                directoryName = StringsHelper.ConvertStringToLiteralIdentifier(directoryName, pageController.DirectoryNameMaxLength, true);
                // Verify if a directory has the same name
                bool directoryExist;
                // The normalised name is looked up once and drives the new, delete and update
                // checks.
                try
                {
                    // Searched by the normalised name, the same form the row receives when it is
                    // written.
                    directoryExist = directoryManager.DirectoryExists(directoryName);
                }
                catch
                {
                    // A lookup failure stops the save with the generic error.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
                // A new directory whose normalised name already exists is rejected.
                if (isNewDirectory && directoryExist)
                {
                    // Returns before any write, so nothing is stored.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueAlreadyInUse"), pageController.GetLabel("ErrorDescriptionDirectoryNameAlreadyInUse"));
                    return;
                }
                else if (deleteDirectory && !directoryExist)
                {
                    // A delete whose posted name matches no directory is rejected. This is why
                    // removeDirectory restores the original name before it submits.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
                }
                else if (!deleteDirectory && !isNewDirectory)
                {
                    bool directoryExistFromOtherId;
                    // Verify if a directory has the same name
                    try
                    {
                        directoryExistFromOtherId = directoryManager.DirectoryExists(pageController.Server.HtmlEncode(directoryName), directoryId);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    if (!directoryExistFromOtherId)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionDirectoryNameAlreadyInUse"));
                        return;
                    }
                }
                // Reached for inserts and updates that choose SCIM. The current id is passed, -1
                // for a new directory.
                if ((isNewDirectory || !deleteDirectory) && (type == "AZURE_SCIM_V2") )
                {
                    // Set from the lookup below.
                    bool scimConnectorExist;
                    try
                    {
                        // A lookup failure stops the save with the generic error.
                        scimConnectorExist = directoryManager.IsOtherDirectoryWithScimConnectorExists(directoryId);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    // Another SCIM directory blocks the save, so the one-SCIM rule of ShowForm's
                    // connector list also holds for posted values.
                    if (scimConnectorExist)
                    {
                        // Returns before any write, so nothing is stored.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExistingScimConnector"), pageController.GetLabel("ErrorDescriptionExistingScimConnector"));
                        return;
                    }
                }
                // The same check for self-provisioning.
                if ((isNewDirectory || !deleteDirectory) && type == "SELF_PROVISIONING")
                {
                    bool selfProvisioningConnectorExist;
                    try
                    {
                        // The current id is passed, as in the SCIM check.
                        selfProvisioningConnectorExist = directoryManager.IsOtherDirectoryWithSelfProvisioningConnectorExists(directoryId);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    // Another self-provisioning directory blocks the save.
                    if (selfProvisioningConnectorExist)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExistingSelfProvisioningConnector"), pageController.GetLabel("ErrorDescriptionExistingSelfProvisioningConnector"));
                        return;
                    }
                }
                
                // Delete directory
                if (deleteDirectory)
                {
                    // Single delete. Any exception gives the generic error and no redirect.
                    try
                    {
                        // If the rules kept the directory, nothing is reordered and the warning
                        // names the directory.
                        if (directoryManager.TryToDeleteDirectory(directoryId, deletionRules) == DirectoryDeletionLevels.None)
                        {
                            // The same warning format as the multi-delete, with the one normalised
                            // name.
                            deleteWarning = pageController.GetLabel("WarningUndeletableDirectories") + "\n- " + directoryName;
                        }
                        else
                        {
                            // The remaining directories are reordered only after an actual delete.
                            directoryManager.ReOrderDirectories();
                        }
                    }
                    catch
                    {
                        // No redirect follows an error.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                }
                // Insert / update directory
                else
                {
                    // The username prefix must not contain ":"
                    if (!string.IsNullOrEmpty(usernamePrefix) && usernamePrefix.Contains(":"))
                    {
                        // Rejected before any database read, so nothing is written.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUsernamePrefixInvalidCharacters"), pageController.GetLabel("ErrorDescriptionUsernamePrefixInvalidCharacters"));
                        return;
                    }
                    
                    // Holds either an empty directory table for inserts or the loaded record for
                    // updates, and is later passed whole to UpdateDirectory.
                    DataSet dataset;
                    // The load, the field writes and the update all share this try, so any failure
                    // writes nothing more and shows the generic error.
                    try
                    {
                        DataRow row;
                        // Inserts build a detached new row. It is added to the table only after
                        // every column is set.
                        if (isNewDirectory)
                        {
                            // Only the table structure is needed here, no existing rows.
                            dataset = directoryManager.GetEmptyDirectory();
                            // NewRow creates a row that is not yet part of the table.
                            row = dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].NewRow();
                        }
                        else
                        {
                            // Updates load the full record by id.
                            dataset = directoryManager.GetDirectory(directoryId);
                            if (dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows.Count > 0)
                            {
                                // The first row is the record to update.
                                row = dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows[0];
                                // A type change is noted so the field mapping is reset further
                                // down. For example, TEXT posted over a stored LDAP record gives
                                // true.
                                directoryTypeChanged = (type != row["TYPE"].ToString());
                            }
                            else
                            {
                                // The record disappeared between render and post, so a not-found
                                // error is shown.
                                dataset.Dispose();
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                                return;
                            }
                        }
                        if (isNewDirectory)
                        {
                            // Inserts get a fresh id and a display order from the manager. The
                            // order places the directory by GetNewDirectoryDisplayOrder, not by
                            // the posted value.
                            row[DirectoriesManager.ColumnName.DIRECTORY_ID] = directoryManager.GetNewDirectoryIdentifier();
                            // The position comes from the manager for inserts only.
                            row[DirectoriesManager.ColumnName.DISPLAY_ORDER] = directoryManager.GetNewDirectoryDisplayOrder();
                        }
                        else
                        {
                            // Updates keep the order posted from the form.
                            row[DirectoriesManager.ColumnName.DISPLAY_ORDER] = dispOrder;
                        }
                        // Built-in directories never get their name changed here.
                        if (builtin != "Y")
                        {
                            // The same normalisation that the name checks used is applied again,
                            // so the stored name matches what was looked up.
                            row[DirectoriesManager.ColumnName.DIRECTORY_NAME] = StringsHelper.ConvertStringToLiteralIdentifier(directoryName, pageController.DirectoryNameMaxLength, true);
                        }
                        // Description and the flags are written as posted, for every connector
                        // type.
                        row[DirectoriesManager.ColumnName.DESCRIPTION] = description;
                        // Setting 'Y' here is also followed by SetDefaultDirectory after the
                        // update.
                        row[DirectoriesManager.ColumnName.DEFAULT_DIR] = defaultDir;
                        row[DirectoriesManager.ColumnName.AUTH] = auth;
                        // Stores back the flag the form echoed.
                        row[DirectoriesManager.ColumnName.READ_ONLY] = readOnly;
                        row[DirectoriesManager.ColumnName.BUILT_IN] = builtin;
                        // Connector-specific columns are set to null for SCIM and
                        // self-provisioning, so switching a directory to those types clears the
                        // settings of its earlier connector.
                        row[DirectoriesManager.ColumnName.TEXT_SEPARATOR] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ? textSeparator : null);
                        // Stored after its own comparison was made against the old value.
                        row[DirectoriesManager.ColumnName.TYPE] = type;
                        // The single LDAP_PATH input fills both the ADS path column and the LDAP
                        // path column.
                        row[DirectoriesManager.ColumnName.ADS_PATH] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  ldapPath : null);
                        row[DirectoriesManager.ColumnName.LDAP_PATH] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  ldapPath : null);
                        // The queries follow the same null rule as the path.
                        row[DirectoriesManager.ColumnName.LDAP_QUERY_USERS] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  ldapQueryUsers : null);
                        row[DirectoriesManager.ColumnName.LDAP_QUERY_GROUPS] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  ldapQueryGroups : null);
                        row[DirectoriesManager.ColumnName.FILE_PATH] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  filePath : null);
                        // Written for every type, including SCIM and self-provisioning.
                        row[DirectoriesManager.ColumnName.NEW_USER_ACTIVE] = newUserActive;
                        row[DirectoriesManager.ColumnName.NEW_USER_SELFACTIVATION] = newUserSelfActivation;
                        // SCIM and self-provisioning always store ARCHIVE.
                        row[DirectoriesManager.ColumnName.USER_DELETION_MODE] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  usersDeletionMode : "ARCHIVE");
                        // Holds the posted DOMAIN value, nulled for SCIM and self-provisioning.
                        row[DirectoriesManager.ColumnName.DOMAIN_NAME] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  activeDirectoryDomain : null);
                        // The login follows the same null rule as the other connector columns.
                        row[DirectoriesManager.ColumnName.DIRECTORY_USERNAME] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  directoryUsername : null);
                        
                        // Update password only if different than the previous ones
                        if ((type == "ADS") || (type == "LDAP"))
                        {
                            // For ADS and LDAP only. A non-empty post is compared with the stored
                            // value's mask. An empty post (for example after focusing the field
                            // and leaving it blank) clears the stored password.
                            if (!string.IsNullOrEmpty(directoryPassword))
                            {
                                // The mode names match ShowForm's switch. "AES" has its own
                                // branch, and every other value falls through to the "V5" branch.
                                switch (pageController.ApplicationSecurityPasswordSymmetricEncryptionMode)
                                {
                                    // The posted text is compared against the AES mask of the
                                    // stored value. Only a different text is encrypted and stored,
                                    // so an untouched mask leaves the password as it is.
                                    case "AES":
                                        // Convert.ToString turns a database null into an empty
                                        // string before masking.
                                        if (directoryPassword != CryptographyHelper.CreateMaskAes(Convert.ToString(row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD]), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '))
                                        {
                                            // The new password is encrypted with the configured
                                            // key before storing.
                                            row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD] = CryptographyHelper.EncryptAes(directoryPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
                                        }
                                        break;
                                    // The MD5 branch. It uses the key-less mask and encryption
                                    // when no key is configured, and the keyed ones otherwise, as
                                    // ShowForm does.
                                    case "V5":
                                        // A failure in this branch shows the exception's own
                                        // message, not the generic one.
                                        try
                                        {
                                            // An empty key selects the key-less overloads for both
                                            // the mask and the encryption.
                                            if (string.IsNullOrEmpty(pageController.ApplicationSecurityPasswordSymmetricEncryptionKey))
                                            {
                                                // Only a text that differs from the mask is
                                                // encrypted and stored.
                                                if (directoryPassword != CryptographyHelper.MD5CreateMask(Convert.ToString(row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD]), ' '))
                                                {
                                                    // Stored encrypted with the key-less MD5Encrypt.
                                                    row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD] = CryptographyHelper.MD5Encrypt(directoryPassword);
                                                }
                                            }
                                            else
                                            {
                                                // The keyed mask is compared here.
                                                if (directoryPassword != CryptographyHelper.MD5CreateMask(Convert.ToString(row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD]), pageController.ApplicationSecurityPasswordSymmetricEncryptionKey, ' '))
                                                {
                                                    row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD] = CryptographyHelper.MD5Encrypt(directoryPassword, pageController.ApplicationSecurityPasswordSymmetricEncryptionKey);
                                                }
                                            }
                                            // Leaves the switch once the comparison is done.
                                            break;
                                        }
                                        catch (Exception ex)
                                        {
                                            // Returns without a redirect, showing the exception
                                            // message.
                                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), ex.Message);
                                            return;
                                        }
                                    // Unknown or empty modes are handled exactly like "V5".
                                    default:    // If no special mode are defined, consider Version 5 encryption
                                        // Jumps into the V5 branch.
                                        goto case "V5";
                                }
                            }
                            else
                            {
                                // An empty post stores DBNull, removing the password.
                                row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD] = DBNull.Value;
                            }
                        }
                        else
                        {
                            // Every type other than ADS and LDAP stores no password.
                            row[DirectoriesManager.ColumnName.DIRECTORY_PASSWORD] = null;
                        }
                        // The synchronisation flags from the top of the method, nulled for SCIM
                        // and self-provisioning.
                        row[DirectoriesManager.ColumnName.SYNC_USERS] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  syncUsers : null);
                        row[DirectoriesManager.ColumnName.SYNC_GROUPS] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  syncGroups : null);
                        row[DirectoriesManager.ColumnName.SYNC_SUBTREE] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  ldapDeepMode : null);
                        // The two synchronisation field columns are nulled only for SCIM.
                        // Self-provisioning keeps what was posted.
                        row[DirectoriesManager.ColumnName.SYNC_FIELD_USER] = (type != "AZURE_SCIM_V2" ?  usernameFieldToSync : null);
                        row[DirectoriesManager.ColumnName.SYNC_FIELD_GROUP] = (type != "AZURE_SCIM_V2" ?  groupnameFieldToSync : null);
                        // The prefixes follow the broader null rule.
                        row[DirectoriesManager.ColumnName.PREFIX_USERNAME] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  usernamePrefix : null);
                        row[DirectoriesManager.ColumnName.PREFIX_GROUPNAME] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  groupnamePrefix : null);
                        row[DirectoriesManager.ColumnName.MODE_USER] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  syncModeUsers : null);
                        row[DirectoriesManager.ColumnName.MODE_GROUP] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  syncModeGroups : null);
                        // The launch mode and the frequency are cleared together for SCIM and
                        // self-provisioning.
                        row[DirectoriesManager.ColumnName.SYNC_AUTO] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  syncronisationAuto : null);
                        row[DirectoriesManager.ColumnName.FREQUENCY] = (type != "AZURE_SCIM_V2" && type != DirectoriesManager.DirectoryType.SELF_PROVISIONING ?  synchroFrequency : null);
                        
                        // No default mapping for Active Directory, no connector and SCIM
                        if (type == "ADS" || type == "NONE" || type == "AZURE_SCIM_V2" )
                        {
                            // ADS, NONE and SCIM store no field mapping at all, whether or not the
                            // type changed.
                            row[DirectoriesManager.ColumnName.FIELDS_MAPPING_GROUPS] = DBNull.Value;
                            row[DirectoriesManager.ColumnName.FIELDS_MAPPING_USERS] = DBNull.Value;
                        }
                        // New directory or connector type changed
                        else if (directoryTypeChanged || isNewDirectory)
                        {
                            // For the other types the mapping is rebuilt only on insert or type
                            // change. An unchanged type keeps the mapping that may have been
                            // edited in the mapping editor.
                            if (type == DirectoriesManager.DirectoryType.SELF_PROVISIONING)
                            {
                                // Self-provisioning keeps no group mapping and starts from an
                                // empty user mapping.
                                row[DirectoriesManager.ColumnName.FIELDS_MAPPING_GROUPS] = DBNull.Value;
                                // LoadEmptyUserFieldsMapping fills the user table, which is
                                // serialised below.
                                SynchronizationManager.LoadEmptyUserFieldsMapping(directoryFieldsMappingUsers);
                            }
                            else
                            {
                                // Text and LDAP directories start from the default group mapping.
                                SynchronizationManager.LoadGroupFieldsMapping(directoryFieldsMappingGroups);
                                // Built by string concatenation, one field element per key.
                                string mappingGroups = string.Empty;
                                foreach (string directoryField in directoryFieldsMappingGroups.Keys)
                                {
                                    // Each entry becomes <field key="k">v</field>, with the key
                                    // and value inserted as-is.
                                    mappingGroups += "<field key=\"" + directoryField + "\">" + directoryFieldsMappingGroups[directoryField] + "</field>";
                                }
                                // Wrapped in a fieldsMapping root element.
                                row[DirectoriesManager.ColumnName.FIELDS_MAPPING_GROUPS] = "<fieldsMapping>" + mappingGroups + "</fieldsMapping>";
                                // The default user mapping for text and LDAP.
                                SynchronizationManager.LoadUserFieldsMapping(directoryFieldsMappingUsers);
                            }
                            // Serialised the same way for every type that reaches this branch.
                            string mappingUsers = string.Empty;
                            foreach (string directoryField in directoryFieldsMappingUsers.Keys)
                            {
                                // One field element per user key.
                                mappingUsers += "<field key=\"" + directoryField + "\">" + directoryFieldsMappingUsers[directoryField] + "</field>";
                            }
                            // Stored as <fieldsMapping>...</fieldsMapping>. With no keys this
                            // gives an empty root element.
                            row[DirectoriesManager.ColumnName.FIELDS_MAPPING_USERS] = "<fieldsMapping>" + mappingUsers + "</fieldsMapping>";
                        }
                        
                        // initialize AzureSCIM token
                        if (type == DirectoriesManager.DirectoryType.AZURE_SCIM_V2)
                        {
                            // Only SCIM keeps a token. An empty post gets a new one generated on
                            // the server.
                            if (string.IsNullOrEmpty(tokenScim))
                            {
                                // The token is the Base64 of the UTF-8 bytes of a new GUID's text,
                                // the same kind of value renewScimToken builds in the browser.
                                row[DirectoriesManager.ColumnName.TOKEN] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
                            }
                            else
                            {
                                // A posted token is stored as is, which also keeps the stored one,
                                // since ShowForm fills the field from the record.
                                row[DirectoriesManager.ColumnName.TOKEN] = tokenScim;
                            }
                        }
                        else
                        {
                            // Other types drop any stored token.
                            row[DirectoriesManager.ColumnName.TOKEN] = null;
                        }
                        // update / insert
                        if (isNewDirectory)
                        {
                            // Only inserts add the row now that all columns are set. Updates
                            // already live in the table.
                            dataset.Tables[DirectoriesManager.TableName.DIRECTORIES].Rows.Add(row);
                        }
                        // Read back from the row so the redirect opens the saved directory, with
                        // the new id after an insert.
                        directoryId = DataAccess.GetInt32FieldValue(row, DirectoriesManager.ColumnName.DIRECTORY_ID, -1);
                        // One call writes the insert or update held in the dataset.
                        directoryManager.UpdateDirectory(dataset);
                        // Only a checked box marks this directory as the default. An unchecked box
                        // does not reset the default.
                        if (defaultDir == "Y")
                        {
                            // The id is converted from the row value.
                            directoryManager.SetDefaultDirectory(Convert.ToInt32(row[DirectoriesManager.ColumnName.DIRECTORY_ID]));
                        }
                    }
                    catch
                    {
                        // Any failure in the load, the field writes or the update ends here
                        // without a redirect.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    // Reached only after a successful write.
                    dataset.Dispose();
                }
            }
            
            // do redirection
            pageController.Write("<body>");
			// FORM_REDIR is submitted by script as soon as it loads, turning this response into a
			// POST redirect.
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">",false);
            // Deletes return to the list. Inserts and updates reopen the edit form of the saved
            // directory.
            pageController.RegisterHiddenField("QUERY", (deleteDirectory || multidel) ? DirectoriesManager.QueryKey.DIRECTORY_LIST : DirectoriesManager.QueryKey.DIRECTORY_FORM);
            // Redirection in edit view if user is updating
            pageController.RegisterHiddenField(DirectoriesManager.ColumnName.DIRECTORY_ID, (deleteDirectory || multidel) ? string.Empty : directoryId.ToString());
            // Sort, order, page and filters are forwarded exactly as they were posted.
            pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY"));
            pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDER"));
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", pageController.GetHttpParameter("ABSOLUTE_PAGE"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("FILTER_DATATYPE", pageController.GetHttpParameter("FILTER_DATATYPE"));
            // Forwarded so that perform() on the reopened edit form can start a synchronisation
            // requested before saving.
            pageController.RegisterHiddenField("TO_PERFORM", pageController.GetHttpParameter("TO_PERFORM"));
            // Null unless a delete was refused. The list shows it through its error icon.
            pageController.RegisterHiddenField("DELETE_ERROR_MSG", deleteWarning);
            pageController.Write("</form>");
            pageController.Write("<script>");
            // Submits right away, so the user does not stay on this intermediate page.
            pageController.Write("document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");

        }
        #endregion
    }
}
