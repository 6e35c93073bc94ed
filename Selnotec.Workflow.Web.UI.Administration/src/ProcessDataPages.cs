/*
 * Renders the administration list of one process's data items as a full HTML page with its client
 * scripts. It first checks that the user may manage the process. It then writes the shared
 * scripts: drag-to-reorder, row highlighting, delete, add/edit dialogs and the priority arrows. A
 * pending up/down move posted through FORM_PRIORITY is applied before the list is counted and
 * fetched, so the page shows the new order. Three hidden forms (FORM_DATA_EDIT, FORM_PRIORITY and
 * FORM_SELECTION) carry the list state, such as sort, page and filters, back on each round trip.
 * Rows are built from one dataset fetch, and the link formats they contain are parsed again by the
 * client scripts.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using System;
using System.Data;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDataPages
    {
        /// <summary>
        /// Writes the whole response through pageController, returning early after writing an error
        /// message on any failed authorization, header, move, count or fetch step; each early
        /// return ends the page at the error.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            // Holds the CountProcessData result, which is shown in the toolbar counter label.
            int rowCount;
            // Row counter used for each row id ("line0", "line1", ...) and passed to
            // enableDeleteButton; it increments once per rendered row.
            int i = 0;
            // Toggled before each row is written, so the first row gets AltRow, the second Row,
            // and so on.
            bool odd = false;
            // Counts rows whose checkbox is enabled; zero leads to the select-all box being
            // disabled after the table.
            int enabledSelectionCheckBoxCounter = 0;
            KeyedList columnAndOrdering;
            // Starts null so the move branch's catch can tell whether GetProcessData had already
            // returned a dataset to dispose.
            DataSet processDataVw = null;
            var csrfToken = pageController.GetDalviVioCsrfToken(true);
            var view = pageController.GetHttpParameter("VIEW");
            // Defaults to display-order sort ascending; only this sort enables drag reordering and
            // skips the priority confirmation.
            var sortBy = pageController.GetHttpParameter("SORTBY", "DISP_ORDER");
            var orderBy = pageController.GetHttpParameter("ORDER", "ASC");
            // Page number is only carried through the hidden forms and the edit script; this
            // method does not page the fetched rows itself.
            var absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            var idFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            var idProcess = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            var processVersion = pageController.GetInt32HttpParameter("VERSION", 1);
            // Filled by setProcessDataPriority with the clicked row's DISP_ORDER value, not its
            // position; the default 0 means no move was requested.
            var rowIndex = pageController.GetInt32HttpParameter("SELECTION_ROW_ID", 0);
            // Expected to be INCREASE or DECREASE from the arrow links; any other non-null value
            // with a nonzero row id is treated as a move down.
            var action = pageController.GetHttpParameter("ACTION");
            var processDataManager = new ProcessDataManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // Access needs either administrator rights or membership in the manager group of the
            // folder that holds this process, looked up from idProcess.
            if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(processDataManager.GetProcessFolderIdentifier(idProcess)))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // These three flags shape the page: subflow adds a Direction column and larger
            // dialogs, read-only disables every editing control, and built-in form protects the
            // FORM_HTML item from deletion.
            var isSubflow = processDataManager.IsSubflow(idProcess);
            var isProcessReadOnly = processDataManager.IsProcessReadOnly(idProcess);
            var isProcessBuiltInForm = processDataManager.IsProcessBuiltInForm(idProcess);
            // One filter on ID_PROCESS is shared by the move, the count and the list fetch, so all
            // three work on the same set of items.
            var filterCriteriaCollection = new FilterCriteriaCollection()
            {
                new FilterCriteria("ID_PROCESS", idProcess, ComparisonOperators.Equals)
            };

            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDataPageTitle"), false, false, true, "HTML 5", false, true, true, "");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script type=\"text/javascript\">");
            // Declared on every page because the highlight functions read it, even when the
            // sortable script below is not written.
            pageController.Write("var isSorting = false;");
            pageController.Write("</script>");
            // Drag reordering is only offered on editable processes sorted by display order; the
            // same condition gates the AJAX status indicators in the toolbar.
            if (!isProcessReadOnly && sortBy == "DISP_ORDER")
            {
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery-ui.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("var currentRowIndex;");
                pageController.Write("$(document).ready(function(){");
                pageController.Write("  $(\"#PROCESS_DATA_TABLE tbody\").sortable({");
                // Excludes the header row, whose id is tableHeader, from being dragged.
                pageController.Write("    items: 'tr:not(#tableHeader)',");
                pageController.Write("    placeholder: 'RowEmpty',");
                pageController.Write("    cursor: 'move',");
                pageController.Write("    start: function(event, ui) {");
                pageController.Write("      isSorting = true;");
                pageController.Write("      // Assumes the maximum number of columns is 7");
                pageController.Write("      ui.placeholder.html('<td colspan=\"7\">&nbsp;</td>');");
                // Records the row's position before the drag so the server receives both
                // OLD_ROW_INDEX and NEW_ROW_INDEX.
                pageController.Write("      currentRowIndex = ui.item.index();");
                pageController.Write("    },");
                pageController.Write("    update: function(event, ui) {");
                pageController.Write("      $(\"#AjaxErrorImage,#AjaxErrorLabel\").hide();");
                pageController.Write("      $(\"#AjaxUpdateImage,#AjaxUpdateLabel\").fadeIn();");
                // Reads the item id from the row's edit link: for href
                // "javascript:{editProcessData(12,'TEXT');}" the substring between "(" and the
                // first "," is "12".
                pageController.Write("      var relDataId = $(\"#\" + ui.item.attr('id')).find(\"a[href*='editProcessData(']\").attr('href');");
                pageController.Write("      relDataId = relDataId.substring(relDataId.indexOf(\"(\") + 1, relDataId.indexOf(\",\"));");
                pageController.Write("      var myUrl = '" + pageController.ScriptPath + "';");
                // Sort column and order are URI-escaped because they come straight from the
                // request; the row indexes are positions within the table body.
                pageController.Write("      var myData = 'QUERY=PROCESS_DATA_REORDER&ID_PROCESS=" + idProcess + "&ID_RELDATA='+relDataId+'&OLD_ROW_INDEX='+currentRowIndex+'&NEW_ROW_INDEX='+ui.item.index()+'&SORTBY=" + Uri.EscapeDataString(sortBy ?? String.Empty) + "&ORDER=" + Uri.EscapeDataString(orderBy ?? String.Empty) + "';");
                pageController.Write("      $.ajax({");
                pageController.Write("        url: myUrl,");
                pageController.Write("        data: myData,");
                pageController.Write("        type: 'POST',");
                pageController.Write("        success: function(data, status, xmlhttp){");
                pageController.Write("                   // Update the increase and decrease buttons HREF JavaScript");
                // The returned ids are the "lineN" ids given to each row, in their new visual
                // order.
                pageController.Write("                   var arrTr = $(\"#PROCESS_DATA_TABLE tbody\").sortable(\"toArray\");");
                pageController.Write("                   var arrTrLength = arrTr.length;");
                pageController.Write("                   var dispOrder = null;");
                pageController.Write("                   var dispOrderTmp;");
                pageController.Write("                   var oLink;");
                pageController.Write("                   var sHref;");
                // First pass finds the lowest (ASC) or highest (DESC) display order among all
                // rows, read from the second argument of each INCREASE link; rows with 3, 1, 2 in
                // ascending order yield 1.
                pageController.Write("                   for (var i = 0; i < arrTrLength; i++)  { ");
                pageController.Write("                     dispOrderTmp = parseInt($(\"#\" + arrTr[i]).find(\"a[href*='setProcessDataPriority('][href*='INCREASE']\").attr('href').split(\",\")[1]);");
                pageController.Write("                     if (dispOrder != null) {");
                pageController.Write(orderBy == "ASC" ? @"                       if (dispOrderTmp < dispOrder) {" : @"                       if (dispOrderTmp > dispOrder) {");
                pageController.Write("                         dispOrder = dispOrderTmp;");
                pageController.Write("                       }");
                pageController.Write("                     }");
                pageController.Write("                     else {");
                pageController.Write("                       dispOrder = dispOrderTmp;");
                pageController.Write("                     }");
                pageController.Write("                   }");
                // Second pass renumbers both arrow links in the new visual order from that start
                // value, e.g. 1, 2, 3 for ascending, so a later arrow click posts the current
                // DISP_ORDER.
                pageController.Write("                   for (var i = 0; i < arrTrLength; i++)  { ");
                pageController.Write("                     oLink = $(\"#\" + arrTr[i]).find(\"a[href*='setProcessDataPriority('][href*='INCREASE']\");");
                // Splitting "javascript:{setProcessDataPriority(12,3,'INCREASE');}" on "," gives
                // three parts; only the middle display order is replaced and the other two are
                // kept.
                pageController.Write("                     sHref = oLink.attr('href').split(\",\")[0] + \",\" + dispOrder + \",\" + oLink.attr('href').split(\",\")[2];");
                pageController.Write("                     oLink.attr('href', sHref);");
                pageController.Write("                     oLink = $(\"#\" + arrTr[i]).find(\"a[href*='setProcessDataPriority('][href*='DECREASE']\");");
                pageController.Write("                     sHref = oLink.attr('href').split(\",\")[0] + \",\" + dispOrder + \",\" + oLink.attr('href').split(\",\")[2];");
                pageController.Write("                     oLink.attr('href', sHref);");
                pageController.Write(orderBy == "ASC" ? @"                     dispOrder++;" : @"                     dispOrder--;");
                pageController.Write("                   }");
                pageController.Write("                   $(\"#AjaxUpdateImage,#AjaxUpdateLabel\").fadeOut();");
                pageController.Write("                 },");
                // On failure the error indicator replaces the progress one, and sortable('cancel')
                // puts the rows back in their pre-drag order so the page still matches the stored
                // order.
                pageController.Write("        error: function(xmlhttp, status, e){");
                pageController.Write("                 $(\"#AjaxUpdateImage,#AjaxUpdateLabel\").hide();");
                pageController.Write("                 $(\"#AjaxErrorImage,#AjaxErrorLabel\").fadeIn();");
                pageController.Write("                 $(\"#PROCESS_DATA_TABLE tbody\").sortable('cancel');");
                pageController.Write("               }");
                pageController.Write("      });");
                pageController.Write("    },");
                // Clearing the flag on stop lets hover highlighting resume once the drag ends.
                pageController.Write("    stop: function(event, ui) {");
                pageController.Write("      isSorting = false;");
                pageController.Write("    }");
                pageController.Write("  });");
                // Prevents text from being selected while rows are dragged.
                pageController.Write("  $(\"#PROCESS_DATA_TABLE tbody\").disableSelection();");
                pageController.Write("});");
                pageController.Write("</script>");
            }
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("var currentRowHighlighted = null;");
            // Removes the "HighLight" suffix, turning "AltRowHighLight" back into "AltRow"; it
            // does nothing while a drag is in progress.
            pageController.Write("function unHighlightTableRow(currentRow) {");
            pageController.Write("  if (!isSorting) {");
            pageController.Write("    var lineClass = currentRow.className;");
            pageController.Write("    if (lineClass.indexOf(\"HighLight\") != -1) {");
            pageController.Write("      currentRow.className = lineClass.replace(\"HighLight\", \"\");");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("}");
            // Keeps at most one highlighted row by un-highlighting the previous one, then appends
            // "HighLight" to the class, so "Row" becomes "RowHighLight".
            pageController.Write("function highlightTableRow(currentRow) {");
            pageController.Write("  if (!isSorting) {");
            pageController.Write("    if (currentRowHighlighted != null) {");
            pageController.Write("      if (currentRowHighlighted != currentRow) {");
            pageController.Write("        unHighlightTableRow(currentRowHighlighted);");
            pageController.Write("        currentRowHighlighted = currentRow;");
            pageController.Write("      }");
            pageController.Write("    }");
            pageController.Write("    else {");
            pageController.Write("      currentRowHighlighted = currentRow;");
            pageController.Write("    }");
            pageController.Write("    var lineClass = currentRow.className;");
            pageController.Write("    if (lineClass.indexOf(\"HighLight\") == -1) {");
            pageController.Write("      currentRow.className = lineClass + \"HighLight\";");
            pageController.Write("    }");
            pageController.Write("  }");
            pageController.Write("}");

            // Reuses FORM_SELECTION, whose checked SELECTION boxes carry the item ids, and
            // switches it to a save request flagged as a multi-delete before asking for
            // confirmation.
            pageController.Write("function deleteSelectedProcessData()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value='PROCESS_DATA_SAVE';");
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value='Y';");
            // Labels are passed through FormatUnicodeStringToHexa so they can sit inside
            // single-quoted script literals.
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
            pageController.Write("}");
            // Opens the WinReldata dialog and posts FORM_DATA_EDIT into it with an empty
            // ID_RELDATA; the dialog is larger for subflows.
            pageController.Write("function add()");
            pageController.Write("{");
                pageController.Write("    openDialog(null, 'WinReldata', " + (isSubflow ? "600, 668" : "560, 625") + ", $WFD_DATA);");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').QUERY.value='PROCESS_DATA_FORM';");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').ID_RELDATA.value='';");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').submit();");
                pageController.Write("}");

            // Same flow as add() but with the item id and current page set, and with a slightly
            // taller non-subflow dialog.
            pageController.Write("function editProcessData(id,sDatatype)");
            pageController.Write("{");
                pageController.Write("    openDialog(null, 'WinReldata', " + (isSubflow ? "600, 668" : "560, 640") + ", $WFD_DATA);");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').QUERY.value='PROCESS_DATA_FORM';");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').ID_RELDATA.value=id;");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').ABSOLUTE_PAGE.value='" + absolutePage + "';");
                pageController.Write("    document.getElementById('FORM_DATA_EDIT').submit();");
            pageController.Write("}");
            // Fills FORM_PRIORITY and posts it back to this list page, which takes the move branch
            // further down because ACTION and SELECTION_ROW_ID are then set.
            pageController.Write("function setProcessDataPriority(processDataId,dispOrder,idOrder) {");
                pageController.Write("  var sortBy = document.getElementById('FORM_PRIORITY').SORTBY.value;");
                pageController.Write("  var orderBy = document.getElementById('FORM_PRIORITY').ORDER.value;");
                pageController.Write("  document.getElementById('FORM_PRIORITY').QUERY.value='PROCESS_DATA_LIST';");
                pageController.Write("  document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
                pageController.Write("  document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
                pageController.Write("  document.getElementById('FORM_PRIORITY').ID_RELDATA.value=processDataId;");
                // Under any sort other than DISP_ORDER ascending, a confirmation dialog with a
                // warning is shown first, and the form is posted only if the user accepts.
                pageController.Write("  if (sortBy!='DISP_ORDER' || orderBy!='ASC')");
                pageController.Write("  {");
                pageController.Write("    $.confirm(");
                // Turns the encoded backslash-n pair back into a \n escape so the alert text keeps
                // its line breaks.
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDataSetPriorityAlert")).Replace(@"\u005c\u006e", "\\n") + "\" , ");
                pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogWarning")) + "\", ");
                pageController.Write("        function(){ document.getElementById('FORM_PRIORITY').submit(); },");
                pageController.Write("        function(){ return; }, 400");
                pageController.Write("    );");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("      document.getElementById('FORM_PRIORITY').submit();");
                pageController.Write("  }");
            pageController.Write("}");
            pageController.Write("</script>");

            try
            {
                // Library errors of type AdministrationException show only their message; any
                // other exception is also passed along to WriteErrorMessage.
                ShowHeader(pageController, "LIST");
                // Registered right after the header is shown, using the token fetched at the
                // start.
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            }
            catch (AdministrationException exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exception.Message);
                return;
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), exception.Message, exception);
                return;
            }

            // Applies one arrow move before counting and listing; e.g. clicking the up arrow on
            // the item with DISP_ORDER 3 posts ACTION=INCREASE and SELECTION_ROW_ID=3.
            if (action != null && rowIndex != 0)
            {
                // Uses the raw sortBy as a single key, unlike the list fetch below, which splits
                // comma-separated columns.
                columnAndOrdering = new KeyedList() { { sortBy, orderBy } };
                try
                {
                    // The move works on a fresh ordered dataset of the process's items, which is
                    // handed to MoveProcessDataDisplayOrder together with the same ordering and
                    // filter.
                    processDataVw = processDataManager.GetProcessData(0, 0, new[] { "ID_RELDATA", "NAME", "DESCRIPTION", "ID_DATASET_DEFAULT", "DISP_ORDER", "DIRECTION", "DATATYPE_DESCRIPTION" }, columnAndOrdering, filterCriteriaCollection, pageController.CurrentUserIdentity.LanguageCode);
                    // INCREASE maps to MoveUp; every other action value maps to MoveDown.
                    processDataManager.MoveProcessDataDisplayOrder(rowIndex, action == "INCREASE" ? RowMoveAction.MoveUp : RowMoveAction.MoveDown, columnAndOrdering, filterCriteriaCollection, processDataVw);
                    // Records the change against the process with the current user after the move
                    // succeeds.
                    processDataManager.UpdateProcessDate(idProcess, pageController.CurrentUserIdentity);
                    processDataVw.Dispose();
                }
                catch (Exception exception)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                    // Null-conditional because the failure may have come from GetProcessData
                    // before processDataVw was assigned.
                    processDataVw?.Dispose();
                    return;
                }
            }

            try
            {
                // Counted after any move, so the count reflects the same data the list will show.
                rowCount = processDataManager.CountProcessData(filterCriteriaCollection);
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), exception);
                return;
            }

            // Toolbar
            pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\">");
            
            // Hidden forms used for action purpose
                pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_DATA_EDIT\" action=\"" + pageController.ScriptPath + "\" target=\"WinReldata\">", false);
            // FORM_DATA_EDIT targets the WinReldata window; add() and editProcessData() fill
            // ID_RELDATA and ABSOLUTE_PAGE before posting it.
            pageController.RegisterHiddenField("QUERY", "PROCESS_DATA_FORM");
            pageController.RegisterHiddenField("ID_RELDATA", String.Empty);
            pageController.RegisterHiddenField("ID_FOLDER", idFolder);
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", String.Empty);
            pageController.RegisterHiddenField("ORDER", orderBy);
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.Write("</form>");

            // FORM_PRIORITY re-posts the full list state, including sort, page, version, view and
            // filter fields, so the page after a move looks the same; its empty fields are filled
            // by setProcessDataPriority.
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_PRIORITY\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_DATA_LIST");
            pageController.RegisterHiddenField("SELECTION_ROW_ID", String.Empty);
            pageController.RegisterHiddenField("ACTION", String.Empty);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            pageController.RegisterHiddenField("ID_RELDATA", String.Empty);
            pageController.RegisterHiddenField("ORDER", orderBy);
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ID_FOLDER", idFolder);
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            pageController.RegisterHiddenField("VERSION", processVersion);
            pageController.RegisterHiddenField("VIEW", view ?? String.Empty);
            pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
            pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
            pageController.Write("</form>");

            pageController.Write("<tr class=\"Row\">");
            // Read-only processes get a non-clickable Add label instead of the link.
            if (!isProcessReadOnly)
            {
                pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{add();}\">" + pageController.GetLabel("ProcessDataListHeaderAdd") + "</a></td>");
            }
            else
            {
                pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"DisabledLink\">" + pageController.GetLabel("ProcessDataListHeaderAdd") + "</a></td>");
            }
            pageController.Write("<td class=\"Item\" width=\"100px\"><a class=\"Link\" href=\"javascript:{document.getElementById('FORM_REFRESH').submit();}\">" + pageController.GetLabel("ProcessDataMenuRefreshDataList") + "</a></td>");
            pageController.Write("<td class=\"Item\">");
            // The delete button starts disabled; the row checkboxes call enableDeleteButton when
            // clicked.
            pageController.Write("<input type=\"button\" id=\"listDeleteBtn\" disabled class=\"ListHeaderButton\" onclick=\"deleteSelectedProcessData();\" value=\"" + pageController.GetLabel("ProcessDataListHeaderDelete") + "\" />");
            pageController.Write("</td>");
            pageController.Write("<td class=\"Counter\">");
            pageController.Write("    <span class=\"Label\">" + pageController.GetCountedLabel("ProcessDataListHeaderProcessDataFound", rowCount) + "</span>");
            // The progress and error indicators used by the drag script are only written when that
            // script is.
            if (!isProcessReadOnly && sortBy == "DISP_ORDER") 
            {
                pageController.Write("<img id=\"AjaxUpdateImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator2.gif\">");
                pageController.Write("<span id=\"AjaxUpdateLabel\" class=\"AjaxLabel\" style=\"display:none;\">" + pageController.GetLabel("ProcessDataListHeaderAjaxUpdateInProgress") + "</span>");
                pageController.Write("<img id=\"AjaxErrorImage\" class=\"AjaxImage\" style=\"display:none;\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" onclick=\"$('#AjaxErrorImage,#AjaxErrorLabel').fadeOut();\">");
                pageController.Write("<span id=\"AjaxErrorLabel\" class=\"AjaxLabel\" style=\"display:none;\" onclick=\"$('#AjaxErrorImage,#AjaxErrorLabel').fadeOut();\">" + pageController.GetLabel("ProcessDataListHeaderAjaxErrorMessage") + "</span>");
            }
            pageController.Write("</td>");
            pageController.Write("<td class=\"EmptyItem\">&nbsp;</td>");

            columnAndOrdering = new KeyedList();
            
            // Manage cases where sortBy parameter can be like "column1,column2". In this case, ensure using the same order for both columns
            if (!String.IsNullOrEmpty(sortBy))
            {
                // A sortBy of "NAME,DESCRIPTION" with DESC yields NAME DESC and DESCRIPTION DESC;
                // an empty sortBy adds no ordering at all.
                var splitSortBy = sortBy.Split(',');
                for (var j=0;j<splitSortBy.Length;j++)
                {
                    columnAndOrdering.Add(splitSortBy[j],orderBy);
                }
            }

            try
            {
                // Unlike the move fetch, this one also reads ID_DATATYPE, which the edit link
                // passes to editProcessData.
                processDataVw = processDataManager.GetProcessData(0, -1, new[] { "ID_RELDATA", "NAME", "DESCRIPTION", "ID_DATASET_DEFAULT", "DISP_ORDER", "DIRECTION", "ID_DATATYPE", "DATATYPE_DESCRIPTION" }, columnAndOrdering, filterCriteriaCollection, pageController.CurrentUserIdentity.LanguageCode);
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                return;
            }
            // The toolbar row and table are closed only after the fetch succeeds; on failure the
            // error is written and the method returns.
            pageController.Write("</tr>");
            pageController.Write("</table>");


            // List body
            pageController.Write("<section><div id=\"processDataList\" class=\"DynamicListWrapper\">");

            // The table sits inside FORM_SELECTION, so the checked SELECTION boxes post their item
            // ids with the delete request, together with the same list state fields.
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);

            pageController.RegisterHiddenField("QUERY", "PROCESS_DATA_LIST");
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            pageController.RegisterHiddenField("MULTI_DEL_REQUEST", String.Empty);
            pageController.RegisterHiddenField("ORDER", orderBy);
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ID_FOLDER", idFolder);
            pageController.RegisterHiddenField("ID_PROCESS", idProcess);
            pageController.RegisterHiddenField("VERSION", processVersion);
            pageController.RegisterHiddenField("VIEW", view ?? String.Empty);
            pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
            pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
            pageController.Write("<script type = 'text/javascript'> dynamicList()");
            pageController.Write("</script>");
            pageController.Write("<table id=\"PROCESS_DATA_TABLE\" class=\"ListBody DynamicList\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<thead>");
            pageController.Write("<tr id=\"tableHeader\">");
            // Select-all is active only on editable processes; read-only pages render it disabled.
            if (!isProcessReadOnly)
            {
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\" />");
                pageController.Write("</div>");
                pageController.Write("</th>");
            }
            else
            {
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled>");
                pageController.Write("</div>");
                pageController.Write("</th>");
            }
            
            // Header columns must match the cells each row writes: a Direction column is added for
            // subflows and the description narrows from 500px to 400px to make room.
            pageController.ShowListCellHeaderHome("DISP_ORDER", pageController.GetLabel("ProcessDataListBodyCellHeaderDispOrder"), "45px", orderBy, sortBy, "DisplayOrder");
            pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("ProcessDataListBodyCellHeaderName"), "250px", orderBy, sortBy, null);
            if (isSubflow)
            {
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("ProcessDataListBodyCellHeaderDescription"), "400px", orderBy, sortBy, "Text");
                pageController.ShowListCellHeaderHome("DATATYPE_DESCRIPTION", pageController.GetLabel("ProcessDataListBodyCellHeaderDatatypeDescription"), "100px", orderBy, sortBy, "Text");
                pageController.ShowListCellHeaderHome("DIRECTION", pageController.GetLabel("ProcessDataListBodyCellHeaderDirection"), "100px", orderBy, sortBy, "Text");
            }
            else
            {
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("ProcessDataListBodyCellHeaderDescription"), "500px", orderBy, sortBy, "Text");
                pageController.ShowListCellHeaderHome("DATATYPE_DESCRIPTION", pageController.GetLabel("ProcessDataListBodyCellHeaderDatatypeDescription"), "100px", orderBy, sortBy, "Text");
            }
            pageController.Write("</tr>");
            pageController.Write("</thead><tbody>");

            // Rows are written in the order of the fetched dataset's default view.
            foreach (DataRowView record in processDataVw.Tables[0].DefaultView)
            {
                var idReldata = DataAccess.GetInt32FieldValue(record, "ID_RELDATA", -1);
                var name = DataAccess.GetStringFieldValue(record, "NAME");
                var description = DataAccess.GetStringFieldValue(record, "DESCRIPTION");
                var datatype = DataAccess.GetStringFieldValue(record, "ID_DATATYPE");
                var datatypeDescription = DataAccess.GetStringFieldValue(record, "DATATYPE_DESCRIPTION");
                // Items without a direction show the ProcessDataListBodyDirectionNull label
                // instead.
                var direction = DataAccess.GetStringFieldValue(record, "DIRECTION", pageController.GetLabel("ProcessDataListBodyDirectionNull"));
                // Missing ids and display orders read as -1.
                var dispOrder = DataAccess.GetInt32FieldValue(record, "DISP_ORDER", -1);
            

                odd = !odd;

                // The "line" + i id is what sortable("toArray") returns in the drag script, so
                // these ids must stay unique per row.
                pageController.Write("<tr class=\"" + (!odd ? "Row" : "AltRow") + "\" id=\"line" + i + "\" onmouseover=\"highlightTableRow(this);\" onmouseout=\"unHighlightTableRow(this);\">");
                if (!isProcessReadOnly)
                {
                    pageController.Write("<td class=\"CellCheckBox\" width=\"25px\">", false);
                    // In built-in form processes the FORM_HTML item is never selectable for
                    // deletion; every other row asks IsProcessDataDeletionAllowed.
                    if (isProcessBuiltInForm && name == "FORM_HTML") {
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);    
                    }
                    else if (processDataManager.IsProcessDataDeletionAllowed(idReldata, idProcess)) 
                    {
                        enabledSelectionCheckBoxCounter++;
                        // The checkbox value is the item id posted with the delete request;
                        // clicking any row checkbox clears select-all.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + i + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + idReldata + "\"/>", false);                        
                    }
                    else
                    {
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
                    }
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellDisplayOrder\" width=\"45px\">", false);
                    // The arrow hrefs hold (id, display order, direction) in this exact
                    // comma-separated form, which the drag script parses and rewrites, so changing
                    // it breaks reordering.
                    pageController.Write("<a href=\"javascript:{setProcessDataPriority(" + idReldata + "," + dispOrder + ",'INCREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" src=\"" + pageController.ImagesFolderPath + "up_s.svg\" border=\"0\"></a>");
                    pageController.Write("<a href=\"javascript:{setProcessDataPriority(" + idReldata + "," + dispOrder + ",'DECREASE');}\" class=\"Link\"><img alt=\"\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" src=\"" + pageController.ImagesFolderPath + "down_s.svg\" border=\"0\"></a>");
                    pageController.Write("</td>");
                }
                else
                {
                    // Read-only rows get disabled checkboxes and greyed arrow images without
                    // links.
                    pageController.Write("<td class=\"CellCheckBox\" width=\"25px\">", false);
                    pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled>", false);    
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellDisplayOrder\" width=\"45px\">", false);
                    pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "up_d_s.svg\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" border=\"0\"></a>");                    
                    pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "down_d_s.svg\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" border=\"0\"></a>");
                    pageController.Write("</td>");
                }
                pageController.Write("<td class=\"CellText\" width=\"250px\">", false);
                // The edit link's first argument is the item id that the drag script extracts
                // between "(" and ",".
                pageController.Write("<a class=\"Link\" href=\"javascript:{editProcessData(" + idReldata + ",'" + datatype + "');}\" title=\"" + pageController.GetLabel("TooltipEdit") + name + "\">" + name + "</a>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellText\" width=\"" + (isSubflow ? "400px" : "500px") + "\">", false);
                // Description is HTML-encoded and cut to 70 characters by Ellipses, with the full
                // encoded text kept in the title tooltip.
                pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(description) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(description, 70)) + "</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellText\" width=\"100px\">", false);
                pageController.Write("<span class=\"Label\">" + StringsHelper.Ellipses(datatypeDescription, 70) + "</span>", false);
                pageController.Write("</td>");

                // Direction cell only for subflows, matching the extra header column.
                if (isSubflow)
                { 
                    pageController.Write("<td class=\"CellText\" width=\"100px\">", false);
                    pageController.Write("<span class=\"Label\">" + direction + "</span>", false);
                    pageController.Write("</td>");
                }
                // Trailing filler cell, in every row, after the data columns.
                pageController.Write("<td>&nbsp;</td>");

                pageController.Write("</tr>");
                ++i;
            }
            // Disposed once all rows are written, since nothing below reads the dataset.
            processDataVw.Dispose();
            pageController.Write("</tbody>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</div></section>");

            // When no row can be deleted, select-all is disabled too; read-only pages skip this
            // because select-all was already rendered disabled.
            if (enabledSelectionCheckBoxCounter == 0 && !isProcessReadOnly)
            {
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("      document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
                pageController.Write("</script>");
            }

            // Popup divs
            pageController.Write("<div id=\"WFD_DATA\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_DATA_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_REPORT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("<script type=\"text/javascript\">");
            // Globals for the popup scripts: the images path and the localized button labels,
            // hex-encoded like the other script strings.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
            pageController.Write("  $WFD_SHOW_LIST_DATA_DOC = document;");
            pageController.Write("  $WFD_DATA_CHANGED = false;");
            // Dialogs are created with autoOpen false so they only appear when a script opens
            // them.
            pageController.Write("  $WFD_DATA = $(\"#WFD_DATA\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_DATA_LVL2 = $(\"#WFD_DATA_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_REPORT = $(\"#WFD_REPORT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_SHOW_FORM_DOC = null;");
            pageController.Write("</script>");
            
            // Close body and HTML 
            pageController.Write("</body>");
            // Ends the document opened by BuildHtmlHeader.
            pageController.Write("</html>");
        }
    }
}
