/*
 * Writes the top of the process participants admin page: a script, the body tag, a breadcrumb and
 * title built from the folder and process named in the request, the tab strip, the option links
 * and several hidden-field forms that the page's links submit. Request parameters are read once
 * and passed on unchanged or shifted into those forms, so paging, filters, sorting and full-screen
 * state survive a postback. The folder name and the process name, version and status are loaded
 * through ProcessParticipantsManager, and a failure in either lookup is rethrown with a localized
 * message.
 */
using System;

using System.Collections;


using System.Data;

using System.Web;



using Selnotec.My.Data;

using Selnotec.Web.UI;



using Selnotec.Workflow.Processes.Design;

using Selnotec.My;

namespace Selnotec.Workflow.Web.UI.Administration

{
	public partial class ProcessParticipantPages

	{
		/// <summary>
		/// Must be called while the HTML head is still open, because it writes a script block and
		/// then closes the head itself before opening the body.
		/// </summary>
		private static void ShowHeader(PageController pageController, string pageMode, string wfgenCsrfToken)
		{
			string strProcessName;

			string strProcessFolderName;

			// Starts empty and stays empty when no process id is given, which later leaves the
			// Test option disabled.
			string processStatusId = string.Empty;

			DataSet dsProcessFolder = null;

			DataSet dsProcess = null;



			// Three paging levels: the current participant list page, the process list page and
			// the folder list page, each defaulting to 1.
			int nAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

			int nParentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);

			int nParent2Page = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);

			// -1 for the folder and process ids means the parameter was absent, and the matching
			// database lookup below is skipped.
			int nProcessFolderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);

			int nProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

			// Defaults to 1, so the title always gets a version suffix unless the request passes a
			// negative version.
			int nProcessVersion = pageController.GetInt32HttpParameter("VERSION", 1);

			string strView = pageController.GetHttpParameter("VIEW", string.Empty);

			string strSortBy = pageController.GetHttpParameter("SORTBY", "DISP_ORDER");

			string strOrder = pageController.GetHttpParameter("ORDER", "ASC");

			bool fullScreen = pageController.GetHttpParameter("FULL_SCREEN") == "Y";

			ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// Decides further down whether the Form tab is written.
			bool isProcessBuiltInForm = processParticipantsManager.IsProcessBuiltInForm(nProcessId);



			pageController.Write("<script type=\"text/javascript\">");

				// Defined before the FORM_REFRESH form is written at the end of this method; it
				// only looks the form up when called, so the order is harmless.
				pageController.Write("function refreshPage() {");

				pageController.Write("    document.getElementById('FORM_REFRESH').submit();");

				pageController.Write("}");

			pageController.Write("</script>");

			pageController.Write("</head>");

			// In LIST mode the page load refreshes the FORM_SELECTION form; in any other mode it
			// puts focus on the NAME field of FORM_SAVE.
			pageController.Write("<body  id=\"BodyProcessPages\" class=\"AdminPage\"" +(pageMode == "LIST"?" onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"":" onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");



			// Breadcrumb entries: index 0 and 1 are label/JavaScript pairs for the folder list and
			// process list, and index 2 is a plain string with the process title.
			ArrayList arrLocator = new ArrayList() { new string[] {pageController.GetLabel("LocatorFolders"),"javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME';document.getElementById('FORM_FILTER').submit();}"} };

			if (nProcessFolderId != -1)
			{
				try
				{
					FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();

					filterCriteriaCollection.Add(new FilterCriteria("ID_FOLDER", nProcessFolderId, ComparisonOperators.Equal));

					dsProcessFolder = processParticipantsManager.GetProcessFolders(new string[] { "NAME" }, filterCriteriaCollection);

					// A folder id with no matching row gives an empty name instead of an error.
					strProcessFolderName = dsProcessFolder.Tables[0].Rows.Count > 0 ? DataAccess.GetStringFieldValue(dsProcessFolder.Tables[0].Rows[0], "NAME", string.Empty) : string.Empty;

					// Disposed on success here and on failure in the catch; the null check there
					// covers a throw from GetProcessFolders before the data set was assigned.
					dsProcessFolder.Dispose();
				}
				catch (Exception ex)
				{
					dsProcessFolder?.Dispose();

					// The original exception is kept as the inner exception, so the real cause is
					// still logged behind the localized message.
					throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				}
			}

			else

			{
				strProcessFolderName = string.Empty;
			}

			// This link's script reuses FORM_FILTER and replaces its QUERY and SORTBY fields, so
			// it reaches the process list instead of the participant list.
			arrLocator.Add(new string[] { strProcessFolderName, "javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME, VERSION';document.getElementById('FORM_FILTER').submit();}" });

			if (nProcessId != -1)
			{
				try
				{
					dsProcess = processParticipantsManager.GetProcess(nProcessId);

					if (dsProcess.Tables[0].Rows.Count > 0)
					{
						strProcessName = DataAccess.GetStringFieldValue(dsProcess.Tables[0].Rows[0], "NAME", string.Empty);
						// The name comes from the first table and the status from the table named
						// WFPROCESS; the status is later compared with "TEST" to enable the Test
						// option.
						processStatusId = DataAccess.GetStringFieldValue(dsProcess.Tables["WFPROCESS"].Rows[0], "ID_PROCESS_STATUS");
					}
					else

					{
						strProcessName = string.Empty;
						processStatusId = string.Empty;
					}

					dsProcess.Dispose();
				}
				catch (Exception ex)
				{
					dsProcess?.Dispose();

					throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				}
			}

			else

			{
				strProcessName = string.Empty;
			}

			if (nProcessVersion > -1)
			{
				// For example, a process named "Expense" at version 3 becomes "Expense v3"; with
				// no process id the title is just " v1".
				strProcessName = string.Concat(new object[] { strProcessName, " v", nProcessVersion });
			}
			arrLocator.Add(strProcessName);


			// Form processes folder list.

			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

			// Posting this form opens the folder list and carries the folder-level filter over.
			pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");

			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));

			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));

			pageController.Write("</form>");



			// Form processes list.

			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

			pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");

			// The page numbers move up one level: the process list gets back its own page as
			// ABSOLUTE_PAGE and the folder list page as PARENT_PAGE.
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", nParentPage);

			pageController.RegisterHiddenField("PARENT_PAGE", nParent2Page);

			pageController.RegisterHiddenField("ID_FOLDER", nProcessFolderId);

			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));

			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));

			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));

			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));

			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));

			pageController.Write("</form>");



			pageController.Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");



			// Locator.

			if (arrLocator.Count != 1)
			{
				// In full-screen mode the breadcrumb and title rows are written hidden instead of
				// left out, so the client-side toggle can show them again.
				pageController.Write("<tr class=\"Row\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");



				pageController.Write("<td class=\"Locator\">", false);

				// The folder name comes from the database and is HTML-encoded before it goes into
				// the link.
				pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\">" + HttpUtility.HtmlEncode(strProcessFolderName) + "</a>", false);

				pageController.Write("</td>");



				pageController.Write("</tr>");

			}



			// Title.

			pageController.Write("<tr class=\"RowTitle\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");



			// Reads entry 2 of the breadcrumb, the process name with its version suffix, and
			// HTML-encodes it.
			pageController.Write("<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + HttpUtility.HtmlEncode(Convert.ToString(arrLocator[2])) + "</span></td>");

			

			pageController.Write("</tr>");



			// Tabs and options.

			pageController.Write("<tr class=\"Row\">");



			pageController.Write("<td class=\"CellTabs\" colspan=\"2\">");

			pageController.Write("<table class=\"TableTabs DynamicHeight\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

			pageController.Write("<tr class=\"Row\">");

			pageController.Write("<td class=\"CellTab\">", false);

			pageController.Write("<ul class=\"Tab\" id='Tab'>", false);

			// Tab : Information.

			pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DEFINITION_FORM';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuInformation") + "</a></li>", false);

			// Tab : Participants.

			pageController.Write("<li class=\"selected\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_PARTICIPANT_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuParticipant") + "</a></li>", false);

			// Tab : Data.

			pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DATA_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuData") + "</a></li>", false);

			// Tab : Form.

			if (isProcessBuiltInForm)

			{

				// Written only for processes that IsProcessBuiltInForm reports as using the
				// built-in form.
				pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuForm") + "</a></li>", false);

			}

			// Tab : Activity.

			pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuActivity") + "</a></li>", false);

			pageController.Write("</ul></td>");



			// Option : Full screen.

			pageController.Write("<td class=\"CellOptions\">", false);

			// The fullscreen attribute records the current state, and both labels are passed to
			// toggleFullScreenParticipants in the form produced by FormatUnicodeStringToHexa, not
			// as raw text, so the link can switch its caption on the client.
			pageController.Write("<a class=\"Link\" id=\"BTN_FULL_SCREEN\" fullscreen=\"" + (fullScreen ? "on" : "off") + "\" href=\"#\" onclick=\"javascript:{toggleFullScreenParticipants($(this), '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuExitFullScreen")) + "', '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuFullScreen")) + "');}\">" + (fullScreen ? pageController.GetLabel("ProcessMenuExitFullScreen") : pageController.GetLabel("ProcessMenuFullScreen")) + "</a>", false);



			// Option : Reporting.

			pageController.Write("<a class=\"Link\" href=\"javascript:{report();}\">" + pageController.GetLabel("ProcessMenuReport") + "</a>", false);



			// Option : Test.

			if (processStatusId != "TEST")

			{

				pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);

			}

			else if (pageController.CurrentUserIdentity.IsMemberOfProcessRequester(nProcessId))

			{

				pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_TEST').submit();}\">" + pageController.GetLabel("ProcessMenuTest") + "</a>", false);

			}

			else

			{

				pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);

			}

			pageController.Write("</td>");



			pageController.Write("</tr>");

			pageController.Write("</table>");

			pageController.Write("</td>");



			pageController.Write("</tr>");



			pageController.Write("</table>");



			// Form participants list filter.

			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

			// The participant list's state form; its fields carry sorting, paging, the ids,
			// filters, version, full-screen state and the CSRF token so a resubmit keeps the
			// current view.
			pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_LIST");

			pageController.RegisterHiddenField("SORTBY", strSortBy);

			pageController.RegisterHiddenField("ORDER", strOrder);

			pageController.RegisterHiddenField("ABSOLUTE_PAGE", nAbsolutePage);

			pageController.RegisterHiddenField("PARENT_PAGE", nParentPage);

			pageController.RegisterHiddenField("PARENT2_PAGE", nParent2Page);

			pageController.RegisterHiddenField("ID_FOLDER", nProcessFolderId);

			pageController.RegisterHiddenField("ID_PROCESS", nProcessId);

			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));

			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));

			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));

			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));

			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));

			pageController.RegisterHiddenField("VERSION", nProcessVersion);

			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));

			// The token passed in by the caller goes into every form that posts back to the
			// participant list.
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);

			pageController.Write("</form>");



			// Form participants refresh.

			pageController.Write("<form style=\"margin:0px\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

			// Submitted by refreshPage(); unlike FORM_FILTER it also keeps VIEW, so a refresh
			// reloads the same view with the same sorting.
			pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_LIST");

			pageController.RegisterHiddenField("ID_FOLDER", nProcessFolderId);

			pageController.RegisterHiddenField("ID_PROCESS", nProcessId);

			pageController.RegisterHiddenField("ABSOLUTE_PAGE", nAbsolutePage);

			pageController.RegisterHiddenField("PARENT_PAGE", nParentPage);

			pageController.RegisterHiddenField("PARENT2_PAGE", nParent2Page);

			pageController.RegisterHiddenField("VERSION", nProcessVersion);

			pageController.RegisterHiddenField("VIEW", strView);

			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));

			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));

			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));

			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));

			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));

			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));

			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);

			pageController.RegisterHiddenField("SORTBY", strSortBy);

			pageController.RegisterHiddenField("ORDER", strOrder);

			pageController.Write("</form>");

		}

	}



}
