/*
 * Renders the portal's advanced-search result page for requests or for actions assigned to the
 * user, writing all HTML, inline JavaScript and hidden forms straight to the response through
 * PageController. ShowAdvancedSearchList reads the HTTP parameters and builds two filter
 * collections: visibility rules and user-chosen criteria. It asks AdvancedSearchesManager for a
 * row count and then a page of rows, and can load per-process data values as extra columns. The
 * rows are then written either as a plain HTML table or as JSON for the client-side advanced grid.
 * IsColumnName guards the DATE parameter, which is later concatenated into a column reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

// ReSharper disable once CheckNamespace
namespace Selnotec.Workflow.Web.UI.Portal
{
    // ReSharper disable once InconsistentNaming
    internal partial class AdvancedSearchPages
    {
        /// <summary>
        /// Returns true when every character is a letter, a digit or an underscore, so DATE can
        /// only name a column. char.IsLetterOrDigit is Unicode-aware, so non-ASCII letters also
        /// pass. An empty string passes as well, because All over no elements is true. strDATE is
        /// only put into a criterion when a date bound has been set.
        /// </summary>
        private static bool IsColumnName(string value)
        {
            return value.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
        /// <summary>
        /// Builds the whole response in one pass: parameter parsing, page head and scripts, the
        /// search queries, hidden forms, then either the HTML list or the advanced-grid JSON. The
        /// order matters because the head and body start are written, and in advanced mode flushed,
        /// before any query runs. Later failures can therefore only append an error message. The
        /// early returns after the head is written skip the closing body and html tags written at
        /// the end.
        /// </summary>
        public static void ShowAdvancedSearchList(PageController pageController)
        {
            // Request parameters are copied into these locals. strID_STATE and strPERIOD are
            // rewritten further down, so code that needs their raw values reads them from the
            // request again.
            string strDATE, strID_PROCESS_INST,
                strID_STATE, strID_SUBSTATE, strPERIOD, strTEST, strTYPE,
                strFILTER_PROCESS, strFILTER_PROCESS_VERSION, strFILTER_PROCESS_ACTION;
            string strORDER;
            string strSORTBY,
                strSORTBYDATATYPE,
                strObjectCounterView,
                strViewColState = string.Empty;
            // Collects colorbox bindings for FILE-type process data columns while the headers are
            // written. It is emitted in a ready handler near the end, and only when it is
            // non-empty.
            string strQV = string.Empty;
            string strDataType;
            string strDATE_FROM_ISO;
            string strDATE_TO_ISO;

            // lngCount is assigned in every query branch, and every exception there returns, so it
            // is always set before CountPages reads it.
            Int32 lngAbsolutePage,
                  lngID_CATEGORY,
                  lngCount,
                  lngPageCount,
                  lngFILTER_PROCESSID,
                  lngID_USER_DELEGATOR;

            // Stays 0 unless a process filter resolves an id. It is still passed to
            // GetParticipantsAvailableForSharing and IsAllowToShareView in that case.
            int lngProcessId = 0;
            int lngCurrentNumView = 0;
            int lngCurrentViewUserId;

            int rowIndex;

            // Set from HIDE_ACTION_PREFIX. When true, the action column drops the "<activity id>-"
            // prefix or the part of the code name up to its first hyphen.
            bool blnNavigatorModeCommentsEnter = false;
            bool blnMustDisplayCommonData = false;
            bool blnIsOdd = false;
            bool blnHasDateLimit = false;
            bool blnShowSupervisorMode = false;
            bool blnIsAdminOrFolderManager;

            bool blnAdvancedMode = false,
                 blnEnableAdvancedGridPaging = false,
                 blnEmbedMode = false,
                 blnPopupMode = false,
                 blnShowCallingCard = false,
                 blnProcessHasActionLimit = false;

            // Only emitted to the advanced-grid script as isViewSaved; it does not change the
            // server-side query.
            bool blnIsViewSaved;
            bool blnQuickApprovalMode = false;

            // Indique si la vue appliquée est une vue sauvegardée pour afficher temporairement le loading-indicator
            bool blnIsPortalViewApplied = false;

            AdvancedSearchesManager objAdvancedSearchesManager;
            ManageInstancesManager objManageInstancesManager;
            string strGridState;
            DataSet dstManageRequestList = null;
            DataSet dstProcessDataList = null;
            DataSet dstRequestData = null;
            DataSet dstDataList = null;
            DataSet dstQuickApprovalList = null;
            DataTable dtbList = null;
            DataView dvwData = null;
            DataView dvwDataArchive = null;
            // Created only in quick-approval mode. It receives the user criteria minus ID_STATE
            // just before GetQuickApprovalList is called.
            FilterCriteriaCollection archiveDataFilterCriteriaCollection = null;
            // Maps each process data NAME to its row index in dvwDataArchive. Entries start at -1
            // and are filled in while the column headers are written. A key left at -1 later
            // produces neither a header nor a cell.
            Dictionary<string, int> dictKeys = null;
            // dtmDATE_FROM and dtmDATE_TO only serve as sentinels holding the extreme DateTime
            // values. A *_UTC bound still equal to its sentinel means no bound was given, and the
            // criteria code tests this with !=.
            DateTime dtmDATE_FROM = DateTime.MinValue;
            DateTime dtmDATE_TO = DateTime.MaxValue;
            DateTime dtmDATE_FROM_UTC = DateTime.MinValue;
            DateTime dtmDATE_TO_UTC = DateTime.MaxValue;
            // Starts empty so the count and list calls receive a table even when no relevant-data
            // filter was posted. Otherwise it is replaced by the parameters attached to the built
            // condition.
            Hashtable htbSqlParameters = new Hashtable();
            List<int> lisProcessIdList = new List<int>();
            ViewsListManager objViewsListManager;

            try
            {
                // The ArgumentException below and any conversion failure in this block land in the
                // catch. The catch writes an error before any HTML head exists and returns.
                strDATE = pageController.GetHttpParameter("DATE", string.Empty);
                if (!IsColumnName(strDATE))
                {
                    throw new ArgumentException("Invalid column name.", "DATE");
                }
                strDATE_FROM_ISO = pageController.GetHttpParameter("DATE_FROM_ISO", string.Empty);
                strDATE_TO_ISO = pageController.GetHttpParameter("DATE_TO_ISO", string.Empty);
                // The older DATE_FROM/DATE_TO pair is read only when both ISO parameters are
                // absent. A request carrying just one ISO bound leaves the other bound empty
                // instead of mixing the two formats.
                if(string.IsNullOrEmpty(strDATE_FROM_ISO) && string.IsNullOrEmpty(strDATE_TO_ISO))
                {
                    strDATE_FROM_ISO = pageController.GetHttpParameter("DATE_FROM", string.Empty);
                    strDATE_TO_ISO = pageController.GetHttpParameter("DATE_TO", string.Empty);
                }
                
                // -1 means no category filter. Any other value adds an ID_PROCESS IN criterion
                // built from the category's processes.
                lngID_CATEGORY = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);
                strID_PROCESS_INST = pageController.GetHttpParameter("ID_PROCESS_INST", string.Empty);
                strID_STATE = pageController.GetHttpParameter("ID_STATE", string.Empty);
                strPERIOD = pageController.GetHttpParameter("PERIOD", string.Empty);
                strTEST = pageController.GetHttpParameter("TEST", string.Empty);
                // TYPE "1" selects requests (process instances). Every other value, including the
                // "2" checked below, follows the actions branch later on.
                strTYPE = pageController.GetHttpParameter("TYPE", "1");
                strFILTER_PROCESS = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
                strFILTER_PROCESS_VERSION = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
                // The action-name filter applies only to TYPE "2". Elsewhere it is null, so no
                // ACTIVITY_NAME criterion is added and FORM_FILTER echoes a null value.
                if (strTYPE == "2")
                {
                    strFILTER_PROCESS_ACTION = pageController.GetHttpParameter("FILTER_PROCESS_ACTION", "ALL");
                }
                else
                {
                    strFILTER_PROCESS_ACTION = null;
                }
                // Defaults to the first page. It is passed with the page size to the list query
                // unless the advanced grid loads the whole result at once.
                lngAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
                strORDER = pageController.GetHttpParameter("ORDER", "ASC");
                // SORTBY and ORDER are passed to the manager unchanged. Only DATE goes through
                // IsColumnName before being joined to a table alias here.
                strSORTBY = pageController.GetHttpParameter("SORTBY", "PI.ID_PROCESS_INST");
                strSORTBYDATATYPE = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
                blnAdvancedMode = pageController.GetHttpParameter("ADVANCED_GRID_MODE", string.Empty) == "Y";
                blnEnableAdvancedGridPaging = pageController.GetHttpParameter("ADVANCED_GRID_PAGING", string.Empty) == "Y";
                blnQuickApprovalMode = pageController.GetHttpParameter("QMA_MODE", string.Empty) == "Y";
                blnNavigatorModeCommentsEnter = pageController.GetHttpParameter("HIDE_ACTION_PREFIX", string.Empty) == "Y";
                blnIsViewSaved = pageController.GetHttpParameter("IS_VIEW_SAVED", string.Empty) == "Y";
                // Grid state is honoured only in advanced mode. In standard mode it is forced to
                // empty, which also keeps blnIsPortalViewApplied false.
                strGridState = blnAdvancedMode ? pageController.GetHttpParameter("GRID_STATE", string.Empty) : String.Empty;
                // Convert.ToBoolean accepts "True" or "False" text in any case. Other text such as
                // "Y" throws, and the catch below reports it.
                blnEmbedMode = Convert.ToBoolean(pageController.GetHttpParameter("EMBED_MODE", false));
                blnPopupMode = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
                // FILTER_PROCESSID -1 means no process was preselected. The value is echoed
                // unchanged into FORM_PROCESS, FORM_REDIRECT, FORM_DOWNLOAD and FORM_FILTER.
                lngFILTER_PROCESSID = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
                lngID_USER_DELEGATOR = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);

                // CURRENT_NUM_VIEW 0 means no saved view. It selects the "P.S.U" preference key,
                // skips loading view information and leaves out the redirect-to-view back URL.
                lngCurrentNumView = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", 0);
                lngCurrentViewUserId = pageController.GetInt32HttpParameter("CURRENT_VIEW_USER_ID", -1);
            }
            catch (Exception ex)
            {
                // Written before BuildHtmlHeader runs, so this error output is the whole response.
                pageController.WriteErrorMessage(pageController.GetLabel("PortalErrorTitle"), pageController.GetLabel("PortalErrorTitle"), ex);
                return;
            }

            // Y a -t-il une vue sauvegardée d'appliquée ?
            if (!strGridState.Equals(""))
            {
                // A grid state whose two chart settings are not both the empty object counts as an
                // applied saved view. A state containing "currentGraphSettings":{} and
                // "customChartData":{} leaves the flag false; if either holds anything, it becomes
                // true. In embed mode the flag suppresses the quick-approval query and its JSON.
                if (!strGridState.Contains(@"""currentGraphSettings"":{}") ||
                    !strGridState.Contains(@"""customChartData"":{}"))
                {
                    blnIsPortalViewApplied = true;
                }
            }

            // Professional and PremiumOrDemo editions get managers built from the provider and
            // connection-string lists plus the distributed-search switch. Any other edition, or
            // missing license properties, uses the single database. ViewsListManager always uses
            // the single database.
            if (pageController.LicenseProperties != null
                && (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Professional
                || pageController.LicenseProperties.Edition == LicenseProperties.Editions.PremiumOrDemo)) {
                objAdvancedSearchesManager = new AdvancedSearchesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceSearch);
                objManageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceSearch);
            } else {
                objAdvancedSearchesManager = new AdvancedSearchesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                objManageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }
            objViewsListManager = new ViewsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Supervisor links are never offered in delegation mode, whatever roles the signed-in
            // user holds.
            if (!pageController.IsDelegationMode)
            {
                blnShowSupervisorMode = pageController.CurrentUserIdentity.IsAdministrator
                                           || pageController.CurrentUserIdentity.IsProcessFolderManager
                                           || pageController.CurrentUserIdentity.IsProcessSupervisor;
            }
            // Unlike the supervisor flag, this ignores delegation. It is passed to
            // GetProcessIdByProcessName when resolving the filtered process.
            blnIsAdminOrFolderManager = pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessFolderManager;
            blnShowCallingCard = pageController.PortalEnableCallingCard;

            // Si on sort d'une page de la portion supervision :
            // Si la liste filtrée de process est vide et l'id du process n'est pas vide, on remplit la liste des process à filtrer
            // par le process récupéré (cas à la sortie des pages de la portion supervision par exemple)
            if (string.IsNullOrEmpty(strFILTER_PROCESS) && lngFILTER_PROCESSID > -1) {
                // Maps the numeric process id back to a name, so the rest of the page filters by
                // P.NAME exactly as when a name was posted.
                strFILTER_PROCESS = objAdvancedSearchesManager.GetProcessName(lngFILTER_PROCESSID);
            }

            // Filtre par nom de process
            if (!string.IsNullOrEmpty(strFILTER_PROCESS)) {
                // Set whenever a process name is known. It switches on the process data columns,
                // the P.NAME criterion, the counter-key suffix and the reduced column set.
                blnProcessHasActionLimit = true;
            }

            //--Periode
            if (!string.IsNullOrEmpty(strPERIOD)) {
                // A PERIOD starting with "d" carries two tick offsets relative to now; any other
                // non-empty PERIOD carries a month number. Both forms lose their first two
                // characters before splitting on ';'. The resulting range takes precedence over
                // the explicit date parameters.
                if (strPERIOD.StartsWith("d", StringComparison.OrdinalIgnoreCase)) {
                    // portail openFlow
                    strPERIOD = strPERIOD.Remove(0, 2);
                    // Example: "-864000000000;0" left after the prefix gives a start
                    // 864,000,000,000 ticks (one day) before now and an end at now. Formatting
                    // each value with the short date pattern keeps only the local calendar day,
                    // which is then turned back into UTC.
                    string[] strDates = strPERIOD.Split(';');

                    long lngDate_From = DateTime.UtcNow.Ticks + Convert.ToInt64(strDates[0]);
                    long lngDate_To = DateTime.UtcNow.Ticks + Convert.ToInt64(strDates[1]);
                    dtmDATE_FROM_UTC = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(lngDate_From), pageController.DateTimeFormat.ShortDatePattern));
                    dtmDATE_TO_UTC = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(lngDate_To), pageController.DateTimeFormat.ShortDatePattern));


                } else {
                    // portail historique
                    strPERIOD = strPERIOD.Remove(0, 2);
                    // Only the first element is used. Month m gives the first day of m in the
                    // current local year up to the first day of the next month, and AddMonths
                    // rolls month 12 into January of the following year. Both ends are local
                    // midnights converted to UTC, giving a half-open range.
                    string[] strMonth = strPERIOD.Split(';');

                    DateTime dtmCurrentDate = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));
                    dtmDATE_FROM_UTC = new DateTime(dtmCurrentDate.Year, Convert.ToInt32(strMonth[0]), 1);
                    dtmDATE_TO_UTC = dtmDATE_FROM_UTC.AddMonths(1);

                    dtmDATE_FROM_UTC = pageController.GetUtcFromLocal(dtmDATE_FROM_UTC);
                    dtmDATE_TO_UTC = pageController.GetUtcFromLocal(dtmDATE_TO_UTC);
                }
            } else {
                // The ISO dates are cut to the calendar day. The upper bound moves to the next
                // midnight, so rows from the whole last day fall before it. Example: from D to D
                // gives D 00:00 up to D+1 00:00 local time, both converted to UTC.
                if (!string.IsNullOrEmpty(strDATE_FROM_ISO)) dtmDATE_FROM_UTC = pageController.GetUtcFromLocal(new DateTime(Convert.ToDateTime(strDATE_FROM_ISO).Year, Convert.ToDateTime(strDATE_FROM_ISO).Month, Convert.ToDateTime(strDATE_FROM_ISO).Day));
                if (!string.IsNullOrEmpty(strDATE_TO_ISO)) dtmDATE_TO_UTC = pageController.GetUtcFromLocal((new DateTime(Convert.ToDateTime(strDATE_TO_ISO).Year, Convert.ToDateTime(strDATE_TO_ISO).Month, Convert.ToDateTime(strDATE_TO_ISO).Day)).AddDays(1));
            }

            //--ID_STATE, SUB_STATE
            if (strID_STATE.IndexOf('.') != -1) {
                // "X.Y" splits into state "X" and substate "Y"; a value without a dot leaves the
                // substate empty. Only the first dot counts, so "X.Y.Z" yields substate "Y.Z".
                strID_SUBSTATE = strID_STATE.Substring(strID_STATE.IndexOf('.') + 1);
                strID_STATE = strID_STATE.Substring(0, strID_STATE.IndexOf('.'));
            } else {
                strID_SUBSTATE = string.Empty;
            }

            // Builds the preference-key prefix for column order, which is also the id of the
            // result table. Default searches get "P.S.U" plus ".R" for requests or ".A" for
            // actions, plus ".<process name>" when one process is filtered. For example, actions
            // of process X give "P.S.U.A.X", and saved view 7 gives "P.V.7".
            if (lngCurrentNumView == 0) {
                strObjectCounterView = "P.S.U" + ((strTYPE == "1") ? ".R" : ".A");
                strObjectCounterView += ((blnProcessHasActionLimit) ? "." + strFILTER_PROCESS : string.Empty);
            } else {
                strObjectCounterView = "P.V";
                strObjectCounterView = strObjectCounterView + "." + lngCurrentNumView.ToString();
            }

            // The stored column order, if any, is written into the table's summary attribute next
            // to the drag-table script. Without a stored order the attribute stays empty.
            if (pageController.CurrentUserIdentity.Preferences.Contains(strObjectCounterView + ".COL.ORDER")) {
                strViewColState = pageController.CurrentUserIdentity.Preferences[strObjectCounterView + ".COL.ORDER"];
            }

            // From here on output goes to the response, so any later failure can only append to a
            // page that has already started.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "searchresults");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.validate.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsFolderPath + "dragtable.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>"); 
            
            pageController.Write("<script type=\"text/javascript\">");
            // Throughout this page, labels placed inside single-quoted JavaScript literals go
            // through StringsHelper.FormatUnicodeStringToHexa first.
            pageController.Write("  var lblRefineSearchTitle = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesListHeaderRefineSearch")) + "';");
            // Column dragging applies only to the HTML table. Tables are written with display:none
            // and fade in once dragtable.init has run.
            if (!blnAdvancedMode) {
                pageController.Write("  $(document).ready(function(){");
                pageController.Write("    dragtable.init();");
                pageController.Write("    $('table[class*=\"draggable\"]').each(function(index){");
                pageController.Write("      $(this).fadeIn('fast');");
                pageController.Write("    })");
                pageController.Write("  });");
            }
            pageController.Write("</script>");

            
            // Check for Quickview
            if (pageController.PortalQuickViewEnabled) {
                // QuickView needs the colorbox stylesheet and plugin plus the helper functions its
                // callbacks call. The label variables are declared before the ready handler that
                // references them.
                pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

                // Il faut d'abord créer toutes les variables locales à partir du JS avant de les utiliser
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
                pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
                pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
                pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
                pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
                pageController.Write("$(document).ready(function(){");
                if (!blnAdvancedMode)
                {
                    // Only the QV_REQ and QV_ACT links are bound here, and this method writes them
                    // in the standard table only. Each binding passes rel and rev (section name
                    // and item id) to the title, load and close callbacks defined below.
                    pageController.Write("  $(\"a[rel='QV_REQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestsSearchResultCurrent")) + "'});");
                    pageController.Write("  $(\"a[rel='QV_ACT']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsSearchResultCurrent")) + "'});");
                }
                // With MOUSEENTER configured, hovering a link opens its colorbox by simulating a
                // click.
                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER") {
                    pageController.Write("  $(\"a[rel='QV_REQ']\").mouseenter(function(){ $(this).click(); });");
                    pageController.Write("  $(\"a[rel='QV_ACT']\").mouseenter(function(){ $(this).click(); });");
                }
                pageController.Write("});");
                // Builds the colorbox title from hidden fields named <section>_<item>_PDESC and
                // _ADESC. For actions the item id is "<processInst>_<activityInst>_<application>",
                // so split('_') yields the two ids that are linked to editProc and editActivity.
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
                // Copies the row's ProgressDate or DelayedDate span into #cboxTimeLimit, checking
                // ProgressDate first. The link sits three levels inside its table row (span, then
                // td, then tr). If neither span exists, the box is cleared.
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
                // Only an action whose hidden _DONE field is "N" gets a Start button and a hidden
                // Abort button in the footer. Every other case clears the three footer areas.
                pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
                pageController.Write("ensureFooterExists();");
                pageController.Write("    $('#cboxFooterLeft').html('');");
                pageController.Write("    $('#cboxFooterCenter').html('');");
                pageController.Write("    $('#cboxFooterRight').html('');");
                pageController.Write("  }");
                pageController.Write("  else if (slideViewSectionName == 'QV_ACT') {");
                pageController.Write("    if ($('#'+slideViewSectionName+'_'+slideViewItemId+'_DONE').val() == 'N') {");
                pageController.Write("      $('#cboxFooterLeft').html('');");
                pageController.Write("      $('#cboxFooterCenter').html('<input id=\"StartAction\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonLaunchAction")) + "\" onclick=\"startAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonLaunchAction")) + "\" />');");
                pageController.Write("      $('#cboxFooterRight').html('<input id=\"AbortAction\" style=\"display: none\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperation")) + "\" onclick=\"abortAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperationTooltip")) + "\" />');");
                pageController.Write("    }");
                pageController.Write("    else {");
                pageController.Write("      $('#cboxFooterLeft').html('');");
                pageController.Write("      $('#cboxFooterCenter').html('');");
                pageController.Write("      $('#cboxFooterRight').html('');");
                pageController.Write("    }");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("    $('#cboxFooterLeft').html('');");
                pageController.Write("    $('#cboxFooterCenter').html('');");
                pageController.Write("    $('#cboxFooterRight').html('');");
                pageController.Write("  }");
                pageController.Write("}");
                // Stores the open section and item in QV_SECTION_NAME and QV_ITEM_ID. When only
                // one link of that section is on the page, print and next/previous navigation get
                // the nonavigation class. Requests and actions then update the time-limit box and
                // footer buttons.
                pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
                pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
                pageController.Write("    ensurePrintIconExists();");
                pageController.Write("    ensureTimeLimitExists();");
                pageController.Write("    if ($(\"a[rel='QV_REQ']\").length == 1) {");
                // For the single-item case, the counter label is written with {current} and
                // {total} both replaced by 1.
                pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestsSearchResultCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
                pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionsSearchResultCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
                // Resubmitting FORM_FILTER reruns the same search whenever QV_REFRESH_PAGE has
                // been set to "Y".
                pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
                pageController.Write("    document.getElementById('FORM_FILTER').submit();");
                pageController.Write("  }");
                pageController.Write("}");
                // Temporarily points the item's link at an APPLICATION_START URL and clicks it, so
                // colorbox loads the action. The original href is restored after 500 ms, so later
                // openings show the data file again. QV_EDIT_MODE records that an action is being
                // edited.
                pageController.Write("function startAction(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
                pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
                pageController.Write("  var originalURL = slideViewItem.attr('href');");
                // The back URL returns to the QuickView data-file download for the same process
                // instance, with BACKTARGET_SUBMIT set to QUICK_VIEW_ACT. In delegation mode, both
                // the start URL and the back URL carry the delegator's user id.
                pageController.Write("  var startActionURL = '" + pageController.ScriptPath + "?QUERY=APPLICATION_START&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : string.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ACT';");
                pageController.Write("  slideViewItem.attr('href', startActionURL);");
                pageController.Write("  slideViewItem.click();");
                pageController.Write("  setTimeout(function() { slideViewItem.attr('href', originalURL); }, 500);");
                pageController.Write("  $('#QV_EDIT_MODE').val('Y');");
                pageController.Write("  $('#StartAction').hide();");
                pageController.Write("  $('#AbortAction').fadeIn();");
                pageController.Write("}");
                // Clicking the untouched link reloads the original content and leaves edit mode.
                pageController.Write("function abortAction(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  slideViewItem.click();");
                pageController.Write("  $('#QV_EDIT_MODE').val('N');");
                pageController.Write("  $('#AbortAction').hide();");
                pageController.Write("  $('#StartAction').fadeIn();");
                pageController.Write("}");
                pageController.Write("</script>");
            }

            pageController.Write("<script type=\"text/javascript\">");
            // editActivity, runActivity and editProc all post FORM_PROCESS, whose QUERY and id
            // fields are registered empty further below.
            pageController.Write("function editActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
            pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';");
            pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("  document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
            pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");

            pageController.Write("function runActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST,lngID_APPLICATION) {");
            pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("    document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
            pageController.Write("    if(typeof(lngID_APPLICATION)!='undefined') {");
            // The back URL to the saved view is written under exactly the same condition that
            // registers BACKURL_SUBMIT in FORM_PROCESS, so the script only sets that field when it
            // exists.
            if (pageController.PortalActivityOnCompleteRedirectToView && lngCurrentNumView > 0 && !blnPopupMode) {
                pageController.Write("    document.getElementById('FORM_PROCESS').BACKURL_SUBMIT.value='show.aspx?QUERY=CONTEXT&REQUEST_QUERY=_GOTO_VIEW&ID_USER=" + lngCurrentViewUserId.ToString() + "&NUM_VIEW=" + lngCurrentNumView.ToString() + "';");
            }
            pageController.Write("   	document.getElementById('FORM_PROCESS').QUERY.value='APPLICATION_START';");
            pageController.Write("	} else {");
            pageController.Write("    	document.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';");
            pageController.Write("	}");
            pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");

            pageController.Write("function editProc(lngID_PROCESS_INST) {");
            pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_INSTANCE_FORM';");
            pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");

            // Clicking a new column sorts ascending, and clicking the current column flips between
            // ASC and DESC. SORTBYDATATYPE is cleared, so the server takes the plain-column query
            // path.
            pageController.Write("function sortBy(field){");
            pageController.Write("  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
            pageController.Write("    document.getElementById('FORM_FILTER').ORDER.value='ASC';");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';");
            pageController.Write("  }else{");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBY.value=field;");
            pageController.Write("    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {");
            pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='DESC';");
            pageController.Write("    }else{");
            pageController.Write("      document.getElementById('FORM_FILTER').ORDER.value='ASC';");
            pageController.Write("    }");
            pageController.Write("    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';");
            pageController.Write("  }");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // Same toggle as sortBy, but it sets the data type. This makes the server use the
            // count and list overloads that take SORTBYDATATYPE.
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
            // Fills FORM_DOWNLOAD and submits it to the window name passed in. This overrides the
            // form's default target, the secured-download frame.
            pageController.Write("function downloadFile(idProcess,idReldata,idDataset,numValue,isAttachment,target) {");
            pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_PROCESS.value=idProcess;");
            pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
            pageController.Write("  document.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
            pageController.Write("  document.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
            pageController.Write("	document.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
            pageController.Write("	document.getElementById('FORM_DOWNLOAD').target=target;");
            pageController.Write("  document.getElementById('FORM_DOWNLOAD').submit();");
            pageController.Write("}");
            // When the page sits under a top frame, the value of that frame's FILTER_PROCESSID
            // select is copied into input#FILTER_PROCESSID on load.
            string strFilterProcessScript = "  $(document).ready(function() {                                                                      \r\n         if(parent.frames['WFGEN_TOP']){                                                              \r\n              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);    \r\n              if(select){                                                                             \r\n                  $('input#FILTER_PROCESSID').val(select.val());                                      \r\n              }                                                                                       \r\n          }                                                                                           \r\n  });                                                                                                 \r\n";
            pageController.Write(strFilterProcessScript);
          
            // Custom charts need the portal switch plus either the user-level permission or one of
            // the administrator, supervisor or folder-manager roles.
            pageController.Write("var isCustomChartsAllowed = " + (pageController.PortalReportEnableCustomCharts && (pageController.PortalReportAllowUserToCreateCustomCharts || pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessSupervisor || pageController.CurrentUserIdentity.IsProcessFolderManager)).ToString().ToLower() + ";");
            pageController.Write("</script>");

            
            pageController.Write(AdvancedViewHelper.BuildJqueryHeader(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.CssCommonFolderPath, pageController.Version));

            // Standard mode gets the save-window opener and the standard-view functions. Advanced
            // mode gets the grid header, plus the non-embed extras unless embedded.
            if (!blnAdvancedMode)
            {
                pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "advancedgrid.savewindow.opener.js?v=" + pageController.Version + "\"></script>");
                pageController.Write(AdvancedViewHelper.BuildJsFunctionsForStandardView("ADVANCED_SEARCH_LIST", "ADVANCED_SEARCH_FORM"));
            } else {
                pageController.Write(AdvancedViewHelper.BuildAdvancedViewHeader(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.Version));
                if (!blnEmbedMode) {
                    pageController.Write(AdvancedViewHelper.BuildAdvancedViewHeaderNonEmbed(pageController.JsFolderPath, pageController.JsCommonFolderPath, pageController.CssFolderPath, pageController.Version));
                }
                pageController.Write(AdvancedViewHelper.BuildJsFunctionsForAdvancedView("ADVANCED_SEARCH_LIST", "ADVANCED_SEARCH_FORM"));
            }
            pageController.Write(AdvancedViewHelper.InitViewChoiceCheckboxes());
            if (blnPopupMode)
            {
                pageController.Write("<script>$(\"html\").css(\"background-color\", \"transparent\");</script>");
            }
            pageController.Write("</head>");

            if (blnAdvancedMode)
            {
                // The paging-embed class is added only when advanced paging and embed mode are
                // both on.
                pageController.Write("<body class=\"Portal AdvancedGrid" + ((blnEnableAdvancedGridPaging & blnEmbedMode) ? " AdvancedGridPagingEmbed" : String.Empty) + "\"");
                if (blnPopupMode)
                {
                    pageController.Write(" style=\"background-color: transparent;\"");
                }
                pageController.Write(">");
                // The loading indicator image is not written in popup mode.
                if (!blnPopupMode)
                {
                    // loading-indicator
                    pageController.Write("<div id=\"loading-indicator-wrapper\">");
                    pageController.Write("  <img src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" alt=\"loading\" />");
                }
                pageController.Write("</div>");
                // View-save elements are offered only to sessions that are neither delegated nor
                // in a popup. A delegated, non-popup session in quick-approval mode gets a CSRF
                // token hidden field instead.
                if (!pageController.IsDelegationMode && !blnPopupMode)
                {
                    pageController.BuildViewElements(pageController.ScriptPath, "SEARCH_VIEW_SAVE");
                }
                else if (!blnPopupMode & blnQuickApprovalMode)
                {
                    var Token = pageController.GetDalviVioCsrfToken(true);
                    pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", Token);
                }
                
                // Turning off buffering and flushing sends the head and loading indicator to the
                // browser before the queries below run. Later writes stream out as they happen.
                pageController.Response.BufferOutput = false;
                pageController.Response.Flush();

            }
            else
            {
                pageController.Write("<body class=\"Portal" + (blnPopupMode ? " PortalBodyPopup" : "") + "\">");
                if (!pageController.IsDelegationMode && !blnPopupMode)
                {
                    pageController.BuildViewElements(pageController.ScriptPath, "SEARCH_VIEW_SAVE");
                }
            }

            // refreshFilter reposts FORM_REDIRECT as an ADVANCED_SEARCH_FORM request carrying the
            // chosen process and delegator.
            pageController.Write("<script type=\"text/javascript\">\r\nfunction refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage) {\r\n   document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;\r\n   document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;\r\n   document.getElementById('FORM_REDIRECT').QUERY.value = 'ADVANCED_SEARCH_FORM';\r\n   document.getElementById('FORM_REDIRECT').submit();\r\n}\r\n</script>\r\n");
          

            // The title row and its loading image are left out when the page is embedded.
            if (!blnEmbedMode)
            {
                pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("PortalPagesListHeaderSearchResults") + "</span><img id=\"advancedViewLoading\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" alt=\"loading\" /></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
            }

            if (blnProcessHasActionLimit) {
                // Resolves the process id from name and version and loads that process's data
                // definitions. It keeps only the definitions the effective user may access, which
                // is the delegator in delegation mode.
                lngProcessId = objManageInstancesManager.GetProcessIdByProcessName(strFILTER_PROCESS, strFILTER_PROCESS_VERSION, blnIsAdminOrFolderManager);
                // get data relevant for the given process
                dstProcessDataList = objAdvancedSearchesManager.GetProcessDataList(lngProcessId);

                // dictKeys records each accessible data NAME once, holding -1 until its sorted
                // position is known.
                dictKeys = new Dictionary<string, int>();
                // removing data without access
                foreach (DataRow rowProcessData in dstProcessDataList.Tables[0].Rows) {
                    var relDataId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(rowProcessData, "ID_RELDATA", -1);
                    if (pageController.IsDelegationMode ? !((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessDataAccess(lngProcessId, relDataId) : !pageController.CurrentUserIdentity.HasProcessDataAccess(lngProcessId, relDataId)) {
                        // Delete only marks the row; AcceptChanges below removes it. This keeps
                        // deleted rows out of the later loop over Rows and out of the sorted view,
                        // since reading fields of a deleted DataRow throws.
                        rowProcessData.Delete();
                    } else if (!dictKeys.ContainsKey(Selnotec.My.Data.DataAccess.GetStringFieldValue(rowProcessData, "NAME"))) {
                        dictKeys.Add(Selnotec.My.Data.DataAccess.GetStringFieldValue(rowProcessData, "NAME"), -1);
                    }
                }

                // When nothing was deleted, the table is left untouched.
                if (dstProcessDataList.HasChanges()) {
                    dstProcessDataList.Tables[0].AcceptChanges();
                }

                // DataView.Find searches on the Sort column, so sorting by NAME is what lets
                // headers and cells look up a data definition by its name.
                dvwDataArchive = dstProcessDataList.Tables["WFRELDATA"].DefaultView;
                dvwDataArchive.Sort = "NAME ASC";
            } else {
                // Without a process filter, extra columns come from the comma-separated
                // PortalCommonProcessDataNameList setting. Names are trimmed and duplicates
                // dropped, so "A, B,A" yields A and B. When the setting is missing or empty, no
                // data columns are shown.
                blnMustDisplayCommonData = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]);

                if (blnMustDisplayCommonData)
                {
                    dictKeys = new Dictionary<string, int>();
                    foreach (string name in System.Configuration.ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!dictKeys.ContainsKey(name.Trim()))
                                dictKeys.Add(name.Trim(), -1);
                    }
                    // get only common data
                   dstProcessDataList = objManageInstancesManager.GetCommonProcessDataList(new List<string>(dictKeys.Keys));

                    // Sorted by NAME for the same Find lookups as in the filtered case.
                    dvwDataArchive = dstProcessDataList.Tables["WFRELDATA"].DefaultView;
                    dvwDataArchive.Sort = "NAME ASC";
                }
            }

            // Holds the user-chosen criteria, while visibility rules go into
            // dstDataPortailViewCondition. Both collections are passed separately to the count,
            // list and sub-query builders. Only this one is copied for quick approval.
            FilterCriteriaCollection objDatabaseFilterCriteria = new FilterCriteriaCollection();

            if (blnQuickApprovalMode)
                archiveDataFilterCriteriaCollection = new FilterCriteriaCollection();

            //--Id_Category match
            if (lngID_CATEGORY != -1)
                lisProcessIdList = objAdvancedSearchesManager.GetProcessListFromCategory(lngID_CATEGORY);

            // Relevant-data conditions posted by the refine form become a SQL condition on the PI
            // alias plus a parameter table. The same pair is given to every count, list and
            // sub-query call, so their results stay consistent.
            DataSet RelevantDataFilter = Helper.BuildRelevantDataSet(pageController);
            string strRelevantDataQueryCondition = objAdvancedSearchesManager.GetConditionOnRelevantData(RelevantDataFilter, "PI");
                       
            if (RelevantDataFilter != null)
            {
                // The parameters travel in the extended properties of the Conditions table built
                // by BuildRelevantDataSet.
                htbSqlParameters = (Hashtable)RelevantDataFilter.Tables["Conditions"].ExtendedProperties["SqlParameters"];
            }
            
            FilterCriteriaCollection dstDataPortailViewCondition = new FilterCriteriaCollection();

            // The processes where the effective user is a request viewer become an
            // ID_PROCESS_REQUEST_VIEWER IN criterion. When there are none, the criterion is left
            // out.
            var portalViewCondition = pageController.IsDelegationMode
                              ? ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequestViewer
                              : pageController.CurrentUserIdentity.ProcessesAsRequestViewer;
            if (portalViewCondition.Count > 0)
            {
                dstDataPortailViewCondition.Add(new FilterCriteria("ID_PROCESS_REQUEST_VIEWER", StringsHelper.Join(",", portalViewCondition.Keys), "PI.ID_PROCESS", ComparisonOperators.In));
            }


            if (strTYPE == "1") {
                /*--------------------------------------------------------------------------
                    QUERY FOR DEMANDES
                 --------------------------------------------------------------------------*/
                //--ID_USER
                dstDataPortailViewCondition.Add(new FilterCriteria("ID_USER_REQUESTER", pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).UserId : ((UserIdentity)pageController.CurrentUserIdentity).UserId, "PI.ID_USER_REQUESTER", ComparisonOperators.Equal));
                // Requests are limited to those started by the effective user. A partial
                // delegation further restricts them to the delegator's requester processes, and
                // "-1" stands in for an empty list so the IN clause still has a value.
                if (pageController.IsDelegationMode && !((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsFullyDelegated) {
                    dstDataPortailViewCondition.Add(new FilterCriteria("ID_PROCESS_DELEGATION", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequester.Keys) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                }

                //--ID_PROCESS_INST ?
                if (!string.IsNullOrEmpty(strID_PROCESS_INST)) objDatabaseFilterCriteria.Add(new FilterCriteria("ID_PROCESS_INST", strID_PROCESS_INST, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));

                //--Name
                if (blnProcessHasActionLimit) objDatabaseFilterCriteria.Add(new FilterCriteria("NAME", strFILTER_PROCESS, "P.NAME", ComparisonOperators.Equal));

                //--version
                if (!string.IsNullOrEmpty(strFILTER_PROCESS_VERSION) && strFILTER_PROCESS_VERSION != "ALL")
                {
                    // "ALL" or empty means every version. Any other value must be an integer,
                    // otherwise Convert.ToInt32 throws.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("VERSION", Convert.ToInt32(strFILTER_PROCESS_VERSION), "P.VERSION", ComparisonOperators.Equal));
                }

                //--ID_STATE ?
                if (!string.IsNullOrEmpty(strID_STATE))
                {
                    // "allExceptClosedAborted" becomes a substate NotEqual "aborted" criterion
                    // instead of a state match. Any other value matches ID_STATE exactly, and a
                    // substate taken from "X.Y" is added just below.
                    objDatabaseFilterCriteria.Add(strID_STATE.Equals("allExceptClosedAborted") ? new FilterCriteria("ID_SUBSTATE", "aborted", "PI.ID_SUBSTATE", ComparisonOperators.NotEqual) : new FilterCriteria("ID_STATE", strID_STATE, "PI.ID_STATE", ComparisonOperators.Equal));
                }

                //--ID_SUBSTATE ?
                if (!string.IsNullOrEmpty(strID_SUBSTATE))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("ID_SUBSTATE", strID_SUBSTATE, "PI.ID_SUBSTATE", ComparisonOperators.Equal));
                }

                //--ID_PROCESS 
                if (lngID_CATEGORY != -1)
                {
                    // A category restricts the process ids to those of the category. "-1" keeps
                    // the IN list non-empty when the category has none.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("ID_PROCESS", lisProcessIdList.Count > 0 ? string.Join(",", lisProcessIdList.ConvertAll(Convert.ToString).ToArray()) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                }

                //--TEST ? 
                if (pageController.IsDelegationMode)
                {
                    // Delegated sessions always see only non-test instances. Otherwise TEST "Y" or
                    // "N" filters, and any other value shows both kinds.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                }
                else if (strTEST.Equals("Y"))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                }
                else if (strTEST.Equals("N"))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                }

                //--PERIOD ?
                if (dtmDATE_FROM_UTC != dtmDATE_FROM && dtmDATE_TO_UTC != dtmDATE_TO)
                {
                    // Both bounds give Between, only a start gives GreaterThanOrEqual, and only an
                    // end gives LessThan. LessThan pairs with the next-midnight upper bound built
                    // above. strDATE has already passed IsColumnName before being appended to
                    // "PI.".
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, new object[] { dtmDATE_FROM_UTC, dtmDATE_TO_UTC }, "PI." + strDATE, ComparisonOperators.Bewteen));
                }
                else if (dtmDATE_FROM_UTC != dtmDATE_FROM)
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, dtmDATE_FROM_UTC, "PI." + strDATE, ComparisonOperators.GreaterThanOrEqual));
                }
                else if (dtmDATE_TO_UTC != dtmDATE_TO)
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, dtmDATE_TO_UTC, "PI." + strDATE, ComparisonOperators.LessThan));
                }

                // The count runs first. The list is fetched only when rows exist and the count is
                // within PortalMaxListSize, where 0 means unlimited. Page and page size become -1
                // in advanced mode without grid paging, so the whole result goes to the client
                // grid.
                if (string.IsNullOrEmpty(strSORTBYDATATYPE)) {
                    try {
                        // Example: page 3 in standard mode requests page 3 with PortalListPageSize
                        // rows. Advanced mode without paging passes -1 and -1.
                        lngCount = objAdvancedSearchesManager.GetRequestListCount(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters);

                        if (lngCount > 0) {
                            if (pageController.PortalMaxListSize == 0 || (lngCount <= pageController.PortalMaxListSize)) {
                                dstManageRequestList = objAdvancedSearchesManager.GetRequestList(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY, strORDER, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? lngAbsolutePage : -1, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? pageController.PortalListPageSize : -1);
                            }
                        }
                    } catch (Exception ex) {
                        // Disposes the datasets loaded so far, writes the error into the page that
                        // has already started, and stops.
                        if(dstProcessDataList != null)
                            dstProcessDataList.Dispose();
                        if(dstManageRequestList != null)
                            dstManageRequestList.Dispose();

                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }
                } else {
                    // This sort-by-data variant also passes SORTBY to the count call, and passes
                    // the data type to the list call.
                    try {
                        // probleme d'ignorance des criteria sur les dates
                        lngCount = objAdvancedSearchesManager.GetRequestListCount(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY);

                        if (lngCount > 0) {
                            if (pageController.PortalMaxListSize == 0 || (lngCount <= pageController.PortalMaxListSize)) {
                                dstManageRequestList = objAdvancedSearchesManager.GetRequestList(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY, strORDER, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? lngAbsolutePage : -1, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? pageController.PortalListPageSize : -1, strSORTBYDATATYPE);
                            }
                        }
                    } catch (Exception ex) {
                        if(dstProcessDataList != null)
                            dstProcessDataList.Dispose();
                        if(dstManageRequestList != null)
                            dstManageRequestList.Dispose();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }
                }

            } else {
                /*--------------------------------------------------------------------------
                    QUERY FOR ACTIONS
                 --------------------------------------------------------------------------*/
                //--ID_USER
                dstDataPortailViewCondition.Add(new FilterCriteria("ID_USER_ASSIGNEE", pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).UserId : ((UserIdentity)pageController.CurrentUserIdentity).UserId, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal));

                // In delegation, actions are further limited by a participants sub-query built
                // from both identities and by the delegator's processes, with "-1" covering an
                // empty list. ID_DIRECTORY below ties the assignee to the effective user's
                // directory.
                if (pageController.IsDelegationMode)
                {
                    string strParticipantsSubQuery = objAdvancedSearchesManager.GetUserParticipantsSqlQuery(true, pageController.CurrentUserIdentity, pageController.DelegatedUserIdentity);
                    dstDataPortailViewCondition.Add(new FilterCriteria("ID_PARTICIPANT", strParticipantsSubQuery, ComparisonOperators.SubQuery));
                    dstDataPortailViewCondition.Add(new FilterCriteria("ID_PROCESS_DELEGATION", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).Processes.Count > 0 ? StringsHelper.Join(",", ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).Processes.Keys) : "-1", "AI.ID_PROCESS", ComparisonOperators.In));
                }
                dstDataPortailViewCondition.Add(new FilterCriteria("ID_DIRECTORY", pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).DirectoryId : ((UserIdentity)pageController.CurrentUserIdentity).DirectoryId, "ID_DIRECTORY", ComparisonOperators.Equal));

                //--ID_PROCESS_INST ?
                if (!string.IsNullOrEmpty(strID_PROCESS_INST)) objDatabaseFilterCriteria.Add(new FilterCriteria("ID_PROCESS_INST", strID_PROCESS_INST, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));

                //--Name
                if (blnProcessHasActionLimit) objDatabaseFilterCriteria.Add(new FilterCriteria("NAME", strFILTER_PROCESS, "P.NAME", ComparisonOperators.Equal));

                //--version
                if (!string.IsNullOrEmpty(strFILTER_PROCESS_VERSION) && strFILTER_PROCESS_VERSION != "ALL")
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("VERSION", Convert.ToInt32(strFILTER_PROCESS_VERSION), "P.VERSION", ComparisonOperators.Equal));
                }

                //--DESCRIPTION ?
                if (!string.IsNullOrEmpty(strFILTER_PROCESS_ACTION) && strFILTER_PROCESS_ACTION != "ALL")
                {
                    // Only possible for TYPE "2", since the value is null otherwise; "ALL" turns
                    // the filter off.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("ACTIVITY_NAME", strFILTER_PROCESS_ACTION, "A.NAME", ComparisonOperators.Equal));
                }

                //--ID_PROCESS 
                if (lngID_CATEGORY != -1)
                {
                    // Same category rule as for requests, applied to the AI alias.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("ID_PROCESS", lisProcessIdList.Count > 0 ? string.Join(",", lisProcessIdList.ConvertAll(Convert.ToString).ToArray()) : "-1", "AI.ID_PROCESS", ComparisonOperators.In));
                }

                //--TEST ? 
                if (pageController.IsDelegationMode)
                {
                    // Same test-instance rule as for requests; a delegated session is always
                    // limited to non-test instances.
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                }
                else if (strTEST.Equals("Y"))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                }
                else if (strTEST.Equals("N"))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                }

                //--PERIOD ?
                if (dtmDATE_FROM_UTC != dtmDATE_FROM && dtmDATE_TO_UTC != dtmDATE_TO)
                {
                    // Same date-bound rules as for requests, applied to the AI columns.
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, new object[] { dtmDATE_FROM_UTC, dtmDATE_TO_UTC }, "AI." + strDATE, ComparisonOperators.Bewteen));
                }
                else if (dtmDATE_FROM_UTC != dtmDATE_FROM)
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, dtmDATE_FROM_UTC, "AI." + strDATE, ComparisonOperators.GreaterThanOrEqual));
                }
                else if (dtmDATE_TO_UTC != dtmDATE_TO)
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria(strDATE, dtmDATE_TO_UTC, "AI." + strDATE, ComparisonOperators.LessThan));
                }

                //--ID_STATE ?
                if (!string.IsNullOrEmpty(strID_STATE))
                {
                    objDatabaseFilterCriteria.Add(strID_STATE.Equals("allExceptClosedAborted") ? new FilterCriteria("ID_SUBSTATE", "aborted", "AI.ID_SUBSTATE", ComparisonOperators.NotEqual) : new FilterCriteria("ID_STATE", strID_STATE, "AI.ID_STATE", ComparisonOperators.Equal));
                }

                //--ID_SUBSTATE ?
                if (!string.IsNullOrEmpty(strID_SUBSTATE))
                {
                    objDatabaseFilterCriteria.Add(new FilterCriteria("ID_SUBSTATE", strID_SUBSTATE, "AI.ID_SUBSTATE", ComparisonOperators.Equal));
                }

                if (string.IsNullOrEmpty(strSORTBYDATATYPE))
                {
                    try
                    {
                        // PortalDisplayAssignedTeamAction is given to both the count and the list
                        // calls, so both work on the same set of actions.
                        lngCount = objAdvancedSearchesManager.GetActionListCount(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, pageController.PortalDisplayAssignedTeamAction);

                        if (lngCount > 0)
                        {
                            if (pageController.PortalMaxListSize == 0 || (lngCount <= pageController.PortalMaxListSize))
                            {
                                dstManageRequestList = objAdvancedSearchesManager.GetActionList(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY, strORDER, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? lngAbsolutePage : -1, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? pageController.PortalListPageSize : -1, pageController.PortalDisplayAssignedTeamAction);
                            }
                        }
                    }
                    catch (Exception ex) {
                        if(dstProcessDataList != null)
                            dstProcessDataList.Dispose();
                        if(dstManageRequestList != null)
                            dstManageRequestList.Dispose();

                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        lngCount = objAdvancedSearchesManager.GetActionListCount(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY, pageController.PortalDisplayAssignedTeamAction);

                        if (lngCount > 0)
                        {
                            if (pageController.PortalMaxListSize == 0 || (lngCount <= pageController.PortalMaxListSize))
                            {
                                dstManageRequestList = objAdvancedSearchesManager.GetActionList(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, strSORTBY, strORDER, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? lngAbsolutePage : -1, (!blnAdvancedMode || (blnAdvancedMode && blnEnableAdvancedGridPaging)) ? pageController.PortalListPageSize : -1, strSORTBYDATATYPE, pageController.PortalDisplayAssignedTeamAction);
                            }
                        }
                    }
                    catch (Exception ex) {
                        if(dstProcessDataList != null)
                            dstProcessDataList.Dispose();
                        if(dstManageRequestList != null)
                            dstManageRequestList.Dispose();

                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        return;
                    }
                }

                // Quick-approval data is fetched only in advanced quick-approval mode when the
                // list itself was loaded. It is skipped inside an embed with an applied saved
                // view, and never fetched for state "closed".
                if (lngCount > 0 && (pageController.PortalMaxListSize == 0 || (lngCount <= pageController.PortalMaxListSize)) && blnAdvancedMode && blnQuickApprovalMode)
                {
                    if ((!blnIsPortalViewApplied && blnEmbedMode) || !blnEmbedMode)
                    {
                        if (strID_STATE != "closed")
                        {
                            // All user criteria except ID_STATE are copied, so the approval list
                            // is not limited to one state. The flags tell GetQuickApprovalList
                            // whether a process name or version criterion exists and whether a
                            // TEST criterion exists.
                            for (int i1 = 0; i1 < objDatabaseFilterCriteria.Count; i1++)
                            {
                                if (objDatabaseFilterCriteria[i1].Name != "ID_STATE")
                                {
                                    archiveDataFilterCriteriaCollection.Add(objDatabaseFilterCriteria[i1]);
                                }
                            }
                            dstQuickApprovalList = objAdvancedSearchesManager.GetQuickApprovalList((pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).UserId : ((UserIdentity)pageController.CurrentUserIdentity).UserId), (pageController.IsDelegationMode ? ((UserIdentity)pageController.DelegatedUserIdentity).DirectoryId : ((UserIdentity)pageController.CurrentUserIdentity).DirectoryId), archiveDataFilterCriteriaCollection, archiveDataFilterCriteriaCollection.Contains("NAME") || archiveDataFilterCriteriaCollection.Contains("VERSION"), archiveDataFilterCriteriaCollection.Contains("TEST"));
                        }
                    }
                }

            }

            // The page count comes from the total row count. It feeds the standard paging control
            // and the advanced paging label.
            lngPageCount = pageController.CountPages(lngCount);
            // FORM_PROCESS is posted by editProc, editActivity and runActivity. Its QUERY and id
            // fields start empty and are filled by those scripts.
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", string.Empty);
            pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
            pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
            pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
            if (pageController.PortalActivityOnCompleteRedirectToView && lngCurrentNumView > 0 && !blnPopupMode)
            {
                pageController.RegisterHiddenField("BACKURL_SUBMIT", string.Empty);
            }
            pageController.Write("</form>");

            // FORM_REDIRECT posts into a named frame for refreshFilter, which fills
            // ID_USER_DELEGATOR before submitting.
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">", false);
            pageController.RegisterHiddenField("QUERY", "ADVANCED_SEARCH_FORM");
            pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
            pageController.RegisterHiddenField("FILTER_PROCESS", strFILTER_PROCESS);
            pageController.RegisterHiddenField("TYPE", strTYPE);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", "");
            // affiche le bureau de l'utilisateur délégué dans la portion supervision quand on est en délégation. KO avant pour les utilisateurs quand on est connecté en admin.
            if (pageController.IsDelegationMode) {
                pageController.RegisterHiddenField("USER_NAME_DELEGATOR", ((UserIdentity)pageController.DelegatedUserIdentity).Username);
            }
            pageController.Write("</form>");

            // FORM_DOWNLOAD targets the hidden secured-download frame by default; downloadFile
            // sets the target on each call.
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
            pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
            pageController.RegisterHiddenField("ID_DATASET", string.Empty);
            pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
            pageController.RegisterHiddenField("NO_CHARSET", "Y");
            pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
            pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
            pageController.RegisterHiddenField("ATTACHMENT", "N");
            pageController.Write("</form>");

            // dtbList stays null when no list was loaded, which happens with zero rows or a count
            // over the size limit.
            if (dstManageRequestList != null)
            {
                dtbList = dstManageRequestList.Tables["List"];
            }

            // With exactly one hit and auto-redirect enabled, the page only writes a script that
            // opens that request or action, then stops. The ids come from the single row of the
            // "List" table loaded above.
            if (lngCount == 1 && pageController.PortalEnableSearchResultAutoRedirect) {
                pageController.Write("<script type=\"text/javascript\">");
                if (strTYPE == "1") {
                    pageController.Write("editProc(" + dtbList.Rows[0]["ID_PROCESS_INST"] + ");");
                } else {
                    pageController.Write("editActivity(" + dtbList.Rows[0]["ID_PROCESS_INST"] + ", " + dtbList.Rows[0]["ID_ACTIVITY_INST"] + ");");
                }
                pageController.Write("</script>");
                return;
            }
            else
            {
                //---------------------------------
                // Prepare view data
                //---------------------------------

                GridData dataAdvancedGridView = new GridData(lngCurrentNumView);
                // type view default = current user
                dataAdvancedGridView.SetIsCreatedByCurrentUser(lngCurrentViewUserId, pageController.CurrentUserIdentity.UserId);

                // view data, it could be default view or user view
                DataSet dstViewInformation = null;
                // A saved view is looked up with the signed-in user's roles and participants. Any
                // failure is reported as unauthorized access and ends the response.
                if (lngCurrentNumView > 0)
                {
                    try
                    {
                        dstViewInformation = objViewsListManager.GetViewInformation(lngCurrentViewUserId, lngCurrentNumView, pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.IsAdministrator, pageController.CurrentUserIdentity.IsProcessFolderManager, pageController.CurrentUserIdentity.IsProcessSupervisor, pageController.CurrentUserIdentity.Participants);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                        pageController.Response.End();
                        return;
                    }
                }


                //---------------------------------
                // Prepare search form
                //---------------------------------
                if (dstViewInformation != null && dstViewInformation.Tables["USERS_VIEWS"].Rows.Count > 0)
                {
                    // Only the first USERS_VIEWS row is used. Only the view's owner may replace
                    // the saved view, and only the owner gets its current sharing participants
                    // loaded.
                    DataRow drViewInformation = dstViewInformation.Tables["USERS_VIEWS"].Rows[0];
                    ((EmptyView)dataAdvancedGridView.View).Name = drViewInformation["DESCRIPTION"].ToString();
                    ((EmptyView)dataAdvancedGridView.View).IsShowOnPortal = (drViewInformation["PORTAL"].ToString().ToUpper() == "Y");
                    bool blnIsShared = (drViewInformation["SHARED"].ToString().ToUpper() == "Y");
                    ((EmptyView)dataAdvancedGridView.View).IsShared = blnIsShared;
                    ((EmptyView)dataAdvancedGridView.View).IsCurrentUserAllowToReplaceSave = (((UserIdentity)pageController.CurrentUserIdentity).UserId == lngCurrentViewUserId);
                    if (((EmptyView)dataAdvancedGridView.View).IsCurrentUserAllowToReplaceSave == true)
                    {
                        foreach (DataRow drMapto in dstViewInformation.Tables["USERS_VIEWS_MAPTO"].Rows)
                        {
                            ((EmptyView)dataAdvancedGridView.View).ParticipantsOfSharing.Add(int.Parse(drMapto["ID_PARTICIPANT"].ToString()));
                        }
                    }
                }
                ((EmptyView)dataAdvancedGridView.View).ParticipantsAvailable = objViewsListManager.GetParticipantsAvailableForSharing(lngProcessId, objManageInstancesManager);

                // FORM_FILTER echoes every search parameter, so sorting, paging, refining and
                // QuickView refreshes repost the same search.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "ADVANCED_SEARCH_LIST");
                pageController.RegisterHiddenField("TYPE", strTYPE);
                pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
                pageController.RegisterHiddenField("SORTBY", strSORTBY);
                pageController.RegisterHiddenField("ORDER", strORDER);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", lngAbsolutePage);
                pageController.RegisterHiddenField("FILTER_PROCESS", strFILTER_PROCESS);
                pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", strFILTER_PROCESS_VERSION);
                pageController.RegisterHiddenField("FILTER_PROCESS_ACTION", strFILTER_PROCESS_ACTION);
                // The raw ID_STATE is echoed, since the local value was split at its dot, so the
                // next request splits "X.Y" again.
                pageController.RegisterHiddenField("ID_STATE", pageController.GetHttpParameter("ID_STATE", string.Empty));
                pageController.RegisterHiddenField("ID_CATEGORY", lngID_CATEGORY);
                pageController.RegisterHiddenField("ID_PROCESS_INST", strID_PROCESS_INST);
                pageController.RegisterHiddenField("DATE", strDATE);
                // PERIOD is re-read from the request because the local value lost its first two
                // characters above.
                pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", string.Empty));
                // The display fields get short-date text in the server culture beside the ISO
                // values, and the ISO values take precedence on the next request.
                if (!string.IsNullOrEmpty(strDATE_FROM_ISO)) pageController.RegisterHiddenField("DATE_FROM", DateTime.Parse(strDATE_FROM_ISO).ToShortDateString());
                if (!string.IsNullOrEmpty(strDATE_TO_ISO)) pageController.RegisterHiddenField("DATE_TO", DateTime.Parse(strDATE_TO_ISO).ToShortDateString());
                pageController.RegisterHiddenField("DATE_FROM_ISO", strDATE_FROM_ISO);
                pageController.RegisterHiddenField("DATE_TO_ISO", strDATE_TO_ISO);
                pageController.RegisterHiddenField("TEST", strTEST);
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
                pageController.RegisterHiddenField("NEWPROCESS", "FALSE");
                pageController.RegisterHiddenField("SORTBYDATATYPE", strSORTBYDATATYPE);
                pageController.RegisterHiddenField("NBRECORD", string.Empty);
                // Grid flags are echoed as 'Y'/'N' to match the == "Y" checks at the top.
                // EMBED_MODE and POPUP_MODE are echoed as booleans for Convert.ToBoolean.
                pageController.RegisterHiddenField("ADVANCED_GRID_MODE", blnAdvancedMode ? 'Y' : 'N');
                pageController.RegisterHiddenField("ADVANCED_GRID_PAGING", blnEnableAdvancedGridPaging ? 'Y' : 'N');
                pageController.RegisterHiddenField("EMBED_MODE", blnEmbedMode);
                pageController.RegisterHiddenField("POPUP_MODE", blnPopupMode);
                pageController.RegisterHiddenField("QMA_MODE", blnQuickApprovalMode ? "Y" : "N");
                pageController.RegisterHiddenField("HIDE_ACTION_PREFIX", blnNavigatorModeCommentsEnter ? "Y" : "N");

                try
                {
                    // A grid state with custom columns is rejected when the portal switch
                    // disallows them. The page then ends with a security message before GRID_STATE
                    // is echoed.
                    AdvancedViewHelper.IsCustomColumnsAllowedOrThrowException(strGridState, pageController.PortalReportEnableCustomColumns);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ReportingErrorCustomColumnsDisabled"));
                    pageController.Response.End();
                    return;
                }
                pageController.RegisterHiddenField("GRID_STATE", strGridState);
                // The refine form's criterion-line fields are passed through unchanged, while
                // NB_CRITERIA_LINE restarts at 0.
                pageController.RegisterHiddenField("NB_CRITERIA_LINE", 0);
                pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
                pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", string.Empty));
                pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", string.Empty));
                pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", string.Empty));
                pageController.RegisterHiddenField("CURRENT_NUM_VIEW", lngCurrentNumView);
                pageController.RegisterHiddenField("CURRENT_VIEW_USER_ID", lngCurrentViewUserId);
                pageController.RegisterHiddenField("CURRENT_USER_ID", pageController.CurrentUserIdentity.UserId);
                
                pageController.Write("</form>");

                if (pageController.PortalQuickViewEnabled) {
                    // These hidden fields are shared by the QuickView scripts. They hold the
                    // current section and item, the refresh flag read on close, and the edit-mode
                    // flag set by startAction and abortAction.
                    pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
                    pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
                    pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
                    pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                    pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
                }

                //---------------------------------
                // Display search results
                //---------------------------------
                if (lngCount == 0) {
                    // With no results, only the counter and the menu links are shown. Execution
                    // then continues to the grid-data section, which writes its configuration
                    // script with no rows.
                    pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Counter\"><span class=\"Label CounterLabel\">" + ((strTYPE == "1") ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngCount) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngCount)) + "</span></td>");
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<td class=\"LinksMenu\"><span class=\"Label\">", false);
                        if (blnShowSupervisorMode)
                        {
                            // The supervisor link reposts FORM_FILTER as MANAGE_INSTANCE_LIST. For
                            // actions it sorts by ID_PROCESS_INST, for requests it clears the
                            // sort, and in advanced mode it also carries the current grid state as
                            // JSON.
                            pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_FILTER').SORTBY.value='" + ((strTYPE == "2") ? "ID_PROCESS_INST" : string.Empty) + "';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';", false);
                            if (blnAdvancedMode)
                                pageController.Write("document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());", false);
                            pageController.Write("document.getElementById('FORM_FILTER').submit();}\" >" + pageController.GetLabel("PortalPagesListHeaderSearchSupervisorMode") + "</a>", false);
                        }
                        pageController.Write("<a class=\"Link\" href=\"javascript:refineSearchDialog();\" >" + pageController.GetLabel("PortalPagesListHeaderRefineSearch") + "</a>");
                        pageController.Write(AdvancedViewHelper.BuildMenuLinks(pageController, blnAdvancedMode, false, false));
                        pageController.Write(AdvancedViewHelper.BuildViewChoiceCheckboxes(pageController, blnAdvancedMode));
                        pageController.Write("</span>", false);
                        pageController.Write("</td>");
                    }

                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    
                }
                else {
                    // Menu en haut 
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                        // Over the limit no list was fetched. The page shows the count, a refine
                        // link and the limit message, then returns without the table or any grid
                        // data.
                        if (pageController.PortalMaxListSize != 0 && (lngCount > pageController.PortalMaxListSize))
                        {
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"Counter\"><span class=\"Label CounterLabel\">" + ((strTYPE == "1") ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngCount) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngCount)) + "</span></td>");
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
                            pageController.Write((strTYPE == "1") ? pageController.GetCountedLabel("PortalPagesListRequestsFoundExceedsLimitMessage", pageController.PortalMaxListSize) : pageController.GetCountedLabel("PortalPagesListActionsFoundExceedsLimitMessage", pageController.PortalMaxListSize));
                            pageController.Write("</span>", false);
                            pageController.Write("</td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                            return;
                        }
                        else
                        {
                            // The drill-down counter and back-to-chart cells start hidden next to
                            // the normal counter and menu.
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td id=\"AdvancedViewLinksMenuCounter\" class=\"Counter\"><span class=\"Label CounterLabel\">" + ((strTYPE == "1") ? pageController.GetCountedLabel("PortalPagesListRequestsFound", lngCount) : pageController.GetCountedLabel("PortalPagesListActionsFound", lngCount)) + "</span></td>");
                            pageController.Write("<td id=\"LinksMenuDrilldownCounter\" style=\"display:none; padding-left:0; white-space:nowrap;\"><span id=\"LinksMenuDrilldownCounterInd\"></span>");
                            pageController.Write("<span id=\"LinksMenuDrilldownCounterText\" class=\"Label " + (strTYPE == "1" ? "LinksMenuDrilldownCounterTextRequest" : "LinksMenuDrilldownCounterTextAction") + "\"></span></td>");
                            pageController.Write("<td id=\"AdvancedViewLinksMenu\" class=\"LinksMenu\" style=\"width:100%\">", false);
                            pageController.Write("<span class=\"Label\">", false);
                            if (blnShowSupervisorMode)
                            {
                                pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='MANAGE_INSTANCE_LIST';document.getElementById('FORM_FILTER').SORTBY.value='" + ((strTYPE == "2") ? "ID_PROCESS_INST" : string.Empty) + "';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';", false);
                                if (blnAdvancedMode)
                                    pageController.Write("document.getElementById('FORM_FILTER').GRID_STATE.value=JSON.stringify(getGridState());", false);
                                pageController.Write("document.getElementById('FORM_FILTER').submit();}\" >" + pageController.GetLabel("PortalPagesListHeaderSearchSupervisorMode") + "</a>", false);
                            }
                            pageController.Write("<a class=\"Link\" href=\"javascript:refineSearchDialog();\" >" + pageController.GetLabel("PortalPagesListHeaderRefineSearch") + "</a>", false);
                            pageController.Write(AdvancedViewHelper.BuildMenuLinks(pageController, blnAdvancedMode, true, true));
                            pageController.Write(AdvancedViewHelper.BuildViewChoiceCheckboxes(pageController, blnAdvancedMode));
                            pageController.Write("</span>", false);
                            pageController.Write("</td>");
                            pageController.Write("<td id=\"LinksMenuDrilldown\" class=\"LinksMenu\" style=\"width:100%; display:none;\">", false);
                            pageController.Write("<span class=\"Label\"><a class=\"Link\" href=\"javascript:goBackToChartFromDrillDown()\">" + pageController.GetLabel("ReportingChartBackToChart") + "</a></span>");
                            pageController.Write("<input type=\"hidden\" id=\"ChartDrilldownFilterColumns\" value=\"\"/>");
                            pageController.Write("</td>");
                            // Standard mode shows server paging only when there are at least two
                            // pages. Advanced mode shows its own page input only when grid paging
                            // is enabled.
                            if(!blnAdvancedMode) {
                                if (lngPageCount < 2)
                                {
                                    pageController.Write("<td class=\"Paging\">&nbsp;</td>");
                                }
                                else
                                {
                                    pageController.Paging("ADVANCED_SEARCH_LIST", lngAbsolutePage, lngPageCount, "FORM_FILTER");
                                }
                            } else if(blnEnableAdvancedGridPaging) {
                                pageController.Write("<td class=\"AdvancedGridPaging\">");
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingHeaderLabel") + "</span>");
                                pageController.Write(String.Format(@"<input class=""CurrentPage"" type=""text"" id=""PAGING_CURRENT_PAGE"" maxlength=""6""title=""{0}"" value=""{1}"" onchange=""javascript:advancedGrid.gotoPage(this.value);"">", pageController.GetLabel("ReportingPagingGoToPageTooltip"), lngAbsolutePage));
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingRangeLabel") + "</span>");
                                pageController.Write(String.Format(@"<span class=""Label"" id=""PAGING_LAST_PAGE"">{0}</span>", lngPageCount));
                                pageController.Write(@"<a class=""PreviousPage"" title=""" + pageController.GetLabel("ReportingPagingPreviousPageTooltip") + @""" href=""javascript:advancedGrid.gotoPreviousPage();""><img src=""" + pageController.ImagesFolderPath + @"cal_minus.gif""></a>");
                                pageController.Write(@"<a class=""NextPage"" title=""" + pageController.GetLabel("ReportingPagingNextPageTooltip") + @""" href=""javascript:advancedGrid.gotoNextPage();""><img src=""" + pageController.ImagesFolderPath + @"cal_plus.gif""></a>");
                                pageController.Write("</td>");
                            }
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }
                    }
                    else
                    {
                        // Embedded pages over the limit show only the limit message before
                        // returning.
                        if (pageController.PortalMaxListSize != 0 && (lngCount > pageController.PortalMaxListSize))
                        {
                            pageController.Write("<span class=\"Label CounterLabel\">", false);
                            pageController.Write((strTYPE == "1") ? pageController.GetCountedLabel("PortalPagesListRequestsFoundExceedsLimitMessage", pageController.PortalMaxListSize) : pageController.GetCountedLabel("PortalPagesListActionsFoundExceedsLimitMessage", pageController.PortalMaxListSize));
                            pageController.Write("</span>", false);
                            return;
                        }
                        
                        pageController.Write("<div id=\"LinksMenuDrilldown\" class=\"LinksMenu LinksMenuDrilldownEmbed\" style=\"display:none;\">", false);
                        pageController.Write("<span class=\"Label\"><a class=\"Link\" href=\"javascript:goBackToChartFromDrillDown()\">" + pageController.GetLabel("ReportingChartBackToChart") + "</a></span>");
                        pageController.Write("<input type=\"hidden\" id=\"ChartDrilldownFilterColumns\" value=\"\"/>");
                        pageController.Write("</div>");
                        if (blnAdvancedMode & blnEnableAdvancedGridPaging) {
                            pageController.Write("<table class=\"ListHeader AdvancedGridPagingEmbed\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                            pageController.Write("<tr class=\"Row\">");
                            pageController.Write("<td class=\"AdvancedGridPaging\">");
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingHeaderLabel") + "</span>");
                            pageController.Write(String.Format(@"<input class=""CurrentPage"" type=""text"" id=""PAGING_CURRENT_PAGE"" maxlength=""6""title=""{0}"" value=""{1}"" onchange=""javascript:advancedGrid.gotoPage(this.value);"">", pageController.GetLabel("ReportingPagingGoToPageTooltip"), lngAbsolutePage));
                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ReportingPagingRangeLabel") + "</span>");
                            pageController.Write(String.Format(@"<span class=""Label"" id=""PAGING_LAST_PAGE"">{0}</span>", lngPageCount));
                            pageController.Write(@"<a class=""PreviousPage"" title=""" + pageController.GetLabel("ReportingPagingPreviousPageTooltip") + @""" href=""javascript:advancedGrid.gotoPreviousPage();""><img src=""" + pageController.ImagesFolderPath + @"cal_minus.gif""></a>");
                            pageController.Write(@"<a class=""NextPage"" title=""" + pageController.GetLabel("ReportingPagingNextPageTooltip") + @""" href=""javascript:advancedGrid.gotoNextPage();""><img src=""" + pageController.ImagesFolderPath + @"cal_plus.gif""></a>");
                            pageController.Write("</td>");
                            pageController.Write("</tr>");
                            pageController.Write("</table>");
                        }
                    }


                    // Liste des résultats
                    if (blnProcessHasActionLimit) {
                        // With a process filter, the time-limit column appears only if some loaded
                        // row has a DATE_LIMIT. Without a filter it is always shown.
                        blnHasDateLimit = dtbList.Select("DATE_LIMIT IS NOT NULL").Length != 0;
                    } else {
                        blnHasDateLimit = true; // in case of alert
                    }

                    // The id is HTML-encoded because it can contain a process name, and the table
                    // starts hidden until dragtable has run.
                    pageController.Write("<table id=\"" + pageController.Server.HtmlEncode(strObjectCounterView) + "\" class=\"ListBody draggable\" summary=\"" + strViewColState + "\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"display:none;\">");
                    pageController.Write("<tr class=\"Row\">");
                    // Header order must match the cell order in the row loop below. The order is
                    // request number, then process unless one process is filtered, then requester
                    // and action for actions. Requests get a description when code names are shown
                    // and no process is filtered. Open date, time limit when blnHasDateLimit, and
                    // close date unless the state is "open" come last.
                    if (strTYPE == "1") {
                        if (!blnProcessHasActionLimit) {
                            pageController.ShowListColHeader("PI.ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            if (pageController.PortalDisplayCodeNames) {
                                pageController.ShowListColHeader("P.NAME", pageController.GetLabel("PortalPagesListColHeaderProcess"), "250px", strORDER, strSORTBY, "Text", "move");
                                pageController.ShowListColHeader("P.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderDescription"), "250px", strORDER, strSORTBY, "Text", "move");
                            } else {
                                pageController.ShowListColHeader("P.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderProcess"), "250px", strORDER, strSORTBY, "Text", "move");
                            }
                            if (!strID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("PI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnHasDateLimit) {
                                    pageController.ShowListColHeader("PI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                                pageController.ShowListColHeader("PI.DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }else{
                                pageController.ShowListColHeader("PI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderLaunched"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnHasDateLimit) {
                                    pageController.ShowListColHeader("PI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                            }
                        }else{
                            pageController.ShowListColHeader("PI.ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader("PI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                            if (blnHasDateLimit) {
                                pageController.ShowListColHeader("PI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                            if (!strID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("PI.DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                        }
                    } else {
                        if (!blnProcessHasActionLimit) {
                            pageController.ShowListColHeader("PI.ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "P.NAME" : "P.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderProcess"), "250px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", "U.FIRSTNAME", "U.LASTNAME"), pageController.GetLabel("PortalPagesListColHeaderRequester"), "150px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "AI.NAME" : "AI.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderAction"), "300px", strORDER, strSORTBY, "Text", "move");

                            if (!strID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("AI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderLaunched"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnHasDateLimit) {
                                    pageController.ShowListColHeader("AI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                                pageController.ShowListColHeader("AI.DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }else{
                                pageController.ShowListColHeader("AI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                                if (blnHasDateLimit) {
                                    pageController.ShowListColHeader("AI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                                }
                            }
                        }else{
                            pageController.ShowListColHeader("PI.ID_PROCESS_INST", pageController.GetLabel("PortalPagesListColHeaderRequestNo"), "80px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.GetLabel("FullNameOrderPattern", "U.FIRSTNAME", "U.LASTNAME"), pageController.GetLabel("PortalPagesListColHeaderRequester"), "150px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "AI.NAME" : "AI.DESCRIPTION", pageController.GetLabel("PortalPagesListColHeaderAction"), "300px", strORDER, strSORTBY, "Text", "move");
                            pageController.ShowListColHeader("AI.DATE_OPEN", pageController.GetLabel("PortalPagesListColHeaderCreationDate"), "125px", strORDER, strSORTBY, "Date", "move");
                            if (blnHasDateLimit) {
                                pageController.ShowListColHeader("AI.DATE_LIMIT", pageController.GetLabel("PortalPagesListColHeaderTimeLimit"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                            if (!strID_STATE.Equals("open")) {
                                pageController.ShowListColHeader("AI.DATE_CLOSE", pageController.GetLabel("PortalPagesListColHeaderClose_f"), "125px", strORDER, strSORTBY, "Date", "move");
                            }
                        }
                    }

                    if (blnProcessHasActionLimit || blnMustDisplayCommonData) {
                        // Loops over a copy of the keys because the loop writes each found row
                        // index back into dictKeys. Names not found in the sorted definitions keep
                        // -1 and get no header.
                        foreach (string strKey in new List<string>(dictKeys.Keys)) {
                            rowIndex = dvwDataArchive.Find(strKey);
                            if (rowIndex != -1) {
                                dictKeys[strKey] = rowIndex;
                                string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[rowIndex], "NAME");
                                string dataDescription = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[rowIndex], "DESCRIPTION", string.Empty);
                                strDataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[rowIndex], "ID_DATATYPE");
                                var dataSize = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dvwDataArchive[rowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                pageController.ShowListColHeaderData(dataName, strDataType, dataDescription, dataSize.ToString(), strORDER, strSORTBY, "move");
                                if (pageController.PortalQuickViewEnabled && strDataType == "FILE") {
                                    // FILE data columns get their own QV_DATA_<name> colorbox
                                    // binding. It is collected in strQV and written after the
                                    // table.
                                    strQV = strQV + "$(\"a[rel='QV_DATA_" + dataName + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(dataDescription + pageController.GetLabel("QuickViewDataCurrent")) + "'});\n";

                                    if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER") {
                                        strQV = strQV + "$(\"a[rel='QV_DATA_" + dataName + "']\").mouseenter(function(){ $(this).click(); });\n";
                                    }
                                }
                            }
                        }
                    }
                    // This trailing empty column is matched by the blank cell that ends every row.
                    pageController.ShowListColHeader("EMPTY", "&nbsp;", string.Empty, null, null, "Text", "move");
                    pageController.Write("</tr>");

                    // récupérer informations sur les données
                    if (blnProcessHasActionLimit || blnMustDisplayCommonData) {
                        try {
                            Selnotec.Workflow.Processes.Runtime.Helper objDataHelper = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                            // Distinct data names are quoted and joined for the value query, so
                            // names A, B, A give 'A','B'.
                            List<string> lstDistinctNames = new List<string>();
                            foreach (DataRow drProcessData in dstProcessDataList.Tables[0].Rows)
                            {
                                var strDataName = "'" + drProcessData["NAME"] + "'";
                                if (!lstDistinctNames.Contains(strDataName))
                                {
                                    lstDistinctNames.Add(strDataName);
                                }
                            }

                            string strPortalListQueryCriteriaFildValue = String.Join(",", lstDistinctNames); //Exception en environnement MSSQL avec plus de 2023 critères

                            // Dont use IN filter when too much request is present : 
                            int maxDataRequestForInFilter;
                            // When the loaded rows exceed ApplicationSqlInFilterMaxItems (1000
                            // when unset or not an integer), instance ids are not listed. The
                            // value query instead gets an EXISTS sub-query rebuilt from the same
                            // visibility, criteria and relevant-data inputs, with its own
                            // parameter table. Example: 1500 rows and no setting use the
                            // sub-query; 800 rows use the id list.
                            if (dstManageRequestList.Tables[0].Rows.Count > ((Int32.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out maxDataRequestForInFilter)) ? maxDataRequestForInFilter : 1000))
                            {

                                Hashtable htb;
                                String subQuery;
                                if (strTYPE == "1")
                                {
                                    subQuery = objAdvancedSearchesManager.GetSQLQueryForRequestIdOfRequests(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, out htb);
                                }
                                else
                                {
                                    subQuery = objAdvancedSearchesManager.GetSQLQueryForRequestIdOfActions(dstDataPortailViewCondition, objDatabaseFilterCriteria, strRelevantDataQueryCondition, htbSqlParameters, out htb, pageController.PortalDisplayAssignedTeamAction);
                                }

                                FilterCriteriaCollection filter = new FilterCriteriaCollection();
                                filter.Add(new FilterCriteria("EXISTS_PROCESS_DATA", subQuery, ComparisonOperators.SubQuery));
                                dstRequestData = objDataHelper.GetRequestData(filter, htb, strPortalListQueryCriteriaFildValue, null);
                            }
                            else
                            {
                                // Below the threshold, the ids of the loaded rows are passed
                                // explicitly.
                                dstRequestData = objDataHelper.GetRequestData(null, null, strPortalListQueryCriteriaFildValue, Helper.GetProcessInstIdListFromTable(dstManageRequestList.Tables[0], "ID_PROCESS_INST"));
                            }

                            // Builds the DATA table of values. It is sorted by PROCESS_INST so
                            // dvwData.Find can locate a row by process instance id.
                            dstDataList = Helper.GetClientRequestsData(pageController, dstRequestData, dstProcessDataList, dstManageRequestList, false, "QV_DATA_", blnAdvancedMode);
                            
                            dvwData = dstDataList.Tables["DATA"].DefaultView;
                            dvwData.Sort = "PROCESS_INST ASC";
                        }
                        catch (Exception ex) {
                            // Disposes every dataset created so far before writing the error and
                            // stopping.
                            if (dstDataList != null) dstDataList.Dispose();
                            if (dstProcessDataList != null) dstProcessDataList.Dispose();
                            if (dstRequestData != null) dstRequestData.Dispose();
                            if (dstManageRequestList != null) dstManageRequestList.Dispose();
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                            return;
                        }
                    }

                    // HTML rows are written only in standard mode. Advanced mode sends the same
                    // datasets as JSON further below.
                    if (blnAdvancedMode == false)
                    {
                        foreach (DataRow drManageRequestListList in dstManageRequestList.Tables["List"].Rows)
                        {
                            // strAlt alternates between "" and "Alternate", starting with "", to
                            // give odd and even cell classes.
                            string strAlt = blnIsOdd ? "Alternate" : string.Empty;
                            blnIsOdd = !blnIsOdd;

                            Int32 processInstId = Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_PROCESS_INST", -1);
                            string processName = pageController.PortalDisplayCodeNames ? Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "PNAME") : Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, strTYPE == "1" ? "DESCRIPTION" : "PROCESS_DESCRIPTION");
                            string strDescription = Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "DESCRIPTION");
                            DateTime dtmDateOpen = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(drManageRequestListList, "DATE_OPEN", DateTime.MinValue);
                            DateTime dtmDateClose = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(drManageRequestListList, "DATE_CLOSE", DateTime.MinValue);
                            DateTime dtmDateLimit = Selnotec.My.Data.DataAccess.GetDateTimeFieldValue(drManageRequestListList, "DATE_LIMIT", DateTime.MinValue);
                            // True when the row's TEST field is "Y"; it picks the test icon over
                            // the normal one.
                            bool isProcessClosed = Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "TEST") == "Y";

                            pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");

                            if (pageController.PortalQuickViewEnabled) {
                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\">");
                                if (strTYPE == "1")
                                {
                                    // Request links point at the QuickView data-file download,
                                    // with rel QV_REQ and the instance id as rev. The _PDESC
                                    // hidden field read by getColorBoxTitle is registered beside
                                    // it, shortened to 50 characters.
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(processInstId) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : string.Empty) + "\" rel=\"QV_REQ\" rev=\"" + processInstId.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isProcessClosed ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_REQ_" + processInstId.ToString() + "_PDESC", StringsHelper.Ellipses(strDescription, 50));
                                }
                                else
                                {
                                    // Action links use rev
                                    // "<processInst>_<activityInst>_<application>". The _PDESC,
                                    // _ADESC and _DONE hidden fields share that id, and _DONE is
                                    // "Y" once a close date exists.
                                    pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(processInstId) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(((UserIdentity)pageController.DelegatedUserIdentity).UserId) : string.Empty) + "\" rel=\"QV_ACT\" rev=\"" + processInstId.ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_APPLICATION", -1).ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isProcessClosed ? "processtest_s.svg\">" : "process_s.svg\">") + "</a>");
                                    pageController.RegisterHiddenField("QV_ACT_" + processInstId.ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_APPLICATION", -1).ToString() + "_PDESC", StringsHelper.Ellipses(Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "PROCESS_DESCRIPTION"), 50));
                                    pageController.RegisterHiddenField("QV_ACT_" + processInstId.ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_APPLICATION", -1).ToString() + "_ADESC", StringsHelper.Ellipses(strDescription, 50));
                                    pageController.RegisterHiddenField("QV_ACT_" + processInstId.ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + "_" + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_APPLICATION", -1).ToString() + "_DONE", dtmDateClose != DateTime.MinValue ? "Y" : "N");
                                }
                                pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("PortalPagesRequestListRowToolTip") + "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\">" + processInstId.ToString() + "</a>");
                                pageController.Write("</span></td>");
                            } else {
                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel("PortalPagesRequestListRowToolTip") + "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isProcessClosed ? "processtest_s.svg\">" : "process_s.svg\">") + StringsHelper.Ellipses(processInstId.ToString(), 70) + "</a></span></td>");
                            }

                            if (!blnProcessHasActionLimit)
                            {
                                // The process name is shortened to 50 characters, and the full
                                // encoded name is kept in the title.
                                pageController.Write("<td class=\"CellText" + strAlt + "\" align=\"left\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(processName) + "\" >" + StringsHelper.Ellipses(processName, 50) + "</span></td>");
                            }

                            if (strTYPE != "1")
                            {
                                pageController.Write("<td class=\"CellText" + strAlt + "\">", false);
                                // The requester cell for actions goes through CallingCard, which
                                // receives the portal calling-card switch.
                                Helper.CallingCard(pageController, Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_USER", -1), Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "FIRSTNAME", ""), Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "LASTNAME", ""), false, blnShowCallingCard);
                                pageController.Write("</td>");
                            }

                            if (strTYPE != "1") {
                                // The action text depends on code names and HIDE_ACTION_PREFIX. It
                                // is the code name, the code name after its first hyphen,
                                // "<activity id>-<description>", or the description alone. With
                                // the prefix hidden, "12-Approve" shows "Approve". A name without
                                // a hyphen stays whole, because IndexOf returns -1 and
                                // Substring(0) keeps everything.
                                if (pageController.PortalDisplayCodeNames && !blnNavigatorModeCommentsEnter )
                                {
                                    string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "AI_NAME", string.Empty);
                                    pageController.Write("<td class=\"CellText" + strAlt + "\"> <span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(dataName) + "\"><a class=\"Link\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(dataName, 50)) + "</a></span></td>");
                                }
                                else if (pageController.PortalDisplayCodeNames && blnNavigatorModeCommentsEnter)
                                {
                                    string dataName = Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "AI_NAME", string.Empty).Substring(Selnotec.My.Data.DataAccess.GetStringFieldValue(drManageRequestListList, "AI_NAME", string.Empty).IndexOf("-", StringComparison.Ordinal) + 1);
                                    pageController.Write("<td class=\"CellText" + strAlt + "\"> <span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(dataName) + "\"><a class=\"Link\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(dataName, 50)) + "</a></span></td>");
                                }
                                else if (!blnNavigatorModeCommentsEnter)
                                {
                                    string dataName = Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + "-" + strDescription;
                                pageController.Write("<td class=\"CellText" + strAlt + "\"> <span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(dataName) + "\"><a class=\"Link\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(dataName, 50)) + "</a></span></td>");
                                }
                                else
                                {
                                    string dataName = strDescription;
                                    pageController.Write("<td class=\"CellText" + strAlt + "\"> <span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(dataName) + "\"><a class=\"Link\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + Selnotec.My.Data.DataAccess.GetInt32FieldValue(drManageRequestListList, "ID_ACTIVITY_INST", -1).ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(dataName, 50)) + "</a></span></td>");
                                }
                            }

                            // Requests show the instance description as its own column only with
                            // code names and no process filter, matching the P.DESCRIPTION header.
                            if (strTYPE == "1" && pageController.PortalDisplayCodeNames && !blnProcessHasActionLimit) {
                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\" title=\"" + (string.IsNullOrEmpty(strDescription) ? string.Empty : pageController.Server.HtmlEncode(strDescription)) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescription, 50)) + "</span></td>");
                            }
                                
                            // The open date is shown in the user's local time, with both date and
                            // time patterns.
                            pageController.Write("<td class=\"CellDate" + strAlt + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dtmDateOpen, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");

                            if (blnHasDateLimit) {
                                pageController.Write("<td class=\"CellDate" + strAlt + "\">", false);
                                // Needs both a limit and an open date. Closed items show elapsed
                                // time measured against the limit, open items show the limit date,
                                // and anything else gets a blank cell.
                                if (dtmDateLimit != DateTime.MinValue && dtmDateOpen != DateTime.MinValue) {
                                    if (dtmDateClose != DateTime.MinValue)
                                    {
                                        Helper.DisplayElapsedTime(pageController, dtmDateOpen, dtmDateClose, dtmDateLimit);
                                    }
                                    else
                                    {
                                        Helper.DisplayDateLimit(pageController, dtmDateLimit, dtmDateOpen, false);
                                    }
                                } else{
                                    pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
                                }
                                pageController.Write("</td>");
                            }

                            if (!strID_STATE.Equals("open")) {
                                pageController.Write("<td class=\"CellDate" + strAlt + "\">", false);
                                pageController.Write("<span class=\"Label\">", false);
                                // DateTime.MinValue stands for a missing close date and gives a
                                // blank cell.
                                pageController.Write(dtmDateClose == DateTime.MinValue ? "&nbsp;" : pageController.FormatUtcToLocal(dtmDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
                                pageController.Write("</span></td>");
                            }

                            if (dstDataList != null && dstDataList.Tables["DATA"].Rows.Count > 0) {
                                // Cells are written only for keys whose definition was found,
                                // mirroring the header loop. When the instance has no DATA row, no
                                // value cells are written for it.
                                rowIndex = dvwData.Find(processInstId);
                                if (rowIndex != -1 && dictKeys != null) {
                                    foreach (string key in dictKeys.Keys) {
                                        int dataRowIndex = dictKeys[key];

                                        if (dataRowIndex != -1) {
                                            string strDataFormat = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[dataRowIndex], "FORMAT_STRING");
                                            string strDataCulture = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[dataRowIndex], "FORMAT_CULTURE");
                                            int lngDataPrecision = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dvwDataArchive[dataRowIndex], "FORMAT_PRECISION", 0);
                                            int lngDataTimeZone = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dvwDataArchive[dataRowIndex], "FORMAT_TIMEZONE", 0);
                                            strDataType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwDataArchive[dataRowIndex], "ID_DATATYPE", string.Empty);

                                            // Without a stored culture, values are formatted with
                                            // the server's current culture.
                                            if (string.IsNullOrEmpty(strDataCulture)) {
                                                strDataCulture = System.Globalization.CultureInfo.CurrentCulture.ToString();
                                            }

                                            // An empty value gives a blank cell whatever the data
                                            // type.
                                            if (string.IsNullOrEmpty(Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwData[rowIndex], key))) {
                                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\">&nbsp;</span></td>");
                                            }
                                            else if (strDataType.Equals("NUMERIC")) {
                                                double strDataValue;
                                                // Double.TryParse uses the current culture. A
                                                // NUMERIC value that does not parse shows as a blank
                                                // numeric cell.
                                                if (Double.TryParse(Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwData[rowIndex], key, string.Empty), out strDataValue)) {
                                                    pageController.Write("<td class=\"CellNumeric" + strAlt + "\"><span class=\"Label\">" + Helper.DisplayProcessDataNumeric(pageController, strDataValue, strDataFormat, lngDataPrecision, strDataCulture) + "</span></td>");
                                                }
                                                else {
                                                    pageController.Write("<td class=\"CellNumeric" + strAlt + "\"><span class=\"Label\">&nbsp;</span></td>");
                                                }
                                            }
                                            else if (strDataType.Equals("TEXT")) {
                                                Int32 intDataSize = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dvwDataArchive[dataRowIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                                                // The display size is turned into a text length:
                                                // below 24 gives 3, otherwise one fifth of it. So
                                                // 100 gives 20, 24 gives 4, and 20 gives 3.
                                                if (intDataSize < 24) {
                                                    intDataSize = 3;
                                                }
                                                else {
                                                    intDataSize = intDataSize / 5;
                                                }
                                                string strDataValue = Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwData[rowIndex], key, string.Empty);
                                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strDataValue) + "\">" + Helper.DisplayProcessDataText(pageController, strDataValue, intDataSize) + "</span></td>");
                                            }
                                            else if (strDataType.Equals("DATETIME")) {
                                                DateTime strDataValue;
                                                if (DateTime.TryParse(Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwData[rowIndex], key, string.Empty), out strDataValue)) {
                                                    pageController.Write("<td class=\"CellDate" + strAlt + "\"", false);
                                                    // The title holds the formatted date followed by a
                                                    // time zone name. That is the data's own zone when
                                                    // FORMAT_TIMEZONE is above 0, otherwise the user's
                                                    // zone.
                                                    pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, strDataValue, strDataFormat, strDataCulture, lngDataTimeZone) + (lngDataTimeZone > 0 ? "\n" + Selnotec.My.Globalization.TimeZoneInformation.GetTimeZone(lngDataTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">", false);
                                                    pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime(pageController, strDataValue, strDataFormat, strDataCulture, lngDataTimeZone) + "</span></td>");
                                                }
                                                else {
                                                    pageController.Write("<td class=\"CellDate" + strAlt + "\"><span class=\"Label\">&nbsp;</span></td>");
                                                }
                                            }
                                            else {
                                                // Other data types are written as their raw text.
                                                pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\">" + Selnotec.My.Data.DataAccess.GetStringFieldValue(dvwData[rowIndex], key, string.Empty) + "</span></td>");
                                            }
                                        }
                                    }
                                }
                            }

                            pageController.Write("<td class=\"CellText" + strAlt + "\"><span class=\"Label\">&nbsp;</span></td>");
                            pageController.Write("</tr>");
                        }
                    }

                    pageController.Write("</table>");

                    // The footer carries server-side paging only in standard mode. Embedded pages
                    // get no footer table.
                    if (!blnEmbedMode)
                    {
                        pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                        if (!blnAdvancedMode)
                        {
                            pageController.Write("<tr class=\"Row\">");
                            if (lngPageCount < 2)
                            {
                                pageController.Write("<td class=\"Paging\"></td>");
                            }
                            else
                            {
                                pageController.Paging("ADVANCED_SEARCH_LIST", lngAbsolutePage, lngPageCount, "FORM_FILTER");
                            }
                            pageController.Write("</tr>");
                        }
                        pageController.Write("</table>");
                    }

                    // Hidden frame that serves as a named download target.
                    pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");

                    if (blnAdvancedMode)
                    {
                        // Empty container that the advanced-grid script fills on the client; embed
                        // and paging classes adjust its layout.
                        pageController.Write("<div id=\"jqxgrid-wrapper\" ");
                        if (blnEmbedMode)
                        {
                            pageController.Write("class=\"jqxgrid-wrapper-embed" + (blnEnableAdvancedGridPaging ? " jqxgrid-wrapper-embed-paging" : String.Empty) + "\"");
                        }
                        pageController.Write(">");
                        pageController.Write("  <div id=\"jqxgrid\">");
                        pageController.Write("  </div>");
                        pageController.Write("</div>");
                    }
                }

                #region Build grid data for advanced view
                // Advanced-grid column rules: actions allow adding columns, requests allow
                // removing them, and detail mode follows state "open".
                bool blnAllowAddColumn = (strTYPE != "1");
                bool blnAllowRemoveColumn = !blnAllowAddColumn;
                bool blnSearchByProcess = !string.IsNullOrEmpty(strFILTER_PROCESS);
                bool blnDetails = strID_STATE.Equals("open");
                bool blnCustomColumnsAllowed = false;
                Dictionary<string, CustomCulture> localization = AdvancedViewHelper.CreateCultureListWithDefaultCulture(pageController);

                // The grid's row counter uses the none, one and many labels for requests or for
                // actions, stored in the default culture entry.
                if (strTYPE == "1")
                {
                    localization["default"].MultipleRowsFound = pageController.GetLabel("PortalPagesListRequestsFound_N");
                    localization["default"].OneRowFound = pageController.GetLabel("PortalPagesListRequestsFound_1");
                    localization["default"].NoRowFound = pageController.GetLabel("PortalPagesListRequestsFound_0");
                }
                else
                {
                    localization["default"].MultipleRowsFound = pageController.GetLabel("PortalPagesListActionsFound_N");
                    localization["default"].OneRowFound = pageController.GetLabel("PortalPagesListActionsFound_1");
                    localization["default"].NoRowFound = pageController.GetLabel("PortalPagesListActionsFound_0");
                }

                pageController.Write("<script type=\"text/javascript\">");

                if (blnAdvancedMode)
                {
                    // Headers and data are populated only when a list was loaded. Otherwise the
                    // grid receives GridData carrying only the view information.
                    if (dstManageRequestList != null)
                    {
                        dataAdvancedGridView = AdvancedViewHelper.PopulateHeaders(dataAdvancedGridView, pageController, dstProcessDataList, localization, dictKeys, blnAllowRemoveColumn, blnSearchByProcess, blnMustDisplayCommonData, false, blnHasDateLimit, blnDetails);
                        dataAdvancedGridView = AdvancedViewHelper.PopulateData(dataAdvancedGridView, pageController, objManageInstancesManager, dstManageRequestList, dstProcessDataList, dstDataList, dictKeys, dstQuickApprovalList, blnAllowAddColumn, blnSearchByProcess, blnMustDisplayCommonData, blnDetails, false, false, blnHasDateLimit, false, blnNavigatorModeCommentsEnter);
                    }

                    // Custom columns need the portal switch plus either the user-level permission
                    // or one of the administrator, supervisor or folder-manager roles.
                    blnCustomColumnsAllowed = pageController.PortalReportEnableCustomColumns && (pageController.PortalReportAllowUserToCreateCustomColumns || pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsProcessSupervisor || pageController.CurrentUserIdentity.IsProcessFolderManager);
                    pageController.Write("  var isPageable = " + blnEnableAdvancedGridPaging.ToString().ToLower() + ";");
                    pageController.Write("  var isCallingCardEnabled = " + pageController.PortalEnableCallingCard.ToString().ToLower() + ";");
                    pageController.Write("  var isViewSaved = " + blnIsViewSaved.ToString().ToLower() + ";");
                    // Every object written into this inline script is serialized with the
                    // HtmlEncodeForInlineJson converter.
                    pageController.Write("  var jsondata = " + Newtonsoft.Json.JsonConvert.SerializeObject(dataAdvancedGridView, new HtmlEncodeForInlineJson()) + ";");
                    // Same condition as the quick-approval fetch, so quickApproval is defined only
                    // when that fetch could have run.
                    if ((!blnIsPortalViewApplied && blnEmbedMode) || !blnEmbedMode)
                    {
                        pageController.Write("  var quickApproval = " + Newtonsoft.Json.JsonConvert.SerializeObject(dstQuickApprovalList, new HtmlEncodeForInlineJson()) + ";");
                    }
                }
                // The QuickView data name is HTML-encoded because it goes inside a single-quoted
                // literal.
                pageController.Write("  var configs = { 'customColumnsAllowed' : " + blnCustomColumnsAllowed.ToString().ToLower() + ", 'isAllowToShareView' : " + AdvancedViewHelper.IsAllowToShareView(pageController, lngProcessId).ToString().ToLower() + ", 'quickViewEnabled' : " + pageController.PortalQuickViewEnabled.ToString().ToLower() + ", 'quickViewDataName' : '" + System.Web.HttpUtility.HtmlEncode(pageController.PortalQuickViewDataName) + "' }; ");
                pageController.Write("  var localization = " + Newtonsoft.Json.JsonConvert.SerializeObject(localization, new HtmlEncodeForInlineJson()) + ";");
                // The list of saved views uses the signed-in user's id, directory and
                // administrator flag, even in delegation.
                pageController.Write("  var viewsOfUsers = " + Newtonsoft.Json.JsonConvert.SerializeObject(objViewsListManager.GetListOfSerializableViews(pageController.CurrentUserIdentity.UserId, pageController.CurrentUserIdentity.DirectoryId, pageController.CurrentUserIdentity.IsAdministrator), new HtmlEncodeForInlineJson()) + ";");

                if (!blnAdvancedMode)
                {
                    // In standard mode, the current view's id, name, flags and sharing
                    // participants are passed to the save-window opener once the page is ready.
                    pageController.Write("  $(document).ready(function(){");
                    pageController.Write("      var currentView = " + Newtonsoft.Json.JsonConvert.SerializeObject(dataAdvancedGridView.View, new HtmlEncodeForInlineJson()) + ";");
                    pageController.Write("      saveWindowOpener.setCurrentView(currentView.Id, currentView.name, currentView.isShowOnPortal, currentView.isShared, true, " + Newtonsoft.Json.JsonConvert.SerializeObject(((EmptyView)dataAdvancedGridView.View).ParticipantsOfSharing, new HtmlEncodeForInlineJson()) + ", " + Newtonsoft.Json.JsonConvert.SerializeObject(((EmptyView)dataAdvancedGridView.View).ParticipantsAvailable, new HtmlEncodeForInlineJson()) + ");");
                    if (blnPopupMode)
                    {
                        // In popup mode, the parent frame's loading indicator is hidden after this
                        // page is ready.
                        pageController.Write("  window.parent.$(\"#\"+window.frameElement.id).parent().find(\"#loading-indicator-wrapper\").hide();");
                    }
                    pageController.Write("  });");
                }

                pageController.Write("</script>");
                #endregion
                
                // Check for Quickview
                if (!string.IsNullOrEmpty(strQV))
                {
                    // Writes the FILE-column colorbox bindings gathered while the headers were
                    // written.
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("$(document).ready(function(){");
                    pageController.Write(strQV, true);
                    pageController.Write("});");
                    pageController.Write("</script>");
                }
            }            

            pageController.Write("</body></html>");

            // Disposal is reached only when the page completes normally; each early return skips
            // it.
            dvwData?.Dispose();
            dstDataList?.Dispose();
            dvwDataArchive?.Dispose();
            dstProcessDataList?.Dispose();
            dstRequestData?.Dispose();
            dtbList?.Dispose();
            dstManageRequestList?.Dispose();
        }
    }
}
