/*
 * Builds an XPDL 1.0 package string for one stored process, and runs the checks and the
 * transaction around importing an XPDL process definition. The export reads the process row and
 * its folder participant and writes the package and process headers. It then writes one
 * Participant per process participant in display order, each with extended attributes for role,
 * rights, user, group, directory and coordinator mappings, plus swimlane sizes copied from the
 * XPDL stored with the process when found. GetLimitInMinutes converts the stored time limit so the
 * export can state it in minutes. The import resolves the target process and folder from a
 * property table and checks the caller's rights. It then calls ImportProcessFromXpdl inside a
 * transaction that is rolled back on any error and committed only after optional validation for an
 * active status.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Design {
    public partial class ProcessXpdlManager {
        /// <summary>
        /// Returns the XPDL text for processId. userLanguageCode is passed to both report queries
        /// and also picks the Codepage value. processDateUpdate is written unchanged into both
        /// Created elements, and engineXpdlSchemaUrl becomes the location of the File type
        /// declaration. isHtmlEncode is passed to EncodeText for the process description, the
        /// participant descriptions and the data source queries. The process row and the folder
        /// participant row are read with Rows[0], so a process with no row in either table makes
        /// the method throw IndexOutOfRangeException.
        /// </summary>
        public string ExportProcessParticipantToXpdl(
            int processId,
            string userLanguageCode,
            string processDateUpdate,
            string engineXpdlSchemaUrl,
            bool isHtmlEncode) {
            // The same reports manager serves the process query and the participant query below,
            // both on the class's data access.
            ProcessReportsManager processReportsManager = new ProcessReportsManager(myDataAccess);
            DataSet dataset = new DataSet();
            // xmlExportDocument holds the XPDL previously saved with the process and is only read,
            // for swimlane sizes; xmlXpdlDocument is the document being built and returned.
            XmlDocument xmlExportDocument = new XmlDocument();
            XmlDocument xmlXpdlDocument = new XmlDocument();
            // Reused for every element and cleared before each new set of attributes, because
            // entries left over would be passed along with the next element's attributes.
            KeyedList attributeCollection = new KeyedList();
            // Maps the stored GLOBAL_SCOPE flag to the Scope extended attribute: Y gives GLOBAL, N
            // gives PROCESS.
            KeyedList scopeAttributes = new KeyedList();
            // Maps the stored process status code to the PublicationStatus attribute; ACTIVE and
            // ARCHIVE both give RELEASED.
            KeyedList permissionAttributes = new KeyedList();

            XmlDeclaration documentHeader = xmlXpdlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            // Built on the export document's name table because the swimlane XPath queries run
            // against that document; the xp prefix is bound to the XPDL 1.0 namespace so those
            // queries can match the namespaced elements.
            XmlNamespaceManager xmlImportNamespaceManager = new XmlNamespaceManager(xmlExportDocument.NameTable);
            xmlImportNamespaceManager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            scopeAttributes.Add("Y", "GLOBAL");
            scopeAttributes.Add("N", "PROCESS");

            permissionAttributes.Add("DEV", "UNDER_REVISION");
            permissionAttributes.Add("TEST", "UNDER_TEST");
            permissionAttributes.Add("ACTIVE", "RELEASED");
            permissionAttributes.Add("ARCHIVE", "RELEASED");

            string processName;
            string description;
            int version;
            int limitNbr;
            string limitUnit;
            string processStatus;
            string canCallSubflow;
            string accessLevel;
            string xpdlWf;
            string processUpdater;

            // The process row is read inside try so the dataset is disposed even when the query or
            // a field read throws; every needed field is first copied into a local, since the row
            // is not used after disposal.
            try {
                dataset = processReportsManager.GetProcess(
                    new string[] {
                        "NAME", "DESCRIPTION", "VERSION", "LIMIT", "ID_DURATION_UNIT", "ID_PROCESS_STATUS",
                        "SUBFLOW", "ACCESSLEVEL", "XPDL_WF", "USERNAME_UPDATE"
                    }, processId, userLanguageCode);

                DataRow processDataRow = dataset.Tables["WFPROCESS"].Rows[0];
                processName = DataAccess.GetStringFieldValue(processDataRow, "NAME");
                description = DataAccess.GetStringFieldValue(processDataRow, "DESCRIPTION");
                // A null VERSION or LIMIT reads as 0; a LIMIT that converts to 0 minutes means no
                // Limit element is written later.
                version = DataAccess.GetInt32FieldValue(processDataRow, "VERSION", 0);
                limitNbr = DataAccess.GetInt32FieldValue(processDataRow, "LIMIT", 0);
                limitUnit = DataAccess.GetStringFieldValue(processDataRow, "ID_DURATION_UNIT");
                processStatus = DataAccess.GetStringFieldValue(processDataRow, "ID_PROCESS_STATUS");
                canCallSubflow = DataAccess.GetStringFieldValue(processDataRow, "SUBFLOW");
                accessLevel = DataAccess.GetStringFieldValue(processDataRow, "ACCESSLEVEL");
                xpdlWf = DataAccess.GetStringFieldValue(processDataRow, "XPDL_WF");
                processUpdater = DataAccess.GetStringFieldValue(processDataRow, "USERNAME_UPDATE");
            } finally {
                dataset?.Dispose();
            }

            attributeCollection.Add(
                "xsi:schemaLocation",
                "http://www.wfmc.org/2002/XPDL1.0 http://wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd");
            attributeCollection.Add("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            attributeCollection.Add("Id", "DALVIVIO");
            // DocumentElement is still null here, so InsertBefore with a null reference node
            // appends the declaration as the first child; XmlDocument does not allow a declaration
            // after the root element, so this must run before Package is added.
            xmlXpdlDocument.InsertBefore(documentHeader, xmlXpdlDocument.DocumentElement);
            // The Package root carries the XPDL namespace, the schema location and the fixed Id
            // from the attribute list built above.
            XmlNode rootPackageNode = AddXmlElement(
                xmlXpdlDocument,
                xmlXpdlDocument,
                "Package",
                "http://www.wfmc.org/2002/XPDL1.0",
                null,
                attributeCollection);
            XmlNode packageNode = rootPackageNode;

            Hashtable appVerInfo = Helper.GetAppVerInfo();
            XmlNode packageHeaderNode = AddXmlElement(xmlXpdlDocument, packageNode, "PackageHeader");
            AddXmlElement(xmlXpdlDocument, packageHeaderNode, "XPDLVersion", "1.0");
            // The Vendor text joins a fixed prefix with the major version, minor version and build
            // values from the version table, separated by dots.
            AddXmlElement(
                xmlXpdlDocument,
                packageHeaderNode,
                "Vendor",
                "DALVIVIO " +
                appVerInfo["majorVersion"] + "." +
                appVerInfo["minorVersion"] + "." +
                appVerInfo["wfgBuild"]);
            // processDateUpdate is written as given; no date parsing or formatting happens here.
            AddXmlElement(xmlXpdlDocument, packageHeaderNode, "Created", processDateUpdate);

            attributeCollection.Clear();
            attributeCollection.Add("GraphConformance", "NON_BLOCKED");
            AddXmlElement(xmlXpdlDocument, packageNode, "ConformanceClass", null, attributeCollection);

            attributeCollection.Clear();
            attributeCollection.Add("Type", "text/vbscript");
            AddXmlElement(xmlXpdlDocument, packageNode, "Script", null, attributeCollection);

            // The variable is reused to point at the File declaration, so the ExternalReference
            // carrying engineXpdlSchemaUrl is nested inside TypeDeclaration rather than directly
            // under TypeDeclarations.
            XmlNode typeDeclarationsNode = AddXmlElement(xmlXpdlDocument, packageNode, "TypeDeclarations");
            attributeCollection.Clear();
            attributeCollection.Add("Id", "File");
            attributeCollection.Add("Name", "File");
            typeDeclarationsNode = AddXmlElement(xmlXpdlDocument, typeDeclarationsNode, "TypeDeclaration", null, attributeCollection);
            attributeCollection.Clear();
            attributeCollection.Add("location", engineXpdlSchemaUrl);
            AddXmlElement(xmlXpdlDocument, typeDeclarationsNode, "ExternalReference", null, attributeCollection);

            // The participant tied to the process folder becomes the package-level participant of
            // type ROLE; its name is also used below as the process Responsible.
            dataset = GetProcessFolderParticipant(processId);
            DataRow participantDataRow = dataset.Tables["WFFOLDER_PERM"].Rows[0];
            string participantName = DataAccess.GetStringFieldValue(participantDataRow, "NAME");
            string participantDescription = DataAccess.GetStringFieldValue(participantDataRow, "DESCRIPTION");

            XmlNode participantsNode = AddXmlElement(xmlXpdlDocument, packageNode, "Participants");
            attributeCollection.Clear();
            attributeCollection.Add("Id", participantName);
            XmlNode participantNode = AddXmlElement(xmlXpdlDocument, participantsNode, "Participant", null, attributeCollection);
            attributeCollection.Clear();
            attributeCollection.Add("Type", "ROLE");
            AddXmlElement(xmlXpdlDocument, participantNode, "ParticipantType", null, attributeCollection);
            AddXmlElement(xmlXpdlDocument, participantNode, "Description", participantDescription);

            XmlNode processesNode = AddXmlElement(xmlXpdlDocument, packageNode, "WorkflowProcesses");
            attributeCollection.Clear();
            // AccessLevel is the stored value only when SUBFLOW is Y; any other SUBFLOW value,
            // null included, writes PUBLIC.
            attributeCollection.Add("AccessLevel", (canCallSubflow == "Y" ? accessLevel : "PUBLIC"));
            attributeCollection.Add("Id", processName);
            XmlNode processNode = AddXmlElement(xmlXpdlDocument, processesNode, "WorkflowProcess", null, attributeCollection);

            // When no XPDL is stored, the export document stays empty, each swimlane query below
            // finds nothing, and the default sizes are written.
            if (xpdlWf != null) {
                xmlExportDocument.LoadXml(xpdlWf);
            }

            // The stored limit is converted to minutes; for example LIMIT 2 with unit d gives
            // 2880. The DurationUnit attribute and the Limit element are written only when the
            // result is non-zero.
            limitNbr = GetLimitInMinutes(limitNbr, limitUnit);
            attributeCollection.Clear();
            if (limitNbr != 0) {
                attributeCollection.Add("DurationUnit", "m");
            }
            XmlNode processHeaderNode = AddXmlElement(xmlXpdlDocument, processNode, "ProcessHeader", null, attributeCollection);
            AddXmlElement(xmlXpdlDocument, processHeaderNode, "Created", processDateUpdate);
            AddXmlElement(xmlXpdlDocument, processHeaderNode, "Description", EncodeText(description, isHtmlEncode));
            if (limitNbr != 0) {
                AddXmlElement(xmlXpdlDocument, processHeaderNode, "Limit", Convert.ToString(limitNbr));
            }
            // Steps back from the header to WorkflowProcess, so RedefinableHeader becomes a
            // sibling of ProcessHeader.
            processNode = processHeaderNode.ParentNode;

            attributeCollection.Clear();
            // The status code is looked up in permissionAttributes to pick the PublicationStatus
            // value.
            attributeCollection.Add("PublicationStatus", (string) permissionAttributes[processStatus]);
            XmlNode redefinableHeader = AddXmlElement(xmlXpdlDocument, processNode, "RedefinableHeader", null, attributeCollection);
            AddXmlElement(xmlXpdlDocument, redefinableHeader, "Author", processUpdater);
            AddXmlElement(xmlXpdlDocument, redefinableHeader, "Version", Convert.ToString(version));
            // The code page text depends only on the language code: FR and EN each give a fixed
            // value, and any other code passes null.
            AddXmlElement(xmlXpdlDocument, redefinableHeader, "Codepage", (userLanguageCode == "FR") ? "1252" : ((userLanguageCode == "EN") ? "437" : null));
            XmlNode responsibles = AddXmlElement(xmlXpdlDocument, redefinableHeader, "Responsibles");
            // The Responsible is the folder participant name read earlier, written before
            // participantName is reused for each process participant in the loop.
            AddXmlElement(xmlXpdlDocument, responsibles, "Responsible", participantName);

            // Two steps up, from Responsibles to RedefinableHeader and then to WorkflowProcess, so
            // the Participants list below belongs to the process and is separate from the
            // package-level list.
            processNode = responsibles.ParentNode;
            processNode = processNode.ParentNode;

            participantsNode = AddXmlElement(xmlXpdlDocument, processNode, "Participants");

            XmlNode extAttributeNode;
            try {
                dataset = processReportsManager.GetProcessParticipants(
                    new string[] {
                        "WFPROCESS_PARTICIPANT.ID_PARTICIPANT", "WFPARTICIPANT.NAME", "WFPARTICIPANT.DESCRIPTION",
                        "WFPARTICIPANT.GLOBAL_SCOPE", "WFPARTICIPANT.ID_PARTICIPANT_TYPE",
                        "WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE", "WFPROCESS_PARTICIPANT.VIEW_GRAPHICS",
                        "WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS", "WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS",
                        "WFPROCESS_PARTICIPANT.DATASOURCE_QUERY", "WFPROCESS_PARTICIPANT.DISP_ORDER",
                        "WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS"
                    }, processId, userLanguageCode);

                // Sorting the default view by DISP_ORDER writes participants in display order; the
                // enumerator walks the sorted view, not the table rows.
                dataset.Tables["WFPROCESS_PARTICIPANT"].DefaultView.Sort = "DISP_ORDER";
                IEnumerator processParticipantsEnumerator = dataset.Tables["WFPROCESS_PARTICIPANT"].DefaultView.GetEnumerator();
                while (processParticipantsEnumerator.MoveNext()) {
                    DataRowView processParticipantDataRow = (DataRowView) processParticipantsEnumerator.Current;
                    participantName = DataAccess.GetStringFieldValue(processParticipantDataRow, "NAME");
                    participantDescription = DataAccess.GetStringFieldValue(processParticipantDataRow, "DESCRIPTION");
                    string participantType = DataAccess.GetStringFieldValue(processParticipantDataRow, "ID_PARTICIPANT_TYPE");
                    string participantRole = DataAccess.GetStringFieldValue(processParticipantDataRow, "ID_PARTICIPANT_ROLE");
                    string participantViewGraphics = DataAccess.GetStringFieldValue(processParticipantDataRow, "VIEW_GRAPHICS");
                    // Defaults when a column is null: ACCESS_ALL_REQUESTS reads as N,
                    // SUPERVISOR_ACCESSRIGHTS as -1, the data source query and comments
                    // permissions as empty strings, and ID_PARTICIPANT as -1.
                    string participantAccessAllRequests = DataAccess.GetStringFieldValue(processParticipantDataRow, "ACCESS_ALL_REQUESTS", "N");
                    int participantRights = DataAccess.GetInt32FieldValue(processParticipantDataRow, "SUPERVISOR_ACCESSRIGHTS", -1);
                    string participantDataSourceQuery = DataAccess.GetStringFieldValue(processParticipantDataRow, "DATASOURCE_QUERY", string.Empty);
                    string participantCommentsPermissions = DataAccess.GetStringFieldValue(processParticipantDataRow, "COMMENTS_PERMISSIONS", string.Empty);
                    string globalScope = DataAccess.GetStringFieldValue(processParticipantDataRow, "GLOBAL_SCOPE");
                    int participantId = DataAccess.GetInt32FieldValue(processParticipantDataRow, "ID_PARTICIPANT", -1);

                    // Each participant gets Participant, ParticipantType and Description, then
                    // participantNode moves into a new ExtendedAttributes element so every
                    // following ExtendedAttribute is added there.
                    attributeCollection.Clear();
                    attributeCollection.Add("Id", participantName);
                    participantNode = AddXmlElement(xmlXpdlDocument, participantsNode, "Participant", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Type", participantType);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ParticipantType", null, attributeCollection);
                    AddXmlElement(xmlXpdlDocument, participantNode, "Description", EncodeText(participantDescription, isHtmlEncode));
                    participantNode = AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttributes");
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "Role");
                    attributeCollection.Add("Value", participantRole);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "Type");
                    attributeCollection.Add("Value", participantType);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "ViewGraphics");
                    attributeCollection.Add("Value", participantViewGraphics);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "AccessAllRequests");
                    attributeCollection.Add("Value", participantAccessAllRequests);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    // SUPERVISOR_ACCESSRIGHTS is read as a bit set: bit 1 gives ReassignAction,
                    // bit 2 CancelRequest and bit 4 ViewStatistics. For example 5 gives Y, N, Y,
                    // and the -1 default has every bit set, so all three are Y.
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "ReassignAction");
                    attributeCollection.Add("Value", (((participantRights & 1) == 1) ? "Y" : "N"));
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "CancelRequest");
                    attributeCollection.Add("Value", (((participantRights & 2) == 2) ? "Y" : "N"));
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "ViewStatistics");
                    attributeCollection.Add("Value", (((participantRights & 4) == 4) ? "Y" : "N"));
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "Scope");
                    // The Scope value is looked up from GLOBAL_SCOPE through scopeAttributes.
                    attributeCollection.Add("Value", (string) scopeAttributes[globalScope]);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);

                    // The participant's user, group, directory and coordinator associations come
                    // back as four tables of one dataset, and each table is flattened into one
                    // comma-separated value.
                    DataSet authormanagedAssociations = GetProcessXpdlParticipantsDetails(participantId);
                    IEnumerator enumerator = authormanagedAssociations.Tables["USERS"].DefaultView.GetEnumerator();
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    string singleUsername;
                    // Each name is followed by a comma and the last comma is removed afterwards,
                    // so users a and b give a,b, and no users give an empty value.
                    while (enumerator.MoveNext()) {
                        singleUsername = DataAccess.GetStringFieldValue((DataRowView) enumerator.Current, "USERNAME");
                        sb.Append(singleUsername + ",");
                    }
                    if (sb.Length != 0)
                        sb.Remove(sb.Length - 1, 1);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "MapToUsers");
                    attributeCollection.Add("Value", sb.ToString());
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    enumerator = authormanagedAssociations.Tables["GROUPS"].DefaultView.GetEnumerator();
                    sb = new System.Text.StringBuilder();
                    string groupDirectoryName;
                    // Each group is written as directory name, backslash, group name; for example
                    // directory D and group G give D\G.
                    while (enumerator.MoveNext()) {
                        DataRowView assoc = (DataRowView) enumerator.Current;
                        groupDirectoryName = DataAccess.GetStringFieldValue(assoc, "DIRNAME");
                        string groupName = DataAccess.GetStringFieldValue(assoc, "GROUPNAME");
                        sb.Append(groupDirectoryName + "\\" + groupName + ",");
                    }
                    if (sb.Length != 0)
                        sb.Remove(sb.Length - 1, 1);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "MapToGroups");
                    attributeCollection.Add("Value", sb.ToString());
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    // Directories are joined the same way as users, using only the directory name.
                    enumerator = authormanagedAssociations.Tables["DIRECTORY"].DefaultView.GetEnumerator();
                    sb = new System.Text.StringBuilder();
                    while (enumerator.MoveNext()) {
                        groupDirectoryName = DataAccess.GetStringFieldValue((DataRowView) enumerator.Current, "DIRNAME");
                        sb.Append(groupDirectoryName + ",");
                    }
                    if (sb.Length != 0)
                        sb.Remove(sb.Length - 1, 1);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "MapToDirectories");
                    attributeCollection.Add("Value", sb.ToString());
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    // Coordinators are joined the same way as users, from the USERNAME column.
                    enumerator = authormanagedAssociations.Tables["COORDINATOR"].DefaultView.GetEnumerator();
                    sb = new System.Text.StringBuilder();
                    while (enumerator.MoveNext()) {
                        singleUsername = DataAccess.GetStringFieldValue((DataRowView) enumerator.Current, "USERNAME");
                        sb.Append(singleUsername + ",");
                    }
                    if (sb.Length != 0)
                        sb.Remove(sb.Length - 1, 1);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "MapToCoordinators");
                    attributeCollection.Add("Value", sb.ToString());
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);

                    // Swimlane sizes come from the XPDL stored with the process and are copied
                    // unchanged when found.
                    extAttributeNode = xmlExportDocument.SelectSingleNode(
                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants/xp:Participant[@Id=" + ToXPathLiteral(participantName) +
                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneWidth']", xmlImportNamespaceManager);
                    // A matching SwimLaneWidth node is imported with its children, because a node
                    // from another XmlDocument cannot be appended directly; otherwise a default
                    // width is written.
                    if (extAttributeNode != null) {
                        participantNode.AppendChild(xmlXpdlDocument.ImportNode(extAttributeNode, true));
                    } else {
                        attributeCollection.Clear();
                        attributeCollection.Add("Name", "SwimLaneWidth");
                        attributeCollection.Add("Value", "180");
                        AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    }
                    // SwimLaneHeight follows the same copy-or-default rule, with its own default
                    // value.
                    extAttributeNode = xmlExportDocument.SelectSingleNode(
                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants/xp:Participant[@Id=" + ToXPathLiteral(participantName) +
                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneHeight']", xmlImportNamespaceManager);
                    if (extAttributeNode != null) {
                        participantNode.AppendChild(xmlXpdlDocument.ImportNode(extAttributeNode, true));
                    } else {
                        attributeCollection.Clear();
                        attributeCollection.Add("Name", "SwimLaneHeight");
                        attributeCollection.Add("Value", "97");
                        AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    }
                    // Only the data source query goes through EncodeText; the comments permissions
                    // value is written as read.
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "DataSourceQuery");
                    attributeCollection.Add("Value", EncodeText(participantDataSourceQuery, isHtmlEncode));
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);
                    attributeCollection.Clear();
                    attributeCollection.Add("Name", "CommentsPermissions");
                    attributeCollection.Add("Value", participantCommentsPermissions);
                    AddXmlElement(xmlXpdlDocument, participantNode, "ExtendedAttribute", null, attributeCollection);

                    // Climbs from ExtendedAttributes to Participant and then to the process
                    // Participants element, which is the parent for the next row.
                    participantNode = participantNode.ParentNode;
                    participantNode = participantNode?.ParentNode;
                }
            } finally {
                // Disposes whatever dataset the variable holds when the block ends, whether or not
                // the loop completed.
                dataset.Dispose();
            }

            // The built document is turned into text by Helper.GetIndentedXmlString and returned.
            return Helper.GetIndentedXmlString(xmlXpdlDocument);
        }

        /// <summary>
        /// Converts a limit in the given unit to whole minutes by adding it to DateTime.MinValue
        /// and measuring the difference. Months and years therefore get calendar lengths. The units
        /// are d for days, h hours, m months, n minutes, s seconds and yyyy years, and a null unit
        /// counts as days. For example 3 with h gives 180, and 1 with m gives 44640 because the
        /// first month after MinValue has 31 days. An unrecognized unit leaves both dates equal and
        /// returns 0. A negative limit makes the Add call throw, since the date would fall before
        /// MinValue.
        /// </summary>
        private static int GetLimitInMinutes(int limit, string unit) {
            DateTime minDate = new DateTime(DateTime.MinValue.Ticks);
            DateTime maxDate = new DateTime(DateTime.MinValue.Ticks);
            unit = unit ?? "d";
            switch (unit) {
                case "d":
                    maxDate = maxDate.AddDays(limit);
                    break;
                case "h":
                    maxDate = maxDate.AddHours(limit);
                    break;
                case "m":
                    maxDate = maxDate.AddMonths(limit);
                    break;
                case "n":
                    maxDate = maxDate.AddMinutes(limit);
                    break;
                case "s":
                    maxDate = maxDate.AddSeconds(limit);
                    break;
                case "yyyy":
                    maxDate = maxDate.AddYears(limit);
                    break;
            }
            TimeSpan difference = new TimeSpan(maxDate.Ticks - minDate.Ticks);
            // The int cast truncates fractional minutes, so 90 with unit s gives 1.
            return (int) difference.TotalMinutes;
        }

        /// <summary>
        /// Imports or replaces a process from the XPDL text in processProperties and returns the
        /// result table from ImportProcessFromXpdl, which holds ID_PROCESS on success. Keys read
        /// without a Contains check, such as addNewParticipantsAsGlobal, folderId,
        /// AdministrationRestrictNamesToAnsi and PortalDefaultProcessDataColumnSize, must be
        /// present with the right type, because unboxing a missing value throws. The function name
        /// defaults to IMPORT; REPLACE_VERSION changes how the existing process is found and adds a
        /// status check.
        /// </summary>
        public Hashtable ImportProcessCore(Hashtable processProperties) {
            string functionName = Convert.ToString(processProperties["function"] ?? "IMPORT");
            bool addNewParticipantsAsGlobal = (bool) processProperties["addNewParticipantsAsGlobal"];
            bool addGlobalParticipantAssociations = (bool) processProperties["addGlobalParticipantAssociations"];
            int folderId = (int) processProperties["folderId"];
            string folderName = Convert.ToString(processProperties["folderName"]);
            string processStatus = Convert.ToString(processProperties["processStatus"]);
            // Optional keys: processId and processVersion default to -1, meaning not given;
            // useVersionNumber and isMerge default to false; newVersionIfExists and
            // addSelfToParticipant default to true; processName defaults to empty.
            int processId = processProperties.Contains("processId") ? (int) processProperties["processId"] : -1;
            int processVersion = processProperties.Contains("processVersion")
                ? (int) processProperties["processVersion"]
                : -1;
            bool useVersionNumber = processProperties.Contains("useVersionNumber") &&
                                    (bool) processProperties["useVersionNumber"];
            bool isMerge = processProperties.Contains("isMerge") && (bool) processProperties["isMerge"];
            bool newVersionIfExists = !processProperties.Contains("newVersionIfExists") ||
                                      (bool) processProperties["newVersionIfExists"];
            bool addSelfToParticipant = !processProperties.Contains("addSelfToParticipant") ||
                                        (bool) processProperties["addSelfToParticipant"];
            string processName = processProperties.Contains("processName")
                ? Convert.ToString(processProperties["processName"])
                : string.Empty;
            bool administrationRestrictNamesToAnsi = (bool) processProperties["AdministrationRestrictNamesToAnsi"];
            int portalDefaultProcessDataColumnSize = (int) processProperties["PortalDefaultProcessDataColumnSize"];
            string applicationDefaultProcessDataFileStorageMethod =
                Convert.ToString(processProperties["ApplicationDefaultProcessDataFileStorageMethod"]);
            string applicationWebFormsPath = Convert.ToString(processProperties["ApplicationWebFormsPath"]);
            Settings settings = (Settings) processProperties["Settings"];
            string[] filterFields;
            string statusFilter = string.Empty;
            DataRow processDataRow;
            DataSet dataset;
            Hashtable labelCollection = (Hashtable) processProperties["labelCollection"];
            // Settings handed to ImportProcessFromXpdl; only an accepted status, a NAME when
            // IMPORT is given an explicit name, and the Settings object are added to it.
            Hashtable importXpdlProcessSettings = new Hashtable();
            Hashtable processResults;
            KeyedList filterTableCollections = new KeyedList();
            WorkflowUserIdentity currentUserIdentity = (WorkflowUserIdentity) processProperties["currentUserIdentity"];
            XmlDocument xmlImportDocument = new XmlDocument();

            // A missing definition and one that fails to parse raise the same message, so callers
            // cannot tell the two cases apart from the exception.
            if (processProperties["processDefinition"] != null) {
                try {
                    xmlImportDocument.LoadXml(processProperties["processDefinition"].ToString());
                } catch {
                    throw new Exception("Process definition is required and cannot be empty or invalid.");
                }
            } else {
                throw new Exception("Process definition is required and cannot be empty or invalid.");
            }

            ProcessFoldersManager foldersManager = new ProcessFoldersManager(myDataAccess);
            ProcessDefinitionsManager definitionsManager = new ProcessDefinitionsManager(myDataAccess);

            // Only DEV, TEST and ACTIVE are passed on as ID_PROCESS_STATUS; any other value,
            // ARCHIVE included, is not passed on.
            if (!string.IsNullOrEmpty(processStatus)) {
                if (processStatus == "DEV" || processStatus == "TEST" || processStatus == "ACTIVE") {
                    importXpdlProcessSettings.Add("ID_PROCESS_STATUS", processStatus);
                }
            }

            // A folderId of -1 means none was given. A given id must exist; otherwise the folder
            // name, when present, is resolved through GetProcessFolderId.
            if (folderId != -1) {
                if (foldersManager.ProcessFolderExists(folderId) == false) {
                    throw new Exception("The folder does not exist.");
                }
            } else if (!string.IsNullOrEmpty(folderName)) {
                folderId = foldersManager.GetProcessFolderId(folderName);
            }

            // For IMPORT without an explicit name, the Id of the first WorkflowProcess in the
            // package becomes the name. A package with no WorkflowProcess leaves the name empty,
            // and one whose WorkflowProcess lacks an Id fails on Value and is reported as an
            // invalid definition.
            if (functionName == "IMPORT") {
                if (string.IsNullOrEmpty(processName)) {
                    XmlNamespaceManager xmlImportNamespaceManager = new XmlNamespaceManager(xmlImportDocument.NameTable);
                    xmlImportNamespaceManager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
                    try {
                        XmlAttributeCollection processAttributes = xmlImportDocument
                            .SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess",
                                xmlImportNamespaceManager)?.Attributes;
                        if (processAttributes != null) {
                            processName = processAttributes["Id"].Value;
                        }
                    } catch {
                        throw new Exception("The process definition is invalid.");
                    }
                } else {
                    // An explicit name is passed to the import as NAME.
                    importXpdlProcessSettings.Add("NAME", processName);
                }
            }

            // From here on, at least one of processName and processId identifies the process.
            if (string.IsNullOrEmpty(processName) && processId == -1) {
                throw new Exception("Process id or process name are missing.");
            }

            // Lookup by name, used only when no id was given. Rows are sorted by VERSION
            // descending and copied to a table, so row 0 is the highest version; for example
            // versions 1, 3 and 2 give version 3. For REPLACE_VERSION with a given version, the
            // extra filter narrows the rows to that version.
            if (!string.IsNullOrEmpty(processName) && processId == -1) {
                FilterCriteriaCollection filters = new FilterCriteriaCollection();

                filterFields = new[] { "ID_PROCESS", "ID_FOLDER", "ID_PROCESS_STATUS", "VERSION" };
                filters.Add(new FilterCriteria("NAME", processName));

                if (functionName == "REPLACE_VERSION" && processVersion != -1) {
                    filters.Add(new FilterCriteria("VERSION", processVersion));
                }

                filterTableCollections.Add("WFPROCESS", filters);
                dataset = definitionsManager.GetProcess(-1, filterFields, null, filterTableCollections);

                DataView processView = dataset.Tables["WFPROCESS"].DefaultView;
                processView.Sort = "VERSION DESC";
                DataTable processDataTable = processView.ToTable();

                if (processDataTable.Rows.Count > 0) {
                    // An existing name blocks IMPORT only when newVersionIfExists is false;
                    // otherwise the highest version's id is kept as processId for the import.
                    if (functionName == "IMPORT" && newVersionIfExists == false) {
                        throw new Exception("Process name is already used in the target environment.");
                    }

                    processDataRow = processDataTable.Rows[0];
                    processId = DataAccess.GetInt32FieldValue(processDataRow, "ID_PROCESS", -1);

                    if (functionName == "REPLACE_VERSION") {
                        processVersion = DataAccess.GetInt32FieldValue(processDataRow, "VERSION", -1);
                        statusFilter = DataAccess.GetStringFieldValue(processDataRow, "ID_PROCESS_STATUS", string.Empty);
                    }

                    // A folder given by the caller wins; otherwise the folder of the found process
                    // is used.
                    if (folderId == -1) {
                        folderId = DataAccess.GetInt32FieldValue(processDataRow, "ID_FOLDER", -1);
                    }
                } else if (functionName == "IMPORT") {
                    if (folderId == -1) {
                        throw new Exception("Cannot find the folder name or the folder id.");
                    }
                } else {
                    throw new Exception("Cannot find the process.");
                }
            } else if (processId != -1) {
                filterFields = new[] { "ID_FOLDER", "ID_PROCESS_STATUS", "NAME", "VERSION" };
                dataset = definitionsManager.GetProcess(filterFields, processId, "EN");

                if (dataset.Tables["WFPROCESS"].Rows.Count > 0) {
                    processDataRow = dataset.Tables["WFPROCESS"].Rows[0];

                    if (functionName == "REPLACE_VERSION") {
                        processVersion = DataAccess.GetInt32FieldValue(processDataRow, "VERSION", -1);
                        // The status default here is null rather than empty; either way it fails
                        // the ARCHIVE and ACTIVE test below.
                        statusFilter = DataAccess.GetStringFieldValue(processDataRow, "ID_PROCESS_STATUS", null);
                    }

                    processName = DataAccess.GetStringFieldValue(processDataRow, "NAME", null);

                    if (folderId == -1) {
                        folderId = DataAccess.GetInt32FieldValue(processDataRow, "ID_FOLDER", -1);
                    }
                } else {
                    throw new Exception("Cannot find the process.");
                }
            }

            // Only a version whose status is neither ARCHIVE nor ACTIVE can be replaced.
            if (functionName == "REPLACE_VERSION") {
                if (statusFilter == "ARCHIVE" || statusFilter == "ACTIVE") {
                    throw new Exception("Cannot replace a process that is either Active or Archived.");
                }
            }

            // Access is granted to administrators, or to process folder managers who manage the
            // target folder. For non-administrators, new participants are never created as global,
            // and global participant associations are dropped when the setting restricts managers
            // from changing global participants.
            if (((UserIdentity) currentUserIdentity).IsAdministrator || (currentUserIdentity.IsProcessFolderManager && currentUserIdentity.IsMemberOfProcessFolderManager(folderId))) {
                if (!((UserIdentity) currentUserIdentity).IsAdministrator) {
                    addNewParticipantsAsGlobal = false;
                    if (settings.AdministrationRestrictManagerToModifyGlobalParticipant) {
                        addGlobalParticipantAssociations = false;
                    }
                }

                // Every step from the import to the optional activation runs between
                // BeginTransaction and CommitTransaction; any exception, including those thrown on
                // purpose below, rolls back and is rethrown unchanged.
                definitionsManager.BeginTransaction();

                try {
                    importXpdlProcessSettings.Add("Settings", settings);
                    processResults = ImportProcessFromXpdl(folderId, processId, processVersion, isMerge, xmlImportDocument, addNewParticipantsAsGlobal, addGlobalParticipantAssociations, useVersionNumber, addSelfToParticipant, currentUserIdentity, settings, labelCollection, portalDefaultProcessDataColumnSize, administrationRestrictNamesToAnsi, applicationDefaultProcessDataFileStorageMethod, applicationWebFormsPath, importXpdlProcessSettings);

                    // An Error entry in the result becomes an exception, so the transaction is
                    // rolled back rather than committed.
                    if (!processResults.Contains("Error")) {
                        int newProcessId = (int) processResults["ID_PROCESS"];

                        // Validation runs only when ACTIVE was requested; an invalid definition
                        // throws, which rolls back the whole import.
                        if (processStatus == "ACTIVE") {
                            // The imported process is validated on this data access, so the
                            // rows written by the import, not yet committed, are read.
                            ProcessDefinitionValidator validator = new ProcessDefinitionValidator(settings, myDataAccess, newProcessId);

                            if (validator.IsDefinitionValid() == false) {
                                throw new Exception("Process could not be created with status " + processStatus + " because there were some errors in the process definition.");
                            }

                            // When ActiveProcessExists reports true for the new id,
                            // UpdatePrecedingActiveProcess and DuplicateProcessDelegations run
                            // with the process name; they sit inside the try, so a failure in them
                            // also leads to a rollback.
                            if (definitionsManager.ActiveProcessExists(newProcessId)) {
                                definitionsManager.UpdatePrecedingActiveProcess(newProcessId, processName);
                                definitionsManager.DuplicateProcessDelegations(newProcessId, processName);
                            }
                        }
                    } else {
                        throw new Exception(processResults["Error"].ToString());
                    }
                } catch {
                    definitionsManager.RollBackTransaction();
                    throw;
                }

                // The commit is reached only after every step above succeeded.
                definitionsManager.CommitTransaction();
            } else {
                throw new Exception("Security error: User does not have the required privileges.");
            }

            // processResults is assigned on every path that reaches this return, since each path
            // that skips the import throws.
            return processResults;
        }
    }
}
