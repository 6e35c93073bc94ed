/*
 * Renders the activity report page for administrators, process folder managers and process
 * supervisors as one HTML document streamed through pageController. ShowActivityReports first
 * reads the filters from the request. It turns the period parameters into a local range for
 * display and an end-exclusive UTC range for queries. It then asks GeneralReportManager for the
 * processes the current user may see and, when a requester is given, the matching user ids. These
 * results build one FilterCriteriaCollection and an extra SQL condition, which every later report
 * query receives with the same UTC range and limited-access flag. The page is then written in
 * order: header and scripts, hidden fields that echo the filters, the summary table, the top
 * processes table, and the requester and participant tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Reports;
using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Web.UI.Reports;

namespace Selnotec.Workflow.Web.UI.Reports
{
    public partial class ActivityPages
    {
        #region Activity Reports
        /// <summary>
        /// Writes straight to the response through pageController and returns nothing. Access is
        /// checked first, then filters are parsed, the data is queried in two guarded blocks, and
        /// the HTML is written. Each guarded block writes a database error message and returns
        /// early if any call inside it throws.
        /// </summary>
        public static void ShowActivityReports(PageController pageController)
        {
            // Only these three roles get past this point. Because one of them is certain to hold,
            // exactly one branch of the role if/else-if chain below runs and assigns myFolders and
            // processesTable. Later code uses both without null checks.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            { pageController.WriteErrorMessage(pageController.GetLabel("ERROR_ACTIVITY_RESTRICTED_ACCESS"), pageController.GetLabel("ERROR_ACTIVITY_RESTRICTED_ACCESS_DETAILS")); return; }

            // Holds the raw SDF parameter at first. Once parsing starts, it holds only the text
            // after its first two characters, and that shortened text is what the subtitle choice
            // compares later.
            string strPeriod = null;
            string strTitle = null;
            string strSubTitle = null;
            // Both folder selectors are either the literal "ALL" or a numeric id string. They are
            // passed to Convert.ToInt32 only on paths where they are not "ALL".
            string selFolderIdForCat = null;
            string selFolderId = null;
            string selProcessId = null;
            string selMode = null;
            string selRequesterId = null;
            string selActionOrActivityId = null;

            // Replaced later by the distinct PROCESS_DEFINITION_ID values of processesTable. It
            // only feeds the two lead-time checks that decide which optional rows and columns are
            // rendered.
            StringCollection processIdList = new StringCollection();

            string strProcessFolderName = string.Empty;
            // strRequesterString ends up as a comma-separated list of USER_ID values, as "-1" when
            // a requester was asked for but none matched, or empty when no requester was given.
            // strUserSet holds the formatted name shown in the subtitle.
            string strRequesterString = String.Empty, strUserSet = string.Empty;

            // Filled by the role branch, so it is never null after the first try block. Its keys
            // are looked up as int folder ids when a specific folder is selected.
            Hashtable myFolders = null;
            // Both flags are assigned in the second try block, whose catch returns. Every later
            // use therefore sees a value from ActionWithLeadTimeExists or
            // ProcessWithLeadTimeExists.
            bool processWithLeadTime, actionWithLeadTime = false;

            // The counters start at -1 and are overwritten by the second query block before any of
            // them is printed, because that block returns on failure.
            int nbOfOverdueProcesses = -1;
            int nbOfProcessesInProgress= -1;
            int nbOfActiveProcessesWithOverdueActions= -1;
            int nbOfClosedProcesses = -1;
            int nbOfClosedProcessesNotOnTime = -1;
            int nbOfClosedProcessesWithOverdueActions = -1;
            int numberOfClosedProcessesWithOverdueActions = -1;
            int nbOfRequestsPerDay = -1;
            int nbOfDifferentMonitoredActionOrActivity = -1;
            // -1 means no FOLDER_ID was posted. Only in that case, and only with an empty
            // PROCESS_ID, is it left unused for resolving a process name.
            int intFolderId = -1;

            string strAverageDurationHtml = String.Empty;
            string strAverageDurationExceptOverdueHtml = String.Empty;

            string resource = String.Empty;
            // Reassigned before every table row from the AlternateColor toggle, so consecutive
            // rows alternate between two resource-defined colour values.
            string rowColor = null;

            // Averages returned by GetAverageOfRealizationDuration and
            // GetAverageOfRealizationDurationExceptOverdue. They are only shown after
            // FormatDuration turns them into text.
            double avgRealizationDuration = -1;
            double avgRealizationDurationExceptOverdue = -1;

            // The local pair is used only for subtitles. The UTC pair is passed to every report
            // query. In all three parsing paths the end value is exclusive, meaning it is the
            // start of the day or month after the range.
            DateTime startDateLocal = DateTime.MinValue;
            DateTime startDateUtc = DateTime.MinValue;
            DateTime endDateLocal = DateTime.MinValue;
            DateTime endDateUtc = DateTime.MinValue;

            FilterCriteriaCollection filterCriteriaCollection = null;
            DataTable processesTable = null;
            DataTable supervisedProcessesTable;

            // requestersResults comes from the first query block. The other datasets come from the
            // second block, and each of those is disposed right after its page section is written.
            DataSet requestersResults = null;
            DataSet requestersVolumeResults = null;
            DataSet participantsVolumeResults = null;
            DataSet participantsDurationResults = null;
            DataSet topProcessResults = null;

            DataRow lastDataRow;

            GeneralReportManager reportManager;
            WorkflowsManager workflowsManager = null;

            // Stays an empty string unless the user is a supervisor with limited access rights. It
            // is then passed unchanged to every report query next to the limited-access flag.
            String additionalCondition = null;

            // Get values from querystring or Http Request
            strPeriod = pageController.GetHttpParameter("SDF", string.Empty);
            // SDU and EDU take precedence. START_DATE_UTC and END_DATE_UTC are read only when both
            // SDU and EDU are missing, which shows up as both equal to DateTime.MinValue.
            startDateUtc = pageController.GetDateTimeHttpParameter("SDU", DateTime.MinValue);
            endDateUtc = pageController.GetDateTimeHttpParameter("EDU", DateTime.MinValue);
            if (startDateUtc == DateTime.MinValue && endDateUtc == DateTime.MinValue)
            {
                startDateUtc = pageController.GetDateTimeHttpParameter("START_DATE_UTC", DateTime.MinValue);
                endDateUtc = pageController.GetDateTimeHttpParameter("END_DATE_UTC", DateTime.MinValue);
            }
            selProcessId = pageController.GetHttpParameter("PROCESS_ID", "");
            // MODE and ACTIVITY_DEFINITION_ID default to "ALL". Later code treats "ALL" as no
            // restriction and parses any other MODE value as an int.
            selMode = pageController.GetHttpParameter("MODE", "ALL");
            selActionOrActivityId = pageController.GetHttpParameter("ACTIVITY_DEFINITION_ID", "ALL");
            intFolderId = pageController.GetInt32HttpParameter("FOLDER_ID", -1);
            selFolderId = pageController.GetHttpParameter("SELECTED_FOLDER_ID", "ALL");
            selFolderIdForCat = pageController.GetHttpParameter("SELECTED_FOLDER_ID_FOR_CAT", "ALL");
            // EXPORT defaults to false. When true, the interactive view elements and the closing
            // fragment are skipped and an extra block of export fragments is written.
            bool isBeingExported = Convert.ToBoolean(pageController.GetHttpParameter("EXPORT", false));
            // Read without a default, so it can be null or empty. Every later check uses
            // IsNullOrEmpty, and the raw value is echoed back in the REQUESTER_ID hidden field.
            selRequesterId = pageController.GetHttpParameter("REQUESTER_ID");

            // A non-empty SDF value overrides both explicit date sources read above. The
            // startDateUtc and endDateUtc values from SDU/EDU or START/END_DATE_UTC are then
            // replaced entirely.
            if (!string.IsNullOrEmpty(strPeriod))
            {
                // The prefix comparison ignores case. When it matches, the rest of the value is a
                // pair of signed tick offsets relative to the current UTC time.
                if (strPeriod.StartsWith(ResourceStrings.GetString(232), StringComparison.OrdinalIgnoreCase))
                {
                    // Drops the two leading characters. The rest must hold two integers separated
                    // by ';'. One day is 864000000000 ticks, so a remainder of -864000000000;0
                    // gives a start one day before now and an end at now.
                    strPeriod = strPeriod.Remove(0, 2);
                    string[] offsets = strPeriod.Split(new char[] { ';' });

                    long startTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(offsets[0]);
                    long endTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(offsets[1]);

                    // Formatting to a short local date string and parsing it back drops the time
                    // of day. GetUtcFromLocal then turns that local midnight into the UTC bound
                    // used by the queries.
                    startDateLocal = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(startTicks), pageController.DateTimeFormat.ShortDatePattern));
                    endDateLocal = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(endTicks), pageController.DateTimeFormat.ShortDatePattern));
                    startDateUtc = pageController.GetUtcFromLocal(startDateLocal);
                    endDateUtc = pageController.GetUtcFromLocal(endDateLocal);
                }
                else
                {
                    // The non-prefixed form uses only its first ';'-separated part after the two
                    // leading characters. That part is read as a month number.
                    strPeriod = strPeriod.Remove(0, 2);
                    string[] offsets = strPeriod.Split(new char[] { ';' });
                    // Builds the first day of that month in the current local year. A remainder of
                    // 3 gives the first day of the third month, and endDateLocal becomes the first
                    // day of the fourth month as the exclusive end.
                    startDateLocal = new DateTime(Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern)).Year, Convert.ToInt32(offsets[0]), 1);
                    endDateLocal = startDateLocal.AddMonths(1);
                    startDateUtc = pageController.GetUtcFromLocal(startDateLocal);
                    endDateUtc = pageController.GetUtcFromLocal(endDateLocal);
                }
            }
            else
            {
                // Without SDF the parsed parameter values are treated as local calendar dates.
                // They are copied into the local pair before the UTC pair is recomputed from them.
                startDateLocal = startDateUtc;
                // endDateLocal is one day past the chosen end day. This is why the range subtitle
                // subtracts a day again to show the inclusive last day.
                endDateLocal = endDateUtc.AddDays(1);
                // Both bounds are cut to midnight, and the end is moved to the midnight after the
                // chosen day, so the whole end day falls inside the query range. For example,
                // choosing the same day for start and end covers exactly 24 local hours.
                startDateUtc = pageController.GetUtcFromLocal(new DateTime(startDateUtc.Year, startDateUtc.Month, startDateUtc.Day));
                endDateUtc = pageController.GetUtcFromLocal(new DateTime(endDateUtc.Year, endDateUtc.Month, endDateUtc.Day).AddDays(1));
            }

            // Distributed and Cloud editions build the report manager from lists of provider names
            // and connection strings plus the distributed statistics setting. Every other edition,
            // or a null LicenseProperties, uses the single database pair.
            if (pageController.LicenseProperties != null && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Distributed || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Cloud))
            {
                reportManager = new GeneralReportManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                reportManager = new GeneralReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }
            // Used only in the limited-access branch below, to list process definition ids and
            // build the extra SQL condition.
            workflowsManager = new WorkflowsManager(pageController.WorkflowProperties);

            // When no PROCESS_ID was posted but FOLDER_ID was, the process name is looked up from
            // that id so the rest of the page can use it as if it had been posted.
            if (string.IsNullOrEmpty(selProcessId) && intFolderId != -1)
            {
                selProcessId = reportManager.GetProcessNameById(intFolderId);
            }
            if (!string.IsNullOrEmpty(selProcessId))
            {
                // The result is passed only to BuildViewElements. It stays -1 when no process is
                // selected.
                nbOfDifferentMonitoredActionOrActivity = reportManager.GetProcessIdByProcessName(selProcessId, selMode, false);
            }

            // Any exception from the folder, process or requester lookups below is caught,
            // reported with the generic database error labels, and ends the method before any page
            // output.
            try
            {
                if (pageController.CurrentUserIdentity.IsAdministrator)
                {
                    // Administrators get every folder. Their process query passes false and null
                    // in the fifth and sixth arguments, while the folder manager call passes true
                    // and its own folders table there.
                    myFolders = reportManager.GetAllFoldersForAdminUser();
                    // Retrieve all the folders / categories
                    processesTable = reportManager.GetProcessesInFolderOrCategory(
                        selFolderId, selFolderIdForCat, false,
                        null, false, null, pageController.PortalDisplayCodeNames);
                }
                else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
                {
                    // The manager's folder ids are the keys of ProcessFoldersAsManager, joined
                    // with commas. The returned table then restricts the process query to those
                    // folders.
                    myFolders = reportManager.GetFoldersFromIds(StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys));
                    processesTable = reportManager.GetProcessesInFolderOrCategory(
                        selFolderId, selFolderIdForCat, false,
                        null, true, myFolders, pageController.PortalDisplayCodeNames);
                    // A folder manager who is also a supervisor, viewing all folders, also gets
                    // the processes they supervise. These are merged into the same table so all
                    // filters below cover both sets.
                    if (selFolderId == "ALL" && pageController.CurrentUserIdentity.IsProcessSupervisor)
                    {
                        supervisedProcessesTable = reportManager.GetProcessesInFolderOrCategory(
                                                    "ALL", selFolderIdForCat, true,
                                                    pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null,
                                                    pageController.PortalDisplayCodeNames);
                        processesTable.Merge(supervisedProcessesTable);
                        // The supervised table is no longer needed after Merge has added its rows
                        // to processesTable.
                        supervisedProcessesTable.Dispose();
                    }
                }
                else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                {
                    // Supervisors get an empty folder table, so the folder name lookup below is
                    // skipped. Their process query always uses "ALL" folders, whatever
                    // SELECTED_FOLDER_ID holds, and is limited to ProcessesAsSupervisor.
                    myFolders = new Hashtable();
                    processesTable = reportManager.GetProcessesInFolderOrCategory(
                        "ALL", selFolderIdForCat, true,
                        pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null,
                        pageController.PortalDisplayCodeNames);
                }

                // A folder name is resolved only for a specific folder. A non-empty
                // strProcessFolderName changes the title and hides the per-row column read through
                // resource 509 in the requester and participant tables.
                if (myFolders.Count > 0 && selFolderId != "ALL")
                {
                    strProcessFolderName = myFolders[Convert.ToInt32(selFolderId)].ToString();
                }


                //------------------------------------
                // VERIFY IF USER INTERVENE ONLY WITH LIMITED ACCESS RIGHT
                if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
                {
                    // MODE "ALL" becomes -1 and any other value is parsed as an int. A non-numeric
                    // MODE therefore throws here and ends in the catch below.
                    List<int> listOfDefProcessIds = workflowsManager.GetProcessIdList(-1, -1, selProcessId, (selMode != "ALL" ? Convert.ToInt32(selMode) : -1));
                    // The returned condition is built for the "PI" alias and is later passed
                    // unchanged to every report query, together with the same limited-access flag.
                    additionalCondition = workflowsManager.GetSQLQueryProcessInstancesForSuperUsers(pageController.CurrentUserIdentity, "PI", listOfDefProcessIds);
                }
                else
                {
                    // An empty condition lets the report queries run without the limited-access
                    // restriction.
                    additionalCondition = String.Empty;
                }

                // Retrieve applicable requesters
                if (!string.IsNullOrEmpty(selRequesterId))
                {
                    // The requester lookup uses the same folder, category, activity, UTC range and
                    // access condition as the report queries, so the ids it returns match the
                    // report scope.
                    requestersResults = reportManager.GetRequesters(selFolderId, selFolderIdForCat, selRequesterId, selActionOrActivityId, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                    if (requestersResults.Tables["Requesters"].Rows.Count == 0)
                    {
                        // Using "-1" instead of leaving the string empty keeps the USER_ID filter
                        // added below. An empty string would skip that filter and widen the report
                        // to every requester.
                        strRequesterString = "-1";
                    }
                    else
                    {
                        foreach (DataRowView drv in requestersResults.Tables["Requesters"].DefaultView)
                        {
                            // Builds the list one id at a time with a trailing comma. For example,
                            // users 12 and 15 give "12,15,".
                            strRequesterString += DataAccess.GetInt32FieldValue(drv, "USER_ID", 0) + ",";
                        }

                        if (!string.IsNullOrEmpty(strRequesterString))
                        {
                            // Removes the trailing comma, so "12,15," becomes "12,15" for the In
                            // filter.
                            strRequesterString = strRequesterString.Substring(0, strRequesterString.Length - 1);
                        }
                    }
                }
            }
            catch (Exception eException)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("GLOBAL_ERROR_DATABASE"), pageController.GetLabel("ERROR_DB_GENERIC_ADMIN"), eException); return;
            }

            // Every report query in the second block receives this same collection, so each filter
            // added here narrows all of them.
            filterCriteriaCollection = new FilterCriteriaCollection();

            if (processesTable.Rows.Count > 0)
            {
                // Restricts results to the visible process definitions, using the column values
                // joined by ReportLogger.JoinColumnValues with an In comparison.
                filterCriteriaCollection.Add(new FilterCriteria("PROCESS_DEFINITION_ID", ReportLogger.JoinColumnValues(processesTable, "PROCESS_DEFINITION_ID"), ResourceStrings.GetString(338), ComparisonOperators.In));
            }
            else
            {
                // With no visible processes, the filter is still added with an Equals -1 test
                // instead of being omitted, because omitting it would leave the process definition
                // unrestricted.
                filterCriteriaCollection.Add(new FilterCriteria("PROCESS_DEFINITION_ID", -1, ResourceStrings.GetString(338), ComparisonOperators.Equals));
            }

            if (!string.IsNullOrEmpty(strRequesterString))
            {
                // Added only when a requester was given. It holds either the matched ids or the
                // single "-1" set above.
                filterCriteriaCollection.Add(new FilterCriteria("USER_ID", strRequesterString, ComparisonOperators.In));
            }

            if (!selActionOrActivityId.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            {
                // The activity filter is added only when a specific ACTIVITY_DEFINITION_ID was
                // posted. "ALL" is matched without regard to case.
                filterCriteriaCollection.Add(new FilterCriteria("ACTIVITY_DEFINITION_ID", selActionOrActivityId, ResourceStrings.GetString(339), ComparisonOperators.Equals));
            }

            // Reuses processesTable after filtering so the lead-time checks see the same process
            // set as the report queries.
            processIdList = ReportLogger.GetDistinctColumnValues(processesTable, "PROCESS_DEFINITION_ID");

            ///////////////////////////////////////////////////////////////////////////////////
            // Write the web page
            pageController.BuildHtmlHeader(
                "Selnotec Workflow", false, false, true,
                "ReportViews", true, false, true, "selForm");

            // Loads the chart script before the resource-string fragments that reference the chart
            // template settings.
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "swfobject.js\"></script>");

            pageController.Write(ResourceStrings.GetString(343));
            pageController.Write(ResourceStrings.GetString(344));
            pageController.Write(ResourceStrings.GetString(57));
            // Embeds ReportsChartTemplatePath, after a substring replacement defined by two
            // resource strings, between resource-defined fragments. The next block does the same
            // for ReportsChartTemplateExtension.
            pageController.Write(ResourceStrings.GetString(345) + pageController.ReportsChartTemplatePath.Replace(ResourceStrings.GetString(346), ResourceStrings.GetString(347)) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(348));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(345) + pageController.ReportsChartTemplateExtension + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(61));

            // The button markup comes entirely from a resource string and is written unchanged.
            String buttons = ResourceStrings.GetString(386);
            pageController.Write(buttons);

            pageController.Write(ResourceStrings.GetString(133));

            // This compares the shortened strPeriod, not the original SDF value. An empty SDF
            // leaves strPeriod empty, so explicit date ranges fall through to the range subtitle.
            if (strPeriod == "ALL")
            {
                strSubTitle = pageController.GetLabel("RPT_ALL_REQUESTS");
            }
            else if (strPeriod == ResourceStrings.GetString(574))
            {
                // A single-date subtitle shows only the start date.
                strSubTitle = startDateLocal.ToShortDateString();
            }
            else
            {
                // Shows the inclusive last day by subtracting the extra day that the exclusive end
                // bound added.
                strSubTitle = pageController.GetLabel("RPT_REQUESTS_RANGE", startDateLocal.ToShortDateString()) + " - " + pageController.GetLabel("RPT_REQUESTS_RANGE_END", endDateLocal.AddDays(-1).ToShortDateString());
            }

            // When requesters matched, the subtitle names the last row of the Requesters table,
            // formatted through the USER_DISPLAY_FORMAT label from its LAST_NAME and FIRST_NAME
            // columns.
            if (requestersResults != null && requestersResults.Tables["Requesters"].Rows.Count > 0)
            {
                lastDataRow = requestersResults.Tables["Requesters"].Rows[requestersResults.Tables["Requesters"].Rows.Count - 1];
                strUserSet = pageController.GetLabel("USER_DISPLAY_FORMAT", new string[] { lastDataRow["LAST_NAME"].ToString(), lastDataRow["FIRST_NAME"].ToString() });
                strSubTitle += pageController.GetLabel("RPT_REQUESTS_RANGE_USER_SET", strUserSet);
                // requestersResults is disposed only on this path. It is not used again after the
                // subtitle is built.
                requestersResults.Dispose();
            }
            else if (!string.IsNullOrEmpty(selRequesterId))
            {
                // A requester was asked for but none matched, so the subtitle says that no user
                // results were found.
                strSubTitle += pageController.GetLabel("RPT_NO_USER_RESULTS");
            }

            // The title is the folder name when a specific folder was resolved, with the category
            // name appended when a category is also selected.
            if (!string.IsNullOrEmpty(strProcessFolderName))
            {
                strTitle = pageController.GetLabel("REPORT_PROCESS") + ": " + strProcessFolderName;
                if (selFolderIdForCat != "ALL")
                {
                    // The category's table name comes from resource 246. The category name is cut
                    // to 70 characters with Ellipses unless display code names are enabled, in
                    // which case DISPLAY_CODE_NAME is used whole.
                    DataSet ds = reportManager.GetCategory(Convert.ToInt32(selFolderIdForCat));
                    if (ds.Tables[ResourceStrings.GetString(246)].Rows.Count > 0)
                    {
                        strTitle = strTitle + ResourceStrings.GetString(389) + (pageController.PortalDisplayCodeNames ? ds.Tables[ResourceStrings.GetString(246)].Rows[0]["DISPLAY_CODE_NAME"].ToString() : StringsHelper.Ellipses(ds.Tables[ResourceStrings.GetString(246)].Rows[0]["NAME"].ToString(), 70));
                    }
                    // The category dataset is disposed on both the found and not-found paths.
                    ds.Dispose();
                }
            }
            else if (selFolderIdForCat != "ALL")
            {
                // With no folder name but a selected category, the category alone forms the title.
                // If the category lookup returns no rows, strTitle stays null.
                DataSet ds = reportManager.GetCategory(Convert.ToInt32(selFolderIdForCat));
                if (ds.Tables[ResourceStrings.GetString(246)].Rows.Count > 0)
                {
                    strTitle = pageController.GetLabel("REPORT_PROCESS") + ": " + (pageController.PortalDisplayCodeNames ? ds.Tables[ResourceStrings.GetString(246)].Rows[0]["DISPLAY_CODE_NAME"].ToString() : StringsHelper.Ellipses(ds.Tables[ResourceStrings.GetString(246)].Rows[0]["NAME"].ToString(), 70));
                }
                ds.Dispose();
            }
            else
            {
                // With neither a folder nor a category selected, only the generic label is used.
                strTitle = pageController.GetLabel("REPORT_PROCESS");
            }

            //Build Save Window Scripts
            BuildSaveWindowScripts(pageController);

            // The export form receives the title and subtitle built above, so those must be final
            // before this call.
            ReportLogger.RenderExportForm(pageController, "ACTIVITY_REPORTS_CAPTION", strTitle, strSubTitle);

            // Closes the head section, so every script and hidden field written after this point
            // belongs to the body.
            String strBody = "</head>" +
            "<body ID=\"ReportBody\">";
            pageController.Write(strBody);

            // The second argument false is passed to Write here, as it is for other calls that
            // write partial markup.
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.ScriptPath + "selnotec/calendarPopup.js\"></script>", false);

            // Build Save/Sent Hidden Objects
            pageController.RegisterHiddenField("CAPTION_XML_TEMP", "ACTIVITY_REPORTS_CAPTION");
            // These caption fields use fixed values, independent of the request.
            pageController.RegisterHiddenField("CAPTION_XML_TEMP_TEMP", "RESULTS_SET");

            //Build Attachment popup Hidden Objects
            pageController.RegisterHiddenField("FILE_RESULTS", "");

            // Echoes the filters back into the form so a resubmission repeats the same report. The
            // date parameters are echoed as their raw request values, not as the computed ranges.
            pageController.RegisterHiddenField("PROCESS_ID", selProcessId);
            pageController.RegisterHiddenField("MODE", selMode);
            pageController.RegisterHiddenField("SELECTED_FOLDER_ID", selFolderId);
            pageController.RegisterHiddenField("SELECTED_FOLDER_ID_FOR_CAT", selFolderIdForCat);
            pageController.RegisterHiddenField("REQUESTER_ID", selRequesterId);
            pageController.RegisterHiddenField("SDF", pageController.GetHttpParameter("SDF", string.Empty));
            pageController.RegisterHiddenField("START_DATE_UTC", pageController.GetHttpParameter("START_DATE_UTC", string.Empty));
            pageController.RegisterHiddenField("END_DATE_UTC", pageController.GetHttpParameter("END_DATE_UTC", string.Empty));
            pageController.RegisterHiddenField("SDU", pageController.GetHttpParameter("SDU", string.Empty));
            pageController.RegisterHiddenField("EDU", pageController.GetHttpParameter("EDU", string.Empty));
            pageController.RegisterHiddenField("ACTIVITY_DEFINITION_ID", selActionOrActivityId);
            // FOLDER_ID is echoed as the parsed int, so a missing value posts back as -1.
            pageController.RegisterHiddenField("FOLDER_ID", intFolderId);
            // SRSD, SRED, SPSD, SPED, START_DATE_LOCAL and FOLDERID are not read anywhere else in
            // this method. They are only carried through to the next request.
            pageController.RegisterHiddenField("SRSD", pageController.GetHttpParameter("SRSD", string.Empty));
            pageController.RegisterHiddenField("SRED", pageController.GetHttpParameter("SRED", string.Empty));
            pageController.RegisterHiddenField("SPSD", pageController.GetHttpParameter("SPSD", string.Empty));
            pageController.RegisterHiddenField("SPED", pageController.GetHttpParameter("SPED", string.Empty));
            pageController.RegisterHiddenField("START_DATE_LOCAL", pageController.GetHttpParameter("START_DATE_LOCAL", string.Empty));
            pageController.RegisterHiddenField("FOLDERID", pageController.GetHttpParameter("FOLDERID", string.Empty));

            pageController.Write(ResourceStrings.GetString(290));

            // Writes the chart service scripts before the report tables that follow.
            ReportLogger.RenderChartServiceScripts(pageController);

            // ***********************************************************
            // ADD THE STANDARD FORM ELEMENTS
            if (!isBeingExported)
            {
                // The view controls are built only for the interactive page. The script path is
                // lowercased and "reports/views" becomes "reports" before it is passed in with the
                // monitored count.
                pageController.BuildViewElements(pageController.ScriptPath.ToLower().Replace("reports/views", "reports"), "ReportActivity", nbOfDifferentMonitoredActionOrActivity);
            }
            // ***********************************************************

            if (isBeingExported)
            {
                // The export-only block writes a fixed run of resource fragments in place of the
                // view controls.
                pageController.Write(ResourceStrings.GetString(343));
                pageController.Write(ResourceStrings.GetString(429));
                pageController.Write(ResourceStrings.GetString(430));
                pageController.Write(ResourceStrings.GetString(431));
                pageController.Write(ResourceStrings.GetString(432));
                pageController.Write(ResourceStrings.GetString(433));
                pageController.Write(ResourceStrings.GetString(434));
                pageController.Write(ResourceStrings.GetString(133));
            }

            // Every count, average and dataset below uses the same filters, UTC range,
            // limited-access flag and additional condition, so all sections describe one
            // consistent scope. A failure in any call aborts the whole page body.
            try
            {
                // The summary rows print these variables in a fixed order. Which figure appears in
                // which row is therefore set by the variable each call is assigned to here, not by
                // the call's own name.
                nbOfOverdueProcesses = reportManager.CountNbOfDifferentRequester(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                nbOfClosedProcessesWithOverdueActions = reportManager.CountNbOfOverdueRequestInProgress(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                numberOfClosedProcessesWithOverdueActions = reportManager.CountNbOfRunningRequestWithOverdueActions(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                nbOfClosedProcesses = reportManager.CountNbOfClosedRequests(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                nbOfClosedProcessesNotOnTime = reportManager.CountNbOfClosedRequestsWithOverdue(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                nbOfActiveProcessesWithOverdueActions = reportManager.CountNbOfClosedRequestsWithOverdueActions(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                // Both averages are numbers that are later turned into text by FormatDuration. The
                // second is shown only when a process with a lead time exists.
                avgRealizationDuration = reportManager.GetAverageOfRealizationDuration(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                avgRealizationDurationExceptOverdue = reportManager.GetAverageOfRealizationDurationExceptOverdue(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                nbOfRequestsPerDay = reportManager.CountNbOfRequestsPerDay(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                // ReportsTopUsersNumber is passed to the query and used again as the limit for the
                // rows kept before rendering.
                topProcessResults = reportManager.GetResultsForTopProcess(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.ReportsTopUsersNumber, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                nbOfProcessesInProgress = reportManager.CountNbOfRunningRequest(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                // Unit labels are passed from weeks down to milliseconds. The participant duration
                // rows later call FormatDuration with the same labels.
                strAverageDurationHtml = reportManager.FormatDuration(avgRealizationDuration,
                    pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                    pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                    pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC"));

                strAverageDurationExceptOverdueHtml = reportManager.FormatDuration(avgRealizationDurationExceptOverdue,
                    pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                    pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                    pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC"));

                // ************** REQUESTER AND PARTICIPANT REPORTS
                requestersVolumeResults = reportManager.GetResultsByRequesterVolume(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                // Participant volume and duration are fetched here, before any table is written,
                // so a database error cannot leave those sections half rendered.
                participantsVolumeResults = reportManager.GetResultsByParticipantVolume(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);
                participantsDurationResults = reportManager.GetResultsByParticipantDuration(filterCriteriaCollection, startDateUtc, endDateUtc, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, additionalCondition);

                // ************** BOOLEAN LEAD TIME EXISTS

                processWithLeadTime = reportManager.ProcessWithLeadTimeExists(processIdList);
                actionWithLeadTime = reportManager.ActionWithLeadTimeExists(processIdList);

            }
            catch (Exception eException)
            {
                // Output written before this point is not rolled back. The error message is
                // written and the method returns.
                pageController.WriteErrorMessage(pageController.GetLabel("GLOBAL_ERROR_DATABASE"), pageController.GetLabel("ERROR_DB_GENERIC_ADMIN"), eException);
                return;
            }

            // Writes the section heading blocks, each built from a label whose key comes from a
            // resource string, around the summary table.
            pageController.Write(ResourceStrings.GetString(435));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(436) + pageController.GetLabel(ResourceStrings.GetString(437)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));

            pageController.Write(ResourceStrings.GetString(438));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(439) + pageController.GetLabel(ResourceStrings.GetString(440)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));

            // ************** SUMMARY
            bool AlternateColor = true;

            // Opens the summary table. AlternateColor starts true, so the first row uses the
            // colour from resource 444.
            pageController.Write(ResourceStrings.GetString(441));
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            // Each summary row inserts the current colour three times into the same row markup.
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(590)) + ResourceStrings.GetString(230));
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(449), false);
            // The first summary row shows nbOfOverdueProcesses, which holds the result of
            // CountNbOfDifferentRequester.
            pageController.Write(ResourceStrings.GetString(240) + nbOfOverdueProcesses + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            // The colour is toggled before every row after the first. Optional rows toggle inside
            // their own if, so the stripes keep alternating whichever rows are shown.
            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(591)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            pageController.Write(ResourceStrings.GetString(240) + nbOfProcessesInProgress + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            // Shown only when some visible process has a lead time. It prints
            // nbOfClosedProcessesWithOverdueActions, which holds the result of
            // CountNbOfOverdueRequestInProgress.
            if (processWithLeadTime)
            {
                AlternateColor = !AlternateColor;
                rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                pageController.Write(ResourceStrings.GetString(445), false);
                pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(592)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(449), false);
                pageController.Write(ResourceStrings.GetString(240) + nbOfClosedProcessesWithOverdueActions + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(450));
                pageController.Write(ResourceStrings.GetString(239));
            }

            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(593)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            // Prints numberOfClosedProcessesWithOverdueActions, which holds the result of
            // CountNbOfRunningRequestWithOverdueActions.
            pageController.Write(ResourceStrings.GetString(240) + numberOfClosedProcessesWithOverdueActions + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(594)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            pageController.Write(ResourceStrings.GetString(240) + nbOfClosedProcesses + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            // Lead-time-only row showing the count from CountNbOfClosedRequestsWithOverdue.
            if (processWithLeadTime)
            {
                AlternateColor = !AlternateColor;
                rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                pageController.Write(ResourceStrings.GetString(445), false);
                pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(595)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(449), false);
                pageController.Write(ResourceStrings.GetString(240) + nbOfClosedProcessesNotOnTime + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(450));
                pageController.Write(ResourceStrings.GetString(239));
            }

            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(596)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            // Prints nbOfActiveProcessesWithOverdueActions, which holds the result of
            // CountNbOfClosedRequestsWithOverdueActions.
            pageController.Write(ResourceStrings.GetString(240) + nbOfActiveProcessesWithOverdueActions + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(597)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            // The average duration is printed as text already formatted by FormatDuration.
            pageController.Write(ResourceStrings.GetString(240) + strAverageDurationHtml + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));

            // The average that excludes overdue requests is shown only when a process with a lead
            // time exists.
            if (processWithLeadTime)
            {
                AlternateColor = !AlternateColor;
                rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                pageController.Write(ResourceStrings.GetString(445), false);
                pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(598)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(449), false);
                pageController.Write(ResourceStrings.GetString(240) + strAverageDurationExceptOverdueHtml + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(450));
                pageController.Write(ResourceStrings.GetString(239));
            }

            AlternateColor = !AlternateColor;
            rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
            pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
            pageController.Write(ResourceStrings.GetString(445), false);
            pageController.Write(ResourceStrings.GetString(446) + pageController.GetLabel(ResourceStrings.GetString(599)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(449), false);
            // The last summary row shows the per-day request count. The next write closes the
            // summary table.
            pageController.Write(ResourceStrings.GetString(240) + nbOfRequestsPerDay + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(450));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            // ****** SUMMARY - END

            // ****** TOP PROCESSES
            if (topProcessResults.Tables.Contains("Resource") && topProcessResults.Tables["Resource"].Rows.Count != 0)
            {
                // The resource name identifies this section in the chart markup and in the hidden
                // dataset field written at the end of the section.
                resource = ResourceStrings.GetString(601);
                pageController.Write(ResourceStrings.GetString(438));
                pageController.Write(ResourceStrings.GetString(140));
                pageController.Write(ResourceStrings.GetString(439) + pageController.GetLabel(ResourceStrings.GetString(602)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(459), false);
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(460)) + ResourceStrings.GetString(230), false);
                // The section's resource name is embedded twice between the fragments that start
                // the chart block.
                pageController.Write(ResourceStrings.GetString(461) + resource + ResourceStrings.GetString(462) + resource + ResourceStrings.GetString(463), false);
                pageController.Write(ResourceStrings.GetString(464) + pageController.GetLabel(ResourceStrings.GetString(603)) + ResourceStrings.GetString(161), false);
                pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(604)) + ResourceStrings.GetString(468) + pageController.GetLabel(ResourceStrings.GetString(605)) + ResourceStrings.GetString(161), false);
                pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(606)) + ResourceStrings.GetString(607) + pageController.GetLabel(ResourceStrings.GetString(608)) + ResourceStrings.GetString(161), false);
                pageController.Write(ResourceStrings.GetString(227), false);
                pageController.Write(ResourceStrings.GetString(238));
                pageController.Write(ResourceStrings.GetString(239));
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(479) + resource + ResourceStrings.GetString(480));
                pageController.Write(ResourceStrings.GetString(441));
                pageController.Write(ResourceStrings.GetString(140));
                pageController.Write(ResourceStrings.GetString(609), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(611)) + ResourceStrings.GetString(612));
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(614)) + ResourceStrings.GetString(612));
                pageController.Write(ResourceStrings.GetString(491));
                pageController.Write(ResourceStrings.GetString(239));

                // Rows are trimmed to ReportsTopUsersNumber before the loop, so the page and the
                // exported dataset show the same rows.
                ReportLogger.KeepTopRows(topProcessResults, ResourceStrings.GetString(458), pageController.ReportsTopUsersNumber);
                // Resetting to false, with the toggle at the start of each iteration, gives the
                // first data row the same colour as the first summary row.
                AlternateColor = false;
                foreach (DataRowView drv in topProcessResults.Tables[ResourceStrings.GetString(458)].DefaultView)
                {
                    AlternateColor = !AlternateColor;
                    rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                    pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                    pageController.Write(ResourceStrings.GetString(527), false);
                    // The loop reads the original column names from resources 615 and 616. Sorting
                    // and renaming must stay after the loop, or these lookups would fail.
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, ResourceStrings.GetString(615), "") + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(616), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(506));
                    pageController.Write(ResourceStrings.GetString(239));
                }
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));

                // name the columns
                ReportLogger.SortTable(topProcessResults, ResourceStrings.GetString(458), ResourceStrings.GetString(616), ResourceStrings.GetString(401));
                // After sorting on the count column, both columns are renamed to display labels so
                // the dataset handed to RenderDataSetHiddenField shows readable headers.
                topProcessResults.Tables[ResourceStrings.GetString(458)].Columns[ResourceStrings.GetString(615)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(617));
                topProcessResults.Tables[ResourceStrings.GetString(458)].Columns[ResourceStrings.GetString(616)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(618));
                ReportLogger.RenderDataSetHiddenField(pageController, resource, topProcessResults);
            }
            // Flushes everything written so far before the requester and participant sections are
            // built.
            pageController.Response.Flush();
            // Disposed whether or not the top processes section was rendered.
            topProcessResults.Dispose();
            // ****** TOP PROCESSES - END

            // ************** REQUESTER AND PARTICIPANT REPORTS ****************************
            if (requestersVolumeResults.Tables["Resource"].Rows.Count != 0 ||
                participantsVolumeResults.Tables["Resource"].Rows.Count != 0 ||
                participantsDurationResults.Tables["Resource"].Rows.Count != 0)
            {
                // The shared heading for requester and participant reports appears only when at
                // least one of the three Resource tables has rows.
                pageController.Write(ResourceStrings.GetString(619));
                pageController.Write(ResourceStrings.GetString(435));
                pageController.Write(ResourceStrings.GetString(140));
                pageController.Write(ResourceStrings.GetString(436) + pageController.GetLabel(ResourceStrings.GetString(620)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(239));
                pageController.Write(ResourceStrings.GetString(285));
            }

            // ************** REQUESTERS VOLUME
            resource = ResourceStrings.GetString(621);
            // The requester volume heading and column header are written even when no rows exist.
            // Only the chart block and the data rows depend on rows being present.
            pageController.Write(ResourceStrings.GetString(438));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(439) + pageController.GetLabel(ResourceStrings.GetString(622)) + ResourceStrings.GetString(153));
            // The chart block inside this header is written only when rows exist.
            if (requestersVolumeResults.Tables[ResourceStrings.GetString(458)].Rows.Count != 0)
            {
                pageController.Write(ResourceStrings.GetString(459), false);
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(460)) + ResourceStrings.GetString(230), false);
                pageController.Write(ResourceStrings.GetString(461) + resource + ResourceStrings.GetString(462) + resource + ResourceStrings.GetString(463), false);
                pageController.Write(ResourceStrings.GetString(464) + pageController.GetLabel(ResourceStrings.GetString(465)) + ResourceStrings.GetString(161), false);
                pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(623)) + ResourceStrings.GetString(468) + pageController.GetLabel(ResourceStrings.GetString(624)) + ResourceStrings.GetString(161), false);
                // With lead times, the chart block lists seven series pairs. Without them, a
                // shorter list reuses some of the same labels with different separators.
                if (actionWithLeadTime)
                {
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(625)) + ResourceStrings.GetString(521) + pageController.GetLabel(ResourceStrings.GetString(626)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(627)) + ResourceStrings.GetString(471) + pageController.GetLabel(ResourceStrings.GetString(628)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(629)) + ResourceStrings.GetString(474) + pageController.GetLabel(ResourceStrings.GetString(630)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(631)) + ResourceStrings.GetString(477) + pageController.GetLabel(ResourceStrings.GetString(632)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(633)) + ResourceStrings.GetString(634) + pageController.GetLabel(ResourceStrings.GetString(635)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(636)) + ResourceStrings.GetString(637) + pageController.GetLabel(ResourceStrings.GetString(638)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(639)) + ResourceStrings.GetString(640) + pageController.GetLabel(ResourceStrings.GetString(641)) + ResourceStrings.GetString(161), false);
                }
                else
                {
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(625)) + ResourceStrings.GetString(521) + pageController.GetLabel(ResourceStrings.GetString(626)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(627)) + ResourceStrings.GetString(471) + pageController.GetLabel(ResourceStrings.GetString(628)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(629)) + ResourceStrings.GetString(474) + pageController.GetLabel(ResourceStrings.GetString(630)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(633)) + ResourceStrings.GetString(477) + pageController.GetLabel(ResourceStrings.GetString(635)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(636)) + ResourceStrings.GetString(634) + pageController.GetLabel(ResourceStrings.GetString(638)) + ResourceStrings.GetString(161), false);
                }
                pageController.Write(ResourceStrings.GetString(227), false);
                pageController.Write(ResourceStrings.GetString(238));
            }
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            // Starts the requester volume column header. The columns labelled by 645 and 648
            // appear only with lead times, matching the optional values written in each row.
            pageController.Write(ResourceStrings.GetString(479) + resource + ResourceStrings.GetString(480));
            pageController.Write(ResourceStrings.GetString(441));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(609), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(642)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(643)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(644)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(645)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(646)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(647)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(648)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(649)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(491));
            pageController.Write(ResourceStrings.GetString(239));

            // With no rows, only the table closing fragments in the else branch are written and no
            // hidden dataset is rendered.
            if (requestersVolumeResults.Tables[ResourceStrings.GetString(458)].Rows.Count != 0)
            {
                // Rows are trimmed to ReportsTopRequestersNumber before being rendered and
                // exported.
                ReportLogger.KeepTopRows(requestersVolumeResults, ResourceStrings.GetString(458), pageController.ReportsTopRequestersNumber);
                AlternateColor = false;
                foreach (DataRowView drv in requestersVolumeResults.Tables[ResourceStrings.GetString(458)].DefaultView)
                {
                    AlternateColor = !AlternateColor;
                    rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                    pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                    pageController.Write(ResourceStrings.GetString(527), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, "DISPLAY_CODE_NAME", "") + ResourceStrings.GetString(230), false);
                    // The column read through resource 509 is shown only when no single folder is
                    // selected. With one folder it would repeat the same value on every row.
                    if (string.IsNullOrEmpty(strProcessFolderName))
                    {
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, ResourceStrings.GetString(509), "") + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(322), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(487), 0) + ResourceStrings.GetString(153));
                    // The columns read through 489 and 652 are written only when an action with a
                    // lead time exists, matching the optional header columns.
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(489), 0) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(650), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(651), 0) + ResourceStrings.GetString(153));
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(652), 0) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(653), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(506));
                    pageController.Write(ResourceStrings.GetString(239));
                }
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));

                // name the columns
                requestersVolumeResults.Tables[0].Columns["DISPLAY_CODE_NAME"].ColumnName = pageController.GetLabel(ResourceStrings.GetString(642));
                // Renaming works on the first table of the dataset and happens after the rows are
                // written, because the loop reads the original column names.
                requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(322)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(643));
                requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(487)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(644));
                if (actionWithLeadTime)
                {
                    requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(489)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(645));
                    requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(652)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(648));
                }
                else
                {
                    // Without lead times, the two lead-time columns are removed so the exported
                    // dataset has the same columns as the page.
                    requestersVolumeResults.Tables[0].Columns.Remove(ResourceStrings.GetString(489));
                    requestersVolumeResults.Tables[0].Columns.Remove(ResourceStrings.GetString(652));
                }
                requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(650)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(646));
                requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(651)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(647));
                requestersVolumeResults.Tables[0].Columns[ResourceStrings.GetString(653)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(649));
                // ReportLogger.ConcatenateGroupedColumn runs on columns 0 and 1 of the first table
                // after renaming and before the dataset is handed to the hidden field.
                ReportLogger.ConcatenateGroupedColumn(requestersVolumeResults, requestersVolumeResults.Tables[0].TableName, 0, 1);
                ReportLogger.RenderDataSetHiddenField(pageController, resource, requestersVolumeResults);
            }
            else
            {
                // The empty case still closes the table opened by the column header.
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));
            }

            // The requester dataset is disposed once its section, including any hidden dataset
            // field, has been written.
            requestersVolumeResults.Dispose();

            // ************** PARTICIPANTS VOLUME
            resource = ResourceStrings.GetString(654);
            // The participant volume section follows the same order as the requester section:
            // heading, optional chart block, column header, rows, relabelling, then the hidden
            // dataset.
            pageController.Write(ResourceStrings.GetString(438));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(439) + pageController.GetLabel(ResourceStrings.GetString(655)) + ResourceStrings.GetString(153));
            if (participantsVolumeResults.Tables[ResourceStrings.GetString(458)].Rows.Count != 0)
            {
                pageController.Write(ResourceStrings.GetString(459), false);
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(460)) + ResourceStrings.GetString(230), false);
                pageController.Write(ResourceStrings.GetString(461) + resource + ResourceStrings.GetString(462) + resource + ResourceStrings.GetString(463), false);
                pageController.Write(ResourceStrings.GetString(464) + pageController.GetLabel(ResourceStrings.GetString(465)) + ResourceStrings.GetString(161), false);
                pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(656)) + ResourceStrings.GetString(468) + pageController.GetLabel(ResourceStrings.GetString(657)) + ResourceStrings.GetString(161), false);
                // With lead times, the participant chart lists six series pairs. Without them, it
                // lists four pairs drawn from the same labels.
                if (actionWithLeadTime)
                {
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(658)) + ResourceStrings.GetString(521) + pageController.GetLabel(ResourceStrings.GetString(659)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(660)) + ResourceStrings.GetString(471) + pageController.GetLabel(ResourceStrings.GetString(661)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(662)) + ResourceStrings.GetString(474) + pageController.GetLabel(ResourceStrings.GetString(663)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(664)) + ResourceStrings.GetString(477) + pageController.GetLabel(ResourceStrings.GetString(665)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(666)) + ResourceStrings.GetString(634) + pageController.GetLabel(ResourceStrings.GetString(667)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(668)) + ResourceStrings.GetString(637) + pageController.GetLabel(ResourceStrings.GetString(669)) + ResourceStrings.GetString(161), false);
                }
                else
                {
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(658)) + ResourceStrings.GetString(521) + pageController.GetLabel(ResourceStrings.GetString(659)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(662)) + ResourceStrings.GetString(471) + pageController.GetLabel(ResourceStrings.GetString(663)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(666)) + ResourceStrings.GetString(474) + pageController.GetLabel(ResourceStrings.GetString(667)) + ResourceStrings.GetString(161), false);
                    pageController.Write(ResourceStrings.GetString(466) + pageController.GetLabel(ResourceStrings.GetString(668)) + ResourceStrings.GetString(477) + pageController.GetLabel(ResourceStrings.GetString(669)) + ResourceStrings.GetString(161), false);
                }
                pageController.Write(ResourceStrings.GetString(227), false);
                pageController.Write(ResourceStrings.GetString(238));
            }
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(479) + resource + ResourceStrings.GetString(480));
            pageController.Write(ResourceStrings.GetString(441));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(609), false);
            // The participant header uses the 670 label for the name column. The columns labelled
            // by 645 and 648 appear only with lead times.
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(670)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(644)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(645)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(647)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(648)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(671)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(672)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(491));
            pageController.Write(ResourceStrings.GetString(239));

            if (participantsVolumeResults.Tables[ResourceStrings.GetString(458)].Rows.Count != 0)
            {
                // Participant rows are trimmed to ReportsTopParticipantsNumber. The duration
                // section below uses the same limit.
                ReportLogger.KeepTopRows(participantsVolumeResults, ResourceStrings.GetString(458), pageController.ReportsTopParticipantsNumber);
                AlternateColor = false;
                foreach (DataRowView drv in participantsVolumeResults.Tables[ResourceStrings.GetString(458)].DefaultView)
                {
                    AlternateColor = !AlternateColor;
                    rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                    pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                    pageController.Write(ResourceStrings.GetString(527), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, "DISPLAY_CODE_NAME", "") + ResourceStrings.GetString(230), false);
                    if (string.IsNullOrEmpty(strProcessFolderName))
                    {
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, ResourceStrings.GetString(509), "") + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(322), 0) + ResourceStrings.GetString(153));
                    // For participants, the lead-time columns are the ones read through 487 and
                    // 650. The requester table used 489 and 652 for its lead-time columns.
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(487), 0) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(489), 0) + ResourceStrings.GetString(153));
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(650), 0) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(651), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetInt32FieldValue(drv, ResourceStrings.GetString(652), 0) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(506));
                    pageController.Write(ResourceStrings.GetString(239));
                }
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));

                // name the columns
                participantsVolumeResults.Tables[0].Columns["DISPLAY_CODE_NAME"].ColumnName = pageController.GetLabel(ResourceStrings.GetString(670));
                // Relabelling happens after the loop on the first table, for the same reason as in
                // the requester section.
                participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(322)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(644));
                participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(489)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(647));
                if (actionWithLeadTime)
                {
                    participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(487)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(645));
                    participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(650)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(648));
                }
                else
                {
                    // Without lead times, columns 487 and 650 are removed so the export matches
                    // the rendered columns.
                    participantsVolumeResults.Tables[0].Columns.Remove(ResourceStrings.GetString(487));
                    participantsVolumeResults.Tables[0].Columns.Remove(ResourceStrings.GetString(650));
                }
                participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(651)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(671));
                participantsVolumeResults.Tables[0].Columns[ResourceStrings.GetString(652)].ColumnName = pageController.GetLabel(ResourceStrings.GetString(672));
                // Columns 0 and 1 are concatenated through ReportLogger.ConcatenateGroupedColumn
                // before the hidden dataset is written.
                ReportLogger.ConcatenateGroupedColumn(participantsVolumeResults, participantsVolumeResults.Tables[0].TableName, 0, 1);
                ReportLogger.RenderDataSetHiddenField(pageController, resource, participantsVolumeResults);
            }
            else
            {
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));
            }

            // The participant volume dataset is disposed after its section.
            participantsVolumeResults.Dispose();

            // ************** PARTICIPANTS DURATION
            resource = ResourceStrings.GetString(673);
            // The participant duration heading and column header are always written. The columns
            // labelled by 677 and 679 appear only with lead times.
            pageController.Write(ResourceStrings.GetString(438));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(439) + pageController.GetLabel(ResourceStrings.GetString(674)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(479) + resource + ResourceStrings.GetString(480));
            pageController.Write(ResourceStrings.GetString(441));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(675), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(670)) + ResourceStrings.GetString(612));
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(676)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(677)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(613), false);
            pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(678)) + ResourceStrings.GetString(612));
            if (actionWithLeadTime)
            {
                pageController.Write(ResourceStrings.GetString(613), false);
                pageController.Write(ResourceStrings.GetString(610) + pageController.GetLabel(ResourceStrings.GetString(679)) + ResourceStrings.GetString(612));
            }
            pageController.Write(ResourceStrings.GetString(491));
            pageController.Write(ResourceStrings.GetString(239));

            // This section writes no chart block, renames no columns and renders no hidden
            // dataset. It only writes rows when the table has any.
            if (participantsDurationResults.Tables[ResourceStrings.GetString(458)].Rows.Count != 0)
            {
                // Uses the same ReportsTopParticipantsNumber limit as the participant volume
                // table.
                ReportLogger.KeepTopRows(participantsDurationResults, ResourceStrings.GetString(458), pageController.ReportsTopParticipantsNumber);
                AlternateColor = false;
                foreach (DataRowView drv in participantsDurationResults.Tables[ResourceStrings.GetString(458)].DefaultView)
                {
                    AlternateColor = !AlternateColor;
                    rowColor = AlternateColor ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443);
                    pageController.Write(ResourceStrings.GetString(442) + rowColor + ResourceStrings.GetString(587) + rowColor + ResourceStrings.GetString(588) + rowColor + ResourceStrings.GetString(589));
                    pageController.Write(ResourceStrings.GetString(527), false);
                    pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, "DISPLAY_CODE_NAME", "") + ResourceStrings.GetString(230), false);
                    if (string.IsNullOrEmpty(strProcessFolderName))
                    {
                        pageController.Write(ResourceStrings.GetString(240) + DataAccess.GetStringFieldValue(drv, ResourceStrings.GetString(509), "") + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    // Duration values are read as doubles, defaulting to 0 when missing, and
                    // formatted with the same unit labels as the summary averages.
                    pageController.Write(ResourceStrings.GetString(240) + reportManager.FormatDuration(DataAccess.GetDoubleFieldValue(drv, ResourceStrings.GetString(322), 0),
                        pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                        pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                        pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC")) + ResourceStrings.GetString(153));
                    // The durations read through 487 and 650 are shown only with lead times,
                    // matching the header.
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + reportManager.FormatDuration(DataAccess.GetDoubleFieldValue(drv, ResourceStrings.GetString(487), 0),
                            pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                            pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                            pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC")) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(503), false);
                    pageController.Write(ResourceStrings.GetString(240) + reportManager.FormatDuration(DataAccess.GetDoubleFieldValue(drv, ResourceStrings.GetString(489), 0),
                        pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                        pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                        pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC")) + ResourceStrings.GetString(153));
                    if (actionWithLeadTime)
                    {
                        pageController.Write(ResourceStrings.GetString(503), false);
                        pageController.Write(ResourceStrings.GetString(240) + reportManager.FormatDuration(DataAccess.GetDoubleFieldValue(drv, ResourceStrings.GetString(650), 0),
                            pageController.GetLabel("RPT_WEEKS"), pageController.GetLabel("RPT_DAYS"),
                            pageController.GetLabel("RPT_HOURS"), pageController.GetLabel("RPT_MIN"),
                            pageController.GetLabel("RPT_SEC"), pageController.GetLabel("RPT_MILLISEC")) + ResourceStrings.GetString(153));
                    }
                    pageController.Write(ResourceStrings.GetString(506));
                    pageController.Write(ResourceStrings.GetString(239));
                }
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));
            }
            else
            {
                // With no rows, only the closing fragments are written so the table opened above
                // is still closed.
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));
            }

            // Disposed after the last report table is written.
            participantsDurationResults.Dispose();
            // ************** REQUESTER AND PARTICIPANT REPORTS END ************************

            // Place information back into the form for manipulation
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.ScriptPath + "selnotec/reportViews.js\"></script>", false);
            // CAPTION_XML_TEMP and FOLDER_ID are registered again after the report tables, with
            // the same values as in the first hidden field block.
            pageController.RegisterHiddenField("CAPTION_XML_TEMP", "ACTIVITY_REPORTS_CAPTION");
            pageController.RegisterHiddenField("FOLDER_ID", intFolderId);
            // Registers an empty hidden field whose name comes from resource 393.
            pageController.RegisterHiddenField(ResourceStrings.GetString(393), "");
            pageController.Write(ResourceStrings.GetString(290));

            // The closing fragment is skipped on export, matching the view elements that were also
            // left out for export.
            if (!isBeingExported)
            {
                pageController.Write(ResourceStrings.GetString(569));
            }

            // Closes the body and html elements opened by the header and the body markup written
            // earlier.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
        #endregion
    }
}
