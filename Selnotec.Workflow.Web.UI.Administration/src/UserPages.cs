/*
 * Writes the opening of a user administration page: the body tag, a header table with a title and
 * a way back to the list, and a filter form that posts the current filters back to the same
 * script. Request parameters for paging, sorting, directory, profile, status, license type and
 * search field are read first, and their values choose the selected options and fill hidden
 * fields, so a resubmit keeps them. When a user id is posted, that user's name is loaded from the
 * directories store and becomes the edit title. The filter form is always emitted, even when
 * hidden, because the header links submit it by id.
 */
namespace Selnotec.Workflow.Web.UI.Administration {
  using System;
  using System.Data;
  using System.Web.UI;

  using Selnotec.My.Collections;
  using Selnotec.My.Data;
  using Selnotec.Web.UI;
  using Selnotec.Security;
  using Selnotec.Workflow.Directories;
  using Selnotec.Workflow.Security;

  public partial class UserPages {
    /// <summary>
    /// Affiche l'entête de la page.
    /// </summary>
    /// <param name="pageController">Assistant de gestion de la page.</param>
    /// <param name="status">Statut de la page:</param>
    ///	<list type="bullet">
    ///		<item>
    ///			<description>LIST - Liste des utilisateurs.</description>
    /// 	</item>
    /// 	<item>
    ///			<description>NEW - Création d'un utilisateur.</description>
    ///		</item>
    /// 	<item>
    /// 		<description>EDIT - Mise à jour d'un utilisateur.</description>
    ///		</item>
    ///	</list>
    private static void ShowHeader(PageController pageController, string status, bool showFilterFields) {
      // headerTitle stays null for an unknown status; concatenating null in C# writes an empty
      // string, so the title cell is then blank.
      string headerTitle = null,
        username = null;
      DataSet dsTemp;

      //Récupérer les paramètres...
      int absolutePage = pageController.GetInt32HttpParameter(PageController.ABSOLUTE_PAGE, 1);
      // The default sort comes from a localized pattern built from the first and last name
      // columns, so name order can follow the user's language.
      string sortBy = pageController.GetHttpParameter(PageController.SORTBY, pageController.GetLabel("FullNameOrderPattern", new string[] { "USERS.FIRSTNAME", "USERS.LASTNAME" }));
      string order = pageController.GetHttpParameter(PageController.ORDER, "ASC");
      string filterField = pageController.GetHttpParameter(PageController.FILTER_FIELD, "LASTNAME");
      string filterValue = pageController.GetHttpParameter(PageController.FILTER_VALUE);
      string filterDataType = pageController.GetHttpParameter(PageController.FILTER_DATATYPE);
      string filterStatus = pageController.GetHttpParameter(PageController.FILTER_STATUS, PageController.FILTER_STATUS_ACTIVE_OR_INACTIVE);
      string filterLicenseType = pageController.GetHttpParameter(PageController.FILTER_LICENSE_TYPE, PageController.FILTER_LICENSE_TYPE_ALL);
      // -1 means no directory was posted; the directory drop-down at 166 then falls back to the
      // filtered directory.
      int idDirectory = pageController.GetInt32HttpParameter(PageController.ID_DIRECTORY, -1);
      int idProfile = pageController.GetInt32HttpParameter(PageController.FILTER_PROFILE, -1);
      // Despite its name, this holds the user id from the ID_USER parameter; -1 means no single
      // user is targeted, for example on the list or on a new user.
      int idFolder = pageController.GetInt32HttpParameter(PageController.ID_USER, -1);

      //Initialiser les objets utiles...
      DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      // The same list object is filled with profiles first and replaced at 220 for the search
      // fields.
      KeyedList filteredFields = new KeyedList();

      // A license type filter only applies to active users; for any other status it is forced to
      // ALL, which matches the disabled license drop-down at 201.
      if(filterStatus != PageController.FILTER_STATUS_ACTIVE)
        filterLicenseType = PageController.FILTER_LICENSE_TYPE_ALL;

      //Déterminer le query a utiliser en fonction du mode actif.
      FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();
      // A missing default directory becomes -1, the value of the "all directories" option.
      int defaultDirectoryId = directoriesManager.GetDefaultDirectoryId() ?? -1;
      // Without a posted directory filter, the list is preselected on the default directory, or on
      // "all" when there is none.
      int idFilteredDirectory = pageController.GetInt32HttpParameter(PageController.FILTER_DIRECTORY, defaultDirectoryId);

      //Afficher les informations...
      switch(status) {
        // The body tag differs by status only in its onload script; the BodyDynamicListPages id is
        // added only when the request's QUERY is the user list query.
        case PageController.LIST: //Liste des Utilisateurs...
          if(pageController.Request[PageController.QUERY] == PageController.QUERY_USER_LIST)
            pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\" onload=\"javascript:{formRefresh(document.getElementById('" + PageController.FORM_SELECTION + "'));}\">");
          else
            pageController.Write("<body class=\"AdminPage\" onload=\"javascript:{formRefresh(document.getElementById('" + PageController.FORM_SELECTION + "'));}\">");
          break;
        // On edit, the onload script calls add_groups, a client function the page must define.
        case PageController.EDIT: //Édition d'un Utilisateur...
          if(pageController.Request[PageController.QUERY] == PageController.QUERY_USER_LIST)
            pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\" onload=\"javascript:add_groups();\">");
          else
            pageController.Write("<body class=\"AdminPage\" onload=\"javascript:add_groups();\">");
          break;
        // On creation, focus goes to the USERNAME field of the FORM_SAVE form, so that form must
        // exist in the page when onload runs.
        case PageController.NEW: //Création d'un Utilisateur...
          if(pageController.Request[PageController.QUERY] == PageController.QUERY_USER_LIST)
            pageController.Write("<body id=\"BodyDynamicListPages\" class=\"AdminPage\" onload=\"document.getElementById('" + PageController.FORM_SAVE + "').USERNAME.focus();\">");
          else
            pageController.Write("<body class=\"AdminPage\" onload=\"document.getElementById('" + PageController.FORM_SAVE + "').USERNAME.focus();\">");
          break;
      }
      pageController.Write("<table class=\"Header\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

      // The name is only fetched when a user id was posted; it feeds the edit title at 122.
      if(idFolder != -1) {
        DataRow drUser;

        try {
          //Obtenir les informations d'un seul utilisateur...
          filterCriterias.Add(new FilterCriteria("ID_USER", idFolder, ComparisonOperators.Equal));
          dsTemp = directoriesManager.GetUsers(0, 0, new string[] { "USERNAME" }, null, filterCriterias);
        }
        catch(Exception ex) {
          // Any data access failure is rethrown with a localized generic message, and the original
          // is kept as the inner exception.
          throw new Exception(pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
        }

        //S'assurer que l'utilisateur n'a pas été supprimé par un autre autre administrateur...
        if(dsTemp.Tables[DirectoriesManager.TABLE_USERS].Rows.Count > 0)
          drUser = dsTemp.Tables[DirectoriesManager.TABLE_USERS].Rows[0];
        else {
          // The data set is disposed before throwing, since the throw skips the rest of the
          // method.
          dsTemp.Dispose();
          throw new DirectoryAdministrationException(pageController.GetLabel("ErrorDescriptionRecordNotExist"));
        }
        // Only USERNAME was requested at 90, so it is the only column read from the row.
        username = DataAccess.GetStringFieldValue(drUser, "USERNAME");
      }

      //Définir les informations à afficher...
      pageController.Write("<form style=\"margin:0px\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\" method=\"post\">", false);
      pageController.RegisterHiddenField(PageController.QUERY, PageController.QUERY_USER_LIST);
      pageController.RegisterHiddenField(PageController.ID_FOLDER, idFolder);
      pageController.Write("</form>");

      switch(status) {
        case PageController.LIST:
          headerTitle = pageController.GetLabel("UserHeaderTitleUsersList");
          break;
        case PageController.EDIT:
          // Both edit and new add a locator row whose link submits the filter form, returning to
          // the list with the current filters in the WFG_ADM_MAIN frame.
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"Locator\">", false);
          // The link refers to FORM_FILTER, which is written later at 144; that works because the
          // script runs only on click, after the page has loaded.
          pageController.Write("<a class=\"Link\" href=\"#\" onclick=\"javascript:{document.getElementById('" + PageController.FORM_FILTER + "').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("UserHeaderExtraTitle") + "</a>", false);
          pageController.Write("</td>");
          pageController.Write("</tr>");
          // The username is stored data, so it is HTML-encoded before it goes into the title.
          headerTitle = pageController.Server.HtmlEncode(username);
          break;
        case PageController.NEW: //Création d'un Utilisateur...
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"Locator\">", false);
          pageController.Write("<a class=\"Link\" href=\"javascript:void(0);\" onclick=\"javascript:{document.getElementById('" + PageController.FORM_FILTER + "').submit();}\" target=\"WFG_ADM_MAIN\">" + pageController.GetLabel("UserHeaderExtraTitle") + "</a>", false);
          pageController.Write("</td>");
          pageController.Write("</tr>");
          headerTitle = pageController.GetLabel("UserGroupHeaderTitleNewUser");
          break;
      }
      //Titre de la page
      pageController.Write("<tr class=\"RowTitle\">");
      pageController.Write("<td class=\"Title\"><span class=\"Label\">" + headerTitle + "</span></td>");
      // Only the edit view offers the activity report link, which calls the client function
      // activity_report.
      if(status == PageController.EDIT) {
        pageController.Write("<td class=\"CellOptions\"><a class=\"Link\" href=\"javascript:{activity_report();}\">" + pageController.GetLabel("UserMenuUserReport") + "</a></td>");
      }
      pageController.Write("</tr>");

      //Barre de navigation et bouton de filtre... 
      pageController.Write("</table>");
      // When showFilterFields is false the table is only hidden with display:none, so FORM_FILTER
      // and its hidden fields still exist for the locator links.
      pageController.Write("<table style=\"" + (showFilterFields ? "" : "display:none;") + "\" class=\"Filter\" cellpadding=\"0\"  cellspacing=\"0\" >");
      pageController.Write("<form style=\"margin:0px;\" id=\"" + PageController.FORM_FILTER + "\" action=\"" + pageController.ScriptPath + "\" method=\"post\" onsubmit=\"\">", false);
      pageController.RegisterHiddenField(PageController.QUERY, PageController.QUERY_USER_LIST);
      // SHOWLIST is registered with no value; the OK button at 230 sets it to 'Y' before
      // submitting.
      pageController.RegisterHiddenField(PageController.SHOWLIST);
      // Sort, order and page are forwarded unchanged, so changing a filter keeps the current sort
      // and page.
      pageController.RegisterHiddenField(PageController.SORTBY, sortBy);
      pageController.RegisterHiddenField(PageController.ORDER, order);
      pageController.RegisterHiddenField(PageController.ABSOLUTE_PAGE, absolutePage);
      // The data type is always posted as text, whatever type came in with the request.
      pageController.RegisterHiddenField(PageController.FILTER_DATATYPE, PageController.DATATYPE_TEXT);
      pageController.RegisterHiddenField(PageController.ID_USER);
      // The current group is forwarded, or -1 when none was posted; changing the directory resets
      // it to -1 (see 161).
      pageController.RegisterHiddenField(PageController.ID_GROUP, pageController.GetInt32HttpParameter(PageController.ID_GROUP, -1));

      pageController.Write("<tr>");
      pageController.Write("<td class=\"FormLabel\">", false);
      //Liste déroulante des répertoires...
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserFormHeaderFilterDirectories") + "</span>", false);
      pageController.Write("</td>");

      pageController.Write("<td class=\"FormValue\">", false);
      // Changing the directory clears ID_GROUP before the auto-submit, so a group chosen in
      // another directory is not kept.
      pageController.Write("<select class=\"SelectSizable\" name=\"" + PageController.FILTER_DIRECTORY + "\" onchange=\"document.getElementById('" + PageController.FORM_FILTER + "').ID_GROUP.value='-1';submit()\">", false);
      // "All" is selected only when neither ID_DIRECTORY nor FILTER_DIRECTORY points at a
      // directory.
      pageController.Write("<option value=\"-1\"" + (idFilteredDirectory == -1 && idDirectory == -1 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserFormHeaderFilterDirectoriesAll") + "</option>", false);

      dsTemp = directoriesManager.GetDirectories(new string[] { "ID_DIRECTORY",
        "DIRNAME" });
      // A posted ID_DIRECTORY wins over the filter: with ID_DIRECTORY=3 and FILTER_DIRECTORY=5,
      // directory 3 is selected.
      pageController.BuildSelectOptions(dsTemp.Tables[DirectoriesManager.TABLE_DIRECTORIES], "ID_DIRECTORY", "DIRNAME", idDirectory != -1 ? idDirectory : idFilteredDirectory);
      pageController.Write("</select>", false);
      dsTemp.Dispose();

      //Liste déroulante des profils...
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserFormHeaderFilterProfile") + "</span>", false);
      pageController.Write("<select class=\"Select\" name=\"" + PageController.FILTER_PROFILE + "\" onchange=\"submit()\">", false);
      // The profile filter uses -1 for "all", the same default read at 46.
      pageController.Write("<option value=\"-1\"" + (idProfile == -1 ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserFormHeaderFilterDirectoriesAll") + "</option>", false);

      dsTemp = directoriesManager.GetProfiles(new string[] { "ID_PROFILE", "DESCRIPTION" });
      foreach(DataRow dataRow in dsTemp.Tables[DirectoriesManager.TABLE_PROFILES].Rows) {
        // A null profile id becomes -1, the same key as the "all" option above.
        int idProfileTemp = DataAccess.GetInt32FieldValue(dataRow["ID_PROFILE"], -1);
        string profileDescription = DataAccess.GetStringFieldValue(dataRow["DESCRIPTION"]);

        // The displayed text is a label looked up by key: a description "ADMIN" uses the key
        // "DB_PROFILES_DESCRIPTION_ADMIN".
        filteredFields.Add(idProfileTemp, pageController.GetLabel("DB_PROFILES_DESCRIPTION_" + profileDescription));
      }
      // Sorting by values puts profiles in the order of their localized text, not their ids.
      filteredFields.Sort(KeyedListSortOrder.ByValues);
      pageController.BuildSelectOptions(filteredFields, idProfile);
      pageController.Write("</select>", false);
      dsTemp.Dispose();

      //Liste déroulante des états des utilisateurs...
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserFormHeaderFilterStatus") + "</span>", false);
      pageController.Write("<select class=\"Select\" name=\"" + PageController.FILTER_STATUS + "\" onchange=\"submit()\">", false);
      // Each status option is selected when it equals filterStatus, which defaults to
      // active-or-inactive at 43.
      pageController.Write("<option value=\"" + PageController.FILTER_STATUS_ALL + "\"" + (filterStatus == PageController.FILTER_STATUS_ALL ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserFormHeaderFilterDirectoriesAll") + "</option>", false);
      pageController.Write("<option value=\"" + PageController.FILTER_STATUS_ACTIVE_OR_INACTIVE + "\"" + (filterStatus == PageController.FILTER_STATUS_ACTIVE_OR_INACTIVE ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyStatusActiveOrInactive") + "</option>", false);
      pageController.Write("<option value=\"" + PageController.FILTER_STATUS_ACTIVE + "\"" + (filterStatus == PageController.FILTER_STATUS_ACTIVE ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyStatusActive") + "</option>", false);
      pageController.Write("<option value=\"" + PageController.FILTER_STATUS_INACTIVE + "\"" + (filterStatus == PageController.FILTER_STATUS_INACTIVE ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyStatusInactive") + "</option>", false);
      pageController.Write("<option value=\"" + PageController.FILTER_STATUS_ARCHIVE + "\"" + (filterStatus == PageController.FILTER_STATUS_ARCHIVE ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyStatusArchived") + "</option>", false);
      pageController.Write("</select>", false);

      // Display new filter "License Type" only if it's not a trial and if the number requesters in license is defined
      if(!pageController.LicenseProperties.IsTrial && pageController.LicenseProperties.NbRequesters >= 0 && pageController.LicenseProperties.NbRequesters < 1000000) {
        //Liste déroulante des licences des utilisateurs...
        pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserFormHeaderFilterLicenseType") + "</span>", false);
        // Unless the status filter is active-only, the select is disabled; browsers do not post
        // disabled controls, so the license type falls back to ALL on the next request.
        pageController.Write("<select class=\"Select\" name=\"" + PageController.FILTER_LICENSE_TYPE + "\" onchange=\"submit()\"" + (filterStatus != PageController.FILTER_STATUS_ACTIVE ? " disabled" : "") + ">", false);
        pageController.Write("<option value=\"" + PageController.FILTER_LICENSE_TYPE_ALL + "\"" + (filterLicenseType == PageController.FILTER_LICENSE_TYPE_ALL ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserFormHeaderFilterDirectoriesAll") + "</option>", false);
        pageController.Write("<option value=\"" + PageController.FILTER_LICENSE_TYPE_REQUESTER + "\"" + (filterLicenseType == PageController.FILTER_LICENSE_TYPE_REQUESTER ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyLicenseTypeRequester") + "</option>", false);
        pageController.Write("<option value=\"" + PageController.FILTER_LICENSE_TYPE_USER + "\"" + (filterLicenseType == PageController.FILTER_LICENSE_TYPE_USER ? " selected=\"selected\"" : "") + ">" + pageController.GetLabel("UserListBodyLicenseTypeUser") + "</option>", false);
        pageController.Write("</select>", false);
      }
      pageController.Write("<tr class=\"ExtraLine\">");
      pageController.Write("<td></td>");
      pageController.Write("</tr>");

      pageController.Write("<tr>");
      pageController.Write("<td class=\"FormLabel\">", false);

      //Liste déroulante des champs...
      pageController.Write("<span class=\"Label\">" + pageController.GetLabel("UserFormHeaderFilterOn") + "</span>", false);
      pageController.Write("</td>");
      pageController.Write("<td class=\"FormValue\">", false);
      // The profile entries are already written out at this point, so the list is started afresh
      // and given the searchable fields and the group name entry and re-sorted by display text.
      filteredFields = new KeyedList();
      // The search fields are added by BuildFilteredFields; the group name entry is then added
      // with the key GROUPNAME.
      BuildFilteredFields(pageController, filteredFields);
      filteredFields.Add("GROUPNAME", pageController.GetLabel("UserFormHeaderFilterSearchOnGroupName"));
      filteredFields.Sort(KeyedListSortOrder.ByValues);
      pageController.Write("<select class=\"Select\" name=\"FILTER_FIELD\" >", false);
      // The search field is preselected from FILTER_FIELD, LASTNAME by default.
      pageController.BuildSelectOptions(filteredFields, filterField);
      pageController.Write("</select>", false);

      //Champ de saisie de valeur du filtre 
      pageController.Write("<input class=\"InputText\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(filterValue) + "\" />", false);
      // Inside an inline handler, the form's named controls are in scope, so QUERY and SHOWLIST
      // refer to this form's hidden fields; the button sets the list query and SHOWLIST='Y' before
      // the submit.
      pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("UserFormHeaderOk") + "\" onclick=\"" + PageController.QUERY + ".value='" + PageController.QUERY_USER_LIST + "';" + PageController.SHOWLIST + ".value='Y'\" />", false);
      
      pageController.Write("</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"ExtraLine\">");
      pageController.Write("<td></td>");
      pageController.Write("</tr>");
      // The form is closed before the table, matching the order in which they were opened at 143
      // and 144.
      pageController.Write("</form>");
      pageController.Write("</table>");
    }
  }
}
