/*
 * Writes one complete HTML page that hosts the Flash workflow canvas for a single process and
 * connects it to the rest of the administration UI through generated JavaScript.
 * WfCanvas_ShowFlash reads the process id and two display flags from the request. It asks
 * ProcessWorkflowsManager for the process folder, the read-only state and the activity assign
 * types, and writes them as literals into the script. Commands raised by the movie arrive in
 * wfCanvas_DoFSCommand, which either opens a centered popup or loads a server query into the
 * parent frame named MAIN. The other generated functions take values as arguments and push them
 * into the movie through setVariable. Output order matters: header and script inside the head,
 * then the body, the embed script and three hidden POST forms that the script submits by id.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Selnotec.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using System.Web.UI.WebControls;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessWorkflowFlashPages
    {
        /// <summary>
        /// Writes the page into pageController's output and returns nothing. pageController must be
        /// non-null, because its members are used from the first statement. Every server URL
        /// written here is pageController.ScriptPath plus a QUERY parameter naming the server
        /// action, with ID_PROCESS taken from the request.
        /// </summary>
        public static void WfCanvas_ShowFlash(PageController pageController)
        {
            string strUrl = null;
            string strFileUrl = null;
            // Set from the process's parent folder and written into the participant URLs and the
            // participant deletion request as ID_FOLDER.
            int intIdFolder = 0;
            int intidProcess = 0;
            // Later filled from Random.Next(1000, 10000), which yields 1000 through 9999, and sent
            // as the D parameter of two canvas URLs.
            long randomNumber = 0;
            // Stays false unless IsProcessReadOnly succeeds and returns true; if that call throws,
            // the method returns before the value is used.
            bool blnReadOnly = false;
            bool blnDisplayHelp = false;
            bool blnDisplayFormDesigner = false;
            // Filled with the comma-joined localized labels of the assign types; its partner
            // strbiDAssignType holds the matching ids in the same order.
            StringBuilder strbILabelAssignType = null;
            StringBuilder strbiDAssignType = null;
            DataSet oAssignType = null;
            ProcessWorkflowsManager workflowsManager = null;
            // This token is written into only three participant URLs as WFGEN_CSRF_TOKEN:
            // selection, the participant form and participant deletion. No other generated URL or
            // form carries it.
            String csrfToken = pageController.GetDalviVioCsrfToken(true);

            // A missing ID_PROCESS gives -1, which later switches the canvas into new-process
            // mode. The -1 is still written into every generated URL and hidden field.
            intidProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // Only the exact value "Y" turns the flag on; "y", "yes" or an absent parameter leave
            // it false. Help mode changes both the initial canvas variables in initCanvas and the
            // body styling.
            blnDisplayHelp = pageController.GetHttpParameter("PROCESS_HELP", "N") == "Y";
            // The form-designer flag is read only to choose the white borderless body style
            // further down; it does not change the generated script.
            blnDisplayFormDesigner = pageController.GetHttpParameter("FORM_DESIGNER", "N") == "Y";
            // retrieve helper class instance
            workflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // get the parent folder of the process
            intIdFolder = workflowsManager.GetProcessFolderIdentifier(intidProcess);

            // if process is read-only
            try { blnReadOnly = workflowsManager.IsProcessReadOnly(intidProcess); }
            catch (Exception objException)
            {
                // When reading the read-only state fails, the error is written and the method
                // returns before BuildHtmlHeader. No script, movie or forms are emitted for this
                // request.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), objException);
                return;
            }

            // variable of flash file url must have unique name to avoid IE caching
            randomNumber = new System.Random().Next(1000, 10000);
            // Opens the page with the localized title. The head element is closed explicitly later
            // with "</head>", so every script block written between here and there lands inside
            // the head.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false, false, true, "HTML 4.01 Transitional", false, true, true, "");

            // This library is included ahead of the embed script at the end of the body, which
            // calls DetectFlashVer and ShowFlashControl while the page is parsed.
            pageController.Write("<script src=\"" + pageController.JsFolderPath + "AC_OETags.js\" type=\"text/javascript\"></script>");
            // The for/event form binds the FSCommand event of the element with id wfCanvas, which
            // is how Internet Explorer delivers fscommand calls from the Flash ActiveX control.
            // The handler forwards the command name and its argument string to
            // wfCanvas_DoFSCommand. The name prefix must match the 'wfCanvas' id later passed to
            // ShowFlashControl.
            pageController.Write("<script for=\"wfCanvas\" event=\"FSCommand\" language=\"Jscript\">");
            pageController.Write("  wfCanvas_DoFSCommand(arguments[0], arguments[1]);");
            pageController.Write("</script>");

            pageController.Write("<script type=\"text/javascript\">");
            // Every value sent to the movie goes through this wrapper. The embedded object must be
            // reachable as document.wfCanvas; if it is not there yet, any generated function that
            // calls setVariable throws at this line.
            pageController.Write("function setVariable(varName,value) {");
            pageController.Write("\tdocument.wfCanvas.SetVariable(varName,value);");
            pageController.Write("}");

            // The movie passes a command name and one string. Most cases split that string on
            // commas and use the pieces by position, so the field order the movie sends must match
            // the indexes used here. A command that is not listed falls through the switch and
            // does nothing.
            pageController.Write("function wfCanvas_DoFSCommand(command, args) {");
            pageController.Write("	switch(command){");
            pageController.Write("	case('popupRemoveActivity'):");
            pageController.Write("		removeActivity(args);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlActivity'):");
            // Several cases declare arrayOfStrings with var. In JavaScript these declarations all
            // name one variable scoped to the whole function, so later cases just reassign it.
            // Here [0] is the activity type and [1] the participant name.
            pageController.Write("      var arrayOfStrings = args.split(',');");
            // The new-activity popup is 575 by 390 when licence properties exist and the edition
            // is neither Expert nor Development. With no licence properties, or with one of those
            // two editions, it is 575 by 275. The URL is the same in both branches.
            if (pageController.LicenseProperties != null && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Expert && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Development)
            {
                pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TYPES&ID_PROCESS=" + intidProcess.ToString() + "&ID_ACTIVITY=-1&APPLICATION_ONLY=Y&ADD_APPLICATION=YES&ACTIVITY_TYPE='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinActivity',575,390,true);");
            }
            else
            {
                pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TYPES&ID_PROCESS=" + intidProcess.ToString() + "&ID_ACTIVITY=-1&APPLICATION_ONLY=Y&ADD_APPLICATION=YES&ACTIVITY_TYPE='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinActivity',575,275,true);");
            }
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlTransition'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Creating a transition opens no window: openHiddenWin loads the lookup query into the
            // parent MAIN frame, with the source and target activity names taken from the two
            // comma-separated pieces.
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1],'WinActivity',400,250,true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlCondition'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Adds a condition between two named activities, with ID_TRANSITION sent empty. The
            // window size comes from winCondWidth and winCondHeight, which all condition popups
            // share.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION=&WINDOW_OPENER=CANVAS_FLASH&ADD_CONDITION=Y','WinCond'," + winCondWidth.ToString() + "," + winCondHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlTransitionCondition'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Same request as the condition popup above, except that ADD_TRANSITIONCONDITION=Y
            // replaces ADD_CONDITION=Y.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION=&WINDOW_OPENER=CANVAS_FLASH&ADD_TRANSITIONCONDITION=Y','WinCond'," + winCondWidth.ToString() + "," + winCondHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlSynchronization'):");
            // A synchronization is created through the activity form as a new activity
            // (ID_ACTIVITY -1) of type ROUTE; args is not read.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM&ID_PROCESS=" + intidProcess.ToString() + "&ID_ACTIVITY=-1&ID_ACTIVITY_TYPE=ROUTE','WinActivity'," + winActivityWidth.ToString() + ", " + winActivityHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlAddParticipant'):");
            // args is not read here. The selection page receives the process, its folder and the
            // CSRF token.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_SELECT&ID_PROCESS=" + intidProcess.ToString() + "&ID_FOLDER=" + intIdFolder.ToString() + "&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + csrfToken + "','WinParticipant',480,270,true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlSelectActivity'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // The selection is forwarded to a function two frames up only when that function
            // exists, so the canvas still runs outside that frameset. [0] and [1] are passed
            // through unchanged.
            pageController.Write("		if (window.parent.parent.selectActivity != undefined) {");
            pageController.Write("		  window.parent.parent.selectActivity(arrayOfStrings[0], arrayOfStrings[1]);");
            pageController.Write("		}");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlUnselectActivity'):");
            pageController.Write("		if (window.parent.parent.unselectActivity != undefined) {");
            pageController.Write("		  window.parent.parent.unselectActivity();");
            pageController.Write("		}");
            pageController.Write("		break;");
            // A double-click reopens the lookup in update mode, with the activity name in [0] and
            // its icon size in [1].
            pageController.Write("	case('popupUrlActivityDoubleClick'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&ACTIVITY_ICON_SIZE='+arrayOfStrings[1]+'&WINDOW_OPENER=CANVAS_FLASH&UPDATE_ACTIVITY=Y','WinActivity'," + winActivityWidth.ToString() + ", " + winActivityHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlActivityParticipantSwitch'):");
            // Moving an activity to another participant needs confirmation; the label passes
            // through StringsHelper.FormatUnicodeStringToHexa before it is placed in the
            // double-quoted literal. On confirm, the three pieces are activity name, icon size and
            // new participant name. On cancel, 'true' is sent through
            // cancelActivityParticipantUpdate.
            pageController.Write("      if (confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertActivityParticipantSwitch")) + "\")) {");
            pageController.Write("		    var arrayOfStrings = args.split(',');");
            pageController.Write("		    openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&ACTIVITY_ICON_SIZE='+arrayOfStrings[1]+'&PARTICIPANT_NAME='+arrayOfStrings[2]+'&WINDOW_OPENER=CANVAS_FLASH&UPDATE_ACTIVITY=Y','WinActivity'," + winActivityWidth.ToString() + ", " + winActivityHeight.ToString() + ",true);");
            pageController.Write("      } else {");
            pageController.Write("      cancelActivityParticipantUpdate('true');");
            pageController.Write("      }");
            pageController.Write("		break;");
            // Saves the activity's new participant through the MAIN frame rather than a visible
            // popup, using the activity name in [0] and the participant name in [1].
            pageController.Write("	case('popupUpdateActivityParticipant'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_SAVE_ACTIVITY_PARTICIPANT&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&WINDOW_OPENER=CANVAS_FLASH','WinActivity'," + winActivityWidth.ToString() + ", " + winActivityHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlParticipantDoubleClick'):");
            // Here args is used whole as the participant name, without splitting, so a name
            // containing a comma reaches the URL as one value.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_FORM&FROMLIST=N&ID_PROCESS=" + intidProcess.ToString() + "&ID_FOLDER=" + intIdFolder.ToString() + "&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + csrfToken + "&PARTICIPANT_NAME='+args,'WinParticipant',555,528,true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlConditionDoubleClick'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Three pieces are expected: the transition id, then the captions of the source and
            // target activities.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_CONDITION&ID_PROCESS=" + intidProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&UPDATE_CANVASFLASH=Y&ACTION_FROM_CAPTION='+arrayOfStrings[1]+'&ACTION_TO_CAPTION='+arrayOfStrings[2]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinCond'," + winCondWidth.ToString() + "," + winCondHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUrlActivityEnd'):");
            // args is an activity identifier used directly as ID_ACTIVITY; the transition form
            // opens in add mode with CLOSE=Y.
            pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TRANSITION&ID_PROCESS=" + intidProcess.ToString() + "&ID_ACTIVITY='+args+'&ADDNEW_REQUEST=Y&CLOSE=Y','WinActivity'," + winActivityWidth.ToString() + ", " + winActivityHeight.ToString() + ",true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveParticipant'):");
            pageController.Write("		removeParticipant(args);");
            pageController.Write("		break;");
            // The movie reports that a participant cannot be deleted. The page only shows the
            // localized message and sends nothing back to the movie.
            pageController.Write(" case('popupRemoveParticipantNotAllowed'):");
            pageController.Write("      alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertParticipantDeletionNotAllowed")) + "\");");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveTransition'):");
            pageController.Write("		removeTransition(args);");
            pageController.Write("		break;");
            // removeTransitionBuckle sends the same removal request as removeTransition, but with
            // the loop-deletion confirm text and its own result variable.
            pageController.Write("	case('popupRemoveTransitionBuckle'):");
            pageController.Write("		removeTransitionBuckle(args);");
            pageController.Write("		break;");
            // args is ignored here; removeBreakPoints only asks for confirmation and sets the
            // movie's flag.
            pageController.Write("	case('popupRemoveBreakPoints'):");
            pageController.Write("		removeBreakPoints();");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveCondition'):");
            pageController.Write("		removeCondition(args);");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveException'):");
            pageController.Write("		removeException(args);");
            pageController.Write("		break;");
            pageController.Write("	case('printClip'):");
            // With ScriptPath "/app/admin/page.aspx", Substring keeps the last '/' onward, so
            // XPDLPATH below starts with "admin/page.aspx?QUERY=PROCESS_EXPORT_XPDL". [0] and [1]
            // become CANVAS_WIDTH and CANVAS_HEIGHT.
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // XPDLPATH is a nested URL built from the file name part of ScriptPath. Its own query
            // string is not encoded, so everything after its first '&' reaches the print query as
            // separate parameters.
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_PRINT_FLASH_FRAME&XPDLPATH=admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) + "?QUERY=PROCESS_EXPORT_XPDL&NO_REDIRECTION=Y&ID_PROCESS=" + intidProcess.ToString() + "&CANVAS_WIDTH='+arrayOfStrings[0]+'&CANVAS_HEIGHT='+arrayOfStrings[1]+'','WinActivity',800,550,true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUpdateTransition'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Moving a transition end sends four pieces in this order: new source, new target, old
            // source and old target activity names.
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_NEWACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_NEWACTIVITY_TO='+arrayOfStrings[1]+'&UPDATE_TRANSITION=Y&NAME_OLDACTIVITYFROM='+arrayOfStrings[2]+'&NAME_OLDACTIVITYTO='+ arrayOfStrings[3] +'','WinActivity',400,250,true);");
            pageController.Write("		break;");
            pageController.Write("	case('popupUpdateParticipantOrder'):");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            // Reordering a participant sends four pieces: participant name, display order, action
            // and number of positions.
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_REORDER&ID_PROCESS=" + intidProcess.ToString() + "&ID_FOLDER=" + intIdFolder.ToString() + "&PARTICIPANT_NAME='+arrayOfStrings[0]+'&DISP_ORDER='+arrayOfStrings[1]+'&ACTION='+arrayOfStrings[2]+'&NB_POSITION='+arrayOfStrings[3],'WinParticipant',555,528,true);");
            pageController.Write("		break;");
            // The XML text from the movie is copied into the hidden xml field of the SHOWXML form.
            // That form posts QUERY=SHOW_XML to a new window (target _blank).
            pageController.Write("	case('newxml'):");
            pageController.Write("		document.getElementById('SHOWXML').xml.value=args;");
            pageController.Write("		document.getElementById('SHOWXML').submit();");
            pageController.Write("		break;");
            // Comment and text changes first hand the id to the movie. They then post
            // FORM_PROCESS_UPDATE, which sends XPDL_UPDATEPROCESS for this process to the MAIN
            // frame.
            pageController.Write("	case('popupAddComment'):");
            pageController.Write("		addComment(args);");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveComment'):");
            pageController.Write("		removeComment(args);");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            // Each level is checked with typeof before the next is read, so the call is skipped
            // unless the frame two levels up defines setActionNumberFromWfCanvas.
            pageController.Write("	case('popupUpdateNumberActivity'):");
            pageController.Write("		if (typeof(parent)!='undefined'){");
            pageController.Write("			if (typeof(parent.parent)!='undefined'){");
            pageController.Write("				if (typeof(parent.parent.setActionNumberFromWfCanvas)!='undefined'){ ");
            pageController.Write("					parent.parent.setActionNumberFromWfCanvas(args);");
            pageController.Write("				}");
            pageController.Write("			}");
            pageController.Write("		}");
            pageController.Write("		break;");
            pageController.Write("	case('popupAddText'):");
            pageController.Write("		addText(args);");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            pageController.Write("	case('popupRemoveText'):");
            pageController.Write("		removeText(args);");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            // Removing a transition that starts at the process start is refused with a message
            // only; nothing is sent to the server or the movie.
            pageController.Write(" case('popupRemoveTransitionFromBegin'):");
            pageController.Write("      alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTransitionDeletionFromStart")) + "\");");
            pageController.Write("\t\tbreak;");
            // Shown when the movie reports an unsuitable Flash Player version.
            pageController.Write("	case('popupErrorPlugin'):");
            pageController.Write("		alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertWrongFlashVersion")) + "\");");
            pageController.Write("		break;");
            // Saving the layout and adding an end activity need no dialog; both post
            // FORM_PROCESS_UPDATE straight away, as the comment and text update cases below do.
            pageController.Write("	case('blnUserSavePosition'):");
            pageController.Write("\t\tdocument.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("\t\tbreak;");
            pageController.Write("	case('blnUserAddActivityEnd'):");
            pageController.Write("\t\tdocument.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("\t\tbreak;");
            pageController.Write("	case('popupUpdateComment'):");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            pageController.Write("	case('popupUpdateText'):");
            pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");
            // The transition is identified by id and removed through the MAIN frame without a
            // confirm dialog.
            pageController.Write("	case('popupRemoveTransitionWithoutConfirmation'):");
            pageController.Write("\t\tpopupRemoveTransitionWithoutConfirmation(args);");
            pageController.Write("\t\tbreak;");
            // The movie asks for its initial variables here. initCanvas runs its body only once
            // per page load, so repeated requests do nothing.
            pageController.Write("	case('initCanvasFlash'):");
            pageController.Write("		initCanvas();");
            pageController.Write("		break;");
            pageController.Write("	}");
            pageController.Write("}");

            // Opens a popup centered on the screen. For a 1280 by 1024 screen and a 575 by 390
            // window, left is 640 - 287.5 = 352.5 and top is 512 - 195 = 317. When the user agent
            // contains 'Mozilla/3' or 'MSIE 3', the coordinates stay undefined. The relative url
            // is prefixed with Helper.GetCurrentBaseUrl, and the window object is returned.
            pageController.Write("function openWinFromURL(url,name,lngWidth,lngHeight,bScroll) {");
            pageController.Write("	var xCoord;");
            pageController.Write("	var yCoord;");
            pageController.Write("	var strAgent=navigator.userAgent;");
            pageController.Write("	if (strAgent.indexOf('Mozilla/3')==-1 && strAgent.indexOf('MSIE 3')==-1)");
            pageController.Write("	{");
            pageController.Write("		xCoord=(screen.width/2 - (lngWidth/2));");
            pageController.Write("		yCoord=(screen.height/2 - (lngHeight/2));");
            pageController.Write("	}");
            pageController.Write("	oPopUp=open('" + Helper.GetCurrentBaseUrl(pageController) + "'+url,name,'top='+ yCoord +',left='+ xCoord +',directories=no,status=no,menubar=no,scrollbars='+bScroll+',resizable=yes,location=no,toolbar=no,width='+lngWidth+',height='+lngHeight);");
            pageController.Write("	if (strAgent.indexOf('MSIE 3')==-1) oPopUp.focus();");
            pageController.Write("	return oPopUp;");
            pageController.Write("}");
            // No window is opened and no size applies; only url is read. The base-prefixed URL is
            // loaded into the parent frame named MAIN, so this page must sit in a frameset whose
            // parent has such a frame.
            pageController.Write("function openHiddenWin(url,name,lngWidth,lngHeight,bScroll) {");
            pageController.Write("	parent.MAIN.location.href='" + Helper.GetCurrentBaseUrl(pageController) + "'+url;");
            pageController.Write("}");

            //Just after the flash have loaded this function is called and the variable that will appear in the flashControl is initialised
            pageController.Write("var blnCanvasFlashLoad = false;");

            // blnCanvasFlashLoad makes a second call return at once, so the movie gets its initial
            // variables only on the first request. Everything up to the closing brace is generated
            // into this function, including labels, URLs, assign types and the read-only flag
            // computed on the server.
            pageController.Write("function initCanvas() {");
            pageController.Write("if (blnCanvasFlashLoad == true)");
            pageController.Write("	return;");
            pageController.Write("blnCanvasFlashLoad = true;");
            // Help mode turns off editing operations and sets the help and zoom-cursor variables
            // before the tooltips are sent.
            if (blnDisplayHelp)
            {
                pageController.Write("setVariable('wfCanvas_strUserCanDoOperation','false');");
                pageController.Write("setVariable('wfCanvas_strHelpProcess','true');");
                pageController.Write("setVariable('wfCanvas_strCursorZoomMore','true');");
            }
            // Tooltip labels go in as plain text inside single-quoted literals, whereas the
            // confirm and alert texts pass through StringsHelper.FormatUnicodeStringToHexa first.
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


            //Tell the canvas design that xpdl load must be done
            pageController.Write("setVariable('wfCanvas_strReloadSchemaXML','true');");

            // These URLs are relative to "admin" plus the file name part of ScriptPath. randomNumber is
            // added as D so that each page load asks for a different URL; for example, 4821 gives
            // "&D=4821".
            pageController.Write("setVariable('wfCanvas_strxpdl_wf','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) + "?QUERY=XPDL_GET_FROM_DB&NO_REDIRECTION=Y&ID_PROCESS=" + intidProcess.ToString() + "&D=" + randomNumber.ToString() + "');");
            // The load URL has a different query from the get URL above and no D parameter. All
            // three URLs use the "admin" plus file-name form, so ScriptPath must contain a '/';
            // otherwise LastIndexOf gives -1 and Substring throws.
            pageController.Write("setVariable('wfCanvas_strxpdlPath','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) + "?QUERY=XPDL_LOAD&NO_REDIRECTION=Y&ID_PROCESS=" + intidProcess.ToString() + "');");
            // The save URL carries the same D value as the get URL, so both change together on
            // each page load.
            pageController.Write("setVariable('wfCanvas_strurlSavePosition','admin" + pageController.ScriptPath.Substring(pageController.ScriptPath.LastIndexOf('/')) + "?QUERY=XPDL_SET_INTO_DB&NO_REDIRECTION=Y&ID_PROCESS=" + intidProcess.ToString() + "&D=" + randomNumber.ToString() + "');");
            // The window name SAVE_LAYOUT is handed to the movie as a plain string.
            pageController.Write("setVariable('wfCanvas_strurlSavePositionWindow','SAVE_LAYOUT');");

            // Only the -1 produced by a missing ID_PROCESS marks a new process; any other value is
            // treated as an existing process here.
            if (intidProcess == -1)
            {
                pageController.Write("setVariable('wfCanvas_strNewProcess','YES');");
            }

            // Assign types are read after most of the script has been written. A database error
            // here writes its message at this point and returns without writing the rest of the
            // page.
            try { oAssignType = workflowsManager.GetActivityAssignTypes(); }
            catch (Exception objException)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), objException);
                if (oAssignType != null)
                {
                    oAssignType.Dispose();
                }
                return;
            }
            // The two builders grow in step. Each row appends its localized label (key
            // "AssignType" plus the id) to one and the raw id to the other, each followed by a
            // comma, so position i in both lists is the same assign type. For ids "1" and "2" the
            // id list becomes "1,2," before trimming.
            strbILabelAssignType = new StringBuilder();
            strbiDAssignType = new StringBuilder();
            // The DataSet must hold a table named WFACTIVITY_ASSIGN_TYPE with an ID_ASSIGN_TYPE
            // column. The Tables indexer returns null for an unknown name, and reading Rows from
            // null throws here.
            foreach (DataRow dr in oAssignType.Tables["WFACTIVITY_ASSIGN_TYPE"].Rows)
            {
                strbILabelAssignType.Append(pageController.GetLabel("AssignType" + DataAccess.GetStringFieldValue(dr,"ID_ASSIGN_TYPE")) + ",");
                strbiDAssignType.Append(DataAccess.GetStringFieldValue(dr, "ID_ASSIGN_TYPE") + ",");
            }

            // The DataSet is disposed as soon as both strings are built; nothing after this reads
            // it.
            oAssignType.Dispose();

            // Each row adds one comma to each builder, so checking one length covers both. With
            // rows, the final comma is removed from each ("1,2," becomes "1,2"); with no rows,
            // both stay empty and are sent as "".
            if (strbILabelAssignType.Length > 0)
            {
                strbILabelAssignType.Remove(strbILabelAssignType.Length - 1, 1);
                strbiDAssignType.Remove(strbiDAssignType.Length - 1, 1);
            }

            // Both lists go to the movie inside double-quoted literals, and they must be read
            // together by index.
            pageController.Write("setVariable('wfCanvas_strLabelAssignType',\"" + strbILabelAssignType.ToString() + "\");");
            pageController.Write("setVariable('wfCanvas_strIdAssignType',\"" + strbiDAssignType.ToString() + "\");");
            pageController.Write("setVariable('wfCanvas_strActivityTooltip',\"" + pageController.GetLabel("ProcessWorkflowFlashToolTipActivity1") + "\");");
            // Each exception tooltip is a fixed prefix such as TIMEOUT or CANCEL, a colon and then
            // the localized label, for example "TIMEOUT:" followed by the timeout text.
            pageController.Write("setVariable('wfCanvas_strExceptionTimeoutTooltip',\"TIMEOUT:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionTimeout") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionCancelTooltip',\"CANCEL:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionCancel") + "\");\t");
            pageController.Write("setVariable('wfCanvas_strExceptionErrorTooltip',\"ERROR:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionError") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionErrorAssignmentTooltip',\"ASSIGNMENT_ERROR:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionErrorAssignment") + "\");");
            pageController.Write("setVariable('wfCanvas_strExceptionDefaultExceptionTooltip',\"DEFAULTEXCEPTION:" + pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionDefault") + "\");");
            // The read-only result from the start of the method is sent as the string 'true' or
            // 'false'.
            pageController.Write("setVariable('wfCanvas_strProcessReadOnly','" + (blnReadOnly ? "true" : "false") + "');");
            pageController.Write("setVariable('wfCanvas_strCommentDefaultText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipCommentDefaultText") + "');");
            pageController.Write("setVariable('wfCanvas_strTextDefaultText','" + pageController.GetLabel("ProcessWorkflowFlashToolTipTextDefaultText") + "');");
            // Closes initCanvas; the functions after it are not covered by the one-time guard.
            pageController.Write("}");

            // Toggles wfCanvas_strCursorOnFrame between 'true' and 'false' according to the value
            // read from the movie. Any exception, for example from a movie that lacks getVariable,
            // is caught by the empty catch.
            pageController.Write("function reloadCursor(){");
            pageController.Write("try{");
            pageController.Write("	if (typeof(wfCanvas)!='undefined') {");
            pageController.Write("		var strCursorOnframe = wfCanvas.getVariable('wfCanvas_strCursorOnFrame');");
            pageController.Write("		if(strCursorOnframe=='true'){");
            pageController.Write("			setVariable('wfCanvas_strCursorOnFrame','false');");
            pageController.Write("		}");
            pageController.Write("		else");
            pageController.Write("		{");
            pageController.Write("			setVariable('wfCanvas_strCursorOnFrame','true');");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("}catch(exc){}");
            pageController.Write("}");


            // Asks the movie to reload the schema by setting the same flag that initCanvas sets at
            // startup.
            pageController.Write("function refreshPage(){");
            pageController.Write("	setVariable('wfCanvas_strReloadSchemaXML','true');");
            pageController.Write("}");

            // The descriptive fields are set first and wfCanvas_strSucessAddActivity last, so
            // every field is already in the movie when the success value changes.
            pageController.Write("function addNewActivity(strSucessAddActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion, strActivityIconSize, strAllActivities){");
            pageController.Write("	setVariable('wfCanvas_strOldActivityFlashCaption',stroldActivityCaption);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityCaption',strNewActivityCaption);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityParticipant',strNewParticipant);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityDescription',strNewActivityDescription);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityAssignType',strNewActivityAssignType);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityType',strActivityType);");
            pageController.Write("	setVariable('wfCanvas_strSubProcess',strSubProcess);");
            pageController.Write("  setVariable('wfCanvas_strActivityIconSize', strActivityIconSize);");
            pageController.Write("  setVariable('wfCanvas_strAllActivityIcon', strAllActivities);");
            pageController.Write("	setVariable('wfCanvas_strSucessAddActivity',strSucessAddActivity);");
            pageController.Write("}");

            // Same sequence as addNewActivity without the icon size and activity list, ending with
            // wfCanvas_strSucessDuplicateActivity.
            pageController.Write("function duplicateActivity(strSucessDuplicateActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion){");
            pageController.Write("	setVariable('wfCanvas_strOldActivityFlashCaption',stroldActivityCaption);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityCaption',strNewActivityCaption);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityParticipant',strNewParticipant);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityDescription',strNewActivityDescription);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityAssignType',strNewActivityAssignType);");
            pageController.Write("	setVariable('wfCanvas_strNewActivityType',strActivityType);");
            pageController.Write("	setVariable('wfCanvas_strSubProcess',strSubProcess);");
            pageController.Write("	setVariable('wfCanvas_strSucessDuplicateActivity',strSucessDuplicateActivity);");
            pageController.Write("}");


            // Participant data goes to the movie in five separate variables;
            // wfCanvas_strAddParticipant carries the name.
            pageController.Write("function addNewParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strParticipantGlobalScope){");
            pageController.Write("	setVariable('wfCanvas_strAddParticipant',strParticipant);");
            pageController.Write("	setVariable('wfCanvas_strParticipantDescription',strParticipantDescription);");
            pageController.Write("	setVariable('wfCanvas_strParticipantRole',strParticipantRole);");
            pageController.Write("	setVariable('wfCanvas_strParticipantType',strParticipantType);");
            pageController.Write("	setVariable('wfCanvas_strParticipantGlobalScope',strParticipantGlobalScope);");
            pageController.Write("}");
            // An update uses wfCanvas_strParticipant rather than wfCanvas_strAddParticipant, and
            // it also passes the value for wfCanvas_strUserCanDoOperation.
            pageController.Write("function updateParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strUserCanDoOperation){");
            pageController.Write("	setVariable('wfCanvas_strParticipant', strParticipant);");
            pageController.Write("	setVariable('wfCanvas_strParticipantDescription', strParticipantDescription);");
            pageController.Write("	setVariable('wfCanvas_strParticipantRole', strParticipantRole);");
            pageController.Write("	setVariable('wfCanvas_strParticipantType', strParticipantType);");
            pageController.Write("	setVariable('wfCanvas_strUserCanDoOperation', strUserCanDoOperation);");
            pageController.Write("}");
            // Puts the removed participant's name into wfCanvas_strRemoveParticipant, the same
            // variable that removeParticipant fills with 'true' or 'false'.
            pageController.Write("function removeParticipantFromDalviVio(strParticipant, strUserCanDoOperation){");
            pageController.Write("	setVariable('wfCanvas_strRemoveParticipant', strParticipant);");
            pageController.Write("	setVariable('wfCanvas_strUserCanDoOperation', strUserCanDoOperation);");
            pageController.Write("}");
            // args holds the participant name and the global-scope flag separated by a comma.
            // After confirmation, the deletion request goes to the MAIN frame with the CSRF token,
            // and 'true' is sent to the movie right away without waiting for the server. On
            // cancel, 'false' is sent.
            pageController.Write("function removeParticipant(args){");
            pageController.Write("  var arrayOfStrings = args.split(',');");
            pageController.Write("  if (confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertParticipantDeletion")) + "\")) {");
            pageController.Write("    openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_SAVE&ID_PROCESS=" + intidProcess.ToString() + "&ID_FOLDER=" + intIdFolder.ToString() + "&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + csrfToken + "&DEL_REQUEST=Y&PARTICIPANT_NAME='+arrayOfStrings[0]+'&GLOBAL_SCOPE='+arrayOfStrings[1],'WinParticipant',555,528,true);");
            pageController.Write("	  setVariable('wfCanvas_strRemoveParticipant','true');");
            pageController.Write("  } else {");
            pageController.Write("	  setVariable('wfCanvas_strRemoveParticipant','false');");
            pageController.Write("  }");
            pageController.Write("}");

            // Sets the transition id and both activity captions before the condition text and
            // success value; addNewCondition below sets the same variables in the same order.
            pageController.Write("function addNewConditionFromDalviVio(strSucessCondition,strCondition,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, intIdTransition ){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityFromCaption',strConditionTransitionActivityFrom);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityToCaption',strConditionTransitionActivityTo);");
            pageController.Write("	setVariable('wfCanvas_strCondition',strCondition);");
            pageController.Write("	setVariable('wfCanvas_strSucessAddCondition',strSucessCondition);");
            pageController.Write("}");


            // Same shape as the condition version but writes wfCanvas_strException and
            // wfCanvas_strSucessAddException; addNewException below sets the same variables in the
            // same order.
            pageController.Write("function addNewExceptionFromDalviVio(strSucessException,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, intIdTransition ){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityFromCaption',strConditionTransitionActivityFrom);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityToCaption',strConditionTransitionActivityTo);");
            pageController.Write("	setVariable('wfCanvas_strException',strException);");
            pageController.Write("	setVariable('wfCanvas_strSucessAddException',strSucessException);");
            pageController.Write("}");


            // Has the same effect as updateException below: transition id, exception text, then
            // the update value.
            pageController.Write("function updateExceptionFromWfgen(strSucessException,strException,intIdTransition){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strException',strException);");
            pageController.Write("	setVariable('wfCanvas_strUpdateException',strSucessException);");
            pageController.Write("}");

            pageController.Write("function addNewException(strSucessCondition,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, intIdTransition ){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityFromCaption',strConditionTransitionActivityFrom);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityToCaption',strConditionTransitionActivityTo);");
            pageController.Write("	setVariable('wfCanvas_strException',strException);");
            pageController.Write("	setVariable('wfCanvas_strSucessAddException',strSucessCondition);");
            pageController.Write("}");

            pageController.Write("function updateException(strSucessException,strException,intIdTransition){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strException',strException);");
            pageController.Write("	setVariable('wfCanvas_strUpdateException',strSucessException);");
            pageController.Write("}");

            pageController.Write("function addNewCondition(strSucessCondition,strCondition,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, intIdTransition ){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityFromCaption',strConditionTransitionActivityFrom);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioConditionTransitionActivityToCaption',strConditionTransitionActivityTo);");
            pageController.Write("	setVariable('wfCanvas_strCondition',strCondition);");
            pageController.Write("	setVariable('wfCanvas_strSucessAddCondition',strSucessCondition);");
            pageController.Write("}");

            // An update leaves the activity captions alone and sends only the id, the condition
            // text and the success value, the last one last.
            pageController.Write("function updateCondition(strSucessCondition,strCondition,intIdTransition){");
            pageController.Write("	setVariable('strWfgen_TransitionId',intIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strCondition',strCondition);");
            pageController.Write("	setVariable('wfCanvas_strUpdateCondition',strSucessCondition);");
            pageController.Write("}");

            // Only the name is sent; the DalviVio variant below also sends the start and end
            // activity identifiers before the name.
            pageController.Write("function addNewTransition(strTansitionName){");
            pageController.Write("	setVariable('wfCanvas_strNewTransition',strTansitionName);");
            pageController.Write("}");

            pageController.Write("function addNewTransitionFromDalviVio(strTansitionName,intIdTransitionStart,intIdTransitionEnd){");
            pageController.Write("	setVariable('wfCanvas_strTransitionActivitystart',intIdTransitionStart);");
            pageController.Write("	setVariable('wfCanvas_strTransitionActivityEnd',intIdTransitionEnd);");
            pageController.Write("	setVariable('wfCanvas_strNewTransition',strTansitionName);");
            pageController.Write("}");

            // setTimeout with 0 runs updateCursor after the current call returns rather than
            // during it.
            pageController.Write("function wfCanvasFlashCursorVisible(){");
            pageController.Write("	setTimeout('updateCursor()',0);");
            pageController.Write("}");

            // Because of the 500 ms delay, wfCanvas_blnAddUpdateActivity is set half a second
            // after this call, through changeAddUpdateActivity.
            pageController.Write("function wfCanvas_blnAddUpdateActivity(){");
            pageController.Write("	setTimeout('changeAddUpdateActivity()',500);");
            pageController.Write("}");

            pageController.Write("function changeAddUpdateActivity() {");
            pageController.Write("	setVariable('wfCanvas_blnAddUpdateActivity','true');");
            pageController.Write("}");

            // Hiding sets wfCanvas_strhideCursor immediately, whereas showing goes through the
            // deferred updateCursor.
            pageController.Write("function wfCanvasFlashCursorInVisible(){");
            pageController.Write("	setVariable('wfCanvas_strhideCursor','true');");
            pageController.Write("}");

            pageController.Write("function updateCursor() {");
            pageController.Write("	setVariable('wfCanvas_strhideCursor','false');");
            pageController.Write("}");

            pageController.Write("function addComment(strCommentId){");
            pageController.Write("	setVariable('wfCanvas_strNewComment',strCommentId);");
            pageController.Write("}");
            // The value goes to wfCanvas_strNewText rather than the comment variable, despite the
            // shared parameter name.
            pageController.Write("function addText(strCommentId){");
            pageController.Write("	setVariable('wfCanvas_strNewText',strCommentId);");
            pageController.Write("}");


            // args is split on ';'. When it contains '_END;', it names an end activity followed by
            // transition ids: "X_END;12;15" gives ["X_END","12","15"], the loop builds ",12,15",
            // and substring(1) leaves "12,15" for ID_TRANSITION. Any other args is treated as one
            // activity name.
            pageController.Write("function removeActivity(args){");
            pageController.Write("	var arrayElemActivity");
            pageController.Write("	arrayElemActivity = args.split(';')");
            pageController.Write("	if (args.indexOf('_END;')!=-1){");
            // After confirmation the transition removal is sent to MAIN and 'true' is reported to
            // the movie at once; cancelling reports 'false'.
            pageController.Write("		if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertEndDeletion")) + "\")){");
            pageController.Write("			if (arrayElemActivity.length>1){");
            pageController.Write("				var stridTransition='';");
            pageController.Write("				for (var inti = 1; inti <arrayElemActivity.length ; inti++) {");
            pageController.Write("					stridTransition=stridTransition+','+arrayElemActivity[inti];");
            pageController.Write("				}");
            pageController.Write("				stridTransition=stridTransition.substring(1,stridTransition.length)");
            pageController.Write("				openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&ID_TRANSITION='+stridTransition+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");
            pageController.Write("				setVariable('wfCanvas_strRemoveActivity','true');");
            pageController.Write("			}");
            pageController.Write("			else{");
            pageController.Write("				setVariable('wfCanvas_strRemoveActivity','true');");
            pageController.Write("				setVariable('wfCanvas_strUserCanDoOperation','true');");
            pageController.Write("				setVariable('wfCanvas_strhideCursor','false');");
            pageController.Write("			}");
            pageController.Write("		}else{");
            pageController.Write("			setVariable('wfCanvas_strRemoveActivity','false');");
            pageController.Write("		}");
            pageController.Write("	}else{");
            // This label is inserted without FormatUnicodeStringToHexa, and replace swaps only the
            // first "{0}" for the activity name.
            pageController.Write("		var msg = new String(\"" + pageController.GetLabel("ProcessWorkflowFlashAlertActionDeletion") + "\")");
            pageController.Write("		if(confirm(msg.replace(\"{0}\",args))){");
            // A confirmed ordinary activity is deleted through MAIN with DELETE_FROM_FLASH=Y.
            // Unlike the end case, this branch sends no 'true'; removeActivityState is the
            // function that reports success or failure to the movie.
            pageController.Write("			openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY='+args+'&DELETE_FROM_FLASH=Y','WinActivity',600,400,true);");
            pageController.Write("		}else{");
            pageController.Write("			setVariable('wfCanvas_strRemoveActivity','false');");
            pageController.Write("		}");
            pageController.Write("	}");
            pageController.Write("}");

            // Reports a deletion result. On failure, the movie gets 'false' and the user sees the
            // cannot-delete message.
            pageController.Write("function removeActivityState(blnSuccessRemoveActivity){");
            pageController.Write("	if (blnSuccessRemoveActivity){");
            pageController.Write("			setVariable('wfCanvas_strRemoveActivity','true');");
            pageController.Write("	}else{");
            pageController.Write("			setVariable('wfCanvas_strRemoveActivity','false');");
            pageController.Write("			alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertCantActionDeletion")) + "\");");
            pageController.Write("	}");
            pageController.Write("}");

            // args holds the source and target activity names. Confirmation sends the removal to
            // MAIN and reports 'true' at once; cancel reports 'false'.
            pageController.Write("function removeTransition(args){");
            pageController.Write("	var arrayOfStrings = args.split(',');");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTransitionDeletion")) + "\")){");
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");
            pageController.Write("		setVariable('wfCanvas_strRemoveTransition','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveTransition','false');");
            pageController.Write("	}");
            pageController.Write("}");
            // Removes by transition id, with no dialog and no value sent back to the movie.
            pageController.Write("function popupRemoveTransitionWithoutConfirmation(args){");
            pageController.Write("  openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&ID_TRANSITION='+args+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");
            pageController.Write("}");

            // Same request as removeTransition, but the confirm text is the loop message and the
            // answer goes to wfCanvas_strRemoveTransitionLoop.
            pageController.Write("function removeTransitionBuckle(args){");
            pageController.Write("	var arrayOfStrings = args.split(',');");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertLoopDeletion")) + "\")){");
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + intidProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");
            pageController.Write("		setVariable('wfCanvas_strRemoveTransitionLoop','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveTransitionLoop','false');");
            pageController.Write("	}");
            pageController.Write("}");


            // Sets the reload flag and both activity values before wfCanvas_strRemoveTransition,
            // so the removal flag is the last variable written.
            pageController.Write("function removeTransitionFromDalviVio(strTransitionId, strDalviVioActivitystart,strDalviVioActivityend){");
            pageController.Write("	setVariable('wfCanvas_strReloadCanvas','true');");
            pageController.Write("	setVariable('wfCanvas_strDalviVioActivityStart',strDalviVioActivitystart);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioActivityEnd',strDalviVioActivityend);");
            pageController.Write("	setVariable('wfCanvas_strRemoveTransition','true');");
            pageController.Write("}");

            // No server request is made; only the movie's flag is set from the user's answer.
            pageController.Write("function removeBreakPoints(){");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertBreakPointsDeletion")) + "\")){");
            pageController.Write("		setVariable('wfCanvas_strRemoveBreakPointsTransition','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveBreakPointsTransition','false');");
            pageController.Write("	}");
            pageController.Write("}");
            // args holds the transition id and a CONDITION_LENGTH value. The request goes to MAIN,
            // and 'true' is reported immediately.
            pageController.Write("function removeCondition(args){");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertConditionDeletion")) + "\")){");
            pageController.Write("		var arrayOfStrings = args.split(',');");
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=XPDL_REMOVECONDITION&ID_PROCESS=" + intidProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&CONDITION_LENGTH='+arrayOfStrings[1],'WinActivity',600,350,true);");
            pageController.Write("		setVariable('wfCanvas_strRemoveCondition','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveCondition','false');");
            pageController.Write("	}");
            pageController.Write("}");

            // Exceptions are removed with the same XPDL_REMOVECONDITION query and report through
            // the same wfCanvas_strRemoveCondition variable as conditions; only the confirm text
            // differs.
            pageController.Write("function removeException(args){");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertExceptionDeletion")) + "\")){");
            pageController.Write("		var arrayOfStrings = args.split(',');\t");
            pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=XPDL_REMOVECONDITION&ID_PROCESS=" + intidProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&CONDITION_LENGTH='+arrayOfStrings[1],'WinActivity',600,350,true);");
            pageController.Write("		setVariable('wfCanvas_strRemoveCondition','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveCondition','false');");
            pageController.Write("	}");
            pageController.Write("}");

            // Writes the transition id and both activities before setting
            // wfCanvas_strRemoveCondition to 'true'.
            pageController.Write("function removeConditionFromDalvivio(strwfgenIdTransition, strActivityStart,strActivityEnd ){");
            pageController.Write("	setVariable('strWfgen_TransitionId',strwfgenIdTransition);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioActivityStart',strActivityStart);");
            pageController.Write("	setVariable('wfCanvas_strDalviVioActivityEnd',strActivityEnd);");
            pageController.Write("	setVariable('wfCanvas_strRemoveCondition','true');");
            pageController.Write("}\t");

            // No server request is made here. Whichever answer the user gives,
            // wfCanvas_strUserCanDoOperation is set to 'true'. The popupRemoveComment case then
            // posts FORM_PROCESS_UPDATE.
            pageController.Write("function removeComment(args){");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertCommentDeletion")) + "\")){");
            pageController.Write("		setVariable('wfCanvas_strRemoveComment','true');");
            pageController.Write("		setVariable('wfCanvas_strUserCanDoOperation','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveComment','false');");
            pageController.Write("		setVariable('wfCanvas_strUserCanDoOperation','true');");
            pageController.Write("	}");
            pageController.Write("}");
            // Text removal uses the same wfCanvas_strRemoveComment variable as comment removal;
            // only the confirm text differs.
            pageController.Write("function removeText(args){");
            pageController.Write("	if(confirm(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTextDeletion")) + "\")){");
            pageController.Write("		setVariable('wfCanvas_strRemoveComment','true');");
            pageController.Write("		setVariable('wfCanvas_strUserCanDoOperation','true');");
            pageController.Write("	}else {");
            pageController.Write("		setVariable('wfCanvas_strRemoveComment','false');");
            pageController.Write("		setVariable('wfCanvas_strUserCanDoOperation','true');");
            pageController.Write("	}");
            pageController.Write("}");
            // Passes its argument straight through, so the caller supplies the 'true' or 'false'
            // string.
            pageController.Write("function hideCursor(hideCursor){");
            pageController.Write("  setVariable('wfCanvas_strhideCursor', hideCursor);");
            pageController.Write("}");

            pageController.Write("function userCanDoOperation(canDoOperation){");
            pageController.Write("  setVariable('wfCanvas_strUserCanDoOperation', canDoOperation);");
            pageController.Write("}");

            // Receives 'true' from the participant-switch case when the user cancels.
            pageController.Write("function cancelActivityParticipantUpdate(canceled){");
            pageController.Write("     setVariable('wfCanvas_strCancelActivityParticipantUpdate', canceled);");
            pageController.Write("}");

            // Zoom requests set a 'true' flag; nothing in this page sets it back.
            pageController.Write("function wfCanvasZoomMore(){");
            pageController.Write("	setVariable('wfCanvas_strZoomMore','true');");
            pageController.Write("}");

            pageController.Write("function wfCanvasZoomLess(){");
            pageController.Write("	setVariable('wfCanvas_strZoomLess','true');");
            pageController.Write("}");
            pageController.Write("</script>");

            // Closes the head opened by BuildHtmlHeader; the body starts below.
            pageController.Write("</head>");
            // '|' on two bools evaluates both sides and gives the same result as '||' here. Help
            // or form-designer mode gets a white borderless body; otherwise the body is grey with
            // a 1px border and margin.
            if (blnDisplayHelp | blnDisplayFormDesigner)
            {
                pageController.Write("<body style=\"background-color:white;border-width:0px;margin:0px;\">");
            }
            else
            {
                pageController.Write("<body style=\"background-color:#D4D0C8;border-width:1px;margin:1px;\">");
            }

            // The movie URL is ApplicationFlashPath followed by wfCanvas.swf.
            strUrl = pageController.ApplicationFlashPath + "wfCanvas.swf";
            // strFileUrl is the base URL plus ScriptPath up to its last '/', so
            // "/app/admin/page.aspx" contributes "/app/admin". For a ScriptPath with no '/',
            // LastIndexOf returns -1 and Substring(0, -1) throws.
            strFileUrl = Helper.GetCurrentBaseUrl(pageController) + pageController.ScriptPath.Substring(0, pageController.ScriptPath.LastIndexOf('/'));

            pageController.Write("<script language=\"JavaScript\" type=\"text/javascript\">");
            // With detection on, the movie is embedded only when DetectFlashVer(8, 0, 0) is true;
            // otherwise a fixed message with a download link is written in its place.
            if (pageController.ApplicationEnableFlashDetection)
            {
                pageController.Write("var hasRequestedVersion = DetectFlashVer(8, 0, 0);");
                pageController.Write("if (hasRequestedVersion) {");
                // if we've detected an acceptable version
                // embed the Flash Content SWF when all tests are passed
                if (pageController.Request["HTTPS"] == null || pageController.Request["HTTPS"].ToUpper() != "ON")
                {
                    // Request["HTTPS"] is looked up across the request collections, including
                    // server variables. When it is missing or not "ON" after ToUpper, the last
                    // argument is true; on HTTPS it is false.
                    pageController.Write("  ShowFlashControl('" + strUrl + "', '" + strFileUrl + "', 'wfCanvas', true);");
                }
                else
                {
                    pageController.Write("  ShowFlashControl('" + strUrl + "', '" + strFileUrl + "', 'wfCanvas', false);");
                }

                pageController.Write("}");
                pageController.Write("else");
                pageController.Write("{");
                // This text is not taken from the label set, unlike the other messages on the
                // page.
                pageController.Write("  var alternateContent = 'The graphical workflow designer requires Adobe Flash Player version 8 or over. <a href=\"http://www.adobe.com/go/getflash/\" target=\"_blank\">Get Flash</a>';");
                pageController.Write("  document.write(alternateContent);");
                pageController.Write("}");
            }
            else
            {
                // Without detection the movie is embedded unconditionally, with the same HTTPS
                // rule for the last argument.
                if (pageController.Request["HTTPS"] == null || pageController.Request["HTTPS"].ToUpper() != "ON")
                {
                    pageController.Write("  ShowFlashControl('" + strUrl + "', '" + strFileUrl + "', 'wfCanvas', true);");
                }
                else
                {
                    pageController.Write("  ShowFlashControl('" + strUrl + "', '" + strFileUrl + "', 'wfCanvas', false);");
                }
            }
            pageController.Write("</script>");

            // FORM_COMMENT posts to ScriptPath in the MAIN frame with the lookup query and empty
            // comment fields; none of the script generated above submits it.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_COMMENT\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"MAIN\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_DBLOOKUP");
            pageController.RegisterHiddenField("ID_PROCESS", intidProcess);

            pageController.RegisterHiddenField("UPDATE_TEXT", "NO");
            pageController.RegisterHiddenField("UPDATE_COMMENT", "NO");
            pageController.RegisterHiddenField("ID_COMMENT", string.Empty);
            pageController.RegisterHiddenField("COMMENT", string.Empty);
            pageController.Write("</form>");

            // Eight command cases submit FORM_PROCESS_UPDATE by id, from comment and text changes
            // to layout saves. It carries only QUERY=XPDL_UPDATEPROCESS and ID_PROCESS, and it
            // posts to MAIN.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS_UPDATE\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"MAIN\">", false);
            pageController.RegisterHiddenField("QUERY", "XPDL_UPDATEPROCESS");
            pageController.RegisterHiddenField("ID_PROCESS", intidProcess);
            pageController.Write("</form>");

            // The newxml case fills this form's xml field and submits it, so the XML opens in a
            // new window.
            pageController.Write("<form style=\"margin:0px\" id=\"SHOWXML\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"_blank\">", false);
            pageController.RegisterHiddenField("QUERY", "SHOW_XML");
            pageController.RegisterHiddenField("xml", string.Empty);
            pageController.Write("</form>");

            // Ends the document that BuildHtmlHeader began.
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

    }
}
