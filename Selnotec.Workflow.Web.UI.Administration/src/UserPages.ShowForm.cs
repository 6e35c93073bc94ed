/*
 * Renders the administrator page that creates a new directory user or edits an existing one, as
 * one long stream of HTML and inline JavaScript written through the page controller. ShowForm
 * first rejects non-administrators, then reads the CSRF token and the request parameters, and
 * loads every directory with its AUTH flag into a hashtable that later feeds two generated
 * scripts. An ID_USER of -1 takes the creation path with default values, while any other id loads
 * that user's record, preferences and directory before the page body is written. The body is built
 * in order: hidden helper forms, the main FORM_SAVE with its fields, profile, groups, status,
 * languages, time zones, manager and staff count, then footer buttons and the client-side submit
 * check. Any failed query writes an error message and returns at once, so the page is left with
 * whatever was already written.
 */
#region Using directives

using System;
using System.Data;
using System.Collections;
using Selnotec.My;
using Selnotec.My.Text;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Collections;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Web.UI;

#endregion

namespace Selnotec.Workflow.Web.UI.Administration
  {

  public partial class UserPages
    {
    #region Page

      /// <summary>
      /// Entry point for the user form: writes the complete response through pageController and
      /// returns nothing, leaving early whenever a check or query fails.
      /// </summary>
      public static void ShowForm(PageController pageController)
      {
        // Only administrators see the form; everyone else gets a security error and the method
        // returns before any database access or HTML header is written.
        if(!pageController.CurrentUserIdentity.IsAdministrator)
          {
          pageController.WriteErrorMessage(
            pageController.GetLabel("ErrorTitleSecurity"),
            pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
          return;
          }

        // Declarations
        int idUser = - 1;
        // Page and sort values are echoed back to the client further down so the list page can
        // keep its state after a save or a return.
        int absolutePage = 1;
        int idDirectory = 0;
        // -1 means no directory filter was posted; for a new user this makes the form fall back to
        // the default directory when choosing which directory to preselect.
        int idFilterDirectory = -1;
        int idProfile = 0;
        int idManager = 0;
        int nbReferences = 0;
        int nbRecords;
        int idSel;
        // Nullable directory id; it is replaced only on the creation path, and there it preselects
        // the directory in the ID_DIRECTORY list and picks the AUTH flag for the password row.
        int? idDir = 0;
        int idTmz;
        // 0 matches the "Select" entry added at key 0 of the time zone list, so a user with no
        // time zone preference shows that neutral choice.
        int idTmzUser             = 0;
        // Failed login counter; it stays 0 for new users, which keeps the blocked warning and the
        // Unblock button inactive.
        int connAttempts          = 0;

        // True when the user's directory has AUTH set to "Y"; it decides whether the password row
        // starts visible.
        bool builtIn;
        bool readOnlyDirectory    = false;
        // Set only inside the manager lookup; it controls whether the remove-manager icon is
        // written.
        bool hasManager;

        string orderBy            = "ASC";
        string sortBy             = "LASTNAME";

        // Read before any query so the token is available for the hidden field registered right
        // after the page header.
        string csrfCurrentUserToken  = null;  // Current user's Anti-CSRF token
        string password           = null;
        string lastName           = null;
        string firstName          = null;
        string username           = null;
        string email              = null;
        string active             = null;
        string synchro            = null;
        string readOnly           = null;
        string ldap               = null;
        string phone              = null;
        string mobile             = null;
        string pager              = null;
        string fax                = null;
        string office             = null;
        string department         = null;
        string company            = null;
        string jobTitle           = null;
        string initials           = null;
        string personalTitle      = null;
        string employeeNumber     = null;
        string employeeType       = null;
        string postalAddress      = null;
        string postalCode         = null;
        string city               = null;
        string state              = null;
        string country            = null;
        string adsPath            = null;
        string adsDistinguishedName = null;
        string adsCommonName      = null;
        string archive            = null;
        string extendedAttribute1 = null;
        string extendedAttribute2 = null;
        string extendedAttribute3 = null;
        string extendedAttribute4 = null;
        string extendedAttribute5 = null;
        string language           = null;
        string languagePreference = null;
        string managerLastName    = null;
        string managerUserName    = null;
        string objectSId          = null;
        string multiDelRequest    = null;
        string filterValue        = null;
        string filterField        = null;

        // Becomes true in edit mode when the stored password is null or empty; together with
        // creation mode it turns on the password check in checkUserInformation.
        bool loggedInUser         = false;

        DateTime creationDate;
        DateTime updatingDate;
        DateTime archivingDate;
        // Stays null for new users and for users with no activation date, in which case the header
        // shows no activation part.
        DateTime? activationDate = null;
        
        // One DataSet variable reused for the user, directory, profile and manager queries, each
        // result disposed before the next query assigns a new one.
        DataSet queryResult       = null;
        DataSet directories       = null;
        // Filled with profile id to localized description pairs only when a profile id is known.
        KeyedList userProfiles    = new KeyedList();

        // Holds the loaded user row first, and later the manager row when one is found.
        DataRow tableRecord;

        // We need to read the Anti-CSRF token BEFORE querying the database

        // Get current user's Anti-CSRF token - MANDATORY!
        csrfCurrentUserToken = pageController.GetDalviVioCsrfToken(true);

        // -1 is the creation marker used by every later branch; any other value is treated as the
        // id of an existing user to edit.
        idUser         = pageController.GetInt32HttpParameter("ID_USER", -1);
        absolutePage   = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
        orderBy        = pageController.GetHttpParameter("ORDER", "ASC");
        sortBy         = pageController.GetHttpParameter("SORTBY", "LASTNAME");
        multiDelRequest= pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");
        // This request value survives only for new users; in edit mode it is overwritten from the
        // user record and again from the manager lookup.
        idManager      = pageController.GetInt32HttpParameter("ID_USER_MANAGER", -1);
        // The filter values read here are not used for querying; they are written back as hidden
        // fields of FORM_SAVE so the list filters survive the round trip.
        idFilterDirectory = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", -1);
        filterValue    = pageController.GetHttpParameter("FILTER_VALUE");
        filterField    = pageController.GetHttpParameter("FILTER_FIELD");
        idProfile      = pageController.GetInt32HttpParameter("FILTER_PROFILE", -1);

        // Get current user's language and culture
        string currentCulture = pageController.CurrentUserIdentity.Preferences["LANGUAGE_PREF"];

        // A single manager instance serves every directory, user, profile, group and count query
        // of this page.
        DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

        // Preferences are loaded for the edited user id, also when it is -1; they are read only on
        // the edit path for language and time zone preferences.
        UserIdentity.PreferencesCollection preferences = new UserIdentity.PreferencesCollection(directoryManager.InnerDataAccess, idUser);

        // Set filter for queries

        FilterCriteriaCollection lstFC = new FilterCriteriaCollection();
        
        // Print form

        KeyedList timezones =
          new KeyedList();

        // -- List of timezones
          
        TimeZoneInformation[] timezone = null;
        // The array is kept and turned into select options later, after the neutral "Select" entry
        // at key 0 has been added, so that entry stays first.
        timezone = TimeZoneInformation.GetTimeZones();

        // -- Timezones combobox

        timezones.Add(0, pageController.GetLabel("UserFormBodySelect"));
                
        // List of supported cultures
        
        KeyedList applicationCultures = new
          KeyedList();

        // The helper's list replaces the empty one, then "Def" with the "Select" label is put at
        // index 0; both language lists use it and preference lookups fall back to "Def".
        applicationCultures = CulturesHelper.GetSupportedCultures();
        applicationCultures.Insert(0, "Def", pageController.GetLabel("UserFormBodySelect"));
                
        // Explicitly keep track of the most recently read auth values for each directory
        // The values are used before closing the dataset to get the directory auth, preferences and other 
        // information concerning the user being edited
        Hashtable authHashTable = new Hashtable();

        // OnLoad - Read all directories during PageLoad to reuse the list later on
        // Goal: avoid redundant sql querying instructions
        {
          // Only the creation path needs a preselected directory: the posted filter directory if
          // any, otherwise the default one; in edit mode the user's own directory is used instead.
          if(idUser == -1)
          {
            //Get the loaded directory id
            idDir = (idFilterDirectory != -1 ? idFilterDirectory : directoryManager.GetDefaultDirectoryId());
          }

          try
            {
            // Loads id, name and AUTH for all directories once; the same DataSet later fills the
            // directory list, and the loop below builds the id-to-AUTH table used by both
            // generated auth scripts. A repeated directory id makes Hashtable.Add throw, which
            // ends in the generic error below. Example: rows (1,"Y") and (2,"N") give the table
            // {1:"Y", 2:"N"}.
            directories = directoryManager.GetDirectories(new string[] {
              "ID_DIRECTORY",
              "DIRNAME",
              "AUTH"});
              
            // Read the whole set of Directory AUTH values
            
            for(int dC = 0; dC < directories.Tables["DIRECTORIES"].Rows.Count; dC++)
              authHashTable.Add(DataAccess.GetInt32FieldValue(
                directories.Tables["DIRECTORIES"].Rows[dC]["ID_DIRECTORY"], -1),
              DataAccess.GetStringFieldValue(
                directories.Tables["DIRECTORIES"].Rows[dC]["AUTH"]));
            }
          catch
            {
            // Any failure while reading directories or building the auth table writes a generic
            // error, disposes the DataSet if it was assigned and stops the page.
            pageController.WriteErrorMessage(
              pageController.GetLabel("ErrorTitleUnexpectedError"),
              pageController.GetLabel("ErrorDescriptionUnexpectedError"));

            directories?.Dispose();
            return;
            }
        }

        // Opens the HTML document with the page title; the head is closed by an explicit "</head>"
        // write further down, so the script and style tags written in between go into the head.
        pageController.BuildHtmlHeader(pageController.GetLabel("UserPageTitle"), false, false, false, "HTML 5", true, true, true, "directories.users");

        // Dialog JS & CSS
        pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
        // The application version is appended as a query string to both common assets, so a new
        // version gives new URLs that bypass cached copies.
        pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

        pageController.Write("<script type=\"text/javascript\">");
        // Client code maps JavaScript booleans to the "Y"/"N" flags the server-side fields use.
        pageController.Write("var literalConstants = { 'true': 'Y', 'false': 'N' }");
        // Additional language settings
        pageController.Write("var localStrings = [];");
        // Localized messages for client validation are placed inside double-quoted JavaScript
        // strings; the minimum-length message receives the configured minimum password length as a
        // format argument.
        pageController.Write("localStrings['UserFormBodyConfirmPasswordError'] = \"" + pageController.GetLabel("UserFormBodyConfirmPasswordError") + "\";");
        pageController.Write("localStrings['UserPageResetPasswordErrorMinChars'] = \"" + pageController.GetLabel("UserPageResetPasswordErrorMinChars", pageController.ApplicationSecurityMinimumPasswordLength) + "\";");
        pageController.Write("localStrings['ErrorValidateEmail'] = \"" + pageController.GetLabel("UserFormBodyEmailFieldError") + "\";");
        // This label alone passes through HtmlEncode before being embedded in the script string.
        pageController.Write("localStrings['ErrorDescriptionUsernameInvalidCharacters'] = \"" + System.Web.HttpContext.Current.Server.HtmlEncode(pageController.GetLabel("ErrorDescriptionUsernameInvalidCharacters")) + "\";");
        // Written as a bare number so client code can compare password lengths against it
        // directly.
        pageController.Write("var ApplicationSecurityMinimumPasswordLength = " + pageController.ApplicationSecurityMinimumPasswordLength + ";");

        // Declare the javascript function to control the form

        pageController.Write("function verif() {");
        // verif rejects an empty USERNAME and then one made only of spaces, and does the same for
        // LASTNAME. The loop counts leading spaces; for "   " it stops at i = 3, which equals the
        // length, so the space-only alert fires. Alert texts go through FormatUnicodeStringToHexa
        // before being placed in the script.
        pageController.Write("  if(document.getElementById('FORM_SAVE').USERNAME.value==''){");
        pageController.Write("      alert( ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertUniqueUsername")) + "\" , ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
        pageController.Write("      );");
        pageController.Write("    return false;");
        pageController.Write("  };");
        // Plain assignments without var, so MyStr and i are created as globals when the function
        // runs in non-strict mode.
        pageController.Write("  MyStr=document.getElementById('FORM_SAVE').USERNAME.value;");
        pageController.Write("  i=0;");
        pageController.Write("  while (MyStr.charAt(i)==' '){ i++; }");
        pageController.Write("  if (i==MyStr.length){");
        pageController.Write("      alert( ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertUsernameSpaceChar")) + "\" , ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
        pageController.Write("      );");
        pageController.Write("    return false;");
        pageController.Write("  };");
        // Same two checks as for USERNAME, with the name-required and name-space messages.
        pageController.Write("  if(document.getElementById('FORM_SAVE').LASTNAME.value==''){");
        pageController.Write("      alert( ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertNameRequired")) + "\" , ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
        pageController.Write("      );");
        pageController.Write("    return false;");
        pageController.Write("  };");
        pageController.Write("  MyStr=document.getElementById('FORM_SAVE').LASTNAME.value;");
        pageController.Write("  i=0;");
        pageController.Write("  while (MyStr.charAt(i)==' '){ i++; }");
        pageController.Write("  if (i==MyStr.length){");
        pageController.Write("      alert( ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertNameSpaceChar")) + "\" , ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
        pageController.Write("      );");
        pageController.Write("    return false;");
        pageController.Write("  };");
        // Returned only when all four checks pass.
        pageController.Write("return true;");
        pageController.Write("};");

        // add_groups shows the texts of the hidden LIST_GROUPS options as a comma-separated line
        // in DIV_LIST_GROUPS, or an add-group prompt when the list is empty. Example: options "A",
        // "B", "C" give "A, B, C"; a line longer than 53 characters is cut with helperLeftJS
        // before encoding.
        pageController.Write("function add_groups()");
        pageController.Write("{");
        pageController.Write("  if(document.getElementById('FORM_SAVE').LIST_GROUPS.length==0) {");
        pageController.Write("      document.all.DIV_LIST_GROUPS.innerHTML='" + pageController.GetLabel("UserFormBodyAddGroupField") + "';");
        pageController.Write("  }");
        pageController.Write("  else {");
        pageController.Write("      var groupList='';");
        pageController.Write("      document.all.DIV_LIST_GROUPS.innerHTML='';");
        pageController.Write("      for(var i=0; i<document.getElementById('FORM_SAVE').LIST_GROUPS.length-1; i++)");
        pageController.Write("          groupList += document.getElementById('FORM_SAVE').LIST_GROUPS.options[i].text+', ';");
        pageController.Write("      if(document.getElementById('FORM_SAVE').LIST_GROUPS.length>0)");
        pageController.Write("          groupList += document.getElementById('FORM_SAVE').LIST_GROUPS.options[document.getElementById('FORM_SAVE').LIST_GROUPS.length-1].text;");
        pageController.Write("      document.all.DIV_LIST_GROUPS.innerHTML = htmlEncode(groupList) ;");
        pageController.Write("      if(groupList.length > 53 )");
        pageController.Write("          document.all.DIV_LIST_GROUPS.innerHTML = htmlEncode(helperLeftJS(groupList,53));");
        pageController.Write("  }");
        pageController.Write("}");

        // showPassword is generated from the server-side auth table, one auth[id] line per
        // directory, and shows TR_PASSWORD only when the selected directory maps to "Y". It is
        // wired to the onChange of the ID_DIRECTORY list.
        pageController.Write("function showPassword() {");
        pageController.Write("  var auth=new Array();");
        // Hashtable keys come out in no set order, which does not matter because each line assigns
        // one array slot by id.
        foreach(int i in authHashTable.Keys)
          pageController.Write("  auth[" + i + "] = '" + authHashTable[i] + "';");
        pageController.Write("  if(auth[document.getElementById('FORM_SAVE').ID_DIRECTORY.value]=='Y'){");
        pageController.Write("    document.getElementById('TR_PASSWORD').style.display ='';");
        pageController.Write("  } else {");
        pageController.Write("    document.getElementById('TR_PASSWORD').style.display ='none';");
        pageController.Write("  }");
        pageController.Write("}");
        
        //functions removeUsers
        pageController.Write("function removeUser() {");
        // removeUser asks for confirmation; on acceptance it marks DEL_REQUEST as "Y", puts the
        // original user name back into USERNAME so edits in the field do not change which name is
        // posted, and submits FORM_SAVE. USERNAME_ORIG exists only in edit mode, the only mode
        // that has a Delete button.
        pageController.Write("      $.confirm(");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("JavaScriptPromptConfirmDeletion")) + "\", ");
        pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
        pageController.Write("          function(){  ");
        pageController.Write("                  document.getElementById('FORM_SAVE').DEL_REQUEST.value = 'Y';");
        pageController.Write("                  document.getElementById('FORM_SAVE').USERNAME.value = document.getElementsByName('USERNAME_ORIG')[0].value;");
        pageController.Write("                  document.getElementById('FORM_SAVE').submit();");
        pageController.Write("          },");
        pageController.Write("          function(){ return false; } ");
        pageController.Write("      ); ");
        pageController.Write("}");

        //javascript form 
        pageController.Write("</script>");

        // End CSS

        pageController.Write("</head>");

        // Build Body

        try
        {
            // The page header is told whether it shows an edit or a new form; the CSRF hidden
            // field is registered after it so it sits within the page body.
            ShowHeader(
                pageController,
                idUser != - 1 ? "EDIT" : "NEW",
                false);

            // Add XSRF token to the page AFTER loading the page header
            pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfCurrentUserToken);

        }
        catch(DirectoryAdministrationException e)
        {
            // Directory administration errors show only their message, while any other exception
            // also passes the exception object to the error writer.
            pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), e.Message);
            return;
        }
        catch(Exception e)
        {
            pageController.WriteErrorMessage(pageController.GetLabel("DirectoryErrorTitle"), e.Message, e);
            return;
        }

        
        // -- Form initialization
        
        if(idUser == - 1)
          {

          idUser       = - 1;
          // All three dates must be definitely assigned before later reads even though the
          // creation path never displays them; the header dates appear only in edit mode and the
          // archiving date only for archived users.
          creationDate = DateTime.UtcNow;
          updatingDate = DateTime.UtcNow;
          archivingDate= DateTime.UtcNow;
          language     = pageController.DirectoryNewUserDefaultLanguage;
          // New users take the configured default language and time zone, and builtIn comes from
          // the AUTH flag of the directory picked above, which expects idDir to be a key of
          // authHashTable.
          idTmz        = pageController.DirectoryNewUserDefaultTimezone;

          //Get the default directory auth

          if(idDir.HasValue)
            builtIn = authHashTable[idDir.Value].ToString() == "Y";
          else
            builtIn = DataAccess.GetStringFieldValue(
              directories.Tables["DIRECTORIES"].Rows[0],
              "AUTH",
              "N") == "Y";
          
          }
      
        // -- Get user information

        else
          {

          try
            {
            // Get user information
            
            lstFC.Add(new FilterCriteria("ID_USER", idUser, ComparisonOperators.Equals));
            
            // Filters on ID_USER and asks for all user columns plus the directory name and AUTH;
            // an unknown id gives zero rows, and the Rows[0] access then throws into the catch
            // below.
            queryResult = directoryManager.GetUsers(0, 0, new string[] {"*", "DIRNAME", "AUTH"}, null, lstFC);
            
            // We got 0 or a single user
            
            tableRecord = queryResult.Tables["USERS"].Rows[0];
            }
            
          // An error occured

          catch
            {
            // Any query or lookup failure disposes the partial result and stops the page with a
            // generic error.
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
            queryResult?.Dispose();
            return;
            }
            
          // No error occured, read user information

          idDirectory = DataAccess.GetInt32FieldValue(tableRecord, "ID_DIRECTORY", -1);
          // Missing numeric columns fall back to -1, so a user without a manager or time zone gets
          // -1 here.
          idManager = DataAccess.GetInt32FieldValue(tableRecord, "ID_USER_MANAGER", -1);
          idTmz     = DataAccess.GetInt32FieldValue(tableRecord, "ID_TIMEZONE", -1);

          objectSId               = DataAccess.GetStringFieldValue(tableRecord, "OBJECTSID");
          // AUTH comes from the user's directory through the joined query, so builtIn reflects
          // that directory rather than the creation default.
          builtIn                 = DataAccess.GetStringFieldValue(tableRecord, "AUTH") == "Y";
          lastName                = DataAccess.GetStringFieldValue(tableRecord, "LASTNAME");
          firstName               = DataAccess.GetStringFieldValue(tableRecord, "FIRSTNAME");
          username                = DataAccess.GetStringFieldValue(tableRecord, "USERNAME");
          password                = DataAccess.GetStringFieldValue(tableRecord, "PASSWORD");
          email                   = DataAccess.GetStringFieldValue(tableRecord, "EMAIL");
          active                  = DataAccess.GetStringFieldValue(tableRecord, "ACTIVE");
          synchro                 = DataAccess.GetStringFieldValue(tableRecord, "SYNCHRO");
          readOnly                = DataAccess.GetStringFieldValue(tableRecord, "READONLY");
          // The BUILTIN column feeds ldap; "Y" adds the cannot-be-deleted notice and hides the
          // Delete button.
          ldap                    = DataAccess.GetStringFieldValue(tableRecord, "BUILTIN");
          phone                   = DataAccess.GetStringFieldValue(tableRecord, "PHONE");
          mobile                  = DataAccess.GetStringFieldValue(tableRecord, "MOBILE");
          pager                   = DataAccess.GetStringFieldValue(tableRecord, "PAGER");
          fax                     = DataAccess.GetStringFieldValue(tableRecord, "FAX");
          office                  = DataAccess.GetStringFieldValue(tableRecord, "OFFICE");
          department              = DataAccess.GetStringFieldValue(tableRecord, "DEPARTMENT");
          company                 = DataAccess.GetStringFieldValue(tableRecord, "COMPANY");
          jobTitle                = DataAccess.GetStringFieldValue(tableRecord, "JOBTITLE");
          initials                = DataAccess.GetStringFieldValue(tableRecord, "INITIALS");
          personalTitle           = DataAccess.GetStringFieldValue(tableRecord, "PERSONALTITLE");
          employeeNumber          = DataAccess.GetStringFieldValue(tableRecord, "EMPLOYEENUMBER");
          employeeType            = DataAccess.GetStringFieldValue(tableRecord, "EMPLOYEETYPE");
          postalAddress           = DataAccess.GetStringFieldValue(tableRecord, "POSTALADDRESS");
          postalCode              = DataAccess.GetStringFieldValue(tableRecord, "POSTALCODE");
          city                    = DataAccess.GetStringFieldValue(tableRecord, "CITY");
          state                   = DataAccess.GetStringFieldValue(tableRecord, "STATE");
          country                 = DataAccess.GetStringFieldValue(tableRecord, "COUNTRY");
          adsPath                 = DataAccess.GetStringFieldValue(tableRecord, "ADS_PATH");
          adsDistinguishedName    = DataAccess.GetStringFieldValue(tableRecord, "ADS_DN");
          adsCommonName           = DataAccess.GetStringFieldValue(tableRecord, "ADS_CN");
          archive                 = DataAccess.GetStringFieldValue(tableRecord, "ARCHIVE");
          extendedAttribute1      = DataAccess.GetStringFieldValue(tableRecord, "EXTATT_1");
          extendedAttribute2      = DataAccess.GetStringFieldValue(tableRecord, "EXTATT_2");
          extendedAttribute3      = DataAccess.GetStringFieldValue(tableRecord, "EXTATT_3");
          extendedAttribute4      = DataAccess.GetStringFieldValue(tableRecord, "EXTATT_4");
          extendedAttribute5      = DataAccess.GetStringFieldValue(tableRecord, "EXTATT_5");
          language                = DataAccess.GetStringFieldValue(tableRecord, "LANGUAGE");
          // Compared later with the maximum login attempts to flag a blocked account in the header
          // and enable the Unblock button.
          connAttempts            = DataAccess.GetInt32FieldValue(tableRecord, "CONN_ATTEMPTS", 0);

          // Check whether user has a password

          loggedInUser = string.IsNullOrEmpty(password);

          //Get the logged in user's context language

          if(preferences.Contains("LANGUAGE_PREF"))
            {
            // A stored preference that is null or empty becomes "Def", the neutral entry at index
            // 0 of the culture list, so the preference list always has a matching option.
            languagePreference = DataAccess.GetStringFieldValue(preferences["LANGUAGE_PREF"]);
            languagePreference = string.IsNullOrEmpty(languagePreference) ? "Def" : languagePreference;
            }
          else
            languagePreference = "Def";

          //Get the logged in user's context timezone

          idTmzUser = (preferences.Contains("ID_TIMEZONE_PREF") ?
            DataAccess.GetInt32FieldValue(preferences["ID_TIMEZONE_PREF"], 0) : 0);

          // Dates missing from the record fall back to the current UTC time, so the header never
          // fails on a null date.
          creationDate = DataAccess.GetDateTimeFieldValue(
            tableRecord, "DATE_CREATION", DateTime.UtcNow);

          updatingDate = DataAccess.GetDateTimeFieldValue(
            tableRecord, "DATE_UPDATE", DateTime.UtcNow);

          archivingDate = DataAccess.GetDateTimeFieldValue(
            tableRecord, "DATE_ARCHIVE", DateTime.UtcNow);

          // Read as nullable so the header can tell whether an activation date exists at all.
          activationDate = DataAccess.GetNullableDateTimeFieldValue(
            tableRecord, "DATE_ACTIVATION");

          // Clean up
          queryResult.Dispose();

          // Load directory information
            
          try
            {
            // Loads the user's directory only to read its READONLY flag; a missing directory row
            // throws and ends the page with the generic error below.
            queryResult = directoryManager.GetDirectory(idDirectory);
            
            // Should have one row only
            
            readOnlyDirectory = DataAccess.GetStringFieldValue(queryResult.Tables[0].Rows[0], "READONLY", "N") == "Y";
            }
          
          // An error occured

          catch
            {
            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
            return;
            }

          // No error occured, clean up

          queryResult.Dispose();
          }

        // Header band with user information above the form body.
        pageController.Write("<table class=\"FormHeader\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");

        // Check if user is blocked after too many connection attempts
        
        if(idUser != - 1)
          {
          // In edit mode the band shows the user id, creation and update dates, and the activation
          // date when one exists.
          pageController.Write("<td class=\"Information\">" + pageController.GetLabel("UserFormHeaderUserInformation", idUser) +
            " - " + pageController.GetLabel("GroupFormHeaderCreationDate", creationDate.ToShortDateString()) +
            " - " + pageController.GetLabel("GroupFormHeaderUpdatingDate", updatingDate.ToShortDateString()));
          
          // Display the activation date if there is one
          
          if(activationDate.HasValue)
            pageController.Write(" - " + pageController.GetLabel("UserFormHeaderActivationDate", activationDate.Value.ToShortDateString()));
          
          // The account counts as blocked when the failed attempts reach the configured maximum
          // and that maximum is not 0; with a maximum of 5, 5 attempts show the warning and 4 do
          // not, while a maximum of 0 disables the warning altogether.
          if(connAttempts >= pageController.ApplicationSecurityMaxLoginAttempts && pageController.ApplicationSecurityMaxLoginAttempts != 0)
            {
            pageController.Write(" - ");
            pageController.Write("<span style=\"color: #EA6748\">");
            pageController.Write(pageController.GetLabel("UserFormHeaderConnAttemptBlocked"));
            pageController.Write("</span>");
            }
          pageController.Write("</td>");
          }
        else
          pageController.Write("<td class=\"Information\">&nbsp;</td>");
        
        pageController.Write("</tr>");
        pageController.Write("</table>");
        
        // -- Preload the groups collection

        if(idUser != - 1)
          {
          // Hidden helper forms carry parameters for separate windows; their target names send
          // results to named windows instead of replacing this page. This one requests the user's
          // groups for the given user and directory.
          pageController.Write(
            "<form style=\"margin:0px;\" method=\"post\" id=\"GROUP_FORM\" action=\"" +
            pageController.ScriptPath +
            "\" target=\"ListWinGroup\">", false);
          pageController.RegisterHiddenField("QUERY", "USERS_GROUP");
          pageController.RegisterHiddenField("ID_USER", idUser);
          pageController.RegisterHiddenField("ID_DIRECTORY", idDirectory);
          pageController.Write("</form>");

          // Configures a single-choice user search in REPLACE mode bound to USER_FORM, limited to
          // the user's directory and carrying the current user's full name for the dialog.
          pageController.Write(
            "<form style=\"margin:0px;\" method=\"post\" id=\"USER_FORM\" action=\"" +
            pageController.ScriptPath +
            "\" target=\"ListWinUsers\">", false);
          
          pageController.RegisterHiddenField("QUERY", "CHOOSE_USER");
          pageController.RegisterHiddenField("INPUT_NAME", "ID_USER_MANAGER");
          pageController.RegisterHiddenField("FORM_NAME", "USER_FORM");
          pageController.RegisterHiddenField("ERREUR", "ERREUR_FORM");
          pageController.RegisterHiddenField("ID_DIRECTORY", idDirectory);
          pageController.RegisterHiddenField("SUBMIT_FORM", "Y");
          pageController.RegisterHiddenField("WINDOW_TITLE", pageController.GetLabel("UserSelectHeaderTitle"));
          pageController.RegisterHiddenField("HEADER_TITLE", pageController.GetLabel("UsersChooseManagerInformationTitle"));
          pageController.RegisterHiddenField("SEARCH_USER", "Y");
          pageController.RegisterHiddenField("MULTIPLE", "N");

          // Page id and display mode
          
          pageController.RegisterHiddenField("ID_USER", idUser);
          pageController.RegisterHiddenField("MODE", "REPLACE");
          // The cast to object makes the string array one formatting argument rather than the
          // params array itself, so the full name pattern receives first and last name together.
          pageController.RegisterHiddenField("CURRENT_USER_NAME", pageController.GetLabel("FullNamePattern", (object)new string[] {firstName, lastName }));
          
          pageController.Write("</form>");
          }
                
        // Values for form submit
        
        pageController.Write(
          "<form style=\"margin:0px;\" method=\"post\" id=\"MANAGER_FORM\" action=\"" +
          pageController.ScriptPath +
          "\" target=\"ListWinManager\">", false);
        pageController.RegisterHiddenField("QUERY", "CHOOSE_USER");
        pageController.RegisterHiddenField("INPUT_NAME", "ID_USER_MANAGER");
        pageController.RegisterHiddenField("FORM_NAME", "FORM_SAVE");
        pageController.RegisterHiddenField("SUBMIT_FORM", "Y");
        pageController.RegisterHiddenField("WINDOW_TITLE", pageController.GetLabel("UsersChooseManagerHeaderTitle"));
        pageController.RegisterHiddenField("HEADER_TITLE", pageController.GetLabel("UsersChooseManagerInformationTitle"));
        pageController.RegisterHiddenField("SEARCH_USER", "Y");
        pageController.RegisterHiddenField("MULTIPLE", "N");
        pageController.RegisterHiddenField("ID_USER", idUser);
        pageController.RegisterHiddenField("ID_DIRECTORY", idDirectory);
        pageController.RegisterHiddenField("MODE");

        pageController.Write("</form>");
        
        // Other values for form submit
        
        pageController.Write(
          "<form style=\"margin:0px;\" method=\"post\" id=\"REPORT_FORM\" action=\"show.aspx\" target=\"ReportWin\">", false);
        // Report request for this user, posted to show.aspx in its own window.
        pageController.RegisterHiddenField("QUERY", "USER_REPORT");
        pageController.RegisterHiddenField("ID_USER", idUser);

        pageController.Write("</form>");
        pageController.Write(
          "<form style=\"margin:0px;\" method=\"post\" id=\"COLLAB_FORM\" action=\"" +
          pageController.ScriptPath +
          "\" target=\"ListWinCollab\">", false);
        // Read-only user list without search, opened from the staff members link when the user
        // manages at least one person.
        pageController.RegisterHiddenField("QUERY", "CHOOSE_USER");
        pageController.RegisterHiddenField("ID_USER", idUser);
        
        pageController.RegisterHiddenField("INPUT_NAME", "ID_USER_MANAGER");
        pageController.RegisterHiddenField("FORM_NAME", "FORM_SAVE");
        pageController.RegisterHiddenField("WINDOW_TITLE", pageController.GetLabel("UsersChooseUserHeaderTitle"));
        pageController.RegisterHiddenField("HEADER_TITLE", pageController.GetLabel("UsersChooseUserInformationTitle"));
        pageController.RegisterHiddenField("READ_ONLY", "Y");
        pageController.RegisterHiddenField("SEARCH_USER", "N");
        pageController.RegisterHiddenField("MODE");
        pageController.Write("</form>");
        
        // Form body
        
        pageController.Write(
          "<form style=\"margin:0px;\" method=\"post\" id=\"FORM_SAVE\" action=\"" + 
          pageController.ScriptPath +
          "\" onsubmit=\"return checkUserInformation();\">", false);

        // Main save form; its onsubmit runs checkUserInformation, defined after the form, and the
        // request fields left empty here are set by client script, as removeUser does with
        // DEL_REQUEST.
        pageController.RegisterHiddenField("QUERY", "USER_SAVE");
        pageController.RegisterHiddenField("ID_USER", idUser);
        
        pageController.RegisterHiddenField("DEL_REQUEST");
        pageController.RegisterHiddenField("UNBLOCK_REQUEST");
        pageController.RegisterHiddenField("ARC_REQUEST");
        pageController.RegisterHiddenField("CURRENT_USER");
        
        // Hidden fields mandatory to set user properties after click on "previous page"
        
        pageController.RegisterHiddenField("FILTER_DIRECTORY", idFilterDirectory);
        pageController.RegisterHiddenField("FILTER_VALUE", filterValue);
        pageController.RegisterHiddenField("FILTER_FIELD", filterField);
        pageController.RegisterHiddenField("FILTER_PROFILE", idProfile);
        pageController.RegisterHiddenField("FILTER_ACTIVE", pageController.GetHttpParameter("FILTER_ACTIVE"));
        pageController.RegisterHiddenField("FILTER_ARCHIVE", pageController.GetHttpParameter("FILTER_ARCHIVE"));
        
        // Page id and display mode

        pageController.RegisterHiddenField("MODE");
        // Sort column and direction posted back with the form, defaulting to LASTNAME and ASC.
        pageController.RegisterHiddenField("SORTBY", sortBy);
        pageController.RegisterHiddenField("ORDER", orderBy);
        pageController.Write("<div id=\"FormBodyWrapper\">");
        pageController.Write("<table class=\"FormBody\" cellspacing=\"0\" cellpadding=\"0\" >");
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("GroupFormBodyDirectoryField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><div>", false);

        // Changing the directory runs showPassword, so the password row follows the AUTH flag of
        // the newly chosen directory.
        pageController.Write("<select name=\"ID_DIRECTORY\" class=\"Select\" onChange=\"showPassword()\"/>", false);

        IEnumerator enumerator = directories.Tables["DIRECTORIES"].DefaultView.GetEnumerator();
        
        // Clean up
        directories.Dispose();

        // Options come from the directories table; edit mode preselects the user's directory,
        // creation mode preselects idDir, which holds the filter or default directory.
        pageController.BuildSelectOptions(
          directories.Tables["DIRECTORIES"], "ID_DIRECTORY", "DIRNAME", idUser != - 1 ? idDirectory : idDir.GetValueOrDefault(-1)); 

        pageController.Write("</select></div>", false);
        pageController.Write("</td>");
        pageController.Write("</tr>");
        
        // UserName

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + pageController.GetLabel("UserFormBodyUserNameField") + "</span></td>");
        // Stored values are HTML-encoded into the value attribute, and new users get an empty
        // field; on read-only users the input is disabled, and browsers do not post disabled
        // fields.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"USERNAME\" name=\"USERNAME\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(username) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + "/>");
        
        // Add hidden field with original value of user name (RegisterHiddenField encodes it)
    
        if(idUser != - 1)
          pageController.RegisterHiddenField("USERNAME_ORIG", username);
        pageController.Write("</td>");
        pageController.Write("</tr>");


        // Password

        if(readOnly != "Y" && readOnlyDirectory == false)
          {
          // The password block is written only when neither the user nor the directory is
          // read-only; its row starts hidden unless the directory has AUTH "Y".
          pageController.Write("<tr class=\"Row\" id=\"TR_PASSWORD\" " + (builtIn == true ? "" : "style=\"display:none\"") + ">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
            pageController.GetLabel("UserFormBodyPasswordField") + "</span></td>");
          pageController.Write("<td class=\"FieldValue\">", false);
          pageController.Write("<a class=\"Link LinkSmallButton\" href=\"javascript:changePassword()\" id=\"PASSWORD_CHANGE_BUTTON\" name=\"PASSWORD_CHANGE_BUTTON\">"); 
          // The link reads "set new password" when no password is stored and "change password"
          // otherwise; the real input starts hidden.
          pageController.Write(password == null || password == string.Empty ? pageController.GetLabel("UserFormBodySetNewPasswordField") : pageController.GetLabel("UserFormBodyChangePasswordField"));
          pageController.Write("</a>", false);
          pageController.Write(
            "<input type=\"password\" class=\"InputText\" id=\"PASSWORD\" name=\"PASSWORD\" maxlength=\"50\" value=\"\" style=\"display:none;\"/>",
            false);
          pageController.Write(
            "<a class=\"Link LinkSmallButton\" href=\"javascript:cancelChangePassword()\" style=\"margin-left:5px; display:none;\" tabindex=\"-1\" id=\"PASSWORD_CANCEL_BUTTON\" name=\"PASSWORD_CANCEL_BUTTON\">" +
            pageController.GetLabel("UserFormBodyCancel") +
            "</a>", false);
          pageController.Write("</td>");
          pageController.Write("</tr>");
          
          // Confirmation row starts hidden and is shown together with the password input by client
          // script.
          pageController.Write("<tr class=\"Row\" id=\"TR_PASSWORD_CONFIRM\" style=\"display:none\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
            pageController.GetLabel("UserFormBodyConfirmPasswordField") + "</span></td>");
          pageController.Write("<td class=\"FieldValue\">", false);
          pageController.Write(
            "<input type=\"password\" class=\"InputText\" id=\"PASSWORD_CONFIRM\" name=\"PASSWORD_CONFIRM\" maxlength=\"50\" value=\"\"/>",
            false);
          pageController.Write("</td>");
          pageController.Write("</tr>");
          
          // PASSWORD_SKIP starts at "Y", so a save without opening the password input posts the
          // skip marker.
          pageController.Write(
            "<input type=\"hidden\" id=\"PASSWORD_SKIP\" name=\"PASSWORD_SKIP\" value=\"Y\"/>", false);
          }
        
        // These closing tags are written whether or not the password block was.
        pageController.Write("</td>");
        pageController.Write("</tr>");

        // Name

        pageController.Write("<tr class=\"Row\">");
        // The caption depends only on the administrator's culture: "fr-FR" gets the name label,
        // every other culture the last-name label.
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          (currentCulture == "fr-FR" ? 
          pageController.GetLabel("UserFormBodyNameField") :
          pageController.GetLabel("UserFormBodyLastNameField")) +
          "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"LASTNAME\" name=\"LASTNAME\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(lastName) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Users whose BUILTIN column is "Y" get a notice row under the name; the footer also omits
        // their Delete button.
        if(ldap == "Y")
          {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\">&nbsp;</td>");
          pageController.Write("<td class=\"FieldValue\"><span class=\"Label\">" + pageController.GetLabel("UserFormBodyUserCannotBeDeleted") + "</span></td>");
          pageController.Write("</tr>");
          }
        
        // Firstname

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyFirstNameField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"FIRSTNAME\" name=\"FIRSTNAME\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(firstName) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Email
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyEmailField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" id=\"EMAIL\" name=\"EMAIL\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(email) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Profile

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyProfileField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\">", false);
        
        try
          {
          // Profiles are loaded for the list, and the selected profile is the user's current one
          // in edit mode or the configured default for a new user; either failure stops the page.
          queryResult = directoryManager.GetProfiles(new string[] {"ID_PROFILE", "DESCRIPTION"});
          idProfile = idUser != - 1 ? directoryManager.GetCurrentProfile(idUser) : pageController.DirectoryNewUserDefaultProfile;
          }
          
        // An error occured
        
        catch
          {
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"));
          return;
          }
        
        // With no known profile (-1) the cell stays empty and no ID_PROFILE value is posted.
        if(idProfile != -1)
          {
          foreach(DataRow row in queryResult.Tables["PROFILES"].Rows)
            {
            idSel = DataAccess.GetInt32FieldValue(row["ID_PROFILE"], -1);
            string description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            // Each description becomes a label key by prefixing "DB_PROFILES_DESCRIPTION_"; a
            // description "X" is shown through the label "DB_PROFILES_DESCRIPTION_X".
            userProfiles.Add(idSel,
              pageController.GetLabel("DB_PROFILES_DESCRIPTION_" + description));
            }
          
          // Ordering is applied to the id/label pairs after the labels are resolved.
          userProfiles.Sort(KeyedListSortOrder.Descending);
          pageController.Write("<select name=\"ID_PROFILE\" class=\"Select\">");
          pageController.BuildSelectOptions(userProfiles, idProfile);
          pageController.Write("</select>", false);
          
          queryResult.Dispose();
          }
        
        pageController.Write("</td>");
        pageController.Write("</tr>");
        
        // Preload the groups collection
        
        if(idUser != - 1)
          {
          pageController.Write("<tr class=\"Row\">");
          pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
            pageController.GetLabel("UserFormBodyAssociatedGroupsField") + "</span></td>");
          // Archived users and users with no archive value get a plain label; only archive "N"
          // makes the group line a link to group_select.
          pageController.Write(
            "<td class=\"FieldValue UserGroup\">" + (archive == "N" ? "<a class=\"StaticLink\" href=\"javascript:group_select();\">" : "<a class=\"Label\">") + "<span id=DIV_LIST_GROUPS></span></a>",
            false);
          // Hidden multi-select holding the user's groups; add_groups reads its option texts to
          // fill DIV_LIST_GROUPS.
          pageController.Write("<select style='display:none' multiple name=LIST_GROUPS>", false);
          lstFC.Clear();
          
          {
            KeyedList orderBys = new KeyedList();
            orderBys.Add("GROUPNAME", "ASC");
            lstFC.Add(new FilterCriteria("ID_USER", idUser, ComparisonOperators.Equals));
            
            // Groups are filtered on the user id and ordered by GROUPNAME ascending, so the
            // summary line lists them alphabetically.
            DataSet userGroups = directoryManager.GetGroups(0, 0, new string[] { "ID_GROUP", "GROUPNAME", "ID_USER" }, orderBys, lstFC);
            pageController.BuildSelectOptions(userGroups.Tables["GROUPS"], "ID_GROUP", "GROUPNAME", idUser);
            pageController.Write("</select>", false);
            
            userGroups.Dispose();
          }
          
          pageController.Write("</td>");
          pageController.Write("</tr>");
          }
        
        // Status

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyStatusField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\">", false);
        // Both status radios are disabled for read-only or archived users. Active is checked when
        // active is "Y" and the user is not archived, Inactive when active is anything else; a new
        // user has active null, so Inactive starts checked, and an archived user gets neither.
        pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ACTIVE\"", false);
        if(readOnly == "Y" || archive == "Y")
          pageController.Write(" disabled=\"disabled\"");
        if(active == "Y" && archive != "Y")
          pageController.Write(" checked=\"checked\"");
        pageController.Write(" value=\"Y\"/><span class=\"Label\">" + pageController.GetLabel("UserFormBodyStatusActive") + "</span>", false);
        pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ACTIVE\"", false);
        if(readOnly == "Y" || archive == "Y")
          pageController.Write(" disabled=\"disabled\"");
        if(active != "Y" && archive != "Y")
          pageController.Write(" checked=\"checked\"");
        pageController.Write(" value=\"N\"/><span class=\"Label\">" + pageController.GetLabel("UserFormBodyStatusInactive") + "</span>", false);
        
        if(archive == "Y")
          {
          // Archived users get a third, checked ARCHIVE radio followed by the archiving date.
          pageController.Write("<input type=\"radio\" class=\"RadioButton\" name=\"ARCHIVE\"", false);
          if(readOnly == "Y")
            pageController.Write(" disabled=\"disabled\"");
          pageController.Write(" value=\"Y\" checked=\"checked\"/><span class=\"Label\">" + pageController.GetLabel("UserFormBodyStatusArchived") + "</span>", false);
          pageController.Write(" " + pageController.GetLabel("the", archivingDate.ToShortDateString()));
          }
        pageController.Write("</td>");
        pageController.Write("</tr>");

        // Synchro AD/LDAP

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodySynchronizedField") + "</span></td>");
        // Synchronization starts checked unless the stored value is exactly "N", so new users,
        // with a null value, start checked.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"checkbox\" class=\"CheckBox\" name=\"SYNCHRO\" value=\"Y\"" +
          (synchro != "N" ? " checked=\"checked\"" : "") + "/>", false);
        pageController.Write(
          "<span class=\"Label\">" + pageController.GetLabel("UserFormBodySynchronizedFieldText") + "</span>");
        pageController.Write("</tr>");

        // Language

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyDefaultLanguageField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\">", false);
        // The user's language is preselected, which for new users is the configured default
        // language.
        pageController.Write("<select class=\"Select\" name=\"LANGUAGE\">" + (readOnly == "Y" ? " disabled=\"disabled\"" : "")+ ">", false);
        pageController.BuildSelectOptions(applicationCultures, language);
        pageController.Write("</select></td>");
        pageController.Write("</tr>");

        // DefLanguage

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodySelectedLanguageField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\">", false);
        pageController.Write("<select class=\"Select\" name=\"LANGUAGE_PREF\">" + (readOnly == "Y" ? " disabled=\"disabled\"" : "")+ ">", false);
        // New users always start on "Def"; edited users get their preference, already mapped to
        // "Def" when empty.
        pageController.BuildSelectOptions(applicationCultures, idUser != -1 ? languagePreference : "Def");
        pageController.Write("</select></td>");
        pageController.Write("</tr>");

        // Timezone

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyDefaultTimeZoneField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" name=\"ID_TIMEZONE\"", false);
        if(readOnly == "Y")
          pageController.Write(" disabled=\"disabled\"");
        // The list is completed here, after the "Select" entry at key 0, and the same filled list
        // is reused for the preference list below, so it must be filled before that list is built.
        foreach(TimeZoneInformation tzi in timezone)
          timezones.Add(tzi.Identifier, tzi.DisplayName);
        pageController.Write(">", false);
        // Selects the user's time zone; -1 from a missing column or an unknown id leaves no stored
        // entry matching.
        pageController.BuildSelectOptions(timezones, idTmz);
        pageController.Write("</select></td>");
        pageController.Write("</tr>");
        pageController.RegisterHiddenField("READONLY", "N");

        // DefTimeZone

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodySelectedTimeZoneField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\"><select class=\"Select\" name=\"ID_TIMEZONE_PREF\"", false);
        if(readOnly == "Y")
          pageController.Write(" disabled=\"disabled\"");
        pageController.Write(">", false);
        // The time zone preference uses 0, the "Select" entry, for new users and for users without
        // a stored preference.
        pageController.BuildSelectOptions(timezones, idUser != -1 ? idTmzUser : 0);
        pageController.Write("</select></td>");
        pageController.Write("</tr>");
        pageController.RegisterHiddenField("READONLY", "N");

        //Sous div

        pageController.Write("<tr>");
        pageController.Write("<td colspan=\"2\" style=\"padding-left:12px\">", false);
        pageController.Write("<div class=\"SubDiv\">");
        pageController.Write("<table class=\"FormBodySubDiv\" cellspacing=\"0\" cellpadding=\"0\">");
        
        // -- Get the current user's manager information

        try
        {
        // Exactly one row means the user has a manager; any other row count, including zero,
        // leaves the add-manager prompt and no manager.
        queryResult = directoryManager.GetManagerInformation(idUser);
          
        if(queryResult.Tables["USERS"].Rows.Count == 1) 
          {
          // The user has a manager

          tableRecord = queryResult.Tables["USERS"].Rows[0];
          // When NB_UTILIZATION is above 1 the manager's user name is added in parentheses; with
          // 2, the link reads "First Last (username)".
          nbReferences = DataAccess.GetInt32FieldValue(tableRecord, "NB_UTILIZATION", 0);

          managerLastName = pageController.GetLabel("FullNamePattern", (object)new string[] { DataAccess.GetStringFieldValue(tableRecord["FIRSTNAME"]), 
                                                                                      DataAccess.GetStringFieldValue(tableRecord["LASTNAME"]) });

          managerUserName = DataAccess.GetStringFieldValue(tableRecord, "USERNAME", "");
          // The manager's id replaces the earlier value, so the ID_USER_MANAGER field below
          // carries the manager actually found; without one it keeps the record or request value.
          idManager = DataAccess.GetInt32FieldValue(tableRecord["ID_USER"], -1);
          hasManager = true;
          }
        else
          {
          // The user has no manager
          managerLastName = pageController.GetLabel("UserFormBodyAddManagerField");
          hasManager = false;
          }
          
        }
        catch
        {
        pageController.WriteErrorMessage(
          pageController.GetLabel("ErrorTitleUnexpectedError"),
          pageController.GetLabel("ErrorDescriptionUnexpectedError"));
        return;
        }
        // Disposed after the try block; a failed lookup has already returned.
        queryResult.Dispose();
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyManagerField") + "</span></td>");
        
        if(nbReferences > 1)
          pageController.Write("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:manager_select();\"><span id=SPAN_MANAGER>" +
          pageController.Server.HtmlEncode(managerLastName) + " (" + pageController.Server.HtmlEncode(managerUserName) + ")</span></a>", false);
        else
          pageController.Write("<td class=\"FieldValue\"><a class=\"StaticLink\" href=\"javascript:manager_select();\"><span id=SPAN_MANAGER>" +
          pageController.Server.HtmlEncode(managerLastName) + "</span></a>", false);
        pageController.Write("</a>");
        
        // The remove-manager icon appears only when a manager was found.
        if(hasManager)
          pageController.Write("&nbsp;<a class=\"Link\" href=\"javascript:removeManager()\" title=\"" + 
            pageController.GetLabel("UserFormBodyManagerRemoveAssociation") +
            "\"><img border=\"0\" width=\"13\" class=\"Icon\" height=\"14\" align=\"absmiddle\" src=\"" +
            pageController.ImagesFolderPath +
            "delete.svg\"></a>");
        
        pageController.RegisterHiddenField("ID_USER_MANAGER", idManager);
        pageController.Write("</td>");
        pageController.Write("</tr>");
        
        // Count Users
        lstFC.Clear();
        // Counts users whose manager is the edited user; for a new user the filter uses the id -1.
        lstFC.Add(new FilterCriteria("ID_USER_MANAGER", idUser, ComparisonOperators.Equals));

        nbRecords = directoryManager.CountUsers(lstFC);
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyStaffMembersField") + "</span></td>");
        pageController.Write("<td class=\"FieldValue\">", false);
        
        // Zero gives a plain label, while any other count becomes a link to collab_view with a
        // count-aware label.
        if(nbRecords == 0)
          {
          pageController.Write("<span class=\"Label\">" + 
            pageController.GetLabel("UserFormBodyStaffMembersFound_0") + "</span>",
            false);
          }
        else
          {
          pageController.Write("<a class=\"StaticLink\" href=\"javascript:collab_view();\">" +
            pageController.GetCountedLabel("UserFormBodyStaffMembersFound", nbRecords) + "</a>",
            false);
          }
        pageController.Write("</td>");
        pageController.Write("</tr>");
                
        // Phone
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyPhoneField") + "</span></td>");
        // Each contact and address field follows the same pattern: encoded stored value in edit
        // mode, empty for new users, disabled on read-only users.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"PHONE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(phone) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Mobile

        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyMobileField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"MOBILE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(mobile) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Fax
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyFaxField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"FAX\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(fax) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Pager
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyPagerField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"PAGER\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(pager) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Office
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyOfficeField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"OFFICE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(office) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Department
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyDepartmentField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"DEPARTMENT\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(department) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Company
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyCompanyField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"COMPANY\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(company) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // JobTitle
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyJobTitleField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"JOBTITLE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(jobTitle) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EmployeeType
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyEmployeeTypeField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EMPLOYEETYPE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(employeeType) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Initials
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyInitialsField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"INITIALS\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(initials) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // PersonalTitle
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyTitleField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"PERSONALTITLE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(personalTitle) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EmployeeNumber
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyEmployeeNumberField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EMPLOYEENUMBER\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(employeeNumber) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // PostalAddress
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyPostalAddressField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"textarea\" class=\"InputText\" name=\"POSTALADDRESS\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(postalAddress) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // PostalCode
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyZipCodeField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"POSTALCODE\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(postalCode) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // City
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyCityField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"CITY\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(city) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // State
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyStateAreaField") + "</span></td>");
        // The state value is posted as STATE_AREA, not as STATE like its column.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"STATE_AREA\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(state) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // Country
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyCountryField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"COUNTRY\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(country) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // LDAP Path
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyLdapPathField") + "</span></td>");
        // Directory path, display name and distinguished name fields come from the ADS_PATH,
        // ADS_CN and ADS_DN columns.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"ADS_PATH\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(adsPath) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // LDAP CommonName
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyDisplayNameField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"ADS_CN\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(adsCommonName) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // LDAP Distinguished Name
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyDistinctiveNameField") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"ADS_DN\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(adsDistinguishedName) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EXT_ATT1
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyExtendedAttribute1Field") + "</span></td>");
        // The five extended attribute inputs have no maxlength, unlike the other text fields.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EXT_ATT1\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(extendedAttribute1) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EXT_ATT2
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyExtendedAttribute2Field") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EXT_ATT2\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(extendedAttribute2) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EXT_ATT3
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyExtendedAttribute3Field") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EXT_ATT3\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(extendedAttribute3) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EXT_ATT4
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyExtendedAttribute4Field") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EXT_ATT4\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(extendedAttribute4) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // EXT_ATT5
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodyExtendedAttribute5Field") + "</span></td>");
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"EXT_ATT5\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(extendedAttribute5) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");

        // ObjectSId
        
        pageController.Write("<tr class=\"Row\">");
        pageController.Write("<td class=\"FieldCaption\"><span class=\"Label\">" + 
          pageController.GetLabel("UserFormBodySystemIdentifierField") + "</span></td>");
        // The system identifier is shown and posted like the other text fields.
        pageController.Write(
          "<td class=\"FieldValue\"><input type=\"text\" class=\"InputText\" name=\"OBJECTSID\" maxlength=\"255\" value=\"" +
          (idUser != - 1 ? pageController.Server.HtmlEncode(objectSId) : "") + "\" " + (readOnly == "Y" ? "disabled=\"disabled\" " : "") + " /></td>");
        pageController.Write("</tr>");
        
        pageController.Write("</table>");
        pageController.Write("</div>");
        pageController.Write("</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        // Calls the client function dynamicForm with the literal 200 once the form body is
        // complete.
        pageController.Write(
          "<script type = 'text/javascript'> dynamicForm(" + 200 + ")");
        pageController.Write("</script>");
        pageController.Write("</div>");
        pageController.Write("<table class=\"FormFooter\">");
        pageController.Write("<tr>");
        pageController.Write("<td class=\"Buttons\">", false);
        
        // Read-only users get only a message and no buttons; for other users in edit mode,
        // archived ones lose Save and Replace, and users with BUILTIN "Y" lose Delete.
        if(readOnly == "Y")
          pageController.Write("<span>" + pageController.GetLabel("UserErrorCantUpdateGroup") + "</span>", false);
        else if(idUser != - 1)
          {
          if(archive != "Y")
            {
            pageController.Write(
              "<input class=\"Button\" type=\"submit\" name=\"EDIT\" value=\"" + pageController.GetLabel("GroupFormFooterSaveButton") + "\"/>",
              false);
            pageController.Write(
              "<input class=\"Button\" type=\"button\" name=\"REPLACE\" value=\"" + pageController.GetLabel("UserFormFooterReplaceButton") + "\" onclick=\"javascript:user_select();\" />",
              false);
          }
          if(ldap != "Y")
          {
          pageController.Write(
                "<input class=\"Button\" type=\"button\" name=\"DEL\" value=\"" + pageController.GetLabel("DirectoryFormFooterDelButton") + "\" onclick=\"removeUser();\" />",
                false);
          }
          // Unblock is enabled only when the failed attempts reach the maximum and the maximum is
          // above 0; otherwise it is written with the disabled attribute.
          pageController.Write(
            "<input class=\"Button\" type=\"button\" name=\"UNBLOCK\" value=\"" + pageController.GetLabel("UserFormHeaderUnblockButton") + "\" onclick=\"unblockUser();\"" + (connAttempts >= pageController.ApplicationSecurityMaxLoginAttempts && pageController.ApplicationSecurityMaxLoginAttempts > 0 ? "" : " disabled") + " />", false);
          }
        else
          {
          // New users get a submit named ADD instead of EDIT; the browser posts the name of the
          // submit button that was pressed.
          pageController.Write(
            "<input class=\"Button\" type=\"submit\" name=\"ADD\" value=\"" + pageController.GetLabel("GroupFormFooterSaveButton") + "\"/>",
            false);
          }
        pageController.Write("</td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        pageController.Write("</form>");
        pageController.Write("<script type=\"text/javascript\">");
        // checkUserInformation is the onsubmit handler of FORM_SAVE; any failed check returns
        // false and blocks the post.
        pageController.Write("function checkUserInformation()");
        pageController.Write("{");
        
        //Find Username

        pageController.Write(
          "  if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').USERNAME,'" +
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertUniqueUsername")) + "','" +
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertUsernameSpaceChar")) + "','" +
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "'))");
        pageController.Write("  {");
        pageController.Write("      return false;");
        pageController.Write("  }");
        
        // Find User lastname
        pageController.Write(
          "  if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').LASTNAME,'" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertNameRequired")) + "','" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertNameSpaceChar")) + "','" +
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "'))");
        pageController.Write("  {");
        pageController.Write("      return false;");
        pageController.Write("  }");
        
        // Find User password
        
        if(idUser == -1 || loggedInUser)
          {
          // The auth array is written again because the one in showPassword is local to that
          // function.
          pageController.Write("  var auth=new Array();");
          foreach(int i in authHashTable.Keys)
            pageController.Write("  auth[" + i + "] = '" + authHashTable[i] + "';");
          
          pageController.Write("  if(auth[document.getElementById('FORM_SAVE').ID_DIRECTORY.value]=='Y')");
          pageController.Write("  {");
          pageController.Write(
            "     if (!checkFormFieldInformation(document.getElementById('FORM_SAVE').PASSWORD,'" + 
            StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertPasswordRequired")) + "','" + 
            StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("UserFormBodyAlertPasswordSpaceChar")) + "','" +
            StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) +
            "'))");
          pageController.Write("     {");
          pageController.Write("         return false;");
          pageController.Write("     }");
          pageController.Write("  }");
          }
        pageController.Write("return true;");
        pageController.Write("}");
        pageController.Write("</script>");
        // Empty containers turned into dialogs by the script below.
        pageController.Write("<div id=\"WFD_USERS_LVL2\" style=\"display: none;\" ></div>");
        pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
        pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
        pageController.Write("</body>");
        pageController.Write("</html>");

        // Written after the closing html tag; sets the image path and the localized dialog button
        // labels used by the dialog code.
        pageController.Write("<script type=\"text/javascript\">");
        pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
        pageController.Write("  var LabelsPopup = new Array();");
        pageController.Write(
          "  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
        pageController.Write(
          "  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
        pageController.Write(
          "  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
        pageController.Write(
          "  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
        pageController.Write(
          "  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + 
          StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
        // Each dialog is created closed (autoOpen false) and opened later by client code.
        pageController.Write("  $WFD_USERS_LVL2 = $(\"#WFD_USERS_LVL2\").dialog({ autoOpen : false });");
        pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
        pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
        // Stores the current window in a global that client code can refer to.
        pageController.Write("  $WFD_SHOW_FORM_USERS_DOC = window;");
        pageController.Write("</script>");
        } // ShowForm

    #endregion
    }
}
