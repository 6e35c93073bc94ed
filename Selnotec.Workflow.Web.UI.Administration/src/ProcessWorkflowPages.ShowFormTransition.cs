/*
 * Renders a dialog page that lists the outgoing transitions of one workflow activity and lets the
 * user add or delete them. ShowFormTransition first applies any pending add or delete through
 * ProcessWorkflowsManager. It then writes the page: inline script that reports the change to the
 * designer objects in the parent window, the FORM_POPUP form for the condition editor, the
 * FORM_SAVE form that posts back to this page, an add selector, and the transition table. Each add
 * or delete is made by page script filling FORM_SAVE hidden fields and resubmitting, so every
 * change arrives as a new request to the same method. EncodeJsLinkArgument prepares activity names
 * for the javascript: links in that table.
 */
using System;
using System.Data;
using System.Web;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Defines the behavior of the process workflow form page.
	/// </summary>
	public partial class ProcessWorkflowPages
	{
		/// <summary>
		/// Encodes a value as a JavaScript string literal argument placed inside a javascript: link attribute.
		/// </summary>
		private static string EncodeJsLinkArgument(string value)
		{
			return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value).Replace("%", "\\u0025"));
		}
		/// <summary>
		/// Handles the event raised when the page loads for the process workflow show form transitions input/output.
		/// </summary>
		/// <param name="pageController">The controller object associated to the page.</param>
		public static void ShowFormTransition(PageController pageController)
		{
			// Target activity of the add or delete; -1 means the transition leads to the end of
			// the process rather than to an activity.
			int intActivityNextID = 0;
            string strActivityNextType;
			bool blnIsAlteredItem = false;
			DataSet dsTransitions = null, dsActivities = null;
			KeyedList orderBy;

			// Missing integer parameters fall back to -1; the three request flags are true only
			// for the exact value "Y".
			int intProcessID = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			string strActivityType = pageController.GetHttpParameter("ID_ACTIVITY_TYPE", String.Empty);
			int intActivityID = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			int intTransitionID = pageController.GetInt32HttpParameter("ID_TRANSITION", -1);
			string strExecutionType = pageController.GetHttpParameter("ID_EXEC_TYPE", String.Empty);
			bool blnDeleteTransition = (pageController.GetHttpParameter("DELETE_REQUEST", "N") == "Y");
			bool blnAddTransition = (pageController.GetHttpParameter("ADDNEW_REQUEST", "N") == "Y");
			bool blnClose = (pageController.GetHttpParameter("CLOSE", "N") == "Y");
			
			// deleteItem fills ID_ACTIVITY_TO_DEL with the row's ID_ACTIVITY_TO, which is -1 for a
			// transition to the end.
			if (blnDeleteTransition)
				intActivityNextID = pageController.GetInt32HttpParameter("ID_ACTIVITY_TO_DEL", -1);

			if (blnAddTransition)
			{
				// "END" maps to -1, meaning a transition to the end of the process. Any other
				// value that yields the -1 default, such as the empty placeholder option, cancels
				// the add.
				if (pageController.GetHttpParameter("NEW_VALUE") == "END")
					intActivityNextID = -1;
				else
				{
					intActivityNextID = pageController.GetInt32HttpParameter("NEW_VALUE", -1);
					if (intActivityNextID == -1)
						blnAddTransition = false;
				}
			}
			
			// This single manager serves every read and write below, using the page's provider
			// name and connection string.
			ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			FilterCriteriaCollection filters = new FilterCriteriaCollection();
			filters.Add(new FilterCriteria("ID_PROCESS", intProcessID));
			filters.Add(new FilterCriteria("ID_ACTIVITY", intActivityID));
			// The read-only flag is read before any add or delete runs. An add request on a
			// read-only process is dropped, and the flag also decides whether the add and
			// delete controls are rendered.
			bool blnIsReadOnly = manager.IsProcessReadOnly(intProcessID);
			// Dropping the add here stops a read-only process from being changed even if
			// ADDNEW_REQUEST=Y is posted; the same flag later hides the add selector and delete
			// icons.
			if (blnIsReadOnly)
				blnAddTransition = false;
			// The source activity name is read once and reused in the script notifications and in
			// every condition link.
			string strActivityFromName = manager.GetActivityName(intProcessID, intActivityID);

			if (blnDeleteTransition || blnAddTransition)
			{
				// Add and delete both address the transition by process and ID_TRANSITION. addItem
				// does not set ID_TRANSITION, so during an add it reads as -1 and the query below
				// only provides the WFPROCESS_TRANSITION table to hold the new row.
				filters = new FilterCriteriaCollection();
				filters.Add(new FilterCriteria("ID_PROCESS", intProcessID));
				filters.Add(new FilterCriteria("ID_TRANSITION", intTransitionID));

				if (blnDeleteTransition)
				{
                    // The manager decides whether deletion is allowed. When it is refused, an
                    // error is written and the method returns before the page header and script
                    // are written.
                    if (manager.IsProcessTransitionDeletionAllowed(filters))
                    {
                        manager.DeleteProcessTransition(filters, pageController.CurrentUserIdentity);
                    }
                    else
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                        return;
                    }
				}
				else
				{
					dsTransitions = manager.GetProcessTransitions(null, null, filters);

					// The new row is built in the table returned by the query, so it has that
					// table's columns.
					DataRow dr = dsTransitions.Tables["WFPROCESS_TRANSITION"].NewRow();
					dr["ID_PROCESS"] = intProcessID;
					// The identifier comes from the manager and is kept in intTransitionID so the
					// script below can pass it to the canvas.
					intTransitionID = manager.GetNewProcessTransitionIdentifier(intProcessID);
					dr["ID_TRANSITION"] = intTransitionID;
					dr["ID_PROCESS_FROM"] = intProcessID;
					dr["ID_ACTIVITY_FROM"] = intActivityID;
					// A transition to the end stores NULL for both target columns; otherwise the
					// target is an activity of the same process.
					if (intActivityNextID == -1)
					{
						dr["ID_PROCESS_TO"] = DBNull.Value;
						dr["ID_ACTIVITY_TO"] = DBNull.Value;
					}
					else
					{
						dr["ID_PROCESS_TO"] = intProcessID;
						dr["ID_ACTIVITY_TO"] = intActivityNextID;
					}
					dsTransitions.Tables["WFPROCESS_TRANSITION"].Rows.Add(dr);
					// Persists the added row together with the current user's identity.
					manager.UpdateProcessTransition(dsTransitions, pageController.CurrentUserIdentity);
				}
			}

            //***************************************************************
            // AFFICHAGE DE LA PAGE 
            //***************************************************************
			pageController.BuildHtmlHeader( pageController.GetLabel( "ProcessWorkflowFormEditHeaderExtraTitle" ), false, false, true, "HTML 5", false, true, true );
			// The version query string on dialog.js changes with pageController.Version.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write( "<link href=\"" + pageController.CssCommonFolderPath + "smoothness/1.13.2/jquery-ui.min.css\" rel=\"stylesheet\"  type=\"text/css\" />" );

			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			// When the parent hosts the $WFD_ACTIVITY dialog, the script sets its title and
			// replaces its close handler. On close, the handler submits FORM_REFRESH in the list
			// document if $WFD_DATA_CHANGED is set, then empties the dialog.
			pageController.Write("  if(typeof(window.parent.$WFD_ACTIVITY) != 'undefined') ");
			pageController.Write("  {");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle") + "\");");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
			pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ close : function(){ ");
			pageController.Write("                                          if(window.parent.$WFD_DATA_CHANGED && window.parent.$WFD_SHOW_LIST_DOC != null) { ");
			pageController.Write("                                              window.parent.$WFD_SHOW_LIST_DOC.getElementById('FORM_REFRESH').submit(); ");
			pageController.Write("                                          }");
			pageController.Write("                                          $(this).empty();");
			pageController.Write("                                      } });");
			pageController.Write("  }");
			pageController.Write("  var win_wfd = null;");
			// Registers this window with the parent as $WFD_SHOW_TRANSITION_DOC.
			pageController.Write("  window.parent.$WFD_SHOW_TRANSITION_DOC = window;");
			pageController.Write("  if(window.parent != undefined){ win_wfd =  window.parent.$WFD; }");
			// While the dialog is open, the designer is sent userCanDoOperation('false');
			// updateWfCanvasFlash and the add branch below send 'true'.
			pageController.Write("  if (win_wfd != null) {");
			pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
			pageController.Write("      win_wfd.userCanDoOperation('false');");
			pageController.Write("    }");
			pageController.Write("  }");

			// An add posted with CLOSE=Y closes the parent dialog as soon as the script runs.
			if (blnAddTransition && blnClose)
				pageController.Write("  if (window.parent.$WFD_ACTIVITY != null) { window.parent.$WFD_ACTIVITY.dialog('close'); } ");
					
            if (blnDeleteTransition || blnAddTransition)
			{
                pageController.Write("\tif (typeof(win_wfd)!='undefined' && win_wfd != null) {");
                pageController.Write("\t\tif (typeof(win_wfd.addNewTransitionFromDalviVio)== 'undefined') {");
                pageController.Write("\t\t}");
                pageController.Write("\t}");
				if(blnAddTransition)
				{
					// After an add, parent.WFCANVASFLASH receives the new transition identifier
					// and is allowed to operate again.
					pageController.Write("\tif (parent!=null) {");
					pageController.Write("\t\tif (parent.WFCANVASFLASH!=null) {");
					pageController.Write("\t\t\tif (parent.WFCANVASFLASH.addNewTransition!=null) {");
                    pageController.Write("\t\t\t\tparent.WFCANVASFLASH.addNewTransition(" + intTransitionID.ToString() + ")");
					pageController.Write("              parent.WFCANVASFLASH.userCanDoOperation('true');");
                    pageController.Write("\t\t\t}");
					pageController.Write("\t\t}");
					pageController.Write("\t}");
                }
                // For the designer, the target is the activity name or "_END" when the target is
                // the end. Example: on delete of an end transition, ID_ACTIVITY_TO_DEL is -1,
                // which gives "_END".
                strActivityNextType = intActivityNextID != -1 ? manager.GetActivityName(intProcessID, intActivityNextID) : "_END";
                pageController.Write("\tif (win_wfd != null) {");
				if(blnDeleteTransition)
				{
                    pageController.Write("if (typeof(win_wfd.removeTransitionFromDalviVio) != 'undefined') {");
                    filters = new FilterCriteriaCollection();
                    filters.Add(new FilterCriteria("ID_PROCESS", intProcessID));
                    filters.Add(new FilterCriteria("ID_ACTIVITY_FROM", intActivityID));
					filters.Add(intActivityNextID != -1 ? new FilterCriteria("ID_ACTIVITY_TO", intActivityNextID) : new FilterCriteria("ID_ACTIVITY_TO", intActivityNextID, ComparisonOperators.IsNull));
                    // Names are passed through JavaScriptStringEncode because they sit between
                    // single quotes inside a script block.
                    pageController.Write("\twin_wfd.removeTransitionFromDalviVio(" + intTransitionID.ToString() + ",'" + HttpUtility.JavaScriptStringEncode(strActivityFromName) + "','" + HttpUtility.JavaScriptStringEncode(strActivityNextType) + "')");
                    pageController.Write("}");
				}
				else
				{
					pageController.Write("\t\tif (typeof(win_wfd.addNewTransitionFromDalviVio) != 'undefined') {");
                    pageController.Write("\t\t    win_wfd.addNewTransitionFromDalviVio('" + intTransitionID.ToString() + "','" + HttpUtility.JavaScriptStringEncode(strActivityFromName) + "','" + HttpUtility.JavaScriptStringEncode(strActivityNextType) + "');");
					pageController.Write("\t\t}");
                }
				pageController.Write("\t} ");
                // Setting this flag makes the dialog's close handler refresh the list document.
                pageController.Write("  window.parent.$WFD_DATA_CHANGED = true;");
			}
			
			// verif always returns true, so FORM_SAVE submits whenever it is sent.
			pageController.Write("function verif() {");
			pageController.Write("    return true;");
			pageController.Write("}");
			pageController.Write("function updateWfCanvasFlash () {");
			pageController.Write("  if (win_wfd != null) {");
			pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorVisible) != 'undefined') {");
			pageController.Write("      win_wfd.userCanDoOperation('true'); ");
			pageController.Write("    }");
			pageController.Write("  }");
			pageController.Write("}");
			// After the user confirms, deleteItem fills the FORM_SAVE delete fields and posts,
			// which reaches the delete branch above on the next request. The labels pass through
			// StringsHelper.FormatUnicodeStringToHexa before being placed in double-quoted
			// literals.
			pageController.Write("function deleteItem(strTO,strFROM,lngID) {");
            pageController.Write("  $.confirm(");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessWorkflowFormTransitionDeleteItemConfirm" ) ) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessWorkflowDesignTitleDialogConfirmDeletion" ) ) + "\", ");
            pageController.Write("      function(){ ");
            pageController.Write("\t\t    document.getElementById('FORM_SAVE').ID_ACTIVITY_TO_DEL.value=strTO;");
            pageController.Write("\t\t    document.getElementById('FORM_SAVE').ID_ACTIVITY_FROM_DEL.value=strFROM;");
            pageController.Write("\t\t    document.getElementById('FORM_SAVE').ID_TRANSITION.value=lngID;");
            pageController.Write("    \t    document.getElementById('FORM_SAVE').DELETE_REQUEST.value='Y';");
            pageController.Write("    \t    document.getElementById('FORM_SAVE').submit();");
            pageController.Write("\t    }, ");
            pageController.Write("      function(){ }");
            pageController.Write("  );");
			pageController.Write("}");

			// editCond opens the WinCond dialog and submits FORM_POPUP into it with QUERY
			// PROCESS_WORKFLOW_FORM_CONDITION. It sends the transition id, both captions, and a
			// Y/N flag that tells whether a condition already exists.
			pageController.Write("function editCond(id, strActivityFrom, stractivityTo,strTypeEdit) {");
			pageController.Write("\topenDialog(null, 'WinCond',"+WinCondWidth+","+WinCondHeight+", window.parent.$WFD_CONDITION);");
			pageController.Write("  document.getElementById('FORM_POPUP').target='WinCond';");
			pageController.Write("  document.getElementById('FORM_POPUP').QUERY.value='PROCESS_WORKFLOW_FORM_CONDITION';");
			pageController.Write("  document.getElementById('FORM_POPUP').ID_TRANSITION.value=id;");
			pageController.Write("\tdocument.getElementById('FORM_POPUP').ACTION_FROM_CAPTION.value=strActivityFrom;");
			pageController.Write("\tdocument.getElementById('FORM_POPUP').ACTION_TO_CAPTION.value=stractivityTo;");
			pageController.Write("\tdocument.getElementById('FORM_POPUP').UPDATE_CANVASFLASH.value=strTypeEdit;");
			pageController.Write("  document.getElementById('FORM_POPUP').submit();");
			pageController.Write("}");

			// fixText stores the text it receives in FORM_SAVE's CONDITION field.
			pageController.Write("function fixText(ret) {");
			pageController.Write("\tdocument.getElementById('FORM_SAVE').CONDITION.value=ret;");
			pageController.Write("}");

			// The NEW_VALUE select lives inside FORM_SAVE, so the chosen target is posted along
			// with ADDNEW_REQUEST.
			pageController.Write("function addItem() {");
			pageController.Write("    document.getElementById('FORM_SAVE').ADDNEW_REQUEST.value='Y';");
			pageController.Write("    document.getElementById('FORM_SAVE').submit();");
			pageController.Write("}");

			pageController.Write("function refreshPage() {");
			pageController.Write("    document.getElementById('FORM_REFRESH').submit();");
			pageController.Write("}");
			
			pageController.Write("</script>");
			pageController.Write("</head>");

			ProcessWorkflowPages.ShowFormHeader(pageController, "TRANSITIONS");

			// FORM_POPUP carries only the process and activity context plus the fields editCond
			// fills; VIEW is passed through unchanged.
			pageController.Write("<form style=\"margin:0px\"method=\"POST\" id=\"FORM_POPUP\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", String.Empty);
			pageController.RegisterHiddenField("ID_PROCESS", intProcessID);
			pageController.RegisterHiddenField("ID_ACTIVITY", intActivityID);
			pageController.RegisterHiddenField("ID_TRANSITION", String.Empty);
			pageController.RegisterHiddenField("ACTION_FROM_CAPTION", String.Empty);
			pageController.RegisterHiddenField("ACTION_TO_CAPTION", String.Empty);
			pageController.RegisterHiddenField("UPDATE_CANVASFLASH", String.Empty);
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", String.Empty));
			pageController.Write("</form>");

			// FORM_SAVE posts back to this page with QUERY PROCESS_WORKFLOW_FORM_TRANSITION. It
			// wraps the selector, the table and the footer, and is closed at the end of the
			// method.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return verif();\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_TRANSITION");
	
			pageController.Write("<script type=\"text/javascript\">");
            // When a canvas is present but does not expose addNewTransitionFromDalviVio, the
            // save is sent to the XPDL_SAVETRANSITION query in place of this page. The script runs
            // right after QUERY is registered, so that field already exists.
            pageController.Write("\tif (win_wfd !=null && typeof(win_wfd)!='undefined' && typeof(win_wfd.addNewTransitionFromDalviVio)=='undefined') {");
            pageController.Write("\t\tdocument.getElementById('FORM_SAVE').QUERY.value='XPDL_SAVETRANSITION';");
			pageController.Write("\t}");
			pageController.Write("</script>");

			// These hidden fields start empty and are filled by deleteItem, addItem and fixText.
			// ACTIVITY_ICON_SIZE and WINDOW_OPENER are carried over from the current request.
			pageController.RegisterHiddenField("ID_PROCESS", intProcessID);
			pageController.RegisterHiddenField("ID_ACTIVITY", intActivityID);
			pageController.RegisterHiddenField("ID_TRANSITION", String.Empty);
			pageController.RegisterHiddenField("DELETE_REQUEST", String.Empty);
			pageController.RegisterHiddenField("ADDNEW_REQUEST", String.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY_FROM_DEL", String.Empty);
			pageController.RegisterHiddenField("ID_ACTIVITY_TO_DEL", String.Empty);
			pageController.RegisterHiddenField("CLOSE", String.Empty);
			pageController.RegisterHiddenField("CONDITION", String.Empty);
			pageController.RegisterHiddenField("ACTIVITY_ICON_SIZE", pageController.GetHttpParameter("ACTIVITY_ICON_SIZE", String.Empty));
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", String.Empty));

			pageController.Write("<div class=\"DivContentBodyWrapper\">");
			pageController.Write("<div class=\"DivContentBody EditActionBody\">");

			// The add selector appears only for a process that is not read-only, matching the add
			// request being dropped above.
			if (!blnIsReadOnly)
			{
				pageController.Write("<table id=\"TransitionsContentBody\" class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\" align=\"center\" style=\"padding-top:8px;padding-bottom:17px;\">");
				// The Add button is enabled only when an option after the placeholder is selected,
				// so the empty value cannot be sent by the button.
				pageController.Write("<select class=\"Select\" name=\"NEW_VALUE\" style=\"width:250px;\" onchange=\"javascript:if(this.selectedIndex<1){document.getElementById('FORM_SAVE').ADDTRANSITION.disabled=true;}else{document.getElementById('FORM_SAVE').ADDTRANSITION.disabled=false;}\">");
				pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormTransitionsActionToAdd") + "</option>");
				// Every activity of the process, including the source activity, becomes an option,
				// sorted by name, with ID_ACTIVITY as value and NAME as text.
				orderBy = new KeyedList();
				orderBy.Add("NAME", "ASC");
				filters = new FilterCriteriaCollection();
				filters.Add(new FilterCriteria("ID_PROCESS", intProcessID));
                try
                {
                    dsActivities = manager.GetProcessWorkflow(0, 0, new String[] { "ID_ACTIVITY", "NAME" }, orderBy, filters, false);
                    pageController.BuildSelectOptions(dsActivities.Tables["WFACTIVITY"], "ID_ACTIVITY", "NAME", null);
                    dsActivities.Dispose();
                }
                catch (Exception e)
                {
                    // On failure, an error is written and the method returns without writing the
                    // rest of the page.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    if (dsActivities != null)
                        dsActivities.Dispose();
                    return;
                }

                // The "END" option comes last, and its value is the one recognised when an add is
                // read.
                pageController.Write("<option value=\"END\">" + pageController.GetLabel("ProcessWorkflowFormTransitionsEnd") + "</option>");
				pageController.Write("</select>");
				pageController.Write("<span style=\"padding-left:3px;\" /><input type=\"button\" class=\"Button InlineButton\" name=\"ADDTRANSITION\" disabled  value=\"" + pageController.GetLabel("ProcessWorkflowFormTransitionsButtonAdd") + "\" onClick=\"addItem();\"></input>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}

			pageController.Write("<table class=\"ListBody\" width=\"597px\" style=\"margin-bottom:25px;\" cellspacing=\"0\" cellpadding=\"0\">");
			pageController.Write("<tr class=\"CellHeaderText\">");
			pageController.ShowListCellHeader("NEXTACTION", pageController.GetLabel( "ProcessWorkflowFormTransitionsNextAction" ), "381", "CheckBox" );
			pageController.ShowListCellHeader("CONDITION", pageController.GetLabel( "ProcessWorkflowFormTransitionsConditionException" ), "199", "CellHeader" );
			pageController.Write("<td class=\"CellHeader\" width=\"16px\">&nbsp;</td>");
			pageController.Write("</tr>");

			// Lists this activity's outgoing transitions, ordered by target activity id.
			orderBy = new KeyedList();
			orderBy.Add("ID_ACTIVITY_TO", "ASC");
			filters = new FilterCriteriaCollection();
			filters.Add(new FilterCriteria("ID_PROCESS", intProcessID));
			filters.Add(new FilterCriteria("ID_ACTIVITY_FROM", intActivityID));
			try
			{
				dsTransitions = manager.GetProcessTransitions(new String[] {"ACTIVITY_NAME_TO", "ID_ACTIVITY_TO", "ID_TRANSITION", "ID_CONDITION_TYPE", "CONDITION"}, orderBy, filters);
				// With no transitions, a single row spanning all three columns shows the "not
				// defined" label.
				if (dsTransitions.Tables["WFPROCESS_TRANSITION"].Rows.Count == 0)
				{
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"CellText\" colspan=\"3\">");
					pageController.Write("<span class=\"Label\">" + pageController.GetLabel( "ProcessWorkflowFormTransitionNotDefined" ) + "</span>");
					pageController.Write("</td>");
					pageController.Write("</tr>");
				}
				else
				{
					// One filter object is reused; its value is set per row to ask whether that
					// transition may be deleted.
					filters = new FilterCriteriaCollection();
					filters.Add(new FilterCriteria("ID_TRANSITION"));
					foreach (DataRow dr in dsTransitions.Tables["WFPROCESS_TRANSITION"].Rows)
					{
						strActivityNextType = DataAccess.GetStringFieldValue(dr, "ACTIVITY_NAME_TO");
						string strConditionText = DataAccess.GetStringFieldValue(dr, "CONDITION");
						string strConditionType = DataAccess.GetStringFieldValue(dr, "ID_CONDITION_TYPE");
						// Missing values default to -1. A transition to the end has a NULL
						// ID_ACTIVITY_TO and so gets -1, which deleteItem posts back.
						intTransitionID = DataAccess.GetInt32FieldValue(dr, "ID_TRANSITION", -1);
						intActivityNextID = DataAccess.GetInt32FieldValue(dr, "ID_ACTIVITY_TO", -1);

						// Row and AltRow alternate because the flag is flipped at the end of each
						// row.
						pageController.Write("<tr class=\"" + (!blnIsAlteredItem ? "Row" : "AltRow") + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
						pageController.Write("<td class=\"CellText\">");
						// An empty target name means the end, so the End label is shown instead.
						pageController.Write("<span class=\"Label\">" + (!String.IsNullOrEmpty(strActivityNextType) ? pageController.Server.HtmlEncode(strActivityNextType) : pageController.GetLabel("ProcessWorkflowFormTransitionsEnd")) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"Cell\" >");
						// In read-only mode the link gets DisabledLink and no href; otherwise it
						// calls editCond with names encoded by EncodeJsLinkArgument. The flag is
						// "Y" when ID_CONDITION_TYPE is not null, and the tooltip then shows the
						// HTML-encoded condition text.
						pageController.Write("<a class=\"" + (blnIsReadOnly ? "DisabledLink" : "StaticLink\" href=\"javascript:editCond('" + intTransitionID.ToString() + "','" + EncodeJsLinkArgument(strActivityFromName) + "','" + EncodeJsLinkArgument(strActivityNextType) + "','" + (strConditionType != null ? "Y" : "N") + "');") + "\" title=\"" + (strConditionType == null ? pageController.GetLabel("TooltipAddConditionException") : pageController.Server.HtmlEncode(strConditionText)) + "\">");
						// The label key is ProcessWorkflowFormLabelAdd or
						// ProcessWorkflowFormLabelModify, depending on whether a condition type
						// exists.
						pageController.Write(pageController.GetLabel("ProcessWorkflowFormLabel" + (strConditionType == null ? "Add" : "Modify")));
						pageController.Write("</a>");
						pageController.Write("<td class=\"Cell\">");
						if (!blnIsReadOnly)
						{
							filters["ID_TRANSITION"].Value = intTransitionID;
							// The delete icon is written only when the manager allows deleting
							// this transition. Its arguments follow deleteItem's order: target,
							// source, transition id.
							if (manager.IsProcessTransitionDeletionAllowed(filters))
								pageController.Write("<a class=\"CellEmpty\" title=\"" + pageController.GetLabel("ProcessWorkflowFormToolTipDelete") + "\" href=\"javascript:deleteItem('" + intActivityNextID.ToString() + "','" + intActivityID.ToString() + "','" + intTransitionID.ToString() + "');\"><img class=\"Icon DeleteIcon\" title='"+pageController.GetLabel("TooltipDeleteTransitionTo")  + (!String.IsNullOrEmpty(strActivityNextType) ? pageController.Server.HtmlEncode(strActivityNextType) : pageController.GetLabel("ProcessWorkflowFormTransitionsEnd")) + "' align=\"absmiddle\" src=\"" + pageController.ImagesFolderPath + "delete.svg\" border=\"0\"></a>");
						}
						pageController.Write("</td>");
						pageController.Write("</tr>");
						blnIsAlteredItem = !blnIsAlteredItem;
					}
				}
				dsTransitions.Dispose();
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
				if (dsTransitions != null)
					dsTransitions.Dispose();
				return;
			}
			pageController.Write("</table>");

			pageController.Write("</div>");
			pageController.Write("</div>");

			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
			// Close closes the parent dialog, which runs the close handler set earlier; the Save
			// and Save & Close buttons are always disabled.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonClose") + "\" onclick=\" window.parent.$WFD_ACTIVITY.dialog('close'); \"></input>", false);
			pageController.Write("<input disabled class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSave") + "\"></input>", false);
			pageController.Write("<input disabled class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonSaveClose") + "\"></input>", false);
			pageController.Write("</td></tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}
	}
}
