/*
 * Builds the administration report page for a single process definition. It first requires an
 * administrator or process folder manager, then validates the definition and reads one summary row
 * for the process. The request flags ID_PROCESS, XPDL, REPORT and EXPAND_ALL select one of three
 * outputs: a short summary of errors, warnings and request counts; an XPDL view that hands an
 * export link to a client-side editor; or a detailed report that adds process information,
 * categories and lead time, then calls Show_Participant, Show_Data and Show_Workflow. Every link
 * on the page changes hidden fields of the FORM_REFRESH form and posts it back to this same list
 * query, so those fields carry the page state between requests.
 */
using System;
using System.Collections;

using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;
using System.Data;
using Selnotec.My.Data;
using System.Text;
using Selnotec.My.Collections;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessReportPages
    {

        /// <summary>
        /// Writes the complete HTML response for one process, or an error message in place of the
        /// report when access is denied or data loading fails. The static counters linkCounter and
        /// tableCounter are set to 1 before any output, and the three Show_* helpers receive the
        /// same reports manager used here.
        /// </summary>
        public static void ShowList(PageController pageController)
        {

            // i is reused as the loop index for both the error rows and the warning rows. The two
            // document totals are filled in just before each usage table is written.
            int i, iRunningDocuments, iClosedDocuments;
            string sLeadTime, pvLink = null, sDi;
            // Starts false, so the first validation row written gets the "Row" style.
            bool bColor = false;
            DataSet pvDataSet = null;

            // Users who are neither administrators nor process folder managers get a security
            // error and no report at all. Nothing else has been written to the page at this point.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // A missing or unparsable ID_PROCESS falls back to -1, and that value is passed on to
            // the validator and the data queries.
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // Each flag is true only when the parameter is exactly "Y". The links further down set
            // REPORT to "N", and an empty or missing value also counts as false.
            bool hasXpdl = pageController.GetHttpParameter("XPDL") == "Y";
            bool hasReport = pageController.GetHttpParameter("REPORT") == "Y";
            bool hasExpandAll = pageController.GetHttpParameter("EXPAND_ALL") == "Y";

            // This one manager is reused for the process row, for the category list and for the
            // three Show_* sections.
            ProcessReportsManager pvProcessReportsManager = new ProcessReportsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // Validation runs on every request, whichever view is chosen, because the error count
            // decides whether the XPDL view may be shown.
            ProcessDefinitionValidator pvProcessDefinitionValidator = new ProcessDefinitionValidator(pageController.Settings, idProcess);
            KeyedList validationErrors;
            // The messages are produced in the current user's language. The result is read through
            // two keys, "Errors" and "Warnings", each cast to an ArrayList below.
            pvProcessDefinitionValidator.TryValidateDefinition(pageController.CurrentUserIdentity.Language, out validationErrors);
            // The error count is taken once here and reused for the XPDL gate, the singular or
            // plural labels and the table rows.
            int iCountError = ((ArrayList)validationErrors["Errors"]).Count;
            // Any validation error turns the XPDL view off. For example, XPDL=Y with 2 errors
            // gives hasXpdl = false, so the page falls through to the standard view and the hidden
            // XPDL field is written empty.
            hasXpdl = hasXpdl && (iCountError == 0);
            // Both static counters are set back to 1 before any section is rendered. The client
            // script numbers its lookups from TABLE_1 and LINK_1 upward.
            linkCounter = 1;
            tableCounter = 1;
            try
            {
                // Requests exactly the listed columns for this process, with localized text in the
                // user's language code. The values are read by name right after this block.
                pvDataSet = pvProcessReportsManager.GetProcess(new string[]{"NAME", "DESCRIPTION", "VERSION", "LIMIT", "ID_DURATION_UNIT", "ID_PROCESS_STATUS", "SUBFLOW", "DURATION_WORKHOUR",
                "DATE_UPDATE", "ID_USER_UPDATE", "ARCHIVE_ACTIVITY_RESULT", "NOTIFY_COMPLETE", "ACCESSLEVEL", "USER_FIRSTNAME", "USER_LASTNAME", "STATUS_DESCRIPTION",
                "CATEGORIES_NUMBER", "REQUEST_RUNNING", "REQUEST_CLOSED", "REAL_REQUEST_RUNNING", "REAL_REQUEST_CLOSED"}, idProcess, pageController.CurrentUserIdentity.LanguageCode);
            }
            catch (Exception oException)
            {
                // When loading fails, the page shows only the generic unexpected-error message and
                // stops before any HTML header is built.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), oException);
                // If GetProcess threw, the assignment never happened and pvDataSet is still null,
                // so the null-conditional call avoids dereferencing it.
                pvDataSet?.Dispose();
                return;
            }

            // The code expects the first table to hold at least one row for the process, and only
            // that first row is used.
            DataRow pvDataRow = pvDataSet.Tables[0].Rows[0];
            // Missing values fall back to the defaults given here: 0 for the integers and
            // DateTime.MinValue for the update date. Text fields come from GetStringFieldValue
            // without an explicit default.
            string ProName = DataAccess.GetStringFieldValue(pvDataRow, "NAME");
            string ProDescription = DataAccess.GetStringFieldValue(pvDataRow, "DESCRIPTION");
            int ProVersion = DataAccess.GetInt32FieldValue(pvDataRow, "VERSION", 0);
            int ProLimit = DataAccess.GetInt32FieldValue(pvDataRow, "LIMIT", 0);
            string ProLimitUnit = DataAccess.GetStringFieldValue(pvDataRow, "ID_DURATION_UNIT");
            string ProStatus = DataAccess.GetStringFieldValue(pvDataRow, "ID_PROCESS_STATUS");
            DateTime ProEditDate = DataAccess.GetDateTimeFieldValue(pvDataRow, "DATE_UPDATE", DateTime.MinValue);
            string ProDoc = DataAccess.GetStringFieldValue(pvDataRow, "ARCHIVE_ACTIVITY_RESULT");
            string ProUserFirstname = DataAccess.GetStringFieldValue(pvDataRow, "USER_FIRSTNAME");
            string ProUserLastname = DataAccess.GetStringFieldValue(pvDataRow, "USER_LASTNAME");
            // This category count only decides whether the category list is queried later. When it
            // is 0, the report shows the "no category" label and skips that query.
            int ProNbrSubflow = DataAccess.GetInt32FieldValue(pvDataRow, "CATEGORIES_NUMBER", 0);
            // The REQUEST_* pair feeds one row of the usage table and the REAL_REQUEST_* pair
            // feeds the other. Each row also shows the sum of its two values.
            int ProRunning = DataAccess.GetInt32FieldValue(pvDataRow, "REQUEST_RUNNING", 0);
            int ProClosed = DataAccess.GetInt32FieldValue(pvDataRow, "REQUEST_CLOSED", 0);
            string ProNotification = DataAccess.GetStringFieldValue(pvDataRow, "NOTIFY_COMPLETE");
            string ProAccess = DataAccess.GetStringFieldValue(pvDataRow, "ACCESSLEVEL");
            string ProSubFlow = DataAccess.GetStringFieldValue(pvDataRow, "SUBFLOW");
            string ProWorkingHours = DataAccess.GetStringFieldValue(pvDataRow, "DURATION_WORKHOUR");
            int reallyrunning = DataAccess.GetInt32FieldValue(pvDataRow, "REAL_REQUEST_RUNNING", 0);
            int reallyclosed = DataAccess.GetInt32FieldValue(pvDataRow, "REAL_REQUEST_CLOSED", 0);
            // The data set is released as soon as every value has been copied into locals. Nothing
            // after this point reads from it.
            pvDataSet.Dispose();

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessReportPageTitle"), true, false, false, "HTML 5", true, true, true);
            // Loads the Ace editor script from the shared JavaScript folder. The application
            // version is added as a query string, so each version gets its own script URL.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
            pageController.Write("<script>");
            // When the page is hosted inside a parent window that defines $WFD_REPORT, that
            // dialog's title is set to the localized report title.
            pageController.Write("  if(parent.$WFD_REPORT != null) { parent.$WFD_REPORT.dialog('option', 'title', '" + pageController.GetLabel("ProcessReportPageTitle") + "'); } ");
            // Client helper that toggles one collapsible section. It takes the id of the clicked
            // label and shows or hides the table with the matching number.
            pageController.Write("function expandOrCollapse(linkId) {");
            pageController.Write("	var elemLabel = document.getElementById(linkId)");
            // Extracts the numeric suffix after the first underscore. For 'LINK_3', indexOf('_')
            // is 4, so substr(5, 1) gives '3' and the table looked up is 'TABLE_3'; for 'LINK_12'
            // it takes two characters and gives '12'.
            pageController.Write("	var id = linkId.substr(linkId.indexOf('_', 0) + 1, linkId.length - 5)");
            pageController.Write("	var elemTable = document.getElementById('TABLE_' + id)");
            // A table whose display is '' is currently visible, so it gets hidden; any other
            // display value makes it visible again.
            pageController.Write("	if (elemTable.style.display == '')");
            pageController.Write("	{");
            pageController.Write("		elemTable.style.display = 'none';");
            // substr(2, …) drops the first two characters of the label, its current '+ ' or '- '
            // marker, and the new marker is put in front.
            pageController.Write("		elemLabel.innerHTML = '+ ' + elemLabel.innerHTML.substr(2, elemLabel.length);");
            pageController.Write("	}");
            pageController.Write("	else");
            pageController.Write("	{");
            pageController.Write("		elemTable.style.display = '';");
            pageController.Write("		elemLabel.innerHTML = '- ' + elemLabel.innerHTML.substr(2, elemLabel.length);");
            pageController.Write("	}");
            pageController.Write("}");
            // Expands or collapses every numbered section. It also records the choice in
            // EXPAND_ALL so a later refresh reopens the page in the same state.
            pageController.Write("function expandOrCollapseAll(show) {");
            pageController.Write("	var i = 1;");
            pageController.Write("	var elemTable = null;");
            pageController.Write("	var elemLabel = null;");
            // Only true is stored as 'Y'. Collapsing stores an empty value, which the server reads
            // back as false.
            pageController.Write("	document.getElementById('FORM_REFRESH').EXPAND_ALL.value = (show) ? 'Y' : ''");
            // Walks TABLE_1, TABLE_2 and so on, stopping at the first number with no table.
            // Sections numbered after a gap are therefore never reached.
            pageController.Write("	while (true)");
            pageController.Write("	{");
            pageController.Write("		elemTable = document.getElementById('TABLE_' + i);");
            pageController.Write("		elemLabel = document.getElementById('LINK_' + i);");
            pageController.Write("	    if (elemTable == null)");
            pageController.Write("	    {");
            pageController.Write("		    break;");
            pageController.Write("	    }");
            pageController.Write("	    if (show)");
            pageController.Write("	    {");
            pageController.Write("		    elemTable.style.display = '';");
            pageController.Write("		    elemLabel.innerHTML = '- ' + elemLabel.innerHTML.substr(2, elemLabel.length);");
            pageController.Write("	    }");
            pageController.Write("	    else");
            pageController.Write("	    {");
            pageController.Write("		    elemTable.style.display = 'none';");
            pageController.Write("		    elemLabel.innerHTML = '+ ' + elemLabel.innerHTML.substr(2, elemLabel.length);");
            pageController.Write("	    }");
            pageController.Write("		i++;");
            pageController.Write("	}");
            pageController.Write("}");
            // Asks whether to include files before the XPDL download. Confirm sets INCLUDE_FILE to
            // 'Y' and cancel sets it to an empty value, and the GET form is submitted in both
            // cases.
            pageController.Write("function downloadXPDL() {");
            pageController.Write("	if (confirm(\"" + pageController.GetLabel("ProcessReportPageXPDLDownload") + "\"))");
            pageController.Write("	{");
            pageController.Write("		document.getElementById('FORM_XPDL_DOWNLOAD').INCLUDE_FILE.value='Y';");
            pageController.Write("	}");
            pageController.Write("	else");
            pageController.Write("	{");
            pageController.Write("	    document.getElementById('FORM_XPDL_DOWNLOAD').INCLUDE_FILE.value='';");
            pageController.Write("	}");
            pageController.Write("	document.getElementById('FORM_XPDL_DOWNLOAD').submit();");
            pageController.Write("}");
            // Reposts FORM_REFRESH with whatever hidden values it currently holds, so the current
            // view and expand state are rebuilt on the server.
            pageController.Write("function windowrefresh() {");
            pageController.Write("  document.getElementById('FORM_REFRESH').submit();");
            pageController.Write("}");
            pageController.Write("</script>");

            pageController.Write("<body class=\"ReportPage\">");
            // This posted form carries the page state. QUERY routes the request back to this list
            // page, and the three flags repeat the values already resolved above.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_REPORT_LIST");
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            // The XPDL value written here is the one already gated by the error count, not the raw
            // request parameter.
            pageController.RegisterHiddenField("XPDL", (hasXpdl) ? "Y" : String.Empty);
            pageController.RegisterHiddenField("REPORT", (hasReport) ? "Y" : String.Empty);
            pageController.RegisterHiddenField("EXPAND_ALL", (hasExpandAll) ? "Y" : String.Empty);
            pageController.Write("</form>");
            // A separate GET form used only by downloadXPDL. It targets the XPDL export query with
            // DOWNLOAD_FILE set to 'Y', and INCLUDE_FILE starts empty until the script fills it.
            pageController.Write("<form style=\"margin:0px\" method=\"GET\" id=\"FORM_XPDL_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_EXPORT_XPDL");
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            pageController.RegisterHiddenField("DOWNLOAD_FILE", "Y");
            pageController.RegisterHiddenField("INCLUDE_FILE", String.Empty);
            pageController.Write("</form>");
            pageController.Write("<table class=\"ReportTitleHeader\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // Title line with the HTML-encoded process name followed by "v" and the version. For
            // example, a process named Sample at version 3 shows "Sample v3".
            pageController.Write("<td class=\"CellTitle\"><span class=\"Title\"> " + pageController.Server.HtmlEncode(ProName) + " v" + ProVersion.ToString() + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            // Subtitle built from localized fragments: the process id, the update date converted
            // from UTC to local time in short-date format, and the updater's name formatted
            // through the FullNamePattern label and then HTML-encoded.
            pageController.Write("<td class=\"CellSubTitle\"><span class=\"SubTitle\">" + pageController.GetLabel("ProcessReportPageHeaderDescriptionProcess") + idProcess.ToString() + " " + pageController.GetLabel("ProcessReportPageHeaderDescriptionModified") + " " + pageController.FormatUtcToLocal(ProEditDate, pageController.DateTimeFormat.ShortDatePattern) + " " + pageController.GetLabel("ProcessReportPageHeaderDescriptionBy") + " " + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { ProUserFirstname, ProUserLastname })) + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // Summary view, used whenever REPORT is not "Y". It writes the link bar, the
            // validation results and the usage counts, then returns at the end of this block, so
            // the detailed sections below never run for it.
            if (!hasReport)
            {
            // The static counters are set to 1 again at the start of the summary view.
            linkCounter = 1;
			tableCounter = 1;
        
            // The no_print class is on the link bar, and the print link below calls window.print.
            pageController.Write("<table class=\"ReportLinks no_print\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
            // Because hasXpdl already requires zero errors, iCountError is always 0 inside this
            // branch.
            if (hasXpdl)
            {
                // The export URL for this process. It is handed to createXmlReportEditor below
                // instead of being written as a link.
                pvLink = pageController.ScriptPath + "?QUERY=PROCESS_EXPORT_XPDL&ID_PROCESS=" + idProcess.ToString();
                if (iCountError == 0)
                {
                    // Clears the XPDL field and reposts, which returns to the standard view with
                    // the other hidden values unchanged.
                    pageController.Write("<a href=\"javascript:{document.getElementById('FORM_REFRESH').XPDL.value='';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageHeaderStandardView") + "</a>");
                }
                pageController.Write("<a class=\"Link\" href=\"javascript:{windowrefresh();}\">" + pageController.GetLabel("ProcessReportPageHeaderRefresh") + "</a>");
            }
            else
            {
                // When a parent $WFD_REPORT dialog exists, its resize callback is replaced with a
                // function that does nothing.
                pageController.Write("<script> if(window.parent.$WFD_REPORT !== undefined) { window.parent.$WFD_REPORT.dialog({ resize: function(event,ui){  } }); } </script>");
                // Sets REPORT to 'Y' and reposts, which switches the next request to the detailed
                // report branch.
                pageController.Write("<a href=\"javascript:{document.getElementById('FORM_REFRESH').REPORT.value='Y';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderShowDetailReport") + "</a>");
                // The XPDL view link is offered only when validation found no errors. The refresh
                // and print links appear in both cases.
                if (iCountError == 0)
                {
                    pageController.Write("<a href=\"javascript:{document.getElementById('FORM_REFRESH').XPDL.value='Y';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderXPDLView") + "</a>");
                    pageController.Write("<a class=\"Link\" href=\"javascript:{windowrefresh();}\">" + pageController.GetLabel("ProcessReportPageHeaderRefresh") + "</a>");
                    pageController.Write("<a href=\"javascript:{window.print();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderPrint") + "</a>");
                }
                else
                {
                    pageController.Write("<a class=\"Link\" href=\"javascript:{windowrefresh();}\">" + pageController.GetLabel("ProcessReportPageHeaderRefresh") + "</a>");
                    pageController.Write("<a href=\"javascript:{window.print();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderPrint") + "</a>");
                }
            }
            pageController.Write("</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The XPDL view ends here. It passes the export URL to the client function
            // createXmlReportEditor, closes the document and returns before any report tables are
            // written.
            if (hasXpdl)
            {
                pageController.Write("<script> createXmlReportEditor(\"" + pvLink + "\"); </script>");
                pageController.Write("</body>");
                pageController.Write("</html>");
                return;
            }

            // The same parent-dialog resize script as in the non-XPDL link branch. Only the
            // non-XPDL path reaches this line.
            pageController.Write("<script> if(window.parent.$WFD_REPORT !== undefined) { window.parent.$WFD_REPORT.dialog({ resize: function(event,ui){  } }); } </script>");

            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageErrorsAndWarnings") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"TableHeader\"  cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // A count of 0 or 1 uses the singular label and larger counts use the plural one. For
            // example, 0 errors shows "0" followed by the singular error label.
            if (iCountError <=1) {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Errors"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelError") + "</span>");
            } else {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Errors"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelErrors") + "</span>");
            }
            // The warnings follow the same singular or plural rule: 1 warning uses the singular
            // label and 2 uses the plural one.
            if (((ArrayList)validationErrors["Warnings"]).Count <=1) {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelWarning") + "</span>");
            } else {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelWarnings") + "</span>");
            }
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageRecordFound") + "</span>");
            // The header row of ErrorsandWarningsTableData is written only when at least one error
            // or warning exists.
            if (iCountError!=0 || ((ArrayList)validationErrors["Warnings"]).Count!=0)
            {
                pageController.Write("<table class=\"Table\" id=\"ErrorsandWarningsTableData\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageType") + "</span></td>");
                pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDescription") + "</span></td>");
                pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");
            }
            if (iCountError > 0)
            {
                // Writes one row per error message, each labeled with the localized error type.
                for (i = 0; i < ((ArrayList)validationErrors["Errors"]).Count; i++)
                {
                    // The row style alternates and continues from errors into warnings. With 2
                    // errors and 1 warning, the styles come out as Row, AltRow, Row.
                    bColor = !bColor;
                    // The hover handler swaps to the same style name with "HighLight" added, and
                    // mouseout restores the base style.
                    pageController.Write("<tr class=\"" + (bColor ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (bColor ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (bColor ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellError\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageError") + "</span></td>");
                    // The null-conditional ToString makes a null entry produce an empty cell
                    // instead of throwing.
                    pageController.Write("<td class=\"CellErrorLabel\"><span class=\"Label\">" + ((ArrayList)validationErrors["Errors"])[i]?.ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            }
            if (((ArrayList)validationErrors["Warnings"]).Count > 0)
            {
                // Writes the warning rows after the error rows, sharing the same alternating
                // style.
                for (i = 0; i < ((ArrayList)validationErrors["Warnings"]).Count; i++)
                {
                    bColor = !bColor;
                    pageController.Write("<tr class=\"" + (bColor ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (bColor ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (bColor ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellWarning\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWarning") + "</span></td>");
                    pageController.Write("<td class=\"CellWarningLabel\"><span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"])[i]?.ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            }
           
            pageController.Write("</table>");
            // iRunningDocuments is the total of REQUEST_RUNNING and REQUEST_CLOSED, and
            // iClosedDocuments is the total of the two REAL_REQUEST_* counts. For example, 4
            // running and 6 closed give 10. Each total goes into the last column of its own row.
            iRunningDocuments = ProRunning + ProClosed;
            iClosedDocuments = reallyrunning + reallyclosed;

            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageUsageTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"TableHeader\"  cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // The usage table has four data columns: the row caption, the in-progress count, the
            // closed count and their total.
            pageController.Write("<table class=\"Table\" id=\"UsageTableData\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellHeaderCaption\">" + pageController.GetLabel("ProcessReportPageUsageRequestTitle") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageInprogressRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageClosedRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageTotalRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            // The row captioned ProcessReportPageRealRequestCell shows the REAL_REQUEST_* values
            // and their sum.
            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageRealRequestCell") + " </span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + reallyrunning.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + reallyclosed.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + iClosedDocuments.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            // The row captioned ProcessReportPageRequestInTestCell shows the REQUEST_* values and
            // their sum.
            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"CellCaption\"><span class=\"Label\"> " + pageController.GetLabel("ProcessReportPageRequestInTestCell") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + ProRunning.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + ProClosed.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + iRunningDocuments.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</body>");
            pageController.Write("</html>");
            // The summary view ends here. The detailed information and the Show_* sections are
            // written only for REPORT=Y.
            return;
            }
            // Detailed view. It starts with the same parent-dialog resize script and link bar
            // layout, but offers links back to the summary and options to expand or collapse every
            // section.
            pageController.Write("<script> if(window.parent.$WFD_REPORT !== undefined) { window.parent.$WFD_REPORT.dialog({ resize: function(event,ui){  } }); } </script>");

            pageController.Write("<table class=\"ReportLinks no_print\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
            // As in the summary view, hasXpdl implies zero errors here, so the standard-view link
            // is always written in this branch.
            if (hasXpdl)
            {
                pvLink = pageController.ScriptPath + "?QUERY=PROCESS_EXPORT_XPDL&ID_PROCESS=" + idProcess.ToString();
                if (iCountError == 0)
                {
                    pageController.Write("<a href=\"javascript:{document.getElementById('FORM_REFRESH').XPDL.value='';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageHeaderStandardView") + "</a>");
                }
                pageController.Write("<a class=\"Link\" href=\"javascript:{windowrefresh();}\">" + pageController.GetLabel("ProcessReportPageHeaderRefresh") + "</a>");
            }
            else
            {
                // Sets REPORT to 'N' and reposts. Since only 'Y' selects the detailed view, the
                // next page is the summary.
                pageController.Write("<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REFRESH').REPORT.value='N';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderShowReport") + "</a>");
                if (iCountError == 0)
                {
                    pageController.Write("<a href=\"javascript:{document.getElementById('FORM_REFRESH').XPDL.value='Y';document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderXPDLView") + "</a>");
                }

                pageController.Write("<a class=\"Link\" href=\"javascript:{windowrefresh();}\">" + pageController.GetLabel("ProcessReportPageHeaderRefresh") + "</a>");
                pageController.Write("<a href=\"javascript:{window.print();}\" class=\"Link\">" + pageController.GetLabel("ProcessReportPageHeaderPrint") + "</a>");
                // Closes the first cell early and opens a CellOptions cell for the expand and
                // collapse links. The closing tags after this block then close that second cell.
                pageController.Write("</span></td>");
                pageController.Write("<td class=\"CellOptions\"><span class=\"Label\">", false);
                // Both links call expandOrCollapseAll, which also records the choice in the hidden
                // EXPAND_ALL field for the next refresh.
                pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:expandOrCollapseAll(true);\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageHeaderExpandAll") + "</span></a>");
                pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:expandOrCollapseAll(false);\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageHeaderCollapseAll") + "</span></a>");
            }
            pageController.Write("</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            // XPDL view in the detailed branch: the same editor handoff and early return as in the
            // summary branch.
            if (hasXpdl)
            {
                pageController.Write("<script> createXmlReportEditor(\"" + pvLink + "\"); </script>");
                pageController.Write("</body>");
                pageController.Write("</html>");
                return;
            }

            // The validation section and the usage section below follow the same rules as in the
            // summary view: singular or plural labels, a header row only when there are messages,
            // alternating row styles, and the same two totals.
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageErrorsAndWarnings") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"TableHeader\"  cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            if (iCountError <=1) {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Errors"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelError") + "</span>");
            } else {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Errors"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelErrors") + "</span>");
            }
            if (((ArrayList)validationErrors["Warnings"]).Count <=1) {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelWarning") + "</span>");
            } else {
                pageController.Write("<span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"]).Count.ToString() + "</span>");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageLabelWarnings") + "</span>");
            }
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageRecordFound") + "</span>");
            if (iCountError!=0 || ((ArrayList)validationErrors["Warnings"]).Count!=0) 
                {
                    pageController.Write("<table class=\"Table\" id=\"ErrorsandWarningsTableData\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageType") + "</span></td>");
                    pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDescription") + "</span></td>");
                    pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            if (iCountError > 0)
            {
                for (i = 0; i < ((ArrayList)validationErrors["Errors"]).Count; i++)
                {
                    bColor = !bColor;
                    pageController.Write("<tr class=\"" + (bColor ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (bColor ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (bColor ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellError\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageError") + "</span></td>");
                    pageController.Write("<td class=\"CellErrorLabel\"><span class=\"Label\">" + ((ArrayList)validationErrors["Errors"])[i]?.ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            }
            if (((ArrayList)validationErrors["Warnings"]).Count > 0)
            {
                for (i = 0; i < ((ArrayList)validationErrors["Warnings"]).Count; i++)
                {
                    bColor = !bColor;
                    pageController.Write("<tr class=\"" + (bColor ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + (bColor ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + (bColor ? "Row" : "AltRow") + "'\">");
                    pageController.Write("<td class=\"CellWarning\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWarning") + "</span></td>");
                    pageController.Write("<td class=\"CellWarningLabel\"><span class=\"Label\">" + ((ArrayList)validationErrors["Warnings"])[i]?.ToString() + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }
            }
           
            pageController.Write("</table>");
            // The totals are computed the same way as in the summary view: REQUEST_* for
            // iRunningDocuments and REAL_REQUEST_* for iClosedDocuments.
            iRunningDocuments = ProRunning + ProClosed;
            iClosedDocuments = reallyrunning + reallyclosed;

            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageUsageTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"TableHeader\"  cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"Table\" id=\"UsageTableData\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellHeaderCaption\">" + pageController.GetLabel("ProcessReportPageUsageRequestTitle") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageInprogressRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageClosedRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("ProcessReportPageUsageTotalRequestHeader") + "</td>");
            pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageRealRequestCell") + " </span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + reallyrunning.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + reallyclosed.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + iClosedDocuments.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"CellCaption\"><span class=\"Label\"> " + pageController.GetLabel("ProcessReportPageRequestInTestCell") + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + ProRunning.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + ProClosed.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + iRunningDocuments.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Process information section. It is written only in the detailed view.
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageInformationTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"TableHeader\"  cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationName") + "</span></td>");
            // User-supplied text such as the name and description is HTML-encoded before output.
            // Values taken from localized labels are written as they are.
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(ProName) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationVersion") + "</span></td>");
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ProVersion.ToString() + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationDescription") + "</span></td>");
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(ProDescription) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationStatus") + "</span></td>");
            // The status text comes from a label whose key ends with the raw ID_PROCESS_STATUS
            // value. A status X looks up DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_X.
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.GetLabel("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_" + ProStatus) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationSubflow") + "</span></td>");
            // Only the exact value "Y" shows Yes. Null, an empty value, "N" or lowercase "y" all
            // show No, and the same rule applies to the other yes/no rows below.
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((ProSubFlow != "Y") ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationAccessLevel") + "</span></td>");
            // The access level is shown through a label keyed with the raw ACCESSLEVEL value added
            // after an underscore.
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationAccessLevel_" + ProAccess) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            // A category count of 0 shows the "no category" label without querying the categories.
            if (ProNbrSubflow == 0)
            {
                sDi = pageController.GetLabel("ProcessReportPageInformationCategoryNull");
            }
            else
            {
                DataSet pvDostatus;
                try
                {
                    // If loading the categories fails, the error message is written after the part
                    // of the report already sent, and the page stops without the remaining
                    // sections or closing tags.
                    pvDostatus = pvProcessReportsManager.GetProcessCategories(idProcess);
                }
                catch (Exception oException)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), oException);
                    return;
                }

                // Goes through the rows in the order of the table's default view.
                IEnumerator pvIEnumerator = pvDostatus.Tables[0].DefaultView.GetEnumerator();
                StringBuilder pvStringBuilder = new StringBuilder();

                while (pvIEnumerator.MoveNext())
                {
                    DataRowView pvDataRowView = (DataRowView)pvIEnumerator.Current;
                    // Category names are joined with "; " and no separator comes before the first
                    // one. For example, names A, B and C give "A; B; C". Each name is HTML-encoded
                    // before it is appended.
                    if (pvStringBuilder.Length == 0)
                    {
                        pvStringBuilder.Append(pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(pvDataRowView, "NAME")));
                    }
                    else
                    {
                        pvStringBuilder.Append("; " + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(pvDataRowView, "NAME")));
                    }
                }
                // If the query returns no rows, sDi ends up as an empty string and the cell is
                // empty.
                sDi = pvStringBuilder.ToString();
                pvDostatus.Dispose();
            }

            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationCategory") + "</span></td>");
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + sDi + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationLeadTime") + "</span></td>");
            // A positive limit is shown as the number, a space and a unit word chosen from the
            // unit code. Zero or a negative value shows the "no lead time" label instead.
            if (ProLimit > 0)
            {
                // The codes d, h, n, s and yyyy map to the day, hour, minute, second and year
                // labels. A limit of exactly 1 takes the singular label and any larger value the
                // plural one.
                switch (ProLimitUnit)
                {
                    case "d":
                        sLeadTime = ProLimit == 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeDay") : pageController.GetLabel("ProcessReportPageInformationLeadTimeDays");
                        break;
                    case "h":
                        sLeadTime = ProLimit == 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeHour") : pageController.GetLabel("ProcessReportPageInformationLeadTimeHours");
                        break;
                    case "m":
                        // Months are handled differently. When the user's default country code is
                        // EN or US in any letter case, fixed English words are used ("month" for
                        // 1, "months" above 1). Other countries get a single month label whatever
                        // the count.
                        sLeadTime = (pageController.CurrentUserIdentity.DefaultCountryCode.ToUpper() == "EN" || pageController.CurrentUserIdentity.DefaultCountryCode.ToUpper() == "US")
                            ? (ProLimit > 1 ? "months" : "month")
                            : pageController.GetLabel("ProcessReportPageInformationLeadTimeMonth");
                        break;
                    case "n":
                        sLeadTime = ProLimit == 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeMin") : pageController.GetLabel("ProcessReportPageInformationLeadTimeMins");
                        break;
                    case "s":
                        sLeadTime = ProLimit == 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeSec") : pageController.GetLabel("ProcessReportPageInformationLeadTimeSecs");
                        break;
                    case "yyyy":
                        sLeadTime = ProLimit == 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeYear") : pageController.GetLabel("ProcessReportPageInformationLeadTimeYears");
                        break;
                    default:
                        // An unrecognized unit code leaves the word empty. For example, a limit of
                        // 3 with an unknown unit shows "3 " with only a trailing space.
                        sLeadTime = string.Empty;
                        break;
                }

                // For example, a limit of 3 with unit "d" gives "3 " followed by the plural day
                // label.
                sLeadTime = ProLimit.ToString() + " " + sLeadTime;
            }
            else
            {
                sLeadTime = pageController.GetLabel("ProcessReportPageInformationLeadTimeNull");
            }
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + sLeadTime + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationDurationWorkhour") + "</span></td>");
            // The working-hours, notify-on-complete and archive rows use the same exact-"Y" test
            // as the subflow row.
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((ProWorkingHours != "Y") ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationNotifyComplete") + "</span></td>");
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((ProNotification != "Y") ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
            pageController.Write("<td class=\"TableCellCaption\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationArchive") + "</span></td>");
            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + ((ProDoc != "Y") ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
            pageController.Write("</tr>");

            // The process information table ends here. The remaining sections come from the Show_*
            // helpers.
            pageController.Write("</table>");

            // The three helpers run in this order and write their sections straight into the page.
            // Each receives the process id and the shared reports manager.
            try
            {
                Show_Participant(pageController,idProcess, pvProcessReportsManager);
                Show_Data(pageController,idProcess, pvProcessReportsManager);
                Show_Workflow(pageController,idProcess, pvProcessReportsManager);
            }
            catch (AdministrationException aException)
            {
                // An AdministrationException shows only its message under the administration error
                // title. Any other exception also passes the exception object to
                // WriteErrorMessage. Both paths return before the expand script and the closing
                // tags.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), aException.Message);
                return;
            }
            catch (Exception oException)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), oException.Message, oException);
                return;
            }

            // This script runs only after every section has been written, since
            // expandOrCollapseAll finds each table by its id.
            pageController.Write("<script type=\"text/javascript\">");
            // Reapplies the saved expand state. EXPAND_ALL=Y opens every section; otherwise every
            // section is collapsed and its label marker is replaced with '+ '.
            pageController.Write("  expandOrCollapseAll(" + (hasExpandAll ? "true" : "false") + ");");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
