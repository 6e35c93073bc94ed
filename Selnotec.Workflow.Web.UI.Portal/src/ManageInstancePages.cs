    /*
     * Renders the supervisor search-results page. The page lists either process instances
     * (requests) or activity instances (actions) that match the filters posted in the HTTP
     * request. ShowManageInstanceList first turns away users in delegation mode and users who hold
     * none of the administrator, process folder manager or supervisor roles. It then reads every
     * filter parameter, converts date and period filters to UTC, and turns them into a
     * FilterCriteriaCollection that ManageInstancesManager uses first to count and then to fetch
     * the matching rows. Output is streamed through pageController in a fixed order: head scripts,
     * body, hidden forms that carry the current filters for resubmission, the list header with
     * paging, and then either a server-rendered HTML table or, in advanced grid mode, JSON read by
     * client script. IsColumnIdentifier checks the one request value that is concatenated into a
     * column reference.
     */
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Web;
    using Newtonsoft.Json;
    using Selnotec.My.Data;
    using Selnotec.My.Globalization;
    using Selnotec.My.Text;
    using Selnotec.Security;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Web.UI;
    using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Web.UI.Portal
    {
        internal partial class ManageInstancePages {
            /// <summary>
            /// Returns true only when every character is an ASCII letter, digit or underscore. The
            /// DATE parameter is checked here because its value is appended to "PI." or "AI." to
            /// form the column of the date filter. A value such as "DATE_OPEN" passes, while one
            /// containing a space, a dot or a semicolon fails. An empty string has no character to
            /// reject, so it returns true.
            /// </summary>
            private static bool IsColumnIdentifier(string value) {
                foreach (char c in value) {
                    // The ranges are ordinal char comparisons, so accented or other non-ASCII
                    // letters are rejected even where char.IsLetter would accept them.
                    if (!(c == '_' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))) {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Builds the whole response in a single pass. Each caught failure writes an error
            /// through WriteErrorMessage and returns at once, so on those paths no later markup is
            /// written and the disposal block at the end is not reached. The local variables
            /// declared below carry state between the filter-building phase and the rendering
            /// phase.
            /// </summary>
            public static void ShowManageInstanceList(PageController pageController) {
                // Stays empty unless BuildRelevantDataSet returns a dataset. Its condition text is
                // then passed unchanged to every count, list and subquery call below, so both
                // request and action queries apply the same relevant-data conditions.
                string strRelevantQuery = String.Empty;
                string lngASSIGNED;
                string lngWHICHDATE;
                string lngDATE_FROM_ISO;
                string lngDATE_TO_ISO;
                string lngID_PROCESS_INST;
                string lngID_STATE;
                string lngSUBSTATE;
                string lngLATE;
                string strORDER;
                string strParticipantID;
                string strParticipantList;
                string strPastDueActionsCondition;
                string lngPERIOD;
                string lngPERSON;
                string lngPERSON_USERNAME;
                string lngVERSION;
                // Stays null for request lists, because only the action list (TYPE "2") reads
                // FILTER_PROCESS_ACTION. The hidden field that re-posts it is registered only when
                // the value is not null.
                string lngACTION = null;
                string strProcessName;
                string lngTEST;
                string lngTO_ACCEPT;
                string strSORTBY;
                string strSORTBYDATATYPE;
                string lngTYPE_DISPLAY;
                // Set only when LATE is ON outside VIEW_STAT mode in the request branch, so
                // request queries may receive null here. The action branch always reassigns it, to
                // a late filter or to an empty string.
                string strLateFilter = null;
                // Filled only in the action branch by GetViewStatCondition. It is passed to the
                // action count, the action list and, for long lists, the request-id subquery.
                string strAssignedToMySelfFilter = null;
                string strSUB_QUERY;
                string strRequestsForSuperUsers;
                // Collects colorbox bindings for FILE-type process data columns while their
                // headers are written. The collected script is emitted in a document-ready handler
                // after the table, and only when it is not empty.
                string strQuickViewActions = string.Empty;
                string viewNumero;
                // The saved column order read from user preferences. It is written into the
                // summary attribute of the list table and stays empty when no preference exists
                // for the current view key.
                string lngSORT = String.Empty;
                string strStyleClassName;
                string strSCRIPT;
                int lngPAGE;
                int lngSearchedInitialProcessId;
                int lngID_USER_DELEGATOR;
                int lngFOLDERS;
                int lngSearchLateType;
                int lngPERSON_ID;
                int lngID_USER_REQUESTER;
                // Stays 0 unless a folder filter resolves a process id. The value is later passed
                // to the sharing lookups for saved views, so an unfiltered list asks about process
                // 0.
                int lngSearchedProcessId = 0;
                int lngREQ_NUMROW;
                int lngID_USER;
                int lngASSIGNEE;
                int lngCurrentViewUserNumero;
                int lngCurrentViewId;
                int lngCAT;
                // Flips once per rendered row, so the first row gets no style suffix, the second
                // gets "Alternate", the third none again, and so on.
                bool blnSet = false;
                // Decides whether the time-limit column is rendered. It is set only when rows
                // exist, and header and row cells must agree on it.
                bool blnDisplayDateLimitColumn = false;
                bool blnViewStat;
                // True whenever a process name is known, whether it was posted as FILTER_PROCESS
                // or resolved from FILTER_PROCESSID. It narrows the list to that process, drops
                // the process-name column and enables the per-process data columns.
                bool blnHasFolderFilter = false;
                // True when the PortalCommonProcessDataNameList application setting is non-empty
                // and no process is filtered. It enables data columns shared across processes.
                bool blnHasCommonProcessData = false;
                bool blnAdvancedGridMode;
                bool blnAdvancedGridPaging;
                bool blnIsViewSaved;
                bool blnEmbedMode;
                bool blnPopupMode;
                // Only ever assigned false in this method. It gates the quickApproval script
                // variable in embed mode.
                bool blnIsCustomChart = false;
                bool hideActionPrefix;
                string strGridState;
                DataSet dsDataES = null;
                DataSet dsRelevantProcessInstance = null;
                DataSet dsRelevantProcessDataList = null;
                DataSet dsRequestData = null;
                DataSet dsListData = null;
                DataSet dsQuickApprovalData = null;
                DataTable dtList = null;
                DataView dvProcessDataList = null;
                DataView dvDataES = null;
                // Maps each process data name to its row index in the NAME-sorted
                // dvProcessDataList, with -1 meaning not found. Header rendering fills in the
                // indexes, and row rendering writes a cell only for names whose index is not -1.
                // Both loops walk the same keys in the same order, which keeps headers and cells
                // aligned.
                Dictionary<string, int> processDataES = null;

                // Security check
                if (pageController.IsDelegationMode
                    || (!((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator
                        && !pageController.CurrentUserIdentity.IsProcessFolderManager
                        && !pageController.CurrentUserIdentity.IsProcessSupervisor
                       )
                )
                {

                  // Delegation mode is refused outright, as is any user who is not an
                  // administrator, a process folder manager or a process supervisor. The method
                  // writes only the error and stops.
                  pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));

                  return;
                }

                try {
                    // Every parameter is read inside one try block, so any exception raised while
                    // reading or converting produces a single generic portal error and stops the
                    // page. Integer filters default to -1, which the later code treats as "no
                    // filter".
                    lngID_USER_DELEGATOR = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", Convert.ToInt32(-1));
                    lngSearchedInitialProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", Convert.ToInt32(-1));
                    lngWHICHDATE = pageController.GetHttpParameter("DATE", String.Empty);
                    // The DATE value names the date column to filter on and is concatenated into
                    // "PI."/"AI." column references further down. Anything other than letters,
                    // digits and underscores throws here and ends in the catch block below.
                    if (!IsColumnIdentifier(lngWHICHDATE)) {
                        throw new ArgumentException("DATE");
                    }
                    lngDATE_FROM_ISO = pageController.GetHttpParameter("DATE_FROM_ISO", String.Empty);
                    lngDATE_TO_ISO = pageController.GetHttpParameter("DATE_TO_ISO", String.Empty);
                    // Fallback to non hungarian notation
                    if (string.IsNullOrEmpty(lngDATE_FROM_ISO) && string.IsNullOrEmpty(lngDATE_TO_ISO))
                    {
                        lngDATE_FROM_ISO = pageController.GetHttpParameter("DATE_FROM", String.Empty);
                        lngDATE_TO_ISO = pageController.GetHttpParameter("DATE_TO", String.Empty);
                    }
                    lngCAT = pageController.GetInt32HttpParameter("ID_CATEGORY", Convert.ToInt32(-1));
                    lngID_PROCESS_INST = pageController.GetHttpParameter("ID_PROCESS_INST", String.Empty);
                    lngID_STATE = pageController.GetHttpParameter("ID_STATE", String.Empty);
                    lngPERIOD = pageController.GetHttpParameter("PERIOD", String.Empty);
                    // Defaults to "ALL". Only "Y" or "N" (in any case) later add a TEST filter;
                    // any other value leaves test and production instances mixed.
                    lngTEST = pageController.GetHttpParameter("TEST", "ALL");
                    // "1" selects the request list and any other value selects the action list.
                    // Most branches below test only Equals("1"), while FILTER_PROCESS_ACTION is
                    // read only for exactly "2".
                    lngTYPE_DISPLAY = pageController.GetHttpParameter("TYPE", "1");
                    strProcessName = pageController.GetHttpParameter("FILTER_PROCESS", String.Empty);
                    lngASSIGNEE = pageController.GetInt32HttpParameter("ID_USER_ASSIGNEE", Convert.ToInt32(-1));
                    lngLATE = pageController.GetHttpParameter("LATE", String.Empty);
                    lngSearchLateType = pageController.GetInt32HttpParameter("NB_DAYS_LATE", Convert.ToInt32(-1));
                    strParticipantID = pageController.GetHttpParameter("PARTICIPANT", String.Empty);
                    lngPERSON = pageController.GetHttpParameter("PERSON", String.Empty);
                    lngPERSON_USERNAME = pageController.GetHttpParameter("PERSON_USERNAME", String.Empty);
                    // "ALL" means no version filter. Any other non-empty value is later converted
                    // with Convert.ToInt32 and compared with P.VERSION.
                    lngVERSION = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
                    if (lngTYPE_DISPLAY == "2") {
                        lngACTION = pageController.GetHttpParameter("FILTER_PROCESS_ACTION", "ALL");
                    }
                    lngASSIGNED = pageController.GetHttpParameter("ASSIGNED", String.Empty);
                    lngTO_ACCEPT = pageController.GetHttpParameter("TO_ACCEPT", String.Empty);
                    // Paging and sorting default to page 1, ascending by ID_PROCESS_INST.
                    lngPAGE = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
                    strORDER = pageController.GetHttpParameter("ORDER", "ASC");
                    strSORTBY = pageController.GetHttpParameter("SORTBY", "ID_PROCESS_INST");
                    // An empty SORTBYDATATYPE selects the count and list overloads that take no
                    // data type. A non-empty value switches both calls to the overloads that
                    // receive it.
                    strSORTBYDATATYPE = pageController.GetHttpParameter("SORTBYDATATYPE", String.Empty);
                    // These flags are true only for the exact value "Y". Any other value,
                    // including lowercase "y", counts as false.
                    blnAdvancedGridMode = pageController.GetHttpParameter("ADVANCED_GRID_MODE", String.Empty) == "Y" ? true : false;
                    blnAdvancedGridPaging = pageController.GetHttpParameter("ADVANCED_GRID_PAGING", String.Empty) == "Y" ? true : false;
                    hideActionPrefix = pageController.GetHttpParameter("HIDE_ACTION_PREFIX", String.Empty) == "Y" ? true : false;
                    blnIsViewSaved = pageController.GetHttpParameter("IS_VIEW_SAVED", String.Empty) == "Y" ? true : false;
                    // The grid state is read only in advanced mode. Otherwise it is empty, and
                    // that empty string is what the custom chart check and
                    // IsCustomColumnsAllowedOrThrowException receive.
                    strGridState = blnAdvancedGridMode ? pageController.GetHttpParameter("GRID_STATE", String.Empty) : String.Empty;
                    blnEmbedMode = Convert.ToBoolean(pageController.GetHttpParameter("EMBED_MODE", false));
                    blnPopupMode = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
                    lngPERSON_ID = pageController.GetInt32HttpParameter("PERSON_ID", Convert.ToInt32(-1));
                    strPastDueActionsCondition = pageController.GetHttpParameter("PASTDUE_ACTIONS", String.Empty);
                    // FOLDERS takes precedence. FILTER_FOLDER is read only as the default for
                    // FOLDERS, and -1 means no folder filter.
                    lngFOLDERS = pageController.GetInt32HttpParameter("FOLDERS", pageController.GetInt32HttpParameter("FILTER_FOLDER", Convert.ToInt32(-1)));
                    lngID_USER_REQUESTER = pageController.GetInt32HttpParameter("ID_USER_REQUESTER", Convert.ToInt32(-1));
                    blnViewStat = pageController.GetHttpParameter("VIEW_STAT", String.Empty) == "Y";
                    strParticipantList = pageController.GetHttpParameter("PARTICIPANT_NAME", String.Empty);
                    // Reads the same ID_USER_DELEGATOR parameter as lngID_USER_DELEGATOR. This
                    // copy is the one re-posted through FORM_REDIRECT.
                    lngID_USER = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", Convert.ToInt32(-1));
                    strSUB_QUERY = pageController.GetHttpParameter("SUB_QUERY", String.Empty);
                    // 0 means no saved view is active. A positive number selects a saved view and
                    // changes the preference key to "P.V.<number>".
                    lngCurrentViewUserNumero = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", 0);
                    lngCurrentViewId = pageController.GetInt32HttpParameter("CURRENT_VIEW_USER_ID", -1);
                } catch (Exception e) {
                    // The same label is used for both title and description. The caught exception
                    // is passed along for display.
                    pageController.WriteErrorMessage(pageController.GetLabel("PortalErrorTitle"), pageController.GetLabel("PortalErrorTitle"), e);
                    return;
                }

                // Detect custom chart data
                if (!strGridState.Equals(""))
                {
                  // When a grid state exists and either the chart settings or the custom chart
                  // data is not an empty JSON object, the flag is assigned false. The check is
                  // plain substring matching on the raw JSON text.
                  if (!strGridState.Contains("\"currentGraphSettings\":{}") || !strGridState.Contains("\"customChartData\":{}"))
                  {
                    blnIsCustomChart = false;
                  }
                }

                // MinValue and MaxValue act as "no bound" markers. utcDateFrom and utcDateTo never
                // change; they serve only as baselines that the date filter code compares against
                // to see whether a bound was supplied.
                DateTime localConvertedDateFrom = DateTime.MinValue;
                DateTime localConvertedDateTo = DateTime.MaxValue;
                DateTime utcDateFrom = DateTime.MinValue;
                DateTime utcDateTo = DateTime.MaxValue;
                // Starts empty. It is replaced only in the unrestricted branch, by the SQL
                // parameters attached to the Conditions table of the relevant-data dataset, so
                // limited supervisors pass an empty table to the queries.
                Hashtable oSqlParams = new Hashtable();
                // Filled only when a category is selected. An empty list later becomes the "-1"
                // placeholder so the IN filter never receives an empty list.
                List<int> processIdList = new List<int>();
                ManageInstancesManager oMI;
                // The Sqlite and Unlimited editions build the manager with the full lists of
                // provider names and connection strings plus the distributed follow-up flag. Every
                // other edition, and a missing license, uses the single primary connection.
                if (pageController.LicenseProperties != null && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Sqlite || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Unlimited))
                {
                    oMI = new ManageInstancesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceFollowUp);
                }
                else
                {
                    oMI = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                }

                // The views manager always uses the single primary connection, even when instance
                // queries span several databases.
                ViewsListManager viewManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                bool blnIsAdmin = false;
                bool blnIsCallingCardEnabled = pageController.PortalEnableCallingCard;
                // At this point administrators and process folder managers count as admin. This
                // value is used only for resolving the process id by name. It is replaced further
                // down by a stricter administrator-only test.
                if (((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator
                    || pageController.CurrentUserIdentity.IsProcessFolderManager
                )
                {
                    blnIsAdmin = true;
                }

                // When only the initial process id is posted, its name is looked up so the rest of
                // the page can filter and label by name. An id of -1 skips the lookup.
                if (string.IsNullOrEmpty(strProcessName) && lngSearchedInitialProcessId > -1)
                {
                  strProcessName = oMI.GetProcessName(lngSearchedInitialProcessId);
                }

                if (!string.IsNullOrEmpty(strProcessName))
                {
                    blnHasFolderFilter = true;
                }

                if (!string.IsNullOrEmpty(lngPERIOD))
                {
                  // For a value beginning with d, in either case, the first two characters are
                  // dropped and the remainder must be two tick offsets separated by ';', each
                  // added to the current UTC time. For example, offsets -864000000000 and 0 span
                  // one day back to now, since a day holds 864000000000 ticks of 100 ns. Each end
                  // is then formatted as a local short date and passed to GetUtcFromLocal, which
                  // drops the time of day.
                  if (lngPERIOD.StartsWith("d", StringComparison.OrdinalIgnoreCase))
                  {
                    lngPERIOD = lngPERIOD.Remove(0, 2);
                    string[] rangeDates = lngPERIOD.Split(';');

                    long ticksFrom = DateTime.UtcNow.Ticks + Convert.ToInt64(rangeDates[0]);
                    long ticksTo = DateTime.UtcNow.Ticks + Convert.ToInt64(rangeDates[1]);

                    localConvertedDateFrom = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(ticksFrom), pageController.DateTimeFormat.ShortDatePattern));
                    localConvertedDateTo = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(ticksTo), pageController.DateTimeFormat.ShortDatePattern));
                  }
                  else
                  {
                    // Any other prefix is also assumed to be two characters long and followed by a
                    // month number. The range runs from the first day of that month in the current
                    // local year to the first day of the next month. For example, a suffix of "3"
                    // covers month 3 and ends at the start of month 4. Both ends are then
                    // converted from local time to UTC.
                    lngPERIOD = lngPERIOD.Remove(0, 2);
                    string[] rangeDates = lngPERIOD.Split(';');
                    var localDateNow = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));
                    localConvertedDateFrom = new DateTime(localDateNow.Year, Convert.ToInt32(rangeDates[0]), 1);
                    localConvertedDateTo = localConvertedDateFrom.AddMonths(1);

                    // Re-Convert Local to UTC
                    localConvertedDateFrom = pageController.GetUtcFromLocal(localConvertedDateFrom);
                    localConvertedDateTo = pageController.GetUtcFromLocal(localConvertedDateTo);
                  }
                }
                else
                {
                  // Only the year, month and day of each ISO value are kept, and then converted
                  // from local time to UTC.
                  if (!string.IsNullOrEmpty(lngDATE_FROM_ISO))
                  {
                    localConvertedDateFrom = pageController.GetUtcFromLocal(new DateTime(Convert.ToDateTime(lngDATE_FROM_ISO).Year, Convert.ToDateTime(lngDATE_FROM_ISO).Month, Convert.ToDateTime(lngDATE_FROM_ISO).Day));
                  }
                  if (!string.IsNullOrEmpty(lngDATE_TO_ISO))
                  {
                    // The end date gets one extra day. A DATE_TO of day D therefore yields a bound
                    // at the midnight that starts day D+1, which, with the Less comparison used
                    // when only an end is given, includes all of day D.
                    var date = new DateTime(Convert.ToDateTime(lngDATE_TO_ISO).Year, Convert.ToDateTime(lngDATE_TO_ISO).Month, Convert.ToDateTime(lngDATE_TO_ISO).Day);
                    localConvertedDateTo = pageController.GetUtcFromLocal(date.AddDays(1));
                  }
                }

                // An ID_STATE such as "open.x" is split into state "open" and substate "x".
                // Without a dot the substate stays empty and only the state filter applies.
                if (lngID_STATE.IndexOf('.') != -1) {
                    lngSUBSTATE = lngID_STATE.Substring(lngID_STATE.IndexOf('.') + 1);
                    lngID_STATE = lngID_STATE.Substring(0, lngID_STATE.IndexOf('.'));
                } else {
                    lngSUBSTATE = String.Empty;
                }

                // The restricted-process condition is computed for everyone but is applied only
                // when the user is not an administrator.
                string notAdminCond = Helper.GetRestrictedProcessList(pageController);
                // PERSON takes priority and PERSON_USERNAME is used only when PERSON is empty. One
                // of the lookups runs even when neither is posted, but its result is used only
                // when a person filter was actually given.
                string userIdList = !string.IsNullOrEmpty(lngPERSON) ? oMI.GetUserIdList(lngPERSON) : oMI.GetUserIdListFromUsername(lngPERSON_USERNAME);
                //Get participant list
                string participantIdList = (lngTYPE_DISPLAY.Equals("1")) ? oMI.GetIdListProcessParticipant(strParticipantID) : oMI.GetIdListParticipant(strParticipantID);
                if (lngCurrentViewUserNumero == 0)
                {
                    // The view key names where column-order preferences are stored and becomes the
                    // list table's id. For example, a request list filtered on process X gives
                    // "P.S.M.R.X", an unfiltered action list gives "P.S.M.A", and saved view 5
                    // gives "P.V.5".
                    viewNumero = "P.S.M" + (lngTYPE_DISPLAY == "1" ? ".R" : ".A");
                    viewNumero += (blnHasFolderFilter) ? "." + strProcessName : String.Empty;
                }
                else
                {
                    viewNumero = "P.V";
                    viewNumero = viewNumero + "." + lngCurrentViewUserNumero.ToString();
                }

                // The stored order is looked up under the view key plus ".COL.ORDER". Without a
                // stored value the table summary stays empty.
                if (((UserIdentity)pageController.CurrentUserIdentity).Preferences.Contains(viewNumero + ".COL.ORDER"))
                {
                    lngSORT = ((UserIdentity)pageController.CurrentUserIdentity).Preferences[viewNumero + ".COL.ORDER"];
                }
                // Starts the head section. Every script and stylesheet written before the closing
                // head tag depends on this call coming first.
                pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "searchresults");
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.validate.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "dragtable.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                // Labels placed inside single-quoted JavaScript strings are passed through
                // FormatUnicodeStringToHexa before being written. The same pattern is used for
                // every label embedded in script throughout this method.
                pageController.Write("  var lblRefineSearchTitle = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesListHeaderRefineSearch")) + "';");

                // In standard mode the draggable list tables are written hidden. Here dragtable is
                // initialised, and the tables are faded in once the document is ready.
                if (!blnAdvancedGridMode)
                {
                    pageController.Write("  $(document).ready(function(){");
                    pageController.Write("    dragtable.init();");
                    pageController.Write("    $('table[class*=\"draggable\"]').each(function(index){");
                    pageController.Write("      $(this).fadeIn('fast');");
                    pageController.Write("    })");
                    pageController.Write("  });");
                }
                pageController.Write("</script>");

                // The quick view block loads colorbox and defines the title, overdue, footer, load
                // and close callbacks that the QV_REQ, QV_ACT and QV_DATA_ links refer to.
                if (pageController.PortalQuickViewEnabled)
                {
                  pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
                  pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                  pageController.Write("<script type=\"text/javascript\">");
                  pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
                  pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
                  pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
                  pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
                  pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
                  pageController.Write("$(document).ready(function(){");
                  // In advanced grid mode the colorbox bindings for request and action links are
                  // not attached here.
                  if (!blnAdvancedGridMode)
                  {
                    // Binds request icons (rel QV_REQ) to an iframe colorbox. The rel and rev
                    // attributes of the clicked link are forwarded to the title, load and close
                    // callbacks.
                    pageController.Write("  $(\"a[rel='QV_REQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestsSearchResultSupervisorModeCurrent")) + "'});");
                    pageController.Write("  $(\"a[rel='QV_ACT']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsSearchResultSupervisorModeCurrent")) + "'});");
                  }
                  // With MOUSEENTER configured, hovering a quick view link simulates a click, so
                  // the colorbox opens on hover.
                  if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                  {
                    pageController.Write("  $(\"a[rel='QV_REQ']\").mouseenter(function(){ $(this).click(); });");
                    pageController.Write("  $(\"a[rel='QV_ACT']\").mouseenter(function(){ $(this).click(); });");
                  }
                  pageController.Write("});");

                  // rev holds the item id: the instance id for QV_REQ, and "<process
                  // instance>_<activity instance>" for QV_ACT, matching the rev values written per
                  // row. The descriptions come from the hidden fields QV_<section>_<id>_PDESC and
                  // _ADESC registered with each row.
                  pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
                  pageController.Write("  var response;");
                  pageController.Write("  var processInstId;");
                  pageController.Write("  var pDescription;");
                  pageController.Write("  var activityInstId;");
                  pageController.Write("  var aDescription;");
                  pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
                  pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
                  pageController.Write("    response = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProc('+slideViewItemId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+slideViewItemId+' - '+pDescription+'</a>';");
                  pageController.Write("  }");
                  pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
                  // Splitting the QV_ACT id on '_' gives the process instance first and the
                  // activity instance second. This relies on the rev format written in the row
                  // loop.
                  pageController.Write("    processInstId = slideViewItemId.split('_')[0];");
                  pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
                  pageController.Write("    activityInstId = slideViewItemId.split('_')[1];");
                  pageController.Write("    aDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_ADESC').val();");
                  pageController.Write("    response  = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProc('+processInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+processInstId+' - '+pDescription+'</a>';");
                  pageController.Write("    response += '<span id=\"Span1\">&nbsp;&nbsp;>&nbsp;&nbsp;</span>';");
                  pageController.Write("    response += '<a class=\"Link\" id=\"ActionFollowUpFormLink\" href=\"#\" onclick=\"editActivity('+processInstId+','+activityInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionFollowUpForm")) + "\">'+activityInstId+'-'+aDescription+'</a>';");
                  pageController.Write("  }");
                  pageController.Write("  else {");
                  pageController.Write("    response = '';");
                  pageController.Write("  }");
                  pageController.Write("  return response;");
                  pageController.Write("}");
                  // Copies the row's ProgressDate span, or failing that its DelayedDate span, into
                  // the colorbox time-limit area. If neither exists the area is cleared. The three
                  // parent() calls climb from the link through its span and cell to the table row,
                  // so the row markup must keep that nesting.
                  pageController.Write("function checkOverdue(slideViewSectionName, slideViewItemId) {");
                  pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                  pageController.Write("  var tr = slideViewItem.parent().parent().parent();");
                  pageController.Write("  var progressDate = tr.find('.ProgressDate');");
                  pageController.Write("  if (progressDate.length > 0) {");
                  pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"ProgressDate\" title=\"'+progressDate.attr('title')+'\">'+progressDate.html()+'</span>');");
                  pageController.Write("    return;");
                  pageController.Write("  }");
                  pageController.Write("  var delayedDate = tr.find('.DelayedDate');");
                  pageController.Write("  if (delayedDate.length > 0) {");
                  pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"DelayedDate\" title=\"'+delayedDate.attr('title')+'\">'+delayedDate.html()+'</span>');");
                  pageController.Write("    return;");
                  pageController.Write("  }");
                  pageController.Write("  $('#cboxTimeLimit').html('');");
                  pageController.Write("}");

                  // Every branch clears the same three footer areas after ensureFooterExists has
                  // run.
                  pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
                  pageController.Write("ensureFooterExists();");
                  pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
                  pageController.Write("    $('#cboxFooterLeft').html('');");
                  pageController.Write("    $('#cboxFooterCenter').html('');");
                  pageController.Write("    $('#cboxFooterRight').html('');");
                  pageController.Write("  }");
                  pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
                  pageController.Write("    $('#cboxFooterLeft').html('');");
                  pageController.Write("    $('#cboxFooterCenter').html('');");
                  pageController.Write("    $('#cboxFooterRight').html('');");
                  pageController.Write("  }");
                  pageController.Write("  else {");
                  pageController.Write("    $('#cboxFooterLeft').html('');");
                  pageController.Write("    $('#cboxFooterCenter').html('');");
                  pageController.Write("    $('#cboxFooterRight').html('');");
                  pageController.Write("  }");
                  pageController.Write("}");

                  // Records the open section and item in the hidden QV_SECTION_NAME and QV_ITEM_ID
                  // fields. When only one link of that section exists, print, next and previous
                  // get the nonavigation class, and the counter shows the label template with
                  // {current} and {total} both replaced by 1.
                  pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
                  pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
                  pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
                  pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                  pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
                  pageController.Write("    ensurePrintIconExists();");
                  pageController.Write("    ensureTimeLimitExists();");
                  pageController.Write("    if ($(\"a[rel='QV_REQ']\").length == 1) {");
                  pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestsSearchResultSupervisorModeCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
                  pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').addClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    else {");
                  pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
                  pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
                  pageController.Write("  }");
                  pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
                  pageController.Write("    if ($(\"a[rel='QV_ACT']\").length == 1) {");
                  pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsSearchResultSupervisorModeCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
                  pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').addClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    else {");
                  pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    checkOverdue(slideViewSectionName, slideViewItemId);");
                  pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
                  pageController.Write("  }");
                  pageController.Write("  else {");
                  pageController.Write("    if ($(\"a[rel='\"+slideViewSectionName+\"']\").length == 1) {");
                  pageController.Write("      $('#cboxCurrent').html('');");
                  pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').addClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    else {");
                  pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
                  pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
                  pageController.Write("    }");
                  pageController.Write("    $('#cboxTimeLimit').html('');");
                  pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
                  pageController.Write("  }");
                  pageController.Write("}");

                  // When the quick view content has set QV_REFRESH_PAGE to "Y", closing the box
                  // resubmits FORM_FILTER, reloading the list with the same filters.
                  pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
                  pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
                  pageController.Write("    document.getElementById('FORM_FILTER').submit();");
                  pageController.Write("  }");
                  pageController.Write("}");
                  pageController.Write("</script>");
                }

                pageController.Write("<script type=\"text/javascript\">");
                // Navigation helpers fill the hidden FORM_PROCESS fields and submit the form, so
                // the target page receives SUPERUSER=Y and the current delegator along with the
                // chosen ids.
                pageController.Write("function editActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
                pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';");
                pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
                pageController.Write("  document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
                pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
                pageController.Write("}");

                // When an application id is passed, the query becomes APPLICATION_START; otherwise
                // the activity instance form opens. The id itself is not copied into the form.
                pageController.Write("function runActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST,lngID_APPLICATION) {");
                pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
                pageController.Write("    document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
                pageController.Write("    if(typeof(lngID_APPLICATION)!='undefined') {");
                pageController.Write("   \t    document.getElementById('FORM_PROCESS').QUERY.value='APPLICATION_START';");
                pageController.Write("\t} else {");
                pageController.Write("    \tdocument.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';");
                pageController.Write("\t}");
                pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
                pageController.Write("}");

                pageController.Write("function editProc(lngID_PROCESS_INST) {");
                pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_INSTANCE_FORM';");
                pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
                pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
                pageController.Write("}");

                // Clicking the column that is already sorted flips ASC and DESC, while a new
                // column starts at ASC. SORTBYDATATYPE is cleared so the server uses the overloads
                // without a data type.
                pageController.Write("function sortBy(field){");
                pageController.Write("  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
                pageController.Write("    document.getElementById('FORM_FILTER').ORDER.value='ASC';");
                pageController.Write("  }else{");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
                pageController.Write("    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {");
                pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='DESC';");
                pageController.Write("    }else{");
                pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='ASC';");
                pageController.Write("    }");
                pageController.Write("  }");
                pageController.Write("  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';");
                pageController.Write("  document.getElementById('FORM_FILTER').submit();");
                pageController.Write("}");

                // Used for process data columns. It also sends the data type, which makes the
                // server choose the count and list overloads that take SORTBYDATATYPE.
                pageController.Write("function sortByData(field, datatype){");
                pageController.Write("  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value=datatype;");
                pageController.Write("    document.getElementById('FORM_FILTER').ORDER.value='ASC';");
                pageController.Write("  }else{");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
                pageController.Write("    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value=datatype;");
                pageController.Write("    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {");
                pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='DESC';");
                pageController.Write("    }else{");
                pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='ASC';");
                pageController.Write("    }");
                pageController.Write("  }");
                pageController.Write("  document.getElementById('FORM_FILTER').submit();");
                pageController.Write("}");

                // Posts to FORM_DOWNLOAD, whose target is a named frame, so the download does not
                // replace the list page. The target argument can override that frame.
                pageController.Write("function downloadFile(idProcess,idReldata,idDataset,numValue,isAttachment,target) {");
                pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_PROCESS.value=idProcess;");
                pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
                pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
                pageController.Write("  document.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
                pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
                pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').target=target;");
                pageController.Write("  document.getElementById('FORM_DOWNLOAD').submit();");
                pageController.Write("}");

                // Once the page is ready, if a WFGEN_TOP frame exists in the parent, its
                // FILTER_PROCESSID select value is copied into the local FILTER_PROCESSID input.
                string jsResetFilterProcessToDefault
                  = "  $(document).ready(function() {                                                                      \r\n"
                  +"         if(parent.frames['WFGEN_TOP']){                                                              \r\n"
                  +"              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);    \r\n"
                  +"              if(select){                                                                             \r\n"
                  +"                  $('input#FILTER_PROCESSID').val(select.val());                                      \r\n"
                  +"              }                                                                                       \r\n"
                  +"          }                                                                                           \r\n"
                  +"  });                                                                                                 \r\n";

                pageController.Write(jsResetFilterProcessToDefault);

                // Custom charts require the portal setting and either the allow-all option or an
                // administrator, supervisor or folder manager role. The result is exposed to
                // script as isCustomChartsAllowed.
                bool blnViewCustomChartEnabled = pageController.PortalReportEnableCustomCharts
                                                 && (pageController.PortalReportAllowUserToCreateCustomCharts || pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessSupervisor || pageController.CurrentUserIdentity.IsProcessFolderManager);

                pageController.Write("var isCustomChartsAllowed = " + blnViewCustomChartEnabled.ToString().ToLower() + ";");

                pageController.Write("</script>");

                pageController.Write(AdvancedViewHelper.BuildJqueryHeader(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.CssCommonFolderPath, pageController.Version));

                // Standard mode loads the save-window opener and the standard view functions.
                // Advanced mode loads the grid headers, adds the non-embed headers outside embed
                // mode, and loads the advanced view functions. Both bind MANAGE_INSTANCE_LIST and
                // MANAGE_INSTANCE_FORM.
                if (!blnAdvancedGridMode)
                {
                    pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "advancedgrid.savewindow.opener.js?v=" + pageController.Version + "\"></script>");
                    pageController.Write(AdvancedViewHelper.BuildJsFunctionsForStandardView("MANAGE_INSTANCE_LIST", "MANAGE_INSTANCE_FORM"));
                }
                else
                {
                    pageController.Write(AdvancedViewHelper.BuildAdvancedViewHeader(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.Version));
                    if (!blnEmbedMode)
                    {
                        pageController.Write(AdvancedViewHelper.BuildAdvancedViewHeaderNonEmbed(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.Version));
                    }
                    pageController.Write(AdvancedViewHelper.BuildJsFunctionsForAdvancedView("MANAGE_INSTANCE_LIST", "MANAGE_INSTANCE_FORM"));
                }

                pageController.Write(AdvancedViewHelper.InitViewChoiceCheckboxes());

                // Popup mode makes the page background transparent so it blends into the hosting
                // frame.
                if (blnPopupMode)
                {
                  pageController.Write("<script>$(\"html\").css(\"background-color\", \"transparent\");</script>");
                }

                pageController.Write("</head>");

                if (blnAdvancedGridMode)
                {
                    // The AdvancedGridPagingEmbed class is added only when paging and embed mode
                    // are both on.
                    pageController.Write("<body class=\"Portal AdvancedGrid" + (blnAdvancedGridPaging && blnEmbedMode ? " AdvancedGridPagingEmbed" : String.Empty) + "\"");
                    if (blnPopupMode)
                    {
                        pageController.Write(" style=\"background-color: transparent;\"");
                    }
                    pageController.Write(">");
                    if (!blnPopupMode)
                    {
                        // Outside popup mode a loading indicator image is written. The client
                        // script hides it once the grid is ready.
                        pageController.Write("<div id=\"loading-indicator-wrapper\">");
                        pageController.Write("  <img src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" alt=\"loading\" />");
                    }
                    pageController.Write("</div>");
                    if (!pageController.IsDelegationMode && !blnPopupMode)
                    {
                        // View save controls are omitted in delegation mode and in popups.
                        pageController.BuildViewElements(pageController.ScriptPath, "SEARCH_VIEW_SAVE");
                    }
                    // Turning off buffering and flushing sends the head and the loading indicator
                    // to the browser before the slower list queries run.
                    pageController.Response.BufferOutput = false;
                    pageController.Response.Flush();
                }
                else
                {
                    // The standard body carries the PortalBodyPopup class only in popup mode.
                    pageController.Write("<body class=\"Portal", false);
                    if (blnPopupMode)
                    {
                        pageController.Write(" PortalBodyPopup", false);
                    }
                    pageController.Write("\">");
                    if (!pageController.IsDelegationMode && !blnPopupMode)
                    {
                        pageController.BuildViewElements(pageController.ScriptPath, "SEARCH_VIEW_SAVE");
                    }
                }
                // refreshFilter submits FORM_REDIRECT into the WFGEN_MAIN frame, either to the
                // welcome page or back to the search form, with the chosen process filter and
                // delegator.
                strSCRIPT = "<script type=\"text/javascript\">\r\n"
                            + "function refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage)"
                            + " {"
                            + "   if (blnWelcomePage)\r\n"
                            + "   {\r\n"
                            + "     document.getElementById('FORM_REDIRECT').QUERY.value = 'WELCOME';\r\n"
                            + "   }\r\n"
                            + "   else {\r\n"
                            + "     document.getElementById('FORM_REDIRECT').QUERY.value = 'MANAGE_INSTANCE_FORM';\r\n"
                            + "   }\r\n"
                            + "   document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;\r\n"
                            + "   document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;\r\n"
                            + "   document.getElementById('FORM_REDIRECT').submit();\r\n"
                            + "}\r\n"
                            + "</script>\r\n";
                pageController.Write(strSCRIPT);

                // The title row, with its advancedViewLoading image, is written only outside embed
                // mode.
                if (!blnEmbedMode)
                {
                    pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("PortalPagesListHeaderSearchResults") + "</span><img id=\"advancedViewLoading\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" alt=\"loading\" /></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                }

                // With a process filter, that process's data definitions are loaded. Each distinct
                // NAME is entered in processDataES with index -1, to be resolved when headers are
                // written.
                if (blnHasFolderFilter) {
                    try {
                        // Passes the earlier admin-or-folder-manager flag. The version is "ALL"
                        // unless a specific version was posted.
                        lngSearchedProcessId = oMI.GetProcessIdByProcessName(strProcessName, lngVERSION, blnIsAdmin);
                        dsRelevantProcessDataList = oMI.GetProcessDataList(lngSearchedProcessId);
                        processDataES = new Dictionary<string, int>();
                        foreach (DataRow drDataES in dsRelevantProcessDataList.Tables[0].Rows) {
                            if (!processDataES.ContainsKey((DataAccess.GetStringFieldValue(drDataES, "NAME")))) {
                                processDataES.Add(DataAccess.GetStringFieldValue(drDataES, "NAME"), -1);
                            }
                        }
                        // Sorting the WFRELDATA view by NAME is what lets
                        // dvProcessDataList.Find(name) locate definitions by name during header
                        // rendering.
                        dvProcessDataList = dsRelevantProcessDataList.Tables["WFRELDATA"].DefaultView;
                        dvProcessDataList.Sort = "NAME ASC";
                    } catch (Exception exp) {
                        // On failure the already-loaded definition set is disposed before the
                        // error is written.
                        if (dsRelevantProcessDataList != null) {
                            dsRelevantProcessDataList.Dispose();
                        }
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                        return;
                    }
                } else {

                  // Without a process filter, the application setting
                  // PortalCommonProcessDataNameList supplies data names shown for every process.
                  blnHasCommonProcessData = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]);
                  if (blnHasCommonProcessData)
                  {
                    processDataES = new Dictionary<string, int>();
                    // The setting is split on commas with empty parts removed. Each name is
                    // trimmed and duplicates are dropped, so "A, B,,A" yields A and B.
                    foreach (string processDataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!processDataES.ContainsKey(processDataName.Trim()))
                        {
                          processDataES.Add(processDataName.Trim(), -1);
                        }
                    }
                    // The definitions for those names are loaded and sorted by NAME, the same way
                    // as in the process-filter branch.
                    dsRelevantProcessDataList = oMI.GetCommonProcessDataList(new List<string>(processDataES.Keys));
                    dvProcessDataList = dsRelevantProcessDataList.Tables["WFRELDATA"].DefaultView;
                    dvProcessDataList.Sort = "NAME ASC";
                  }
                }

                FilterCriteriaCollection AdditionalFilterCriteriaCollection = new FilterCriteriaCollection();
                if (lngCAT != -1) {
                    try {
                        // Resolves the category to its process ids. An unknown or empty category
                        // yields an empty list, which becomes "-1" when the filter is built.
                        processIdList = oMI.GetProcessListFromCategory(lngCAT);
                    } catch (Exception exp) {
                        if (dsRelevantProcessDataList != null) {
                            dsRelevantProcessDataList.Dispose();
                        }
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                        return;
                    }
                }
                // From here on "admin" means administrator only, taken from the delegated identity
                // in delegation mode. Process folder managers therefore get the restricted-process
                // filter.
                blnIsAdmin                = pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).IsAdministrator : ((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator;
                try {
                  // Supervisors with limited access get relevant-data conditions built with the
                  // second argument false, and no SQL parameters are read from them. Their
                  // visibility comes from a restriction query that the identity builds for the
                  // "PI" alias.
                  if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
                  {
                    dsRelevantProcessInstance = Helper.BuildRelevantDataSet(pageController, false);
                    if (dsRelevantProcessInstance != null)
                    {
                        strRelevantQuery = oMI.GetConditionOnRelevantData(dsRelevantProcessInstance, "PI");
                    }
                    List<int> limitedProcessIdList;
                    if (!string.IsNullOrEmpty(strProcessName))
                    {
                        var processManager = new ProcessesManager(pageController.Settings);
                        // The process name, and the version unless it is "ALL", select the process
                        // ids used to build the restriction. Without a process name the list is
                        // empty.
                        limitedProcessIdList = processManager.GetProcessIdList(strProcessName, lngVERSION == "ALL" ? null : (int?)Convert.ToInt32(lngVERSION));

                    }
                    else
                    {
                        limitedProcessIdList = new List<int>();
                    }

                    // User restrictions
                    strRequestsForSuperUsers = pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("PI", limitedProcessIdList);

                  }
                  else
                  {
                    // All other users get relevant-data conditions plus their SQL parameter table,
                    // and no extra restriction query.
                    dsRelevantProcessInstance = Helper.BuildRelevantDataSet(pageController);
                    if (dsRelevantProcessInstance != null)
                    {
                        strRelevantQuery = oMI.GetConditionOnRelevantData(dsRelevantProcessInstance, "PI");
                        oSqlParams = (Hashtable)dsRelevantProcessInstance.Tables["Conditions"].ExtendedProperties["SqlParameters"];
                    }
                    // User restrictions
                    strRequestsForSuperUsers = string.Empty;
                  }
                } catch (Exception exp) {
                    // Any failure while building conditions disposes the data definitions and
                    // stops with the unexpected-error message.
                    if (dsRelevantProcessDataList != null) {
                        dsRelevantProcessDataList.Dispose();
                    }
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                    return;
                }

                // The request branch builds criteria on the PI (process instance) and P (process)
                // aliases.
                if (lngTYPE_DISPLAY.Equals("1")) {
                    if (!blnIsAdmin) {
                        // Non-administrators see only processes in the restricted list from
                        // GetRestrictedProcessList.
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", notAdminCond, "PI.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(lngID_PROCESS_INST)) {
                        // A non-empty ID_PROCESS_INST is converted to an integer and compared with
                        // PI.ID_PROCESS_INST.
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", Convert.ToInt32(lngID_PROCESS_INST), "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                    }
                    // An explicit PERSON_ID takes priority over the name and username filters,
                    // which are used only when PERSON_ID is -1.
                    if (lngPERSON_ID != -1) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_REQUESTER", lngPERSON_ID, "PI.ID_USER_REQUESTER", ComparisonOperators.Equal));
                    } else if (!string.IsNullOrEmpty(lngPERSON) || !string.IsNullOrEmpty(lngPERSON_USERNAME)) {
                        // When the person lookup found nobody, "-1" replaces the empty id list so
                        // the IN filter still has a value.
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_REQUESTER", !string.IsNullOrEmpty(userIdList) ? userIdList : "-1", "PI.ID_USER_REQUESTER", ComparisonOperators.In));
                    }

                    if (blnHasFolderFilter) {
                      // A comma in the process name switches the comparison from Equal to In, so
                      // "A,B" filters on either process.
                      AdditionalFilterCriteriaCollection.Add(strProcessName.IndexOf(',') != -1 ? new FilterCriteria("NAME", strProcessName, "P.NAME", ComparisonOperators.In) : new FilterCriteria("NAME", strProcessName, "P.NAME", ComparisonOperators.Equal));
                    }

                    if (!string.IsNullOrEmpty(lngID_STATE)) {
                        // The special state "allExceptClosedAborted" becomes an exclusion of
                        // substate "aborted". Any other state is compared for equality.
                        AdditionalFilterCriteriaCollection.Add(lngID_STATE.Equals("allExceptClosedAborted") ?
                          new FilterCriteria("ID_SUBSTATE", "aborted", "PI.ID_SUBSTATE", ComparisonOperators.Exclude) :
                          new FilterCriteria("ID_STATE", lngID_STATE, "PI.ID_STATE", ComparisonOperators.Equal));
                    }

                    if (!string.IsNullOrEmpty(lngSUBSTATE)) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_SUBSTATE", lngSUBSTATE, "PI.ID_SUBSTATE", ComparisonOperators.Equal));
                    }

                    if (lngCAT != -1) {
                        // Process ids are joined with commas, so [4, 7] becomes "4,7". An empty
                        // category falls back to "-1".
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_CATEG", (processIdList.Count > 0) ? string.Join(",", processIdList.ConvertAll<string>(Convert.ToString).ToArray()) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(strParticipantID)) {
                        // Filters on the process id list from the participant lookup, or on "-1"
                        // when that lookup returned nothing.
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_PARTICIPANT", (!string.IsNullOrEmpty(participantIdList)) ? participantIdList : "-1", "P.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(lngVERSION) && lngVERSION != "ALL") {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("VERSION", Convert.ToInt32(lngVERSION), "P.VERSION", ComparisonOperators.Equal));
                    }

                    // Only Y or N, in any case, add a test filter. The default "ALL" leaves it
                    // out.
                    if (lngTEST.ToUpper().Equals("Y")) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                    } else if (lngTEST.ToUpper().Equals("N")) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                    }

                    // In VIEW_STAT mode, late and past-due filters compare limits with the current
                    // UTC time and apply only when the state is "open". The folder filter also
                    // applies only in this mode for request lists.
                    if (blnViewStat) {
                        if (lngLATE.Equals("ON") && lngID_STATE.Equals("open")) {
                            AdditionalFilterCriteriaCollection.Add(new FilterCriteria("DATE_LIMIT", DateTime.UtcNow, "PI.DATE_LIMIT", ComparisonOperators.Less));
                        }
                        if (strPastDueActionsCondition.Equals("ON") && lngID_STATE.Equals("open")) {
                            AdditionalFilterCriteriaCollection.Add(new FilterCriteria("AI_DATE_LIMIT", DateTime.UtcNow, "AI.DATE_LIMIT", ComparisonOperators.Less));
                        }
                        if (lngFOLDERS != -1) {
                            AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_FOLDER", lngFOLDERS, "P.ID_FOLDER", ComparisonOperators.Equal));
                        }
                    } else if (lngLATE.Equals("ON")) {
                        // Outside VIEW_STAT mode, LATE=ON delegates the late condition to
                        // GetLateFilter with the state and day threshold.
                        strLateFilter = oMI.GetLateFilter(lngID_STATE, lngSearchLateType, lngTYPE_DISPLAY);
                    }

                    // A date bound counts as given only when it differs from its MinValue or
                    // MaxValue marker. Both bounds use Between, only a start uses GreaterOrEqual,
                    // and only an end uses Less. Each applies to "PI." plus the validated DATE
                    // column name.
                    if (localConvertedDateFrom != utcDateFrom && localConvertedDateTo != utcDateTo) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, new object[] { localConvertedDateFrom, localConvertedDateTo }, "PI." + lngWHICHDATE, ComparisonOperators.Between));
                    } else if (localConvertedDateFrom != utcDateFrom) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, localConvertedDateFrom, "PI." + lngWHICHDATE, ComparisonOperators.GreaterOrEqual));
                    } else if (localConvertedDateTo != utcDateTo) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, localConvertedDateTo, "PI." + lngWHICHDATE, ComparisonOperators.Less));
                    }
                    // The count always runs first. The rows are fetched only when the count is
                    // positive and PortalMaxListSize is 0, meaning unlimited, or not exceeded.
                    if (string.IsNullOrEmpty(strSORTBYDATATYPE)) {
                        try {
                            // The past-due flag is true only with PASTDUE_ACTIONS=ON, VIEW_STAT
                            // set, and no specific instance requested (empty or "-1").
                            lngREQ_NUMROW = oMI.GetRequestListCount(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strLateFilter, strPastDueActionsCondition.Equals("ON") && blnViewStat && (string.IsNullOrEmpty(lngID_PROCESS_INST) || lngID_PROCESS_INST.Equals("-1")), pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                            if (lngREQ_NUMROW > 0) {
                                if (pageController.PortalMaxListSize == 0 || lngREQ_NUMROW <= pageController.PortalMaxListSize) {
                                    // Page number and page size are passed in standard mode and in
                                    // paged advanced mode. Unpaged advanced mode passes -1 for
                                    // both, which fetches every row for the client grid.
                                    dsListData = oMI.GetRequestList(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strLateFilter, strSORTBY, strORDER, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? lngPAGE : -1, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? pageController.PortalListPageSize : -1, strPastDueActionsCondition.Equals("ON") && blnViewStat && (string.IsNullOrEmpty(lngID_PROCESS_INST) || lngID_PROCESS_INST.Equals("-1")), pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                                }
                            }
                        } catch (Exception exp) {
                            if (dsRelevantProcessDataList != null) {
                                dsRelevantProcessDataList.Dispose();
                            }
                            if (dsListData != null) {
                                dsListData.Dispose();
                            }
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                            return;
                        }
                    } else {
                        try {
                            // With a data-type sort the other overloads receive the sort column,
                            // whether an instance id was given, VIEW_STAT and the raw past-due
                            // value instead of the precomputed flag.
                            lngREQ_NUMROW = oMI.GetRequestListCount(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strLateFilter, strSORTBY, !string.IsNullOrEmpty(lngID_PROCESS_INST), blnViewStat, strPastDueActionsCondition, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                            if (lngREQ_NUMROW > 0) {
                                if (pageController.PortalMaxListSize == 0 || lngREQ_NUMROW <= pageController.PortalMaxListSize) {
                                    dsListData = oMI.GetRequestList(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strLateFilter, strSORTBY, strORDER, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? lngPAGE : -1, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? pageController.PortalListPageSize : -1, !string.IsNullOrEmpty(lngID_PROCESS_INST), strSORTBYDATATYPE, blnViewStat, strPastDueActionsCondition, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                                }
                            }
                        } catch (Exception exp) {
                            if (dsRelevantProcessDataList != null) {
                                dsRelevantProcessDataList.Dispose();
                            }
                            if (dsListData != null) {
                                dsListData.Dispose();
                            }
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                            return;
                        }
                    }
                } else {
                    // The action branch builds criteria on AI (activity instance), A (activity)
                    // and P aliases. Some filters, such as TEST, still use the PI alias.
                    if (!blnIsAdmin) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", notAdminCond, "PI.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(lngID_PROCESS_INST)) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", Convert.ToInt32(lngID_PROCESS_INST), "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
                    }
                    if (lngID_USER_REQUESTER != -1) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_REQUESTER", lngID_USER_REQUESTER, "AI.ID_USER_REQUESTER", ComparisonOperators.Equal));
                    }

                    if (lngCAT != -1) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_CATEG", (processIdList.Count > 0) ? string.Join(",", processIdList.ConvertAll<string>(Convert.ToString).ToArray()) : "-1", "AI.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(lngVERSION) && lngVERSION != "ALL") {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("VERSION", Convert.ToInt32(lngVERSION), "P.VERSION", ComparisonOperators.Equal));
                    }
                    // The activity name filter applies only when a specific action was chosen on
                    // an action list.
                    if (!string.IsNullOrEmpty(lngACTION) && lngACTION != "ALL") {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ACTIVITY_NAME", lngACTION, "A.NAME", ComparisonOperators.Equal));
                    }

                    if (blnHasFolderFilter) {
                      AdditionalFilterCriteriaCollection.Add(strProcessName.IndexOf(',') != -1 ? new FilterCriteria("NAME", strProcessName, "P.NAME", ComparisonOperators.In) : new FilterCriteria("NAME", strProcessName, "P.NAME", ComparisonOperators.Equal));
                    }

                    if (lngTEST.ToUpper().Equals("Y")) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                    } else if (lngTEST.ToUpper().Equals("N")) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                    }

                    if (!string.IsNullOrEmpty(strParticipantID)) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_PARTICIPANT", (!string.IsNullOrEmpty(participantIdList)) ? participantIdList : "-1", "A.ID_PARTICIPANT", ComparisonOperators.In));
                    }
                    // The assignee filter is added only when no ID_USER_ASSIGNEE criterion exists
                    // yet in the collection.
                    if (lngASSIGNEE != -1 && !AdditionalFilterCriteriaCollection.Contains("ID_USER_ASSIGNEE")) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_ASSIGNEE", lngASSIGNEE, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal));
                    }

                    // The person filters below compare with AI.ID_USER_ASSIGNEE rather than the
                    // requester column used for request lists.
                    if (lngPERSON_ID != -1) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_ASSIGNEE", lngPERSON_ID, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal));
                    } else if (!string.IsNullOrEmpty(lngPERSON) || !string.IsNullOrEmpty(lngPERSON_USERNAME)) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_USER_ASSIGNEE", !string.IsNullOrEmpty(userIdList) ? userIdList : "-1", "AI.ID_USER_ASSIGNEE", ComparisonOperators.In));
                    }

                    if (!string.IsNullOrEmpty(lngSUBSTATE)) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_SUBSTATE", lngSUBSTATE, "AI.ID_SUBSTATE", ComparisonOperators.Equal));
                    }

                    if (!string.IsNullOrEmpty(lngID_STATE)) {
                        AdditionalFilterCriteriaCollection.Add(lngID_STATE.Equals("allExceptClosedAborted") ?
                          new FilterCriteria("ID_SUBSTATE", "aborted", "AI.ID_SUBSTATE", ComparisonOperators.Exclude) :
                          new FilterCriteria("ID_STATE", lngID_STATE, "AI.ID_STATE", ComparisonOperators.Equal));
                    }

                    // In VIEW_STAT mode without a data-type sort, a script sets the ASSIGNED field
                    // of FORM_FILTER to a space when that form is found.
                    if (blnViewStat && string.IsNullOrEmpty(strSORTBYDATATYPE)) {
                        pageController.Write("<script>");
                        pageController.Write("  if(document.getElementById('FORM_FILTER')!=null){");
                        pageController.Write("      document.getElementById('FORM_FILTER').ASSIGNED.value=' ';");
                        pageController.Write("  }");
                        pageController.Write("</script>");
                    }
                    try {
                        // GetViewStatCondition builds the assigned, to-accept and late condition
                        // used by the action queries below.
                        strAssignedToMySelfFilter = oMI.GetViewStatCondition(blnViewStat, lngLATE, lngASSIGNED, lngTO_ACCEPT, lngID_STATE, lngSearchLateType);
                    } catch (Exception exp) {
                        if (dsRelevantProcessDataList != null) {
                            dsRelevantProcessDataList.Dispose();
                        }
                        if (dsListData != null) {
                            dsListData.Dispose();
                        }
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                        return;
                    }

                    // The action late filter is always assigned, to GetLateFilter output with
                    // display type "2" or to an empty string. It is used only by the data-type
                    // overloads.
                    strLateFilter = (lngLATE.Equals("ON")) ? oMI.GetLateFilter(lngID_STATE, lngSearchLateType, "2") : String.Empty;

                    // Same date logic as for requests, but on the AI alias.
                    if (localConvertedDateFrom != utcDateFrom && localConvertedDateTo != utcDateTo) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, new object[] { localConvertedDateFrom, localConvertedDateTo }, "AI." + lngWHICHDATE, ComparisonOperators.Between));
                    } else if (localConvertedDateFrom != utcDateFrom) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, localConvertedDateFrom, "AI." + lngWHICHDATE, ComparisonOperators.GreaterOrEqual));
                    } else if (localConvertedDateTo != utcDateTo) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria(lngWHICHDATE, localConvertedDateTo, "AI." + lngWHICHDATE, ComparisonOperators.Less));
                    }

                    // For action lists the folder filter applies regardless of VIEW_STAT.
                    if (lngFOLDERS != -1) {
                        AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_FOLDER", lngFOLDERS, "P.ID_FOLDER", ComparisonOperators.Equal));
                    }

                    if (string.IsNullOrEmpty(strSORTBYDATATYPE)) {
                        try {
                            // As for requests, the count comes first and rows are fetched only
                            // within PortalMaxListSize. These overloads receive the view-stat
                            // condition rather than the late filter.
                            lngREQ_NUMROW = oMI.GetActionListCount(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, string.Empty, strAssignedToMySelfFilter, string.Empty, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                            if (lngREQ_NUMROW > 0) {
                                if (pageController.PortalMaxListSize == 0 || lngREQ_NUMROW <= pageController.PortalMaxListSize) {
                                    dsListData = oMI.GetActionList(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strSORTBY, strORDER, string.Empty, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? lngPAGE : -1, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? pageController.PortalListPageSize : -1, strAssignedToMySelfFilter, string.Empty, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);

                                }
                            }
                        } catch (Exception exp) {
                            if (dsRelevantProcessDataList != null) {
                                dsRelevantProcessDataList.Dispose();
                            }
                            if (dsListData != null) {
                                dsListData.Dispose();
                            }
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                            return;
                        }
                    } else {
                        try {
                            // The data-type overloads take the late filter and the raw ASSIGNED
                            // and TO_ACCEPT values instead of the combined view-stat condition.
                            lngREQ_NUMROW = oMI.GetActionListCount(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strSORTBY, !string.IsNullOrEmpty(lngID_PROCESS_INST), strLateFilter, lngASSIGNED, lngTO_ACCEPT, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                            if (lngREQ_NUMROW > 0) {
                                if (pageController.PortalMaxListSize == 0 || lngREQ_NUMROW <= pageController.PortalMaxListSize) {
                                    dsListData = oMI.GetActionList(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strSORTBY, strORDER, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? lngPAGE : -1, (!blnAdvancedGridMode) || (blnAdvancedGridMode && blnAdvancedGridPaging) ? pageController.PortalListPageSize : -1, !string.IsNullOrEmpty(lngID_PROCESS_INST), strLateFilter, lngASSIGNED, lngTO_ACCEPT, strSORTBYDATATYPE, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers);
                                }
                            }
                        } catch (Exception exp) {
                            if (dsRelevantProcessDataList != null) {
                                dsRelevantProcessDataList.Dispose();
                            }
                            if (dsListData != null) {
                                dsListData.Dispose();
                            }
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                            return;
                        }
                    }
                }
                // The page count is derived from the total row count and drives both the standard
                // paging control and the advanced grid's last-page label.
                int countedPages = pageController.CountPages(lngREQ_NUMROW, null);

                // FORM_REDIRECT targets the WFGEN_MAIN frame. Its QUERY is SUB_QUERY when one was
                // posted, otherwise MANAGE_INSTANCE_FORM.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">", false);
                pageController.RegisterHiddenField("QUERY", string.IsNullOrEmpty(strSUB_QUERY) ? "MANAGE_INSTANCE_FORM" : strSUB_QUERY);
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngSearchedInitialProcessId);
                pageController.RegisterHiddenField("FILTER_PROCESS", strProcessName);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER);
                pageController.RegisterHiddenField("TYPE", lngTYPE_DISPLAY);
                pageController.Write("</form>");

                // FORM_PROCESS is filled and submitted by editProc, editActivity and runActivity.
                // QUERY and the ids start empty.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", String.Empty);
                pageController.RegisterHiddenField("ID_PROCESS_INST", String.Empty);
                pageController.RegisterHiddenField("ID_ACTIVITY_INST", String.Empty);
                pageController.RegisterHiddenField("SUPERUSER", "Y");
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngSearchedInitialProcessId);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
                pageController.Write("</form>");

                // FORM_DOWNLOAD targets the secured download frame by default, with ATTACHMENT
                // defaulting to "N".
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
                pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
                pageController.RegisterHiddenField("ID_PROCESS", String.Empty);
                pageController.RegisterHiddenField("ID_RELDATA", String.Empty);
                pageController.RegisterHiddenField("ID_DATASET", String.Empty);
                pageController.RegisterHiddenField("NUM_VALUE", String.Empty);
                pageController.RegisterHiddenField("SUPERUSER", "Y");
                pageController.RegisterHiddenField("ID_PROCESS_INST", String.Empty);
                pageController.RegisterHiddenField("ID_ACTIVITY_INST", String.Empty);
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngSearchedInitialProcessId);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
                pageController.RegisterHiddenField("ATTACHMENT", "N");
                pageController.Write("</form>");

                // FORM_FILTER re-posts every current filter, so sorting, paging, refine links and
                // quick view refresh reload the same search with one setting changed.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_FILTER\" name=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "MANAGE_INSTANCE_LIST");
                pageController.RegisterHiddenField("SUPERUSER", "Y");
                pageController.RegisterHiddenField("FOLDERS", lngFOLDERS);
                pageController.RegisterHiddenField("TYPE", lngTYPE_DISPLAY);
                pageController.RegisterHiddenField("ID_ACTIVITY_INST", String.Empty);
                pageController.RegisterHiddenField("SORTBY", strSORTBY);
                pageController.RegisterHiddenField("ORDER", strORDER);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", lngPAGE);
                pageController.RegisterHiddenField("FILTER_PROCESS", strProcessName);
                pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", lngVERSION);
                if (lngACTION != null) {pageController.RegisterHiddenField("FILTER_PROCESS_ACTION", lngACTION);}
                // Re-posts the raw ID_STATE parameter rather than the split state, so a combined
                // "state.substate" value survives resubmission.
                pageController.RegisterHiddenField("ID_STATE", pageController.GetHttpParameter("ID_STATE", String.Empty));
                pageController.RegisterHiddenField("ID_CATEGORY", lngCAT);
                pageController.RegisterHiddenField("ID_PROCESS_INST", lngID_PROCESS_INST);
                pageController.RegisterHiddenField("DATE", lngWHICHDATE);
                // Re-posts the raw PERIOD value, prefix included, so the period is recomputed
                // against the current time on each submit.
                pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", String.Empty));
                // The plain DATE_FROM and DATE_TO fields carry the ISO values reformatted with the
                // server's short date format, next to the ISO fields themselves.
                if (!string.IsNullOrEmpty(lngDATE_FROM_ISO)) { pageController.RegisterHiddenField("DATE_FROM", DateTime.Parse(lngDATE_FROM_ISO).ToShortDateString()); }
                if (!string.IsNullOrEmpty(lngDATE_TO_ISO)) { pageController.RegisterHiddenField("DATE_TO", DateTime.Parse(lngDATE_TO_ISO).ToShortDateString()); }
                pageController.RegisterHiddenField("DATE_FROM_ISO", lngDATE_FROM_ISO);
                pageController.RegisterHiddenField("DATE_TO_ISO", lngDATE_TO_ISO);
                pageController.RegisterHiddenField("PERSON", lngPERSON);
                pageController.RegisterHiddenField("PERSON_USERNAME", lngPERSON_USERNAME);
                pageController.RegisterHiddenField("PERSON_ID", lngPERSON_ID);
                pageController.RegisterHiddenField("TEST", lngTEST);
                pageController.RegisterHiddenField("ASSIGNED", lngASSIGNED);
                pageController.RegisterHiddenField("TO_ACCEPT", lngTO_ACCEPT);
                pageController.RegisterHiddenField("LATE", lngLATE);
                pageController.RegisterHiddenField("NB_DAYS_LATE", lngSearchLateType);

                pageController.RegisterHiddenField("PARTICIPANT", strParticipantID);
                pageController.RegisterHiddenField("PARTICIPANT_NAME", strParticipantList);
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngSearchedInitialProcessId);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
                if (pageController.IsDelegationMode)
                {
                  pageController.RegisterHiddenField("USER_NAME_DELEGATOR", pageController.DelegatedUserIdentity.Username);
                }

                pageController.RegisterHiddenField("NEWPROCESS", "FALSE");
                pageController.RegisterHiddenField("PASTDUE_ACTIONS", strPastDueActionsCondition);
                pageController.RegisterHiddenField("SORTBYDATATYPE", strSORTBYDATATYPE);
                pageController.RegisterHiddenField("ID_USER_ASSIGNEE", lngASSIGNEE);
                pageController.RegisterHiddenField("VIEW_STAT", pageController.GetHttpParameter("VIEW_STAT", String.Empty));
                // These two fields receive the characters 'Y' or 'N', matching the string "Y" that
                // the parameter reader tests for.
                pageController.RegisterHiddenField("ADVANCED_GRID_MODE", blnAdvancedGridMode ?  'Y' : 'N');
                pageController.RegisterHiddenField("ADVANCED_GRID_PAGING", blnAdvancedGridPaging ? 'Y' : 'N');

                pageController.RegisterHiddenField("EMBED_MODE", blnEmbedMode);
                pageController.RegisterHiddenField("POPUP_MODE", blnPopupMode);
                pageController.RegisterHiddenField("HIDE_ACTION_PREFIX", hideActionPrefix ? "Y" : "N");

                try {
                    // A grid state that uses custom columns while PortalReportEnableCustomColumns
                    // is off makes the helper throw. The page then shows a security error and ends
                    // the response without writing the rest.
                    AdvancedViewHelper.IsCustomColumnsAllowedOrThrowException(strGridState, pageController.PortalReportEnableCustomColumns);
                } catch {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ReportingErrorCustomColumnsDisabled"));
                    pageController.Response.End();
                    return;
                }
                pageController.RegisterHiddenField("GRID_STATE", strGridState);
                pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", String.Empty));
                pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", String.Empty));
                pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", String.Empty));
                pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", String.Empty));
                pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", String.Empty));
                pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", String.Empty));
                pageController.RegisterHiddenField("CURRENT_NUM_VIEW", lngCurrentViewUserNumero);
                pageController.RegisterHiddenField("CURRENT_VIEW_USER_ID", lngCurrentViewId);
                pageController.RegisterHiddenField("CURRENT_USER_ID", pageController.CurrentUserIdentity.UserId);
                pageController.Write("</form>");

                // These quick view fields are read and written by the colorbox callbacks:
                // colorBoxOnLoad sets the section and item, and colorBoxOnClosed checks
                // QV_REFRESH_PAGE.
                if (pageController.PortalQuickViewEnabled) {
                    pageController.RegisterHiddenField("QV_SECTION_NAME", String.Empty);
                    pageController.RegisterHiddenField("QV_ITEM_ID", String.Empty);
                    pageController.RegisterHiddenField("QV_ID_PROCESS_INST", String.Empty);
                    pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                    pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
                }

                if (dsListData != null) {
                    // The list table exists only when rows were fetched, meaning a positive count
                    // within PortalMaxListSize.
                    dtList = dsListData.Tables["List"];
                }

                // With auto-redirect enabled, a single match opens its request or action form
                // directly through editProc or editActivity, and nothing after this is written.
                if (lngREQ_NUMROW == 1 && pageController.PortalEnableSearchResultAutoRedirect) {
                    pageController.Write("<script type=\"text/javascript\">");
                    if (lngTYPE_DISPLAY.Equals("1")) {
                        pageController.Write("editProc(" + dtList.Rows[0]["ID_PROCESS_INST"]?.ToString() + ");");
                    } else {
                        pageController.Write("editActivity(" + dtList.Rows[0]["ID_PROCESS_INST"]?.ToString() + ", " + dtList.Rows[0]["ID_ACTIVITY_INST"]?.ToString() + ");");
                    }
                    pageController.Write("</script>");
                    return;
                }

                // The grid data carries the saved view number. The creator flag compares
                // CURRENT_VIEW_USER_ID with the current user.
                GridData advancedViewGridData = new GridData(lngCurrentViewUserNumero);
                advancedViewGridData.SetIsCreatedByCurrentUser(lngCurrentViewId, pageController.CurrentUserIdentity.UserId);

                DataSet dataset = null;
                // Saved view details are loaded only for a positive view number. Any exception is
                // treated as unauthorized access and ends the response.
                if(lngCurrentViewUserNumero>0){
                  try {
                    dataset = viewManager.GetViewInformation(lngCurrentViewId, lngCurrentViewUserNumero, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.IsAdministrator, pageController.CurrentUserIdentity.IsProcessFolderManager, pageController.CurrentUserIdentity.IsProcessSupervisor, pageController.CurrentUserIdentity.Participants);
                  } catch {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    pageController.Response.End();
                    return;
                  }
                }

                if (dataset != null && dataset.Tables["USERS_VIEWS"].Rows.Count > 0)
                {
                    var currentUsersViews = dataset.Tables["USERS_VIEWS"].Rows[0];
                    // The first USERS_VIEWS row supplies the view name, and its PORTAL and SHARED
                    // columns are true only when they hold "Y" in any case.
                    advancedViewGridData.View.Name = currentUsersViews["DESCRIPTION"].ToString();
                    advancedViewGridData.View.IsShowOnPortal = (currentUsersViews["PORTAL"].ToString().ToUpper() == "Y");
                    var blnIsShared = (currentUsersViews["SHARED"].ToString().ToUpper() == "Y");
                    advancedViewGridData.View.IsShared = blnIsShared;
                    // Only the view's owner may replace-save it, and only then are the
                    // participants it is shared with loaded from USERS_VIEWS_MAPTO.
                    advancedViewGridData.View.IsCurrentUserAllowToReplaceSave = pageController.CurrentUserIdentity.UserId == lngCurrentViewId;
                    if (advancedViewGridData.View.IsCurrentUserAllowToReplaceSave == true)
                    {
                      foreach (DataRow row in dataset.Tables["USERS_VIEWS_MAPTO"].Rows)
                      {
                        advancedViewGridData.View.ParticipantsOfSharing.Add(int.Parse(row["ID_PARTICIPANT"].ToString()));
                      }
                    }
                }
                // The participants offered for sharing depend on the searched process id, which
                // stays 0 without a process filter.
                advancedViewGridData.View.ParticipantsAvailable = viewManager.GetParticipantsAvailableForSharing(lngSearchedProcessId, oMI);

                // With no matches, only the counter and menu links are written, and the menu links
                // only outside embed mode. No list table or grid container follows.
                if (lngREQ_NUMROW == 0) {
                    pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                    pageController.Write("<tr class=\"Row\">");

                    pageController.Write("<td class=\"Counter\"><span class=\"Label CounterLabel\">" + ((lngTYPE_DISPLAY.Equals("1")) ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngREQ_NUMROW) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngREQ_NUMROW)) + "</span></td>");
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<td class=\"LinksMenu\" style=\"width:100%\"><span class=\"Label\">", false);
                        pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='ADVANCED_SEARCH_LIST';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';", false);
                        if(blnAdvancedGridMode)
                        {
                          // In advanced mode the current grid state is serialised into GRID_STATE,
                          // so switching to the search form keeps the grid layout.
                          pageController.Write("document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());", false);
                        }
                        pageController.Write("document.getElementById('FORM_FILTER').submit();}\" >" + pageController.GetLabel("PortalPagesListHeaderSearchUserMode") + "</a>", false);
                        pageController.Write("<a class=\"Link\" href=\"javascript:refineSearchDialog();\" >" + pageController.GetLabel("PortalPagesListHeaderRefineSearch") + "</a>");
                        pageController.Write(AdvancedViewHelper.BuildMenuLinks(pageController, blnAdvancedGridMode, false, false));
                        pageController.Write(AdvancedViewHelper.BuildViewChoiceCheckboxes(pageController, blnAdvancedGridMode));
                        pageController.Write("</span>", false);
                        pageController.Write("</td>");
                    }
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                } else {
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                        // When the count exceeds PortalMaxListSize, no rows were fetched. The
                        // header shows the count, a refine link and the limit message, then the
                        // method returns before the table and closing scripts.
                        if (pageController.PortalMaxListSize != 0 && lngREQ_NUMROW > pageController.PortalMaxListSize) {
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"Counter\"><span class=\"Label CounterLabel\">" + ((lngTYPE_DISPLAY.Equals("1")) ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngREQ_NUMROW) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngREQ_NUMROW)) + "</span></td>");
                            pageController.Write("<td class=\"LinksMenu\"><span class=\"Label\">", false);
                            pageController.Write("<a class=\"Link\" href=\"javascript:refineSearchDialog();\" >" + pageController.GetLabel("PortalPagesListHeaderRefineSearch") + "</a>");
                            pageController.Write("</span>", false);
                            pageController.Write("</td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");

                            pageController.Write("<br/>");

                            pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"Counter\"><span class=\"Label CounterLabel\">", false);
                            pageController.Write((lngTYPE_DISPLAY.Equals("1")) ? pageController.GetCountedLabel("PortalPagesListRequestsFoundExceedsLimitMessage", pageController.PortalMaxListSize) : pageController.GetCountedLabel("PortalPagesListActionsFoundExceedsLimitMessage", pageController.PortalMaxListSize));
                            pageController.Write("</span>", false);
                            pageController.Write("</td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                            return;
                        } else {
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td id=\"AdvancedViewLinksMenuCounter\" class=\"Counter\"><span class=\"Label CounterLabel\">" + ((lngTYPE_DISPLAY.Equals("1")) ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngREQ_NUMROW) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngREQ_NUMROW)) + "</span></td>");
                            // The drilldown counter cells start hidden. Their class tells client
                            // script whether requests or actions are being counted.
                            pageController.Write("<td id=\"LinksMenuDrilldownCounter\" style=\"display:none; padding-left:0; white-space:nowrap;\"><span id=\"LinksMenuDrilldownCounterInd\"></span>");
                            pageController.Write("<span id=\"LinksMenuDrilldownCounterText\" class=\"Label " + (lngTYPE_DISPLAY.Equals("1") ? "LinksMenuDrilldownCounterTextRequest" : "LinksMenuDrilldownCounterTextAction") + "\"></span></td>");

                            pageController.Write("<td id=\"AdvancedViewLinksMenu\" class=\"LinksMenu\" style=\"width:100%\">", false);
                            pageController.Write("<span class=\"Label\">", false);

                            pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='ADVANCED_SEARCH_LIST';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';", false);
                            if (blnAdvancedGridMode)
                            {
                              pageController.Write("document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());", false);
                            }
                            pageController.Write("document.getElementById('FORM_FILTER').submit();}\" >" + pageController.GetLabel("PortalPagesListHeaderSearchUserMode") + "</a>", false);
                            pageController.Write("<a class=\"Link\" href=\"javascript:refineSearchDialog();\" >" + pageController.GetLabel("PortalPagesListHeaderRefineSearch") + "</a>", false);
                            pageController.Write(AdvancedViewHelper.BuildMenuLinks(pageController, blnAdvancedGridMode, true, true));
                            pageController.Write(AdvancedViewHelper.BuildViewChoiceCheckboxes(pageController, blnAdvancedGridMode));
                            pageController.Write("</span>", false);
                            pageController.Write("</td>");

                            // The back-to-chart menu and its hidden ChartDrilldownFilterColumns
                            // input start hidden and are used by the chart drilldown script.
                            pageController.Write("<td id=\"LinksMenuDrilldown\" class=\"LinksMenu\" style=\"width:100%; display:none;\">", false);
                            pageController.Write("<span class=\"Label\"><a class=\"Link\" href=\"javascript:goBackToChartFromDrillDown()\">" + pageController.GetLabel("ReportingChartBackToChart") + "</a></span>");
                            pageController.Write("<input type=\"hidden\" id=\"ChartDrilldownFilterColumns\" value=\"\"/>");
                            pageController.Write("</td>");

                            // Standard mode shows server paging only with two or more pages. Paged
                            // advanced mode shows an input and arrows that call the advancedGrid
                            // paging functions. Unpaged advanced mode shows no paging.
                            if (!blnAdvancedGridMode) {
                                if (countedPages < 2) {
                                    pageController.Write("<td class=\"Paging\">&nbsp;</td>");
                                } else {
                                    pageController.Paging("MANAGE_INSTANCE_LIST", lngPAGE, countedPages, "FORM_FILTER");
                                }
                            } else if (blnAdvancedGridPaging) {
                                pageController.Write("<td class=\"AdvancedGridPaging\">");
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingHeaderLabel") + "</span>");
                                pageController.Write(String.Format("<input class=\"CurrentPage\" type=\"text\" id=\"PAGING_CURRENT_PAGE\" maxlength=\"6\"title=\"{0}\" value=\"{1}\" onchange=\"javascript:advancedGrid.gotoPage(this.value);\">", pageController.GetLabel("ReportingPagingGoToPageTooltip"), lngPAGE));
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingRangeLabel") + "</span>");
                                pageController.Write(String.Format("<span class=\"Label\" id=\"PAGING_LAST_PAGE\">{0}</span>", countedPages));
                                pageController.Write("<a class=\"PreviousPage\" title=\"" + pageController.GetLabel("ReportingPagingPreviousPageTooltip") + "\" href=\"javascript:advancedGrid.gotoPreviousPage();\"><img src=\"" + pageController.ImagesFolderPath + "cal_minus.gif\"></a>");
                                pageController.Write("<a class=\"NextPage\" title=\"" + pageController.GetLabel("ReportingPagingNextPageTooltip") + "\" href=\"javascript:advancedGrid.gotoNextPage();\"><img src=\"" + pageController.ImagesFolderPath + "cal_plus.gif\"></a>");
                                pageController.Write("</td>");
                            }
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }
                    }
                    else
                    {
                        // In embed mode the same limit check writes only the limit message and
                        // returns.
                        if (pageController.PortalMaxListSize != 0 && lngREQ_NUMROW > pageController.PortalMaxListSize)
                        {
                            pageController.Write("<span class=\"Label CounterLabel\">", false);
                            pageController.Write((lngTYPE_DISPLAY.Equals("1")) ? pageController.GetCountedLabel("PortalPagesListRequestsFoundExceedsLimitMessage", pageController.PortalMaxListSize) : pageController.GetCountedLabel("PortalPagesListActionsFoundExceedsLimitMessage", pageController.PortalMaxListSize));
                            pageController.Write("</span>", false);
                            return;
                        } else {
                            pageController.Write("<div id=\"LinksMenuDrilldown\" class=\"LinksMenu LinksMenuDrilldownEmbed\" style=\"display:none;\">", false);
                            pageController.Write("<span class=\"Label\"><a class=\"Link\" href=\"javascript:goBackToChartFromDrillDown()\">" + pageController.GetLabel("ReportingChartBackToChart") + "</a></span>");
                            pageController.Write("<input type=\"hidden\" id=\"ChartDrilldownFilterColumns\" value=\"\"/>");
                            pageController.Write("</div>");

                            // Embedded paged grids get a compact paging bar with the same controls
                            // as the non-embedded one.
                            if (blnAdvancedGridMode && blnAdvancedGridPaging)
                            {
                                pageController.Write("<table class=\"ListHeader AdvancedGridPagingEmbed\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                                pageController.Write("<tr class=\"Row\">");
                                pageController.Write("<td class=\"AdvancedGridPaging\">");
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingHeaderLabel") + "</span>");
                                pageController.Write(String.Format("<input class=\"CurrentPage\" type=\"text\" id=\"PAGING_CURRENT_PAGE\" maxlength=\"6\"title=\"{0}\" value=\"{1}\" onchange=\"javascript:advancedGrid.gotoPage(this.value);\">", pageController.GetLabel("ReportingPagingGoToPageTooltip"), lngPAGE));
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingRangeLabel") + "</span>");
                                pageController.Write(String.Format("<span class=\"Label\" id=\"PAGING_LAST_PAGE\">{0}</span>", countedPages));
                                pageController.Write("<a class=\"PreviousPage\" title=\"" + pageController.GetLabel("ReportingPagingPreviousPageTooltip") + "\" href=\"javascript:advancedGrid.gotoPreviousPage();\"><img src=\"" + pageController.ImagesFolderPath + "cal_minus.gif\"></a>");
                                pageController.Write("<a class=\"NextPage\" title=\"" + pageController.GetLabel("ReportingPagingNextPageTooltip") + "\" href=\"javascript:advancedGrid.gotoNextPage();\"><img src=\"" + pageController.ImagesFolderPath + "cal_plus.gif\"></a>");
                                pageController.Write("</td>");
                                pageController.Write("</tr>");
                                pageController.Write("</table>");
                            }
                        }
                    }

                    if (blnHasFolderFilter) {
                        // With a process filter, the time-limit column appears only if at least
                        // one fetched row has a DATE_LIMIT. Without a filter it always appears.
                        blnDisplayDateLimitColumn = dtList.Select("DATE_LIMIT IS NOT NULL").Length != 0;
                    } else {
                        blnDisplayDateLimitColumn = true;
                    }

                    // The table id is the HTML-encoded view key, and its summary holds the saved
                    // column order for dragtable. It starts hidden until the ready handler fades
                    // it in.
                    pageController.Write("<table id=\"" + pageController.Server.HtmlEncode(viewNumero) + "\" class=\"ListBody draggable\" summary=\"" + lngSORT + "\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"display:none;\">");
                    pageController.Write("<tr class=\"Row\">");
                    // Header order must match the cell order written in the row loop below:
                    // number, process name (without a process filter), action or description,
                    // requester or participant, open date, time limit, then close date unless the
                    // state is "open".
                    if (lngTYPE_DISPLAY.Equals("1")) {
                        if (!blnHasFolderFilter) {
                            pageController.ShowListColHeader("ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            // With code names, request lists show the process code and the
                            // description as separate columns. Otherwise the description alone
                            // fills the process column.
                            if (pageController.PortalDisplayCodeNames) {
                                pageController.ShowListColHeader("PROCESS_NAME", pageController.GetLabel("PortalPagesListColHeaderProcess"), "260px", strORDER, strSORTBY, "Text", "move");
                                pageController.ShowListColHeader("P.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderDescription"), "280px", strORDER, strSORTBY, "Text", "move");
                            } else {
                                pageController.ShowListColHeader("P.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderProcess"), "280px", strORDER, strSORTBY, "Text", "move");
                            }
                            // The requester column is sorted by the field list from the
                            // FullNameOrderPattern label, filled with FIRSTNAME and LASTNAME.
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", new[] { "FIRSTNAME", "LASTNAME" }), pageController.GetLabel("PortalPagesListColHeaderRequester"), "150px", strORDER, strSORTBY, "Text", "move");
                            if (!lngID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnDisplayDateLimitColumn) {
                                    pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                                pageController.ShowListColHeader("DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            } else {
                                pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderLaunched"), "125px", strORDER, strSORTBY, "Date", "move");
                                if(blnDisplayDateLimitColumn) {
                                    pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                            }
                        } else {
                            pageController.ShowListColHeader("ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", new[] { "FIRSTNAME", "LASTNAME" }), pageController.GetLabel("PortalPagesListColHeaderRequester"), "270px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                            if (blnDisplayDateLimitColumn) {
                                pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                            if (!lngID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                        }
                    } else {
                        if (!blnHasFolderFilter) {
                            pageController.ShowListColHeader("ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "PROCESS_NAME" : "PROCESS_DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderProcess"), "260px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderAction"), "300px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", new[] { "FIRSTNAME", "LASTNAME" }), pageController.GetLabel("PortalPagesListColHeaderParticipant"), "150px", strORDER, strSORTBY, "Text", "move");
                            if (!lngID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderLaunched"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnDisplayDateLimitColumn) {
                                    pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                                pageController.ShowListColHeader("DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            } else {
                                pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnDisplayDateLimitColumn) {
                                    pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                            }
                        } else {
                            pageController.ShowListColHeader("ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderAction"), "300px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", new[] { "FIRSTNAME", "LASTNAME" }), pageController.GetLabel("PortalPagesListColHeaderParticipant"), "150px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                            if (blnDisplayDateLimitColumn) {
                                pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                            if (!lngID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                        }
                    }

                    // Appends one header per process data name found in the sorted definitions,
                    // walking a copy of the keys so that writing indexes back into processDataES
                    // does not disturb the enumeration.
                    if (blnHasFolderFilter | blnHasCommonProcessData) {
                        foreach (string strNameES in new List<string>(processDataES.Keys)) {
                            // Find works on the NAME sort set earlier. A name with no definition
                            // keeps index -1 and gets neither a header nor cells.
                            int index = dvProcessDataList.Find(strNameES);
                            if (index != -1) {
                                processDataES[strNameES] = index;
                                string strDataName = DataAccess.GetStringFieldValue(dvProcessDataList[index], "NAME");
                                string strDataDescription = DataAccess.GetStringFieldValue(dvProcessDataList[index], "DESCRIPTION", String.Empty);
                                string strDataDataType = DataAccess.GetStringFieldValue(dvProcessDataList[index], "ID_DATATYPE");
                                // The column width comes from DISP_SIZE, or from
                                // PortalDefaultProcessDataColumnSize when that field is empty.
                                int intDataColumnSize = DataAccess.GetInt32FieldValue(dvProcessDataList[index], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                pageController.ShowListColHeaderData(strDataName, strDataDataType, strDataDescription, intDataColumnSize.ToString(), strORDER, strSORTBY, "move");
                                // FILE data with quick view enabled gets a colorbox binding on
                                // links whose rel is QV_DATA_ plus the data name, and a hover
                                // binding for MOUSEENTER.
                                if (pageController.PortalQuickViewEnabled && strDataDataType == "FILE") {
                                    strQuickViewActions = strQuickViewActions + "$(\"a[rel='QV_DATA_" + strDataName + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(strDataDescription + pageController.GetLabel("QuickViewDataCurrent")) + "'});\n";
                                    if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER") {
                                        strQuickViewActions = strQuickViewActions + "$(\"a[rel='QV_DATA_" + strDataName + "']\").mouseenter(function(){ $(this).click(); });\n";
                                    }
                                }
                            }
                        }
                    }

                    // A trailing empty header matches the filler cell written at the end of each
                    // row.
                    pageController.ShowListColHeader("EMPTY", "&nbsp;", String.Empty, null, null, "Text", "move");
                    pageController.Write("</tr>");

                    if (blnHasFolderFilter | blnHasCommonProcessData) {
                        try {
                            Selnotec.Workflow.Processes.Runtime.Helper oHelper = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                            // The data names are wrapped in single quotes and deduplicated, then
                            // joined with commas into the list passed to GetRequestData.
                            var dataNamesList = new List<string>();
                            foreach (DataRow drData in dsRelevantProcessDataList.Tables[0].Rows)
                            {
                              var dataName = "'" + drData["NAME"] + "'";
                              if (!dataNamesList.Contains(dataName))
                              {
                                dataNamesList.Add(dataName);
                              }
                            }

                            string strDataNamesInFilter = String.Join(",", dataNamesList);

                            int intApplicationSqlInFilterMaxItems;
                            // The threshold comes from ApplicationSqlInFilterMaxItems, or 1000
                            // when that setting is missing or not an integer. Above it, instance
                            // ids are selected by a subquery instead of an explicit id list.
                            if (dsListData.Tables[0].Rows.Count > (Int32.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out intApplicationSqlInFilterMaxItems) ? intApplicationSqlInFilterMaxItems : 1000))
                            {
                                Hashtable oSqlChildRequestsParams;
                                // The subquery repeats the list query's filters for requests or
                                // actions and returns its own SQL parameters through the out
                                // argument.
                                string strRequestInFilter = lngTYPE_DISPLAY.Equals("1") ? oMI.GetSQLQueryForRequestIdOfRequests(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, strLateFilter, strPastDueActionsCondition.Equals("ON") && blnViewStat && (string.IsNullOrEmpty(lngID_PROCESS_INST) || lngID_PROCESS_INST.Equals("-1")), pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers, out oSqlChildRequestsParams) : oMI.GetSQLQueryForRequestIdOfActions(AdditionalFilterCriteriaCollection, strRelevantQuery, oSqlParams, String.Empty, strAssignedToMySelfFilter, String.Empty, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, strRequestsForSuperUsers, out oSqlChildRequestsParams);
                                // The criteria collection is replaced by a single IN filter on the
                                // subquery. It is not used again for the list after this point.
                                AdditionalFilterCriteriaCollection = new FilterCriteriaCollection();
                                AdditionalFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", strRequestInFilter, "PI2.ID_PROCESS_INST", ComparisonOperators.In));
                                dsRequestData = oHelper.GetRequestData(AdditionalFilterCriteriaCollection, oSqlChildRequestsParams, strDataNamesInFilter, null);
                            }
                            else
                            {
                                // Small lists pass the explicit ID_PROCESS_INST values taken from
                                // the fetched list table.
                                dsRequestData = oHelper.GetRequestData(null, null, strDataNamesInFilter, Helper.GetProcessInstIdListFromTable(dsListData.Tables[0], "ID_PROCESS_INST", -1));
                            }

                            // The client data table is sorted by PROCESS_INST so that each row can
                            // find its values with dvDataES.Find(instance id).
                            dsDataES = Helper.GetClientRequestsData(pageController, dsRequestData, dsRelevantProcessDataList, dsListData, false, "QV_DATA_", blnAdvancedGridMode);
                            dvDataES = dsDataES.Tables["DATA"].DefaultView;
                            dvDataES.Sort = "PROCESS_INST ASC";
                        } catch (Exception exp) {
                            if (dsDataES != null) {
                                dsDataES.Dispose();
                            }
                            if (dsRelevantProcessDataList != null) {
                                dsRelevantProcessDataList.Dispose();
                            }
                            if (dsRequestData != null) {
                                dsRequestData.Dispose();
                            }
                            if (dsListData != null) {
                                dsListData.Dispose();
                            }
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exp);
                            return;
                        }
                    }

                    // Standard mode renders rows on the server. Advanced mode leaves the table
                    // body empty and sends rows to the client grid as JSON further down.
                    if (!blnAdvancedGridMode)
                    {
                        foreach (DataRow drList in dsListData.Tables["List"].Rows)
                        {
                            strStyleClassName = blnSet ? "Alternate" : String.Empty;
                            blnSet = !blnSet;
                            int lngProcInstID = DataAccess.GetInt32FieldValue(drList, "ID_PROCESS_INST", -1);

                            string processNameTobeDisplay;

                            // With code names, the process column shows PNAME. Otherwise it shows
                            // DESCRIPTION for requests and PROCESS_DESCRIPTION for actions.
                            if (pageController.PortalDisplayCodeNames)
                            {
                                processNameTobeDisplay = DataAccess.GetStringFieldValue(drList, "PNAME");
                            }
                            else
                            {
                                processNameTobeDisplay = DataAccess.GetStringFieldValue(drList, lngTYPE_DISPLAY.Equals("1") ? "DESCRIPTION" : "PROCESS_DESCRIPTION");
                            }

                            string strProcessDescription = DataAccess.GetStringFieldValue(drList, "DESCRIPTION");
                            DateTime datDateOpen = DataAccess.GetDateTimeFieldValue(drList, "DATE_OPEN", DateTime.MinValue);
                            DateTime datDateClose = DataAccess.GetDateTimeFieldValue(drList, "DATE_CLOSE", DateTime.MinValue);
                            DateTime datDateLimit = DataAccess.GetDateTimeFieldValue(drList, "DATE_LIMIT", DateTime.MinValue);
                            bool blnTest = DataAccess.GetStringFieldValue(drList, "TEST") == "Y";
                            pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
                            // With quick view, the process icon becomes a QV_REQ or QV_ACT link
                            // whose rev is the id used by the callbacks. Hidden fields with
                            // descriptions shortened by Ellipses to 50 feed the colorbox title,
                            // and the instance number keeps a separate editProc link.
                            if (pageController.PortalQuickViewEnabled) {
                                pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\">");
                                if (lngTYPE_DISPLAY.Equals("1")) {
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : String.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(lngProcInstID) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_REQ\" rev=\"" + lngProcInstID.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (blnTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_REQ_" + lngProcInstID.ToString() + "_PDESC", StringsHelper.Ellipses(strProcessDescription, 50));
                                } else {
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : String.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(lngProcInstID) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_ACT\" rev=\"" + lngProcInstID.ToString() + "_" + DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY_INST", -1).ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (blnTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_ACT_" + lngProcInstID.ToString() + "_" + DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY_INST", -1).ToString() + "_PDESC", StringsHelper.Ellipses(DataAccess.GetStringFieldValue(drList, "PROCESS_DESCRIPTION"), 50));
                                    pageController.RegisterHiddenField("QV_ACT_" + lngProcInstID.ToString() + "_" + DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY_INST", -1).ToString() + "_ADESC", StringsHelper.Ellipses(strProcessDescription, 50));
                                }
                                pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("PortalPagesRequestListRowToolTip") + "\" href=\"javascript:{editProc(" + lngProcInstID.ToString() + ")}\">" + lngProcInstID.ToString() + "</a>");
                                pageController.Write("</span></td>");
                            } else {
                                pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel("PortalPagesRequestListRowToolTip") + "\" href=\"javascript:{editProc(" + lngProcInstID.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (blnTest ? "processtest_s.svg\">" : "process_s.svg\">") + lngProcInstID.ToString() + "</a></span></td>");
                            }
                          // The process name column is omitted under a process filter, matching
                          // the header logic.
                          if (!blnHasFolderFilter) {
                              pageController.Write("<td class=\"CellText" + strStyleClassName + "\" align=\"left\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(processNameTobeDisplay) + "\">" + StringsHelper.Ellipses(processNameTobeDisplay, 50) + "</span></td>");
                          }
                            String strDescriptionES;
                            // For actions the label depends on code names and HIDE_ACTION_PREFIX:
                            // the full AI_NAME, the AI_NAME text after the first '-', "<activity
                            // instance>-<description>", or the description alone.
                            if (!lngTYPE_DISPLAY.Equals("1")) {
                                if (pageController.PortalDisplayCodeNames && !hideActionPrefix) {
                                    strDescriptionES = DataAccess.GetStringFieldValue(drList, "AI_NAME", String.Empty);
                                } else if (pageController.PortalDisplayCodeNames && hideActionPrefix) {
                                    // For AI_NAME "12-Approve" this yields "Approve". A name
                                    // without '-' gives IndexOf -1, plus one is 0, so the whole
                                    // name is kept.
                                    strDescriptionES = DataAccess.GetStringFieldValue(drList, "AI_NAME", String.Empty).Substring(DataAccess.GetStringFieldValue(drList, "AI_NAME", String.Empty).IndexOf("-", StringComparison.Ordinal) + 1);
                                } else if (!hideActionPrefix) {
                                    strDescriptionES = DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY_INST", -1).ToString() + "-" + strProcessDescription;
                                } else {
                                    strDescriptionES = strProcessDescription;
                                }
                                pageController.Write("<td class=\"CellText" + strStyleClassName + "\"> <span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strDescriptionES) + "\"><a class=\"Link\" href=\"javascript:{editActivity(" + lngProcInstID.ToString() + "," + DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY_INST", -1).ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescriptionES, 50)) + "</a></span></td>");
                            }
                            // The separate description column exists only for requests shown with
                            // code names and no process filter, mirroring its header.
                            if (lngTYPE_DISPLAY.Equals("1") && pageController.PortalDisplayCodeNames && !blnHasFolderFilter) {
                                pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\" title=\"" + (String.IsNullOrEmpty(strProcessDescription) ? String.Empty : pageController.Server.HtmlEncode(strProcessDescription)) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strProcessDescription, 50)) + "</span></td>");
                            }

                            pageController.Write("<td class=\"CellText" + strStyleClassName + "\">", false);
                            // Rows with a user id show a calling card. Otherwise, when ASSIGNED or
                            // TO_ACCEPT is ON, the participant name is looked up for the process
                            // and activity; in every other case the cell stays empty.
                            if (DataAccess.GetInt32FieldValue(drList, "ID_USER", -1) != -1) {
                                Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(drList, "ID_USER", -1), DataAccess.GetStringFieldValue(drList, "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(drList, "LASTNAME", String.Empty), false, blnIsCallingCardEnabled);
                            } else {
                                pageController.Write("<span class=\"Label\"" + strStyleClassName + "\">", false);
                                if (lngASSIGNED.ToUpper().Equals("ON") || lngTO_ACCEPT.ToUpper().Equals("ON")) {
                                    pageController.Write(oMI.GetParticipantName(DataAccess.GetInt32FieldValue(drList, "ID_PROCESS", -1), DataAccess.GetInt32FieldValue(drList, "ID_ACTIVITY", -1), "SYSTEM"), false);
                                } else {
                                    pageController.Write("", false);
                                }
                                pageController.Write("</span>", false);
                            }
                            pageController.Write("</td>");

                            // Open dates are stored in UTC and shown in the user's local time with
                            // the short date and time patterns.
                            pageController.Write("<td class=\"CellDate" + strStyleClassName + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(datDateOpen, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");

                            if (blnDisplayDateLimitColumn) {
                                pageController.Write("<td class=\"CellDate" + strStyleClassName + "\">", false);
                                // With a limit and an open date, closed items show elapsed time
                                // against the limit and open ones show the limit status. A missing
                                // value leaves the cell blank.
                                if (datDateLimit != DateTime.MinValue && datDateOpen != DateTime.MinValue) {
                                    if (datDateClose != DateTime.MinValue) {
                                        Helper.DisplayElapsedTime(pageController, datDateOpen, datDateClose, datDateLimit);
                                    } else {
                                        Helper.DisplayDateLimit(pageController, datDateLimit, datDateOpen, false);
                                    }
                                } else {
                                    pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
                                }
                                pageController.Write("</td>");
                            }

                            // The close column appears unless the state filter is "open"; a
                            // missing close date is rendered as a non-breaking space.
                            if (!lngID_STATE.Equals("open")) {
                                pageController.Write("<td class=\"CellDate" + strStyleClassName + "\">", false);
                                pageController.Write("<span class=\"Label\">", false);
                                pageController.Write((datDateClose == DateTime.MinValue) ? "&nbsp;" : pageController.FormatUtcToLocal(datDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                                pageController.Write("</span></td>");
                            }

                            // Data cells are written only when the row's instance has an entry in
                            // the client data table. Otherwise the row gets no data cells at all.
                            if (dsDataES != null && dsDataES.Tables["DATA"].Rows.Count > 0) {
                                int intDatasetIdx = dvDataES.Find(lngProcInstID);
                                if (intDatasetIdx != -1 && processDataES != null) {
                                    foreach (string strNameES in processDataES.Keys) {
                                        int index = processDataES[strNameES];
                                        if (index != -1) {

                                            string strDataFormatString = DataAccess.GetStringFieldValue(dvProcessDataList[index], "FORMAT_STRING");
                                            string strDataFormatCulture = DataAccess.GetStringFieldValue(dvProcessDataList[index], "FORMAT_CULTURE");
                                            int intDataFormatPrecision = DataAccess.GetInt32FieldValue(dvProcessDataList[index], "FORMAT_PRECISION", 0);
                                            int intDataFormatTimezone = DataAccess.GetInt32FieldValue(dvProcessDataList[index], "FORMAT_TIMEZONE", 0);

                                            string strDataDataType = DataAccess.GetStringFieldValue(dvProcessDataList[index], "ID_DATATYPE", String.Empty);
                                            // Without a stored format culture, the current thread
                                            // culture is used.
                                            if (String.IsNullOrEmpty(strDataFormatCulture)) {
                                                strDataFormatCulture = CultureInfo.CurrentCulture.ToString();
                                            }
                                            // Empty values give a blank cell in any type.
                                            if (String.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvDataES[intDatasetIdx], strNameES))) {
                                                pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\">&nbsp;</span></td>");
                                            } else {
                                                // NUMERIC values that fail double.TryParse are
                                                // blanked rather than shown raw.
                                                if (strDataDataType.Equals("NUMERIC")) {
                                                    double dataES;
                                                    if (double.TryParse(DataAccess.GetStringFieldValue(dvDataES[intDatasetIdx], strNameES, string.Empty), out dataES)) {
                                                        pageController.Write("<td class=\"CellNumeric" + strStyleClassName + "\"><span class=\"Label\">" + Helper.DisplayProcessDataNumeric(pageController, dataES, strDataFormatString, intDataFormatPrecision, strDataFormatCulture) + "</span></td>");
                                                    } else {
                                                        pageController.Write("<td class=\"CellNumeric" + strStyleClassName + "\"><span class=\"Label\">&nbsp;</span></td>");
                                                    }
                                                } else if (strDataDataType.Equals("TEXT")) {
                                                    // The display size is turned into a character
                                                    // budget: below 24 it becomes 3, otherwise it is
                                                    // divided by 5 with truncation, so 120 gives 24.
                                                    int intProcessDataColumnSize = DataAccess.GetInt32FieldValue(dvProcessDataList[index], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                    if (intProcessDataColumnSize < 24) {
                                                        intProcessDataColumnSize = 3;
                                                    } else {
                                                        intProcessDataColumnSize = (int)(intProcessDataColumnSize / 5);
                                                    }

                                                    string dataESString = DataAccess.GetStringFieldValue(dvDataES[intDatasetIdx], strNameES, string.Empty);

                                                    pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(dataESString) + "\">" + Helper.DisplayProcessDataText(pageController, dataESString, intProcessDataColumnSize) + "</span></td>");
                                                } else if (strDataDataType.Equals("DATETIME")) {
                                                    DateTime datValue;
                                                    if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvDataES[intDatasetIdx], strNameES, string.Empty), out datValue)) {
                                                        pageController.Write("<td class=\"CellDate" + strStyleClassName + "\"", false);
                                                        // The tooltip repeats the formatted value with the
                                                        // name of the time zone: FORMAT_TIMEZONE when it is
                                                        // positive, otherwise the user's zone.
                                                        pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, datValue, strDataFormatString, strDataFormatCulture, intDataFormatTimezone) + (intDataFormatTimezone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(intDataFormatTimezone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">", false);
                                                        pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime(pageController, datValue, strDataFormatString, strDataFormatCulture, intDataFormatTimezone) + "</span></td>");
                                                    } else {
                                                        pageController.Write("<td class=\"CellDate" + strStyleClassName + "\"><span class=\"Label\">&nbsp;</span></td>");
                                                    }
                                                } else {
                                                    // Other data types are written as the raw string
                                                    // value.
                                                    pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\">" + DataAccess.GetStringFieldValue(dvDataES[intDatasetIdx], strNameES, string.Empty) + "</span></td>");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // This filler cell closes each row to match the empty trailing header.
                            pageController.Write("<td class=\"CellText" + strStyleClassName + "\"><span class=\"Label\">&nbsp;</span></td>");
                            pageController.Write("</tr>");
                        }
                    }

                    pageController.Write("</table>");

                    // An empty modal container is written for the column editor that the client
                    // script opens.
                    pageController.Write("<div style=\"display: none;\"><div class=\"popup\" id=\"editColumnModal\"></div></div>");

                    // The collected QV_DATA_ bindings run on document ready, after the rows and
                    // their links exist.
                    if (!String.IsNullOrEmpty(strQuickViewActions)) {
                        pageController.Write("<script type=\"text/javascript\">");
                        pageController.Write("$(document).ready(function(){");
                        pageController.Write(strQuickViewActions, true);
                        pageController.Write("});");
                        pageController.Write("</script>");
                    }

                    // Standard mode repeats the paging control in the footer. Advanced mode writes
                    // an empty footer table.
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                        if (!blnAdvancedGridMode)
                        {
                            pageController.Write("<tr class=\"Row\">");
                            if (countedPages < 2) {
                                pageController.Write("<td class=\"Paging\"></td>");
                            } else {
                                pageController.Paging("MANAGE_INSTANCE_LIST", lngPAGE, countedPages, "FORM_FILTER");
                            }
                            pageController.Write("</tr>");
                        }
                        pageController.Write("</table>");
                    }

                    pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");

                    // The jqxgrid container is where the client grid renders the JSON rows. Its
                    // classes adjust the layout for embed and paging.
                    if (blnAdvancedGridMode) {
                        pageController.Write("<div id=\"jqxgrid-wrapper\" ");
                        if (blnEmbedMode) {
                            pageController.Write("class=\"jqxgrid-wrapper-embed" + (blnAdvancedGridPaging ? " jqxgrid-wrapper-embed-paging" : String.Empty) + "\"");
                        }
                        pageController.Write(">");
                        pageController.Write("  <div id=\"jqxgrid\">");
                        pageController.Write("  </div>");
                        pageController.Write("</div>");
                    }
                }

                // These flags summarise the list type, state and assignment filters for the
                // advanced grid helpers.
                bool blnIsActionList = !lngTYPE_DISPLAY.Equals("1");
                bool blnIsRequestList = !blnIsActionList;
                bool blnIsOpenState = lngID_STATE.Equals("open");
                bool blnAssigned = lngASSIGNED.ToUpper().Equals("ON");
                bool blnToAccept = lngTO_ACCEPT.ToUpper().Equals("ON");
                bool blnAllowToBeSaveInTheViewMenu = false;
                // Starts from the default culture, then sets the request or action wording for the
                // many, one and zero row counters.
                Dictionary<string, Selnotec.Workflow.Processes.Runtime.CustomCulture> cultureList = AdvancedViewHelper.CreateCultureListWithDefaultCulture(pageController);
                if (lngTYPE_DISPLAY.Equals("1")) {
                    cultureList["default"].MultipleRowsFound = pageController.GetLabel("PortalPagesListRequestsFound_N");
                    cultureList["default"].OneRowFound = pageController.GetLabel("PortalPagesListRequestsFound_1");
                    cultureList["default"].NoRowFound = pageController.GetLabel("PortalPagesListRequestsFound_0");
                } else {
                    cultureList["default"].MultipleRowsFound = pageController.GetLabel("PortalPagesListActionsFound_N");
                    cultureList["default"].OneRowFound = pageController.GetLabel("PortalPagesListActionsFound_1");
                    cultureList["default"].NoRowFound = pageController.GetLabel("PortalPagesListActionsFound_0");
                }

                pageController.Write("<script type=\"text/javascript\">");
                if (blnAdvancedGridMode)
                {
                    if (dsListData != null) {
                        // Grid headers and data are built only when rows were fetched. Otherwise
                        // jsondata carries only the view information.
                        advancedViewGridData = AdvancedViewHelper.PopulateHeaders(advancedViewGridData, pageController, dsRelevantProcessDataList, cultureList, processDataES, blnIsRequestList, blnHasFolderFilter, blnHasCommonProcessData, true, blnDisplayDateLimitColumn, blnIsOpenState);
                        advancedViewGridData = AdvancedViewHelper.PopulateData(advancedViewGridData, pageController, oMI, dsListData, dsRelevantProcessDataList, dsDataES, processDataES, dsQuickApprovalData, blnIsActionList, blnHasFolderFilter, blnHasCommonProcessData, blnIsOpenState, blnAssigned, blnToAccept, blnDisplayDateLimitColumn, true, hideActionPrefix);
                        // Saving custom columns into the view menu needs the portal setting plus
                        // either the allow-all option or an administrator, supervisor or folder
                        // manager role.
                        blnAllowToBeSaveInTheViewMenu = pageController.PortalReportEnableCustomColumns && (pageController.PortalReportAllowUserToCreateCustomColumns || pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessSupervisor || pageController.CurrentUserIdentity.IsProcessFolderManager);
                    }
                    pageController.Write("  var isPageable = " + blnAdvancedGridPaging.ToString().ToLower() + ";");
                    pageController.Write("  var isCallingCardEnabled = " + pageController.PortalEnableCallingCard.ToString().ToLower() + ";");
                    pageController.Write("  var isViewSaved = " + blnIsViewSaved.ToString().ToLower() + ";");
                    // All JSON embedded in script is serialised with HtmlEncodeForInlineJson, the
                    // same converter used for each variable below.
                    pageController.Write("  var jsondata = " + JsonConvert.SerializeObject(advancedViewGridData, new HtmlEncodeForInlineJson()) + ";");
                    // quickApproval is written outside embed mode, and in embed mode only when the
                    // custom chart flag is false.
                    if ((!blnIsCustomChart && blnEmbedMode) || !blnEmbedMode) {
                        pageController.Write("  var quickApproval = " + JsonConvert.SerializeObject(dsQuickApprovalData, new HtmlEncodeForInlineJson()) + ";");
                    }
                }
                // The client configuration combines the custom column permission, the share
                // permission for the searched process and the quick view settings. The quick view
                // data name is HTML-encoded.
                pageController.Write("  var configs = { 'customColumnsAllowed' : " + (blnAllowToBeSaveInTheViewMenu).ToString().ToLower() + ", 'isAllowToShareView' : " + (AdvancedViewHelper.IsAllowToShareView(pageController, lngSearchedProcessId)).ToString().ToLower() + ", 'quickViewEnabled' : " + (pageController.PortalQuickViewEnabled).ToString().ToLower() + ", 'quickViewDataName' : '" + HttpUtility.HtmlEncode(pageController.PortalQuickViewDataName) + "' }; ");
                pageController.Write("  var localization = " + JsonConvert.SerializeObject(cultureList, new HtmlEncodeForInlineJson()) + ";");
                // The user's saved views are listed for the current user and directory, with the
                // administrator flag passed along.
                pageController.Write("  var viewsOfUsers = " + JsonConvert.SerializeObject(viewManager.GetListOfSerializableViews(pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator), new HtmlEncodeForInlineJson()) + ";");
                // In standard mode the save-window opener learns the current view's id, name,
                // flags and sharing participants once the document is ready.
                if (!blnAdvancedGridMode)
                {
                    pageController.Write("  $(document).ready(function(){");
                    pageController.Write("      var currentView = " + JsonConvert.SerializeObject(advancedViewGridData.View, new HtmlEncodeForInlineJson()) + ";");
                    pageController.Write("      saveWindowOpener.setCurrentView(currentView.Id, currentView.name, currentView.isShowOnPortal, currentView.isShared, true, " + JsonConvert.SerializeObject(advancedViewGridData.View.ParticipantsOfSharing, new HtmlEncodeForInlineJson()) + ", " + JsonConvert.SerializeObject(advancedViewGridData.View.ParticipantsAvailable, new HtmlEncodeForInlineJson()) + ");");
                    if (blnPopupMode)
                    {
                      // In popup mode the page hides the loading indicator that sits next to its
                      // frame in the parent document.
                      pageController.Write("  window.parent.$(\"#\"+window.frameElement.id).parent().find(\"#loading-indicator-wrapper\").hide();");
                    }
                    pageController.Write("  });");
                }
                pageController.Write("</script>");

                pageController.Write("</body></html>");

                // The views, datasets and list table are disposed once the page is complete. Every
                // early return above skips this block.
                dvDataES?.Dispose();
                dsDataES?.Dispose();
                dvProcessDataList?.Dispose();
                dsRelevantProcessDataList?.Dispose();
                dsRequestData?.Dispose();
                dtList?.Dispose();
                dsListData?.Dispose();
            }

    }
}
