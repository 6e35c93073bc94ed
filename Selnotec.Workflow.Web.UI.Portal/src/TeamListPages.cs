/*
 * Renders the team activity list page as HTML and JavaScript written straight to the response.
 * ShowList is the entry point. It reads the filter, sort and paging parameters, turns a period
 * code or explicit dates into a UTC range, and writes the page head scripts. It then calls
 * ShowHeader for the title bar and the FORM_FILTER form, asks a TeamListManager for a record count
 * and one page of rows, and writes them as a table with optional process data columns. Both
 * methods read the same request parameters themselves and pick the manager constructor the same
 * way. The hidden fields echoed into FORM_FILTER carry state into the next post, so sorting,
 * paging and filter changes each round-trip through a resubmission.
 */
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.Web.UI;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static methods and keeps no state between requests; everything each call needs
    /// comes from the PageController passed in.
    /// </summary>
    public class TeamListPages
    {
        /// <summary>
        /// Writes the title table with the open/closed switch, then the FORM_FILTER form holding
        /// the process, test-state and period filters plus the hidden fields that carry sort and
        /// paging state. ShowList calls it after the head scripts and the refresh function and
        /// before the list, so the form sits above the table. ID_STATE defaults to "open" here and
        /// to empty in ShowList, but ShowList turns empty or unknown values into "open", so the two
        /// agree on the state shown.
        /// </summary>
        private static void ShowHeader( PageController pageController )
        {
            // Value pre-selected in the process drop-down; it stays 0 unless PROCESS is given
            // without FILTER_PROCESSID.
            int intIDProcessCurrent = 0;
            bool blnAdministrator;
            bool blnProcessFolderManager;
            bool blnProcessSupervisor;
            Selnotec.Workflow.Processes.Runtime.TeamListManager objDataManager;
            // -1 marks an absent integer parameter. FILTER_PROCESSID is a fixed process filter
            // that hides the process drop-down below, while PROCESS is the value the user picks in
            // that drop-down.
            int intFilteredProcess = pageController.GetInt32HttpParameter( "FILTER_PROCESSID", -1 );
            int intIDUserDelegator = pageController.GetInt32HttpParameter( "ID_USER_DELEGATOR", -1 );
            string strMyActivities = pageController.GetHttpParameter("MY_ACTIVITIES");
            int intPROCESS = pageController.GetInt32HttpParameter( "PROCESS", -1 );
            // Only "open" and "closed" are matched below; any other value renders both radios
            // unchecked, each with its submit handler.
            string strID_STATE = pageController.GetHttpParameter( "ID_STATE", "open" );
            string strDateTo = pageController.GetHttpParameter( "DATE_TO" ); 
            string strDateFrom = pageController.GetHttpParameter( "DATE_FROM" );
            string strPERIOD = pageController.GetHttpParameter( "PERIOD", string.Empty );
            // These sort defaults match the ones in ShowList, so the hidden fields echo the same
            // values the list was sorted with.
            string strSORTBY = pageController.GetHttpParameter( "SORTBY", "AI_ID_PROCESS_INST" );
            string strSORTBYDATATYPE = pageController.GetHttpParameter( "SORTBYDATATYPE", string.Empty );
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            string strProcessState = pageController.GetHttpParameter( "PROCESS_STATE", "All" );

            // In delegation mode the roles come from the delegated identity, so the filters offer
            // what that user could see rather than what the signed-in user could.
            if ( !pageController.IsDelegationMode )
            {
                blnAdministrator = pageController.CurrentUserIdentity.IsAdministrator;
                blnProcessFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
                blnProcessSupervisor = pageController.CurrentUserIdentity.IsProcessSupervisor;
            }
            else
            {
                blnAdministrator = pageController.DelegatedUserIdentity.IsAdministrator;
                blnProcessFolderManager = pageController.DelegatedUserIdentity.IsProcessFolderManager;
                blnProcessSupervisor = pageController.DelegatedUserIdentity.IsProcessSupervisor;
            }

            // Any one of the three roles sets this flag. It decides whether the test/real selector
            // is shown and is passed to GetVisibleProcess when the process drop-down is filled.
            bool blnShowTest = blnAdministrator || blnProcessFolderManager || blnProcessSupervisor;

            // The DISTRIBUTED and ENTERPRISE editions build the manager over the lists of provider
            // names and connection strings plus the team distributed-source flag. Any other
            // edition, or missing license properties, uses the single provider and connection
            // string. ShowList makes the same choice.
            if ( pageController.LicenseProperties != null
                && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.DISTRIBUTED
                   || pageController.LicenseProperties.Edition == LicenseProperties.Editions.ENTERPRISE ) )
            {
                objDataManager = new Selnotec.Workflow.Processes.Runtime.TeamListManager( pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceTeam );
            }
            else
            {
                objDataManager = new Selnotec.Workflow.Processes.Runtime.TeamListManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
            }

            // Picks the drop-down pre-selection. With only the fixed filter it stays 0; with only
            // PROCESS it becomes PROCESS (for example 42 selects option 42); with both, the fixed
            // filter wins and it stays 0. With neither, no lookup runs and it stays 0.
            if ( intPROCESS == -1
                && intFilteredProcess != -1 )
            {
                objDataManager.GetProcessName( intFilteredProcess );
                intIDProcessCurrent = 0;
            }
            else if ( intPROCESS != -1
                     && intFilteredProcess == -1 )
            {
                objDataManager.GetProcessName( intPROCESS );
                intIDProcessCurrent = intPROCESS;
            }
            else if ( intPROCESS != -1
                     && intFilteredProcess != -1 )
            {
                objDataManager.GetProcessName( intFilteredProcess );
                intIDProcessCurrent = 0;
            }

            string headerTitle = pageController.GetLabel( "TeamListPagesShowHeaderHeaderTitle" );

            pageController.Write( "<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" );
            pageController.Write( "<tr class=\"Row\">" );
            //START HEADER LABEL
            pageController.Write( "<td class=\"Cell\"><span class=\"Title\">"+ headerTitle + "</span>", false );

            //START SWITCH RADIO LABEL
            string tag = null;
            // tag starts as null, but C# string concatenation treats null as empty, so after the
            // first += it holds just the opening div.
            tag += "<div id=\"requestListRadio\" class=\"switchRadio hiddenDivSwitchRadio\">";

            // The radio for the current state is rendered checked and has no handler. The other
            // radio gets an onclick that runs the form's valid() check. If it passes, the handler
            // sets ID_STATE, clears NBRECORD, SORTBY, ORDER and SORTBYDATATYPE, and submits, so a
            // state switch always restarts with default sorting. If it fails, the handler removes
            // the active class from the next element, the label, so the switch does not look
            // toggled.
            if ( strID_STATE.Equals( "open" ) )
            {
                tag += "<input id=\"openRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >";
                tag += "<label for=\"openRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel( "PortalRequestOpenListHeaderTitle" ) + "</span></label>";
            }
            else
            {
                tag += "<input id=\"openRadio\" class=\"RadioButton\" type=\"radio\" onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='open';document.getElementById('FORM_FILTER').NBRECORD.value='';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\">";
                tag += "<label for=\"openRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel( "PortalRequestOpenListHeaderTitle" ) + "</span></label>";
            }
            // Same pattern for the closed state: checked and inert when current, otherwise it
            // posts ID_STATE "closed" and clears the sort and record fields.
            if ( strID_STATE.Equals( "closed" ) )
            {
                tag += "<input id=\"closedRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >";
                tag += "<label for=\"closedRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel( "PortalRequestClosedListHeaderTitle" ) + "</span></label>";
            }
            else
            {
                tag += "<input id=\"closedRadio\" class=\"RadioButton\" type=\"radio\" onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='closed';document.getElementById('FORM_FILTER').NBRECORD.value='';document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\">";
                tag += "<label for=\"closedRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel( "PortalRequestClosedListHeaderTitle" ) + "</span></label>";
            }
            tag += "</div>";

            // The whole switch block is built as one string and written in a single call.
            pageController.Write( tag );
            //END SWITCH RADIO LABEL

            pageController.Write( "</td>" );
            //END HEADER LABEL

            pageController.Write( "</tr>" );
            // The title table is closed before FORM_FILTER opens, so the radios are not inside the
            // form; their handlers reach it through document.getElementById instead.
            pageController.Write( "</table>" );

            //START FORM
            pageController.Write( "<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
            //END FORM

            pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_TEAM_LIST" );
            // SHOWLIST is posted empty unless the search button sets it to "Y" just before
            // submitting.
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            // Current sort field, data type and order are echoed so the next post keeps them;
            // sortBy, sortByData and the filter handlers overwrite or clear them on the client.
            pageController.RegisterHiddenField("SORTBY", strSORTBY);
            pageController.RegisterHiddenField("SORTBYDATATYPE", strSORTBYDATATYPE);
            pageController.RegisterHiddenField("ORDER", strOrder);
            // ID_LEVEL is always written empty here.
            pageController.RegisterHiddenField("ID_LEVEL", string.Empty );
            // ABSOLUTE_PAGE is written empty; ShowList reads it with a default of 1, and the
            // paging control is given FORM_FILTER to submit.
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
            // Echoes the state so the switch and the period label match the list on the next post.
            pageController.RegisterHiddenField("ID_STATE", strID_STATE);
            // The fixed process filter and the delegator id are carried forward, so resubmitting
            // keeps both the fixed filter and delegation.
            pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", intIDUserDelegator);
            // NBRECORD is written empty, and every filter and sort handler in this form clears it
            // again before posting.
            pageController.RegisterHiddenField("NBRECORD", string.Empty);
            // MY_ACTIVITIES is only read and echoed in this method.
            pageController.RegisterHiddenField("MY_ACTIVITIES", strMyActivities);

            // Outer ContentListFilter table wrapping an inner ListFilter table of label and value
            // cells.
            pageController.Write( "<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" );
            pageController.Write( "<tr class=\"Row\">" );
            pageController.Write( "<td class=\"Cell\">" );
            pageController.Write( "<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" );
            pageController.Write( "<tr class=\"Row\">" );

            // If there is no filtered process
            if ( intFilteredProcess == -1 )
            {
                // The process drop-down is written only when no fixed filter is set.
                pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "PortalPagesFormFilterProcessFilter" ) + "</span></td>" );
                pageController.Write( "<td class=\"CellValue\">&nbsp;", false );
                // Changing the process clears the sort fields and NBRECORD but does not submit;
                // the search button posts the choice.
                pageController.Write( "<select name=\"PROCESS\" class=\"Select\" style=\"width: 300px;\" onChange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false );
                // The empty-value first option means all processes; ShowList reads an empty
                // PROCESS as -1 through its default.
                pageController.Write( "<option value=\"\">" + pageController.GetLabel( "PortalPagesFormFilterProcessFilterAll" ) + "</option>", false );

                // Participant processes come from the effective identity, and their keys are
                // joined with commas, for example keys 4 and 9 give "4,9" in hashtable enumeration
                // order. An empty table gives "-1" instead of an empty string.
                Hashtable htbParticipatingProcesses = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.ProcessesAsParticipant : pageController.CurrentUserIdentity.ProcessesAsParticipant;
                string strUserParticipant = htbParticipatingProcesses.Count > 0 ? Selnotec.My.Text.StringsHelper.Join( ",", htbParticipatingProcesses.Keys ) : "-1";

                // PortalDisplayCodeNames picks NAME or DESCRIPTION as both the ordering and the
                // display column of the WFPROCESS table. The description variant also passes 100
                // to BuildSelectOptions, and both pre-select intIDProcessCurrent.
                if (pageController.PortalDisplayCodeNames)
                {
                    pageController.BuildSelectOptions(objDataManager.GetVisibleProcess(strUserParticipant, blnShowTest, "NAME").Tables["WFPROCESS"], "ID_PROCESS", "NAME", intIDProcessCurrent);
                }
                else
                {
                    pageController.BuildSelectOptions(objDataManager.GetVisibleProcess(strUserParticipant, blnShowTest, "DESCRIPTION").Tables["WFPROCESS"], "ID_PROCESS", "DESCRIPTION", intIDProcessCurrent,100);
                }
                pageController.Write( "</select>", false );
                pageController.Write( "</td>" );
            }

            // The test-state selector appears only for administrators, process folder managers and
            // supervisors.
            if ( blnShowTest )
            {
                pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "PortalPagesFormFilterProcessStateMode" ) + "</span></td>" );
                // The cell takes full width only when the process drop-down shares the row.
                pageController.Write( intFilteredProcess == -1 ? "<td class=\"CellValue\" width=\"100%\">&nbsp;" : "<td class=\"CellValue\" >&nbsp;", false );
                pageController.Write( "<select name=\"PROCESS_STATE\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false );
                // Values All, ON and OFF are what ShowList maps to no TEST filter, "Y" and "N";
                // the posted value is re-selected here.
                pageController.Write( "<option " + ( strProcessState.Equals( "All" ) ? " selected" : string.Empty ) + " value=\"All\">" + pageController.GetLabel( "PortalPagesFormFilterProcessStateAll" ) + "</option>", false );
                pageController.Write( "<option " + ( strProcessState.Equals( "ON" ) ? "selected" : string.Empty ) + " value=\"ON\">" + pageController.GetLabel( "PortalPagesFormFilterProcessStateTest" ) + "</option>", false );
                pageController.Write( "<option " + ( strProcessState.Equals( "OFF" ) ? "selected" : string.Empty ) + " value=\"OFF\">" + pageController.GetLabel( "PortalPagesFormFilterProcessStateReal" ) + "</option>", false );
                pageController.Write( "</select>", false );
                pageController.Write( "</td>" );
            }

            // When the process drop-down was shown, the row is closed and a new one started so the
            // period filter sits on a second line; with a fixed filter it stays on the same row.
            if ( intFilteredProcess == -1 )
            {
                pageController.Write( "</tr>" );
                pageController.Write("<tr class=\"Row\">" );
            }

            // The period label follows the state because ShowList applies the range to
            // AI.DATE_OPEN for open and AI.DATE_CLOSE for closed.
            if(strID_STATE.Equals("open"))
            {
            pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "TeamListPagesFormFilterPeriodLaunched" ) + "</span></td>" );
            }
            else
            {
            pageController.Write( "<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel( "TeamListPagesFormFilterPeriodClosed" ) + "</span></td>" );
            }
            pageController.Write( "<td class=\"CellValue\" colspan=\"3\">&nbsp;", false );
            // Choosing a period clears the sort fields, NBRECORD, DATE_FROM and DATE_TO. ShowList
            // gives a non-empty PERIOD priority over explicit dates anyway.
            pageController.Write( "<select name=\"PERIOD\" class=\"Select\" onchange=\"document.getElementById('FORM_FILTER').SORTBY.value='';document.getElementById('FORM_FILTER').ORDER.value='';document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';document.getElementById('FORM_FILTER').NBRECORD.value='';DATE_FROM.value='';DATE_TO.value='';\">", false );
            // The blank option posts an empty PERIOD, so the explicit date inputs apply.
            pageController.Write( "<option value=\"\"></option>", false );
            // "d,from;to" codes hold two tick offsets that ShowList adds to the current UTC time.
            // At 100 ns per tick, 864000000000 ticks is one day, so Today spans from now to one
            // day ahead before the time of day is dropped.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,0;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,0;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListToday" ) + "</option>", false );
            // Yesterday spans from minus one day (-864000000000) to now, which after truncation
            // becomes yesterday's local midnight to today's.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-864000000000;0" ) ? "selected" : string.Empty ) + " value=\"d,-864000000000;0\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListYesterday" ) + "</option>", false );
            // The week code comes from Helper.GetThisWeekInterval, called once for the comparison
            // and once for the value. ShowList treats it as daily if it starts with "d" and as
            // monthly otherwise.
            pageController.Write( "<option " + ( strPERIOD.Equals( Helper.GetThisWeekInterval( pageController ) ) ? "selected=\"selected\"" : string.Empty ) + " value=\"" + Helper.GetThisWeekInterval( pageController ) + "\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListThisWeek" ) + "</option>", false );
            // This month posts "m," plus the current UTC month, for example "m,3" in March, which
            // is the same value as the fixed March option. Both options then carry selected when
            // that value comes back.
            pageController.Write( "<option " + ( strPERIOD.Equals( "m," + System.DateTime.UtcNow.Month.ToString() ) ? "selected" : string.Empty ) + " value=\"m," + System.DateTime.UtcNow.Month.ToString() + "\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListThisMonth" ) + "</option>", false );
            // Separator options carry an empty value, so picking one behaves like choosing no
            // period.
            pageController.Write( "<option value =\"\">------------------------</option>", false );
            // Last 7 days runs from -5184000000000 ticks (6 × 864000000000, six days back) to plus
            // one day, so today counts as the seventh day.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-5184000000000;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,-5184000000000;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListLast7Days" ) + "</option>", false );
            // Same scheme: -12096000000000 is 14 days back, giving a 15-day span that includes
            // today.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-12096000000000;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,-12096000000000;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListLast15Days" ) + "</option>", false );
            // -25056000000000 is 29 days back, for a 30-day span ending with today.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-25056000000000;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,-25056000000000;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListLast30Days" ) + "</option>", false );
            // -50976000000000 is 59 days back, for a 60-day span.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-50976000000000;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,-50976000000000;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListLast60Days" ) + "</option>", false );
            // -76896000000000 is 89 days back, for a 90-day span.
            pageController.Write( "<option " + ( strPERIOD.Equals( "d,-76896000000000;864000000000" ) ? "selected" : string.Empty ) + " value=\"d,-76896000000000;864000000000\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListLast90Days" ) + "</option>", false );
            // Second separator, empty value like the first.
            pageController.Write( "<option value =\"\">------------------------</option>", false );
            // "m,N" month codes, which ShowList turns into the first day of month N in the current
            // local year up to the first day of the next month.
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,1" ) ? "selected" : string.Empty ) + " value=\"m,1\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListJanuary" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,2" ) ? "selected" : string.Empty ) + " value=\"m,2\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListFebruary" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,3" ) ? "selected" : string.Empty ) + " value=\"m,3\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListMarch" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,4" ) ? "selected" : string.Empty ) + " value=\"m,4\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListApril" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,5" ) ? "selected" : string.Empty ) + " value=\"m,5\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListMay" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,6" ) ? "selected" : string.Empty ) + " value=\"m,6\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListJune" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,7" ) ? "selected" : string.Empty ) + " value=\"m,7\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListJuly" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,8" ) ? "selected" : string.Empty ) + " value=\"m,8\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListAugust" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,9" ) ? "selected" : string.Empty ) + " value=\"m,9\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListSeptember" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,10" ) ? "selected" : string.Empty ) + " value=\"m,10\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListOctober" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,11" ) ? "selected" : string.Empty ) + " value=\"m,11\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListNovember" ) + "</option>", false );
            pageController.Write( "<option " + ( strPERIOD.Equals( "m,12" ) ? "selected" : string.Empty ) + " value=\"m,12\">" + pageController.GetLabel( "PortalPagesFormFilterPeriodListDecember" ) + "</option>", false );
            pageController.Write( "</select>", false );
            // The period select and the two date inputs share one colspan cell.
            pageController.Write( "<span class=\"Label\">" + pageController.GetLabel( "PortalPagesFormFilterStartDateFromThe" ) + "</span>", false );
            // DATE_FROM is HTML-encoded when echoed. Editing it calls unselectPeriod so the posted
            // PERIOD is emptied and the typed date can take effect, and it also resets sorting and
            // NBRECORD.
            pageController.Write( "<input type=\"text\" id=\"dateFromInput\" class=\"InputText inputDate\" name=\"DATE_FROM\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(strDateFrom) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false );
            pageController.Write( "<span class=\"Label\">&nbsp;" + pageController.GetLabel( "PortalPagesFormFilterEndDateTo" ) + "</span>", false );
            // DATE_TO behaves the same way; ShowList makes the end day inclusive by moving the
            // bound to the following midnight.
            pageController.Write( "<input type=\"text\" id=\"dateToInput\" class=\"InputText inputDate\" name=\"DATE_TO\" maxlength=\"13\" style=\"width:80px;\" value=\"" + pageController.Server.HtmlEncode(strDateTo) + "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false );
            // The search button marks SHOWLIST "Y" before the normal submit.
            pageController.Write( "&nbsp;<input type=\"submit\" id=\"SUBMIT_BTN\" class=\"Button\" value=\"" + pageController.GetLabel( "PortalPagesFormFilterButtonSearch" ) + "\" onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y'}\">", false );
            pageController.Write( "</td>" );
            pageController.Write( "</tr>" );
            pageController.Write( "</table>" );
            pageController.Write( "</td>" );
            pageController.Write( "</tr>" );
            pageController.Write( "</table>" );

            //START FORM
            pageController.Write( "</form>" );
            //END FORM
        }

        /// <summary>
        /// Writes the whole team list page. It resolves the filters and date range, writes the HTML
        /// head with quick-view and navigation scripts, the refresh function and the header form.
        /// It then counts and fetches one page of team activity rows, writes the hidden forms the
        /// scripts submit, and renders the list with its optional data columns. It finishes with
        /// paging, the footer and disposal of the datasets. A count of zero skips the fetch and the
        /// table body but still writes the counter, footer and closing tags.
        /// </summary>
        public static void ShowList( PageController pageController )
        {
            string strIDProcess = null;
            string strQuery = string.Empty;
            int intIDProcess = 0;
            // Stays 0 when nothing is found, which keeps both paging areas empty.
            int intPages = 0;
            int intIDDirectory;
            int intIDUser;
            // Toggled per row to alternate the "Alternate" CSS suffix.
            bool blnColor = false;
            bool blnFilteredByProcess = false;
            bool blnDisplayProcessDataColumns = false;
            // DateTime.MinValue marks an unset bound; both ends are passed to the query filters as
            // they are.
            DateTime dateFromUTC = DateTime.MinValue;
            DateTime dateTimeToUTC = DateTime.MinValue;
            DataView objDataView = null;
            DataView objRequestDataView = null;
            DataSet objteamListData = null;
            DataSet objProcessDataDS = null;
            DataSet objRequestDataDS = null;
            DataSet objData = null;
            Selnotec.Workflow.Processes.Runtime.TeamListManager objDataManager;
            // Maps each process data name to its row position in objDataView; -1 until the header
            // pass finds it, and names still -1 get neither a header nor cells.
            Dictionary<string, int> htbProcessDataToDisplay = null;
            // CSRF token requested here and written as the WFGEN_CSRF_TOKEN hidden field once the
            // body has opened.
            string tokenId = pageController.GetDalviVioCsrfToken( true );           
            int intFilteredProcess = pageController.GetInt32HttpParameter( "FILTER_PROCESSID", -1 );
            int intPROCESS = pageController.GetInt32HttpParameter( "PROCESS", -1 );
            int intPROCESSINST = pageController.GetInt32HttpParameter( "ID_PROCESS_INST", -1 );
            int intIDACTIVITYINST = pageController.GetInt32HttpParameter( "ID_ACTIVITY_INST", -1 );
            // The default is empty, unlike ShowHeader; the switch below normalizes it.
            string strID_STATE = pageController.GetHttpParameter( "ID_STATE", string.Empty );
            string strColumnDateLimit;
            string strDateTo = pageController.GetHttpParameter( "DATE_TO", string.Empty );
            string strDateFrom = pageController.GetHttpParameter( "DATE_FROM", string.Empty );
            string strPERIOD = pageController.GetHttpParameter( "PERIOD", string.Empty );
            string strProcessState = pageController.GetHttpParameter( "PROCESS_STATE", "All" );
            int intIDUserDelegator = pageController.GetInt32HttpParameter( "ID_USER_DELEGATOR", -1 );
            string strSORTBY = pageController.GetHttpParameter( "SORTBY", "AI_ID_PROCESS_INST" );
            string strSORTBYDATATYPE = pageController.GetHttpParameter( "SORTBYDATATYPE", string.Empty );
            string strOrder = pageController.GetHttpParameter("ORDER","ASC");
            // 1-based page number passed to the list query and the paging control.
            int intAbsolutePage = pageController.GetInt32HttpParameter( "ABSOLUTE_PAGE", 1 );

            if ( pageController.LicenseProperties != null
                && ( pageController.LicenseProperties.Edition == LicenseProperties.Editions.DISTRIBUTED
                   || pageController.LicenseProperties.Edition == LicenseProperties.Editions.ENTERPRISE ) )
            {
                objDataManager = new Selnotec.Workflow.Processes.Runtime.TeamListManager( pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceTeam );
            }
            else
            {
                objDataManager = new Selnotec.Workflow.Processes.Runtime.TeamListManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
            }

            // Queries run as the delegated user in delegation mode, using that user's id and
            // directory.
            if ( pageController.IsDelegationMode )
            {
                intIDUser = pageController.DelegatedUserIdentity.UserId;
                intIDDirectory = pageController.DelegatedUserIdentity.DirectoryId;
            }
            else
            {
                intIDUser = pageController.CurrentUserIdentity.UserId;
                intIDDirectory = pageController.CurrentUserIdentity.DirectoryId;
            }


            // FILTER_PROCESSID takes precedence over PROCESS. A non-empty process name marks the
            // list as filtered, which adds an ID_PROCESS criterion, drops the process column and
            // pulls column definitions from that process's latest version.
            if ( intFilteredProcess != -1 )
            {
                strIDProcess = objDataManager.GetProcessName( intFilteredProcess );
            }
            else if ( intPROCESS != -1 )
            {
                strIDProcess = objDataManager.GetProcessName( intPROCESS );
            }
            if ( !string.IsNullOrEmpty( strIDProcess ) )
            {
                blnFilteredByProcess = true;
            }

            // Maps the state to the date column the range applies to. Empty or unknown values such
            // as "pending" become "open" on AI.DATE_OPEN, and the normalized value is used
            // everywhere after this.
            switch ( strID_STATE )
            {
                case "open":
                    strColumnDateLimit = "AI.DATE_OPEN";
                    break;

                case "closed":
                    strColumnDateLimit = "AI.DATE_CLOSE";
                    break;

                default:
                    strID_STATE = "open";
                    strColumnDateLimit = "AI.DATE_OPEN";
                    break;
            }

            // Action links start the application only when the portal click action is APP_LAUNCH
            // and the list shows open activities; otherwise they open the activity form.
            bool blnAddLaunchApplicationCtrl = pageController.PortalActivityOnClickAction.Equals("APP_LAUNCH") && strID_STATE.Equals("open");

            // A non-empty PERIOD fully replaces DATE_FROM and DATE_TO; the explicit dates are read
            // only when no period is posted.
            if ( !string.IsNullOrEmpty( strPERIOD ) )
            {
                if ( strPERIOD.StartsWith( "d", StringComparison.OrdinalIgnoreCase ) )
                {
                    //daily period
                    strPERIOD = strPERIOD.Remove( 0, 2 );
                    // After the two-character prefix such as "d," is removed, splitting on ';'
                    // gives the two tick offsets; "d,-864000000000;0" yields "-864000000000" and
                    // "0". A value with no ';' would make intervalArray[1] throw
                    // IndexOutOfRangeException.
                    string[] intervalArray = strPERIOD.Split( new char[] { ';' } );
                    // Offsets are added to the current UTC tick count, so the range moves with the
                    // time of the request.
                    long lngFromTicks = DateTime.UtcNow.Ticks + Convert.ToInt64( intervalArray[0] );
                    long lngToTicks = DateTime.UtcNow.Ticks + Convert.ToInt64( intervalArray[1] );
                    // Formatting with the short date pattern drops the time of day, and
                    // GetUtcFromLocal converts that local date back to UTC. Each bound therefore
                    // lands on a local midnight: Yesterday becomes yesterday 00:00 to today 00:00
                    // local time.
                    dateFromUTC = pageController.GetUtcFromLocal( pageController.FormatUtcToLocal( new DateTime( lngFromTicks ), pageController.DateTimeFormat.ShortDatePattern ) );
                    dateTimeToUTC = pageController.GetUtcFromLocal( pageController.FormatUtcToLocal( new DateTime( lngToTicks ), pageController.DateTimeFormat.ShortDatePattern ) );
                }
                else
                {
                    //monthly period
                    strPERIOD = strPERIOD.Remove( 0, 2 );
                    // The month code is split on ';' after its prefix is removed, and only the
                    // first part is used, as the month number.
                    string[] previsionArray = strPERIOD.Split( new char[] { ';' } );
                    // The year comes from today's local date string parsed back with
                    // Convert.ToDateTime, and the day is fixed at 1. For "m,2" the start is 1
                    // February of the local year. A month outside 1–12 throws
                    // ArgumentOutOfRangeException in the DateTime constructor.
                    dateFromUTC = new DateTime( Convert.ToDateTime( pageController.FormatUtcToLocal( DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern ) ).Year, Convert.ToInt32( previsionArray[0] ), 1 );
                    // The end is the first of the next month, so "m,12" rolls into January of the
                    // following year. Both bounds are then converted from local time to UTC.
                    dateTimeToUTC = dateFromUTC.AddMonths( 1 );
                    dateFromUTC = pageController.GetUtcFromLocal( dateFromUTC );
                    dateTimeToUTC = pageController.GetUtcFromLocal( dateTimeToUTC );
                }
            }
            else
            {
                // An explicit start date is parsed with Convert.ToDateTime using the current
                // culture, keeps only year, month and day, and is taken as local midnight before
                // conversion to UTC.
                if ( !string.IsNullOrEmpty( strDateFrom ) )
                {
                    dateFromUTC = pageController.GetUtcFromLocal( new DateTime( Convert.ToDateTime( strDateFrom ).Year, Convert.ToDateTime( strDateFrom ).Month, Convert.ToDateTime( strDateFrom ).Day ) );
                }

                if ( !string.IsNullOrEmpty( strDateTo ) )
                {
                    // The end date is moved to the next local midnight, so a DATE_TO of the 10th
                    // covers all of the 10th up to 00:00 on the 11th; the time part is discarded
                    // as for the start.
                    dateTimeToUTC = new DateTime( Convert.ToDateTime( strDateTo ).Year, Convert.ToDateTime( strDateTo ).Month, Convert.ToDateTime( strDateTo ).Day );
                    dateTimeToUTC = pageController.GetUtcFromLocal( dateTimeToUTC.AddDays( 1 ) );
                }
            }

            #region <Begin Section: 'Start HTML page and headers'>
            // Opens the HTML document and head; the head stays open so the scripts below can be
            // added, until the explicit </head> further down.
            pageController.BuildHtmlHeader( pageController.GetLabel("PageTitle"),false, true, true, "HTML 5", true, false, true, "classiclists");

            // The app script URL carries the portal version as a query string, so a new version
            // changes the URL.
            pageController.Write( "<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>" );

            // Quick view support: colorbox CSS and script, label variables and the helper
            // functions the colorbox callbacks use. Everything in this block exists only when the
            // portal enables quick view.
            if( pageController.PortalQuickViewEnabled )
            {
                pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                // Labels go into single-quoted JavaScript strings after FormatUnicodeStringToHexa,
                // so their text is not written into the script as typed.
                pageController.Write("  var lblNextTooltip = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonNextTooltip" )) + "';");
                pageController.Write("  var lblPreviousTooltip = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonPreviousTooltip" )) + "';");
                pageController.Write("  var lblCloseTooltip = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonCloseTooltip" )) + "';");
                pageController.Write("  var lblPrintTooltip = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonPrintTooltip" )) + "';");
                pageController.Write("  var lblEditModeConfirmMessage = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewEditModeConfirmMessage" )) + "';");
                pageController.Write("$(document).ready(function(){");
                    // Binds colorbox to every anchor with rel QV_TEAM, the request icon links
                    // written per row, and opens them in an iframe sized 85% by 95%. The title,
                    // onLoad and onClosed callbacks get the anchor's rel and rev, where rev is
                    // "processInst_activityInst_application". The counter text is the header
                    // title, the to-do or done label and QuickViewDataCurrent.
                    pageController.Write("  $(\"a[rel='QV_TEAM']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "TeamListPagesShowHeaderHeaderTitle" ) + " " + ( strID_STATE == "open" ? pageController.GetLabel( "PortalRequestToDoListHeaderTitle" ) : pageController.GetLabel( "TeamListPagesDisplayTheTitleDisplayOptionDone" )) + pageController.GetLabel( "QuickViewDataCurrent" )) + "'});");
                // In MOUSEENTER mode hovering a quick-view link triggers its click, opening the
                // box without a click.
                if( pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER" )
                {
                    pageController.Write("  $(\"a[rel='QV_TEAM']\").mouseenter(function(){ $(this).click(); });");
                }
                pageController.Write("});");
                // Builds the box title for QV_TEAM items only. It splits rev on '_' for the
                // process and activity instance ids, reads the truncated descriptions from the
                // row's _PDESC and _ADESC hidden fields, and links them to editProc and
                // editActivity. Other sections, including the QV_TEAM_<name> file columns, get an
                // empty title.
                pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
                    pageController.Write("  var response;");
                    pageController.Write("  var processInstId;");
                    pageController.Write("  var pDescription;");
                    pageController.Write("  var activityInstId;");
                    pageController.Write("  var aDescription;");
                    pageController.Write("  if (slideViewSectionName == 'QV_TEAM') {");
                    pageController.Write("    processInstId = slideViewItemId.split('_')[0];");
                    pageController.Write("    pDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_PDESC').val();");
                    pageController.Write("    activityInstId = slideViewItemId.split('_')[1];");
                    pageController.Write("    aDescription = $('#'+slideViewSectionName+'_'+slideViewItemId+'_ADESC').val();");
                    pageController.Write("    response  = '<a class=\"Link\" id=\"RequestFollowUpFormLink\" href=\"#\" onclick=\"editProc('+processInstId+'); return false;\" title=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewRequestFollowUpFormTooltip" )) + "\">" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewRequestNo" )) + "'+processInstId+' - '+pDescription+'</a>';");
                    pageController.Write("    response += '<span id=\"Span1\">&nbsp;&nbsp;>&nbsp;&nbsp;</span>';");
                    pageController.Write("    response += '<a class=\"Link\" id=\"ActionFollowUpFormLink\" href=\"#\" onclick=\"editActivity('+processInstId+','+activityInstId+'); return false;\" title=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewActionFollowUpForm" )) + "\">'+activityInstId+'-'+aDescription+'</a>';");
                    pageController.Write("  }");
                    pageController.Write("  else {");
                    pageController.Write("    response = '';");
                    pageController.Write("  }");
                    pageController.Write("  return response;");
                pageController.Write("}");
                // Climbs three parents from the link to its table row and copies the ProgressDate
                // span, or failing that the DelayedDate span, into #cboxTimeLimit; with neither it
                // clears it. The climb depends on the row markup being link, span, cell, row, so
                // changing the first cell's nesting breaks it.
                pageController.Write("function checkOverdue(slideViewSectionName, slideViewItemId) {");
                    pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                    pageController.Write("  var tr = slideViewItem.parent().parent().parent();");
                    pageController.Write("  var progressDate = tr.find('.ProgressDate');");
                    pageController.Write("  if (progressDate.length > 0) {");
                    pageController.Write("    $('#cboxTimeLimit').html('" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewTimeLimit" )) + " <span class=\"ProgressDate\" title=\"'+progressDate.attr('title')+'\">'+progressDate.html()+'</span>');");
                    pageController.Write("    return;");
                    pageController.Write("  }");
                    pageController.Write("  var delayedDate = tr.find('.DelayedDate');");
                    pageController.Write("  if (delayedDate.length > 0) {");
                    pageController.Write("    $('#cboxTimeLimit').html('" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewTimeLimit" )) + " <span class=\"DelayedDate\" title=\"'+delayedDate.attr('title')+'\">'+delayedDate.html()+'</span>');");
                    pageController.Write("    return;");
                    pageController.Write("  }");
                    pageController.Write("  $('#cboxTimeLimit').html('');");
                pageController.Write("}");
                // Fills the box footer. For a QV_TEAM item whose _DONE field is 'N', which means
                // the list shows open activities, it shows a Start button and a hidden Abort
                // button wired to startAction and abortAction. Done items and every other section
                // get an empty footer.
                pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
                    pageController.Write("  if (slideViewSectionName == 'QV_TEAM') {");
                    pageController.Write("ensureFooterExists();");
                    pageController.Write("    if ($('#'+slideViewSectionName+'_'+slideViewItemId+'_DONE').val() == 'N') {");
                    pageController.Write("      $('#cboxFooterLeft').html('');");
                    pageController.Write("      $('#cboxFooterCenter').html('<input id=\"StartAction\" type=\"button\" value=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonLaunchAction" )) + "\" onclick=\"startAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonLaunchAction" )) + "\" />');");
                    pageController.Write("      $('#cboxFooterRight').html('<input id=\"AbortAction\" style=\"display: none\" type=\"button\" value=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonAbortOperation" )) + "\" onclick=\"abortAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "QuickViewButtonAbortOperationTooltip" )) + "\" />');");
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
                // Stores the current section and item in the QV_SECTION_NAME and QV_ITEM_ID hidden
                // fields. When only one link shares the rel, it hides print, next and previous
                // with the nonavigation class. For QV_TEAM it also writes a fixed counter with
                // {current} and {total} already replaced by 1, before running the overdue and
                // footer helpers.
                pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
                    pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
                    pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
                    pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                    pageController.Write("  if (slideViewSectionName == 'QV_TEAM') {");
                    pageController.Write("    if ($(\"a[rel='QV_TEAM']\").length == 1) {");
                    pageController.Write("      $('#cboxCurrent').html('" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel( "TeamListPagesShowHeaderHeaderTitle" ) + " " + ( strID_STATE == "open" ? pageController.GetLabel( "PortalRequestToDoListHeaderTitle" ) : pageController.GetLabel( "TeamListPagesDisplayTheTitleDisplayOptionDone" )) + pageController.GetLabel( "QuickViewDataCurrent" ).Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
                // After the box closes, the refresh form is submitted only if QV_REFRESH_PAGE
                // holds 'Y'; the field is written as 'N'.
                pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
                    pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
                    pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
                    pageController.Write("  }");
                pageController.Write("}");

                // Swaps the row link's href for an APPLICATION_START URL with the process and
                // activity instance ids, and the delegator in delegation mode. It adds a
                // URL-encoded BACKURL_SUBMIT leading back to the DOWNLOAD_DATA_FILE view of the
                // same request, with the process id appended on the client. Clicking the link
                // makes colorbox load that URL.
                pageController.Write("function startAction(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
                pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
                pageController.Write("  var originalURL = slideViewItem.attr('href');");
                pageController.Write("  var startActionURL = '" + pageController.ScriptPath + "?QUERY=APPLICATION_START&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString( pageController.DelegatedUserIdentity.UserId ) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ACT';");
                pageController.Write("  slideViewItem.attr('href', startActionURL);");
                pageController.Write("  slideViewItem.click();");
                // The original href is restored after 500 ms, so later clicks open the normal
                // quick view again.
                pageController.Write("  setTimeout(function() { slideViewItem.attr('href', originalURL); }, 500);");
                pageController.Write("  $('#QV_EDIT_MODE').val('Y');");
                pageController.Write("  $('#StartAction').hide();");
                pageController.Write("  $('#AbortAction').fadeIn();");
                pageController.Write("}");

                // Re-clicks the untouched link to reload the quick view, clears edit mode and
                // swaps the buttons back.
                pageController.Write("function abortAction(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  slideViewItem.click();");
                pageController.Write("  $('#QV_EDIT_MODE').val('N');");
                pageController.Write("  $('#AbortAction').hide();");
                pageController.Write("  $('#StartAction').fadeIn();");
                pageController.Write("}");
                pageController.Write("</script>");
            }

            // Navigation helpers shared by every row. editActivity and editProc rewrite
            // FORM_PROCESS's QUERY and ids before posting, and runActivity posts
            // FORM_ACTIVITY_RUN. Those forms are written later in the body, which is fine because
            // the functions run only on user action.
            pageController.Write( "<script type=\"text/javascript\">" );
            pageController.Write( "function editActivity(lngID_PROCESS_INST, lngID_ACTIVITY_INST) {" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').submit();" );
            pageController.Write( "}" );
            pageController.Write( "function editProc(lngID_PROCESS_INST) {" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_INSTANCE_FORM';" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;" );
                pageController.Write( "    document.getElementById('FORM_PROCESS').submit();" );
            pageController.Write( "}" );
            pageController.Write( "function runActivity(lngID_PROCESS_INST,lngID_ACTIVITY_INST) {" );
                pageController.Write( "    document.getElementById('FORM_ACTIVITY_RUN').ID_PROCESS_INST.value=lngID_PROCESS_INST;" );
                pageController.Write( "    document.getElementById('FORM_ACTIVITY_RUN').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;" );
                pageController.Write( "    document.getElementById('FORM_ACTIVITY_RUN').submit();" );
            pageController.Write( "}" );
            // Clicking a new column sorts it ascending, and clicking the same column again flips
            // ASC and DESC, so AI_DATE_OPEN clicked twice gives ASC then DESC. SORTBYDATATYPE is
            // cleared so ShowList takes the plain query path.
            pageController.Write( "function sortBy(field){" );
                pageController.Write( "  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBY.value=field;" );
                pageController.Write( "    document.getElementById('FORM_FILTER').ORDER.value='ASC';" );
                pageController.Write( "  }else{" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBY.value=field;" );
                pageController.Write( "    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {" );
                pageController.Write( "      document.getElementById('FORM_FILTER').ORDER.value='DESC';" );
                pageController.Write( "    }else{" );
                pageController.Write( "      document.getElementById('FORM_FILTER').ORDER.value='ASC';" );
                pageController.Write( "    }" );
                pageController.Write( "  }" );
                pageController.Write( "  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').submit();" );
            pageController.Write( "}" );
            // Same toggle for process data columns, but it also posts the data type, which
            // switches ShowList to the CountTeamListWithValue and GetTeamListWithValue path.
            pageController.Write( "function sortByData(field, datatype){" );
                pageController.Write( "  if (document.getElementById('FORM_FILTER').SORTBY.value!=field) {" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBY.value=field;" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value=datatype;" );
                pageController.Write( "    document.getElementById('FORM_FILTER').ORDER.value='ASC';" );
                pageController.Write( "  }else{" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBY.value=field;" );
                pageController.Write( "    document.getElementById('FORM_FILTER').SORTBYDATATYPE.value=datatype;" );
                pageController.Write( "    if (document.getElementById('FORM_FILTER').ORDER.value=='ASC') {" );
                pageController.Write( "      document.getElementById('FORM_FILTER').ORDER.value='DESC';" );
                pageController.Write( "    }else{" );
                pageController.Write( "      document.getElementById('FORM_FILTER').ORDER.value='ASC';" );
                pageController.Write( "    }" );
                pageController.Write( "  }" );
                pageController.Write( "  document.getElementById('FORM_FILTER').submit();" );
            pageController.Write( "}" );
            // Calendar callbacks write the formatted date into the field named DATE_DEBUT or
            // DATE_FIN, then clear PERIOD, the sort fields and NBRECORD.
            pageController.Write( "function returnDateBegin(returnDate){" );
                pageController.Write( "  document.getElementById('FORM_FILTER').DATE_DEBUT.value=formatCalendarDateFromLang(returnDate)" );
                pageController.Write( "  document.getElementById('FORM_FILTER').PERIOD.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').SORTBY.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').ORDER.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').NBRECORD.value='';" );
            pageController.Write( "}" );
            pageController.Write( "function returnDateEnd(returnDate){" );
                pageController.Write( "  document.getElementById('FORM_FILTER').DATE_FIN.value=formatCalendarDateFromLang(returnDate)" );
                pageController.Write( "  document.getElementById('FORM_FILTER').PERIOD.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').SORTBY.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').ORDER.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" );
                pageController.Write( "  document.getElementById('FORM_FILTER').NBRECORD.value='';" );
            pageController.Write( "}" );

            // Fills FORM_DOWNLOAD's hidden fields with the process, data, dataset, value number
            // and attachment flag. It overrides the form target with the given frame name and
            // posts.
            pageController.Write( "function downloadFile(idProcess,idReldata,idDataset,numValue,isAttachment,target) {" );
                
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_PROCESS.value=idProcess;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').target=target;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').submit();");
			
            pageController.Write( "}" );
            pageController.Write( "</script>" );

            // Closes the head opened by BuildHtmlHeader and starts the body.
            pageController.Write( "</head>" );
            pageController.Write( "<body class=\"Portal\">" );
            #endregion <Section ends>

            // Written after the body opens, outside any form element this method writes.
            pageController.RegisterHiddenField( "WFGEN_CSRF_TOKEN", tokenId);           

            #region CreateJsRefreshFunction

            // Client code run by the refresh function. It sets FILTER_PROCESSID and
            // ID_USER_DELEGATOR on FORM_FILTER_REFRESH_PAGE from the function arguments, resets
            // ABSOLUTE_PAGE to 1 and clears the sort fields. Each reset is wrapped in a typeof
            // check, so a field the form lacks is skipped instead of raising an error.
            string refreshProcessingAction = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserdelegator;if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE)!='undefined'){     document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE.value=1;}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE)!='undefined'){	    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY)!='undefined'){	    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY.value='';}if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY)!='undefined'){	    document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY.value='';}";
            // Names of the fields the refresh form needs, each given an empty starting value.
            Hashtable htbProcessingParameters = new Hashtable()
                {
                    { "FILTER_PROCESSID", string.Empty},
                    { "ID_USER_DELEGATOR", string.Empty}
                };

            // Sets up refreshFilter(sFilteredProcess,lngUserdelegator) around
            // FORM_FILTER_REFRESH_PAGE with WFGEN_MAIN as target, and passes the processing script
            // above. colorBoxOnClosed submits this same form id.
            Helper.CreateJsRefreshFunction( pageController, "refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, refreshProcessingAction, null, htbProcessingParameters );

            #endregion

            // Must run after the head scripts and before the hidden forms and list, since it opens
            // and closes FORM_FILTER.
            ShowHeader( pageController );

            // Criteria handed to the count and list queries, keyed by name.
            Hashtable htbProcessDataFilters = new Hashtable();

            if( blnFilteredByProcess )
            {
                // Looks up the latest version of the filtered process. "All" passes null, "ON"
                // passes "Y" and "OFF" passes "N". If nothing matches under a test restriction
                // (-1), the lookup is retried with no restriction so the columns still come from
                // some version.
                intIDProcess = objDataManager.GetLastVersionProcessIdentifier(strIDProcess, ( strProcessState == "All" ? null : (strProcessState == "ON" ? "Y" : "N")));

                if(intIDProcess == -1 && strProcessState != "All")
                {
                    intIDProcess = objDataManager.GetLastVersionProcessIdentifier( strIDProcess, null );
                }

                // Column definitions for that version. Rows the effective user has no data access
                // to are dropped, and each remaining NAME is added once with position -1.
                objProcessDataDS = objDataManager.GetProcessDataList( intIDProcess );
                htbProcessDataToDisplay = new Dictionary<string, int>();

                foreach( DataRow datarow in objProcessDataDS.Tables[0].Rows )
                {
                    // only select the process data for which the user is defined as consumer of a data access right (itemoption)
                    if( ( pageController.IsDelegationMode && !pageController.DelegatedUserIdentity.HasProcessDataAccess( intIDProcess, DataAccess.GetInt32FieldValue( datarow, "ID_RELDATA", -1 ) ) )
                        || ( !pageController.IsDelegationMode && !pageController.CurrentUserIdentity.HasProcessDataAccess( intIDProcess, DataAccess.GetInt32FieldValue( datarow, "ID_RELDATA", -1 ) ) ) )
                    {
                        // Delete only marks a row loaded from the database as deleted rather than
                        // removing it, so the Rows enumeration stays valid; AcceptChanges below
                        // removes the marked rows.
                        datarow.Delete();
                    }
                    else
                    {
                        if( !htbProcessDataToDisplay.ContainsKey( DataAccess.GetStringFieldValue( datarow, "NAME" ) ) )
                        {
                            htbProcessDataToDisplay.Add( DataAccess.GetStringFieldValue( datarow, "NAME" ), -1 );
                        }
                    }
                }

                // Committing removes the deleted rows, so the sorted view used for Find contains
                // only accessible data.
                if(objProcessDataDS.HasChanges())
                {
                    objProcessDataDS.Tables[0].AcceptChanges();
                }

                // Sorting the view on NAME is what lets DataView.Find look up a column definition
                // by its name.
                objDataView = objProcessDataDS.Tables["WFRELDATA"].DefaultView;
                objDataView.Sort = "NAME ASC";
            }
            else
            {
                // Without a process filter, data columns come from the
                // PortalCommonProcessDataNameList app setting; a missing or empty setting means no
                // data columns at all.
                blnDisplayProcessDataColumns = !string.IsNullOrEmpty( ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"] );
                if( blnDisplayProcessDataColumns )
                {
                    htbProcessDataToDisplay = new Dictionary<string, int>();

                    // Names are split on commas with empty entries removed, then trimmed and
                    // de-duplicated, so "AMOUNT,CLIENT,,AMOUNT" gives AMOUNT and CLIENT.
                    string[] arrPDName = ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split( new string[] { "," }, StringSplitOptions.RemoveEmptyEntries );

                    foreach( string pdName in arrPDName )
                    {
                        if( !htbProcessDataToDisplay.ContainsKey( pdName.Trim() ) )
                        {
                            htbProcessDataToDisplay.Add( pdName.Trim(), -1 );
                        }
                    }

                    // Definitions for those names are fetched, and the view is sorted on NAME like
                    // the filtered case so Find works the same way.
                    objProcessDataDS = objDataManager.GetCommonProcessDataList( new List<string>( htbProcessDataToDisplay.Keys ) );
                    objDataView = objProcessDataDS.Tables["WFRELDATA"].DefaultView;
                    objDataView.Sort = "NAME ASC";
                }
            }

            // DATE names the column the range applies to. DATE_FROM and DATE_TO may still be
            // DateTime.MinValue when neither a period nor dates were given.
            htbProcessDataFilters.Add( "DATE", strColumnDateLimit );
            htbProcessDataFilters.Add( "DATE_FROM", dateFromUTC );
            htbProcessDataFilters.Add( "DATE_TO", dateTimeToUTC );
            if ( blnFilteredByProcess )
            {
                // ID_PROCESS is the resolved version id, not the id from the request.
                htbProcessDataFilters.Add( "ID_PROCESS", intIDProcess);
            }
            htbProcessDataFilters.Add( "ID_STATE", strID_STATE );
            htbProcessDataFilters.Add( "ID_USER", intIDUser );
            htbProcessDataFilters.Add( "ID_DIRECTORY", intIDDirectory );
            // Sorting by a data column also passes an assignee, null for open and the user id for
            // closed, plus the user's group ids from GetCurrentUserGroupsId.
            if(!string.IsNullOrEmpty(strSORTBYDATATYPE))
            {
                htbProcessDataFilters.Add("ID_USER_ASSIGNEE", ( strID_STATE.Equals( "open" ) ? null : (object)intIDUser ));
                string currentUserGroupIds = objDataManager.GetCurrentUserGroupsId( intIDUser );
                htbProcessDataFilters.Add( "ID_GROUP", currentUserGroupIds );
            }
            // Delegation always restricts to TEST "N" and adds the full-delegation flag and
            // delegate id. Outside delegation, TEST is added only for ON ("Y") or OFF ("N"); "All"
            // adds no TEST key.
            if ( pageController.IsDelegationMode )
            {
                htbProcessDataFilters.Add( "HAS_FULL_DELEGATION", pageController.DelegatedUserIdentity.IsFullyDelegated );
                htbProcessDataFilters.Add( "ID_USER_DELEGATE", pageController.DelegatedUserIdentity.DelegatedUserId );
                htbProcessDataFilters.Add( "TEST", "N" );
            }
            else
            {
                if ( strProcessState.Equals( "ON" ) )
                {
                    htbProcessDataFilters.Add( "TEST", "Y" );
                }
                else if ( strProcessState.Equals( "OFF" ) )
                {
                    htbProcessDataFilters.Add( "TEST", "N" );
                }
            }
            
            // With no SORTBYDATATYPE the plain team count runs; with one, the value-based count
            // runs with the sort field and order. The list fetch below picks the same path, so
            // count and rows agree.
            int intCountRecords = string.IsNullOrEmpty(strSORTBYDATATYPE) ? objDataManager.CountListOfTeam( pageController.IsDelegationMode, strIDProcess, strSORTBYDATATYPE, strOrder, htbProcessDataFilters, pageController.PortalDisplayAssignedTeamAction ) : objDataManager.CountTeamListWithValue( strSORTBYDATATYPE, strSORTBY, strOrder, htbProcessDataFilters, pageController.PortalDisplayAssignedTeamAction );

            // At zero the list is not fetched, objteamListData stays null and intPages stays 0;
            // the table body below is guarded by the same test.
            if ( intCountRecords > 0 )
            {
                objteamListData = string.IsNullOrEmpty(strSORTBYDATATYPE) ? objDataManager.GetListOfTeam( intAbsolutePage, pageController.PortalListPageSize, pageController.IsDelegationMode, strIDProcess, strSORTBY, strOrder, htbProcessDataFilters, pageController.PortalDisplayAssignedTeamAction ) : objDataManager.GetTeamListWithValue( intAbsolutePage, pageController.PortalListPageSize, strSORTBYDATATYPE, strSORTBY, strOrder, htbProcessDataFilters, pageController.PortalDisplayAssignedTeamAction );
                // Page count from the total and the portal page size; 2 or more shows the paging
                // controls.
                intPages = pageController.CountPages( intCountRecords );
            }

            #region <Begin Section: 'Display process list'>
            #region <Begin Section: 'Start Form'>
            // Hidden download form, filled by downloadFile and posted by default into the
            // WFGEN_SECURED_DOWNLOAD_FRAME target.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
            pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
            pageController.RegisterHiddenField("ID_DATASET", string.Empty);
            pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
            pageController.RegisterHiddenField("NO_CHARSET", "Y");
            pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
            pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", intIDUserDelegator);
            pageController.RegisterHiddenField("ATTACHMENT", "N");
            pageController.Write("</form>");

            // Form behind editProc and editActivity; QUERY starts as PROCESS_INSTANCE_FORM and
            // editActivity rewrites it.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
            pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
            pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", intIDUserDelegator );
            pageController.RegisterHiddenField("ID_ACTIVITY_INST", intIDACTIVITYINST );
            pageController.Write("</form>");

            // Form behind runActivity, posting APPLICATION_START with the clicked ids.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_ACTIVITY_RUN\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "APPLICATION_START");
            pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
            pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
            pageController.RegisterHiddenField("FILTER_PROCESSID", intFilteredProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", intIDUserDelegator );
            pageController.Write("</form>");

            // Quick view state fields: the box callbacks store the current item here and check the
            // refresh and edit flags, which start at 'N'.
            if ( pageController.PortalQuickViewEnabled )
            {
                pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
                pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
                pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
                pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
            }

            // The list header shows the counted label and, with at least two pages, the paging
            // control; otherwise an empty paging cell keeps the layout.
            pageController.Write( "<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" );
            pageController.Write( "<tr class=\"Row\">" );
            pageController.Write( "<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel( "TeamListPagesShowListRequestsFound", intCountRecords ) + "</span></td>" );

            if ( intPages < 2 )
            {
                pageController.Write("<td class=\"Paging\">&nbsp;</td>");
            }
            else
            {
                // Paging control bound to FORM_FILTER, so page changes resubmit the current
                // filters.
                pageController.Paging("ACTIVITY_INSTANCE_TEAM_LIST", intAbsolutePage, intPages, "FORM_FILTER");
            }

            pageController.Write( "</tr>" );
            pageController.Write( "</table>" );

            if ( intCountRecords > 0)
            {
                bool blnHasTimeLimitDateInList;

                // When filtered by process, the time limit column appears only if some row has
                // AI_DATE_LIMIT. Unfiltered lists always show it for open activities.
                if ( blnFilteredByProcess )
                {
                    blnHasTimeLimitDateInList = ( objteamListData.Tables["WFPROCESS_INST"].Select( "AI_DATE_LIMIT IS NOT NULL" ) ).Length > 0;
                }
                else
                {
                    blnHasTimeLimitDateInList = true;
                }

                pageController.Write( "<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" );
                pageController.Write( "<tr class=\"Row\">" );
                // Each header gets its sort field, label, width, current order and sort field, and
                // a type. The process column is skipped when a process filter is active, and
                // PortalDisplayCodeNames picks the NAME or DESCRIPTION variants.
                pageController.ShowListColHeader( "AI_ID_PROCESS_INST", pageController.GetLabel( "TeamListPagesShowListColHeaderRequestNo" ), "80px", strOrder, strSORTBY, "Text" );
                if ( pageController.PortalDisplayCodeNames )
                {
                    if ( !blnFilteredByProcess )
                    {
                        pageController.ShowListColHeader( "PNAME", pageController.GetLabel( "TeamListPagesShowListColHeaderProcess" ), "260px", strOrder, strSORTBY, "Text" );
                    }
                    pageController.ShowListColHeader( "AI_NAME", pageController.GetLabel( "TeamListPagesShowListColHeaderAction" ), "300px", strOrder, strSORTBY, "Text" );
                }
                else
                {
                    if ( !blnFilteredByProcess )
                    {
                        pageController.ShowListColHeader( "PDESCRIPTION", pageController.GetLabel( "TeamListPagesShowListColHeaderProcess" ), "260px", strOrder, strSORTBY, "Text" );
                    }
                    pageController.ShowListColHeader( "AI_DESCRIPTION", pageController.GetLabel( "TeamListPagesShowListColHeaderAction" ), "300px", strOrder, strSORTBY, "Text" );
                }

                // Same AI_DATE_OPEN column in every case; only the label differs with the process
                // filter.
                pageController.ShowListColHeader( "AI_DATE_OPEN", ( !blnFilteredByProcess ? pageController.GetLabel( "TeamListPagesShowListColHeaderLaunched" ) : pageController.GetLabel( "TeamListPagesShowListColHeaderCreationDate" ) ), "125px", strOrder, strSORTBY, "Date" );
                // Time limit header only for open activities, and only when the column applies;
                // rows follow the same two conditions.
                if ( strID_STATE.Equals( "open" ) & blnHasTimeLimitDateInList )
                {
                    pageController.ShowListColHeader( "AI_DATE_LIMIT", pageController.GetLabel( "TeamListPagesShowListColHeaderTimeLimit" ), "125px", strOrder, strSORTBY, "Date" );
                }
                // Closed lists show the close date instead of the time limit.
                if ( !strID_STATE.Equals( "open" ) )
                {
                    pageController.ShowListColHeader( "AI_DATE_CLOSE", pageController.GetLabel( "TeamListPagesShowListColHeaderClose_f" ), "125px", strOrder, strSORTBY, "Date" );
                }

                string strColumnDataType;
                int intPosition;

                // For each data name, Find in the NAME-sorted view gives its definition row, and
                // that position is stored back into the dictionary for row rendering. Names not
                // found stay -1 and get no header, which keeps headers and cells aligned. Copying
                // the keys lets the loop assign dictionary values while it iterates.
                if ( blnFilteredByProcess || blnDisplayProcessDataColumns )
                {
                    foreach( string processData in new List<string>( htbProcessDataToDisplay.Keys ) )
                    {
                        intPosition = objDataView.Find( processData );
                        if( intPosition != -1 )
                        {
                            htbProcessDataToDisplay[processData] = intPosition;
                            string strProcessDataName = DataAccess.GetStringFieldValue( objDataView[intPosition], "NAME" );
                            string strProcessDataDescription = DataAccess.GetStringFieldValue( objDataView[intPosition], "DESCRIPTION", string.Empty );
                            strColumnDataType = DataAccess.GetStringFieldValue( objDataView[intPosition], "ID_DATATYPE" );
                            // Column width falls back to PortalDefaultProcessDataColumnSize when
                            // DISP_SIZE is empty.
                            int intDispSize = DataAccess.GetInt32FieldValue( objDataView[intPosition], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize );
                            pageController.ShowListColHeaderData(strProcessDataName, strColumnDataType, strProcessDataDescription, intDispSize.ToString(), strOrder, strSORTBY);
                            // FILE columns under quick view get their own colorbox binding on rel
                            // QV_TEAM_<name>, with the column description as counter text. The
                            // bindings pile up in strQuery and are emitted after the table.
                            if( pageController.PortalQuickViewEnabled && strColumnDataType == "FILE" )
                            {
                                strQuery += "$(\"a[rel='QV_TEAM_" + strProcessDataName + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(strProcessDataDescription + pageController.GetLabel( "QuickViewDataCurrent" )) + "'});\n";
                                if( pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER" )
                                {
                                    strQuery += "$(\"a[rel='QV_TEAM_" + strProcessDataName + "']\").mouseenter(function(){ $(this).click(); });\n";
                                }
                            }
                        }
                    }
                }

                // Trailing filler header with no sort field, matched by a blank cell at the end of
                // every row.
                pageController.ShowListColHeader( null, "&nbsp;", string.Empty, "Text" );
                pageController.Write( "</tr>" );

                // Data values are fetched only when data columns may be shown.
                if ( blnFilteredByProcess  || blnDisplayProcessDataColumns )
                {
                    Selnotec.Workflow.Processes.Runtime.Helper objHelper = new Selnotec.Workflow.Processes.Runtime.Helper( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
                    int intMaxItem;
                    // The item limit comes from ApplicationSqlInFilterMaxItems, or 1000 when that
                    // setting is missing or not an integer. When the page holds more rows than
                    // that, the request data is filtered through an EXISTS subquery built from the
                    // team criteria instead of an explicit id list. With the default and 50 rows
                    // per page, the id list path is taken.
                    if( objteamListData.Tables[0].Rows.Count > ( Int32.TryParse( ConfigurationManager.AppSettings["ApplicationSqlInFilterMaxItems"], out intMaxItem ) ? intMaxItem : 1000 ) )
                    {
                        //Filter out only currently focused Workobjects For displaying from applicable Request subset 
                        string strSQL;
                        Hashtable htbParams;
                        // Returns the subquery SQL and its parameters, which go in as one
                        // EXISTS_PROCESS_DATA criterion.
                        strSQL = objDataManager.GetSQLQueryForRequestIdOfMyTeamActions( pageController.IsDelegationMode, strIDProcess, htbProcessDataFilters, out htbParams, pageController.PortalDisplayAssignedTeamAction );
                        FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
                        filterCriterias.Add( new FilterCriteria( "EXISTS_PROCESS_DATA", strSQL, ComparisonOperators.SQLEXISTS_PROCESS_DATA ) );
                        objData = objHelper.GetRequestData( filterCriterias, htbParams, null, null );
                    }
                    else
                    {
                        // Otherwise the process instance ids on this page, taken from
                        // AI_ID_PROCESS_INST, are passed as an explicit list.
                        objData = objHelper.GetRequestData( null, null, null, Helper.GetProcessInstIdListFromTable( objteamListData.Tables[0], "AI_ID_PROCESS_INST", -1 ) );
                    }

                    // Builds a DATA table of values per request instance, using the "QV_TEAM_"
                    // prefix that the file column colorbox bindings match. Sorting on PROCESS_INST
                    // lets each row find its values with Find.
                    objRequestDataDS = Helper.GetClientRequestsData( pageController, objData, objProcessDataDS, objteamListData, true, "QV_TEAM_" );
                    objRequestDataView = objRequestDataDS.Tables["DATA"].DefaultView;
                    objRequestDataView.Sort = "PROCESS_INST ASC";
                }

                // Rows are written in the DefaultView order of WFPROCESS_INST; the first row gets
                // no suffix, the second "Alternate", and so on.
                foreach( DataRowView datarowview in objteamListData.Tables["WFPROCESS_INST"].DefaultView )
                {
                    string strFormatClass = blnColor ? "Alternate" : string.Empty;
                    blnColor = !blnColor;

                    // Missing ids fall back to -1; an application id of -1 means the action link
                    // never launches an application.
                    int intIDProcessInst = DataAccess.GetInt32FieldValue( datarowview, "AI_ID_PROCESS_INST", -1 );
                    int intIDActivityInst = DataAccess.GetInt32FieldValue( datarowview, "ID_ACTIVITY_INST", -1 );
                    int intIDApplication = DataAccess.GetInt32FieldValue( datarowview, "ID_APPLICATION", -1 );

                    string strColumnProcess;
                    string strColumnAction;
                    // Code names show PNAME and AI_NAME. Otherwise the action shows the activity
                    // instance id and description, so 12 and "Approve" give "12-Approve".
                    if ( pageController.PortalDisplayCodeNames )
                    {
                        strColumnProcess = DataAccess.GetStringFieldValue( datarowview, "PNAME" );
                        strColumnAction = DataAccess.GetStringFieldValue( datarowview, "AI_NAME" );
                    }
                    else
                    {
                        strColumnProcess = DataAccess.GetStringFieldValue( datarowview, "PDESCRIPTION" );
                        strColumnAction = intIDActivityInst + "-" + DataAccess.GetStringFieldValue( datarowview, "AI_DESCRIPTION" );
                    }
                    // Missing dates become DateTime.MinValue, which the cells below test before
                    // formatting.
                    DateTime dateColumnDateOpen = DataAccess.GetDateTimeFieldValue( datarowview, "AI_DATE_OPEN", DateTime.MinValue );
                    DateTime dateDateClose = DataAccess.GetDateTimeFieldValue( datarowview, "AI_DATE_CLOSE", DateTime.MinValue );
                    DateTime dateDateLimit = DataAccess.GetDateTimeFieldValue( datarowview, "AI_DATE_LIMIT", DateTime.MinValue );
                    // Test instances ("Y") get the test process icon.
                    bool blnIsTest = DataAccess.GetStringFieldValue( datarowview, "TEST" ) == "Y";

                    pageController.Write( "<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">" );
                    if ( pageController.PortalQuickViewEnabled )
                    {
                        // The quick-view icon link points at the DOWNLOAD_DATA_FILE view of
                        // PortalQuickViewDataName for this request, with the delegator added in
                        // delegation mode. It carries rel QV_TEAM and a rev such as "345_12_7" for
                        // process, activity and application ids. The request number beside it
                        // opens the process form.
                        pageController.Write("<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\"><a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + "&ID_PROCESS_INST=" + Convert.ToString(intIDProcessInst) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_TEAM\" rev=\"" + intIDProcessInst.ToString() + "_" + intIDActivityInst.ToString() + "_" + intIDApplication.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + ( blnIsTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a><a class=\"Link\" title=\"" + pageController.GetLabel("TeamListPagesShowListRowToolTip") + "\" href=\"javascript:{editProc(" + intIDProcessInst.ToString() + ")}\">" + intIDProcessInst.ToString() + "</a></span></td>");
                        // Per-row hidden values read by the quick-view scripts under
                        // #QV_TEAM_<rev>_PDESC, _ADESC and _DONE. The descriptions are cut to 50
                        // characters with Ellipses, and DONE is "N" for open and "Y" for closed.
                        pageController.RegisterHiddenField("QV_TEAM_" + intIDProcessInst.ToString() + "_" + intIDActivityInst.ToString() + "_" + intIDApplication.ToString() + "_PDESC", Selnotec.My.Text.StringsHelper.Ellipses(DataAccess.GetStringFieldValue(datarowview, "PDESCRIPTION"),50));
                        pageController.RegisterHiddenField("QV_TEAM_" + intIDProcessInst.ToString() + "_" + intIDActivityInst.ToString() + "_" + intIDApplication.ToString() + "_ADESC", Selnotec.My.Text.StringsHelper.Ellipses(DataAccess.GetStringFieldValue(datarowview, "AI_DESCRIPTION"), 50));
                        pageController.RegisterHiddenField("QV_TEAM_" + intIDProcessInst.ToString() + "_" + intIDActivityInst.ToString() + "_" + intIDApplication.ToString() + "_DONE", ( strID_STATE.Equals( "open" ) ? "N" : "Y" ));
                    }
                    else
                    {
                        // Without quick view, the icon and the number form a single link to the
                        // process form.
                        pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\"><a class=\"Link\" title=\"" + pageController.GetLabel( "TeamListPagesShowListRowToolTip" ) + "\" href=\"javascript:{editProc(" + intIDProcessInst.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (blnIsTest ?  "processtest_s.svg\">" : "process_s.svg\">") + intIDProcessInst.ToString() + "</a></span></td>" );
                    }

                    // Process cell only when no process filter is active, mirroring the header;
                    // the full text goes HTML-encoded into the tooltip and the shown text is cut
                    // to 50 characters.
                    if ( string.IsNullOrEmpty( strIDProcess ) )
                    {
                        pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strColumnProcess) + "\">" + Selnotec.My.Text.StringsHelper.Ellipses( strColumnProcess, 50 )+ "</span></td>" );
                    }
                    // The activity icon always opens the activity form.
                    pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\" ><a class=\"Link\" title=\"" + pageController.GetLabel( "TeamListPagesShowListActionInformation" ) + "\" href=\"javascript:{editActivity(" + intIDProcessInst.ToString() + "," + intIDActivityInst.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\"></a>", false );

                    // The action text starts the application only when the activity has one and
                    // launching is allowed for this list; otherwise it opens the activity form.
                    if ( intIDApplication != -1 && blnAddLaunchApplicationCtrl )
                    {
                        pageController.Write( "<a class=\"Link\" title=\"" + pageController.GetLabel( "TeamListPagesShowListActionInformation" ) + "\" href=\"javascript:{runActivity(" + intIDProcessInst.ToString() + "," + intIDActivityInst.ToString() + ")}\">" + Selnotec.My.Text.StringsHelper.Ellipses(strColumnAction,50) + "</a>", false );
                    }
                    else
                    {
                        pageController.Write( "<a class=\"Link\" title=\"" + pageController.GetLabel( "TeamListPagesShowListActionInformation" ) + "\" href=\"javascript:{editActivity(" + intIDProcessInst.ToString() + "," + intIDActivityInst.ToString() + ")}\">" + Selnotec.My.Text.StringsHelper.Ellipses(strColumnAction,50) + "</a>", false );
                    }
                    pageController.Write("</span></td>");

                    pageController.Write("<td class=\"CellDate" + strFormatClass + "\"><span class=\"Label\">", false);
                    // Open date in local time with the short date and short time patterns; blank
                    // when missing.
                    pageController.Write(dateColumnDateOpen != DateTime.MinValue ? pageController.FormatUtcToLocal(dateColumnDateOpen, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) : string.Empty, false);
                    pageController.Write("</span></td>");
                    if ( strID_STATE.Equals( "open" ) )
                    {
                        // The time limit cell exists whenever its header does. DisplayDateLimit
                        // needs both the limit and the open date, and a blank cell is written
                        // otherwise.
                        if(blnHasTimeLimitDateInList)
                        {
                            pageController.Write("<td class=\"CellDate" + strFormatClass + "\">", false);
                            if(dateDateLimit != DateTime.MinValue && dateColumnDateOpen != DateTime.MinValue)
                            {
                                Helper.DisplayDateLimit(pageController, dateDateLimit, dateColumnDateOpen, false);
                            }
                            else
                            {
                                pageController.Write("&nbsp;", false);
                            }
                            pageController.Write("</td>");
                        }
                    }
                    if ( !strID_STATE.Equals( "open" ) )
                    {
                        // Closed lists always format the close date.
                        pageController.Write( "<td class=\"CellDate" + strFormatClass + "\"><span class=\"Label\">" + pageController.FormatUtcToLocal( dateDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern ) + "</span></td>" );
                    }

                    // Data cells are written only when request data exists and the row's process
                    // instance is found in it; otherwise the row gets no data cells.
                    if ( objRequestDataDS != null
                        && objRequestDataDS.Tables["DATA"].Rows.Count > 0 )
                    {
                        int intDataPosition = objRequestDataView.Find( intIDProcessInst );
                        if( intDataPosition != -1 && htbProcessDataToDisplay != null)
                        {
                            foreach( string processData in new List<string>( htbProcessDataToDisplay.Keys ) )
                            {
                                // Positions come from the header pass; -1 entries are skipped here
                                // too, so cell count matches header count.
                                intPosition = htbProcessDataToDisplay[processData];
                                if ( intPosition != -1 )
                                {
                                    string strColumnFormat = DataAccess.GetStringFieldValue( objDataView[intPosition], "FORMAT_STRING" );
                                    string strColumnCultureInfo = DataAccess.GetStringFieldValue( objDataView[intPosition], "FORMAT_CULTURE" );
                                    int intPrecision = DataAccess.GetInt32FieldValue( objDataView[intPosition], "FORMAT_PRECISION", 0 );
                                    int intTimeZone = DataAccess.GetInt32FieldValue( objDataView[intPosition], "FORMAT_TIMEZONE", 0 );
                                    strColumnDataType = DataAccess.GetStringFieldValue( objDataView[intPosition], "ID_DATATYPE", string.Empty );
                                    // An empty value gives a blank cell whatever the type.
                                    if ( string.IsNullOrEmpty( DataAccess.GetStringFieldValue( objRequestDataView[intDataPosition], processData ) ) )
                                    {
                                        pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\">&nbsp;</span></td>" );
                                    }
                                    else
                                    {
                                        // NUMERIC values are parsed with double.TryParse under the
                                        // current culture and formatted with the definition's
                                        // format, precision and culture; an unparsable value gives
                                        // a blank cell.
                                        if ( strColumnDataType.Equals( "NUMERIC" ) )
                                        {
                                            double strColumnNumericValue;
                                            if ( double.TryParse( DataAccess.GetStringFieldValue( objRequestDataView[intDataPosition], processData, string.Empty ), out strColumnNumericValue ) )
                                            {
                                                pageController.Write( "<td class=\"CellNumeric" + strFormatClass + "\"><span class=\"Label\">" + Helper.DisplayProcessDataNumeric( pageController, strColumnNumericValue, strColumnFormat, intPrecision, strColumnCultureInfo ) + "</span></td>" );
                                            }
                                            else
                                            {
                                                pageController.Write( "<td class=\"CellNumeric" + strFormatClass + "\"><span class=\"Label\">&nbsp;</span></td>" );
                                            }
                                        }
                                        else if ( strColumnDataType.Equals( "TEXT" ) )
                                        {
                                            // TEXT display length comes from DISP_SIZE. Anything
                                            // under 24 becomes 3, otherwise it is divided by 5
                                            // with integer division, so 120 gives 24 and 23 gives
                                            // 3. The full value goes HTML-encoded into the
                                            // tooltip.
                                            int intDispSize = DataAccess.GetInt32FieldValue( objDataView[intPosition], "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize );
                                            if( intDispSize < 24 )
                                            {
                                                intDispSize = 3;
                                            }
                                            else
                                            {
                                                intDispSize = intDispSize / 5;
                                            }

                                            string strColumnTextValue = DataAccess.GetStringFieldValue( objRequestDataView[intDataPosition], processData, string.Empty );
                                            pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strColumnTextValue) + "\">" + Helper.DisplayProcessDataText( pageController, strColumnTextValue, intDispSize ) + "</span></td>" );
                                        }
                                        else if ( strColumnDataType.Equals( "DATETIME" ) )
                                        {
                                            DateTime strColumnDateTimeValue;
                                            // DATETIME values are parsed with DateTime.TryParse.
                                            // The tooltip shows the formatted value on one line
                                            // and a time zone name on the next: FORMAT_TIMEZONE's
                                            // zone when it is above 0, otherwise the current
                                            // user's zone.
                                            if ( DateTime.TryParse( DataAccess.GetStringFieldValue( objRequestDataView[intDataPosition], processData, string.Empty ), out strColumnDateTimeValue ) )
                                            {
                                                pageController.Write("<td class=\"CellDate" + strFormatClass + "\"", false);
                                                pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, strColumnDateTimeValue, strColumnFormat, strColumnCultureInfo, intTimeZone) + (intTimeZone > 0 ? "\n" + TimeZoneInformation.GetTimeZone( intTimeZone ).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">", false);
                                                pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime( pageController, strColumnDateTimeValue, strColumnFormat, strColumnCultureInfo, intTimeZone ) + "</span></td>");
                                            }
                                            else
                                            {
                                                pageController.Write("<td class=\"CellDate" + strFormatClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                                            }
                                        }
                                        else
                                        {
                                            // Other data types are written as the raw stored
                                            // string.
                                            pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\">" + DataAccess.GetStringFieldValue( objRequestDataView[intDataPosition], processData, string.Empty ) + "</span></td>" );
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Blank cell under the filler header.
                    pageController.Write( "<td class=\"CellText" + strFormatClass + "\"><span class=\"Label\">&nbsp;</span></td>" );
                    pageController.Write( "</tr>" );                    
                }
                pageController.Write( "</table>" );
            }

            // File column colorbox bindings are emitted inside a document-ready handler only when
            // at least one was built.
            if ( !string.IsNullOrEmpty( strQuery ) )
            {
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("$(document).ready(function(){");
                pageController.Write( strQuery, true );
                pageController.Write("});");
                pageController.Write("</script>");
            }
            #endregion <Section ends>

            #region <Begin Section: 'Display Table footer'>

            // The footer repeats the paging control, or an empty paging cell when there are fewer
            // than 2 pages.
            pageController.Write( "<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            if (intPages < 2)
            {
                pageController.Write("<td class=\"Paging\"></td>");
            }
            else
            {
                pageController.Paging("ACTIVITY_INSTANCE_TEAM_LIST", intAbsolutePage, intPages, "FORM_FILTER");
            }

            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Hidden frame named WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME, a target that
            // downloadFile's target argument can name.
            pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");
            pageController.Write("</body></html>");

#endregion
            #endregion <Section ends>
            // free memory
            if ( objRequestDataView != null ) objRequestDataView.Dispose();
            // Views and datasets are disposed only after the last write, because row rendering
            // reads objDataView and objRequestDataView up to the end of the table.
            if ( objRequestDataDS != null ) objRequestDataDS.Dispose(); 
            if ( objteamListData != null ) objteamListData.Dispose();
            if ( objDataView != null ) objDataView.Dispose();
            if ( objProcessDataDS != null ) objProcessDataDS.Dispose();
            if ( objData != null ) objData.Dispose();
        }
    }
}
