/*
 * Renders the participant dialog of the process designer as one HTML page, for creating a new
 * participant or editing a stored one. On the server it reads the request, loads the stored
 * participant when editing, and decides what may be changed: it looks at the locked process, the
 * user's rights, the global-scope restriction and how many associations and actions exist. Those
 * decisions go into the page in two ways: as literal true/false values inside the script, and as
 * the choice of editable or read-only controls. Picking users or other associations posts
 * PARTICIPANT_FORM into a second-level dialog, the query help and query test post their own small
 * forms, and Save posts FORM_SAVE once the client checks pass.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web.UI;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Web.UI.Administration {
	public partial class ProcessParticipantPages {

		#region Form Participant

		/// <summary>
		/// Writes the whole page, from the head through the closing html tag, straight to
		/// pageController, and returns nothing. It reads ID_PARTICIPANT, ID_PROCESS, VERSION,
		/// ID_FOLDER, GLOBAL_SCOPE, WINDOW_OPENER, SORTBY, ORDER, ABSOLUTE_PAGE, VIEW and CLOSE
		/// from the request and carries most of them on into the forms it emits, so the next
		/// request gets the same context back. Either failure path returns early, and the HTML
		/// written up to that point stays in the response with the body still open.
		/// </summary>
		public static void ShowForm(PageController pageController) {
			// These width and height pairs size the second-level picker dialogs. They are
			// concatenated into user_selectPartipant below, one pair per picker: users, groups,
			// directories and coordinators. To change a picker's opening size, change it here; the
			// minimum sizes are set separately in the emitted script.
			int participantWidthWindowCurrentActivity = 715;
			int participantHeightWindowCurrentActivity = 372;
			int participantWidthWindow = 715;
			int participantHeightWindow = 400;
			int participantWidthWindowDir = 715;
			int participantHeightWindowDir = 330;
			int participantWidthWindowCurrentCoord = 715;
			int participantHeightWindowCurrentCoord = 371;

			string participantName = null;
			string participantDescription = null;
			string participantRole = null;
			string participantType = null;
			string supervisorDSQuery = null;
			string dataCommentPermission = null;
			bool chackGlobalScope = false;
			int permissionSuperAccess = 0;
			bool boolTypParticipant = false;
			bool ccPartWithActivityInRequesterRole = false;
			bool requesterExists = false;
			DataSet dataSet = null;

			// The token goes into every form that posts back to the script path except
			// FORM_QUERY_HELP: the picker form, the refresh form, the query test form and the save
			// form.
			string wfgenCsrfToken = pageController.GetDalviVioCsrfToken(true);
			// A participant id of -1 means "new participant". Every later branch keys off that
			// value through blnModif, so the default here decides between create mode and edit
			// mode.
			int participantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
			string participantNameWindowOpener = pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty);
			string strOrderClmu = pageController.GetHttpParameter("SORTBY", "NAME");
			string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
			int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			string viewDetail = pageController.GetHttpParameter("VIEW", string.Empty);
			int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int processVersion = pageController.GetInt32HttpParameter("VERSION", -1);
			bool scope = pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y";
			bool isWindowOpenerCanvasFlash = pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH";

			ProcessParticipantsManager participantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// The designer canvas may open this dialog with a participant name in place of an id.
			// In that case the id is looked up by name within processId. If that lookup gives back
			// a real id, the page then switches into edit mode.
			if (isWindowOpenerCanvasFlash && participantId == -1 && !string.IsNullOrEmpty(participantNameWindowOpener)) {
				participantId = participantsManager.GetProcessParticipantIdentifier(processId, participantNameWindowOpener);
			}

			// Edit mode holds whenever the id is anything other than -1. Example:
			// ID_PARTICIPANT=12 gives true, and a missing parameter gives -1 and so false.
			bool blnModif = !(participantId == -1);

			// Administrators always have permission. Anyone else has it only when the request's
			// GLOBAL_SCOPE is not "Y". This value is taken from the request parameter before the
			// stored scope is read further down, and it controls whether the name and description
			// are editable, which type choices are offered, and whether participantRules calls are
			// emitted.
			bool havePermission;
			if (pageController.CurrentUserIdentity.IsAdministrator) {
				havePermission = true;
			} else {
				havePermission = !scope;
			}

			// When the process is read-only, init skips onChangeRole and the focus call. The name,
			// description and role are then shown as labels with hidden fields, the type becomes
			// fixed, and the Delete button is rendered disabled.
			bool blnLocked = participantsManager.IsProcessReadOnly(processId);

			FilterCriteriaCollection filter = new FilterCriteriaCollection();
			filter.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equals));

			// The title is written twice: once into the HTML header, and once into the script that
			// retitles the parent's participant dialog.
			string pageTitle = blnModif ? pageController.GetLabel("ProcessParticipantEditPageTitle") : pageController.GetLabel("ProcessParticipantHeaderTitleNewProcessParticipant");

			pageController.BuildHtmlHeader(pageTitle, false, false, true, "HTML 5", false, true, true, "");
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("var win_wfd = null;");
			pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC = window;"); //store this Participant form window
			pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
			// The script only reconfigures the dialog when the parent exposes $WFD_PARTICIPANT. On
			// close, it resubmits FORM_REFRESH in the participant list window, but only if the
			// parent's changed-data flag is set and that list window is registered. It then
			// empties the dialog so that a later open starts clean.
			pageController.Write("if(window.parent.$WFD_PARTICIPANT != null) {  ");
			pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog('option', 'title', \"" + pageTitle + "\"); ");
			pageController.Write("  window.parent.$WFD_PARTICIPANT.dialog({ close : function(){ ");
			pageController.Write("                                          if(window.parent.$WFD_DATA_CHANGED_PART != null && window.parent.$WFD_DATA_CHANGED_PART && window.parent.$WFD_SHOW_LIST_PART_DOC != null) { ");
			pageController.Write("                                              window.parent.$WFD_SHOW_LIST_PART_DOC.getElementById('FORM_REFRESH').submit(); ");
			pageController.Write("                                          }");
			pageController.Write("                                          $(this).empty();");
			pageController.Write("                                      } });");
			pageController.Write("}");
			// This is the client-side check that the Save and Save & Close buttons run before
			// posting FORM_SAVE. The name, description and type are checked first, each through
			// checkFormFieldInformation with hex-encoded labels. Then come the association rules
			// for each type. The first failing rule returns false, so the form is not submitted.
			pageController.Write("function verifParticipantInfo()");
			pageController.Write("{\t");
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME, \"" + pageController.GetLabel("ErrorVerifParticipantName").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ErrorVerifParticipantBlankName").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, \"" + pageController.GetLabel("ErrorVerifParticipantDescription").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ErrorVerifParticipantBlankDescription").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("if(!checkFormFieldInformation(getParticipantTypeCtrl(), \"" + pageController.GetLabel("ErrorVerifParticipantType").FormatUnicodeStringToHexa() + "\",\"\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			//si part humain et que celui ci ne comporte pas au dessus d'un utilisateur actif alors exiger le choix d'un utilisateur
			pageController.Write("if((getParticipantTypeCtrl().value == 'HUMAN') && (" + (participantsManager.CountUsersFromParticipant(participantId) != 1 ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + pageController.GetLabel("ErrorNoSingleUserSelected").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          \"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			//si part coordinateur et qu'il ne comporte pas au dessus de 1 coordinateur alors exiger le choix d'une association coord 
			pageController.Write("if((getParticipantTypeCtrl().value == 'COORDINATOR') && (" + (participantsManager.CountCoordinatorsFromParticipant(participantId) == 0 ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_COORDINATOR.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + pageController.GetLabel("ErrorNoCoordForUserCoordinator").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          \"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Coordinators');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			//si part coordinateur ou request manager et qu'il ne comporte pas au dessus d'une association user alors exiger le choix d'une association user
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='' && document.getElementById('FORM_SAVE').MAPTO_GROUP.value=='' && document.getElementById('FORM_SAVE').MAPTO_DIRECTORY.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + pageController.GetLabel("ErrorNoUserSelected").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          \"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			//si part manager role et qu'il ne comporte pas au dessus d'une association alors exiger le choix d'une association
			pageController.Write("if((getParticipantTypeCtrl().value == 'ROLE') && (" + (participantsManager.CountAssociationFromParticipant(participantId, "ALL") == 0 ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='' && document.getElementById('FORM_SAVE').MAPTO_GROUP.value=='' && document.getElementById('FORM_SAVE').MAPTO_DIRECTORY.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + pageController.GetLabel("ErrorNoUserSelected").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          \"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			pageController.Write("return true;");
			pageController.Write("}");
			// This variant runs only the name, description and type field checks, with none of the
			// association rules that verifParticipantInfo applies.
			pageController.Write("function verifParticipantInfoFromOpener()");
			pageController.Write("{\t");
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME, \"" + pageController.GetLabel("ErrorVerifParticipantName").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ErrorVerifParticipantBlankName").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, \"" + pageController.GetLabel("ErrorVerifParticipantDescription").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ErrorVerifParticipantBlankDescription").FormatUnicodeStringToHexa() + "\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("if(!checkFormFieldInformation(getParticipantTypeCtrl(), \"" + pageController.GetLabel("ErrorVerifParticipantType").FormatUnicodeStringToHexa() + "\",\"\",\"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogError").FormatUnicodeStringToHexa() + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("return true;");
			pageController.Write("}");

			//function refreshing page
			pageController.Write("function refresh(participantId)");
			pageController.Write("{");
			pageController.Write("document.getElementById('REFRESH_FORM').ID_PARTICIPANT.value=participantId;");
			pageController.Write("document.getElementById('REFRESH_FORM').submit();");
			pageController.Write("}");

			//function SupervisorScopeQueryHelp 
			pageController.Write("function showSupervisorScopeQueryHelp()");
			pageController.Write("{");
			pageController.Write("\topenDialog(null, 'WinSupervisorScopeQueryHelp',455,610, window.parent.$WFD_PARTICIPANT_LVL2, true);");
			pageController.Write("  document.getElementById('FORM_QUERY_HELP').submit();");
			pageController.Write("}");

			//function SupervisorScopeQueryCheck
			pageController.Write("function checkSupervisorScopeQuery()");
			pageController.Write("{\t");
			pageController.Write("\tif (trim(document.getElementById('FORM_SAVE').DATASOURCE_QUERY.value)!='') {");
			pageController.Write("\t  document.getElementById('FORM_QUERY_TEST').DATASOURCE_QUERY.value=document.getElementById('FORM_SAVE').DATASOURCE_QUERY.value;");
			pageController.Write("    document.getElementById('FORM_QUERY_TEST').submit();");
			pageController.Write("  }");
			pageController.Write("}");

			//Called when participant select a user, group, directory or coordinator.
			pageController.Write("function user_selectPartipant(popupPage)");
			pageController.Write("{");
			//Position JS calls before window.parent.$WFD_PARTICIPANT_LVL2.dialog call. This solves Focus problem when we have open multiple parent windows 
			//             with Participant dialogs
			pageController.Write("getInfo();");
			pageController.Write("switch(popupPage)");
			pageController.Write("{");
			pageController.Write("   case 'Users':");
			pageController.Write("      openDialog(null, 'ListWin',  " + participantWidthWindowCurrentActivity + ", " + participantHeightWindowCurrentActivity + ", window.parent.$WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PROCESS_PARTICIPANT_USER_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').FROMLIST.value='Y';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("       window.parent.$WFD_PARTICIPANT_LVL2.dialog({minWidth: 678, minHeight: 385});");
			pageController.Write("      break;");
			pageController.Write("   case 'Groups':");
			pageController.Write("      openDialog(null, 'ListWin', " + participantWidthWindow + ", " + participantHeightWindow + ", window.parent.$WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PROCESS_PARTICIPANT_GROUP_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').FROMLIST.value='Y';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("       window.parent.$WFD_PARTICIPANT_LVL2.dialog({minWidth: 678, minHeight: 423});");
			pageController.Write("      break;");
			pageController.Write("   case 'Directories':");
			pageController.Write("      openDialog(null, 'ListWin', " + participantWidthWindowDir + ", " + participantHeightWindowDir + ", window.parent.$WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PROCESS_PARTICIPANT_DIRECTORY_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').FROMLIST.value='Y';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog({minWidth: 678, minHeight: 353});");
			pageController.Write("      break;");
			pageController.Write("   case 'Coordinators':");
			pageController.Write("      openDialog(null, 'ListWin', " + participantWidthWindowCurrentCoord + ", " + participantHeightWindowCurrentCoord + ", window.parent.$WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PROCESS_PARTICIPANT_COORDINATOR_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').FROMLIST.value='Y';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog({minWidth: 678, minHeight: 385});");
			pageController.Write("      break;");
			pageController.Write("}");
			pageController.Write("}");
			//Fills some data that would have been lost otherwise
			pageController.Write("function getInfo()");
			pageController.Write("{");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').NAME.value=document.getElementById('FORM_SAVE').NAME.value;");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').DESCRIPTION.value=document.getElementById('FORM_SAVE').DESCRIPTION.value;");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').ID_PARTICIPANT_ROLE.value=document.getElementById('FORM_SAVE').ID_PARTICIPANT_ROLE.value;");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').ID_PARTICIPANT_TYPE.value=getParticipantTypeCtrl().value;");
			pageController.Write("      if (document.getElementById('FORM_SAVE').VIEW_GRAPHICS.checked)");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').VIEW_GRAPHICS.value='Y';");
			pageController.Write("      }");
			pageController.Write("      else");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').VIEW_GRAPHICS.value='N';");
			pageController.Write("      }");
			pageController.Write("      if (document.getElementById('FORM_SAVE').ACCESS_ALL_REQUESTS.checked) {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').ACCESS_ALL_REQUESTS.value='Y';");
			pageController.Write("      }");
			pageController.Write("      else {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').ACCESS_ALL_REQUESTS.value='N';");
			pageController.Write("      }");
			pageController.Write("      if (document.getElementById('FORM_SAVE').REASSIGN_ACTION.checked)");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').REASSIGN_ACTION.value='Y';");
			pageController.Write("      }");
			pageController.Write("      else");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').REASSIGN_ACTION.value='N';");
			pageController.Write("      }");
			pageController.Write("      if (document.getElementById('FORM_SAVE').CANCEL_REQUEST.checked)");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').CANCEL_REQUEST.value='Y';");
			pageController.Write("      }");
			pageController.Write("      else");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').CANCEL_REQUEST.value='N';");
			pageController.Write("      }");
			pageController.Write("      if (document.getElementById('FORM_SAVE').VIEW_STATISTICS.checked)");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').VIEW_STATISTICS.value='Y';");
			pageController.Write("      }");
			pageController.Write("      else");
			pageController.Write("      {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').VIEW_STATISTICS.value='N';");
			pageController.Write("      }");
			pageController.Write("      var arrCommentsPermissions = document.getElementById('FORM_SAVE').COMMENTS_PERMISSIONS;");
			pageController.Write("      for (var i = 0; i < arrCommentsPermissions.length; i++) {");
			pageController.Write("        if (arrCommentsPermissions[i].checked) {");
			pageController.Write("          document.getElementById('PARTICIPANT_FORM').COMMENTS_PERMISSIONS.value=arrCommentsPermissions[i].value;");
			pageController.Write("        }");
			pageController.Write("      }");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').DATASOURCE_QUERY.value=document.getElementById('FORM_SAVE').DATASOURCE_QUERY.value;");
			pageController.Write("}");
			// Two controls share the name ID_PARTICIPANT_TYPE. Only when editing an existing
			// participant whose role select currently says SUPERVISOR does this return the
			// read-only hidden input. In every other case it returns the editable select. blnModif
			// is written in as a literal, so a new participant always gets the select.
			pageController.Write("function getParticipantTypeCtrl() {");
			//return wich control you have to take depending on the role and participant status
			pageController.Write("\tvar oRoleSelect = document.getElementById('FORM_SAVE').ID_PARTICIPANT_ROLE;");
			pageController.Write("\tif (oRoleSelect.value=='SUPERVISOR' && (" + (blnModif ? "true" : "false") + ")) {");
			pageController.Write("\t\treturn document.all.participantTypeReadOnlyCtrl;");
			pageController.Write("\t} else {");
			pageController.Write("\t\treturn document.all.participantTypeEditableCtrl;");
			pageController.Write("\t}");
			pageController.Write("}");
			// Maps the chosen type to the association links that can be used. Empty: none. HUMAN:
			// users only. ROLE: users, groups and directories. COORDINATOR: all four. Any other
			// value leaves the links as they are. The server renders the initial visibility with
			// the same table.
			pageController.Write("function participantRules(oSelect) {");
			pageController.Write("\tif (oSelect.value=='') {");
			pageController.Write("\t\tswitchLink('USER',false);");
			pageController.Write("\t\tswitchLink('GROUP',false);");
			pageController.Write("\t\tswitchLink('DIRECTORY',false);");
			pageController.Write("\t\tswitchLink('COORDINATOR',false);");
			pageController.Write("\t} else if (oSelect.value=='HUMAN') {");
			pageController.Write("\t\tswitchLink('USER',true);");
			pageController.Write("\t\tswitchLink('GROUP',false);");
			pageController.Write("\t\tswitchLink('DIRECTORY',false);");
			pageController.Write("\t\tswitchLink('COORDINATOR',false);");
			pageController.Write("\t} else if (oSelect.value=='ROLE') {");
			pageController.Write("\t\tswitchLink('USER',true);");
			pageController.Write("\t\tswitchLink('GROUP',true);");
			pageController.Write("\t\tswitchLink('DIRECTORY',true);");
			pageController.Write("\t\tswitchLink('COORDINATOR',false);");
			pageController.Write("\t} else if (oSelect.value=='COORDINATOR') {");
			pageController.Write("\t\tswitchLink('USER',true);");
			pageController.Write("\t\tswitchLink('GROUP',true);");
			pageController.Write("\t\tswitchLink('DIRECTORY',true);");
			pageController.Write("\t\tswitchLink('COORDINATOR',true);");
			pageController.Write("\t}");
			pageController.Write("}");
			// Shows either the clickable _ON link or the plain _OFF span for one association kind.
			// Only for USER does it also toggle the disabled flag of the _OFF span.
			pageController.Write("function switchLink(id,b) {");
			pageController.Write("\tif (b) {");
			pageController.Write("\t\tdocument.all[id+'_ON'].style.display='';");
			pageController.Write("\t\tdocument.all[id+'_OFF'].style.display='none';");
			pageController.Write("\t\tif (id=='USER'){document.all[id+'_OFF'].disabled=true}");
			pageController.Write("\t} else {");
			pageController.Write("\t\tdocument.all[id+'_ON'].style.display='none';");
			pageController.Write("\t\tdocument.all[id+'_OFF'].style.display='';");
			pageController.Write("\t\tif (id=='USER'){document.all[id+'_OFF'].disabled=false}");
			pageController.Write("\t}");
			pageController.Write("}");
			// SUPERVISOR enables the three rights checkboxes, the scope query field and its help
			// and test links. It also forces the comment permission to RW and disables those
			// radios. Every other role reverses this and re-enables the radios without changing
			// their selection. Disabled controls are left out of a form post, so the state chosen
			// here decides which values FORM_SAVE sends. The function ends by re-evaluating the
			// type control.
			pageController.Write("function onChangeRole(oRoleSelect) {");
			pageController.Write("\tif (oRoleSelect.value=='SUPERVISOR') {");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').REASSIGN_ACTION.disabled=false;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').CANCEL_REQUEST.disabled=false;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').VIEW_STATISTICS.disabled=false;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').DATASOURCE_QUERY.disabled=false;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_ON.style.display='';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_ON.disabled=false;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_OFF.style.display='none';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_OFF.disabled=true;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_ON.style.display='';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_ON.disabled=false;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_OFF.style.display='none';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_OFF.disabled=true;");
			pageController.Write("      var arrCommentsPermissions = document.getElementById('FORM_SAVE').COMMENTS_PERMISSIONS;");
			pageController.Write("      for (var i = 0; i < arrCommentsPermissions.length; i++) {");
			pageController.Write("        arrCommentsPermissions[i].disabled=true;");
			pageController.Write("        if (arrCommentsPermissions[i].value == 'RW') {");
			pageController.Write("          arrCommentsPermissions[i].checked=true;");
			pageController.Write("        }");
			pageController.Write("      }");
			pageController.Write("\t} else {");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').REASSIGN_ACTION.disabled=true;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').CANCEL_REQUEST.disabled=true;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').VIEW_STATISTICS.disabled=true;");
			pageController.Write("\t\tdocument.getElementById('FORM_SAVE').DATASOURCE_QUERY.disabled=true;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_ON.style.display='none';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_ON.disabled=true;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_OFF.style.display='';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_HELP_OFF.disabled=false;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_ON.style.display='none';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_ON.disabled=true;");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_OFF.style.display='';");
			pageController.Write("\t\tdocument.all.LINK_QUERY_TEST_OFF.disabled=false;");
			pageController.Write("      var arrCommentsPermissions = document.getElementById('FORM_SAVE').COMMENTS_PERMISSIONS;");
			pageController.Write("      for (var i = 0; i < arrCommentsPermissions.length; i++) {");
			pageController.Write("        arrCommentsPermissions[i].disabled=false;");
			pageController.Write("      }");
			pageController.Write("\t}");
			pageController.Write("\tenableParticipantType(oRoleSelect);");
			pageController.Write("}");
			// When editing a supervisor, only the read-only hidden type input is enabled, so only
			// it is posted. In every other case, only the editable select is enabled. The null
			// checks cover the fixed-type layout, where neither span is rendered. participantRules
			// is written in only when havePermission holds. Without it, the association links keep
			// the visibility rendered by the server.
			pageController.Write("function enableParticipantType(oRoleSelect) {");
			pageController.Write("\tif ((" + (blnModif ? "true" : "false") + ") && (oRoleSelect.value=='SUPERVISOR')) {");
			pageController.Write("      if (document.getElementById('participantTypeEditable') != null)");
			pageController.Write("\t\t    document.getElementById('participantTypeEditable').style.display='none';");
			pageController.Write("\t\tdocument.getElementById('participantTypeEditableCtrl').disabled=true;");
			pageController.Write("      if (document.getElementById('participantTypeReadOnly') != null)");
			pageController.Write("\t\t    document.getElementById('participantTypeReadOnly').style.display='';");
			pageController.Write("\t\tdocument.getElementById('participantTypeReadOnlyCtrl').disabled=false;");
			if (havePermission) {
				pageController.Write("\t\tparticipantRules(document.getElementById('participantTypeReadOnlyCtrl'));");
			}
			pageController.Write("\t} else {");
			pageController.Write("      if (document.getElementById('participantTypeEditable') != null)");
			pageController.Write("\t\t   document.getElementById('participantTypeEditable').style.display='';");
			pageController.Write("\t\tdocument.getElementById('participantTypeEditableCtrl').disabled=false;");
			pageController.Write("      if (document.getElementById('participantTypeReadOnly') != null)");
			pageController.Write("\t\t   document.getElementById('participantTypeReadOnly').style.display='none';");
			pageController.Write("\t\tdocument.getElementById('participantTypeReadOnlyCtrl').disabled=true;");
			if (havePermission) {
				pageController.Write("\t\tparticipantRules(document.getElementById('participantTypeEditableCtrl'));");
			}
			pageController.Write("\t}");
			pageController.Write("}");
			// Runs from the body onload. On a locked process it skips onChangeRole and the focus
			// call, so the disabled states rendered by the server stay as they are.
			pageController.Write("function init() {");
			pageController.Write(blnLocked ? string.Empty : "onChangeRole(document.getElementById('FORM_SAVE').ID_PARTICIPANT_ROLE);");
			if (!blnLocked) {
				pageController.Write("document.getElementById('FORM_SAVE').NAME.focus();");
			}
			//Prevents users to use the Designer while this form is open.
			pageController.Write("\tif (win_wfd != null){");
			pageController.Write("\t  if (typeof(win_wfd.wfCanvasFlashCursorInVisible) != 'undefined') {");
			pageController.Write("      win_wfd.userCanDoOperation('false');");
			pageController.Write("\t  }");
			pageController.Write("\t}");
			pageController.Write("}");

			// This function is only emitted when the canvas opened the dialog. It runs from
			// onbeforeunload and from the Close button. It re-enables operations in the designer
			// window, but only when that window defines wfCanvasFlashCursorVisible.
			if (isWindowOpenerCanvasFlash) {
				pageController.Write("function updateWfCanvasFlash () {");
				pageController.Write("  if(typeof(win_wfd)!='undefined'){");
				pageController.Write("    if(typeof(win_wfd.wfCanvasFlashCursorVisible)!='undefined'){");
				pageController.Write("       win_wfd.userCanDoOperation('true');");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("}");
			}

			// When the user confirms, DEL_REQUEST is set to Y and FORM_SAVE is posted. A deletion
			// therefore travels in the same PROCESS_PARTICIPANT_SAVE request as a save, marked by
			// that flag. Cancelling does nothing.
			pageController.Write("function removeParticipant() {");
			pageController.Write("  $.confirm( ");
			pageController.Write("      \"" + pageController.GetLabel("JavaScriptPromptConfirmDeletion").FormatUnicodeStringToHexa() + "\" , ");
			pageController.Write("      \"" + pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion").FormatUnicodeStringToHexa() + "\" ,");
			pageController.Write("      function(){ ");
			pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
			pageController.Write("          document.getElementById('FORM_SAVE').submit();");
			pageController.Write("      },");
			pageController.Write("      function(){ } ");
			pageController.Write("\t);");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");

			// The onbeforeunload hook is added only for canvas openers, matching the conditional
			// definition of updateWfCanvasFlash.
			pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init();\" " + (isWindowOpenerCanvasFlash ? "onbeforeunload=\"updateWfCanvasFlash();\"" : string.Empty) + ">");

			if (blnModif) {
				// get participant values
				DataSet lds;
				try {
					// The returned DataSet is expected to hold the WFPARTICIPANT table and the
					// WFPROCESS_PARTICIPANT table, and only the first row of each is read. If
					// loading fails, an error message is written into the already open body and
					// the method returns.
					lds = participantsManager.GetParticipant(participantId, processId, null, new[] { "WFPROCESS_PARTICIPANT" }, null);
				} catch (Exception ex) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}

				DataRow pdr = lds.Tables["WFPARTICIPANT"].Rows[0];
				DataRow ppdr = lds.Tables["WFPROCESS_PARTICIPANT"].Rows[0];

				// The name, description, global scope and type come from the participant row. The
				// role, graphics flag, all-requests flag, supervisor rights mask, scope query and
				// comment permission come from the row that links the participant to this process.
				participantName = DataAccess.GetStringFieldValue(pdr, "NAME");
				participantDescription = DataAccess.GetStringFieldValue(pdr, "DESCRIPTION");
				// From here on, scope holds the stored value rather than the request parameter. It
				// drives the label shown, the hidden GLOBAL_SCOPE fields and
				// isWindowRestrictedToParticipant, while havePermission keeps the value taken from
				// the request.
				scope = DataAccess.GetStringFieldValue(pdr, "GLOBAL_SCOPE") == "Y";

				participantType = DataAccess.GetStringFieldValue(pdr, "ID_PARTICIPANT_TYPE");
				participantRole = DataAccess.GetStringFieldValue(ppdr, "ID_PARTICIPANT_ROLE");
				chackGlobalScope = DataAccess.GetStringFieldValue(ppdr, "VIEW_GRAPHICS") == "Y";
				boolTypParticipant = DataAccess.GetStringFieldValue(ppdr, "ACCESS_ALL_REQUESTS") == "Y";

				// A missing SUPERVISOR_ACCESSRIGHTS reads as 0, so none of the rights checkboxes
				// are checked. A missing DATASOURCE_QUERY or COMMENTS_PERMISSIONS reads as an
				// empty string, so the later Equals calls always have a non-null value.
				permissionSuperAccess = DataAccess.GetInt32FieldValue(ppdr, "SUPERVISOR_ACCESSRIGHTS", 0);
				supervisorDSQuery = DataAccess.GetStringFieldValue(ppdr, "DATASOURCE_QUERY", string.Empty);
				dataCommentPermission = DataAccess.GetStringFieldValue(ppdr, "COMMENTS_PERMISSIONS", string.Empty);

				// A REQUESTER participant becomes role-locked if any of its activities in this
				// process has the assign type PUSH_AUTO_REQUESTER. The loop stops at the first
				// match. requesterExists then makes the role render as a fixed label with a hidden
				// field.
				if (participantRole == "REQUESTER") {
					DataSet activityDataSet = participantsManager.GetActivity(participantId, processId);
					foreach (DataRow activityRow in activityDataSet.Tables["WFACTIVITY"].Rows) {
						if (DataAccess.GetStringFieldValue(activityRow, "ID_ASSIGN_TYPE") == "PUSH_AUTO_REQUESTER") {
							requesterExists = true;
							break;
						}
					}
					activityDataSet.Dispose();
				}
				lds.Dispose();
			} else {
				// The defaults for a new participant are: the graphics checkbox checked, a rights
				// mask of 7 and no comment permission. The rights checkboxes test the mask with
				// bitwise AND, and 7 has the bits 1, 2 and 4 set. A new participant's role is
				// null, though, so those checkboxes render disabled until SUPERVISOR is chosen.
				participantId = -1;
				chackGlobalScope = true;
				permissionSuperAccess = 7;
				dataCommentPermission = "";
			}

			// All three conditions must hold: the app setting
			// AdministrationRestrictManagerToModifyGlobalParticipant equals "Y", the stored or
			// requested scope is global, and the user is not an administrator. When restricted,
			// the name and description show as labels and the type is fixed, but the role select
			// stays editable.
			bool isWindowRestrictedToParticipant = ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y" &&
												   scope &&
												   !pageController.CurrentUserIdentity.IsAdministrator;

			// PARTICIPANT_FORM carries the dialog's state to the picker window named ListWin. Its
			// value fields start empty and getInfo fills them just before each post.
			// FILTER_DIRECTORY is set to the default directory id, and FROMLIST starts at N until
			// a picker sets it to Y.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"PARTICIPANT_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"ListWin\">", false);
			pageController.RegisterHiddenField("QUERY", string.Empty);
			pageController.RegisterHiddenField("GLOBAL_SCOPE", scope ? "Y" : "N");
			pageController.RegisterHiddenField("NAME", string.Empty);
			pageController.RegisterHiddenField("DESCRIPTION", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT_ROLE", string.Empty);
			pageController.RegisterHiddenField("VIEW_GRAPHICS", string.Empty);
			pageController.RegisterHiddenField("ACCESS_ALL_REQUESTS", string.Empty);
			pageController.RegisterHiddenField("REASSIGN_ACTION", string.Empty);
			pageController.RegisterHiddenField("CANCEL_REQUEST", string.Empty);
			pageController.RegisterHiddenField("VIEW_STATISTICS", string.Empty);
			pageController.RegisterHiddenField("COMMENTS_PERMISSIONS", string.Empty);
			pageController.RegisterHiddenField("DATASOURCE_QUERY", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT", participantId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			pageController.RegisterHiddenField("CLOSE", pageController.GetHttpParameter("CLOSE", string.Empty));
			pageController.RegisterHiddenField("VIEW", viewDetail);
			pageController.RegisterHiddenField("FILTER_DIRECTORY", directoriesManager.GetDefaultDirectoryId());
			pageController.RegisterHiddenField("WINDOW_OPENER", isWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
			pageController.RegisterHiddenField("FROMLIST", "N");
			pageController.Write("</form>");

			// REFRESH_FORM reloads this same page. Its ID_PARTICIPANT starts empty and is filled
			// by the refresh script function.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"REFRESH_FORM\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_FORM");
			pageController.RegisterHiddenField("ID_PARTICIPANT", string.Empty);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", processVersion);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			pageController.RegisterHiddenField("VIEW", viewDetail);
			pageController.RegisterHiddenField("WINDOW_OPENER", isWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
			pageController.Write("</form>");

			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_QUERY_HELP\" method=\"post\" target=\"WinSupervisorScopeQueryHelp\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "SHOW_SUPERVISOR_SCOPE_QUERY_HELP");
			pageController.Write("</form>");

			// FORM_QUERY_TEST posts into the hidden iframe written just after it. Its
			// DATASOURCE_QUERY is filled by checkSupervisorScopeQuery only at the moment of the
			// test.
			pageController.Write("<form style=\"margin:0px;\" id=\"FORM_QUERY_TEST\" method=\"post\" target=\"FORM_HIDDEN_QUERY_TEST\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "SHOW_SUPERVISOR_SCOPE_QUERY_TEST");
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("DATASOURCE_QUERY");
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
			pageController.Write("</form>");

			pageController.Write("<iframe style=\"display:none\" name=\"FORM_HIDDEN_QUERY_TEST\" src=\"about:blank\"></iframe>");

			// FORM_SAVE stays open until after the footer buttons, so every visible input in the
			// table belongs to it. The MAPTO fields start with the participant's current
			// associations of each kind, built by GetParticipantAssociationString with a "; "
			// separator. An empty MAPTO field is how verifParticipantInfo tells that no
			// association of that kind exists or has been picked.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_PARTICIPANT_SAVE");
			pageController.RegisterHiddenField("ID_PARTICIPANT", participantId);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", processVersion);
			pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
			pageController.RegisterHiddenField("CLOSE", pageController.GetHttpParameter("CLOSE", string.Empty));
			pageController.RegisterHiddenField("VIEW", viewDetail);
			pageController.RegisterHiddenField("MAPTO_USER", GetParticipantAssociationString(participantsManager, participantId, "USERS", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_GROUP", GetParticipantAssociationString(participantsManager, participantId, "GROUPS", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_DIRECTORY", GetParticipantAssociationString(participantsManager, participantId, "DIRECTORIES", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_COORDINATOR", GetParticipantAssociationString(participantsManager, participantId, "COORDINATORS", "; ", pageController));
			pageController.RegisterHiddenField("SORTBY", strOrderClmu);
			pageController.RegisterHiddenField("WINDOW_OPENER", isWindowOpenerCanvasFlash ? "CANVAS_FLASH" : string.Empty);
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
			pageController.RegisterHiddenField("ORDER", strOrder);
			pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
			pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
			pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");
			//FIRST PART OF THE FORM IS THE SAME FOR ALL BECAUSE IT IS NOT BASED ON PURE DATA BUT OTHER ELEMENTS (LIKE LANG AND BD DEFAULT)
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyScopeField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			pageController.Write("<span class=\"Label\">" + (scope ? pageController.GetLabel("ProcessParticipantFormBodyScopeGlobal") : pageController.GetLabel("ProcessParticipantFormBodyScopeProcess")) + "</span>", false);
			// Hidden attribute for Global scope.
			pageController.RegisterHiddenField("GLOBAL_SCOPE", scope ? "Y" : "N");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyNameField") + "</span></td>");
			// There are three cases. On a locked or restricted page, and for a user without
			// permission, the name is a label backed by a hidden NAME field, so it is still
			// posted. Otherwise the name is a text input limited to 50 characters, empty for a new
			// participant. The label output is HTML-encoded.
			if (blnLocked || isWindowRestrictedToParticipant) {	// edition d'une participant n'etant pas dans process
				pageController.RegisterHiddenField("NAME", participantName);
				pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(participantName) + "</span>", false);
			} else if (havePermission) {
				pageController.Write("<td class=\"CellValue\"><input type=\"text\" class=\"InputTextCustomWidth\" style=\"width:277px;\" name=\"NAME\" maxlength=\"50\" value=\"" + (blnModif ? pageController.Server.HtmlEncode(participantName) : string.Empty) + "\" />", false);
			} else {
				pageController.RegisterHiddenField("NAME", participantName);
				pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(participantName) + "</span>", false);
			}

			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyDescriptionField") + "</span>", false);
			pageController.Write("</td>");
			// The label only shows the first part of the description, cut by Ellipses(40), while
			// the hidden DESCRIPTION field keeps the full text for the post. The editable input
			// allows up to 255 characters.
			if (blnLocked || isWindowRestrictedToParticipant) {
				pageController.RegisterHiddenField("DESCRIPTION", participantDescription);
				pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(participantDescription.Ellipses(40)) + "</span>", false);
			} else if (havePermission) {
				pageController.Write("<td class=\"CellValue\"><input type=\"text\" class=\"InputTextCustomWidth\" style=\"width:277px;\" name=\"DESCRIPTION\" size=\"56\" maxlength=\"255\" value=\"" + (blnModif ? pageController.Server.HtmlEncode(participantDescription) : string.Empty) + "\" />", false);
			} else {
				pageController.RegisterHiddenField("DESCRIPTION", participantDescription);
				pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(participantDescription.Ellipses(40)) + "</span>", false);
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyRoleField") + "</span></td>");
			// On a locked process, and for a requester with an auto-requester activity, the role
			// is fixed and its label is looked up by prefixing DB_WFPARTICIPANT_ROLE_ to it.
			// Otherwise a select is built. When CountParticipantRoleFromProcess reports more than
			// zero REQUESTER participants for this process and participant, REQUESTER is left out
			// with a NOT_IN filter. In every other case all roles are offered.
			if (blnLocked || requesterExists) {
				pageController.RegisterHiddenField("ID_PARTICIPANT_ROLE", participantRole);
				pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("DB_WFPARTICIPANT_ROLE_" + participantRole) + "</span>", false);
			} else {
				if (participantsManager.CountParticipantRoleFromProcess(participantId, processId, "REQUESTER") > 0) {
					filter = new FilterCriteriaCollection();
					filter.Add(new FilterCriteria("ID_PARTICIPANT_ROLE", "'REQUESTER'", ComparisonOperators.NOT_IN));
					pageController.Write("<td class=\"CellValue\">", false);
					pageController.Write("<select class=\"Select\" name=\"ID_PARTICIPANT_ROLE\" style=\"width:277px;\" onChange=\"onChangeRole(this);\">", false);
					pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, participantsManager.GetParticipantRoles(filter).Tables["WFPARTICIPANT_ROLE"], "ID_PARTICIPANT_ROLE", "ID_PARTICIPANT_ROLE", "DB_WFPARTICIPANT_ROLE_"), participantRole);
					pageController.Write("</select>", false);
				} else {
					pageController.Write("<td class=\"CellValue\">");
					pageController.Write("<select class=\"Select\" name=\"ID_PARTICIPANT_ROLE\" style=\"width:277px;\" onChange=\"onChangeRole(this);\">", false);
					pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, participantsManager.GetParticipantRoles().Tables["WFPARTICIPANT_ROLE"], "ID_PARTICIPANT_ROLE", "ID_PARTICIPANT_ROLE", "DB_WFPARTICIPANT_ROLE_"), participantRole);
					pageController.Write("</select>", false);
				}
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// The filter is reset so that only the type rules below add to it.
			// ccPartWithActivityInRequesterRole, once true, means the type is rendered as a fixed
			// label with a hidden field instead of a select.
			filter = new FilterCriteriaCollection();
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyTypeField") + "</span></td>");
			if (blnModif) {
				if (blnLocked || isWindowRestrictedToParticipant) {
					// si un process est lock l'utilisateur ne peux pas modifier les participants - when blocked for desiger, no modification is possible
					ccPartWithActivityInRequesterRole = true;
				} else {
					// The type rules are these. ROLE may switch to ROLE or COORDINATOR, and to
					// HUMAN as well when it has exactly one user, that user is active and it has
					// no actions. COORDINATOR may switch to ROLE or COORDINATOR only when it has
					// no PUSH_MANUAL_BYCOORD actions. HUMAN stays editable, with an empty filter,
					// only when it has no actions. Any other type, and any user without
					// permission, gets a fixed type. A new participant never enters this block, so
					// it keeps an empty filter.
					switch (participantType) {
						case "ROLE":
							if (havePermission) {
								string lstrWhereClause = "'ROLE','COORDINATOR'";
								if (participantsManager.CountUsersFromParticipant(participantId) == 1 && participantsManager.CountActiveUsersFromParticipant(participantId) == 1 && participantsManager.CountActionFromParticipant(participantId) == 0) {
									lstrWhereClause = lstrWhereClause + ",'HUMAN'";
								}
								filter.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", lstrWhereClause, ComparisonOperators.IN));
							} else {
								ccPartWithActivityInRequesterRole = true;
							}
							break;
						case "COORDINATOR":
							if (havePermission) {
								if (participantsManager.CountActionFromParticipant(participantId, "PUSH_MANUAL_BYCOORD") == 0) {
									string lstrWhereClause = "'ROLE','COORDINATOR'";
									filter.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", lstrWhereClause, ComparisonOperators.IN));
								} else {
									ccPartWithActivityInRequesterRole = true;
								}
							} else {
								ccPartWithActivityInRequesterRole = true;
							}
							break;
						case "HUMAN":
							if (havePermission) {
								if (participantsManager.CountActionFromParticipant(participantId) != 0) {
									ccPartWithActivityInRequesterRole = true;
								}
							} else {
								ccPartWithActivityInRequesterRole = true;
							}
							break;
						default:
							ccPartWithActivityInRequesterRole = true;
							break;
					}
				}
			}
			// When the type is fixed, this hidden field is what posts ID_PARTICIPANT_TYPE, because
			// no select is rendered.
			if (ccPartWithActivityInRequesterRole) {
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", participantType);
			}
			if (!ccPartWithActivityInRequesterRole) {
				if (filter == null)
					try {
						dataSet = participantsManager.GetParticipantTypes();
					} catch (Exception ex) {
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
						if (dataSet != null) {
							dataSet.Dispose();
						}
						return;
					}
				else {
					// A failure loading the types writes the error message and returns, leaving
					// the table open.
					try {
						dataSet = participantsManager.GetParticipantTypes(filter);
					} catch (Exception ex) {
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
						if (dataSet != null) {
							dataSet.Dispose();
						}
						return;
					}
				}
				// Both type controls are written with the same name, ID_PARTICIPANT_TYPE.
				// enableParticipantType enables exactly one of them when the page loads, so only
				// one value is posted. A new participant also gets an empty first option, which
				// the type check in verifParticipantInfo rejects.
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<span id=\"participantTypeEditable\">", false);
				pageController.Write("<select class=\"Select\" id=\"participantTypeEditableCtrl\" name=\"ID_PARTICIPANT_TYPE\" style=\"width:277px;\" onChange=\"participantRules(this);\">", false);
				if (!blnModif) {
					pageController.Write("<option value=\"\">" + pageController.GetLabel("ParticipantFormBodyDefaultTypeField") + "</option>", false);
				}
				pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, dataSet.Tables[0], "ID_PARTICIPANT_TYPE", "ID_PARTICIPANT_TYPE", "DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_"), participantType);
				pageController.Write("</select>", false);
				pageController.Write("</span>", false);
				pageController.Write("<span id=\"participantTypeReadOnly\">", false);
				pageController.Write("<span class=\"Label\" >" + pageController.GetLabel("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_" + participantType) + "  </span>", false);
				pageController.Write("<input type=\"hidden\" id=\"participantTypeReadOnlyCtrl\" name=\"ID_PARTICIPANT_TYPE\" value=\"" + participantType + "\"></input>", false);
				pageController.Write("</span>", false);
				pageController.Write("</td>");
			} else {
				// Fixed-type layout: the type is shown as a label, and hidden fields are
				// registered under the two control names the script reads through
				// getParticipantTypeCtrl, each holding the stored type.
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<span id=\"ID_PARTICIPANT_TYPE\" class=\"Label\" >" + pageController.GetLabel("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_" + participantType) + "</span>", false);
				pageController.RegisterHiddenField("participantTypeEditableCtrl", participantType);
				pageController.RegisterHiddenField("participantTypeReadOnlyCtrl", participantType);
				pageController.Write("</td>");
			}
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyUserField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The initial visibility follows the same rules as participantRules: the user link
			// shows in edit mode and the disabled span for a new participant. The link text is the
			// "none" label when there are no active users. Otherwise it is the encoded association
			// list, cut by Ellipses(100).
			pageController.Write("<span class=\"DisabledItem\" id=\"USER_OFF\" " + (blnModif ? "style=\"display:none\"" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodyAssociatedUsers_0") + "</span>", false);
			pageController.Write("<a class=\"Link\" id=\"USER_ON\"  " + (blnModif ? string.Empty : "style=\"display:none\"") + "  title=\"" + pageController.GetLabel("ProcessParticipantListBodyToolTipModifAssoc") + "\" href=\"javascript:user_selectPartipant('Users');\">", false);
			pageController.Write((participantsManager.CountActiveUsersFromParticipant(participantId) == 0 ? pageController.GetLabel("ProcessParticipantFormBodyAssociatedUsers_0") : pageController.Server.HtmlEncode(GetParticipantAssociationString(participantsManager, participantId, "USERS", "; ", pageController).Ellipses(100))), false);
			pageController.Write("</a></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyGroupField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">");
			// The group and directory links start visible only when editing a participant whose
			// type is not HUMAN, matching participantRules, where HUMAN allows users only. Below
			// each, the "none" label is written when the count is zero, and otherwise the encoded
			// list, cut by Ellipses(100).
			pageController.Write("<span class=\"DisabledItem\" id=\"GROUP_OFF\" " + ((participantType != "HUMAN") && (blnModif) ? "style='display:none'" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodyAssociatedGroups_0") + "</span>", false);
			pageController.Write("<a class=\"Link\" id=\"GROUP_ON\"  " + ((participantType != "HUMAN") && (blnModif) ? string.Empty : "style='display:none'") + " title=\"" + pageController.GetLabel("ProcessParticipantListBodyToolTipModifAssoc") + "\" href=\"javascript:user_selectPartipant('Groups');\">", false);
			if (participantsManager.CountGroupsFromParticipant(participantId) == 0) {
				pageController.Write(pageController.GetLabel("ProcessParticipantFormBodyAssociatedGroups_0"));
			} else {
				pageController.Write(pageController.Server.HtmlEncode(GetParticipantAssociationString(participantsManager, participantId, "GROUPS", "; ", pageController).Ellipses(100)), true);
			}
			pageController.Write("</a></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyDirectoryField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">");
			pageController.Write("<span class=\"DisabledItem\" id=\"DIRECTORY_OFF\" " + ((participantType != "HUMAN") && (blnModif) ? "style='display:none'" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodyAssociatedDirectories_0") + "</span>", false);
			pageController.Write("<a class=\"Link\" id=\"DIRECTORY_ON\"  " + ((participantType != "HUMAN") && (blnModif) ? string.Empty : "style='display:none'") + " title=\"" + pageController.GetLabel("ProcessParticipantListBodyToolTipModifAssoc") + "\" href=\"javascript:user_selectPartipant('Directories');\">", false);
			if (participantsManager.CountDirectoriesFromParticipant(participantId) == 0) {
				pageController.Write(pageController.GetLabel("ProcessParticipantFormBodyAssociatedDirectories_0"));
			} else {
				pageController.Write(pageController.Server.HtmlEncode(GetParticipantAssociationString(participantsManager, participantId, "DIRECTORIES", "; ", pageController).Ellipses(100)), true);
			}
			pageController.Write("</a></td>");
			pageController.Write("</tr>");


			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyCoordinatorField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The coordinator link starts visible only when editing a COORDINATOR participant,
			// because only that type enables it in participantRules.
			pageController.Write("<span class=\"DisabledItem\" id=\"COORDINATOR_OFF\" " + ((participantType == "COORDINATOR") && (blnModif) ? "style='display:none'" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodyAssociatedUsers_0") + "</span>", false);
			pageController.Write("<a class=\"Link\" id=\"COORDINATOR_ON\"  " + ((participantType == "COORDINATOR") && (blnModif) ? string.Empty : "style='display:none'") + " title=\"" + pageController.GetLabel("ProcessParticipantListBodyToolTipModifAssoc") + "\" href=\"javascript:user_selectPartipant('Coordinators');\">", false);
			if (participantsManager.CountCoordinatorsFromParticipant(participantId) == 0) {
				pageController.Write(pageController.GetLabel("ProcessParticipantFormBodyAssociatedUsers_0"));
			} else {
				pageController.Write(pageController.Server.HtmlEncode(GetParticipantAssociationString(participantsManager, participantId, "COORDINATORS", "; ", pageController).Ellipses(100)), true);
			}
			pageController.Write("</a></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyGraphicsField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The graphics checkbox reflects the VIEW_GRAPHICS column read into chackGlobalScope,
			// and the all-requests checkbox reflects ACCESS_ALL_REQUESTS read into
			// boolTypParticipant. Both post the value Y when checked.
			pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" value=\"Y\" name=\"VIEW_GRAPHICS\" " + (chackGlobalScope ? "checked" : string.Empty) + ">");
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyGraphicsFieldText") + "</span>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyRequestsPermissionFieldTooltip") + "\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyRequestsPermissionField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" value=\"Y\" name=\"ACCESS_ALL_REQUESTS\" " + (boolTypParticipant ? "checked" : string.Empty) + ">");
			pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyRequestsPermissionFieldText") + "</span>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyPermissionField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// Each rights checkbox is checked when the mask and its SupervisorRights value share a
			// bit. The box is disabled unless the role is SUPERVISOR, which matches what
			// onChangeRole sets when the page loads.
			pageController.Write("<input class=\"CheckBox\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipAction") + "\" type=\"checkbox\" " + (participantRole != "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"Y\" id=\"REASSIGN_ACTION\" name=\"REASSIGN_ACTION\" " + (Convert.ToBoolean(permissionSuperAccess & (int)SupervisorRights.ReassignAction) ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyReassignAction") + "</span>&nbsp;");
			pageController.Write("<input class=\"CheckBox\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipRequest") + "\" type=\"checkbox\" " + (participantRole != "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"Y\" id=\"CANCEL_REQUEST\" name=\"CANCEL_REQUEST\" " + (Convert.ToBoolean(permissionSuperAccess & (int)SupervisorRights.CancelRequest) ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyCancelRequest") + "</span>&nbsp;");
			pageController.Write("<input class=\"CheckBox\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipStatistic") + "\" type=\"checkbox\" " + (participantRole != "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"Y\" id=\"VIEW_STATISTICS\" name=\"VIEW_STATISTICS\" " + (Convert.ToBoolean(permissionSuperAccess & (int)SupervisorRights.ViewStatistic) ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyViewStatistics") + "</span>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionField") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The stored value selects the radio: empty or null selects the first one, "R" the
			// second and "RW" the third. For a supervisor all three are rendered disabled, and at
			// load onChangeRole also forces RW to be checked.
			pageController.Write("<input class=\"RadioButton\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipCommentPermissionNull") + "\" type=\"radio\" " + (participantRole == "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"\" name=\"COMMENTS_PERMISSIONS\" " + (string.IsNullOrEmpty(dataCommentPermission) ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionNull") + "</span>&nbsp;");
			pageController.Write("<input class=\"RadioButton\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipCommentPermissionRead") + "\" type=\"radio\" " + (participantRole == "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"R\" name=\"COMMENTS_PERMISSIONS\"  " + (dataCommentPermission.Equals("R") ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionRead") + "</span>&nbsp;");
			pageController.Write("<input class=\"RadioButton\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodyTooltipCommentPermissionReadWrite") + "\" type=\"radio\" " + (participantRole == "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"RW\" name=\"COMMENTS_PERMISSIONS\" " + (dataCommentPermission.Equals("RW") ? "checked" : string.Empty) + "><span class=\"Label\">" + pageController.GetLabel("ProcessParticipantFormBodyCommentsPermissionReadWrite") + "</span>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"CellLabel\">", false);
			pageController.Write("<span class=\"Label\">  " + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryField") + "(</span>", false);
			// The help and test links come in pairs: the _OFF span shows unless the role is
			// SUPERVISOR, and the _ON link shows only for SUPERVISOR. onChangeRole swaps the pair
			// whenever the role select changes.
			pageController.Write("<span class=\"DisabledItem\" id=\"LINK_QUERY_HELP_OFF\" name=\"LINK_QUERY_HELP_OFF\" " + (participantRole == "SUPERVISOR" ? "style=\"display:none\"" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryHelp") + "</span>", false);
			pageController.Write("<a href=\"javascript:{showSupervisorScopeQueryHelp();}\" class=\"Link\" id=\"LINK_QUERY_HELP_ON\" name=\"LINK_QUERY_HELP_ON\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryHelpToolTip") + "\" " + (participantRole != "SUPERVISOR" ? "style='display:none'" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryHelp") + "</a>", false);
			pageController.Write("<span class=\"Label\">)" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryFieldSuffix") + "</span>");
			pageController.Write("</td>");
			pageController.Write("<td class=\"CellValue\">", false);
			// The scope query input is enabled only for SUPERVISOR, allows up to 2000 characters,
			// and is filled with the encoded stored query only in edit mode.
			pageController.Write("<input type=\"text\" class=\"InputTextCustomWidth\" style=\"width:277px;\" id=\"DATASOURCE_QUERY\" name=\"DATASOURCE_QUERY\" size=\"56\" maxlength=\"2000\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryFieldToolTip") + "\" " + (participantRole != "SUPERVISOR" ? "disabled" : string.Empty) + " value=\"" + (blnModif ? pageController.Server.HtmlEncode(supervisorDSQuery) : string.Empty) + "\" />", false);
			pageController.Write("<span class=\"DisabledItem\" id=\"LINK_QUERY_TEST_OFF\" name=\"LINK_QUERY_TEST_OFF\" " + (participantRole == "SUPERVISOR" ? "style=\"display:none\"" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryTest") + "</span>", false);
			pageController.Write("<a href=\"javascript:{checkSupervisorScopeQuery();}\" class=\"Link Test\" id=\"LINK_QUERY_TEST_ON\" name=\"LINK_QUERY_TEST_ON\" title=\"" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryTestToolTip") + "\" " + (participantRole != "SUPERVISOR" ? "style='display:none'" : string.Empty) + ">" + pageController.GetLabel("ProcessParticipantFormBodySupervisorScopeQueryTest") + "</a>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");
			pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">", false);

			// The Delete button exists only in edit mode. It is clickable only when
			// IsProcessParticipantDeletionAllowed returns true and the process is not locked. If
			// deletion is not allowed, the button is rendered disabled.
			if (blnModif) {
				if (participantsManager.IsProcessParticipantDeletionAllowed(participantId, processId)) {
					pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonDelete") + "\" onclick=\"removeParticipant();\"" + (blnLocked ? " disabled" : string.Empty) + " />", false);
				} else {
					pageController.Write("<input class=\"Button\" type=\"button\" disabled=\"disabled\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonDelete") + "\" />", false);
				}
			}

			// For canvas openers, Close re-enables the designer before closing the parent dialog.
			// Other openers just close the dialog.
			if (isWindowOpenerCanvasFlash) {
				pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonClose") + "\" onclick=\"javascript:{updateWfCanvasFlash(); window.parent.$WFD_PARTICIPANT.dialog('close');}\" />", false);
			} else {
				pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT.dialog('close');\" />", false);
			}

			// Both buttons run verifParticipantInfo, then overwrite the CLOSE field that came from
			// the request. N keeps the dialog open after saving and Y asks for it to close.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonSave") + "\" onclick=\"javascript:if(verifParticipantInfo()){document.getElementById('FORM_SAVE').CLOSE.value='N';document.getElementById('FORM_SAVE').submit();}\" />", false);
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessParticipantFormButtonSaveClose") + "\" onclick=\"javascript:if(verifParticipantInfo()){document.getElementById('FORM_SAVE').CLOSE.value='Y';document.getElementById('FORM_SAVE').submit();}\" />", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");

			pageController.Write("</body>");
			pageController.Write("</html>");
		}


		#endregion

	}
}
