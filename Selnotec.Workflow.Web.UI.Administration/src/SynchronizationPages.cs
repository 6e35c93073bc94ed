/*
 * Serves the administration pages for directory synchronization: a sortable list of the log files
 * in the configured log folder, deletion of checked files, a line-by-line view of one log, and a
 * manual synchronization run that streams its output into the response. Every public method first
 * requires an administrator and otherwise writes a security error and stops. The list page posts
 * FORM_FILTER to refresh, re-sort or open one log, and FORM_SELECTION to delete. SORTBY and ORDER
 * travel in hidden fields, so the sort survives each round trip. GetLogFolder supplies the one
 * folder that listing, deletion, reading and the synchronization run all use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using Selnotec.Directories.Synchronization;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Directory synchronization from the administration: the history of the synchronization log
	/// files, the actions one log holds, their deletion and a synchronization run now.
	/// </summary>
	public class SynchronizationPages
	{
		#region history

		/// <summary>
		/// Lists the synchronization log files ("yyyyMMdd_HHmmss_directory.log"), newest first
		/// unless SORTBY/ORDER say otherwise.
		/// </summary>
		public static void ShowListHistoryLogs(PageController pageController)
		{
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// Any SORTBY other than exactly "Name", including a missing one, falls back to sorting
			// by date.
			string sortBy = pageController.GetHttpParameter("SORTBY", "Date") == "Name" ? "Name" : "Date";
			// The default order depends on the column: newest first for dates, A to Z for names.
			// Any ORDER other than "ASC" becomes "DESC", so SORTBY=Name with no ORDER gives ASC,
			// while SORTBY=Date with ORDER=x gives DESC.
			string order = pageController.GetHttpParameter("ORDER", sortBy == "Date" ? "DESC" : "ASC") == "ASC" ? "ASC" : "DESC";
			// One token is fetched here and registered in both forms below, so refreshing,
			// re-sorting and deleting all post the same value.
			string csrfToken = pageController.GetDalviVioCsrfToken(true);

			IEnumerable<FileInfo> files = GetLogFiles(pageController);
			// Date order sorts on the whole file name, whose fixed-width yyyyMMdd_HHmmss prefix
			// makes text order follow time order. Name order sorts on the directory part from
			// GetDirectoryName, and files with the same directory keep their enumeration order
			// because OrderBy is stable.
			files = sortBy == "Name"
				? (order == "ASC" ? files.OrderBy(f => GetDirectoryName(f.Name)) : files.OrderByDescending(f => GetDirectoryName(f.Name)))
				: (order == "ASC" ? files.OrderBy(f => f.Name) : files.OrderByDescending(f => f.Name));
			// Materialized once so the counter in the menu and the row loop below use the same
			// sorted snapshot without running the sort again.
			List<FileInfo> logFiles = files.ToList();

			pageController.BuildHtmlHeader(pageController.GetLabel("SynchronizationLogHeaderList"), false, false, false, "HTML 5", true, true, true, "");
			pageController.Write("<script type=\"text/javascript\">");
			// sortList is what the column headers from WriteSortHeader call; it rewrites the
			// hidden SORTBY and ORDER of FORM_FILTER and resubmits with QUERY still set to the
			// list.
			pageController.Write("function sortList(sortBy, order) { var f = document.getElementById('FORM_FILTER'); f.SORTBY.value = sortBy; f.ORDER.value = order; f.submit(); }");
			// showActions reuses FORM_FILTER but switches QUERY to EDIT_ACTIONS and fills the
			// FILE_NAME parameter that ShowDirectoryLogFileActions reads, so the log view also
			// receives the current SORTBY and ORDER.
			pageController.Write("function showActions(name) { var f = document.getElementById('FORM_FILTER'); f.QUERY.value = 'EDIT_ACTIONS'; f.FILE_NAME.value = name; f.submit(); }");
			pageController.Write("function deleteSelectedLogs() {");
			// The confirmation text goes through StringsHelper.FormatUnicodeStringToHexa before
			// being placed inside the single-quoted JavaScript literal, the same treatment each
			// file name gets in the row links.
			pageController.Write("  if (confirm('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "')) document.getElementById('FORM_SELECTION').submit();");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");
			pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\">");
			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"Row\"><td class=\"Title\"><span class=\"Title\">" + pageController.GetLabel("SynchronizationLogHeaderList") + "</span></td></tr></table>");

			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "DIRECTORY_SYNCHRO_HIST");
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			// Stays empty until showActions sets it in the browser.
			pageController.RegisterHiddenField("FILE_NAME", string.Empty);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr class=\"Row\">");
			pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("SynchronizationLogRefresh") + "\"/></td>");
			// The delete button is omitted when the folder holds no log file, leaving only Refresh
			// and the counter.
			if (logFiles.Count > 0)
			{
				pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"deleteSelectedLogs();\" value=\"" + pageController.GetLabel("ProcessListHeaderDelete") + "\"/></td>");
			}
			pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("SynchronizationListHeaderFilesFound", logFiles.Count) + "</span></td>");
			pageController.Write("</tr></table>");
			pageController.Write("</form>");

			// A separate form lets deletion post QUERY=DELETE_LOGS together with the checked
			// SELECTION boxes, while the sort state rides along for the redisplay that follows.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "DELETE_LOGS");
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
			pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
			pageController.Write("<th class=\"CellHeaderCheckBox\"></th>");
			WriteSortHeader(pageController, "Date", "HistoryLogsListBodyCellHeaderDate", sortBy, order);
			WriteSortHeader(pageController, "Name", "HistoryLogsListBodyCellHeaderDirectory", sortBy, order);
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("HistoryLogsListBodyCellHeaderActions") + "</th>");
			pageController.Write("</tr>");
			// Starts false, so the first row gets RowOdd and the classes alternate from there.
			bool oddEven = false;
			foreach (FileInfo file in logFiles)
			{
				pageController.Write("<tr class=\"" + (oddEven ? "RowEven" : "RowOdd") + "\">");
				// Every checkbox shares the name SELECTION; DeleteLogsFiles splits that parameter
				// on commas to recover each checked file name.
				pageController.Write("<td class=\"CellCheckBox\"><input type=\"checkbox\" name=\"SELECTION\" value=\"" + WebUtility.HtmlEncode(file.Name) + "\"/></td>");
				pageController.Write("<td class=\"Cell\">" + FormatLogDate(pageController, file) + "</td>");
				pageController.Write("<td class=\"Cell\">" + WebUtility.HtmlEncode(GetDirectoryName(file.Name)) + "</td>");
				pageController.Write("<td class=\"Cell\"><a class=\"Link\" href=\"javascript:showActions('" + StringsHelper.FormatUnicodeStringToHexa(file.Name) + "');\">" + WebUtility.HtmlEncode(file.Name) + "</a></td>");
				pageController.Write("</tr>");
				oddEven = !oddEven;
			}
			pageController.Write("</table>");
			pageController.Write("</form>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Deletes the log files named in SELECTION, then shows the history again.
		/// </summary>
		public static void DeleteLogsFiles(PageController pageController)
		{
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// Resolved once; each selected name is combined with it below.
			string folder = GetLogFolder(pageController);
			// With nothing checked the parameter is empty, Split yields one empty string, and that
			// fails the .log test, so nothing is deleted.
			foreach (string name in pageController.GetHttpParameter("SELECTION", string.Empty).Split(','))
			{
				// a plain log file name of the folder only
				string fileName = Path.GetFileName(name.Trim());
				// Path.GetFileName drops any directory part, so a value like ../other/x.log is
				// reduced to x.log inside the log folder. Names without a .log ending, or with no
				// such file, are skipped silently. An exception from File.Delete is not caught, so
				// it ends the loop and the list is not redrawn.
				if (fileName.EndsWith(".log", StringComparison.OrdinalIgnoreCase) && File.Exists(Path.Combine(folder, fileName)))
				{
					File.Delete(Path.Combine(folder, fileName));
				}
			}
			// Redraws the list in the same request; SORTBY and ORDER come from the hidden fields
			// of FORM_SELECTION, so the user's sort is kept.
			ShowListHistoryLogs(pageController);
		}

		/// <summary>
		/// Shows the actions of the log file FILE_NAME, one line each: date, object and
		/// status, description.
		/// </summary>
		public static void ShowDirectoryLogFileActions(PageController pageController)
		{
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// Only the file name part of FILE_NAME is kept, so the lookup stays inside the log
			// folder.
			string fileName = Path.GetFileName(pageController.GetHttpParameter("FILE_NAME", string.Empty));
			string filePath = Path.Combine(GetLogFolder(pageController), fileName);
			// A name without .log, or with no file behind it, gets the record-not-exist error
			// instead of an empty page.
			if (!fileName.EndsWith(".log", StringComparison.OrdinalIgnoreCase) || !File.Exists(filePath))
			{
				pageController.WriteErrorMessage(pageController.GetLabel("SynchronizationErrorTitle"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
				return;
			}

			// Empty lines are dropped before counting, so the action counter matches the rows
			// drawn. The whole file is read into memory at once.
			string[] lines = File.ReadAllLines(filePath).Where(l => l.Length > 0).ToArray();

			pageController.BuildHtmlHeader(pageController.GetLabel("SynchronizationLogHeaderList"), false, false, false, "HTML 5", true, true, true, "");
			pageController.Write("</head>");
			pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\">");
			// A hidden form backs the breadcrumb link: it returns to the list with the SORTBY and
			// ORDER this page was opened with, which ShowListHistoryLogs normalizes again.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "DIRECTORY_SYNCHRO_HIST");
			pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY", "Date"));
			pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDER", "DESC"));
			pageController.Write("</form>");
			pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"Row\"><td class=\"Locator\">", false);
			pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_FILTER').submit();\">" + pageController.GetLabel("SynchronizationLogHeaderList") + "</a> &gt; ", false);
			pageController.Write("</td></tr><tr class=\"Row\"><td class=\"Title\"><span class=\"Title\">" + WebUtility.HtmlEncode(fileName) + "</span></td></tr></table>");
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr class=\"Row\">");
			pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("SynchronizationListHeaderActionFound", lines.Length) + "</span></td>");
			pageController.Write("</tr></table>");

			pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\"><tr>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("HistoryLogsListBodyCellHeaderTime") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("HistoryLogsListBodyCellHeaderActions") + "</th>");
			pageController.Write("<th class=\"CellHeader\">" + pageController.GetLabel("HistoryLogsListBodyCellHeaderActionsDescription") + "</th>");
			pageController.Write("</tr>");
			bool oddEven = false;
			foreach (string line in lines)
			{
				// date;directory;object[/status][/error][/warning];description
				string[] parts = line.Split(new[] { ';' }, 4);
				// A line with fewer than three fields shows an empty action and is coloured black.
				string action = parts.Length > 2 ? parts[2] : string.Empty;
				// The action is matched against "/" plus the upper-cased error or warning label in
				// the current user's language. An error match wins over a warning one, and neither
				// gives black. For example, if the error label reads Error, an action containing
				// /ERROR turns the row red.
				string color = action.Contains("/" + pageController.GetLabel("SynchronizationErrorTitle").ToUpper()) ? "red"
					: action.Contains("/" + pageController.GetLabel("SynchronizationWarningTitle").ToUpper()) ? "orange" : "black";
				pageController.Write("<tr class=\"" + (oddEven ? "RowEven" : "RowOdd") + "\" style=\"color:" + color + "\">");
				// parts[0] always exists because Split returns at least one element.
				pageController.Write("<td class=\"Cell\">" + WebUtility.HtmlEncode(parts[0]) + "</td>");
				pageController.Write("<td class=\"Cell\">" + WebUtility.HtmlEncode(action) + "</td>");
				pageController.Write("<td class=\"Cell\">" + WebUtility.HtmlEncode(parts.Length > 3 ? parts[3] : string.Empty) + "</td>");
				pageController.Write("</tr>");
				oddEven = !oddEven;
			}
			pageController.Write("</table>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		#endregion

		#region synchronize now

		/// <summary>
		/// Synchronizes the directory DIRECTORY_ID now (TEST_MODE=Y: rolled back), writing its
		/// progress into the page as it goes.
		/// </summary>
		public static void ShowOutput(PageController pageController)
		{
			if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// -1 is the default when DIRECTORY_ID is absent.
			int directoryId = pageController.GetInt32HttpParameter("DIRECTORY_ID", -1);
			// Only the exact value Y turns on test mode; anything else, lower-case y included,
			// runs normally.
			bool testMode = pageController.GetHttpParameter("TEST_MODE", "N") == "Y";

			// The run's settings are copied from the PageController's configuration values. The
			// log path is GetLogFolder plus one separator: a configured C:\Logs\ is trimmed to
			// C:\Logs and becomes C:\Logs\ again, so the run writes into the same folder the
			// history pages list.
			SynchronizationDefaultProperties properties = new SynchronizationDefaultProperties
			{
				DirectorySynchronizationMaxUserDeletionCount = pageController.DirectorySynchronizationMaxUserDeletionCount,
				DirectorySynchronizationDetailedLogs = pageController.DirectorySynchronizationDetailedLogs,
				DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly = pageController.DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly,
				DirectorySynchronizationTextUserPrefix = pageController.DirectorySynchronizationTextUserPrefix,
				DirectorySynchronizationTextGroupPrefix = pageController.DirectorySynchronizationTextGroupPrefix,
				DirectoryNewUserDefaultLanguage = pageController.DirectoryNewUserDefaultLanguage,
				DirectoryNewUserDefaultProfile = pageController.DirectoryNewUserDefaultProfile,
				DirectoryNewUserDefaultTimezone = pageController.DirectoryNewUserDefaultTimezone,
				DirectorySynchronizationHistoryLogs = pageController.DirectorySynchronizationHistoryLogs,
				DirectorySynchronizationWarningLogs = pageController.DirectorySynchronizationWarningLogs,
				DirectorySynchronizationDeleteTempFiles = pageController.DirectorySynchronizationDeleteTempFiles,
				DirectorySynchronizationLogFilePath = GetLogFolder(pageController) + Path.DirectorySeparatorChar,
				DirectorySynchronizationQueryPageSize = pageController.DirectorySynchronizationQueryPageSize,
				ApplicationGlobalResourcesPath = pageController.Server.MapPath("~/App_GlobalResources"),
				ApplicationSerialNumber = pageController.ApplicationSerialNumber
			};

			// Raised before the run starts, so a long synchronization is not cut off by the
			// request's default script timeout.
			pageController.Server.ScriptTimeout = pageController.DirectorySynchronizationTimeOut;
			pageController.BuildHtmlHeader(pageController.GetLabel("SynchronizationLogHeaderList"), true, false, false, "HTML 5", true);
			pageController.Write("</head>");
			pageController.Write("<body class=\"AdminDialogPage\">");
			try
			{
				// Response.Output is handed to the manager, so whatever it writes lands directly
				// between the body tags written above and below.
				SynchronizationManager synchronizationManager = new SynchronizationManager(
					pageController.DatabaseProviderName,
					pageController.DatabaseConnectionString,
					pageController.Response.Output,
					pageController.CurrentUserTimeZone,
					properties,
					SynchronizationManager.LaunchingMode.Manual);
				synchronizationManager.Synchronize(directoryId, testMode);
			}
			catch (Exception e)
			{
				// A failure in construction or in Synchronize is shown as an encoded red message,
				// and the closing tags are still written.
				pageController.Write("<font color=\"red\">" + WebUtility.HtmlEncode(e.Message) + "</font>");
			}
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		#endregion

		#region helpers

		private static string GetLogFolder(PageController pageController)
		{
			// Backslashes become the platform separator and trailing separators are removed, so
			// Path.Combine and the separator appended in ShowOutput never double it.
			return pageController.DirectorySynchronizationLogFilesPath.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
		}

		private static IEnumerable<FileInfo> GetLogFiles(PageController pageController)
		{
			DirectoryInfo folder = new DirectoryInfo(GetLogFolder(pageController));
			// A missing folder gives an empty list instead of an exception. Only *.log files
			// directly in the folder are returned.
			return folder.Exists ? folder.GetFiles("*.log") : new FileInfo[0];
		}

		/// <summary>
		/// "20240503_140709_Sales.log" gives "Sales".
		/// </summary>
		private static string GetDirectoryName(string fileName)
		{
			string name = Path.GetFileNameWithoutExtension(fileName);
			// The 16-character prefix yyyyMMdd_HHmmss_ is recognised only by underscores at
			// positions 8 and 15, with at least one character after it. Otherwise the whole name
			// without extension is used, so manual.log gives manual.
			return name.Length > 16 && name[8] == '_' && name[15] == '_' ? name.Substring(16) : name;
		}

		/// <summary>
		/// The UTC time of the file name, in the user's time zone.
		/// </summary>
		private static string FormatLogDate(PageController pageController, FileInfo file)
		{
			DateTime date;
			// The first 15 characters are read as a UTC time stamp and kept in UTC. A name of 15
			// characters or fewer, or a prefix that does not parse, falls back to the file's
			// creation time in UTC.
			if (!DateTime.TryParseExact(file.Name.Length > 15 ? file.Name.Substring(0, 15) : string.Empty, "yyyyMMdd_HHmmss",
				System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out date))
			{
				date = file.CreationTimeUtc;
			}
			// Converted with the user's time zone and formatted with the g pattern, which gives
			// short date and short time in the current culture.
			return pageController.CurrentUserTimeZone.ToLocalTime(date).ToString("g");
		}

		/// <summary>
		/// Writes one sortable column header whose link calls the sortList script emitted by
		/// ShowListHistoryLogs.
		/// </summary>
		private static void WriteSortHeader(PageController pageController, string column, string labelKey, string sortBy, string order)
		{
			// Clicking the column already sorted ascending switches it to descending; every other
			// click sorts ascending. With Date DESC active, both headers link to ASC.
			string nextOrder = (column == sortBy && order == "ASC") ? "DESC" : "ASC";
			pageController.Write("<th class=\"CellHeader\"><a class=\"Link\" href=\"javascript:sortList('" + column + "','" + nextOrder + "');\">" + pageController.GetLabel(labelKey) + "</a></th>");
		}

		#endregion
	}
}
