/*
 * Renders, as HTML written through the page controller, the section of a process report that lists
 * every data item of one process. Show_Data loads the items with ProcessReportsManager and writes
 * a title table. For each item it writes a link whose click calls expandOrCollapse with the item's
 * link id, then a detail table. That table shows the description, data type, default value,
 * security, display flags, and the actions and conditions that use the item. A second query per
 * item supplies the tables behind the security, action and condition rows. Two thread-static
 * counters build the link and table ids and advance once per item.
 */
using System;
using System.Resources;
using System.Collections;
using System.Data.SqlTypes;
using System.Globalization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;
using System.Web.Caching;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.VisualBasic;
using Selnotec.My;
using Selnotec;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Directories;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Web.UI.Administration;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessReportPages
    {
        /// <summary>
        /// These counters are kept per request thread, so their values carry over between calls of
        /// one page. They rise by one after each item, which keeps ids distinct within one page.
        /// </summary>
        [ThreadStatic]
        private static int linkCounter = 1;
        /// <summary>
        /// Advanced together with linkCounter at the end of each item, so one item's link and table
        /// ids carry the same number, such as LINK_3 and TABLE_3.
        /// </summary>
        [ThreadStatic]
        private static int tableCounter = 1;

        /// <summary>
        /// Writes the data section for processId. The markup comes only from successive Write
        /// calls, so the order of those calls is the order of the page. The current identity must
        /// be a UserIdentity, since its language code picks the localized item text.
        /// </summary>
        private static void Show_Data(
            PageController pageController, int processId, ProcessReportsManager myProcessReportsManager)
        {
            DataSet myDataSet;

            try
            {
                // Asks for the listed columns of every data item of the process. The cast is
                // inside the try, so an identity that is not a UserIdentity is wrapped like any
                // other failure.
                myDataSet =
                    myProcessReportsManager.GetProcessData(
                        new string[]
                                    {
                                        "WFPROCESS_RELDATA.ID_RELDATA", 
										"NAME", "DESCRIPTION", "DATATYPE_DESCRIPTION", "WFPROCESS_RELDATA.RESTRICT_ALL", 
										"ID_DATATYPE", "ID_DATASET_DEFAULT", "DISP_HOME", "DISP_LIST", "DISP_SEARCH", 
										"VISIBLE", "READ_ONLY"}, 
                        processId, 
                        ((UserIdentity) pageController.CurrentUserIdentity).LanguageCode);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the localized generic error text as its message,
                // keeping the original exception as InnerException.
                throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }

            // The title table is written once, before the loop, so a process with no data items
            // still gets its heading.
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + 
                                  pageController.GetLabel("ProcessReportPageDataTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Rows are read through the table's DefaultView, so any sort or row filter on it
            // decides the order. An empty table writes nothing after the title.
            foreach (DataRowView rowDataProcessTopic in myDataSet.Tables[0].DefaultView)
            {
                // A missing or null id becomes -1, and that value is still passed to
                // GetProcessDataDetails below.
                int idProcessData = DataAccess.GetInt32FieldValue(rowDataProcessTopic, "ID_RELDATA", -1);
                string nameData = DataAccess.GetStringFieldValue(rowDataProcessTopic, "NAME");
                string descriptionData = DataAccess.GetStringFieldValue(rowDataProcessTopic, "DESCRIPTION");
                string dataTypeDescription = DataAccess.GetStringFieldValue(rowDataProcessTopic, "DATATYPE_DESCRIPTION");
                string dataType = DataAccess.GetStringFieldValue(rowDataProcessTopic, "ID_DATATYPE");
                int idDataSetDefault = DataAccess.GetInt32FieldValue(rowDataProcessTopic, "ID_DATASET_DEFAULT", -1);
                // Turns the default dataset id and the type code into display text. Null or empty
                // text is replaced by the not-defined label further down.
                string defaultActivityDataDescription =
                     myProcessReportsManager.GetProcessDataDefaultValue(idDataSetDefault, dataType);
                // Only the exact string "Y" restricts the item. Any other value, null included,
                // falls through to the participant list.
                bool restreintAll = DataAccess.GetStringFieldValue(
                    rowDataProcessTopic, "RESTRICT_ALL") == "Y";
                string displayHome = DataAccess.GetStringFieldValue(rowDataProcessTopic, "DISP_HOME");
                string displayList = DataAccess.GetStringFieldValue(rowDataProcessTopic, "DISP_LIST");
                string displaySearch = DataAccess.GetStringFieldValue(rowDataProcessTopic, "DISP_SEARCH");
                string visible = DataAccess.GetStringFieldValue(rowDataProcessTopic, "VISIBLE");
                string readOnly = DataAccess.GetStringFieldValue(rowDataProcessTopic, "READ_ONLY");

                // Both ids are rebuilt for every item from counters that only advance at the end
                // of the loop body, so they stay fixed while one item is written.
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();

                // Each item starts with its own one-row table holding the toggle link, separate
                // from the detail table written after it.
                pageController.Write("<table class=\"ReportLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
                // The link passes its own id to expandOrCollapse. The item name is HTML-encoded
                // before it becomes the anchor text.
                pageController.Write("<a class=\"Link\" id=\"" + linkId + "\" href=\"# " + linkId + "\" " +
                                         "onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " +
                                         pageController.Server.HtmlEncode(nameData) + "</a>");
                pageController.Write("</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // The detail table takes tableId. Its rows alternate the Row and AltRow classes,
                // each switching to its HighLight class on mouse over and back on mouse out.
                pageController.Write("<table class=\"Table\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDescription") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(descriptionData) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDatatype") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(dataTypeDescription) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // Empty or missing defaults show the not-defined label and skip the type
                // formatting. Type codes other than the three handled below are shown unchanged.
                if (defaultActivityDataDescription == null || defaultActivityDataDescription == string.Empty)
                {
                    defaultActivityDataDescription = pageController.GetLabel("ProcessReportPageDataNotDefined");
                }
                else
                {
                    switch (dataType)
                    {
                        case "FILE":
                            // LastIndexOf gives -1 when there is no backslash, and Substring(0)
                            // then keeps the whole text. For C:\docs\plan.pdf the last backslash
                            // is at 7, so plan.pdf remains. A single backslash at index 0 leaves
                            // the text untouched.
                            if (defaultActivityDataDescription.LastIndexOf("\\", StringComparison.Ordinal) != 0)
                            {
                                defaultActivityDataDescription =
                                    defaultActivityDataDescription.Substring(
                                        defaultActivityDataDescription.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                            }

                            break;
                        case "DATETIME":
                            // The stored text is converted from local time to UTC and then
                            // formatted back to local time with the "G" general date and long time
                            // pattern.
                            defaultActivityDataDescription =
                                pageController.FormatUtcToLocal(pageController.GetUtcFromLocal(defaultActivityDataDescription), "G");

                            break;
                        case "NUMERIC":
                            defaultActivityDataDescription =
                                Convert.ToDouble(defaultActivityDataDescription).ToString(
                                    CultureInfo.InvariantCulture);

                            break;
                    }
                }

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDefault") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(defaultActivityDataDescription) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                DataSet myDetailsData;
                try
                {
                    // The result must hold the AUTHORIZED_PARTICIPANT, USED_IN_ACTION and
                    // USED_IN_CONDITION tables, since each is looked up by name below.
                    myDetailsData = myProcessReportsManager.GetProcessDataDetails(processId, idProcessData);
                }
                catch (Exception ex)
                {
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                }

                string geralSecurity;
                // Restrict-all overrides any authorized participants. With no participants listed,
                // the item is shown as open to all participants.
                if (restreintAll)
                {
                    geralSecurity = pageController.GetLabel("ProcessReportPageDataSecurityNoAccess");
                }
                else
                {
                    IEnumerator participantsEnumerator = myDetailsData.Tables["AUTHORIZED_PARTICIPANT"].DefaultView.GetEnumerator();
                    // Count is checked before enumerating, so an empty list shows the
                    // all-participants label, while a list of only null names gives an empty cell.
                    if (myDetailsData.Tables["AUTHORIZED_PARTICIPANT"].DefaultView.Count > 0)
                    {
                        var stringSecurity = new StringBuilder();
                        // Names are HTML-encoded and joined with "; ". A null name adds only a
                        // separator, and only after some text exists, so A, null, B gives "A; ; B"
                        // while a leading null adds nothing.
                        while (participantsEnumerator.MoveNext())
                        {
                            string securityDescription = DataAccess.GetStringFieldValue(
                                (DataRowView)participantsEnumerator.Current, "NAME");
                            if (securityDescription != null)
                            {
                                if (stringSecurity.Length != 0)
                                {
                                    stringSecurity.Append("; " + pageController.Server.HtmlEncode(securityDescription));
                                }
                                else
                                {
                                    stringSecurity.Append(pageController.Server.HtmlEncode(securityDescription));
                                }
                            }
                            else
                            {
                                if (stringSecurity.Length != 0)
                                {
                                    stringSecurity.Append("; ");
                                }
                            }
                        }
                        geralSecurity = stringSecurity.ToString();
                    }
                    else
                    {
                        geralSecurity = pageController.GetLabel("ProcessReportPageDataSecurityAllParticipant");
                    }
                }
                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderSecurity") + "</span></td>");
                // geralSecurity is written without further encoding because each participant name
                // was encoded as it was appended.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + geralSecurity + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDisplayVisible") + "</span></td>");
                // Each flag row shows Yes only for the exact value "Y"; null, empty or any other
                // value shows No.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (visible != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDisplaySearch") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (displaySearch != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDisplayList") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (displayList != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDisplayHome") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (displayHome != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderDisplayReadonly") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (readOnly != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // Action names are joined like the participant names, but a null name is skipped
                // with no separator. With no actions the cell is left empty.
                IEnumerator actionsEnumerator = myDetailsData.Tables["USED_IN_ACTION"].DefaultView.GetEnumerator();
                var stringActivities = new StringBuilder();
                while (actionsEnumerator.MoveNext())
                {
                    string activityDescription = DataAccess.GetStringFieldValue(
                        (DataRowView)actionsEnumerator.Current, "NAME");
                    if (activityDescription != null)
                    {
                        if (stringActivities.Length != 0)
                        {
                            stringActivities.Append("; " + pageController.Server.HtmlEncode(activityDescription));
                        }
                        else
                        {
                            stringActivities.Append(pageController.Server.HtmlEncode(activityDescription));
                        }
                    }
                }

                string activitys = stringActivities.ToString();

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderAction") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + activitys + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // Condição

                actionsEnumerator = myDetailsData.Tables["USED_IN_CONDITION"].DefaultView.GetEnumerator();
                string auxCondition =null;

                // auxCondition stays null until a condition matches, and concatenating null gives
                // empty text, so with no match the condition cell is empty.
                while (actionsEnumerator.MoveNext())
                {
                    DataRowView lines = (DataRowView)actionsEnumerator.Current;
                    string condition = DataAccess.GetStringFieldValue(lines, "CONDITION");
                    int idActivityFrom = DataAccess.GetInt32FieldValue(lines, "ID_ACTIVITY_FROM", -1);
                    int idActivityTo = DataAccess.GetInt32FieldValue(lines, "ID_ACTIVITY_TO", -1);
                    string nameActivityFrom = DataAccess.GetStringFieldValue(lines, "VERIFY_ACTIVITY_FROM");
                    string nameActivityTo = DataAccess.GetStringFieldValue(lines, "VERIFY_ACTIVITY_TO");
                    // Matches "<", the trimmed and escaped item name, an optional dot, then a run
                    // with no "<", ">" or dot, and ">". For the name Amount, "<Amount>" and
                    // "<Amount.Value>" match, but "<Amount.A.B>" does not.
                    var searchString = new Regex(@"<\b(" + Regex.Escape(nameData.Trim()) + @")(\.?[^<>\.]*)\b>");
                    // A null condition is tested as empty text, so it never matches.
                    if (searchString.IsMatch(condition ?? string.Empty))
                    {
                        // Each match adds a "From-&gt;To" pair, with "; " before every pair but
                        // the first. A -1 ID_ACTIVITY_FROM, also the default for a missing value,
                        // selects the start label in place of a name.
                        auxCondition = (auxCondition != null ? auxCondition + "; " : string.Empty) + ((idActivityFrom != -1) ? 
                            pageController.Server.HtmlEncode(nameActivityFrom) : pageController.GetLabel("ProcessReportPageDataConditionStart"));
                        auxCondition += "-&gt;";

                        // The same -1 default on ID_ACTIVITY_TO selects the end label, giving text
                        // like "Approve-&gt;End", which the browser shows as "Approve->End".
                        if (idActivityTo != -1)
                        {
                            auxCondition += pageController.Server.HtmlEncode(nameActivityTo);
                        }
                        else
                        {
                            auxCondition += pageController.GetLabel("ProcessReportPageDataConditionEnd");
                        }
                    }
                }
                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataCellHeaderCondition") + "</span></td>");
                // auxCondition holds only encoded names and localized labels, so it is written as
                // is.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + auxCondition + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("</table>");
                // The details DataSet is disposed before the next item's details are fetched.
                myDetailsData.Dispose();

                // The counters advance only after the item's tables are fully written, so the next
                // item gets fresh ids.
                linkCounter++;
                tableCounter++;
            }

            // The item list DataSet is disposed after the last item has been written.
            myDataSet.Dispose();            
        }
    }
}
