/*
 * Renders the portal page that lists workflow assignments, either still to do ("open") or done
 * ("closed"), for the current user or for the user whose work is delegated. ShowList is the entry
 * point: it reads the posted filter, sort and paging parameters, turns the period or typed dates
 * into a UTC range, and writes the page head and client script. It then calls ShowHeader to write
 * the title and the FORM_FILTER form, asks AssignmentListManager for a count and one page of rows,
 * and renders the table. Optional process data columns can come from one process or from a
 * configured common list. State between requests travels only through posted form fields such as
 * SORTBY, ORDER, ID_STATE and PROCESS, which ShowHeader writes back into FORM_FILTER and both
 * methods read again on the next request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;

using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Static page renderer. Both methods write HTML and script straight to the PageController, so
    /// the order of calls is the order of the markup. ShowList must write the head and body tags
    /// before it calls ShowHeader.
    /// </summary>
    public class AssignmentListPages
    {
        #region ShowHeader method

        /// <summary>
        /// Writes the title bar with the open/closed toggle, then the FORM_FILTER form with its
        /// hidden state fields and the process, process-state and period/date filters. ShowList
        /// calls it after the body tag and reads the same parameter names back on the next post.
        /// </summary>
        private static void ShowHeader(PageController pageController)
        {
            int currentProcessCode = 0;

            bool isAdministrator;
            bool isProcessFolderManager;
            bool isProcessSupervisor;

            AssignmentListManager asyncltMngr;

            // Both default to -1, which means "not given". A FILTER_PROCESSID other than -1 means
            // the page is fixed to one process, so the PROCESS drop-down is not rendered.
            int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int delegatorUserId = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);

            // MY_ACTIVITIES is only echoed back into a hidden field so that it survives the next
            // post. PERIOD defaults to empty, so no period option is preselected.
            string myActivitiesState = pageController.GetHttpParameter("MY_ACTIVITIES");
            int processState = pageController.GetInt32HttpParameter("PROCESS", -1);
            string idState = pageController.GetHttpParameter("ID_STATE", "open");
            string dateTo = pageController.GetHttpParameter("DATE_TO");
            string dateFrom = pageController.GetHttpParameter("DATE_FROM");
            string period = pageController.GetHttpParameter("PERIOD", string.Empty);

            // These defaults match the ones in ShowList, so the hidden fields always carry a
            // usable sort when the form is resubmitted.
            string sortBy = pageController.GetHttpParameter("SORTBY", "ID_PROCESS_INST");
            string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
            string order = pageController.GetHttpParameter("ORDER", "ASC");

            // Expected values are "All", "ON" and "OFF". Any other string leaves all three state
            // options unselected.
            string sProcStateMode = pageController.GetHttpParameter("PROCESS_STATE", "All");

            // In delegation mode the role checks use the delegated user's identity rather than the
            // signed-in user's, so the filters shown match what the delegated user could see.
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

            // Any one of the three roles turns on admin mode. That adds the process-state filter
            // and is passed to GetVisibleProcess to widen the process list.
            bool adminMode = isAdministrator || isProcessFolderManager || isProcessSupervisor;

            // Enterprise and Trial editions build the manager over the plural provider and
            // connection-string lists, with the distributed-assignments setting. Every other
            // edition, and a missing license, uses the single database. ShowList repeats the same
            // choice.
            if (pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                    pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial)
                {
                    asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderNames,
                        pageController.DatabaseConnectionStrings,
                        pageController.PortalEnableDistributedDatabaseSourceAssignments);
                }
                else
                {
                    asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderName,
                        pageController.DatabaseConnectionString);
                }
            }
            else
            {
                asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderName,
                    pageController.DatabaseConnectionString);
            }

            // Picks the value preselected in the PROCESS drop-down. A fixed FILTER_PROCESSID
            // always gives 0, and so does the case where neither value is set. Only PROCESS alone
            // is used: for example FILTER_PROCESSID=-1 and PROCESS=12 give 12.
            if ((processState == -1 && filterProcessId != -1) ||
                (processState != -1 && filterProcessId != -1))
            {
                currentProcessCode = 0;
            }
            else if (processState != -1 && filterProcessId == -1)
            {
                currentProcessCode = processState;
            }

            string titleText = pageController.GetLabel("AssignmentListPagesShowHeaderHeaderTitle");

            // Title row with the icon and the localized heading. The third argument false is
            // passed on these Write calls that emit markup fragments, as it is throughout the
            // file.
            pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><img class=\"Image\" src=\"" +
                                 pageController.ImagesFolderPath + "action_toassign_l.svg\"" +
                                 ">" +
                                 "<span class=\"Title\">" + titleText + "</span>", false);

            // Builds both radio buttons as one string and writes it inside the title cell. Only
            // the radio that is not current gets a click handler.
            string UIOptions = "";
            UIOptions += "<div id=\"requestListRadio\" class=\"switchRadio hiddenDivSwitchRadio\">";

            // The current state's radio is rendered checked and inert. Clicking it again does
            // nothing, because there is no onclick.
            if (idState.Equals("open"))
            {
                UIOptions += "<input id=\"openRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >" +
                    "<label for=\"openRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestToDoListHeaderTitle") + "</span></label>";
            }
            else
            {
                // Switching state runs only when jQuery validation of FORM_FILTER passes. It sets
                // ID_STATE, clears paging (NBRECORD) and sort (SORTBY, ORDER, SORTBYDATATYPE) so
                // the new list starts fresh, and submits. On failure it removes the active style
                // from the label.
                UIOptions += "<input id=\"openRadio\" class=\"RadioButton\" type=\"radio\" " +
                    "onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='open';" +
                    "document.getElementById('FORM_FILTER').NBRECORD.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBY.value='';" +
                    "document.getElementById('FORM_FILTER').ORDER.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" +
                    "document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"" +
                    ">" +
                     "<label for=\"openRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestToDoListHeaderTitle") + "</span></label>";
            }

            // Mirror of the open radio. Any ID_STATE value other than "open" or "closed" leaves
            // both radios unchecked and clickable.
            if (idState.Equals("closed"))
            {
                UIOptions += "<input id=\"closedRadio\" class=\"RadioButton\" checked=\"checked\" type=\"radio\" >" +
                    "<label for=\"closedRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestDoneListHeaderTitle") + "</span></label>";
            }
            else
            {
                UIOptions +=  "<input id=\"closedRadio\" class=\"RadioButton\" type=\"radio\" " +
                    "onclick=\"if($('#FORM_FILTER').valid()){document.getElementById('FORM_FILTER').ID_STATE.value='closed';" +
                    "document.getElementById('FORM_FILTER').NBRECORD.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBY.value='';" +
                    "document.getElementById('FORM_FILTER').ORDER.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" +
                    "document.getElementById('FORM_FILTER').submit();}else{$(this).next().removeClass('ui-state-active')}\"" +
                    ">" +
                    "<label for=\"closedRadio\" class=\"ui-state-default\"><span class=\"ui-button-text\">" + pageController.GetLabel("PortalRequestDoneListHeaderTitle") + "</span></label>";
            }

            UIOptions += "</div>";

            pageController.Write(UIOptions);

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // FORM_FILTER posts back to the same script. Client code in this file and the Paging
            // call in ShowList find it by this id, so the id must not change.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);

            // ****************************************************************
            pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_ASSIGN_LIST");
            // SHOWLIST starts empty. The search button sets it to "Y" just before submitting.
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            // The current sort is carried in hidden fields. The sortBy and sortByData script
            // functions in ShowList change them and resubmit, and the filter controls blank them.
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("SORTBYDATATYPE", sortByDataType);
            pageController.RegisterHiddenField("ORDER", order);
            pageController.RegisterHiddenField("ID_LEVEL", string.Empty);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", string.Empty);
            // ID_STATE keeps the open/closed choice across filter submits. The radios change it
            // directly.
            pageController.RegisterHiddenField("ID_STATE", idState);
            // The fixed process and the delegator id are echoed back so that every resubmit stays
            // on the same process and delegation context.
            pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", delegatorUserId);
            pageController.RegisterHiddenField("NBRECORD", string.Empty);
            pageController.RegisterHiddenField("MY_ACTIVITIES", myActivitiesState);
            pageController.RegisterHiddenField("LAUNCH_REQUEST", "Y"); // Use when the pressed key is the Enter key to know where we must send
            // ****************************************************************
            // LIST FILTER
            // ****************************************************************
            pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // ****************************************************************
            // FILTER PROCESS 
            // ****************************************************************
            if (filterProcessId == -1)
            {
                // PROCESS drop-down, shown only when no fixed process was passed in.
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" +
                                pageController.GetLabel("PortalPagesFormFilterProcessFilter") +
                                "</span></td>");
                pageController.Write("<td class=\"CellValue\">&nbsp;", false);

                // Changing the process clears sort and paging, because the columns can change with
                // the process selected.
                pageController.Write(
                    "<select name=\"PROCESS\" class=\"Select\" style=\"width: 300px;\" onChange=\"" +
                    "document.getElementById('FORM_FILTER').SORTBY.value='';" +
                    "document.getElementById('FORM_FILTER').ORDER.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" +
                    "document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);
                // The empty value posts as a missing PROCESS, which ShowList reads as -1, meaning
                // all processes.
                pageController.Write("<option value=\"\">" + pageController.GetLabel("PortalPagesFormFilterProcessFilterAll") +
                                     "</option>", false);

                // Processes in which the effective user (delegated or current) takes part. Their
                // keys become the id list given to GetVisibleProcess.
                Hashtable processesParticipant = pageController.IsDelegationMode ?
                    pageController.DelegatedUserIdentity.ProcessesAsParticipant :
                    pageController.CurrentUserIdentity.ProcessesAsParticipant;

                // When the user takes part in no process, "-1" is sent instead of an empty list,
                // so the query still gets a value to filter on.
                string sListedProcess = 
                    processesParticipant.Count > 0 ? StringsHelper.Join(",", processesParticipant.Keys) : "-1";
                // The display setting picks the column for option text, NAME or DESCRIPTION. Only
                // the DESCRIPTION call passes the extra argument 100. In both cases
                // currentProcessCode marks the selected option.
                if (pageController.PortalDisplayCodeNames)
                {
                    pageController.BuildSelectOptions(
                        asyncltMngr.GetVisibleProcess(sListedProcess, adminMode, "NAME")
                        .Tables["WFPROCESS"], "ID_PROCESS", "NAME", currentProcessCode);
                }
                else
                {
                    pageController.BuildSelectOptions(
                        asyncltMngr.GetVisibleProcess(sListedProcess, adminMode, "DESCRIPTION")
                        .Tables["WFPROCESS"], "ID_PROCESS", "DESCRIPTION", currentProcessCode, 100);
                }

                pageController.Write("</select>", false);
                pageController.Write("</td>");
            }
            // ****************************************************************
            // FILTER MY/ALL PROCESS
            // ****************************************************************
            if (adminMode)
            {
                // Process-state filter, shown only in admin mode. ShowList turns the chosen value
                // into the TEST filter.
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" +
                                pageController.GetLabel("PortalPagesFormFilterProcessStateMode") +
                                "</span></td>");
               
                // With the process drop-down in the same row the cell stretches to 100% width.
                // Otherwise it keeps its natural width.
                if (filterProcessId == -1)
                {
                    pageController.Write("<td class=\"CellValue\" width=\"100%\">&nbsp;", false);
                }
                else
                {
                    pageController.Write("<td class=\"CellValue\" >&nbsp;", false);
                }

                // Changing the state clears sort and paging for the same reason as the process
                // filter.
                pageController.Write(
                    "<select name=\"PROCESS_STATE\" class=\"Select\" onchange=\"" +
                    "document.getElementById('FORM_FILTER').SORTBY.value='';" +
                    "document.getElementById('FORM_FILTER').ORDER.value='';" +
                    "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" +
                    "document.getElementById('FORM_FILTER').NBRECORD.value='';\">", false);

                // All, ON and OFF are the three values ShowList understands. ON maps to TEST "Y"
                // and OFF to "N". Labels call ON "test" and OFF "real".
                pageController.Write("<option " +
                                     (@sProcStateMode.Equals("All") ? " selected" : string.Empty) +
                                     " value=\"" + "All" + "\">" +
                                     pageController.GetLabel("PortalPagesFormFilterProcessStateAll") + "</option>", false);

                pageController.Write("<option " +
                                     (@sProcStateMode.Equals("ON") ? "selected" : string.Empty) +
                                     " value=\"" + "ON" + "\">" +
                                     pageController.GetLabel("PortalPagesFormFilterProcessStateTest") + "</option>", false);

                pageController.Write("<option " +
                                     (@sProcStateMode.Equals("OFF") ? "selected" : string.Empty) +
                                     " value=\"" + "OFF" + "\">" +
                                     pageController.GetLabel("PortalPagesFormFilterProcessStateReal") + "</option>", false);

                pageController.Write("</select>", false);

                pageController.Write("</td>");
            }

            // When the process drop-down was written, the date filter starts a new row. Otherwise
            // it continues in the same row as the state filter.
            if (filterProcessId == -1)
            {
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
            }

            // ****************************************************************
            // FILTER DATE 
            // ****************************************************************
            if (idState.Equals("open"))
            {
                // The date label follows the state: for open it is the launch date, for closed the
                // closing date. ShowList filters on AI.DATE_OPEN and AI.DATE_ASSIGN to match.
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" +
                                     pageController.GetLabel("AssignmentListPagesFormFilterPeriodLaunched") +
                                     "</span></td>");
            }
            else
            {
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" +
                                     pageController.GetLabel("AssignmentListPagesFormFilterPeriodClosed") +
                                     "</span></td>");
            }

            // colspan 3 lets the period and date controls span the label/value pairs of the row
            // above.
            pageController.Write("<td class=\"CellValue\" colspan=\"3\"><span class=\"Label\">&nbsp;</span>", false);

            // Picking a period clears sort and paging and also empties DATE_FROM and DATE_TO,
            // because ShowList ignores typed dates whenever PERIOD is set.
            pageController.Write("<select name=\"PERIOD\" class=\"Select\" onchange=\"" +
                                 "document.getElementById('FORM_FILTER').SORTBY.value='';" +
                                 "document.getElementById('FORM_FILTER').ORDER.value='';" +
                                 "document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';" +
                                 "document.getElementById('FORM_FILTER').NBRECORD.value='';" +
                                 "DATE_FROM.value='';" +
                                 "DATE_TO.value='';\">", false);
            
            // The blank first option means "no period", so ShowList falls back to the typed dates.
            pageController.Write("<option value=\"\"></option>", false);

            // Values beginning with "d," hold two tick offsets from now, "from;to". ShowList
            // splits them on ';' and adds each to DateTime.UtcNow.Ticks. Today is "d,0;" plus one
            // day of ticks: from now until now plus 24 hours, each then cut to its local day.
            pageController.Write("<option " + (period.Equals("d,0;" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,0;" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListToday") + "</option>", false);
            
            // Yesterday is one day of ticks back, up to now. After ShowList truncates both ends to
            // local dates this gives the start of yesterday to the start of today.
            pageController.Write("<option " + (period.Equals("d,-" + TimeSpan.TicksPerDay.ToString() + ";0") ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + TimeSpan.TicksPerDay.ToString() + ";0" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListYesterday") + "</option>", false);

            // The this-week value comes from Helper.GetThisWeekInterval. It is computed twice,
            // once to test the selection and once for the value, and both must give the same
            // string for the option to stay selected.
            pageController.Write("<option " + (period.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) +
                                 " value=\"" + Helper.GetThisWeekInterval(pageController) + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListThisWeek") + "</option>", false);

            // Values beginning with "m," carry a month number. ShowList builds the first of that
            // month in the current local year and ends at the first of the next month.
            pageController.Write("<option " + (period.Equals("m," + DateTime.UtcNow.Month.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "m," + DateTime.UtcNow.Month.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListThisMonth") + "</option>", false);

            // Separator options post an empty value, which means no period.
            pageController.Write("<option value =\"\">------------------------</option>", false);

            // Offsets count whole days back: 60*6*60*24 seconds is 6 days. With today included
            // that is the 7 days in the label, running to one day ahead. The 15, 30, 60 and 90 day
            // options use 14, 29, 59 and 89 days the same way.
            pageController.Write("<option " + (period.Equals("d,-" + (60 * 6 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + (60 * 6 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListLast7Days") + "</option>", false);

            pageController.Write("<option " + (period.Equals("d,-" + (60 * 14 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + (60 * 14 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListLast15Days") + "</option>", false);

            pageController.Write("<option " + (period.Equals("d,-" + (60 * 29 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + (60 * 29 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListLast30Days") + "</option>", false);

            pageController.Write("<option " + (period.Equals("d,-" + (60 * 59 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + (60 * 59 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListLast60Days") + "</option>", false);

            pageController.Write("<option " + (period.Equals("d,-" + (60 * 89 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString()) ? "selected" : string.Empty) +
                                 " value=\"" + "d,-" + (60 * 89 * 60 * 24 * TimeSpan.TicksPerSecond).ToString() + ";" + TimeSpan.TicksPerDay.ToString() + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListLast90Days") + "</option>", false);

            pageController.Write("<option value =\"\">------------------------</option>", false);


            // Month options, January to December, post "m,1" to "m,12". The matching label is
            // picked by comparing the posted PERIOD string exactly.
            pageController.Write("<option " + (period.Equals("m,1") ? "selected" : string.Empty) +
                                 " value=\"" + "m,1" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListJanuary") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,2") ? "selected" : string.Empty) +
                                 " value=\"" + "m,2" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListFebruary") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,3") ? "selected" : string.Empty) +
                                 " value=\"" + "m,3" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListMarch") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,4") ? "selected" : string.Empty) +
                                 " value=\"" + "m,4" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListApril") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,5") ? "selected" : string.Empty) +
                                 " value=\"" + "m,5" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListMay") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,6") ? "selected" : string.Empty) +
                                 " value=\"" + "m,6" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListJune") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,7") ? "selected" : string.Empty) +
                                 " value=\"" + "m,7" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListJuly") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,8") ? "selected" : string.Empty) +
                                 " value=\"" + "m,8" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListAugust") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,9") ? "selected" : string.Empty) +
                                 " value=\"" + "m,9" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListSeptember") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,10") ? "selected" : string.Empty) +
                                 " value=\"" + "m,10" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListOctober") + "</option>", false);

            pageController.Write("<option " + (period.Equals("m,11") ? "selected" : string.Empty) +
                                 " value=\"" + "m,11" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListNovember") + "</option>", false);

            // For "m,12" ShowList's AddMonths(1) rolls the end into January of the next year, so
            // December needs no special case.
            pageController.Write("<option " + (period.Equals("m,12") ? "selected" : string.Empty) +
                                 " value=\"" + "m,12" + "\">" +
                                 pageController.GetLabel("PortalPagesFormFilterPeriodListDecember") + "</option>", false);

            pageController.Write("</select>", false);

            // Typed dates are HTML-encoded when echoed back. Editing or leaving either field calls
            // unselectPeriod, so a typed range is not overridden by a leftover period.
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("PortalPagesFormFilterStartDateFromThe") + "</span>", false);
            pageController.Write("<input type=\"text\" class=\"InputText inputDate\" name=\"DATE_FROM\" maxlength=\"13\"" +
                                 " style=\"" + "width:80px;\" value=\"" + HttpUtility.HtmlEncode(dateFrom) +
                                 "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');" +
                                 "SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" " +
                                 "onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);

            pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("PortalPagesFormFilterEndDateTo") +
                                 "</span>", false);

            pageController.Write("<input type=\"text\" class=\"InputText inputDate\" name=\"DATE_TO\" maxlength=\"13\"" +
                                 " style=\"" + "width:80px;\" value=\"" + HttpUtility.HtmlEncode(dateTo) +
                                 "\" onChange=\"unselectPeriod('FORM_FILTER', 'PERIOD');" +
                                 "SORTBY.value='';ORDER.value='';SORTBYDATATYPE.value='';NBRECORD.value='';\" " +
                                 "onBlur=\"unselectPeriod('FORM_FILTER', 'PERIOD');\">", false);

            // The search button marks SHOWLIST as "Y" and then submits FORM_FILTER normally.
            pageController.Write("&nbsp;" +
                                 "<input type=\"submit\" id=\"" + "SUBMIT_BTN" + "\" class=\"Button\" value=\"" +
                                 pageController.GetLabel("PortalPagesFormFilterButtonSearch") + "\" " +
                                 "onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y'}\">", false);

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The form closes here. Hidden fields registered while it was open are the ones that
            // the client script reaches through document.getElementById('FORM_FILTER').
            pageController.Write("</form>");

        }
        #endregion ShowHeader method

        #region ShowList method

        /// <summary>
        /// Builds the whole assignment list response. It resolves the manager, the user and the
        /// filter values, writes the head with the quick-view and list scripts, and writes the
        /// header through ShowHeader. It loads optional process data columns, counts and fetches
        /// one page of assignments, renders the forms, paging and rows, and finally disposes the
        /// data objects.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            // processName stays null unless a fixed or chosen process id resolves to a name. Its
            // presence switches the page into per-process mode.
            string processName = null;
            string script = string.Empty;
            // lngMaxPage stays 0 when nothing matches, which suppresses paging both above and
            // below the list.
            int lngMaxPage = 0;

            bool alternated = false;
            bool hasProcess = false;
            bool useProcessDataList = false;
            bool useCommonProcessList = false;

            // DateTime.MinValue marks a bound that was not set. It is passed to the manager as is
            // when neither a period nor a typed date supplies it.
            DateTime dateFrom = DateTime.MinValue;
            DateTime dateTo = DateTime.MinValue;

            DataView dvRelData = null;
            DataView dvValues = null;

            DataSet dsArchitecture = null;
            DataSet dsList = null;
            DataSet dsData = null;
            DataSet dsProcessData = null;
            AssignmentListManager asyncltMngr;

            // Maps each process data name to its row index in dvRelData, with -1 for "not found".
            // It is filled when the column headers are written and read again for every row, so
            // headers and cells stay aligned.
            Dictionary<string, int> dictCustomFields = null;

            // The token comes from GetDalviVioCsrfToken(true) and is registered as
            // WFGEN_CSRF_TOKEN once the body is open.
            string token = pageController.GetDalviVioCsrfToken(true);

            // Same parameter names and defaults as ShowHeader, read again so both methods see one
            // consistent filter.
            int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int processState = pageController.GetInt32HttpParameter("PROCESS", -1);
            pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
            pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1);
            string idState = pageController.GetHttpParameter("ID_STATE", "open");
            string dateToText = pageController.GetHttpParameter("DATE_TO", string.Empty);
            string dateFromText = pageController.GetHttpParameter("DATE_FROM", string.Empty);
            string period = pageController.GetHttpParameter("PERIOD", string.Empty);
            string procStateMode = pageController.GetHttpParameter("PROCESS_STATE", "All");
            int delegatorUserId = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);

            string sortBy = pageController.GetHttpParameter("SORTBY", "ID_PROCESS_INST");
            string sortByDataType = pageController.GetHttpParameter("SORTBYDATATYPE", string.Empty);
            string order = pageController.GetHttpParameter("ORDER", "ASC");
            // ABSOLUTE_PAGE defaults to 1 and is passed unchanged to the list query and to Paging.
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

            // Same edition-based choice of single or multi-database manager as in ShowHeader.
            if (pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                    pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial)
                {
                    asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderNames,
                        pageController.DatabaseConnectionStrings,
                        pageController.PortalEnableDistributedDatabaseSourceAssignments);
                }
                else
                {
                    asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderName,
                        pageController.DatabaseConnectionString);
                }
            }
            else
            {
                asyncltMngr = new AssignmentListManager(pageController.DatabaseProviderName,
                    pageController.DatabaseConnectionString);
            }

            // Obtain Identificador of my assignments
            int user_ID;

            // The list belongs to the delegated user in delegation mode. hasProcess takes that
            // identity's coordinator flag and is passed to every count and list query.
            if (pageController.IsDelegationMode)
            {
                user_ID = pageController.DelegatedUserIdentity.UserId;
                hasProcess = pageController.DelegatedUserIdentity.IsCoordinator;
            }
            else
            {
                user_ID = pageController.CurrentUserIdentity.UserId;
                hasProcess = pageController.CurrentUserIdentity.IsCoordinator;
            }

            // A fixed FILTER_PROCESSID takes priority over the drop-down PROCESS. If neither is
            // set, processName stays null and the list covers all processes.
            if (filterProcessId != -1)
            {
                processName = asyncltMngr.GetProcessName(filterProcessId);
            }
            else if (processState != -1)
            {
                processName = asyncltMngr.GetProcessName(processState);
            }

            // An unknown id gives an empty name, which leaves the page in the all-processes
            // layout.
            if (!string.IsNullOrEmpty(processName)) 
            {
                useProcessDataList = true;
            }

            // Open assignments filter on their open date, closed ones on their assignment date.
            // The value is handed to the manager under the DATE key.
            string dateCheck = !idState.Equals("closed") ? "AI.DATE_OPEN" : "AI.DATE_ASSIGN";

            // DATE FROM
            if (!string.IsNullOrEmpty(period))
            {
                // A posted period wins over typed dates. The first letter picks the format: "d"
                // for tick offsets, anything else for a month number.
                if (period.StartsWith("d", StringComparison.OrdinalIgnoreCase))
                {
                    // Remove(0, 2) strips the "d," prefix, leaving "from;to". For example
                    // "d,-864000000000;0" becomes pieces "-864000000000" and "0".
                    period = period.Remove(0, 2);
                    var pieces = period.Split(';');
                    // The offsets are added to the current UTC ticks. A value without ';' has no
                    // pieces[1] and throws when it is read.
                    var fromTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(pieces[0]);
                    var toTicks = DateTime.UtcNow.Ticks + Convert.ToInt64(pieces[1]);

                    // Each instant is formatted to the local short-date pattern, which drops the
                    // time of day, and converted back to UTC. Both ends therefore fall on local
                    // midnights.
                    dateFrom = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(
                        new DateTime(fromTicks),
                        pageController.DateTimeFormat.ShortDatePattern));
                    dateTo = pageController.GetUtcFromLocal(pageController.FormatUtcToLocal(
                        new DateTime(toTicks),
                        pageController.DateTimeFormat.ShortDatePattern));
                }
                else
                {
                    // Month branch: after the two-character prefix is removed, pieces[0] is the
                    // month number, for example "m,3" gives "3".
                    period = period.Remove(0, 2);
                    var pieces = period.Split(';');
                    // The current local date, parsed back from its short-date text, supplies the
                    // year for the month range.
                    var actualTime = Convert.ToDateTime(
                        pageController.FormatUtcToLocal(DateTime.UtcNow,
                        pageController.DateTimeFormat.ShortDatePattern));

                    // Month 3 gives the first of March to the first of April in local time, and
                    // both are then converted to UTC. A month outside 1 to 12 throws.
                    dateFrom = new DateTime(actualTime.Year, Convert.ToInt32(pieces[0]), 1);
                    dateTo = dateFrom.AddMonths(1);
                    dateFrom = pageController.GetUtcFromLocal(dateFrom);
                    dateTo = pageController.GetUtcFromLocal(dateTo);
                }
            }
            else
            {
                // A typed start date is reduced to local midnight of that day and converted to
                // UTC. Convert.ToDateTime parses it with the current culture and throws on text it
                // cannot read.
                if (!string.IsNullOrEmpty(dateFromText))
                {
                    dateFrom = pageController.GetUtcFromLocal(
                        new DateTime(Convert.ToDateTime(dateFromText).Year,
                        Convert.ToDateTime(dateFromText).Month, Convert.ToDateTime(dateFromText).Day));
                }

                // The end date is moved to midnight of the following day, so the day typed is
                // included in full: a To date of day D becomes the start of D+1.
                if (!string.IsNullOrEmpty(dateToText))
                {
                    dateTo = pageController.GetUtcFromLocal((new DateTime(Convert.ToDateTime(dateToText).Year,
                           Convert.ToDateTime(dateToText).Month, Convert.ToDateTime(dateToText).Day)).AddDays(1));
                }
            }

            // **************************************************
            // Header
            // **************************************************

            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"),
                                               false,
                                               true,
                                               true,
                                               "HTML 5",
                                               true,
                                               false,
                                               true,
                                               "classiclists");

            // The version query string changes the script URL for each release, so browsers fetch
            // the new file instead of a cached one.
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");

            // Quick view adds the colorbox plugin and script that opens a request's data file in
            // an iframe overlay, with navigation and an assign shortcut.
            if (pageController.PortalQuickViewEnabled)
            {
                pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                // Tooltip labels pass through StringsHelper.FormatUnicodeStringToHexa before they
                // go inside single-quoted script literals. Every label embedded in this script is
                // treated the same way.
                pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
                pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
                pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
                pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
                pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");
                pageController.Write("$(document).ready(function(){");
                // Binds every link with rel QV_ASSIGN to colorbox. Title, load and close callbacks
                // get the link's rel and rev, where rev holds
                // "processInst_activityInst_application". The counter text uses the
                // QuickViewDataCurrent label.
                pageController.Write("  $(\"a[rel='QV_ASSIGN']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignmentListPagesShowHeaderHeaderTitle") + " " + (idState == "open" ? pageController.GetLabel("PortalRequestToDoListHeaderTitle") : pageController.GetLabel("AssignmentListPagesDisplayTheTitleDisplayOptionDone")) + pageController.GetLabel("QuickViewDataCurrent")) + "'});");
                // With the MOUSEENTER setting, hovering a quick-view link clicks it, so the
                // overlay opens without a click.
                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                {
                    pageController.Write("  $(\"a[rel='QV_ASSIGN']\").mouseenter(function(){ $(this).click(); });");
                }
                pageController.Write("});");
                // Builds the overlay title from the rev id and the hidden _PDESC and _ADESC fields
                // that each row registers. It has two links: one to the request form and one to
                // the action form.
                pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var response;");
                pageController.Write("  var processInstId;");
                pageController.Write("  var pDescription;");
                pageController.Write("  var activityInstId;");
                pageController.Write("  var aDescription;");
                pageController.Write("  if (slideViewSectionName == 'QV_ASSIGN') {");
                // The rev value splits on '_': index 0 is the process instance and index 1 the
                // activity instance. For example "1052_7_3" gives 1052 and 7.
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
                // Copies the row's due-date cell into the overlay. It finds the row by climbing
                // three parents from the link and looks first for ProgressDate, then DelayedDate.
                // If there is neither, the time limit is cleared.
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
                // The footer shows the Assign button, with a hidden Abort button, only for
                // QV_ASSIGN items whose _DONE field is "N", that is open assignments. Done items
                // and other sections get an empty footer.
                pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  if (slideViewSectionName == 'QV_ASSIGN') {");
                pageController.Write("ensureFooterExists();");
                pageController.Write("    if ($('#'+slideViewSectionName+'_'+slideViewItemId+'_DONE').val() == 'N') {");
                pageController.Write("      $('#cboxFooterLeft').html('');");
                pageController.Write("      $('#cboxFooterCenter').html('<input id=\"AssignAction\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAssignAction")) + "\" onclick=\"assignAction(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAssignAction")) + "\" />');");
                pageController.Write("      $('#cboxFooterRight').html('<input id=\"AbortAssign\" style=\"display: none\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperation")) + "\" onclick=\"abortAssign(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonAbortOperationTooltip")) + "\" />');");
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
                // Records the section and item in QV_SECTION_NAME and QV_ITEM_ID, sets navigation
                // and counter, then runs the overdue check and footer actions. Other sections skip
                // the overdue check.
                pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
                pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  if (slideViewSectionName == 'QV_ASSIGN') {");
                // With exactly one QV_ASSIGN link the counter is filled with {current} and {total}
                // both replaced by 1, and the print, next and previous buttons get the
                // nonavigation class.
                pageController.Write("    if ($(\"a[rel='QV_ASSIGN']\").length == 1) {");
                pageController.Write("      $('#cboxCurrent').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignmentListPagesShowHeaderHeaderTitle") + " " + (idState == "open" ? pageController.GetLabel("PortalRequestToDoListHeaderTitle") : pageController.GetLabel("AssignmentListPagesDisplayTheTitleDisplayOptionDone")) + pageController.GetLabel("QuickViewDataCurrent").Replace("{current}", "1").Replace("{total}", "1")) + "');");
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
                // Closing the overlay reloads the list through FORM_FILTER_REFRESH_PAGE only when
                // the QV_REFRESH_PAGE hidden field has been set to "Y". It starts as "N".
                pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
                pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
                pageController.Write("  }");
                pageController.Write("}");
                // Loads the action form inside the open overlay. It swaps the link's href to the
                // form URL, clicks it so colorbox loads that URL, and puts the original href back
                // so the list link is unchanged. Then it shows Abort in place of Assign.
                pageController.Write("function assignAction(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  var processInstId = slideViewItemId.split('_')[0];");
                pageController.Write("  var activityInstId = slideViewItemId.split('_')[1];");
                pageController.Write("  var applicationId = slideViewItemId.split('_')[2];");
                pageController.Write("  var originalURL = slideViewItem.attr('href');");
                // The form URL carries the process and activity instance and, in delegation mode,
                // the delegator id. BACKURL_SUBMIT is the URL-encoded data-file view of the same
                // request, with the quick-view target, so the overlay can return there after
                // submitting.
                pageController.Write("  var assignActionURL = '" + pageController.ScriptPath + "?QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST='+processInstId+'&ID_ACTIVITY_INST='+activityInstId+'" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST=") + "'+processInstId+'&BACKTARGET_SUBMIT=QUICK_VIEW_ASSIGN';");
                pageController.Write("  slideViewItem.attr('href', assignActionURL);");
                pageController.Write("  slideViewItem.click();");
                pageController.Write("  slideViewItem.attr('href', originalURL);");
                pageController.Write("  $('#AssignAction').hide();");
                pageController.Write("  $('#AbortAssign').fadeIn();");
                pageController.Write("}");
                // Reopens the original data-file view by clicking the unchanged link and puts the
                // Assign button back.
                pageController.Write("function abortAssign(slideViewSectionName, slideViewItemId) {");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  slideViewItem.click();");
                pageController.Write("  $('#AbortAssign').hide();");
                pageController.Write("  $('#AssignAction').fadeIn();");
                pageController.Write("}");
                pageController.Write("</script>");
            }

            // ****************************************************************
            // Load JS of list
            // ****************************************************************
            pageController.Write("<script type=\"text/javascript\">");
            // editActivity and editProc fill FORM_PROCESS's QUERY and ids and post it. They rely
            // on FORM_PROCESS being rendered later in the body with these hidden fields.
            pageController.Write("function editActivity(lngID_PROCESS_INST, lngID_ACTIVITY_INST) {");
            pageController.Write("    document.getElementById('FORM_PROCESS').QUERY.value='ACTIVITY_INSTANCE_FORM';");
            pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("    document.getElementById('FORM_PROCESS').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
            pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");
            pageController.Write("function editProc(lngID_PROCESS_INST) {");
            pageController.Write("    document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_INSTANCE_FORM';");
            pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
            pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");
            // Clicking the current sort column flips between ASC and DESC. A new column starts at
            // ASC. SORTBYDATATYPE is cleared, so the server uses the plain GetListOfAssignment
            // query.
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

            // Same toggle as sortBy, but it also posts a data type. A non-empty SORTBYDATATYPE
            // makes the server use GetListOfAssignmentWithValue to sort by a process data value.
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
            pageController.Write("function openWindow(NOMFONC) {");
            pageController.Write("  openWin('Calendar',320,220)");
            pageController.Write("  document.getElementById('SHOWCALENDAR').NOMFONC.value=NOMFONC;");
            pageController.Write("  document.getElementById('SHOWCALENDAR').DATE_DEBUT.value=" +
                                 "document.getElementById('FORM_FILTER').DATE_DEBUT.value;");
            pageController.Write("  document.getElementById('SHOWCALENDAR').DATE_FIN.value=" +
                                 "document.getElementById('FORM_FILTER').DATE_FIN.value;");
            pageController.Write("  document.getElementById('SHOWCALENDAR').submit();");
            pageController.Write("}");
            pageController.Write("function returnDateBegin(returnDate){");
            pageController.Write("  document.getElementById('FORM_FILTER').DATE_DEBUT.value=" +
                                 "formatCalendarDateFromLang(returnDate)");
            pageController.Write("  document.getElementById('FORM_FILTER').PERIOD.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').SORTBY.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').ORDER.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').NBRECORD.value='';");
            pageController.Write("}");
            pageController.Write("function returnDateEnd(returnDate){");
            pageController.Write("  document.getElementById('FORM_FILTER').DATE_FIN.value=" +
                                 "formatCalendarDateFromLang(returnDate)");
            pageController.Write("  document.getElementById('FORM_FILTER').PERIOD.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').SORTBY.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').ORDER.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').SORTBYDATATYPE.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').NBRECORD.value='';");
            pageController.Write("}");

            // Fills FORM_DOWNLOAD's hidden fields and target frame and posts it. FORM_DOWNLOAD is
            // written below with DATASET_FILE_DOWNLOAD as its QUERY.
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
            // The token is registered only after the body tag is written, so it lands in the page
            // body.
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", token);
            // ****************************REFRESH PAGE CODE*****************************
            string sSecondaryCall = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=" +
                                    "sFilteredProcess;document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=" +
                                    "lngUserdelegator;" + "if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE)" +
                                    "!='undefined'){" + "     document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE.value=1;" +
                                    "}" + "if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE)" + "!='undefined'){" +
                                    "\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBYDATATYPE.value='';" + "}" +
                                    "if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY)!='undefined'){" +
                                    "\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').SORTBY.value='';" + "}" +
                                    "if(typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY)!='undefined'){" +
                                    "\t    document.getElementById('FORM_FILTER_REFRESH_PAGE').ORDERBY.value='';" + "}";
            // When refreshFilter runs, the secondary script sets the process and delegator on
            // FORM_FILTER_REFRESH_PAGE. It resets the page to 1 and clears the sort fields only
            // where the form has them, which the typeof checks test.
            Hashtable hashRequestFilter = new Hashtable
            {
                {"FILTER_PROCESSID", string.Empty},
                {"ID_USER_DELEGATOR", string.Empty}
            };

            // Helper.CreateJsRefreshFunction gets the function signature, form name, WFGEN_MAIN,
            // the secondary script and the filter hashtable, whose two keys start empty.
            Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null,
                                           sSecondaryCall, null, hashRequestFilter);

            // ********************HEADER*************************
            ShowHeader(pageController);
            // ***************************************************
            // GET DATA
            // ***************************************************

            var hashAdditionalsVars = new Hashtable();

            // Per-process mode: the columns come from the latest version of the named process,
            // limited to data the user may read.
            if (useProcessDataList)
            {
                // All searches every version state (null). ON searches "Y" and OFF searches "N".
                int processId = asyncltMngr.GetLastVersionProcessIdentifier(processName,
                    procStateMode.Equals("All") ? null : procStateMode.Equals("ON") ? "Y" : "N");

                if(processId == -1 && !procStateMode.Equals("All"))
                {
                    // No process found for the required state, seek in both process states
                    processId = asyncltMngr.GetLastVersionProcessIdentifier(processName, null);
                }

                // The architecture dataset describes the process data columns: NAME, DESCRIPTION,
                // ID_DATATYPE, DISP_SIZE and the FORMAT_* values used below.
                dsArchitecture = asyncltMngr.GetProcessDataList(processId);

                dictCustomFields = new Dictionary<string, int>();

                // Walks backwards so that deleting row i cannot shift the rows still to be
                // checked.
                for (int i = dsArchitecture.Tables[0].Rows.Count - 1; i >= 0; i--)
                {
                    // Rows the effective user may not read are deleted and skipped, so they never
                    // enter dictCustomFields and never become columns.
                    if(pageController.IsDelegationMode ? 
                        !pageController.DelegatedUserIdentity.HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(dsArchitecture.Tables[0].Rows[i], "ID_RELDATA", -1))
                        : !pageController.CurrentUserIdentity.HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(dsArchitecture.Tables[0].Rows[i], "ID_RELDATA", -1)))
                    {
                        dsArchitecture.Tables[0].Rows[i].Delete();
                        continue;
                    }

                    // Duplicate names are ignored, so each name makes at most one column.
                    if (!dictCustomFields.ContainsKey(DataAccess.GetStringFieldValue(
                        dsArchitecture.Tables[0].Rows[i], "NAME")))
                    {
                        dictCustomFields.Add(DataAccess.GetStringFieldValue(
                            dsArchitecture.Tables[0].Rows[i], "NAME"), -1);
                    }
                }

                // AcceptChanges commits the deletions, so the rows refused above leave the table
                // before the view is built.
                if (dsArchitecture.HasChanges())
                {
                    dsArchitecture.Tables[0].AcceptChanges();
                }

                // The view must be sorted on NAME because dvRelData.Find(fieldName) below searches
                // on the sort key. Without this sort Find throws.
                dvRelData = dsArchitecture.Tables["WFRELDATA"].DefaultView;
                dvRelData.Sort = "NAME ASC";
            }
            else
            {
                // With no fixed process, columns come from the comma-separated
                // PortalCommonProcessDataNameList setting. A missing or empty setting means no
                // extra columns.
                useCommonProcessList = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"]);

                if (useCommonProcessList)
                {
                    // Lista de nombres de datos comunes
                    dictCustomFields = new Dictionary<string, int>();
                    // Empty entries are removed and names are trimmed. For example "AMOUNT,
                    // CLIENT,,AMOUNT" gives the keys AMOUNT and CLIENT.
                    foreach (string propertyName in ConfigurationManager.AppSettings["PortalCommonProcessDataNameList"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!dictCustomFields.ContainsKey(propertyName.Trim()))
                        {
                            dictCustomFields.Add(propertyName.Trim(), -1);
                        }
                    }

                    // Looks up the architecture rows for those names. Names with no row later stay
                    // at -1 and get no column.
                    dsArchitecture = asyncltMngr.GetCommonProcessDataList(new List<string>(dictCustomFields.Keys));
                    dvRelData = dsArchitecture.Tables["WFRELDATA"].DefaultView;
                    dvRelData.Sort = "NAME ASC";
                }
            }

            // REQUEST FILTER DATE
            hashAdditionalsVars.Add("DATE", dateCheck);

            // REQUEST FILTER MIN DATE
            hashAdditionalsVars.Add("DATE_FROM", dateFrom);

             // REQUEST FILTER MAX DATE
            hashAdditionalsVars.Add("DATE_TO", dateTo);

            // The same hashtable is passed to the count, list and subquery calls, so all three
            // filter identically. The date bounds stay MinValue when unset.
            hashAdditionalsVars.Add("ID_STATE", idState);

            // REQUEST FILTER OWNER USER ID
            hashAdditionalsVars.Add("ID_USER", user_ID);

            // In delegation mode a partial delegation limits the list to the delegated user's
            // participant processes ("-1" when there are none), and TEST is always "N" whatever
            // the state filter says.
            if (pageController.IsDelegationMode)
            {
                if (!pageController.DelegatedUserIdentity.IsFullyDelegated)
                {
                    hashAdditionalsVars.Add("DELEGATE_PROCESS_LIST",
                        pageController.DelegatedUserIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",",
                        pageController.DelegatedUserIdentity.ProcessesAsParticipant.Keys) : "-1");
                }
                hashAdditionalsVars.Add("TEST", "N");
            }
            else
            {
                // Outside delegation, ON adds TEST "Y" and OFF adds "N". All adds no TEST key, so
                // both kinds are listed.
                if (procStateMode.Equals("ON"))
                {
                    hashAdditionalsVars.Add("TEST", "Y");
                }
                else if (procStateMode.Equals("OFF"))
                {
                    hashAdditionalsVars.Add("TEST", "N");
                }
            }

            // The count comes first. The page query runs only when something matches, so dsList
            // stays null for an empty result.
            int lngCountRow = asyncltMngr.CountListOfAssignment(hasProcess,
                processName, hashAdditionalsVars);

            if (lngCountRow > 0)
            {
                // An empty SORTBYDATATYPE sorts on a list column. A data type means SORTBY names a
                // process data field and the value-aware query is used.
                dsList = string.IsNullOrEmpty(sortByDataType) ? 
                    asyncltMngr.GetListOfAssignment(absolutePage,
                    pageController.PortalListPageSize,
                    hasProcess,
                    processName,
                    sortBy,
                    order,
                    hashAdditionalsVars)
                    :
                    asyncltMngr.GetListOfAssignmentWithValue(absolutePage,
                    pageController.PortalListPageSize,
                    hasProcess,
                    processName,
                    sortBy,
                    order,
                    sortByDataType,
                    hashAdditionalsVars);

                // CountPages turns the row count into a page count. Paging controls appear only
                // from 2 pages up.
                lngMaxPage = pageController.CountPages(lngCountRow);
            }
            
            // FORM_DOWNLOAD posts file downloads into the WFGEN_SECURED_DOWNLOAD_FRAME target.
            // downloadFile fills ID_PROCESS, ID_RELDATA, ID_DATASET, NUM_VALUE, ATTACHMENT and the
            // target first.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_DOWNLOAD\" action=\"" +
                pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
            pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
            pageController.RegisterHiddenField("ID_DATASET", string.Empty);
            pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
            pageController.RegisterHiddenField("NO_CHARSET", "Y");
            pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
            pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", delegatorUserId);
            pageController.RegisterHiddenField("ATTACHMENT", "N");
            pageController.Write("</form>");

            // FORM_PROCESS is the post target for editActivity and editProc, which overwrite QUERY
            // and the instance ids before submitting.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_PROCESS\" action=\"" +
                pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
            pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
            pageController.RegisterHiddenField("VERSION", string.Empty);
            pageController.RegisterHiddenField("ID_PROCESS_INST", string.Empty);
            pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
            pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", delegatorUserId);
            pageController.Write("</form>");

            if (pageController.PortalQuickViewEnabled)
            {
                // Shared hidden state for the quick-view script: current section and item, the
                // refresh flag read on close, and an edit-mode flag.
                pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
                pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
                pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
                pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
            }

            // ***************************************************
            // HEADER
            // ***************************************************
            pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // GetCountedLabel receives the total row count, not the rows on this page.
            pageController.Write("<td class=\"Counter\"><span class=\"Label\">" +
                                 pageController.GetCountedLabel("AssignmentListPagesShowListRequestsFound", lngCountRow) +
                                 "</span></td>");

            // With fewer than two pages an empty cell keeps the header layout. Otherwise Paging
            // writes the controls bound to FORM_FILTER.
            if (lngMaxPage < 2)
            {
                pageController.Write("<td class=\"Paging\">&nbsp;</td>");
            }
            else
            {
                pageController.Paging("ACTIVITY_INSTANCE_ASSIGN_LIST", absolutePage, lngMaxPage, "FORM_FILTER");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // ***************************************************
            // BODY
            // ***************************************************

            if (lngCountRow > 0)
            {
                bool showDueDates; // Security filter

                // In per-process mode the due-date column appears only if at least one row on this
                // page has a DATE_LIMIT. For all processes it is always shown.
                if (useProcessDataList)
                {
                    showDueDates = dsList.Tables["WFPROCESS_INST"].Select("DATE_LIMIT IS NOT NULL").Length != 0;
                }
                else
                {
                    showDueDates = true;
                }

                pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");

            // Header order must match the row cells written below: request no, process
            // (all-processes mode only), assignment, state-specific dates or assignee, process
            // data columns, and a closing blank column.
            pageController.ShowListColHeader("ID_PROCESS_INST",
                pageController.GetLabel("AssignmentListPagesShowListColHeaderRequestNo"), "80px", order, sortBy, "Text");
                if (pageController.PortalDisplayCodeNames)
                {
                    // The process column is left out when a process is fixed, because every row
                    // would show the same process. The row loop uses the matching processName
                    // test.
                    if (!useProcessDataList)
                        pageController.ShowListColHeader("PNAME",
                            pageController.GetLabel("AssignmentListPagesShowListColHeaderProcess"), "260px", order, sortBy, "Text");

                pageController.ShowListColHeader("NAME",
                    pageController.GetLabel("AssignmentListPagesShowListColHeaderAssignment"), "300px", order, sortBy, "Text");
                }
                else
                {
                    if (!useProcessDataList)
                    pageController.ShowListColHeader("PDESCRIPTION",
                        pageController.GetLabel("AssignmentListPagesShowListColHeaderProcess"), "260px", order, sortBy, "Text");

                pageController.ShowListColHeader("DESCRIPTION",
                    pageController.GetLabel("AssignmentListPagesShowListColHeaderAssignment"), "300px", order, sortBy, "Text");
                }

                // Open lists show the open date, labelled "created" in per-process mode, and the
                // due date when showDueDates is set. Closed lists show the assignee and the
                // assignment date.
                if (idState.Equals("open"))
                {
                pageController.ShowListColHeader("DATE_OPEN",
                    !useProcessDataList ? pageController.GetLabel("AssignmentListPagesShowListColHeaderDateOpen") : pageController.GetLabel("AssignmentListPagesShowListColHeaderCreated"), "125px", order, sortBy, "Date");
                    if (showDueDates)
                    {
                        pageController.ShowListColHeader("DATE_LIMIT",
                            pageController.GetLabel("AssignmentListPagesShowListColHeaderTimeLimit"), "125px", order, sortBy, "Date");
                    }
                }

                if (!idState.Equals("open"))
                {
                    pageController.ShowListColHeader("ID_USER_ASSIGNEE",
                        pageController.GetLabel("AssignmentListPagesShowListColHeaderIdUserAssign"), "150px", order, sortBy, "Text");
                    pageController.ShowListColHeader("DATE_ASSIGN",
                        pageController.GetLabel("AssignmentListPagesShowListColHeaderDateAssign"), "125px", order, sortBy, "Date");
                }

                if (useProcessDataList || useCommonProcessList)
                {
                    // Iterates over a copy of the keys, because the loop body assigns to
                    // dictCustomFields and a dictionary's key collection cannot be enumerated
                    // while it is being changed.
                    foreach (string fieldName in new List<string>(dictCustomFields.Keys))
                    {
                        // Stores the name's row index in dvRelData for reuse in every row. Only
                        // names that are found (index other than -1) get a header.
                        if ((dictCustomFields[fieldName] = dvRelData.Find(fieldName)) != -1)
                        {
                            string name = DataAccess.GetStringFieldValue(dvRelData[dictCustomFields[fieldName]], "NAME");
                            string displayName = DataAccess.GetStringFieldValue(dvRelData[dictCustomFields[fieldName]],
                                "DESCRIPTION", string.Empty);
                            string idDataType = DataAccess.GetStringFieldValue(dvRelData[dictCustomFields[fieldName]], "ID_DATATYPE");
                            // DISP_SIZE sets the column width and falls back to
                            // PortalDefaultProcessDataColumnSize when it is empty.
                            int dispSize = DataAccess.GetInt32FieldValue(dvRelData[dictCustomFields[fieldName]],
                                "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);

                            pageController.ShowListColHeaderData(name, idDataType, displayName, dispSize.ToString(), order, sortBy);

                            // FILE columns with quick view enabled get their own colorbox binding
                            // on rel "QV_ASSIGN_<name>". It is gathered in script and written
                            // after the table once the links exist.
                            if (pageController.PortalQuickViewEnabled && idDataType == "FILE")
                            {
                                script += "$(\"a[rel='QV_ASSIGN_" + name + "']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); }, closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage, current:'" + StringsHelper.FormatUnicodeStringToHexa(displayName + pageController.GetLabel("QuickViewDataCurrent")) + "'});\n";
                                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                                {
                                    script += "$(\"a[rel='QV_ASSIGN_" + name + "']\").mouseenter(function(){ $(this).click(); });\n";
                                }
                            }
                        }
                    }
                }

                // Closing blank column. Every row ends with a matching blank cell.
                pageController.ShowListColHeader(null, "&nbsp;", string.Empty, "Text");
                pageController.Write("</tr>");

                // Process data values are loaded only when there are extra columns to fill.
                if (useProcessDataList || useCommonProcessList)
                {
                    var helper = new Selnotec.Workflow.Processes.Runtime.Helper(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                    // The cut-off comes from ApplicationSqlInFilterMaxItems, or 1000 when the
                    // setting is missing or not an integer. Above it the values are selected with
                    // an EXISTS subquery instead of a list of instance ids.
                    if (dsList.Tables[0].Rows.Count > (int.TryParse(ConfigurationManager.AppSettings[
                        "ApplicationSqlInFilterMaxItems"], out int maxItems) ? maxItems : 1000))
                    {
                        // The subquery reuses the same filters as the list and returns its own
                        // parameters, which go to GetRequestData with the EXISTS criterion.
                        var subQuery = asyncltMngr.GetSQLQueryForRequestIdOfMyActionAssignments(hasProcess,
                            processName, hashAdditionalsVars, out Hashtable subQueryParameters);
                        var filters = new FilterCriteriaCollection();
                        filters.Add(new FilterCriteria("EXISTS_PROCESS_DATA", subQuery, ComparisonOperators.Exists));

                        dsProcessData = helper.GetRequestData(filters, subQueryParameters);
                    }
                    else
                    {
                        // Below the cut-off, the ID_PROCESS_INST values of the page's rows are
                        // passed as the instance id list.
                        dsProcessData = helper.GetRequestData(null, null, null,
                            Helper.GetProcessInstIdListFromTable(dsList.Tables[0], "ID_PROCESS_INST"));
                    }

                    // GetClientRequestsData combines values, architecture and list into a DATA
                    // table, with the "QV_ASSIGN_" prefix. Its view is sorted on PROCESS_INST so
                    // rows can be found by instance id.
                    dsData = Helper.GetClientRequestsData(pageController, dsProcessData, dsArchitecture, dsList, false, "QV_ASSIGN_");
                    dvValues = dsData.Tables["DATA"].DefaultView;
                    dvValues.Sort = "PROCESS_INST ASC";                
                }

                // One table row per assignment, in the order the list query returned.
                foreach (DataRowView rowView in dsList.Tables["WFPROCESS_INST"].DefaultView)
                {
                    // Rows alternate between "" and "Alternate" as the suffix on each cell's CSS
                    // class, starting with the plain class.
                    string TrClass = alternated ? "Alternate" : string.Empty;
                    alternated = !alternated;

                    int processInstId = DataAccess.GetInt32FieldValue(rowView, "ID_PROCESS_INST", -1);
                    string processDescription = DataAccess.GetStringFieldValue(rowView,
                        pageController.PortalDisplayCodeNames ? "PNAME" : "PDESCRIPTION");
                    // Missing dates come back as DateTime.MinValue, which the due-date cell checks
                    // before it formats anything.
                    DateTime dateOpen = DataAccess.GetDateTimeFieldValue(rowView, "DATE_OPEN", DateTime.MinValue);
                    DateTime dateLimit = DataAccess.GetDateTimeFieldValue(rowView, "DATE_LIMIT", DateTime.MinValue);
                    DateTime dateAssign = DataAccess.GetDateTimeFieldValue(rowView, "DATE_ASSIGN", DateTime.MinValue);
                    int idUserAssignee = DataAccess.GetInt32FieldValue(rowView, "ID_USER_ASSIGNEE", -1);
                    int idActivityInst = DataAccess.GetInt32FieldValue(rowView, "ID_ACTIVITY_INST", -1);
                    int idApplication = DataAccess.GetInt32FieldValue(rowView, "ID_APPLICATION", -1);
                    bool isTest = DataAccess.GetStringFieldValue(rowView, "TEST") == "Y";

                    // The activity text is the code name, or "<activity instance>-<description>"
                    // when code names are off.
                    string name;
                    if (pageController.PortalDisplayCodeNames)
                    {
                        name = DataAccess.GetStringFieldValue(rowView, "ACTIVITY_NAME");
                }
                else
                {
                    name = idActivityInst + "-" + DataAccess.GetStringFieldValue(rowView, "DESCRIPTION");
                    }

                    pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" " +
                                         "onmouseout=\"this.className='ListRow'\">");

                    if (pageController.PortalQuickViewEnabled)
                    {
                        // With quick view the icon becomes a colorbox link to the request's data
                        // file. Its rev "processInst_activityInst_application" must match the
                        // hidden field ids below and the split in the script. The number itself
                        // still opens the request form.
                        pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                             "<span class=\"Label\">" +
                                             "<a class=\"Link\" href=\"" + pageController.ScriptPath +
                                             "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) +
                                             "&ID_PROCESS_INST=" + Convert.ToString(processInstId) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "\" rel=\"QV_ASSIGN\" rev=\"" + processInstId.ToString() + "_" + idActivityInst.ToString() + "_" + idApplication.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (isTest ? "processtest_s.svg\">" : "process_s.svg\">") + "</a><a class=\"Link\" title=\"" + pageController.GetLabel("AssignmentListPagesShowListRowToolTip") +
                                             "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\">" +
                                             processInstId.ToString() + "</a></span>" +
                                             "</td>");
                        // The descriptions are shortened to 50 characters for the overlay title.
                        // Ids follow "QV_ASSIGN_<rev>_PDESC" and "_ADESC", as getColorBoxTitle
                        // expects.
                        pageController.RegisterHiddenField("QV_ASSIGN_" + processInstId.ToString() + "_" + idActivityInst.ToString() + "_" + idApplication.ToString() + "_PDESC", StringsHelper.Ellipses(DataAccess.GetStringFieldValue(rowView, "PDESCRIPTION"), 50));
                        pageController.RegisterHiddenField("QV_ASSIGN_" + processInstId.ToString() + "_" + idActivityInst.ToString() + "_" + idApplication.ToString() + "_ADESC", StringsHelper.Ellipses(DataAccess.GetStringFieldValue(rowView, "DESCRIPTION"), 50));
                        // "N" for open lists enables the Assign button in the overlay footer. Any
                        // other state gives "Y".
                        pageController.RegisterHiddenField("QV_ASSIGN_" + processInstId.ToString() + "_" + idActivityInst.ToString() + "_" + idApplication.ToString() + "_DONE", idState.Equals("open") ? "N" : "Y");
                    }
                    else
                    {
                        // Without quick view, icon and number are one link to the request form.
                        pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                             "<span class=\"Label\">" +
                                             "<a class=\"Link\" title=\"" + pageController.GetLabel("AssignmentListPagesShowListRowToolTip") +
                                             "\" href=\"javascript:{editProc(" + processInstId.ToString() + ")}\">" +
                                             "<img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath +
                                             (isTest ? "processtest_s.svg\">" : "process_s.svg\">") + processInstId.ToString() + "</a></span>" +
                                             "</td>");
                    }
                
                // Same condition as the process column header (useProcessDataList is true exactly
                // when processName is non-empty), so cells stay under their headers.
                if (string.IsNullOrEmpty(processName))
                {
                        // The full description goes in an encoded title, and the visible text is
                        // shortened to 50 characters.
                        pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                             "<span class=\"Label\" title=\"" +
                                              HttpUtility.HtmlEncode(processDescription) +
                                              "\">" + StringsHelper.Ellipses(processDescription, 50) + "</span>" +
                                             "</td>");
                }

                    // Both the icon and the shortened name open the action form through
                    // editActivity.
                    pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                         "<span class=\"Label\">" +
                                         "<a class=\"Link\" title=\"" +
                                         pageController.GetLabel("AssignmentListPagesShowListActionInformation") + "\"" +
                                         " href=\"javascript:{editActivity(" + processInstId.ToString() + "," +
                                         idActivityInst.ToString() + ")}\"><img class=\"Icon\" border=\"0\" src=" +
                                         pageController.ImagesFolderPath + "activity_s.svg></a>" +
                                         "<a class=\"Link\" title=\"" +
                                         pageController.GetLabel("AssignmentListPagesShowListActionInformation") + "\"" +
                                         " href=\"javascript:{editActivity(" + processInstId.ToString() + "," +
                                         idActivityInst.ToString() + ")}\">" + StringsHelper.Ellipses(name, 50) + "</a></span>" +
                                         "</td>");

                    if (idState.Equals("closed"))
                    {
                        // A user identity is loaded for each closed row, one per assignee, to get
                        // first and last name for the calling card.
                        var userIdentity = new WorkflowUserIdentity(idUserAssignee,
                            pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                        pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                             "<span class=\"Label\">");

                        Helper.CallingCard(pageController, idUserAssignee, userIdentity.Firstname,
                            userIdentity.Lastname, false, pageController.PortalEnableCallingCard);

                        pageController.Write("</span>" +
                                             "</td>");

                    // The assignment date is shown in local time with the short date and time
                    // patterns.
                    pageController.Write("<td class=\"CellDate" + TrClass + "\">" +
                                          "<span class=\"Label\">" +
                                          pageController.FormatUtcToLocal(dateAssign,
                                          pageController.DateTimeFormat.ShortDatePattern + " " +
                                          pageController.DateTimeFormat.ShortTimePattern) + "</span>" +
                                         "</td>");
                }

                    if (idState.Equals("open"))
                    {
                        pageController.Write("<td class=\"CellDate" + TrClass + "\">" +
                                             "<span class=\"Label\">" +
                                         pageController.FormatUtcToLocal(dateOpen,
                                         pageController.DateTimeFormat.ShortDatePattern + " " +
                                         pageController.DateTimeFormat.ShortTimePattern) + "</span>" +
                                             "</td>");

                        // This cell is written whenever showDueDates is true, even when this row
                        // has no limit, so the columns stay aligned. Empty rows get a blank label.
                        if (showDueDates)
                        {
                            pageController.Write("<td class=\"CellText" + TrClass + "\">", false);

                        // Check if value exists
                        if (dateLimit != DateTime.MinValue && dateOpen != DateTime.MinValue)
                        {
                            // Helper.DisplayDateLimit gets both the limit and the open date. Rows
                            // lacking either value show a blank.
                            Helper.DisplayDateLimit(pageController, dateLimit, dateOpen, false);
                        }
                        else
                        {
                                pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
                            }

                            pageController.Write("</td>");
                        }
                    }

                    // Values exist only when process data was loaded and DATA has rows. A request
                    // with no matching row gets no value cells.
                    if (dsData != null && dsData.Tables["DATA"].Rows.Count > 0)
                    {
                        int rowValue = dvValues.Find(processInstId);

                        if (rowValue != -1 && dictCustomFields != null)
                        {
                            foreach (string fieldName in dictCustomFields.Keys)
                            {
                                // Only names whose header was written (index other than -1) get a
                                // cell, which keeps each value under its header.
                                if (dictCustomFields[fieldName] != -1)
                                {
                                    string formatString = DataAccess.GetStringFieldValue(dvRelData[dictCustomFields[fieldName]],
                                        "FORMAT_STRING");
                                    string cultureName = DataAccess.GetStringFieldValue(dvRelData[dictCustomFields[fieldName]],
                                        "FORMAT_CULTURE");
                                    int precision = DataAccess.GetInt32FieldValue(dvRelData[dictCustomFields[fieldName]],
                                         "FORMAT_PRECISION", 0);
                                    int timezone = DataAccess.GetInt32FieldValue(dvRelData[dictCustomFields[fieldName]],
                                         "FORMAT_TIMEZONE", 0);
                                    string dataType = DataAccess.GetStringFieldValue(
                                        dvRelData[dictCustomFields[fieldName]], "ID_DATATYPE", string.Empty);

                                    // An empty value gives a blank cell whatever the data type.
                                    if (string.IsNullOrEmpty(DataAccess.GetStringFieldValue(
                                        dvValues[rowValue], fieldName)))
                                {
                                    pageController.Write("<td class=\"CellText" + TrClass +
                                                         "\"><span class=\"Label\">&nbsp;</span></td>");
                                }
                                    else if (dataType.Equals("NUMERIC"))
                                {
                                    // A numeric value that does not parse as double gives a blank
                                    // numeric cell instead of raw text.
                                    if (double.TryParse(DataAccess.GetStringFieldValue(dvValues[rowValue], fieldName,
                                            string.Empty),
                                            out double numericValue))
                                    {
                                        pageController.Write("<td class=\"CellNumeric" + TrClass + "\">" +
                                                             "<span class=\"Label\">" +
                                                             Helper.DisplayProcessDataNumeric(pageController,
                                                                 numericValue,
                                                                 formatString, precision, cultureName) +
                                                             "</span>" +
                                                             "</td>");
                                    }
                                    else
                                    {
                                        pageController.Write("<td class=\"CellNumeric" + TrClass +
                                                             "\"><span class=\"Label\">&nbsp;</span></td>");
                                    }
                                }
                                    else if (dataType.Equals("TEXT"))
                                {
                                        // Text length comes from DISP_SIZE: below 24 only 3
                                        // characters are shown, otherwise one per 5 width units.
                                        // For example DISP_SIZE 120 shows 24 characters and 20
                                        // shows 3.
                                        int displayChars = DataAccess.GetInt32FieldValue(dvRelData[dictCustomFields[fieldName]],
                                            "DISP_SIZE", pageController.PortalDefaultProcessDataColumnSize);

                                        if (displayChars < 24)
                                        {
                                            displayChars = 3;
                                        }
                                        else
                                        {
                                            displayChars = displayChars / 5;
                                        }

                                        // The full value stays in the encoded title attribute, so
                                        // the shortened text can still be read on hover.
                                        string stringValue = DataAccess.GetStringFieldValue(dvValues[rowValue], fieldName,
                                        string.Empty);

                                        pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                                         "<span class=\"Label\" title=\"" +
                                                         HttpUtility.HtmlEncode(stringValue) +
                                                         "\">" +
                                                         Helper.DisplayProcessDataText(pageController, stringValue, displayChars) +
                                                         "</span>" +
                                                         "</td>");
                                }
                                    else if (dataType.Equals("DATETIME"))
                                {
                                    // A value that does not parse as a date gives a blank date
                                    // cell.
                                    if (DateTime.TryParse(DataAccess.GetStringFieldValue(dvValues[rowValue], fieldName,
                                            string.Empty),
                                            out DateTime dateTimeValue))
                                    {
                                        pageController.Write("<td class=\"CellDate" + TrClass + "\"", false);
                                        // The tooltip adds the time zone on a new line: the data's
                                        // own zone when FORMAT_TIMEZONE is above 0, otherwise the
                                        // current user's zone.
                                        pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController,
                                            dateTimeValue, formatString, cultureName, timezone) +
                                            (timezone > 0 ? "\n" + TimeZoneInformation.GetTimeZone(timezone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) +
                                            "\">", false);
                                        pageController.Write("<span class=\"Label\">" +
                                            Helper.DisplayProcessDataDateTime(pageController,
                                            dateTimeValue, formatString, cultureName, timezone) + "</span></td>");
                                    }
                                    else
                                    {
                                        pageController.Write("<td class=\"CellDate" + TrClass +
                                                             "\"><span class=\"Label\">&nbsp;</span></td>");
                                    }
                                }
                                else
                                {
                                    // Any other data type prints the field's string value in a
                                    // text cell.
                                    pageController.Write("<td class=\"CellText" + TrClass + "\">" +
                                         "<span class=\"Label\">" +
                                         DataAccess.GetStringFieldValue(dvValues[rowValue], fieldName,
                                             string.Empty) + "</span>" +
                                         "</td>");
                                }
                                }
                            }
                        }
                    }

                    pageController.Write("<td class=\"CellText" + TrClass + "\"><span class=\"Label\">&nbsp;</span></td>");
                    pageController.Write("</tr>");
                }

                pageController.Write("</table>");
            }

            // The FILE-column colorbox bindings collected during the headers run on document
            // ready, after every row's links are in the page.
            if (!string.IsNullOrEmpty(script))
            {
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("$(document).ready(function(){");
                pageController.Write(script, true);
                pageController.Write("});");
                pageController.Write("</script>");
            }

            // ***************************************************
            // FOOTER
            // ***************************************************
            pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Footer paging repeats the header's rule: controls only from two pages up.
            if (lngMaxPage < 2)
            {
                pageController.Write("<td class=\"Paging\"></td>");
            }
            else
            {
                pageController.Paging("ACTIVITY_INSTANCE_ASSIGN_LIST", absolutePage, lngMaxPage, "FORM_FILTER");
            }
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // ***************************************************
            pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");
            pageController.Write("</body></html>");

            // ***************************************************
            // CLOSE DATA SETS & DATA VIEWS
            // ***************************************************
            if (dvValues != null) dvValues.Dispose();
            // Disposes only the views and datasets that were created, since each stays null on
            // paths that skip it.
            if (dsData != null) dsData.Dispose();
            if (dsList != null) dsList.Dispose();
            if (dvRelData != null) dvRelData.Dispose();
            if (dsArchitecture != null) dsArchitecture.Dispose();
            if (dsProcessData != null) dsProcessData.Dispose();
        }

        #endregion ShowList method
    }
}
