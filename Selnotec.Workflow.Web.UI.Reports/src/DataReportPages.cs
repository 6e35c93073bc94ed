/*
 * Renders three reporting pages: a form for choosing report criteria, a listing of matching
 * process instances that can instead be streamed as a CSV or text export, and a window for picking
 * which relevant-data columns to show. Each static method takes the PageController and rejects
 * users who are neither administrator, process folder manager nor process supervisor. It then
 * reads its criteria from HTTP parameters and builds a DataReportManager, which uses several
 * databases for Enterprise or Trial licenses. Its main queries run in try blocks that turn any
 * exception into an error page, and HTML is written only after them. The methods share no state;
 * they pass criteria to each other only through HTTP parameters and hidden form fields named by
 * ResourceStrings indices. The same index must therefore be used on the side that writes a value
 * and the side that reads it; for example, the selected column codes travel under index 794 on all
 * three pages.
 */
namespace Selnotec.Workflow.Web.UI.Reports
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Text;

    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.My.Globalization;
    using Selnotec.My.Text;
    using Selnotec.Workflow.Engine;
    using Selnotec.Web.UI;
    using Selnotec.Workflow.Reports;
    #endregion

    /// <summary>
    /// Data report pages.
    /// </summary>
    public class DataReportPages
    {
        /// <summary>
        /// Display data selection criteria form page.
        /// </summary>
        /// <param name="pageController">PageController instance.</param>
        public static void ShowForm(PageController pageController)
        {
            // Get passed parameters
            var processName = string.Empty;
            // scope holds the raw period parameter (index 22), used here only to mark the matching
            // period option as selected; ShowList reads the same parameter as period and parses it
            // into a date range.
            var scope = string.Empty;
            var requesterFilter = string.Empty;
            var subStateCode = string.Empty;
            var selectedColumns = string.Empty;
            var sortBy = string.Empty;
            var sortOrder = string.Empty;
            // processVersion, status and subStateCode all fall back to resource 29, the value the
            // select options below mark as the unfiltered choice and that ShowList compares
            // against before adding a filter.
            var processVersion = string.Empty;
            var status = string.Empty;
            var additionalQuery = string.Empty;
            // -1 marks "no process" for both ids. requestedProcessId stays -1 unless the request
            // names a process by id, and that value later decides whether the process select is
            // rendered at all or the name is carried in a hidden field instead.
            var processId = -1;
            var requestedProcessId = -1;
            // DateTime.MinValue stands for "no date supplied"; the date inputs further down render
            // an empty value for it rather than formatting the minimum date.
            var fromDate = DateTime.MinValue;
            var toDate = DateTime.MinValue;
            // The raw date texts are never parsed here; they are only echoed back as hidden fields
            // so that ShowList receives exactly what the user entered.
            var fromDateText = string.Empty;
            var toDateText = string.Empty;
            // versionList is keyed by version value so repeated versions can be skipped with
            // Contains before the list is sorted and turned into options.
            KeyedList versionList = null;
            DataTable processTable = null;
            DataTable supervisedProcessTable = null;
            DataTable subStateTable = null;
            DataSet relevantDataSet = null;
            DataSet versionsSet = null;
            DataReportManager dataReportManager = null;
            // The anti-forgery token is obtained before any output and is registered later as a
            // hidden field in the first form written after the header.
            var antiForgeryToken = pageController.GetDalviVioCsrfToken(true);

            // The role gate runs before any parameter is read or any database is opened, so a user
            // with none of the three roles costs no query. ShowList and DisplayDataSelectionWindow
            // repeat the identical check; a change to who may use reporting has to be made in all
            // three places.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("L_REPORTING"), pageController.GetLabel("L_NOT_AUTHORIZED_PROCESS_SUPERVISOR"));
                return;
            }

            // Every criterion is read under a parameter name taken from the resource table.
            // ShowList reads the same indices, so changing an index here without changing it there
            // silently drops that criterion when the form is submitted.
            scope = pageController.GetHttpParameter(ResourceStrings.GetString(22), string.Empty);
            // The parsed dates come from indices 23 and 24 and the raw texts from 25 and 26.
            // ShowList tries 25 and 26 as dates first and only falls back to 23 and 24 when both
            // of those give no date.
            fromDate = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(23), DateTime.MinValue);
            toDate = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(24), DateTime.MinValue);
            fromDateText = pageController.GetHttpParameter(ResourceStrings.GetString(25), string.Empty);
            toDateText = pageController.GetHttpParameter(ResourceStrings.GetString(26), string.Empty);
            processName = pageController.GetHttpParameter(ResourceStrings.GetString(27), string.Empty);
            processVersion = pageController.GetHttpParameter(ResourceStrings.GetString(28), ResourceStrings.GetString(29));
            status = pageController.GetHttpParameter(ResourceStrings.GetString(30), ResourceStrings.GetString(29));
            // A numeric process id in the request takes precedence over the name: when it is not
            // -1 it is resolved to a name inside the try block below and replaces whatever name
            // was passed.
            requestedProcessId = pageController.GetInt32HttpParameter(ResourceStrings.GetString(31), -1);
            requesterFilter = pageController.GetHttpParameter(ResourceStrings.GetString(570), string.Empty);
            subStateCode = pageController.GetHttpParameter(ResourceStrings.GetString(793), ResourceStrings.GetString(29));
            selectedColumns = pageController.GetHttpParameter(ResourceStrings.GetString(794), string.Empty);
            // The default sort column is resource 796, the same column name ShowList uses for its
            // first header and for reading each request's id.
            sortBy = pageController.GetHttpParameter(ResourceStrings.GetString(795), ResourceStrings.GetString(796));
            sortOrder = pageController.GetHttpParameter(ResourceStrings.GetString(797), ResourceStrings.GetString(401));
            additionalQuery = pageController.GetHttpParameter(ResourceStrings.GetString(35), string.Empty);

            // Occurrences of resource 33 are stripped from the process name; that same value is
            // passed below as both folder and category to GetProcessesInFolderOrCategory.
            processName = processName.Replace(ResourceStrings.GetString(33), string.Empty);
            // The list is created even when no process is named, but it is only filled and written
            // inside the version block, which runs only with a non-empty name.
            versionList = new KeyedList();

            // If we have a valid license, get the data report manager class with multiple database
            if (pageController.LicenseProperties != null &&
                (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                 pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial))
            {
                // Enterprise and Trial editions get a manager built over all configured provider
                // names and connection strings, plus the distributed-statistics flag. Any other
                // edition, or a null LicenseProperties, falls back to the single default provider
                // and connection string. The same choice appears in the other two methods.
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderNames,
                    pageController.DatabaseConnectionStrings,
                    pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // All lookups that must succeed before output begins sit in this block. On any
            // exception the error message is written and the method returns before the header, so
            // the user never sees a half-built criteria form from these calls.
            try
            {
                // Unlike ShowList, which consults the id only when no name was passed, here a
                // requested id always overwrites processName.
                if (requestedProcessId != -1)
                {
                    processName = dataReportManager.GetProcessNameById(requestedProcessId);
                }

                // Without a name, processId stays -1 and relevantDataSet stays null;
                // RenderReportParameters receives that null further down, and the version select
                // is left empty.
                if (!string.IsNullOrEmpty(processName))
                {
                    // The version passed may still be the resource-29 default; the manager
                    // resolves name and version to one process id, which is then used to load that
                    // process's relevant-data definitions.
                    processId = dataReportManager.GetProcessIdByProcessName(processName, processVersion, false);

                    // Get process information if one is provided on the querystring
                    relevantDataSet = dataReportManager.GetRelevantData(processId);
                }

                // Role order matters here. An administrator receives every process even if also a
                // manager or supervisor. A folder manager receives the processes of the managed
                // folders, plus the supervised ones when also a supervisor. A pure supervisor
                // receives only supervised processes. The calls differ only in which restriction
                // flag and id list they pass.
                if (pageController.CurrentUserIdentity.IsAdministrator)
                {
                    // If administrator - Get all processes
                    processTable = dataReportManager.GetProcessesInFolderOrCategory(
                        ResourceStrings.GetString(33), ResourceStrings.GetString(33), false, null, false, null, pageController.PortalDisplayCodeNames);
                }
                else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
                {
                    // Get process under the folders managed
                    processTable = dataReportManager.GetProcessesInFolderOrCategory(
                        ResourceStrings.GetString(33),
                        ResourceStrings.GetString(33),
                        false,
                        null,
                        true,
                        pageController.CurrentUserIdentity.ProcessFoldersAsManager,
                        pageController.PortalDisplayCodeNames);
                    // A user who is both folder manager and supervisor needs a second query,
                    // because a supervised process may lie outside every folder the user manages.
                    if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                    {
                        // Process Folder Manager and process supervisor
                        supervisedProcessTable = dataReportManager.GetProcessesInFolderOrCategory(
                            ResourceStrings.GetString(33),
                            ResourceStrings.GetString(33),
                            true,
                            pageController.CurrentUserIdentity.ProcessesAsSupervisor,
                            false,
                            null,
                            pageController.PortalDisplayCodeNames);
                        // DataTable.Merge copies the supervised rows into processTable, so the
                        // source table can be disposed immediately. Without a primary key, rows
                        // present in both sets are appended twice; the process select only uses
                        // distinct codes, so each process still appears once there.
                        processTable.Merge(supervisedProcessTable);
                        supervisedProcessTable.Dispose();
                    }
                }
                else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                {
                    // Process Supervisor only
                    processTable = dataReportManager.GetProcessesInFolderOrCategory(
                        ResourceStrings.GetString(33),
                        ResourceStrings.GetString(33),
                        true,
                        pageController.CurrentUserIdentity.ProcessesAsSupervisor,
                        false,
                        null,
                        pageController.PortalDisplayCodeNames);
                }

                // Get all substate values
                subStateTable = dataReportManager.GetAllSubState();
            }
            catch (Exception exception)
            {
                // The exception is passed to WriteErrorMessage together with the reporting labels,
                // and the method returns before any HTML is written, so a failure here yields only
                // an error page.
                pageController.WriteErrorMessage(
                    pageController.GetLabel("L_REPORTING"),
                    pageController.GetLabel("L_ERR_PROCESS_INSTANCES"),
                    exception);
                return;
            }

            // Display Web page
            pageController.BuildHtmlHeader(pageController.GetLabel("L_SELECT_DATA_REPORT_CRITERIA"), false, true, true, "DataReport", true, false, true, "DATAREPORTCRITERIA");
            // Writing starts only after the try block has succeeded. The version lookup further
            // down is the one manager call in this method that runs after output has begun and
            // outside that error handling.
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsCommonFolderPath + "/manageProcesses.js\"></script>");
            pageController.Write("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + pageController.CssCommonFolderPath + "/manageProcesses.css\" />");
            // These fixed fragments build the page's styles and scripts in sequence. Several
            // indices (57, 61, 71, 92 and others) recur as shared opening and closing pieces, so
            // the order of these calls is the structure of the output and a call cannot be moved
            // on its own.
            pageController.Write(ResourceStrings.GetString(46));
            pageController.Write(ResourceStrings.GetString(47));
            pageController.Write(ResourceStrings.GetString(343));
            pageController.Write(ResourceStrings.GetString(49));
            // This label passes through FormatUnicodeStringToHexa before being placed between two
            // fragments, while the two labels that follow are inserted exactly as GetLabel returns
            // them.
            pageController.Write(ResourceStrings.GetString(50) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(51))) + ResourceStrings.GetString(52));
            pageController.Write(ResourceStrings.GetString(799) + pageController.GetLabel(ResourceStrings.GetString(800)) + ResourceStrings.GetString(801));
            pageController.Write(ResourceStrings.GetString(802) + pageController.GetLabel(ResourceStrings.GetString(803)) + ResourceStrings.GetString(801));
            pageController.Write(ResourceStrings.GetString(804));
            pageController.Write(ResourceStrings.GetString(805));
            pageController.Write(ResourceStrings.GetString(56));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(58));
            pageController.Write(ResourceStrings.GetString(59));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(806));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(807));
            pageController.Write(ResourceStrings.GetString(77));
            pageController.Write(ResourceStrings.GetString(81));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(82));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(808));
            pageController.Write(ResourceStrings.GetString(83));
            pageController.Write(ResourceStrings.GetString(77));
            pageController.Write(ResourceStrings.GetString(85));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(86));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(809));
            pageController.Write(ResourceStrings.GetString(85));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(810));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(811));
            pageController.Write(ResourceStrings.GetString(812));
            pageController.Write(ResourceStrings.GetString(100));
            pageController.Write(ResourceStrings.GetString(813));
            pageController.Write(ResourceStrings.GetString(100));
            pageController.Write(ResourceStrings.GetString(814));
            pageController.Write(ResourceStrings.GetString(92));
            // Another label embedded in script text, again hex-encoded by StringsHelper before
            // being placed between fragments 815 and 817.
            pageController.Write(ResourceStrings.GetString(815) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(816))) + ResourceStrings.GetString(817));
            pageController.Write(ResourceStrings.GetString(818));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(819));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(820));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(821));
            pageController.Write(ResourceStrings.GetString(822));
            pageController.Write(ResourceStrings.GetString(81));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(823));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(824));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(825));
            pageController.Write(ResourceStrings.GetString(826));
            pageController.Write(ResourceStrings.GetString(827));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(90));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(91));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(93));
            // Each label here is hex-encoded and wrapped by an opening fragment and a closing
            // fragment; the closing pair 96 and 98 recurs in the following blocks with different
            // opening fragments (107, 115).
            pageController.Write(ResourceStrings.GetString(94) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(95))) + ResourceStrings.GetString(96));
            pageController.Write(ResourceStrings.GetString(94) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(97))) + ResourceStrings.GetString(98));
            pageController.Write(ResourceStrings.GetString(99));
            pageController.Write(ResourceStrings.GetString(100));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(101));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(102));
            pageController.Write(ResourceStrings.GetString(103));
            pageController.Write(ResourceStrings.GetString(104));
            pageController.Write(ResourceStrings.GetString(105));
            pageController.Write(ResourceStrings.GetString(106));
            pageController.Write(ResourceStrings.GetString(107) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(108))) + ResourceStrings.GetString(96));
            pageController.Write(ResourceStrings.GetString(107) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(97))) + ResourceStrings.GetString(98));
            pageController.Write(ResourceStrings.GetString(109));
            pageController.Write(ResourceStrings.GetString(110));
            pageController.Write(ResourceStrings.GetString(67));
            pageController.Write(ResourceStrings.GetString(111));
            pageController.Write(ResourceStrings.GetString(105));
            pageController.Write(ResourceStrings.GetString(112));
            pageController.Write(ResourceStrings.GetString(113));
            pageController.Write(ResourceStrings.GetString(106));
            pageController.Write(ResourceStrings.GetString(107) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(116))) + ResourceStrings.GetString(96));
            pageController.Write(ResourceStrings.GetString(107) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(97))) + ResourceStrings.GetString(98));
            pageController.Write(ResourceStrings.GetString(109));
            pageController.Write(ResourceStrings.GetString(118));
            pageController.Write(ResourceStrings.GetString(119));
            pageController.Write(ResourceStrings.GetString(120));
            pageController.Write(ResourceStrings.GetString(113));
            pageController.Write(ResourceStrings.GetString(121));
            pageController.Write(ResourceStrings.GetString(122));
            pageController.Write(ResourceStrings.GetString(123));
            pageController.Write(ResourceStrings.GetString(114));
            pageController.Write(ResourceStrings.GetString(115) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(95))) + ResourceStrings.GetString(96));
            pageController.Write(ResourceStrings.GetString(115) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(97))) + ResourceStrings.GetString(98));
            pageController.Write(ResourceStrings.GetString(117));
            pageController.Write(ResourceStrings.GetString(124));
            pageController.Write(ResourceStrings.GetString(125));
            pageController.Write(ResourceStrings.GetString(126));
            pageController.Write(ResourceStrings.GetString(127));
            pageController.Write(ResourceStrings.GetString(128));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(76));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(828));
            pageController.Write(ResourceStrings.GetString(829));
            pageController.Write(ResourceStrings.GetString(830));
            pageController.Write(ResourceStrings.GetString(831));
            pageController.Write(ResourceStrings.GetString(832));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(833));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(819));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(834));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(835));
            pageController.Write(ResourceStrings.GetString(836));
            pageController.Write(ResourceStrings.GetString(837));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(838));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(839));
            pageController.Write(ResourceStrings.GetString(100));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(840));
            pageController.Write(ResourceStrings.GetString(841));
            pageController.Write(ResourceStrings.GetString(842));
            pageController.Write(ResourceStrings.GetString(843));
            pageController.Write(ResourceStrings.GetString(844));
            pageController.Write(ResourceStrings.GetString(128));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(87));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(88));
            pageController.Write(ResourceStrings.GetString(89));
            pageController.Write(ResourceStrings.GetString(85));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(129));
            pageController.Write(ResourceStrings.GetString(130));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(131));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(133));
            // The script include is built from JsFolderPath at run time, while the earlier include
            // and stylesheet use the common folder paths.
            pageController.Write(ResourceStrings.GetString(134) + pageController.JsFolderPath + ResourceStrings.GetString(135));
            pageController.Write(ResourceStrings.GetString(136));
            // RenderExportOptions is given resource 845, the same action value that the main
            // criteria form below registers under index 144 and that ShowList passes to
            // RenderExportForm.
            ReportLogger.RenderExportOptions(pageController, ResourceStrings.GetString(845));

            // The token read at the top is registered here, in the first form written after the
            // header, before that form's opening tag is written.
            pageController.RegisterHiddenField(ResourceStrings.GetString(138), antiForgeryToken);
            // This form carries the process name and version under indices 849 and 850, which are
            // the names DisplayDataSelectionWindow reads, and the current column list under 794,
            // which that window reads as well.
            pageController.Write(ResourceStrings.GetString(846) + pageController.ScriptPath + ResourceStrings.GetString(847), false);
            pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(848));
            pageController.RegisterHiddenField(ResourceStrings.GetString(849), processName);
            pageController.RegisterHiddenField(ResourceStrings.GetString(850), processVersion);
            pageController.RegisterHiddenField(ResourceStrings.GetString(851), status);
            pageController.RegisterHiddenField(ResourceStrings.GetString(852), "");
            pageController.RegisterHiddenField(ResourceStrings.GetString(794), selectedColumns);
            pageController.Write(ResourceStrings.GetString(853));
            // A separate form whose action field (144) holds resource 852, the same value ShowList
            // later passes to Paging and BuildReportUrl.
            pageController.Write(ResourceStrings.GetString(854) + pageController.ScriptPath + ResourceStrings.GetString(855), false);
            pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(852));
            pageController.Write(ResourceStrings.GetString(853));
            // The main criteria form. Its hidden fields carry the request id, sort column and
            // order, the additional query and the column list; the export flags 858 and 859 start
            // empty, and ShowList switches to an export only when one of them equals resource 275.
            pageController.Write(ResourceStrings.GetString(142) + pageController.ScriptPath + ResourceStrings.GetString(856), false);
            pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(845));
            // requestedProcessId is passed on even when it is -1; ShowList resolves an id only
            // when it differs from -1 and no name was given.
            pageController.RegisterHiddenField(ResourceStrings.GetString(31), requestedProcessId);
            pageController.RegisterHiddenField(ResourceStrings.GetString(146), ResourceStrings.GetString(147));
            pageController.RegisterHiddenField(ResourceStrings.GetString(857), string.Empty);
            pageController.RegisterHiddenField(ResourceStrings.GetString(795), sortBy);
            pageController.RegisterHiddenField(ResourceStrings.GetString(797), sortOrder);
            pageController.RegisterHiddenField(ResourceStrings.GetString(858), string.Empty);
            pageController.RegisterHiddenField(ResourceStrings.GetString(859), string.Empty);
            pageController.RegisterHiddenField(ResourceStrings.GetString(852), string.Empty);
            pageController.RegisterHiddenField(ResourceStrings.GetString(794), selectedColumns);
            pageController.RegisterHiddenField(ResourceStrings.GetString(35), additionalQuery);

            // Main table
            pageController.Write(ResourceStrings.GetString(860));
            // The main table opens with the title row; the sections that follow each open a row
            // with fragment 140 and close it with 239.
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(151) + pageController.GetLabel(ResourceStrings.GetString(152)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(154), false);
            pageController.Write(ResourceStrings.GetString(861), false);
            pageController.Write(ResourceStrings.GetString(862), false);

            // Period select
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(162)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(163) + pageController.GetLabel(ResourceStrings.GetString(164)) + ResourceStrings.GetString(161), false);
            // Each period option gets the selected marker only when scope equals its value
            // exactly; a scope matching no option leaves none of them marked.
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(165)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(166) + pageController.GetLabel(ResourceStrings.GetString(167)) + ResourceStrings.GetString(161), false);
            // The current-week option's value comes from ReportLogger.GetCurrentWeekRange on every
            // request, so a week scope carried from an earlier week no longer matches and is shown
            // unselected. The week option writes marker 168 where the other period options write
            // 158.
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ReportLogger.GetCurrentWeekRange(pageController)) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(169) + ReportLogger.GetCurrentWeekRange(pageController) + ResourceStrings.GetString(170) + pageController.GetLabel(ResourceStrings.GetString(171)) + ResourceStrings.GetString(161), false);
            // The current-month option's value is resource 172 followed by the UTC month number,
            // for example 172 then 3 during the third month. It is selected only when the incoming
            // scope carries the same month number.
            pageController.Write(
                ResourceStrings.GetString(156) +
                (scope.Equals(ResourceStrings.GetString(172) + DateTime.Now.ToUniversalTime().Month) ? ResourceStrings.GetString(158) : string.Empty) +
                ResourceStrings.GetString(173) +
                DateTime.Now.ToUniversalTime().Month +
                ResourceStrings.GetString(170) +
                pageController.GetLabel(ResourceStrings.GetString(174)) +
                ResourceStrings.GetString(161),
                false);
            // Fragment 175 separates the groups of period options; it is written again after the
            // fixed-range group.
            pageController.Write(ResourceStrings.GetString(175), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(176)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(177) + pageController.GetLabel(ResourceStrings.GetString(178)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(179)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(180) + pageController.GetLabel(ResourceStrings.GetString(181)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(182)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(183) + pageController.GetLabel(ResourceStrings.GetString(184)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(185)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(186) + pageController.GetLabel(ResourceStrings.GetString(187)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(188)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(189) + pageController.GetLabel(ResourceStrings.GetString(190)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(175), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(191)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(192) + pageController.GetLabel(ResourceStrings.GetString(193)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(194)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(195) + pageController.GetLabel(ResourceStrings.GetString(196)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(197)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(198) + pageController.GetLabel(ResourceStrings.GetString(199)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(200)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(201) + pageController.GetLabel(ResourceStrings.GetString(202)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(203)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(204) + pageController.GetLabel(ResourceStrings.GetString(205)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(206)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(207) + pageController.GetLabel(ResourceStrings.GetString(208)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(209)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(210) + pageController.GetLabel(ResourceStrings.GetString(211)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(212)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(213) + pageController.GetLabel(ResourceStrings.GetString(214)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(215)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(216) + pageController.GetLabel(ResourceStrings.GetString(217)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(218)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(219) + pageController.GetLabel(ResourceStrings.GetString(220)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(221)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(222) + pageController.GetLabel(ResourceStrings.GetString(223)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(156) + (scope.Equals(ResourceStrings.GetString(224)) ? ResourceStrings.GetString(158) : string.Empty) + ResourceStrings.GetString(225) + pageController.GetLabel(ResourceStrings.GetString(226)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(863), false);

            // Period from to
            pageController.Write(ResourceStrings.GetString(228) + pageController.GetLabel(ResourceStrings.GetString(229)) + ResourceStrings.GetString(230), false);
            // A missing date (DateTime.MinValue) renders an empty input; otherwise the date is
            // formatted with the pattern in resource 232. The same applies to the end date below.
            pageController.Write(ResourceStrings.GetString(231) + (fromDate == DateTime.MinValue ? "" : fromDate.ToString(ResourceStrings.GetString(232))) + ResourceStrings.GetString(864), false);
            pageController.Write(ResourceStrings.GetString(865) + pageController.GetLabel(ResourceStrings.GetString(235)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(236) + (toDate == DateTime.MinValue ? "" : toDate.ToString(ResourceStrings.GetString(232))) + ResourceStrings.GetString(864), false);
            // The raw date texts are echoed unchanged as hidden fields, so ShowList can parse
            // exactly what was typed rather than the reformatted display value.
            pageController.RegisterHiddenField(ResourceStrings.GetString(25), fromDateText);
            pageController.RegisterHiddenField(ResourceStrings.GetString(26), toDateText);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Requester
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(866)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(154));
            pageController.Write(ResourceStrings.GetString(867), false);
            // The requester filter is written back HTML-encoded, so characters typed into it
            // cannot break out of the input's value.
            pageController.Write(ResourceStrings.GetString(868) + pageController.Server.HtmlEncode(requesterFilter) + ResourceStrings.GetString(170), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Process select
            if (requestedProcessId == -1)
            {
                // The process select is written only when no process id was requested. Otherwise
                // the resolved name is registered as a hidden field after the report parameters,
                // so ShowList still receives a process name.
                pageController.Write(ResourceStrings.GetString(140));
                pageController.Write(ResourceStrings.GetString(150), false);
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(869)) + ResourceStrings.GetString(153));
                pageController.Write(ResourceStrings.GetString(154), false);
                pageController.Write(ResourceStrings.GetString(252), false);
                pageController.Write(ResourceStrings.GetString(253) + pageController.GetLabel(ResourceStrings.GetString(870)) + ResourceStrings.GetString(161), false);
                // Options come from the distinct values of column 249, so a process found through
                // both the folder and supervisor queries is listed once. processTable is never
                // null here, because the role gate guarantees that one of the three role branches
                // above has filled it.
                foreach (string processCode in ReportLogger.CollectDistinctValues(processTable, ResourceStrings.GetString(249), string.Empty))
                {
                    pageController.Write(ResourceStrings.GetString(466) + pageController.Server.HtmlEncode(processCode) + ResourceStrings.GetString(871), false);
                    // The incoming name is compared to each code ignoring case, so a name passed
                    // with different casing still marks its option as selected.
                    pageController.Write(processName.Equals(processCode, StringComparison.OrdinalIgnoreCase) ? ResourceStrings.GetString(258) : ResourceStrings.GetString(257), false);
                    if (pageController.PortalDisplayCodeNames)
                    {
                        pageController.Write(pageController.Server.HtmlEncode(processCode), false);
                    }
                    else
                    {
                        // The displayed text is column 2 of the first processTable row matched by
                        // a filter built from the code between fragments 259 and 260. It is
                        // shortened to 100 characters by StringsHelper.Ellipses and then
                        // HTML-encoded. Indexing [0] relies on the code having come from this same
                        // table.
                        pageController.Write(
                            pageController.Server.HtmlEncode(
                                StringsHelper.Ellipses(
                                    processTable.Select(ResourceStrings.GetString(259) + processCode + ResourceStrings.GetString(260))[0][2].ToString(),
                                    100)),
                            false);
                    }

                    pageController.Write(ResourceStrings.GetString(161), false);
                }

                pageController.Write(ResourceStrings.GetString(227), false);
                pageController.Write(ResourceStrings.GetString(238));
                pageController.Write(ResourceStrings.GetString(239));
            }

            // Version select
            pageController.Write(ResourceStrings.GetString(261) + (string.IsNullOrEmpty(processName) ? ResourceStrings.GetString(262) : "") + ResourceStrings.GetString(257));
            // The row opened just before this gets fragment 262 exactly when no process name is
            // known. That is the same condition that skips filling the version list, so in that
            // case the version select is written with only its first option.
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(263)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(154), false);
            pageController.Write(ResourceStrings.GetString(264), false);
            // The first option uses label 254, the same label the status and sub-state selects use
            // for their unfiltered choice.
            pageController.Write(ResourceStrings.GetString(265) + pageController.GetLabel(ResourceStrings.GetString(254)), false);
            if (!string.IsNullOrEmpty(processName))
            {
                // Versions are looked up by name and limited to the process ids in column 266 of
                // processTable, joined by ReportLogger.JoinColumnValues. When that join is empty,
                // resource 267 is passed instead, the same placeholder ShowList uses for an empty
                // requester list. The join is computed once for the test and once more for the
                // value.
                versionsSet = dataReportManager.GetProcessVersionsFromName(
                    processName,
                    !string.IsNullOrEmpty(ReportLogger.JoinColumnValues(processTable, ResourceStrings.GetString(266)))
                        ? ReportLogger.JoinColumnValues(processTable, ResourceStrings.GetString(266))
                        : ResourceStrings.GetString(267),
                    false);

                // Rows of table 268 may repeat a version value; the Contains check keeps the first
                // row for each version in column 269 and prefixes its text with resource 270.
                foreach (DataRow versionRow in versionsSet.Tables[ResourceStrings.GetString(268)].Rows)
                {
                    if (!versionList.Contains(versionRow[ResourceStrings.GetString(269)].ToString()))
                    {
                        versionList.Add(versionRow[ResourceStrings.GetString(269)].ToString(), ResourceStrings.GetString(270) + versionRow[ResourceStrings.GetString(269)].ToString());
                    }
                }

                // The DataSet is disposed before sorting because the keyed list now holds its own
                // strings. The list is sorted with Text_Asc, and BuildSelectOptions marks the
                // entry equal to processVersion as selected.
                versionsSet.Dispose();
                versionList.Sort(KeyedListSortOrder.Text_Asc);
                pageController.BuildSelectOptions(versionList, processVersion);
            }

            pageController.Write(ResourceStrings.GetString(227), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Status select
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(271)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(154), false);
            pageController.Write(ResourceStrings.GetString(272), false);
            // Status offers three choices: the resource-29 default and the values 275 and 278.
            // Each is compared with ==, and a match writes marker 168.
            pageController.Write(ResourceStrings.GetString(156) + (status == ResourceStrings.GetString(29) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(273) + pageController.GetLabel(ResourceStrings.GetString(254)) + ResourceStrings.GetString(274), false);
            pageController.Write(ResourceStrings.GetString(156) + (status == ResourceStrings.GetString(275) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(276) + pageController.GetLabel(ResourceStrings.GetString(277)) + ResourceStrings.GetString(274), false);
            pageController.Write(ResourceStrings.GetString(156) + (status == ResourceStrings.GetString(278) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(279) + pageController.GetLabel(ResourceStrings.GetString(280)) + ResourceStrings.GetString(161), false);
            pageController.Write(ResourceStrings.GetString(227));
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Sub state select
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(872)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(154), false);
            pageController.Write(ResourceStrings.GetString(873), false);
            // The sub-state select starts with the default choice and the special value 875.
            // ShowList turns 875 into a Like filter on the category instead of an equality on the
            // sub-state.
            pageController.Write(ResourceStrings.GetString(156) + (subStateCode == ResourceStrings.GetString(29) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(273) + pageController.GetLabel(ResourceStrings.GetString(254)) + ResourceStrings.GetString(874));
            pageController.Write(ResourceStrings.GetString(156) + (subStateCode == ResourceStrings.GetString(875) ? ResourceStrings.GetString(168) : string.Empty) + ResourceStrings.GetString(876) + pageController.GetLabel(ResourceStrings.GetString(877)) + ResourceStrings.GetString(874));
            // One option per row of the sub-state table, valued by column 878. The label key is
            // resource 879 concatenated with that code, so each sub-state code needs its own label
            // entry. A matching code writes marker 158 where the two fixed options above write
            // 168.
            foreach (DataRow subStateRow in subStateTable.Rows)
            {
                pageController.Write(
                    ResourceStrings.GetString(156) +
                    (subStateCode == subStateRow[ResourceStrings.GetString(878)].ToString() ? ResourceStrings.GetString(158) : "") +
                    ResourceStrings.GetString(169) +
                    subStateRow[ResourceStrings.GetString(878)].ToString() +
                    ResourceStrings.GetString(170) +
                    pageController.GetLabel(ResourceStrings.GetString(879) + subStateRow[ResourceStrings.GetString(878)].ToString()) +
                    ResourceStrings.GetString(161),
                    false);
            }

            pageController.Write(ResourceStrings.GetString(227), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Column select
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(150), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(880)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(154), false);
            // The button text switches between label 254 when no columns are chosen and label 882
            // once a column list exists.
            pageController.Write(ResourceStrings.GetString(881) + (string.IsNullOrEmpty(selectedColumns) ? pageController.GetLabel(ResourceStrings.GetString(254)) : pageController.GetLabel(ResourceStrings.GetString(882))) + ResourceStrings.GetString(883), false);
            // The current column list is hex-encoded by FormatUnicodeStringToHexa before being
            // embedded between fragments 884 and 885. When the list is empty, nothing is embedded
            // there.
            pageController.Write(ResourceStrings.GetString(884) + (string.IsNullOrEmpty(selectedColumns) ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(selectedColumns)) + ResourceStrings.GetString(885) + pageController.GetLabel(ResourceStrings.GetString(886)) + ResourceStrings.GetString(170), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));

            // Report parameters
            pageController.Write(ResourceStrings.GetString(261) + (string.IsNullOrEmpty(processName) ? ResourceStrings.GetString(262) : "") + ResourceStrings.GetString(257));
            pageController.Write(ResourceStrings.GetString(887), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(282)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(154), false);
            // relevantDataSet is null here whenever no process name was resolved, and
            // RenderReportParameters receives it in that state.
            ReportLogger.RenderReportParameters(pageController, relevantDataSet);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            // When the process was chosen by id, the select above was skipped, so this hidden
            // field is the only carrier of the resolved name.
            if (requestedProcessId != -1)
            {
                pageController.RegisterHiddenField(ResourceStrings.GetString(27), processName);
            }

            // Buttons
            pageController.Write(ResourceStrings.GetString(286));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(141), false);
            // The submit button's caption is label 288, placed between fragments 287 and 289.
            pageController.Write(ResourceStrings.GetString(287) + pageController.GetLabel(ResourceStrings.GetString(288)) + ResourceStrings.GetString(289), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(290));
            pageController.Write(ResourceStrings.GetString(291));
            pageController.Write(ResourceStrings.GetString(292));
            pageController.Write(ResourceStrings.GetString(293));
            pageController.Write(ResourceStrings.GetString(294));
            pageController.Write(ResourceStrings.GetString(295));
            pageController.Write(ResourceStrings.GetString(48));
            // The image path is inserted at run time from ImagesFolderPath between fragments 296
            // and 52.
            pageController.Write(ResourceStrings.GetString(296) + pageController.ImagesFolderPath + ResourceStrings.GetString(52));
            pageController.Write(ResourceStrings.GetString(297));
            // These five labels are hex-encoded like the earlier script labels and share closing
            // fragment 300.
            pageController.Write(ResourceStrings.GetString(298) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(299))) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(301) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(302))) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(303) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(304))) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(305) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(306))) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(307) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(ResourceStrings.GetString(308))) + ResourceStrings.GetString(300));
            pageController.Write(ResourceStrings.GetString(309));
            pageController.Write(ResourceStrings.GetString(310));
            pageController.Write(ResourceStrings.GetString(311));
            pageController.Write(ResourceStrings.GetString(312));
            pageController.Write(ResourceStrings.GetString(133));
        }

        /// <summary>
        /// Display data listing form page.
        /// </summary>
        /// <param name="pageController">PageController instance.</param>
        public static void ShowList(PageController pageController)
        {
            // Read values passed
            var requesterList = string.Empty;
            var requesterName = string.Empty;
            // The condition stays null unless a permitted parameter set is built below;
            // GetRequestsCount and GetRequests receive it as is.
            string relevantDataCondition = null;
            var sortBy = string.Empty;
            var sortOrder = string.Empty;
            var subState = string.Empty;
            var subStateCategory = string.Empty;
            var columnName = string.Empty;
            var columnType = string.Empty;
            var stringValue = string.Empty;
            var separator = string.Empty;
            var reportUrl = string.Empty;
            var period = string.Empty;
            var requesterFilter = string.Empty;
            var processName = string.Empty;
            var subStateCode = string.Empty;
            var selectedColumns = string.Empty;
            var periodDescription = string.Empty;
            var processTitle = string.Empty;
            var processVersion = string.Empty;
            var status = string.Empty;
            var sortImage = string.Empty;
            var columnLabel = string.Empty;
            var columnStyle = string.Empty;
            // The state-broker query stays empty for every user except supervisors with limited
            // access rights, for whom it is built from the user identity and the matching process
            // ids.
            var stateBrokerSqlQuery = string.Empty;
            var processDescription = string.Empty;
            // The preference key names where the user's hidden-column choice is stored. It depends
            // on the saved report id when one is given, otherwise on the process name.
            var preferenceKey = string.Empty;
            var hiddenColumns = string.Empty;
            var leftDelimiter = string.Empty;
            var rightDelimiter = string.Empty;
            // When either export flag is set, no HTML is written at all; the response body is just
            // the header row and data rows of the chosen format.
            var exportCsv = false;
            var exportText = false;
            var alternateRow = false;
            var isFirst = false;
            var isPrintable = false;
            var enableCallingCard = true;
            // Per-column formatting values, read from the relevant-data definition of each result
            // column while rendering cells.
            var formatPattern = 0;
            var timeZoneId = 0;
            // requestCount stays -1 in export mode, and columnCount stays -1 whenever no result
            // set is fetched. With columnCount at -1, the column loops that start at index 5 never
            // run.
            var requestCount = -1;
            // page stays -1 only until the parameter is read; the parameter defaults to 1, so
            // paging starts at the first page.
            var page = -1;
            var pageCount = 0;
            var columnCount = -1;
            var requestId = -1;
            var requesterId = -1;
            var processId = -1;
            var requestedProcessId = -1;
            // 0 means the listing is not a saved report; a positive id changes the preference key
            // used for hidden columns.
            var savedReportId = 0;
            var rowIndex = -1;
            // Tick values for the relative-period branch, computed as the current UTC ticks plus
            // the signed offsets taken from the period string.
            long fromTicks = 0L;
            long toTicks = 0L;
            var doubleValue = -1d;
            string[] dateParts = null;
            var dateFrom = DateTime.MinValue;
            var dateTo = DateTime.MinValue;
            var creationDate = DateTime.MinValue;
            var dateValue = DateTime.MinValue;
            var localFrom = DateTime.MinValue;
            var localTo = DateTime.MinValue;
            FilterCriteriaCollection criterias = null;
            StringCollection columnCodes = null;
            // The map starts empty and is replaced only for users without limited access, from the
            // extended properties of the permitted parameter set.
            Hashtable relevantDataMap = null;
            DataSet permittedDataSet = null;
            DataSet requesterSet = null;
            DataSet relevantDataSet = null;
            DataSet requestSet = null;
            DataView relevantDataView = null;
            DataRow lastRequester = null;
            DataReportManager dataReportManager = null;
            WorkflowsManager workflowsManager = null;
            // Same role gate as in ShowForm; it runs before any parameter is read or database is
            // opened.
            if (!pageController.CurrentUserIdentity.IsAdministrator &&
                !pageController.CurrentUserIdentity.IsProcessFolderManager &&
                !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("L_REPORTING"),
                    pageController.GetLabel("L_NOT_AUTHORIZED_PROCESS_SUPERVISOR"));
                return;
            }

            // Grab options passed
            period = pageController.GetHttpParameter(ResourceStrings.GetString(22), string.Empty);
            // The raw-text parameters 25 and 26 that ShowForm echoes are tried first. Only when
            // neither yields a date are the parameters 23 and 24 used, so a typed date wins over
            // the original value.
            dateFrom = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(25), DateTime.MinValue);
            dateTo = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(26), DateTime.MinValue);
            if (dateFrom == DateTime.MinValue && dateTo == DateTime.MinValue)
            {
                dateFrom = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(23), DateTime.MinValue);
                dateTo = pageController.GetDateTimeHttpParameter(ResourceStrings.GetString(24), DateTime.MinValue);
            }

            processName = pageController.GetHttpParameter(ResourceStrings.GetString(27), string.Empty);
            processVersion = pageController.GetHttpParameter(ResourceStrings.GetString(28), ResourceStrings.GetString(29));
            status = pageController.GetHttpParameter(ResourceStrings.GetString(30), ResourceStrings.GetString(29));
            requestedProcessId = pageController.GetInt32HttpParameter(ResourceStrings.GetString(31), -1);
            requesterFilter = pageController.GetHttpParameter(ResourceStrings.GetString(570), string.Empty);
            subStateCode = pageController.GetHttpParameter(ResourceStrings.GetString(793), ResourceStrings.GetString(29));
            selectedColumns = pageController.GetHttpParameter(ResourceStrings.GetString(794), string.Empty);
            // The page number defaults to 1 and is passed to GetRequests and Paging as received.
            page = pageController.GetInt32HttpParameter(ResourceStrings.GetString(888), 1);
            sortBy = pageController.GetHttpParameter(ResourceStrings.GetString(795), ResourceStrings.GetString(796));
            sortOrder = pageController.GetHttpParameter(ResourceStrings.GetString(797), ResourceStrings.GetString(401));
            // An export flag is on only when its parameter equals resource 275 exactly; ShowForm
            // registers both flags empty, so a plain submit renders HTML.
            exportCsv = pageController.GetHttpParameter(ResourceStrings.GetString(858)) == ResourceStrings.GetString(275);
            exportText = pageController.GetHttpParameter(ResourceStrings.GetString(859)) == ResourceStrings.GetString(275);
            // isPrintable parses the parameter with Convert.ToBoolean and defaults to false; in
            // printable mode the view elements are skipped and extra print fragments are written.
            isPrintable = Convert.ToBoolean(pageController.GetHttpParameter(ResourceStrings.GetString(332), false));
            savedReportId = pageController.GetInt32HttpParameter(ResourceStrings.GetString(733), 0);
            // The collection is replaced further down when no columns are selected, so it is only
            // added to when the parameter holds a list.
            columnCodes = new StringCollection();
            relevantDataMap = new Hashtable();
            enableCallingCard = pageController.PortalEnableCallingCard;

            // A non-empty period overrides the explicit dates read above. Both branches drop the
            // first two characters of period, reassigning the variable, and split the rest on ';'.
            if (!string.IsNullOrEmpty(period))
            {
                if (period.StartsWith(ResourceStrings.GetString(232), StringComparison.OrdinalIgnoreCase))
                {
                    period = period.Remove(0, 2);
                    dateParts = period.Split(';');
                    // The two parts are signed tick offsets from the current UTC time. Since one
                    // day is 864000000000 ticks, parts of -6048000000000 and 0 give a range from
                    // seven days ago to now.
                    fromTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(dateParts[0]);
                    toTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(dateParts[1]);
                    // Each bound is formatted as a local short date and parsed back, which drops
                    // the time of day, and is then converted to UTC with GetUtcFromLocal. A range
                    // ending now therefore ends at the start of the current local day.
                    localFrom = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(fromTicks), pageController.DateTimeFormat.ShortDatePattern));
                    localTo = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(toTicks), pageController.DateTimeFormat.ShortDatePattern));
                    dateFrom = pageController.GetUtcFromLocal(localFrom);
                    dateTo = pageController.GetUtcFromLocal(localTo);
                }
                else
                {
                    // Any other period carries a month number in its first part, taken in the
                    // current local year. A part of 3 gives the first day of month 3 up to the
                    // first day of month 4, and 12 rolls into the next year's first month through
                    // AddMonths.
                    period = period.Remove(0, 2);
                    dateParts = period.Split(';');
                    DateTime today = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));
                    localFrom = new DateTime(today.Year, Convert.ToInt32(dateParts[0]), 1);
                    localTo = localFrom.AddMonths(1);
                    dateFrom = pageController.GetUtcFromLocal(localFrom);
                    dateTo = pageController.GetUtcFromLocal(localTo);
                }
            }
            else
            {
                // Explicit dates are treated as whole local days. The end bound becomes midnight
                // after dateTo, so choosing the same day for both gives a 24-hour window, while
                // localTo keeps that exclusive end for the period description.
                localFrom = dateFrom;
                localTo = dateTo.AddDays(1);
                dateFrom = pageController.GetUtcFromLocal(new DateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day));
                dateTo = pageController.GetUtcFromLocal(new DateTime(dateTo.Year, dateTo.Month, dateTo.Day).AddDays(1));
            }

            // If we have a valid license, get the data report manager class with multiple database
            if (pageController.LicenseProperties != null &&
                (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                 pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial))
            {
                // Same license-based choice of single or multiple databases as in ShowForm.
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderNames,
                    pageController.DatabaseConnectionStrings,
                    pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderName,
                    pageController.DatabaseConnectionString);
            }

            // The workflows manager is used only for supervisors with limited access, to list
            // matching process ids and build their state-broker query.
            workflowsManager = new WorkflowsManager(pageController.WorkflowProperties);

            // get Data from the database
            try
            {
                // A requested id is consulted only when no name was passed; a name from the form
                // wins over an id.
                if (string.IsNullOrEmpty(processName) && requestedProcessId != -1)
                {
                    processName = dataReportManager.GetProcessNameById(requestedProcessId);
                }

                if (!string.IsNullOrEmpty(processName))
                {
                    processId = dataReportManager.GetProcessIdByProcessName(processName, processVersion, false);
                    // The description is fetched only when code names are not displayed, since
                    // only then is it used as the title.
                    if (!pageController.PortalDisplayCodeNames)
                    {
                        processDescription = dataReportManager.GetProcessDescriptionById(processId);
                    }
                }

                // get the query to limit data by state broker
                if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
                {
                    // Supervisors with limited access get their relevant-data condition from
                    // BuildParameterDataSet, plus a state-broker query over their permitted
                    // process instances. Their relevant-data map stays empty.
                    permittedDataSet = ReportLogger.BuildParameterDataSet(pageController, false);
                    if (permittedDataSet != null)
                    {
                        relevantDataCondition = dataReportManager.GetConditionOnRelevantData(permittedDataSet, ResourceStrings.GetString(333));
                    }

                    // The version is converted to an integer unless it is the resource-29 default,
                    // which becomes -1 for all versions. A version that is not numeric throws here
                    // and ends in the catch below.
                    List<int> ids = workflowsManager.GetProcessIdList(-1, -1, processName, processVersion != ResourceStrings.GetString(29) ? Convert.ToInt32(processVersion) : -1);
                    stateBrokerSqlQuery = workflowsManager.GetSQLQueryProcessInstancesForSuperUsers(pageController.CurrentUserIdentity, ResourceStrings.GetString(333), ids);
                }
                else
                {
                    // Every other user gets the condition from BuildReportParameterDataSet. When
                    // that set exists, the map stored in the extended properties of its table 334
                    // under key 335 is used too.
                    permittedDataSet = ReportLogger.BuildReportParameterDataSet(pageController);
                    if (permittedDataSet != null)
                    {
                        relevantDataCondition = dataReportManager.GetConditionOnRelevantData(permittedDataSet, ResourceStrings.GetString(333));
                        relevantDataMap = (Hashtable)permittedDataSet.Tables[ResourceStrings.GetString(334)].ExtendedProperties[ResourceStrings.GetString(335)];
                    }

                    // Clearing the query makes the later count and fetch calls run without the
                    // state-broker restriction for these users.
                    stateBrokerSqlQuery = string.Empty;
                }

                // The requester filter is resolved to requester ids within the same process,
                // status, date range and access restriction that the listing uses.
                if (!string.IsNullOrEmpty(requesterFilter))
                {
                    requesterSet = dataReportManager.GetRequesters(processId, requesterFilter, status, dateFrom, dateTo, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, stateBrokerSqlQuery);
                    if (requesterSet.Tables[ResourceStrings.GetString(571)].Rows.Count == 0)
                    {
                        // When no requester matches, the placeholder 267 is used so that the In
                        // criterion below is still added; with an empty list no requester
                        // criterion would be added at all and every requester would be listed.
                        requesterList = ResourceStrings.GetString(267);
                    }
                    else
                    {
                        foreach (DataRowView requesterRow in requesterSet.Tables[ResourceStrings.GetString(571)].DefaultView)
                        {
                            // Each id is appended followed by resource 36, so ids 4 and 9 give 4,
                            // then 36, then 9, then 36.
                            requesterList = requesterList + DataAccess.GetInt32FieldValue(requesterRow, ResourceStrings.GetString(572), 0) + ResourceStrings.GetString(36);
                        }

                        if (!string.IsNullOrEmpty(requesterList))
                        {
                            // Dropping exactly one final character removes the trailing separator,
                            // which relies on resource 36 being a single character; ids 4 and 9
                            // end up joined by one separator.
                            requesterList = requesterList.Substring(0, requesterList.Length - 1);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure in any of these lookups writes the error page and returns before any
                // HTML header is written.
                pageController.WriteErrorMessage(
                    pageController.GetLabel("L_REPORTING"),
                    pageController.GetLabel("L_ERR_PROCESS_INSTANCES"),
                    exception);
                return;
            }

            // The report URL is built from the current request; in HTML mode it is later prefixed
            // with the script path, resource 922 and the parameter 890.
            reportUrl = ReportLogger.BuildReportUrl(pageController, ResourceStrings.GetString(852));

            // Init filter criteria object for process instances query.
            criterias = new FilterCriteriaCollection();
            // When a process is known but the user is neither administrator nor member of that
            // process's managers or supervisors, the process criterion is set to -1, the
            // no-process value, instead of the real id.
            if (processId > -1 &&
                !pageController.CurrentUserIdentity.IsAdministrator &&
                !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId) &&
                !pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(processId))
            {
                criterias.Add(new FilterCriteria(ResourceStrings.GetString(266), -1, ResourceStrings.GetString(891), ComparisonOperators.Equal));
            }
            else if (processVersion != ResourceStrings.GetString(29))
            {
                // With a specific version chosen, the listing is narrowed to that version's
                // process id; with the default version no process-id criterion is added here.
                criterias.Add(new FilterCriteria(ResourceStrings.GetString(266), processId, ResourceStrings.GetString(891), ComparisonOperators.Equal));
            }

            if (!string.IsNullOrEmpty(requesterList))
            {
                // The requester ids, or the placeholder when none matched, go into an In criterion
                // on field 421.
                criterias.Add(new FilterCriteria(ResourceStrings.GetString(421), requesterList, ComparisonOperators.In));
            }

            // The default value and an empty code both mean no sub-state filter.
            if (!string.IsNullOrEmpty(subStateCode) && subStateCode != ResourceStrings.GetString(29))
            {
                if (subStateCode.Contains(ResourceStrings.GetString(892)))
                {
                    // A code containing the resource-892 marker is split on '.' into a sub-state
                    // and a category: a code of the form A.B filters sub-state A and category B.
                    subState = subStateCode.Split('.')[0];
                    subStateCategory = subStateCode.Split('.')[1];
                    criterias.Add(new FilterCriteria(ResourceStrings.GetString(410), subState, ComparisonOperators.Equal));
                    criterias.Add(new FilterCriteria(ResourceStrings.GetString(893), subStateCategory, ComparisonOperators.Equal));
                }
                else if (subStateCode.Equals(ResourceStrings.GetString(875)))
                {
                    // The special value 875 offered by ShowForm becomes a Like match of pattern
                    // 894 on the category field rather than a sub-state equality.
                    criterias.Add(new FilterCriteria(ResourceStrings.GetString(893), ResourceStrings.GetString(894), ComparisonOperators.Like));
                }
                else
                {
                    // Any other code is taken as a plain sub-state and compared for equality on
                    // field 410.
                    criterias.Add(new FilterCriteria(ResourceStrings.GetString(410), subStateCode, ComparisonOperators.Equal));
                }
            }

            // Status is filtered only when it differs from the resource-29 default.
            if (status != ResourceStrings.GetString(29))
            {
                criterias.Add(new FilterCriteria(ResourceStrings.GetString(30), status, ComparisonOperators.Equal));
            }

            // Both bounds are inclusive (GreaterEqual and LessEqual) and use the UTC values
            // computed above, both typed by resource 896.
            criterias.Add(new FilterCriteria(ResourceStrings.GetString(895), dateFrom, ResourceStrings.GetString(896), ComparisonOperators.GreaterEqual));
            criterias.Add(new FilterCriteria(ResourceStrings.GetString(897), dateTo, ResourceStrings.GetString(896), ComparisonOperators.LessEqual));

            // Everything in this block is HTML only; in export mode none of it is written, so the
            // response carries nothing but export data.
            if (!exportCsv && !exportText)
            {
                // Without a saved report, the key is resource 898 plus, when a process is named,
                // the 892 marker and the process name; a saved report uses 899, 892 and its id,
                // for example 899, 892 and 12 for report 12.
                if (savedReportId == 0)
                {
                    preferenceKey = ResourceStrings.GetString(898) + (!string.IsNullOrEmpty(processName) ? ResourceStrings.GetString(892) + processName : string.Empty);
                }
                else
                {
                    preferenceKey = ResourceStrings.GetString(899) + ResourceStrings.GetString(892) + savedReportId;
                }

                // The hidden-column string is read only if the user's preferences hold the key
                // with suffix 900; otherwise it stays empty and all columns show.
                if (pageController.CurrentUserIdentity.Preferences.Contains(preferenceKey + ResourceStrings.GetString(900)))
                {
                    hiddenColumns = pageController.CurrentUserIdentity.Preferences[preferenceKey + ResourceStrings.GetString(900)];
                }

                // The page header is written only after the criteria are built, and it also comes
                // before the count query, so later failures appear under an existing header.
                pageController.BuildHtmlHeader(pageController.GetLabel(ResourceStrings.GetString(901)), false, false, true, "DataReport", true, false, true, ResourceStrings.GetString(341));
                pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + ResourceStrings.GetString(902));
                pageController.Write(ResourceStrings.GetString(48));
                pageController.Write(ResourceStrings.GetString(903));
                pageController.Write(ResourceStrings.GetString(904));
                pageController.Write(ResourceStrings.GetString(905));
                pageController.Write(ResourceStrings.GetString(906));
                pageController.Write(ResourceStrings.GetString(907));
                pageController.Write(ResourceStrings.GetString(908));
                pageController.Write(ResourceStrings.GetString(909));
                pageController.Write(ResourceStrings.GetString(910));
                pageController.Write(ResourceStrings.GetString(911));
                pageController.Write(ResourceStrings.GetString(912));
                pageController.Write(ResourceStrings.GetString(61));
                pageController.Write(ResourceStrings.GetString(913));
                pageController.Write(ResourceStrings.GetString(914));
                pageController.Write(ResourceStrings.GetString(915));
                pageController.Write(ResourceStrings.GetString(61));
                pageController.Write(ResourceStrings.GetString(916));
                pageController.Write(ResourceStrings.GetString(917));
                pageController.Write(ResourceStrings.GetString(918));
                pageController.Write(ResourceStrings.GetString(919));
                pageController.Write(ResourceStrings.GetString(920));
                pageController.Write(ResourceStrings.GetString(921));
                pageController.Write(ResourceStrings.GetString(61));
                pageController.Write(ResourceStrings.GetString(386));
                pageController.Write(ResourceStrings.GetString(133));
                pageController.Write(ResourceStrings.GetString(136));

                // Period description
                if (period == ResourceStrings.GetString(573))
                {
                    // period here holds the remainder after its first two characters were removed,
                    // or the raw value when it was empty, so these comparisons apply to that
                    // remainder.
                    periodDescription = pageController.GetLabel(ResourceStrings.GetString(164));
                }
                else if (period == ResourceStrings.GetString(574))
                {
                    // In this case only the start date is described.
                    periodDescription = localFrom.ToShortDateString();
                }
                else
                {
                    // localTo is an exclusive end, so one day is subtracted for display: for month
                    // 3 the text runs from the first day of month 3 to the last day of month 3.
                    periodDescription =
                        pageController.GetLabel(ResourceStrings.GetString(575), localFrom.ToShortDateString()) +
                        ResourceStrings.GetString(391) +
                        pageController.GetLabel(ResourceStrings.GetString(576), localTo.AddDays(-1).ToShortDateString());
                }

                // When several requesters matched, only the last row of the requester table
                // supplies the name appended to the description.
                if (requesterSet != null && requesterSet.Tables[ResourceStrings.GetString(571)].Rows.Count > 0)
                {
                    lastRequester = requesterSet.Tables[ResourceStrings.GetString(571)].Rows[requesterSet.Tables[ResourceStrings.GetString(571)].Rows.Count - 1];
                    requesterName = pageController.GetLabel(ResourceStrings.GetString(493), (object)new string[] { lastRequester[ResourceStrings.GetString(316)].ToString(), lastRequester[ResourceStrings.GetString(317)].ToString() });
                    periodDescription += pageController.GetLabel(ResourceStrings.GetString(577), requesterName);
                }
                else if (!string.IsNullOrEmpty(requesterFilter))
                {
                    // A filter that matched nobody appends label 578 instead of a name.
                    periodDescription += pageController.GetLabel(ResourceStrings.GetString(578));
                }

                if (requesterSet != null)
                {
                    // The requester set is no longer needed once the ids and the description have
                    // been built.
                    requesterSet.Dispose();
                }

                // The partial URL from BuildReportUrl is completed here with the script path,
                // resource 922 and parameter 890.
                reportUrl = pageController.ScriptPath + ResourceStrings.GetString(922) + pageController.GetHttpParameter(ResourceStrings.GetString(890)) + reportUrl;
                // Code names are HTML-encoded here; descriptions are only shortened to 100
                // characters and passed on to RenderExportForm as they are.
                processTitle = pageController.PortalDisplayCodeNames ? pageController.Server.HtmlEncode(processName) : StringsHelper.Ellipses(processDescription, 100);
                ActivityPages.BuildSaveWindowScripts(pageController);
                ReportLogger.RenderExportForm(pageController, ResourceStrings.GetString(845), processTitle, periodDescription);
                // Printable output omits the view elements, which are built for a lower-cased
                // script path with resource 402 replaced by 403.
                if (!isPrintable)
                {
                    pageController.BuildViewElements(pageController.ScriptPath.ToLower().Replace(ResourceStrings.GetString(402), ResourceStrings.GetString(403)), ResourceStrings.GetString(404), processId);
                }

                // Form 923 carries the full current criteria so the listing can be requested
                // again, including the page, the raw and parsed date parameters, the parameters
                // 396 to 400 as received and the saved report id.
                pageController.Write(ResourceStrings.GetString(923) + pageController.ScriptPath + ResourceStrings.GetString(170), false);
                pageController.RegisterHiddenField(ResourceStrings.GetString(890), pageController.GetHttpParameter(ResourceStrings.GetString(890)));
                pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(852));
                pageController.RegisterHiddenField(ResourceStrings.GetString(924), ResourceStrings.GetString(925));
                pageController.RegisterHiddenField(ResourceStrings.GetString(146), ResourceStrings.GetString(147));
                pageController.RegisterHiddenField(ResourceStrings.GetString(31), requestedProcessId);
                pageController.RegisterHiddenField(ResourceStrings.GetString(27), processName);
                pageController.RegisterHiddenField(ResourceStrings.GetString(28), processVersion);
                pageController.RegisterHiddenField(ResourceStrings.GetString(30), status);
                pageController.RegisterHiddenField(ResourceStrings.GetString(570), requesterFilter);
                pageController.RegisterHiddenField(ResourceStrings.GetString(22), pageController.GetHttpParameter(ResourceStrings.GetString(22), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(23), pageController.GetHttpParameter(ResourceStrings.GetString(23), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(24), pageController.GetHttpParameter(ResourceStrings.GetString(24), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(25), pageController.GetHttpParameter(ResourceStrings.GetString(25), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(26), pageController.GetHttpParameter(ResourceStrings.GetString(26), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(793), subStateCode);
                pageController.RegisterHiddenField(ResourceStrings.GetString(795), sortBy);
                pageController.RegisterHiddenField(ResourceStrings.GetString(797), sortOrder);
                pageController.RegisterHiddenField(ResourceStrings.GetString(888), page);
                pageController.RegisterHiddenField(ResourceStrings.GetString(794), selectedColumns);
                pageController.RegisterHiddenField(ResourceStrings.GetString(890), pageController.GetHttpParameter(ResourceStrings.GetString(890)));
                pageController.RegisterHiddenField(ResourceStrings.GetString(396), pageController.GetHttpParameter(ResourceStrings.GetString(396), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(397), pageController.GetHttpParameter(ResourceStrings.GetString(397), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(398), pageController.GetHttpParameter(ResourceStrings.GetString(398), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(399), pageController.GetHttpParameter(ResourceStrings.GetString(399), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(400), pageController.GetHttpParameter(ResourceStrings.GetString(400), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(35), pageController.GetHttpParameter(ResourceStrings.GetString(35), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(733), savedReportId);
                pageController.Write(ResourceStrings.GetString(290));

                // Form 926 repeats the criteria and also passes the export flags 858 and 859 as
                // they arrived.
                pageController.Write(ResourceStrings.GetString(926) + pageController.ScriptPath + ResourceStrings.GetString(170), false);
                pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(852));
                pageController.RegisterHiddenField(ResourceStrings.GetString(924), ResourceStrings.GetString(925));
                pageController.RegisterHiddenField(ResourceStrings.GetString(146), ResourceStrings.GetString(147));
                pageController.RegisterHiddenField(ResourceStrings.GetString(27), processName);
                pageController.RegisterHiddenField(ResourceStrings.GetString(28), processVersion);
                pageController.RegisterHiddenField(ResourceStrings.GetString(30), status);
                pageController.RegisterHiddenField(ResourceStrings.GetString(570), requesterFilter);
                pageController.RegisterHiddenField(ResourceStrings.GetString(22), pageController.GetHttpParameter(ResourceStrings.GetString(22), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(23), pageController.GetHttpParameter(ResourceStrings.GetString(23), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(24), pageController.GetHttpParameter(ResourceStrings.GetString(24), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(793), subStateCode);
                pageController.RegisterHiddenField(ResourceStrings.GetString(795), sortBy);
                pageController.RegisterHiddenField(ResourceStrings.GetString(797), sortOrder);
                pageController.RegisterHiddenField(ResourceStrings.GetString(888), page);
                pageController.RegisterHiddenField(ResourceStrings.GetString(794), selectedColumns);
                pageController.RegisterHiddenField(ResourceStrings.GetString(890), pageController.GetHttpParameter(ResourceStrings.GetString(890)));
                pageController.RegisterHiddenField(ResourceStrings.GetString(396), pageController.GetHttpParameter(ResourceStrings.GetString(396), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(397), pageController.GetHttpParameter(ResourceStrings.GetString(397), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(398), pageController.GetHttpParameter(ResourceStrings.GetString(398), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(399), pageController.GetHttpParameter(ResourceStrings.GetString(399), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(400), pageController.GetHttpParameter(ResourceStrings.GetString(400), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(858), pageController.GetHttpParameter(ResourceStrings.GetString(858)));
                pageController.RegisterHiddenField(ResourceStrings.GetString(859), pageController.GetHttpParameter(ResourceStrings.GetString(859)));
                pageController.RegisterHiddenField(ResourceStrings.GetString(35), pageController.GetHttpParameter(ResourceStrings.GetString(35), string.Empty));
                pageController.Write(ResourceStrings.GetString(290));

                // Form 927 targets the rewritten script path with action 407 and an id of -1 under
                // field 422.
                pageController.Write(ResourceStrings.GetString(927) + pageController.ScriptPath.ToLower().Replace(ResourceStrings.GetString(402), ResourceStrings.GetString(403)) + ResourceStrings.GetString(928));
                pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(407));
                pageController.RegisterHiddenField(ResourceStrings.GetString(408), ResourceStrings.GetString(407));
                pageController.RegisterHiddenField(ResourceStrings.GetString(422), -1);
                pageController.Write(ResourceStrings.GetString(290));

                // Form 428 uses action 845, the value ShowForm's main form also uses, with 146 set
                // to 320, and carries the criteria without page or sort.
                pageController.Write(ResourceStrings.GetString(428) + pageController.ScriptPath + ResourceStrings.GetString(170), false);
                pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(845));
                pageController.RegisterHiddenField(ResourceStrings.GetString(924), ResourceStrings.GetString(925));
                pageController.RegisterHiddenField(ResourceStrings.GetString(146), ResourceStrings.GetString(320));
                pageController.RegisterHiddenField(ResourceStrings.GetString(31), requestedProcessId);
                pageController.RegisterHiddenField(ResourceStrings.GetString(27), processName);
                pageController.RegisterHiddenField(ResourceStrings.GetString(28), processVersion);
                pageController.RegisterHiddenField(ResourceStrings.GetString(30), status);
                pageController.RegisterHiddenField(ResourceStrings.GetString(793), subStateCode);
                pageController.RegisterHiddenField(ResourceStrings.GetString(570), requesterFilter);
                pageController.RegisterHiddenField(ResourceStrings.GetString(22), pageController.GetHttpParameter(ResourceStrings.GetString(22), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(23), pageController.GetHttpParameter(ResourceStrings.GetString(23), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(24), pageController.GetHttpParameter(ResourceStrings.GetString(24), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(794), selectedColumns);
                pageController.RegisterHiddenField(ResourceStrings.GetString(396), pageController.GetHttpParameter(ResourceStrings.GetString(396), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(397), pageController.GetHttpParameter(ResourceStrings.GetString(397), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(398), pageController.GetHttpParameter(ResourceStrings.GetString(398), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(399), pageController.GetHttpParameter(ResourceStrings.GetString(399), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(400), pageController.GetHttpParameter(ResourceStrings.GetString(400), string.Empty));
                pageController.RegisterHiddenField(ResourceStrings.GetString(35), pageController.GetHttpParameter(ResourceStrings.GetString(35), string.Empty));
                pageController.Write(ResourceStrings.GetString(290));
            }

            // The printable fragments are written in both HTML and export mode whenever the flag
            // is set.
            if (isPrintable)
            {
                pageController.Write(ResourceStrings.GetString(343));
                pageController.Write(ResourceStrings.GetString(429));
                pageController.Write(ResourceStrings.GetString(430));
                pageController.Write(ResourceStrings.GetString(431));
                pageController.Write(ResourceStrings.GetString(432));
                pageController.Write(ResourceStrings.GetString(433));
                pageController.Write(ResourceStrings.GetString(434));
                pageController.Write(ResourceStrings.GetString(133));
            }

            try
            {
                // Get data report relevant data
                relevantDataSet = dataReportManager.GetRelevantData(processId);
                // Selected columns come from the comma-separated parameter in the user's order.
                // With none selected, every distinct code in column 249 of the first relevant-data
                // table is used.
                if (selectedColumns.Length > 0)
                {
                    columnCodes.AddRange(selectedColumns.Split(','));
                }
                else
                {
                    columnCodes = ReportLogger.CollectDistinctValues(relevantDataSet.Tables[0], ResourceStrings.GetString(249), string.Empty);
                }

                if (!exportCsv && !exportText)
                {
                    // The count is taken first, and rows are fetched only when it is positive and
                    // within PortalMaxListSize, where 0 means no limit. With a limit of 500, a
                    // count of 620 fetches nothing and the too-many message is shown.
                    requestCount = dataReportManager.GetRequestsCount(processName, criterias, relevantDataCondition, relevantDataMap, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, stateBrokerSqlQuery);
                    if (requestCount > 0 && (pageController.PortalMaxListSize == 0 || requestCount <= pageController.PortalMaxListSize))
                    {
                        // Only the current page is fetched, sized by PortalListPageSize.
                        requestSet = dataReportManager.GetRequests(processName, criterias, relevantDataSet, columnCodes, relevantDataCondition, relevantDataMap, sortBy, sortOrder, page, pageController.PortalListPageSize, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, stateBrokerSqlQuery);
                        columnCount = requestSet.Tables[ResourceStrings.GetString(600)].Columns.Count;
                    }
                }
                else
                {
                    // Exports pass page 0 and page size 0 instead of the current page, and they
                    // skip the count and size check.
                    requestSet = dataReportManager.GetRequests(processName, criterias, relevantDataSet, columnCodes, relevantDataCondition, relevantDataMap, sortBy, sortOrder, 0, 0, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, stateBrokerSqlQuery);
                    columnCount = requestSet.Tables[ResourceStrings.GetString(600)].Columns.Count;
                }
            }
            catch (Exception exception)
            {
                // A failure in the count or fetch writes the error page and returns; in HTML mode
                // the header and forms have already been written by then.
                pageController.WriteErrorMessage(
                    pageController.GetLabel("L_REPORTING"),
                    pageController.GetLabel("L_ERR_PROCESS_INSTANCES"),
                    exception);
                return;
            }

            if (!exportCsv && !exportText)
            {
                // check for the maximum size for listing request instances
                if (pageController.PortalMaxListSize != 0 && requestCount > pageController.PortalMaxListSize)
                {
                    pageController.Write(ResourceStrings.GetString(929));
                    pageController.Write(ResourceStrings.GetString(140));
                    // The count is worded as singular for one request and as a number followed by
                    // label 931 otherwise.
                    pageController.Write(ResourceStrings.GetString(930) + (requestCount == 1 ? ResourceStrings.GetString(932) + pageController.GetLabel(ResourceStrings.GetString(933)) : requestCount.ToString() + ResourceStrings.GetString(391) + pageController.GetLabel(ResourceStrings.GetString(931))) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(239));
                    pageController.Write(ResourceStrings.GetString(285));
                    pageController.Write(ResourceStrings.GetString(934));
                    pageController.Write(ResourceStrings.GetString(929));
                    pageController.Write(ResourceStrings.GetString(140));
                    pageController.Write(ResourceStrings.GetString(930) + pageController.GetCountedLabel(ResourceStrings.GetString(935), pageController.PortalMaxListSize) + ResourceStrings.GetString(153));
                    pageController.Write(ResourceStrings.GetString(239));
                    pageController.Write(ResourceStrings.GetString(285));
                    pageController.Write(ResourceStrings.GetString(294));
                    pageController.Write(ResourceStrings.GetString(295));
                    return;
                }

                // The summary row states the count: label 936 for zero, fragment 932 with label
                // 933 for one, and the number with label 931 otherwise.
                pageController.Write(ResourceStrings.GetString(929));
                pageController.Write(ResourceStrings.GetString(140));
                pageController.Write(
                    ResourceStrings.GetString(930) +
                    (requestCount == 0
                        ? pageController.GetLabel(ResourceStrings.GetString(936))
                        : requestCount == 1
                            ? ResourceStrings.GetString(932) + pageController.GetLabel(ResourceStrings.GetString(933))
                            : requestCount.ToString() + ResourceStrings.GetString(391) + pageController.GetLabel(ResourceStrings.GetString(931))) +
                    ResourceStrings.GetString(230));
                // Both icons embed the HTML-encoded preference key so that the column preference
                // they act on is the one read above.
                pageController.Write(ResourceStrings.GetString(937) + pageController.Server.HtmlEncode(preferenceKey) + ResourceStrings.GetString(938) + pageController.ImagesFolderPath + ResourceStrings.GetString(939), false);
                pageController.Write(ResourceStrings.GetString(937) + pageController.Server.HtmlEncode(preferenceKey) + ResourceStrings.GetString(940) + pageController.ImagesFolderPath + ResourceStrings.GetString(941), false);
                pageController.Write(ResourceStrings.GetString(238));
                // The page count is derived from requestCount; fewer than two pages writes
                // fragment 942 instead of paging links, both here and in the navigation row below.
                pageCount = pageController.CountPages(requestCount);
                if (pageCount < 2)
                {
                    pageController.Write(ResourceStrings.GetString(942));
                }
                else
                {
                    pageController.Write(ResourceStrings.GetString(943) + pageController.GetLabel(ResourceStrings.GetString(944)) + ResourceStrings.GetString(153));
                    pageController.Paging(ResourceStrings.GetString(852), page, pageCount);
                }

                pageController.Write(ResourceStrings.GetString(239));
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(945));
                // The stored hidden-column string is inserted next to the encoded preference key
                // without further encoding.
                pageController.Write(ResourceStrings.GetString(946) + pageController.Server.HtmlEncode(preferenceKey) + ResourceStrings.GetString(947) + hiddenColumns + ResourceStrings.GetString(948));

                // Init column header
                pageController.Write(ResourceStrings.GetString(140));
                // The three fixed headers cover the request id, the creation date and the
                // requester name; the name header's sort key is built by label 315 from the
                // first-name and last-name fields.
                pageController.ShowListColHeader(ResourceStrings.GetString(796), pageController.GetLabel(ResourceStrings.GetString(949)), ResourceStrings.GetString(482), sortOrder, sortBy, ResourceStrings.GetString(483), ResourceStrings.GetString(950));
                pageController.ShowListColHeader(ResourceStrings.GetString(951), pageController.GetLabel(ResourceStrings.GetString(952)), ResourceStrings.GetString(482), sortOrder, sortBy, ResourceStrings.GetString(953), ResourceStrings.GetString(950));
                pageController.ShowListColHeader(
                    pageController.GetLabel(ResourceStrings.GetString(315), (object)new string[] { ResourceStrings.GetString(954), ResourceStrings.GetString(955) }),
                    pageController.GetLabel(ResourceStrings.GetString(956)),
                    ResourceStrings.GetString(482),
                    sortOrder,
                    sortBy,
                    ResourceStrings.GetString(483),
                    ResourceStrings.GetString(950));

                // DataView.Find searches the sort key, so setting Sort to resource 958 is what
                // makes the column lookups below work; changing it breaks every label and format
                // lookup.
                relevantDataView = relevantDataSet.Tables[ResourceStrings.GetString(957)].DefaultView;
                relevantDataView.Sort = ResourceStrings.GetString(958);
                // Result columns from index 5 on are treated as relevant-data columns, and the
                // earlier ones are covered by the fixed headers. The cell loop below uses the same
                // offset, so the two must change together.
                for (int columnIndex = 5; columnIndex < columnCount; columnIndex++)
                {
                    columnName = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].ColumnName;
                    // A result column with no matching definition uses its own name as label and
                    // the default style 961.
                    rowIndex = relevantDataView.Find(columnName);
                    if (rowIndex != -1)
                    {
                        columnLabel = relevantDataView[rowIndex][ResourceStrings.GetString(248)].ToString();
                        // A non-empty style in column 959 is suffixed with resource 960; an empty
                        // one falls back to 961.
                        if (!string.IsNullOrEmpty(relevantDataView[rowIndex][ResourceStrings.GetString(959)].ToString()))
                        {
                            columnStyle = relevantDataView[rowIndex][ResourceStrings.GetString(959)].ToString() + ResourceStrings.GetString(960);
                        }
                        else
                        {
                            columnStyle = ResourceStrings.GetString(961);
                        }
                    }
                    else
                    {
                        columnLabel = columnName;
                        columnStyle = ResourceStrings.GetString(961);
                    }

                    // The sort icon follows the column's .NET type name: type 962 (the same name
                    // that selects numeric cells below) gets 486, type 963 gets 953, and all
                    // others 483.
                    var classType = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].DataType.ToString();
                    if (classType == ResourceStrings.GetString(962))
                    {
                        sortImage = ResourceStrings.GetString(486);
                    }
                    else if (classType == ResourceStrings.GetString(963))
                    {
                        sortImage = ResourceStrings.GetString(953);
                    }
                    else
                    {
                        sortImage = ResourceStrings.GetString(483);
                    }

                    pageController.ShowListColHeader(columnName, columnLabel, columnStyle, sortOrder, sortBy, sortImage, ResourceStrings.GetString(950));
                }

                // The closing header column has no sort order or sort column, so it cannot be
                // sorted.
                pageController.ShowListColHeader(ResourceStrings.GetString(964), ResourceStrings.GetString(388), string.Empty, null, null, ResourceStrings.GetString(483), ResourceStrings.GetString(950));

                // Close Row
                pageController.Write(ResourceStrings.GetString(239));

                // Display result rows.
                if (requestCount > 0)
                {
                    // requestCount above zero guarantees a fetched set here, because the too-many
                    // case has already returned.
                    alternateRow = false;
                    foreach (DataRowView requestItem in requestSet.Tables[ResourceStrings.GetString(600)].DefaultView)
                    {
                        // The fixed fields are read by name rather than by position, with 0 or
                        // resource 391 as fallbacks when a value is missing.
                        requestId = DataAccess.GetInt32FieldValue(requestItem, ResourceStrings.GetString(796), 0);
                        var requesterFirstName = DataAccess.GetStringFieldValue(requestItem, ResourceStrings.GetString(954), ResourceStrings.GetString(391));
                        var requesterLastName = DataAccess.GetStringFieldValue(requestItem, ResourceStrings.GetString(955), ResourceStrings.GetString(391));
                        requesterName = pageController.GetLabel(ResourceStrings.GetString(493), (object)new string[] { requesterFirstName, requesterLastName });
                        creationDate = DataAccess.GetDateTimeFieldValue(requestItem, ResourceStrings.GetString(951), DateTime.MinValue);
                        requesterId = DataAccess.GetInt32FieldValue(requestItem, ResourceStrings.GetString(965), 0);

                        // switch between the background color
                        alternateRow = !alternateRow;
                        // alternateRow is flipped before writing, so the first row uses fragment
                        // 444, the second 443, and so on alternating.
                        pageController.Write(
                            ResourceStrings.GetString(442) +
                            (alternateRow ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443)) +
                            ResourceStrings.GetString(587) +
                            (alternateRow ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443)) +
                            ResourceStrings.GetString(588) +
                            (alternateRow ? ResourceStrings.GetString(444) : ResourceStrings.GetString(443)) +
                            ResourceStrings.GetString(589));
                        pageController.Write(ResourceStrings.GetString(527), false);
                        // The request id appears twice in the link markup, between fragments 966,
                        // 967 and 499.
                        pageController.Write(ResourceStrings.GetString(966) + requestId + ResourceStrings.GetString(967) + requestId + ResourceStrings.GetString(499));
                        pageController.Write(ResourceStrings.GetString(968), false);
                        // The creation date is converted from UTC to the user's local short date.
                        pageController.Write(ResourceStrings.GetString(240) + pageController.FormatUtcToLocal(creationDate, pageController.DateTimeFormat.ShortDatePattern) + ResourceStrings.GetString(153));

                        // Write Requester Name
                        pageController.Write(ResourceStrings.GetString(494), false);
                        // With the calling card enabled, the requester id and the separately
                        // encoded first name, last name and full name go into the card markup;
                        // otherwise only the encoded full name is written.
                        if (enableCallingCard)
                        {
                            pageController.Write(
                                ResourceStrings.GetString(495) +
                                requesterId +
                                ResourceStrings.GetString(496) +
                                pageController.Server.HtmlEncode(requesterFirstName) +
                                ResourceStrings.GetString(497) +
                                pageController.Server.HtmlEncode(requesterLastName) +
                                ResourceStrings.GetString(498) +
                                pageController.Server.HtmlEncode(requesterName) +
                                ResourceStrings.GetString(499));
                        }
                        else
                        {
                            pageController.Write(ResourceStrings.GetString(500) + pageController.Server.HtmlEncode(requesterName) + ResourceStrings.GetString(230));
                        }

                        // Cells follow the same index-5 offset as the headers, so each cell lines
                        // up under its column.
                        for (int columnIndex = 5; columnIndex < columnCount; columnIndex++)
                        {
                            columnName = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].ColumnName;
                            columnType = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].DataType.ToString();
                            rowIndex = relevantDataView.Find(columnName);
                            if (rowIndex != -1)
                            {
                                // Delimiters, format pattern and time zone come from the column's
                                // definition row and are read only when that row is found.
                                leftDelimiter = DataAccess.GetStringFieldValue(relevantDataView[rowIndex], ResourceStrings.GetString(969), string.Empty);
                                rightDelimiter = DataAccess.GetStringFieldValue(relevantDataView[rowIndex], ResourceStrings.GetString(970), string.Empty);
                                formatPattern = DataAccess.GetInt32FieldValue(relevantDataView[rowIndex], ResourceStrings.GetString(971), 0);
                                timeZoneId = DataAccess.GetInt32FieldValue(relevantDataView[rowIndex], ResourceStrings.GetString(972), 0);
                            }

                            // Text cells longer than 17 characters get a title holding the full
                            // encoded value, and the visible text is cut to 17 by
                            // EncodeEllipsizedText; a 20-character value gets both, a 10-character
                            // value neither.
                            if (columnType == ResourceStrings.GetString(973))
                            {
                                stringValue = DataAccess.GetStringFieldValue(requestItem, columnName, string.Empty);
                                pageController.Write(ResourceStrings.GetString(527), false);
                                pageController.Write(
                                    ResourceStrings.GetString(974) +
                                    (stringValue.Length > 17 ? ResourceStrings.GetString(975) + pageController.Server.HtmlEncode(stringValue) + ResourceStrings.GetString(976) : string.Empty) +
                                    ResourceStrings.GetString(257) +
                                    ReportLogger.EncodeEllipsizedText(pageController, stringValue, 17) +
                                    ResourceStrings.GetString(153));
                            }
                            else if (columnType == ResourceStrings.GetString(962))
                            {
                                // -1 is the fallback for a missing value, so a stored value of
                                // exactly -1 is also written as the empty marker 977.
                                doubleValue = DataAccess.GetDoubleFieldValue(requestItem, columnName, -1d);
                                pageController.Write(ResourceStrings.GetString(503), false);
                                if (doubleValue != -1d)
                                {
                                    // The title is added only when the number formatted with
                                    // pattern 278 exceeds 17 characters; the visible text applies
                                    // the column's delimiters and format pattern and is then
                                    // shortened to 17.
                                    pageController.Write(
                                        ResourceStrings.GetString(974) +
                                        (doubleValue.ToString(ResourceStrings.GetString(278), pageController.NumberFormat).Length > 17
                                            ? ResourceStrings.GetString(975) + pageController.Server.HtmlEncode(ReportLogger.FormatNumber(pageController, doubleValue)) + ResourceStrings.GetString(976)
                                            : string.Empty) +
                                        ResourceStrings.GetString(257) +
                                        StringsHelper.Ellipses(ReportLogger.FormatValue(pageController, doubleValue, leftDelimiter, formatPattern, rightDelimiter), 17) +
                                        ResourceStrings.GetString(230),
                                        false);
                                }
                                else
                                {
                                    pageController.Write(ResourceStrings.GetString(977), false);
                                }

                                pageController.Write(ResourceStrings.GetString(238));
                            }
                            else
                            {
                                // Any column type other than text and the numeric type is read as
                                // a date; a missing date writes the empty marker 977.
                                dateValue = DataAccess.GetDateTimeFieldValue(requestItem, columnName, DateTime.MinValue);
                                if (dateValue != DateTime.MinValue)
                                {
                                    pageController.Write(ResourceStrings.GetString(978), false);
                                    // The title shows the formatted date followed by the column's
                                    // own time zone name when its id is positive, or otherwise the
                                    // current user's time zone name.
                                    pageController.Write(
                                        ResourceStrings.GetString(975) +
                                        ReportLogger.FormatDateTimeValue(pageController, dateValue, leftDelimiter, rightDelimiter, timeZoneId) +
                                        (timeZoneId > 0
                                            ? ResourceStrings.GetString(979) + TimeZoneInformation.GetTimeZone(timeZoneId).DisplayName
                                            : ResourceStrings.GetString(979) + pageController.CurrentUserTimeZone.DisplayName) +
                                        ResourceStrings.GetString(170),
                                        false);
                                    pageController.Write(ResourceStrings.GetString(240) + ReportLogger.FormatDateTimeValue(pageController, dateValue, leftDelimiter, rightDelimiter, timeZoneId) + ResourceStrings.GetString(230), false);
                                }
                                else
                                {
                                    pageController.Write(ResourceStrings.GetString(968), false);
                                    pageController.Write(ResourceStrings.GetString(977), false);
                                }

                                pageController.Write(ResourceStrings.GetString(238));
                            }
                        }

                        pageController.Write(ResourceStrings.GetString(980));

                        // Close Row
                        pageController.Write(ResourceStrings.GetString(239));
                    }
                }

                // The result table is closed the same way whether or not any rows were written.
                pageController.Write(ResourceStrings.GetString(285));
                pageController.Write(ResourceStrings.GetString(507));

                // Navigation Row
                pageController.Write(ResourceStrings.GetString(981));
                // The navigation row repeats the paging decision made for the summary row, using
                // the same page count.
                pageController.Write(ResourceStrings.GetString(140));
                if (pageCount < 2)
                {
                    pageController.Write(ResourceStrings.GetString(942));
                }
                else
                {
                    pageController.Paging(ResourceStrings.GetString(852), page, pageCount);
                }

                pageController.Write(ResourceStrings.GetString(239));
                pageController.Write(ResourceStrings.GetString(285));
                // Form 426 uses action 845 and carries the requested id and an empty field 393.
                pageController.Write(ResourceStrings.GetString(426) + pageController.ScriptPath + ResourceStrings.GetString(427), false);
                pageController.RegisterHiddenField(ResourceStrings.GetString(144), ResourceStrings.GetString(845));
                pageController.RegisterHiddenField(ResourceStrings.GetString(31), requestedProcessId);
                pageController.RegisterHiddenField(ResourceStrings.GetString(393), "");
                pageController.Write(ResourceStrings.GetString(290));
                pageController.Write(ResourceStrings.GetString(294));
                pageController.Write(ResourceStrings.GetString(295));
            }

            if (exportCsv)
            {
                // GENERATE OUTPUT REPORT
                separator = pageController.GetLabel(ResourceStrings.GetString(982));
                // The CSV separator comes from label 982, and an empty label falls back to
                // resource 36.
                if (string.IsNullOrEmpty(separator))
                {
                    separator = ResourceStrings.GetString(36);
                }

                // The header value is built from the URL-encoded process name and the current
                // local year, month and day, separated by fragments 985 and 986.
                pageController.Response.AddHeader(
                    ResourceStrings.GetString(983),
                    ResourceStrings.GetString(984) +
                    pageController.Server.UrlEncode(processName) +
                    ResourceStrings.GetString(985) +
                    DateTime.Now.ToLocalTime().Year +
                    ResourceStrings.GetString(986) +
                    DateTime.Now.ToLocalTime().Month +
                    ResourceStrings.GetString(986) +
                    DateTime.Now.ToLocalTime().Day +
                    ResourceStrings.GetString(987));
                // The CSV path sets the content type and Encoding.Default here; that encoding is
                // then replaced by UTF-8 after the rows are written.
                pageController.Response.ContentType = ResourceStrings.GetString(988);
                pageController.Response.ContentEncoding = Encoding.Default;

                isFirst = true;
                // The header row wraps each column name in resource 976, with the separator
                // written between names but not before the first.
                foreach (DataColumn columnReport in requestSet.Tables[ResourceStrings.GetString(600)].Columns)
                {
                    if (!isFirst)
                    {
                        pageController.Write(separator, false);
                    }
                    else
                    {
                        isFirst = false;
                    }

                    pageController.Write(ResourceStrings.GetString(976) + columnReport.ColumnName + ResourceStrings.GetString(976), false);
                }

                // Each CSV line, header included, ends with resource 979.
                pageController.Write(ResourceStrings.GetString(979), false);
                foreach (DataRowView requestItem in requestSet.Tables[ResourceStrings.GetString(600)].DefaultView)
                {
                    isFirst = true;
                    // Export rows include every column from index 0, unlike the HTML table, which
                    // starts its relevant-data cells at index 5.
                    for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                    {
                        if (!isFirst)
                        {
                            pageController.Write(separator, false);
                        }
                        else
                        {
                            isFirst = false;
                        }

                        columnName = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].ColumnName;
                        // The runtime type of the field value decides the format: DateTime values
                        // become local date and time, and all other values are written through
                        // ToString.
                        if (DataAccess.GetFieldValue(requestItem, columnName, string.Empty).GetType() == typeof(DateTime))
                        {
                            dateValue = DataAccess.GetDateTimeFieldValue(requestItem, columnName, DateTime.MinValue);
                            if (dateValue != DateTime.MinValue)
                            {
                                // Dates use the short date pattern, resource 391, and the short
                                // time pattern. A missing date writes nothing at all, not even the
                                // wrapping delimiters.
                                pageController.Write(ResourceStrings.GetString(976) + pageController.FormatUtcToLocal(dateValue, pageController.DateTimeFormat.ShortDatePattern + ResourceStrings.GetString(391) + pageController.DateTimeFormat.ShortTimePattern) + ResourceStrings.GetString(976), false);
                            }
                            else
                            {
                                pageController.Write(string.Empty, false);
                            }
                        }
                        else
                        {
                            stringValue = DataAccess.GetFieldValue(requestItem, columnName, string.Empty).ToString();
                            if (!string.IsNullOrEmpty(stringValue))
                            {
                                // Occurrences of the wrapping delimiter 976 inside a value are
                                // replaced with resource 989 before the value is wrapped.
                                stringValue = stringValue.Replace(ResourceStrings.GetString(976), ResourceStrings.GetString(989));
                            }

                            pageController.Write(ResourceStrings.GetString(976) + stringValue + ResourceStrings.GetString(976), false);
                        }
                    }

                    pageController.Write(ResourceStrings.GetString(979), false);
                }
            }

            // Any response whose encoding equals Encoding.Default at this point, including the CSV
            // path that set it above, is switched to UTF-8 before the text export runs.
            if (pageController.Response.ContentEncoding == Encoding.Default)
            {
                pageController.Response.ContentEncoding = Encoding.UTF8;
            }

            if (exportText)
            {
                // The text export uses resource 990 as separator and 993 as line end, and it sets
                // its own content type but no encoding.
                separator = ResourceStrings.GetString(990);
                pageController.Response.AddHeader(
                    ResourceStrings.GetString(983),
                    ResourceStrings.GetString(984) +
                    pageController.Server.UrlEncode(processName) +
                    ResourceStrings.GetString(985) +
                    DateTime.Now.ToLocalTime().Year +
                    ResourceStrings.GetString(986) +
                    DateTime.Now.ToLocalTime().Month +
                    ResourceStrings.GetString(986) +
                    DateTime.Now.ToLocalTime().Day +
                    ResourceStrings.GetString(991));
                pageController.Response.ContentType = ResourceStrings.GetString(992);

                isFirst = true;
                // The text header row follows the same pattern as the CSV one: names wrapped in
                // 976, with separators between them.
                foreach (DataColumn columnReport in requestSet.Tables[ResourceStrings.GetString(600)].Columns)
                {
                    if (!isFirst)
                    {
                        pageController.Write(separator, false);
                    }
                    else
                    {
                        isFirst = false;
                    }

                    pageController.Write(ResourceStrings.GetString(976) + columnReport.ColumnName + ResourceStrings.GetString(976), false);
                }

                pageController.Write(ResourceStrings.GetString(993), false);
                foreach (DataRowView requestItem in requestSet.Tables[ResourceStrings.GetString(600)].DefaultView)
                {
                    isFirst = true;
                    // Value formatting is the same as in the CSV loop; only the separator and line
                    // terminator differ.
                    for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                    {
                        if (!isFirst)
                        {
                            pageController.Write(separator, false);
                        }
                        else
                        {
                            isFirst = false;
                        }

                        columnName = requestSet.Tables[ResourceStrings.GetString(600)].Columns[columnIndex].ColumnName;
                        if (DataAccess.GetFieldValue(requestItem, columnName, string.Empty).GetType() == typeof(DateTime))
                        {
                            dateValue = DataAccess.GetDateTimeFieldValue(requestItem, columnName, DateTime.MinValue);
                            if (dateValue != DateTime.MinValue)
                            {
                                pageController.Write(ResourceStrings.GetString(976) + pageController.FormatUtcToLocal(dateValue, pageController.DateTimeFormat.ShortDatePattern + ResourceStrings.GetString(391) + pageController.DateTimeFormat.ShortTimePattern) + ResourceStrings.GetString(976), false);
                            }
                            else
                            {
                                pageController.Write(string.Empty, false);
                            }
                        }
                        else
                        {
                            stringValue = DataAccess.GetFieldValue(requestItem, columnName, string.Empty).ToString();
                            if (!string.IsNullOrEmpty(stringValue))
                            {
                                stringValue = stringValue.Replace(ResourceStrings.GetString(976), ResourceStrings.GetString(989));
                            }

                            pageController.Write(ResourceStrings.GetString(976) + stringValue + ResourceStrings.GetString(976), false);
                        }
                    }

                    pageController.Write(ResourceStrings.GetString(993), false);
                }
            }

            // requestSet is null when nothing was fetched, which happens for a zero count in HTML
            // mode, so disposal is guarded.
            if (requestSet != null)
            {
                requestSet.Dispose();
            }
        }

        /// <summary>
        /// Display data selection window page.
        /// </summary>
        /// <param name="pageController">PageController instance.</param>
        public static void DisplayDataSelectionWindow(PageController pageController)
        {
            // Get passed parameters
            var processName = string.Empty;
            var processVersion = string.Empty;
            var selectedColumns = string.Empty;
            var processDescription = string.Empty;
            string[] columnCodes = null;
            var processId = 0;
            // The initial empty set is replaced by the query result and disposed after the
            // selected options are written.
            var relevantDataSet = new DataSet();
            DataRowView relevantDataRow;
            DataReportManager dataReportManager = null;
            // The popup flag suppresses both the HTML header and fragments 136 and 1024, so the
            // window content can be embedded without a full page wrapper.
            var showAsPopup = false;

            // Only Administrator and process supervisors can fetch the output reports
            if (!pageController.CurrentUserIdentity.IsAdministrator &&
                !pageController.CurrentUserIdentity.IsProcessFolderManager &&
                !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                // Same role gate as the other pages.
                pageController.WriteErrorMessage(pageController.GetLabel("L_REPORTING"), pageController.GetLabel("L_NOT_AUTHORIZED_PROCESS_SUPERVISOR"));
                return;
            }

            // Process name and version are read under 849 and 850, the names ShowForm's first form
            // registers. The version defaults to an empty string here, not resource 29.
            processName = pageController.GetHttpParameter(ResourceStrings.GetString(849), string.Empty);
            processVersion = pageController.GetHttpParameter(ResourceStrings.GetString(850), string.Empty);
            selectedColumns = pageController.GetHttpParameter(ResourceStrings.GetString(794), string.Empty);
            // The popup flag is on only when parameter 994, which defaults to 278, equals resource
            // 275.
            if (pageController.GetHttpParameter(ResourceStrings.GetString(994), ResourceStrings.GetString(278)).Equals(ResourceStrings.GetString(275)))
            {
                showAsPopup = true;
            }

            // If we have a valid license, get the data report manager class with multiple database
            if (pageController.LicenseProperties != null &&
                (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                 pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial))
            {
                // Same license-based manager choice as the other pages.
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderNames,
                    pageController.DatabaseConnectionStrings,
                    pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                dataReportManager = new DataReportManager(
                    pageController.DatabaseProviderName,
                    pageController.DatabaseConnectionString);
            }

            // A column string containing resource 36 is split on ','; a string without it becomes
            // a single code, and an empty string gives no codes. Codes A and B joined that way
            // yield an array holding A, then B.
            if (selectedColumns.Length > 0)
            {
                if (selectedColumns.Contains(ResourceStrings.GetString(36)))
                {
                    columnCodes = selectedColumns.Split(',');
                }
                else
                {
                    columnCodes = new string[1];
                    columnCodes[0] = selectedColumns;
                }
            }
            else
            {
                columnCodes = new string[0];
            }

            try
            {
                // The id lookup and the relevant-data load are the only calls guarded here; a
                // failure writes the error page before any header.
                processId = dataReportManager.GetProcessIdByProcessName(processName, processVersion, false);

                // Get process information
                relevantDataSet = dataReportManager.GetRelevantData(processId);
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("L_REPORTING"),
                    pageController.GetLabel("L_ERR_PROCESS_INSTANCES"),
                    exception);
                return;
            }

            // In popup mode no HTML header is written, and the markup that follows is emitted
            // directly.
            if (!showAsPopup)
            {
                pageController.BuildHtmlHeader(pageController.GetLabel(ResourceStrings.GetString(995)), false);
            }

            pageController.Write(ResourceStrings.GetString(343));
            pageController.Write(ResourceStrings.GetString(996));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(997));
            pageController.Write(ResourceStrings.GetString(998));
            pageController.Write(ResourceStrings.GetString(999));
            pageController.Write(ResourceStrings.GetString(1000));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(1001));
            pageController.Write(ResourceStrings.GetString(105));
            pageController.Write(ResourceStrings.GetString(1002));
            pageController.Write(ResourceStrings.GetString(67));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(1003));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(998));
            pageController.Write(ResourceStrings.GetString(1004));
            pageController.Write(ResourceStrings.GetString(1000));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(1005));
            pageController.Write(ResourceStrings.GetString(1006));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(1007));
            pageController.Write(ResourceStrings.GetString(57));
            pageController.Write(ResourceStrings.GetString(1008));
            pageController.Write(ResourceStrings.GetString(92));
            pageController.Write(ResourceStrings.GetString(1009));
            pageController.Write(ResourceStrings.GetString(1010));
            pageController.Write(ResourceStrings.GetString(71));
            pageController.Write(ResourceStrings.GetString(1011));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(1012));
            pageController.Write(ResourceStrings.GetString(1013));
            pageController.Write(ResourceStrings.GetString(1014));
            pageController.Write(ResourceStrings.GetString(1015));
            pageController.Write(ResourceStrings.GetString(1016));
            pageController.Write(ResourceStrings.GetString(1017));
            pageController.Write(ResourceStrings.GetString(1018));
            pageController.Write(ResourceStrings.GetString(1019));
            pageController.Write(ResourceStrings.GetString(1020));
            pageController.Write(ResourceStrings.GetString(1021));
            pageController.Write(ResourceStrings.GetString(126));
            pageController.Write(ResourceStrings.GetString(1022));
            pageController.Write(ResourceStrings.GetString(1023));
            pageController.Write(ResourceStrings.GetString(127));
            pageController.Write(ResourceStrings.GetString(367));
            pageController.Write(ResourceStrings.GetString(61));
            pageController.Write(ResourceStrings.GetString(133));
            if (!showAsPopup)
            {
                pageController.Write(ResourceStrings.GetString(136));
                pageController.Write(ResourceStrings.GetString(1024));
            }

            pageController.Write(ResourceStrings.GetString(1025));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(436) + pageController.GetLabel(ResourceStrings.GetString(1026)) + ResourceStrings.GetString(153));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(1027));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(141), false);
            // With code names on, the encoded process name is shown; otherwise the description is
            // fetched, shortened to 70 characters and encoded. That fetch runs outside the try
            // block above.
            if (pageController.PortalDisplayCodeNames)
            {
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(1028), pageController.Server.HtmlEncode(processName)) + ResourceStrings.GetString(230), false);
            }
            else
            {
                processDescription = dataReportManager.GetProcessDescriptionById(processId);
                pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(1028), pageController.Server.HtmlEncode(StringsHelper.Ellipses(processDescription, 70))) + ResourceStrings.GetString(230), false);
            }

            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(1029));
            pageController.Write(ResourceStrings.GetString(1030));
            // This form returns the chosen columns. Its action field echoes the incoming parameter
            // 144, field 1033 is set to 275, and field 266 carries the resolved process id as
            // text.
            pageController.Write(ResourceStrings.GetString(1031) + pageController.ScriptPath + ResourceStrings.GetString(1032), false);
            pageController.RegisterHiddenField(ResourceStrings.GetString(144), pageController.GetHttpParameter(ResourceStrings.GetString(144)));
            pageController.RegisterHiddenField(ResourceStrings.GetString(1033), ResourceStrings.GetString(275));
            pageController.RegisterHiddenField(ResourceStrings.GetString(266), processId.ToString());
            pageController.Write(ResourceStrings.GetString(1034));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(1035), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(1036)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(1037));
            pageController.Write(ResourceStrings.GetString(1038), false);
            pageController.Write(ResourceStrings.GetString(240) + pageController.GetLabel(ResourceStrings.GetString(1039)) + ResourceStrings.GetString(230), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(140));
            pageController.Write(ResourceStrings.GetString(1040));

            // Available columns
            pageController.Write(ResourceStrings.GetString(1041) + (pageController.CurrentUserIdentity.IsAdministrator ? 10 : 12) + ResourceStrings.GetString(1042));
            // The list height is 10 rows for administrators and 12 for others. The options cover
            // every row of the first relevant-data table, valued by column 249 and labeled by
            // column 248, with none preselected.
            pageController.BuildSelectOptions(relevantDataSet.Tables[0], ResourceStrings.GetString(249), ResourceStrings.GetString(248), (object)null);
            pageController.Write(ResourceStrings.GetString(227));
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(1043));
            pageController.Write(ResourceStrings.GetString(1044));
            pageController.Write(ResourceStrings.GetString(1045), false);
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(1040));

            // Selected columns
            pageController.Write(ResourceStrings.GetString(1041) + (pageController.CurrentUserIdentity.IsAdministrator ? 10 : 12) + ResourceStrings.GetString(1046));
            // For each selected code, the first table's default view is filtered to that code and
            // the first match becomes an option, which keeps the user's order. Codes not present
            // in the process's relevant data produce no option.
            for (int columnIndex = 0; columnIndex <= columnCodes.Length - 1; columnIndex++)
            {
                relevantDataSet.Tables[0].DefaultView.RowFilter = ResourceStrings.GetString(259) + columnCodes[columnIndex] + ResourceStrings.GetString(260);
                if (relevantDataSet.Tables[0].DefaultView.Count > 0)
                {
                    relevantDataRow = relevantDataSet.Tables[0].DefaultView[0];
                    pageController.Write(
                        ResourceStrings.GetString(466) +
                        pageController.Server.HtmlEncode(relevantDataRow[ResourceStrings.GetString(249)].ToString()) +
                        ResourceStrings.GetString(170) +
                        pageController.Server.HtmlEncode(relevantDataRow[ResourceStrings.GetString(248)].ToString()) +
                        ResourceStrings.GetString(161));
                }
            }

            // The set is disposed only after the selected-options loop, since that loop still
            // reads its default view.
            relevantDataSet.Dispose();
            pageController.Write(ResourceStrings.GetString(227));
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(507));
            pageController.Write(ResourceStrings.GetString(507));
            pageController.Write(ResourceStrings.GetString(1047));
            pageController.Write(ResourceStrings.GetString(1048));
            // The confirm button's caption is label 1050, placed between fragments 1049 and 1051.
            pageController.Write(ResourceStrings.GetString(1049) + pageController.GetLabel(ResourceStrings.GetString(1050)) + ResourceStrings.GetString(1051));
            pageController.Write(ResourceStrings.GetString(238));
            pageController.Write(ResourceStrings.GetString(239));
            pageController.Write(ResourceStrings.GetString(285));
            pageController.Write(ResourceStrings.GetString(290));
            pageController.Write(ResourceStrings.GetString(294));
            pageController.Write(ResourceStrings.GetString(295));
        }
    }
}
