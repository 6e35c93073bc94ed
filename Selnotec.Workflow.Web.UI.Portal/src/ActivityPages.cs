/*
 * Builds the by-process statistics page as one HTML response written through the page controller.
 * After a role check, it turns the HTTP parameters into a UTC date range and resolves the selected
 * process. It then assembles a shared filter collection, row condition, SQL parameter table and
 * super-user query string, which every report query receives. A report manager chosen by license
 * edition runs the queries in two guarded blocks. Request figures and the top-requester table are
 * written and flushed first. Action figures, top participants, per-action volume and per-action
 * duration follow, after the requester filter is moved from the request table to the action table.
 */
using System;
using System.Data;
using System.Collections;
using Selnotec.Web.UI;

// This namespace contains classes pertaining to the business logic of the .NET portal

namespace Selnotec.Workflow.Web.UI.Portal
{
    public partial class ActivityPages
    {
        /// <summary>
        /// Show activity by process Reports
        /// </summary>
        /// <param name="pageController">PageController object.</param>
        public static void ShowActivityByProcessReports(PageController pageController)
        {
            // Output values are filled in two separate try blocks further down. Each block returns
            // on failure, so the rendering code only runs once every value has been assigned.
            string strCondition = null, strAverageDuration, strAverageDurationExceptOverdue, strSuperUserRequests, strProcessDescription = null;
            // Set only in the second try block, from lead-time checks on the visible process IDs.
            // They decide whether the overdue rows, the overdue columns of both action tables and
            // the overdue pie options are written at all. Each flag is tested again at every spot
            // where such an item could appear.
            bool hasLeadTimeInDurationReports, hasLeadTimeInActionReports;
            // The request counts are read while the requester filter points at WFPROCESS_INST. The
            // action counts are read after it has been moved to WFACTIVITY_INST. Each group must
            // stay on its side of that switch, or it would be filtered on the wrong table.
            int nbOfRequestsOverdueInProgress, NbOfClosedRequestsWithOverdue, nbOfParticipant, nbOfRunningAction, NbOfOverdueAction, nbOfClosedAction, nbOfClosedActionWithOverdue, nbOfActionToAssign, nbOfActionToDo, nbOfDifferentRequesters, nbOfRunningRequests, nbOfRunningRequestsWithOverdueActions, NbOfClosedRequests, nbOfClosedRequestsWithOverdueActions;
            // A value of -1 means that no single process was resolved. The same value is used
            // later as an ID_PROCESS filter, which no process row matches.
            int processId = -1;
            // Average number of requests per day over the range. It is written with the default
            // double ToString, so its decimal separator and number of digits follow the current
            // culture rather than a fixed format.
            double NbOfRequestsPerDay;
            // Local calendar bounds used only for the period title. tmpDate2 is an exclusive end,
            // one day after the last day shown, which is why the title prints it one day earlier.
            DateTime tmpDate1, tmpDate2;
            // Every role allowed past the check below reaches one of the three assignment branches
            // in the first try block. The later filter code therefore reads its DefaultView
            // directly, without testing for null.
            DataTable tblProcess = null;
            // Filled only when a REQUESTER search string is posted. It supplies the requester ID
            // list and the title suffix, and it is disposed once the title has been built.
            DataSet dsRequesters = null;

            // Base user rights validation
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                // Returns before the report manager is built and before any HTML header is
                // written. No other part of the page is rendered for an unauthorized user.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // One dataset for each tabular section: top requesters, top participants, per-action
            // volume and per-action duration. Each is disposed right after its section has been
            // written.
            DataSet dsTopActionVolume, dsTopActionDuration, dsTopParticipant, dsTopRequester;
            DataRowView drView;
            // Row striping flag for the data rows of the top-requester, volume and duration
            // tables. Each of those loops sets it to false first and flips it before writing a
            // row, so the first data row always gets the "Row" class.
            bool isRowOdd;
            // A single enumerator variable is reused for every DataView loop on the page. Each
            // section assigns a fresh enumerator from its own table before reading, so no loop
            // continues where an earlier one stopped.
            System.Collections.IEnumerator enumerator;
            // Runs every report query on the page and also formats durations. It is built once
            // from the license edition below, then used by both try blocks and by the per-action
            // duration table near the end.
            Selnotec.Workflow.Processes.Runtime.ByProcessReportManager reportManager;
            // Retrieve HTTP attributes
            
            

            string strListOfRequester = String.Empty;
            // Stays an empty table unless the relevant-data dataset carries SQL parameters. The
            // same object is passed with strCondition to every count and top-N query, because the
            // condition text refers to those parameters.
            Hashtable parameters = new Hashtable();
            // A non-empty PERIOD replaces whatever dates the DATE_* parameters supplied, since
            // both branches of the PERIOD block below overwrite startDate and endDate.
            string chartPeriod = pageController.GetHttpParameter("PERIOD", String.Empty);
            // The ISO date parameters take priority. The older DATE_START and DATE_CLOSE
            // parameters are read only when neither ISO date was supplied.
            DateTime startDate = pageController.GetDateTimeHttpParameter("DATE_START_ISO", DateTime.MinValue);
            DateTime endDate = pageController.GetDateTimeHttpParameter("DATE_CLOSE_ISO", DateTime.MinValue);
            // The fallback runs only when both ISO values are missing. If just one ISO date is
            // posted, the other bound stays DateTime.MinValue and is not read from the older
            // parameter.
            if (startDate == DateTime.MinValue && endDate == DateTime.MinValue)
            {
                startDate = pageController.GetDateTimeHttpParameter("DATE_START", DateTime.MinValue);
                endDate = pageController.GetDateTimeHttpParameter("DATE_CLOSE", DateTime.MinValue);
            }

            // Empty means no process was named. The first try block can still fill it from
            // FILTER_PROCESSID, and the value as filled is what the search form posts back.
            string strProcessName = pageController.GetHttpParameter("FILTER_PROCESS", String.Empty);
            // Any value other than "ALL" counts as one specific version. The process list and the
            // main filter then match a single ID_PROCESS, and for limited supervisors the value is
            // parsed with Convert.ToInt32.
            string strProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
            // Sent unchanged into the requester lookup and back into the search form. It becomes a
            // TEST filter only when it differs from "ALL" in a case-insensitive comparison.
            string testValue = pageController.GetHttpParameter("TEST", "ALL");
            // -1 means no process ID was posted. The value is echoed unchanged into both the
            // search form and the redirect form, even when a name was resolved from it.
            int strProcessID = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            // The default "--" is the no-selection value. The folder-manager branch compares
            // against it to decide whether supervised processes are merged into the list.
            string strProcessFolder = pageController.GetHttpParameter("FILTER_FOLDER", "--");
            string strProcessCategory = pageController.GetHttpParameter("FILTER_CATEGORY", "--");
            // Popup mode hides the links and the chart form, skips the saved-view elements and
            // never calls showSelectedDisplays, so every section stays in its table view.
            bool isPopup = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
            // Search text for requesters. When present, the IDs of the matching users become an IN
            // filter on the queries, and the title either names a requester or says that none was
            // found.
            string requester = pageController.GetHttpParameter("REQUESTER");
            // PERIOD has the form of a two-character prefix followed by "a;b". A prefix starting
            // with "d" gives a relative range in ticks. Any other prefix gives a month number in
            // the current local year.
            if (!String.IsNullOrEmpty(chartPeriod))
            {
                // OrdinalIgnoreCase lets an upper-case "D" select the relative branch as well.
                // Every other prefix falls through to the month branch.
                if (chartPeriod.StartsWith("d", StringComparison.OrdinalIgnoreCase))
                {
                    // Drops the two-character prefix, so "a;b" is left for the split.
                    chartPeriod = chartPeriod.Remove(0, 2);
                    // Both parts must be present and must parse as Int64 tick offsets. The offsets
                    // are signed, so a negative value reaches into the past.
                    string[] filter = chartPeriod.Split(';');
                    // Each offset is added to the current UTC tick count. One day is 864000000000
                    // ticks (10,000,000 ticks per second times 86,400 seconds). So
                    // "0;864000000000" means today to tomorrow, and "-864000000000;0" means
                    // yesterday to today.
                    long localStartTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(filter[0]);
                    long localEndTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(filter[1]);
                    // Formatting with the short date pattern and parsing back drops the time of
                    // day, so each bound lands on local midnight. GetUtcFromLocal then turns those
                    // local midnights into the UTC bounds used by the queries.
                    tmpDate1 = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(localStartTicks), pageController.DateTimeFormat.ShortDatePattern));
                    tmpDate2 = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(localEndTicks), pageController.DateTimeFormat.ShortDatePattern));
                    startDate = pageController.GetUtcFromLocal(tmpDate1);
                    endDate = pageController.GetUtcFromLocal(tmpDate2);
                }
                else
                {
                    // Only filter[0] is read here, and anything after the semicolon is ignored. It
                    // must parse as an Int32 from 1 to 12, because the DateTime constructor below
                    // throws for any other month.
                    chartPeriod = chartPeriod.Remove(0, 2);
                    string[] filter = chartPeriod.Split(';');
                    // Builds the first day of the requested month in the local current year, and
                    // the range covers exactly one month. Example: with filter[0] equal to "3",
                    // the range is 1 March to 1 April of the current year.
                    tmpDate1 = new DateTime(Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern)).Year, Convert.ToInt32(filter[0]), 1);
                    // AddMonths rolls the year over. With month 12, the end becomes 1 January of
                    // the following year.
                    tmpDate2 = tmpDate1.AddMonths(1);
                    startDate = pageController.GetUtcFromLocal(tmpDate1);
                    endDate = pageController.GetUtcFromLocal(tmpDate2);
                }
            }
            else
            {
                // Chart period is empty, the value always comes from startDate and endDate.
                tmpDate1 = startDate;
                // The end of the range is moved one day forward so the chosen last day is included
                // in full. Example: a range of the 1st to the 3rd becomes the 1st at 00:00 to the
                // 4th at 00:00.
                tmpDate2 = endDate.AddDays(1);
                // Manually entered dates are treated as local calendar days. The time part is cut
                // off before converting to UTC.
                startDate = pageController.GetUtcFromLocal(new DateTime(startDate.Year, startDate.Month, startDate.Day));
                // The extra day makes endDate an exclusive bound. Example: a DATE_CLOSE of the 3rd
                // gives a UTC end equal to the local midnight that starts the 4th, which matches
                // tmpDate2.
                endDate = pageController.GetUtcFromLocal(new DateTime(endDate.Year, endDate.Month, endDate.Day).AddDays(1));
            }
			

             // Portal and workflow-engine editions pass the lists of providers and connection
             // strings, plus the distributed-statistics flag. Every other case, including a
             // missing license, uses the single database connection.
             if(pageController.LicenseProperties!=null)
            {
                // The portal and workflow-engine editions get the constructor that takes the lists
                // of provider names and connection strings. Every other edition gets the
                // single-connection constructor.
                if(pageController.LicenseProperties.Edition == LicenseProperties.Editions.ED_PORTAL || pageController.LicenseProperties.Edition == LicenseProperties.Editions.ED_WFENG)
                    reportManager = new Selnotec.Workflow.Processes.Runtime.ByProcessReportManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
                else
                    reportManager = new Selnotec.Workflow.Processes.Runtime.ByProcessReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }
            else
                reportManager = new Selnotec.Workflow.Processes.Runtime.ByProcessReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Validate data
            try
            {
                // Process filter
                if (String.IsNullOrEmpty(strProcessName) && strProcessID != -1)
                {
                    // Runs only when a process ID was posted without a name. The name found here
                    // makes the next block run too, which resolves processId again from that name
                    // and the posted version.
                    strProcessName = reportManager.GetProcessNameById(strProcessID);
                    // The description is fetched only when display names are shown instead of code
                    // names. Otherwise strProcessDescription stays null.
                    if (!pageController.PortalDisplayCodeNames)
                    {
                        // When the next block also runs, it fetches the description again, by the
                        // resolved processId, and replaces this value.
                        strProcessDescription = reportManager.GetProcessDescriptionById(strProcessID);
                    }
                }

                // From here on processId holds the resolved ID. Without a name it stays -1, and
                // that value then reaches the requester lookup, the view elements and the version
                // filter.
                if (!String.IsNullOrEmpty(strProcessName))
                {
                    // Resolves the ID for the given name and version. With version "ALL",
                    // processId is what the manager returns for that case. The version filter
                    // further down then uses ID_PROCESS only when a specific version was chosen.
                    processId = reportManager.GetProcessIdByProcessName(strProcessName, strProcessVersion, false);

                    if (!pageController.PortalDisplayCodeNames)
                    {
                        // Looked up by the resolved processId, not by the posted FILTER_PROCESSID,
                        // so the description follows the chosen name and version.
                        strProcessDescription = reportManager.GetProcessDescriptionById(processId);
                    }
                }

                // Row condition
                if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
                {
                    // Limited supervisors take only the row condition from the relevant-data
                    // dataset. This branch never reads the SQL parameter table, so parameters
                    // stays empty for these users.
                    DataSet relevantDataDS = Helper.BuildRelevantDataSet(pageController, false);
                    if (relevantDataDS != null)
                    {
                        // "WFPROCESS_INST" is also the table prefix of the main filter columns, so
                        // the condition applies to the same request rows as those filters.
                        strCondition = reportManager.GetConditionOnRelevantData(relevantDataDS, "WFPROCESS_INST");
                    }

                    System.Collections.Generic.List<int> processesID;
                    if (!String.IsNullOrEmpty(strProcessName))
                    {
                        // A separate engine manager lists every process ID for the name, either
                        // for all versions or for the parsed version. That list limits the
                        // super-user request query built below.
                        Selnotec.Workflow.Engine.ProcessesManager processTmp = new Selnotec.Workflow.Engine.ProcessesManager(pageController.Settings, null);
                        // The version "ALL" is passed as null, meaning every version of the named
                        // process. Any other value must parse as an integer.
                        processesID = processTmp.GetProcessIdList(strProcessName, strProcessVersion == "ALL" ? null : new Int32?(Convert.ToInt32(strProcessVersion)));
                    }
                    else
                    {
                        // With no process name, an empty list is passed, so the super-user query
                        // is built without a process restriction.
                        processesID = new System.Collections.Generic.List<int>() ;
                    }
                    // This query string is passed to every report call together with the
                    // limited-access flag, so all figures share the same restriction on requests.
                    strSuperUserRequests = pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("WFPROCESS_INST", processesID);
                }
                else
                {
                    // Other users get both the condition and its SQL parameters from the
                    // relevant-data dataset. If no dataset is built, strCondition stays null and
                    // parameters stays empty.
                    DataSet relevantDataDS = Helper.BuildRelevantDataSet(pageController);
                    if (relevantDataDS != null)
                    {
                        strCondition = reportManager.GetConditionOnRelevantData(relevantDataDS, "WFPROCESS_INST");
                        // The SQL parameters come attached to the "Conditions" table. They must
                        // travel with strCondition, because the condition refers to them.
                        parameters = (Hashtable)relevantDataDS.Tables["Conditions"].ExtendedProperties["SqlParameters"];
                    }
                    // Non-limited users pass an empty super-user query, together with a
                    // limited-access flag that is false for them.
                    strSuperUserRequests = string.Empty;
                }

                // Data retrieval if the user is administrator 
                if (pageController.CurrentUserIdentity.IsAdministrator)
                {
                    // Administrators see every process in the selected folder and category, with
                    // no restriction by managed folder or supervised process.
                    tblProcess = reportManager.GetProcessesInFolderOrCategory(strProcessFolder, strProcessCategory, false, null, false, null, pageController.PortalDisplayCodeNames);
                }
                else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
                {
                    // The IDs of the folders the user manages are joined with commas and resolved
                    // into a table of folders. That table goes to the listing below, so only
                    // processes in those folders appear.
                    Hashtable myFolders = reportManager.GetFoldersFromIds(Selnotec.My.Text.StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys));

                    // Find all processes contained in the selected folder
                    tblProcess = reportManager.GetProcessesInFolderOrCategory(strProcessFolder, strProcessCategory, false, null, true, myFolders, pageController.PortalDisplayCodeNames);
                    // A folder manager who is also a supervisor and picked no folder also sees the
                    // processes they supervise, merged into the same table.
                    if (strProcessFolder == "--" && pageController.CurrentUserIdentity.IsProcessSupervisor)
                    {
                        DataTable tmpTblProcess = reportManager.GetProcessesInFolderOrCategory(@"--", strProcessCategory, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
                        // Merge copies the supervised processes into tblProcess. The temporary
                        // table is disposed once its rows have been copied.
                        tblProcess.Merge(tmpTblProcess);
                        tmpTblProcess.Dispose();
                    }
                }
                else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                {
                    // Supervisors get only the processes they supervise. The folder is forced to
                    // "--", so only the category narrows the list.
                    tblProcess = reportManager.GetProcessesInFolderOrCategory(@"--", strProcessCategory, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
                }

                // The process list is narrowed to the selected process. A specific version matches
                // by ID. "ALL" versions match by name.
                if (strProcessVersion != "ALL")
                {
                    // Example: version "2" with a resolved processId of 17 gives the filter
                    // "ID_PROCESS=17". When no name was resolved, processId is -1, and the filter
                    // hides every row.
                    tblProcess.DefaultView.RowFilter = @"ID_PROCESS=" + processId.ToString();
                }
                else if (!String.IsNullOrEmpty(strProcessName))
                {
                    // Single quotes are doubled so the name stays a single string literal inside
                    // the DataView filter expression.
                    tblProcess.DefaultView.RowFilter = "NAME='" + strProcessName.Replace("\'", "\'\'") + "'";
                }

                // Retrieve the requester(s) that matches the */contains search string
                if (!String.IsNullOrEmpty(requester))
                {
                    // The lookup uses the resolved processId, the TEST value and the UTC range. It
                    // carries the same limited-access restriction and super-user query as the
                    // report counts.
                    dsRequesters = reportManager.GetRequesters(processId, requester, testValue, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                    if (dsRequesters.Tables[@"Requesters"].Rows.Count == 0)
                    {
                        // When no requester matches, the list is "-1". That keeps the later
                        // requester filter in place while it matches no user, so the action
                        // figures come out empty instead of unfiltered.
                        strListOfRequester = "-1";
                    }
                    else
                    {
                        // Each matching user's ID_USER is appended followed by a comma. The value
                        // 0 is passed to GetInt32FieldValue as the fallback when the field gives
                        // no value.
                        enumerator = dsRequesters.Tables["Requesters"].DefaultView.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            drView = (DataRowView)enumerator.Current;
                            strListOfRequester = strListOfRequester + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "ID_USER", 0).ToString() + ",";
                        }
                        if (!String.IsNullOrEmpty(strListOfRequester))
                        {
                            // Removes the trailing comma left by the loop. Example: "12,34,"
                            // becomes "12,34".
                            strListOfRequester = strListOfRequester.Substring(0, strListOfRequester.Length - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while resolving the process, the row condition, the process list or
                // the requesters ends the page with a generic error message. This happens before
                // any HTML header has been written.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }

            // Constraints on proccess, test
            My.Data.FilterCriteriaCollection mainFilters = new My.Data.FilterCriteriaCollection();
            // A specific version filters on that one ID. Otherwise the filter uses the IN list of
            // the visible processes. If no process is visible, it falls back to -1, so no request
            // matches instead of all of them.
            if (strProcessVersion != "ALL")
            {
                // Example: version "2" posted with neither a name nor a process ID leaves
                // processId at -1. This filter then matches no request, and the row filter above
                // has already emptied Ids.
                mainFilters.Add(new My.Data.FilterCriteria("ID_PROCESS", processId, "WFPROCESS_INST.ID_PROCESS", My.Data.ComparisonOperators.Equals));
            }
            else if (tblProcess.DefaultView.Count > 0)
            {
                // DefaultView.ToTable copies only the rows visible through the row filter. The IN
                // list therefore holds just the processes that remain after the name or ID filter.
                mainFilters.Add(new My.Data.FilterCriteria("ID_PROCESS", Helper.Join(tblProcess.DefaultView.ToTable(), "ID_PROCESS"), "WFPROCESS_INST.ID_PROCESS", My.Data.ComparisonOperators.In));
            }
            else
            {
                mainFilters.Add(new My.Data.FilterCriteria("ID_PROCESS", -1, "WFPROCESS_INST.ID_PROCESS", My.Data.ComparisonOperators.Equals));
            }

            // TEST filters on test or production instances. Only the value "ALL", in any letter
            // case, leaves that filter out.
            if (!testValue.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            {
                // Any other TEST value is matched for equality on WFPROCESS_INST.TEST, exactly as
                // it was posted.
                mainFilters.Add(new My.Data.FilterCriteria("TEST", testValue, "WFPROCESS_INST.TEST", My.Data.ComparisonOperators.Equals));
            }

            // These IDs are taken after the DefaultView row filter, so per-action figures and
            // lead-time checks cover only the selected processes.
            System.Collections.Specialized.StringCollection Ids = Helper.DataRowValuesToStringCollection(tblProcess.DefaultView.ToTable(), "ID_PROCESS");

            // HTML output begins here. Every early return above happens before this header is
            // written.
            pageController.BuildHtmlHeader("Statistics", false, false, true, "HTML 5", true, false, true,"stats");
            // The application version is appended as the v query parameter of the chart script
            // URL.
            pageController.Write("<script src=\"" + pageController.JsFolderPath + "reportchartsvc.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // Two small JavaScript functions let client script read the configured chart template
            // path and its file extension.
            pageController.Write("<script>");
            pageController.Write("function getTemplatePath()");
            pageController.Write("{");
            // Backslashes are doubled so a Windows path stays valid inside the JavaScript string
            // literal.
            pageController.Write("return \"" + pageController.ReportsChartTemplatePath.Replace("\\", "\\\\") + "\";");
            pageController.Write("}");
            pageController.Write("function getTemplateExtension()");
            pageController.Write("{");
            pageController.Write("return \"" + pageController.ReportsChartTemplateExtension + "\";");
            pageController.Write("}");
            // Inside the frameset, this copies the process chosen in the top frame into the hidden
            // FILTER_PROCESSID field.
            string script =
                "  $(document).ready(function() {                                                                      \r\n" +
                "         if(parent.frames['WFGEN_TOP']){                                                              \r\n" +
                "              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);    \r\n" +
                "              if(select){                                                                             \r\n" +
                "                  $('input#FILTER_PROCESSID').val(select.val());                                      \r\n" +
                "              }                                                                                       \r\n" +
                "          }                                                                                           \r\n" +
                "  });                                                                                                 \r\n";
            // The snippet uses jQuery's $ and document-ready handler, so jQuery has to be present
            // in the page by the time this script runs.
            pageController.Write(script);

            pageController.Write("</script>");

            // Global Request section -------------------------------------
            string requestPeriodTitle = string.Empty;
            // The title depends on the PERIOD text left after the prefix was removed. The two
            // relative one-day periods get a short title. All other periods show a from-to range
            // ending on the last day included.
            switch (chartPeriod)
            {
                // Only the exact text left after the two-character prefix is compared here. An
                // empty PERIOD keeps chartPeriod empty, so the default range title is used.
                case "0;864000000000":
                    requestPeriodTitle = pageController.GetLabel("GeneralFormHeaderToday");
                    break;
                case "-864000000000;0":
                    // In this case tmpDate1 is local midnight of yesterday, so the title shows
                    // that single date.
                    requestPeriodTitle = tmpDate1.ToShortDateString();
                    break;
                default:
                    // Example: DATE_START on the 1st and DATE_CLOSE on the 3rd give a tmpDate2 on
                    // the 4th, so the title reads from the 1st to the 3rd. A month PERIOD of 3
                    // gives 1 March to 31 March.
                    requestPeriodTitle = pageController.GetLabel("GeneralFormHeaderFrom", tmpDate1.ToShortDateString()) + " " + pageController.GetLabel("GeneralFormHeaderTo", tmpDate2.AddDays(-1).ToShortDateString());
                    break;
            }
            if (dsRequesters != null && dsRequesters.Tables["Requesters"].Rows.Count > 0)
            {
                // The title names the last requester in the lookup result, even when several
                // requesters matched.
                DataRow dr = dsRequesters.Tables["Requesters"].Rows[dsRequesters.Tables["Requesters"].Rows.Count - 1];
                // The full name is built through the FullNamePattern label from FIRSTNAME and
                // LASTNAME, then HTML-encoded before it goes into the title.
                string requesterName = pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { dr["FIRSTNAME"].ToString(), dr["LASTNAME"].ToString() }));
                
                // The requester label is appended directly after the period text, with no
                // separator added here.
                requestPeriodTitle = requestPeriodTitle + pageController.GetLabel("GeneralFormHeaderRequesterName", requesterName);
            }
            else if (!String.IsNullOrEmpty(requester))
            {
                // A requester search that matched nobody is still reported in the title, so an
                // empty set of action figures can be told apart from an unfiltered one.
                requestPeriodTitle = requestPeriodTitle + pageController.GetLabel("GeneralListNoRequesterFound");
            }
            // Nothing reads dsRequesters after this point.
            if (dsRequesters != null) dsRequesters.Dispose();

            // The process suffix is added for any name other than "--", including an empty one.
            string pageTitle = pageController.GetLabel("ByProcessListPageTitle");
            // A name of "--" stands for no process chosen. In that case the title keeps only its
            // base label.
            if(strProcessName != "--")
            {
                // When code names are shown, the title uses the process name. Otherwise it uses
                // the description, passed to Ellipses with a limit of 70.
                pageTitle = pageTitle + ": "+ (pageController.PortalDisplayCodeNames ? strProcessName : Selnotec.My.Text.StringsHelper.Ellipses(strProcessDescription, 70)); 
            }

            ActivityPages.BuildSaveWindowScripts(pageController);
            // Create page header
            Helper.BuildListHeader(pageController, "STATISTICS", pageTitle , requestPeriodTitle);

            // In popup mode, a script further down hides the element with id HiddenChartForm.
            Helper.BuildChartHiddenForm(pageController);

            // refreshFilter fills FILTER_PROCESSID and ID_USER_DELEGATOR in FORM_REDIRECT and
            // submits it. That form is written near the end of the page, so the function finds it
            // only once the page has been parsed.
            string refreshFilterScript =
            "<script>\r\n" +
            "function refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage) {" +
            "   document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;\r\n" +
            "   document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;\r\n" +
            "   document.getElementById('FORM_REDIRECT').submit();\r\n" +
            "}\r\n" +
            "</script>\r\n";
            pageController.Write(refreshFilterScript);

            // This search form posts back every filter, so saving the view or changing it
            // reproduces the same report.
            pageController.Write(@"<form style=""margin:0px;"" method=""POST"" id=""FORM_SEARCH"" action=""" + pageController.ScriptPath + @""">", false);
            pageController.RegisterHiddenField("QUERY", "STATISTICS");
            pageController.RegisterHiddenField("TYPE", String.Empty);
            // Process, version, folder, category and requester are posted back as used on this
            // page. This includes a name that was filled in from FILTER_PROCESSID.
            pageController.RegisterHiddenField("FILTER_PROCESS", strProcessName);
            pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", strProcessVersion);
            pageController.RegisterHiddenField("FILTER_FOLDER", strProcessFolder);
            pageController.RegisterHiddenField("FILTER_CATEGORY", strProcessCategory);
            pageController.RegisterHiddenField("REQUESTER", requester);
            // The raw PERIOD and date parameters are posted back as received, not as the converted
            // UTC values.
            pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", String.Empty));
            pageController.RegisterHiddenField("DATE_START", pageController.GetHttpParameter("DATE_START", String.Empty));
            pageController.RegisterHiddenField("DATE_CLOSE", pageController.GetHttpParameter("DATE_CLOSE", String.Empty));
            pageController.RegisterHiddenField("DATE_START_ISO", pageController.GetHttpParameter("DATE_START_ISO", String.Empty));
            pageController.RegisterHiddenField("DATE_CLOSE_ISO", pageController.GetHttpParameter("DATE_CLOSE_ISO", String.Empty));
            // testValue defaults to "ALL" when TEST was not posted, so this field always carries a
            // value.
            pageController.RegisterHiddenField("TEST", testValue);
            // The document-ready script above overwrites an input with id FILTER_PROCESSID, using
            // the selection in the top frame.
            pageController.RegisterHiddenField("FILTER_PROCESSID", strProcessID);
            // From this form, NEWPROCESS is always posted as FALSE.
            pageController.RegisterHiddenField("NEWPROCESS", "FALSE");
            // These relevant-data fields are echoed as received, so a resubmission carries the
            // same data conditions.
            pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", String.Empty));
            pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", String.Empty));
            pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", String.Empty));
            pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", String.Empty));
            pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", String.Empty));
            pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", String.Empty));
            pageController.Write("</form>");

            // The saved-view elements are built with the resolved processId, which is -1 when no
            // process was resolved.
            if (!isPopup)
                pageController.BuildViewElements("show.aspx","SEARCH_VIEW_SAVE", processId);



            // In popup mode, links and the chart form are hidden, and the page reveals its parent
            // iframe container and hides that container's loading indicator.
            if (isPopup)
            {
                pageController.Write("<script>");
                pageController.Write(@"$(""html"").css(""background-color"", ""transparent"");");
                pageController.Write(@"$(""body"").addClass(""ReportPagePopup"");");
                pageController.Write(@"$("".ReportLinks"").css(""display"", ""none"");");
                pageController.Write(@"$(""#HiddenChartForm"").css(""display"", ""none"");");
                // The container two levels above the iframe is made visible, and the loading
                // indicator inside the iframe's parent is hidden. Both calls go through jQuery in
                // the parent window.
                pageController.Write(@"window.parent.$(""#""+window.frameElement.id).parent().parent().css(""display"",""block"");");
                pageController.Write(@"window.parent.$(""#""+window.frameElement.id).parent().find(""#loading-indicator-wrapper"").hide();");
                pageController.Write("</script>");
            }

            // All request-level figures are computed with the process, test and requester filters.
            // The requester filter is then moved to the action table for the action figures that
            // follow.
            try
            {
                // The requester IN filter is added only now, after Ids was taken and the forms
                // were written, so it applies to every query in this block.
                if (!String.IsNullOrEmpty(strListOfRequester))
                {
                    // When no requester matched, the list is "-1", so this filter stays in place
                    // and matches no requester.
                    mainFilters.Add(new My.Data.FilterCriteria("WFPROCESS_INST.ID_USER_REQUESTER", strListOfRequester, My.Data.ComparisonOperators.In));
                }
                // Every request query gets the same filters, condition, parameters, UTC range,
                // limited-access flag and super-user query. Only the method changes.
                nbOfDifferentRequesters = reportManager.CountNbOfDifferentRequester(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfRunningRequests = reportManager.CountNbOfRunningRequest(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfRequestsOverdueInProgress = reportManager.CountNbOfOverdueRequestInProgress(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfRunningRequestsWithOverdueActions = reportManager.CountNbOfRunningRequestWithOverdueActions(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                NbOfClosedRequests = reportManager.CountNbOfClosedRequests(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                NbOfClosedRequestsWithOverdue = reportManager.CountNbOfClosedRequestsWithOverdue(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfClosedRequestsWithOverdueActions = reportManager.CountNbOfClosedRequestsWithOverdueActions(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                double averageOfRealizationDuration = reportManager.GetAverageOfRealizationDuration(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                double averageOfRealizationDurationExceptOverdue = reportManager.GetAverageOfRealizationDurationExceptOverdue(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                NbOfRequestsPerDay = reportManager.CountNbOfRequestsPerDay(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                // ReportsTopRequestersNumber is passed to set the size of the top-requester
                // result.
                dsTopRequester = reportManager.GetResultsForTopRequesters(mainFilters, strCondition, parameters, startDate, endDate, pageController.ReportsTopRequestersNumber, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                // The average is turned into text with localized unit labels from seconds up to
                // years. The duration table later formats per-action durations with the same
                // labels.
                strAverageDuration = reportManager.FormatDuration(averageOfRealizationDuration, pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"),
                                                                        pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"),
                                                                        pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear"));
                strAverageDurationExceptOverdue = reportManager.FormatDuration(averageOfRealizationDurationExceptOverdue, pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"),
                                                                        pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"),
                                                                        pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear"));

                // Filter(s) for the next ID is/are not requester(s)
                if (!String.IsNullOrEmpty(strListOfRequester))
                {
                    // The request-table filter is removed by name before the action-table filter
                    // is added. The action queries therefore do not also filter on
                    // WFPROCESS_INST.ID_USER_REQUESTER.
                    mainFilters.Remove("WFPROCESS_INST.ID_USER_REQUESTER");
                    mainFilters.Add(new My.Data.FilterCriteria("WFACTIVITY_INST.ID_USER_REQUESTER", strListOfRequester, My.Data.ComparisonOperators.In));
                }

                // From here the requester list filters WFACTIVITY_INST, while the process and TEST
                // filters stay on WFPROCESS_INST.
                nbOfParticipant = reportManager.GetNbOfDifferentParticipant(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfRunningAction = reportManager.GetNbOfRunningAction(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                NbOfOverdueAction = reportManager.GetNbOfOverdueAction(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfClosedAction = reportManager.GetNbOfClosedAction(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfClosedActionWithOverdue = reportManager.GetNbOfClosedActionWithOverdue(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfActionToAssign = reportManager.GetNbOfActionToAssign(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                nbOfActionToDo = reportManager.GetNbOfActionToDo(mainFilters, strCondition, parameters, startDate, endDate, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                dsTopParticipant = reportManager.GetResultsForTopParticipants(mainFilters, strCondition, parameters, startDate, endDate, pageController.ReportsTopParticipantsNumber, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                // The per-action queries also receive Ids, the process IDs left after the
                // DefaultView row filter.
                dsTopActionVolume = reportManager.GetResultsByActionVolume(mainFilters, strCondition, parameters, startDate, endDate, Ids, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                dsTopActionDuration = reportManager.GetResultsByActionDuration(mainFilters, strCondition, parameters, startDate, endDate, Ids, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strSuperUserRequests);
                // Overdue rows and columns appear only when at least one selected process or
                // action has a lead time, since otherwise they would always be zero.
                hasLeadTimeInDurationReports = reportManager.ProcessWithLeadTimeExists(Ids);
                // Both checks use the same Ids, so both flags describe the same set of processes.
                hasLeadTimeInActionReports = reportManager.ActionWithLeadTimeExists(Ids);
            }
            catch (Exception ex)
            {
                // A failure in any report query ends the page with an error message written after
                // the header and forms that are already in the response.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            // Globals requests section ------------------------------------
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ByProcessListHeaderRequest") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListHeaderGeneral") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Row classes alternate between "Row" and "AltRow". Optional rows flip the flag only
            // when they are written, so the striping stays unbroken.
            bool isRowOdd2 = true;
            pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
            // Each row gets class Row or AltRow, switches to the same name plus HighLight on mouse
            // over and switches back on mouse out. With lead times the list has ten rows, without
            // them seven, and the classes alternate in both cases.
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbDifferentRequesters") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfDifferentRequesters.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfRunningRequests") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfRunningRequests.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            // Overdue request figures appear only when a selected process has a lead time.
            if (hasLeadTimeInDurationReports)
            {
                isRowOdd2 = !isRowOdd2;
                pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                pageController.Write("<td class=\"InformationCellText\">", false);
                pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfOverdueRequestsInProgress") + "</span></td>");
                pageController.Write("<td class=\"InformationCellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + nbOfRequestsOverdueInProgress.ToString() + "</span></td>");
                pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
                pageController.Write(@"</tr>");
            }
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfRunningWithOverdueActions") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfRunningRequestsWithOverdueActions.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfClosedRequests") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + NbOfClosedRequests.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            if (hasLeadTimeInDurationReports)
            {
                isRowOdd2 = !isRowOdd2;
                pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                pageController.Write("<td class=\"InformationCellText\">", false);
                pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfClosedRequestsWithOverdue") + "</span></td>");
                pageController.Write("<td class=\"InformationCellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + NbOfClosedRequestsWithOverdue.ToString() + "</span></td>");
                pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
                pageController.Write(@"</tr>");
            }
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfClosedRequestsWithOverdueActions") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfClosedRequestsWithOverdueActions.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListAverageOfDuration") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + strAverageDuration + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            if (hasLeadTimeInDurationReports)
            {
                isRowOdd2 = !isRowOdd2;
                pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                pageController.Write("<td class=\"InformationCellText\">", false);
                pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListAverageOfDurationExceptOverdue") + "</span></td>");
                pageController.Write("<td class=\"InformationCellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + strAverageDurationExceptOverdue + "</span></td>");
                pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
                pageController.Write(@"</tr>");
            }
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("GeneralListNbOfRequestsPerDay") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            // Written with the default double formatting, so a fractional rate appears with the
            // culture's decimal separator.
            pageController.Write("<span class=\"Label\">" + NbOfRequestsPerDay.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            pageController.Write("</table>");

            // The table name is checked as "RESULT" but read as "Result". DataSet table lookup
            // ignores letter case when only one table matches.
            if (dsTopRequester.Tables.Contains("RESULT") && dsTopRequester.Tables["RESULT"].Rows.Count != 0)
            {
                // Display "Top requesters" chart
                string ID = "ByProcessRequestTopRequester";
                // This header holds the section title and a view selector. The selector's id is
                // the section ID followed by DataViewType.
                pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListTopRequester") + "</span></td>");
                pageController.Write("<td class=\"CellDisplayView\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequestsByRequesterViewTypeLabel") + "</span>", false);
                // The selected option value is passed unchanged to showView, together with the
                // section ID. TableDataView is the preselected table view.
                pageController.Write("<select class=\"Select\" id=\"" + ID + "DataViewType\" onchange=\"showView(this.value, '" + ID + "', true);\">", false);
                pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeRequestsByRequesterDataTable") + "</option>", false);
                pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessRequestTopRequesterTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("ByProcessRequestTopRequester_Bar") + "</option>", false);
                pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessRequestTopRequesterTitle_1_Pie") + ",,Master,Master_Pie,-1\">" + pageController.GetLabel("ByProcessRequestTopRequester_1_Pie") + "</option>", false);
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // Table
                pageController.Write("<div id=\"" + ID + "TableData\">");
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("ByProcessListRequester") + "</a></td>");
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListREQUESTS") + "</a></td>");
                pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");
                enumerator = dsTopRequester.Tables["Result"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    drView = (DataRowView)enumerator.Current;
                    Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RES", 0);
                }
                // Reset moves the enumerator back before the first row, so the rendering loop
                // starts again from the top.
                enumerator.Reset();
                int i = 0;
                // The flag starts false and is flipped before each row, so the first requester row
                // is written with class Row.
                isRowOdd = false;
                while (enumerator.MoveNext() && i <= pageController.ReportsTopUsersNumber)
                {
                    drView = (DataRowView)enumerator.Current;
                    isRowOdd = !isRowOdd;
                    pageController.Write("<tr class=\"" + (isRowOdd ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellText\">", false);
                    // FIRSTNAME and LASTNAME fall back to empty strings. The composed name is
                    // HTML-encoded before it is written.
                    pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "FIRSTNAME", ""), Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "LASTNAME", "") })) + "</span></td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // RES holds the requester's count and is written with a trailing non-breaking
                    // space.
                    pageController.Write("<span class=\"Label\">" + (Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RES", 0)).ToString() + "&nbsp;</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
                pageController.Write("</div>");

                // Sorting and renaming happen after the HTML table is written, so they change only
                // the chart data. The new column names become the chart labels.
                Helper.SortDataTable(dsTopRequester, "Result", "RES", "ASC");
                dsTopRequester.Tables["Result"].Columns["REQUESTER"].ColumnName = pageController.GetLabel("ByProcessListActor");
                dsTopRequester.Tables["Result"].Columns["RES"].ColumnName = pageController.GetLabel("ByProcessListActions");

                // Chart
                Helper.BuildChartHtml(pageController, ID, dsTopRequester);
            }
            // Turning off buffering and flushing sends the request section to the browser before
            // the action queries are rendered.
            pageController.Response.BufferOutput = false;
            pageController.Response.Flush();
            // The top-requester dataset is released after its table and chart have been written.
            dsTopRequester.Dispose();

            // Participant section -----------------------------------------
            pageController.Write("<div class=\"Spacer\"></div>");
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ByProcessListHeaderAction") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"TableHeader\" cellpadding=0 cellspacing=0>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListHeaderGeneral") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Striping starts again at Row for the action figures.
            isRowOdd2 = true;
            pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListDifferentParticipant") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfParticipant.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListRunningAction") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfRunningAction.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            // Overdue action rows appear only when a selected process has an action with a lead
            // time.
            if (hasLeadTimeInActionReports)
            {
                isRowOdd2 = !isRowOdd2;
                pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                pageController.Write("<td class=\"InformationCellText\">", false);
                pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListOverdueAction") + "</span></td>");
                pageController.Write("<td class=\"InformationCellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + NbOfOverdueAction.ToString() + "</span></td>");
                pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
                pageController.Write(@"</tr>");
            }
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListClosedAction") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfClosedAction.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            if (hasLeadTimeInActionReports)
            {
                isRowOdd2 = !isRowOdd2;
                pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                pageController.Write("<td class=\"InformationCellText\">", false);
                pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListClosedActionWithOverdue") + "</span></td>");
                pageController.Write("<td class=\"InformationCellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + nbOfClosedActionWithOverdue.ToString() + "</span></td>");
                pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
                pageController.Write(@"</tr>");
            }
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\">", false);
            pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListActionToAssign") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + nbOfActionToAssign.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            isRowOdd2 = !isRowOdd2;
            pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
            pageController.Write("<td class=\"InformationCellText\"><span class=\"MainLabel\">" + pageController.GetLabel("ByProcessListActionToDo") + "</span></td>");
            pageController.Write("<td class=\"InformationCellNumeric\"><span class=\"Label\">" + nbOfActionToDo.ToString() + "</span></td>");
            pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
            pageController.Write(@"</tr>");
            pageController.Write("</table>");

            // The same RESULT check as in the requester section decides whether the participant
            // header, table and chart are written at all.
            if (dsTopParticipant.Tables.Contains("RESULT") && dsTopParticipant.Tables["RESULT"].Rows.Count != 0)
            {
                // Display "Top Participant" chart
                string ID = "ByProcessActionTopParticipant";
                pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListTopParticipant") + "</span></td>");
                pageController.Write("<td class=\"CellDisplayView\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequestsByRequesterViewTypeLabel") + "</span>", false);
                pageController.Write("<select class=\"Select\" id=\"" + ID + "DataViewType\" onchange=\"showView(this.value, '" + ID + "', true);\">", false);
                pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeRequestsByRequesterDataTable") + "</option>", false);
                pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionTopParticipantTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("ByProcessActionTopParticipant_Bar") + "</option>", false);
                pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionTopParticipantTitle_1_Pie") + ",,Master,Master_Pie,-1\">" + pageController.GetLabel("ByProcessActionTopParticipant_1_Pie") + "</option>", false);
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // Table
                pageController.Write("<div id=\"" + ID + "TableData\">");
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("ByProcessListActor") + "</a></td>");
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("ByProcessListActions") + "</a></td>");
                pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");
                enumerator = dsTopParticipant.Tables["Result"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    drView = (DataRowView)enumerator.Current;
                    Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "res", 0);
                }
                enumerator.Reset();
                int i = 0;
                // isRowOdd2 is reused here as the striping flag and starts false, so the first
                // participant row is written with class Row.
                isRowOdd2 = false;
                // Unlike the requester loop, this loop counts rows, so at most
                // ReportsTopUsersNumber + 1 participants are listed.
                for (; enumerator.MoveNext() && i <= pageController.ReportsTopUsersNumber; i++)
                {
                    drView = (DataRowView)enumerator.Current;
                    isRowOdd2 = !isRowOdd2;
                    pageController.Write("<tr class=\"" + (isRowOdd2 ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd2 ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellText\">", false);
                    // Names are built through FullNamePattern from FIRSTNAME and LASTNAME, which
                    // fall back to empty strings, and are HTML-encoded.
                    pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "FIRSTNAME", ""), Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "LASTNAME", "") })) + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    pageController.Write("<span class=\"Label\">" + (Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RES", 0)).ToString() + "&nbsp;</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
                pageController.Write("</div>");

                // Chart
                Helper.BuildChartHtml(pageController, ID, dsTopParticipant);
            }
            // Released after its optional table and chart.
            dsTopParticipant.Dispose();

            // ByActionVolume Section
            string ByActionVolumeId = "ByProcessActionByActionVolume";
            // This header row is opened here and closed after the optional view selector, so it is
            // written whether or not volume data exists.
            pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListByActionVolume") + "</span></td>");

            // The view selector is shown only when there is data. The header row is closed the
            // same way in both cases.
            if (dsTopActionVolume.Tables.Contains("Result") && dsTopActionVolume.Tables["Result"].Rows.Count != 0)
            {
                pageController.Write("<td class=\"CellDisplayView\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequestsByRequesterViewTypeLabel") + "</span>", false);
                pageController.Write("<select class=\"Select\" id=\"" + ByActionVolumeId + "DataViewType\" onchange=\"showView(this.value, '" + ByActionVolumeId + "', true);\">", false);
                pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeRequestsByRequesterDataTable") + "</option>", false);
                pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("ByProcessActionTopParticipant_Bar") + "</option>", false);
                // The number after Master_Pie is the chart's column index. Without lead-time
                // columns, RESULT2 and RESULT4 are removed before charting, so the later columns
                // shift down. That is why the indexes run from 3 to 6 in both branches while
                // naming different figures.
                if (hasLeadTimeInActionReports)
                {
                    // Each pie option pairs a title label and an option label with the same
                    // number, so label and chart title match.
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_1_Pie") + ",,Master,Master_Pie,3\">" + pageController.GetLabel("ByProcessActionByActionVolume_1_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_2_Pie") + ",,Master,Master_Pie,4\">" + pageController.GetLabel("ByProcessActionByActionVolume_2_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_3_Pie") + ",,Master,Master_Pie,5\">" + pageController.GetLabel("ByProcessActionByActionVolume_3_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_4_Pie") + ",,Master,Master_Pie,6\">" + pageController.GetLabel("ByProcessActionByActionVolume_4_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_5_Pie") + ",,Master,Master_Pie,7\">" + pageController.GetLabel("ByProcessActionByActionVolume_5_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_6_Pie") + ",,Master,Master_Pie,8\">" + pageController.GetLabel("ByProcessActionByActionVolume_6_Pie") + "</option>", false);
                }
                else
                {
                    // Without lead times, the pie options numbered 2 and 4, the two overdue
                    // figures, are left out.
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_1_Pie") + ",,Master,Master_Pie,3\">" + pageController.GetLabel("ByProcessActionByActionVolume_1_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_3_Pie") + ",,Master,Master_Pie,4\">" + pageController.GetLabel("ByProcessActionByActionVolume_3_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_5_Pie") + ",,Master,Master_Pie,5\">" + pageController.GetLabel("ByProcessActionByActionVolume_5_Pie") + "</option>", false);
                    pageController.Write("<option value=\"" + pageController.GetLabel("ByProcessActionByActionVolumeTitle_6_Pie") + ",,Master,Master_Pie,6\">" + pageController.GetLabel("ByProcessActionByActionVolume_6_Pie") + "</option>", false);
                }
                pageController.Write("</select>", false);
                pageController.Write("</td>");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // The data div and table are opened in every case. Both branches below close them.
            pageController.Write("<div id=\"" + ByActionVolumeId + "TableData\">");
            pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellHeaderText\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("ByProcessListAction") + "</a></td>");
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListRunning") + "</a></td>");

            // The overdue columns are written only with lead times, and the same condition guards
            // each data cell below, so headers and cells stay aligned.
            if (hasLeadTimeInActionReports)
            {
                // Each optional header cell has a matching optional data cell in the row loop,
                // guarded by the same flag.
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListInProgressAndOverdue") + "</a></td>");
            }
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListClosed") + "</a></td>");
            if (hasLeadTimeInActionReports)
            {
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListClosedAndOverdue") + "</a></td>");
            }
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListToAssign") + "</a></td>");
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListToAccept") + "</a></td>");
            pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            // By Action Volume Table
            if (dsTopActionVolume.Tables.Contains("Result") && dsTopActionVolume.Tables["Result"].Rows.Count != 0)
            {
                enumerator = dsTopActionVolume.Tables["Result"].DefaultView.GetEnumerator();
                // Striping starts again so the first action row is written as Row.
                isRowOdd = false;
                while (enumerator.MoveNext())
                {
                    drView = (DataRowView)enumerator.Current;
                    isRowOdd = !isRowOdd;
                    pageController.Write("<tr class=\"" + (isRowOdd ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellText\">", false);
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "NAME", "") + "</span></td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // RESULT1 to RESULT6 hold, in order, the running, in-progress-and-overdue,
                    // closed, closed-and-overdue, to-assign and to-accept counts. This order
                    // matches the header labels and the renaming below. RESULT2 and RESULT4 are
                    // written only with lead times.
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT1", 0).ToString() + "</span></td>");
                    if (hasLeadTimeInActionReports)
                    {
                        pageController.Write("<td class=\"CellNumeric\">", false);
                        pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT2", 0).ToString() + "</span></td>");
                    }
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT3", 0).ToString() + "</span></td>");
                    if (hasLeadTimeInActionReports)
                    {
                        pageController.Write("<td class=\"CellNumeric\">", false);
                        pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT4", 0).ToString() + "</span></td>");
                    }
                    
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT5", 0).ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drView, "RESULT6", 0).ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
                pageController.Write("</div>");

                // Remove useless column
                dsTopActionVolume.Tables[0].Columns.Remove("ID");
                dsTopActionVolume.Tables[0].Columns.Remove("r3");
                dsTopActionVolume.Tables[0].Columns.Remove("PROCESSNAME");

                // Prepare column name for display in table
                dsTopActionVolume.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel("ByProcessListAction");
                dsTopActionVolume.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel("GeneralListRunning");
                dsTopActionVolume.Tables[0].Columns["RESULT3"].ColumnName = pageController.GetLabel("GeneralListClosed");
                dsTopActionVolume.Tables[0].Columns["RESULT5"].ColumnName = pageController.GetLabel("GeneralListToAssign");
                dsTopActionVolume.Tables[0].Columns["RESULT6"].ColumnName = pageController.GetLabel("GeneralListToAccept");


                if (hasLeadTimeInActionReports)
                {
                    dsTopActionVolume.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel("GeneralListInProgressAndOverdue");
                    dsTopActionVolume.Tables[0].Columns["RESULT4"].ColumnName = pageController.GetLabel("GeneralListClosedAndOverdue");
                }
                else
                {
                    // Without lead times, the overdue columns are removed so the chart matches the
                    // table.
                    dsTopActionVolume.Tables[0].Columns.Remove("RESULT2");
                    dsTopActionVolume.Tables[0].Columns.Remove("RESULT4");
                }
                // The chart receives the trimmed, renamed table, so its columns line up with the
                // visible table.
                Helper.BuildChartHtml(pageController, ByActionVolumeId, dsTopActionVolume);
              
            }
            else
            {
                // With no data, the table contains only its header row.
                pageController.Write("</table>");
                pageController.Write("</div>");
            }
            // Released once the volume table and its optional chart are written.
            dsTopActionVolume.Dispose();

            // ByActionDurationSection
            string ByActionDurationId = "ByProcessActionByActionDuration";
            // The duration section has a header bar but no view selector and no chart. It is
            // written only as a table.
            pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ByProcessListByActionDuration") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<div id=\"" + ByActionDurationId + "TableData\">");
            pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellHeaderText\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("ByProcessListAction") + "</a></td>");
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListRealization") + "</a></td>");

            // As in the volume table, each optional header cell has a matching optional data cell
            // in the row loop.
            if (hasLeadTimeInActionReports)
            {
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListRealizationExceptOverdue") + "</a></td>");
            }
            pageController.Write("<td class=\"CellHeaderNumeric\">", false);
            pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListAccepted") + "</a></td>");
            if (hasLeadTimeInActionReports)
            {
                pageController.Write("<td class=\"CellHeaderNumeric\">", false);
                pageController.Write("<a class=\"Link\">" + pageController.GetLabel("GeneralListAcceptedExceptOverdue") + "</a></td>");
            }
            pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            // By Action Duration Table
            if (dsTopActionDuration.Tables.Contains("Result") && dsTopActionDuration.Tables["Result"].Rows.Count != 0)
            {
                enumerator = dsTopActionDuration.Tables["Result"].DefaultView.GetEnumerator();
                // Striping starts again at Row for the duration rows.
                isRowOdd = false;
                while (enumerator.MoveNext())
                {
                    drView = (DataRowView)enumerator.Current;
                    isRowOdd = !isRowOdd;
                    pageController.Write("<tr class=\"" + (isRowOdd ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (isRowOdd ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellText\">", false);
                    pageController.Write("<span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetStringFieldValue(drView, "NAME", "") + "</span></td>");
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // Durations are stored as numbers and formatted through the same unit labels
                    // as the overall averages.
                    pageController.Write("<span class=\"Label\">" + reportManager.FormatDuration(Selnotec.My.Data.DataAccess.GetDoubleFieldValue(drView, "RESULT1", 0), pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"), pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"), pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear")) + "</span></td>");
                    if (hasLeadTimeInActionReports)
                    {
                        pageController.Write("<td class=\"CellNumeric\">", false);
                        // RESULT2 and RESULT4 hold the durations that leave out overdue items.
                        // They are shown only with lead times, each formatted with the same unit
                        // labels.
                        pageController.Write("<span class=\"Label\">" + reportManager.FormatDuration(Selnotec.My.Data.DataAccess.GetDoubleFieldValue(drView, "RESULT2", 0), pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"), pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"), pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear")) + "</span></td>");
                    }
                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // RESULT3 holds the accepted duration, matching the third header cell.
                    pageController.Write("<span class=\"Label\">" + reportManager.FormatDuration(Selnotec.My.Data.DataAccess.GetDoubleFieldValue(drView, "RESULT3", 0), pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"), pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"), pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear")) + "</span></td>");
                    if (hasLeadTimeInActionReports)
                    {
                        pageController.Write("<td class=\"CellNumeric\">", false);
                        pageController.Write("<span class=\"Label\">" + reportManager.FormatDuration(Selnotec.My.Data.DataAccess.GetDoubleFieldValue(drView, "RESULT4", 0), pageController.GetLabel("GeneralListSecond"), pageController.GetLabel("GeneralListMinute"), pageController.GetLabel("GeneralListHour"), pageController.GetLabel("GeneralListDay"), pageController.GetLabel("GeneralListMonth"), pageController.GetLabel("GeneralListYear")) + "</span></td>");
                    }
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
                pageController.Write("</div>");
            }
            else
            {
                // An empty result still closes the table and div, leaving only the header row.
                pageController.Write("</table>");
                pageController.Write("</div>");
            }
            // This form targets the main frame. The refreshFilter script fills in its fields
            // before submitting.
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">", false);
            // The redirect form carries QUERY, the posted FILTER_PROCESSID and an empty
            // ID_USER_DELEGATOR until refreshFilter overwrites the last two.
            pageController.RegisterHiddenField("QUERY", "STATISTICS");
            pageController.RegisterHiddenField("FILTER_PROCESSID", strProcessID);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", "");
            pageController.Write("</form>");
            
            // In popup mode, showSelectedDisplays is not called, so each section stays in its
            // table view.
            if(!isPopup)
                pageController.Write("<script>showSelectedDisplays();</script>");

            // Released once the duration table has been written.
            dsTopActionDuration.Dispose();

            // The body and html tags are closed last, after the redirect form and the optional
            // display script.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
