/*
 * Renders one portal page that lists the actions assigned to the current user, or to the
 * delegating user in delegation mode, with filters, sorting, paging and optional process data
 * columns. ShowList reads the request parameters, turns the period or date inputs into a UTC range
 * and writes the page head and its client scripts. It then calls ShowHeader to draw the title and
 * filter form, and builds a FilterCriteriaCollection that an ActionsListManager uses first to
 * count the matching rows and then to fetch one page of them. Each row becomes a table row, with
 * process data values looked up per request. Both methods read the same HTTP parameters
 * independently, so a parameter name or default changed in one must be changed in the other.
 */
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Web.UI;

namespace Selnotec.Workflow.Web.UI.Portal
{
  /// <summary>
  /// Holds only static rendering methods that write straight into the PageController's output. The
  /// hidden field names they register (FILTER_PROCESSID, SORTBY, ORDER, SORTBYDATATYPE, NBRECORD
  /// and others) are the contract between the generated JavaScript and the next request.
  /// </summary>
  public class ActionsListPages
  {
    /// <summary>
    /// Sets nothing up, because every member of the class is static.
    /// </summary>
    public ActionsListPages()
    {
    }
    /// <summary>
    /// Writes the title table with the open/closed radio switch and the FORM_FILTER form, which
    /// posts back to ScriptPath with QUERY=ACTIVITY_INSTANCE_LIST. ShowList calls it after the body
    /// starts, so the form appears above the list. Each control re-fills itself from the current
    /// request, so a submitted filter stays selected on the page that comes back.
    /// </summary>
    private static void ShowHeader(PageController pageController)
    {
      // Stays 0 unless only PROCESS was given; it is the value that the process drop-down
      // preselects.
      int selectedProcessId = 0;
      bool isAdministrator;
      bool isProcessFolderManager;
      bool isProcessSupervisor;
      // In delegation mode the roles come from the delegating user's identity rather than the
      // signed-in one, so the filter offers what that user could see.
      if (!pageController.IsDelegationMode)
      {
        isAdministrator = pageController.CurrentUserIdentity.IsAdministrator;
        isProcessFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
        isProcessSupervisor = pageController.CurrentUserIdentity.IsProcessSupervisor;
      }
      else
      {
        isAdministrator = pageController.DelegatedUserIdentity.IsAdministrator;
        isProcessFolderManager = pageController.DelegatedUserIdentity.IsProcessFolderManager;
        isProcessSupervisor = pageController.DelegatedUserIdentity.IsProcessSupervisor;
      }
      // True when the user has any one of the three roles. It widens the process list returned by
      // GetVisibleProcess and is the only condition under which the PROCESS_STATE selector is
      // written.
      bool super_USER = isAdministrator | isProcessFolderManager | isProcessSupervisor;
      // A value of -1 means the parameter is absent; FILTER_PROCESSID fixes the page to one
      // process and hides the process drop-down.
      int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
      int id_USER_DELEGATOR = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      string myActivities = pageController.GetHttpParameter("MY_ACTIVITIES");
      int processId = pageController.GetInt32HttpParameter("PROCESS", -1);
      // The defaults here ("open", "PI.ID_PROCESS_INST", "ASC", "All") match those in ShowList,
      // except ID_STATE, which ShowList reads with an empty default and then normalizes to "open".
      string state = pageController.GetHttpParameter("ID_STATE", "open");
      string dateTo = pageController.GetHttpParameter("DATE_TO");
      string dateFrom = pageController.GetHttpParameter("DATE_FROM");
      string period = pageController.GetHttpParameter("PERIOD", string.Empty);
      string sortBy = pageController.GetHttpParameter("SORTBY", "PI.ID_PROCESS_INST");
      string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
      string order = pageController.GetHttpParameter("ORDER", "ASC");
      string processState = pageController.GetHttpParameter("PROCESS_STATE", "All");
      // Uses the single-connection constructor when there is no license or its edition is neither
      // Multi nor Developer. Otherwise it uses the constructor that takes lists of provider names
      // and connection strings plus the distributed-source flag. ShowList makes the same choice.
      ActionsListManager actionsListManager = !(pageController.LicenseProperties != null) || pageController.LicenseProperties.Edition != LicenseProperties.Editions.Multi && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Developer ? new ActionsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString) : new ActionsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceActions);
      // Both halves of this condition reduce to filterProcessId != -1, so a fixed process always
      // wins and leaves the drop-down at 0. Only PROCESS alone preselects itself. For example,
      // PROCESS=12 with no FILTER_PROCESSID gives selectedProcessId 12.
      if (processId == -1 && filterProcessId != -1 || processId != -1 && filterProcessId != -1)
      {
        actionsListManager.GetProcessName(filterProcessId);
        selectedProcessId = 0;
      }
      else if (processId != -1 && filterProcessId == -1)
      {
        actionsListManager.GetProcessName(processId);
        selectedProcessId = processId;
      }
      string title = pageController.GetLabel("ActionsListPagesShowHeaderHeaderTitle");
      pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + title + "</span>", false);
      // The radio for the current state is written checked and without a handler. The other radio
      // sets ID_STATE and clears NBRECORD, SORTBY, ORDER and SORTBYDATATYPE, so the other list
      // opens with its default sort. It submits only when the jQuery validation of FORM_FILTER
      // passes; otherwise it drops the active style from its label.
      string radioHtml = "";
      radioHtml += "<div id=\"requestListRadio\" class=\"switchRadio hiddenDivSwitchRadio\">";
      if (state.Equals("open"))
        radioHtml = radioHtml + "<input id=\"openRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >" + "<label for=\"openRadio\" class=\"ui-state-default\">" + ("<span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestOpenListHeaderTitle") + "</span>") + "</label>";
      else
        radioHtml = radioHtml + "<input id=\"openRadio\" class=\"RadioButton\" type=\"radio\" " + "onclick=\"if($('#FORM_FILTER').valid()){" + "document.getElementById('FORM_FILTER').ID_STATE.value='open';" + "document.getElementById('FORM_FILTER').NBRECORD.value='';" + "document.getElementById('FORM_FILTER').SORTBY.value='';" + "document.getElementById('FORM_FILTER').ORDER.value='';" + "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';"
            + "document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"" + ">" + "<label for=\"openRadio\" class=\"ui-state-default\">" + ("<span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestOpenListHeaderTitle") + "</span>") + "</label>";
      if (state.Equals("closed"))
        radioHtml = radioHtml + "<input id=\"closedRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >" + "<label for=\"closedRadio\" class=\"ui-state-default\">" + ("<span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestClosedListHeaderTitle") + "</span>") + "</label>";
      else
        radioHtml = radioHtml + "<input id=\"closedRadio\" class=\"RadioButton\" type=\"radio\" " + "onclick=\"if($('#FORM_FILTER').valid()){" + "document.getElementById('FORM_FILTER').ID_STATE.value='closed';" + "document.getElementById('FORM_FILTER').NBRECORD.value='';" + "document.getElementById('FORM_FILTER').SORTBY.value='';" + "document.getElementById('FORM_FILTER').ORDER.value='';" + "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';"
            + "document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"" + ">" + "<label for=\"closedRadio\" class=\"ui-state-default\">" + ("<span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestClosedListHeaderTitle") + "</span>") + "</label>";
      radioHtml += "</div>";
      pageController.Write(radioHtml);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      // Opens FORM_FILTER. The sort, paging and radio scripts, and Paging with "FORM_FILTER" in
      // ShowList, all write into this form and submit it.
      pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      // QUERY routes the post back to the action list. SHOWLIST stays empty until the search
      // button sets it to 'Y'. ABSOLUTE_PAGE and NBRECORD start empty, so a new filter starts from
      // the default page.
      pageController.RegisterHiddenField((object) "QUERY", (object) "ACTIVITY_INSTANCE_LIST");
      pageController.RegisterHiddenField((object) "SHOWLIST", (object) string.Empty);
      pageController.RegisterHiddenField((object) "SORTBY", (object) sortBy);
      pageController.RegisterHiddenField((object) "SORTBYDATATYPE", (object) sortByDataType);
      pageController.RegisterHiddenField((object) "ORDER", (object) order);
      pageController.RegisterHiddenField((object) "ID_LEVEL", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ABSOLUTE_PAGE", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ID_STATE", (object) state);
      pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
      pageController.RegisterHiddenField((object) "ID_USER_DELEGATOR", (object) id_USER_DELEGATOR);
      pageController.RegisterHiddenField((object) "NBRECORD", (object) string.Empty);
      pageController.RegisterHiddenField((object) "MY_ACTIVITIES", (object) myActivities);
      pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\">");
      pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // The process drop-down and its label are written only when no process is fixed by
      // FILTER_PROCESSID.
      if (filterProcessId == -1)
      {
        pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilter") + "</span></td>");
        pageController.Write("<td class=\"CellValue\">&nbsp;", false);
        // Choosing a process clears the sort fields and NBRECORD, because a sort column taken from
        // one process's data may not exist for another process.
        pageController.Write("<select name=\"PROCESS\" class=\"Select\" style=\"width: 300px;\" onChange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);
        pageController.Write("<option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterAll") + "</option>", false);
        // The process ids the user takes part in are joined with commas. An empty table yields
        // "-1", which keeps the id list passed to GetVisibleProcess from being empty.
        Hashtable processesAsParticipant = !pageController.IsDelegationMode ? pageController.CurrentUserIdentity.ProcessesAsParticipant : pageController.DelegatedUserIdentity.ProcessesAsParticipant;
        string processIds = processesAsParticipant.Count <= 0 ? "-1" : StringsHelper.Join(",", processesAsParticipant.Keys);
        // With PortalDisplayCodeNames the options show process NAME; otherwise they show
        // DESCRIPTION, and the call passes an extra argument of 100. Both read the WFPROCESS table
        // and use ID_PROCESS as the option value.
        if (pageController.PortalDisplayCodeNames)
          pageController.BuildSelectOptions(actionsListManager.GetVisibleProcess(processIds, super_USER, "NAME").Tables["WFPROCESS"], "ID_PROCESS", "NAME", (object) selectedProcessId);
        else
          pageController.BuildSelectOptions(actionsListManager.GetVisibleProcess(processIds, super_USER, "DESCRIPTION").Tables["WFPROCESS"], "ID_PROCESS", "DESCRIPTION", (object) selectedProcessId, 100);
        pageController.Write("</select>", false);
        pageController.Write("</td>");
      }
      // Only super users can choose All, ON or OFF. ShowList turns ON into PI.TEST = 'Y' and OFF
      // into PI.TEST = 'N', and ignores the choice in delegation mode.
      if (super_USER)
      {
        pageController.Write("<td class=\"CellLabel\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateMode") + "</span>", false);
        pageController.Write("</td>");
        // The cell gets width 100% only when filterProcessId is -1, that is, when the process
        // drop-down was written in the same row.
        pageController.Write(filterProcessId != -1 ? "<td class=\"CellValue\" >&nbsp;" : "<td class=\"CellValue\" width=\"100%\">&nbsp;", false);
        pageController.Write("<select name=\"PROCESS_STATE\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);
        pageController.Write("<option " + (processState.Equals("All") ? " selected" : string.Empty) + " value=\"All\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateAll") + "</option>", false);
        pageController.Write("<option " + (processState.Equals("ON") ? "selected" : string.Empty) + " value=\"ON\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateTest") + "</option>", false);
        pageController.Write("<option " + (processState.Equals("OFF") ? "selected" : string.Empty) + " value=\"OFF\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateReal") + "</option>", false);
        pageController.Write("</select>", false);
        pageController.Write("</td>");
      }
      // Starts a second row only when the process drop-down filled the first one; with a fixed
      // process, the period controls share the row with the state selector.
      if (filterProcessId == -1)
      {
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\">");
      }
      // The label follows the state because ShowList filters AI.DATE_OPEN for open actions and
      // AI.DATE_CLOSE for closed ones.
      if (state.Equals("open"))
        pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ActionsListPagesFormFilterPeriodLaunched") + "</span></td>");
      else
        pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ActionsListPagesFormFilterPeriodClosed") + "</span></td>");
      pageController.Write("<td class=\"CellValue\" colspan=\"3\"><span class=\"Label\">&nbsp;</span>", false);
      // Picking a period also empties DATE_FROM and DATE_TO. ShowList uses the explicit dates only
      // when PERIOD is empty, so leftover dates would otherwise be ignored without notice.
      pageController.Write("<select name=\"PERIOD\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';DATE_FROM.value='';DATE_TO.value='';\">", false);
      pageController.Write("<option value=\"\"></option>", false);
      // A "d,a;b" value holds two tick offsets that ShowList adds to DateTime.UtcNow. A tick is
      // 100 ns, so 864000000000 ticks is 86,400 s, one day. "d,0;864000000000" therefore spans
      // from now to one day later, before ShowList cuts both ends to local days.
      pageController.Write("<option " + (period.Equals("d,0;864000000000") ? "selected" : string.Empty) + " value=\"d,0;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListToday") + "</option>", false);
      pageController.Write("<option " + (period.Equals("d,-864000000000;0") ? "selected" : string.Empty) + " value=\"d,-864000000000;0\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListYesterday") + "</option>", false);
      // The week value is computed by Helper.GetThisWeekInterval and is called twice, once to mark
      // the selection and once for the option value.
      pageController.Write("<option " + (period.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) + " value=\"" + Helper.GetThisWeekInterval(pageController) + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisWeek") + "</option>", false);
      // "This month" yields the same "m,N" value as that month in the list below, so when it is
      // posted, both options compare equal and both get the selected attribute.
      pageController.Write("<option " + (period.Equals("m," + DateTime.UtcNow.Month.ToString()) ? "selected" : string.Empty) + " value=\"m," + DateTime.UtcNow.Month.ToString() + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisMonth") + "</option>", false);
      // The separator options have an empty value, which ShowList treats as no period.
      pageController.Write("<option value =\"\">------------------------</option>", false);
      // -5184000000000 ticks is 6 days, so this option starts 6 days before now and ends one day
      // after now; after truncation to local days it covers today and the 6 days before it.
      pageController.Write("<option " + (period.Equals("d,-5184000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-5184000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast7Days") + "</option>", false);
      pageController.Write("<option " + (period.Equals("d,-12096000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-12096000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast15Days") + "</option>", false);
      pageController.Write("<option " + (period.Equals("d,-25056000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-25056000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast30Days") + "</option>", false);
      pageController.Write("<option " + (period.Equals("d,-50976000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-50976000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast60Days") + "</option>", false);
      pageController.Write("<option " + (period.Equals("d,-76896000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-76896000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast90Days") + "</option>", false);
      pageController.Write("<option value =\"\">------------------------</option>", false);
      // Month values "m,1" to "m,12" make ShowList build the first day of that month in the
      // current local year and end at the first day of the next month.
      pageController.Write("<option " + (period.Equals("m,1") ? "selected" : string.Empty) + " value=\"m,1\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJanuary") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,2") ? "selected" : string.Empty) + " value=\"m,2\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListFebruary") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,3") ? "selected" : string.Empty) + " value=\"m,3\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMarch") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,4") ? "selected" : string.Empty) + " value=\"m,4\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListApril") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,5") ? "selected" : string.Empty) + " value=\"m,5\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMay") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,6") ? "selected" : string.Empty) + " value=\"m,6\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJune") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,7") ? "selected" : string.Empty) + " value=\"m,7\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJuly") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,8") ? "selected" : string.Empty) + " value=\"m,8\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListAugust") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,9") ? "selected" : string.Empty) + " value=\"m,9\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListSeptember") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,10") ? "selected" : string.Empty) + " value=\"m,10\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListOctober") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,11") ? "selected" : string.Empty) + " value=\"m,11\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListNovember") + "</option>", false);
      pageController.Write("<option " + (period.Equals("m,12") ? "selected" : string.Empty) + " value=\"m,12\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListDecember") + "</option>", false);
      pageController.Write("</select>", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterStartDateFromThe") + "</span>", false);
      // The typed dates are HTML-encoded when echoed back. Editing either date calls
      // unselectPeriod so that PERIOD no longer overrides the dates, and resets sorting and
      // NBRECORD.
      pageController.Write("<input type=\"text\" id=\"dateFromInput\" class=\"InputText inputDate\" name=\"DATE_FROM\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(dateFrom) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
      pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("PortalPagesFormFilterEndDateTo") + "</span>", false);
      pageController.Write("<input type=\"text\"  id=\"dateToInput\" class=\"InputText inputDate\" name=\"DATE_TO\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(dateTo) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
      // Sets SHOWLIST to 'Y' only when the search button itself submits the form; the other
      // scripts submit with SHOWLIST left empty.
      pageController.Write("&nbsp;<input type=\"submit\" id=\"SUBMIT_BTN\" class=\"Button\" value=\"" + pageController.GetLabel("PortalPagesFormFilterButtonSearch") + "\" onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y'}\">", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("</form>");
    }
    /// <summary>
    /// Writes the complete action-list page, from the HTML head to the closing html tag. It reads
    /// the filters, builds a UTC date range, writes the scripts, calls ShowHeader, and builds the
    /// criteria. It counts and then fetches one page of actions, and renders the rows with optional
    /// process data columns. The DataSets and DataViews it creates are disposed at the very end,
    /// after all output that reads them.
    /// </summary>
    public static void ShowList(PageController pageController)
    {
      int columnIndex = 0;
      // Collects one Colorbox binding per FILE-type data column; it is written in a ready handler
      // after the list table.
      string quickViewScripts = string.Empty;
      string processName = string.Empty;
      // Filled per row only when the list is not restricted to one process, because only then is
      // there a process column.
      string rowProcessName = null;
      int pageCount = 0;
      bool alternate = false;
      bool hasCommonProcessData = false;
      bool isProcessFiltered = false;
      // DateTime.MinValue marks an unset bound; the date criteria below compare against it to
      // decide between Between, a one-sided comparison or no date filter.
      DateTime begin = DateTime.MinValue;
      DateTime end = DateTime.MinValue;
      DataView processDataView = null;
      DataView requestDataView = null;
      DataSet actionsSet = null;
      DataSet processDataSet = null;
      DataSet requestDataSet = null;
      DataSet clientRequestsSet = null;
      // Maps each process data name to its row index in processDataView. Every entry starts at -1,
      // and a name still at -1 when the headers are written gets neither a header nor cells.
      Dictionary<string, int> processDataColumns = null;
      // The token is only registered as a hidden field once the body has started, further down.
      string csrfToken = pageController.GetDalviVioCsrfToken(true);
      int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
      int processId = pageController.GetInt32HttpParameter("PROCESS", -1);
      pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      string state = pageController.GetHttpParameter("ID_STATE", string.Empty);
      string dateTo = pageController.GetHttpParameter("DATE_TO", string.Empty);
      string dateFrom = pageController.GetHttpParameter("DATE_FROM", string.Empty);
      string period = pageController.GetHttpParameter("PERIOD", string.Empty);
      string processState = pageController.GetHttpParameter("PROCESS_STATE", "All");
      int id_USER_DELEGATOR = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      string sortBy = pageController.GetHttpParameter("SORTBY", "PI.ID_PROCESS_INST");
      string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
      string order = pageController.GetHttpParameter("ORDER", "ASC");
      // Page numbers start at 1; ABSOLUTE_PAGE is passed unchanged to the fetch methods.
      int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
      // Same edition-based choice between the single-connection and multi-source manager as in
      // ShowHeader.
      ActionsListManager actionsListManager = !(pageController.LicenseProperties != null) || pageController.LicenseProperties.Edition != LicenseProperties.Editions.Multi && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Developer ? new ActionsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString) : new ActionsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceActions);
      // The assignee filter uses the delegating user in delegation mode, so the delegate sees that
      // user's actions.
      int userId = !pageController.IsDelegationMode ? pageController.CurrentUserIdentity.UserId : pageController.DelegatedUserIdentity.UserId;
      // FILTER_PROCESSID takes precedence over PROCESS. A null or empty name from GetProcessName
      // leaves the list unfiltered by process.
      if (filterProcessId != -1)
        processName = actionsListManager.GetProcessName(filterProcessId);
      else if (processId != -1)
        processName = actionsListManager.GetProcessName(processId);
      if (!string.IsNullOrEmpty(processName))
        isProcessFiltered = true;
      string field;
      // Any state other than "open" or "closed", including an empty one, becomes "open", so every
      // later state test sees one of these two values. The chosen field is the date column that
      // the period filter is applied to.
      switch (state)
      {
        case "open":
          field = "AI.DATE_OPEN";
          break;
        case "closed":
          field = "AI.DATE_CLOSE";
          break;
        default:
          state = "open";
          field = "AI.DATE_OPEN";
          break;
      }
      // Names of actions link straight to launching the application only when the portal's click
      // action is APP_LAUNCH and the list shows open actions.
      bool canLaunchAction = pageController.PortalActivityOnClickAction.Equals("APP_LAUNCH") && state.Equals("open");
      if (!string.IsNullOrEmpty(period))
      {
        if (period.StartsWith("d", StringComparison.OrdinalIgnoreCase))
        {
          // Remove(0, 2) drops the "d," prefix. The remaining "begin;end" is split into two tick
          // offsets, and both must be present, or periodParts[1] is out of range.
          period = period.Remove(0, 2);
          string[] periodParts = period.Split(new char[1] { ';' });
          DateTime utcNow = DateTime.UtcNow;
          long beginTicks = utcNow.Ticks + System.Convert.ToInt64(periodParts[0]);
          utcNow = DateTime.UtcNow;
          long endTicks = utcNow.Ticks + System.Convert.ToInt64(periodParts[1]);
          // Formatting with the short date pattern drops the time of day in the user's local time,
          // and GetUtcFromLocal turns that local midnight back into UTC. With "d,0;864000000000",
          // begin is the start of today and end the start of tomorrow, both local.
          begin = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(beginTicks), pageController.DateTimeFormat.ShortDatePattern));
          end = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(endTicks), pageController.DateTimeFormat.ShortDatePattern));
        }
        else
        {
          // Every non-empty period that does not start with "d" is handled as a month: after the
          // prefix is removed, periodParts[0] must parse as a month number from 1 to 12.
          period = period.Remove(0, 2);
          string[] periodParts = period.Split(new char[1] { ';' });
          // Today's local date is found by formatting UtcNow as a local short date and parsing
          // that string back with Convert.ToDateTime, so the year follows the user's time zone.
          DateTime localToday = System.Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));
          // For "m,3", begin is the first of March of the local year and end is the first of
          // April, and both are then converted from local time to UTC. The year is always the
          // current one, so a month later in the year gives a range in the future.
          begin = new DateTime(localToday.Year, System.Convert.ToInt32(periodParts[0]), 1);
          end = begin.AddMonths(1);
          begin = pageController.GetUtcFromLocal(begin);
          end = pageController.GetUtcFromLocal(end);
        }
      }
      else
      {
        // An explicit DATE_FROM is cut to its date part, so the range starts at local midnight of
        // that day.
        if (!string.IsNullOrEmpty(dateFrom))
          begin = pageController.GetUtcFromLocal(new DateTime(System.Convert.ToDateTime(dateFrom).Year, System.Convert.ToDateTime(dateFrom).Month, System.Convert.ToDateTime(dateFrom).Day));
        // The end is midnight at the start of the day after DATE_TO, so actions at any time on
        // DATE_TO itself fall inside the Between range.
        if (!string.IsNullOrEmpty(dateTo))
        {
          DateTime dateToDay = new DateTime(System.Convert.ToDateTime(dateTo).Year, System.Convert.ToDateTime(dateTo).Month, System.Convert.ToDateTime(dateTo).Day);
          end = pageController.GetUtcFromLocal(dateToDay.AddDays(1.0));
        }
      }
      // Opens the document and its head; the head stays open so that the scripts below can be
      // added, and it is closed explicitly before the body.
      pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "classiclists");
      // The version query string changes the script URL whenever the version changes.
      pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");
      // The quick view pieces (the Colorbox stylesheet and script, the tooltip labels and the
      // helper functions) are written only when quick view is enabled. The row links with rel
      // QV_ACT and the QV_ hidden fields depend on them.
      if (pageController.PortalQuickViewEnabled)
      {
        pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
        pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
        pageController.Write("<script type=\"text/javascript\">");
        // Each label passes through StringsHelper.FormatUnicodeStringToHexa before it is placed
        // inside a single-quoted JavaScript literal.
        pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
        pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
        pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
        pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
        pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
        pageController.Write("$(document).ready(function(){");
        // Binds Colorbox in iframe mode to every link with rel='QV_ACT'. Each link's rev holds
        // "processInst_activityInst_application", which the helper functions split on '_'. The
        // counter text combines the list title, the state label and the QuickViewDataCurrent
        // template.
        pageController.Write("  $(\"a[rel='QV_ACT']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActionsListPagesShowHeaderHeaderTitle") + " " + (state == "open" ? pageController.GetLabel("ActionListPagesShowHeaderOpenHeaderTitle") : pageController.GetLabel("ActionListPagesShowHeaderClosedHeaderTitle")) + pageController.GetLabel("QuickViewDataCurrent")) + "'});");
        // With MOUSEENTER configured, hovering a quick view link clicks it and opens the box.
        if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
          pageController.Write("  $(\"a[rel='QV_ACT']\").mouseenter(function(){ $(this).click(); });");
        pageController.Write("});");
        // Builds the box title from the rev id and the hidden _PDESC and _ADESC fields of that
        // row. The descriptions are escaped through a detached div's text() and html() and are
        // then placed in links that call editProc and editActivity.
        pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  var response;");
        pageController.Write("  var processInstId;");
        pageController.Write("  var pDescription;");
        pageController.Write("  var activityInstId;");
        pageController.Write("  var aDescription;");
        pageController.Write("  if (slideViewSectionName == 'QV_ACT') {");
        pageController.Write("    processInstId = slideViewItemId.split('_')[0];");
        pageController.Write("    pDescription = $('<div/>').text($('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val()).html();");
        pageController.Write("    activityInstId = slideViewItemId.split('_')[1];");
        pageController.Write("    aDescription = $('<div/>').text($('#'+slideViewSectionName+'_'+slideViewItemId+'_ADESC').val()).html();");
        pageController.Write("    response  = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProc('+processInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+processInstId+' - '+pDescription+'</a>';");
        pageController.Write("    response += '<span id=\"Span1\">&nbsp;&nbsp;>&nbsp;&nbsp;</span>';");
        pageController.Write("    response += '<a class=\"Link\" id=\"ActionFollowUpFormLink\" href=\"#\" onclick=\"editActivity('+processInstId+','+activityInstId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewActionFollowUpForm")) + "\">'+activityInstId+'-'+aDescription+'</a>';");
        pageController.Write("  }");
        pageController.Write("  else {");
        pageController.Write("    response = '';");
        pageController.Write("  }");
        pageController.Write("  return response;");
        pageController.Write("}");
        // Climbs three levels from the quick view link to its table row and copies the first
        // ProgressDate or DelayedDate element found there into #cboxTimeLimit; the ProgressDate
        // check comes first. With neither present, the area is emptied.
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
        // The Start button appears only for rows whose _DONE field is 'N', which ShowList writes
        // for open actions; the Abort button is written hidden until startAction shows it. Closed
        // rows and other sections get an empty footer.
        pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  if (slideViewSectionName == 'QV_ACT') {");
        pageController.Write("ensureFooterExists();");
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
        // Stores the section and item in QV_SECTION_NAME and QV_ITEM_ID whenever a box loads. When
        // only one link of the section exists, the next, previous and print buttons get the
        // nonavigation class.
        pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
        pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
        pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
        pageController.Write("  if (slideViewSectionName == 'QV_ACT') {");
        pageController.Write("    if ($(\"a[rel='QV_ACT']\").length == 1) {");
        // With a single action on the page, the counter placeholders {current} and {total} are
        // both replaced with 1 on the server.
        pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActionsListPagesShowHeaderHeaderTitle") + " " + (state == "open" ? pageController.GetLabel("ActionListPagesShowHeaderOpenHeaderTitle") : pageController.GetLabel("ActionListPagesShowHeaderClosedHeaderTitle")) + pageController.GetLabel("QuickViewDataCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
        // Reloads the list through FORM_FILTER_REFRESH_PAGE only when content inside the box has
        // set QV_REFRESH_PAGE to 'Y'.
        pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
        pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
        pageController.Write("  }");
        pageController.Write("}");
        // Temporarily points the clicked link at an APPLICATION_START URL for this process and
        // activity instance and clicks it, so Colorbox loads the application. After 500 ms it
        // restores the original href, so later clicks open the quick view again.
        pageController.Write("function startAction(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
        pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
        pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
        pageController.Write("  var originalURL = slideViewItem.attr('href');");
        // BACKURL_SUBMIT is URL-encoded up to "ID_PROCESS_INST=", and the script appends the raw
        // instance id after it. The back URL therefore returns to the DOWNLOAD_DATA_FILE quick
        // view of the same request, and it carries the delegator in delegation mode.
        pageController.Write("  var startActionURL = '" + pageController.ScriptPath + "?QUERY=APPLICATION_START&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + System.Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + System.Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ACT';");
        pageController.Write("  slideViewItem.attr('href', startActionURL);");
        pageController.Write("  slideViewItem.click();");
        pageController.Write("  setTimeout(function() { slideViewItem.attr('href', originalURL); }, 500);");
        pageController.Write("  $('#QV_EDIT_MODE').val('Y');");
        pageController.Write("  $('#StartAction').hide();");
        pageController.Write("  $('#AbortAction').fadeIn();");
        pageController.Write("}");
        // Clicks the original link again, which reloads the quick view without the application,
        // then clears edit mode and swaps the buttons back.
        pageController.Write("function abortAction(slideViewSectionName, slideViewItemId) {");
        pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
        pageController.Write("  slideViewItem.click();");
        pageController.Write("  $('#QV_EDIT_MODE').val('N');");
        pageController.Write("  $('#AbortAction').hide();");
        pageController.Write("  $('#StartAction').fadeIn();");
        pageController.Write("}");
        pageController.Write("</script>");
      }
      // Written whether or not quick view is on. editActivity and editProc change QUERY on
      // FORM_CONSULT before posting it, and runActivity posts FORM_ACTIVITY_RUN. These forms are
      // written into the body later, so the functions work only once the page has loaded.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("function editActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
      pageController.Write("    document.getElementById('FORM_CONSULT').QUERY.value='ACTIVITY_INSTANCE_FORM';");
      pageController.Write("    document.getElementById('FORM_CONSULT').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
      pageController.Write("    document.getElementById('FORM_CONSULT').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
      pageController.Write("    document.getElementById('FORM_CONSULT').submit();");
      pageController.Write("}");
      pageController.Write("function editProc(lngID_PROCESS_INST) {");
      pageController.Write("    document.getElementById('FORM_CONSULT').QUERY.value='PROCESS_INSTANCE_FORM';");
      pageController.Write("    document.getElementById('FORM_CONSULT').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
      pageController.Write("    document.getElementById('FORM_CONSULT').submit();");
      pageController.Write("}");
      pageController.Write("function runActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {");
      pageController.Write("    document.getElementById('FORM_ACTIVITY_RUN').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
      pageController.Write("    document.getElementById('FORM_ACTIVITY_RUN').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
      pageController.Write("    document.getElementById('FORM_ACTIVITY_RUN').submit();");
      pageController.Write("}");
      // Clicking the current sort column toggles between ASC and DESC, and clicking a new column
      // starts at ASC. SORTBYDATATYPE is cleared so the server uses the regular list query instead
      // of the sort by data value.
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
      // Sets SORTBYDATATYPE together with the data name. That makes ShowList use
      // CountActionListWithValue and GetActionsListWithValue and add a WFRELDATA.NAME criterion
      // for that name.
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
      // Copies the file identifiers and the target frame into FORM_DOWNLOAD and posts it.
      pageController.Write("function downloadFile(idProcess,idReldata,idDataset,numValue,isAttachment,target) {");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_PROCESS.value=idProcess;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').target=target;");
      pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').submit();");
      pageController.Write("}");
      pageController.Write("</script>");
      pageController.Write("</head>");
      pageController.Write("<body class=\"Portal\">");
      // Registered at the start of the body, before any form on the page is written.
      pageController.RegisterHiddenField((object) "WFGEN_CSRF_TOKEN", (object) csrfToken);
      // Script run by the generated refreshFilter function. It sets the process and delegator
      // fields on FORM_FILTER_REFRESH_PAGE, sets the page back to 1 and clears the sort fields;
      // each of these fields is touched only if the form has it.
      string toRefresh = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserdelegator;if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE)!='undefined'){     document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE.value=1;}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY.value='';}";
      Hashtable refreshFields = new Hashtable();
      refreshFields.Add((object) "FILTER_PROCESSID", (object) string.Empty);
      refreshFields.Add((object) "ID_USER_DELEGATOR", (object) string.Empty);
      // Generates refreshFilter(sFilteredProcess, lngUserdelegator), which submits
      // FORM_FILTER_REFRESH_PAGE to the WFGEN_MAIN frame with the two refresh fields.
      // colorBoxOnClosed also submits this form.
      Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", (Hashtable) null, toRefresh, (Hashtable) null, refreshFields);
      // The header and filter form come right after the scripts and before the hidden forms and
      // the list.
      ActionsListPages.ShowHeader(pageController);
      FilterCriteriaCollection filters = new FilterCriteriaCollection();
      // With a process chosen, the data columns come from the latest version of that process, and
      // the instances are limited to the ids of that process's versions.
      if (isProcessFiltered)
      {
        // All passes a null test flag, ON passes "Y" and OFF passes "N". If no version matches a
        // specific flag, the lookup is repeated without one, so the columns still come from some
        // version.
        int processIdentifier = actionsListManager.GetLastVersionProcessIdentifier(processName, processState == "All" ? (string) null : (processState == "ON" ? "Y" : "N"));
        if (processIdentifier == -1 && processState != "All")
          processIdentifier = actionsListManager.GetLastVersionProcessIdentifier(processName, (string) null);
        processDataSet = actionsListManager.GetProcessDataList(processIdentifier);
        processDataColumns = new Dictionary<string, int>();
        foreach (DataRow row in processDataSet.Tables[0].Rows)
        {
          // Rows for process data that the effective user may not access are marked deleted;
          // readable names become column keys, and repeated names are added only once.
          if (!(pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasProcessDataAccess(processIdentifier, DataAccess.GetInt32FieldValue(row, "ID_RELDATA", -1)) : pageController.CurrentUserIdentity.HasProcessDataAccess(processIdentifier, DataAccess.GetInt32FieldValue(row, "ID_RELDATA", -1))))
          {
            row.Delete();
          }
          else
          {
            if (!processDataColumns.ContainsKey(DataAccess.GetStringFieldValue(row, "NAME")))
              processDataColumns.Add(DataAccess.GetStringFieldValue(row, "NAME"), -1);
          }
        }
        // AcceptChanges removes the rows marked deleted, so the DefaultView and its Find below see
        // only readable data.
        if (processDataSet.HasChanges())
          processDataSet.Tables[0].AcceptChanges();
        processDataView = processDataSet.Tables["WFRELDATA"].DefaultView;
        // Sorting on NAME is what lets processDataView.Find(key) locate a data row by its name
        // when the headers are built.
        processDataView.Sort = "NAME ASC";
        // The process list for the name is turned into a criterion on PI.ID_PROCESS. When no list
        // comes back, PI.ID_PROCESS is compared with -1.
        string processesList = actionsListManager.GetProcessesList(processName);
        FilterCriteria filterCriteria;
        if (!string.IsNullOrEmpty(processesList))
          filterCriteria = processesList.IndexOf(',') != 0 ? new FilterCriteria("ID_PROCESS", (object) processesList, "PI.ID_PROCESS", ComparisonOperators.In) : new FilterCriteria("ID_PROCESS", (object) processesList, "PI.ID_PROCESS", ComparisonOperators.Equal);
        else
          filterCriteria = new FilterCriteria("ID_PROCESS", (object) -1, "PI.ID_PROCESS", ComparisonOperators.Equal);
        filters.Add(filterCriteria);
      }
      else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]))
      {
        hasCommonProcessData = true;
        processDataColumns = new Dictionary<string, int>();
        foreach (string dataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries))
        {
          if (!processDataColumns.ContainsKey(dataName.Trim()))
            processDataColumns.Add(dataName.Trim(), -1);
        }
        processDataSet = actionsListManager.GetCommonProcessDataList(new List<string>((IEnumerable<string>) processDataColumns.Keys));
        processDataView = processDataSet.Tables["WFRELDATA"].DefaultView;
        processDataView.Sort = "NAME ASC";
      }
      // These two criteria are always present: the assignee is the effective user, and the state
      // is the normalized "open" or "closed".
      filters.Add(new FilterCriteria("ID_USER_ASSIGNEE", (object) userId, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal));
      filters.Add(new FilterCriteria("ID_STATE", (object) state, "AI.ID_STATE", ComparisonOperators.Equal));
      // Both bounds set gives Between on the state's date column, only begin gives >=, only end
      // gives <=, and neither adds no date criterion.
      if (begin > DateTime.MinValue && end > DateTime.MinValue)
        filters.Add(new FilterCriteria("DATE", (object) new object[2]
        {
          (object) begin,
          (object) end
        }, field, ComparisonOperators.Between));
      else if (begin > DateTime.MinValue && end == DateTime.MinValue)
        filters.Add(new FilterCriteria("DATE", (object) begin, field, ComparisonOperators.GreaterThanOrEqual));
      else if (begin == DateTime.MinValue && end > DateTime.MinValue)
        filters.Add(new FilterCriteria("DATE", (object) end, field, ComparisonOperators.LessThanOrEqual));
      // When sorting by a data value, SORTBY holds the data name set by sortByData, and it is
      // added as a WFRELDATA.NAME criterion named "NAME". That name is removed again before the
      // request-data subquery is built.
      if (!string.IsNullOrEmpty(sortByDataType))
        filters.Add(new FilterCriteria("NAME", (object) sortBy, "WFRELDATA.NAME", ComparisonOperators.Equal));
      // In delegation mode, PROCESS_STATE is ignored and test instances are always excluded. When
      // delegation is partial, participants from the generated participant query are excluded, and
      // A.ID_PROCESS is limited to the delegated processes, or to "-1" when there are none.
      if (pageController.IsDelegationMode)
      {
        if (!pageController.DelegatedUserIdentity.IsFullyDelegated)
        {
          string participantsSqlQuery = actionsListManager.GetUserParticipantsSqlQuery(true, pageController.CurrentUserIdentity, pageController.DelegatedUserIdentity);
          filters.Add(new FilterCriteria("ID_PARTICIPANT", (object) participantsSqlQuery, ComparisonOperators.NotIn));
          filters.Add(new FilterCriteria("ID_PROCESS_DELEGATION", (object) (pageController.DelegatedUserIdentity.Processes.Count > 0 ? StringsHelper.Join(",", pageController.DelegatedUserIdentity.Processes.Keys) : "-1"), "A.ID_PROCESS", ComparisonOperators.In));
        }
        filters.Add(new FilterCriteria("TEST_DELEGATION", (object) "Y", "PI.TEST", ComparisonOperators.Different));
      }
      else if (processState.Equals("ON"))
        filters.Add(new FilterCriteria("TEST", (object) "Y", "PI.TEST", ComparisonOperators.Equal));
      else if (processState.Equals("OFF"))
        filters.Add(new FilterCriteria("TEST", (object) "N", "PI.TEST", ComparisonOperators.Equal));
      // The count decides whether anything is fetched and how many pages there are; a count of 0
      // leaves actionsSet null, and no row code runs.
      int recordCount = !string.IsNullOrEmpty(sortByDataType) ? actionsListManager.CountActionListWithValue(filters, sortByDataType, order) : actionsListManager.CountListOfAction(filters, state, sortBy, order);
      if (recordCount > 0)
      {
        actionsSet = !string.IsNullOrEmpty(sortByDataType) ? actionsListManager.GetActionsListWithValue(filters, sortByDataType, order, absolutePage, pageController.PortalListPageSize) : actionsListManager.GetListOfActions(filters, state, sortBy, order, absolutePage, pageController.PortalListPageSize);
        // Passes no page size, leaving the size to CountPages.
        pageCount = pageController.CountPages(recordCount, new int?());
      }
      // FORM_CONSULT, FORM_ACTIVITY_RUN and FORM_DOWNLOAD are the forms targeted by the script
      // functions in the head. Each carries FILTER_PROCESSID and ID_USER_DELEGATOR, so the next
      // page keeps the process filter and the delegation.
      pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_CONSULT\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField((object) "QUERY", (object) "ACTIVITY_INSTANCE_FORM");
      pageController.RegisterHiddenField((object) "ID_PROCESS_INST", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ID_ACTIVITY_INST", (object) string.Empty);
      pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
      pageController.RegisterHiddenField((object) "ID_USER_DELEGATOR", (object) id_USER_DELEGATOR);
      pageController.Write("</form>");
      pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_ACTIVITY_RUN\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField((object) "QUERY", (object) "APPLICATION_START");
      pageController.RegisterHiddenField((object) "ID_PROCESS_INST", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ID_ACTIVITY_INST", (object) string.Empty);
      pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
      pageController.RegisterHiddenField((object) "ID_USER_DELEGATOR", (object) id_USER_DELEGATOR);
      pageController.Write("</form>");
      // FORM_DOWNLOAD posts into a named frame. NO_CHARSET and NO_REDIRECTION are fixed at "Y",
      // and ATTACHMENT defaults to "N" until downloadFile overwrites it.
      pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
      pageController.RegisterHiddenField((object) "QUERY", (object) "DATASET_FILE_DOWNLOAD");
      pageController.RegisterHiddenField((object) "ID_PROCESS", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ID_RELDATA", (object) string.Empty);
      pageController.RegisterHiddenField((object) "ID_DATASET", (object) string.Empty);
      pageController.RegisterHiddenField((object) "NUM_VALUE", (object) string.Empty);
      pageController.RegisterHiddenField((object) "NO_CHARSET", (object) "Y");
      pageController.RegisterHiddenField((object) "NO_REDIRECTION", (object) "Y");
      pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
      pageController.RegisterHiddenField((object) "ID_USER_DELEGATOR", (object) id_USER_DELEGATOR);
      pageController.RegisterHiddenField((object) "ATTACHMENT", (object) "N");
      pageController.Write("</form>");
      // The quick view scripts read and write these fields: the section and item on load,
      // QV_REFRESH_PAGE when closing, and QV_EDIT_MODE for start and abort.
      if (pageController.PortalQuickViewEnabled)
      {
        pageController.RegisterHiddenField((object) "QV_SECTION_NAME", (object) string.Empty);
        pageController.RegisterHiddenField((object) "QV_ITEM_ID", (object) string.Empty);
        pageController.RegisterHiddenField((object) "QV_ID_PROCESS_INST", (object) string.Empty);
        pageController.RegisterHiddenField((object) "QV_REFRESH_PAGE", (object) "N");
        pageController.RegisterHiddenField((object) "QV_EDIT_MODE", (object) "N");
      }
      pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // The counter shows the total from the count query, not the number of rows on this page.
      // Paging links appear only from two pages upward.
      pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("ActionsListPagesShowListRequestsFound", recordCount) + "</span></td>");
      if (pageCount < 2)
        pageController.Write("<td class=\"Paging\">&nbsp;</td>");
      else
        pageController.Paging("ACTIVITY_INSTANCE_LIST", absolutePage, pageCount, "FORM_FILTER");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      if (recordCount > 0)
      {
        // Without a process filter the time-limit column is always kept. With one, it is shown
        // only if some fetched row in WFPROCESS_INST has a DATE_LIMIT.
        bool hasDateLimit;
        if (isProcessFiltered)
          hasDateLimit = actionsSet.Tables["WFPROCESS_INST"].Select("DATE_LIMIT IS NOT NULL").Length > 0;
        else
          hasDateLimit = true;
        pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.ShowListColHeader("PI.ID_PROCESS_INST", pageController.GetLabel("ActionsListPagesShowListColHeaderRequestNo"), "80px", order, sortBy, "Text");
        // The process column exists only without a process filter, because with a filter every row
        // belongs to the same process.
        if (!isProcessFiltered)
        {
          if (pageController.PortalDisplayCodeNames)
          {
            pageController.ShowListColHeader("WFPROCESS.NAME", pageController.GetLabel("ActionsListPagesShowListColHeaderProcess"), "260px", order, sortBy, "Text");
            pageController.ShowListColHeader("AI.NAME", pageController.GetLabel("ActionsListPagesShowListColHeaderAction"), "300px", order, sortBy, "Text");
          }
          else
          {
            pageController.ShowListColHeader("WFPROCESS.DESCRIPTION", pageController.GetLabel("ActionsListPagesShowListColHeaderProcess"), "260px", order, sortBy, "Text");
            pageController.ShowListColHeader("AI.DESCRIPTION", pageController.GetLabel("ActionsListPagesShowListColHeaderAction"), "300px", order, sortBy, "Text");
          }
          // Both branches sort on AI.DATE_OPEN; only the heading label differs.
          pageController.ShowListColHeader("AI.DATE_OPEN", pageController.GetLabel("ActionsListPagesShowListColHeaderLaunched"), "125px", order, sortBy, "Date");
        }
        else
        {
          pageController.ShowListColHeader(pageController.PortalDisplayCodeNames ? "AI.NAME" : "AI.DESCRIPTION", pageController.GetLabel("ActionsListPagesShowListColHeaderAction"), "300px", order, sortBy, "Text");
          pageController.ShowListColHeader("AI.DATE_OPEN", pageController.GetLabel("ActionsListPagesShowListColHeaderCreationDate"), "125px", order, sortBy, "Date");
        }
        // Open lists add the time-limit column when hasDateLimit holds, and closed lists add the
        // close date column. The row loop below writes cells under the same conditions so that
        // columns stay aligned.
        if (state.Equals("open") & hasDateLimit)
          pageController.ShowListColHeader("AI.DATE_LIMIT", pageController.GetLabel("ActionsListPagesShowListColHeaderTimeLimit"), "125px", order, sortBy, "Date");
        if (!state.Equals("open"))
          pageController.ShowListColHeader("AI.DATE_CLOSE", pageController.GetLabel("ActionsListPagesShowListColHeaderClose_f"), "125px", order, sortBy, "Date");
        if (isProcessFiltered | hasCommonProcessData)
        {
          // Loops over a copy of the keys because the loop body assigns dictionary values, which
          // is not allowed while enumerating the Keys collection itself. A name that is absent
          // from processDataView keeps index -1 and gets no header.
          foreach (string key in new List<string>((IEnumerable<string>) processDataColumns.Keys))
          {
            columnIndex = processDataView.Find((object) key);
            if (columnIndex != -1)
            {
              processDataColumns[key] = columnIndex;
              string dataName = DataAccess.GetStringFieldValue(processDataView[columnIndex], "NAME");
              string dataDescription = DataAccess.GetStringFieldValue(processDataView[columnIndex], "DESCRIPTION", string.Empty);
              string valueDataType = DataAccess.GetStringFieldValue(processDataView[columnIndex], "ID_DATATYPE");
              // A missing DISP_SIZE falls back to PortalDefaultProcessDataColumnSize; the same
              // fallback sets the text truncation length in the row loop.
              int dispSize = DataAccess.GetInt32FieldValue(processDataView[columnIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
              pageController.ShowListColHeaderData(dataName, valueDataType, dataDescription, dispSize.ToString(), order, sortBy);
              // Only FILE data, and only with quick view on, gets its own Colorbox binding on
              // links with rel 'QV_ACT_<name>'; the counter label there uses the data description.
              if (pageController.PortalQuickViewEnabled && !(valueDataType != "FILE"))
              {
                quickViewScripts = quickViewScripts + "$(\"a[rel='QV_ACT_" + dataName + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(dataDescription + pageController.GetLabel("QuickViewDataCurrent")) + "'});\n";
                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                {
                  quickViewScripts = quickViewScripts + "$(\"a[rel='QV_ACT_" + dataName + "']\").mouseenter(function(){ $(this).click(); });\n";
                }
              }
            }
          }
        }
        // Empty header that matches the blank cell written at the end of each row.
        pageController.ShowListColHeader((string) null, "&nbsp;", string.Empty, "Text");
        pageController.Write("</tr>");
        // Process data values are fetched only when process data columns are in use, and are
        // reshaped into a DATA table keyed by PROCESS_INST.
        if (isProcessFiltered | hasCommonProcessData)
        {
          Selnotec.Workflow.Processes.Runtime.Helper helper = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
          int maxInFilterItems;
          // When the fetched rows exceed ApplicationSqlInFilterMaxItems (1000 if the setting is
          // missing or not an integer), the request ids come from a SQL subquery built from the
          // same filters instead of an explicit id list. For example, 20 rows with no setting take
          // the id-list path.
          if (actionsSet.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out maxInFilterItems) ? maxInFilterItems : 1000))
          {
            // The sort-by-data criterion is dropped first, because it names a column of the data
            // table rather than of the action query that builds the id subquery.
            if (filters.Contains("NAME"))
              filters.Remove("NAME");
            Hashtable paramValueMappings;
            string idsForMyActions = actionsListManager.GetSQLQueryForRequestIdOfMyActions(filters, out paramValueMappings);
            FilterCriteriaCollection requestFilters = new FilterCriteriaCollection();
            requestFilters.Add(new FilterCriteria("EXISTS_PROCESS_DATA", (object) idsForMyActions, ComparisonOperators.NotIn));
            requestDataSet = helper.GetRequestData(requestFilters, paramValueMappings, (string) null, (List<int>) null);
          }
          else
            requestDataSet = helper.GetRequestData((FilterCriteriaCollection) null, (Hashtable) null, (string) null, Helper.GetProcessInstIdListFromTable(actionsSet.Tables[0], "ID_PROCESS_INST", -1));
          // GetClientRequestsData combines the request data, the process data definitions and the
          // actions, using the prefix "QV_ACT_". Sorting its DATA view on PROCESS_INST lets each
          // row find its values with Find(processInstId).
          clientRequestsSet = Helper.GetClientRequestsData(pageController, requestDataSet, processDataSet, actionsSet, false, "QV_ACT_");
          requestDataView = clientRequestsSet.Tables["DATA"].DefaultView;
          requestDataView.Sort = "PROCESS_INST ASC";
        }
        // Rows are written in the order of the default view of WFPROCESS_INST, which follows the
        // order of the fetched page; alternate switches the cell class on every other row.
        IEnumerator rowEnumerator = actionsSet.Tables["WFPROCESS_INST"].DefaultView.GetEnumerator();
        while (rowEnumerator.MoveNext())
        {
          DataRowView actionRow = (DataRowView) rowEnumerator.Current;
          string alternateClass = alternate ? "Alternate" : string.Empty;
          alternate = !alternate;
          int processInstId = DataAccess.GetInt32FieldValue(actionRow, "ID_PROCESS_INST", -1);
          if (!isProcessFiltered)
            rowProcessName = DataAccess.GetStringFieldValue(actionRow, pageController.PortalDisplayCodeNames ? "PNAME" : "PDESCRIPTION");
          DateTime dateOpen = DataAccess.GetDateTimeFieldValue(actionRow, "DATE_OPEN", DateTime.MinValue);
          DateTime dateLimit = DataAccess.GetDateTimeFieldValue(actionRow, "DATE_LIMIT", DateTime.MinValue);
          DateTime dateClose = DataAccess.GetDateTimeFieldValue(actionRow, "DATE_CLOSE", DateTime.MinValue);
          string activityDescription = DataAccess.GetStringFieldValue(actionRow, "DESCRIPTION");
          int activityInstId = DataAccess.GetInt32FieldValue(actionRow, "ID_ACTIVITY_INST", -1);
          int applicationId = DataAccess.GetInt32FieldValue(actionRow, "ID_APPLICATION", -1);
          bool isTest = DataAccess.GetStringFieldValue(actionRow, "TEST") == "Y";
          // With code names the label is the activity NAME; otherwise it is "id-description", for
          // example 57 and "Approve" give "57-Approve". The label is cut to 50 characters and
          // HTML-encoded when written.
          string activityLabel;
          if (pageController.PortalDisplayCodeNames)
            activityLabel = DataAccess.GetStringFieldValue(actionRow, "NAME");
          else
            activityLabel = activityInstId.ToString() + "-" + DataAccess.GetStringFieldValue(actionRow, "DESCRIPTION");
          pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
          // With quick view on, the icon opens DOWNLOAD_DATA_FILE for the request in Colorbox,
          // while the number link opens the request form. The rev value and the _PDESC, _ADESC and
          // _DONE hidden fields share the same "process_activity_application" key that the scripts
          // look up.
          if (pageController.PortalQuickViewEnabled)
          {
            pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\"><a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + System.Convert.ToString(processInstId) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + System.Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_ACT\" rev=\"" + processInstId.ToString() + "_" + activityInstId.ToString() + "_" + applicationId.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a><a class=\"Link\" title=\"" + pageController.GetLabel("ActionsListPagesShowListRowToolTip") + "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\">" + processInstId.ToString() + "</a></span></td>");
            pageController.RegisterHiddenField((object) ("QV_ACT_" + processInstId.ToString() + "_" + activityInstId.ToString() + "_" + applicationId.ToString() + "_PDESC"), (object) StringsHelper.Ellipses(DataAccess.GetStringFieldValue(actionRow, "PDESCRIPTION"), 50));
            pageController.RegisterHiddenField((object) ("QV_ACT_" + processInstId.ToString() + "_" + activityInstId.ToString() + "_" + applicationId.ToString() + "_ADESC"), (object) StringsHelper.Ellipses(activityDescription, 50));
            // _DONE is 'N' on the open list and 'Y' on the closed one; setColorBoxActions shows
            // the launch button only for 'N'.
            pageController.RegisterHiddenField((object) ("QV_ACT_" + processInstId.ToString() + "_" + activityInstId.ToString() + "_" + applicationId.ToString() + "_DONE"), (object) (state.Equals("open") ? "N" : "Y"));
          }
          else
            pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel("ActionsListPagesShowListRowToolTip") + "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isTest ? "processtest_s.svg\">" : "process_s.svg\">") + processInstId.ToString() + "</a></span></td>");
          // An empty processName is exactly the case where isProcessFiltered is false, so this
          // cell matches the process column header.
          if (string.IsNullOrEmpty(processName))
            pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(rowProcessName) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(rowProcessName, 50)) + "</span></td>");
          string label = pageController.GetLabel("ActionsListPagesShowListActionInfo");
          // The icon always opens the action's details. The label link launches the application
          // only when the action has an application (ID_APPLICATION is not -1) and canLaunchAction
          // holds; otherwise it also opens the details.
          pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + label + "\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + activityInstId.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=" + pageController.ImagesFolderPath + "activity_s.svg></a>", false);
          if (!(applicationId == -1) & canLaunchAction)
            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ActionsListPagesShowListLaunchAction") + "\" href=\"javascript:{runActivity(" + processInstId.ToString() + "," + activityInstId.ToString() + ")}\">", false);
          else
            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ActionsListPagesShowListActionInfo") + "\" href=\"javascript:{editActivity(" + processInstId.ToString() + "," + activityInstId.ToString() + ")}\">", false);
          pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(activityLabel, 50)) + "</a></span></td>");
          // The open date is shown in the user's local time with both the short date and the short
          // time pattern.
          pageController.Write("<td class=\"CellDate" + alternateClass + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dateOpen, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");
          if (state.Equals("open"))
          {
            if (hasDateLimit)
            {
              pageController.Write("<td class=\"CellDate" + alternateClass + "\">", false);
              // The time limit is drawn by Helper.DisplayDateLimit only when both the limit and
              // the open date are set; otherwise the cell holds a blank label, so the column stays
              // aligned.
              if (dateLimit != DateTime.MinValue && dateOpen != DateTime.MinValue)
              {
                Helper.DisplayDateLimit(pageController, dateLimit, dateOpen, false);
              }
              else
              {
                pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
              }
              pageController.Write("</td>");
            }
          }
          if (!state.Equals("open"))
            pageController.Write("<td class=\"CellDate" + alternateClass + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");
          // Data cells are written only when the DATA table has rows and this request is found in
          // it. The keys are enumerated in the same order as the header loop went through them, so
          // cells line up with headers, and keys left at -1 are skipped in both places.
          if (clientRequestsSet != null && clientRequestsSet.Tables["DATA"].Rows.Count > 0)
          {
            int requestIndex = requestDataView.Find((object) processInstId);
            if (requestIndex != -1 && processDataColumns != null)
            {
              foreach (string key in processDataColumns.Keys)
              {
                columnIndex = processDataColumns[key];
                if (columnIndex != -1)
                {
                  string formatString = DataAccess.GetStringFieldValue(processDataView[columnIndex], "FORMAT_STRING");
                  string formatCulture = DataAccess.GetStringFieldValue(processDataView[columnIndex], "FORMAT_CULTURE");
                  int formatPrecision = DataAccess.GetInt32FieldValue(processDataView[columnIndex], "FORMAT_PRECISION", 0);
                  int formatTimeZone = DataAccess.GetInt32FieldValue(processDataView[columnIndex], "FORMAT_TIMEZONE", 0);
                  string dataType = DataAccess.GetStringFieldValue(processDataView[columnIndex], "ID_DATATYPE", string.Empty);
                  // An empty or missing value gives a blank cell for any data type.
                  if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(requestDataView[requestIndex], key)))
                  {
                    pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                  }
                  else
                  {
                    if (dataType.Equals("NUMERIC"))
                    {
                      double numericValue;
                      // A value that does not parse as a double yields a blank numeric cell rather
                      // than the raw text.
                      if (double.TryParse(DataAccess.GetStringFieldValue(requestDataView[requestIndex], key, string.Empty), out numericValue))
                      {
                        pageController.Write("<td class=\"CellNumeric" + alternateClass + "\"><span class=\"Label\">" + Helper.DisplayProcessDataNumeric(pageController, numericValue, formatString, formatPrecision, formatCulture) + "</span></td>");
                      }
                      else
                      {
                        pageController.Write("<td class=\"CellNumeric" + alternateClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                      }
                    }
                    else if (dataType.Equals("TEXT"))
                    {
                      int dispSize = DataAccess.GetInt32FieldValue(processDataView[columnIndex], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);
                      // Long columns show about one character per 5 units of display size, and
                      // narrow ones show 3. For example, a DISP_SIZE of 150 gives 30 characters,
                      // while 20 gives 3; the full text stays in the encoded title.
                      int maxLength = dispSize >= 24 ? dispSize / 5 : 3;
                      string textValue = DataAccess.GetStringFieldValue(requestDataView[requestIndex], key, string.Empty);
                      pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(textValue) + "\">" + Helper.DisplayProcessDataText(pageController, textValue, maxLength) + "</span></td>");
                    }
                    else if (dataType.Equals("DATETIME"))
                    {
                      DateTime dateValue;
                      if (DateTime.TryParse(DataAccess.GetStringFieldValue(requestDataView[requestIndex], key, string.Empty), out dateValue))
                      {
                        pageController.Write("<td class=\"CellDate" + alternateClass + "\"", false);
                        // The tooltip shows the formatted value and a time zone name: the data's
                        // FORMAT_TIMEZONE when it is greater than 0, otherwise the current user's
                        // zone. The same format call then fills the visible cell.
                        if (formatTimeZone > 0)
                          pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, dateValue, formatString, formatCulture, formatTimeZone) + "\n" + TimeZoneInformation.GetTimeZone(formatTimeZone).DisplayName + "\">", false);
                        else
                          pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, dateValue, formatString, formatCulture, formatTimeZone) + "\n" + pageController.CurrentUserTimeZone.DisplayName + "\">", false);
                        pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime(pageController, dateValue, formatString, formatCulture, formatTimeZone) + "</span></td>");
                      }
                      else
                      {
                        // A value that does not parse as a date yields a blank date cell.
                        pageController.Write("<td class=\"CellDate" + alternateClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                      }
                    }
                    else
                    {
                      // Other data types are written with their stored string value.
                      pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\">" + DataAccess.GetStringFieldValue(requestDataView[requestIndex], key, string.Empty) + "</span></td>");
                    }
                  }
                }
              }
            }
          }
          // Blank cell under the empty trailing header.
          pageController.Write("<td class=\"CellText" + alternateClass + "\"><span class=\"Label\">&nbsp;</span></td>");
          pageController.Write("</tr>");
        }
        pageController.Write("</table>");
      }
      // The FILE column bindings are written after the list table, inside a ready handler, so they
      // run once the page has loaded.
      if (!string.IsNullOrEmpty(quickViewScripts))
      {
        pageController.Write("<script type=\"text/javascript\">");
        pageController.Write("$(document).ready(function(){");
        pageController.Write(quickViewScripts, true);
        pageController.Write("});");
        pageController.Write("</script>");
      }
      pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // The footer repeats the paging links only when there are at least two pages.
      if (pageCount < 2)
        pageController.Write("<td class=\"Paging\"></td>");
      else
        pageController.Paging("ACTIVITY_INSTANCE_LIST", absolutePage, pageCount, "FORM_FILTER");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");
      pageController.Write("</body></html>");
      // Disposes the views and sets created above once all output that reads them is written; each
      // disposal is skipped when that object was never created.
      requestDataView?.Dispose();
      clientRequestsSet?.Dispose();
      actionsSet?.Dispose();
      processDataView?.Dispose();
      processDataSet?.Dispose();
      requestDataSet?.Dispose();
    }
  }
}
