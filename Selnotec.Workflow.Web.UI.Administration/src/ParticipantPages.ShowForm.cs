/*
 * Renders the administration page that creates or edits a workflow participant, writing a complete
 * HTML document through the page controller. ShowForm rejects non-administrators, reads the
 * participant id and the list state (sort, order, page, filter) from the request, and loads the
 * stored name, description and type when an id is given. It emits inline script for validation,
 * for the popup lists of users, groups, directories and coordinators, for showing selection links
 * by type, and for deletion. It then writes three forms: PARTICIPANT_FORM posts into the ListWin
 * dialog, REFRESH_FORM reloads this page, and FORM_SAVE posts the participant with
 * QUERY=PARTICIPANT_SAVE. The participant types offered depend on the stored type and on user and
 * action counts read from the participants manager.
 */
#region using

using System;
using System.Data;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Directories;

#endregion

namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ParticipantPages
	{
		#region "form" Page Methods

		/// <summary>
		/// The page is written in a single pass, so the order of Write calls is the order of the
		/// HTML: head script first, then ShowHeader, the forms, and finally the script that creates
		/// the dialogs. On unauthorized access or a failed data load it writes an error message and
		/// returns, keeping whatever output was already written.
		/// </summary>
		public static void ShowForm(PageController pageController)
		{
			// A value of -1 means a new participant; any other value puts the page in edit mode.
			int iParticipantId;

			// form information
			string sParticipantName = null;
			string sDescription = null;
			string sIdParticipantType = null;

			// Size of the Users popup; this and the following pairs are rendered as numbers into
			// the openDialog calls of user_selectPartipant.
			int iFormBodyHeight = 372 ;	// default
			int iFormBodyWidth = 715 ;	// default

			// Size of the Groups popup.
			int iGridFormBodyHeight = 400;
			int iGridFormBodyWidth = 715;

			// Size of the Directories popup.
			int iGridRoleFormBodyHeight = 330;
			int iGridRoleFormBodyWidth = 715;

			// Size of the Coordinators popup.
			int iUserFormBodyHeight = 371 ;
			int iUserFormBodyWidth = 715 ;

			// Becomes true in edit mode when the stored type may not be changed; the type is then
			// shown as a label with a hidden field instead of a select.
			bool isParticipantTypeReadOnly = false;

			// The token is obtained before the administrator check and registered as the
			// WFGEN_CSRF_TOKEN hidden field right after ShowHeader succeeds.
			string sTokenValue = pageController.GetDalviVioCsrfToken(true);

			// A missing ID_PARTICIPANT gives -1, which selects new mode below.
			iParticipantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
			// Sort, order, page and filter values describe the list the user came from; this
			// method copies them into hidden fields for later requests.
			string sSortBy = pageController.GetHttpParameter("SORTBY", "NAME");
			string sOrder = pageController.GetHttpParameter("ORDER", "ASC");
			int iAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			string sFilterField = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
			string sFilterValue = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);

            // Non-administrators get only the security error, before any database manager is
            // created or any page content is written.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			ParticipantsManager participantManager;
			DirectoriesManager dirManager;
			
			// Both managers use the controller's provider name and connection string;
			// participantManager supplies every participant read below, while dirManager is only
			// asked for the default directory id.
			participantManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            dirManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Edit mode follows from the id alone: ID_PARTICIPANT=12 gives true, a missing
            // parameter gives -1 and false.
            bool showInUpadteMode = (iParticipantId!=-1);

			FilterCriteriaCollection filter = new FilterCriteriaCollection();
			filter.Add(new FilterCriteria(sFilterField, sFilterValue, ComparisonOperators.CONTAINS_USING_UPPERCASE));

			// Input box for NAME and Description are limited to 30 chars and 255 chars
			pageController.BuildHtmlHeader(pageController.GetLabel("ParticipantPageTitle"), false, false, false, "HTML 5", false);

			// The ?v= query carries the controller's Version, so the script and stylesheet URLs
			// change whenever that value changes.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath +
				"dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath +
				"dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			// verifParticipantInfo guards FORM_SAVE: the name, description and type must pass the
			// field helpers, and then the branch for the selected type may require an association.
			// Every label is passed through FormatUnicodeStringToHexa before being placed inside a
			// JavaScript string literal.
			pageController.Write("<script type=\"text/javascript\">"); // ### VALIDATE FORM DATA ###
			pageController.Write("function verifParticipantInfo()");
			pageController.Write("{	");
			// The name check gets two messages, one for an invalid value and one for a blank
			// value, plus the dialog title.
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantName")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantBlankName")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("else if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantDescription")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantBlankDescription")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("else if(!checkSelectFieldInformation(document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantType")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			// The server count is rendered into the script as a literal. A stored HUMAN
			// participant with 2 users renders "&& (true)", so MAPTO_USER must be non-empty. With
			// exactly 1 user it renders "(false)" and the branch is skipped. In new mode the count
			// is taken for id -1.
			pageController.Write("else if((document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE.value == 'HUMAN') && (" +
				((participantManager.CountUsersFromParticipant(iParticipantId) != 1) ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='')");
			pageController.Write("  {");
			// alert here receives a message, a title and a callback that reopens the Users popup,
			// and the validator then returns false so nothing is submitted.
			pageController.Write("      alert( ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoSingleUserSelected")) + "\" , ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			// For COORDINATOR, and only when no coordinators are stored, the script first requires
			// MAPTO_COORDINATOR and then at least one of MAPTO_USER, MAPTO_GROUP or
			// MAPTO_DIRECTORY.
			pageController.Write("else if((document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR') && (" +
				((participantManager.CountCoordinatorsFromParticipant(iParticipantId) == 0) ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_COORDINATOR.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Coordinators');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			// The alert fires only when all three fields are empty; any one of them is enough to
			// pass.
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='' && document.getElementById('FORM_SAVE').MAPTO_GROUP.value=='' && document.getElementById('FORM_SAVE').MAPTO_DIRECTORY.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoUserSelected")) + "\" , ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			// For ROLE the check applies only when the "ALL" association count is zero, and it
			// then needs a user, group or directory mapping.
			pageController.Write("else if((document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE.value == 'ROLE') && (" +
				((participantManager.CountAssociationFromParticipant(iParticipantId,"ALL") == 0) ? "true" : "false") + "))");
			pageController.Write("{");
			pageController.Write("  if(document.getElementById('FORM_SAVE').MAPTO_USER.value=='' && document.getElementById('FORM_SAVE').MAPTO_GROUP.value=='' && document.getElementById('FORM_SAVE').MAPTO_DIRECTORY.value=='')");
			pageController.Write("  {");
			pageController.Write("      alert( ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoUserSelected")) + "\" , ");
			pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
			pageController.Write("          function() { ");
			pageController.Write("              user_selectPartipant('Users');");
			pageController.Write("              return false;");
			pageController.Write("          }");
			pageController.Write("      );");
			pageController.Write("      return false;");
			pageController.Write("  }");
			pageController.Write("}");
			// This line is reached when every applicable check passed, or when stored associations
			// made the type branch render as false.
			pageController.Write("return true;");
			pageController.Write("}");

			// This second validator checks only name, description and type, without any
			// association rules.
			pageController.Write("function verifParticipantInfoFromOpener()");
			pageController.Write("{	");
			pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantName")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantBlankName")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("else if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantDescription")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantBlankDescription")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			// This is a separate if rather than an else-if, but each earlier branch returns, so
			// the result is the same.
			pageController.Write("if(!checkSelectFieldInformation(document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE, \"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifParticipantType")) + "\",\"" +
				StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
			pageController.Write("{");
			pageController.Write("      return false;");
			pageController.Write("}");
			pageController.Write("return true;");
			pageController.Write("}");

			// refresh of the form
			pageController.Write("function refresh(participantId)");
			// refresh posts REFRESH_FORM with the given id, which reloads this page
			// (QUERY=PARTICIPANT_FORM) for that participant while keeping the filter and page
			// values.
			pageController.Write("{");
			pageController.Write("  document.getElementById('REFRESH_FORM').ID_PARTICIPANT.value=participantId;");
			pageController.Write("  document.getElementById('REFRESH_FORM').submit();");
			pageController.Write("}");

			// user_selectPartipant first copies the unsaved name, description and type into
			// PARTICIPANT_FORM through getInfo. It then opens the ListWin dialog, sets QUERY to
			// the list for that association kind, and posts PARTICIPANT_FORM, whose target is
			// ListWin, so the list loads inside the dialog.
			pageController.Write("function user_selectPartipant(popupPage)");
			pageController.Write("{");
			pageController.Write("getInfo();");
			pageController.Write("switch(popupPage)");
			pageController.Write("{");
			pageController.Write("   case 'Users':");
			// The sizes come from the C# variables above, so the Users case renders as
			// openDialog(null, 'ListWin', 715, 372, ...).
			pageController.Write("      openDialog(null, 'ListWin', " + iFormBodyWidth.ToString() + ", " + iFormBodyHeight.ToString() + ", $WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PARTICIPANT_USER_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			// The minimum sizes are separate literals: the Users dialog opens 372 high but is
			// given minHeight 402.
			pageController.Write("      $WFD_PARTICIPANT_LVL2.dialog({minWidth: 715, minHeight:  402});");
			pageController.Write("      break;");
			pageController.Write("   case 'Groups':");
			pageController.Write("      openDialog(null, 'ListWin', " + iGridFormBodyWidth.ToString() + ", " + iGridFormBodyHeight.ToString() + ", $WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PARTICIPANT_GROUP_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("      $WFD_PARTICIPANT_LVL2.dialog({minWidth: 715, minHeight:  430});");
			pageController.Write("      break;");
			pageController.Write("   case 'Directories':");
			pageController.Write("      openDialog(null, 'ListWin', " + iGridRoleFormBodyWidth.ToString() + ", " + iGridRoleFormBodyHeight.ToString() + ", $WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PARTICIPANT_DIRECTORY_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("      $WFD_PARTICIPANT_LVL2.dialog({minWidth: 715, minHeight: 360});");
			pageController.Write("      break;");
			pageController.Write("   case 'Coordinators':");
			pageController.Write("      openDialog(null, 'ListWin', " + iUserFormBodyWidth.ToString() + ", " + iUserFormBodyHeight.ToString() + ", $WFD_PARTICIPANT_LVL2);");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').QUERY.value='PARTICIPANT_COORDINATOR_LIST';");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').submit();");
			pageController.Write("      $WFD_PARTICIPANT_LVL2.dialog({minWidth: 715, minHeight: 401});");
			pageController.Write("      break;");
			pageController.Write("}");
			pageController.Write("}"); // End of function user_selectPartipant(popupPage)

			// get the values for participant form
			pageController.Write("function getInfo()");
			// getInfo copies the visible field values so the list request carries edits that have
			// not been saved.
			pageController.Write("{");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').NAME.value=document.getElementById('FORM_SAVE').NAME.value;");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').DESCRIPTION.value=document.getElementById('FORM_SAVE').DESCRIPTION.value;");
			pageController.Write("      document.getElementById('PARTICIPANT_FORM').ID_PARTICIPANT_TYPE.value=document.getElementById('FORM_SAVE').ID_PARTICIPANT_TYPE.value;");
			pageController.Write("}");

			// participantRules maps the selected type to the active selection links. An empty
			// value enables none; HUMAN enables users only; ROLE enables users, groups and
			// directories; COORDINATOR enables all four. It runs from the type select's onChange.
			pageController.Write("function participantRules(oSelect) {");
			pageController.Write("	if (oSelect.value=='') {");
			pageController.Write("		switchLink('USER',false);");
			pageController.Write("		switchLink('GROUP',false);");
			pageController.Write("		switchLink('DIRECTORY',false);");
			pageController.Write("		switchLink('COORDINATOR',false);");
			pageController.Write("	} else if (oSelect.value=='HUMAN') {");
			pageController.Write("		switchLink('USER',true);");
			pageController.Write("		switchLink('GROUP',false);");
			pageController.Write("		switchLink('DIRECTORY',false);");
			pageController.Write("		switchLink('COORDINATOR',false);");
			pageController.Write("	} else if (oSelect.value=='ROLE') {");
			pageController.Write("		switchLink('USER',true);");
			pageController.Write("		switchLink('GROUP',true);");
			pageController.Write("		switchLink('DIRECTORY',true);");
			pageController.Write("		switchLink('COORDINATOR',false);");
			pageController.Write("	} else if (oSelect.value=='COORDINATOR') {");
			pageController.Write("		switchLink('USER',true);");
			pageController.Write("		switchLink('GROUP',true);");
			pageController.Write("		switchLink('DIRECTORY',true);");
			pageController.Write("		switchLink('COORDINATOR',true);");
			pageController.Write("	}");
			pageController.Write("}");

			// switchLink swaps the display of the id_ON and id_OFF divs written further down, so
			// each of USER, GROUP, DIRECTORY and COORDINATOR needs both divs. For USER it also
			// sets the disabled flag on USER_OFF.
			pageController.Write("function switchLink(id,show) {");
			pageController.Write("	if (show) {");
			pageController.Write("		document.getElementById(id+'_ON').style.display='block';");
			pageController.Write("		document.getElementById(id+'_OFF').style.display='none';");
			pageController.Write("		if (id=='USER'){document.getElementById(id+'_OFF').disabled=true}");
			pageController.Write("	} else {");
			pageController.Write("		document.getElementById(id+'_ON').style.display='none';");
			pageController.Write("		document.getElementById(id+'_OFF').style.display='block';");
			pageController.Write("		if (id=='USER'){document.getElementById(id+'_OFF').disabled=false}");
			pageController.Write("	}");
			pageController.Write("}");

			// On confirmation, the function sets DEL_REQUEST to Y and puts the stored name from
			// NAME_ORIG back into NAME, so an unsaved rename is not posted with the deletion. It
			// then calls submit(), which does not fire the form's onsubmit, so
			// verifParticipantInfo is skipped. NAME_ORIG and the enabled delete button exist only
			// in edit mode.
			pageController.Write("function removeParticipant() {");
			pageController.Write("  $.confirm( ");
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
			pageController.Write("      function(){ ");
			pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
			pageController.Write("          document.getElementById('FORM_SAVE').NAME.value = document.getElementsByName('NAME_ORIG')[0].value;");
			pageController.Write("          document.getElementById('FORM_SAVE').submit();");
			pageController.Write("      },");
			pageController.Write("      function(){ } ");
			pageController.Write("	);");
			pageController.Write("}");
			
			pageController.Write("</script>");

			pageController.Write("</head>");

			try
			{
				// ShowHeader receives EDIT or NEW. An AdministrationException shows only its
				// message, while any other exception is also passed to WriteErrorMessage; both end
				// the page.
				ShowHeader(pageController, showInUpadteMode ? "EDIT" : "NEW", false);
				pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", sTokenValue);
			}
			catch (AdministrationException x)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), x.Message);
				return;
			}
			catch (Exception x)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), x.Message, x);
				return;
			}

			// read the informations if we are in modify mode and not in new mode
			if (showInUpadteMode)
			{
				DataSet participantDstmp;

				// #### SELECT participant by key

				try
				{
					// Any failure while reading the participant ends the page with the generic
					// unexpected-error message.
					participantDstmp = participantManager.GetParticipant(iParticipantId);
				}
				catch (Exception x)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), x);
					return;
				}

				// retrieve the values to display from the dataset

				DataRow dataRow = participantDstmp.Tables[0].Rows[0];

				// The values are read from the first row of the first table returned for the id.
				sParticipantName = DataAccess.GetStringFieldValue(dataRow, "NAME");
				sDescription = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION");
				sIdParticipantType = DataAccess.GetStringFieldValue(dataRow, "ID_PARTICIPANT_TYPE");

				// The DataSet is disposed once its values have been copied into strings.
				participantDstmp.Dispose();
			}
			else
			{
				// showInUpadteMode is false only when the id is -1, so this leaves the value
				// unchanged.
				iParticipantId = -1;
			}

			pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			if (showInUpadteMode)
			{
				// In edit mode the header label is formatted with the participant id.
				pageController.Write("<td class=\"Information\">" + pageController.GetLabel("ParticipantFormHeaderParticipantInformation", iParticipantId) + "</td>");
			}
			else
			{
				pageController.Write("<td class=\"Information\">&nbsp;</td>");
			}
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// ### HIDDEN FORM TO DISPLAY ASSOCIATED GROUPS AND USERS ##################################
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"PARTICIPANT_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"ListWin\">", false);
			// PARTICIPANT_FORM starts with empty NAME, DESCRIPTION and ID_PARTICIPANT_TYPE, which
			// getInfo fills, and an empty QUERY, which user_selectPartipant sets before posting to
			// ListWin.
			pageController.RegisterHiddenField("QUERY", string.Empty);
			pageController.RegisterHiddenField("NAME", string.Empty);
			pageController.RegisterHiddenField("DESCRIPTION", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT", iParticipantId);
			pageController.RegisterHiddenField("FILTER_FIELD", sFilterField);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", iAbsolutePage);
			// FILTER_DIRECTORY carries the default directory id from the directories manager to
			// the list request.
			pageController.RegisterHiddenField("FILTER_DIRECTORY", dirManager.GetDefaultDirectoryId());
            pageController.Write("</form>");

			// ### HIDDEN FORM TO REFRESH VALUES IN PARTICIPANT FORM ####################################
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"REFRESH_FORM\" action=\"" + pageController.ScriptPath + "\">", false);
			// QUERY stays fixed at PARTICIPANT_FORM so the post reloads this page; refresh() fills
			// ID_PARTICIPANT.
			pageController.RegisterHiddenField("QUERY", "PARTICIPANT_FORM");
			pageController.RegisterHiddenField("ID_PARTICIPANT", string.Empty);
			pageController.RegisterHiddenField("FILTER_FIELD", sFilterField);
			pageController.RegisterHiddenField("FILTER_VALUE", sFilterValue);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", iAbsolutePage);

            pageController.Write("</form>");

			// ### PARTICIPANT FORM ####################################################
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath +
				"\" onsubmit=\"javascript:return verifParticipantInfo();\">", false);

			// FORM_SAVE posts the participant; ID_PARTICIPANT is -1 for a new one, and DEL_REQUEST
			// stays empty unless removeParticipant sets it.
			pageController.RegisterHiddenField("QUERY", "PARTICIPANT_SAVE");
			pageController.RegisterHiddenField("ID_PARTICIPANT", iParticipantId);
			pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", iAbsolutePage);
			// Each MAPTO field is prefilled with the stored associations joined by "; ", so
			// verifParticipantInfo treats existing links as already selected.
			pageController.RegisterHiddenField("MAPTO_USER", GetParticipantAssociationString(participantManager, iParticipantId, "USERS", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_GROUP", GetParticipantAssociationString(participantManager, iParticipantId, "GROUPS", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_DIRECTORY", GetParticipantAssociationString(participantManager, iParticipantId, "DIRECTORIES", "; ", pageController));
			pageController.RegisterHiddenField("MAPTO_COORDINATOR", GetParticipantAssociationString(participantManager, iParticipantId, "COORDINATORS", "; ", pageController));
			pageController.RegisterHiddenField("SORTBY", sSortBy);
			pageController.RegisterHiddenField("ORDER", sOrder);
			pageController.RegisterHiddenField("FILTER_FIELD", sFilterField);
			pageController.RegisterHiddenField("FILTER_VALUE", sFilterValue);
            pageController.Write("<div id=\"FormBodyWrapper\">");
			pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\" >");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ParticipantFormBodyNameField") + "</span></td>");
			// The stored name is HTML-encoded into the value attribute; the 30-character limit
			// applies only in the browser.
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"NAME\" maxlength=\"30\" value=\"" + (showInUpadteMode ? pageController.Server.HtmlEncode(sParticipantName) : (string.Empty)) + "\"/>");
			if (showInUpadteMode)
			{
				// The original name is kept in NAME_ORIG because removeParticipant posts it back
				// in place of any edited name.
				pageController.RegisterHiddenField("NAME_ORIG", sParticipantName);
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ParticipantFormBodyDescriptionField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + (showInUpadteMode ? pageController.Server.HtmlEncode(sDescription) : (string.Empty)) + "\" /></td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ParticipantFormBodyParticipantTypeField") + "</span></td>");

			FilterCriteriaCollection fcc;

			// fcc limits the type options; in new mode it stays empty and is passed to
			// GetParticipantTypes without criteria.
			fcc = new FilterCriteriaCollection();

			if (showInUpadteMode)
			{
				// In edit mode the stored type decides what can be chosen. A HUMAN participant
				// used by no action keeps fcc empty, while one used by an action locks the type.
				// Any type other than ROLE, COORDINATOR or HUMAN also locks it.
				string valuesForFilter;

				// A ROLE can become HUMAN only with exactly one user, who is active, and no
				// actions: counts 1, 1, 0 give 'ROLE','COORDINATOR','HUMAN', while 2 users leave
				// only 'ROLE','COORDINATOR'.
				if (sIdParticipantType == "ROLE")
				{
					valuesForFilter = "'ROLE','COORDINATOR'";
					if (participantManager.CountUsersFromParticipant(iParticipantId) == 1 &&
						participantManager.CountActiveUsersFromParticipant(iParticipantId) == 1 &&
						participantManager.CountActionFromParticipant(iParticipantId) == 0)
					{
						valuesForFilter += ",'HUMAN'";
					}
					// The quoted, comma-separated list is used with the IN operator on
					// ID_PARTICIPANT_TYPE.
					fcc.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", valuesForFilter, ComparisonOperators.IN));
				}
				else if (sIdParticipantType == "COORDINATOR")
				{
					// A coordinator referenced by any PUSH_MANUAL_BYCOORD action keeps its type;
					// otherwise it may switch between ROLE and COORDINATOR.
					if (participantManager.CountActionFromParticipant(iParticipantId, "PUSH_MANUAL_BYCOORD") != 0)
					{
						// readonly mode
						isParticipantTypeReadOnly = true;
					}
					else
					{
						valuesForFilter = "'ROLE','COORDINATOR'";
						fcc.Add(new FilterCriteria("ID_PARTICIPANT_TYPE", valuesForFilter, ComparisonOperators.IN));
					}
				}
				else if (sIdParticipantType == "HUMAN")
				{
					// Only show the generic if it is not used in workflow!
					if (participantManager.CountActionFromParticipant(iParticipantId) == 0)
					{
						// Do nothing
					}
					else
					{
						// readonly mode
						isParticipantTypeReadOnly = true;
					}
				}
				else
				{
					// readonly mode
					isParticipantTypeReadOnly = true;
				}
			}

			// This starts as null so the catch below can use the null-conditional Dispose.
			DataSet participantTypesDst =	null;

			if (!isParticipantTypeReadOnly)
			{
				try
				{
					participantTypesDst = participantManager.GetParticipantTypes(fcc);
				}
				catch (Exception x)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), x);
					participantTypesDst?.Dispose();
					return;
				}

				pageController.Write("<td class=\"FieldValue\">", false);
				pageController.Write("<select class=\"Select\" name=\"ID_PARTICIPANT_TYPE\" onChange=\"participantRules(this);\">", false);
				// The blank default option exists only in new mode; while it is selected,
				// participantRules hides all links and checkSelectFieldInformation reports the
				// type error.
				if (!showInUpadteMode)
				{
					pageController.Write("<option value=\"\">" + pageController.GetLabel("ParticipantFormBodyDefaultTypeField") + "</option>", false);
				}
				// Option captions are resolved per language through the
				// DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_ label prefix, and the stored type is
				// preselected (null in new mode).
				pageController.BuildSelectOptions(
					Helper.GetDropDownContentByLang(pageController, participantTypesDst.Tables[0],
					"ID_PARTICIPANT_TYPE", "ID_PARTICIPANT_TYPE", "DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_"), sIdParticipantType);
				pageController.Write("</select></td>");
			}
			else
			{
				// This condition arises if we are looking at an existing participant
				// but the type is not editable.

				pageController.Write("<td class=\"FieldValue\">", false);
				// The locked type is shown through its label key, and the hidden field keeps
				// ID_PARTICIPANT_TYPE posted and readable by the validation script.
				pageController.Write("<span name=\"ID_PARTICIPANT_TYPE\" class=\"Label\" >" + pageController.GetLabel("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_" + participantManager.GetParticipantTypeKeyLabel(sIdParticipantType)) + "</span>", false);
				pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", sIdParticipantType);
				pageController.Write("</td>");
			}

			// ###   Display associated users for the  participant  ###
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">  " + pageController.GetLabel("ParticipantFormBodyUserField") + "</span></td>");

			pageController.Write("<td class=\"FieldValue\" >", false);
			// In edit mode USER_ON starts visible and USER_OFF hidden; in new mode it is the
			// reverse, matching participantRules for an empty selection.
			pageController.Write("<div id=\"USER_OFF\" " + (showInUpadteMode ? "style=\"display:none\"" : (string.Empty)) + " class=\"InputTextSimulatorDisabled\" >" + pageController.GetLabel("ParticipantFormBodyAssociatedUsers_0") + "</div>", false);
			pageController.Write("<div id=\"USER_ON\" class=\"InputTextSimulator\" " + (showInUpadteMode ? (string.Empty) : "style=\"display:none\"") + "><a  class=\"StaticLink\" href=\"javascript:user_selectPartipant('Users');\">", false);
			// The choice of text depends on the active-user count, while the link text is the full
			// USERS association string. That string is shortened by Ellipses with a limit of 90
			// and then HTML-encoded.
			pageController.Write(participantManager.CountActiveUsersFromParticipant(iParticipantId) == 0 ? pageController.GetLabel("ParticipantFormBodyAssociatedUsers_0") :
				pageController.Server.HtmlEncode(StringsHelper.Ellipses(GetParticipantAssociationString(participantManager, iParticipantId, "USERS", "; ", pageController), 90)), false);
			pageController.Write("</a></div></td>");

			// ###   Display associated groups for the participant     ###
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">  " + pageController.GetLabel("ParticipantFormBodyGroupField") + "</span></td>");

			pageController.Write("<td class=\"FieldValue\">", false);
			// GROUP and DIRECTORY start enabled only when editing a stored non-HUMAN participant:
			// editing a ROLE shows GROUP_ON, while editing a HUMAN or creating a new one shows
			// GROUP_OFF. The non-short-circuit & gives the same result as && on these booleans.
			pageController.Write("<div id=\"GROUP_OFF\" " + (((sIdParticipantType != "HUMAN") & showInUpadteMode) ? "style=\"display:none\"" : (string.Empty)) + " class=\"InputTextSimulatorDisabled\" >" + pageController.GetLabel("ParticipantFormBodyAssociatedUsers_0") + "</div>", false);
			pageController.Write("<div id=\"GROUP_ON\" class=\"InputTextSimulator\" " + (((sIdParticipantType != "HUMAN") & showInUpadteMode) ? (string.Empty) : "style=\"display:none\"") + "><a class=\"StaticLink\" href=\"javascript:user_selectPartipant('Groups');\">", false);
			pageController.Write(participantManager.CountGroupsFromParticipant(iParticipantId) == 0 ? pageController.GetLabel("ParticipantFormBodyAssociatedGroups_0") :
				pageController.Server.HtmlEncode(StringsHelper.Ellipses(GetParticipantAssociationString(participantManager, iParticipantId, "GROUPS", "; ", pageController), 90)), false);
			pageController.Write("</a></div></td>");

			// ###   Display associated Directory for the participant     ###
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">  " + pageController.GetLabel("ParticipantFormBodyDirectoryField") + "</span></td>");

			pageController.Write("<td class=\"FieldValue\" >", false);
			pageController.Write("<div id=\"DIRECTORY_OFF\" " + (((sIdParticipantType != "HUMAN") & showInUpadteMode) ? "style=\"display:none\"" : (string.Empty)) + " class=\"InputTextSimulatorDisabled\">" + pageController.GetLabel("ParticipantFormBodyAssociatedUsers_0") + "</div>", false);
			pageController.Write("<div id=\"DIRECTORY_ON\" class=\"InputTextSimulator\" " + (((sIdParticipantType != "HUMAN") & showInUpadteMode) ? (string.Empty) : "style=\"display:none\"") + " ><a class=\"StaticLink\" href=\"javascript:user_selectPartipant('Directories');\">", false);
			pageController.Write(participantManager.CountDirectoriesFromParticipant(iParticipantId) == 0 ? pageController.GetLabel("ParticipantFormBodyAssociatedDirectory_0") : pageController.Server.HtmlEncode(StringsHelper.Ellipses(GetParticipantAssociationString(participantManager, iParticipantId, "DIRECTORIES", "; ", pageController), 90)), false);
			pageController.Write("</a></div></td>");

			// ###   Display associated coordinators for the  participant  ###
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">  " + pageController.GetLabel("ParticipantFormBodyCoordinatorField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\" >", false);
			// COORDINATOR_ON starts visible only for a stored COORDINATOR, whatever the mode; in
			// new mode sIdParticipantType is null, so COORDINATOR_OFF shows.
			pageController.Write("<div id=\"COORDINATOR_OFF\" class=\"InputTextSimulatorDisabled\"  " + ((sIdParticipantType == "COORDINATOR") ? "style=\"display:none\"" : (string.Empty)) + "  >" + pageController.GetLabel("ParticipantFormBodyAssociatedUsers_0") + "</div>", false);
			pageController.Write("<div id=\"COORDINATOR_ON\" class=\"InputTextSimulator\"" + ((sIdParticipantType == "COORDINATOR") ? (string.Empty) : "style=\"display:none\"") + " ><a class=\"StaticLink\"  href=\"javascript:user_selectPartipant('Coordinators');\">", false);
			pageController.Write(participantManager.CountCoordinatorsFromParticipant(iParticipantId) == 0 ? pageController.GetLabel("ParticipantFormBodyAssociatedCoordinators_0") :
				pageController.Server.HtmlEncode(StringsHelper.Ellipses(GetParticipantAssociationString(participantManager, iParticipantId, "COORDINATORS", "; ", pageController), 90)), false);
			pageController.Write("</a></div></td>");

			pageController.Write("</tr>");
			pageController.Write("</table>"); // End of table class="FormBody"
			
			// dynamicForm runs inline once the body table exists, and 200.ToString() writes the
			// literal 200.
			pageController.Write("<script type = 'text/javascript'> dynamicForm(" + 200.ToString() + ")");
			pageController.Write("</script>");

			pageController.Write("</div>"); // End of class="FormBodyWrapper"

            pageController.Write("<table class=\"FormFooter\">");
			pageController.Write("<tr>");
			pageController.Write("<td class=\"Buttons\">", false);
			if (showInUpadteMode)
			{
				// In edit mode Save is a plain button that runs verifParticipantInfo and then
				// calls submit() itself; in new mode a submit button triggers the same check
				// through onsubmit.
				pageController.Write("<input class=\"Button\" type=\"button\" name=\"EDIT\" value=\"" + pageController.GetLabel("ParticipantFormFooterSaveButton") + "\" onclick=\"javascript:{if (verifParticipantInfo()) { document.getElementById('FORM_SAVE').submit();}}\"/>", false);

				// The delete button is active only when the manager allows deletion; otherwise it
				// is rendered disabled.
				if (participantManager.IsParticipantDeletionAllowed(iParticipantId))
				{
					pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("ParticipantFormFooterDelButton") + "\" onclick=\"removeParticipant();\" />", false);
				}
				else
				{
					pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel("ParticipantFormFooterDelButton") + "\" />", false);
				}
			}
			else
			{
				pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("ParticipantFormFooterSaveButton") + "\" />", false);
			}

			pageController.Write("</td>");

			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
			// These empty divs become the dialogs created in the trailing script; openDialog
			// receives the first one as its container.
			pageController.Write("<div id=\"WFD_PARTICIPANT_LVL2\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
			pageController.Write("</body>");
			pageController.Write("</html>");

			// The trailing script sets page globals, including hexa-encoded button captions in
			// LabelsPopup. It creates the three dialogs with autoOpen false after their divs have
			// been written. $WFD_PARTICIPANT_LVL2 only exists once this runs, and
			// user_selectPartipant depends on it.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
			pageController.Write("  $WFD_PARTICIPANT_LVL2 = $(\"#WFD_PARTICIPANT_LVL2\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_SHOW_FORM_PART_DOC = window;");
			pageController.Write("</script>");

		}

		#endregion "form" Page Methods

	}
}
