/*
 * Handles every post from the process definition pages: creating a definition from a packaged
 * template, creating, updating, duplicating, versioning, deleting one process and deleting a
 * comma-separated selection. Request values are read first. Access and license checks follow, then
 * existence, name-uniqueness, activation and deletion checks, each of which writes an error and
 * returns. Template creation goes through the XPDL import. A single delete calls DeleteProcess
 * directly. Every other save edits one WFPROCESS row, linked rows renamed with the process and the
 * web form directory inside one transaction. A successful request ends with a hidden form that
 * posts itself back to the script, to the process list or the definition form.
 */
using System;
using System.IO;
using System.Data;
using System.Web.UI;
using System.Xml;
using Selnotec.My.Convertion;
using Selnotec.Security;
using Selnotec.My.Data;
using Selnotec.My.IO;
using Selnotec.Workflow.Processes.Design;
using Selnotec.My.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using System.Collections;

using Selnotec.Web.UI;
namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ProcessDefinitionPages
    {
        /// <summary>
        /// Which operation runs is chosen by request flags and by ID_PROCESS: a missing or negative
        /// id means a new definition, and any id above -1 means an existing one. The template
        /// branch is tested before all other operations and returns on its own. A bulk delete skips
        /// the whole row-editing section and goes straight to the redirect. A failure inside the
        /// transaction ends the response, so no redirect form is written after it.
        /// </summary>
        public static void Save(PageController pageController)
        {
            string sOldStatus = null;
            string sOldName = null;
            bool bOldStoreInDb = false;
            bool bUpdateStorageMethod = false;
            DataSet dsProcess = null;
            DataRow drProcess = null;
            // A missing or unparsable id gives -1, which both bNewDefinition and bIsReadOnly below
            // derive from.
            int iId = pageController.GetInt32HttpParameter("ID_PROCESS", -1);
            string sName = pageController.GetHttpParameter("NAME", string.Empty);
            // An empty name is kept as is and is never passed to EncodeName.
            if ((!string.IsNullOrEmpty(sName)))
            {
                // The name is encoded before any comparison, so the uniqueness checks, the rename
                // and the stored NAME all use the encoded form.
                sName = Helper.EncodeName(sName, true, null, pageController.AdministrationRestrictNamesToAnsi);
            }
            string sDescription = pageController.GetHttpParameter("DESCRIPTION");
            int iVersion = pageController.GetInt32HttpParameter("VERSION", -1);
            int iIdFolder = pageController.GetInt32HttpParameter("ID_FOLDER", -1);
            string sStatus = pageController.GetHttpParameter("ID_PROCESS_STATUS", string.Empty);
            int iDurationLimit = pageController.GetInt32HttpParameter("LIMIT", -1);
            string sDurationUnit = pageController.GetHttpParameter("ID_DURATION_UNIT");
            bool bArchiveActivityResult = (pageController.GetHttpParameter("ARCHIVE_ACTIVITY_RESULT") == "Y");
            bool bNotifyComplete = (pageController.GetHttpParameter("NOTIFY_COMPLETE") == "Y");
            // HELP is HTML-decoded before storage, so an entity such as "&amp;" is saved as "&".
            string sHelp = pageController.Server.HtmlDecode(pageController.GetHttpParameter("HELP", string.Empty));
            string sHelpLink = pageController.GetHttpParameter("HELP_LINK", string.Empty);
            string sHelpMail = pageController.GetHttpParameter("HELP_MAIL", string.Empty);
            // The id as posted is kept here because iId is replaced by a new counter value for
            // new, duplicated and versioned processes; the XPDL copy and the related-data
            // duplication still read from the source id.
            int iSourceId = iId;
            bool bWorkingHour = (pageController.GetHttpParameter("DURATION_WORKHOUR") == "Y");
            bool bSub = (pageController.GetHttpParameter("SUBFLOW") == "Y");
            string sAccessLevel = pageController.GetHttpParameter("ACCESSLEVEL", string.Empty);
            // With no value posted the bulk delete flag defaults to "N" and is off.
            string sMultiRequest = pageController.GetHttpParameter("MULTI_DEL_REQUEST", "N");
            bool bRelDataStoreInDB = (pageController.GetHttpParameter("RELDATA_STOREINDB") == "Y");
            bool bUseBuiltInWebForm = (pageController.GetHttpParameter("BUILTIN_FORM") == "Y");
            string sProcessTemplateFolder = pageController.GetHttpParameter("PROCESS_TEMPLATE_FOLDER", string.Empty);
            string sProcessTemplateFileName = pageController.GetHttpParameter("PROCESS_TEMPLATE", string.Empty);
            // A non-administrator must be a process folder manager, belong to the managers of the
            // target folder and, for an existing process, also belong to the managers of the
            // folder that process lies in.
            if ((!(pageController.CurrentUserIdentity.IsAdministrator)))
            {
                // an existing process must also lie in a folder the user manages
                if ((!(pageController.CurrentUserIdentity.IsProcessFolderManager & pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(iIdFolder)
                    & (iId <= -1 || pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).GetProcessFolderIdentifier(iId))))))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
                    return;
                }
            }
            // Sub-processes are refused on the Express and Standard editions. With no license
            // properties loaded this check is skipped.
            if ((bSub & !(pageController.LicenseProperties == null)))
            {
                if ((pageController.LicenseProperties.Edition == LicenseProperties.Editions.Express | pageController.LicenseProperties.Edition == LicenseProperties.Editions.Standard))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseStd001"));
                    return;
                }
            }
            // Storing related data in the database is accepted only on the EmbeddedWindows, None,
            // EmbeddedWindows6 and Clients editions; every other edition gets the LicenseAdv002
            // error. A null license skips the check.
            if ((bRelDataStoreInDB & !(pageController.LicenseProperties == null)))
            {
                if ((pageController.LicenseProperties.Edition != LicenseProperties.Editions.EmbeddedWindows))
                {
                    if ((pageController.LicenseProperties.Edition != LicenseProperties.Editions.None))
                    {
                        if ((pageController.LicenseProperties.Edition != LicenseProperties.Editions.EmbeddedWindows6))
                        {
                            if ((pageController.LicenseProperties.Edition != LicenseProperties.Editions.Clients))
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("LicenseErrorTitle"), pageController.GetLabel("LicenseAdv002"));
                                return;
                            }
                        }
                    }
                }
            }
            // Stays true unless a plain update asks for a storage change that
            // IsProcessDataStorageChangeAllowed refuses; the redirect then carries a warning
            // field.
            bool bProcessDataStorageChangeIsAllowed = true;
            ProcessDefinitionsManager processDefinition = new ProcessDefinitionsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessXpdlManager processXpdl = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FavoritesManager favoriteProcessDefinition = new FavoritesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
            // keyedListReadOnly is passed empty to GetProcess, while keyedListUpdateAll collects
            // the per-table filters used to find rows linked by name during a rename.
            KeyedList keyedListReadOnly = new KeyedList();
            KeyedList keyedListUpdateAll = new KeyedList();
            bool bDeleteMultiRequest = sMultiRequest == "Y";
            bool bDuplicateRequest = pageController.GetHttpParameter("DUPLICATE_REQUEST") == "Y";
            bool bDeleteRequest = pageController.GetHttpParameter("DEL_REQUEST") == "Y";
            bool bVersionRequest = pageController.GetHttpParameter("VERSION_REQUEST") == "Y";
            // For a new definition iId is negative and is passed as such to the existence checks
            // until a counter value replaces it.
            bool bNewDefinition = iId <= -1;
            bool bIsReadOnly = iId > -1;
            // The header is written only after the access and license checks, so those earlier
            // errors are written before any page header.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessDefinitionPageTitle"), true);

            // Creation of a process from a template. Redirect to the form view once the template is imported.
            if ((!string.IsNullOrEmpty(sProcessTemplateFolder) && !string.IsNullOrEmpty(sProcessTemplateFileName)))
            {
                // Uniqueness is checked within the posted version and excludes the posted id; for
                // a new process the id is -1, so every process of that version is compared.
                filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", iId, ComparisonOperators.NotEqual));
                filterCriteriaCollection.Add(new FilterCriteria("VERSION", iVersion, ComparisonOperators.Equal));
                if ((processDefinition.ProcessNameExists(sName, filterCriteriaCollection)))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessActivation"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueProcessName")));
                    return;
                }

                // The template package is resolved under the template path for the user's
                // language, then the posted folder and file name.
                string imagePackageFilename = Helper.GetProcessesTemplatePathWithUserLanguage(pageController) + "/" + sProcessTemplateFolder + "/" + sProcessTemplateFileName;
                // A missing package stops the request with the full resolved path in the message.
                if ((!File.Exists(imagePackageFilename)))
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessActivation"), "File not found: " + imagePackageFilename);
                    return;
                }

                var xmlProcess = new XmlDocument();
                xmlProcess.Load(imagePackageFilename);

                // Form values travel in the import parameters table so the import can apply them
                // to the created process; SUBFLOW and ACCESSLEVEL are re-read here with defaults
                // of "N" and "PUBLIC".
                var processAttributes = new Hashtable();
                processAttributes.Add("NAME", sName);
                processAttributes.Add("DESCRIPTION", sDescription);
                processAttributes.Add("ID_PROCESS_STATUS", sStatus);
                processAttributes.Add("SUBFLOW", pageController.GetHttpParameter("SUBFLOW", "N"));
                processAttributes.Add("ACCESSLEVEL", pageController.GetHttpParameter("ACCESSLEVEL", "PUBLIC"));
                processAttributes.Add("LIMIT", pageController.GetInt32HttpParameter("LIMIT", -1));
                processAttributes.Add("ID_DURATION_UNIT", pageController.GetHttpParameter("ID_DURATION_UNIT", string.Empty));
                processAttributes.Add("DURATION_WORKHOUR", pageController.GetHttpParameter("DURATION_WORKHOUR", "N"));
                processAttributes.Add("NOTIFY_COMPLETE", pageController.GetHttpParameter("NOTIFY_COMPLETE", "N"));
                processAttributes.Add("ARCHIVE_ACTIVITY_RESULT", pageController.GetHttpParameter("ARCHIVE_ACTIVITY_RESULT", "N"));
                processAttributes.Add("RELDATA_STOREINDB", pageController.GetHttpParameter("RELDATA_STOREINDB", "N"));
                processAttributes.Add("HELP", sHelp);
                processAttributes.Add("HELP_LINK", sHelpLink);
                processAttributes.Add("HELP_MAIL", sHelpMail);
                
                Hashtable results;
                try
                {
                    // Hashtable.Add throws on a duplicate key, and this call sits inside the try,
                    // so such a failure is shown as an activation error.
                    processAttributes.Add("Settings", pageController.Settings);
                    // The process id is -1, merge, global participant, missing users and version
                    // number are all off, and adding the current user to the participant is on.
                    results = processXpdl.ImportProcessFromXpdl(
                                                    iIdFolder, 
                                                    -1, 
                                                    iVersion, 
                                                    false, 
                                                    xmlProcess, 
                                                    false, 
                                                    false, 
                                                    false, 
                                                    true, 
                                                    pageController.CurrentUserIdentity, 
                                                    pageController.Settings, 
                                                    Helper.GetImportXpdlLabels(pageController), 
                                                    pageController.PortalDefaultProcessDataColumnSize, 
                                                    pageController.AdministrationRestrictNamesToAnsi, 
                                                    pageController.ApplicationDefaultProcessDataFileStorageMethod, 
                                                    pageController.Server.MapPath("~/WfApps/WebForms"), 
                                                    processAttributes
                                                        );

                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessActivation"), ex.Message);
                    return;
                }
                    
                // The Error text is split at its first period: the part before is the title and
                // the rest the description, so "Import failed.Bad node" gives "Import failed" and
                // "Bad node".
                if (results.Contains("Error"))
                {
                    pageController.WriteErrorMessage(results["Error"].ToString().Substring(0, results["Error"].ToString().IndexOf(".", StringComparison.Ordinal)), results["Error"].ToString().Substring(results["Error"].ToString().IndexOf(".", StringComparison.Ordinal) + 1));
                    return;
                }
                
                // The redirect opens the definition form on the id and version returned by the
                // import, with the list state carried over.
                pageController.Write("<body>");
                pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
                pageController.RegisterHiddenField("QUERY", "PROCESS_DEFINITION_FORM");
                pageController.RegisterHiddenField("ID_FOLDER", iIdFolder);
                // These values come straight from the import result table under ID_PROCESS and
                // VERSION.
                pageController.RegisterHiddenField("ID_PROCESS", results["ID_PROCESS"]);
                pageController.RegisterHiddenField("VERSION", results["VERSION"]);
                pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY"));
                pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDERBY"));
                pageController.RegisterHiddenField("ABSOLUTE_PAGE", pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1));
                pageController.RegisterHiddenField("PARENT_PAGE", pageController.GetInt32HttpParameter("PARENT_PAGE", 1));
                pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
                pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
                pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
                pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
                pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
                pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
                pageController.Write("</form>");
                pageController.Write("<script>");
                pageController.Write("  document.getElementById('FORM_REDIR').submit();");
                pageController.Write("</script>");
                pageController.Write("</body>");
                pageController.Write("</html>");
                return;
            }
            // Stops a new definition when a process with that id and version is already stored.
            if ((bNewDefinition & processDefinition.ProcessExists(iId, iVersion)))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleRecordExist"), pageController.GetLabel("ErrorDescriptionRecordExist", "process name"));
                return;
            }
            // An existing process, or one named in a single delete, that can no longer be found is
            // reported as deleted.
            if (((bIsReadOnly | bDeleteRequest) & !(processDefinition.ProcessExists(iId, iVersion))))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeleted"), pageController.GetLabel("ErrorDescriptionDeleted"));
                return;
            }
            // The same uniqueness filter as for templates; deletions, duplicates and versions skip
            // it because they remove the row or generate a new name or version.
            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", iId, ComparisonOperators.NotEqual));
            filterCriteriaCollection.Add(new FilterCriteria("VERSION", iVersion, ComparisonOperators.Equal));
            if ((!(bDeleteRequest | bDuplicateRequest | bVersionRequest) & processDefinition.ProcessNameExists(sName, filterCriteriaCollection)))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessActivation"), pageController.GetLabel("ErrorDescriptionNotUniqueRecord", pageController.GetLabel("ErrorTitleNotUniqueProcessName")));
                return;
            }
            // Saving with status ACTIVE requires the definition validator to pass. Duplicates and
            // versions skip this, since their status is forced to DEV further down.
            if (((!(bDuplicateRequest | bVersionRequest | bDeleteRequest)) && (sStatus == "ACTIVE" && !(new ProcessDefinitionValidator(pageController.Settings, iId).IsDefinitionValid()))))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessActivation"), pageController.GetLabel("ErrorDescriptionProcessActivation"));
                return;
            }
            //  prevents to delete linked instances 
            if (((bDeleteRequest) && (!(processDefinition.IsProcessDeletionAllowed(iId)))))
            {
                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                return;
            }
            // Bulk Delete Modifcation
            if ((bDeleteMultiRequest))
            {
                // Deal with multiple deletion request (triggered from the ProcessList page
                var processIds = pageController.GetHttpParameter("SELECTION", string.Empty).Split(Convert.ToChar(","));
                // Entries that are not integers are skipped without an error, so "12,abc,15"
                // deletes 12 and 15. The first id that is missing or not deletable stops the loop
                // with an error, and ids earlier in the list have already been deleted by then.
                foreach (var processId in processIds)
                {
                    if (ConvertHelper.IsInt32(processId))
                    {
                        var id = Convert.ToInt32(processId);
                        if ((processDefinition.ProcessExists(id)))
                        {
                            // Ensure that no process are bound to this process. Mandatory due to the fact that admin allowed to delete all process within the db
                            if ((processDefinition.IsProcessDeletionAllowed(id)))
                            {
                                // Each deletion is made directly, outside any transaction opened
                                // by this method.
                                processDefinition.DeleteProcess(id, false, pageController.Server.MapPath("~/WfApps/WebForms"), pageController.Settings, pageController.CurrentUserIdentity);
                            }
                            else
                            {
                                pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletionNotAllowed"), pageController.GetLabel("ErrorDescriptionDeletionNotAllowed"));
                                return;
                            }
                        }
                        else
                        {
                            pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleDeletion"), pageController.GetLabel("ErrorDescriptionDeleted"));
                            return;
                        }
                    }
                }
            }
            else if ((!(bNewDefinition)))
            {
                try
                {
                    // Only the WFPROCESS table of this process is loaded; if that fails an error
                    // is written and any dataset is disposed before returning.
                    dsProcess = processDefinition.GetProcess(iId, null, new[] {"WFPROCESS"}, keyedListReadOnly);
                }
                catch (Exception ex)
                {
                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
                    if ((dsProcess != null))
                    {
                        dsProcess.Dispose();
                    }
                    return;
                }
                // The first row is taken as the process row, and its old status, name and storage
                // flag are kept for the status, rename and storage comparisons below.
                drProcess = dsProcess.Tables["WFPROCESS"].Rows[0];
                sOldStatus = DataAccess.GetStringFieldValue(drProcess, "ID_PROCESS_STATUS");
                sOldName = DataAccess.GetStringFieldValue(drProcess, "NAME");
                bOldStoreInDb = (DataAccess.GetStringFieldValue(drProcess, "RELDATA_STOREINDB", "N") == "Y");
            }
            else
            {
                // The empty dataset supplies the WFPROCESS table into which the new row is added.
                dsProcess = processDefinition.GetEmptyProcess();
            }
            // A bulk delete has already done its work, so only the redirect follows.
            if (!bDeleteMultiRequest)
            {
                if (((bNewDefinition | bDuplicateRequest | bVersionRequest)))
                {
                    // New, duplicated and versioned processes get a fresh row, and the loaded
                    // source row is left as it was.
                    drProcess = dsProcess.Tables["WFPROCESS"].NewRow();
                }
                if ((bDeleteRequest))
                {
                    // A single delete also receives the web forms path, and it runs without the
                    // transaction used by saves.
                    processDefinition.DeleteProcess(iId, false, pageController.Server.MapPath("~/WfApps/WebForms"), pageController.Settings, pageController.CurrentUserIdentity);
                }
                else
                {
                    // Update code - Adds support for Definition data storage process location attribute
                    processDefinition.BeginTransaction();
                    try
                    {
                        // Remove and create options
                        if ((sOldStatus == "ACTIVE") || (sOldStatus == "ARCHIVE"))
                        {
                            // Moving from ACTIVE or ARCHIVE back to TEST or DEV removes the
                            // process delegations.
                            if (sStatus == "TEST" || sStatus == "DEV")
                            {
                                processDefinition.DeleteProcessDelegations(iId);
                            }
                        }
                        // Update the preceding active version and duplicate its delegations
                        if ((sStatus == "ACTIVE") && (sOldStatus != "ACTIVE"))
                        {
                            // On activation, favourites pointing to the currently active process
                            // of this name move to this id when that id is non-zero and marked
                            // favourite. The preceding active process is then updated and its
                            // delegations duplicated.
                            int iActiveProcessId = favoriteProcessDefinition.GetActiveProcessId(iId, sName);
                            if (favoriteProcessDefinition.IsProcessFavorite(iActiveProcessId) && iActiveProcessId != 0)
                            {
                                favoriteProcessDefinition.UpdateFavoriteProcess(iId, iActiveProcessId);
                            }
                            processDefinition.UpdatePrecedingActiveProcess(iId, sName);
                            processDefinition.DuplicateProcessDelegations(iId, sName);
                        }
                        // perform rename
                        if ((!bNewDefinition && !(processDefinition.IsProcessReadOnly(iId))))
                        {
                            // A rename applies only to an existing process that is not read-only
                            // and whose encoded name differs from the stored one.
                            if ((sOldName != sName))
                            {
                                // Update linked ressources for process: WfActivity, Wfcounter and UsersPRef and Definition Data
                                filterCriteriaCollection = new FilterCriteriaCollection();
                                // Selects the other versions sharing the old name, so every
                                // version is renamed; the current row is renamed later through
                                // drProcess.
                                filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS", iId, ComparisonOperators.NotEqual));
                                filterCriteriaCollection.Add(new FilterCriteria("NAME", sOldName, ComparisonOperators.Equal));
                                keyedListUpdateAll.Add("WFPROCESS", filterCriteriaCollection);
                                
                                // Update linked sub-processes
                                filterCriteriaCollection = new FilterCriteriaCollection();
                                // Activities that call this process as a sub-process by its old
                                // name.
                                filterCriteriaCollection.Add(new FilterCriteria("SUBPROCESS", sOldName, ComparisonOperators.Equal));
                                keyedListUpdateAll.Add("WFACTIVITY", filterCriteriaCollection);
                                
                                // Update linked counters
                                filterCriteriaCollection = new FilterCriteriaCollection();
                                filterCriteriaCollection.Add(new FilterCriteria("ID_COUNTER", sOldName, "ID_COUNTER", ComparisonOperators.Equal));
                                keyedListUpdateAll.Add("WFCOUNTER", filterCriteriaCollection);
                                
                                // Update linked UserPref - Not dependant on version
                                filterCriteriaCollection = new FilterCriteriaCollection();
                                filterCriteriaCollection.Add(new FilterCriteria("USERS_PREFS_NAME", sOldName, "NAME", ComparisonOperators.Equal));
                                // The four filters are keyed by table name, and one GetProcess
                                // call fetches every matching row.
                                keyedListUpdateAll.Add("USERS_PREFS", filterCriteriaCollection);
                                // The id -1 leaves the load to the filters in keyedListUpdateAll;
                                // the resulting tables are edited in memory and saved in one
                                // update call.
                                DataSet dsLinkedRessources = processDefinition.GetProcess(-1, null, new[] {"WFACTIVITY", "WFCOUNTER", "USERS_PREFS"}, keyedListUpdateAll);

                                // Handle updated in C# rather than using ID to prevent db recurring update (stack overflow)
                                foreach (DataRow dr in dsLinkedRessources.Tables["WFPROCESS"].Rows)
                                {
                                    // Every other version of the process takes the new name.
                                    dr["NAME"] = sName;
                                }

                                foreach (DataRow dr in dsLinkedRessources.Tables["WFACTIVITY"].Rows)
                                {
                                    // Sub-process references switch to the new name.
                                    dr["SUBPROCESS"] = sName;
                                }

                                foreach (DataRow dr in dsLinkedRessources.Tables["WFCOUNTER"].Rows)
                                {
                                    // Backup compatibility with prior to 2.3 definition
                                    if (dr["ID_COUNTER"].ToString() == sOldName)
                                    {
                                        dr["ID_COUNTER"] = sName;
                                    }
                                    else
                                    {
                                        // A counter id equal to the old name becomes the new name;
                                        // otherwise the old-name prefix is replaced and the suffix
                                        // kept, so with old "Order" and new "Sales", "OrderX1"
                                        // becomes "SalesX1".
                                        dr["ID_COUNTER"] = sName + dr["ID_COUNTER"].ToString().Substring(sOldName.Length);
                                    }
                                }

                                foreach (DataRow dr in dsLinkedRessources.Tables["USERS_PREFS"].Rows)
                                {
                                    // Replace the process name preceding the .COL.ORDER suffix
                                    if (dr["NAME"].ToString().Length >= sOldName.Length + ".COL.ORDER".Length)
                                    {
                                        dr["NAME"] = dr["NAME"].ToString().Substring(0, dr["NAME"].ToString().Length - (sOldName.Length + ".COL.ORDER".Length)) + sName + ".COL.ORDER";
                                    }
                                }

                                // The linked-row changes are written inside the open transaction,
                                // so a later failure rolls them back too.
                                processDefinition.UpdateProcess(dsLinkedRessources);
                                dsLinkedRessources.Dispose();
                            }

                        }
                        // Insert Columns information
                        if ((bNewDefinition | bDuplicateRequest | bVersionRequest))
                        {
                            // Use this later in order to maintain Db consistency
                            iId = processDefinition.GetWfCounter("WFPROCESS.ID_PROCESS");
                            // From here iId is the new id, so the update date, the storage
                            // migration, related-data duplication and built-in form creation all
                            // target the new process.
                            drProcess["ID_PROCESS"] = iId;
                            if ((bDuplicateRequest))
                            {
                                // A duplicate takes a generated name from the copy count and the
                                // old name, so a count of 2 and "Order" give "COPY2_Order"; the
                                // posted name is replaced.
                                sName = "COPY" + processDefinition.CountProcessCopy(sOldName) + "_" + sOldName;
                                // Names longer than 64 characters roll the transaction back and
                                // stop before anything is written.
                                if (sName.Length > 64)
                                {
                                    processDefinition.RollBackTransaction();
                                    pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleProcessNameLengthExceeds"), pageController.GetLabel("ErrorDescriptionProcessNameLengthExceeds"));
                                    return;
                                }
                            }
                            // 1st version is always 1
                            if ((bNewDefinition))
                            {
                                // A new definition starts at version 1 whatever VERSION was
                                // posted.
                                iVersion = 1;
                            }
                            if ((bVersionRequest | bDuplicateRequest))
                            {
                                // For a duplicate this uses the generated copy name, and for a new
                                // version the posted name.
                                iVersion = processDefinition.GetNewVersionIdentifier(sName);
                            }
                            drProcess["VERSION"] = iVersion;
                        }
                        // Ensure new feature in the version 2.2 is correctly initiated
                        if (((bNewDefinition | bDuplicateRequest)) && (processDefinition.CountProcessCounter(sName) == 0))
                        {
                            // Create the empty counter counter starting by 1 and containing no maximum value for this process counter
                            processDefinition.AddProcessCounter(sName);
                        }
                        // Definition fields are written when the process is not read-only, and
                        // always for duplicates and versions.
                        if (((!(processDefinition.IsProcessReadOnly(iId)) | bDuplicateRequest | bVersionRequest)))
                        {
                            drProcess["NAME"] = sName;
                            drProcess["ID_FOLDER"] = iIdFolder;
                            drProcess["DESCRIPTION"] = sDescription;
                            // A limit of zero or less, including the -1 default for a missing
                            // value, is stored as null.
                            if (iDurationLimit > 0)
                            {
                                drProcess["LIMIT"] = iDurationLimit;
                            }
                            else
                            {
                                drProcess["LIMIT"] = DBNull.Value;
                            }
                            drProcess["ID_DURATION_UNIT"] = sDurationUnit;
                            drProcess["DURATION_WORKHOUR"] = (bWorkingHour ? "Y" : "N");
                            drProcess["NOTIFY_COMPLETE"] = (bNotifyComplete ? "Y" : "N");
                            drProcess["SUBFLOW"] = (bSub ? "Y" : "N");
                            // An empty access level is stored as PUBLIC.
                            drProcess["ACCESSLEVEL"] = (sAccessLevel != string.Empty ? sAccessLevel : "PUBLIC");
                            drProcess["BUILTIN_FORM"] = (bUseBuiltInWebForm ? "Y" : "N");
                            // Keep track of the actual XPDL definition of the source process
                            drProcess["XPDL_WF"] = processDefinition.GetXpdlField(iSourceId);
                        }
                        // An empty status is stored as null; otherwise duplicates and new versions
                        // start in DEV, whatever status was posted.
                        if (sStatus != string.Empty)
                        {
                            if ((bDuplicateRequest | bVersionRequest))
                            {
                                drProcess["ID_PROCESS_STATUS"] = "DEV";
                            }
                            else
                            {
                                drProcess["ID_PROCESS_STATUS"] = sStatus;
                            }
                        }
                        else
                        {
                            drProcess["ID_PROCESS_STATUS"] = DBNull.Value;
                        }
                        // Empty help text, link and mail are each stored as null rather than as an
                        // empty string.
                        if (sHelp != string.Empty)
                        {
                            drProcess["HELP"] = sHelp;
                        }
                        else
                        {
                            drProcess["HELP"] = DBNull.Value;
                        }
                        if (sHelpLink != string.Empty)
                        {
                            drProcess["HELP_LINK"] = sHelpLink;
                        }
                        else
                        {
                            drProcess["HELP_LINK"] = DBNull.Value;
                        }
                        if (sHelpMail != string.Empty)
                        {
                            drProcess["HELP_MAIL"] = sHelpMail;
                        }
                        else
                        {
                            drProcess["HELP_MAIL"] = DBNull.Value;
                        }
                        // The archive flag is written in every save, read-only or not.
                        drProcess["ARCHIVE_ACTIVITY_RESULT"] = (bArchiveActivityResult ? "Y" : "N");
                        // STD 5.5
                        if ((bNewDefinition))
                        {
                            drProcess["RELDATA_STOREINDB"] = (bRelDataStoreInDB ? "Y" : "N");
                        }
                        else if ((((bDuplicateRequest | bVersionRequest))))
                        {
                            drProcess["RELDATA_STOREINDB"] = (bOldStoreInDb ? "Y" : "N");
                        }
                        else
                        {
                            // Check if the storage method has been modified.
                            bOldStoreInDb = DataAccess.GetStringFieldValue(drProcess, "RELDATA_STOREINDB", "N") == "Y";
                            // When the change is refused the stored flag stays as it was, and the
                            // redirect shows a warning.
                            if (bOldStoreInDb != bRelDataStoreInDB)
                            {
                                // Update requested. Check if any other version of the current process is using data file.
                                bProcessDataStorageChangeIsAllowed = processDefinition.IsProcessDataStorageChangeAllowed(iId);
                                if (bProcessDataStorageChangeIsAllowed)
                                {
                                    drProcess["RELDATA_STOREINDB"] = (bRelDataStoreInDB ? "Y" : "N");
                                    bUpdateStorageMethod = true;
                                }
                            }
                        }
                        // Creation and update audit fields get the same UTC time and the current
                        // user, and only new rows get them.
                        if (((bNewDefinition | bDuplicateRequest | bVersionRequest)))
                        {
                            drProcess["DATE_CREATION"] = DateTime.UtcNow;
                            drProcess["ID_USER_CREATION"] = pageController.CurrentUserIdentity.UserId;
                            drProcess["DATE_UPDATE"] = DateTime.UtcNow;
                            drProcess["ID_USER_UPDATE"] = pageController.CurrentUserIdentity.UserId;
                            // Added to the WfProcess table, DataRow containing the value of the current process definition
                            dsProcess.Tables["WFPROCESS"].Rows.Add(drProcess);
                        }
                        // Update Process Data
                        processDefinition.UpdateProcess(dsProcess);
                        // The update date is recorded against iId, which is the new id for created
                        // rows.
                        processDefinition.UpdateDateProcessUpdate(iId, pageController.CurrentUserIdentity);
                        // STD 5.5 - In cas where Updating the process store mechanism is requested, let's proceed to the migration
                        if (bUpdateStorageMethod)
                        {
                            // The data storage migration runs only after the row holding the new
                            // flag has been saved, within the same transaction.
                            processDefinition.UpdateProcessDataStorageMethod(iId, bRelDataStoreInDB);
                        }
                        //  STD 5.5 - Update related process data depending on the version control option that is chosen by the user.
                        // Version Control automatically increment the version number of the process, while Duplicate allows to create a process with a different name and bIsNew flag to visualize/edit this process's properties
                        if ((bDuplicateRequest | bVersionRequest))
                        {
                            // Related data of the source process is copied to the new id.
                            processDefinition.DuplicateProcessRelatedData(iId, iSourceId, pageController.Settings);
                        }
                        // Perform real rename on disk
                        if ((!(bNewDefinition) && !(bDuplicateRequest) && sOldName != sName))
                        {
                            // The web form directory is renamed only for an existing process whose
                            // name changed and that is not a duplicate, and only when the old
                            // directory exists.
                            string sPath = pageController.Server.MapPath("~/WfApps/WebForms");

                            DirectoryInfo dirProcess = new DirectoryInfo(sPath + "/" + sOldName);

                            if ((dirProcess.Exists))
                            {
                                try
                                {
                                    Selnotec.Workflow.Processes.Design.Helper.RenameDirectory(sPath + "/" + sOldName, sPath + "/" + sName);
                                }
                                catch
                                {
                                    // A failed rename is rethrown with a labelled message, so the
                                    // catch below rolls back the database changes.
                                    throw new Exception(pageController.GetLabel("ErrorDescriptionUnableRenameProcess", sOldName));
                                }
                            }
                        }
                        // Database changes and the directory rename are committed together; the
                        // built-in form steps that follow run after the commit.
                        processDefinition.CommitTransaction();
                        // Create default built-In form data
                        if ((bUseBuiltInWebForm))
                        {
                            // Existing FORM_HTML content is reused; without it the default HTML
                            // form template is taken.
                            string sHtmlFormDataContent = processDefinition.GetProcessDataFile(iId, "FORM_HTML", pageController.Settings);
                            if (sHtmlFormDataContent == null)
                            {
                                sHtmlFormDataContent = Helper.GetDefaultHtmlFormTemplateContent(pageController);
                            }
                            // Four process data entries are created: the HTML form file, form
                            // data, form archive and a text draft flag starting at "N".
                            Helper.CreateProcessData(pageController, iId, "FORM_HTML", "Form", "FILE", true, false, sHtmlFormDataContent, "text/html", "HTML Form", "html");
                            Helper.CreateProcessData(pageController, iId, "FORM_DATA", "Form data", "FILE", false, false, null, null, null, null);
                            Helper.CreateProcessData(pageController, iId, "FORM_ARCHIVE", "Form archive", "FILE", false, true, null, null, null, null);
                            Helper.CreateProcessData(pageController, iId, "FORM_DRAFT", "Form draft", "TEXT", false, false, "N", null, null, null);
                            // Create application directory and specific resources also for Advanced Server Edition & MC
                            ProcessFormManager processForm = new ProcessFormManager(iId, pageController.DatabaseProviderName, pageController.DatabaseConnectionString, pageController.Settings);
                            // The form application is created under the web forms directory for
                            // the saved process id.
                            processForm.CreateApplication(pageController.Server.MapPath("~/WfApps/WebForms"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure rolls the transaction back, writes the message and ends the
                        // response, so the redirect form below is never written.
                        processDefinition.RollBackTransaction();
                        pageController.WriteErrorMessage(pageController.GetLabel("ErrorDescriptionSaveProcess"), ex.Message);
                        pageController.Response.End();
                    }
                    finally
                    {
                        if ((dsProcess != null))
                        {
                            // The finally block disposes the process dataset on success and on
                            // failure alike.
                            dsProcess.Dispose();
                        }
                    }
                }
            }
            pageController.Write("<body>");
            pageController.Write("<form style=\"margin:0px\" method=\"post\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">", false);
            // Deletions return to the process list; every other save returns to the definition
            // form for the saved id, which for created rows is the new id.
            pageController.RegisterHiddenField("QUERY", ((bDeleteRequest | bDeleteMultiRequest) ? "PROCESS_LIST" : "PROCESS_DEFINITION_FORM"));
            pageController.RegisterHiddenField("ID_FOLDER", iIdFolder);
            pageController.RegisterHiddenField("ID_PROCESS", iId);
            // The version is the one just assigned for new, duplicated and versioned processes, or
            // the posted one otherwise.
            pageController.RegisterHiddenField("VERSION", iVersion);
            pageController.RegisterHiddenField("SORTBY", pageController.GetHttpParameter("SORTBY"));
            pageController.RegisterHiddenField("ORDER", pageController.GetHttpParameter("ORDERBY"));
            pageController.RegisterHiddenField("ABSOLUTE_PAGE", pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1));
            pageController.RegisterHiddenField("PARENT_PAGE", pageController.GetInt32HttpParameter("PARENT_PAGE", 1));
            pageController.RegisterHiddenField("VIEW", pageController.GetHttpParameter("VIEW"));
            pageController.RegisterHiddenField("FILTER_STATUS", pageController.GetHttpParameter("FILTER_STATUS"));
            pageController.RegisterHiddenField("FILTER_FIELD", pageController.GetHttpParameter("FILTER_FIELD"));
            pageController.RegisterHiddenField("PROCESS_FILTER_FIELD", pageController.GetHttpParameter("PROCESS_FILTER_FIELD"));
            pageController.RegisterHiddenField("FILTER_VALUE", pageController.GetHttpParameter("FILTER_VALUE"));
            pageController.RegisterHiddenField("PROCESS_FILTER_VALUE", pageController.GetHttpParameter("PROCESS_FILTER_VALUE"));
            pageController.RegisterHiddenField("FULL_SCREEN", pageController.GetHttpParameter("FULL_SCREEN"));
            if ((!bProcessDataStorageChangeIsAllowed))
            {
                // Added only when a requested storage change was refused, so the form can show the
                // warning.
                pageController.RegisterHiddenField("PROCESS_DATA_STORAGE_CHANGE_WARNING", "Y");
            }
            pageController.Write("</form>");
            pageController.Write("<script>");
            pageController.Write("      document.getElementById('FORM_REDIR').submit();");
            pageController.Write("</script>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }
    }
}
