/*
 * Imports the first workflow process of an XPDL 1.0 package into the workflow database, either as
 * a new process or as a new version that inherits, or with isMerge replaces, an existing process.
 * It resolves each application class the package declares, then writes the tables in order, inside
 * the caller's transaction or one it opens itself: process header, categories, participants with
 * their user, group and directory mappings, data fields with initial values, activities with
 * parameters and notifications, and transitions. Participants, data fields and activities each map
 * their XPDL Id to the new database id in a Hashtable, and later stages resolve XPDL references
 * through these maps, so the stage order cannot change. Non-empty processInfo entries override
 * most header attributes of the XPDL. The result is a Hashtable with the new id, version, name and
 * built-in form flag, or with a single Error entry.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow.Processes.Design
{

    public partial class ProcessXpdlManager
    {
        #region ImportProcessFromXpdl
        /// <summary>
        /// Imports the process from XPDL.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <param name="parentProcessId">The parent process id.</param>
        /// <param name="parentVersion">The parent process version.</param>
        /// <param name="isMerge">The is merge.</param>
        /// <param name="xpdlDocument">The XPDL document.</param>
        /// <param name="isGlobalParticipant">if set to <c>true</c> [is global participant].</param>
        /// <param name="isMissingUser">if set to <c>true</c> [is missing user].</param>
        /// <param name="isProcessVersionNumber">if set to <c>true</c> [is process version number].</param>
        /// <param name="addSelfToParticipant">if set to <c>true</c> [add self to participant].</param>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="labelCollection">The label collection.</param>
        /// <param name="portalDefaultProcessDataColumnSize">The default process data column size.</param>
        /// <param name="administrationRestrictNamesToAnsi">if set to <c>true</c> [restrict names to ANSI].</param>
        /// <param name="applicationDefaultProcessDataFileStorageMethod">The default process data file storage method.</param>
        /// <param name="applicationWebFormsPath">The web forms path.</param>
        /// <param name="processInfo">The process info.</param>
        /// <remarks>
        /// </remarks>
        public Hashtable ImportProcessFromXpdl(int folderId, int parentProcessId, int parentVersion, bool isMerge,
                                      XmlDocument xpdlDocument, bool isGlobalParticipant, Boolean isMissingUser,
                                      Boolean isProcessVersionNumber, Boolean addSelfToParticipant,
                                      WorkflowUserIdentity userIdentity, Settings settings,
                                      Hashtable labelCollection, int portalDefaultProcessDataColumnSize, bool administrationRestrictNamesToAnsi,
                                      string applicationDefaultProcessDataFileStorageMethod,
                                      string applicationWebFormsPath, Hashtable processInfo)
        {
            // These locals live for the whole method and carry values between steps.
            // processReference, Name and processNameParent steer naming and sub-flow references.
            // dataType, applicationExpression, subProcessExpression and reldataExpression hold a
            // value from one step of a loop iteration for a later step of the same iteration.
            string processReference = null;
            string dataType = null;
            string applicationExpression = null;
            string subProcessExpression = null;
            string processNameParent = null;
            string isSubFlowParent = null;
            string accessLevelParent = null;
            string subFlow = null;
            string Name = null;
            string reldataExpression = null;
            // participantId is 0 for the GetParticipant container query below. Afterwards it holds
            // the id of the participant being processed, whether that participant is reused or
            // newly created.
            int participantId = 0;
            // subProcessVersionNumber is set per sub-flow activity and appears in the sub-process
            // error messages only when it is positive.
            int subProcessVersionNumber = 0;
            int idUser;
            int idGroup;
            int idDirectory;
            // useTextForParameter is assigned on every path of each actual parameter. Despite its
            // name, true stores the parameter as MAPTO RELDATA linked to a data field, and false
            // stores it as literal TEXT.
            bool useTextForParameter = false;
            // isUsableAsWebForm turns true only when a FORM_HTML file initial value with content
            // is found in a process whose BuiltInForm is Y. It gates the web form step after the
            // commit.
            bool isUsableAsWebForm = false;

            // processFormalParam holds the stored data fields of the sub-process being referenced.
            // formalParameters and fpNode hold the Application formal parameters that are paired
            // by position with a tool's actual parameters.
            DataSet processFormalParam = null;
            XmlNode fpNode = null;
            XmlNodeList formalParameters = null;
            // True when no transaction is open on myDataAccess. Only then does this method begin,
            // commit and roll back its own transaction; otherwise every write joins the
            // transaction already open, and its outcome is left to whoever opened it.
            bool isExternalTransaction = !myDataAccess.IsActiveTransaction;

            // HashTable to keep activity, participant, reldata values in xpdl and id values in database 
            Hashtable ht_a_ActivityId = new Hashtable();
            // Reverse of ht_a_ActivityId, from new activity id to XPDL Id. It is used only to name
            // the activity in the error for a notification addressed to an unknown participant.
            Hashtable ht_b_ActivityName = new Hashtable();
            // Maps an application Class value from the XPDL to the application id found in the
            // database. It is filled before any write, so an unknown class aborts the import
            // before anything is stored.
            Hashtable htApplicationIds = new Hashtable();
            // Maps a new activity id to the XPDL Id named by its AssignActionAs attribute. The
            // target may come later in the document and have no id yet, so the value is resolved
            // in a second pass after all activities exist. ht_ActivityBlockId does the same for
            // ActivityBlockId.
            Hashtable ht_ActivityAssignActionAs = new Hashtable();
            Hashtable ht_ActivityBlockId = new Hashtable();

            Hashtable htDataTypes = new Hashtable();
            // Maps an XPDL Participant Id to the participant id, for reused global participants
            // and new ones alike. Data restrictions, activity performers and notifications look
            // participants up here.
            Hashtable ht_a_ParticipantId = new Hashtable();
            // htDurationUnits translates the process DurationUnit attribute into the
            // ID_DURATION_UNIT code stored for the process.
            Hashtable htDurationUnits = new Hashtable();
            // Maps the raw XPDL DataField Id, before name encoding, to its reldata id. Activities,
            // parameters, notifications and templates resolve data field references through this
            // table.
            Hashtable ht_a_ReldataId = new Hashtable();
            // Maps a new activity id to the XmlNodeList of its ActivityNotification elements. The
            // rows are built only after every activity has an id, so an ACTIVITY recipient can
            // point at any activity of the process.
            Hashtable ht_f_ActivityId = new Hashtable();
            // A name/value list that is cleared and refilled as the attribute set for
            // AddXmlElement when a SwimLaneMode attribute has to be created.
            KeyedList xmlKeyedList = new KeyedList();
            // Only entries added here reach the caller: four keys on success or the single Error
            // key on failure.
            Hashtable htReturnValues = new Hashtable();

            /***************************************************************************************************
                PROCESS LEVEL - START
            ***************************************************************************************************/
            //Instantiate the ProcessDefinitions Manager 
            ProcessDefinitionsManager pMgr = new ProcessDefinitionsManager(myDataAccess);

            //Instantiate the Participant Manager 
            ParticipantsManager partMgr = new ParticipantsManager(myDataAccess);

            //Instantiate the Data Manager 
            WorkflowDataManager dMgr = new WorkflowDataManager(settings, myDataAccess);

            // Instantiate the Directories Manager
            Workflow.Directories.DirectoriesManager directoriesMgr = new Directories.DirectoriesManager(myDataAccess);

            // doc is the caller's own XmlDocument, not a copy, so the SwimLaneMode changes made
            // below remain visible to the caller. newDoc receives the copy that is stored in the
            // database.
            XmlDocument doc = xpdlDocument;
            XmlDocument newDoc = new XmlDocument();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);

            // Every XPath in this method uses the xp prefix bound to the XPDL 1.0 namespace. A
            // document in any other namespace finds no WorkflowProcess and ends in the
            // invalid-XPDL error.
            nsmgr.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // Create a new Hashtable to keep the data source types.
            htDataTypes.Add("STRING", "TEXT");
            // Maps the XPDL BasicType Type attribute or DeclaredType Id attribute to the stored
            // ID_DATATYPE. Keys are case-sensitive, File matches only when written exactly that
            // way, and any other type, such as INTEGER, looks up to null.
            htDataTypes.Add("FLOAT", "NUMERIC");
            htDataTypes.Add("DATETIME", "DATETIME");
            htDataTypes.Add("File", "FILE");

            // Keys are case-sensitive, so M and m translate differently: M becomes m while m
            // becomes n. For example, DurationUnit H is stored as h, and a unit not listed looks
            // up to null.
            htDurationUnits.Add("D", "d");
            htDurationUnits.Add("H", "h");
            htDurationUnits.Add("M", "m");
            htDurationUnits.Add("m", "n");
            htDurationUnits.Add("s", "s");
            htDurationUnits.Add("Y", "yyyy");

            XmlNode xNode;

            // Covers the Application elements of every WorkflowProcess in the package. It runs
            // before the transaction and outside the try block, so an unknown class throws
            // straight to the caller instead of coming back as an Error entry.
            foreach (XmlNode appNode in doc.SelectNodes("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:Applications/xp:Application",
                nsmgr))
            {

                xNode = appNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Class']", nsmgr);
                // The Contains check looks each Class value up only once, even when several
                // applications share the same class.
                if (!htApplicationIds.Contains(xNode.Attributes["Value"].Value))
                {
                    // GetApplicationIdentifier returning 0 means the class is not known. The
                    // import then stops with the localized application-not-found message built
                    // around the class name.
                    if (GetApplicationIdentifier(xNode.Attributes["Value"].Value) != 0)
                    {
                        htApplicationIds.Add(xNode.Attributes["Value"].Value, GetApplicationIdentifier(xNode.Attributes["Value"].Value));
                    }
                    else
                    {
                        throw new Exception(labelCollection["ProcessXPDLManagerErrorTheApplication"] + xNode.Attributes["Value"].Value
                            + labelCollection["ProcessXPDLManagerErrorUsedByTheProcessWasNotFound"]);
                    }
                }
            }

            if (isExternalTransaction)
            {
                // begin a new transaction
                myDataAccess.BeginTransaction();
            }
            // Everything from here up to the return runs inside this try. Any exception, including
            // the labelled ones thrown below, is caught at the end and reported through the Error
            // entry of the returned Hashtable.
            try
            {
                // Get the Package level
                XmlNode processNode = doc.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess",
                    nsmgr);

                int id_process;

                int VersionNumber;

                Boolean isBuiltInFormCurrent;

                // Only the first WorkflowProcess returned by the selection is imported. Later
                // sections select Participants, DataFields, Activities and Transitions relative to
                // processNode.
                if (processNode != null)
                {

                    #region PROCESS

                    // Create a new process id
                    id_process = pMgr.GetWfCounter("WFPROCESS.ID_PROCESS");

                    //=============================
                    // Process Header
                    //=============================

                    // Get existing process data from database
                    DataSet dsProcess = pMgr.GetProcess(id_process, null, null, null);
                    // A parentProcessId of -1 means a brand-new process. Any other value imports a
                    // new version of that process, or replaces it when isMerge is set, reusing its
                    // NAME and reconciling SUBFLOW and ACCESSLEVEL with the parent's values.
                    if (parentProcessId != -1)
                    {
                        // Get existing parent process data from database
                        DataSet parentProcess = pMgr.GetProcess(parentProcessId,
                                                                   new string[] {"NAME", "SUBFLOW", "ACCESSLEVEL"}, null,
                                                                   null);
                        // The parent's name, sub-flow flag and access level are read before the
                        // merge deletion below, because the parent row no longer exists
                        // afterwards.
                        processNameParent = DataAccess.GetStringFieldValue(parentProcess.Tables["WFPROCESS"].Rows[0], "NAME");
                        isSubFlowParent = DataAccess.GetStringFieldValue(parentProcess.Tables["WFPROCESS"].Rows[0], "SUBFLOW");
                        accessLevelParent = DataAccess.GetStringFieldValue(parentProcess.Tables["WFPROCESS"].Rows[0], "ACCESSLEVEL");

                        parentProcess.Dispose();
                        if (isMerge)
                        {
                            // With isMerge the parent is deleted in the same transaction and its
                            // version number is reused below, so the imported definition takes the
                            // parent's place. The Settings object comes from processInfo rather
                            // than from the settings parameter.
                            pMgr.DeleteProcess(parentProcessId, isMerge, applicationWebFormsPath, (Settings)processInfo["Settings"], userIdentity);
                        }
                    }

                    // Add new records
                    DataRow drProcess = dsProcess.Tables["WFPROCESS"].NewRow();

                    //            ID_PROCESS	
                    //            ID_FOLDER	
                    //            NAME
                    //            DESCRIPTION
                    //            ID_PROCESS_STATUS	
                    //            SUBFLOW	
                    //            VERSION	
                    //            BUILTIN_FORM	
                    //            ID_USER_CREATION	
                    //            ID_USER_UPDATE	
                    //            LIMIT	
                    //            ID_DURATION_UNIT	
                    //            ACCESSLEVEL	
                    //            HELP	
                    //            HELP_LINK	
                    //            HELP_MAIL	
                    //            NOTIFY_COMPLETE	
                    //            RELDATA_STOREINDB	
                    //            DATE_CREATION	
                    //            DATE_UPDATE	
                    //            DURATION_WORKHOUR	
                    //            XPDL_WF	

                    drProcess["ID_PROCESS"] = id_process;
                    drProcess["ID_FOLDER"] = folderId;

                    // Most header fields follow the same precedence: a non-empty processInfo
                    // value, then the XPDL attribute, then a fixed default. For the status the
                    // default is TEST.
                    if (processInfo.Contains("ID_PROCESS_STATUS") && !string.IsNullOrEmpty(Convert.ToString(processInfo["ID_PROCESS_STATUS"])))
                    {
                        drProcess["ID_PROCESS_STATUS"] = Convert.ToString(processInfo["ID_PROCESS_STATUS"]);
                    }
                    else
                    {
                        drProcess["ID_PROCESS_STATUS"] = "TEST";
                    }

                    // SUBFLOW stays null when neither processInfo nor a Subflow extended attribute
                    // supplies a value. It is replaced by N only when it is written to the row.
                    if (processInfo.Contains("SUBFLOW") && !string.IsNullOrEmpty(Convert.ToString(processInfo["SUBFLOW"])))
                    {
                        subFlow = Convert.ToString(processInfo["SUBFLOW"]);
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Subflow']", nsmgr);
                        if (xNode != null)
                            if (xNode.Attributes["Value"].Value != null)
                            {
                                subFlow = xNode.Attributes["Value"].Value;
                            }
                    }
                    string accessLevel;
                    if (processInfo.Contains("ACCESSLEVEL") && !string.IsNullOrEmpty(Convert.ToString(processInfo["ACCESSLEVEL"])))
                    {
                        accessLevel = Convert.ToString(processInfo["ACCESSLEVEL"]);
                    }
                    else
                    {
                        // Without a processInfo override, the AccessLevel attribute is read
                        // directly and must be present on the WorkflowProcess element.
                        accessLevel = processNode.Attributes["AccessLevel"].Value;
                    }

                    // A known parent name means a new version of an existing process. The name is
                    // inherited, and only the version number is chosen here.
                    if (processNameParent != null)
                    {
                        drProcess["NAME"] = processNameParent;
                        if (!isMerge)
                        {
                            // An XPDL Version is honoured only when isProcessVersionNumber is set,
                            // and it is rejected if that number already exists for the name;
                            // importing Version 3 while version 3 exists throws, for example.
                            // Otherwise GetNewVersionIdentifier chooses the number.
                            xNode = processNode.SelectSingleNode("xp:RedefinableHeader/xp:Version", nsmgr);
                            if (isProcessVersionNumber && xNode != null)
                            {
                                VersionNumber = Convert.ToInt32(xNode.InnerText);
                                if (pMgr.ProcessVersionExist(VersionNumber, processNameParent))
                                {
                                    throw new Exception(String.Format(Convert.ToString(labelCollection["ProcessXPDLManagerErrorVersionNumberTaken"]), VersionNumber));
                                }
                            }
                            else
                            {
                                VersionNumber = pMgr.GetNewVersionIdentifier(processNameParent);
                            }
                            drProcess["VERSION"] = VersionNumber;
                        }
                        else
                        {
                            // A merge keeps parentVersion, whose process was deleted above, so the
                            // version sequence of the name does not change.
                            VersionNumber = parentVersion;
                            drProcess["VERSION"] = parentVersion;
                        }
                        // If the parent process is a private subprocess, the validation message comes up. In the process editor, the value for the ACCESSLEVEL combo box is set by default to PUBLIC
                        if (subFlow == isSubFlowParent && accessLevel == accessLevelParent)
                        {

                            // Matching values are stored as given, with an empty SUBFLOW becoming
                            // N and an empty ACCESSLEVEL becoming PUBLIC.
                            drProcess["SUBFLOW"] = string.IsNullOrEmpty(subFlow) ? "N" : subFlow;
                            drProcess["ACCESSLEVEL"] = string.IsNullOrEmpty(accessLevel) ? "PUBLIC" : accessLevel;
                        }
                        else
                        {
                            // When the values differ from the parent's, the parent's sub-flow flag
                            // decides. A parent with N that is imported as Y becomes a PUBLIC
                            // sub-flow. Combinations not matched in this switch assign neither
                            // column.
                            switch (isSubFlowParent)
                            {
                                case "N":
                                    if (subFlow == "Y")
                                    {
                                        drProcess["SUBFLOW"] = "Y";
                                        drProcess["ACCESSLEVEL"] = "PUBLIC";
                                    }
                                    break;
                                case "Y":
                                    // A parent that is a sub-flow stays a sub-flow and keeps the
                                    // parent's access level, whether the import says N or says Y
                                    // with a different level. For example, parent Y/PRIVATE
                                    // imported as N/PUBLIC is stored as Y/PRIVATE.
                                    if (subFlow == "N")
                                    {
                                        drProcess["SUBFLOW"] = "Y";
                                        drProcess["ACCESSLEVEL"] = accessLevelParent;
                                    }
                                    else
                                    {
                                        if (subFlow == "Y" && accessLevel != accessLevelParent)
                                        {
                                            drProcess["SUBFLOW"] = "Y";
                                            drProcess["ACCESSLEVEL"] = accessLevelParent;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // New process path. The name comes from processInfo as given, or from the
                        // WorkflowProcess Id passed through Helper.EncodeName; only the second
                        // case is made unique.
                        string processName;
                        if (processInfo.Contains("NAME") && !string.IsNullOrEmpty(Convert.ToString(processInfo["NAME"])))
                        {
                            Name = Convert.ToString(processInfo["NAME"]);
                            processName = Name;
                        }
                        else
                        {
                            Name = processNode.Attributes["Id"].Value;
                            processName = string.IsNullOrEmpty(Name)
                                ? string.Empty
                                : Helper.EncodeName(Name, true, null, administrationRestrictNamesToAnsi);
                            // Appends _IMPORT until no process has the name. For example, Id Leave
                            // with Leave and Leave_IMPORT already present ends as
                            // Leave_IMPORT_IMPORT.
                            while (pMgr.ProcessNameExists(processName, null))
                            {
                                processName = processName + "_IMPORT";
                            }
                        }

                        drProcess["NAME"] = processName;


                        // processReference holds the final name and is returned as PROCESS_NAME;
                        // on the new-version path it stays null. It also replaces sub-flow
                        // references that point at this process by its XPDL Id.
                        processReference = processName;
                        xNode = processNode.SelectSingleNode("xp:RedefinableHeader/xp:Version", nsmgr);
                        // The XPDL Version is used only with isProcessVersionNumber, and no
                        // uniqueness check is made on this path. Otherwise a new process starts at
                        // version 1.
                        if (isProcessVersionNumber && xNode != null)
                        {
                            VersionNumber = Convert.ToInt32(xNode.InnerText);
                        }
                        else
                        {
                            VersionNumber = 1;
                        }

                        drProcess["VERSION"] = VersionNumber;



                        drProcess["SUBFLOW"] = string.IsNullOrEmpty(subFlow) ? "N" : subFlow;
                        drProcess["ACCESSLEVEL"] = string.IsNullOrEmpty(accessLevel) ? "PUBLIC" : accessLevel;
                       

                        // Creates the process counter entry for this name the first time the name
                        // is seen.
                        if (pMgr.CountProcessCounter(processReference) == 0)
                        {
                            pMgr.AddProcessCounter(processReference);
                        }
                    }

                    //added null check to handle else part so that the sequense of job remain consistent incase Import Properties are not provided
                    if (processInfo.Contains("DESCRIPTION") && !string.IsNullOrEmpty(Convert.ToString(processInfo["DESCRIPTION"])))
                    {
                        drProcess["DESCRIPTION"] = Convert.ToString(processInfo["DESCRIPTION"]);

                    }
                    else
                    {
                        // The description falls back to the ProcessHeader Description text and
                        // then to the NAME already set on the row.
                        xNode = processNode.SelectSingleNode("xp:ProcessHeader/xp:Description", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["DESCRIPTION"] = xNode.InnerText;
                        }
                        else
                        {
                            drProcess["DESCRIPTION"] = DataAccess.GetStringFieldValue(drProcess, "NAME");
                        }
                    }

                    // BuiltInForm Value is stored as given, but only the exact value Y counts as a
                    // built-in form for the web form step at the end.
                    xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='BuiltInForm']", nsmgr);
                    if (xNode != null)
                    {
                        isBuiltInFormCurrent = xNode.Attributes["Value"].Value == "Y";
                        drProcess["BUILTIN_FORM"] = xNode.Attributes["Value"].Value;
                    }
                    else
                    {
                        isBuiltInFormCurrent = false;
                        drProcess["BUILTIN_FORM"] = "N";
                    }

                    // The processInfo limit is used only when both the LIMIT and ID_DURATION_UNIT
                    // keys exist, and then only a positive integer is stored. LIMIT 5 stores 5
                    // with the given unit, while 0, -2 or text store nothing, and the XPDL Limit
                    // is not consulted either.
                    if (processInfo.Contains("LIMIT") && processInfo.Contains("ID_DURATION_UNIT"))
                    {
                        int limit;
                        if (int.TryParse(Convert.ToString(processInfo["LIMIT"]), out limit))
                        {
                            if (limit > 0)
                            {
                                drProcess["LIMIT"] = limit;
                                drProcess["ID_DURATION_UNIT"] = Convert.ToString(processInfo["ID_DURATION_UNIT"]);
                            }
                        }
                    }
                    else
                    {
                        // From the XPDL, the Limit text is stored as is, and the unit comes from
                        // the ProcessHeader DurationUnit attribute through htDurationUnits.
                        xNode = processNode.SelectSingleNode("xp:ProcessHeader/xp:Limit", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["LIMIT"] = xNode.InnerText;
                            xNode = processNode.SelectSingleNode("xp:ProcessHeader", nsmgr);
                            drProcess["ID_DURATION_UNIT"] = htDurationUnits[xNode.Attributes["DurationUnit"].Value];
                        }
                    }
                    // Creation and update users default to the importing user. A resolvable XPDL
                    // Author replaces both, while the -1 that GetUserId returns for an unknown
                    // author keeps the default.
                    drProcess["ID_USER_CREATION"] = userIdentity.UserId;
                    drProcess["ID_USER_UPDATE"] = userIdentity.UserId;
                    xNode = processNode.SelectSingleNode("xp:RedefinableHeader/xp:Author", nsmgr);
                    if (xNode != null)
                    {

                        idUser = directoriesMgr.GetUserId(xNode.InnerText);
                        if (idUser != -1)
                        {
                            drProcess["ID_USER_CREATION"] = idUser;
                            drProcess["ID_USER_UPDATE"] = idUser;
                        }
                    }
                    drProcess["DATE_CREATION"] = DateTime.UtcNow;
                    drProcess["DATE_UPDATE"] = DateTime.UtcNow;


                    // HELP, HELP_LINK and HELP_MAIL differ from the other header fields: a key
                    // present in processInfo with an empty value sets nothing and also suppresses
                    // the XPDL value.
                    if (processInfo.Contains("HELP"))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(processInfo["HELP"])))
                        {
                            drProcess["HELP"] = Convert.ToString(processInfo["HELP"]);
                        }
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Help']",
                                                         nsmgr);
                        if (xNode != null)
                        {

                            // Help is taken from the element text, while HelpLink and HelpMail
                            // below come from the Value attribute.
                            drProcess["HELP"] = xNode.InnerText;
                        }
                    }
                    if (processInfo.Contains("HELP_LINK"))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(processInfo["HELP_LINK"])))
                        {
                            drProcess["HELP_LINK"] = Convert.ToString(processInfo["HELP_LINK"]);
                        }
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='HelpLink']",
                            nsmgr);
                        if (xNode != null)
                        {

                            drProcess["HELP_LINK"] = xNode.Attributes["Value"].Value;
                        }
                    }
                    if (processInfo.Contains("HELP_MAIL"))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(processInfo["HELP_MAIL"])))
                        {
                            drProcess["HELP_MAIL"] = Convert.ToString(processInfo["HELP_MAIL"]);
                        }
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='HelpMail']",
                            nsmgr);
                        if (xNode != null)
                        {

                            drProcess["HELP_MAIL"] = xNode.Attributes["Value"].Value;
                        }
                    }
                    // Category names are only read here. They are stored in the GROUPS section
                    // after the process row has been saved.
                    xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Categories']", nsmgr);
                    string processCategories = xNode != null ? xNode.Attributes["Value"].Value : string.Empty;

                    // NOTIFY_COMPLETE, and ARCHIVE_ACTIVITY_RESULT below, default to Y when
                    // neither source gives a value.
                    if (processInfo.Contains("NOTIFY_COMPLETE") && !string.IsNullOrEmpty(Convert.ToString(processInfo["NOTIFY_COMPLETE"])))
                    {
                        drProcess["NOTIFY_COMPLETE"] = Convert.ToString(processInfo["NOTIFY_COMPLETE"]);
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyComplete']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["NOTIFY_COMPLETE"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["NOTIFY_COMPLETE"] = "Y";
                        }
                    }
                    if (processInfo.Contains("ARCHIVE_ACTIVITY_RESULT") && !string.IsNullOrEmpty(Convert.ToString(processInfo["ARCHIVE_ACTIVITY_RESULT"])))
                    {
                        drProcess["ARCHIVE_ACTIVITY_RESULT"] = Convert.ToString(processInfo["ARCHIVE_ACTIVITY_RESULT"]);
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ArchiveActivityResult']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["ARCHIVE_ACTIVITY_RESULT"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["ARCHIVE_ACTIVITY_RESULT"] = "Y";
                        }
                    }
                    // storeReldataInDb outlives the header. Each data field's default set copies
                    // it into STOREINDB, and it decides whether file initial values go into the
                    // database or to disk.
                    string storeReldataInDb;
                    if (processInfo.Contains("RELDATA_STOREINDB") && !string.IsNullOrEmpty(Convert.ToString(processInfo["RELDATA_STOREINDB"])))
                    {
                        drProcess["RELDATA_STOREINDB"] = Convert.ToString(processInfo["RELDATA_STOREINDB"]);
                        storeReldataInDb = Convert.ToString(processInfo["RELDATA_STOREINDB"]);
                    }
                    else
                    {
                        // The ProcessDataDatabaseFileStorage attribute is copied unchecked;
                        // without it, the application's default storage method decides.
                        xNode = processNode.SelectSingleNode(
                            "xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ProcessDataDatabaseFileStorage']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["RELDATA_STOREINDB"] = xNode.Attributes["Value"].Value;
                            storeReldataInDb = xNode.Attributes["Value"].Value;
                        }
                        else if (string.IsNullOrEmpty(applicationDefaultProcessDataFileStorageMethod) ||
                                 !"Database".Equals(applicationDefaultProcessDataFileStorageMethod, StringComparison.OrdinalIgnoreCase))
                        {
                            // Reached when the application default is null, empty or anything
                            // other than Database, compared ignoring case. For example, database
                            // gives Y below, and any other method name gives N here.
                            drProcess["RELDATA_STOREINDB"] = "N";
                            storeReldataInDb = "N";
                        }
                        else
                        {
                            drProcess["RELDATA_STOREINDB"] = "Y";
                            storeReldataInDb = "Y";
                        }
                    }

                    if (processInfo.Contains("DURATION_WORKHOUR") && !string.IsNullOrEmpty(Convert.ToString(processInfo["DURATION_WORKHOUR"])))
                    {
                        drProcess["DURATION_WORKHOUR"] = Convert.ToString(processInfo["DURATION_WORKHOUR"]);
                    }
                    else
                    {
                        xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DurationWorkhour']", nsmgr);
                        if (xNode != null)
                        {
                            // An empty DurationWorkhour value counts as missing and becomes Y, the
                            // same default used when the attribute is absent.
                            drProcess["DURATION_WORKHOUR"] = string.IsNullOrEmpty(xNode.Attributes["Value"].Value) ? "Y" : xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["DURATION_WORKHOUR"] = "Y";
                        }
                    }

                    #region SwimLaneMode
                    // Makes sure the WorkflowProcess carries a SwimLaneMode extended attribute
                    // with a Value and a View before the XPDL is copied for storage, so the stored
                    // copy always has both.
                    xNode = processNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneMode']", nsmgr);
                    if (xNode == null)
                    {
                        xmlKeyedList.Clear();
                        xmlKeyedList.Add("Name", "SwimLaneMode");
                        xmlKeyedList.Add("Value", "N");
                        xmlKeyedList.Add("View", "Vertical");
                        // processNode is pointed at the ExtendedAttributes element only for
                        // AddXmlElement and then restored to its parent. Every later section
                        // selects its nodes relative to processNode.
                        processNode = processNode.SelectSingleNode("xp:ExtendedAttributes", nsmgr);
                        AddXmlElement(doc, processNode, "ExtendedAttribute", null, xmlKeyedList);
                        processNode = processNode.ParentNode;
                    }
                    else
                    {
                        // An existing SwimLaneMode keeps its values; only an empty Value becomes
                        // N, and an empty or missing View becomes Vertical.
                        if (string.IsNullOrEmpty(xNode.Attributes["Value"].Value))
                        {
                            xNode.Attributes["Value"].Value = "N";
                        }
                        if (xNode.Attributes["View"] != null)
                        {
                            if (string.IsNullOrEmpty(xNode.Attributes["View"].Value))
                            {
                                xNode.Attributes["View"].Value = "Vertical";
                            }
                        }
                        else
                        {
                            xNode.Attributes.Append(doc.CreateAttribute("View"));
                            xNode.Attributes["View"].Value = "Vertical";
                        }
                    }
                    #endregion

                    //This portion of XPDL will be stored as XML in database.
                    //File data not required to be stored there 
                    newDoc.LoadXml(doc.InnerXml);
                    // Works on the copy, so the File payloads stay in doc for the PROCESSDATA
                    // section, which still reads them. The matches are copied into a list first,
                    // so removing nodes does not disturb the enumeration.
                    foreach (
                        XmlNode ficProcNode in
                            newDoc.SelectNodes(
                                "//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:DataFields/xp:DataField/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']",
                                nsmgr).Cast<XmlNode>().ToList())
                    {
                        xNode = ficProcNode.ParentNode;
                        xNode.RemoveChild(ficProcNode);
                        // An ExtendedAttributes element left with no children and no attributes is
                        // removed as well, so no empty container is stored.
                        if (xNode.ChildNodes.Count == 0 && xNode.Attributes.Count == 0)
                        {
                            xNode.ParentNode.RemoveChild(xNode);
                        }
                    }
                    // UpdateXpdlForConformance adjusts only the copy, just before it is serialised
                    // into XPDL_WF; doc itself is not passed to it.
                    UpdateXpdlForConformance(newDoc);
                    drProcess["XPDL_WF"] = newDoc.InnerXml;

                    dsProcess.Tables["WFPROCESS"].Rows.Add(drProcess);

                    // Update Process Informaiton
                    try
                    {
                        // The process row is saved first because categories, participants, data,
                        // activities and transitions all carry this ID_PROCESS. The catch puts the
                        // localized insert-error label before the message, and finally disposes
                        // the dataset on both paths.
                        pMgr.UpdateProcess(dsProcess);
                    }
                    catch (Exception ex)
                    {


                        throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                            + ex.Message);
                    }
                    finally
                    {

                        dsProcess.Dispose();
                    }

                    #endregion

                    #region GROUPS
                    // Categories
                    if (processCategories != string.Empty)
                    {

                        // Each comma-separated name is looked up. Empty entries and names that
                        // GetCategoryIdentifierFromName maps to 0 are skipped without error, so
                        // Finance,,Unknown adds only Finance when Unknown has no id.
                        DataSet dsCategory = pMgr.GetProcessCategories(id_process);

                        foreach (string category in processCategories.Split(Convert.ToChar(",")))
                        {
                            if (Convert.ToString(category) != string.Empty)
                            {
                                int idCategory = pMgr.GetCategoryIdentifierFromName(Convert.ToString(category));
                                if (idCategory != 0)
                                {
                                    // From here on, drProcess serves as a scratch row for every
                                    // table; it no longer refers to the process row.
                                    drProcess = dsCategory.Tables["WFPROCESS_CATEGORY"].NewRow();
                                    drProcess["ID_PROCESS"] = id_process;
                                    drProcess["ID_CATEGORY"] = idCategory;
                                    dsCategory.Tables["WFPROCESS_CATEGORY"].Rows.Add(drProcess);
                                }
                            }
                        }
                        try
                        {
                            pMgr.UpdateCategory(dsCategory);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                            + ex.Message);
                        }
                        finally
                        {
                            dsCategory.Dispose();
                        }
                    }

                    #endregion

                    #region PARTICIPANT

                    // Loaded with participantId 0 only as a container. The new WFPARTICIPANT,
                    // WFPARTICIPANT_MAPTO and WFPROCESS_PARTICIPANT rows of all participants
                    // collect here and are saved together after the loop.
                    DataSet dsPartMapto = pMgr.GetParticipant(participantId, id_process, null, new string[] { "WFPARTICIPANT_MAPTO", "WFPROCESS_PARTICIPANT" });

                    // To track the recently inserted participant id
                    int id_participant = pMgr.GetNewParticipantIdentifier();
                    // id_participant advances after every participant, reused global ones
                    // included, so the ids of new participants can skip values. participantOrder
                    // becomes DISP_ORDER and counts from 1 in document order.
                    int participantOrder = 0;
                    foreach (XmlNode participantNode in processNode.SelectNodes("xp:Participants/xp:Participant", nsmgr))
                    {
                        // idx accumulates the supervisor rights bit mask of this participant
                        // further down.
                        int idx = 0;
                        participantOrder = participantOrder + 1;
                        string partName = string.IsNullOrEmpty(participantNode.Attributes["Id"].Value)
                            ? string.Empty
                            : Helper.EncodeName(participantNode.Attributes["Id"].Value, true, null, administrationRestrictNamesToAnsi);

                        // Type defaults to HUMAN and the other attributes to empty strings. The
                        // MapTo lists are comma-separated names resolved through the directories
                        // manager.
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Type']", nsmgr);
                        string partType = xNode != null ? xNode.Attributes["Value"].Value : "HUMAN";
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Scope']", nsmgr);
                        string partScope = xNode != null ? xNode.Attributes["Value"].Value : "";

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='MapToUsers']", nsmgr);
                        string maptoUsers = xNode != null ? xNode.Attributes["Value"].Value : "";

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='MapToGroups']", nsmgr);
                        string maptoGroups = xNode != null ? xNode.Attributes["Value"].Value : "";

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='MapToDirectories']", nsmgr);
                        string maptoDirectories = xNode != null ? xNode.Attributes["Value"].Value : "";

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='MapToCoordinators']", nsmgr);
                        string maptoCoordinators = xNode != null ? xNode.Attributes["Value"].Value : "";

                        // A non-zero id means a global participant with this encoded name and type
                        // already exists, and it is reused instead of created.
                        participantId = pMgr.GetGlobalParticipantIdentifier(partName, partType);
                        if (participantId != 0)
                        {
                            #region existingParticipant

                            ht_a_ParticipantId.Add(participantNode.Attributes["Id"].Value, participantId);
                            // A reused participant gets mappings only when isMissingUser is set
                            // and its type is not HUMAN. Numbering continues from GetMaptoNumber,
                            // and each entry is added only if it resolves and is not mapped yet;
                            // for example, a start of 4 with two new users gives NUM_MAPTO 4 and
                            // 5.
                            if (isMissingUser && partType != "HUMAN")
                            {
                                int seq = pMgr.GetMaptoNumber(participantId);
                                // Find user participant
                                if (maptoUsers != string.Empty)
                                {
                                    foreach (string user in (maptoUsers.Split(Convert.ToChar(","))))
                                    {
                                        if (Convert.ToString(user) != string.Empty)
                                        {
                                            idUser = directoriesMgr.GetUserId(Convert.ToString(user));

                                            if (idUser != -1 && !pMgr.IsUserExistInParticipant(participantId, idUser))
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq;
                                                drProcess["MAPTO"] = "USERS";
                                                drProcess["ID_USER"] = idUser;
                                                drProcess["COORDINATOR"] = "N";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                            }
                                        }
                                    }
                                }

                                if (maptoGroups != string.Empty)
                                {


                                    foreach (string group in (maptoGroups.Split(Convert.ToChar(","))))
                                    {
                                        string groupNm = Convert.ToString(group).Trim();
                                        // A name with a backslash is split at the first one. For
                                        // example, CORP\Sales looks up group Sales with CORP as
                                        // the second argument; without a backslash the second
                                        // argument is empty.
                                        if (groupNm != string.Empty)
                                        {
                                            // if group mapped as Domain\group
                                            idGroup = groupNm.Contains(@"\")
                                                ? directoriesMgr.GetGroupId(
                                                    groupNm.Substring(groupNm.IndexOf(@"\", StringComparison.Ordinal) + 1),
                                                    groupNm.Substring(0, groupNm.IndexOf(@"\", StringComparison.Ordinal)))
                                                : directoriesMgr.GetGroupId(groupNm, string.Empty);
                                            if (idGroup != -1 && !pMgr.IsGroupExistInParticipant(participantId, idGroup))
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq;
                                                drProcess["MAPTO"] = "GROUPS";
                                                drProcess["ID_GROUP"] = idGroup;
                                                drProcess["COORDINATOR"] = "N";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                            }
                                        }
                                    }
                                }

                                if (maptoDirectories != string.Empty)
                                {
                                    foreach (
                                        string directory in (maptoDirectories.Split(Convert.ToChar(","))))
                                    {
                                        if (Convert.ToString(directory) != string.Empty)
                                        {
                                            idDirectory =
                                                directoriesMgr.GetDirectoryId(Convert.ToString(directory));

                                            if (idDirectory != -1 &&
                                                !pMgr.IsDirectoryExistInParticipant(participantId, idDirectory))
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq;
                                                drProcess["MAPTO"] = "DIRECTORY";
                                                drProcess["ID_DIRECTORY"] = idDirectory;
                                                drProcess["COORDINATOR"] = "N";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                            }
                                        }
                                    }
                                }

                                if (maptoCoordinators != string.Empty)
                                {
                                    foreach (
                                        string coordinator in (maptoCoordinators.Split(Convert.ToChar(","))))
                                    {
                                        if (Convert.ToString(coordinator) != string.Empty)
                                        {
                                            // Coordinators are user mappings flagged COORDINATOR
                                            // Y, and they are checked separately from the plain
                                            // user mappings above.
                                            idUser = directoriesMgr.GetUserId(Convert.ToString(coordinator));

                                            if (idUser != -1 &&
                                                !pMgr.IsCoordinatorExistInParticipant(participantId, idUser))
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq;
                                                drProcess["MAPTO"] = "USERS";
                                                drProcess["ID_USER"] = idUser;
                                                drProcess["COORDINATOR"] = "Y";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region newParticipant
                            // new participant

                            #region getDefaultCriteria
                            // Get Default Criteria

                            FilterCriteriaCollection criterias = new FilterCriteriaCollection();

                            // Counts existing non-global participants with the same encoded name.
                            // A non-zero count keeps the new participant from becoming global.
                            criterias.Add(new FilterCriteria("NAME", partName, ComparisonOperators.EqualTo));

                            criterias.Add(new FilterCriteria("GLOBAL_SCOPE", "N", ComparisonOperators.EqualTo));
                            #endregion

                            int totalRows = partMgr.CountParticipants(criterias);



                            // The XPDL Id is mapped to the new id before the name is made unique,
                            // so XPDL references keep resolving even when the stored name changes.
                            drProcess = dsPartMapto.Tables["WFPARTICIPANT"].NewRow();
                            drProcess["ID_PARTICIPANT"] = id_participant;
                            // Store participant id
                            ht_a_ParticipantId.Add(participantNode.Attributes["Id"].Value, id_participant);
                            participantId = id_participant;
                            // The non-short-circuit | binds tighter than &&, so the test reads
                            // (scope is GLOBAL or isGlobalParticipant) and no non-global namesake
                            // exists. Only an administrator may then create the participant
                            // globally, and anyone else aborts the import. Otherwise it becomes
                            // local to this process.
                            if (partScope == "GLOBAL" | isGlobalParticipant && totalRows == 0)
                            {
                                if (userIdentity.IsAdministrator)
                                {
                                    drProcess["GLOBAL_SCOPE"] = "Y";
                                }
                                else
                                {
                                    throw new Exception(Convert.ToString(labelCollection["ProcessXPDLManagerErrorGlobalParticipantsRights"]));

                                }
                            }
                            else
                            {
                                drProcess["GLOBAL_SCOPE"] = "N";
                                drProcess["ID_PROCESS"] = id_process;
                            }
                            drProcess["ID_PARTICIPANT_TYPE"] = partType;
                            // reptedPartName keeps the name before deduplication, the form under
                            // which the parent process stores it, for the mapping lookup below.
                            string reptedPartName = partName;
                            // While ParticipantNameExists reports the name for this process, the
                            // number returned by CountParticipantName is appended and the check
                            // repeats. For example, a return of 2 turns Reviewer into Reviewer2.
                            while (pMgr.ParticipantNameExists(partName, id_process))
                            {
                                partName = partName + pMgr.CountParticipantName(partName).ToString();
                            }
                            drProcess["NAME"] = partName;

                            xNode = participantNode.SelectSingleNode("xp:Description", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["DESCRIPTION"] = xNode.InnerText;
                            }
                            else
                            {
                                drProcess["DESCRIPTION"] = DataAccess.GetStringFieldValue(drProcess, "NAME");
                            }



                            dsPartMapto.Tables["WFPARTICIPANT"].Rows.Add(drProcess);

                            #region Map Participant According to XPDL


                            // Create participant data



                            int seq = 1;



                            // Map Users


                            // set Maximum allowed participant fto 1
                            ArrayList htWfGroups = new ArrayList();
                            // These lists hold ids taken from the parent process. They seed the
                            // new mappings and also keep the XPDL lists from adding an id that the
                            // parent already supplies.
                            ArrayList htWfUsers = new ArrayList();
                            ArrayList htWfDirectories = new ArrayList();
                            ArrayList htWfCoordinators = new ArrayList();
                            // For a plain new version (not global, not isMissingUser, not a
                            // merge), the parent's mappings for the same participant name carry
                            // over. Non-coordinator users, groups, directories and coordinator
                            // users are gathered separately.
                            if (!isGlobalParticipant && !isMissingUser && (parentProcessId != -1) && !isMerge)
                            {
                                // Get Process Participant Id
                                int processParticipantId = pMgr.GetProcessParticipantIdentifier(parentProcessId, reptedPartName);
                                DataSet dsParticipant = pMgr.GetParticipant(processParticipantId, parentProcessId, null, new[] { "WFPARTICIPANT_MAPTO" });

                                foreach (DataRow dr in dsParticipant.Tables["WFPARTICIPANT_MAPTO"].Rows)
                                {
                                    // Assign user

                                    if (!Convert.IsDBNull(dr["ID_USER"]) && Convert.ToChar(dr["COORDINATOR"]) == 'N')
                                    {
                                        htWfUsers.Add(Convert.ToInt32(dr["ID_USER"]));
                                    }
                                    if (!Convert.IsDBNull(dr["ID_GROUP"]))
                                    {
                                        htWfGroups.Add(Convert.ToInt32(dr["ID_GROUP"]));
                                    }
                                    if (!Convert.IsDBNull(dr["ID_DIRECTORY"]))
                                    {
                                        htWfDirectories.Add(Convert.ToInt32(dr["ID_DIRECTORY"]));
                                    }
                                    if (Convert.ToChar(dr["COORDINATOR"]) == 'Y')
                                    {
                                        htWfCoordinators.Add(Convert.ToInt32(dr["ID_USER"]));
                                    }

                                }
                            }

                            // idx1 counts plain user mappings and idx2 coordinator mappings; both
                            // decide below whether the importing user is added.
                            int idx1 = 0;
                            int idx2 = 0;
                            // Specific Users
                            if (maptoUsers != string.Empty)
                            {
                                foreach (string user in maptoUsers.Split(','))
                                {
                                    if (Convert.ToString(user) != string.Empty)
                                    {
                                        idUser = directoriesMgr.GetUserId(Convert.ToString(user));


                                        // Users named in the XPDL come first. The importing user
                                        // is skipped here because it may be added at the end. A
                                        // HUMAN participant takes at most one user (idx1 < 1), and
                                        // other types take all of them.
                                        if (!htWfUsers.Contains(idUser) && idUser != -1 && idUser != userIdentity.UserId)
                                        {

                                            if (partType != "HUMAN" || idx1 < 1)
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq; // Maptype
                                                drProcess["MAPTO"] = "USERS";
                                                drProcess["ID_USER"] = idUser;
                                                drProcess["COORDINATOR"] = "N";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                                idx1 = idx1 + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            // Parent users are added next under the same rules, so for a HUMAN
                            // participant a user from the XPDL wins over the parent's. Ids of 0
                            // and the importing user are skipped.
                            if (htWfUsers.Count > 0)
                            {
                                foreach (object userA in htWfUsers)
                                {
                                    if (Convert.ToString(userA) != string.Empty)
                                    {
                                        int idu = Convert.ToInt32(userA);
                                        if (idu != 0)
                                        {
                                            if (idu != userIdentity.UserId)
                                            {
                                                if (partType != "HUMAN" || idx1 < 1)
                                                {
                                                    drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                    drProcess["ID_PARTICIPANT"] = participantId;
                                                    drProcess["NUM_MAPTO"] = seq; // Maptype
                                                    drProcess["MAPTO"] = "USERS";
                                                    drProcess["ID_USER"] = idu;
                                                    drProcess["COORDINATOR"] = "N";

                                                    dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                    seq = seq + 1;
                                                    idx1 = idx1 + 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Groups, and directories below, apply only to non-HUMAN participants.
                            // XPDL entries come first, skipping ids already in the parent lists,
                            // and then all parent ids follow with seq continuing.
                            if (maptoGroups != string.Empty && partType != "HUMAN")
                            {
                                foreach (
                                    string group in (maptoGroups.Split(Convert.ToChar(","))))
                                {
                                    string groupNm = Convert.ToString(group).Trim();
                                    if (groupNm != string.Empty)
                                    {
                                        // if group mapped as Domain\group
                                        idGroup = groupNm.Contains(@"\")
                                            ? directoriesMgr.GetGroupId(
                                                groupNm.Substring(groupNm.IndexOf(@"\", StringComparison.Ordinal) + 1),
                                                groupNm.Substring(0, groupNm.IndexOf(@"\", StringComparison.Ordinal)))
                                            : directoriesMgr.GetGroupId(groupNm, string.Empty);

                                        if (!htWfGroups.Contains(idGroup) && idGroup != -1)
                                        {

                                            drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                            drProcess["ID_PARTICIPANT"] = participantId;
                                            drProcess["NUM_MAPTO"] = seq;
                                            drProcess["MAPTO"] = "GROUPS";
                                            drProcess["ID_GROUP"] = idGroup;
                                            drProcess["COORDINATOR"] = "N";

                                            dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                            seq = seq + 1;

                                        }
                                    }
                                }
                            }

                            if (htWfGroups.Count > 0 && partType != "HUMAN")
                            {
                                foreach (object groupA in htWfGroups)
                                {
                                    if (Convert.ToString(groupA) != string.Empty)
                                    {
                                        int idg = Convert.ToInt32(groupA);
                                        if (idg != 0)
                                        {

                                            drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                            drProcess["ID_PARTICIPANT"] = participantId;
                                            drProcess["NUM_MAPTO"] = seq; // Maptype
                                            drProcess["MAPTO"] = "GROUPS";
                                            drProcess["ID_GROUP"] = idg;
                                            drProcess["COORDINATOR"] = "N";

                                            dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                            seq = seq + 1;

                                        }
                                    }
                                }

                            }

                            if (maptoDirectories != string.Empty && partType != "HUMAN")
                            {
                                foreach (
                                    string directory in (maptoDirectories.Split(Convert.ToChar(","))))
                                {
                                    if (Convert.ToString(directory) != string.Empty)
                                    {
                                        idDirectory = directoriesMgr.GetDirectoryId(Convert.ToString(directory));


                                        if (!htWfDirectories.Contains(idDirectory) && idDirectory != -1)
                                        {
                                            drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                            drProcess["ID_PARTICIPANT"] = participantId;
                                            drProcess["NUM_MAPTO"] = seq;
                                            drProcess["MAPTO"] = "DIRECTORY";
                                            drProcess["ID_DIRECTORY"] = idDirectory;
                                            drProcess["COORDINATOR"] = "N";

                                            dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                            seq = seq + 1;
                                        }
                                    }
                                }
                            }
                            if (htWfDirectories.Count > 0 && partType != "HUMAN")
                            {
                                foreach (object directoryA in htWfDirectories)
                                {
                                    if (Convert.ToString(directoryA) != string.Empty)
                                    {
                                        int idd = Convert.ToInt32(directoryA);
                                        if (idd != 0)
                                        {
                                            drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                            drProcess["ID_PARTICIPANT"] = participantId;
                                            drProcess["NUM_MAPTO"] = seq; // Maptype
                                            drProcess["MAPTO"] = "DIRECTORY";
                                            drProcess["ID_DIRECTORY"] = idd;
                                            drProcess["COORDINATOR"] = "N";

                                            dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                            seq = seq + 1;

                                        }
                                    }
                                }

                            }

                            // Coordinator mappings apply only to COORDINATOR participants, from
                            // the XPDL list and then the parent list, always without the importing
                            // user.
                            if (maptoCoordinators != string.Empty && partType == "COORDINATOR")
                            {
                                foreach (
                                    string coordinator in (maptoCoordinators.Split(Convert.ToChar(","))))
                                {
                                    if (Convert.ToString(coordinator) != string.Empty)
                                    {
                                        idUser = directoriesMgr.GetUserId(Convert.ToString(coordinator));

                                        if (!htWfCoordinators.Contains(idUser) && idUser != -1 && idUser != userIdentity.UserId)
                                        {

                                            drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                            drProcess["ID_PARTICIPANT"] = participantId;
                                            drProcess["NUM_MAPTO"] = seq; // Maptype
                                            drProcess["MAPTO"] = "USERS";
                                            drProcess["ID_USER"] = idUser;
                                            drProcess["COORDINATOR"] = "Y";

                                            dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                            seq = seq + 1;
                                            idx2 = idx2 + 1;
                                        }
                                    }
                                }
                            }
                            if (htWfCoordinators.Count > 0 && partType == "COORDINATOR")
                            {
                                foreach (object coordinatorA in htWfCoordinators)
                                {
                                    if (Convert.ToString(coordinatorA) != string.Empty)
                                    {
                                        int idu = Convert.ToInt32(coordinatorA);
                                        if (idu != 0)
                                        {
                                            if (idu != userIdentity.UserId)
                                            {
                                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                                drProcess["ID_PARTICIPANT"] = participantId;
                                                drProcess["NUM_MAPTO"] = seq; // Maptype
                                                drProcess["MAPTO"] = "USERS";
                                                drProcess["ID_USER"] = idu;
                                                drProcess["COORDINATOR"] = "Y";

                                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                                seq = seq + 1;
                                                idx2 = idx2 + 1;
                                            }
                                        }
                                    }
                                }
                            }





                            // A COORDINATOR participant always ends with at least one coordinator.
                            // The importing user is added as coordinator when addSelfToParticipant
                            // is set or when no other coordinator was mapped.
                            if (partType == "COORDINATOR")
                            {
                                if (addSelfToParticipant || idx2 == 0)
                                {
                                    drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                    drProcess["ID_PARTICIPANT"] = participantId;
                                    drProcess["NUM_MAPTO"] = seq; // Maptype
                                    drProcess["MAPTO"] = "USERS";
                                    drProcess["ID_USER"] = userIdentity.UserId;
                                    drProcess["COORDINATOR"] = "Y";

                                    dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                                    seq = seq + 1;
                                }
                            }

                            // Adds the importing user as a plain user when a HUMAN participant got
                            // no user, or when a non-HUMAN one got none or addSelfToParticipant is
                            // set. For example, a HUMAN participant with u1,u2 both resolvable
                            // maps only u1 as NUM_MAPTO 1; if neither resolves, the importing user
                            // becomes NUM_MAPTO 1.
                            if (partType == "HUMAN" && idx1 == 0 || partType != "HUMAN" && (addSelfToParticipant || idx1 == 0))
                            {
                                drProcess = dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].NewRow();
                                drProcess["ID_PARTICIPANT"] = participantId;
                                drProcess["NUM_MAPTO"] = seq; // Maptype
                                drProcess["MAPTO"] = "USERS";
                                drProcess["ID_USER"] = userIdentity.UserId;
                                drProcess["COORDINATOR"] = "N";

                                dsPartMapto.Tables["WFPARTICIPANT_MAPTO"].Rows.Add(drProcess);
                            }

                            #endregion
                            #endregion
                        }

                        // Every participant, reused or new, gets a WFPROCESS_PARTICIPANT row that
                        // links it to this process with its role and rights. The role defaults to
                        // ACTOR and ViewGraphics to Y.
                        drProcess = dsPartMapto.Tables["WFPROCESS_PARTICIPANT"].NewRow();
                        drProcess["ID_PROCESS"] = id_process;
                        drProcess["ID_PARTICIPANT"] = participantId;
                        drProcess["DISP_ORDER"] = participantOrder;

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Role']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["ID_PARTICIPANT_ROLE"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["ID_PARTICIPANT_ROLE"] = "ACTOR";
                        }
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ViewGraphics']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["VIEW_GRAPHICS"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["VIEW_GRAPHICS"] = "Y";
                        }
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AccessAllRequests']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["ACCESS_ALL_REQUESTS"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["ACCESS_ALL_REQUESTS"] = "N";
                        }
                        // ReassignAction, CancelRequest and ViewStatistics with value Y add 1, 2
                        // and 4 to idx, so SUPERVISOR_ACCESSRIGHTS is a bit mask. All three give
                        // 7, cancel plus statistics gives 6, and none gives 0.
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ReassignAction']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["REASSIGN_ACTION"] = xNode.Attributes["Value"].Value;
                            if (xNode.Attributes["Value"].Value == "Y")
                            {
                                idx = idx + 1;
                            }
                        }
                        else
                        {
                            drProcess["REASSIGN_ACTION"] = "N";
                        }
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='CancelRequest']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["CANCEL_REQUEST"] = xNode.Attributes["Value"].Value;
                            if (xNode.Attributes["Value"].Value == "Y")
                            {
                                idx = idx + 2;
                            }
                        }
                        else
                        {
                            drProcess["CANCEL_REQUEST"] = "N";
                        }
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ViewStatistics']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["VIEW_STATISTICS"] = xNode.Attributes["Value"].Value;
                            if (xNode.Attributes["Value"].Value == "Y")
                            {
                                idx = idx + 4;
                            }
                        }
                        else
                        {
                            drProcess["VIEW_STATISTICS"] = "N";
                        }
                        if (idx > 0)
                        {
                            drProcess["SUPERVISOR_ACCESSRIGHTS"] = idx;
                        }
                        else
                        {
                            drProcess["SUPERVISOR_ACCESSRIGHTS"] = 0;
                        }

                        // DataSourceQuery and CommentsPermissions default to empty strings rather
                        // than DBNull.
                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DataSourceQuery']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["DATASOURCE_QUERY"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["DATASOURCE_QUERY"] = string.Empty;
                        }

                        xNode = participantNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='CommentsPermissions']", nsmgr);
                        if (xNode != null)
                        {
                            drProcess["COMMENTS_PERMISSIONS"] = xNode.Attributes["Value"].Value;
                        }
                        else
                        {
                            drProcess["COMMENTS_PERMISSIONS"] = string.Empty;
                        }

                        dsPartMapto.Tables["WFPROCESS_PARTICIPANT"].Rows.Add(drProcess);
                        id_participant++;
                    }
                    // Update process participant
                    try
                    {
                        // All participant, mapping and link rows are written in this one call,
                        // before the process data, whose AccessRight restrictions need the
                        // participant ids.
                        pMgr.UpdateParticipant(dsPartMapto);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                            + ex.Message);
                    }
                    finally
                    {
                        dsPartMapto.Dispose();
                    }
                    #endregion

                    #region PROCESSDATA
                    // Process Data
                    int dataOrder = 0;
                    {
                        // Get a new empty dataset

                        //VALUE_TEXT	VALUE_NUMERIC	VALUE_DATETIME	VALUE_FILE_ORIGINALPATH	VALUE_FILE_NAME	VALUE_FILE_SIZE	VALUE_FILE_CONTENT	VALUE_FILE_CONTENTTYPE	VALUE_DOCUMENT_NAME	VALUE_DOCUMENT_SIZE	VALUE_DOCUMENT_CONTENT	VALUE_DOCUMENT_CONTENTTYPE	VALUE_GROUP	VALUE_USER
                        DataSet dsRelData = pMgr.GetEmptyProcessData();

                        // idReldata starts at GetNewProcessDataIdentifier and grows by one per
                        // DataField, while each field's default value set takes its own id from
                        // the WFDATASET.ID_DATASET counter.
                        int idReldata = pMgr.GetNewProcessDataIdentifier();

                        // pairs lists '.', '/', '@' and space, each mapped to itself. It is passed
                        // to EncodeName only for data field names; process, participant and
                        // activity names pass null.
                        KeyedList pairs = new KeyedList
                                              {
                                                  {".", "."},
                                                  {"/", "/"},
                                                  {"@", "@"},
                                                  {" ", " "}
                                              };
                        // Each DataField yields a WFRELDATA definition, a WFDATASET for its
                        // default, an optional WFDATASET_VALUE, a WFPROCESS_RELDATA link and any
                        // restriction rows. All of them are saved together after the loop.
                        foreach (XmlNode reldataNode in processNode.SelectNodes("xp:DataFields/xp:DataField", nsmgr))
                        {

                            // Get new dataset id
                            int id_dataset = pMgr.GetWfCounter("WFDATASET.ID_DATASET");
                            dataOrder = dataOrder + 1;
                            #region	ID_PROCESS
                            drProcess = dsRelData.Tables["WFRELDATA"].NewRow();

                            drProcess["ID_RELDATA"] = idReldata;
                            // Store the rel data id
                            ht_a_ReldataId.Add(reldataNode.Attributes["Id"].Value, idReldata);
                            drProcess["ID_PROCESS"] = id_process;
                            drProcess["NAME"] = string.IsNullOrEmpty(reldataNode.Attributes["Id"].Value)
                                ? string.Empty
                                : Helper.EncodeName(reldataNode.Attributes["Id"].Value, true, pairs, administrationRestrictNamesToAnsi);

                            // reldataName is the raw XPDL Id, not the encoded NAME.
                            // FormalParameter matching, the FORM_HTML check, error messages and
                            // the keys of ht_a_ReldataId all use this raw form.
                            string reldataName = reldataNode.Attributes["Id"].Value;

                            xNode = reldataNode.SelectSingleNode("xp:Description", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["DESCRIPTION"] = xNode.InnerText;
                            }
                            else
                            {
                                drProcess["DESCRIPTION"] = DataAccess.GetStringFieldValue(drProcess, "NAME");
                            }

                            // BasicType Type is tried before DeclaredType Id, and both go through
                            // htDataTypes. dataType then selects how the initial value is parsed.
                            xNode = reldataNode.SelectSingleNode("xp:DataType/xp:BasicType", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["ID_DATATYPE"] = htDataTypes[xNode.Attributes["Type"].Value];
                                dataType = (string)htDataTypes[xNode.Attributes["Type"].Value];
                            }
                            else
                            {
                                xNode = reldataNode.SelectSingleNode("xp:DataType/xp:DeclaredType", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["ID_DATATYPE"] = htDataTypes[xNode.Attributes["Id"].Value];
                                    dataType = (string)htDataTypes[xNode.Attributes["Id"].Value];
                                }
                            }
                            // Missing format attributes are stored as DBNull; FormatPrecision and
                            // FormatTimeZone must hold integers when present.
                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='FormatString']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["FORMAT_STRING"] = xNode.Attributes["Value"].Value;
                            }
                            else
                            {
                                drProcess["FORMAT_STRING"] = System.DBNull.Value;
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='FormatCulture']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["FORMAT_CULTURE"] = xNode.Attributes["Value"].Value;
                            }
                            else
                            {
                                drProcess["FORMAT_CULTURE"] = System.DBNull.Value;
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='FormatPrecision']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["FORMAT_PRECISION"] = Convert.ToInt32(xNode.Attributes["Value"].Value);
                            }
                            else
                            {
                                drProcess["FORMAT_PRECISION"] = System.DBNull.Value;
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='FormatTimeZone']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["FORMAT_TIMEZONE"] = Convert.ToInt32(xNode.Attributes["Value"].Value);
                            }
                            else
                            {
                                drProcess["FORMAT_TIMEZONE"] = System.DBNull.Value;
                            }

                            dsRelData.Tables["WFRELDATA"].Rows.Add(drProcess);

                            // Data info section
                            drProcess = dsRelData.Tables["WFDATASET"].NewRow();
                            drProcess["ID_DATASET"] = id_dataset;
                            drProcess["ID_DATATYPE"] = dataType;
                            drProcess["DATE_CREATION"] = DateTime.UtcNow;
                            drProcess["DATE_UPDATE"] = DateTime.UtcNow;
                            drProcess["RUNTIME"] = "N";
                            drProcess["STOREINDB"] = storeReldataInDb;
                            dsRelData.Tables["WFDATASET"].Rows.Add(drProcess);
                            #endregion

                            // Without an InitialValue element no WFDATASET_VALUE row is written.
                            // With one, a single row with NUM_VALUE 1 is filled according to
                            // dataType.
                            xNode = reldataNode.SelectSingleNode("xp:InitialValue", nsmgr);
                            if (xNode != null)
                            {
                                drProcess = dsRelData.Tables["WFDATASET_VALUE"].NewRow();
                                drProcess["ID_DATASET"] = id_dataset;
                                drProcess["NUM_VALUE"] = 1;

                                int intValue;
                                double doubleValue;
                                switch (dataType)
                                {
                                    case "TEXT":
                                        drProcess["VALUE_TEXT"] = xNode.InnerText;
                                        //DR: 2001472483- Initial_Value will be CDATA and hence first child is taken
                                        if (xNode.HasChildNodes && xNode.FirstChild.NodeType == XmlNodeType.CDATA)
                                        {
                                            // Get IL values without decoding
                                            drProcess["VALUE_TEXT"] = xNode.FirstChild.InnerText;
                                        }

                                        break;
                                    // Integers are tried before doubles, with NumberStyles.Any and
                                    // the invariant culture; 1,234 stores 1234 as an int and 12.5
                                    // stores 12.5. Text that parses as neither leaves
                                    // VALUE_NUMERIC unset.
                                    case "NUMERIC":
                                        if (int.TryParse(xNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out intValue))
                                        {
                                            drProcess["VALUE_NUMERIC"] = intValue;
                                        }
                                        else if (double.TryParse(xNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                                        {
                                            drProcess["VALUE_NUMERIC"] = doubleValue;
                                        }
                                        break;
                                    case "DATETIME":
                                        // Parsed with en-US rules, so a numeric date is read month
                                        // first. An unparseable value throws and ends the import
                                        // with an Error entry.
                                        drProcess["VALUE_DATETIME"] = Convert.ToDateTime(xNode.InnerText, new CultureInfo("en-US"));
                                        break;
                                    case "FILE":
                                        // The file sits in the File element under the File
                                        // extended attribute, the part removed from the stored
                                        // XPDL copy. Location, FileName, Size and ContentType are
                                        // read from its attributes.
                                        xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']/xp:File", nsmgr);
                                        if (xNode != null)
                                        {
                                            drProcess["VALUE_FILE_ORIGINALPATH"] = xNode.Attributes["Location"].Value;
                                            string fName = Path.GetFileNameWithoutExtension(xNode.Attributes["FileName"].Value);
                                            string fExtension = Path.GetExtension(xNode.Attributes["FileName"].Value);

                                            // A file name without a base part, or one ending in
                                            // -1, is replaced by the data set id. For example,
                                            // id_dataset 845 and report-1.pdf give 845-1.pdf;
                                            // other names are kept.
                                            if (string.IsNullOrEmpty(fName) || fName.EndsWith("-1"))
                                            {
                                                drProcess["VALUE_FILE_NAME"] = string.Format("{0}-1{1}", id_dataset,
                                                                                             fExtension);
                                            }
                                            else
                                            {
                                                drProcess["VALUE_FILE_NAME"] = xNode.Attributes["FileName"].Value;
                                            }

                                            if (double.TryParse(xNode.Attributes["Size"].Value, out doubleValue))
                                            {
                                                drProcess["VALUE_FILE_SIZE"] = doubleValue;
                                            }

                                            // An empty ContentType is stored as text/plain.
                                            drProcess["VALUE_FILE_CONTENTTYPE"] = xNode.Attributes["ContentType"].Value !=
                                                                                  string.Empty
                                                                                      ? xNode.Attributes["ContentType"].
                                                                                            Value
                                                                                      : "text/plain";
                                            // The element text is base64 file content; an empty
                                            // text stores no content and writes no file.
                                            if (!string.IsNullOrEmpty(xNode.InnerText))
                                            {
                                                var contents2 = Convert.FromBase64String(xNode.InnerText);

                                                // FORM_HTML content in a built-in-form process
                                                // enables the web form step that runs after the
                                                // commit.
                                                if (reldataName == "FORM_HTML" & isBuiltInFormCurrent)
                                                {
                                                    isUsableAsWebForm = (contents2 != null);


                                                }
                                                // Unless storeReldataInDb is Y, the bytes are
                                                // written at once to the folder
                                                // CreateWorkflowDataFileFolder returns for the
                                                // current UTC time, as {id_dataset}-1{extension}
                                                // such as 845-1.pdf, whatever VALUE_FILE_NAME holds.
                                                // The write to disk sits outside the database
                                                // transaction.
                                                if (storeReldataInDb != "Y")
                                                {
                                                    File.WriteAllBytes(
                                                        string.Format("{0}\\{1}-1{2}",
                                                                      dMgr.CreateWorkflowDataFileFolder(DateTime.UtcNow,
                                                                                                        false), id_dataset,
                                                                      fExtension), contents2);
                                                }
                                                else
                                                {
                                                    drProcess["VALUE_FILE_CONTENT"] = contents2;
                                                }
                                            }
                                        }
                                        break;
                                }
                                dsRelData.Tables["WFDATASET_VALUE"].Rows.Add(drProcess);
                            }
                            // Process data properties
                            drProcess = dsRelData.Tables["WFPROCESS_RELDATA"].NewRow();
                            drProcess["ID_PROCESS"] = id_process;
                            drProcess["ID_RELDATA"] = idReldata;
                            drProcess["ID_DATASET_DEFAULT"] = id_dataset;
                            drProcess["DISP_ORDER"] = dataOrder;

                            // DIRECTION comes from a process FormalParameter whose Id equals the
                            // raw data field Id. Without one, or with an empty Mode, DIRECTION is
                            // not set.
                            xNode =
                                processNode.SelectSingleNode(
                                    "xp:FormalParameters/xp:FormalParameter[@Id='" + reldataName + "']", nsmgr);
                            if (xNode != null)
                            {
                                if (xNode.Attributes["Mode"].Value != string.Empty)
                                {
                                    drProcess["DIRECTION"] = xNode.Attributes["Mode"].Value;
                                }
                            }

                            // AccessRight NONE restricts the field as a whole, and the
                            // per-participant R entries below are then skipped.
                            xNode = reldataNode.SelectSingleNode(
                                "xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AccessRight' and @Value='NONE']", nsmgr);
                            bool allRestricted = xNode != null;
                            drProcess["RESTRICT_ALL"] = (allRestricted ? "Y" : "N");




                            // Visible defaults to Y and the other display flags to N; any value
                            // other than Y is stored as N.
                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Visible']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["VISIBLE"] = (xNode.Attributes["Value"].Value == "Y" ? "Y" : "N");
                            }
                            else
                            {
                                drProcess["VISIBLE"] = "Y";
                            }


                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DispSearch']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["DISP_SEARCH"] = (xNode.Attributes["Value"].Value == "Y" ? "Y" : "N");
                            }
                            else
                            {
                                drProcess["DISP_SEARCH"] = "N";
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DispList']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["DISP_LIST"] = (xNode.Attributes["Value"].Value == "Y" ? "Y" : "N");
                            }
                            else
                            {
                                drProcess["DISP_LIST"] = "N";
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DispHome']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["DISP_HOME"] = (xNode.Attributes["Value"].Value == "Y" ? "Y" : "N");
                            }
                            else
                            {
                                drProcess["DISP_HOME"] = "N";
                            }

                            // An integer DispSize is stored as is. Otherwise, fields shown in
                            // lists or on the home page get portalDefaultProcessDataColumnSize and
                            // others get DBNull; DISP_LIST and DISP_HOME are read back from the
                            // row set above.
                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DispSize']", nsmgr);
                            if (xNode != null)
                            {
                                if (ConvertHelper.IsInt32(xNode.Attributes["Value"].Value))
                                {
                                    drProcess["DISP_SIZE"] = Convert.ToInt32(xNode.Attributes["Value"].Value);
                                }
                                else if (DataAccess.GetStringFieldValue(drProcess, "DISP_LIST") == "Y" || DataAccess.GetStringFieldValue(drProcess, "DISP_HOME") == "Y")
                                {
                                    drProcess["DISP_SIZE"] = portalDefaultProcessDataColumnSize;
                                }
                                else
                                {
                                    drProcess["DISP_SIZE"] = System.DBNull.Value;
                                }
                            }
                            else if (DataAccess.GetStringFieldValue(drProcess, "DISP_LIST") == "Y" || DataAccess.GetStringFieldValue(drProcess, "DISP_HOME") == "Y")
                            {
                                drProcess["DISP_SIZE"] = portalDefaultProcessDataColumnSize;
                            }
                            else
                            {
                                drProcess["DISP_SIZE"] = System.DBNull.Value;
                            }

                            xNode = reldataNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ReadOnly']", nsmgr);
                            if (xNode != null)
                            {
                                drProcess["READ_ONLY"] = (xNode.Attributes["Value"].Value == "Y" ? "Y" : "N");
                            }
                            else
                            {
                                drProcess["READ_ONLY"] = "N";
                            }

                            dsRelData.Tables["WFPROCESS_RELDATA"].Rows.Add(drProcess);


                            // Process Data Restriction

                            if (!allRestricted)
                            {


                                // Each AccessRight R attribute names a participant XPDL Id in its
                                // text. The Id must match a participant imported above, or the
                                // import fails with the data security error naming both.
                                foreach (
                                    XmlNode drNode in
                                        reldataNode.SelectNodes(
                                            "xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AccessRight' and @Value='R']", nsmgr))
                                {
                                    if (ht_a_ParticipantId[drNode.InnerText] != null)
                                    {
                                        drProcess = dsRelData.Tables["WFPROCESS_RELDATA_RESTRICT"].NewRow();
                                        drProcess["ID_PROCESS"] = id_process;
                                        drProcess["ID_RELDATA"] = idReldata;
                                        drProcess["ID_PARTICIPANT"] = ht_a_ParticipantId[drNode.InnerText];
                                        dsRelData.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows.Add(drProcess);
                                    }
                                    else
                                    {
                                        throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"] + String.Format(Convert.ToString(labelCollection["ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity"]), drNode.InnerText, reldataName));
                                    }
                                }
                            }
                            idReldata = idReldata + 1;
                        }
                        // Update Process Data
                        try
                        {
                            // Saved before the activities, which resolve DatafieldAssign,
                            // ReldataLimit, parameters and notification templates through
                            // ht_a_ReldataId.
                            pMgr.UpdateProcessData(dsRelData);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                                + ex.Message);
                        }
                        finally
                        {
                            dsRelData.Dispose();
                        }
                    }

                    #endregion

                    #region ACTIVITY
                    // Get a new empty dataset
                    {
                        // dsActivity collects WFACTIVITY, WFACTIVITY_PARAM and WFACTIVITY_NOTIFY
                        // rows. It is written after each activity and once more after the
                        // notifications are added.
                        DataSet dsActivity = pMgr.GetEmptyActivity(id_process);
                        // id_activity and idx (DISP_ORDER, counting from 1) advance for every
                        // Activity node, _END included, although _END gets no WFACTIVITY row.
                        int id_activity = pMgr.GetNewActivityIdentifier(id_process);

                        int idx = 1;
                        foreach (XmlNode actNode in processNode.SelectNodes("xp:Activities/xp:Activity", nsmgr))
                        {
                            XmlNodeList actualParameters;
                            // _END is the end event; transitions to it are stored without a target
                            // activity.
                            if (actNode.Attributes["Id"].Value != "_END")
                            {
                                drProcess = dsActivity.Tables["WFACTIVITY"].NewRow();
                                drProcess["ID_PROCESS"] = id_process;
                                drProcess["ID_ACTIVITY"] = id_activity;

                                ht_a_ActivityId.Add(actNode.Attributes["Id"].Value, id_activity);
                                ht_b_ActivityName.Add(id_activity, actNode.Attributes["Id"].Value);
                                drProcess["DISP_ORDER"] = idx;

                                // Activity Header
                                bool isTool = actNode.SelectSingleNode(
                                    "xp:Implementation/xp:Tool", nsmgr) != null;
                                bool isSubFlow = actNode.SelectSingleNode(
                                    "xp:Implementation/xp:SubFlow", nsmgr) != null;
                                bool isNo = actNode.SelectSingleNode(
                                    "xp:Implementation/xp:No", nsmgr) != null;



                                drProcess["NAME"] = string.IsNullOrEmpty(actNode.Attributes["Id"].Value)
                                    ? string.Empty
                                    : Helper.EncodeName(actNode.Attributes["Id"].Value, true, null, administrationRestrictNamesToAnsi);
                                string activityName = DataAccess.GetStringFieldValue(drProcess, "NAME");

                                xNode = actNode.SelectSingleNode("xp:Description", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["DESCRIPTION"] = xNode.InnerText;
                                }
                                else
                                {
                                    drProcess["DESCRIPTION"] = DataAccess.GetStringFieldValue(drProcess, "NAME");
                                }

                                // The type is chosen in the order Tool, No, SubFlow: a Tool
                                // implementation gives APPLICATION, No gives MANUAL, SubFlow gives
                                // SUBFLOW, and an activity with none of these becomes ROUTE.
                                if (isTool)
                                {
                                    drProcess["ID_ACTIVITY_TYPE"] = "APPLICATION";
                                }
                                else if (isNo)
                                {
                                    drProcess["ID_ACTIVITY_TYPE"] = "MANUAL";
                                }
                                else if (isSubFlow)
                                {
                                    drProcess["ID_ACTIVITY_TYPE"] = "SUBFLOW";
                                }
                                else
                                {
                                    drProcess["ID_ACTIVITY_TYPE"] = "ROUTE";
                                }

                                // A standard Limit element sets LIMIT with unit code n. The Limit
                                // and DurationUnit extended attributes read further down override
                                // both.
                                xNode = actNode.SelectSingleNode("xp:Limit", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["LIMIT"] = xNode.InnerText;
                                    drProcess["ID_DURATION_UNIT"] = "n";
                                }

                                // AssignType defaults to PUSH_AUTO_REQUESTER for application
                                // activities and to PUSH_AUTO_SYSTEM for all others.
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AssignType']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["ID_ASSIGN_TYPE"] = xNode.Attributes["Value"].Value;
                                }
                                else if (isTool)
                                {
                                    drProcess["ID_ASSIGN_TYPE"] = "PUSH_AUTO_REQUESTER";
                                }
                                else
                                {
                                    drProcess["ID_ASSIGN_TYPE"] = "PUSH_AUTO_SYSTEM";
                                }

                                // The AssignActionAs target is only recorded here, keyed by the
                                // new id, because it names another activity that may not have an
                                // id yet.
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='AssignActionAs']", nsmgr);
                                if (xNode != null)
                                {
                                    ht_ActivityAssignActionAs.Add(DataAccess.GetInt32FieldValue(drProcess, "ID_ACTIVITY", -1), xNode.Attributes["Value"].Value);
                                }

                                // DatafieldAssign names a data field by its raw XPDL Id, resolved
                                // through ht_a_ReldataId.
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DatafieldAssign']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["ID_PROCESS_ASSIGN"] = id_process;

                                    drProcess["ID_RELDATA_ASSIGN"] = ht_a_ReldataId[xNode.Attributes["Value"].Value];
                                }

                                // Each notification flag defaults to Y when its attribute is
                                // absent.
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyAssignTodo']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["NOTIFY_ASSIGN_TODO"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["NOTIFY_ASSIGN_TODO"] = "Y";
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyTodo']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["NOTIFY_TODO"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["NOTIFY_TODO"] = "Y";
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyDelay']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["NOTIFY_DELAY"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["NOTIFY_DELAY"] = "Y";
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyCancelAssign']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["NOTIFY_CANCEL_ASSIGN"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["NOTIFY_CANCEL_ASSIGN"] = "Y";
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='NotifyErrorAssign']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["NOTIFY_ERROR_ASSIGN"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["NOTIFY_ERROR_ASSIGN"] = "Y";
                                }

                                // CompleteAsync, SkipFirstDelay, DirectLoopHistory and Split are
                                // copied only when present, leaving the column unset otherwise.
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='CompleteAsync']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["COMPLETE_ASYNC"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SkipFirstDelay']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["SKIP_FIRST_DELAY"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DirectLoopHistory']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["DIRECT_LOOP_HISTORY"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Split']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["SPLIT"] = xNode.Attributes["Value"].Value;
                                }
                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ActivityBlockId']", nsmgr);
                                if (xNode != null)
                                {
                                    ht_ActivityBlockId.Add(DataAccess.GetInt32FieldValue(drProcess, "ID_ACTIVITY", -1), xNode.Attributes["Value"].Value);
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Visible']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["VISIBLE"] = xNode.Attributes["Value"].Value;
                                }
                                else
                                {
                                    drProcess["VISIBLE"] = "Y";
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Limit']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["LIMIT"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ReldataLimit']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["ID_RELDATA_LIMIT"] = ht_a_ReldataId[xNode.Attributes["Value"].Value];
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DurationUnit']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["ID_DURATION_UNIT"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='DurationWorkhour']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["DURATION_WORKHOUR"] = xNode.Attributes["Value"].Value;
                                }



                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='OverdueDuration']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["OVERDUE_DURATION"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='OverdueDurationUnit']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["OVERDUE_DURATION_UNIT"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Help']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["HELP"] = xNode.InnerText;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='HelpLink']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["HELP_LINK"] = xNode.Attributes["Value"].Value;
                                }

                                xNode = actNode.SelectSingleNode("xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='HelpMail']", nsmgr);
                                if (xNode != null)
                                {
                                    drProcess["HELP_MAIL"] = xNode.Attributes["Value"].Value;
                                }

                                // Only application and manual activities take a performer. SYSTEM
                                // means no participant, and any other text is looked up in
                                // ht_a_ParticipantId.
                                if (isTool | isNo)
                                {
                                    xNode = actNode.SelectSingleNode("xp:Performer", nsmgr);
                                    if (xNode != null && xNode.InnerText != "SYSTEM")
                                    {
                                        drProcess["ID_PARTICIPANT"] = ht_a_ParticipantId[xNode.InnerText];
                                    }
                                }

                                if (isTool)
                                {
                                    xNode = actNode.SelectSingleNode("xp:Implementation/xp:Tool", nsmgr);
                                    if (xNode != null)
                                    {

                                        // The Tool Id names an Application, whose Class resolves
                                        // to the id collected at the start. applicationExpression
                                        // keeps the Tool Id for the formal parameter lookup below.
                                        XmlNode appProgNode =
                                            processNode.SelectSingleNode(
                                                "xp:Applications/xp:Application[@Id='" + xNode.Attributes["Id"].Value +
                                                "']/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='Class']", nsmgr);
                                        drProcess["ID_APPLICATION"] =
                                            htApplicationIds[appProgNode.Attributes["Value"].Value];
                                        applicationExpression = xNode.Attributes["Id"].Value;
                                    }
                                }
                                if (isSubFlow)
                                {
                                    xNode = actNode.SelectSingleNode("xp:Implementation/xp:SubFlow", nsmgr);
                                    if (xNode != null)
                                    {
                                        // A sub-flow whose Id equals Name, the processInfo name or
                                        // the XPDL process Id, refers to this process and gets its
                                        // final, possibly suffixed, name. Any other Id is stored
                                        // as given.
                                        subProcessExpression = Name != xNode.Attributes["Id"].Value
                                                                   ? xNode.Attributes["Id"].Value
                                                                   : processReference;
                                        drProcess["SUBPROCESS"] = subProcessExpression;
                                        // A missing or non-numeric Version stores DBNull;
                                        // subProcessVersionNumber is then 0, and only a positive
                                        // number is shown in error messages.
                                        if (xNode.Attributes["Version"] != null)
                                        {
                                            //Import of XPDL may be effected by version of subflow
                                            if (int.TryParse(xNode.Attributes["Version"].Value, out subProcessVersionNumber))
                                            {
                                                drProcess["SUBPROCESS_VERSION"] = subProcessVersionNumber;
                                            }
                                            else
                                            {
                                                drProcess["SUBPROCESS_VERSION"] = System.DBNull.Value;
                                            }
                                        }
                                        else
                                        {
                                            subProcessVersionNumber = 0;
                                            drProcess["SUBPROCESS_VERSION"] = System.DBNull.Value;
                                        }
                                        drProcess["ID_EXEC_TYPE"] = xNode.Attributes["Execution"].Value;
                                    }
                                }

                                // Update Process Activity
                                dsActivity.Tables["WFACTIVITY"].Rows.Add(drProcess);

                                // The activity row is written now, before its parameters are
                                // built; the sub-flow lookup below queries by this process and
                                // activity id.
                                try
                                {
                                    pMgr.UpdateActivity(dsActivity);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                                        + ex.Message);
                                }

                                if (isTool | isSubFlow)
                                {
                                    // Actual parameters are paired by position i: for applications
                                    // with the Application's FormalParameters, and for sub-flows
                                    // with the sub-process's stored WFPROCESS_RELDATA rows unless
                                    // the parameter carries Name and Direction.
                                    actualParameters = actNode.SelectNodes(isTool
                                        ? "xp:Implementation/xp:Tool/xp:ActualParameters/xp:ActualParameter"
                                        : "xp:Implementation/xp:SubFlow/xp:ActualParameters/xp:ActualParameter", nsmgr);
                                    if (isTool)
                                    {
                                        formalParameters = processNode.SelectNodes("xp:Applications/xp:Application[@Id='" + applicationExpression + "']/xp:FormalParameters/xp:FormalParameter", nsmgr);
                                    }
                                    else
                                    {
                                        //DR: 2001501287- If subProcess is not existing in package then it should be existing inside workflow.
                                        //Fetching subProcess identifier and Checking that subProcess's exist.
                                        int id_subProcess = pMgr.GetSubProcessActivityProcessIdentifier(id_process, id_activity);
                                        // -1 means the referenced sub-process cannot be found. The
                                        // import stops with the name, plus the version when
                                        // positive, as in Approval v2.
                                        if (id_subProcess == -1)
                                        {
                                            throw new Exception(String.Format(Convert.ToString(labelCollection["ProcessXPDLManagerErrorInsertingDataSubprocess"]), subProcessExpression + (subProcessVersionNumber > 0 ? " v" + subProcessVersionNumber.ToString() : string.Empty)));

                                        }
                                        processFormalParam = pMgr.GetSubProcessParam(id_subProcess);
                                        // Passing more actual parameters than the sub-process has
                                        // data fields is an error; 5 parameters against 4 stored
                                        // fields throws, for example.
                                        if (actualParameters.Count > processFormalParam.Tables["WFPROCESS_RELDATA"].Rows.Count)
                                        {
                                            //DR: 2001501151 A subFlow activity in workflow may contain the subProcess of package within them.
                                            // This subProcess can only have less than or equal number of parameters as existing inside database.
                                            throw new Exception(String.Format(Convert.ToString(labelCollection["ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess"]), activityName, subProcessExpression + (subProcessVersionNumber > 0 ? " v" + subProcessVersionNumber.ToString() : string.Empty)));

                                        }
                                    }
                                    // Actual parameters
                                    for (int i = 0; i < actualParameters.Count; i++)
                                    {
                                        // It's possible to have an AP that doesn't correspond to a repreentative parameter if the sub-flow/Web Service has been updated. 
                                        // If that's the case, we simply skip that AP and continue importing.                            
                                        string activityParameter = null;
                                        string activityMode = null;
                                        Boolean isSearch = false;
                                        XmlNode apNode = actualParameters.Item(i);
                                        if (isSubFlow)
                                        {
                                            // Named parameters are matched on NAME, with single
                                            // quotes doubled for the RowFilter, so O'Brien becomes
                                            // O''Brien. An unmatched name keeps the Name and
                                            // Direction written in the XPDL.
                                            if (apNode.Attributes.Count > 0 && apNode.Attributes["Name"] != null && apNode.Attributes["Direction"] != null)
                                            {
                                                DataView dv = processFormalParam.Tables["WFPROCESS_RELDATA"].DefaultView;
                                                dv.RowFilter = "NAME = '" + apNode.Attributes["Name"].Value.Replace("'", "''") + "'";
                                                if (dv.Count > 0)
                                                {
                                                    activityParameter = DataAccess.GetStringFieldValue(dv[0], "NAME");
                                                    activityMode = DataAccess.GetStringFieldValue(dv[0], "DIRECTION");
                                                }
                                                else
                                                {
                                                    //DR: 2001501287 SubProcess appending in package after creation, so name and direction in AP.
                                                    activityParameter = apNode.Attributes["Name"].Value;
                                                    activityMode = apNode.Attributes["Direction"].Value;
                                                }
                                            }
                                            else
                                            {
                                                // Unnamed parameters map by position, and the loop
                                                // stops at the first index past the stored fields.
                                                if (i >= processFormalParam.Tables["WFPROCESS_RELDATA"].Rows.Count)
                                                {
                                                    break;
                                                }
                                                activityParameter =
                                                    DataAccess.GetStringFieldValue(processFormalParam.Tables["WFPROCESS_RELDATA"].Rows[i],
                                                        "NAME");
                                                activityMode =
                                                    DataAccess.GetStringFieldValue(processFormalParam.Tables["WFPROCESS_RELDATA"].Rows[i],
                                               "DIRECTION");
                                            }
                                        }

                                        if (isTool)
                                        {
                                            // Application parameters pair position i with the i-th
                                            // FormalParameter. An Id found by substring search in
                                            // the FORM_FIELDS list is always stored as literal
                                            // TEXT.
                                            fpNode = formalParameters.Item(i);
                                            if (!string.IsNullOrEmpty(fpNode.Attributes["Id"].Value))
                                            {
                                                if ("FORM_FIELDS_REQUIRED,FORM_FIELDS_READONLY,FORM_FIELDS_HIDDEN".IndexOf(fpNode.Attributes["Id"].Value, StringComparison.Ordinal) != -1)
                                                {
                                                    useTextForParameter = false;
                                                    isSearch = true;
                                                }
                                            }
                                        }

                                        // Otherwise the parameter links to a data field when its
                                        // text is a known data field Id that is not CDATA. For
                                        // example, text Amount with a field Amount gives RELDATA,
                                        // and the same text inside CDATA gives TEXT.
                                        if (!isSearch)
                                        {
                                            if (ht_a_ReldataId.Contains(apNode.InnerText))
                                            {
                                                useTextForParameter = true;
                                                if (apNode.HasChildNodes && apNode.FirstChild.NodeType == XmlNodeType.CDATA)
                                                {
                                                    useTextForParameter = false;
                                                }

                                            }
                                            else
                                            {
                                                useTextForParameter = false;
                                            }
                                        }

                                        string useMapToForDefaultValue = null;
                                        if (isTool)
                                        {
                                            activityMode = fpNode.Attributes["Mode"].Value;
                                        }
                                        // For INOUT parameters, a ParameterInitValue extended
                                        // attribute supplies a default; it is matched by the
                                        // formal parameter Id or by the sub-flow parameter name. A
                                        // known data field Id becomes ID_RELDATA_DEFAULT, and any
                                        // other text a literal VALUE_TEXT.
                                        if (activityMode == "INOUT")
                                        {
                                            XmlNode initialValueNode;
                                            if (isTool)
                                            {
                                                initialValueNode = actNode.SelectSingleNode("xp:Implementation/xp:Tool/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ParameterInitValue' and @Value='" + fpNode.Attributes["Id"].Value + "']", nsmgr);
                                            }
                                            else
                                            {
                                                initialValueNode = actNode.SelectSingleNode("xp:Implementation/xp:SubFlow/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ParameterInitValue' and @Value='" + activityParameter + "']", nsmgr);
                                            }

                                            if (initialValueNode != null)
                                            {
                                                reldataExpression = initialValueNode.InnerText;
                                                if (ht_a_ReldataId.Contains(initialValueNode.InnerText))
                                                {
                                                    useMapToForDefaultValue = "RELDATA";
                                                    if (initialValueNode.HasChildNodes && initialValueNode.NodeType == XmlNodeType.CDATA)
                                                    {
                                                        // Get IL values without decoding
                                                        useMapToForDefaultValue = "TEXT";
                                                    }
                                                }
                                                else
                                                {
                                                    useMapToForDefaultValue = "TEXT";
                                                }
                                            }
                                        }

                                        drProcess = dsActivity.Tables["WFACTIVITY_PARAM"].NewRow();
                                        drProcess["ID_PROCESS"] = id_process;
                                        drProcess["ID_ACTIVITY"] = id_activity;
                                        drProcess["MAPTO"] = useTextForParameter ? "RELDATA" : "TEXT";
                                        if (isTool)
                                        {
                                            drProcess["PARAM"] = fpNode.Attributes["Id"].Value;
                                            drProcess["DIRECTION"] = fpNode.Attributes["Mode"].Value;
                                        }
                                        else
                                        {
                                            drProcess["PARAM"] = activityParameter;
                                            drProcess["DIRECTION"] = activityMode;
                                        }
                                        // The default applies only when the parameter itself links
                                        // to a data field; a literal parameter stores its own
                                        // text. In VALUE_TEXT the prefix <EFORMGEN_ is rewritten
                                        // to <WFG_, and empty text becomes DBNull.
                                        if (useTextForParameter)
                                        {
                                            drProcess["ID_RELDATA"] = ht_a_ReldataId[apNode.InnerText];
                                            switch (useMapToForDefaultValue)
                                            {
                                                case "RELDATA":
                                                    drProcess["ID_RELDATA_DEFAULT"] = ht_a_ReldataId[reldataExpression];
                                                    break;
                                                case "TEXT":
                                                    if (!string.IsNullOrEmpty(reldataExpression))
                                                    {
                                                        drProcess["VALUE_TEXT"] = reldataExpression.Replace("<EFORMGEN_", "<WFG_");
                                                    }
                                                    else
                                                    {
                                                        drProcess["VALUE_TEXT"] = DBNull.Value;
                                                    }
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(apNode.InnerText))
                                            {
                                                drProcess["VALUE_TEXT"] = apNode.InnerText.Replace("<EFORMGEN_", "<WFG_");
                                            }
                                            else
                                            {
                                                drProcess["VALUE_TEXT"] = DBNull.Value;
                                            }
                                        }
                                        // A Lang attribute on the actual parameter is copied to
                                        // PARAM_LANG.
                                        if (apNode.Attributes["Lang"] != null)
                                        {
                                            drProcess["PARAM_LANG"] = apNode.Attributes["Lang"].Value;
                                        }
                                        dsActivity.Tables["WFACTIVITY_PARAM"].Rows.Add(drProcess);
                                    }
                                }
                            }

                            // Notifications
                            actualParameters =
                            actNode.SelectNodes(
                                "xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='ActivityNotifications']/xp:ActivityNotifications/xp:ActivityNotification",
                                nsmgr);

                            // Stored for every Activity node, _END included, keyed by the new
                            // activity id; an activity without notifications yields an empty list.
                            ht_f_ActivityId.Add(id_activity, actualParameters);

                            idx = idx + 1;
                            id_activity = id_activity + 1;
                        }
                        // Second pass: every activity now has an id, so each AssignActionAs target
                        // is resolved by reloading the activity row, setting the target activity
                        // in this process and saving the row.
                        foreach (DictionaryEntry dicEntry in ht_ActivityAssignActionAs)
                        {
                            DataSet dsActivityAs = pMgr.GetActivity(id_process, dicEntry.Key.ToString(), false);

                            // Load data
                            drProcess = dsActivityAs.Tables["WFACTIVITY"].Rows[0];
                            drProcess["ID_PROCESS_ASSIGN_AS"] = id_process;
                            // Get activity name
                            drProcess["ID_ACTIVITY_ASSIGN_AS"] = ht_a_ActivityId[dicEntry.Value];
                            try
                            {
                                pMgr.UpdateActivity(dsActivityAs);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                                   + ex.Message);
                            }
                        }
                        // The same second pass for ActivityBlockId targets, which are stored in
                        // ID_ACTIVITY_BLOCK.
                        foreach (DictionaryEntry dicEntry in ht_ActivityBlockId)
                        {
                            DataSet dsActivityAs = pMgr.GetActivity(id_process, dicEntry.Key.ToString(), false);

                            // Load data
                            drProcess = dsActivityAs.Tables["WFACTIVITY"].Rows[0];
                            // Get activity name
                            drProcess["ID_ACTIVITY_BLOCK"] = ht_a_ActivityId[dicEntry.Value];
                            try
                            {
                                pMgr.UpdateActivity(dsActivityAs);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                                   + ex.Message);
                            }
                        }

                        // Load activity notifications

                        foreach (DictionaryEntry dicEntry in ht_f_ActivityId)
                        {

                            XmlNodeList nodeIL = (XmlNodeList)dicEntry.Value;
                            if (nodeIL != null)
                            {
                                // NUM_NOTIFY starts from GetNewNumNotifyIdentifier and rises by
                                // one for each notification of the activity.
                                int id_notify = pMgr.GetNewNumNotifyIdentifier(id_process, id_activity);
                                foreach (XmlNode activityNotifyNode in nodeIL)
                                {
                                    drProcess = dsActivity.Tables["WFACTIVITY_NOTIFY"].NewRow();
                                    drProcess["ID_PROCESS"] = id_process;
                                    drProcess["ID_ACTIVITY"] = dicEntry.Key;
                                    drProcess["NUM_NOTIFY"] = id_notify;
                                    id_notify = id_notify + 1;
                                    if (activityNotifyNode.Attributes["Event"].Value != null)
                                    {
                                        drProcess["ID_NOTIFY_TYPE"] = activityNotifyNode.Attributes["Event"].Value;
                                    }
                                    else
                                    {
                                        drProcess["ID_NOTIFY_TYPE"] = "closed";
                                    }

                                    drProcess["MAPTO"] = activityNotifyNode.Attributes["RecipientType"].Value;
                                    // RecipientType is stored as MAPTO and selects the target.
                                    // PARTICIPANT must name an imported participant or the import
                                    // fails, ACTIVITY points at an activity of this process,
                                    // RELDATA stores DBNull for an unknown field, and EMAILS_ADDR
                                    // keeps the To text as is.
                                    switch (activityNotifyNode.Attributes["RecipientType"].Value)
                                    {
                                        case "PARTICIPANT":
                                            if (ht_a_ParticipantId[activityNotifyNode.Attributes["To"].Value] != null)
                                            {
                                                drProcess["ID_PARTICIPANT"] = ht_a_ParticipantId[activityNotifyNode.Attributes["To"].Value];
                                            }
                                            else
                                            {
                                                //DR: 2001503045- PArticipant was not existing in process.
                                                throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"] + string.Format(Convert.ToString(labelCollection["ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification"]), activityNotifyNode.Attributes["To"].Value, ht_b_ActivityName[dicEntry.Key]));
                                            }
                                            break;
                                        case "ACTIVITY":
                                            drProcess["ID_PROCESS_NOTIFY"] = id_process;
                                            drProcess["ID_ACTIVITY_NOTIFY"] = ht_a_ActivityId[activityNotifyNode.Attributes["To"].Value];
                                            break;
                                        case "RELDATA":
                                            if (ht_a_ReldataId[activityNotifyNode.Attributes["To"].Value] != null)
                                            {
                                                drProcess["ID_RELDATA"] = ht_a_ReldataId[activityNotifyNode.Attributes["To"].Value];
                                            }
                                            else
                                            {
                                                drProcess["ID_RELDATA"] = DBNull.Value;
                                            }
                                            break;
                                        case "EMAILS_ADDR":
                                            drProcess["EMAILS_ADDR"] = activityNotifyNode.Attributes["To"].Value;
                                            break;
                                    }

                                    // A non-empty Template names, by raw XPDL Id, the data field
                                    // used as the notification template.
                                    if (activityNotifyNode.Attributes["Template"] != null && !string.IsNullOrEmpty(activityNotifyNode.Attributes["Template"].Value))
                                    {
                                        drProcess["ID_RELDATA_TEMPLATE"] = ht_a_ReldataId[activityNotifyNode.Attributes["Template"].Value];
                                    }
                                    xNode = activityNotifyNode.SelectSingleNode("xp:Condition", nsmgr);
                                    if (xNode != null)
                                    {
                                        // The condition text gets <EFORMGEN_ rewritten to <WFG_
                                        // and keeps its Lang when one is given.
                                        drProcess["CONDITION"] = xNode.InnerText.Replace("<EFORMGEN_", "<WFG_");
                                        if (xNode.Attributes?["Lang"] != null)
                                        {
                                            drProcess["CONDITION_LANG"] = xNode.Attributes["Lang"].Value;
                                        }
                                    }
                                    dsActivity.Tables["WFACTIVITY_NOTIFY"].Rows.Add(drProcess);
                                }
                            }
                        }


                        // Update activity docs
                        try
                        {
                            // Writes the notification rows added to dsActivity; the dataset is
                            // disposed whether or not the write succeeds.
                            pMgr.UpdateActivity(dsActivity);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                                + ex.Message);
                        }
                        finally
                        {
                            dsActivity.Dispose();
                        }
                    }
                    #endregion

                    #region TRANSITION
                    // Get a new empty dataset
                    DataSet dsTransition = pMgr.GetEmptyProcessTransition();

                    // Each Transition keeps its XPDL Id as ID_TRANSITION and links From and To
                    // through ht_a_ActivityId; a transition to _END stores no target.
                    foreach (XmlNode transNode in processNode.SelectNodes("xp:Transitions/xp:Transition", nsmgr))
                    {
                        drProcess = dsTransition.Tables["WFPROCESS_TRANSITION"].NewRow();

                        drProcess["ID_PROCESS"] = id_process;

                        drProcess["ID_TRANSITION"] = transNode.Attributes["Id"].Value;

                        drProcess["ID_PROCESS_FROM"] = id_process;
                        drProcess["ID_ACTIVITY_FROM"] = ht_a_ActivityId[transNode.Attributes["From"].Value];
                        if (transNode.Attributes["To"].Value != "_END")
                        {
                            // Not set for the transition leading to end event
                            drProcess["ID_PROCESS_TO"] = id_process;
                            drProcess["ID_ACTIVITY_TO"] = ht_a_ActivityId[transNode.Attributes["To"].Value];

                        }
                        xNode = transNode.SelectSingleNode("xp:Condition", nsmgr);
                        if (xNode != null)
                        {
                            // The Condition Type selects ID_CONDITION_TYPE. EXCEPTION stores the
                            // element text as ID_EXCEPTION_TYPE and turns SubType CANCEL_USER,
                            // CANCEL_SUPERVISOR or CANCEL_SYSTEM into the matching placeholder
                            // condition, and any other SubType into an empty one.
                            switch (xNode.Attributes["Type"].Value)
                            {
                                case "OTHERWISE":
                                    drProcess["ID_CONDITION_TYPE"] =
                                        "OTHERWISE";
                                    break;
                                case "EXCEPTION":
                                    drProcess["ID_CONDITION_TYPE"] =
                                        "EXCEPTION";
                                    drProcess["ID_EXCEPTION_TYPE"] =
                                        xNode.InnerText;
                                    // The ID_CONDITION_TYPE field of the WFPROCESS_TRANSITION table is set to 'EXCEPTION'
                                    // The CONDITION field of the WFPROCESS_TRANSITION table is set according to the SubType attribute
                                    if (xNode.Attributes["SubType"] != null && !string.IsNullOrEmpty(xNode.Attributes["SubType"].Value))
                                    {
                                        string exceptionCondition;
                                        switch (xNode.Attributes["SubType"].Value)
                                        {
                                            case "CANCEL_USER":
                                                exceptionCondition = "<WF_EXCEPTION_CANCEL_USER>";
                                                break;
                                            case "CANCEL_SUPERVISOR":
                                                exceptionCondition = "<WF_EXCEPTION_CANCEL_SUPERVISOR>";
                                                break;
                                            case "CANCEL_SYSTEM":
                                                exceptionCondition = "<WF_EXCEPTION_CANCEL_SYSTEM>";
                                                break;
                                            default:
                                                exceptionCondition = "";
                                                break;
                                        }
                                        drProcess["CONDITION"] = exceptionCondition;
                                    }
                                    break;
                                case "DEFAULTEXCEPTION":
                                    drProcess["ID_CONDITION_TYPE"] =
                                        "DEFAULTEXCEPTION";
                                    break;
                                // CONDITION copies Lang when present and rewrites <EFORMGEN_ to
                                // <WF_ in the text.
                                case "CONDITION":
                                    drProcess["ID_CONDITION_TYPE"] =
                                        "CONDITION";
                                    if (xNode.Attributes["Lang"] != null)
                                    {
                                        drProcess["CONDITION_LANG"] = xNode.Attributes["Lang"].Value;
                                    }
                                    drProcess["CONDITION"] = xNode.InnerText.Replace("<EFORMGEN_", "<WF_");

                                    break;
                                default:
                                    // An untyped condition with text is stored as CONDITION with
                                    // the same rewrite; an untyped empty one sets no condition
                                    // type.
                                    if (xNode.InnerText != string.Empty)
                                    {
                                        drProcess["ID_CONDITION_TYPE"] =
                                            "CONDITION";
                                        drProcess["CONDITION"] =
                                            xNode.InnerText.Replace("<EFORMGEN_", "<WF_");
                                    }
                                    break;
                            }
                        }
                        dsTransition.Tables["WFPROCESS_TRANSITION"].Rows.Add(drProcess);

                    }
                    try
                    {
                        // Transitions are written last because they reference activity ids from
                        // both ends.
                        pMgr.UpdateProcessTransition(dsTransition);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(labelCollection["ProcessXPDLManagerErrorInsertingDataErrorDetails"]
                            + ex.Message);
                    }
                    finally
                    {
                        dsTransition.Dispose();
                    }

                    #endregion
                }
                else
                {
                    // A document without a WorkflowProcess in the XPDL namespace ends here, and
                    // the label text becomes the Error entry.
                    throw new Exception(labelCollection["ProcessXPDLManagerErrorXmlNotValidXPDL"].ToString());
                }

                // Commits only a transaction this method opened; otherwise the caller's
                // transaction stays open.
                if (isExternalTransaction)
                {
                    myDataAccess.CommitTransaction();
                }

                //Begin CheckIn process if it's built-in form was uploaded    
                if ((isBuiltInFormCurrent && applicationWebFormsPath != null) && isUsableAsWebForm)
                {
                    // Runs after the commit: a built-in form process whose FORM_HTML file had
                    // content gets its web form application created under applicationWebFormsPath.
                    ProcessFormManager processFormMgr = new ProcessFormManager(id_process, myDataAccess, settings);
                    processFormMgr.CreateApplication(applicationWebFormsPath);
                }

                //End CheckIn process


                htReturnValues.Add("ID_PROCESS", id_process);
                // Returned keys are ID_PROCESS, VERSION, PROCESS_NAME (null for a new version of
                // an existing process) and BUILTIN_FORM as Y or N.
                htReturnValues.Add("VERSION", VersionNumber);
                htReturnValues.Add("PROCESS_NAME", processReference);
                htReturnValues.Add("BUILTIN_FORM", isBuiltInFormCurrent ? "Y" : "N");
                return htReturnValues;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. Callers must check for the Error key, which holds
                // only the message, because the returned table then contains no other entry.
                if (isExternalTransaction)
                {
                    myDataAccess.RollbackTransaction();
                }
                htReturnValues.Add("Error", ex.Message);
                return htReturnValues;
            }

        }
        #endregion


    }
}
