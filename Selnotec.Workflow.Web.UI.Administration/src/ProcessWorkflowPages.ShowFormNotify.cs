/*
 * Renders the notification settings page for one workflow activity as HTML with embedded script.
 * It also stores the four automatic-notification checkboxes when a save postback arrives. A
 * request goes through these steps in order: read ID_PROCESS and ID_ACTIVITY; if SAVE_AUTO_NOTIFY
 * is Y and the process is editable, write the posted flags into the activity row through
 * ProcessWorkflowsManager; if CLOSE is Y, emit a closing script and stop. Otherwise it reloads the
 * activity's settings and writes the header, the helper scripts and the three forms. After those
 * come the checkbox table, the client-side lists (only for editable processes), one row per stored
 * notification, and footer buttons that resubmit FORM_SAVE. Data loading after the save step is
 * wrapped in try blocks that write an error message and end the output early.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;

using Selnotec.Web.UI;

using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// This class is responsible for the generation of the pages of the Process Workflow function.
	/// </summary>
	public partial class ProcessWorkflowPages
	{
		/// <summary>
		/// Generates the HTML code for the Notify Data  page.
		/// </summary>
		/// <param name="pageController">The current administration tool page.</param>
		public static void ShowFormNotify(PageController pageController)
		{
			// Initialization.
			int	notifyNumber = 0;
            // These per-row values are reassigned inside the additional-notifications loop, once
            // for each stored notification that is rendered.
            string	notifyEvent = null;
			string	recipient = null;
			string	template = null;
			string	templateId = null;
			string	emailsAddr = null;
			string	mapTo = null;
			
			// Flipped after each notification row so rows alternate between the Row and AltRow CSS
			// classes, starting with Row.
			bool	oddRow = false;
			// Set from SUBPROCESS = "Y". It disables every automatic checkbox and swaps the
			// assignee label for the subflow requester label.
			bool	isSubflow = false;
			
			// True when the activity's ID_PARTICIPANT reads as the default -1. It disables all
			// four checkboxes, excludes the closed and error notification types, and omits the
			// activity's own assignee from the recipient list.
			bool	manual = false;
			bool	assignTodo = false;
			bool	notifyTodo = false;
			bool	notifyDelay = false;
			bool	cancelAssign = false;
			
			// Only when this is true can the "assignment" checkbox be shown checked or be enabled.
			bool	manualSelected= false;
			// True when either a data-driven limit or a fixed limit is configured. It gates the
			// overdue checkbox.
			bool	limitsSet = false;
			
			DataSet activities = null;
			DataSet participants = null;
			DataSet relData = null;
			DataSet processWorkflow;
			FilterCriteriaCollection filterCollection;
			KeyedList sortCollection;

			// Retrieve http parameters.	

			int	idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int	idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			pageController.GetHttpParameter("ID_ACTIVITY_TYPE");
			pageController.GetHttpParameter("ID_EXEC_TYPE");

			// FORM_SAVE always carries SAVE_AUTO_NOTIFY = Y, so every Save or Save and Close
			// postback enters this branch. Browsers post only checked, enabled checkboxes, so an
			// unchecked or disabled box arrives as the empty default and is stored as N.
			bool	saveAutoNotify = (pageController.GetHttpParameter("SAVE_AUTO_NOTIFY", "N") == "Y");
			if (saveAutoNotify)
			{
				// ToUpper lets the browser's default checkbox value "on" compare equal to "ON".
				assignTodo = (pageController.GetHttpParameter("NOTIFY_ASSIGN_TODO", string.Empty).ToUpper() == "ON");
				notifyTodo = (pageController.GetHttpParameter("NOTIFY_TODO", string.Empty).ToUpper() == "ON");
				notifyDelay = (pageController.GetHttpParameter("NOTIFY_DELAY", string.Empty).ToUpper() == "ON");
				cancelAssign = (pageController.GetHttpParameter("NOTIFY_CANCEL_ASSIGN", string.Empty).ToUpper() == "ON");
			}
			
			// One manager instance serves every read and write in this request, built from the
			// page's database provider name and connection string.
			ProcessWorkflowsManager mgr = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			// Save the automatic notifications.
			if (saveAutoNotify && !mgr.IsProcessReadOnly(idProcess))
			{
				filterCollection = new FilterCriteriaCollection();
				filterCollection.Add(new FilterCriteria("ID_PROCESS",idProcess));
				filterCollection.Add(new FilterCriteria("ID_ACTIVITY",idActivity));

				// Rows[0] requires the process/activity filter to return at least one WFACTIVITY
				// row. This block has no try/catch around it.
				processWorkflow = mgr.GetProcessWorkflow(0, 0, null, null, filterCollection, false);
				DataRow activityRow = processWorkflow.Tables["WFACTIVITY"].Rows[0];
				activityRow["NOTIFY_ASSIGN_TODO"] = assignTodo ? "Y" : "N";
				activityRow["NOTIFY_TODO"] = notifyTodo ? "Y" : "N";
				activityRow["NOTIFY_DELAY"] = notifyDelay ? "Y" : "N";
				activityRow["NOTIFY_CANCEL_ASSIGN"] = cancelAssign ? "Y" : "N";
				// The whole dataset goes back with its modified activity row, together with the
				// current user's identity.
				mgr.UpdateActivity(processWorkflow, pageController.CurrentUserIdentity);
				processWorkflow.Dispose();
			}

			// Only the Save and Close button sets CLOSE to Y. Because the save step above has
			// already run, the flags are stored before the closing script is sent.
			if (pageController.GetHttpParameter("CLOSE", "N") == "Y")
			{
				//begin - show close page
				pageController.Write("<script type=\"text/javascript\">");
				// When the page lives inside the parent's $WFD_ACTIVITY dialog, both handlers are
				// replaced with no-ops before closing. This keeps the refresh-on-close handler
				// installed during normal rendering from firing.
				pageController.Write("  if(typeof(window.parent.$WFD_ACTIVITY) != 'undefined') {");
				pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} });");
				pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ close : function(){} });");
				pageController.Write("      window.parent.$WFD_ACTIVITY.dialog('close');");
				pageController.Write("  }");
				pageController.Write("  else {");
				// Without the parent dialog object, the page is assumed to be a standalone popup
				// window and closes itself.
				pageController.Write("      self.close();");
				pageController.Write("  }");
				pageController.Write("</script>");
				return;
			}

			// Fresh filter for the settings read below, matching the same process and activity.
			filterCollection = new FilterCriteriaCollection();
			filterCollection.Add(new FilterCriteria("ID_PROCESS",idProcess));
			filterCollection.Add(new FilterCriteria("ID_ACTIVITY",idActivity));

			// Check read-only status.

			bool isProcessReadOnly = mgr.IsProcessReadOnly(idProcess);

			// Read and process data.

			string	assignType;

			try
			{
				// After a save, these freshly read values replace the posted booleans, so the
				// checkboxes always reflect what is stored in the database.
				processWorkflow =mgr.GetProcessWorkflow(0, 0, new string[]{ "NAME","ID_ASSIGN_TYPE","ID_PARTICIPANT",
											 "SUBPROCESS","ID_RELDATA_LIMIT","LIMIT",
											"NOTIFY_ASSIGN_TODO","NOTIFY_TODO","NOTIFY_DELAY", "NOTIFY_CANCEL_ASSIGN"
											}, null, filterCollection, false);

				// With no matching row, the flags keep their posted or default values and no
				// limit, subflow or manual state is derived.
				if(processWorkflow.Tables["WFACTIVITY"].Rows.Count > 0)
				{
					DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "NAME");
					assignType = DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "ID_ASSIGN_TYPE");
					// Example: an activity whose participant field yields -1 is treated as manual.
					manual = DataAccess.GetInt32FieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "ID_PARTICIPANT", -1) == -1;
					// Examples: "PUSH_MANUAL_BYINITIATOR" gives false, "SAME_AS" and
					// "SAME_AS_MANAGER" give true, and any other value containing "PUSH_MANUAL"
					// gives true.
					manualSelected = (assignType.IndexOf("PUSH_MANUAL", StringComparison.Ordinal) >= 0 &&
						assignType != "PUSH_MANUAL_BYINITIATOR") || assignType == "SAME_AS" ||
						assignType == "SAME_AS_MANAGER";
					// A limit counts as set when either value is zero or greater, so -1 from both
					// means no limit.
					if(DataAccess.GetInt32FieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "ID_RELDATA_LIMIT", -1) >= 0 ||
						DataAccess.GetInt32FieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "LIMIT", -1) >= 0)
					{
						limitsSet = true;
					}
					// SUBPROCESS and the notify columns default to "N", so a null column reads as
					// false.
					isSubflow = (DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "SUBPROCESS", "N") == "Y");	
					assignTodo = DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "NOTIFY_ASSIGN_TODO", "N")=="Y";
					notifyTodo = DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "NOTIFY_TODO","N")=="Y";
					notifyDelay = DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "NOTIFY_DELAY","N")=="Y";
					cancelAssign = DataAccess.GetStringFieldValue(processWorkflow.Tables["WFACTIVITY"].Rows[0], "NOTIFY_CANCEL_ASSIGN", "N")=="Y";
				}
				processWorkflow.Dispose();
			}
			catch(Exception ex)
			{
				// Rendering stops here, before any HTML header has been written by this method.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}

			//start to print
			//header of document
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle"), false, false, true, "HTML 5", false, true, true);

			//common js
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

			//js for workflow generation
			pageController.Write("<script src=\"" + pageController.JsFolderPath + "process.workflow.notification.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");

			// No opener means the page is hosted in the parent dialog. The dialog title is set,
			// and its close handler is replaced so that closing submits the list page's
			// FORM_REFRESH when the parent reports changed data, then empties the dialog.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  if(window.opener == null){ ");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle") + "\");");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ close : function(){ ");
			pageController.Write("                                              if(window.parent.$WFD_DATA_CHANGED && window.parent.$WFD_SHOW_LIST_DOC != null) { ");
			pageController.Write("                                                  window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit(); ");
			pageController.Write("                                              }");
			pageController.Write("                                              $(this).empty();");
			pageController.Write("                                          } });");
			pageController.Write("  }");

			pageController.Write("  var win_wfd = null;");
			// The script path is exposed to client code under this variable name.
			pageController.Write("  var DalviVioUrl = \"" + pageController.ScriptPath + "\";");
			//VariableHelper to jscript
			pageController.Write("  var literalConstants = { trueValue:\"Y\", falseValue:\"N\" };");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var activityId = \"" + idActivity.ToString() + "\"; ");
			// Dialog dimensions reach client script as strings.
			pageController.Write("  var winCondWidth = \"" + WinCondWidth.ToString() + "\"; ");
			pageController.Write("  var winCondHeight = \"" + WinCondHeight.ToString() + "\"; ");

			//$ variable to set the correct window to refresh
			pageController.Write("  window.parent.$WFD_SHOW_NOTIFY_DOC = window;");

			// win_wfd ends up holding the parent's $WFD object, which may be undefined if the
			// parent has none.
			pageController.Write("  if(window.parent != undefined){ win_wfd =  window.parent.$WFD; } else { win_wfd = window.parent; }");

			//label javascript
			pageController.Write("  var Labels = new Array();");

			// Each label goes through FormatUnicodeStringToHexa before it is placed inside the
			// double-quoted script literal.
			pageController.Write("  Labels[\"ProcessWorkflowFormSelect\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormSelect")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelRequester\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelRequester")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelActionInitiator\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelActionInitiator")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelEmailAddress\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelEmailAddress")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelParticipant\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelParticipant")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelRecipient\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelRecipient")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelDataContent\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelDataContent")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelNotAvailable\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelNotAvailable")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelDefault\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelDefault")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelParticipant\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelParticipant")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelPersonHandled\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelPersonHandled")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyLabelDataEmailAddress\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyLabelDataEmailAddress")) + "\";");
			pageController.Write("  Labels[\"TooltipNotificationDeleteLink\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("TooltipNotificationDeleteLink")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormNotifyInvalidDataEmailAddress\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormNotifyInvalidDataEmailAddress")) + "\";");
			pageController.Write("  Labels[\"ProcessWorkflowFormLabelAdd\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormLabelAdd")) + "\";");
			pageController.Write("  Labels[\"TooltipAddConditionException\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("TooltipAddConditionException")) + "\";");

			// While this page is open, the parent canvas is told the user cannot operate, but only
			// if it exposes wfCanvasFlashCursorVisible. updateWfCanvasFlash below reverses this.
			pageController.Write("  if (win_wfd != null) {");
			pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
			pageController.Write("      win_wfd.userCanDoOperation('false');");
			pageController.Write("    }");
			pageController.Write("  }");

			//save config
			pageController.Write("var strClickButton = 'false';");
			// Client-side state flags emitted for the page's scripts, starting as the string
			// 'false'.
			pageController.Write("var strSaveActivity = 'false';");
			pageController.Write("var strActivityname;");

			// Re-enables operations on the parent canvas using the same presence check as the
			// disabling block above.
			pageController.Write("function updateWfCanvasFlash () {");
			pageController.Write("  if (win_wfd != null) {");
			pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
			pageController.Write("      win_wfd.userCanDoOperation('true');");
			pageController.Write("    }");
			pageController.Write("  }");
			pageController.Write("}");

			// Opens the condition editor in a parent dialog or a popup named WinCond,
			// WinCondHeight minus 90 pixels tall. FORM_CONDITION is then posted into that window
			// with the chosen notification number. The window must exist before submit, because
			// submit targets it by name.
			pageController.Write("function editCond(id) {");
			pageController.Write("  if(editingMode) { return; }");
			pageController.Write("  if(typeof(window.parent.$WFD_CONDITION) != 'undefined'){");
			pageController.Write("      openDialog(null, 'WinCond', " + WinCondWidth + ", " + (WinCondHeight - 90) + ", window.parent.$WFD_CONDITION);");
			pageController.Write("  }");
			pageController.Write("  else{");
			pageController.Write("      openWin('WinCond'," + WinCondWidth + "," + (WinCondHeight - 90) + ",false);");
			pageController.Write("  }");
			pageController.Write("  document.getElementById('FORM_CONDITION').target='WinCond';");
			pageController.Write("  document.getElementById('FORM_CONDITION').NUM_NOTIFY.value=id;");
			pageController.Write("  document.getElementById('FORM_CONDITION').submit();");
			pageController.Write("}");

			// Stores a returned condition text in FORM_SAVE's CONDITION hidden field.
			pageController.Write("function fixText(ret) {");
			pageController.Write("\tdocument.getElementById('FORM_SAVE').CONDITION.value=ret;");
			pageController.Write("}");
			
			//function to add data to table
			pageController.Write("function addItem(listNotificationTypes, listRecipients, listTemplates) {");
			// Forwards the three client lists to insertItem, which builds a new notification row.
			pageController.Write("  insertItem(listNotificationTypes, listRecipients, listTemplates);");
			pageController.Write("}");

			//testing for refresh the page after new notification added.
			pageController.Write("function refreshPage() {");
			// Resubmitting FORM_REFRESH re-renders this page with only QUERY, ID_PROCESS and
			// ID_ACTIVITY, so no save branch runs.
			pageController.Write("    document.getElementById('FORM_REFRESH').submit();");
			pageController.Write("}");

			pageController.Write("</script>");

			// Writes the shared form header for the NOTIFY tab.
			ShowFormHeader(pageController, "NOTIFY");

			//FORM1
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_CONDITION\" action=\"" + pageController.ScriptPath + "\">", false);
			// FORM_CONDITION asks for the condition page with NOTIFY_CONDITION = Y. NUM_NOTIFY
			// stays empty until editCond fills it.
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_CONDITION");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			pageController.RegisterHiddenField("NUM_NOTIFY", string.Empty);
			pageController.RegisterHiddenField("NOTIFY_CONDITION", "Y");
			// VIEW is passed through unchanged from the current request.
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", String.Empty));
			//end of FORM1
			pageController.Write("</form>");

			//FORM REFRESH
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" name=\"FORM_REFRESH\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
			// The current QUERY is HTML-encoded and echoed back so a refresh reaches this same
			// page.
			pageController.Write("<input type=hidden name=\"QUERY\" value=\"" + pageController.Server.HtmlEncode(pageController.GetHttpParameter("QUERY")) + "\">");
			pageController.Write("<input type=hidden name=\"ID_PROCESS\" value=\"" + idProcess.ToString() + "\">");
			pageController.Write("<input type=hidden name=\"ID_ACTIVITY\" value=\"" + idActivity.ToString() + "\">");
			//end of FORM REFRESH
			pageController.Write("</form>");

			//FORM SAVE
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\">", false);
			// FORM_SAVE stays open until after the footer, so the automatic checkboxes and footer
			// buttons rendered in between belong to it and are posted with it.
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_NOTIFY_SAVE");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			// notifyNumber still holds its initial 0 here, because the notification loop runs
			// later.
			pageController.RegisterHiddenField("NUM_NOTIFY", notifyNumber.ToString());
			pageController.RegisterHiddenField("MAPTO", string.Empty);
			pageController.RegisterHiddenField("ID_PROCESS_NOTIFY", string.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY_NOTIFY", string.Empty);
			pageController.RegisterHiddenField("ID_PARTICIPANT", string.Empty);
			pageController.RegisterHiddenField("EMAILS_ADDR", string.Empty);
			pageController.RegisterHiddenField("DELETE_REQUEST", string.Empty);
			pageController.RegisterHiddenField("ADDNEW_REQUEST", string.Empty);
			pageController.RegisterHiddenField("UPDATE_REQUEST", string.Empty);
			// Guarantees the next request from this form enters the checkbox save branch.
			pageController.RegisterHiddenField("SAVE_AUTO_NOTIFY", "Y");
			pageController.RegisterHiddenField("CLOSE", string.Empty);
			pageController.RegisterHiddenField("CONDITION", string.Empty);
			// WINDOW_OPENER, ACTIVITY_ICON_SIZE and VIEW are carried from the current request into
			// the next one.
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", String.Empty));
			pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", String.Empty));
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", String.Empty));
			pageController.RegisterHiddenField("UPDATE_COL", string.Empty);

			pageController.Write("<div class=\"DivContentBodyWrapper\">");
			pageController.Write("<div class=\"DivContentBody EditActionBody\">");

			//notification table
			pageController.Write("<table id=\"NotificationContentBody\" class=\"ListBody\" style=\"margin-bottom:25px;\" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td colspan=\"6\" class=\"CellHeaderText\" nowrap>");
					pageController.Write("<span class=\"Title\">" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelAutomatic") + "</span>");
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellHeaderText\">&nbsp;</td>");
				pageController.Write("</tr>");

				//Automatic check boxes
				pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"CellText\" colspan=\"7\">");
						// Checked only when stored as Y and manualSelected holds. Disabled for
						// read-only, non-manual-selection, subflow or manual activities.
						pageController.Write("<input type=\"CheckBox\" class=\"CheckBox\" name=\"NOTIFY_ASSIGN_TODO\"" + (assignTodo && manualSelected ? " checked" : string.Empty)
							+ (isProcessReadOnly || !manualSelected || isSubflow || manual ? " disabled" : string.Empty) + "></input>");
						pageController.Write(pageController.GetLabel("ProcessWorkflowFormNotifyLabelAssign") + "&nbsp;&nbsp;");

						// Unlike the assignment box, the to-do box does not depend on
						// manualSelected.
						pageController.Write("<input type=\"CheckBox\" class=\"CheckBox\" name=\"NOTIFY_TODO\""
							+ (notifyTodo ? " checked" : string.Empty)
							+ (isProcessReadOnly || isSubflow || manual ? " disabled" : string.Empty) + "></input>");
						pageController.Write(pageController.GetLabel("ProcessWorkflowFormNotifyLabelToDo") + "&nbsp;&nbsp;");

						// The overdue box needs a configured limit both to be checked and to be
						// enabled.
						pageController.Write("<input type=\"CheckBox\" class=\"CheckBox\" name=\"NOTIFY_DELAY\"" + (notifyDelay && limitsSet ? " checked" : string.Empty)
							+ (isProcessReadOnly || !limitsSet || isSubflow || manual ? " disabled" : string.Empty) + "></input>");
						pageController.Write(pageController.GetLabel("ProcessWorkflowFormNotifyLabelOverdue") + "&nbsp;&nbsp;");

						// Same enabling rule as the to-do box.
						pageController.Write("<input type=\"CheckBox\" class=\"CheckBox\" name=\"NOTIFY_CANCEL_ASSIGN\"" + (cancelAssign ? " checked" : string.Empty)
							+ (isProcessReadOnly || isSubflow || manual ? " disabled" : string.Empty) + "></input>");

						pageController.Write(pageController.GetLabel("ProcessWorkflowFormNotifyLabelAssignCancelled"));
					pageController.Write("</td>");
				pageController.Write("</tr>");
			//end of Automatic check boxes

			//lists
			if (!isProcessReadOnly)
			{
				//notification type javascript datasource
				sortCollection = new KeyedList();
				// Notification types are listed in DISP_ORDER ascending.
				sortCollection.Add("DISP_ORDER", "ASC");
								
				//definimos os tipos de notificação que vamos buscar
				if(manual){
					// For manual activities the closed and error types are excluded with a NotIn
					// filter over a literal quoted list. Otherwise no filter is applied.
					filterCollection = new FilterCriteriaCollection();
					filterCollection.Add(new FilterCriteria("ID_NOTIFY_TYPE", "'closed','error'", ComparisonOperators.NotIn));
				}
				else{
					filterCollection = null;
				}

				try
				{
					// Only the type identifier column is requested.
					activities = mgr.GetActivityNotificationTypes(new string[]{"ID_NOTIFY_TYPE"}, sortCollection, filterCollection);
										
					//notificationTypes
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("  var listNotificationTypes = [];");
					pageController.Write("</script>");
					// Each type is pushed in its own script block. Its label is looked up under
					// "NotificationType" followed by the identifier.
					foreach(DataRow activity in activities.Tables[0].Rows)
					{
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("  listNotificationTypes.push({ valueOption: \"" + DataAccess.GetStringFieldValue(activity, "ID_NOTIFY_TYPE") 
							+ "\", labelOption : \"" + pageController.GetLabel("NotificationType" + DataAccess.GetStringFieldValue(activity, "ID_NOTIFY_TYPE")) + " \" });");
						pageController.Write("</script>");
					}

					activities.Dispose();
				}
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					// The dataset is disposed only if the query returned before the failure.
					if(activities != null)
						activities.Dispose();
					return;
				}

				//recipients javascript datasource
				//requester and action associate
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  var listRecipients = [];");
				pageController.Write("  listRecipients.push({ idMapto: \"REQUESTER\", valueOption: \"REQUESTER\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelRequester") + " \" });");
				pageController.Write("  listRecipients.push({ idMapto: \"INITIATOR\", valueOption: \"INITIATOR\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelActionInitiator") + " \" });");
				pageController.Write("</script>");

				//subflow associate or assigned associate
				if(!manual){
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("  listRecipients.push({ idMapto: \"ACTIVITY\", valueOption: \"" + idActivity.ToString() 
						+ "\", labelOption: \"" + (isSubflow ? pageController.GetLabel("ProcessWorkflowFormNotifyLabelSubflowRequester") 
							: pageController.GetLabel("ProcessWorkflowFormNotifyLabelActionAssignee")) + " \" });");
					pageController.Write("</script>");
				}
				//email addresses
				pageController.Write("<script type=\"text/javascript\">");
				// After the email addresses entry, an EMPTY spacer and a title entry start the
				// participants group.
				pageController.Write("  listRecipients.push({ idMapto: \"EMAILS_ADDR\", valueOption: \"EMAILS_ADDR\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelEmailAddress") + " \" });");
				pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"\" });");
				pageController.Write("  listRecipients.push({ idMapto: \"\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelParticipant") + " \", title: true });");
				pageController.Write("</script>");
				
				//load participants
				try
				{
					// Participant values are the PROCESS_PARTICIPANT numbers, and names are
					// JavaScript-string encoded.
					participants = mgr.GetProcessParticipants(idProcess);
					
					// An empty group still gets a "not available" entry under its title.
					if(participants.Tables["WFPARTICIPANT"].Rows.Count == 0)
					{
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelNotAvailable") + " \" });");
						pageController.Write("</script>");
					}
					else
					{
						foreach(DataRow participant in participants.Tables["WFPARTICIPANT"].Rows)
						{
							pageController.Write("<script type=\"text/javascript\">");
							pageController.Write("  listRecipients.push({ idMapto: \"PARTICIPANT\", valueOption: \"" + DataAccess.GetInt32FieldValue(participant, "PROCESS_PARTICIPANT", -1).ToString()
								+ "\", labelOption: \"" + HttpUtility.JavaScriptStringEncode(DataAccess.GetStringFieldValue(participant, "NAME")) + " \" });");
							pageController.Write("</script>");
						}
					}
					participants.Dispose();
				}	
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					if(participants!=null)
						participants.Dispose();
					return;
				}
				//person handled
				pageController.Write("<script type=\"text/javascript\">");
				// Spacer and title for the group of other activities' handlers.
				pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"\" });");
				pageController.Write("  listRecipients.push({ idMapto: \"\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelPersonHandled") + " \", title: true });");
				pageController.Write("</script>");

				// Lists other activities of the process that have a participant, sorted by name,
				// excluding the current activity.
				sortCollection = new KeyedList();
				sortCollection.Add("NAME", "ASC");
				
				filterCollection = new FilterCriteriaCollection();
				filterCollection.Add(new FilterCriteria("ID_PROCESS",idProcess));			
				filterCollection.Add(new FilterCriteria("ID_ACTIVITY",idActivity, ComparisonOperators.NotEqual));
				filterCollection.Add(new FilterCriteria("ID_PARTICIPANT", ComparisonOperators.IsNotNull));
				
				try
				{
					processWorkflow = mgr.GetProcessWorkflow(0, 0, new string[]{ "ID_ACTIVITY","NAME"}, sortCollection,filterCollection, false);
					
					if(processWorkflow.Tables["WFACTIVITY"].Rows.Count == 0)
					{
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelNotAvailable") + " \" });");
						pageController.Write("</script>");
					}
					else
					{
						foreach(DataRow workflow in processWorkflow.Tables["WFACTIVITY"].Rows)
						{
							pageController.Write("<script type=\"text/javascript\">");
							// These share idMapto ACTIVITY with the own-assignee entry and differ
							// only by the activity ID value.
							pageController.Write("  listRecipients.push({ idMapto: \"ACTIVITY\", valueOption: \"" + DataAccess.GetInt32FieldValue(workflow, "ID_ACTIVITY", -1).ToString()
								+ "\", labelOption: \"" + HttpUtility.JavaScriptStringEncode(DataAccess.GetStringFieldValue(workflow, "NAME")) + " \" });");
							pageController.Write("</script>");
						}
					}
					processWorkflow.Dispose();
				}	
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}

				//data/email addresses
				pageController.Write("<script type=\"text/javascript\">");
				// Spacer and title for the group of data fields that hold email addresses.
				pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"\" });");
				pageController.Write("  listRecipients.push({ idMapto: \"\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelDataEmailAddress") + " \", title: true });");
				pageController.Write("</script>");

				try
				{
					// Only TEXT data fields are offered as email recipients, identified by
					// ID_RELDATA.
					relData = mgr.GetProcessData(idProcess, new string[]{"TEXT"});
					
					if(relData.Tables["WFRELDATA"].Rows.Count == 0)
					{
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("  listRecipients.push({ idMapto: \"EMPTY\", valueOption: \"\", labelOption: \"" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelNotAvailable") 
							+ " \"});");
						pageController.Write("</script>");
					}
					else
					{
						foreach(DataRow relDataTable in relData.Tables["WFRELDATA"].Rows)
						{
							pageController.Write("<script type=\"text/javascript\">");
							pageController.Write("  listRecipients.push({ idMapto: \"RELDATA\", valueOption: \"" + DataAccess.GetInt32FieldValue(relDataTable, "ID_RELDATA", -1).ToString()
								+ "\", labelOption: \"" + HttpUtility.JavaScriptStringEncode(DataAccess.GetStringFieldValue(relDataTable, "NAME")) + " \" });");
							pageController.Write("</script>");
						}
					}

					relData.Dispose();
				}	
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					if(relData != null)
						relData.Dispose();
					return;
				}
									
				//notification templates datasource
				try
				{
					// Templates may be TEXT or FILE data fields. listTemplates is declared empty
					// even when none exist.
					relData = mgr.GetProcessData(idProcess, new string[]{"TEXT", "FILE"});

					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("  var listTemplates = [];");
					pageController.Write("</script>");

					if(relData.Tables["WFRELDATA"].Rows.Count != 0)
					{
						foreach(DataRow relDataTable in relData.Tables["WFRELDATA"].Rows)
						{
							pageController.Write("<script type=\"text/javascript\">");
							pageController.Write("  listTemplates.push({ valueOption: \"" + DataAccess.GetInt32FieldValue(relDataTable, "ID_RELDATA", -1).ToString() 
								+ "\", labelOption : \"" + HttpUtility.JavaScriptStringEncode(DataAccess.GetStringFieldValue(relDataTable, "NAME")) + " \" });");
							pageController.Write("</script>");
						}
					}
					relData.Dispose();
				}	
				catch(Exception ex)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}

			}
			
			// Closes the automatic section table.
			pageController.Write("</table>");//close Notification table


			//Additional Notifications header
			pageController.Write("<table class=\"ListBody\" id=\"additionalNotifations\" style=\"margin-bottom:25px\" cellspacing=\"0\" cellpadding=\"0\" >");
			pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td colspan=\"5\" class=\"CellHeaderText\" nowrap>");
				pageController.Write("<span class=\"Title\">" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelAdditional") + "</span>");
				pageController.Write("</td>");
			pageController.Write("</tr>");
			
			//Header column
			pageController.Write("<tr class=\"Row\">");
				pageController.ShowListCellHeaderNoBackground("EVENT", pageController.GetLabel("ProcessWorkflowFormNotifyCellHeaderEvent"), null, "Text");
				pageController.ShowListCellHeaderNoBackground("RECIPIENTS", pageController.GetLabel("ProcessWorkflowFormNotifyCellHeaderRecipient"), null, "Text");
				pageController.ShowListCellHeaderNoBackground("TEMPLATE", pageController.GetLabel("ProcessWorkflowFormNotifyCellHeaderTemplate"), null, "Text");
				pageController.ShowListCellHeaderNoBackground("CONDITION", pageController.GetLabel("ProcessWorkflowFormNotifyCellHeaderCondition"), null, "Text");
				pageController.Write("<td class=\"CellHeader\" style=\"background-color: #fff;\" width=\"16px\">");
				if (!isProcessReadOnly) 
				{
					// The add icon passes the three client lists, which exist because this block
					// shares their read-only guard.
					pageController.Write("  <a title=\"" + pageController.GetLabel("ProcessWorkflowFormNotifyTooltipAddNotification") + "\" class=\"CellEmpty\"><img style=\"cursor:pointer; padding-bottom:3px; \" width=\"12\" height=\"12\" class=\"Icon AddIcon\" align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "plus-s.svg\" border=\"0\" onClick=\"addItem(listNotificationTypes, listRecipients, listTemplates);\" ></a>");
				}
				pageController.Write("</td>");
			pageController.Write("</tr>");
			
			//prepare for additional notifications
			sortCollection = new KeyedList();
			sortCollection.Add("DISP_ORDER", "ASC");

			filterCollection = new FilterCriteriaCollection();
			filterCollection.Add(new FilterCriteria("ID_PROCESS", idProcess));
			filterCollection.Add(new FilterCriteria("ID_ACTIVITY", idActivity));
			

			// Read data.
			try
			{
				activities = mgr.GetActivityNotifications(new string[]{ "ID_NOTIFY_TYPE","MAPTO","NUM_NOTIFY",
					"ID_PARTICIPANT","ID_RELDATA","ID_ACTIVITY_NOTIFY","EMAILS_ADDR","ID_RELDATA_TEMPLATE", "CONDITION"}, sortCollection, filterCollection);
			
				// With no stored notifications, a placeholder row with the data rows' column
				// widths is written instead.
				if(activities.Tables["WFACTIVITY_NOTIFY"].Rows.Count == 0)
				{
					//default row
					pageController.Write("<tr class=\"Row\" id=\"rowEmpty\">");
						pageController.Write("<td class=\"CellText\" style=\"border: none; width: 130px; max-width:130px;\"></td>");
						pageController.Write("<td class=\"CellText\" style=\"border: none; width: 340px; max-width:340px;\"></td>");
						pageController.Write("<td class=\"CellText\" style=\"border: none; width: 110px; max-width:110px;\"></td>");
						pageController.Write("<td class=\"Cell\" style=\"border: none;\"></td>");
						pageController.Write("<td class=\"Cell\" style=\"border: none;\"></td>");
					pageController.Write("</tr>");
				}
				else
				{
					// One filter is reused for every deletion check. Its NUM_NOTIFY criterion
					// starts null and is overwritten for each row.
					filterCollection = new FilterCriteriaCollection();
					filterCollection.Add(new FilterCriteria("ID_PROCESS", idProcess));
					filterCollection.Add(new FilterCriteria("ID_ACTIVITY", idActivity));
					filterCollection.Add(new FilterCriteria("NUM_NOTIFY", null));

					foreach(DataRow notification in activities.Tables["WFACTIVITY_NOTIFY"].Rows)
					{
						notifyEvent = DataAccess.GetStringFieldValue(notification, "ID_NOTIFY_TYPE");
						notifyNumber = DataAccess.GetInt32FieldValue(notification, "NUM_NOTIFY", -1);
						// A null condition shows the Add link and an add tooltip. Otherwise the
						// Modify link shows the encoded condition as its tooltip.
						string condition = DataAccess.GetStringFieldValue(notification, "CONDITION", null);
						// MAPTO chooses how the recipient text and the mapTo value sent to the
						// inline editor are built.
						switch(DataAccess.GetStringFieldValue(notification, "MAPTO"))
						{
							case "PARTICIPANT":
								// The participant name is HTML-encoded, and mapTo carries the
								// participant ID.
								recipient = pageController.GetLabel("ProcessWorkflowFormNotifyLabelParticipant") + " " + pageController.Server.HtmlEncode(mgr.GetParticipantName(DataAccess.GetInt32FieldValue(notification, "ID_PARTICIPANT", -1)));
								mapTo = DataAccess.GetInt32FieldValue(notification, "ID_PARTICIPANT", -1).ToString();
								break;
							case "ACTIVITY":
								// A notification that targets this same activity shows the
								// assignee or subflow label. Other targets show "person handled"
								// plus that activity's name.
								if (DataAccess.GetInt32FieldValue(notification, "ID_ACTIVITY_NOTIFY", -1) == idActivity)
								{
									recipient = pageController.GetLabel(isSubflow ? "ProcessWorkflowFormNotifyLabelSubflowRequester" : "ProcessWorkflowFormNotifyLabelActionAssignee");
									mapTo = idActivity.ToString();
								}
								else
								{
									recipient = pageController.GetLabel("ProcessWorkflowFormNotifyLabelPersonHandled") 
										+ " " + pageController.Server.HtmlEncode(mgr.GetActivityName(idProcess, DataAccess.GetInt32FieldValue(notification, "ID_ACTIVITY_NOTIFY", -1) ));
									mapTo = DataAccess.GetInt32FieldValue(notification, "ID_ACTIVITY_NOTIFY", -1).ToString();
								}
								break;
							case "RELDATA":
								recipient = pageController.GetLabel("ProcessWorkflowFormNotifyLabelDataEmailAddress") + " " + pageController.Server.HtmlEncode(mgr.GetReldataName(DataAccess.GetInt32FieldValue(notification, "ID_RELDATA", -1)));
								mapTo = DataAccess.GetInt32FieldValue(notification, "ID_RELDATA", -1).ToString();
								break;
							case "REQUESTER":
								recipient = pageController.GetLabel("ProcessWorkflowFormNotifyLabelRequester");
								mapTo = "REQUESTER";
								break;
							case "INITIATOR":
								recipient = pageController.GetLabel("ProcessWorkflowFormNotifyLabelActionInitiator");
								// INITIATOR stores the key in mapTo, like REQUESTER, which
								// stores the literal.
								mapTo = "INITIATOR";
								break;
							case "EMAILS_ADDR":
								// The cell holds a hidden input named EMAILS_ADDR_ plus the number
								// with the full encoded list, and visible text cut by Ellipses to
								// 50. For example, notification 3 gets EMAILS_ADDR_3.
								recipient = "<input type=\"hidden\" name=\"EMAILS_ADDR_" + notifyNumber.ToString() + "\" id=\"EMAILS_ADDR_" + notifyNumber.ToString() + "\" value=\"" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(notification, "EMAILS_ADDR")) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(DataAccess.GetStringFieldValue(notification, "EMAILS_ADDR"), 50)); 
								mapTo = "EMAILS_ADDR";
								emailsAddr = DataAccess.GetStringFieldValue(notification, "EMAILS_ADDR");
								break;
						}
						// -1 means no template is chosen, and the cell shows the default label.
						if(DataAccess.GetInt32FieldValue(notification, "ID_RELDATA_TEMPLATE", -1) == -1)
						{
							template = null;
						}
						else
						{
							template = pageController.Server.HtmlEncode(mgr.GetReldataName(DataAccess.GetInt32FieldValue(notification, "ID_RELDATA_TEMPLATE", -1)));
							templateId = DataAccess.GetInt32FieldValue(notification, "ID_RELDATA_TEMPLATE", -1).ToString();
						}

						// Writes the cell content and closes the td that was opened just before
						// the call.
						void WrapInline(string f) {
							pageController.Write(f);
							pageController.Write("</td>");
						}

						//rows
						pageController.Write("<tr class=\"" + (!oddRow ? "Row": "AltRow") + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
							pageController.Write("<td class=\"CellText\" style=\"width: 130px; max-width:130px; white-space:normal; word-wrap: break-word; -ms-word-wrap: break-word; \">");
								// The value and index attributes give editInlineNotificationType
								// the current type and the notification number.
								WrapInline("<span id=\"notificationInput\" style=\"padding:2px;\" " + (!isProcessReadOnly ? "onclick=\"$(this).editInlineNotificationType(listNotificationTypes, false, true);\"  class=\"StaticLink\" style=\"cursor:pointer;\" " : " class=\"DisabledLink\" ") + "\" value=\"" + notifyEvent + "\" index=\"" + notifyNumber.ToString() + "\" > " + pageController.GetLabel("NotificationType" + notifyEvent) + "</span>");

							pageController.Write("<td class=\"CellText\" style=\"width: 340px; max-width:340px; white-space:normal; word-wrap: break-word; -ms-word-wrap: break-word;\">");
								// The tooltip for email-address recipients is a fixed label rather
								// than the recipient markup, which contains a hidden input.
								WrapInline("<span id=\"recipientInput\" style=\"padding:2px;\" " + (!isProcessReadOnly ? "onclick=\"$(this).editInlineRecipient(listRecipients, false, true);\"  class=\"StaticLink\" style=\"cursor:pointer;\" title=\"" + (DataAccess.GetStringFieldValue(notification, "MAPTO") == "EMAILS_ADDR" ? pageController.GetLabel("TooltipEditEmailAddresses"): recipient) + "\" " : " class=\"DisabledLink\" ") + "\" valueEmail=\"" + pageController.Server.HtmlEncode(emailsAddr) + "\"  value=\"" + mapTo + "\" index=\"" + notifyNumber.ToString() + "\" >" + recipient + "</span>");

							pageController.Write("<td class=\"CellText\" style=\"width: 110px; max-width:110px; white-space:normal; word-wrap: break-word; -ms-word-wrap: break-word;\">");
								// The template span carries the template ID in value and the
								// notification number in index for editInlineTemplate.
								WrapInline("<span id=\"templateInput\"style=\"padding:2px;\" " + (!isProcessReadOnly ? "onclick=\"$(this).editInlineTemplate(listTemplates, false, true);\"  class=\"StaticLink\" style=\"cursor:pointer;\" " : "class=\"DisabledLink\" ") + "\" index=\"" + notifyNumber + "\"  value=\"" + templateId + "\" " + (template == null ? "\">" + pageController.GetLabel("ProcessWorkflowFormNotifyLabelDefault") : "Reldata\">" + template) + "</span>");
						
							pageController.Write("<td class=\"Cell\">");
							// In read-only mode the link has no href, so the condition cannot be
							// opened.
							pageController.Write("<a class=\"" + (isProcessReadOnly ? "DisabledLink" : "StaticLink\" href=\"javascript:editCond('" + notifyNumber.ToString() + "');") + "\"  title=\"" + (condition!= null ? pageController.Server.HtmlEncode(condition) : pageController.GetLabel("TooltipAddConditionException")) + "\">");
							pageController.Write(condition== null ? pageController.GetLabel("ProcessWorkflowFormLabelAdd") : pageController.GetLabel("ProcessWorkflowFormLabelModify"));
							pageController.Write("</a></td>");
							pageController.Write("<td class=\"Cell\">");
							if(!isProcessReadOnly)
							{
								// Each notification is checked separately, and the delete icon
								// appears only when the manager allows its deletion.
								filterCollection["NUM_NOTIFY"].Value = notifyNumber;
								if(mgr.IsActivityNotificationDeletionAllowed(filterCollection))
								{
									pageController.Write("<a title=\"" + pageController.GetLabel("ProcessWorkflowFormToolTipDelete") + "\" href=\"javascript:deleteItem('" + notifyNumber.ToString() + "');\" class=\"CellEmpty\"><img width=\"12\" height=\"12\" class=\"Icon DeleteIcon\" title='" + pageController.GetLabel("TooltipNotificationDeleteLink") + "' align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" border=\"0\"></a>");
								}
							}
							pageController.Write("</td>");
						pageController.Write("</tr>");
						
						oddRow = !oddRow;
					}//end of for
				}//end of if-else
				// Disposed only on success. On failure the catch ends rendering.
				activities.Dispose();
			}
			catch(Exception ex)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}
									
			pageController.Write("</table>");// close additional notifications table

			pageController.Write("</div>");// close inner wrapper
			pageController.Write("</div>");// close outter wrapper

			//FOOTER
			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
				
				// Close does not submit FORM_SAVE, so unsaved checkbox changes are discarded.
				pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonClose") + "\" onclick=\"javascript:{ if(typeof(window.parent.$WFD_ACTIVITY) != 'undefined'){ window.parent.$WFD_ACTIVITY.dialog('close'); } else{ window.close(); }  }\"></input>", false);
				
				// Submits FORM_SAVE with QUERY set to PROCESS_WORKFLOW_FORM_NOTIFY and the
				// SAVE_AUTO_NOTIFY flag.
				pageController.Write("<input class=\"Button\" type=\"button\"" + (isProcessReadOnly ? " disabled=\"disabled\"" : string.Empty) + " value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSave") + "\" onclick=\"javascript:{ document.getElementById('FORM_SAVE').QUERY.value='PROCESS_WORKFLOW_FORM_NOTIFY';  document.getElementById('FORM_SAVE').submit();}\"></input>", false);

				// Also sets CLOSE to Y. When the request reaches this method, the flags are saved
				// first and the closing script is written next.
				pageController.Write("<input class=\"Button\" type=\"button\"" + (isProcessReadOnly ? " disabled=\"disabled\"" : string.Empty) + " value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSaveClose") + "\" onclick=\"javascript:{document.getElementById('FORM_SAVE').QUERY.value='PROCESS_WORKFLOW_FORM_NOTIFY'; document.getElementById('FORM_SAVE').CLOSE.value='Y';document.getElementById('FORM_SAVE').submit();}\"></input>", false);

				pageController.Write("</td></tr>");
			pageController.Write("</table>");
			
			//FORM SAVE
			pageController.Write("</form>");
			//close html output
			pageController.Write("</body>");
			// Ends the document begun by BuildHtmlHeader. The early-return paths above skip these
			// closing tags.
			pageController.Write("</html>");
		}
	}
}
