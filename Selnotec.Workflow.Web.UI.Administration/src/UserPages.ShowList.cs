/*
 * Renders the administration page that lists directory users, and only for an administrator.
 * Request parameters are read first and turned into a FilterCriteriaCollection. That collection
 * drives both the count and the page query sent to DirectoriesManager. HTML is then written
 * straight to the PageController in a fixed order: head with inline script, shared header, menu
 * bar, table, hidden dialog containers, and a closing script that sets up those dialogs. When no
 * user matches, the method writes only an empty header table and no selection form. Any failure
 * after the header has started writes an error message and ends the method early.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.IO;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;


namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class UserPages
  {
    /// <summary>
    /// Shows the list page.
    /// </summary>
    /// <param name="pageController">page controller.</param>
    public static void ShowList(PageController pageController)
    {
      // Only administrators may see the list. Anyone else gets an error message and nothing more.
      // The cast assumes the current identity is a UserIdentity; any other type would make the
      // cast throw.
      if (!((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
        return;
      }
      // Holds the total number of matching users from CountUsers. It selects the empty branch when
      // zero and drives the page count otherwise.
      int i;
      // Zero-based index of the rendered row, shared by the row id and the checkbox handler.
      int rowNumber = 0;
      bool alt = false;
      // The token is fetched before any output but registered as a hidden field only after
      // ShowHeader has run.
      string csrfToken = pageController.GetDalviVioCsrfToken(true);
      // -1 means no directory was given. A criterion is added only for values above zero.
      int id_directory = pageController.GetInt32HttpParameter("ID_DIRECTORY", -1);
      int id_group = pageController.GetInt32HttpParameter("ID_GROUP", -1);
      // One-based page requested by the client. It is clamped later against the real page count.
      int absolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
      // The default sort is the localized full-name ordering over first and last name. It may hold
      // several comma-separated columns, which are split further down.
      string sortBy = pageController.GetHttpParameter("SORTBY", pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }));
      string order = pageController.GetHttpParameter("ORDER", "ASC");
      string filter_field = pageController.GetHttpParameter("FILTER_FIELD", "LASTNAME");
      string filter_value = pageController.GetHttpParameter("FILTER_VALUE");
      int filter_profile = pageController.GetInt32HttpParameter("FILTER_PROFILE", -1);
      // The default ACTIVE_OR_INACTIVE hides archived users without filtering on the active flag.
      string filter_status = pageController.GetHttpParameter("FILTER_STATUS", "ACTIVE_OR_INACTIVE");
      string filter_license_type = pageController.GetHttpParameter("FILTER_LICENSE_TYPE", "ALL");
      string delete_error_msg = pageController.GetHttpParameter("DELETE_ERROR_MSG");
      // Rows per page, used together with absolutePage when fetching one page of users.
      int listPageSize = pageController.AdministrationListPageSize;

      DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
      int? id_default_directory = directoryManager.GetDefaultDirectoryId();
      // When FILTER_DIRECTORY is absent, the list is limited to the default directory if one
      // exists, and is unfiltered (-1) otherwise.
      int filter_directory = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", id_default_directory.GetValueOrDefault(-1));

      // The license-type filter only applies when listing active users. Any other status resets it
      // to ALL, so CountUsers and GetUsers ignore it.
      if (filter_status != "ACTIVE")
      {
        filter_license_type = "ALL";
      }

      // A last-name search also matches first names, so one typed value finds a user by either
      // part of the name.
      if ((filter_field == "LASTNAME") && (!String.IsNullOrEmpty(filter_value)))
      {
        // The value is upper-cased and compared with Like against UPPER(column), so letter case is
        // ignored on both sides.
        filterCriteria.Add(new FilterCriteria("LASTNAME", filter_value.ToUpper(), "UPPER(LASTNAME)", ComparisonOperators.Like));
        filterCriteria.Add(new FilterCriteria("FIRSTNAME", filter_value.ToUpper(), "UPPER(FIRSTNAME)", ComparisonOperators.Like));
      }
      else if (!String.IsNullOrEmpty(filter_value))
      {
        // The accepted search fields are the ones BuildFilteredFields fills, plus GROUPNAME, which
        // is only valid here.
        KeyedList filteredFields = new KeyedList();
        BuildFilteredFields(pageController, filteredFields);
        filteredFields.Add("GROUPNAME", pageController.GetLabel("UserFormHeaderFilterSearchOnGroupName"));
        // A field outside that list stops the method before any HTML is written, so its name never
        // reaches the UPPER(...) expression built below.
        if (!filteredFields.Contains(filter_field))
        {
          pageController.WriteErrorMessage(pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldErrorTitle"), pageController.GetLabel("FormHeaderFilterSearchOnInvalidFieldError", filter_field));
          return;
        }
        // Same case-insensitive Like match as the last-name search, but on the chosen field alone.
        filterCriteria.Add(new FilterCriteria(filter_field, filter_value.ToUpper(), "UPPER(" + filter_field + ")", ComparisonOperators.Like));
      }
      
      // id_directory and filter_directory each add their own ID_DIRECTORY criterion when set, so
      // both can be present at once.
      if (id_directory > 0)
      {
        filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", id_directory, ComparisonOperators.Equal));
      }

      if (id_group > 0)
      {
        filterCriteria.Add(new FilterCriteria("ID_GROUP", id_group, ComparisonOperators.Equal));
      }

      // Unlike id_directory, any value other than -1 is applied here, including zero.
      if (filter_directory != -1)
      {
        filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", filter_directory, ComparisonOperators.Equal));
      }

      // -1 means every profile. Any other value restricts the list to that ID_PROFILE.
      if (filter_profile != -1)
      {
        filterCriteria.Add(new FilterCriteria("ID_PROFILE", filter_profile, ComparisonOperators.Equal));
      }
      // Status maps to criteria as follows. ACTIVE gives ACTIVE=Y and ARCHIVE=N. INACTIVE gives
      // ACTIVE=N and ARCHIVE=N. ARCHIVE gives ARCHIVE=Y only. ALL adds nothing.
      // ACTIVE_OR_INACTIVE, like any other value, gives ARCHIVE=N only.
      switch (filter_status)
      {
        case "ACTIVE":
          filterCriteria.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal));
          break;
        case "INACTIVE":
          filterCriteria.Add(new FilterCriteria("ACTIVE", "N", ComparisonOperators.Equal));
          break;
      }

      // Archived users appear only under ARCHIVE or ALL. Every other non-null status excludes
      // them.
      if (filter_status == "ARCHIVE")
      {
        filterCriteria.Add(new FilterCriteria("ARCHIVE", "Y", ComparisonOperators.Equal));
      }
      else if (filter_status != "ALL" && filter_status != null)
      {
        filterCriteria.Add(new FilterCriteria("ARCHIVE", "N", ComparisonOperators.Equal));
      }
      
      // Opens the document and writes the page title. The rest of the head (scripts, styles and
      // the closing tag) is appended right after it.
      pageController.BuildHtmlHeader(
        pageController.GetLabel("UserPageTitle"),
        false,
        false,
        false,
        "HTML 5",
        true,
        true,
        true,
        ""
      );

      // The version value is appended as a query string to the dialog script and stylesheet URLs.
      pageController.Write(
        "<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>"
      );

      pageController.Write(
        "<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />"
      );

      // Both helpers write the action into the QUERY field of FORM_SELECTION and set one request
      // flag to Y, then submit through a confirmation dialog. The flag fields exist only when the
      // list is not empty, because that is the only branch that writes FORM_SELECTION.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("function activateSelectedUsers(theSaveFunction, message) {");
      pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = theSaveFunction;");
      pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_ACTIVATE_REQUEST.value = 'Y';");
      // The confirm dialog title goes through FormatUnicodeStringToHexa before being placed inside
      // the single-quoted JavaScript string.
      pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'), message, '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "');");
      pageController.Write("}");

      pageController.Write("function deactivateSelectedUsers(theSaveFunction, message) {");
      pageController.Write("  document.getElementById('FORM_SELECTION').QUERY.value = theSaveFunction;");
      pageController.Write("  document.getElementById('FORM_SELECTION').MULTI_DEACTIVATE_REQUEST.value = 'Y';");
      pageController.Write("  submitFormJQuery(document.getElementById('FORM_SELECTION'), message, '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "');");
      pageController.Write("}");

      pageController.Write("</script>");

      pageController.Write("</head>");
      // ShowHeader runs inside a try so that a directory failure replaces the page body with an
      // error message.
      try
      {
        ShowHeader(pageController, "LIST", true);
        pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);
      }
      catch (DirectoryAdministrationException dirEx)
      {
        // A DirectoryAdministrationException shows only its message. Any other exception is also
        // passed along as an object below.
        pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), dirEx.Message);
        return;
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), ex.Message, ex);
        return;
      }

      // The count is taken before paging, since CountPages needs it to clamp the requested page.
      try
      {
        i = directoryManager.CountUsers(filterCriteria, filter_license_type);
      }
      catch
      {
        // Any counting failure is reported with the generic unexpected-error text rather than the
        // exception's message.
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
        return;
      }

      // True only when neither directory parameter applies. It is the only case in which the
      // Directory column is shown. With a default directory configured and no FILTER_DIRECTORY
      // sent, filter_directory holds that directory's id, so this is false.
      bool noFilterDirectory = (filter_directory == -1 && id_directory == -1);

      // With no matching user the page shows only New and Refresh buttons plus the "no record"
      // label. No selection form and no rows are written.
      if (i == 0)
      {
        pageController.Write("<table class=\"Menu MenuUsers\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        // New User clears ID_USER to -1 and submits the FORM_FILTER form with QUERY set to
        // USER_FORM.
        pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='USER_FORM';document.getElementById('FORM_FILTER').ID_USER.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("UserMenuNewUser") + "\"/></td>");
        // In this branch Refresh also resets ABSOLUTE_PAGE to 1 before resubmitting USER_LIST.
        pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').ABSOLUTE_PAGE.value=1;document.getElementById('FORM_FILTER').QUERY.value='USER_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("UserMenuRefreshUsersList") + "\"/></td>");
        pageController.Write("<td class=\"Counter\">");
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserListHeaderNoRecordFound") + "</span>");

        // Trial licenses skip the checks entirely. A non-negative NbAdministrators checks only the
        // administrator license. Otherwise the requester license is checked before the full-user
        // license, and at most one message is written. For example, with NbAdministrators at -1
        // and both checks failing, only LicenseUsr002 appears.
        if (!pageController.LicenseProperties.IsTrial)
        {
          if (pageController.LicenseProperties.NbAdministrators >= 0)
          {
            if (pageController.IsAdministratorsLicenseFailed())
            {
              pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr005") + "</span>");
            }
          }
          else if (pageController.IsRequestersLicenseFailed())
          {
            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr002") + "</span>");
          }
          else if (pageController.IsFullUsersLicenseFailed())
          {
            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr001") + "</span>");
          }
        }

        pageController.Write("</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");

        pageController.Write("<table class=\"ListBody ListBodyUsers\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr>");
        // The select-all box is drawn disabled because there is nothing to select.
        pageController.Write("<td class=\"CellHeaderCheckBox\" width=\"25px\" nowrap><input type=\"checkbox\" class=\"CheckBox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" disabled=\"disabled\"/></td>");
        // The Directory column is added only when no directory filter applies. The other columns
        // get wider widths when it is absent.
        if (noFilterDirectory)
        {
          pageController.ShowListCellHeader(pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }), pageController.GetLabel("FullNamePattern", new string[] { pageController.GetLabel("UserListBodyCellHeaderFirstName"), pageController.GetLabel("UserListBodyCellHeaderLastName") }), "200px", order, sortBy);
          pageController.ShowListCellHeader("USERS.USERNAME", pageController.GetLabel("UserListBodyCellHeaderUserName"), "200px", order, sortBy);
          pageController.ShowListCellHeader("PROFILE.DESCRIPTION", pageController.GetLabel("UserListBodyCellHeaderProfile"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.ACTIVE", pageController.GetLabel("UserListBodyCellHeaderStatus"), "75px", order, sortBy);
          pageController.ShowListCellHeader("DIRECTORY.DIRNAME", pageController.GetLabel("UserListBodyCellHeaderDirectory"), "100px", order, sortBy);
          pageController.ShowListCellHeader(pageController.GetLabel("FullNameOrderPattern", new string[] { "MANAGER_FIRSTNAME", "MANAGER_LASTNAME" }), pageController.GetLabel("UserListBodyCellHeaderManager"), "125px", order, sortBy);
          pageController.ShowListCellHeader("USERS.DEPARTMENT", pageController.GetLabel("UserListBodyCellHeaderDepartment"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.COMPANY", pageController.GetLabel("UserListBodyCellHeaderCompany"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.JOBTITLE", pageController.GetLabel("UserListBodyCellHeaderJobTitle"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.CITY", pageController.GetLabel("UserListBodyCellHeaderCity"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.COUNTRY", pageController.GetLabel("UserListBodyCellHeaderCountry"), "100px", order, sortBy);
          // An empty trailing header cell of 25px, with no sort key or label.
          pageController.ShowListCellHeader((string)null, (string)null, "25px", (string)null, (string)null);
        }
        else
        {
          pageController.ShowListCellHeader(pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }), pageController.GetLabel("FullNamePattern", new string[] { pageController.GetLabel("UserListBodyCellHeaderFirstName"), pageController.GetLabel("UserListBodyCellHeaderLastName") }), "250px", order, sortBy);
          pageController.ShowListCellHeader("USERS.USERNAME", pageController.GetLabel("UserListBodyCellHeaderUserName"), "225px", order, sortBy);
          pageController.ShowListCellHeader("PROFILE.DESCRIPTION", pageController.GetLabel("UserListBodyCellHeaderProfile"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.ACTIVE", pageController.GetLabel("UserListBodyCellHeaderStatus"), "75px", order, sortBy);
          pageController.ShowListCellHeader(pageController.GetLabel("FullNameOrderPattern", new string[] { "MANAGER_FIRSTNAME", "MANAGER_LASTNAME" }), pageController.GetLabel("UserListBodyCellHeaderManager"), "150px", order, sortBy);
          pageController.ShowListCellHeader("USERS.DEPARTMENT", pageController.GetLabel("UserListBodyCellHeaderDepartment"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.COMPANY", pageController.GetLabel("UserListBodyCellHeaderCompany"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.JOBTITLE", pageController.GetLabel("UserListBodyCellHeaderJobTitle"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.CITY", pageController.GetLabel("UserListBodyCellHeaderCity"), "100px", order, sortBy);
          pageController.ShowListCellHeader("USERS.COUNTRY", pageController.GetLabel("UserListBodyCellHeaderCountry"), "100px", order, sortBy);
          pageController.ShowListCellHeader((string)null, (string)null, "25px", (string)null, (string)null);
        }

        pageController.Write("</tr>");
        pageController.Write("</table>");
      }
      else
      {
        // Each comma-separated column in sortBy gets the same direction. For example, sortBy "A,B"
        // with order DESC yields A→DESC and B→DESC.
        KeyedList sort = new KeyedList();

        // The split is on a comma alone, so spaces around the commas stay part of the column
        // names.
        IEnumerator sortColumns = sortBy.Split(Convert.ToChar(",")).GetEnumerator();
        while (sortColumns.MoveNext())
        {
          sort.Add(sortColumns.Current, order);
        }

        int pages;
        DataSet userList;

        try
        {
          // A requested page beyond the last one is pulled back. For example, with 3 pages and
          // ABSOLUTE_PAGE=5, page 3 is fetched.
          pages = pageController.CountPages(i);
          if (pages < absolutePage)
            absolutePage = pages;

          // Fetches one page of rows with the same filters and license type as the count, sorted
          // by the sort list.
          userList = directoryManager.GetUsers(absolutePage, listPageSize, new string[] { "ID_USER", "USERNAME", "LASTNAME", "FIRSTNAME", "ACTIVE", "DIRNAME", "ARCHIVE", "PROFILE_DESCRIPTION", "USERS.BUILTIN", "MANAGER", "MANAGER_LASTNAME", "MANAGER_FIRSTNAME", "DEPARTMENT", "COMPANY", "JOBTITLE", "CITY", "COUNTRY" }, sort, filterCriteria, filter_license_type);
          // If that page comes back empty while past page 1, the previous page is fetched once
          // instead.
          if ((userList.Tables["USERS"].Rows.Count == 0) && (absolutePage > 1))
          {
            absolutePage--;
            userList = directoryManager.GetUsers(absolutePage, listPageSize, new string[] { "ID_USER", "USERNAME", "LASTNAME", "FIRSTNAME", "ACTIVE", "DIRNAME", "ARCHIVE", "PROFILE_DESCRIPTION", "USERS.BUILTIN", "MANAGER", "MANAGER_LASTNAME", "MANAGER_FIRSTNAME", "DEPARTMENT", "COMPANY", "JOBTITLE", "CITY", "COUNTRY" }, sort, filterCriteria, filter_license_type);
          }
        }
        catch
        {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
          return;
        }

        pageController.Write("<table class=\"Menu MenuUsers\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='USER_FORM';document.getElementById('FORM_FILTER').ID_USER.value=-1;document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("UserMenuNewUser") + "\"/></td>");
        // Unlike the empty-result Refresh, this one keeps the current ABSOLUTE_PAGE.
        pageController.Write("<td class=\"Item\" width=\"100px\"><input type=\"button\" class=\"ListHeaderButton\" onclick=\"document.getElementById('FORM_FILTER').QUERY.value='USER_LIST';document.getElementById('FORM_FILTER').submit();\" value=\"" + pageController.GetLabel("UserMenuRefreshUsersList") + "\"/></td>");
        pageController.Write("<td class=\"Item\">");
        // Activate, Deactivate and Delete start disabled. Their onclick handlers pass USER_SAVE as
        // the action and a hexa-formatted confirmation label.
        pageController.Write("<input type=\"button\" id=\"listActivateBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"activateSelectedUsers('USER_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmUsersActivation")) + "')\" value=\"" + pageController.GetLabel("UserListHeaderActivateLink") + "\"/>");
        pageController.Write("</td>");
        pageController.Write("<td class=\"Item\">");
        pageController.Write("<input type=\"button\" id=\"listDeactivateBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"deactivateSelectedUsers('USER_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmUsersDeactivation")) + "')\" value=\"" + pageController.GetLabel("UserListHeaderDeactivateLink") + "\"/>");
        pageController.Write("</td>");
        pageController.Write("<td class=\"Item\">");
        // Delete goes through deleteSelectedItemsJQuery. It gets both the prompt and the dialog
        // title as hexa-formatted labels.
        pageController.Write("<input type=\"button\" id=\"listDeleteBtn\" class=\"ListHeaderButton\" disabled=\"disabled\" onclick=\"deleteSelectedItemsJQuery('USER_SAVE','" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "')\" value=\"" + pageController.GetLabel("UserListHeaderDeleteLink") + "\"/>");
        pageController.Write("</td>");

        pageController.Write("<td class=\"Counter\">");
        // The label gets the total match count i, not the number of rows on this page.
        pageController.Write("<span class=\"Label\">" + pageController.GetCountedLabel("UserListHeaderUsersFound", i) + "</span>");

        // Same license warning logic as in the empty-result branch.
        if (!pageController.LicenseProperties.IsTrial)
        {
          if (pageController.LicenseProperties.NbAdministrators >= 0)
          {
            if (pageController.IsAdministratorsLicenseFailed())
            {
              pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr005") + "</span>");
            }
          }
          else if (pageController.IsRequestersLicenseFailed())
          {
            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr002") + "</span>");
          }
          else if (pageController.IsFullUsersLicenseFailed())
          {
            pageController.Write("<span class=\"LabelLicenseError\">" + pageController.GetLabel("LicenseUsr001") + "</span>");
          }
        }
        pageController.Write("</td>");
        
        pageController.Write("<td class=\"EmptyItem\" style=\"text-align:left;\" > ");
        // With no DELETE_ERROR_MSG the error icon is hidden. Otherwise the HTML-encoded message
        // becomes its tooltip, and a click fades the icon out.
        pageController.Write("  <img id=\"AjaxErrorImage\" class=\"AjaxImage\" " + (string.IsNullOrEmpty(delete_error_msg) ? " style=\" display:none;\" " : " title=\"" + HttpContext.Current.Server.HtmlEncode(delete_error_msg) + "\" ") + "\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator-white.png\" onclick=\"$('#AjaxErrorImage').fadeOut();\">");
        pageController.Write("</td>");

        // Paging controls appear only when there are at least two pages. Otherwise an empty paging
        // cell keeps the table layout.
        if (pages < 2)
        {
          pageController.Write("<td class=\"Paging\">&nbsp;</td>");
        }
        else
        {
          pageController.Paging("USER_LIST", absolutePage, pages);
        }

        pageController.Write("</tr>");
        pageController.Write("</table>");

        pageController.Write("<section class=\"SectionUsers\">");
        pageController.Write("<div id=\"categoryList\" class=\"DynamicListWrapper\">");
        // FORM_SELECTION posts back to the same script. The hidden fields below carry the current
        // filter, sort and page, so that a submission can rebuild the same list.
        pageController.Write("<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SELECTION\" action=\"" + pageController.ScriptPath + "\">", false);
        // QUERY defaults to USER_LIST. The activate and deactivate helpers overwrite it with their
        // save action before submitting.
        pageController.RegisterHiddenField("QUERY", "USER_LIST");
        pageController.RegisterHiddenField("MULTI_DEL_REQUEST");
        pageController.RegisterHiddenField("MULTI_ACTIVATE_REQUEST");
        pageController.RegisterHiddenField("MULTI_DEACTIVATE_REQUEST");
        pageController.RegisterHiddenField("FILTER_ACTIVE", pageController.GetHttpParameter("FILTER_ACTIVE"));
        pageController.RegisterHiddenField("FILTER_ARCHIVE", pageController.GetHttpParameter("FILTER_ARCHIVE"));
        pageController.RegisterHiddenField("FILTER_VALUE", filter_value);
        pageController.RegisterHiddenField("FILTER_FIELD", filter_field);
        // The resolved filter_directory is written back, so a default-directory filter chosen on
        // this request stays in effect on the next one.
        pageController.RegisterHiddenField("FILTER_DIRECTORY", filter_directory);
        pageController.RegisterHiddenField("FILTER_PROFILE", filter_profile);
        pageController.RegisterHiddenField("ABSOLUTE_PAGE", absolutePage);
        pageController.RegisterHiddenField("SORTBY", sortBy);
        pageController.RegisterHiddenField("ORDER", order);
        pageController.RegisterHiddenField("DELETE_ERROR_MSG", delete_error_msg);

        // dynamicList() is called before the table is written.
        pageController.Write("<script type='text/javascript'>dynamicList()");
        pageController.Write("</script>");

        pageController.Write("<table class=\"ListBody ListBodyUsers DynamicList\" cellspacing=\"0\" cellpadding=\"0\">");

        pageController.Write("<thead>");
        pageController.Write("<tr>");
        pageController.Write("<th class=\"CellHeaderCheckBox\">");
        pageController.Write("<span class=\"InvisibleLabel\"></span>");
        pageController.Write("<div>");
        // The select-all box hands the whole FORM_SELECTION form to selectionAll.
        pageController.Write("<input type=\"checkbox\" class=\"CheckBox\" name=\"SELECTION_ALL\" id=\"SELECTION_ALL\" onClick=\"javascript:{selectionAll(document.getElementById('FORM_SELECTION'))}\"/>");
        pageController.Write("</div>");
        pageController.Write("</th>");

        // The column set mirrors the empty-result header, including the Directory column only when
        // noFilterDirectory is true. Widths are left null here, except for the trailing 25px cell.
        if (noFilterDirectory)
        {
          pageController.ShowListCellHeaderHome(pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }), pageController.GetLabel("FullNamePattern", new string[] { pageController.GetLabel("UserListBodyCellHeaderFirstName"), pageController.GetLabel("UserListBodyCellHeaderLastName") }), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.USERNAME", pageController.GetLabel("UserListBodyCellHeaderUserName"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("PROFILE.DESCRIPTION", pageController.GetLabel("UserListBodyCellHeaderProfile"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.ACTIVE", pageController.GetLabel("UserListBodyCellHeaderStatus"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("DIRECTORY.DIRNAME", pageController.GetLabel("UserListBodyCellHeaderDirectory"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome(pageController.GetLabel("FullNameOrderPattern", new string[] { "MANAGER_FIRSTNAME", "MANAGER_LASTNAME" }), pageController.GetLabel("UserListBodyCellHeaderManager"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.DEPARTMENT", pageController.GetLabel("UserListBodyCellHeaderDepartment"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.COMPANY", pageController.GetLabel("UserListBodyCellHeaderCompany"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.JOBTITLE", pageController.GetLabel("UserListBodyCellHeaderJobTitle"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.CITY", pageController.GetLabel("UserListBodyCellHeaderCity"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.COUNTRY", pageController.GetLabel("UserListBodyCellHeaderCountry"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome(null, null, "25px", null, null, null);
        }
        else
        {
          pageController.ShowListCellHeaderHome(pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }), pageController.GetLabel("FullNamePattern", new string[] { pageController.GetLabel("UserListBodyCellHeaderFirstName"), pageController.GetLabel("UserListBodyCellHeaderLastName") }), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.USERNAME", pageController.GetLabel("UserListBodyCellHeaderUserName"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("PROFILE.DESCRIPTION", pageController.GetLabel("UserListBodyCellHeaderProfile"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.ACTIVE", pageController.GetLabel("UserListBodyCellHeaderStatus"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome(pageController.GetLabel("FullNameOrderPattern", new string[] { "MANAGER_FIRSTNAME", "MANAGER_LASTNAME" }), pageController.GetLabel("UserListBodyCellHeaderManager"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.DEPARTMENT", pageController.GetLabel("UserListBodyCellHeaderDepartment"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.COMPANY", pageController.GetLabel("UserListBodyCellHeaderCompany"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.JOBTITLE", pageController.GetLabel("UserListBodyCellHeaderJobTitle"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.CITY", pageController.GetLabel("UserListBodyCellHeaderCity"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome("USERS.COUNTRY", pageController.GetLabel("UserListBodyCellHeaderCountry"), null, order, sortBy, null);
          pageController.ShowListCellHeaderHome(null, null, "25px", null, null, null);
        }
        
        pageController.Write("</tr>");
        pageController.Write("</thead>");

        pageController.Write("<tbody>");

        // Rows are read through the table's DefaultView.
        IEnumerator recordList = userList.Tables["USERS"].DefaultView.GetEnumerator();

        userList.Dispose();
        while (recordList.MoveNext())
        {
          // DESCRIPTION is read with the DataAccess string helper, like the other text fields.
          DataRowView record = (DataRowView)recordList.Current;

          // A missing ID_USER yields -1. That value then appears in the checkbox value and the
          // edit link.
          int id_user = DataAccess.GetInt32FieldValue(record, "ID_USER", -1);
          string username = DataAccess.GetStringFieldValue(record, "USERNAME");
          string lastname = DataAccess.GetStringFieldValue(record, "LASTNAME");
          string firstname = DataAccess.GetStringFieldValue(record, "FIRSTNAME");
          string active = DataAccess.GetStringFieldValue(record, "ACTIVE");
          string profile_description = DataAccess.GetStringFieldValue(record, "DESCRIPTION");
          // The display name is built from the localized FullNamePattern with first and last name,
          // in that order.
          string fullname = pageController.GetLabel("FullNamePattern", new string[] { firstname, lastname });
          string dirname = DataAccess.GetStringFieldValue(record, "DIRNAME");
          string archived = DataAccess.GetStringFieldValue(record, "ARCHIVE");

          // Rows alternate, with the first one drawn as AltRow. The counter rowNumber gives each row the
          // id "lineN" and is also the index passed to enableDeleteButton, so the two must advance
          // together.
          alt = !alt;
          // Unhovering restores the row's style through the same setTableRowStyle call used on
          // hover.
          pageController.Write("<tr class=\"" + (!alt ? "Row" : "AltRow") + "\" id=\"line" + rowNumber.ToString() + "\" onmouseover=\"setTableRowStyle(this);\" onmouseout=\"setTableRowStyle(this);\">");
          pageController.Write("<td class=\"CellCheckBox\">", false);
          // Each checkbox carries the user id as its value under the shared name SELECTION. A
          // click passes rowNumber to enableDeleteButton and clears SELECTION_ALL.
          pageController.Write("<input type=\"checkbox\" id=\"SELECTION\" name=\"SELECTION\" onclick=\"enableDeleteButton(this,document.getElementById('FORM_SELECTION')," + rowNumber.ToString() + ");document.getElementById('FORM_SELECTION').SELECTION_ALL.checked=false;\" value=\"" + id_user.ToString() + "\"/>", false);
          pageController.Write("</td>");
          // Cell classes take a ByDir suffix when the Directory column is hidden, so the styles
          // can size the wider columns.
          pageController.Write("<td class=\"CellText UserName" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          // The tooltip is the TooltipEdit label followed directly by the full name, each part
          // HTML-encoded. The link opens USER_FORM for this id through the FORM_FILTER form.
          pageController.Write("<a class=\"Link\" title=\"" + HttpContext.Current.Server.HtmlEncode(pageController.GetLabel("TooltipEdit")) + HttpContext.Current.Server.HtmlEncode(fullname) + "\" href=\"javascript:{edit('USER_FORM'," + id_user.ToString() + ",document.getElementById('FORM_FILTER'),document.getElementById('FORM_FILTER').ID_USER)}\">" + HttpContext.Current.Server.HtmlEncode(fullname) + "</a>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserUsername" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(username) + "\">" + HttpContext.Current.Server.HtmlEncode(username) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserProfile" + (noFilterDirectory ? "" : "ByDir") + "\">", false);
          // The profile text is a label looked up under a key built from DB_PROFILES_DESCRIPTION_
          // and the row's description value.
          pageController.Write("<span class=\"Label\">" + pageController.GetLabel("DB_PROFILES_DESCRIPTION_" + profile_description) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserStatus" + (noFilterDirectory ? "" : "ByDir") + "\">", false);

          // Archived takes precedence over the active flag. Any ACTIVE value other than Y counts
          // as inactive.
          if (archived != "Y")
          {
            if (active == "Y")
            {
              pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserListBodyStatusActive") + "</span>", false);
            }
            else
            {
              pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserListBodyStatusInactive") + "</span>", false);
            }
          }
          else
          {
            pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserListBodyStatusArchived") + "</span>", false);
          }

          pageController.Write("</td>");
          // Emitted only when the header also has a Directory column, so the row and header cell
          // counts match.
          if (noFilterDirectory)
          {
            pageController.Write("<td class=\"CellText UserDirectoryName TextEllipsis\">", false);
            pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(dirname) + "\">" + HttpContext.Current.Server.HtmlEncode(dirname) + "</span>", false);
            pageController.Write("</td>");
          }
          // The manager cell stays empty unless MANAGER is set. When it is, the cell shows the
          // localized full name with the MANAGER value in parentheses.
          string sManagerName = null;
          if (DataAccess.GetStringFieldValue(record, "MANAGER", null) != null)
          {
            sManagerName = pageController.GetLabel("FullNamePattern", new string[] { DataAccess.GetStringFieldValue(record, "MANAGER_FIRSTNAME"), DataAccess.GetStringFieldValue(record, "MANAGER_LASTNAME") }) + " (" + DataAccess.GetStringFieldValue(record, "MANAGER") + ")";
          }
          pageController.Write("<td class=\"CellText UserManagerName" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(sManagerName) + "\">" + HttpContext.Current.Server.HtmlEncode(sManagerName) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserDepartment" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "DEPARTMENT")) + "\">" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "DEPARTMENT")) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserCompany" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "COMPANY")) + "\">" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "COMPANY")) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserJobTitle" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "JOBTITLE")) + "\">" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "JOBTITLE")) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserCity" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "CITY")) + "\">" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "CITY")) + "</span>", false);
          pageController.Write("</td>");
          pageController.Write("<td class=\"CellText UserCountry" + (noFilterDirectory ? "" : "ByDir") + " TextEllipsis\">", false);
          pageController.Write("<span class=\"Label\" title=\"" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "COUNTRY")) + "\">" + HttpContext.Current.Server.HtmlEncode(DataAccess.GetStringFieldValue(record, "COUNTRY")) + "</span>", false);
          pageController.Write("</td>");
          // Fills the trailing column that matches the empty 25px header cell.
          pageController.Write("<td>&nbsp;</td>");
          pageController.Write("</tr>");
          // Incremented only after the row is finished, so the first row gets line0 and index 0.
          rowNumber++;
        }
        pageController.Write("</tbody>");

        pageController.Write("</table>");
        pageController.Write("</form>");

        pageController.Write("</div>");
        pageController.Write("</section>");

      }

      // Hidden containers that the closing script turns into jQuery UI dialogs. They are written
      // on both branches.
      pageController.Write("<div id=\"WFD_USERSLIST_LVL2\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

      pageController.Write("</body>");
      pageController.Write("</html>");

      // This script is written after the closing html tag. It passes the images path and
      // hexa-formatted button labels to the dialog code.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
      // Each dialog is created with autoOpen false, so it stays hidden until script opens it. The
      // resulting objects are kept in page-level variables.
      pageController.Write("  $WFD_USERSLIST_LVL2 = $(\"#WFD_USERSLIST_LVL2\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      // Stores the current window in a page-level variable.
      pageController.Write("  $WFD_SHOW_FORM_USERSLIST_DOC = window;");
      pageController.Write("</script>");
    }

  }
}
