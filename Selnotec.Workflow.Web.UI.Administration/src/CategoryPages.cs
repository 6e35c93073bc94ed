/*
 * Renders the administration pages for workflow categories as HTML written through a
 * PageController, and applies the changes those pages submit. ShowList and ShowForm each check
 * that the current user is an administrator and write the document head. Each then calls
 * ShowHeader, which writes the body tag, the title rows and the FORM_FILTER form; the list
 * buttons, edit links and back links later submit that form. The list posts the checked ids and
 * the form posts its fields, both with QUERY set to CATEGORY_SAVE, and both are handled by Save.
 * Save changes the database through CategoriesManager and replies with a self-submitting form that
 * returns the browser to the list or the form, carrying the filter, sort and page values along.
 */
using System;
using System.Data;
using System.Collections;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Holds only static methods and one constant. Each call builds its own CategoriesManager from
    /// the controller's provider name and connection string, so no state is kept between requests.
    /// </summary>
    public class CategoryPages
    {
        /// <summary>
        /// Passed as the argument of the client-side dynamicForm call that ShowForm writes inside
        /// the FormBodyWrapper div.
        /// </summary>
        private const int minFormBodyWrapper = 200;

        /// <summary>
        /// Display the list of categories
        /// </summary>
        /// <param name="pageController">Page controller</param>
        public static void ShowList(PageController pageController)
        {
            //Process variables
            DataSet dsCategories = null;
            // Filled by CountCategories with the same criteria used to fetch the rows. A value of
            // 0 selects the branch that renders an empty list without FORM_SELECTION.
            int categoriesNumber;
            // Counts the rows written so far. It builds each row id ('line0', 'line1', ...) and is
            // the index handed to enableDeleteButton for that row's checkbox.
            int i = 0;

            // Indicate if this is a odd row number or not
            bool oddEven = false;

            // Number of ID Category checked
            int nbCheckedId = 0;

            //HTTP parameters
            string csrfToken = pageController.GetDalviVioCsrfToken(true);
            // The sort column and direction go unchanged to ShowListCellHeaderHome and to the sort
            // list given to GetCategories. They are also echoed in hidden fields, so they survive
            // the next post.
            string sortBy    = pageController.GetHttpParameter("SORTBY", "NAME");
            string order     = pageController.GetHttpParameter("ORDER", "ASC");
            int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string filterField    = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
            // The filter value is echoed back into FILTER_VALUE hidden fields and, upper-cased,
            // used as the Like operand of the single filter criterion.
            string filterValue    = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);

            // Only the searchable fields are allowed
            if (filterField != "NAME" && filterField != "DESCRIPTION")
            {
                // The field name is later concatenated into an "UPPER(" + field + ")" expression
                // for the FilterCriteria, so it is reduced here to NAME or DESCRIPTION. With the
                // value also upper-cased, the Like match ignores case. A null value yields a
                // criterion with no value and no UPPER expression.
                filterField = "NAME";
            }

            //Check that the user have access to the feature
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // The rights check runs before any HTML is written, so an unauthorised request
                // gets only the error message, without the page head.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            //Load managers
            Workflow.Processes.Design.CategoriesManager categoriesManager = new Workflow.Processes.Design.CategoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // FilterCriteriaCollection
            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();

            // search by Name or Description for now
            filterCriteria.Add(
                (filterValue != null)
                    ? new FilterCriteria(filterField, filterValue.ToUpper(), "UPPER(" + filterField + ")", ComparisonOperators.Like)
                    : new FilterCriteria(filterField, null, ComparisonOperators.Like));

            //Write the HTML Header
            pageController.BuildHtmlHeader(pageController.GetLabel("CategoryPageTitle"), false, false, false, "HTML 5", true, true, true, "");

            //Write the HTML Header meta data
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // dialog.js and dialog.css carry the controller's Version as a query string. They
            // supply the dialog used by submitFormJQuery and by the WFD_CONFIRM box set up at the
            // end of the page.
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            
            //Write the javascript function for deleting
            pageController.Write("<script type=\"text/javascript\">");
            // Client-side handler for the list's delete button. It retargets FORM_SELECTION to
            // CATEGORY_SAVE and sets MULTI_DEL_REQUEST to 'Y', which is what makes Save take its
            // multi-delete path.
            pageController.Write("function deleteSelectedCategories()");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = 'CATEGORY_SAVE';");
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEL_REQUEST.value = 'Y';");
            // Both confirmation labels pass through StringsHelper.FormatUnicodeStringToHexa before
            // being placed inside JavaScript string literals. The form is only submitted through
            // submitFormJQuery with those texts.
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'),'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "')");
            pageController.Write("}");
            pageController.Write("</script>");

            // The head must be closed here because ShowHeader, called next, starts by writing the
            // body tag.
            pageController.Write("</head>");

            //Write the page header
            try
            {
                // ShowHeader also writes FORM_FILTER, which the New, Refresh and edit controls
                // below submit, so it must run before the list. The CSRF token from
                // GetDalviVioCsrfToken is registered only after the header has been written
                // without error.
                CategoryPages.ShowHeader(pageController, "LIST", true);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            }
            catch (AdministrationException e)
            {
                // AdministrationException messages are shown on their own, without the exception
                // object.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message);
                return;
            }
            catch (Exception e)
            {
                // Any other failure, including the Exception that ShowHeader throws when it cannot
                // read the category name, is shown with the exception attached.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
                return;
            }

            // Retrieve the number of categories referenced in the database
            try
            {
                // Counts with the same filterCriteria later passed to GetCategories, so the
                // "categories found" counter matches the rows listed. A failure ends the page with
                // an execution error.
                categoriesNumber = categoriesManager.CountCategories(filterCriteria);
            }
            catch (Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), e);
                return;
            }

            // Check the existence of categories
            if (categoriesNumber == 0)
            {
                // No existing category
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                // Empty result: the menu row has only New and Refresh plus the counter, and no
                // delete button or FORM_SELECTION form is written.
                pageController.Write("<tr class=\"Row\">");
                // New sets ID_CATEGORY to -1 in FORM_FILTER and asks for CATEGORY_FORM, which
                // ShowForm treats as creating a category.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='CATEGORY_FORM';document.getElementById('FORM_FILTER').ID_CATEGORY.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("CategoryMenuNewCategory") + "\"/></td>");
                // Refresh resubmits FORM_FILTER with CATEGORY_LIST, so the filter inputs currently
                // in the header are applied again.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='CATEGORY_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("CategoryMenuRefreshCategory") + "\"/></td>");
                // No category found message
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("CategoryListHeaderCategoriesFound", categoriesNumber) + "</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // Start Wrapper list
                pageController.Write("<section>");
                // The wrapper div is what the dynamicList script call right after it works with.
                // The same id and class are used in the non-empty branch.
                pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");

                //Load DynamicList function
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");

                // List header
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr>");

                // Check box header cell
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                // With no rows there is nothing to select, so the select-all box is written
                // already disabled and carries no handler.
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\" />");
                pageController.Write("</div>");
                pageController.Write("</th>");

                // Other header cells
                pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("CategoryListBodyCellHeaderName"), "300px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("CategoryListBodyCellHeaderDescription"), "500px", order, sortBy, null);
                // The usage column receives null order and sort values and the Numeric style. NAME
                // and DESCRIPTION receive the current sort state instead.
                pageController.ShowListCellHeaderHome("NB_UTILIZATION", pageController.GetLabel("CategoryListBodyCellHeaderUtilization"), "110px", null, null, "Numeric");

                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</section>");
            }
            else
            {
                // Existing actions on the list
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // Same New and Refresh buttons as the empty branch. The delete button and counter
                // follow once the rows have been fetched.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='CATEGORY_FORM';document.getElementById('FORM_FILTER').ID_CATEGORY.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("CategoryMenuNewCategory") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='CATEGORY_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("CategoryMenuRefreshCategory") + "\"/></td>");
                // Sort ordering of the list
                KeyedList sortOrderingList = new KeyedList();
                // Single entry mapping the sort column to its direction, e.g. NAME → ASC with the
                // defaults.
                sortOrderingList.Add(sortBy, order);
                try
                {
                    // Only the four columns the rows need are requested, filtered by the same
                    // criteria as the count and ordered by sortOrderingList.
                    dsCategories = categoriesManager.GetCategories(0, 0, new string[4] { "ID_CATEGORY", "NAME", "DESCRIPTION", "NB_UTILIZATION" }, sortOrderingList, filterCriteria);
                }
                catch (Exception e)
                {
                    // A fetch failure stops the page with the generic unexpected-error message.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }
                // Delete action
                pageController.Write("<td class=\"Item\"><input type=\"button\" class=\"ListHeaderButton\" id=\"listDeleteBtn\" disabled=\"disabled\" onclick=\"deleteSelectedCategories()\" value=\"" + pageController.GetLabel("CategoryListHeaderDelete") + "\"/></td>");
                // Counter of how many categories on the list
                pageController.Write("<td class=\"Counter\"><span class=\"Label\">" + pageController.GetCountedLabel("CategoryListHeaderCategoriesFound", categoriesNumber) + "</span></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                // Start Wrapper list
                pageController.Write("<section>");
                pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
                // FORM_SELECTION holds the row checkboxes and posts to ScriptPath. Its hidden
                // fields keep the filter, page and sort state. MULTI_DEL_REQUEST starts empty and
                // is set to 'Y' by deleteSelectedCategories. The delete button above starts
                // disabled and is switched on client-side through enableDeleteButton.
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "CATEGORY_LIST");
                pageController.RegisterHiddenField("FILTER_FIELD", filterField);
                pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
                pageController.RegisterHiddenField("MULTI_DEL_REQUEST", string.Empty);
                pageController.RegisterHiddenField("SORTBY", sortBy);
                pageController.RegisterHiddenField("ORDER", order);

                //Load DynamicList function
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");

                // List header
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<thead>");
                pageController.Write("<tr>");

                // Check box header cell
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                // Select-all calls selectionAll on FORM_SELECTION. Individual checkboxes clear it
                // again when clicked.
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\" />");
                pageController.Write("</div>");
                pageController.Write("</th>");

                // Other header cells
                pageController.ShowListCellHeaderHome("NAME", pageController.GetLabel("CategoryListBodyCellHeaderName"), "300px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("DESCRIPTION", pageController.GetLabel("CategoryListBodyCellHeaderDescription"), "500px", order, sortBy, null);
                pageController.ShowListCellHeaderHome("NB_UTILIZATION", pageController.GetLabel("CategoryListBodyCellHeaderUtilization"), "110px", null, null, "Numeric");

                pageController.Write("</tr>");
                pageController.Write("</thead>");

                // One table row per category follows, in the order of the DataSet's default view.
                pageController.Write("<tbody>");
                // Process retrieved categories
                foreach (DataRowView dataRowView in dsCategories.Tables[0].DefaultView)
                {
                    int idCategory = DataAccess.GetInt32FieldValue(dataRowView, "ID_CATEGORY", -1);
                    string categoryName = DataAccess.GetStringFieldValue(dataRowView, "NAME");
                    string categoryDescription = DataAccess.GetStringFieldValue(dataRowView, "DESCRIPTION");
                    int usedTimes = DataAccess.GetInt32FieldValue(dataRowView, "NB_UTILIZATION", 0);

                    // Toggle the odd even row boolean
                    oddEven = !oddEven;
                    // oddEven is flipped before each row is written, so row i = 0 gets AltRow, i =
                    // 1 gets Row, i = 2 gets AltRow, and so on.
                    pageController.Write("<tr class=\"" + (oddEven ? "AltRow" : "Row") + "\" id=\"line" + i.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");

                    // Check box
                    pageController.Write("<td class=\"CellCheckBox\">", false);
                    // CanDeleteCategory is asked once per row. Only deletable categories get an
                    // active checkbox whose value is the category id, and nbCheckedId counts them.
                    if (categoriesManager.CanDeleteCategory(idCategory))
                    {
                        nbCheckedId = nbCheckedId + 1;
                        // The click handler passes the row index i to enableDeleteButton and
                        // unchecks SELECTION_ALL, so select-all no longer shows as checked after a
                        // single change.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + i.ToString() + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + idCategory.ToString() + "\"/>", false);
                    }
                    else
                    {
                        // A disabled checkbox has no value and is not posted, so in-use categories
                        // never reach Save's multi-delete.
                        pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" disabled=\"disabled\"/>", false);
                    }
                    pageController.Write("</td>");

                    // Category details
                    pageController.Write("<td class=\"CellText\">", false);
                    // The name is HTML-encoded both in the tooltip and in the link text. The link
                    // calls edit with CATEGORY_FORM, the id and FORM_FILTER's ID_CATEGORY field,
                    // which ShowHeader wrote earlier.
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipEdit") + pageController.Server.HtmlEncode(categoryName) + "\" href=\"javascript:{edit('CATEGORY_FORM'," + idCategory.ToString() + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_CATEGORY)}\">" + pageController.Server.HtmlEncode(categoryName) + "</a>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td class=\"CellText\">", false);
                    // The full description stays in the encoded title attribute. The visible text
                    // is StringsHelper.Ellipses(description, 40), encoded after shortening.
                    pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(categoryDescription) + "\">" + pageController.Server.HtmlEncode(StringsHelper.Ellipses(categoryDescription,40)) + "</span>", false);
                    pageController.Write("</td>");

                    pageController.Write("<td class=\"CellNumeric\">", false);
                    // The usage count is an int, so it is written without encoding.
                    pageController.Write("<span class=\"Label\">" + usedTimes.ToString() + "&nbsp;</span>", false);
                    pageController.Write("</td>");

                    // Close row
                    pageController.Write("<td>&nbsp;</td>");
                    pageController.Write("</tr>");

                    i += 1;
                }
                // The DataSet is disposed once every row has been written.
                dsCategories.Dispose();
                pageController.Write("</tbody>");
                pageController.Write("</table>");
                pageController.Write("</form>");
                pageController.Write("</div>");
                pageController.Write("</section>");

                // Disable the checkbox header if there is nothing to select
                if (nbCheckedId == 0)
                {
                    // When no row was deletable (nbCheckedId is 0), the select-all box is disabled
                    // after the form exists, so the script can find it through FORM_SELECTION.
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("      document.getElementById('FORM_SELECTION').SELECTION_ALL.disabled = true;");
                    pageController.Write("</script>");
                }
            }

            // Placeholder for the confirmation dialog used by deleteSelectedCategories. The script
            // below turns it into a dialog that does not open by itself.
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");

            pageController.Write("<script type=\"text/javascript\">");
            // Globals read by the dialog script: the images path and the OK and Cancel button
            // labels, encoded the same way as the confirmation texts.
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            // Creates the WFD_CONFIRM dialog with autoOpen false, after its div has been written.
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Save the category
        /// </summary>
        /// <param name="pageController">Page controller</param>
        public static void Save(PageController pageController)
        {
            // Process variables
            DataSet dsSaving = null;

            //HTTP parameters
            int idCategory      = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);
            // ID_CATEGORY, read just above, picks the mode: below 0 adds, above 0 with DEL_REQUEST
            // not 'Y' edits, and DEL_REQUEST 'Y' deletes. The value 0 is neither add nor edit. The
            // filter, page and sort values are only read here to be echoed into the redirect form.
            string filterField  = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
            string filterValue  = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            int absolutePage    = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string sortBy       = pageController.GetHttpParameter("SORTBY", "NAME");
            string order        = pageController.GetHttpParameter("ORDER", "ASC");
            // NAME and DESCRIPTION are read without defaults. NAME is normalised before any check,
            // while DESCRIPTION is stored as received.
            string name         = pageController.GetHttpParameter("NAME");
            string description  = pageController.GetHttpParameter("DESCRIPTION");
            // Only the exact value 'Y' counts. removeCategory in ShowForm sets it, while a normal
            // submit leaves it empty.
            string delRequest   = pageController.GetHttpParameter("DEL_REQUEST", "N");
            // Set to 'Y' only by deleteSelectedCategories on the list page. It selects the
            // multi-delete path and skips every single-category check.
            string multiDelRequest = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");

            //Check that the user have access to the feature
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // The check comes before the HTML header and any database call, so
                // non-administrators change nothing.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            //Load managers
            Workflow.Processes.Design.CategoriesManager categoriesManager = new Workflow.Processes.Design.CategoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            //Flag that indicates if we delete from the list model
            bool fromListModel = multiDelRequest == "Y";

            //Flag that indicates if we add a category or not (true if add)
            bool addCategory = idCategory < 0;

            //Flag that indicates if the request is a deletion request
            bool isDeletionRequest = delRequest == "Y";

            //Flag that indicates if the request is an edition request
            bool isEditionRequest = idCategory > 0 && !isDeletionRequest;

            //Write the HTML Header
            pageController.BuildHtmlHeader(pageController.GetLabel("CategoryPageTitle"), true, false, false, "HTML 5", true, true, true, "");

            //Multi delete
            if (fromListModel)
            {
                // Check each selected category and delete it if it is not in use
                IEnumerator i = pageController.GetHttpParameter("SELECTION", string.Empty).Split(new char[] { Convert.ToChar(",") }).GetEnumerator();
                // SELECTION arrives as one comma-separated string of checked ids, e.g. '4,7,9',
                // which the split turns into one entry per id. An empty selection gives a single
                // empty entry, which is not an Int32 and is skipped.
                try
                {
                    while (i.MoveNext())
                    {
                        // Current category id
                        if (ConvertHelper.IsInt32(i.Current))
                        {
                            // Ids are checked and deleted one at a time. If a later id is missing
                            // or still in use, the loop stops with an error while the ids before
                            // it stay deleted.
                            int idCategoryHttpRequest = Convert.ToInt32(i.Current);
                            // An id that no longer exists is reported as already deleted and ends
                            // the request.
                            if (categoriesManager.CategoryExists(idCategoryHttpRequest))
                            {
                                // An id still in use ends the request with a deletion-not-allowed
                                // message before anything is deleted for it.
                                if (!categoriesManager.CanDeleteCategory(idCategoryHttpRequest))
                                {
                                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                                    return;
                                }

                                // Delete the category, it is not used
                                categoriesManager.DeleteCategoryCore(idCategoryHttpRequest);
                            }
                            else
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                                return;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the lookups or deletes stops the loop and is shown with
                    // the exception attached.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"), e);
                    return;
                }
            }
            else
            {
                // Category name formating (remove unauthorized caracters)
                name = string.IsNullOrEmpty(name) ? string.Empty : Helper.EncodeName(name, true, null, pageController.AdministrationRestrictNamesToAnsi);
                
                //Check if the category name already exists
                bool categoryNameExists;
                // The name was just passed through Helper.EncodeName with the controller's
                // AdministrationRestrictNamesToAnsi setting, or replaced by string.Empty when null
                // or empty. So the checks below compare the same form of the name that gets
                // stored.
                try
                {
                    // Serves two checks: a new category must not reuse an existing name, and a
                    // deleted category's name must still exist.
                    categoryNameExists = categoriesManager.CategoryNameExists(name);
                }
                catch (Exception e)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }

                //Check if we are on a new category and the category Name already exist
                if (addCategory & categoryNameExists)
                {
                    // Adding with a name that already exists is refused before any row is created.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueCategoryName")));
                    return;
                }

                // Perform Deletion Check if user press the button deletion
                if (isDeletionRequest)
                {
                    // Check if the Category is in use
                    if (!categoriesManager.CanDeleteCategory(idCategory))
                    {
                        // Deletion is refused while the category is in use. ShowForm also disables
                        // its delete button in that case, and this is the server-side check.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                        return;
                    }

                    // Check if the category name exist in database
                    if (!categoryNameExists)
                    {
                        // For deletion NAME holds the NAME_ORIG value copied by removeCategory. If
                        // that name is gone, the category is reported as already deleted.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                        return;
                    }
                }
                else if (isEditionRequest)
                {
                    //Check if the category is unique in case of edition
                    bool isUnique = false;
                    try
                    {
                        // Edits use IsCategoryUnique with the edited id instead of
                        // CategoryNameExists, so keeping a category's own name can pass.
                        isUnique = categoriesManager.IsCategoryUnique(name, idCategory);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        return;
                    }

                    if (!isUnique)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueCategoryName")));
                        return;
                    }
                }

                //If Button delete have been used delete category
                if (isDeletionRequest)
                {
                    // Remove the category
                    try
                    {
                        // Runs only after the in-use and existence checks above have passed.
                        categoriesManager.DeleteCategoryCore(idCategory);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        return;
                    }
                }
                else
                {
                    // Save the category
                    DataRow drSaving;
                    try
                    {
                        // Add a new category
                        if (addCategory)
                        {
                            // New category: an empty DataSet from GetEmptyCategory supplies the
                            // table schema for a fresh row.
                            dsSaving = categoriesManager.GetEmptyCategory();
                            drSaving = dsSaving.Tables[0].NewRow();
                        }
                            // Edit a category
                        else
                        {
                            dsSaving = categoriesManager.GetCategory(idCategory);
                            // Existing category: the first row of the fetched DataSet is changed
                            // in place.
                            drSaving = dsSaving.Tables[0].Rows[0];
                        }

                        // Update new value for a new Category
                        if (addCategory)
                        {
                            // A new row receives its id from GetNewCategoryIdentifier before being
                            // added, so the id can be read back below.
                            drSaving["ID_CATEGORY"] = categoriesManager.GetNewCategoryIdentifier();
                        }

                        // Update new value for an existing Category or new one
                        drSaving["NAME"]        = name;
                        drSaving["DESCRIPTION"] = description;

                        // Add new row
                        if (addCategory)
                        {
                            // Only a new row is added, since an edited row already belongs to the
                            // table. idCategory is then read back from the row, so the redirect
                            // opens the saved category in edit mode, and UpdateCategoryCore writes
                            // the DataSet.
                            dsSaving.Tables[0].Rows.Add(drSaving);
                        }

                        // Retrieve the ID
                        idCategory = DataAccess.GetInt32FieldValue(drSaving, "ID_CATEGORY", -1);

                        //Update the category
                        categoriesManager.UpdateCategoryCore(dsSaving);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                        // The DataSet is disposed on failure only if it was obtained before the
                        // exception.
                        if (dsSaving != null)
                        {
                            dsSaving.Dispose();
                        }
                        return;
                    }
                    // Disposed after a successful update, before the redirect is written.
                    dsSaving.Dispose();
                }
            }
            
            // The response is a self-submitting form. After every successful action the browser
            // posts again to ScriptPath instead of showing a page.
            pageController.Write("<Body>");
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
            // After any deletion the browser returns to the list; after an add or edit it reopens
            // the form.
            pageController.RegisterHiddenField("QUERY", (isDeletionRequest || fromListModel) ? "CATEGORY_LIST" : "CATEGORY_FORM" );
            pageController.RegisterHiddenField("FILTER_FIELD", filterField);
            pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
            // After a deletion the id is left empty. Otherwise it is the saved id, e.g. a new
            // category's generated id, so the form opens in edit mode.
            pageController.RegisterHiddenField("ID_CATEGORY", (isDeletionRequest || fromListModel) ? string.Empty : idCategory.ToString());
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ORDER", order);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            pageController.Write("</form>");
            pageController.Write("<script>");
            // Submits FORM_REDIR as soon as the page loads.
            pageController.Write("document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Display the page header
        /// </summary>
        /// <param name="pageController">Page controller</param>
        /// <param name="pageMode">Page mode</param>
        /// <param name="showFilterFields">Flag that indicates whether we display the filter fields</param>
        private static void ShowHeader(PageController pageController, string pageMode, bool showFilterFields)
        {
            // Process vars
            string propertyName = null;
            // extraText receives the category name in edit mode. propertyName becomes the title
            // text of the header.
            string extraText = null;

            //HTTP parameters
            string filterField  = pageController.GetHttpParameter("FILTER_FIELD");
            // FILTER_FIELD, read just above, has no default here. It goes straight to
            // BuildSelectOptions as the key of the selected option.
            string filterValue  = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            string sortBy       = pageController.GetHttpParameter("SORTBY", "NAME");
            string order        = pageController.GetHttpParameter("ORDER", "ASC");
            int    absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            int    idCategory   = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);

            //Create the managers
            Workflow.Processes.Design.CategoriesManager categoriesManager = new Workflow.Processes.Design.CategoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // The BodyDynamicListPages id is added only when the request's QUERY is CATEGORY_LIST,
            // whatever the page mode.
            if (pageController.Request["QUERY"] == "CATEGORY_LIST")
            {
                // The onload action depends on pageMode: LIST refreshes FORM_SELECTION through
                // formRefresh, and every other mode focuses the NAME field of FORM_SAVE.
                pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\"" + (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");
            }
            else
            {
                pageController.Write("<body class=\"AdminPage\"" + (pageMode == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').NAME.focus();}\"") + ">");
            }

            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

            //Retrieve the category name if we are in editing mode
            if (idCategory != -1)
            {
                // When an id is present (not -1), only the NAME column of that category is
                // fetched, for the edit-mode title.
                DataSet dsCategory;
                try
                {
                    dsCategory = categoriesManager.GetCategory(idCategory, new string[1] { "NAME" });
                }
                catch (Exception e)
                {
                    // Failures are rethrown as a plain Exception with the unexpected-error label,
                    // which ShowList and ShowForm catch in their generic handler.
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                }
                // Reads the first row, so the category must exist for the header to render.
                extraText = DataAccess.GetStringFieldValue(dsCategory.Tables[0].Rows[0], "NAME");
                dsCategory.Dispose();
            }

            //Back in folder list
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            // FORM_PROCESS carries QUERY CATEGORY_LIST and the category id under the field name
            // ID_FOLDER.
            pageController.RegisterHiddenField("QUERY", "CATEGORY_LIST");
            pageController.RegisterHiddenField("ID_FOLDER", idCategory);
            pageController.Write("</form>");

            // TITLE
            switch (pageMode)
            {
                    // List mode
                case "LIST":
                    // List mode shows only the list title, with no locator row.
                    propertyName = pageController.GetLabel("CategoryHeaderTitleCategoriesList");
                    break;

                    // Edit mode
                case "EDIT":
                    // Edit mode adds a locator link that submits FORM_FILTER, returning to the
                    // list with the current filter and sort values.
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Locator\">", false);
                    pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("CategoryHeaderExtraTitle") + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    // The fetched name is HTML-encoded here because propertyName is written into
                    // the title without further encoding.
                    propertyName = pageController.Server.HtmlEncode(extraText);
                    break;

                    // New mode
                case "NEW":
                    // New mode writes the same locator link as edit mode.
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Locator\">", false);
                    pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("CategoryHeaderExtraTitle") + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    // New mode uses a fixed label as the title, since there is no category name
                    // yet.
                    propertyName = pageController.GetLabel("CategoryHeaderTitleNewCategory");
                    break;
            }
            pageController.Write("<tr class=\"RowTitle\">");
            // For a pageMode other than LIST, EDIT or NEW, propertyName stays null and the title
            // cell is left empty.
            pageController.Write("<td class=\"Title\"><span class=\"Label\">" + propertyName + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Search fields
            pageController.Write("<table style=\"" + (showFilterFields ? "" : "display:none;")  +"\" class=\"Filter\" cellpadding=\"0\" cellspacing=\"0\">");
            // FORM_FILTER is written even when the filter table is hidden, since the list buttons,
            // edit links and locator links all submit it.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            pageController.RegisterHiddenField("QUERY", "CATEGORY_LIST");
            // SHOWLIST stays empty unless the OK button sets it to 'Y' just before submitting.
            pageController.RegisterHiddenField("SHOWLIST", string.Empty);
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ORDER", order);
            // ID_CATEGORY starts empty. The New button sets it to -1, and edit() fills it before
            // FORM_FILTER is submitted.
            pageController.RegisterHiddenField("ID_CATEGORY", string.Empty);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);

            // Rows
            pageController.Write("<tr>");
            pageController.Write("<td class=\"FormValue\" width=\"100%\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("CategoryFormHeaderFilterSearchOn") + "</span>", false);
            KeyedList filterFieldsList = new KeyedList();
            // The choices match the two fields ShowList accepts as a filter field.
            filterFieldsList.Add("NAME", pageController.GetLabel("CategoryFormHeaderFilterName"));
            filterFieldsList.Add("DESCRIPTION", pageController.GetLabel("CategoryFormHeaderFilterDescription"));
            pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >", false);
            pageController.BuildSelectOptions((IDictionary)filterFieldsList, filterField);
            pageController.Write("</select>", false);
            // The current filter value is HTML-encoded before being placed in the input's value
            // attribute.
            pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(filterValue) + "\" />", false);
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("CategoryFormHeaderFilterOkButton") + "\" onclick=\"document.getElementById('FORM_FILTER').SHOWLIST.value = 'Y'\" />", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"ExtraLine\">");
            pageController.Write("<td></td>");
            pageController.Write("</tr>");
            pageController.Write("</form>");
            pageController.Write("</table>");
        }

        /// <summary>
        /// Display the edition page
        /// </summary>
        /// <param name="pageController">Page controller</param>
        public static void ShowForm(PageController pageController)
        {

            // Process vars
            string name = null;
            string description = null;

            //CSRF token
            string csrfToken = pageController.GetDalviVioCsrfToken(true);

            //HTTP parameters
            int idCategory         = pageController.GetInt32HttpParameter("ID_CATEGORY", -1);
            // These values are only carried into FORM_SAVE, so Save can send the browser back with
            // the same filter, page and sort state.
            string filterField     = pageController.GetHttpParameter("FILTER_FIELD", "NAME");
            string filterValue     = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            string sortBy          = pageController.GetHttpParameter("SORTBY", "NAME");
            string order           = pageController.GetHttpParameter("ORDER", "ASC");
            int absolutePage       = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

            //Check that the user have access to the feature
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Same rights check as the other pages, before the head is written.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            //Create the managers
            Workflow.Processes.Design.CategoriesManager categoriesManager = new Workflow.Processes.Design.CategoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            //Check if we are creating a new category 
            bool editCategory = idCategory != -1;

            //Write the HTML Header
            pageController.BuildHtmlHeader(pageController.GetLabel("CategoryPageTitle"), false, false, false, "HTML 5", true, true, true, "");

            //Write the HTML Header meta data
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            // Same dialog assets as the list page, needed by $.confirm and the WFD_ALERT and
            // WFD_CONFIRM dialogs.
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            //HTML Header with JavaScript function
            pageController.Write("<script type=\"text/javascript\">");
            // verifCat runs from FORM_SAVE's onsubmit and blocks the post when it returns false.
            pageController.Write("function verifCat()");
            pageController.Write("{\t");
            
            // The NAME field is checked first with its two messages and the error dialog title,
            // each label encoded for a JavaScript string.
            pageController.Write("if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').NAME,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatName")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatBlankName")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
            pageController.Write("{");
            pageController.Write("      return false;");
            pageController.Write("}");
            
            // DESCRIPTION is only checked once NAME has passed, so at most one error is reported
            // per submit.
            pageController.Write("else if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').DESCRIPTION,\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatDescription")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorVerifCatBlankDescription")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\"))");
            pageController.Write("{");
            pageController.Write("      return false;");
            pageController.Write("}");
            
            pageController.Write("return true;");
            pageController.Write("}");
            
            // removeCategory asks for confirmation and, on OK, submits FORM_SAVE as a deletion.
            // Cancel does nothing.
            pageController.Write("function removeCategory() {");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ ");
            // DEL_REQUEST 'Y' is what makes Save treat this post as a deletion.
            pageController.Write("           document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            // NAME is reset to the stored NAME_ORIG value because Save's deletion path requires
            // CategoryNameExists(name). An edited but unsaved name would make that check fail.
            pageController.Write("           document.getElementById('FORM_SAVE').NAME.value = document.getElementsByName('NAME_ORIG')[0].value;");
            pageController.Write("           document.getElementById('FORM_SAVE').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ } ");
            pageController.Write("\t);");
            pageController.Write("}");
            pageController.Write("</script>");

            // Closed before ShowHeader writes the body tag.
            pageController.Write("</head>");

            //Write the page header
            try
            {
                // The mode follows editCategory. The filter table is hidden, but FORM_FILTER is
                // still written for the locator link.
                CategoryPages.ShowHeader(pageController, editCategory ? "EDIT" : "NEW", false);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
            }
            catch (AdministrationException e)
            {
                // AdministrationException messages are shown on their own, without the exception
                // object.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message);
                return;
            }
            catch (Exception e)
            {
                // Other failures, including ShowHeader's wrapped Exception, are shown with the
                // exception attached.
                pageController.WriteErrorMessage(pageController.GetLabel("AdministrationErrorTitle"), e.Message, e);
                return;
            }


            // Perform the category retrieving
            if (editCategory)
            {
                //Retrieve the category
                DataSet dsCategory;
                try
                {
                    // Fetches the name, description and usage of the edited category and reads the
                    // first row, so the id must exist.
                    dsCategory = categoriesManager.GetCategory(idCategory, new string[] { "NAME", "DESCRIPTION", "NB_UTILIZATION" });
                }
                catch (Exception e)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                    return;
                }
                DataRow drCategory = dsCategory.Tables[0].Rows[0];

                // Read returned category
                description = DataAccess.GetStringFieldValue(drCategory, "DESCRIPTION");
                name = DataAccess.GetStringFieldValue(drCategory, "NAME");
                DataAccess.GetInt32FieldValue(drCategory, "NB_UTILIZATION", 0);

                // Disposed once the name and description have been copied out.
                dsCategory.Dispose();
            }
            else
            {
                // New category -> ID = -1
                idCategory = -1;
            }

            // Write edit header table
            pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");

            // Edit or new category information
            if (editCategory)
            {
                // The information label is formatted with the category id in edit mode. New mode
                // shows an empty cell.
                pageController.Write("<td class=\"Information\">" + pageController.GetLabel("CategoryFormHeaderCategoryInformation", idCategory) + "</td>");
            }
            else
            {
                pageController.Write("<td class=\"Information\">&nbsp;</td>");
            }

            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Start form, go to save
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"javascript:return verifCat();\">", false);
            // QUERY CATEGORY_SAVE routes the post to Save. An ID_CATEGORY of -1 makes it an add,
            // and an empty DEL_REQUEST counts as no deletion.
            pageController.RegisterHiddenField("QUERY", "CATEGORY_SAVE");
            pageController.RegisterHiddenField("ID_CATEGORY", idCategory);
            pageController.RegisterHiddenField("DEL_REQUEST", string.Empty);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
            pageController.RegisterHiddenField("FILTER_FIELD", filterField);
            pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
            pageController.RegisterHiddenField("SORTBY", sortBy);
            pageController.RegisterHiddenField("ORDER", order);

            //FormBodyWrapper
            pageController.Write("<div id=\"FormBodyWrapper\">");

            // Body of the Form
            pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("CategoryFormBodyNameField") + "</span></td>");
            // The name is limited to 30 characters client-side and shown HTML-encoded only when
            // editing.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"NAME\" maxlength=\"30\" value=\"" + (editCategory ? pageController.Server.HtmlEncode(name) : string.Empty) + "\"/>");
            if (editCategory)
            {
                // NAME_ORIG keeps the stored name, so removeCategory can send it even after the
                // visible field has been changed.
                pageController.RegisterHiddenField("NAME_ORIG", name);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("CategoryFormBodyDescriptionField") + "</span></td>");
            // The description is limited to 255 characters client-side.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DESCRIPTION\" maxlength=\"255\" value=\"" + (editCategory ? pageController.Server.HtmlEncode(description) : string.Empty) + "\" /></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            //Load dynamicForm function
            pageController.Write("<script type = 'text/javascript'> dynamicForm(" + minFormBodyWrapper.ToString() + ")");
            pageController.Write("</script>");

            //FormBodyWrapper
            pageController.Write("</div>");

            // Footer of the form
            pageController.Write("<table class=\"FormFooter\">");
            pageController.Write("<tr>");

            //Create delete button if using the edit mode
            pageController.Write("<td class=\"Buttons\">", false);
            if (editCategory)
            {
                // In edit mode the save button submits FORM_SAVE normally. Save finds the mode
                // from ID_CATEGORY, not from the button name.
                pageController.Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("CategoryFormFooterSaveButton") + "\" />", false);
                // Delete is active only when CanDeleteCategory allows it. Save checks again before
                // deleting.
                if (categoriesManager.CanDeleteCategory(idCategory))
                {
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("CategoryFormFooterDelButton") + "\" onclick=\"removeCategory();\" />", false);
                }
                else
                {
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel("CategoryFormFooterDelButton") + "\" />", false);
                }
            }
            else
            {
                // New mode has only the add button, with no delete.
                pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("CategoryFormFooterAddButton") + "\" />", false);
            }
            pageController.Write("</td>");

            pageController.Write("</tr>");
            pageController.Write("</table>");

            //Close the form
            pageController.Write("</form>");

            // Hidden divs that the closing script turns into the alert and confirm dialogs.
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");

            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignConfirmButtonOK")) + "\";");
            // Unlike the list page, this page also defines the alert OK label and creates
            // WFD_ALERT.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignAlertButtonOK")) + "\";");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
        }
    }
}
