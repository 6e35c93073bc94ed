/*
 * Renders and processes a dialog that edits either the routing condition or exception of one
 * process transition, or the condition of one activity notification, and keeps the parent workflow
 * designer window in step through its JavaScript objects. Each request reads its flags and
 * identifiers from HTTP parameters. It handles a deletion or a save against the database first.
 * Deletion always ends the response, and a save ends it when closing is requested and allowed.
 * Otherwise it reloads the stored values and writes the page: an editor with data and macro
 * pickers in condition mode, or exception-type radio buttons in exception mode. The two HTML forms
 * post back to the same query. The page-level script variables strClickButton, strSaveCondition,
 * strClickButtonSave and refreshCanvas decide what the unload handler reports to the designer.
 */
using System;
using System.Data;

using Selnotec.Workflow.Engine;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;

using Selnotec.Workflow.Processes.Design;

using Selnotec.Web.UI;

using Selnotec.Security;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Page de gestion d'un processus
	/// </summary>
	public partial class ProcessWorkflowPages
	{
		/// <summary>
		/// Handles one request of the condition dialog from start to finish. Every database call
		/// sits in its own try block, and a failure writes the generic error message and returns,
		/// so the page stops wherever the failure happened. The delete branch always returns after
		/// its scripts. The save branch returns only when closing is requested and allowed. Every
		/// other path falls through to the reload and rendering part at the end.
		/// </summary>
		public static void ShowFormCondition(PageController pageController)
		{
			// strMacroData becomes a comma-separated list of single-quoted names that is spliced
			// into a JavaScript array literal, and is built only in condition mode. strCondition
			// first holds the text to save and is later reused for the text preloaded into the
			// editor.
			string strMacroData = null;
			string strCondition = null;
			// True only when a condition save posted non-empty editor text without the Check
			// button and with the otherwise box unchecked. It then gates closing on a valid syntax
			// check, triggers the syntax test on load and suppresses the "syntax correct" alert,
			// so a plain save only reports failures.
			bool blnSyntaxCheck = false;
			string strCurrentCondition;
			string strCurrentConditionLang;
			string strCurrentConditionType;
			string strCurrentExceptionType;
			bool blnCondition;
			bool blnCurrentConditionExist;
			bool blnCurrentOtherwiseExist;
			// Set when the activity linked to the transition has assign type PUSH_AUTO_SYSTEM. It
			// removes the INITIATOR macro group from the macro query, the keyword list and the
			// macro picker.
			bool blnGeneric = false;
			DataSet ds = null;
			DataSet dsProcessActivityAssignType = null;
			DataSet dsSelectActionTo = null;
			DataSet dsSelectActionFrom = null;
			DataRow dr;
			FilterCriteriaCollection flt;
			// Identifiers fall back to -1 when absent. ID_ACTIVITY and NUM_NOTIFY together
			// identify a notification row, and ID_TRANSITION identifies a transition row. The
			// delete script also tests ID_TRANSITION against -1 to know whether a transition was
			// given.
			int intIDProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			int intIDActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			int intNumNotify = pageController.GetInt32HttpParameter("NUM_NOTIFY", -1);
			int intIDTransition = pageController.GetInt32HttpParameter("ID_TRANSITION", -1);
			// The FORM_SAVE form always posts SAVE=Y, and FORM_REFRESH (the tab links) posts no
			// SAVE. That is how a real submission is told apart from a first opening or a tab
			// switch. CLOSE is set by Save and Close, SYNTAX by Check Syntax and DELETE by the
			// confirmed delete.
			bool blnSave = pageController.GetHttpParameter("SAVE", "N") == "Y";
			bool blnClose = pageController.GetHttpParameter("CLOSE", "N") == "Y";
			bool blnSyntax = pageController.GetHttpParameter("SYNTAX", "N") == "Y";
			bool blnUpdate = pageController.GetHttpParameter("UPDATE", "N") == "Y";
			bool blnDelete = pageController.GetHttpParameter("DELETE", "N") == "Y";
			// Passed back by the client as Y or N. It chooses whether the unload handler calls the
			// designer's update functions (Y) or its add functions (otherwise), and the tab links
			// forward it unchanged.
			bool blnUpdateCanvasFlash = pageController.GetHttpParameter("UPDATE_CANVASFLASH", "N") == "Y";
			string strActionFromCaption = pageController.GetHttpParameter("ACTION_FROM_CAPTION", string.Empty);
			string strActionToCaption = pageController.GetHttpParameter("ACTION_TO_CAPTION", string.Empty);
			// Y switches the whole request to notification mode. Rows are then read from the
			// activity notification table by process, activity and NUM_NOTIFY, exceptions and the
			// otherwise option do not exist, and no tab header or canvas unload handler is
			// written.
			bool blnNotifyCondition = pageController.GetHttpParameter("NOTIFY_CONDITION", "N") == "Y";
			string strExceptionType = pageController.GetHttpParameter("ID_EXCEPTION_TYPE", string.Empty);
			string strConditionType = pageController.GetHttpParameter("ID_CONDITION_TYPE", string.Empty);
			// Comes from the hidden input named CONDITION, which beforeSubmit fills with the
			// editor's content just before posting. An empty value means the editor was empty or
			// the form was not a condition form.
			string strCondition_HIDDEN = pageController.GetHttpParameter("CONDITION", string.Empty);
			string strConditionLang = pageController.GetHttpParameter("CONDITION_LANG", string.Empty);
			// Posted by the OTHERWISE checkbox only when it is checked, usually with the browser's
			// value "on". Only its emptiness is tested, and the save code also sets it to "on"
			// itself when the text typed is the otherwise keyword.
			string strOtherwise_HIDDEN = pageController.GetHttpParameter("OTHERWISE", string.Empty);
			string strWindowOpener = pageController.GetHttpParameter("WINDOW_OPENER", string.Empty);
			// Checkboxes post their value only when checked and enabled. The uppercase comparison
			// turns a posted "on" into true, and a missing or disabled box yields false.
			bool cancelUser = pageController.GetHttpParameter("EXCEPTION_CANCEL_USER", string.Empty).ToUpper() == "ON";
			bool cancelSupervisor = pageController.GetHttpParameter("EXCEPTION_CANCEL_SUPERVISOR", string.Empty).ToUpper() == "ON";

			// Normalises the posted language. An empty value is kept as is, VBS and JS pass
			// through, and any other value becomes the administration default. For example "PY"
			// becomes the default language while "" stays empty, which happens when the language
			// radios were disabled because the transition is an otherwise branch.
			if (strConditionLang != string.Empty && strConditionLang != "VBS" && strConditionLang != "JS")
			{
				strConditionLang = pageController.AdministrationDefaultConditionLanguage;
			}

			// One designer manager serves every database read and write in this request. IsSubflow
			// decides whether the PARENT macro group is offered in the keyword list and in the
			// macro picker.
			var processDesign = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			var blnIsSubflow = processDesign.IsSubflow(intIDProcess);

			// Only transitions are linked to an activity assign type, so notification mode skips
			// the lookup and leaves blnGeneric false.
			if (!blnNotifyCondition)
			{
				// établir si l'activité choisie pour la transition est du
				// type push_auto_system
				// si oui, l'accès à la macro <initiator> doit être interdit...
				try
				{
					// When the lookup returns no activity row, blnGeneric keeps its false value
					// and the INITIATOR macros stay available.
					dsProcessActivityAssignType = processDesign.GetProcessActivityAssignType(intIDProcess, intIDTransition);
					if (dsProcessActivityAssignType.Tables[TableName.WfActivity].Rows.Count > 0)
					{
						blnGeneric = DataAccess.GetStringFieldValue(dsProcessActivityAssignType.Tables[TableName.WfActivity].Rows[0], "ID_ASSIGN_TYPE", string.Empty) == "PUSH_AUTO_SYSTEM";
					}
					dsProcessActivityAssignType.Dispose();

				}
				catch (Exception exc)
				{
					// The dataset is disposed on both the success path and the error path, and the
					// request ends without rendering any page body.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					if (dsProcessActivityAssignType != null)
						dsProcessActivityAssignType.Dispose();
					return;
				}
			}

			// First guess of the mode from the requested type. CONDITION, OTHERWISE or nothing
			// select the condition editor, while EXCEPTION or any other value selects the
			// exception form. When no type was requested, the guess is refined later from the
			// stored row.
			if (strConditionType == "CONDITION" || strConditionType == "OTHERWISE" || strConditionType == "")
				blnCondition = true;
			else
				blnCondition = false;


			var macroManager = new MacroDefinitionsManager(pageController.Settings);
			// Loads the macro groups in the current user's language. The list of person groups
			// leaves out INITIATOR when blnGeneric is set, so every later read of
			// dsMacroData["INITIATOR"] is placed under a !blnGeneric test.
			var dsMacroData = macroManager.GetMacroDataSet(((UserIdentity)pageController.CurrentUserIdentity).Language, blnGeneric ? new[] { "USER", "ASSIGNEE", "REQUESTER" } : new[] { "USER", "ASSIGNEE", "REQUESTER", "INITIATOR" });


			// Only the condition header passes the help page key, and the exception header is
			// written with the same options but no help link.
			if (blnCondition)
				pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowConditionTitleEditCondition"), false, false, false, "HTML 5", true, true, true, /*CF extension help page*/"process.workflow.condition");
			else
				pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowConditionTitleEditException"), false, false, false, "HTML 5", true, true, true);

			// Appending the version as a query string makes the script URL change with each
			// version, so browsers fetch the new file.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

			// This first script block declares the globals that the later scripts and the unload
			// handler share. refreshCanvas starts true and is cleared only by the tab links.
			// win_wfd holds the parent designer object.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			if (blnCondition)
				pageController.Write("  window.parent.$WFD_CONDITION.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowConditionTitleEditCondition") + "\");");
			else
				pageController.Write("  window.parent.$WFD_CONDITION.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowConditionTitleEditException") + "\");");

			pageController.Write("  var refreshCanvas = true;");
			pageController.Write("  var win_wfd = null;");

			// Replaces the parent dialog's close option with an empty function before anything
			// else runs. The close and delete scripts do the same again just before calling
			// dialog('close').
			pageController.Write("  if(window.parent.$WFD_CONDITION != null){ window.parent.$WFD_CONDITION.dialog({ close : function(){ }}); } ");

			// Every designer call written later first checks that win_wfd is not null and that the
			// specific function exists with typeof. The page therefore degrades to no call when
			// the parent lacks a given function.
			pageController.Write("  if(window.parent != undefined){ win_wfd =  window.parent.$WFD; }");

			// Asks for confirmation, then posts FORM_SAVE with DELETE=Y. strClickButton is cleared
			// so that the unload caused by the post takes the "nothing saved" branch of
			// updateWfCanvasFlash instead of sending the editor text.
			pageController.Write("function deleteCondition() {");
			pageController.Write("  $.confirm(");
			// The confirmation text uses the condition wording for conditions and for notification
			// conditions, and the exception wording only for transition exceptions. Labels go
			// through StringsHelper.FormatUnicodeStringToHexa before being placed between the
			// double quotes.
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa((blnCondition || blnNotifyCondition) ? pageController.GetLabel("ProcessWorkflowConditionConfirmConditionDeletion") : pageController.GetLabel("ProcessWorkflowConditionConfirmExceptionDeletion")) + "\" , ");
			pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\", ");
			pageController.Write("      function(){ ");
			pageController.Write("          strClickButton=false;");
			pageController.Write("          strSaveCondition='true';");
			pageController.Write("          document.getElementById('FORM_SAVE').DELETE.value='Y';");
			pageController.Write("          document.getElementById('FORM_SAVE').submit();");
			pageController.Write("      }, ");
			pageController.Write("      function(){ } ");
			pageController.Write("  );");
			pageController.Write("}");

			pageController.Write("</script>");

			// While a transition dialog is open the designer is told to block user operations, but
			// only when it exposes wfCanvasFlashCursorInVisible. The delete script, the close
			// script and the unload handler call userCanDoOperation('true') to release it.
			if (!blnNotifyCondition)
			{
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  if (win_wfd != null) {");
				pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorInVisible) != 'undefined') {");
				pageController.Write("      win_wfd.userCanDoOperation('false');");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("</script>");
			}

			// Deletion is handled before saving and always returns after closing the dialog, so a
			// delete request never renders the form and never runs the save branch, even though
			// FORM_SAVE also posts SAVE=Y.
			if (blnDelete)
			{
				// With a WINDOW_OPENER, the designer identifies the transition by its from and to
				// activity captions. Both captions are resolved to activity IDs to learn how many
				// transitions join the same two activities.
				if (!string.IsNullOrEmpty(strWindowOpener))
				{
					// The activity is matched by NAME equal to the caption within the process, and
					// only its IdActivity column is requested.
					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("NAME", strActionFromCaption, ComparisonOperators.Equals));
					string strIDActivityFrom;
					string strIDActivityTo;
					try
					{
						dsSelectActionFrom = processDesign.GetProcessWorkflow(0, 0, new[] { FieldName.IdActivity }, null, flt, false);
						// An empty string when no activity has that caption. A row whose ID is
						// null gives "-1", because -1 is the default passed to GetInt32FieldValue.
						strIDActivityFrom = (dsSelectActionFrom.Tables[TableName.WfActivity].Rows.Count > 0) ? Convert.ToString(DataAccess.GetInt32FieldValue(dsSelectActionFrom.Tables[TableName.WfActivity].Rows[0], FieldName.IdActivity, -1)) : string.Empty;
						dsSelectActionFrom.Dispose();
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						if (dsSelectActionFrom != null)
							dsSelectActionFrom.Dispose();
						return;
					}

					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("NAME", strActionToCaption, ComparisonOperators.Equals));
					try
					{
						dsSelectActionTo = processDesign.GetProcessWorkflow(0, 0, new[] { FieldName.IdActivity }, null, flt, false);
						// An empty to-caption finds no activity and leaves strIDActivityTo empty.
						// The count filter below then treats it as a transition to the end of the
						// process.
						strIDActivityTo = (dsSelectActionTo.Tables[TableName.WfActivity].Rows.Count > 0) ? Convert.ToString(DataAccess.GetInt32FieldValue(dsSelectActionTo.Tables[TableName.WfActivity].Rows[0], FieldName.IdActivity, -1)) : string.Empty;
						dsSelectActionTo.Dispose();
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						if (dsSelectActionTo != null)
							dsSelectActionTo.Dispose();
						return;
					}

					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("ID_ACTIVITY_FROM", strIDActivityFrom, ComparisonOperators.Equals));
					// An empty to-ID is matched with IS NULL instead of an equality. For example,
					// captions "A" and "" count the transitions from A to the process end that
					// have no target activity.
					flt.Add(strIDActivityTo.Length > 0 ? new FilterCriteria("ID_ACTIVITY_TO", strIDActivityTo, ComparisonOperators.Equals) : new FilterCriteria("ID_ACTIVITY_TO", ComparisonOperators.IsNull));

					// The count only decides how the clearing is done. The row actually updated is
					// always the one given by ID_TRANSITION. With exactly one link, CONDITION_LANG
					// is cleared too and the removal script is written only if the row exists.
					// Otherwise the language is kept and the script is always written.
					if (processDesign.CountProcessTransitions(flt) == 1)
					{
						try
						{
							flt = new FilterCriteriaCollection();
							flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
							flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));
							// Clearing CONDITION, the condition type and the exception type
							// returns the transition to the unconditioned state, which also makes
							// blnCurrentConditionExist false on a later load.
							ds = processDesign.GetProcessTransitions(null, null, flt);
							if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
							{
								dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
								dr["CONDITION"] = DBNull.Value;
								dr[FieldName.IdConditionType] = DBNull.Value;
								dr[FieldName.IdExceptionType] = DBNull.Value;
								dr["CONDITION_LANG"] = DBNull.Value;
								processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
								pageController.Write("<script type=\"text/javascript\">");
								pageController.Write("  if (win_wfd != null) {");
								pageController.Write("    if (typeof(win_wfd.removeConditionFromDalvivio) != 'undefined') {");
								// The designer receives the transition ID and both captions. An
								// empty to-caption is sent as "_END", the name the designer is
								// given for the end of the process.
								pageController.Write("	    win_wfd.removeConditionFromDalvivio(" + intIDTransition + ", '" + EncodeJsString(strActionFromCaption) + "','" + EncodeJsString(strActionToCaption == "" ? "_END" : strActionToCaption) + "')");
								pageController.Write("      win_wfd.userCanDoOperation('true');");
								pageController.Write("    }");
								pageController.Write("  }");
								pageController.Write("</script>");
							}
							// This path does not release the designer lock when the removal
							// function is missing, because userCanDoOperation('true') is only
							// written inside the typeof test.
							ds.Dispose();
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}
					else
					{
						try
						{
							flt = new FilterCriteriaCollection();
							flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
							flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));
							ds = processDesign.GetProcessTransitions(null, null, flt);
							if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
							{
								dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
								dr["CONDITION"] = DBNull.Value;
								dr[FieldName.IdConditionType] = DBNull.Value;
								dr[FieldName.IdExceptionType] = DBNull.Value;
								processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
							}
							ds.Dispose();

							pageController.Write("<script type=\"text/javascript\">");
							pageController.Write("  if (win_wfd != null) {");
							pageController.Write("    if (typeof(win_wfd.removeConditionFromDalvivio) != 'undefined') {");
							pageController.Write("      win_wfd.removeConditionFromDalvivio(" + intIDTransition + ", '" + EncodeJsString(strActionFromCaption) + "','" + EncodeJsString(strActionToCaption == "" ? "_END" : strActionToCaption) + "');");
							pageController.Write("      win_wfd.userCanDoOperation('true');");
							pageController.Write("    }");
							pageController.Write("  }");
							pageController.Write("</script>");
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}
					// fin suppression graphe
				}
				else
				{
					// Without a WINDOW_OPENER the row is addressed directly: the transition by
					// ID_TRANSITION in transition mode, or the notification by process, activity
					// and NUM_NOTIFY in notification mode.
					if (!blnNotifyCondition)
					{
						flt = new FilterCriteriaCollection();
						flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));
						try
						{
							ds = processDesign.GetProcessTransitions(null, null, flt);
							if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
							{
								dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
								dr["CONDITION"] = DBNull.Value;
								dr[FieldName.IdConditionType] = DBNull.Value;
								dr[FieldName.IdExceptionType] = DBNull.Value;
								processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
							}
							ds.Dispose();
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}
					else
					{
						// For notifications only CONDITION is cleared, and CONDITION_LANG keeps
						// its stored value. On a later load the kept language is shown unless it
						// is empty.
						flt = new FilterCriteriaCollection();
						flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria(FieldName.IdActivity, intIDActivity, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria("NUM_NOTIFY", intNumNotify, ComparisonOperators.Equals));
						try
						{
							ds = processDesign.GetActivityNotifications(null, null, flt);
							if (ds.Tables[TableName.WfActivityNotify].Rows.Count > 0)
							{
								dr = ds.Tables[TableName.WfActivityNotify].Rows[0];
								dr["CONDITION"] = DBNull.Value;
								processDesign.UpdateActivityNotification(ds, pageController.CurrentUserIdentity);
							}
							ds.Dispose();
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}

					// The designer removal call is written only when a transition ID was given
					// (not the -1 fallback). The transition documentation page is refreshed
					// whenever the designer object exists, in both modes.
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("if (win_wfd != null) {");
					pageController.Write("    if (typeof(win_wfd.removeConditionFromDalvivio) != 'undefined') {");
					if (intIDTransition != -1)
						pageController.Write("      win_wfd.removeConditionFromDalvivio(" + intIDTransition + ", '" + EncodeJsString(strActionFromCaption) + "','" + EncodeJsString(strActionToCaption == "" ? "_END" : strActionToCaption) + "');");
					pageController.Write("    }");
					pageController.Write("	  window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage();");
					pageController.Write("}");
					pageController.Write("</script>");
				}

				// Clears the close callback, then closes the parent dialog. The return ends the
				// response, so the remaining HTML, including the body and its unload handler, is
				// never written for a delete.
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  if(window.parent.$WFD_CONDITION != null){ window.parent.$WFD_CONDITION.dialog({ close : function(){ }});  window.parent.$WFD_CONDITION.dialog('close'); }");
				pageController.Write("</script>");

				return;
			}

			// Save writes the posted values into the stored row. It then either closes the dialog
			// and returns, or falls through so that the page re-renders with the saved state, the
			// syntax result and the same mode.
			if (blnSave)
			{
				// CONDITION and OTHERWISE both come from the condition editor. Any other type,
				// such as EXCEPTION or DEFAULTEXCEPTION, goes to the exception branch further
				// down.
				if (strConditionType == "CONDITION" || strConditionType == "OTHERWISE")
				{
					// Typing the otherwise keyword alone in the editor, in any letter case, is
					// turned into an otherwise branch. For example "<otherwise>" uppercases to
					// "<OTHERWISE>", so the type becomes OTHERWISE, the checkbox flag becomes "on"
					// and the text is cleared.
					if (strConditionType == "CONDITION" && strCondition_HIDDEN.ToUpper() == "<OTHERWISE>")
					{
						strConditionType = "OTHERWISE";
						strOtherwise_HIDDEN = "on";
						strCondition_HIDDEN = string.Empty;
					}

					// An empty editor leaves strCondition empty, which clears the stored condition
					// below. blnSyntaxCheck is set only for a plain Save or Save and Close,
					// because the Check button posts SYNTAX=Y and an otherwise branch has nothing
					// to check.
					if (!string.IsNullOrEmpty(strCondition_HIDDEN))
					{
						strCondition = strCondition_HIDDEN;
						blnSyntaxCheck = !blnSyntax && string.IsNullOrEmpty(strOtherwise_HIDDEN);
					}
					else
						strCondition = string.Empty;

					// Notification rows store only the text and its language. An empty text nulls
					// both columns, so the notification becomes unconditioned.
					if (blnNotifyCondition)
					{
						flt = new FilterCriteriaCollection();
						flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria(FieldName.IdActivity, intIDActivity, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria("NUM_NOTIFY", intNumNotify, ComparisonOperators.Equals));
						try
						{
							ds = processDesign.GetActivityNotifications(null, null, flt);
							if (ds.Tables[TableName.WfActivityNotify].Rows.Count > 0)
							{
								dr = ds.Tables[TableName.WfActivityNotify].Rows[0];
								if (!string.IsNullOrEmpty(strCondition))
								{
									dr["CONDITION"] = strCondition;
                                    dr["CONDITION_LANG"] = strConditionLang;
                                }
								else
								{
									dr["CONDITION"] = DBNull.Value;
									dr["CONDITION_LANG"] = DBNull.Value;
								}
								processDesign.UpdateActivityNotification(ds, pageController.CurrentUserIdentity);
							}
							ds.Dispose();
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							if (ds != null)
								ds.Dispose();
							return;
						}
					}
					else
					{
						flt = new FilterCriteriaCollection();
						flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
						flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));

						// A checked otherwise box wins over any editor text. The row becomes type
						// OTHERWISE with no text, no language and no exception type.
						if (!string.IsNullOrEmpty(strOtherwise_HIDDEN))
						{
							try
							{
								ds = processDesign.GetProcessTransitions(null, null, flt);
								if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
								{
									dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
									dr["CONDITION"] = DBNull.Value;
									dr[FieldName.IdConditionType] = "OTHERWISE";
									dr[FieldName.IdExceptionType] = DBNull.Value;
									dr["CONDITION_LANG"] = DBNull.Value;
									processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
								}
								ds.Dispose();
							}
							catch (Exception exc)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
								if (ds != null)
									ds.Dispose();
								return;
							}
						}
						else
						{
							// A non-empty text stores type CONDITION with the posted language. An
							// empty text nulls the type as well, so saving an empty editor removes
							// the condition entirely. The exception type is cleared in both cases.
							try
							{
								ds = processDesign.GetProcessTransitions(null, null, flt);
								if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
								{
									dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
									if (!string.IsNullOrEmpty(strCondition))
									{
										dr["CONDITION"] = strCondition;
										dr[FieldName.IdConditionType] = "CONDITION";
										dr["CONDITION_LANG"] = strConditionLang;
									}
									else
									{
										dr["CONDITION"] = DBNull.Value;
										dr[FieldName.IdConditionType] = DBNull.Value;
										dr["CONDITION_LANG"] = DBNull.Value;
									}
									dr[FieldName.IdExceptionType] = DBNull.Value;
									processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
								}
								ds.Dispose();
							}
							catch (Exception exc)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
								if (ds != null)
									ds.Dispose();
								return;
							}
						}
					}
				}
				else
				{
					// Exception branch. The stored type comes from the selected radio, and for
					// CANCEL the CONDITION column holds a marker that records which cancel
					// checkboxes were ticked.
					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));

					try
					{
						ds = processDesign.GetProcessTransitions(null, null, flt);
						if (ds.Tables[TableName.WfProcessTransition].Rows.Count > 0)
						{
							dr = ds.Tables[TableName.WfProcessTransition].Rows[0];
							// The marker mapping is as follows. Both boxes ticked store null.
							// Neither ticked stores the SYSTEM marker. Only users stores the USER
							// marker, and only supervisors stores the SUPERVISOR marker. The
							// rendering code reads the same markers back to tick the boxes. Any
							// non-CANCEL exception nulls CONDITION.
							if (strExceptionType == "CANCEL")
							{
								if (cancelUser && cancelSupervisor)
								{
									dr["CONDITION"] = DBNull.Value;
								}
								else if (!cancelUser && !cancelSupervisor)
								{
									dr["CONDITION"] = "<WF_EXCEPTION_CANCEL_SYSTEM>";
								}
								else if (cancelUser)
								{
									dr["CONDITION"] = "<WF_EXCEPTION_CANCEL_USER>";
								}
								else if (cancelSupervisor)
								{
									dr["CONDITION"] = "<WF_EXCEPTION_CANCEL_SUPERVISOR>";
								}
							}
							else
							{
								dr["CONDITION"] = DBNull.Value;
							}
							// The default radio posts an empty value, which is stored as type
							// DEFAULTEXCEPTION with a null exception type. Any named value is
							// stored as type EXCEPTION plus that exception type. For example a
							// posted "TIMEOUT" is stored as EXCEPTION with TIMEOUT.
							if (!string.IsNullOrEmpty(strExceptionType))
							{
								dr[FieldName.IdConditionType] = "EXCEPTION";
								dr[FieldName.IdExceptionType] = strExceptionType;
							}
							else
							{
								dr[FieldName.IdConditionType] = "DEFAULTEXCEPTION";
								dr[FieldName.IdExceptionType] = DBNull.Value;
							}
							// Exceptions have no script language, so the column is always nulled
							// here.
							dr["CONDITION_LANG"] = DBNull.Value;
							processDesign.UpdateProcessCondition(ds, pageController.CurrentUserIdentity);
						}
						ds.Dispose();
					}
					catch (Exception exc)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
						if (ds != null)
							ds.Dispose();
						return;
					}
				}

				// After a successful save, transition mode refreshes the transition documentation
				// page only when the designer lacks addNewCondition, and notification mode always
				// refreshes the notification documentation page.
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  if (win_wfd != null) {");
				if (!blnNotifyCondition) {
					pageController.Write("      if (typeof(win_wfd.addNewCondition) == 'undefined') {");
					pageController.Write("	        window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage();");
					pageController.Write("      }");
				} else{
					pageController.Write("	      window.parent.$WFD_SHOW_NOTIFY_DOC.refreshPage();");
				}
				pageController.Write("  }");
				pageController.Write("  strClickButton=true;");
				pageController.Write("  strSaveCondition='true';");
				pageController.Write("</script>");

				// With Save and Close, exceptions and otherwise branches close at once. A plain
				// condition closes only when blnSyntaxCheck is set and the stored condition passes
				// the design-time check. For example, saving an empty condition or an invalid one
				// keeps the dialog open and re-renders it, and the invalid one shows the failure
				// alert on load.
				if (blnClose)
				{
					bool bClose;

					if (strConditionType != "CONDITION" || !string.IsNullOrEmpty(strOtherwise_HIDDEN))
						bClose = true;
					else
					{
						try
						{
							string strConditionResult;

							// verif condition si pas condition ouverture on cloture.
							if (blnNotifyCondition)
							{
								var notificationsManager = new NotificationsManager(pageController.Settings, pageController.CurrentUserIdentity, null);
								strConditionResult = notificationsManager.GetActivityNotificationCondition(intIDProcess, intIDActivity, intNumNotify, out var lang);

								var scriptEngine = new ScriptingEngine(lang);

								bClose = blnSyntaxCheck && scriptEngine.IsDesignTimeConditionSyntaxValid(strConditionResult);
							}
							else
							{
								strConditionResult = processDesign.GetProcessTransitionCondition(intIDProcess, intIDTransition, out var lang);
								var scriptEngine = new ScriptingEngine(lang);

								bClose = blnSyntaxCheck && scriptEngine.IsDesignTimeConditionSyntaxValid(strConditionResult);
							}
						}
						catch (Exception exc)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
							return;
						}
					}

					// Before closing, the designer lock is released through parent.WFCANVASFLASH
					// when it exists and through win_wfd when it exposes
					// wfCanvasFlashCursorInVisible. The return skips rendering, so no unload
					// handler is attached.
					if (bClose)
					{
						pageController.Write("<script type=\"text/javascript\">");
						if (!blnNotifyCondition)
						{
							pageController.Write("  if (parent != null) {");
							pageController.Write("    if (typeof(parent.WFCANVASFLASH)!='undefined') {");
							pageController.Write("      parent.WFCANVASFLASH.userCanDoOperation('true');");
							pageController.Write("    }");
							pageController.Write("  }");

							pageController.Write("  if (win_wfd != null) {");
							pageController.Write("    if (typeof(win_wfd.wfCanvasFlashCursorInVisible) != 'undefined') {");
							pageController.Write("      win_wfd.userCanDoOperation('true');");
							pageController.Write("    }");
							pageController.Write("  }");
						}

						pageController.Write("  if(window.parent.$WFD_CONDITION != null){ window.parent.$WFD_CONDITION.dialog({ close : function(){ }});  window.parent.$WFD_CONDITION.dialog('close'); }");
						pageController.Write("</script>");

						return;
					}
				}
			}

			// Reached on first opening, on a tab switch, after a save without close and after a
			// syntax check. It reads the stored row again, so the form always shows the database
			// state rather than the posted values.
			try
			{
				if (blnNotifyCondition)
				{
					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria(FieldName.IdActivity, intIDActivity, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("NUM_NOTIFY", intNumNotify, ComparisonOperators.Equals));
					ds = processDesign.GetActivityNotifications(new[] { "CONDITION", "CONDITION_LANG" }, null, flt);
				}
				else
				{
					flt = new FilterCriteriaCollection();
					flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
					flt.Add(new FilterCriteria("ID_TRANSITION", intIDTransition, ComparisonOperators.Equals));
					ds = processDesign.GetProcessTransitions(new[] { "CONDITION", "CONDITION_LANG", FieldName.IdConditionType, FieldName.IdExceptionType }, null, flt);
				}

				// Rows[0] is read without a count check. A missing transition or notification row
				// raises an exception here, which ends the request with the error message.
				strCurrentCondition = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], "CONDITION", string.Empty);
				strCurrentConditionLang = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], "CONDITION_LANG", string.Empty);
				// A missing stored language becomes the administration default when there is no
				// text, and VBS when text exists. For example an older row with a condition but a
				// null language opens as VBScript.
				if (strCurrentConditionLang == string.Empty)
				{
					strCurrentConditionLang = string.IsNullOrEmpty(strCurrentCondition) ? pageController.AdministrationDefaultConditionLanguage : "VBS";
				}

				if (!blnNotifyCondition)
				{
					strCurrentConditionType = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], FieldName.IdConditionType, string.Empty);
					strCurrentExceptionType = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], FieldName.IdExceptionType, string.Empty);
					// An existing otherwise branch disables the language radios, the pickers, the
					// function links and Check Syntax, and it tells initConditionEditorContent to
					// start inactive.
					blnCurrentOtherwiseExist = strCurrentConditionType == "OTHERWISE";

					// When no type was requested, as on first opening, the stored type chooses the
					// tab. A stored EXCEPTION or DEFAULTEXCEPTION opens the exception form, while
					// CONDITION, OTHERWISE or an empty type opens the editor. A requested type
					// from a tab link is kept as is.
					if (string.IsNullOrEmpty(strConditionType))
						blnCondition = strCurrentConditionType == "CONDITION" || strCurrentConditionType == "OTHERWISE" || string.IsNullOrEmpty(strCurrentConditionType);
				}
				else
				{
					// Notifications have neither exceptions nor otherwise branches, so they always
					// use the condition editor.
					strCurrentConditionType = string.Empty;
					strCurrentExceptionType = string.Empty;
					blnCurrentOtherwiseExist = false;
					blnCondition = true;
				}

				ds.Dispose();
			}
			catch (Exception exc)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
				return;
			}

			// Decides whether the Delete button is shown. A notification needs stored text. A
			// transition needs a stored condition type or exception type, so an otherwise branch
			// or a default exception with no text still counts as existing.
			if (blnNotifyCondition)
			{
				blnCurrentConditionExist = !string.IsNullOrEmpty(strCurrentCondition);
			}
			else
			{
				blnCurrentConditionExist = !string.IsNullOrEmpty(strCurrentConditionType) || !string.IsNullOrEmpty(strCurrentExceptionType);
			}


			// Builds the list of data names that are highlighted in the editor. Non-file data
			// contribute their VAR_NAME, and file data contribute six angle-bracket forms each
			// (the name and five properties).
			if (blnCondition)
			{
				flt = new FilterCriteriaCollection();
				flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
				flt.Add(new FilterCriteria("ID_DATATYPE", "FILE", ComparisonOperators.NotEquals));
				try
				{
					ds = processDesign.GetProcessRelDataNames(flt);
					string strReservedWord;
					strMacroData = string.Empty;
					foreach (DataRow drMacro in ds.Tables[TableName.WfProcessRelData].Rows)
					{
						strReservedWord = DataAccess.GetStringFieldValue(drMacro, "VAR_NAME", string.Empty);
						strMacroData = strMacroData + "'" + strReservedWord + "',";
					}
					// Drops the trailing comma. For example VAR_NAMEs a and b give "'a','b'," and
					// then "'a','b'". No rows leave an empty string.
					if (strMacroData.Length > 0)
						strMacroData = strMacroData.Substring(0, strMacroData.Length - 1);
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}

				flt = new FilterCriteriaCollection();
				flt.Add(new FilterCriteria("ID_PROCESS", intIDProcess, ComparisonOperators.Equals));
				flt.Add(new FilterCriteria("ID_DATATYPE", "FILE", ComparisonOperators.Equals));
				try
				{
					var dsListFile = processDesign.GetProcessRelDataNames(flt);
					// A comma separates the two parts only when file data exist. If no non-file
					// names preceded it, the lone comma is replaced by a quoted space entry. For
					// example, with no plain data and one file named DOC, the list starts "'
					// ','<DOC>','<DOC.FILENAME>',…". The last comma is trimmed below.
					if (dsListFile.Tables[TableName.WfProcessRelData].Rows.Count > 0)
						strMacroData += ",";

					if (strMacroData == ",")
						strMacroData = "' ',";

					foreach (DataRow drFile in dsListFile.Tables[TableName.WfProcessRelData].Rows)
					{
						var name = DataAccess.GetStringFieldValue(drFile, "NAME", string.Empty);
						strMacroData = strMacroData + "'<" + name + ">',";
						strMacroData = strMacroData + "'<" + name + ".FILENAME>',";
						strMacroData = strMacroData + "'<" + name + ".SIZE>',";
						strMacroData = strMacroData + "'<" + name + ".CONTENTTYPE>',";
						strMacroData = strMacroData + "'<" + name + ".DESCRIPTION>',";
						strMacroData = strMacroData + "'<" + name + ".DATELASTMODIFIED>',";
					}

					if (strMacroData.EndsWith(","))
						strMacroData = strMacroData.Substring(0, strMacroData.Length - 1);

					dsListFile.Dispose();

				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}

				// The editor is preloaded with the stored text, except when the transition holds a
				// CANCEL exception. In that case the column contains a cancel marker, and
				// switching to the condition tab must show an empty editor instead.
				strCondition = strCurrentCondition;
				if (!string.IsNullOrEmpty(strCondition))
				{
					if (strCurrentExceptionType == "CANCEL")
						strCondition = string.Empty;
				}
				else
					strCondition = string.Empty;
			}

			// The editor, its VBScript mode and its language tools load for both modes. The
			// versioned query string changes the URLs with each version.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ace.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/mode-vbscript.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "ace/ext-language_tools.js?v=" + pageController.Version + "\" type=\"text/javascript\" charset=\"utf-8\"></script>");

			pageController.Write("<script type=\"text/javascript\">");

			// These flags are read by updateWfCanvasFlash on unload. strClickButton is true after
			// beforeSubmit. strSaveCondition is the value passed on to the designer.
			// strClickButtonSave is set by the Save buttons, so the unload after saving does not
			// re-enable designer operations from the handler.
			pageController.Write("var strClickButton = false;");
			pageController.Write("var strSaveCondition = 'false';");
			pageController.Write("var strClickButtonSave = 'false';");

			// The stored text goes into the editor as an encoded string literal. conditionLang is
			// the stored or defaulted language, and the unload handler passes it to the designer
			// with the condition text.
			pageController.Write("var editorContent ='" + (!string.IsNullOrEmpty(strCondition) ? StringsHelper.FormatUnicodeStringToHexa(strCondition) : string.Empty) + "';");

			pageController.Write("var conditionLang ='" + strCurrentConditionLang + "';");

			if (blnCondition)
			{
				// In condition mode, verif is the FORM_SAVE submit hook and simply runs
				// beforeSubmit, which copies the editor text into the hidden field.
				pageController.Write("function verif() {");
				pageController.Write("  beforeSubmit();");
				pageController.Write("}");

				// Runs on body load and fills the highlighting groups. The blue VBScript words are
				// flagged as whole words. The orange group holds the otherwise keyword plus the
				// data names built above. Each purple group wraps every macro CODE in angle
				// brackets and quotes through DataSetConcat. PARENT appears only for subflows and
				// INITIATOR only when blnGeneric is false.
				pageController.Write("function loadKeywordTab() {");
				pageController.Write("  keywordsTab2[keywordsTab2.length] = new keywordTab('blue',new Array('And','Or','Is','Null','IsNull','CDate','UCase','LCase','Not','True','False','InStr','InStrRev','Now','DateDiff','DateAdd','DatePart'),true);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#FF6908',new Array('<OTHERWISE>'" + (!string.IsNullOrEmpty(strMacroData) ? "," + strMacroData : string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["SYSTEM"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["PROCESS"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["REQUEST"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["ACTIVITY"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["ACTIVITY_INST"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["USER"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["ASSIGNEE"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["REQUESTER"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");
				pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["APP_SETTING"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");

				if (blnIsSubflow)
					pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["PARENT"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");

				if (!blnGeneric)
					pageController.Write("  keywordsTab[keywordsTab.length] = new keywordTab('#800080',new Array(" + Helper.DataSetConcat(dsMacroData["INITIATOR"], "CODE", string.Empty, "'<", ",", ">'", string.Empty) + "),false);");

				// The editor starts inactive (false) when the transition is an otherwise branch,
				// and active otherwise.
				pageController.Write("	initConditionEditorContent(" + (blnCurrentOtherwiseExist ? "false" : "true") + ");");


				pageController.Write("}");

				pageController.Write("function maxSizeAlert() {");
				pageController.Write("  alert( ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowConditionMaximumNumberCharacterReached")) + "\", ");
				pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
				pageController.Write("  );");
				pageController.Write("}");

				// Save, Save and Close and Check Syntax are disabled while the editor is empty.
				// Passing bForce overrides the emptiness test: true enables them and false
				// disables them.
				pageController.Write("function enableSaveButtons(bForce) {");
				pageController.Write("  var bEmpty = null;");
				pageController.Write("  if (typeof(bForce)!='undefined') {");
				pageController.Write("      bEmpty = (!bForce);");
				pageController.Write("   } else {");
				pageController.Write("      bEmpty = (editorCondition.getSession().getValue() == \"\");");
				pageController.Write("   }");
				pageController.Write("  document.all.AJOUTER.disabled=bEmpty;");
				pageController.Write("  document.all.EXIT.disabled=bEmpty;");
				pageController.Write("  document.all.CHECK.disabled=bEmpty;");
				pageController.Write("}");
				pageController.Write("function customPerform() {");
				pageController.Write("  enableSaveButtons();");
				pageController.Write("}");

				pageController.Write("function customKeyUp(evnt) {");
				pageController.Write("  enableSaveButtons();");
				pageController.Write("}");

				pageController.Write("function customKeyDown(evnt) {");
				pageController.Write("  enableSaveButtons();");
				pageController.Write("}");

				// Function links insert their text at the cursor, but nothing is inserted while
				// the otherwise box exists and is checked.
				pageController.Write("function enterConditionText(text) {");
				pageController.Write("    if(typeof(document.all.CHK_OTHERWISE) == 'undefined' || !document.all.CHK_OTHERWISE.checked) {");
				pageController.Write("        editorCondition.insert(text); editorCondition.focus();");
				pageController.Write("    }");
				pageController.Write("}");


				// For a syntax check an empty editor is refused with an alert and false, and the
				// Check button then clears SYNTAX again. Otherwise the submit flags are set,
				// UPDATE becomes Y and the editor text is copied into the hidden CONDITION field.
				// UPDATE_CANVASFLASH stays empty only when it is already empty and the editor is
				// empty, and it becomes Y in every other case.
				pageController.Write("function beforeSubmit() {");
				pageController.Write("      if (document.getElementById('FORM_SAVE').SYNTAX.value=='Y') {");
				pageController.Write("         if (editorCondition.getSession().getValue() == \"\") {");
				pageController.Write("              alert( ");
				pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowConditionEmpty")) + "\", ");
				pageController.Write("                  \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
				pageController.Write("              );");
				pageController.Write("              return false;");
				pageController.Write("         }");
				pageController.Write("      }");
				pageController.Write("      strClickButton=true;");
				pageController.Write("      strSaveCondition='true';");
				pageController.Write("      document.all.UPDATE.value='Y';");
				pageController.Write("      if (document.getElementById('FORM_SAVE').UPDATE_CANVASFLASH.value=='' && editorCondition.getSession().getValue() == \"\"){");
				pageController.Write("        document.getElementById('FORM_SAVE').UPDATE_CANVASFLASH.value='';");
				pageController.Write("      }");
				pageController.Write("      else{");
				pageController.Write("        document.getElementById('FORM_SAVE').UPDATE_CANVASFLASH.value='Y';");
				pageController.Write("      }");
				pageController.Write("      document.all.CONDITION_HIDDEN.value = editorCondition.getSession().getValue();");
				pageController.Write("      return true;");
				pageController.Write("}");

				// Called on load with the result of the server-side check. On a plain save
				// (blnSyntaxCheck) the success alert is not written, so only a failure is
				// reported. After the Check button both outcomes are announced.
				pageController.Write("function showSyntaxTestResult(b) {");
				pageController.Write("  if (b) {");
				if (!blnSyntaxCheck)
				{
					pageController.Write("      alert( ");
					pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowConditionSyntaxCorrect")) + "\", ");
					pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogMessage")) + "\"");
					pageController.Write("		);");
				}
				pageController.Write("  } else {");
				pageController.Write("      alert( ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowConditionSyntaxNotCorrect")) + "\", ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
				pageController.Write("		);");
				pageController.Write("  }");
				pageController.Write("}");
			}
			else
			{
				// In exception mode the submit is refused with an alert unless one exception radio
				// is selected. getSelectedExceptionType returns undefined when none is checked,
				// and the default radio counts as selected because its value is an empty string.
				pageController.Write("function verif() {");
				pageController.Write("  if (typeof(getSelectedExceptionType())=='undefined') {");
				pageController.Write("    alert( ");
				pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowConditionMustSelectExceptionType")) + "\", ");
				pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
				pageController.Write("    );");
				pageController.Write("    return false;");
				pageController.Write("  }");
				pageController.Write("  beforeSubmit();");
				pageController.Write("  return true;");
				pageController.Write("}");

				pageController.Write("function getSelectedExceptionType() {");
				pageController.Write("  for (i=0; i<document.all.ID_EXCEPTION_TYPE.length; i++)");
				pageController.Write("    if (document.all.ID_EXCEPTION_TYPE[i].checked)");
				pageController.Write("      return document.all.ID_EXCEPTION_TYPE[i].value;");
				pageController.Write("}");

				// Exception submissions always ask the unload handler for the designer's update
				// path by forcing UPDATE_CANVASFLASH to Y.
				pageController.Write("function beforeSubmit() {");
				pageController.Write("  strClickButton=true;");
				pageController.Write("  strSaveCondition='true';");
				pageController.Write("  document.all.UPDATE.value='Y';");
				pageController.Write("  document.getElementById('FORM_SAVE').UPDATE_CANVASFLASH.value='Y';");
				pageController.Write("}");
			}

			// The unload handler for transition conditions. After a submit it calls the designer's
			// update or add functions, with the DalviVio variants as well, choosing by the
			// UPDATE_CANVASFLASH value this page was requested with. Without a submit, unless a
			// tab link cleared refreshCanvas, it sends an empty 'false' condition and releases the
			// designer lock.
			if (!blnNotifyCondition && blnCondition)
			{
				pageController.Write("function updateWfCanvasFlash () {");
				pageController.Write("	if (strClickButton) {");
				if (!blnUpdateCanvasFlash)
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("      if (typeof(win_wfd.addNewCondition) != 'undefined') {");
					pageController.Write("        if (strClickButtonSave == 'false'){ ");
					pageController.Write("          win_wfd.userCanDoOperation('true');");
					pageController.Write("        }");
					pageController.Write("          win_wfd.addNewCondition(strSaveCondition,editorCondition.getSession().getValue(),'" + EncodeJsString(strActionFromCaption) + "', '" + EncodeJsString(strActionToCaption) + "'," + intIDTransition + ",conditionLang);");
					pageController.Write("      }");
					pageController.Write("    }");
				}
				else
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("      if (typeof(win_wfd.updateCondition) != 'undefined') {");
					pageController.Write("        if (strClickButtonSave == 'false') { ");
					pageController.Write("          win_wfd.userCanDoOperation('true');");
					pageController.Write("        }");
					pageController.Write("          win_wfd.updateCondition(strSaveCondition,editorCondition.getSession().getValue()," + intIDTransition + ",conditionLang);");
					pageController.Write("      }");
					pageController.Write("    }");
				}

				if (!blnUpdateCanvasFlash)
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("        if (typeof(win_wfd.addNewConditionFromDalviVio) != 'undefined') {");
					pageController.Write("		      win_wfd.addNewConditionFromDalviVio(strSaveCondition,editorCondition.getSession().getValue(),'" + EncodeJsString(strActionFromCaption) + "', '" + EncodeJsString(strActionToCaption) + "'," + intIDTransition + ",conditionLang);");
					pageController.Write("            if(typeof(window.parent.$WFD_SHOW_TRANSITION_DOC) != 'undefined'){ window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage(); } ");
					pageController.Write("        }");
					pageController.Write("    }");
				}
				else
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("        if (typeof(win_wfd.updateCondition) != 'undefined') {");
					pageController.Write("          if (strClickButtonSave == 'false') {");
					pageController.Write("            win_wfd.userCanDoOperation('true');");
					pageController.Write("          }");
					pageController.Write("            win_wfd.updateCondition(strSaveCondition,editorCondition.getSession().getValue()," + intIDTransition + ",conditionLang);");
					pageController.Write("            if(typeof(window.parent.$WFD_SHOW_TRANSITION_DOC) != 'undefined'){ window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage(); } ");
					pageController.Write("        }");
					pageController.Write("    }");
				}
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("    if (refreshCanvas == true){");
				pageController.Write("      if (win_wfd != null) {");
				pageController.Write("        if (typeof(win_wfd.addNewCondition) != 'undefined') {");
				pageController.Write("          win_wfd.addNewCondition('false',' ','',''," + intIDTransition + ",'');");
				pageController.Write("          win_wfd.userCanDoOperation('true');");
				pageController.Write("        }");
				pageController.Write("      }");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("}");
			}
			else if (!blnNotifyCondition && !blnCondition)
			{
				// The unload handler for exceptions maps the checked radio by position: 0 TIMEOUT,
				// 1 CANCEL, 2 ASSIGNMENT_ERROR, 3 ERROR, 4 DEFAULTEXCEPTION. These indexes follow
				// the order in which the radios are written below, so reordering the radios
				// requires changing this mapping.
				pageController.Write("function updateWfCanvasFlash () {");
				pageController.Write("  if (strClickButton) {");
				pageController.Write("    var strTypeException");
				pageController.Write("    if (document.getElementById('FORM_SAVE').ID_EXCEPTION_TYPE[0].checked)");
				pageController.Write("      strTypeException='TIMEOUT'");
				pageController.Write("    else if (document.getElementById('FORM_SAVE').ID_EXCEPTION_TYPE[1].checked) ");
				pageController.Write("      strTypeException='CANCEL'");
				pageController.Write("    else if (document.getElementById('FORM_SAVE').ID_EXCEPTION_TYPE[2].checked) ");
				pageController.Write("      strTypeException='ASSIGNMENT_ERROR'");
				pageController.Write("    else if (document.getElementById('FORM_SAVE').ID_EXCEPTION_TYPE[3].checked) ");
				pageController.Write("      strTypeException='ERROR'");
				pageController.Write("    else if (document.getElementById('FORM_SAVE').ID_EXCEPTION_TYPE[4].checked) ");
				pageController.Write("      strTypeException='DEFAULTEXCEPTION'");
				if (!blnUpdateCanvasFlash)
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("      if (typeof(win_wfd.addNewException) != 'undefined') {");
					pageController.Write("        if (strClickButtonSave == 'false') { ");
					pageController.Write("          win_wfd.userCanDoOperation('true');");
					pageController.Write("        }");
					pageController.Write("        win_wfd.addNewException(strSaveCondition,strTypeException,'" + EncodeJsString(strActionFromCaption) + "', '" + EncodeJsString(strActionToCaption) + "'," + intIDTransition + ");");
					pageController.Write("      }");
					pageController.Write("    }");
				}
				else
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("      if (typeof(win_wfd.updateException) != 'undefined') {");
					pageController.Write("        if (strClickButtonSave == 'false') {");
					pageController.Write("          win_wfd.userCanDoOperation('true');");
					pageController.Write("        }");
					pageController.Write("        win_wfd.updateException(strSaveCondition,strTypeException," + intIDTransition + ");");
					pageController.Write("      }");
					pageController.Write("    }");
				}
				if (!blnUpdateCanvasFlash)
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("        if (typeof(win_wfd.addNewExceptionFromDalviVio) != 'undefined') {");
					pageController.Write("          win_wfd.addNewExceptionFromDalviVio(strSaveCondition,strTypeException,'" + EncodeJsString(strActionFromCaption) + "', '" + EncodeJsString(strActionToCaption) + "'," + intIDTransition + ");");
					pageController.Write("        }");
					pageController.Write("        if(typeof(window.parent.$WFD_SHOW_TRANSITION_DOC) != 'undefined'){ window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage(); } ");
					pageController.Write("    }");
				}
				else
				{
					pageController.Write("    if (win_wfd != null) {");
					pageController.Write("        if (typeof(win_wfd.updateExceptionFromWfgen) != 'undefined') {");
					pageController.Write("          if (strClickButtonSave == 'false') { ");
					pageController.Write("            win_wfd.userCanDoOperation('true');");
					pageController.Write("          }");
					pageController.Write("          win_wfd.updateExceptionFromWfgen(strSaveCondition,strTypeException," + intIDTransition + ");");
					pageController.Write("          if(typeof(window.parent.$WFD_SHOW_TRANSITION_DOC) != 'undefined'){ window.parent.$WFD_SHOW_TRANSITION_DOC.refreshPage(); } ");
					pageController.Write("        }");
					pageController.Write("    }");
				}
				pageController.Write("  }");
				pageController.Write("  else {");
				pageController.Write("    if (refreshCanvas == true) {");
				pageController.Write("      if (win_wfd != null) {");
				pageController.Write("        if (typeof(win_wfd.addNewException) != 'undefined') {");
				pageController.Write("          win_wfd.addNewException('false','','','',"+intIDTransition+");");
				pageController.Write("          win_wfd.userCanDoOperation('true');");
				pageController.Write("        }");
				pageController.Write("      }");
				pageController.Write("    }");
				pageController.Write("  }");
				pageController.Write("}");
			}

			pageController.Write("</script>");

			pageController.Write("</head>");

			// The body in condition mode. When a syntax check was asked for, or a plain save set
			// blnSyntaxCheck, the stored condition is checked with its stored language and the
			// boolean result is passed to showSyntaxTestResult on load. The unload handler is
			// attached only in transition mode.
			if (blnCondition)
			{
				try
				{
					if (blnNotifyCondition)
					{
						var notificationsManager = new NotificationsManager(pageController.Settings, pageController.CurrentUserIdentity, null);
						var strResult = notificationsManager.GetActivityNotificationCondition(intIDProcess, intIDActivity, intNumNotify, out var lang);
						var scriptEngine = new ScriptingEngine(lang);

						pageController.Write("<BODY class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onLoad=\"loadKeywordTab();" + ((blnSyntax || blnSyntaxCheck) ? ("showSyntaxTestResult(" + (scriptEngine.IsDesignTimeConditionSyntaxValid(strResult) ? "true" : "false") + ");") : string.Empty) + "\" " + (blnNotifyCondition ? string.Empty : "onunload=\"updateWfCanvasFlash();\"") + ">");
					}
					else
					{
						var strResult = processDesign.GetProcessTransitionCondition(intIDProcess, intIDTransition, out var lang);
						var scriptEngine = new ScriptingEngine(lang);

						pageController.Write("<BODY class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onLoad=\"loadKeywordTab();" + ((blnSyntax || blnSyntaxCheck) ? ("showSyntaxTestResult(" + (scriptEngine.IsDesignTimeConditionSyntaxValid(strResult) ? "true" : "false") + ");") : string.Empty) + "\" " + (blnNotifyCondition ? string.Empty : "onunload=\"updateWfCanvasFlash();\"") + ">");
					}
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}
			}
			else {
				// The exception body has no load handler, and it always attaches the unload
				// handler because exceptions exist only on transitions.
				pageController.Write("<BODY class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onunload=\"updateWfCanvasFlash();\">");
			}

			// The tab header exists only for transitions. Each tab posts FORM_REFRESH with
			// ID_CONDITION_TYPE set to CONDITION or EXCEPTION and without SAVE, so the request
			// only re-renders in the other mode. Clearing refreshCanvas keeps the unload handler
			// from telling the designer that nothing was saved.
			if (!blnNotifyCondition) {

				pageController.Write("<table class=\"HeaderWithTabs\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"Row\">");

				// Formulaire conditionnel
				pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_CONDITION");
				pageController.RegisterHiddenField("NOTIFY_CONDITION", blnNotifyCondition ? "Y" : string.Empty);
				pageController.RegisterHiddenField("ID_PROCESS", intIDProcess);
				pageController.RegisterHiddenField("ID_TRANSITION", intIDTransition);
				// This initial value is always replaced by the tab's onclick script before
				// FORM_REFRESH is submitted.
				pageController.RegisterHiddenField("ID_CONDITION_TYPE", intIDTransition);
				pageController.RegisterHiddenField("ACTION_FROM_CAPTION", strActionFromCaption);
				pageController.RegisterHiddenField("ACTION_TO_CAPTION", strActionToCaption);
				// Overwritten by each tab link with Y or N, so the update-or-add choice survives a
				// tab switch.
				pageController.RegisterHiddenField("UPDATE_CANVASFLASH", string.Empty);
				pageController.RegisterHiddenField("WINDOW_OPENER", strWindowOpener);
				pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));

				pageController.Write("<td class=\"CellTabs\">");
				pageController.Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tbody><tr class=\"Row\"><td class=\"CellTab\">");
				pageController.Write("<ul class=\"Tab\"><li" + (blnCondition ? " class=\"selected\"" : " class=\"DisabledLink\"") + ">");
				pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"document.getElementById('FORM_REFRESH').ID_CONDITION_TYPE.value='CONDITION';refreshCanvas=false;refreshCanvas=false;document.getElementById('FORM_REFRESH').UPDATE_CANVASFLASH.value='" + (blnUpdateCanvasFlash ? "Y" : "N") + "'; document.getElementById('FORM_REFRESH').submit();\">" + pageController.GetLabel("ProcessWorkflowConditionTitleCondition") + "</a>");
				pageController.Write("</li><li" + (blnCondition ? " class=\"DisabledLink\"" : " class=\"selected\"") + ">");
				pageController.Write("<a class=\"Link\" style=\"margin-left:-3px;\" href=\"#\" onclick=\"document.getElementById('FORM_REFRESH').ID_CONDITION_TYPE.value='EXCEPTION';refreshCanvas=false;document.getElementById('FORM_REFRESH').UPDATE_CANVASFLASH.value='" + (blnUpdateCanvasFlash ? "Y" : "N") + "'; document.getElementById('FORM_REFRESH').submit();\">" + pageController.GetLabel("ProcessWorkflowConditionTitleException") + "</a>");
				pageController.Write("</li></ul>");
				pageController.Write("</td></tr></tbody></table>");
				pageController.Write("</td>");

				pageController.Write("</form>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}

			// Without the tab header the content wrapper is pulled up to the top with no top
			// border.
			pageController.Write((!blnNotifyCondition)?"<div class=\"DivContentBodyWrapper\">":"<div class=\"DivContentBodyWrapper\" style=\"top: 0px; border-top: 0px;\" >");
			pageController.Write("<div class=\"DivContentBody\">");
			pageController.Write("<table class=\"ContentBody\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" width=\"100%\">");

			// Formulaire final
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return verif();\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM_CONDITION");
			pageController.RegisterHiddenField("ACTION_FROM_CAPTION", strActionFromCaption);
			pageController.RegisterHiddenField("ACTION_TO_CAPTION", strActionToCaption);
			pageController.RegisterHiddenField("WINDOW_OPENER", strWindowOpener);
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));

			if (!blnNotifyCondition) {

				// The posted query name depends on the designer. It becomes XPDL_SAVECONDITION
				// when the designer lacks addNewTransitionFromDalviVio, and stays
				// PROCESS_WORKFLOW_FORM_CONDITION otherwise.
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  if (win_wfd != null) {");
				pageController.Write("      if (typeof(win_wfd.addNewTransitionFromDalviVio) == 'undefined') {");
				pageController.Write("        document.getElementById('FORM_SAVE').QUERY.value='XPDL_SAVECONDITION';");
				pageController.Write("      } else {");
				pageController.Write("        document.getElementById('FORM_SAVE').QUERY.value='PROCESS_WORKFLOW_FORM_CONDITION';");
				pageController.Write("      }");
				pageController.Write("  }");
				pageController.Write("</script>");
			}

			// The identifiers posted back match the mode: activity and NUM_NOTIFY for
			// notifications, transition ID for transitions.
			pageController.RegisterHiddenField("ID_PROCESS", intIDProcess);
			if (blnNotifyCondition)
			{
				pageController.RegisterHiddenField(FieldName.IdActivity, intIDActivity);
				pageController.RegisterHiddenField("NUM_NOTIFY", intNumNotify);

			}
			else
			{
				pageController.RegisterHiddenField("ID_TRANSITION", intIDTransition);
			}

			pageController.RegisterHiddenField("NOTIFY_CONDITION", blnNotifyCondition ? "Y" : string.Empty);
			// SAVE is always Y, so the Check Syntax button also stores the condition before the
			// result is shown. CLOSE and SYNTAX start empty and are set only by their buttons.
			pageController.RegisterHiddenField("SAVE", "Y");
			pageController.RegisterHiddenField("DELETE", blnDelete ? "Y" : string.Empty);
			pageController.RegisterHiddenField("CLOSE", string.Empty);
			pageController.RegisterHiddenField("SYNTAX", string.Empty);
			// UPDATE is carried forward once set, and it decides the strSaveCondition value that
			// the Close button leaves for the unload handler.
			pageController.RegisterHiddenField("UPDATE", blnUpdate ? "Y" : string.Empty);
			pageController.RegisterHiddenField("UPDATE_CANVASFLASH", string.Empty);
			// The condition type posted on save is the requested type, else the stored type, else
			// CONDITION. For example a first opening of a transition with a stored EXCEPTION posts
			// EXCEPTION and saves through the exception branch. Notifications always post
			// CONDITION.
			pageController.RegisterHiddenField(FieldName.IdConditionType, !string.IsNullOrEmpty(strConditionType)? strConditionType : (!string.IsNullOrEmpty(strCurrentConditionType) ? strCurrentConditionType : "CONDITION"));

			if (blnCondition)
			{
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\" align=\"left\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowConditionLanguage") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" style=\"width:250px;\" nowrap>");
				// JS is checked only for a JS language, and VBS is checked for anything else. Both
				// radios are disabled for an otherwise branch, so no language is posted then and
				// the normalisation at the start of the request keeps it empty.
				pageController.Write("<input type=\"radio\" name=\"CONDITION_LANG\" value=\"JS\" " + (strCurrentConditionLang == "JS" ? "checked" : "") + " " + (blnCurrentOtherwiseExist ? " disabled " : "") + "style=\"margin-top:5px;\"><span class=\"Label\" style=\"top:-2px;position:relative;\">JavaScript</span>");
				pageController.Write("<input type=\"radio\" name=\"CONDITION_LANG\" value=\"VBS\" " + (strCurrentConditionLang == "JS" ? "" : "checked") + " " + (blnCurrentOtherwiseExist ? " disabled " : "") + "style =\"margin-top:5px;\"><span class=\"Label\" style=\"top:-2px;position:relative;\">VBScript</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\" align=\"left\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowConditionData") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" style=\"width:250px;\" nowrap>");
				// Choosing a data name inserts it into the editor wrapped in angle brackets and
				// resets the list. The first option has an empty value and is ignored.
				pageController.Write("<select name=\"NEW_VALUE\" class=\"Select\" " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " onChange=\"if(this.options[this.selectedIndex].value!=''){editorCondition.insert(unescape('%3C')+this.options[this.selectedIndex].text+unescape('%3E'));}this.selectedIndex=0; editorCondition.focus();\">");
				pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowConditionSelectAData") + "</option>");
				try
				{
					// Besides the options, each data name is pushed into the page-level
					// tabMacroData array as a caption, name, value and meta entry, and appended to
					// the pipe-separated dataList.
					ds = processDesign.GetProcessRelData(intIDProcess);
					pageController.BuildSelectOptions(ds.Tables[TableName.WfRelData], FieldName.IdRelData, "NAME", null);
					pageController.Write("<script type=\"text/javascript\"> var tabMacroData = [];");
					pageController.Write("var dataList = \"\";");
					pageController.Write("var macroList = \"\";");
					for (int k = 0; k < ds.Tables[TableName.WfRelData].Rows.Count; k++)
					{
						string variableName = ds.Tables[TableName.WfRelData].Rows[k]["NAME"].ToString();
						pageController.Write("tabMacroData.push({caption:\"" + variableName + "\" , name:\"<" + variableName + ">\" , value: \"<" + variableName + ">\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionDataMeta") + "' });");
						pageController.Write("dataList += \"<" + variableName + ">|\"");
					}
					pageController.Write("</script>");
					ds.Dispose();
				}
				catch (Exception exc)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
					return;
				}

				pageController.Write("</select>");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabel\" style=\"text-align:right;\"><span class=\"Label\" style=\"margin-left:15px;\">" + pageController.GetLabel("ProcessWorkflowConditionFunctions") + "</span></td>");
				pageController.Write("<td nowrap class=\"CellValue\" style=\"cursor:default; width:280px;\">");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionIntoBrackets") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block" : "display:none;") + "\" name=\"Parenthesis\" onClick=\"enterConditionText(unescape('%28') + unescape('%29'));return false;\">( )</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionEmptyFunc") + "\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block" : "display:none;") + "\" name=\"Empty function\" onClick=\"enterConditionText('(function(){return false;})()');return false;\">Fnc()</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionAnd") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block;" : "display:none;") + "\" name=\"And\" onClick=\"enterConditionText('And');return false;\">And</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"&&\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"And\" onClick=\"enterConditionText('&&');return false;\">&&</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionOr") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block;" : "display:none;") + "\" name=\"Or\" onClick=\"enterConditionText('Or');return false;\">Or</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"||\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"Or\" onClick=\"enterConditionText('||');return false;\">||</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"==\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"Equal\" onClick=\"enterConditionText('==');return false;\">==</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionNot") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block;" : "display:none;") + "\" name=\"Not\" onClick=\"enterConditionText('Not');return false;\">Not</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"!=\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"NotEqual\" onClick=\"enterConditionText('!=');return false;\">!=</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionIsNull") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block;" : "display:none;") + "\" name=\"IsNull\" onClick=\"enterConditionText('IsNull' + unescape('%28') + unescape('%29')); return false;\">IsNull</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionNull") + "\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"IsNull\" onClick=\"enterConditionText('null'); return false;\">null</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionDateDiff") + "\" class=\"Link Test VBS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "VBS" ? "display:inline-block;" : "display:none;") + "\" name=\"DateDiff\" onClick=\"enterConditionText('DateDiff' + unescape('%28') + unescape('%22') + 'h' + unescape('%22')+', date1, date2' + unescape('%29'));return false;\">DateDiff</a>");
				pageController.Write("<a " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " title=\"" + pageController.GetLabel("ProcessWorkflowConditionGetTime") + "\" class=\"Link Test JS\" style=\"margin-left:1px; " + (strCurrentConditionLang == "JS" ? "display:inline-block;" : "display:none;") + "\" name=\"GetTime\" onClick=\"enterConditionText('(new Date()).getTime()');return false;\">getTime()</a>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\" align=\"left\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowConditionMacros") + "</span></td>");
				pageController.Write("<td class=\"CellValue\" style=\"width:250px;\" nowrap>");
				pageController.Write("<select name=\"NEW_MACRO\" class=\"Select\" " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + " onChange=\"if(this.options[this.selectedIndex].value!=''){editorCondition.insert(this.options[this.selectedIndex].value)};this.selectedIndex=0; editorCondition.focus();\">");
				pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowConditionSelectAMacro") + "</option>");

				// Each macro group starts with a blank option and a grey heading option whose
				// empty value the onChange test ignores. Each macro becomes an option with value
				// <CODE> and caption "Group.LABEL", and is also added to tabMacroData and the
				// pipe-separated macroList.
				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroSystem") + "</option>");
				ds = dsMacroData["SYSTEM"];
				foreach (DataRow drSystemMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drSystemMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroSystem") + "." + DataAccess.GetStringFieldValue(drSystemMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroProcess") + "</option>");
				ds = dsMacroData["PROCESS"];
				foreach (DataRow drProcessMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drProcessMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroProcess") + "." + DataAccess.GetStringFieldValue(drProcessMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroRequest") + "</option>");
				ds = dsMacroData["REQUEST"];
				foreach (DataRow drRequestMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drRequestMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroRequest") + "." + DataAccess.GetStringFieldValue(drRequestMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroAction") + "</option>");
				ds = dsMacroData["ACTIVITY"];
				foreach (DataRow drActivityMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drActivityMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroAction") + "." + DataAccess.GetStringFieldValue(drActivityMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroCurrentAction") + "</option>");
				ds = dsMacroData["ACTIVITY_INST"];
				foreach (DataRow drActivityInstMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drActivityInstMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroCurrentAction") + "." + DataAccess.GetStringFieldValue(drActivityInstMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroCurrentUser") + "</option>");
				ds = dsMacroData["USER"];
				foreach (DataRow drUserMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drUserMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroCurrentUser") + "." + DataAccess.GetStringFieldValue(drUserMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroAssignedUser") + "</option>");
				ds = dsMacroData["ASSIGNEE"];
				foreach (DataRow drAssigneeMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drAssigneeMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroAssignedUser") + "." + DataAccess.GetStringFieldValue(drAssigneeMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroRequester") + "</option>");
				ds = dsMacroData["REQUESTER"];
				foreach (DataRow drRequesterMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drRequesterMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroRequester") + "." + DataAccess.GetStringFieldValue(drRequesterMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				// The INITIATOR group is written only when blnGeneric is false, matching the
				// groups requested from GetMacroDataSet. Its heading uses the MacroActionInitiator
				// label while its option captions use MacroInitiator.
				if (!blnGeneric)
				{
					pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroActionInitiator") + "</option>");
					ds = dsMacroData["INITIATOR"];
					foreach (DataRow drInitiatorMacro in ds.Tables[0].Rows)
					{
						string strValue = "<" + DataAccess.GetStringFieldValue(drInitiatorMacro, "CODE", string.Empty) + ">";
						string strCaption = pageController.GetLabel("MacroInitiator") + "." + DataAccess.GetStringFieldValue(drInitiatorMacro, "LABEL", string.Empty);
						pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
						pageController.Write("macroList += \"" + strValue + "|\"");
						pageController.Write("</script>");
					}
				}

				// Parent-process macros are offered only when the process is a subflow, as in the
				// keyword list.
				if (blnIsSubflow)
				{
					pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroParent") + "</option>");
					ds = dsMacroData["PARENT"];
					foreach (DataRow drParentMacro in ds.Tables[0].Rows)
					{
						string strValue = "<" + DataAccess.GetStringFieldValue(drParentMacro, "CODE", string.Empty) + ">";
						string strCaption = pageController.GetLabel("MacroParent") + "." + DataAccess.GetStringFieldValue(drParentMacro, "LABEL", string.Empty);
						pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
						pageController.Write("<script type=\"text/javascript\">");
						pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
						pageController.Write("macroList += \"" + strValue + "|\"");
						pageController.Write("</script>");
					}
				}

				pageController.Write("<option></option><option style=\"background-color:lightgrey;weight:bold;\" value=\"\">" + pageController.GetLabel("MacroAppSettings") + "</option>");
				ds = dsMacroData["APP_SETTING"];
				foreach (DataRow drSettingMacro in ds.Tables[0].Rows)
				{
					string strValue = "<" + DataAccess.GetStringFieldValue(drSettingMacro, "CODE", string.Empty) + ">";
					string strCaption = pageController.GetLabel("MacroAppSettings") + "." + DataAccess.GetStringFieldValue(drSettingMacro, "LABEL", string.Empty);
					pageController.Write("<option value=\"" + strValue + "\">" + strCaption + "</option>");
					pageController.Write("<script type=\"text/javascript\">");
					pageController.Write("tabMacroData.push({caption:\"" + strCaption + "\",name:\"" + strValue + "\" , value: \"" + strValue + "\" , meta: '" + pageController.GetLabel("ProcessWorkflowConditionMacroMeta") + "' });");
					pageController.Write("macroList += \"" + strValue + "|\"");
					pageController.Write("</script>");
				}

				pageController.Write("</select>");
				pageController.Write("</td>");

				// The otherwise checkbox appears only for transitions and starts checked when the
				// stored type is OTHERWISE. When checked it posts the OTHERWISE parameter, and
				// enterConditionText then stops inserting text.
				if (!blnNotifyCondition)
				{
					pageController.Write("<td class=\"CellLabel\" style=\"text-align:right;\"><span class=\"Label\" style=\"margin-left:15px;\">" + pageController.GetLabel("ProcessWorkflowConditionOtherwise") + "</span></td>");
					pageController.Write("<td class=\"CellValue\" style=\"padding-left:10px;\">");
					pageController.Write("<input type=\"checkbox\" class=\"CheckBox\" " + (blnCurrentOtherwiseExist ? "checked" : string.Empty) + " style=\"width:auto;\" id=\"CHK_OTHERWISE\" name=\"OTHERWISE\">");
					pageController.Write("</td>");
				}
				else
				{
					pageController.Write("<td class=\"CellValue\" colspan=\"2\">&nbsp;</td>");
				}
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\" colspan=\"4\" style=\"padding-left:0;\">");
				// Filled by beforeSubmit from the editor session. It is the only field through
				// which the condition text reaches the server.
				pageController.Write("<input type=\"hidden\" name=\"CONDITION\" id=\"CONDITION_HIDDEN\" value=\"\">");
				pageController.Write("<div id='divColoredTextEditor'  style=\" height:200px; margin:10px 0 0 0; border:1px solid #B3B3B3;\"><pre id='ColoredTextEditor_PRE' style=\"height:198px; margin-top:0px;\"></pre></div>");

				// editorCondition and both keyword arrays are declared just before
				// initConditionEditor runs. The keywordTab constructor comes in the next block,
				// which is still defined before the body load event calls loadKeywordTab.
				pageController.Write("<script type=\"text/javascript\">var editorCondition = null; var keywordsTab = new Array(); var keywordsTab2 = new Array(); initConditionEditor()</script>");

				pageController.Write("<script type=\"text/javascript\">");

				pageController.Write("function keywordTab(color,content,word) {");
				pageController.Write("	this.color = color;");
				pageController.Write("	this.content = content;");
				pageController.Write("	this.word = word;");
				pageController.Write("}");

				// Replaces the whole editor content with strBody and focuses it. The blnActive
				// argument is not read here.
				pageController.Write("function initEditor(blnActive,strBody) {");

				pageController.Write("  editorCondition.getSession().setValue(strBody);");
				pageController.Write("  editorCondition.focus();");


				pageController.Write("}");

				pageController.Write("function keyUp(evnt) {");
				pageController.Write("	if (typeof(customKeyUpEvent)!='undefined') {");
				pageController.Write("		customKeyUpEvent(evnt);");
				pageController.Write("	}");
				pageController.Write("}");

				pageController.Write("function performEditor() {");
				pageController.Write("	if (typeof(customPerform)!='undefined') {");
				pageController.Write("		customPerform();");
				pageController.Write("	}");
				pageController.Write("}");

				pageController.Write("</script>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}
			else
			{
				// Selecting CANCEL ticks and enables both cancel checkboxes. Any other type ticks
				// and disables them. Disabled boxes are not posted, so cancelUser and
				// cancelSupervisor are false for other types, and only the CANCEL branch of the
				// save reads them.
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("  $(document).ready(function() {");
				pageController.Write("      $('input[name=\"ID_EXCEPTION_TYPE\"]').change(function () {");
				pageController.Write("          if($(this).val() == \"CANCEL\") { ");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_USER')[0].checked=true;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_USER')[0].disabled=false;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_SUPERVISOR')[0].checked=true;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_SUPERVISOR')[0].disabled=false;");
				pageController.Write("          }");
				pageController.Write("          else {");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_USER')[0].checked=true;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_USER')[0].disabled=true;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_SUPERVISOR')[0].checked=true;");
				pageController.Write("	    	    document.getElementsByName('EXCEPTION_CANCEL_SUPERVISOR')[0].disabled=true;");
				pageController.Write("          }");
				pageController.Write("      });");
				pageController.Write("  });");
				pageController.Write("</script>");


				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\">");
				// The radios are written in the order TIMEOUT, CANCEL, ASSIGNMENT_ERROR, ERROR,
				// default, which is the positional order that updateWfCanvasFlash relies on. Each
				// radio is checked from the stored exception type.
				pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ID_EXCEPTION_TYPE\" value=\"TIMEOUT\" " + (strCurrentExceptionType == "TIMEOUT" ? "checked" : string.Empty) + ">");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabelSelection\" nowrap>");
				pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowConditionActionOverdue") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
				pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowConditionActionOverdueException") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\">");
				pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ID_EXCEPTION_TYPE\" value=\"CANCEL\" " + (strCurrentExceptionType == "CANCEL" ? "checked" : string.Empty) + ">");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabelSelection\" nowrap>");
				pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowConditionActionCancellationTriggeredBy") + "&nbsp;</span>");
				// For a non-CANCEL type the box is ticked and disabled. For CANCEL it is ticked
				// when the stored condition is empty or is this box's marker. For example the
				// SUPERVISOR marker ticks only the supervisor box, and the SYSTEM marker ticks
				// neither box.
				pageController.Write("<input type=\"CheckBox\" name=\"EXCEPTION_CANCEL_USER\" " + (strCurrentExceptionType != "CANCEL" ? " disabled=\"disabled\" checked " : "") + " " + ((strCurrentExceptionType == "CANCEL" && strCurrentCondition == string.Empty) || (strCurrentExceptionType == "CANCEL" && strCurrentCondition == "<WF_EXCEPTION_CANCEL_USER>") ? " checked " : "") + " class=\"CheckBox\"></input>");
				pageController.Write(pageController.GetLabel("ProcessWorkflowConditionActionCancellationExceptionUsers"));
				pageController.Write("<input type=\"CheckBox\" name=\"EXCEPTION_CANCEL_SUPERVISOR\" " + (strCurrentExceptionType != "CANCEL" ? " disabled=\"disabled\" checked " : "") + " " + ((strCurrentExceptionType == "CANCEL" && strCurrentCondition == string.Empty) || (strCurrentExceptionType == "CANCEL" && strCurrentCondition == "<WF_EXCEPTION_CANCEL_SUPERVISOR>") ? " checked " : "") + " class=\"CheckBox\"></input>");
				pageController.Write(pageController.GetLabel("ProcessWorkflowConditionActionCancellationExceptionSupervisors"));
				// The administrators and system boxes are always ticked and disabled, so they are
				// display only and are never posted.
				pageController.Write("<input type=\"CheckBox\" disabled=\"disabled\" checked class=\"CheckBox\" name=\"\"></input>");
				pageController.Write(pageController.GetLabel("ProcessWorkflowConditionActionCancellationExceptionAdministrators"));
				pageController.Write("<input type=\"CheckBox\" name=\"EXCEPTION_CANCEL_SYSTEM\" disabled=\"disabled\" checked class=\"CheckBox\" name=\"\"></input>");
				pageController.Write(pageController.GetLabel("ProcessWorkflowConditionActionCancellationExceptionSystem"));
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
				pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowConditionActionCancellationException") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\">");
				pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ID_EXCEPTION_TYPE\" value=\"ASSIGNMENT_ERROR\" " + (strCurrentExceptionType == "ASSIGNMENT_ERROR" ? "checked" : string.Empty) + ">");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabelSelection\" nowrap>");
				pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowConditionAssignmentError") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
				pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowConditionAssignmentErrorException") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\">");
				pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ID_EXCEPTION_TYPE\" value=\"ERROR\" " + (strCurrentExceptionType == "ERROR" ? "checked" : string.Empty) + ">");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabelSelection\" nowrap>");
				pageController.Write("<span class=\"BoldLabel\" >" + pageController.GetLabel("ProcessWorkflowConditionExecutionError") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
				pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowConditionExecutionErrorException") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellValue\">");
				// The default exception radio has an empty value and is checked when the stored
				// condition type is DEFAULTEXCEPTION, because that type has no stored exception
				// type to compare.
				pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ID_EXCEPTION_TYPE\" value=\"\" " + (strCurrentConditionType == "DEFAULTEXCEPTION" ? "checked" : string.Empty) + ">");
				pageController.Write("</td>");
				pageController.Write("<td class=\"CellLabelSelection\" nowrap>");
				pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowConditionDefault") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
				pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
				pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowConditionDefaultException") + "</span>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}

			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");
			pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"  width=\"100%\">");
			pageController.Write("<tr class=\"Row\">");
			pageController.Write("<td class=\"Cell\">");
			// Delete is offered only when blnCurrentConditionExist found something stored, and it
			// goes through the confirmation in deleteCondition.
			if (blnCurrentConditionExist)
			{
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"SUPPR\" value=\"&nbsp;&nbsp;&nbsp;" + pageController.GetLabel("ProcessWorkflowConditionButtonDelete") + "&nbsp;&nbsp;&nbsp;\" onclick=\"deleteCondition();\">", false);
			}
			// Close leaves strClickButton false, so the unload handler takes its "nothing
			// submitted" branch. It also sets strSaveCondition to true when this page was reached
			// after an update, and closes the parent dialog.
			pageController.Write("<input type=\"button\" class=\"Button\" name=\"FERMER\" value=\"&nbsp;&nbsp;&nbsp;" + pageController.GetLabel("ProcessWorkflowConditionButtonClose") + "&nbsp;&nbsp;&nbsp;\" onclick=\"javascript:{strClickButton=false;" + (blnUpdate ? "strSaveCondition='true'" : "strSaveCondition='false'") + "; window.parent.$WFD_CONDITION.dialog('close'); }\">", false);
			if (blnCondition)
			{
				// Check Syntax sets SYNTAX=Y and posts directly when beforeSubmit accepts, and
				// clears SYNTAX when it refuses. Because SAVE is always Y, a successful check also
				// saves the condition.
				pageController.Write("<input type=\"button\" class=\"Button\" name=\"CHECK\" value=\"" + pageController.GetLabel("ProcessWorkflowConditionButtonCheckSyntax") + "\" onclick=\"document.getElementById('FORM_SAVE').SYNTAX.value='Y';if (beforeSubmit()) {document.getElementById('FORM_SAVE').submit();}else{document.getElementById('FORM_SAVE').SYNTAX.value='';}\" " + (blnCurrentOtherwiseExist ? "disabled" : string.Empty) + ">", false);
			}
			// Both save buttons are real submit buttons, so verif runs first. Setting
			// strClickButtonSave keeps the unload handler from re-enabling designer operations,
			// and Save and Close also sets CLOSE=Y for the close decision on the server.
			pageController.Write("<input type=\"submit\" class=\"Button\" name=\"AJOUTER\" value=\"" + pageController.GetLabel("ProcessWorkflowConditionButtonSave") + "\" onclick=\"strClickButtonSave='true';\">", false);
			pageController.Write("<input type=\"submit\" class=\"Button\" name=\"EXIT\" value=\"" + pageController.GetLabel("ProcessWorkflowConditionButtonSaveClose") + "\" onclick=\"strClickButtonSave='true';document.getElementById('FORM_SAVE').CLOSE.value='Y';\">", false);
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Returns an empty string for null or empty input, and otherwise returns the helper's hex
		/// formatting. The result is placed inside single-quoted JavaScript arguments for the
		/// activity captions sent to the designer.
		/// </summary>
		private static string EncodeJsString(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : StringsHelper.FormatUnicodeStringToHexa(value);
		}
	}
}
