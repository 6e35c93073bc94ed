/*
 * Renders the workflow section of a process report as nested HTML tables, with one collapsible
 * block per activity. Activities come from one report query. For each activity a second query
 * loads detail tables that feed the parameter, previous-action, next-action and notification
 * sections. Every collapsible part takes a fresh pair of IDs from linkCounter and tableCounter,
 * stored in the shared linkId and tableId, so the number in each link matches the table written
 * right after it. The counters must be advanced and the ID strings rebuilt before each section's
 * link is written. After the loop the activity count is handed to client script.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Collections;

using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;
using Selnotec.Directories.Synchronization;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

using Selnotec.Security;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Los métodos de clase que gestionan las páginas básicas de la presentación de los informes de los
    /// procesos Workflow.
    ///
    /// SPANISH:
    ///
    /// La Clase de Página ProcessReportPage que administra los métodos de Clase utilizados para mostrar la 
    /// página principal del procesos elaboracion de informes del Workflow.
    ///  
    /// </summary>
    public partial class ProcessReportPages
    {        

        #region báasico métodos de desarrollo del Reporte de la página
        //----------------------------

        private static void Show_Workflow(PageController pageController, Int32 processId, ProcessReportsManager myProcessReportsManager)
        {

            // Counts the activities written. The total is emitted at the end as the client-side
            // variable nbActivity.
            Int32 countActivities = 0;
            // Declared once for the whole method, so these strings keep their values from one
            // activity, or from one detail row, to the next unless a branch assigns them again.
            String leadTime = null, overdueDelay = null, condition = null, associatedLabel = null, mapto = null;
            // Holds the activity list for the whole loop and is disposed only after the last
            // activity block has been written.
            DataSet dsActivities;
            // Reused by the previous-action and next-action loops to hold the HTML-encoded action
            // name of the current row.
            String description;

            try
            {
                // Asks only for the listed columns, with labels localised to the current user's
                // language code. The cast assumes the page identity is a UserIdentity. Any failure
                // is rethrown with the localised generic error message, and the original exception
                // is kept as the inner exception.
                dsActivities = myProcessReportsManager.GetProcessWorkflow(new String[]{
                "NAME", 
                "DESCRIPTION",
                "ACTIVITY_TYPE_DESCRIPTION",
                "ID_ACTIVITY", 
                "ID_APPLICATION", 
                "APPLICATION_NAME",
                "ID_PARTICIPANT", 
                "PARTICIPANT_NAME", 
                "ASSIGN_TYPE_DESCRIPTION", 
                "RETRIEVE_USER_DESCRIPTION", 
                "LIMIT",
                "DURATION_WORKHOUR",
                "ID_DURATION_UNIT",                         
                "ID_RELDATA_LIMIT", 
                "RELDATA_NAME",  
                "DURATION_UNIT_DESCRIPTION",
                "ID_ACTIVITY_TYPE",
                "COMPLETE_ASYNC",
                "SKIP_FIRST_DELAY",                         
                "DIRECT_LOOP_HISTORY",
                "SPLIT",
                "ID_ACTIVITY_BLOCK",
                "VISIBLE",
                "NOTIFY_ASSIGN_TODO",
                "NOTIFY_TODO",
                "NOTIFY_DELAY",
                "NOTIFY_CANCEL_ASSIGN",
                "OVERDUE_DURATION",
                "OVERDUE_DURATION_UNIT"
                                                                                                
                },
                processId, ((UserIdentity)pageController.CurrentUserIdentity).LanguageCode);

            }
            catch (Exception e)
            {
                // The section title is written only after this try block, so a failed query leaves
                // no HTML for the workflow section. The exception goes to the caller instead of
                // being written as an error message.
                throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
            }

            // The title table is complete and closed before the loop, so each activity block that
            // follows starts at the top level of the page.
            pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("ProcessReportPageWorkflowTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Rows are read through the default view, so the report follows that view's sort order
            // and filter.
            IEnumerator enActivities = dsActivities.Tables[0].DefaultView.GetEnumerator();                       

            // Each pass writes one complete activity block: a header link table, then a level-1
            // InnerTable with one row per section, which the pass closes itself before moving on.
            while (enActivities.MoveNext())
            {

                // Incremented before any markup, so when the loop finishes without an exception
                // the total equals the number of rows the view yields.
                countActivities = countActivities + 1;
                DataRowView drvActivity = (DataRowView)enActivities.Current;

                // -1 is the marker for no application. It selects the action-type caption and
                // label in the General section and is passed unchanged to the detail query.
                Int32 idApplication = DataAccess.GetInt32FieldValue(drvActivity, "ID_APPLICATION", -1);
                // -1 is the marker for no participant. Together with the activity type it decides
                // the SYSTEM label, the lead-time caption and which General rows appear.
                Int32 idParticipant = DataAccess.GetInt32FieldValue(drvActivity, "ID_PARTICIPANT", -1);
                // 0 means no fixed lead time, which sends the lead-time logic to the relevant-data
                // branch.
                Int32 leadTimeActivity = DataAccess.GetInt32FieldValue(drvActivity, "LIMIT", 0);
                // Also 0 when absent. Only whether it is zero matters, to choose between a
                // relevant-data lead time and the not-defined label.
                Int32 leadTimeActivityReldata = DataAccess.GetInt32FieldValue(drvActivity, "ID_RELDATA_LIMIT", 0);
                // Defaults to 0. The same value keys the detail query, fills the internal-ID row
                // and is compared with ID_ACTIVITY_NOTIFY to detect notifications aimed at this
                // same activity.
                Int32 idActivity = DataAccess.GetInt32FieldValue(drvActivity, "ID_ACTIVITY", 0);
              
                // Encoded once here, so the header link writes it without further encoding.
                String activityName = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "NAME"));
                // Kept raw because it is only compared with the literals ROUTE, APPLICATION and
                // MANUAL and is never written to the page.
                String activityType = DataAccess.GetStringFieldValue(drvActivity, "ID_ACTIVITY_TYPE");
                // Despite its name this holds the application name, HTML-encoded. For activities
                // without an application it is replaced by a route or manual label.
                String participant = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "APPLICATION_NAME"));
                // The participant name, encoded now so it can be written directly. It is replaced
                // by SYSTEM when there is no participant.
                String person = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "PARTICIPANT_NAME"));
                // Both descriptions are encoded on read and written later without further
                // encoding.
                String assignType = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "ASSIGN_TYPE_DESCRIPTION"));
                String retrieveUser = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "RETRIEVE_USER_DESCRIPTION"));
                // A unit code matched against d, h, m, n, s and yyyy. Any other value, including
                // null, matches no case in the unit switches.
                String idDurationUnit = DataAccess.GetStringFieldValue(drvActivity, "ID_DURATION_UNIT");
                // Uses the same unit codes as the lead time, but applies only to the overdue
                // delay.
                String idOverdueDurationUnit = DataAccess.GetStringFieldValue(drvActivity, "OVERDUE_DURATION_UNIT");                
                // Encoded here because it is later concatenated into leadTime, which is written to
                // the page without encoding.
                String reldataName = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvActivity, "RELDATA_NAME"));                
                // Read from COMPLETE_ASYNC. The completion-mode row shows Yes only when it equals
                // "Y".
                String completionSync = DataAccess.GetStringFieldValue(drvActivity, "COMPLETE_ASYNC");                
                // Like the other flags here, compared with the exact string "Y". Null or any other
                // value reads as No.
                String skipFirstDelay = DataAccess.GetStringFieldValue(drvActivity, "SKIP_FIRST_DELAY");
                String directLoopHistory = DataAccess.GetStringFieldValue(drvActivity, "DIRECT_LOOP_HISTORY");
                // Besides the split row, this flag decides whether a ROUTE activity gets the
                // direct-loop-history row.
                String splitBranch = DataAccess.GetStringFieldValue(drvActivity, "SPLIT");
                // Null means there is no block-start activity, and the block-name lookup is then
                // skipped.
                Nullable<Int32> idActivityBlock = DataAccess.GetNullableInt32FieldValue(drvActivity, "ID_ACTIVITY_BLOCK");
                String visible = DataAccess.GetStringFieldValue(drvActivity, "VISIBLE");
                // -1 marks no overdue duration. Any other value, 0 included, is shown with a unit,
                // so 0 with unit "h" reads "0 " followed by the singular hour label.
                Int32 overdueDuration = DataAccess.GetInt32FieldValue(drvActivity, "OVERDUE_DURATION", -1);
                // The four notify flags are read now and used only in the automatic-notifications
                // cell near the end of the block.
                String notifyCancelAssign = DataAccess.GetStringFieldValue(drvActivity, "NOTIFY_CANCEL_ASSIGN");
                String notifyAssignTodo = DataAccess.GetStringFieldValue(drvActivity, "NOTIFY_ASSIGN_TODO");
                String notifyTodo = DataAccess.GetStringFieldValue(drvActivity, "NOTIFY_TODO");
                String notifyDelay = DataAccess.GetStringFieldValue(drvActivity, "NOTIFY_DELAY");                                
                // Read from DURATION_WORKHOUR and shown as Yes only when it is "Y".
                String durationWorkhour = DataAccess.GetStringFieldValue(drvActivity, "DURATION_WORKHOUR");
                // Kept raw here and encoded where it is written.
                String activityDescription = DataAccess.GetStringFieldValue(drvActivity, "DESCRIPTION");                                                     


                //----- INICIO DEL BLOCK DE ACTIVIDADES
                //------------------------INICIO APLICACION-----------------------------------------------------------------------         
                linkId = "LINK_" + linkCounter.ToString();
                // linkId and tableId come from two counters that always advance together. The link
                // written with one pair's id heads the table written with the same pair's id. For
                // example, with both counters at 5, the activity header is LINK_5 over TABLE_5.
                tableId = "TABLE_" + tableCounter.ToString();

                // The header link sits in its own table, written before and outside the InnerTable
                // that carries the paired ID.
                pageController.Write("<table class=\"ReportLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\">", false);
                // activityName was encoded when read, so it is concatenated as is. The link passes
                // its own ID to expandOrCollapse.
                pageController.Write("<a class=\"Link\" id=\"" + linkId + "\" href=\"# " + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + activityName + "</a>");
                pageController.Write("</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                //inicio ===> <tabla de actividad “INNER nivel 1” - outer ya está conformado>
                pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                
                // Advance both counters before the "General" section so it gets its own pair.
                // Following the example above, that is LINK_6 over TABLE_6.
                linkCounter++;
                tableCounter++;
                // The strings must be rebuilt after the increments, because changing the counters
                // does not change linkId or tableId.
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();

                // The General section becomes the first row of the level-1 InnerTable. Its row and
                // cell are closed after the level-2 table ends.
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td>");

                // Sub-section links use the ReportSubLabelLinks class, unlike the ReportLabelLinks
                // header of the activity.
                pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderGeneral") + "</a></span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                //inicio ===> <tabla de Gneral “INNER nivel 2”
                pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                // The single InnerRow cell of the level-2 table holds the property table with the
                // General rows.
                pageController.Write("<tr class=\"InnerRow\">");
                pageController.Write("<td>");


                pageController.Write("<table class=\"Table\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");


                // An ID_APPLICATION of -1 means the activity has no application. In that case the
                // value cell shows the route or manual action-type label instead of an application
                // name, and the caption switches to "Action type".
                if (idApplication == -1)
                {
                    // For example, a ROUTE activity without an application shows the route label,
                    // while APPLICATION or MANUAL without one shows the manual label.
                    participant = activityType == "ROUTE" ? pageController.GetLabel("ProcessWorkflowFormAddLabelROUTE") : pageController.GetLabel("ProcessWorkflowFormAddLabelMANUAL");
                }

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                // Uses the same -1 test as above, so the caption and the value cell always switch
                // together.
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel(idApplication == -1 ? "ProcessReportPageWorkflowCellHeaderActiontype" : "ProcessReportPageWorkflowCellHeaderApplication") + "</span></td>");
                // Already encoded or a label, so it is written without further encoding.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + participant + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderDescription") + "</span></td>");
                // The description is encoded here, at the point of writing, because it was read
                // raw.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(activityDescription) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // An activity with no participant (-1) is shown with the literal text SYSTEM,
                // which is not a localised label.
                if (idParticipant == -1)
                {
                    person = "SYSTEM";
                }
                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderParticipant") + "</span></td>");
                // Holds the encoded participant name or the SYSTEM literal, so no further encoding
                // is applied.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + person + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderAssignment") + "</span></td>");
                // assignType was encoded when it was read.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + assignType + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // The retrieve-user row is left out for ROUTE activities and for APPLICATION
                // activities that have no participant. The same condition also gates the
                // assignment-cancel and completion-mode rows further down.
                if ((activityType != "APPLICATION") || (idParticipant != -1))
                {
                    // Only APPLICATION checks the participant, so a MANUAL activity with
                    // ID_PARTICIPANT -1 still gets this row.
                    if (activityType != "ROUTE")
                    {
                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                        pageController.Write("<td class=\"TableCellCaption\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderRetrieveUser") + "</span></td>");
                        // retrieveUser was encoded when it was read.
                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + retrieveUser + "</span></td>");
                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                        pageController.Write("</tr>");
                    }
                }

                // Only ROUTE activities show the split flag and the block-start activity. The
                // block name is looked up only when ID_ACTIVITY_BLOCK is not null.
                if (activityType == "ROUTE")
                {

                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationSplit") + "</span></td>");
                    // A split reads as the Yes label, then " - ", then the split info label.
                    // Anything other than "Y" reads as the No label alone.
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (splitBranch != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes") + " - " + pageController.GetLabel("ProcessWorkflowFormEditInfoSplit")) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");               


                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);                    
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageInformationBeginBlockActivity") + "</span></td>");
                    // The cast runs only in the non-null branch, so a missing ID_ACTIVITY_BLOCK
                    // gives an empty cell and no lookup. The returned name is HTML-encoded.
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (idActivityBlock != null ? pageController.Server.HtmlEncode(myProcessReportsManager.GetActivityName(processId, (Int32)idActivityBlock)) : String.Empty) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }


                // A fixed LIMIT takes precedence over a lead time held in relevant data. Values of
                // 1 or less take the singular unit label. For example, LIMIT 3 with unit "h" gives
                // "3 " followed by the plural hours label. LIMIT 1 with unit "d" gives "1 "
                // followed by the singular day label.
                if (leadTimeActivity != 0)
                {
                    // Each case picks the singular or plural label from the number. The number
                    // itself is prefixed after the switch.
                    switch (idDurationUnit)
                    {
                        case "d":
                            // This branch requires a non-zero LIMIT, so the singular label goes to
                            // 1 and to any negative value, and the plural to 2 and above.
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeDay") : pageController.GetLabel("ProcessReportPageInformationLeadTimeDays");
                            break;
                        case "h":
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeHour") : pageController.GetLabel("ProcessReportPageInformationLeadTimeHours");
                            break;
                        case "m":
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeMonth") : pageController.GetLabel("ProcessReportPageInformationLeadTimeMonths");
                            break;
                        case "n":
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeMin") : pageController.GetLabel("ProcessReportPageInformationLeadTimeMins");
                            break;
                        case "s":
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeSec") : pageController.GetLabel("ProcessReportPageInformationLeadTimeSecs");
                            break;
                        case "yyyy":
                            leadTime = leadTimeActivity <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeYear") : pageController.GetLabel("ProcessReportPageInformationLeadTimeYears");
                            break;
                        default:
                            break;
                    }
                    // Joins the number and the unit label with one space. For example, LIMIT 2
                    // with unit "yyyy" becomes "2 " plus the plural years label.
                    leadTime = leadTimeActivity.ToString() + " " + leadTime;
                }
                else
                {
                    // The lead time comes from relevant data only when LIMIT is 0. It reads as the
                    // data name, then the lead-time label, then the plural unit. With no unit,
                    // only the data name is shown. When neither LIMIT nor ID_RELDATA_LIMIT is set,
                    // the "not defined" label is shown.
                    if (leadTimeActivityReldata != 0)
                    {
                        // A null unit could not match any case, so it is handled before the switch
                        // by showing only the data name.
                        if (idDurationUnit != null)
                        {
                            switch (idDurationUnit)
                            {
                                case "d":
                                    // Every case here uses the plural unit label, as no number is
                                    // available at this point. For example, unit "d" gives the
                                    // data name, the lead-time label and the days label, separated
                                    // by spaces.
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeDays");
                                    break;
                                case "h":
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeHours");
                                    break;
                                case "m":
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeMonths");
                                    break;
                                case "n":
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeMins");
                                    break;
                                case "s":
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeSecs");
                                    break;
                                case "yyyy":
                                    leadTime = reldataName + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeLable") + " " + pageController.GetLabel("ProcessReportPageInformationLeadTimeYears");
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                            leadTime = reldataName;
                    }
                    else
                        leadTime = pageController.GetLabel("ProcessReportPageDataNotDefined");
                }

                // The lead-time row is written for every activity type. Only its caption changes.
                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                // The caption depends on the activity type. ROUTE gets the pause caption.
                // APPLICATION without a participant gets the delay-start caption. Every other case
                // gets the lead-time caption.
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel(activityType == "ROUTE" ? "ProcessReportPageWorkflowCellHeaderPauseDuring" : (activityType == "APPLICATION" && idParticipant == -1) ? "ProcessReportPageWorkflowCellHeaderDelayStartTime" : "ProcessReportPageWorkflowCellHeaderLeadtime") + "</span></td>");
                // leadTime is built from labels, a number and the already encoded reldataName, so
                // it is written without encoding.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + leadTime + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");                

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderDurationWorkhour") + "</span></td>");
                // Shows Yes only when DURATION_WORKHOUR is exactly "Y".
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (durationWorkhour != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // Skip-first-delay applies only to APPLICATION activities that have no
                // participant, which are the same ones that get the delay-start caption.
                if ((activityType == "APPLICATION") && (idParticipant == -1))
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderSkipFirstDelay") + "</span></td>");
                    // Shows Yes only for "Y". This row and the assignment-cancel row never appear
                    // together, because their conditions are opposite.
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (skipFirstDelay != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }

                if ((activityType != "APPLICATION") || (idParticipant != -1))
                {
                    if (activityType != "ROUTE")
                    {
                        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                        pageController.Write("<td class=\"TableCellCaption\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderAssignCancel") + "</span></td>");
                        // An OVERDUE_DURATION of -1 means no overdue delay, and the value cell is
                        // left empty. Otherwise the same singular/plural rule as the lead time
                        // applies. For example, 2 with unit "n" gives "2 " followed by the plural
                        // minutes label.
                        if (overdueDuration != -1)
                        {
                            // Mirrors the fixed lead-time switch, but tests overdueDuration to
                            // pick the singular or plural label.
                            switch (idOverdueDurationUnit)
                            {
                                case "d":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeDay") : pageController.GetLabel("ProcessReportPageInformationLeadTimeDays");
                                    break;
                                case "h":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeHour") : pageController.GetLabel("ProcessReportPageInformationLeadTimeHours");
                                    break;
                                case "m":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeMonth") : pageController.GetLabel("ProcessReportPageInformationLeadTimeMonths");
                                    break;
                                case "n":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeMin") : pageController.GetLabel("ProcessReportPageInformationLeadTimeMins");
                                    break;
                                case "s":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeSec") : pageController.GetLabel("ProcessReportPageInformationLeadTimeSecs");
                                    break;
                                case "yyyy":
                                    overdueDelay = overdueDuration <= 1 ? pageController.GetLabel("ProcessReportPageInformationLeadTimeYear") : pageController.GetLabel("ProcessReportPageInformationLeadTimeYears");
                                    break;
                                default:
                                    break;
                            }
                            overdueDelay = overdueDuration.ToString() + " " + overdueDelay;
                        }
                        else
                            overdueDelay = null;
                        // A null overdueDelay concatenates as an empty string, so the span is
                        // empty but the row keeps its three cells.
                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + overdueDelay + "</span></td>");
                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                        pageController.Write("</tr>");
                    }
                }

                if ((activityType != "APPLICATION") || (idParticipant != -1))
                {
                    if (activityType != "ROUTE")
                    {
                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                        pageController.Write("<td class=\"TableCellCaption\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderCompletionMode") + "</span></td>");
                        // Shows Yes only when COMPLETE_ASYNC is "Y".
                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (completionSync != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                        pageController.Write("</tr>");
                    }
                }

                // Direct loop history is listed for APPLICATION and MANUAL activities, and for
                // ROUTE activities only when they split.
                if (activityType == "APPLICATION" || activityType == "MANUAL" || (activityType == "ROUTE" && splitBranch == "Y"))
                {
                    // For example, a ROUTE activity with SPLIT "N" gets no loop-history row, while
                    // one with SPLIT "Y" does.
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderDirectLoopHistory") + "</span></td>");
                    // The test is written as equal to "Y" rather than not equal, with the same
                    // outcome: only "Y" shows Yes.
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (directLoopHistory == "Y" ? pageController.GetLabel("ProcessReportPageInformationYes") : pageController.GetLabel("ProcessReportPageInformationNo")) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }

                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderVisible") + "</span></td>");
                // Shows Yes only when VISIBLE is "Y".
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + (visible != "Y" ? pageController.GetLabel("ProcessReportPageInformationNo") : pageController.GetLabel("ProcessReportPageInformationYes")) + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");                

                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                pageController.Write("<td class=\"TableCellCaption\">", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCellHeaderInternalId") + "</span></td>");
                // The numeric ID is written with ToString. It reads 0 when ID_ACTIVITY was
                // missing, since 0 is the default used when the row is read.
                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + idActivity.ToString() + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");

                // Closes, in reverse order of opening, the property table, the InnerRow cell and
                // row, and the level-2 InnerTable.
                pageController.Write("</table>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                //termina ===> <tabla de General “INNER nivel 2”

                pageController.Write("</td>");
                // Ends the General row of the level-1 InnerTable. That table stays open for the
                // following sections until the end of the pass.
                pageController.Write("</tr>");
                //termina ===> <tabla de actividad “INNER nivel 1” - outer ya está conformado>



                DataSet dsActivityDetail;
                // Both are reused by every detail section of this activity. begin is reset to 0 at
                // the start of each section.
                IEnumerator enParameter;
                Int32 begin;
                try
                {
                    // Loads this activity's detail tables: REQUIRED_PARAMETER,
                    // ADDITIONAL_PARAMETER, PREVIOUS_ACTION, NEXT_ACTION and NOTIFY_PERSON. The
                    // dataset is disposed once the notifications section has been written.
                    dsActivityDetail = myProcessReportsManager.GetProcessWorkflowDetails(processId, idActivity, idApplication);
                }
                catch (Exception e)
                {
                    // By this point the activity header and General section are already written,
                    // so the response holds a partial block when the exception leaves the method.
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                }


                //------------------------ APPLICATION BEGIN PARAMETER -----------------------------------------------------------------------
                if (activityType == "APPLICATION")
                {

                    // The parameter sections exist only for APPLICATION activities. Each section
                    // takes the next link/table pair.
                    linkCounter++;
                    // The required-parameter section takes the next pair. For example, with
                    // General on pair 6 it gets LINK_7 and TABLE_7.
                    tableCounter++;
                    linkId = "LINK_" + linkCounter.ToString();
                    tableId = "TABLE_" + tableCounter.ToString();
                    // Each section is one row of the level-1 InnerTable, holding its link table
                    // and its own InnerTable.
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td>");
                    pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderRequiredParameter") + "</a></span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");

                    // This InnerTable carries the tableId whose number matches the link written
                    // just above.
                    pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");

                    // Rows follow the default view of the REQUIRED_PARAMETER table.
                    enParameter = dsActivityDetail.Tables["REQUIRED_PARAMETER"].DefaultView.GetEnumerator();                    
                    
                    // begin counts the rows written in a section. If it is still 0 after the loop,
                    // a placeholder row is written so the section is never empty.
                    begin = 0;
                    // Declared here and reassigned for every parameter row. The
                    // additional-parameter loop reuses them.
                    Int32 idReldata, idReldataDefault;
                    String nameParameter, direction, valueText, defaultValue, defaultReldata, lang;

                    while (enParameter.MoveNext())
                    {

                        DataRowView drvParameter = (DataRowView)enParameter.Current;

                        // The name is encoded once and shown as a caption row above the
                        // parameter's own table.
                        nameParameter = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvParameter, "PARAM"));
                        // Written only inside cases that matched INOUT, IN or OUT, so no other
                        // value of direction reaches the page.
                        direction = DataAccess.GetStringFieldValue(drvParameter, "DIRECTION");
                        // Assigned to the method-level mapto, which the notification loop later
                        // reassigns.
                        mapto = DataAccess.GetStringFieldValue(drvParameter, "MAPTO");
                        valueText = DataAccess.GetStringFieldValue(drvParameter, "VALUE_TEXT");
                        // -1 marks no relevant data. The branches below test both ids against -1.
                        idReldata = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1);
                        idReldataDefault = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1);
                        lang = DataAccess.GetStringFieldValue(drvParameter, "PARAM_LANG");
                        // Relevant-data names are resolved, and HTML-encoded, only when the id is
                        // not -1. Otherwise the name is null and its cell renders empty.
                        defaultValue = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1) != -1 ? pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1))) : null;
                        // defaultValue holds the name for ID_RELDATA and defaultReldata the name
                        // for ID_RELDATA_DEFAULT. Each lookup reads its field twice, once for the
                        // -1 test and once as the argument.
                        defaultReldata = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1) != -1 ? pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1))) : null;
                        // VALUE_TEXT may be null. It is encoded only when present, because the
                        // later branches test it against null.
                        if (valueText != null)
                            valueText = pageController.Server.HtmlEncode(valueText);


                        // Both branches write the same caption row, so the first parameter and
                        // later ones render alike. begin matters only for the placeholder after
                        // the loop.
                        if (begin == 0)
                        {
                            pageController.Write("<tr class=\"InnerRow\">");
                            pageController.Write("<td class=\"InnerCellCaption\">", false);
                            pageController.Write("<span class=\"Label\">" + nameParameter + "</span></td>");
                            pageController.Write("</tr>");
                        }
                        else
                        {
                            pageController.Write("<tr class=\"InnerRow\">");
                            pageController.Write("<td class=\"InnerCellCaption\">", false);
                            pageController.Write("<span class=\"Label\">" + nameParameter + "</span></td>");
                            pageController.Write("</tr>");
                        }

                        // Llamar las columnas internas y los parámetros
                        pageController.Write("<tr class=\"InnerRow\">");
                        // Each parameter gets its own Table with no ID, so it has no separate
                        // toggle.
                        pageController.Write("<td>");
                        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");

                        // INOUT mapped to RELDATA chooses what to show from what is set. When both
                        // ids are set, IN shows the default data and OUT shows the data. When only
                        // ID_RELDATA is set and there is no text, both IN and OUT show the data.
                        // When ID_RELDATA and a text are both set, IN shows the text. Any other
                        // combination writes no rows and leaves an empty inner table.
                        switch (direction)
                        {
                            case "INOUT":
                                if (mapto == "RELDATA")
                                {
                                    // For example, ID_RELDATA 12 and ID_RELDATA_DEFAULT 7 give IN
                                    // the name for 7 and OUT the name for 12.
                                    if (idReldata != -1 && idReldataDefault != -1)
                                    {
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultReldata + "</span></td>");
                                        // The evaluation-language cell appears only when
                                        // PARAM_LANG is non-empty. "JS" shows the JavaScript
                                        // label, and any other value shows the VBScript label.
                                        pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                    }
                                    else
                                    {
                                        // Reached only when the two ids are not both set. With
                                        // ID_RELDATA set, no default and no text, IN and OUT both
                                        // show the ID_RELDATA name.
                                        if (idReldata != -1 && idReldataDefault == -1 && valueText == null)
                                        {

                                            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                            pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                        }
                                        else
                                        {
                                            // This break leaves only the switch, not the loop. The
                                            // empty inner table is still closed and begin still
                                            // advances.
                                            if (idReldata == -1 || valueText == null)
                                                break;
                                            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                            pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                            // IN shows the encoded text and OUT shows the
                                            // ID_RELDATA name.
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + valueText + "</span></td>");
                                            pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                            pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                            pageController.Write("<td class=\"TableCellCaption\">", false);
                                            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                            pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                            pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                            pageController.Write("</tr>");
                                        }
                                    }
                                }
                                else
                                {
                                    // An INOUT parameter that is not mapped to RELDATA gets blank
                                    // IN/OUT rows only when MAPTO is null. Any other mapping
                                    // writes nothing.
                                    if (mapto != null)
                                        break;
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    // Empty spans keep the IN and OUT rows in place with no value.
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    break;
                                }
                                break;
                            // An IN parameter shows the data name for RELDATA, or the text when
                            // MAPTO is TEXT or null. Its OUT cell is always blank.
                            case "IN":
                                // An IN parameter mapped to RELDATA shows the ID_RELDATA name, or
                                // an empty span when that id is -1, since defaultValue is then
                                // null.
                                if (mapto == "RELDATA")
                                {
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                    pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    break;
                                }
                                // Any MAPTO other than RELDATA, TEXT or null writes no rows for an
                                // IN parameter.
                                if (mapto == "TEXT" || mapto == null)
                                {
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    // valueText is either encoded or null. A null text leaves the
                                    // IN span empty.
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + valueText + "</span></td>");
                                    pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                }
                                break;
                            // A required OUT parameter always shows the data name in OUT, whatever
                            // MAPTO holds, and leaves IN blank.
                            case "OUT":
                                // The OUT value is the ID_RELDATA name, so it is empty when that
                                // id is -1.
                                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                pageController.Write("<td class=\"TableCellCaption\">", false);
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                pageController.Write("</tr>");
                                pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                pageController.Write("<td class=\"TableCellCaption\">", false);
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                pageController.Write("</tr>");
                                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                pageController.Write("<td class=\"TableCellCaption\">", false);
                                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                pageController.Write("</tr>");
                                break;
                            // Any other direction, null included, writes no rows and leaves the
                            // inner table empty.
                            default:
                                break;
                        }

                        // Closes the per-parameter table, cell and row. This runs for every
                        // parameter, whatever the switch wrote.
                        pageController.Write("</table>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");

                        // Counts parameters, not written rows, so a parameter that produced an
                        // empty table still suppresses the placeholder.
                        begin = begin + 1;
                    }

                    // For example, an APPLICATION activity with no required parameters gets one
                    // row with the not-defined label and a blank value.
                    if (begin == 0)
                    {
                        pageController.Write("<tr class=\"Row\">");
                        pageController.Write("<td>");
                        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                        pageController.Write("<td class=\"TableCellCaption\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataNotDefined") + "</span></td>");
                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                        pageController.Write("</tr>");
                        pageController.Write("</table>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");
                    }

                    // Closes the required-parameter InnerTable and its row of the level-1 table.
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    //------------------------ APPLICATION END PARAMETER -----------------------------------------------------------------------                
                    //------------------------ APPLICATION INIT PARAMETER ADDITIONAL -----------------------------------------------------------------------

                    linkCounter++;
                    // The additional-parameter section takes the next pair, one above the required
                    // section.
                    tableCounter++;
                    linkId = "LINK_" + linkCounter.ToString();
                    tableId = "TABLE_" + tableCounter.ToString();
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td>");
                    pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderAdditionalParameter") + "</a></span></td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    // Additional parameters use the same layout as required ones, with different
                    // mapping rules. OUT with TEXT shows the text in OUT. IN and OUT with a null
                    // MAPTO write nothing.
                    enParameter = dsActivityDetail.Tables["ADDITIONAL_PARAMETER"].DefaultView.GetEnumerator();
                    pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                    // begin is reset so the placeholder test counts only additional parameters.
                    begin = 0;
                    while (enParameter.MoveNext())
                    {
                        DataRowView drvParameter = (DataRowView)enParameter.Current;

                        nameParameter = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvParameter, "PARAM"));
                        direction = DataAccess.GetStringFieldValue(drvParameter, "DIRECTION");
                        mapto = DataAccess.GetStringFieldValue(drvParameter, "MAPTO");
                        valueText = DataAccess.GetStringFieldValue(drvParameter, "VALUE_TEXT");
                        idReldata = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1);
                        idReldataDefault = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1);
                        lang = DataAccess.GetStringFieldValue(drvParameter, "PARAM_LANG");
                        // Same lookups as in the required list. Relevant-data names are queried
                        // only for ids other than -1 and are HTML-encoded.
                        defaultValue = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1) != -1 ? pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1))) : null;
                        defaultReldata = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1) != -1 ? pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_DEFAULT", -1))) : null;
                        if (valueText != null)
                            valueText = pageController.Server.HtmlEncode(valueText);


                        // As in the required list, both branches write the same name row.
                        if (begin == 0)
                        {
                            pageController.Write("<tr class=\"InnerRow\">");
                            pageController.Write("<td class=\"InnerCellCaption\">", false);
                            pageController.Write("<span class=\"Label\">" + nameParameter + "</span></td>");
                            pageController.Write("</tr>");
                        }
                        else
                        {
                            pageController.Write("<tr class=\"InnerRow\">");
                            pageController.Write("<td class=\"InnerCellCaption\">", false);
                            pageController.Write("<span class=\"Label\">" + nameParameter + "</span></td>");
                            pageController.Write("</tr>");
                        }

                        //----------------- Llamar las columnas internas y los parámetros

                        pageController.Write("<tr class=\"InnerRow\">");
                        pageController.Write("<td>");
                        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                        //--------------------------

                        switch (direction)
                        {
                            // Unlike the required list, an INOUT additional parameter that is not
                            // mapped to RELDATA writes no rows, even when MAPTO is null.
                            case "INOUT":
                                if (mapto == "RELDATA")
                                {
                                    // Each case leaves the switch with break as soon as it has
                                    // written, so at most one group of three rows is written per
                                    // parameter.
                                    if (idReldata != -1 && idReldataDefault != -1)
                                    {
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultReldata + "</span></td>");
                                        pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        break;
                                    }
                                    if (idReldata != -1 && idReldataDefault == -1 && valueText == null)
                                    {

                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                        pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        break;
                                    }
                                    // Text with ID_RELDATA and no default: IN shows the text and
                                    // OUT shows the ID_RELDATA name.
                                    if (idReldata != -1 && idReldataDefault == -1 && valueText != null)
                                    {
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + valueText + "</span></td>");
                                        pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                        pageController.Write("<td class=\"TableCellCaption\">", false);
                                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                        pageController.Write("</tr>");
                                        break;
                                    }
                                    // Any other combination, such as an ID_RELDATA of -1, writes
                                    // nothing.
                                    break;
                                }
                                break;
                            // An OUT additional parameter mapped to RELDATA shows the data name in
                            // OUT and leaves IN blank.
                            case "OUT":
                                if (mapto == "RELDATA")
                                {

                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    break;
                                }
                                // With TEXT, OUT shows the encoded text instead, and IN stays
                                // blank.
                                if (mapto == "TEXT")
                                {
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + valueText + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                }
                                break;
                            // IN additional parameters show the data name for RELDATA or the text
                            // for TEXT. OUT is blank in both cases.
                            case "IN":
                                if (mapto == "RELDATA")
                                {
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + defaultValue + "</span></td>");
                                    pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    break;
                                }
                                if (mapto == "TEXT")
                                {
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDirection") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + direction + "</span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataIN") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + valueText + "</span></td>");
                                    pageController.Write(lang != null && lang != "" ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs") + (lang == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                                    pageController.Write("<td class=\"TableCellCaption\">", false);
                                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderDataOUT") + "</span></td>");
                                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\"></span></td>");
                                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                                    pageController.Write("</tr>");
                                }
                                break;
                            default:
                                break;
                        }

                        // Closes the per-parameter table, cell and row, as in the required list.
                        pageController.Write("</table>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");

                        // Counts every parameter row, including ones whose switch wrote nothing.
                        begin = begin + 1;
                    }

                    // An empty additional-parameter list shows the "undefined" label, while an
                    // empty required list shows "not defined".
                    if (begin == 0)
                    {
                        pageController.Write("<tr class=\"Row\">");
                        pageController.Write("<td>");
                        pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                        pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                        pageController.Write("<td class=\"CellCaption\">", false);
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowUndefined") + "</span></td>");
                        pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                        pageController.Write("</tr>");
                        pageController.Write("</table>");
                        pageController.Write("</td>");
                        pageController.Write("</tr>");
                    }

                    // Closes the additional-parameter InnerTable and its row. The sections below
                    // run for every activity type.
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    //------------------------ APPLICATION INIT PARAMETER ADDITIONAL -----------------------------------------------------------------------                        
                }

                //------------------------ INIT OPERATORS OPERATORS PREVIOUS OPERATORS -----------------------------------------------------------------------                
                linkCounter++;
                // Every activity reaches this point, so APPLICATION activities use two more pairs
                // than the others. Starting from header pair 5, an APPLICATION activity uses 6 to
                // 12 for General, required, additional, previous, next, notifications and notified
                // participants. Any other type uses 6 to 10.
                tableCounter++;
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td>");
                pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderPreviousAction") + "</a></span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                // Previous actions are listed by name only, with no conditions.
                enParameter = dsActivityDetail.Tables["PREVIOUS_ACTION"].DefaultView.GetEnumerator();


                // Unlike the next-action section, previous actions are written straight into a
                // Table carrying the paired ID, with one row per action and no nested table.
                pageController.Write("<table class=\"Table\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                begin = 0;
                while (enParameter.MoveNext())
                {

                    DataRowView drvProcessBehind = (DataRowView)enParameter.Current;
                    description = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvProcessBehind, "NAME"));

                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    // The name fills the caption cell, and the value cell is left blank.
                    pageController.Write("<span class=\"Label\">" + description + "</span></td>");
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");


                    begin = begin + 1;
                }

                // When no action precedes this one, the start-condition label is shown, since the
                // activity begins the process.
                if (begin == 0)
                {
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageDataConditionStart") + "</span></td>");
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                }

                // Closes the previous-action table and its level-1 row.
                pageController.Write("</table>");
                pageController.Write("</td>");
                pageController.Write("</tr>");

                //------------------------ INIT OPERATORS OPERATORS NEXT OPERATORS -----------------------------------------------------------------------       -----------------                

                linkCounter++;
                // The next-action section takes the following pair.
                tableCounter++;
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td>");

                pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderNextAction") + "</a></span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                enParameter = dsActivityDetail.Tables["NEXT_ACTION"].DefaultView.GetEnumerator();


                // Next actions use an InnerTable because each one gets a caption row plus its own
                // nested table.
                pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                begin = 0;
                while (enParameter.MoveNext())
                {

                    DataRowView drvProcessBehind = (DataRowView)enParameter.Current;
                    description = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvProcessBehind, "NAME"));
                    // Kept raw. It is only compared with "JS" and tested for emptiness.
                    String conditionLanguage =
                    DataAccess.GetStringFieldValue(drvProcessBehind, "CONDITION_LANG");
                    // Defaults to an empty string so that the Equals calls below cannot be made on
                    // null.
                    String idConditionType = DataAccess.GetStringFieldValue(drvProcessBehind, "ID_CONDITION_TYPE", "");

                    // Parse condition type.
                    if (idConditionType.Equals("OTHERWISE"))
                    {
                        // This literal, like every condition, is HTML-encoded before it is
                        // written, so it renders as visible text and is not taken as a tag.
                        condition = "<OTHERWISE>";
                    }
                    else if (idConditionType.Equals("EXCEPTION"))
                    {
                        // Read only for EXCEPTION rows. Null or an unlisted value matches no case.
                        string idExceptionType = DataAccess.GetStringFieldValue(drvProcessBehind, "ID_EXCEPTION_TYPE");
                        // Exception types are mapped to localised labels. A CANCEL with no
                        // CONDITION gets the generic cancellation label, and the three special
                        // markers each get their own label. A type or marker that is not listed
                        // assigns nothing here, so condition keeps whatever it held before.
                        switch (idExceptionType)
                        {
                            // A timeout exception shows the overdue label.
                            case "TIMEOUT":
                                condition = pageController.GetLabel("ProcessWorkflowConditionActionOverdue");
                                break;
                            case "CANCEL":
                                // CANCEL reads CONDITION to tell which cancel marker applies.
                                string exceptionCondition = DataAccess.GetStringFieldValue(drvProcessBehind, "CONDITION");
                                switch (exceptionCondition)
                                {
                                    case "<WF_EXCEPTION_CANCEL_USER>":
                                        condition = pageController.GetLabel("ProcessWorkflowConditionActionCancellationTriggeredByUsers");
                                        break;
                                    case "<WF_EXCEPTION_CANCEL_SUPERVISOR>":
                                        condition = pageController.GetLabel("ProcessWorkflowConditionActionCancellationTriggeredBySupervisors");
                                        break;
                                    case "<WF_EXCEPTION_CANCEL_SYSTEM>":
                                        condition = pageController.GetLabel("ProcessWorkflowConditionActionCancellationTriggeredBySystem");
                                        break;
                                    // Only a null CONDITION takes the generic label. An empty
                                    // string matches no case.
                                    case null:
                                        condition = pageController.GetLabel("ProcessWorkflowConditionActionCancellation");
                                        break;
                                }
                                break;
                            // ERROR and ASSIGNMENT_ERROR each map to their own label without
                            // reading CONDITION.
                            case "ERROR":
                                condition = pageController.GetLabel("ProcessWorkflowConditionExecutionError");
                                break;
                            case "ASSIGNMENT_ERROR":
                                condition = pageController.GetLabel("ProcessWorkflowConditionAssignmentError");
                                break;                            
                        }
                    }
                    else if (idConditionType.Equals("DEFAULTEXCEPTION"))
                    {
                        // DEFAULTEXCEPTION shows the default label without reading CONDITION.
                        condition = pageController.GetLabel("ProcessWorkflowConditionDefault");
                    }
                    else
                    {
                        // For ordinary conditions, the condition text itself is shown. A null or
                        // empty condition shows the "no exception" label.
                        string conditionValue = DataAccess.GetStringFieldValue(drvProcessBehind, "CONDITION");
                        // The raw text is kept here and encoded together with the labels just
                        // before it is written.
                        condition = !string.IsNullOrEmpty(conditionValue) ? conditionValue : pageController.GetLabel("ProcessWorkflowConditionExceptionNone");
                    }

                    // Each next action starts with a caption row holding its name, above a nested
                    // table with the condition.
                    pageController.Write("<tr class=\"InnerRow\">");
                    pageController.Write("<td class=\"InnerCellCaption\">", false);
                    // A next action without a name is shown with the end label, since the activity
                    // then leads to the end of the process.
                    pageController.Write("<span class=\"Label\">" + (description != null ? description : pageController.GetLabel("ProcessReportPageDataConditionEnd")) + "</span></td>");
                    pageController.Write("</tr>");


                    pageController.Write("<tr class=\"InnerRow\">");
                    pageController.Write("<td>");
                    // The nested table has no ID and holds a single row: caption, condition and
                    // language.
                    pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");


                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\">", false);
                    // The caption reads "Exception" for EXCEPTION and DEFAULTEXCEPTION, and
                    // "Condition" for CONDITION and OTHERWISE. Any other type gets the combined
                    // caption.
                    if ((idConditionType.Equals("EXCEPTION")) || (idConditionType.Equals("DEFAULTEXCEPTION")))
                    {
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowException") + "</span></td>");
                    }
                    else if ((idConditionType.Equals("CONDITION")) || (idConditionType.Equals("OTHERWISE")))
                    {
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowCondition") + "</span></td>");
                    }
                    else
                    {
                        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowConditionException") + "</span></td>");
                    }

                    // Encoding is applied to every result, labels included. A null condition stays
                    // null and renders an empty span.
                    if (condition != null)
                    {
                        condition = pageController.Server.HtmlEncode(condition);
                    }

                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + condition + "</span></td>");

                    // The language cell is written whenever there is either a language or a
                    // condition text. Without "JS" it shows the VBScript label, which also covers
                    // labels such as the exception texts.
                    pageController.Write(!string.IsNullOrEmpty(conditionLanguage) || !string.IsNullOrEmpty(condition) ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderLanguage") + (conditionLanguage == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                    // Closes the nested condition table and its InnerRow.
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");

                    begin = begin + 1;
                }


                // An activity with no next action shows the undefined label.
                if (begin == 0)
                {
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td>");
                    pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowUndefined") + "</span></td>");
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                }

                // Closes the next-action InnerTable and its level-1 row.
                pageController.Write("</table>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
                //------------------------ INIT OPERATORS OPERATORS NEXT OPERATORS -----------------------------------------------------------------------       -----------------                



                //------------------------INIT NOTIFICATIONS-----------------------------------------------------------------------               
                linkCounter++;
                // The automatic-notifications section takes the next pair.
                tableCounter++;
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td>");
                pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderNotifications") + "</a></span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // This section has one fixed row, so it needs no placeholder.
                pageController.Write("<table class=\"Table\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                pageController.Write("<td class=\"TableCellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowNotificationAutomatic") + "</span></td>");
                pageController.Write("<td class=\"TableCellValue\">", false);
                // The automatic notifications that are enabled are joined in a fixed order with ";
                // ". For example, with to-do and overdue enabled the cell reads the to-do label,
                // then "; ", then the overdue label. With none enabled, the cell is empty.
                StringBuilder strNotifyAutomatic = new StringBuilder();
                // The first flag is appended without a length check because the builder is still
                // empty at that point.
                if (notifyAssignTodo == "Y")
                {
                    strNotifyAutomatic.Append(pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderToAssign"));
                }
                if (notifyTodo == "Y")
                {

                    // From here on, the separator is added only when the builder already holds
                    // something. For example, with only overdue and cancel-assign enabled, the
                    // cell reads the overdue label, "; " and the cancel-assign label.
                    if (strNotifyAutomatic.Length != 0)
                    {
                        strNotifyAutomatic.Append("; " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderTodo"));
                    }
                    else
                    {
                        strNotifyAutomatic.Append(pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderTodo"));
                    }
                }
                if (notifyDelay == "Y")
                {
                    if (strNotifyAutomatic.Length != 0)
                    {
                        strNotifyAutomatic.Append("; " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderOverdue"));
                    }
                    else
                    {
                        strNotifyAutomatic.Append(pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderOverdue"));
                    }
                }
                if (notifyCancelAssign == "Y")
                {
                    if (strNotifyAutomatic.Length != 0)
                    {
                        strNotifyAutomatic.Append("; " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderCancelAssign"));
                    }
                    else
                    {
                        strNotifyAutomatic.Append(pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderCancelAssign"));
                    }
                }

                // The builder holds only labels, so it is written without encoding. With no flag
                // set the span is empty.
                pageController.Write("<span class=\"Label\">" + strNotifyAutomatic + "</span></td>");
                pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                pageController.Write("</tr>");
                // Closes the notifications table and its level-1 row.
                pageController.Write("</table>");
                pageController.Write("</td>");
                pageController.Write("</tr>");



                linkCounter++;
                // The notified-participants section takes the last pair of the activity.
                tableCounter++;
                linkId = "LINK_" + linkCounter.ToString();
                tableId = "TABLE_" + tableCounter.ToString();
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td>");
                pageController.Write("<table class=\"ReportSubLabelLinks\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a class=\"Link\" id=\"" + linkId + "\" href=\"#" + linkId + "\" onClick=\"javascript:expandOrCollapse('" + linkId + "');\">- " + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderNotifyParticipant") + "</a></span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                // One block is written for each NOTIFY_PERSON row.
                enParameter = dsActivityDetail.Tables["NOTIFY_PERSON"].DefaultView.GetEnumerator();
                pageController.Write("<table class=\"InnerTable\" ID=\"" + tableId + "\" cellspacing=\"0\" cellpadding=\"0\">");
                begin = 0;
                while (enParameter.MoveNext())
                {
                    DataRowView drvParameter = (DataRowView)enParameter.Current;

                    // Used raw to build a label key and never written to the page itself.
                    String idNotifyType = DataAccess.GetStringFieldValue(drvParameter, "ID_NOTIFY_TYPE");
                    // Reassigned from CONDITION for each row, so nothing from the next-action loop
                    // carries into this section.
                    condition = DataAccess.GetStringFieldValue(drvParameter, "CONDITION");
                    String language = DataAccess.GetStringFieldValue(drvParameter, "CONDITION_LANG");
                    // SUBPROCESS defaults to "N", so a missing value means the notification is not
                    // for a subflow.
                    Boolean subflow = DataAccess.GetStringFieldValue(drvParameter, "SUBPROCESS", "N") == "Y";

                    // To notify the requester of the subprocess.
                    mapto = DataAccess.GetStringFieldValue(drvParameter, "MAPTO");
                    // MAPTO decides who receives the notification. A value that is not listed
                    // leaves associatedLabel as it was for the previous row.
                    switch (mapto)
                    {
                        case "PARTICIPANT":
                            // The participant name is looked up with ID_PARTICIPANT, or -1 when it
                            // is absent, and is HTML-encoded before it joins the label.
                            associatedLabel = pageController.GetLabel("ProcessReportFormNotifyLabelParticipant") + " " + pageController.Server.HtmlEncode(myProcessReportsManager.GetParticipantName(DataAccess.GetInt32FieldValue(drvParameter, "ID_PARTICIPANT", -1)));
                            break;
                        case "ACTIVITY":

                            // When the notified activity is this same activity, the recipient is
                            // its assignee, or the subflow requester when the notification belongs
                            // to a subflow. Otherwise the other activity's name is shown.
                            if (DataAccess.GetInt32FieldValue(drvParameter, "ID_ACTIVITY_NOTIFY", -1) == idActivity)
                                associatedLabel = pageController.GetLabel(subflow ? "ProcessReportFormNotifyLabelSubflowRequester" : "ProcessReportFormNotifyLabelActionAssignee");
                            else
                                associatedLabel = pageController.GetLabel("ProcessReportFormNotifyLabelPersonHandled") + " " + pageController.Server.HtmlEncode(myProcessReportsManager.GetActivityName(processId, DataAccess.GetInt32FieldValue(drvParameter, "ID_ACTIVITY_NOTIFY", -1)));
                            break;
                        case "RELDATA":
                            // RELDATA shows the email-address label followed by the encoded name
                            // of the relevant data.
                            associatedLabel = pageController.GetLabel("ProcessReportFormNotifyLabelDataEmailAddress") + " " + pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA", -1)));
                            break;
                        case "REQUESTER":
                            // REQUESTER and INITIATOR show fixed labels only.
                            associatedLabel = pageController.GetLabel("ProcessReportFormNotifyLabelRequester");
                            break;
                        case "INITIATOR":
                            associatedLabel = pageController.GetLabel("ProcessReportFormNotifyLabelActionInitiator");
                            break;
                        case "EMAILS_ADDR":
                            // EMAILS_ADDR shows the stored address text itself, encoded, with no
                            // label before it.
                            associatedLabel = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(drvParameter, "EMAILS_ADDR"));
                            break;
                        default:
                            break;
                    }

                    // -1 marks no template. The template name is then null, which selects the
                    // default label below.
                    String mailTemplate = DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_TEMPLATE", -1) != -1 ? pageController.Server.HtmlEncode(myProcessReportsManager.GetReldataName(DataAccess.GetInt32FieldValue(drvParameter, "ID_RELDATA_TEMPLATE", -1))) : null;

                    pageController.Write("<tr class=\"InnerRow\">");
                    pageController.Write("<td>");
                    // Each notification gets its own four-row table: event, recipient, template
                    // and condition.
                    pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowNotificationEvent") + "</span></td>");
                    // The event label key is built from the type id. For example, ID_NOTIFY_TYPE
                    // "X" reads the key "NotificationTypeX".
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">" + pageController.GetLabel("NotificationType" + idNotifyType) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                    pageController.Write("<td class=\"TableCellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowNotificationName") + "</span></td>");
                    // associatedLabel is built from labels and already encoded values, so it is
                    // written as is.
                    pageController.Write("<td class=\"TableCellValue\" ><span class=\"Label\">" + associatedLabel + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\" ></td>");
                    pageController.Write("</tr>");
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowNotificationTemplate") + "</span></td>");
                    // When a template is set, the span class becomes "LabelReldata" and shows the
                    // template's data name. Without a template, the default label is shown under
                    // class "Label".
                    pageController.Write("<td class=\"TableCellValue\" ><span class=\"Label" + (mailTemplate == null ? "\">" + pageController.GetLabel("ProcessReportFormNotifyLabelDefault") : "Reldata\">" + mailTemplate) + "</span></td>");
                    pageController.Write("<td class=\"CellSpacing\" ></td>");
                    pageController.Write("</tr>");

                    // Encoded only when present. A null condition gives an empty span.
                    if (condition != null)
                    {
                        condition = pageController.Server.HtmlEncode(condition);
                    }

                    pageController.Write("<tr class=\"AltRow\" onmouseover=\"this.className='AltRowHighLight'\" onmouseout=\"this.className='AltRow'\">");
                    pageController.Write("<td class=\"TableCellCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowNotificationCondition") + "</span></td>");
                    pageController.Write("<td class=\"TableCellValue\" ><span class=\"Label\">" + condition + "</span></td>");
                    // Here the language cell appears only when CONDITION_LANG is non-empty, unlike
                    // the next-action rows.
                    pageController.Write(!string.IsNullOrEmpty(language) ? "<td class=\"CellSpacing\" style=\"padding-left:8px\"><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderLanguage") + (language == "JS" ? pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderJavaScript") : pageController.GetLabel("ProcessReportPageWorkflowSubCellHeaderVBScript")) + "</span></td>" : "<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");

                    begin = begin + 1;
                }

                // With no NOTIFY_PERSON rows, the section shows the undefined label.
                if (begin == 0)
                {
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td>");
                    pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
                    pageController.Write("<tr class=\"Row\" onmouseover=\"this.className='RowHighLight'\" onmouseout=\"this.className='Row'\">");
                    pageController.Write("<td class=\"TableCellCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessReportPageWorkflowUndefined") + "</span></td>");
                    pageController.Write("<td class=\"TableCellValue\"><span class=\"Label\">&nbsp;</span></td>");
                    pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
                    pageController.Write("</tr>");
                    pageController.Write("</table>");
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                }

                // Closes the notified-participants InnerTable and its level-1 row.
                pageController.Write("</table>");
                pageController.Write("</td>");
                pageController.Write("</tr>");

                // The detail dataset belongs to this iteration and is released once every section
                // has been written.
                dsActivityDetail.Dispose();                                
                //------------------------END NOTIFICATIONS-----------------------------------------------------------------------                
                // FIN DEL FORM, DE LOS PARAMETROS APPLICATION Y EL RECUENTO DE LOS REGISTROS  EN EL RECORSET

                linkCounter++;
                // A final step so the next activity's header gets a fresh pair. No IDs are built
                // from this value within the current pass.
                tableCounter++;
                // Closes the level-1 InnerTable opened right after the activity header link.
                pageController.Write("</table>");
            }
            // Reached only when the loop completes without an exception.
            dsActivities.Dispose();
            // Publishes the activity count to client script as the variable nbActivity. It is 0
            // when the process has no activities.
            pageController.Write("<SCRIPT>nbActivity=" + countActivities + "</SCRIPT>");
        }

        #endregion

    }
}
