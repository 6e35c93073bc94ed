/*
 * The SelectGroup handler serves an administration dialog that links a process participant to
 * directory groups, and the SAVE_REQUEST parameter selects one of two modes. Without it, the
 * handler renders a form with a directory filter, a list of available groups and a list of
 * selected groups, plus script that moves items between the lists and searches groups by posting
 * back to the same script path. With it, the handler checks the posted name and scope, fills the
 * participant and process-participant rows, replaces the participant's group mappings with the
 * posted GROUP_ITEM list, saves, and writes script that refreshes and closes the parent dialog.
 * Both modes first pass a token check and an administrator or folder-manager check. Both also use
 * a shared group count, which decides whether the full available list is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Selnotec;
using Selnotec.Security;
using Selnotec.Workflow;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;
using Selnotec.Web.UI;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;



namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessParticipantPages
    {
        /// <summary>
        /// Handles one request and writes the whole response through pageController. Each failure
        /// path writes an error page through the controller and returns, so nothing is thrown to
        /// the caller.
        /// </summary>
        public static void SelectGroup(PageController pageController)
        {


            // Assigned only inside the try below. The catch always returns, so later reads only
            // happen after a successful count.
            int            totalNumberOfGroups;
            // Becomes true only when no ID_PARTICIPANT was posted. It then decides whether rows
            // are created or loaded, whether a display order is assigned, which script call goes
            // to the parent, and which handler the Save button gets.
            bool           participantCreationMode             = false;
            // Stays null when the group count reaches the limit, because the available list is
            // then filled by search only. Rendering and the error path both check for null.
            DataSet        dstGroups                           = null;
            // Holds the groups shown in the selected list. It is loaded either from the posted
            // GROUP_ITEM ids or from the participant's stored mappings.
            DataSet        dstMapPart                          = null;
            
            // The token check runs before any other parameter is read. On failure a fixed message
            // is written instead of a label, and nothing else is done.
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }
            // Read once here and written back as the WFGEN_CSRF_TOKEN hidden field in both
            // rendered forms, so the next post from this dialog passes the check above.
            string web_csrfToken = pageController.GetDalviVioCsrfToken();

            // A value of -1 means no participant yet. Further down it switches the handler into
            // creation mode and a fresh identifier replaces it.
            int     HTTP_ID_PARTICIPANT         = pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1);
            int     HTTP_ID_PROCESS             = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            int     HTTP_ID_FOLDER              = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            string  HTTP_ID_PARTICIPANT_TYPE    = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty);
            string  HTTP_ID_PARTICIPANT_ROLE    = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE", string.Empty);
            // True whenever the parameter is present with any value. The rendered form carries it
            // as a hidden field that verifOpener sets to Y before submitting.
            bool    HTTP_SAVE_REQUEST           = (pageController.GetHttpParameter("SAVE_REQUEST") != null);
            string  HTTP_VIEW                   = pageController.GetHttpParameter("VIEW", string.Empty);
            string  HTTP_GROUP_ITEM             = pageController.GetHttpParameter("GROUP_ITEM", string.Empty);

            // These three supervisor rights are honoured only when the role is SUPERVISOR. For
            // example, REASSIGN_ACTION=Y with any other role yields false, and the row later
            // stores N.
            bool    HTTP_REASSIGN_ACTION        = ((pageController.GetHttpParameter("REASSIGN_ACTION") == "Y") && (HTTP_ID_PARTICIPANT_ROLE == "SUPERVISOR"));
            bool    HTTP_CANCEL_REQUEST         = ((pageController.GetHttpParameter("CANCEL_REQUEST") == "Y") && (HTTP_ID_PARTICIPANT_ROLE == "SUPERVISOR"));
            bool    HTTP_VIEW_STATISTICS        = ((pageController.GetHttpParameter("VIEW_STATISTICS") == "Y") && (HTTP_ID_PARTICIPANT_ROLE == "SUPERVISOR"));
            // When the parameter is absent, supervisors default to RW and every other role to an
            // empty string. A posted value always wins.
            string  HTTP_COMMENTS_PERMISSIONS   = pageController.GetHttpParameter("COMMENTS_PERMISSIONS", (HTTP_ID_PARTICIPANT_ROLE == "SUPERVISOR" ? "RW" : string.Empty));
            string  HTTP_DATASOURCE_QUERY       = pageController.GetHttpParameter("DATASOURCE_QUERY", string.Empty, true);
            string  HTTP_FILTER_VALUE           = pageController.GetHttpParameter("FILTER_VALUE", string.Empty, true);
            // A WINDOW_OPENER of CANVAS_FLASH marks the other caller of this dialog. It skips the
            // XPDL refresh after saving and makes the response call addNewParticipant or
            // updateParticipant on the parent window.
            bool    HTTP_ESIGNATURE_OPENER      = (pageController.GetHttpParameter("WINDOW_OPENER") == "CANVAS_FLASH");
            bool    HTTP_GLOBAL_SCOPE           = (pageController.GetHttpParameter("GLOBAL_SCOPE") == "Y");
            // Defaults to -1. Only a positive value narrows the group count below, while the
            // form's directory list posts an empty value for all directories.
            int     HTTP_FILTER_DIRECTORY       = pageController.GetInt32HttpParameter("FILTER_DIRECTORY", -1);



            // Security Check

            if (!((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator)
            {
                // A non-administrator must be a process folder manager and also a manager of the
                // folder that holds the process. Being a manager of some other folder is not enough.
                if (!pageController.CurrentUserIdentity.IsProcessFolderManager || !pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(HTTP_ID_PROCESS)))
                {
                    // Reached by a non-administrator who fails either folder-manager test. The
                    // same labels are used later when a restricted manager tries to save.
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleSecurity"),
                        pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")
                        );
                    return;
                }
                
            }


            // The three managers share the controller's provider name and connection string. The
            // process workflows manager is used only after a save, to refresh the process's XPDL
            // participants.
            ProcessParticipantsManager  objPartiDesignMgr   = new ProcessParticipantsManager(
                pageController.DatabaseProviderName,
                pageController.DatabaseConnectionString
                );

            ProcessWorkflowsManager prwkd = new ProcessWorkflowsManager(
                pageController.DatabaseProviderName,
                pageController.DatabaseConnectionString
            );

            DirectoriesManager objDirMgr = new DirectoriesManager(
                pageController.DatabaseProviderName,
                pageController.DatabaseConnectionString
            );


            // Selon le cas, on crée un idPart ou on le prend de la page

            if (HTTP_ID_PARTICIPANT == -1)
            {
                // A new identifier is taken on every request in creation mode, including plain
                // form renders. Only a save writes it into the participant, process-participant
                // and mapping rows.
                HTTP_ID_PARTICIPANT = objPartiDesignMgr.GetNewParticipantIdentifier();
                participantCreationMode= true;

            }
            // Restriction for Manager Global Participant
            bool restrictManagerGlobalParticipant = 
                 (ConfigurationManager.AppSettings["AdministrationRestrictManagerToModifyGlobalParticipant"]  == "Y") &&
                 (HTTP_GLOBAL_SCOPE || (!participantCreationMode && objPartiDesignMgr.IsGlobalParticipant(HTTP_ID_PARTICIPANT))) &&
                 (!((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator);


            // True when the number of groups (in the filtered directory, if any) reaches the
            // controller's AdministrationMaxMapToUsers limit.
            bool massiveGroup;
            try
            {


                FilterCriteriaCollection pobjFilterCriterias = new FilterCriteriaCollection();
                // Only a positive directory id adds a filter. With -1 or 0 the count covers every
                // group.
                if (HTTP_FILTER_DIRECTORY > 0)
                {
                    pobjFilterCriterias.Add(new FilterCriteria("ID_DIRECTORY", HTTP_FILTER_DIRECTORY));
                }

                totalNumberOfGroups=objDirMgr.CountGroups(pobjFilterCriterias);

            }
            catch (Exception e)
            {
                // A failed count stops the request before any save or rendering happens.
                pageController.WriteErrorMessage(
                   pageController.GetLabel("ErrorTitleExecution"),
                   pageController.GetLabel("ErrorDescriptionExecution"),
                   e
                   );
                    return;
            }

            // The comparison is >=, so reaching the limit already counts as massive. Example: with
            // a limit of 500, a count of 500 sets massiveGroup, the available list is not loaded,
            // and the page focuses the search field instead.
            massiveGroup = (totalNumberOfGroups >= pageController.AdministrationMaxMapToUsers);


            // Save mode covers validation, row building, mapping replacement and the update call,
            // followed by a small page whose script refreshes and closes the parent dialog.
            if (HTTP_SAVE_REQUEST)
            {
                // Ne peut pas modifier un participant global avec " manager global " par construction
                if (restrictManagerGlobalParticipant)
                {
                    // A restricted manager is refused even on a direct post. The rendered form
                    // already omits the Save button for them and disables the transfer controls.
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleSecurity"),
                        pageController.GetLabel("ErrorDescriptionUnauthorizedAccess")
                    );
                    return;
                }


                // An empty or missing NAME stays empty. Otherwise the name is encoded, with
                // ANSI-only names when AdministrationRestrictNamesToAnsi is set. This encoded form
                // is what the existence and uniqueness checks compare, what is stored, and what is
                // sent to the parent window.
                string getEncodeParticipantName = (string.IsNullOrEmpty(pageController.GetHttpParameter("NAME"))
                            ? string.Empty : Helper.EncodeName(pageController.GetHttpParameter("NAME", string.Empty), true, null, pageController.AdministrationRestrictNamesToAnsi));



                DataRow rwParticipant;
                DataRow rwProcessParticipant;
                DataSet datParticipant;

                if (participantCreationMode)
                {
                    // Test existence de l' objet GLOBAL 
                    bool returnValue;
                    try
                    {
                        // A lookup failure is reported with the value-still-used labels rather
                        // than an execution error.
                        returnValue = objPartiDesignMgr.ProcessParticipantExists(getEncodeParticipantName);
                    }
                    catch (Exception e)
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleValueStillUsed"),
                            pageController.GetLabel("ErrorDescriptionValueStillUsed"),
                            e
                            );
                        return;
                    }
                    // An existing name blocks creation only for a global participant. A new
                    // process-local participant continues to the per-process uniqueness check
                    // further down.
                    if (returnValue && HTTP_GLOBAL_SCOPE)
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleValueStillUsed"),
                            pageController.GetLabel("ErrorDescriptionNameStillUsed", pageController.GetLabel("ErrorParticipantValueStillUsed"))
                        );
                        return;
                    }


                    // The empty dataset supplies the table schemas. The two new rows are not added
                    // to their tables until every column is set and a display order is assigned.
                    datParticipant = objPartiDesignMgr.GetEmptyParticipant(HTTP_ID_PROCESS, true);
                    rwProcessParticipant = datParticipant.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                    rwParticipant = datParticipant.Tables["WFPARTICIPANT"].NewRow();
                }
                else
                {
                    // Test non existence autre participant GLOBAL
                    if (HTTP_GLOBAL_SCOPE)
                    {
                        bool returnValue;
                        try
                        {
                            // This overload also receives the participant's own id. The save stops
                            // with the not-unique message when it returns false.
                            returnValue = objPartiDesignMgr.ProcessParticipantExists(getEncodeParticipantName, HTTP_ID_PARTICIPANT);
                        }
                        catch (Exception e)
                        {
                            pageController.WriteErrorMessage(
                                pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                                pageController.GetLabel("ErrorDescriptionNotUniqueRecord",
                                pageController.GetLabel("ErrorTitleNotUniqueParticipantName")),
                                e
                            );
                            return;
                        }
                        if (!returnValue)
                        {
                            pageController.WriteErrorMessage(
                                pageController.GetLabel("ErrorTitleNotUniqueRecord"),
                                pageController.GetLabel("ErrorDescriptionNotUniqueRecord", 
                                pageController.GetLabel("ErrorTitleNotUniqueParticipantName"))
                            );
                            return;
                        }

                    }
                    // Loads the participant together with its mapping, process link, process,
                    // delegate and relation-restriction tables. The last argument is COORD_GROUP
                    // for a ROLE participant and GROUPS for any other type.
                    datParticipant = objPartiDesignMgr.GetParticipant(
                        HTTP_ID_PARTICIPANT,
                        HTTP_ID_PROCESS,
                        new string[] { "*" },
                        new string[] {
                                        "WFPARTICIPANT_MAPTO",
                                        "WFPROCESS_PARTICIPANT",
                                        "WFPROCESS",
                                        "WFDELEGATE",
                                        "WFPROCESS_RELDATA_RESTRICT"
                        },
                        (HTTP_ID_PARTICIPANT_TYPE == "ROLE" ? "COORD_GROUP" : "GROUPS"));

                    // The first row of each table is the one edited, so the participant and its
                    // link to this process must already exist.
                    rwParticipant= datParticipant.Tables["WFPARTICIPANT"].Rows[0];
                    rwProcessParticipant= datParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows[0];
                }



                // Test unicité
                bool returnValueBis;
                try
                {
                    // Checks the encoded name against other participants of the same process,
                    // excluding this participant id.
                    returnValueBis = objPartiDesignMgr.IsProcessParticipantUnique(
                        HTTP_ID_PARTICIPANT,
                        getEncodeParticipantName,
                        HTTP_ID_PROCESS
                    );

                }
                catch (Exception error)
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleValueStillUsed"),
                        pageController.GetLabel("ErrorDescriptionValueStillUsed"),
                        error
                    );
                    return;
                }
                // Global participants skip this rule, because the global checks above already
                // covered their name.
                if (!returnValueBis && !HTTP_GLOBAL_SCOPE)
                {
                    pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleNotUniqueInRange"),
                            pageController.GetLabel("ErrorDescriptionNotUniqueRecord",
                                pageController.GetLabel("ErrorTitleNotUniqueParticipantName"))
                    );
                    return;
                }

                // An empty query is stored as is without a test. A non-empty one must pass the
                // supervisor scope query test, or the save stops.
                if (!string.IsNullOrEmpty(HTTP_DATASOURCE_QUERY))
                {
                    if (!(new ParticipantsManager(
                        pageController.DatabaseProviderName,
                        pageController.DatabaseConnectionString).IsProcessSupervisorScopeQueryValid(HTTP_DATASOURCE_QUERY)))
                    {
                        pageController.WriteErrorMessage(
                            pageController.GetLabel("ErrorTitleUnexpectedError"),
                            pageController.GetLabel("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery")
                        );
                        return;
                    }
                }

                try
                {

                    // The stored GLOBAL_SCOPE and ID_PARTICIPANT_TYPE are the raw posted strings,
                    // while the checks in this method compare GLOBAL_SCOPE to Y.
                    rwParticipant["ID_PARTICIPANT"] = HTTP_ID_PARTICIPANT;
                    rwParticipant["NAME"] = getEncodeParticipantName;
                    rwParticipant["DESCRIPTION"] = pageController.GetHttpParameter("DESCRIPTION");
                    rwParticipant["GLOBAL_SCOPE"] = pageController.GetHttpParameter("GLOBAL_SCOPE");

                    // Assigner idProcess sur non global que
                    if (!HTTP_GLOBAL_SCOPE)
                    {
                        // Global participants get no ID_PARTICIPANT.ID_PROCESS here. A loaded
                        // global row keeps whatever it already held.
                        rwParticipant["ID_PROCESS"] = HTTP_ID_PROCESS;
                    }
                    rwParticipant["ID_PARTICIPANT_TYPE"] = pageController.GetHttpParameter("ID_PARTICIPANT_TYPE");




                    // The process link row always names this process and participant, for global
                    // participants too.
                    rwProcessParticipant["ID_PROCESS"] = HTTP_ID_PROCESS;
                    rwProcessParticipant["ID_PARTICIPANT"] = HTTP_ID_PARTICIPANT;
                    rwProcessParticipant["ID_PARTICIPANT_ROLE"] = pageController.GetHttpParameter("ID_PARTICIPANT_ROLE");
                    rwProcessParticipant["VIEW_GRAPHICS"] = pageController.GetHttpParameter("VIEW_GRAPHICS");
                    rwProcessParticipant["ACCESS_ALL_REQUESTS"] = pageController.GetHttpParameter("ACCESS_ALL_REQUESTS", "N");
                    rwProcessParticipant["REASSIGN_ACTION"] = (HTTP_REASSIGN_ACTION ? "Y" : "N");
                    rwProcessParticipant["CANCEL_REQUEST"] = (HTTP_CANCEL_REQUEST ? "Y" : "N");
                    rwProcessParticipant["VIEW_STATISTICS"] = (HTTP_VIEW_STATISTICS ? "Y" : "N");
                    // SUPERVISOR_ACCESSRIGHTS is the sum of the enum values for the granted
                    // rights, so each right contributes its own value once. Example: reassign plus
                    // view statistics gives ReassignAction + ViewStatistic, and no rights gives 0.
                    // The Y/N columns above hold the same three flags.
                    rwProcessParticipant["SUPERVISOR_ACCESSRIGHTS"] = ((HTTP_REASSIGN_ACTION ? (int)SupervisorRights.ReassignAction : 0)
                                                                        + (HTTP_CANCEL_REQUEST  ? (int)SupervisorRights.CancelRequest : 0)
                                                                        + (HTTP_VIEW_STATISTICS ? (int)SupervisorRights.ViewStatistic : 0));
                    rwProcessParticipant["COMMENTS_PERMISSIONS"] = HTTP_COMMENTS_PERMISSIONS;
                    rwProcessParticipant["DATASOURCE_QUERY"] = HTTP_DATASOURCE_QUERY;

                    if (participantCreationMode)
                    {
                        // A display order is taken only when creating. Existing participants keep
                        // their position in the process list.
                        rwProcessParticipant["DISP_ORDER"] = objPartiDesignMgr.GetNewProcessParticipantDispOrder(HTTP_ID_PROCESS);
                        datParticipant.Tables["WFPARTICIPANT"].Rows.Add(rwParticipant);
                        datParticipant.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(rwProcessParticipant);
                    }



                    // TRAITEMENT DES MAPTO
                    IEnumerator NEW_MAPTO = pageController.GetHttpParameter("GROUP_ITEM", string.Empty).Split(Convert.ToChar(",")).GetEnumerator();
                    // GROUP_ITEM is the comma-separated list of group ids posted from the selected
                    // list. Example: "12,15,,x" splits into four tokens, and only 12 and 15 become
                    // mapping rows.
                    int             intNumMapto;

                    // On supprime TOUS les mapto
                    foreach (DataRow rwMapPart in datParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows)
                    {
                        // Every loaded mapping row is marked deleted so the update replaces the
                        // whole set with the posted list. Posting an empty GROUP_ITEM therefore
                        // leaves the participant with no groups.
                        rwMapPart.Delete();
                    }


                    // Get des mapto
                    intNumMapto = objPartiDesignMgr.GetMaptoNumber(HTTP_ID_PARTICIPANT);

                    // On ajoute les Mapto
                    while (NEW_MAPTO.MoveNext())
                    {
                        // Tokens that are not integers, including the empty token from an empty
                        // list, are skipped without error.
                        if (Selnotec.My.Convertion.ConvertHelper.IsInt32(NEW_MAPTO.Current))
                        {
                            DataRow rwMapPart = datParticipant.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                            rwMapPart["ID_PARTICIPANT"] = HTTP_ID_PARTICIPANT;
                            // Numbers continue from GetMaptoNumber and go up by one per added row.
                            // Example: a starting value of 7 with two posted groups gives 7 and 8.
                            rwMapPart["NUM_MAPTO"] = intNumMapto;
                            rwMapPart["MAPTO"] = "GROUPS";
                            rwMapPart["ID_GROUP"] = Convert.ToInt32(NEW_MAPTO.Current);
                            // Every mapping written here is a plain group mapping with COORDINATOR
                            // set to N.
                            rwMapPart["COORDINATOR"] = "N";
                            datParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(rwMapPart);
                            intNumMapto++;
                        }
                        
                    }

                    // On supprime toutes les relations mais seulement pour un SUPERVISOR.
                    if ((!participantCreationMode) && HTTP_ID_PARTICIPANT_ROLE=="SUPERVISOR" && datParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Count > 0)
                    {
                        // Relation data restrictions are cleared only for an existing participant
                        // whose role is SUPERVISOR and who has at least one such row.
                        foreach (DataRow objRow in datParticipant.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows)
                        {
                            objRow.Delete();
                        }
                    }
                    // ====================================
                    // UPDATE
                    // ====================================
                    objPartiDesignMgr.UpdateParticipant(
                        HTTP_ID_PARTICIPANT,
                        datParticipant,
                        pageController.CurrentUserIdentity,
                        true
                    );




                    if (!HTTP_ESIGNATURE_OPENER)
                    {
                    	// Skipped for the CANVAS_FLASH opener. Every other caller gets the
                    	// process's XPDL participants regenerated in the user's language.
                    	prwkd.RefreshXpdlParticipants(
                            HTTP_ID_PROCESS,
                            ((UserIdentity)pageController.CurrentUserIdentity).LanguageCode,
                            pageController.EngineXpdlSchemaUrl,
                            pageController.Settings
                        );
                    }

                    // The response is a minimal page whose only job is to run the script below
                    // inside the parent's iframe.
                    pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
                    
                    pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v="+pageController.Version+"\" type=\"text/javascript\"></script>");

                    // Close dialogs. BEGIN.

                    pageController.Write("<script type=\"text/javascript\">");
                    
                    // win_wfd stays null unless a parent window exists. The calls below are also
                    // guarded with typeof.
                    pageController.Write("var win_wfd = null;");
                    
                    pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");

                    // Indique content has been changed (reload)
                    pageController.Write("window.parent.$WFD_DATA_CHANGED_PART = true; ");

                    // Change title
                    pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("GroupSelectPageTitle") + "\"); }");

                    if (HTTP_ESIGNATURE_OPENER)
                    {
                        if (participantCreationMode)
                        {
                            // Add participant to left list
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.addNewParticipant)!='undefined'){");
                            // Every value goes through FormatUnicodeStringToHexa before it is
                            // placed in a single-quoted JavaScript literal. The add call passes
                            // the posted GLOBAL_SCOPE, while the update call further down always
                            // passes 'false'.
                            pageController.Write("      win_wfd.addNewParticipant('" + StringsHelper.FormatUnicodeStringToHexa(getEncodeParticipantName) + "', '"
                            + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION"))
                            + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE"))
                            + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE"))
                            + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("GLOBAL_SCOPE"))
                            + "');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                        else
                        {
                            // Update participant in left list
                            pageController.Write("if(typeof(win_wfd)!='undefined'){");
                            pageController.Write("  if(typeof(win_wfd.updateParticipant)!='undefined'){");
                            pageController.Write("      win_wfd.updateParticipant('" + StringsHelper.FormatUnicodeStringToHexa(getEncodeParticipantName) + "', '"
                                + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("DESCRIPTION"))
                            + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_ROLE"))
                            + "', '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetHttpParameter("ID_PARTICIPANT_TYPE"))
                            + "', 'false');");
                            pageController.Write("  }");
                            pageController.Write("}");
                        }
                    }

                    // The parent's participant form document is refreshed with the saved id. For a
                    // new participant this is the identifier generated at the top of this request.
                    pageController.Write("window.parent.$WFD_SHOW_FORM_PART_DOC.refresh(" + HTTP_ID_PARTICIPANT.ToString() + ");");

              
                    // The close option is replaced with an empty function before closing, so
                    // closing runs that empty handler instead of any earlier one.
                    pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null){ window.parent.$WFD_PARTICIPANT_LVL2.dialog({ close : function(){ }}); window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); }");

                    pageController.Write("</script>");
                    // Close dialogs. END.


                    pageController.Write("</head>");
                    pageController.Write("</body>");

                    // The dataset is released after the response is written. The catch below
                    // releases it as well before returning.
                    datParticipant.Dispose();
                }
                catch (Exception Error)
                {
                    // Any failure between filling the rows and writing the script, including the
                    // update call itself, ends here with the generic unexpected-error labels.
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleUnexpectedError"),
                        pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                        Error
                    );
                    datParticipant.Dispose();
                    return;
                }



            }
            // On affiche le form
            else
            {
                // Both lists are sorted by GROUPNAME in ascending order.
                KeyedList pobjSortOrders = new KeyedList();
                pobjSortOrders.Add("GROUPNAME", "ASC");
                int intIdGroup;
                string strGroupName;
                IEnumerator xmlSelectAvailable;
                IEnumerator xmlSelectSelected;

                try
                {
                    // La recherche des groupes disponibles n'est effectuée que lorsque le nombre total de groupes est inférieur à une limite donnée

                    if(!massiveGroup)
                    {
                        FilterCriteriaCollection pobjDirectoryFilterCriterias = new FilterCriteriaCollection();
                        // Unlike the count, this search always adds the ID_DIRECTORY criterion,
                        // including the -1 default. What that value selects is decided inside
                        // GetGroupsSearch.
                        pobjDirectoryFilterCriterias.Add(new FilterCriteria("ID_DIRECTORY", HTTP_FILTER_DIRECTORY));
                        dstGroups = objDirMgr.GetGroupsSearch(pobjDirectoryFilterCriterias, pobjSortOrders);
                    }

                    FilterCriteriaCollection pobjFilterCriterias = new FilterCriteriaCollection();
                    // A non-empty GROUP_ITEM means the page was re-posted, for example after the
                    // coordinator query, so the posted selection is shown again instead of the
                    // stored mappings.
                    if (HTTP_GROUP_ITEM != string.Empty)
                    {
                        // The raw comma-separated id list is passed as the operand of an In
                        // comparison on ID_GROUP.
                        pobjFilterCriterias.Add(new FilterCriteria("ID_GROUP", HTTP_GROUP_ITEM, ComparisonOperators.In));
                        dstMapPart = objPartiDesignMgr.GetGroups(new string[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DIRNAME" }, pobjSortOrders, pobjFilterCriterias);
                    }
                    else
                    {
                        // Shows the stored mappings. A participant in creation mode has an
                        // identifier that owns no rows yet, so the list starts empty.
                        pobjFilterCriterias.Add(new FilterCriteria("ID_PARTICIPANT", HTTP_ID_PARTICIPANT));
                        dstMapPart = objPartiDesignMgr.GetGroups(new string[] { "ID_GROUP", "GROUPNAME", "ID_DIRECTORY", "DIRNAME", "ID_PARTICIPANT" }, pobjSortOrders, pobjFilterCriterias);
                    }

                }
                catch (Exception Error)
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ErrorTitleUnexpectedError"),
                        pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                        Error
                    );
                    // Either dataset may still be null, depending on where the failure happened.
                    if (dstGroups != null)
                    {
                        dstGroups.Dispose();
                    }
                    if (dstMapPart != null)
                    {
                        dstMapPart.Dispose();
                    }
                    return;
                }

                // Fonction JS
                pageController.BuildHtmlHeader(pageController.GetLabel("GroupSelectPageTitle"), false, false, true, "HTML 5", false, true, true, "");
                // dialog.js is loaded first, then wfg_app.js from the application folder. The
                // version query string changes the URL for each release.
                pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v="+pageController.Version+"\" type=\"text/javascript\"></script>");
                pageController.Write("<script src=\"" + pageController.JsFolderPath + "wfg_app.js?v="+pageController.Version+"\" type=\"text/javascript\"></script>");
                pageController.Write("<script type=\"text/javascript\">");

                pageController.Write("var win_wfd = null;");

                pageController.Write("if(window.parent != undefined) { win_wfd =  window.parent.$WFD; }");
                // Change dialog title
                pageController.Write("if(window.parent.$WFD_PARTICIPANT_LVL2 != null) { window.parent.$WFD_PARTICIPANT_LVL2.dialog('option', 'title', \"" + pageController.GetLabel("GroupSelectPageTitle") + "\"); }");

                // add Item Group
                pageController.Write("function addParticipantItem(){");
                // Moves the chosen options from LIST_ITEM into GROUP_ITEM, then recomputes whether
                // Save is enabled. removeParticipantItem below does the reverse.
                pageController.Write("addItemToList('LIST_ITEM', 'GROUP_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");

                // remove Item Group
                pageController.Write("function removeParticipantItem(){");
                pageController.Write("removeItemFromList('GROUP_ITEM');");
                pageController.Write("document.getElementById('FORM_ITEMS').UPDATE.disabled = (!IsRecordable());");
                pageController.Write("}");

                // Function IsRecordable
                pageController.Write("function IsRecordable() {");
                // For ROLE and COORDINATOR participants, the dialog can be saved if the
                // participant already has group associations or at least one group is in the
                // selected list. Example: NUMBER_ASSOCIATION 0 and an empty list return false, so
                // UPDATE is disabled.
                pageController.Write("    if (document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'ROLE' || document.getElementById('FORM_VARIABLE').ID_PARTICIPANT_TYPE.value == 'COORDINATOR' )");
                pageController.Write("    {");
                // NUMBER_ASSOCIATION comes from the hidden field in FORM_VARIABLE, filled by
                // CountAssociationFromParticipant for GROUPS.
                pageController.Write("          if (document.getElementById('FORM_VARIABLE').NUMBER_ASSOCIATION.value > 0)");
                pageController.Write("          {");
                pageController.Write("              return true;");
                pageController.Write("          }");
                pageController.Write("          else");
                pageController.Write("          {");
                pageController.Write("              if (document.getElementById('FORM_ITEMS').GROUP_ITEM.options.length > 0)");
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

                // Asks the parent's participant form to validate its own fields first. Only on
                // success does it mark the post as a save and submit. Otherwise it just closes
                // this dialog.
                pageController.Write("function verifOpener() {");
                pageController.Write("  if(window.parent.$WFD_SHOW_FORM_PART_DOC.verifParticipantInfoFromOpener())");
                pageController.Write("  {");
                pageController.Write("      document.getElementById('FORM_ITEMS').SAVE_REQUEST.value='Y';");
                // A multiple select posts only its selected options, so every entry in GROUP_ITEM
                // is selected before submitting. Without this the save would receive an empty or
                // partial list.
                pageController.Write("      selectAllListItem('GROUP_ITEM');");
                pageController.Write("      document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("  }");
                pageController.Write("  else");
                pageController.Write("  {");
                pageController.Write("      window.parent.$WFD_PARTICIPANT_LVL2.dialog('close');");
                pageController.Write("  }");
                pageController.Write("}");


                // Used instead of verifOpener for a coordinator participant with no coordinators.
                // It shows a message, then re-submits with QUERY set to
                // PROCESS_PARTICIPANT_COORDINATOR_LIST and the whole selection posted.
                pageController.Write("function openCoordWin(){");
                pageController.Write("  alert( ");
                // Labels are hex-formatted like the participant values, because they are placed
                // inside JavaScript string literals.
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ErrorNoCoordForUserCoordinator")) + "\" , ");
                pageController.Write("      \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowDesignTitleDialogError")) + "\" , ");
                pageController.Write("      function() { ");
                pageController.Write("          document.getElementById('FORM_ITEMS').QUERY.value = 'PROCESS_PARTICIPANT_COORDINATOR_LIST';");
                pageController.Write("          selectAllListItem('GROUP_ITEM');");
                pageController.Write("          document.getElementById('FORM_ITEMS').submit();");
                pageController.Write("      }");
                pageController.Write("  );");
                pageController.Write("}");




                // Fonction de template
                pageController.Write("function init() {");
                // With a massive directory the available list starts empty, so focus goes straight
                // to the search field.
                if (massiveGroup)
                {
                    pageController.Write("document.getElementById('FORM_ITEMS').FILTER_VALUE.focus();");
                }
                pageController.Write("}");

                pageController.Write("</script>");
                pageController.Write("</head>");
                // A restricted manager gets no onload handler. init and the Save button state are
                // never run, and the button itself is not rendered.
                pageController.Write((restrictManagerGlobalParticipant
                    ? "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\">"
                    : "<body class=\"AdminDialogPage DialogWithHeaderBodyFooter\" onload=\"init(); document.getElementById('FORM_ITEMS').UPDATE.disabled = !IsRecordable();\">"));


                // Formulaire pour conserver l'information en variable pour l'action de reassign action
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_VARIABLE\" action=\"" + pageController.ScriptPath + "\">", false);
                // FORM_VARIABLE only holds values read by IsRecordable. The JavaScript shown here
                // never submits it.
                pageController.RegisterHiddenField("ID_PARTICIPANT_TYPE", pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty));
                pageController.RegisterHiddenField("NUMBER_ASSOCIATION", objPartiDesignMgr.CountAssociationFromParticipant(HTTP_ID_PARTICIPANT,"GROUPS"));
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", web_csrfToken);
                pageController.Write("</form>");

                
                                
                // Formulaire des données
                pageController.Write("<form style=\"margin:0px\" id=\"FORM_ITEMS\" method=\"POST\"  action=\"" + pageController.ScriptPath + "\" onsubmit=\"return getSelectedListItems('GROUP_ITEM');\">", false);
                // FORM_ITEMS carries every field from the earlier participant step forward, so the
                // final save post still has the name, description, role, scope and rights.
                pageController.RegisterHiddenField("QUERY", pageController.GetHttpParameter("QUERY", string.Empty));
                // SAVE_REQUEST is always false in this branch, so the posted id is re-emitted. A
                // new participant keeps -1 and is created on save, rather than reusing the
                // identifier generated for this render.
                pageController.RegisterHiddenField("ID_PARTICIPANT", (HTTP_SAVE_REQUEST ? HTTP_ID_PARTICIPANT : pageController.GetInt32HttpParameter("ID_PARTICIPANT", -1)));
                pageController.RegisterHiddenField("ID_PROCESS", HTTP_ID_PROCESS);
                pageController.RegisterHiddenField("ID_FOLDER", HTTP_ID_FOLDER);
                pageController.RegisterHiddenField("VIEW", HTTP_VIEW);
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
                pageController.RegisterHiddenField("COMMENTS_PERMISSIONS", HTTP_COMMENTS_PERMISSIONS);
                pageController.RegisterHiddenField("DATASOURCE_QUERY", HTTP_DATASOURCE_QUERY);
                // Posted empty on ordinary submits. verifOpener sets it to Y before a save.
                pageController.RegisterHiddenField("SAVE_REQUEST", string.Empty);
                pageController.RegisterHiddenField("FILTERED", "Y");
                // Passes the CANVAS_FLASH opener forward so the save response knows to call back
                // into the parent list.
                pageController.RegisterHiddenField("WINDOW_OPENER", (HTTP_ESIGNATURE_OPENER ? "CANVAS_FLASH" : string.Empty));
                pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", web_csrfToken);


                pageController.Write("<div class=\"DivContentBodyWrapper NoHeader DynamicHeight\">");
                pageController.Write("<div class=\"DivContentBody DynamicHeight\">");

    
                // select filter Directory
                pageController.Write("<table class=\"ContentFilter\" cellspacing=\"0\" cellpadding=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">",false);
                // Outside massive mode, changing the directory runs the search at once. In massive
                // mode the user has to press the filter button.
                pageController.Write((!massiveGroup ? "<select style=\"width:200px; margin-left:0px;\" id=\"FILTER_DIRECTORY\" name=\"FILTER_DIRECTORY\" onchange=\"groupSearch();\" class=\"Select\">" : 
                    "<select style=\"width:200px; margin-left:0px;\" id=\"FILTER_DIRECTORY\" name=\"FILTER_DIRECTORY\" class=\"Select\">"),false);
                // The first option has an empty value and means all directories.
                pageController.Write("<option value=\""+string.Empty+"\">" + pageController.GetLabel("UserSelectMainPanelBodyFormDirectory") + "</option>",false);
                // The directory options are selected against the posted FILTER_DIRECTORY, so a
                // re-rendered page keeps the chosen directory.
                pageController.BuildSelectOptions(
                    objPartiDesignMgr.GetDirectories(
                        new string[] { "*" },
                        null, 
                        null ).Tables[0],
                        "ID_DIRECTORY",
                        "DIRNAME",
                        pageController.GetHttpParameter("FILTER_DIRECTORY", string.Empty)
                    );
                pageController.Write("</select>",false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                


                pageController.Write("<script>");

                // Posts QUERY=SEARCH_GROUPS_LIST with the directory and the filter text to this
                // same script, parses the reply as JSON with a GROUPS array of ID_GROUP and
                // GROUPNAME, and rebuilds the available list from it.
                pageController.Write("function groupSearch() {");
                // The filter text is converted to upper case before it is sent.
                pageController.Write("  var filterValue = $('#FILTER_VALUE').val().toUpperCase();");
                pageController.Write("  var directoryId = $('#FILTER_DIRECTORY').val();");
                pageController.Write("  $('.SearchAjaxIndicator').show();");
                pageController.Write("  $.ajax({");
                pageController.Write("      method: 'POST',");
                pageController.Write("      url: '" + pageController.ScriptPath  + "',");
                pageController.Write("      data: {");
                pageController.Write("          ID_DIRECTORY: directoryId,");
                pageController.Write("          QUERY: 'SEARCH_GROUPS_LIST',");
                pageController.Write("          FILTER_VALUE: filterValue");
                pageController.Write("      }");
                pageController.Write("  }).done(function(msg) {");
                pageController.Write("      $('#SelectAvailable').html('');");
                pageController.Write("      $('.SearchAjaxIndicator').hide();");
                // Each option's label is set through jQuery's text property, so group names are
                // inserted as text rather than as markup.
                pageController.Write("      var jsondata = JSON.parse(msg);");
                pageController.Write("      $.each(jsondata.GROUPS, function (i, item) {");
                pageController.Write("          $('#SelectAvailable').append($('<option>', { ");
                pageController.Write("              value: item.ID_GROUP,");
                pageController.Write("              text : item.GROUPNAME");
                pageController.Write("          }));");
                pageController.Write("       });");
                pageController.Write("  });");
                // Returning false cancels the submit that the filter button or Enter key would
                // otherwise trigger.
                pageController.Write("  return false;");
                pageController.Write("}");

                pageController.Write("</script>");

                pageController.Write("<tr class=\"RowSpacer\"><td></td></tr>");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">",false);
                // The previous filter value is HTML-encoded before it is placed into the value
                // attribute.
                pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_VALUE\" name=\"FILTER_VALUE\" value=\""+pageController.Server.HtmlEncode(HTTP_FILTER_VALUE)+"\"></input>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">",false);
                pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ParticipantFormHeaderFilterOkButton") + "\" onkeypress=\"if(event.keyCode == 13){ return groupSearch(); }\" onclick=\"return groupSearch();\">");
                pageController.Write("</td>");
                pageController.Write("<td class=\"Cell\">",false);
                pageController.Write("<img src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\" class=\"SearchAjaxIndicator\"/>",false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");

                pageController.Write("<div class=\"ContentBodyNoBorder DynamicHeight TwoFilter\" >");
                pageController.Write("<table  cellpadding=\"0\" cellspacing=\"0\">");

                // Titre
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">",false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormAvailable"), false);
                pageController.Write("</span>",false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel\">&nbsp;</td>");
                pageController.Write("<td class=\"CellLabel CellLabelPaddingBottom DynamicHeight\">",false);
                pageController.Write("<span class=\"Label\">", false);
                pageController.Write(pageController.GetLabel("GroupSelectMainPanelBodyFormSelected"), false);
                pageController.Write("</span>",false);
                pageController.Write("</td>");
                pageController.Write("</tr>");


                // Les listes
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">",false);
                // LIST_ITEM holds the available groups. Double-click adds the chosen groups unless
                // the manager is restricted.
                pageController.Write("<select id=\"SelectAvailable\" class=\"SelectAvailable DynamicHeight\" multiple=\"multiple\" size=\"12\" name=\"LIST_ITEM\"" + (restrictManagerGlobalParticipant ? string.Empty : " ondblclick=\"addParticipantItem();\"") + ">",false);

                
              
                // Null in massive mode, which leaves the available list empty until a search fills
                // it.
                if (dstGroups != null)
                {
                    xmlSelectAvailable = dstGroups.Tables["GROUPS"].DefaultView.GetEnumerator();

                    while (xmlSelectAvailable.MoveNext())
                    {
                        DataRowView row = (DataRowView)xmlSelectAvailable.Current;
                        intIdGroup = DataAccess.GetInt32FieldValue(row, "ID_GROUP");
                        strGroupName = DataAccess.GetStringFieldValue(row, "GROUPNAME");
                        // The group id becomes the option value that addItemToList carries into
                        // GROUP_ITEM, and therefore the value that the save splits on commas.
                        pageController.Write("<option value=\"" + intIdGroup.ToString() + "\">" + pageController.Server.HtmlEncode(strGroupName) + "</option>",false);
                    }
                }
                
                pageController.Write("</select>",false);
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellButtonTransfer\">",false);
                pageController.Write("<div class=\"SwitchButtonsWrapperV\">");
                // Both transfer buttons are disabled for a restricted manager, matching the
                // missing double-click handlers.
                pageController.Write("<input class=\"SwitchButton\" type=\"button\" name=\"RIGHT\" onclick=\"addParticipantItem();\" value=\"&gt;&gt;\"" + (restrictManagerGlobalParticipant ? " disabled=\"disabled\"" : string.Empty) + "></input>&nbsp;",false);
                pageController.Write("<input class=\"SwitchButton\" name=\"LEFT\" type=\"button\" onclick=\"removeParticipantItem();\" value=\"&lt;&lt;\"" + (restrictManagerGlobalParticipant ? " disabled=\"disabled\"" : string.Empty) + "></input>",false);
                pageController.Write("</div>");
                pageController.Write("</td>");
                pageController.Write("<td class=\"CellLabel WithTwoSelectBox DynamicHeight\">",false);
                pageController.Write("<select class=\"SelectSelected\" size=\"12\" multiple=\"multiple\" name=\"GROUP_ITEM\"" + (restrictManagerGlobalParticipant ? string.Empty : " ondblclick=\"removeParticipantItem();\"") + ">",false);
                
                // When the try block succeeds, dstMapPart has been set by one of its two branches,
                // and its GROUPS table is read here.
                xmlSelectSelected = dstMapPart.Tables["GROUPS"].DefaultView.GetEnumerator();
                while (xmlSelectSelected.MoveNext())
                {
                    DataRowView row = (DataRowView)xmlSelectSelected.Current;
                    intIdGroup = DataAccess.GetInt32FieldValue(row, "ID_GROUP");
                    strGroupName = DataAccess.GetStringFieldValue(row, "GROUPNAME");
                    string strDirName = DataAccess.GetStringFieldValue(row, "DIRNAME");
                    // Both the group name and the directory name are HTML-encoded here.
                    pageController.Write("<option value=\"" + intIdGroup.ToString() + "\">" + pageController.Server.HtmlEncode(strGroupName) + " (" + pageController.Server.HtmlEncode(strDirName) + ")</option>",false);
                }

                pageController.Write("</select>",false);
                pageController.Write("</td>");
                pageController.Write("</tr>");
                pageController.Write("</table>");
                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("</div>");
                pageController.Write("<table class=\"Footer\" cellpadding=\"0\" cellspacing=\"0\">");
                pageController.Write("<tr class=\"Row\">");
                pageController.Write("<td class=\"Cell\">",false);
                // Closes the parent's dialog without saving anything.
                pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonClose") + "\" onclick=\" window.parent.$WFD_PARTICIPANT_LVL2.dialog('close'); \"></input>",false);
                if (!restrictManagerGlobalParticipant)
                {
                    // A COORDINATOR participant that is new or has no coordinators gets
                    // openCoordWin. Every other case goes through verifOpener.
                    pageController.Write("<input class=\"Button\" type=\"button\" name=\"UPDATE\" value=\"" + pageController.GetLabel("GroupSelectFooterButtonSave") + "\" onclick=\"" +
                        ((pageController.GetHttpParameter("ID_PARTICIPANT_TYPE", string.Empty) == "COORDINATOR" &&  (participantCreationMode || objPartiDesignMgr.CountCoordinatorsFromParticipant(HTTP_ID_PARTICIPANT) == 0))
                            ? "openCoordWin();"
                            : "verifOpener();")
                    + "\"></input>",false);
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
