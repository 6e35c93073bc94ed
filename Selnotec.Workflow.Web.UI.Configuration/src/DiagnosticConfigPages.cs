/*
 * Renders an administrator-only diagnostics page as HTML, written piece by piece through the
 * PageController. ShowForm checks the user's rights and writes the head with a small script. It
 * then writes a hidden portal form used to open a process instance, and a save form that wraps a
 * four-section table. Each section's rows come from a DataSet returned by a DiagnosticManager
 * built on the MainDbSource connection string. A section shows a nested table of its rows, or a
 * label when its named table is empty. Tags are opened and closed across separate Write calls, so
 * the calls must stay in order for the markup to nest correctly.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// Holds only the static ShowForm routine; nothing here uses an instance, so the empty
    /// constructor has no role in rendering.
    /// </summary>
    public class DiagnosticConfigPages
    {
        public DiagnosticConfigPages()
        {
        }


        //---------------------------------------------------------------------
        // PAGE FUNCTION: ShowForm
        //						Renders the page.
        // PARAMETER:	pageController	The controller responsible for the page.
        // RETURN VALUE: N/A
        //---------------------------------------------------------------------
        public static void ShowForm(PageController pageController)
        {
            #region Variable declarations
            //===================================================================
            double sizeInBytes = 0;
            #endregion

            // Administrator Only!
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // A non-administrator gets only the security error and the method returns at once,
                // so no page markup is written and no database query is made.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // The script below is written after the header call and before the literal closing
            // head tag, so gotoRequest is defined inside the head section.
            pageController.BuildHtmlHeader(pageController.GetLabel("GeneralConfigHeaderTitle"));
            pageController.Write("<script type=\"text/javascript\">");
			// gotoRequest copies the clicked request id into the ID_PROCESS_INST hidden field of
			// FORM_PORTAL and submits that form; because the form targets _blank, the request
			// opens in a new window while this page stays as it is.
			pageController.Write("function gotoRequest(requestId) {");
            pageController.Write("  document.getElementById('FORM_PORTAL').ID_PROCESS_INST.value=requestId;");
            pageController.Write("  document.getElementById('FORM_PORTAL').submit();");
			pageController.Write("}");
            pageController.Write("</script>");
			pageController.Write("</head>");
			pageController.GetGlobalJsScript();

			pageController.ShowHeader("DIAGNOSTIC");

			// FORM_PORTAL posts to PortalUrl and asks for the process instance form with SUPERUSER
			// set to Y. Its ID_PROCESS_INST starts empty and is filled only by gotoRequest. It is
			// closed before FORM_SAVE opens, so the two forms do not nest.
			pageController.Write ("<form style=\"margin:0px\" method=\"post\" id=\"FORM_PORTAL\" action=\"" + pageController.PortalUrl + "\" target=\"_blank\">",false);
			pageController.RegisterHiddenField("QUERY", "CONTEXT");
			pageController.RegisterHiddenField("REQUEST_QUERY", "PROCESS_INSTANCE_FORM");
            pageController.RegisterHiddenField("ID_PROCESS_INST", "");
			pageController.RegisterHiddenField("SUPERUSER", "Y");
			pageController.Write ("</form>");

            // FORM_SAVE posts back to ScriptPath with QUERY set to GENERAL_SAVE. The onsubmit
            // handler returns the && of two client checks: a false from the first skips the
            // second, and either false cancels submission.
            pageController.Write("<form name=\"FORM_SAVE\" id=\"FORM_SAVE\" method=\"post\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return (checkFormValidity() && validateFormFields())\">");
			pageController.RegisterHiddenField("QUERY", "GENERAL_SAVE"); 
            pageController.RegisterHiddenField("REDIRECT_QUERY", string.Empty);
            pageController.RegisterHiddenField("CLOSE", string.Empty);
			pageController.RegisterHiddenField("LANGUAGE_PREF", pageController.GetLanguagePrefParameter());            
			pageController.Write("<div id=\"formSaveDiv\" class=\"noFooter\">");

			pageController.Write("<table class=\"MainPanel\" cellspacing=\"0\" cellpadding=\"0\">");

            // The provider name and connection string both come from the MainDbSource entry. If
            // that entry is absent, the ConnectionStrings indexer returns null and reading its
            // properties throws before any section is written.
            DiagnosticManager diagnosticManager = new DiagnosticManager(ConfigurationManager.ConnectionStrings["MainDbSource"].ProviderName, ConfigurationManager.ConnectionStrings["MainDbSource"].ConnectionString);

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DiagnosticFilesSizes")+"</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // Each section follows the same shape: a title row spanning three columns, then one
            // row whose single three-column cell holds either a nested table of results or an
            // empty-state label.
            DataSet dsFileSizes = diagnosticManager.GetFileSizes();
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"\" colspan=\"3\">", false);
            // Indexing Tables by name returns null when the DataSet has no table of that name, so
            // reading Rows would then throw; each section depends on its query producing the
            // expected table name.
            if (dsFileSizes.Tables["FILE_SIZES"].Rows.Count > 0)
            {
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");

                pageController.Write("<tr class=\"Row\">");
                // Only three headers (total, average, maximum) are written, while the inner loop
                // writes one cell per DataColumn. The headers line up only when FILE_SIZES has
                // exactly these three columns in this order.
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColTotal")+"</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColAverage") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColMax") + "</td>");
                pageController.Write("</tr>");

                foreach (DataRow row in dsFileSizes.Tables["FILE_SIZES"].Rows)
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    foreach (DataColumn column in dsFileSizes.Tables["FILE_SIZES"].Columns)
                    {
                        if (!Convert.IsDBNull(row[column]))
                        {
                            // Each column is read as a byte count and converted to double so it
                            // can be formatted both as a readable size and as a raw number.
                            sizeInBytes = Convert.ToDouble(row[column]);
                        }
                        // FormatFileSize splits the byte count into a display Size and a Unit. The
                        // unit is appended to "FileSize" to build a label key, so every unit it
                        // can return needs a matching label.
                        Selnotec.My.IO.FileSizeInfo fsi = Selnotec.My.IO.IOHelper.FormatFileSize(sizeInBytes);

                        // The visible text shows the scaled size with its localized unit, while
                        // the tooltip shows the exact byte count with the "n" format. For example,
                        // 1536 renders as "1,536.00 bytes" under an en-US culture.
                        pageController.Write("<td class=\"CellText\"><span class=\"Label\" title=\"" + string.Format("{0:n}",sizeInBytes) + " bytes\">" + fsi.Size + " " + pageController.GetLabel("FileSize" + fsi.Unit) + "</span></td>");
                    }
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
            }
            else
            {
                pageController.Write(pageController.GetLabel("DiagnosticStuckRequestsEmpty"));
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");

            
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DiagnosticStuckRequests")+"</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Stuck requests use the same layout, with five headers that must match the order of
            // the STUCK_REQUESTS columns.
            DataSet dsStuckR = diagnosticManager.GetStuckRequests();

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"\" colspan=\"3\">", false);
            if (dsStuckR.Tables["STUCK_REQUESTS"].Rows.Count > 0)
            {
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequest") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColProcessName") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColName") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequester") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColStartDate") + "</td>");
                pageController.Write("</tr>");

                foreach (DataRow row in dsStuckR.Tables["STUCK_REQUESTS"].Rows)
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    foreach (DataColumn column in dsStuckR.Tables["STUCK_REQUESTS"].Columns)
                    {
                        // Only the ID_PROCESS_INST column becomes a clickable cell that calls
                        // gotoRequest with the row's value; every other column is written as plain
                        // text.
                        if (column.ColumnName == "ID_PROCESS_INST")
                        {
                            // The cell text and tooltip are HTML-encoded, so markup characters in
                            // the id display literally.
                            pageController.Write("<td class=\"CellLinkValue\" onclick=\"javascript: gotoRequest(" + row[column] + ");\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(row[column].ToString()) + "\">" + pageController.Server.HtmlEncode(row[column].ToString()) + "</span></td>");
                        }
                        else
                        {
                            // Every other value is HTML-encoded in both the tooltip and the
                            // visible text. A DBNull value becomes an empty string through
                            // ToString.
                            pageController.Write("<td class=\"CellText\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(row[column].ToString()) + "\">" + pageController.Server.HtmlEncode(row[column].ToString()) + "</span></td>");
                        }
                    }
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
            }
            else
            {
                pageController.Write(pageController.GetLabel("DiagnosticStuckRequestsEmpty"));
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DiagnosticAutomaticActionsTimeout")+"</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // The timeout threshold comes from the controller's
            // EngineServiceSystemActivitiesTimeOut, so which automatic actions are listed depends
            // on that setting.
            DataSet dsTimeoutActivities = diagnosticManager.GetTimeoutActivities(pageController.EngineServiceSystemActivitiesTimeOut);

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"\" colspan=\"3\">", false);
            if (dsTimeoutActivities.Tables["TIMEOUT_ACTIVITIES"].Rows.Count > 0)
            {
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequest") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColProcessName") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColDescription") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequester") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColStartDate") + "</td>");
                pageController.Write("</tr>");

                foreach (DataRow row in dsTimeoutActivities.Tables["TIMEOUT_ACTIVITIES"].Rows)
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    foreach (DataColumn column in dsTimeoutActivities.Tables["TIMEOUT_ACTIVITIES"].Columns)
                    {
                        // As in the stuck-requests section, the request id column gets the
                        // gotoRequest link so a timed-out action can be opened in the portal.
                        if (column.ColumnName == "ID_PROCESS_INST")
                        {
                            pageController.Write("<td class=\"CellLinkValue\" onclick=\"javascript: gotoRequest(" + row[column] + ");\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(row[column].ToString()) + "\">" + pageController.Server.HtmlEncode(row[column].ToString()) + "</span></td>");
                        }
                        else
                        {
                            pageController.Write("<td class=\"CellText\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(row[column].ToString()) + "\">" + pageController.Server.HtmlEncode(row[column].ToString()) + "</span></td>");
                        }
                    }
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
            }
            else
            {
                // Shown instead of a table when no automatic action exceeds the timeout.
                pageController.Write(pageController.GetLabel("DiagnosticAutomaticActionsTimeoutEmpty"));
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellSectionTitle\" colspan=\"3\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DiagnosticUnexpectedErrors") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Unexpected errors are listed with six headers, which must match the order of the
            // ERROR_ACTIVITIES columns.
            DataSet dsErrorsActivities = diagnosticManager.GetErrorsActivities();

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"\" colspan=\"3\">", false);
            if (dsErrorsActivities.Tables["ERROR_ACTIVITIES"].Rows.Count > 0)
            {
                pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequest") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColProcess") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColDescription") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColRequester") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColStartDate") + "</td>");
                pageController.Write("<td class=\"CellHeaderText\">" + pageController.GetLabel("DiagnosticHeaderColError") + "</td>");
                pageController.Write("</tr>");

                foreach (DataRow row in dsErrorsActivities.Tables["ERROR_ACTIVITIES"].Rows)
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    // No column is treated as a link here, so a request in this section is shown
                    // as text and cannot be opened by clicking.
                    foreach (DataColumn column in dsErrorsActivities.Tables["ERROR_ACTIVITIES"].Columns)
                    {
                        // Error text is HTML-encoded in both places, so long or markup-bearing
                        // messages display literally, and the full value stays readable in the
                        // tooltip.
                        pageController.Write("<td class=\"CellText\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(row[column].ToString()) + "\">" + pageController.Server.HtmlEncode(row[column].ToString()) + "</span></td>");
                    }
                    pageController.Write("</tr>");
                }
                pageController.Write("</table>");
            }
            else
            {
                pageController.Write(pageController.GetLabel("DiagnosticUnexpectedErrorsEmpty"));
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Releases the error DataSet once all of its rows have been written.
            dsErrorsActivities.Dispose();
            // Closes the MainPanel table, formSaveDiv, FORM_SAVE and the document, in the reverse
            // order of opening, matching the tags written earlier in this method.
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
