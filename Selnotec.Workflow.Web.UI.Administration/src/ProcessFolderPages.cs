/*
 * Renders the administration pages for process folders as HTML written through a PageController: a
 * filterable, sortable list page, a create/edit form, and a save handler for what those pages post
 * back. ShowList and ShowForm both call ShowHeader, which writes the body tag and the navigation
 * forms, and in list mode the FORM_FILTER filter form. The links and scripts they generate submit
 * FORM_FILTER, FORM_SELECTION or FORM_SAVE back to ScriptPath, with a QUERY hidden field that
 * names the next page. Save reads the posted fields, checks rights, existence and uniqueness, then
 * creates, updates or deletes through ProcessFoldersManager. It finishes with a FORM_REDIR form
 * that submits itself, so sort, order, filter and page values make the whole round trip in hidden
 * fields.
 */
using System;
using System.Collections;
using System.Web;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Collections;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;
using System.Data;
using System.Web.UI;
using Selnotec.Workflow.Web.UI;
using Selnotec.Web.UI;
using Selnotec.Security;
using HtmlAgilityPack;
using Selnotec.Workflow.Web.Services;

namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Holds only static methods and no state. Each method writes its markup straight to the
	/// response through the PageController it receives and returns early after writing an error
	/// message.
	/// </summary>
	public class ProcessFolderPages 
  {
    #region static methods

    /// <summary>
    /// This method displays the list page.
    /// </summary>
    /// <param name="pageController"></param>
    public static void ShowList(PageController pageController)
    {
      // oddLine alternates the row style, and counterLine numbers rows from 0 for their "line"
      // ids. nbSelectableLines counts rows whose folder can be deleted; if it stays 0, the
      // select-all checkbox is disabled by script at the end of the page.
      bool oddLine = false;
      int counterLine = 0;
      int nbSelectableLines = 0;
      int rowsTotalNumber;

      DataSet ds;

      // The token is read before any output and is registered as the WFGEN_CSRF_TOKEN hidden field
      // right after ShowHeader runs.
      string HashedToken = pageController.GetDalviVioCsrfToken(true);

      // In this method absPage is only echoed back into a hidden field so the value survives the
      // next post.
      int absPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      string sortby = pageController.GetHttpParameter("SORTBY", Consts.FIELD_NAME);
      string order = pageController.GetHttpParameter("ORDER", "ASC");

      string filterField = pageController.GetHttpParameter("FILTER_FIELD", Consts.FIELD_NAME);
      string filterValue = pageController.GetHttpParameter("FILTER_VALUE", true);

      // The raw parameters are mapped to fixed spellings before use. For example, "description"
      // becomes the FIELD_DESCRIPTION entry and "xyz" falls back to FIELD_NAME. This matters
      // because filterField is later concatenated into the "UPPER(...)" expression, so it can only
      // be one of the listed constants.
      filterField = GetListedValue(filterField, Consts.FIELD_NAME, Consts.FIELD_NAME, Consts.FIELD_DESCRIPTION);
      // Sorting additionally allows FIELD_NB_PROCESSES, which the filter list does not.
      sortby = GetListedValue(sortby, Consts.FIELD_NAME, Consts.FIELD_NAME, Consts.FIELD_DESCRIPTION, Consts.FIELD_NB_PROCESSES);
      // A lowercase "desc" comes back as "DESC"; anything outside the two values becomes "ASC".
      order = GetListedValue(order, "ASC", "ASC", "DESC");

      // Only administrators and process folder managers may see the list. Anyone else gets the
      // error page, and nothing else is rendered.
      if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();

      // With a filter value, the criterion compares the upper-cased column with the upper-cased
      // input using Like, so "inv" is sent as "INV" against UPPER(NAME). Without one, a criterion
      // with a null value is added for the same field. The same collection feeds both
      // CountProcessFolders and GetProcessFolders, so the counter and the rows use one filter.
      filterCriterias.Add(filterValue != null ? new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.Like) : new FilterCriteria(filterField, null, ComparisonOperators.Like));

      #region 1) Build HTML header

      // The inline script defines deleteSelectedProcessFolders. It sets QUERY to
      // PROCESS_FOLDER_SAVE and MULTI_DEL_REQUEST to 'Y' on FORM_SELECTION, which sends Save into
      // its multiple-deletion branch once the confirmation succeeds.
      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFolderPageTitle"), false, false, true, "HTML 5", false, true, true,"");
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
      pageController.Write("<script>");
      pageController.Write("function deleteSelectedProcessFolders()");
      pageController.Write("{");
      pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'PROCESS_FOLDER_SAVE';");
      pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
      // Both labels go through FormatUnicodeStringToHexa before being placed inside the script
      // string literals, as every label embedded in script in this file does.
      pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
      pageController.Write("}");
      pageController.Write("</script>");
   
      pageController.Write("</head>");
      // ShowHeader writes the body tag and the forms that later links rely on, including
      // FORM_FILTER, so it must run before any row markup.
      try
      {
        ShowHeader(pageController, "LIST");

        pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", HashedToken);
      }
      catch (AdministrationException exc)
      {
        // An AdministrationException shows only its message; any other exception is also passed to
        // WriteErrorMessage.
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exc.Message);
        return;
      }
      catch (Exception exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exc.Message, exc);
        return;
      }

      try
      {
        // The count decides the counter label, whether the delete button starts enabled, and
        // whether any table body is written.
        rowsTotalNumber = processFoldersManager.CountProcessFolders(filterCriterias, pageController.CurrentUserIdentity);
      }
      catch (Exception exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
        return;
      }

      pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // Only administrators get an active "new folder" link. It submits FORM_FILTER with QUERY set
      // to PROCESS_FOLDER_FORM and ID_FOLDER set to -1. Non-administrators see the same text as an
      // inert DisabledLink.
      if (pageController.CurrentUserIdentity.IsAdministrator)
      {
        pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_FORM';document.getElementById('FORM_FILTER').ID_FOLDER.value='-1';document.getElementById('FORM_FILTER').submit();}\">" + pageController.GetLabel("ProcessFolderMenuNewProcessFolder") + "</a></td>");
      }
      else
      {
        pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"DisabledLink\">" + pageController.GetLabel("ProcessFolderMenuNewProcessFolder") + "</a></td>");
      }
      // Refresh resubmits FORM_FILTER as a list query, which keeps its sort, filter and page
      // hidden fields.
      pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_FILTER').QUERY.value='PROCESS_FOLDER_LIST';document.getElementById('FORM_FILTER').submit();}\">" + pageController.GetLabel("ProcessFolderMenuRefreshProcessFoldersList") + "</a></td>");

      if (pageController.CurrentUserIdentity.IsAdministrator)
      {///Administrator are allowed to select one or multiple processFolders only if processFolders has no associated processes yet
        // The button starts disabled only when the count is 0. The onclick handler runs the
        // multi-deletion script defined in the head.
        pageController.Write("<td class=\"Item\"><input type=\"button\" id=\"listDeleteBtn\"" + (rowsTotalNumber > 0 ? "" : "disabled") + " class=\"ListHeaderButton\" onclick=\"deleteSelectedProcessFolders();\" value=\"" + pageController.GetLabel("ProcessFolderListHeaderDelete") + "\" /></td>");
      }
      else
      {
        pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"DisabledLink\">" + pageController.GetLabel("ProcessFolderListHeaderDelete") + "</a></td>");
      }

      pageController.Write("<td class=\"Counter\"><span class=\"Label\">");
      // Zero uses its own label; any other count goes through GetCountedLabel, for example 3 gives
      // that label filled with 3.
      pageController.Write(rowsTotalNumber == 0 ? pageController.GetLabel("ProcessFolderListHeaderProcessFoldersFound_0") : pageController.GetCountedLabel("ProcessFolderListHeaderProcessFoldersFound", rowsTotalNumber));
      pageController.Write("</span></td>");
      pageController.Write("<td class=\"EmptyItem\">&nbsp;</td>");

      try
      {
        // One sort key with its direction; both values were whitelisted above.
        KeyedList SortByColumnsKeyedList = new KeyedList
        {
          { sortby, order }
        };

        // Only the four listed columns are requested. The current identity is passed along with
        // the same filter criteria used for the count.
        ds = processFoldersManager.GetProcessFolders(0, 0, new string[] { Consts.FIELD_ID_FOLDER, Consts.FIELD_NAME, Consts.FIELD_DESCRIPTION, Consts.FIELD_NB_PROCESSES }, SortByColumnsKeyedList, filterCriterias, false, pageController.CurrentUserIdentity);
      }
      catch (Exception exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
        return;
      }

      // The menu row stays open until the folders have been fetched, so a fetch error returns
      // before these closing tags are written.
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("<section>");
      pageController.Write("<div id=\"processFolderList\" class=\"DynamicListWrapper\">");
      // FORM_SELECTION posts the checked SELECTION values. Its hidden fields carry the list state,
      // and MULTI_DEL_REQUEST stays empty until deleteSelectedProcessFolders sets it.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);

      pageController.RegisterHiddenField("QUERY", "PROCESS_FOLDER_LIST");
      pageController.RegisterHiddenField("FILTER_FIELD", filterField);
      pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", absPage);
      pageController.RegisterHiddenField("MULTI_DEL_REQUEST", string.Empty);
      pageController.RegisterHiddenField("SORTBY", sortby);
      pageController.RegisterHiddenField("ORDER", order);

      pageController.Write("<script type = 'text/javascript'> dynamicList()");
      pageController.Write("</script>");

      pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<thead>");
      pageController.Write("<tr>");

      pageController.Write("<th class=\"CellHeaderCheckBox\">");
      pageController.Write("<span class=\"InvisibleLabel\"></span>");
      pageController.Write("<div>");
      // A row checkbox's click handler unchecks this select-all box, so it never stays checked
      // over a partial selection.
      pageController.Write("<input type=\"checkbox\" name=\"" + STATIC.SELECTION_ALL + "\" id=\"" + STATIC.SELECTION_ALL + "\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\" />");
      pageController.Write("</div>");
      pageController.Write("</th>");
      // The current order and sort column are passed to each sortable header. The last header for
      // the edit column gets empty values.
      pageController.ShowListCellHeaderHome(Consts.FIELD_NAME, pageController.GetLabel("ProcessFolderFormHeaderFilterSearchOnName"), "300px", order, sortby, null);
      pageController.ShowListCellHeaderHome(Consts.FIELD_DESCRIPTION, pageController.GetLabel("ProcessFolderListBodyCellHeaderDescription"), "390px", order, sortby, null);
      pageController.ShowListCellHeaderHome(Consts.FIELD_NB_PROCESSES, pageController.GetLabel("ProcessFolderListBodyCellHeaderProcesses"), "100px", order, sortby, "Numeric");
      pageController.ShowListCellHeaderHome(STATIC.EDIT, "", "100px", "", "", "Text");

      pageController.Write("</tr>");
      pageController.Write("</thead>");

      // The table body and the closing tags of the table, form, div and section are written only
      // inside this branch.
      if (rowsTotalNumber > 0)
      {
        pageController.Write("<tbody>");

        // Rows are read from the first table's DefaultView, in the order the manager returned
        // them.
        foreach (DataRowView rec in ds.Tables[0].DefaultView)
        {
          // A missing id falls back to NO_UID, and a missing process count falls back to 0.
          int processFolderID = DataAccess.GetInt32FieldValue(rec, Consts.FIELD_ID_FOLDER, Consts.NO_UID);
          string processFolderName = DataAccess.GetStringFieldValue(rec, Consts.FIELD_NAME);
          string processFolderDescription = DataAccess.GetStringFieldValue(rec, Consts.FIELD_DESCRIPTION);
          int nbProcesses = DataAccess.GetInt32FieldValue(rec, Consts.FIELD_NB_PROCESSES, 0);

          // oddLine is flipped before use, so the first row (index 0) gets "AltRow" and the second
          // gets "Row".
          oddLine = !oddLine;

          // The row id "line" plus counterLine matches the index later passed to
          // enableDeleteButton for the same row.
          pageController.Write("<tr class=\"" + (oddLine != true ? "Row" : "AltRow") + "\" id=\"line" + counterLine + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");

          #region cell checkbox

          pageController.Write("<td class=\"CellCheckBox\">", false);
          // Deletability is asked once per row. Only deletable rows get an enabled checkbox whose
          // value is the folder id. Save splits the posted SELECTION value on commas, so checking
          // folders 4 and 7 yields "4,7".
          if (processFoldersManager.CanDeleteProcessFolder(processFolderID)) ///Administrators can delete only folders with no process associated  
          {
            nbSelectableLines++;
            pageController.Write("<input type=\"checkbox\" id=\""+ STATIC.SELECTION+ "\" name=\"" + STATIC.SELECTION + "\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + counterLine + ");document.getElementById('" + STATIC.FORM_SELECTION + "')." + STATIC.SELECTION_ALL +".checked=false;\" value=\"" + processFolderID + "\"/>", false);
          }
          else
          {
            // The disabled checkbox has no value, and browsers do not post disabled controls, so
            // these rows never reach Save.
            pageController.Write("<input type=\"checkbox\" id=\"" + STATIC.SELECTION + "\" name=\"" + STATIC.SELECTION + "\" disabled=\"disabled\"/>", false);
          }
          pageController.Write("</td>");
          #endregion
          pageController.Write("<td class=\"CellText\">", false);
          // The name link sets SORTBY to NAME on FORM_FILTER and calls edit with 'PROCESS_LIST'
          // and this folder's id, which leads to the process list rather than the folder form.
          pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("FolderListTooltipShow", processFolderName) + "\" href=\"javascript:{document.getElementById('FORM_FILTER').SORTBY.value='NAME';edit('PROCESS_LIST'," + processFolderID + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_FOLDER)}\">" + processFolderName + "</a>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText\">", false);
          // The title holds the full HTML-encoded description. The visible text is cut with
          // Ellipses to AdministrationTruncateValue before encoding.
          pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(processFolderDescription) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(processFolderDescription, pageController.AdministrationTruncateValue)) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellNumeric\">", false);
          pageController.Write("<span class=\"Label\">" + nbProcesses + "&nbsp;</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText\">", false);
          // The edit link reuses FORM_FILTER, setting QUERY to PROCESS_FOLDER_FORM and ID_FOLDER
          // to this folder's id, so ShowForm opens in update mode for it.
          pageController.Write("<a class=\"Link\" title=\"" +pageController.GetLabel("TooltipEdit") + processFolderName + "\"href=\"javascript:{document.getElementById('FORM_FILTER')." + STATIC.QUERY + ".value='" + STATIC.PROCESS_FOLDER_FORM + "';document.getElementById('FORM_FILTER').ID_FOLDER.value='" + processFolderID + "';document.getElementById('FORM_FILTER').submit();}\">" + pageController.GetLabel("FolderEditLink") + "</a>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText\">&nbsp;</td>");
          pageController.Write("</tr>");

          // The counter is incremented after the row is written, so row ids and enableDeleteButton
          // indexes start at 0.
          counterLine++;
        }

        // The DataSet is disposed only after every row has been rendered from its view.
        ds.Dispose();
        pageController.Write("</tbody>");
        pageController.Write("</table>");
        pageController.Write("</form>");
        pageController.Write("</div>");
        pageController.Write("</section>");
      }

      // This covers both an empty list and a list in which no folder can be deleted; select-all is
      // then disabled through script.
      if (nbSelectableLines == 0)
      {
        pageController.Write("<script type=\"text/javascript\">");
        pageController.Write("      document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
        pageController.Write("</script>");
      }

      // The WFD_CONFIRM div is the container for the jQuery UI dialog that the trailing script
      // creates with autoOpen false. The LabelsPopup entries supply its button captions.
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
      pageController.Write("</body>");
      pageController.Write("</html>");

      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      pageController.Write("</script>");

    #endregion

    }

    /// <summary>
    /// This method persists.
    /// </summary>
    /// <param name="pageController"></param>
    public static void Save(PageController pageController)
    {
      // ds starts as null so the update catch block can dispose it only when it was actually
      // loaded.
      DataSet ds = null;
      // These list-state values are only echoed into FORM_REDIR so the next page keeps the user's
      // page, sort and filter.
      int absPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      string sortby = pageController.GetHttpParameter("SORTBY", Consts.FIELD_NAME);
      string order = pageController.GetHttpParameter("ORDER", "ASC");

      string filterField = pageController.GetHttpParameter("FILTER_FIELD", Consts.FIELD_NAME);
      string filterValue = pageController.GetHttpParameter("FILTER_VALUE", true);

      // A missing id becomes NO_UID. A negative id is treated below as a creation request.
      int processFolderID = pageController.GetInt32HttpParameter(Consts.FIELD_ID_FOLDER, Consts.NO_UID);
      string processFolderName = pageController.GetHttpParameter(Consts.FIELD_NAME);
      // A missing or empty name becomes string.Empty; any other name goes through
      // Helper.EncodeName with the ANSI restriction setting. The encoded name is what the
      // existence and uniqueness checks use and what is stored.
      processFolderName = string.IsNullOrEmpty(processFolderName) ? string.Empty : Helper.EncodeName(processFolderName, true, null, pageController.AdministrationRestrictNamesToAnsi);
      string processFolderDescription = pageController.GetHttpParameter(Consts.FIELD_DESCRIPTION);
      // ID_MANAGER comes from the form's select, but it is only written to the row when the
      // current user is an administrator.
      int processFolderIDManager = pageController.GetInt32HttpParameter(Consts.FIELD_ID_MANAGER, Consts.NO_UID);

      // Only an exact "Y" in either flag triggers deletion; missing flags default to "N".
      string multiDelRequest = pageController.GetHttpParameter(STATIC.MULTI_DEL_REQUEST, "N");
      string delRequest = pageController.GetHttpParameter(STATIC.DEL_REQUEST, "N");

      // With nothing selected the list is empty, and the split below yields one empty piece that
      // fails IsInt32.
      string listOfIDs = pageController.GetHttpParameter(STATIC.SELECTION,"");

      // Non-administrators must manage the posted folder id to go further. Every deletion path
      // below additionally requires administrator rights.
      if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processFolderID))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      // For example, ID_FOLDER -1 gives a creation. ID_FOLDER 12 with DEL_REQUEST "Y" gives a
      // deletion with writesRequest false. ID_FOLDER 12 alone gives an update. A multiple deletion
      // ignores the other flags because it has its own branch.
      bool multi = (multiDelRequest == "Y");
      bool createsRequest = (processFolderID < 0);
      bool deleteRequest = (delRequest == "Y");
      bool writesRequest = (processFolderID > 0 && !deleteRequest);

      // The header is built before any work, so both error messages and the redirect form follow
      // it.
      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFolderPageTitle"));

      #region Process multiple deletions

      if (multi)
      {
        try
        {
          // Ids are handled one at a time and pieces that are not integers are skipped, so "4,7"
          // deletes 4 and then 7. If a later id fails a check, the method returns and folders
          // deleted before it stay deleted.
          foreach (string id in listOfIDs.Split(Convert.ToChar(",")))
          {
            if (ConvertHelper.IsInt32(id))
            {
              int folderToDelID = Convert.ToInt32(id);
              if (!processFoldersManager.ProcessFolderExists(folderToDelID))
              {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                return;
              }
            
              // Each id must be deletable according to the manager, and the user must be an
              // administrator; either failure stops the whole loop.
              if ((!processFoldersManager.CanDeleteProcessFolder(folderToDelID)) || !(pageController.CurrentUserIdentity.IsAdministrator)) //Only admins can delete folders
              {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessFolderDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionProcessFolderDeletionNotAllowed"));
                return;
              }

              processFoldersManager.DeleteProcessFolderCore(folderToDelID,pageController.Settings);
            }
          }                
        }
        catch (Exception exc)
        {
          // Any exception in the loop, including one from a deletion, ends processing with the
          // deletion error message.
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"),exc);
          return;               
        }      
      }
      #endregion
      
      #region Process insertion, update or single deletion, if needed
      else
      { 
        bool processFolderExists;

        try
        {
          // Existence is checked by encoded name, not by id. ShowForm's removeFolder copies
          // NAME_ORIG back into NAME before a delete submit, so this check uses the stored name
          // even if the user edited the field.
          processFolderExists = processFoldersManager.ProcessFolderExists(processFolderName);
        }
        catch (Exception exc)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
          return;
        }

        // A creation whose name already exists is rejected as a duplicate.
        if ((createsRequest) && (processFolderExists))
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordProcessFolderName")));
          return;
        }    

        // A deletion whose name is not found produces the "already deleted" error.
        if ((deleteRequest) && (!processFolderExists))
        {              
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
          return;                            
        }
        try
        {
          if (deleteRequest)
          {
            // Single deletion applies the same rule as the list: the folder must be deletable and
            // the user must be an administrator.
            if (!processFoldersManager.CanDeleteProcessFolder(processFolderID) || !(pageController.CurrentUserIdentity.IsAdministrator)) //Only admins can delete folders
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessFolderDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionProcessFolderDeletionNotAllowed"));
              return;
            }
          }
        }
        catch (Exception exc)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
          return;
        }
              
          // For updates, uniqueness is checked with both the name and this folder's id.
          if (writesRequest)
          {
            bool isProcessNameUnique;

            try
            {
              isProcessNameUnique = processFoldersManager.IsProcessFolderUnique(processFolderName, processFolderID); 
            }
            catch (Exception exc)
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
               return;
            }
            if (!isProcessNameUnique)
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorDescriptionNotUniqueRecordProcessFolderName")));
              return;
            }
          }

          if (deleteRequest)
          { 
            try
            {
              // The rights checks above have already passed, so the deletion goes straight to
              // DeleteProcessFolderCore with the page settings.
              processFoldersManager.DeleteProcessFolderCore(processFolderID,pageController.Settings);
            }
            catch (Exception exc)
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
              return;
            }
          } 
        else
          {
            #region Update code

            // Creation and update share this code. Table 0 holds the folder row, and table 1 holds
            // its administrator row.
            try
            {
              DataRow rProcessFolder;
              DataRow rProcessFolderAdministrator;

              if (createsRequest)///Creates request
              {                       
                // For a creation, new rows are built from the empty DataSet's schema; they are
                // only attached to their tables once filled in.
                ds = processFoldersManager.GetEmptyProcessFolder(true);///Get an empty ProcessFolder DataSet                  
                rProcessFolder = ds.Tables[0].NewRow();                
                rProcessFolderAdministrator = ds.Tables[1].NewRow();
              }
              else///Updates request
              {
                // For an update, the existing rows are edited in place, so ADO.NET marks them
                // modified. If the folder has no row, the indexer throws and the catch below
                // reports a generic error.
                ds = processFoldersManager.GetProcessFolder(processFolderID, true);///Get a ProcessFolder DataSet
                rProcessFolder = ds.Tables[0].Rows[0];
                rProcessFolderAdministrator = ds.Tables[1].Rows[0]; 
              }          

              if (createsRequest)///Creates request                    
              {
                // The new identifier is copied into the administrator row so both rows refer to
                // the same folder.
                rProcessFolder[Consts.FIELD_ID_FOLDER] = processFoldersManager.GetNewProcessFolderIdentifier();
                rProcessFolderAdministrator[Consts.FIELD_ID_FOLDER] = rProcessFolder[Consts.FIELD_ID_FOLDER];        
              }

              rProcessFolder[Consts.FIELD_NAME] = processFolderName;
              rProcessFolder[Consts.FIELD_DESCRIPTION] = processFolderDescription;
              // For non-administrators the administrator row keeps whatever values it already had.
              if (pageController.CurrentUserIdentity.IsAdministrator)
              {///Only administrators are allowed to change administrator.
                rProcessFolderAdministrator[Consts.FIELD_ID_PARTICIPANT] = processFolderIDManager;
                rProcessFolderAdministrator[Consts.FIELD_ID_PERM_TYPE] = "MANAGER";
              }
               
              if (createsRequest)///Creates request
              {
               // New rows are added only after every column has been set; updated rows are already
               // in their tables.
               ds.Tables[0].Rows.Add(rProcessFolder);
               ds.Tables[1].Rows.Add(rProcessFolderAdministrator);
              }

              // The id is read back from the row so FORM_REDIR carries it. For example, a creation
              // that received id 57 reopens the form for folder 57 in update mode.
              processFolderID = DataAccess.GetInt32FieldValue(rProcessFolder, Consts.FIELD_ID_FOLDER, Consts.NO_UID);///Fix ID_FOLDER (if this processFolder has just been created)             

              // A non-negative NbAdministrators sends the save through the license-checked update,
              // and a false result shows the license error. A negative value saves through
              // UpdateProcessFolderCore with no limit check.
              if (pageController.LicenseProperties.NbAdministrators >= 0) ///License limits the number of process folders
              {///Update will fail if license doesnt allow the creation of ProcessFolders            
                if (!(processFoldersManager.UpdateProcessFolderWithAdminLicenseCheck(ds, true, pageController.LicenseProperties.NbAdministrators)))  
                {
                  pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr003"));
                  return;
                }
              }
              else
              {///Update will be allowed as many times as desired
                 processFoldersManager.UpdateProcessFolderCore(ds);
              }
             }
            catch (Exception exc)
            {
              pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
              // ds can still be null here if the fetch itself threw.
              ds?.Dispose();
              return;
            }
            #endregion          
            ds.Dispose();              
          }        
        }
      
      #endregion
      
      #region Redirection HTML code

      // FORM_REDIR is submitted by the script below as soon as it loads.
      pageController.Write("<Body class=\"AdminPage\">");
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);

      // Deletions return to the list. Creations and updates go back to the form for the folder id
      // computed above.
      if (multi || deleteRequest)
      {
        pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_FOLDER_LIST);///Stay on list page
      }
      else
      {
        pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_FOLDER_FORM); /// Redirects to form page
      }

      pageController.RegisterHiddenField(STATIC.FILTER_FIELD, filterField);
      pageController.RegisterHiddenField(STATIC.FILTER_VALUE, filterValue);
      pageController.RegisterHiddenField(STATIC.ID_FOLDER, processFolderID);
      pageController.RegisterHiddenField(STATIC.SORTBY, sortby);
      pageController.RegisterHiddenField(STATIC.ORDER, order);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", absPage);


      pageController.Write("</form>");
      pageController.Write("<script>");
      // Submitting at once sends the user to the next page without showing anything from this
      // request.
      pageController.Write("document.getElementById('FORM_REDIR').submit();");
      pageController.Write("</script>");
      pageController.Write("</body>");
      pageController.Write("</html>");

      #endregion
    }

    /// <summary>
    /// This method displays the page header section.
    /// </summary>
    private static void ShowHeader(PageController pageController, string pageMode)
    {
      // titleKey ends up as a label, a folder name, or null for any mode other than LIST, EDIT or
      // NEW.
      string titleKey = null;
      string folderName = null;

      // These values are read straight from the request again rather than taken from the caller,
      // so the whitelisting in ShowList does not apply to them.
      int absPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      string sortby = pageController.GetHttpParameter("SORTBY", Consts.FIELD_NAME);
      string order = pageController.GetHttpParameter("ORDER", "ASC");

      string filterField = pageController.GetHttpParameter("FILTER_FIELD", Consts.FIELD_NAME);
      string filterValue = pageController.GetHttpParameter("FILTER_VALUE", true);

      // folderID is used for the breadcrumb name and is carried in FORM_PROCESS and FORM_FILTER.
      int folderID = pageController.GetInt32HttpParameter(STATIC.ID_FOLDER, Consts.NO_UID);
      ProcessFoldersManager admFoldersBrowser = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      ArrayList arrayTitles = new ArrayList();

      // List mode stores one breadcrumb entry and other modes store two. Only the Count is read
      // later, to decide whether the locator link is shown.
      if (pageMode == STATIC.LIST)
      {
        arrayTitles.Add(pageController.GetLabel("LocatorFolders"));
      }
      else
      {
        arrayTitles.Add(new string[] { pageController.GetLabel("LocatorFolders"), "javascript:{document.getElementById('FORM_FILTER').submit();}" });

        // Only the NAME column is loaded. A load failure is rethrown as a plain Exception with the
        // unexpected-error label, which the caller's catch shows.
        if ((folderID != Consts.NO_UID))
        {
          DataSet ds;

          try
          {
            ds = admFoldersBrowser.GetProcessFolder(folderID, new string[] { Consts.FIELD_NAME }, false);
          }
          catch (Exception exc)
          {
            throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
          }

          // If no row comes back, this indexer throws outside the try and the exception reaches
          // the caller.
          folderName = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0], Consts.FIELD_NAME);
          ds.Dispose();
        }
        else
        {
          folderName = "";
        }
        arrayTitles.Add(folderName);
      }

      // A PROCESS_FOLDER_LIST query adds the BodyDynamicListPages id to the body. The onload
      // action depends only on the mode: list mode refreshes FORM_SELECTION, and other modes focus
      // the NAME field of FORM_SAVE.
      if (pageController.Request[STATIC.QUERY] == STATIC.PROCESS_FOLDER_LIST)
      {
        pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\"" + (pageMode == STATIC.LIST ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");
      }
      else
      {
        pageController.Write("<body class=\"AdminPage\"" + (pageMode == STATIC.LIST ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");
      }

      // FORM_FOLDERS is the target of the locator link below and goes back to the folder list.
      // FORM_PROCESS carries this folder's id with a process-list query. Both forward FILTER_FIELD
      // and FILTER_VALUE exactly as received.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FOLDERS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_FOLDER_LIST);
      pageController.RegisterHiddenField(STATIC.FILTER_FIELD, pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField(STATIC.FILTER_VALUE, pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", absPage);      
      pageController.Write("</form>");
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_LIST);
      pageController.RegisterHiddenField(STATIC.FILTER_FIELD, pageController.GetHttpParameter("FILTER_FIELD"));
      pageController.RegisterHiddenField(STATIC.FILTER_VALUE, pageController.GetHttpParameter("FILTER_VALUE"));
      pageController.RegisterHiddenField(STATIC.ID_FOLDER, folderID);
      pageController.Write("</form>");

      #region Tabs content presentation

      pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

      // The locator link back to the folder list appears only outside list mode, where two
      // breadcrumb entries exist.
      if (arrayTitles.Count > 1)
      {
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Locator\">", false);
        pageController.Write("<a class=\"Link\" href=javascript:document.getElementById('FORM_FOLDERS').submit()>" + pageController.GetLabel("ProcessFolderHeaderTitleProcessFolderList") + "</a>", false);
        pageController.Write("</td>");
        pageController.Write("</tr>");
      }

      // For example, "EDIT" shows the folder name loaded above, and "NEW" shows the new-folder
      // label.
      switch (pageMode)
      {
        case STATIC.LIST:
          titleKey = pageController.GetLabel("ProcessFolderHeaderTitleProcessFolderList");
          break;

        case STATIC.EDIT:
          titleKey = folderName;
          break;

        case STATIC.NEW:
          titleKey = pageController.GetLabel("ProcessFolderHeaderTitleNewProcessFolder");
          break;
      }

      pageController.Write("<tr class=\"RowTitle\">");
      pageController.Write("<td class=\"Title\"><span class=\"Label\">" + titleKey + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      // Form pages end here; only the list page gets the filter form.
      if (pageMode != STATIC.LIST)
      {
        return;
      }

      #endregion Tabs content presentation

      pageController.Write("<table class=\"Filter\" cellpadding=\"0\"  cellspacing=\"0\" >");
      // FORM_FILTER is also used by the list's new, refresh, name and edit links, which overwrite
      // QUERY or ID_FOLDER before submitting it. CHILD_PAGE is always 1 here.
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

      pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_FOLDER_LIST);
      pageController.RegisterHiddenField("SHOWLIST", "");
      pageController.RegisterHiddenField(STATIC.SORTBY, sortby);
      pageController.RegisterHiddenField(STATIC.ORDER, order);
      pageController.RegisterHiddenField(STATIC.ID_FOLDER, folderID);
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", absPage);
      pageController.RegisterHiddenField(STATIC.CHILD_PAGE, 1);

      pageController.Write("<tr>");
      pageController.Write("<td class=\"FormValue\" width=\"100%\">", false);
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessFolderFormHeaderFilterSearchOn") + "</span>", false);

      // The two options match the filter fields that ShowList accepts. The currently filtered
      // field is preselected.
      KeyedList filterFields = new KeyedList
      {
        { Consts.FIELD_NAME, pageController.GetLabel("ProcessFolderFormHeaderFilterSearchOnName") },
        { Consts.FIELD_DESCRIPTION, pageController.GetLabel("ProcessFolderFormHeaderFilterSearchOnDescription") }
      };

      pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >", false);
      pageController.BuildSelectOptions(filterFields, filterField);
      pageController.Write("</select>", false);
      // The filter value is HTML-encoded because it is written back inside an attribute.
      pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(filterValue) + "\" />", false);
      // Clicking the button sets SHOWLIST to 'Y' before the form submits.
      pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ProcessFolderListHeaderOk") + "\" onclick=\"document.getElementById('FORM_FILTER').SHOWLIST.value='Y'\"/>", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"ExtraLine\">");
      pageController.Write("<td></td>");// line used for display in white divider between tooltips and Table.
      pageController.Write("</tr>");
      pageController.Write("</form>");
      pageController.Write("</table>");
    }

    /// <summary>
    /// Returns the entry of allowedValues matching value, or defaultValue when none matches.
    /// </summary>
    private static string GetListedValue(string value, string defaultValue, params string[] allowedValues)
    {
      // The comparison is ordinal and case-insensitive, and the allowed spelling is returned, so
      // ("desc", "ASC", "ASC", "DESC") gives "DESC". A null value matches nothing and yields
      // defaultValue.
      foreach (string allowedValue in allowedValues)
      {
        if (string.Equals(value, allowedValue, StringComparison.OrdinalIgnoreCase))
        {
          return allowedValue;
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// This method displays the form.
    /// </summary>
    /// <param name="pageController"></param>
    public static void ShowForm(PageController pageController)
    {
      // These defaults remain in new mode, where nothing is loaded.
      string processFolderName = null;
      string processFolderDescription = null;
      int processFolderIDManager = 0;
      DataSet dsManagers = null;
      // The token is read before output and registered as a hidden field after ShowHeader, as in
      // ShowList.
      string HashedToken = pageController.GetDalviVioCsrfToken(true);
      int absPage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

      string sortby = pageController.GetHttpParameter("SORTBY", Consts.FIELD_NAME);
      string order  = pageController.GetHttpParameter("ORDER", "ASC");

      string filterField = pageController.GetHttpParameter("FILTER_FIELD", Consts.FIELD_NAME);
      string filterValue = pageController.GetHttpParameter("FILTER_VALUE", true);
      
      int processFolderID = pageController.GetInt32HttpParameter(Consts.FIELD_ID_FOLDER, Consts.NO_UID);

      // This is the same rights check Save applies to the posted id, so a user who can open the
      // form can also post it.
      if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processFolderID))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }

      ProcessFoldersManager admfoldersMgr = new ProcessFoldersManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      // Any id other than NO_UID opens the form in update mode.
      bool updateMode = (processFolderID != Consts.NO_UID);

      #region buil html header
      // checkProcessFolderInformation validates NAME, DESCRIPTION and ID_MANAGER in the browser;
      // returning false cancels the FORM_SAVE submit through its onsubmit handler. removeFolder
      // asks for confirmation, then sets DEL_REQUEST to 'Y' and restores NAME from NAME_ORIG so
      // Save finds the folder by its stored name.
      pageController.BuildHtmlHeader(pageController.GetLabel("ProcessFolderPageTitle"), false, false, true, "HTML 5", false, true, true,"");
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("function checkProcessFolderInformation()");
      pageController.Write("{	");
      pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessFolderNameNull")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessFolderNameSpace")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
      pageController.Write("  {");
      pageController.Write("    return false;");
      pageController.Write("  }");
      pageController.Write("  if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessFolderDescriptionNull")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessFolderDescriptionSpace")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
      pageController.Write("  {");
      pageController.Write("    return false;");
      pageController.Write("  }");
      pageController.Write("  if(!checkSelectFieldInformation(document.getElementById('FORM_SAVE').ID_MANAGER,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorProcessFolderProcessManagerNotSelected")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
      pageController.Write("  {");
      pageController.Write("    return false;");
      pageController.Write("  }");
      pageController.Write("  return true;");
      pageController.Write("}");
      pageController.Write("function removeFolder() {");
      pageController.Write("  $.confirm( ");
      pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
      pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
      pageController.Write("      function(){ ");
      pageController.Write("               document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
      pageController.Write("               document.getElementById('FORM_SAVE').NAME.value = document.getElementsByName('NAME_ORIG')[0].value;");
      pageController.Write("               document.getElementById('FORM_SAVE').submit();");
      pageController.Write("      },");
      pageController.Write("      function(){ } ");
      pageController.Write("	);");
      pageController.Write("}");
      pageController.Write("</script>");

      pageController.Write("</head>");
      try
      {
        // The header mode follows updateMode: EDIT shows the folder name as the title and NEW
        // shows the new-folder label.
        ShowHeader(pageController, updateMode ? STATIC.EDIT : STATIC.NEW);
        pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", HashedToken);
      }
      catch (AdministrationException exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exc.Message);
        return;
      }
      catch (Exception exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exc.Message, exc);
        return;
      }
      #endregion buil html header
      
      if (updateMode)
      {
        DataSet ds;

        try
        {
          // The row is read outside the try, so a missing folder throws from the indexer.
          ds = admfoldersMgr.GetProcessFolder(processFolderID, new string[] { Consts.FIELD_NAME, Consts.FIELD_DESCRIPTION, Consts.FIELD_ID_MANAGER, Consts.FIELD_NB_PROCESSES}, false);
        }
        catch (Exception exc)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
          return;
        }

        DataRow pFolderRow = ds.Tables[0].Rows[0];

        processFolderName = DataAccess.GetStringFieldValue(pFolderRow, Consts.FIELD_NAME);
        processFolderDescription = DataAccess.GetStringFieldValue(pFolderRow, Consts.FIELD_DESCRIPTION);
        // A missing manager gives 0, which becomes the preselected value passed to
        // BuildSelectOptions.
        processFolderIDManager = DataAccess.GetInt32FieldValue(pFolderRow, Consts.FIELD_ID_MANAGER, 0);
        ds.Dispose();
      }
      else
      {
        // In new mode the id is set to NO_UID, and that value is posted back as ID_FOLDER.
        processFolderID = Consts.NO_UID;
      }

      pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");

      if (updateMode)
      {
        pageController.Write("<td class=\"Information\">" + pageController.GetLabel("ProcessFolderFormHeaderProcessFolderInformation", processFolderID) + "</td>");
      }
      else
      {
        pageController.Write("<td class=\"Information\">&nbsp;</td>");
      }

      pageController.Write("</tr>");
      pageController.Write("</table>");
      // FORM_SAVE posts to Save through QUERY PROCESS_FOLDER_SAVE. DEL_REQUEST stays empty until
      // removeFolder sets it. The list-state fields let Save echo them into its redirect.
      pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=" + pageController.ScriptPath + " onsubmit=\"javascript:return checkProcessFolderInformation();\">", false);
      pageController.RegisterHiddenField(STATIC.QUERY, STATIC.PROCESS_FOLDER_SAVE);
      pageController.RegisterHiddenField(STATIC.ID_FOLDER, processFolderID);
      pageController.RegisterHiddenField(STATIC.DEL_REQUEST, "");
      pageController.RegisterHiddenField("ABSOLUTE_PAGE", absPage);
      pageController.RegisterHiddenField(STATIC.SORTBY, sortby);
      pageController.RegisterHiddenField(STATIC.ORDER, order);
      pageController.RegisterHiddenField(STATIC.FILTER_FIELD, filterField);
      pageController.RegisterHiddenField(STATIC.FILTER_VALUE, filterValue);
      pageController.Write("<div id=\"FormBodyWrapper\">");
      pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessFolderFormBodyNameField") + "</span></td>");
      // The name is limited to 64 characters in the browser. In update mode the current value is
      // HTML-encoded into the attribute.
      pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"NAME\" size=\"" + 56 + "\" maxlength=\"" + 64 + "\" value=\"" + (updateMode ? pageController.Server.HtmlEncode(processFolderName) : string.Empty) + "\"/>");
      if (updateMode)
      {
        // NAME_ORIG exists only in update mode, which is the only mode with an enabled delete
        // button that calls removeFolder.
        pageController.RegisterHiddenField("NAME_ORIG", processFolderName);
      }
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessFolderFormBodyDescriptionField") + "</span></td>");
      // The description is limited to 255 characters in the browser.
      pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DESCRIPTION\" size=\"" + 56 + "\" maxlength=\"" + 255 + "\" value=\"" + (updateMode ? pageController.Server.HtmlEncode(processFolderDescription) : "") + "\"/></td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("ProcessFolderFormBodyProcessManagerField") + "</span></td>");
      pageController.Write("<td class=\"FieldValue\">", false);
      // For non-administrators the select is disabled, and browsers do not post disabled controls.
      // Save only writes the manager for administrators anyway.
      pageController.Write("<select name=\"ID_MANAGER\" class=\"Select\" " + (pageController.CurrentUserIdentity.IsAdministrator?"":"disabled") + ">");
      // The first option has an empty value and is the one checkSelectFieldInformation is given on
      // submit.
      pageController.Write("<option value=\"\">" + pageController.GetLabel("ProcessFolderFormBodyProcessFolderFieldSelectText") + "</option>");
      #region retrieve users and groups

      try
      {
        // Participants eligible as process managers fill the select, with the folder's current
        // manager preselected.
        dsManagers = admfoldersMgr.GetParticipantsAsProcessManagers();
        pageController.BuildSelectOptions(dsManagers.Tables[0], Consts.FIELD_ID_PARTICIPANT, Consts.FIELD_NAME, processFolderIDManager);
        dsManagers.Dispose();
      }
      catch (Exception exc)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
        // dsManagers is still null if the fetch itself threw.
        dsManagers?.Dispose();
        return;
      }

      #endregion
      pageController.Write("</select>", false);
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("<script type = 'text/javascript'> dynamicForm(" + 200 + ")");
      pageController.Write("</script>");
      pageController.Write("</div>");
      pageController.Write("<table class=\"FormFooter\">");
      pageController.Write("<tr>");
      pageController.Write("<td class=\"Buttons\">", false);
      // An existing folder gets a submit button named EDIT. Delete is enabled only when the folder
      // can be deleted and the user is an administrator, the same rule Save enforces on the
      // server.
      if (updateMode)
      {
        pageController.Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("ProcessFolderFormFooterSaveButton") + "\" />", false);
        ///deal with delete button
        try
        {
          if (admfoldersMgr.CanDeleteProcessFolder(processFolderID) && pageController.CurrentUserIdentity.IsAdministrator) //Only admins can delete folders
          {
            pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("ProcessFolderFormFooterDelButton") + "\" onclick=\"removeFolder();\" />", false);
           }
          else
          {
            pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel("ProcessFolderFormFooterDelButton") + "\" />", false);
          }
        }
        catch (Exception exc)
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
          return;
        }
      }
      else
      {
        // A new folder gets only a submit button named NEW.
        pageController.Write("<input class=\"Button\" type=\"submit\" name=\"NEW\" value=\"" + pageController.GetLabel("ProcessFolderFormFooterSaveButton") + "\" />", false);
      }
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      pageController.Write("</form>");

      // The WFD_ALERT and WFD_CONFIRM divs are the containers for the dialogs the trailing script
      // creates with autoOpen false. LabelsPopup supplies the dialog button captions for both.
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
      pageController.Write("</body>");
      pageController.Write("</html>");
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      pageController.Write("</script>");

    }
  #endregion
  }
}
