/*
 * Renders the HTML page that hosts the wfCanvas Flash control, which monitors one process
 * instance. It reads the process, instance and activity ids from the request. It then asks
 * ProcessWorkflowsManager for the process's read-only flag, the activity instances by state, the
 * instance state, the selected activity's name and the activity assign types. Each result becomes
 * a setVariable call inside a JavaScript initCanvas function. The Flash movie triggers initCanvas
 * through an FSCommand, so the data is pushed only after the control has loaded. Every query sits
 * in a try block whose failure writes an SQL error message and returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web;
using Selnotec.Web.UI;
using Selnotec.Workflow;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowFlashPages
    {
        /// <summary>
        /// Writes the whole response through pageController, from the HTML header to the closing
        /// html tag. Each id read from the request falls back to -1 when its parameter is absent.
        /// </summary>
        public static void WfCanvas_ShowFlashRequest(PageController pageController)
        {
            string strSuperUser = null;
            string strActivity = "";
            // Built as comma-separated entries of the form NAME;ID_STATE, with ;late appended to
            // some entries. It stays null when the completed dataset has no rows.
            string strListActivityInst_Started = null;
            int iIdProcess;
            int iIdTable;
            int iIdActivity;
            // Holds a value from 1000 to 9999, since the upper bound of Random.Next is exclusive.
            // It is appended as D= to the XPDL get and save URLs, so their query strings change
            // from one page load to the next.
            long iRandom;
            bool bProcessReadOnly = false;
            System.Data.DataSet oDsInstancesClosed = null, oDsInstancesCompleted = null, oDsInstancesRunning = null, oDsActivity = null, oDsProcessState = null;
            StringBuilder sbNameAssignType = null;
            StringBuilder sbIdAssignType = null;
            ProcessWorkflowsManager oProcessWorkflowsManager = null;

            // Added parameter specific to super user.
            // If SUPERUSER or old deprecated "U" parameter exists set to "Y"
            // this flag is used when calling the Activity Instance Form as a super user from the flash control.
            strSuperUser = (pageController.GetHttpParameter("SUPERUSER", string.Empty) == "Y" || pageController.GetHttpParameter("U", string.Empty) == "Y") ? "&SUPERUSER=Y" : "&SUPERUSER=";

            #region Fetch the supplied HTTP parameters
            // A missing ID_PROCESS (-1) later makes the page flag a new process to the control.
            iIdProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // The process instance id is kept in iIdTable and used for every instance-level query
            // and URL below.
            iIdTable = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
            // A missing ID_ACTIVITY (-1) skips the selected-activity lookup further down.
            iIdActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);

            #endregion Fetch the supplied HTTP parameters
            #region create a new process manager object
            oProcessWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            #endregion create a new process manager object
            //*******************************************************************************
            #region see if the process whose instance id we just got is read-only
            // this is for preventing late activities from appearing in the monitor
            try
            {
                // The result is sent to the control as wfCanvas_strProcessReadOnly near the end of
                // initCanvas.
                bProcessReadOnly = oProcessWorkflowsManager.IsProcessReadOnly(iIdProcess);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), ex);
                return;
            }
            #endregion see if the process whose instance id we just got is read-only
            //*******************************************************************************
            #region Computing the random string
            iRandom = new Random().Next(1000, 10000);
            #endregion Computing the random string


            #region GetActivityInformationByState : activity instances with a "closed" or "running" or "completed" state
            try
            {
                // All three datasets expose a WFACTIVITY_INST table. The completed one drives the
                // loop below; the closed and running ones serve only as lookup sets matched on
                // ID_ACTIVITY_INST.
                oDsInstancesClosed = oProcessWorkflowsManager.GetActivityInformationByState(iIdTable, "closed");
                oDsInstancesRunning = oProcessWorkflowsManager.GetActivityInformationByState(iIdTable, "running");
                oDsInstancesCompleted = oProcessWorkflowsManager.GetActivityInformationByState(iIdTable, "completed");
            #region we append the state of the instance to the activity's name
                foreach (System.Data.DataRow oRowActivity in oDsInstancesCompleted.Tables["WFACTIVITY_INST"].Rows)
                {

                    // The first += on the null string acts as concatenation with an empty string,
                    // so the list needs no initial value.
                    strListActivityInst_Started += DataAccess.GetStringFieldValue(oRowActivity, "NAME", string.Empty) + ";" + DataAccess.GetStringFieldValue(oRowActivity, "ID_STATE", string.Empty);

                    // A row whose state is closed is searched for in the closed set; any other
                    // state is searched for in the running set. A match appends ;late once,
                    // because break stops at the first hit.
                    if (DataAccess.GetStringFieldValue(oRowActivity, "ID_STATE", string.Empty).Equals("closed"))
                    {

                        foreach (System.Data.DataRow oRowCloseActivity in oDsInstancesClosed.Tables["WFACTIVITY_INST"].Rows)
                        {
                            if (DataAccess.GetInt32FieldValue(oRowCloseActivity, "ID_ACTIVITY_INST", -1) == DataAccess.GetInt32FieldValue(oRowActivity, "ID_ACTIVITY_INST", -1))
                            {
                                strListActivityInst_Started += ";" + "late";
                                break;
                            }
                        }
                        // Every entry ends with a comma, including the last one, which the
                        // Substring after the loop strips.
                        strListActivityInst_Started += ",";

                    }

                    else
                    {

                        // Rows of every state other than closed take this branch and are matched
                        // against the running set.
                        foreach (System.Data.DataRow oRowRunningActivity in oDsInstancesRunning.Tables["WFACTIVITY_INST"].Rows)
                        {
                            if (DataAccess.GetInt32FieldValue(oRowRunningActivity, "ID_ACTIVITY_INST", -1) == DataAccess.GetInt32FieldValue(oRowActivity, "ID_ACTIVITY_INST", -1))
                            {
                                strListActivityInst_Started += ";" + "late";
                                break;
                            }
                        }
                        strListActivityInst_Started += ",";
                    }
                }
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), ex);
                return;
            }
            // The datasets are released as soon as the list string has been built, since nothing
            // after this reads their rows.
            if (oDsInstancesRunning != null)
                oDsInstancesRunning.Dispose();

            if (oDsInstancesCompleted != null)
                oDsInstancesCompleted.Dispose();


            if (oDsInstancesClosed != null)
                oDsInstancesClosed.Dispose();

            // Example: a closed row found in the closed set, then a running row not found, gives
            // A;closed;late,B;running, which becomes A;closed;late,B;running. The emptiness check
            // leaves a null list untouched.
            if (!string.IsNullOrEmpty(strListActivityInst_Started))
                strListActivityInst_Started = strListActivityInst_Started.Substring(0, strListActivityInst_Started.LastIndexOf(","));
            #endregion
            #endregion GetActivityInformationByState : activity instances with a "closed" or "running" or "completed" state
            //*******************************************************************************
            #region write head section of the flash
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false);
            // The script file is loaded in the head, ahead of the body script that calls
            // DetectFlashVer and ShowFlashControl.
            pageController.Write("<script src=\"" + pageController.JsFolderPath + "AC_OETags.js\" type=\"text/javascript\"></script>");
            // Binds to the FSCommand event of the element with id wfCanvas and forwards the
            // command and its argument to wfCanvas_DoFSCommand, which is defined further down.
            pageController.Write("<script for=\"wfCanvas\" event=\"FSCommand\" language=\"Jscript\">");
            pageController.Write("  wfCanvas_DoFSCommand(arguments[0], arguments[1]);");
            pageController.Write("</script>");
            pageController.Write("<script type=\"text/javascript\">");
            // setVariable writes straight into the movie through document.wfCanvas, so it only
            // works once the control exists on the page.
            pageController.Write("function setVariable(varName,value) {");
            pageController.Write("\tdocument.wfCanvas.SetVariable(varName,value);");
            pageController.Write("}");
            pageController.Write("var blnCanvasFlashLoad = false;");
            // Every setVariable call written from here up to the closing brace runs inside
            // initCanvas. They reach the control only when it sends the initCanvasFlash command.
            pageController.Write("function initCanvas() {");
            //flag to know if flash command 'initCanvasFlash' is called many time (script is called many time if IE goes back)
            pageController.Write("if (blnCanvasFlashLoad == true)");
            pageController.Write("\treturn;");
            pageController.Write("blnCanvasFlashLoad = true;");
            #region label ToolTip
            // Each tooltip text comes from GetLabel and is placed inside single quotes in the
            // generated script.
            pageController.Write("setVariable('oBtnSelectionTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipSelection") + "'); ");
            pageController.Write("setVariable('oBtnErasorTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipErasor") + "'); ");
            pageController.Write("setVariable('oBtnActivityTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipActivity") + "'); ");
            pageController.Write("setVariable('oBtnTransitionTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipTransition") + "');");
            pageController.Write("setVariable('oBtnLoopTransitionTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipLoopTransition") + "');");
            pageController.Write("setVariable('oBtnSynchronizationTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipSynchronization") + "');");
            pageController.Write("setVariable('oBtnEndTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipEnd") + "');");
            pageController.Write("setVariable('oBtnConditonTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipConditon") + "');");
            pageController.Write("setVariable('oBtnCommentTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipComment") + "');");
            pageController.Write("setVariable('oBtnZoomMoreTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipZoomMore") + "');");
            pageController.Write("setVariable('oBtnZoomLessTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipZoomLess") + "');");
            pageController.Write("setVariable('oBtnModeTooltipTextAutomatic','" + pageController.GetLabel("ProcessWorkflowFlashToolTipModeAutomatic") + "');");
            pageController.Write("setVariable('oBtnModeTooltipTextManual','" + pageController.GetLabel("ProcessWorkflowFlashToolTipModeManual") + "');");
            pageController.Write("setVariable('oBtnPrintTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipPrint") + "');");
            pageController.Write("setVariable('oBtnPositionTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipPosition") + "');");
            pageController.Write("setVariable('oBtnTextTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipText") + "');");
            pageController.Write("setVariable('oBtnVerticalSwimLaneTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipVerticalSwimLane") + "');");
            pageController.Write("setVariable('oBtnHorizontalSwimLaneTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipHorizontalSwimLane") + "');");
            pageController.Write("setVariable('oBtnAddParticipantTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipParticipant") + "');");
            pageController.Write("setVariable('oBtnAddDataTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipData") + "');");
            pageController.Write("setVariable('oBtnBreakPointTooltipText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipBreakPoint") + "');");
            pageController.Write("setVariable('oBtnMiniMapTooltipTextOpen','" + pageController.GetLabel("ProcessWorkflowFlashToolTipMiniMapOpen") + "');");
            pageController.Write("setVariable('oBtnMiniMapTooltipTextClose','" + pageController.GetLabel("ProcessWorkflowFlashToolTipMiniMapClose") + "');");
            #endregion label ToolTip
            // These settings put the canvas into instance display: user operations are off and
            // process instance display is on.
            pageController.Write("setVariable('wfCanvas_strUserCanDoOperation','false')");
            pageController.Write("setVariable('wfCanvas_Display_Process_Inst','true')");
            pageController.Write("setVariable('wfCanvas_strCursorZoomMore','true')");

            // JavaScriptStringEncode keeps activity names read from the data from breaking the
            // single-quoted JavaScript literal.
            pageController.Write("setVariable('wfCanvas_strListActivityInst_Started','" + System.Web.HttpUtility.JavaScriptStringEncode(strListActivityInst_Started) + "');");
            // The URL asks for ACTIVITY_INSTANCE_FORM for this instance and ends with an empty
            // ID_ACTIVITY_INST value.
            pageController.Write("setVariable('wfCanvas_strurlEditActivityInst','" + Helper.GetCurrentBaseUrl (pageController)+pageController.ScriptPath+ "?QUERY=ACTIVITY_INSTANCE_FORM&NO_REDIRECTION=Y&ID_PROCESS_INST=" + iIdTable.ToString() + "&ID_ACTIVITY_INST=');");
            // Passes the ready-made &SUPERUSER=Y or &SUPERUSER= fragment unchanged.
            pageController.Write("setVariable('wfCanvas_strSuperUser','" + strSuperUser + "');");
            pageController.Write("setVariable('wfCanvas_IdProcess_Inst','" + iIdTable.ToString() + "');");



            #region GetProcessInstanceState by ID

            try
            {
                oDsProcessState = oProcessWorkflowsManager.GetProcessInstanceState(iIdTable);
                // Only the first WFPROCESS_INST row is read. If the instance has no row, the
                // indexing throws and the catch below writes the SQL error.
                pageController.Write("setVariable('wfCanvas_Process_Inst_State','" + System.Web.HttpUtility.JavaScriptStringEncode(DataAccess.GetStringFieldValue(oDsProcessState.Tables["WFPROCESS_INST"].Rows[0], "ID_STATE", string.Empty)) + "');");
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), ex);
                return;
            }
            if (oDsProcessState != null)
                oDsProcessState.Dispose();

            #endregion 

            #region check if activity is selected
            try
            {
                // With -1 no lookup happens. A null or empty name also writes nothing, leaving
                // wfCanvas_Activity_Selected unset.
                if (iIdActivity != -1)
                {
                    strActivity = oProcessWorkflowsManager.GetActivityName(iIdProcess, iIdActivity);
                    if (!string.IsNullOrEmpty(strActivity))
                        pageController.Write("setVariable('wfCanvas_Activity_Selected','" + System.Web.HttpUtility.JavaScriptStringEncode(strActivity) + "');");
                }
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), ex);
                return;
            }
            #endregion check if activity is selected

            #region flash control loads
            pageController.Write("setVariable('wfCanvas_strReloadSchemaXML','true');");
            // The relative path keeps only the last segment of ScriptPath. Example:
            // /wf/admin/default.aspx yields /default.aspx, giving
            // admin/default.aspx?QUERY=XPDL_GET_FROM_DB…
            pageController.Write("setVariable('wfCanvas_strxpdl_wf','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) + "?QUERY=XPDL_GET_FROM_DB&NO_REDIRECTION=Y&ID_PROCESS=" + iIdProcess.ToString() + "&D=" + iRandom.ToString()  + 
                "');");
            // The load URL uses the same path and process id but carries no D value.
            pageController.Write("setVariable('wfCanvas_strxpdlPath','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) +
                "?QUERY=XPDL_LOAD&NO_REDIRECTION=Y&ID_PROCESS=" + iIdProcess.ToString() + 
                "');");
            // The save URL for positions, like the get URL, ends with the D value taken from
            // iRandom.
            pageController.Write("setVariable('wfCanvas_strurlSavePosition','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) +
                "?QUERY=XPDL_SET_INTO_DB&NO_REDIRECTION=Y&ID_PROCESS=" + iIdProcess.ToString() + "&D=" + iRandom.ToString() + 
                "');");
            pageController.Write("setVariable('wfCanvas_strurlSavePositionWindow','SAVE_LAYOUT');");

            // Only the -1 default of ID_PROCESS sets this flag.
            if (iIdProcess == -1)
                pageController.Write("setVariable('wfCanvas_strNewProcess','YES');");

            #region send PickList label and value from database by ajax load
            //assign type
            try
            {
                // A failure here disposes any partly assigned dataset before returning.
                oDsActivity = oProcessWorkflowsManager.GetActivityAssignTypes();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), ex);
                if (oDsActivity != null)
                    oDsActivity.Dispose();
                return;
            }
            sbNameAssignType = new StringBuilder();
            sbIdAssignType = new StringBuilder();

            foreach (System.Data.DataRow oRow in oDsActivity.Tables["WFACTIVITY_ASSIGN_TYPE"].Rows)
            {
                // The label key is AssignType followed by the id, for example AssignTypeUSER for
                // id USER. Each item is wrapped in single quotes and followed by a comma.
                sbNameAssignType.Append("'" + pageController.GetLabel("AssignType" + DataAccess.GetStringFieldValue(oRow, "ID_ASSIGN_TYPE")) + "',");
                sbIdAssignType.Append("'" + DataAccess.GetStringFieldValue(oRow, "ID_ASSIGN_TYPE") +  "',");
            }
            oDsActivity.Dispose();
            // Both builders get one entry per row, so they are non-empty together. Example:
            // 'USER','ROLE', is trimmed to 'USER','ROLE'.
            if (sbNameAssignType.Length > 0)
            {
                sbNameAssignType.Remove(sbNameAssignType.Length - 1, 1);
                sbIdAssignType.Remove(sbIdAssignType.Length - 1, 1);
            }
            // The list is wrapped in double quotes because its items already use single quotes.
            pageController.Write("setVariable('wfCanvas_strLabelAssignType',\"" + sbNameAssignType.ToString() + "\");");
            pageController.Write("setVariable('wfCanvas_strIdAssignType',\"" + sbIdAssignType.ToString() + "\");");

            pageController.Write("setVariable('wfCanvas_strActivityTooltip',\"" + pageController.GetLabel("ProcessWorkflowFlashToolTipActivity1") + "\");");
            // Each exception tooltip is prefixed with its key (TIMEOUT, CANCEL, ERROR,
            // ASSIGNMENT_ERROR, DEFAULTEXCEPTION) and a colon before the label text.
            pageController.Write("setVariable('wfCanvas_strExceptionTimeoutTooltip',\"TIMEOUT:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionTimeout") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionCancelTooltip',\"CANCEL:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionCancel") + "\");\t");
            pageController.Write("setVariable('wfCanvas_strExceptionErrorTooltip',\"ERROR:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionError") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionErrorAssignmentTooltip',\"ASSIGNMENT_ERROR:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionErrorAssignment") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionDefaultExceptionTooltip',\"DEFAULTEXCEPTION:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionDefault") + "\");");
            pageController.Write("setVariable('wfCanvas_strProcessReadOnly','" + (bProcessReadOnly ? "true" : "false") + "');");
            pageController.Write("setVariable('wfCanvas_strCommentDefaultText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipCommentDefaultText") + "');");
            pageController.Write("setVariable('wfCanvas_strTextDefaultText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipTextDefaultText") + "');");
            #endregion send PickList label and value from database by ajax load

            // Closes initCanvas.
            pageController.Write("}");
            #endregion flash control loads


            #region Flash control functions
            // The zoom helpers set a flag variable in the control; they do not change the zoom
            // themselves.
            pageController.Write("function wfCanvasZoomMore(){");
            pageController.Write("setVariable('wfCanvas_strZoomMore','true');");
            pageController.Write("}");
            pageController.Write("function wfCanvasZoomLess(){");
            pageController.Write("setVariable('wfCanvas_strZoomLess','true');");
            pageController.Write("}");

            // Handles two commands: initCanvasFlash runs initCanvas, and popupUrlActivityInst
            // hands the argument to the opener page.
            pageController.Write("function wfCanvas_DoFSCommand(command, args) {");
            pageController.Write("\tif (command=='initCanvasFlash') {");
            pageController.Write("\t\tinitCanvas();");
            pageController.Write("\t}");
            pageController.Write("\tif (command=='popupUrlActivityInst') {");
            //Pour l'affichage dans une fenetre modal : IE
            pageController.Write("\t\tif(typeof(parent.window.opener)!='undefined'){");
            // Both the opener and its edit function are tested. A page with no opener, or an
            // opener without edit, ignores the command.
            pageController.Write("\t\t\tif(typeof(parent.window.opener.edit)!='undefined'){");
            pageController.Write("\t\t\t\tparent.window.opener.edit(args);");
            //allow to close modal windows otherwise the activity frame still loading under windows
            pageController.Write("\t\t\t\tparent.close();");
            pageController.Write("\t\t\t}");
            pageController.Write("\t\t}");
            pageController.Write("\t}");
            pageController.Write("}");
            #endregion fonctions flash


            pageController.Write("</script>");
            #endregion write script section of the flash

            pageController.Write("</head>");
            pageController.Write("<body style=\"background-color:white;border-width:0px;margin:0px;\"> ");


            #region flash install
            // The movie file is taken from the application's Flash folder.
            string strXpsPath = pageController.ApplicationFlashPath + "wfCanvas.swf";
            // The root path is the base URL plus ScriptPath up to, but not including, its last
            // slash. Example: /wf/admin/default.aspx gives base URL plus /wf/admin.
            string strRootPath = Helper.GetCurrentBaseUrl(pageController) + pageController.ScriptPath.Substring(0, pageController.ScriptPath.LastIndexOf('/'));
            pageController.Write("<script language=\"JavaScript\" type=\"text/javascript\">");
            // With detection enabled, the control is shown only when the player is at least
            // version 8.0.0; otherwise a text message is written in its place.
            if (pageController.ApplicationEnableFlashDetection)
            {
                pageController.Write("var hasRequestedVersion = DetectFlashVer(8, 0, 0);");
                pageController.Write("if (hasRequestedVersion) {");
                // The fourth argument is true unless the request value HTTPS equals ON in any
                // case. A missing value counts as not HTTPS.
                if (pageController.Request["HTTPS"] == null || pageController.Request["HTTPS"].ToUpper() != "ON")
                    pageController.Write("  ShowFlashControl('" + strXpsPath + "', '" + strRootPath + "', 'wfCanvas', true);");
                else
                    pageController.Write("  ShowFlashControl('" + strXpsPath + "', '" + strRootPath + "', 'wfCanvas', false);");
                pageController.Write("}");
                pageController.Write("else");  // flash is too old or we can't detect the plugin
                pageController.Write("{");
                pageController.Write("  var alternateContent = 'The graphical workflow designer requires Adobe Flash Player version 8 or over. <a href=\"http://www.adobe.com/go/getflash/\" target=\"_blank\">Get Flash</a>';");
                pageController.Write("  document.write(alternateContent);");  // insert non-flash content
                pageController.Write("}");
            }
            else
            {
                // Without detection, the control is written unconditionally, using the same HTTPS
                // rule.
                if (pageController.Request["HTTPS"] == null || pageController.Request["HTTPS"].ToUpper() != "ON")
                    pageController.Write("  ShowFlashControl('" + strXpsPath + "', '" + strRootPath + "', 'wfCanvas', true);");
                else
                    pageController.Write("  ShowFlashControl('" + strXpsPath + "', '" + strRootPath + "', 'wfCanvas', false);");
            }
            pageController.Write("</script>");
            #endregion flash install
            pageController.Write("</body>");
            pageController.Write("</html>");
            // The final cleanup disposes the datasets again and drops the builder and manager
            // references once the page is complete.
            sbNameAssignType = null;
            sbIdAssignType = null;

            if (oDsInstancesClosed != null)
                oDsInstancesClosed.Dispose();
            if (oDsInstancesRunning != null)
                oDsInstancesRunning.Dispose();
            if (oDsActivity != null)
                oDsActivity.Dispose();
            if (oDsProcessState != null)
                oDsProcessState.Dispose();
            if (oDsInstancesCompleted != null)
                oDsInstancesCompleted.Dispose();
            oProcessWorkflowsManager = null;
        }
    }
}
