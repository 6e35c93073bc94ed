/*
 * Renders the delegation administration pages and carries out their changes, writing all HTML and
 * script through the PageController passed to each static method. ShowList filters, sorts and
 * lists delegations, and its checkboxes post back with QUERY set to DELEGATION_SAVE for bulk
 * deletion. ShowForm edits or creates one delegation and opens UserSelect in a dialog to pick both
 * users. Save changes rows through DelegationsManager, then emits a form that submits itself to
 * reopen the list or the form. Filter, sort and page state moves between pages only as request
 * parameters copied into hidden fields, and ShowHeader writes the shared title and filter form.
 */
using System;
using System.Web.UI ;
using System.Collections ;
using System.Data;

using Selnotec.Security ;

using Selnotec.Web.UI ;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Engine;

using Selnotec.My.Data ;
using Selnotec.My.Collections;
using Selnotec.My.Text ;
using Selnotec.My.Convertion;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Holds no fields; each public method reads its whole input from the request through
    /// PageController and builds its own DelegationsManager from the controller's provider name and
    /// connection string, so nothing is shared between calls except what the browser posts back.
    /// </summary>
    public class DelegationPages {
        /// <summary>
        /// Builds the full delegation list page. It reads the filter, sort and active-only
        /// parameters, turns them into a FilterCriteriaCollection, counts the matches, and only
        /// when the count is non-zero fetches the rows and renders them inside FORM_SELECTION. With
        /// zero matches it renders just the menu and an empty header table. The same criteria and
        /// active argument go to both CountDelegations and GetDelegations, so the counter and the
        /// rows agree.
        /// </summary>
        public static void ShowList (PageController pageController)
        {
            // Match count from CountDelegations; it selects between the empty layout and the full
            // list, and it feeds the counter label.
            int iCount;
            // Zero-based index of the rendered row, used in the row id "line"+i and passed to
            // enableDeleteButton, so it must rise by one per row written.
            int i      = 0 ;
            // Stripe flag for row classes; it is flipped before each row is written, so the first
            // row gets AltRow.
            bool alt = false ;
            // Stays null unless the count is non-zero, and the list body only reads it in that
            // same case.
            System.Data.DataSet dsItems = null ;

            // Prevent CSRF Attacks
            string wfgCsrfToken = pageController.GetDalviVioCsrfToken(true);

            #region Secure access to page
            // Only administrators go on. Anyone else gets the security error, and the method
            // returns before any header, query or list markup is written.
            if (pageController.CurrentUserIdentity.IsAdministrator == false)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel ("ErrorTitleSecurity"),
                    pageController.GetLabel ("ErrorDescriptionUnauthorizedAccess")
                                                );
                return;
            }
            #endregion

            #region List parameters
            // Defaults sort the list by process name ascending. SORTBY may hold several
            // comma-separated columns, which are split further down, and every one of them is
            // given this same ORDER.
            string strSortBy           = pageController.GetHttpParameter ("SORTBY",          "PROCESS_NAME") ;
            string strOrder            = pageController.GetHttpParameter ("ORDER",           "ASC") ;
            // The page number is never used to query here; it is only copied into hidden fields so
            // that it survives the round trips through Save and the form.
            int    lngAbsolutePage     = pageController.GetInt32HttpParameter ("ABSOLUTE_PAGE",    1) ;

            string strField            = pageController.GetHttpParameter ("FILTER_FIELD",    "PARTICIPANT_NAME") ;
            string strValue            = pageController.GetHttpParameter ("FILTER_VALUE",    true);
            // FILTER_ACTIVE_HIDDEN defaults to "Y". A missing parameter or "Y" makes true, and any
            // other value such as "N" makes false, which later sends a null bool? instead of true
            // to the count and fetch calls.
            bool blnActiveHiddenValue  = (pageController.GetHttpParameter ("FILTER_ACTIVE_HIDDEN", "Y") == "Y");
            // No default here: a null FILTER_PROCESS adds no process criterion at all, while "ALL"
            // and any other value each add one, as the branches below show.
            string strProcess          = pageController.GetHttpParameter ("FILTER_PROCESS");
            // Empty defaults mean an unset date adds no criterion, because the checks below use
            // string.IsNullOrEmpty.
            string strDateBegin        = pageController.GetHttpParameter ("FILTER_DATE_BEGIN", string.Empty);
            string strDateEnd          = pageController.GetHttpParameter ("FILTER_DATE_END",   string.Empty);

            // Keeps FILTER_FIELD to one of three known values and falls back to PARTICIPANT_NAME
            // for anything else. This matters because the final branch below concatenates strField
            // straight into the "UPPER(...)" expression, so only a known column name can reach
            // that text.
            if ((strField != "USER_NAME") && (strField != "DELEGATED_USER_NAME")) {
                strField = "PARTICIPANT_NAME";
            }
            #endregion
            #region Query configuration for list
            // Each request creates its own manager from the controller's provider name and
            // connection string; it is used here for both the count and the fetch.
            DelegationsManager delegationsManager = new DelegationsManager (pageController.DatabaseProviderName,
                                                                            pageController.DatabaseConnectionString);
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection ();

            // Maps each sort column to a direction; it is filled only in the non-zero branch, just
            // before GetDelegations.
            KeyedList sortList = new KeyedList();

            // The search value is uppercased and matched with Like against an UPPER(...)
            // expression on both sides, so case does not matter. For example, "smi" becomes "SMI"
            // and is checked against UPPER(LASTNAME) and UPPER(FIRSTNAME). For the user name and
            // delegated user name choices, the first and last name columns each get their own
            // criterion.
            if ((strValue != null) && (strField == "USER_NAME")) {
                filterCriteria.Add(new FilterCriteria ("LASTNAME",  strValue.ToUpper () , "UPPER(LASTNAME)",  ComparisonOperators.Like));
                filterCriteria.Add(new FilterCriteria ("FIRSTNAME", strValue.ToUpper () , "UPPER(FIRSTNAME)", ComparisonOperators.Like));
            }
            else if ((strValue != null) && (strField == "DELEGATED_USER_NAME")) {
                filterCriteria.Add(new FilterCriteria ("DELEGATED_USER_LASTNAME",  strValue.ToUpper () , "UPPER(DULNAME)",  ComparisonOperators.Like));
                filterCriteria.Add(new FilterCriteria ("DELEGATED_USER_FIRSTNAME", strValue.ToUpper () , "UPPER(DUFNAME)", ComparisonOperators.Like));
            }
            else if (strValue != null) {
                filterCriteria.Add(new FilterCriteria (strField,                   strValue.ToUpper () , "UPPER("+strField+")", ComparisonOperators.Like));
            }
            else {
                // With no search value, a criterion on the chosen field is still added, with a
                // null value, the Like operator and no UPPER expression.
                filterCriteria.Add(new FilterCriteria (strField,                   null, ComparisonOperators.Like));
            }

            // The "ALL" option in the process select matches any delegation whose PROCESS_NAME is
            // not null. Any other non-null value is matched by Like on the process name the
            // header's select posted.
            if ((strProcess != null) && (strProcess == "ALL")) {
                filterCriteria.Add(new FilterCriteria ("PROCESS_NAME",   ComparisonOperators.NotNull));
            }
            else if (strProcess != null) {
                filterCriteria.Add(new FilterCriteria ("PROCESS_NAME",   strProcess, ComparisonOperators.Like));
            }

            if (!string.IsNullOrEmpty(strDateBegin)) {
                // The begin date is converted from the user's local time to UTC before being
                // compared, because delegation dates are stored and shown through the UTC
                // conversions used elsewhere on this page.
                filterCriteria.Add(new FilterCriteria ("DATE_BEGIN", pageController.GetUtcFromLocal(strDateBegin), ComparisonOperators.GreaterThanOrEqual));
            }

            if (!string.IsNullOrEmpty(strDateEnd)) {
                // One day is added to the converted end date so the chosen end day is included. A
                // filter ending on day D at local midnight becomes the UTC instant of D+1 at
                // midnight, and DATE_END must be less than or equal to it.
                filterCriteria.Add(new FilterCriteria ("DATE_END",   pageController.GetUtcFromLocal(strDateEnd).AddDays(1), ComparisonOperators.LessThanOrEqual));
            }

            #endregion
            #region Create buttons and list

            // Opens the document and its head. ShowHeader writes the closing head tag later, which
            // is why the dialog scripts and the deleteSelectedDelegations function written next
            // end up inside the head.
            pageController.BuildHtmlHeader (
                pageController.GetLabel("DelegationPageTitle"),
                false,
                true,
                true,
                "HTML 5",
                true,
                true,
                true,
                "directories.delegations"
                                           );

            // The version is appended as a query string so that a new version changes the script
            // and stylesheet URLs that browsers cache.
            pageController.Write ("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write ("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<script type=\"text/javascript\">");

            // Bulk delete: turns FORM_SELECTION into a save request by setting QUERY to
            // DELEGATION_SAVE and MULTI_DEL_REQUEST to Y, then hands the form to submitFormJQuery
            // with the confirmation text and title. Save reads the ticked SELECTION values as the
            // ids to delete.
            pageController.Write("function deleteSelectedDelegations()" );
            pageController.Write("{"                                   );
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'DELEGATION_SAVE';" );
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';"       );
            // Both labels go through StringsHelper.FormatUnicodeStringToHexa before being placed
            // between single quotes, so that label text is not written raw into the quoted script
            // string.
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("JavaScriptPromptConfirmDeletion")) +	"', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
            pageController.Write("}"                                   );
            pageController.Write("</script>" );

            // Writes the closing head tag, the body, the title and the FORM_FILTER form. LIST mode
            // gives the body an onload that calls formRefresh on FORM_SELECTION.
            ShowHeader(pageController, "LIST", true);
            pageController.RegisterHiddenField ("WFGEN_CSRF_TOKEN", wfgCsrfToken);

            #region Buttons
            // Counts with the same criteria and active argument that GetDelegations later uses. A
            // failure of any kind writes the execution error and returns, but by then the head and
            // the filter form have already been sent, so the error follows them.
            try {
                iCount = delegationsManager.CountDelegations (filterCriteria, (blnActiveHiddenValue ? true : new bool?()));
            }
            catch {
                pageController.WriteErrorMessage (
                    pageController.GetLabel ("ErrorTitleExecution"),
                    pageController.GetLabel ("ErrorDescriptionExecution")
                                                  );
                return;
            }

            // Empty result: renders the New and Refresh buttons, the zero-count label and a header
            // row whose select-all box is disabled. No FORM_SELECTION form and no rows are written
            // in this case.
            if (iCount == 0) {
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // New delegation: sets QUERY to DELEGATION_FORM and ID_DELEGATE to -1 in
                // FORM_FILTER, so ShowForm opens in creation mode while FORM_FILTER still carries
                // the current filter values.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DELEGATION_FORM';document.getElementById('FORM_FILTER').ID_DELEGATE.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel ("DelegationMenuNewDelegation") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DELEGATION_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel ("DelegationMenuRefreshDelegationsList") + "\"/></td>");
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetLabel ("DelegationListHeaderDelegationsFound_0") + "</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                #region Header of List
                pageController.Write("<section>");
                pageController.Write ("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr>");
                pageController.Write ("<th class=\"CellHeaderCheckBox\">");
                pageController.Write ("<span class=\"InvisibleLabel\"></span>");
                pageController.Write ("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\" />");
                pageController.Write ("</div>");
                pageController.Write("</th>");
                // Each call gets the sort key of the column, its label, its width, and the current
                // ORDER and SORTBY, so that the header can mark the active sort. Unlike the full
                // list, the date columns here pass null rather than "Date" as the last argument.
                pageController.ShowListCellHeaderHome("PROCESS_NAME",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderProcess"),
                                                               "220px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                pageController.ShowListCellHeaderHome("PARTICIPANT_NAME",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderParticipant"),
                                                               "190px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                // The sort key for the user column is the FullNameOrderPattern label filled with
                // FIRSTNAME and LASTNAME, so the order of the name parts in the sort follows that
                // label. The delegated user column does the same with DUFNAME and DULNAME.
                pageController.ShowListCellHeaderHome(
                                                              pageController.GetLabel ("FullNameOrderPattern",
                                                                                        new string[] {"FIRSTNAME", "LASTNAME"}),
                                                              pageController.GetLabel("DelegationListBodyCellHeaderUser"),
                                                              "150px",
                                                              strOrder,
                                                              strSortBy,
                                                              null);
                pageController.ShowListCellHeaderHome(
                                                              pageController.GetLabel ("FullNameOrderPattern",
                                                                                        new string[] {"DUFNAME", "DULNAME"}),
                                                              pageController.GetLabel("DelegationListBodyCellHeaderDelegatedUser"),
                                                              "150px",
                                                              strOrder,
                                                              strSortBy,
                                                              null);
                pageController.ShowListCellHeaderHome("DATE_BEGIN",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderFrom"),
                                                               "80px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                pageController.ShowListCellHeaderHome("DATE_END",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderTo"),
                                                               "80px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</section>");
                #endregion
            }
            else {
                // Non-empty result: this menu table stays open while the sort list is built and
                // the rows are fetched, and the Delete button and the counter are only added after
                // GetDelegations returns.
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");

                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DELEGATION_FORM';document.getElementById('FORM_FILTER').ID_DELEGATE.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel ("DelegationMenuNewDelegation") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='DELEGATION_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel ("DelegationMenuRefreshDelegationsList") + "\"/></td>");

                #endregion
                #region Create Sorted Lists and Subsets
                if (!string.IsNullOrEmpty(strSortBy))
                {
                    // Splits SORTBY on commas and gives every column the same ORDER. For example,
                    // "DATE_BEGIN,DATE_END" with ORDER "DESC" adds two entries, both DESC.
                    string[] strSorts = strSortBy.Split(new char[]{','});
                    for (int pos=0; pos<strSorts.Length; pos++)
                    {
                        sortList.Add(strSorts[pos],strOrder);
                    }
                }

                // Fetches only the columns listed, sorted by sortList and filtered with the same
                // criteria and active argument as the count. The result is read below through
                // Tables[0].DefaultView.
                dsItems = delegationsManager.GetDelegations(
                    0,
                    0,
                    new string[] { "ID_DELEGATE",
                                   "DATE_BEGIN",
                                   "DATE_END",
                                   "ID_USER",
                                   "LASTNAME",
                                   "FIRSTNAME",
                                   "ID_USER_DELEGATE",
                                   "DELEGATED_USER_LASTNAME",
                                   "DELEGATED_USER_FIRSTNAME",
                                   "PROCESS_NAME",
                                   "PARTICIPANT_NAME",
                                   "ID_PROCESS",
                                   "PROCESS_VERSION"},
                    sortList,
                    filterCriteria,
                    (blnActiveHiddenValue ? true : new bool?()));

                #endregion
                #region Buttons
                // The Delete button starts disabled; the checkbox onclick handlers call
                // enableDeleteButton, and the button runs deleteSelectedDelegations defined in the
                // head.
                pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" id=\"listDeleteBtn\" disabled=\"disabled\" onclick=\"deleteSelectedDelegations()\" value=\"" + pageController.GetLabel ("DelegationListHeaderDelete") + "\"/></td>");
                // GetCountedLabel is given the count so that it can choose the text for that
                // number, whereas the empty branch uses the fixed "_0" label.
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel ("DelegationListHeaderDelegationsFound", iCount) + "</span></td>");

                pageController.Write("</tr>");
                pageController.Write("</table>");
            }
            #endregion
            if (iCount != 0){
                #region List

                pageController.Write("<section>");
                pageController.Write ("<div id=\"delegationList\" class=\"DynamicListWrapper\">");
                // FORM_SELECTION posts back to the same script. Its hidden fields mirror the
                // current filter, sort, page and active state, so that a bulk delete handled by
                // Save can redirect back to the same view.
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField ("QUERY", "DELEGATION_LIST");
                pageController.RegisterHiddenField ("FILTER_FIELD", strField);
                pageController.RegisterHiddenField ("FILTER_VALUE", (strValue   ?? string.Empty));
                pageController.RegisterHiddenField ("FILTER_PROCESS", (strProcess ?? string.Empty));
                pageController.RegisterHiddenField ("FILTER_DATE_BEGIN", (strDateBegin ?? string.Empty));
                pageController.RegisterHiddenField ("FILTER_DATE_END", (strDateEnd ?? string.Empty));
                pageController.RegisterHiddenField ("ABSOLUTE_PAGE", lngAbsolutePage);
                // Stays empty until deleteSelectedDelegations sets it to Y; Save compares it with
                // "Y" to choose bulk deletion.
                pageController.RegisterHiddenField ("MULTI_DEL_REQUEST", string.Empty);
                pageController.RegisterHiddenField ("FILTER_ACTIVE_HIDDEN", (blnActiveHiddenValue ? "Y" : "N"));
                pageController.RegisterHiddenField ("SORTBY", strSortBy);
                pageController.RegisterHiddenField ("ORDER", strOrder);

                pageController.Write ("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write ("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write ("<thead>");
                pageController.Write("<tr>");
                pageController.Write ("<th class=\"CellHeaderCheckBox\">");
                pageController.Write ("<span class=\"InvisibleLabel\"></span>");
                pageController.Write ("<div>");
                // The select-all box calls selectionAll on FORM_SELECTION. Each row checkbox
                // clears it again when clicked.
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
                pageController.Write ("</div>");
                pageController.Write("</th>");
                pageController.ShowListCellHeaderHome("PROCESS_NAME",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderProcess"),
                                                               "220px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                pageController.ShowListCellHeaderHome("PARTICIPANT_NAME",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderParticipant"),
                                                               "190px",
                                                               strOrder,
                                                               strSortBy,
                                                               null);
                pageController.ShowListCellHeaderHome(
                                                              pageController.GetLabel ("FullNameOrderPattern",
                                                                                        new string[] {"FIRSTNAME", "LASTNAME"}),
                                                              pageController.GetLabel("DelegationListBodyCellHeaderUser"),
                                                              "150px",
                                                              strOrder,
                                                              strSortBy,
                                                              null);
                pageController.ShowListCellHeaderHome(
                                                              pageController.GetLabel ("FullNameOrderPattern",
                                                                                        new string[] {"DUFNAME", "DULNAME"}),
                                                              pageController.GetLabel("DelegationListBodyCellHeaderDelegatedUser"),
                                                              "150px",
                                                              strOrder,
                                                              strSortBy,
                                                              null);
                // The date columns pass "Date" as the last argument, unlike the text columns,
                // which pass null.
                pageController.ShowListCellHeaderHome("DATE_BEGIN",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderFrom"),
                                                               "80px",
                                                               strOrder,
                                                               strSortBy,
                                                               "Date");
                pageController.ShowListCellHeaderHome("DATE_END",
                                                               pageController.GetLabel("DelegationListBodyCellHeaderTo"),
                                                               "80px",
                                                               strOrder,
                                                               strSortBy,
                                                               "Date");
                pageController.Write("</tr>");
                #endregion
                #region List body
                pageController.Write("</thead>");
                pageController.Write ("<tbody>");
                // Rows are walked through DefaultView in the order the manager returned them,
                // which follows sortList.
                System.Collections.IEnumerator delegationsListIterator = dsItems.Tables[0].DefaultView.GetEnumerator();
                while (delegationsListIterator.MoveNext()) {
                    DataRowView drvItem = (DataRowView)delegationsListIterator.Current;

                    // A missing id gives -1, which would then appear as both the checkbox value
                    // and the edit target.
                    int delegationIdentifier      = DataAccess.GetInt32FieldValue (drvItem, "ID_DELEGATE",      -1);
                    string strProcessName         = DataAccess.GetStringFieldValue(drvItem, "PROCESS_NAME", string.Empty);
                    // An empty process name is shown as the "All" label. Otherwise the version is
                    // appended, defaulting to 1, so "Expense" with PROCESS_VERSION 3 shows as
                    // "Expense v3".
                    if (string.IsNullOrEmpty(strProcessName)) {
                        strProcessName = pageController.GetLabel("DelegationFormHeaderFilterAll");
                    } else {
                        strProcessName += " v" + DataAccess.GetInt32FieldValue (drvItem, "PROCESS_VERSION",    1);
                    }
                    string strParticipantName     = DataAccess.GetStringFieldValue(drvItem, "PARTICIPANT_NAME", string.Empty);
                    if (string.IsNullOrEmpty(strParticipantName)) {
                        strParticipantName = pageController.GetLabel("DelegationFormHeaderFilterAll");
                    }
                    // Both full names are built from the FullNamePattern label. The delegated
                    // user's name reads DUFNAME and DULNAME, the same names the sort header uses,
                    // not the DELEGATED_USER_* names requested in the column list.
                    string strFullName            = pageController.GetLabel ("FullNamePattern",
                                                                               new string[] {DataAccess.GetStringFieldValue(drvItem, "FIRSTNAME"),
                                                                                            DataAccess.GetStringFieldValue(drvItem, "LASTNAME")});
                    string strFullNameDelegatedUser = pageController.GetLabel ("FullNamePattern",
                                                                               new string[] {DataAccess.GetStringFieldValue(drvItem, "DUFNAME"),
                                                                                            DataAccess.GetStringFieldValue(drvItem, "DULNAME")});
                    // MinValue and MaxValue serve as defaults for empty dates and are then turned
                    // into empty cells, so an unset begin or end shows blank rather than as an
                    // extreme date.
                    DateTime datBegin             = DataAccess.GetDateTimeFieldValue (drvItem, "DATE_BEGIN", DateTime.MinValue);
                    DateTime datEnd               = DataAccess.GetDateTimeFieldValue (drvItem, "DATE_END",   DateTime.MaxValue);
                    string strBegin               = (datBegin != DateTime.MinValue ? pageController.FormatUtcToLocal (datBegin,
                                                                pageController.DateTimeFormat.ShortDatePattern) : "");
                    string strEnd                 = (datEnd != DateTime.MaxValue ? pageController.FormatUtcToLocal (datEnd,
                                                                pageController.DateTimeFormat.ShortDatePattern)   : "");

                    // Flipped before writing, so rows 0, 1 and 2 get AltRow, Row and AltRow.
                    alt = !alt ;

                    pageController.Write ("<tr class=\"" + (!alt ? "Row" : "AltRow") + "\" id=\"line" + i.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                    pageController.Write ("<td class=\"CellCheckBox\">", false);
                    // The checkbox value is the delegation id, and every row uses the name
                    // SELECTION. Save splits that parameter on commas, so the ticked ids must
                    // arrive as one comma-separated string.
                    pageController.Write ("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + i + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + delegationIdentifier + "\"/>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellText\">", false);
                    // Editing goes through FORM_FILTER and its ID_DELEGATE hidden field, which
                    // ShowHeader writes, not through FORM_SELECTION. The process name is
                    // HTML-encoded both in the tooltip and in the link text.
                    pageController.Write ("<a class=\"Link\" href=\"javascript:{edit('DELEGATION_FORM'," + delegationIdentifier + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_DELEGATE)}\" title=\"" + pageController.GetLabel ("TooltipEdit") + pageController.Server.HtmlEncode (strProcessName) + "\">" + pageController.Server.HtmlEncode (strProcessName) + "</a>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellText\">", false);
                    // Cells show text cut by StringsHelper.Ellipses (70 characters for
                    // participants, 25 for names) and keep the full text, HTML-encoded, in the
                    // title attribute.
                    pageController.Write ("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strParticipantName) + "\">" + pageController.Server.HtmlEncode (StringsHelper.Ellipses    (strParticipantName, 70)) + "</span>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellText\">", false);
                    pageController.Write ("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strFullName) + "\">" + pageController.Server.HtmlEncode (StringsHelper.Ellipses    (strFullName, 25)) + "</span>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellText\">", false);
                    pageController.Write ("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(strFullNameDelegatedUser) + "\">" + pageController.Server.HtmlEncode (StringsHelper.Ellipses(strFullNameDelegatedUser, 25)) + "</span>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellDate\">", false);
                    pageController.Write ("<span class=\"Label\">" + strBegin + "</span>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td class=\"CellDate\">", false);
                    pageController.Write ("<span class=\"Label\">" + strEnd + "</span>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("<td>&nbsp;</td>");
                    pageController.Write ("</tr>");
                    i++ ;
                }
                // The dataset is disposed as soon as the last row is written, because nothing
                // after the loop reads it.
                dsItems.Dispose();
                pageController.Write ("</tbody>");
                pageController.Write ("</table>");
                pageController.Write ("</form>");
                pageController.Write ("</div>");
                pageController.Write ("</section>");
                pageController.Write ("</tr>");
                pageController.Write ("</table>");
                #endregion
            }

            // Target element for the confirmation dialog; the script written after the html tag
            // turns it into a jQuery UI dialog with autoOpen false.
            pageController.Write ("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            pageController.Write ("</body>");
            pageController.Write ("</html>");

            // This block runs after the page markup. It publishes imagesFolderPath and the encoded
            // OK and Cancel labels in LabelsPopup, then creates $WFD_CONFIRM over the div written
            // above without opening it.
            pageController.Write ("<script type=\"text/javascript\">");
            pageController.Write ("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

            pageController.Write ("  var LabelsPopup = new Array();");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");

            pageController.Write ("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");


            pageController.Write ("</script>");
            #endregion

        }

        /// <summary>
        /// Applies one change and then redirects. The order of checks picks the mode:
        /// MULTI_DEL_REQUEST=Y deletes every selected id, otherwise DEL_REQUEST=Y deletes
        /// ID_DELEGATE, and anything else creates or updates. Each failure writes an error page and
        /// returns before the redirect form is written; on success a form that submits itself sends
        /// the filter and sort state back to the list or the form.
        /// </summary>
        public static void Save (PageController pageController)
        {
            #region Secure access to page
            // Same administrator check as the display pages; a rejected call changes nothing and
            // writes only the error.
            if (pageController.CurrentUserIdentity.IsAdministrator == false)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel ("ErrorTitleSecurity"),
                    pageController.GetLabel ("ErrorDescriptionUnauthorizedAccess")
                                                );
                return;
            }
            #endregion

            #region Save parameters
            // -1 means creation: the form posts -1 for a new delegation, and blnCreation below
            // tests for any negative id.
            int    lngId              = pageController.GetInt32HttpParameter    ("ID_DELEGATE",  -1);

            // FILTER_FIELD, FILTER_VALUE, the page and the sort are not used to change data; they
            // are read only to be written back into FORM_REDIR.
            string strField           = pageController.GetHttpParameter         ("FILTER_FIELD", "NAME");
            string strValue           = pageController.GetHttpParameter         ("FILTER_VALUE");
            int    lngAbsolutePage    = pageController.GetInt32HttpParameter    ("ABSOLUTE_PAGE", 1);
            string strSortBy          = pageController.GetHttpParameter         ("SORTBY",          "PROCESS_NAME") ;
            string strOrder           = pageController.GetHttpParameter         ("ORDER",           "ASC") ;

            string strDelRequest      = pageController.GetHttpParameter         ("DEL_REQUEST",       "N") ;
            string strMultiDelRequest = pageController.GetHttpParameter         ("MULTI_DEL_REQUEST", "N") ;
            string strNotifyDelegate  = pageController.GetHttpParameter         ("NOTIFY_DELEGATE",   "N") ;
            string strProcess         = pageController.GetHttpParameter         ("FILTER_PROCESS");
            string strDateBegin       = pageController.GetHttpParameter         ("FILTER_DATE_BEGIN");
            string strDateEnd         = pageController.GetHttpParameter         ("FILTER_DATE_END");

            // Process and participant are nullable, so that "no process" or "no participant" can
            // be stored as DBNull further down.
            int?   lngProcessId       = pageController.GetNullableInt32HttpParameter   ("ID_PROCESS");
            int?   lngParticipantId   = pageController.GetNullableInt32HttpParameter   ("ID_PARTICIPANT");
            int    lngUserId          = pageController.GetInt32HttpParameter            ("ID_USER",          -1);
            int    lngUserDelegateId  = pageController.GetInt32HttpParameter            ("ID_USER_DELEGATE", -1);
            // Dates are read as UTC, the inverse of the FormatUtcToLocal calls used when the form
            // and list display them.
            DateTime? datBegin        = pageController.GetNullableUtcHttpParameter ("DATE_BEGIN");
            DateTime? datEnd          = pageController.GetNullableUtcHttpParameter ("DATE_END");

            // Moves the end date to the last second of its day, so a delegation ending on day D
            // lasts through D 23:59:59 rather than stopping at D 00:00:00.
            if (datEnd != null)
                datEnd = ((DateTime)datEnd).AddHours(23).AddMinutes(59).AddSeconds(59);
            #endregion
            #region Save process for modification

            DelegationsManager delegationsManager = new DelegationsManager (pageController.DatabaseProviderName,
                                                                           pageController.DatabaseConnectionString);
            // Bulk deletion is tested first, so it wins even when DEL_REQUEST is also Y. blnUpdate
            // needs a positive id and no single-delete request; blnCreation needs a negative id.
            bool blnMultiDel         = (strMultiDelRequest == "Y");
            bool blnCreation         = (lngId < 0);
            bool blnDeletion         = (strDelRequest == "Y");
            bool blnUpdate           = ((lngId > 0) && (strDelRequest != "Y"));

            if (blnMultiDel) {
                // SELECTION is split on commas; an empty default gives a single empty entry, which
                // the IsInt32 test then skips.
                System.Collections.IEnumerator listFields = pageController.GetHttpParameter ("SELECTION", "").Split (Convert.ToChar(",")).GetEnumerator ();

                try {
                    while (listFields.MoveNext()) {
                        // Entries that are not integers are skipped without any error.
                        if (ConvertHelper.IsInt32(listFields.Current)) {
                            int id = Convert.ToInt32(listFields.Current);

                            // Each id is checked for existence and then for permission before its
                            // own delete. The first failure writes an error and returns, and
                            // deletions already made for earlier ids in the loop are not undone
                            // here.
                            if (!delegationsManager.IsDelegationExists (id)) {
                                pageController.WriteErrorMessage (
                                    pageController.GetLabel ("ErrorTitleDeletion"),
                                    pageController.GetLabel ("ErrorDescriptionDeleted")
                                                                           );
                                return;
                            }

                            if (delegationsManager.IsDelegationDeletionAllowed (id)) {
                                delegationsManager.DeleteDelegation (id);
                            }
                            else {
                                pageController.WriteErrorMessage (
                                    pageController.GetLabel ("ErrorTitleDeletionNotAllowed"),
                                    pageController.GetLabel ("ErrorDescriptionDeletionNotAllowed")
                                                                       );
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    // Any exception during the loop or in a manager call ends with the deletion
                    // error, which includes the exception.
                    pageController.WriteErrorMessage (
                        pageController.GetLabel ("ErrorTitleErrorDuringDeletion"),
                        pageController.GetLabel ("ErrorDescriptionErrorDuringDeletion"),
                        ex
                                                           );
                    return;
                }
            }
            else if (blnDeletion) {
                #region Request of deletion
                try {
                    // Single delete checks permission before existence, the reverse of the bulk
                    // loop, so a request for an id that is both missing and not deletable gets the
                    // not-allowed message.
                    if (!delegationsManager.IsDelegationDeletionAllowed (lngId)) {
                        pageController.WriteErrorMessage (
                           pageController.GetLabel ("ErrorTitleDeletionNotAllowed"),
                           pageController.GetLabel ("ErrorDescriptionDeletionNotAllowed")
                                                                           );
                        return;
                    }

                    if (!delegationsManager.IsDelegationExists (lngId)) {
                        pageController.WriteErrorMessage (
                                  pageController.GetLabel ("ErrorTitleDeletion"),
                                  pageController.GetLabel ("ErrorDescriptionDeleted")
                                                           );
                        return;
                    }
                    // Delete procedure
                    delegationsManager.DeleteDelegation (lngId);
                }
                catch (Exception ex) {
                    pageController.WriteErrorMessage (
                        pageController.GetLabel ("ErrorTitleUnexpectedError"),
                        pageController.GetLabel ("ErrorDescriptionUnexpectedError"), ex
                                                                       );
                    return;
                }
                #endregion
            }
            else {
                #region Create or update request
                try {
                    // Rejects a create or update when IsDelegationExists, given the id and all the
                    // new field values, returns true; that result is reported as a non-unique
                    // delegation and nothing is written.
                    if (delegationsManager.IsDelegationExists(
                                    lngId,
                                    lngProcessId,
                                    lngParticipantId,
                                    lngUserId,
                                    lngUserDelegateId,
                                    datBegin,
                                    datEnd))  {
                        pageController.WriteErrorMessage (
                            pageController.GetLabel ("ErrorTitleValueStillUsed"),
                            pageController.GetLabel ("ErrorTitleNotUniqueDelegation")
                                                                            );
                        return;
                    }

                    // An update also needs the row to still exist, so that Rows[0] below is not
                    // read from an empty result after a delegation was deleted in the meantime.
                    if (blnUpdate && !delegationsManager.IsDelegationExists (lngId))  {
                        pageController.WriteErrorMessage (
                            pageController.GetLabel ("ErrorTitleExecution"),
                            pageController.GetLabel ("ErrorDescriptionDeleted")
                                                                           );
                        return;
                    }

                    DataSet dsDelegatesList;
                    DataRow drwItem;
                    if (blnCreation) {
                        // For creation, the dataset for id -1 is loaded to get a table with the
                        // delegation columns. A new row is made from it, and its id is taken from
                        // GetNewDelegationIdentifier before any field is set.
                        dsDelegatesList = delegationsManager.GetDelegation (-1);
                        drwItem         = dsDelegatesList.Tables [0].NewRow ();
                        drwItem ["ID_DELEGATE"]        = delegationsManager.GetNewDelegationIdentifier ();
                    }
                    else {
                        dsDelegatesList = delegationsManager.GetDelegation (lngId);
                        // For update, the row to change is the first row returned for lngId; it is
                        // already in the table, so it is edited in place.
                        drwItem         = dsDelegatesList.Tables [0].Rows [0];
                    }

                    // Null process, participant or dates are written as DBNull.Value; a boxed null
                    // would not be accepted as a DataRow value in their place.
                    drwItem 		          ["ID_PROCESS"]                 	= (lngProcessId       == null ? DBNull.Value : (object)lngProcessId);
                    drwItem 		          ["ID_PARTICIPANT"]             	= (lngParticipantId   == null ? DBNull.Value : (object)lngParticipantId);
                    drwItem 		 	        ["ID_USER"]				                = lngUserId;
                    drwItem 		 	        ["ID_USER_DELEGATE"]			        = lngUserDelegateId;
                    drwItem 		          ["DATE_BEGIN"]					          = (datBegin == null ? DBNull.Value : (object)datBegin);
                    drwItem 		          ["DATE_END"]  					          = (datEnd == null ? DBNull.Value : (object)datEnd);

                    if (blnCreation) {
                        // Only a new row needs to be added to the table; the update path edits a
                        // row that is already there. The row has to be in the table before
                        // CreateOrUpdateDelegation receives the dataset.
                        dsDelegatesList.Tables [0].Rows.Add(drwItem);
                    }

                    // Reads the id back from the row, so a creation continues with the newly
                    // assigned id. Both the notification and the ID_DELEGATE sent by the redirect
                    // use this value.
                    lngId = DataAccess.GetInt32FieldValue (drwItem, "ID_DELEGATE", -1);
                    #region La requête de mise à jour
                    delegationsManager.CreateOrUpdateDelegation (dsDelegatesList);
                    #endregion

                    // The delegate is notified only when the form's confirmation set
                    // NOTIFY_DELEGATE to Y and a real id is known. The notification is sent after
                    // the write, so it concerns the saved delegation.
                    if (strNotifyDelegate == "Y" && lngId!=-1)
                    {
                        NotificationsManager notificationsManager = new NotificationsManager(pageController.Settings,
                                                                                             pageController.CurrentUserIdentity,
                                                                                             null);
                        notificationsManager.SendDelegationNotification(lngId);
                    }


                }
                catch (Exception ex) {
                    // Any exception from the duplicate check, the load, the write or the
                    // notification writes the unexpected error and returns, so no redirect
                    // happens.
                    pageController.WriteErrorMessage (
                        pageController.GetLabel ("ErrorTitleUnexpectedError"),
                        pageController.GetLabel ("ErrorDescriptionUnexpectedError"), ex
                        );
                    return;
                }
                #endregion
            }
            #endregion
            #region Redirection
            // After a successful change the response is a small page holding only FORM_REDIR,
            // which posts itself back to the script.
            pageController.BuildHtmlHeader (pageController.GetLabel("DelegationPageTitle"), true);
            pageController.Write ("<body>");

            pageController.Write ("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);

            // Deletions go back to the list. Create and update go to DELEGATION_FORM with the
            // saved id, which reopens the form on the saved delegation.
            pageController.RegisterHiddenField      ("QUERY",                       (blnMultiDel || blnDeletion ? "DELEGATION_LIST" : "DELEGATION_FORM"));
            pageController.RegisterHiddenField      ("FILTER_FIELD",                strField );
            pageController.RegisterHiddenField      ("FILTER_VALUE",                strValue);
            pageController.RegisterHiddenField      ("FILTER_PROCESS",              strProcess);
            pageController.RegisterHiddenField      ("FILTER_DATE_BEGIN",           strDateBegin);
            pageController.RegisterHiddenField      ("FILTER_DATE_END",             strDateEnd);
            pageController.RegisterHiddenField      ("ID_DELEGATE",                 lngId);
            pageController.RegisterHiddenField      ("SORTBY",                      strSortBy);
            pageController.RegisterHiddenField      ("ORDER",                       strOrder);
            pageController.RegisterHiddenField      ("ABSOLUTE_PAGE",               lngAbsolutePage);
            // The active flag is copied straight from the request rather than from a local, so the
            // list keeps the state it had before the save.
            pageController.RegisterHiddenField      ("FILTER_ACTIVE_HIDDEN",        pageController.GetHttpParameter ("FILTER_ACTIVE_HIDDEN"));

            pageController.Write ("</form>");

            pageController.Write ("<script type=\"text/javascript\">");
            // Submits once the document is ready, using jQuery's ready handler, so that FORM_REDIR
            // exists when the script runs.
            pageController.Write ("  jQuery(function() {");
            pageController.Write ("    document.getElementById('FORM_REDIR').submit();");
            pageController.Write ("  });");
            pageController.Write ("</script>");

            pageController.Write ("</body>");
            pageController.Write ("</html>");
            #endregion
        }

        /// <summary>
        /// Writes the closing head tag, the body tag, the title table and the FORM_FILTER form
        /// shared by the list and the form pages. pageMode picks the title, any back link and the
        /// body onload; showFilterFields only hides the filter table, so FORM_FILTER and its hidden
        /// fields are always present. Filter values are read again from the request here rather
        /// than passed in.
        /// </summary>
        private static void ShowHeader (PageController pageController, string pageMode, bool showFilterFields)
        {
            #region Variables
            string strTitle                     = null;
            string strField                     = pageController.GetHttpParameter ("FILTER_FIELD");
            string strValue                     = pageController.GetHttpParameter ("FILTER_VALUE", true);
            string strProcess                   = pageController.GetHttpParameter ("FILTER_PROCESS");
            string strDateBegin                 = pageController.GetHttpParameter ("FILTER_DATE_BEGIN", true);
            string strDateEnd                   = pageController.GetHttpParameter ("FILTER_DATE_END",   true);
            // The active flag is kept as the raw "Y" or "N" string because it is echoed into the
            // hidden field and also turned into its opposite in the checkbox handler.
            string strFilterActiveHiddenOldValue= pageController.GetHttpParameter ("FILTER_ACTIVE_HIDDEN", "Y");
            string strSortBy                    = pageController.GetHttpParameter ("SORTBY",              "PROCESS_NAME") ;
            string strOrder                     = pageController.GetHttpParameter ("ORDER",               "ASC") ;
            int    lngAbsolutePage              = pageController.GetInt32HttpParameter ("ABSOLUTE_PAGE", 1);
            #endregion
            #region Header
            pageController.Write ("<script type=\"text/javascript\">");
            pageController.Write ("</script>");

            // Closes the head that BuildHtmlHeader opened, so callers must write their head
            // scripts before calling this method.
            pageController.Write ("</head>");

            // Only requests whose QUERY is DELEGATION_LIST get the BodyDynamicListPages id. LIST
            // mode calls formRefresh on FORM_SELECTION at load; any other mode focuses ID_PROCESS
            // in FORM_SAVE instead.
            if(pageController.Request["QUERY"] == "DELEGATION_LIST"){
              pageController.Write ("<body id=\"BodyDynamicListPages\" class=\"AdminPage\"" + (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').ID_PROCESS.focus();}\"") + ">");
            }
            else{
              pageController.Write ("<body class=\"AdminPage\"" + (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').ID_PROCESS.focus();}\"") + ">");
            }

            pageController.Write ("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">"                                                );

            // LIST shows only a title. EDIT and NEW also add a link that submits FORM_FILTER,
            // whose QUERY is DELEGATION_LIST, which leads back to the list with the current
            // filters. An unknown mode leaves strTitle null.
            switch (pageMode) {
                case "LIST":
                    strTitle = pageController.GetLabel ("DelegationHeaderTitleDelegationsList");
                    break;
                case "EDIT":
                    pageController.Write ("<tr class=\"Row\">");
                    pageController.Write ("<td class=\"Locator\">", false);
                    pageController.Write ("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel ("DelegationHeaderExtraTitle") + "</a>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("</tr>");

                    strTitle = pageController.GetLabel ("DelegationHeaderTitleDelegationForm");
                    break;
                case "NEW":
                    pageController.Write ("<tr class=\"Row\">");
                    pageController.Write ("<td class=\"Locator\">", false);
                    pageController.Write ("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel ("DelegationHeaderExtraTitle") + "</a>", false);
                    pageController.Write ("</td>");
                    pageController.Write ("</tr>");

                    strTitle = pageController.GetLabel ("DelegationHeaderTitleNewDelegation");
                    break;
            }
            pageController.Write ("<tr class=\"RowTitle\">");
            pageController.Write ("<td class=\"Title\"><span class=\"Label\">" + strTitle  + "</span></td>");
            pageController.Write ("</tr>");
            pageController.Write ("</table>");


            #endregion
            #region Filters
            // FORM_FILTER is the form that the list's New button, the list's edit links and the
            // EDIT and NEW back links all submit; each of them sets QUERY and ID_DELEGATE on it
            // first.
            pageController.Write ("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);

            // When showFilterFields is false, only the table is hidden with display:none, so the
            // form and its hidden fields stay in the page for the back link.
            pageController.Write ("<table style=\"" + (showFilterFields ? "" : "display:none;") + "\" class=\"Filter\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.RegisterHiddenField            ("QUERY",      "DELEGATION_LIST");
            pageController.RegisterHiddenField            ("SHOWLIST",   string.Empty);
            pageController.RegisterHiddenField            ("SORTBY",             strSortBy);
            pageController.RegisterHiddenField            ("ORDER",              strOrder);
            // Left empty here; it is filled by script to -1 for a new delegation or to a row's id
            // for editing before the form is submitted.
            pageController.RegisterHiddenField            ("ID_DELEGATE",        string.Empty);
            pageController.RegisterHiddenField            ("ABSOLUTE_PAGE",      lngAbsolutePage);

            #region Filter first line
            pageController.Write ("<tr>");

            pageController.Write ("<td class=\"FormValue\" width=\"100%\">", false);
            pageController.Write ("<span class=\"Label\">" + pageController.GetLabel ("DelegationFormHeaderFilterProcess") + "</span>", false);
            // Changing the process submits FORM_FILTER only when every '.inputDate' field passes
            // validation, so an invalid date blocks the reload.
            pageController.Write ("<select class=\"SelectSizable\" name=\"FILTER_PROCESS\" onChange=\" if ($('.inputDate').valid()){ document.getElementById('FORM_FILTER').submit();}\" />", false);
            // The empty option is "Select" and ALL is "All". On the list, an empty value still
            // passes the non-null test and is used with Like, while ALL becomes a not-null test.
            pageController.Write ("<option value=\"\"" + (strProcess == ""        ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterSelect") + "</option>", false);
            pageController.Write ("<option value=\"ALL\"" + (strProcess == "ALL"      ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterAll") + "</option>", false);
            // Process names serve as both the option value and its text, because the list filters
            // PROCESS_NAME with Like.
            DataSet dsProcesses = new DelegationsManager (pageController.DatabaseProviderName,
                                                       pageController.DatabaseConnectionString).GetProcessesName ();

            pageController.BuildSelectOptions (dsProcesses.Tables [0], "NAME", "NAME", strProcess) ;
            dsProcesses.Dispose();
            pageController.Write ("</select>", false);
            pageController.Write ("<span class=\"Label\">" + pageController.GetLabel ("DelegationFormHeaderFilterActiveDelegations") + "</span>", false);
            // The checkbox reflects the old value, and its onclick writes the opposite into
            // FILTER_ACTIVE_HIDDEN before submitting. For example, with "Y" the box is checked and
            // a click posts "N". The FILTER_ACTIVE checkbox value is not read by the methods shown
            // here.
            pageController.Write ("<input type='checkbox' name='FILTER_ACTIVE' value='Y' " + (strFilterActiveHiddenOldValue == "Y" ? "checked" : "") + " onclick=\"document.getElementById('FORM_FILTER').FILTER_ACTIVE_HIDDEN.value='" + (strFilterActiveHiddenOldValue == "Y" ? "N" : "Y") + "';if ($('.inputDate').valid()){document.getElementById('FORM_FILTER').submit();}\" />", false);

            pageController.RegisterHiddenField ("FILTER_ACTIVE_HIDDEN", strFilterActiveHiddenOldValue);

            pageController.Write ("</td>");

            pageController.Write ("</tr>");
            #endregion
            #region Empty filter line
            pageController.Write("<tr class=\"ExtraLine\" style=\"height:4px;\">");
            pageController.Write("<td></td>");
            pageController.Write("</tr>");
            #endregion
            #region Filter second line
            pageController.Write ("<tr class=\"Row\">");

            pageController.Write ("<td class=\"FormValue\" width=\"100%\">", false);
            pageController.Write ("<span class=\"Label\">" + pageController.GetLabel ("DelegationFormHeaderFilterSearchOn") + "</span>", false);
            // The three option values are exactly the ones ShowList accepts for FILTER_FIELD; any
            // other value would be reset to PARTICIPANT_NAME there.
            pageController.Write ("<select class=\"Select\" name=\"FILTER_FIELD\" />", false);
            pageController.Write ("<option value=\"PARTICIPANT_NAME\"" + (strField == "PARTICIPANT_NAME"         ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterParticipant")     + "</option>", false);
            pageController.Write ("<option value=\"USER_NAME\"" + (strField == "USER_NAME"                 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterUser")     + "</option>", false);
            pageController.Write ("<option value=\"DELEGATED_USER_NAME\""     + (strField == "DELEGATED_USER_NAME" ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterDelegatedUser") + "</option>", false);
            pageController.Write ("</select>", false);
            // The search value and both dates are HTML-encoded when written back into their
            // inputs.
            pageController.Write ("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode (strValue) + "\" />", false);
            pageController.Write ("<span class=\"Label\">" + pageController.GetLabel ("DelegationFormHeaderFilterFrom") + "</span>", false);
            // The inputDate class marks these fields for the '.inputDate' validation used by the
            // select and checkbox handlers; maxlength limits what can be typed to 13 characters.
            pageController.Write ("<input type=\"text\" class=\"InputText inputDate\" name=\"FILTER_DATE_BEGIN\" value=\"" + pageController.Server.HtmlEncode (strDateBegin) + "\" style=\"width:80px;\" maxlength=\"13\" />", false);
            pageController.Write ("<span class=\"Label\">" + pageController.GetLabel ("DelegationFormHeaderFilterTo") + "</span>", false);
            pageController.Write ("<input type=\"text\" class=\"InputText inputDate\" name=\"FILTER_DATE_END\" value=\"" + pageController.Server.HtmlEncode (strDateEnd) + "\" style=\"width:80px;\" maxlength=\"13\" />", false);
            // The OK button is a normal submit and first sets SHOWLIST to Y; none of the methods
            // shown here read SHOWLIST.
            pageController.Write ("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel ("DelegationFormHeaderFilterOkButton") + "\" onclick=\"document.getElementById('FORM_FILTER').SHOWLIST.value='Y'\" />", false);

            pageController.Write ("</td>");

            pageController.Write ("</tr>");
            #endregion
            #region Empty filter line
            pageController.Write("<tr class=\"ExtraLine\">");
            pageController.Write("<td></td>");
            pageController.Write("</tr>");
            #endregion

            pageController.Write ("</table>");
            pageController.Write ("</form>");
            #endregion
        }

        /// <summary>
        /// Renders the edit or creation form for one delegation. It writes the validation and
        /// helper scripts into the head, calls ShowHeader, loads the delegation when ID_DELEGATE is
        /// not -1, then writes two hidden forms that feed the UserSelect dialog and FORM_SAVE,
        /// which posts DELEGATION_SAVE. The user pickers write their choice back into FORM_SAVE
        /// through $WFD_SHOW_FORM_DELEGATE_DOC, which is set to this window at the end.
        /// </summary>
        public static void ShowForm (PageController pageController)
        {
            // -1 means "none" for both ids: a -1 process selects the "All" option and disables the
            // participant select.
            int processIdentifier        = -1 ;
            int participantIdentifier    = -1 ;
            // Filled from NB_UTILIZATION and DELEGATED_NB_UTILIZATION when editing; a value above
            // 1 adds the USERNAME column in parentheses to the shown name.
            int iNbuser                  = 0 ;
            int iNbDuser                 = 0 ;
            // labelAdUserTimezone and strTimezone hold the USERNAME values read from
            // DELEGATED_USER_USERNAME and USERNAME.
            string labelAdUserTimezone           = null ;
            string strTimezone                   = null ;
            string strname                       = null ;
            string labelAdUserName               = null ;
            string strBegin                      = null ;
            string strEnd                        = null ;
            int iUserId                  = -1 ;
            int iUserDelegateId          = -1 ;

            // Prevent CSRF Attacks
            string wfgCsrfToken = pageController.GetDalviVioCsrfToken(true);

            #region Secure access to page
            // Only administrators see the form; anyone else gets the security error before any
            // header is written.
            if (pageController.CurrentUserIdentity.IsAdministrator == false)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel ("ErrorTitleSecurity"),
                    pageController.GetLabel ("ErrorDescriptionUnauthorizedAccess")
                                                );
                return;
            }
            #endregion

            #region Form parameters
            // -1, the value the list's New button sets, selects creation mode; any other id is
            // loaded as an existing delegation.
            int delegationIdentifier      = pageController.GetInt32HttpParameter    ("ID_DELEGATE",    -1);
            string strField          = pageController.GetHttpParameter         ("FILTER_FIELD",   "PARTICIPANT_NAME");
            string strValue          = pageController.GetHttpParameter         ("FILTER_VALUE",    true);
            string strSortBy         = pageController.GetHttpParameter         ("SORTBY",         "PROCESS_NAME");
            string strOrder          = pageController.GetHttpParameter         ("ORDER",          "ASC");
            int lngAbsolutePage      = pageController.GetInt32HttpParameter    ("ABSOLUTE_PAGE",  1);
            bool blnFilterActiveHiddenOldValue = (pageController.GetHttpParameter    ("FILTER_ACTIVE_HIDDEN", "Y") == "Y");
            #endregion
            #region Init variables
            DelegationsManager delegationsManager  = new DelegationsManager (pageController.DatabaseProviderName,
                                                                  pageController.DatabaseConnectionString);

            // Edition depends only on the id not being -1, so any other value, including 0, is
            // treated as an existing delegation.
            bool     blnEdition          = (delegationIdentifier != -1);
            #endregion
            #region Create page header
            // Opens the head; the scripts below must be written before ShowHeader closes it.
            pageController.BuildHtmlHeader(
                            pageController.GetLabel("DelegationPageTitle"),
                            false,
                            true,
                            true,
                            "HTML 5",
                            true,
                            true,
                            true,
                            "directories.delegations");
            #endregion
            #region Create popup (jquery)
            pageController.Write ("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write ("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            //validation Form
            pageController.Write ("<script type=\"text/javascript\">");
            // Page-level flag set by the onChange handlers of the process, participant and date
            // fields and by fieldsHasChanged, which the user dialog calls. It decides whether
            // saving asks about notifying the delegate.
            pageController.Write ("var blnFieldsChange = false;");

            // Runs from FORM_SAVE's onsubmit after jQuery validation. It rejects a chosen process
            // without a participant, a missing user or delegated user, and the same user on both
            // sides. Returning false stops the native submit.
            pageController.Write ("function verifDelegation()");
            pageController.Write ("{");
            pageController.Write("    if(document.getElementById('FORM_SAVE').ID_PROCESS.value!='' && document.getElementById('FORM_SAVE').ID_PARTICIPANT.value=='')");
            pageController.Write("    {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationFormAlertNullParticipant")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"  ");
            pageController.Write("      );");
            pageController.Write("        document.getElementById('FORM_SAVE').ID_PROCESS.focus();");
            pageController.Write("        return false;");
            pageController.Write("    }");
            // A missing user shows the alert and then, through the callback, opens the user picker
            // right away. The delegated user check below does the same with user_delegate_select.
            pageController.Write("  if(document.getElementById('FORM_SAVE').ID_USER.value=='')");
            pageController.Write("  {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationFormAlertNullUser")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
            pageController.Write("          function() { ");
            pageController.Write("              user_select();");
            pageController.Write("              return false;");
            pageController.Write("          }");
            pageController.Write("      );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  if(document.getElementById('FORM_SAVE').ID_USER_DELEGATE.value=='')");
            pageController.Write("  {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationFormAlertNullDelegatedUser")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
            pageController.Write("          function() { ");
            pageController.Write("              user_delegate_select();");
            pageController.Write("              return false;");
            pageController.Write("          }");
            pageController.Write("      );");
            pageController.Write("      return false;");
            pageController.Write("  }");
            // The ids are compared as strings from the two hidden inputs, so choosing the same
            // person for both roles is refused.
            pageController.Write("    if(document.getElementById('FORM_SAVE').ID_USER_DELEGATE.value==document.getElementById('FORM_SAVE').ID_USER.value)");
            pageController.Write("    {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationFormAlertlDelegatedUserSame")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"  ");
            pageController.Write("      );");
            pageController.Write("        return false;");
            pageController.Write("    }");
            // When fields changed, the Yes/No dialog sets NOTIFY_DELEGATE and submits the form
            // itself, and the function returns false so that the original submit is cancelled.
            // When nothing changed, the function ends without a return value, which does not
            // cancel, so the form posts with NOTIFY_DELEGATE still N.
            pageController.Write("  if(blnFieldsChange) {");
            pageController.Write("    confirmNoYes( ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationFormConfirmNotification")) + "\" , ");
            pageController.Write("        \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirm")) + "\" ,");
            pageController.Write("        function(){ ");
            pageController.Write("            document.getElementById('FORM_SAVE').NOTIFY_DELEGATE.value=\"Y\";");
            pageController.Write("            document.getElementById('FORM_SAVE').submit(); ");
            pageController.Write("        },");
            pageController.Write("        function(){ ");
            pageController.Write("            document.getElementById('FORM_SAVE').NOTIFY_DELEGATE.value=\"N\";");
            pageController.Write("            document.getElementById('FORM_SAVE').submit(); ");
            pageController.Write("        }");
            pageController.Write("  \t);");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("}");
            // Every participant across all processes is written into the client array
            // arrParticipant as [process id, participant id, name], so that the participant select
            // can be refilled on the client when the process changes, without a round trip.
            DataSet dsParticipants = delegationsManager.GetParticipants ();
            System.Collections.IEnumerator enuParticipants = dsParticipants.Tables [0].DefaultView.GetEnumerator();
            pageController.Write ("var arrParticipant =  new Array(" + dsParticipants.Tables [0].Rows.Count.ToString() + ");");
            pageController.Write("var index = 0;");
            while (enuParticipants.MoveNext()) {
                DataRowView drvItem      = (DataRowView)enuParticipants.Current;
                string strLabel          = DataAccess.GetStringFieldValue (drvItem, "NAME");
                int processId            = DataAccess.GetInt32FieldValue  (drvItem, "ID_PROCESS", -1);
                int participantId        = DataAccess.GetInt32FieldValue  (drvItem, "ID_PARTICIPANT", -1);
                pageController.Write ("arrParticipant[index] = new Array(2);");
                pageController.Write ("arrParticipant[index][0] = \"" + processId.ToString() + "\";");
                pageController.Write ("arrParticipant[index][1] = \"" + participantId.ToString() + "\";");
                pageController.Write ("arrParticipant[index][2] = \"" + strLabel + "\";");
                pageController.Write ("index++;");
            }
            dsParticipants.Dispose();
            // Refills the participant select for the chosen process: it removes every option, adds
            // "Select", adds the array entries whose process id matches, selects the first option,
            // clears the user and disables the select when no process is chosen.
            pageController.Write("function loadParticipantList(lngIdProcess)");
            pageController.Write("{");
            pageController.Write("    var l = document.getElementById('FORM_SAVE').ID_PARTICIPANT.options.length;");
            pageController.Write("    for (var i=0; i<l; i++) {");
            // Removing option 0 once per original option empties the list, because the remaining
            // options shift down each time.
            pageController.Write("        document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[0]=null;");
            pageController.Write("    }");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[0]=new Option(\"" + pageController.GetLabel("DelegationFormHeaderFilterSelect") + "\",\"\",false,false);");
            pageController.Write("    for (var index=0; index<arrParticipant.length; index++) {");
            pageController.Write("        if (arrParticipant[index][0]==lngIdProcess) {");
            pageController.Write("            document.getElementById('FORM_SAVE').ID_PARTICIPANT.options[document.getElementById('FORM_SAVE').ID_PARTICIPANT.options.length]=new Option(arrParticipant[index][2],arrParticipant[index][1],false,false);");
            pageController.Write("        }");
            pageController.Write("    }");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_PARTICIPANT.selectedIndex=0;");
            // The user is cleared because the user picker is filtered by the participant, so a
            // user chosen for the old participant may no longer belong.
            pageController.Write("    clearUser();");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_PARTICIPANT.disabled=(lngIdProcess=='')");
            pageController.Write("}");
            // Opens the UserList dialog and submits USER_SELECT_FORM into it, since that form
            // targets the name UserList. The current participant is copied first, so the dialog
            // lists only users associated with it; with no participant an empty value is sent.
            pageController.Write ("function user_select()");
            pageController.Write ("{");
            pageController.Write("    openDialog(null, 'UserList',330,370 , $WFD_DELEGATION_LVL2);");
            pageController.Write("    document.getElementById('USER_SELECT_FORM').ID_PARTICIPANT.value=(document.getElementById('FORM_SAVE').ID_PARTICIPANT.value!='')?document.getElementById('FORM_SAVE').ID_PARTICIPANT.value:'';");
            pageController.Write("    document.getElementById('USER_SELECT_FORM').submit();");
            pageController.Write("    $WFD_DELEGATION_LVL2.dialog({minWidth: 330, minHeight: 400});");
            pageController.Write ("}");
            // The delegated user picker sends no participant, and its form posts ACTIVE=Y, so it
            // lists active users regardless of the process or participant.
            pageController.Write ("function user_delegate_select()");
            pageController.Write ("{");
            pageController.Write("    openDialog(null, 'UserList',330,370 , $WFD_DELEGATION_LVL2);");
            pageController.Write("    document.getElementById('USER_DELEGATE_SELECT_FORM').submit();");
            pageController.Write("    $WFD_DELEGATION_LVL2.dialog({minWidth: 330, minHeight: 400});");
            pageController.Write ("}");
            // Empties the ID_USER hidden input and restores the placeholder label in SPAN_USER,
            // which makes verifDelegation demand a new user choice.
            pageController.Write ("function clearUser()");
            pageController.Write ("{");
            pageController.Write("    document.getElementById('FORM_SAVE').ID_USER.value='';");
            pageController.Write("    document.getElementById('SPAN_USER').innerHTML=\"" + pageController.GetLabel("DelegationFormBodyAddParametersField") + "\";");
            pageController.Write("}");
            // Called by the user dialog after a choice so that a new user or delegated user also
            // triggers the notification question on save.
            pageController.Write("function fieldsHasChanged(bTrue)");
            pageController.Write("{");
            pageController.Write("    blnFieldsChange=bTrue;");
            pageController.Write("}");
            // Delete sets DEL_REQUEST=Y and calls form.submit(), which does not fire the onsubmit
            // handler, so verifDelegation and validation are skipped for a deletion. Cancelling
            // the dialog does nothing.
            pageController.Write("function removeDelegation() {");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ ");
            pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            pageController.Write("          document.getElementById('FORM_SAVE').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ } ");
            pageController.Write("\t);");
            pageController.Write("}");
            pageController.Write ("</script>");
            #endregion
            #region Create page body
            // This function build the header of the page
            ShowHeader(pageController, (blnEdition ? "EDIT" : "NEW"), false);

            pageController.RegisterHiddenField ("WFGEN_CSRF_TOKEN", wfgCsrfToken);
            #region Load delegation availibility
            // Edition loads only the listed columns. A failure writes the unexpected error and
            // returns, after the head, the header and the token have already been written.
            if (blnEdition) {
                DataSet dsItems;
                DataRow drwItem;
                try {
                    dsItems  = delegationsManager.GetDelegation (delegationIdentifier,
                                new string []{  "ID_PROCESS",
                                        "ID_PARTICIPANT",
                                        "ID_USER",
                                        "LASTNAME",
                                        "FIRSTNAME",
                                        "USERNAME",
                                        "ID_USER_DELEGATE",
                                        "DELEGATED_USER_LASTNAME",
                                        "DELEGATED_USER_FIRSTNAME",
                                        "DELEGATED_USER_USERNAME",
                                        "DATE_BEGIN",
                                        "DATE_END",
                                        "NB_UTILIZATION",
                                        "DELEGATED_NB_UTILIZATION"});
                }
                catch (Exception ex) {
                    pageController.WriteErrorMessage (
                        pageController.GetLabel ("ErrorTitleUnexpectedError"),
                        pageController.GetLabel ("ErrorDescriptionUnexpectedError"), ex
                                                               );
                    return;
                }

                // The first row is read without a row count check, so the id must match an
                // existing delegation.
                drwItem          = dsItems.Tables [0].Rows [0];
                processIdentifier    = DataAccess.GetInt32FieldValue (drwItem, "ID_PROCESS", -1);
                iNbuser          = DataAccess.GetInt32FieldValue (drwItem, "NB_UTILIZATION", -1);
                iNbDuser         = DataAccess.GetInt32FieldValue (drwItem, "DELEGATED_NB_UTILIZATION", -1);
                participantIdentifier    = DataAccess.GetInt32FieldValue (drwItem, "ID_PARTICIPANT", -1);
                // The user's display name comes from FullNamePattern with FIRSTNAME and LASTNAME;
                // the delegated user's name below uses the DELEGATED_USER_* columns.
                strname = pageController.GetLabel ("FullNamePattern",
                                                               new string[] {DataAccess.GetStringFieldValue(drwItem, "FIRSTNAME"),
                                                                            DataAccess.GetStringFieldValue(drwItem, "LASTNAME")}
                                                                                                                            );
                strTimezone = DataAccess.GetStringFieldValue(drwItem, "USERNAME");

                labelAdUserName =
                    pageController.GetLabel ("FullNamePattern",
                                                   new string[] {DataAccess.GetStringFieldValue(drwItem, "DELEGATED_USER_FIRSTNAME"),
                                                                DataAccess.GetStringFieldValue(drwItem, "DELEGATED_USER_LASTNAME")}
                                             );
                labelAdUserTimezone = DataAccess.GetStringFieldValue(drwItem, "DELEGATED_USER_USERNAME");
                // As in the list, MinValue and MaxValue stand for missing dates and leave strBegin
                // or strEnd null, so the date inputs show empty for them.
                DateTime datBegin           = DataAccess.GetDateTimeFieldValue (drwItem, "DATE_BEGIN", DateTime.MinValue);
                if (datBegin != DateTime.MinValue) {
                    strBegin            = pageController.FormatUtcToLocal (datBegin,pageController.DateTimeFormat
                                                                                       .ShortDatePattern);
                }
                DateTime datEnd             = DataAccess.GetDateTimeFieldValue (drwItem, "DATE_END", DateTime.MaxValue);
                if (datEnd != DateTime.MaxValue) {
                    strEnd              = pageController.FormatUtcToLocal (datEnd, pageController.DateTimeFormat
                                                                                       .ShortDatePattern);
                }

                // These ids go into the hidden ID_USER and ID_USER_DELEGATE inputs, so an
                // unchanged form posts the stored users back.
                iUserId         = DataAccess.GetInt32FieldValue (drwItem, "ID_USER", -1);
                iUserDelegateId = DataAccess.GetInt32FieldValue (drwItem, "ID_USER_DELEGATE", -1);

                dsItems.Dispose();
            }
            else {
                // Creation keeps the id at -1, which FORM_SAVE posts so that Save treats the
                // request as a creation.
                delegationIdentifier = -1 ;
            }
            #endregion
            #region User request
            // Hidden form posted into the UserList dialog to choose the user. CTRL_NAME,
            // INPUT_NAME and FORM_NAME tell UserSelect which span and which FORM_SAVE input to
            // fill, and ARCHIVE=N makes it exclude archived users.
            pageController.Write ("<form style=\"margin:0px\" method=\"POST\" id=\"USER_SELECT_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"UserList\">", false);

            pageController.RegisterHiddenField ("QUERY",                        "DELEGATION_USER_LIST");
            pageController.RegisterHiddenField ("CTRL_NAME",                    "SPAN_USER");
            pageController.RegisterHiddenField ("INPUT_NAME",                   "ID_USER");
            pageController.RegisterHiddenField ("FORM_NAME",                    "FORM_SAVE");
            // Left empty; user_select copies the current participant into it just before
            // submitting.
            pageController.RegisterHiddenField ("ID_PARTICIPANT",               string.Empty);
            pageController.RegisterHiddenField ("HEADER_TITLE",                 pageController.GetLabel("DelegationUserSelectHeaderExtraTitle"));
            pageController.RegisterHiddenField ("ARCHIVE",                      "N");

            pageController.Write ("</form>");

            // Second picker form for the delegated user. It fills SPAN_USER_DELEGATE and
            // ID_USER_DELEGATE, and ACTIVE=Y limits the list to active users.
            pageController.Write ("<form style=\"margin:0px\" method=\"POST\" id=\"USER_DELEGATE_SELECT_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"UserList\">", false);

            pageController.RegisterHiddenField ("QUERY",                        "DELEGATION_USER_LIST");
            pageController.RegisterHiddenField ("CTRL_NAME",                    "SPAN_USER_DELEGATE");
            pageController.RegisterHiddenField ("INPUT_NAME",                   "ID_USER_DELEGATE");
            pageController.RegisterHiddenField ("FORM_NAME",                    "FORM_SAVE");
            pageController.RegisterHiddenField ("HEADER_TITLE",                 pageController.GetLabel("DelegationUserSelectDelegatedHeaderExtraTitle"));
            pageController.RegisterHiddenField ("ACTIVE",                      "Y");

            pageController.Write ("</form>");
            #endregion

            pageController.Write ("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write ("<tr class=\"Row\">");
            if (blnEdition) {
                // Only edition shows the information line built with the delegation id; creation
                // writes an empty cell.
                pageController.Write ("<td class=\"Information\">" + pageController.GetLabel ("DelegationFormHeaderDelegationInformation", delegationIdentifier) + "</td>");
            } else {
                pageController.Write ("<td class=\"Information\">&nbsp;</td>");
            }
            pageController.Write ("</tr>");
            pageController.Write ("</table>");
            #region Form
            // FORM_SAVE submits only when jQuery validation passes and verifDelegation does not
            // return false; it posts to the same script with QUERY set to DELEGATION_SAVE.
            pageController.Write ("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=" + pageController.ScriptPath + " onsubmit=\"return $(this).valid() && verifDelegation();\">", false);

            // ID_DELEGATE carries -1 for creation. DEL_REQUEST stays empty until removeDelegation
            // sets it, and NOTIFY_DELEGATE starts at N until the confirmation dialog changes it.
            pageController.RegisterHiddenField    ("QUERY",               "DELEGATION_SAVE");
            pageController.RegisterHiddenField    ("ID_DELEGATE",          delegationIdentifier);
            pageController.RegisterHiddenField    ("DEL_REQUEST",         string.Empty);
            pageController.RegisterHiddenField    ("ABSOLUTE_PAGE",       lngAbsolutePage);
            pageController.RegisterHiddenField    ("NOTIFY_DELEGATE",     "N");

            // The list's filter, sort and active state are carried through so that Save can put
            // them into its redirect.
            pageController.RegisterHiddenField  ("FILTER_VALUE",         strValue ?? string.Empty);
            pageController.RegisterHiddenField  ("FILTER_FIELD",         strField ?? string.Empty);
            pageController.RegisterHiddenField  ("FILTER_PROCESS",       pageController.GetHttpParameter ("FILTER_PROCESS"));
            pageController.RegisterHiddenField  ("SORTBY",                      strSortBy);
            pageController.RegisterHiddenField  ("ORDER",                       strOrder);
            pageController.RegisterHiddenField    ("FILTER_ACTIVE_HIDDEN",        (blnFilterActiveHiddenOldValue ? "Y" : "N"));


            pageController.Write ("<div id=\"FormBodyWrapper\">");
            pageController.Write ("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
            #region Process menu
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyProcessField") + "</span></td>");
            pageController.Write ("<td class=\"FieldValue\">", false);
            // Changing the process marks the form as changed and rebuilds the participant list on
            // the client.
            pageController.Write ("<select class=\"Select\" name=\"ID_PROCESS\" onChange=\"blnFieldsChange=true;loadParticipantList(this.value)\">", false);
            pageController.Write ("<option value=\"\"" + (processIdentifier == -1 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterAll") + "</option>", false);
            DataSet dsList = delegationsManager.GetProcesses ();

            // Process options use ID_PROCESS as the value and "{0} v{1}" filled with NAME and
            // VERSION as the text, for example "Expense v3". The option equal to processIdentifier
            // is preselected.
            pageController.BuildSelectOptions (dsList.Tables [0], "ID_PROCESS",
                                                new string[]{ "NAME", "VERSION"},
                                                "{0} v{1}",
                                                processIdentifier) ;
            dsList.Dispose();
            pageController.Write ("</select></td>");
            pageController.Write ("</tr>");
            #endregion
            #region Participant menu
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyParticipantField") + "</span></td>");
            pageController.Write ("<td class=\"FieldValue\">", false);
            // The participant select starts disabled when no process is set. Its options are
            // loaded from the server only for the delegation's process, and later changes go
            // through loadParticipantList.
            pageController.Write ("<select class=\"Select\" name=\"ID_PARTICIPANT\" onChange=\"blnFieldsChange=true;clearUser()\" " + (processIdentifier == -1 ? "disabled" : "") + ">", false);
            pageController.Write ("<option value=\"\"" + (participantIdentifier == -1 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel ("DelegationFormHeaderFilterSelect") + "</option>", false);
            if (processIdentifier != -1 ) {
                dsList = delegationsManager.GetParticipants (processIdentifier);

                pageController.BuildSelectOptions (dsList.Tables [0], "ID_PARTICIPANT", "NAME", participantIdentifier);
                dsList.Dispose();
            }
            pageController.Write ("</select></td>");
            pageController.Write ("</tr>");
            #endregion
            #region User selection
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyUserField") + "</span></td>");
            // When editing, the span shows the user's name, HTML-encoded, with the USERNAME value
            // added in parentheses when NB_UTILIZATION is above 1. Creation shows the placeholder
            // label.
            if (iNbuser > 1)
                pageController.Write ("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:user_select();\"><span id=\"SPAN_USER\">" + (blnEdition ? pageController.Server.HtmlEncode(strname) + " (" + pageController.Server.HtmlEncode(strTimezone) + ")" : pageController.GetLabel ("DelegationFormBodyAddParametersField")) + "</span></a>", false);
            else
                pageController.Write ("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:user_select();\"><span id=\"SPAN_USER\">" + (blnEdition ? pageController.Server.HtmlEncode(strname) : pageController.GetLabel ("DelegationFormBodyAddParametersField")) + "</span></a>", false);
            // An empty value for a new delegation is what makes verifDelegation ask for a user.
            pageController.Write ("<input type=\"hidden\" name=\"ID_USER\" value=\"" + (blnEdition ? iUserId.ToString() : "") + "\"></td>");
            pageController.Write ("</tr>");
            #endregion
            #region Delegated User selection
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyDelegatedUserField") + "</span></td>");
            // Same display rule for the delegated user, driven by DELEGATED_NB_UTILIZATION.
            if (iNbDuser > 1)
                pageController.Write ("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:user_delegate_select();\"><span id=\"SPAN_USER_DELEGATE\">" + (blnEdition ? pageController.Server.HtmlEncode(labelAdUserName) + " (" + labelAdUserTimezone + ")" : pageController.GetLabel ("DelegationFormBodyAddParametersField")) + "</span></a>", false);
            else
                pageController.Write ("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:user_delegate_select();\"><span id=\"SPAN_USER_DELEGATE\">" + (blnEdition ? pageController.Server.HtmlEncode(labelAdUserName) : pageController.GetLabel ("DelegationFormBodyAddParametersField")) + "</span></a>", false);
            pageController.Write ("<input type=\"hidden\" name=\"ID_USER_DELEGATE\" value=\"" + (blnEdition ? iUserDelegateId.ToString() : "") + "\"></td>");
            pageController.Write ("</tr>");
            #endregion
            #region Dates
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyFromField") + "</span></td>");
            pageController.Write ("<td class=\"FieldValue\">", false);
            // The inputDate class puts the dates under validation, and any edit sets
            // blnFieldsChange, which leads to the notification question on save.
            pageController.Write ("<input type=\"text\" class=\"InputText inputDate\" name=\"DATE_BEGIN\" style=\"width:80px;\" maxlength=\"13\" onChange=\"blnFieldsChange=true;\" value=\"" + (blnEdition ? pageController.Server.HtmlEncode (strBegin) : "") + "\" />&nbsp;", false);
            pageController.Write ("</td>");
            pageController.Write ("</tr>");

            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel ("DelegationFormBodyToField") + "</span></td>");
            pageController.Write ("<td class=\"FieldValue\">", false);
            pageController.Write ("<input type=\"text\" class=\"InputText inputDate\" name=\"DATE_END\" style=\"width:80px;\" maxlength=\"13\" onChange=\"blnFieldsChange=true;\"  value=\"" + (blnEdition ? pageController.Server.HtmlEncode (strEnd)   : "") + "\"/>&nbsp;", false);
            pageController.Write ("</td>");
            pageController.Write ("</tr>");
            #endregion

            pageController.Write ("</table>");
            pageController.Write ("<script type = 'text/javascript'> dynamicForm(" + 200.ToString() + ")");
            pageController.Write ("</script>");
            pageController.Write ("</div>");
            #endregion
            #region Form footer
            pageController.Write ("<table class=\"FormFooter\">");
            pageController.Write ("<tr>");
            pageController.Write ("<td class=\"Buttons\">", false);
            // Edition offers Save and Delete, creation offers Add. Delete is active only when
            // IsDelegationDeletionAllowed permits it for this id, matching the check Save repeats
            // on the server.
            if (blnEdition) {
                pageController.Write ("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel ("DelegationFormFooterSaveButton") + "\" />", false);

                if (delegationsManager.IsDelegationDeletionAllowed (delegationIdentifier)) {
                    pageController.Write ("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel ("DelegationFormFooterDelButton") + "\" onclick=\"removeDelegation();\" />", false);
                }
                else {
                    pageController.Write ("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel ("DelegationFormFooterDelButton") + "\" />", false);
                }
            }
            else {
                pageController.Write ("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel ("DelegationFormFooterAddButton") + "\" />", false);
            }
            pageController.Write ("</td>");
            pageController.Write ("</tr>");
            pageController.Write ("</table>");

            pageController.Write ("</form>");
            #endregion
            #region Create popup (jquery)
            // Targets of the three jQuery UI dialogs created in the closing script;
            // WFD_DELEGATION_LVL2 hosts the user pickers.
            pageController.Write ("<div id=\"WFD_DELEGATION_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write ("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write ("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

            pageController.Write ("</body>");
            pageController.Write ("</html>");


            pageController.Write ("<script type=\"text/javascript\">");
            pageController.Write ("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");

            pageController.Write ("  var LabelsPopup = new Array();");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonNo")) + "\";");
            pageController.Write ("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignConfirmButtonYes")) + "\";");

            // The dialogs are created with autoOpen false, so they appear only when openDialog,
            // alert or confirm calls use them.
            pageController.Write ("  $WFD_DELEGATION_LVL2 = $(\"#WFD_DELEGATION_LVL2\").dialog({ autoOpen : false });");
            pageController.Write ("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write ("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");

            // Publishes this window under $WFD_SHOW_FORM_DELEGATE_DOC so that the user picker
            // page, through window.parent, can reach FORM_SAVE, its spans and fieldsHasChanged.
            pageController.Write ("  $WFD_SHOW_FORM_DELEGATE_DOC = window;");

            pageController.Write ("</script>");
            #endregion
            #endregion
        }

        /// <summary>
        /// Renders the user picker shown inside the dialog opened by ShowForm. It filters users by
        /// name, archive and active flags, and by participant when one is given, and lists them in
        /// a select. Its validate script writes the chosen user's display name and id into the
        /// opener form named by CTRL_NAME, FORM_NAME and INPUT_NAME, then closes the dialog.
        /// </summary>
        public static void UserSelect (PageController pageController)
        {
            #region Secure access to the page
            // Set only when the filter is non-empty or the unfiltered count is within the allowed
            // maximum; it controls whether users are queried and listed.
            bool canListUser = false;
            if (pageController.CurrentUserIdentity.IsAdministrator == false)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel ("ErrorTitleSecurity"),
                    pageController.GetLabel ("ErrorDescriptionUnauthorizedAccess")
                                                );
                return;
            }
            #endregion

            #region Page parameters
            // The picker's context (target span, input, form, participant, archive and active
            // flags) comes from the calling form and is echoed into hidden fields, so a new search
            // keeps the same context.
            int delegationIdentifier    = pageController.GetInt32HttpParameter      ("ID_DELEGATE",       -1);
            int lngSelectedListItemId   = pageController.GetInt32HttpParameter      ("SELECT_LIST",       -1);
            string strValue             = pageController.GetHttpParameter           ("FILTER_VALUE",       true);
            string strControlName       = pageController.GetHttpParameter           ("CTRL_NAME");
            string strInputName         = pageController.GetHttpParameter           ("INPUT_NAME");
            string strFormName          = pageController.GetHttpParameter           ("FORM_NAME");
            int participantIdentifier   = pageController.GetInt32HttpParameter      ("ID_PARTICIPANT", -1);
            string strTitle             = pageController.GetHttpParameter           ("HEADER_TITLE");
            string strArchive           = pageController.GetHttpParameter           ("ARCHIVE", string.Empty);
            string strActive            = pageController.GetHttpParameter           ("ACTIVE", string.Empty);

            #endregion

            DelegationsManager delegationsManager = new DelegationsManager (pageController.DatabaseProviderName,
                                                                            pageController.DatabaseConnectionString);

            #region Create page header
            pageController.BuildHtmlHeader(
                            pageController.GetLabel("UserSelectPageTitle"),
                            false,
                            false,
                            false,
                            "HTML 5",
                            true,
                            true,
                            true,
                            ""
                                );
            #endregion
            #region Javascripts functions
            pageController.Write ("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write ("<script>");
            // Sets the title of the parent window's dialog, so the page must be loaded inside the
            // dialog that ShowForm opened.
            pageController.Write("window.parent.$WFD_DELEGATION_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("UserSelectPageTitle") + "\");");


            pageController.Write("function init() {");
            pageController.Write("document.getElementById('FORM_FILTER').FILTER_VALUE.focus();");
            pageController.Write("}");

            pageController.Write("function validate(bNotClose) {");
            // Refuses to confirm without a selected option and shows the error alert.
            pageController.Write("\tif (document.getElementById('FORM_FILTER').SELECT_LIST.selectedIndex==-1) {");
            pageController.Write("      alert( ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("DelegationUserSelectFormAlertNullUser")) + "\" , ");
            pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa (pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"  ");
            pageController.Write("      );");
            pageController.Write("\t\treturn false;");
            pageController.Write("\t}");
            // The id comes from the option value, and the shown name from its displayname
            // attribute, which is written already HTML-encoded.
            pageController.Write("\tvar id=document.getElementById('FORM_FILTER').SELECT_LIST[document.getElementById('FORM_FILTER').SELECT_LIST.selectedIndex].value;");
            pageController.Write("\tvar selectedItem = document.getElementById('FORM_FILTER').SELECT_LIST[document.getElementById('FORM_FILTER').SELECT_LIST.selectedIndex];");
            // Internet Explorer, detected by navigator.appName, receives the name through
            // innerText; other browsers receive it through textContent. Both write plain text into
            // the opener's span.
            pageController.Write("  if (navigator.appName == 'Microsoft Internet Explorer') {");
            // Request-supplied element names are passed through Encoder.JavaScriptEncode with
            // emitQuotes false before being placed inside the single-quoted script strings.
            pageController.Write("\t    window.parent.$WFD_SHOW_FORM_DELEGATE_DOC.document.getElementById('" + Microsoft.Security.Application.Encoder.JavaScriptEncode(strControlName, false) + "').innerText=selectedItem.getAttributeNode('displayname').value;");
            pageController.Write("  } else {");
            pageController.Write("\t    window.parent.$WFD_SHOW_FORM_DELEGATE_DOC.document.getElementById('" + Microsoft.Security.Application.Encoder.JavaScriptEncode(strControlName, false) + "').textContent=selectedItem.getAttributeNode('displayname').value;");
            pageController.Write("  }");
            // Writes the id into the opener's hidden input, for example ID_USER inside FORM_SAVE,
            // which is the value Save later reads.
            pageController.Write("\twindow.parent.$WFD_SHOW_FORM_DELEGATE_DOC.document.getElementById('" + Microsoft.Security.Application.Encoder.JavaScriptEncode(strFormName, false) + "')['" + Microsoft.Security.Application.Encoder.JavaScriptEncode(strInputName, false) + "'].value=id;");
            // Marks the opener form as changed, so that its save asks whether to notify the
            // delegate.
            pageController.Write("\twindow.parent.$WFD_SHOW_FORM_DELEGATE_DOC.fieldsHasChanged(true);");
            // bNotClose keeps the dialog open; the OK button and a double-click call validate()
            // without it, so both close the dialog.
            pageController.Write("\tif (!bNotClose) window.parent.$WFD_DELEGATION_LVL2.dialog('close');");
            pageController.Write("\treturn true;");
            pageController.Write("}");
            pageController.Write("</script>");
            #endregion
            pageController.Write ("</head>");

            pageController.Write ("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init()\">");
            #region Header
            pageController.Write ("<table class=\"Header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write ("<tr class=\"Row\"><td class=\"Cell\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strTitle) + "</span></td></tr>");
            pageController.Write ("</table>");
            #endregion

            // No method attribute, so this form submits with GET. Its QUERY echoes the incoming
            // value, so a search reloads this same picker.
            pageController.Write ("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\">", false);

            pageController.RegisterHiddenField ("QUERY",            pageController.GetHttpParameter ("QUERY", string.Empty));
            pageController.RegisterHiddenField ("ID_DELEGATE",      delegationIdentifier);
            pageController.RegisterHiddenField ("FILTERED",         "Y");
            pageController.RegisterHiddenField ("CTRL_NAME",        strControlName);
            pageController.RegisterHiddenField ("INPUT_NAME",       strInputName);
            pageController.RegisterHiddenField ("FORM_NAME",        strFormName);
            pageController.RegisterHiddenField ("ID_PARTICIPANT",   participantIdentifier);

            pageController.RegisterHiddenField ("HEADER_TITLE",     strTitle);
            pageController.RegisterHiddenField ("ARCHIVE",          strArchive);
            pageController.RegisterHiddenField ("ACTIVE",           strActive);

            pageController.Write ("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write ("<div class=\"DivContentBody DynamicHeight\">");

            pageController.Write ("<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"CellValue\" style=\"padding-left:0px;\">");
            pageController.Write ("<input class=\"InputText\" style=\"width:160px;\" type=\"text\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode (strValue) + "\">");
            pageController.Write ("<input class=\"Button InlineButton\" type=\"submit\" name=\"DISPLAY\" value=\"" + pageController.GetLabel ("DelegationFormHeaderFilterOkButton") + "\"></input>", false);
            pageController.Write ("</td>");
            pageController.Write ("</tr>");
            pageController.Write ("</table>");

            pageController.Write ("<div  class=\"ContentBodyNoBorder DynamicHeight OneFilter\">");
            pageController.Write ("<table cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write ("<tr class=\"Row\">");
            pageController.Write ("<td class=\"CellLabel WithSelectBox DynamicHeight\" colspan=\"2\">");
            // A 13-row list box; a double-click on an option confirms it through validate().
            pageController.Write ("<select class=\"Select DynamicHeight\"   size=\"13\" name=\"SELECT_LIST\" ondblclick=\"validate();\">");


            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection ();

            // The search text is matched with Like against FIRSTNAME and LASTNAME. Unlike the
            // delegation list, it is not uppercased and no UPPER expression is given.
            filterCriteria.Add(new FilterCriteria ("FIRSTNAME", strValue, ComparisonOperators.Like));
            filterCriteria.Add(new FilterCriteria ("LASTNAME",  strValue, ComparisonOperators.Like));
            // ARCHIVE is filtered only when the request says "N", which the user form sends; any
            // other value leaves archived users in the list.
            if (strArchive == "N")
            {
                filterCriteria.Add(new FilterCriteria ("ARCHIVE", "N", ComparisonOperators.Equal));
            }
            // ACTIVE adds a criterion only for "Y" or "N", so the delegated user form, which sends
            // "Y", limits the list to active users; any other value adds nothing.
            switch (strActive)
            {
                case "Y":
                    filterCriteria.Add(new FilterCriteria ("ACTIVE", "Y", ComparisonOperators.Equal));
                    break;
                case "N":
                    filterCriteria.Add(new FilterCriteria ("ACTIVE", "N", ComparisonOperators.Equal));
                    break;
            }

            // With no search text, the matches are counted first, against the participant's users
            // when a participant is set or against all users otherwise. The list is filled only
            // when the count does not exceed AdministrationMaxMapToUsers; for example, a limit of
            // 100 with 250 users leaves the list empty until a search value is entered.
            if (string.IsNullOrEmpty(strValue))
            {
                int iCountResult;
                if (participantIdentifier != -1)
                {
                    iCountResult = delegationsManager.CountParticipantAssociatedUsers(filterCriteria, participantIdentifier);
                }
                else
                {
                    iCountResult = delegationsManager.CountUsers(filterCriteria);
                }

                if (pageController.AdministrationMaxMapToUsers >= iCountResult)
                {
                    canListUser = true;
                }
            }
            else
            {
                canListUser = true;
            }

            if (canListUser)
            {
                DataSet dsResult;
                // The same filter and participant choice that was counted is used to fetch the
                // rows.
                if (participantIdentifier != -1)
                {
                    dsResult = delegationsManager.GetParticipantAssociatedUsers (filterCriteria, participantIdentifier);
                }
                else
                {
                    dsResult = delegationsManager.GetUsers(filterCriteria);
                }

                System.Collections.IEnumerator resultIterator = dsResult.Tables [0].DefaultView.GetEnumerator();
                while (resultIterator.MoveNext()) {
                    DataRowView drvItem      = (DataRowView)resultIterator.Current;

                    string strFirstName      = DataAccess.GetStringFieldValue (drvItem, "FIRSTNAME");
                    string strLastName       = DataAccess.GetStringFieldValue (drvItem, "LASTNAME");
                    string strName           = pageController.GetLabel ("FullNamePattern", new string[] {strFirstName, strLastName});
                    string strTimezone       = DataAccess.GetStringFieldValue (drvItem, "USERNAME");
                    int itemIdentifier       = DataAccess.GetInt32FieldValue (drvItem, "ID_USER", -1);

                    // Each option holds the user id as its value and the HTML-encoded first name,
                    // last name and "Name (USERNAME)" display name as attributes. The option whose
                    // id equals SELECT_LIST is preselected.
                    pageController.Write ("<option value=\"" + itemIdentifier + "\" firstname=\"" + pageController.Server.HtmlEncode(strFirstName) + "\" displayname=\"" + pageController.Server.HtmlEncode(strName) + " (" + pageController.Server.HtmlEncode(strTimezone) + ")\" lastname=\"" + pageController.Server.HtmlEncode(strLastName) + "\" " + (lngSelectedListItemId == itemIdentifier ? " selected=\"selected\"" : "") + ">" + pageController.Server.HtmlEncode(strName) + " (" + pageController.Server.HtmlEncode(strTimezone) + ")</option>");
                }
                // The result set is disposed as soon as all options are written.
                dsResult.Dispose();
            }

            pageController.Write ("</select>");
            pageController.Write ("</td>");
            pageController.Write ("</tr>");
            pageController.Write ("</table>");
            pageController.Write ("</div>");
            pageController.Write ("</div>");
            pageController.Write ("</div>");
            #region Footer
            pageController.Write ("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write ("<tr class=\"Row\"><td class=\"Cell\">");
            // Cancel closes the parent's dialog without touching the opener form, so the previous
            // user choice stays.
            pageController.Write ("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel ("DelegationUserSelectFooterButtonCancel") + "\" onclick=\" window.parent.$WFD_DELEGATION_LVL2.dialog('close'); \"></input>", false);
            pageController.Write ("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel ("DelegationUserSelectFooterButtonOk") + "\" onclick=\"validate();\"></input>", false);
            pageController.Write ("</td></tr>");
            pageController.Write ("</table>");
            #endregion
            pageController.Write ("</form>");
            pageController.Write ("</body>");
            pageController.Write ("</html>");
        }
    }
}
