/*
 * Renders the administration page that lists applications as a sortable, filterable HTML table
 * with create, refresh, multi-delete and display-order controls, writing markup and inline
 * JavaScript straight to the response through the page controller. Request parameters are read
 * first, and only administrators get past the check that follows. A pending reorder request is
 * applied before the rows are counted and loaded, so the table shows the new order. The emitted
 * forms post back to the same script: FORM_PRIORITY carries reorder requests back into this
 * method, and FORM_SELECTION can be switched to APPLICATION_SAVE for deletion. Licence edition
 * decides whether the create, delete and selection controls are active.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;

using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using Selnotec.Web.Services;

using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ApplicationPages
    {
        #region Methods

        /// <summary>
        /// Takes all of its input from HTTP parameters on the page controller and writes a complete
        /// HTML document. It returns early, after writing an error message, when the user is not an
        /// administrator or any header, reorder, count or load step throws.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            // Set from the count of applications that match the current filter; zero selects the
            // empty-table branch, which never calls GetApplications.
            int    nbRows;
            // Zero-based index of the rendered row, used both for the tr id "line" + rowNum and as
            // the row argument to enableDeleteButton.
            int    rowNum						  = 0;
            // Flipped before each row is written, so the first row gets AltRow, the second Row,
            // the third AltRow again.
            bool   rowState						  = false;
            // Counts rows whose checkbox is enabled for deletion; if it stays 0, a script at the
            // end disables the select-all checkbox.
            int    nbSelections					  = 0;
            KeyedList orderByFields;

            // Fetched before the header is written and registered as the WFGEN_CSRF_TOKEN hidden
            // field once ShowHeader succeeds.
            string myCsrfToken        = pageController.GetDalviVioCsrfToken(true);

            // When the reorder links post back, this holds the clicked row's DISP_ORDER value, not
            // its ID; 0 means no reorder was requested.
            int    selectionRowID     = pageController.GetInt32HttpParameter("SELECTION_ROW_ID", 0);
            // Only echoed back into the hidden fields of both forms; the GetApplications call
            // below does not use it.
            int    absolutePage       = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE",    1);

            // Defaults give display-order ascending, the one sort for which the reorder script
            // skips its confirmation prompt.
            string sortBy             = pageController.GetHttpParameter("SORTBY"      , "DISP_ORDER"  );
            string order              = pageController.GetHttpParameter("ORDER"       , "ASC" );

            // Ends up as a column name inside an UPPER(...) SQL expression, which is why it is
            // checked against an identifier pattern below.
            string filterField        = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
            string filterValue        = pageController.GetHttpParameter("FILTER_VALUE"        );

            string action             = pageController.GetHttpParameter("ACTION");
            // Only the exact value "Y" adds the ACTIVE criterion; any other value, including the
            // default "N", shows active and inactive applications alike.
            string activeOnly         = pageController.GetHttpParameter("ACTIVE_ONLY", "N");

            // Because filterField is concatenated into "UPPER(" + filterField + ")", anything
            // other than a letter or underscore followed by letters, digits or underscores falls
            // back to NAME. For example, "DESCRIPTION" passes, while "NAME)" or "1X" are replaced.
            if (filterField == null || !Regex.IsMatch(filterField, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                filterField = "NAME";
            }

            // The check comes before any HTML is written, so unauthorized users get only the error
            // message and no page skeleton.
            if(!pageController.CurrentUserIdentity.IsAdministrator)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            ApplicationsManager applicationsManager = new ApplicationsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();

            // A case-insensitive LIKE: the value is upper-cased here and compared with the
            // upper-cased column. Any non-null value adds a criterion, and that also hides the
            // display-order column further down.
            if(filterValue != null)
            {
                filterCriterias.Add(new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.Like));

            }

            if (activeOnly == "Y")
            {
                // This criterion also counts toward filterCriterias.Count, so choosing active-only
                // removes the reorder arrows, just as a text filter does.
                filterCriterias.Add(new FilterCriteria("ACTIVE", activeOnly, ComparisonOperators.Like));
            }

            // BuildHtmlHeader
            pageController.BuildHtmlHeader(pageController.GetLabel("ApplicationPageTitle"), false, false, false, "HTML 5", true, true, true, "");

            // The version query string is added to the dialog script and stylesheet URLs; the
            // confirm dialog set up at the end of the page relies on these.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
          
            pageController.Write("<script type=\"text/javascript\">");

            // deleteSelectedApplications
            pageController.Write("function deleteSelectedApplications()");
            pageController.Write("{");
            // Sending the selection form with QUERY APPLICATION_SAVE and MULTI_DEL_REQUEST Y makes
            // the checked SELECTION values, which are application IDs, the subject of a
            // multi-delete request.
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'APPLICATION_SAVE';");
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
            // Labels placed inside JavaScript string literals go through FormatUnicodeStringToHexa
            // rather than being written raw; the first label is the confirmation text and the
            // second is the dialog title.
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
            pageController.Write("}");

            // setApplicationPriority
            pageController.Write("function setApplicationPriority(idApplication,dispOrder,idOrder) ");
            pageController.Write("{");
            // Reads the current sort from FORM_PRIORITY's hidden fields, which carry the same
            // SORTBY and ORDER values this request used.
            pageController.Write("	var sortBy = document.getElementById('FORM_PRIORITY').SORTBY.value;");
            pageController.Write("	var orderBy = document.getElementById('FORM_PRIORITY').ORDER.value;");
            // When the list is not shown in display-order ascending, the user must confirm before
            // a move is sent; cancelling returns before anything is submitted.
            pageController.Write("	if (sortBy!='DISP_ORDER' || orderBy!='ASC')");
            pageController.Write("	{");
            pageController.Write("		if (!confirm('" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmSortOrder")) + "'))");
            pageController.Write("		{");
            pageController.Write("			return;");
            pageController.Write("		}");
            pageController.Write("	}");
            // dispOrder goes into SELECTION_ROW_ID, so on postback selectionRowID is a
            // display-order value and the action branch runs only when it is non-zero.
            pageController.Write("	document.getElementById('FORM_PRIORITY').SELECTION_ROW_ID.value=dispOrder;");
            // idOrder is the literal 'INCREASE' or 'DECREASE' from the arrow links; on the server
            // anything other than "INCREASE" is treated as a decrease.
            pageController.Write("	document.getElementById('FORM_PRIORITY').ACTION.value=idOrder;");
            pageController.Write("	document.getElementById('FORM_PRIORITY').ID_APPLICATION.value=idApplication;");
            pageController.Write("	document.getElementById('FORM_PRIORITY').submit();");
          
            pageController.Write("}");

            pageController.Write("</script>");
            pageController.Write("</head>");

            // ShowHeader			
            try
            {	
                // Writes the page header in LIST mode; the CSRF token is registered only after
                // this call succeeds, so a failing header leaves no token field.
                ShowHeader(pageController, "LIST", true);

                // Register CSRF token in important application forms

                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", myCsrfToken);


            }
            catch(AdministrationException e)
            {
                // Administration exceptions show only their message, while any other exception is
                // passed along with the exception object itself.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message);
                return;
            }
            catch(Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
                return;
            }
					
            // Runs only on a postback from the arrow links; a non-zero SELECTION_ROW_ID with no
            // ACTION, or the reverse, leaves the order unchanged.
            if(action != null && selectionRowID != 0)
            {
                //ReArrange

                orderByFields = new KeyedList();	
														
                // The move is told the active sort column and direction, since that is the order
                // the user sees the rows in.
                orderByFields.Add(sortBy, order);

                try{
                    // Done before CountApplications and GetApplications, so the table rendered
                    // below already shows the moved row in its new place.
                    applicationsManager.MoveApplicationDisplayOrder(selectionRowID, (action == "INCREASE" ? RowMoveAction.IncreaseDisplayOrder : RowMoveAction.DecreaseDisplayOrder), orderByFields);
                }
                catch(Exception e)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }

            }		

            // Count Applications
            try
            {
                // The same filterCriterias is used here and in GetApplications, so the counter
                // label and the table rows agree.
                nbRows = applicationsManager.CountApplications(filterCriterias);
            }
            catch (Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                return;
            }

            // Hidden fields				
            pageController.RegisterHiddenField("ID_APP_TYPE", null);

            // FORM_PRIORITY repeats every list-state parameter in hidden fields, so a reorder
            // postback returns to the same sort, filter and page, and only SELECTION_ROW_ID,
            // ACTION and ID_APPLICATION are filled in by script.
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_PRIORITY\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "APPLICATION_LIST");
            pageController.RegisterHiddenField("SELECTION_ROW_ID", String.Empty);
            pageController.RegisterHiddenField("ACTION", String.Empty);
            // Echoed so that the page number survives the round trip.
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            pageController.RegisterHiddenField("ID_APPLICATION", String.Empty);
            pageController.RegisterHiddenField("ORDER", order);	
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("FILTER_FIELD", filterField);
            // A null filter is written as an empty string, so the hidden field always exists.
            pageController.RegisterHiddenField("FILTER_VALUE", (filterValue == null ? String.Empty : filterValue));
            pageController.RegisterHiddenField("ACTIVE_ONLY", activeOnly);
            pageController.Write("</form>");

            // List header
            if(nbRows == 0)
            {
                // With no matching rows, only the create and refresh buttons and a fixed
                // zero-count label are written, and no FORM_SELECTION form is output, so the
                // delete script has no form to act on.
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\"");

                if(pageController.LicenseProperties != null)
                {
                    // For the BusinessStudio and Designer editions the create button is disabled;
                    // with no licence properties at all it stays enabled.
                    if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.BusinessStudio || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Designer)
                    {
                        pageController.Write(" disabled=\"disabled\"");
                    }
                }

                // Submits FORM_FILTER with QUERY APPLICATION_FORM and ID_APPLICATION -1, which
                // opens the form for a new application.
                pageController.Write(" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='APPLICATION_FORM';document.getElementById('FORM_FILTER').ID_APPLICATION.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ApplicationMenuNewApplication") + "\"/></td>");              
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='APPLICATION_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ApplicationMenuRefreshApplicationList") + "\"/></td>");
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetLabel("ApplicationListHeaderApplicationsFound_0") + "</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // List body
                pageController.Write("<table class=\"ListBody\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr>");
                // The select-all checkbox is always disabled here, since there are no rows to
                // select.
                pageController.Write("<td class=\"CellHeaderCheckBox\" width=\"25px\" nowrap><input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\" /></td>");

                pageController.ShowListCellHeader("NAME",          pageController.GetLabel("ApplicationListBodyCellHeaderName"),          "300px", order, sortBy, "Text");
                pageController.ShowListCellHeader("DESCRIPTION",   pageController.GetLabel("ApplicationListBodyCellHeaderDescription"),   "380px", order, sortBy, "Text");
                pageController.ShowListCellHeader("ACTIVE",        pageController.GetLabel("ApplicationListBodyCellHeaderActive"),        "65px",  order, sortBy, "CheckBox");
                // Utilization is given no order or sort column, unlike the other headers.
                pageController.ShowListCellHeader("NB_UTILIZATION",pageController.GetLabel("ApplicationListBodyCellHeaderUtilization"),   "100px",  null,  null,   "Numeric");

                pageController.Write("</tr>");
                pageController.Write("</table>");
            }
            else
            {
                // List header
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\"");

                // Same edition rule as in the empty branch: create is disabled for BusinessStudio
                // and Designer and enabled when licence properties are null.
                if(pageController.LicenseProperties != null)
                {
                    if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.BusinessStudio || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Designer)
                    {
                        pageController.Write(" disabled=\"disabled\"");
                    }
                }

                pageController.Write(" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='APPLICATION_FORM';document.getElementById('FORM_FILTER').ID_APPLICATION.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ApplicationMenuNewApplication") + "\"/></td>");              
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='APPLICATION_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("ApplicationMenuRefreshApplicationList") + "\"/></td>");

                orderByFields = new KeyedList();
                orderByFields.Add(sortBy, order);

                DataSet rows;

                try
                {
                    // Loads only the listed columns, in the current sort and filter, with the
                    // user's language code upper-cased.
                    rows = applicationsManager.GetApplications(0, 0, new string[]{"ID_APPLICATION", "NAME", "DESCRIPTION", "ID_APP_TYPE", "ACTIVE", "NB_UTILIZATION", "DISP_ORDER"}, orderByFields, filterCriterias, pageController.CurrentUserIdentity.LanguageCode.ToUpper(), false);
                }
                catch (Exception e)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);						
                    return;
                }

                if(pageController.LicenseProperties != null)
                {
                    // The delete button is written only when licence properties exist and the
                    // edition is neither BusinessStudio nor Designer. It starts disabled and is
                    // left to enableDeleteButton to enable.
                    if (pageController.LicenseProperties.Edition != LicenseProperties.Editions.BusinessStudio && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Designer)
                    {
                        pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" id=\"listDeleteBtn\" disabled=\"disabled\" onclick=\"deleteSelectedApplications()\" value=\"" + pageController.GetLabel("ApplicationListHeaderDelete") + "\"/></td>");
                    }
                }

                // Unlike the empty branch's fixed _0 label, this label is picked from nbRows.
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("ApplicationListHeaderApplicationsFound", nbRows) + "</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // List body
                pageController.Write("<section>");
                pageController.Write("<div id=\"applicationList\" class=\"DynamicListWrapper\">");
                // FORM_SELECTION carries the same list state as FORM_PRIORITY, so after a delete
                // or refresh the user stays on the same view; MULTI_DEL_REQUEST stays empty until
                // deleteSelectedApplications sets it.
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY",            "APPLICATION_LIST");
                pageController.RegisterHiddenField("MULTI_DEL_REQUEST",String.Empty);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE",     absolutePage);
                pageController.RegisterHiddenField("ORDER",             order);	
                pageController.RegisterHiddenField("SORTBY",            sortBy);
                pageController.RegisterHiddenField("FILTER_FIELD",      filterField);
                pageController.RegisterHiddenField("FILTER_VALUE",      (filterValue == null ? String.Empty : filterValue));	
                pageController.RegisterHiddenField("ACTIVE_ONLY",       activeOnly);
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<thead>");
                pageController.Write("<tr>");

                // The select-all header checkbox is disabled only for BusinessStudio and Designer.
                // With null licence properties it is enabled, but every row checkbox is then
                // disabled, so the nbSelections check at the end disables it again.
                if(pageController.LicenseProperties != null)
                {
                    if (pageController.LicenseProperties.Edition == LicenseProperties.Editions.BusinessStudio || pageController.LicenseProperties.Edition == LicenseProperties.Editions.Designer)
                    {
                        pageController.Write("<th class=\"CellHeaderCheckBox\">");
                        pageController.Write("<span class=\"InvisibleLabel\"></span>");
                        pageController.Write("<div>");
                        pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\" />");
                        pageController.Write("</div>");
                        pageController.Write("</th>");
                    }
                    else
                    {
                        pageController.Write("<th class=\"CellHeaderCheckBox\">");
                        pageController.Write("<span class=\"InvisibleLabel\"></span>");
                        pageController.Write("<div>");
                        pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
                        pageController.Write("</div>");
                        pageController.Write("</th>");
                    }
                }
                else
                {
                    pageController.Write("<th class=\"CellHeaderCheckBox\">");
                    pageController.Write("<span class=\"InvisibleLabel\"></span>");
                    pageController.Write("<div>");
                    pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
                    pageController.Write("</div>");
                    pageController.Write("</th>");
                }

                // Show column header
                if (filterCriterias.Count == 0)
                {
                    pageController.ShowListCellHeaderHome("DISP_ORDER",     pageController.GetLabel("ApplicationListBodyCellHeaderOrder"),        "45px",  order, sortBy, "DisplayOrder");
                }

                pageController.ShowListCellHeaderHome("NAME",           pageController.GetLabel("ApplicationListBodyCellHeaderName"),        "300px",  order, sortBy, "Text");
                pageController.ShowListCellHeaderHome("DESCRIPTION",    pageController.GetLabel("ApplicationListBodyCellHeaderDescription"), "380px",  order, sortBy, "Text");
                pageController.ShowListCellHeaderHome("ACTIVE",         pageController.GetLabel("ApplicationListBodyCellHeaderActive"),      "65px",   order, sortBy, "CellHeader");
                pageController.ShowListCellHeaderHome("NB_UTILIZATION", pageController.GetLabel("ApplicationListBodyCellHeaderUtilization"), "100px",  null,  null,   "Numeric");

                pageController.Write("</tr>");
                pageController.Write("</thead>");
                pageController.Write("<tbody>");
                
                // Rows are read through the APPLICATIONS table's DefaultView, in the order
                // GetApplications returned them.
                IEnumerator rowsEnumerator = rows.Tables["APPLICATIONS"].DefaultView.GetEnumerator();

                while (rowsEnumerator.MoveNext())
                {
                    DataRowView rowView = (DataRowView) rowsEnumerator.Current;

                    // Missing or null values fall back to -1 for the ID and 0 for utilization and
                    // display order.
                    int    applicationID	= DataAccess.GetInt32FieldValue(rowView, "ID_APPLICATION"  , -1 );
                    string name				= DataAccess.GetStringFieldValue(rowView, "NAME"            );
                    string description		= DataAccess.GetStringFieldValue(rowView, "DESCRIPTION"     );
                    string isActive			= DataAccess.GetStringFieldValue(rowView, "ACTIVE"          );
                    
                    int    nbUtilization	= DataAccess.GetInt32FieldValue (rowView, "NB_UTILIZATION"  , 0 );
                    int    dispOrder		= DataAccess.GetInt32FieldValue (rowView, "DISP_ORDER"      , 0 );

                    rowState = !rowState;

                    // The row id "line" + rowNum, together with rowNum passed to
                    // enableDeleteButton, links each checkbox to its row.
                    pageController.Write("<tr class=\"" + (!rowState ? "Row" : "AltRow") + "\" id=\"line" + rowNum + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                    pageController.Write("<td class=\"CellCheckBox\">", false);

                    // A row is selectable only when the manager allows deleting that application
                    // and the licence edition is neither BusinessStudio nor Designer; null licence
                    // properties make every row non-selectable.
                    if (applicationsManager.CanDeleteApplication(applicationID) && pageController.LicenseProperties != null && (pageController.LicenseProperties.Edition != LicenseProperties.Editions.BusinessStudio && pageController.LicenseProperties.Edition != LicenseProperties.Editions.Designer ))
                    {
                        nbSelections++;
                        // The checkbox value is the application ID, which the multi-delete request
                        // submits; clicking any row box also clears select-all.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + rowNum + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + applicationID + "\" maxlength=" + pageController.AdministrationTruncateValue +  "\""  + "/>", false);
                    }
                    else
                    {
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
                    }
                    pageController.Write("</td>");
                    
                    // Must use the same condition as the column header above, or the cells would
                    // shift under the wrong headers.
                    if(filterCriterias.Count == 0)
                    {
                        pageController.Write("<td class=\"CellDisplayOrder\">", false);
                        // Both arrows pass the application's ID and its current display order; the
                        // direction string becomes ACTION on postback.
                        pageController.Write("<a href=\"javascript:{setApplicationPriority(" + applicationID + "," + dispOrder + ",'INCREASE')}\" class=\"Link\"><img src=\"" + pageController.ImagesFolderPath + "up_s.svg\" title=\"" + pageController.GetLabel("TooltipUpArrow") + "\" border=\"0\"></img></a>");
                        pageController.Write("<a href=\"javascript:{setApplicationPriority(" + applicationID + "," + dispOrder + ",'DECREASE')}\" class=\"Link\"><img src=\"" + pageController.ImagesFolderPath + "down_s.svg\" title=\"" + pageController.GetLabel("TooltipDownArrow") + "\" border=\"0\"></img></a>");
                        pageController.Write("</td>");
                    }

                    pageController.Write("<td class=\"CellText\">", false);   
                    // The name is HTML-encoded in both the tooltip and the link text; edit is
                    // passed FORM_FILTER and its ID_APPLICATION field to open this application.
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(name) + "\" href=\"javascript:{edit('APPLICATION_FORM'," + applicationID + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_APPLICATION)}\">" + pageController.Server.HtmlEncode(name) + "</a>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td class=\"CellText\">", false);
                    // The full description is kept in the tooltip, and the visible text is
                    // shortened to 40 characters by Ellipses before encoding.
                    pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(description) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(description, 40)) + "</span>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td class=\"Cell\" >", false);
                    // Only "Y" shows the active label; any other value, including null, shows the
                    // inactive label.
                    pageController.Write("<span class=\"Label\">" + (isActive == "Y" ? pageController.GetLabel("ApplicationPagesIsApplicationActiveYes") : pageController.GetLabel("ApplicationPagesIsApplicationActiveNo")) + "</span>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td class=\"CellNumeric\" >", false);
                    pageController.Write("<span class=\"Label\">" + nbUtilization + "&nbsp;</span>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td>&nbsp;</td>");

                    pageController.Write("</tr>");
                    rowNum++;
                }
                // The DataSet is disposed once the last row has been written, since nothing after
                // the loop reads it.
                rows.Dispose();

                pageController.Write("</table>");
                pageController.Write("</form>");
                pageController.Write("</div>");
                pageController.Write("</section>");
                //If no selection than disable the select all checkbox
                if ( nbSelections == 0)
                {
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("  document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
                    pageController.Write("</script>");
                }
            }

            // Placeholder element for the jQuery confirm dialog; it must be written before the
            // script below that looks it up by id.
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            // End
            pageController.Write("</body>");
            pageController.Write("</html>");

            // This script is written after the closing html tag. It stores the images path and the
            // hexa-formatted OK and Cancel labels in LabelsPopup, then creates the dialog on
            // WFD_CONFIRM without opening it.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            // autoOpen false keeps the dialog hidden until a confirmation, such as the one
            // submitFormJQuery is given for deletion, opens it.
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");


        }
        #endregion
    }
}
