using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Selnotec.Workflow.Processes.Design
{
    public partial class ProcessXPDLManager
    {
        /// <summary>
        /// On success the returned hashtable holds the new process identifier, its version number,
        /// its saved name and its run-in-portal flag. On a failure inside the main try block it
        /// holds only the error message under WF_MESSAGE_BOX_OUT_PARAM_MESSAGE, so callers must
        /// check for that key rather than rely on an exception. A parentProcessId of -1 means a
        /// brand new process. Any other value makes the import a version of that process; with
        /// isMerge set, the parent is deleted first and its name and parentVersion are reused.
        /// Exceptions raised while patching headers or checking tool applications happen before the
        /// try block, so they reach the caller unwrapped.
        /// </summary>
        public Hashtable ImportProcessFromXPDL(int folderId, int parentProcessId, int parentVersion, bool isMerge, XmlDocument xpdlDocument, bool isGlobalParticipant, bool isMissingUser, bool isProcessVersionNumber, bool addSelfToParticipant, WorkflowUserIdentity userIdentity, string engineDataSetPath, Hashtable labelCollection, int portalDefaultProcessDataColumnSize, bool administrationRestrictNamesToAnsi, string applicationDefaultProcessDataFileStorageMethod, string applicationWebFormsPath, Hashtable processInfo)
        {
            // private data.
            string processName = null;
            // Assigned only when no parent process is given, to the name left after encoding and
            // de-duplication. It becomes the returned process name, the key for the process
            // counter, and the subflow name used when an activity calls this same process.
            string processNameSave = null;
            string processCategories = null;
            string participantType = null;
            string participantName = null;
            string participantOriginalName = null;
            string participantScope = null;
            string participantUsers = null;
            string participantGroups = null;
            string participantDirectories = null;
            string participantCoordinators = null;
            string dataType = null;
            string toolApplicationId = null;
            string subProcessName = null;
            string activityName = null;
            string parentProcessName = null;
            string parentSubProcess = null;
            string parentAccessLevel = null;
            string subProcess = null;
            string accessLevel = null;
            // The process name before encoding and de-duplication, assigned only in the no-parent
            // branch. Each subflow id is compared with it to recognise an activity that calls the
            // process being imported.
            string originalProcessName = null;
            string dataName = null;
            string parameterValueType = null;
            string parameterValue = null;
            string parameterName = null;
            string parameterDataType = null;
            // WEB_FLAG_YES means file initial values are stored as bytes in the dataset value row;
            // any other value means they are written to a file on disk. It is decided once for the
            // whole process and copied into every dataset row.
            string processDataStorageMethod = null;
            string fileNameExtension = null;
            // Identifier of the new process, taken from the WFCounter table; every row written by
            // this method carries it.
            int processIdentifier = 0;
            int processVersion = 0;
            // Stays 0 until the participant loop, so the first GetParticipant call asks for a
            // participant that does not exist and yields an empty dataset to fill.
            int participantIdentifier = 0;
            int parentParticipantIdentifier = 0;
            // Position of each member row within its participant. It continues from GetMaptoNumber
            // for a reused global participant, restarts at 1 for a new one, and rises by one for
            // every member row added.
            int mapNumber = 0;
            int processDataIdentifier = 0;
            int dataIdentifier = 0;
            int activityIdentifier = 0;
            // Reused as a 1-based order counter by three stages: participant access rows, process
            // data properties and activity definitions. Each stage resets it before use.
            int sequenceNumber = 0;
            int subProcessId = 0;
            int accessRights = 0;
            // Scratch result of the various name-to-identifier lookups. A result of 0 means not
            // found, and every caller either skips the entry or falls back on 0.
            int foundIdentifier = 0;
            // Next identifier for a newly created participant. It rises once per participant node,
            // including nodes that reuse an existing global participant, so the allocated range
            // can contain gaps.
            int newParticipantIdentifier = 0;
            int numNotifyStep = 0;
            int globalParticipantCount = 0;
            // Single digit read from the package header; values below 5 trigger the CAP tool-agent
            // rewrite.
            int headerVersion = 0;
            int integerValue;
            int executionLimitNumber = 0;
            int subProcessVersion = 0;
            double doubleValue;
            bool isTool = false;
            bool isSubProcess = false;
            bool isInteractive = false;
            bool isProcessDataParameter = false;
            bool isRestricted = false;
            bool isSkippedParameter = false;
            // Becomes true once any tool-agent application has been renamed. Only then are
            // activity tool references rewritten to match.
            bool isCAPProc = false;
            // Drives the run-in-portal column, the web form detection during data import and the
            // form application build after commit.
            bool isProcessRunnableinPortal = false;
            byte[] bytes = null;
            // Set when the portal web form binary has content; one of the three conditions for
            // building the form application.
            bool hasWebFormContent = false;
            IEnumerator processCategoriesIterator = null;
            IEnumerator valuesIterator = null;
            // Maps each activity identifier to the notification nodes found under that activity.
            // The nodes are turned into rows only after every activity exists, because
            // notifications can target activities that appear later.
            Hashtable numNotifyStepForActivity = null;
            // Maps each XPDL activity id to the numeric activity identifier; used by linked
            // activities, notifications and transitions.
            Hashtable activityIdHT = null;
            // Reverse of activityIdHT, mapping identifier to XPDL id; used only to name the
            // activity in a notification error message.
            Hashtable activityNameHT = null;
            // Maps an application version value from the XPDL to its application identifier. It is
            // filled before the transaction and read when tool activities are stored.
            Hashtable applicationIDHT = null;
            // Translates XPDL data type names into internal data type codes. An unmapped name
            // yields null.
            Hashtable dataTypeHashtable = null;
            // Maps each XPDL participant id to the participant identifier, either a reused global
            // one or a newly created one. Restricted data, performers and notifications resolve
            // through it.
            Hashtable participantIdHT = null;
            // Maps each raw XPDL data field id to its process data identifier. Activity data,
            // limit data, parameters and notifications resolve through it.
            Hashtable processDataIdHT = null;
            // Translates XPDL execution frequency names into internal frequency codes for the
            // process-level limit.
            Hashtable executionFrequencyHashtable = null;
            // Maps an activity identifier to the XPDL id of the activity it links to. It is
            // resolved only after all activities have been saved.
            Hashtable linkedActivityHT = null;
            DataSet processDS = null;
            DataSet processCategoryDS = null;
            DataSet participantDS = null;
            DataSet processDataDS = null;
            DataSet activityDS = null;
            DataSet subProcessParameterDS = null;
            DataSet processTransitionDS = null;
            DataSet linkedActivityDS = null;
            DataRow row = null;
            DataRow processRow = null;
            List<int> parentUsers = null;
            List<int> parentGroups = null;
            List<int> parentDirectories = null;
            List<int> parentCoordinators = null;
            // The same object as the caller's xpdlDocument, not a copy, so the CAP rewrite and the
            // process option fix-ups below change the caller's document too.
            XmlDocument xpdlDocument2 = null;
            XmlDocument processXMLDocument = null;
            XmlNode formalParameterNode = null;
            XmlNode actualParameterNode = null;
            // Scratch node reused for nearly every single-node XPath query, so its value is
            // meaningful only until the next query.
            XmlNode xpdlExpresssionNode = null;
            XmlNode applicationNode = null;
            XmlNode xpdlWorkflowProcessHeaderNode = null;
            XmlNode extendedParameterNode = null;
            XmlNode xpdlPackageHeaderNode = null;
            XmlNodeList parameterNodeList = null;
            XmlNodeList formalParameterNodeList = null;
            XmlNodeList numNotifyStepNodeList = null;
            XmlNamespaceManager manager = null;
            ProcessDefinitionsManager processdefine = null;
            WorkflowDataSetsManager dataset = null;
            ParticipantsManager participantManager = null;
            // Attribute name/value pairs for the process option element created when the XPDL
            // lacks one.
            KeyedList attributeList = null;
            FilterCriteriaCollection filterCriteria = null;
            // Words passed to Helper.EncodeName when encoding process data names, so those names
            // are handled differently from participant and activity names, which are encoded with
            // null.
            KeyedList dataNameReserverWordList = null;

            // transaction management
            bool isActiveTrans = (jm.IsActiveTransaction == false);

            // All lookup tables are created per call, so identifiers from one import never carry
            // over into another.
            activityIdHT = new Hashtable();
            activityNameHT = new Hashtable();
            applicationIDHT = new Hashtable();
            linkedActivityHT = new Hashtable();
            dataTypeHashtable = new Hashtable();
            participantIdHT = new Hashtable();
            executionFrequencyHashtable = new Hashtable();
            processDataIdHT = new Hashtable();
            numNotifyStepForActivity = new Hashtable();
            attributeList = new KeyedList();

            // hashtable to return the process information
            Hashtable returnValue = new Hashtable();

            // The three managers all receive jm, the same object whose transaction this method
            // begins, commits and rolls back.
            processdefine = new ProcessDefinitionsManager(jm);
            dataset = new WorkflowDataSetsManager(jm);
            participantManager = new ParticipantsManager(jm);

            // Only an alias: every change made through xpdlDocument2 is visible in the caller's
            // document.
            xpdlDocument2 = xpdlDocument;
            processXMLDocument = new XmlDocument();
            // The namespace manager must share the document's name table so the prefixed XPath
            // queries below can resolve the XPDL namespace.
            manager = new XmlNamespaceManager(xpdlDocument2.NameTable);
            // Every XPath in this method uses this prefix. If the package uses a different
            // namespace URI, the queries match nothing, the process header is not found, and the
            // import fails with the missing-header message.
            manager.AddNamespace(Constants.XPDL_NAMESPACE_NAME,
                                 Constants.XPDL_NAMESPACE_URI);

            // initialize the data type hashtable.
            dataTypeHashtable.Add(Constants.XPDL_DATA_TYPE_STRING, Constants.DATA_TYPE_TEXT);
            // Hashtable.Add throws on a duplicate key, so the four source keys here must be
            // distinct or the call fails before any transaction starts.
            dataTypeHashtable.Add(Constants.XPDL_DATA_TYPE_INTEGER, Constants.DATA_TYPE_NUMERIC);
            // Datetime is keyed by the internal code itself, so a data field whose type already
            // uses that code maps to itself.
            dataTypeHashtable.Add(Constants.DATA_TYPE_DATETIME, Constants.DATA_TYPE_DATETIME);
            dataTypeHashtable.Add(Constants.XPDL_DATA_TYPE_BINARY, Constants.DATA_TYPE_FILE);

            // Translation table for the frequency attribute of the process execution limit. As
            // with the data types, the keys must be distinct or Add throws before the transaction.
            executionFrequencyHashtable.Add(Constants.XPDL_EXECUTION_FREQUENCY_ANY, Constants.EXECUTION_FREQUENCY_ANY);
            executionFrequencyHashtable.Add(Constants.XPDL_EXECUTION_FREQUENCY_INITIATOR, Constants.EXECUTION_FREQUENCY_INITIATOR);
            executionFrequencyHashtable.Add(Constants.XPDL_EXECUTION_FREQUENCY_PARTICIPANT, Constants.EXECUTION_FREQUENCY_PARTICIPANT);
            // This entry is keyed by the internal participant code and yields the instance code.
            // An already-converted participant value therefore does not map back to the
            // participant frequency.
            executionFrequencyHashtable.Add(Constants.EXECUTION_FREQUENCY_PARTICIPANT, Constants.EXECUTION_FREQUENCY_INSTANCE);
            executionFrequencyHashtable.Add(Constants.EXECUTION_FREQUENCY_FOLDER, Constants.EXECUTION_FREQUENCY_FOLDER);
            // A plain WEB_FLAG_YES as the frequency value maps to the all-executions code.
            executionFrequencyHashtable.Add(Constants.WEB_FLAG_YES, Constants.EXECUTION_FREQUENCY_ALL);

            // takes care of the old process definitions that have the CAP tool agent proc of version 2xx,
            // Just changes the version from 2xx to 6xx.
            xpdlPackageHeaderNode = xpdlDocument2.SelectSingleNode(Constants.XPDL_XPATH_PACKAGE_HEADER, manager);
            // The length check keeps Substring(12, 1) in range. A header of 13 characters or fewer
            // is left untouched and no rewrite happens.
            if (xpdlPackageHeaderNode != null && xpdlPackageHeaderNode.InnerText.Length > 13)
            {
                // Only the thirteenth character is read, as one digit. A non-digit there makes
                // TryParse fail and skips the whole rewrite.
                if (int.TryParse(xpdlPackageHeaderNode.InnerText.Substring(12, 1), out headerVersion))
                {
                    // Packages below 5 still carry the older CAP tool-agent ids, so their
                    // applications are renamed and their descriptions, type and version values
                    // replaced.
                    if (headerVersion < 5)
                    {
                        // Each tool-agent application node; a node without the id attribute throws
                        // here, before any transaction starts.
                        foreach (XmlNode node in xpdlDocument2.SelectNodes(Constants.XPDL_TOOL_AGENT_XPATH, manager))
                        {
                            // The id value is used both to test the CAP prefix and as the source
                            // of the characters kept after renaming.
                            string javaClassName = node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;

                            // Non-CAP tool agents are left as they are; only prefixed ids are
                            // rewritten.
                            if (javaClassName.StartsWith(Constants.CAP_TOOL_PROC_PREFIX))
                            {
                                // Keeps everything after the first six characters and puts
                                // CAP_TOOL_PROC in front. For example, a ten-character id keeps
                                // its last four characters behind the new prefix. Setting InnerXml
                                // on an attribute replaces its value.
                                node.Attributes[Constants.ID_XPDL_ATTRIBUTE].InnerXml = Constants.CAP_TOOL_PROC + javaClassName.Substring(6, javaClassName.Length - 6);
                                xpdlExpresssionNode = node.SelectSingleNode(Constants.DESCRIPTION_XPDL_TAG, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // The description is replaced with the one registered for
                                    // CAP_TOOL_PROC, so the imported text for the old application
                                    // is discarded.
                                    xpdlExpresssionNode.InnerText = GetApplicationDescription(Constants.CAP_TOOL_PROC);
                                }

                                xpdlExpresssionNode = node.SelectSingleNode(Constants.TYPE_EXTENDED_ATTRIBUTE_XPATH, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // The type extended attribute is forced to
                                    // CAP_APPLICATION_ARGV_0 so the renamed application is typed
                                    // consistently with the current CAP tool procedure.
                                    xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].InnerText = Constants.CAP_APPLICATION_ARGV_0;
                                }

                                xpdlExpresssionNode = node.SelectSingleNode(Constants.VERSION_XPDL_TAG, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // The version content becomes CAP_TOOL_PROC. This is the value
                                    // later looked up in applicationIDHT, so the rename must
                                    // happen before the existence check below.
                                    xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].InnerText = Constants.CAP_TOOL_PROC;
                                }

                                // Records that at least one application was renamed, so the
                                // activity references below need the same rename.
                                isCAPProc = true;
                            }
                        }

                        // Second pass: activity tool references still carry the old ids and must
                        // be renamed the same way, or the application lookup for tool activities
                        // would not find the renamed application.
                        if (isCAPProc)
                        {
                            // Each node matched by XPDL_EXTERNAL_PACKAGE_XPATH is checked; nodes
                            // whose id equals END are skipped.
                            foreach (XmlNode node in xpdlDocument2.SelectNodes(Constants.XPDL_EXTERNAL_PACKAGE_XPATH, manager))
                            {
                                if (node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value != Constants.END)
                                {
                                    // Nodes without a tool child are ignored; only a tool
                                    // reference that starts with the CAP prefix is rewritten.
                                    xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_TOOL_XPATH, manager);
                                    if (xpdlExpresssionNode != null)
                                    {
                                        string currentVersion = xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;

                                        if (currentVersion.StartsWith(Constants.CAP_TOOL_PROC_PREFIX))
                                        {
                                            // Applies the same transformation as for the
                                            // application id, so a reference and its application
                                            // end up identical.
                                            xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].InnerXml = Constants.CAP_TOOL_PROC + currentVersion.Substring(6, currentVersion.Length - 6);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // ensure that all tool agent applications exist.
            foreach (XmlNode node in xpdlDocument2.SelectNodes(Constants.XPDL_TOOL_AGENT_XPATH, manager))
            {
                // The version child holds the value used as the application key. A tool agent
                // without it throws here, outside the try block.
                xpdlExpresssionNode = node.SelectSingleNode(Constants.VERSION_XPDL_TAG, manager);
                // Each distinct application value is resolved once; repeated tool agents with the
                // same value skip the lookup.
                if (!applicationIDHT.Contains(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value))
                {
                    // An identifier of 0 means the application is not registered, so the import is
                    // refused before any transaction starts.
                    if (GetApplicationIdentifier(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value) != 0)
                    {
                        applicationIDHT.Add(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value, GetApplicationIdentifier(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value));
                    }
                    else
                    {
                        // Thrown before the transaction and outside the try block, so this reaches
                        // the caller as an exception instead of a message in the returned
                        // hashtable. The text puts the application value between two labels.
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2444]) + xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value + Convert.ToString(labelCollection[Constants.LABEL_SRV_2445]));
                    }
                }
            }

            // A transaction is begun only when none is active. If the caller already has one, this
            // method neither commits nor rolls it back, and leaves that to the caller.
            if (isActiveTrans)
            {
                // Everything written from here to the commit belongs to this one transaction.
                jm.BeginTransaction();
            }

            try
            {
                // process.
                xpdlWorkflowProcessHeaderNode = xpdlDocument2.SelectSingleNode(Constants.XPDL_PROCESS_HEADER_XPATH, manager);
                // Without a workflow process header nothing is imported, and the else branch
                // throws the missing-header message, which the catch turns into a rollback and a
                // returned message.
                if (xpdlWorkflowProcessHeaderNode != null)
                {
                    // Get a new WFCOUNTER from the WFCounter table.
                    processIdentifier = processdefine.GetWFCounter(Constants.WFCOUNTER_PROCESS);
                    // Loads the dataset for the freshly allocated id; it serves only as the
                    // container for the new row added further down.
                    processDS = processdefine.GetProcess(processIdentifier, null, null, null);

                    // A value of -1 means a standalone process; anything else imports a version of
                    // that parent.
                    if (parentProcessId != -1)
                    {
                        // Only the name, subprocess flag and access level of the parent are
                        // fetched. Rows[0] requires the parent to exist; a missing parent throws,
                        // which rolls the import back.
                        DataSet processInfoDS = processdefine.GetProcess(parentProcessId, new string[] { Constants.NAME_PROPERTY, Constants.SUBPROCESS_PROPERTY, Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY }, null, null);

                        // The parent's name becomes the name of the new row, so all versions share
                        // one process name.
                        parentProcessName = DataAccess.GetStringFieldValue(processInfoDS.Tables[Constants.PROCESS_DEFINITION_TABLE].Rows[0], Constants.NAME_PROPERTY);
                        parentSubProcess = DataAccess.GetStringFieldValue(processInfoDS.Tables[Constants.PROCESS_DEFINITION_TABLE].Rows[0], Constants.SUBPROCESS_PROPERTY);
                        parentAccessLevel = DataAccess.GetStringFieldValue(processInfoDS.Tables[Constants.PROCESS_DEFINITION_TABLE].Rows[0], Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY);
                        // The parent values are copied into locals, so the dataset can be released
                        // at once.
                        processInfoDS.Dispose();

                        // Only a merge deletes the parent; a plain version import keeps the parent
                        // and adds a new version beside it.
                        if (isMerge)
                        {
                            // When merging, the parent definition is deleted before the
                            // replacement is written. The new row then takes the parent's name and
                            // parentVersion.
                            processdefine.DeleteProcess(parentProcessId, isMerge, engineDataSetPath, applicationWebFormsPath);
                        }
                    }

                    // The row is filled field by field below and added to the table only after the
                    // stored XPDL has been prepared.
                    processRow = processDS.Tables[Constants.PROCESS_DEFINITION_TABLE].NewRow();
                    // The key of the new row is the WFCounter value, not anything taken from the
                    // XPDL.
                    processRow[Constants.ID_FIELD] = processIdentifier;
                    // The target folder comes from the caller, not from the package.
                    processRow[Constants.PROCESS_DEF_FOLDER_ID_PROPERTY] = folderId;
                    // processInfo override rule used for most header fields: a key that is present
                    // with a non-empty value wins; otherwise the XPDL value or a default is used.
                    if (processInfo.Contains(Constants.PROCESS_DEF_ALLOWED_EXECUTION_PER_INITIATOR_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_ALLOWED_EXECUTION_PER_INITIATOR_PROPERTY])))
                    {
                        processRow[Constants.PROCESS_DEF_ALLOWED_EXECUTION_PER_INITIATOR_PROPERTY] = Convert.ToString(processInfo[Constants.PROCESS_DEF_ALLOWED_EXECUTION_PER_INITIATOR_PROPERTY]);
                    }
                    else
                    {
                        // Without an override, initiators may run the process multiple times.
                        processRow[Constants.PROCESS_DEF_ALLOWED_EXECUTION_PER_INITIATOR_PROPERTY] = Constants.PROCESS_DEF_ALLOWED_EXECUTION_MULTIPLE;
                    }

                    // The subprocess flag may come from processInfo or the XPDL. If neither
                    // supplies it, subProcess stays null.
                    if (processInfo.Contains(Constants.SUBPROCESS_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.SUBPROCESS_PROPERTY])))
                    {
                        subProcess = Convert.ToString(processInfo[Constants.SUBPROCESS_PROPERTY]);
                    }
                    else
                    {
                        // Read from the header's subprocess extended attribute.
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_SUBPROCESS_XPATH, manager);
                        if (xpdlExpresssionNode != null && xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value != null)
                        {
                            subProcess = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                    }

                    // The access level follows the same override rule as the subprocess flag.
                    if (processInfo.Contains(Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY])))
                    {
                        accessLevel = Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY]);
                    }
                    else
                    {
                        // Without an override, the access level is read directly from an attribute
                        // of the process header; a missing attribute throws and rolls the import
                        // back.
                        accessLevel = xpdlWorkflowProcessHeaderNode.Attributes[Constants.XPDL_ACCESS_LEVEL_ATTRIBUTE].Value;
                    }

                    // parentProcessName is non-null only when a parent was loaded, so this
                    // separates version imports from new processes.
                    if (parentProcessName != null)
                    {
                        // A version always keeps the parent's name; any name in processInfo or the
                        // XPDL is ignored on this path.
                        processRow[Constants.NAME_PROPERTY] = parentProcessName;

                        // A plain version import picks a new version number, while a merge reuses
                        // the parent's.
                        if (!isMerge)
                        {
                            xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_VERSION_NUMBER, manager);
                            // The XPDL version number is used only when the caller asked for it
                            // and the node exists. Its text must parse as an integer or
                            // Convert.ToInt32 throws.
                            if (isProcessVersionNumber && xpdlExpresssionNode != null)
                            {
                                // The requested version must be unused for this process name. For
                                // example, importing version 3 when version 3 already exists fails
                                // with LABEL_SRV_1457.
                                processVersion = Convert.ToInt32(xpdlExpresssionNode.InnerText);

                                // check if the version exists for the specified process
                                if (processdefine.ProcessVersionExist(processVersion, parentProcessName))
                                {
                                    // The label is a format string whose placeholder receives the
                                    // clashing version number.
                                    throw new Exception(String.Format(Convert.ToString(labelCollection[Constants.LABEL_SRV_1457]), processVersion));
                                }
                            }
                            else
                            {
                                // Otherwise the next free version number for the parent's name is
                                // allocated.
                                processVersion = processdefine.GetNewVersionIdentifier(parentProcessName);
                            }
                            processRow[Constants.PROCESS_DEFINITION_VERSION_NUMBER_PROPERTY] = processVersion;
                        }
                        else
                        {
                            // A merge replaces the deleted parent, so it takes over the parent's
                            // version number unchanged.
                            processVersion = parentVersion;
                            processRow[Constants.PROCESS_DEFINITION_VERSION_NUMBER_PROPERTY] = parentVersion;
                        }

                        // Reconciles the imported subprocess flag and access level with the
                        // parent's. Identical pairs are kept, with defaults for empty values. An
                        // import that turns a non-subprocess into a subprocess gets the default
                        // access level. A parent that is a subprocess keeps the flag and the
                        // parent's access level. Other combinations assign neither column; for
                        // example, equal flags with different access levels match no branch.
                        if (subProcess == parentSubProcess && accessLevel == parentAccessLevel)
                        {
                            // An empty flag falls back to WEB_FLAG_NO.
                            if (subProcess != String.Empty)
                            {
                                processRow[Constants.SUBPROCESS_PROPERTY] = subProcess;
                            }
                            else
                            {
                                // An empty subprocess flag is stored as WEB_FLAG_NO.
                                processRow[Constants.SUBPROCESS_PROPERTY] = Constants.WEB_FLAG_NO;
                            }

                            if (accessLevel != String.Empty)
                            {
                                processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = accessLevel;
                            }
                            else
                            {
                                // An empty access level is stored as ACCESS_LEVEL_DEFAULT.
                                processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = Constants.ACCESS_LEVEL_DEFAULT;
                            }
                        }
                        else if (parentSubProcess == Constants.WEB_FLAG_NO && subProcess == Constants.WEB_FLAG_YES)
                        {
                            // A parent that is not a subprocess may become one; the new version
                            // then gets the default access level.
                            processRow[Constants.SUBPROCESS_PROPERTY] = Constants.WEB_FLAG_YES;
                            processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = Constants.ACCESS_LEVEL_DEFAULT;
                        }
                        else if (parentSubProcess == Constants.WEB_FLAG_YES && subProcess == Constants.WEB_FLAG_NO)
                        {
                            // The new version stays a subprocess even when the import says
                            // otherwise, and keeps the parent's access level.
                            processRow[Constants.SUBPROCESS_PROPERTY] = Constants.WEB_FLAG_YES;
                            processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = parentAccessLevel;
                        }
                        else if (parentSubProcess == Constants.WEB_FLAG_YES && subProcess == Constants.WEB_FLAG_YES && accessLevel != parentAccessLevel)
                        {
                            // When both are subprocesses, the parent's access level wins over the
                            // imported one.
                            processRow[Constants.SUBPROCESS_PROPERTY] = Constants.WEB_FLAG_YES;
                            processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = parentAccessLevel;
                        }
                    }
                    else
                    {
                        // For a new process, a name from processInfo is taken as given, without
                        // encoding and without the uniqueness loop.
                        if (processInfo.Contains(Constants.NAME_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.NAME_PROPERTY])))
                        {
                            // The caller's name is also what subflow ids are compared against for
                            // self-reference.
                            originalProcessName = Convert.ToString(processInfo[Constants.NAME_PROPERTY]);
                            processName = originalProcessName;
                        }
                        else
                        {
                            // Otherwise the name comes from the header id attribute.
                            originalProcessName = xpdlWorkflowProcessHeaderNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;
                            // The id is encoded under the ANSI restriction setting; an empty id
                            // stays empty.
                            processName = String.IsNullOrEmpty(originalProcessName) ? String.Empty : Helper.EncodeName(originalProcessName, true, null, administrationRestrictNamesToAnsi);
                            // The suffix is appended until no process has the name. For example,
                            // if both X and X plus one suffix exist, the suffix is appended twice.
                            while (processdefine.ProcessNameExists(processName, null))
                            {
                                // Each pass lengthens the name by one copy of
                                // DUPLICATE_NAME_SUFFIX.
                                processName = processName + Constants.DUPLICATE_NAME_SUFFIX;
                            }
                        }
                        processRow[Constants.NAME_PROPERTY] = processName;
                        // Kept separately because it is returned to the caller and used for the
                        // process counter and for subflows that call this process.
                        processNameSave = processName;

                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_VERSION_NUMBER, manager);
                        // The XPDL version is used when requested and present. No existence check
                        // is made here, unlike the parent branch, because the name was just
                        // chosen.
                        if (isProcessVersionNumber && xpdlExpresssionNode != null)
                        {
                            processVersion = Convert.ToInt32(xpdlExpresssionNode.InnerText);
                        }
                        else
                        {
                            // A new process without a requested version starts at version 1.
                            processVersion = 1;
                        }

                        processRow[Constants.PROCESS_DEFINITION_VERSION_NUMBER_PROPERTY] = processVersion;

                        // Same empty-to-default handling as in the parent branch, with no parent
                        // to reconcile.
                        if (subProcess != String.Empty)
                        {
                            processRow[Constants.SUBPROCESS_PROPERTY] = subProcess;
                        }
                        else
                        {
                            processRow[Constants.SUBPROCESS_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        if (accessLevel != String.Empty)
                        {
                            processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = accessLevel;
                        }
                        else
                        {
                            processRow[Constants.PROCESS_DEFINITION_ACCESS_LEVEL_PROPERTY] = Constants.ACCESS_LEVEL_DEFAULT;
                        }

                        // allow to add only one process counter per process
                        if (processdefine.CountProcessCounter(processNameSave) == 0)
                        {
                            // The counter is keyed by name and shared across versions, so it is
                            // created only once.
                            processdefine.AddProcessCounter(processNameSave);
                        }
                    }

                    // Description order: processInfo, then the XPDL description, then the process
                    // name.
                    if (processInfo.Contains(Constants.DESCRIPTION_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.DESCRIPTION_PROPERTY])))
                    {
                        processRow[Constants.DESCRIPTION_PROPERTY] = Convert.ToString(processInfo[Constants.DESCRIPTION_PROPERTY]);
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_HEADER_DESCRIPTION_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.DESCRIPTION_PROPERTY] = xpdlExpresssionNode.InnerText;
                        }
                        else
                        {
                            // Reads back the name just written to the row, so new and version
                            // imports both get a description.
                            processRow[Constants.DESCRIPTION_PROPERTY] = DataAccess.GetStringFieldValue(processRow, Constants.NAME_PROPERTY);
                        }
                    }

                    // The portal flag has no processInfo override; only the XPDL decides it.
                    xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_RUN_IN_PORTAL_XPATH, manager);
                    if (xpdlExpresssionNode != null)
                    {
                        // True only for an exact match with WEB_FLAG_YES; any other content,
                        // including an empty one, leaves the process out of the portal.
                        isProcessRunnableinPortal = (xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES);
                        processRow[Constants.PROCESS_DEFINITION_RUN_IN_PORTAL_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                    }
                    else
                    {
                        isProcessRunnableinPortal = false;
                        processRow[Constants.PROCESS_DEFINITION_RUN_IN_PORTAL_PROPERTY] = Constants.WEB_FLAG_NO;
                    }

                    // Both keys must be present for the override; with only one present, the XPDL
                    // limit is used instead.
                    if (processInfo.Contains(Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY) && processInfo.Contains(Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY))
                    {
                        // The count must parse and be greater than 0. For example, a count of "0"
                        // or "abc" leaves both limit columns unset, and the XPDL is not consulted
                        // either.
                        if (Int32.TryParse(Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY]), out executionLimitNumber) && executionLimitNumber > 0)
                        {
                            // Count and frequency are written together, so a limit is never stored
                            // without its frequency.
                            processRow[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY] = executionLimitNumber;
                            processRow[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY] = Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY]);
                        }
                    }
                    else
                    {
                        // The process-level limit from the XPDL: the count text is stored as it
                        // stands and the frequency is translated.
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.EXECUTION_LIMIT_NUMBER, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY] = xpdlExpresssionNode.InnerText;

                            xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.EXECUTION_LIMIT_FREQUENCY, manager);
                            // The frequency value is translated through
                            // executionFrequencyHashtable.
                            processRow[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY] = executionFrequencyHashtable[xpdlExpresssionNode.Attributes[Constants.EXECUTION_LIMIT_FREQUENCY_ATTRIBUTE].Value];
                        }
                    }

                    // The importing user is owner and system user by default; the cast gives
                    // access to the numeric user id.
                    processRow[Constants.SYSTEM_USER_ID] = ((UserIdentity)userIdentity).UserId;
                    processRow[Constants.PROCESS_DEFINITION_PROCESS_OWNER_PROPERTY] = ((UserIdentity)userIdentity).UserId;

                    xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.PROCESS_DEF_PROCESSOWNER, manager);
                    if (xpdlExpresssionNode != null)
                    {
                        // An owner named in the XPDL replaces the importer only if that username
                        // exists here; 0 keeps the importer.
                        foundIdentifier = processdefine.GetUserByUsername(xpdlExpresssionNode.InnerText);
                        if (foundIdentifier != 0)
                        {
                            processRow[Constants.SYSTEM_USER_ID] = foundIdentifier;
                            processRow[Constants.PROCESS_DEFINITION_PROCESS_OWNER_PROPERTY] = foundIdentifier;
                        }
                    }

                    // Both timestamps are stored in UTC and are taken by two separate calls.
                    processRow[Constants.PROCESS_DEFINITION_CREATION_TIME_PROPERTY] = DateTime.Now.ToUniversalTime();
                    processRow[Constants.PROCESS_DEFINITION_LAST_MODIFIED_TIME_PROPERTY] = DateTime.Now.ToUniversalTime();

                    // Unlike the earlier fields, the mere presence of this key suppresses the XPDL
                    // value. A present but empty entry leaves the column unset.
                    if (processInfo.Contains(Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL))
                    {
                        if (!String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL])))
                        {
                            processRow[Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL] = Convert.ToString(processInfo[Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL]);
                        }
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL] = xpdlExpresssionNode.InnerText;
                        }
                    }
                    // Same presence rule as the initial form URL: the key, even when empty, blocks
                    // the XPDL value.
                    if (processInfo.Contains(Constants.PROCESS_DEF_ENABLEMRU))
                    {
                        if (!String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_ENABLEMRU])))
                        {
                            processRow[Constants.PROCESS_DEF_ENABLEMRU] = Convert.ToString(processInfo[Constants.PROCESS_DEF_ENABLEMRU]);
                        }
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.PROCESS_DEF_ENABLE_MRU, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEF_ENABLEMRU] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                    }

                    // Same presence rule again for the save-as flag.
                    if (processInfo.Contains(Constants.PROCESS_DEF_ENABLESAVEAS))
                    {
                        if (!String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_ENABLESAVEAS])))
                        {
                            processRow[Constants.PROCESS_DEF_ENABLESAVEAS] = Convert.ToString(processInfo[Constants.PROCESS_DEF_ENABLESAVEAS]);
                        }
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.PROCESS_DEF_ENABLE_SAVEAS, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEF_ENABLESAVEAS] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                    }

                    // Category names arrive as one comma-separated string and are stored after the
                    // process row exists.
                    xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_DEFINITION_CATEGORIES, manager);
                    if (xpdlExpresssionNode != null)
                    {
                        processCategories = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                    }
                    else
                    {
                        // An empty string skips the category stage entirely.
                        processCategories = string.Empty;
                    }

                    // Notify-participant and notify-to-keep-track both default to WEB_FLAG_YES
                    // when neither processInfo nor the XPDL sets them.
                    if (processInfo.Contains(Constants.PROCESS_DEF_NOTIFY_PARTICIPANT) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_NOTIFY_PARTICIPANT])))
                    {
                        processRow[Constants.PROCESS_DEF_NOTIFY_PARTICIPANT] = Convert.ToString(processInfo[Constants.PROCESS_DEF_NOTIFY_PARTICIPANT]);
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_DEF_NOTIFY_PARTICIPANT, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEF_NOTIFY_PARTICIPANT] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            processRow[Constants.PROCESS_DEF_NOTIFY_PARTICIPANT] = Constants.WEB_FLAG_YES;
                        }
                    }

                    // Follows the same override, XPDL and default order as notify-participant.
                    if (processInfo.Contains(Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY])))
                    {
                        processRow[Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY] = Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY]);
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            processRow[Constants.PROCESS_DEFINITION_NOTIFY_TO_KEEP_TRACK_PROPERTY] = Constants.WEB_FLAG_YES;
                        }
                    }

                    // The storage method is decided in this order: processInfo, then the XPDL,
                    // then the application default. It also sets processDataStorageMethod, which
                    // decides where file initial values go.
                    if (processInfo.Contains(Constants.PROCESS_DEF_DATASTORAGE) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEF_DATASTORAGE])))
                    {
                        processRow[Constants.PROCESS_DEF_DATASTORAGE] = Convert.ToString(processInfo[Constants.PROCESS_DEF_DATASTORAGE]);
                        processDataStorageMethod = Convert.ToString(processInfo[Constants.PROCESS_DEF_DATASTORAGE]);
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.PROCESS_DEF_DATASTORAGE_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            processRow[Constants.PROCESS_DEF_DATASTORAGE] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            processDataStorageMethod = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else if (String.IsNullOrEmpty(applicationDefaultProcessDataFileStorageMethod) || !Constants.APPLICATION_FILESTORAGE_BLOB.Equals(applicationDefaultProcessDataFileStorageMethod, StringComparison.OrdinalIgnoreCase))
                        {
                            // A missing or non-BLOB application default stores files outside the
                            // database.
                            processRow[Constants.PROCESS_DEF_DATASTORAGE] = Constants.WEB_FLAG_NO;
                            processDataStorageMethod = Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            // Only a BLOB application default, compared case-insensitively, stores
                            // file contents in the database by default.
                            processRow[Constants.PROCESS_DEF_DATASTORAGE] = Constants.WEB_FLAG_YES;
                            processDataStorageMethod = Constants.WEB_FLAG_YES;
                        }
                    }

                    // To-do list visibility defaults to WEB_FLAG_YES whether the node is missing
                    // or its content is empty.
                    if (processInfo.Contains(Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY) && !String.IsNullOrEmpty(Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY])))
                    {
                        processRow[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY] = Convert.ToString(processInfo[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY]);
                    }
                    else
                    {
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_DEFINITION_TODOLISTVISIBILITY, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            // An empty or absent content value is treated as visible.
                            processRow[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY] = (xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == null || xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == string.Empty) ? Constants.WEB_FLAG_YES : xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            processRow[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY] = Constants.WEB_FLAG_YES;
                        }
                    }

                    // make sure the process option extended attribute exists and is complete
                    xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_PROCESS_OPTION_XPATH, manager);
                    // The process option extended attribute must exist with a content and a mode.
                    // It is added or completed here, before the stored copy is taken, so the saved
                    // XPDL always has a complete option.
                    if (xpdlExpresssionNode == null)
                    {
                        // The list is cleared because this KeyedList instance is reused.
                        attributeList.Clear();
                        attributeList.Add(Constants.NAME_XPDL_ATTRIBUTE, Constants.XPDL_PROCESS_OPTION_NAME);
                        attributeList.Add(Constants.CONTENT_XPDL_ATTRIBUTE, Constants.WEB_FLAG_NO);
                        attributeList.Add(Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE, Constants.XPDL_PROCESS_OPTION_MODE_DEFAULT);
                        // Temporarily points the header variable at the extended attributes
                        // container so addXmlElement appends the new element there.
                        xpdlWorkflowProcessHeaderNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_EXTENDED_ATTRIBUTES_XPATH, manager);
                        // The element is created in the caller's document, since xpdlDocument2 is
                        // the same object.
                        addXmlElement(xpdlDocument2, xpdlWorkflowProcessHeaderNode, Constants.XPDL_EXTENDED_ATTRIBUTE_TAG, null, attributeList);
                        // Steps back through ParentNode so the participant, data, activity and
                        // transition queries run against the header again.
                        xpdlWorkflowProcessHeaderNode = xpdlWorkflowProcessHeaderNode.ParentNode;
                    }
                    else
                    {
                        // An empty content value is set to WEB_FLAG_NO.
                        if (string.IsNullOrEmpty(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value))
                        {
                            xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value = Constants.WEB_FLAG_NO;
                        }
                        // An existing but empty mode gets the default; a missing mode attribute is
                        // created with the default.
                        if (xpdlExpresssionNode.Attributes[Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE] != null)
                        {
                            if (string.IsNullOrEmpty(xpdlExpresssionNode.Attributes[Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE].Value))
                            {
                                xpdlExpresssionNode.Attributes[Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE].Value = Constants.XPDL_PROCESS_OPTION_MODE_DEFAULT;
                            }
                        }
                        else
                        {
                            // The attribute must be created by the owning document before it can
                            // be appended.
                            xpdlExpresssionNode.Attributes.Append(xpdlDocument2.CreateAttribute(Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE));
                            xpdlExpresssionNode.Attributes[Constants.XPDL_PROCESS_OPTION_MODE_ATTRIBUTE].Value = Constants.XPDL_PROCESS_OPTION_MODE_DEFAULT;
                        }
                    }

                    // keep a copy of the XPDL without the data contents
                    processXMLDocument.LoadXml(xpdlDocument2.InnerXml);
                    // The stored XPDL is a reparsed copy with the data field contents removed, so
                    // embedded file bytes are not kept in the definition. The working document
                    // keeps them, because the data stage reads them later.
                    foreach (XmlNode node in processXMLDocument.SelectNodes(Constants.XPDL_DATA_FIELD_CONTENT_XPATH, manager))
                    {
                        // The parent is captured before removal so it can be checked for
                        // emptiness.
                        xpdlExpresssionNode = node.ParentNode;
                        xpdlExpresssionNode.RemoveChild(node);
                        // Only a parent left with no children and no attributes is removed, and
                        // only one level up.
                        if (xpdlExpresssionNode.ChildNodes.Count == 0 && xpdlExpresssionNode.Attributes.Count == 0)
                        {
                            // Removes the now-empty wrapper as well.
                            xpdlExpresssionNode.ParentNode.RemoveChild(xpdlExpresssionNode);
                        }
                    }
                    // The conformance update is applied to the copy only; the working document is
                    // not changed by it.
                    UpdateXPDLForConformance(processXMLDocument);
                    // The cleaned copy is what gets stored as the process XPDL.
                    processRow[Constants.PROCESS_DEFINITION_XPDL_PROPERTY] = processXMLDocument.InnerXml;
                    processXMLDocument = null;
                    // The row is added only after all its columns are set, including the stored
                    // XPDL.
                    processDS.Tables[Constants.PROCESS_DEFINITION_TABLE].Rows.Add(processRow);

                    // Insert process into PROCESSDEFINITION.
                    try
                    {
                        // The first database write of the new definition. Everything later relies
                        // on this process row existing.
                        processdefine.UpdateProcess(processDS);
                    }
                    catch (Exception exceptionObject)
                    {
                        // Failures are rethrown with the LABEL_SRV_2448 prefix; only the original
                        // message text survives, not its exception type.
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                    }
                    finally
                    {
                        // The dataset is disposed on both paths, since the process data is already
                        // saved or the import is failing.
                        processDS.Dispose();
                    }

                    // Categories are linked only when the XPDL listed some.
                    if (processCategories != string.Empty)
                    {
                        // Loads the category dataset for the new process to receive the new link
                        // rows.
                        processCategoryDS = processdefine.GetProcessCategories(processIdentifier);
                        // The string is split on commas without trimming, so " B" is looked up
                        // with its leading space. For example, "A,,B" gives "A", an empty entry
                        // that is skipped, and "B".
                        processCategoriesIterator = processCategories.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                        while (processCategoriesIterator.MoveNext())
                        {
                            // Empty entries from doubled or trailing commas are ignored.
                            if (Convert.ToString(processCategoriesIterator.Current) != string.Empty)
                            {
                                // Get category identifier from category name.
                                foundIdentifier = processdefine.GetCategoryIdentifierFromName(Convert.ToString(processCategoriesIterator.Current));
                                // Unknown category names are skipped silently rather than failing
                                // the import.
                                if (foundIdentifier != 0)
                                {
                                    row = processCategoryDS.Tables[Constants.PROCESS_DEFINITION_CATEGORY_TABLE].NewRow();
                                    row[Constants.ID_FIELD] = processIdentifier;
                                    row[Constants.CATEGORY_ID_FIELD] = foundIdentifier;
                                    processCategoryDS.Tables[Constants.PROCESS_DEFINITION_CATEGORY_TABLE].Rows.Add(row);
                                }
                            }
                        }

                        // Update ProcessCategory.
                        try
                        {
                            processdefine.UpdateCategory(processCategoryDS);
                        }
                        catch (Exception exceptionObject)
                        {
                            throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                        }
                        finally
                        {
                            processCategoryDS.Dispose();
                        }
                    }

                    // Get an empty participant dataSet.
                    participantDS = processdefine.GetParticipant(participantIdentifier, processIdentifier, null, new string[] { Constants.PARTICIPANT_TABLE, Constants.PARTICIPANT_ACCESS_TABLE });
                    // New participants are numbered consecutively from this identifier, advancing
                    // once per participant node.
                    newParticipantIdentifier = processdefine.GetNewParticipantIdentifier();

                    // Insert all data in PARTICIPANT.
                    sequenceNumber = 0;
                    // Participants are handled in document order; sequenceNumber records that
                    // order in the access rows.
                    foreach (XmlNode node in xpdlWorkflowProcessHeaderNode.SelectNodes(Constants.XPDL_PARTICIPANTS_XPATH, manager))
                    {
                        // Access rights are rebuilt per participant from the three allow flags
                        // below.
                        accessRights = 0;
                        // The first participant gets sequence 1.
                        sequenceNumber++;

                        // Name.
                        participantName = string.IsNullOrEmpty(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value) ? string.Empty : Helper.EncodeName(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, true, null, administrationRestrictNamesToAnsi);

                        // The participant type defaults to HUMAN when the type extended attribute
                        // is missing.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.TYPE_EXTENDED_ATTRIBUTE_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantType = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantType = Constants.HUMAN;
                        }

                        // Scope and the four member lists default to empty strings, which later
                        // mean "nothing to add".
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_SCOPE_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantScope = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantScope = string.Empty;
                        }

                        // Users, groups, directories and coordinators each arrive as one
                        // comma-separated string.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_USERS_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantUsers = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantUsers = string.Empty;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_GROUPS_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantGroups = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantGroups = string.Empty;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_DIRECTORIES_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantDirectories = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantDirectories = string.Empty;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_COORDINATORS_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            participantCoordinators = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            participantCoordinators = string.Empty;
                        }

                        // An existing global participant with the same name and type is reused
                        // instead of creating a new one.
                        participantIdentifier = processdefine.GetGlobalParticipantIdentifier(participantName, participantType);

                        // A non-zero identifier means the global participant is reused. No
                        // definition row is created for it, but an access row for this process is
                        // still added below.
                        if (participantIdentifier != 0)
                        {
                            // Hashtable.Add throws on a repeated XPDL participant id, which rolls
                            // the import back.
                            participantIdHT.Add(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, participantIdentifier);

                            // With isMissingUser set, members listed in the XPDL but absent from a
                            // non-HUMAN global participant are added to it. Without it, the reused
                            // participant keeps its existing members.
                            if (isMissingUser && participantType != Constants.HUMAN)
                            {
                                // New member rows continue after the global participant's existing
                                // map numbers.
                                mapNumber = processdefine.GetMaptoNumber(participantIdentifier);

                                // Manage users found in XPDL data transferred file
                                if (participantUsers != string.Empty)
                                {
                                    // User names are split on commas and not trimmed.
                                    valuesIterator = participantUsers.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                    while (valuesIterator.MoveNext())
                                    {
                                        if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                        {
                                            foundIdentifier = processdefine.GetUserByUsername(Convert.ToString(valuesIterator.Current));
                                            // Unknown users and users already in the participant
                                            // are skipped, so repeating an import does not
                                            // duplicate members.
                                            if (foundIdentifier != 0 && !processdefine.IsUserExistInParticipant(participantIdentifier, foundIdentifier))
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                                row[Constants.USER_ID_FIELD] = foundIdentifier;
                                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                            }
                                        }
                                    }
                                }

                                // Manage groups found in XPDL data transferred file
                                if (participantGroups != string.Empty)
                                {
                                    valuesIterator = participantGroups.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                    while (valuesIterator.MoveNext())
                                    {
                                        // Group entries are trimmed before lookup, unlike user
                                        // names.
                                        string trimParticipantGroup = Convert.ToString(valuesIterator.Current).Trim();
                                        if (trimParticipantGroup != string.Empty)
                                        {
                                            // A backslash separates a directory from a group name,
                                            // and the first backslash is used. For example, "D\G"
                                            // looks up group "G" in directory "D", while "G" alone
                                            // is looked up with an empty directory.
                                            if (trimParticipantGroup.Contains(Constants.WEB_BACKSLASH))
                                            {
                                                // The text after the backslash is the group name and
                                                // the text before it is the directory name.
                                                foundIdentifier = processdefine.GetGroupIdentifierByDirectoryName(trimParticipantGroup.Substring(trimParticipantGroup.IndexOf(Constants.WEB_BACKSLASH) + 1), trimParticipantGroup.Substring(0, trimParticipantGroup.IndexOf(Constants.WEB_BACKSLASH)));
                                            }
                                            else
                                            {
                                                // Without a backslash the directory argument is
                                                // empty.
                                                foundIdentifier = processdefine.GetGroupIdentifierByDirectoryName(trimParticipantGroup, string.Empty);
                                            }

                                            // Unknown groups and groups already present are
                                            // skipped.
                                            if (foundIdentifier != 0 && !processdefine.IsGroupExistInParticipant(participantIdentifier, foundIdentifier))
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_GROUP_PROPERTY;
                                                row[Constants.GROUP_ID_FIELD] = foundIdentifier;
                                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                            }
                                        }
                                    }
                                }

                                // Manage directories found in XPDL data transferred file
                                if (participantDirectories != string.Empty)
                                {
                                    valuesIterator = participantDirectories.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                    while (valuesIterator.MoveNext())
                                    {
                                        if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                        {
                                            // Directories are looked up by name; unknown or
                                            // already-present directories are skipped.
                                            foundIdentifier = processdefine.GetDirectoryIdentifierByDirectoryName(Convert.ToString(valuesIterator.Current));
                                            if (foundIdentifier != 0 && !processdefine.IsDirectoryExistInParticipant(participantIdentifier, foundIdentifier))
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_DIRECTORY_PROPERTY;
                                                row[Constants.DIRECTORY_ID_FIELD] = foundIdentifier;
                                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                            }
                                        }
                                    }
                                }

                                // Manage coordinators found in XPDL data transferred file
                                if (participantCoordinators != string.Empty)
                                {
                                    valuesIterator = participantCoordinators.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                    while (valuesIterator.MoveNext())
                                    {
                                        if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                        {
                                            // Coordinators are users, resolved by username like
                                            // plain members.
                                            foundIdentifier = processdefine.GetUserByUsername(Convert.ToString(valuesIterator.Current));
                                            if (foundIdentifier != 0 && !processdefine.IsCoordinatorExistInParticipant(participantIdentifier, foundIdentifier))
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                                row[Constants.USER_ID_FIELD] = foundIdentifier;
                                                // The ROLE column set to WEB_FLAG_YES marks a
                                                // coordinator; plain members get WEB_FLAG_NO.
                                                row[Constants.ROLE] = Constants.WEB_FLAG_YES;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Counts non-global participants with the same name. Any match blocks
                            // creating a global participant of that name.
                            filterCriteria = new FilterCriteriaCollection();
                            filterCriteria.Add(new FilterCriteria(Constants.NAME_PROPERTY, participantName, ComparisonOperators.Equal));
                            filterCriteria.Add(new FilterCriteria(Constants.GLOBAL_PROPERTY, Constants.WEB_FLAG_NO, ComparisonOperators.Equal));
                            // The count is taken before the new row is added, so it reflects only
                            // existing participants.
                            globalParticipantCount = participantManager.CountParticipants(filterCriteria);

                            // This is a new participant, add it.
                            row = participantDS.Tables[Constants.PARTICIPANT_DEFINITION_TABLE].NewRow();
                            // The new participant gets the next identifier from the running
                            // counter.
                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = newParticipantIdentifier;
                            // Registered under the raw XPDL id, which data, activity and
                            // notification references use. A duplicate id throws.
                            participantIdHT.Add(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, newParticipantIdentifier);
                            // From here on, member and access rows use the new identifier.
                            participantIdentifier = newParticipantIdentifier;

                            // A participant becomes global when either the XPDL scope or the
                            // caller asks for it, and no non-global participant of that name
                            // exists.
                            if ((participantScope == Constants.PARTICIPANT_SCOPE_GLOBAL || isGlobalParticipant) && globalParticipantCount == 0)
                            {
                                // Only the administrator can create a global participant.
                                if (((UserIdentity)userIdentity).IsAdministrator)
                                {
                                    // Global participants get no process identifier, so they are
                                    // not tied to this process.
                                    row[Constants.GLOBAL_PROPERTY] = Constants.WEB_FLAG_YES;
                                }
                                else
                                {
                                    // A non-administrator asking for a global participant fails
                                    // the whole import.
                                    throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2447]));
                                }
                            }
                            else
                            {
                                // A local participant is bound to the new process.
                                row[Constants.GLOBAL_PROPERTY] = Constants.WEB_FLAG_NO;
                                // The process link is what makes this participant local to the
                                // process.
                                row[Constants.ID_FIELD] = processIdentifier;
                            }

                            row[Constants.PARTICIPANT_TYPE_PROPERTY] = participantType;

                            // The undeduplicated name is kept to find the same participant in the
                            // parent process.
                            participantOriginalName = participantName;
                            // Numbers are appended until the name is free in this process. For
                            // example, if CountParticipantName returns 2, X becomes X2, and the
                            // loop repeats if X2 is taken.
                            while (processdefine.ParticipantNameExists(participantName, processIdentifier))
                            {
                                // Appends the count as text; a further pass appends again.
                                participantName = participantName + Convert.ToString(processdefine.CountParticipantName(participantName));
                            }
                            row[Constants.NAME_PROPERTY] = participantName;

                            xpdlExpresssionNode = null;
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.DESCRIPTION_XPDL_TAG, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.DESCRIPTION_PROPERTY] = xpdlExpresssionNode.InnerText;
                            }
                            else
                            {
                                // Falls back to the stored, possibly deduplicated, name.
                                row[Constants.DESCRIPTION_PROPERTY] = DataAccess.GetStringFieldValue(row, Constants.NAME_PROPERTY);
                            }
                            participantDS.Tables[Constants.PARTICIPANT_DEFINITION_TABLE].Rows.Add(row);

                            // Member numbering restarts for every new participant.
                            mapNumber = 1;

                            // Members of the same participant in the parent process
                            parentUsers = new List<int>();
                            // Parent member lists start empty, so when the parent is not
                            // consulted, only XPDL members and the importer are added.
                            parentGroups = new List<int>();
                            parentDirectories = new List<int>();
                            parentCoordinators = new List<int>();

                            // Parent members are inherited only for a plain version import of a
                            // non-global participant without isMissingUser.
                            if (!isGlobalParticipant && !isMissingUser && parentProcessId != -1 && !isMerge)
                            {
                                // The parent's participant is found by the original name, before
                                // any number was appended.
                                parentParticipantIdentifier = processdefine.GetProcessParticipantIdentifier(parentProcessId, participantOriginalName);

                                // Only the member table of the parent's participant is read.
                                foreach (DataRow parentRow in processdefine.GetParticipant(parentParticipantIdentifier, parentProcessId, null, new string[] { Constants.PARTICIPANT_TABLE }).Tables[Constants.PARTICIPANT_TABLE].Rows)
                                {
                                    // User rows whose ROLE is 'N' are plain members; coordinator
                                    // rows are collected separately below.
                                    if (!Convert.IsDBNull(parentRow[Constants.USER_ID_FIELD]) && Convert.ToChar(parentRow[Constants.ROLE]) == 'N')
                                    {
                                        parentUsers.Add(Convert.ToInt32(parentRow[Constants.USER_ID_FIELD]));
                                    }
                                    // Group and directory rows are collected regardless of ROLE.
                                    if (!Convert.IsDBNull(parentRow[Constants.GROUP_ID_FIELD]))
                                    {
                                        parentGroups.Add(Convert.ToInt32(parentRow[Constants.GROUP_ID_FIELD]));
                                    }
                                    if (!Convert.IsDBNull(parentRow[Constants.DIRECTORY_ID_FIELD]))
                                    {
                                        parentDirectories.Add(Convert.ToInt32(parentRow[Constants.DIRECTORY_ID_FIELD]));
                                    }
                                    // Rows with ROLE 'Y' are coordinators, and their user id
                                    // becomes a coordinator of the new participant.
                                    if (Convert.ToChar(parentRow[Constants.ROLE]) == 'Y')
                                    {
                                        parentCoordinators.Add(Convert.ToInt32(parentRow[Constants.USER_ID_FIELD]));
                                    }
                                }
                            }

                            // The counters let the code cap HUMAN participants at one user and
                            // decide whether the importer must be added.
                            int participantUserCount = 0;
                            int participantGroupCount = 0;
                            int participantDirectoryCount = 0;
                            int participantCoordinatorCount = 0;

                            // Manage users found in XPDL data transferred file
                            if (participantUsers != string.Empty)
                            {
                                // Split on a literal comma here, while the other lists use
                                // CHAR_COMMA.
                                valuesIterator = participantUsers.Split(new char[] { ',' }).GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = processdefine.GetUserByUsername(Convert.ToString(valuesIterator.Current));
                                        // Skips users inherited from the parent, since they are
                                        // added in the next loop, as well as unknown users and the
                                        // importer, who is handled last.
                                        if (!parentUsers.Contains(foundIdentifier) && foundIdentifier != 0 && foundIdentifier != ((UserIdentity)userIdentity).UserId)
                                        {
                                            // A HUMAN participant takes at most one user. For
                                            // example, "a,b" for a HUMAN adds only the first
                                            // resolvable name, while any other type adds both.
                                            if (participantType != Constants.HUMAN || participantUserCount < 1)
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                                row[Constants.USER_ID_FIELD] = foundIdentifier;
                                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                                participantUserCount++;
                                            }
                                        }
                                    }
                                }
                            }

                            // Manage users of the parent process participant
                            if (parentUsers.Count > 0)
                            {
                                // Parent users follow the XPDL users and share
                                // participantUserCount, so a HUMAN that already has one user
                                // inherits none.
                                valuesIterator = parentUsers.GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = Convert.ToInt32(valuesIterator.Current);
                                        if (foundIdentifier != 0 && foundIdentifier != ((UserIdentity)userIdentity).UserId)
                                        {
                                            // Same one-user cap for HUMAN participants as above.
                                            if (participantType != Constants.HUMAN || participantUserCount < 1)
                                            {
                                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                                row[Constants.USER_ID_FIELD] = foundIdentifier;
                                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                                mapNumber++;
                                                participantUserCount++;
                                            }
                                        }
                                    }
                                }
                            }

                            // Groups and directories are added only to non-HUMAN participants.
                            if (participantGroups != string.Empty && participantType != Constants.HUMAN)
                            {
                                valuesIterator = participantGroups.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    // Trimmed, and split at the first backslash as in the global
                                    // branch.
                                    string trimParticipantGroup = Convert.ToString(valuesIterator.Current).Trim();
                                    if (trimParticipantGroup != string.Empty)
                                    {
                                        if (trimParticipantGroup.Contains(Constants.WEB_BACKSLASH))
                                        {
                                            foundIdentifier = processdefine.GetGroupIdentifierByDirectoryName(trimParticipantGroup.Substring(trimParticipantGroup.IndexOf(Constants.WEB_BACKSLASH) + 1), trimParticipantGroup.Substring(0, trimParticipantGroup.IndexOf(Constants.WEB_BACKSLASH)));
                                        }
                                        else
                                        {
                                            foundIdentifier = processdefine.GetGroupIdentifierByDirectoryName(trimParticipantGroup, string.Empty);
                                        }

                                        // Groups inherited from the parent are skipped here and
                                        // added by the next loop, so they do not appear twice.
                                        if (!parentGroups.Contains(foundIdentifier) && foundIdentifier != 0)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_GROUP_PROPERTY;
                                            row[Constants.GROUP_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantGroupCount++;
                                        }
                                    }
                                }
                            }

                            // Manage groups of the parent process participant
                            if (parentGroups.Count > 0 && participantType != Constants.HUMAN)
                            {
                                // Parent groups are copied as identifiers without another lookup.
                                valuesIterator = parentGroups.GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = Convert.ToInt32(valuesIterator.Current);
                                        if (foundIdentifier != 0)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_GROUP_PROPERTY;
                                            row[Constants.GROUP_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantGroupCount++;
                                        }
                                    }
                                }
                            }

                            // Directories follow the same XPDL-then-parent order and skip rule as
                            // groups.
                            if (participantDirectories != string.Empty && participantType != Constants.HUMAN)
                            {
                                valuesIterator = participantDirectories.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = processdefine.GetDirectoryIdentifierByDirectoryName(Convert.ToString(valuesIterator.Current));
                                        // Skips directories the parent loop will add, as well as
                                        // unknown names.
                                        if (!parentDirectories.Contains(foundIdentifier) && foundIdentifier != 0)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_DIRECTORY_PROPERTY;
                                            row[Constants.DIRECTORY_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantDirectoryCount++;
                                        }
                                    }
                                }
                            }

                            // Manage directories of the parent process participant
                            if (parentDirectories.Count > 0 && participantType != Constants.HUMAN)
                            {
                                // Parent directories are copied as identifiers.
                                valuesIterator = parentDirectories.GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = Convert.ToInt32(valuesIterator.Current);
                                        if (foundIdentifier != 0)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_DIRECTORY_PROPERTY;
                                            row[Constants.DIRECTORY_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantDirectoryCount++;
                                        }
                                    }
                                }
                            }

                            // Manage coordinators found in XPDL data transferred file
                            if (participantCoordinators != string.Empty && participantType == Constants.ROLE)
                            {
                                // Coordinators are added only to participants whose type equals
                                // Constants.ROLE.
                                valuesIterator = participantCoordinators.Split(new char[] { Convert.ToChar(Constants.CHAR_COMMA) }).GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = processdefine.GetUserByUsername(Convert.ToString(valuesIterator.Current));
                                        // Skips parent coordinators, unknown users and the
                                        // importer, who is added separately below.
                                        if (!parentCoordinators.Contains(foundIdentifier) && foundIdentifier != 0 && foundIdentifier != ((UserIdentity)userIdentity).UserId)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                            row[Constants.USER_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_YES;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantCoordinatorCount++;
                                        }
                                    }
                                }
                            }

                            // Manage coordinators of the parent process participant
                            if (parentCoordinators.Count > 0 && participantType == Constants.ROLE)
                            {
                                // Parent coordinators are copied unless they are the importer.
                                valuesIterator = parentCoordinators.GetEnumerator();
                                while (valuesIterator.MoveNext())
                                {
                                    if (Convert.ToString(valuesIterator.Current) != string.Empty)
                                    {
                                        foundIdentifier = Convert.ToInt32(valuesIterator.Current);
                                        if (foundIdentifier != 0 && foundIdentifier != ((UserIdentity)userIdentity).UserId)
                                        {
                                            row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                            row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                            row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                            row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                            row[Constants.USER_ID_FIELD] = foundIdentifier;
                                            row[Constants.ROLE] = Constants.WEB_FLAG_YES;
                                            participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                            mapNumber++;
                                            participantCoordinatorCount++;
                                        }
                                    }
                                }
                            }

                            // Need to add the current user as coordinator
                            if (participantType == Constants.ROLE)
                            {
                                // A ROLE participant gets the importer as coordinator when asked,
                                // or when it would otherwise have none, so it ends up with at
                                // least one.
                                if (addSelfToParticipant || participantCoordinatorCount == 0)
                                {
                                    row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                    row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                    row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                    row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                    row[Constants.USER_ID_FIELD] = ((UserIdentity)userIdentity).UserId;
                                    row[Constants.ROLE] = Constants.WEB_FLAG_YES;
                                    participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                    mapNumber++;
                                    participantCoordinatorCount++;
                                }
                            }

                            // Need to add the current user as member
                            if (participantType == Constants.HUMAN && participantUserCount == 0 || participantType != Constants.HUMAN && (addSelfToParticipant || participantUserCount == 0))
                            {
                                // For a HUMAN participant the importer is added only when no user
                                // was added, keeping the one-user limit. For any other type, the
                                // importer is added when addSelfToParticipant is set or when there
                                // is no other user. For example, a HUMAN participant with one XPDL
                                // user does not get the importer.
                                row = participantDS.Tables[Constants.PARTICIPANT_TABLE].NewRow();
                                row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                                row[Constants.MAP_NUMBER_PROPERTY] = mapNumber;
                                row[Constants.TYPE_PROPERTY] = Constants.SELECTION_TYPE_USER_PROPERTY;
                                row[Constants.USER_ID_FIELD] = ((UserIdentity)userIdentity).UserId;
                                row[Constants.ROLE] = Constants.WEB_FLAG_NO;
                                participantDS.Tables[Constants.PARTICIPANT_TABLE].Rows.Add(row);
                                mapNumber++;
                                participantUserCount++;
                            }
                        }

                        // Every participant, reused global or new, gets one access row for this
                        // process.
                        row = participantDS.Tables[Constants.PARTICIPANT_ACCESS_TABLE].NewRow();
                        row[Constants.ID_FIELD] = processIdentifier;
                        row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdentifier;
                        // Records the document order of the participant within this process.
                        row[Constants.ACCESS_SEQUENCE_NUMBER_FIELD] = sequenceNumber;

                        xpdlExpresssionNode = null;
                        // Visibility defaults to the participant method.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_VISIBILITY_METHOD_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.VISIBILITY_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            row[Constants.VISIBILITY_PROPERTY] = Constants.XPDL_VISIBILITY_PARTICIPANT_METHOD;
                        }

                        xpdlExpresssionNode = null;
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ALLOW_NOTIFICATION, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.RECEIVE_NOTIFICATION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            // Notifications default to on.
                            row[Constants.RECEIVE_NOTIFICATION_PROPERTY] = Constants.WEB_FLAG_YES;
                        }

                        xpdlExpresssionNode = null;
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ALLOW_VIEW_FROM_WEB, manager);
                        // The three allow flags build accessRights as a bit mask: view adds 1,
                        // history adds 2, assign adds 4. For example, view and assign both set to
                        // WEB_FLAG_YES give 5.
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ALLOW_VIEW_FROM_WEB_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            if (xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES)
                            {
                                // Bit value 1 for viewing from the web.
                                accessRights++;
                            }
                        }
                        else
                        {
                            row[Constants.ALLOW_VIEW_FROM_WEB_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        xpdlExpresssionNode = null;
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ALLOW_USE_HISTORY, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ALLOW_USE_HISTORY_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            if (xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES)
                            {
                                // Bit value 2 for using history.
                                accessRights += 2;
                            }
                        }
                        else
                        {
                            row[Constants.ALLOW_USE_HISTORY_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        xpdlExpresssionNode = null;
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ALLOW_ASSIGN, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ALLOW_ASSIGN_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            if (xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES)
                            {
                                // Bit value 4 for assigning.
                                accessRights += 4;
                            }
                        }
                        else
                        {
                            row[Constants.ALLOW_ASSIGN_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        // Both branches store the computed mask; a participant with no allow flags
                        // gets 0.
                        if (accessRights > 0)
                        {
                            row[Constants.ACCESS_RIGHTS_PROPERTY] = accessRights;
                        }
                        else
                        {
                            row[Constants.ACCESS_RIGHTS_PROPERTY] = 0;
                        }

                        xpdlExpresssionNode = null;
                        // Access filter and access condition default to empty strings.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ACCESS_FILTER_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ACCESS_FILTER_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            row[Constants.ACCESS_FILTER_PROPERTY] = string.Empty;
                        }

                        xpdlExpresssionNode = null;
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PARTICIPANT_ACCESS_CONDITION_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ACCESS_CONDITION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            row[Constants.ACCESS_CONDITION_PROPERTY] = string.Empty;
                        }

                        // The access row is staged with the member and definition rows and saved
                        // in one call below.
                        participantDS.Tables[Constants.PARTICIPANT_ACCESS_TABLE].Rows.Add(row);
                        // Advances for every participant node, even a reused global one, so the
                        // next new participant gets a fresh identifier.
                        newParticipantIdentifier++;
                    }

                    // We are done with the participants now let us save them
                    try
                    {
                        // Saves definitions, members and access rows together. Data restrictions
                        // and performers rely on these participants.
                        processdefine.UpdateParticipant(participantDS);
                    }
                    catch (Exception exceptionObject)
                    {
                        // Uses the same LABEL_SRV_2448 prefix as the other save steps.
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                    }
                    finally
                    {
                        participantDS.Dispose();
                    }

                    // Process Data.
                    sequenceNumber = 0;
                    // Empty tables for process data, datasets, values, properties and
                    // restricted-access rows, all saved in one call.
                    processDataDS = processdefine.GetEmptyProcessData();
                    // Process data identifiers are consecutive from here, one per data field.
                    processDataIdentifier = processdefine.GetNewProcessDataIdentifier();
                    // Reserved words handed to EncodeName for data names only.
                    dataNameReserverWordList = new KeyedList();
                    dataNameReserverWordList.Add(Constants.PERIOD, Constants.PERIOD);
                    dataNameReserverWordList.Add(Constants.XPDL_BAS_DATA_TYPE_BOOLEAN, Constants.XPDL_BAS_DATA_TYPE_BOOLEAN);
                    dataNameReserverWordList.Add(Constants.REMINDER, Constants.REMINDER);
                    dataNameReserverWordList.Add(Constants.EXCEPTION, Constants.EXCEPTION);

                    // Every data field becomes a process data row, a dataset row, a properties
                    // row, an optional initial value row and optional access rows.
                    foreach (XmlNode node in xpdlWorkflowProcessHeaderNode.SelectNodes(Constants.XPDL_DATA_FIELDS_XPATH, manager))
                    {
                        // get a free id from WFCounter.
                        dataIdentifier = processdefine.GetWFCounter(Constants.WFCOUNTER_PROCESSDATA);
                        // A 1-based data order stored in the properties row.
                        sequenceNumber++;

                        row = processDataDS.Tables[Constants.PROCESS_DATA_TABLE].NewRow();
                        // All rows created for this field share this process data identifier.
                        row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = processDataIdentifier;

                        // need to keep track of the process data identifiers.
                        processDataIdHT.Add(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, processDataIdentifier);
                        // Imported process data is always local to the new process.
                        row[Constants.GLOBAL_PROPERTY] = Constants.WEB_FLAG_NO;
                        row[Constants.ID_FIELD] = processIdentifier;

                        // The stored name is encoded with the reserved words, while lookups use
                        // the raw XPDL id kept below.
                        row[Constants.NAME_PROPERTY] = string.IsNullOrEmpty(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value) ? string.Empty : Helper.EncodeName(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, true, dataNameReserverWordList, administrationRestrictNamesToAnsi);

                        // The raw id is needed for the formal parameter lookup, the portal web
                        // form check and error messages.
                        dataName = node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;

                        // Process Data Description.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.DESCRIPTION_XPDL_TAG, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DESCRIPTION_PROPERTY] = xpdlExpresssionNode.InnerText;
                        }
                        else
                        {
                            // Falls back to the encoded name.
                            row[Constants.DESCRIPTION_PROPERTY] = DataAccess.GetStringFieldValue(row, Constants.NAME_PROPERTY);
                        }

                        // The type comes from the basic type attribute, or failing that from the
                        // declared type id, translated through dataTypeHashtable.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_FIELDS_BASIC_TYPE_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_TYPE_PROPERTY] = dataTypeHashtable[xpdlExpresssionNode.Attributes[Constants.TYPE_XPDL_ATTRIBUTE].Value];
                            dataType = (string)dataTypeHashtable[xpdlExpresssionNode.Attributes[Constants.TYPE_XPDL_ATTRIBUTE].Value];
                        }
                        else
                        {
                            // A declared type is used only when no basic type exists.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_FIELDS_DECLARED_TYPE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.DATA_TYPE_PROPERTY] = dataTypeHashtable[xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value];
                                dataType = (string)dataTypeHashtable[xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value];
                            }
                        }

                        // Format and mask are stored when present and set to DBNull otherwise.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_FORMAT_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_FORMAT_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            row[Constants.DATA_FORMAT_PROPERTY] = DBNull.Value;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_MASK_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_MASK_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                        }
                        else
                        {
                            row[Constants.DATA_MASK_PROPERTY] = DBNull.Value;
                        }

                        // Length and precision must be integer text when present; otherwise
                        // Convert.ToInt32 throws and the import rolls back.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_LENGTH_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            // Length becomes an integer column value.
                            row[Constants.DATA_LENGTH_PROPERTY] = Convert.ToInt32(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value);
                        }
                        else
                        {
                            row[Constants.DATA_LENGTH_PROPERTY] = DBNull.Value;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_PRECISION_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_PRECISION_PROPERTY] = Convert.ToInt32(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value);
                        }
                        else
                        {
                            row[Constants.DATA_PRECISION_PROPERTY] = DBNull.Value;
                        }

                        processDataDS.Tables[Constants.PROCESS_DATA_TABLE].Rows.Add(row);

                        // The dataset row carries the storage identifier and type; each field gets
                        // its own WFCounter id.
                        row = processDataDS.Tables[Constants.DATASET_TABLE].NewRow();
                        row[Constants.DATASET_ID_FIELD] = dataIdentifier;
                        row[Constants.DATA_TYPE_PROPERTY] = dataType;
                        row[Constants.DATASET_IS_ARRAY_PROPERTY] = Constants.WEB_FLAG_NO;
                        row[Constants.PROCESS_DEFINITION_CREATION_TIME_PROPERTY] = DateTime.Now.ToUniversalTime();
                        row[Constants.PROCESS_DEFINITION_LAST_MODIFIED_TIME_PROPERTY] = DateTime.Now.ToUniversalTime();
                        row[Constants.DATASET_ARCHIVED_PROPERTY] = Constants.WEB_FLAG_NO;
                        // Every dataset row uses the process-wide storage method.
                        row[Constants.DATASET_FILE_STORAGE_PROPERTY] = processDataStorageMethod;
                        processDataDS.Tables[Constants.DATASET_TABLE].Rows.Add(row);

                        // Initial value.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_FIELDS_INITIAL_VALUE_XPATH, manager);
                        // A value row is added only when the XPDL has an initial value. Its index
                        // is 1, since imported data is not an array.
                        if (xpdlExpresssionNode != null)
                        {
                            row = processDataDS.Tables[Constants.DATASET_VALUE_TABLE].NewRow();
                            row[Constants.DATASET_ID_FIELD] = dataIdentifier;
                            // Imported values are never arrays, so the single value sits at index
                            // 1.
                            row[Constants.DATASET_VALUE_INDEX_FIELD] = 1;

                            // The type decides which value column receives the initial value.
                            if (dataType == Constants.DATA_TYPE_TEXT)
                            {
                                row[Constants.TEXT_VALUE_FIELD] = xpdlExpresssionNode.InnerText;
                                // When the first child is CDATA, only that section's text is kept
                                // rather than all inner text.
                                if (xpdlExpresssionNode.HasChildNodes && xpdlExpresssionNode.FirstChild.NodeType == XmlNodeType.CDATA)
                                {
                                    row[Constants.TEXT_VALUE_FIELD] = xpdlExpresssionNode.FirstChild.InnerText;
                                }
                            }
                            else if (dataType == Constants.DATA_TYPE_NUMERIC)
                            {
                                // Tries an integer first and then a double, both with the
                                // invariant culture and NumberStyles.Any. For example, "12" gives
                                // 12, "1.5" gives 1.5, and "abc" leaves the column unset.
                                if (Int32.TryParse(xpdlExpresssionNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out integerValue))
                                {
                                    row[Constants.NUMERIC_VALUE_FIELD] = integerValue;
                                }
                                else if (double.TryParse(xpdlExpresssionNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                                {
                                    // Used only when the text is not a valid integer.
                                    row[Constants.NUMERIC_VALUE_FIELD] = doubleValue;
                                }
                            }
                            else if (dataType == Constants.DATA_TYPE_DATETIME)
                            {
                                // Dates are parsed with the fixed XPDL culture; unparsable text
                                // throws and rolls the import back.
                                row[Constants.DATETIME_VALUE_FIELD] = Convert.ToDateTime(xpdlExpresssionNode.InnerText, new CultureInfo(Constants.XPDL_DATETIME_CULTURE));
                            }
                            else if (dataType == Constants.DATA_TYPE_FILE)
                            {
                                // File details come from a separate file node under the data
                                // field, not from the initial value text.
                                xpdlExpresssionNode = null;
                                xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_FIELDS_FILE_XPATH, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // The stored file name is the original name from the XPDL.
                                    row[Constants.FILE_NAME_FIELD] = xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_NAME_ATTRIBUTE].Value;
                                    // The extension runs from the last period of the path
                                    // attribute, so a path ending in report.pdf gives .pdf. The
                                    // path must contain a period, because Substring(-1) throws
                                    // otherwise and rolls the import back.
                                    fileNameExtension = xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_PATH_ATTRIBUTE].Value.Substring(xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_PATH_ATTRIBUTE].Value.LastIndexOf(Convert.ToChar(Constants.PERIOD)));
                                    // The stored path is built from the dataset identifier plus
                                    // the extension, not from the original file name.
                                    row[Constants.FILE_PATH_FIELD] = dataIdentifier.ToString() + Constants.FILE_PATH_SEPARATOR + fileNameExtension;
                                    row[Constants.FILE_DESCRIPTION_FIELD] = xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_DESCRIPTION_ATTRIBUTE].Value;
                                    // An empty content type falls back to
                                    // FILE_CONTENT_TYPE_DEFAULT.
                                    row[Constants.FILE_CONTENT_TYPE_FIELD] = xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_CONTENT_TYPE_ATTRIBUTE].Value != string.Empty ? xpdlExpresssionNode.Attributes[Constants.XPDL_FILE_CONTENT_TYPE_ATTRIBUTE].Value : Constants.FILE_CONTENT_TYPE_DEFAULT;

                                    // Without base64 content, the value row holds only the file
                                    // metadata.
                                    if (!string.IsNullOrEmpty(xpdlExpresssionNode.InnerText))
                                    {
                                        // Invalid base64 throws a FormatException and rolls the
                                        // import back.
                                        bytes = Convert.FromBase64String(xpdlExpresssionNode.InnerText);

                                        // the web form of a process that runs in the portal
                                        if (dataName == Constants.XPDL_BINARY_NAME && isProcessRunnableinPortal)
                                        {
                                            // Convert.FromBase64String returns an array, so this
                                            // flag is set whenever a non-empty binary with the web
                                            // form name is imported into a portal process.
                                            hasWebFormContent = bytes != null;
                                        }

                                        // Any storage method other than WEB_FLAG_YES writes the
                                        // bytes to disk under the dataset folder for the current
                                        // UTC time.
                                        if (processDataStorageMethod != Constants.WEB_FLAG_YES)
                                        {
                                            // File writes are not part of the database
                                            // transaction, so a file written here remains on disk
                                            // even if a later step rolls back.
                                            File.WriteAllBytes(
                                                dataset.GetWorkflowDataSetFolderPath(DateTime.Now.ToUniversalTime(), false, engineDataSetPath) + Constants.WEB_BACKSLASH + DataAccess.GetStringFieldValue(row, Constants.FILE_PATH_FIELD),
                                                bytes);
                                        }
                                        else
                                        {
                                            // With database storage, the bytes go into the value
                                            // row.
                                            row[Constants.FILE_CONTENT_FIELD] = bytes;
                                        }
                                    }
                                }
                            }

                            // The value row is added even for a file field that has no file node.
                            processDataDS.Tables[Constants.DATASET_VALUE_TABLE].Rows.Add(row);
                        }

                        // The properties row links the process, the process data and its dataset,
                        // with the data order.
                        row = processDataDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].NewRow();
                        row[Constants.ID_FIELD] = processIdentifier;
                        row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = processDataIdentifier;
                        row[Constants.PROCESS_DATA_DATASET_ID_FIELD] = dataIdentifier;
                        row[Constants.ACCESS_SEQUENCE_NUMBER_FIELD] = sequenceNumber;

                        // A formal parameter named after this data field gives its direction. The
                        // raw name is inserted into the XPath, and an absent or empty mode leaves
                        // the direction unset.
                        xpdlExpresssionNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.FORMAL_PARAMETER_XPATH_PREFIX + dataName + Constants.XPATH_SUFFIX, manager);
                        if (xpdlExpresssionNode != null && xpdlExpresssionNode.Attributes[Constants.MODE_XPDL_ATTRIBUTE].Value != string.Empty)
                        {
                            row[Constants.DIRECTION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.MODE_XPDL_ATTRIBUTE].Value;
                        }

                        // The mere presence of the restricted node makes the data restricted.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_RESTRICTED_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            isRestricted = true;
                        }
                        else
                        {
                            isRestricted = false;
                        }
                        // Also decides below whether access-control participants are read.
                        row[Constants.DATA_RESTRICTED_PROPERTY] = isRestricted ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;

                        // The enabled, notification, view and history flags are normalised to
                        // WEB_FLAG_YES or WEB_FLAG_NO. Enabled defaults to yes and the others to
                        // no.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ENABLED_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.ENABLED_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            row[Constants.ENABLED_PROPERTY] = Constants.WEB_FLAG_YES;
                        }

                        // Only an exact WEB_FLAG_YES turns on the notification, view or history
                        // flag.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_RECEIVE_NOTIFICATION_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_RECEIVE_NOTIFICATION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            row[Constants.DATA_RECEIVE_NOTIFICATION_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_VIEW_FROM_WEB_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_VIEW_FROM_WEB_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            row[Constants.DATA_VIEW_FROM_WEB_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_USE_HISTORY_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_USE_HISTORY_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            row[Constants.DATA_USE_HISTORY_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        // Column size order: numeric content is used as given. Otherwise a field
                        // visible on the web or used in history gets
                        // portalDefaultProcessDataColumnSize, and anything else gets DBNull. The
                        // view and history flags must therefore be set first.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_COLUMN_SIZE_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            // A non-numeric size is treated as if the node were missing.
                            if (ConvertHelper.IsInt32(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value))
                            {
                                row[Constants.DATA_COLUMN_SIZE_PROPERTY] = Convert.ToInt32(xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value);
                            }
                            else if (DataAccess.GetStringFieldValue(row, Constants.DATA_VIEW_FROM_WEB_PROPERTY) == Constants.WEB_FLAG_YES
                                || DataAccess.GetStringFieldValue(row, Constants.DATA_USE_HISTORY_PROPERTY) == Constants.WEB_FLAG_YES)
                            {
                                // For example, a size of "abc" on a field with view set to
                                // WEB_FLAG_YES stores the portal default.
                                row[Constants.DATA_COLUMN_SIZE_PROPERTY] = portalDefaultProcessDataColumnSize;
                            }
                            else
                            {
                                // Non-numeric size on a field neither visible nor in history
                                // leaves the column DBNull.
                                row[Constants.DATA_COLUMN_SIZE_PROPERTY] = DBNull.Value;
                            }
                        }
                        else if (DataAccess.GetStringFieldValue(row, Constants.DATA_VIEW_FROM_WEB_PROPERTY) == Constants.WEB_FLAG_YES
                            || DataAccess.GetStringFieldValue(row, Constants.DATA_USE_HISTORY_PROPERTY) == Constants.WEB_FLAG_YES)
                        {
                            row[Constants.DATA_COLUMN_SIZE_PROPERTY] = portalDefaultProcessDataColumnSize;
                        }
                        else
                        {
                            row[Constants.DATA_COLUMN_SIZE_PROPERTY] = DBNull.Value;
                        }

                        xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_DATA_SHOW_IN_LIST_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            row[Constants.DATA_SHOW_IN_LIST_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value == Constants.WEB_FLAG_YES ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO;
                        }
                        else
                        {
                            row[Constants.DATA_SHOW_IN_LIST_PROPERTY] = Constants.WEB_FLAG_NO;
                        }

                        // Added before the restricted-access rows, which refer to the same process
                        // data.
                        processDataDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].Rows.Add(row);

                        // participants allowed to access a restricted process data
                        if (isRestricted)
                        {
                            // Each access-control node names a participant by XPDL id.
                            foreach (XmlNode node2 in node.SelectNodes(Constants.ACCESS_CONTROL_XPATH, manager))
                            {
                                // Participants were saved earlier, so every participant id is
                                // already in the table; an unknown name fails the import.
                                if (participantIdHT[node2.InnerText] != null)
                                {
                                    row = processDataDS.Tables[Constants.PROCESS_DATA_PARTICIPANT_TABLE].NewRow();
                                    row[Constants.ID_FIELD] = processIdentifier;
                                    row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = processDataIdentifier;
                                    row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdHT[node2.InnerText];
                                    processDataDS.Tables[Constants.PROCESS_DATA_PARTICIPANT_TABLE].Rows.Add(row);
                                }
                                else
                                {
                                    // The message names the unknown participant and the data
                                    // field.
                                    throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + String.Format(Convert.ToString(labelCollection[Constants.LABEL_SRV_2449]), node2.InnerText, dataName));
                                }
                            }
                        }

                        // The next data field gets the next process data identifier.
                        processDataIdentifier++;
                    }

                    // We are done with the data let us save them
                    try
                    {
                        // Saves all process data tables together before activities, which refer to
                        // them.
                        processdefine.UpdateProcessData(processDataDS);
                    }
                    catch (Exception exceptionObject)
                    {
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                    }
                    finally
                    {
                        processDataDS.Dispose();
                    }

                    // Activities.
                    activityDS = processdefine.GetEmptyActivity(processIdentifier);
                    // Activity identifiers are consecutive from here within the new process.
                    activityIdentifier = processdefine.GetNewActivityIdentifier(processIdentifier);
                    sequenceNumber = 1;
                    // Activities are handled in document order, and sequenceNumber starts at 1.
                    foreach (XmlNode node in xpdlWorkflowProcessHeaderNode.SelectNodes(Constants.XPDL_ACTIVITIES_XPATH, manager))
                    {
                        // The END pseudo activity gets no definition row.
                        if (node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value != Constants.END)
                        {
                            row = activityDS.Tables[Constants.ACTIVITY_DEFINITION_TABLE].NewRow();
                            row[Constants.ID_FIELD] = processIdentifier;
                            row[Constants.ACTIVITY_DEFINITION_IDENTIFIER_PROPERTY] = activityIdentifier;

                            // Keyed by raw XPDL id. A duplicate activity id throws and rolls the
                            // import back.
                            activityIdHT.Add(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, activityIdentifier);

                            // keep track of the activity.
                            activityNameHT.Add(activityIdentifier, node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value);

                            // The document order is stored as the activity sequence.
                            row[Constants.ACCESS_SEQUENCE_NUMBER_FIELD] = sequenceNumber;

                            // Kind is chosen with tool first, then interactive (no
                            // implementation), then subflow, and otherwise route.
                            isTool = node.SelectSingleNode(Constants.XPDL_TOOL_XPATH, manager) != null;
                            isSubProcess = node.SelectSingleNode(Constants.XPDL_SUBFLOW_XPATH, manager) != null;
                            isInteractive = node.SelectSingleNode(Constants.XPDL_NO_IMPLEMENTATION_XPATH, manager) != null;

                            row[Constants.NAME_PROPERTY] = string.IsNullOrEmpty(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value) ? string.Empty : Helper.EncodeName(node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value, true, null, administrationRestrictNamesToAnsi);
                            activityName = DataAccess.GetStringFieldValue(row, Constants.NAME_PROPERTY);

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.DESCRIPTION_XPDL_TAG, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.DESCRIPTION_PROPERTY] = xpdlExpresssionNode.InnerText;
                            }
                            else
                            {
                                row[Constants.DESCRIPTION_PROPERTY] = DataAccess.GetStringFieldValue(row, Constants.NAME_PROPERTY);
                            }

                            // An activity matching more than one kind is classed by the first
                            // match in this order.
                            if (isTool)
                            {
                                row[Constants.ACTIVITY_KIND_PROPERTY] = Constants.ACTIVITY_KIND_SYSTEM;
                            }
                            else if (isInteractive)
                            {
                                row[Constants.ACTIVITY_KIND_PROPERTY] = Constants.ACTIVITY_KIND_INTERACTIVE;
                            }
                            else if (isSubProcess)
                            {
                                row[Constants.ACTIVITY_KIND_PROPERTY] = Constants.SUBPROCESS_PROPERTY;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_KIND_PROPERTY] = Constants.ACTIVITY_KIND_ROUTE;
                            }

                            // A limit node sets the count with instance frequency; the later
                            // execution-limit and frequency nodes may overwrite both.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_LIMIT_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY] = xpdlExpresssionNode.InnerText;
                                row[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY] = Constants.EXECUTION_FREQUENCY_INSTANCE;
                            }

                            // Without an explicit start mode, tool activities start automatically
                            // and all others manually.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_START_MODE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.START_MODE_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else if (isTool)
                            {
                                row[Constants.START_MODE_PROPERTY] = Constants.XPDL_START_MODE_AUTOMATIC;
                            }
                            else
                            {
                                row[Constants.START_MODE_PROPERTY] = Constants.XPDL_START_MODE_MANUAL;
                            }

                            // Recorded now and resolved after all activities are saved, because
                            // the linked activity may come later in the document.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_LINKED_ACTIVITY_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                // Reads the identifier back from the row as the hashtable key.
                                linkedActivityHT.Add(DataAccess.GetInt32FieldValue(row, Constants.ACTIVITY_DEFINITION_IDENTIFIER_PROPERTY, -1), xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value);
                            }

                            // The activity's data reference is resolved through processDataIdHT by
                            // raw XPDL id.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_DATA_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_DATA_PROCESS_ID_FIELD] = processIdentifier;
                                row[Constants.ACTIVITY_DATA_ID_FIELD] = processDataIdHT[xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value];
                            }

                            // Notify-assignee, notify-completion, notify-deadline, reassign and
                            // delegate each default to WEB_FLAG_YES when absent.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_NOTIFY_ASSIGNEE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_NOTIFY_ASSIGNEE_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_NOTIFY_ASSIGNEE_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_NOTIFY_COMPLETION_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_NOTIFY_COMPLETION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_NOTIFY_COMPLETION_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_NOTIFY_DEADLINE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_NOTIFY_DEADLINE_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_NOTIFY_DEADLINE_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_ALLOW_REASSIGN_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_ALLOW_REASSIGN_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_ALLOW_REASSIGN_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_ALLOW_DELEGATE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_ALLOW_DELEGATE_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ACTIVITY_ALLOW_DELEGATE_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            // Icon, duration, deadline, URL, MRU and save-as are set only when
                            // present in the XPDL.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_ICON_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_ICON_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ENABLED_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ENABLED_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }
                            else
                            {
                                row[Constants.ENABLED_PROPERTY] = Constants.WEB_FLAG_YES;
                            }

                            // Overrides any count set from the activity limit node above.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_EXECUTION_LIMIT_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_COUNT_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            // The limit data reference is resolved to a process data identifier.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_LIMIT_DATA_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_LIMIT_DATA_ID_FIELD] = processDataIdHT[xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value];
                            }

                            // Overrides the instance frequency set by the activity limit node.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_EXECUTION_FREQUENCY_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEFINITION_ALLOWED_EXECUTION_FREQUENCY_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            // Unlike the process level, no default visibility is written for
                            // activities.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PROCESS_DEFINITION_TODOLISTVISIBILITY, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEFINITION_TODOLISTVISIBILITY_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_DURATION_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_DURATION_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_ACTIVITY_DEADLINE_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.ACTIVITY_DEADLINE_PROPERTY] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            // The activity-level URL, MRU and save-as use the same XPaths as the
                            // process header.
                            xpdlExpresssionNode = node.SelectSingleNode(Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL_XPATH, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEF_INITIALFORMRELATIVEPAGEURL] = xpdlExpresssionNode.InnerText;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.PROCESS_DEF_ENABLE_MRU, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEF_ENABLEMRU] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            xpdlExpresssionNode = node.SelectSingleNode(Constants.PROCESS_DEF_ENABLE_SAVEAS, manager);
                            if (xpdlExpresssionNode != null)
                            {
                                row[Constants.PROCESS_DEF_ENABLESAVEAS] = xpdlExpresssionNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value;
                            }

                            // performer.
                            if (isTool || isInteractive)
                            {
                                // Only tool and interactive activities take a performer.
                                xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_PERFORMER_XPATH, manager);
                                // The SYSTEM performer leaves the participant unset; any other
                                // performer is resolved through participantIdHT.
                                if (xpdlExpresssionNode != null && xpdlExpresssionNode.InnerText != Constants.XPDL_PERFORMER_SYSTEM)
                                {
                                    row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdHT[xpdlExpresssionNode.InnerText];
                                }
                            }

                            // tool application.
                            if (isTool)
                            {
                                xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_TOOL_XPATH, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // The activity's tool id selects its application, whose
                                    // version value is the key stored in applicationIDHT before
                                    // the transaction.
                                    applicationNode = xpdlWorkflowProcessHeaderNode.SelectSingleNode(Constants.XPDL_APPLICATION_XPATH_PREFIX + xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value + Constants.XPDL_APPLICATION_VERSION_XPATH_SUFFIX, manager);
                                    // Resolves to an application identifier checked before the
                                    // transaction began.
                                    row[Constants.AUTOMATIC_TOOL_PROC_IDENTIFIER] = applicationIDHT[applicationNode.Attributes[Constants.CONTENT_XPDL_ATTRIBUTE].Value];
                                    // Kept to fetch the application's formal parameters below.
                                    toolApplicationId = xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;
                                }
                            }

                            // sub process.
                            if (isSubProcess)
                            {
                                // Subflow activities store the called process name, version and
                                // execution mode.
                                xpdlExpresssionNode = node.SelectSingleNode(Constants.XPDL_SUBFLOW_XPATH, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // A subflow whose id differs from this process's original name
                                    // refers to another process.
                                    if (originalProcessName != xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value)
                                    {
                                        subProcessName = xpdlExpresssionNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;
                                    }
                                    else
                                    {
                                        // A subflow calling this same process uses the name
                                        // actually saved, after encoding and de-duplication.
                                        subProcessName = processNameSave;
                                    }
                                    row[Constants.SUBPROCESS_NAME_FIELD] = subProcessName;

                                    // The version is optional; when present it must be an integer
                                    // to be stored.
                                    if (xpdlExpresssionNode.Attributes[Constants.VERSION_XPDL_ATTRIBUTE] != null)
                                    {
                                        if (int.TryParse(xpdlExpresssionNode.Attributes[Constants.VERSION_XPDL_ATTRIBUTE].Value, out subProcessVersion))
                                        {
                                            row[Constants.SUBPROCESS_VERSION_FIELD] = subProcessVersion;
                                        }
                                        else
                                        {
                                            // An unparsable version stores DBNull, and TryParse
                                            // sets subProcessVersion to 0.
                                            row[Constants.SUBPROCESS_VERSION_FIELD] = DBNull.Value;
                                        }
                                    }
                                    else
                                    {
                                        // With no version, 0 keeps error messages below from
                                        // adding a version suffix.
                                        subProcessVersion = 0;
                                        row[Constants.SUBPROCESS_VERSION_FIELD] = DBNull.Value;
                                    }
                                    // The execution attribute is copied as it stands.
                                    row[Constants.SUBPROCESS_EXECUTION_FIELD] = xpdlExpresssionNode.Attributes[Constants.XPDL_EXECUTION_ATTRIBUTE].Value;
                                }
                            }

                            // Each activity is saved immediately, before its parameters, so
                            // GetSubProcessIdentifier below can find it by process and activity
                            // identifier.
                            activityDS.Tables[Constants.ACTIVITY_DEFINITION_TABLE].Rows.Add(row);
                            try
                            {
                                // Saves the same dataset each time; parameter rows added later are
                                // saved in the next call or the final save.
                                processdefine.UpdateActivity(activityDS);
                            }
                            catch (Exception exceptionObject)
                            {
                                throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                            }

                            // parameters of the tool application or of the sub process.
                            if (isTool || isSubProcess)
                            {
                                // Tool parameters come from the activity's tool element, subflow
                                // parameters from its subflow element.
                                if (isTool)
                                {
                                    parameterNodeList = node.SelectNodes(Constants.XPDL_TOOL_ACTUAL_PARAMETERS_XPATH, manager);
                                }
                                else
                                {
                                    parameterNodeList = node.SelectNodes(Constants.XPDL_SUBFLOW_ACTUAL_PARAMETERS_XPATH, manager);
                                }

                                if (isTool)
                                {
                                    // A tool's formal parameters are read from its application
                                    // definition and paired with actual parameters by position.
                                    formalParameterNodeList = xpdlWorkflowProcessHeaderNode.SelectNodes(Constants.XPDL_APPLICATION_XPATH_PREFIX + toolApplicationId + Constants.XPDL_APPLICATION_FORMAL_PARAMETERS_XPATH_SUFFIX, manager);
                                }
                                else
                                {
                                    // A result of -1 means the called process could not be found,
                                    // which fails the import.
                                    subProcessId = new WorkflowDefinitionsManager(jm).GetSubProcessIdentifier(processIdentifier, activityIdentifier);
                                    if (subProcessId == -1)
                                    {
                                        // The message names the subprocess, with the version
                                        // suffix when a version was given.
                                        throw new Exception(String.Format(Convert.ToString(labelCollection[Constants.LABEL_SRV_SUBPROCESS_NOT_FOUND]), subProcessName + (subProcessVersion > 0 ? Constants.SUBPROCESS_VERSION_SEPARATOR + subProcessVersion : string.Empty)));
                                    }
                                    subProcessParameterDS = processdefine.GetSubProcessParam(subProcessId);
                                    // Passing more actual parameters than the called process
                                    // defines fails the import; fewer is allowed.
                                    if (parameterNodeList.Count > subProcessParameterDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].Rows.Count)
                                    {
                                        throw new Exception(String.Format(Convert.ToString(labelCollection[Constants.LABEL_SRV_SUBPROCESS_PARAMETER_COUNT]), new object[] { activityName, subProcessName + (subProcessVersion > 0 ? Constants.SUBPROCESS_VERSION_SEPARATOR + subProcessVersion : string.Empty) }));
                                    }
                                }

                                // Parameters are handled by position, which matters for tool
                                // formal parameters and unnamed subflow parameters.
                                for (int parameterIndex = 0; parameterIndex < parameterNodeList.Count; parameterIndex++)
                                {
                                    // Per-parameter state is reset so nothing carries over from
                                    // the previous parameter.
                                    parameterName = null;
                                    parameterDataType = null;
                                    isSkippedParameter = false;
                                    actualParameterNode = parameterNodeList.Item(parameterIndex);

                                    // For a subflow, a name and direction are chosen for the
                                    // parameter before its value is classified.
                                    if (isSubProcess)
                                    {
                                        // A named parameter with a data type attribute is matched
                                        // by name; otherwise it is matched by position.
                                        if (actualParameterNode.Attributes.Count > 0 && actualParameterNode.Attributes[Constants.NAME_XPDL_ATTRIBUTE] != null && actualParameterNode.Attributes[Constants.DATA_TYPE_XPDL_ATTRIBUTE] != null)
                                        {
                                            DataView parameterView = subProcessParameterDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].DefaultView;
                                            // Single quotes are doubled for the RowFilter
                                            // expression; for example, O'B becomes O''B.
                                            parameterView.RowFilter = Constants.PARAMETER_ROW_FILTER_PREFIX + actualParameterNode.Attributes[Constants.NAME_XPDL_ATTRIBUTE].Value.Replace(Constants.SINGLE_QUOTE, Constants.ESCAPED_SINGLE_QUOTE) + Constants.SINGLE_QUOTE;
                                            // A name found among the called process's parameters
                                            // takes that parameter's name and direction.
                                            if (parameterView.Count > 0)
                                            {
                                                parameterName = DataAccess.GetStringFieldValue(parameterView[0], Constants.NAME_PROPERTY);
                                                parameterDataType = DataAccess.GetStringFieldValue(parameterView[0], Constants.DIRECTION_PROPERTY);
                                            }
                                            else
                                            {
                                                // Otherwise the XPDL name is used, and its data type
                                                // attribute serves as the direction.
                                                parameterName = actualParameterNode.Attributes[Constants.NAME_XPDL_ATTRIBUTE].Value;
                                                parameterDataType = actualParameterNode.Attributes[Constants.DATA_TYPE_XPDL_ATTRIBUTE].Value;
                                            }
                                        }
                                        else
                                        {
                                            // Positional matching stops once the called process
                                            // has no more parameters.
                                            if (parameterIndex >= subProcessParameterDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].Rows.Count)
                                            {
                                                break;
                                            }
                                            // The parameter at the same position supplies the name
                                            // and direction.
                                            parameterName = DataAccess.GetStringFieldValue(subProcessParameterDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].Rows[parameterIndex], Constants.NAME_PROPERTY);
                                            parameterDataType = DataAccess.GetStringFieldValue(subProcessParameterDS.Tables[Constants.PROCESS_DATA_PROPERTIES_TABLE].Rows[parameterIndex], Constants.DIRECTION_PROPERTY);
                                        }
                                    }

                                    if (isTool)
                                    {
                                        // The formal parameter at the same index describes this
                                        // tool argument.
                                        formalParameterNode = formalParameterNodeList.Item(parameterIndex);
                                        // A formal parameter with a reserved name is never treated
                                        // as a process data reference.
                                        if (formalParameterNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value != null && formalParameterNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value != string.Empty && Constants.RESERVED_PARAMETER_NAMES.IndexOf(formalParameterNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value) != -1)
                                        {
                                            isProcessDataParameter = false;
                                            isSkippedParameter = true;
                                        }
                                    }

                                    // An actual parameter is a process data reference when its
                                    // text is a known data id and it is not a CDATA section; CDATA
                                    // means literal text.
                                    if (!isSkippedParameter)
                                    {
                                        if (processDataIdHT.Contains(actualParameterNode.InnerText))
                                        {
                                            isProcessDataParameter = true;
                                            // CDATA marks literal text even if it matches a data
                                            // name.
                                            if (actualParameterNode.HasChildNodes && actualParameterNode.FirstChild.NodeType == XmlNodeType.CDATA)
                                            {
                                                isProcessDataParameter = false;
                                            }
                                        }
                                        else
                                        {
                                            isProcessDataParameter = false;
                                        }
                                    }

                                    // The value type is cleared for every parameter, and set again
                                    // only for IN parameters with an extended value.
                                    parameterValueType = null;
                                    if (isTool)
                                    {
                                        // For tools, the direction comes from the formal
                                        // parameter's mode.
                                        parameterDataType = formalParameterNode.Attributes[Constants.MODE_XPDL_ATTRIBUTE].Value;
                                    }

                                    // Only IN parameters read an extended value from the activity.
                                    if (parameterDataType == Constants.PARAMETER_MODE_IN)
                                    {
                                        extendedParameterNode = null;
                                        if (isTool)
                                        {
                                            // For tools, the extended value is found by formal
                                            // parameter id; for subflows, by parameter name.
                                            extendedParameterNode = node.SelectSingleNode(Constants.XPDL_TOOL_EXTENDED_PARAMETER_XPATH_PREFIX + formalParameterNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value + Constants.XPATH_SUFFIX, manager);
                                        }
                                        else
                                        {
                                            // The subflow lookup uses the resolved parameter name.
                                            extendedParameterNode = node.SelectSingleNode(Constants.XPDL_SUBFLOW_EXTENDED_PARAMETER_XPATH_PREFIX + parameterName + Constants.XPATH_SUFFIX, manager);
                                        }

                                        if (extendedParameterNode != null)
                                        {
                                            parameterValue = extendedParameterNode.InnerText;
                                            // An extended value naming a data field becomes a data
                                            // reference, unless it is CDATA.
                                            if (processDataIdHT.Contains(extendedParameterNode.InnerText))
                                            {
                                                parameterValueType = Constants.TYPE_DATA;
                                                // CDATA content is kept as text.
                                                if (extendedParameterNode.HasChildNodes && extendedParameterNode.FirstChild.NodeType == XmlNodeType.CDATA)
                                                {
                                                    parameterValueType = Constants.DATA_TYPE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // Any other extended value is literal text.
                                                parameterValueType = Constants.DATA_TYPE_TEXT;
                                            }
                                        }
                                    }

                                    row = activityDS.Tables[Constants.ACTIVITY_PARAMETER_TABLE].NewRow();
                                    row[Constants.ID_FIELD] = processIdentifier;
                                    row[Constants.ACTIVITY_DEFINITION_IDENTIFIER_PROPERTY] = activityIdentifier;
                                    // The row type records whether the actual parameter is a data
                                    // reference or literal text.
                                    row[Constants.TYPE_PROPERTY] = isProcessDataParameter ? Constants.TYPE_DATA : Constants.DATA_TYPE_TEXT;
                                    if (isTool)
                                    {
                                        // Tool rows take name and direction from the formal
                                        // parameter.
                                        row[Constants.PARAMETER_NAME_FIELD] = formalParameterNode.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;
                                        row[Constants.DIRECTION_PROPERTY] = formalParameterNode.Attributes[Constants.MODE_XPDL_ATTRIBUTE].Value;
                                    }
                                    else
                                    {
                                        // Subflow rows take the name and direction chosen above.
                                        row[Constants.PARAMETER_NAME_FIELD] = parameterName;
                                        row[Constants.DIRECTION_PROPERTY] = parameterDataType;
                                    }

                                    // A data reference stores the process data id, plus the
                                    // extended value as either a second data id or text.
                                    if (isProcessDataParameter)
                                    {
                                        row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = processDataIdHT[actualParameterNode.InnerText];
                                        if (parameterValueType == Constants.TYPE_DATA)
                                        {
                                            // The extended value names a data field, stored as its
                                            // identifier.
                                            row[Constants.PARAMETER_VALUE_DATA_ID_FIELD] = processDataIdHT[parameterValue];
                                        }
                                        else if (parameterValueType == Constants.DATA_TYPE_TEXT)
                                        {
                                            if (parameterValue != null && parameterValue != string.Empty)
                                            {
                                                // XPDL newline markers are converted before storing
                                                // the text.
                                                row[Constants.TEXT_VALUE_FIELD] = parameterValue.Replace(Constants.XPDL_NEW_LINE_CHAR, Constants.NEW_LINE_CR);
                                            }
                                            else
                                            {
                                                row[Constants.TEXT_VALUE_FIELD] = DBNull.Value;
                                            }
                                        }
                                    }
                                    else if (actualParameterNode.InnerText != null && actualParameterNode.InnerText != string.Empty)
                                    {
                                        // Literal actual parameters are stored with the same
                                        // newline conversion.
                                        row[Constants.TEXT_VALUE_FIELD] = actualParameterNode.InnerText.Replace(Constants.XPDL_NEW_LINE_CHAR, Constants.NEW_LINE_CR);
                                    }
                                    else
                                    {
                                        row[Constants.TEXT_VALUE_FIELD] = DBNull.Value;
                                    }

                                    // The script type is copied only when present.
                                    if (actualParameterNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE] != null)
                                    {
                                        row[Constants.PARAMETER_SCRIPT_TYPE_FIELD] = actualParameterNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE].Value;
                                    }
                                    activityDS.Tables[Constants.ACTIVITY_PARAMETER_TABLE].Rows.Add(row);
                                }
                            }
                        }

                        // notifications of the activity
                        numNotifyStepNodeList = node.SelectNodes(Constants.XPDL_NOTIFICATIONS_XPATH, manager);
                        // Runs for every activity node, including END, so the END node also
                        // consumes an activity identifier and a sequence number.
                        numNotifyStepForActivity.Add(activityIdentifier, numNotifyStepNodeList);

                        // Both counters advance together for every node.
                        sequenceNumber++;
                        activityIdentifier++;
                    }

                    // linked activities
                    foreach (int linkedActivityId in linkedActivityHT.Keys)
                    {
                        // Each linked activity is reloaded from the database, since it was saved
                        // already.
                        linkedActivityDS = processdefine.GetActivity(processIdentifier, linkedActivityId.ToString(), false);

                        // The activity was saved in the loop above, so its row exists.
                        row = linkedActivityDS.Tables[Constants.ACTIVITY_DEFINITION_TABLE].Rows[0];
                        row[Constants.LINKED_PROCESS_ID_FIELD] = processIdentifier;
                        // The link target is resolved from its XPDL id now that every activity has
                        // an identifier.
                        row[Constants.LINKED_ACTIVITY_ID_FIELD] = activityIdHT[linkedActivityHT[linkedActivityId]];

                        try
                        {
                            processdefine.UpdateActivity(linkedActivityDS);
                        }
                        catch (Exception exceptionObject)
                        {
                            throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                        }
                    }

                    // notifications
                    foreach (int activityId in numNotifyStepForActivity.Keys)
                    {
                        // Notification rows are built only after all activities exist, because
                        // notifications may target later activities.
                        numNotifyStepNodeList = (XmlNodeList)numNotifyStepForActivity[activityId];
                        if (numNotifyStepNodeList != null)
                        {
                            // Numbering restarts from GetNewNumNotifyIdentifier for each activity
                            // entry and rises by one per notification node.
                            numNotifyStep = processdefine.GetNewNumNotifyIdentifier(processIdentifier, activityIdentifier);

                            foreach (XmlNode node3 in numNotifyStepNodeList)
                            {
                                row = activityDS.Tables[Constants.ACTIVE_EXECUTION_CRITERIA_TABLE].NewRow();
                                row[Constants.ID_FIELD] = processIdentifier;
                                row[Constants.ACTIVITY_DEFINITION_IDENTIFIER_PROPERTY] = activityId;
                                // Each notification gets its own number within the activity.
                                row[Constants.XPDL_ACTIVITY_NUMNOTIFY_ID] = numNotifyStep;

                                numNotifyStep++;
                                // The message type is taken from its attribute, with
                                // XPDL_ACTIVITY_XPDLTYPE_ACTIVITY as the fallback.
                                if (node3.Attributes[Constants.XPDL_MESSAGE_TYPE].Value != null)
                                {
                                    row[Constants.XPDL_ACTIVITY_XPDLTYPE2] = node3.Attributes[Constants.XPDL_MESSAGE_TYPE].Value;
                                }
                                else
                                {
                                    row[Constants.XPDL_ACTIVITY_XPDLTYPE2] = Constants.XPDL_ACTIVITY_XPDLTYPE_ACTIVITY;
                                }

                                // The type attribute decides which column receives the target
                                // named in the "to" attribute.
                                row[Constants.TYPE_PROPERTY] = node3.Attributes[Constants.XPDL_ACTIVITY_TYPE].Value;

                                // Participant targets must be known participants; otherwise the
                                // import fails.
                                if (node3.Attributes[Constants.XPDL_ACTIVITY_TYPE].Value == Constants.XPDL_ACTIVITY_TYPE_PARTICIPANT)
                                {
                                    if (participantIdHT[node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value] != null)
                                    {
                                        row[Constants.PARTICIPANT_IDENTIFIER_PROPERTY] = participantIdHT[node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value];
                                    }
                                    else
                                    {
                                        // The message names the unknown participant and the
                                        // activity by its XPDL id.
                                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + String.Format(Convert.ToString(labelCollection[Constants.LABEL_SRV_2450]), node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value, activityNameHT[activityId].ToString()));
                                    }
                                }
                                else if (node3.Attributes[Constants.XPDL_ACTIVITY_TYPE].Value == Constants.XPDL_ACTIVITY_TYPE_ACTIVITY)
                                {
                                    // Activity targets store the process id and the target
                                    // activity id.
                                    row[Constants.XPDL_ACTIVITY_ACTIVITY_ID] = processIdentifier;
                                    row[Constants.XPDL_ACTIVITY_XPDLID_ACTIVITY] = activityIdHT[node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value];
                                }
                                else if (node3.Attributes[Constants.XPDL_ACTIVITY_TYPE].Value == Constants.TYPE_DATA)
                                {
                                    // An unknown data target is stored as DBNull rather than
                                    // failing.
                                    if (processDataIdHT[node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value] != null)
                                    {
                                        row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = processDataIdHT[node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value];
                                    }
                                    else
                                    {
                                        row[Constants.PROCESS_DATA_IDENTIFIER_PROPERTY] = DBNull.Value;
                                    }
                                }
                                else if (node3.Attributes[Constants.XPDL_ACTIVITY_TYPE].Value == Constants.XPDL_ACTIVITY_USER_DEFINED)
                                {
                                    // User-defined targets are stored as the raw text.
                                    row[Constants.XPDL_ACTIVITY_USER_DEFINED] = node3.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value;
                                }

                                // The optional notify data attribute is resolved to a process data
                                // identifier.
                                if (node3.Attributes[Constants.XPDL_NOTIFY_DATA_ATTRIBUTE] != null && !string.IsNullOrEmpty(node3.Attributes[Constants.XPDL_NOTIFY_DATA_ATTRIBUTE].Value))
                                {
                                    row[Constants.NOTIFY_DATA_ID_FIELD] = processDataIdHT[node3.Attributes[Constants.XPDL_NOTIFY_DATA_ATTRIBUTE].Value];
                                }

                                // An optional condition, with XPDL newlines converted to
                                // NEW_LINE_CR, and its script language when given.
                                xpdlExpresssionNode = node3.SelectSingleNode(Constants.CONDITION_XPATH, manager);
                                if (xpdlExpresssionNode != null)
                                {
                                    // Uses NEW_LINE_CR, while transition conditions below use
                                    // CONDITION_NEW_LINE.
                                    row[Constants.CONDITION] = xpdlExpresssionNode.InnerText.Replace(Constants.XPDL_NEW_LINE_CHAR, Constants.NEW_LINE_CR);
                                    if (xpdlExpresssionNode.Attributes != null && xpdlExpresssionNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE] != null)
                                    {
                                        row[Constants.CONDITION_LANGUAGE] = xpdlExpresssionNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE].Value;
                                    }
                                }

                                // Staged in activityDS and written by the final activity save.
                                activityDS.Tables[Constants.ACTIVE_EXECUTION_CRITERIA_TABLE].Rows.Add(row);
                            }
                        }
                    }

                    // We are done with the activities now let us save them
                    try
                    {
                        // Saves the notification rows and any staged parameter rows.
                        processdefine.UpdateActivity(activityDS);
                    }
                    catch (Exception exceptionObject)
                    {
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                    }
                    finally
                    {
                        activityDS.Dispose();
                    }

                    // Transition
                    processTransitionDS = processdefine.GetEmptyProcessTransition();
                    // Transitions come last, because both ends must already have activity
                    // identifiers.
                    foreach (XmlNode node in xpdlWorkflowProcessHeaderNode.SelectNodes(Constants.XPDL_TRANSITION_XPATH, manager))
                    {
                        row = processTransitionDS.Tables[Constants.PROCESS_TRANSITION_TABLE].NewRow();
                        row[Constants.ID_FIELD] = processIdentifier;
                        // The XPDL transition id is kept as a unique id.
                        row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_UNIQUE_ID] = node.Attributes[Constants.ID_XPDL_ATTRIBUTE].Value;
                        row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_FROM_PROCESS] = processIdentifier;
                        // The source activity is resolved by its XPDL id.
                        row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_FROM_ACTIVITY] = activityIdHT[node.Attributes[Constants.XPDL_ATTRIBUTE_FROM].Value];

                        // A transition to END leaves the target process and activity columns
                        // unset.
                        if (node.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value != Constants.END)
                        {
                            row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TO_PROCESS] = processIdentifier;
                            row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TO_ACTIVITY] = activityIdHT[node.Attributes[Constants.XPDL_ATTRIBUTE_TO].Value];
                        }

                        // Without a condition element, the transition has no type or condition.
                        xpdlExpresssionNode = node.SelectSingleNode(Constants.CONDITION_XPATH, manager);
                        if (xpdlExpresssionNode != null)
                        {
                            // The condition's type attribute selects how the transition is stored.
                            String type = xpdlExpresssionNode.Attributes[Constants.TYPE_XPDL_ATTRIBUTE].Value;

                            // Otherwise and default-exception transitions store only their type.
                            if (type == Constants.XPDL_TRANSITION_CONDITION_TYPE_OTHERWISE)
                            {
                                row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TYPE] = Constants.XPDL_TRANSITION_CONDITION_TYPE_OTHERWISE;
                            }
                            else if (type == Constants.XPDL_TRANSITION_CONDITION_TYPE_EXCEPTION)
                            {
                                row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TYPE] = Constants.XPDL_TRANSITION_CONDITION_TYPE_EXCEPTION;
                                // The exception name is the condition's text.
                                row[Constants.TRANSITION_EXCEPTION_NAME_FIELD] = xpdlExpresssionNode.InnerText;
                                // An optional exception type is translated to a timeout, delay or
                                // error condition; any other value stores an empty condition.
                                if (xpdlExpresssionNode.Attributes[Constants.XPDL_EXCEPTION_TYPE_ATTRIBUTE] != null && !string.IsNullOrEmpty(xpdlExpresssionNode.Attributes[Constants.XPDL_EXCEPTION_TYPE_ATTRIBUTE].Value))
                                {
                                    string exceptionCondition = string.Empty;
                                    if (xpdlExpresssionNode.Attributes[Constants.XPDL_EXCEPTION_TYPE_ATTRIBUTE].Value == Constants.XPDL_EXCEPTION_TYPE_TIMEOUT)
                                    {
                                        exceptionCondition = Constants.EXCEPTION_CONDITION_TIMEOUT;
                                    }
                                    else if (xpdlExpresssionNode.Attributes[Constants.XPDL_EXCEPTION_TYPE_ATTRIBUTE].Value == Constants.XPDL_EXCEPTION_TYPE_DELAY)
                                    {
                                        exceptionCondition = Constants.EXCEPTION_CONDITION_DELAY;
                                    }
                                    else if (xpdlExpresssionNode.Attributes[Constants.XPDL_EXCEPTION_TYPE_ATTRIBUTE].Value == Constants.XPDL_EXCEPTION_TYPE_ERROR)
                                    {
                                        exceptionCondition = Constants.EXCEPTION_CONDITION_ERROR;
                                    }
                                    // Stores the translated condition, or an empty string when
                                    // none matched.
                                    row[Constants.CONDITION] = exceptionCondition;
                                }
                            }
                            else if (type == Constants.XPDL_TRANSITION_CONDITION_TYPE_DEFAULTEXCEPTION)
                            {
                                row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TYPE] = Constants.XPDL_TRANSITION_CONDITION_TYPE_DEFAULTEXCEPTION;
                            }
                            else if (type == Constants.CONDITION)
                            {
                                row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TYPE] = Constants.CONDITION;
                                if (xpdlExpresssionNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE] != null)
                                {
                                    row[Constants.CONDITION_LANGUAGE] = xpdlExpresssionNode.Attributes[Constants.SCRIPT_TYPE_XPDL_ATTRIBUTE].Value;
                                }
                                // Uses CONDITION_NEW_LINE for newlines, along with the script
                                // language when given.
                                row[Constants.CONDITION] = xpdlExpresssionNode.InnerText.Replace(Constants.XPDL_NEW_LINE_CHAR, Constants.CONDITION_NEW_LINE);
                            }
                            else if (xpdlExpresssionNode.InnerText != string.Empty)
                            {
                                // An untyped condition with text is still treated as a condition.
                                row[Constants.XPDL_ATTRIBUTE_XDPL_TRANSITION_TYPE] = Constants.CONDITION;
                                row[Constants.CONDITION] = xpdlExpresssionNode.InnerText.Replace(Constants.XPDL_NEW_LINE_CHAR, Constants.CONDITION_NEW_LINE);
                            }
                        }

                        // Rows are staged and saved together.
                        processTransitionDS.Tables[Constants.PROCESS_TRANSITION_TABLE].Rows.Add(row);
                    }

                    try
                    {
                        // The last database write of the import.
                        processdefine.UpdateProcessTransition(processTransitionDS);
                    }
                    catch (Exception exceptionObject)
                    {
                        throw new Exception(Convert.ToString(labelCollection[Constants.LABEL_SRV_2448]) + exceptionObject.Message);
                    }
                    finally
                    {
                        processTransitionDS.Dispose();
                    }
                }
                else
                {
                    // Thrown inside the try block, so it becomes a rollback and a returned
                    // message.
                    throw new Exception(labelCollection[Constants.LABEL_SRV_2451].ToString());
                }

                // Commits only a transaction this method began.
                if (isActiveTrans)
                {
                    jm.CommitTransaction();
                }
                // The form application is built only after the commit, and only for a portal
                // process with a forms path and imported web form content.
                if (isProcessRunnableinPortal && applicationWebFormsPath != null && hasWebFormContent)
                {
                    ProcessFormManager fm = new ProcessFormManager(processIdentifier, jm, engineDataSetPath);
                    fm.CreateApplication(applicationWebFormsPath);
                }

                // Success keys: identifier, version, saved name and portal flag.
                returnValue.Add(Constants.ID_FIELD, processIdentifier);
                returnValue.Add(Constants.PROCESS_DEFINITION_VERSION_NUMBER_PROPERTY, processVersion);
                returnValue.Add(Constants.PROCESS_DEFINITION_PROCESS_NAME_PROPERTY, processNameSave);
                returnValue.Add(Constants.PROCESS_DEFINITION_RUN_IN_PORTAL_PROPERTY, (isProcessRunnableinPortal) ? Constants.WEB_FLAG_YES : Constants.WEB_FLAG_NO);
                return returnValue;
            }
            catch (Exception exceptionObject)
            {
                // Rolls back only a transaction this method began; a caller's transaction is left
                // to the caller.
                if (isActiveTrans)
                {
                    jm.RollbackTransaction();
                }

                // The error is returned rather than rethrown; the success keys are not present,
                // since they are added only just before the successful return.
                returnValue.Add(Constants.WF_MESSAGE_BOX_OUT_PARAM_MESSAGE, exceptionObject.Message);
                return returnValue;
            }
        }
    }
}
