/*
 * Writes the shared top of the process data pages and the hidden forms that later clicks post back
 * to the same script. ShowHeader reads paging, folder, process and version parameters from the
 * request, then looks up the folder name, the process name and the process status. It writes the
 * locator, the title and the tabs, and enables the test link only for a process in TEST status
 * whose requester group includes the user. Each tab submits FORM_REDIRECT after setting its QUERY
 * field, and RegisterProcessFields gives the redirect, filter and refresh forms the same
 * carried-over request state.
 */
using System;
using System.Data;
using System.Web;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessDataPages
	{
		/// <summary>
		/// Ends the head and writes the header of the process data pages: the locator (folders,
		/// folder, process and version), the process tabs with Data selected, the report and test
		/// links, and the FORM_FILTER, FORM_REDIRECT, FORM_REFRESH and FORM_TEST forms the pages
		/// post. Sets processStatusId.
		/// </summary>
		private static void ShowHeader(PageController pageController, string pageMode)
		{
			// The three page numbers form a stack for going back up: this page, the list above it
			// and the list above that. Each defaults to 1 when the parameter is absent.
			int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			int parentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);
			int parent2Page = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);
			// -1 means no folder or process was posted. The matching lookup below is then skipped,
			// and its name stays empty.
			int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int version = pageController.GetInt32HttpParameter("VERSION", 1);
			bool fullScreen = pageController.GetHttpParameter("FULL_SCREEN") == "Y";
			string folderName = string.Empty;
			string processName = string.Empty;

			ProcessParticipantsManager processManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			try
			{
				if (folderId != -1)
				{
					FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
					filterCriteriaCollection.Add(new FilterCriteria("ID_FOLDER", folderId, ComparisonOperators.Equal));
					using (DataSet dsFolder = processManager.GetProcessFolders(new string[] { "NAME" }, filterCriteriaCollection))
					{
						// With no matching folder row the name stays empty, so the folder link in
						// the locator is written with empty text.
						folderName = dsFolder.Tables[0].Rows.Count > 0 ? DataAccess.GetStringFieldValue(dsFolder.Tables[0].Rows[0], "NAME", string.Empty) : string.Empty;
					}
				}
				// Reset before the lookup so a missing process or a failed query cannot leave a
				// status from earlier. An empty status keeps the test link disabled.
				processStatusId = string.Empty;
				if (processId != -1)
				{
					using (DataSet dsProcess = processManager.GetProcess(processId))
					{
						if (dsProcess.Tables[0].Rows.Count > 0)
						{
							processName = DataAccess.GetStringFieldValue(dsProcess.Tables[0].Rows[0], "NAME", string.Empty);
							processStatusId = DataAccess.GetStringFieldValue(dsProcess.Tables[0].Rows[0], "ID_PROCESS_STATUS", string.Empty);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any lookup failure becomes a generic, localized error. The original exception is
				// kept as the inner exception.
				throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
			}

			pageController.Write("</head>");
			// Only in LIST mode does the body's onload call formRefresh on the FORM_SELECTION
			// element.
			pageController.Write("<body id=\"BodyProcessPages\" class=\"AdminPage\"" + (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : string.Empty) + ">");

			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.Write("</form>");
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");
			// Going up one level shifts the page stack by one. For example, ABSOLUTE_PAGE=2,
			// PARENT_PAGE=5 and PARENT2_PAGE=1 reopen the process list at page 5, with 1 as its
			// own parent page.
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", parentPage);
			pageController.RegisterHiddenField("PARENT_PAGE", parent2Page);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.Write("</form>");

			// Locator and title
			pageController.Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");
			// Full-screen mode hides the locator row with CSS but still writes it.
			pageController.Write("<tr class=\"Row\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + "><td class=\"Locator\">", false);
			pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_FOLDERS').submit();\">" + pageController.GetLabel("LocatorFolders") + "</a> &gt; ", false);
			pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\">" + HttpUtility.HtmlEncode(folderName) + "</a>", false);
			pageController.Write("</td></tr>");
			// The version suffix is shown unless VERSION is below 0. VERSION=3 gives "Name v3",
			// and a missing VERSION defaults to 1 and gives "Name v1".
			pageController.Write("<tr class=\"Row\"><td class=\"Title\"><span class=\"Title\">" + HttpUtility.HtmlEncode(processName) + (version > -1 ? " v" + version : string.Empty) + "</span></td></tr>");

			// Tabs
			pageController.Write("<tr class=\"Row\"><td><table class=\"Tabs\" cellspacing=\"0\" cellpadding=\"0\"><tr><td class=\"CellTabs\"><ul>", false);
			WriteTab(pageController, "PROCESS_DEFINITION_FORM", "ProcessMenuInformation", false);
			WriteTab(pageController, "PROCESS_PARTICIPANT_LIST", "ProcessMenuParticipant", false);
			// Data is the only tab written as selected, because these are the data pages.
			WriteTab(pageController, "PROCESS_DATA_LIST", "ProcessMenuData", true);
			// The form design tab is left out for processes that use the built-in form.
			if (!processManager.IsProcessBuiltInForm(processId))
			{
				WriteTab(pageController, "PROCESS_FORM_DESIGN", "ProcessMenuForm", false);
			}
			WriteTab(pageController, "PROCESS_WORKFLOW_LIST", "ProcessMenuActivity", false);
			pageController.Write("</ul></td>");
			pageController.Write("<td class=\"CellOptions\">", false);
			pageController.Write("<a class=\"Link\" href=\"javascript:{report();}\">" + pageController.GetLabel("ProcessMenuReport") + "</a>", false);
			// Both checks must pass for a live test link. Otherwise the label is written as a
			// disabled span with no action.
			if (processStatusId == "TEST" && pageController.CurrentUserIdentity.IsMemberOfProcessRequester(processId))
			{
				pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_TEST').submit();}\">" + pageController.GetLabel("ProcessMenuTest") + "</a>", false);
			}
			else
			{
				pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
			}
			pageController.Write("</td></tr></table></td></tr>");
			pageController.Write("</table>");

			pageController.Write("<script type=\"text/javascript\">");
			// The report opens in the named window WFG_PROCESS_REPORT, so repeated clicks reuse
			// the same window instead of opening new ones.
			pageController.Write("function report() { window.open('" + pageController.ScriptPath + "?QUERY=PROCESS_REPORT_LIST&ID_PROCESS=" + processId + "', 'WFG_PROCESS_REPORT'); }");
			pageController.Write("function refreshPage() { document.getElementById('FORM_REFRESH').submit(); }");
			pageController.Write("</script>");

			// Forms the tabs, the lists and the test link post
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			// This form's QUERY is only a default. WriteTab's links overwrite it with the target
			// page's query before they submit.
			RegisterProcessFields(pageController, "PROCESS_DATA_LIST", absolutePage, parentPage, parent2Page, folderId, processId, version);
			pageController.Write("</form>");
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			RegisterProcessFields(pageController, "PROCESS_DATA_LIST", absolutePage, parentPage, parent2Page, folderId, processId, version);
			// With no sort in the request, the list sorts by DISP_ORDER ascending.
			pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY", "DISP_ORDER"));
			pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDER", "ASC"));
			pageController.Write("</form>");
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			RegisterProcessFields(pageController, "PROCESS_DATA_LIST", absolutePage, parentPage, parent2Page, folderId, processId, version);
			pageController.Write("</form>");
			// The test form posts to the non-admin script. The lowercased path has
			// "/admin/show.aspx" replaced, so "/Wf/Admin/Show.aspx" becomes "/wf/show.aspx". A
			// path without that segment is only lowercased, and the target="_blank" attribute
			// opens the result in a new tab.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_TEST\" action=\"" + pageController.ScriptPath.ToLower().Replace("/admin/show.aspx", "/show.aspx") + "\" method=\"post\" target=\"_blank\">", false);
			pageController.RegisterHiddenField("QUERY", "START");
			pageController.RegisterHiddenField("P", processId);
			pageController.Write("</form>");
		}

		/// <summary>
		/// The link looks up FORM_REDIRECT only when clicked. It works even though the tabs are
		/// written before that form appears in the page.
		/// </summary>
		private static void WriteTab(PageController pageController, string query, string labelKey, bool selected)
		{
			pageController.Write("<li" + (selected ? " class=\"selected\"" : string.Empty) + "><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='" + query + "';document.getElementById('FORM_REDIRECT').submit();}\">"
				+ pageController.GetLabel(labelKey) + "</a></li>", false);
		}

		/// <summary>
		/// Carries the navigation and filter state from the current request to the next page. The
		/// posted FULL_SCREEN value is passed through unchanged, so full-screen mode survives tab
		/// changes, filtering and refreshes.
		/// </summary>
		private static void RegisterProcessFields(PageController pageController, string query, int absolutePage, int parentPage, int parent2Page, int folderId, int processId, int version)
		{
			pageController.RegisterHiddenField("QUERY", query);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			pageController.RegisterHiddenField("PARENT_PAGE", parentPage);
			pageController.RegisterHiddenField("PARENT2_PAGE", parent2Page);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW"));
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
		}
	}
}
