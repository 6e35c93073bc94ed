/*
 * Renders the browser-side workflow diagram designer for the single process named by the
 * ID_PROCESS request parameter, written out as one HTML5 page through the PageController.
 * WfCanvas_Show first reads the request parameters and looks up the process folder, a token and
 * the read-only state. It then writes, in a fixed order, the header, JavaScript label tables,
 * endpoint URL globals, stylesheet and script includes, a command dispatcher with its helper
 * functions, the toolbar and canvas markup, hidden forms and drop-downs. Server values such as the
 * process id, folder id, token and read-only flag are baked into the emitted script as literals at
 * render time. The emitted wfCanvas_DoFSCommand switch turns designer commands into dialogs,
 * MAIN-frame navigations or AJAX calls to ScriptPath queries, while thin forwarders route results
 * back into wfd.comm and reach the grandparent window through parent.parent.
 */
using System;
using System.Configuration;
using System.Web.UI;
using System.Diagnostics;

using Selnotec.Workflow.Web.UI;
using Selnotec.Workflow.Processes.Design;

using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
	using StringsHelper = Selnotec.My.Text.StringsHelper;

	public partial class ProcessWorkflowPages
	{
		/// <summary>
		/// Writes the whole response for one request and returns nothing. The only return before
		/// the end follows a failed read-only lookup, and then only an error message is written.
		/// Past that point the script and markup skeleton is always written; only the license,
		/// FORM_DESIGNER and mobile-device checks change parts of it.
		/// </summary>
		public static void WfCanvas_Show(PageController pageController)
		{
			// -1 is the fallback handed to GetInt32HttpParameter. Whatever value results is
			// embedded with ToString in every server URL and hidden ID_PROCESS field the page
			// emits, so a fallback shows up there as ID_PROCESS=-1.
			int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            // Later tests compare this value only to the exact literals "N" and "Y". Trace: "N"
            // gives the full toolbar and a working modification indicator. "Y" drops the print,
            // tools-label and fullscreen cells, adds the toolBarFormDesigner class and makes
            // setWFDModification empty. Any other value, such as "y", gets the empty
            // setWFDModification and the reduced toolbar but not the toolBarFormDesigner class,
            // because each test checks a single literal.
            string formDesigner = pageController.GetHttpParameter("FORM_DESIGNER", "N");

			// Built from the controller's provider name and connection string. This one manager
			// serves both lookups below: the folder id and the read-only flag.
			ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName,pageController.DatabaseConnectionString);
			// idFolder is used only in participant URLs, the inline participant-description save
			// and the participant reorder query. It is fetched outside the try below, so a failure
			// here does not produce the error page that the read-only check writes.
			int idFolder = processWorkflowsManager.GetProcessFolderIdentifier(idProcess);

            // The token is embedded as WFGEN_CSRF_TOKEN in exactly three emitted URLs: participant
            // select, participant form and participant delete. No other query written by this page
            // carries it.
            string strCsrfToken = pageController.GetDalviVioCsrfToken(true);

			// Assigned only inside the try. The catch always returns, so the definite-assignment
			// rule is satisfied and bReadOnly holds a real value wherever the page continues.
			bool bReadOnly;
            try
            {
                // Queried before anything is written. If it throws, the response contains only the
                // error message instead of a half-built page.
                bReadOnly = processWorkflowsManager.IsProcessReadOnly(idProcess);
            }
            catch (Exception exc)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"),
                                                 pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                // Returning here means no header, script, toolbar or form follows the error
                // message.
                return;
            }

			// The generator is created with the default constructor on each request.
			Random rnd = new Random();
			// Next(1000, 10000) excludes its upper bound, so the value lies between 1000 and 9999.
			// It becomes the D parameter on strUrlSavePosition and urlGetXpdlFromDB only, so those
			// two URLs differ from one render to the next, while urlGetXpdlLoad stays identical
			// for a given process.
			long RandomNumber = rnd.Next(1000,10000);			

			// HTML HEADER
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"),
                                                false, false, true, "HTML 5", false, true, true,"");

            // Dialog
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            // External scripts
            pageController.Write("<script>");
            // Emits a function that returns the AdministrationRestrictNamesToAnsi property wrapped
            // in single quotes. Client code therefore receives the property's ToString text as a
            // string rather than a boolean or number. A global further down copies that result
            // once, when this block runs.
            pageController.Write("var GetAdministrationRestrictNamesToAnsi = function(){");
            pageController.Write("  return '" + pageController.AdministrationRestrictNamesToAnsi.ToString() + "';");
            pageController.Write("}");

            // Labels
            pageController.Write("var LabelsHtml5 = new Array();");
            
            // HTML5 Tooltip Labels
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipNameLabel")) + "\";");
            // Every entry follows one pattern. The key is used both as the array index and as the
            // GetLabel key, and the localized text passes through
            // StringsHelper.FormatUnicodeStringToHexa before being wrapped in double quotes.
            // Adding a label means writing the same key twice on one line. LabelsHtml5 is created
            // with new Array() but indexed by strings, so it works as a property bag and its
            // length stays 0. A key not written here reads as undefined in JavaScript.
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDescriptionLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDescriptionLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipSubProcessNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipSubProcessNameLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipAssignTypeLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipAssignTypeLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantSystem\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantSystem")) + "\";");
            
            // Assignment-type labels use the key prefix AssignType followed by the assignment
            // name, the same text used for the GetLabel key. Each one is a separate hard-coded
            // line, so a new assignment type needs its own line here before a lookup by that key
            // returns text.
            pageController.Write("LabelsHtml5[\"AssignTypePULL\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePULL")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_HUMAN\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_SYSTEM\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_SYSTEM")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYCOORD\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYCOORD")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYINITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYINITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS_MANAGER")) + "\";");

            // Exception tooltip texts keep their key names unchanged, in the same LabelsHtml5 bag
            // as the HTML5 tooltips. The client sees them only by these exact keys.
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionTimeout\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionTimeout")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionCancel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionError")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionErrorAssignment\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionErrorAssignment")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionDefault\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionDefault")) + "\";");

            // Tooltip texts for the drag-and-drop palette entries, one line per entry kind.
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDragAndDropAction\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDragAndDropAction")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDragAndDropSynchronization\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDragAndDropSynchronization")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDragAndDropEnd\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDragAndDropEnd")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDragAndDropComment\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDragAndDropComment")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDragAndDropText\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDragAndDropText")) + "\";");

            // Canvas size tooltips, followed by the colour-picker titles for swimlane, panel and
            // background.
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipMaximizeCanvas\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipMaximizeCanvas")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipDefaultCanvas\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipDefaultCanvas")) + "\";");

            pageController.Write("LabelsHtml5[\"ProcessWorkflowTitleSwimLaneColor\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowTitleSwimLaneColor")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowTitlePanelColor\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowTitlePanelColor")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowTitleBackgroundColor\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowTitleBackgroundColor")) + "\";");

            // Texts for both states of the full-screen toggle. Both are written, so the client can
            // switch captions without another request.
            pageController.Write("LabelsHtml5[\"ProcessMenuFullScreen\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuFullScreen")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessMenuExitFullScreen\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuExitFullScreen")) + "\";");
           
            // A second property bag, kept apart from LabelsHtml5, for dialog buttons, titles and
            // name-validation errors. ProcessWorkflowDesignTitleDialogWarning appears here and is
            // also inlined directly into the participant-switch confirmation further down.
            pageController.Write("var LabelsPopup = new Array();");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignTitleDialogWarning\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignTitleDialogConfirmDeletion\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignTitleDialogConfirmSave\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmSave")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessDialogTitleError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\";");
            // The two name-validation messages, for an invalid name and for a name that is not
            // unique.
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignErrorInValidName\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignErrorInValidName")) + "\";");
            pageController.Write("LabelsPopup[\"ProcessWorkflowDesignErrorNameNotUnique\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignErrorNameNotUnique")) + "\";");
			
			// URLs
			// Save the diagram position
            pageController.Write("var strUrlSavePosition  = '" + pageController.ScriptPath + "?QUERY=XPDL_SET_INTO_DB&NO_REDIRECTION=Y&ID_PROCESS=" + idProcess.ToString() + "&D=" + RandomNumber.ToString() + "'");

			// Method call
			pageController.Write("var strUrlSavePositionWindow = 'SAVE_LAYOUT';");
			// Unlike the other URL globals, this one holds ScriptPath with no query string at all.
			pageController.Write("var strDalviVioUrl = '" + pageController.ScriptPath + "' ");

			// Runs the accessor defined at the top of this block, so the global holds the same
			// quoted string text.
			pageController.Write("var AdministrationRestrictNamesToAnsi = GetAdministrationRestrictNamesToAnsi(); ");
			// Both XPDL URLs send NO_REDIRECTION=Y. Only this one carries the per-render D value;
			// urlGetXpdlLoad on the next line does not.
			pageController.Write("var urlGetXpdlFromDB = '" + pageController.ScriptPath + "?QUERY=XPDL_GET_FROM_DB&NO_REDIRECTION=Y&ID_PROCESS=" + idProcess.ToString() + "&D=" + RandomNumber.ToString() + "'");
            pageController.Write("var urlGetXpdlLoad = '" + pageController.ScriptPath + "?QUERY=XPDL_LOAD&NO_REDIRECTION=Y&ID_PROCESS=" + idProcess.ToString() + "'");
            
            // Exposes, as page globals, the same folder paths the server uses for the includes
            // below.
            pageController.Write("var jsCommonFolderPath = '" + pageController.JsCommonFolderPath + "'");
            pageController.Write("var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            
            // Closes the first script block. Browsers run classic script elements in document
            // order, so every global defined above already exists when the included files below
            // are parsed.
            pageController.Write("</script>");

            // WFD and common stylesheets
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/jquery.dropdown.min.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
            // Each stylesheet URL ends with ?v= plus pageController.Version, so the URLs change
            // whenever Version changes. All of them come from the joint folder except dialog.css,
            // which comes from CssCommonFolderPath.
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/rappid.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/bpmn.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/common.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/admin.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");

            // WFD scripts import
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/config.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // Order matters here. jQuery, lodash and Backbone load before the diagram library
            // bundle and the designer modules, and jquery-ui loads after jQuery. Because classic
            // scripts run in the order written, each later file can use what the earlier ones
            // defined. config.js runs first, before jQuery.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/jquery.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/lodash.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/backbone-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/rappid.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery-ui.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/keyboard.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/customShapes.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/jointUtil.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // The designer modules follow the libraries. Keeping this relative order when adding a
            // file keeps its dependencies loaded ahead of it.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/xpdl.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/generateDiagram.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/designerMode.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/communication.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/jquery.dropdown.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			
            // Functions in this block are global. Their bodies refer to $, wfd and the
            // parent.parent window, which must exist when a function is called, not when it is
            // defined.
            pageController.Write("<script>");

			// Dispatches one designer command by its string name. An unrecognised command matches
			// no case and does nothing. args is usually a comma-separated string split into
			// arrayOfStrings, and each case gives positions their own meaning. The repeated var
			// arrayOfStrings declarations are legal because var is function-scoped, so they all
			// name one variable.
			pageController.Write("function wfCanvas_DoFSCommand(command, args) {");
			pageController.Write("	switch(command){");

			//Remove activity
			pageController.Write("	case('popupRemoveActivity'):");
			// args is handed over unsplit, because removeActivity splits it on ';' rather than
			// ','.
			pageController.Write("		removeActivity(args);");
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlActivity'):");
			// args has the form "type,participant". Position 0 becomes ACTIVITY_TYPE and position
			// 1 becomes PARTICIPANT_NAME in the form-types dialog URL.
			pageController.Write("       var arrayOfStrings = args.split(',');");
			
            // Chosen at render time; the only difference is the dialog height. It is 390 when
            // LicenseProperties exists and the edition is neither InequalityReduction nor
            // HRAccelerator, and 275 otherwise. A null LicenseProperties also gets 275, because
            // the && chain stops at the null test.
            if (pageController.LicenseProperties != null &&
                pageController.LicenseProperties.Edition != LicenseProperties.Editions.InequalityReduction &&
                pageController.LicenseProperties.Edition != LicenseProperties.Editions.HRAccelerator)
            {
                pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TYPES&ID_PROCESS=" + idProcess.ToString() + "&ID_ACTIVITY=-1&APPLICATION_ONLY=Y&ADD_APPLICATION=YES&ACTIVITY_TYPE='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinActivity',575,390,true, window.parent.parent.$WFD_ACTIVITY);");
            }
            else
            {
                pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TYPES&ID_PROCESS=" + idProcess.ToString() + "&ID_ACTIVITY=-1&APPLICATION_ONLY=Y&ADD_APPLICATION=YES&ACTIVITY_TYPE='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinActivity',575,275,true, window.parent.parent.$WFD_ACTIVITY);");
            
            }
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlTransition'):");
			
			// Unlike the other popups, this one loads the lookup query into the MAIN frame through
			// openHiddenWin instead of opening a dialog.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1],'WinActivity',400,250,true);");
			pageController.Write("		break;");

			pageController.Write("	case('saveActivity'):");
			
			// args is "from,to,id". The two activity names go through encodeURIComponent, so a
			// name containing & or a space reaches the server intact; the id at position 2 is sent
			// as it is. With only a url given, jQuery sends a GET, and the response is not
			// inspected.
			pageController.Write("       var arrayOfStrings = args.split(',');");
			
			pageController.Write("		$.ajax({");
			pageController.Write("		    url : '" + pageController.ScriptPath + "?QUERY=SAVE_ACTIVITY_FROM_WORKFLOW&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+encodeURIComponent(arrayOfStrings[0])+'&ID_ACTIVITY='+arrayOfStrings[2]+'&NAME_ACTIVITY_TO='+encodeURIComponent(arrayOfStrings[1])");
			pageController.Write("		});");

			pageController.Write("		break;");

			// This case and popupUrlTransitionCondition below differ only in ADD_CONDITION=Y
			// versus ADD_TRANSITIONCONDITION=Y. Both leave ID_TRANSITION empty. WinCondWidth and
			// WinCondHeight are inserted as numbers at render time.
			pageController.Write("	case('popupUrlCondition'):");
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION=&WINDOW_OPENER=CANVAS_FLASH&ADD_CONDITION=Y','WinCond'," + WinCondWidth + "," + WinCondHeight + ",true, window.parent.parent.$WFD_CONDITION);");
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlTransitionCondition'):");
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION=&WINDOW_OPENER=CANVAS_FLASH&ADD_TRANSITIONCONDITION=Y','WinCond'," + WinCondWidth + "," + WinCondHeight + ",true, window.parent.parent.$WFD_CONDITION);");
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlSynchronization'):");
			// args is not read. The activity type is fixed to ROUTE, and ID_ACTIVITY is -1 as in
			// the add-activity dialog.
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM&ID_PROCESS=" + idProcess.ToString() + "&ID_ACTIVITY=-1&ID_ACTIVITY_TYPE=ROUTE','WinActivity'," + WinActivityWidth + ", " + WinActivityHeight + ",true, window.parent.parent.$WFD_ACTIVITY);");
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlAddParticipant'):");
			// Carries the folder id and the token. This is one of the three URLs that include
			// WFGEN_CSRF_TOKEN.
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_SELECT&ID_PROCESS=" + idProcess.ToString() + "&ID_FOLDER=" + idFolder.ToString() + "&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + strCsrfToken + "','WinParticipant',480,290,true, window.parent.parent.$WFD_PARTICIPANT);");
			pageController.Write("		break;");

			pageController.Write("	case('popupUrlSelectActivity'):");
			pageController.Write("		var arrayOfStrings = args.split(',');");
            // If the grandparent has no selectActivity function, the command is ignored. Loose !=
            // undefined also treats null as missing.
            pageController.Write("		if (window.parent.parent.selectActivity != undefined) {");
            pageController.Write("		  window.parent.parent.selectActivity(arrayOfStrings[0], arrayOfStrings[1]);");
            pageController.Write("		}");            
            pageController.Write("		break;");

            pageController.Write("	case('popupUrlUnselectActivity'):");
            // Same guard as selection. Nothing is sent to the server for an unselect.
            pageController.Write("		if (window.parent.parent.unselectActivity != undefined) {");
            pageController.Write("		  window.parent.parent.unselectActivity();");
            pageController.Write("		}");
            pageController.Write("		break;");

			pageController.Write("	case('popupUrlDuplicateActivity'):");
			// Here args is a bare activity id, not a list. The duplicate request runs in the MAIN
			// frame with DUPLICATE_REQUEST=Y and CLOSE=Y.
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_FORM_SAVE&ID_PROCESS=" + idProcess.ToString() + "&DUPLICATE_REQUEST=Y&ID_ACTIVITY='+args+'&CLOSE=Y','WinActivity',400,250,true);");
			pageController.Write("		break;");

			// POP UP FOR ACTIVITY
			pageController.Write("	case('popupUrlActivityDoubleClick'):");
			
			// args is "name,iconSize", mapped to NAME_ACTIVITY and ACTIVITY_ICON_SIZE, with
			// UPDATE_ACTIVITY=Y.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&ACTIVITY_ICON_SIZE='+arrayOfStrings[1]+'&WINDOW_OPENER=CANVAS_FLASH&UPDATE_ACTIVITY=Y','WinActivity'," + WinActivityWidth + ", " + WinActivityHeight + ",true,  window.parent.parent.$WFD_ACTIVITY);");
			pageController.Write("		break;");
			
			// alert to show when do a drag and drop of an existing participant
			pageController.Write("	case('popupUrlActivityParticipantSwitch'):");
			// args is "activity,iconSize,participant". Confirming opens the activity lookup with
			// the new PARTICIPANT_NAME, using the $WFD_PARTICIPANT dialog id rather than
			// $WFD_ACTIVITY. Declining calls cancelActivityParticipantUpdate(true) so the designer
			// can revert the drag.
			pageController.Write("		var arrayOfStrings = args.split(',');");

            pageController.Write("      $.confirm(");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertActivityParticipantSwitch")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
            pageController.Write("          function(){ ");
            pageController.Write("		        openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&ACTIVITY_ICON_SIZE='+arrayOfStrings[1]+'&PARTICIPANT_NAME='+arrayOfStrings[2]+'&WINDOW_OPENER=CANVAS_FLASH&UPDATE_ACTIVITY=Y','WinActivity'," + WinActivityWidth + ", " + WinActivityHeight + ",true, window.parent.parent.$WFD_PARTICIPANT);");
            pageController.Write("		    }, ");
            pageController.Write("          function(){ cancelActivityParticipantUpdate(true); } ");
            pageController.Write("      );");
            
			// if come from drag'n drop, call the methode cancelActivityParticipantUpdate that will go back for the previous position
			pageController.Write("		break;");

			// Update participant when do a drag'n drop in SWImLAne
			pageController.Write("	case('popupUpdateActivityParticipant'):");
			
			// No confirmation here: args "activity,participant" is saved straight away through the
			// MAIN frame.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_SAVE_ACTIVITY_PARTICIPANT&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY='+arrayOfStrings[0]+'&PARTICIPANT_NAME='+arrayOfStrings[1]+'&WINDOW_OPENER=CANVAS_FLASH','WinActivity'," + WinActivityWidth + ", " + WinActivityHeight + ",true);");
			pageController.Write("		break;");

			// POP UP FOR PARTICIPANT
			pageController.Write("	case('popupUrlParticipantDoubleClick'):");
			
			// args is not split, so the whole string becomes PARTICIPANT_NAME and a name
			// containing a comma is passed whole. The URL also carries the folder id and the
			// token.
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_FORM&FROMLIST=N&ID_PROCESS=" + idProcess.ToString() + "&ID_FOLDER=" + idFolder.ToString() + "&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + strCsrfToken + "&PARTICIPANT_NAME='+args,'WinParticipant',640,575,true,window.parent.parent.$WFD_PARTICIPANT);");
			pageController.Write("		break;");

			// POP UP FOR CONDITION
			pageController.Write("	case('popupUrlConditionDoubleClick'):");
			// args is "idTransition,fromCaption,toCaption", mapped to ID_TRANSITION,
			// ACTION_FROM_CAPTION and ACTION_TO_CAPTION.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_CONDITION&ID_PROCESS=" + idProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&UPDATE_CANVASFLASH=Y&ACTION_FROM_CAPTION='+arrayOfStrings[1]+'&ACTION_TO_CAPTION='+arrayOfStrings[2]+'&VIEW=GRAPH&WINDOW_OPENER=CANVAS_FLASH','WinCond'," + WinCondWidth + "," + WinCondHeight + ",true,window.parent.parent.$WFD_CONDITION);");			
			pageController.Write("		break;");
			            
			//popup for END ACTIVITY
			pageController.Write("	case('popupUrlActivityEnd'):");
			// args is the activity id; ADDNEW_REQUEST=Y and CLOSE=Y go to the transition form.
			pageController.Write("		openWinFromURL('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_FORM_TRANSITION&ID_PROCESS=" + idProcess.ToString() + "&ID_ACTIVITY='+args+'&ADDNEW_REQUEST=Y&CLOSE=Y','WinActivity'," + WinActivityWidth + ", " + WinActivityHeight + ",true,window.parent.parent.$WFD_ACTIVITY);");
			
			pageController.Write("		break;");
            
            // remove a participant
            pageController.Write("	case('popupRemoveParticipant'):");
			// Passes args unsplit; removeParticipant does the splitting and asks for confirmation.
			pageController.Write("		removeParticipant(args);");
			pageController.Write("		break;");

            // error when removing a participant is not allowed
            pageController.Write(" case('popupRemoveParticipantNotAllowed'):");
            // Shows the not-allowed message with the error title. Nothing is sent to the server
            // and the designer is not notified.
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertParticipantDeletionNotAllowed")) + "\", ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("		);");
			pageController.Write("		break;");

            // save the participant description edited in the diagram
			pageController.Write("	case('saveParticipantDescription'):");
			// args is "name,description". Both values are encoded with encodeURIComponent; folder
			// and process ids are fixed at render time.
			pageController.Write("      var arrayOfStrings = args.split(',');");
			pageController.Write("		$.ajax({");
			pageController.Write("		    url : '" + pageController.ScriptPath + "?QUERY=PARTICIPANT_SAVE_INLINE&ID_FOLDER=" + idFolder.ToString() + "&ID_PROCESS=" + idProcess.ToString() + "&PARTICIPANT_NAME='+encodeURIComponent(arrayOfStrings[0])+'&DESCRIPTION='+encodeURIComponent(arrayOfStrings[1])");
			pageController.Write("		});");
			pageController.Write("		break;");

			// The remove cases below forward args unchanged to their confirmation helpers, each of
			// which parses its own argument format.
			pageController.Write("	case('popupRemoveTransition'):");
			pageController.Write("		removeTransition(args);");
			pageController.Write("		break;");

			pageController.Write("	case('popupRemoveTransitionBuckle'):");
			pageController.Write("		removeTransitionBuckle(args);");
			pageController.Write("		break;");

			pageController.Write("	case('popupRemoveBreakPoints'):");
			pageController.Write("		removeBreakPoints();");
			pageController.Write("		break;");

			pageController.Write("	case('popupRemoveCondition'):");
			pageController.Write("		removeCondition(args);");
			pageController.Write("		break;");

			pageController.Write("	case('popupRemoveException'):");
			pageController.Write("		removeException(args);");
			pageController.Write("		break;");
        
            // print the graph
            // it's used with the toolbarHtml5
			pageController.Write("	case('printClip'):");
			
			// args is "width,height", sent as CANVAS_WIDTH and CANVAS_HEIGHT to the print frame
			// query loaded into MAIN.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_PRINT_FLASH_FRAME&XPDLPATH=" + pageController.ScriptPath + "?QUERY=PROCESS_EXPORT_XPDL&NO_REDIRECTION=Y&ID_PROCESS=" + idProcess.ToString() + "&CANVAS_WIDTH='+arrayOfStrings[0]+'&CANVAS_HEIGHT='+arrayOfStrings[1]+'','WinActivity',800,550,true);");
			pageController.Write("		break;");

            //allow the update of transition when double-click on existing transition
			pageController.Write("	case('popupUpdateTransition'):");
			// args has five positions: new from, new to, old from, old to and the transition id,
			// sent with UPDATE_TRANSITION=Y.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_NEWACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_NEWACTIVITY_TO='+arrayOfStrings[1]+'&UPDATE_TRANSITION=Y&NAME_OLDACTIVITYFROM='+arrayOfStrings[2]+'&NAME_OLDACTIVITYTO='+ arrayOfStrings[3] + '&ID_TRANSITION='+arrayOfStrings[4] + '','WinActivity',400,250,true);");
			pageController.Write("		break;");

            //update the order of participant
			pageController.Write("	case('popupUpdateParticipantOrder'):");	
			// args has four positions: participant name, display order, action and number of
			// positions.
			pageController.Write("		var arrayOfStrings = args.split(',');");
			pageController.Write("		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_REORDER&ID_PROCESS=" + idProcess.ToString() + "&ID_FOLDER=" + idFolder.ToString() + "&PARTICIPANT_NAME='+arrayOfStrings[0]+'&DISP_ORDER='+arrayOfStrings[1]+'&ACTION='+arrayOfStrings[2]+'&NB_POSITION='+arrayOfStrings[3],'WinParticipant',555,528,true);");
			pageController.Write("		break;");

            pageController.Write("	case('newxml'):");
			// The whole args string goes into the hidden xml field of SHOWXML. The form targets
			// _blank, so QUERY=SHOW_XML opens in a new browsing context. The field is reached by
			// its name as a property of the form element.
			pageController.Write("		document.getElementById('SHOWXML').xml.value=args;");
			pageController.Write("		document.getElementById('SHOWXML').submit();");
			pageController.Write("		break;");

			// add a comment and Update the Form FORM_PROCESS_UPDATE
			pageController.Write("	case('popupAddComment'):");
			// Eight cases end by submitting FORM_PROCESS_UPDATE, which posts
			// QUERY=XPDL_UPDATEPROCESS with the process id into the MAIN frame: adding or removing
			// a comment or text, saving the position, adding an end activity, and updating a
			// comment or text.
			pageController.Write("		addComment(args);");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");

			// remove a comment and Update the Form FORM_PROCESS_UPDATE
			pageController.Write("	case('popupRemoveComment'):");
			pageController.Write("		removeComment(args);");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");
            
			// pass the action number to the parent window
			pageController.Write("	case('popupUpdateNumberActivity'):");
			// Each level is tested with typeof, so a missing function at any step skips silently.
			// In a top-level window, parent refers to the window itself, so the outer two tests
			// pass there as well.
			pageController.Write("		if (typeof(parent)!='undefined'){");
            pageController.Write("			if (typeof(parent.parent)!='undefined'){");
            pageController.Write("				if (typeof(parent.parent.setActionNumberFromWfCanvas)!='undefined'){ ");
            pageController.Write("					parent.parent.setActionNumberFromWfCanvas(args);");
			pageController.Write("				}");
			pageController.Write("			}");
			pageController.Write("		}");
			pageController.Write("		break;");

			// Add a text
			pageController.Write("	case('popupAddText'):");
			pageController.Write("		addText(args);");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
            pageController.Write("		break;");

			// remove a text and Update the Form FORM_PROCESS_UPDATE
			pageController.Write("	case('popupRemoveText'):");
			pageController.Write("		removeText(args);");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");

			// error when removing transition start
			pageController.Write(" case('popupRemoveTransitionFromBegin'):");
            
            // Message-only case: shows the start-transition deletion error with the error title
            // and changes nothing.
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTransitionDeletionFromStart")) + "\", ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("		);");
			pageController.Write("		break;");

			//to allow user to save the workflow position
			pageController.Write("	case('blnUserSavePosition'):");
			// These cases only submit the update form. Any diagram state they depend on must
			// already be in place when the command arrives.
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");
                        
			pageController.Write("	case('blnUserAddActivityEnd'):");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");

			pageController.Write("	case('popupUpdateComment'):");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");

			pageController.Write("	case('popupUpdateText'):");
			pageController.Write("		document.getElementById('FORM_PROCESS_UPDATE').submit();");
			pageController.Write("		break;");

			// remove a transition without confirmation
			pageController.Write("	case('popupRemoveTransitionWithoutConfirmation'):");
			// Forwards to the function of the same name, which removes the transition through the
			// MAIN frame without a prompt and without notifying wfd.comm.
			pageController.Write("		popupRemoveTransitionWithoutConfirmation(args);");
			pageController.Write("		break;");

            pageController.Write("	case('initCanvasFlash'):");
			pageController.Write("		initCanvas();");
			pageController.Write("		break;");

            pageController.Write("	case('poupOpenParentSubProcess'):");
			// Only the first field, the activity name, is used to redirect the grandparent to the
			// parent-process listing.
			pageController.Write("		var arrayOfStrings = args.split(',');");
            pageController.Write("      goToSubProcess(arrayOfStrings[0]);");
			pageController.Write("		break;");
			
			pageController.Write("	}");
			pageController.Write("}");
			
			pageController.Write("function openWinFromURL(url,name,lngWidth,lngHeight,bScroll,idDialog) {");
			pageController.Write("	var xCoord;");
			pageController.Write("	var yCoord;");

			// Determine where the window will display (centered)
			pageController.Write("	var strAgent=navigator.userAgent;");
			pageController.Write("	if (strAgent.indexOf('Mozilla/3')==-1 && strAgent.indexOf('MSIE 3')==-1)");
			pageController.Write("	{");
			pageController.Write("		xCoord=(screen.width/2 - (lngWidth/2));");
			pageController.Write("		yCoord=(screen.height/2 - (lngHeight/2));");
			pageController.Write("	}");
			
            // Stores this frame's window on the grandparent as $WFD before opening the dialog.
            // Code running in the grandparent context can then reach this frame's global
            // functions, such as the forwarders below.
            pageController.Write("  window.parent.parent.$WFD = window;");
			// idDialog is the $WFD_* value read from the grandparent by the caller at the moment
			// of the call.
			pageController.Write("  openDialog(url, name, lngWidth, lngHeight, idDialog);");
			pageController.Write("}");

			pageController.Write("function openHiddenWin(url,name,lngWidth,lngHeight,bScroll) {");
            // Navigates the frame named MAIN in the parent window, so the server response replaces
            // that frame's content and this page stays loaded. A parent without a MAIN frame makes
            // this line throw.
            pageController.Write("	parent.MAIN.location.href=url;");
			pageController.Write("}");
            
            // call save activity normal request, to create a new activity   
			pageController.Write("function addNewActivity(strSucessAddActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion, strActivityIconSize, strAllActivities, strActivityAssignAsId, isSplit) {");
            // Each forwarder passes its arguments one-to-one to the wfd.comm method of the same
            // purpose, so the parameter lists here must stay in step with those methods.
            pageController.Write("  wfd.comm.addActivity(strSucessAddActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion, strActivityIconSize, strAllActivities, strActivityAssignAsId, isSplit);");
			pageController.Write("}");

            // add a new activity as a duplicate
            pageController.Write("function duplicateActivity(strSucessDuplicateActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion, strActivityAssignAsId, isSplit) {");
            // Compared with addNewActivity, this list has no icon-size or all-activities
            // parameter.
            pageController.Write("  wfd.comm.duplicateActivity(strSucessDuplicateActivity,strNewActivityCaption,strNewParticipant, stroldActivityCaption,strNewActivityDescription,strNewActivityAssignType, strActivityType, strSubProcess, strSubProcessVersion, strActivityAssignAsId, isSplit);");
            pageController.Write("}");

            // add a participant to the list of participants of a process   
			pageController.Write("function addNewParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strParticipantGlobalScope){");
            // Participant add and update differ only in the last argument: a global-scope flag for
            // add, an operation permission for update.
            pageController.Write("  wfd.comm.addParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strParticipantGlobalScope);");
			pageController.Write("}");

			// update an existing participant of a process   
			pageController.Write("function updateParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strUserCanDoOperation){");
            pageController.Write("  wfd.comm.updateParticipant(strParticipant, strParticipantDescription, strParticipantRole, strParticipantType, strUserCanDoOperation);");
			pageController.Write("}");

			// remove a participant 
			pageController.Write("function removeParticipantFromDalviVio(strParticipant, strUserCanDoOperation){");
            // The forwarding order is swapped: the permission argument goes first and the
            // participant name second.
            pageController.Write("  wfd.comm.removeParticipant(strUserCanDoOperation, strParticipant);");
			pageController.Write("}");	

			//confirm to remove a participant 
			pageController.Write("function removeParticipant(args){");
			// args is "name,globalScope". On confirm, the delete request with DEL_REQUEST=Y is
			// loaded into MAIN and the designer is then told true with the name. On cancel it is
			// told false, so it can restore its view.
			pageController.Write("  var arrayOfStrings = args.split(',');");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertParticipantDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("      function(){ ");
            pageController.Write("          openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_PARTICIPANT_SAVE&ID_PROCESS=" + idProcess.ToString() + "&ID_FOLDER=" + idFolder.ToString() + "&WINDOW_OPENER=CANVAS_FLASH&WFGEN_CSRF_TOKEN=" + strCsrfToken + "&DEL_REQUEST=Y&PARTICIPANT_NAME='+arrayOfStrings[0]+'&GLOBAL_SCOPE='+arrayOfStrings[1],'WinParticipant',555,528,true);");
            pageController.Write("          wfd.comm.removeParticipant(true, arrayOfStrings[0]);");
            pageController.Write("		}, ");
            pageController.Write("      function(){ wfd.comm.removeParticipant(false, arrayOfStrings[0]);  } ");
            pageController.Write("  );");
			pageController.Write("}");
			
			// update the condition of a transition
			pageController.Write("function addNewConditionFromDalviVio(strSucessCondition, strCondition, strConditionTransitionActivityFrom, strConditionTransitionActivityTo, indexdTransition, conditionLang ){");
            // This function, addNewCondition and updateCondition all call wfd.comm.updateCondition
            // with the same four values: success flag, condition, transition index and language.
            // The from and to activity names are not forwarded.
            pageController.Write("  wfd.comm.updateCondition(strSucessCondition, strCondition, indexdTransition, conditionLang);");
			pageController.Write("}");

			// add a new exception to a transition
			pageController.Write("function addNewExceptionFromDalviVio(strSucessCondition,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, indexdTransition ){");
			// Same call as addNewException below. The two exception updaters below are likewise
			// identical in what they forward.
			pageController.Write("  wfd.comm.addException(strSucessCondition,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, indexdTransition);");
			pageController.Write("}");

			// update an exception of a transition
			pageController.Write("function updateExceptionFromWfgen(strSucessException,strException,indexdTransition){");
			pageController.Write("  wfd.comm.updateException(strSucessException, strException, indexdTransition);");
			pageController.Write("}");
			
            // add a new exception when double-click on a transition
            pageController.Write("function addNewException(strSucessCondition,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, indexdTransition ){");
            pageController.Write("  wfd.comm.addException(strSucessCondition,strException,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, indexdTransition);");
            pageController.Write("}");

            // update a exception when double-click on a exception
            pageController.Write("function updateException(strSucessException,strException,indexdTransition){");
            pageController.Write("  wfd.comm.updateException(strSucessException, strException, indexdTransition);");
            pageController.Write("}");

			// add new Condition when double-click on a transition
			pageController.Write("function addNewCondition(strSucessCondition,strCondition,strConditionTransitionActivityFrom,strConditionTransitionActivityTo, indexdTransition, conditionLang ){");
			pageController.Write("  wfd.comm.updateCondition(strSucessCondition, strCondition, indexdTransition, conditionLang);");
			pageController.Write("}");
            
            //update Condition when double-click on a existing Condition
			pageController.Write("function updateCondition(strSucessCondition,strCondition,indexdTransition, conditionLang){");
            pageController.Write("  wfd.comm.updateCondition(strSucessCondition, strCondition, indexdTransition, conditionLang);");
			pageController.Write("}");

			// add a new transition
			pageController.Write("function addNewTransition(strTansitionName){");
            // Adds by name only. The next forwarder also passes the start and end transition
            // indexes.
            pageController.Write("  wfd.comm.addTransition(strTansitionName);");
			pageController.Write("}");

			// add a new transition between two actions
			pageController.Write("function addNewTransitionFromDalviVio(strTansitionName,indexdTransitionStart,indexdTransitionEnd){");
            pageController.Write("  wfd.comm.addNewTransitionFromDalviVio(strTansitionName, indexdTransitionStart, indexdTransitionEnd);");
			pageController.Write("}");

			// add a new comment
			pageController.Write("function addComment(strCommentId){");
            // Comments and texts share wfd.comm.addComment; only the second argument, "Comment" or
            // "Text", tells them apart.
            pageController.Write("  wfd.comm.addComment(strCommentId, \"Comment\");");
			pageController.Write("}");

			// add a new text
			pageController.Write("function addText(strCommentId){");
            pageController.Write("  wfd.comm.addComment(strCommentId, \"Text\");");
			pageController.Write("}");

			//confirm to remove an Activity
			pageController.Write("function removeActivity(args){");
			// args is split on ';'. The first element is the activity and any further elements are
			// transition ids.
			pageController.Write("	var arrayElemActivity");
			pageController.Write("	arrayElemActivity = args.split(';')");
			
			// The test looks for '_END' anywhere in the whole args string, not only in the first
			// element.
			pageController.Write("	if (args.indexOf('_END')!=-1){");
            pageController.Write("       $.confirm( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertEndDeletion")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("          function(){ ");
			pageController.Write("		    	if (arrayElemActivity.length>1){");
			pageController.Write("		    		var stridTransition='';");
			// Joins the transition ids after the first element. Trace for "A_END;5;7": the loop
			// builds ",5,7", and the substring drops the leading comma to give "5,7", which is
			// sent as ID_TRANSITION with REMOVE_TRANSITION=YES.
			pageController.Write("		    		for (var index = 1; index <arrayElemActivity.length ; index++) {");
			pageController.Write("		    			stridTransition=stridTransition+','+arrayElemActivity[index];");
			pageController.Write("		    		}");
			pageController.Write("		    		stridTransition=stridTransition.substring(1,stridTransition.length)");
			pageController.Write("		    		openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&ID_TRANSITION='+stridTransition+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");
			pageController.Write("				wfd.comm.removeActivity(true);");
			pageController.Write("		    	}");
			pageController.Write("		    	else{");
			// With no transition ids there is no server request. The designer is told the removal
			// succeeded and operations are re-enabled through userCanDoOperation(true).
			pageController.Write("		    		 wfd.comm.removeActivity(true);");
            pageController.Write("                       userCanDoOperation(true);");
			pageController.Write("		    		 hideCursor('false');");
			pageController.Write("	      	}");
			pageController.Write("		    }, ");
            pageController.Write("          function(){ wfd.comm.removeActivity(false);  } ");
            pageController.Write("      );");            
			pageController.Write("	}else{");
			// The label text is a template. Its first "{0}" is replaced by args, because
			// String.replace with a string pattern replaces only the first match.
			pageController.Write("		var msg = new String(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertActionDeletion")) + "\")");
                        
            pageController.Write("       $.confirm( ");
            pageController.Write("          msg.replace(\"{0}\",args), ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("          function(){ ");
			// In this branch the confirm callback only sends DELETE_FROM_FLASH=Y to MAIN and does
			// not call wfd.comm.removeActivity itself. removeActivityState exists to report the
			// outcome as true or false.
			pageController.Write("			    openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY='+args+'&DELETE_FROM_FLASH=Y','WinActivity',600,400,true);");
			pageController.Write("		    }, ");
            pageController.Write("          function(){ wfd.comm.removeActivity(false);  } ");
            pageController.Write("      );");
			pageController.Write("	}");
			pageController.Write("}");

            // Fills three fields of the grandparent's FORM_REDIRECT and submits it:
            // QUERY=PROCESS_WORKFLOW_LIST, SHOW_SUBPROCESS_PARENT=Y and the activity name.
            // checkUnsavedData resets SHOW_SUBPROCESS_PARENT to 'N' after its prompt.
            pageController.Write("function goToSubProcess(activityName){");
            pageController.Write("      parent.parent.document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';");
            pageController.Write("      parent.parent.document.getElementById('FORM_REDIRECT').SHOW_SUBPROCESS_PARENT.value='Y';");
            pageController.Write("      parent.parent.document.getElementById('FORM_REDIRECT').ACTIVITY_NAME.value=activityName;");
            pageController.Write("      parent.parent.document.getElementById('FORM_REDIRECT').submit();");
			pageController.Write("}");
						
			// report the result of an activity removal, with an alert on failure
			pageController.Write("function removeActivityState(blnSuccessRemoveActivity, message) {");
			pageController.Write("	if (blnSuccessRemoveActivity){");
			pageController.Write("		wfd.comm.removeActivity(true);");
			pageController.Write("	}else{");
			pageController.Write("		wfd.comm.removeActivity(false);");
            // The caller's message wins whenever it is neither undefined nor null, so an empty
            // string '' is shown as an empty message. Only a missing message falls back to the
            // deletion-failed label.
            pageController.Write("      alert(message != undefined && message != null ? message : ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertCantActionDeletion")) + "\", ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("		);");
			pageController.Write("	}");
			pageController.Write("}");

			//confirm to remove a transition
			pageController.Write("function removeTransition(args){");			
			// args is "from,to,id". This function and removeTransitionBuckle differ only in their
			// confirmation text. Both notify the designer true right after starting the MAIN-frame
			// request, and false on cancel.
			pageController.Write("	var arrayOfStrings = args.split(',');");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTransitionDeletion")) + "\",");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\",");
            pageController.Write("      function(){ ");
            pageController.Write("          openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION='+arrayOfStrings[2]+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);  ");
            pageController.Write("          wfd.comm.removeTransition(true); ");
            pageController.Write("      },");
            pageController.Write("      function(){ wfd.comm.removeTransition(false);  } ");
            pageController.Write("  );");
			pageController.Write("}");

			//remove a transition wihtout comfirmation
			pageController.Write("function popupRemoveTransitionWithoutConfirmation(args){");
			// args is sent as ID_TRANSITION directly, so a single id or an already joined list
			// both work. No prompt is shown and wfd.comm is not notified.
			pageController.Write("  openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&ID_TRANSITION='+args+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true);");			
			pageController.Write("}");

			//confirm to remove a loop transition
			pageController.Write("function removeTransitionBuckle(args){");
			pageController.Write("	var arrayOfStrings = args.split(',');");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertLoopDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("      function(){ ");
            pageController.Write("          openHiddenWin('" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_DBLOOKUP&ID_PROCESS=" + idProcess.ToString() + "&NAME_ACTIVITY_FROM='+arrayOfStrings[0]+'&NAME_ACTIVITY_TO='+arrayOfStrings[1]+'&ID_TRANSITION='+arrayOfStrings[2]+'&REMOVE_TRANSITION=YES','WinActivity',400,250,true); ");
            pageController.Write("          wfd.comm.removeTransition(true);");
            pageController.Write("      },");
            pageController.Write("      function(){ wfd.comm.removeTransition(false);  } ");
            pageController.Write("  );");
			pageController.Write("}");
			
			// remove a transition
			pageController.Write("function removeTransitionFromDalviVio(strIdTransition, strDalviVioActivitystart, strDalviVioActivityend){");
            // Forwards the transition id with both activity names unchanged.
            pageController.Write("  wfd.comm.removeTransitionFromDalviVio(strIdTransition, strDalviVioActivitystart, strDalviVioActivityend);");
			pageController.Write("}");
			
			//confirm to remove a Condition
			pageController.Write("function removeCondition(args){");
			// args is "idTransition,length", sent to XPDL_REMOVECONDITION as ID_TRANSITION and
			// CONDITION_LENGTH. On confirm the designer receives true plus the id; on cancel only
			// false is passed.
			pageController.Write("	var arrayOfStrings = args.split(',');");
			pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertConditionDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("      function(){ ");
            pageController.Write("          openHiddenWin('" + pageController.ScriptPath + "?QUERY=XPDL_REMOVECONDITION&ID_PROCESS=" + idProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&CONDITION_LENGTH='+arrayOfStrings[1],'WinActivity',600,350,true);");
            pageController.Write("          wfd.comm.removeConditionFromWorkflowDesigner(true, arrayOfStrings[0]);");
            pageController.Write("      },");
            pageController.Write("      function(){ wfd.comm.removeConditionFromWorkflowDesigner(false); } ");
            pageController.Write("  );");
			pageController.Write("}");


			//confirm to remove a Exception
			pageController.Write("function removeException(args){");
			// Uses the same XPDL_REMOVECONDITION query and argument layout as removeCondition;
			// only the message and the wfd.comm method differ.
			pageController.Write("	var arrayOfStrings = args.split(',');	");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertExceptionDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("      function(){ ");
            pageController.Write("		    openHiddenWin('" + pageController.ScriptPath + "?QUERY=XPDL_REMOVECONDITION&ID_PROCESS=" + idProcess.ToString() + "&ID_TRANSITION='+arrayOfStrings[0]+'&CONDITION_LENGTH='+arrayOfStrings[1],'WinActivity',600,350,true);");
            pageController.Write("          wfd.comm.removeExceptionFromWorkflowDesigner(true, arrayOfStrings[0]);");
            pageController.Write("      },");
            pageController.Write("      function(){ wfd.comm.removeExceptionFromWorkflowDesigner(false); } ");
            pageController.Write("	);");
			pageController.Write("}");

			// remove a Condition
			pageController.Write("function removeConditionFromDalvivio(strIdTransition, strActivityStart,strActivityEnd ){");
            // Always passes true as the fourth argument to wfd.comm.removeCondition.
            pageController.Write("  wfd.comm.removeCondition(strIdTransition, strActivityStart, strActivityEnd, true);");
			pageController.Write("}	");

			// confirm to remove a Comment
			pageController.Write("function removeComment(args){");
			
			// No server request here; the choice is only reported to wfd.comm.removeComment. In
			// the dispatcher, the FORM_PROCESS_UPDATE submit comes right after this call.
			pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertCommentDeletion")) + "\" ,");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ wfd.comm.removeComment(true); }, ");
            pageController.Write("      function(){  wfd.comm.removeComment(false); } ");
			pageController.Write("	);");
			pageController.Write("}");

			// confirm to remove a Text
			pageController.Write("function removeText(args){");
			
            // Texts go through the same wfd.comm.removeComment call as comments, with a different
            // confirmation message.
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashAlertTextDeletion")) + "\" ,");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ wfd.comm.removeComment(true); },");
            pageController.Write("      function(){  wfd.comm.removeComment(false); } ");
			pageController.Write("	);");
            pageController.Write("}");

            // tell the designer whether the user may do operations in the editor
			pageController.Write("function userCanDoOperation(canDo){");
            // Called from the end-activity removal path to re-enable operations after a removal
            // that needed no server request.
            pageController.Write("     wfd.comm.userCanDoOperation(canDo);");
			pageController.Write("}");
			
			pageController.Write("function hideCursor(hideCursor){");
			pageController.Write("  ");
			pageController.Write("}");
			
			// cancel a participant drag'n drop and go back to the previous position
			pageController.Write("function cancelActivityParticipantUpdate(canceled){");
            pageController.Write("     wfd.comm.cancelActivityParticipantUpdate(canceled);");
			pageController.Write("}");
			
            pageController.Write("function wfCanvasFlashCursorInVisible(){");
			pageController.Write("}");

            pageController.Write("function wfCanvasFlashCursorVisible(){");
			pageController.Write("}");

            pageController.Write("function wfCanvas_blnAddUpdateActivity(){");
			pageController.Write(" ");
			pageController.Write("}");

            // manage the read only mode
            pageController.Write("function processReadOnly(){");
            // bReadOnly is written as the literal true or false at render time, so the flag is
            // fixed for the life of this page. It is applied during the final initialisation,
            // after diagram generation.
            pageController.Write("  wfd.comm.processReadOnly( " + (bReadOnly ? "true" : "false") + ")");
			pageController.Write("}");

			// tell the designer whether activities are associated to swimlanes
            pageController.Write("function activitiesAssociatedToSwimlanes(){");
            // If the AdministrationAssociatedActivitiesToSwimlane key is absent, AppSettings
            // returns null and string concatenation turns it into "", so the client receives ''.
            // The value is always passed as a quoted string, never as a boolean.
            String associatedActivitiesToSwimlane = ConfigurationManager.AppSettings["AdministrationAssociatedActivitiesToSwimlane"];
            pageController.Write("  wfd.comm.activitiesAssociatedToSwimlanes( '" + associatedActivitiesToSwimlane + "')");
			pageController.Write("}");

            // Starts false on every render. In this page only setWFDModification changes it.
            pageController.Write("var isWFDModified = false;");
            if (formDesigner == "N") {
                // Shows or hides ChangeWFDIndicator in the grandparent document and keeps
                // isWFDModified in step. The grandparent must contain that element, or the style
                // access throws.
                pageController.Write("function setWFDModification(bModified) {");
                pageController.Write("  if (bModified) {");
                pageController.Write("      isWFDModified = true;");
                pageController.Write("      parent.parent.document.getElementById('ChangeWFDIndicator').style.display =\"inline\"; ");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("      isWFDModified = false;");
                pageController.Write("      parent.parent.document.getElementById('ChangeWFDIndicator').style.display =\"none\"; ");
                pageController.Write("  }");
                pageController.Write("}");
            }
            else {
                // For any FORM_DESIGNER value other than "N", this body is empty and isWFDModified
                // stays false. The unsaved-data prompt then depends only on the GLOBAL_VAR flags.
                pageController.Write("function setWFDModification(bModified) {");
                pageController.Write("}");
            }

            pageController.Write("function checkUnsavedData(e) {");
            // Prompts when any of these holds: the diagram is marked modified, either new-name or
            // new-description validity flag is false, or a participant-description or
            // activity-name edit is pending.
            pageController.Write("  if (isWFDModified || (!GLOBAL_VAR.ClickedNewActivityNameValid || !GLOBAL_VAR.click_NewParticipantDescValid) || GLOBAL_VAR.click_UpdateParticipantDesc || GLOBAL_VAR.Click_UpdateAcitivityName ) {");
            // Uses the global event object when the browser provides one, and otherwise the
            // handler's own argument, to set returnValue.
            pageController.Write("      if (typeof event != 'undefined')");
            pageController.Write("      {");
            pageController.Write("          event.returnValue = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignUnsavedWorkflow")) + "\";");
            pageController.Write("      }");
            pageController.Write("      else");
            pageController.Write("      {");
            pageController.Write("          e.returnValue = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignUnsavedWorkflow")) + "\";");
            pageController.Write("      }");
            // The handler is removed, then re-armed after 100 ms. In that window a second unload
            // attempt is not prompted. The timer also resets the grandparent's
            // SHOW_SUBPROCESS_PARENT to 'N', so a prompted redirect does not leave it at 'Y' if
            // the page stays.
            pageController.Write("      window.onbeforeunload = null;");
            pageController.Write("      window.setTimeout(function () { window.onbeforeunload = checkUnsavedData; parent.parent.document.getElementById('FORM_REDIRECT').SHOW_SUBPROCESS_PARENT.value='N'; }, 100);");
            // Returning the string triggers the prompt in browsers that use the return value. When
            // the condition is false the function returns undefined and no prompt appears.
            pageController.Write("      return \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignUnsavedWorkflow")) + "\";");
            pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("window.onbeforeunload = checkUnsavedData;");
            
            pageController.Write("</script>");

            // HTML BODY AND MENU
            pageController.Write("<body>");
            // The toolbar gets the toolBarFormDesigner class only for the exact value "Y".
            pageController.Write("<table id=\"wfd-menu\"" + (formDesigner == "Y" ? " class=\"toolBarFormDesigner\"" : String.Empty) + " cellspacing=\"0\" cellpadding=\"0\" >");

            // Titles are HTML-encoded with Server.HtmlEncode because they sit inside attributes.
            // Cell and image ids are the only handles emitted for the toolbar; no inline handlers
            // are attached to these cells.
            pageController.Write("  <td id=\"save-diagram\" class=\"tools-diag-division\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipPosition")) + "\"><img src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-save.svg\" alt=\"Save\" /></td>");

            if (formDesigner == "N")
            {
                pageController.Write("  <td id=\"print-diagram\" class=\"tools-diag-division\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipPrint")) + "\"><img id=\"print-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-print.svg\" alt=\"Print\" /></td>");
            }
            pageController.Write("  <td id=\"swimlane-create\" class=\"tools-diag-division ItemRight\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipParticipant")) + "\" ><img id=\"swimlane-create-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-swimlane2.svg\" alt=\"Swimlane\" /></td>");

            if (formDesigner == "N")
            {
                pageController.Write("  <td id=\"tool-label-stencil\" class=\"tools-diag-division-selectable \">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5ToolsLabel")) + "</td>");
            }
            // An empty cell for palette content, present whatever the FORM_DESIGNER value.
            pageController.Write("  <td id=\"stencil-container\" class=\"wfd-menu-division ItemRight \"></div>");
            pageController.Write("  <td id=\"button-waypoint\" class=\"tools-diag-division-selectable  ItemRight\"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipBreakPoint")) + "\"><img id=\"button-waypoint-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-breakpoint1.svg\" alt=\"BreakPoint\" /></td>");
            // data-jq-dropdown="#jq-dropdown-1" points at the positioning drop-down written after
            // the forms. The two ids must match for the menu to be tied to this cell.
            pageController.Write("  <td id=\"auto-positioning\" class=\"tools-diag-division ItemRight \"  data-jq-dropdown=\"#jq-dropdown-1\"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipModeAutomatic")) + "\"><img id=\"auto-positioning-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-auto-positioning.svg\" alt=\"Auto positioning\" /></td>");
            pageController.Write("  <td id=\"assignment-mode-view\" class=\"tools-diag-division-selectable ItemRight \"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowToolTipViewAssignmentMode")) + "\"><img id=\"assignment-view-mode-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-view-assignment-mode.svg\" alt=\"Assignment method view\" /></td>");
            pageController.Write("  <td id=\"swimlane-vertical-classic\" class=\"tools-diag-division-selectable \"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipVerticalSwimLane")) + "\" ><img id=\"swimlane-vertical-classic-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-swimlane-vertical.svg\" alt=\"Swimlane Vertical\" /></td>");
            pageController.Write("  <td id=\"swimlane-horizontal-classic\" class=\"tools-diag-division-selectable\"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipHorizontalSwimLane")) + "\"><img id=\"swimlane-horizontal-classic-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-swimlane-horizontal.svg\" alt=\"Swimlane Horizontal\" /></td>");
            pageController.Write("  <td id=\"swimlane-vertical-panel\" class=\"tools-diag-division-selectable\"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipVerticalPanel")) + "\" ><img id=\"swimlane-vertical-panel-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-swimlane-vertical-panel.svg\" /></td>");
            pageController.Write("  <td id=\"swimlane-horizontal-panel\" class=\"tools-diag-division-selectable\"  title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipHorizontalPanel")) + "\"><img id=\"swimlane-horizontal-panel-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-swimlane-horizontal-panel.svg\" /></td>");
            // Tied in the same way to #jq-dropdown-2, an empty container written at the end of the
            // body.
            pageController.Write("  <td id=\"swimlane-color\" class=\"tools-diag-division ItemRight\"  data-jq-dropdown=\"#jq-dropdown-2\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipColourPicker")) + "\"><div id=\"swimlane-circle\" class=\"swimlane-circle-general\"></div></td>");
            pageController.Write("  <td id=\"zoom-out\" class=\"tools-diag-division \" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipZoomLess")) + "\" ><img id=\"zoom-out-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-zoom-out.svg\" alt=\"Zoom Out\" /></td>");
            pageController.Write("  <td id=\"zoom-in\" class=\"tools-diag-division ItemRight\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipZoomMore")) + "\"><img id=\"zoom-in-img\" src=\"" + pageController.JsCommonFolderPath + "joint/images/wfd-designer-zoom-in.svg\" alt=\"Zoom In\" /></td>");
            // zoom-val is written empty.
            pageController.Write("  <td id=\"zoom-value\" style=\"padding-left: 10px;\"><span id=\"zoom-val\" ></span></td>");
            // This full-width cell takes the spare width, so the fullscreen cell that follows sits
            // at the right edge.
            pageController.Write("  <td width=\"100%\"></td>");
            if (formDesigner == "N")
            {
                // Shown only for "N". Unlike the other toolbar icons, its image comes from
                // ImagesFolderPath.
                pageController.Write("  <td id=\"expand-fullscreen\" class=\"tools-diag-division \"  style=\"padding-left:10px;\" align=\"right\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkflowFlashToolTipMaximizeCanvas")) + "\" ><img id=\"expand-fullscreen-img\" src=\"" + pageController.ImagesFolderPath + "expand.svg\" /></td>");
            }
            pageController.Write("</table>");

            // Empty containers written before bpmn.js is included, so they are already in the DOM
            // when that file runs.
            pageController.Write("<div id=\"paper-container\" class=\"paper-container\"></div>");
            pageController.Write("<div id=\"navigator\" class=\"navigator\"></div>");
            pageController.Write("<div id=\"div-transparent\" class=\"div-transparent\"></div>");
            // A page-sized overlay at 0.60 opacity. The 40px spinner is centred by placing its
            // corner at 50%/50% and pulling it back by half its size with -20px margins.
            pageController.Write("<div id=\"divLoading\" style=\"position:absolute; top:0px;  left:0px; background-color: #F8F8F8; opacity:0.60; width:100%; height:100%;\"><img id=\"AjaxUpdateImage\" style=\"width:40; height:40px; position:absolute; left:50%; top:50%; margin-left:-20px; margin-top:-20px;\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\"></div>");
          
            // diagram processing scripts import
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/bpmn.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>");

            // final portion of JS initialization
            pageController.Write("<script type=\"text/javascript\">");
            // Sizes the canvas to the space below its top edge; with a 900px window and a 40px
            // offset it gets 860px. The resize handler repeats this unless GLOBAL_VAR.PRINT_MODE
            // is truthy.
            pageController.Write("  $(\"#paper-container\").height($(window).height() - $(\"#paper-container\").offset().top);");
            pageController.Write("  $(window).resize(function() {");
            pageController.Write("  if(!GLOBAL_VAR.PRINT_MODE){");
            pageController.Write("    $(\"#paper-container\").height($(window).height() - $(\"#paper-container\").offset().top);");
            pageController.Write("  }");
            pageController.Write("});");
            
            // Global set to null before the designer calls below.
            pageController.Write("var xmlDoc = null; ");
            
            pageController.Write("var isMobile = false;");
            // Decided on the server from the request's browser capabilities; isMobile is then
            // passed as the third argument of the diagram generation call.
            if (pageController.Request.Browser.IsMobileDevice)
            {
                pageController.Write("isMobile = true;");
            }
            // Runs after bpmn.js and the markup above. The order is fixed: diagram generation,
            // then the read-only flag, then the swimlane setting, then designMode.
            pageController.Write("wfd.draw.generateDiagramFromXML(null, false, isMobile, false);");		
            pageController.Write("processReadOnly();");
            pageController.Write("activitiesAssociatedToSwimlanes();");
            pageController.Write("designMode();");
            
            pageController.Write("</script>");
			
			//Forms definition	
			//Comment form
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_COMMENT\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"MAIN\">", false);
			// FORM_COMMENT posts into MAIN with QUERY=PROCESS_WORKFLOW_DBLOOKUP and comment fields
			// whose defaults are "NO" and empty.
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_DBLOOKUP");				
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);				
			pageController.RegisterHiddenField("UPDATE_TEXT", "NO");
			pageController.RegisterHiddenField("UPDATE_COMMENT", "NO");
			pageController.RegisterHiddenField("ID_COMMENT", "");
			pageController.RegisterHiddenField("COMMENT", "");
			pageController.Write("</form>");

			//process update form
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS_UPDATE\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"MAIN\">", false);
			// The form submitted by the eight dispatcher cases. It holds only the query and the
			// process id.
			pageController.RegisterHiddenField("QUERY", "XPDL_UPDATEPROCESS");				
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);				
			pageController.Write("</form>");

			//to send the new xml to be shown in a new window
			pageController.Write("<form style=\"margin:0px\" id=\"SHOWXML\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" target=\"_blank\">", false);
			// Target of the newxml command; its xml field starts empty and is filled just before
			// submit.
			pageController.RegisterHiddenField("QUERY", "SHOW_XML");				
			pageController.RegisterHiddenField("xml", "");				
			pageController.Write("</form>");
            
            // Drop-down Positioning Selector
            pageController.Write("<div id=\"jq-dropdown-1\" class=\"jq-dropdown  jq-dropdown-1 jq-dropdown-tip\">");
            // Category headers are plain list items with no handler. Each link passes itself and a
            // connector name, 'normal', 'rounded' or 'smooth', to setRouterAndConnectorToLinks.
            // The later groups add a router: 'orthogonal', 'manhattan' or 'metro'. The Normal and
            // Rounded labels are reused in every group.
            pageController.Write("    <ul class=\"jq-dropdown-menu\">");
            pageController.Write("        <li class=\"categoryDropdown\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeDefaultLabel")) + "</li>");
            pageController.Write("        <li><a id=\"jq-dropdown-normal\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'normal');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeNormalLabel")) + "</a></li>");
            pageController.Write("        <li><a id=\"jq-dropdown-rounded\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'rounded');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeRoundedLabel")) + "</a></li>");
            pageController.Write("        <li><a id=\"jq-dropdown-smooth\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'smooth');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeSmoothLabel")) + "</a></li>");
            pageController.Write("        <li class=\"categoryDropdown\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeOrthogonalLabel")) + "</li>");
            pageController.Write("        <li><a id=\"jq-dropdown-normalorthogonal\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'normal', 'orthogonal');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeNormalLabel")) + "</a></li>");
            pageController.Write("        <li><a id=\"jq-dropdown-roundedorthogonal\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'rounded', 'orthogonal');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeRoundedLabel")) + "</a></li>");
            pageController.Write("        <li class=\"categoryDropdown\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeManhattanLabel")) + "</li>");
            pageController.Write("        <li><a id=\"jq-dropdown-normalmanhattan\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'normal', 'manhattan');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeNormalLabel")) + "</a></li>");
            pageController.Write("        <li><a id=\"jq-dropdown-roundedmanhattan\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'rounded', 'manhattan');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeRoundedLabel")) + "</a></li>");
            pageController.Write("        <li class=\"categoryDropdown\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeMetroLabel")) + "</li>");
            pageController.Write("        <li><a id=\"jq-dropdown-normalmetro\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'normal', 'metro');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeNormalLabel")) + "</a></li>");
            pageController.Write("        <li><a id=\"jq-dropdown-roundedmetro\" onclick=\"javascript: {wfd.util.designMode.setRouterAndConnectorToLinks(this, 'rounded', 'metro');}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessWorkFlowHtml5PositionningModeRoundedLabel")) + "</a></li>");
            pageController.Write("    </ul>");
            pageController.Write("</div>");

            // Drop-down Swimlane Color Selector
            pageController.Write("<div id=\"jq-dropdown-2\" class=\"jq-dropdown jq-dropdown-2 jq-dropdown-tip\"></div>");

            // The body and the document end here, after the drop-downs, so every element the
            // earlier scripts look up by id has been written before the page closes.
            pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
