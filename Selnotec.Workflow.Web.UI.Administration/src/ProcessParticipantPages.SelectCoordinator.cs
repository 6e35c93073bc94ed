/*
 * Handles one request of the coordinator selection dialog for a process participant, either saving
 * the posted selection or rendering the selection form. After a CSRF token check and a permission
 * check, a request carrying SAVE_REQUEST validates the name, then loads or creates the participant
 * rows and rebuilds its mapping rows from the posted lists. It saves them and writes script that
 * updates and closes the parent dialog. Any other request queries users and writes the two-list
 * form. Its hidden fields carry every posted setting back, so the next submit, with SAVE_REQUEST
 * set to Y by the page script, reaches the save branch.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Text;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessParticipantPages
    {
        /// <summary>
        /// Everything is read from HTTP parameters on pageController and written to its response.
        /// The method returns nothing; failures are reported with WriteErrorMessage, followed by an
        /// early return.
        /// </summary>
        public static void SelectCoordinator(PageController pageController)
        {
            int intUserCount;
            // Set when ID_PARTICIPANT is absent or -1. It decides between creating rows and
            // loading stored ones, and which script callback the parent page receives after a
            // save.
            bool bIsNewParticipant = false;
            // Holds the participant's tables in the save branch and the selected users in the
            // render branch.
            DataSet dsParticipant = null;
            // Stays null unless the directory is small enough to list every active user on load.
            DataSet dsDisplayedUsers = null;
            // The token check runs before any parameter is read or any database is touched, so a
            // request without a valid token gets only the error message.
            if(!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // The current token is written back as a hidden field so the rendered form can pass
            // this check on its next submit.
            string strDalviVioCsrfToken = pageController.GetDalviVioCsrfToken();
            // A missing identifier defaults to -1, which marks a participant that does not exist
            // yet.
            int iParticipantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
            int iProcessId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int iFolderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            string strParticipantRole = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty);
            bool bAddEditItem = (pageController.GetHttpParameter("SAVE_REQUEST") != null);
            string strView = pageController.GetHttpParameter("VIEW", string.Empty);
            string strCoordSearchItem = pageController.GetHttpParameter("COORD_ITEM", string.Empty);
            string strFilterValue = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            // The reassign, cancel and statistics flags count only for the SUPERVISOR role; for
            // any other role they stay false even if the request sends Y.
            bool bReassignAction = ((pageController.GetHttpParameter("REASSIGN_ACTION") == "Y" && strParticipantRole == "SUPERVISOR"));
            bool bCancelAction = ((pageController.GetHttpParameter("CANCEL_REQUEST") == "Y" && strParticipantRole == "SUPERVISOR"));
            bool bViewStatitics = ((pageController.GetHttpParameter("VIEW_STATISTICS") == "Y" && strParticipantRole == "SUPERVISOR"));;
            // Supervisors default to RW when the parameter is absent; other roles default to an
            // empty string.
            string strCommentsPermissions = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", (strParticipantRole == "SUPERVISOR" ? "RW" : string.Empty));
            string strDatasourceQuery = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);
            // When the dialog was opened from the canvas, the save branch calls back into the
            // canvas script instead of refreshing the process XPDL on the server.
            bool bCanvasFlash = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH");
            bool bGlobalScope = (pageController.GetHttpParameter("GLOBAL_SCOPE" ) == "Y" );
            // Administrators skip the folder check. Any other caller must be a process folder
            // manager and also a manager of the folder that holds the process. Failing either test
            // ends the request.
            if (!(pageController.CurrentUserIdentity.IsAdministrator))
            {
                // The folder is found from the process, so a folder manager passes only as a
                // member of the managers of that process's folder.
                if (!(pageController.CurrentUserIdentity.IsProcessFolderManager) || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(iProcessId)))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }
            // Each manager is built from the same provider name and connection string.
            ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            // A missing identifier arrives here as the -1 default. A fresh identifier is reserved
            // now so the rows built in the save branch can use it.
            if ((iParticipantId == -1))
            {
                iParticipantId = processParticipantsManager.GetNewParticipantIdentifier();
                bIsNewParticipant = true;
            }
            // Read-only applies when the setting is Y, the participant is global (posted
            // GLOBAL_SCOPE or stored as global) and the user is not an administrator. Because &
            // does not short-circuit, IsGlobalParticipant is still queried for an existing
            // participant when the setting is not Y. For a new participant the stored check is
            // skipped.
            bool readOnlyMode = ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y" & (bGlobalScope || (!bIsNewParticipant && processParticipantsManager.IsGlobalParticipant(iParticipantId))) && !pageController.CurrentUserIdentity.IsAdministrator;
            try
            {
                // The count only decides whether the render branch preloads all users, yet a
                // failure here ends the request, a save included.
                intUserCount = processParticipantsManager.CountUsers();
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), ex);
                return;
            }
            // Example: with 300 users and a limit of 500, every active user is listed on load; at
            // exactly 500 or more, the list starts empty and the user must search.
            bool bAllowListUsersOnLoad = (intUserCount < pageController.AdministrationMaxMapToUsers);
            if (bAddEditItem)
            {
                // The read-only page leaves out the save button, and a posted save is refused here
                // as well.
                if (readOnlyMode)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
                // An empty or missing NAME stays empty; otherwise it passes through
                // Helper.EncodeName with the ANSI restriction setting.
                string strParticipantName = (string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi));
                DataRow rowProcessParticipant;
                DataRow rowParticipant;
                bool bCheckUniqueRecord;
                if (bIsNewParticipant)
                {
                    bool bCheckParticipantExists;
                    try
                    {
                        // A lookup failure is reported as a value-in-use error and stops the save.
                        bCheckParticipantExists = processParticipantsManager.ProcessParticipantExists(strParticipantName);
                    }
                    catch (Exception ex)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), ex);
                        return;
                    }
                    // A duplicate name blocks a new participant only in global scope. A
                    // process-scoped name is checked against its process later by
                    // IsProcessParticipantUnique.
                    if (bCheckParticipantExists && bGlobalScope)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionNameStillUsed", pageController.GetLabel("ErrorParticipantValueStillUsed")));
                        return;
                    }
                    else
                    {
                        // The empty dataset supplies the table schemas. NewRow creates detached
                        // rows, which are added to their tables only after every column is filled.
                        dsParticipant = processParticipantsManager.GetEmptyParticipant(iProcessId, true);
                        rowParticipant = dsParticipant.Tables["WFPARTICIPANT"].NewRow();
                        rowProcessParticipant = dsParticipant.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                    }
                }
                else
                {
                    // For an existing global participant the name is checked with its own
                    // identifier passed in; a false result ends the save with the not-unique
                    // error.
                    if (bGlobalScope)
                    {
                        bool bCheckParticipantExists;
                        try
                        {
                            bCheckParticipantExists = processParticipantsManager.ProcessParticipantExists(strParticipantName, iParticipantId);
                        }
                        catch (Exception ex)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), ex);
                            return;
                        }
                        if (!bCheckParticipantExists)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                            return;
                        }
                    }
                    // The relations loaded are the same in every case; only the last argument
                    // changes. It is chosen by which item list was posted, USER_ITEM first, then
                    // GROUP_ITEM, then DIR_ITEM.
                    if (pageController.GetHttpParameter("USER_ITEM", string.Empty) != string.Empty)
                    {
                        dsParticipant = processParticipantsManager.GetParticipant(iParticipantId, iProcessId, new string[] { "*" }, new string[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFDELEGATE", "WFPROCESS_RELDATA_RESTRICT" }, "COORD_USERS");
                    }
                    else
                    {
                        if (pageController.GetHttpParameter("GROUP_ITEM", string.Empty) != string.Empty)
                        {
                            dsParticipant = processParticipantsManager.GetParticipant(iParticipantId, iProcessId, new string[] { "*" }, new string[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFDELEGATE", "WFPROCESS_RELDATA_RESTRICT" }, "COORD_GROUP");
                        }
                        else
                        {
                            if (pageController.GetHttpParameter("DIR_ITEM", string.Empty) != string.Empty)
                            {
                                dsParticipant = processParticipantsManager.GetParticipant(iParticipantId, iProcessId, new string[] { "*" }, new string[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFDELEGATE", "WFPROCESS_RELDATA_RESTRICT" }, "COORD_DIR");
                            }
                            else
                            {
                                dsParticipant = processParticipantsManager.GetParticipant(iParticipantId, iProcessId, new string[] { "*" }, new string[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT", "WFPROCESS", "WFDELEGATE", "WFPROCESS_RELDATA_RESTRICT" }, "COORDINATORS");
                            }
                        }
                    }
                    // The loaded dataset is expected to hold the participant's row in both tables;
                    // the first row of each is edited in place.
                    rowParticipant = dsParticipant.Tables["WFPARTICIPANT"].Rows[0];
                    rowProcessParticipant = dsParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
                }
                try
                {
                    // Runs for both new and existing participants, once the rows are prepared.
                    bCheckUniqueRecord = processParticipantsManager.IsProcessParticipantUnique(iParticipantId, strParticipantName, iProcessId);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), ex);
                    return;
                }
                // Uniqueness within the process is enforced only for process-scoped participants;
                // global ones were checked above.
                if (!bCheckUniqueRecord && !bGlobalScope)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                    return;
                }
                // A posted data source query must pass IsProcessSupervisorScopeQueryValid before
                // anything is written; an empty query skips the test and is stored empty.
                if (!string.IsNullOrEmpty(strDatasourceQuery))
                {
                    ParticipantsManager pm = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                    if (!pm.IsProcessSupervisorScopeQueryValid(strDatasourceQuery))
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"));
                        return;
                    }
                }
                try
                {
                    rowParticipant["ID_PARTICIPANT"] = iParticipantId;
                    rowParticipant["NAME"] = strParticipantName;
                    rowParticipant["DESCRIPTION"] = pageController.GetHttpParameter("DESCRIPTION");
                    rowParticipant["GLOBAL_SCOPE"] = pageController.GetHttpParameter("GLOBAL_SCOPE");
                    // Only a process-scoped participant records its process on the participant
                    // row; a global one leaves that column as loaded or, for a new row, unset.
                    if (!bGlobalScope)
                    {
                        rowParticipant["ID_PROCESS"] = iProcessId;
                    }
                    rowParticipant["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE");
                    rowProcessParticipant["ID_PROCESS"] = iProcessId;
                    rowProcessParticipant["ID_PARTICIPANT"] = iParticipantId;
                    rowProcessParticipant["ID_PARTICIPANT_ROLE"] = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE");
                    rowProcessParticipant["VIEW_GRAPHICS"] = pageController.GetHttpParameter("VIEW_GRAPHICS");
                    rowProcessParticipant["ACCESS_ALL_REQUESTS"] = pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", "N");
                    rowProcessParticipant["REASSIGN_ACTION"] = (bReassignAction ? "Y" : "N");
                    rowProcessParticipant["CANCEL_REQUEST"] = (bCancelAction ? "Y" : "N");
                    rowProcessParticipant["VIEW_STATISTICS"] = (bViewStatitics ? "Y" : "N");
                    // The rights value is the sum of the enum values of the granted flags. With
                    // none granted it is 0; with reassign and statistics granted it is
                    // ReassignAction plus ViewStatistic.
                    rowProcessParticipant["SUPERVISOR_ACCESSRIGHTS"] = (bReassignAction ? (int)SupervisorRights.ReassignAction : 0) + (bCancelAction ? (int)SupervisorRights.CancelRequest : 0) + (bViewStatitics ? (int)SupervisorRights.ViewStatistic : 0);
                    rowProcessParticipant["COMMENTS_PERMISSIONS"] = strCommentsPermissions;
                    rowProcessParticipant["DATASOURCE_QUERY"] = strDatasourceQuery;
                    // New rows get the next display order for the process and are only now
                    // attached to their tables; existing rows were attached when loaded.
                    if (bIsNewParticipant)
                    {
                        rowProcessParticipant["DISP_ORDER"] = processParticipantsManager.GetNewProcessParticipantDispOrder(iProcessId);
                        dsParticipant.Tables["WFPARTICIPANT"].Rows.Add(rowParticipant);
                        dsParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(rowProcessParticipant);
                    }
                    // COORD_ITEM is a comma-separated list of user identifiers taken from the
                    // selected list.
                    System.Collections.IEnumerator iCoord = pageController.GetHttpParameter("COORD_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                    DataRow rowParticipantMapTo ;
                    // Every stored mapping is marked deleted, so after the update the mappings are
                    // exactly the ones rebuilt below from the posted lists.
                    foreach(DataRow itm in dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        itm.Delete();
                    }
                    // Mapping numbers start at GetMaptoNumber and rise by one per added row across
                    // all four lists. Example: with a start of 5, COORD_ITEM '12,x,15' and
                    // USER_ITEM '7', user 12 gets 5 and 'x' is skipped by IsInt32. User 15 then
                    // gets 6, and user 7 gets 7.
                    int iMapNum = processParticipantsManager.GetMaptoNumber(iParticipantId);
                    while(iCoord.MoveNext())
                    {
                        if (ConvertHelper.IsInt32(iCoord.Current))
                        {
                            rowParticipantMapTo = dsParticipant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                            rowParticipantMapTo["ID_PARTICIPANT"] = iParticipantId;
                            rowParticipantMapTo["NUM_MAPTO"] = iMapNum;
                            rowParticipantMapTo["MAPTO"] = "USERS";
                            rowParticipantMapTo["ID_USER"] = Convert.ToInt32(iCoord.Current);
                            // Rows from the coordinator list are the only ones flagged Y; the
                            // user, group and directory lists below all add rows flagged N.
                            rowParticipantMapTo["COORDINATOR"] = "Y";
                            dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(rowParticipantMapTo);
                            iMapNum++;
                        }
                    }
                    // The user, group and directory lists arrive as hidden fields posted back
                    // unchanged by the form. Each list fills its own identifier column: ID_USER,
                    // ID_GROUP or ID_DIRECTORY.
                    if (pageController.GetHttpParameter("USER_ITEM", string.Empty) != string.Empty)
                    {
                        iCoord = pageController.GetHttpParameter("USER_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                        while(iCoord.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(iCoord.Current))
                            {
                                rowParticipantMapTo = dsParticipant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                rowParticipantMapTo["ID_PARTICIPANT"] = iParticipantId;
                                rowParticipantMapTo["NUM_MAPTO"] = iMapNum;
                                rowParticipantMapTo["MAPTO"] = "USERS";
                                rowParticipantMapTo["ID_USER"] = Convert.ToInt32(iCoord.Current);
                                rowParticipantMapTo["COORDINATOR"] = "N";
                                dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(rowParticipantMapTo);
                                iMapNum++;
                            }
                        }
                    }
                    if (pageController.GetHttpParameter("GROUP_ITEM", string.Empty) != string.Empty)
                    {
                        iCoord = pageController.GetHttpParameter("GROUP_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                        while(iCoord.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(iCoord.Current))
                            {
                                rowParticipantMapTo = dsParticipant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                rowParticipantMapTo["ID_PARTICIPANT"] = iParticipantId;
                                rowParticipantMapTo["NUM_MAPTO"] = iMapNum;
                                rowParticipantMapTo["MAPTO"] = "GROUPS";
                                rowParticipantMapTo["ID_GROUP"] = Convert.ToInt32(iCoord.Current);
                                rowParticipantMapTo["COORDINATOR"] = "N";
                                dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(rowParticipantMapTo);
                                iMapNum++;
                            }
                        }
                    }
                    if (pageController.GetHttpParameter("DIR_ITEM", string.Empty) != string.Empty)
                    {
                        iCoord = pageController.GetHttpParameter("DIR_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                        while(iCoord.MoveNext())
                        {
                            if (ConvertHelper.IsInt32(iCoord.Current))
                            {
                                rowParticipantMapTo = dsParticipant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                rowParticipantMapTo["ID_PARTICIPANT"] = iParticipantId;
                                rowParticipantMapTo["NUM_MAPTO"] = iMapNum;
                                rowParticipantMapTo["MAPTO"] = "DIRECTORY";
                                rowParticipantMapTo["ID_DIRECTORY"] = Convert.ToInt32(iCoord.Current);
                                rowParticipantMapTo["COORDINATOR"] = "N";
                                dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(rowParticipantMapTo);
                                iMapNum++;
                            }
                        }
                    }
                    // For an existing supervisor, every stored data restriction is marked deleted,
                    // so the update removes them.
                    if (!bIsNewParticipant && strParticipantRole == "SUPERVISOR" && dsParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
                    {
                        foreach (DataRow itm in dsParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
                        {
                            itm.Delete();
                        }
                    }
                    // The whole dataset, including the deleted and added mapping rows, is sent in
                    // one call.
                    processParticipantsManager.UpdateParticipant(iParticipantId, dsParticipant, pageController.CurrentUserIdentity, true);
                    // The canvas opener learns of the change through the script callbacks written
                    // below, so the server-side XPDL refresh runs only for other openers.
                    if (!bCanvasFlash)
                    {
                        processWorkflowsManager.RefreshXpdlParticipants(iProcessId, pageController.CurrentUserIdentity.LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);
                    }
                    // From here the response is a script-only page that informs the parent window
                    // and closes the dialog.
                    pageController.BuildHtmlHeader(pageController.GetLabel("CoordinatorSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
                    pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("var win_wfd = null;");
                    pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
                    // The flag tells the parent page that participant data changed.
                    pageController.Write("window.parent.$WFD_DATA_CHANGED_PART = true; ");
                    pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("CoordinatorSelectPageTitle") + "\" );  window.parent.$WFD_PARTICIPANT_LVL2.dialog('option','height', 421); }");
                    if (bCanvasFlash)
                    {
                        if (bIsNewParticipant)
                        {
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.addNewParticipant)!='undefined'){");
                            // Each value is passed through StringsHelper.FormatUnicodeStringToHexa
                            // before being placed inside a single-quoted script argument. A new
                            // participant is added with its posted global scope value.
                            pageController.Write("      win_wfd.addNewParticipant('" + StringsHelper.FormatUnicodeStringToHexa(strParticipantName) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("GLOBAL_SCOPE")) + "');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                        else
                        {
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.updateParticipant)!='undefined'){");
                            // An existing participant is updated with the literal 'false' in the
                            // last argument rather than the posted GLOBAL_SCOPE.
                            pageController.Write("      win_wfd.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(strParticipantName) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) + "', 'false');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                    }
                    // The parent form is refreshed with this participant's identifier. The close
                    // handler is then replaced by an empty one before the dialog is closed.
                    pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + iParticipantId.ToString() + ");");
                    pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null){ window.parent.$WFD_PARTICIPANT_LVL2.dialog({ close : function(){ }}); window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); }");
                    pageController.Write("</script>");
                    pageController.Write("</head>");
                    pageController.Write("</body>");
                    // The dataset is disposed on the success path here and on the error path
                    // below.
                    dsParticipant.Dispose();
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    dsParticipant.Dispose();
                }
            }
            else
            {
                // Both user lists are sorted by last name, then first name, then user name, all
                // ascending.
                KeyedList orderBy = new KeyedList {
            {
                "LASTNAME",
                "ASC"
            },
            {
                "FIRSTNAME",
                "ASC"
            },
            {
                "USERNAME",
                "ASC"
            }
        };
                int iUserId;
                string strFirstName;
                string strLastName;
                string strUserName;
                System.Collections.IEnumerator varEnumerator;
                try
                {
                    FilterCriteriaCollection filter;
                    // The full list of active users is loaded only for small directories;
                    // otherwise the available list is filled later by the search script.
                    if (bAllowListUsersOnLoad)
                    {
                        filter = new FilterCriteriaCollection();
                        filter.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal));
                        dsDisplayedUsers = directoriesManager.GetUsersSearch(filter, orderBy);
                    }
                    filter = new FilterCriteriaCollection();
                    // When COORD_ITEM is posted, the selected list is rebuilt from those
                    // identifiers, which keeps the selection across a round trip such as the one
                    // openUserWin starts. Otherwise it shows the participant's stored
                    // coordinators.
                    if (strCoordSearchItem != string.Empty)
                    {
                        filter.Add(new FilterCriteria("ID_USER", strCoordSearchItem, ComparisonOperators.EqualAny));
                        dsParticipant = processParticipantsManager.GetUsers(new string[] {
                "ID_USER",
                "LASTNAME",
                "FIRSTNAME",
                "USERNAME" }, orderBy, filter);
                    }
                    else
                    {
                        filter.Add(new FilterCriteria("ID_PARTICIPANT", iParticipantId, ComparisonOperators.Equal));
                        filter.Add(new FilterCriteria("COORDINATOR", "Y", ComparisonOperators.Equal));
                        dsParticipant = processParticipantsManager.GetUsers(new string[] {
                "ID_USER",
                "LASTNAME",
                "FIRSTNAME",
                "USERNAME",
                "ID_PARTICIPANT" }, orderBy, filter);
                    }
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    // Either dataset may still be null here, depending on where the failure
                    // happened.
                    dsDisplayedUsers?.Dispose();
                    dsParticipant?.Dispose();
                    return;
                }
                pageController.BuildHtmlHeader(pageController.GetLabel("CoordinatorSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("var win_wfd = null;");
                pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
                pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("CoordinatorSelectPageTitle") + "\");  window.parent.$WFD_PARTICIPANT_LVL2.dialog('option','height', 421); }");
                // Moving an item in either direction re-evaluates IsRecordable, so the save button
                // follows the contents of the selected list.
                pageController.Write("function addParticipantItem(){");
                pageController.Write("addItemToList('LIST_ITEM', 'COORD_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");
                pageController.Write("function removeParticipantItem(){");
                pageController.Write("removeItemFromList('COORD_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");
                // Returns true only for the COORDINATOR type with at least one selected user. For
                // any other type it returns undefined, so the save button ends up disabled.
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
                // The parent page validates the participant fields first. On success the form is
                // posted as a save, with every selected item marked selected so all of them are
                // submitted. On failure the dialog just closes.
                pageController.Write("function verifOpener() {");
                pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_COORDINATOR_LIST';");
                pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
                pageController.Write("      selectAllListItem('COORD_ITEM');");
                pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("  }");
                pageController.Write("  else");
                pageController.Write("  {");
                pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                pageController.Write("  }");
                pageController.Write("}");
                // Shows the no-user-selected message. Its callback then posts the form to the user
                // list query with the current coordinators selected.
                pageController.Write("function openUserWin(){");
                pageController.Write("  alert( ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoUserSelected")) + "\" , ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
                pageController.Write("      function() { ");
                pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_USER_LIST';");
                pageController.Write("          selectAllListItem('COORD_ITEM');");
                pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("      }");
                pageController.Write("  );");
                pageController.Write("}");
                pageController.Write("function init() {");
                // Focus goes to the search box when the available list starts empty.
                if (!bAllowListUsersOnLoad)
                {
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                }
                pageController.Write("}");
                pageController.Write("</script>");
                pageController.Write("</head>");
                // The onload handler touches the UPDATE button, which is written only outside
                // read-only mode, so the read-only body has no handler.
                pageController.Write((readOnlyMode ? "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">" : "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">"));
                // Submitting runs getSelectedListItems on COORD_ITEM first; its return value
                // decides whether the post goes ahead.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('COORD_ITEM');\">", false);
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
                // The originally posted identifier is sent back, not the one reserved above. A new
                // participant therefore still arrives as -1 and gets its identifier when the save
                // branch runs.
                pageController.RegisterHiddenField("ID_PARTICIPANT", pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1));
                pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
                pageController.RegisterHiddenField("ID_FOLDER", iFolderId);
                pageController.RegisterHiddenField("VIEW", strView);
                // These fields replay the settings posted by the opening dialog, so a save request
                // carries them even though this page shows only the coordinator lists.
                pageController.RegisterHiddenField("USER_ITEM", pageController.GetHttpParameter("USER_ITEM", string.Empty));
                pageController.RegisterHiddenField("GROUP_ITEM", pageController.GetHttpParameter("GROUP_ITEM", string.Empty));
                pageController.RegisterHiddenField("DIR_ITEM", pageController.GetHttpParameter("DIR_ITEM", string.Empty));
                pageController.RegisterHiddenField("NAME", pageController.GetHttpParameter("NAME", string.Empty));
                pageController.RegisterHiddenField("DESCRIPTION", pageController.GetHttpParameter("DESCRIPTION", string.Empty));
                pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
                pageController.RegisterHiddenField("ID_PARTICIPANT_ROLE", pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty));
                pageController.RegisterHiddenField("VIEW_GRAPHICS", pageController.GetHttpParameter("VIEW_GRAPHICS", string.Empty));
                pageController.RegisterHiddenField("ACCESS_ALL_REQUESTS", pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", string.Empty));
                pageController.RegisterHiddenField("GLOBAL_SCOPE", pageController.GetHttpParameter("GLOBAL_SCOPE", string.Empty));
                pageController.RegisterHiddenField("REASSIGN_ACTION", pageController.GetHttpParameter("REASSIGN_ACTION", string.Empty));
                pageController.RegisterHiddenField("CANCEL_REQUEST", pageController.GetHttpParameter("CANCEL_REQUEST", string.Empty));
                pageController.RegisterHiddenField("VIEW_STATISTICS", pageController.GetHttpParameter("VIEW_STATISTICS", string.Empty));
                pageController.RegisterHiddenField("COMMENTS_PERMISSIONS", strCommentsPermissions);
                pageController.RegisterHiddenField("DATASOURCE_QUERY", strDatasourceQuery);
                pageController.RegisterHiddenField("FILTERED", "Y");
                // Left empty here; verifOpener sets it to Y just before a save submit.
                pageController.RegisterHiddenField("SAVE_REQUEST", string.Empty);
                pageController.RegisterHiddenField("WINDOW_OPENER", (bCanvasFlash ? "CANVAS_FLASH" : string.Empty));
                // Carries the token read at the start, so the next post passes the CSRF check.
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", strDalviVioCsrfToken);

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");
                pageController.Write("<script>");
                // Searches active users over AJAX without reloading the page. The filter is
                // upper-cased, and the available list is emptied and refilled from the USERS array
                // of the JSON reply. The function returns false so the form is not submitted.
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
                // The name order follows the positions of {0} and {1} in FullNamePattern, matching
                // the server-side call that passes first name as {0}. Example: for '{1}, {0}', {0}
                // is at 5 and {1} at 0, so the option reads 'LASTNAME FIRSTNAME (USERNAME)'.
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
                // The posted filter value is HTML-encoded before it is put back into the input.
                pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\"" + pageController.Server.HtmlEncode(strFilterValue) + "\"></input>"); 
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                // Both handlers return the result of userSearch, which is false, so this submit
                // button searches instead of posting the form.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ParticipantFormHeaderFilterOkButton") + "\" onkeypress=\"if(event.keyCode == 13){ return userSearch(); }\" onclick=\"return userSearch();\">");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\" >");
                pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("CoordinatorSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">");
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("CoordinatorSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                // In read-only mode the double-click handlers are left out and the transfer
                // buttons are disabled, so the lists can be viewed but not changed.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\"  multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\"" + (readOnlyMode ? string.Empty : " ondblclick=\"addParticipantItem();\"") + ">", false);
                // Without the preload, the available list starts empty and is filled only by
                // userSearch.
                if ((dsDisplayedUsers != null))
                {
                    varEnumerator = dsDisplayedUsers.Tables["USERS"].DefaultView.GetEnumerator();
                    while (varEnumerator.MoveNext())
                    {
                        DataRowView rowUser = ((DataRowView)(varEnumerator.Current));
                        iUserId = DataAccess.GetInt32FieldValue(rowUser, "ID_USER", 0);
                        strFirstName = DataAccess.GetStringFieldValue(rowUser, "FIRSTNAME");
                        strLastName = DataAccess.GetStringFieldValue(rowUser, "LASTNAME");
                        strUserName = DataAccess.GetStringFieldValue(rowUser, "USERNAME");
                        // Each option's value is the user identifier that COORD_ITEM later posts;
                        // the formatted name and the user name are HTML-encoded.
                        pageController.Write("<option value=\"" + iUserId.ToString() + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { strFirstName, strLastName })) + " (" + pageController.Server.HtmlEncode(strUserName) + ")</option>", false);
                    }
                }
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellButtonTransfer\">", false);
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
                pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\"" + (readOnlyMode ? " disabled=\"disabled\"" : string.Empty) + "></input>&nbsp;", false);
                pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\"" + (readOnlyMode ? " disabled=\"disabled\"" : string.Empty) + "></input>", false);
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                pageController.Write("<select class=\"SelectSelected\" size=\"12\" multiple=\"multiple\" name=\"COORD_ITEM\"" + (readOnlyMode ? string.Empty : " ondblclick=\"removeParticipantItem();\"") + ">", false);
                // GetUsers returns its rows in a USERS table in either case; the options written
                // from it are what a save posts as COORD_ITEM.
                varEnumerator = dsParticipant.Tables["USERS"].DefaultView.GetEnumerator();
                while (varEnumerator.MoveNext())
                {
                    DataRowView rowUser = ((DataRowView)(varEnumerator.Current));
                    iUserId = DataAccess.GetInt32FieldValue(rowUser, "ID_USER", 0);
                    strFirstName = DataAccess.GetStringFieldValue(rowUser, "FIRSTNAME");
                    strLastName = DataAccess.GetStringFieldValue(rowUser, "LASTNAME");
                    strUserName = DataAccess.GetStringFieldValue(rowUser, "USERNAME");
                    pageController.Write("<option value=\"" + iUserId.ToString() + "\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", new string[] { strFirstName, strLastName })) + " (" + pageController.Server.HtmlEncode(strUserName) + ")</option>");
                }
                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("</div>");

                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("CoordinatorSelectFooterButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>", false);
                if (!readOnlyMode)
                {
                    // The save button opens the no-user message only for a new participant when no
                    // user, group or directory list was posted; every other case goes through
                    // verifOpener. The & operators bind tighter than ?:, so the whole condition is
                    // evaluated before the choice.
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("CoordinatorSelectFooterButtonSave") + "\" onclick=\"" + ((pageController.GetHttpParameter("USER_ITEM", string.Empty) == string.Empty & pageController.GetHttpParameter("GROUP_ITEM", string.Empty) == string.Empty & pageController.GetHttpParameter("DIR_ITEM", string.Empty) == string.Empty) & bIsNewParticipant ? "openUserWin();" : "verifOpener();") + "\"></input>", false);
                }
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
