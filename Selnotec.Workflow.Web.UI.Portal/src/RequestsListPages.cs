/*
 * Renders the portal page that lists the requests launched by the current user, or by the
 * delegator in delegation mode, as open or closed, with a filter form, paging, sorting and
 * optional quick view pop-ups. ShowList reads the posted filter parameters and turns PERIOD or
 * DATE_FROM/DATE_TO into a UTC range. It writes the page head and client scripts, then calls
 * ShowHeader to emit the title and FORM_FILTER before it queries and draws the table. Both methods
 * build their own RequestsListManager from the license edition and re-read the HTTP parameters, so
 * the hidden fields registered in FORM_FILTER are what carry state, sort, page and process choice
 * from one post to the next. When a single process is selected, or a common data name list is
 * configured, extra columns show process data values looked up per request.
 */
namespace Selnotec.Workflow.Web.UI.Portal 
{
	using System;
	using System.Web;
	using System.Web.Configuration;
	using System.Configuration;
	using System.Data;
	using System.Collections;
	using System.Collections.Generic;
	using Selnotec.Web.UI;
	using Selnotec.My;
	using Selnotec.My.Text;
	using Selnotec.My.Data;
	using Selnotec.My.Security;
	using Selnotec.My.Globalization;
	using Selnotec.Security;
	using Selnotec.Workflow.Security;
	using Selnotec.Workflow.Processes.Runtime;

	/// <summary>
	/// Holds no fields; each method works only from the PageController passed in, the request
	/// parameters it exposes and the application settings.
	/// </summary>
	public class RequestsListPages
	{

		#region ShowHeader Function

		/// <summary>
		/// Writes the title bar with the open/closed switch, then opens FORM_FILTER, registers its
		/// hidden fields and writes the process, process-state and period filters. The sortBy,
		/// sortByData and radio scripts written by ShowList and here assign to FORM_FILTER.SORTBY,
		/// ORDER, SORTBYDATATYPE, NBRECORD and ID_STATE, so those hidden fields must stay
		/// registered inside this form.
		/// </summary>
		private static void ShowHeader(PageController pageController)
		{
			// Value preselected in the PROCESS dropdown; it stays 0 unless only a PROCESS choice
			// was posted.
			int lngID_PROCESS_REL = 0;

			// -1 marks an absent parameter throughout this file. FILTER_PROCESSID fixes the page
			// to one process and hides the process dropdown, while PROCESS is the user's choice in
			// that dropdown.
			int lngFILTER_PROCESSID = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int lngID_USER_DELEGATOR = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			int lngID_PROCESS = pageController.GetInt32HttpParameter("PROCESS", -1);
			// Defaults to open, so a first visit shows open requests; only the exact strings open
			// and closed check a radio button.
			string sFilterIdState = pageController.GetHttpParameter("ID_STATE", "open");
			string sFilterDateTo = pageController.GetHttpParameter("DATE_TO");
			string sFilterDateFrom = pageController.GetHttpParameter("DATE_FROM");
			// PERIOD holds either d,<from ticks>;<to ticks> or m,<month>, as written by the option
			// values below and parsed by ShowList.
			string sFilterPeriod = pageController.GetHttpParameter("PERIOD", String.Empty);
			// These sort defaults are the same as the ones ShowList reads, so the hidden fields
			// re-post the sort that produced the current list.
			string sFilterOrderBy = pageController.GetHttpParameter("SORTBY", "ID_PROCESS_INST");
			string sFilterOrderByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", String.Empty);
			string sFilterOrder = pageController.GetHttpParameter("ORDER", "ASC");
            string sProcessState = pageController.GetHttpParameter("PROCESS_STATE", "All");

			bool bIsAdministrator;
			bool bIsProcessFolderManager;
			bool bIsProcessSupervisor;

			// In delegation mode the roles come from the delegated identity, the same identity
			// whose user id ShowList uses as requester.
			if (!pageController.IsDelegationMode)
			{
				bIsAdministrator = pageController.CurrentUserIdentity.IsAdministrator;
				bIsProcessFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
				bIsProcessSupervisor = pageController.CurrentUserIdentity.IsProcessSupervisor;
			}
			else
			{
				bIsAdministrator = pageController.DelegatedUserIdentity.IsAdministrator;
				bIsProcessFolderManager = pageController.DelegatedUserIdentity.IsProcessFolderManager;
				bIsProcessSupervisor = pageController.DelegatedUserIdentity.IsProcessSupervisor;
			}

			// Any one of the three roles sets the flag; it widens the GetVisibleProcess query and
			// reveals the process-state filter.
			bool bIsProcessVisible = bIsAdministrator | bIsProcessFolderManager | bIsProcessSupervisor;

			RequestsListManager requestsListManager;

			// Distributed editions get the plural provider names and connection strings plus the
			// distributed-source switch; any other edition, or no license properties at all, uses
			// the single provider and connection string. ShowList repeats the same choice.
			if (pageController.LicenseProperties != null)
				if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.WorkflowEngineWebDistributed 
				    || pageController.LicenseProperties.Edition == LicenseProperties.Editions.HostedWorkflowEngineWebDistributed)
				  requestsListManager = new RequestsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceRequests);
				else
				  requestsListManager = new RequestsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			else
			  requestsListManager = new RequestsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			

			// In C# & binds tighter than ||, so the condition holds whenever FILTER_PROCESSID is
			// set, whatever PROCESS holds; the preselection then stays 0. With only PROCESS
			// posted, for example PROCESS=12, the dropdown preselects 12 so the user's choice
			// survives the post.
			if (lngID_PROCESS == -1 & lngFILTER_PROCESSID != -1 || lngID_PROCESS != -1 & lngFILTER_PROCESSID != -1)
			{
				requestsListManager.GetProcessName(lngFILTER_PROCESSID);
				lngID_PROCESS_REL = 0;
			}
			else if (lngID_PROCESS != -1 & lngFILTER_PROCESSID == -1)
			{
				requestsListManager.GetProcessName(lngID_PROCESS);
				lngID_PROCESS_REL = lngID_PROCESS;
			}

			string sPageTitle = pageController.GetLabel("RequestsListPagesShowHeaderHeaderTitle");

			pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// The large icon follows the state: any value other than open gets the closed-request
			// image.
			pageController.Write("<td class=\"Cell\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + (sFilterIdState == "open" ? "request_current_l.svg" : "request_closed_l.svg") + "\"><span class=\"Title\">" + sPageTitle + "</span>", false);
			
			// Concatenating onto a null string in C# yields just the appended text, so starting
			// from null is equivalent to starting from an empty string.
			string headerHtml = null;
			headerHtml += "<div id=\"requestListRadio\" class=\"switchRadio hiddenDivSwitchRadio\">";
			// The radio for the current state is rendered checked with no handler; only the other
			// radio gets the submit script.
			if (sFilterIdState.Equals("open")) 
			{
				headerHtml += "<input id=\"openRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\"><label class=\"ui-state-default\" for=\"openRadio\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestOpenListHeaderTitle") + "</span></label>";
			}
			else
			{
				// On click, the form is submitted only if the jQuery validation of FORM_FILTER
				// passes. The script sets ID_STATE and blanks NBRECORD, SORTBY, ORDER and
				// SORTBYDATATYPE so the sort of the previous list is not carried into the other
				// state. If validation fails, the label loses its active styling and the radio
				// looks unselected again.
				headerHtml += "<input id=\"openRadio\" class=\"RadioButton\" type=\"radio\" onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='open';document.getElementById('FORM_FILTER').NBRECORD.value='';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"><label class=\"ui-state-default\" for=\"openRadio\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestOpenListHeaderTitle") + "</span></label>";
			}

			// Mirror of the open radio for the closed state.
			if (sFilterIdState.Equals("closed")) 
			{
				headerHtml += "<input id=\"closedRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\"><label class=\"ui-state-default\" for=\"closedRadio\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestClosedListHeaderTitle") + "</span></label>";
			}
			else
			{
				headerHtml += "<input id=\"closedRadio\" class=\"RadioButton\" type=\"radio\" onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='closed';document.getElementById('FORM_FILTER').NBRECORD.value='';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"><label class=\"ui-state-default\" for=\"closedRadio\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestClosedListHeaderTitle") + "</span></label>";
			}
			headerHtml += "</div>";
			pageController.Write(headerHtml);

			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			// FORM_FILTER posts back to the same script; everything registered or written until
			// the closing tag belongs to this form.
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			// The same query name is passed to Paging in ShowList, so paging and filtering both
			// land back on this list.
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_REQUESTED_LIST");
			// Posted empty here; the search button sets it to Y just before submitting.
			pageController.RegisterHiddenField("SHOWLIST", string.Empty);
			// Current sort, data type and order are echoed so that sortBy and sortByData can
			// compare against them and toggle ASC/DESC.
			pageController.RegisterHiddenField("SORTBY", sFilterOrderBy);
			pageController.RegisterHiddenField("SORTBYDATATYPE", sFilterOrderByDataType);
			pageController.RegisterHiddenField("ORDER", sFilterOrder);
			pageController.RegisterHiddenField("ID_LEVEL", string.Empty);
			// Registered empty rather than with the current page number.
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
			pageController.RegisterHiddenField("ID_STATE", sFilterIdState);
			// The fixed process and the delegator id are re-posted so both survive every filter or
			// sort submission.
			pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngID_USER_DELEGATOR);
		    pageController.RegisterHiddenField("NBRECORD", string.Empty);
			pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">");
			pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// The process dropdown appears only when the page is not fixed to one process by
			// FILTER_PROCESSID.
			if (lngFILTER_PROCESSID == -1)
			{
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilter") + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);
				// Changing the process blanks the sort fields and NBRECORD, because data-column
				// sorts depend on the chosen process.
				pageController.Write("<select name=\"PROCESS\" class=\"Select\" style=\"width: 300px;\" onChange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);
				// The empty value stands for all processes.
				pageController.Write("<option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterAll") + "</option>", false);

				// Processes where the acting identity is a participant; their ids feed the
				// visibility query.
				Hashtable assignedProcesses = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.ProcessesAsParticipant : pageController.CurrentUserIdentity.ProcessesAsParticipant);
				// With no assigned processes the list falls back to -1 instead of an empty string.
				// Example: keys 3 and 7 give "3,7".
				string assignedProcessesIdentifiersCsv = (assignedProcesses.Count > 0 ? StringsHelper.Join(",", assignedProcesses.Keys) : "-1");

				// Options show code names or descriptions depending on PortalDisplayCodeNames; the
				// description variant passes an extra argument of 100. Both preselect
				// lngID_PROCESS_REL.
				if (pageController.PortalDisplayCodeNames)
					pageController.BuildSelectOptions(requestsListManager.GetVisibleProcess(assignedProcessesIdentifiersCsv, bIsProcessVisible, "NAME").Tables["WFPROCESS"], "ID_PROCESS", "NAME", lngID_PROCESS_REL);
				else
				  pageController.BuildSelectOptions(requestsListManager.GetVisibleProcess(assignedProcessesIdentifiersCsv, bIsProcessVisible, "DESCRIPTION").Tables["WFPROCESS"], "ID_PROCESS", "DESCRIPTION", lngID_PROCESS_REL, 100);

				pageController.Write("</select>", false);
				pageController.Write("</td>");
			}
			// The test/real state filter is offered only to administrators, process folder
			// managers and process supervisors.
			if (bIsProcessVisible)
			{
				pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateMode") + "</span></td>");
                // The cell takes the full width only when it shares the row with the process
                // dropdown.
                pageController.Write(lngFILTER_PROCESSID == -1 ? "<td class=\"CellValue\" width=\"100%\">" : "<td class=\"CellValue\">", false);
                pageController.Write("<select name=\"PROCESS_STATE\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);
                // All applies no test filter; ON is labelled as test and OFF as real, and ShowList
                // maps them to TEST equal to Y or N.
                pageController.Write("<option " + (sProcessState.Equals("All") ? " selected" : string.Empty) + " value=\"All\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateAll") + "</option>", false);
                pageController.Write("<option " + (sProcessState.Equals("ON") ? "selected" : string.Empty) + " value=\"ON\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateTest") + "</option>", false);
                pageController.Write("<option " + (sProcessState.Equals("OFF") ? "selected" : string.Empty) + " value=\"OFF\">" + pageController.GetLabel("PortalPagesFormFilterProcessStateReal") + "</option>", false);
                pageController.Write("</select>", false);
				pageController.Write("</td>");
			}
			// When the process dropdown is shown, the period filter moves to a second row;
			// otherwise it stays on the row of the state filter.
			if (lngFILTER_PROCESSID == -1)
			{
				pageController.Write("</tr>");
				pageController.Write("<tr class=\"Row\">");
			}
			// The label follows the state because ShowList filters DATE_OPEN for open requests and
			// DATE_CLOSE for closed ones.
			if (sFilterIdState.Equals("open"))
			  pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("RequestListPagesFormFilterPeriodLaunched") + "</span></td>");
			else
			  pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("RequestListPagesFormFilterPeriodClosed") + "</span></td>");

			pageController.Write("<td class=\"CellValue\" colspan=\"3\">", false);
			// Picking a period blanks DATE_FROM and DATE_TO as well as the sort fields, since
			// ShowList gives a non-empty PERIOD priority over explicit dates.
			pageController.Write("<select name=\"PERIOD\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';DATE_FROM.value='';DATE_TO.value='';\">", false);
			// The empty first option means no period filter.
			pageController.Write("<option value=\"\"></option>", false);
			// 864000000000 ticks is one day (TimeSpan.TicksPerDay). Today covers 0 to +1 day from
			// now, and ShowList cuts both ends to a date, giving today's midnight to tomorrow's
			// midnight.
			pageController.Write("<option " + (sFilterPeriod.Equals("d,0;864000000000") ? "selected" : string.Empty) + " value=\"d,0;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListToday") + "</option>", false);
			// Yesterday: from now minus one day to now, cut to dates in ShowList.
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-864000000000;0") ? "selected" : string.Empty) + " value=\"d,-864000000000;0\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListYesterday") + "</option>", false);
			// The week value comes from Helper.GetThisWeekInterval and is computed twice: once for
			// the selected test and once for the option value.
			pageController.Write("<option " + (sFilterPeriod.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) + " value=\"" + Helper.GetThisWeekInterval(pageController) + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisWeek") + "</option>", false);
			// This month uses the current UTC month number, for example m,4, while ShowList takes
			// the year from the local date.
			pageController.Write("<option " + (sFilterPeriod.Equals("m," + DateTime.UtcNow.Month.ToString()) ? "selected" : string.Empty) + " value=\"m," + DateTime.UtcNow.Month.ToString() + "\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListThisMonth") + "</option>", false);
			// Separator options post an empty value, which ShowList treats as no period.
			pageController.Write("<option value =\"\">------------------------</option>", false);
			// 5184000000000 / 864000000000 = 6, so the range runs from six days ago to tomorrow;
			// after the date cut that is today plus the six previous days. The options below use
			// 14, 29, 59 and 89 days back.
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-5184000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-5184000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast7Days") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-12096000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-12096000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast15Days") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-25056000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-25056000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast30Days") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-50976000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-50976000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast60Days") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("d,-76896000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-76896000000000;864000000000\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListLast90Days") + "</option>", false);
			pageController.Write("<option value =\"\">------------------------</option>", false);
			// Month options m,1 to m,12 always refer to the current year in ShowList.
			pageController.Write("<option " + (sFilterPeriod.Equals("m,1") ? "selected" : string.Empty) + " value=\"m,1\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJanuary") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,2") ? "selected" : string.Empty) + " value=\"m,2\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListFebruary") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,3") ? "selected" : string.Empty) + " value=\"m,3\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMarch") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,4") ? "selected" : string.Empty) + " value=\"m,4\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListApril") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,5") ? "selected" : string.Empty) + " value=\"m,5\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListMay") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,6") ? "selected" : string.Empty) + " value=\"m,6\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJune") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,7") ? "selected" : string.Empty) + " value=\"m,7\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListJuly") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,8") ? "selected" : string.Empty) + " value=\"m,8\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListAugust") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,9") ? "selected" : string.Empty) + " value=\"m,9\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListSeptember") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,10") ? "selected" : string.Empty) + " value=\"m,10\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListOctober") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,11") ? "selected" : string.Empty) + " value=\"m,11\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListNovember") + "</option>", false);
			pageController.Write("<option " + (sFilterPeriod.Equals("m,12") ? "selected" : string.Empty) + " value=\"m,12\">" + pageController.GetLabel("PortalPagesFormFilterPeriodListDecember") + "</option>", false);
			pageController.Write("</select>", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterStartDateFromThe") + "</span>", false);
			// The posted date is HTML-encoded before it is echoed. Editing or leaving the field
			// calls unselectPeriod so a typed date is not overridden by a selected period; a
			// change also blanks the sort fields.
			pageController.Write("<input type=\"text\" id=\"dateFromInput\" class=\"InputText inputDate\" name=\"DATE_FROM\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(sFilterDateFrom) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
			pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("PortalPagesFormFilterEndDateTo") + "</span>", false);
			pageController.Write("<input type=\"text\" id=\"dateToInput\" class=\"InputText inputDate\" name=\"DATE_TO\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(sFilterDateTo) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);
			// SHOWLIST is set to Y just before the normal submit; the radio and dropdown handlers
			// leave it empty.
			pageController.Write("<span class=\"Label\">&nbsp;</span><input type=\"submit\" id=\"SUBMIT_BTN\" class=\"Button\" value=\"" + pageController.GetLabel("PortalPagesFormFilterButtonSearch") + "\" onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y'}\">", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
		}

		#endregion

		#region ShowList function
		/// <summary>
		/// Writes the complete page for the requests list. The order of output matters: the head
		/// and client scripts come first, then the body with the CSRF field and the refresh
		/// function, then ShowHeader's FORM_FILTER, then the download and edit forms, the counter,
		/// the table and the footer. Filters are turned into a FilterCriteriaCollection, the
		/// matching requests are counted, and one page of them is fetched. In one-process or
		/// common-data mode, process data values are joined per request and shown as extra columns.
		/// </summary>
		public static void ShowList(PageController pageController)
		{			
			// A non-empty process name switches the page to one-process layout.
			string sProcessName = null;
			string sProcessLabel = null;
			// Collects colorbox bindings for FILE data columns; it is emitted after the table only
			// when something was added.
			string scriptClientRequestDataBlock = string.Empty;

			// Holds a position in the NAME-sorted data definition view; it is reused while
			// building headers and cells.
			int intCelCounter = 0;
			// Toggled for each row, so the first row is plain and the second is alternate.
			bool bFlagRow = false;
			bool bUseOnePageSite = false;
			bool bUseProcessCommonDataList = false;

			// DateTime.MinValue stands for "no bound" when the date criteria are chosen.
			DateTime dteFilterDateFrom = DateTime.MinValue;
			DateTime dteFilterDateTo = DateTime.MinValue;

			// View over the WFRELDATA rows, sorted by NAME so Find can locate a data name.
			DataView dvwProcessInstSortedByParents = null;
			// View over the client DATA table, sorted by PROCESS_INST so Find can locate a request
			// id.
			DataView dvwClientRequestDataSortedById = null;

			DataSet dstProcessInstanceList = null;
			DataSet dstProcessDataList = null;
			DataSet dstRequestData = null;
			DataSet dstClientRequestDataList = null;

			RequestsListManager requestsListManager;

			// Maps each data name to display to its position in the WFRELDATA view; -1 means not
			// found, and such a name gets neither a column nor cells.
			Dictionary<string, int> filteredProcessDataDictionary = null;

            // The token is obtained before any output and is emitted later as the hidden field
            // WFGEN_CSRF_TOKEN once the body is open.
            string sCsrfToken = pageController.GetDalviVioCsrfToken(true);

			int lngFILTER_PROCESSID = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int lngID_PROCESS = pageController.GetInt32HttpParameter("PROCESS", -1);
			// Narrows the list to one request, but only when no data column sort is active.
			int lngID_PROCESS_INST = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			// Defaults to empty here, unlike ShowHeader; the switch below turns any value other
			// than open or closed into open.
			string sFilterIdState = pageController.GetHttpParameter("ID_STATE", string.Empty);
			string sFilterDateTo = pageController.GetHttpParameter("DATE_TO", string.Empty);
			string sFilterDateFrom = pageController.GetHttpParameter("DATE_FROM", string.Empty);
			string sFilterPeriod = pageController.GetHttpParameter("PERIOD", string.Empty);
            string sProcessState = pageController.GetHttpParameter("PROCESS_STATE", "All");
			int lngFilterIdUserdelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			// When SORTBYDATATYPE is set, SORTBY carries a process data name, which becomes a NAME
			// criterion on WFRELDATA.
			string sFilterOrderBy = pageController.GetHttpParameter("SORTBY", "ID_PROCESS_INST");
			string sFilterOrderByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
			string sFilterOrder = pageController.GetHttpParameter("ORDER", "ASC");
			// Page numbers start at 1.
			int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

			// Same edition-based choice of database sources as in ShowHeader.
			if (pageController.LicenseProperties != null)
				if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.WorkflowEngineWebDistributed
				   || pageController.LicenseProperties.Edition == LicenseProperties.Editions.HostedWorkflowEngineWebDistributed)
				  requestsListManager = new RequestsListManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceRequests);
				else
				  requestsListManager = new RequestsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			else
			  requestsListManager = new RequestsListManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// The list is filtered on this requester: the delegator in delegation mode, otherwise
			// the signed-in user.
			int lngCurrentUserId = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId);

			// FILTER_PROCESSID takes precedence over the dropdown PROCESS. If neither is set, or
			// no name comes back, the page stays in multi-process layout.
			if (lngFILTER_PROCESSID != -1)
				sProcessName = requestsListManager.GetProcessName(lngFILTER_PROCESSID);
			else if (lngID_PROCESS != -1)
				sProcessName = requestsListManager.GetProcessName(lngID_PROCESS);

			if (!string.IsNullOrEmpty(sProcessName))
				bUseOnePageSite = true;

			string sFilterColumnDate;

			// Chooses the date column that the period applies to; unknown states are rewritten to
			// open so later code sees only open or closed.
			switch (sFilterIdState)
			{
				case "open":
					sFilterColumnDate = "DATE_OPEN";
					break;
				case "closed":
					sFilterColumnDate = "DATE_CLOSE";
					break;
				default:
					sFilterIdState = "open";
					sFilterColumnDate = "DATE_OPEN";
					break;
			}

			// A non-empty PERIOD wins; DATE_FROM and DATE_TO are read only when it is empty.
			if (!string.IsNullOrEmpty(sFilterPeriod))
			{
				// Any value starting with d or D is a tick-offset pair; every other value goes to
				// the month branch.
				if (sFilterPeriod.StartsWith("d", StringComparison.OrdinalIgnoreCase))
				{
					// Strips the two-character prefix, so d,-864000000000;0 becomes
					// -864000000000;0.
					sFilterPeriod = sFilterPeriod.Remove(0, 2);

					long lngOffSetFrom;
					long lngOffSetTo;

					string[] sOffSets = sFilterPeriod.Split(';');

					DateTime dteCurrentDateInUtc = DateTime.UtcNow;

					// Offsets are added to the current UTC ticks. For yesterday, from = now minus
					// one day and to = now.
					lngOffSetFrom = dteCurrentDateInUtc.Ticks + Convert.ToInt64(sOffSets[0]);
					lngOffSetTo = dteCurrentDateInUtc.Ticks + Convert.ToInt64(sOffSets[1]);

					// Formatting with the short date pattern drops the time of day, and the string
					// is converted back to UTC, so both bounds fall on day boundaries.
					dteFilterDateFrom = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(lngOffSetFrom), pageController.DateTimeFormat.ShortDatePattern));
					dteFilterDateTo = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(new DateTime(lngOffSetTo), pageController.DateTimeFormat.ShortDatePattern));
				}
				else
				{
					// Month branch: m,3 becomes 3, and the split yields the single element 3.
					sFilterPeriod = sFilterPeriod.Remove(0, 2);

					string[] sOffSets = sFilterPeriod.Split(';');

					// The local date supplies the year, so the month filter follows the user's
					// calendar year.
					DateTime dteLastDateTime = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));

					// Example m,12: from December 1 to AddMonths(1), which is January 1 of the
					// next year. A month outside 1 to 12 makes the DateTime constructor throw
					// ArgumentOutOfRangeException.
					dteFilterDateFrom = new DateTime(dteLastDateTime.Year, Convert.ToInt32(sOffSets[0]), 1);
					dteFilterDateTo = dteFilterDateFrom.AddMonths(1);

					// Both bounds were built as local dates and are converted to UTC for the
					// query.
					dteFilterDateFrom = pageController.GetUtcFromLocal(dteFilterDateFrom);
					dteFilterDateTo = pageController.GetUtcFromLocal(dteFilterDateTo);
				}
			}
			else
			{
				// Explicit dates are parsed with Convert.ToDateTime, so text that cannot be parsed
				// throws FormatException. The lower bound is the start of the typed day.
				if (!string.IsNullOrEmpty(sFilterDateFrom))
					dteFilterDateFrom = pageController.GetUtcFromLocal(new DateTime(Convert.ToDateTime(sFilterDateFrom).Year, Convert.ToDateTime(sFilterDateFrom).Month, Convert.ToDateTime(sFilterDateFrom).Day));

				// The upper bound is midnight after the typed day, and it is compared with Lower,
				// so the whole end day is included.
				if (!string.IsNullOrEmpty(sFilterDateTo))
					dteFilterDateTo = pageController.GetUtcFromLocal((new DateTime(Convert.ToDateTime(sFilterDateTo).Year, Convert.ToDateTime(sFilterDateTo).Month, Convert.ToDateTime(sFilterDateTo).Day)).AddDays(1));
			}

			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", true, false, true, "classiclists");
			
			// The application script is requested with the version appended as a query string.
			pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");

			// Quick view loads colorbox and defines the callbacks that its bindings use; the
			// hidden QV_* fields registered later belong to this feature.
			if (pageController.PortalQuickViewEnabled)
			{
				pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script type=\"text/javascript\">");
				// Each label is passed through StringsHelper.FormatUnicodeStringToHexa before it
				// is placed inside a single-quoted JavaScript literal.
				pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
				pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
				pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
				pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
				pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
				pageController.Write("$(document).ready(function(){");
				// Binds colorbox to every anchor with rel QV_REQ; each row's anchor carries the
				// request id in rev, which the callbacks receive. The current text uses the
				// QuickViewDataCurrent label with its {current} and {total} placeholders.
				pageController.Write("  $(\"a[rel='QV_REQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("RequestsListPagesShowHeaderHeaderTitle") + " " + (sFilterIdState == "open" ? pageController.GetLabel("PortalRequestOpenListHeaderTitle") : pageController.GetLabel("PortalRequestClosedListHeaderTitle")) + pageController.GetLabel("QuickViewDataCurrent")) + "'});");
				// With MOUSEENTER configured, hovering an anchor clicks it and opens the pop-up.
				if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
				{
					pageController.Write("  $(\"a[rel='QV_REQ']\").mouseenter(function(){ $(this).click(); });");
				}
				pageController.Write("});");
				// Builds the pop-up title from the hidden QV_REQ_<id>_PDESC field of the row, as a
				// link that calls edit for that request.
				pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  var response;");
				pageController.Write("  var pDescription;");
				pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
				pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
				pageController.Write("    response = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"edit('+slideViewItemId+'); return false;\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestFollowUpFormTooltip")) + "\">" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewRequestNo")) + "'+slideViewItemId+' - '+pDescription+'</a>';");
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("    response = '';");
				pageController.Write("  }");
				pageController.Write("  return response;");
				pageController.Write("}");
				// Walks up three parents from the anchor to its row and copies the row's
				// ProgressDate or DelayedDate span into the time-limit area; with neither, the
				// area is cleared.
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
				// Both branches clear the three footer areas, so no footer actions are shown for
				// any section.
				pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
				pageController.Write("ensureFooterExists();");
				pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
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
				// Stores the section and item in the QV_SECTION_NAME and QV_ITEM_ID hidden fields.
				// When only one anchor exists, it fixes the counter to 1 of 1 and hides print and
				// navigation.
				pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
				pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
				pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
				pageController.Write("    ensurePrintIconExists();");
				pageController.Write("  if (slideViewSectionName == 'QV_REQ') {");
				pageController.Write("    if ($(\"a[rel='QV_REQ']\").length == 1) {");
				pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("RequestsListPagesShowHeaderHeaderTitle") + " " + (sFilterIdState == "open" ? pageController.GetLabel("PortalRequestOpenListHeaderTitle") : pageController.GetLabel("PortalRequestClosedListHeaderTitle")) + pageController.GetLabel("QuickViewDataCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
				// On close, the page is reloaded through FORM_FILTER_REFRESH_PAGE only if
				// something set QV_REFRESH_PAGE to Y.
				pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
				pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
				pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
				pageController.Write("  }");
				pageController.Write("}");
				pageController.Write("</script>");
			}

			//Javascripts
			pageController.Write("<script type=\"text/javascript\">");
			// Opens a request by posting FORM_PROCESS, whose QUERY is PROCESS_INSTANCE_FORM.
			pageController.Write("function edit(lngID_PROCESS_INST) {");
			pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
			pageController.Write("}");
			// Clicking a new column sorts it ascending; clicking the current column again flips
			// ASC and DESC. SORTBYDATATYPE is cleared, so the server takes the standard
			// request-list path.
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
			// Same toggle as sortBy, but it keeps the data type, which sends the server to
			// CountRequestListWithValue and GetRequestListWithValue.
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
			// Fills FORM_DOWNLOAD and submits it into the given target.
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

            // CSRF
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", sCsrfToken);

			string sRefreshFunctionParametersList;
			string sRefreshFunctionArgumentsList;

			// Client script run by refreshFilter: it sets the filtered process and the delegator
			// on FORM_FILTER_REFRESH_PAGE, resets ABSOLUTE_PAGE to 1, and blanks SORTBYDATATYPE,
			// SORTBY and ORDERBY when those fields exist.
			sRefreshFunctionParametersList = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserdelegator;if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE)!='undefined'){     document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE.value=1;}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY)!='undefined'){\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY.value='';}";
			// The two posted arguments start empty and are filled by the script above.
			Hashtable htbRefreshFunctionArguments = new Hashtable()
			{
				{"FILTER_PROCESSID", string.Empty}, 
				{"ID_USER_DELEGATOR", string.Empty}
			};
			// Defines refreshFilter(sFilteredProcess,lngUserdelegator) around
			// FORM_FILTER_REFRESH_PAGE with WFGEN_MAIN as target.
			Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, sRefreshFunctionParametersList, null, htbRefreshFunctionArguments);

            // ShowHeader writes FORM_FILTER here, after the body opens and before the list, so the
            // sort and paging scripts find its fields.
            ShowHeader(pageController);

			// Every criterion added below is combined into the count and list queries.
			FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();

			if (bUseOnePageSite)
			{
				// Picks the newest version of the named process, restricted to test (Y) or real
				// (N) unless the state is All.
				int lngProcessID = requestsListManager.GetLastVersionProcessIdentifier(sProcessName, sProcessState.Equals("All") ? null : (sProcessState.Equals("ON") ? "Y" : "N"));

                // If lngProcessID == -1 and the process state filter is set explicitly to either ON or OFF, then try to get a result using the last draft process
				if (lngProcessID == -1 && sProcessState != "All")
					lngProcessID = requestsListManager.GetLastVersionProcessIdentifier(sProcessName);

				// Loads the data definitions of that version; those the acting identity cannot
				// access are removed, and the rest give the column names.
				dstProcessDataList = requestsListManager.GetProcessDataList(lngProcessID);

				filteredProcessDataDictionary = new Dictionary<string, int>();

				foreach (DataRow dr in dstProcessDataList.Tables[0].Rows)
				{
					// Access is checked for the delegated identity in delegation mode, otherwise
					// for the signed-in user, per ID_RELDATA of this process version.
					if (pageController.IsDelegationMode ? !pageController.DelegatedUserIdentity.HasProcessDataAccess(lngProcessID, DataAccess.GetInt32FieldValue(dr, "ID_RELDATA", -1)) : !pageController.CurrentUserIdentity.HasProcessDataAccess(lngProcessID, DataAccess.GetInt32FieldValue(dr, "ID_RELDATA", -1)))
					{
						// Delete only marks the row; AcceptChanges below removes it from the
						// table.
						dr.Delete();
					}
					else if (!filteredProcessDataDictionary.ContainsKey(DataAccess.GetStringFieldValue(dr, "NAME")))
					{
						// Names are added once, with -1 as a placeholder position filled in when
						// headers are built.
						filteredProcessDataDictionary.Add(DataAccess.GetStringFieldValue(dr, "NAME"), -1);
					}
				}

				// Commits the deletions so the NAME-sorted view below holds only accessible
				// definitions.
				if (dstProcessDataList.HasChanges())
					dstProcessDataList.Tables[0].AcceptChanges();

				// The view is sorted on NAME because DataView.Find searches the sort key.
				dvwProcessInstSortedByParents = dstProcessDataList.Tables["WFRELDATA"].DefaultView;
				dvwProcessInstSortedByParents.Sort = "NAME ASC";

				//Get the process tree according the process max ID.
				string processeTreeIdentifiersCsv = requestsListManager.GetProcessesList(sProcessName);

				FilterCriteria filterCriterium;

				if (!string.IsNullOrEmpty(processeTreeIdentifiersCsv))
				{
					// IndexOf returns -1 when there is no comma, so a single id such as 5 also
					// takes the IN branch; Equal is chosen only when the string starts with a
					// comma.
					filterCriterium = (processeTreeIdentifiersCsv.IndexOf(',') != 0 ? new FilterCriteria("ID_PROCESS", processeTreeIdentifiersCsv, "PI.ID_PROCESS", ComparisonOperators.IN) : new FilterCriteria("ID_PROCESS", processeTreeIdentifiersCsv, "PI.ID_PROCESS", ComparisonOperators.Equal));
				}
				else
				{
					// No process tree gives ID_PROCESS = -1.
					filterCriterium = new FilterCriteria("ID_PROCESS", -1, "PI.ID_PROCESS", ComparisonOperators.Equal);
				}
				
				filterCriteria.Add(filterCriterium);
			}
			else // not filtered on a particular process
			{
				// Without a fixed process, data columns appear only if
				// PortalCommonProcessDataNameList is set; no per-process access check is made in
				// this mode.
				bUseProcessCommonDataList = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]);

				if (bUseProcessCommonDataList)
				{
					filteredProcessDataDictionary = new Dictionary<string, int>();

					// The list is comma-separated, with empty entries dropped, names trimmed and
					// duplicates skipped. Example: "AMOUNT, AMOUNT ,DUE" gives AMOUNT and DUE.
					foreach (string sProcessDataName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (!filteredProcessDataDictionary.ContainsKey(sProcessDataName.Trim()))
						{
							filteredProcessDataDictionary.Add(sProcessDataName.Trim(), -1);
						}
					}

					dstProcessDataList = requestsListManager.GetCommonProcessDataList(new List<string>(filteredProcessDataDictionary.Keys));

					dvwProcessInstSortedByParents = dstProcessDataList.Tables["WFRELDATA"].DefaultView;
					dvwProcessInstSortedByParents.Sort = "NAME ASC";
				}
			}

			// Only requests whose requester is the acting user are listed.
			filterCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", lngCurrentUserId, "PI.ID_USER_REQUESTER", ComparisonOperators.Equal));
			filterCriteria.Add(new FilterCriteria("ID_STATE", sFilterIdState, "PI.ID_STATE", ComparisonOperators.Equal));

			// Both bounds give Between; only a lower bound gives Greater_Equal; only an upper
			// bound gives Lower; no bounds add nothing. A period always sets both bounds.
			if (dteFilterDateFrom > DateTime.MinValue && dteFilterDateTo > DateTime.MinValue)
			{
				filterCriteria.Add(new FilterCriteria(sFilterColumnDate, new object[] { dteFilterDateFrom, dteFilterDateTo }, ComparisonOperators.Between));
			}
			else if (dteFilterDateFrom > DateTime.MinValue && dteFilterDateTo == DateTime.MinValue)
			{
				filterCriteria.Add(new FilterCriteria(sFilterColumnDate, dteFilterDateFrom, ComparisonOperators.Greater_Equal));
			}
			else if (dteFilterDateFrom == DateTime.MinValue && dteFilterDateTo > DateTime.MinValue)
			{
				filterCriteria.Add(new FilterCriteria(sFilterColumnDate, dteFilterDateTo, ComparisonOperators.Lower));
			}

			// The ID_PROCESS_INST filter applies only on the standard path.
			if (string.IsNullOrEmpty(sFilterOrderByDataType))
			{ // this condition makes sense only when no process and a data is selected together
				if (lngID_PROCESS_INST != -1)
				{
					filterCriteria.Add(new FilterCriteria("ID_PROCESS_INST", lngID_PROCESS_INST, ComparisonOperators.Equal));
				}
			}
			else
			{
				// A data column sort restricts WFRELDATA.NAME to the sorted data name held in
				// SORTBY.
				filterCriteria.Add(new FilterCriteria("NAME", sFilterOrderBy, "WFRELDATA.NAME", ComparisonOperators.Equal));
			}

			// Delegated lists never include test requests, and the PROCESS_STATE choice is ignored
			// in delegation mode.
			if (pageController.IsDelegationMode)
			{
				// A partial delegation limits the list to the delegator's processes as requester;
				// with none, -1 is used instead of an empty list.
				if (!pageController.DelegatedUserIdentity.IsFullyDelegated)
					filterCriteria.Add(new FilterCriteria("ID_PROCESS_DELEGATION", (pageController.DelegatedUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", pageController.DelegatedUserIdentity.ProcessesAsRequester.Keys) : "-1"), "PI.ID_PROCESS", ComparisonOperators.IN));

				filterCriteria.Add(new FilterCriteria("TEST_DELEGATION", "Y", "PI.TEST", ComparisonOperators.Unequal));
			}
			else
			{
                // ON keeps test requests and OFF keeps real ones; All adds no test criterion.
                if (sProcessState.Equals("ON")) {
                    filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                } else if (sProcessState.Equals("OFF")) {
				    filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                }
			}

			int myConsultationRecordsCount; 

			// The count and the page fetch below take the same path, chosen by SORTBYDATATYPE, so
			// the record total matches the list shown.
			if (string.IsNullOrEmpty(sFilterOrderByDataType))
				myConsultationRecordsCount = requestsListManager.CountListOfRequest(filterCriteria, sFilterIdState, sFilterOrderBy, sFilterOrder);
			else
				myConsultationRecordsCount = requestsListManager.CountRequestListWithValue(filterCriteria, sFilterOrderByDataType, sFilterOrder);

			int myConsultationPagesCount = 0;

			// With no records the page list is never fetched and stays null; every later use of it
			// is inside the same count test.
			if (myConsultationRecordsCount > 0)
			{
				dstProcessInstanceList = string.IsNullOrEmpty(sFilterOrderByDataType) ? requestsListManager.GetListOfRequest(filterCriteria, sFilterIdState, sFilterOrderBy, sFilterOrder, intAbsolutePage, pageController.PortalListPageSize) : requestsListManager.GetRequestListWithValue(filterCriteria, sFilterOrderByDataType, sFilterOrder, intAbsolutePage, pageController.PortalListPageSize);

				// The page total comes from the record count and drives both paging bars.
				myConsultationPagesCount = pageController.CountPages(myConsultationRecordsCount);
			}

			// Download form used by downloadFile; it posts DATASET_FILE_DOWNLOAD into a named
			// frame and carries the fixed process and delegator.
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
			pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
			pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
			pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
			pageController.RegisterHiddenField("ID_DATASET", string.Empty);
			pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
			pageController.RegisterHiddenField("NO_CHARSET", "Y");
			pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngFilterIdUserdelegator);
			pageController.RegisterHiddenField("ATTACHMENT", "N");
			pageController.Write("</form>");

			// Edit form posted by edit(); the request id is filled in on the client.
			pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", lngFILTER_PROCESSID);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngFilterIdUserdelegator);
			pageController.Write("</form>");

			// Hidden fields read and written by colorBoxOnLoad and colorBoxOnClosed.
			if (pageController.PortalQuickViewEnabled)
			{
				pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
				pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
				pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
				pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
				pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
			}

			pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("RequestsListPagesShowListRequestsFound", myConsultationRecordsCount) + "</span></td>");
			// The paging bar appears only with two or more pages; otherwise an empty cell keeps
			// the table shape.
			if (myConsultationPagesCount < 2)
				pageController.Write("<td class=\"Paging\">&nbsp;</td>");
			else
				pageController.Paging("PROCESS_INSTANCE_REQUESTED_LIST", intAbsolutePage, myConsultationPagesCount, "FORM_FILTER");
			pageController.Write("</tr>");
			pageController.Write("</table>");

			if (myConsultationRecordsCount > 0)
			{
				bool bIsDateLimitColumnDisplayed;

				// In one-process mode the time-limit column is shown only if at least one request
				// on this page has a DATE_LIMIT; in multi-process mode it is always shown.
				if (bUseOnePageSite)
					bIsDateLimitColumnDisplayed = dstProcessInstanceList.Tables["WFPROCESS_INST"].Select("DATE_LIMIT IS NOT NULL").Length != 0;
				else
					bIsDateLimitColumnDisplayed = true;

				pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");

				// Header cells and row cells must follow the same order and conditions. The
				// process code column depends on !bUseOnePageSite here and on an empty
				// sProcessName in the rows, which is the same test.
				pageController.ShowListColHeader("ID_PROCESS_INST", pageController.GetLabel("RequestsListPagesShowListColHeaderRequestNo"), "80px", sFilterOrder, sFilterOrderBy, "Text");

				if (!bUseOnePageSite)
				{
					if (pageController.PortalDisplayCodeNames)
						pageController.ShowListColHeader("WFPROCESS.NAME", pageController.GetLabel("RequestsListPagesShowListColHeaderProcess"), "260px", sFilterOrder, sFilterOrderBy, "Text");

					pageController.ShowListColHeader("WFPROCESS.DESCRIPTION", pageController.GetLabel("RequestsListPagesShowListColHeaderDescription"), "300px", sFilterOrder, sFilterOrderBy, "Text");
				}

				pageController.ShowListColHeader("DATE_OPEN", pageController.GetLabel("RequestsListPagesShowListColHeaderLaunched"), "125px", sFilterOrder, sFilterOrderBy, "Date");

				// Non-short-circuit & on two bools; the time-limit column applies to open lists
				// only.
				if (sFilterIdState.Equals("open") & bIsDateLimitColumnDisplayed)
					pageController.ShowListColHeader("DATE_LIMIT", pageController.GetLabel("RequestsListPagesShowListColHeaderTimeLimit"), "125px", sFilterOrder, sFilterOrderBy, "Date");

				if (!sFilterIdState.Equals("open"))
					pageController.ShowListColHeader("DATE_CLOSE", pageController.GetLabel("RequestsListPagesShowListColHeaderClose_f"), "125px", sFilterOrder, sFilterOrderBy, "Date");

				// Data columns are added only in one-process or common-data mode. The keys are
				// copied into a list first because the loop writes positions back into the same
				// dictionary.
				if (bUseOnePageSite | bUseProcessCommonDataList)
				{
					foreach (string sProcessDataName in new List<string>(filteredProcessDataDictionary.Keys))
					{
						// Find returns the row's position in the NAME-sorted view or -1. The
						// position is stored so each row's cells can read format settings without
						// searching again.
						intCelCounter = dvwProcessInstSortedByParents.Find(sProcessDataName);
						if (intCelCounter != -1)
						{
						    filteredProcessDataDictionary[sProcessDataName] = intCelCounter;
						
							string sReldataName = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "NAME");
							string sReldataDescription = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "DESCRIPTION", string.Empty);
							string sIdDataType = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "ID_DATATYPE");
							// Column width falls back to PortalDefaultProcessDataColumnSize when
							// DISP_SIZE is missing.
							int lngReldataColumnSize = DataAccess.GetInt32FieldValue(dvwProcessInstSortedByParents[intCelCounter], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);

							pageController.ShowListColHeaderData(sReldataName, sIdDataType, sReldataDescription, lngReldataColumnSize.ToString(), sFilterOrder, sFilterOrderBy);

							// With quick view on, FILE columns get their own colorbox binding on
							// anchors with rel QV_REQ_<data name>, collected for the script after
							// the table.
							if (pageController.PortalQuickViewEnabled && sIdDataType == "FILE")
							{
							scriptClientRequestDataBlock += "$(\"a[rel='QV_REQ_" + sReldataName + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(sReldataDescription + pageController.GetLabel("QuickViewDataCurrent")) + "'});\n";
							if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
							{
								scriptClientRequestDataBlock += "$(\"a[rel='QV_REQ_" + sReldataName + "']\").mouseenter(function(){ $(this).click(); });\n";
							}
							}
						}
					}
				}

				// Trailing empty header cell, matched by the empty cell at the end of each row.
				pageController.ShowListColHeader(null, "&nbsp;", string.Empty, "Text");

				pageController.Write("</tr>");

				if (bUseOnePageSite | bUseProcessCommonDataList)
				{
		            // The helper is built on the single provider and connection string, whatever
		            // the license edition.
		            Selnotec.Workflow.Processes.Runtime.Helper helper = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

				    int numMaxIdsForInClause;
				    // The threshold comes from ApplicationSqlInFilterMaxItems, or 1000 when the
				    // setting is missing or not a number. Above it, the data is fetched through an
				    // EXISTS subquery built from the list criteria instead of a list of request
				    // ids.
				    if (dstProcessInstanceList.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out numMaxIdsForInClause) ? numMaxIdsForInClause : 1000))
			        {
					    // The data-sort NAME criterion is removed first so it does not become part
					    // of the subquery.
					    if (filterCriteria.Contains("NAME")) filterCriteria.Remove("NAME");
					    string idArgument;
					    Hashtable htbParameters;
					    idArgument = requestsListManager.GetSQLQueryForRequestIdOfMyRequests(filterCriteria, out htbParameters);

					    FilterCriteriaCollection joinCriteria = new FilterCriteriaCollection();
					    joinCriteria.Add(new FilterCriteria("EXISTS_PROCESS_DATA", idArgument, ComparisonOperators.Exists));

					    dstRequestData = helper.GetRequestData(joinCriteria, htbParameters, null, null);
			        }
			        else
					{
					    // Otherwise the data is fetched for exactly the request ids on this page.
					    dstRequestData = helper.GetRequestData(null, null, null, Helper.GetProcessInstIdListFromTable(dstProcessInstanceList.Tables[0], "ID_PROCESS_INST"));
				    }

					// Combines the raw values, the data definitions and the page's requests into
					// one DATA table keyed by PROCESS_INST; QV_REQ_ is the same prefix used by the
					// FILE column bindings.
					dstClientRequestDataList = Helper.GetClientRequestsData(pageController, dstRequestData, dstProcessDataList, dstProcessInstanceList, false, "QV_REQ_");

					// Sorted by PROCESS_INST so each row can Find its data by request id.
					dvwClientRequestDataSortedById = dstClientRequestDataList.Tables["DATA"].DefaultView;
					dvwClientRequestDataSortedById.Sort = "PROCESS_INST ASC";
				}

				// Rows are written in the order the list query returned them; no sort is set on
				// this view.
				DataView dvwProcessInstSortedByDate = dstProcessInstanceList.Tables["WFPROCESS_INST"].DefaultView;

				bool bIsRowAlternate;
				foreach (DataRowView drvProcessInstRow in dvwProcessInstSortedByDate)
				{
					bIsRowAlternate = bFlagRow ? true : false;
					bFlagRow = !bFlagRow;

					int lngIdProcessInst = DataAccess.GetInt32FieldValue(drvProcessInstRow, "ID_PROCESS_INST", -1);

					if (!bUseOnePageSite)
					{
						// The process name is read only in multi-process layout, the only layout
						// that shows it.
						sProcessLabel = DataAccess.GetStringFieldValue(drvProcessInstRow, "PNAME");
					}

					string sRequestDescription = DataAccess.GetStringFieldValue(drvProcessInstRow, "DESCRIPTION");
					DateTime dteLaunchedDate = DataAccess.GetDateTimeFieldValue(drvProcessInstRow, "DATE_OPEN", DateTime.MinValue);
					DateTime dteClosedDate = DataAccess.GetDateTimeFieldValue(drvProcessInstRow, "DATE_CLOSE", DateTime.MinValue);
					DateTime dteTimeLimitDate = DataAccess.GetDateTimeFieldValue(drvProcessInstRow, "DATE_LIMIT", DateTime.MinValue);
					bool bProcessIsTest = (DataAccess.GetStringFieldValue(drvProcessInstRow, "TEST") == "Y");

					pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");

					if (pageController.PortalQuickViewEnabled)
					{
						// With quick view on, the icon link targets DOWNLOAD_DATA_FILE for the
						// configured data name and carries rel QV_REQ and rev set to the request
						// id, which the colorbox binding and callbacks rely on. The id link beside
						// it calls edit.
						pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\"><a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(lngIdProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_REQ\" rev=\"" + lngIdProcessInst.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (bProcessIsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a><a class=\"Link\" title=\"" + pageController.GetLabel("RequestsListPagesShowListRowToolTip") + "\" href=\"javascript:{edit(" + lngIdProcessInst.ToString() + ")}\">" + lngIdProcessInst.ToString() + "</a></span></td>");						
						// Registers the description shortened to 50 characters; getColorBoxTitle
						// reads it as QV_REQ_<id>_PDESC.
						pageController.RegisterHiddenField("QV_REQ_" + lngIdProcessInst.ToString() + "_PDESC", StringsHelper.Ellipses(sRequestDescription, 50));
					}
					else
					{
						pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel("RequestsListPagesShowListRowToolTip") + "\" href=\"javascript:{edit(" + lngIdProcessInst.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (bProcessIsTest ? "processtest_s.svg\">" : "process_s.svg\">") + lngIdProcessInst.ToString() + "</a></span></td>");						
					}

					// Process and description cells are emitted under the same conditions as their
					// headers.
					if (string.IsNullOrEmpty(sProcessName) && pageController.PortalDisplayCodeNames)
						pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sProcessLabel) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(sProcessLabel, 50)) + "</span></td>");

					if (string.IsNullOrEmpty(sProcessName))
						pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\" title=\"" + (string.IsNullOrEmpty(sRequestDescription) ? string.Empty : pageController.Server.HtmlEncode(sRequestDescription)) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(sRequestDescription, 50)) + "</span></td>");

					// Dates are stored in UTC and shown in the user's local short date and time.
					pageController.Write("<td class=\"CellDate" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dteLaunchedDate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");

					if (sFilterIdState.Equals("open"))
					{
						if (bIsDateLimitColumnDisplayed)
						{
							pageController.Write("<td class=\"CellDate" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\">", false);

							// Helper.DisplayDateLimit receives both the limit and the launch date;
							// if either is missing, the cell is left blank.
							if (dteTimeLimitDate != DateTime.MinValue && dteLaunchedDate != DateTime.MinValue)
							{
							  Helper.DisplayDateLimit(pageController,
							                          dteTimeLimitDate, 
                                                      dteLaunchedDate, false);
							}
							else
							{
								pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
							}

							pageController.Write("</td>");
						}
					}

					if (!sFilterIdState.Equals("open"))
					{
						pageController.Write("<td class=\"CellDate" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dteClosedDate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");
					}

					// Data cells are written only when the client data table has rows and this
					// request is found in it.
					if (dstClientRequestDataList != null && dstClientRequestDataList.Tables["DATA"].Rows.Count > 0)
					{
						int intKeyColumnRowFind = dvwClientRequestDataSortedById.Find(lngIdProcessInst);

						if (intKeyColumnRowFind != -1 && filteredProcessDataDictionary != null)
						{
                            foreach (string sProcessDataName in filteredProcessDataDictionary.Keys)
							{
							// Names with position -1 had no header, so they also get no cell,
							// which keeps the columns aligned.
							intCelCounter = filteredProcessDataDictionary[sProcessDataName];

								if (intCelCounter != -1)
								{
									string sReldataFormat = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "FORMAT_STRING");
									string sReldataCulture = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "FORMAT_CULTURE");
									int lngReldataFormatPrecision = DataAccess.GetInt32FieldValue(dvwProcessInstSortedByParents[intCelCounter], "FORMAT_PRECISION", 0);
									int lngFormatUserTimeZone = DataAccess.GetInt32FieldValue(dvwProcessInstSortedByParents[intCelCounter], "FORMAT_TIMEZONE", 0);
									string sReldataType = DataAccess.GetStringFieldValue(dvwProcessInstSortedByParents[intCelCounter], "ID_DATATYPE", string.Empty);

									// An empty value gives a blank cell whatever the data type.
									if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName)))
									{
										pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">&nbsp;</span></td>");
									}
									else if (sReldataType.Equals("NUMERIC"))
									{
										double dblValue;

										// A NUMERIC value is parsed with Double.TryParse under the
										// current culture; a value that fails to parse gives a
										// blank cell.
										if (Double.TryParse(DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName, string.Empty), out dblValue))
											pageController.Write("<td class=\"CellNumeric" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">" + Helper.DisplayProcessDataNumeric(pageController, dblValue, sReldataFormat, lngReldataFormatPrecision, sReldataCulture) + "</span></td>");
										else
											pageController.Write("<td class=\"CellNumeric" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">&nbsp;</span></td>");
									}
									else if (sReldataType.Equals("TEXT"))
									{
										int intReldataColumnSize = DataAccess.GetInt32FieldValue(dvwProcessInstSortedByParents[intCelCounter], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);

										// The display length is derived from DISP_SIZE: below 24
										// it is 3, otherwise integer division by 5. Example: 150
										// gives 30, 24 gives 4, 20 gives 3.
										if (intReldataColumnSize < 24)
											intReldataColumnSize = 3;
										else
											intReldataColumnSize = intReldataColumnSize / 5;

										string sRequestDataValue = DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName, string.Empty);

										pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sRequestDataValue) + "\">" + Helper.DisplayProcessDataText(pageController, sRequestDataValue, intReldataColumnSize) + "</span></td>");
									}
									else if (sReldataType.Equals("DATETIME"))
									{
									    DateTime dteValue;

									    // A DATETIME value that cannot be parsed gives a blank
									    // cell. The tooltip adds the time zone name: the data's
									    // FORMAT_TIMEZONE when it is above 0, otherwise the user's
									    // time zone.
									    if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName, string.Empty), out dteValue))
									    {
                                            pageController.Write("<td class=\"CellDate" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"", false);

                                            pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, dteValue, sReldataFormat, sReldataCulture, lngFormatUserTimeZone) + (lngFormatUserTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(lngFormatUserTimeZone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">", false);
                                            pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime(pageController, dteValue, sReldataFormat, sReldataCulture, lngFormatUserTimeZone) + "</span></td>");
									    } else {
									        pageController.Write("<td class=\"CellDate" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">&nbsp;</span></td>");
									    }
									}
									else if (sReldataType.Equals("FILE"))
									{
										// FILE values go out as they stand in the client data
										// table, with no encoding step in this branch.
										pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">" + DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName, string.Empty) + "</span></td>");
									}
									else
									{
										// Any other type is HTML-encoded before output.
										pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dvwClientRequestDataSortedById[intKeyColumnRowFind], sProcessDataName, string.Empty)) + "</span></td>");
									}
								}
							}
						}
					}
					// Closing empty cell matching the trailing header cell.
					pageController.Write("<td class=\"CellText" + (bIsRowAlternate ? "Alternate" : string.Empty) + "\"><span class=\"Label\">&nbsp;</span></td>");
					pageController.Write("</tr>");
				}

				pageController.Write("</table>");
			}

			// The FILE-column bindings run in a ready handler and are written only if any FILE
			// column was found.
			if (!string.IsNullOrEmpty(scriptClientRequestDataBlock))
			{
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("$(document).ready(function(){");
				pageController.Write(scriptClientRequestDataBlock, true);
				pageController.Write("});");
				pageController.Write("</script>");
			}

			pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");

			// Footer paging follows the same two-page rule as the header bar.
			if (myConsultationPagesCount < 2)
				pageController.Write("<td class=\"Paging\"></td>");
			else
				pageController.Paging("PROCESS_INSTANCE_REQUESTED_LIST", intAbsolutePage, myConsultationPagesCount, "FORM_FILTER");

			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");

			pageController.Write("</body></html>");

			// Views and data sets are disposed once all output is written; each may be null
			// depending on which branches ran, for example with no records or no data columns.
			if (dvwClientRequestDataSortedById != null)
				dvwClientRequestDataSortedById.Dispose();

			if (dstClientRequestDataList != null)
				dstClientRequestDataList.Dispose();

			if (dstProcessInstanceList != null)
				dstProcessInstanceList.Dispose();

			if (dvwProcessInstSortedByParents != null)
				dvwProcessInstSortedByParents.Dispose();

			if (dstProcessDataList != null)
				dstProcessDataList.Dispose();

			if (dstRequestData != null)
				dstRequestData.Dispose();
		}
		#endregion
	}
}
