/*
 * Renders the portal's statistics data-report pages: a filter form, the resulting request list
 * with its CSV and tab-separated exports, and a window for picking which process data columns the
 * list shows. ShowForm posts its FORM_FILTER back with filter fields that ShowList reads under the
 * same names. Its FORM_DATA opens the column picker rendered by DisplayDataSelectionWindow inside
 * a LISTDATAWIN window. The picker's script returns the chosen names through the opener's
 * setDataList, which stores them in DATA_LIST_SELECTED and resubmits the filter form. Each of the
 * three methods first rejects users who are neither administrator, process folder manager nor
 * process supervisor, then builds a DataReportManager according to the licence edition, and writes
 * HTML or export text directly through the PageController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static page renderers and keeps no state between calls; each method reads
    /// everything it needs from the request through the PageController it receives and writes its
    /// output through that same object.
    /// </summary>
    public class DataReportPages
    {
        /// <summary>
        /// Writes the filter page. It reads the current filter values from the request, loads the
        /// processes the user may report on and the list of sub-states, then emits the head
        /// scripts, three forms and the dialog setup. Every value read here is echoed back into a
        /// field, so a resubmit keeps the user's choices. FORM_FILTER posts to the same script and
        /// carries every field ShowList reads; FORM_DATA targets a separate window for the column
        /// picker.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            // All three start as null. dataTable is filled by one of the role branches below and
            // tblSubBuiltInStates by GetAllSubState. dsSubBuiltInStates is filled only when a
            // process name is known; otherwise it reaches BuildDataRelevantSection as null.
            DataTable dataTable = null , tblSubBuiltInStates = null;
            DataSet dsSubBuiltInStates = null;
            DataReportManager drmDataReportManager;
            // The token is taken before the role check and is written out later as the
            // WFGEN_CSRF_TOKEN hidden field, right after the page header is built.
            string csrfToken = pageController.GetDalviVioCsrfToken(true);
            // A user needs at least one of the three roles; without one, only the error message is
            // written and nothing else is rendered. The same three-role test opens ShowList and
            // DisplayDataSelectionWindow. Passing it also guarantees that one of the three
            // process-list branches below assigns dataTable, so dataTable is never null where the
            // dropdown and version list use it.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // PERIOD holds a preset code: either d followed by a pair of tick offsets, as in
            // d,0;864000000000, or m followed by a month number, as in m,3. Empty means the manual
            // DATE_START and DATE_CLOSE fields apply. ShowList turns these codes into date ranges.
            string portalDateFilter = pageController.GetHttpParameter("PERIOD", string.Empty);
            // Absent dates fall back to DateTime.MinValue, which the date inputs further down
            // render as an empty box rather than as a date.
            DateTime portalDateStart = pageController.GetDateTimeHttpParameter("DATE_START", DateTime.MinValue);
            DateTime portalDateClose = pageController.GetDateTimeHttpParameter("DATE_CLOSE", DateTime.MinValue);
            // The ISO copies are only carried back into hidden fields here. ShowList prefers them
            // over DATE_START and DATE_CLOSE whenever either ISO value is present.
            string portalDateStartISO = pageController.GetHttpParameter("DATE_START_ISO", string.Empty);
            string portalDateCloseISO = pageController.GetHttpParameter("DATE_CLOSE_ISO", string.Empty);
            string searchFilterProcessName = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
            // ALL means every version. Any other value is treated as a version number, and
            // ShowList converts it with Convert.ToInt32 on the limited-supervisor path.
            string searchFilterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
            // TEST selects the request mode: ALL, Y or N, matching the three options of the mode
            // select, whose labels mark Y as test requests and N as real ones.
            string searchProcessMode = pageController.GetHttpParameter("TEST", "ALL");
            // -1 means no process id was posted. A real id makes the page look up the process name
            // and replace the process dropdown with a hidden FILTER_PROCESS field.
            int searchFilterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            string searchRequester = pageController.GetHttpParameter("REQUESTER", string.Empty);
            // PROCESS_SUBSTATE holds ALL, allExceptClosedAborted, or one STATE_SUBSTATE value
            // taken from GetAllSubState.
            string searchProcessState = pageController.GetHttpParameter("PROCESS_SUBSTATE", "ALL");
            // Holds the comma-separated names of the process data chosen in the column picker; an
            // empty value means ShowList lists every relevant data of the process.
            string portalDisplayedData = pageController.GetHttpParameter("DATA_LIST_SELECTED", string.Empty);
            // Sort column and direction are only carried through FORM_FILTER's hidden fields here;
            // ShowList applies them to the query and to the column headers.
            string portalSortColumn = pageController.GetHttpParameter("REQUESTSORTBY", "PROCESS_INST_ID");
            string portalColumnOrder = pageController.GetHttpParameter("REQUESTORDERBY", "ASC");
            // to remove condition from session 
            string delData = pageController.GetHttpParameter("DELROW", string.Empty);

            // remove all the textual dashes from the interpreted query, since dashes in SQL mean "start of a comment" and could be used
            // to break the semantic of the actual query.
            searchFilterProcessName = searchFilterProcessName.Replace("--", string.Empty);

            // Filled only when a process is selected. Each entry is keyed by version number and
            // captioned with a V prefix, so key 3 is shown as V3.
            KeyedList listProcessVersions = new KeyedList();

            // Distributed and Enterprise editions build the manager over the lists of provider
            // names and connection strings, plus the distributed statistics setting. Every other
            // case, including a null LicenseProperties, uses the single provider and connection
            // string. ShowList and DisplayDataSelectionWindow repeat the same choice, so a change
            // here belongs in all three.
            if ( pageController.LicenseProperties != null &&
                 (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Distributed || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise))
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // An explicit process id wins over any FILTER_PROCESS name in the request, because the
            // looked-up name overwrites it.
            if (searchFilterProcessId != -1)
            {
                searchFilterProcessName = drmDataReportManager.GetProcessNameById(searchFilterProcessId);
            }

            // The chosen version takes part in the id lookup, so the relevant data loaded here
            // belongs to that version, or to whatever id GetProcessIdByProcessName returns when
            // ALL is chosen.
            if (!string.IsNullOrEmpty(searchFilterProcessName))
            {
                int lngFilterProcessId = drmDataReportManager.GetProcessIdByProcessName(searchFilterProcessName, searchFilterProcessVersion, false);
                // This DataSet feeds the process-data condition section near the end of the form;
                // it stays null when no process is selected.
                dsSubBuiltInStates = drmDataReportManager.GetRelevantData(lngFilterProcessId);
            }
            
            // process list
            if (pageController.CurrentUserIdentity.IsAdministrator)
            {
                // All process are selectables,so no fillter
                dataTable = drmDataReportManager.GetProcessesInFolderOrCategory("--", "--", false, null, false, null, pageController.PortalDisplayCodeNames);
            }
            else if (pageController.CurrentUserIdentity.IsProcessFolderManager)
            {
                // Process manager can see all the processes in their folder
                dataTable = drmDataReportManager.GetProcessesInFolderOrCategory("--", "--", false, null, true, pageController.CurrentUserIdentity.ProcessFoldersAsManager, pageController.PortalDisplayCodeNames);
                // if he is also a super user, then we add the processes where he is supervisor, and which might not be in the above list
                if (pageController.CurrentUserIdentity.IsProcessSupervisor)
                {
                    // The supervisor list is fetched on its own and merged into the manager's
                    // table. It is then disposed, since only dataTable is used afterwards.
                    DataTable tempDataTable = drmDataReportManager.GetProcessesInFolderOrCategory("--", "--", true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
                    dataTable.Merge(tempDataTable);
                    tempDataTable.Dispose();
                }
            }
            else if (pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                // Supervisor can see only the processes in their list
                dataTable = drmDataReportManager.GetProcessesInFolderOrCategory("--", "--", true, pageController.CurrentUserIdentity.ProcessesAsSupervisor, false, null, pageController.PortalDisplayCodeNames);
            }

            // Each sub-state row becomes one option of the request status select, whatever process
            // is selected.
            tblSubBuiltInStates = drmDataReportManager.GetAllSubState();

            // Starts the page with the home title label. The head stays open for the inline
            // scripts and is closed by the explicit </head> written after them.
            pageController.BuildHtmlHeader(pageController.GetLabel("HomeHeaderTitle"), false, true, true, "HTML 5", true, false, true, "statsdataform");            
            // The Version query string is appended to the script and stylesheet URLs, so a new
            // Version value makes browsers request fresh copies instead of cached ones.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<meta HTTP-EQUIV=\"Page-Enter\" CONTENT=\"blendtrans(duration=0)\">");
            pageController.Write("<meta HTTP-EQUIV=\"Page-Exit\" CONTENT=\"revealtrans(duration=0, transition=0)\">");
            // The inline script defines the client-side handlers that the form markup below refers
            // to. Labels placed inside JavaScript strings are first passed through
            // StringsHelper.FormatUnicodeStringToHexa.
            pageController.Write("<script>");
            pageController.Write("var localStrings = new Array();");
            pageController.Write(
                    "localStrings[\"PortalPagesFormFilterValidationValueMustNumeric\"] = '" +
                    StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("PortalPagesFormFilterValidationValueMustNumeric")) + "';");
            // These two captions are plain label text wrapped in &nbsp; and are not hex-formatted
            // like the other strings in this script.
            pageController.Write("  var labelDateOpen = \"&nbsp;" + pageController.GetLabel("ActivityFormHeaderFrom") + "&nbsp;\";");
            pageController.Write("  var labelDateClose = \"&nbsp;" + pageController.GetLabel("ActivityFormHeaderTo") + "&nbsp;\";");
            pageController.Write("  var arrayElem = new Array();");
            pageController.Write("  var arrayElemAll = new Array();");

            // Choosing a preset period empties both manual date boxes, so only the preset value
            // reaches the server.
            pageController.Write("function onPeriodChange()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_FILTER').DATE_START.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').DATE_CLOSE.value='';");
            pageController.Write("}");

            pageController.Write("function onChangeProcess()");
            pageController.Write("{");
            pageController.Write("\tdocument.getElementById('FORM_FILTER').LIST_TYPE.value='FULL';");
            pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
            pageController.Write("\tdocument.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // Changing the process resets the version to ALL and resubmits with QUERY=DATA, so
            // this form is rebuilt with that process's versions and process data.
            pageController.Write("function onProcessChange()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_FILTER').QUERY.value='DATA';");
            pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESS_VERSION.value='ALL';");
            // Add a parameter to avoid to recompute the process refferences since they have been already processed
            pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value='TRUE';");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // Copies the chosen version into FORM_DATA's PROCESS_VERSION before resubmitting, so a
            // column picker opened later asks for the same version as the filter.
            pageController.Write("function onProcessVersionChange()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_DATA').PROCESS_VERSION.value=document.getElementById('FORM_FILTER').FILTER_PROCESS_VERSION.value;");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // Runs its checks in order and stops at the first failure: the process-data check,
            // then the period, then that a process name is chosen. FORM_DATA's onsubmit and
            // data_select both depend on it.
            pageController.Write("function checkData()");
            pageController.Write("{");
            pageController.Write(" var j;");
            pageController.Write(" if(!validateMonoProcessData())");
            pageController.Write("      return false;");
            pageController.Write(" if(!isValidPeriod())");
            pageController.Write("      return false;");
            pageController.Write("\tif (document.getElementById('FORM_FILTER').FILTER_PROCESS.value=='')");
            pageController.Write("  {");
            pageController.Write("      alert('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ByProcessListErrorSelectProcess")) + "');");
            pageController.Write("    \treturn false;");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");

            // Called by the column picker window with the comma-joined data names. It writes them
            // into both forms so FORM_DATA and FORM_FILTER agree, then resubmits the filter page
            // to show the new selection.
            pageController.Write("function setDataList(strDataList)");
            pageController.Write("{");
            pageController.Write("\tdocument.getElementById('FORM_DATA').DATA_LIST_SELECTED.value=strDataList;");
            pageController.Write("\tdocument.getElementById('FORM_FILTER').DATA_LIST_SELECTED.value=strDataList;");
            pageController.Write("\tdocument.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // The popup named LISTDATAWIN is opened, 590 by 330, before FORM_DATA is submitted,
            // because that form's target is the window of that name.
            pageController.Write("function data_select(strDataList)");
            pageController.Write("{");
            pageController.Write("  if (checkData())");
            pageController.Write("  {");
            pageController.Write("  \topenWin('LISTDATAWIN', 590, 330);");
            pageController.Write("  \tdocument.FORM_DATA.DATA_LIST.value=strDataList;");
            pageController.Write("  \tdocument.FORM_DATA.submit();");
            pageController.Write("  }");
            pageController.Write("}");

            // Rejects the period in four cases: no preset while either date box is empty; exactly
            // one date box filled while PERIOD is '--'; a close date earlier than the start date,
            // compared through getNumericalDate; both boxes empty while PERIOD is '--'. Otherwise
            // it returns true. Each alert receives a message label and the error title label.
            pageController.Write("function isValidPeriod()");
            pageController.Write("{");
            pageController.Write("  if(document.getElementById('FORM_FILTER').PERIOD.value=='' && (document.getElementById('FORM_FILTER').DATE_START.value=='' || document.getElementById('FORM_FILTER').DATE_CLOSE.value==''))");
            pageController.Write("  {");
            pageController.Write("          alert( ");
            pageController.Write("              \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorSelectPeriod")) + "\" , ");
            pageController.Write("              \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("          );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("\telse");
            pageController.Write("  {");
            pageController.Write("      if (((document.getElementById('FORM_FILTER').DATE_START.value!=''&& ");
            pageController.Write("    \t    document.getElementById('FORM_FILTER').DATE_CLOSE.value=='')||(document.getElementById('FORM_FILTER').DATE_CLOSE.value!=''&& ");
            pageController.Write("    \t    document.getElementById('FORM_FILTER').DATE_START.value==''))&& document.getElementById('FORM_FILTER').PERIOD.value=='--')");
            pageController.Write("      {");
            pageController.Write("              alert( ");
            pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorFillBothDateFields")) + "\" , ");
            pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("              );");
            pageController.Write("    \t\treturn false;");
            pageController.Write("      }");
            pageController.Write("\t\telse");
            pageController.Write("      {");
            pageController.Write("          if(getNumericalDate(document.getElementById('FORM_FILTER').DATE_CLOSE.value)<getNumericalDate(document.getElementById('FORM_FILTER').DATE_START.value))");
            pageController.Write("          {");
            pageController.Write("              alert( ");
            pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorDateFromLower")) + "\" , ");
            pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("              );");
            pageController.Write("              return false;");
            pageController.Write("          }");
            pageController.Write("         \telse");
            pageController.Write("          {");
            pageController.Write("              if ((document.getElementById('FORM_FILTER').DATE_START.value==''&& ");
            pageController.Write("\t \t\t\t\tdocument.getElementById('FORM_FILTER').DATE_CLOSE.value=='')&& document.getElementById('FORM_FILTER').PERIOD.value=='--')");
            pageController.Write("              {");
            pageController.Write("                  alert( ");
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GeneralListErrorSelectPeriod")) + "\" , ");
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
            pageController.Write("                  );");
            pageController.Write("                  return false;");
            pageController.Write("              }");
            pageController.Write("\t\t\t}");
            pageController.Write("\t\t}");
            pageController.Write("      return true;");
            pageController.Write("  }");
            pageController.Write("}");

            // Resets requester, status, data selection and sort, and sets NEWPROCESS, while the
            // period, process and version stay as they are.
            pageController.Write("function clearFilterForm()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_FILTER').REQUESTER.value = '';");
            pageController.Write("  document.getElementById('FORM_FILTER').NEWPROCESS.value = 'TRUE';");
            pageController.Write("  document.getElementById('FORM_FILTER').PROCESS_SUBSTATE.value = 'ALL';");
            pageController.Write("  document.getElementById('FORM_FILTER').DATA_LIST_SELECTED.value = '';");
            pageController.Write("  document.getElementById('FORM_FILTER').REQUESTSORTBY.value = '';");
            pageController.Write("}");

            pageController.Write("function validateMonoProcessData()");
            pageController.Write("{");
            pageController.Write("  return true;");
            pageController.Write("}");
            // This function will include all the validation to build the final results.                
            pageController.Write("function onSubmitSearchForm()");
            pageController.Write("{");

            // Date_open From
            pageController.Write("  var dateOpen = document.getElementById('FORM_FILTER').DATE_START.value;");
            // Date_open To
            pageController.Write("  var dateClose = document.getElementById('FORM_FILTER').DATE_CLOSE.value;");
            pageController.Write("  if(dateOpen!=''){");
            pageController.Write("  }");
            pageController.Write("  if(dateClose!=''){");
            pageController.Write("  }");
            // Only after checkData passes are the VALUEDATA1 inputs URL-encoded in place and QUERY
            // switched; a failed check returns false and leaves every field untouched.
            pageController.Write("  if (!checkData()){ ");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  else { ");
            // URL ENCODE GUID CHAR
            pageController.Write("      $(\"[name=VALUEDATA1]\").each(function(key, value){ ");
            pageController.Write("          $(this).val(encodeURIComponent($(this).val())); ");
            pageController.Write("      }); ");
            // DATA_LIST is the QUERY value that the list page's own forms also post, so this
            // submit asks for the result list instead of the filter form.
            pageController.Write("      document.getElementById('FORM_FILTER').QUERY.value='DATA_LIST';");
            pageController.Write("      return true;");
            pageController.Write("  }");
            pageController.Write("}");

            // Sets FILTER_PROCESSID and clears FILTER_PROCESS, so on resubmit the server resolves
            // the name from the id. The second argument is not used.
            pageController.Write("function refreshFilter(sFilteredProcess,lngUserDelegated)");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESSID.value=sFilteredProcess;");
            pageController.Write("  document.getElementById('FORM_FILTER').FILTER_PROCESS.value='';");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            // Bound to mouseover and keydown on the whole filter form. Once a start date exists
            // while a preset is still selected, the preset is deselected so the manual dates take
            // effect.
            pageController.Write("function clearPeriod(){");
            pageController.Write("  if((document.getElementById('FORM_FILTER').DATE_START.value != '') && (document.getElementById('FORM_FILTER').PERIOD.value != ''))");
            pageController.Write("  {");
            pageController.Write("      unselectPeriod('FORM_FILTER','PERIOD');");
            pageController.Write("  }");
            pageController.Write("}");

            pageController.Write("</script>");
            pageController.Write("<script type=\"text/javascript\" src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\"></script>");           

            pageController.Write("</head>");

            // build header
            Helper.BuildHeader(pageController, "DATA");

            // anti-forgery token
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

            // FORM_DATA posts QUERY=DATA_SELECT into the LISTDATAWIN window. Its PROCESS_NAME,
            // PROCESS_VERSION and DATA_LIST_SELECTED fields are exactly the parameters
            // DisplayDataSelectionWindow reads. Its onsubmit also runs checkData, so the picker is
            // not requested without a process and a valid period.
            pageController.Write("<FORM style=\"margin:0px;\"  id=\"FORM_DATA\" NAME=\"FORM_DATA\" METHOD=\"POST\" ACTION=\"" + pageController.ScriptPath + "\" onsubmit=\"return checkData();\" target=\"LISTDATAWIN\" >", false);
            pageController.RegisterHiddenField("QUERY", "DATA_SELECT");
            pageController.RegisterHiddenField("PROCESS_NAME", searchFilterProcessName);
            pageController.RegisterHiddenField("PROCESS_VERSION", searchFilterProcessVersion);
            pageController.RegisterHiddenField("PROCESS_MODE", searchProcessMode);
            pageController.RegisterHiddenField("DATA_LIST", string.Empty);
            pageController.RegisterHiddenField("DATA_LIST_SELECTED", portalDisplayedData);
            pageController.Write("</FORM>");
            // EXPORT_CSV is a form name here, separate from the EXPORT_CSV hidden field inside
            // FORM_FILTER that ShowList compares with Y.
            pageController.Write("<FORM style=\"margin:0px;\" NAME=\"EXPORT_CSV\" METHOD=\"POST\" ACTION=\"" + pageController.ScriptPath + "\" onsubmit=\"return checkData();\">", false);
            pageController.RegisterHiddenField("QUERY", "DATA_LIST");
            pageController.Write("</FORM>");
            ///START FILTER FORM 

            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\" onmouseover=\"clearPeriod();\" " +
                "onkeydown=\"clearPeriod();\" onsubmit=\"if ($(this).valid()){return onSubmitDataForm();}else{return false}\">", false);
            // QUERY starts as DATA, so a plain resubmit redraws this filter form. The hidden
            // fields below carry sort order, export flags, column selection and DELROW across
            // submits.
            pageController.RegisterHiddenField("QUERY", "DATA");
            pageController.RegisterHiddenField("FILTER_PROCESSID", searchFilterProcessId);
            pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
            pageController.RegisterHiddenField("ORDERBY", string.Empty);
            pageController.RegisterHiddenField("REQUESTSORTBY", portalSortColumn);
            pageController.RegisterHiddenField("REQUESTORDERBY", portalColumnOrder);
            // Both export flags stay empty here; ShowList exports only when one of them is exactly
            // Y.
            pageController.RegisterHiddenField("EXPORT_CSV", string.Empty);
            pageController.RegisterHiddenField("EXPORT_TEXT", string.Empty);
            pageController.RegisterHiddenField("DATA_LIST", string.Empty);
            pageController.RegisterHiddenField("DATA_LIST_SELECTED", portalDisplayedData);
            pageController.RegisterHiddenField("DELROW", delData);
            pageController.Write("<table class=\"SearchForm SearchFormData\" cellspacing=\"0\" cellpadding=\"0\">");
            // The periods
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("GeneralFormHeaderPeriod") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Dates selection
            pageController.Write("<SELECT name=\"PERIOD\" class=\"Select\" onchange=\"onPeriodChange();\">", false);
            pageController.Write("<option value=\"\"></OPTION>", false);
            // Date value selected
            pageController.Write("<option " + (portalDateFilter.Equals("d,0;864000000000") ? "selected" : string.Empty) + " value=\"d,0;864000000000\">" + pageController.GetLabel("GeneralFormHeaderToday") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("d,-864000000000;0") ? "selected" : string.Empty) + " value=\"d,-864000000000;0\">" + pageController.GetLabel("GeneralFormHeaderYesterday") + "</option>", false);
            // The week value comes from Helper.GetThisWeekInterval and is computed twice, once for
            // the comparison and once for the value attribute.
            pageController.Write("<option " + (portalDateFilter.Equals(Helper.GetThisWeekInterval(pageController)) ? "selected=\"selected\"" : string.Empty) + " value=\"" + Helper.GetThisWeekInterval(pageController) + "\">" + pageController.GetLabel("GeneralFormHeaderThisWeek") + "</option>", false);
            // Current month reuses the m,n form of the month list with the UTC month number. The
            // same value therefore also appears among the twelve month options, and both can carry
            // selected.
            pageController.Write("<option " + (portalDateFilter.Equals("m," + DateTime.UtcNow.Month) ? "selected" : string.Empty) + " value=\"m," + DateTime.UtcNow.Month + "\">" + pageController.GetLabel("GeneralFormHeaderCurrentMonth") + "</option>", false);
            pageController.Write("<option value =\"\">------------------------</option>", false);
            // Each Last N Days preset starts N-1 days back and ends one day ahead. -5184000000000
            // ticks is -6 days, so once ShowList truncates the bounds to dates, Last 7 Days covers
            // six days ago through today. The other presets use -14, -29, -59 and -89 days in the
            // same way.
            pageController.Write("<option " + (portalDateFilter.Equals("d,-5184000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-5184000000000;864000000000\">" + pageController.GetLabel("GeneralFormHeaderLast7Days") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("d,-12096000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-12096000000000;864000000000\">" + pageController.GetLabel("GeneralFormHeaderLast15Days") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("d,-25056000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-25056000000000;864000000000\">" + pageController.GetLabel("GeneralFormHeaderLast30Days") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("d,-50976000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-50976000000000;864000000000\">" + pageController.GetLabel("GeneralFormHeaderLast60Days") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("d,-76896000000000;864000000000") ? "selected" : string.Empty) + " value=\"d,-76896000000000;864000000000\">" + pageController.GetLabel("GeneralFormHeaderLast90Days") + "</option>", false);
            pageController.Write("<option value =\"\">------------------------</option>", false);
            // Month presets m,1 to m,12 make ShowList select that whole month of the current local
            // year.
            pageController.Write("<option " + (portalDateFilter.Equals("m,1") ? "selected" : string.Empty) + " value=\"m,1\">" + pageController.GetLabel("GeneralFormHeaderJanuary") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,2") ? "selected" : string.Empty) + " value=\"m,2\">" + pageController.GetLabel("GeneralFormHeaderFebruary") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,3") ? "selected" : string.Empty) + " value=\"m,3\">" + pageController.GetLabel("GeneralFormHeaderMarch") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,4") ? "selected" : string.Empty) + " value=\"m,4\">" + pageController.GetLabel("GeneralFormHeaderApril") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,5") ? "selected" : string.Empty) + " value=\"m,5\">" + pageController.GetLabel("GeneralFormHeaderMay") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,6") ? "selected" : string.Empty) + " value=\"m,6\">" + pageController.GetLabel("GeneralFormHeaderJune") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,7") ? "selected" : string.Empty) + " value=\"m,7\">" + pageController.GetLabel("GeneralFormHeaderJuly") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,8") ? "selected" : string.Empty) + " value=\"m,8\">" + pageController.GetLabel("GeneralFormHeaderAugust") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,9") ? "selected" : string.Empty) + " value=\"m,9\">" + pageController.GetLabel("GeneralFormHeaderSeptember") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,10") ? "selected" : string.Empty) + " value=\"m,10\">" + pageController.GetLabel("GeneralFormHeaderOctober") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,11") ? "selected" : string.Empty) + " value=\"m,11\">" + pageController.GetLabel("GeneralFormHeaderNovember") + "</option>", false);
            pageController.Write("<option " + (portalDateFilter.Equals("m,12") ? "selected" : string.Empty) + " value=\"m,12\">" + pageController.GetLabel("GeneralFormHeaderDecember") + "</option>", false);
            pageController.Write("</SELECT>", false);
            pageController.Write("<span class=\"Label\">&nbsp;" + pageController.GetLabel("FilterFormCaptionFilterFrom") + "</span>", false);
            // Dates are echoed in the short date format 'd'; MinValue, the default for an absent
            // date, shows as an empty box. Editing either box deselects the preset period.
            pageController.Write("&nbsp;<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"DATE_START\" name=\"DATE_START\"" +
                " value=\"" + ((portalDateStart == DateTime.MinValue) ? "" : portalDateStart.ToString("d")) + "\"" +
                " onChange=\"unselectPeriod('FORM_FILTER','PERIOD');\" onBlur=\"\">", false);
            pageController.Write("&nbsp;<span class=\"Label\" >&nbsp;" + pageController.GetLabel("FilterFormCaptionFilterTo") + "</span>", false);
            pageController.Write("&nbsp;<input type=\"text\" class=\"InputText inputDate\" maxlength=\"13\" style=\"width:80px;\" id=\"DATE_CLOSE\" name=\"DATE_CLOSE\"" +
                " value=\"" + ((portalDateClose == DateTime.MinValue) ? "" : portalDateClose.ToString("d")) + "\"" +
                " onChange=\"unselectPeriod('FORM_FILTER','PERIOD');\" onBlur=\"\">", false);
            //add Hidden Input text for starting and ending dates in ISO format to temporarily store the value
            pageController.RegisterHiddenField("DATE_START_ISO", portalDateStartISO);
            pageController.RegisterHiddenField("DATE_CLOSE_ISO", portalDateCloseISO);

            pageController.Write("</td>");
            pageController.Write("</tr>");

            // The requesters
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataFormHeaderRequester") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<input class=\"InputText\" type=\"text\" name=\"REQUESTER\" style=\"Width:170px\" maxlength=\"255\" ", false);
            // The requester text is HTML-encoded before it is put back into the value attribute.
            pageController.Write("value=\"" + HttpUtility.HtmlEncode(searchRequester) + "\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Process available
            if (searchFilterProcessId == -1)
            {

                // The process dropdown appears only when no FILTER_PROCESSID was posted. With an
                // id, the name is sent further down as a hidden FILTER_PROCESS field instead.
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataFormHeaderProcess") + "</span></td>");
                pageController.Write("<td class=\"CellValue\">", false);
                pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS\" style=\"width: 300px;\" onChange=\"onProcessChange();\">", false);
                pageController.Write("<option value=''>" + pageController.GetLabel("FilterFormValueSelect") + "</option>", false);
                // empty string used to be able to sort the list
                StringCollection uniqueCollection = Helper.SelectUniqueValue(dataTable, "NAME", string.Empty);
                // Each unique NAME becomes one option, selected when it matches the current filter
                // name ignoring case. The caption is the name itself when code names are shown.
                // Otherwise it is column 2 of the first row with that NAME, cut to 100 characters
                // by Ellipses and HTML-encoded.
                foreach (string currentProcessName in uniqueCollection)
                {
                    pageController.Write("<option value=\"" + currentProcessName + "\" ", false);
                    pageController.Write(searchFilterProcessName.Equals(currentProcessName, StringComparison.OrdinalIgnoreCase) ? "selected >" : ">", false);
                    pageController.Write(pageController.PortalDisplayCodeNames ? currentProcessName : HttpUtility.HtmlEncode(StringsHelper.Ellipses(dataTable.Select("NAME='" + currentProcessName + "'")[0][2].ToString(), 100)), false);
                    pageController.Write("</option>", false);
                }
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }
            // The version row and the process-data row are always rendered but hidden while no
            // process is chosen, so their fields still exist for the scripts that read them.
            pageController.Write("<tr class=\"Row\"" + (string.IsNullOrEmpty(searchFilterProcessName) ? " style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionVersion") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" name=\"FILTER_PROCESS_VERSION\" onChange=\"onProcessVersionChange();\">", false);

            pageController.Write("<option value=\"ALL\">" + pageController.GetLabel("FilterFormValueAll"), false);

            if (!string.IsNullOrEmpty(searchFilterProcessName))
            {
                // Versions are limited to the process ids of the list the user may see, joined by
                // Helper.Join. An empty join is replaced by -1, so the id argument is never an
                // empty string.
                DataSet dstProcessVersions = drmDataReportManager.GetProcessVersionsFromName(searchFilterProcessName, !string.IsNullOrEmpty(Helper.Join(dataTable, "ID_PROCESS")) ? Helper.Join(dataTable, "ID_PROCESS") : "-1", false);
                foreach (DataRow dataRow in dstProcessVersions.Tables["Versions"].Rows)
                {
                    // Several rows can carry the same VERSION, so Contains keeps only the first.
                    // The list is then sorted ascending and rendered with the posted version
                    // preselected.
                    if (!listProcessVersions.Contains(dataRow["VERSION"].ToString()))
                    {
                        listProcessVersions.Add(dataRow["VERSION"].ToString(), "V" + dataRow["VERSION"]);
                    }
                }
                dstProcessVersions.Dispose();
                listProcessVersions.Sort(KeyedListSortOrder.Ascending);
                pageController.BuildSelectOptions(listProcessVersions, searchFilterProcessVersion);
            }

            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // process mode
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionMode") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select name=\"TEST\" id=\"TEST\" class=\"Select\">", false);
            // Each mode option is compared with the posted TEST value. ShowList adds a filter on
            // the TEST column only for Y or N.
            pageController.Write("<option " + (searchProcessMode == "ALL" ? "selected=\"selected\"" : string.Empty) + " value=\"ALL\">" + pageController.GetLabel("FilterFormValueAll") + " </option>", false);
            pageController.Write("<option " + (searchProcessMode == "Y" ? "selected=\"selected\"" : string.Empty) + " value=\"Y\">" + pageController.GetLabel("FilterFormValueTest") + " </option>", false);
            pageController.Write("<option " + (searchProcessMode == "N" ? "selected=\"selected\"" : string.Empty) + " value=\"N\">" + pageController.GetLabel("FilterFormValueReal") + "</option>", false);
            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Process state

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionRequestsStatus") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<select class=\"Select\" name=\"PROCESS_SUBSTATE\"  >", false);
            // The two fixed choices come first; each sub-state option then takes its label from
            // the key FilterFormValue_ followed by the STATE_SUBSTATE value.
            pageController.Write("<option " + (searchProcessState == "ALL" ? "selected=\"selected\"" : string.Empty) + " value=\"ALL\">" + pageController.GetLabel("FilterFormValueAll") + "</options>");
            pageController.Write("<option " + (searchProcessState == "allExceptClosedAborted" ? "selected=\"selected\"" : string.Empty) + "  value=\"allExceptClosedAborted\">" + pageController.GetLabel("FilterFormValueAllExceptClosedCancelled") + "</options>");
            // Create the options for the request status
            foreach (DataRow dr in tblSubBuiltInStates.Rows)
            {
                // A STATE_SUBSTATE value may join a state and a sub-state with a dot. ShowList
                // splits such a value into separate ID_STATE and ID_SUBSTATE equality filters.
                pageController.Write("<option " +
                                     (searchProcessState == dr["STATE_SUBSTATE"].ToString() ? "selected" : "") +
                                     " value=\"" + dr["STATE_SUBSTATE"] + "\">" +
                                     pageController.GetLabel("FilterFormValue_" + dr["STATE_SUBSTATE"]) +
                                     "</option>", false);
            }
            pageController.Write("</select>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionDisplayedData") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // The disabled box only shows whether a selection exists: the All label when
            // DATA_LIST_SELECTED is empty, the modify label otherwise. The button passes the
            // current selection, hex-formatted, to statsOpenDataDiaglog.
            pageController.Write("<input class=\"InputText\" type=\"text\" Name=\"DISP_DATAS\" disabled style=\"Width:90px\" maxlength=\"255\" value=\"" + (string.IsNullOrEmpty(portalDisplayedData) ? pageController.GetLabel("FilterFormValueAll") : pageController.GetLabel("FilterFormValueModifiy")) + "\"  />&nbsp;", false);
            pageController.Write("<input type=\"button\" class=\"SelectButton\" onclick=\"javascript:statsOpenDataDiaglog('" + (string.IsNullOrEmpty(portalDisplayedData) ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(portalDisplayedData)) + "');\" value=\"" + pageController.GetLabel("FilterFormCaptionSelect") + "\">", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // Open process variables
            pageController.Write("<tr class=\"Row\"" + (string.IsNullOrEmpty(searchFilterProcessName) ? " style=\"display:none\"" : "") + ">");
            pageController.Write("<td class=\"CellCaptionAlignTop\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("FilterFormCaptionData") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Builds the inputs for conditions on process data from the relevant data loaded
            // earlier. With no process selected the set is null and the row is hidden.
            Helper.BuildDataRelevantSection(pageController, dsSubBuiltInStates);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // Send over the hidden fields
            if (searchFilterProcessId != -1)
            {
                // The dropdown is not rendered when an id was posted, so this field keeps the
                // process name in the submitted form.
                pageController.RegisterHiddenField("FILTER_PROCESS", searchFilterProcessName);
            }
            pageController.Write("<table class=\"SearchButton\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("StatisticsLaunchReport") + "\" />", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            //END FILTER FORM 

            pageController.Write("<div id=\"WFD_ACTIVITY_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            pageController.Write("</body>");
            pageController.Write("</html>");

            // This script runs as soon as it is parsed, not on document ready, so it has to follow
            // the three dialog divs. Each div becomes a dialog that stays closed until opened, and
            // is held in a global variable.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");

            // Dialog button captions are stored under ProcessWorkflowDesign keys, taken from the
            // ProcessDialog labels and hex-formatted like the other strings.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");

            pageController.Write("  $WFD_ACTIVITY_LVL2 = $(\"#WFD_ACTIVITY_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_USERS_DOC = window;");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Writes the result list for the posted filter, or a CSV or tab-separated export when
        /// EXPORT_CSV or EXPORT_TEXT is Y. It turns the date range, process, requesters, state,
        /// mode and rights into a FilterCriteriaCollection, counts the matching requests, and
        /// fetches one page of them, or all of them for an export. Data columns after the fixed
        /// ones are formatted by type using the process's relevant data definitions. The HTML path
        /// stops early when the count exceeds PortalMaxListSize.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            string searchRequesters = null;
            string requestersName;
            string currentColumnName = null;

            // The format settings are declared outside the column loops and only reassigned for
            // columns found in RelevantData, so a column without a definition keeps the settings
            // of the last column that had one.
            string columnFmtString = null;
            string columnFmtCulture = null;
            int precision = 0;
            int timezone = 0;

            string portalDateFilter;
            DateTime dateOpen;
            DateTime dateClose;
            DateTime tmpDateBegin;
            DateTime tmpDateEnd;

            // Both exports use this as a first-field flag: while it is true, no delimiter is
            // written before the next field.
            bool foundCustomWithHiddenProperty;
            // Holds the export delimiter: the CSVFieldDelimiter label, or a comma, for CSV, and a
            // tab for the text export.
            string columnHiddenPropertyValue;
            string processTextValue;

            double processNumericValue;
            DateTime processDateUTCValue;

            string urlString;

            string searchFilterProcessName;
            string searchFilterProcessVersion = null;
            string searchProcessMode;
            int searchFilterProcessId;
            string searchRequester;
            string searchProcessState;
            string portalDisplayedData;

            int portalAbsolutePagePosition;
            int portalMaxListSize;
            // Starts at -1 and later holds the column count of the RESULT table. While no rows
            // were fetched, the column loops starting at index 5 do not run, so a null result set
            // is never read there.
            int portalListPageSize = -1;

            string portalSortColumn;
            string portalColumnOrder;
            bool necessaryForExport;
            bool necessaryForTextExport;
            bool isPopup;
            int CurrentNumView;
            // Holds the names of the process data to fetch: the posted selection, or every
            // relevant data name when none was posted.
            StringCollection filteredProcessData = new StringCollection();
            DataSet dataSetProcessInfo = null;
            DataSet result = null;
            DataSet relatedData;
            // Stays an empty table unless the general, non-limited branch below takes the
            // SqlParameters of the built conditions.
            Hashtable conditionParameter = new Hashtable();
            string strSavedPreferenceName = string.Empty;
            string strSavedPreferenceColOrder = string.Empty;
            // Remains -1 when no process name is known, which also skips the per-process rights
            // check further down.
            int lngFilterProcessId = -1;
            string processDescription = null;
            string requesterIds = null;
            string requestForSuperUsers;
            // Stays -1 until counted. Exports never count; their table comes straight from
            // GetRequests.
            int dataRequestCount = -1;

            // Same three-role gate as ShowForm; without one of the roles only the error message is
            // written.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            portalDateFilter = pageController.GetHttpParameter("PERIOD", string.Empty);
            // ISO dates from the hidden fields win. The displayed DATE_START and DATE_CLOSE are
            // read only when both ISO values are absent.
            dateOpen = pageController.GetDateTimeHttpParameter("DATE_START_ISO", DateTime.MinValue);
            dateClose = pageController.GetDateTimeHttpParameter("DATE_CLOSE_ISO", DateTime.MinValue);

            if (dateOpen == DateTime.MinValue && dateClose == DateTime.MinValue)
            {
                dateOpen = pageController.GetDateTimeHttpParameter("DATE_START", DateTime.MinValue);
                dateClose = pageController.GetDateTimeHttpParameter("DATE_CLOSE", DateTime.MinValue);
            }

            searchFilterProcessName = pageController.GetHttpParameter("FILTER_PROCESS", string.Empty);
            searchFilterProcessVersion = pageController.GetHttpParameter("FILTER_PROCESS_VERSION", "ALL");
            searchProcessMode = pageController.GetHttpParameter("TEST", "ALL");
            searchFilterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            searchRequester = pageController.GetHttpParameter("REQUESTER", string.Empty);
            searchProcessState = pageController.GetHttpParameter("PROCESS_SUBSTATE", "ALL");
            portalDisplayedData = pageController.GetHttpParameter("DATA_LIST_SELECTED", string.Empty);

            // Page positions start at 1, the default when no page was posted.
            portalAbsolutePagePosition = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            portalSortColumn = pageController.GetHttpParameter("REQUESTSORTBY", "PROCESS_INST_ID");
            portalColumnOrder = pageController.GetHttpParameter("REQUESTORDERBY", "ASC");

            // Only the exact value Y triggers an export; anything else renders the HTML list.
            necessaryForExport = pageController.GetHttpParameter("EXPORT_CSV") == "Y";
            necessaryForTextExport = pageController.GetHttpParameter("EXPORT_TEXT") == "Y";

            isPopup = Convert.ToBoolean(pageController.GetHttpParameter("POPUP_MODE", false));
            // 0 marks the default result view. Any other number names a saved view and changes the
            // preference key used below.
            CurrentNumView = pageController.GetInt32HttpParameter("CURRENT_NUM_VIEW", 0);

            // A preset period overrides any dates read above.
            if (!string.IsNullOrEmpty(portalDateFilter))
            {
                // For d,-5184000000000;864000000000 the two-character prefix is cut, leaving
                // -5184000000000;864000000000. That is split into two tick offsets and added to
                // the current UTC ticks, giving now minus six days and now plus one day.
                if (portalDateFilter.StartsWith("d", StringComparison.OrdinalIgnoreCase))
                {
                    portalDateFilter = portalDateFilter.Remove(0, 2);
                    string[] dateOffset = portalDateFilter.Split(new[] { ';' });

                    // Get the number of 100-nanosecond intervals that have elapsed since
                    // the beginning of the calendar...
                    long todayTicks = DateTime.UtcNow.Ticks;
                    // ... and add the specified period.
                    long beginTicks = todayTicks + Convert.ToInt64(dateOffset[0]);
                    long endTicks = todayTicks + Convert.ToInt64(dateOffset[1]);
                    // Convert the tick values back into dates...
                    tmpDateBegin = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(beginTicks), pageController.DateTimeFormat.ShortDatePattern));
                    tmpDateEnd = Convert.ToDateTime(pageController.FormatUtcToLocal(new DateTime(endTicks), pageController.DateTimeFormat.ShortDatePattern));
                    // ... and convert to UTC
                    dateOpen = pageController.GetUtcFromLocal(tmpDateBegin);
                    dateClose = pageController.GetUtcFromLocal(tmpDateEnd);
                }
                else
                {
                    // Month preset: m,3 becomes 3, and the range runs from 1 March to 1 April of
                    // the current local year. The end is exclusive in the DATE_OPEN filter below,
                    // so all of March is covered.
                    portalDateFilter = portalDateFilter.Remove(0, 2);
                    string[] dateOffset = portalDateFilter.Split(new[] { ';' });
                    // The local date is used only for its year, so every month preset refers to
                    // the current year, even a month later than the current one.
                    DateTime today = Convert.ToDateTime(pageController.FormatUtcToLocal(DateTime.UtcNow, pageController.DateTimeFormat.ShortDatePattern));
                    tmpDateBegin = new DateTime(today.Year, Convert.ToInt32(dateOffset[0]), 1);
                    tmpDateEnd = tmpDateBegin.AddMonths(1);
                    dateOpen = pageController.GetUtcFromLocal(tmpDateBegin);
                    dateClose = pageController.GetUtcFromLocal(tmpDateEnd);
                }
            }
            else
            {
                // Convert the HTTP request date to local time, and pass that date to GetUtcFromLocal. 
                // It will adjust the time to correspond to UTC.
                tmpDateBegin = dateOpen;
                // One day is added to the close date so the whole close day passes the strict
                // 'lesser' filter. A start on day 3 and a close on day 5 give a range from day 3
                // midnight to day 6 midnight, local time then converted to UTC.
                tmpDateEnd = dateClose.AddDays(1);
                // Year, month and day are copied into new DateTime values, so any time part that
                // came with the request is dropped.
                dateOpen = pageController.GetUtcFromLocal(new DateTime(tmpDateBegin.Year, tmpDateBegin.Month, tmpDateBegin.Day));
                dateClose = pageController.GetUtcFromLocal(new DateTime(tmpDateEnd.Year, tmpDateEnd.Month, tmpDateEnd.Day));
            }

            DataReportManager drmDataReportManager;
            if (pageController.LicenseProperties != null &&
                (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Distributed || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise))
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // An exception while resolving the process, conditions or requesters ends the page
            // with a generic error message and nothing more is written.
            try
            {
                // if we come from a manage instance page, there is no filter on a specific process but the only process id was given
                if (string.IsNullOrEmpty(searchFilterProcessName) && searchFilterProcessId != -1)
                {
                    searchFilterProcessName = drmDataReportManager.GetProcessNameById(searchFilterProcessId);
                }

                // process list
                if (!string.IsNullOrEmpty(searchFilterProcessName))
                {
                    // The description is needed only for the list header, when code names are
                    // hidden.
                    lngFilterProcessId = drmDataReportManager.GetProcessIdByProcessName(searchFilterProcessName, searchFilterProcessVersion, false);
                    if (!pageController.PortalDisplayCodeNames)
                    {
                        processDescription = drmDataReportManager.GetProcessDescriptionById(lngFilterProcessId);
                    }
                }

                // Limited supervisors get the relevant-data conditions built with false, plus a
                // SQL fragment restricting the requests to their supervised processes; their
                // conditionParameter stays empty. Other users pass the SqlParameters of the
                // conditions on together with the condition text.
                if (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight)
                {
                    DataSet currentConditions = Helper.BuildRelevantDataSet(pageController, false);
                    if (currentConditions != null)
                    {
                        searchRequesters = drmDataReportManager.GetConditionOnRelevantData(currentConditions, "WFPROCESS_INST");
                    }

                    List<int> supervisedProcessIds;
                    // if a process is selected, get it's ID
                    if (!string.IsNullOrEmpty(searchFilterProcessName))
                    {
                        Selnotec.Workflow.Engine.ProcessesManager processesManager = new Selnotec.Workflow.Engine.ProcessesManager(pageController.Settings, null);
                        // A specific version is converted with Convert.ToInt32; a non-numeric
                        // value throws and is reported by the catch below. ALL passes a null
                        // version.
                        supervisedProcessIds = processesManager.GetProcessIdList(searchFilterProcessName, (searchFilterProcessVersion != "ALL") ? Convert.ToInt32(searchFilterProcessVersion) : (int?)null);
                    }
                    else
                    {
                        // With no process selected, the restriction is built from an empty id
                        // list.
                        supervisedProcessIds = new List<int>();
                    }
                    requestForSuperUsers = pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("WFPROCESS_INST", supervisedProcessIds);
                }
                else
                {
                    DataSet currentConditions = Helper.BuildRelevantDataSet(pageController);
                    if (currentConditions != null)
                    {
                        searchRequesters = drmDataReportManager.GetConditionOnRelevantData(currentConditions, "WFPROCESS_INST");
                        // The parameter table travels in the Conditions table's extended
                        // properties under the key SqlParameters.
                        conditionParameter = (Hashtable)currentConditions.Tables["Conditions"].ExtendedProperties["SqlParameters"];
                    }
                    requestForSuperUsers = string.Empty;
                }

                // requesters list to filter the requests with
                if (!string.IsNullOrEmpty(searchRequester))
                {
                    // Requesters matching the typed text are looked up within the same process,
                    // mode, dates and supervisor restriction as the list itself.
                    result = drmDataReportManager.GetRequesters(lngFilterProcessId, searchRequester, searchProcessMode, dateOpen, dateClose, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestForSuperUsers);
                    if (result.Tables["Requesters"].Rows.Count == 0)
                    {
                        // intentionally incorrect id given to the query, so that it returns nothing
                        requesterIds = "-1";
                    }
                    else
                    {
                        // Ids are joined with a trailing comma, which is cut afterwards: users 4
                        // and 9 give 4,9, and then 4,9 as the IN list.
                        foreach (DataRowView requester in result.Tables["Requesters"].DefaultView)
                        {
                            requesterIds = requesterIds + DataAccess.GetInt32FieldValue(requester, "ID_USER", 0).ToString() + ",";
                        }
                        if (!string.IsNullOrEmpty(requesterIds))
                        {
                            requesterIds = requesterIds.Substring(0, requesterIds.Length - 1);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                return;
            }

            // Collects the filters passed to both the count and the fetch, so the count and the
            // page fetch receive identical criteria.
            FilterCriteriaCollection propertiesList = new FilterCriteriaCollection();

            /****
             * This code will be removed later when the management of the rights takes into account
             * the notion of privilege on versions. It is possible this way for a manager to query a version on which
             * he didn't have the right to.
             * */
            if (lngFilterProcessId > -1 && !pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(lngFilterProcessId) && !pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(lngFilterProcessId))
            {
                // The id filter is forced to -1 when the user is neither administrator nor manager
                // nor supervisor of the selected process.
                propertiesList.Add(new FilterCriteria("ID_PROCESS", -1, "WFPROCESS.ID_PROCESS", ComparisonOperators.Equal));
            }
            else if (searchFilterProcessVersion != "ALL")
            {
                // A single version filters on its own process id; with ALL, no id filter is added
                // here.
                propertiesList.Add(new FilterCriteria("ID_PROCESS", lngFilterProcessId, "WFPROCESS.ID_PROCESS", ComparisonOperators.Equal));
            }

            if (!string.IsNullOrEmpty(requesterIds))
            {
                // IN list of requester ids, or -1 when the typed requester matched nobody.
                propertiesList.Add(new FilterCriteria("ID_USER_REQUESTER", requesterIds, ComparisonOperators.In));
            }

            if ((!string.IsNullOrEmpty(searchProcessState)) && (searchProcessState != "ALL"))
            {
                // A combined value written as state.sub is split into two equality filters, one on
                // ID_STATE and one on ID_SUBSTATE. allExceptClosedAborted becomes ID_SUBSTATE not
                // equal to aborted, and any other value filters on ID_STATE alone.
                if (searchProcessState.Contains("."))
                {
                    // extract the states from the combination one
                    string searchState = searchProcessState.Split(new[] { '.' })[0];
                    string searchSubState = searchProcessState.Split(new[] { '.' })[1];
                    // specific combination waited
                    propertiesList.Add(new FilterCriteria("ID_STATE", searchState, ComparisonOperators.Equal));
                    propertiesList.Add(new FilterCriteria("ID_SUBSTATE", searchSubState, ComparisonOperators.Equal));
                }
                else
                {
                    propertiesList.Add(searchProcessState.Equals("allExceptClosedAborted") ? new FilterCriteria("ID_SUBSTATE", "aborted", ComparisonOperators.NotEqual) : new FilterCriteria("ID_STATE", searchProcessState, ComparisonOperators.Equal));
                }
            }

            if (searchProcessMode != "ALL")
            {
                propertiesList.Add(new FilterCriteria("TEST", searchProcessMode, ComparisonOperators.Equal));
            }

            // The opening date must be on or after dateOpen and strictly before dateClose, which
            // is why both period paths above produce an exclusive end.
            propertiesList.Add(new FilterCriteria("DATE_OPEN", dateOpen, "WFPROCESS_INST.DATE_OPEN", ComparisonOperators.GreaterEqual));
            propertiesList.Add(new FilterCriteria("DATEOPENFIELD", dateClose, "WFPROCESS_INST.DATE_OPEN", ComparisonOperators.Lesser));
            // The HTML head, scripts and helper forms are written only for on-screen lists;
            // exports send data alone.
            if (!necessaryForExport && !necessaryForTextExport)
            {
                // search for preference name in current session state
                if (CurrentNumView == 0)
                {
                    // Preference keys: view 0 with a process named Expense gives P.R.D.Expense,
                    // view 3 gives P.V.3. The saved column order is read from that key with
                    // .COL.ORDER appended.
                    strSavedPreferenceName = "P.R.D" + ((!string.IsNullOrEmpty(searchFilterProcessName)) ? "." + searchFilterProcessName : string.Empty);
                }
                else
                {
                    strSavedPreferenceName = "P.V";
                    strSavedPreferenceName = strSavedPreferenceName + "." + CurrentNumView;
                }
                // now search the user preference with preference name 
                if (pageController.CurrentUserIdentity.Preferences.Contains(strSavedPreferenceName + ".COL.ORDER"))
                {
                    strSavedPreferenceColOrder = pageController.CurrentUserIdentity.Preferences[strSavedPreferenceName + ".COL.ORDER"];
                }
                // The header is titled for statistics. The following scripts make the result
                // table's columns draggable and fade the table in, since it is written hidden.
                pageController.BuildHtmlHeader(pageController.GetLabel("StatisticsHeaderTitle"), false, false, true, "HTML 5", true, false, true, "stats");
                // add javascript file for row and column drag function           
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "dragtable.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("  $(document).ready(function(){");
                // add drag function on table
                pageController.Write("    dragtable.init();");
                pageController.Write("    $('table[class*=\"draggable\"]').each(function(index){");
                pageController.Write("      $(this).fadeIn('fast');");
                pageController.Write("    })");
                pageController.Write("  });");
                // Posts FORM_REDIRECT, written after the list, back to the data form with another
                // process id and delegator.
                pageController.Write("function refreshFilter(sFilteredProcess, lngUserDelegator, blnWelcomePage) {");
                pageController.Write("  document.getElementById('FORM_REDIRECT').FILTER_PROCESSID.value = sFilteredProcess;");
                pageController.Write("  document.getElementById('FORM_REDIRECT').ID_USER_DELEGATOR.value = lngUserDelegator;");
                pageController.Write("  document.getElementById('FORM_REDIRECT').submit();");
                pageController.Write("}");
                // Opens the clicked request through FORM_REQUEST, which posts MANAGE_INSTANCE_LIST
                // to show.aspx into the main frame.
                pageController.Write("function viewRequest(strID_PROCESS_INST){");
                pageController.Write("  document.getElementById('FORM_REQUEST').ID_PROCESS_INST.value=strID_PROCESS_INST;");
                pageController.Write("  document.getElementById('FORM_REQUEST').submit();");
                pageController.Write("}");

                // On ready, when a WFGEN_TOP parent frame exists, copies the value of its
                // FILTER_PROCESSID select into this page's FILTER_PROCESSID input.
                string strAfterImageTest =
                    "  $(document).ready(function() {                                                                      \r\n" +
                    "         if(parent.frames['WFGEN_TOP']){                                                              \r\n" +
                    "              var select = $('select[name=FILTER_PROCESSID]',parent.frames['WFGEN_TOP'].document);    \r\n" +
                    "              if(select){                                                                             \r\n" +
                    "                  $('input#FILTER_PROCESSID').val(select.val());                                      \r\n" +
                    "              }                                                                                       \r\n" +
                    "          }                                                                                           \r\n" +
                    "  });                                                                                                 \r\n";

                pageController.Write(strAfterImageTest);
                pageController.Write("</script>");

                pageController.Write("</head>");

                string strPeriod;
                // PERIOD has already lost its two-character prefix above, so Today and Yesterday
                // are recognised by the bare tick pair. Yesterday shows a single date; every other
                // range shows from and to, with the exclusive end moved back one day for display.
                if (portalDateFilter == "0;864000000000")
                {
                    strPeriod = pageController.GetLabel("GeneralFormHeaderToday");
                }
                else if (portalDateFilter == "-864000000000;0")
                {
                    strPeriod = tmpDateBegin.ToShortDateString();
                }
                else
                {
                    strPeriod = pageController.GetLabel("GeneralFormHeaderFrom", tmpDateBegin.ToShortDateString()) +
                        " " + pageController.GetLabel("GeneralFormHeaderTo", tmpDateEnd.AddDays(-1).ToShortDateString());
                }

                // When several requesters match, the heading names the last row of the Requesters
                // table. A typed requester with no match adds the not-found label instead.
                if ((null != result) && result.Tables["Requesters"].Rows.Count > 0)
                {
                    DataRow dr = result.Tables["Requesters"].Rows[result.Tables["Requesters"].Rows.Count - 1];
                    requestersName = pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", dr["FIRSTNAME"].ToString(), dr["LASTNAME"].ToString()));
                    strPeriod = strPeriod + pageController.GetLabel("GeneralFormHeaderRequesterName", requestersName);
                }
                else if (!string.IsNullOrEmpty(searchRequester))
                {
                    strPeriod = strPeriod + pageController.GetLabel("GeneralListNoRequesterFound");
                }

                // The requester set is disposed once the heading text has been built from it.
                result?.Dispose();

                // Code names show the raw process name; otherwise the heading uses the description
                // cut to 100 characters.
                string processName = pageController.PortalDisplayCodeNames ? searchFilterProcessName : StringsHelper.Ellipses(processDescription, 100);

                ActivityPages.BuildSaveWindowScripts(pageController);

                Helper.BuildListHeader(pageController, "DATA", pageController.Server.HtmlEncode(processName), strPeriod);

                // Saved-view controls are left out in popup mode.
                if (!isPopup)
                {
                    pageController.BuildViewElements("show.aspx", "SEARCH_VIEW_SAVE", lngFilterProcessId);
                }

                // form sending the parameters of the displayed view
                pageController.Write("<form name=\"FORM_FILTER\" id=\"FORM_FILTER\" target=\"WFGEN_MAIN\" method=\"POST\" action=\"" + pageController.ScriptPath + "\">", false);
                // FORM_FILTER repeats every filter field, including the ISO dates and the data
                // conditions, so the paging links that submit it reload the same list on another
                // page.
                pageController.RegisterHiddenField("IMAGE_PATH", pageController.GetHttpParameter("IMAGE_PATH"));
                pageController.RegisterHiddenField("QUERY", "DATA_LIST");
                pageController.RegisterHiddenField("LIST_TYPE", "FULL");
                pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
                pageController.RegisterHiddenField("FILTER_PROCESSID", searchFilterProcessId);
                pageController.RegisterHiddenField("FILTER_PROCESS", searchFilterProcessName);
                pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", searchFilterProcessVersion);
                pageController.RegisterHiddenField("TEST", searchProcessMode);
                pageController.RegisterHiddenField("REQUESTER", searchRequester);
                pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", string.Empty));
                pageController.RegisterHiddenField("DATE_START", pageController.GetHttpParameter("DATE_START", string.Empty));
                pageController.RegisterHiddenField("DATE_CLOSE", pageController.GetHttpParameter("DATE_CLOSE", string.Empty));
                pageController.RegisterHiddenField("DATE_START_ISO", pageController.GetHttpParameter("DATE_START_ISO", string.Empty));
                pageController.RegisterHiddenField("DATE_CLOSE_ISO", pageController.GetHttpParameter("DATE_CLOSE_ISO", string.Empty));
                pageController.RegisterHiddenField("PROCESS_SUBSTATE", searchProcessState);
                pageController.RegisterHiddenField("REQUESTSORTBY", portalSortColumn);
                pageController.RegisterHiddenField("REQUESTORDERBY", portalColumnOrder);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", portalAbsolutePagePosition);
                pageController.RegisterHiddenField("DATA_LIST_SELECTED", portalDisplayedData);
                pageController.RegisterHiddenField("IMAGE_PATH", pageController.GetHttpParameter("IMAGE_PATH"));
                pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
                pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", string.Empty));
                pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", string.Empty));
                pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", string.Empty));
                pageController.RegisterHiddenField("CURRENT_NUM_VIEW", CurrentNumView);
                pageController.Write("</form>");
                // FORM_EXPORT carries the filter fields plus the export flags but not
                // FILTER_PROCESSID or the ISO dates, so an export reruns the query from the
                // displayed date fields.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_EXPORT\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "DATA_LIST");
                pageController.RegisterHiddenField("LIST_TYPE", "FULL");
                pageController.RegisterHiddenField("NEWPROCESS", "TRUE");
                pageController.RegisterHiddenField("FILTER_PROCESS", searchFilterProcessName);
                pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", searchFilterProcessVersion);
                pageController.RegisterHiddenField("TEST", searchProcessMode);
                pageController.RegisterHiddenField("REQUESTER", searchRequester);
                pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", string.Empty));
                pageController.RegisterHiddenField("DATE_START", pageController.GetHttpParameter("DATE_START", string.Empty));
                pageController.RegisterHiddenField("DATE_CLOSE", pageController.GetHttpParameter("DATE_CLOSE", string.Empty));
                pageController.RegisterHiddenField("PROCESS_SUBSTATE", searchProcessState);
                pageController.RegisterHiddenField("REQUESTSORTBY", portalSortColumn);
                pageController.RegisterHiddenField("REQUESTORDERBY", portalColumnOrder);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", portalAbsolutePagePosition);
                pageController.RegisterHiddenField("DATA_LIST_SELECTED", portalDisplayedData);
                pageController.RegisterHiddenField("IMAGE_PATH", pageController.GetHttpParameter("IMAGE_PATH"));
                pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
                pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", string.Empty));
                pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", string.Empty));
                pageController.RegisterHiddenField("EXPORT_CSV", pageController.GetHttpParameter("EXPORT_CSV"));
                pageController.RegisterHiddenField("EXPORT_TEXT", pageController.GetHttpParameter("EXPORT_TEXT"));
                pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", string.Empty));
                pageController.Write("</form>");
                pageController.Write("<form name=\"FORM_REQUEST\" id=\"FORM_REQUEST\" target=\"WFGEN_MAIN\" action=\"show.aspx\" method=\"POST\" >");
                pageController.RegisterHiddenField("QUERY", "MANAGE_INSTANCE_LIST");
                pageController.RegisterHiddenField("REQUEST_QUERY", "MANAGE_INSTANCE_LIST");
                pageController.RegisterHiddenField("ID_PROCESS_INST", -1);
                pageController.Write("</form>");
                // FORM_SEARCH posts QUERY=DATA with NEWPROCESS FALSE, returning to the filter form
                // with the current values filled in.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_SEARCH\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "DATA");
                pageController.RegisterHiddenField("LIST_TYPE", "FULL");
                pageController.RegisterHiddenField("NEWPROCESS", "FALSE");
                pageController.RegisterHiddenField("FILTER_PROCESSID", searchFilterProcessId);
                pageController.RegisterHiddenField("FILTER_PROCESS", searchFilterProcessName);
                pageController.RegisterHiddenField("FILTER_PROCESS_VERSION", searchFilterProcessVersion);
                pageController.RegisterHiddenField("TEST", searchProcessMode);
                pageController.RegisterHiddenField("PROCESS_SUBSTATE", searchProcessState);
                pageController.RegisterHiddenField("REQUESTER", searchRequester);
                pageController.RegisterHiddenField("PERIOD", pageController.GetHttpParameter("PERIOD", string.Empty));
                pageController.RegisterHiddenField("DATE_START", pageController.GetHttpParameter("DATE_START", string.Empty));
                pageController.RegisterHiddenField("DATE_CLOSE", pageController.GetHttpParameter("DATE_CLOSE", string.Empty));
                pageController.RegisterHiddenField("DATA_LIST_SELECTED", portalDisplayedData);
                pageController.RegisterHiddenField("TYPECOMPARE", pageController.GetHttpParameter("TYPECOMPARE", string.Empty));
                pageController.RegisterHiddenField("TYPESQL", pageController.GetHttpParameter("TYPESQL", string.Empty));
                pageController.RegisterHiddenField("NAMEDATA", pageController.GetHttpParameter("NAMEDATA", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA1", pageController.GetHttpParameter("VALUEDATA1", string.Empty));
                pageController.RegisterHiddenField("VALUEDATA2", pageController.GetHttpParameter("VALUEDATA2", string.Empty));
                pageController.RegisterHiddenField("DELROW", pageController.GetHttpParameter("DELROW", string.Empty));
                pageController.Write("</form>");
            }

            // In popup mode the page is restyled to sit inside a frame of the parent window:
            // transparent background, report links and chart form hidden, and the parent's frame
            // container shown with its loading indicator hidden.
            if (isPopup)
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

            try
            {
                // The relevant data definitions of the process drive both which columns are
                // fetched and how they are formatted; with no process selected the id passed is
                // -1.
                relatedData = drmDataReportManager.GetRelevantData(lngFilterProcessId);
                // build all the visible fields for the selected columns 
                if (portalDisplayedData.Length > 0)
                {
                    // Names are split on commas without trimming, so each must be posted exactly
                    // as stored.
                    filteredProcessData.AddRange(portalDisplayedData.Split(new char[] { ',' }));
                }
                else
                {
                    // An empty selection lists every relevant data of the process, taking the
                    // unique names from the first table.
                    filteredProcessData = Helper.SelectUniqueValue(relatedData.Tables[0], "NAME", string.Empty);
                }
                // Now we configure the search
                if (!necessaryForExport && !necessaryForTextExport)
                {
                    // Counts first, so a result over the limit can be refused before any rows are
                    // fetched.
                    dataRequestCount =
                    drmDataReportManager.GetRequestsCount(searchFilterProcessName, propertiesList, searchRequesters, conditionParameter, (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight), requestForSuperUsers);
                    // PortalMaxListSize 0 means no limit. With a limit of 500, 501 matches fetch
                    // nothing and the page shows the limit message further down.
                    if (dataRequestCount > 0 && (pageController.PortalMaxListSize == 0 || dataRequestCount <= pageController.PortalMaxListSize))
                    {
                        // Only the page at portalAbsolutePagePosition, PortalListPageSize rows
                        // long, is fetched for display.
                        dataSetProcessInfo = drmDataReportManager.GetRequests(
                            searchFilterProcessName, propertiesList, relatedData, filteredProcessData, searchRequesters, conditionParameter,
                            portalSortColumn, portalColumnOrder, portalAbsolutePagePosition, pageController.PortalListPageSize,
                            pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestForSuperUsers);

                        // From here on, portalListPageSize holds the number of RESULT columns and
                        // serves as the upper bound of the column loops.
                        portalListPageSize = dataSetProcessInfo.Tables["RESULT"].Columns.Count;
                    }
                }
                else
                {
                    // exports take all the requests at once
                    dataSetProcessInfo = drmDataReportManager.GetRequests(
                        searchFilterProcessName, propertiesList, relatedData, filteredProcessData, searchRequesters, conditionParameter,
                        portalSortColumn, portalColumnOrder, 0, 0,
                        pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestForSuperUsers);

                    // Exports pass 0 for both page position and page size; the column count is
                    // kept in the same variable as on the display path.
                    portalListPageSize = dataSetProcessInfo.Tables["RESULT"].Columns.Count;
                }
            }
            catch (Exception exc)
            {
                // Any failure while loading relevant data, counting or fetching ends the page with
                // a generic error message.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                return;
            }
            // HTML rendering: the count line, paging, the table with its fixed and data columns,
            // then the redirect form.
            if (!necessaryForExport && !necessaryForTextExport)
            {
                portalMaxListSize = pageController.PortalMaxListSize;
                // Over the limit, only the count and the limit message are written and the page
                // ends; dataSetProcessInfo is still null at this point.
                if (portalMaxListSize != 0 && dataRequestCount > portalMaxListSize)
                {

                    pageController.Write("<table class=\"ListNumberFound\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell\" width=\"100%\"><span class=\"Title\">" + (dataRequestCount == 1 ? "1 " + pageController.GetLabel("DataListHeaderRequestFound") : dataRequestCount.ToString() + " " + pageController.GetLabel("DataListHeaderRequestsFound")) + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("<br/>");
                    pageController.Write("<table class=\"ListNumberFound\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell\" width=\"100%\"><span class=\"Title\">" + pageController.GetCountedLabel("DataListRequestsFoundExceedsLimitMessage", portalMaxListSize) + "</span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");

                    pageController.Write("</body>");
                    pageController.Write("</html>");
                    return;
                }

                // Zero, one and many requests each get their own label.
                pageController.Write("<table class=\"ListNumberFound\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\" width=\"100%\"><span class=\"Title\">" +
                                        (dataRequestCount == 1 ? "1 " + pageController.GetLabel("DataListHeaderRequestFound") : dataRequestCount == 0 ? pageController.GetLabel("DataListHeaderNoRequestFound") : (dataRequestCount.ToString() + " " + pageController.GetLabel("DataListHeaderRequestsFound"))) +
                                     "</span>");
                // Both status images take ids prefixed with the encoded preference name, the same
                // name used below as the table id.
                pageController.Write("<img id=\"" + pageController.Server.HtmlEncode(strSavedPreferenceName) + ".AjaxUpdateImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\">", false);
                pageController.Write("<img id=\"" + pageController.Server.HtmlEncode(strSavedPreferenceName) + ".AjaxErrorImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" onclick=\"$(this).fadeOut();\">", false);
                pageController.Write("</td>");
                // Fewer than two pages leaves the paging cell empty; otherwise Paging writes links
                // that submit FORM_FILTER with DATA_LIST.
                int pageCount = pageController.CountPages(dataRequestCount, null);
                if (pageCount < 2)
                {
                    pageController.Write("<td class=\"Paging\"></td>");
                }
                else
                {
                    pageController.Write("<td class=\"Paging\"><span class=\"Title\">" + pageController.GetLabel("DataReportListPages") + "</span></td>");
                    pageController.Paging("DATA_LIST", portalAbsolutePagePosition, pageCount, "FORM_FILTER");
                }
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("<div id=\"dataTableContainer\">");
                // The saved column order is placed in the summary attribute for the drag script,
                // and the table starts hidden until the ready handler fades it in.
                pageController.Write("<table id=\"" + pageController.Server.HtmlEncode(strSavedPreferenceName) + "\" class=\"Table draggable\" " + // add class draggable to apply the drag javascript
                    "summary=\"" + strSavedPreferenceColOrder + "\" " + // summary attribute holds the saved column order
                    "cellspacing=\"0\" cellpadding=\"0\" style=\"display:none;\">");
                pageController.Write("<tr class=\"Row\">");
                // The three fixed headers sort on instance number, creation date and requester.
                // The requester sort key is built from the FullNameOrderPattern label over the
                // first-name and last-name columns.
                pageController.ShowListColHeaderStatisticsData("PROCESS_INST_ID", pageController.GetLabel("DataListHeaderNumber"), "auto", portalColumnOrder, portalSortColumn, "CellHeaderText", "move");
                pageController.ShowListColHeaderStatisticsData("PROCESS_INST_DATE_OPEN", pageController.GetLabel("DataListHeaderCreated"), "auto", portalColumnOrder, portalSortColumn, "CellHeaderDate", "move");
                pageController.ShowListColHeaderStatisticsData(pageController.GetLabel("FullNameOrderPattern", "PROCESS_INST_REQUESTER_FIRSTNAME", "PROCESS_INST_REQUESTER_NAME"), pageController.GetLabel("DataListHeaderRequester"), "auto", portalColumnOrder, portalSortColumn, "CellHeaderText", "move");

                // DataView.Find searches on the sort key and throws without one, so sorting by
                // NAME is what lets each result column be looked up by its name.
                DataView dataViewFromRelevantTable = relatedData.Tables["RelevantData"].DefaultView;
                dataViewFromRelevantTable.Sort = "NAME ASC";
                int resultSortIndex;

                // Data columns start at index 5 of RESULT; each row reads the fixed values by
                // column name instead of by position.
                for (int i = 5; i < portalListPageSize; i++)
                {
                    currentColumnName = dataSetProcessInfo.Tables["RESULT"].Columns[i].ColumnName;
                    resultSortIndex = dataViewFromRelevantTable.Find(currentColumnName);
                    string columnPreciseHeaderWidth;
                    string portalHeaderTitle;
                    // Columns with a definition take its DESCRIPTION as title and its DISP_SIZE in
                    // pixels as width, so 200 gives 200px. Columns without a definition use the
                    // column name and 150px, as do defined columns without a DISP_SIZE.
                    if (resultSortIndex != -1)
                    {
                        portalHeaderTitle = dataViewFromRelevantTable[resultSortIndex]["DESCRIPTION"].ToString();
                        if (!string.IsNullOrEmpty(dataViewFromRelevantTable[resultSortIndex]["DISP_SIZE"].ToString()))
                        {
                            columnPreciseHeaderWidth = dataViewFromRelevantTable[resultSortIndex]["DISP_SIZE"] + "px";
                        }
                        else
                        {
                            columnPreciseHeaderWidth = "150px";
                        }
                    }
                    else
                    {
                        portalHeaderTitle = currentColumnName;
                        columnPreciseHeaderWidth = "150px";
                    }
                    string columnTypeName;
                    // The header class follows the .NET column type: Double is numeric, DateTime
                    // is date, and anything else is text.
                    switch (dataSetProcessInfo.Tables["RESULT"].Columns[i].DataType.ToString())
                    {
                        case "System.Double":
                            columnTypeName = "CellHeaderNumeric";
                            break;
                        case "System.DateTime":
                            columnTypeName = "CellHeaderDate";
                            break;
                        default:
                            columnTypeName = "CellHeaderText";
                            break;
                    }
                    pageController.ShowListColHeaderStatisticsData(currentColumnName, portalHeaderTitle, columnPreciseHeaderWidth, portalColumnOrder, portalSortColumn, columnTypeName, "move");
                }
                // last column : empty (nothing to order in it)
                pageController.ShowListColHeaderStatisticsData("EMPTY", "&nbsp;", string.Empty, null, null, "CellHeaderText", "move");
                pageController.Write("</tr>");

                // No rows are written when nothing matched; the header row still shows.
                if (dataRequestCount > 0)
                {
                    // The flag is toggled before use, so the first row is Row, the second AltRow,
                    // and so on. Each row also gets a hover class with a HighLight suffix.
                    bool isMainRow = false;
                    foreach (DataRowView dr in dataSetProcessInfo.Tables["RESULT"].DefaultView)
                    {
                        // Build variable with the process info
                        int processInstanceId = DataAccess.GetInt32FieldValue(dr, "PROCESS_INST_ID", 0);
                        string requesterFirstName = DataAccess.GetStringFieldValue(dr, "PROCESS_INST_REQUESTER_FIRSTNAME", " ");
                        string requesterLastName = DataAccess.GetStringFieldValue(dr, "PROCESS_INST_REQUESTER_NAME", " ");
                        requestersName = pageController.GetLabel("FullNamePattern", requesterFirstName, requesterLastName);
                        DateTime requestDateOpen = DataAccess.GetDateTimeFieldValue(dr, "PROCESS_INST_DATE_OPEN", DateTime.MinValue);
                        int requesterId = DataAccess.GetInt32FieldValue(dr, "PROCESS_INST_ID_USER", 0);

                        isMainRow = !isMainRow;
                        string trClass = isMainRow ? "Row" : "AltRow";
                        pageController.Write("<tr class=\"" + trClass + "\" onmouseover=\"this.className='" + trClass + "HighLight'\" onmouseout=\"this.className='" + trClass + "'\">");

                        pageController.Write("<td class=\"CellText\">", false);
                        // The instance number links to viewRequest with that id, which opens the
                        // request through FORM_REQUEST.
                        urlString = "javascript:viewRequest(" + processInstanceId.ToString() + ");";
                        pageController.Write("<span class=\"Label\"><a class=\"Link\" href='" + urlString + "'>" + processInstanceId.ToString() + "</a></span></td>");
                        pageController.Write("<td class=\"CellDate\">", false);
                        // The creation date is stored in UTC and shown as the user's local short
                        // date.
                        pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(requestDateOpen, pageController.DateTimeFormat.ShortDatePattern) + "</span></td>");

                        pageController.Write("<td class=\"CellText\"><span class=\"Label\">", false);
                        // With calling cards enabled, the requester name opens the card dialog for
                        // PROCESS_INST_ID_USER; otherwise it is plain text. The name is
                        // HTML-encoded in both cases.
                        if (pageController.PortalEnableCallingCard)
                        {
                            pageController.Write("<a href=\"javascript:openDialogCallingCard(" + requesterId + ");\" class=\"CallingCardLink\">" + HttpUtility.HtmlEncode(requestersName) + "</a></span></td>");
                        }
                        else
                        {
                            pageController.Write("<span class=\"DisabledCallingCard\">" + HttpUtility.HtmlEncode(requestersName) + "</span>");
                        }

                        for (int i = 5; i < portalListPageSize; i++)
                        {
                            currentColumnName = dataSetProcessInfo.Tables["RESULT"].Columns[i].ColumnName;
                            string dataType = dataSetProcessInfo.Tables["RESULT"].Columns[i].DataType.ToString();

                            // Format settings come from this column's relevant data definition
                            // when it has one.
                            resultSortIndex = dataViewFromRelevantTable.Find(currentColumnName);
                            if (resultSortIndex != -1)
                            {
                                columnFmtString = DataAccess.GetStringFieldValue(dataViewFromRelevantTable[resultSortIndex], "FORMAT_STRING", string.Empty);
                                columnFmtCulture = DataAccess.GetStringFieldValue(dataViewFromRelevantTable[resultSortIndex], "FORMAT_CULTURE", string.Empty);
                                precision = DataAccess.GetInt32FieldValue(dataViewFromRelevantTable[resultSortIndex], "FORMAT_PRECISION", 0);
                                timezone = DataAccess.GetInt32FieldValue(dataViewFromRelevantTable[resultSortIndex], "FORMAT_TIMEZONE", 0);
                            }

                            // The .NET type of the RESULT column picks the renderer; every type
                            // other than String and Double is treated as a date.
                            switch (dataType)
                            {
                                case "System.String":
                                    processTextValue = DataAccess.GetStringFieldValue(dr, currentColumnName, string.Empty);
                                    pageController.Write("<td class=\"CellText\">", false);
                                    // Text longer than 17 characters gets the full value as an
                                    // encoded tooltip, while the cell shows
                                    // DisplayProcessDataText's version limited to 17.
                                    pageController.Write("<span class=\"Label\"" + ((processTextValue.Length > 17) ? " title=\"" + HttpUtility.HtmlEncode(processTextValue) + "\"" : string.Empty) + ">" + Helper.DisplayProcessDataText(pageController, processTextValue, 17) + "</span></td>");
                                    break;
                                case "System.Double":
                                    // -1 is the default for an absent value. Convert.ToInt32
                                    // rounds, so a stored -0.7 also gives -1 and is shown as an
                                    // empty cell too.
                                    processNumericValue = DataAccess.GetDoubleFieldValue(dr, currentColumnName, -1);
                                    pageController.Write("<td class=\"CellNumeric\">", false);
                                    if (Convert.ToInt32(processNumericValue) != -1)
                                    {
                                        // A tooltip is added when the N-formatted number is longer
                                        // than 17 characters. The visible text is the value
                                        // formatted with the column's format string, precision and
                                        // culture, cut to 17 characters.
                                        pageController.Write("<span class=\"Label\"" + ((processNumericValue.ToString("N", pageController.NumberFormat).Length > 17) ? " title=\"" + HttpUtility.HtmlEncode(Helper.StripNumberDecimal(pageController, processNumericValue)) + "\"" : string.Empty) + ">" + StringsHelper.Ellipses(Helper.DisplayProcessDataNumeric(pageController, processNumericValue, columnFmtString, precision, columnFmtCulture), 17) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
                                    }
                                    pageController.Write("</td>");
                                    break;
                                default:
                                    // MinValue, the default for an absent date, renders as an
                                    // empty cell.
                                    processDateUTCValue = DataAccess.GetDateTimeFieldValue(dr, currentColumnName, DateTime.MinValue);
                                    if (processDateUTCValue != DateTime.MinValue)
                                    {
                                        pageController.Write("<td class=\"CellDate\"", false);
                                        // The tooltip holds the formatted date plus a line with a
                                        // time zone name: the column's FORMAT_TIMEZONE when it is
                                        // above 0, otherwise the user's own zone.
                                        pageController.Write(" title=\"" + Helper.DisplayProcessDataDateTime(pageController, processDateUTCValue, columnFmtString, columnFmtCulture, timezone) + ((timezone > 0) ? "\n" + TimeZoneInformation.GetTimeZone(timezone).DisplayName : "\n" + pageController.CurrentUserTimeZone.DisplayName) + "\">", false);
                                        pageController.Write("<span class=\"Label\">" + Helper.DisplayProcessDataDateTime(pageController, processDateUTCValue, columnFmtString, columnFmtCulture, timezone) + "</span>", false);
                                    }
                                    else
                                    {
                                        pageController.Write("<td class=\"CellDate\">", false);
                                        pageController.Write("<span class=\"Label\">&nbsp;</span>", false);
                                    }
                                    pageController.Write("</td>");
                                    break;
                            }
                        }

                        // An empty closing cell matches the unsortable EMPTY header column.
                        pageController.Write("<td class=\"CellText\">&nbsp;</td>");
                        pageController.Write("</tr>");
                    }
                }
                pageController.Write("</table>");
                pageController.Write("</div>");

                pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // The footer repeats the paging links under the table.
                if (pageCount < 2)
                {
                    pageController.Write("<td class=\"Paging\"></td>");
                }
                else
                {
                    pageController.Paging("DATA_LIST", portalAbsolutePagePosition, pageCount, "FORM_FILTER");
                }
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // Target of refreshFilter in the head script: it posts QUERY=DATA with the chosen
                // process id and delegator into the main frame.
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\"  id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_MAIN\">", false);
                pageController.RegisterHiddenField("QUERY", "DATA");
                pageController.RegisterHiddenField("FILTER_PROCESSID", searchFilterProcessId);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", "");
                pageController.Write("</form>");

                pageController.Write("</body>");
                pageController.Write("</html>");
            }

            // CSV EXPORT using already built result
            if (necessaryForExport)
            {

                // The delimiter comes from the CSVFieldDelimiter label, so a locale can use a
                // semicolon, for example; an empty label falls back to a comma.
                columnHiddenPropertyValue = pageController.GetLabel("CSVFieldDelimiter");
                if (string.IsNullOrEmpty(columnHiddenPropertyValue))
                {
                    columnHiddenPropertyValue = ",";
                }

                // The filename is the URL-encoded process name, then -DATA-, then the server's
                // year, month and day without zero padding, so month 3 is written as 3.
                pageController.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + pageController.Server.UrlEncode(searchFilterProcessName) + "-DATA-" + DateTime.Now.ToLocalTime().Year + "-" + DateTime.Now.ToLocalTime().Month + "-" + DateTime.Now.ToLocalTime().Day + ".csv\"");
                pageController.Response.ContentType = "text/csv";
                //Preferred to use ANSI . Many countries portal are using it   
                pageController.Response.ContentEncoding = System.Text.Encoding.Default;
                foundCustomWithHiddenProperty = true;
                // The header row writes every RESULT column name in quotes, fixed columns
                // included, with the delimiter placed before every name but the first.
                foreach (DataColumn dc in dataSetProcessInfo.Tables["RESULT"].Columns)
                {
                    if (!foundCustomWithHiddenProperty)
                    {
                        pageController.Write(columnHiddenPropertyValue, false);
                    }
                    else
                    {
                        foundCustomWithHiddenProperty = false;
                    }
                    pageController.Write("\"" + dc.ColumnName + "\"", false);
                }
                pageController.Write("\n", false);
                foreach (DataRowView dr in dataSetProcessInfo.Tables["RESULT"].DefaultView)
                {
                    foundCustomWithHiddenProperty = true;
                    // Each row writes the columns from index 0 up to the column count, so exports
                    // also contain the fixed columns that the HTML list renders separately.
                    for (int i = 0; i < portalListPageSize; i++)
                    {
                        if (!foundCustomWithHiddenProperty)
                        {
                            pageController.Write(columnHiddenPropertyValue, false);
                        }
                        else
                        {
                            foundCustomWithHiddenProperty = false;
                        }

                        currentColumnName = dataSetProcessInfo.Tables["RESULT"].Columns[i].ColumnName;
                        // DateTime fields become the local short date and time in quotes; MinValue
                        // becomes an empty field without quotes.
                        if (DataAccess.GetFieldValue(dr, currentColumnName, string.Empty) is DateTime)
                        {
                            processDateUTCValue = DataAccess.GetDateTimeFieldValue(dr, currentColumnName, DateTime.MinValue);
                            pageController.Write((processDateUTCValue != DateTime.MinValue) ? "\"" + pageController.FormatUtcToLocal(processDateUTCValue, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "\"" : string.Empty, false);
                        }
                        else
                        {
                            processTextValue = DataAccess.GetFieldValue(dr, currentColumnName, string.Empty).ToString();
                            if (!string.IsNullOrEmpty(processTextValue))
                            {
                                // Embedded double quotes are doubled before the field is quoted,
                                // so He said "hi" is written as "He said ""hi""", the usual CSV
                                // escaping.
                                processTextValue = processTextValue.Replace("\"", "\"\"");
                            }
                            pageController.Write("\"" + processTextValue + "\"", false);
                        }
                    }
                    pageController.Write("\n", false);
                }
            }

            // reset response encoding, which will allow to export normally
            if (pageController.Response.ContentEncoding.Equals(System.Text.Encoding.Default))
            {
                // A response encoding equal to Encoding.Default, as set by the CSV branch, is
                // switched to UTF-8 at this point, before the text export branch.
                pageController.Response.ContentEncoding = System.Text.Encoding.UTF8;
            }
            //TXT EXPORT using already built result
            if (necessaryForTextExport)
            {
                // The text export uses a tab between fields and CRLF between lines, with the same
                // quoting and date rules as the CSV export.
                columnHiddenPropertyValue = "\t";
                pageController.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + pageController.Server.UrlEncode(searchFilterProcessName) + "-DATA-" + DateTime.Now.ToLocalTime().Year + "-" + DateTime.Now.ToLocalTime().Month + "-" + DateTime.Now.ToLocalTime().Day + ".txt\"");
                pageController.Response.ContentType = "text/plain";
                foundCustomWithHiddenProperty = true;
                foreach (DataColumn dc in dataSetProcessInfo.Tables["RESULT"].Columns)
                {
                    if (!foundCustomWithHiddenProperty)
                    {
                        pageController.Write(columnHiddenPropertyValue, false);
                    }
                    else
                    {
                        foundCustomWithHiddenProperty = false;
                    }
                    pageController.Write("\"" + dc.ColumnName + "\"", false);
                }
                pageController.Write("\r\n", false);
                foreach (DataRowView dr in dataSetProcessInfo.Tables["RESULT"].DefaultView)
                {
                    foundCustomWithHiddenProperty = true;
                    for (int i = 0; i < portalListPageSize; i++)
                    {
                        if (!foundCustomWithHiddenProperty)
                        {
                            pageController.Write(columnHiddenPropertyValue, false);
                        }
                        else
                        {
                            foundCustomWithHiddenProperty = false;
                        }

                        currentColumnName = dataSetProcessInfo.Tables["RESULT"].Columns[i].ColumnName;
                        if (DataAccess.GetFieldValue(dr, currentColumnName, string.Empty) is DateTime)
                        {
                            processDateUTCValue = DataAccess.GetDateTimeFieldValue(dr, currentColumnName, DateTime.MinValue);
                            pageController.Write((processDateUTCValue != DateTime.MinValue) ? "\"" + pageController.FormatUtcToLocal(processDateUTCValue, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "\"" : string.Empty, false);
                        }
                        else
                        {
                            processTextValue = DataAccess.GetFieldValue(dr, currentColumnName, string.Empty).ToString();
                            if (!string.IsNullOrEmpty(processTextValue))
                            {
                                processTextValue = processTextValue.Replace("\"", "\"\"");
                            }
                            pageController.Write("\"" + processTextValue + "\"", false);
                        }
                    }
                    pageController.Write("\r\n", false);
                }
            }
            // close result
            dataSetProcessInfo?.Dispose();
        }

        /// <summary>
        /// Writes the column picker: two multi-selects, with the process's available data on the
        /// left and the current selection on the right, for the process and version posted by
        /// FORM_DATA. INLINE=Y renders it without the page header and without opening the body. The
        /// selected list keeps the order of DATA_LIST_SELECTED, and the window's script hands the
        /// chosen names back to the opener's setDataList as one comma-joined string.
        /// </summary>
        public static void DisplayDataSelectionWindow(PageController pageController)
        {
            int loop, process_id;
            DataSet dsSubBuiltInStates;
            bool popup;

            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager && !pageController.CurrentUserIdentity.IsProcessSupervisor)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }
            // PROCESS_NAME and PROCESS_VERSION come from FORM_DATA; an absent version reaches the
            // id lookup as an empty string.
            string processName = pageController.GetHttpParameter("PROCESS_NAME", string.Empty);
            string processVersion = pageController.GetHttpParameter("PROCESS_VERSION", string.Empty);
            pageController.GetHttpParameter("PROCESS_MODE", string.Empty);
            string listSelected = pageController.GetHttpParameter("DATA_LIST_SELECTED", string.Empty);
            popup = false;
            // Only the exact value Y switches to the inline layout.
            if (pageController.GetHttpParameter("INLINE", "N").Equals("Y"))
            {
                popup = true;
            }

            // Be aware that the attributes are not limited to one database since processes may span multiple databases
            DataReportManager drmDataReportManager;
            if (
                    pageController.LicenseProperties != null &&
                    (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Distributed || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise)
                )
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceStatistics);
            }
            else
            {
                drmDataReportManager = new DataReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            string[] arrList;
            // The selection becomes an array of names: a,b gives two entries, a single name gives
            // one entry, and an empty string gives none.
            if (listSelected.Length > 0)
            {

                if (listSelected.Contains(","))
                {
                    arrList = listSelected.Split(new[] { ',' });
                }
                else
                {
                    arrList = new string[1];
                    arrList[0] = listSelected;
                }
            }
            else
            {
                arrList = new string[0];
            }

            // A failed process or relevant data lookup ends with a generic error message before
            // any markup is written.
            try
            {
                process_id = drmDataReportManager.GetProcessIdByProcessName(processName, processVersion, false);
                dsSubBuiltInStates = drmDataReportManager.GetRelevantData(process_id);
            }
            catch (Exception exc)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                return;
            }

            // Inline mode writes neither the header nor, further down, the closing head and the
            // body opening.
            if (!popup)
            {
                pageController.BuildHtmlHeader(pageController.GetLabel("DataSelectDataPageTitle"), false);
            }

            pageController.Write("<script>");
            // Joins the values of every option in the ITEM list with commas, passes the result to
            // the opener's setDataList and closes the window; without an opener that defines
            // setDataList, nothing happens.
            pageController.Write("function refreshOpener(){");
            pageController.Write("\tvar strDataListSelected=''; ");
            pageController.Write("\tif (typeof(window.opener)!='undefined'){");
            pageController.Write("\t\tif(typeof(window.opener.setDataList)!='undefined'){");
            pageController.Write("\t\t\tfor (inti = 0;inti<document.FORM_ITEMS.ITEM.options.length;inti++){");
            pageController.Write("\t\t\t\tif (inti==0){");
            pageController.Write("\t\t\t\t\tstrDataListSelected = document.FORM_ITEMS.ITEM[inti].value;");
            pageController.Write("\t\t\t\t}else{");
            pageController.Write("\t\t\t\t\tstrDataListSelected = strDataListSelected+','+document.FORM_ITEMS.ITEM[inti].value;");
            pageController.Write("\t\t\t\t}");
            pageController.Write("\t\t\t}");
            pageController.Write("\t\t\twindow.opener.setDataList(strDataListSelected);");
            pageController.Write("\t\t\tself.close();");
            pageController.Write("\t\t}");
            pageController.Write("\t}");
            pageController.Write("}");
            pageController.Write("</script>");
            if (!popup)
            {
                pageController.Write("</head>");
                pageController.Write("<body class=\"PortalDialogPage\">");
            }

            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("DataSelectDataTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentHeader\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            // The title shows the encoded code name or the process description cut to 70
            // characters, depending on PortalDisplayCodeNames.
            if (pageController.PortalDisplayCodeNames)
            {
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataSelectDataPageTitleProcessName", HttpUtility.HtmlEncode(processName)) + "</span>", false);
            }
            else
            {
                string processDescription = drmDataReportManager.GetProcessDescriptionById(process_id);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataSelectDataPageTitleProcessName", StringsHelper.Ellipses(processDescription, 70)) + "</span>", false);
            }

            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_ITEMS\" name=\"FORM_ITEMS\" action=\"" + pageController.ScriptPath + "\" >", false);
            // The QUERY value that opened this window is posted back together with SAVE_REQUEST=Y
            // and the process id.
            pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY"));
            pageController.RegisterHiddenField("SAVE_REQUEST", "Y");
            pageController.RegisterHiddenField("ID_PROCESS", process_id.ToString());
            pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");

            //item(s) available
            pageController.Write("<td class=\"SwitchDialogCaptionAvailable\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataSelectDataPageAvailable") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td>&nbsp;</td>");
            pageController.Write("<td class=\"SwitchDialogCaptionSelected\" >", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DataSelectDataPageSelected") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");

            pageController.Write("<td class=\"FieldValue\">");
            // Both lists are 10 rows high for administrators and 12 for others. The left list
            // offers every relevant data, with NAME as value and DESCRIPTION as caption;
            // double-click or the arrow buttons move items between the lists.
            pageController.Write("<select class=\"SelectCustomWidth\" multiple size=\"" + (pageController.CurrentUserIdentity.IsAdministrator ? 10 : 12).ToString() + "\" name=\"LIST_ITEM\"  ondblclick=\"addItem();\">");
            pageController.BuildSelectOptions(dsSubBuiltInStates.Tables[0], "NAME", "DESCRIPTION", null);
            pageController.Write("</select>");
            pageController.Write("</td>");

            pageController.Write("<td class=\"CellButtonTransfer\" nowrap valign=\"bottom\" align=\"center\" style=\"padding:0px;\">");
            pageController.Write("&nbsp;<input class=\"SwitchButton\" valign=\"bottom\" type=\"button\" name=\"RIGHT\" onclick=\"addItem();\" value=\"&gt;&gt;\" />");
            pageController.Write("<input class=\"SwitchButton\" valign=\"bottom\" name=\"LEFT\" type=\"button\" onclick=\"removeItem();\" value=\"&lt;&lt;\" />", false);
            pageController.Write("</td>");

            //item(s) selected 
            pageController.Write("<td class=\"FieldValue\">");
            pageController.Write("<select class=\"SelectCustomWidth\" multiple size=\"" + (pageController.CurrentUserIdentity.IsAdministrator ? 10 : 12).ToString() + "\" name=\"ITEM\" ondblclick=\"removeItem();\">");

            // Each selected name is looked up with a row filter in which single quotes are
            // doubled, so cost's becomes NAME='cost''s'. Names no longer present in the relevant
            // data are skipped, and the order of the posted list is kept.
            for (loop = 0; loop <= arrList.Length - 1; loop++)
            {
                dsSubBuiltInStates.Tables[0].DefaultView.RowFilter = "NAME='" + arrList[loop].Replace("'", "''") + "'";
                if (dsSubBuiltInStates.Tables[0].DefaultView.Count > 0)
                {
                    DataRowView dr = dsSubBuiltInStates.Tables[0].DefaultView[0];
                    pageController.Write("<option value=\"" + HttpUtility.HtmlEncode(dr["NAME"].ToString()) + "\">" + HttpUtility.HtmlEncode(dr["DESCRIPTION"].ToString()) + "</option>");
                }
            }

            // Disposed once the selected options are written; the left list was already rendered
            // from the same set.
            dsSubBuiltInStates.Dispose();

            pageController.Write("</select>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
            // The save button is a submit button that first runs dialogRefreshOpener on click.
            pageController.Write("<input class=\"Button\" type=\"submit\" name=\"UPDATE\" value=\"" + pageController.GetLabel("DataSelectDataPageButtonSave") + "\" onclick=\"dialogRefreshOpener();\"></input>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
