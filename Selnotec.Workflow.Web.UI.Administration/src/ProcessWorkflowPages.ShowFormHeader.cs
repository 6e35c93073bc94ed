/*
 * Renders the opening part of the activity edit dialog for a process workflow: a client script
 * block, the closing head tag, the body tag, a hidden refresh form and, outside ADD mode, the row
 * of tabs. ShowFormHeader reads the process, activity, tab and parent page values from the
 * request, asks ProcessWorkflowsManager for the activity type and the process state, and writes
 * HTML through the PageController. The emitted confirmDataSave script ties the tabs to the forms:
 * it either submits FORM_SAVE after verif() or posts FORM_REFRESH with the chosen tab in QUERY,
 * which the next render reads back to mark that tab selected.
 */
using System;

using Selnotec.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessWorkflowPages
	{

    #region ShowFormHeader
    /// <summary>
    /// pageMode is compared with CommonRoutines.Mode values and its first three characters are
    /// taken with Substring, so it must be at least three characters long; any value starting with
    /// ADD counts as an add mode for the activity type lookup and the Parameters tab.
    /// </summary>
    private static void ShowFormHeader(PageController pageController, string pageMode)
		{
      // Stays null in add modes, so the Parameters tab is then written as a disabled link.
      string activityCategory = null;

      // The tab name comes back through the QUERY field of FORM_REFRESH, is written again into
      // that hidden field below, and decides which tab gets the selected class.
      string currentTabName = pageController.GetHttpParameter(CommonRoutines.QUERY, string.Empty);
      // -1 stands for an absent id; it is still forwarded unchanged into the hidden fields.
      int idProcess = pageController.GetInt32HttpParameter(CommonRoutines.ID_PROCESS, -1);
      int idActivity = pageController.GetInt32HttpParameter(CommonRoutines.ID_ACTIVITY, -1);
      string participantName = pageController.GetHttpParameter("PARTICIPANT_NAME", string.Empty);
      // Parent page ids default to 1 and are only passed through to FORM_REFRESH.
      int parentPageId = pageController.GetInt32HttpParameter(CommonRoutines.PARENT_PAGE, 1);
      int parentPageId2 = pageController.GetInt32HttpParameter(CommonRoutines.PARENT2_PAGE, 1);

      ProcessWorkflowsManager manager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      if (pageMode.Substring(0, 3) == "ADD")
				pageController.GetLabel("ProcessWorkflowFormAddHeaderExtraTitle");
      else
      {
        pageController.GetLabel("ProcessWorkflowFormEditHeaderExtraTitle");

        // The activity type is only used to decide whether the Parameters tab is active; only
        // APPLICATION and SUBFLOW enable it.
        activityCategory = manager.GetProcessActivityType(idProcess, idActivity);
      }
      pageController.Write("<script type=\"text/javascript\">");
      // blnDataChange is declared in every mode; confirmDataSave reads it to choose between asking
      // to save and navigating at once.
      pageController.Write("var blnDataChange = false;");
      // confirmDataSave is emitted only for modes other than ADD and ADDINFO; in ADDINFO the tabs
      // are disabled links, so nothing calls it there.
      if (pageMode != CommonRoutines.Mode.ADD && pageMode != CommonRoutines.Mode.ADDINFO)
			{
        pageController.Write("function confirmDataSave(strCategory, blnCloseWindow){");
        pageController.Write("\tif(blnDataChange==true){");
        pageController.Write("      $.confirm(");
        // Both labels pass through StringsHelper.FormatUnicodeStringToHexa before being placed
        // inside double-quoted JavaScript literals.
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFormConfirmSave")) + "\" , ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmSave")) + "\" , ");
        // Confirm callback: with blnCloseWindow false it validates with verif() and submits
        // FORM_SAVE with CLOSE empty and TAB_DISPLAY set to the requested tab.
        pageController.Write("          function(){ ");
        pageController.Write("\t\t\t    if (!blnCloseWindow){");
        pageController.Write("\t\t\t    \tif(verif()){");
        pageController.Write("\t\t\t    \t\tblnDataChange=false;");
        pageController.Write("\t\t\t    \t\tstrClickButton='true';");
        pageController.Write("\t\t\t    \t\tstrSaveActivity='true';");
        pageController.Write("\t\t\t    \t\tdocument.getElementById('FORM_SAVE').CLOSE.value='';");
        pageController.Write("\t\t\t    \t\tdocument.getElementById('FORM_SAVE').TAB_DISPLAY.value=strCategory;");
        pageController.Write("\t\t\t    \t\tdocument.getElementById('FORM_SAVE').submit();");
        pageController.Write("\t\t\t    \t}");
        // When closing, the dialog's beforeClose handler is replaced by an empty function before
        // the submit, and CLOSE is set to Y instead of a tab being chosen.
        pageController.Write("\t\t\t    }else{");
        pageController.Write("\t\t\t    \tif(verif()){");
        pageController.Write("\t\t\t    \t\tblnDataChange=false;");
        pageController.Write("\t\t\t    \t\tstrClickButton='false';");
        pageController.Write("\t\t\t    \t\tstrSaveActivity='false';");
        pageController.Write("                      window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
        pageController.Write("\t\t\t    \t\tdocument.getElementById('FORM_SAVE').CLOSE.value='Y';");
        pageController.Write("\t\t\t    \t\tdocument.getElementById('FORM_SAVE').submit();");
        pageController.Write("\t\t\t    \t}");
        pageController.Write("\t\t\t    }");
        pageController.Write("\t\t    }, ");
        // Decline callback: changes are dropped; without closing, FORM_REFRESH is posted with
        // QUERY set to the tab, otherwise the canvas is updated and the dialog closed after its
        // beforeClose handler is emptied.
        pageController.Write("          function(){ ");
        pageController.Write("\t\t\t    if (!blnCloseWindow){");
        pageController.Write("\t\t\t    \tblnDataChange=false;");
        pageController.Write("\t\t\t    \tdocument.getElementById('FORM_REFRESH').QUERY.value=strCategory;");
        pageController.Write("\t\t\t    \tdocument.getElementById('FORM_REFRESH').submit();");
        pageController.Write("\t\t\t    }");
        pageController.Write("\t\t\t    else{");
        pageController.Write("\t\t\t    \tstrClickButton='false';");
        pageController.Write("                  strSaveActivity='false';");
        pageController.Write("                  updateWfCanvasFlash();  ");
        pageController.Write("                  window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
        pageController.Write("                  window.parent.$WFD_ACTIVITY.dialog('close');");
        pageController.Write("\t\t\t    }");
        // Only when PARTICIPANT_NAME was supplied does declining also call
        // win_wfd.cancelActivityParticipantUpdate.
        if (!string.IsNullOrEmpty(participantName))
        {
          pageController.Write("         win_wfd.cancelActivityParticipantUpdate('true');");
        }
        pageController.Write("\t\t    } ");
        pageController.Write("      );");
        // No pending changes: the same navigation as declining, without the participant cancel
        // call.
        pageController.Write("\t}else{");
        pageController.Write("\t\tif (!blnCloseWindow){");
        pageController.Write("\t\t\tblnDataChange=false;");
        pageController.Write("\t\t\tdocument.getElementById('FORM_REFRESH').QUERY.value=strCategory;");
        pageController.Write("\t\t\tdocument.getElementById('FORM_REFRESH').submit();");
        pageController.Write("\t\t}");
        pageController.Write("      else {");
        pageController.Write("\t\t\tblnDataChange=false;");
        pageController.Write("          strClickButton='false';strSaveActivity='false';");
        pageController.Write("          updateWfCanvasFlash();");
        pageController.Write("          window.parent.$WFD_ACTIVITY.dialog({ beforeClose : function(){} }); ");
        pageController.Write("          window.parent.$WFD_ACTIVITY.dialog('close');");
        pageController.Write("\t\t}");
        pageController.Write("\t}");
        pageController.Write("}");
      }
      pageController.Write("</script>");

      // Closes the head element, so the head content must already be written when this method
      // runs.
      pageController.Write("</head>");
      string onLoadBody = string.Empty;
      // Example: in EDIT mode on a read-only process whose ID_PROCESS_STATUS is ACTIVE the body
      // gets onload="init()"; in every other EDIT or ADDINFO case the handler also focuses the
      // NAME field of FORM_SAVE.
      if (pageMode == CommonRoutines.Mode.ADDINFO || pageMode == CommonRoutines.Mode.EDIT)
      {
        onLoadBody = " onload=\"init()";
        // The conditional operator binds looser than &&, so the whole read-only-and-ACTIVE test
        // selects the empty string; GetProcess is queried only when IsProcessReadOnly is true, and
        // then the first row of its first table is read.
        onLoadBody += manager.IsProcessReadOnly(idProcess) && DataAccess.GetStringFieldValue(manager.GetProcess(idProcess, new string[] {"ID_PROCESS_STATUS"}, false).Tables[0].Rows[0], "ID_PROCESS_STATUS").Equals("ACTIVE") ? string.Empty : ";document.getElementById('FORM_SAVE').NAME.focus();";
        onLoadBody += "\"";
      }

      pageController.Write("<body id=\"DialogWithHeaderTabs\" class=\"AdminDialogPage ProcessWorkflowDialogPage DialogWithHeaderBodyFooter\" " + onLoadBody + ">");

      //
      // REFRESH THE COMPLETE PAGE
      //
      pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">");

      // These hidden fields echo the current request, so a FORM_REFRESH post keeps the same
      // process, activity, view and parent pages while only QUERY changes.
      pageController.RegisterHiddenField(CommonRoutines.QUERY, currentTabName);
      pageController.RegisterHiddenField(CommonRoutines.ID_PROCESS, idProcess);
      pageController.RegisterHiddenField(CommonRoutines.ID_ACTIVITY, idActivity);
      pageController.RegisterHiddenField(CommonRoutines.WINDOW_OPENER, pageController.GetHttpParameter(CommonRoutines.WINDOW_OPENER, string.Empty));
      pageController.RegisterHiddenField(CommonRoutines.ACTIVITY_ICON_SIZE, pageController.GetHttpParameter(CommonRoutines.ACTIVITY_ICON_SIZE, string.Empty));
      pageController.RegisterHiddenField(CommonRoutines.VIEW, pageController.GetHttpParameter(CommonRoutines.VIEW));
      pageController.RegisterHiddenField(CommonRoutines.PARENT_PAGE, parentPageId);
      pageController.RegisterHiddenField(CommonRoutines.PARENT2_PAGE, parentPageId2);
      pageController.Write("</form>");

      // In ADD mode the page ends after the refresh form and shows no tab row.
      if (pageMode == CommonRoutines.Mode.ADD)
        return;

      pageController.Write("<table class=\"HeaderWithTabs\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");

      pageController.Write("<td class=\"CellTabs\">");
			//
			// TAB MENU
			//
      pageController.Write("<table class=\"TableTabs\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellTab\" style=\"padding-top:1px\">");

      pageController.Write("<ul class=\"Tab\" id='Tab'>");
      // Each enabled tab link sets strSaveActivity and calls confirmDataSave with its tab name and
      // false; in ADDINFO mode the tab is a DisabledLink with no handler.
      pageController.Write("<li " + (currentTabName == "PROCESS_WORKFLOW_FORM" ? "class=\"selected\"" : "") + "><a class=\"" + (pageMode != CommonRoutines.Mode.ADDINFO ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuGeneralInformation") + "</a></li>", false);

      // The Parameters tab is clickable only for APPLICATION or SUBFLOW activities outside add
      // modes, and the inner ADDINFO check still disables it; otherwise it is a DisabledLink that
      // can still show as selected when QUERY names it.
      if (!pageMode.Substring(0, 3).Equals("ADD") && (activityCategory == "APPLICATION" || activityCategory == "SUBFLOW"))
        pageController.Write("<li " + (currentTabName == "PROCESS_WORKFLOW_FORM_PARAM" ? "class=\"selected\"" : "") + "><a class=\"" + (pageMode != CommonRoutines.Mode.ADDINFO ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_PARAM',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuParameters") + "</a></li>", false);
      else
        pageController.Write("<li " + (currentTabName == "PROCESS_WORKFLOW_FORM_PARAM" ? "class=\"selected\"" : "") + "><a class=\"DisabledLink\">" + pageController.GetLabel("ProcessWorkflowFormMenuParameters") + "</a></li>", false);

      // Next actions and Notifications follow the same enabled or disabled rule as the general
      // information tab.
      pageController.Write("<li " + (currentTabName == "PROCESS_WORKFLOW_FORM_TRANSITION" ? "class=\"selected\"" : "") + "><a class=\"" + (pageMode != CommonRoutines.Mode.ADDINFO ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_TRANSITION',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuNextActions") + "</a></li>", false);
      pageController.Write("<li " + (currentTabName == "PROCESS_WORKFLOW_FORM_NOTIFY" ? "class=\"selected\"" : "") + "><a class=\"" + (pageMode != CommonRoutines.Mode.ADDINFO ? "Link\" href=\"#\" onclick=\"javascript:{strSaveActivity='true';confirmDataSave('PROCESS_WORKFLOW_FORM_NOTIFY',false);}" : "DisabledLink") + "\">" + pageController.GetLabel("ProcessWorkflowFormMenuNotifications") + "</a></li>", false);
      pageController.Write("</ul>");

      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("</td>");

      pageController.Write("</tr>");
      // Closes the outer header table; the body element stays open for the content written after
      // this header.
      pageController.Write("</table>");
    }
    #endregion
  }
}
