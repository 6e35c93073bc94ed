/*
 * Builds and writes the advanced search form for either requests (TYPE 1) or actions (TYPE 2)
 * straight into the response through the page controller. It first reads the HTTP parameters,
 * falling back to portal settings where a parameter is absent. It then writes the page header,
 * script strings, hidden fields and filter rows in document order, so the order of the Write calls
 * is the order of the markup. The process, version, action and data choices are limited to
 * processes where the current or delegated user is a requester, request viewer or participant, and
 * then filtered by category, activity and data access from the two manager objects. A failure
 * while loading category processes or process data writes an error message and stops rendering
 * part-way.
 */
#region namespace directives

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
#endregion

namespace Selnotec.Workflow.Web.UI.Portal
{
  internal partial class AdvancedSearchPages
	{
    /// <summary>
    /// Show AdvancedSearchForm method
    /// </summary>
    public static void ShowAdvancedSearchForm (PageController pageController)
		{
      // Stays null in request mode; in action mode it holds FILTER_PROCESS_ACTION so the matching
      // action option can be preselected near the end of the form.
      string currentActionName = null;
      bool userIsSupervisor = false;
      // Set only in action mode, from QMA_MODE or, when that parameter is absent, from the
      // portal's QMA setting; it drives the QMA checkbox state.
      bool criteriaReferredByQMA = false;
      // Starts true, but in action mode it is overwritten and becomes true only when
      // HIDE_ACTION_PREFIX equals "Y"; in request mode the value is kept but the checkbox is not
      // written.
      bool hideActionPrefix = true;
      // True only when INLINE is exactly "Y"; it makes the form post into the parent frame.
      bool inline = false;
      
      // Holds whichever process-data set is loaded for the data section, either one process's data
      // or the configured common data; it is disposed at the end of the method.
      DataSet relevantData = null;

      // True for a request search (TYPE "1") and false for an action search (TYPE "2"); most later
      // branches depend on it.
      bool requestResearch;

      // The token is written as the WFGEN_CSRF_TOKEN hidden field right after the body tag opens.
      string csrfToken = pageController.GetDalviVioCsrfToken(true);

      bool advancedGridMode;

      bool advancedGridPaging;

      // Both managers get the provider names, connection strings and distributed-search flag for
      // the Microsoft_Cloud and OnPremise editions, and the single provider name and connection
      // string for any other edition or when no license properties exist.
      AdvancedSearchesManager advancedSearchesManager;
      ManageInstancesManager manageInstancesManager;
      if (pageController.LicenseProperties != null
        &&
        (pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.Microsoft_Cloud
        ||
        pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.OnPremise)
        )
      {
        advancedSearchesManager = new AdvancedSearchesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceSearch);
        manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceSearch);
      }
      else
      {
        advancedSearchesManager = new AdvancedSearchesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      }

      // retrieve http parameters
      int filterIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
      // Numeric parameters default to -1, which later code reads as "no filter given".
      int filterIdUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      string date = pageController.GetHttpParameter("DATE", string.Empty);
      string dateFrom = pageController.GetHttpParameter("DATE_FROM", string.Empty);
      string dateTo = pageController.GetHttpParameter("DATE_TO", string.Empty);
      string dateFromIso = pageController.GetHttpParameter("DATE_FROM_ISO", string.Empty);
      string dateToIso = pageController.GetHttpParameter("DATE_TO_ISO", string.Empty);
      int filterIdCategory = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);
      string filterProcessInst = pageController.GetHttpParameter("ID_PROCESS_INST", string.Empty);
      // Any ID_STATE value not found in the state list built further down is replaced by this
      // default.
      string defaultState = "open";
      string state = pageController.GetHttpParameter("ID_STATE", defaultState, true, true);
      string period = pageController.GetHttpParameter("PERIOD", string.Empty);
      string test = pageController.GetHttpParameter("TEST", "All");
      // Anything other than "1" or "2" is forced to "1", so an unknown TYPE gives a request
      // search.
      string type = pageController.GetHttpParameter("TYPE", "1");
      if (type != "1" && type != "2")
        type = "1";
      requestResearch = (type == "1");
      string filterProcess = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
      // A missing ADVANCED_GRID_MODE parameter takes the portal default; a present one is true
      // only when it equals "Y", so an unchecked checkbox that posts nothing falls back to the
      // default.
      string portalReportAdvancedViewGridModeHttp = pageController.GetHttpParameter("ADVANCED_GRID_MODE");
      if (portalReportAdvancedViewGridModeHttp == null)
        advancedGridMode = pageController.PortalReportAdvancedViewDefault;
      else
        advancedGridMode = (portalReportAdvancedViewGridModeHttp == "Y");

      // Same rule as grid mode: absent means the portal paging setting, present means true only
      // for "Y".
      if (pageController.GetHttpParameter("ADVANCED_GRID_PAGING") == null)
        advancedGridPaging = pageController.PortalReportAdvancedViewPaging;
      else
        advancedGridPaging = pageController.GetHttpParameter("ADVANCED_GRID_PAGING") == "Y";

      // QMA and action-prefix options exist only for action searches.
      if (!requestResearch)
      { // research in actions
        // A null default lets an absent parameter be told apart from an explicit value other than
        // "Y".
        string qmaMode = pageController.GetHttpParameter("QMA_MODE", null);
        if (qmaMode != null)
          criteriaReferredByQMA = (qmaMode == "Y");
        else
          criteriaReferredByQMA = pageController.PortalReportEnableQMA;

        hideActionPrefix = (pageController.GetHttpParameter("HIDE_ACTION_PREFIX", null) == "Y");
      }

      // retrieve inline http parameter
      string isInline = pageController.GetHttpParameter("INLINE", "N");
      if (isInline.Equals("Y"))
        inline = true;

      // The saved grid state is read only in advanced grid mode; otherwise the GRID_STATE hidden
      // input is written empty.
      string searchGridState = advancedGridMode ? pageController.GetHttpParameter("GRID_STATE", string.Empty) : string.Empty;
      string filterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
      // "ALL" is the default action filter and matches the "ALL" value of the first option in the
      // action select.
      if (!requestResearch)
        currentActionName = pageController.GetHttpParameter("FILTER_PROCESS_ACTION", "ALL");
      pageController.GetHttpParameter("ABSOLUTE_PAGE", "1");
      string order = pageController.GetHttpParameter("ORDER", string.Empty);
      string sortBy = pageController.GetHttpParameter("SORTBY", string.Empty);
      string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
      string delrow = pageController.GetHttpParameter("DELROW", string.Empty);

      // A missing NBRECORD gives 0, which is written back as a hidden field.
      int numDisplayedItems = pageController.GetInt32HttpParameter("NBRECORD", 0);

      // When a process id is given, its name replaces any FILTER_PROCESS text; the category and
      // process selects are then skipped and the name travels in a hidden field.
      if (filterIdProcess != -1)
        filterProcess = advancedSearchesManager.GetProcessName(filterIdProcess);

			// Write top page
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true,false, true, "searchform");
			// Writes the client-side variables and localized messages used by the form scripts
			// before the script file is included.
			pageController.Write("<script type=\"text/javascript\">");
      // The script language comes from the delegator's identity in delegation mode and from the
      // current user otherwise.
      string jscode = "var labelDateOpen = \"&nbsp;" + pageController.GetLabel("PortalPagesFormFilterDataDateFrom") + "\";" +
        "var labelDateClose = \"&nbsp;" + pageController.GetLabel("PortalPagesFormFilterDataDateTo") + "\";" +
        "var arrayElem = new Array();" + "\r\n" +
        "var arrayElemAll = new Array();" + "\r\n" +
        "var relevantData;" + "\r\n" +
        "var lngRelevantData = 0;" + "\r\n" +
        "var lngidData = 0;" + "\r\n" +
        "var lg='" + (!pageController.IsDelegationMode ? pageController.CurrentUserIdentity.PreferredLanguage : pageController.DelegatedUserIdentity.PreferredLanguage) + "';" + "\r\n" +
        "var strRelevantDataSelected;" + "\r\n" +
        "var nbRelevantData = 0;" + "\r\n" +
        "var delRow = '';" + "\r\n" +
        "var delCount = 0;" + "\r\n" +
        "var localStrings = new Array();" + "\r\n" +
        "localStrings[\"PortalPagesFormFilterValidationFieldToError\"] = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldToError")) + "';" + "\r\n";
      // Each validation message label goes through StringsHelper.FormatUnicodeStringToHexa before
      // being placed inside a single-quoted JavaScript literal under its label key in
      // localStrings.
      jscode += "localStrings[\"PortalPagesFormFilterValidationFieldFromLowerFieldTo\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldFromLowerFieldTo")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationFieldRequestNumberNumeric\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldRequestNumberNumeric")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationIncorrectDataFormat\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationIncorrectDataFormat")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationFieldFromNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldFromNotEmpty")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationFieldToNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldToNotEmpty")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationValueMustNumeric\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationValueMustNumeric")) + "';" + "\r\n";
      jscode += "localStrings[\"PortalPagesFormFilterValidationFieldCompareNotEmpty\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationFieldCompareNotEmpty")) + "';" + "\r\n";
      jscode += "localStrings[\"FilterFormCaptionContainsComma\"]= '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FilterFormCaptionContainsComma")) + "';" + "\r\n";
      pageController.Write(jscode);
      pageController.Write("</script>\r\n");
			// The version query value is appended to the script URL, so the URL changes whenever
			// the controller version changes.
			pageController.Write(@"<script type=""text/javascript"" src=""" + pageController.JsFolderPath + @"wfg_app.js?v=" + pageController.Version + @"""></script>");
			pageController.Write("</head>\r\n");
			// The focus call on load is wrapped in a JavaScript try/catch, so a missing
			// request-number field does not raise a script error.
			pageController.Write(@"<body class=""Portal"" onload=""try { document.getElementById('ID_PROCESS_INST').focus(); } catch (er) {} "">" + "\r\n");
      pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
			string html = @"<table class=""TitleTable"" width=""100%"" cellpadding=""0"" cellspacing=""0"">
<tr class=""Row"">
<td class=""Cell""><span class=""Title"">" + pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormSearch") + @"</span>";
			// Only the radio that is not current gets an onclick calling changeResearchType with
			// the other type (1 or 2); the current one is simply checked.
			html = html + @"<div id=""searchFormRadio"" class=""switchRadio hiddenDivSwitchRadio""><input id=""requestRadio"" name=""searchFormRadio"" class=""RadioButton"" " +
        (requestResearch ? " checked=\"checked\"" : "onclick=\"javascript:changeResearchType('ADVANCED_SEARCH_FORM', 1, 'TRUE', '','', '', '');\"") +
        @" type=""radio"" ><label for=""requestRadio""  class=""ui-state-default""><span class=""ui-button-text"">" + pageController.GetLabel("PortalPagesFormFilterRequests") + "</span></label><input id=\"actionRadio\" name=\"searchFormRadio\" class=\"RadioButton \" " + (!requestResearch ? " checked=\"checked\"" : "onclick=\"javascript:changeResearchType('ADVANCED_SEARCH_FORM', 2, 'TRUE', '', '', '', '');\"") + " type=\"radio\" ><label for=\"actionRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalPagesFormFilterActions") + "</span></label></div>";
			html += "</td>\r\n</tr>\r\n</table>";

			pageController.Write(html);

      // Inline mode adds target _parent so the posted search loads in the parent frame; otherwise
      // the form posts to the same script path in the current frame.
      if (inline)
				pageController.Write(@"<form style=""margin:0px;"" id=""FORM_FILTER"" name=""FORM_FILTER"" action=""" + pageController.ScriptPath + @""" method=""POST"" target=""_parent"">", false);
      else
				pageController.Write(@"<form style=""margin:0px;"" id=""FORM_FILTER"" name=""FORM_FILTER"" action=""" + pageController.ScriptPath + @""" method=""POST"" >", false);

      // Hidden fields carry the current query, sort and paging state so later posts and scripts
      // can read them back.
      pageController.RegisterHiddenField("QUERY", "ADVANCED_SEARCH_FORM");
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("ID_LEVEL", string.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
      pageController.RegisterHiddenField("TYPE", type);
			// FILTER_PROCESSID is written back even when it is -1.
			pageController.RegisterHiddenField("FILTER_PROCESSID", filterIdProcess);
      pageController.RegisterHiddenField("ID_USER_DELEGATOR", filterIdUserDelegator);

      pageController.RegisterHiddenField("INLINE", isInline);
			pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
      pageController.RegisterHiddenField("SORTBYDATATYPE", sortByDataType);
			pageController.RegisterHiddenField("NBRECORD", numDisplayedItems);
			pageController.RegisterHiddenField("REFRESH_DATA", string.Empty);
			pageController.RegisterHiddenField("DELROW", delrow);
			pageController.RegisterHiddenField("QUERY_FROM", string.Empty);
			// The resolved process name is sent in a hidden field only when a process id was
			// given, because in that case no FILTER_PROCESS select is written.
			if (filterIdProcess > -1)
				pageController.RegisterHiddenField("FILTER_PROCESS", filterProcess);

			// The current view number and view user id are passed on only when they were present
			// in the request, that is when they are not -1.
			int cpt = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", -1);
			if (cpt > -1)
				pageController.RegisterHiddenField("CURRENT_NUM_VIEW", cpt);
			int idUser = pageController.GetInt32HttpParameter("CURRENT_VIEW_USER_ID", -1);
			if (idUser > -1)
				pageController.RegisterHiddenField("CURRENT_VIEW_USER_ID", idUser);

      html = @"<table class=""ContentSearchEngine"" cellpadding=""0"" cellspacing=""0"" border=""0"">
<tr>
<td>
";
      pageController.Write(html);

      // Supervisor mode is offered only outside delegation mode and only to administrators,
      // process folder managers or process supervisors.
      if (!pageController.IsDelegationMode)
      {
        userIsSupervisor = pageController.CurrentUserIdentity.IsAdministrator 
                           || pageController.CurrentUserIdentity.IsProcessFolderManager
                           || pageController.CurrentUserIdentity.IsProcessSupervisor;
      }

      // Manager rights come from the current user even in delegation mode; they widen the process
      // lists and show the test/real selector.
      bool userIsManager = pageController.CurrentUserIdentity.IsAdministrator 
                           || pageController.CurrentUserIdentity.IsProcessFolderManager;

      html = @"<table class=""SearchForm"" cellpadding=""0"" cellspacing=""0"" border=""0"">
";
      // The Supervisor radio switches to MANAGE_INSTANCE_FORM with the same type; for action
      // searches it also passes ID_PROCESS_INST to the switch call.
      if (userIsSupervisor)
      {
        html = html + @"<tr class=""Row"">
<td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterSupervisorModeTitle") + @"</span></td>
<td class=""CellValue""><input type=""radio"" name=""supervisermode"" value=""User"" " + "style=\"display:inline;\"" + " checked/><span style=\"margin-right:5px\">" + pageController.GetLabel("AdvSearchPagesManageModeUser") + @"</span><input type=""radio"" name=""supervisermode"" value=""Supervisor"" " + "style=\"display:inline;\"" + " onclick=\"javascript:changeResearchType('MANAGE_INSTANCE_FORM', " + type + ", 'TRUE', '" + (type == "2" ? "ID_PROCESS_INST" : string.Empty) + "', '', '', '');\"/><span>" + pageController.GetLabel("AdvSearchPagesManageModeSupervisor") + @"</span><br></td>
</tr>
";
      }
      // The advanced view checkbox carries the GRID_STATE hidden input, whose value is
      // HTML-encoded because it comes from the request.
      html = html + @"<tr class=""Row"">  <td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("ReportingSearchAdvancedView") + @"</span></td>  <td class=""CellValue"" colspan=""2""><input class=""CheckBox"" type=""checkbox"" " +
              (advancedGridMode ? "checked=\"checked\"" : "") +
              @" name=""ADVANCED_GRID_MODE"" value=""Y"" id=""ADVANCED_GRID_MODE""  /><input name=""GRID_STATE"" type=""hidden"" value=""" +
              System.Web.HttpUtility.HtmlEncode(searchGridState) + @"""  /><span class=""Label"" style=""margin-right:5px"">" + pageController.GetLabel("ReportingSearchAdvancedViewHelper") + @"</span><input class=""CheckBox"" type=""checkbox"" " +
              (advancedGridPaging ? "checked=\"checked\"" : "") +
              @" name=""ADVANCED_GRID_PAGING"" value=""Y"" id=""ADVANCED_GRID_PAGING""  /><span class=""Label"">" +
        pageController.GetLabel("ReportingSearchAdvancedViewPaging") + @"</span>  </td></tr>";
      // For action searches only, the QMA and hide-prefix checkboxes are written with the states
      // worked out above.
      if (!requestResearch)
      {
        // QMA mode for my_actions
        html = html + @"<tr class=""Row"">  <td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("ReportingSearchQMALabel") + @"</span></td>  <td class=""CellValue"" colspan=""2""><input class=""CheckBox"" type=""checkbox"" " +
                (criteriaReferredByQMA ? "checked=\"checked\"" : "") +
                @" name=""QMA_MODE"" value=""Y"" id=""QMA_MODE""  /><span class=""Label"">" + pageController.GetLabel("ReportingSearchQMA") + @"</span>  </td></tr>";
        // action prefix hide checkbox ...
        html = html + @"<tr class=""Row"">  <td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("ReportingSearchHideActionPrefixLabel") + @"</span></td>  <td class=""CellValue"" colspan=""2""><input class=""CheckBox"" type=""checkbox"" " +
                (hideActionPrefix ? "checked=\"checked\"" : "") +
                @" name=""HIDE_ACTION_PREFIX"" value=""Y"" id=""HIDE_ACTION_PREFIX""/><span class=""Label"">" + pageController.GetLabel("ReportingSearchHideActionPrefix") + @"</span>  </td></tr>";
      }
      // The request number is HTML-encoded before being written back into the input value.
      html = html + @"<tr class=""Row"">
<td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterRequestNumber") + @"</span></td>
<td class=""CellValue""><input type=""text"" id=""ID_PROCESS_INST"" name=""ID_PROCESS_INST"" maxlength=""10"" class=""InputText"" style=""width: 75px;"" value=""" + pageController.Server.HtmlEncode(filterProcessInst) + @"""></td>
</tr>
";
      // The test/real process selector is shown to managers in both modes and to every user in
      // action mode; in request mode non-managers do not get it.
      if (userIsManager || !requestResearch)
      {
        // The TEST option matching "All", "Y" or "N" is marked selected; any other value leaves
        // none of the three marked.
        html = html + @"<tr class=""Row"">
<td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterProcessStateMode") + @"</span></td>
<td class=""CellValue""><select name=""TEST"" id=""TEST"" class=""Select"" onchange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';""><option " + (test == "All" ? "selected=\"selected\"" : string.Empty) + @" value=""All"">" + pageController.GetLabel("PortalPagesFormFilterAll") + " </option><option " + (test == "Y" ? "selected=\"selected\"" : string.Empty) + @" value=""Y"">" + pageController.GetLabel("PortalPagesFormFilterProcessStateTest") + "</option><option " + (test == "N" ? "selected=\"selected\"" : string.Empty) + @" value=""N"">" + pageController.GetLabel("PortalPagesFormFilterProcessStateReal") + @" </option></select></td>
</tr>
";
      }

			pageController.Write(html);

			// Like the other criteria selects, a change clears the sort, order, data type and
			// record count hidden fields.
			html = @"<tr class=""Row""><td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterStatus") + @"</span></td>
<td class=""CellValue""><select id=""ID_STATE"" name=""ID_STATE"" class=""Select"" onchange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';"">";
			pageController.Write(html, false);

			// The order of insertion is the order of the options; the empty key is the "All"
			// entry.
			KeyedList states = new KeyedList();

			states.Add("", pageController.GetLabel("PortalPagesFormFilterAll"));
			states.Add("allExceptClosedAborted", pageController.GetLabel("PortalPagesFormFilterStatusAllExceptClosedCancelled"));
			states.Add("open", pageController.GetLabel("PortalPagesFormFilterStatusOpen"));

			// The two open sub-states exist only for action searches (TYPE "2").
			if (type != "1")
			{
				states.Add("open.not_running.not_started", pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenNotRunningNotStarted"));
				states.Add("open.running", pageController.GetLabel("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenRunning"));
			}

			states.Add("closed", pageController.GetLabel("PortalPagesFormFilterStatusClosed"));
			states.Add("closed.completed", pageController.GetLabel("PortalPagesFormFilterStatusClosedCompleted"));
			states.Add("closed.aborted", pageController.GetLabel("PortalPagesFormFilterStatusClosedCancelled"));

			// Example: a request search posted with ID_STATE "open.running" finds no such key and
			// falls back to "open".
			if (!states.Contains(state))
				state = defaultState;

			// The option whose key equals state is preselected.
			pageController.BuildSelectOptions(states, state);

			html = @"</select></td>
</tr>
";
			pageController.Write(html);

      // Collects the distinct process ids the user may see; it limits the process names, versions
      // and the category filter below.
      List<int> validProcessIDList = new List<int>();

			// In delegation mode the delegator's identity, cast to WorkflowUserIdentity, supplies
			// the process sets instead of the current user's.
			if (!pageController.IsDelegationMode)
			{
        if (requestResearch)
        {
          // For requests, the ids where the user is requester and request viewer are merged
          // without duplicates; for actions, only participant processes are used.
          foreach (int idProcessInstance in pageController.CurrentUserIdentity.ProcessesAsRequester.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
          foreach (int idProcessInstance in pageController.CurrentUserIdentity.ProcessesAsRequestViewer.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
        }
        else
        {
          foreach (int idProcessInstance in pageController.CurrentUserIdentity.ProcessesAsParticipant.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
        }
			}
			else
			{
        if (requestResearch)
        {
          foreach (int idProcessInstance in ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequester.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
          foreach (int idProcessInstance in ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsRequestViewer.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
        }
        else
        {
          foreach (int idProcessInstance in ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ProcessesAsParticipant.Keys)
            if (!validProcessIDList.Contains(idProcessInstance)) validProcessIDList.Add(idProcessInstance);
        }
      }
      // Stays null when a process id was given, because the process select is not built in that
      // case.
      DataTable processNamesTable = null;

      // Category and process selects appear only when no process id fixed the process.
      if (filterIdProcess == -1)
      {
        // The category select is written only when at least one category exists.
        if (advancedSearchesManager.GetCategoryCount() != 0)
        {
          html = @"<tr class=""Row"">
<td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterCategory") + @"</span></td>
<td class=""CellValue""><select id=""ID_CATEGORY"" name=""ID_CATEGORY"" class=""Select"" style=""width: 300px;"" onchange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';changeProcess('CATEGORY');""><option value=""" + @""">" + pageController.GetLabel("PortalPagesFormFilterAll") + @"</option>";
          pageController.Write(html, false);

          // Options come from the WFCATEGORY table, keyed by ID_CATEGORY and shown by DESCRIPTION,
          // with the requested category preselected.
          pageController.BuildSelectOptions(advancedSearchesManager.GetCategoryTable().Tables["WFCATEGORY"], "ID_CATEGORY", "DESCRIPTION", filterIdCategory);

          html = @"</select></td>
</tr>
";
          pageController.Write(html);
        }

        html = @"<tr id=""ProcessNameSelectRow"" class=""Row"">
<td class=""CellCaption""><span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterProcessFilter") + @"</span></td>
<td class=""CellValue""><select id=""FILTER_PROCESS"" name=""FILTER_PROCESS"" class=""Select"" style=""width: 300px;"" onChange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';changeProcess();""><option value=""" + @""">" + pageController.GetLabel("PortalPagesFormFilterAll") + @"</option>";
        pageController.Write(html, false);
        // Narrowing by category happens only when both a category is chosen and the user has
        // visible processes.
        if ((validProcessIDList.Count > 0) && (filterIdCategory != -1))
        {
          List<int> processInCategory;
          try
          {
            // Any exception here ends the page after an error message, leaving the markup written
            // so far incomplete.
            processInCategory = advancedSearchesManager.GetProcessListFromCategory(filterIdCategory);
          }
          catch (Exception ex)
          {
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            return;
          }

          // An empty category result leaves the list as is; otherwise ids not in the category are
          // removed. Example: visible ids [3, 7, 9] and category ids [7, 9, 12] leave [7, 9].
          // Iteration runs over an array copy because items are removed from the list.
          if (processInCategory.Count > 0)
            foreach (int idProcessInstance in validProcessIDList.ToArray())
              if (!processInCategory.Contains(idProcessInstance))
                validProcessIDList.Remove(idProcessInstance);
        }

        // Ids are joined as a comma list, e.g. [7, 9] gives "7,9"; an empty list sends "-1".
        if (pageController.PortalDisplayCodeNames)
        {
          // With code names on, both value and text of each option are the process NAME.
          processNamesTable = manageInstancesManager.GetProcessesNameFromList(validProcessIDList.Count > 0 ? String.Join(",", validProcessIDList.ConvertAll<string>(Convert.ToString).ToArray()) : "-1", true, userIsManager).Tables[0];
          pageController.BuildSelectOptions(processNamesTable, "NAME", "NAME", filterProcess);
        }
        else
        {
          processNamesTable = manageInstancesManager.GetProcessesDescriptionFromList(validProcessIDList.Count > 0 ? String.Join(",", validProcessIDList.ConvertAll<string>(Convert.ToString).ToArray()) : "-1", true, userIsManager).Tables[0];
          // Without code names the option text is DESCRIPTION, passed to BuildSelectOptions with a
          // further argument of 100, while the value stays NAME.
          pageController.BuildSelectOptions(processNamesTable, "NAME", "DESCRIPTION", filterProcess, 100);
        }

        html = @"</select></td>
</tr>
";
        pageController.Write(html);
      }

      // Stays true unless the process name test in the next condition runs and finds no matching
      // row.
      bool filterProcessBelongsToGranted = true;

      // Short-circuit rules: when a process id is given the assignment never runs. Otherwise the
      // name is looked up in the granted process table, with single quotes doubled for the Select
      // expression, and the result both decides this row and is kept for the action row. Example:
      // filterProcess "A'B" becomes NAME = 'A''B'.
      if (filterIdProcess != -1 || ((!string.IsNullOrEmpty(filterProcess) && processNamesTable != null) && (filterProcessBelongsToGranted = processNamesTable.Select("NAME = '" + filterProcess.Replace("'", "''") + "'").Length != 0)))
      {
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"CellCaption\">", false);
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersion") + "</span></td>");
        pageController.Write("<td class=\"CellValue\">", false);
        pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_VERSION\" onchange=\"changeProcess(this.value);\">", false);
        pageController.Write("<option value='ALL'>" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersionValueAll"), false);

        KeyedList versions = new KeyedList();

        // Version options are listed only when a process name is known; otherwise just the "ALL"
        // option is written.
        if (!string.IsNullOrEmpty(filterProcess))
        {
          // Versions are fetched by process name; manager rights are passed on to the query.
          DataSet filterProcessVersions = manageInstancesManager.GetProcessVersionsFromName(filterProcess, userIsManager);
          filterProcessVersions.Tables["Versions"].DefaultView.Sort = "VERSION ASC";
          // Each version row is kept only when its process id is in the visible list, and each
          // version number is added once, shown as "V" plus the number.
          foreach (DataRow row in filterProcessVersions.Tables["Versions"].Rows)
          {
            // Fill versions key list with versions in which user is a participant or a requester
            if (validProcessIDList.Contains(Convert.ToInt32(row["ID_PROCESS"])))
              if (!versions.Contains(row["VERSION"].ToString()))
                versions.Add(row["VERSION"].ToString(), "V" + row["VERSION"]);
          }
          filterProcessVersions.Dispose();
          // The requested version is preselected; "ALL" matches the first option written above.
          pageController.BuildSelectOptions(versions, filterProcessVersion);
        }

        pageController.Write("</select>", false);
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      // The action select appears only in action mode and under the same process condition as the
      // version select.
      if (!requestResearch)
      {
        if (filterIdProcess != -1 || ((!string.IsNullOrEmpty(filterProcess) && processNamesTable != null) && filterProcessBelongsToGranted))
        {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"CellCaption\">", false);
          pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterAction") + "</span></td>");
          pageController.Write("<td class=\"CellValue\">", false);
          pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_ACTION\" style=\"width: 300px;\">", false);
          pageController.Write("<option value='ALL'>" + pageController.GetLabel("PortalPagesFormFilterProcessFilterVersionValueAll"), false);

          if (!string.IsNullOrEmpty(filterProcess))
          {
            // "ALL" leaves -1; a value that is not a number gives 0, since int.TryParse writes 0
            // when it fails.
            int processVersion = -1;
            if (filterProcessVersion != "ALL")
              int.TryParse(filterProcessVersion, out processVersion);

            // Activities are loaded for the named process and the chosen version number.
            DataSet filterProcessActions = manageInstancesManager.GetProcessActivities(filterProcess, processVersion);

            KeyedList actions = new KeyedList();
            // The loop walks the sorted DefaultView, so actions appear ordered by NAME or
            // DESCRIPTION according to the code-name setting.
            filterProcessActions.Tables["ACTIVITIES"].DefaultView.Sort = pageController.PortalDisplayCodeNames ? "NAME ASC" : "DESCRIPTION ASC";
            foreach (DataRowView row in filterProcessActions.Tables["ACTIVITIES"].DefaultView)
            {
              // Builds the "process id,activity id" key, e.g. "12,5", that is looked up in the
              // user's participant activities.
              string currentActionInfos = "" + row["ID_PROCESS"] + "," + row["ID_ACTIVITY"];
              // An activity is skipped when the acting identity (delegator in delegation mode,
              // otherwise the current user) does not participate in it, or when an action with the
              // same NAME is already listed.
              if (
                 (pageController.IsDelegationMode && !((WorkflowUserIdentity)pageController.DelegatedUserIdentity).ActivitiesAsParticipant.Contains(currentActionInfos))
                 || (!pageController.IsDelegationMode && !pageController.CurrentUserIdentity.ActivitiesAsParticipant.Contains(currentActionInfos))
                 || actions.Contains(row["NAME"])
                 )
                continue;

              // Keyed by NAME, so the same action name across several versions shows once; the
              // text is NAME or DESCRIPTION by setting.
              if (!actions.Contains(row["NAME"]))
                actions.Add(row["NAME"], pageController.PortalDisplayCodeNames ? row["NAME"] : row["DESCRIPTION"]);
            }
            // currentActionName is the FILTER_PROCESS_ACTION value read at the top.
            pageController.BuildSelectOptions(actions, currentActionName);
          }
          pageController.Write("</select>", false);
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterDate") + " </span></td>");
			pageController.Write("<td class=\"CellValue\">", false);

			// Chooses which date column the period or from/to range applies to.
			pageController.Write(@"<select id=""DATE"" name=""DATE"" class=""Select"" onchange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';"">");
			KeyedList items = new KeyedList();
			items.Add("DATE_OPEN", pageController.GetLabel("PortalPagesFormFilterDateOfBegin"));
			items.Add("DATE_CLOSE", pageController.GetLabel("PortalPagesFormFilterDateOfEnd"));
			items.Add("DATE_LIMIT", pageController.GetLabel("PortalPagesFormFilterDateLimit"));
			// The requested DATE value is preselected among open, close and limit dates.
			pageController.BuildSelectOptions(items, date);

			// Changing the period clears DATE_FROM and DATE_TO as well as the sort and count
			// fields, so a preset period replaces a typed range.
			html = @"</select>&nbsp;<span class=""Label"">" + pageController.GetLabel("PortalPagesFormFilterPeriod") + @"&nbsp;</span><select id=""PERIOD"" name=""PERIOD"" class=""Select"" onchange=""SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';DATE_FROM.value='';DATE_TO.value='';"">";

			pageController.Write(html, false);

			// The empty first option means no preset period.
			pageController.Write(@"<option value=""""></option>", false);
			// Each preset is marked selected only when PERIOD equals its literal value string
			// exactly.
			pageController.Write(@"<option " + (period.Equals("d,0;864000000000") ? "selected" : string.Empty) + @" value=""d,0;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListToday") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-864000000000;0") ? "selected" : string.Empty) + @" value=""d,-864000000000;0"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListYesterday") + @"</option>", false);
			// The week interval string comes from Helper.GetThisWeekInterval and is computed once
			// for the comparison and once for the value.
			pageController.Write(@"<option " + (period.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) + @" value=""" + Helper.GetThisWeekInterval(pageController) + @""">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisWeek") + @"</option>", false);
			// The month number comes from DateTime.UtcNow; in March, for example, the value is
			// "m,3", the same value as the March option further down.
			pageController.Write(@"<option " + (period.Equals("m," + DateTime.UtcNow.Month) ? "selected" : string.Empty) + @" value=""m," + DateTime.UtcNow.Month + @""">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisMonth") + @"</option>", false);
			// Separators carry an empty value, the same as the blank first option.
			pageController.Write("<option value =\"" + @""">------------------------</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-5184000000000;864000000000") ? "selected" : string.Empty) + @" value=""d,-5184000000000;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast7Days") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-12096000000000;864000000000") ? "selected" : string.Empty) + @" value=""d,-12096000000000;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast15Days") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-25056000000000;864000000000") ? "selected" : string.Empty) + @" value=""d,-25056000000000;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast30Days") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-50976000000000;864000000000") ? "selected" : string.Empty) + @" value=""d,-50976000000000;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast60Days") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("d,-76896000000000;864000000000") ? "selected" : string.Empty) + @" value=""d,-76896000000000;864000000000"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast90Days") + @"</option>", false);
			pageController.Write("<option value =\"" + @""">------------------------</option>", false);
			// Month options use "m," plus the month number from 1 to 12.
			pageController.Write(@"<option " + (period.Equals("m,1") ? "selected" : string.Empty) + @" value=""m,1"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJanuary") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,2") ? "selected" : string.Empty) + @" value=""m,2"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListFebruary") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,3") ? "selected" : string.Empty) + @" value=""m,3"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMarch") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,4") ? "selected" : string.Empty) + @" value=""m,4"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListApril") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,5") ? "selected" : string.Empty) + @" value=""m,5"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMay") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,6") ? "selected" : string.Empty) + @" value=""m,6"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJune") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,7") ? "selected" : string.Empty) + @" value=""m,7"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJuly") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,8") ? "selected" : string.Empty) + @" value=""m,8"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListAugust") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,9") ? "selected" : string.Empty) + @" value=""m,9"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListSeptember") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,10") ? "selected" : string.Empty) + @" value=""m,10"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListOctober") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,11") ? "selected" : string.Empty) + @" value=""m,11"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListNovember") + @"</option>", false);
			pageController.Write(@"<option " + (period.Equals("m,12") ? "selected" : string.Empty) + @" value=""m,12"">" + pageController.GetLabel("PortalPagesFormFilterPeriodListDecember") + @"</option>", false);

			pageController.Write("</select>", false);

      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterStartDateFromThe") + "</span>", false);
      // Typing in or leaving the from-date box calls unselectPeriod on FORM_FILTER, clearing the
      // preset period in favour of the typed date.
      pageController.Write(@"<input type=""text"" id=""dateFromInput"" class=""InputText inputDate"" name=""DATE_FROM"" maxlength=""13"" style=""width:80px;"" value=""" + pageController.Server.HtmlEncode(dateFrom) + @""" onChange=""unselectPeriod('FORM_FILTER', 'PERIOD');"" onBlur=""unselectPeriod('FORM_FILTER', 'PERIOD');"">", false);
      pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("PortalPagesFormFilterEndDateTo") + "</span>", false);
      pageController.Write(@"<input type=""text"" id=""dateToInput"" class=""InputText inputDate"" name=""DATE_TO"" maxlength=""13"" style=""width:80px;"" value=""" + pageController.Server.HtmlEncode(dateTo) + @""" >", false);
      // The ISO forms of the dates are passed through as hidden fields next to the displayed date
      // inputs.
      pageController.RegisterHiddenField("DATE_FROM_ISO", dateFromIso);
      pageController.RegisterHiddenField("DATE_TO_ISO", dateToIso);

      html = "</td>\r\n</tr>\r\n";
			pageController.Write(html);

			// With a known process, the data section lists that process's data; with none, it
			// falls back to the common data names from configuration.
			if ((!string.IsNullOrEmpty(filterProcess)) || filterIdProcess != -1)
			{
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellCaptionAlignTop\">", false);
				pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterData") + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellValue\">", false);

        int idProcess;
				try
        {
          // The process id is resolved from the name and the version filter, with manager rights
          // passed on, and the process's data is then loaded by that id.
          idProcess = manageInstancesManager.GetProcessIdByProcessName(filterProcess, filterProcessVersion, userIsManager);
          relevantData = advancedSearchesManager.GetRelevantData(idProcess);
        }
        catch (Exception ex)
        {
          // A failure ends the page here after the error message, leaving the form unclosed.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
          return;
        }

        if (relevantData != null)
        {
					// when user adopt a delegator
					foreach (DataRow relevantDatarow in relevantData.Tables["RelevantData"].Rows)
          {
            // A row without ID_RELDATA reads as -1 and is then checked like any other id.
            int RelevantDataId = DataAccess.GetInt32FieldValue(relevantDatarow, "ID_RELDATA", -1);
						// Rows the acting identity (delegator in delegation mode, otherwise the
						// current user) has no data access to for this process are marked deleted.
						if ((!pageController.IsDelegationMode && !pageController.CurrentUserIdentity.HasProcessDataAccess (idProcess, RelevantDataId)) || 
							(pageController.IsDelegationMode && !((WorkflowUserIdentity) pageController.DelegatedUserIdentity).HasProcessDataAccess (idProcess, RelevantDataId)))
							relevantDatarow.Delete ();
					}
					// Committing the changes removes the rows marked deleted, so only accessible
					// data reaches the data section builder.
					relevantData.AcceptChanges();
				}

				// Called even when relevantData is null.
				Helper.BuildDataRelevantSection(pageController, relevantData);
				pageController.Write("</td>");
				pageController.Write("</tr>");
      }
      else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]))
      {
        // Builds the distinct, trimmed data names from the comma-separated setting; e.g. "A, B,A"
        // gives ["A", "B"].
        List<string> commonDataNames = new List<string>();
        string[] tmpCDNames = ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string currentDataName in tmpCDNames)
          if (!commonDataNames.Contains(currentDataName.Trim()))
            commonDataNames.Add(currentDataName.Trim());

        // The common data list is loaded without per-user data access filtering, as the comment
        // below states.
        relevantData = manageInstancesManager.GetCommonProcessDataListForSearch(commonDataNames);

        // The data row is written only when the first table has at least one row.
        if(relevantData.Tables[0].Rows.Count > 0)
        {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"CellCaptionAlignTop\">", false);
          pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterData") + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellValue\">", false);

          // No security treatment to do on GetCommonProcessDataListForSearch query

          Helper.BuildDataRelevantSection(pageController, relevantData);
          pageController.Write("</td>");
          pageController.Write("</tr>");
        }
      }
			
			// Closes the SearchForm table, then writes the button table outside it.
			pageController.Write("</table>");

			pageController.Write("<table class=\"SearchButton\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);
			// A plain button, not a submit input: the form is sent only through onSubmitSearchForm
			// with the ADVANCED_SEARCH_LIST target.
			pageController.Write("<input class=\"Button\"" + "  onclick=\"javascript:{return onSubmitSearchForm('ADVANCED_SEARCH_LIST');}\""+"type=\"button\" value=\"" + pageController.GetLabel("PortalPagesFormFilterLaunchSearch") + "\" />", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("</form>");
			pageController.Write("</body>");
			pageController.Write("</html>");

      // Releases whichever data set was loaded; on the two early error returns this line is not
      // reached.
      if (relevantData != null)
        relevantData.Dispose();
    }
	}
}
