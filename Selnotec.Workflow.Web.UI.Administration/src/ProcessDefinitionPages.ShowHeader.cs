/*
 * Writes the top of a process definition admin page. It closes the head with a small jQuery
 * script, opens the body and renders a header table: a locator row with the folder link, a title
 * row with the process name, a tab strip and option links for full screen, report and test.
 * Request parameters are read once at the start and written back into hidden-field forms
 * (FORM_FOLDERS, FORM_PROCESS, FORM_FILTER, FORM_REFRESH, FORM_REDIRECT, FORM_TEST), so the next
 * request keeps paging, filter and full-screen state. The header links submit those forms from
 * JavaScript. In EDIT mode the process status and built-in form flag are loaded from the database
 * before anything is written.
 */
using System;
using System.Data;
using System.Collections;
using System.Net;

using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Text;

using Selnotec.Workflow;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow.Web.UI.Administration
{
  /// <summary>
  /// Process Definition pages declaration
  /// </summary>
  public partial class ProcessDefinitionPages
  {
    /// <summary>
    /// Display header
    /// </summary>
    /// <param name="pageMode">"NEW" or "EDIT"</param>
    private static void ShowHeader(PageController pageController, string pageMode)
    {
      // Stays null in NEW mode, so the status check further down never enables the Test link for a
      // new process.
      string          sProcessStatus = null;
      // Both names are assigned on every branch below before use. They end up as empty strings
      // when no id was passed or no row was found.
      string          sFolderName,
                      sProcessName;
      // True in NEW mode; in EDIT mode it is true only when the process's BUILTIN_FORM column is
      // "Y". It decides whether the Form tab is written at all.
      bool            bShow_FORM_SWITCH_ITEM;
      DataSet         dsFolder  = null,
                      dsProcess = null;
      // A missing ID_FOLDER or ID_PROCESS gives -1, which the checks below treat as "no folder" or
      // "no process". Pages and version default to 1.
      int             iAbsolutePage   = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE",   1),
                      iParentPage     = pageController.GetInt32HttpParameter("PARENT_PAGE",     1),
                      iIdFolder       = pageController.GetInt32HttpParameter("ID_FOLDER",       -1),
                      iIdProcess      = pageController.GetInt32HttpParameter("ID_PROCESS",      -1),
                      iVersion        = pageController.GetInt32HttpParameter("VERSION",         1);
      // VIEW has no default and is only echoed into FORM_REDIRECT. SORTBY and ORDER default to
      // NAME and ASC and go into FORM_FILTER.
      string          sView           = pageController.GetHttpParameter("VIEW"),
                      sSortBy         = pageController.GetHttpParameter("SORTBY",               "NAME"),
                      sOrder          = pageController.GetHttpParameter("ORDER",                "ASC"),
                      sFullScreen     = pageController.GetHttpParameter("FULL_SCREEN");
      // Only the exact value "Y" turns full screen on; a missing or any other value means off.
      bool            bFullScreen     = sFullScreen == "Y";
      // Holds the breadcrumb entries. Index 0 is a label/script pair for the folder list, index 1
      // a folder name/script pair, and index 2 the process name as a plain string, which the title
      // cell reads back by index.
      ArrayList       alLocationOrder = new ArrayList();
      // One manager, built from the controller's provider name and connection string, serves every
      // query in this method.
      ProcessDefinitionsManager
                      dm = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      // EDIT mode needs the process row to exist: Rows[0] is read without a row-count check.
      if (pageMode == "EDIT") {
        // Only the status and built-in form columns are requested; no filters or sort are passed.
        DataSet dsdefProcess = dm.GetProcess(iIdProcess, new string[]{"ID_PROCESS_STATUS", "BUILTIN_FORM"}, null, null);
        sProcessStatus  = DataAccess.GetStringFieldValue(dsdefProcess.Tables["WFPROCESS"].Rows[0], "ID_PROCESS_STATUS");
        bShow_FORM_SWITCH_ITEM = DataAccess.GetStringFieldValue(dsdefProcess.Tables["WFPROCESS"].Rows[0], "BUILTIN_FORM") == "Y";
      }
      else bShow_FORM_SWITCH_ITEM = true;

      // On document ready, the script checks whether the full-screen button carries
      // fullscreen="on". If so, it sets the top window title to the top document's wfgtitle
      // attribute, " - " and the text of the LocatorLevel2 span written below. The script relies
      // on jQuery ($) being loaded earlier in the head.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("$(document).ready(function() {");
      pageController.Write("  if ($('#BTN_FULL_SCREEN').attr('fullscreen') == 'on') {");
      pageController.Write("    var $topDocument = $(top.document);");
      pageController.Write("    top.document.title =  $topDocument.attr('wfgtitle') + ' - ' + $('#LocatorLevel2').text();");
      pageController.Write("  }");
      pageController.Write("});");
      pageController.Write("</script>");
      // Closes a head element opened by the caller, so this method must be called while the page
      // output is still inside the head.
      pageController.Write("</head>");
      pageController.Write("<body id=\"BodyProcessPages\" class=\"AdminPage\">");

      // Section to show (the list of folders menu item) if defined
      alLocationOrder.Add(new string[]{pageController.GetLabel("LocatorFolders"), @"javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME';document.getElementById('FORM_FILTER').submit();}"});

      // The folder name is looked up only when an id was passed, filtering on ID_FOLDER and
      // selecting just NAME.
      if (iIdFolder != -1) {
        try {
          FilterCriteriaCollection
                      filters = new FilterCriteriaCollection();

          filters.Add(new FilterCriteria("ID_FOLDER", iIdFolder));

          dsFolder = dm.GetProcessFolders(
            new string[]{"NAME"},
            filters
          );
          // Falls back to an empty string when no folder row matches or NAME has no value.
          sFolderName = dsFolder.Tables["WFFOLDER"].Rows.Count > 0 ? DataAccess.GetStringFieldValue(dsFolder.Tables[0].Rows[0], "NAME", string.Empty) : string.Empty;
          dsFolder.Dispose();
        }
        catch (Exception e) {
          // On any failure the data set is disposed if it was created. The error is rethrown with
          // a localized generic message, and the original is kept as the inner exception.
          if (dsFolder != null) dsFolder.Dispose();
          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
        }
      }
      else sFolderName = string.Empty;

      // Pairs the folder name with a script that reuses FORM_FILTER to open the process list
      // sorted by name and version.
      alLocationOrder.Add(new string[]{sFolderName, @"javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_LIST';document.getElementById('FORM_FILTER').SORTBY.value='NAME, VERSION';document.getElementById('FORM_FILTER').submit();}"});

      if (iIdProcess != -1) {
        try {
          // A null column list loads the process row, of which only NAME is used here.
          dsProcess = dm.GetProcess(iIdProcess, null, null, null);
          sProcessName = dsProcess.Tables["WFPROCESS"].Rows.Count > 0 ? DataAccess.GetStringFieldValue(dsProcess.Tables[0].Rows[0], "NAME", string.Empty) : string.Empty;
          dsProcess.Dispose();
        }
        catch (Exception e) {
          if (dsProcess != null) dsProcess.Dispose();
          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
        }
      }
      else sProcessName = string.Empty;

      // In EDIT mode the version is appended. Example: name "Leave" with VERSION=3 becomes "Leave
      // v3". In NEW mode the name is left as is.
      if (pageMode == "EDIT" && iVersion > -1) sProcessName += " v" + iVersion.ToString();
      alLocationOrder.Add(sProcessName);

      // Section for the menu links
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField("QUERY",         "PROCESS_FOLDER_LIST");
      pageController.RegisterHiddenField("FILTER_FIELD",  pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE",  pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.Write("</form>");
      // FORM_PROCESS is submitted by the folder link below. It reopens the process list of the
      // current folder with its page numbers and filters.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField("QUERY",           "PROCESS_LIST");
      pageController.RegisterHiddenField("ID_FOLDER",       iIdFolder);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE",   iAbsolutePage);
      pageController.RegisterHiddenField("PARENT_PAGE",     iParentPage);
      pageController.RegisterHiddenField("FILTER_STATUS",   pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD",    pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE",    pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE",    pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.Write("</form>");

      pageController.Write(
        "<table class=\"HeaderWithTabs\" cellspacing=\"0\" cellpadding=\"0\">");

      // Three entries are added unconditionally above, so this locator row is written on every
      // call. It is hidden by an inline style in full-screen mode.
      if (alLocationOrder.Count != 1) {
        // Links to show are there
        pageController.Write("<tr class=\"Row\"" + (bFullScreen ? " style=\"display: none;\"" : string.Empty) + ">");
        pageController.Write("<td class=\"Locator\">", false);

        // The folder name is HTML-encoded; an empty name yields an empty link.
        pageController.Write(
          "<a class=\"Link\" href=\"javascript:document.getElementById('FORM_PROCESS').submit();\">" + WebUtility.HtmlEncode(sFolderName) + "</a>", false);

        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      pageController.Write(
        "<tr class=\"RowTitle\"" + (bFullScreen ? " style=\"display: none;\"" : string.Empty) + ">");


      // An empty process name shows the new-process label. Otherwise the encoded index-2 entry is
      // shown, including the version suffix in EDIT mode. The span id LocatorLevel2 is what the
      // ready script reads for the window title.
      if (string.IsNullOrEmpty(sProcessName)) {
        pageController.Write(
          "<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + pageController.GetLabel("ProcessDefinitionHeaderTitleNewProcess") + "</span></td>");
      }
      else {
        pageController.Write(
          "<td class=\"Title\"><span class=\"Label\" id=\"LocatorLevel2\">" + WebUtility.HtmlEncode(alLocationOrder[2].ToString()) + "</span></td>");
      }

      pageController.Write("</tr>");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellTabs\" colspan=\"2\">");
      pageController.Write("<table class=\"TableTabs\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // Show the “Process information” item
      pageController.Write("<td class=\"CellTab\">", false);
      pageController.Write("<ul class=\"Tab\" id='Tab'>", false);
      // Information is always the selected tab. In EDIT mode each tab is a link that sets
      // FORM_REDIRECT's QUERY and submits it. In any other mode the tabs get the DisabledLink
      // class and no href.
      pageController.Write("<li class=\"selected\"><a class=\"" + (pageMode == "EDIT" ? "Link\"  href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DEFINITION_FORM';document.getElementById('FORM_REDIRECT').submit();}\"" : "DisabledLink\"") + ">" + pageController.GetLabel("ProcessMenuInformation") + "</a></li>", false);
      pageController.Write("<li><a class=\"" + (pageMode == "EDIT" ? "Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_PARTICIPANT_LIST';document.getElementById('FORM_REDIRECT').submit();}\"" : "DisabledLink\"") + ">" + pageController.GetLabel("ProcessMenuParticipant") + "</a></li>", false);
      pageController.Write("<li><a class=\"" + (pageMode == "EDIT" ? "Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_DATA_LIST';document.getElementById('FORM_REDIRECT').submit();}\"" : "DisabledLink\"") + ">" + pageController.GetLabel("ProcessMenuData") + "</a></li>", false);
      // The Form tab is left out entirely for an EDIT process whose BUILTIN_FORM is not "Y". A new
      // process always shows it, disabled.
      if (bShow_FORM_SWITCH_ITEM)
        pageController.Write(
          "<li id=\"formSwitchItem\"><a class=\"" + (pageMode == "EDIT" ? "Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_FORM_DESIGN';document.getElementById('FORM_REDIRECT').submit();}\"" : "DisabledLink\"") + ">" + pageController.GetLabel("ProcessMenuForm") + "</a></li>", false);
      pageController.Write("<li><a class=\"" + (pageMode == "EDIT" ? "Link\" href=\"javascript:{document.getElementById('FORM_REDIRECT').QUERY.value='PROCESS_WORKFLOW_LIST';document.getElementById('FORM_REDIRECT').submit();}\"" : "DisabledLink\"") + ">" + pageController.GetLabel("ProcessMenuActivity") + "</a></li>", false);
      pageController.Write("</ul>");
      pageController.Write("</td>");
      pageController.Write("<td class=\"CellOptions\">");
      // The fullscreen attribute mirrors the current state and is read by the ready script. Both
      // labels pass through StringsHelper.FormatUnicodeStringToHexa before being embedded as
      // arguments of the toggle call. The visible text is the label for the switch available now.
      pageController.Write(
        "<a class=\"Link\" id=\"BTN_FULL_SCREEN\" fullscreen=\"" + (bFullScreen ? "on" : "off") +
        "\" href=\"#\" onclick=\"javascript:{toggleFullScreenDefinition($(this), '" + 
        StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuExitFullScreen")) + 
        "', '" + 
        StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessMenuFullScreen")) + "');}\">" + 
        (bFullScreen?pageController.GetLabel("ProcessMenuExitFullScreen"):pageController.GetLabel("ProcessMenuFullScreen")) + "</a>", false);

      // Report is an active link for any mode other than "NEW", including unexpected mode values.
      if (pageMode != "NEW") {
        pageController.Write(
          "<a class=\"Link\" href=\"javascript:{report();}\">" + pageController.GetLabel("ProcessMenuReport") + "</a>", false);
      }
      else {
        pageController.Write(
          "<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuReport") + "</span>", false);
      }

      // process status
      if (sProcessStatus != "TEST") {
        // Test is active only when the process status is exactly "TEST" and the current user is a
        // requester member of the process. Every other case, including NEW mode with a null
        // status, writes a disabled span.
        pageController.Write(
          "<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
      }
      else if (pageController.CurrentUserIdentity.IsMemberOfProcessRequester(iIdProcess)) {
        // Submits FORM_TEST, which posts into the WFGEN_TEST target rather than the current page.
        pageController.Write(
          "<a class=\"Link\" href=\"javascript:{document.getElementById('FORM_TEST').submit();}\">" + pageController.GetLabel("ProcessMenuTest") + "</a>", false);
      }
      else {
        pageController.Write(
          "<span class=\"Link Disabled\">" + pageController.GetLabel("ProcessMenuTest") + "</span>", false);
      }
      pageController.Write("</td>");
      pageController.Write("</tr>");


      // Closes the tab table, its cell and row, and then the outer header table.
      pageController.Write("</table>");
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      // Filter & Form Refresh
      pageController.Write("<table class=\"Filter\" cellpadding=\"0\"  cellspacing=\"0\" >");
      // FORM_FILTER defaults to the definition form query, but the locator scripts overwrite QUERY
      // and SORTBY on this form before submitting it.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField("QUERY",                 "PROCESS_DEFINITION_FORM");
      pageController.RegisterHiddenField("SORTBY",                sSortBy);
      pageController.RegisterHiddenField("ORDER",                 sOrder);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE",         iAbsolutePage);
      // The current page number is carried as PARENT_PAGE for the next request.
      pageController.RegisterHiddenField("PARENT_PAGE",           iAbsolutePage);
      pageController.RegisterHiddenField("ID_FOLDER",             iIdFolder);
      pageController.RegisterHiddenField("ID_PROCESS",            iIdProcess);
      pageController.RegisterHiddenField("VERSION",               iVersion);
      pageController.RegisterHiddenField("FILTER_STATUS",         pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD",          pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD",  pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE",          pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE",  pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN",           pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.Write("</form>");
      // FORM_REFRESH reloads the definition form with the same ids, pages and filters, but without
      // sort or order.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField("QUERY",                 "PROCESS_DEFINITION_FORM");
      pageController.RegisterHiddenField("ID_FOLDER",             iIdFolder);
      pageController.RegisterHiddenField("ID_PROCESS",            iIdProcess);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE",         iAbsolutePage);
      pageController.RegisterHiddenField("PARENT_PAGE",           iAbsolutePage);
      pageController.RegisterHiddenField("VERSION",               iVersion);
      pageController.RegisterHiddenField("FILTER_STATUS",         pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD",          pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD",  pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE",          pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE",  pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN",           pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.Write("</form>");

      // REDIRECT
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      // QUERY is left empty here; each tab link fills it in just before submitting.
      pageController.RegisterHiddenField("QUERY",                 string.Empty);
      pageController.RegisterHiddenField("ID_FOLDER",             iIdFolder);
      pageController.RegisterHiddenField("ID_PROCESS",            iIdProcess);
      pageController.RegisterHiddenField("VERSION",               iVersion);
      pageController.RegisterHiddenField("VIEW",                  sView);
      // Tab navigation starts at page 1 and shifts the page history down one level. Example: on
      // page 3 with parent page 2, a tab posts ABSOLUTE_PAGE=1, PARENT_PAGE=3 and PARENT2_PAGE=2.
      pageController.RegisterHiddenField("ABSOLUTE_PAGE",         1);
      pageController.RegisterHiddenField("PARENT_PAGE",           iAbsolutePage);
      pageController.RegisterHiddenField("PARENT2_PAGE",          iParentPage);
      pageController.RegisterHiddenField("REFRESH_XPDL_INTO_DB",  string.Empty);
      pageController.RegisterHiddenField("FILTER_STATUS",         pageController.GetHttpParameter("FILTER_STATUS"));
      pageController.RegisterHiddenField("FILTER_FIELD",          pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField("PROCESS_FILTER_FIELD",  pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
      pageController.RegisterHiddenField("FILTER_VALUE",          pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("PROCESS_FILTER_VALUE",  pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
      pageController.RegisterHiddenField("FULL_SCREEN",           pageController.GetHttpParameter("FULL_SCREEN"));
      pageController.Write("</form>");

      // TEST
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_TEST\" action=\"../show.aspx\" method=\"post\" target=WFGEN_TEST>", false);
      // FORM_TEST posts a START query to ../show.aspx with the process id as P.
      pageController.RegisterHiddenField("QUERY",                 "START");
      pageController.RegisterHiddenField("P",                     iIdProcess);
      pageController.Write("</form>");

      // Closes the Filter table opened before FORM_FILTER; the hidden forms above are written
      // inside it.
      pageController.Write("</table>");
    }
  }
}
