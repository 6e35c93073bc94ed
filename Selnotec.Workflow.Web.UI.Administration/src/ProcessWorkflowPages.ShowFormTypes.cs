/*
 * Renders the HTML dialog page in which a user picks the type of a new workflow activity and, for
 * an application activity, which application it runs. It reads the request parameters, writes an
 * inline script that drives the parent window's `$WFD` designer object and its `$WFD_ACTIVITY`
 * dialog, then loads the activity types and writes radio rows for each one. Subflow rows are
 * written only for license editions other than Developer and Workgroup. The form posts back to the
 * same script path, into the frame named `WinActivity`, with `QUERY=PROCESS_WORKFLOW_FORM`. If
 * either data load throws, an error message is written and the method returns with the page only
 * partly written.
 */
using System;
using System.Data;
using System.Diagnostics;

using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessWorkflowPages
  {
    #region "show form"

    /// <summary>
    /// Produces the whole response through `pageController`, in the order of the calls: the header,
    /// the script, the form tag, the hidden fields, one group of rows per activity type, and the
    /// footer buttons.
    /// </summary>
    public static void ShowFormTypes(PageController pageController)
    {
      // Both datasets start as null so that the catch blocks can test them before calling
      // `Dispose`.
      DataSet xDataSetActivityType = null;
      DataSet xDataSetApplication = null;

      //Parameters
      //----------
      int iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
      // -1 is the default used when the parameter is missing. Both ids are echoed back as hidden
      // fields, so the post keeps the process and activity context.
      int iActivityId = pageController.GetInt32HttpParameter("ID_ACTIVITY", -1);
      // Provenance parameter
      string strView = pageController.GetHttpParameter("VIEW", string.Empty);  //VIEW=LIST  if call from List
      // These two values decide whether the APPLICATION radio is checked or disabled. `strView`
      // alone also decides whether the ROUTE radio is disabled.
      string strActivityType = pageController.GetHttpParameter("ACTIVITY_TYPE", string.Empty);  //VIEW=LIST and ACTIVITY_TYPE=ACTIVITY  if call from List

      #region "objects"
      // One manager, built from the controller's provider name and connection string, serves both
      // the activity type query and the application query below.
      ProcessWorkflowsManager processManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      #endregion

      #region "page writing"            

      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowFormAddTitle"), false, false, true, "HTML 5", false, true, true, null);
      
      // `bClickButton` is set to true by both footer buttons. When it is true, the `beforeClose`
      // handler does not call `addNewActivity` after a button has already handled the close.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("var bClickButton");
      pageController.Write("bClickButton=false;");

      // `win_wfd` holds the parent's `$WFD` object, or null when there is no parent window. Every
      // later use of it checks for null first.
      pageController.Write("  var win_wfd = null; ");
      pageController.Write("  if(window.parent != null) { win_wfd = window.parent.$WFD;} ");
      // Gives the parent activity dialog the same localized title that the page header uses.
      pageController.Write("if(window.parent.$WFD_ACTIVITY != null) { window.parent.$WFD_ACTIVITY.dialog('option', 'title', \"" + pageController.GetLabel("ProcessWorkflowFormAddTitle") + "\"); } ");
      // Runs only when the dialog closes without either footer button. It then makes the same
      // `addNewActivity('false', ...)` call, with blank arguments, that the Cancel button makes.
      pageController.Write("function updateWfCanvasFlash () {");
      pageController.Write("  if (!bClickButton) { ");
      pageController.Write("    if (win_wfd != null) {");
      pageController.Write("      if (win_wfd.addNewActivity != null) {");
      pageController.Write("          win_wfd.addNewActivity('false',' ',' ',' ',' ');");
      pageController.Write("      }");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("}");
      // Index 0 of the `ID_ACTIVITY_TYPE` radio group is the first radio written. It therefore
      // matches the application choice only when APPLICATION is the first row in
      // `WFACTIVITY_TYPE`. An empty `ID_APPLICATION` value, which the placeholder option has,
      // blocks the post.
      pageController.Write("function verif() {");
      pageController.Write("  if ((document.getElementById('FORM_SAVE').ID_ACTIVITY_TYPE[0].checked) && (document.getElementById('FORM_SAVE').ID_APPLICATION.value=='')) {");
      pageController.Write("    alert( ");
      // Both labels go through `FormatUnicodeStringToHexa` before they are placed inside the
      // JavaScript string literals.
      pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormAddAlertApplication")) + "\", ");
      pageController.Write("        \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"");
      pageController.Write("    );");
      pageController.Write("    document.getElementById('FORM_SAVE').ID_APPLICATION.focus();");
      pageController.Write("    return false;");
      pageController.Write("  };");
      pageController.Write("  return true;");
      pageController.Write("}");
      // Enables the application control only while the first radio is checked, and clears
      // `ID_EXEC_TYPE` in that case. The subflow radios call this first and then set
      // `ID_EXEC_TYPE`, so their value is not overwritten.
      pageController.Write("function IsApplication() {");
      pageController.Write("	if (document.getElementById('FORM_SAVE').ID_ACTIVITY_TYPE[0].checked) {");
      pageController.Write("		document.getElementById('FORM_SAVE').ID_APPLICATION.disabled=false;");
      pageController.Write("		document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='';");
      pageController.Write("	} else {");
      pageController.Write("		document.getElementById('FORM_SAVE').ID_APPLICATION.disabled=true;");
      pageController.Write("	}");
      pageController.Write("}");
      // Resizes the parent dialog to `WinActivityWidth` by `WinActivityHeight` plus 62, then
      // submits the form. Because `form.submit()` does not fire the `onsubmit` handler, `verif` is
      // called here explicitly.
      pageController.Write("function add() {");
      pageController.Write("	if (verif()) {");
      pageController.Write("    var xCoord = " + WinActivityWidth + ";");
      pageController.Write("    var yCoord = " + (WinActivityHeight + 62) + ";");
      pageController.Write("    window.parent.$WFD_ACTIVITY.dialog('option', 'width', xCoord);");
      pageController.Write("    window.parent.$WFD_ACTIVITY.dialog('option', 'height', yCoord);");
      pageController.Write("    document.getElementById('FORM_SAVE').submit();");
      pageController.Write("    window.parent.$WFD_ACTIVITY.dialog({minWidth: xCoord, minHeight: yCoord});");
      pageController.Write("	}");
      pageController.Write("}");

      // updateWfCanvasFlash must only be called after the dialog window is closed.
      pageController.Write("      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){ updateWfCanvasFlash(); } }); ");

      // The handler just above is registered inside this script block, so it attaches to the
      // parent dialog as soon as the page loads.
      pageController.Write("</script>");
      pageController.Write("</head>");
      pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" >");
      pageController.Write("<table class=\"Header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\"><td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessWorkflowFormAddTitle") + "</span></td></tr>");
      pageController.Write("</table>");
      // The `onsubmit="return verif();"` attribute covers submits that do not go through `add()`.
      // The target `WinActivity` makes the response load in that frame.
      pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" target=\"WinActivity\" onsubmit=\"return verif();\">", false);
      // `QUERY=PROCESS_WORKFLOW_FORM` is posted along with the ids, so the next request carries
      // both the query and its context.
      pageController.RegisterHiddenField("QUERY", "PROCESS_WORKFLOW_FORM");
      pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
      pageController.RegisterHiddenField("ID_ACTIVITY", iActivityId);
      // `ID_EXEC_TYPE` starts empty. The asynchronous and synchronous subflow radios set it to
      // ASYNCHR or SYNCHR, and the other radios clear it.
      pageController.RegisterHiddenField("CLOSE", string.Empty);
      pageController.RegisterHiddenField("ID_EXEC_TYPE", string.Empty);
      pageController.RegisterHiddenField("PARTICIPANT_NAME", pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty));
      pageController.RegisterHiddenField("WINDOW_OPENER", pageController.GetHttpParameter("WINDOW_OPENER", string.Empty));
      // `VIEW` is read from the request again here; it gives the same value as `strView`.
      pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW", string.Empty));

      pageController.Write("<div class=\"DivContentBodyWrapper NoHeader\">");
      pageController.Write("<div class=\"DivContentBody\">");
      pageController.Write("<table class=\"ContentBody\" cellpadding=\"0\" cellspacing=\"0\">");

      #region "Activity type"
      // If this call throws, the dataset is never assigned, and the method ends after writing the
      // error message.
      try
      {
        xDataSetActivityType = processManager.GetActivityTypes();
      }
      catch (Exception e)
      {
        pageController.WriteErrorMessage(
          pageController.GetLabel("ErrorTitleUnexpectedError"),
          pageController.GetLabel("ErrorDescriptionUnexpectedError"),
          e);

        if (null != xDataSetActivityType) xDataSetActivityType.Dispose();
        // Returning here leaves the table, form and body without their closing tags.
        return;
      }

      // Radios appear in the row order of `WFACTIVITY_TYPE`. Label keys are built from a prefix
      // plus the type id, for example ROUTE gives `ProcessWorkflowFormAddLabelROUTE`.
      foreach (DataRow xRow in xDataSetActivityType.Tables["WFACTIVITY_TYPE"].Rows)
      {
        string strActivityTypeFromRow = DataAccess.GetStringFieldValue(xRow, "ID_ACTIVITY_TYPE", string.Empty);
        // The radio posts the type id unchanged. Both subflow radios therefore post SUBFLOW, and
        // only `ID_EXEC_TYPE` tells them apart.
        string strRadioButtonValue = strActivityTypeFromRow;

        switch (strActivityTypeFromRow)
        {
          case "APPLICATION":
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellValue\">");
            // The radio is disabled only when `VIEW` is not LIST and `ACTIVITY_TYPE` is not
            // ACTIVITY. For example, `VIEW=LIST` gives checked, and two empty parameters give
            // disabled.
            pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + strRadioButtonValue + "\" " +
              ((strView != "LIST" && strActivityType != "ACTIVITY") ? "disabled" : "checked")
              + " onClick=\"IsApplication();\">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabelSelection\">");
            pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + strActivityTypeFromRow) + "</span>");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellValue\" style=\"padding-left:0px;\">");

            // Keeps only applications with `ACTIVE` equal to Y and an app type outside INWEBHOOK
            // and NONINTERACTIVECLIENT. The `NotIn` value is passed as a list that is already
            // quoted and comma-separated.
            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal));
            filter.Add(new FilterCriteria("ID_APP_TYPE", "'INWEBHOOK','NONINTERACTIVECLIENT'", ComparisonOperators.NotIn));

            try
            {
              // Only these four columns are requested; the code below reads `NAME`,
              // `ID_APPLICATION` and `DEFAULTAPP`.
              xDataSetApplication = processManager.GetApplications(new string[] { "NAME", "ID_APPLICATION", "DEFAULTAPP", "ID_APP_TYPE" }, filter);
            }
            catch (Exception e)
            {
              pageController.WriteErrorMessage(
                pageController.GetLabel("ErrorTitleUnexpectedError"),
                pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                e);

              if (null != xDataSetApplication) xDataSetApplication.Dispose();
              // This return happens in the middle of a table row, after part of the activity type
              // rows have been written.
              return;
            }
            // With exactly one application there is no select. Its id goes into a hidden
            // `ID_APPLICATION` field, which passes `verif`, and its name is shown as plain text.
            // With zero applications, the select holds only the placeholder, so `verif` blocks the
            // post.
            if (xDataSetApplication.Tables["WFAPPLICATION"].Rows.Count == 1)
            {
              DataRow xRowSingleApplication = xDataSetApplication.Tables["WFAPPLICATION"].Rows[0];
              // A missing `ID_APPLICATION` column value becomes -1, which is posted as "-1".
              pageController.RegisterHiddenField("ID_APPLICATION", DataAccess.GetInt32FieldValue(xRowSingleApplication, "ID_APPLICATION", -1).ToString());
              pageController.Write("<span class=\"Label\"> " + DataAccess.GetStringFieldValue(xRowSingleApplication, "NAME", string.Empty) + "</span>");
            }
            else
            {
              pageController.Write("<select class=\"Select\" name=\"ID_APPLICATION\" style=\"width:185px\">");
              // The placeholder's empty value is exactly what `verif` treats as no application
              // chosen.
              pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessWorkflowFormSelect") + "</option>");

              foreach (DataRow xRowApplication in xDataSetApplication.Tables["WFAPPLICATION"].Rows)
              {
                // A row whose `DEFAULTAPP` is Y is preselected; a missing value counts as N. The
                // option value is the integer id, or -1 when it is missing.
                pageController.Write("<option "
                    + (DataAccess.GetStringFieldValue(xRowApplication, "DEFAULTAPP", "N").Equals("Y") ? "selected" : string.Empty)
                    + " value=\""
                    + DataAccess.GetInt32FieldValue(xRowApplication, "ID_APPLICATION", -1)
                    + "\">"
                    + DataAccess.GetStringFieldValue(xRowApplication, "NAME", string.Empty)
                    + "</option>");
              }
              pageController.Write("</select>");
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
            pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + strActivityTypeFromRow) + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            break;

          case "SUBFLOW":
            // A null `LicenseProperties` also hides both subflow choices, because the first test
            // short-circuits the whole condition.
            if (pageController.LicenseProperties != null && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Developer && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Workgroup)
            {          
              #region "Subflow - Call a process - asynchronous"
              pageController.Write("<tr class=\"Row\">");
              pageController.Write("<td class=\"CellValue\">");
              // Asynchronous subflow: calls `IsApplication` first, which disables the application
              // control, then sets `ID_EXEC_TYPE` to ASYNCHR.
              pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + strRadioButtonValue + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='ASYNCHR';\">");
              pageController.Write("</td>");
              pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
              // The label and info keys take the suffix "Independant" for this choice and
              // "Embedded" for the synchronous one.
              pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + strActivityTypeFromRow + "Independant") + "</span>");
              pageController.Write("</td>");
              pageController.Write("</tr>");
              pageController.Write("<tr class=\"Row\">");
              pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
              pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
              pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + strActivityTypeFromRow + "Independant") + "</span>");
              pageController.Write("</td>");
              pageController.Write("</tr>");
              #endregion

              #region "SubFlow - Call a process - synchronous"
              pageController.Write("<tr class=\"Row\">");
              pageController.Write("<td class=\"CellValue\">");
              // Synchronous subflow: same radio value as the asynchronous one, but `ID_EXEC_TYPE`
              // becomes SYNCHR.
              pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" value=\"" + strRadioButtonValue + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='SYNCHR';\">");
              pageController.Write("</td>");
              pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
              pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + strActivityTypeFromRow + "Embedded") + "</span>");
              pageController.Write("</td>");
              pageController.Write("</tr>");
              pageController.Write("<tr class=\"Row\">");
              pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
              pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
              pageController.Write("<span class=\"LabelLabelDescription\" >" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + strActivityTypeFromRow + "Embedded") + "</span>");
              pageController.Write("</td>");
              pageController.Write("</tr>");
               #endregion
            }
            break;

          // Every other type gets one radio and a description row. ROUTE is disabled unless `VIEW`
          // is LIST, whatever `ACTIVITY_TYPE` holds.
          default:
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellValue\">");
            pageController.Write("<input class=\"RadioButton\" type=\"radio\" name=\"ID_ACTIVITY_TYPE\" "
              + ((strView != "LIST" && strRadioButtonValue == "ROUTE") ? "disabled" : string.Empty)
              + " value=\"" + strRadioButtonValue + "\" onClick=\"IsApplication();document.getElementById('FORM_SAVE').ID_EXEC_TYPE.value='';\">");
            pageController.Write("</td>");
            pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
            pageController.Write("<span class=\"BoldLabel\">" + pageController.GetLabel("ProcessWorkflowFormAddLabel" + strActivityTypeFromRow) + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
            pageController.Write("<td class=\"CellLabelSelection\" colspan=\"2\">");
            pageController.Write("<span class=\"LabelDescription\">" + pageController.GetLabel("ProcessWorkflowFormAddInfo" + strActivityTypeFromRow) + "</span>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            break;
        }
      }
      #endregion

      // These tags close the content table and the two wrapper divs opened before the activity
      // type rows.
      pageController.Write("</table>");
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("</div>");
      pageController.Write("</div>");
      pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");

      pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
      // Cancel sets `bClickButton` first, so the `beforeClose` handler skips its own call. It then
      // makes the blank `addNewActivity` call itself and closes the dialog, but only when both
      // `$WFD_ACTIVITY` and `win_wfd` exist.
      pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonCancel") + "\" onclick=\"bClickButton=true; if(window.parent.$WFD_ACTIVITY != null){ if(win_wfd){ if (win_wfd.addNewActivity != null) { win_wfd.addNewActivity('false',' ',' ',' ',' '); }  window.parent.$WFD_ACTIVITY.dialog('close'); }} \"></input>");
      //return true ne fonctionne pas ici. Il faut appeler le scipt add.
      pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessWorkflowFormFooterButtonOk") + "\" onclick=\"bClickButton=true;add();\"></input>", false);
      // Closes the footer row, after which the form and the document are closed.
      pageController.Write("</td></tr>");
      pageController.Write("</table>");
      pageController.Write("</form>");
      pageController.Write("</body>");
      pageController.Write("</html>");
      #endregion
    }
    #endregion
  }
}
