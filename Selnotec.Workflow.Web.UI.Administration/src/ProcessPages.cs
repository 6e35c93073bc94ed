/*
 * Renders the administration page that lists the processes of one folder, with filtering, sorting,
 * paging and multiple deletion. ShowList first reads and normalizes the request parameters and
 * builds one set of filter criteria that feeds both the process count and the page query. It then
 * loads the folder name and the current page of rows, and only after that writes any HTML, so a
 * failure produces just an error message. The page holds three forms: FORM_FOLDERS leads back to
 * the folder list, FORM_FILTER is re-posted by the generated script functions after they set its
 * hidden fields, and FORM_SELECTION posts the deletion. WriteSortHeader builds each sortable
 * column header.
 */
using System;
using System.Data;
using System.Net;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// The process list of a process folder (PROCESS_LIST).
	/// </summary>
	public class ProcessPages
	{
		/// <summary>
		/// Lists the processes of the folder ID_FOLDER, filtered on PROCESS_FILTER_FIELD /
		/// PROCESS_FILTER_VALUE and FILTER_STATUS, a page of AdministrationListPageSize rows at a
		/// time. Administrators see every folder, process folder managers the folders they manage.
		/// </summary>
		public static void ShowList(PageController pageController)
		{
			// Defaults to -1 when the request carries no ID_FOLDER value; the folder lookup inside
			// the try block then decides whether the page can be shown.
			int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			// Page of the folder list to return to; it becomes that list's ABSOLUTE_PAGE in
			// FORM_FOLDERS and is carried along as PARENT_PAGE in FORM_FILTER so it survives every
			// re-post.
			int parentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);
			string sortBy = pageController.GetHttpParameter("SORTBY", "NAME");
			// Any value other than exactly "DESC" becomes "ASC", so order only ever holds these
			// two strings, which WriteSortHeader relies on.
			string order = pageController.GetHttpParameter("ORDER", "ASC") == "DESC" ? "DESC" : "ASC";
			string filterField = pageController.GetHttpParameter("PROCESS_FILTER_FIELD", "NAME");
			string filterValue = pageController.GetHttpParameter("PROCESS_FILTER_VALUE", string.Empty, true);
			string filterStatus = pageController.GetHttpParameter("FILTER_STATUS", string.Empty);
			// The same token is registered in both forms that post changes, FORM_FILTER and
			// FORM_SELECTION.
			string csrfToken = pageController.GetDalviVioCsrfToken(true);

			// Only the listed columns are searched or sorted on
			if (filterField != "NAME" && filterField != "DESCRIPTION")
			{
				// filterField is later concatenated into the UPPER(...) column expression, so it
				// is kept to the two listed columns; any other value falls back to NAME.
				filterField = "NAME";
			}
			if (sortBy != "NAME" && sortBy != "DESCRIPTION" && sortBy != "VERSION" && sortBy != "ID_PROCESS_STATUS")
			{
				// Example: SORTBY=CREATED is not in the list and becomes NAME.
				sortBy = "NAME";
			}

			ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			ProcessesManager processesManager = new ProcessesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			string folderName;
			int processesNumber;
			DataSet dsProcesses;

			// One collection is shared by CountProcesses and GetProcesses, so the counter, the
			// page count and the rows shown agree.
			FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
			filterCriteria.Add(new FilterCriteria("ID_FOLDER", folderId, ComparisonOperators.Equal));
			if (!String.IsNullOrEmpty(filterValue))
			{
				// Both the value and the column are upper-cased, so a search for "inv" is compared
				// as "INV" against UPPER(NAME), matching regardless of case.
				filterCriteria.Add(new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.Like));
			}
			if (!String.IsNullOrEmpty(filterStatus))
			{
				filterCriteria.Add(new FilterCriteria("ID_PROCESS_STATUS", filterStatus, ComparisonOperators.Equal));
			}

			try
			{
				// Refuses folders the user does not manage
				DataSet dsFolder = processFoldersManager.GetProcessFolder(folderId, new string[] { "NAME" }, pageController.CurrentUserIdentity);
				// Takes the first row of the returned table as the folder.
				folderName = DataAccess.GetStringFieldValue(dsFolder.Tables[0].Rows[0], "NAME");
				processesNumber = processesManager.CountProcesses(filterCriteria);
				// Sort keys in order: the chosen column, then NAME as a tie-breaker unless NAME is
				// already first, then VERSION. Example: ID_PROCESS_STATUS DESC gives status DESC,
				// NAME ASC, VERSION ASC, so the versions of one process stay grouped in ascending
				// order.
				KeyedList sortColumns = new KeyedList();
				sortColumns.Add(sortBy, order);
				if (sortBy != "NAME")
				{
					sortColumns.Add("NAME", "ASC");
				}
				sortColumns.Add("VERSION", "ASC");
				dsProcesses = processesManager.GetProcesses(absolutePage, pageController.AdministrationListPageSize,
					new string[] { "ID_PROCESS", "NAME", "DESCRIPTION", "VERSION", "ID_PROCESS_STATUS" }, sortColumns, filterCriteria, false);
			}
			catch (UnauthorizedAccessException)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}
			catch (ArgumentException)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
				return;
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}

			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessPageTitle"), false, false, false, "HTML 5", true, true, true, "");
			pageController.Write("<script type=\"text/javascript\">");
			// openProcess switches FORM_FILTER's QUERY to PROCESS_DEFINITION_FORM, so the same
			// form opens a definition; the New button calls it with (-1, -1).
			pageController.Write("function openProcess(id, version) {");
			pageController.Write("  var f = document.getElementById('FORM_FILTER');");
			pageController.Write("  f.QUERY.value = 'PROCESS_DEFINITION_FORM'; f.ID_PROCESS.value = id; f.VERSION.value = version; f.submit();");
			pageController.Write("}");
			// sortList leaves ABSOLUTE_PAGE at its registered value of 1, so changing the sort
			// returns to the first page.
			pageController.Write("function sortList(sortBy, order) {");
			pageController.Write("  var f = document.getElementById('FORM_FILTER'); f.SORTBY.value = sortBy; f.ORDER.value = order; f.submit();");
			pageController.Write("}");
			pageController.Write("function goToPage(page) {");
			pageController.Write("  var f = document.getElementById('FORM_FILTER'); f.ABSOLUTE_PAGE.value = page; f.submit();");
			pageController.Write("}");
			pageController.Write("function deleteSelectedProcesses() {");
			pageController.Write("  var f = document.getElementById('FORM_SELECTION');");
			// The confirmation label passes through FormatUnicodeStringToHexa before it is placed
			// inside the JavaScript string literal.
			pageController.Write("  if (confirm('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "')) f.submit();");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");
			pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\">");

			// Locator: folders > folder
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", parentPage);
			// FILTER_FIELD and FILTER_VALUE belong to the folder list and are forwarded unchanged.
			// They are distinct from PROCESS_FILTER_FIELD and PROCESS_FILTER_VALUE, so the folder
			// list gets its own filter back.
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.Write("</form>");
			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"Row\"><td class=\"Locator\">", false);
			pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_FOLDERS').submit();\">" + pageController.GetLabel("LocatorFolders") + "</a> &gt; ", false);
			pageController.Write("</td></tr><tr class=\"Row\"><td class=\"Title\"><span class=\"Title\">" + WebUtility.HtmlEncode(folderName) + "</span> <span class=\"SubTitle\">" + pageController.GetLabel("ProcessHeaderTitleProcessList") + "</span></td></tr></table>");

			// Filter form: every link and button of the page posts it back
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", -1);
			pageController.RegisterHiddenField("VERSION", -1);
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			// A plain submit of the filter therefore restarts at page 1; goToPage overwrites this
			// field before submitting.
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", 1);
			pageController.RegisterHiddenField("PARENT_PAGE", parentPage);
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr class=\"Row\">");
			pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"openProcess(-1, -1);\" value=\"" + pageController.GetLabel("ProcessMenuNewProcess") + "\"/></td>");
			// Refresh re-posts the current page number with the current filter and sort.
			pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"goToPage(" + absolutePage + ");\" value=\"" + pageController.GetLabel("ProcessMenuRefreshProcessesList") + "\"/></td>");
			// The delete button appears only when the filter finds at least one process.
			if (processesNumber > 0)
			{
				pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"deleteSelectedProcesses();\" value=\"" + pageController.GetLabel("ProcessListHeaderDelete") + "\"/></td>");
			}
			pageController.Write("<td class=\"Item\"><select class=\"Select\" name=\"PROCESS_FILTER_FIELD\">");
			pageController.Write("<option value=\"NAME\"" + (filterField == "NAME" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ProcessListBodyCellHeaderName") + "</option>");
			pageController.Write("<option value=\"DESCRIPTION\"" + (filterField == "DESCRIPTION" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("ProcessListBodyCellHeaderDescription") + "</option>");
			// The filter value is HTML-encoded so that quotes typed by the user do not break the
			// attribute.
			pageController.Write("</select> <input type=\"text\" class=\"TextBox\" name=\"PROCESS_FILTER_VALUE\" value=\"" + WebUtility.HtmlEncode(filterValue ?? string.Empty) + "\"/>");
			pageController.Write(" <select class=\"Select\" name=\"FILTER_STATUS\"><option value=\"\"></option>");
			// The status choices are a fixed list of four codes. Each label key is built by
			// appending the code, the same way the row cells build theirs.
			foreach (string status in new string[] { "DEV", "TEST", "ACTIVE", "ARCHIVE" })
			{
				pageController.Write("<option value=\"" + status + "\"" + (filterStatus == status ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_" + status) + "</option>");
			}
			pageController.Write("</select> <input type=\"submit\" class=\"Button\" value=\"" + pageController.GetLabel("ProcessListHeaderOk") + "\"/></td>");
			pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("ProcessListHeaderProcessesFound", processesNumber) + "</span></td>");
			pageController.Write("</tr></table>");
			pageController.Write("</form>");

			// Rows; the selection form posts the multiple deletion to PROCESS_DEFINITION_SAVE
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_DEFINITION_SAVE");
			pageController.RegisterHiddenField("MULTI_DEL_REQUEST", "Y");
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", -1);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
			pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
			pageController.Write("<th class=\"CellHeaderCheckBox\"></th>");
			WriteSortHeader(pageController, "NAME", "ProcessListBodyCellHeaderName", sortBy, order);
			WriteSortHeader(pageController, "VERSION", "ProcessDefinitionFormBodyVersionField", sortBy, order);
			WriteSortHeader(pageController, "DESCRIPTION", "ProcessListBodyCellHeaderDescription", sortBy, order);
			WriteSortHeader(pageController, "ID_PROCESS_STATUS", "ProcessListBodyCellHeaderStatus", sortBy, order);
			pageController.Write("</tr>");
			// Starts false, so the first row gets the RowOdd class and the classes then alternate.
			bool oddEven = false;
			foreach (DataRow row in dsProcesses.Tables[0].Rows)
			{
				int processId = DataAccess.GetInt32FieldValue(row, "ID_PROCESS", -1);
				int version = DataAccess.GetInt32FieldValue(row, "VERSION", 1);
				string status = DataAccess.GetStringFieldValue(row, "ID_PROCESS_STATUS", string.Empty);
				pageController.Write("<tr class=\"" + (oddEven ? "RowEven" : "RowOdd") + "\">");
				// ACTIVE processes get a disabled checkbox, and browsers do not submit disabled
				// controls, so these processes cannot be part of the multiple deletion. Each
				// checked box posts its process ID under the repeated SELECTION name.
				pageController.Write("<td class=\"CellCheckBox\"><input type=\"checkbox\" name=\"SELECTION\" value=\"" + processId + "\"" + (status == "ACTIVE" ? " disabled=\"disabled\"" : "") + "/></td>");
				// Both the ID and the version go to openProcess, so the link opens that exact
				// version of the definition.
				pageController.Write("<td class=\"Cell\"><a class=\"Link\" href=\"javascript:openProcess(" + processId + "," + version + ");\">" + WebUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "NAME", string.Empty)) + "</a></td>");
				pageController.Write("<td class=\"Cell Numeric\">" + version + "</td>");
				pageController.Write("<td class=\"Cell\">" + WebUtility.HtmlEncode(DataAccess.GetStringFieldValue(row, "DESCRIPTION", string.Empty)) + "</td>");
				pageController.Write("<td class=\"Cell\">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_" + status) + "</td>");
				pageController.Write("</tr>");
				oddEven = !oddEven;
			}
			pageController.Write("</table>");
			pageController.Write("</form>");
			// The DataSet is released once every row has been written.
			dsProcesses.Dispose();

			// Pages
			int pageCount = (int)Math.Ceiling((double)processesNumber / pageController.AdministrationListPageSize);
			// No paging block is written when everything fits on one page.
			if (pageCount > 1)
			{
				pageController.Write("<div class=\"Paging\">");
				for (int p = 1; p <= pageCount; p++)
				{
					// The current page is written as plain text and every other page as a goToPage
					// link.
					pageController.Write(p == absolutePage ? "<span class=\"Label\">" + p + "</span> " : "<a class=\"Link\" href=\"javascript:goToPage(" + p + ");\">" + p + "</a> ", false);
				}
				pageController.Write("</div>");
			}

			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Writes one clickable column header. Clicking the column that is currently sorted
		/// ascending requests DESC; every other case requests ASC. Example: with NAME ASC active,
		/// the NAME header asks for DESC and the VERSION header asks for ASC.
		/// </summary>
		private static void WriteSortHeader(PageController pageController, string column, string labelKey, string sortBy, string order)
		{
			string nextOrder = (column == sortBy && order == "ASC") ? "DESC" : "ASC";
			pageController.Write("<th class=\"CellHeader\"><a class=\"Link\" href=\"javascript:sortList('" + column + "','" + nextOrder + "');\">" + pageController.GetLabel(labelKey) + "</a></th>");
		}
	}
}
