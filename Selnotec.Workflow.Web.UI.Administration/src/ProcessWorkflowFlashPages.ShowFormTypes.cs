/*
 * Renders the popup dialog in which a user picks the kind of activity to add to a workflow
 * process. It reads the process, activity, view and activity-type request parameters, then writes
 * the page header and an inline script block. Next it writes a form that posts back to the script
 * path into a window named WinActivity, carrying hidden fields. Each activity type loaded through
 * ProcessWorkflowsManager gets a pair of table rows: a radio button row and a description row. The
 * APPLICATION type also lists active applications. A database error writes an error message and
 * ends the page early, and the client script tells the opener window when no activity was chosen.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
	using System;
	using System.Data;
	using Selnotec.My.Data;
	using Selnotec.My.Text;
	using Selnotec.Workflow.Processes.Design;
	using Selnotec.Web.UI;

	/// <summary>
	/// Contains methods to render the HTML pages used by the ProcessWorkflowFlash wizard.
	/// </summary>
	public partial class ProcessWorkflowFlashPages
	{
		#region Local Variable

		/// <summary>
		/// The width of the activity popup.
		/// </summary>
		private static int winActivityWidth;

		/// <summary>
		/// The height of the activity popup.
		/// </summary>
		private static int winActivityHeight;

		#endregion

		#region ProcessWorkflow Flash Pages

		/// <summary>
		/// Draws the activiy types selection page.
		/// </summary>
		/// <param name="pageController">A PageController object.</param>
		public static void ShowFormTypes(PageController pageController)
		{
			int idProcess;
			int idActivity;
			string idType;
			string activityType;
			string view;
			DataSet activityTypes = null;
			DataSet applications = null;
			FilterCriteriaCollection filter;
			ProcessWorkflowsManager manager;

			// Both ids default to -1 when the parameter is absent and are passed on unchanged
			// through hidden fields.
			idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
			idActivity = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
			// view and activityType only affect which radio buttons start checked or disabled; for
			// example, "LIST" checks APPLICATION and enables ROUTE.
			view = pageController.GetHttpParameter("VIEW", string.Empty);

			activityType = pageController.GetHttpParameter("ACTIVITY_TYPE", string.Empty);
			// One manager built from the controller's provider name and connection string serves
			// both the activity type and the application queries.
			manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowFormAddTitle"));
			// updateWfCanvasFlash runs on unload. Unless a footer button has set bClickButton, it
			// calls the opener's addNewActivity with 'false' so the opener learns that nothing was
			// added.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("var bClickButton");
			pageController.Write("bClickButton=false;");
			pageController.Write("function updateWfCanvasFlash () {");
			pageController.Write("  if (!bClickButton) { ");
			pageController.Write("    if (window.opener != null) {");
			pageController.Write("      if (window.opener.addNewActivity != null) {");
			pageController.Write("        window.opener.addNewActivity('false',' ',' ',' ',' ');");
			pageController.Write("      }");
			pageController.Write("    }");
			pageController.Write("  }");
			pageController.Write("}");
			// verif looks only at radio index 0, which is whichever ID_ACTIVITY_TYPE radio is
			// written first. That follows the row order returned by GetActivityTypes, so the
			// application check applies only when APPLICATION comes first.
			pageController.Write("function verif() {");
			pageController.Write("  if ((document.getElementById('FORM_SAVE').ID_ACTIVITY_TYPE[0].checked) && (document.getElementById('FORM_SAVE').ID_APPLICATION.value=='')) {");
			// The label is passed through StringsHelper.FormatUnicodeStringToHexa before it is
			// placed inside the double-quoted alert literal.
			pageController.Write("    alert(\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAddAlertApplication")) + "\");");
			pageController.Write("    document.getElementById('FORM_SAVE').ID_APPLICATION.focus();");
			pageController.Write("    return false;");
			pageController.Write("  };");
			pageController.Write("  return true;");
			pageController.Write("}");
			// IsApplication enables the application dropdown only for the first radio and clears
			// ID_EXEC_TYPE in that case. The other radios' onClick handlers set ID_EXEC_TYPE after
			// calling it.
			pageController.Write("function IsApplication() {");
			pageController.Write("	if (document.getElementById('FORM_SAVE').ID_ACTIVITY_TYPE[0].checked) {");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_APPLICATION.disabled=false;");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='';");
			pageController.Write("	} else {");
			pageController.Write("		document.getElementById('FORM_SAVE').ID_APPLICATION.disabled=true;");
			pageController.Write("	}");
			pageController.Write("}");
			// add resizes the window to winActivityWidth by winActivityHeight + 62 before
			// submitting. For example, 600 and 400 give 600x462, moved to (screen.width/2 - 300,
			// screen.height/2 - 231) to centre it.
			pageController.Write("function add() {");
			pageController.Write("	if (verif()) {");
			pageController.Write("    var xCoord = " + ProcessWorkflowFlashPages.winActivityWidth.ToString() + ";");
			pageController.Write("    var yCoord = " + (ProcessWorkflowFlashPages.winActivityHeight + 62).ToString() + ";");
			pageController.Write("    window.resizeTo(xCoord,yCoord);");
			pageController.Write("    window.moveTo((screen.width/2 - (xCoord/2)),(screen.height/2 - (yCoord/2)));");
			pageController.Write("    document.getElementById('FORM_SAVE').submit();");
			pageController.Write("	}");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");
			// The unload hook covers closes that bypass both footer buttons, such as the browser's
			// own close control.
			pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onbeforeunload=\"updateWfCanvasFlash();\">");
			pageController.Write("<table class=\"Header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormAddTitle") + "</span></td></tr>");
			pageController.Write("</table>");
			// The form runs verif again on submit and targets the WinActivity window, so the next
			// page renders there.
			pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" target=\"WinActivity\" onsubmit=\"return verif();\">", false);
			// QUERY tells the posted request to render PROCESS_WORKFLOW_FORM next.
			pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM");
			pageController.RegisterHiddenField("ID_PROCESS", idProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY", idActivity);
			// ID_EXEC_TYPE starts empty and is filled client side by the SUBFLOW radios with
			// ASYNCHR or SYNCHR.
			pageController.RegisterHiddenField("CLOSE", string.Empty);
			pageController.RegisterHiddenField("ID_EXEC_TYPE", string.Empty);
			// These values are copied from the current request so they survive the post to the
			// next page.
			pageController.RegisterHiddenField("PARTICIPANT_NAME", pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty));
			pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
			pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));
			
			pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
			pageController.Write("<div class=\"DivContentBody\">");
			pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");
			// If loading the activity types throws, the error message is written and the method
			// returns, so the page gets no radio rows, footer buttons or closing tags.
			try
            {
	            activityTypes = manager.GetActivityTypes();
			}
			catch (Exception e)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), e);
				if (activityTypes != null)
				{
					activityTypes.Dispose();
				}			
				return;
			}

			// Rows are written in the table's order. A type that appears twice yields two sets of
			// rows.
			foreach (DataRow activityTypeRow in activityTypes.Tables["WFACTIVITY_TYPE"].Rows)
			{
				// A missing ID_ACTIVITY_TYPE value gives an empty string, which falls through to
				// the default case.
				idType = DataAccess.GetStringFieldValue(activityTypeRow, ProcessWorkflowsManager.WFActivityTypeDescription.ID_ACTIVITY_TYPE, string.Empty);
				switch (idType)
				{
					case "APPLICATION":
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"CellValue\">");
						// The APPLICATION radio is checked when VIEW is "LIST" or ACTIVITY_TYPE is
						// "ACTIVITY", and is otherwise disabled. For example, VIEW "" with
						// ACTIVITY_TYPE "ROUTE" renders it disabled.
						pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + idType + "\" " + ((view == "LIST" || activityType == "ACTIVITY") ? "checked" : "disabled") + " onClick=\"IsApplication();\">");
						pageController.Write("</td>");
						pageController.Write("<td class=\"CellLabelSelection\">");
						// Label keys are built by concatenation; for example,
						// "ProcessWorkflowFormAddLabel" + "APPLICATION".
						pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + idType) + "</span>");
						pageController.Write("</td>");
						pageController.Write("<td class=\"CellValue\" style=\"padding-left:0px;\">");
						// Only applications whose ACTIVE column equals "Y" are fetched.
						filter = new FilterCriteriaCollection();
						filter.Add(new FilterCriteria(ProcessWorkflowsManager.WFApplicationDescription.ACTIVE, "Y", ComparisonOperators.Equal));
						try
						{
							// The query returns only the name, id and default-flag columns used
							// below.
							applications = manager.GetApplications(new string [] { "NAME", ProcessWorkflowsManager.WFApplicationDescription.ID_APPLICATION, ProcessWorkflowsManager.WFApplicationDescription.DEFAULTAPP}, filter);
						}
						catch (Exception e)
						{
							// As with the activity type query, a failure here ends the page
							// immediately, leaving earlier rows written.
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSQLError"), pageController.GetLabel("ErrorDescriptionSQLError"), e);
							if (applications != null)
							{
								applications.Dispose();
							}			
							return;
						}    					
						// With exactly one active application, no dropdown is shown. Its id goes
						// into a hidden field, and its name is shown as plain text.
						if (applications.Tables["WFAPPLICATION"].Rows.Count == 1)
						{
							DataRow singleApplicationRow = applications.Tables["WFAPPLICATION"].Rows[0];
							pageController.RegisterHiddenField(ProcessWorkflowsManager.WFActivityDescription.ID_APPLICATION, DataAccess.GetInt32FieldValue(singleApplicationRow, ProcessWorkflowsManager.WFApplicationDescription.ID_APPLICATION, -1).ToString());
							pageController.Write("<span class=\"Label\"> " + DataAccess.GetStringFieldValue(singleApplicationRow, "NAME", string.Empty) + "</span>");
						}
						else
						{
							// With zero applications the dropdown holds only the empty
							// placeholder, so verif blocks submission while the first radio is
							// checked.
							pageController.Write("<select class=\"Select\" name=\"ID_APPLICATION\" style=\"width:185px\">");
							pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>");
							foreach (DataRow applicationRow in applications.Tables["WFAPPLICATION"].Rows)
							{
								// An application is pre-selected when DEFAULTAPP is "Y", and a
								// missing flag counts as "N". A missing id renders as -1.
								pageController.Write("<option " + (DataAccess.GetStringFieldValue(applicationRow, ProcessWorkflowsManager.WFApplicationDescription.DEFAULTAPP, "N") == "Y" ? "selected" : string.Empty) + " value=\"" + DataAccess.GetInt32FieldValue(applicationRow, ProcessWorkflowsManager.WFApplicationDescription.ID_APPLICATION, -1).ToString() + "\">" + DataAccess.GetStringFieldValue(applicationRow, "NAME", string.Empty) + "</option>");
							}
							pageController.Write("</select>");
						}
						pageController.Write("</td>");
						pageController.Write("</tr>");
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
						pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
						// A second row holds the type's description text under the radio.
						pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + idType) + "</span>");
						pageController.Write("</td>");
						pageController.Write("</tr>");
						break;
						
					case "SUBFLOW":
						// Subflow options appear only when license properties exist and the
						// edition is neither Extended nor Student. When LicenseProperties is null,
						// no subflow rows are written.
						if ((pageController.LicenseProperties != null) && (pageController.LicenseProperties.Edition != LicenseProperties.Editions.Extended && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Student))
						{
							pageController.Write("<tr class=\"Row\">");
							pageController.Write("<td class=\"CellValue\">");
							// Both subflow radios post the same SUBFLOW value and are told apart
							// only by ID_EXEC_TYPE: ASYNCHR here, SYNCHR for the embedded one
							// below.
							pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + idType + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='ASYNCHR';\">");
							pageController.Write("</td>");
							pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
							// Label keys gain an "Independant" or "Embedded" suffix to pick the
							// matching text for each subflow variant.
							pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + idType + "Independant") + "</span>");
							pageController.Write("</td>");
							pageController.Write("</tr>");
					
							pageController.Write("<tr class=\"Row\">");
							pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
							pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
							pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + idType + "Independant") + "</span>");
							pageController.Write("</td>");
							pageController.Write("</tr>");
					
							pageController.Write("<tr class=\"Row\">");
							pageController.Write("<td class=\"CellValue\">");
							pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + idType + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='SYNCHR';\">");
							pageController.Write("</td>");
							pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
							pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + idType + "Embedded") + "</span>");
							pageController.Write("</td>");
							pageController.Write("</tr>");
					
							pageController.Write("<tr class=\"Row\">");
							pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
							pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
							pageController.Write("<span class=\"LabelLabelDescription\" >" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + idType + "Embedded") + "</span>");
							pageController.Write("</td>");
							pageController.Write("</tr>");
						}
						break;
			
					// Any other type, including an empty id, gets a plain radio and description
					// pair.
					default:
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"CellValue\">");
						// ROUTE is disabled unless VIEW is "LIST". The onClick handler resets
						// ID_EXEC_TYPE so an earlier subflow choice is not posted with this type.
						pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" " + ((view != "LIST" && idType == "ROUTE") ? "disabled" : string.Empty) + " value=\"" + idType + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='';\">");
						pageController.Write("</td>");
						pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
						pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + idType) + "</span>");
						pageController.Write("</td>");
						pageController.Write("</tr>");
			
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
						pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
						pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + idType) + "</span>");
						pageController.Write("</td>");
						pageController.Write("</tr>");
						break;
				}
			}

			pageController.Write("</table>");
			pageController.Write("</td>");
			pageController.Write("</tr>");
			pageController.Write("</table>");
			pageController.Write("</div>");
			pageController.Write("</div>");
			
			// The footer holds the Cancel and OK buttons outside the scrolling content area.
			pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
			pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
			// Cancel sets bClickButton before closing, so the unload handler stays silent. The
			// opener is then notified once, directly from this handler.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonCancel") + "\" onclick=\"bClickButton=true;window.close();if(window.opener.addNewActivity!=null){window.opener.addNewActivity('false',' ',' ',' ',' ');}\"></input>");
			// OK sets bClickButton only when verif passes, so a later close of the window after a
			// failed check still notifies the opener through the unload handler.
			pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonOk") + "\" onclick=\"if(verif()){bClickButton=true;add();}\"></input>", false);
			// These closing tags end the footer, form and document opened earlier in the method.
			pageController.Write("</td></tr>");
			pageController.Write("</table>");
			pageController.Write("</form>");
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		#endregion
	}
}
