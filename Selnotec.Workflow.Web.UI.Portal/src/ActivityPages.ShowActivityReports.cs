/*
 * Renders the activity statistics page as HTML for users who are administrators, process folder
 * managers or process supervisors. ShowActivityReports first reads the filter parameters from the
 * request and turns either a period code or a pair of dates into UTC query bounds. It then chooses
 * the processes the user may see according to role, and builds one FilterCriteriaCollection and an
 * optional SQL sub-filter. Every GeneralReportManager query on the page shares that criteria
 * collection and sub-filter. Output runs in order: header and scripts, a hidden search form, a
 * summary table of counts and average durations, then the top-process, requester and participant
 * tables with their chart selectors, and finally a redirect form. The statistics and result sets
 * are all fetched before response buffering is switched off partway through the output.
 */
namespace Selnotec.Workflow.Web.UI.Portal
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using System.Web;

	using Selnotec.Workflow.Processes.Runtime;

	using Selnotec.My.Data;
	using Selnotec.My.Text;
	using Selnotec.Web.UI;
	using Selnotec.Security;
	using Selnotec.Workflow.Engine;

	public partial class ActivityPages
	{
		/// <summary>
		/// Writes the whole page straight to the response through pageController and returns
		/// nothing. It stops early with an error message in two cases: when the user holds none of
		/// the three roles, or when the role, folder or requester lookups throw. The order of work
		/// matters. Parameters and dates come first, then the visible process set and sub-filter,
		/// then the filter criteria, and only then the HTML. This is what lets every figure
		/// describe the same set of requests.
		/// </summary>
		public static void ShowActivityReports(
			PageController pageController)
		{
			// The cast to UserIdentity is needed because IsAdministrator is read from that type,
			// while the two other flags come straight from CurrentUserIdentity. A user passes when
			// at least one flag is true. Because of this, one of the three role branches inside
			// the try block always assigns hashFolders and dtsProcesses, and later code uses both
			// without a null check.
			if (
				((UserIdentity) pageController.CurrentUserIdentity).IsAdministrator == false &&
				pageController.CurrentUserIdentity.IsProcessFolderManager == false &&
				pageController.CurrentUserIdentity.IsProcessSupervisor == false
			)
			{
				// Access is refused before any query runs and before this method writes any page
				// markup.
				pageController.WriteErrorMessage(
					pageController.GetLabel(ApplicationLabels.ErrorTitleSecurity),
					pageController.GetLabel(ApplicationLabels.ErrorDescriptionUnauthorizedAccess));

				return;
			}

			// label receives the period text for the list header and is assigned in every case of
			// the switch further down.
			string label;
			// folderName stays null unless a folder filter is set and found in hashFolders; it
			// later decides the title and whether process names are shown next to participant
			// names.
			string folderName = null;
			string processName = null;
			// subFilter stays empty except for supervisors with limited access rights; it is
			// passed unchanged to every report query.
			string subFilter = string.Empty;
			// requesterIdList stays empty when no REQUESTER parameter is sent, and an empty list
			// means no requester criterion is added.
			string requesterIdList = string.Empty;
			// retrieves the parameters
			string strPeriod = pageController.GetHttpParameter("PERIOD", string.Empty);
			// The ISO-named date parameters are tried first, and DateTime.MinValue marks a
			// parameter that is missing or unreadable.
			DateTime dateFrom = pageController.GetDateTimeHttpParameter("DATE_START_ISO", DateTime.MinValue);
			DateTime dateTo = pageController.GetDateTimeHttpParameter("DATE_CLOSE_ISO", DateTime.MinValue);
			// The fallback runs only when both ISO values are missing. If only one ISO date is
			// present, the other keeps MinValue and the non-ISO pair is ignored.
			if(dateFrom == DateTime.MinValue && dateTo == DateTime.MinValue) // if the ISO paramaters are missing we'll use the non optimized ones
			{
				dateFrom = pageController.GetDateTimeHttpParameter("DATE_START", DateTime.MinValue);
				dateTo = pageController.GetDateTimeHttpParameter("DATE_CLOSE", DateTime.MinValue);
			}
			// An empty FILTER_PROCESS means no process was chosen, and a process name can still be
			// derived from FILTER_PROCESSID below.
			string filterProcess = pageController.GetHttpParameter("FILTER_PROCESS", "");
			// "ALL" as version means every version of the chosen process; any other value is
			// converted to an integer when the sub-filter is built.
			string filterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
			// "ALL" (in any letter case) adds no TEST criterion; any other value becomes an
			// equality test on WFPROCESS_INST.TEST.
			string test = pageController.GetHttpParameter("TEST", "ALL");
			// -1 is the sentinel for no process id, and it is written back unchanged into both
			// hidden forms.
			int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			// "--" is the sentinel for no folder and no category filter; real values must be
			// integer ids, because they are later converted with Convert.ToInt32.
			string filterFolder = pageController.GetHttpParameter("FILTER_FOLDER", "--");
			string filterCategory = pageController.GetHttpParameter("FILTER_CATEGORY", "--");
			// Missing POPUP_MODE defaults to false; the flag later hides the view elements and
			// adds the iframe styling script.
			bool popupMode = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
			// REQUESTER has no default; when it is null or empty, the requester search and the
			// requester part of the header label are skipped.
			string requester = pageController.GetHttpParameter("REQUESTER");

			// The single report manager created here serves every lookup and statistic on the
			// page, including the duration formatting.
			GeneralReportManager objGeneralReportManager = null;
			LicenseProperties objLicenseProperties = pageController.LicenseProperties;
			// The two named editions get a manager built over lists of providers and connection
			// strings plus the distributed-statistics flag. Every other edition, and a null
			// LicenseProperties, use the single-database constructor.
			if (objLicenseProperties != null && (objLicenseProperties.Edition == LicenseProperties.Editions.CustomerContactCenter || objLicenseProperties.Edition == LicenseProperties.Editions.MultiSourceData))
			{
				objGeneralReportManager = new GeneralReportManager(
					pageController.DatabaseProviderNames,
					pageController.DatabaseConnectionStrings,
					pageController.PortalEnableDistributedDatabaseSourceStatistics
					);
			}
			else
			{
				objGeneralReportManager = new GeneralReportManager(
					pageController.DatabaseProviderName,
					pageController.DatabaseConnectionString
					);
			}

			// The process id is turned into a name only when no name was given, so an explicit
			// FILTER_PROCESS wins over FILTER_PROCESSID.
			if (string.IsNullOrEmpty(filterProcess) && filterProcessId != -1)
			{
				filterProcess =
					objGeneralReportManager.GetProcessNameById(filterProcessId);
			}
			// intProcessId stays -1 when no process name is known. It is only used by
			// BuildViewElements, not by the statistics queries.
			int intProcessId = -1;
			if (!string.IsNullOrEmpty(filterProcess))
			{
				// if user has not selected a process never go into
				intProcessId = objGeneralReportManager.GetProcessIdByProcessName(filterProcess, filterProcessVersion, false);
			}

			// dateStart and dateClose hold local values for the header label. dateFrom and dateTo
			// end up as the UTC bounds passed to every query.
			DateTime dateStart, dateClose;
			if (!string.IsNullOrEmpty(strPeriod))
			{
				// PERIOD is checked for a "d" prefix without regard to case. Any other non-empty
				// value, whatever its first character, takes the monthly branch.
				string[] arrPeriod;
				// Comes from the new widget
				if(strPeriod.StartsWith("d", StringComparison.OrdinalIgnoreCase))
				{
					// Daily period
					strPeriod = strPeriod.Remove(0, 2);
					// The first two characters are dropped, and strPeriod keeps this stripped
					// value for the label switch below. That is why the hidden PERIOD field
					// re-reads the raw request parameter. Split on ';' must give at least two
					// parts here.
					arrPeriod = strPeriod.Split(';');

					// In the new widget the stored values are negative from the utc time
					long startDateTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(arrPeriod[0]);
					// Both parts are tick offsets added to the current UTC time. 864000000000
					// ticks is one day (10,000,000 ticks per second × 86,400 seconds), so
					// "0;864000000000" spans now to one day ahead.
					long endDateTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(arrPeriod[1]);

					// Formatting to the local short date pattern and parsing the text back drops
					// the time part. dateStart and dateClose therefore become local midnights of
					// the offset days.
					dateStart = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(startDateTicks), pageController.DateTimeFormat.ShortDatePattern));
					dateClose = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(endDateTicks), pageController.DateTimeFormat.ShortDatePattern));

					// The local midnights are converted to UTC for the queries, while dateStart
					// and dateClose stay local for the label.
					dateFrom = pageController.GetUtcFromLocal(dateStart);
					dateTo = pageController.GetUtcFromLocal(dateClose);
				}
				else
				{
					// Monthly period
					strPeriod = strPeriod.Remove(0, 2);
					arrPeriod = strPeriod.Split(';');

					// Only the first part is used, as a month number that must lie in 1 to 12 for
					// the DateTime constructor below to succeed.
					int month = Convert.ToInt32(arrPeriod[0]);

					// The year comes from the current local date. Month 3 gives the first day of
					// month 3 up to the first day of month 4. Month 12 rolls dateClose into
					// January of the next year through AddMonths.
					dateStart = new DateTime(Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern)).Year, month, 1);
					dateClose =  dateStart.AddMonths(1);
					dateFrom = pageController.GetUtcFromLocal(dateStart);
					dateTo = pageController.GetUtcFromLocal(dateClose);
				}
			}
			else
			{
				// With explicit dates, dateStart keeps the incoming value. dateClose is the day
				// after the end date, so the label's AddDays(-1) shows the end date itself.
				dateStart = dateFrom;
				dateClose = dateTo.AddDays(1);	// The time is set to 00:00:00AM so we must use the end of day
				// The time part is stripped before converting local midnight to UTC. The upper
				// bound is midnight after the end day, so for start and end both on day D the
				// queries cover all of D.
				dateFrom = pageController.GetUtcFromLocal(new DateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day));
				dateTo = pageController.GetUtcFromLocal(new DateTime(dateTo.Year, dateTo.Month, dateTo.Day).AddDays(1));	// The time is set to 00:00:00AM so we must use the end of day
			}

			// These are declared outside the try block because the filter criteria, the title and
			// the header label after the catch still use them.
			DataTable dtsProcesses = null;
			DataSet dsRequester = null;
			Hashtable hashFolders = null;
			try
			{
				//if admin user, we display all processes
				if(((UserIdentity) pageController.CurrentUserIdentity).IsAdministrator)
				{
					// Administrators get every folder for the title lookup, and the processes in
					// the chosen folder and category with no folder or supervisor restriction
					// (both flags false, both lists null).
					hashFolders = objGeneralReportManager.GetAllFoldersForAdminUser();
					dtsProcesses = objGeneralReportManager.GetProcessesInFolderOrCategory(
						filterFolder,
						filterCategory,
						false,
						null,
						false,
						null,
						pageController.PortalDisplayCodeNames);
				}
				else
				{
					//if has folder manager authorization, we retreive all folders he manages
					if (pageController.CurrentUserIdentity.IsProcessFolderManager)
					{
						// A folder manager's folders come from the keys of ProcessFoldersAsManager
						// joined with commas. The process list is then limited to those folders by
						// passing true and hashFolders.
						hashFolders = objGeneralReportManager.GetFoldersFromIds(
							StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys));

						dtsProcesses = objGeneralReportManager.GetProcessesInFolderOrCategory(
							filterFolder,
							filterCategory,
							false,
							null,
							true,
							hashFolders,
							pageController.PortalDisplayCodeNames);

						// Only with no folder filter does a folder manager who is also a
						// supervisor get the processes from ProcessesAsSupervisor as well. Merge
						// copies those rows into dtsProcesses, so the extra table can be disposed
						// right after.
						if(filterFolder == "--" && pageController.CurrentUserIdentity.IsProcessSupervisor)
						{
							DataTable dtProcessesPublished = objGeneralReportManager.GetProcessesInFolderOrCategory(
								"--",
								filterCategory,
								true,
								pageController.CurrentUserIdentity.ProcessesAsSupervisor,
								false,
								null,
								pageController.PortalDisplayCodeNames);

							dtsProcesses.Merge(dtProcessesPublished);
							dtProcessesPublished.Dispose();
						}
					}
					else if(pageController.CurrentUserIdentity.IsProcessSupervisor)
					{
						//if user has restrain access right,
						//we display all public  processes and all processes he has "restrain" supervisor access rights
						hashFolders = new Hashtable();
						// A supervisor without folder rights always queries with folder "--", so
						// FILTER_FOLDER is ignored here. The empty hashtable makes the
						// folder-title step below skip.
						dtsProcesses = objGeneralReportManager.GetProcessesInFolderOrCategory(
							"--",
							filterCategory,
							true,
							pageController.CurrentUserIdentity.ProcessesAsSupervisor,
							false,
							null,
							pageController.PortalDisplayCodeNames);
					}
				}
		  
				//if a folder was specified and the folder hashtable is not empty, we compute the folder name to display as
				//the report title
				if (hashFolders.Count > 0 && filterFolder != "--")
				{
					// hashFolders is keyed by integer folder id. A non-numeric FILTER_FOLDER
					// throws FormatException, and an id missing from the table yields null, whose
					// ToString throws. Both cases end in the catch block and its error message.
					folderName = hashFolders[Convert.ToInt32(filterFolder)].ToString();
				}

				// Only supervisors with limited access rights get an SQL sub-filter. All other
				// users run the queries with an empty one.
				if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
				{
					// The id list narrows the sub-filter to the chosen process, and it stays empty
					// when no process is chosen.
					List<int> processIdList;
					if (!string.IsNullOrEmpty(filterProcess))
					{
						// With version "ALL", null is passed so that ids of every version are
						// returned; otherwise the version must be numeric, or the conversion
						// throws and the catch reports the error.
						processIdList = new ProcessesManager(
							pageController.Settings
							).GetProcessIdList(
								filterProcess,
								filterProcessVersion != "ALL" ? Convert.ToInt32(filterProcessVersion) : (int?)null
								);
					}
					else
					{
						processIdList = new List<int>();
					}

					// The sub-filter text is built against WFPROCESS_INST and is later handed to
					// each query together with the limited-access flag.
					subFilter = pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("WFPROCESS_INST", processIdList);
				}
				else
				{
					subFilter = string.Empty;
				}

				if (!string.IsNullOrEmpty(requester))
				{
					// Requesters matching the REQUESTER text are searched within the same folder,
					// category, TEST value, UTC range and sub-filter as the report.
					dsRequester = objGeneralReportManager.GetRequesters(
						filterFolder, filterCategory, requester, test, dateFrom, dateTo, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, subFilter);

					if (dsRequester.Tables["Requesters"].Rows.Count == 0)
					{
						// When nobody matches, "-1" is used, because the criterion below is
						// skipped only for an empty string. Without this value the report would
						// fall back to every requester instead of staying filtered.
						requesterIdList = "-1";
					}
					else
					{
						// The matching user ids are appended with a trailing comma each, so users
						// 4 and 9 give "4,9," before the last comma is cut.
						IEnumerator dataAccessEnumerator = dsRequester.Tables["Requesters"].DefaultView.GetEnumerator();
						while (dataAccessEnumerator.MoveNext())
						{
							var dataAccess = (DataRowView)dataAccessEnumerator.Current;
							requesterIdList = requesterIdList + DataAccess.GetInt32FieldValue(dataAccess, "ID_USER") + ",";
						}
						// At least one row was read in this branch, so the list ends in a comma
						// that the Substring removes: "4,9," becomes "4,9".
						if (!string.IsNullOrEmpty(requesterIdList))
						{
							requesterIdList = requesterIdList.Substring(0, requesterIdList.Length - 1);
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Any exception from the role lookups, folder title, sub-filter or requester
				// search ends the page here with a generic error that carries the exception. No
				// report markup has been written at this point.
				pageController.WriteErrorMessage(
					pageController.GetLabel(ApplicationLabels.ErrorTitleUnexpectedError),
					pageController.GetLabel(ApplicationLabels.ErrorDescriptionUnexpectedError),
					exception);
				return;
			}

			// This single collection is the common filter for every count, average and result set
			// below.
			FilterCriteriaCollection objFilterCriteriaCol = new FilterCriteriaCollection();
			// An IN test over every visible ID_PROCESS is used when the user sees at least one
			// process. Otherwise an equality test with -1 is used, so the process criterion is
			// always present.
			objFilterCriteriaCol.Add(dtsProcesses.Rows.Count > 0
				? new FilterCriteria(
					"ID_PROCESS",
					Helper.Join(dtsProcesses, "ID_PROCESS"),
					"WFPROCESS_INST.ID_PROCESS",
					ComparisonOperators.In)
				: new FilterCriteria(
					"ID_PROCESS",
					-1,
					"WFPROCESS_INST.ID_PROCESS",
					ComparisonOperators.Equal));

			// The requester criterion, unlike the other two, is built without a qualified column
			// name.
			if (!string.IsNullOrEmpty(requesterIdList))
			{
				objFilterCriteriaCol.Add(
					new FilterCriteria(
						"ID_USER_REQUESTER",
						requesterIdList,
						ComparisonOperators.In));
			}

			// The comparison ignores case, so "all" and "All" also add no TEST criterion.
			if (!test.Equals("ALL", StringComparison.OrdinalIgnoreCase))
			{
				objFilterCriteriaCol.Add(
					new FilterCriteria(
						"TEST",
						test,
						"WFPROCESS_INST.TEST",
						ComparisonOperators.Equal));
			}

			// The visible process ids as strings feed the two lead-time checks that decide which
			// overdue rows and columns are shown.
			StringCollection sc = Helper.DataRowValuesToStringCollection(dtsProcesses, "ID_PROCESS");

			// On the success path, nothing is written to the page before this header.
			pageController.BuildHtmlHeader(
				"Statistics",
				false,
				false,
				true,
				"HTML 5",
				true,
				false,
				true,
				"stats"
				);

			// The page version is appended to the script URL, so each new version gives the
			// browser a different address.
			pageController.Write(@"<script src=""" + pageController.JsFolderPath + @"reportchartsvc.js?v=" + pageController.Version + @""" type=""text/javascript""></script>");
			pageController.Write(@"<script>");

			pageController.Write(@"function getTemplatePath()");
			pageController.Write(@"{");
			// Backslashes are doubled so the path survives as a JavaScript string literal: a path
			// a\b is written as a\\b and evaluates back to a\b.
			pageController.Write(@"return """ + pageController.ReportsChartTemplatePath.Replace("\\", "\\\\") + @""";");
			pageController.Write(@"}");

			pageController.Write(@"function getTemplateExtension()");
			pageController.Write(@"{");
			pageController.Write(@"return """ + pageController.ReportsChartTemplateExtension + @""";");
			pageController.Write(@"}");

			// Once the DOM is ready, the value of the FILTER_PROCESSID select in the WFGEN_TOP
			// frame is copied into input#FILTER_PROCESSID. When that frame is absent, nothing
			// changes.
			string script = @"
  $(document).ready(function() {
         if(parent.frames['WFGEN_TOP']){
              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);
              if(select){
                  $('input#FILTER_PROCESSID').val(select.val());
              }
          }
  });
";
			pageController.Write(script);
			pageController.Write(@"</script>");

			// The match is on the stripped period text and must be exact. "0;864000000000" (now to
			// one day ahead) gives the Today label. "-864000000000;0" (one day back to now) shows
			// only dateStart.
			switch (strPeriod)
			{
				case (@"0;864000000000"):
					label = pageController.GetLabel(ApplicationLabels.GeneralFormHeaderToday);
					break;
				case (@"-864000000000;0"):
					label = dateStart.ToShortDateString();
					break;
				// Every other case, including monthly periods and explicit dates, shows a from–to
				// range. The end is dateClose minus one day because dateClose is the exclusive
				// next day; for month 3 the label ends on the last day of month 3.
				default:
					label = pageController.GetLabel(ApplicationLabels.GeneralFormHeaderFrom, dateStart.ToShortDateString()) + @" "
						+ pageController.GetLabel(ApplicationLabels.GeneralFormHeaderTo, dateClose.AddDays(-1).ToShortDateString());
					break;
			}

			// The requester name shown is taken from the last row of Requesters, passed through
			// FullNamePattern and HTML-encoded before being appended to the label.
			if (dsRequester != null && dsRequester.Tables["Requesters"].Rows.Count > 0)
			{
				DataRow row = dsRequester.Tables["Requesters"].Rows[dsRequester.Tables["Requesters"].Rows.Count - 1];
				string fullName = pageController.Server.HtmlEncode(pageController.GetLabel(ApplicationLabels.FullNamePattern, row["FIRSTNAME"].ToString(), row["LASTNAME"].ToString()));
				label += pageController.GetLabel(ApplicationLabels.GeneralFormHeaderRequesterName, fullName);
				dsRequester.Dispose();
			}
			else if (!string.IsNullOrEmpty(requester))
			{
				label += pageController.GetLabel(ApplicationLabels.GeneralListNoRequesterFound);
			}

			// Title
			if (!string.IsNullOrEmpty(folderName))
			{
				processName = pageController.GetLabel(ApplicationLabels.ActivityReportTitle) + @" : " + folderName;
				//there is no process folder name given in parameter, but maybe there is a filter parameter
				if (filterCategory != "--")
				{
					// This conversion and lookup run after the try block, so an exception thrown
					// here is not turned into the error message by the catch above.
					DataSet dsCategory =
						objGeneralReportManager.GetCategory(
							Convert.ToInt32(filterCategory));
					if (dsCategory.Tables["WFCATEGORY"].Rows.Count > 0)
					{
						processName = processName + @" / " + (pageController.PortalDisplayCodeNames ? dsCategory.Tables["WFCATEGORY"].Rows[0]["NAME"].ToString() : StringsHelper.Ellipses(dsCategory.Tables["WFCATEGORY"].Rows[0]["DESCRIPTION"].ToString(), 70));
					}
					dsCategory.Dispose();
				}
			}
			else if (filterCategory != "--")
			{
				//there is no process folder name given in parameter, but maybe there is a filter parameter
				DataSet dsCategory =
					objGeneralReportManager.GetCategory(
						Convert.ToInt32(filterCategory));
				if (dsCategory.Tables["WFCATEGORY"].Rows.Count > 0)
				{
					processName = pageController.GetLabel(ApplicationLabels.ActivityReportTitle) + @" : " + (pageController.PortalDisplayCodeNames ? dsCategory.Tables["WFCATEGORY"].Rows[0]["NAME"].ToString() : StringsHelper.Ellipses(dsCategory.Tables["WFCATEGORY"].Rows[0]["DESCRIPTION"].ToString(), 70));
				}
				dsCategory.Dispose();
			}
			else
			{
				// With neither a folder nor a category filter, the title is the plain activity
				// report label.
				processName = pageController.GetLabel(ApplicationLabels.ActivityReportTitle);
			}

			ActivityPages.BuildSaveWindowScripts(pageController);
			Helper.BuildListHeader(pageController, "STATISTICS", processName, label);

			// Filter form.
			string scriptFilterRefresh =
"<script>\r\n" +
"function refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage) {" +
"   document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;\r\n" +
"   document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;\r\n" +
"   document.getElementById('FORM_REDIRECT').submit();\r\n" +
"}\r\n" +
"</script>\r\n";
			// refreshFilter fills FILTER_PROCESSID and ID_USER_DELEGATOR in FORM_REDIRECT and
			// submits it. That form is only written at the end of the page, which works because
			// the function runs on user action, after the page has loaded.
			pageController.Write(scriptFilterRefresh);

			// FORM_SEARCH posts back to the same script with QUERY set to STATISTICS and every
			// filter value, so a resubmission reproduces the current view.
			pageController.Write(@"<form style=""margin:0px;"" method=""POST"" id=""FORM_SEARCH"" action=""" + pageController.ScriptPath + @""">", false);
			pageController.RegisterHiddenField("QUERY", "STATISTICS");
			pageController.RegisterHiddenField("NEWPROCESS", "FALSE");
			pageController.RegisterHiddenField("TYPE", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESS", filterProcess);
			pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", filterProcessVersion);
			pageController.RegisterHiddenField("FILTER_FOLDER", filterFolder);
			pageController.RegisterHiddenField("FILTER_CATEGORY", filterCategory);
			pageController.RegisterHiddenField("REQUESTER", requester);
			// PERIOD is read again from the request because strPeriod has lost its two-character
			// prefix. The four date fields are also echoed as sent, not as the converted UTC
			// values.
			pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", string.Empty));
			pageController.RegisterHiddenField("DATE_START", pageController.GetHttpParameter("DATE_START", string.Empty));
			pageController.RegisterHiddenField("DATE_CLOSE", pageController.GetHttpParameter("DATE_CLOSE", string.Empty));
			pageController.RegisterHiddenField("DATE_START_ISO", pageController.GetHttpParameter("DATE_START_ISO", string.Empty));
			pageController.RegisterHiddenField("DATE_CLOSE_ISO", pageController.GetHttpParameter("DATE_CLOSE_ISO", string.Empty));
			pageController.RegisterHiddenField("TEST", test);
			// The original FILTER_PROCESSID is echoed, including -1 when it was absent, even when
			// a process name was derived from it.
			pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
			// These fields pass request values through unchanged, written as empty strings when
			// absent; this method does not read them for its own queries.
			pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
			pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", string.Empty));
			pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", string.Empty));
			pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", string.Empty));
			pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", string.Empty));
			pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", string.Empty));
			pageController.Write(@"</form>");

			// The hidden chart form is always written; popup mode hides it with CSS further down.
			Helper.BuildChartHiddenForm(pageController);

			if (!popupMode)
			{
				// The saved-view elements are skipped in popup mode and receive intProcessId,
				// which is -1 when no process is known.
				pageController.BuildViewElements("show.aspx", "SEARCH_VIEW_SAVE", intProcessId);
			}

			if (popupMode)
			{
				// In popup mode the page gets a transparent background and the ReportPagePopup
				// class, and hides its report links and chart form. Through the parent window, it
				// shows the container two levels above its iframe element and hides the loading
				// indicator. This needs the page to run inside an iframe whose parent has jQuery.
				pageController.Write(@"<script>");
				pageController.Write(@"$(""html"").css(""background-color"", ""transparent"");");
				pageController.Write(@"$(""body"").addClass(""ReportPagePopup"");");
				pageController.Write(@"$("".ReportLinks"").css(""display"", ""none"");");
				pageController.Write(@"$(""#HiddenChartForm"").css(""display"", ""none"");");
				pageController.Write(@"window.parent.$(""#""+window.frameElement.id).parent().parent().css(""display"",""block"");");
				pageController.Write(@"window.parent.$(""#""+window.frameElement.id).parent().find(""#loading-indicator-wrapper"").hide();");
				pageController.Write(@"</script>");
			}

			// Every statistic call below takes the same criteria, UTC bounds, limited-access flag
			// and sub-filter, so the summary figures agree with one another.
			int nbOfdifferentRequester = objGeneralReportManager.CountNbOfDifferentRequester(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfOverdueRequestInProgress = objGeneralReportManager.CountNbOfOverdueRequestInProgress(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfRunningRequestWithOverdueActions = objGeneralReportManager.CountNbOfRunningRequestWithOverdueActions(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfClosedRequests = objGeneralReportManager.CountNbOfClosedRequests(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfClosedRequestsWithOverdue = objGeneralReportManager.CountNbOfClosedRequestsWithOverdue(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfClosedRequestsWithOverdueActions = objGeneralReportManager.CountNbOfClosedRequestsWithOverdueActions(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			double averageOfRealizationDuration = objGeneralReportManager.GetAverageOfRealizationDuration(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			double averageOfRealizationDurationExceptOverdue = objGeneralReportManager.GetAverageOfRealizationDurationExceptOverdue(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			// The per-day figure comes back already computed as an integer from the manager.
			int nbOfRequestsPerDay = objGeneralReportManager.CountNbOfRequestsPerDay(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			// The top-process query also receives ReportsTopProcessesNumber, and the same limit is
			// applied again to the rows before rendering.
			DataSet dsResultsTopProcess = objGeneralReportManager.GetResultsForTopProcess(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.ReportsTopProcessesNumber,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			int nbOfRunningRequest = objGeneralReportManager.CountNbOfRunningRequest(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			// Both averages are turned into text with six localized unit labels, from seconds up
			// to years, through the manager's FormatDuration.
			string averageTimeSpan = objGeneralReportManager.FormatDuration(
				averageOfRealizationDuration,
				pageController.GetLabel(ApplicationLabels.GeneralListSecond),
				pageController.GetLabel(ApplicationLabels.GeneralListMinute),
				pageController.GetLabel(ApplicationLabels.GeneralListHour),
				pageController.GetLabel(ApplicationLabels.GeneralListDay),
				pageController.GetLabel(ApplicationLabels.GeneralListMonth),
				pageController.GetLabel(ApplicationLabels.GeneralListYear));
			string averageTimeSpanExceptOverdue = objGeneralReportManager.FormatDuration(
				averageOfRealizationDurationExceptOverdue,
				pageController.GetLabel(ApplicationLabels.GeneralListSecond),
				pageController.GetLabel(ApplicationLabels.GeneralListMinute),
				pageController.GetLabel(ApplicationLabels.GeneralListHour),
				pageController.GetLabel(ApplicationLabels.GeneralListDay),
				pageController.GetLabel(ApplicationLabels.GeneralListMonth),
				pageController.GetLabel(ApplicationLabels.GeneralListYear));

			// The three participant result sets are fetched here, before any output is flushed,
			// and each is disposed once its table has been written.
			DataSet dsResultsByRequester = objGeneralReportManager.GetResultsByRequesterVolume(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter
				);
			DataSet dsResultsByParticipantVolume = objGeneralReportManager.GetResultsByParticipantVolume(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);
			DataSet dsResultsByParticipantDuration = objGeneralReportManager.GetResultsByParticipantDuration(
				objFilterCriteriaCol,
				dateFrom,
				dateTo,
				pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight,
				subFilter);

			// withLeadTime controls the three overdue rows of the summary table.
			// withAcceptedAtDate controls the extra columns and pie options in the participant
			// tables. Both are checked against the visible process ids only.
			bool withLeadTime = objGeneralReportManager.ProcessWithLeadTimeExists(sc);
			bool withAcceptedAtDate = objGeneralReportManager.ActionWithLeadTimeExists(sc);


			pageController.Write(@"<table class=""MainSection"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""Cell""><span class=""Title"">" + pageController.GetLabel(ApplicationLabels.RealTimeListHeaderRequest) + @"</span></td>");
			pageController.Write(@"</tr>");
			pageController.Write(@"</table>");

			pageController.Write(@"<table class=""TableHeader"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""Cell""><span class=""Label"">" + pageController.GetLabel(ApplicationLabels.RealTimeListHeaderGeneral) + @"</span></td>");
			pageController.Write(@"</tr>");
			pageController.Write(@"</table>");

			// Rows alternate between Row and AltRow. Each written row flips the flag, and the
			// conditional rows flip it only when they are written, so the colors keep alternating
			// whichever rows are shown.
			bool highlightRowIndexIsOdd = true;
			pageController.Write(@"<table class=""Table"" cellspacing=""0"" cellpadding=""0"">");

			// onmouseover switches the row to its HighLight class variant, and onmouseout restores
			// the plain class.
			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel(ApplicationLabels.GeneralListNbDifferentRequesters) + @"</span>");
			pageController.Write(@"</td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write("<span class=\"Label\">" + nbOfdifferentRequester.ToString()+ @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfRunningRequests) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + nbOfRunningRequest.ToString()+ @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			// This and the other withLeadTime rows are shown only when the visible processes
			// include one with lead time.
			if (withLeadTime)
			{
				pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
				pageController.Write(@"<td class=""InformationCellText"">", false);
				pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfOverdueRequestsInProgress) + @"</span></td>");
				pageController.Write(@"<td class=""InformationCellNumeric"">", false);
				pageController.Write(@"<span class=""Label"">" + nbOfOverdueRequestInProgress.ToString()+ @"</span></td>");
				pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
				pageController.Write(@"</tr>");
				highlightRowIndexIsOdd = !highlightRowIndexIsOdd;
			}

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfRunningWithOverdueActions) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + nbOfRunningRequestWithOverdueActions.ToString() + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfClosedRequests) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + nbOfClosedRequests.ToString()+ @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			if (withLeadTime)
			{
				pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
				pageController.Write(@"<td class=""InformationCellText"">", false);
				pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfClosedRequestsWithOverdue) + @"</span></td>");
				pageController.Write(@"<td class=""InformationCellNumeric"">", false);
				pageController.Write(@"<span class=""Label"">" + nbOfClosedRequestsWithOverdue.ToString()+ @"</span></td>");
				pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
				pageController.Write(@"</tr>");
				highlightRowIndexIsOdd = !highlightRowIndexIsOdd;
			}

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfClosedRequestsWithOverdueActions) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + nbOfClosedRequestsWithOverdueActions.ToString()+ @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListAverageOfDuration) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + averageTimeSpan + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			if (withLeadTime)
			{
				pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
				pageController.Write(@"<td class=""InformationCellText"">", false);
				pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListAverageOfDurationExceptOverdue) + @"</span></td>");
				pageController.Write(@"<td class=""InformationCellNumeric"">", false);
				pageController.Write(@"<span class=""Label"">" + averageTimeSpanExceptOverdue + @"</span></td>");
				pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
				pageController.Write(@"</tr>");
				highlightRowIndexIsOdd = !highlightRowIndexIsOdd;
			}

			pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
			pageController.Write(@"<td class=""InformationCellText"">", false);
			pageController.Write(@"<span class=""MainLabel"">" + pageController.GetLabel(ApplicationLabels.GeneralListNbOfRequestsPerDay) + @"</span></td>");
			pageController.Write(@"<td class=""InformationCellNumeric"">", false);
			pageController.Write(@"<span class=""Label"">" + nbOfRequestsPerDay.ToString()+ @"</span></td>");
			pageController.Write(@"<td class=""InformationCellSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

			pageController.Write(@"</table>");

			// Tables.Contains("RESULT") and Tables["Result"] reach the same table, because DataSet
			// table-name lookups ignore case when only one table matches. The section is skipped
			// entirely when the result has no rows.
			if (dsResultsTopProcess.Tables.Contains("RESULT") && dsResultsTopProcess.Tables["RESULT"].Rows.Count > 0)
			{
				string controlPrefix = "GeneralTopProcess";

				pageController.Write(@"<table class=""TableHeader"" cellspacing=""0"" cellpadding=""0"">");
				pageController.Write(@"<tr class=""Row"">");
				pageController.Write(@"<td class=""Cell""><span class=""Label"">" + pageController.GetLabel(ApplicationLabels.GeneralListTopProcess) + @"</span></td>");
				pageController.Write(@"<td class=""CellDisplayView"">", false);

				pageController.Write(@"<span class=""Label"">" + pageController.GetLabel(ApplicationLabels.RequestsByRequesterViewTypeLabel) + @"</span>", false);

				// The select calls showView with its value and controlPrefix. "TableDataView" is
				// the default table view, and the other values join a localized title, ",,Master,"
				// and a chart type, with an extra trailing number for pies.
				pageController.Write(@"<select class=""Select"" id=""" + controlPrefix + @"DataViewType"" onchange=""showView(this.value, '" + controlPrefix + @"', true);"">", false);

				pageController.Write(@"<option selected=""selected"" value=""TableDataView"">" + pageController.GetLabel(ApplicationLabels.GeneralTopProcessDataTable) + @"</option>", false);
				pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.GeneralTopProcessTitle_Bar) + @",,Master,Master_Bar"">" + pageController.GetLabel(ApplicationLabels.GeneralTopProcess_Bar) + @"</option>", false);
				pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.GeneralTopProcessTitle_1_Pie) + @",,Master,Master_Pie,-1"">" + pageController.GetLabel(ApplicationLabels.GeneralTopProcess_1_Pie) + @"</option>", false);
				
				pageController.Write(@"</select>", false);

				pageController.Write(@"</td>");

				pageController.Write(@"</tr>");
				pageController.Write(@"</table>");

				// The div id, the select id and the prefix handed to BuildChartHtml all derive
				// from controlPrefix, so they must stay in step.
				pageController.Write(@"<div id=""" + controlPrefix + @"TableData"">");
				pageController.Write(@"<table class=""Table"" cellspacing=""0"" cellpadding=""0"">");
				pageController.Write(@"<tr class=""Row"">");
				pageController.Write(@"<td class=""CellHeaderText"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListProcess) + @"</a></td>");
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListREQUESTS) + @"</a></td>");
				pageController.Write(@"<td class=""CellHeaderSpacing"">&nbsp;</td>");
				pageController.Write(@"</tr>");

				// The rows are trimmed to ReportsTopProcessesNumber before rendering, so the table
				// and the chart data show the same rows.
				Helper.ApplyDataTableRowsLimit(
					dsResultsTopProcess,
					"Result",
					pageController.ReportsTopProcessesNumber);

				IEnumerator dataAccessEnumerator = dsResultsTopProcess.Tables["Result"].DefaultView.GetEnumerator();
				// The flag is reset to false and flipped before each row, so the first data row
				// always gets the Row class.
				highlightRowIndexIsOdd = false;
				while (dataAccessEnumerator.MoveNext())
				{
					var dataAccess =
						(DataRowView) dataAccessEnumerator.Current;
					highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

					pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");
					pageController.Write(@"<td class=""CellText"">", false);
					// Process names are HTML-encoded, while the integer count is written directly.
					pageController.Write(@"<span class=""Label"">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "n2")) + @"</span></td>");
					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write(@"<span class=""Label"">" + DataAccess.GetInt32FieldValue(dataAccess, "RES") + @"</span></td>");
					pageController.Write(@"<td class=""CellSpacing"">&nbsp;</td>");
					pageController.Write(@"</tr>");
				}
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");

				// The sort runs after the HTML table is written, so it changes only the order of
				// the chart data, not the rows already sent.
				Helper.SortDataTable(dsResultsTopProcess, "Result", "RES", "ASC");

				// Columns name
				dsResultsTopProcess.Tables["Result"].Columns["n2"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralTopProcessListProcess);
				// The columns are renamed to localized headers only after the sort, because the
				// sort refers to the RES column by name.
				dsResultsTopProcess.Tables["Result"].Columns["RES"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralTopProcessListRequests);

				// The chart markup is built from the trimmed, sorted and renamed data set.
				Helper.BuildChartHtml(pageController, controlPrefix, dsResultsTopProcess);
			}

			// Buffering is switched off and everything written so far is sent to the client. Later
			// writes go out as they are made.
			pageController.Response.BufferOutput = false;
			pageController.Response.Flush();

			// The top-process set is disposed whether or not its section was shown.
			dsResultsTopProcess.Dispose();

			// Results by requester
			if (dsResultsByRequester.Tables["RESULT"].Rows.Count > 0 || dsResultsByParticipantVolume.Tables["RESULT"].Rows.Count > 0 || dsResultsByParticipantDuration.Tables["RESULT"].Rows.Count > 0)
			{
				// The Participants heading appears only when at least one of the three participant
				// sets has rows. The three section tables below are written in every case.
				pageController.Write(@"<div class=""Spacer"">&nbsp;</div>");

				pageController.Write(@"<table class=""MainSection"" cellspacing=""0"" cellpadding=""0"">");
				pageController.Write(@"<tr class=""Row"">");
				pageController.Write(@"<td class=""Cell""><span class=""Title"">" + pageController.GetLabel(ApplicationLabels.GeneralListParticipants) + @"</span></td>");
				pageController.Write(@"</tr>");
				pageController.Write(@"</table>");
			}

			// Results by requester (general)
			string controlPrefixGeneral = "ActivityParticipantsRequestsVolume";
			pageController.Write(@"<table class=""TableHeader"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""Cell""><span class=""Label"">" + pageController.GetLabel(ApplicationLabels.GeneralListByRequesterVolume) + @"</span></td>");
			// The chart view selector is offered only when there are requester rows to chart.
			if (dsResultsByRequester.Tables["Result"].Rows.Count > 0)
			{
				pageController.Write(@"<td class=""CellDisplayView"">", false);

				pageController.Write(@"<span class=""Label"">" + pageController.GetLabel(ApplicationLabels.RequestsByRequesterViewTypeLabel) + @"</span>", false);

				pageController.Write(@"<select class=""Select"" id=""" + controlPrefixGeneral + @"DataViewType"" onchange=""showView(this.value, '" + controlPrefixGeneral + @"', true);"">", false);

				pageController.Write(@"<option selected=""selected"" value=""TableDataView"">" + pageController.GetLabel(ApplicationLabels.RealTimeRequestsByRequesterDataTable) + @"</option>", false);
				pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_Bar) + @",,Master,Master_Bar"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_Bar) + @"</option>", false);
				// With accepted-at dates there are seven pie choices, numbered 2 to 8. Without
				// them, pies 3 and 6 are left out, matching the RESULT3 and RESULT6 columns
				// removed below, and the remaining five are numbered 2 to 6.
				if (withAcceptedAtDate)
				{
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_1_Pie) + @",,Master,Master_Pie,2"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_1_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_2_Pie) + @",,Master,Master_Pie,3"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_2_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_3_Pie) + @",,Master,Master_Pie,4"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_3_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_4_Pie) + @",,Master,Master_Pie,5"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_4_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_5_Pie) + @",,Master,Master_Pie,6"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_5_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_6_Pie) + @",,Master,Master_Pie,7"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_6_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_7_Pie) + @",,Master,Master_Pie,8"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_7_Pie) + @"</option>", false);
				}
				else
				{
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_1_Pie) + @",,Master,Master_Pie,2"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_1_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_2_Pie) + @",,Master,Master_Pie,3"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_2_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_4_Pie) + @",,Master,Master_Pie,4"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_4_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_5_Pie) + @",,Master,Master_Pie,5"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_5_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolumeTitle_7_Pie) + @",,Master,Master_Pie,6"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsRequestsVolume_7_Pie) + @"</option>", false);
				}
				pageController.Write(@"</select>", false);

				pageController.Write(@"</td>");
			}
			pageController.Write(@"</tr>");
			pageController.Write(@"</table>");
			pageController.Write(@"<div id=""" + controlPrefixGeneral + @"TableData"">");
			pageController.Write(@"<table class=""Table"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""CellHeaderText"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListRequester) + @"</a></td>");
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListStarted) + @"</a></td>");
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListRunning) + @"</a></td>");
			// Conditional header cells sit in the same positions as the conditional cells of each
			// row and the columns kept in the chart data, so the three must change together.
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListInProgressAndOverdue) + @"</a></td>");
			}
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListInProgressWithOverdueActions) + @"</a></td>");

			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListClosed) + @"</a></td>");
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListClosedAndOverdue) + @"</a></td>");
			}
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListClosedWithOverdueAction) + @"</a></td>");

			pageController.Write(@"<td class=""CellHeaderSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");

			// The requester rows are limited to ReportsTopRequestersNumber before rendering and
			// charting.
			if (dsResultsByRequester.Tables["Result"].Rows.Count > 0)
			{
				Helper.ApplyDataTableRowsLimit(
					dsResultsByRequester,
					"Result",
					pageController.ReportsTopRequestersNumber);

				IEnumerator dataAccessEnumerator = dsResultsByRequester.Tables["Result"].DefaultView.GetEnumerator();
				highlightRowIndexIsOdd = false;
				while (dataAccessEnumerator.MoveNext())
				{
					var dataAccess =
						(DataRowView) dataAccessEnumerator.Current;
					highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

					pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");

					pageController.Write(@"<td class=""CellText"">", false);
					pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "NAME")) + "</span>", false);
					// The process name is shown next to the requester only when no folder title
					// was found.
					if (string.IsNullOrEmpty(folderName))
					{
						pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "PROCESSNAME")) + "</span></td>");
					}

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT1") + "</span></td>");

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT2") + "</span></td>");

					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT3") + "</span></td>");
					}
					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT4") + "</span></td>");
					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT5") + "</span></td>");
					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT6") + "</span></td>");
					}
					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT7") + "</span></td>");

					pageController.Write(@"<td class=""CellSpacing"">&nbsp;</td>");
					pageController.Write(@"</tr>");
				}
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");

				// After the rows are rendered, the first table's columns are renamed to the same
				// localized headers used in the HTML, so the chart data carries those names.
				dsResultsByRequester.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListRequester);
				dsResultsByRequester.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListStarted);
				dsResultsByRequester.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListRunning);
				if (withAcceptedAtDate)
				{
					dsResultsByRequester.Tables[0].Columns["RESULT3"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListInProgressAndOverdue);
				}
				else
				{
					// Without accepted-at dates, RESULT3 is removed so the chart data has only the
					// columns the table shows; RESULT6 is removed the same way below.
					dsResultsByRequester.Tables[0].Columns.Remove("RESULT3");
				}
				dsResultsByRequester.Tables[0].Columns["RESULT4"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListInProgressWithOverdueActions);
				dsResultsByRequester.Tables[0].Columns["RESULT5"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListClosed);
				if (withAcceptedAtDate)
				{
					dsResultsByRequester.Tables[0].Columns["RESULT6"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListClosedAndOverdue);
				}
				else
				{
					dsResultsByRequester.Tables[0].Columns.Remove("RESULT6");
				}
				dsResultsByRequester.Tables[0].Columns["RESULT7"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListClosedWithOverdueAction);

				// Runs after all renames and removals and just before BuildChartHtml, on the first
				// table, with 0 and 1 as its column arguments.
				Helper.AddSuffixForDuplicateValueInColumn(
					dsResultsByRequester,
					dsResultsByRequester.Tables[0].TableName,
					0,
					1
					);

				Helper.BuildChartHtml(
					pageController,
					controlPrefixGeneral,
					dsResultsByRequester);
			}
			else
			{
				// With no rows, only the header row was written, and the table and its div are
				// closed here.
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");
			}
			// The requester set is disposed once its table and chart are written.
			dsResultsByRequester.Dispose();

			// Results by actors (general)
			string controlPrefixWithActor = "ActivityParticipantsActionsVolume";
			pageController.Write(@"<table class=""TableHeader"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""Cell""><span class=""Label"">" + pageController.GetLabel(ApplicationLabels.GeneralListByParticipantVolume) + @"</span></td>");
			if (dsResultsByParticipantVolume.Tables["Result"].Rows.Count > 0)
			{
				pageController.Write(@"<td class=""CellDisplayView"">", false);

				pageController.Write(@"<span class=""Label"">" + pageController.GetLabel(ApplicationLabels.RequestsByRequesterViewTypeLabel) + @"</span>", false);

				pageController.Write(@"<select class=""Select"" id=""" + controlPrefixWithActor + @"DataViewType"" onchange=""showView(this.value, '" + controlPrefixWithActor + @"', true);"">", false);

				pageController.Write(@"<option selected=""selected"" value=""TableDataView"">" + pageController.GetLabel(ApplicationLabels.RealTimeRequestsByRequesterDataTable) + @"</option>", false);
				pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_Bar) + @",,Master,Master_Bar"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_Bar) + @"</option>", false);
				// With accepted-at dates there are six pie choices, numbered 2 to 7. Without them,
				// only pies 1, 3, 5 and 6 are offered, numbered 2 to 5, matching the RESULT2 and
				// RESULT4 columns removed below.
				if (withAcceptedAtDate)
				{
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_1_Pie) + @",,Master,Master_Pie,2"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_1_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_2_Pie) + @",,Master,Master_Pie,3"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_2_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_3_Pie) + @",,Master,Master_Pie,4"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_3_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_4_Pie) + @",,Master,Master_Pie,5"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_4_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_5_Pie) + @",,Master,Master_Pie,6"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_5_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_6_Pie) + @",,Master,Master_Pie,7"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_6_Pie) + @"</option>", false);
				}
				else
				{
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_1_Pie) + @",,Master,Master_Pie,2"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_1_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_3_Pie) + @",,Master,Master_Pie,3"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_3_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_5_Pie) + @",,Master,Master_Pie,4"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_5_Pie) + @"</option>", false);
					pageController.Write(@"<option value=""" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolumeTitle_6_Pie) + @",,Master,Master_Pie,5"">" + pageController.GetLabel(ApplicationLabels.ActivityParticipantsActionsVolume_6_Pie) + @"</option>", false);
				}
				pageController.Write(@"</select>", false);

				pageController.Write(@"</td>");
			}
			pageController.Write(@"</tr>");
			pageController.Write(@"</table>");
			pageController.Write(@"<div id=""" + controlPrefixWithActor + @"TableData"">");
			pageController.Write(@"<table class=""Table"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""CellHeaderText"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListActor) + @"</a></td>");

			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListRunning) + @"</a></td>");
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListInProgressAndOverdue) + @"</a></td>");
			}

			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListClosed) + @"</a></td>");
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListClosedAndOverdue) + @"</a></td>");
			}

			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListToAssign) + @"</a></td>");

			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListToAccept) + @"</a></td>");

			pageController.Write(@"<td class=""CellHeaderSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");

			if (dsResultsByParticipantVolume.Tables["Result"].Rows.Count > 0)
			{
				// Participant rows are limited to ReportsTopParticipantsNumber; the duration
				// section below uses the same limit.
				Helper.ApplyDataTableRowsLimit(
					dsResultsByParticipantVolume,
					"Result",
					pageController.ReportsTopParticipantsNumber);

				IEnumerator dataAccessEnumerator = dsResultsByParticipantVolume.Tables["Result"].DefaultView.GetEnumerator();
				highlightRowIndexIsOdd = false;
				while (dataAccessEnumerator.MoveNext())
				{
					var dataAccess =
						(DataRowView) dataAccessEnumerator.Current;
					highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

					pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");

					pageController.Write(@"<td class=""CellText"">", false);
					pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "NAME")) + "</span>", false);
					if (string.IsNullOrEmpty(folderName))
					{
						pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "PROCESSNAME")) + "</span></td>");
					}

					// RESULT1, RESULT3, RESULT5 and RESULT6 are always shown. RESULT2 and RESULT4
					// appear only with accepted-at dates, in step with the header cells above.
					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT1") + "</span></td>");
					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT2") + "</span></td>");
					}

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT3") + "</span></td>");
					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT4") + "</span></td>");
					}

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT5") + "</span></td>");

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + DataAccess.GetInt32FieldValue(dataAccess, "RESULT6") + "</span></td>");

					pageController.Write(@"<td class=""CellSpacing"">&nbsp;</td>");
					pageController.Write(@"</tr>");
				}
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");

				// The renames mirror the header labels. RESULT2 and RESULT4 are either renamed or
				// removed, so the chart data keeps the same columns as the HTML table.
				dsResultsByParticipantVolume.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListActor);
				dsResultsByParticipantVolume.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListRunning);
				dsResultsByParticipantVolume.Tables[0].Columns["RESULT3"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListClosed);
				if (withAcceptedAtDate)
				{
					dsResultsByParticipantVolume.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListInProgressAndOverdue);
					dsResultsByParticipantVolume.Tables[0].Columns["RESULT4"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListClosedAndOverdue);
				}
				else
				{
					dsResultsByParticipantVolume.Tables[0].Columns.Remove("RESULT2");
					dsResultsByParticipantVolume.Tables[0].Columns.Remove("RESULT4");
				}
				dsResultsByParticipantVolume.Tables[0].Columns["RESULT5"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListToAssign);
				dsResultsByParticipantVolume.Tables[0].Columns["RESULT6"].ColumnName = pageController.GetLabel(ApplicationLabels.GeneralListToAccept);

				// As in the requester section, this runs after the column changes and just before
				// the chart markup is built.
				Helper.AddSuffixForDuplicateValueInColumn(
					dsResultsByParticipantVolume,
					dsResultsByParticipantVolume.Tables[0].TableName,
					0,
					1
					);

				Helper.BuildChartHtml(
					pageController,
					controlPrefixWithActor,
					dsResultsByParticipantVolume);
			}
			else
			{
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");
			}
			dsResultsByParticipantVolume.Dispose();

			// Results by actors (duration)
			string controlPrefixWithActorDuration = "ActivityParticipantsActionsDuration";
			// The duration section has no view selector and no chart; it renders only a table.
			pageController.Write(@"<table class=""TableHeader"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""Cell""><span class=""Label"">" + pageController.GetLabel(ApplicationLabels.GeneralListByParticipantDuration) + @"</span></td>");
			pageController.Write(@"</tr>");
			pageController.Write(@"</table>");
			pageController.Write(@"<div id=""" + controlPrefixWithActorDuration + @"TableData"">");
			pageController.Write(@"<table class=""Table"" cellspacing=""0"" cellpadding=""0"">");
			pageController.Write(@"<tr class=""Row"">");
			pageController.Write(@"<td class=""CellHeaderText"" >", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListActor) + @"</a></td>");
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListRealization) + @"</a></td>");
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListRealizationExceptOverdue) + @"</a></td>");
			}
			pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
			pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListAccepted) + @"</a></td>");
			if (withAcceptedAtDate)
			{
				pageController.Write(@"<td class=""CellHeaderNumeric"">", false);
				pageController.Write(@"<a class=""Link"">" + pageController.GetLabel(ApplicationLabels.GeneralListAcceptedExceptOverdue) + @"</a></td>");
			}
			pageController.Write(@"<td class=""CellHeaderSpacing"">&nbsp;</td>");
			pageController.Write(@"</tr>");
			if (dsResultsByParticipantDuration.Tables["Result"].Rows.Count > 0)
			{
				// The duration rows get the same ReportsTopParticipantsNumber limit as the volume
				// rows.
				Helper.ApplyDataTableRowsLimit(
					dsResultsByParticipantDuration,
					"Result",
					pageController.ReportsTopParticipantsNumber);

				IEnumerator dataAccessEnumerator = dsResultsByParticipantDuration.Tables["Result"].DefaultView.GetEnumerator();
				highlightRowIndexIsOdd = false;
				while (dataAccessEnumerator.MoveNext())
				{
					var dataAccess =
						(DataRowView) dataAccessEnumerator.Current;
					highlightRowIndexIsOdd = !highlightRowIndexIsOdd;

					pageController.Write(@"<tr class=""" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @""" onmouseover=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + "HighLight" + @"'"" onmouseout=""this.className='" + (highlightRowIndexIsOdd ? "Row" : "AltRow") + @"'"">");

					pageController.Write(@"<td class=""CellText"">", false);
					pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "NAME")) + "</span>", false);
					if (string.IsNullOrEmpty(folderName))
					{
						pageController.Write("<span class=\"Label\">" + HttpUtility.HtmlEncode(DataAccess.GetStringFieldValue(dataAccess, "PROCESSNAME")) + "</span></td>");
					}

					pageController.Write(@"<td class=""CellNumeric"">", false);
					// Each duration goes through the manager's FormatDuration with the six unit
					// labels; 0 is passed as the third argument of GetDoubleFieldValue.
					pageController.Write("<span class=\"Label\">" + objGeneralReportManager.FormatDuration(DataAccess.GetDoubleFieldValue(dataAccess, "RESULT1", 0), pageController.GetLabel(ApplicationLabels.GeneralListSecond), pageController.GetLabel(ApplicationLabels.GeneralListMinute), pageController.GetLabel(ApplicationLabels.GeneralListHour), pageController.GetLabel(ApplicationLabels.GeneralListDay), pageController.GetLabel(ApplicationLabels.GeneralListMonth), pageController.GetLabel(ApplicationLabels.GeneralListYear)) + "</span></td>");

					// RESULT2 and RESULT4 appear only with accepted-at dates, matching the two
					// conditional header cells of this table.
					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + objGeneralReportManager.FormatDuration(DataAccess.GetDoubleFieldValue(dataAccess, "RESULT2", 0), pageController.GetLabel(ApplicationLabels.GeneralListSecond), pageController.GetLabel(ApplicationLabels.GeneralListMinute), pageController.GetLabel(ApplicationLabels.GeneralListHour), pageController.GetLabel(ApplicationLabels.GeneralListDay), pageController.GetLabel(ApplicationLabels.GeneralListMonth), pageController.GetLabel(ApplicationLabels.GeneralListYear)) + "</span></td>");
					}

					pageController.Write(@"<td class=""CellNumeric"">", false);
					pageController.Write("<span class=\"Label\">" + objGeneralReportManager.FormatDuration(DataAccess.GetDoubleFieldValue(dataAccess, "RESULT3", 0), pageController.GetLabel(ApplicationLabels.GeneralListSecond), pageController.GetLabel(ApplicationLabels.GeneralListMinute), pageController.GetLabel(ApplicationLabels.GeneralListHour), pageController.GetLabel(ApplicationLabels.GeneralListDay), pageController.GetLabel(ApplicationLabels.GeneralListMonth), pageController.GetLabel(ApplicationLabels.GeneralListYear)) + "</span></td>");

					if (withAcceptedAtDate)
					{
						pageController.Write(@"<td class=""CellNumeric"">", false);
						pageController.Write("<span class=\"Label\">" + objGeneralReportManager.FormatDuration(DataAccess.GetDoubleFieldValue(dataAccess, "RESULT4", 0), pageController.GetLabel(ApplicationLabels.GeneralListSecond), pageController.GetLabel(ApplicationLabels.GeneralListMinute), pageController.GetLabel(ApplicationLabels.GeneralListHour), pageController.GetLabel(ApplicationLabels.GeneralListDay), pageController.GetLabel(ApplicationLabels.GeneralListMonth), pageController.GetLabel(ApplicationLabels.GeneralListYear)) + "</span></td>");
					}

					pageController.Write(@"<td class=""CellSpacing"">&nbsp;</td>");
					pageController.Write(@"</tr>");
				}
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");
			}
			else
			{
				// With no duration rows, the table holds only its header row and is closed here.
				pageController.Write(@"</table>");
				pageController.Write(@"</div>");
			}
			dsResultsByParticipantDuration.Dispose();

			// FORM_REDIRECT posts into the WFGEN_MAIN frame, and the refreshFilter script written
			// earlier fills its FILTER_PROCESSID and ID_USER_DELEGATOR fields before submitting
			// it.
			pageController.Write(@"<form style=""margin:0px;"" method=""POST""  id=""FORM_REDIRECT"" action=""" + pageController.ScriptPath + @""" target=""WFGEN_MAIN"">", false);
			pageController.RegisterHiddenField("QUERY", "STATISTICS");
			pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", "");
			pageController.Write(@"</form>");

			if (!popupMode)
			{
				// The selected displays are restored only outside popup mode, the same condition
				// under which the view elements were written.
				pageController.Write(@"<script>showSelectedDisplays();</script>");
			}

			pageController.Write(@"</body>");
			pageController.Write(@"</html>");
		}
	}
}
