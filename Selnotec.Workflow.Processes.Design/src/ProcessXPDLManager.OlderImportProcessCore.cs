/*
 * Imports a workflow process definition from XPDL text held in a property table. ImportProcessCore
 * unpacks the caller's options and parses the XML. It then resolves the target folder and the
 * existing process, by name or by id, and checks the action against the stored status and the
 * user's rights. The import itself runs inside a transaction on the process definitions manager
 * and is handed to the seventeen-parameter ImportProcessFromXPDL overload. The two shorter
 * overloads reach that same overload by filling in default arguments.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Provides API to the importation of a process from a XPDL workflow process description language document.
    /// </summary>
    public partial class ProcessXPDLManager
    {
        /// <summary>
        /// Returns the justification table from the import. Every failure is reported by throwing
        /// an Exception whose message is an Error text, and once the transaction has started any
        /// exception rolls it back before being rethrown. Folder id, process id and version use -1
        /// to mean not given.
        /// </summary>
        public Hashtable ImportProcessCore(Hashtable processProperties)
        {
            // Parameter extraction
            string action = Convert.ToString(processProperties[WorkflowsXMLAttribute.Action] ?? WFActions.Insert);
            // These direct casts unbox, so the IsGlobalParticipant, IsBusinessProcessExist,
            // FolderId, AddSelfToParticipant and OverwriteBehavior entries must be present and
            // hold exactly a bool or int. A missing entry fails with a NullReferenceException
            // rather than an Error message.
            bool isGlobalParticipant = (bool)processProperties[WorkflowsXMLAttribute.IsGlobalParticipant];
            // The IsBusinessProcessExist entry is read into isMissingUser, which is passed to the
            // import and may be cleared for folder managers below.
            bool isMissingUser = (bool)processProperties[WorkflowsXMLAttribute.IsBusinessProcessExist];
            int folderId = (int)processProperties[WorkflowsXMLAttribute.FolderId];
            string folderName = Convert.ToString(processProperties[WorkflowsXMLAttribute.FolderName]);
            string versionStatus = Convert.ToString(processProperties[ProcessDefinitionsXMLAttribute.ProcessStatusCode]);
            // Optional entries are guarded with Contains, so a missing id falls back to -1 and the
            // process is then looked up by name; a missing version means the lookup is not
            // narrowed by version.
            int processId = processProperties.Contains(ProcessDefinitionsXMLAttribute.Id) ? (int)processProperties[ProcessDefinitionsXMLAttribute.Id] : -1;
            int processVersion = processProperties.Contains(ProcessDefinitionsXMLAttribute.ProcessVersion) ? (int)processProperties[ProcessDefinitionsXMLAttribute.ProcessVersion] : -1;
            bool isImportProcessData = processProperties.Contains(WorkflowsXMLAttribute.LoadDefaultProcessData) ? (bool)processProperties[WorkflowsXMLAttribute.LoadDefaultProcessData] : false;
            bool isPrecedeActiveProcess = processProperties.Contains(WorkflowsXMLAttribute.IsPrecedeActiveProcess) ? (bool)processProperties[WorkflowsXMLAttribute.IsPrecedeActiveProcess] : false;
            // Defaults to true when absent, which lets an Insert whose name already exists adopt
            // the existing process instead of throwing at the name lookup.
            bool isMissingSimulatedWorkStation = processProperties.Contains(WorkflowsXMLAttribute.IsMissingSimulatedWorkStation) ? (bool)processProperties[WorkflowsXMLAttribute.IsMissingSimulatedWorkStation] : true;
            bool isMissingActivityForm = processProperties.Contains(WorkflowsXMLAttribute.IsMissingActivityForm) ? (bool)processProperties[WorkflowsXMLAttribute.IsMissingActivityForm] : true;
            string processName = processProperties.Contains(ProcessDefinitionsXMLAttribute.Name) ? Convert.ToString(processProperties[ProcessDefinitionsXMLAttribute.Name]) : string.Empty;
            bool addSelfToParticipant = (bool)processProperties[WorkflowsXMLAttribute.AddSelfToParticipant];
            int overwriteBehavior = (int)processProperties[WorkflowsXMLAttribute.OverwriteBehavior];
            string merge = Convert.ToString(processProperties[WorkflowsXMLAttribute.Merge]);
            string delimiter = Convert.ToString(processProperties[WorkflowsXMLAttribute.CustomDelimiter]);
            string delimiterExp = Convert.ToString(processProperties[WorkflowsXMLAttribute.CustomDelimiterExp]);
            // Must be present, since it is read for the manager restriction below and given to the
            // WorkflowsManager.
            WorkflowsProperties engineProcessProperties = (WorkflowsProperties)processProperties[WorkflowsXMLAttribute.EngineProcessProperties];
            string existingStatus = string.Empty;
            Hashtable xpdlPackage = (Hashtable)processProperties[WorkflowsXMLAttribute.XPDLPackage];
            // Collects the status and name labels passed into the import; it stays empty when
            // neither applies.
            Hashtable labelCollection = new Hashtable();
            KeyedList filterCriteriaParam = new KeyedList();
            // Assigned only on the permitted path, and every other path throws, so it is always
            // set at the return.
            Hashtable processJustification;
            WorkflowUserIdentity userIdentity = (WorkflowUserIdentity)processProperties[WorkflowsXMLAttribute.UserIdentity];
            XmlDocument xpdlDocument = new XmlDocument();

            // Load xpdl file (in xmldocument)
            if (processProperties[ProcessDefinitionsXMLAttribute.FilePath] != null)
            {
                try
                {
                    // Despite the key, the value is parsed as XML text with LoadXml and is not
                    // opened as a file. Any parse failure is reported with the same cannot-open
                    // error as a missing entry, without the parser's details.
                    xpdlDocument.LoadXml(processProperties[ProcessDefinitionsXMLAttribute.FilePath].ToString());
                }
                catch (Exception exception)
                {
                    throw new Exception(Error.ImportProcessXPDLCannotOpenFile);
                }
            }
            else
            {
                throw new Exception(Error.ImportProcessXPDLCannotOpenFile);
            }

            // All three managers are built on the same jm value.
            ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(jm);
            ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(jm);
            WorkflowsManager workflowsManager = new WorkflowsManager(jm, engineProcessProperties);

            if (!string.IsNullOrEmpty(versionStatus))
            {
                // Only the active, draft and method statuses become a status label, and any other
                // non-empty status is dropped. versionStatus itself is still compared with the
                // method status after the import.
                if (versionStatus == Constant.ActiveStatus || versionStatus == Constant.DraftStatus || versionStatus == Constant.MethodStatus)
                {
                    labelCollection.Add(ProcessDefinitionsDatabase.ProcessStatusCode, versionStatus);
                }
            }

            // Check that folder Id and folder name exist
            if (folderId != -1)
            {
                // An explicit folder id must still exist. Otherwise a non-empty folder name is
                // resolved to an id, where -1 means no such folder. With neither, folderId stays
                // -1 and may be filled from the existing process below.
                if (!processFoldersManager.ProcessFolderExists(folderId))
                {
                    throw new Exception(Error.ProcessFolderNoLongerExist);
                }
            }
            else if ((folderId == -1) && (!string.IsNullOrEmpty(folderName)))
            {
                folderId = processFoldersManager.GetFolderIdFromName(folderName);
                if (folderId == -1)
                {
                    throw new Exception(Error.ProcessFolderNoLongerExist);
                }
            }

            // Extract the process name from the XPDL package header
            if (action == WFActions.Insert)
            {
                // For Insert only, a caller-supplied name becomes a name label, while a missing
                // one is read from the name attribute of the package header. An Update without an
                // id must therefore carry the name in the properties.
                if (string.IsNullOrEmpty(processName))
                {
                    // Namespace insertion
                    XmlNamespaceManager xpdlNamespaceManager = new XmlNamespaceManager(xpdlDocument.NameTable);
                    // Registers the prefix so the XPath can address elements in the XPDL
                    // namespace.
                    xpdlNamespaceManager.AddNamespace(XPDLXmlTag.XPDLElement, WfXMLTag.NamespaceXpdl);
                    try
                    {
                        // Any failure here, including the header node not being found, becomes the
                        // invalid-name error.
                        processName = xpdlDocument.SelectSingleNode(WfXPath.XPDLPackagePackageHeaderNameXslElement, xpdlNamespaceManager).Attributes[DataAccessConstant.Name].Value;
                    }
                    catch (Exception exception)
                    {
                        throw new Exception(Error.XMLNotValidProcessName);
                    }
                }
                else
                {
                    labelCollection.Add(ProcessDefinitionsDatabase.Name, processName);
                }
            }

            // Either a name or an id is needed to identify the process; with neither, nothing can
            // be looked up.
            if (string.IsNullOrEmpty(processName) && (processId == -1))
            {
                throw new Exception(Error.ImportProcessOpenErrorInvalidArgument);
            }

            // The name lookup is used only when no id was given. An id, when present, wins in the
            // else branch even if a name is also known.
            if (!string.IsNullOrEmpty(processName) && processId == -1)
            {
                FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
                string[] dataColumn = new string[] { ProcessDefinitionsDatabase.Id, ProcessDefinitionsDatabase.FolderId, ProcessDefinitionsDatabase.ProcessStatusCode, ProcessDefinitionsDatabase.ProcessVersion };

                // Filter creation
                filterCriteria.Add(new FilterCriteria(ProcessDefinitionsDatabase.Name, processName, ComparisonOperators.Equal));
                // On Update with a known version the lookup is narrowed to that version; otherwise
                // every version with this name matches.
                if ((action == WFActions.Update && processVersion != -1))
                {
                    filterCriteria.Add(new FilterCriteria(ProcessDefinitionsDatabase.ProcessVersion, processVersion, ComparisonOperators.Equal));
                }

                filterCriteriaParam.Add(DataAccessConstant.TableNameFilter, filterCriteria);
                DataSet processDefinitionDs = processDefinitionsManager.GetProcess(-1, dataColumn, null, filterCriteriaParam);
                DataView dataView = (processDefinitionDs.Tables[DataAccessConstant.TableNameFilter]).DefaultView;
                ((DataView)dataView).Sort = ProcessDefinitionsDatabase.ProcessVersion + Constant.Comma + ProcessDefinitionsDatabase.ProcessStatusCode;
                DataTable table = ((DataView)dataView).ToTable();

                if (table.Rows.Count > 0)
                {
                    // An Insert whose name already exists is refused only when the
                    // simulated-workstation flag is explicitly false. With the default true it
                    // falls through and takes the existing process id.
                    if ((action == WFActions.Insert) && (!isMissingSimulatedWorkStation))
                    {
                        throw new Exception(Error.ImportProcessSelectADifferentProcessVersionNumber);
                    }
                    else
                    {
                        // If the process exist in the right folder
                        DataRow datarowProcessDefinition = table.Rows[0];
                        processId = DataAccess.GetInt32FieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.Id, -1);
                        // Only Update reads back the version and status, so the status check
                        // further down sees the stored status. For Insert, existingStatus stays
                        // empty.
                        if ((action == WFActions.Update))
                        {
                            processVersion = DataAccess.GetInt32FieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.ProcessVersion, -1);
                            existingStatus = DataAccess.GetStringFieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.ProcessStatusCode, string.Empty);
                        }

                        // The stored folder is used only when the caller supplied neither a folder
                        // id nor a resolvable folder name.
                        if (folderId == -1)
                        {
                            folderId = DataAccess.GetInt32FieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.FolderId, -1);
                        }
                    }
                }
                else
                {
                    // With no match, Insert creates a new process and so needs a folder, while
                    // Update has nothing to overwrite.
                    if ((action == WFActions.Insert))
                    {
                        if ((folderId == -1))
                        {
                            throw new Exception(Error.ImportProcessFolderRequiredToInsertNewProcess);
                        }
                    }
                    else
                    {
                        throw new Exception(Error.ProcessNotFound);
                    }
                }
            }
            else if (processId != -1)
            {
                // Extract the information about the process
                string[] dataColumn = new string[] { ProcessDefinitionsDatabase.FolderId, ProcessDefinitionsDatabase.ProcessStatusCode, ProcessDefinitionsDatabase.Name, ProcessDefinitionsDatabase.ProcessVersion };
                // Looks the process up by its id in the same result table name used for the name
                // lookup.
                DataSet processDefinitionDs = processDefinitionsManager.GetProcess(dataColumn, processId, DataAccessConstant.TableNameFilter);
                if ((processDefinitionDs.Tables[DataAccessConstant.TableNameFilter].Rows.Count > 0))
                {
                    DataRow datarowProcessDefinition = processDefinitionDs.Tables[DataAccessConstant.TableNameFilter].Rows[0];
                    if ((action == WFActions.Update))
                    {
                        processVersion = DataAccess.GetInt32FieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.ProcessVersion, -1);
                        // A missing status reads as null here, whereas the name branch defaults to
                        // an empty string.
                        existingStatus = DataAccess.GetStringFieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.ProcessStatusCode, null);
                    }

                    // The stored name replaces any name from the properties, so the follow-up
                    // calls after the import use the database name.
                    processName = DataAccess.GetStringFieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.Name, null);

                    if ((folderId == -1))
                    {
                        folderId = DataAccess.GetInt32FieldValue(datarowProcessDefinition, ProcessDefinitionsDatabase.FolderId, -1);
                    }
                }
                else
                {
                    throw new Exception(Error.ProcessNotFound);
                }
            }

            // Check that the process being overwritten is not an active process or a method
            if (action == WFActions.Update)
            {
                // Overwriting an active process or a method is refused before any permission check
                // or transaction begins.
                if ((existingStatus == Constant.ActiveStatus) || (existingStatus == Constant.MethodStatus))
                {
                    throw new Exception(Error.ImportProcessMethodNameClash);
                }
            }

            // Administrators may import into any folder, and folder managers only into folders
            // they are members of as managers.
            if (userIdentity.IsAdministrator || (userIdentity.IsProcessFolderManager && userIdentity.IsMemberOfProcessFolderManager(folderId)))
            {
                // Set options
                if (userIdentity.IsProcessFolderManager)
                {
                    isGlobalParticipant = false; // Manager can't set global
                    // Missing-user is cleared only when the engine restricts managers from
                    // modifying global participants, while global-participant is always forced off
                    // for a manager.
                    if (engineProcessProperties.AdministrationRestrictManagerToModifyGlobalParticipant)
                    {
                        isMissingUser = false; // manager can't modify global
                    }
                }
                // Everything from the import to the preceding-active update runs in one
                // transaction. Any exception inside, including the thrown Errors text, rolls it
                // back and is rethrown, and the commit happens only after the try block completes.
                processDefinitionsManager.BeginTransaction();
                try
                {
                    // Resolves to the seventeen-parameter overload that the forwarding overloads
                    // below also end in. The returned table carries either an Errors entry or the
                    // new process Id.
                    processJustification = ImportProcessFromXPDL(folderId, processId, processVersion, isPrecedeActiveProcess, xpdlDocument, isGlobalParticipant, isMissingUser, isImportProcessData, isMissingActivityForm, userIdentity, merge, xpdlPackage, overwriteBehavior, addSelfToParticipant, delimiter, delimiterExp, labelCollection);
                    if (!(processJustification.Contains(DocumentBasic.Errors)))
                    {
                        // Direct unbox, so the Id entry must be an int whenever no Errors entry
                        // exists.
                        int newProcessId = (int)processJustification[ProcessDefinitionsDatabase.Id];

                        // Only a method-status import does follow-up work. CheckProcessDefinition
                        // runs on the original processId, while the active-process calls use the
                        // newly created id.
                        if (versionStatus == Constant.MethodStatus)
                        {
                            KeyedList canDelete = new KeyedList();
                            canDelete = workflowsManager.CheckProcessDefinition(processId, userIdentity.LanguageCode);
                            // A Column entry with at least one item blocks the method import. An
                            // empty Column entry does nothing, and only a result without a Column
                            // entry leads to updating the preceding active process.
                            if (canDelete.Contains(DataAccessConstant.Column))
                            {
                                if (((ArrayList)canDelete[DataAccessConstant.Column]).Count > 0)
                                {
                                    throw new Exception(Error.ProcessMethodCannotBePreceded + versionStatus + Error.WorkItemAssociated);
                                }
                            }
                            else
                            {
                                // When an active process exists for the new id, the preceding
                                // active process is updated and delegations are duplicated, both
                                // keyed by the process name resolved above.
                                if (processDefinitionsManager.ActiveProcessExists(newProcessId))
                                {
                                    processDefinitionsManager.UpdatePrecedingActiveProcess(newProcessId, processName);
                                    processDefinitionsManager.DuplicateDelegation(newProcessId, processName);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Turns the import's Errors entry into an exception, so the catch below
                        // rolls back anything the import wrote.
                        throw new Exception(processJustification[DocumentBasic.Errors].ToString());
                    }
                }
                catch
                {
                    processDefinitionsManager.RollBackTransaction();
                    throw;
                }
                processDefinitionsManager.CommitTransaction();
            }
            else
            {
                // Users who are neither administrators nor managers of the target folder get a
                // not-allowed error, and no transaction has been opened at that point.
                throw new Exception(Error.BasicLoginActionNotAllowed);
            }
            // Reached only after a successful commit.
            return processJustification;
        }

        public Hashtable ImportProcessFromXPDL(int folderID, int parentProcessId, int parentVersion, bool isMerge, XmlDocument xpdlDocument, bool isGlobalParticipant, bool isMissingUser, bool isProcessVersionNumber, bool addSelfToParticipant, WorkflowUserIdentity userIdentity, string engineDataSetPath, Hashtable labelCollection, int portalDefaultProcessDataColumnSize, bool administrationRestrictNamesToAnsi)
        {
            // Fills in Constant.FileSystem as the file storage method and a null web forms path,
            // then forwards to the overload below.
            return ImportProcessFromXPDL(folderID, parentProcessId, parentVersion, isMerge, xpdlDocument, isGlobalParticipant, isMissingUser, isProcessVersionNumber, addSelfToParticipant, userIdentity, engineDataSetPath, labelCollection, portalDefaultProcessDataColumnSize, administrationRestrictNamesToAnsi, Constant.FileSystem, null);
        }

        public Hashtable ImportProcessFromXPDL(int folderID, int parentProcessId, int parentVersion, bool isMerge, XmlDocument xpdlDocument, bool isGlobalParticipant, bool isMissingUser, bool isProcessVersionNumber, bool addSelfToParticipant, WorkflowUserIdentity userIdentity, string engineDataSetPath, Hashtable labelCollection, int portalDefaultProcessDataColumnSize, bool administrationRestrictNamesToAnsi, string applicationDefaultProcessDataFileStorageMethod, string applicationWebFormsPath)
        {
            // Adds an empty Hashtable as the final argument and forwards to the
            // seventeen-parameter overload.
            return ImportProcessFromXPDL(folderID, parentProcessId, parentVersion, isMerge, xpdlDocument, isGlobalParticipant, isMissingUser, isProcessVersionNumber, addSelfToParticipant, userIdentity, engineDataSetPath, labelCollection, portalDefaultProcessDataColumnSize, administrationRestrictNamesToAnsi, applicationDefaultProcessDataFileStorageMethod, applicationWebFormsPath, new Hashtable());
        }
    }
}
