/*
 * Renders the portal page that lists the processes a user may start as new requests, writing HTML
 * and inline JavaScript straight into the response through a PageController. ShowProcessList is
 * the public entry point. It reads the sort, page, category and delegation parameters from the
 * request and writes the document head with its scripts. It then calls ShowHeader to draw the
 * title and category filter form, queries one page of processes plus their total, and writes one
 * table row per process. Both methods choose a NewRequestsManager from the license edition in the
 * same way, and the browser functions written here rely on element ids created in both methods,
 * such as FORM_FILTER, FORM_PROCESS and the QV_ hidden fields.
 */
using System;
using System.Web.UI;
using System.Collections;
using System.Data;
using Selnotec.Workflow.Web.UI.Portal;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using DalviVio.My;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;



namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls, so every value comes from the
    /// PageController and the HTTP parameters of the current request.
    /// </summary>
    class NewRequestPages
    {

        /// <summary>
        /// display the page header : title and criterias
        /// </summary>
        static private void ShowHeader(PageController pageController, string pageMode)
        {
            // Writes the title table for the given mode. Unless a single process is being
            // filtered, it also writes a POST form named FORM_FILTER whose hidden fields carry the
            // current sort, order, page, state and delegation values, so that submitting the
            // category filter or clicking a column header keeps them.
            string lblPageTitle = null;
            DataSet dsCategories = null;
            NewRequestsManager atmpNewRequests; 

            // get the parameters
            int lngIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int lngUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            string strIdState = pageController.GetHttpParameter("ID_STATE", string.Empty);
            string strIdCategory = pageController.GetHttpParameter("ID_CATEGORY", string.Empty);
            string strSortBy = pageController.GetHttpParameter("SORTBY", pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            // Page numbers start at 1, so a request without ABSOLUTE_PAGE shows the first page.
            int lngAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);


            // Enterprise and Trial editions get a manager built over the lists of provider names
            // and connection strings, plus the distributed new-request flag. Any other edition, or
            // no license properties at all, uses the single provider and connection string.
            // ShowProcessList repeats the same choice, so the categories and the process list are
            // read from the same sources.
            if (pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial)
                {
                    atmpNewRequests = new NewRequestsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceNewRequest);

                }
                else
                {
                    atmpNewRequests = new NewRequestsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                }
            }
            else
            {
                atmpNewRequests = new NewRequestsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // An empty state becomes 'open', so the hidden ID_STATE field always carries a value;
            // the reset table in ShowProcessList uses the same 'open' default.
            strIdState = (strIdState.Equals(string.Empty) ? "open" : strIdState);


            //set page title
            switch (pageMode)
            {
                case "LIST":
                    lblPageTitle = pageController.GetLabel("PortalProcessListHeaderTitleRequestList");
                    break;
                case "EDIT":
                    lblPageTitle = pageController.GetLabel("PortalProcessListHeaderTitleRequestEdit");
                    break;
                case "NEW":
                    lblPageTitle = pageController.GetLabel("PortalProcessListHeaderTitleRequestAdd");
                    break;
            }


            pageController.Write("<table class=\"TitleTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");

            pageController.Write("<td class=\"Cell\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "request_new_l.svg\"" + "><span class=\"Title\">" + lblPageTitle + "</span></td>");

            pageController.Write("</tr>");
            pageController.Write("</table>");

            // When FILTER_PROCESSID names a process, the header stops after the title, so neither
            // FORM_FILTER nor the category list is written for that page.
            if (lngIdProcess != -1) { return; }

            pageController.Write("<table class=\"ContentListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            pageController.Write("<table class=\"ListFilter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The form posts back to the same script with QUERY set to PROCESS_LIST, so the filter
            // button, the sort links and the paging links all redraw this same list.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"POST\">", false);
            pageController.RegisterHiddenField("QUERY", "PROCESS_LIST");
            // SHOWLIST starts empty and is set to 'Y' only by the onclick of the search button
            // below, just before the form submits.
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("ID_LEVEL", string.Empty);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", lngAbsolutePage);
            pageController.RegisterHiddenField("ID_STATE", strIdState);
            // Because of the early return above, FILTER_PROCESSID is always -1 at this point; it
            // is still posted so the next request sees the same value.
            pageController.RegisterHiddenField("FILTER_PROCESSID", lngIdProcess);
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngUserDelegator);

            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("PortalProcessListHeaderTitleCategoryFilter") + "</span></td>");

            pageController.Write("<td class=\"CellValue\">&nbsp;" , false);

            pageController.Write("<select id=\"ID_CATEGORY\" name=\"ID_CATEGORY\" class=\"Select\" style=\"width: 300px;\">", false);

            // The first option has an empty value, which ShowProcessList reads as no category
            // selected, making isCategorySelected false.
            pageController.Write("<option value=\"\">" + pageController.GetLabel("PortalProcessListHeaderTitleCategoryFilterAll") + "</option>", false);

            // build options list

            try
            {
                // Categories are requested with only the ID_CATEGORY and DESCRIPTION columns,
                // sorted by DESCRIPTION ascending, because the options need nothing else.
                KeyedList orderedFields = new KeyedList
                {
                    {"DESCRIPTION", "ASC"}
                };
                dsCategories = atmpNewRequests.GetCategories(0, 0, new string[] {
                                                                        "ID_CATEGORY",
                                                                        "DESCRIPTION"
                                                                      }, orderedFields, null);

                // BuildSelectOptions writes options from the first table, using ID_CATEGORY as the
                // value and DESCRIPTION as the text. It also receives the requested category so
                // the current choice can be kept across submits.
                pageController.BuildSelectOptions(dsCategories.Tables[0], "ID_CATEGORY", "DESCRIPTION", strIdCategory);

                dsCategories.Dispose();
            }
            catch (Exception ex)
            {
                // On any failure the dataset is disposed if it was created, and the error is
                // rethrown with a localized message wrapping the original exception.
                // ShowProcessList catches it and writes an error message instead of the list.
                if (dsCategories != null) { dsCategories.Dispose(); }
                throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }

            pageController.Write("</select>", false);

            pageController.Write("</td>");

            pageController.Write("<td class=\"CellValue\">",false);
            // The inline handler sets SHOWLIST to 'Y' on FORM_FILTER, after which the normal
            // submit of the button goes ahead.
            pageController.Write("<input type=\"submit\" class=\"Button\" value=\"" + pageController.GetLabel("PortalProcessListHeaderTitleButtonSearch") + "\" onclick=\"javascript:{document.getElementById('FORM_FILTER').SHOWLIST.value='Y';}\">", false);
            pageController.Write("</td>");

            pageController.Write("</tr>");
            pageController.Write("</form>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
        }


        // display list of process

        static public void ShowProcessList(PageController pageController)
        {
            // Builds the whole page strictly in sequence: the head with its scripts, the body with
            // the refresh function, the header through ShowHeader, the run form, the list header
            // with count and paging, the row table, the footer paging, and finally the dialog
            // elements and their script. Every piece is written as it is produced, so the order of
            // these steps is the order of the markup in the response.
            bool blnIsAdministrator;
            bool blnIsProcessFolderManager;
            DataSet dsListData = null;
            NewRequestsManager atmpNewRequest;

            // The same token is appended to both favorite URLs in the script below and registered
            // as the WFGEN_CSRF_TOKEN hidden field in the body.
            string strIdCsrfToken = pageController.GetDalviVioCsrfToken(true);

            // get the parameters
            int lngIdProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
            int lngUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
            // Unlike ShowHeader, the list does not read ID_STATE; only the category, sort, order
            // and page affect the query.
            string strIdCategory = pageController.GetHttpParameter("ID_CATEGORY", string.Empty);
            string strSortBy = pageController.GetHttpParameter("SORTBY", pageController.PortalDisplayCodeNames ? "NAME" : "DESCRIPTION");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            int lngAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

            // An empty ID_CATEGORY, which is what the 'all' option posts, turns the category
            // filter off.
            bool isCategorySelected = (strIdCategory != "");
            // Toggled once per row so that rows take the plain and Alternate cell classes in turn.
            bool blnAlternate = false;

            if (pageController.LicenseProperties != null)
            {
                if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Trial)
                {
                    atmpNewRequest = new NewRequestsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceNewRequest);

                }
                else
                {
                    atmpNewRequest = new NewRequestsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

                }
            }
            else
            {
                atmpNewRequest = new NewRequestsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            // Favorites always use the single provider and connection string, whatever the license
            // edition.
            FavoritesManager aFavoritesManager = new FavoritesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);


            // In delegation mode the rights come from the delegated user, so the list reflects
            // what that user may start. lngIdUser below is still the current user's id, and the
            // favorite checks and icons use it.
            if (!pageController.IsDelegationMode)
            {
                blnIsAdministrator = pageController.CurrentUserIdentity.IsAdministrator;
                blnIsProcessFolderManager = pageController.CurrentUserIdentity.IsProcessFolderManager;
            }
            else
            {

                blnIsAdministrator = pageController.DelegatedUserIdentity.IsAdministrator;
                blnIsProcessFolderManager = pageController.DelegatedUserIdentity.IsProcessFolderManager;
            }

            int lngIdUser = pageController.CurrentUserIdentity.UserId;

            // A user who is either an administrator or a process folder manager is treated as an
            // admin for both the list query and the count query.
            bool blnIsAdmin = blnIsAdministrator || blnIsProcessFolderManager ? true : false;

            string strListPgIdRequester;

            if (!pageController.IsDelegationMode)
            {
                // The requester process ids are joined with commas, so keys 3, 7 and 12 give
                // "3,7,12". With no keys, "-1" is sent instead of an empty string.
                strListPgIdRequester = pageController.CurrentUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessesAsRequester.Keys) : "-1";
            }
            else
            {
                strListPgIdRequester = pageController.DelegatedUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", pageController.DelegatedUserIdentity.ProcessesAsRequester.Keys) : "-1";
            }

            // Opens the HTML document. Everything written from here to the </head> write further
            // down is head content: stylesheets, plugins and script blocks.
            pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"),false,false,false,"HTML 5",false,false,true,"processlist");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\"" + " type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" " + "rel=\"stylesheet\"  type=\"text/css\" />");

            // The quick view block is written only when the feature is enabled. It loads the
            // colorbox plugin and defines the callbacks that the colorbox options refer to by
            // name.
            if (pageController.PortalQuickViewEnabled)
            {
                pageController.Write("<link type=\"text/css\" media=\"screen\" rel=\"stylesheet\" href=\"" + pageController.CssFolderPath + "colorbox.css?v=" + pageController.Version + "\" />");

                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.colorbox-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

                pageController.Write("<script type=\"text/javascript\">");
                // Tooltip labels are passed through FormatUnicodeStringToHexa before being placed
                // inside single-quoted JavaScript literals, and the colorbox options below read
                // them through these global names.
                pageController.Write("  var lblNextTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonNextTooltip")) + "';");
                pageController.Write("  var lblPreviousTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPreviousTooltip")) + "';");
                pageController.Write("  var lblCloseTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCloseTooltip")) + "';");
                pageController.Write("  var lblPrintTooltip = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonPrintTooltip")) + "';");
                pageController.Write("  var lblEditModeConfirmMessage = '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewEditModeConfirmMessage")) + "';");

                pageController.Write("$(document).ready(function(){");
                // Every link with rel QV_NEWREQ opens in an iframe sized 85% by 95% of the window.
                // The title, onLoad and onClosed options call the functions below with the link's
                // rel and rev, where rev carries the process id. launchConfirm follows the
                // portal's start-confirmation setting.
                pageController.Write("  $(\"a[rel='QV_NEWREQ']\").colorbox({iframe:true, width:'85%', height:'95%', opacity:0.25, trapFocus: false,"
                    + " title:function(){ return getColorBoxTitle($(this).attr('rel'), $(this).attr('rev')); }, onLoad:function(){ colorBoxOnLoad($(this).attr('rel'), $(this).attr('rev')); }, onClosed:function(){ colorBoxOnClosed($(this).attr('rel'), $(this).attr('rev')); },"
                    + " closeTooltip:lblCloseTooltip, printTooltip:lblPrintTooltip, nextTooltip:lblNextTooltip, previousTooltip:lblPreviousTooltip, editModeConfirmMessage:lblEditModeConfirmMessage,"
                    + " rel:'nofollow', launchConfirm:" + (pageController.PortalProcessStartConfirmation ? "true" : "false") + ", launchConfirmMessage:'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "'" + "});");

                // With the MOUSEENTER setting, hovering over a quick view link triggers a click,
                // so the box opens on hover; any other value leaves opening to a real click.
                if (pageController.PortalQuickViewDisplayOnMouseEvent == "MOUSEENTER")
                {
                    pageController.Write("  $(\"a[rel='QV_NEWREQ']\").mouseenter(function(){ $(this).click(); });");
                }

                pageController.Write("});");

                // produce the color box title to display
                pageController.Write("function getColorBoxTitle(slideViewSectionName, slideViewItemId) {");
                // Both branches return an empty string, so the colorbox title is blank for every
                // section.
                pageController.Write("  var response;");
                pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ') {");
                pageController.Write("    response = '';");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("    response = '';");
                pageController.Write("  }");
                pageController.Write("  return response;");
                pageController.Write("}");

                // check if a request is overdue
                pageController.Write("function checkOverdue(slideViewSectionName, slideViewItemId) {");
                // The link sits three levels below its table row, so calling parent() three times
                // reaches the tr that holds the date spans.
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  var tr = slideViewItem.parent().parent().parent();");
                pageController.Write("  var progressDate = tr.find('.ProgressDate');");
                // A ProgressDate span is used first. A DelayedDate span is tried only when no
                // ProgressDate exists, and with neither span the time-limit area is emptied.
                pageController.Write("  if (progressDate.length > 0) {");
                pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"ProgressDate\" title=\"'+progressDate.attr('title')+'\">'+progressDate.html()+'</span>');");
                pageController.Write("    return;");
                pageController.Write("  }");
                pageController.Write("  var delayedDate = tr.find('.DelayedDate');");
                pageController.Write("  if (delayedDate.length > 0) {");
                pageController.Write("    $('#cboxTimeLimit').html('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewTimeLimit")) + " <span class=\"DelayedDate\" title=\"'+delayedDate.attr('title')+'\">'+delayedDate.html()+'</span>');");
                pageController.Write("    return;");
                pageController.Write("  }");
                pageController.Write("  $('#cboxTimeLimit').html('');");
                pageController.Write("}");

                // register the color box actions
                pageController.Write("function setColorBoxActions(slideViewSectionName, slideViewItemId) {");
                // For the new-request section, the right footer gets Delete and Cancel buttons
                // that call deleteRequest and cancelRequest; any other section gets an empty
                // footer.
                pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ') {");
                pageController.Write("ensureFooterExists();");
                pageController.Write("    $('#cboxFooterLeft').html('');");
                pageController.Write("    $('#cboxFooterCenter').html('');");
                // The escaped \\' sequences become \' inside the single-quoted JavaScript string,
                // so the generated onclick receives quoted arguments, for example
                // deleteRequest('QV_NEWREQ', '5').
                pageController.Write("    $('#cboxFooterRight').html('<input id=\"DeleteRequest\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonDeleteRequest")) + "\" onclick=\"deleteRequest(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonDeleteRequest")) + "\" />&nbsp;&nbsp;<input id=\"CancelRequest\" type=\"button\" value=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCancelRequest")) + "\" onclick=\"cancelRequest(\\''+slideViewSectionName+'\\', \\''+slideViewItemId+'\\');\" title=\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("QuickViewButtonCancelRequest")) + "\" />');");
                pageController.Write("  }");
                pageController.Write("  else {");
                pageController.Write("    $('#cboxFooterLeft').html('');");
                pageController.Write("    $('#cboxFooterCenter').html('');");
                pageController.Write("    $('#cboxFooterRight').html('');");
                pageController.Write("  }");
                pageController.Write("}");

                pageController.Write("function colorBoxOnLoad(slideViewSectionName, slideViewItemId) {");
                // The section name and item id of the opened link are stored in the
                // QV_SECTION_NAME and QV_ITEM_ID hidden fields, which are registered with the list
                // further down.
                pageController.Write("  $('#QV_SECTION_NAME').val(slideViewSectionName);");
                pageController.Write("  $('#QV_ITEM_ID').val(slideViewItemId);");
                pageController.Write("  var slideViewItem = $('a[rel='+slideViewSectionName+'][rev='+slideViewItemId+']');");
                pageController.Write("  if (slideViewSectionName == 'QV_NEWREQ') {");
                

                // The box caption is taken from the row. With code names shown, it is the text of
                // the spans carrying a title attribute in the link's row; otherwise it is the text
                // of the sibling link whose href contains 'run'.
                pageController.Write((pageController.PortalDisplayCodeNames ? "    $('#cboxCurrent').html(slideViewItem.parent().parent().parent().find(\"span[title]\").text());" : "    $('#cboxCurrent').html(slideViewItem.parent().find(\"a[href*='run']\").text());"));
                pageController.Write("    ensurePrintIconExists();");
                pageController.Write("    ensureTimeLimitExists();");
                // For a new request, the print, next and previous controls get the nonavigation
                // class. QV_EDIT_MODE is then set to 'Y' and stays so until a cancel or delete
                // sets it back to 'N'.
                pageController.Write("    $('#cboxPrint').addClass('nonavigation');");
                pageController.Write("    $('#cboxNext').addClass('nonavigation');");
                pageController.Write("    $('#cboxPrevious').addClass('nonavigation');");
                pageController.Write("    $('#cboxTimeLimit').html('');");
                pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
                pageController.Write("    $('#QV_EDIT_MODE').val('Y');");
                pageController.Write("  }");
                pageController.Write("  else {");
                // For other sections, navigation is hidden only when exactly one link of that
                // section exists; with two or more links, print, next and previous are shown.
                pageController.Write("    if ($(\"a[rel='\"+slideViewSectionName+\"']\").length == 1) {");
                pageController.Write("      $('#cboxCurrent').html('');");
                pageController.Write("      $('#cboxPrint').addClass('nonavigation');");
                pageController.Write("      $('#cboxNext').addClass('nonavigation');");
                pageController.Write("      $('#cboxPrevious').addClass('nonavigation');");
                pageController.Write("    }");
                pageController.Write("    else {");
                pageController.Write("      $('#cboxPrint').removeClass('nonavigation');");
                pageController.Write("      $('#cboxNext').removeClass('nonavigation');");
                pageController.Write("      $('#cboxPrevious').removeClass('nonavigation');");
                pageController.Write("    }");
                pageController.Write("    $('#cboxTimeLimit').html('');");

                pageController.Write("    setColorBoxActions(slideViewSectionName, slideViewItemId);");
                pageController.Write("  }");
                pageController.Write("}");

                pageController.Write("function colorBoxOnClosed(slideViewSectionName, slideViewItemId) {");
                // Closing the box reloads the list by submitting FORM_FILTER_REFRESH_PAGE, but
                // only when QV_REFRESH_PAGE is 'Y'. The field is registered with the value 'N'.
                pageController.Write("  if ($('#QV_REFRESH_PAGE').val()=='Y') {");
                pageController.Write("    document.getElementById('FORM_FILTER_REFRESH_PAGE').submit();");
                pageController.Write("  }");
                pageController.Write("}");

                // cancel request (this process is applied only on new request so we don't have to check slideViewSectionName)
                pageController.Write("function cancelRequest(slideViewSectionName, slideViewItemId) {");
                // The second GetLabel argument closes the JavaScript string, concatenates the
                // QV_ID_PROCESS_INST value and reopens the string. The message therefore shows the
                // instance id read in the browser when the dialog opens.
                pageController.Write("      $.confirm(");
                pageController.Write("          \"" + pageController.GetLabel("QuickViewCancelRequestConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\", ");
                pageController.Write("          \"" + Helper.ReplaceJs(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\", ");
                pageController.Write("          function(){  ");
                // ACTION=ABORT is sent by GET to PROCESS_INSTANCE_CANCEL. In delegation mode the
                // delegated user's id is added as ID_USER_DELEGATOR, and the instance id is
                // appended from the hidden field at click time.
                pageController.Write("              var URL = '" + pageController.ScriptPath + "?QUERY=PROCESS_INSTANCE_CANCEL&ACTION=ABORT" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST='+$('#QV_ID_PROCESS_INST').val();");
                pageController.Write("              $.get(URL, function(data){");
                pageController.Write("                  alert( ");
                pageController.Write("                      \"" + pageController.GetLabel("QuickViewRequestCanceledConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\" , ");
                pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\"  ");
                pageController.Write("                  );");
                // Once the server answers, edit mode is reset to 'N' before the box closes, and
                // closing runs colorBoxOnClosed through the onClosed option.
                pageController.Write("                  $('#QV_EDIT_MODE').val('N');");
                pageController.Write("                  $.colorbox.close();");
                pageController.Write("              });");
                pageController.Write("          },");
                // Declining the confirmation returns false and sends no request.
                pageController.Write("          function(){ return false; } ");
                pageController.Write("      ); ");
                pageController.Write("}");

                // delete request (this process is applied only on new request so we don't have to check slideViewSectionName)
                pageController.Write("function deleteRequest(slideViewSectionName, slideViewItemId) {");
                pageController.Write("      $.confirm(");
                pageController.Write("          \"" + pageController.GetLabel("QuickViewDeleteRequestConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\", ");
                pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
                pageController.Write("          function(){  ");
                // Follows the same flow as cancelRequest, but with ACTION=DELETE and the deletion
                // title and message labels.
                pageController.Write("              var URL = '" + pageController.ScriptPath + "?QUERY=PROCESS_INSTANCE_CANCEL&ACTION=DELETE" + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST='+$('#QV_ID_PROCESS_INST').val();");
                pageController.Write("              $.get(URL, function(data){");
                pageController.Write("                  alert( ");
                pageController.Write("                      \"" + pageController.GetLabel("QuickViewRequestDeletedConfirmMessage", "\" + $('#QV_ID_PROCESS_INST').val() + \"") + "\" , ");
                pageController.Write("                      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleMessage")) + "\"  ");
                pageController.Write("                  );");
                pageController.Write("                  $('#QV_EDIT_MODE').val('N');");
                pageController.Write("                  $.colorbox.close();");
                pageController.Write("              });");
                pageController.Write("          },");
                pageController.Write("          function(){ return false; } ");
                pageController.Write("      ); ");
                pageController.Write("}");

                pageController.Write("</script>");

            }

            // This second script block is written whether or not quick view is enabled, because
            // the sort, run and favorite code it holds is needed by every list.
            pageController.Write("<script type=\"text/javascript\">");

            // write the script to call
            pageController.Write("var Labels = [];");
            // Labels is a global lookup keyed by label name; only the help label is stored here.
            pageController.Write("Labels[\"HelperWinHelpHelp\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HelperWinHelpHelp")) + "\";");
            pageController.Write("function sortBy(field){");
            pageController.Write("  document.getElementById('FORM_FILTER').SORTBY.value=field;");
            // sortBy switches to ascending when the current order is DESC or when a different
            // column is picked, and to descending otherwise. For example, with the list sorted by
            // NAME ascending, clicking NAME gives DESC and clicking DESCRIPTION gives ASC;
            // FORM_FILTER is then resubmitted.
            pageController.Write("  if ((document.getElementById('FORM_FILTER').ORDER.value=='DESC') || (field!='" + StringsHelper.FormatUnicodeStringToHexa(strSortBy) + "')) {");
            pageController.Write("	  document.getElementById('FORM_FILTER').ORDER.value='ASC';");
            pageController.Write("  }else{");
            pageController.Write("	  document.getElementById('FORM_FILTER').ORDER.value='DESC';");
            pageController.Write("  }");
            pageController.Write("  document.getElementById('FORM_FILTER').submit();");
            pageController.Write("}");

            pageController.Write("function edit(id){");
            // Both edit and run drive FORM_PROCESS, which is written later in the body, by setting
            // QUERY and ID_PROCESS before submitting it.
            pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_FORM';");
            pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS.value=id;");
            pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
            pageController.Write("}");

            pageController.Write("function run(id) {");
            // When start confirmation is on, the submit is wrapped in a $.confirm callback and
            // declining returns false; otherwise run submits at once.
            if (pageController.PortalProcessStartConfirmation) {
                pageController.Write("      $.confirm(");
                pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HomePortalRunProcessConfirmMessage")) + "',");
                pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "',");
                pageController.Write("          function() {");
                pageController.Write("              document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_START';");
                pageController.Write("              document.getElementById('FORM_PROCESS').ID_PROCESS.value=id;");
                pageController.Write("              document.getElementById('FORM_PROCESS').submit();");
                pageController.Write("          },");
                pageController.Write("          function() { return false; }");
                pageController.Write("      );");
            } else {
                pageController.Write("  document.getElementById('FORM_PROCESS').QUERY.value='PROCESS_START';");
                pageController.Write("  document.getElementById('FORM_PROCESS').ID_PROCESS.value=id;");
                pageController.Write("  document.getElementById('FORM_PROCESS').submit();");
            }
            pageController.Write("}");
            // to get favorite scripts

            pageController.Write("  var strUrlRemoveFavorite  = '" + pageController.ScriptPath + "?QUERY=REMOVE_FAVORITE_FROM_DB&WFGEN_CSRF_TOKEN=" + strIdCsrfToken + "'");
            pageController.Write("  var strUrlInsertFavorite  = '" + pageController.ScriptPath + "?QUERY=INSERT_FAVORITE_INTO_DB&WFGEN_CSRF_TOKEN=" + strIdCsrfToken + "'");
            pageController.Write("  var isProcessingFavorite  = false;");
            pageController.Write("  var addFavoriteToolTip  = '" + pageController.GetLabel("AddFavoriteToolTip") + "'; ");
            pageController.Write("  var removeFavoriteToolTip  = '" + pageController.GetLabel("RemoveFavoriteToolTip") + "'; ");
            pageController.Write("</script>");

            pageController.Write("<script src=\"" + pageController.JsFolderPath + "favorites.js?v=" + pageController.Version + "\"" + " type=\"text/javascript\"" + "  ></script>");

            pageController.Write("</head>");
            pageController.Write("<body class=\"Portal\">");

            // The token is also registered as a body hidden field under WFGEN_CSRF_TOKEN, the same
            // name used in the favorite URLs.
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", strIdCsrfToken);

            // add java script function onto the refresh page
            string strJsAddInSubmitRefreshFunction = "if (sFilteredProcess != '') {"
                + "  document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='WELCOME';"
                + "}"
                + "else {"
                + "  document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='PROCESS_LIST';"
                + "}"
                + "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;"
                + "document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserDelegated;"
                + "if (typeof(document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE)!='undefined') {"
                + "  document.getElementById('FORM_FILTER_REFRESH_PAGE').ABSOLUTE_PAGE.value=1;"
                + "}";

            // add specific hidden field to reset values
            Hashtable htbHiddenFieldsResetValues = new Hashtable
            {
                {"FILTER_PROCESSID", string.Empty},
                {"ID_USER_DELEGATOR", string.Empty},
                {"SORTBY", string.Empty},
                {"ID_LEVEL", string.Empty},
                {"ID_STATE", "open"},
                {"SHOWLIST", "Y"},
                {"ORDER", string.Empty},
                {"ABSOLUTE_PAGE", string.Empty},
                {"FILTER_PROCESS", string.Empty},
                {"ID_CATEGORY", string.Empty}
            };

            // The reset table gives every listed field an empty value, except ID_STATE, which is
            // set to 'open', and SHOWLIST, which is set to 'Y'. These values go to the refresh
            // function along with the FORM_FILTER_REFRESH_PAGE form and the WFGEN_MAIN target.
            Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserDelegated)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, strJsAddInSubmitRefreshFunction, null, htbHiddenFieldsResetValues);

            // A PortalException shows only its message. Any other exception, including the wrapped
            // category failure from ShowHeader, is shown together with the exception itself. In
            // either case nothing more of the list is written.
            try
            {
                //begin show list header
                ShowHeader(pageController, "LIST");
                //end show list header
            }
            catch (PortalException ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("PortalErrorTitle"), ex.Message);
                return;
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("PortalErrorTitle"), ex.Message, ex);
                return;
            }

            try
            {
                // The requested sort column and order form the single ordering condition, which by
                // default is DESCRIPTION with ASC when code names are hidden.
                KeyedList orderConditions = new KeyedList
                {
                    {strSortBy, strOrder}
                };


                // The list query returns only the page chosen by ABSOLUTE_PAGE, sized by the
                // portal list page size. It is filtered by the admin flag, the requester process
                // ids and, when one is chosen, the category.
                dsListData = atmpNewRequest.GetProcesses(blnIsAdmin,
                                        strListPgIdRequester, isCategorySelected,
                                        strIdCategory,
                                        orderConditions, lngAbsolutePage,
                                        pageController.PortalListPageSize);




                // The total uses the same filters without paging, so the counter and the page
                // count cover all matching processes, not only the rows shown on this page.
                int lngNewProcesses = atmpNewRequest.CountNewProcesses(blnIsAdmin,
                                             strListPgIdRequester, 
                                             isCategorySelected,
                                             strIdCategory);


                // CountPages turns the total into a number of pages; the header and footer draw
                // paging links only when this number is 2 or more.
                int lngAbsolutePages = pageController.CountPages(lngNewProcesses, null);

                //produce form to run process
                pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
                // FORM_PROCESS starts with QUERY set to PROCESS_FORM and an empty ID_PROCESS. The
                // run and edit scripts fill both before submitting, and the filter and delegator
                // values are posted along with them.
                pageController.RegisterHiddenField("QUERY", "PROCESS_FORM");
                pageController.RegisterHiddenField("ID_PROCESS", string.Empty);
                pageController.RegisterHiddenField("FILTER_PROCESSID", lngIdProcess);
                pageController.RegisterHiddenField("ID_USER_DELEGATOR", lngUserDelegator);
                pageController.Write("</form>");

                // add hiddenfield for quick view
                if (pageController.PortalQuickViewEnabled)
                {
                    // These fields are shared with the quick view scripts. Section and item are
                    // set on load, QV_ID_PROCESS_INST feeds cancel and delete, QV_REFRESH_PAGE
                    // decides whether to reload on close, and QV_EDIT_MODE moves between 'Y' and
                    // 'N'.
                    pageController.RegisterHiddenField("QV_SECTION_NAME", string.Empty);
                    pageController.RegisterHiddenField("QV_ITEM_ID", string.Empty);
                    pageController.RegisterHiddenField("QV_ID_PROCESS_INST", string.Empty);
                    pageController.RegisterHiddenField("QV_REFRESH_PAGE", "N");
                    pageController.RegisterHiddenField("QV_EDIT_MODE", "N");
                }

                pageController.Write("<table class=\"ListHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // The counter shows the total from CountNewProcesses, not the number of rows on
                // the current page.
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("NewRequestListPagesShowListRequestsFound", lngNewProcesses) + "</span></td>");

                if (lngAbsolutePages < 2)
                {
                    pageController.Write("<td class=\"Paging\">&nbsp;</td>");
                }
                else
                {
                    // Paging receives the PROCESS_LIST query, the current page, the page count and
                    // FORM_FILTER, the form whose hidden ABSOLUTE_PAGE field ShowHeader wrote.
                    pageController.Paging("PROCESS_LIST", lngAbsolutePage, lngAbsolutePages, "FORM_FILTER");
                }

                pageController.Write("</tr>");
                pageController.Write("</table>");

                // start table
                pageController.Write("<table class=\"ListBody\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                // With code names shown, the list has a NAME column at 40% and a DESCRIPTION
                // column at 60%; otherwise DESCRIPTION alone fills the width. Both headers receive
                // the current sort column and order.
                if (pageController.PortalDisplayCodeNames)
                {
                    pageController.Write("<tr class=\"Row\">");
                    pageController.ShowListColHeader("NAME", pageController.GetLabel("PortalProcessListHeaderName"), "40%", strOrder, strSortBy, "Text");
                    pageController.ShowListColHeader("DESCRIPTION", pageController.GetLabel("PortalProcessListHeaderDescription"), "60%", strOrder, strSortBy, "Text");
                    pageController.Write("</tr>");
                }
                else
                {
                    pageController.Write("<tr class=\"Row\">");
                    pageController.ShowListColHeader("DESCRIPTION", pageController.GetLabel("PortalProcessListHeaderDescription"), "100%", strOrder, strSortBy, "Text");
                    pageController.Write("</tr>");
                }

                // Loop through the record set
                var tempEnumerator = dsListData.Tables[0].DefaultView.GetEnumerator();
                // Rows are read through the default view of the first table, in the order the
                // paged query returned them.
                while (tempEnumerator.MoveNext())
                {
                    DataRowView rowData = (DataRowView) tempEnumerator.Current;

                    // Initialize strings
                    int lngRowIdProcess = DataAccess.GetInt32FieldValue(rowData, "ID_PROCESS", -1);
                    string strName = DataAccess.GetStringFieldValue(rowData, "NAME");
                    string strDescription = DataAccess.GetStringFieldValue(rowData, "DESCRIPTION");
                    string strProcessStatus = DataAccess.GetStringFieldValue(rowData, "ID_PROCESS_STATUS");
                    // A missing ID_PROCESS or VERSION is read as -1.
                    int lngVersion = DataAccess.GetInt32FieldValue(rowData, "VERSION", -1);

                    // initialize variables
                    bool blnProcessIsAddToFavorite = false;

                    // verify if process has a belonging favorite item
                    if (aFavoritesManager.IsFavoriteProcess(lngRowIdProcess, lngIdUser))
                    {
                        // Set only when the current user has this process as a favorite. The check
                        // runs once per row.
                        blnProcessIsAddToFavorite = true;
                    }

                    pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'; \" onmouseout=\"this.className='ListRow';\">");

                    // The first row gets an empty suffix and the next one 'Alternate', giving
                    // CellText, then CellTextAlternate, and so on in turn.
                    string cssRowClass = (blnAlternate ? "Alternate" : string.Empty);
                    blnAlternate = !blnAlternate;

                    if (pageController.PortalDisplayCodeNames)
                    {
                        pageController.Write("<td class=\"CellText" + cssRowClass + "\" style=\"padding:4px;\"><span class=\"Label\">", false);
                        // With quick view on, a separate icon link carries rel QV_NEWREQ and the
                        // process id in rev, so colorbox opens it. Its href starts the process
                        // with a URL-encoded back URL to DOWNLOAD_DATA_FILE for the configured
                        // data name, ending in an empty ID_PROCESS_INST parameter. The name link
                        // still calls run.
                        if (pageController.PortalQuickViewEnabled)
                        {
                            // Processes with status TEST get the test icon; every other status
                            // gets the normal new-process icon.
                            pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=PROCESS_START&ID_PROCESS=" + Convert.ToString(lngRowIdProcess) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST=") + "&BACKTARGET_SUBMIT=QUICK_VIEW_NEWREQ\" rel=\"QV_NEWREQ\" rev=\"" + lngRowIdProcess.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (strProcessStatus.Equals("TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">")+"</a>", false);
                            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{run(" + lngRowIdProcess.ToString() + ");}\">", false);
                            // Names are cut to 70 characters with StringsHelper.Ellipses.
                            pageController.Write(StringsHelper.Ellipses(strName, 70) + "</a>", false);
                        }
                        else
                        {
                            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{run(" + lngRowIdProcess.ToString() + ");}\">", false);
                            pageController.Write("<img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (strProcessStatus.Equals("TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">"), false);
                            pageController.Write(StringsHelper.Ellipses(strName, 70) + "</a>", false);
                        }

                        pageController.Write("</span></td>");
                        // The full description goes HTML-encoded into the title attribute, while
                        // the visible text is cut to 100 characters before encoding.
                        pageController.Write("<td class=\"CellText" + cssRowClass + "\" style=\"padding:4px;\"><span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strDescription) + "\">", false);
                        // WinHelp receives the row's process id together with the page's delegator
                        // and filter ids, and its output is written between the opening span and
                        // the description.
                        Helper.WinHelp(pageController, lngRowIdProcess, -1, lngUserDelegator, lngIdProcess);
                        pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescription, 100)) + "</span></td>");
                    }
                    else
                    {
                        pageController.Write("<td class=\"CellText" + cssRowClass + "\" style=\"padding:4px;\"><span class=\"Label\">", false);
                        if (pageController.PortalQuickViewEnabled)
                        {
                            pageController.Write("<a class=\"Link\" href=\"" + pageController.ScriptPath + "?QUERY=PROCESS_START&ID_PROCESS=" + Convert.ToString(lngRowIdProcess) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(pageController.ScriptPath + "?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME=" + (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : string.Empty) + (pageController.IsDelegationMode ? "&ID_USER_DELEGATOR=" + Convert.ToString(pageController.DelegatedUserIdentity.UserId) : string.Empty) + "&ID_PROCESS_INST=") + "&BACKTARGET_SUBMIT=QUICK_VIEW_NEWREQ\" rel=\"QV_NEWREQ\" rev=\"" + lngRowIdProcess.ToString() + "\"><img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (strProcessStatus.Equals("TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">") + "</a>", false);
                            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{run(" + lngRowIdProcess.ToString() + ");}\">", false);
                            // In description-only mode, the visible text is the description cut to
                            // 150 characters and HTML-encoded, followed by the version, such as
                            // "(v3)".
                            pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescription, 150)) + "&nbsp;(v" + lngVersion.ToString() + ")</a>&nbsp;", false);
                        }
                        else
                        {
                            pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("HomePortalListLaunchNewRequest") + "\" href=\"javascript:{run(" + lngRowIdProcess.ToString() + ");}\">", false);
                            pageController.Write("<img class=\"Icon\" border=\"0\" src=\"" + pageController.ImagesFolderPath + (strProcessStatus.Equals("TEST") ? "processtestnew_s.svg\">" : "processnew_s.svg\">"), false);
                            pageController.Write(pageController.Server.HtmlEncode(StringsHelper.Ellipses(strDescription, 150)) + "&nbsp;(v" + lngVersion.ToString() + ")</a>&nbsp;", false);
                        }

                        Helper.WinHelp(pageController, lngRowIdProcess, -1, lngUserDelegator, lngIdProcess);
                        // The favorite star appears only for ACTIVE processes. Its click adds or
                        // removes the favorite for the current user and process, and its id,
                        // NewRequest_ followed by the process id, lets the handler find the same
                        // image.
                        if (strProcessStatus == "ACTIVE")
                        {
                            if (!blnProcessIsAddToFavorite)
                            {
                                pageController.Write("<img class=\"Icon IconFavorite\" title=\"" + pageController.GetLabel("AddFavoriteToolTip") + "\" id=\"NewRequest_" + lngRowIdProcess.ToString() + "\" src=\"" + pageController.ImagesFolderPath + "favorites_empty.svg\" onclick=\"javascript:insertFavoriteInDatabase(getElementById('NewRequest_" + lngRowIdProcess.ToString() + "'),false, " + lngIdUser.ToString() + ", " + lngRowIdProcess.ToString() + ",null,null, false)\">", false);
                            }
                            else
                            {
                                pageController.Write("<img class=\"Icon IconFavoriteSelected\" title=\"" + pageController.GetLabel("RemoveFavoriteToolTip") + "\" id=\"NewRequest_" + lngRowIdProcess.ToString() + "\" src=\"" + pageController.ImagesFolderPath + "favorites.svg\" onclick=\"javascript:removeFavoriteFromDatabase(getElementById('NewRequest_" + lngRowIdProcess.ToString() + "'),false, " + lngIdUser.ToString() + ", " + lngRowIdProcess.ToString() + ",null,null, false)\">", false);
                            }
                        }

                        pageController.Write("</span></td>");
                    }

                    pageController.Write("</tr>");
                }

                pageController.Write("</table>");

                // start footer table
                lngAbsolutePages = pageController.CountPages(lngNewProcesses, null);

                // The footer repeats the paging control so it appears at both ends of the list,
                // again only when there are two or more pages.
                pageController.Write("<table class=\"ListFooter\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");

                if (lngAbsolutePages < 2)
                {
                    pageController.Write("<td class=\"Paging\">&nbsp;</td>");
                }
                else
                {
                    pageController.Paging("PROCESS_LIST", lngAbsolutePage, lngAbsolutePages, "FORM_FILTER");
                }

                pageController.Write("</tr>");
                pageController.Write("</table>");
                // These hidden divs are turned into jQuery UI dialogs by the script written after
                // the page.
                pageController.Write("<div id=\"WFD_NEWREQUEST_LVL2\" style=\"display: none;\" ></div>");
                pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
                pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
                pageController.Write("</body>");
                pageController.Write("</html>");
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
                pageController.Write("  var LabelsPopup = new Array();");
                // LabelsPopup maps dialog keys, some of them under ProcessWorkflowDesign names, to
                // the ProcessDialog labels, and also holds the favorite error messages.
                pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
                pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
                pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
                pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
                pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
                pageController.Write("  LabelsPopup[\"ProcessDialogTitleError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\";");
                pageController.Write("  LabelsPopup[\"FavoritesErrorOnAdding\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnAdding")) + "\";");
                pageController.Write("  LabelsPopup[\"FavoritesErrorOnRemoving\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("FavoritesErrorOnRemoving")) + "\";");

                // JQuery UI components
                pageController.Write("  $WFD_NEWREQUEST_LVL2 = $(\"#WFD_NEWREQUEST_LVL2\").dialog({ autoOpen : false });");
                pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
                pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
                pageController.Write("  $WFD_SHOW_FORM_NEWREQUEST_DOC = window;");

                pageController.Write("</script>");

                // close the recordset
                dsListData.Dispose();
            }
            catch (Exception ex)
            {
                // A failure anywhere after the header disposes the dataset if it was loaded and
                // writes the generic unexpected-error message with the exception. Any markup
                // already written stays in the response.
                if (dsListData != null) { dsListData.Dispose(); }
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
            }
        }
    }
}
