/*
 * Writes the opening of the process form designer page: an inline script, the close of the head,
 * the header with locators and tabs, and the hidden forms and dialog containers that the page's
 * scripts post or open. Request parameters are read first with defaults. The folder and process
 * ids are then resolved through ProcessDataManager into display names and the process status.
 * Those values drive the locator text, the state of the Test command and the hidden fields echoed
 * into each form. The markup is written in document order, so this method must run while the
 * page's head element is still open, because it closes the head and opens the body.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Web;
  using Selnotec.My.Data;
  using Selnotec.My.Text;
  using Selnotec.Security;
  using Selnotec.Web.UI;
  using Selnotec.Workflow.Processes.Design;
  using Selnotec.Workflow.Processes.Runtime;
  using Selnotec.Workflow.Security;

  /// <summary>
  /// Provide methods to show process form design pages.
  /// </summary>
  public partial class ProcessFormPages
  {


    /// <summary>
    /// Displays the header.
    /// </summary>
    /// <param name="pageController">The page controller.</param>
    private static void ShowHeader(PageController pageController)
    {
      // Stays empty unless the folder query finds a row; it is used both as levelLinks entry 1 and
      // as the text of the locator link.
      string folderLocator = string.Empty;

      // Receives the process name and then a version suffix, so it is never empty by the time it
      // is shown.
      string processLocator = string.Empty;

      // Declared outside the try so the catch block can dispose a DataSet that was returned before
      // the failure.
      DataSet dataSet = null;

      DataSet processDataSet = null;

      // PARENT_PAGE of this request becomes ABSOLUTE_PAGE in FORM_PROCESS and PARENT_PAGE in
      // FORM_REDIRECT, and PARENT2_PAGE is carried the same way. This keeps the list pages' paging
      // position when the user navigates back.
      int currentPage = pageController.GetInt32HttpParameter("PARENT_PAGE", 1);

      int parentCurrentPage = pageController.GetInt32HttpParameter("PARENT2_PAGE", 1);

      // -1 is the "not given" marker for both ids and is tested below to skip the database
      // lookups.
      int processFolderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);

      int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);

      // Defaults to 1, so a request without VERSION still gets the " v1" suffix below.
      int version = pageController.GetInt32HttpParameter("VERSION", 1);

      // Only the exact value "Y" turns either mode on. Any other value, including none, leaves it
      // off.
      bool fullScreen = pageController.GetHttpParameter("FULL_SCREEN") == "Y";

      bool fullfullScreen = pageController.GetHttpParameter("FULL_FULL_SCREEN") == "Y";

      // Not used in the header itself, only passed on through FORM_REDIRECT.
      string view = pageController.GetHttpParameter("VIEW", string.Empty);

      // Create an instance of the data access class
      ProcessDataManager processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      #region client-side cache

      // Client-side helpers that the designer scripts call. They are emitted before the head
      // closes.
      pageController.Write("<script type=\"text/javascript\">");

      // imagesFolderPath is emitted again in the dialog script further down with the same value.
      pageController.Write("var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

      pageController.Write("var LabelsFullScreen = new Array();");

      // Labels pass through StringsHelper.FormatUnicodeStringToHexa before being placed inside
      // double-quoted JavaScript literals.
      pageController.Write("LabelsFullScreen[\"ProcessWorkflowFlashToolTipMaximizeCanvas\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipMaximizeCanvas")) + "\";");

      pageController.Write("LabelsFullScreen[\"ProcessWorkflowFlashToolTipDefaultCanvas\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipDefaultCanvas")) + "\";");

      // Reposts FORM_REFRESH, which reloads this same designer page with the current ids, version,
      // filters and screen modes.
      pageController.Write("function refreshPage() {");

      pageController.Write("    document.getElementById('FORM_REFRESH').submit();");

      pageController.Write("}");

      // Auto-save is routed to the editor frame when one exists, and otherwise to an autoSave
      // function in this page.
      pageController.Write("function launchAutoSave() {");

      // FORM_EDITOR is expected to be a frame, since its contentWindow is used to call autoSave
      // inside it.
      pageController.Write("  if (document.getElementById('FORM_EDITOR') != null) {");

      pageController.Write("    document.getElementById('FORM_EDITOR').contentWindow.autoSave();");

      pageController.Write("  }");
      pageController.Write("  else {");

      pageController.Write("    autoSave();");

      pageController.Write("  }");

      pageController.Write("}");

      // In the shown script, the Test command only triggers an auto-save.
      pageController.Write("function runTest() {");

      pageController.Write("  launchAutoSave();");

      pageController.Write("}");

      pageController.Write("</script>");
      #endregion

      // Holds three entries in order: the folders-list link pair, the folder locator pair and the
      // process locator as a plain string. Entry 2 is read back by index for the title.
      ArrayList levelLinks;

      // Each link pair is {label, javascript href}. The href retargets FORM_FILTER with a new
      // QUERY and sort order before submitting it.
      levelLinks = new ArrayList { new[] { pageController.GetLabel("LocatorFolders"), "javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME';document.getElementById('FORM_FILTER').submit();}" } };

      #region manage locators for folder and process

      // The folder name is looked up only when an ID_FOLDER was posted.
      if (processFolderId != -1)
      {
        try
        {
          FilterCriteriaCollection filter = new FilterCriteriaCollection();
          filter.Add(new FilterCriteria("ID_FOLDER", processFolderId, ComparisonOperators.Equal));
          // Only NAME is requested, filtered to the single folder whose ID_FOLDER equals the
          // posted id.
          dataSet = processDataManager.GetProcessFolders(new string[] { "NAME" }, filter);

          // An id that matches no row gives an empty locator instead of an error.
          if (dataSet.Tables["WFFOLDER"].Rows.Count > 0)
            folderLocator = DataAccess.GetStringFieldValue(dataSet.Tables["WFFOLDER"].Rows[0], "NAME", string.Empty);
          else
            folderLocator = string.Empty;

          // The DataSet is disposed on the success path here and on the failure path in the catch
          // block.
          dataSet.Dispose();
        }
        catch (Exception objException)
        {
          // dataSet is null if GetProcessFolders itself threw, hence the check before disposing.
          if (dataSet != null)
            dataSet.Dispose();

          // Any failure becomes a generic Exception with the localized unexpected-error text, and
          // the original exception is kept as InnerException.
          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), objException);
        }
      }
      else
        folderLocator = string.Empty;

      // Added even when folderLocator is empty, so the index positions in levelLinks do not shift.
      levelLinks.Add(new[] { folderLocator, "javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME, VERSION';document.getElementById('FORM_FILTER').submit();}" });

      // Loads the process name and status only when an ID_PROCESS was posted, using the same
      // dispose-and-wrap error handling as the folder lookup.
      if (processId != -1)
      {
        try
        {
          // Requests NAME and ID_PROCESS_STATUS from the WFPROCESS table. The false argument is
          // passed unchanged.
          processDataSet = processDataManager.GetProcess(processId, new string[] { "NAME", "ID_PROCESS_STATUS" }, false);

          if (processDataSet.Tables["WFPROCESS"].Rows.Count > 0)
          {
            processLocator = DataAccess.GetStringFieldValue(processDataSet.Tables["WFPROCESS"].Rows[0], "NAME", string.Empty);
            // processStatusId is not a local of this method. The value set here is compared with
            // "TEST" when the Test command is written.
            processStatusId = DataAccess.GetStringFieldValue(processDataSet.Tables["WFPROCESS"].Rows[0], "ID_PROCESS_STATUS");
          }
          else
          {
            processLocator = string.Empty;
            // A missing process row clears the status, which leaves the Test command disabled.
            processStatusId = string.Empty;
          }

          processDataSet.Dispose();
        }
        catch (Exception objException)
        {
          if (processDataSet != null)
            processDataSet.Dispose();

          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), objException);
        }
      }
      else
        processLocator = string.Empty;

      // With the default VERSION of 1 the suffix is always added. For example, a process named
      // Expense with VERSION=3 gives "Expense v3", and with no ID_PROCESS the result is " v1".
      if (version > -1)
      {
        processLocator = processLocator + " v" + version.ToString();
      }

      // Stored as a plain string rather than a pair, so the title can read it with "as string".
      levelLinks.Add(processLocator);

      #endregion

      #region process form designer header

      // An IE conditional comment narrows the toolbar select boxes for IE versions below 9 only.
      pageController.Write("<!--[if lt IE 9]>");
      pageController.Write("<style>");
      pageController.Write(".AdminPage .FormEditorToolBar .Row .Item .Select { width:140px; }");
      pageController.Write("</style>");
      pageController.Write("<![endif]-->");
      // Closes the head opened before this method. Everything after this point is body content.
      pageController.Write("</head>");

      // Scripts and stylesheets may select the body through its id BodyFormDesigner.
      pageController.Write("<body id=\"BodyFormDesigner\" class=\"AdminPage\">");

      // this form is used to navigate between pages of a folder
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      // FORM_FOLDERS posts back to the folder list and keeps only the folder filter.
      pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");
      pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.Write("</form>");

      // this form is used to navigate between pages of a folder
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      // FORM_PROCESS returns to the process list of this folder. The locator link submits it.
      pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");
      // The id is posted even when it is -1, that is, when no folder was given.
      pageController.RegisterHiddenField("ID_FOLDER", processFolderId);
      // The designer's PARENT_PAGE is restored as the list's ABSOLUTE_PAGE, and PARENT2_PAGE moves
      // up to become PARENT_PAGE.
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", currentPage);
      pageController.RegisterHiddenField("PARENT_PAGE", parentCurrentPage);
      pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.Write("</form>");

      pageController.Write("<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");
      // FULL_FULL_SCREEN hides the whole header body, including the tabs. FULL_SCREEN below hides
      // only the locator and title rows.
      pageController.Write("<tbody " + (fullfullScreen ? " style =\"display: none;\"" : string.Empty) + "> ");

      // locators row
      if (levelLinks.Count != 1)
      {
        // This row is also hidden in full-screen mode.
        pageController.Write("<tr class=\"Row\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");
        pageController.Write("<td class=\"Locator\">", false);
        // Folder names come from the database, so they are HTML-encoded before being written as
        // link text.
        pageController.Write("<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\">" + HttpUtility.HtmlEncode(folderLocator) + "</a>");
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      // title row
      pageController.Write("<tr class=\"RowTitle\"" + (fullScreen ? " style=\"display: none;\"" : string.Empty) + ">");
      // Shows levelLinks[2], the process name with its version suffix, HTML-encoded.
      pageController.Write("<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + HttpUtility.HtmlEncode(levelLinks[2] as string) + "</span></td>");
      pageController.Write("</tr>");

      // tabs row
      pageController.Write("<tr class=\"Row\">");
      // colspan 2 spans the tab cell and the options cell written inside the nested table.
      pageController.Write("<td class=\"CellTabs\" colspan=\"2\">");

      pageController.Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellTab\">", false);
      pageController.Write("<ul class=\"Tab\" id='Tab'>", false);
      // Every tab sets QUERY on FORM_REDIRECT and submits it, so all tabs carry the same folder,
      // process, version, paging and filter fields.
      pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DEFINITION_FORM';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuInformation") + "</a></li>", false);
      pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_PARTICIPANT_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuParticipant") + "</a></li>", false);
      pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DATA_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuData") + "</a></li>", false);
      // This tab is marked selected. Its ChangeIndicator span holds an asterisk that the page's
      // scripts can show when there are unsaved changes.
      pageController.Write("<li class=\"selected\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuForm") + "<span class=\"ChangeIndicator\" id=\"ChangeIndicator\">*</span></a></li>", false);
      pageController.Write("<li><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();}\">" + pageController.GetLabel("ProcessMenuActivity") + "</a></li>", false);
      pageController.Write("</ul></td>");

      // commands on the right of locator
      pageController.Write("<td class=\"CellOptions\">", false);

      // The fullscreen attribute records the current state. Both labels are passed to
      // toggleFullScreenForm so the client can switch the link text without a reload, while the
      // initial text follows FULL_SCREEN.
      pageController.Write("<a class=\"Link\" id=\"BTN_FULL_SCREEN\" fullscreen=\"" + (fullScreen ? "on" : "off") + "\" href =\"#\" onclick=\"javascript:{toggleFullScreenForm($(this), '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuExitFullScreen")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuFullScreen")) + "');}\">" + (fullScreen ? pageController.GetLabel("ProcessMenuExitFullScreen") : pageController.GetLabel("ProcessMenuFullScreen")) + "</a>", false);

      // report() is expected to be defined by scripts loaded elsewhere on the page.
      pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{report();}\">" + pageController.GetLabel("ProcessMenuReport") + "</a>", false);

      // A form designer dedicated to test the current process form
      if (processStatusId != "TEST")
        pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
      else
      {
        // Test becomes a live link only when the process status is exactly "TEST" and the current
        // user is a requester of the process. In every other case it is written as a disabled
        // span.
        if (pageController.CurrentUserIdentity.IsMemberOfProcessRequester(processId))
          pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{runTest();}\">" + pageController.GetLabel("ProcessMenuTest") + "</a>", false);
        else
          pageController.Write("<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
      }
      pageController.Write("</td>");

      pageController.Write("</tr>");
      pageController.Write("</tbody>");
      pageController.Write("</table>");
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      #endregion

      #region PageForms
      // this form is used to set a filter for folders
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      // FORM_FILTER targets this designer again. The levelLinks hrefs overwrite its QUERY and
      // SORTBY values before submitting it.
      pageController.RegisterHiddenField("QUERY", "PROCESS_FORM_DESIGN");
      pageController.RegisterHiddenField("ID_FOLDER", processFolderId);
      pageController.RegisterHiddenField("ID_PROCESS", processId);
      pageController.RegisterHiddenField("VERSION", version);
      pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.RegisterHiddenField("FULL_FULL_SCREEN", pageController.GetHttpParameter("FULL_FULL_SCREEN"));
      pageController.Write("</form>");

      // Same fields as FORM_FILTER, but used only by refreshPage(), so QUERY always stays
      // PROCESS_FORM_DESIGN.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      pageController.RegisterHiddenField("QUERY", "PROCESS_FORM_DESIGN");
      pageController.RegisterHiddenField("ID_FOLDER", processFolderId);
      pageController.RegisterHiddenField("ID_PROCESS", processId);
      pageController.RegisterHiddenField("VERSION", version);
      pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.RegisterHiddenField("FULL_FULL_SCREEN", pageController.GetHttpParameter("FULL_FULL_SCREEN"));
      pageController.Write("</form>");
      // this form is used to sent a redirect request
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
      // Left empty because each tab link sets QUERY just before submitting.
      pageController.RegisterHiddenField("QUERY", string.Empty);
      pageController.RegisterHiddenField("ID_FOLDER", processFolderId);
      pageController.RegisterHiddenField("ID_PROCESS", processId);
      pageController.RegisterHiddenField("PARENT_PAGE", currentPage);
      pageController.RegisterHiddenField("PARENT2_PAGE", parentCurrentPage);
      pageController.RegisterHiddenField("VERSION", version);
      pageController.RegisterHiddenField("VIEW", view);
      // These three fields start empty and are for scripts to fill before a redirect.
      pageController.RegisterHiddenField("REFRESH_XPDL_INTO_DB", string.Empty);
      pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.RegisterHiddenField("FULL_FULL_SCREEN", pageController.GetHttpParameter("FULL_FULL_SCREEN"));
      pageController.RegisterHiddenField("SHOW_SUBPROCESS_PARENT", string.Empty);
      pageController.RegisterHiddenField("ACTIVITY_NAME", string.Empty);
      pageController.Write("</form>");

      // Posts to show.aspx in a window or frame named WFGEN_TEST, starting the process identified
      // by P.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_TEST\" action=\"../show.aspx\" method=\"POST\" target=\"WFGEN_TEST\">", false);
      pageController.RegisterHiddenField("QUERY", "START");
      pageController.RegisterHiddenField("P", processId);
      pageController.Write("</form>");

      #region DIALOGs
      // The version query string on the stylesheet URL changes with each application version, so
      // browsers fetch the new file instead of a cached one.
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

      // Empty hidden containers. The script below turns each one into a dialog, so they must be
      // written before that script runs.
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

      // This script runs as soon as it is parsed, which is why it comes after all the dialog divs
      // it selects.
      pageController.Write("<script type=\"text/javascript\">");

      // Same value as the imagesFolderPath emitted at the top of the page.
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

      pageController.Write("  var LabelsPopup = new Array();");

      // Button captions for the alert and confirm popups use the same hex formatting as the
      // full-screen labels.
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");

      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");

      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonYes")) + "\";");

      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonNo")) + "\";");

      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");

      // Resets the dialog handles before they are created. The participant, alert and confirm
      // handles are not included in this reset.
      pageController.Write("  $WFD_ACTIVITY = null; $WFD_HELP_TEXT_DIALOG = null; $WFD_PARAMETER_EDIT = null; $WFD_PARAMETER_EDIT_BROWSE = null; $WFD_CONDITION = null; $WFD_EMAIL_CONTENT = null; $WFD_REPORT = null;");

      // $WFD points to the parent window, which the dialog scripts can use when the page is shown
      // inside a frame.
      pageController.Write("  $WFD = window.parent;");

      pageController.Write("  $WFD_SHOW_FORM_DOC = null;");

      // autoOpen false creates each dialog hidden, so it opens only when a script calls it.
      pageController.Write("  $WFD_ACTIVITY = $(\"#WFD_ACTIVITY\").dialog({ autoOpen : false  })");

      pageController.Write("  $WFD_HELP_TEXT_DIALOG = $(\"#WFD_HELP_TEXT_DIALOG\").dialog({ autoOpen : false  });");

      pageController.Write("  $WFD_PARAMETER_EDIT = $(\"#WFD_PARAMETER_EDIT\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_PARAMETER_EDIT_BROWSE = $(\"#WFD_PARAMETER_EDIT_BROWSE\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_CONDITION = $(\"#WFD_CONDITION\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_EMAIL_CONTENT = $(\"#WFD_EMAIL_CONTENT\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_PARTICIPANT = $(\"#WFD_PARTICIPANT\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_PARTICIPANT_LVL2 = $(\"#WFD_PARTICIPANT_LVL2\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");

      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");

      pageController.Write("</script>");
      #endregion

      #endregion
    }
  }
}
