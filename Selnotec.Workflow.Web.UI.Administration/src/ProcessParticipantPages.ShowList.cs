/*
 * Renders the administration page that lists the participants of one workflow process, writing
 * HTML and script through the page controller. ShowList reads the request state and checks the
 * current user's rights. It then applies a pending display-order move if one was posted, counts
 * and fetches the participants, and writes a menu row and a table with one row per participant.
 * Several hidden-field forms carry the request state (process, version, paging, sort, filters and
 * token), so each client script function posts back without losing context. A failed check or
 * database call writes an error message and returns, so the rest of the page is not written.
 */
using System;
using System.Data;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessParticipantPages
  {
    /// <summary>
    /// Writes the whole response in a fixed order: page head and client script, the shared header
    /// from ShowHeader, the hidden forms, an optional display-order move, then the menu and list. A
    /// read-only process gets disabled checkboxes and plain arrow images instead of active links.
    /// </summary>
    public static void ShowList(PageController pageController)
    {
      // The token obtained here is registered as a hidden field in every posted form below, so
      // each post back from this page carries the same value.
      String otcsrfToken = pageController.GetDalviVioCsrfToken(true);
      // Both idFolder and idProcessFolder read ID_FOLDER with the same default of -1. idFolder
      // goes only into FORM_REDIRECT, and idProcessFolder goes into the other forms.
      Int32 idFolder = pageController.GetInt32HttpParameter(HttpParameters.ID_FOLDER, -1);
      // The defaults of display order and ascending are the same pair that
      // setProcessParticipantPriority compares against in the browser before it asks for
      // confirmation.
      string orderBy = pageController.GetHttpParameter(HttpParameters.SORTBY, DB.WFPROCESS_PARTICIPANT.DISP_ORDER);
      string order = pageController.GetHttpParameter(HttpParameters.ORDER, Sql.SQL_ORDER_ASC);
      Int32 absolutePage = pageController.GetInt32HttpParameter(HttpParameters.ABSOLUTE_PAGE, 1);
      Int32 parentPage = pageController.GetInt32HttpParameter(HttpParameters.PARENT_PAGE, 1);
      Int32 parent2Page = pageController.GetInt32HttpParameter(HttpParameters.PARENT2_PAGE, 1);
      Int32 idProcessFolder = pageController.GetInt32HttpParameter(HttpParameters.ID_FOLDER, -1);
      // A missing ID_PROCESS yields -1, which then flows into the authorization lookup, the filter
      // criteria and every hidden form.
      Int32 idProcess = pageController.GetInt32HttpParameter(HttpParameters.ID_PROCESS, -1);
      Int32 version = pageController.GetInt32HttpParameter(HttpParameters.VERSION, 1);
      string view = pageController.GetHttpParameter(HttpParameters.VIEW, String.Empty);
      // SELECTION_ROW_ID and ACTION arrive from FORM_PRIORITY, where the script stores the row's
      // display order and 'INCREASE' or 'DECREASE'. The default of 0 for the row id is what marks
      // "no move requested" below.
      Int32 selectionRowId = pageController.GetInt32HttpParameter(HttpParameters.SELECTION_ROW_ID, 0);
      string action = pageController.GetHttpParameter(HttpParameters.ACTION);

      // Administrators always pass; anyone else must be a process folder manager and also a member
      // of the managers of the folder that holds the process, otherwise only an error is written
      // and nothing else of the page is produced.
      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        // For a non-administrator, the folder checked for membership is the one returned for
        // idProcess by a separate workflows manager. Both conditions must hold, or the request is
        // rejected.
        if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(idProcess)))
        {
          pageController.WriteErrorMessage(pageController.GetLabel(Labels.ERROR_TITLE_SECURITY), pageController.GetLabel(Labels.ERROR_DESCRIPTION_UNAUTHORIZED_ACCESS));
          return;
        }
      }

      // Both managers are built from the same provider name and connection string taken from the
      // page controller.
      ProcessParticipantsManager participantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      // This single criterion restricts every query below to the requested process: the move, the
      // count and the list fetch all reuse it.
      FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
      filterCriteria.Add(new FilterCriteria(DB.WFPROCESS.ID_PROCESS, idProcess));

      // The read-only flag is computed once and decides, for the menu, the header checkbox and
      // every row, whether active links or disabled controls are written.
      Boolean processReadOnly = participantsManager.IsProcessReadOnly(idProcess);
      //**********************************************************************************************
      //**********  Begining of the html page
      pageController.BuildHtmlHeader(pageController.GetLabel(Labels.PROCESS_PARTICIPANT_PAGE_TITLE));

      // Add Common confim popup stuff
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      // Appending the controller's Version as a query string makes a new version produce a
      // different URL for dialog.js and dialog.css.
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

      // The four client functions below refer to forms that are written later in the page. They
      // run only on user actions, when those forms already exist.
      pageController.Write("<script type=\"text/javascript\">");
      //***************************************
      pageController.Write("function deleteSelectedParticipants()");
      pageController.Write("{");
      // deleteSelectedParticipants changes the query of FORM_SELECTION from the list query to the
      // save query and flags MULTI_DEL_REQUEST, so the checked SELECTION values are posted as a
      // multiple deletion after the confirmation.
      pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'PROCESS_PARTICIPANT_SAVE';");
      pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
      // Labels are passed through FormatUnicodeStringToHexa before being placed inside
      // single-quoted script strings, so quotes or other characters in a label do not end the
      // string early.
      pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(Labels.JAVASCRIPT_PROMPT_CONFIRM_DELETION)) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(Labels.PROCESS_WORKFLOW_DESIGN_TITLE_DIALOG_CONFIRM_DELETION)) + "')");
      pageController.Write("}");

      //***************************************
      pageController.Write("function editParticipant(id)");
      pageController.Write("{");
      // editParticipant opens the 640 by 575 dialog, then posts FORM_PARTICIPANT_EDIT. That form's
      // target is 'WinParticipant', so the response is loaded into that named window rather than
      // this page.
      pageController.Write("\topenDialog(null, 'WinParticipant',640,575, $WFD_PARTICIPANT);");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').QUERY.value='" + Queries.PROCESS_PARTICIPANT_FORM + "';");
      // FROMLIST is registered as N in the form, and each script function sets it to Y just before
      // submitting.
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').FROMLIST.value='" + SpecialValues.Y + "';");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').ID_PARTICIPANT.value=id;");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').submit();");
      pageController.Write("}");

      //***************************************
      pageController.Write("function addParticipant()");
      pageController.Write("{");
      // addParticipant uses a smaller 480 by 290 dialog and the select query, and clears
      // ID_PARTICIPANT so no existing participant is posted. It then sets minimum dialog sizes
      // after submitting.
      pageController.Write("\topenDialog(null, 'WinParticipant',480,290, $WFD_PARTICIPANT);");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').QUERY.value='" + Queries.PROCESS_PARTICIPANT_SELECT + "';");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').FROMLIST.value='" + SpecialValues.Y + "';");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').ID_PARTICIPANT.value='';");
      pageController.Write("  document.getElementById('FORM_PARTICIPANT_EDIT').submit();");
      pageController.Write("  $WFD_PARTICIPANT.dialog({minWidth: 480, minHeight: 288});");
      pageController.Write("}");

      //***************************************
      pageController.Write("function setProcessParticipantPriority(participantId,dispOrder,idOrder) {");
      // setProcessParticipantPriority fills FORM_PRIORITY and posts it back to this list query,
      // where SELECTION_ROW_ID and ACTION are read again. If the list is not sorted by display
      // order ascending, a confirmation is shown first and the form is submitted only on OK. For
      // example, a list sorted by name descending fails the check and shows the dialog.
      pageController.Write("  var sortBy = document.getElementById('FORM_PRIORITY').SORTBY.value;");
      pageController.Write("  var orderBy = document.getElementById('FORM_PRIORITY').ORDER.value;");
      pageController.Write("  document.getElementById('FORM_PRIORITY').QUERY.value='" + Queries.PROCESS_PARTICIPANT_LIST + "';");
      pageController.Write("  document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
      pageController.Write("  document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
      pageController.Write("  document.getElementById('FORM_PRIORITY').ID_PARTICIPANT.value=participantId;");
      pageController.Write("  if (sortBy!='" + DB.WFPROCESS_PARTICIPANT.DISP_ORDER + "' || orderBy!='" + Sql.SQL_ORDER_ASC + "')");
      pageController.Write("  {");
      pageController.Write("      $.confirm( ");
      // After hex escaping, the escaped pair for a backslash followed by 'n' is replaced by a real
      // \n escape. A label written with a literal backslash-n therefore shows a line break in the
      // dialog.
      pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessParticipantSetPriorityAlert")).Replace("\\u005c\\u006e", "\\n") + "\" , ");
      pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\" , ");
      pageController.Write("          function(){ document.getElementById('FORM_PRIORITY').submit(); },");
      pageController.Write("          function(){ return; }, 400");
      pageController.Write("\t    );");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("      document.getElementById('FORM_PRIORITY').submit();");
      pageController.Write("  }");
      pageController.Write("}");
      //***************************************
      pageController.Write("</script>");
      //***************************************
      //**********  End of the html header

      try
      {
        // ShowHeader writes the shared header in list mode. An AdministrationException shows only
        // its message, while any other exception is also passed to WriteErrorMessage, and both
        // stop the page.
        ShowHeader(pageController, SpecialValues.LIST, otcsrfToken);
      }
      catch (AdministrationException ae)
      {
        pageController.WriteErrorMessage(pageController.GetLabel(Labels.ADMINISTRATION_ERROR_TITLE), ae.Message);
        return;
      }
      catch (Exception e)
      {
        pageController.WriteErrorMessage(pageController.GetLabel(Labels.ADMINISTRATION_ERROR_TITLE), e.Message, e);
        return;
      }
      //******************************************
      pageController.Write("<form style=\"margin:0px;\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField(HttpParameters.QUERY, Queries.PROCESS_WORKFLOW_LIST);
      pageController.RegisterHiddenField(HttpParameters.ID_FOLDER, idFolder);
      pageController.RegisterHiddenField(HttpParameters.ID_PROCESS, idProcess);
      pageController.RegisterHiddenField(HttpParameters.VERSION, version);
      pageController.RegisterHiddenField(HttpParameters.PARENT_PAGE, parentPage);
      pageController.RegisterHiddenField(HttpParameters.PARENT2_PAGE, parent2Page);
      pageController.RegisterHiddenField(HttpParameters.VIEW, view);
      // REFRESH_XPDL_INTO_DB is registered empty here, so a plain submit of this form sends an
      // empty value for it.
      pageController.RegisterHiddenField(HttpParameters.REFRESH_XPDL_INTO_DB, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.FILTER_STATUS, pageController.GetHttpParameter(HttpParameters.FILTER_STATUS));
      pageController.RegisterHiddenField(HttpParameters.FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.FULL_SCREEN, pageController.GetHttpParameter(HttpParameters.FULL_SCREEN));
      pageController.RegisterHiddenField(HttpParameters.WFGEN_CSRF_TOKEN, otcsrfToken);
      pageController.Write("</form>");
      //********************************************************
      pageController.Write("<form style=\"margin:0px;\" id=\"FORM_TEST\" action=\"../show.aspx\" method=\"post\" target=\"WFGEN_TEST\">", false);
      pageController.RegisterHiddenField(HttpParameters.QUERY, Queries.START);
      pageController.RegisterHiddenField(HttpParameters.P, idProcess);
      pageController.Write("</form>");

      //*******************************************
      if (action != null && selectionRowId != 0)
      {
        // This sort list holds a single entry, the raw SORTBY string paired with the order. The
        // list fetch further down instead splits SORTBY on commas.
        KeyedList keyList = new KeyedList
        {
          { orderBy, order }
        };
        DataSet participantDataSet;
        try
        {
          // Only the process id, participant id and display order are fetched here, in the
          // requested sort, and the dataset is handed to the move method as its working rows.
          participantDataSet = participantsManager.GetParticipantsFromProcess(0, 0, new[] { DB.WFPROCESS_PARTICIPANT.ID_PROCESS, DB.WFPROCESS_PARTICIPANT.ID_PARTICIPANT, DB.WFPROCESS_PARTICIPANT.DISP_ORDER }, keyList, filterCriteria);
          // 'INCREASE' maps to MoveUp, and any other non-null action, including 'DECREASE', maps
          // to MoveDown. selectionRowId holds the display order that the script put there, not a
          // participant id.
          participantsManager.MoveProcessParticipantsDisplayOrder(selectionRowId, (action == "INCREASE") ? RowMoveAction.MoveUp : RowMoveAction.MoveDown, keyList, filterCriteria, participantDataSet);
          participantDataSet.Dispose();
          // Update the associated workflow process to make the participant authorization changes effective on the given process
          processWorkflowsManager.RefreshXpdlParticipants(idProcess, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);
        }
        catch (Exception e)
        {
          // A failure in the move or the process refresh writes the unexpected-error message and
          // ends the page without the list.
          pageController.WriteErrorMessage(pageController.GetLabel(Labels.ERROR_TITLE_UNEXPECTED_ERROR), pageController.GetLabel(Labels.ERROR_DESCRIPTION_UNEXPECTED_ERROR), e);
          return;
        }
      }
      //*******************************************
      Int32 countParticipant;
      try
      {
        // The count uses the same process filter and runs after any move, so it reflects the
        // current rows and feeds the counter label in the menu.
        countParticipant = participantsManager.CountParticipantsFromProcess(filterCriteria);
      }
      catch (Exception e)
      {
        pageController.WriteErrorMessage(pageController.GetLabel(Labels.ERROR_TITLE_EXECUTION), pageController.GetLabel(Labels.ERROR_DESCRIPTION_EXECUTION), e);
        return;
      }
      //**********************************************
      pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_PARTICIPANT_EDIT\" action=\"" + pageController.ScriptPath + "\" target='WinParticipant'>", false);
      pageController.RegisterHiddenField(HttpParameters.QUERY, Queries.PROCESS_PARTICIPANT_FORM);
      pageController.RegisterHiddenField(HttpParameters.ID_PARTICIPANT, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.ID_FOLDER, idProcessFolder);
      pageController.RegisterHiddenField(HttpParameters.ID_PROCESS, idProcess);
      pageController.RegisterHiddenField(HttpParameters.VERSION, version);
      pageController.RegisterHiddenField(HttpParameters.ABSOLUTE_PAGE, absolutePage);
      pageController.RegisterHiddenField(HttpParameters.VIEW, view);
      pageController.RegisterHiddenField(HttpParameters.FILTER_STATUS, pageController.GetHttpParameter(HttpParameters.FILTER_STATUS));
      pageController.RegisterHiddenField(HttpParameters.FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.WFGEN_CSRF_TOKEN, otcsrfToken);
      pageController.RegisterHiddenField(HttpParameters.FROMLIST, SpecialValues.N);
      pageController.Write("</form>");

      // FORM_PRIORITY carries the current sort and order, so after a move the list is rendered
      // again with the same sort. SELECTION_ROW_ID, ACTION and ID_PARTICIPANT start empty and are
      // filled by setProcessParticipantPriority.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_PRIORITY\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField(HttpParameters.QUERY, Queries.PROCESS_PARTICIPANT_LIST);
      pageController.RegisterHiddenField(HttpParameters.SELECTION_ROW_ID, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.ACTION, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.ABSOLUTE_PAGE, absolutePage);
      pageController.RegisterHiddenField(HttpParameters.ID_PARTICIPANT, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.ORDER, order);
      pageController.RegisterHiddenField(HttpParameters.SORTBY, orderBy);
      pageController.RegisterHiddenField(HttpParameters.ID_FOLDER, idProcessFolder);
      pageController.RegisterHiddenField(HttpParameters.ID_PROCESS, idProcess);
      pageController.RegisterHiddenField(HttpParameters.VERSION, version);
      // Only this form replaces a null view with an empty string before registering it.
      pageController.RegisterHiddenField(HttpParameters.VIEW, view ?? string.Empty);
      pageController.RegisterHiddenField(HttpParameters.FILTER_STATUS, pageController.GetHttpParameter(HttpParameters.FILTER_STATUS));
      pageController.RegisterHiddenField(HttpParameters.FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.FULL_SCREEN, pageController.GetHttpParameter(HttpParameters.FULL_SCREEN));
      pageController.RegisterHiddenField(HttpParameters.WFGEN_CSRF_TOKEN, otcsrfToken);
      pageController.Write("</form>");

      // PROCESS MENU
      pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // When the process is read-only, the Add entry is written as a DisabledLink anchor with no
      // href, so it cannot call addParticipant.
      if (!processReadOnly)
      {
        pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{addParticipant();}\">" +
                            pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_HEADER_ADD) + "</a></td>");
      }
      else
      {
        pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"DisabledLink\">" +
                    pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_HEADER_ADD) + "</a></td>");
      }
      pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REFRESH').submit();}\">" + pageController.GetLabel("ProcessParticipantMenuRefreshParticipantsList") + "</a></td>");
      // The delete button is written disabled; the row checkboxes call enableDeleteButton on
      // click, and the button invokes deleteSelectedParticipants.
      pageController.Write("<td class=\"Item\"><input type=\"button\" id=\"listDeleteBtn\" disabled class=\"ListHeaderButton\" onclick=\"deleteSelectedParticipants();\" value=\"" + pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_HEADER_DELETE) + "\" /></td>");
      pageController.Write("<td class=\"Counter\"><span class=\"Label\">");
      // A count of zero looks up a separate label whose key is the base key with "_0" appended.
      // Any other count uses GetCountedLabel; for example, 5 calls it with the base key and 5.
      if (countParticipant == 0)
      {
        pageController.Write(pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_HEADER_PROCESS_PARTICIPANTS_FOUND + "_" + countParticipant));
      }
      else
      {
        pageController.Write(pageController.GetCountedLabel(Labels.PROCESS_PARTICIPANT_LIST_HEADER_PROCESS_PARTICIPANTS_FOUND, countParticipant));
      }
      pageController.Write("</span></td>");
      pageController.Write("<td class=\"EmptyItem\">&nbsp;</td>");

      //****  Generate data for index, header and footer
      KeyedList orderByElements = new KeyedList();
      // Each comma-separated column in SORTBY becomes its own sort entry with the same direction.
      // For example, "A,B" with ascending gives A ascending, then B ascending. An empty SORTBY
      // leaves the list empty.
      if (!string.IsNullOrEmpty(orderBy))
      {
        String[] orderByArray = orderBy.Split(new char[] { ',' });
        for (int i = 0; i < orderByArray.Length; i++)
        {
          orderByElements.Add(orderByArray[i], order);
        }
      }

      DataSet participantListDataSet;
      try
      {
        // The list query fetches the id, role, name, description and display order of each
        // participant of the process. The arguments 0 and -1 differ from the 0 and 0 used for the
        // move.
        participantListDataSet = participantsManager.GetParticipantsFromProcess(0, -1, new[] { DB.WFPARTICIPANT.ID_PARTICIPANT, DB.WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE, DB.WFPARTICIPANT.NAME, DB.WFPARTICIPANT.DESCRIPTION, DB.WFPROCESS_PARTICIPANT.DISP_ORDER }, orderByElements, filterCriteria);
      }
      catch (Exception e)
      {
        pageController.WriteErrorMessage(pageController.GetLabel(Labels.ERROR_TITLE_UNEXPECTED_ERROR), pageController.GetLabel(Labels.ERROR_DESCRIPTION_UNEXPECTED_ERROR), e);
        return;
      }
      //**************************************************
      pageController.Write("</tr>");
      pageController.Write("</table>");

      // The hidden divs become jQuery UI dialogs with autoOpen false just below. $WFD_PARTICIPANT
      // is the variable that editParticipant and addParticipant pass to openDialog.
      pageController.Write("<div id=\"WFD_PARTICIPANT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_PARTICIPANT_LVL2\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
      pageController.Write("<script type=\"text/javascript\">");
      // The image path and the hex-escaped popup button labels are written as page-level globals
      // for the page's script.
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");

      // These globals record this document and a data-changed flag set to false at page load.
      pageController.Write("  $WFD_SHOW_LIST_PART_DOC = document;");
      pageController.Write("  $WFD_DATA_CHANGED_PART = false;");
      pageController.Write("  $WFD_PARTICIPANT = $(\"#WFD_PARTICIPANT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_PARTICIPANT_LVL2 = $(\"#WFD_PARTICIPANT_LVL2\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      pageController.Write("</script>");
      //***************************************************************
      //**********************  Begining of the List
      pageController.Write("<section><div id=\"processParticipantList\" class=\"DynamicListWrapper\">");
      // FORM_SELECTION wraps the whole table, so the SELECTION checkboxes of the rows are posted
      // with it. Its query stays the list query unless deleteSelectedParticipants switches it.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
      pageController.RegisterHiddenField(HttpParameters.QUERY, Queries.PARTICIPANT_LIST);
      pageController.RegisterHiddenField(HttpParameters.ID_FOLDER, idProcessFolder);
      pageController.RegisterHiddenField(HttpParameters.ID_PROCESS, idProcess);
      pageController.RegisterHiddenField(HttpParameters.VERSION, version);
      pageController.RegisterHiddenField(HttpParameters.ABSOLUTE_PAGE, absolutePage);
      pageController.RegisterHiddenField(HttpParameters.MULTI_DEL_REQUEST, string.Empty);
      pageController.RegisterHiddenField(HttpParameters.ORDER, order);
      pageController.RegisterHiddenField(HttpParameters.SORTBY, orderBy);
      pageController.RegisterHiddenField(HttpParameters.VIEW, view);
      pageController.RegisterHiddenField(HttpParameters.FILTER_STATUS, pageController.GetHttpParameter(HttpParameters.FILTER_STATUS));
      pageController.RegisterHiddenField(HttpParameters.FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_FIELD, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_FIELD));
      pageController.RegisterHiddenField(HttpParameters.FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.PROCESS_FILTER_VALUE, pageController.GetHttpParameter(HttpParameters.PROCESS_FILTER_VALUE));
      pageController.RegisterHiddenField(HttpParameters.FULL_SCREEN, pageController.GetHttpParameter(HttpParameters.FULL_SCREEN));
      pageController.RegisterHiddenField(HttpParameters.WFGEN_CSRF_TOKEN, otcsrfToken);
      // dynamicList() is called inline at this point, before the table markup that follows.
      pageController.Write("<script type = 'text/javascript'> dynamicList()");
      pageController.Write("</script>");
      pageController.Write("<table id=\"PROCESS_PARTICIPANT_TABLE\" class=\"ListBody DynamicList\" cellspacing=\"0\" cellpadding=\"0\">");

      pageController.Write("<thead>");
      pageController.Write("<tr id=\"tableHeader\">");
      // The select-all checkbox is active only for an editable process, and for a read-only one it
      // is written disabled. It can still be disabled later if no row is deletable.
      if (!processReadOnly)
      {
        //***************** CheckBox
        pageController.Write("<th class=\"CellHeaderCheckBox\">");
        pageController.Write("<span class=\"InvisibleLabel\"></span>");  //needed for dragable columns to work
        pageController.Write("<div>");
        pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\" />");
        pageController.Write("</div>");
        pageController.Write("</th>");
      }
      else
      {
        //***************** CheckBox
        pageController.Write("<th class=\"CellHeaderCheckBox\">");
        pageController.Write("<span class=\"InvisibleLabel\"></span>");  //needed for dragable columns to work
        pageController.Write("<div>");
        pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled>");
        pageController.Write("</div>");
        pageController.Write("</th>");
      }

      //***************** Move
      pageController.ShowListCellHeaderHome(DB.WFPROCESS_PARTICIPANT.DISP_ORDER, pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_DISP_ORDER), "45px", order, orderBy, "DisplayOrder");

      //***************** Header Name
      pageController.ShowListCellHeaderHome("WFPARTICIPANT.NAME", pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_NAME), "250px", order, orderBy, "Text");

      //***************** Header Description
      pageController.ShowListCellHeaderHome("WFPARTICIPANT.DESCRIPTION", pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_DESCRIPTION), "390px", order, orderBy, "Text");

      //***************** Header Role
      pageController.ShowListCellHeaderHome("WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE", pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_ROLE), "100px", order, orderBy, "Text");

      //***************** Header User
      pageController.ShowListCellHeaderHome("USERS", pageController.GetLabel(Labels.PROCESS_PARTICIPANT_LIST_BODY_CELL_HEADER_USERS), "100px", null, null, "Numeric");
      //*******************End of HEADER
      pageController.Write("</tr>");
      pageController.Write("</thead><tbody>");
      // curRowIndex gives each row the id lineN and is passed to enableDeleteButton. alternate
      // flips before each row, so row 0 gets AltRow, row 1 gets Row, and so on. nbDeletableRow
      // counts the rows whose checkbox is enabled.
      Int32 curRowIndex = 0;
      Boolean alternate = false;
      Int32 nbDeletableRow = 0;
      // Rows are read from the default view of the WFPARTICIPANT table in the fetched dataset, in
      // the order the query returned them.
      foreach (DataRowView participantDataRow in participantListDataSet.Tables[DB.WFPARTICIPANT.TABLE_NAME].DefaultView)
      {
        int idParticipant = DataAccess.GetInt32FieldValue(participantDataRow, DB.WFPROCESS_PARTICIPANT.ID_PARTICIPANT);
        string nameParticipant = DataAccess.GetStringFieldValue(participantDataRow, DB.WFPARTICIPANT.NAME);
        string descParticipant = DataAccess.GetStringFieldValue(participantDataRow, DB.WFPARTICIPANT.DESCRIPTION);
        string roleParticipant = DataAccess.GetStringFieldValue(participantDataRow, DB.WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE);
        // The user count is queried once per participant, so the number of extra queries equals
        // the number of rows.
        int countUsers = participantsManager.CountUsersFromParticipant(idParticipant);
        Int32 participantOrder = DataAccess.GetInt32FieldValue(participantDataRow, DB.WFPROCESS_PARTICIPANT.DISP_ORDER);

        alternate = !alternate;
        pageController.Write("<tr class=\"" + (!alternate ? "Row" : "AltRow") + "\" id=\"line" + curRowIndex + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
        if (!processReadOnly)
        {
          pageController.Write("<td class=\"CellCheckBox\">", false);
          // Only participants for which deletion is allowed get an enabled checkbox whose value is
          // the participant id. These rows alone raise nbDeletableRow, and the others get a
          // disabled checkbox with no value.
          if (participantsManager.IsProcessParticipantDeletionAllowed(idParticipant, idProcess))
          {
            nbDeletableRow++;
            pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + curRowIndex + ");document.getElementById('SELECTION_ALL').checked=false;\" value=\"" + idParticipant + "\"/>", false);
          }
          else
          {
            pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
          }
          pageController.Write("</td>");
          //******************************  Move
          pageController.Write("<td class=\"CellDisplayOrder\">", false);
          // Each arrow passes the participant id, its current display order and the direction. The
          // display order becomes SELECTION_ROW_ID on the server, while the id goes into
          // ID_PARTICIPANT.
          pageController.Write("<a href=\"javascript:{setProcessParticipantPriority(" + idParticipant + "," + participantOrder + ",'INCREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel(Labels.TOOLTIP_UP_ARROW) + "\" src=\"" + pageController.ImagesFolderPath + "up_s.svg\" border=\"0\"></a>");
          pageController.Write("<a href=\"javascript:{setProcessParticipantPriority(" + idParticipant + "," + participantOrder + ",'DECREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel(Labels.TOOLTIP_DOWN_ARROW) + "\" src=\"" + pageController.ImagesFolderPath + "down_s.svg\" border=\"0\"></a>");
          pageController.Write("</td>");
        }
        else
        {
          //****************Checkbox
          pageController.Write("<td class=\"CellCheckBox\">", false);
          pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\"  disabled=\"disabled\" />", false);
          pageController.Write("</td>");

          //******************************  Move
          pageController.Write("<td class=\"CellDisplayOrder\">", false);
          // For a read-only process, the arrows are the disabled image variants without any link,
          // so no move can be posted.
          pageController.Write("<img alt=\"\" src=\"" + pageController.ImagesFolderPath + "up_d_s.svg\" border=\"0\" title=\"" + pageController.GetLabel(Labels.TOOLTIP_UP_ARROW) + "\"></a>");
          pageController.Write("<img alt=\"\" src=\"" + pageController.ImagesFolderPath + "down_d_s.svg\" border=\"0\" title=\"" + pageController.GetLabel(Labels.TOOLTIP_DOWN_ARROW) + "\"></a>");
          pageController.Write("</td>");
        }
        //*********************   Name
        pageController.Write("<td class=\"CellText\">", false);
        // The name is HTML-encoded both in the tooltip, where it follows the edit label, and in
        // the link text. The id is passed as a quoted string to editParticipant.
        pageController.Write("<a class=\"Link\" href=\"javascript:{editParticipant('" + idParticipant + "');}\" title=\"" + pageController.GetLabel(Labels.TOOLTIP_EDIT) + pageController.Server.HtmlEncode(nameParticipant) + "\">" + pageController.Server.HtmlEncode(nameParticipant) + "</a>", false);
        pageController.Write("</td>");
        //********************** Desc
        pageController.Write("<td class=\"CellText\">", false);
        // The description is cut to 40 characters by Ellipses for display, while the title keeps
        // the full encoded text.
        pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(descParticipant) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(descParticipant, 40)) + "</span>", false);
        pageController.Write("</td>");
        //********************** Role
        pageController.Write("<td class=\"CellText\">", false);
        // The role is shown as the label whose key is "DB_WFPARTICIPANT_ROLE_" followed by the
        // stored role value.
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DB_WFPARTICIPANT_ROLE_" + roleParticipant) + "</span>", false);
        pageController.Write("</td>");
        //********************** CountUsers
        pageController.Write("<td class=\"CellNumeric\">", false);
        // A participant with no users is drawn with WarningLabel instead of Label.
        pageController.Write("<span " + (countUsers != 0 ? "class=\"Label\"" : "class=\"WarningLabel\"") + ">" + countUsers + "&nbsp;</span>", false);
        pageController.Write("</td>");
        //*******************************   END
        pageController.Write("<td>&nbsp;</td>");
        pageController.Write("</tr>");
        curRowIndex++;
      }
      // The dataset is disposed only after every row has been written, since the loop reads from
      // its default view.
      participantListDataSet.Dispose();
      pageController.Write("</table>");
      pageController.Write("</div></section>");
      pageController.Write("</form>");
      // For an editable process where no row allowed deletion, the select-all checkbox written
      // enabled in the header is disabled by script. The read-only case already wrote it disabled.
      if (nbDeletableRow == 0 && !processReadOnly)
      {
        pageController.Write("<script type=\"text/javascript\">");
        pageController.Write("      document.getElementById('SELECTION_ALL').disabled = true;");
        pageController.Write("</script>");
      }

      // End
      pageController.Write("</body>");
      pageController.Write("</html>");
    }
  }
}
