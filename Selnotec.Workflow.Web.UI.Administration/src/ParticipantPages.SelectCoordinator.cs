/*
 * Serves an administrator-only dialog that picks the coordinator users of a workflow participant,
 * and also saves that choice. A non-empty SAVE_REQUEST selects the save branch. That branch
 * rebuilds every WFPARTICIPANT_MAPTO row from the posted COORD_ITEM, USER_ITEM, GROUP_ITEM and
 * DIR_ITEM lists, with one running NUM_MAPTO counter. It then stores the participant, with or
 * without an administrator licence check, and emits script that refreshes and closes the parent
 * dialog. Otherwise the method renders two list boxes: available active users on the left and
 * coordinators on the right. Hidden fields carry the values posted by the previous dialog, so that
 * the later save post holds the whole participant and not just the coordinators.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.UI.Administration 
{
    public partial class ParticipantPages 
    {
        /// <summary>
        /// Every branch writes its output through pageController and returns right after any error
        /// message. A request therefore produces either an error page or one of the two normal
        /// outputs (the closing script or the dialog), never a mix.
        /// </summary>
        public static void SelectCoordinator( PageController pageController )
        {
            // Set only when no ID_PARTICIPANT was posted. It decides whether a new WFPARTICIPANT
            // row is added on save and whether the Save button calls openUserWin or verifOpener.
            bool bNewParticipant = false;
            // Running NUM_MAPTO value, seeded from GetMaptoNumber and increased once per mapto row
            // inserted, across all four insert loops.
            int nMaxRanking = 0;
            // Both datasets start as null so that the display branch's catch block disposes only
            // the ones that were actually loaded.
            DataSet dtsUsers = null;
            DataSet dtsCoordinators = null;
            // Direct cast: if CurrentUserIdentity is not a UserIdentity, this throws
            // InvalidCastException before the administrator check runs.
            UserIdentity userId = (UserIdentity)pageController.CurrentUserIdentity;
                                    
            // -1 is the sentinel for "no participant posted", meaning a new participant is being
            // created.
            int nIdParticipant = pageController.GetInt32HttpParameter( "ID_PARTICIPANT", -1 );
            String sIdParticipantType = pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", String.Empty );
            // Any non-empty value selects the save branch. The rendered hidden SAVE_REQUEST field
            // starts empty, and only verifOpener sets it to 'Y'.
            bool bRequest = pageController.GetHttpParameter( "SAVE_REQUEST", string.Empty ) != string.Empty;
            // Comma-separated user ids from the right-hand list. In display mode, a non-empty
            // value means the coordinators are rebuilt from this posted selection instead of from
            // the database.
            string sCoord = pageController.GetHttpParameter( "COORD_ITEM", string.Empty );
            // Echoed back into the search box below, HTML-encoded, so the filter text survives a
            // re-post.
            string sFilterValue = pageController.GetHttpParameter("FILTER_VALUE",string.Empty, true);

            // if the user is not admin, he can not reach this screen
            if (!userId.IsAdministrator)
            {
                // Returns before either manager is built, so a non-administrator request opens no
                // database access.
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                return;
            }

            // Both managers share the page's provider and connection string. participantsManager
            // handles participants, mapto rows and user lookups, while directoryManager serves
            // only the active-user search.
            ParticipantsManager participantsManager = new ParticipantsManager( pageController.DatabaseProviderName, pageController.DatabaseConnectionString );
            DirectoriesManager directoryManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            if ( nIdParticipant == -1 ) 
            {
                // A fresh identifier is taken on every request without ID_PARTICIPANT, in display
                // mode too. The hidden field written later re-posts the raw parameter (still -1),
                // so the identifier actually stored is the one taken during the save request.
                nIdParticipant  = participantsManager.GetNewParticipantIdentifier();
                bNewParticipant = true;
            }

            int nbUsers;
            try
            {
                // A failure while counting users ends the request with the generic execution
                // error.
                nbUsers = participantsManager.CountUsers();
            }
            catch (Exception exc)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), exc);
                return;
            }

            // Decides whether the full user list is rendered. With AdministrationMaxMapToUsers at
            // 500, a count of 499 lists every active user. A count of 500 leaves the left list
            // empty, to be filled only by the AJAX search, and init() focuses the filter box.
            bool IsMapToListEnabled = nbUsers < pageController.AdministrationMaxMapToUsers;

            if ( bRequest ) 
            {
                // An empty or missing NAME stays empty. Otherwise the name goes through
                // Helper.EncodeName with the AdministrationRestrictNamesToAnsi flag, and this
                // encoded form is used both for the uniqueness checks and for the stored NAME
                // column.
                string sParticipantName = string.IsNullOrEmpty(pageController.GetHttpParameter( "NAME" )) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null,pageController.AdministrationRestrictNamesToAnsi);

                DataRow drParticipant;
                DataSet dsParticipants;

                // New participant: the encoded name must not match any existing participant, or
                // the request stops with the not-unique message.
                if ( bNewParticipant ) 
                {
                    bool bExists;
                    try
                    {
                        // An exception during this lookup is reported with the "value still used"
                        // labels, not the not-unique ones.
                        bExists = participantsManager.ParticipantExists(sParticipantName);
                    }
                    catch (Exception exc)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), exc);
                        return;
                    }

                    if (bExists)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), 
                                                         pageController.GetLabel("ErrorDescriptionNotUniqueRecord",
                                                                                 pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                        return;
                    }

                    // GetEmptyParticipant supplies a dataset whose WFPARTICIPANT and
                    // WFPARTICIPANT_MAPTO tables are used below. The new row is created here but
                    // only added to its table after its fields are filled.
                    dsParticipants  = participantsManager.GetEmptyParticipant(true);
                    drParticipant   = dsParticipants.Tables["WFPARTICIPANT"].NewRow();
                }
                else 
                {
                    bool bExists;
                    try
                    {
                        // Edit path: the lookup also receives the participant id, and processing
                        // continues only when it returns true. A false result stops the request
                        // with the not-unique message, and so does an exception.
                        bExists = participantsManager.ParticipantExists(sParticipantName,nIdParticipant);
                    }
                    catch (Exception exc)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), exc);
                        return;
                    }

                    if (!bExists)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                        return;
                    }

                    // load the participant rows from database
                    if (pageController.GetHttpParameter("USER_ITEM", string.Empty) != string.Empty)
                    {
                        // user mapto
                        dsParticipants = participantsManager.GetParticipant(nIdParticipant, new string[] { "*" }, true, "COORD_USERS");
                    }
                    else
                    {
                        // Reached only when USER_ITEM is empty, so the precedence is users, then
                        // group, then directory, then plain COORDINATORS. Only the last argument
                        // to GetParticipant changes between these four calls.
                        if (pageController.GetHttpParameter("GROUP_ITEM", string.Empty) != string.Empty)
                        {
                            // group mapto
                            dsParticipants = participantsManager.GetParticipant(nIdParticipant, new string[] { "*" }, true, "COORD_GROUP");
                        }
                        else
                        {
                            if (pageController.GetHttpParameter("DIR_ITEM", string.Empty) != string.Empty)
                            {
                                // directory mapto
                                dsParticipants = participantsManager.GetParticipant(nIdParticipant, new string[] { "*" }, true, "COORD_DIR");
                            }
                            else
                            {
                                // no mapto
                                dsParticipants = participantsManager.GetParticipant(nIdParticipant, new string[] { "*" }, true, "COORDINATORS");
                            }
                        }
                    }                    
                    // Takes the first WFPARTICIPANT row of the loaded dataset. An empty table
                    // throws here, before the try block below, so this case does not go through
                    // this method's unexpected-error page.
                    drParticipant = dsParticipants.Tables["WFPARTICIPANT"].Rows[0];
                }
                
                try 
                {
                    // The same assignments serve both new and edited rows. GLOBAL_SCOPE is always
                    // "Y", while DESCRIPTION and ID_PARTICIPANT_TYPE are taken from the request as
                    // posted.
                    drParticipant["ID_PARTICIPANT"]         = nIdParticipant;
                    drParticipant["NAME"]                   = sParticipantName;
                    drParticipant["DESCRIPTION"]            = pageController.GetHttpParameter( "DESCRIPTION" );
                    drParticipant["GLOBAL_SCOPE"]           = "Y";
                    drParticipant["ID_PARTICIPANT_TYPE"]    = pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE" );

                    if ( bNewParticipant ) 
                    {
                        // Only a new row is added. An edited row already belongs to the table, and
                        // DataRowCollection.Add would throw ArgumentException for it.
                        dsParticipants.Tables["WFPARTICIPANT"].Rows.Add(drParticipant);
                    }

                    // split the selected coordinators
                    IEnumerator ieMapto = pageController.GetHttpParameter( "COORD_ITEM", string.Empty ).Split(Convert.ToChar(",")).GetEnumerator();

                    // delete all the maptos for the participant
                    foreach(DataRow drMapto in dsParticipants.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        // Rows loaded from the database are only marked Deleted, so they stay in
                        // the collection while the foreach runs. The replacement rows added below
                        // then define the complete set of mappings.
                        drMapto.Delete();
                    }
                    // Numbering continues across the coordinator, user, group and directory loops.
                    // With a seed of 3, two coordinators and one group, the coordinators get
                    // NUM_MAPTO 3 and 4 (COORDINATOR Y) and the group gets 5.
                    nMaxRanking = participantsManager.GetMaptoNumber(nIdParticipant);

                    // insert the coordinators in the maptos
                    while (ieMapto.MoveNext())
                    {
                        // Tokens that ConvertHelper.IsInt32 rejects are skipped without advancing
                        // the counter. An id that appears in both COORD_ITEM and USER_ITEM gets
                        // two rows, one with COORDINATOR Y and one with N.
                        if (ConvertHelper.IsInt32(ieMapto.Current))
                        {
                            DataRow drMapto = dsParticipants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                            drMapto["ID_PARTICIPANT"] = nIdParticipant;
                            drMapto["NUM_MAPTO"] = nMaxRanking;
                            drMapto["MAPTO"] = "USERS";
                            drMapto["ID_USER"] = Convert.ToInt32(ieMapto.Current);
                            // COORDINATOR "Y" marks these rows apart from the ordinary user rows
                            // added next with "N". The display branch reloads coordinators by
                            // filtering on this flag.
                            drMapto["COORDINATOR"] = "Y";
                            dsParticipants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drMapto);
                            nMaxRanking++;
                        }
                    }
                    // insert the users in the maptos
                    if (pageController.GetHttpParameter("USER_ITEM", string.Empty) != string.Empty)
                    {
                        // USER_ITEM is split on commas exactly like COORD_ITEM. Each accepted id
                        // becomes a USERS mapto row with COORDINATOR "N".
                        ieMapto = pageController.GetHttpParameter("USER_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();

                        while (ieMapto.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(ieMapto.Current))
                            {
                                DataRow drMapto = dsParticipants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                drMapto["ID_PARTICIPANT"] = nIdParticipant;
                                drMapto["NUM_MAPTO"] = nMaxRanking;
                                drMapto["MAPTO"] = "USERS";
                                drMapto["ID_USER"] = Convert.ToInt32(ieMapto.Current);
                                drMapto["COORDINATOR"] = "N";
                                dsParticipants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drMapto);
                                nMaxRanking++;
                            }
                        }
                    }
                    // insert the groups in the maptos
                    if (pageController.GetHttpParameter("GROUP_ITEM", string.Empty) != string.Empty)
                    {
                        // Group ids fill ID_GROUP with MAPTO "GROUPS". The other id columns of
                        // these rows are left unset.
                        ieMapto = pageController.GetHttpParameter("GROUP_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();

                        while (ieMapto.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(ieMapto.Current))
                            {
                                DataRow drMapto = dsParticipants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                drMapto["ID_PARTICIPANT"] = nIdParticipant;
                                drMapto["NUM_MAPTO"] = nMaxRanking;
                                drMapto["MAPTO"] = "GROUPS";
                                drMapto["ID_GROUP"] = Convert.ToInt32(ieMapto.Current);
                                drMapto["COORDINATOR"] = "N";
                                dsParticipants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drMapto);
                                nMaxRanking++;
                            }
                        }
                    }
                    // insert the directory in the maptos
                    if (pageController.GetHttpParameter("DIR_ITEM", string.Empty) != string.Empty)
                    {
                        // Directory ids fill ID_DIRECTORY with MAPTO "DIRECTORY" and continue the
                        // same NUM_MAPTO sequence.
                        ieMapto = pageController.GetHttpParameter("DIR_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();

                        while (ieMapto.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(ieMapto.Current))
                            {
                                DataRow drMapto = dsParticipants.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                drMapto["ID_PARTICIPANT"] = nIdParticipant;
                                drMapto["NUM_MAPTO"] = nMaxRanking;
                                drMapto["MAPTO"] = "DIRECTORY";
                                drMapto["ID_DIRECTORY"] = Convert.ToInt32(ieMapto.Current);
                                drMapto["COORDINATOR"] = "N";
                                dsParticipants.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drMapto);
                                nMaxRanking++;
                            }
                        }
                    }
                    // A negative NbAdministrators skips the licence check and saves directly. Zero
                    // or more goes through UpdateParticipantWithAdminLicenseCheck, and a false
                    // result there shows the LicenseUsr003 message and stops before any closing
                    // script is written.
                    if (pageController.LicenseProperties.NbAdministrators >= 0)
                    {
                        if (!participantsManager.UpdateParticipantWithAdminLicenseCheck(dsParticipants, true, pageController.LicenseProperties.NbAdministrators))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseUsr003"));
                            return;
                        }
                    }
                    else { participantsManager.UpdateParticipant(dsParticipants); }

                    // On success, the response is only a header plus script: it re-titles the
                    // parent dialog, asks the parent form to refresh with the participant id, and
                    // closes the dialog.
                    pageController.BuildHtmlHeader(pageController.GetLabel("CoordinatorSelectPageTitle"), false );
                    pageController.Write("<script>");
                    pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("CoordinatorSelectPageTitle") + "\");");
                    // nIdParticipant holds the newly allocated id for a new participant, so the
                    // parent refreshes with the id just stored.
                    pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh("+nIdParticipant.ToString()+");" );
                    pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');" );
                    pageController.Write("</script>");
                    pageController.Write("</head>");
                    pageController.Write("</body>");

                    // The dataset is disposed on both the success path and the exception path.
                    dsParticipants.Dispose();
                }
                catch ( Exception exc ) 
                {
                    // Any failure while filling rows or saving, including exceptions from the
                    // manager calls, ends here with the generic unexpected-error page.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc );
                    dsParticipants.Dispose();
                }
            }
            else 
            {
                // One sort order serves both lists: last name, then first name, then username, all
                // ascending.
                KeyedList klSort = new KeyedList {
                                                     {"LASTNAME", "ASC"}, 
                                                     {"FIRSTNAME", "ASC"}, 
                                                     {"USERNAME", "ASC"}
                                                 };

                try 
                {
                    // when the number of users is lower than the administration user max mapto,
                    // load the users to mapto (selectable participants)
                    if (IsMapToListEnabled)
                    {
                        FilterCriteriaCollection classParametersUsers;
                        classParametersUsers = new FilterCriteriaCollection();
                        // Only active users are offered as candidates.
                        classParametersUsers.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equals));
                        dtsUsers = directoryManager.GetUsersSearch(classParametersUsers, klSort);
                    }

                    // load the coordinators
                    FilterCriteriaCollection classParametersCoordinators;
                    classParametersCoordinators = new FilterCriteriaCollection();
                    if (sCoord != String.Empty)
                    {
                        // Used when the page is re-posted with a selection, as openUserWin's
                        // callback does. The raw comma-separated COORD_ITEM string is passed with
                        // the Contains comparison against ID_USER.
                        classParametersCoordinators.Add(new FilterCriteria("ID_USER", sCoord, ComparisonOperators.Contains));
                        dtsCoordinators = participantsManager.GetUsers(new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME" }, 
                                                                       klSort,
                                                                       classParametersCoordinators);
                    }
                    else
                    {
                        // Without a posted selection, coordinators come from the database: rows
                        // for this participant that carry the COORDINATOR "Y" flag written by the
                        // save branch.
                        classParametersCoordinators.Add(new FilterCriteria("ID_PARTICIPANT", nIdParticipant, ComparisonOperators.Equals));
                        classParametersCoordinators.Add(new FilterCriteria("COORDINATOR", "Y", ComparisonOperators.Equals));
                        dtsCoordinators = participantsManager.GetUsers(new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME", "ID_PARTICIPANT" }, 
                                                                       klSort,
                                                                       classParametersCoordinators);
                    }
                }
                catch (Exception exc)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exc);
                    // Only datasets already loaded are disposed before the error page returns.
                    if (dtsUsers != null) { dtsUsers.Dispose(); }
                    if (dtsCoordinators != null) { dtsCoordinators.Dispose(); }
                    return;
                }

                // HTML
                pageController.BuildHtmlHeader(pageController.GetLabel("CoordinatorSelectPageTitle"), false, false, false, "HTML 5", true, true, true);
                // Both scripts carry the application version as a query string. The list helpers
                // called below (addItemToList, removeItemFromList, selectAllListItem,
                // getSelectedListItems) are expected to come from these files.
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v="+ pageController.Version+"\" type=\"text/javascript\"></script>");
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script>");
                // The dialog title is re-applied on every render of the page.
                pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("CoordinatorSelectPageTitle") + "\");");
                // Moves the chosen LIST_ITEM options into COORD_ITEM, then recomputes whether Save
                // is enabled.
                pageController.Write("function addParticipantItem(){");
                pageController.Write("addItemToList('LIST_ITEM', 'COORD_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");
                // Removes the chosen options from COORD_ITEM and recomputes the Save button state
                // the same way.
                pageController.Write("function removeParticipantItem(){");
                pageController.Write("removeItemFromList('COORD_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");
                // For type COORDINATOR, Save is enabled only while at least one coordinator is
                // listed. For any other type the function returns undefined, so !IsRecordable() is
                // true and Save stays disabled.
                pageController.Write("function IsRecordable() {");
                pageController.Write("    if (document.getElementById('FORM_ITEMS').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )");
                pageController.Write("    {");
                pageController.Write("          if (document.getElementById('FORM_ITEMS').COORD_ITEM.options.length > 0)");
                pageController.Write("          {");
                pageController.Write("              return true;");
                pageController.Write("          }");
                pageController.Write("          else");
                pageController.Write("          {");
                pageController.Write("              return false;");
                pageController.Write("          }");
                pageController.Write("     }");
                pageController.Write("}");
                // Asks the parent form to validate its participant data first. On success, it
                // marks the post as a save of PARTICIPANT_COORDINATOR_LIST and selects every
                // right-hand option so that all of them are posted. On failure, it simply closes
                // the dialog.
                pageController.Write("function verifOpener() {");
                pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_COORDINATOR_LIST';");
                pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
                pageController.Write("      selectAllListItem('COORD_ITEM');");
                pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("  }");
                pageController.Write("  else");
                pageController.Write("  {");
                pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                pageController.Write("  }");
                pageController.Write("}");
                // Used for a new participant that has no user, group or directory mapping yet. The
                // message and title labels pass through StringsHelper.FormatUnicodeStringToHexa
                // before being placed in string literals. The callback switches QUERY to
                // PARTICIPANT_USER_LIST and submits without setting SAVE_REQUEST, so nothing is
                // saved by this post.
                pageController.Write("function openUserWin(){");
                pageController.Write("  alert( ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoUserSelected")) + "\" , ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
                pageController.Write("      function() { ");
                pageController.Write("      document.getElementById('FORM_ITEMS').QUERY.value = 'PARTICIPANT_USER_LIST';");

                pageController.Write("          selectAllListItem('COORD_ITEM');");
                pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("      }");
                pageController.Write("  );");
                pageController.Write("}");
                pageController.Write("function init() {");
                if (!IsMapToListEnabled) // when there are too many users to list, focus the search filter
                {
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                }               
                pageController.Write("}");
                pageController.Write("</script>");
                pageController.Write("</head>");
                // The onload handler runs init() first, then sets the initial Save state from
                // IsRecordable.
                pageController.Write( "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">");
                // On submit, the form calls getSelectedListItems on COORD_ITEM and lets that
                // function's return value decide whether the form is posted.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('COORD_ITEM');\">", false);
                // These hidden fields re-post what the previous dialog sent, so that the later
                // save request can fill NAME, DESCRIPTION, the participant type and the user,
                // group and directory mappings.
                pageController.RegisterHiddenField( "QUERY", pageController.GetHttpParameter( "QUERY", string.Empty ));
                // Re-reads the raw parameter with -1 as default, not nIdParticipant. A new
                // participant therefore keeps posting -1 until the save request allocates its
                // identifier.
                pageController.RegisterHiddenField( "ID_PARTICIPANT", pageController.GetInt32HttpParameter( "ID_PARTICIPANT", -1 ));
                pageController.RegisterHiddenField( "USER_ITEM", pageController.GetHttpParameter( "USER_ITEM", string.Empty) );
                pageController.RegisterHiddenField( "GROUP_ITEM",pageController.GetHttpParameter("GROUP_ITEM", string.Empty ) );
                pageController.RegisterHiddenField( "DIR_ITEM",pageController.GetHttpParameter("DIR_ITEM", string.Empty ) );
                pageController.RegisterHiddenField( "NAME", pageController.GetHttpParameter( "NAME", string.Empty )  );
                pageController.RegisterHiddenField( "DESCRIPTION", pageController.GetHttpParameter( "DESCRIPTION", string.Empty ) );
                pageController.RegisterHiddenField( "ID_PARTICIPANT_TYPE", pageController.GetHttpParameter( "ID_PARTICIPANT_TYPE", string.Empty ) );
                pageController.RegisterHiddenField( "FILTERED", "Y");
                // Written empty so that only verifOpener turns a post into a save.
                pageController.RegisterHiddenField( "SAVE_REQUEST", string.Empty);

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

                // script for search
                pageController.Write("<script>");
                // Upper-cases the filter text and posts it to this same script as a
                // SEARCH_USERS_LIST query for active users with ID_DIRECTORY 0. The available list
                // is cleared and refilled from the USERS array in the JSON reply. It returns false
                // so that the calling submit button does not post the form.
                pageController.Write("function userSearch() {");
                pageController.Write("  var filterValue = $('#FILTER_VALUE').val().toUpperCase();");
                pageController.Write("  $('.SearchAjaxIndicator').show();");
                pageController.Write("  $.ajax({");
                pageController.Write("      method: 'POST',");
                pageController.Write("      url: '" + pageController.ScriptPath + "',");
                pageController.Write("      data: {");
                pageController.Write("          ID_DIRECTORY: 0,");
                pageController.Write("          QUERY: 'SEARCH_USERS_LIST',");
                pageController.Write("          FILTER_VALUE: filterValue,");
                pageController.Write("          ACTIVE: 'Y'");
                pageController.Write("      }");
                pageController.Write("  }).done(function(msg) {");
                pageController.Write("      $('#SelectAvailable').html('');");
                pageController.Write("      $('.SearchAjaxIndicator').hide();");
                pageController.Write("      var jsondata = JSON.parse(msg);");
                pageController.Write("      $.each(jsondata.USERS, function (i, item) {");
                pageController.Write("          var displayText = '';");
                pageController.Write("          var fullNamePattern = \"" + pageController.GetLabel("FullNamePattern") + "\";");
                // Picks the name order from the FullNamePattern label, in which {0} is the first
                // name and {1} the last name, as the server-side rendering passes them. With the
                // pattern "{1} {0}", {0} is found at index 4 and {1} at index 0, so the text
                // becomes "LAST FIRST (username)".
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
                // The username is always appended in parentheses, matching the format of the
                // options rendered on the server.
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

                // search block
                pageController.Write("<table class=\"ContentFilter\" cellpadding=\"0\" cellspacing=\"0\">");

                // Filter Value
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // The filter value is HTML-encoded because it comes straight from the request.
                pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(sFilterValue) + "\"></input>", false);
                // This is a submit button, but both handlers return userSearch(), which returns
                // false, so a click runs the AJAX search instead of posting the form.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ParticipantFormHeaderFilterOkButton") + "\" onkeypress=\"if(event.keyCode == 13){ return userSearch(); }\" onclick=\"return userSearch();\"/>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");

                pageController.Write("</table>");

                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\" >");

                pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row Title\">");
                pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("CoordinatorSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelSelectMultiple\">");
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("CoordinatorSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellSelectMultiple WithTwoSelectBox DynamicHeight\">", false);
                // The list is named LIST_ITEM. Its options move right through addParticipantItem,
                // triggered by a double-click or the >> button.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\" ondblclick=\"addParticipantItem();\">", false);
                // users available for coordinator
                if (dtsUsers != null)
                {
                    // Left empty when the user count reaches the limit; userSearch then fills it
                    // on demand. Rows follow the order of the table's DefaultView, and a null
                    // ID_USER is written as 0.
                    foreach (DataRowView drvUser in dtsUsers.Tables["USERS"].DefaultView)
                    {
                        int sItem = DataAccess.GetInt32FieldValue(drvUser, "ID_USER", 0);
                        string sFirstName = DataAccess.GetStringFieldValue(drvUser, "FIRSTNAME");
                        string sLastName = DataAccess.GetStringFieldValue(drvUser, "LASTNAME");
                        string sUsername = DataAccess.GetStringFieldValue(drvUser, "USERNAME");

                        // The option text is formatted from FullNamePattern with the first and
                        // last name, plus the username. Both parts are HTML-encoded, while the
                        // numeric id is written as is.
                        pageController.Write("<option value=\"" + sItem.ToString() + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { sFirstName, sLastName })) + " (" + pageController.Server.HtmlEncode(sUsername) + ")</option>", false);
                    }
                }
                pageController.Write("</select>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellButtonTransfer\">", false);
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">", false);
                pageController.Write("<input class=\"SwitchButton\" name=\"RIGHT\" type=\"button\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\" />", false);
                pageController.Write("&nbsp;<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\" />", false);
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel CellSelectMultiple  WithTwoSelectBox DynamicHeight\">");
                pageController.Write("<select class=\"SelectSelected DynamicHeight\" size=\"12\" multiple=\"multiple\" name=\"COORD_ITEM\" ondblclick=\"removeParticipantItem();\">");
                // dtsCoordinators is always assigned by one of the two branches in the try block,
                // so it is not null here.
                foreach (DataRowView drvCoordinator in dtsCoordinators.Tables["USERS"].DefaultView)
                {
                    int sItem = DataAccess.GetInt32FieldValue(drvCoordinator, "ID_USER", 0);
                    string sFirstName = DataAccess.GetStringFieldValue(drvCoordinator, "FIRSTNAME");
                    string sLastName = DataAccess.GetStringFieldValue(drvCoordinator, "LASTNAME");
                    string sUsername = DataAccess.GetStringFieldValue(drvCoordinator, "USERNAME");

                    // Coordinator options use the same text format as the available list, so an
                    // option keeps a consistent label when it moves between the two lists.
                    pageController.Write("<option value=\"" + sItem.ToString() + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { sFirstName, sLastName })) + " (" + pageController.Server.HtmlEncode(sUsername) + ")</option>", false);
                }

                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("</div>");

                // write the page footer
                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                // Closes the parent dialog without posting anything, so unsaved moves are
                // discarded.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("CoordinatorSelectFooterButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>");
                // The whole && chain forms the condition of the ?: operator. openUserWin is chosen
                // only for a new participant when none of USER_ITEM, GROUP_ITEM or DIR_ITEM was
                // posted; every other case saves through verifOpener.
                pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("CoordinatorSelectFooterButtonSave") + "\" onclick=\"" + ((pageController.GetHttpParameter("USER_ITEM", string.Empty) == string.Empty)
                                                                                                                                                                  && (pageController.GetHttpParameter("GROUP_ITEM", String.Empty) == string.Empty)
                                                                                                                                                                  && (pageController.GetHttpParameter("DIR_ITEM", String.Empty) == string.Empty)
                                                                                                                                                                  && bNewParticipant == true ? "openUserWin();" : "verifOpener();") + "\"></input>", false);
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
