/*
 * Renders the top of a process's workflow administration page and, in graph view, the canvas area
 * below it. ShowHeader closes the head, opens the body with a mode-dependent onload script, and
 * looks up the folder and process names through ProcessDataManager to build the locator and title.
 * It then emits two navigation forms that carry the current filter parameters back to the folder
 * and process lists. After that it writes the tab bar, the graph/list view switches, and the
 * full-screen, report and test links. ShowGraphMode writes a div holding an iframe for the HTML5
 * workflow frame, with scripts that size the div to the window.
 */
#region Using directives
using System;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using Selnotec.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using System.Collections;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using System.Web.UI;
#endregion

namespace Selnotec.Workflow.Web.UI.Administration {

	/// <summary>
	/// <p>Provides methods to handle web pages</p>
	/// </summary>
	public partial class ProcessWorkflowPages {

        /// <summary>
		/// <p>For a process, shows the header of the page</p>
		/// </summary>
		/// <param name="processId"></param>
        /// <param name="processVersion"></param>
        private static void ShowHeader(PageController pageController, string pageMode, int processId, int folderId, int processVersion) {
			// Both names are assigned on every branch below before the locator and title use them.
			string folderName, processName;

            DataSet dataSet = null;
			// Page numbers of the lists the user came from, defaulting to 1; FORM_PROCESS re-posts
			// them one level up, so parentPage becomes ABSOLUTE_PAGE and parent2Page becomes
			// PARENT_PAGE.
			int parentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1),
				parent2Page = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);
			// Decides which of the graph/list switch links is marked selected; without a VIEW
			// parameter the controller's default process view is used.
			string view = pageController.GetHttpParameter("VIEW", pageController.AdministrationDefaultProcessView);
            // Only the exact value "Y" enables full screen, which hides the locator and title rows
            // and sets the initial label and state of the full-screen button.
            bool fullScreen = pageController.GetHttpParameter("FULL_SCREEN") == "Y";

            ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Controls whether the Form tab appears in the tab bar.
            bool isBuiltInForm = processDataManager.IsProcessBuiltInForm(processId);

            // The caller must already have written the head contents, because the head is closed
            // here.
            pageController.Write("</head>");
			// In LIST mode the onload refreshes FORM_SELECTION; in any other mode it focuses the
			// NAME field of FORM_SAVE.
			pageController.Write("<body id=\"BodyProcessPages\" class=\"AdminPage NoMargin\""
				+ (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");

			// The first two locator entries are string arrays of label and navigation script; the
			// last entry, added below, is a plain string holding the title.
			ArrayList locator = new ArrayList
			{
				new string[] { pageController.GetLabel("LocatorFolders"), "javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME';document.getElementById('FORM_FILTER').submit();}" }
			};
            // A folderId of -1 means no folder, which leaves the folder name empty.
            if (folderId != -1) {
                try
                {
                    FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
                    // Filters on the folder ID and requests only the NAME column; when no row
                    // matches, the name falls back to an empty string.
                    filterCriteria.Add(new FilterCriteria("ID_FOLDER", folderId, ComparisonOperators.Equal));
                    dataSet = processDataManager.GetProcessFolders(new string[] { "NAME" }, filterCriteria);
                    folderName = dataSet.Tables["WFFOLDER"].Rows.Count > 0
                                    ? DataAccess.GetStringFieldValue(dataSet.Tables["WFFOLDER"].Rows[0], "NAME", string.Empty)
                                    : string.Empty;
                    // The DataSet is disposed on success here, and in the catch block only if it
                    // was assigned.
                    dataSet.Dispose();
                }
                catch (Exception exception)
                {
                    if (dataSet != null) dataSet.Dispose();
                    // The original exception is wrapped as the inner exception under a localized
                    // generic message.
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                }
            }
            else {
                folderName = string.Empty;
            }
			// The folder entry is added even when the folder name is empty.
			locator.Add(new string[] { folderName, "javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME, VERSION';document.getElementById('FORM_FILTER').submit();}" });
            if (processId != -1)
            {
                try
                {
                    // Requests NAME and ID_PROCESS_STATUS; the status later decides whether the
                    // Test link is active.
                    dataSet = processDataManager.GetProcess(processId, new string[] { "NAME", "ID_PROCESS_STATUS" }, false);
                    if (dataSet.Tables["WFPROCESS"].Rows.Count > 0) {
                        processName = DataAccess.GetStringFieldValue(dataSet.Tables["WFPROCESS"].Rows[0], "NAME", string.Empty);
                        // The status is read as a string so it can be compared with "TEST" further
                        // down.
                        processStatusId = DataAccess.GetStringFieldValue(dataSet.Tables["WFPROCESS"].Rows[0], "ID_PROCESS_STATUS", string.Empty);
                    }
                    else {
                        // When the process row is missing, both values become empty, so the Test
                        // link is rendered disabled.
                        processName = string.Empty;
                        processStatusId = string.Empty;
                    }
                    dataSet.Dispose();
                }
                catch (Exception exception)
                {
                    if (dataSet != null) dataSet.Dispose();
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                }
            }
            else {
                processName = string.Empty;
            }
            // Handle version
            if (processVersion > -1)
            {
                // A version is appended to the displayed name; for example, process "Leave" with
                // processVersion 3 shows "Leave v3", while -1 leaves the name unchanged.
                processName += " v" + processVersion;
            }
            // The entry is stored as a plain string so the title cell can read it back with "as
            // string".
            locator.Add(processName);

			// Hidden fields for returning to the folder list, preserving the folder and process
			// filter values from the current request.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.Write("</form>");

			// Hidden fields for returning to this folder's process list, carrying the folder ID,
			// the page positions and the same filters; the locator link submits this form.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", parentPage);
			pageController.RegisterHiddenField("PARENT_PAGE", parent2Page);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.Write("</form>");

			pageController.Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");
			// By this point the locator holds the folders entry, the folder entry and the title,
			// so this row is written with a link to the folder's process list.
			if (locator.Count != 1) {
				pageController.Write("<tr class=\"Row\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");
				pageController.Write("<td class=\"Locator\">", false);
				// The folder name comes from the database and is HTML-encoded before it is written
				// into the link.
				pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\">" + HttpUtility.HtmlEncode(folderName) + "</a>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}
			pageController.Write("<tr class=\"RowTitle\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");
			// The last locator entry is the process name with its optional version, HTML-encoded
			// for the title span.
			pageController.Write("<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + HttpUtility.HtmlEncode(locator[locator.Count - 1] as string) + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellTabs\" colspan=\"2\">");
			pageController.Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellTab\">", false);
			pageController.Write("<ul class=\"Tab\" id='Tab'>", false);
			pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DEFINITION_FORM';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuInformation") + "</a></li>", false);
			pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_PARTICIPANT_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuParticipant") + "</a></li>", false);
            pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DATA_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuData") + "</a></li>", false);
            // The Form design tab is offered only for processes flagged as built-in forms.
            if (isBuiltInForm) {
                pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuForm") + "</a></li>", false);
            }
            // The Activity tab is marked selected; its hidden asterisk span with id
            // ChangeWFDIndicator is for client scripts to reveal.
            pageController.Write("<li class=\"selected\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuActivity") + "<span class=\"ChangeWFDIndicator\" id=\"ChangeWFDIndicator\" style=\"display: none;\" >*</span></a></li>", false);
			pageController.Write("</td>");
			pageController.Write("<td class=\"CellOptions\">", false);
            // Besides switching VIEW to GRAPH, this link sets REFRESH_XPDL_INTO_DB to "Y"; the
            // list link does not set that field.
            pageController.Write("<a class=\"Link " + (view == "GRAPH" ? "LinkOptionSelectedSwitch" : "LinkOptionUnselectedSwitch") + "\" href=\"javascript:document.getElementById('FORM_REDIRECT').VIEW.value='GRAPH';document.getElementById('FORM_REDIRECT').REFRESH_XPDL_INTO_DB.value='Y';document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();\">", false);
			pageController.Write(pageController.GetLabel("ProcessWorkflowHeaderGraphical") + "</a>");
            pageController.Write("<a class=\"Link " + (view == "LIST" ? "LinkOptionSelectedSwitch" : "LinkOptionUnselectedSwitch") + "\" href=\"javascript:document.getElementById('FORM_REDIRECT').VIEW.value='LIST';document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();\">", false);
			pageController.Write(pageController.GetLabel("ProcessWorkflowHeaderList") + "</a>");
            // Both labels are passed through FormatUnicodeStringToHexa before being placed inside
            // single-quoted JavaScript arguments, so toggleFullScreenWorkflow can swap the button
            // text.
            pageController.Write("<a class=\"Link\" id=\"BTN_FULL_SCREEN\" fullscreen=\"" + (fullScreen ? "on" : "off") + "\" href=\"#\" onclick=\"javascript:{toggleFullScreenWorkflow($(this), '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuExitFullScreen")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuFullScreen")) + "');}\">" + (fullScreen ? pageController.GetLabel("ProcessMenuExitFullScreen") : pageController.GetLabel("ProcessMenuFullScreen")) + "</a>", false);
            pageController.Write("<a class=\"Link\" href=\"javascript:{report();}\">" + pageController.GetLabel("ProcessMenuReport") + "</a>", false);
            // The Test link is active only when the status is exactly "TEST" and the current user
            // belongs to the process's requesters; otherwise a disabled span is shown.
            if (processStatusId != "TEST") {
                pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
            }
            else if (pageController.CurrentUserIdentity.IsMemberOfProcessRequester(processId)) {
                pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_TEST').submit();}\">" + pageController.GetLabel("ProcessMenuTest") + "</a>", false);
            }
            else {
                pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }

        /// <summary>
        /// Writes the graph container for the given process ID; the ID is URL-encoded into the
        /// iframe query string.
        /// </summary>
        private static void ShowGraphMode(PageController pageController, string processId) {
            pageController.Write("<div id=\"GraphTable\" class=\"GraphTable\" height=\"84%\" width=\"100%\">");
            // Handle the height of the div elememt in the fullscreen view.
            pageController.Write("<script type=\"text/javascript\">");
            // Runs as soon as it is parsed, after the div opens, setting the height to window
            // height minus the div's top offset minus MarginBottom; for example, 900 - 120 - 20
            // gives 760 pixels.
            pageController.Write("    $(\"#GraphTable\").height($(window).height() - $(\"#GraphTable\").offset().top - " + MarginBottom.ToString() + ");");
            pageController.Write("</script>");
            // The iframe requests PROCESS_WORKFLOW_HTML5_FRAME from the same script, with
            // FORM_DESIGNER set to N.
            pageController.Write("<iframe frameborder=\"0\" name=\"WF_CANVAS\" class=\"FlashIFrame\" SCROLLING=\"no\" src=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_HTML5_FRAME&FORM_DESIGNER=N&ID_PROCESS=" + HttpUtility.UrlEncode(processId) + "\"></iframe>", false);
            pageController.Write("</div>");
            // Handle the height of the div element when the page loaded.
            pageController.Write("<script type=\"text/javascript\">");
            // Recomputes the height after load, when the final offset of the div is known.
            pageController.Write("  $(window).on('load', function() {");
            pageController.Write("    $(\"#GraphTable\").height($(window).height() - $(\"#GraphTable\").offset().top - " + MarginBottom.ToString() + ");");
            pageController.Write("  });");
            // Handle the height of the div element when the page is resized.
            pageController.Write("  $(window).resize(function() {");
            // The same height formula is applied on every window resize, so the canvas keeps
            // filling the remaining viewport.
            pageController.Write("    $(\"#GraphTable\").height($(window).height() - $(\"#GraphTable\").offset().top - " + MarginBottom.ToString() + ");");
            pageController.Write("  });");
            pageController.Write("</script>");
        }
    }
}
