/*
 * Builds the real-time statistics page for workflow requests and actions, writing all HTML and
 * script through the page controller. The user's role is checked first. Filter and sort values are
 * read from the request, the process filter is resolved, and a filter-criteria collection plus an
 * optional relevant-data SQL condition is assembled. Every count and grouped result set is fetched
 * inside one try block before any markup is written. The page then emits client scripts, hidden
 * forms that carry filter and sort state between posts, two summary tables and up to four grouped
 * tables with chart views; numeric cells drill down by posting a form to show.aspx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
  public partial class ActivityPages
  {
    /// <summary>
    /// Writes the whole report into the response and returns nothing. Failures are reported by
    /// writing an error message into the page rather than by throwing. Three stages run in a fixed
    /// order: authorization, then all queries, then HTML output. Because of that order, a failed
    /// query can only produce an error message and never a half-built report.
    /// </summary>
    public static void ShowActivityRealTimeReports(PageController pageController)
    {
      // processDescription is only filled when PortalDisplayCodeNames is false; otherwise titles
      // use the process name and this stays null. processId stays -1 until a process name is
      // resolved.
      string processDescription = null;
      string title = null;
      int processId = -1;
      // Only administrators, process folder managers and process supervisors get past this check.
      // Any other user receives a localized security error and nothing else is written for this
      // request.
      if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
      }
      else
      {
        // Posted back as the QUERY hidden field of FORM_FILTER, so that sorting or re-filtering
        // returns to this same report.
        string relevantDataQueryKey = "ACTIVITY_REAL_TIME_REPORTS";
        // Fills a localized pattern with the column names FIRSTNAME and LASTNAME to build the sort
        // key for person-name columns. The requester and participant headers compare the posted
        // sort field to this exact string to decide whether the name column is the current sort.
        string sqlFullName = pageController.GetLabel("FullNameOrderPattern", (object) "FIRSTNAME", (object) "LASTNAME");
        Hashtable htSqlParameters = new Hashtable();
        // An empty FILTER_PROCESS means no process-name filter. A FILTER_PROCESS_VERSION of "ALL"
        // means every version of the named process. A TEST value of "ALL" adds no TEST criterion.
        string processName = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
        string processVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
        string test = pageController.GetHttpParameter("TEST", "ALL");
        // Process id, typically posted from the top frame's process selector. It is -1 when absent
        // and is only used to find a name when FILTER_PROCESS is empty.
        int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
        // "--" is the sentinel for no folder filter and no category filter. Any other value is
        // parsed as an integer id further down, both when building the title and when looking up
        // the category.
        string folderFilter = pageController.GetHttpParameter("FILTER_FOLDER", "--");
        string categoryFilter = pageController.GetHttpParameter("FILTER_CATEGORY", "--");
        string linkAnchor = pageController.GetHttpParameter("LINK_ANCHOR", string.Empty);
        // Convert.ToBoolean accepts only "true" or "false" text, in any letter case. ISPOSTBACK is
        // TRUE only when the request comes from FORM_FILTER, which registers that value; this
        // decides whether column headers toggle the current sort direction.
        bool isPostBack = Convert.ToBoolean(pageController.GetHttpParameter("ISPOSTBACK", "FALSE"));
        // Each of the four grouped tables has its own sort field and direction. All of them
        // default to RESULT1 descending, so the first view lists the largest running counts first.
        string requesterSortBy = pageController.GetHttpParameter("REQUESTERSORTBY", "RESULT1");
        string requesterOrder = pageController.GetHttpParameter("REQUESTERORDER", "DESC");
        string processSortBy = pageController.GetHttpParameter("PROCESSSORTBY", "RESULT1");
        string processOrder = pageController.GetHttpParameter("PROCESSORDER", "DESC");
        string actionsByProcessSortBy = pageController.GetHttpParameter("ACTIONSBYPROCESSSORTBY", "RESULT1");
        string actionsByProcessOrder = pageController.GetHttpParameter("ACTIONSBYPROCESSORDER", "DESC");
        string participantsSortBy = pageController.GetHttpParameter("PARTICIPANTSSORTBY", "RESULT1");
        string participantsOrder = pageController.GetHttpParameter("PARTICIPANTSORDER", "DESC");
        // Popup mode hides the saved-view controls and the chart form, and makes the page blend
        // into the iframe that contains it.
        bool popupMode = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
        bool portalEnableCallingCard = pageController.PortalEnableCallingCard;
        // A license that is missing, or whose edition is neither Advanced nor Corporate, gets a
        // manager bound to the single configured provider and connection string. Advanced and
        // Corporate editions get the plural provider and connection lists plus the
        // distributed-statistics setting.
        ScoreboardManager scoreboardManager = pageController.LicenseProperties == null || pageController.LicenseProperties.Edition != LicenseProperties.Editions.Advanced && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Corporate ? new ScoreboardManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString) : new ScoreboardManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
        // When only a numeric process id was posted, the name is looked up from that id so that
        // the name-based resolution below can run. The description is fetched only if the portal
        // displays descriptions instead of code names.
        if (string.IsNullOrEmpty(processName) && filterProcessId != -1)
        {
          processName = scoreboardManager.GetProcessNameById(filterProcessId);
          if (!pageController.PortalDisplayCodeNames)
            processDescription = scoreboardManager.GetProcessDescriptionById(filterProcessId);
        }
        // Resolves the name (posted or just derived) together with the version into processId,
        // which is used by the version-specific filters. The description is then read again for
        // the resolved id and replaces any value fetched from the posted id.
        if (!string.IsNullOrEmpty(processName))
        {
          processId = scoreboardManager.GetProcessIdByProcessName(processName, processVersion, false);
          if (!pageController.PortalDisplayCodeNames)
            processDescription = scoreboardManager.GetProcessDescriptionById(processId);
        }
        // query holds extra SQL used only for supervisors with limited access rights and is empty
        // for everyone else. conditionOnRelevantData stays null when no relevant-data dataset is
        // built, and the queries then receive null.
        string query;
        string conditionOnRelevantData = null;
        // For limited-access supervisors, the relevant-data dataset is built with false as the
        // second argument and no SQL parameters are taken from it, so htSqlParameters stays an
        // empty table. The restricting query gets the ids of the named process: all versions when
        // the version is "ALL", otherwise the version parsed as an integer. With no process name
        // it gets an empty id list.
        if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
        {
          DataSet dataSet = Helper.BuildRelevantDataSet(pageController, false);
          if (dataSet != null)
            conditionOnRelevantData = scoreboardManager.GetConditionOnRelevantData(dataSet, "WFPROCESS_INST");
          query = pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("WFPROCESS_INST", string.IsNullOrEmpty(processName) ? new List<int>() : new ProcessesManager(pageController.Settings, (DataAccess) null).GetProcessIdList(processName, processVersion == "ALL" ? new int?() : new int?(Convert.ToInt32(processVersion))));
        }
        else
        {
          // For every other role, the SQL parameter table travels with the relevant-data dataset,
          // stored in the extended properties of its "Conditions" table under "SqlParameters". It
          // replaces the empty Hashtable and is passed to every query together with the condition
          // text.
          DataSet dataSet = Helper.BuildRelevantDataSet(pageController);
          if (dataSet != null)
          {
            conditionOnRelevantData = scoreboardManager.GetConditionOnRelevantData(dataSet, "WFPROCESS_INST");
            htSqlParameters = (Hashtable) dataSet.Tables["Conditions"].ExtendedProperties[(object) "SqlParameters"];
          }
          query = string.Empty;
        }
        // processes is the list of processes this user may report on, narrowed by the folder and
        // category filters. folders maps folder ids to names and is later indexed to build the
        // page title.
        DataTable processes = null;
        Hashtable folders;
        // Administrators see every folder and every process matching the folder and category
        // filters, with no supervisor or folder restriction passed.
        if (((UserIdentity) pageController.CurrentUserIdentity).IsAdministrator)
        {
          folders = scoreboardManager.GetAllFoldersForAdminUser();
          processes = scoreboardManager.GetProcessesInFolderOrCategory(folderFilter, categoryFilter, false, (Hashtable) null, false, (Hashtable) null, pageController.PortalDisplayCodeNames);
        }
        else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
        {
          // Folder managers get only the folders they manage, requested as a comma-separated id
          // list built from the keys of ProcessFoldersAsManager. Processes are then restricted to
          // those folders.
          folders = scoreboardManager.GetFoldersFromIds(StringsHelper.Join(",", (ICollection) pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys));
          processes = scoreboardManager.GetProcessesInFolderOrCategory(folderFilter, categoryFilter, false, (Hashtable) null, true, folders, pageController.PortalDisplayCodeNames);
          // A folder manager who is also a supervisor, with no folder filter set, also sees the
          // processes supervised outside the managed folders. Those rows are merged into processes
          // and the temporary table is disposed once merged.
          if (folderFilter == "--" && pageController.CurrentUserIdentity.IsProcessSupervisor)
          {
            DataTable processesInFolderOrCategory = scoreboardManager.GetProcessesInFolderOrCategory("--", categoryFilter, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, (Hashtable) null, pageController.PortalDisplayCodeNames);
            processes.Merge(processesInFolderOrCategory);
            processesInFolderOrCategory.Dispose();
          }
        }
        else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
        {
          // A supervisor who is not a folder manager has no folders, so the folder filter is
          // ignored ("--" is passed). Processes are limited to ProcessesAsSupervisor, still
          // narrowed by category.
          folders = new Hashtable();
          processes = scoreboardManager.GetProcessesInFolderOrCategory("--", categoryFilter, true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, (Hashtable) null, pageController.PortalDisplayCodeNames);
        }
        else
          folders = null;
        // Narrows the DefaultView, not the table itself. A specific version filters by the
        // resolved id, while a bare name filters by NAME with single quotes doubled for the
        // DataView expression syntax; for example, a name O'Neil becomes NAME='O''Neil'. With
        // neither, the view shows every visible process.
        if (processVersion != "ALL")
          processes.DefaultView.RowFilter = "ID_PROCESS=" + processId.ToString();
        else if (!string.IsNullOrEmpty(processName))
          processes.DefaultView.RowFilter = "NAME='" + processName.Replace("'", "''") + "'";
        // The process criterion is always present. A specific version gives ID_PROCESS equal to
        // the resolved id. Otherwise an IN list of the visible ids from the filtered view is used.
        // When nothing is visible, ID_PROCESS = -1 is used instead of dropping the criterion, so
        // an empty list does not widen the queries to every process.
        FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
        if (processVersion != "ALL")
          filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", (object) processId, "WFPROCESS_INST.ID_PROCESS", ComparisonOperators.EQUAL));
        else if (processes.DefaultView.Count > 0)
          filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", (object) Helper.Join(processes.DefaultView.ToTable(), "ID_PROCESS"), "WFPROCESS_INST.ID_PROCESS", ComparisonOperators.IN));
        else
          filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", (object) -1, "WFPROCESS_INST.ID_PROCESS", ComparisonOperators.EQUAL));
        // Compared without regard to letter case, so "all" or "All" also means no TEST filter.
        if (!test.Equals("ALL", StringComparison.OrdinalIgnoreCase))
          filterCriteriaCollection.Add(new FilterCriteria("TEST", (object) test, "WFPROCESS_INST.TEST", ComparisonOperators.EQUAL));
        // Ids of the processes left in the filtered view. They drive the two lead-time checks, and
        // an empty collection hides both by-process sections.
        System.Collections.Specialized.StringCollection processIds = Helper.DataRowValuesToStringCollection(processes.DefaultView.ToTable(), "ID_PROCESS");
        // Declared without values and assigned only inside the try block. The catch returns, so
        // every variable is definitely assigned on the path that reaches the HTML output.
        int runningRequest;
        int nbOfRequestInProgress;
        int overdueRequestInProgress;
        DataSet resultByRequester;
        DataSet forRequestByProcess;
        int runningAction;
        int actionToAssign;
        int actionToDo;
        int overdueAction;
        DataSet resultByParticipant;
        DataSet forActionByProcess;
        bool processWithLeadTimeExists;
        bool actionWithLeadTimeExists;
        // Every query receives the same criteria, relevant-data condition, parameters,
        // limited-access flag and restricting query, so all counts describe the same set of
        // requests and actions. Any exception from any query writes the generic unexpected-error
        // message with the exception and ends the method before the page header is written.
        try
        {
          runningRequest = scoreboardManager.CountNbOfRunningRequest(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          nbOfRequestInProgress = scoreboardManager.GetNbOfRequestInProgress(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          overdueRequestInProgress = scoreboardManager.CountNbOfOverdueRequestInProgress(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          resultByRequester = scoreboardManager.GetResultByRequester(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          forRequestByProcess = scoreboardManager.GetResultForRequestByProcess(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          runningAction = scoreboardManager.GetNbOfRunningAction(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          actionToAssign = scoreboardManager.GetNbOfActionToAssign(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          actionToDo = scoreboardManager.GetNbOfActionToDo(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          overdueAction = scoreboardManager.GetNbOfOverdueAction(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          resultByParticipant = scoreboardManager.GetResultByParticipant(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          forActionByProcess = scoreboardManager.GetResultForActionByProcess(filterCriteriaCollection, conditionOnRelevantData, htSqlParameters, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, query);
          // These two flags gate every overdue element. They control the overdue summary rows, the
          // overdue columns, and the extra pie options for requests and for actions respectively.
          processWithLeadTimeExists = scoreboardManager.ProcessWithLeadTimeExists(processIds);
          actionWithLeadTimeExists = scoreboardManager.ActionWithLeadTimeExists(processIds);
        }
        catch (Exception ex)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }
        // The page header is written only now, after all data was fetched without error.
        pageController.BuildHtmlHeader("Statistics", false, false, true, "HTML 5", true, false, true, "stats");
        // The product version is appended as a query string to the chart script URL, so the URL
        // changes when the version changes.
        pageController.Write("<script src=\"" + (pageController.JsFolderPath + "reportchartsvc.js?v=" + pageController.Version) + "\" type=\"text/javascript\"></script>");
        pageController.Write("<script>");
        // getTemplatePath and getTemplateExtension expose server settings to the chart script.
        // Backslashes are doubled so that a Windows path survives inside a JavaScript string
        // literal; for example, C:\t is emitted as "C:\\t".
        pageController.Write("function getTemplatePath()");
        pageController.Write("{");
        pageController.Write("return \"" + pageController.ReportsChartTemplatePath.Replace("\\", "\\\\") + "\";");
        pageController.Write("}");
        pageController.Write("function getTemplateExtension()");
        pageController.Write("{");
        pageController.Write("return \"" + pageController.ReportsChartTemplateExtension + "\";");
        pageController.Write("}");
        // Each of the four sort functions writes a direction and a field into the matching
        // FORM_FILTER hidden fields and submits. The repost then reads them back as
        // REQUESTERSORTBY/REQUESTERORDER and the other sort parameters near the top of this
        // method.
        pageController.Write("function requesterSortBy(field, sortDirection)");
        pageController.Write("{");
        pageController.Write("  document.getElementById('FORM_FILTER').REQUESTERORDER.value = sortDirection;");
        pageController.Write("  document.getElementById('FORM_FILTER').REQUESTERSORTBY.value = field;");
        pageController.Write("  document.getElementById('FORM_FILTER').submit();");
        pageController.Write("}");
        pageController.Write("function processSortBy(field, sortDirection)");
        pageController.Write("{");
        pageController.Write("  document.getElementById('FORM_FILTER').PROCESSORDER.value = sortDirection;");
        pageController.Write("  document.getElementById('FORM_FILTER').PROCESSSORTBY.value = field;");
        pageController.Write("  document.getElementById('FORM_FILTER').submit();");
        pageController.Write("}");
        pageController.Write("function actionsByProcessSortBy(field, sortDirection)");
        pageController.Write("{");
        pageController.Write("  document.getElementById('FORM_FILTER').ACTIONSBYPROCESSORDER.value = sortDirection;");
        pageController.Write("  document.getElementById('FORM_FILTER').ACTIONSBYPROCESSSORTBY.value = field;");
        pageController.Write("  document.getElementById('FORM_FILTER').submit();");
        pageController.Write("}");
        pageController.Write("function participantSortBy(field, sortDirection)");
        pageController.Write("{");
        pageController.Write("  document.getElementById('FORM_FILTER').PARTICIPANTSORDER.value = sortDirection;");
        pageController.Write("  document.getElementById('FORM_FILTER').PARTICIPANTSSORTBY.value = field;");
        pageController.Write("  document.getElementById('FORM_FILTER').submit();");
        pageController.Write("}");
        // viewResult fills FORM_USER_MANAGE from its eleven arguments and posts it to show.aspx.
        // This page passes '1' as the type for request cells and '2' for action cells. Folder and
        // category are fixed server-side from the current filters, written as hex text by
        // FormatUnicodeStringToHexa, and left empty when the filter is "--".
        pageController.Write("function viewResult(lngType,sprocess,sState,bLate,idperson,bAssigne, sparticipant,sIdUserRequester,bToAccept,bActionpasteDue,sIdProcessInst) {");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').TYPE.value=lngType;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').FOLDERS.value='" + (folderFilter == "--" ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(folderFilter)) + "';");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').ID_CATEGORY.value='" + (categoryFilter == "--" ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(categoryFilter)) + "';");
        // When the page is filtered to one process, its hex-encoded name is written into the
        // script and the sprocess argument is ignored. Otherwise the clicked row's process name,
        // or an empty string from the summary cells, is used.
        if (!string.IsNullOrEmpty(processName))
          pageController.Write("  document.getElementById('FORM_USER_MANAGE').FILTER_PROCESS.value='" + StringsHelper.FormatUnicodeStringToHexa(processName) + "';");
        else
          pageController.Write("\tdocument.getElementById('FORM_USER_MANAGE').FILTER_PROCESS.value=sprocess;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').ID_STATE.value=sState;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').LATE.value=bLate;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').PERSON_ID.value=idperson;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').ASSIGNED.value=bAssigne;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').PARTICIPANT.value=sparticipant;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').ID_USER_REQUESTER.value=sIdUserRequester;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').TO_ACCEPT.value = bToAccept;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').PASTDUE_ACTIONS.value=bActionpasteDue;");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').ID_PROCESS_INST.value=sIdProcessInst;");
        // Action drill-downs (type 2) are listed sorted by process instance id. Request
        // drill-downs leave SORTBY empty.
        pageController.Write("  if(lngType==2){");
        pageController.Write("      document.getElementById('FORM_USER_MANAGE').SORTBY.value='ID_PROCESS_INST';");
        pageController.Write("  }");
        pageController.Write("  document.getElementById('FORM_USER_MANAGE').submit();");
        pageController.Write("}");
        // On load, if a WFGEN_TOP frame exists in the parent, the value of its FILTER_PROCESSID
        // select is copied into the input with id FILTER_PROCESSID on this page. This keeps the
        // posted process id in step with the top frame's selector.
        string readyScript = "  $(document).ready(function() {                                                                      \r\n         if(parent.frames['WFGEN_TOP']){                                                              \r\n              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);    \r\n              if(select){                                                                             \r\n                  $('input#FILTER_PROCESSID').val(select.val());                                      \r\n              }                                                                                       \r\n          }                                                                                           \r\n  });                                                                                                 \r\n";
        pageController.Write(readyScript);
        pageController.Write("</script>");
        // Title with a folder filter: the label, then the folder name looked up in folders by the
        // integer id, then " / category" and " / process" when those are set. Descriptions are cut
        // by Ellipses at 70 characters. For example, folder 5, a category and a process give
        // label&nbsp;folder / category / process. A folder id missing from folders leaves only the
        // label and the space.
        if (folderFilter != "--")
        {
          title = pageController.GetLabel("RealTimeListHeaderGeneralTitleLabel") + "&nbsp;" + folders[(object) int.Parse(folderFilter)]?.ToString();
          if (categoryFilter != "--")
          {
            // The category is fetched by id. If no WFCATEGORY row comes back, no category segment
            // is added. The DataSet is disposed once the title text has been taken from it.
            DataSet categoryData = scoreboardManager.GetCategory(Convert.ToInt32(categoryFilter));
            if (categoryData.Tables["WFCATEGORY"].Rows.Count > 0)
              title = title + " / " + (pageController.PortalDisplayCodeNames ? categoryData.Tables["WFCATEGORY"].Rows[0]["NAME"].ToString() : StringsHelper.Ellipses(categoryData.Tables["WFCATEGORY"].Rows[0]["DESCRIPTION"].ToString(), 70));
            categoryData.Dispose();
          }
          if (!string.IsNullOrEmpty(processName))
            title = title + " / " + (pageController.PortalDisplayCodeNames ? processName : StringsHelper.Ellipses(processDescription, 70));
        }
        else if (categoryFilter != "--")
        {
          DataSet categoryData = scoreboardManager.GetCategory(Convert.ToInt32(categoryFilter));
          if (categoryData.Tables["WFCATEGORY"].Rows.Count > 0)
            title = pageController.GetLabel("RealTimeListHeaderGeneralTitleLabel") + "&nbsp;" + (pageController.PortalDisplayCodeNames ? categoryData.Tables["WFCATEGORY"].Rows[0]["NAME"].ToString() : StringsHelper.Ellipses(categoryData.Tables["WFCATEGORY"].Rows[0]["DESCRIPTION"].ToString(), 70));
          categoryData.Dispose();
          if (!string.IsNullOrEmpty(processName))
            title = title + " / " + (pageController.PortalDisplayCodeNames ? processName : StringsHelper.Ellipses(processDescription, 70));
        }
        else
          title = string.IsNullOrEmpty(processName) ? pageController.GetLabel("RealTimeListHeaderGeneralTitle") : pageController.GetLabel("RealTimeListHeaderGeneralTitleLabel") + "&nbsp;" + (pageController.PortalDisplayCodeNames ? processName : StringsHelper.Ellipses(processDescription, 70));
        // The header shows the current UTC time converted to the user's local time, in the short
        // date pattern followed by the short time pattern.
        string serverTime = pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
        BuildSaveWindowScripts(pageController);
        Helper.BuildListHeader(pageController, "STATISTICS", title, serverTime);
        // refreshFilter writes the chosen process id and delegator into FORM_REDIRECT and submits
        // it, which reloads this STATISTICS report in WFGEN_MAIN.
        pageController.Write("<script>\r\nfunction refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage) {   document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;\r\n   document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;\r\n   document.getElementById('FORM_REDIRECT').submit();\r\n}\r\n</script>\r\n");
        // FORM_FILTER posts back to this script in WFGEN_MAIN and carries every filter, sort and
        // relevant-data value of the current request. The sort functions and the anchor jump at
        // the end of the page depend on these fields. ISPOSTBACK=TRUE tells the next request to
        // toggle header sort directions.
        pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" target=\"WFGEN_MAIN\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
        pageController.RegisterHiddenField((object) "ISPOSTBACK", (object) "TRUE");
        pageController.RegisterHiddenField((object) "QUERY", (object) relevantDataQueryKey);
        pageController.RegisterHiddenField((object) "FILTER_FOLDER", (object) folderFilter);
        pageController.RegisterHiddenField((object) "FILTER_CATEGORY", (object) categoryFilter);
        pageController.RegisterHiddenField((object) "FILTER_PROCESS", (object) processName);
        pageController.RegisterHiddenField((object) "LINK_ANCHOR", (object) linkAnchor);
        pageController.RegisterHiddenField((object) "FILTER_PROCESS_VERSION", (object) processVersion);
        pageController.RegisterHiddenField((object) "TEST", (object) test);
        // DATE_START and DATE_CLOSE are sent empty from this form. FORM_SEARCH below carries the
        // posted dates instead.
        pageController.RegisterHiddenField((object) "DATE_START", (object) string.Empty);
        pageController.RegisterHiddenField((object) "DATE_CLOSE", (object) string.Empty);
        pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
        pageController.RegisterHiddenField((object) "PERIOD", (object) pageController.GetHttpParameter("PERIOD", string.Empty));
        pageController.RegisterHiddenField((object) "TYPECOMPARE", (object) pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
        pageController.RegisterHiddenField((object) "TYPESQL", (object) pageController.GetHttpParameter("TYPESQL", string.Empty));
        pageController.RegisterHiddenField((object) "NAMEDATA", (object) pageController.GetHttpParameter("NAMEDATA", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA1", (object) pageController.GetHttpParameter("VALUEDATA1", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA2", (object) pageController.GetHttpParameter("VALUEDATA2", string.Empty));
        pageController.RegisterHiddenField((object) "REQUESTERSORTBY", (object) requesterSortBy);
        pageController.RegisterHiddenField((object) "REQUESTERORDER", (object) requesterOrder);
        pageController.RegisterHiddenField((object) "PARTICIPANTSSORTBY", (object) participantsSortBy);
        pageController.RegisterHiddenField((object) "PARTICIPANTSORDER", (object) participantsOrder);
        pageController.RegisterHiddenField((object) "PROCESSSORTBY", (object) processSortBy);
        pageController.RegisterHiddenField((object) "PROCESSORDER", (object) processOrder);
        pageController.RegisterHiddenField((object) "ACTIONSBYPROCESSSORTBY", (object) actionsByProcessSortBy);
        pageController.RegisterHiddenField((object) "ACTIONSBYPROCESSORDER", (object) actionsByProcessOrder);
        pageController.RegisterHiddenField((object) "DELROW", (object) pageController.GetHttpParameter("DELROW", string.Empty));
        string actionsByProcessNextOrder;
        string participantsNextOrder;
        string requesterNextOrder;
        string processNextOrder;
        // Sets the direction each table's currently sorted column header will request next. On a
        // first load every table starts at ASC. On a postback the posted direction is flipped; for
        // example, REQUESTERORDER=DESC gives requesterNextOrder=ASC, and ASC or asc gives DESC.
        if (!isPostBack)
        {
          actionsByProcessNextOrder = "ASC";
          participantsNextOrder = "ASC";
          requesterNextOrder = "ASC";
          processNextOrder = "ASC";
        }
        else
        {
          actionsByProcessNextOrder = actionsByProcessOrder.Equals("ASC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
          participantsNextOrder = participantsOrder.Equals("ASC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
          requesterNextOrder = requesterOrder.Equals("ASC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
          processNextOrder = processOrder.Equals("ASC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        }
        pageController.Write("</form>");
        // Saved-view controls for show.aspx are built only outside popup mode and are tied to the
        // resolved processId.
        if (!popupMode)
          pageController.BuildViewElements("show.aspx", "SEARCH_VIEW_SAVE", processId);
        // Drill-down form. Its fields start empty and viewResult fills them just before posting to
        // show.aspx as the MANAGE_INSTANCE_LIST query with VIEW_STAT=Y. TEST, version, process id
        // and the relevant-data filter values are copied from the current request so the list
        // matches the counts shown here.
        pageController.Write("<form style=\"margin:0px;\" id=\"FORM_USER_MANAGE\" action=\"show.aspx\" method=\"POST\" target=\"WFGEN_MAIN\">", false);
        pageController.RegisterHiddenField((object) "QUERY", (object) "MANAGE_INSTANCE_LIST");
        pageController.RegisterHiddenField((object) "REQUEST_QUERY", (object) "MANAGE_INSTANCE_LIST");
        pageController.RegisterHiddenField((object) "TYPE", (object) "");
        pageController.RegisterHiddenField((object) "FILTER_PROCESS", (object) "");
        pageController.RegisterHiddenField((object) "ID_STATE", (object) "");
        pageController.RegisterHiddenField((object) "DATE", (object) "");
        pageController.RegisterHiddenField((object) "DATE_TO", (object) "");
        pageController.RegisterHiddenField((object) "DATE_FROM", (object) "");
        pageController.RegisterHiddenField((object) "PARTICIPANT", (object) "");
        pageController.RegisterHiddenField((object) "PERSON", (object) "");
        pageController.RegisterHiddenField((object) "PERSON_ID", (object) "");
        pageController.RegisterHiddenField((object) "ASSIGNED", (object) "");
        pageController.RegisterHiddenField((object) "LATE", (object) "");
        pageController.RegisterHiddenField((object) "PASTDUE_ACTIONS", (object) "");
        pageController.RegisterHiddenField((object) "TO_ACCEPT", (object) "");
        pageController.RegisterHiddenField((object) "ID_USER_REQUESTER", (object) "");
        pageController.RegisterHiddenField((object) "ID_PROCESS_INST", (object) "");
        pageController.RegisterHiddenField((object) "VIEW_STAT", (object) "Y");
        pageController.RegisterHiddenField((object) "FOLDERS", (object) "");
        pageController.RegisterHiddenField((object) "ID_CATEGORY", (object) "");
        pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
        pageController.RegisterHiddenField((object) "SORTBY", (object) "");
        pageController.RegisterHiddenField((object) "TEST", (object) test);
        pageController.RegisterHiddenField((object) "FILTER_PROCESS_VERSION", (object) processVersion);
        pageController.RegisterHiddenField((object) "TYPECOMPARE", (object) pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
        pageController.RegisterHiddenField((object) "TYPESQL", (object) pageController.GetHttpParameter("TYPESQL", string.Empty));
        pageController.RegisterHiddenField((object) "NAMEDATA", (object) pageController.GetHttpParameter("NAMEDATA", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA1", (object) pageController.GetHttpParameter("VALUEDATA1", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA2", (object) pageController.GetHttpParameter("VALUEDATA2", string.Empty));
        pageController.RegisterHiddenField((object) "DELROW", (object) pageController.GetHttpParameter("DELROW", string.Empty));
        pageController.Write("</form>");
        // Target of refreshFilter. It reloads the STATISTICS query for a process id and delegator
        // chosen on the client.
        pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">", false);
        pageController.RegisterHiddenField((object) "QUERY", (object) "STATISTICS");
        pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
        pageController.RegisterHiddenField((object) "ID_USER_DELEGATOR", (object) "");
        pageController.Write("</form>");
        // Search form for the STATISTICS query. It carries the current filters and also the posted
        // PERIOD, DATE_START and DATE_CLOSE values. It has no target attribute, so it posts into
        // the frame that contains this page.
        pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_SEARCH\" action=\"" + pageController.ScriptPath + "\">", false);
        pageController.RegisterHiddenField((object) "QUERY", (object) "STATISTICS");
        pageController.RegisterHiddenField((object) "NEWPROCESS", (object) "FALSE");
        pageController.RegisterHiddenField((object) "TYPE", (object) "");
        pageController.RegisterHiddenField((object) "FILTER_PROCESS", (object) processName);
        pageController.RegisterHiddenField((object) "FILTER_PROCESS_VERSION", (object) processVersion);
        pageController.RegisterHiddenField((object) "FILTER_FOLDER", (object) folderFilter);
        pageController.RegisterHiddenField((object) "FILTER_CATEGORY", (object) categoryFilter);
        pageController.RegisterHiddenField((object) "PERIOD", (object) pageController.GetHttpParameter("PERIOD", string.Empty));
        pageController.RegisterHiddenField((object) "DATE_START", (object) pageController.GetHttpParameter("DATE_START", string.Empty));
        pageController.RegisterHiddenField((object) "DATE_CLOSE", (object) pageController.GetHttpParameter("DATE_CLOSE", string.Empty));
        pageController.RegisterHiddenField((object) "TEST", (object) test);
        pageController.RegisterHiddenField((object) "FILTER_PROCESSID", (object) filterProcessId);
        pageController.RegisterHiddenField((object) "TYPECOMPARE", (object) pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
        pageController.RegisterHiddenField((object) "TYPESQL", (object) pageController.GetHttpParameter("TYPESQL", string.Empty));
        pageController.RegisterHiddenField((object) "NAMEDATA", (object) pageController.GetHttpParameter("NAMEDATA", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA1", (object) pageController.GetHttpParameter("VALUEDATA1", string.Empty));
        pageController.RegisterHiddenField((object) "VALUEDATA2", (object) pageController.GetHttpParameter("VALUEDATA2", string.Empty));
        pageController.RegisterHiddenField((object) "DELROW", (object) pageController.GetHttpParameter("DELROW", string.Empty));
        pageController.Write("</form>");
        Helper.BuildChartHiddenForm(pageController);
        // In popup mode the page becomes transparent, and the report links and chart form are
        // hidden. In the parent window, the container two levels above this iframe is shown and
        // its loading indicator is hidden, which uses window.frameElement and the parent's jQuery.
        if (popupMode)
        {
          pageController.Write("<script>");
          pageController.Write("$(\"html\").css(\"background-color\", \"transparent\");");
          pageController.Write("$(\"body\").addClass(\"ReportPagePopup\");");
          pageController.Write("$(\".ReportLinks\").css(\"display\", \"none\");");
          pageController.Write("$(\"#HiddenChartForm\").css(\"display\", \"none\");");
          pageController.Write("window.parent.$(\"#\"+window.frameElement.id).parent().parent().css(\"display\",\"block\");");
          pageController.Write("window.parent.$(\"#\"+window.frameElement.id).parent().find(\"#loading-indicator-wrapper\").hide();");
          pageController.Write("</script>");
        }
        pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("RealTimeListHeaderRequest") + "</span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("RealTimeListHeaderGeneral") + "</span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
        // Row classes alternate starting with "Row". The overdue row is optional, so the flag is
        // toggled only for rows that are actually written and the stripes stay alternating either
        // way.
        bool requestRow = true;
        pageController.Write("<tr class=\"" + (requestRow ? "Row" : "AltRow") + "\">");
        pageController.Write("<td class=\"InformationCellText\">", false);
        pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListRunningRequests") + "</span></td>");
        // A count becomes a clickable drill-down only when it is above zero; a zero is plain text.
        // Clicking lists requests of type 1 in the 'open' state with no other narrowing.
        pageController.Write(runningRequest > 0 ? "<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('1','','open','','','','','','','','')\">" : "<td class=\"InformationCellNumeric\">", false);
        pageController.Write("<span class=\"Label\">" + runningRequest.ToString() + "</span></td>");
        pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // The overdue-requests row appears only when some visible process has a lead time. Its
        // link passes 'ON' as the late argument.
        if (processWithLeadTimeExists)
        {
          requestRow = !requestRow;
          pageController.Write("<tr class=\"" + (requestRow ? "Row" : "AltRow") + "\">");
          pageController.Write("<td class=\"InformationCellText\">", false);
          pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListOverdueRequestsInProgress") + "</span></td>");
          if (overdueRequestInProgress > 0)
            pageController.Write("<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('1','','open','ON','','','','','','','')\">");
          else
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
          pageController.Write("<span class=\"Label\">" + overdueRequestInProgress.ToString() + "</span></td>");
          pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");
        }
        requestRow = !requestRow;
        pageController.Write("<tr class=\"" + (requestRow ? "Row" : "AltRow") + "\">");
        pageController.Write("<td class=\"InformationCellText\">", false);
        pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListRequestInProgress") + "</span></td>");
        // The in-progress link passes 'ON' in the tenth argument, which viewResult writes into
        // PASTDUE_ACTIONS.
        if (nbOfRequestInProgress > 0)
          pageController.Write("<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('1','','open','','','','','','','ON','')\">");
        else
          pageController.Write("<td class=\"InformationCellNumeric\">", false);
        pageController.Write("<span class=\"Label\">" + nbOfRequestInProgress.ToString() + "</span></td>");
        pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // The section name is the prefix for the element ids DataViewType and TableData. It is
        // also passed to showView and BuildChartHtml, which tie the select, the table and the
        // chart together.
        string requestSection = "RequestsByRequester";
        pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><a name=\"REQUESTER_GENERAL\"></a><span class=\"Label\">" + pageController.GetLabel("RealTimeListByRequester") + "</span></td>");
        // The table-or-chart selector is written only when there is data. Each chart option value
        // holds a localized title, an empty field, Master, the chart kind and, for pies, a number.
        // Without lead times the third pie's number drops from 5 to 4, the same case in which
        // RESULT2 is removed from the chart data below.
        if (resultByRequester.Tables["Result"].Rows.Count > 0)
        {
          pageController.Write("<td class=\"CellDisplayView\">", false);
          pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequestsByRequesterViewTypeLabel") + "</span>", false);
          pageController.Write("<select class=\"Select\" id=\"" + requestSection + "DataViewType\" onchange=\"showView(this.value, '" + requestSection + "', true);\">", false);
          pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeRequestsByRequesterDataTable") + "</option>", false);
          pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByRequesterTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("RealTimeRequestsByRequester_Bar") + "</option>", false);
          pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByRequesterTitle_1_Pie") + ",,Master,Master_Pie,3\">" + pageController.GetLabel("RealTimeRequestsByRequester_1_Pie") + "</option>", false);
          if (processWithLeadTimeExists)
          {
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByRequesterTitle_2_Pie") + ",,Master,Master_Pie,4\">" + pageController.GetLabel("RealTimeRequestsByRequester_2_Pie") + "</option>", false);
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByRequesterTitle_3_Pie") + ",,Master,Master_Pie,5\">" + pageController.GetLabel("RealTimeRequestsByRequester_3_Pie") + "</option>", false);
          }
          else
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByRequesterTitle_3_Pie") + ",,Master,Master_Pie,4\">" + pageController.GetLabel("RealTimeRequestsByRequester_3_Pie") + "</option>", false);
          pageController.Write("</select>", false);
          pageController.Write("</td>");
        }
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("<div id=\"" + requestSection + "TableData\">");
        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        // Each header gets its sort key, label, the current sort field and the direction it will
        // request. The column currently sorted requests the toggled direction; other columns
        // request ASC for the name and DESC for counts. For example, after sorting by RESULT1
        // descending, the RESULT1 header offers ASC and RESULT3 offers DESC.
        pageController.ShowListColHeaderStatisticsActivity(sqlFullName, pageController.GetLabel("RealTimeListRequester"), requesterSortBy, requesterSortBy == sqlFullName ? requesterNextOrder : "ASC", "auto", "CellHeaderText", "BYREQUESTER");
        pageController.ShowListColHeaderStatisticsActivity("RESULT1", pageController.GetLabel("RealTimeListRunning"), requesterSortBy, requesterSortBy == "RESULT1" ? requesterNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYREQUESTER");
        if (processWithLeadTimeExists)
          pageController.ShowListColHeaderStatisticsActivity("RESULT2", pageController.GetLabel("RealTimeListInProgressWithOverdue"), requesterSortBy, requesterSortBy == "RESULT2" ? requesterNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYREQUESTER");
        pageController.ShowListColHeaderStatisticsActivity("RESULT3", pageController.GetLabel("RealTimeListInProgressWithOverdueAction"), requesterSortBy, requesterSortBy == "RESULT3" ? requesterNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYREQUESTER");
        pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // The row limit from ReportsTopRequestersNumber is applied first and the user's sort
        // afterwards; the loop then reads the sorted DefaultView. When there are no rows, the
        // table and div are only closed.
        if (resultByRequester.Tables["Result"].Rows.Count > 0)
        {
          Helper.ApplyDataTableRowsLimit(resultByRequester, "Result", pageController.ReportsTopRequestersNumber);
          Helper.SortDataTable(resultByRequester, "Result", requesterSortBy, requesterOrder);
          IEnumerator enumerator = resultByRequester.Tables["Result"].DefaultView.GetEnumerator();
          // The flag starts false and is flipped before the first row is written, so the first
          // data row gets "Row".
          bool requesterRow = false;
          while (enumerator.MoveNext())
          {
            DataRowView current = (DataRowView) enumerator.Current;
            // Missing column values fall back to 0 or an empty string, so an empty count cell
            // shows 0 and gets no link.
            int userId = DataAccess.GetInt32FieldValue((DataRowView) current, "ID", 0);
            string firstName = DataAccess.GetStringFieldValue((DataRowView) current, "FIRSTNAME", "");
            string lastName = DataAccess.GetStringFieldValue((DataRowView) current, "LASTNAME", "");
            // The displayed name comes from FullNamePattern, a different label from the
            // FullNameOrderPattern sort key, and is HTML-encoded before output.
            string fullName = pageController.GetLabel("FullNamePattern", (object) firstName, (object) lastName);
            int running = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT1", 0);
            int overdue = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT2", 0);
            int withOverdueAction = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT3", 0);
            requesterRow = !requesterRow;
            pageController.Write("<tr class=\"" + (requesterRow ? "Row" : "AltRow") + "\">");
            pageController.Write("<td class=\"CellText\"><span class=\"Label\">", false);
            // With calling cards enabled, the name opens the calling-card dialog for the user id.
            // Otherwise it is shown as plain disabled text.
            if (portalEnableCallingCard)
              pageController.Write("<a href=\"javascript:openDialogCallingCard(" + userId.ToString() + ");\" class=\"CallingCardLink\">" + pageController.Server.HtmlEncode(fullName) + "</a></span></td>");
            else
              pageController.Write("<span class=\"DisabledCallingCard\">" + pageController.Server.HtmlEncode(fullName) + "</span>");
            // Per-requester drill-downs pass the requester's id as the person argument, which
            // viewResult stores in PERSON_ID. The three cells add nothing, late 'ON', or past-due
            // 'ON' respectively.
            if (running > 0)
              pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','','open','','" + userId.ToString() + "','','','','','','')\">", false);
            else
              pageController.Write("<td class=\"CellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + running.ToString() + "</span></td>");
            if (processWithLeadTimeExists)
            {
              if (overdue > 0)
                pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','','open','ON','" + userId.ToString() + "','','','','','','')\">", false);
              else
                pageController.Write("<td class=\"CellNumeric\">", false);
              pageController.Write("<span class=\"Label\">" + overdue.ToString() + "</span></td>");
            }
            if (withOverdueAction > 0)
              pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','','open','','" + userId.ToString() + "','','','','','ON','')\">", false);
            else
              pageController.Write("<td class=\"CellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + withOverdueAction.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");
          }
          pageController.Write("</table>");
          pageController.Write("</div>");
          // After the HTML loop, which reads ID and the original column names, the DataSet is
          // reshaped for the chart. Helper columns are dropped, rows are re-sorted ascending by
          // RESULT1, and the count columns are renamed to their localized labels. Renaming or
          // removing earlier would break the loop's lookups by name.
          resultByRequester.Tables[0].Columns.Remove("r3");
          resultByRequester.Tables[0].Columns.Remove("ID");
          resultByRequester.Tables[0].Columns.Remove("PROCESSNAME");
          Helper.SortDataTable(resultByRequester, "Result", "RESULT1", "ASC");
          resultByRequester.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel("RealTimeListRequester");
          resultByRequester.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel("RealTimeListRunning");
          // Without lead times the overdue column is removed rather than renamed, so the chart has
          // no series for it.
          if (processWithLeadTimeExists)
            resultByRequester.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdue");
          else
            resultByRequester.Tables[0].Columns.Remove("RESULT2");
          resultByRequester.Tables[0].Columns["RESULT3"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdueAction");
          Helper.BuildChartHtml(pageController, requestSection, resultByRequester);
        }
        else
        {
          pageController.Write("</table>");
          pageController.Write("</div>");
        }
        resultByRequester.Dispose();
        // The by-process breakdown is shown only when some process is visible and no process-name
        // filter is set. The result set is disposed after this block in both cases.
        if (processIds.Count > 0 && string.IsNullOrEmpty(processName))
        {
          requestSection = "RequestsByProcess";
          pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"Cell\"><a name=\"PROCESS_GENERAL\"></a><span class=\"Label\">" + pageController.GetLabel("RealTimeListByProcess") + "</span></td>");
          // Pie options number 1 to 3 with lead times. Without them, the third pie option takes
          // number 2.
          if (forRequestByProcess.Tables["Result"].Rows.Count > 0)
          {
            pageController.Write("<td class=\"CellDisplayView\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("RequestsByProcessViewTypeLabel") + "</span>", false);
            pageController.Write("<select class=\"Select\" id=\"" + requestSection + "DataViewType\" onchange=\"showView(this.value, '" + requestSection + "', true);\">", false);
            pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeRequestsByProcessDataTable") + "</option>", false);
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByProcessTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("RealTimeRequestsByProcess_Bar") + "</option>", false);
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByProcessTitle_1_Pie") + ",,Master,Master_Pie,1\">" + pageController.GetLabel("RealTimeRequestsByProcess_1_Pie") + "</option>", false);
            if (processWithLeadTimeExists)
            {
              pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByProcessTitle_2_Pie") + ",,Master,Master_Pie,2\">" + pageController.GetLabel("RealTimeRequestsByProcess_2_Pie") + "</option>", false);
              pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByProcessTitle_3_Pie") + ",,Master,Master_Pie,3\">" + pageController.GetLabel("RealTimeRequestsByProcess_3_Pie") + "</option>", false);
            }
            else
              pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeRequestsByProcessTitle_3_Pie") + ",,Master,Master_Pie,2\">" + pageController.GetLabel("RealTimeRequestsByProcess_3_Pie") + "</option>", false);
            pageController.Write("</select>");
            pageController.Write("</td>");
          }
          pageController.Write("</tr>");
          pageController.Write("</table>");
          pageController.Write("<div id=\"" + requestSection + "TableData\">");
          pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
          pageController.Write("<tr class=\"Row\">");
          pageController.ShowListColHeaderStatisticsActivity("NAME", pageController.GetLabel("RealTimeListProcess"), processSortBy, processSortBy == "NAME" ? processNextOrder : "ASC", "auto", "CellHeaderText", "BYPROCESSREQUEST");
          pageController.ShowListColHeaderStatisticsActivity("RESULT1", pageController.GetLabel("RealTimeListRunning"), processSortBy, processSortBy == "RESULT1" ? processNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYPROCESSREQUEST");
          if (processWithLeadTimeExists)
            pageController.ShowListColHeaderStatisticsActivity("RESULT2", pageController.GetLabel("RealTimeListInProgressWithOverdue"), processSortBy, processSortBy == "RESULT2" ? processNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYPROCESSREQUEST");
          pageController.ShowListColHeaderStatisticsActivity("RESULT3", pageController.GetLabel("RealTimeListInProgressWithOverdueAction"), processSortBy, processSortBy == "RESULT3" ? processNextOrder : "DESC", "auto", "CellHeaderNumeric", "BYPROCESSREQUEST");
          pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");
          // Unlike the requester table, this body has no empty-data guard. The limit from
          // ReportsTopProcessesNumber, the sort and the closing tags run even when there are no
          // rows, and an empty table is written.
          Helper.ApplyDataTableRowsLimit(forRequestByProcess, "Result", pageController.ReportsTopProcessesNumber);
          Helper.SortDataTable(forRequestByProcess, "Result", processSortBy, processOrder);
          IEnumerator processEnumerator = forRequestByProcess.Tables["Result"].DefaultView.GetEnumerator();
          bool processRow = false;
          while (processEnumerator.MoveNext())
          {
            DataRowView current = (DataRowView) processEnumerator.Current;
            string rowProcessName = DataAccess.GetStringFieldValue((DataRowView) current, "NAME", string.Empty);
            // The name is encoded twice for the onclick attribute: first for a single-quoted
            // JavaScript string, then for HTML. For example, O'Neil becomes O\'Neil and then has
            // its quote entity-encoded. The browser decodes the attribute back to O\'Neil, which
            // the script reads as O'Neil.
            string rowProcessNameScript = pageController.Server.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(rowProcessName));
            int running = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT1", 0);
            int overdue = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT2", 0);
            int withOverdueAction = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT3", 0);
            processRow = !processRow;
            pageController.Write("<tr class=\"" + (processRow ? "Row" : "AltRow") + "\">");
            pageController.Write("<td class=\"CellText\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(rowProcessName) + "</span></td>");
            // Per-process drill-downs pass the row's process name as sprocess. That value is used
            // only when the page has no process filter of its own, which holds whenever this
            // section is shown.
            if (running > 0)
              pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','" + rowProcessNameScript + "','open','','','','','','','','')\">", false);
            else
              pageController.Write("<td class=\"CellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + running.ToString() + "</span></td>");
            if (processWithLeadTimeExists)
            {
              if (overdue > 0)
                pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','" + rowProcessNameScript + "','open','ON','','','','','','','')\">", false);
              else
                pageController.Write("<td class=\"CellNumeric\">", false);
              pageController.Write("<span class=\"Label\">" + overdue.ToString() + "</span></td>");
            }
            if (withOverdueAction > 0)
              pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('1','" + rowProcessNameScript + "','open','','','','','','','ON','')\">", false);
            else
              pageController.Write("<td class=\"CellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + withOverdueAction.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");
          }
          pageController.Write("</table>");
          pageController.Write("</div>");
          // Reshaped for the chart after the loop: sorted ascending by RESULT1 and count columns
          // renamed to labels. Unlike the requester data, no columns other than RESULT2 are
          // removed here.
          Helper.SortDataTable(forRequestByProcess, "Result", "RESULT1", "ASC");
          forRequestByProcess.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel("RealTimeListProcess");
          forRequestByProcess.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel("RealTimeListRunning");
          if (processWithLeadTimeExists)
            forRequestByProcess.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdue");
          else
            forRequestByProcess.Tables[0].Columns.Remove("RESULT2");
          forRequestByProcess.Tables[0].Columns["RESULT3"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdueAction");
          Helper.BuildChartHtml(pageController, requestSection, forRequestByProcess);
        }
        // Disposed whether or not the by-process section was written.
        forRequestByProcess.Dispose();
        pageController.Write("<div class=\"Spacer\"></div>");
        pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("RealTimeListHeaderAction") + "</span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("RealTimeListHeaderGeneral") + "</span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // The action summary restarts striping with "Row". Only the overdue-actions row depends on
        // a lead-time flag.
        bool actionRow = true;
        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"" + (actionRow ? "Row" : "AltRow") + "\">");
        pageController.Write("<td class=\"InformationCellText\">", false);
        pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListRunningAction") + "</span></td>");
        // Action drill-downs use type '2' with the 'open' state. The running-actions link adds no
        // other narrowing.
        pageController.Write(runningAction > 0 ? "<td class=\"InformationCellNumericLink\"  onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('2','','open','','','','','','','','')\">" : "<td class=\"InformationCellNumeric\">", false);
        pageController.Write("<span class=\"Label\">" + runningAction.ToString() + "</span></td>");
        pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        if (actionWithLeadTimeExists)
        {
          actionRow = !actionRow;
          pageController.Write("<tr class=\"" + (actionRow ? "Row" : "AltRow") + "\">");
          pageController.Write("<td class=\"InformationCellText\">", false);
          pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListOverdueAction") + "</span></td>");
          // Overdue actions pass 'ON' as the late argument and appear only when some visible
          // process has an action lead time.
          if (overdueAction > 0)
            pageController.Write("<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('2','','open','ON','','','','','','','')\">", false);
          else
            pageController.Write("<td class=\"InformationCellNumeric\">", false);
          pageController.Write("<span class=\"Label\">" + overdueAction.ToString() + "</span></td>");
          pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");
        }
        actionRow = !actionRow;
        pageController.Write("<tr class=\"" + (actionRow ? "Row" : "AltRow") + "\">");
        pageController.Write("<td class=\"InformationCellText\">", false);
        pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListActionToAssign") + "</span></td>");
        // Actions to assign pass 'ON' as the sixth argument, which viewResult writes into
        // ASSIGNED.
        if (actionToAssign > 0)
          pageController.Write("<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('2','','open','','','ON','','','','','')\">", false);
        else
          pageController.Write("<td class=\"InformationCellNumeric\">", false);
        pageController.Write("<span class=\"Label\">" + actionToAssign.ToString() + "</span></td>");
        pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        actionRow = !actionRow;
        pageController.Write("<tr class=\"" + (actionRow ? "Row" : "AltRow") + "\">");
        pageController.Write("<td class=\"InformationCellText\">", false);
        pageController.Write("<span class=\"MainLabel\">" + pageController.GetLabel("RealTimeListActionToDo") + "</span></td>");
        // Actions to do pass 'ON' as the ninth argument, which viewResult writes into TO_ACCEPT.
        if (actionToDo > 0)
          pageController.Write("<td class=\"InformationCellNumericLink\" onmouseover=\"this.className='InformationCellNumericLinkHighLight'\" onmouseout=\"this.className='InformationCellNumericLink'\" onclick=\"viewResult('2','','open','','','','','','ON','','')\">", false);
        else
          pageController.Write("<td class=\"InformationCellNumeric\">", false);
        pageController.Write("<span class=\"Label\">" + actionToDo.ToString() + "</span></td>");
        pageController.Write("<td class=\"InformationCellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // Participant breakdown of actions. Its selector reuses the ActionsByProcessViewTypeLabel
        // text. Pie option 4 exists only with action lead times.
        string actionSection = "ActionsByParticipant";
        pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Cell\"><a name=\"PARTICIPANT_GENERAL\"></a><span class=\"Label\">" + pageController.GetLabel("RealTimeListByParticipant") + "</span></td>");
        if (resultByParticipant.Tables["Result"].Rows.Count > 0)
        {
          pageController.Write("<td class=\"CellDisplayView\">", false);
          pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActionsByProcessViewTypeLabel") + "</span>", false);
          pageController.Write("<select class=\"Select\" id=\"" + actionSection + "DataViewType\" onchange=\"showView(this.value, '" + actionSection + "', true);\">", false);
          pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeActionsByParticipantDataTable") + "</option>", false);
          pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByParticipantTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("RealTimeActionsByParticipant_Bar") + "</option>", false);
          pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByParticipantTitle_1_Pie") + ",,Master,Master_Pie,3\">" + pageController.GetLabel("RealTimeActionsByParticipant_1_Pie") + "</option>", false);
          if (actionWithLeadTimeExists)
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByParticipantTitle_2_Pie") + ",,Master,Master_Pie,4\">" + pageController.GetLabel("RealTimeActionsByParticipant_2_Pie") + "</option>", false);
          pageController.Write("</select>", false);
          pageController.Write("</td>");
        }
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("<div id=\"" + actionSection + "TableData\">");
        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        // In the action tables, every column that is not the current sort requests ASC, including
        // the counts. The request tables use DESC for their count columns.
        pageController.ShowListColHeaderStatisticsActivity(sqlFullName, pageController.GetLabel("RealTimeListActor"), participantsSortBy, participantsSortBy == sqlFullName ? participantsNextOrder : "ASC", "auto", "CellHeaderText", "BYPARTICIPANT");
        pageController.ShowListColHeaderStatisticsActivity("RESULT1", pageController.GetLabel("RealTimeListRunning"), participantsSortBy, participantsSortBy == "RESULT1" ? participantsNextOrder : "ASC", "auto", "CellHeaderNumeric", "BYPARTICIPANT");
        if (actionWithLeadTimeExists)
          pageController.ShowListColHeaderStatisticsActivity("RESULT2", pageController.GetLabel("RealTimeListInProgressWithOverdue"), participantsSortBy, participantsSortBy == "RESULT2" ? participantsNextOrder : "ASC", "auto", "CellHeaderNumeric", "BYPARTICIPANT");
        pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
        // Same flow as the requester table: the limit from ReportsTopParticipantsNumber, then the
        // user's sort on the DefaultView, then one striped row per participant. An empty result
        // only closes the table and div.
        if (resultByParticipant.Tables["Result"].Rows.Count > 0)
        {
          Helper.ApplyDataTableRowsLimit(resultByParticipant, "Result", pageController.ReportsTopParticipantsNumber);
          Helper.SortDataTable(resultByParticipant, "Result", participantsSortBy, participantsOrder);
          IEnumerator enumerator = resultByParticipant.Tables["Result"].DefaultView.GetEnumerator();
          bool participantRow = false;
          while (enumerator.MoveNext())
          {
            DataRowView current = (DataRowView) enumerator.Current;
            int userId = DataAccess.GetInt32FieldValue((DataRowView) current, "ID", 0);
            string firstName = DataAccess.GetStringFieldValue((DataRowView) current, "FIRSTNAME", "");
            string lastName = DataAccess.GetStringFieldValue((DataRowView) current, "LASTNAME", "");
            string fullName = pageController.GetLabel("FullNamePattern", (object) firstName, (object) lastName);
            int running = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT1", 0);
            int overdue = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT2", 0);
            participantRow = !participantRow;
            pageController.Write("<tr class=\"" + (participantRow ? "Row" : "AltRow") + "\">");
            pageController.Write("<td class=\"CellText\"><span class=\"Label\">", false);
            if (portalEnableCallingCard)
              pageController.Write("<a href=\"javascript:openDialogCallingCard(" + userId.ToString() + ");\" class=\"CallingCardLink\">" + pageController.Server.HtmlEncode(fullName) + "</a></span></td>");
            else
              pageController.Write("<span class=\"DisabledCallingCard\">" + pageController.Server.HtmlEncode(fullName) + "</span>");
            // Per-participant drill-downs pass the participant's id as the person argument, with
            // type '2'. The overdue cell exists only with action lead times and adds late 'ON'.
            if (running > 0)
              pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('2','','open','','" + userId.ToString() + "','','','','','','')\">", false);
            else
              pageController.Write("<td class=\"CellNumeric\">", false);
            pageController.Write("<span class=\"Label\">" + running.ToString() + "</span></td>");
            if (actionWithLeadTimeExists)
            {
              if (overdue > 0)
                pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('2','','open','ON','" + userId.ToString() + "','','','','','','')\">", false);
              else
                pageController.Write("<td class=\"CellNumeric\">", false);
              pageController.Write("<span class=\"Label\">" + overdue.ToString() + "</span></td>");
            }
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");
          }
          pageController.Write("</table>");
          pageController.Write("</div>");
          // Only ID is removed before charting, after the loop has used it for links. The
          // remaining columns are re-sorted ascending and renamed to localized labels.
          resultByParticipant.Tables[0].Columns.Remove("ID");
          Helper.SortDataTable(resultByParticipant, "Result", "RESULT1", "ASC");
          resultByParticipant.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel("RealTimeListActor");
          resultByParticipant.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel("RealTimeListRunning");
          if (actionWithLeadTimeExists)
            resultByParticipant.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdue");
          else
            resultByParticipant.Tables[0].Columns.Remove("RESULT2");
          Helper.BuildChartHtml(pageController, actionSection, resultByParticipant);
        }
        else
        {
          pageController.Write("</table>");
          pageController.Write("</div>");
        }
        resultByParticipant.Dispose();
        // Actions by process follow the same visibility rule as requests by process: some visible
        // process and no process-name filter. In this section the result set is disposed inside
        // the block.
        if (processIds.Count > 0 && string.IsNullOrEmpty(processName))
        {
          actionSection = "ActionsByProcess";
          pageController.Write("<table class=\"TableHeader\" cellspacing=\"0\" cellpadding=\"0\">");
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"Cell\"><a name=\"ACTIVITY_GENERAL\"></a><span class=\"Label\">" + pageController.GetLabel("RealTimeListByProcess") + "</span></td>");
          if (forActionByProcess.Tables["Result"].Rows.Count > 0)
          {
            pageController.Write("<td class=\"CellDisplayView\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActionsByProcessViewTypeLabel") + "</span>", false);
            pageController.Write("<select class=\"Select\" id=\"" + actionSection + "DataViewType\" onchange=\"showView(this.value, '" + actionSection + "', true);\">", false);
            pageController.Write("<option selected=\"selected\" value=\"TableDataView\">" + pageController.GetLabel("RealTimeActionsByProcessDataTable") + "</option>", false);
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByProcessTitle_Bar") + ",,Master,Master_Bar\">" + pageController.GetLabel("RealTimeActionsByProcess_Bar") + "</option>", false);
            pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByProcessTitle_1_Pie") + ",,Master,Master_Pie,1\">" + pageController.GetLabel("RealTimeActionsByProcess_1_Pie") + "</option>", false);
            if (actionWithLeadTimeExists)
              pageController.Write("<option value=\"" + pageController.GetLabel("RealTimeActionsByProcessTitle_2_Pie") + ",,Master,Master_Pie,2\">" + pageController.GetLabel("RealTimeActionsByProcess_2_Pie") + "</option>", false);
            pageController.Write("</select>", false);
            pageController.Write("</td>");
          }
          pageController.Write("</tr>");
          pageController.Write("</table>");
          pageController.Write("<div id=\"" + actionSection + "TableData\">");
          pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
          pageController.Write("<tr class=\"Row\">");
          pageController.ShowListColHeaderStatisticsActivity("NAME", pageController.GetLabel("RealTimeListProcess"), actionsByProcessSortBy, actionsByProcessSortBy == "NAME" ? actionsByProcessNextOrder : "ASC", "auto", "CellHeaderText", "BYPROCESSACTION");
          pageController.ShowListColHeaderStatisticsActivity("RESULT1", pageController.GetLabel("RealTimeListRunning"), actionsByProcessSortBy, actionsByProcessSortBy == "RESULT1" ? actionsByProcessNextOrder : "ASC", "auto", "CellHeaderNumeric", "BYPROCESSACTION");
          if (actionWithLeadTimeExists)
            pageController.ShowListColHeaderStatisticsActivity("RESULT2", pageController.GetLabel("RealTimeListInProgressWithOverdue"), actionsByProcessSortBy, actionsByProcessSortBy == "RESULT2" ? actionsByProcessNextOrder : "ASC", "auto", "CellHeaderNumeric", "BYPROCESSACTION");
          pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");
          // Rows and the chart are written only when there is data. Otherwise the table and div
          // are just closed.
          if (forActionByProcess.Tables["Result"].Rows.Count > 0)
          {
            Helper.ApplyDataTableRowsLimit(forActionByProcess, "Result", pageController.ReportsTopProcessesNumber);
            Helper.SortDataTable(forActionByProcess, "Result", actionsByProcessSortBy, actionsByProcessOrder);
            IEnumerator processEnumerator = forActionByProcess.Tables["Result"].DefaultView.GetEnumerator();
            bool actionProcessRow = false;
            while (processEnumerator.MoveNext())
            {
              DataRowView current = (DataRowView) processEnumerator.Current;
              string rowProcessName = DataAccess.GetStringFieldValue((DataRowView) current, "NAME", "");
              // Encoded as for the request table: JavaScript string escaping, then HTML encoding,
              // so the name is safe inside the single-quoted onclick argument.
              string rowProcessNameScript = pageController.Server.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(rowProcessName));
              int running = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT1", 0);
              int overdue = DataAccess.GetInt32FieldValue((DataRowView) current, "RESULT2", 0);
              actionProcessRow = !actionProcessRow;
              pageController.Write("<tr class=\"" + (actionProcessRow ? "Row" : "AltRow") + "\">");
              pageController.Write("<td class=\"CellText\">", false);
              pageController.Write("<span class=\"Label\">" + pageController.Server.HtmlEncode(rowProcessName) + "</span></td>");
              if (running > 0)
                pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('2','" + rowProcessNameScript + "','open','','','','','','','','')\">", false);
              else
                pageController.Write("<td class=\"CellNumeric\">", false);
              pageController.Write("<span class=\"Label\">" + running.ToString() + "</span></td>");
              if (actionWithLeadTimeExists)
              {
                if (overdue > 0)
                  pageController.Write("<td class=\"CellNumericLink\" onmouseover=\"this.className='CellNumericLinkHighLight'\" onmouseout=\"this.className='CellNumericLink'\" onclick=\"viewResult('2','" + rowProcessNameScript + "','open','ON','','','','','','','')\">", false);
                else
                  pageController.Write("<td class=\"CellNumeric\">", false);
                pageController.Write("<span class=\"Label\">" + overdue.ToString() + "</span></td>");
              }
              pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
              pageController.Write("</tr>");
            }
            pageController.Write("</table>");
            pageController.Write("</div>");
            // Same chart reshaping as the other sections. RESULT2 is renamed when action lead
            // times exist and removed otherwise.
            Helper.SortDataTable(forActionByProcess, "Result", "RESULT1", "ASC");
            forActionByProcess.Tables[0].Columns["NAME"].ColumnName = pageController.GetLabel("RealTimeListProcess");
            forActionByProcess.Tables[0].Columns["RESULT1"].ColumnName = pageController.GetLabel("RealTimeListRunning");
            if (actionWithLeadTimeExists)
              forActionByProcess.Tables[0].Columns["RESULT2"].ColumnName = pageController.GetLabel("RealTimeListInProgressWithOverdue");
            else
              forActionByProcess.Tables[0].Columns.Remove("RESULT2");
            Helper.BuildChartHtml(pageController, actionSection, forActionByProcess);
          }
          else
          {
            pageController.Write("</table>");
            pageController.Write("</div>");
          }
          forActionByProcess.Dispose();
        }
        // After a repost, scrolls to the named anchor stored in LINK_ANCHOR, such as
        // PARTICIPANT_GENERAL written above. An empty value leaves the position unchanged.
        pageController.Write("<SCRIPT> if(document.getElementById('FORM_FILTER').LINK_ANCHOR.value!='' ){window.location.hash=document.getElementById('FORM_FILTER').LINK_ANCHOR.value;}</SCRIPT>");
        // Restores the chosen table or chart displays. This is skipped in popup mode, where the
        // view controls were not built.
        if (!popupMode)
          pageController.Write("<script>showSelectedDisplays();</script>");
        // Closes the document opened by BuildHtmlHeader. The error branches never reach this
        // point.
        pageController.Write("</body>");
        pageController.Write("</html>");
      }
    }
  }
}
