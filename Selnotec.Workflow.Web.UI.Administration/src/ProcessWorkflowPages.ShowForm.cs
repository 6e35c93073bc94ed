/*
 * Renders the HTML page for adding or editing one activity of a workflow process, shown inside a
 * dialog of a parent designer window. Field values start from HTTP parameters and, when the
 * activity id is positive, are replaced by the stored activity row; the process's read-only flag
 * and status then decide which inputs are disabled. A script block of client-side functions is
 * written first (assignment-type rules, lead-time mode switching, validation in verif); these
 * functions address FORM_SAVE fields by name, so those names must match the inputs written later.
 * After the script come a hidden help-editor form, the FORM_SAVE form with its hidden fields and
 * visible rows, and the footer buttons. A data-access failure writes an error message and returns
 * at once, so the page ends wherever output had reached.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.My.Text;
    using Selnotec.Web.UI;
    using Selnotec.Workflow.Processes.Design;
    using Microsoft.Security.Application;
    using Encoder = Microsoft.Security.Application.Encoder;

    public partial class ProcessWorkflowPages
    {
        public static void ShowForm(PageController pageController)
        {
            // Numeric defaults are 0 and are replaced only when a stored activity row is read. On
            // a new activity intIdParticipant stays 0, and init() then writes an empty string for
            // it because the test there is "<= 0". intIdOverDulyDuration and the others are set to
            // -1 from the row when their columns are empty.
            int intNbInst = 0, intIdParticipant = 0, intIdActAssignAs = 0, intIdParticipantIncoming = 0, intIdReldataAssign = 0, intIdOverDulyDuration = 0;
            // strTypeDelayAssignment is left unassigned here on purpose; the if/else-if/else chain
            // after the try block gives it a value on every path before it is read.
            string strName = null, strDescription = null, strTypeDelayAssignment, strIdDelayUnit = null, strHelp = null;
            string strIdOverDulyDurUnit = null, strIdPartType = null, strIdRel = null, strIdRoleType = null, strSupportMail = null, strHelpLink = null, strIdAppType = null;
            // SKIP_FIRST_DELAY and DIRECT_LOOP_HISTORY start as true, so a new activity shows both
            // boxes checked. The row readers below also default these two columns to "Y", which
            // keeps the same result when the stored value is empty.
            bool blnDurationWorkhour = false, blnSkipFirstDelay = true, blnDirectLoopHistory = true;
            DataSet dtsApplication = null, dtsParticipant = null, dtsProcessData = null;
            bool blnWebProc = false, blnComplete = false, blnSplit = false;

            // Every query below filters on this id. When the parameter is absent it is -1, and
            // that value is sent to the manager as is.
            int intIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // The sign of this id picks the mode. A value below 0 means add mode (ADDINFO), and a
            // value above 0 loads the stored row. A value of exactly 0 takes neither path: no row
            // is loaded, because the load test is "> 0", yet strAction becomes EDIT, because the
            // mode test is "< 0".
            int intIdActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
            // From here down to VIEW, request parameters act as the starting values. In edit mode
            // the stored row overwrites execution type, activity type, application, assignment
            // type and the limits. PARTICIPANT_NAME, ACTIVITY_ICON_SIZE, WINDOW_OPENER and VIEW
            // always come from the request.
            string strIdExecType = pageController.GetHttpParameter("ID_EXEC_TYPE", string.Empty);
            string strSubProcess = pageController.GetHttpParameter("SUBPROCESS");

            int intSubProcessVersion = pageController.GetInt32HttpParameter("SUBPROCESS_VERSION", -1);
            string strActType = pageController.GetHttpParameter("ID_ACTIVITY_TYPE", string.Empty);
            int intIdApp = pageController.GetInt32HttpParameter("ID_APPLICATION", -1);
            string strIdAssignType = pageController.GetHttpParameter("ID_ASSIGN_TYPE", string.Empty);
            int intIdReldataLimit = pageController.GetInt32HttpParameter("ID_RELDATA_LIMIT", -1);
            int intLimit = pageController.GetInt32HttpParameter("LIMIT", -1);
            string strActivityIconSize = pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", "large");
            string strParticipantName = pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty);
            // Only the exact string CANVAS_FLASH turns this on. It controls whether the icon-size
            // rows near the end of the form are written at all.
            bool blnOpenerCanvas = pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH";
            string strView = pageController.GetHttpParameter("VIEW", string.Empty);

            // One manager instance serves every read in this method, from loading the activity
            // down to the duration-unit lists in the lower rows.
            var objWorkflow = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // blnReadOnly is the bare process flag. It disables the footer save buttons, the help
            // link, the help-link and support-mail inputs and the icon controls. The stricter
            // readOnlyFormData, computed later, disables the data inputs.
            bool blnReadOnly;
            bool blnVisible = true;

            // A non-null value means the activity already sits inside a block. The SPLIT checkbox
            // is then disabled, and the begin-block select preselects that activity.
            int? idActivityBlock = null;

            // The same two filters are used for the row read and for GetParticipantIncoming inside
            // it.
            var objCriteria = new FilterCriteriaCollection();
            objCriteria.Add(new FilterCriteria("ID_ACTIVITY", intIdActivity, ComparisonOperators.Equal));
            objCriteria.Add(new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal));
            try
            {
                // This runs inside the try, so a failure reading the flag ends the page with the
                // generic error before any header is written.
                blnReadOnly = objWorkflow.IsProcessReadOnly(intIdProcess);
                if (intIdActivity > 0)
                {
                    // Asks for the listed WFACTIVITY columns that match both ids. Results are read
                    // from the table named WFACTIVITY, so the manager must return that table name.
                    var dtsActivity = objWorkflow.GetProcessWorkflow(0, 0, new[] { "NAME", "DESCRIPTION", "DURATION_WORKHOUR", "ID_ACTIVITY_ASSIGN_AS", "ID_APPLICATION", "ID_EXEC_TYPE", "ID_ACTIVITY_TYPE", "ID_RELDATA_LIMIT", "LIMIT", "ID_ASSIGN_TYPE", "ID_RELDATA_ASSIGN", "ID_PARTICIPANT", "ID_PARTICIPANT_TYPE", "ID_PARTICIPANT_ROLE", "SUBPROCESS", "SUBPROCESS_VERSION", "ID_DURATION_UNIT", "OVERDUE_DURATION", "OVERDUE_DURATION_UNIT", "COMPLETE_ASYNC", "SKIP_FIRST_DELAY", "DIRECT_LOOP_HISTORY", "SPLIT", "ID_ACTIVITY_BLOCK", "VISIBLE", "HELP", "HELP_LINK", "HELP_MAIL" }, null, objCriteria, false);
                    // When no row matches, every local keeps its parameter value. Because the id
                    // is still positive, the form then renders in EDIT mode with the request's
                    // values.
                    if (dtsActivity.Tables["WFACTIVITY"].Rows.Count > 0)
                    {
                        DataRow dtrActivity = dtsActivity.Tables["WFACTIVITY"].Rows[0];

                        strName = DataAccess.GetStringFieldValue(dtrActivity, "NAME", string.Empty);
                        strDescription = DataAccess.GetStringFieldValue(dtrActivity, "DESCRIPTION", string.Empty);

                        // Flags are stored as "Y"/"N" strings. Comparing with "Y" turns any other
                        // value, including the default "N" for an empty column, into false.
                        blnDurationWorkhour = DataAccess.GetStringFieldValue(dtrActivity, "DURATION_WORKHOUR", "N") == "Y";

                        intIdActAssignAs = DataAccess.GetInt32FieldValue(dtrActivity, "ID_ACTIVITY_ASSIGN_AS", -1);
                        intIdApp = DataAccess.GetInt32FieldValue(dtrActivity, "ID_APPLICATION", -1);
                        strIdExecType = DataAccess.GetStringFieldValue(dtrActivity, "ID_EXEC_TYPE", string.Empty);
                        strActType = DataAccess.GetStringFieldValue(dtrActivity, "ID_ACTIVITY_TYPE", string.Empty);
                        intIdReldataLimit = DataAccess.GetInt32FieldValue(dtrActivity, "ID_RELDATA_LIMIT", -1);
                        intLimit = DataAccess.GetInt32FieldValue(dtrActivity, "LIMIT", -1);
                        strIdAssignType = DataAccess.GetStringFieldValue(dtrActivity, "ID_ASSIGN_TYPE", string.Empty);
                        intIdReldataAssign = DataAccess.GetInt32FieldValue(dtrActivity, "ID_RELDATA_ASSIGN", -1);
                        // The incoming participant is written into assignRules as a literal. When
                        // the selected participant equals it, PUSH_AUTO_INITIATOR is added to the
                        // automatic list.
                        intIdParticipantIncoming = objWorkflow.GetParticipantIncoming(objCriteria);
                        intIdParticipant = DataAccess.GetInt32FieldValue(dtrActivity, "ID_PARTICIPANT", -1);
                        strIdPartType = DataAccess.GetStringFieldValue(dtrActivity, "ID_PARTICIPANT_TYPE", string.Empty);
                        strIdRoleType = DataAccess.GetStringFieldValue(dtrActivity, "ID_PARTICIPANT_ROLE", string.Empty);
                        // No default is given here, so the subprocess name can stay null. It is
                        // passed through Encoder.JavaScriptEncode before being embedded in the
                        // canvas callback and is used as the selected value of the subprocess
                        // list.
                        strSubProcess = DataAccess.GetStringFieldValue(dtrActivity, "SUBPROCESS");
                        intSubProcessVersion = DataAccess.GetInt32FieldValue(dtrActivity, "SUBPROCESS_VERSION", -1);
                        strIdDelayUnit = DataAccess.GetStringFieldValue(dtrActivity, "ID_DURATION_UNIT", string.Empty);
                        intIdOverDulyDuration = DataAccess.GetInt32FieldValue(dtrActivity, "OVERDUE_DURATION", -1);
                        strIdOverDulyDurUnit = DataAccess.GetStringFieldValue(dtrActivity, "OVERDUE_DURATION_UNIT", string.Empty);
                        blnComplete = DataAccess.GetStringFieldValue(dtrActivity, "COMPLETE_ASYNC", "N") == "Y";
                        // An empty column reads as "Y", so the box is checked unless the row
                        // explicitly holds another value. DIRECT_LOOP_HISTORY on the next line
                        // works the same way.
                        blnSkipFirstDelay = DataAccess.GetStringFieldValue(dtrActivity, "SKIP_FIRST_DELAY", "Y") == "Y";
                        blnDirectLoopHistory = DataAccess.GetStringFieldValue(dtrActivity, "DIRECT_LOOP_HISTORY", "Y") == "Y";
                        blnSplit = DataAccess.GetStringFieldValue(dtrActivity, "SPLIT", "N") == "Y";
                        idActivityBlock = DataAccess.GetNullableInt32FieldValue(dtrActivity, "ID_ACTIVITY_BLOCK");
                        // When a row exists, an empty VISIBLE reads as "N" (unchecked). This
                        // differs from add mode, where blnVisible stays at its initial true.
                        blnVisible = DataAccess.GetStringFieldValue(dtrActivity, "VISIBLE", "N") == "Y";
                        strHelp = DataAccess.GetStringFieldValue(dtrActivity, "HELP", string.Empty);
                        strHelpLink = DataAccess.GetStringFieldValue(dtrActivity, "HELP_LINK", string.Empty);
                        strSupportMail = DataAccess.GetStringFieldValue(dtrActivity, "HELP_MAIL", string.Empty);
                    }
                    // Disposal happens after every value has been copied into locals, so nothing
                    // later reads from dtsActivity.
                    dtsActivity.Dispose();
                }
                else
                {
                    // New activities (id not positive) start with working-hours durations enabled.
                    // This becomes the initial checkbox state and the script's durationWorkhour
                    // value.
                    blnDurationWorkhour = true;
                }

                // The application row is read only for APPLICATION activities. Its type decides
                // blnWebProc and the application label, and it filters the application list
                // further down.
                if (strActType == "APPLICATION")
                {
                    dtsApplication = objWorkflow.GetApplication(intIdApp);
                    if (dtsApplication.Tables["WFAPPLICATION"].Rows.Count > 0)
                    {
                        strIdAppType = DataAccess.GetStringFieldValue(dtsApplication.Tables["WFAPPLICATION"].Rows[0], "ID_APP_TYPE");
                        // blnWebProc marks the five application types run by the system. For these
                        // the participant cell shows SYSTEM, the overdue input is disabled, and
                        // the skip-first-delay row appears. For example, an application of type
                        // WEBAPP leaves blnWebProc false.
                        blnWebProc = strIdAppType == "WEBPROC" || strIdAppType == "WEBSERVICE" || strIdAppType == "WEBPROCASYNC" || strIdAppType == "WCFSERVICE" || strIdAppType == "ASSEMBLY";
                    }
                }

                // A fresh collection with the same two filters counts the running instances of
                // this activity. The count is later passed to removeActivity to decide whether a
                // second deletion warning is needed.
                objCriteria = new FilterCriteriaCollection();
                objCriteria.Add(new FilterCriteria("ID_ACTIVITY", intIdActivity, ComparisonOperators.Equal));
                objCriteria.Add(new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal));
                intNbInst = objWorkflow.CountInstanceNumber(objCriteria);
            }
            catch (Exception ex)
            {
                // The header has not been written yet at this point, so the response contains only
                // the error output.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }

            // Choosing between the two lead-time modes: the related-data limit wins over the text
            // limit. For example, ID_RELDATA_LIMIT=12 with LIMIT=3 gives RELDATA. When both are -1
            // the mode is empty, and switchBetweenDelayMode then disables every lead-time input.
            if (intIdReldataLimit != -1)
            {
                strTypeDelayAssignment = "RELDATA";
            }
            else if (intLimit != -1)
            {
                strTypeDelayAssignment = "TEXT";
            }
            else
            {
                strTypeDelayAssignment = string.Empty;
            }
            // ADDINFO and EDIT are compared throughout as plain strings, so both spellings must
            // stay as they are.
            string strAction = intIdActivity < 0 ? "ADDINFO" : "EDIT";
            pageController.BuildHtmlHeader(strAction == "ADDINFO" ? pageController.GetLabel("ProcessWorkflowFormAddHeaderExtraTitle") : pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle"), false, false, true, "HTML 5", false, true, true, "process.workflow");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            //check if the process is active or already in progress
            string strIdCurrState = DataAccess.GetStringFieldValue(objWorkflow.GetProcess(intIdProcess, new[] { "ID_PROCESS_STATUS" }, false).Tables[0].Rows[0], "ID_PROCESS_STATUS");
            // readOnlyFormData is true only for a read-only process whose status is ACTIVE or
            // ARCHIVE. A read-only process in any other status keeps the data inputs enabled,
            // while its save buttons are still disabled through blnReadOnly.
            var readOnlyFormData = objWorkflow.IsProcessReadOnly(intIdProcess) && (strIdCurrState.Equals("ACTIVE") || strIdCurrState.Equals("ARCHIVE"));

            // Everything up to the closing script tag is JavaScript. Server-side conditions are
            // turned into literal true/false text or into branches that are left out, so the
            // script differs by activity type and mode.
            pageController.Write("<script type=\"text/javascript\">");

            pageController.Write("  var localStrings = [];");
            // Labels meant for script strings mostly go through
            // StringsHelper.FormatUnicodeStringToHexa before being placed inside double quotes.
            // This one is inserted as it is.
            pageController.Write("  localStrings['ErrorValidateEmail'] = \"" + pageController.GetLabel("ProcessWorkflowFormEditLabelSupportEmailFieldError") + "\";");
            pageController.Write("  localStrings['SystemActionDelaiCheckConfirmTitle'] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormSystemActionDelaiCheckConfirmTitle")) + "\";");
            pageController.Write("  localStrings['SystemActionDelaiCheckConfirmMessage'] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormSystemActionDelaiCheckConfirmMessage")) + "\";");

            /* Read-only settings */
            pageController.Write($"  const engineServiceScheduledSystemActionFrequency = {pageController.Settings.EngineServiceScheduledSystemActionFrequency};");
            // Both flags hold the strings 'true' and 'false' rather than booleans.
            // updateWfCanvasFlash and the button handlers compare against those strings.
            pageController.Write("  var strClickButton = 'false';");
            pageController.Write("  var strSaveActivity = 'false';");
            pageController.Write("  var strActivityname;");
            // leadTimeMode starts from the server-side mode and changes when a lead-time radio is
            // clicked. assignChange passes it back to switchBetweenDelayMode, so changing the
            // assignment keeps the chosen mode.
            pageController.Write("  var leadTimeMode = '" + strTypeDelayAssignment + "';");
            // durationWorkhour mirrors the working-hours checkbox. switchBetweenDelayMode sets the
            // checkbox back from this value whenever it re-enables the lead-time inputs.
            pageController.Write("  var durationWorkhour = " + (blnDurationWorkhour ? "true" : "false") + ";");
            // Every editable input sets blnDataChange in its onchange handler. The add-mode close
            // handler asks whether to save only when this flag is true.
            pageController.Write("  var blnDataChange  = false;");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

            pageController.Write("  var win_wfd = null;");

            pageController.Write("  var duplicateBtnClicked = false;");
            pageController.Write("  var closeBtnClicked = false;");

            // Registers this window on the parent as $WFD_SHOW_FORM_DOC, so designer code in the
            // parent can reach the form's functions.
            pageController.Write("  window.parent.$WFD_SHOW_FORM_DOC = window;");
            pageController.Write("  if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
            // The dialog hooks are installed only when the parent has an $WFD_ACTIVITY dialog.
            // Otherwise the page still works, but without the close interception.
            pageController.Write("  if(window.parent.$WFD_ACTIVITY != null) {");
            if (strAction == "ADDINFO")
            {
                pageController.Write("  window.parent.$WFD_ACTIVITY.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowFormAddHeaderExtraTitle") + "\");");
            }
            else
            {
                pageController.Write("  window.parent.$WFD_ACTIVITY.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle") + "\"); ");
            }
            // beforeClose returns false, so the dialog never closes on its own. Closing is left to
            // confirmDataSave in edit mode and to AddActivityClose_confirmDataSave in add mode;
            // these close the dialog themselves when appropriate.
            pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){ " + (strAction.Equals("EDIT") ? " confirmDataSave('PROCESS_WORKFLOW_FORM', true);" : "AddActivityClose_confirmDataSave('PROCESS_WORKFLOW_FORM');") + " return false; } }); ");
            // When the dialog closes, the list page registered as $WFD_SHOW_LIST_DOC resubmits its
            // FORM_REFRESH form if the parent reports changed data. The dialog's content is then
            // emptied.
            pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ close : function(){ ");
            pageController.Write("                                          if(window.parent.$WFD_DATA_CHANGED && window.parent.$WFD_SHOW_LIST_DOC != null) { ");
            pageController.Write("                                              window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit(); ");
            pageController.Write("                                          }");
            pageController.Write("                                          $(this).empty();");
            pageController.Write("                                      } });");
            pageController.Write("  }");
            // updateWfCanvasFlash informs the designer canvas. In add mode it reports the new
            // activity unless a save is under way. In edit mode it re-enables canvas operations
            // and, when opened for a participant, cancels the pending participant update unless
            // the activity was saved.
            pageController.Write("function updateWfCanvasFlash() {");
            pageController.Write("  if (win_wfd != null) {");
            if (strAction == "ADDINFO")
            {
                pageController.Write("    if (strSaveActivity == 'false') { ");
                pageController.Write("      if (win_wfd.addNewActivity != null) {");
                // The execution type and subprocess are JavaScript-encoded. The version is written
                // as a bare number, so -1 is passed when no version is set.
                pageController.Write("        win_wfd.addNewActivity(strClickButton,' ',' ',' ',' ',' ','" + Encoder.JavaScriptEncode(strIdExecType, false) + "','" + Encoder.JavaScriptEncode(strSubProcess, false) + "','" + intSubProcessVersion.ToString() + "');");
                pageController.Write("      }");
                pageController.Write("    }");
            }
            else
            {
                pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
                pageController.Write("      win_wfd.userCanDoOperation('true');");
                pageController.Write("    }");
                // The participant-cancel call is emitted only when PARTICIPANT_NAME was supplied,
                // matching the case where the form was opened for a participant change.
                if (!string.IsNullOrEmpty(strParticipantName))
                {
                    pageController.Write("    if (strSaveActivity != 'true') {");
                    pageController.Write("      win_wfd.cancelActivityParticipantUpdate('true');");
                    pageController.Write("    }");
                }
            }
            pageController.Write("  }");
            pageController.Write("}");

            if (strAction == "ADDINFO")
            {
                // With unsaved changes this asks whether to save. Yes runs verif and then submits
                // with CLOSE=Y and TAB_DISPLAY set to the category. No, or an unchanged form,
                // tells the designer to drop the new activity and closes the dialog.
                pageController.Write("function AddActivityClose_confirmDataSave(strCategory){");
                pageController.Write("	if(blnDataChange==true){");
                pageController.Write("      $.confirm(");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmSave")) + "\" , ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmSave")) + "\" , ");
                pageController.Write("          function(){ ");
                pageController.Write("			    if(verif()){");
                pageController.Write("			    	strClickButton='true';");
                pageController.Write("			    	strSaveActivity='true';");
                pageController.Write("                  closeBtnClicked=true;");
                pageController.Write("			    	document.getElementById('FORM_SAVE').CLOSE.value='Y';");
                pageController.Write("			    	document.getElementById('FORM_SAVE').TAB_DISPLAY.value=strCategory;");
                pageController.Write("			    	document.getElementById('FORM_SAVE').submit();");
                pageController.Write("			    }");
                pageController.Write("		    }, ");
                pageController.Write("          function(){ ");
                pageController.Write("			    strClickButton='false';");
                pageController.Write("			    strSaveActivity='false';");
                pageController.Write("              if(win_wfd.addNewActivity != null) { win_wfd.addNewActivity('false',' ',' ',' ',' '); } ");
                pageController.Write("              if(window.parent.$WFD_ACTIVITY != null) { ");
                // The beforeClose handler installed earlier returns false and would block this
                // close. It is replaced by an empty one first so that dialog('close') can go
                // through.
                pageController.Write("                  window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
                pageController.Write("                  window.parent.$WFD_ACTIVITY.dialog('close'); ");
                pageController.Write("              } ");
                pageController.Write("		    } ");
                pageController.Write("      );");
                pageController.Write("	}else{");
                pageController.Write("			strClickButton='false';");
                pageController.Write("			strSaveActivity='false';");
                pageController.Write("          if(win_wfd.addNewActivity != null) { win_wfd.addNewActivity('false',' ',' ',' ',' '); } ");
                pageController.Write("          if(window.parent.$WFD_ACTIVITY != null) { ");
                pageController.Write("              window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
                pageController.Write("              window.parent.$WFD_ACTIVITY.dialog('close'); ");
                pageController.Write("          } ");
                pageController.Write("	}");
                pageController.Write("}");
            }
            // Warns when the hidden activity type is ROUTE and the selected option's text is
            // something else. Cancelling restores the select to strType and puts focus back on it.
            pageController.Write("function confirmRestriction(strType,oType) {");
            pageController.Write("	if((document.getElementById('FORM_SAVE').ID_ACTIVITY_TYPE.value=='ROUTE')&&(oType.options[oType.selectedIndex].text!='ROUTE')){");
            pageController.Write("      $.confirm(");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmRestriction").Replace(@"\u005c\u006e", @"\n")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
            pageController.Write("          function(){ },");
            pageController.Write("          function(){ ");
            pageController.Write("			    oType.value=strType;");
            pageController.Write("			    oType.focus();");
            pageController.Write("		    } ");
            pageController.Write("      );");
            pageController.Write("	}");
            pageController.Write("}");
            // Deletion asks once, and asks a second time when instances of the activity exist.
            // With intNbInst=3 the user sees two confirmations; with 0, one. Then DEL_REQUEST=Y is
            // set and the form is submitted with form.submit(), which does not fire the onsubmit
            // handler, so verif does not run.
            pageController.Write("function removeActivity(intNbInst) {");
            pageController.Write("      $.confirm(");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmDeletion")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("          function(){ ");
            pageController.Write("		        if (intNbInst>0) {");
            pageController.Write("                  $.confirm(");
            // After hex-encoding, the encoded form of a backslash followed by n is replaced with a
            // real \n escape, so the message breaks lines when shown.
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmActionDeletion")).Replace(@"\u005c\u006e", @"\n") + "\" , ");
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\", ");
            pageController.Write("                      function(){ ");
            pageController.Write("    	             	   document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("    	             	   document.getElementById('FORM_SAVE').submit();");
            pageController.Write("		                }, ");
            pageController.Write("                      function(){ } ");
            pageController.Write("                  );");
            pageController.Write("		        } else {");
            pageController.Write("    	        	document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("    	        	document.getElementById('FORM_SAVE').submit();");
            pageController.Write("		        }");
            pageController.Write("		    }, ");
            pageController.Write("          function(){ return false; } ");
            pageController.Write("      );");
            pageController.Write("}");
            // Opens the WinHelp dialog, copies the current HELP hidden value into FORM_HELP's
            // CONTENT, and submits FORM_HELP into that window. FORM_HELP's target is WinHelp, so
            // the editor loads inside the dialog.
            pageController.Write("function editHelpContent() {");
            pageController.Write("	openDialog(null, 'WinHelp',465,316, window.parent.$WFD_HELP_TEXT_DIALOG);");
            pageController.Write("	document.getElementById('FORM_HELP').CONTENT.value=document.getElementById('FORM_SAVE').HELP.value;");
            pageController.Write("	document.getElementById('FORM_HELP').submit();");
            pageController.Write("  window.parent.$WFD_HELP_TEXT_DIALOG.dialog({minWidth: 465, minHeight: 346});");
            pageController.Write("}");
            // fixText receives edited help text. It shows the text in the link, cut to 50
            // characters or replaced by the add label when empty. It stores the text in HELP and
            // submits FORM_SAVE right away if verif passes.
            pageController.Write("function fixText(ret) {");
            pageController.Write("	document.getElementById('HELP_EDIT').innerHTML=(ret!='')?helperLeftJS(ret,50):'" + pageController.GetLabel("ProcessWorkflowFormLabelAdd") + "';");
            pageController.Write("	document.getElementById('FORM_SAVE').HELP.value=ret;");
            pageController.Write("	if (verif()) {");
            pageController.Write("	  document.getElementById('FORM_SAVE').submit();");
            pageController.Write("  }");
            pageController.Write("}");
            // Shortens text longer than nbCar to nbCar-3 characters plus an ellipsis. For example,
            // 60 characters with nbCar=50 give 47 characters plus '...', 50 in total; text of 50
            // characters or fewer is returned unchanged.
            pageController.Write("function helperLeftJS(str,nbCar) {");
            pageController.Write("	if (str.length>nbCar) {");
            pageController.Write("		return str.substring(0,nbCar-3)+'...';");
            pageController.Write("	} else {");
            pageController.Write("		return str;");
            pageController.Write("	}");
            pageController.Write("}");
            // Reads a type attribute from the chosen application option. It disables the
            // participant select for service and assembly types and when no application is chosen.
            pageController.Write("function applicationChange(oSelect) {");
            pageController.Write("  var optionType = oSelect.options[oSelect.selectedIndex].type;");
            pageController.Write("  var optionValue = oSelect.options[oSelect.selectedIndex].value;");
            pageController.Write("  if (optionType=='WEBSERVICE' || optionType=='WCFSERVICE' || optionType=='ASSEMBLY' || optionValue=='') {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_PARTICIPANT.disabled=true;");
            pageController.Write("	} else {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_PARTICIPANT.disabled=false;");
            pageController.Write("	}");
            pageController.Write("}");
            // In a read-only form the whole body is just a return, so no lead-time input is
            // changed on the client.
            pageController.Write("function switchBetweenDelayMode(sMode) {");
            if (readOnlyFormData)
            {
                pageController.Write("  return;");
            }
            else
            {
                pageController.Write("	var assignType = document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.selectedIndex].value;");
                // Overdue cancellation applies only to manual and pull assignments. For every
                // other assignment type the overdue input is disabled and cleared in both modes.
                pageController.Write("	var bOverdue = (assignType=='PUSH_MANUAL_BYINITIATOR' || assignType=='PUSH_MANUAL_BYCOORD' || assignType=='PUSH_MANUAL_BYACTION_ASSIGNEE' || assignType=='PULL');");
                // TEXT mode: checks the first radio, enables LIMIT and the text unit, disables and
                // resets the related-data select and its unit, and sets the working-hours checkbox
                // from durationWorkhour before enabling it.
                pageController.Write("	if (sMode=='TEXT') {");
                pageController.Write("		document.getElementById('FORM_SAVE').DELAY_MODE[0].checked=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').LIMIT.disabled=false;");
                pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.disabled=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.selectedIndex=0;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_TEXT').disabled=false;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').disabled=true;");
                // Index 3 is the reset position used for every unit select in this script and in
                // activeLimitUnit; the unit lists must keep enough options for that index to
                // exist.
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').selectedIndex=3;");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION.disabled=!bOverdue;");
                pageController.Write("		if (!bOverdue) {");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION.value='';");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.selectedIndex=3;");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.disabled=true;");
                pageController.Write("		}");
                pageController.Write("      if (durationWorkhour) {");
                pageController.Write("		    document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=true;");
                pageController.Write("      } else {");
                pageController.Write("		    document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=false;");
                pageController.Write("		}");
                pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.disabled=false;");
                // RELDATA mode: LIMIT is disabled and shows the placeholder label. The data select
                // is enabled, and its unit is enabled only when the chosen option has
                // isNumeric='Y'. For example, a DATETIME data item leaves its unit disabled and
                // reset.
                pageController.Write("	} else if (sMode=='RELDATA') {");
                pageController.Write("		document.getElementById('FORM_SAVE').DELAY_MODE[1].checked=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').LIMIT.disabled=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').LIMIT.value='" + pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") + "';");
                pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.disabled=false;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_TEXT').disabled=true;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_TEXT').selectedIndex=3;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').disabled=(document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.options[document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.selectedIndex].getAttributeNode('isNumeric').value!='Y');");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').selectedIndex=(document.getElementById('ID_DURATION_UNIT_RELDATA').disabled)?3:document.getElementById('ID_DURATION_UNIT_RELDATA').selectedIndex;");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION.disabled=!bOverdue;");
                pageController.Write("      if (durationWorkhour) {");
                pageController.Write("		    document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=true;");
                pageController.Write("      } else {");
                pageController.Write("		    document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=false;");
                pageController.Write("		}");
                pageController.Write("		if (!bOverdue) {");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION.value='';");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.selectedIndex=3;");
                pageController.Write("			document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.disabled=true;");
                pageController.Write("		}");
                pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.disabled=false;");
                // The empty or unknown mode unchecks both radios and disables all lead-time and
                // overdue inputs. It also unchecks and disables working hours.
                pageController.Write("	} else {");
                pageController.Write("		document.getElementById('FORM_SAVE').DELAY_MODE[0].checked=false;");
                pageController.Write("		document.getElementById('FORM_SAVE').DELAY_MODE[1].checked=false;");
                pageController.Write("		document.getElementById('FORM_SAVE').LIMIT.disabled=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').LIMIT.value='" + pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") + "';");
                pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.disabled=true;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_TEXT').disabled=true;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_TEXT').selectedIndex=3;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').disabled=true;");
                pageController.Write("		document.getElementById('ID_DURATION_UNIT_RELDATA').selectedIndex=3;");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION.disabled=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.disabled=true;");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION.value='';");
                pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.selectedIndex=3;");
                pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=false;");
                pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.disabled=true;");
                pageController.Write("	}");
            }
            pageController.Write("}");
            // fillAssignType clears the assignment select and rebuilds it. There is an optional
            // prompt option and a grey "Automatic" header when more than one type exists and at
            // least one is automatic. Then comes one block per stored type, added when listed in
            // arrAuto, followed by the manual section.
            pageController.Write("function fillAssignType(arrAuto,arrManual,bSel) {");
            pageController.Write("	var l = document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length;");
            pageController.Write("	var nbAssignAuto = arrAuto.length;");
            pageController.Write("	var nbAssignManual = arrManual.length;");
            // eval on the numeric sum simply gives the total count of allowed types. When it is 1
            // or less, no section headers are added.
            pageController.Write("	var nbAssign = eval(nbAssignAuto+nbAssignManual);");
            pageController.Write("	for (var i=0; i<l; i++) {");
            // Removing index 0 l times empties the select, because each removal shifts the
            // remaining options down by one.
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[0]=null;");
            pageController.Write("	}");
            pageController.Write("	if (bSel) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[0]=new Option('" + pageController.GetLabel("ProcessWorkflowFormSelect") + "','',false,false);");
            pageController.Write("	}");
            pageController.Write("	if (nbAssign>1 && nbAssignAuto>=1) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('','',false,false);");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('" + pageController.GetLabel("ProcessWorkflowFormLabelAutomatic") + "','',false,false);");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length-1].style.backgroundColor='lightgrey';");
            pageController.Write("	}");

            try
            {
                // The assignment types are read from the database here to generate the client
                // rebuild code. They are read again later for the static select.
                dtsParticipant = objWorkflow.GetActivityAssignTypes();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                dtsParticipant?.Dispose();
                return;
            }

            // One guarded block is written per stored type, in database order. An option appears
            // only when its type is in both the table and arrAuto. The selected flag is fixed on
            // the server by comparing with the stored assignment type.
            foreach (DataRow dtrParticipant in dtsParticipant.Tables["WFACTIVITY_ASSIGN_TYPE"].Rows)
            {
                strIdRel = DataAccess.GetStringFieldValue(dtrParticipant, "ID_ASSIGN_TYPE");
                pageController.Write("if (isInArray('" + strIdRel + "',arrAuto)) {");
                // For PUSH_AUTO_HUMAN the label is chosen in the browser from the selected
                // participant's type attribute: HUMAN gets the single label, anything else the
                // multi-instance label. Subflows have no participant select, so they always get
                // the multi-instance label.
                if (strIdRel == "PUSH_AUTO_HUMAN")
                {
                    if (strActType != "SUBFLOW")
                    {
                        pageController.Write(@"  var partType = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].getAttributeNode('type').value;");
                        pageController.Write(@"  document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option(partType == 'HUMAN' ? '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN")) + "' : '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN_MULTI_INST")) + "','" + strIdRel + "',false," + (strIdRel == strIdAssignType ? "true" : "false") + ");");
                    }
                    else
                    {
                        pageController.Write("  document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN_MULTI_INST")) + "','" + strIdRel + "',false," + (strIdRel == strIdAssignType ? "true" : "false") + ");");
                    }
                }
                else
                {
                    pageController.Write("  document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignType" + strIdRel)) + "','" + strIdRel + "',false," + (strIdRel == strIdAssignType ? "true" : "false") + ");");
                }
                pageController.Write("}");
            }

            // The manual section mirrors the automatic one: a grey header when there is more than
            // one type and at least one manual type, then a second pass over the same rows that
            // checks arrManual.
            pageController.Write("	if (nbAssign>1 && nbAssignManual>=1) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('','',false,false);");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('" + pageController.GetLabel("ProcessWorkflowFormLabelManual") + "','',false,false);");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length-1].style.backgroundColor='lightgrey';");
            pageController.Write("	}");

            foreach (DataRow dtrParticipant in dtsParticipant.Tables["WFACTIVITY_ASSIGN_TYPE"].Rows)
            {
                strIdRel = DataAccess.GetStringFieldValue(dtrParticipant, "ID_ASSIGN_TYPE");
                pageController.Write("if (isInArray('" + strIdRel + "',arrManual)) {");
                pageController.Write("	document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length]=new Option('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignType" + strIdRel)) + "','" + strIdRel + "',false," + (strIdRel == strIdAssignType ? "true" : "false") + ");");
                pageController.Write("}");
            }
            // The table is disposed only after both loops have used it.
            dtsParticipant.Dispose();

            // For activities other than subflows the assignment select is disabled while no
            // participant is chosen. The select-one test skips this for system activities, whose
            // ID_PARTICIPANT is a hidden input.
            if (strActType != "SUBFLOW")
            {
                pageController.Write(@"	if (document.getElementById('FORM_SAVE').ID_PARTICIPANT.type=='select-one') {");
                pageController.Write(@"		if (document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].value=='') {");
                pageController.Write(@"			document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.disabled=true;");
                pageController.Write(@"		} else {");
                pageController.Write(@"			document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.disabled=" + (readOnlyFormData ? "true" : "false") + ";");
                pageController.Write("		}");
                pageController.Write("	}");
            }
            pageController.Write("}");
            // fillActionAssignAs lists other activities of the process as choices for
            // SAME_AS-style assignments. When an idParticipant is passed, only activities with
            // that participant are added. The stored choice is preselected through intSelected.
            pageController.Write("function fillActionAssignAs(idParticipant) {");
            pageController.Write("	var l = document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options.length;");
            pageController.Write("	var intSelected = 0;");
            pageController.Write("	for (var i=0; i<l; i++) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options[0]=null;");
            pageController.Write("	}");
            pageController.Write("	document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options[0]=new Option('" + pageController.GetLabel("ProcessWorkflowFormSelect") + "','',false,false);");

            objCriteria = new FilterCriteriaCollection();
            objCriteria.Add(new FilterCriteria("ID_PROCESS", intIdProcess, ComparisonOperators.Equal));
            // Excludes this activity, ROUTE activities and activities without a participant. In
            // add mode the id is -1, so no activity is excluded by the first filter.
            objCriteria.Add(new FilterCriteria("ID_ACTIVITY", intIdActivity, ComparisonOperators.NotEqual));
            objCriteria.Add(new FilterCriteria("ID_ACTIVITY_TYPE", "ROUTE", ComparisonOperators.NotEqual));
            objCriteria.Add(new FilterCriteria("ID_PARTICIPANT", ComparisonOperators.IsNotNull));
            // Sorting by NAME ascending fixes the option order the user sees.
            KeyedList olSorting = new KeyedList { { "NAME", "ASC" } };
            try
            {
                dtsParticipant = objWorkflow.GetProcessWorkflow(0, 0, new[] { "ID_ACTIVITY", "NAME", "ID_PARTICIPANT" }, olSorting, objCriteria, false);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            foreach (DataRow dtrParticipant in dtsParticipant.Tables["WFACTIVITY"].Rows)
            {
                int intId = DataAccess.GetInt32FieldValue(dtrParticipant, "ID_ACTIVITY", -1);
                int intIdPart = DataAccess.GetInt32FieldValue(dtrParticipant, "ID_PARTICIPANT", -1);
                string strActivityName = DataAccess.GetStringFieldValue(dtrParticipant, "NAME", string.Empty);
                // Each stored activity becomes a client-side check. The participant ids are
                // written as bare numbers and compared with loose equality against the string
                // passed in from the select.
                pageController.Write("	if (typeof(idParticipant)== 'undefined' ||((typeof(idParticipant)!= 'undefined') && (idParticipant==" + intIdPart.ToString() + "))) {");
                pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options[document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options.length]=new Option('" + Encoder.JavaScriptEncode(strActivityName, false) + "','" + intId.ToString() + "');");
                pageController.Write("	}");
                if (intId == intIdActAssignAs)
                {
                    pageController.Write("	intSelected = document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.options.length-1;");
                }
            }
            dtsParticipant.Dispose();
            pageController.Write("	document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.selectedIndex = intSelected;");
            pageController.Write("}");
            // assignRules decides which automatic and manual assignment types are offered. If the
            // participant select holds a different non-empty value, the role and type are taken
            // from that option's attributes. Subflows get a fixed automatic list, routes and
            // system applications get only PUSH_AUTO_SYSTEM, and other activities get lists based
            // on the participant.
            pageController.Write("function assignRules(activityType,appType,partId,partRole,partType) {");
            pageController.Write("	var tabAssignAuto = new Array();");
            pageController.Write("	var tabAssignManual = new Array();");
            pageController.Write("	var selectedParticipantId;");
            pageController.Write("	if (activityType != 'SUBFLOW' && document.getElementById('FORM_SAVE').ID_PARTICIPANT.value != '') {");
            pageController.Write(@"	    selectedParticipantId = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].value;");
            pageController.Write("	}");
            pageController.Write("	if (selectedParticipantId != partId && selectedParticipantId != null && selectedParticipantId != '') {");
            pageController.Write("		partId = selectedParticipantId;");
            pageController.Write(@"	    partRole = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].getAttributeNode('role').value;");
            pageController.Write(@"	    partType = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].getAttributeNode('type').value;");
            pageController.Write("	}");
            // The subflow test is fixed on the server as a literal true or false, so this branch
            // depends on the stored activity type, not on the activityType argument.
            pageController.Write("	if (" + (strActType == "SUBFLOW" ? "true" : "false") + ") {");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_REQUESTER';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_INITIATOR';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='SAME_AS';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_HUMAN';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='SAME_AS_MANAGER';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_REQUESTER_MANAGER';");
            pageController.Write("		tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_INITIATOR_MANAGER';");
            pageController.Write("		fillAssignType(tabAssignAuto,tabAssignManual,true);");
            // System-run activities get a single automatic type and no prompt option. With one
            // type in total, fillAssignType adds no header, and that type is the only option.
            pageController.Write("	} else if ((activityType=='ROUTE')||((activityType=='APPLICATION')&&(appType=='WEBPROC'||appType=='WEBPROCASYNC'||appType=='WEBSERVICE'||appType=='WCFSERVICE'||appType=='ASSEMBLY'))) {");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_SYSTEM';");
            pageController.Write("			fillAssignType(tabAssignAuto,tabAssignManual,false);");
            pageController.Write("	} else {");
            // The incoming participant is written as a literal, or as '' when none. For example,
            // with incoming participant 7 and partId '7', loose equality matches and
            // PUSH_AUTO_INITIATOR is offered first.
            pageController.Write("		if (partId==" + (intIdParticipantIncoming <= 0 ? "''" : intIdParticipantIncoming.ToString()) + ") {");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_INITIATOR';");
            pageController.Write("		}");
            // A HUMAN participant gets only the automatic list and no prompt. It holds at most
            // PUSH_AUTO_INITIATOR and PUSH_AUTO_HUMAN.
            pageController.Write("		if (partType=='HUMAN') {");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_HUMAN';");
            pageController.Write("			fillAssignType(tabAssignAuto,tabAssignManual,false);");
            pageController.Write("		} else if (partRole=='REQUESTER') {");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='SAME_AS_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_REQUESTER_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_INITIATOR_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_REQUESTER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_HUMAN';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='SAME_AS';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYINITIATOR';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYACTION_ASSIGNEE';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PULL';");
            // Inside the REQUESTER branch the coordinator-only manual type is added when the
            // participant type is COORDINATOR.
            pageController.Write("			if (partType=='COORDINATOR') {");
            pageController.Write("				tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYCOORD';");
            pageController.Write("			}");
            pageController.Write("			fillAssignType(tabAssignAuto,tabAssignManual,true);");
            pageController.Write("		} else if (partRole=='ACTOR' || partRole=='SUPERVISOR') {");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='SAME_AS_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_REQUESTER_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_INITIATOR_MANAGER';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='PUSH_AUTO_HUMAN';");
            pageController.Write("			tabAssignAuto[tabAssignAuto.length]='SAME_AS';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYINITIATOR';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYACTION_ASSIGNEE';");
            pageController.Write("			tabAssignManual[tabAssignManual.length]='PULL';");
            pageController.Write("			if (partType=='COORDINATOR') {");
            pageController.Write("				tabAssignManual[tabAssignManual.length]='PUSH_MANUAL_BYCOORD';");
            pageController.Write("				fillAssignType(tabAssignAuto,tabAssignManual,true);");
            pageController.Write("			}");
            pageController.Write("			fillAssignType(tabAssignAuto,tabAssignManual,true);");
            // A participant with no recognised type or role still gets a prompt, plus
            // PUSH_AUTO_INITIATOR when it matches the incoming participant.
            pageController.Write("		} else {");
            pageController.Write("			fillAssignType(tabAssignAuto,tabAssignManual,true);");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("}");
            // isInArray returns false for an undefined or empty array and otherwise checks with
            // loose equality. assignment type strings are compared this way inside fillAssignType.
            pageController.Write("function isInArray(val,arr) {");
            pageController.Write("	var blnRet;");
            pageController.Write("	blnRet = false;");
            pageController.Write("	if (typeof(arr)!='undefined') {");
            pageController.Write("		if (arr.length==0) {");
            pageController.Write("			blnRet = false;");
            pageController.Write("		} else {");
            pageController.Write("			for (var i=0;i<arr.length;i++) {");
            pageController.Write("				if (arr[i]==val) {");
            pageController.Write("					blnRet = true;");
            pageController.Write("				}");
            pageController.Write("			}");
            pageController.Write("		}");
            pageController.Write("	} else {");
            pageController.Write("		blnRet = false;");
            pageController.Write("	}");
            pageController.Write("	return blnRet;");
            pageController.Write("}");
            // Returns the position of the option whose value equals id, or 0 when it is absent.
            // That selects the first option, which is the prompt whenever one was added.
            pageController.Write("function getAssignIndex(id) {");
            pageController.Write("	for (var i=0;i<document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options.length;i++) {");
            pageController.Write("		if (id==document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[i].value) {");
            pageController.Write("			return i;");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("	return 0;");
            pageController.Write("}");
            pageController.Write("function activeLimitUnit() {");
            // The literal is false for ROUTE and for system applications (& binds tighter than ||,
            // so it reads ROUTE or APPLICATION-and-web). For those the unit stays enabled even
            // when the overdue field is empty; for other activities an empty field disables and
            // resets it.
            pageController.Write("	if (document.getElementById('FORM_SAVE').OVERDUE_DURATION.value=='' && " + (strActType == "ROUTE" || strActType == "APPLICATION" & blnWebProc ? "false" : "true") + ") {");
            pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.selectedIndex=3;");
            pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.disabled=true;");
            pageController.Write("	} else {");
            pageController.Write("		document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.disabled=false;");
            pageController.Write("	}");
            pageController.Write("}");
            // assignChange reacts to a new assignment type. It enables the user-retrieval data
            // select only for suitable assignment and participant combinations, shows the
            // secondary activity select for SAME_AS-style types, and then reapplies the current
            // lead-time mode.
            pageController.Write("function assignChange() {");
            pageController.Write("	var assignType = document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.selectedIndex].value;");
            pageController.Write("	if (typeof(document.getElementById('FORM_SAVE').ID_PARTICIPANT)!='undefined' && document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].value != '')");
            // Because var is function-scoped, partType is simply undefined when no participant is
            // chosen, and every comparison with it below then fails.
            pageController.Write("\t\tvar partType = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex].getAttributeNode('type').value;");
            // The data select is enabled when the assignment is PUSH_AUTO_HUMAN with a non-human
            // participant or is a manual or pull type, and the participant is a ROLE or
            // COORDINATOR or the activity is a subflow. Otherwise it is disabled and reset.
            pageController.Write("	if (((assignType=='PUSH_AUTO_HUMAN' && partType!='HUMAN') || assignType=='PULL' || assignType=='PUSH_MANUAL_BYACTION_ASSIGNEE' || assignType=='PUSH_MANUAL_BYCOORD' || assignType=='PUSH_MANUAL_BYINITIATOR') && (partType=='ROLE' || partType=='COORDINATOR' || " + (strActType == "SUBFLOW" ? "true" : "false") + ")) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_ASSIGN.disabled=false;");
            pageController.Write("	} else {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_ASSIGN.disabled=true;");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_RELDATA_ASSIGN.selectedIndex=0;");
            pageController.Write("	}");
            // Types containing SAME_AS, and PUSH_MANUAL_BYACTION_ASSIGNEE, narrow the assignment
            // select from 376px to 202px to make room for the activity select beside it.
            pageController.Write("	if (assignType.indexOf('SAME_AS')!=-1||assignType.indexOf('PUSH_MANUAL_BYACTION_ASSIGNEE')!=-1) {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.style.width='202px';");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.style.display='';");
            // Plain SAME_AS filters the activity list by the current participant except in
            // subflows. The other types list all candidate activities.
            pageController.Write("		if (assignType=='SAME_AS' && " + (strActType == "SUBFLOW" ? "false" : "true") + ") {");
            pageController.Write("			fillActionAssignAs(document.getElementById('FORM_SAVE').ID_PARTICIPANT.value);");
            pageController.Write("		} else {");
            pageController.Write("			fillActionAssignAs();");
            pageController.Write("		}");
            pageController.Write("	} else {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.style.width='376px';");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.selectedIndex=0;");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.style.display='none';");
            pageController.Write("	}");
            pageController.Write("	switchBetweenDelayMode(leadTimeMode);");
            pageController.Write("}");
            // init applies the stored state on the client. It builds the assignment options,
            // selects the stored type, shows and fills the activity select when needed, sets the
            // overdue unit and lead-time mode, disables canvas operations, and records the
            // activity name.
            pageController.Write("function init() {");
            // Empty values stand in for missing participant data: an id of 0 or less becomes '',
            // and null role or type become ''. The application type is written as it is.
            pageController.Write("	assignRules('" + Encoder.JavaScriptEncode(strActType, false) + "','" + strIdAppType + "','" + (intIdParticipant <= 0 ? string.Empty : intIdParticipant.ToString()) + "','" + (strIdRoleType ?? string.Empty) + "','" + (strIdPartType ?? string.Empty) + "');");
            pageController.Write("	document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.selectedIndex=getAssignIndex('" + strIdAssignType + "');");
            // Whether the activity select should appear is decided on the server. For example,
            // stored SAME_AS_MANAGER contains SAME_AS and gives true; an empty assignment gives
            // false.
            pageController.Write("	if (" + (strIdAssignType == String.Empty ? "false" : (strIdAssignType.IndexOf("SAME_AS", StringComparison.Ordinal) >= 0 || strIdAssignType.IndexOf("PUSH_MANUAL_BYACTION_ASSIGNEE", StringComparison.Ordinal) >= 0 ? "true" : "false")) + ") {");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.style.width='202px';");
            pageController.Write("		document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.style.display='';");
            pageController.Write("		if ('" + strIdAssignType + "'=='SAME_AS'&&" + (strActType == "SUBFLOW" ? "false" : "true") + ") {");
            pageController.Write("			fillActionAssignAs(document.getElementById('FORM_SAVE').ID_PARTICIPANT.value);");
            pageController.Write("		} else {");
            pageController.Write("			fillActionAssignAs();");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("	activeLimitUnit();");
            // Passing the server mode rather than leadTimeMode gives the same value at load time.
            // It resets the enabled state of the lead-time inputs from the mode, overriding their
            // initial disabled attributes.
            pageController.Write("	switchBetweenDelayMode('" + strTypeDelayAssignment + "');");
            pageController.Write("	if (win_wfd != null){");
            pageController.Write("	  if (typeof(win_wfd.wfCanvasFlashCursorInVisible) != 'undefined') {");
            pageController.Write("      win_wfd.userCanDoOperation('false');");
            pageController.Write("	  }");
            pageController.Write("	}");
            pageController.Write("	strActivityname='" + Encoder.JavaScriptEncode(strName, false) + "';");
            pageController.Write("}");
            // verif validates FORM_SAVE. When the application select differs from the loaded
            // application, it shows a confirmation and returns false. The accept callback submits
            // FORM_SAVE itself, with DUPLICATE_REQUEST and CLOSE set from the button flags, and
            // then clears both flags.
            pageController.Write("function verif() {");
            pageController.Write("  if (typeof(document.getElementById('FORM_SAVE').ID_APPLICATION)!='undefined') {");
            pageController.Write("  	if (document.getElementById('FORM_SAVE').ID_APPLICATION.value!='" + intIdApp.ToString() + "') {");
            pageController.Write("          $.confirm(");
            pageController.Write("              \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmApplicationChange")).Replace(@"\u005c\u006e", @"\n") + "\" , ");
            pageController.Write("              \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
            pageController.Write("              function(){ ");
            pageController.Write("                  if(duplicateBtnClicked){ ");
            pageController.Write("                      document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='Y'; ");
            pageController.Write("                      document.getElementById('FORM_SAVE').submit(); ");
            pageController.Write("                  }");
            pageController.Write("                  else { ");
            pageController.Write("                      if(closeBtnClicked){ ");
            pageController.Write("                          document.getElementById('FORM_SAVE').CLOSE.value='Y';    ");
            pageController.Write("                      }");
            pageController.Write("                      document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='N'; ");
            pageController.Write("                      document.getElementById('FORM_SAVE').submit(); ");
            pageController.Write("                  }");
            pageController.Write("                  closeBtnClicked=false;");
            pageController.Write("                  duplicateBtnClicked=false;");
            pageController.Write("              },");
            pageController.Write("              function(){ }");
            pageController.Write("          );");
            pageController.Write("          return false;");
            pageController.Write("  	}");
            pageController.Write("  }");
            // If LIMIT is enabled and still shows the placeholder label, it is emptied before the
            // integer check below.
            pageController.Write("  if (!document.getElementById('FORM_SAVE').LIMIT.disabled && document.getElementById('FORM_SAVE').LIMIT.value=='" + pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") + "') {");
            pageController.Write("	    document.getElementById('FORM_SAVE').LIMIT.value='';");
            pageController.Write("  }");
            pageController.Write("  if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertName")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertNameSpace")) + "\" ,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
            pageController.Write("      return false;");
            // DEBUT and FIN are rejected as activity names.
            pageController.Write("  if((document.getElementById('FORM_SAVE').NAME.value=='DEBUT')||(document.getElementById('FORM_SAVE').NAME.value=='FIN')){");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertNameReserved")) + "\", ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	    );");
            pageController.Write("    document.getElementById('FORM_SAVE').NAME.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            pageController.Write("  if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertDescription")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertDescriptionSpace")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
            pageController.Write("    return false;");
            // The version check runs only when the field exists, which happens only for subflows,
            // and only when it is not blank.
            pageController.Write("  if (document.getElementById('FORM_SAVE').SUBPROCESS_VERSION != undefined) {");
            pageController.Write("    if (document.getElementById('FORM_SAVE').SUBPROCESS_VERSION.value != '') {");
            pageController.Write("      if (!jsCheckInteger(document.getElementById('FORM_SAVE').SUBPROCESS_VERSION.value) || !isInteger(document.getElementById('FORM_SAVE').SUBPROCESS_VERSION.value)) {");
            pageController.Write("        alert( ");
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertSubProcessVersion")) + "\", ");
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	      );");
            pageController.Write("        document.getElementById('FORM_SAVE').SUBPROCESS_VERSION.focus();");
            pageController.Write("        return false;");
            pageController.Write("      };");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("  if ((!document.getElementById('FORM_SAVE').DELAY_MODE.value!=-1)) {");
            pageController.Write("    if(!document.getElementById('FORM_SAVE').LIMIT.disabled) {");
            pageController.Write("      if(!jsCheckInteger(document.getElementById('FORM_SAVE').LIMIT.value) || !isInteger(document.getElementById('FORM_SAVE').LIMIT.value)){");
            pageController.Write("        alert( ");
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertLeadTime")) + "\", ");
            pageController.Write("            \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	      );");
            pageController.Write("        document.getElementById('FORM_SAVE').LIMIT.focus();");
            pageController.Write("        return false;");
            pageController.Write("      };");
            pageController.Write("    }");
            pageController.Write("  }");
            // The overdue value is optional, but when given it must pass isInteger.
            pageController.Write("  if(document.getElementById('FORM_SAVE').OVERDUE_DURATION.value!='' && !isInteger(document.getElementById('FORM_SAVE').OVERDUE_DURATION.value))");
            pageController.Write("  {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertCancelTime")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	  );");
            pageController.Write("    document.getElementById('FORM_SAVE').OVERDUE_DURATION.focus();");
            pageController.Write("    return false;");
            pageController.Write("  }");
            // The required-target check depends on the activity type. Non-subflows need a
            // participant unless the select is disabled, as it is for system activities. Subflows
            // need a subprocess.
            if (strActType != "SUBFLOW")
            {
                pageController.Write("  if ((!document.getElementById('FORM_SAVE').ID_PARTICIPANT.disabled) && (document.getElementById('FORM_SAVE').ID_PARTICIPANT.value=='')) {");
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertParticipant")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("	  );");
                pageController.Write("    document.getElementById('FORM_SAVE').ID_PARTICIPANT.focus();");
                pageController.Write("    return false;");
                pageController.Write("  };");
            }
            else
            {
                pageController.Write("  if ((!document.getElementById('FORM_SAVE').SUBPROCESS.disabled) && (document.getElementById('FORM_SAVE').SUBPROCESS.value=='')) {");
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertProcess")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("	  );");
                pageController.Write("    document.getElementById('FORM_SAVE').SUBPROCESS.focus();");
                pageController.Write("    return false;");
                pageController.Write("  };");
            }
            // An enabled but unset assignment is rejected. The message names the subflow requester
            // for subflows and the assignment otherwise.
            pageController.Write("  if ((!document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.disabled) && (document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.value=='')) {");
            if (strActType != "SUBFLOW")
            {
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertAffectation")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("	  );");
            }
            else
            {
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertSubflowRequester")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("	  );");
            }
            pageController.Write("    document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            // The activity select is required only while it is visible, that is, for SAME_AS-style
            // assignments.
            pageController.Write("  if ((!document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.disabled) && (document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.value=='') && (document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.style.display=='')) {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertAction")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	  );");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_ACTIVITY_ASSIGN_AS.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            // Each unit check applies only while its select is enabled and its value is set. The
            // overdue unit is required whenever an overdue value exists.
            pageController.Write("  if ((!document.getElementById('ID_DURATION_UNIT_TEXT').disabled) && (document.getElementById('ID_DURATION_UNIT_TEXT').value=='') && document.getElementById('FORM_SAVE').LIMIT.value!='') {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertLeadTimeUnit")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	  );");
            pageController.Write("    document.getElementById('ID_DURATION_UNIT_TEXT').focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            pageController.Write("  if ((!document.getElementById('ID_DURATION_UNIT_RELDATA').disabled) && (document.getElementById('ID_DURATION_UNIT_RELDATA').value=='') && document.getElementById('FORM_SAVE').ID_RELDATA_LIMIT.value!='') {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertLeadTimeUnitDelay")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	  );");
            pageController.Write("    document.getElementById('ID_DURATION_UNIT_RELDATA').focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");
            pageController.Write("  if ((document.getElementById('FORM_SAVE').OVERDUE_DURATION.value!='') && (document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.value=='')) {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertLeadTimeUnit")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("	  );");
            pageController.Write("    document.getElementById('FORM_SAVE').OVERDUE_DURATION_UNIT.focus();");
            pageController.Write("    return false;");
            pageController.Write("  };");


            // For subflows, PUSH_AUTO_HUMAN needs a related-data item to retrieve users from.
            if (strActType == "SUBFLOW")
            {
                pageController.Write("  var assignType = document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.options[document.getElementById('FORM_SAVE').ID_ASSIGN_TYPE.selectedIndex].value;");
                pageController.Write("  if ((assignType=='PUSH_AUTO_HUMAN')&&(document.getElementById('FORM_SAVE').ID_RELDATA_ASSIGN.value=='')) {");
                pageController.Write("    alert( ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAlertUserRetrieve")) + "\", ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
                pageController.Write("	  );");
                pageController.Write("    document.getElementById('FORM_SAVE').ID_RELDATA_ASSIGN.focus();");
                pageController.Write("    return false;");
                pageController.Write("  }");
            }
            // Reaching this point marks the click as validated. updateWfCanvasFlash reads
            // strClickButton when reporting a new activity to the canvas.
            pageController.Write("strClickButton='true';");
            pageController.Write("  return true;");
            pageController.Write("}");
            pageController.Write("</script>");


            // The header is written after the script, so the functions above are already defined
            // when the header's markup loads.
            ShowFormHeader(pageController, strAction);

            // FORM_HELP targets the WinHelp window and carries the editor query, the maximum help
            // size and a title. CONTENT stays empty until editHelpContent copies the current text
            // into it.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_HELP\" action=\"" + pageController.ScriptPath + "\" target=\"WinHelp\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_HELPER_TEXT_EDITOR");
            pageController.RegisterHiddenField("LIMIT", pageController.AdministrationMaxHelpTextSize);
            pageController.RegisterHiddenField("CONTENT", string.Empty);
            pageController.RegisterHiddenField("IS_DIALOG", "N");
            pageController.RegisterHiddenField("CR", "Y");
            pageController.RegisterHiddenField("TITLE", pageController.GetLabel("ProcessWorkflowFormHelpTitle"));
            pageController.Write("</form>");

            // FORM_SAVE runs verif on submit. The submit buttons also call verif in their click
            // handlers, so on those paths it runs twice.
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return verif();\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_SAVE");
            pageController.RegisterHiddenField("ID_PROCESS", intIdProcess);
            pageController.RegisterHiddenField("ID_ACTIVITY", intIdActivity);
            pageController.RegisterHiddenField("ID_ACTIVITY_TYPE", strActType);
            // These request flags start empty, and the script fills them just before submitting.
            // DEL_REQUEST=Y asks for deletion, CLOSE=Y for closing after the save, and
            // DUPLICATE_REQUEST=Y for a copy.
            pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
            pageController.RegisterHiddenField("REFRESH_REQUEST", string.Empty);
            pageController.RegisterHiddenField("CLOSE", string.Empty);
            pageController.RegisterHiddenField("DUPLICATE_REQUEST", string.Empty);
            pageController.RegisterHiddenField("ID_EXEC_TYPE", strIdExecType);
            pageController.RegisterHiddenField("TAB_DISPLAY", string.Empty);
            // The raw WINDOW_OPENER value is sent back, not the boolean, so the next render again
            // sees CANVAS_FLASH when the form was opened from the canvas.
            pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
            pageController.RegisterHiddenField("VIEW", strView);

            //body
            pageController.Write("<div class=\"DivContentBodyWrapper\">");
            pageController.Write("<div class=\"DivContentBody\">");
            pageController.Write("<table id=\"ContentBody\" class=\"ContentBody\" style=\"margin-bottom:25px\" cellpadding=\"0\" cellspacing=\"0\">");
            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\">", false);
            // For applications the label is built from the application type's label. For example,
            // type WEBAPP uses the label ApplicationTypeWEBAPP.
            pageController.Write(strActType == "APPLICATION" ? pageController.GetLabel("ProcessWorkflowFormEditLabelApplication", pageController.GetLabel("ApplicationType" + strIdAppType)) : pageController.GetLabel("ProcessWorkflowFormEditLabelActionType"));
            pageController.Write("</span></td>");
            pageController.Write("<td class=\"CellValue\" nowrap>", false);
            if (strActType == "APPLICATION")
            {
                // The application list holds only active applications of the same type, with the
                // loaded application selected. verif compares this select with the loaded
                // application id to detect a change.
                pageController.Write("<select class=\"Select\" name=\"ID_APPLICATION\" " + (readOnlyFormData ? "disabled" : "onchange=\"blnDataChange=true;\"") + ">", false);
                try
                {
                    objCriteria = new FilterCriteriaCollection();
                    objCriteria.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal));
                    objCriteria.Add(new FilterCriteria("ID_APP_TYPE", strIdAppType, ComparisonOperators.Equal));
                    dtsApplication = objWorkflow.GetApplications(new[] { "NAME", "ID_APPLICATION", "DEFAULTAPP" }, objCriteria);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    dtsApplication?.Dispose();
                    return;
                }
                pageController.BuildSelectOptions(dtsApplication.Tables["WFAPPLICATION"], "ID_APPLICATION", "NAME", intIdApp);
                pageController.Write("</select>");
            }
            else
            {
                // Other activity types show a fixed label built from the type. For example,
                // SUBFLOW with SYNCHR uses ProcessWorkflowFormAddLabelSUBFLOWEmbedded, any other
                // execution type the Independant key, and MANUAL uses
                // ProcessWorkflowFormAddLabelMANUAL.
                pageController.Write(pageController.GetLabel("ProcessWorkflowFormAddLabel" + strActType + (strActType == "SUBFLOW" ? strIdExecType == "SYNCHR" ? "Embedded" : "Independant" : string.Empty)));
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelName") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            pageController.Write("<input class=\"InputText InputTextWidthCustom\" type=\"text\" name=\"NAME\" maxlength=\"" + pageController.AdministrationTruncateValue + "\" value=\"" + pageController.Server.HtmlEncode(strName) + "\" " + (readOnlyFormData ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelDescription") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            pageController.Write("<input class=\"InputText InputTextWidthCustom\" type=\"text\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + pageController.Server.HtmlEncode(strDescription) + "\" " + (readOnlyFormData ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel(strActType != "SUBFLOW" ? "ProcessWorkflowFormEditLabelParticipant" : "ProcessWorkflowFormEditLabelProcess") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            if (strActType != "SUBFLOW")
            {
                // Routes and system applications show SYSTEM with a disabled hidden
                // ID_PARTICIPANT. Disabled inputs are not posted, and verif skips the participant
                // check for a disabled field.
                if (strActType == "ROUTE" || strActType == "APPLICATION" & blnWebProc)
                {
                    pageController.Write("<span class=\"CellValue\">SYSTEM</span>", false);
                    pageController.Write("<input disabled type=hidden name=ID_PARTICIPANT value=''/>", false);
                }
                else
                {
                    // Changing the participant rebuilds the assignment types: an empty choice
                    // leaves only the prompt, any other choice calls assignRules with the option's
                    // role and type. assignChange then updates the dependent fields.
                    pageController.Write("<select class=\"Select\" name=\"ID_PARTICIPANT\" " + (readOnlyFormData ? "disabled" : "onchange=\"if(this.options[this.selectedIndex].value==''){fillAssignType(new Array(),new Array(),true)}else{assignRules('" + Encoder.JavaScriptEncode(strActType, false) + "','" + strIdAppType + "',this.options[this.selectedIndex].value,this.options[this.selectedIndex].getAttributeNode('role').value,this.options[this.selectedIndex].getAttributeNode('type').value)};assignChange(); blnDataChange=true;\"") + ">", false);
                    pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>", false);
                    try
                    {
                        dtsParticipant = objWorkflow.GetProcessParticipants(intIdProcess);
                    }
                    catch (Exception ex)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                        dtsParticipant?.Dispose();
                        return;
                    }
                    // When editing on behalf of a named participant, the id is resolved from that
                    // name and replaces the stored participant, so the named one is preselected.
                    if (!string.IsNullOrEmpty(strParticipantName) && strAction == "EDIT")
                    {
                        intIdParticipant = objWorkflow.GetProcessParticipantIdentifier(intIdProcess, strParticipantName);
                    }
                    foreach (DataRow dtrParticipant in dtsParticipant.Tables["WFPARTICIPANT"].Rows)
                    {
                        // Every option carries type and role attributes. assignRules, assignChange
                        // and the PUSH_AUTO_HUMAN label logic read them from the selected option.
                        pageController.Write("<option type=\"" + DataAccess.GetStringFieldValue(dtrParticipant, "ID_PARTICIPANT_TYPE") + "\"", true);
                        pageController.Write(" role=\"" + DataAccess.GetStringFieldValue(dtrParticipant, "ID_PARTICIPANT_ROLE") + "\"", true);
                        pageController.Write(" value=\"" + DataAccess.GetInt32FieldValue(dtrParticipant, "PROCESS_PARTICIPANT", -1) + "\"", true);
                        // Add mode preselects by participant name, edit mode by participant id, so
                        // a new activity opened for a participant starts with it selected.
                        if (strAction == "ADDINFO")
                        {
                            if (DataAccess.GetStringFieldValue(dtrParticipant, "NAME", string.Empty) == strParticipantName)
                            {
                                pageController.Write(" selected", true);
                            }
                        }
                        else if (DataAccess.GetInt32FieldValue(dtrParticipant, "PROCESS_PARTICIPANT", -1) == intIdParticipant)
                        {
                            pageController.Write(" selected", true);
                        }
                        pageController.Write(">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dtrParticipant, "NAME")) + "</option>");
                    }
                    pageController.Write("</select>", false);
                }
            }
            else
            {
                // Picking another subprocess switches the version mode back to automatic and
                // clears the version number.
                pageController.Write("<select class=\"Select\" name=\"SUBPROCESS\" " + (readOnlyFormData ? "disabled" : "onchange=\"blnDataChange=true;$('#SUBPROCESS_VERSION_MODE_AUTO').prop('checked', true);$('#SUBPROCESS_VERSION').val('');\"") + ">", false);
                pageController.Write("<option value=''>" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>", false);
                var subProcessesList = objWorkflow.GetSubProcesses();
                pageController.BuildSelectOptions(subProcessesList.Tables["WFPROCESS"], "NAME", "NAME", strSubProcess);
                pageController.Write("</select>", false);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // Subprocess version display
            if (strActType == "SUBFLOW")
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSubProcessVersion") + "</span></td>");
                pageController.Write("<td class=\"CellValue\">", false);
                // Automatic mode is checked when no version is stored (-1). The number input is
                // disabled in that case and in a read-only form, and is enabled again by the
                // numbered radio.
                pageController.Write($@"<input class=""RadioButton"" type=""Radio"" id=""SUBPROCESS_VERSION_MODE_AUTO"" name=""SUBPROCESS_VERSION_MODE"" title=""{pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFormEditLabelSubProcessVersionModeAutoTooltip"))}"" onchange=""blnDataChange=true;$('#SUBPROCESS_VERSION').prop('disabled', true);"" {(intSubProcessVersion == -1 ? "checked " : string.Empty)}{(readOnlyFormData ? "disabled " : string.Empty)}/>", false);
                pageController.Write(@"<span class=""Label"" title=""" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFormEditLabelSubProcessVersionModeAutoTooltip")) + @""">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSubProcessVersionModeAuto") + "</span>&nbsp;");
                pageController.Write($@"<input class=""RadioButton"" type=""Radio"" id=""SUBPROCESS_VERSION_MODE_NUMBER"" name=""SUBPROCESS_VERSION_MODE"" onchange=""blnDataChange=true;$('#SUBPROCESS_VERSION').prop('disabled', false);"" {(intSubProcessVersion != -1 ? "checked " : string.Empty)}{(readOnlyFormData ? "disabled " : string.Empty)}/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSubProcessVersionModeNumber") + "</span>&nbsp;");
                pageController.Write($@"<input class=""InputText MediumInput"" type=""text"" style=""width: 50px"" id=""SUBPROCESS_VERSION"" name=""SUBPROCESS_VERSION"" maxlength=""3"" value=""{(intSubProcessVersion != -1 ? intSubProcessVersion.ToString() : string.Empty)}"" {(intSubProcessVersion == -1 | readOnlyFormData ? "disabled " : string.Empty)}/>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">");
            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel(strActType != "SUBFLOW" ? "ProcessWorkflowFormEditLabelAssignment" : "ProcessWorkflowFormEditLabelSubflowRequester") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // All stored assignment types are written here as a plain list. On the client, init
            // calls assignRules, and fillAssignType then replaces these options with the allowed
            // ones.
            pageController.Write("<select class=\"Select\" name=\"ID_ASSIGN_TYPE\" " + (readOnlyFormData ? "disabled" : "onchange=\"assignChange(); blnDataChange=true;\"") + ">", false);
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>", false);
            try
            {
                dtsParticipant = objWorkflow.GetActivityAssignTypes();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            foreach (DataRow dtrParticipant in dtsParticipant.Tables["WFACTIVITY_ASSIGN_TYPE"].Rows)
            {
                strIdRel = DataAccess.GetStringFieldValue(dtrParticipant, "ID_ASSIGN_TYPE");
                pageController.Write("<option value=\"" + strIdRel + "\"", true);
                if (strIdRel == strIdAssignType)
                {
                    pageController.Write(" selected", true);
                }
                pageController.Write(">" + pageController.GetLabel("AssignType" + strIdRel) + "</option>");
            }
            pageController.Write("</select>", false);
            // The secondary activity select starts hidden and empty; fillActionAssignAs fills it.
            // It is disabled by the process flag, not by readOnlyFormData.
            pageController.Write("<select class=\"Select\" name=\"ID_ACTIVITY_ASSIGN_AS\" style=\"width:170px; margin-left:4px;display:none;\" " + (blnReadOnly ? "disabled" : "") + ">", false);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelRetrieveUsers") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // Disabled in a read-only form, or when the assignment is neither PUSH_AUTO_HUMAN with
            // a non-human participant nor a manual or pull type, or for system activities. For
            // example, PULL with a ROLE participant on a MANUAL activity leaves it enabled.
            pageController.Write("<select class=\"Select\" name=\"ID_RELDATA_ASSIGN\" " + (readOnlyFormData || (strIdAssignType != "PUSH_AUTO_HUMAN" || strIdPartType.Equals("HUMAN")) && (!strIdAssignType.Equals("PULL") && !strIdAssignType.Equals("PUSH_MANUAL_BYACTION_ASSIGNEE") && !strIdAssignType.Equals("PUSH_MANUAL_BYCOORD") && !strIdAssignType.Equals("PUSH_MANUAL_BYINITIATOR")) || (strActType.Equals("ROUTE") || strActType.Equals("APPLICATION") & blnWebProc) ? "disabled" : "") + " onchange=\"blnDataChange=true;\">", false);
            pageController.Write("<option value=''>" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>", false);
            try
            {
                // Only TEXT process data is offered as a source of users to retrieve.
                dtsProcessData = objWorkflow.GetProcessData(intIdProcess, new[] { "TEXT" });
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                dtsProcessData?.Dispose();
                return;
            }
            pageController.BuildSelectOptions(dtsProcessData.Tables["WFRELDATA"], "ID_RELDATA", "NAME", intIdReldataAssign);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            // Routes get two extra rows: the split flag and the activity that begins the block.
            if (strActType == "ROUTE")
            {
                //add / edit
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSplit") + "</span></td>");
                pageController.Write("<td class=\"CellValue\">", false);
                // An activity that already belongs to a block cannot be marked as a split, and a
                // split route cannot choose a begin-block activity.
                pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"SPLIT\"" + (blnSplit ? " checked " : string.Empty) + (idActivityBlock.HasValue | readOnlyFormData ? " disabled" : string.Empty) + " onchange=\"blnDataChange=true;\"/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditInfoSplit") + "</span>");
                pageController.Write("</td>");
                pageController.Write("</tr>");

                //add / edit
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\">");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelBeginBlockActivity") + "</span></td>");
                pageController.Write("<td class=\"CellValue\" >", false);
                pageController.Write("<select class=\"Select\" name=\"ID_ACTIVITY_BLOCK\" " + (blnSplit | readOnlyFormData ? "disabled" : "onchange=\"blnDataChange=true;\"") + ">", false);
                pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>", false);
                // The manager is given the current block so that the list can contain it and
                // select it.
                pageController.BuildSelectOptions(objWorkflow.GetAvailableBeginBlockActivities(intIdProcess, intIdActivity, idActivityBlock).Tables[0], "ID_ACTIVITY", "NAME", idActivityBlock.HasValue ? idActivityBlock.ToString() : string.Empty);
                pageController.Write("</select>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            //add / edit
            pageController.Write("<tr class=\"Row LeadTimeRow\">");
            pageController.Write("<td class=\"CellLabel\">", false);
            if (blnWebProc)
            {
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelDelayStartTime") + "</span></td>");
            }
            else
            {
                pageController.Write("<span class=\"Label\" >" + pageController.GetLabel(strActType == "ROUTE" ? "ProcessWorkflowFormEditLabelPause" : "ProcessWorkflowFormEditLabelLeadTime") + "</span></td>");
            }
            pageController.Write("<td class=\"CellValue\" >", false);
            // The text radio records the mode in leadTimeMode and switches the inputs. In a
            // read-only form it has no handlers and stays disabled.
            pageController.Write("<input class=\"RadioButton\" type=\"Radio\" name=\"DELAY_MODE\" " + (strTypeDelayAssignment.Equals("TEXT") ? "checked " : "") + (readOnlyFormData ? "disabled" : " onClick=\"javascript:{leadTimeMode='TEXT';switchBetweenDelayMode('TEXT');}\" onchange=\"javascript:{blnDataChange=true;}\"") + ">", false);
            // The server-side disabled state is only the initial one: enabled only for
            // PUSH_AUTO_HUMAN or the three manual by-types with a ROLE participant. The focus and
            // blur handlers swap the placeholder label for an empty value and back.
            pageController.Write("<input class=\"InputText MediumInput\" type=\"text\" name=\"LIMIT\" value=\"" + (intLimit < 0 ? pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") : intLimit.ToString(CultureInfo.InvariantCulture)) + "\" " + (readOnlyFormData || !(strIdAssignType == "PUSH_AUTO_HUMAN") && !(strIdAssignType == "PUSH_MANUAL_BYACTION_ASSIGNEE") && !(strIdAssignType == "PUSH_MANUAL_BYCOORD") && !(strIdAssignType == "PUSH_MANUAL_BYINITIATOR") || !(strIdPartType == "ROLE") ? "disabled" : "") + " onchange=\"blnDataChange=true;\" onfocus=\"javascript:{if(this.value=='" + pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") + "'){this.value=''}}\" onblur=\"javascript:{if(this.value==''){this.value='" + pageController.GetLabel("ProcessWorkflowFormAlertNumericalValue") + "'}}\" />", false);
            pageController.Write(" <select class=\"Select\" id=\"ID_DURATION_UNIT_TEXT\" name=\"ID_DURATION_UNIT\" " + (readOnlyFormData || !(strIdAssignType == "PUSH_AUTO_HUMAN") && !(strIdAssignType == "PUSH_MANUAL_BYACTION_ASSIGNEE") && !(strIdAssignType == "PUSH_MANUAL_BYCOORD") && !(strIdAssignType == "PUSH_MANUAL_BYINITIATOR") || (!(strIdPartType == "ROLE") || strActType == "ROUTE") ? "disabled" : "onchange=\"blnDataChange=true;\"") + ">", false);
            // Hours are preselected when no unit is stored. The same fallback is used for the
            // overdue unit further down.
            string strSelectedIdDelayUnit = !string.IsNullOrEmpty(strIdDelayUnit) ? strIdDelayUnit : "h";
            // Unit names are localized through label keys formed from the
            // DB_WFDURATION_UNIT_ID_DURATION_UNIT_ prefix and the unit id.
            pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, objWorkflow.GetDurationUnits().Tables["WFDURATION_UNIT"], "ID_DURATION_UNIT", "ID_DURATION_UNIT", "DB_WFDURATION_UNIT_ID_DURATION_UNIT_"), strSelectedIdDelayUnit);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row LeadTimeRow\">");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellValue\">", false);
            pageController.Write("<input class=\"RadioButton\" type=\"Radio\" name=\"DELAY_MODE\" " + (strTypeDelayAssignment == "RELDATA" ? "checked " : "") + (readOnlyFormData ? "disabled" : " onClick=\"leadTimeMode='RELDATA';switchBetweenDelayMode('RELDATA')\" onchange=\"blnDataChange=true;\"") + "/>", false);
            // Changing the data item reapplies RELDATA mode, so the unit select is enabled or
            // disabled again according to the new item's isNumeric attribute.
            pageController.Write("<select class=\"Select MediumInput\" name=\"ID_RELDATA_LIMIT\" " + (readOnlyFormData || !(strIdAssignType == "PUSH_AUTO_HUMAN") && !(strIdAssignType == "PUSH_MANUAL_BYACTION_ASSIGNEE") && !(strIdAssignType == "PUSH_MANUAL_BYCOORD") && !(strIdAssignType == "PUSH_MANUAL_BYINITIATOR") || (!(strIdPartType == "ROLE") || strActType == "ROUTE") ? "disabled" : "") + " onchange=\"switchBetweenDelayMode('RELDATA'); blnDataChange=true;\">", false);
            // The empty first option is marked non-numeric, so no unit can be chosen while no data
            // item is selected.
            pageController.Write("<option value='' isNumeric=\"N\">" + pageController.GetLabel("ProcessWorkflowFormSelectData") + "</option>", false);
            try
            {
                dtsProcessData = objWorkflow.GetProcessData(intIdProcess, new[] { "NUMERIC", "DATETIME" });
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                return;
            }
            foreach (DataRow dtrProcessData in dtsProcessData.Tables["WFRELDATA"].Rows)
            {
                pageController.Write("<option value=\"" + DataAccess.GetInt32FieldValue(dtrProcessData, "ID_RELDATA", -1) + "\"", true);
                // Only NUMERIC items are numeric. DATETIME items are marked N, which keeps the
                // unit select disabled when one is chosen.
                pageController.Write(" isNumeric=\"" + (DataAccess.GetStringFieldValue(dtrProcessData, "ID_DATATYPE") == "NUMERIC" ? "Y" : "N") + "\"", true);
                if (DataAccess.GetInt32FieldValue(dtrProcessData, "ID_RELDATA", -1) == intIdReldataLimit)
                {
                    pageController.Write(" selected", true);
                }
                pageController.Write(">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dtrProcessData, "NAME")) + "</option>");
            }
            pageController.Write("</select>");
            // Both unit selects post under the name ID_DURATION_UNIT. switchBetweenDelayMode
            // disables the one for the inactive mode, and disabled controls are not submitted, so
            // at most one value is posted.
            pageController.Write("<select class=\"Select\" id=\"ID_DURATION_UNIT_RELDATA\" name=\"ID_DURATION_UNIT\" " + (readOnlyFormData || !(strIdAssignType == "PUSH_AUTO_HUMAN") && !(strIdAssignType == "PUSH_MANUAL_BYACTION_ASSIGNEE") && !(strIdAssignType == "PUSH_MANUAL_BYCOORD") && !(strIdAssignType == "PUSH_MANUAL_BYINITIATOR") || (!(strIdPartType == "ROLE") || strActType == "ROUTE" || strActType == "APPLICATION" & blnWebProc) ? "disabled" : "") + " onchange=\" blnDataChange=true;\">", false);
            pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, objWorkflow.GetDurationUnits().Tables["WFDURATION_UNIT"], "ID_DURATION_UNIT", "ID_DURATION_UNIT", "DB_WFDURATION_UNIT_ID_DURATION_UNIT_"), strSelectedIdDelayUnit);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // The checkbox keeps durationWorkhour in step, so later mode switches put back the
            // user's choice instead of the loaded value.
            pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"DURATION_WORKHOUR\" " + (blnDurationWorkhour ? "checked " : "") + (readOnlyFormData || !(strIdAssignType == "PUSH_AUTO_HUMAN") && !(strIdAssignType == "PUSH_MANUAL_BYACTION_ASSIGNEE") && !(strIdAssignType == "PUSH_MANUAL_BYCOORD") && !(strIdAssignType == "PUSH_MANUAL_BYINITIATOR") || (!(strIdPartType == "ROLE") || strActType == "ROUTE" || strActType == "APPLICATION" & blnWebProc) ? "disabled" : "") + " onchange=\"durationWorkhour=this.checked;blnDataChange=true;\"/>", false);
            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("ProcessWorkflowFormEditLabelLeadTimeInfo") + "</span></td>");
            pageController.Write("</tr>");
            //add / edit
            if (blnWebProc)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellValue\">", false);
                // The skip-first-delay option exists only for system-run applications.
                pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"SKIP_FIRST_DELAY\"" + (blnSkipFirstDelay ? " checked " : string.Empty) + (readOnlyFormData ? " disabled" : string.Empty) + " onchange=\"blnDataChange=true;\"/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSkipFirstDelay") + "</span>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelCancelAssignment") + "</span><br><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelCancelAssignmentLine2") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // The overdue input is disabled for system applications. Each keystroke runs
            // activeLimitUnit, which enables or resets the unit as the field becomes non-empty or
            // empty.
            pageController.Write("<input class=\"InputText\" style=\"width:231px;\" type=\"text\" name=\"OVERDUE_DURATION\" value=\"" + (intIdOverDulyDuration < 0 ? string.Empty : intIdOverDulyDuration.ToString()) + "\"" + (readOnlyFormData | blnWebProc ? " disabled=\"disabled\"" : string.Empty) + " onchange=\" blnDataChange=true;\" onKeyUp=\"activeLimitUnit();\"/>", false);
            pageController.Write("<select class=\"Select\" id=\"ID_DURATION_UNIT_RELDATA\" name=\"OVERDUE_DURATION_UNIT\" style=\"width:139px;margin-left:4px\"" + (readOnlyFormData ? " disabled=\"disabled\"" : string.Empty) + " onchange=\"blnDataChange=true;\">", false);
            strSelectedIdDelayUnit = !string.IsNullOrEmpty(strIdOverDulyDurUnit) ? strIdOverDulyDurUnit : "h";
            pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, objWorkflow.GetDurationUnits().Tables["WFDURATION_UNIT"], "ID_DURATION_UNIT", "ID_DURATION_UNIT", "DB_WFDURATION_UNIT_ID_DURATION_UNIT_"), strSelectedIdDelayUnit);
            pageController.Write("</select></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelCompletionMode") + "</span></td>");
            pageController.Write("<td class=\"CellValue\">", false);
            // Asynchronous completion can be set only for MANUAL activities and for applications
            // of type WEBAPP; every other type renders the box disabled.
            pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"COMPLETE_ASYNC\" " + (blnComplete ? "checked " : string.Empty) + (readOnlyFormData || (strActType != "APPLICATION" || strIdAppType != "WEBAPP") && strActType != "MANUAL" ? "disabled" : " onchange=\" blnDataChange=true;\"") + "/>", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditInfoCompletionMode") + "</span></td>");
            pageController.Write("</tr>");

            if (strActType == "APPLICATION" || strActType == "MANUAL" || strActType == "ROUTE")
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelDirectLoopHistory") + "</span></td>");
                pageController.Write("<td class=\"CellValue\">", false);
                // Routes that are not splits have the direct-loop-history box disabled.
                // Application and manual activities keep it enabled unless the form is read-only.
                pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"DIRECT_LOOP_HISTORY\"" + (blnDirectLoopHistory ? " checked " : string.Empty) + (readOnlyFormData || strActType == "ROUTE" && !blnSplit ? " disabled" : string.Empty) + " onchange=\"blnDataChange=true;\"/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditInfoDirectLoopHistory") + "</span>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelVisible") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"VISIBLE\" " + (blnVisible ? "checked " : "") + (readOnlyFormData ? "disabled" : " onchange=\"blnDataChange=true;\"") + "/>", false);
            pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("ProcessWorkflowFormEditInfoVisible") + "</span></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelHelpText") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // The help editor link works only in edit mode on a process that is not read-only.
            // Whitespace-only help counts as empty and shows the add label; longer text is cut
            // with StringsHelper.Ellipses to the administration truncate length.
            pageController.Write("<a id=\"HELP_EDIT\" class=\"" + (blnReadOnly || strAction == "ADDINFO" ? "DisabledItem" : "Link\" style=\"text-decoration:none\" href=\"javascript:editHelpContent()") + "\" >" + (!string.IsNullOrEmpty(strHelp) && !string.IsNullOrWhiteSpace(strHelp) ? pageController.Server.HtmlEncode(StringsHelper.Ellipses(strHelp, pageController.AdministrationTruncateValue)) : pageController.GetLabel("ProcessWorkflowFormEditLabelHelpTextAdd")) + "</a>");
            // The HELP hidden field is the shared store for help text: editHelpContent reads it
            // and fixText writes it.
            pageController.Write("<input type=hidden name=\"HELP\" value=\"" + pageController.Server.HtmlEncode(strHelp) + "\">");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelHelpLink") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            pageController.Write("<input class=\"InputText InputTextWidthCustom\" type=\"text\" name=\"HELP_LINK\" maxlength=\"255\" value=\"" + pageController.Server.HtmlEncode(strHelpLink) + "\" " + (blnReadOnly ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/></td>");
            pageController.Write("</tr>");

            //add / edit
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelSupport") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            pageController.Write("<input class=\"InputText InputTextWidthCustom\" type=\"text\" id=\"HELP_MAIL\" name=\"HELP_MAIL\" maxlength=\"255\" value=\"" + pageController.Server.HtmlEncode(strSupportMail) + "\" " + (blnReadOnly ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/></td>");
            pageController.Write("</tr>");
            //change icon size start
            if (blnOpenerCanvas && strActType != "ROUTE")
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelIconSize") + "</span></td>");
                pageController.Write("<td class=\"CellValue\" >", false);
                pageController.Write("<input class=\"RadioButton\" type=\"Radio\" name=\"ACTIVITY_ICON_SIZE\" value=\"small\" " + (strActivityIconSize == "small" ? "checked " : "") + (blnReadOnly || !blnOpenerCanvas ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelIconSizeSmall") + "&nbsp;&nbsp;</span>");
                pageController.Write("<input class=\"RadioButton\" type=\"Radio\" name=\"ACTIVITY_ICON_SIZE\" value=\"large\" " + (strActivityIconSize == "large" ? "checked " : "") + (blnReadOnly || !blnOpenerCanvas ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelIconSizeLarge") + "&nbsp;&nbsp;</span>");
                pageController.Write("<input class=\"RadioButton\" type=\"Radio\" name=\"ACTIVITY_ICON_SIZE\" value=\"custom\" " + (strActivityIconSize == "custom" ? "checked " : "") + (blnReadOnly || !blnOpenerCanvas ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelIconSizeCustom") + "&nbsp;&nbsp;</span>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">&nbsp;</span></td>");
                pageController.Write("<td class=\"CellValue\" >", false);
                pageController.Write("<input class=\"CheckBox\" type=\"CheckBox\" name=\"ACTIVITY_ICON_ALL\" " + (blnReadOnly || !blnOpenerCanvas ? "disabled" : "onchange=\"blnDataChange=true;\"") + "/>", false);
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelIconSizeAppyAll") + "</span>");
                pageController.Write("</td>");
                pageController.Write("</tr>");
            }
            //change icon size end

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormEditLabelInternalId") + "</span></td>");
            pageController.Write("<td class=\"CellValue\" >", false);
            // The internal id is shown as it is; only -1 is replaced by a blank.
            pageController.Write("<span class=\"Label\">" + (intIdActivity != -1 ? intIdActivity.ToString() : "&nbsp;") + "</td>");
            pageController.Write("</tr>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            //footer
            bool deletionAllowed = strAction == "EDIT" && string.IsNullOrEmpty(strParticipantName);
            pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">", false);
            if (deletionAllowed)
            {
                // The server-side instance count is written as the argument, so removeActivity can
                // decide on the second warning without another request.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonDelete") + "\" onclick=\"javascript:{strClickButton='true';removeActivity(" + intNbInst + ");}\" " + (blnReadOnly ? "disabled" : "") + "/>", false);
            }
            else
            {
                pageController.Write("<input class=\"Button\" type=\"button\" disabled=\"disabled\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonDelete") + "\" />", false);
            }

            // The close button sets closeBtnClicked and calls the same confirmation function as
            // the dialog's beforeClose hook, so both ways of closing behave alike.
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonClose") + "\" onclick=\"javascript:{closeBtnClicked=true; " + (strAction.Equals("EDIT") ? "confirmDataSave('PROCESS_WORKFLOW_FORM', true);" : "AddActivityClose_confirmDataSave('PROCESS_WORKFLOW_FORM');") + "}\"/>", false);
            if (deletionAllowed)
            {
                // When verif passes, DUPLICATE_REQUEST=Y is set and the click returns true to let
                // the submit go ahead; returning false cancels it. duplicateBtnClicked lets
                // verif's application-change confirmation replay a duplicate.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonDuplicate") + "\" onclick=\"javascript:{ duplicateBtnClicked=true; strClickButton='true';strSaveActivity='true';if(verif()){document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='Y'; return true; } else { return false; }}\" " + (blnReadOnly ? "disabled" : string.Empty) + "/>", false);
            }
            else
            {
                pageController.Write("<input class=\"Button\" type=\"button\" disabled=\"disabled\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonDuplicate") + "\" />", false);
            }
            // Plain save clears the duplicate flag and leaves CLOSE as it was, so the dialog stays
            // open after the save.
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSave") + "\" " + (blnReadOnly ? "disabled" : "") + " onclick=\"javascript:{ duplicateBtnClicked=false; strSaveActivity='true';if(verif()){document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='N'; return true;} else { return false; }}\"/>", false);
            // Save and close sets CLOSE=Y and DEL_REQUEST=N before submitting. closeBtnClicked
            // lets verif's application-change confirmation keep the close request.
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSaveClose") + "\" onclick=\"javascript:{ duplicateBtnClicked=false; closeBtnClicked=true; strSaveActivity='true';if(verif()){document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='N'; document.getElementById('FORM_SAVE').CLOSE.value='Y';document.getElementById('FORM_SAVE').DEL_REQUEST.value='N';return true;} else { return false; }} \"" + (blnReadOnly ? "disabled" : string.Empty) + "/>", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
