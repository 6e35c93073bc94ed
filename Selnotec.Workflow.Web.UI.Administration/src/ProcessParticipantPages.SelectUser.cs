/*
 * Handles one administration request that either shows a dialog for choosing the users a process
 * participant maps to or, when a save flag is posted, stores the participant, its link to the
 * process and its user mappings. Both paths first check the CSRF token and the caller's rights on
 * the folder of the process, then read request parameters once into locals used throughout. The
 * save path loads or creates one DataSet holding the participant, link, mapping, activity and
 * restriction tables, edits rows in memory and passes the whole set to UpdateParticipant. It then
 * answers with script that drives the parent window's dialog. The display path renders two forms
 * whose hidden fields echo the request, so submitting returns here with SAVE_REQUEST set; a client
 * search script fills the available list through a separate SEARCH_USERS_LIST query.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Configuration;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;
using Selnotec.Directories.Synchronization;
using Newtonsoft.Json;


namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessParticipantPages
    {
        /// <summary>
        /// Selects users with the specified 
        /// process participant to be assigned to activities.
        /// </summary>
        /// <param name="pageController">The pageController.</param>       
        public static void SelectUser(PageController pageController)
        {
            // Total user count from CountUsers, compared with AdministrationMaxMapToUsers to
            // decide whether the available list is filled when the page is built.
            int usersNumber;
            // True only when no ID_PARTICIPANT was posted and a fresh identifier was drawn; it
            // then selects insert over update, the global lookup, coordinator rows and the parent
            // script called.
            bool newParticipantId = false;
            // default  value
            DataSet directoryDataSet = null;
            // Starting at null lets the catch on the display path dispose only the DataSets that
            // were actually created.
            DataSet selectUserListDataSet = null;
            // Used only on the save path; the null start lets the outer catch call Dispose through
            // the null-conditional operator.
            DataSet participantDataSet = null;

            //Check CSRF protection token
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                // The request ends here with only the error message written, before any parameter
                // is read or any database call is made.
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // Read once so that both forms can echo it in the WFGEN_CSRF_TOKEN hidden field,
            // letting the next post pass the check above.
            string csrfToken = pageController.GetDalviVioCsrfToken();

            // A missing or non-numeric identifier gives -1, which below means "create a new
            // participant".
            int participantId = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
            int processId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int folderId = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            // On update, this value picks which mapping set GetParticipant loads; it is also
            // compared with "COORDINATOR" for new participants.
            string participantType = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);
            string participantRole = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty);
            string view = pageController.GetHttpParameter("VIEW", string.Empty);

            // Any non-empty SAVE_REQUEST value counts as a save, not only the "Y" that the page
            // script sets; the hidden field starts empty.
            bool save = (pageController.GetHttpParameter("SAVE_REQUEST", string.Empty) != string.Empty);
            string userItem = pageController.GetHttpParameter("USER_ITEM", string.Empty);
            // Used only to prefill the filter box, where it is HTML-encoded.
            string filterValue = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            // Each supervisor flag needs both the value "Y" and the SUPERVISOR role, so for any
            // other role all three are false and are stored as "N" with access rights 0.
            bool isParticipantSupervisorReassignAction = pageController.GetHttpParameter("REASSIGN_ACTION") == "Y" && participantRole == "SUPERVISOR";
            bool isParticipantSupervisorCancelRequest = pageController.GetHttpParameter("CANCEL_REQUEST") == "Y" && participantRole == "SUPERVISOR";
            bool isParticipantSupervisorViewStatistics = pageController.GetHttpParameter("VIEW_STATISTICS") == "Y" && participantRole == "SUPERVISOR";
            // When the parameter is absent, supervisors default to "RW" and every other role to an
            // empty string.
            string commentsPermissions = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", participantRole == "SUPERVISOR" ? "RW" : string.Empty);
            // Checked with IsProcessSupervisorScopeQueryValid on save only when non-empty, and
            // echoed into a hidden field on display.
            string supervisorDataSourceQuery = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);
            // When the dialog was opened from the form designer, the save skips the XPDL refresh
            // and calls addNewParticipant or updateParticipant on the parent instead.
            bool fromForm = pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH";
            // Only the exact value "Y" makes the participant global; the raw posted value is what
            // gets stored in the GLOBAL_SCOPE column.
            bool globalscope = pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y";

            // Administrators pass unconditionally. A non-administrator must be a process folder
            // manager and also a member of the manager group of the folder that holds the process.
            // A process that is not found gives the folder -1, which no one manages.
            if (!pageController.CurrentUserIdentity.IsAdministrator)
            {
                // Because of short-circuit evaluation, the folder lookup and its inline
                // ProcessWorkflowsManager run only for users who are process folder managers.
                if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(processId)))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }

            // All three managers use the same provider name and connection string, and each call
            // on them opens its own database work.
            ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // The new identifier is reserved on display requests too, but the hidden
            // ID_PARTICIPANT field echoes the posted -1, so the save request draws its own
            // identifier again.
            if (participantId == -1)
            {
                participantId = processParticipantsManager.GetNewParticipantIdentifier();
                newParticipantId = true;
            }

            // True only when the setting equals "Y", the caller is not an administrator and the
            // participant is global, either by the posted GLOBAL_SCOPE or as an existing
            // participant stored as global. New identifiers skip IsGlobalParticipant because no
            // row exists for them yet. For example, with the setting at "Y", a manager opening an
            // existing global participant without GLOBAL_SCOPE gets true, and the dialog becomes
            // read-only.
            bool bCanNotModifyGlobalParticipants = ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"] == "Y"
                                                   &&
                                                    (globalscope || (!newParticipantId && processParticipantsManager.IsGlobalParticipant(participantId))) && !pageController.CurrentUserIdentity.IsAdministrator;

            bool isMappedToAllUsers;
            try
            {
                // A failure here stops both paths before any page content or data change is
                // written.
                usersNumber = processParticipantsManager.CountUsers();
            }
            catch (Exception exception)
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleExecution"), pageController.GetLabel("ErrorDescriptionExecution"), exception);
                return;
            }

            // This is a strict comparison: with a maximum of 500, 499 users are preloaded, while
            // 500 users leave the list empty and the filter box gets focus so the user can search.
            isMappedToAllUsers = usersNumber < pageController.AdministrationMaxMapToUsers;

            if (save)
            {
                // This is the server-side counterpart of the read-only page: the save button is
                // not rendered, but a hand-posted save is still refused here.
                if (bCanNotModifyGlobalParticipants)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }

                // A missing or empty NAME stays empty; otherwise Helper.EncodeName transforms it,
                // honouring the ANSI restriction setting. The encoded form is what the uniqueness
                // checks test, what gets stored and what is sent to the parent window.
                string name = string.IsNullOrEmpty(pageController.GetHttpParameter("NAME")) ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi);
                try
                {
                    // These point either to new detached rows or to row 0 of the loaded tables;
                    // the field assignments below are the same in both cases.
                    DataRow participantRow;
                    DataRow processParticipantRow;

                    if (newParticipantId)
                    {
                        bool processParticipantNameStrictlyUnique;

                        try
                        {
                            // A true result stops the save only for a global participant; names in
                            // process scope are checked later by IsProcessParticipantUnique.
                            processParticipantNameStrictlyUnique = processParticipantsManager.ProcessParticipantExists(name);
                        }
                        catch (Exception exception)
                        {
                            // A failed lookup is reported with the value-still-used labels and
                            // stops the save before any row is built.
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), exception);
                            return;
                        }

                        if (processParticipantNameStrictlyUnique && globalscope)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionNameStillUsed", pageController.GetLabel("ErrorParticipantValueStillUsed")));
                            return;
                        }

                        // GetEmptyParticipant provides the table schemas. The new rows are
                        // attached only after every field is set, so an early return leaves the
                        // tables without these rows.
                        participantDataSet = processParticipantsManager.GetEmptyParticipant(processId, true);
                        participantRow = participantDataSet.Tables["WFPARTICIPANT"].NewRow();
                        processParticipantRow = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                    }
                    else
                    {
                        bool processParticipantOwnerStrictlyUnique;

                        try
                        {
                            processParticipantOwnerStrictlyUnique = processParticipantsManager.ProcessParticipantExists(name, participantId);
                        }
                        catch (Exception exception)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")), exception);
                            return;
                        }

                        // For an existing global participant, a false result from the check that
                        // excludes this identifier is treated as a name clash: that overload
                        // returns true when no other participant has the name.
                        if (!processParticipantOwnerStrictlyUnique && globalscope)
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueRecord"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                            return;
                        }

                        // The type picks the last argument of GetParticipant: null for HUMAN,
                        // "COORD_USERS" for ROLE, and "USERS" for anything else, COORDINATOR
                        // included. The table list loads the mapping, activity and restriction
                        // tables that the code below edits.
                        switch (participantType)
                        {
                            case "HUMAN":
                                participantDataSet = processParticipantsManager.GetParticipant(participantId,
                                                                                               processId,
                                                                                               new string[] { "*" },
                                                                                               new string[] { "WFPARTICIPANT_MAPTO",
                                                                                                              "WFPROCESS_PARTICIPANT",
                                                                                                              "WFPROCESS",
                                                                                                              "WFACTIVITY",
                                                                                                              "WFPROCESS_RELDATA_RESTRICT" }, null);
                                break;

                            case "ROLE":
                                participantDataSet = processParticipantsManager.GetParticipant(participantId,
                                                                                               processId,
                                                                                               new string[] { "*" },
                                                                                               new string[] { "WFPARTICIPANT_MAPTO",
                                                                                                              "WFPROCESS_PARTICIPANT",
                                                                                                              "WFPROCESS",
                                                                                                              "WFACTIVITY",
                                                                                                              "WFPROCESS_RELDATA_RESTRICT" }, "COORD_USERS");
                                break;

                            default:
                                participantDataSet = processParticipantsManager.GetParticipant(participantId,
                                                                                               processId,
                                                                                               new string[] { "*" },
                                                                                               new string[] { "WFPARTICIPANT_MAPTO",
                                                                                                              "WFPROCESS_PARTICIPANT",
                                                                                                              "WFPROCESS",
                                                                                                              "WFACTIVITY",
                                                                                                              "WFPROCESS_RELDATA_RESTRICT" }, "USERS");
                                break;
                        }
                        // Row 0 is taken as the participant and its process link; if either table
                        // is empty, the index exception falls to the outer catch and the save
                        // reports an unexpected error.
                        participantRow = participantDataSet.Tables["WFPARTICIPANT"].Rows[0];
                        processParticipantRow = participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
                    }

                    bool isParticipantNameUniqueInProcessScope;

                    try
                    {
                        // Both new and existing participants go through this check against the
                        // target process, but a clash blocks the save only for process-scope
                        // participants.
                        isParticipantNameUniqueInProcessScope = processParticipantsManager.IsProcessParticipantUnique(participantId, name, processId);
                    }
                    catch (Exception exception)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleValueStillUsed"), pageController.GetLabel("ErrorDescriptionValueStillUsed"), exception);
                        return;
                    }

                    if (!isParticipantNameUniqueInProcessScope && !globalscope)
                    {
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleNotUniqueInRange"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueParticipantName")));
                        return;
                    }

                    if (!string.IsNullOrEmpty(supervisorDataSourceQuery))
                    {
                        // The query is validated before any row is changed, so an invalid query
                        // returns with the loaded DataSet untouched.
                        ParticipantsManager participantsManager = new ParticipantsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                        if (!participantsManager.IsProcessSupervisorScopeQueryValid(supervisorDataSourceQuery))
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery"));
                            return;
                        }
                    }

                    // The participant row takes identifier, name, description and type, plus the
                    // raw posted GLOBAL_SCOPE value, which may differ from the stricter
                    // globalscope test.
                    participantRow["ID_PARTICIPANT"] = participantId;
                    participantRow["NAME"] = name;
                    participantRow["DESCRIPTION"] = pageController.GetHttpParameter("DESCRIPTION");
                    participantRow["GLOBAL_SCOPE"] = pageController.GetHttpParameter("GLOBAL_SCOPE");

                    // A global participant keeps whatever ID_PROCESS the row already had, which is
                    // the column default on a new row; only process-scope participants are tied to
                    // this process here.
                    if (!globalscope)
                        participantRow["ID_PROCESS"] = processId;

                    participantRow["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE");

                    // The link row ties the participant to this process in both scopes.
                    processParticipantRow["ID_PROCESS"] = processId;
                    processParticipantRow["ID_PARTICIPANT"] = participantId;
                    processParticipantRow["ID_PARTICIPANT_ROLE"] = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE");
                    processParticipantRow["VIEW_GRAPHICS"] = pageController.GetHttpParameter("VIEW_GRAPHICS");
                    // ACCESS_ALL_REQUESTS defaults to "N" when it is not posted, whereas
                    // VIEW_GRAPHICS and the role are copied as posted.
                    processParticipantRow["ACCESS_ALL_REQUESTS"] = pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", "N");
                    processParticipantRow["REASSIGN_ACTION"] = isParticipantSupervisorReassignAction ? "Y" : "N";
                    processParticipantRow["CANCEL_REQUEST"] = isParticipantSupervisorCancelRequest ? "Y" : "N";
                    processParticipantRow["VIEW_STATISTICS"] = isParticipantSupervisorViewStatistics ? "Y" : "N";
                    // The stored rights are the sum of the enum values for the flags that are set.
                    // For example, reassign and statistics together store ReassignAction +
                    // ViewStatistic, and a non-supervisor stores 0.
                    processParticipantRow["SUPERVISOR_ACCESSRIGHTS"] = ((isParticipantSupervisorReassignAction ? (int)SupervisorRights.ReassignAction : 0) + (isParticipantSupervisorCancelRequest ? (int)SupervisorRights.CancelRequest : 0) + (isParticipantSupervisorViewStatistics ? (int)SupervisorRights.ViewStatistic : 0));
                    processParticipantRow["COMMENTS_PERMISSIONS"] = commentsPermissions;
                    processParticipantRow["DATASOURCE_QUERY"] = supervisorDataSourceQuery;


                    if (newParticipantId)
                    {
                        // A new participant takes its display order from the manager, and only now
                        // are the fully filled rows added to their tables so that
                        // UpdateParticipant sees them as additions.
                        processParticipantRow["DISP_ORDER"] = processParticipantsManager.GetNewProcessParticipantDispOrder(processId);
                        participantDataSet.Tables["WFPARTICIPANT"].Rows.Add(participantRow);
                        participantDataSet.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(processParticipantRow);
                    }

                    // USER_ITEM carries the IDs of the selected list's options, since the page
                    // script selects every option before submitting; the string is split on
                    // commas.
                    IEnumerator userEnumerator = pageController.GetHttpParameter("USER_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                    // Every mapping row that was loaded is marked for deletion, so the posted
                    // selection fully replaces the stored user mappings when UpdateParticipant
                    // runs.
                    foreach (DataRow participantMapToRow in participantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows)
                        participantMapToRow.Delete();

                    // Mapping numbers continue from GetMaptoNumber and rise only for accepted
                    // entries. For example, a start of 5 with "12,,x,40" adds user 12 as 5 and
                    // user 40 as 6; the empty entry and "x" are skipped without using a number.
                    int mapToNumber = processParticipantsManager.GetMaptoNumber(participantId);
                    while (userEnumerator.MoveNext())
                    {
                        // Non-numeric entries, including the single empty entry that an empty
                        // USER_ITEM splits into, are ignored.
                        if (My.Convertion.ConvertHelper.IsInt32(userEnumerator.Current))
                        {
                            DataRow participantMapToRow = participantDataSet.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                            participantMapToRow["ID_PARTICIPANT"] = participantId;
                            participantMapToRow["NUM_MAPTO"] = mapToNumber;
                            participantMapToRow["MAPTO"] = "USERS";
                            participantMapToRow["ID_USER"] = Convert.ToInt32(userEnumerator.Current);
                            // Users chosen in this dialog are always stored as non-coordinators;
                            // coordinator rows come only from COORD_ITEM below.
                            participantMapToRow["COORDINATOR"] = "N";
                            participantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(participantMapToRow);

                            mapToNumber++;
                        }
                    }

                    // Coordinator mappings from COORD_ITEM are added only when creating a
                    // COORDINATOR participant, and their numbers continue after the user rows so
                    // none repeat; for existing participants a posted COORD_ITEM is ignored here.
                    if (newParticipantId && (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "COORDINATOR"))
                    {
                        userEnumerator = pageController.GetHttpParameter("COORD_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                        while (userEnumerator.MoveNext())
                        {
                            if (My.Convertion.ConvertHelper.IsInt32(userEnumerator.Current))
                            {
                                DataRow participantMapToRow = participantDataSet.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                participantMapToRow["ID_PARTICIPANT"] = participantId;
                                participantMapToRow["NUM_MAPTO"] = mapToNumber;
                                participantMapToRow["MAPTO"] = "USERS";
                                participantMapToRow["ID_USER"] = Convert.ToInt32(userEnumerator.Current);
                                participantMapToRow["COORDINATOR"] = "Y";
                                participantDataSet.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(participantMapToRow);

                                mapToNumber++;
                            }
                        }
                    }

                    // Activity and restriction changes apply only to an existing participant,
                    // since a new one has no activities or restrictions loaded.
                    if (!newParticipantId)
                    {
                        // if un-assignement are allowed:
                        // any updates should be done in this block
                        if (processParticipantsManager.IsUpdateAssignTypeAllowed(participantId, processId, participantType))
                        {
                            if (participantDataSet.Tables["WFACTIVITY"].Rows.Count > 0)
                            {
                                foreach (DataRow activityRow in participantDataSet.Tables["WFACTIVITY"].Rows)
                                {
                                    activityRow["ID_ASSIGN_TYPE"] = "PUSH_AUTO_HUMAN";
                                    activityRow["ID_PROCESS_ASSIGN"] = DBNull.Value;
                                    activityRow["ID_RELDATA_ASSIGN"] = DBNull.Value;
                                }
                            }
                        }

                        // For a supervisor, every loaded relevant-data restriction row is marked
                        // for deletion.
                        if (participantRole == "SUPERVISOR" && participantDataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
                        {
                            foreach (DataRow callerDataRestrictRow in participantDataSet.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
                                callerDataRestrictRow.Delete();
                        }
                    }
                    // This single call persists every row state in the set (added, modified and
                    // deleted), along with the current identity and a true flag.
                    processParticipantsManager.UpdateParticipant(participantId,
                                                                 participantDataSet,
                                                                 pageController.CurrentUserIdentity,
                                                                 true);

                    // The cast to UserIdentity for the language code throws if the identity is
                    // another type; that exception lands in the outer catch after the participant
                    // was already updated.
                    if (!fromForm)
                        processWorkflowsManager.RefreshXpdlParticipants(processId, ((UserIdentity)pageController.CurrentUserIdentity).LanguageCode, pageController.EngineXpdlSchemaUrl, pageController.Settings);

                    // The save response has no visible content: its script marks the parent's
                    // participant data as changed, retitles the dialog, notifies the designer when
                    // needed, refreshes the parent view and closes the dialog.
                    pageController.BuildHtmlHeader(pageController.GetLabel("UserSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
                    pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                    pageController.Write("<script type=\"text/javascript\">");
                    pageController.Write("var win_wfd = null;");
                    pageController.Write("if(window.parent != undefined) { win_wfd = window.parent.$WFD; }");
                    pageController.Write("window.parent.$WFD_DATA_CHANGED_PART = true; ");
                    pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("UserSelectPageTitle") + "\");");

                    // For designer callers, values are hex-encoded with FormatUnicodeStringToHexa
                    // before being placed in script literals. The add call passes the posted
                    // GLOBAL_SCOPE value, and the update call passes the literal 'false' in that
                    // position.
                    if (fromForm)
                    {
                        if (newParticipantId)
                        {
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.addNewParticipant)!='undefined'){");
                            pageController.Write("      win_wfd.addNewParticipant('" + StringsHelper.FormatUnicodeStringToHexa(name) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("GLOBAL_SCOPE")) + "');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                        else
                        {
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.updateParticipant)!='undefined'){");
                            pageController.Write("      win_wfd.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(name) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE")) + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE")) + "', 'false');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                    }
                    // The parent view is refreshed with the stored identifier, which for a new
                    // participant is the one reserved by this request.
                    pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + participantId.ToString() + ");");

                    // The close handler is replaced with an empty function before closing, so
                    // whatever handler the parent registered does not run on this close.
                    pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null){ window.parent.$WFD_PARTICIPANT_LVL2.dialog({ close : function(){ }}); window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); }");
                    pageController.Write("</script>");

                    pageController.Write("</head>");
                    pageController.Write("</body>");
                    // On success the DataSet is disposed here, and the catch below disposes it on
                    // failure.
                    participantDataSet.Dispose();
                }
                catch (Exception exception)
                {
                    // Any failure in the save block, including one before UpdateParticipant,
                    // disposes the DataSet and shows a generic error; unsaved row edits are
                    // discarded with it.
                    participantDataSet?.Dispose();
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                    return;
                }
            }
            else
            {
                // Both lists sort by last name, then first name, then user name.
                KeyedList orderList = new KeyedList();
                orderList.Add("LASTNAME", "ASC");
                orderList.Add("FIRSTNAME", "ASC");
                orderList.Add("USERNAME", "ASC");

                // These locals are reused by both option-writing loops below.
                string firstName;
                string lastName;
                string userName;
                int userId;

                string fullName;
                IEnumerator enumerator;

                try
                {
                    FilterCriteriaCollection filterCriteria;
                    // Only active users are preloaded, and only when the user count is under the
                    // threshold.
                    if (isMappedToAllUsers)
                    {
                        filterCriteria = new FilterCriteriaCollection();
                        filterCriteria.Add(new FilterCriteria("ACTIVE", "Y", ComparisonOperators.Equal));
                        directoryDataSet = directoriesManager.GetUsersSearch(filterCriteria, orderList);
                    }

                    filterCriteria = new FilterCriteriaCollection();
                    // A posted USER_ITEM, for example after the coordinator round trip started by
                    // openCoordWin, redisplays that selection through an IN filter on the comma
                    // list. Otherwise the stored non-coordinator mappings of the participant are
                    // shown, which for a freshly reserved identifier match nothing.
                    if (userItem != string.Empty)
                    {
                        filterCriteria.Add(new FilterCriteria("ID_USER", userItem, ComparisonOperators.In));
                        selectUserListDataSet = processParticipantsManager.GetUsers(new string[] { "ID_USER",
                                                                                           "LASTNAME",
                                                                                           "FIRSTNAME",
                                                                                           "USERNAME" }, orderList, filterCriteria);
                    }
                    else
                    {
                        filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Equal));
                        filterCriteria.Add(new FilterCriteria("COORDINATOR", "N", ComparisonOperators.Equal));
                        selectUserListDataSet = processParticipantsManager.GetUsers(new string[] { "ID_USER",
                                                                                       "LASTNAME",
                                                                                       "FIRSTNAME",
                                                                                       "USERNAME",
                                                                                       "ID_PARTICIPANT" }, orderList, filterCriteria);
                    }
                }
                catch (Exception exception)
                {
                    // Whichever DataSets were created before the failure are disposed, and no page
                    // content is written after the error.
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), exception);
                    directoryDataSet?.Dispose();
                    selectUserListDataSet?.Dispose();
                    return;
                }

                pageController.BuildHtmlHeader(pageController.GetLabel("UserSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");

                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
                // The list helpers called below (addItemToList, removeItemFromList,
                // selectAllListItem and getSelectedListItems) are not defined in this response's
                // inline scripts, so they come from scripts loaded into the page.
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

                pageController.Write("<script type=\"text/javascript\">");
                pageController.Write("var win_wfd = null;");
                pageController.Write("if(window.parent != undefined) { win_wfd = window.parent.$WFD; }");
                // At load, the dialog's close handler is replaced with an empty function, so
                // closing with the Close button skips the parent's handler.
                pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null){ window.parent.$WFD_PARTICIPANT_LVL2.dialog({ close : function(){ }}); }");
                pageController.Write("window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("UserSelectPageTitle") + "\");");

                // Moving items between the lists recalculates whether Save is enabled.
                pageController.Write("function addParticipantItem(){");
                pageController.Write("addItemToList('LIST_ITEM','USER_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");
                pageController.Write("function removeParticipantItem(){");
                pageController.Write("removeItemFromList('USER_ITEM');");
                pageController.Write("    document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");

                // A HUMAN participant needs exactly one selected user. ROLE and COORDINATOR need
                // an existing association count or selected entries. For any other type the
                // function returns undefined, so the negation used by callers leaves Save enabled.
                // For example, a HUMAN with two users selected disables Save.
                pageController.Write("function IsRecordable() {");
                pageController.Write("    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'HUMAN')");
                pageController.Write("    {");
                pageController.Write("          if (document.getElementById('FORM_ITEMS').USER_ITEM.options.length!=1)");
                pageController.Write("          {");
                pageController.Write("              return false;");
                pageController.Write("          }");
                pageController.Write("          else");
                pageController.Write("          {");
                pageController.Write("              return true;");
                pageController.Write("          }");
                pageController.Write("    }");
                pageController.Write("    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'ROLE' || document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )");
                pageController.Write("    {");
                pageController.Write("          if ((document.getElementById('FORM_VARIABLE').NUMBER_ASSOCIATION.value + document.getElementById('FORM_ITEMS').USER_ITEM.options.length) > 0)");
                pageController.Write("          {");
                pageController.Write("              return true;");
                pageController.Write("          }");
                pageController.Write("          else");
                pageController.Write("          {");
                pageController.Write("              if (document.getElementById('FORM_ITEMS').USER_ITEM.options.length > 0)");
                pageController.Write("              {");
                pageController.Write("                 return true;");
                pageController.Write("              }");
                pageController.Write("              else");
                pageController.Write("              {");
                pageController.Write("                 return false;");
                pageController.Write("              }");
                pageController.Write("          }");
                pageController.Write("     }");
                pageController.Write("}");

                // If the parent accepts the participant details, the script marks the post as a
                // save, selects every option so that all of them are submitted, and posts;
                // otherwise it only closes the dialog.
                pageController.Write("function verifOpener() {");
                pageController.Write("    if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_USER_LIST';");
                pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
                pageController.Write("      selectAllListItem('USER_ITEM');");
                pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("  }");
                pageController.Write("  else");
                pageController.Write("  {");
                pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                pageController.Write("  }");
                pageController.Write("}");
                // The three-argument alert takes a message, a title and a callback. The callback
                // posts the current selection with the PROCESS_PARTICIPANT_COORDINATOR_LIST query
                // and without SAVE_REQUEST, so coordinators are chosen before the save.
                pageController.Write("function openCoordWin(){");
                pageController.Write("  alert( ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
                pageController.Write("      function() { ");
                pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_COORDINATOR_LIST';");
                pageController.Write("          selectAllListItem('USER_ITEM');");
                pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("      }");
                pageController.Write("  );");
                pageController.Write("}");

                pageController.Write("function init() {");


                // Focus goes to the filter box only when the available list was not preloaded,
                // because searching is then the only way to fill it.
                if (!isMappedToAllUsers)
                {
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                }

                pageController.Write("}");


                pageController.Write("</script>");

                pageController.Write("</head>");

                // In read-only mode the body has no onload handler, so init does not run and the
                // Save state is not calculated; the Save button is not rendered in that mode
                // anyway.
                pageController.Write(bCanNotModifyGlobalParticipants ? "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">" : "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">");

                // FORM_VARIABLE only holds the values that IsRecordable reads: the type and the
                // counts of coordinators and user associations for the participant.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_VARIABLE\" name=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
                pageController.RegisterHiddenField("NUMBER_ASSOC_COORDINATORS", processParticipantsManager.CountCoordinatorsFromParticipant(participantId));
                pageController.RegisterHiddenField("NUMBER_ASSOCIATION", processParticipantsManager.CountAssociationFromParticipant(participantId, "USERS"));

                //Add the CSRF token value to the form
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

                pageController.Write("</form>");
                // FORM_ITEMS posts back to the same script. Its hidden fields echo this request so
                // that the save request sees the same participant settings, and the submit
                // proceeds only if getSelectedListItems returns true.
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\" action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('USER_ITEM');\">", false);
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
                // On the display path this echoes the posted identifier, so a new participant
                // keeps -1 and the save request reserves its identifier then.
                pageController.RegisterHiddenField("ID_PARTICIPANT", (!save ? pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1) : participantId));
                pageController.RegisterHiddenField("ID_PROCESS", processId);
                pageController.RegisterHiddenField("ID_FOLDER", folderId);
                pageController.RegisterHiddenField("VIEW", view);
                pageController.RegisterHiddenField("COORD_ITEM", pageController.GetHttpParameter("COORD_ITEM", string.Empty));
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
                pageController.RegisterHiddenField("COMMENTS_PERMISSIONS", commentsPermissions);
                pageController.RegisterHiddenField("DATASOURCE_QUERY", supervisorDataSourceQuery);
                pageController.RegisterHiddenField("FILTERED", "Y");
                // This stays empty until verifOpener sets it to "Y", so a coordinator-list post
                // comes back as a display request.
                pageController.RegisterHiddenField("SAVE_REQUEST", string.Empty);
                // The designer origin is carried into the save request so that it can notify the
                // parent instead of refreshing the XPDL.
                pageController.RegisterHiddenField("WINDOW_OPENER", fromForm ? "CANVAS_FLASH" : string.Empty);

                //Add the CSRF token value to the form
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", csrfToken);

                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

                pageController.Write("<script>");
                // The search uppercases the filter, posts SEARCH_USERS_LIST for directory 0 and
                // active users, and replaces the available options with the returned USERS array.
                // If "{0}" appears after "{1}" in FullNamePattern, the last name comes first,
                // matching the server-side placement order but not the pattern's separators. It
                // returns false so the form is not submitted.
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
                pageController.Write("         var fullNamePattern = \"" + pageController.GetLabel("FullNamePattern") + "\";");
                pageController.Write("         if(fullNamePattern.indexOf(\"{0}\") > fullNamePattern.indexOf(\"{1}\") ) {");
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
                pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\"" + HttpUtility.HtmlEncode(filterValue) + "\"></input>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                // Both the click and the Enter key return the search result, false, so the submit
                // button never posts the form.
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ParticipantFormHeaderFilterOkButton") + "\" onkeypress=\"if(event.keyCode == 13){ return userSearch(); }\" onclick=\"return userSearch();\">");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">", false);
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" " + "class=\"SearchAjaxIndicator\"/>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight OneFilter\" >");
                pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">", false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("UserSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom\">");
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("UserSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>", false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                // The available list's name is LIST_ITEM; double-clicking adds users only when the
                // dialog is editable.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\"" + (bCanNotModifyGlobalParticipants ? string.Empty : " ondblclick=\"addParticipantItem();\"") + ">", false);

                // Options are written on the server only when the list was preloaded; otherwise
                // the search script fills this list.
                if (directoryDataSet != null)
                {
                    IEnumerator directoryUserEnumerator = directoryDataSet.Tables["USERS"].DefaultView.GetEnumerator();
                    while (directoryUserEnumerator.MoveNext())
                    {
                        DataRowView rowView = (DataRowView)directoryUserEnumerator.Current;
                        {
                            userId = DataAccess.GetInt32FieldValue(rowView, "ID_USER", 0);
                            firstName = DataAccess.GetStringFieldValue(rowView, "FIRSTNAME");
                            lastName = DataAccess.GetStringFieldValue(rowView, "LASTNAME");
                            userName = DataAccess.GetStringFieldValue(rowView, "USERNAME");

                            // FullNamePattern receives the first name as argument 0 and the last
                            // name as argument 1; the name and the user name are HTML-encoded in
                            // the option text.
                            fullName = pageController.GetLabel("FullNamePattern", new string[] { firstName, lastName });

                            pageController.Write("<option value=\"" + userId.ToString() + "\">" + HttpUtility.HtmlEncode(fullName) + " (" + HttpUtility.HtmlEncode(userName) + ")</option>", false);
                        }
                    }
                }

                pageController.Write("</select>", false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellButtonTransfer\">", false);
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
                pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\"" + (bCanNotModifyGlobalParticipants ? " disabled=\"disabled\"" : string.Empty) + "></input>&nbsp;", false);
                pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\"" + (bCanNotModifyGlobalParticipants ? " disabled=\"disabled\"" : string.Empty) + "></input>", false);
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">", false);
                // This list's name, USER_ITEM, is the parameter that the save path splits into
                // user identifiers.
                pageController.Write("<select class=\"SelectSelected\" size=\"12\" multiple=\"multiple\" name=\"USER_ITEM\"" + (bCanNotModifyGlobalParticipants ? string.Empty : " ondblclick=\"removeParticipantItem();\"") + ">", false);

                // The selected list shows whichever set was queried above: the posted identifiers
                // or the stored mappings.
                enumerator = selectUserListDataSet.Tables["USERS"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataRowView rowView = (DataRowView)enumerator.Current;
                    userId = DataAccess.GetInt32FieldValue(rowView, "ID_USER", 0);
                    firstName = DataAccess.GetStringFieldValue(rowView, "FIRSTNAME");
                    lastName = DataAccess.GetStringFieldValue(rowView, "LASTNAME");
                    userName = DataAccess.GetStringFieldValue(rowView, "USERNAME");

                    fullName = pageController.GetLabel("FullNamePattern", new string[] { firstName, lastName });

                    pageController.Write("<option value=\"" + userId.ToString() + "\">" + HttpUtility.HtmlEncode(fullName) + " (" + HttpUtility.HtmlEncode(userName) + ")</option>", false);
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
                // Close only closes the dialog, using the empty close handler installed at load,
                // and posts nothing.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("UserSelectFooterButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>");

                if (!bCanNotModifyGlobalParticipants)
                {
                    // Save starts the coordinator step when the type is COORDINATOR, no COORD_ITEM
                    // was posted, and the participant is new or has no coordinators; otherwise it
                    // calls verifOpener. For example, the first save of a new COORDINATOR asks for
                    // coordinators, and after that round trip posts COORD_ITEM, Save goes to
                    // verifOpener. The coordinator count is queried only for existing
                    // participants.
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("UserSelectFooterButtonSave") + "\" onclick=\"" + (pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "COORDINATOR" && pageController.GetHttpParameter("COORD_ITEM", string.Empty) == string.Empty && (newParticipantId || processParticipantsManager.CountCoordinatorsFromParticipant(participantId) == 0) ? "openCoordWin();" : "verifOpener();") + "\"></input>", false);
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
