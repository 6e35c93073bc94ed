/*
 * Serves an administration dialog that picks the users mapped to a workflow participant and, on a
 * save request, stores those mappings. A request without SAVE_REQUEST renders two lists, the
 * available active users and the users already selected, plus the client script that moves users
 * between them, searches by AJAX and decides how Save submits. When that script posts back with
 * SAVE_REQUEST set, the same method loads or creates the participant rows and replaces every
 * mapping row with the posted user and coordinator identifiers. It then persists them and writes a
 * script that refreshes the parent form and closes the dialog.
 */
using System;
using System.Data;
using System.Web;
using System.Collections;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Directories;
using Selnotec.Security;
using Selnotec.My.Data;
using System.Data.SqlClient;
using Selnotec.My.Collections;
using System.Data.OleDb;
using Selnotec.Web.UI;
using Selnotec.My.Convertion;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.UI.Administration
{
  /// <summary>
  /// Class dedicated to Participant pages and their dialogs.
  /// </summary>
  public partial class ParticipantPages
  {
    #region Methods

    /// <summary>
    /// Handles the page for selecting users.
    /// </summary>
    /// <param name="pageController">HTML page controller object.</param>
    public static void SelectUser( PageController pageController )
    {
      // usersSearch and users start as null so the error path can dispose only what was loaded,
      // and so the available list is skipped when it was never fetched.
      int userNumber;
      var addForm = false;
      DataSet usersSearch = null;
      DataSet users = null;

      // A missing ID_PARTICIPANT yields -1, which marks add mode below.
      var idParticipant = pageController.GetInt32HttpParameter( "ID_PARTICIPANT", -1 );
      var idParticipantType = pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE" );
      var saveRequest = pageController.GetHttpParameter( "SAVE_REQUEST", string.Empty ) != string.Empty;
      var filterValue = pageController.GetHttpParameter( "FILTER_VALUE", string.Empty, true );
      var userItem = pageController.GetHttpParameter( "USER_ITEM" );

      // Only administrators get past this check; anyone else sees the security error and nothing
      // else is written.
      if (!pageController.CurrentUserIdentity.IsAdministrator)
      {
        pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleSecurity" ), pageController.GetLabel( "ErrorDescriptionUnauthorizedAccess" ) );
      }
      else
      {
        // Both managers are built from the page's provider name and connection string and serve
        // the rest of the request.
        var objParticipants = new ParticipantsManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
        var objDirectories = new DirectoriesManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );

        // In add mode a fresh identifier is obtained here, on the rendering request and again on
        // the save request, because the hidden field written later re-posts the raw -1.
        if (idParticipant == -1)
        {
          idParticipant = objParticipants.GetNewParticipantIdentifier();
          addForm = true;
        }

        try
        {
          // Any failure while counting users ends the request with an execution error, before
          // either branch runs.
          userNumber = objParticipants.CountUsers();
        }
        catch (Exception ex)
        {
          pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleExecution" ), pageController.GetLabel( "ErrorDescriptionExecution" ), ex );
          return;
        }

        // With a maximum of 50 mapped users, 49 existing users allows adding and 50 does not; when
        // adding is not allowed the available list is left empty and the filter box takes focus.
        var authorizedToAdd = userNumber < pageController.AdministrationMaxMapToUsers;

        if (saveRequest)
        {
          // A missing or empty NAME becomes an empty string; otherwise it is encoded by
          // Helper.EncodeName, restricted to ANSI when the administration setting asks for it.
          var name = string.IsNullOrEmpty( pageController.GetHttpParameter( "NAME" ) ) ? string.Empty : Helper.EncodeName( pageController.GetHttpParameter( "NAME", string.Empty ), true, null, pageController.AdministrationRestrictNamesToAnsi );
          DataRow row;

          if (addForm)
          {
            //add mode -> necessary to check against the re-use of a name
            try
            {
              // A new participant may not reuse a name that already exists; that case and any
              // failure of the check both stop the save.
              if (objParticipants.ParticipantExists( name ))
              {
                pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleNotUniqueRecord" ), pageController.GetLabel( "ErrorDescriptionNotUniqueRecord", pageController.GetLabel( "ErrorTitleNotUniqueParticipantName" ) ) );
                return;
              }
            }
            catch (Exception ex)
            {
              pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleValueStillUsed" ), pageController.GetLabel( "ErrorDescriptionValueStillUsed" ), ex );
              return;
            }

            //add the new record
            users = objParticipants.GetEmptyParticipant( true );
            row = users.Tables["WFPARTICIPANT"].NewRow();
          }
          else
          {
            //edit mode -> necessary to check on the same participant 
            try
            {
              // In edit mode the save stops with the not-unique error when the check on this name
              // together with this identifier returns false.
              if (!objParticipants.ParticipantExists( name, idParticipant ))
              {
                pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleNotUniqueRecord" ), pageController.GetLabel( "ErrorDescriptionNotUniqueRecord", pageController.GetLabel( "ErrorTitleNotUniqueParticipantName" ) ) );
                return;
              }
            }
            catch (Exception ex)
            {
              pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleNotUniqueRecord" ), pageController.GetLabel( "ErrorDescriptionNotUniqueRecord", pageController.GetLabel( "ErrorTitleNotUniqueParticipantName" ) ), ex );
              return;
            }

            //edit the record that reference the selected record identifier
            switch (idParticipantType)
            {
              // The last argument of GetParticipant differs by type: null for HUMAN and
              // COORD_USERS for ROLE. Whatever it loads into WFPARTICIPANT_MAPTO is deleted and
              // rebuilt below.
              case "HUMAN":
                users = objParticipants.GetParticipant( idParticipant, new string[] { "*" }, true, null );
                break;

              case "ROLE":
                users = objParticipants.GetParticipant( idParticipant, new string[] { "*" }, true, "COORD_USERS" );
                break;

              default:
                // Coordinators posted in COORD_ITEM replace the stored ones, so these are loaded too.
                users = objParticipants.GetParticipant( idParticipant, new string[] { "*" }, true, idParticipantType == "COORDINATOR" && pageController.GetHttpParameter( "COORD_ITEM", string.Empty ) != string.Empty ? "COORD_USERS" : "USERS" );
                break;
            }

            // Edit mode changes the first loaded participant row in place instead of adding one.
            row = users.Tables["WFPARTICIPANT"].Rows[0];
          }

          //write datas into the dataset
          try
          {
            row["ID_PARTICIPANT"] = idParticipant;
            row["NAME"] = name;
            row["DESCRIPTION"] = pageController.GetHttpParameter( "DESCRIPTION", string.Empty );
            // GLOBAL_SCOPE is always set to Y, whatever the request holds.
            row["GLOBAL_SCOPE"] = "Y";
            row["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty );

            // Only a new row needs adding to the table; an edited row is already part of it.
            if (addForm)
            {
              //add the record if needed, else update it
              users.Tables["WFPARTICIPANT"].Rows.Add( row );
            }

            // USER_ITEM holds comma-separated user identifiers posted from the selected list.
            var arrUsers = pageController.GetHttpParameter( "USER_ITEM" ).Split( Convert.ToChar( "," ) ).GetEnumerator();

            //delete the previous participant-users association
            foreach (DataRow userRow in users.Tables["WFPARTICIPANT_MAPTO"].Rows)
              userRow.Delete();

            //add the new participant-users association
            var mapToNumber = objParticipants.GetMaptoNumber( idParticipant );

            while (arrUsers.MoveNext())
            {
              if (Selnotec.My.Convertion.ConvertHelper.IsInt32( arrUsers.Current ))
              {
                var participantMapToRow = users.Tables["WFPARTICIPANT_MAPTO"].NewRow();

                participantMapToRow["ID_PARTICIPANT"] = idParticipant;
                participantMapToRow["NUM_MAPTO"] = mapToNumber;
                participantMapToRow["MAPTO"] = "USERS";
                participantMapToRow["ID_USER"] = Convert.ToInt32( arrUsers.Current );
                // User rows are flagged COORDINATOR N, which is what the rendering query filters
                // on when it lists the selected users.
                participantMapToRow["COORDINATOR"] = "N";

                users.Tables["WFPARTICIPANT_MAPTO"].Rows.Add( participantMapToRow );

                mapToNumber++;
              }
            }

            // Coordinator rows are added from COORD_ITEM, for a new participant as for an edited
            // one (whose stored coordinators were then loaded and deleted above).
            if (pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) == "COORDINATOR")
            {
              arrUsers = pageController.GetHttpParameter( "COORD_ITEM", string.Empty ).Split( Convert.ToChar( "," ) ).GetEnumerator();

              while (arrUsers.MoveNext())
              {
                if (Selnotec.My.Convertion.ConvertHelper.IsInt32( arrUsers.Current ))
                {
                  var participantCoordRow = users.Tables["WFPARTICIPANT_MAPTO"].NewRow();

                  participantCoordRow["ID_PARTICIPANT"] = idParticipant;
                  participantCoordRow["NUM_MAPTO"] = mapToNumber;
                  participantCoordRow["MAPTO"] = "USERS";
                  participantCoordRow["ID_USER"] = Convert.ToInt32( arrUsers.Current );
                  participantCoordRow["COORDINATOR"] = "Y";

                  users.Tables["WFPARTICIPANT_MAPTO"].Rows.Add( participantCoordRow );

                  mapToNumber++;
                }
              }
            }

            // Any non-negative limit, zero included, goes through the license-checked update. A
            // false result leaves the dialog showing the license error and writes nothing to the
            // parent.
            if (pageController.LicenseProperties.NbAdministrators >= 0) // A value of -1 indicates no restriction on the allowed number of administrators. 
            {
              if (!objParticipants.UpdateParticipantWithAdminLicenseCheck( users, true, pageController.LicenseProperties.NbAdministrators ))
              {
                pageController.WriteErrorMessage( pageController.GetLabel( "LicenseErrorTitle" ), pageController.GetLabel( "LicenseUsr003" ) );
                return;
              }
            }
            else
            {
              // Without a limit the dataset, with its deleted and added mapping rows, is saved
              // directly.
              objParticipants.UpdateParticipant( users );
            }

            // On success the response is only a script: it resets the dialog title, asks the
            // parent form to refresh for this participant identifier and closes the dialog.
            pageController.BuildHtmlHeader( pageController.GetLabel( "UserSelectPageTitle" ), false );
            pageController.Write( "<script>" );
            pageController.Write( "window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel( "UserSelectPageTitle" ) + "\");" );

            pageController.Write( "window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + idParticipant + ");" );
            pageController.Write( "window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');" );

            pageController.Write( "</script>" );
            pageController.Write( "</head>" );
            pageController.Write( "</body>" );
            // The dataset is disposed on success and on failure; failures inside the try report an
            // unexpected error instead of the closing script.
            users.Dispose();
          }
          catch (Exception ex)
          {
            pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ), ex );
            users.Dispose();
          }

        }
        else
        {
          // Both lists are sorted by last name, then first name, then user name, all ascending.
          var sortKeys = new KeyedList() { { "LASTNAME", "ASC" }, { "FIRSTNAME", "ASC" }, { "USERNAME", "ASC" } };
          int userId;
          string firstName, lastName, fullName, username;
          IEnumerator userConnected;

          try
          {
            FilterCriteriaCollection filterCriteria;
            // The available list is loaded only while the user limit allows adding, and then only
            // with active users.
            if (authorizedToAdd)
            {
              filterCriteria = new FilterCriteriaCollection();
              filterCriteria.Add( new FilterCriteria( "ACTIVE", "Y" ) );
              usersSearch = objDirectories.GetUsersSearch( filterCriteria, sortKeys );
            }

            // When USER_ITEM was posted, the selected list is loaded with a NotLike comparison of
            // ID_USER against that posted value. Otherwise it holds the users mapped to this
            // participant with COORDINATOR N.
            if (userItem != string.Empty)
            {
              filterCriteria = new FilterCriteriaCollection();
              filterCriteria.Add( new FilterCriteria( "ID_USER", userItem, ComparisonOperators.NotLike ) );
              users = objParticipants.GetUsers( new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME" }, sortKeys, filterCriteria );
            }
            else
            {
              filterCriteria = new FilterCriteriaCollection();
              filterCriteria.Add( new FilterCriteria( "ID_PARTICIPANT", idParticipant ) );
              filterCriteria.Add( new FilterCriteria( "COORDINATOR", "N" ) );
              users = objParticipants.GetUsers( new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME", "ID_PARTICIPANT" }, sortKeys, filterCriteria );
            }
          }
          catch (Exception ex)
          {
            pageController.WriteErrorMessage( pageController.GetLabel( "ErrorTitleUnexpectedError" ), pageController.GetLabel( "ErrorDescriptionUnexpectedError" ), ex );
            // Either dataset may still be null here, hence the null-conditional disposal.
            usersSearch?.Dispose();
            users?.Dispose();
            return;
          }

          // The page is built as an HTML 5 document and loads the two shared script files before
          // its own script block.
          pageController.BuildHtmlHeader( pageController.GetLabel( "UserSelectPageTitle" ), false, false, false, "HTML 5", false );
          pageController.Write( "<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>" );
          pageController.Write( "<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>" );
          pageController.Write( "<script>" );

          //Set the title sent from caller of the dialog
          pageController.Write( "window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel( "UserSelectPageTitle" ) + "\");" );
    

          //Add participant
          pageController.Write( "function addParticipantItem(){" );
          // Adding or removing a user re-evaluates IsRecordable at once, so the Save button
          // (UPDATE) follows the current selection.
          pageController.Write( "addItemToList('LIST_ITEM', 'USER_ITEM');" );
          pageController.Write( "document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());" );
          pageController.Write( "}" );

          //Remove participant
          pageController.Write( "function removeParticipantItem(){" );
          pageController.Write( "removeItemFromList('USER_ITEM');" );
          pageController.Write( "    document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());" );
          pageController.Write( "}" );

          // HUMAN is savable only with exactly one selected user. ROLE and COORDINATOR are savable
          // when the stored association count combined with the selected option count is above
          // zero, or when any option is selected. Other types reach the end without a return, so
          // the button stays disabled.
          pageController.Write( "function IsRecordable() {" );
          pageController.Write( "    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'HUMAN')" );
          pageController.Write( "    {" );
          pageController.Write( "          if (document.getElementById('FORM_ITEMS').USER_ITEM.options.length!=1)" );
          pageController.Write( "          {" );
          pageController.Write( "              return false;" );
          pageController.Write( "          }" );
          pageController.Write( "          else" );
          pageController.Write( "          {" );
          pageController.Write( "              return true;" );
          pageController.Write( "          }" );
          pageController.Write( "    }" );

          pageController.Write( "    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'ROLE' || document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )" );
          pageController.Write( "    {" );
          pageController.Write( "          if ((document.getElementById('FORM_VARIABLE').NUMBER_ASSOCIATION.value + document.getElementById('FORM_ITEMS').USER_ITEM.options.length) > 0)" );
          pageController.Write( "          {" );
          pageController.Write( "              return true;" );
          pageController.Write( "          }" );
          pageController.Write( "          else" );
          pageController.Write( "          {" );
          pageController.Write( "              if (document.getElementById('FORM_ITEMS').USER_ITEM.options.length > 0)" );
          pageController.Write( "              {" );
          pageController.Write( "                 return true;" );
          pageController.Write( "              }" );
          pageController.Write( "              else" );
          pageController.Write( "              {" );
          pageController.Write( "                 return false;" );
          pageController.Write( "              }" );
          pageController.Write( "          }" );
          pageController.Write( "     }" );
          pageController.Write( "}" );

          //Test the opener window current params
          pageController.Write( "function verifOpener() {" );
          // verifOpener lets the parent form check its own fields first; if the parent rejects
          // them, the dialog just closes.
          pageController.Write( "  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())" );
          pageController.Write( "  {" );
          pageController.Write( "      document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_USER_LIST';" );
          // Setting SAVE_REQUEST to Y is what sends the next request into the save branch. All
          // options are selected first so that every chosen user is posted, not just the
          // highlighted ones.
          pageController.Write( "      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';" );
          pageController.Write( "      selectAllListItem('USER_ITEM');" );
          pageController.Write( "      document.getElementById('FORM_ITEMS').submit();" );
          pageController.Write( "  }" );
          pageController.Write( "  else" );
          pageController.Write( "  {" );
          pageController.Write( "      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');" );
          pageController.Write( "  }" );
          pageController.Write( "}" );

          pageController.Write( "function openCoordWin(){" );
          pageController.Write( "  alert( " );
          // The labels pass through FormatUnicodeStringToHexa before being placed inside
          // JavaScript string literals. The alert here takes a message, a title and a callback.
          pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ErrorNoCoordForUserCoordinator" ) ) + "\" , " );
          pageController.Write( "      \"" + StringsHelper.FormatUnicodeStringToHexa( pageController.GetLabel( "ProcessWorkflowDesignTitleDialogError" ) ) + "\" , " );
          pageController.Write( "      function() { " );
          // The callback posts with QUERY PARTICIPANT_COORDINATOR_LIST and leaves SAVE_REQUEST
          // empty, so this page's save branch does not run on that request.
          pageController.Write( "          document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_COORDINATOR_LIST';" );
          pageController.Write( "          selectAllListItem('USER_ITEM');" );
          pageController.Write( "          document.getElementById('FORM_ITEMS').submit();" );
          pageController.Write( "      }" );
          pageController.Write( "  );" );
          pageController.Write( "}" );

          //Start the focus of the page
          pageController.Write( "function init() {" );
          // The filter box gets focus only when the available list was not loaded, leaving search
          // as the way to find users.
          if (!authorizedToAdd)
          {
            pageController.Write( "document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();" );
          }

          pageController.Write( "}" );

          pageController.Write( "</script>" );

          pageController.Write( "</head>" );

          // On load, the Save button's enabled state is computed from the pre-filled selected
          // list.
          pageController.Write( "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">" );

          //form variable
          pageController.Write( "<form style=\"margin:0px\" id=\"FORM_VARIABLE\" name=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath + "\">", false );
          pageController.RegisterHiddenField( "ID_PARTICIPANT_TYPE", pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) );
          pageController.RegisterHiddenField( "NUMBER_ASSOC_PARTICIPANT_TYPE", pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) );
          // NUMBER_ASSOCIATION counts the participant's existing USERS associations, which lets
          // ROLE and COORDINATOR save with an empty selection.
          pageController.RegisterHiddenField( "NUMBER_ASSOCIATION", objParticipants.CountAssociationFromParticipant( idParticipant, "USERS" ) );

          pageController.Write( "</form>" );

          //main form
          pageController.Write( "<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('USER_ITEM');\">", false );

          pageController.RegisterHiddenField( "QUERY", pageController.GetHttpParameter( "QUERY", string.Empty ) );
          // The raw identifier is re-posted, so add mode posts -1 again.
          pageController.RegisterHiddenField( "ID_PARTICIPANT", pageController.GetInt32HttpParameter( "ID_PARTICIPANT", -1 ) );
          // COORD_ITEM, NAME and DESCRIPTION come from the caller and travel unchanged to the save
          // request, where they fill the participant row and the coordinator rows.
          pageController.RegisterHiddenField( "COORD_ITEM", pageController.GetHttpParameter( "COORD_ITEM", string.Empty ) );
          pageController.RegisterHiddenField( "NAME", pageController.GetHttpParameter( "NAME", string.Empty ) );
          pageController.RegisterHiddenField( "DESCRIPTION", pageController.GetHttpParameter( "DESCRIPTION", string.Empty ) );

          pageController.RegisterHiddenField( "ID_PARTICIPANT_TYPE", pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) );
          pageController.RegisterHiddenField( "FILTERED", "Y" );
          // SAVE_REQUEST stays empty until verifOpener sets it.
          pageController.RegisterHiddenField( "SAVE_REQUEST", string.Empty );

          pageController.Write( "<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">" );
          pageController.Write( "<div class=\"DivContentBody DynamicHeight\">" );
          // userSearch upper-cases the filter, posts a SEARCH_USERS_LIST query for active users
          // and replaces the available options with the USERS array of the JSON reply. Name order
          // follows FullNamePattern: with a pattern "{1} {0}", "{0}" is found after "{1}", so the
          // option reads "LASTNAME FIRSTNAME (USERNAME)". Returning false keeps the form from
          // posting.
          pageController.Write(@"<script>
function userSearch() {
  var filterValue = $('#FILTER_VALUE').val().toUpperCase();
  $('.SearchAjaxIndicator').show();
  $.ajax({
      method: 'POST',
      url: '" + pageController.ScriptPath + @"',
      data: {
          ID_DIRECTORY: 0,
          QUERY: 'SEARCH_USERS_LIST',
          FILTER_VALUE: filterValue,
          ACTIVE: 'Y'
      }
  }).done(function(msg) {
      $('#SelectAvailable').html('');
      $('.SearchAjaxIndicator').hide();
      var jsondata = JSON.parse(msg);
      $.each(jsondata.USERS, function (i, item) {
          var displayText = '';
          var fullNamePattern = """ + pageController.GetLabel( "FullNamePattern" ) + @""";
          if(fullNamePattern.indexOf(""{0}"") > fullNamePattern.indexOf(""{1}"") ) {
              if(item.LASTNAME != null) {
                  displayText = item.LASTNAME + ' ';
              }
              if(item.FIRSTNAME != null) {
                  displayText += item.FIRSTNAME + ' ';
              }
          }
          else {
              if(item.FIRSTNAME != null) {
                  displayText = item.FIRSTNAME + ' ';
              }
              if(item.LASTNAME != null) {
                  displayText += item.LASTNAME + ' ';
              }
          }
          displayText += '(' + item.USERNAME + ')';
          $('#SelectAvailable').append($('<option>', { 
              value: item.ID_USER,
              text : displayText
          }));
       });
  });
  return false;
}
</script>" );
          pageController.Write( "<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">" );
          pageController.Write( "<tr class=\"Row\">" );
          pageController.Write( "<td class=\"Cell\">", false );
          // The echoed filter value is HTML-encoded before being placed in the value attribute.
          pageController.Write( "<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode( filterValue ) + "\"></input>", false );
          pageController.Write( "</td>" );
          pageController.Write( "<td class=\"Cell\">", false );
          // Both the click and the Enter key run the AJAX search and return false, so the submit
          // button never posts the form.
          pageController.Write( "<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel( "ParticipantFormHeaderFilterOkButton" ) + "\" onkeypress=\"if(event.keyCode == 13){ return userSearch(); }\" onclick=\"return userSearch();\">", false );
          pageController.Write( "</td>" );
          pageController.Write( "<td class=\"Cell\">", false );
          pageController.Write( "<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false );
          pageController.Write( "</td>" );
          pageController.Write( "</tr>" );
          pageController.Write( "</table>" );

          pageController.Write( "<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\" >" );
          pageController.Write( "<table  cellpadding=\"0\" cellspacing=\"0\">" );
          pageController.Write( "<tr class=\"Row Title\">" );
          pageController.Write( "<td class=\"CellLabel CellLabelSelectMultiple\">", false );
          pageController.Write( "<span class=\"Label\">", false );
          pageController.Write( pageController.GetLabel( "UserSelectMainPanelBodyFormAvailable" ), false );
          pageController.Write( "</span>", false );
          pageController.Write( "</td>" );
          pageController.Write( "<td class=\"CellLabel\">&nbsp;</td>" );
          pageController.Write( "<td class=\"CellLabel CellLabelSelectMultiple\">" );
          pageController.Write( "<span class=\"Label\">", false );
          pageController.Write( pageController.GetLabel( "UserSelectMainPanelBodyFormSelected" ), false );
          pageController.Write( "</span>", false );
          pageController.Write( "</td>" );
          pageController.Write( "</tr>" );
          pageController.Write( "<tr class=\"Row\">" );
          pageController.Write( "<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">", false );
          // LIST_ITEM is the available list; double-clicking a user adds it to the selection like
          // the >> button.
          pageController.Write( "<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addParticipantItem();\">" );

          // When the available list was not loaded the select is written empty and is filled only
          // by the AJAX search.
          if (usersSearch != null)
          {
            var enumerator = usersSearch.Tables["USERS"].DefaultView.GetEnumerator();
            while (enumerator.MoveNext())
            {
              var row =  (DataRowView) enumerator.Current;
              userId = DataAccess.GetInt32FieldValue( row, "ID_USER", 0 );
              firstName = DataAccess.GetStringFieldValue( row, "FIRSTNAME" );
              lastName = DataAccess.GetStringFieldValue( row, "LASTNAME" );
              username = DataAccess.GetStringFieldValue( row, "USERNAME" );
              // FullNamePattern is formatted with first name then last name, and both the result
              // and the user name are HTML-encoded in the option text.
              fullName = pageController.GetLabel( "FullNamePattern", (object) new string[] { firstName, lastName } );

              pageController.Write( "<option value=\"" + userId.ToString() + "\">" + pageController.Server.HtmlEncode( fullName ) + " (" + pageController.Server.HtmlEncode( username ) + ")</option>", false );
            }
          }
          pageController.Write( "</select>", false );
          pageController.Write( "</td>" );
          pageController.Write( "<td class=\"CellButtonTransfer\">", false );
          pageController.Write( "<div class=\"SwitchButtonsWrapperV\">", false );
          pageController.Write( "<input class=\"SwitchButton\" name=\"RIGHT\" type=\"button\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\" />", false );
          pageController.Write( "&nbsp;<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\" />", false );
          pageController.Write( "</div>" );
          pageController.Write( "</td>" );
          pageController.Write( "<td class=\"CellLabel CellSelectMultiple  WithTwoSelectBox DynamicHeight\">", false );
          // USER_ITEM is the selected list; its option values are the user identifiers that the
          // save branch splits on commas.
          pageController.Write( "<select class=\"SelectSelected DynamicHeight\" size=\"12\" multiple=\"multiple\" name=\"USER_ITEM\" ondblclick=\"removeParticipantItem();\">", false );

          // The selected list is filled from the USERS table of the second query, whichever filter
          // built it.
          userConnected = users.Tables["USERS"].DefaultView.GetEnumerator();
          while (userConnected.MoveNext())
          {
            var row =  (DataRowView) userConnected.Current;
            userId = DataAccess.GetInt32FieldValue( row, "ID_USER", 0 );
            firstName = DataAccess.GetStringFieldValue( row, "FIRSTNAME" );
            lastName = DataAccess.GetStringFieldValue( row, "LASTNAME" );
            username = DataAccess.GetStringFieldValue( row, "USERNAME" );
            fullName = pageController.GetLabel( "FullNamePattern", (object) new string[] { firstName, lastName } );

            pageController.Write( "<option value=\"" + userId.ToString() + "\">" + pageController.Server.HtmlEncode( fullName ) + " (" + pageController.Server.HtmlEncode( username ) + ")</option>", false );
          }

          pageController.Write( "</select>", false );
          pageController.Write( "</td>" );
          pageController.Write( "</tr>" );
          pageController.Write( "</table>" );
          pageController.Write( "</div>" );

          pageController.Write( "</div>" ); //DivContentBody
          pageController.Write( "</div>" ); //DivContentBodyWrapper
          pageController.Write( "<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">" );
          pageController.Write( "<tr class=\"Row\">" );
          pageController.Write( "<td class=\"Cell\">", false );
          // Close only closes the parent dialog, so nothing chosen is saved.
          pageController.Write( "<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel( "UserSelectFooterButtonClose" ) + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>", false );
          // Save runs openCoordWin when the type is COORDINATOR, no COORD_ITEM was posted, and the
          // participant is new or has no stored coordinators; otherwise it runs verifOpener. For
          // example, an existing coordinator participant with two stored coordinators goes
          // straight to verifOpener.
          pageController.Write( "<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel( "UserSelectFooterButtonSave" ) + "\" onclick=\"" +
              (pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) == "COORDINATOR" && pageController.GetHttpParameter( "COORD_ITEM", string.Empty ) == string.Empty && (addForm || objParticipants.CountCoordinatorsFromParticipant( idParticipant ) == 0)
              ? "openCoordWin();" : "verifOpener();") + "\"></input>", false );
          pageController.Write( "</td>" );
          pageController.Write( "</tr>" );
          pageController.Write( "</table>" );

          pageController.Write( "</form>" );

          // The dialog page ends here; the save branch above writes its own shorter response
          // instead.
          pageController.Write( "</body>" );
          pageController.Write( "</html>" );

        }

      }
    }
    #endregion
  }

}
