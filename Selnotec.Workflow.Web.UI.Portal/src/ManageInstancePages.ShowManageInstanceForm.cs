/*
 * Writes the supervisor search form for process instances as a full HTML page. It refuses users
 * who are in delegation mode or who are not an administrator, process folder manager or process
 * supervisor. It then reads every filter from the request, picks a ManageInstancesManager
 * according to the license edition, and writes the page head, the localized script strings and a
 * POST form named FORM_FILTER whose inputs show the posted values again. TYPE "1" and "2" switch
 * between the requests search and the actions search, which changes labels and rows. The process,
 * version, action and data rows depend on one process chosen by id or by name, limited to the ids
 * the user manages or supervises.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Portal
{
internal partial class ManageInstancePages
  {
  public static void ShowManageInstanceForm(PageController pageController)
    {
    string selectedProcessAction = null;
    bool useAdvancedGridMode;
    bool inline = false;
    bool hideActionPrefix = true;
    // The check runs before anything is written, so a refused user gets only the error page.
    // Delegation mode is refused whatever roles the user has.
    if (pageController.IsDelegationMode || (!((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor))
      {
      pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
      return;
      }
    DataSet dataSet = null;
    ManageInstancesManager instancesManager;
    // -1 is the "no value" marker for each integer parameter read here. Later branches test
    // FILTER_PROCESSID against -1 to decide whether the process selector is shown or the process
    // is fixed.
    int processId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
    int delegatedUserId = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);

    string dateSelected, dateFrom, dateTo, isoDateFrom, isoDateTo;
    dateSelected = pageController.GetHttpParameter("DATE", string.Empty);
    dateFrom = pageController.GetHttpParameter("DATE_FROM", string.Empty);
    dateTo = pageController.GetHttpParameter("DATE_TO", string.Empty);
    isoDateFrom = pageController.GetHttpParameter("DATE_FROM_ISO", string.Empty);
    isoDateTo = pageController.GetHttpParameter("DATE_TO_ISO", string.Empty);

    int selectedCategoryId = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);
    string idProcessInst = pageController.GetHttpParameter("ID_PROCESS_INST", string.Empty);
    // Defaults to "open". A value that is not offered for the current search type is replaced with
    // "open" further down, before the status list is written.
    string idState = pageController.GetHttpParameter("ID_STATE", "open", true, true);
    string period = pageController.GetHttpParameter("PERIOD", string.Empty);
    string test = pageController.GetHttpParameter("TEST", "All");
    string type = pageController.GetHttpParameter("TYPE", "1");
    string selectedProcessName = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);

    // Forces TYPE to "1" or "2". Any other posted value, including an empty one, becomes "1", so
    // every later test on type only ever sees these two values.
    if (type != "1" && type != "2")
      type = "1";

    // reportMode is true for TYPE "1". The radio for that type is labelled with
    // PortalPagesFormFilterRequests, and the TYPE "2" radio with PortalPagesFormFilterActions.
    bool reportMode = (type == "1");

    // The action filter is read only for the actions search. In the requests search
    // selectedProcessAction stays null, and the action row is never written.
    if (!reportMode)
      selectedProcessAction = pageController.GetHttpParameter("FILTER_PROCESS_ACTION", "ALL");

    // This works in three states. An absent parameter falls back to the portal default, "Y" turns
    // the option on, and any other value turns it off.
    string advancedGridMode = pageController.GetHttpParameter("ADVANCED_GRID_MODE");
    if (advancedGridMode == null)
      useAdvancedGridMode = pageController.PortalReportAdvancedViewDefault;
    else
      useAdvancedGridMode = advancedGridMode == "Y";

    bool pagingMode;
    // Same three-state rule as the advanced view: a missing ADVANCED_GRID_PAGING uses the portal
    // paging default, and otherwise only "Y" enables paging.
    if (pageController.GetHttpParameter("ADVANCED_GRID_PAGING") == null)
      pagingMode = pageController.PortalReportAdvancedViewPaging;
    else
      pagingMode = pageController.GetHttpParameter("ADVANCED_GRID_PAGING") == "Y";

    // Only the actions search shows this checkbox, so only there is the flag taken from the
    // request. Otherwise it keeps its initial true and is not written.
    if (!reportMode)
      hideActionPrefix = (pageController.GetHttpParameter("HIDE_ACTION_PREFIX") == "Y");

    // The grid state is kept only when the advanced view is on. It is echoed into a hidden
    // GRID_STATE input and is HTML-encoded there.
    string gridState = useAdvancedGridMode ? pageController.GetHttpParameter("GRID_STATE", string.Empty) : string.Empty;

    // INLINE "Y" makes the form submit into the parent window (target _parent). The flag is also
    // sent back as a hidden field so the next page keeps the same mode.
    if (pageController.GetHttpParameter("INLINE", "N").Equals("Y"))
      {
      inline = true;
      }

    int idUserAssignee = pageController.GetInt32HttpParameter("ID_USER_ASSIGNEE", -1);

    string late = pageController.GetHttpParameter("LATE", string.Empty);
    int nbDaysLate = pageController.GetInt32HttpParameter("NB_DAYS_LATE", 0);
    string participant = pageController.GetHttpParameter("PARTICIPANT", string.Empty);
    string person = pageController.GetHttpParameter("PERSON", string.Empty);
    string personUsername = pageController.GetHttpParameter("PERSON_USERNAME", string.Empty);
    string processVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");

    string assigned = pageController.GetHttpParameter("ASSIGNED", string.Empty);
    string toAccept = pageController.GetHttpParameter("TO_ACCEPT", string.Empty);

    // Paramétres de tri des colonnes de la liste
    string order = pageController.GetHttpParameter("ORDER", string.Empty);
    string sortBy = pageController.GetHttpParameter("SORTBY", string.Empty);
    string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
    string delrow = pageController.GetHttpParameter("DELROW", string.Empty);

    // Enterprise and Demo editions get a manager built from the lists of provider names and
    // connection strings, together with the distributed follow-up setting. Any other edition, or
    // no license properties at all, uses the single provider and connection string.
    if ((null != pageController.LicenseProperties))
      {
      if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise) || (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Demo))
        {
        instancesManager = new ManageInstancesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceFollowUp);
        }
      else
        {
        instancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        }
      }
    else
    instancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

    KeyedList processVersionList = new KeyedList();

    string restrictedProcessList;

    bool withReferences = true;

    // The restricted process list is passed only to GetParticipantList when the participant
    // options are built.
    restrictedProcessList = Helper.GetRestrictedProcessList(pageController);

    // A process given by id takes priority. Its name replaces any FILTER_PROCESS value that was
    // posted, so the version, action and data rows all follow the id.
    if (processId != -1)
      {
      selectedProcessName = instancesManager.GetProcessName(processId);
      }

    // Each choice uses the same text as key and label. NB_DAYS_LATE defaults to 0, which is not
    // among the keys, and the select also gets an empty first option.
    KeyedList nbDaysList = new KeyedList();
    nbDaysList.Add("1", "1");
    nbDaysList.Add("2", "2");
    nbDaysList.Add("3", "3");
    nbDaysList.Add("4", "4");
    nbDaysList.Add("5", "5");
    nbDaysList.Add("6", "6");
    nbDaysList.Add("7", "7");
    nbDaysList.Add("8", "8");
    nbDaysList.Add("9", "9");
    nbDaysList.Add("10", "10");
    nbDaysList.Add("15", "15");
    nbDaysList.Add("20", "20");
    nbDaysList.Add("30", "30");
    nbDaysList.Add("60", "60");
    nbDaysList.Add("90", "90");
    nbDaysList.Add("120", "120");
    nbDaysList.Add("240", "240");
    nbDaysList.Add("360", "360");

    // Opens the document and its head. The head stays open so that the inline script and the
    // script reference below go inside it before </head> is written.
    pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "searchform");

    pageController.Write("<script type=\"text/javascript\">");
    // Declares page globals and localized validation messages for the client scripts. The user
    // language is written into lg. Each label goes through StringsHelper.FormatUnicodeStringToHexa
    // before it is placed inside a single-quoted literal, rather than being written raw.
    pageController.Write("var lngidData = 0;\r\n" +
      "var lg='" + Helper.GetUserLanguage(pageController, true) + "';\r\n" +
      "var nbRelevantData = 0;\r\n" +
      "var delRow = '';\r\n" +
      "var delCount = 0;\r\n" +
      "var localStrings = new Array();\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldToError\"] = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldToError")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldFromLowerFieldTo\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldFromLowerFieldTo")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldRequestNumberNumeric\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldRequestNumberNumeric")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationIncorrectDataFormat\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationIncorrectDataFormat")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldFromNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldFromNotEmpty")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldToNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldToNotEmpty")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationValueMustNumeric\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationValueMustNumeric")) + "';\r\n" +
      "localStrings[\"PortalPagesFormFilterValidationFieldCompareNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldCompareNotEmpty")) + "';\r\n");
    pageController.Write("</script>\r\n");

    // Appends the application version as a query string on the script URL, so the browser requests
    // the file again when the version changes.
    pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");
    pageController.Write("</head>\r\n");


    // Focuses the request number input on load. It finds that input through the FORM_FILTER form
    // and the ID_PROCESS_INST name, so both names must stay as they are written further down.
    pageController.Write("<body class=\"Portal\" onload=\"document.getElementById('FORM_FILTER').ID_PROCESS_INST.focus();\">\r\n");

    pageController.Write("<table class=\"TitleTable\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">\r\n" +
                         "<tr class=\"Row\">\r\n" +
                         "<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormSearch") + "</span>");

    // The radio for the current type is pre-checked and has no handler. The other radio calls
    // changeResearchType with type 1 or 2. Only the switch to type 1 passes 'ID_PROCESS_INST' as
    // its fourth argument.
    pageController.Write("<div id=\"searchFormRadio\" class=\"switchRadio hiddenDivSwitchRadio\">" +
                          "<input id=\"requestRadio\" name=\"searchFormRadio\" class=\"RadioButton\"" + (type == "1" ? " checked=\"checked\"" : "onclick=\"javascript:changeResearchType('MANAGE_INSTANCE_FORM', 1, 'TRUE', 'ID_PROCESS_INST', '');\"") + " type=\"radio\">" +
                          "<label for=\"requestRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalPagesFormFilterRequests") + "</span></label>" +

                          "<input id=\"actionRadio\" name=\"searchFormRadio\" class=\"RadioButton\"" + (type == "2" ? " checked=\"checked\"" : "onclick=\"javascript:changeResearchType('MANAGE_INSTANCE_FORM', 2, 'TRUE', '', '');\"") + " type=\"radio\">" +
                          "<label for=\"actionRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalPagesFormFilterActions") + "</span></label>" +
                          "</div>");

    pageController.Write("</td>\r\n" +
                         "</tr>\r\n" +
                         "</table>");

    // The two form tags differ only in target="_parent", which inline mode adds.
    if (inline)
      {
      pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" name=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\" target=\"_parent\">", false);
      }
    else
      {
      pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" name=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      }
    // Hidden fields carry the page state from one request to the next. QUERY names this form,
    // while the search button below submits through onSubmitSearchForm with MANAGE_INSTANCE_LIST.
    pageController.RegisterHiddenField("QUERY", "MANAGE_INSTANCE_FORM");

    pageController.RegisterHiddenField("SORTBY", sortBy);
    pageController.RegisterHiddenField("ORDER", order);
    pageController.RegisterHiddenField("ID_LEVEL", string.Empty);
    pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
    pageController.RegisterHiddenField("TYPE", type);
    pageController.RegisterHiddenField("FILTER_PROCESSID", processId);
    pageController.RegisterHiddenField("ID_USER_DELEGATOR", delegatedUserId);
    // NEWPROCESS and SUPERUSER are written with fixed values. The other hidden fields repeat what
    // was read from the request or are left empty for the client scripts to fill.
    pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
    pageController.RegisterHiddenField("SORTBYDATATYPE", sortByDataType);
    pageController.RegisterHiddenField("NBRECORD", string.Empty);
    pageController.RegisterHiddenField("ID_USER_ASSIGNEE", idUserAssignee);
    pageController.RegisterHiddenField("REFRESH_DATA", string.Empty);
    pageController.RegisterHiddenField("DELROW", delrow);
    pageController.RegisterHiddenField("QUERY_FROM", string.Empty);
    pageController.RegisterHiddenField("SUPERUSER", "Y");
    pageController.RegisterHiddenField("INLINE", inline ? "Y" : "N");
    // A hidden FILTER_PROCESS is written only when the process is fixed by id. In that case the
    // FILTER_PROCESS select is not written, so the form never holds two fields with that name.
    if (processId > -1)
      {
      pageController.RegisterHiddenField("FILTER_PROCESS", selectedProcessName);
      }

    // The view number and view user id are echoed only when they were posted with a value above
    // -1, so absent values add no hidden field.
    int currentViewNumber = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", -1);
    if (currentViewNumber > -1)
      {
      pageController.RegisterHiddenField("CURRENT_NUM_VIEW", currentViewNumber);
      }
    int currentViewUserId = pageController.GetInt32HttpParameter("CURRENT_VIEW_USER_ID", -1);
    if (currentViewUserId > -1)
      {
      pageController.RegisterHiddenField("CURRENT_VIEW_USER_ID", currentViewUserId);
      }

    pageController.Write("<table class=\"ContentSearchEngine\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">\r\n" +
                          "<tr>\r\n" +
                          "<td>\r\n");

    // Avoid adding <td> and <tr> elements or the inner tables (se search header below) will not display properly on IE8
    pageController.Write("<table class=\"SearchForm\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">\r\n");

    // Shows supervisor mode options
    pageController.Write("<tr class=\"Row\">\r\n" +
                          "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterSupervisorModeTitle") + "</span></td>\r\n" +
                          "<td class=\"CellValue\" colspan=\"2\"><input type=\"radio\" name=\"supervisermode\" value=\"User\" style=\"display:inline;\" onclick=\"javascript:changeResearchType('ADVANCED_SEARCH_FORM', " + type + ", 'TRUE', '', '');\" /><span style=\"margin-right:5px\">" + pageController.GetLabel("AdvSearchPagesManageModeUser") + "</span><input type=\"radio\" name=\"supervisermode\" value=\"Supervisor\" style=\"display:inline;\" checked/><span>" + pageController.GetLabel("AdvSearchPagesManageModeSupervisor") + "</span><br></ td >\r\n" +

                          "</tr>");

    // Both checkboxes post "Y" when ticked, which is the value the three-state reads above look
    // for.
    pageController.Write("<tr class=\"Row\">" +
      "  <td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("ReportingSearchAdvancedView") + "</span></td>" +
      "  <td class=\"CellValue\" colspan=\"2\"><input class=\"CheckBox\" type=\"checkbox\" " + (useAdvancedGridMode ? "checked=\"checked\"" : "") + " name=\"ADVANCED_GRID_MODE\" value=\"Y\" id=\"ADVANCED_GRID_MODE\"  /><input name=\"GRID_STATE\" type=\"hidden\" value=\"" + HttpUtility.HtmlEncode(gridState) + "\"  /><span class=\"Label\" style=\"margin-right:5px\">" + pageController.GetLabel("ReportingSearchAdvancedViewHelper") + "</span><input class=\"CheckBox\" type=\"checkbox\" " + (pagingMode ? "checked=\"checked\"" : "") + " name=\"ADVANCED_GRID_PAGING\" value=\"Y\" id=\"ADVANCED_GRID_PAGING\"  /><span class=\"Label\">" + pageController.GetLabel("ReportingSearchAdvancedViewPaging") + "</span>  </td></tr>");

    // Shown only in the actions search. The box is pre-checked when HIDE_ACTION_PREFIX was posted
    // as "Y".
    if (!reportMode)
      {
      pageController.Write("<tr class=\"Row\">" +
        "  <td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("ReportingSearchHideActionPrefixLabel") + "</span></td>" +
        "  <td class=\"CellValue\" colspan=\"2\"><input class=\"CheckBox\" type=\"checkbox\" " + (hideActionPrefix ? "checked=\"checked\"" : "") + " name=\"HIDE_ACTION_PREFIX\" value=\"Y\" id=\"HIDE_ACTION_PREFIX\"/><span class=\"Label\">" + pageController.GetLabel("ReportingSearchHideActionPrefix") + "</span>  </td></tr>");
      }

    // The request number is limited to 10 characters in the browser. The posted value is
    // HTML-encoded before being written back into the value attribute.
    pageController.Write("<tr class=\"Row\">\r\n" +
                          "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterRequestNumber") + " </span></td>\r\n" +
                          "<td class=\"CellValue\" colspan=\"2\"><input type=\"text\" id=\"ID_PROCESS_INST\" name=\"ID_PROCESS_INST\" maxlength=\"10\" class=\"InputText\" style=\"width: 75px;\" value=\"" + pageController.Server.HtmlEncode(idProcessInst) + "\"></td>\r\n" +
                          "</tr>");
    pageController.Write("<tr class=\"Row\">");
    // The caption depends on the search type. TYPE "1" labels the field as the requester, and TYPE
    // "2" labels it as the participant name.
    if (type.Equals("1"))
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterRequester") + "</span></td>");
      }
    else
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterParticipantName") + "</span></td>");
      }
    // PERSON and PERSON_USERNAME exclude each other: typing in either clears the other. Changing
    // PERSON also resets the sort fields and ID_USER_ASSIGNEE. In the actions search the sort is
    // reset to ID_PROCESS_INST, and in the requests search it is reset to empty; the other filter
    // handlers follow the same rule.
    pageController.Write("<td class=\"CellValue\"><input type=\"text\" name=\"PERSON\" id=\"PERSON\" class=\"InputText\" style=\"width:170px;\" size=\"30\" value=\"" + pageController.Server.HtmlEncode(person) + "\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';ID_USER_ASSIGNEE.value='';document.getElementById('FORM_FILTER').PERSON_USERNAME.value = '';\" onkeypress=\"javascript:{document.getElementById('FORM_FILTER').PERSON_USERNAME.value = '';}\" /></td>");
    pageController.Write("</tr>");

    pageController.Write("<tr class=\"Row\">");
    if (type.Equals("1"))
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterRequesterUsername") + "</span></td>");
      }
    else
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterAssigneeUsername") + "</span></td>");
      }
    // This is the username counterpart of PERSON. Editing it blanks PERSON, but it leaves the sort
    // fields and ID_USER_ASSIGNEE alone.
    pageController.Write("<td class=\"CellValue\"><input type=\"text\" name=\"PERSON_USERNAME\" id=\"PERSON_USERNAME\" class=\"InputText\" style=\"width:170px;\" value=\"" + pageController.Server.HtmlEncode(personUsername) + "\" onchange=\"javascript:{document.getElementById('FORM_FILTER').PERSON.value = '';}\" onkeypress=\"javascript:{document.getElementById('FORM_FILTER').PERSON.value = '';}\" /></td>");
    pageController.Write("</tr>");

    pageController.Write("<tr class=\"Row\">");
    if (type.Equals("1"))
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterRequesterParticipant") + "</span>");
      }
    else
      {
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterParticipant") + "</span>");
      }
    pageController.Write("<td class=\"CellValue\" >", false);
    pageController.Write("<select name=\"PARTICIPANT\" class=\"Select\" style=\"width: 300px;\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';\">", false);
    pageController.Write("<option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterAll") + "</option>", false);
    // The participant options come from the manager, filtered by search type, restricted process
    // list, selected process name and version. The posted PARTICIPANT is marked as selected, and
    // the empty "all" option is written first.
    pageController.BuildSelectOptions(instancesManager.GetParticipantList(type, restrictedProcessList, pageController.GetLabel("PortalPagesFormFilterProcess"), selectedProcessName, processVersion), participant);
    pageController.Write("</select></td>");
    pageController.Write("</tr>");

    pageController.Write("<tr class=\"Row\">");
    pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterPastDue") + "</span></td>");
    pageController.Write("<td class=\"CellValue\" colspan=\"2\">", false);
    // LATE is checked only when the posted value is exactly "ON", which is the value the checkbox
    // itself submits. The comparison is case-sensitive.
    if (late.Equals("ON"))
      {
      pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" checked=\"checked\" name=\"LATE\" id=\"LATE\" value=\"ON\" onclick=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';\" />", false);
      }
    else
      {
      pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" name=\"LATE\" id=\"LATE\" value=\"ON\" onclick=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';\" />", false);
      }
    pageController.Write("<span class=\"Label\"> " + pageController.GetLabel("PortalPagesFormFilterOfMoreThan") + " </span>", false);
    pageController.Write("<select name=\"NB_DAYS_LATE\" id=\"NB_DAYS_LATE\" class=\"Select\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';\">", false);
    pageController.Write("<option value=\"\"></option>", false);
    // Marks the option whose key matches NB_DAYS_LATE. The empty option written just before it is
    // the only choice with no day count.
    pageController.BuildSelectOptions(nbDaysList, nbDaysLate);
    pageController.Write("</select>", false);
    pageController.Write("<span class=\"Label\"> " + pageController.GetLabel("PortalPagesFormFilterDays") + "</span>", false);
    pageController.Write("</td>");
    pageController.Write("</tr>");

    // The not-assigned and to-accept rows exist only in the actions search. Their checkboxes have
    // no value attribute, so a browser posts "on". The ToUpper comparison turns that into "ON" and
    // re-checks the box.
    if (!type.Equals("1"))
      {
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterNotAssigned") + "</span></td>");
      pageController.Write("<td class=\"CellValue\" colspan=\"2\">", false);
      pageController.Write(assigned.ToUpper().Equals("ON") ? "<input class=\"CheckBox\" type=\"checkbox\" checked=\"checked\" name=\"ASSIGNED\" id=\"ASSIGNED\" onclick=\"SORTBY.value='ID_PROCESS_INST';ORDER.value='';SORTBYDATATYPE.value='';\" />" : "<input class=\"CheckBox\" type=\"checkbox\" name=\"ASSIGNED\" id=\"ASSIGNED\" onclick=\"SORTBY.value='ID_PROCESS_INST';ORDER.value='';SORTBYDATATYPE.value='';\" />", false);
      pageController.Write("</td></tr>");

      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterToAccept") + "</span></td>");
      pageController.Write("<td class=\"CellValue\" colspan=\"2\">", false);
      pageController.Write(toAccept.ToUpper().Equals("ON") ? "<input class=\"CheckBox\" type=\"checkbox\" checked=\"checked\" name=\"TO_ACCEPT\" id=\"TO_ACCEPT\" onclick=\"SORTBY.value='ID_PROCESS_INST';ORDER.value='';SORTBYDATATYPE.value='';\" />" : "<input class=\"CheckBox\" type=\"checkbox\" name=\"TO_ACCEPT\" id=\"TO_ACCEPT\" onclick=\"SORTBY.value='ID_PROCESS_INST';ORDER.value='';SORTBYDATATYPE.value='';\" />", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      }

    // TEST offers All, Y and N, with "All" as the default. A posted value outside these three
    // marks no option, and the browser then shows the first one.
    pageController.Write("<tr class=\"Row\">\r\n" +
                          "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateMode") + "</span></td>\r\n" +
                          "<td class=\"CellValue\" colspan=\"2\"><select name=\"TEST\" id=\"TEST\" class=\"Select\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value=''\"><option " + (test == "All" ? "selected=\"selected\"" : string.Empty) + " value=\"All\">" + pageController.GetLabel("PortalPagesFormFilterAll") + " </option><option " + (test == "Y" ? "selected=\"selected\"" : string.Empty) + " value=\"Y\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateTest") + " </option><option " + (test == "N" ? "selected=\"selected\"" : string.Empty) + " value=\"N\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateReal") + "</option></select></td>\r\n" +
                          "</tr>\r\n");

    pageController.Write("<tr class=\"Row\">\r\n" +
                          "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterStatus") + "</span></td>\r\n" +
                          "<td class=\"CellValue\" colspan=\"2\"><select id=\"ID_STATE\" name=\"ID_STATE\" class=\"Select\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\">", false);
    // The empty key stands for all states. The two open sub-states are added only for the actions
    // search, so a status chosen in the actions search may be missing after switching to the
    // requests search.
    KeyedList idStateValues = new KeyedList();
    idStateValues.Add(string.Empty, pageController.GetLabel("PortalPagesFormFilterAll"));
    idStateValues.Add("allExceptClosedAborted", pageController.GetLabel("PortalPagesFormFilterStatusAllExceptClosedCancelled"));
    idStateValues.Add("open", pageController.GetLabel("PortalPagesFormFilterStatusOpen"));
    if (type != "1")
      {
      idStateValues.Add("open.not_running.not_started", pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenNotRunningNotStarted"));
      idStateValues.Add("open.running", pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenRunning"));
      }
    idStateValues.Add("closed", pageController.GetLabel("PortalPagesFormFilterStatusClosed"));
    idStateValues.Add("closed.completed", pageController.GetLabel("PortalPagesFormFilterStatusClosedCompleted"));
    idStateValues.Add("closed.aborted", pageController.GetLabel("PortalPagesFormFilterStatusClosedCancelled"));
    // For example, "open.running" posted with TYPE "1" is not among the keys, so the status falls
    // back to "open" before the options are built.
    if (!idStateValues.Contains(idState))
      {
      idState = "open"; // For valid value (between all other : we can have idState corresponding to another process state if user change process in the form)
      }
    pageController.BuildSelectOptions(idStateValues, idState);

    pageController.Write("</select></td>\r\n" +
                          "</tr>\r\n", false);

    pageController.Write("</select></td>\r\n" +
                          "</tr>\r\n");

    // Create a filter of restricted processes
    List<int> idProcessesList = new List<int>();
    // Builds the distinct set of process ids the identity manages or supervises. Each id is added
    // once, even when it appears in both dictionaries. This list limits the process selector and
    // the version list below.
    if (!pageController.IsDelegationMode)
      {
      foreach (int id in pageController.CurrentUserIdentity.ProcessesAsManager.Keys)
        {
        if (!idProcessesList.Contains(id))
          idProcessesList.Add(id);
        }
      foreach (int id in pageController.CurrentUserIdentity.ProcessesAsSupervisor.Keys)
        {
        if (!idProcessesList.Contains(id))
          idProcessesList.Add(id);
        }
      }
    else
      {
      foreach (int id in ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsManager.Keys)
        {
        if (!idProcessesList.Contains(id))
          idProcessesList.Add(id);
        }
      foreach (int id in ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsSupervisor.Keys)
        {
        if (!idProcessesList.Contains(id))
          idProcessesList.Add(id);
        }
      }

    // The process table stays null when the process is fixed by id. The later version and action
    // conditions therefore rely on processId != -1 in that case.
    DataTable filterProcessDataTable = null;
    if (processId == -1)
      {
      // The category row appears only when at least one category exists. Choosing a category calls
      // changeProcess with 'CATEGORY' as its second argument.
      if (instancesManager.GetCategoryCount() != 0)
        {
        pageController.Write("<tr class=\"Row\">\r\n" +
                              "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterCategory") + "</span></td>\r\n" +
                              "<td class=\"CellValue\" colspan=\"2\"><select id=\"ID_CATEGORY\" name=\"ID_CATEGORY\" class=\"Select\" style=\"width: 300px;\" onchange=\"changeProcess('','CATEGORY');\"><option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterAll") + "</option>", false);

        pageController.BuildSelectOptions(instancesManager.GetCategoryTable().Tables["WFCATEGORY"], "ID_CATEGORY", "DESCRIPTION", selectedCategoryId);

        pageController.Write("</select></td>\r\n" +
                              "</tr>\r\n");
        }
      pageController.Write("<tr id=\"ProcessNameSelectRow\" class=\"Row\">\r\n" +
                            "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilter") + "</span></td>\r\n" +
                            "<td class=\"CellValue\" colspan=\"2\"><select id=\"FILTER_PROCESS\" name=\"FILTER_PROCESS\" class=\"Select\" style=\"width: 300px;\" onChange=\"changeProcess();\"><option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterAll") + "</option>", false);

      // For this, we need an intersection of list:
      //   - if a category is selected, build the list of id_processes of this
      if (idProcessesList.Count > 0 && selectedCategoryId != -1)
        {
        // If the category lookup fails, the error message is written and the method returns,
        // leaving the form unfinished and the remaining rows unwritten.
        List<int> processesFromCategory = null;
        try
          {
          // The category list build doesn't take into account RestrictedProcessList, the GetProcessesDescriptionFromList will do
          processesFromCategory = instancesManager.GetProcessListFromCategory(selectedCategoryId);
          }
        catch (Exception ex)
          {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
          }
        // This intersection runs only when the category holds processes. An empty category leaves
        // the list unchanged. For example, ids [3,5,8] with category processes [5,9] become [5].
        // ToArray iterates over a copy, so Remove does not alter the list being enumerated.
        if (processesFromCategory.Count > 0)
          {
          // If the process belongs to category: keep it
          // Else: remove it
          foreach (int id in idProcessesList.ToArray())
            {
            if (!processesFromCategory.Contains(id))
              idProcessesList.Remove(id);
            }
          }
        }

      // The ids are sent as a comma-separated string, so [3,5] becomes "3,5". An empty list is
      // sent as "-1". With code names on, NAME is used as both value and text; otherwise
      // DESCRIPTION is the text. In both cases the option value is NAME.
      if (pageController.PortalDisplayCodeNames)
        {
        filterProcessDataTable = instancesManager.GetProcessesNameFromList((idProcessesList.Count > 0 ? string.Join(",", (idProcessesList.ConvertAll<string>(Convert.ToString)).ToArray()) : "-1").ToString(), true, withReferences).Tables["WFPROCESS"];
        pageController.BuildSelectOptions(filterProcessDataTable, "NAME", "NAME", selectedProcessName);
        }
      else
        {
        filterProcessDataTable = instancesManager.GetProcessesDescriptionFromList(idProcessesList.Count > 0 ? string.Join(",", (idProcessesList.ConvertAll<string>(Convert.ToString)).ToArray()) : "-1", true, withReferences).Tables["WFPROCESS"];
        pageController.BuildSelectOptions(filterProcessDataTable, "NAME", "DESCRIPTION", selectedProcessName, 100);
        }
      pageController.Write("</select></td>\r\n" +
                            "</tr>\r\n");
      }

    // The version row appears when the process is fixed by id, or when the selected name is one of
    // the listed processes. Single quotes are doubled for the DataTable.Select filter syntax, so
    // O'Brien becomes 'O''Brien'.
    if (processId != -1 || (!string.IsNullOrEmpty(selectedProcessName) && filterProcessDataTable != null && filterProcessDataTable.Rows.Count > 0 && (filterProcessDataTable.Select("NAME = '" + selectedProcessName.Replace("'", "''") + "'").Length > 0)))
      {
      // Affiche la liste des versions du processus qu’il est automatiquement possible de filtrer.
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaption\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersion") + "</span></td>");
      pageController.Write("<td class=\"CellValue\">", false);
      // Changing the version calls changeProcess with the chosen version. The "ALL" option is
      // written ahead of the versions.
      pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_VERSION\" onchange=\"changeProcess(this.value,'');\">", false);
      pageController.Write("<option value='ALL'>" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersionValueAll"), false);
      if (!string.IsNullOrEmpty(selectedProcessName))
        {
        // Only versions whose ID_PROCESS is in the user's process list are offered. Each version
        // string is added once, shown as "V" followed by the version, so version 3 appears as
        // "V3".
        DataSet processesData = instancesManager.GetProcessVersionsFromName(selectedProcessName, withReferences);
        processesData.Tables["Versions"].DefaultView.Sort = "VERSION ASC";
        foreach (DataRow row in processesData.Tables["Versions"].Rows)
          {
          // Add the version to the list only if the id_process was restricted
          if (idProcessesList.Contains(Convert.ToInt32(row["ID_PROCESS"])) && !processVersionList.Contains(row["VERSION"].ToString()))
            {
            processVersionList.Add(row["VERSION"].ToString(), "V" + row["VERSION"]);
            }
          }
        processesData.Dispose();
        pageController.BuildSelectOptions(processVersionList, processVersion);
        }
      pageController.Write("</select>", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");

      }

    // The action row appears only in the actions search, and it uses the same display condition as
    // the version row.
    if (!reportMode)
      {
      if (processId != -1 || (!string.IsNullOrEmpty(selectedProcessName) && filterProcessDataTable != null && filterProcessDataTable.Rows.Count > 0 && (filterProcessDataTable.Select("NAME = '" + selectedProcessName.Replace("'", "''") + "'").Length > 0)))
        {
        // Affiche la liste des actions du processus qu’il est automatiquement possible de filtrer.
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"CellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterAction") + "</span></td>");
        pageController.Write("<td class=\"CellValue\">", false);
        pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_ACTION\" style=\"width: 300px;\">", false);
        pageController.Write("<option value='ALL'>" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersionValueAll"), false);
        if (!string.IsNullOrEmpty(selectedProcessName))
          {
          // "ALL" leaves the version at -1. Otherwise TryParse sets the version: "3" gives 3, and
          // a non-numeric value gives 0.
          int version = -1;
          if (processVersion != "ALL")
            Int32.TryParse(processVersion, out version);

          DataSet actData = instancesManager.GetProcessActivities(selectedProcessName, version);

          KeyedList processActivities = new KeyedList();
          // The activities are read through a view sorted by code name or by description, matching
          // the display setting. Only the first row for each NAME is kept, so duplicates across
          // versions show once.
          actData.Tables["ACTIVITIES"].DefaultView.Sort = (pageController.PortalDisplayCodeNames ? "NAME ASC" : "DESCRIPTION ASC");
          foreach (DataRowView row in actData.Tables["ACTIVITIES"].DefaultView)
            {
            if (!processActivities.Contains(row["NAME"]))
              processActivities.Add(row["NAME"], (pageController.PortalDisplayCodeNames ? row["NAME"] : row["DESCRIPTION"]));
            }
          pageController.BuildSelectOptions(processActivities, selectedProcessAction);
          }
        pageController.Write("</select>", false);
        pageController.Write("</td>");
        pageController.Write("</tr>");
        }
      }
    pageController.Write("<tr class=\"Row\">\r\n" +
                          "<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDate") + "</span></td>\r\n" +
                          "<td class=\"CellValue\" colspan=\"2\"><select id=\"DATE\" name=\"DATE\" class=\"Select\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';\">", false);
    // The date field chooses which instance date the period or the range applies to. Its options
    // are written from this list, with the posted DATE selected.
    KeyedList dateList = new KeyedList();
    dateList.Add("DATE_OPEN", pageController.GetLabel("PortalPagesFormFilterDateOfBegin"));
    dateList.Add("DATE_START", pageController.GetLabel("PortalPagesFormFilterDateOfStart"));
    dateList.Add("DATE_CLOSE", pageController.GetLabel("PortalPagesFormFilterDateOfEnd"));
    dateList.Add("DATE_LIMIT", pageController.GetLabel("PortalPagesFormFilterDateLimit"));
    pageController.BuildSelectOptions(dateList, dateSelected);
    // Choosing a period clears DATE_FROM and DATE_TO, and editing either date unselects the period
    // through unselectPeriod. The form therefore submits either a period or an explicit range, not
    // both.
    pageController.Write("</select>&nbsp;<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterPeriod") + "&nbsp;</span><select id=\"PERIOD\" name=\"PERIOD\" class=\"Select\" onchange=\"SORTBY.value='" + (type.Equals("2") ? "ID_PROCESS_INST" : "") + "';ORDER.value='';SORTBYDATATYPE.value='';DATE_FROM.value='';DATE_TO.value='';\">", false);

    pageController.Write("<option value=\"\"></option>", false);
    // Each period option is selected when its value equals the posted PERIOD as a string. An empty
    // PERIOD matches only the blank option and the separators.
    pageController.Write("<option " + (period.Equals("d,0;864000000000") ? "selected" : string.Empty) + " value=\"d,0;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListToday") + "</option>", false);
    pageController.Write("<option " + (period.Equals("d,-864000000000;0") ? "selected" : string.Empty) + " value=\"d,-864000000000;0\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListYesterday") + "</option>", false);
    // The current-week value comes from Helper.GetThisWeekInterval and is computed twice, once for
    // the comparison and once for the value attribute.
    pageController.Write("<option " + (period.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) + " value=\"" + Helper.GetThisWeekInterval(pageController) + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisWeek") + "</option>", false);
    // This month is built from DateTime.UtcNow.Month. In March it is "m,3", the same string as the
    // March option below, so a posted "m,3" compares equal on both options.
    pageController.Write("<option " + (period.Equals("m," + DateTime.UtcNow.Month) ? "selected" : string.Empty) + " value=\"m," + DateTime.UtcNow.Month + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisMonth") + "</option>", false);
    pageController.Write("<option value =\"\">------------------------</option>", false);
    pageController.Write("<option " + (period.Equals("d,-5184000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-5184000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast7Days") + "</option>", false);
    pageController.Write("<option " + (period.Equals("d,-12096000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-12096000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast15Days") + "</option>", false);
    pageController.Write("<option " + (period.Equals("d,-25056000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-25056000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast30Days") + "</option>", false);
    pageController.Write("<option " + (period.Equals("d,-50976000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-50976000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast60Days") + "</option>", false);
    pageController.Write("<option " + (period.Equals("d,-76896000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-76896000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast90Days") + "</option>", false);
    pageController.Write("<option value =\"\">------------------------</option>", false);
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
    // Both dates are limited to 13 characters and HTML-encoded when written back.
    pageController.Write("<input type=\"text\" id=\"dateFromInput\" class=\"InputText inputDate\" name=\"DATE_FROM\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(dateFrom) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
    pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("PortalPagesFormFilterEndDateTo") + "</span>", false);
    pageController.Write("<input type=\"text\" id=\"dateToInput\" class=\"InputText inputDate\" name=\"DATE_TO\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(dateTo) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
    // The ISO forms of the dates travel only as hidden fields, posted back unchanged alongside the
    // visible inputs.
    pageController.RegisterHiddenField("DATE_FROM_ISO", isoDateFrom);
    pageController.RegisterHiddenField("DATE_TO_ISO", isoDateTo);
    pageController.Write("</td>\r\n" +
                          "</tr>\r\n");

    // The process data row needs a process, given either by id or by a non-empty name. The process
    // id is resolved from the name and version together, with withReferences passed through. Any
    // failure writes an error and ends the page early.
    if (processId != -1 || !string.IsNullOrEmpty(selectedProcessName))
      {
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaptionAlignTop\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterData") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellValue\">", false);
      try
        {
        int processIdFromName = instancesManager.GetProcessIdByProcessName(selectedProcessName, processVersion, withReferences);
        dataSet = instancesManager.GetRelevantData(processIdFromName);
        }
      catch (Exception ex)
        {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
        return;
        }
      Helper.BuildDataRelevantSection(pageController, dataSet);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      }
    else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]))
      {
      List<string> commonProcessDataList = new List<string>();
      foreach (string processDataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
        {
        if (!commonProcessDataList.Contains(processDataName.Trim()))
          commonProcessDataList.Add(processDataName.Trim());
        }
      dataSet = instancesManager.GetCommonProcessDataListForSearch(commonProcessDataList);
      // The row is written only when the first returned table has rows; otherwise the data section
      // is left out.
      if (dataSet.Tables[0].Rows.Count > 0)
        {
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"CellCaptionAlignTop\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterData") + "</span>", false);
        pageController.Write("</td>");
        pageController.Write("<td class=\"CellValue\">", false);
        Helper.BuildDataRelevantSection(pageController, dataSet);
        pageController.Write("</td>");
        pageController.Write("</tr>");
        }
      }

    pageController.Write("</table>");

    pageController.Write("<table class=\"SearchButton\">");
    pageController.Write("<tr class=\"Row\">");
    // The button submits through onSubmitSearchForm with MANAGE_INSTANCE_LIST rather than as a
    // plain form submit.
    pageController.Write("<td class=\"Cell\"><input class=\"Button\" type=\"button\" onclick=\"onSubmitSearchForm('MANAGE_INSTANCE_LIST');\" value=\"" + pageController.GetLabel("PortalPagesFormFilterLaunchSearch") + "\"/></td>");
    pageController.Write("</tr>");
    pageController.Write("</table>");

    pageController.Write("</form>");
    pageController.Write("</body>");
    pageController.Write("</html>");

    // The data set is disposed only on this normal path. The early returns above exit without
    // reaching this step.
    if (dataSet != null)
      {
      dataSet.Dispose();
      }
    }
  }
}
