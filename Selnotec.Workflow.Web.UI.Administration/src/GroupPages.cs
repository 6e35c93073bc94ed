/*
 * Renders the administration pages for directory groups by writing HTML and inline script through
 * the PageController, and applies the changes those pages post back. ShowList and ShowForm both
 * call ShowHeader for the shared title row and filter form. The forms name the next request in a
 * QUERY field such as GROUP_LIST, GROUP_FORM or GROUP_SAVE. Save ends with a self-submitting form
 * that returns to the list or the edit form. Dialog pages (UserSelect, ShowVirtualGroupMembers,
 * QueryHelp) load inside a jQuery dialog owned by the parent page and drive it through
 * window.parent.$WFD_GROUP_LVL2. Filter, sort and paging values travel between requests only as
 * hidden fields, and the forms carry the CSRF token with them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Collections;
using System.Configuration;
using Selnotec.My.Text;
using Selnotec.My.Convertion;
using Selnotec.My.IO;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Web.UI;
using Selnotec.Security;
using Directories = Selnotec.Workflow.Directories;
using Selnotec.Workflow.Directories;
using Processes = Selnotec.Workflow.Processes;
using Workflow = Selnotec.Workflow;
using WorkflowDesign = Selnotec.Workflow.Processes.Design;


namespace Selnotec.Workflow.Web.UI.Administration
{
	/// <summary>
	/// Holds only static methods and no fields. All per-request state comes from the PageController
	/// argument and the posted parameters, so the methods can be called in any order without setup.
	/// </summary>
	public class GroupPages
	{
        /// <summary>
        /// Writes the body tag, the page title row and the filter form that the list and edit pages
        /// share. Any failure while looking up the group is rethrown, so callers can show it as an
        /// error and stop.
        /// </summary>
        private static void ShowHeader(PageController pageController, string status, bool showFilterFields, string wfgenCsrfToken)
        {
            // Stays null when status is none of LIST, EDIT or NEW. Concatenating null into the
            // title span yields an empty string, so the title row is still written, just blank.
            string strTitle = null;
            string groupName = null;


            // Retrieve the array of rows corresponding to the requested group
            DataSet datasetGroups;
            // These request values are not used for any lookup in this method. They are read so
            // the filter form can write them back as hidden fields and keep the user's paging and
            // sort across the next submit.
            int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            string strSortBy = pageController.GetHttpParameter("SORTBY","GROUPNAME");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            string strFilterField = pageController.GetHttpParameter("FILTER_FIELD", "GROUPNAME");
            string strFilterValue = pageController.GetHttpParameter("FILTER_VALUE");
            string strFilterType = pageController.GetHttpParameter("FILTER_TYPE");
            // A value of -1, including the default when ID_GROUP is absent, means no group is
            // looked up and groupName stays null. This is the NEW case.
            int intIdGroup = pageController.GetInt32HttpParameter("ID_GROUP", -1);

            // Each page method builds its own manager from the controller's provider name and
            // connection string. Nothing is shared between calls.
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // With no default directory the -1 fallback means "all directories". This matches the
            // first option of the directory select below.
            int defaultDirectoryId = directoriesManager.GetDefaultDirectoryId().GetValueOrDefault(-1);
            // Trace: with no FILTER_DIRECTORY posted and a default directory id of 3, the filter
            // becomes 3. If the browser posts -1 from the first select option, the filter is -1,
            // meaning all directories, even when a default exists.
            int intFilterDirectory = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", defaultDirectoryId);

            // When the groups are filtered by directory the groups order cannot be done by dirname it has to be by group name
            if (intFilterDirectory != -1)
            {
                // Only a DIRNAME sort is rewritten; other sort keys pass through unchanged.
                // ShowList applies the same rewrite, so the SORTBY hidden field written below
                // matches the order the list query actually uses.
                if (strSortBy == "DIRNAME")
                {
                    strSortBy = "GROUPNAME";
                }
            }
            
            // Keys are the FILTER_TYPE values ShowList tests: an empty key adds no type filter,
            // DIRECTORY keeps groups without a query, and QUERY keeps query-based groups. The same
            // list object is later cleared and refilled by BuildFilteredFields, so the type select
            // must be built from it before that call.
            KeyedList filterFields = new KeyedList {
				{"", pageController.GetLabel("GroupFormFilterTypeOptAll")},
				{"DIRECTORY", pageController.GetLabel("GroupFormFilterTypeOptDirectory")},
				{"QUERY", pageController.GetLabel("GroupFormFilterTypeOptQuery")}
			};
            
            
            //SHOWTITLE function Start
            if (pageController.Request["QUERY"] == "GROUP_LIST")
            {
                // Reads QUERY straight from the Request collection. On the list, onload refreshes
                // FORM_SELECTION. On form pages it focuses GROUPNAME inside FORM_SAVE, so any page
                // that calls this with a non-LIST status must contain a FORM_SAVE form with a
                // GROUPNAME field.
                pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\"" + (status == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').GROUPNAME.focus();}\"") + ">");
            }
            else
            {
                pageController.Write("<body class=\"AdminPage\"" + (status == "LIST" ? " onload=\"javascript:{formRefresh(document.getElementById('FORM_SELECTION'));}\"" : " onload=\"javascript:{document.getElementById('FORM_SAVE').GROUPNAME.focus();}\"") + ">");
            }
            // The header table opened here is closed only after the title row. A lookup failure
            // below therefore leaves it open when the caller writes its error message.
            pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

            if (intIdGroup != -1)
            {
                // Retrieve the array of rows corresponding to the requested group
                try
                {
                    // Only GROUPNAME is fetched, because the header needs nothing else. The false
                    // third argument matches the other read-only lookups; UserSelect passes true
                    // when it rewrites the relationship table.
                    datasetGroups = directoriesManager.GetGroup(intIdGroup, new string[] { "GROUPNAME" }, false);
                }
                catch (Exception e)
                {
                    // The message shown comes from a label, while the original failure is kept as
                    // the inner exception. The callers pass the wrapping exception to
                    // WriteErrorMessage.
                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
                }
                
                // If there is a result in the output, we continue the process
                DataRow rowGroup;
                // A missing group is raised as DirectoryAdministrationException. Callers show its
                // message directly rather than as an unexpected error.
                if (datasetGroups.Tables["GROUPS"].Rows.Count > 0)
                {
                    // Only the first row is used. A group id is expected to match at most one row.
                    rowGroup = datasetGroups.Tables["GROUPS"].Rows[0];
                }
                else
                {
                    // The dataset is disposed before throwing, because the exception leaves no
                    // path for the caller to reach it.
                    datasetGroups.Dispose();
                    throw new DirectoryAdministrationException(pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                }
                // The name is used only as the EDIT title and is HTML-encoded there.
                groupName = DataAccess.GetStringFieldValue(rowGroup, "GROUPNAME");
            }
            // Hidden fields are registered between the opening and closing form writes, the
            // pattern every form in this class follows.
            pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
            pageController.RegisterHiddenField("QUERY", "GROUP_LIST");
            pageController.RegisterHiddenField("ID_FOLDER", intIdGroup);
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            pageController.Write("</form>");
            pageController.Write("<tr class=\"Row\">");
            // Only EDIT and NEW add a locator row above the title. Its link submits FORM_FILTER to
            // go back to the list with the current filter.
            switch (status)
            {
                case "LIST":
                    strTitle = pageController.GetLabel("GroupHeaderTitleGroupsList");
                    break;
                case "EDIT":
                    // The link targets FORM_FILTER, which is written later in this same method.
                    // This works because the click can only happen after the whole page has
                    // loaded.
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Locator\">", false);
                    pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("GroupHeaderExtraTitle") + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    // The stored name is HTML-encoded, because group names are free text entered
                    // in the form.
                    strTitle = pageController.Server.HtmlEncode(groupName);
                    break;
                case "NEW":
                    pageController.Write("<tr class=\"Row\">");
                    pageController.Write("<td class=\"Locator\">", false);
                    // Same back link as EDIT, but with a javascript:void(0) href instead of "#".
                    // The onclick does the navigation in both cases.
                    pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('FORM_FILTER').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("GroupHeaderExtraTitle") + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("</tr>");
                    strTitle = pageController.GetLabel("GroupHeaderTitleNewGroup");
                    break;
            }

            pageController.Write("<tr class=\"RowTitle\">");
            // strTitle is inserted as is. The EDIT value is already encoded above, and the LIST
            // and NEW values are labels.
            pageController.Write("<td class=\"Title\"><span class=\"Label\">" + strTitle + "</span></td>");
            pageController.Write("</tr>");
            
            pageController.Write("</table>");
            
            //SHOWFILTERS function Start
            pageController.Write("<table style=\"" + (showFilterFields ? "" : "display:none;") + "\" class=\"Filter\" cellpadding=\"0\" cellspacing=\"0\">");
            // Any new filter submission resets paging to the first page.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_FILTER\" action=\"" + pageController.ScriptPath + "\" method=\"post\" onsubmit=\"document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value='1'\">", false);
            // FORM_FILTER is the form that reaches the list. The list buttons also reuse it to
            // open the group form by changing QUERY and ID_GROUP.
            pageController.RegisterHiddenField("QUERY", "GROUP_LIST");
            // Registered without a value. The filter button sets it to Y just before submitting.
            pageController.RegisterHiddenField("SHOWLIST");
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            // Reinitializes the parameters related to current paging
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
            // The filter datatype is fixed to TEXT for groups.
            pageController.RegisterHiddenField("FILTER_DATATYPE", "TEXT");
            // Registered without a value. Client code fills it before submitting: -1 from the New
            // button, or a row's id through edit() in the list.
            pageController.RegisterHiddenField("ID_GROUP");
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);

            // Listbox for the selection of a directory
            pageController.Write("<tr>");
            pageController.Write("<td class=\"FormLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupFormFilterDirectoryLabel") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"FormValue\">", false);
            // Changing the directory or the type resubmits at once and also goes back to page 1.
            pageController.Write("<select class=\"SelectSizable\" name=\"FILTER_DIRECTORY\" onchange=\"document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value='1';submit()\">", false);
            // The "all directories" option uses -1, the same sentinel ShowList and this method
            // treat as no directory filter.
            pageController.Write("<option value=\"-1\"" + (intFilterDirectory == -1 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("GroupFormFilterDirectoryOptAll") + "</option>", false);
            try
            {
                // The same local variable now holds the directories dataset. The group dataset
                // from above is no longer needed.
                datasetGroups = directoriesManager.GetDirectories(new string[] { "ID_DIRECTORY", "DIRNAME" });
            }
            catch (Exception e)
            {
                throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), e);
            }
            // Marks the option whose ID_DIRECTORY equals intFilterDirectory as selected, so the
            // select reflects the filter actually in effect, including the default-directory
            // fallback.
            pageController.BuildSelectOptions(datasetGroups.Tables["DIRECTORIES"], "ID_DIRECTORY", "DIRNAME", intFilterDirectory);

            pageController.Write("</select>", false);

            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupFormHeaderGroupType") + "</span>", false);
            pageController.Write("<select class=\"Select\" name=\"FILTER_TYPE\" onchange=\"document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value='1';submit()\">", false);
            // Built from the three type entries before filterFields is replaced. The posted
            // FILTER_TYPE picks the selected one.
            pageController.BuildSelectOptions(filterFields, strFilterType);
            pageController.Write("</select>", false);

            pageController.Write("<input class=\"CheckBox\" type=\"checkbox\" style=\"visibility:hidden\"\" />", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");

            pageController.Write("<tr>");
            pageController.Write("<td class=\"FormLabel\">", false);
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupFormHeaderFilterOn") + "</span>", false);
            pageController.Write("</td>");
            pageController.Write("<td class=\"FormValue\">", false);
            
            // Rebuilding fills the list with the searchable fields, replacing the type options it
            // held before. The list is then sorted by its labels for display.
            BuildFilteredFields(pageController, filterFields);
            // Sorting by value orders the searchable fields by their localized labels, so the
            // order follows the user's language rather than the column names.
            filterFields.Sort(KeyedListSortOrder.Value);
            pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >", false);
            // The select's option values are column names. ShowList accepts only these keys, so
            // the selected FILTER_FIELD passes its check.
            pageController.BuildSelectOptions(filterFields, strFilterField);
            pageController.Write("</select>", false);

            // The previous filter value is echoed back HTML-encoded, so a value containing quotes
            // or angle brackets cannot break out of the attribute.
            pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(strFilterValue) + "\" />", false);
            // These settings ensure the filter button always reaches the list with SHOWLIST set.
            pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("DirectoryFormFilterSubmitButton") + "\" onclick=\"QUERY.value='GROUP_LIST';SHOWLIST.value ='Y'\" />", false);
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"ExtraLine\">");
            pageController.Write("<td></td>");
            pageController.Write("</tr>");
            pageController.Write("</form>");
            pageController.Write("</table>");
            //SHOWFILTERS function End
        }

        /// <summary>
        /// Builds the create or edit form for one group. An ID_GROUP of -1 or none means a new
        /// group.
        /// </summary>
        public static void ShowForm(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            // Non-administrators get only the error message and return before any page header
	            // or CSRF token is produced.
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Stays 0 for a new group, and that value is written into the VIRTUAL_GROUP form. For
            // a new group, checkGroupQuery overwrites it with the directory chosen in the select
            // before posting.
            int directoryId = 0;
            int? defaultDirectoryId = null;
            string groupName = null;
            string directoryName = null;
            string groupDescription = null;
            string groupQuery = null;
            string email = null;
            // Not initialized here. Both branches of the isUpdate test below assign it, which the
            // compiler requires before its first read.
            string readOnly;
            string groupNumber = null;
            string adsPath = null;
            string adsCn = null;
            string adsDn = null;
            string objectSid = null;
            // Assigned in both branches below, like readOnly. For a new group it is null, and the
            // checkbox ignores it because it is pre-checked.
            string synchro;
            DateTime dateCreation;
            DateTime dateUpdate;
            DataSet dataset;
            // One token is obtained for the whole page and passed to ShowHeader and to every form
            // below, so each post back carries the same value.
            string wfgenCsrfToken = pageController.GetDalviVioCsrfToken(true);

            // Retrieve the identifier of the requested group
            int intIdGroup = pageController.GetInt32HttpParameter("ID_GROUP", -1);
            // Set the display page 
            int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
            // Defaults to NAME here rather than GROUPNAME. The value is only echoed into
            // FORM_REFRESH, so it affects nothing until the form reaches the list.
            string strSortBy = pageController.GetHttpParameter("SORTBY","NAME");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");
            // Filter the directories on the specific directory
            int intFilterDirectory = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", -1);

            WorkflowDirectoryDeletionRules wfRules = null;
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // The rules object shares the manager's connection settings. On this page it is only
            // used to decide whether the delete button is enabled.
            wfRules = new WorkflowDirectoryDeletionRules(directoriesManager);

            // Only exactly -1 counts as new here. Save treats any negative ID_GROUP as new.
            bool isUpdate = (intIdGroup != -1);

            if (!isUpdate)
            {
                // A new group defaults to the directory being filtered on, or else the configured
                // default. The value may stay null when neither exists.
                defaultDirectoryId = (intFilterDirectory != -1) ? intFilterDirectory : directoriesManager.GetDefaultDirectoryId();
            }

            pageController.BuildHtmlHeader(pageController.GetLabel("GroupPageTitle"), false, false, false, "HTML 5", true, true, true, "directories.groups");

            // dialog.js supplies openDialog, which the user selection, member list and query help
            // functions below call.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<script>");
            pageController.Write("var localStrings = [];"); 
            // Exposes the email validation message to client script under the key
            // ErrorValidateEmail.
            pageController.Write("localStrings['ErrorValidateEmail'] = \"" + pageController.GetLabel("GroupFormBodyEmailFieldError") + "\";"); 

            // Posts the typed query through the VIRTUAL_GROUP form into the hidden SHOW_TEST
            // iframe. The result appears as an alert from ShowVirtualGroupQuery. An all-blank
            // query, after trim, posts nothing.
            pageController.Write("function checkGroupQuery()");
            pageController.Write("{	");
            pageController.Write("	if (trim(document.getElementById('FORM_SAVE').DATASOURCE_QUERY.value)!='') {");
            pageController.Write("	  document.getElementById('VIRTUAL_GROUP').DATASOURCE_QUERY.value=document.getElementById('FORM_SAVE').DATASOURCE_QUERY.value;");
            // Only new groups post the chosen directory with a query test. Existing groups keep
            // the ID_DIRECTORY already written into the VIRTUAL_GROUP form.
            if (pageController.GetHttpParameter("ID_GROUP", "-1") == "-1")
            {
                pageController.Write("    document.getElementById('VIRTUAL_GROUP').ID_DIRECTORY.value=document.getElementById('FORM_SAVE').ID_DIRECTORY.options[document.getElementById('FORM_SAVE').ID_DIRECTORY.selectedIndex].value;");
            }
            pageController.Write("    document.getElementById('VIRTUAL_GROUP').submit();");
            pageController.Write("  }");
            pageController.Write("}");

            // Used as FORM_SAVE's onsubmit handler. Returning false cancels the submit. The three
            // labels are passed through FormatUnicodeStringToHexa because they sit inside
            // JavaScript string literals.
            pageController.Write("function checkGroupInformation()");
            pageController.Write("{");
            pageController.Write("	if(!checkFormFieldInformation(document.getElementById('FORM_SAVE').GROUPNAME, \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GroupFormBodyAlertUniqueGroupname")) + "\",\"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GroupFormBodyAlertGroupnameSpaceChar")) + "\", \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"))");
            pageController.Write("  {");
            pageController.Write("      return false;");
            pageController.Write("  }");
            pageController.Write("  return true;");
            pageController.Write("}");

            // Function for the modification of the users lists
            pageController.Write("function user_select_readOnly()");
            pageController.Write("{");
            // The window name 'ListWin' matches the target attribute of USERS_FORM and
            // VIRTUAL_GROUP_MEMBERS, so their responses render inside this dialog.
            pageController.Write("  openDialog(null, 'ListWin',400,320 , $WFD_GROUP_LVL2);");
            pageController.Write("  document.getElementById('VIRTUAL_GROUP_MEMBERS').QUERY.value='VIRTUAL_GROUP_MEMBERS';");
            pageController.Write("  document.getElementById('VIRTUAL_GROUP_MEMBERS').submit();");
            pageController.Write("  $WFD_GROUP_LVL2.dialog({minWidth: 400, minHeight: 350});");
            pageController.Write("}");

            // Posts USERS_FORM, which is written only for existing groups. The users row that
            // links here is likewise shown only for existing groups.
            pageController.Write("function user_select()");
            pageController.Write("{");
            // Minimal dimensions defined for usability reasons
            pageController.Write("    openDialog(null, 'ListWin',678,380 , $WFD_GROUP_LVL2);");
            pageController.Write("    document.getElementById('USERS_FORM').QUERY.value='GROUP_USERS';");
            pageController.Write("    document.getElementById('USERS_FORM').submit();");
	        pageController.Write("  $WFD_GROUP_LVL2.dialog({minWidth: 678, minHeight: 410});");
            pageController.Write("}");

            // Function for the help system of queries
            pageController.Write("function showQueryHelp()");
            pageController.Write("{");
            pageController.Write("  openDialog(null,'QueryHelp',420,610,$WFD_GROUP_LVL2,true);");
            pageController.Write("  document.getElementById('QUERY_HELP').submit();");
            pageController.Write("}");


			// Called from the user selection dialog after a save, as window.parent.refreshPage().
			// Re-posting FORM_REFRESH reloads this form with the same group id and list state, so
			// the member count is recomputed.
			pageController.Write("function refreshPage()");
			pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_REFRESH').submit();");
            pageController.Write("}");


            // $.confirm receives the message, the title, an OK callback and an empty cancel
            // callback. Only OK marks the form as a delete request and submits it.
            pageController.Write("function removeGroup() {");
            pageController.Write("  $.confirm( ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\" , ");
            pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\" ,");
            pageController.Write("      function(){ ");
            pageController.Write("          document.getElementById('FORM_SAVE').DEL_REQUEST.value='Y';");
            // Restores the stored name before deleting, because Save looks the group up by name.
            pageController.Write("          document.getElementById('FORM_SAVE').GROUPNAME.value = document.getElementsByName('GROUPNAME_ORIG')[0].value;");
            // Calling submit() from script does not fire the form's onsubmit handler, so
            // checkGroupInformation does not run for deletions.
            pageController.Write("          document.getElementById('FORM_SAVE').submit();");
            pageController.Write("      },");
            pageController.Write("      function(){ } ");
			pageController.Write("	);");
            pageController.Write("}");
            
            pageController.Write("</script>");

            pageController.Write("</head>");

            try
            {
                // A missing group or a lookup failure ends the page after the header attempt, with
                // the error message shown.
                ShowHeader(pageController, isUpdate ? "EDIT" : "NEW", false, wfgenCsrfToken);
            }
            catch (DirectoryAdministrationException ae)
            {
                // A DirectoryAdministrationException, raised when the group does not exist, shows
                // only its message. Other failures also pass the exception itself to
                // WriteErrorMessage.
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ae.Message);
                return;
            }
            catch (Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), e.Message, e);
                return;
            }
            
            if (isUpdate)
			{
				// Retrieve the array of rows corresponding to the requested group
                try
                {
                    // Fetches every column the form displays in one call. The false third argument
                    // matches the other read-only lookups in this class.
                    dataset = directoriesManager.GetGroup(
                            intIdGroup,
                            new string[] {"ID_DIRECTORY", "DIRNAME","GROUPNAME" ,"DESCRIPTION","DATASOURCE_QUERY","EMAIL","READONLY","SYNCHRO","GROUPNUMBER","GROUPS.ADS_PATH","ADS_CN","ADS_DN","OBJECTSID","DATE_CREATION","DATE_UPDATE"},
                            false
                        );
                }
                catch
                {
                    // Any lookup failure gives the generic unexpected-error message, and the
                    // exception itself is discarded.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }

				// If there is a result in the output, we continue the process
                DataRow groupRow;
                if (dataset.Tables["GROUPS"].Rows.Count > 0)
				{
                    groupRow = dataset.Tables["GROUPS"].Rows[0];
				}
				else
				{
					// The output is empty : the group does not exist in the database
                    dataset.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
				}

                // Get all interest fills in the group row
                directoryId = DataAccess.GetInt32FieldValue(groupRow, "ID_DIRECTORY", -1);
                directoryName = DataAccess.GetStringFieldValue(groupRow, "DIRNAME");
                groupName = DataAccess.GetStringFieldValue(groupRow, "GROUPNAME");
                groupDescription = DataAccess.GetStringFieldValue(groupRow, "DESCRIPTION");
                groupQuery = DataAccess.GetStringFieldValue(groupRow, "DATASOURCE_QUERY");
                email = DataAccess.GetStringFieldValue(groupRow, "EMAIL");
                // A value of exactly "Y" disables every input, hides the save and delete buttons,
                // and skips the member count further down.
                readOnly = DataAccess.GetStringFieldValue(groupRow, "READONLY");
                synchro = DataAccess.GetStringFieldValue(groupRow, "SYNCHRO");
                groupNumber = DataAccess.GetStringFieldValue(groupRow, "GROUPNUMBER");
                adsPath = DataAccess.GetStringFieldValue(groupRow, "ADS_PATH");
                adsCn = DataAccess.GetStringFieldValue(groupRow, "ADS_CN");
                adsDn = DataAccess.GetStringFieldValue(groupRow, "ADS_DN");
                objectSid = DataAccess.GetStringFieldValue(groupRow, "OBJECTSID");
                // Missing dates fall back to the current UTC time, so the formatted header always
                // has a value.
                dateCreation = DataAccess.GetDateTimeFieldValue(groupRow, "DATE_CREATION", DateTime.UtcNow);
                dateUpdate = DataAccess.GetDateTimeFieldValue(groupRow, "DATE_UPDATE", DateTime.UtcNow);
                // The dataset is disposed once the values are copied into locals. Only strings,
                // ints and dates are kept.
                dataset.Dispose();
			}
			else
			{
                directoryName = null;
                groupName = null;
                groupDescription = null;
                groupQuery = null;
                email = null;
                readOnly = null;
                synchro = null;
                groupNumber = null;
                adsPath = null;
                adsCn = null;
                adsDn = null;
                objectSid = null;
                // Already -1 on this path. Setting it again keeps every hidden ID_GROUP written
                // below at the new-group sentinel that Save recognizes.
                intIdGroup = -1;
                // The dates are not displayed for a new group. They are set only so both variables
                // are definitely assigned.
                dateCreation = DateTime.UtcNow;
                dateUpdate = DateTime.UtcNow;
            }

            pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            
            if (isUpdate)
            {
                // Stored times are UTC. They are converted to the user's local time and shown with
                // the short date pattern only, with no time of day.
                string dateCreationFormatted = pageController.FormatUtcToLocal(dateCreation, pageController.DateTimeFormat.ShortDatePattern);
                string dateUpdateFormatted = pageController.FormatUtcToLocal(dateUpdate, pageController.DateTimeFormat.ShortDatePattern);
                pageController.Write("<td class=\"Information\">" + pageController.GetLabel("GroupFormHeaderGroupInformation", intIdGroup) + " - " + pageController.GetLabel("GroupFormHeaderCreationDate", dateCreationFormatted) + " - " + pageController.GetLabel("GroupFormHeaderUpdatingDate", dateUpdateFormatted) + "</td>");
            }
            else
            {
                // A non-breaking space keeps the information row's height when there is nothing to
                // show.
                pageController.Write("<td class=\"Information\">&nbsp;</td>");
            }

            pageController.Write("</tr>");
            pageController.Write("</table>");

            if (isUpdate)
            {
                // Exists only for existing groups. It posts GROUP_USERS into the ListWin dialog
                // with the group and directory ids that UserSelect needs.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"USERS_FORM\" action=\"" + pageController.ScriptPath + "\" target=\"ListWin\">", false);
                pageController.RegisterHiddenField("QUERY", "GROUP_USERS");
                pageController.RegisterHiddenField("ID_GROUP", intIdGroup);
                pageController.RegisterHiddenField("ID_DIRECTORY", directoryId);
                pageController.RegisterHiddenField("DATASOURCE_QUERY", groupQuery);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
                pageController.Write("</form>");
            }

            // Target of refreshPage. It re-requests GROUP_FORM for the same group and carries the
            // list's paging, sort and filter values as they arrived.
            pageController.Write("<form style=\"margin:0px;\" id=\"FORM_REFRESH\" method=\"post\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "GROUP_FORM");
            pageController.RegisterHiddenField("ID_GROUP", intIdGroup);
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
            pageController.RegisterHiddenField("SORTBY", strSortBy);
            pageController.RegisterHiddenField("ORDER", strOrder);
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("FILTER_DATATYPE", pageController.GetHttpParameter("FILTER_DATATYPE"));
            pageController.RegisterHiddenField("FILTER_DIRECTORY", pageController.GetHttpParameter("FILTER_DIRECTORY"));
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            pageController.Write("</form>");

            // Posts into the hidden SHOW_TEST iframe, so testing a query never leaves the form
            // page.
            pageController.Write("<form style=\"margin:0px;\" id=\"VIRTUAL_GROUP\" method=\"post\" target=\"SHOW_TEST\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "SHOW_VIRTUAL_GROUP_QUERY");
            // Registered without a value. checkGroupQuery copies the textarea into it just before
            // posting.
            pageController.RegisterHiddenField("DATASOURCE_QUERY");
            pageController.RegisterHiddenField("ID_DIRECTORY", directoryId);
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            pageController.Write("</form>");

            pageController.Write("<form style=\"margin:0px;\" id=\"QUERY_HELP\" method=\"post\" target=\"QueryHelp\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY", "SHOW_QUERY_HELP");
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            pageController.Write("</form>");

            pageController.Write("<form style=\"margin:0px;\" id=\"VIRTUAL_GROUP_MEMBERS\" method=\"post\" target=\"ListWin\" action=\"" + pageController.ScriptPath + "\">", false);
            pageController.RegisterHiddenField("QUERY");
            pageController.RegisterHiddenField("ID_GROUP", intIdGroup);
            pageController.RegisterHiddenField("GROUPNAME", groupName);
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            pageController.Write("</form>");

            // The hidden target frame for VIRTUAL_GROUP. Its src starts as about:blank, and
            // ShowVirtualGroupQuery's output loads into it.
            pageController.Write("<iframe style=\"display:none\" name=\"SHOW_TEST\" src=\"about:blank\"></iframe>");

            // The main form. Its onsubmit runs checkGroupInformation, and it posts to GROUP_SAVE.
            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SAVE\" action=\"" + pageController.ScriptPath + "\"  onsubmit=\"return checkGroupInformation();\" >", false);
            
            pageController.RegisterHiddenField("QUERY", "GROUP_SAVE");
            pageController.RegisterHiddenField("ID_GROUP", intIdGroup);
            // Registered without a value. removeGroup sets it to Y, and any other value makes Save
            // treat the post as a create or update.
            pageController.RegisterHiddenField("DEL_REQUEST");
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);

            // Only existing groups carry a hidden ID_DIRECTORY. New groups post it from the
            // directory select below, so exactly one ID_DIRECTORY field exists in each case.
            if (isUpdate)
            {
                pageController.RegisterHiddenField("ID_DIRECTORY", directoryId);
            }

            // The list state is passed through to Save, which copies it into its redirect form so
            // the user returns to the same page, sort and filter.
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("FILTER_DATATYPE", pageController.GetHttpParameter("FILTER_DATATYPE"));
            pageController.RegisterHiddenField("FILTER_DIRECTORY", pageController.GetHttpParameter("FILTER_DIRECTORY"));
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
            pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY"));
            pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDER"));
            pageController.Write("<div id=\"FormBodyWrapper\">");
            pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\" >");
            // Display the directory 
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyDirectoryField") + "</span></td>");
            // The directory is fixed once a group exists. It is shown as text and posted from the
            // hidden field instead of a select.
            if (isUpdate)
            {
                pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + directoryName + "</span></td>");
                pageController.Write("</tr>");
            }
            else
            {
                pageController.Write("<td class=\"FieldValue\">", false);

                try
                {
                    // The same dataset variable is reused. For a new group it was never assigned,
                    // so nothing is overwritten.
                    dataset = directoriesManager.GetDirectories(new string[] { "ID_DIRECTORY", "DIRNAME" });
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
                   
                pageController.Write("<select name=\"ID_DIRECTORY\" class=\"Select\">", false);
                // The nullable default becomes -1 when neither a directory filter nor a configured
                // default exists.
                pageController.BuildSelectOptions(dataset.Tables["DIRECTORIES"], "ID_DIRECTORY", "DIRNAME", defaultDirectoryId.GetValueOrDefault(-1));
                pageController.Write("</select></td>");
                pageController.Write("</tr>");
            }

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyNameField") + "</span></td>");
            // Read-only groups render their fields disabled. Disabled fields are not posted, so
            // these groups get no save button further down.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"GROUPNAME\" maxlength=\"255\" minlength=\"1\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(groupName) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + "/>");
            if (isUpdate)
            {
                // Written as a hidden copy of the original name. removeGroup() copies it back into
                // GROUPNAME before a delete.
                pageController.RegisterHiddenField("GROUPNAME_ORIG", groupName);
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyDescriptionField") + "</span></td>");
            // Like the other text fields, the value is shown only for updates and is HTML-encoded.
            // A read-only group gets the disabled attribute.
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DESCRIPTION\" maxlength=\"255\" minlength=\"1\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(groupDescription) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");
            
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyQueryField"), false);
            pageController.Write("(<a href=\"javascript:{showQueryHelp();}\" class=\"Link\">" + pageController.GetLabel("GroupFormBodyHelp") + "</a>):</span></td>");
            // The stored query is shown as the saved, parsed text produced by Save, not the text
            // originally typed.
            pageController.Write("<td class=\"FieldValue\"><textarea class=\"InputText\" style=\"height:50px;\"" + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " name=\"DATASOURCE_QUERY\" maxlength=\"2000\">" + (isUpdate ? pageController.Server.HtmlEncode(groupQuery) : "") + "</textarea>", false);
            // The Test link runs checkGroupQuery, which posts whatever the textarea currently
            // holds, saved or not.
            pageController.Write("<a href=\"javascript:{checkGroupQuery();}\" class=\"Link Test\">" + pageController.GetLabel("GroupFormBodyTest") + "</a></td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyEmailField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"EMAIL\" name=\"EMAIL\" maxlength=\"255\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(email) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");
            // Groups saved from this form are always posted as not read-only.
            pageController.RegisterHiddenField("READONLY", "N");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyGroupNumberField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"GROUPNUMBER\" maxlength=\"255\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(groupNumber) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyAdsPathField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"ADS_PATH\" maxlength=\"255\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(adsPath) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyDisplayNameField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"ADS_CN\" maxlength=\"255\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(adsCn) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyDistinctiveNameField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><textarea class=\"InputText\" style=\"height:50px;\" name=\"ADS_DN\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " maxlength=\"255\" >" + (isUpdate ? pageController.Server.HtmlEncode(adsDn) : "") + "</textarea></td>");
            pageController.Write("</tr>");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodySystemIdentifierField") + "</span></td>");
            pageController.Write("<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"OBJECTSID\" maxlength=\"255\" value=\"" + (isUpdate ? pageController.Server.HtmlEncode(objectSid) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
            pageController.Write("</tr>");

            if (isUpdate)
            {
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodyUsersField") + "</span></td>");
                pageController.Write("<td class=\"FieldValue\" style=\"padding-left:3px\">", false);
                // A group with a stored query opens the read-only member list. Other groups open
                // the editable user selector.
                pageController.Write(groupQuery != null ? "<a class=\"Link\" href=\"javascript:user_select_readOnly();\"><div id=\"DIV_NB_USERS\">" : "<a class=\"Link\" href=\"javascript:user_select();\"><div id=\"DIV_NB_USERS\">", false);
                // The member count is computed only for groups that are not read-only.
                if (readOnly != "Y")
                {
                    int intNbUsers;
                    try
                    {
                        // A failure here ends the page in the middle of the form, after the error
                        // message.
                        intNbUsers = directoriesManager.CountGroupUsers(intIdGroup);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    // Zero uses the dedicated _0 label. Any other count goes through
                    // GetCountedLabel, so for example 1 and 12 can use different wording.
                    pageController.Write(intNbUsers == 0 ? pageController.GetLabel("GroupFormBodyAssociatedUsers_0") : pageController.GetCountedLabel("GroupFormBodyAssociatedUsers", intNbUsers));
                }
                pageController.Write("</div></a></td>");
                pageController.Write("</tr>");
            }

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("GroupFormBodySynchronizedField") + "</span></td>");
            // New groups start with synchronization checked. Existing groups reflect their stored
            // flag.
            pageController.Write("<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" name=\"SYNCHRO\" value=\"Y\"" + (readOnly == "Y" ? "disabled=\"disabled\"" : "") + ((isUpdate && synchro == "Y") || !isUpdate ? "checked=\"checked\"" : "") + " />");
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupFormBodySynchronizedFieldText") + "</span>");
            pageController.Write("</td></tr>");

            pageController.Write("</table>");
            pageController.Write("<script type = 'text/javascript'> dynamicForm(" + 200 + ")");
            pageController.Write("</script>");
            pageController.Write("</div>");
            pageController.Write("<table class=\"FormFooter\">");
            pageController.Write("<tr>");
            pageController.Write("<td class=\"Buttons\">", false);

            // Read-only groups get a fixed English notice in place of the buttons, so the form
            // cannot be submitted from the page.
            if (readOnly == "Y")
            {
                pageController.Write("<span>This group is not updatable</span>");
            }
            else
            {
                if (isUpdate)
                {
                    // Submits FORM_SAVE through the normal submit path, so checkGroupInformation
                    // runs first.
                    pageController.Write("<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("GroupFormFooterSaveButton") + "\" />", false);
                    // When the deletion-rules check is enabled, the delete button is disabled for
                    // groups the rules protect. Otherwise deletion is always offered.
                    if (ConfigurationManager.AppSettings["AdministrationEnableDeletionRulesCheck"] == "Y")
                    {
                        // Rules are checked per group while the page is built. Save still calls
                        // TryToDeleteGroup with the same rules, so a group that becomes protected
                        // later is not deleted.
                        if(wfRules.IsGroupDeletionAllowed(intIdGroup))
                        {
                            pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" onclick=\"removeGroup();\" />", false);
                        }
                        else
                        {
                            // The disabled button has no onclick, so removeGroup cannot be reached
                            // for protected groups.
                            pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" disabled=\"disabled\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" />", false);
                        }
                    }
                    else
                    {
                        pageController.Write("<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" onclick=\"removeGroup();\" />", false);
                    }
                }
                else
                {
                    // New groups get only a save button. There is nothing to delete yet.
                    pageController.Write("<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("GroupFormFooterSaveButton") + "\" />", false);
                }
            }
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("</form>");
            
            // WFD_DELEGATION_LVL2 is the element the script below turns into the $WFD_GROUP_LVL2
            // dialog that hosts ListWin and QueryHelp.
            pageController.Write("<div id=\"WFD_DELEGATION_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");
         
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            // Button captions for the dialog scripts, stored in LabelsPopup under fixed keys. The
            // labels are passed through FormatUnicodeStringToHexa because they sit inside
            // JavaScript strings.
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            pageController.Write("  LabelsPopup[\"UserSelectPageTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserSelectPageTitle")) + "\";");
            // The dialogs are created after the page markup, because the JavaScript functions
            // above open $WFD_GROUP_LVL2 by name.
            pageController.Write("  $WFD_GROUP_LVL2 = $(\"#WFD_DELEGATION_LVL2\").dialog({ autoOpen : false });");
            // Alert and confirm dialogs are created closed, with autoOpen false, and opened only
            // when code asks for them.
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Counts how many users a query would match and reports the number in an alert. It runs in
        /// a hidden iframe, so every outcome is shown through WriteAlert.
        /// </summary>
        public static void ShowVirtualGroupQuery(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            // Non-administrators receive the error message inside the hidden iframe, so no
	            // count is computed.
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // This page does not call BuildHtmlHeader, so it loads jQuery and the dialog script
            // itself before anything that shows an alert.
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "jquery.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
            pageController.Write("<script>overideAlertWithJQueryDialog();</script>");

            // DalviVio CSRF TOKEN VALIDATION
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteAlert("Security CSRF Detection: The DalviVio CSRF token is missing or invalid!");
                return;
            }

            int intCount;
            // Without a posted directory, -1 is passed to the count.
            int intIdDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            string strGroupQuery = pageController.GetHttpParameter("DATASOURCE_QUERY");
            // Passed to the count call to collect duplicated-property details. This method never
            // reads it afterwards.
            Hashtable hashtablePropertiesDuplicated = new Hashtable();

			// An empty query skips validation and still goes through parsing and counting below.
			if ((! string.IsNullOrEmpty(strGroupQuery)) && (!DirectoriesManager.IsVirtualGroupQueryValid(strGroupQuery)))
			{
				// A syntactically rejected query shows the bad-query alert with the error dialog
				// title and stops before anything is parsed.
				pageController.WriteAlert( pageController.GetLabel("JavaScriptAlertBadDataSourceQuery"), pageController.GetLabel("ProcessDialogTitleError"));
                return;
			}

			try
			{
				// The query is parsed before counting. Any failure while counting is reported as a
				// bad query, not as an unexpected error.
				intCount = directoriesManager.CountVirtualGroupRelationships(
						intIdDirectory, 
						DirectoriesManager.ParseVirtualGroupQuery(strGroupQuery),	
						hashtablePropertiesDuplicated
						);
			}
			catch
			{
				pageController.WriteAlert( pageController.GetLabel("JavaScriptAlertBadDataSourceQuery"), pageController.GetLabel("ProcessDialogTitleError"));
                return;
			}

            // The count goes through GetCountedLabel so the message can vary with the number. A
            // count of 0 still shows an alert.
            pageController.WriteAlert(pageController.GetCountedLabel("InformationCheckNumberOfVirtualGroupMembers", intCount), pageController.GetLabel("ProcessDialogTitleMessage"));
		}


        public static void QueryHelp(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Unlike ShowForm, this dialog page passes true as the second header argument.
            pageController.BuildHtmlHeader(pageController.GetLabel("QueryHelpPageTitle"), true, false, false, "HTML 5", true);

            pageController.Write("<script>");
            // Renames the parent's dialog, so this page only works inside the frame opened by
            // showQueryHelp on the group form.
            pageController.Write("window.parent.$WFD_GROUP_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("QueryHelpPageTitle") + "\");");
            pageController.Write("</script>");

            pageController.Write("<body class=\"AdminDialogPage QueryHelp\">");
            pageController.Write("<table class=\"Header\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
            
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpHeaderTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            
            pageController.Write("<div class=\"DivContentBody\">");

            pageController.Write("<table class=\"ContentHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpMacrosPanelHeaderAvailableFields") + "</span></td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpMacrosPanelHeaderDefinition") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentBody\" style=\"width:100%\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The field names in the left column are written as literal text and are not
            // localized. Only their descriptions come from labels.
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">LASTNAME</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyLastName") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">FIRSTNAME</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyFirstName") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMAIL</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyEmail") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PHONE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyTelephone") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">MOBILE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyMobile") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PAGER</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyPager") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">FAX</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyFax") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">OFFICE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyOffice") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">DEPARTMENT</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyDepartment") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">COMPANY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyCompany") + "</span></td>");
            pageController.Write("</tr>"); 
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">JOBTITLE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyJobTitle") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">PERSONALTITLE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyPersonalTitle") + "</span></td>");
            pageController.Write("</tr>");  
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMPLOYEENUMBER</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyEmployeeNumber") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">EMPLOYEETYPE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyEmployeeType") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">POSTALADDRESS</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyPostalAddress") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">POSTALCODE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyZipCode") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">CITY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyCity") + "</span></td>");
            pageController.Write("</tr>"); 
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">STATE</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyState") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">COUNTRY</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\" style=\"margin-left: 3px;\">" + pageController.GetLabel("QueryHelpFormBodyCountry") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentHeader\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpMacrosPanelHeaderAvailableMacros") + "</span></td>");
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpMacrosPanelHeaderDefinition") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            pageController.Write("<table class=\"ContentBody\" style=\"width:100%\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            // The only macro listed. Its description label explains how a query refers to another
            // group's members.
            pageController.Write("<td class=\"CellLabel\"><span class=\"Label\">{ISMEMBER(groupname)}</span></td>");
            pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("QueryHelpFormBodyGetGroupNameMembers") + "</span></td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // Closes cells and a table that this method never opened.
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</div>");

            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Lists the members of a group read-only, ordered by last name and then first name.
        /// </summary>
        public static void ShowVirtualGroupMembers(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            DataSet datasetUsers;
            // A missing ID_GROUP gives -1, and the equality filter below then uses -1.
            int intIdGroup = pageController.GetInt32HttpParameter("ID_GROUP", -1);
            string strGroupName = pageController.GetHttpParameter("GROUPNAME");
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            // The member list is filtered on ID_GROUP alone, with no directory or archive filter.
            filters.Add(new FilterCriteria("ID_GROUP", intIdGroup, ComparisonOperators.Equals));

            //ORDER
    		KeyedList orderFields = new KeyedList { 
				{"LASTNAME", "ASC"},
				{"FIRSTNAME", "ASC"} 
			};

            // Passes true as the second header argument, like the other dialog pages in this
            // class.
            pageController.BuildHtmlHeader(pageController.GetLabel("VirtualGroupMembersPageTitle"), true, false, false, "HTML 5", true);

            pageController.Write("<script>");
            // Retitles the parent dialog, so the page must be loaded inside ListWin from the group
            // form.
            pageController.Write("window.parent.$WFD_GROUP_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("VirtualGroupMembersPageTitle") + "\");");
            pageController.Write("</script>");

            pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">");
            pageController.Write("<table class=\"Header\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("GroupShowVirtualGroupMembersHeaderTitle") + "</span></td></tr>");
            pageController.Write("</table>");

            pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
            pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
            pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight\">");
            pageController.Write("<table cellpadding=\"0\" cellspacing=\"0\">");
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"CellLabel WithSelectBox DynamicHeight\">", false);
            
            try
            {
                // A page index and size of 0 are passed here. Save uses the same pair when it
                // fetches every matching group at once.
                datasetUsers = directoriesManager.GetUsers(0, 0, new[] {"ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME", "ID_GROUP"}, orderFields, filters);
            }
            catch
            {
                // On failure a single "No result" option is written and the page ends without a
                // footer or close button.
                pageController.Write("<option>No result</option>");
                return;
            }

            // A multi-select is used only as a scrollable display. This page has no form or save
            // action.
            pageController.Write("<select style=\"width:265px\" class=\"Select\" multiple=\"multiple\" size=\"13\" name=\"LIST_ITEM\">", false);
            // Columns FIRSTNAME, LASTNAME and USERNAME fill {0}, {1} and {2}. With a pattern "{0}
            // {1}" an option reads "First Last (username)".
            pageController.BuildSelectOptions(datasetUsers.Tables["USERS"], "ID_USER", new string[] { "FIRSTNAME", "LASTNAME", "USERNAME" }, pageController.GetLabel("FullNamePattern") + " ({2})", String.Empty);
            // Disposed right after the options are written, since the page needs no rows after
            // that.
            datasetUsers.Dispose();
            pageController.Write("</select></td>");
            pageController.Write("</tr>");
            
            pageController.Write("</table>");
            pageController.Write("</div>");
            pageController.Write("</div>");
            pageController.Write("</div>");

            pageController.Write("<table class=\"Footer\" cellspacing=\"0\" cellpadding=\"0\">");
            pageController.Write("<tr class=\"Row\"><td class=\"Cell\">");
            // Closes the parent's dialog instead of navigating, leaving the group form as it was.
            pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("GroupShowVirtualGroupMembersFooterCloseButton") + "\" onclick=\"window.parent.$WFD_GROUP_LVL2.dialog('close');\"></input>");
            pageController.Write("</td></tr>");
            pageController.Write("</table>");
            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Defines the fields the list may be filtered on. ShowList also uses this list to reject
        /// any other FILTER_FIELD, so a new searchable column must be added here.
        /// </summary>
        public static void BuildFilteredFields(PageController pageController, KeyedList filterFields)
        {
            // The list is cleared first, so a caller's existing entries are replaced, not appended
            // to.
            filterFields.Clear();

            // Each key is a GROUPS column name and each value is the label shown in the filter
            // select. There are nine keys in total.
            filterFields.Add("GROUPNAME", pageController.GetLabel("GroupFormHeaderFilterSearchOnName"));
            filterFields.Add("DESCRIPTION", pageController.GetLabel("GroupFormHeaderFilterSearchOnDescription"));
            filterFields.Add("DATASOURCE_QUERY", pageController.GetLabel("GroupFormHeaderFilterSearchOnQuery"));
            filterFields.Add("EMAIL", pageController.GetLabel("GroupFormHeaderFilterSearchOnEmail"));
            filterFields.Add("GROUPNUMBER", pageController.GetLabel("GroupFormHeaderFilterSearchOnGroupCode"));
            filterFields.Add("ADS_PATH", pageController.GetLabel("GroupFormHeaderFilterSearchOnAdsPath"));
            filterFields.Add("ADS_CN", pageController.GetLabel("GroupFormHeaderFilterSearchOnDispName"));
            filterFields.Add("ADS_DN", pageController.GetLabel("GroupFormHeaderFilterSearchOnDistinctName"));
            filterFields.Add("OBJECTSID", pageController.GetLabel("GroupFormHeaderFilterSearchOnSystemId"));
        }

        /// <summary>
        /// Renders one page of groups with the filter, sort and paging values taken from the
        /// request.
        /// </summary>
        public static void ShowList(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Starts null so the catch below can dispose it with ?. when the first GetGroups call
            // fails.
            DataSet datasetGroups = null;
            // One token is reused for every form on the list page, including the ShowHeader forms.
            string wfgenCsrfToken = pageController.GetDalviVioCsrfToken(true);

            //Retrieve directory id to get groups from
            int intIdDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);

            // Set the display page 
            int intAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);

            // Sort properties
            string strSortBy = pageController.GetHttpParameter("SORTBY","GROUPNAME");
            string strOrder = pageController.GetHttpParameter("ORDER", "ASC");

            // Filter properties
            string strFilterField = pageController.GetHttpParameter("FILTER_FIELD", "GROUPNAME");
            string strFilterValue = pageController.GetHttpParameter("FILTER_VALUE");
            string strFilterType = pageController.GetHttpParameter("FILTER_TYPE");

            // Carries the message Save built for groups or users it could not change. It is shown
            // through the error icon and re-posted with the selection form.
            string strError = pageController.GetHttpParameter("DELETE_ERROR_MSG");

            // How many rows are displayed per page
            int intGroupsByPage = pageController.AdministrationListPageSize;

            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            int defaultDirectoryId = directoriesManager.GetDefaultDirectoryId().GetValueOrDefault(-1);
            // Without an explicit FILTER_DIRECTORY the list opens on the default directory. When
            // there is no default directory, the -1 fallback means all directories.
            int intFilterDirectory = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", defaultDirectoryId);

            // Filter the result as requested and add the list resulting from the query to the display
            if (!string.IsNullOrEmpty(strFilterValue))
            {
                // A fresh list built only for checking the posted field name. It is never
                // displayed here.
                KeyedList filterFields = new KeyedList();
                BuildFilteredFields(pageController, filterFields);

                // The filter field becomes a column name inside an UPPER(...) expression, so only
                // the fields listed by BuildFilteredFields are accepted. Anything else stops the
                // page with an error.
                if (! filterFields.Contains(strFilterField))
                {
					pageController.WriteErrorMessage(pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldErrorTitle"), pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldError", strFilterField));
                    return;
                }

                // The value is upper-cased and compared against the upper-cased column, which
                // makes the match case-insensitive.
                filters.Add(new FilterCriteria(strFilterField, strFilterValue.ToUpper(), "UPPER(" + strFilterField + ")", ComparisonOperators.Like));
            }

            // FILTER_TYPE "QUERY" keeps only query-based groups (non-null query). "DIRECTORY"
            // keeps only groups with a null query. Any other value adds no type filter.
            if (! string.IsNullOrEmpty(strFilterType) && strFilterType == "QUERY")
            {
                // Any FILTER_TYPE other than exactly "QUERY" or "DIRECTORY", including an empty
                // one, leaves both group kinds in the list.
                filters.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNotNull));
            }
            else if (! string.IsNullOrEmpty(strFilterType) && strFilterType == "DIRECTORY")
            {
                filters.Add(new FilterCriteria("DATASOURCE_QUERY", ComparisonOperators.IsNull));
            }

            bool showDirectory = false;
            // A directory filter hides the directory column. The same flag forces a DIRNAME sort
            // back to GROUPNAME below.
            if (intFilterDirectory != -1)
            {
                showDirectory = true;
                // The directory criterion is added to the same collection used by both CountGroups
                // and GetGroups, so the count and the rows always agree.
                filters.Add(new FilterCriteria("ID_DIRECTORY", intFilterDirectory, ComparisonOperators.Equals));
            }

            // ID_DIRECTORY is a separate filter from FILTER_DIRECTORY. It is applied only when
            // positive, so -1 or 0 adds nothing.
            if (intIdDirectory > 0)
            {
                // When both are set, two ID_DIRECTORY equality criteria are added. They match rows
                // only when the two ids are equal.
                filters.Add(new FilterCriteria("ID_DIRECTORY", intIdDirectory, ComparisonOperators.Equals));
            }

            // When the groups are filtered by directory the groups order cannot be done by dirname it has to be by group name
            if (showDirectory)
            {
                if (strSortBy == "DIRNAME")
                {
                    strSortBy = "GROUPNAME";
                }
            }

            //CONTENT HEADER 
            pageController.BuildHtmlHeader(pageController.GetLabel("GroupPageTitle"), false, false, false, "HTML 5", true, true, true);
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

            pageController.Write("<script type=\"text/javascript\">");
            // Switches to the user list through FORM_REDIRECT, filtered on the row's directory and
            // group. It is called from the member-count link of each row.
            pageController.Write("function editUser(groupId, dirId)");
            pageController.Write("{");
            pageController.Write("  document.getElementById('FORM_REDIRECT').QUERY.value='USER_LIST';");
            pageController.Write("  document.getElementById('FORM_REDIRECT').FILTER_DIRECTORY.value=dirId;");
            pageController.Write("  document.getElementById('FORM_REDIRECT').ID_GROUP.value=groupId;");
            pageController.Write("  document.getElementById('FORM_REDIRECT').submit();");
            pageController.Write("}");

            // Sets which handler the selection form posts to and which bulk flag Save sees, then
            // asks for confirmation before submitting.
            pageController.Write("function activateSelectedGroupMembers(theSaveFunction, message) {");
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = theSaveFunction;");
            // Marks the bulk activation that Save checks. QUERY is set to GROUP_SAVE by the button
            // that calls this function.
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_ACTIVATE_REQUEST.value = 'Y';");
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'), message, '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GroupListHeaderActivateLink")) + "');");
            pageController.Write("}");

            pageController.Write("function deactivateSelectedGroupMembers(theSaveFunction, message) {");
            pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = theSaveFunction;");
            // Same as activation but sets MULTI_DEACTIVATE_REQUEST. Save tests activation first,
            // and only one flag is set per click.
            pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEACTIVATE_REQUEST.value = 'Y';");
            pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'), message,'" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("GroupListHeaderDeactivateLink")) + "');");
            pageController.Write("}");

            pageController.Write("</script>");

            pageController.Write("</head>");
   
            // Header of the page
            try
            {
                // Passes LIST with the filters shown. The header must come before the count,
                // because its forms (FORM_FILTER) are used by the buttons written below.
                ShowHeader(pageController, "LIST", true, wfgenCsrfToken);
            }
            catch (DirectoryAdministrationException ae)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ae.Message);
                return;
            }
            catch (Exception e)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), e.Message, e);
                return;
            }

            // Compute the total number of groups from the database
            int intCount;
            try
            {
                // Counted with the exact filter collection used for the fetch. A count of 0 sends
                // the page down the empty-list branch.
                intCount = directoriesManager.CountGroups(filters);
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                return;
            }

            // If there is no group to display
            if (intCount == 0)
            {
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                // Opens the group form for a new group by reusing FORM_FILTER with QUERY
                // GROUP_FORM and ID_GROUP -1. The list state in that form then travels to
                // ShowForm.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='GROUP_FORM';document.getElementById('FORM_FILTER').ID_GROUP.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("GroupMenuNewGroup") + "\"/></td>");
                // Refreshing resets to page 1, while the filter, sort and directory values stay in
                // FORM_FILTER.
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='GROUP_LIST';document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value='1';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("GroupMenuRefreshGroupsList") + "\"/></td>");
                pageController.Write("<td class=\"Counter\">");
                pageController.Write("<span class=\"Label\">" + pageController.GetLabel("GroupListHeaderGroupsFound_0") + "</span>");
                //Licence
                if (!pageController.LicenseProperties.IsTrial)
                {
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (pageController.IsAdministratorsLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr005") + "</span>");
                        }
                    }
                    else
                    {
                        if (pageController.IsRequestersLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr002") + "</span>");
                        }
                        else if (pageController.IsFullUsersLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr001") + "</span>");
                        }
                    }
                }
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                
                pageController.Write("<section>");
                
                pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
                pageController.Write("<script type = 'text/javascript'> dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList \" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr>");

                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");
                pageController.Write("<div>");
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\"/>");
                pageController.Write("</div>");
                pageController.Write("</th>");

                if (showDirectory)
                {
                    // Column widths are set only in this empty-state header. When the directory
                    // column is hidden, the name and description columns get its space.
                    pageController.ShowListCellHeaderHome("DATASOURCE_QUERY", pageController.GetLabel("GroupListBodyCellHeaderType"), "45px", strOrder, strSortBy, "CellHeader");
                    pageController.ShowListCellHeaderHome("GROUPNAME", pageController.GetLabel("GroupListBodyCellHeaderName"), "300px", strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("GROUPS.DESCRIPTION", pageController.GetLabel("GroupListBodyCellHeaderDescription"), "455px", strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("NB_USERS", pageController.GetLabel("GroupListBodyCellHeaderUsers"), "100px", strOrder, strSortBy, null);
                }
                else
                {
                    pageController.ShowListCellHeaderHome("DATASOURCE_QUERY", pageController.GetLabel("GroupListBodyCellHeaderType"), "45px", strOrder, strSortBy, "CellHeader");
                    pageController.ShowListCellHeaderHome("GROUPNAME", pageController.GetLabel("GroupListBodyCellHeaderName"), "250px", strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("GROUPS.DESCRIPTION", pageController.GetLabel("GroupListBodyCellHeaderDescription"), "355px", strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("NB_USERS", pageController.GetLabel("GroupListBodyCellHeaderUsers"), "100px", strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("DIRNAME", pageController.GetLabel("GroupListBodyCellHeaderDirectoryName"), "150px", strOrder, strSortBy, null);
                }
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");

                pageController.Write("</section>");
            }
            else
            {
                pageController.Write("<table class=\"Menu\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='GROUP_FORM';document.getElementById('FORM_FILTER').ID_GROUP.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("GroupMenuNewGroup") + "\"/></td>");
                pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='GROUP_LIST';document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value='1';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("GroupMenuRefreshGroupsList") + "\"/></td>");
                pageController.Write("<td class=\"Item\">");
                // The bulk buttons all start disabled, and the row checkboxes call
                // enableDeleteButton on click. Each button posts FORM_SELECTION to GROUP_SAVE
                // after a confirmation.
                pageController.Write("<input type=\"button\" id=\"listDeleteBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"activateSelectedGroupMembers('GROUP_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmGroupMembersActivation")) + "')\" value=\"" + pageController.GetLabel("GroupListHeaderActivateLink") + "\"/>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Item\">");
                pageController.Write("<input type=\"button\" id=\"listActivateBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"deactivateSelectedGroupMembers('GROUP_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmGroupMembersDeactivation")) + "')\" value=\"" + pageController.GetLabel("GroupListHeaderDeactivateLink") + "\"/>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Item\">");
                // Deletion goes through deleteSelectedItemsJQuery with GROUP_SAVE, a confirmation
                // prompt and a title. The prompt and title are passed through
                // FormatUnicodeStringToHexa.
                pageController.Write("<input type=\"button\" id=\"listDeactivateBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"deleteSelectedItemsJQuery('GROUP_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmGroupDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "')\" value=\"" + pageController.GetLabel("GroupListHeaderDeleteLink") + "\"/>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Counter\">");
                pageController.Write("<span class=\"Label\">" + pageController.GetCountedLabel("GroupListHeaderGroupsFound", intCount) + "</span>");
                //Licence
                if (!pageController.LicenseProperties.IsTrial)
                {
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (pageController.IsAdministratorsLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr005") + "</span>");
                        }
                    }
                    else
                    {
                        if (pageController.IsRequestersLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr002") + "</span>");
                        }
                        else if (pageController.IsFullUsersLicenseFailed())
                        {
                            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr001") + "</span>");
                        }
                    }
                }
                pageController.Write("</td>");

                // Compute the total number of pages
                int intNumberPages;

                // A single sort key from SORTBY and ORDER. Column header clicks change these
                // through ShowListCellHeaderHome.
                KeyedList orderByFields = new KeyedList { 
				    {strSortBy, strOrder}
			    };

                try
                {
                    intNumberPages = pageController.CountPages(intCount);
                    // Clamps a stale page number to the last page. Example: 25 groups at 10 per
                    // page give 3 pages, so a request for page 5 becomes page 3. With 0 pages this
                    // branch is never reached, because a count of 0 takes the empty-list path
                    // above.
                    if (intNumberPages < intAbsolutePage)
                    {
                        intAbsolutePage = intNumberPages;
                    }
                    // Fetches only the page in view, with the columns the rows display. NB_USERS
                    // is part of the result, so no per-row count query is needed.
                    datasetGroups = directoriesManager.GetGroups(
                                        intAbsolutePage, 
                                        intGroupsByPage, 
                                        new string[] { "ID_GROUP", "GROUPNAME", "DESCRIPTION", "DATASOURCE_QUERY", "NB_USERS", "ID_DIRECTORY", "DIRNAME" },
                                        orderByFields, 
                                        filters
                                   );
                    
                    // A page past the end can come back empty when rows were removed between the
                    // count and the fetch. Stepping back one page keeps the list from showing an
                    // empty table. Example: 21 groups at 10 per page, page 3 asked, and one group
                    // deleted meanwhile gives an empty page 3, so page 2 is loaded.
                    if (datasetGroups.Tables["GROUPS"].Rows.Count == 0 && intAbsolutePage > 1)
                    {
                        intAbsolutePage--;
                        datasetGroups = directoriesManager.GetGroups(
                                        intAbsolutePage, 
                                        intGroupsByPage, 
                                        new string[] { "ID_GROUP", "GROUPNAME", "DESCRIPTION", "DATASOURCE_QUERY", "NB_USERS", "ID_DIRECTORY", "DIRNAME" },
                                        orderByFields, 
                                        filters
                                   );
                    }
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    // The dataset can be null here when the first fetch threw, so the
                    // null-conditional dispose is needed.
                    datasetGroups?.Dispose();
                    return;
                }

                //Error Message display
                pageController.Write("<td class=\"EmptyItem\" style=\"text-align:left;\" > ");
                // The error icon stays hidden unless a message came back from Save. The message is
                // HTML-encoded into the tooltip.
                pageController.Write("  <img id=\"AjaxErrorImage\" class=\"AjaxImage\" " + ((string.IsNullOrEmpty(strError)) ? " style=\" display:none;\" " : " title=\"" + pageController.Server.HtmlEncode(strError) + "\" ") + "\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator-white.png\" onclick=\"$('#AjaxErrorImage').fadeOut();\">");
                pageController.Write("</td>");

                // Display the paging links
                if (intNumberPages < 2)
                {
                    pageController.Write("<td class=\"Paging\">&nbsp;</td>");
                }
                else
                {
                    // Paging links post back to GROUP_LIST with the corrected page number, so a
                    // clamped or stepped-back page is what they start from.
                    pageController.Paging("GROUP_LIST", intAbsolutePage, intNumberPages);
                }
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("<section>");
                pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
                // FORM_REDIRECT is written with empty QUERY, FILTER_DIRECTORY and ID_GROUP fields.
                // editUser fills them in before submitting.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_REDIRECT\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY");
                pageController.RegisterHiddenField("FILTER_DIRECTORY");
                pageController.RegisterHiddenField("ID_GROUP");
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
                pageController.Write("</form>");

                // FORM_SELECTION defaults to GROUP_LIST. The bulk actions replace QUERY with
                // GROUP_SAVE and set one of the MULTI_ flags, while the paging, sort and filter
                // fields let Save's redirect land on the same view.
                pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "GROUP_LIST");
                pageController.RegisterHiddenField("MULTI_DEL_REQUEST");
                pageController.RegisterHiddenField("MULTI_ACTIVATE_REQUEST");
                pageController.RegisterHiddenField("MULTI_DEACTIVATE_REQUEST");
                pageController.RegisterHiddenField("FILTER_DIRECTORY", intFilterDirectory);
                pageController.RegisterHiddenField("FILTER_VALUE", strFilterValue);
                pageController.RegisterHiddenField("FILTER_FIELD", strFilterField);
                // This is the page actually shown after clamping or stepping back, not the
                // requested one.
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", intAbsolutePage);
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
                pageController.RegisterHiddenField("SORTBY", strSortBy);
                pageController.RegisterHiddenField("ORDER", strOrder);
                pageController.RegisterHiddenField("DELETE_ERROR_MSG", strError);
                pageController.Write("<script type='text/javascript'>dynamicList()");
                pageController.Write("</script>");
                pageController.Write("<table class=\"ListBody DynamicList\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<thead>");
                pageController.Write("<tr>");
                pageController.Write("<th class=\"CellHeaderCheckBox\">");
                pageController.Write("<span class=\"InvisibleLabel\"></span>");

                pageController.Write("<div>");
                // The select-all box hands the whole FORM_SELECTION to selectionAll. Clicking a
                // row box clears it again.
                pageController.Write("<input type=\"checkbox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
                pageController.Write("</div>");
                pageController.Write("</th>");

                if (showDirectory)
                {
                    pageController.ShowListCellHeaderHome("DATASOURCE_QUERY",pageController.GetLabel("GroupListBodyCellHeaderType"), null, strOrder, strSortBy, "CellHeader");
                    pageController.ShowListCellHeaderHome("GROUPNAME", pageController.GetLabel("GroupListBodyCellHeaderName"), null, strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("GROUPS.DESCRIPTION", pageController.GetLabel("GroupListBodyCellHeaderDescription"), null, strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("NB_USERS", pageController.GetLabel("GroupListBodyCellHeaderUsers"), null, strOrder, strSortBy, null);
                }
                else
                {
                    pageController.ShowListCellHeaderHome("DATASOURCE_QUERY", pageController.GetLabel("GroupListBodyCellHeaderType"), null, strOrder, strSortBy, "CellHeader");
                    pageController.ShowListCellHeaderHome("GROUPNAME", pageController.GetLabel("GroupListBodyCellHeaderName"), null, strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("GROUPS.DESCRIPTION", pageController.GetLabel("GroupListBodyCellHeaderDescription"), null, strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("NB_USERS", pageController.GetLabel("GroupListBodyCellHeaderUsers"), null, strOrder, strSortBy, null);
                    pageController.ShowListCellHeaderHome("DIRNAME", pageController.GetLabel("GroupListBodyCellHeaderDirectoryName"), null, strOrder, strSortBy, null);
                }
                pageController.Write("</tr>");
                pageController.Write("</thead>");
                pageController.Write("<tbody>");
                // Zero-based row index, used both for the row id "lineN" and as the argument to
                // enableDeleteButton.
                int number = 0;
                bool uneven = false;
                IEnumerator groupsEnumerator = datasetGroups.Tables["GROUPS"].DefaultView.GetEnumerator();
                // The rows are read through the default view after this call. Keep the enumerator
                // creation before the dispose so the loop has a view to walk.
                datasetGroups.Dispose();
                while (groupsEnumerator.MoveNext())
                {
                    DataRowView row = (DataRowView)groupsEnumerator.Current;

                    //Retrieve row informations
                    int intIdGroup = DataAccess.GetInt32FieldValue(row, "ID_GROUP", 0);
                    int intNbUsers = DataAccess.GetInt32FieldValue(row, "NB_USERS", 0);
                    string groupName = DataAccess.GetStringFieldValue(row, "GROUPNAME");
                    string groupDesc = DataAccess.GetStringFieldValue(row, "DESCRIPTION");
                    string groupQuery = DataAccess.GetStringFieldValue(row, "DATASOURCE_QUERY");
                    int directoryId = DataAccess.GetInt32FieldValue(row, "ID_DIRECTORY", -1);
                    string directoryName = DataAccess.GetStringFieldValue(row, "DIRNAME");

                    // Alternates row styles, starting with "AltRow" for the first row.
                    uneven = !uneven;

                    pageController.Write("<tr class=\"" + (!uneven ? "Row" : "AltRow") + "\" id=\"line" + number + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
                    pageController.Write("<td class=\"CellCheckBox\">", false);
                    // The checkbox value is the group id. Checked boxes are posted together as the
                    // comma-separated SELECTION used by Save.
                    pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + number + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + intIdGroup + "\"/>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"Cell GroupType\">", false);
                    // Query-based groups, those with a non-null DATASOURCE_QUERY, get a different
                    // icon from directory groups.
                    pageController.Write("<img class=\"Image\" width=\"16\" height=\"16\" src=\"" + pageController.ImagesFolderPath + (groupQuery != null ? "groups_query_s" : "groups_s") + ".svg \"/>", false);
                    pageController.Write("</td>");
                    // The ByDir class suffix matches the layout without the directory column.
                    pageController.Write("<td class=\"CellText GroupName" + (showDirectory ? "ByDir" : "") + " TextEllipsis\">", false);
                    // edit() puts the row's id into FORM_FILTER's ID_GROUP and posts GROUP_FORM.
                    // Both the tooltip and the link text are HTML-encoded.
                    pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("TooltipEdit")) + pageController.Server.HtmlEncode(groupName) + "\" href=\"javascript:{edit('GROUP_FORM'," + intIdGroup + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_GROUP)}\">" + pageController.Server.HtmlEncode(groupName) + "</a>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText GroupDesc" + (showDirectory ? "ByDir" : "") + " TextEllipsis\">", false);
                    pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(groupDesc) + "\">" + pageController.Server.HtmlEncode(groupDesc) + "</span>", false);
                    pageController.Write("</td>");
                    pageController.Write("<td class=\"CellText GroupNbUsers\">", false);
                    // Only groups with members get a link to the user list for that group and
                    // directory.
                    if (intNbUsers > 0)
                    {
                        // The group and directory ids are passed as string literals to editUser,
                        // which writes them into FORM_REDIRECT.
                        pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("TooltipShowMembers",pageController.Server.HtmlEncode(groupName))+ "\" href=\"javascript:{editUser('" + intIdGroup + "', '" + directoryId + "')}\">" + intNbUsers + "&nbsp;</a>", false);
                    }
                    else
                    {
                        pageController.Write("<span class=\"Label\">" + intNbUsers + "&nbsp;</span>", false);
                    }
                    pageController.Write("</td>");

                    // The directory column is written only when the list is not filtered by
                    // directory, matching the header columns chosen above.
                    if (!showDirectory)
                    {
                        pageController.Write("<td class=\"CellText GroupDirectoryName TextEllipsis\">", false);
                        pageController.Write("<span class=\"Label\">" + directoryName + "</span>", false);
                        pageController.Write("</td>");
                    }
                    // A trailing empty cell appears on every row and has no header of its own.
                    pageController.Write("<td>&nbsp;</td>");
                    pageController.Write("</tr>");
                    number++;
                }
                pageController.Write("</tbody>");
                pageController.Write("</table>");
                pageController.Write("</form>");
                pageController.Write("</div>");
                pageController.Write("</section>");
            }
            // Same dialog placeholders as on the form page, so the confirm and alert helpers used
            // by the bulk buttons have elements to attach to.
            pageController.Write("<div id=\"WFD_DELEGATION_LVL2\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
            pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
            pageController.Write("</body>");
            pageController.Write("</html>");

            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
            pageController.Write("  var LabelsPopup = new Array();");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
            pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
            pageController.Write("  LabelsPopup[\"UserSelectPageTitle\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserSelectPageTitle")) + "\";");
            pageController.Write("  $WFD_GROUP_LVL2 = $(\"#WFD_DELEGATION_LVL2\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
            pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
            pageController.Write("</script>");
        }

        /// <summary>
        /// Handles every post that changes groups: bulk delete, bulk activate or deactivate of
        /// members, and single create, update or delete. It ends by redirecting through an
        /// auto-submitted form.
        /// </summary>
        public static void Save(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Starts null. Appending to a null string in C# treats it as empty. Trace: refused ids
            // 4 and 9 build "4,9,", which is trimmed to "4,9" below.
            string strIdGroups = null; 
            string strIdUsers = null;
            // Stays null when every change succeeded. The redirect form then posts an empty
            // DELETE_ERROR_MSG and the list hides the error icon.
            string strGroupsUndeletableMsg = null;
            
            // Retrieve all input parameters 
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // Read after validation and written into the redirect form, so the page reached next
            // receives a token.
            string wfgenCsrfToken = pageController.GetDalviVioCsrfToken();

            int intIdGroup = pageController.GetInt32HttpParameter("ID_GROUP", -1);
            int intIdDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
            string strGroupName = pageController.GetHttpParameter("GROUPNAME");
            string strGroupDescription = pageController.GetHttpParameter("DESCRIPTION");
            string strGroupQuery = pageController.GetHttpParameter("DATASOURCE_QUERY");
            string strGroupReadOnly = pageController.GetHttpParameter("READONLY");
            string strSynchro = pageController.GetHttpParameter("SYNCHRO");
            string strGroupNumber = pageController.GetHttpParameter("GROUPNUMBER");
            string strEmail = pageController.GetHttpParameter("EMAIL");
            string strObjectsid = pageController.GetHttpParameter("OBJECTSID");
            string strADSCN = pageController.GetHttpParameter("ADS_CN");
            string strADSDN = pageController.GetHttpParameter("ADS_DN");
            string strADSPATH = pageController.GetHttpParameter("ADS_PATH");
            // Defaults to "N", so only an explicit "Y" (from removeGroup) counts as a single
            // delete.
            string strDEL_REQUEST = pageController.GetHttpParameter("DEL_REQUEST", "N");
            string strBuiltIn = pageController.GetHttpParameter("BUILTIN");
            // Each flag is true only for the exact value "Y". A missing or blank field is false.
            bool multiDelete = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N") == "Y";
            bool multiActivate = pageController.GetHttpParameter("MULTI_ACTIVATE_REQUEST", "N") == "Y";
            bool multiDeactivate = pageController.GetHttpParameter("MULTI_DEACTIVATE_REQUEST", "N") == "Y";

            // Retrieve the identifiers of the selected groups
            IEnumerator intIdGroupsSelectedListEnum = pageController.GetHttpParameter("SELECTION", "").Split(',').GetEnumerator();

            // Count the total number of properties duplicated
            Hashtable propertiesDuplicatedInformation = new Hashtable();

            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            WorkflowDirectoryDeletionRules wfRules = new WorkflowDirectoryDeletionRules(directoriesManager);

            // Any negative ID_GROUP is treated as a new group.
            bool isNew = intIdGroup < 0;
            bool isDelReq = strDEL_REQUEST == "Y";
            // A query is present when the field was posted at all, even empty. This decides the
            // dataset shape used below.
            bool isQuery = (strGroupQuery != null) ? true : false;

            // The header is written before any work, so both the error messages and the redirect
            // form land inside a complete page.
            pageController.BuildHtmlHeader(pageController.GetLabel("GroupPageTitle"), true, false, false, "HTML 5", true);
            
            // Bulk delete takes precedence, then bulk activation or deactivation, then the
            // single-group path. Trace: a post with both MULTI_DEL_REQUEST and
            // MULTI_ACTIVATE_REQUEST set to Y only deletes.
            if (multiDelete)
            {
                try
                {
                    while (intIdGroupsSelectedListEnum.MoveNext())
                    {
                        // Tokens that are not integers are ignored silently, so a malformed
                        // selection deletes nothing for that entry.
                        if (ConvertHelper.IsInt32(intIdGroupsSelectedListEnum.Current))
                        {
                            int intGroupToDelete = Convert.ToInt32(intIdGroupsSelectedListEnum.Current);
                            // TryToDeleteGroup applies the deletion rules itself. A result of
                            // DirectoryDeletionLevels.None is the only outcome reported back to
                            // the user.
                            DirectoryDeletionLevels del = directoriesManager.TryToDeleteGroup(intGroupToDelete, wfRules);
                            // Groups the rules refuse to delete are collected as "id," pairs. The
                            // last comma is trimmed before the names are looked up for the
                            // warning.
                            if (del == DirectoryDeletionLevels.None)
                            {
                                strIdGroups += intGroupToDelete + ",";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strIdGroups))
                    {
                        strIdGroups = strIdGroups.TrimEnd(',');
                        FilterCriteriaCollection filters = new FilterCriteriaCollection();
                        // The trimmed id list becomes an In criterion, so one query fetches the
                        // names of all refused groups.
                        filters.Add(new FilterCriteria("ID_GROUP", strIdGroups, ComparisonOperators.In));
                        KeyedList orderByFields = new KeyedList { 
			                        { "GROUPNAME", "ASC" }
		                        };
                        // Page index and size of 0 with a GROUPNAME sort return every matching
                        // group in name order.
                        DataSet groups = directoriesManager.GetGroups(0, 0, new string[] { "GROUPNAME" }, orderByFields, filters);
                        // Undeletable names are joined one per line with a "- " prefix. This
                        // message travels back to the list in DELETE_ERROR_MSG and appears as the
                        // error icon's tooltip.
                        string groupnames = StringsHelper.Join("\n- ", groups.Tables["GROUPS"].Rows, "GROUPNAME");
                        groups.Dispose();
                        // Trace: refused groups named A and B give the warning label, then "\n-
                        // A\n- B".
                        strGroupsUndeletableMsg = pageController.GetLabel("WarningUndeletableGroups") + "\n- " + groupnames;
                    }
                }
                catch
                {
                    // Any exception in the loop or in the name lookup stops processing and shows
                    // the deletion error instead of redirecting.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
                }
            }
            else if(multiActivate | multiDeactivate)
            {
                try
                {
                    // Keyed by user id, so each failed user is stored at most once, and Count is
                    // the number of distinct users.
                    Hashtable fails = new Hashtable();
                    while (intIdGroupsSelectedListEnum.MoveNext())
                    {
                        if (ConvertHelper.IsInt32(intIdGroupsSelectedListEnum.Current))
                        {
                            // Loads the members of one selected group. Each member is then re-read
                            // on its own below.
                            DataSet selectedGroupUsers = directoriesManager.GetUsers(Convert.ToInt32(intIdGroupsSelectedListEnum.Current));

                            foreach (DataRow selectedGroupUserRow in selectedGroupUsers.Tables["USERS"].Rows)
                            {
                                int idUserToActivate = Convert.ToInt32(selectedGroupUserRow["ID_USER"]);
                                // The full user row is loaded separately, because UpdateUser needs
                                // it and the member list holds only some columns.
                                DataSet user = directoriesManager.GetUser(idUserToActivate);
                                // A member whose user row is no longer found is skipped without
                                // being counted as a failure.
                                if (user.Tables["USERS"].Rows.Count > 0)
                                {
                                    if (multiActivate)
                                    {
                                        // Only inactive users that are neither read-only nor
                                        // archived are switched on. Users who are already active
                                        // are skipped without counting as failures.
                                        if (user.Tables["USERS"].Rows[0]["ACTIVE"].ToString() != "Y" &&
                                            user.Tables["USERS"].Rows[0]["READONLY"].ToString() != "Y" &&
                                            user.Tables["USERS"].Rows[0]["ARCHIVE"].ToString() != "Y")
                                        {
                                            // Activation depends on the controller's per-user
                                            // check. A refusal is recorded as a failure, not
                                            // thrown, so the remaining users are still processed.
                                            if (pageController.CanActivateUser(idUserToActivate))
                                            {
                                                user.Tables["USERS"].Rows[0]["ACTIVE"] = "Y";
                                                directoriesManager.UpdateUser(user);
                                            }
                                            else
                                            {
                                                // A user who belongs to several selected groups is
                                                // visited once per group. The check keeps the user
                                                // out of the failure table twice, so Count stays a
                                                // count of distinct users.
                                                if(fails.Contains(idUserToActivate) == false)
                                                {
                                                    fails.Add(idUserToActivate, idUserToActivate);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Only users currently active are touched. Unlike
                                        // activation, this path has no read-only or archive check.
                                        if (user.Tables["USERS"].Rows[0]["ACTIVE"].ToString() == "Y")
                                        {
                                            // Deactivation is allowed only when the deletion rules
                                            // would allow deleting the user. Otherwise the user is
                                            // reported as not deactivated.
                                            if (wfRules.IsUserDeletionAllowed(idUserToActivate) == true)
                                            {
                                                user.Tables["USERS"].Rows[0]["ACTIVE"] = "N";
                                                directoriesManager.UpdateUser(user);
                                            }
                                            else
                                            {
                                                if (fails.Contains(idUserToActivate) == false)
                                                {
                                                    fails.Add(idUserToActivate, idUserToActivate);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Each user dataset is disposed after its update, whether or not
                                // anything changed.
                                user.Dispose();
                            }
                            selectedGroupUsers.Dispose();
                        }
                    }
                    if (fails.Count > 0)
                    {
                        // Despite the name, this holds the display names of the failed users, one
                        // per line.
                        string groupnames = null;
                        // Only the first 15 failed users are looked up and named. The message then
                        // ends with an ellipsis while still reporting the full count. Example: 40
                        // failures give 15 names, "40" in the text and a trailing "...".
                        if (fails.Count > 15)
                        {
                            int i = 0;
                            foreach (int failId in fails.Keys)
                            {
                                // strIdUsers starts null, so the first append produces just "id,".
                                strIdUsers = strIdUsers + failId.ToString() + ",";
                                // The pre-increment makes the loop stop right after the fifteenth
                                // id is appended, not before it.
                                if (++i >= 15) { break; }
                            }
                            // Removes the trailing comma so the id list can be used as a
                            // comma-separated "In" filter.
                            strIdUsers = strIdUsers?.TrimEnd(',');
                            DataSet users = directoriesManager.GetUsers(strIdUsers);
                            // Each name is formatted with FullNamePattern and prefixed with "- ",
                            // one user per line.
                            groupnames = StringsHelper.Join("\n", users.Tables["USERS"].Rows, new string[] { "FIRSTNAME", "LASTNAME" }, "- " + pageController.GetLabel("FullNamePattern"));
                            users.Dispose();
                        }
                        else
                        {
                            // With 15 or fewer failures every id is joined with commas and all
                            // names are listed.
                            DataSet users = directoriesManager.GetUsers(StringsHelper.Join(",", fails.Keys));
                            groupnames = StringsHelper.Join("\n", users.Tables["USERS"].Rows, new string[] { "FIRSTNAME", "LASTNAME" }, "- " + pageController.GetLabel("FullNamePattern"));
                            users.Dispose();
                        }
                        // The warning label is formatted with the total failure count. Trace: 3
                        // failures give the formatted label, a newline, then three "- Name" lines
                        // and no ellipsis.
                        strGroupsUndeletableMsg = string.Format(multiActivate ?
                            pageController.GetLabel("WarningNonActivatedUsers") :
                            pageController.GetLabel("WarningNonDeactivatedUsers"), fails.Count.ToString()) + "\n" +
                            groupnames +
                            ((fails.Count > 15) ? "\n..." : String.Empty);
                    }
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringUserStatusUpdate"), pageController.GetLabel("ErrorDescriptionErrorDuringUserStatusUpdate"));
                    return;
                }
            }
            else
            {
                // Check if the group name of the group to display or to delete already exists - If it is the case, we abort the process
                bool isGroupExist;
                try
                {
                    // Checks by name within the posted directory. For a delete, removeGroup has
                    // already restored the stored name, so the group is found even if the name
                    // field was edited.
                    isGroupExist = directoriesManager.GroupExists(strGroupName, intIdDirectory);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                    return;
                }
                // For a new group, any existing group with this name in the same directory blocks
                // creation.
                if (isNew && isGroupExist)
                {
	                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueAlreadyInUse"), pageController.GetLabel("ErrorDescriptionGroupNameAlreadyInUse"));
                    return;
                }
                else if(isDelReq && !isGroupExist)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
                }
                else if (!isDelReq && !isNew)
                {
                    // Check if the new group is complete
                    bool isUniqueGroupName;
                    try
                    {
                        // This overload also takes the group id, so the group being edited is
                        // considered separately from others with the same name; it returns true
                        // when no other group of the directory has the name. A false result
                        // stops the save with a not-unique error.
                        isUniqueGroupName = directoriesManager.GroupExists(strGroupName, intIdGroup, intIdDirectory);
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }

                    if (!isUniqueGroupName)
                    {
		                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionGroupNameAlreadyInUse", "groupname"));
                        return;
                    }
                }
                if (isDelReq)
                {
                    try
                    {
                        // A single delete uses the same rules object as the bulk path.
                        DirectoryDeletionLevels del = directoriesManager.TryToDeleteGroup(intIdGroup, wfRules);
                        if (del == DirectoryDeletionLevels.None)
                        {
                            // The warning names the group from the posted name, not from a fresh
                            // lookup.
                            strGroupsUndeletableMsg = pageController.GetLabel("WarningUndeletableGroups") + "\n- " + strGroupName;
                        }
                    }
                    catch
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                }
                else
                {
                    DataSet dataset;
                    try
                    {
                        DataRow groupRow;
                        if (isNew)
                        {
                            // The query flag is passed through, so the empty dataset has the shape
                            // a query-based group needs.
                            dataset = directoriesManager.GetEmptyGroup(isQuery);
                            groupRow = dataset.Tables["GROUPS"].NewRow();
                            // A new row gets its identifier from the manager before it is added.
                            // The row's ID_GROUP read further down then reports this new id for
                            // the redirect.
                            groupRow["ID_GROUP"] = directoriesManager.GetNewGroupIdentifier();
                            // The creation date is set only for new rows, so updates keep the
                            // stored creation date.
                            groupRow["DATE_CREATION"] = DateTime.UtcNow;
                        }
                        else
                        {
                            // All columns are loaded, so the row written back is complete. isQuery
                            // is passed as the third argument, as in the new-group path.
                            dataset = directoriesManager.GetGroup(intIdGroup, new string[] { "*" }, isQuery);

                            // If there is a result in the output, we continue the process
                            if (dataset.Tables["GROUPS"].Rows.Count > 0)
                            {
                                groupRow = dataset.Tables["GROUPS"].Rows[0];
                            }
                            else
                            {
                                // The output is null : the group does not exist in the database
                                dataset.Dispose();
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                                return;
                            }
                        }
                        
                        // Check the group query form
                        if (!string.IsNullOrEmpty(strGroupQuery))
                        {
                            // The raw query is validated first and then parsed. The parsed form is
                            // what gets stored in DATASOURCE_QUERY, not the text the user typed.
                            if (!DirectoriesManager.IsVirtualGroupQueryValid(strGroupQuery))
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("JavaScriptAlertBadDataSourceQuery"));
                                return;
                            }
                            try
                            {
                                strGroupQuery = DirectoriesManager.ParseVirtualGroupQuery(strGroupQuery);
                                // The count result is discarded. The call is there to run the
                                // parsed query once against the directory, so a query that fails
                                // is rejected before saving.
                                directoriesManager.CountVirtualGroupRelationships(intIdDirectory, strGroupQuery, propertiesDuplicatedInformation);
                            }
                            catch
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("GroupFormErrorBadDataSourceTitle"), pageController.GetLabel("JavaScriptAlertBadDataSourceQuery"));
                                return;
                            }
                        }

                        // Sets the information in the row
                        groupRow["ID_DIRECTORY"] = intIdDirectory;
                        groupRow["OBJECTSID"] = strObjectsid;
                        groupRow["GROUPNAME"] = strGroupName;
                        groupRow["DESCRIPTION"] = strGroupDescription;
                        groupRow["DATASOURCE_QUERY"] = strGroupQuery;
                        // Comes from the form's hidden READONLY field, which ShowForm always
                        // writes as "N".
                        groupRow["READONLY"] = strGroupReadOnly;
                        // Only an absent, empty or "N" value is stored as "N". Any other posted
                        // value, normally the checkbox's "Y", is stored as "Y".
                        groupRow["SYNCHRO"] = (string.IsNullOrEmpty(strSynchro) || strSynchro == "N") ? "N" : "Y";
                        groupRow["EMAIL"] = strEmail;
                        groupRow["GROUPNUMBER"] = strGroupNumber;
                        groupRow["ADS_PATH"] = strADSPATH;
                        groupRow["ADS_DN"] = strADSDN;
                        groupRow["ADS_CN"] = strADSCN;
                        // Groups saved from this form are always stored as not built-in, whatever
                        // BUILTIN was posted.
                        groupRow["BUILTIN"] = "N";
                        // The update time is set on both paths, so a new group's creation and
                        // update times differ only by the time between the two assignments.
                        groupRow["DATE_UPDATE"] = DateTime.UtcNow;
                        
                        if (isNew)
                        {  
                            // Add the row to the dataset
                            dataset.Tables["GROUPS"].Rows.Add(groupRow);
                        }
                        
                        // Read after the row is filled so both the new and the existing case
                        // redirect to the edited group's form.
                        intIdGroup = DataAccess.GetInt32FieldValue(groupRow, "ID_GROUP", -1);

                        // Update the dataset in the database
                        try
                        {
                            // A non-negative administrator quota means the license limits
                            // administrators. The save goes through the checked update and is
                            // refused when the quota would be exceeded.
                            if (pageController.LicenseProperties.NbAdministrators >= 0)
                            {
                                // A false result means the license check refused the change. The
                                // message shown is the administrators-license error.
                                if (!directoriesManager.UpdateGroupWithAdminLicenseCheck(dataset, true, pageController.LicenseProperties.NbAdministrators))
                                {
                                    pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr005"));
                                    return;
                                }
                            }
                            else
                            {
                                directoriesManager.UpdateGroup(dataset);
                            }
                        }
                        catch
                        {
                            // A failure of the database update is reported with the
                            // bad-data-source labels, and the dataset is disposed before
                            // returning.
                            pageController.WriteErrorMessage(pageController.GetLabel("GroupFormErrorBadDataSourceTitle"), pageController.GetLabel("GroupFormErrorBadDataSource"));
                            dataset.Dispose();
                            return;
                        }
                    }
                    catch
                    {
                        // Failures while loading the row or the query check's own setup land here
                        // with the generic message.
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
                        return;
                    }
                    // Disposed only after a successful update. The early returns above dispose it
                    // themselves where the code shows it.
                    dataset.Dispose();
                }
            }
            
            // Redirect the output
            pageController.Write("<body>");

            pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
            // Deletions and bulk status changes return to the list. A single save returns to the
            // edited group's form.
            pageController.RegisterHiddenField("QUERY", (isDelReq | multiDelete | multiActivate | multiDeactivate) ? "GROUP_LIST" : "GROUP_FORM");
            // The list does not need a group id, so it is sent empty there.
            pageController.RegisterHiddenField("ID_GROUP", (isDelReq | multiDelete | multiActivate | multiDeactivate) ? "" : intIdGroup.ToString());
            // Each list-state value is copied from this request as it arrived. The list or form
            // therefore opens with the same paging, sort and filter the user left.
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", pageController.GetHttpParameter("ABSOLUTE_PAGE"));
            pageController.RegisterHiddenField("SORTBY",pageController.GetHttpParameter("SORTBY"));
            pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDER"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("FILTER_DATATYPE", pageController.GetHttpParameter("FILTER_DATATYPE"));
            pageController.RegisterHiddenField("FILTER_DIRECTORY", pageController.GetHttpParameter("FILTER_DIRECTORY"));
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);
            // Carries any warning about undeletable groups or unchanged users to the list page.
            // The list shows it through the error icon.
            pageController.RegisterHiddenField("DELETE_ERROR_MSG", strGroupsUndeletableMsg);
            pageController.Write("</form>");

            pageController.Write("<script type=\"text/javascript\">");
            // The page submits itself at once. The user lands on the list or form through a POST,
            // which keeps the filter, sort and paging fields.
            pageController.Write("  document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Shows the two-list user picker for a group. When SAVE_REQUEST is posted, it replaces the
        /// group's memberships with the posted selection instead.
        /// </summary>
        public static void UserSelect(PageController pageController)
        {
            // Check if the current user is an administrator
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
	            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Shared locals for building options in both selection lists below.
            int totalUsers;
            string userDisplayName;
            string userFirstName;
            string userLastName;
            string userName;
            int intUserId;
            // Stays null when the directory is too large to preload, and the available list is
            // then rendered empty.
            DataSet datasetUsersLeft = null;
            DataSet datasetUsersRight;

            // DalviVio CSRF TOKEN VALIDATION
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }

            string wfgenCsrfToken = pageController.GetDalviVioCsrfToken();

            int intIdGroup = pageController.GetInt32HttpParameter("ID_GROUP", -1);
            // Needed for both lists and for the count that decides whether the available list is
            // preloaded.
            int intIdDirectory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);

            // Any SAVE_REQUEST value, even an empty one, counts as a save. The hidden field is
            // registered blank and set to 'Y' only by validate().
            bool saveRequest = pageController.GetHttpParameter("SAVE_REQUEST") != null;

            // Null means ITEM was not posted at all. Even an empty posted value makes the selected
            // list come from ITEM instead of the stored members.
            string strItem = pageController.GetHttpParameter("ITEM");
            string strFilterValue = pageController.GetHttpParameter("FILTER_VALUE");
            // The same ITEM value, split on commas into tokens for the save loop.
            IEnumerator intIdUsersSelectedListEnum = pageController.GetHttpParameter("ITEM", "").Split(',').GetEnumerator();

            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FilterCriteriaCollection filtersCount = new FilterCriteriaCollection();
            // Only non-archived users of the group's directory count toward the full-list limit.
            filtersCount.Add(new FilterCriteria("ID_DIRECTORY", intIdDirectory, ComparisonOperators.Equals));
            filtersCount.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equals));

            try
            {
                // Failures anywhere in this method use the deletion error labels, including this
                // count.
                totalUsers = directoriesManager.CountUsers(filtersCount);
            }
            catch
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                return;
            }

            // Large directories, at or above the configured limit, do not preload the available
            // list. The user must search instead, and init() then focuses the filter box.
            bool showFullList = totalUsers < pageController.AdministrationMaxMapToUsers;

            // Saving rewrites membership and writes only a closing script. The picker is not
            // rendered again.
            if (saveRequest)
            {
                try
                {
                    // The relationship table is loaded so membership can be rewritten as a whole.
                    DataSet dataset = directoriesManager.GetGroup(intIdGroup, new string[] { "*" }, true);

                    // Delete all relationships between users and the group
                    foreach (DataRow row in dataset.Tables["USERS_GROUPS"].Rows)
                    {
                        // Delete() marks each loaded row as Deleted instead of removing it from
                        // the collection, so the foreach can keep iterating. The update then
                        // removes those rows from storage.
                        row.Delete();
                    }


                    // Create a new relationship between each user selected in this page and the group
                    while (intIdUsersSelectedListEnum.MoveNext())
                    {
                        // Non-integer tokens in ITEM are skipped. An empty ITEM leaves the group
                        // with no members.
                        if (ConvertHelper.IsInt32(intIdUsersSelectedListEnum.Current))
                        {
                            // Trace: stored members 5 and 9 with ITEM "5,8" mark 5 and 9 deleted
                            // and add 5 and 8, leaving members 5 and 8.
                            DataRow row = dataset.Tables["USERS_GROUPS"].NewRow();
                            row["ID_GROUP"] = intIdGroup;
                            row["ID_USER"] = Convert.ToInt32(intIdUsersSelectedListEnum.Current);
                            dataset.Tables["USERS_GROUPS"].Rows.Add(row);
                        }
                    }

                    // Update the dataset in the database
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (!directoriesManager.UpdateGroupWithAdminLicenseCheck(dataset, true, pageController.LicenseProperties.NbAdministrators))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr005"));
                            return;
                        }
                    }
                    else
                    {
                        directoriesManager.UpdateGroup(dataset);
                    }

                    // Written after the update succeeded, so the closing script only runs for a
                    // completed save.
                    pageController.BuildHtmlHeader(pageController.GetLabel("UserSelectPageTitle"), false, false, false, "HTML 5", false);
                    
                    // Give the order to the directory page to update and close this window
                    pageController.Write("<script>");
                    // Refreshes the parent form first so its member count is current, then closes
                    // the dialog.
                    pageController.Write("window.parent.refreshPage();");
                    pageController.Write("window.parent.$WFD_GROUP_LVL2.dialog('close');");
                    // The title is reset after closing, so the next page opened in the dialog
                    // starts with this caption.
                    pageController.Write("window.parent.$WFD_GROUP_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("UserSelectPageTitle") + "\");");
                    pageController.Write("</script>");
                    
                    pageController.Write("</head>");
                    pageController.Write("</body>");
                    
                    dataset.Dispose();
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
                }
            }
            else
            {
                DataSet dataset;
                
                // Retrieve the name of the target group
                try
                {
                    // This lookup only confirms the group exists. A missing group ends the page
                    // with a record-not-found message.
                    dataset = directoriesManager.GetGroup(intIdGroup, new string[] { "GROUPNAME" }, false);
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
                }

                if (dataset.Tables["GROUPS"].Rows.Count > 0)
                {
                    DataRow row = dataset.Tables["GROUPS"].Rows[0];
                    string name = DataAccess.GetStringFieldValue(row, "GROUPNAME");
                    
                    dataset.Dispose();
                }
                else
                {
                    dataset.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordNotExist"), pageController.GetLabel("ErrorDescriptionRecordNotExist"));
                    return;
                }
                
                //ORDER
                KeyedList orderFields = new KeyedList { 
				    {"LASTNAME", "ASC"},
				    {"FIRSTNAME", "ASC"},
				    {"USERNAME", "ASC"} 
			    };


                FilterCriteriaCollection filters = new FilterCriteriaCollection();
                // The available list shows only non-archived users of the group's directory, the
                // same condition used for the count.
                filters.Add(new FilterCriteria("ID_DIRECTORY", intIdDirectory, ComparisonOperators.Equals));
                filters.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equals));

                try
                {
                    if (showFullList)
                    {
                        datasetUsersLeft = directoriesManager.GetUsersSearch(filters, orderFields);
                    }

                    // The directory and archive filters apply only to the available list. They are
                    // cleared so the selected list is filtered by ids or group alone.
                    filters.Clear();

                    // When ITEM was posted back, as after a search round trip, the selected list
                    // shows exactly those users. Otherwise it shows the group's stored members.
                    if (strItem != null)
                    {
                        // ITEM is passed as posted to an In criterion on ID_USER.
                        filters.Add(new FilterCriteria("ID_USER", strItem, ComparisonOperators.In));
                        datasetUsersRight = directoriesManager.GetUsers(0, 0, new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME" }, orderFields, filters);
                    }
                    else
                    {
                        filters.Add(new FilterCriteria("ID_GROUP", intIdGroup, ComparisonOperators.Equals));
                        // The stored-members path also requests ID_GROUP, which the filter on
                        // ID_GROUP uses.
                        datasetUsersRight = directoriesManager.GetUsers(0, 0, new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "ID_GROUP", "USERNAME" }, orderFields, filters);
                    }
                }
                catch
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleErrorDuringDeletion"), pageController.GetLabel("ErrorDescriptionErrorDuringDeletion"));
                    return;
                }

                pageController.BuildHtmlHeader(pageController.GetLabel("UserSelectPageTitle"), false, false, false, "HTML 5", true);

                pageController.Write("<script>");
                pageController.Write("window.parent.$WFD_GROUP_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("UserSelectPageTitle") + "\");");
                // Runs on body load. It only does work when the full list was not loaded, moving
                // the cursor to the search box.
                pageController.Write("function init() {");
                if (!showFullList)
                {
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.select();");
                }
                pageController.Write("}");

                pageController.Write("function validate(bNotClose) {");
                // selectAll() marks every entry of the selected list so all of them are posted as
                // ITEM.
                pageController.Write("document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';selectAll();document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("	return true;");
                pageController.Write("}");

                pageController.Write("</script>");
                
                pageController.Write("</head>");
                pageController.Write("<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init()\">");

                // Submitting the form runs getSelectedItems first. Its return value decides
                // whether the post goes through.
                pageController.Write("<form style=\"margin:0px;\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedItems();\">", false);
                // The incoming QUERY is echoed back, so the save post returns to this same handler
                // with SAVE_REQUEST set.
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY"));
                pageController.RegisterHiddenField("ID_GROUP", intIdGroup);
                pageController.RegisterHiddenField("ID_DIRECTORY", intIdDirectory);
                pageController.RegisterHiddenField("FILTERED", "Y");
                pageController.RegisterHiddenField("SAVE_REQUEST");
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", wfgenCsrfToken);

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

                pageController.Write("<script>");
                // Posts a SEARCH_USERS_LIST request with the directory, the filter and ARCHIVE
                // 'N'. It replaces the available list with the USERS array from the JSON reply.
                pageController.Write("function userSearch() {");
                // The filter is upper-cased on the client before it is sent with the search
                // request.
                pageController.Write("  var filterValue = $(\"#FILTER_VALUE\").val().toUpperCase();");
                // Reads the directory id from the element whose id is ID_DIRECTORY.
                pageController.Write("  var directoryId = $(\"#ID_DIRECTORY\").val();");
                pageController.Write("  $(\".SearchAjaxIndicator\").show();");
                pageController.Write("  $.ajax({");
                pageController.Write("      method: \"POST\",");
                pageController.Write("      url: \"" + pageController.ScriptPath + "\",");
                pageController.Write("      data: {");
                pageController.Write("          ID_DIRECTORY: directoryId,");
                pageController.Write("          QUERY: 'SEARCH_USERS_LIST',");
                pageController.Write("          FILTER_VALUE: filterValue, ");
                pageController.Write("          ARCHIVE: 'N'");
                pageController.Write("      }");
                pageController.Write("  }).done(function(msg) {");
                // The available list is cleared before the reply's users are appended, so each
                // search replaces the previous one rather than adding to it.
                pageController.Write("      $(\"#SelectAvailable\").html(\"\");");
                pageController.Write("      $(\".SearchAjaxIndicator\").hide();");
                pageController.Write("      var jsondata = JSON.parse(msg);");
                pageController.Write("      $.each(jsondata.USERS, function (i, item) {");
                pageController.Write("          var displayText = '';");
                pageController.Write("          var fullNamePattern = \"" + pageController.GetLabel("FullNamePattern") + "\";");
                // Follows the order of {0} (first name) and {1} (last name) in the full-name
                // pattern, so search results read the same way as the server-built options.
                pageController.Write("          if(fullNamePattern.indexOf(\"{0}\") > fullNamePattern.indexOf(\"{1}\") ) {");
                pageController.Write("              if(item.LASTNAME != null) {");
                pageController.Write("                  displayText = item.LASTNAME + ' ';");
                pageController.Write("              }");
                pageController.Write("              if(item.FIRSTNAME != null) {");
                pageController.Write("                  displayText += item.FIRSTNAME + ' ';");
                pageController.Write("              }");
                pageController.Write("          }");
                pageController.Write("          else {");
                pageController.Write("              if(item.FIRSTNAME != null) {");
                pageController.Write("                  displayText = item.FIRSTNAME + ' ';");
                pageController.Write("              }");
                pageController.Write("              if(item.LASTNAME != null) {");
                pageController.Write("                  displayText += item.LASTNAME + ' ';");
                pageController.Write("              }");
                pageController.Write("          }");
                // The username is appended in parentheses, matching the server-built options so
                // both lists look alike.
                pageController.Write("          displayText += '(' + item.USERNAME + ')';");
                pageController.Write("          $('#SelectAvailable').append($('<option>', { ");
                pageController.Write("              value: item.ID_USER,");
                pageController.Write("              text : displayText");
                pageController.Write("          }));");
                pageController.Write("       });");
                pageController.Write("  });");
                pageController.Write("  return false;");
                pageController.Write("}");
                pageController.Write("</script>");

                pageController.Write("<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // The last filter value is echoed into the box, HTML-encoded.
                pageController.Write("<input class=\"InputText\" type=\"text\" name=\"FILTER_VALUE\" id=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(strFilterValue) + "\"></input>", false);
                // The handler returns false so the button runs the AJAX search instead of posting
                // the form.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("UserSelectChooseUserButtonOk") + "\" onkeypress=\"if(event.keyCode == 13){ return userSearch(); }\" onclick=\"return userSearch();\">", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                // Shown when a search starts and hidden when its reply arrives.
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\" >");
                pageController.Write("<table cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("UserSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">");
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("UserSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");

                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                // This list is named LIST_ITEM, not ITEM, so the available users are never posted
                // as members.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addItem();\">", false);
                if (datasetUsersLeft != null)
                {
                    IEnumerator datasetUsersLeftEnum = datasetUsersLeft.Tables["USERS"].DefaultView.GetEnumerator();
                    while (datasetUsersLeftEnum.MoveNext())
                    {
                        DataRowView row = (DataRowView)datasetUsersLeftEnum.Current;
                        userFirstName = DataAccess.GetStringFieldValue(row, "FIRSTNAME");
                        userLastName = DataAccess.GetStringFieldValue(row, "LASTNAME");
                        // FullNamePattern is filled with first name as {0} and last name as {1},
                        // the same order the search script checks for.
                        userDisplayName = pageController.GetLabel("FullNamePattern",userFirstName, userLastName);
                        userName = DataAccess.GetStringFieldValue(row, "USERNAME");
                        intUserId = DataAccess.GetInt32FieldValue(row, "ID_USER", -1);
                        // Each option carries the id as its value, with extra firstname,
                        // displayname and lastname attributes, all HTML-encoded.
                        pageController.Write("<option value=\"" + intUserId + "\" firstname=\"" + pageController.Server.HtmlEncode(userFirstName) + "\" displayname=\"" + pageController.Server.HtmlEncode(userDisplayName) + "\" lastname=\"" + pageController.Server.HtmlEncode(userLastName) + "\">" + pageController.Server.HtmlEncode(userDisplayName) + " (" + pageController.Server.HtmlEncode(userName) + ")</option>");
                    }
                }
                pageController.Write("</select></td>");
                // Null when the full list was skipped, hence the null-conditional dispose.
                datasetUsersLeft?.Dispose();
                pageController.Write("<td class=\"CellButtonTransfer\">");
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">", false);
                // addItem and removeItem move options between the available and selected lists.
                // Double-clicking either list does the same.
                pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addItem();\" value=\"&gt;&gt;\" />&nbsp;", false);
                pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeItem();\" value=\"&lt;&lt;\" />");
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                // Named ITEM. Its options, all selected by validate, are what the save post turns
                // into memberships.
                pageController.Write("<select class=\"SelectSelected\" size=\"12\" multiple=\"multiple\" name=\"ITEM\" ondblclick=\"removeItem();\">", false);
                
                // Filled from either the posted ITEM ids or the group's stored members, as chosen
                // above.
                IEnumerator datasetUsersRightEnum = datasetUsersRight.Tables["USERS"].DefaultView.GetEnumerator();
                while (datasetUsersRightEnum.MoveNext())
                {
                    DataRowView row = (DataRowView)datasetUsersRightEnum.Current;
                    userFirstName = DataAccess.GetStringFieldValue(row, "FIRSTNAME");
                    userLastName = DataAccess.GetStringFieldValue(row, "LASTNAME");
                    userDisplayName = pageController.GetLabel("FullNamePattern",userFirstName, userLastName);
                    userName = DataAccess.GetStringFieldValue(row, "USERNAME");
                    intUserId = DataAccess.GetInt32FieldValue(row, "ID_USER", -1);
                    pageController.Write("<option value=\"" + intUserId + "\" firstname=\"" + pageController.Server.HtmlEncode(userFirstName) + "\" displayname=\"" + pageController.Server.HtmlEncode(userDisplayName) + "\" lastname=\"" + pageController.Server.HtmlEncode(userLastName) + "\">" + pageController.Server.HtmlEncode(userDisplayName) + " (" + pageController.Server.HtmlEncode(userName) + ")</option>");
                }

                datasetUsersRight.Dispose();
                pageController.Write("</select></td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("</div>");

                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // Closes the dialog without saving. The group form keeps its current member count.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UserSelectFooterButtonClose") + "\" onclick=\"window.parent.$WFD_GROUP_LVL2.dialog('close');\">", false);
                // Runs validate, which sets SAVE_REQUEST, selects every member option and submits
                // FORM_ITEMS.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UserSelectFooterButtonSave") + "\" onclick=\"validate();\">", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</form>");
                pageController.Write("</body>");
                pageController.Write("</html>");
            }
        }
	}
}
