/*
 * Renders the administration page that lists the workflow actions (activities) of one process as
 * an HTML table, or hands off to the graph view when VIEW is GRAPH. ShowList reads the request
 * parameters and, when asked, swaps in the sub process linked to a parent's activity. It then
 * requires the user to be an administrator or a member-manager of the process folder, and can
 * re-import the XPDL before writing client script, hidden-parameter forms and dialog containers. A
 * posted ACTION plus SELECTION_ROW_ID moves one activity's display order before the list is
 * reloaded, so the table already shows the new order. Each row's previous and next actions come
 * from the WFPROCESS_TRANSITION table of the same DataSet, re-filtered per activity.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;


namespace Selnotec.Workflow.Web.UI.Administration
{
	public partial class ProcessWorkflowPages
	{

		/// <summary>
		/// Show the list of process workflow.
		/// </summary>
		/// <param name="pageController">The PageController Instance.</param>
		public static void ShowList(PageController pageController)
		{
			// Assigned only inside the try below; it feeds the server-side counter label in the
			// menu row.
			int processWorkflowCount;
			// Zero-based row index used for the row ids "line0", "line1", … and passed to
			// enableDeleteButton for each checkbox.
			int rowNumber = 0;
			// Toggled before each row is written, so the first row gets "AltRow" (false becomes
			// true), the second "Row", and so on.
			bool lineEven = false;
			// Built twice: once with the raw sortBy as a single key for the reorder step, then
			// rebuilt from the comma-split keys for the listing.
			KeyedList orderBy;
			// Starts null so the reorder catch block can tell whether the DataSet was created
			// before the failure.
			DataSet processWorkflowDataSet = null;
			// Obtained before any output and registered later as the hidden field
			// WFGEN_CSRF_TOKEN, after the process header is written.
			string genCsrfToken = pageController.GetDalviVioCsrfToken(true);
			// DISP_ORDER / ASC are the defaults, and the same pair is what
			// setProcessWorkflowPriority tests in the browser before it asks for confirmation.
			string sortBy = pageController.GetHttpParameter("SORTBY", "DISP_ORDER");
			string order = pageController.GetHttpParameter("ORDER", "ASC");
			// Only echoed back into hidden fields here; the list itself is fetched in one call
			// rather than by page.
			int currentAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			// Falls back to -1 when absent; this id drives the security check, the XPDL refresh,
			// the read-only test and the ID_PROCESS filter.
			int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			// "GRAPH" switches to graph mode further down; any other value renders the list and is
			// carried into the forms that keep the current view.
			string view = pageController.GetHttpParameter("VIEW", pageController.AdministrationDefaultProcessView);
			// Defaults to an empty string; at the reorder step only "INCREASE" moves a row up, and
			// any other value moves it down.
			string action = pageController.GetHttpParameter("ACTION", string.Empty);
			int parentAbsolutePage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);
			int parent2AbsolutePage = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);
			// Only the exact value "Y" enables the sub-process lookup; "y" or any other value
			// leaves the parent process in place.
			bool showSubprocessParent = pageController.GetHttpParameter("SHOW_SUBPROCESS_PARENT", "N") == "Y";
			folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
			int version = pageController.GetInt32HttpParameter("VERSION", 1);
			// 0 means no reorder was requested; setProcessWorkflowPriority posts the clicked row's
			// display order here.
			int selectionRowId = pageController.GetInt32HttpParameter("SELECTION_ROW_ID", 0);
			// Like SHOW_SUBPROCESS_PARENT, only an exact "Y" triggers the re-import.
			bool refreshXpdlIntoDatabase = (pageController.GetHttpParameter("REFRESH_XPDL_INTO_DB", "N") == "Y");
			// Single data-access object reused for every query and update on this page.
			ProcessWorkflowsManager dao = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// Move the sub process test here because FolderId needs to be reassigned to the process SubProcess from its parent folder.
			if (showSubprocessParent) { // this is a test subprocess 
				ProcessDefinitionsManager pdm = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
				// Resolves the sub-process activity inside the parent process by the posted
				// ACTIVITY_NAME.
				int subProcessActivityId = dao.GetActivityId(processId, pageController.GetHttpParameter("ACTIVITY_NAME", string.Empty));
				DataSet subProcess = pdm.GetSubProcessActivityProcess(processId, subProcessActivityId);
				if (subProcess.Tables["SUB_PROCESS"].Rows.Count > 0) {
					// The first SUB_PROCESS row replaces the parent's process id, version and
					// folder. The security check, filter and every form below therefore target the
					// sub process; a null field yields -1.
					processId = DataAccess.GetInt32FieldValue(subProcess.Tables["SUB_PROCESS"].Rows[0]["ID_PROCESS"], -1);
					version = DataAccess.GetInt32FieldValue(subProcess.Tables["SUB_PROCESS"].Rows[0]["VERSION"], -1);
					folderId = DataAccess.GetInt32FieldValue(subProcess.Tables["SUB_PROCESS"].Rows[0]["ID_FOLDER"], -1);
				}
				else {
					// no sub process found : the process is not assigned to the subprocess activity
					pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), pageController.GetLabel("ProcessWorkflowSubProcessNotFound"));
					// Returns before the security check and before any page header has been
					// written.
					return;
				}

				subProcess.Dispose();
			}
			// check security
			if (! pageController.CurrentUserIdentity.IsAdministrator) {
				// A non-administrator needs both the folder-manager role and membership in the
				// folder that holds the process. Either one alone is refused.
				if (! pageController.CurrentUserIdentity.IsProcessFolderManager || ! pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(dao.GetProcessFolderIdentifier(processId))) {
					// Both conditions are tested only for non-administrators; administrators skip
					// this block entirely.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
					return;
				}
			}
			// Runs only after the security check has passed, and before the read-only test and the
			// count, so those read the refreshed definition.
			if (refreshXpdlIntoDatabase) {
				dao.RefreshXpdl(processId, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);
			}
			// Check for read only mode
			bool readOnly = dao.IsProcessReadOnly(processId);
			// We prepare the filter criteria here
			FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
			// Outside the row loop this collection holds only the ID_PROCESS criterion; the loop
			// adds and then removes ID_ACTIVITY for each row.
			filterCriteria.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
			// Starts the HTML output; any error written after this point follows the header.
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false, false, true);
			//*******************************************
			//***Inclusion of JavaScript dependencies
			//******************************************* 
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
			// Client functions used by the links, buttons and arrow icons written later; each one
			// fills a form declared below and submits it.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("function deleteSelectedProcessWorkflow()");
			pageController.Write("{");
			pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'PROCESS_WORKFLOW_SAVE';");
			pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
			// Labels are hex-encoded so they can sit inside JavaScript string literals. The submit
			// carries the checked SELECTION values with QUERY PROCESS_WORKFLOW_SAVE and
			// MULTI_DEL_REQUEST set to Y.
			pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
			pageController.Write("}");
			pageController.Write("function add()");
			pageController.Write("{");
			// The dialog opened by add is 395 pixels high for most editions and 275 for
			// StudioStarter and Desktop; a null LicenseProperties also gets 275.
			if (pageController.LicenseProperties != null && pageController.LicenseProperties.Edition != LicenseProperties.Editions.StudioStarter && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Desktop) {
				pageController.Write("    openDialog(null, 'WinActivity',575,395, $WFD_ACTIVITY);");
			}
			else {
				pageController.Write("    openDialog(null, 'WinActivity',575,275, $WFD_ACTIVITY);");
			}
			// FORM_ACTIVITY_EDIT targets the WinActivity window opened just above; an empty
			// ID_ACTIVITY with PROCESS_WORKFLOW_FORM_TYPES asks for a new action.
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').QUERY.value='PROCESS_WORKFLOW_FORM_TYPES';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').ID_ACTIVITY.value='';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').VIEW.value='LIST';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').submit();");
			pageController.Write("}");
			pageController.Write("function editProcessWorkflow(id)");
			pageController.Write("{");
			// The edit and transition dialogs share the class's WinActivityWidth and
			// WinActivityHeight, unlike add, whose size is fixed above.
			pageController.Write("    openDialog(null, 'WinActivity', " + WinActivityWidth.ToString() + ", " + WinActivityHeight.ToString() + ", $WFD_ACTIVITY);");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').QUERY.value='PROCESS_WORKFLOW_FORM';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').ID_ACTIVITY.value=id;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').VIEW.value='LIST';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').submit();");
			pageController.Write("}");
			pageController.Write("function transitionTo(id)");
			pageController.Write("{");
			pageController.Write("    openDialog(null, 'WinActivity'," + WinActivityWidth.ToString() + ", " + WinActivityHeight.ToString() + ", $WFD_ACTIVITY);");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').QUERY.value='PROCESS_WORKFLOW_FORM_TRANSITION';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').ID_ACTIVITY.value=id;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').VIEW.value='LIST';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_EDIT').submit();");
			// Reapplies the same size as a minimum on the dialog after the transition form is
			// submitted.
			pageController.Write("    $WFD_ACTIVITY.dialog({minWidth: " + WinActivityWidth.ToString() + ", minHeight: " + WinActivityHeight.ToString() + "});");
			pageController.Write("}");
			// Puts the clicked row's display order into SELECTION_ROW_ID and 'INCREASE' or
			// 'DECREASE' into ACTION, then posts FORM_PRIORITY back to this list page.
			pageController.Write("function setProcessWorkflowPriority(processWorkflowId,dispOrder,idOrder)");
			pageController.Write("{");
			pageController.Write("  var sortBy = document.getElementById('FORM_PRIORITY').SORTBY.value;");
			pageController.Write("  var orderBy = document.getElementById('FORM_PRIORITY').ORDER.value;");
			pageController.Write("  document.getElementById('FORM_PRIORITY').QUERY.value='PROCESS_WORKFLOW_LIST';");
			pageController.Write("  document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
			pageController.Write("  document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
			pageController.Write("  document.getElementById('FORM_PRIORITY').ID_ACTIVITY.value=processWorkflowId;");
			// When the list is sorted by anything other than DISP_ORDER ascending, the move waits
			// for the user's OK in a confirmation dialog; Cancel does nothing.
			pageController.Write("  if (sortBy!='DISP_ORDER' || orderBy!='ASC')");
			pageController.Write("  {");
			pageController.Write("    $.confirm(");
			// The Replace turns the hex-encoded backslash-n pair back into a real "\n" escape, so
			// line breaks in the label survive encoding.
			pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowSetPriorityAlert")).Replace("\\u005c\\u006e", "\\n") + "\" , ");
			pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\", ");
			pageController.Write("        function(){ document.getElementById('FORM_PRIORITY').submit(); },");
			pageController.Write("        function(){ return; }, 400");
			pageController.Write("    );");
			pageController.Write("  }");
			pageController.Write("  else {");
			pageController.Write("      document.getElementById('FORM_PRIORITY').submit();");
			pageController.Write("  }");
			pageController.Write("}");
			// Browser counterpart of the server counter. It picks the _0, _1 or _N label and puts
			// the count in {0}; for example 3 gives the _N label with "{0}" replaced by "3". A
			// non-integer keeps the _0 text.
			pageController.Write("function setActionNumberFromWfCanvas(lngNbAction)");
			pageController.Write("{");
			pageController.Write("\tvar strNbAction = '" + pageController.GetLabel("ProcessWorkflowListHeaderProcessWorkflowFound_0") + "';");
			pageController.Write("\tif (isInteger(lngNbAction)) {");
			pageController.Write("\t\tif (lngNbAction==1) {");
			pageController.Write("\t\t\tstrNbAction = new String(\"" + pageController.GetLabel("ProcessWorkflowListHeaderProcessWorkflowFound_1") + "\");");
			pageController.Write("\t\t\tstrNbAction = strNbAction.replace('{0}',lngNbAction);");
			pageController.Write("\t\t} else if (lngNbAction>1) {");
			pageController.Write("\t\t\tstrNbAction = new String(\"" + pageController.GetLabel("ProcessWorkflowListHeaderProcessWorkflowFound_N") + "\");");
			pageController.Write("\t\t\tstrNbAction = strNbAction.replace('{0}',lngNbAction);");
			pageController.Write("\t\t}");
			pageController.Write("\t}");
			// The counter span wfCanvasActionNumber is written only by the list view, so in graph
			// mode this lookup finds nothing and the update is skipped.
			pageController.Write("\tif (document.getElementById('wfCanvasActionNumber')!=null) {");
			pageController.Write("\t\tdocument.getElementById('wfCanvasActionNumber').innerHTML = strNbAction;");
			pageController.Write("\t}");
			pageController.Write("}");
			pageController.Write("</script>");
			// Counted before the header is written; a database failure ends the request here.
			try {
				processWorkflowCount = dao.CountProcessWorkflow(filterCriteria);
			}
			catch (Exception e) {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}
			try {
				// An AdministrationException shows only its message, while any other exception
				// also passes the exception object to WriteErrorMessage.
				ShowHeader(pageController, "LIST", processId, folderId, version);
				pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", genCsrfToken);
			}
			catch (AdministrationException e) {
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message);
				return;
			}
			catch (Exception e) {
				pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
				return;
			}
			// Each form below echoes the current process, version, paging and filter parameters,
			// so the next request rebuilds the same context; this one forces VIEW to LIST.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", currentAbsolutePage);
			pageController.RegisterHiddenField("PARENT_PAGE", parentAbsolutePage);
			pageController.RegisterHiddenField("PARENT2_PAGE", parent2AbsolutePage);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", "LIST");
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			pageController.Write("</form>");
			// Submitted by the Refresh link; unlike FORM_FILTER it keeps the current view.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", currentAbsolutePage);
			pageController.RegisterHiddenField("PARENT_PAGE", parentAbsolutePage);
			pageController.RegisterHiddenField("PARENT2_PAGE", parent2AbsolutePage);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ORDER", order);
			pageController.Write("</form>");
			// REFRESH_XPDL_INTO_DB, SHOW_SUBPROCESS_PARENT and ACTIVITY_NAME are registered
			// without a value. Submitting them empty triggers neither the re-import nor the
			// sub-process lookup, because only "Y" enables those branches.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("PARENT_PAGE", parentAbsolutePage);
			pageController.RegisterHiddenField("PARENT2_PAGE", parent2AbsolutePage);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.RegisterHiddenField("REFRESH_XPDL_INTO_DB");
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			pageController.RegisterHiddenField("SHOW_SUBPROCESS_PARENT");
			pageController.RegisterHiddenField("ACTIVITY_NAME");
			pageController.Write("</form>");
			// Posts QUERY START with the process id as P to ../show.aspx in a separate WFGEN_TEST
			// window.
			pageController.Write("<form style=\"margin:0px\" id=\"FORM_TEST\" action=\"../show.aspx\" method=\"post\" target=\"WFGEN_TEST\">", false);
			pageController.RegisterHiddenField("QUERY", "START");
			pageController.RegisterHiddenField("P", processId);
			pageController.Write("</form>");
			// Target WinActivity matches the window name given to openDialog, so the edit form
			// opens inside the dialog; ID_ACTIVITY is filled by add, editProcessWorkflow or
			// transitionTo.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_ACTIVITY_EDIT\" action=\"" + pageController.ScriptPath + "\" target=\"WinActivity\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM");
			pageController.RegisterHiddenField("ID_ACTIVITY");
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.Write("</form>");
			// Carries SELECTION_ROW_ID, ACTION and ID_ACTIVITY from setProcessWorkflowPriority
			// back into this method's reorder branch.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_PRIORITY\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
			pageController.RegisterHiddenField("SELECTION_ROW_ID");
			pageController.RegisterHiddenField("ACTION");
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", currentAbsolutePage);
			pageController.RegisterHiddenField("ID_ACTIVITY");
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			pageController.Write("</form>");
			// Hidden containers that the script below turns into jQuery UI dialogs created with
			// autoOpen false, so none appears until it is opened.
			pageController.Write("<div id=\"WFD_ACTIVITY\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_HELP_TEXT_DIALOG\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_PARAMETER_EDIT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_PARAMETER_EDIT_BROWSE\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONDITION\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_EMAIL_CONTENT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_PARTICIPANT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_PARTICIPANT_LVL2\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
			// Page-level globals: $WFD points at the parent window and $WFD_SHOW_LIST_DOC at this
			// document, for dialog code that needs to reach either one.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
			pageController.Write("  $WFD_ACTIVITY = null; $WFD_HELP_TEXT_DIALOG = null; $WFD_PARAMETER_EDIT = null; $WFD_PARAMETER_EDIT_BROWSE = null; $WFD_CONDITION = null; $WFD_EMAIL_CONTENT = null; $WFD_REPORT = null;");
			pageController.Write("  $WFD = window.parent;");
			pageController.Write("  $WFD_SHOW_FORM_DOC = null;");
			pageController.Write("  $WFD_SHOW_LIST_DOC = document;");
			pageController.Write("  $WFD_DATA_CHANGED = false; ");
			pageController.Write("  $WFD_ACTIVITY = $(\"#WFD_ACTIVITY\").dialog({ autoOpen : false  })"); //Do not auto open when initialized
			pageController.Write("  $WFD_HELP_TEXT_DIALOG = $(\"#WFD_HELP_TEXT_DIALOG\").dialog({ autoOpen : false  });");
			pageController.Write("  $WFD_PARAMETER_EDIT = $(\"#WFD_PARAMETER_EDIT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_PARAMETER_EDIT_BROWSE = $(\"#WFD_PARAMETER_EDIT_BROWSE\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONDITION = $(\"#WFD_CONDITION\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_EMAIL_CONTENT = $(\"#WFD_EMAIL_CONTENT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_PARTICIPANT = $(\"#WFD_PARTICIPANT\").dialog({ autoOpen : false })");
			pageController.Write("  $WFD_PARTICIPANT_LVL2 = $(\"#WFD_PARTICIPANT_LVL2\").dialog({ autoOpen : false })");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false })");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false })");
			pageController.Write("</script>");
			// Graph mode clears the list-document globals, delegates rendering to ShowGraphMode
			// and closes the page. It returns before the reorder step and the list query.
			if (view == "GRAPH") // displaying the workflow graph
			{
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  $WFD_SHOW_LIST_DOC = null;");
				pageController.Write("  $WFD_DATA_CHANGED = null; ");
				pageController.Write("</script>");
				ShowGraphMode(pageController, processId.ToString());
				pageController.Write("</body>");
				pageController.Write("</html>");
				return;
			}
			// Reorder step. It loads the activities ordered by the raw sortBy as a single key,
			// then asks the manager to move the selected display order within that DataSet.
			if (action != null && selectionRowId != 0) {
				orderBy = new KeyedList();
				orderBy.Add(sortBy, order);
				try {
					processWorkflowDataSet = dao.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY", "NAME", "DESCRIPTION", "DISP_ORDER" }, orderBy, filterCriteria, false);
					// Example: clicking the up arrow on a row with DISP_ORDER 3 posts
					// SELECTION_ROW_ID=3 and ACTION=INCREASE, which maps to RowUp.
					dao.MoveProcessWorkflowDisplayOrder(selectionRowId, (action == "INCREASE" ? RowMoveAction.RowUp : RowMoveAction.RowDown), orderBy, filterCriteria, processWorkflowDataSet);
					processWorkflowDataSet.Dispose();
				}
				catch (Exception e) {
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
					// Disposes the DataSet only when the first call had already returned it.
					if (processWorkflowDataSet != null)
						processWorkflowDataSet.Dispose();
					return;
				}
			}

			// Each comma-separated sort key gets the same direction. For example,
			// "NAME,DISP_ORDER" with DESC gives NAME DESC then DISP_ORDER DESC; an empty sortBy
			// leaves the order unspecified.
			orderBy = new KeyedList();
			if (!string.IsNullOrEmpty(sortBy)) {
				string[] sortBys = sortBy.Split(',');
				for (int i = 0; i < sortBys.Length; i++) {
					orderBy.Add(sortBys[i], order);
				}
			}
			try {
				// The result must hold both WFACTIVITY and WFPROCESS_TRANSITION, because the row
				// loop reads both tables.
				processWorkflowDataSet = dao.GetProcessWorkflow(0, 0, new string[] { "ID_ACTIVITY", "NAME", "DESCRIPTION", "DISP_ORDER" }, orderBy, filterCriteria, true);
			}
			catch (Exception e) {
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				return;
			}
			pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// In read-only mode the Add entry is written as a link with no href, so it cannot be
			// clicked.
			if (! readOnly) {
				pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{add();}\">" + pageController.GetLabel("ProcessWorkflowListHeaderAdd") + "</a></td>");
			}
			else {
				pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"DisabledLink\">" + pageController.GetLabel("ProcessWorkflowListHeaderAdd") + "</a></td>");
			}
			//ajout de l'option refresh := clic sur le titre actualise la page web
			pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REFRESH').submit();}\">" + pageController.GetLabel("ProcessWorkflowMenuRefreshWorkflowList") + "</a></td>");
			// Starts disabled; the per-row checkboxes call enableDeleteButton to change its state.
			pageController.Write("<td class=\"Item\"><input type=\"button\" id=\"listDeleteBtn\" disabled class=\"ListHeaderButton\" onclick=\"deleteSelectedProcessWorkflow();\"" + " value=\"" + pageController.GetLabel("ProcessWorkflowListHeaderDelete") + "\" /></td>");
			// Server-side count label; setActionNumberFromWfCanvas can rewrite this span's content
			// later in the browser.
			pageController.Write("<td class=\"Counter\"><span class=\"Label\" id=\"wfCanvasActionNumber\">" + pageController.GetCountedLabel("ProcessWorkflowListHeaderProcessWorkflowFound", processWorkflowCount) + "</span></td>");
			pageController.Write("<td class=\"EmptyItem\">&nbsp;</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("<section><div id=\"processActionList\" class=\"DynamicListWrapper\">");
			// The SELECTION checkboxes in the rows belong to this form, so the delete script posts
			// them together with MULTI_DEL_REQUEST.
			pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_LIST");
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", currentAbsolutePage);
			pageController.RegisterHiddenField("MULTI_DEL_REQUEST");
			pageController.RegisterHiddenField("ORDER", order);
			pageController.RegisterHiddenField("SORTBY", sortBy);
			pageController.RegisterHiddenField("ID_FOLDER", folderId);
			pageController.RegisterHiddenField("ID_PROCESS", processId);
			pageController.RegisterHiddenField("VERSION", version);
			pageController.RegisterHiddenField("VIEW", view);
			pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
			pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
			pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
			pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
			pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
			pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
			pageController.Write("<script type = 'text/javascript'> dynamicList()");
			pageController.Write("</script>");
			pageController.Write("<table class=\"ListBody DynamicList\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<thead>");
			pageController.Write("<tr id=\"tableHeader\">");
			// Select-all is active only when the process is editable; read-only mode writes it
			// disabled.
			if (! readOnly) {
				pageController.Write("<th class=\"CellHeaderCheckBox\">");
				pageController.Write("<span class=\"InvisibleLabel\"></span>");
				pageController.Write("<div>");
				pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\" />");
				pageController.Write("</div>");
				pageController.Write("</th>");
			}
			else {
				pageController.Write("<th class=\"CellHeaderCheckBox\">");
				pageController.Write("<span class=\"InvisibleLabel\"></span>");
				pageController.Write("<div>");
				pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled>");
				pageController.Write("</div>");
				pageController.Write("</th>");
			}
			// Only DISP_ORDER, NAME and DESCRIPTION get sort parameters. The previous and next
			// columns are built per row from transitions, so they pass null order and sortBy.
			pageController.ShowListCellHeaderHome("DISP_ORDER", pageController.GetLabel("ProcessWorkflowListBodyCellHeaderDispOrder"), "45px", order, sortBy, "DisplayOrder");
			pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("ProcessWorkflowListBodyCellHeaderName"), "250px", order, sortBy, "Text");
			pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("ProcessWorkflowListBodyCellHeaderDescription"), "350px", order, sortBy, "Text");
			pageController.ShowListCellHeaderHome("PREVIOUS_ACTIONS", pageController.GetLabel("ProcessWorkflowListBodyCellHeaderPrevActions"), "125px", null, null, "Text");
			pageController.ShowListCellHeaderHome("NEXT_ACTIONS", pageController.GetLabel("ProcessWorkflowListBodyCellHeaderNextActions"), "125px", null, null, "Text");
			pageController.Write("</tr>");
			pageController.Write("</thead><tbody>");
			// process list
			IEnumerator itp = processWorkflowDataSet.Tables["WFACTIVITY"].DefaultView.GetEnumerator();
			// Rows come from the WFACTIVITY DefaultView in the order the query returned them.
			while (itp.MoveNext()) {
				DataRowView rowData = (DataRowView)itp.Current;
				// A null id or display order becomes -1; that value then appears in the row's
				// links.
				int activityId = DataAccess.GetInt32FieldValue(rowData, "ID_ACTIVITY", -1);
				string name = DataAccess.GetStringFieldValue(rowData, "NAME");
				string description = DataAccess.GetStringFieldValue(rowData, "DESCRIPTION");
				int dispOrder = DataAccess.GetInt32FieldValue(rowData, "DISP_ORDER", -1);
				string nextActivities;
				string previousActivities;
				// Adds this activity's id so IsProcessWorkflowDeletionAllowed checks just this
				// row. It is removed at the end of the iteration so the next row does not carry
				// two ID_ACTIVITY criteria.
				filterCriteria.Add(new FilterCriteria("ID_ACTIVITY", activityId, ComparisonOperators.Equal));
				// The same DefaultView is re-filtered twice per row, first for incoming
				// transitions. For example, activity 12 gives "ID_ACTIVITY_TO = 12", and each
				// match contributes its NAME_FROM.
				processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.RowFilter = "ID_ACTIVITY_TO = " + activityId.ToString();
				if (processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.Count > 0) {
					IEnumerator it = processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.GetEnumerator();
					System.Text.StringBuilder actions = new System.Text.StringBuilder();
					while (it.MoveNext()) {
						DataRowView processRow = (DataRowView)it.Current;
						// A <br> goes only between entries, never before the first one.
						actions.Append(actions.Length > 0 ? "<br>" : "");
						actions.Append("<span class=\"Label\">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(processRow, "NAME_FROM", string.Empty)) + "</span>");
					}
					previousActivities = actions.ToString();
				}
				else {
					// An activity with no incoming transition is labelled as the start of the
					// workflow.
					previousActivities = "<span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowListTransitionStart") + "</span>";
				}

				// Second filter on the shared view: outgoing transitions, whose NAME_TO values
				// fill the next-actions column.
				processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.RowFilter = "ID_ACTIVITY_FROM = " + activityId.ToString();
				if (processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.Count > 0) {
					IEnumerator it = processWorkflowDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView.GetEnumerator();
					System.Text.StringBuilder actions = new System.Text.StringBuilder();
					while (it.MoveNext()) {
						DataRowView processRow = (DataRowView)it.Current;
						if (actions.Length > 0) {
							actions.Append("<br>");
						}
						// Under this filter ID_ACTIVITY_FROM always equals the current activity,
						// so every link in the cell opens the transition form of the same row.
						actions.Append("<a class=\"Link\" href=\"javascript:{transitionTo(");
						actions.Append(DataAccess.GetInt32FieldValue(processRow, "ID_ACTIVITY_FROM", -1).ToString());
						actions.Append(");}\"><span class=\"Label\">");
						actions.Append(pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(processRow, "NAME_TO", string.Empty)));
						actions.Append("</span></a>");
					}
					nextActivities = actions.ToString();
				}
				else {
					// With no outgoing transition the cell shows the "not defined" label instead
					// of links.
					nextActivities = pageController.GetLabel("ProcessWorkflowListTransitionNotDefined");
				}
				lineEven = ! lineEven;
				pageController.Write("<tr class=\"" + (! lineEven ? "Row" : "AltRow") + "\" id=\"line" + rowNumber.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
				if (! readOnly) {
					pageController.Write("<td class=\"CellCheckBox\">", false);
					// A database call is made for each editable row; when deletion is refused, the
					// checkbox is written disabled and has no value.
					if (dao.IsProcessWorkflowDeletionAllowed(filterCriteria)) {
						// The value is the activity id that the delete request posts; clicking a
						// row box also clears the select-all box.
						pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + rowNumber.ToString() + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + activityId.ToString() + "\"/>", false);
					}
					else {
						pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled />", false);
					}
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellDisplayOrder\">", false);
					// Both arrows pass the row's display order, which becomes SELECTION_ROW_ID in
					// the reorder step on the next request.
					pageController.Write("<a href=\"javascript:{setProcessWorkflowPriority(" + activityId.ToString() + "," + dispOrder.ToString() + ",'INCREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" src=\"" + pageController.ImagesFolderPath + "up_s.svg\" border=\"0\"/></a>");
					pageController.Write("<a href=\"javascript:{setProcessWorkflowPriority(" + activityId.ToString() + "," + dispOrder.ToString() + ",'DECREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" src=\"" + pageController.ImagesFolderPath + "down_s.svg\" border=\"0\"/></a>");
					pageController.Write("</td>");
				}
				else {
					// Read-only rows get a disabled checkbox and greyed arrow icons without links,
					// so nothing can be deleted or reordered.
					pageController.Write("<td class=\"CellCheckBox\">", false);
					pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled/>", false);
					pageController.Write("</td>");
					pageController.Write("<td class=\"CellDisplayOrder\">", false);
					pageController.Write("<img alt=\"\" src=\"" + pageController.ImagesFolderPath + "up_d_s.svg\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" border=\"0\"/></a>");
					pageController.Write("<img alt=\"\" src=\"" + pageController.ImagesFolderPath + "down_d_s.svg\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" border=\"0\"/></a>");
					pageController.Write("</td>");
				}
				pageController.Write("<td class=\"CellText\">", false);
				// The name is HTML-encoded both in the tooltip and in the link text that opens the
				// edit dialog.
				pageController.Write("<a class=\"Link\" href=\"javascript:{editProcessWorkflow(" + activityId.ToString() + ");}\" title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(name) + "\">" + pageController.Server.HtmlEncode(name) + "</a>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellText\">", false);
				// The visible description is shortened to 70 characters by Ellipses, and the full
				// text stays in the title tooltip.
				pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(description) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(description, 70)) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellText\">", false);
				pageController.Write(previousActivities);
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellText\">", false);
				// nextActivities already holds encoded names or a label, so it is written here as
				// is.
				pageController.Write("<span class=\"Label\" title=\"" + pageController.GetLabel("TooltipNextActions") + "\">" + nextActivities + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("<td>&nbsp;</td>");
				pageController.Write("</tr>");
				// Incremented after the row is written, so the ids and the enableDeleteButton
				// indexes stay zero-based and consecutive.
				rowNumber = rowNumber + 1;
				// Restores the filter to just ID_PROCESS before the next row.
				filterCriteria.Remove("ID_ACTIVITY");
			}
			// The transition view keeps the last row's filter, so the DataSet is disposed here
			// once nothing reads it anymore.
			processWorkflowDataSet.Dispose();
			pageController.Write("</form>");
			pageController.Write("</table>");
			pageController.Write("</div></section>");
			//**********************************
			//***PAGE FOOTER WRITING
			//**********************************
			pageController.Write("</body>");
			pageController.Write("</html>");
		}


	}//End ProcessWorkflowPages Class

} //End Selnotec.Workflow.Web.UI.Administration Namespace
