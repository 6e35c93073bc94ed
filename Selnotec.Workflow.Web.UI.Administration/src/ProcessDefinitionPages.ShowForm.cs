/*
 * Renders the administration page that creates or edits a process definition, as one HTML response
 * written through the page controller. It reads paging, filter and process parameters from the
 * request and refuses users who neither administer nor manage the relevant folder. It then writes
 * the header, the client-side validation and dialog functions, and the process values loaded from
 * the definition or set as defaults for a new one. Several small auxiliary forms come next, then
 * the main FORM_SAVE form, whose fields, hidden copies and buttons depend on three flags derived
 * from ID_PROCESS. Failures caught along the way write an error message and end the method early.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Web.UI;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDefinitionPages
	{
		/// <summary>
		/// ID_PROCESS selects the mode. A value above -1 edits that stored process. -2 creates a
		/// new process and lets the user pick its folder. Any other value creates a new process in
		/// the folder given by ID_FOLDER. Each error branch writes a message and returns, so
		/// whatever was written before it stays in the response.
		/// </summary>
		public static void ShowForm(PageController pageController)
		{
			string name = null;
			string description = null;
			string status = null;
			int limit = 0;
			int instances = 0;
			// Only duration_workhour needs an initial value. The other flags are assigned in both
			// the existing-process and new-process branches before any read, while the new-process
			// branch leaves duration_workhour alone, so a new process starts with the
			// working-hours box unchecked.
			bool reldata_storageindb, notify_complete, archive_activity_result, duration_workhour = false, build_form, isSubProcess;
			string duration_unit = null;
			string help = null;
			string helplink = null;
			string helpmail = null;
			string lastmodification = null;
			string accessLevel = null;
			string labelName = null;
			// Assigned inside the status try block and read again for the duration units query;
			// the compiler accepts that later read because the catch block returns.
			string descriptionField;
			DataSet datasetAdmin = null;
			DataSet adminDataset = null;
			DataSet datasetDefinition = null;
			// Created lazily from the first template document's name table, then shared by the
			// XPath queries of every later template.
			XmlNamespaceManager xmlns = null;

            // security
            string csrfToken = pageController.GetDalviVioCsrfToken(true);
            
			// These paging, sort and filter values are not used to build this page. They are
			// echoed back as hidden fields of FORM_SAVE so the save request carries the list state
			// along. Missing values fall back to page 1, sorting by NAME ascending and filtering
			// on NAME.
			int absolute_page = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			int parent_page = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);
			string sortBy = pageController.GetHttpParameter("SORTBY", "NAME");
			string order = pageController.GetHttpParameter("ORDER", "ASC");
			string filter_field = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
			string filter_value = pageController.GetHttpParameter("FILTER_VALUE", true);
			// The -1 defaults mark an absent folder, process or version. For an existing process
			// the folder is later replaced by the one stored with the process, and for a new
			// process the version is replaced by 1.
			int folder_id = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int process_id = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int process_version = pageController.GetInt32HttpParameter("VERSION", -1);
			// Security parameters
			// If not administrator or folder manager on the process folder then restrict access //
			if (!(pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator)
			{
				// && binds tighter than ||, so a non-administrator is refused if they manage no
				// folder at all. They are also refused if they do not manage the folder that holds
				// the requested process, or for a new process the requested folder, unless
				// ID_PROCESS is -2; then the folder list further down limits them to their own folders.
				if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(process_id > -1 ? new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(process_id) : folder_id) && process_id != -2)
				{
					// The refusal happens before BuildHtmlHeader, so the error message is written
					// without the page header and nothing else follows it.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}
			}
			// This one manager instance serves every later definition, status, category, duration
			// unit and instance count query on the page.
			ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(
				pageController.DatabaseProviderName,
				pageController.DatabaseConnectionString
				);
			// For example ID_PROCESS=12 gives true, while -1 or -2 give false and the page renders
			// the new-process variant.
			bool existingProcess = process_id > -1;
			// True only for a read-only process whose status is ACTIVE or ARCHIVE. This flag locks
			// the form: fields are emitted disabled, and browsers do not submit disabled controls,
			// so each locked field also gets a hidden field holding its current value. It also
			// makes checkProcessInformation accept the form without running its checks.
			bool existingProcessActiveOrArchiveStatus = processDefinitionsManager.IsProcessReadOnly(process_id)
			&& (processDefinitionsManager.GetProcessStatus(process_id) == "ACTIVE" 
				|| processDefinitionsManager.GetProcessStatus(process_id) == "ARCHIVE");
			// -2 is the only value that adds the folder dropdown to FORM_SAVE and makes
			// initSelectFolder and redir copy the chosen folder into other forms.
			bool nullProcess = process_id == -2;
			// Encode the header //
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDefinitionPageTitle"), false, true, true, "HTML 5", false, true, true, "process.definition");
			// Modal popup //
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			// Appending the application version to the script and stylesheet URLs gives them a new
			// address for each version, so browsers fetch them again after an upgrade.
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
			// JavaScript //
			pageController.Write("<script type=\"text/javascript\">");
			// localStrings and imagesFolderPath are globals for the client scripts; localStrings
			// holds the translated email validation message under the key ErrorValidateEmail.
			pageController.Write("var localStrings = [];");
	 		pageController.Write("localStrings['ErrorValidateEmail'] = \"" + pageController.GetLabel("ProcessDefinitionFormBodySupportEmailFieldError") + "\";");
			pageController.Write("var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

			// TRANSLATION //
			pageController.Write("var Labels = new Array();");
            // The Labels array gives client scripts translated captions by key. Each value is
            // passed through StringsHelper.FormatUnicodeStringToHexa before it is placed between
            // double quotes, and every label written into a JavaScript string further down follows
            // the same pattern.
            pageController.Write("Labels[\"ProcessDefinitionHelpText\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionHelpText")) + "\";");
            pageController.Write("Labels[\"ProcessCategorySelectMainPanelTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessCategorySelectMainPanelTitle")) + "\";");
            pageController.Write("Labels[\"ProcessCategoryFormHeaderTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessCategoryFormHeaderTitle")) + "\";");
			pageController.Write("Labels[\"ErrorVerifCatName\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatName")) + "\";");
    		pageController.Write("Labels[\"ErrorVerifCatBlankName\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatBlankName")) + "\";");
    		pageController.Write("Labels[\"ErrorVerifCatDescription\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatDescription")) + "\";");
    		pageController.Write("Labels[\"ErrorVerifCatBlankDescription\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatBlankDescription")) + "\";");
			pageController.Write("Labels[\"FolderSelectHtmlHeaderTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FolderSelectHtmlHeaderTitle")) + "\";");
			pageController.Write("Labels[\"FolderSelectDescriptionFolderNotChoosed\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FolderSelectDescriptionFolderNotChoosed")) + "\";");
			pageController.Write("Labels[\"ProcessDefinitionConfirmReplaceCurrentProcessByXPDL\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmReplaceCurrentProcessByXPDL")) + "\";");
			pageController.Write("Labels[\"ProcessImportHeaderTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessImportHeaderTitle")) + "\";");
            pageController.Write("Labels[\"ProcessTestHeaderTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessTestHeaderTitle")) + "\";");
            pageController.Write("Labels[\"JavaScriptPromptConfirmDeletion\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\";");
            // Y and N match the value attributes and request markers this page posts for
            // checkboxes and flags.
            pageController.Write("var literalConstants = { trueValue:\"Y\", falseValue:\"N\" };");
			pageController.Write("var scriptPath = '" + pageController.ScriptPath + "'");
            pageController.Write("Labels[\"ProcessWorkflowDesignTitleDialogConfirm\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\";");

            // checkProcessInformation is FORM_SAVE's onsubmit handler and is also called by
            // fixText; returning false stops the submission. Its body is assembled on the server,
            // so which checks it contains depends on the process being shown.
            pageController.Write("function checkProcessInformation()");
            pageController.Write("{	");
            // For a locked process an unconditional return is emitted first, so the checks written
            // after it are present in the script but never run.
            if (existingProcessActiveOrArchiveStatus)
            {
                pageController.Write("    return true;");
            }
            // Only a new process gets the PROCESS_TEMPLATE select and the PROCESS_TEMPLATE_FOLDER
            // hidden field, so this copying of the selected option's foldername must stay under
            // the same condition. Choosing the empty option clears the folder.
            if (!existingProcess)
            {
                pageController.Write("  if ($('#PROCESS_TEMPLATE').val() != '') {");
                pageController.Write("    document.getElementById('FORM_SAVE').PROCESS_TEMPLATE_FOLDER.value = $('#PROCESS_TEMPLATE').find('option:selected').attr('foldername');");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("    document.getElementById('FORM_SAVE').PROCESS_TEMPLATE_FOLDER.value = '';");
                pageController.Write("  }");
            }
            // Each checkFormFieldInformation call receives the field, the message for an empty
            // value, the message for a value with spaces, and the dialog title. NAME is checked
            // before DESCRIPTION, so only the first failing field is reported.
            pageController.Write("  if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionNameNull")) + "','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionNameSpace")) + "','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "'))");
            pageController.Write("  {");
            pageController.Write("    return false;");
            pageController.Write("  }");
            pageController.Write("  if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionDescriptionNull")) + "','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionDescriptionSpace")) + "','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "'))");
            pageController.Write("  {");
            pageController.Write("    return false;");
            pageController.Write("  }");

            //Duration unit and process duration
            pageController.Write("  if((document.getElementById('FORM_SAVE').LIMIT.value!='') && (document.getElementById('FORM_SAVE').ID_DURATION_UNIT.value==''))");
            pageController.Write("  {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionLeadTimeUnitNotSelected")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("    );");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_DURATION_UNIT.focus();");
            pageController.Write("    return false;");
            pageController.Write("  }");
            // Once a unit is chosen, a non-empty LIMIT must pass isInteger; an empty LIMIT skips
            // both checks.
            pageController.Write("  if(document.getElementById('FORM_SAVE').LIMIT.value!='' && !isInteger(document.getElementById('FORM_SAVE').LIMIT.value))");
            pageController.Write("  {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionLeadTimeNotValid")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("    );");
            pageController.Write("    document.getElementById('FORM_SAVE').LIMIT.focus();");
            pageController.Write("    return false;");
            pageController.Write("  }");

            // Is callable
            pageController.Write("  if((!document.getElementById('FORM_SAVE').ACCESSLEVEL.disabled) && (document.getElementById('FORM_SAVE').ACCESSLEVEL.value==''))");
            pageController.Write("  {");
            pageController.Write("    alert( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessDefinitionAccessLevelNotSelected")) + "\", ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
            pageController.Write("    );");
            pageController.Write("    document.getElementById('FORM_SAVE').ACCESSLEVEL.focus();");
            pageController.Write("    return false;");
            pageController.Write("  }");

            // Show alert when setting the process status to active if there is another version for that process name //
            pageController.Write("  if((" + processDefinitionsManager.ActiveProcessExists(process_id).ToString().ToLower() + ") && (document.getElementById('FORM_SAVE').ID_PROCESS_STATUS.value=='ACTIVE'))");
            pageController.Write("  {");
            pageController.Write("      $.confirm(");
            // The Replace turns the escaped form of a backslash followed by n back into the two
            // characters \n, which JavaScript reads as a line break inside the confirmation text.
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmProcessActivation")).Replace("\\u005c\\u006e", "\\n") + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" , ");
            pageController.Write("          function(){  document.getElementById('FORM_SAVE').submit(); },");
            pageController.Write("          function(){  }, 365");
            pageController.Write("      );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");

            // Function to set the help text editor information on the form save form //
            pageController.Write("function fixText(ret)");
            pageController.Write("{	");
            // Browsers reporting the Internet Explorer application name get innerText and others
            // get textContent, both of which set plain text. An empty string shows the
            // ProcessDefinitionAdd label instead.
            pageController.Write("  if(navigator.appName != 'Microsoft Internet Explorer') {");
			pageController.Write("	    document.getElementById('HELP_EDIT').textContent=(ret!='')?helperLeftJS(ret,50):'" + pageController.GetLabel("ProcessDefinitionAdd") + "';");
            pageController.Write("  } else {");
			pageController.Write("	    document.getElementById('HELP_EDIT').innerText=(ret!='')?helperLeftJS(ret,50):'" + pageController.GetLabel("ProcessDefinitionAdd") + "';");
            pageController.Write("  }");
			pageController.Write("	document.getElementById('FORM_SAVE').HELP.value=ret;");
			pageController.Write("	if (checkProcessInformation()) wfgProcessDefinition.submitFormSave();");
            pageController.Write("	document.getElementById('HELP_EDIT').innerHTML = (ret === null || ret.match(/^\\s*$/) !==null)? \"" + pageController.GetLabel("ProcessDefinitionFormBodyHelpTextNullField") + "\": ret;");
			pageController.Write("}");

            // Function used to truncate the text string linked to the file help button display //
			pageController.Write("function helperLeftJS(str,nbCar)");
			pageController.Write("{	");
			pageController.Write("	if (str.length>nbCar) {");
			pageController.Write("		return str.substring(0,nbCar-3)+'...';");
			pageController.Write("	} else {");
			pageController.Write("		return str;");
			pageController.Write("	}");
			pageController.Write("}");

            // Delete the process after confirmation on the user prompt
            pageController.Write("function removeProcess(intNbInst)");
            pageController.Write("{	");
            pageController.Write("      $.confirm(");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmProcessDeletion")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" , ");
            pageController.Write("          function(){ ");
            pageController.Write("		        if (intNbInst>0) {");
            pageController.Write("                  $.confirm(");
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmProcessDeletionAssociatedRequests")) + "\" , ");
            pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\", ");
            pageController.Write("                      function(){ ");
            // In full-screen mode the top document's frameset keeps its earlier rows value in its
            // class attribute, and the earlier title in wfgtitle. Both are restored and the helper
            // attributes removed before the page posts, so the outer frames leave full screen.
            pageController.Write("    			            if ($('#BTN_FULL_SCREEN').attr('fullscreen') == 'on') {");
            pageController.Write("                            var $topDocument = $(top.document);");
            pageController.Write("                            var $frameset = $topDocument.find('frameset');");
            pageController.Write("                            $frameset.attr('rows', $frameset.attr('class')).removeAttr('class');");
            pageController.Write("                            top.document.title = $topDocument.attr('wfgtitle');");
            pageController.Write("                            $topDocument.removeAttr('wfgtitle');");
			pageController.Write("		                }");
            pageController.Write("    			            document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("    			            document.getElementById('FORM_SAVE').submit();");
			pageController.Write("		                }, ");
            pageController.Write("                      function(){ } ");
            pageController.Write("                  );");
			pageController.Write("		        } else {");
            pageController.Write("                  if ($('#BTN_FULL_SCREEN').attr('fullscreen') == 'on') {");
            pageController.Write("                    var $topDocument = $(top.document);");
            pageController.Write("                    var $frameset = $topDocument.find('frameset');");
            pageController.Write("                    $frameset.attr('rows', $frameset.attr('class')).removeAttr('class');");
            pageController.Write("                    top.document.title = $topDocument.attr('wfgtitle');");
            pageController.Write("                    $topDocument.removeAttr('wfgtitle');");
			pageController.Write("			        }");
            pageController.Write("    		        document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("    		        document.getElementById('FORM_SAVE').submit();");
			pageController.Write("		        }");
			pageController.Write("		    }, ");
            pageController.Write("          function(){ return false; }");
            pageController.Write("      );");
            pageController.Write("}");

            // Function to add a new version of a process //
            pageController.Write("function newVersion()");
            pageController.Write("{	");
            pageController.Write("  confirmWith3Buttons(");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmCreateProcessNewVersionFromXPDL")).Replace("\\u005c\\u006e", "\\n") + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" , ");
            pageController.Write("      function(){ wfgProcessDefinition.importXPDL(); },");
            pageController.Write("      function(){ ");
            pageController.Write("    	    document.getElementById('FORM_SAVE').VERSION_REQUEST.value='Y';");
            pageController.Write("          document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='N';");
            pageController.Write("    	    document.getElementById('FORM_SAVE').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ }");
            pageController.Write("  );");
            pageController.Write("}");

            // Only for ID_PROCESS=-2 does FORM_SAVE hold an ID_FOLDER select, so the statement
            // copying its selected value into FORM_IMPORT is emitted only then. Otherwise the
            // function is empty and the import form keeps the folder written on the server.
            pageController.Write("function initSelectFolder() {");
            if (nullProcess)
            {
                pageController.Write("  document.getElementById('FORM_IMPORT').ID_FOLDER.value=document.getElementById('FORM_SAVE').ID_FOLDER.options[document.getElementById('FORM_SAVE').ID_FOLDER.options.selectedIndex].value;");
            }
            pageController.Write("}");
		
            // Function that manage the version dropdown selection change //
			pageController.Write("function redir(id,ver)");
            pageController.Write("{");
            pageController.Write("	document.getElementById('FORM_FILTER').QUERY.value='PROCESS_DEFINITION_FORM';");
            pageController.Write("	document.getElementById('FORM_FILTER').ID_PROCESS.value=id;");
            pageController.Write("	document.getElementById('FORM_FILTER').VERSION.value=ver;");
            if (nullProcess)
            {
                pageController.Write("	document.getElementById('FORM_FILTER').ID_FOLDER.value=document.getElementById('FORM_SAVE').ID_FOLDER.options[document.getElementById('FORM_SAVE').ID_FOLDER.options.selectedIndex].value;");
            }
			pageController.Write("	document.getElementById('FORM_FILTER').submit();");
			pageController.Write("}");
			
            // Function to active/deactive the duration unit depending on if there is a sla //
			pageController.Write("function activeLimitUnit()");
            pageController.Write("{");
			pageController.Write("	if (document.getElementById('FORM_SAVE').LIMIT.value=='' || (" + existingProcessActiveOrArchiveStatus.ToString().ToLower() + "))");
			pageController.Write("  {");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_DURATION_UNIT.selectedIndex=0;");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_DURATION_UNIT.disabled=true;");
			pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.disabled=true;");
			pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.checked=false;");
            pageController.Write("	}");
            pageController.Write("	else");
            pageController.Write("  {");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_DURATION_UNIT.disabled=false;");
			pageController.Write("		document.getElementById('FORM_SAVE').DURATION_WORKHOUR.disabled=false;");
			pageController.Write("	}");
			pageController.Write("}");

            // Function that exports the xpdl file //
            pageController.Write("function downloadXPDL()");
            pageController.Write("{");
            pageController.Write("  confirmWith3Buttons(");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionConfirmExportFilesAssociatedToFileTypeData")).Replace("\\u005c\\u006e", "\\n") + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" , ");
            pageController.Write("      function(){ ");
            pageController.Write("          document.getElementById('FORM_XPDL_DOWNLOAD').INCLUDE_FILE.value='Y';");
            pageController.Write("	        document.getElementById('FORM_XPDL_DOWNLOAD').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ ");
            pageController.Write("          document.getElementById('FORM_XPDL_DOWNLOAD').INCLUDE_FILE.value='N';");
            pageController.Write("	        document.getElementById('FORM_XPDL_DOWNLOAD').submit();");
            pageController.Write("      }, ");
            pageController.Write("      function(){ }");
            pageController.Write("  );");
            pageController.Write("}");

            // Function update name and description fields for the template selected
            if (!existingProcess)
            {
                // Picking a template fills NAME and DESCRIPTION from the option's processname and
                // processdesc attributes, overwriting typed values; the empty option leaves both
                // fields as they are.
                pageController.Write("function selectProcessTemplateChange($select) {");
                pageController.Write("  if ($select.val() != '') {");
                pageController.Write("    var $option = $select.find('option:selected');");
                pageController.Write("      document.getElementById('FORM_SAVE').NAME.value = $option.attr('processname');");
                pageController.Write("      document.getElementById('FORM_SAVE').DESCRIPTION.value = $option.attr('processdesc');");
                pageController.Write("  }");
                pageController.Write("}");
            }
            pageController.Write("</script>");
            
            // Check if we can access to the database to display the global user interface
            try
            {
                // ShowHeader and the token field sit in a try block. An AdministrationException
                // shows only its message, any other exception is also passed to WriteErrorMessage,
                // and either ends the method.
                ShowHeader(pageController, existingProcess ? "EDIT" : "NEW");
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

			}
			catch (AdministrationException ae)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), ae.Message);
				return;
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
				return;
			}
			if (existingProcess)
			{
				// Retrieves the information for the process
				try
				{
					// Loads the process row together with its creator and updater names.
					// process_version is passed as read from the request, which is -1 when VERSION
					// was absent.
					datasetAdmin = processDefinitionsManager.GetProcessDefinition(
						process_id, 
						process_version, 
						new string[] {"WFPROCESS.*", "USER_CREATION_LASTNAME", "USER_CREATION_FIRSTNAME", "USER_UPDATE_FIRSTNAME", "USER_UPDATE_LASTNAME"},
						true);

				}
				catch (Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					// The exception may come from GetProcessDefinition itself, leaving
					// datasetAdmin null, hence the check before Dispose.
					if (datasetAdmin != null)
						datasetAdmin.Dispose();
					return;
				}
				DataRow rowAdmin = datasetAdmin.Tables["WFPROCESS_USERS"].Rows[0];
				name = DataAccess.GetStringFieldValue(rowAdmin, "NAME");
				description = DataAccess.GetStringFieldValue(rowAdmin, "DESCRIPTION");
				// The stored folder replaces ID_FOLDER from the request, so every form below
				// carries the folder that holds the process; a null column gives 0.
				folder_id = DataAccess.GetInt32FieldValue(rowAdmin, "ID_FOLDER", 0);
				// The process must belong to a folder managed by the current user //
				if (!(pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator
					&& !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(folder_id))
				{
					// Repeats the folder-manager check against the stored folder. The dataset is
					// disposed before returning because the normal path disposes it only after all
					// fields are read.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					datasetAdmin.Dispose();
					return;
				}
				status = DataAccess.GetStringFieldValue(rowAdmin, "ID_PROCESS_STATUS");
				// A null LIMIT gives 0. The lead time input shows only values above zero, so 0
				// appears as an empty field.
				limit = DataAccess.GetInt32FieldValue(rowAdmin, "LIMIT", 0);
				duration_unit = DataAccess.GetStringFieldValue(rowAdmin, "ID_DURATION_UNIT");
				help = DataAccess.GetStringFieldValue(rowAdmin, "HELP");
				helplink = DataAccess.GetStringFieldValue(rowAdmin, "HELP_LINK");
				helpmail = DataAccess.GetStringFieldValue(rowAdmin, "HELP_MAIL");
				// Format last update information
				DateTime dateCreation = DataAccess.GetDateTimeFieldValue(rowAdmin, "DATE_CREATION", DateTime.MinValue);
				if (dateCreation != DateTime.MinValue)
					pageController.FormatUtcToLocal(dateCreation, pageController.DateTimeFormat.ShortDatePattern);
				DateTime dateModification = DataAccess.GetDateTimeFieldValue(rowAdmin, "DATE_UPDATE", DateTime.MinValue);
				// lastmodification uses the short date and short time patterns. Without
				// DATE_UPDATE it stays null, and the header shows nothing after the modified-on
				// caption.
				if (dateModification != DateTime.MinValue)
					lastmodification = pageController.FormatUtcToLocal(dateModification, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
				// FullNamePattern receives the first and last name as arguments. The result is
				// built from database values and is HTML-encoded when placed in labelName, unlike
				// the label texts around it.
				string userModificationName = pageController.GetLabel("FullNamePattern", new string[] { DataAccess.GetStringFieldValue(rowAdmin, "USER_UPDATE_FIRSTNAME"), DataAccess.GetStringFieldValue(rowAdmin, "USER_UPDATE_LASTNAME") });
				// For process 12 the header reads the ProcessDefinitionProcess caption, then ' #12
				// - ', the modified-on caption and time, then the modified-by caption and the
				// encoded name.
				labelName = pageController.GetLabel("ProcessDefinitionProcess") + " #" + process_id.ToString() + " - " + pageController.GetLabel("ProcessDefinitionProcessModifiedOn") + " " + lastmodification + " " + pageController.GetLabel("ProcessDefinitionProcessModifiedBy") + " " + pageController.Server.HtmlEncode(userModificationName);
				// Flag columns hold Y for true; N, null or any other value gives false.
				duration_workhour = DataAccess.GetStringFieldValue(rowAdmin, "DURATION_WORKHOUR") == "Y";
				notify_complete = DataAccess.GetStringFieldValue(rowAdmin, "NOTIFY_COMPLETE") == "Y";
				archive_activity_result = DataAccess.GetStringFieldValue(rowAdmin, "ARCHIVE_ACTIVITY_RESULT") == "Y";
				reldata_storageindb = DataAccess.GetStringFieldValue(rowAdmin, "RELDATA_STOREINDB") == "Y";
				isSubProcess = DataAccess.GetStringFieldValue(rowAdmin, "SUBFLOW") == "Y";
				accessLevel = DataAccess.GetStringFieldValue(rowAdmin, "ACCESSLEVEL");
				build_form = DataAccess.GetStringFieldValue(rowAdmin, "BUILTIN_FORM") == "Y";
				// The dataset is disposed as soon as the row has been read; the instance count
				// below is a separate query used to decide the Delete button and the removeProcess
				// prompts.
				datasetAdmin.Dispose();
				// Retrieves the instances number that is associated to the process
				instances = processDefinitionsManager.CountProcessInstances(process_id);
			}
			else
			{
				// New process //
				process_version = 1;
				// A new process starts as version 1 in TEST status, with closure notification and
				// the built-in form checked and activity result archiving unchecked.
				archive_activity_result = false;
				// The file storage box follows the application default. Database in any letter
				// case, such as database, checks it; any other method leaves it unchecked.
				reldata_storageindb = pageController.ApplicationDefaultProcessDataFileStorageMethod.Equals("Database", StringComparison.OrdinalIgnoreCase);
				notify_complete = true;
				status = "TEST";
				isSubProcess = false;
				build_form = true;
			}
    		// Category selection form //
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_CATEGORY\" action=\"" + pageController.ScriptPath + "\" target=\"WinCategory\">", false);
            // FORM_CATEGORY posts to the WinCategory target with the process, folder and version;
            // NAME starts empty.
            pageController.RegisterHiddenField("QUERY", "PROCESS_CATEGORY_SELECT");
            pageController.RegisterHiddenField("ID_PROCESS", process_id);
			pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			pageController.RegisterHiddenField("VERSION", process_version);
            pageController.RegisterHiddenField("NAME", string.Empty);
            pageController.Write("</form>");
			pageController.Write("<div id=\"FORM_CATEGORY_DIALOG\" style=\"display:none;\"></div>");
			// The form for creating a process category is written for administrators only.
			if ((pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator)
			{
                // Create a new process category form //
                pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_CATEGORY_CREATE\" action=\"" + pageController.ScriptPath + "\" target=\"WinProcessAddCategory\">", false);
				pageController.RegisterHiddenField("QUERY", "PROCESS_CATEGORY_FORM");
                pageController.Write("</form>");
				pageController.Write("<div id=\"FORM_CATEGORY_CREATE_DIALOG\" style=\"display:none;\"></div>");
			}

            // Help form //
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_HELP\" action=\"" + pageController.ScriptPath + "\" target=\"WinHelp\">", false);
            // In this help form, LIMIT carries the maximum help text size, not the lead time. It
            // lives in a separate form from FORM_SAVE, so the two LIMIT fields do not clash. CR,
            // IS_DIALOG and HIDE_SAVE_BTN are fixed Y flags sent with the editor request.
            pageController.RegisterHiddenField("QUERY", "HELPER_TEXT_EDITOR");
            pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			pageController.RegisterHiddenField("ID_PROCESS", process_id);
			pageController.RegisterHiddenField("VERSION", process_version);
            pageController.RegisterHiddenField("LIMIT", pageController.AdministrationMaxHelpTextSize);
            pageController.RegisterHiddenField("CONTENT", string.Empty);
            pageController.RegisterHiddenField("CR", "Y");
            pageController.RegisterHiddenField("IS_DIALOG", "Y");
            pageController.RegisterHiddenField("HIDE_SAVE_BTN", "Y");
            pageController.Write("</form>");
            pageController.Write("<div id=\"FORM_HELP_DIALOG\" style=\"display:none;\"></div>");

            // Delete test form //
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_DEL_TEST\" action=\"" + pageController.ScriptPath + "\" target=\"WinDeleteTest\">", false);
            // FORM_DEL_TEST requests the form for deleting this process's test requests, keyed by
            // folder, process and version.
            pageController.RegisterHiddenField("QUERY", "DELETE_PROCESS_TEST_FORM");
            pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			pageController.RegisterHiddenField("ID_PROCESS", process_id);
			pageController.RegisterHiddenField("VERSION", process_version);
            pageController.Write("</form>");
            pageController.Write("<div id=\"FORM_DEL_TEST_DIALOG\" style=\"display:none;\"></div>");

            // Move a process form //
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_MOVE\" action=\"" + pageController.ScriptPath + "\" target=\"WinMove\">", false);
            // FORM_MOVE opens the folder selection with the process name; the Move button that
            // uses it is rendered for administrators only.
            pageController.RegisterHiddenField("QUERY", "FOLDER_SELECT");
            pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			pageController.RegisterHiddenField("ID_PROCESS", process_id);
			pageController.RegisterHiddenField("NAME", name);
            pageController.Write("</form>");
			pageController.Write("<div id=\"FORM_MOVE_DIALOG\" style=\"display:none;\"></div>");

            // Import a process form //
            pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_IMPORT\" action=\"" + pageController.ScriptPath + "\" target=\"WinImport\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_IMPORT_XPDL");
            pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			// ID_PROCESS and VERSION go into the import form only for an existing process.
			// resolveImportFunction returns MERGE in the same case and IMPORT otherwise, so both
			// conditions must change together.
			if (existingProcess)
			{
				pageController.RegisterHiddenField("ID_PROCESS", process_id);
				pageController.RegisterHiddenField("VERSION", process_version);
			}
            pageController.RegisterHiddenField("MERGE", string.Empty);
            pageController.Write("</form>");
            // render an empty iframe by default as the form might be included in a another iframe
            // otherwise the outer containing iframe size set to 100% will cause the jquery ui dialog
            // to be displayed way below the fold
			pageController.Write("<div id=\"FORM_IMPORT_DIALOG\" style=\"display:none;\"><iframe id=\"FORM_IMPORT_DIALOG_IFRAME\" frameBorder=\"0\" seamless\"></iframe></div>");
            
            // Export a process form //
            pageController.Write("<form style=\"margin:0px\" method=\"GET\" id=\"FORM_XPDL_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\">", false);
            // The export form is sent with GET and DOWNLOAD_FILE=Y; INCLUDE_FILE stays empty until
            // downloadXPDL sets it.
            pageController.RegisterHiddenField("QUERY", "PROCESS_EXPORT_XPDL");
            pageController.RegisterHiddenField("ID_PROCESS", process_id);
            pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			pageController.RegisterHiddenField("VERSION", process_version);
            pageController.RegisterHiddenField("DOWNLOAD_FILE", "Y");
            pageController.RegisterHiddenField("INCLUDE_FILE", string.Empty);
            pageController.Write("</form>");
            
            // Save a process form //
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=" + pageController.ScriptPath + " onsubmit=\"javascript:{return checkProcessInformation();}\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_DEFINITION_SAVE");
			// With ID_PROCESS=-2 the folder comes from the ID_FOLDER select inside this form, so
			// no hidden ID_FOLDER is added that would post a second value.
			if (!nullProcess)
			{
				pageController.RegisterHiddenField("ID_FOLDER", folder_id);
			}
			pageController.RegisterHiddenField("ID_PROCESS", process_id);
			pageController.RegisterHiddenField("VERSION", process_version);
            // DUPLICATE_REQUEST, VERSION_REQUEST and DEL_REQUEST start empty and are set to Y or N
            // by buttons and scripts. This lets the single PROCESS_DEFINITION_SAVE request tell
            // saving, duplicating, creating a version and deleting apart.
            pageController.RegisterHiddenField("DUPLICATE_REQUEST", string.Empty);
            pageController.RegisterHiddenField("VERSION_REQUEST", string.Empty);
			pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolute_page);
			pageController.RegisterHiddenField("PARENT_PAGE", parent_page);
			if (!existingProcess)
			{
				pageController.RegisterHiddenField("PROCESS_TEMPLATE_FOLDER", string.Empty);
			}
            pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			// FILTER_STATUS and the PROCESS_FILTER values are copied straight from the request so
			// the list state survives the save round trip.
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", filter_field);
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", filter_value);
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));

			// Process information header - only for update //
			pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			if (existingProcess)
			{
				// Only an existing process gets the information cell with labelName, which holds
				// the process number and its last change.
				pageController.Write("<td class=\"Information\">" + labelName + "</td>");
			}
			else
			{
				pageController.Write("<td class=\"Information\">&nbsp;</td>");
			}
			pageController.Write("</tr>");
			pageController.Write("</table>");

			// Process information body //
			pageController.Write("<div id=\"FormBodyWrapper\">");
			pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
			if (nullProcess)
            {
                // New process - select folder for the new process //
                ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(
                    pageController.DatabaseProviderName,
                    pageController.DatabaseConnectionString
                );
                // Folders are listed by name in ascending order.
                KeyedList orderBy = new KeyedList();
                orderBy.Add("NAME", "ASC");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyFolderField") + "</span></td>");
                pageController.Write("<td class=\"FieldValue\">", false);
                pageController.Write("<select name=\"ID_FOLDER\" id=\"ID_FOLDER\" class=\"SelectCustomWidth\" style=\"width:292px\">", false);
                try
                {
                    FilterCriteriaCollection filters = new FilterCriteriaCollection();
                    if (!(pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator)
                    {
                        // Non-administrators see only the folders they manage. The keys of
                        // ProcessFoldersAsManager are joined with commas for an In filter, so
                        // folders 3 and 7 give 3,7.
                        filters.Add (new FilterCriteria ("ID_FOLDER", StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessFoldersAsManager.Keys), ComparisonOperators.In));
                    }
                    // Asking for page 1 with int.MaxValue rows fetches every matching folder in a
                    // single page.
                    DataSet foldersDS = processFoldersManager.GetProcessFolders(1, int.MaxValue, new string[]{"ID_FOLDER", "NAME"}, orderBy, filters, false , pageController.CurrentUserIdentity);
                    // No value is preselected, so the browser selects the first folder in name
                    // order.
                    pageController.BuildSelectOptions (foldersDS.Tables["WFFOLDER"], "ID_FOLDER", "NAME", null);
                    foldersDS.Dispose();
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    if (adminDataset != null)
                        adminDataset.Dispose();
                    return;
                }
                pageController.Write("</select></td>");
                pageController.Write("</tr>");
            }
			if (!existingProcess)
			{
				// Template selection
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyTemplateField") + "</span></td>");
				pageController.Write("<td class=\"FieldValue\">", false);
				pageController.Write("<select id=\"PROCESS_TEMPLATE\" name=\"PROCESS_TEMPLATE\" class=\"SelectTemplate\" onchange=\"selectProcessTemplateChange($(this));\">", false);
                // The empty option means no template; checkProcessInformation then clears
                // PROCESS_TEMPLATE_FOLDER.
                pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelSelectDefaultFieldNone") + "</option>", false);
                // Get the templates posted in the process directory and iterate them //
                foreach (string folderPath in Directory.GetDirectories(Helper.GetProcessesTemplatePathWithUserLanguage(pageController)))
				{
					DirectoryInfo processTemplateFolder = new DirectoryInfo(folderPath);
				        string[] templates = Directory.GetFiles(folderPath, "*.xml");
				        if (templates.Length > 0)
					{
						// Folder Name //
						string currentProcessFolderName = processTemplateFolder.Name;
						// Default and Library get translated captions, each written after an empty
						// optgroup; any other folder name is HTML-encoded and written as it is.
						switch (currentProcessFolderName)
						{
							// Use translation in specific case //
							case "Default":
								pageController.Write("<optgroup />");
								pageController.Write("<optgroup label=\"" + pageController.GetLabel("ProcessDefinitionFormBodyTemplateFieldOptionDefault") + "\" />");
							break;
							case "Library":
								pageController.Write("<optgroup />");
								pageController.Write("<optgroup label=\"" + pageController.GetLabel("ProcessDefinitionFormBodyTemplateFieldOptionLibrary") + "\" />");
							break;
							default:
								pageController.Write(pageController.Server.HtmlEncode(processTemplateFolder.Name), true);
							break;
						}
						pageController.Write("</option>", false);
						// Templates //
						foreach (string templatePath in templates)
						{
							FileInfo templateFile = new FileInfo(templatePath);
							// Template content //
							XmlDocument xmlDocument = new XmlDocument();
							// Setting XmlResolver to null keeps Load from fetching external
							// resources that a template refers to.
							xmlDocument.XmlResolver = null;
							xmlDocument.Load(templatePath);
                            if (xmlns == null)
                            {
                                xmlns = new XmlNamespaceManager(xmlDocument.NameTable);
			                    // The xp prefix is bound to the XPDL 1.0 namespace used by every
			                    // XPath query below.
			                    xmlns.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
                            }
                            string processname;
                            XmlNode xmlnode;
                            try
                            {
                                // If read the process name and description
                                xmlnode = xmlDocument.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess", xmlns);
								// The process name is the Id attribute of the first
								// WorkflowProcess; without that element it is derived from the
								// file name. Order_v2.xml becomes Order_v2 once .xml is removed,
								// and LastIndexOf on the full name finds v at index 6, so
								// Substring keeps Order_. A missing Id attribute throws, and the
								// catch applies the same file-name rule.
								processname = xmlnode != null ? xmlnode.Attributes["Id"].Value : templateFile.Name.Replace (".xml", string.Empty).Substring(0,templateFile.Name.LastIndexOf("v", StringComparison.InvariantCulture));
                            }
                            catch
                            {
                                // if there is an error use the template file name
                                processname = templateFile.Name.Replace (".xml", string.Empty).Substring (0, templateFile.Name.LastIndexOf ("v", StringComparison.InvariantCulture));
                            }
                            // The description is the trimmed ProcessHeader Description text; a
                            // missing or blank description falls back to the process name.
                            xmlnode = xmlDocument.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ProcessHeader/xp:Description", xmlns);
							string processdesc = xmlnode != null && xmlnode.InnerText != null && xmlnode.InnerText.Trim() != string.Empty ? xmlnode.InnerText.Trim() : processname;	
							// The template whose file name equals the translated default template
							// name is preselected, so a new process starts from it unless the user
							// picks another.
							if (templateFile.Name == pageController.GetLabel("ProcessDefinitionFormBodyTemplateFieldDefaultTemplateName"))
							{
								// Each option carries the file name as its value and three encoded
								// attributes read by the client scripts: foldername for
								// PROCESS_TEMPLATE_FOLDER, and processname and processdesc for
								// NAME and DESCRIPTION. The visible caption is the description.
								pageController.Write("<option selected=\"selected\" value=\"" + pageController.Server.HtmlEncode(templateFile.Name) + "\" foldername=\"" + pageController.Server.HtmlEncode(processTemplateFolder.Name) + "\" processname=\"" + pageController.Server.HtmlEncode(processname) + "\" processdesc=\"" + pageController.Server.HtmlEncode(processdesc) + "\">" + pageController.Server.HtmlEncode(processdesc) + "</option>", false);
							}
							else
							{
								pageController.Write("<option value=\"" + pageController.Server.HtmlEncode(templateFile.Name) + "\" foldername=\"" + pageController.Server.HtmlEncode(processTemplateFolder.Name) + "\" processname=\"" + pageController.Server.HtmlEncode(processname) + "\" processdesc=\"" + pageController.Server.HtmlEncode(processdesc) + "\">" + pageController.Server.HtmlEncode(processdesc) + "</option>", false);
							}
						}
					}
				}
				pageController.Write("</select>");
				pageController.Write("</td></tr>");
			}
            // Process name information //
            pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyNameField") + "</span></td>");
			// NAME's maximum length is AdministrationTruncateValue, and a new process starts with
			// an empty value.
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"NAME\" maxlength=\"" + pageController.AdministrationTruncateValue + "\" value=\"" + (existingProcess ? pageController.Server.HtmlEncode(name) : string.Empty) + "\"" + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + "/></td>");
            if (existingProcessActiveOrArchiveStatus)
            {
				// Disabled inputs are not posted, so a locked process repeats its name in a hidden
				// field; the same pattern follows for each locked field below.
				pageController.RegisterHiddenField("NAME", (existingProcess ? name : string.Empty));
		    }
			pageController.Write("</tr>");
			// Version //
            pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyVersionField") + "</span></td>");
			// The version is only displayed here; the hidden VERSION field of FORM_SAVE carries it
			// to the save request.
			pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + process_version + "</span></td>");
			pageController.Write("</tr>");
			// Process description //
            pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyDescriptionField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DESCRIPTION\" maxlength=255 value=\"" + (existingProcess ? pageController.Server.HtmlEncode(description) : string.Empty) + "\"" + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + " /></td>");
            if (existingProcessActiveOrArchiveStatus)
            {
				pageController.RegisterHiddenField("DESCRIPTION", (existingProcess ? description : string.Empty));
		    }
			pageController.Write("</tr>");
			// Process status //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyStatusField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\">", false);
            // Only an ARCHIVE status disables the list, so a read-only ACTIVE process can still
            // change status. The archived value is posted through the hidden field written after
            // the list.
            pageController.Write("<select name=\"ID_PROCESS_STATUS\" class=\"SelectCustomWidth\" style=\"width:292px\" " + (processDefinitionsManager.GetProcessStatus(process_id) == "ARCHIVE" ? " disabled" : string.Empty) + ">", false);
            try
            {
                FilterCriteriaCollection filters = new FilterCriteriaCollection();
                // For a locked process that IsProcessOpen reports as open, the choices are
                // narrowed to ACTIVE and ARCHIVE; otherwise every status is offered.
                if (existingProcessActiveOrArchiveStatus)
                {
				    if (processDefinitionsManager.IsProcessOpen(process_id))
					    filters.Add (new FilterCriteria ("ID_PROCESS_STATUS", "'ACTIVE', 'ARCHIVE'", ComparisonOperators.In));
                }

                descriptionField = "DESCRIPTION_EN";
                datasetDefinition = processDefinitionsManager.GetProcessStatus(new string[] { "ID_PROCESS_STATUS", descriptionField }, filters);
                // Option captions come from GetDropDownContentByLang with the
                // DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_ prefix and the status ID. The current
                // status is preselected, which is TEST for a new process.
                pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, datasetDefinition.Tables["WFPROCESS_STATUS"], "ID_PROCESS_STATUS", "ID_PROCESS_STATUS", "DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_"), status);
                datasetDefinition.Dispose();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                if (datasetDefinition != null)
						datasetDefinition.Dispose();
                return;
            }
            pageController.Write("</select>");
            if (processDefinitionsManager.GetProcessStatus(process_id) == "ARCHIVE")
            {
                pageController.RegisterHiddenField("ID_PROCESS_STATUS", existingProcess ? status : string.Empty);
            } 
            pageController.Write("</td>");
            pageController.Write("</tr>");
			// Built-in form option //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyBuiltInFormField") + "</span></td>");
			// For a new process, clearing the built-in form box resets the template list to no
			// template and disables it, and ticking it enables the list again. An existing process
			// gets no handler, since it has no template list.
			pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input id=\"formCheckbox\" type=\"checkbox\" class=\"CheckBox\" name=\"BUILTIN_FORM\" value=\"Y\"" + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + (build_form ? " checked=\"checked\"" : string.Empty) + (!existingProcess ? " onclick=\"javascript:{if (this.checked) {document.getElementById('FORM_SAVE').PROCESS_TEMPLATE.disabled=false;}else{document.getElementById('FORM_SAVE').PROCESS_TEMPLATE.selectedIndex=0;document.getElementById('FORM_SAVE').PROCESS_TEMPLATE.disabled=true;}}\"" : string.Empty) + "/>", false);
            if (existingProcessActiveOrArchiveStatus)
            {
				pageController.RegisterHiddenField("BUILTIN_FORM", (build_form ? "Y" : string.Empty));
		    }
			pageController.Write(pageController.GetLabel("ProcessDefinitionFormBodyBuiltInFormFieldText") + "</label>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// Sub process option - not available in Basic and Dev Basic editions //
			if (pageController.LicenseProperties != null)
			{
				// The sub process row is left out in the Basic and BasicDev editions and when no
				// license properties are loaded; isSubProcess still decides below whether the
				// access level list is enabled.
				if ((pageController.LicenseProperties.Edition != LicenseProperties.Editions.Basic) &&
					(pageController.LicenseProperties.Edition != LicenseProperties.Editions.BasicDev))
				{
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodySubProcessField") + "</span></td>");
					// Ticking the box enables ACCESSLEVEL; clearing it resets the list to its
					// empty first option and disables it, so no access level is posted.
					pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" name=\"SUBFLOW\" value=\"Y\"" + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + (isSubProcess ? " checked=\"checked\"" : string.Empty) + " onclick=\"javascript:{if (this.checked) {document.getElementById('FORM_SAVE').ACCESSLEVEL.disabled=false;}else{document.getElementById('FORM_SAVE').ACCESSLEVEL.selectedIndex=0;document.getElementById('FORM_SAVE').ACCESSLEVEL.disabled=true;}}\"/>", false);
                    if (existingProcessActiveOrArchiveStatus)
                    {
						pageController.RegisterHiddenField("SUBFLOW", (isSubProcess ? "Y" : string.Empty));
				    }
					pageController.Write(pageController.GetLabel("ProcessDefinitionFormBodySubProcessFieldText") + "</label>");
					pageController.Write("</td>");
					pageController.Write("</tr>");
				}
			}
			// Access level option //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\">", false);
			// The access level list is disabled for a locked process or one that is not a sub
			// process. An option is preselected only for a sub process, so a stored API level with
			// SUBFLOW N shows the empty option.
			pageController.Write("<select name=\"ACCESSLEVEL\" class=\"SelectCustomWidth\" style=\"width:292px\" " + (existingProcessActiveOrArchiveStatus || !isSubProcess ? " disabled" : string.Empty) + ">");
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelSelectDefaultField") + "</option>");
            pageController.Write("<option value=\"PRIVATE\"" + ((isSubProcess && accessLevel == "PRIVATE") ? " selected=\"selected\"" : string.Empty) + ">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelSelectPrivateField") + "</option>", false);
            pageController.Write("<option value=\"API\"" + ((isSubProcess && accessLevel == "API") ? " selected=\"selected\"" : string.Empty) + ">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelSelectApiField") + "</option>", false);
            pageController.Write("<option value=\"PUBLIC\"" + ((isSubProcess && accessLevel == "PUBLIC") ? " selected=\"selected\"" : string.Empty) + ">" + pageController.GetLabel("ProcessDefinitionFormBodyAccessLevelSelectPublicField") + "</option>", false);
            pageController.Write("</select>");
            if (existingProcessActiveOrArchiveStatus)
            {
			    // Posts the stored access level for a locked process, even when that process is
			    // not a sub process.
			    pageController.RegisterHiddenField("ACCESSLEVEL", (existingProcess ? accessLevel : string.Empty));
		    }
            pageController.Write("</td>");
			pageController.Write("</tr>");
			// Category option //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyCategoryField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\">", false);
            if (existingProcess)
            {
				try
				{
				    // Category names are joined with '; ' and the last two characters trimmed, so
				    // HR and Finance give 'HR; Finance'. The result is shortened with
				    // StringsHelper.Ellipses to AdministrationTruncateValue, and with no
				    // categories the add-link caption is shown.
				    pageController.Write("<a class=\"Link\" id=\"CATEGORIES_EDIT\" style=\"text-decoration:none\" href=\"#\">", false);
					datasetDefinition = processDefinitionsManager.GetProcessCategories(process_id);
					string processCategoriesList;
					if (datasetDefinition.Tables["WFPROCESS_CATEGORY"].Rows.Count > 0)
					{
						processCategoriesList = String.Empty;
						foreach (DataRow processCategoryRow in datasetDefinition.Tables["WFPROCESS_CATEGORY"].Rows)
						{
							processCategoriesList += DataAccess.GetStringFieldValue(processCategoryRow, "NAME") + "; ";
						}
						processCategoriesList = processCategoriesList.Substring(0, processCategoriesList.Length - 2);
					}
					else
					{
						processCategoriesList = pageController.GetLabel("ProcessDefinitionFormBodyCategoryFieldAddLink");
					}
					pageController.Write(StringsHelper.Ellipses(processCategoriesList, pageController.AdministrationTruncateValue), false);
					datasetDefinition.Dispose();
				}
				catch (Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					if (datasetDefinition != null)
						datasetDefinition.Dispose();
					return;
				}
                pageController.Write("</a>");
            }
            else
            {
                // A new process has no identifier yet, so categories are shown as disabled text.
                pageController.Write("<span class=\"DisabledItem\">&nbsp;" + pageController.GetLabel("ProcessDefinitionFormBodyCategoryFieldAddLink") + "</span>", false);
            }
			pageController.Write("</td>");   
            pageController.Write("</tr>");
			// Lead time field //
            pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyLeadTimeField") + "</span></td>");
			// LIMIT accepts up to ten characters, shows only values above zero, and calls
			// activeLimitUnit on each key release.
			pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputTextCustomWidth\" style=\"width:292px;\" name=\"LIMIT\" maxlength=\"10\" value=\"" + (existingProcess && (limit > 0) ? pageController.Server.HtmlEncode(limit.ToString()) : string.Empty) + "\"" + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + " onKeyUp=\"javascript:{activeLimitUnit()}\"/>", false);
            if (existingProcessActiveOrArchiveStatus)
            {
				pageController.RegisterHiddenField("LIMIT", (existingProcess && (limit > 0) ? limit.ToString() : string.Empty));
		    }
			pageController.Write("&nbsp;<select name=\"ID_DURATION_UNIT\" class=\"SelectCustomWidth\" style=\"width:205px;vertical-align:middle;\" " + (existingProcessActiveOrArchiveStatus ? " disabled" : string.Empty) + "/>", false);
            pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessDefinitionFormBodyLeadTimeSelectDefaultField") + "</option>");
			// Duration units are read with the same description column as the statuses and
			// captioned through the DB_WFDURATION_UNIT_ID_DURATION_UNIT_ prefix; the stored unit
			// is preselected.
			datasetDefinition = processDefinitionsManager.GetDurationUnits(new string[] { "ID_DURATION_UNIT", descriptionField });
            pageController.BuildSelectOptions(Helper.GetDropDownContentByLang(pageController, datasetDefinition.Tables["WFDURATION_UNIT"], "ID_DURATION_UNIT", "ID_DURATION_UNIT", "DB_WFDURATION_UNIT_ID_DURATION_UNIT_"), duration_unit);
			datasetDefinition.Dispose();
            if (existingProcessActiveOrArchiveStatus)
            {
		        pageController.RegisterHiddenField("ID_DURATION_UNIT", (existingProcess ? duration_unit : string.Empty));
		    }
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// Working day //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">&nbsp;</span></td>");
            // The working-hours box is checked from the stored DURATION_WORKHOUR flag and disabled
            // for a locked process; activeLimitUnit also toggles it on the client.
            pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" value=\"Y\"  name=\"DURATION_WORKHOUR\" " + (duration_workhour ? "checked" : string.Empty) + " " + (existingProcessActiveOrArchiveStatus ? "disabled" : string.Empty) + "/>", false);
			pageController.Write(pageController.GetLabel("ProcessDefinitionFormBodyUseWorkingDayField") + "</label>", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// Notification //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyNotifyClosureField") + "</span></td>");
			// Neither the closure notification box nor the archive box is ever disabled, so both
			// stay editable on locked processes.
			pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" value=\"Y\" name=\"NOTIFY_COMPLETE\" " + (notify_complete ? "checked" : string.Empty) + "/>" + pageController.GetLabel("ProcessDefinitionFormBodyNotifyClosureField2") + "</label></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr class=\"Row\">");
			// Archive //
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyArchiveField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" name=\"ARCHIVE_ACTIVITY_RESULT\" value=\"Y\" " + (archive_activity_result ? "checked" : string.Empty) + "/>" + pageController.GetLabel("ProcessDefinitionFormBodyArchiveField2") + "</label></td>");
			pageController.Write("</tr>");
			// Relevant data file storage method //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyRelDataFileStorageField") + "</span></td>");
			// only a full version gives right to enable / disable local file storage
            if (pageController.LicenseProperties != null)
			{
				// Only the BasicToFull, Trial, FullToBasic and FullPerCPU editions let the user
				// change the file storage method, and then only for an unlocked process. In every
				// other case, including missing license properties, the box is disabled and a
				// hidden RELDATA_STOREINDB field posts the current value.
				if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.BasicToFull) ||
					(pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial) ||
					(pageController.LicenseProperties.Edition == LicenseProperties.Editions.FullToBasic) ||
					(pageController.LicenseProperties.Edition == LicenseProperties.Editions.FullPerCPU))
				{
					pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" name=\"RELDATA_STOREINDB\" value=\"Y\" " + (reldata_storageindb ? "checked" : string.Empty) + " " + (existingProcessActiveOrArchiveStatus ? "disabled" : string.Empty) + " />" + pageController.GetLabel("ProcessDefinitionFormBodyRelDataFileStorageField2") + "</label></td>");
					if (existingProcessActiveOrArchiveStatus)
					{
						pageController.Write("<input type=\"hidden\" name=\"RELDATA_STOREINDB\" value=\"" + (reldata_storageindb ? "Y" : string.Empty) + "\"/>", false);
					}
				}
				else
				{
					pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" name=\"RELDATA_STOREINDB\" value=\"Y\" " + (reldata_storageindb ? "checked" : string.Empty) + " disabled />" + pageController.GetLabel("ProcessDefinitionFormBodyRelDataFileStorageField2") + "</label></td>");	
					pageController.Write("<input type=\"hidden\" name=\"RELDATA_STOREINDB\" value=\"" + (reldata_storageindb ? "Y" : string.Empty) + "\"/>", false);
				}
			}
			else
				{
					pageController.Write("<td class=\"FieldValue\"><label class=\"Label\"><input type=\"checkbox\" class=\"CheckBox\" name=\"RELDATA_STOREINDB\" value=\"Y\" " + (reldata_storageindb ? "checked" : string.Empty) + " disabled />" + pageController.GetLabel("ProcessDefinitionFormBodyRelDataFileStorageField2") + "</label></td>");	
					pageController.Write("<input type=\"hidden\" name=\"RELDATA_STOREINDB\" value=\"" + (reldata_storageindb ? "Y" : string.Empty) + "\"/>", false);
				}
			pageController.Write("</tr>");
			// Help text //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyHelpTextField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			if (existingProcess)
			{
				// The link shows the help text shortened to AdministrationTruncateValue and
				// encoded, or the empty-help caption for null or blank text. The hidden HELP field
				// below holds the full text and is replaced by fixText.
				pageController.Write("<a id=\"HELP_EDIT\" class=\"Link\" style=\"text-decoration:none\" href=\"#\">" + ((help != null) && (!string.IsNullOrWhiteSpace(help)) ? pageController.Server.HtmlEncode(StringsHelper.Ellipses(help, pageController.AdministrationTruncateValue)) : pageController.GetLabel("ProcessDefinitionFormBodyHelpTextNullField")) + "</a>", false);
			}
			else
			{
				// A new process has no identifier yet, so help editing is shown as disabled text.
				pageController.Write("<span class=\"DisabledItem\">&nbsp;" + pageController.GetLabel("ProcessDefinitionFormBodyHelpTextNullField") + "</span>", false);
			}
            pageController.Write("<input type=hidden name=\"HELP\" value=\"" + pageController.Server.HtmlEncode(help) + "\">");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			// Help file URL //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodyHelpLinkField") + "</span></td>");
			pageController.Write("<td class=\"FieldValue\">", false);
			// Changing HELP_LINK updates the test link's address, so the link opens the URL just
			// typed in a new window.
			pageController.Write("<input type=\"text\" class=\"InputText\" name=\"HELP_LINK\" MAXLENGTH=\"255\" value=\"" + pageController.Server.HtmlEncode(helplink) + "\" onchange=\"document.all.oHelpLink.href=this.value\"/>", false);
			pageController.Write("<a class=\"Link Test\" id=\"oHelpLink\" href=\"" + pageController.Server.HtmlEncode(helplink) + "\" style=\"text-decoration:none\" target=\"_blank\">" + pageController.GetLabel("ProcessDefinitionFormBodyHelpLinkTestField") + "</a></td>");
			pageController.Write("</tr>");
			// Help contact email //
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"FieldCaption\" ><span class=\"Label\">" + pageController.GetLabel("ProcessDefinitionFormBodySupportEmailField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\" ><input type=\"text\" class=\"InputText\" id=\"HELP_MAIL\" name=\"HELP_MAIL\" MAXLENGTH=\"255\" value=\"" + pageController.Server.HtmlEncode(helpmail) + "\"/></td>");
			pageController.Write("</tr>");
			pageController.Write("<tr><td height=\"5\" colspan=2 /></tr>");
			pageController.Write("</table>");
	        pageController.Write("<script type = 'text/javascript'> dynamicForm(" + 245 + ")");
			pageController.Write("</script>");
			pageController.Write("</div>");

			// Form buttons //
            pageController.Write("<table id=\"ProcessInformation\" class=\"FormFooter \" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr>");
			pageController.Write("<td class=\"Buttons\">", false);
            if (existingProcess)
            {
				// Save and Duplicate are both submit buttons, so checkProcessInformation runs for
				// each; they differ only in the DUPLICATE_REQUEST value they set.
				pageController.Write("<input type=\"submit\" class=\"Button\" name=\"EDIT\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonSave") + "\" onclick=\"document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='N'; return true;\" />", false);
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"NEWVERSION\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonNewVersion") + "\" onclick=\"newVersion();\" />", false);
				pageController.Write("<input type=\"submit\" class=\"Button\" name=\"DUPLICATE\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonDuplicate") + "\" onclick=\"document.getElementById('FORM_SAVE').DUPLICATE_REQUEST.value='Y'; return true;\" />", false);
				if ((pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator) {
					pageController.Write("<input type=\"button\" class=\"Button\" name=\"MOVE\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonMove") + "\"/>", false);
				}
				// Import is offered to an existing process only while its status is TEST or DEV; a
				// new process gets it unconditionally below.
				if (status == "TEST" || status == "DEV")
				{
					pageController.Write("<input type=\"button\" class=\"Button\" name=\"IMPORT\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonImport") + "\"/>", false);
				}
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"EXPORT\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonExport") + "\" onclick=\"downloadXPDL();\" />", false);
				// Delete is disabled only when the process has instances, the user is not an
				// administrator, and the status is ACTIVE. For example, 5 instances on an ACTIVE
				// process disable it for a folder manager but not for an administrator. The
				// instance count is written into the removeProcess call.
				pageController.Write("<input type=\"button\" class=\"Button\"" + (instances > 0 && !(pageController.CurrentUserIdentity as Selnotec.Security.UserIdentity).IsAdministrator && processDefinitionsManager.GetProcessStatus(process_id) == "ACTIVE" ? " disabled" : string.Empty) + " name=\"DELETE\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonDelete") + "\" onclick=\"removeProcess(" + instances + ");\" />", false);
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"DEL_TEST\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonDeleteRequests") + "\" />", false);
            }
			else
			{
				// A new process gets only Add and Import, and Add submits through
				// checkProcessInformation.
				pageController.Write("<input type=\"submit\" class=\"Button\" name=\"ADD\" value=\"" + pageController.GetLabel("ProcessFolderFormFooterSaveButton") + "\"/>", false);
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"IMPORT\" value=\"" + pageController.GetLabel("ProcessDefinitionButtonImport") + "\"/>", false);
			}
            pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			// to export the template file we need an iframe, as export relies on the Response.End() to work: it would 
			// otherwise close the page
			pageController.Write("<iframe name=\"WFGEN_XPDL_DOWNLOAD\" style=\"display:none\" src=\"about:blank\"></iframe>");
			if (!existingProcess)
			{
				// Puts the cursor in NAME for a new process.
				pageController.Write("<script type=\"text/javascript\">document.getElementById('FORM_SAVE').NAME.focus();</script>");
            }
            pageController.Write("</form>");
			// Modal popup //
			pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
			// JavaScript //
			pageController.Write("<script type=\"text/javascript\">");
			// LabelsPopup holds the dialog button captions. The three dialogs below are created
			// with autoOpen false, so they exist hidden until a script opens them.
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonYes")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonNo")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
			pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			// JavaScript function that resolves the import js function //
			pageController.Write("function resolveImportFunction()");
			pageController.Write("{");
			pageController.Write(existingProcess ? "return 'MERGE';" : "return 'IMPORT';");
			pageController.Write("}");
			// display a warning if we're coming from a process data storage method change
			if (pageController.GetHttpParameter("PROCESS_DATA_STORAGE_CHANGE_WARNING", "N") == "Y")
			{
				// overide the default alert box with the jquery ui one, to have a nice looking modal popup
				pageController.Write("overideAlertWithJQueryDialog();");
                // When the request flags a data storage method change, the warning is shown once
                // as the page loads, in the dialog installed by overideAlertWithJQueryDialog.
                pageController.Write("alert( ");
                pageController.Write("    \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDefinitionFormRelDataFileStorageChangeWarning")) + "\", ");
                pageController.Write("    \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\", null, 450");
                pageController.Write(");");
			}

			// close the page //
			pageController.Write("</script>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
