/*
 * Builds an XPDL 1.0 document for one stored workflow process and returns it as an indented XML
 * string. ExportProcessToXpdl reads the process row, data fields, participants, applications,
 * activities, transitions and categories from the report manager and the class's GetProcessXpdl*
 * queries, and writes each section in turn into a fresh XmlDocument. A single cursor node is moved
 * down by each AddXmlElement call that opens a container and back up with ParentNode, so every
 * section must close exactly the levels it opened before the next section starts. Layout data the
 * database does not hold, such as positions, swimlane sizes and graph settings, is copied from the
 * previously saved XPDL when present, with fixed defaults otherwise. ToXPathLiteral quotes
 * activity and participant names for those lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Collections;
using System.Text;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;
using Selnotec.My.Collections;
using Selnotec.Workflow.Processes.Design;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Design {
    public partial class ProcessXpdlManager {
        #region public functions

        /// <summary>
        /// Export a process to XPDL format
        /// </summary>
        /// <param name="processId">Process Id</param>
        /// <param name="userLanguageCode">User language code</param>
        /// <param name="processDateUpdate">Date of last modification to the process object</param>
        /// <param name="engineXpdlSchemaUrl">engine XPDL schema URI</param>
        /// <returns>The XPDL (string format)</returns>
        public string ExportProcessToXpdl(int processId, string userLanguageCode, string processDateUpdate, string engineXpdlSchemaUrl,
                                          bool isHtmlEncode, bool isFileInclude, Settings settings) {
            // The reports manager shares this class's data access object and supplies the process
            // row, the data field list, the participants and the categories; every other table
            // comes from the class's own GetProcessXpdl* queries.
            ProcessReportsManager processReportsManager = new ProcessReportsManager(myDataAccess);
            // processDataSet is reassigned by each section of the export, and the try/finally
            // blocks dispose the set they loaded; dsChild holds the per-row detail set of the
            // current data field, participant, application or activity.
            DataSet processDataSet = new DataSet();
            DataSet dsChild = new DataSet();
            XmlDocument xmlDoc = new XmlDocument(); // Previous XML of the process
            XmlDocument xmlDocOut = new XmlDocument(); // New XML document representing the process to export
            // Shared flag reused by each optional container (application FormalParameters,
            // ActualParameters, parameter ExtendedAttributes, ActivityNotifications): it records
            // whether the container was opened, so the matching ParentNode step runs only in that
            // case and the cursor stays at the right level.
            bool empty;

            // One attribute buffer serves the whole export: each element's attributes are added
            // after a Clear and consumed by the next AddXmlElement call, so a Clear must precede
            // every new attribute set or attributes from the previous element leak into the next
            // one.
            KeyedList attributesList = new KeyedList();
            // Maps stored data type codes to XPDL basic types for FormalParameter, DataField and
            // application parameter BasicType elements, e.g. NUMERIC becomes FLOAT; the FILE code
            // is handled by separate DeclaredType branches at each use.
            KeyedList dataTypeMapping = new KeyedList();
            // Maps the participant GLOBAL_SCOPE flag to the Scope extended attribute: Y gives
            // GLOBAL and N gives PROCESS.
            KeyedList notificationMapping = new KeyedList();
            // Maps the stored process status code to the PublicationStatus attribute of
            // RedefinableHeader.
            KeyedList statusMapping = new KeyedList();

            WorkflowDataManager workflowDataManager = new WorkflowDataManager(settings, myDataAccess);

            // The declaration is created here but only inserted at the top of the output once the
            // output document is started below.
            XmlDeclaration xmlDeclaration = xmlDocOut.CreateXmlDeclaration("1.0", "UTF-8", null);
            // XPath 1.0 has no default namespace, so every step of every query into the saved XPDL
            // carries the xp prefix registered here; a step written without it matches nothing,
            // because the saved elements live in the XPDL 1.0 namespace.
            XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
            ns.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // DATA TYPE MAPPING
            dataTypeMapping.Add("TEXT", "STRING");
            dataTypeMapping.Add("NUMERIC", "FLOAT");
            dataTypeMapping.Add("DATETIME", "DATETIME");
            dataTypeMapping.Add("FILE", "REFERENCE");

            // NOTIFICATION MAPPING
            notificationMapping.Add("Y", "GLOBAL");
            notificationMapping.Add("N", "PROCESS");

            // STATUS MAPPING
            statusMapping.Add("DEV", "UNDER_REVISION");
            statusMapping.Add("TEST", "UNDER_TEST");
            statusMapping.Add("ACTIVE", "RELEASED");
            // ACTIVE and ARCHIVE both become RELEASED, so the exported PublicationStatus does not
            // tell those two stored states apart.
            statusMapping.Add("ARCHIVE", "RELEASED");

            // These locals keep the process row's values after its DataSet is disposed in the
            // finally block below, since the XML is built afterwards.
            string processName, processDescription, durationUnit, status, archiveActivityResult, implode, subflow, builtInForm;
            string processAccessLevel, intoXpdlWf, userNameUpdate, help, helpLink, helpMail, durationWorkhours, isnofityComplete;
            int version, limit;

            try {
                // Get informations about the process
                processDataSet = processReportsManager.GetProcess(new string[] { "NAME", "DESCRIPTION", "VERSION", "LIMIT", "ID_DURATION_UNIT", "ID_PROCESS_STATUS", "DATE_UPDATE", "ID_USER_UPDATE",
                                                                                    "ARCHIVE_ACTIVITY_RESULT", "RELDATA_STOREINDB", "SUBFLOW", "ACCESSLEVEL", "XPDL_WF", "USERNAME_UPDATE",
                                                                                    "HELP", "HELP_LINK", "HELP_MAIL", "DURATION_WORKHOUR", "NOTIFY_COMPLETE", "BUILTIN_FORM"},
                                                                                  processId, userLanguageCode);

                // Store informations about the process, so we can manage them
                DataRow processRow = processDataSet.Tables["WFPROCESS"].Rows[0];
                // The first row of the WFPROCESS table is read without a count check, so the
                // export expects the process to exist; each column is copied into a local so the
                // DataSet can be released before any XML is written.
                processName = DataAccess.GetStringFieldValue(processRow, "NAME");
                processDescription = DataAccess.GetStringFieldValue(processRow, "DESCRIPTION");
                // VERSION and LIMIT fall back to 0 when null; a zero limit later suppresses both
                // the DurationUnit attribute and the Limit element of the process header.
                version = DataAccess.GetInt32FieldValue(processRow, "VERSION", 0);
                limit = DataAccess.GetInt32FieldValue(processRow, "LIMIT", 0);
                durationUnit = DataAccess.GetStringFieldValue(processRow, "ID_DURATION_UNIT");
                status = DataAccess.GetStringFieldValue(processRow, "ID_PROCESS_STATUS");
                archiveActivityResult = DataAccess.GetStringFieldValue(processRow, "ARCHIVE_ACTIVITY_RESULT");
                // RELDATA_STOREINDB falls back to "N" and is exported unchanged as the
                // ProcessDataDatabaseFileStorage extended attribute near the end.
                implode = DataAccess.GetStringFieldValue(processRow, "RELDATA_STOREINDB", "N");
                // SUBFLOW decides three things below: the AccessLevel attribute, whether
                // FormalParameters are written, and the exported Subflow extended attribute; only
                // the exact value "Y" counts as a subflow.
                subflow = DataAccess.GetStringFieldValue(processRow, "SUBFLOW");
                builtInForm = DataAccess.GetStringFieldValue(processRow, "BUILTIN_FORM");
                processAccessLevel = DataAccess.GetStringFieldValue(processRow, "ACCESSLEVEL");
                // When this is null, xmlDoc is never loaded, so every later lookup into it finds
                // nothing and the fixed defaults (swimlane sizes, IconSize, SwimLaneMode) are
                // written instead.
                intoXpdlWf = DataAccess.GetStringFieldValue(processRow, "XPDL_WF"); // Previously saved XPDL of the process
                userNameUpdate = DataAccess.GetStringFieldValue(processRow, "USERNAME_UPDATE");
                // history help
                help = DataAccess.GetStringFieldValue(processRow, "HELP");
                helpLink = DataAccess.GetStringFieldValue(processRow, "HELP_LINK");
                helpMail = DataAccess.GetStringFieldValue(processRow, "HELP_MAIL");
                durationWorkhours = DataAccess.GetStringFieldValue(processRow, "DURATION_WORKHOUR");
                isnofityComplete = DataAccess.GetStringFieldValue(processRow, "NOTIFY_COMPLETE");
            }
            finally {
                // Dispose runs even when a column read throws; the locals already hold everything
                // the rest of the method needs from this set.
                processDataSet?.Dispose();
            }

            // CREATE XPDL XML TEMPLATE
            // Add package element
            attributesList.Add("xsi:schemaLocation", "http://www.wfmc.org/2002/XPDL1.0 http://wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd");
            // The XML Schema instance namespace is declared on the root so that the
            // xsi:schemaLocation attribute added just above has a bound prefix.
            attributesList.Add("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            attributesList.Add("Id", "DALVIVIO");
            // Add element (XML Declaration) to beginning of XML document
            xmlDocOut.InsertBefore(xmlDeclaration, xmlDocOut.DocumentElement);
            // Package is the root element, created in the XPDL 1.0 namespace; packageNode keeps a
            // handle to it because node is moved down as each section is built.
            XmlNode node = AddXmlElement(xmlDocOut, xmlDocOut, "Package", "http://www.wfmc.org/2002/XPDL1.0", null, attributesList);
            XmlNode packageNode = node;

            // Get version of current DalviVio
            Hashtable versionInformation = Helper.GetAppVerInfo();

            // Add package header element
            node = AddXmlElement(xmlDocOut, packageNode, "PackageHeader", null, null);
            // The header declares XPDL version 1.0, matching the namespace used for the root and
            // for all lookups into the saved XPDL.
            AddXmlElement(xmlDocOut, node, "XPDLVersion", "1.0", null);
            // Vendor is a fixed label followed by major.minor.build from the application version
            // table; the null-conditional ToString turns a missing key into empty text, so a
            // missing build number yields a value that ends in a dot.
            AddXmlElement(xmlDocOut, node, "Vendor",
                "DALVIVIO " + versionInformation["majorVersion"]?.ToString() + "." + versionInformation["minorVersion"]?.ToString() + "." +
                                 versionInformation["wfgBuild"]?.ToString(),
                null);
            // Created is the caller's processDateUpdate string, written as given; the process
            // header below reuses the same value.
            AddXmlElement(xmlDocOut, node, "Created", processDateUpdate, null);
            //
            attributesList.Clear();
            // GraphConformance is fixed at NON_BLOCKED for every exported package.
            attributesList.Add("GraphConformance", "NON_BLOCKED");
            AddXmlElement(xmlDocOut, packageNode, "ConformanceClass", null, attributesList);

            // <Script Type="text/vbscript"/>
            attributesList.Clear();
            // The package script type is fixed; conditions exported later carry their own Lang
            // attribute, with "VBS" as the default when none is stored.
            attributesList.Add("Type", "text/vbscript");
            AddXmlElement(xmlDocOut, packageNode, "Script", null, attributesList);

            // Type declarations
            node = AddXmlElement(xmlDocOut, packageNode, "TypeDeclarations", null, null);

            // Add type declaration
            attributesList.Clear();
            // Declares the File type that FILE data fields, subflow FormalParameters and
            // application parameters reference through DeclaredType Id="File"; renaming this Id
            // would leave those references pointing at nothing.
            attributesList.Add("Id", "File");
            attributesList.Add("Name", "File");
            node = AddXmlElement(xmlDocOut, node, "TypeDeclaration", null, attributesList);

            attributesList.Clear();
            // The external reference location is engineXpdlSchemaUrl, the same value that the File
            // and ActivityNotifications elements later bind as a namespace declaration.
            attributesList.Add("location", engineXpdlSchemaUrl);
            AddXmlElement(xmlDocOut, node, "ExternalReference", null, attributesList);
            // ---------------

            // Get informations about a process
            processDataSet = GetProcessXpdlInformation(processId, -1, -1);

            // Create 1 participant which is the process folder
            DataRow folderRow = processDataSet.Tables["WFFOLDER_PERM"].Rows[0];
            // The first WFFOLDER_PERM row is read without a count check; its folder name becomes
            // the single package-level participant and is also written as the process Responsible
            // in the redefinable header.
            string folderNameParticipant = DataAccess.GetStringFieldValue(folderRow, "NAME");
            string folderDesc = DataAccess.GetStringFieldValue(folderRow, "DESCRIPTION");


            // Add Participants element
            node = AddXmlElement(xmlDocOut, packageNode, "Participants", null, null);

            // Add participant element
            attributesList.Clear();
            attributesList.Add("Id", folderNameParticipant);
            // The folder participant is always declared with type ROLE and the folder description
            // as plain, unencoded text.
            node = AddXmlElement(xmlDocOut, node, "Participant", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Type", "ROLE");
            AddXmlElement(xmlDocOut, node, "ParticipantType", null, attributesList);
            AddXmlElement(xmlDocOut, node, "Description", folderDesc, null);
            // ---------------

            // Add workflow process element to packageNode
            node = AddXmlElement(xmlDocOut, packageNode, "WorkflowProcesses", null, null);

            attributesList.Clear();
            // Only a subflow process (SUBFLOW exactly "Y") exports its stored access level; every
            // other process is written with AccessLevel PUBLIC.
            attributesList.Add("AccessLevel", (subflow == "Y" ? processAccessLevel : "PUBLIC"));
            // The process name is the WorkflowProcess Id, so two processes with the same name
            // produce the same Id.
            attributesList.Add("Id", processName);
            node = AddXmlElement(xmlDocOut, node, "WorkflowProcess", null, attributesList);

            // Remove the File extended attributes of the data fields from the previous XPDL
            if (intoXpdlWf != null) {
                // With no resolver, LoadXml does not fetch external DTDs or entities that the
                // stored text might reference; malformed stored XPDL still throws XmlException and
                // ends the export.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(intoXpdlWf);
                XmlNodeList nodeLst =
                    xmlDoc.SelectNodes("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:DataFields/xp:DataField/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']", ns);
                // The matches are copied into a list before any removal so that taking nodes out
                // of the tree does not disturb enumeration of the query result.
                foreach (XmlNode childNode in nodeLst.Cast<XmlNode>().ToList()) {
                    XmlNode parentNodeChild = childNode.ParentNode;
                    parentNodeChild.RemoveChild(childNode);
                    // The parent ExtendedAttributes container is dropped only when it is left with
                    // no child nodes and no attributes, e.g. a data field whose only extended
                    // attribute was File loses the empty container too; only this in-memory copy
                    // changes, the stored text does not.
                    if (parentNodeChild.ChildNodes.Count == 0 && parentNodeChild.Attributes.Count == 0) {
                        parentNodeChild.ParentNode.RemoveChild(parentNodeChild);
                    }
                }
            }

            // The stored limit is converted with the process duration unit and replaces the raw
            // value from here on; a result of 0 means the process has no limit.
            limit = GetLimitInMinutes(limit, durationUnit);

            attributesList.Clear();
            // DurationUnit "m" and the Limit element are written together, only when the converted
            // limit is nonzero, so a reader always finds the value with its unit.
            if (limit != 0) {
                attributesList.Add("DurationUnit", "m");
            }

            // process header
            node = AddXmlElement(xmlDocOut, node, "ProcessHeader", null, attributesList);
            AddXmlElement(xmlDocOut, node, "Created", processDateUpdate, null);
            // EncodeText applies the caller's isHtmlEncode choice; the same choice is applied to
            // every Description, the file description and the participant data source query, while
            // other text values are written as stored.
            AddXmlElement(xmlDocOut, node, "Description", EncodeText(processDescription, isHtmlEncode), null);
            if (limit != 0) {
                AddXmlElement(xmlDocOut, node, "Limit", Convert.ToString(limit), null);
            }
            node = node.ParentNode; // Switch to WorkflowProcess level (close ProcessHeader)

            // redefinable header
            attributesList.Clear();
            // PublicationStatus comes from the status mapping above, e.g. DEV becomes
            // UNDER_REVISION and TEST becomes UNDER_TEST.
            attributesList.Add("PublicationStatus", statusMapping[status]);
            node = AddXmlElement(xmlDocOut, node, "RedefinableHeader", null, attributesList);
            AddXmlElement(xmlDocOut, node, "Author", userNameUpdate, null);
            // Version is the stored process version, 0 when the column was null.
            AddXmlElement(xmlDocOut, node, "Version", Convert.ToString(version), null);
            // Only the FR and EN language codes get a Codepage value; any other code passes null
            // text to AddXmlElement.
            AddXmlElement(xmlDocOut, node, "Codepage", (userLanguageCode == "FR" ? "1252" : (userLanguageCode == "EN" ? "437" : null)), null);
            node = AddXmlElement(xmlDocOut, node, "Responsibles", null, null);
            // The Responsible is the folder participant declared in the package Participants,
            // which ties the process to that folder role.
            AddXmlElement(xmlDocOut, node, "Responsible", folderNameParticipant, null);
            node = node.ParentNode; //Switch to RedefinableHeader level (close Responsibles)

            // A subflow process exposes its data fields as FormalParameters; the first step leaves
            // RedefinableHeader so that FormalParameters becomes a direct child of
            // WorkflowProcess.
            if (subflow == "Y") {
                node = node.ParentNode;
                // Formal parameters element
                node = AddXmlElement(xmlDocOut, node, "FormalParameters", null, null);

                // get the parameters of the process
                processDataSet = GetProcessXpdlInformation(processId, -1, -1);

                foreach (DataRowView dataRow in processDataSet.Tables["WFPROCESS_RELDATA"].DefaultView) {
                    string name = DataAccess.GetStringFieldValue(dataRow, "NAME");
                    // Index is taken from DISP_ORDER, with -1 written when the display order is
                    // null; Mode is the stored DIRECTION value unchanged.
                    int order = DataAccess.GetInt32FieldValue(dataRow, "DISP_ORDER", -1);
                    string direction = DataAccess.GetStringFieldValue(dataRow, "DIRECTION");
                    string dataType = DataAccess.GetStringFieldValue(dataRow, "ID_DATATYPE");

                    // Add formal parameter
                    attributesList.Clear();
                    attributesList.Add("Id", name);
                    attributesList.Add("Index", order);
                    attributesList.Add("Mode", direction);
                    node = AddXmlElement(xmlDocOut, node, "FormalParameter", null, attributesList);

                    // Add DATATYPE element
                    if (DataAccess.GetStringFieldValue(dataRow, "ID_DATATYPE") != "FILE") {
                        attributesList.Clear();
                        attributesList.Add("Type", dataTypeMapping[dataType]);

                        node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                        AddXmlElement(xmlDocOut, node, "BasicType", null, attributesList);
                        node = node.ParentNode; //Switch to FormalParameter level (close DataType)
                    }
                    else {
                        attributesList.Clear();
                        attributesList.Add("Id", "File");
                        node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                        AddXmlElement(xmlDocOut, node, "DeclaredType", null, attributesList);
                        node = node.ParentNode; //Switch to FormalParameter level (close DataType)
                    }

                    // After each parameter the cursor returns to FormalParameters so that the next
                    // parameter becomes a sibling rather than a child.
                    node = node.ParentNode; //Switch to FormalParameters level (close FormalParameter)
                }
            }
            // The finally block disposes the data field set even when writing a field throws.
            try {
                // get information on process
                processDataSet = processReportsManager.GetProcessData(new string[] { "WFPROCESS_RELDATA.ID_RELDATA", "WFRELDATA.NAME", "WFRELDATA.DESCRIPTION",
                                                                                    "WFRELDATA.ID_DATATYPE", "WFRELDATA.FORMAT_STRING",
                                                                                    "WFRELDATA.FORMAT_CULTURE", "WFRELDATA.FORMAT_PRECISION",
                                                                                    "WFRELDATA.FORMAT_TIMEZONE", "WFPROCESS_RELDATA.DIRECTION",
                                                                                    "WFPROCESS_RELDATA.ID_DATASET_DEFAULT", "WFPROCESS_RELDATA.RESTRICT_ALL",
                                                                                    "WFPROCESS_RELDATA.DISP_ORDER", "WFPROCESS_RELDATA.VISIBLE",
                                                                                    "WFPROCESS_RELDATA.DISP_SEARCH", "WFPROCESS_RELDATA.DISP_LIST", "WFPROCESS_RELDATA.DISP_HOME",
                                                                                    "WFPROCESS_RELDATA.DISP_SIZE", "WFPROCESS_RELDATA.READ_ONLY"}, processId, userLanguageCode);

                // Traced: for a subflow the cursor is at FormalParameters here, otherwise still at
                // RedefinableHeader; in both cases one step up reaches WorkflowProcess, so
                // DataFields always lands directly under the process.
                node = node.ParentNode;
                // Add DataFields element
                node = AddXmlElement(xmlDocOut, node, "DataFields", null, null);

                // Add data fields
                foreach (DataRowView dataRow in processDataSet.Tables["WFRELDATA"].DefaultView) {
                    // Each WFRELDATA row is one data field; the -1 defaults on the numeric columns
                    // mark a null value, so the matching optional extended attributes below are
                    // skipped.
                    string name = DataAccess.GetStringFieldValue(dataRow, "NAME");
                    string description = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION");
                    string dataType = DataAccess.GetStringFieldValue(dataRow, "ID_DATATYPE");
                    string formatString = DataAccess.GetStringFieldValue(dataRow, "FORMAT_STRING");
                    string formatCulture = DataAccess.GetStringFieldValue(dataRow, "FORMAT_CULTURE");
                    int formatPrecision = DataAccess.GetInt32FieldValue(dataRow, "FORMAT_PRECISION", -1);
                    int formatTimeZone = DataAccess.GetInt32FieldValue(dataRow, "FORMAT_TIMEZONE", -1);
                    int dataSetDefault = DataAccess.GetInt32FieldValue(dataRow, "ID_DATASET_DEFAULT", -1);
                    int idReldata = DataAccess.GetInt32FieldValue(dataRow, "ID_RELDATA", -1);
                    string visible = DataAccess.GetStringFieldValue(dataRow, "VISIBLE");
                    string dispSearch = DataAccess.GetStringFieldValue(dataRow, "DISP_SEARCH");
                    string dispList = DataAccess.GetStringFieldValue(dataRow, "DISP_LIST");
                    string dispHome = DataAccess.GetStringFieldValue(dataRow, "DISP_HOME");
                    int dispSize = DataAccess.GetInt32FieldValue(dataRow, "DISP_SIZE", -1);

                    // Only the exact value "Y" restricts the field for everyone; null or any other
                    // value leaves it false, which exports the per-name restriction list instead.
                    Boolean restrictAll = DataAccess.GetStringFieldValue(dataRow, "RESTRICT_ALL") == "Y";
                    string readOnly = DataAccess.GetStringFieldValue(dataRow, "READ_ONLY");

                    // Add DataField element
                    attributesList.Clear();
                    attributesList.Add("Id", name);
                    // Data fields are always exported with IsArray FALSE.
                    attributesList.Add("IsArray", "FALSE");
                    node = AddXmlElement(xmlDocOut, node, "DataField", null, attributesList);

                    // Add DATATYPE element
                    if (dataType != "FILE") {
                        attributesList.Clear();
                        attributesList.Add("Type", dataTypeMapping[dataType]);

                        node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                        AddXmlElement(xmlDocOut, node, "BasicType", null, attributesList);
                        node = node.ParentNode; //Switch to DataField level (close DataType)
                    }
                    else {
                        attributesList.Clear();
                        attributesList.Add("Id", "File");
                        node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                        AddXmlElement(xmlDocOut, node, "DeclaredType", null, attributesList);
                        node = node.ParentNode; //Switch to DataField level (close DataType)
                    }

                    // Add InitialValue and/or File element
                    dsChild = GetProcessXpdlInformation(processId, dataSetDefault, idReldata);

                    // InitialValue is written only when a default value row exists, and only the
                    // first row is used.
                    if (dsChild.Tables["WFDATASET_VALUE"].DefaultView.Count != 0) {
                        DataRow drData = dsChild.Tables["WFDATASET_VALUE"].Rows[0];

                        string valueText = DataAccess.GetStringFieldValue(drData, "VALUE_TEXT");
                        // A null numeric value is read as 0 and a null date as DateTime.MinValue,
                        // and those defaults are what get written for a row that exists.
                        double valueNumeric = DataAccess.GetDoubleFieldValue(drData, "VALUE_NUMERIC", 0);
                        DateTime valueDateTime = DataAccess.GetDateTimeFieldValue(drData, "VALUE_DATETIME", DateTime.MinValue);

                        switch (dataType) {
                            case "TEXT":
                                // Text defaults go through the CDATA variant, while numeric, date
                                // and file defaults are written as plain element text.
                                AddXmlCDataElement(xmlDocOut, node, "InitialValue", valueText, null);
                                break;
                            case "NUMERIC":
                                // The invariant culture keeps the decimal point independent of the
                                // server culture, e.g. 1234.5 is written as "1234.5"; name is
                                // reused as scratch text here because the field Id has already
                                // been written.
                                name = Convert.ToString(valueNumeric, CultureInfo.InvariantCulture);
                                AddXmlElement(xmlDocOut, node, "InitialValue", name, null);
                                break;
                            case "DATETIME":

                                // The "g" pattern under en-US gives the US short date followed by
                                // the short time with AM/PM, whatever the server culture is; a
                                // missing date prints DateTime.MinValue in that format.
                                name = valueDateTime.ToString("g", new CultureInfo("en-US"));
                                AddXmlElement(xmlDocOut, node, "InitialValue", name, null);
                                break;
                            case "FILE":
                                // For FILE fields name now holds VALUE_FILE_NAME, or empty text
                                // when null, and that same value becomes the FileName attribute of
                                // the File element below.
                                name = DataAccess.GetStringFieldValue(drData, "VALUE_FILE_NAME", string.Empty);
                                AddXmlElement(xmlDocOut, node, "InitialValue", name, null);
                                break;
                            // Any other type code writes no InitialValue.
                            default:
                                break;
                        }
                    }
                    // Add description element
                    AddXmlElement(xmlDocOut, node, "Description", EncodeText(description, isHtmlEncode), null);

                    // Add AccessRights element in Datafield/ExtendedAttributes
                    node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);
                    if (!restrictAll) {
                        // Without a global restriction, each restriction row adds one AccessRight
                        // "R" entry whose element text is that row's NAME, e.g. two rows give two
                        // entries and no rows give none.
                        foreach (DataRowView dataRow2 in dsChild.Tables["WFPROCESS_RELDATA_RESTRICT"].DefaultView) {
                            string dataname = DataAccess.GetStringFieldValue(dataRow2, "NAME");

                            attributesList.Clear();
                            attributesList.Add("Name", "AccessRight");
                            attributesList.Add("Value", "R");
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", dataname, attributesList);
                        }
                    }
                    else {
                        // A global restriction is written as a single AccessRight "NONE" entry
                        // with "*" as its text, and the per-name rows are not read.
                        attributesList.Clear();
                        attributesList.Add("Name", "AccessRight");
                        attributesList.Add("Value", "NONE");
                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", "*", attributesList);
                    }


                    // Add format options
                    attributesList.Clear();
                    attributesList.Add("Name", "FormatString");
                    attributesList.Add("Value", formatString);
                    // FormatString and FormatCulture are written for every field even when their
                    // values are null; precision and time zone below appear only when stored.
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    attributesList.Clear();
                    attributesList.Add("Name", "FormatCulture");
                    attributesList.Add("Value", formatCulture);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    // A null FORMAT_PRECISION reads as -1, which suppresses the entry, so a stored
                    // -1 is indistinguishable from null.
                    if (formatPrecision != -1) {
                        attributesList.Clear();
                        attributesList.Add("Name", "FormatPrecision");
                        attributesList.Add("Value", formatPrecision);
                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                    }

                    if (formatTimeZone != -1) {
                        attributesList.Clear();
                        attributesList.Add("Name", "FormatTimeZone");
                        attributesList.Add("Value", formatTimeZone);
                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                    }

                    // Visible
                    attributesList.Clear();
                    attributesList.Add("Name", "Visible");
                    attributesList.Add("Value", visible);
                    // Visible, DispSearch, DispList and DispHome are written for every field with
                    // their stored text unchanged.
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    attributesList.Clear();
                    attributesList.Add("Name", "DispSearch");
                    attributesList.Add("Value", dispSearch);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    attributesList.Clear();
                    attributesList.Add("Name", "DispList");
                    attributesList.Add("Value", dispList);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    attributesList.Clear();
                    attributesList.Add("Name", "DispHome");
                    attributesList.Add("Value", dispHome);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    // DispSize follows the same -1 rule as the format precision and time zone.
                    if (dispSize != -1) {
                        attributesList.Clear();
                        attributesList.Add("Name", "DispSize");
                        attributesList.Add("Value", dispSize);
                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                    }

                    // Read-only
                    attributesList.Clear();
                    // ReadOnly is written for every field with the stored READ_ONLY text.
                    attributesList.Add("Name", "ReadOnly");
                    attributesList.Add("Value", readOnly);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    // File : Extra parameters
                    if (dsChild.Tables["WFDATASET_VALUE"].DefaultView.Count != 0 && dataType == "FILE") {
                        // This block runs only for FILE fields that have a default value row; it
                        // reads the same first row again for the file's metadata.
                        DataRow drData = dsChild.Tables["WFDATASET_VALUE"].Rows[0];
                        int idDataset = DataAccess.GetInt32FieldValue(drData, "ID_DATASET", -1);
                        string valueFileDescription = DataAccess.GetStringFieldValue(drData, "VALUE_FILE_DESCRIPTION");
                        // A null file size is written as 0.
                        double valueFileSize = DataAccess.GetDoubleFieldValue(drData, "VALUE_FILE_SIZE", 0);
                        String valueFileContentType = DataAccess.GetStringFieldValue(drData, "VALUE_FILE_CONTENTTYPE");
                        String valueFileOriginalPath = DataAccess.GetStringFieldValue(drData, "VALUE_FILE_ORIGINALPATH");

                        attributesList.Clear();
                        attributesList.Add("Name", "File");
                        // The File metadata sits inside an ExtendedAttribute named File, the same
                        // kind of entry stripped from the saved copy earlier; the cursor moves
                        // into it and returns at the close below.
                        node = AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        // The namespace declaration binds engineXpdlSchemaUrl, the location also
                        // used by the File type declaration in the package header.
                        attributesList.Add("xmlns:DalviVio", engineXpdlSchemaUrl);
                        // FileName is the file name read into name for the initial value above,
                        // empty when the stored name was null.
                        attributesList.Add("FileName", name);
                        attributesList.Add("Description", EncodeText(valueFileDescription, isHtmlEncode));
                        attributesList.Add("Size", valueFileSize);
                        attributesList.Add("ContentType", valueFileContentType);
                        attributesList.Add("Location", valueFileOriginalPath);
                        // With isFileInclude false the File element carries only metadata; with it
                        // true the content is looked up from disk or from the database.
                        if (isFileInclude) {
                            // STOREINDB defaults to "N", meaning the content is read from the path
                            // given by GetWorkflowDataFilePath; the path overload is used only
                            // when that file exists, otherwise the element carries metadata only.
                            if (DataAccess.GetStringFieldValue(drData, "STOREINDB", "N") == "N") {
                                string file = workflowDataManager.GetWorkflowDataFilePath(idDataset, true);
                                if (System.IO.File.Exists(file)) {
                                    AddXmlElement(xmlDocOut, node, "File", null, attributesList, file);
                                }
                                else {
                                    AddXmlElement(xmlDocOut, node, "File", null, attributesList);
                                }
                            }
                            else {
                                // For database storage the content column is cast to a byte array
                                // only when it is not DBNull; a null column gives a metadata-only
                                // element.
                                if (drData["VALUE_FILE_CONTENT"] != System.DBNull.Value) {
                                    AddXmlElement(xmlDocOut, node, "File", null, attributesList, (byte[])drData["VALUE_FILE_CONTENT"]);
                                }
                                else {
                                    AddXmlElement(xmlDocOut, node, "File", null, attributesList);
                                }
                            }
                        }
                        else {
                            AddXmlElement(xmlDocOut, node, "File", null, attributesList);
                        }
                        // Closes the File wrapper entry so the cursor is back at the field's
                        // ExtendedAttributes.
                        node = node.ParentNode; //Switch to ExtendedAttributes level (close File's ExtendedAttribute)
                    }
                    // Two steps close ExtendedAttributes and then the DataField, leaving the
                    // cursor at DataFields for the next field.
                    node = node.ParentNode; //Switch to DataField level (close ExtendedAttributes)
                    node = node.ParentNode; //Switch to DataFields level (close DataField)
                }
            }
            finally {
                // Disposes the data field set; each dsChild loaded in the loop is replaced by the
                // next without a Dispose here.
                processDataSet?.Dispose();
            }
            // Back at WorkflowProcess so that Participants becomes a sibling of DataFields.
            node = node.ParentNode; //Switch to Process level (Close DataFields)

            // Add participants element
            node = AddXmlElement(xmlDocOut, node, "Participants", null, null);
            // Add specific participant element
            processDataSet = processReportsManager.GetProcessParticipants(new string[]{"WFPROCESS_PARTICIPANT.ID_PARTICIPANT",
                                                                                   "WFPARTICIPANT.NAME", "WFPARTICIPANT.DESCRIPTION",
                                                                                   "WFPARTICIPANT.GLOBAL_SCOPE", "WFPARTICIPANT.ID_PARTICIPANT_TYPE",
                                                                                   "WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE", "WFPROCESS_PARTICIPANT.VIEW_GRAPHICS",
                                                                                   "WFPROCESS_PARTICIPANT.ACCESS_ALL_REQUESTS", "WFPROCESS_PARTICIPANT.SUPERVISOR_ACCESSRIGHTS",
                                                                                   "WFPROCESS_PARTICIPANT.DATASOURCE_QUERY", "WFPROCESS_PARTICIPANT.DISP_ORDER","WFPROCESS_PARTICIPANT.COMMENTS_PERMISSIONS"}, processId, userLanguageCode);

            // Sorting the default view by DISP_ORDER writes participants in display order; only
            // the view is sorted, not the table rows.
            processDataSet.Tables["WFPROCESS_PARTICIPANT"].DefaultView.Sort = "DISP_ORDER";
            foreach (DataRowView dataRow in processDataSet.Tables["WFPROCESS_PARTICIPANT"].DefaultView) {
                string participantName = DataAccess.GetStringFieldValue(dataRow, "NAME");
                string participantDescription = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION");
                string participantType = DataAccess.GetStringFieldValue(dataRow, "ID_PARTICIPANT_TYPE");
                string participantRole = DataAccess.GetStringFieldValue(dataRow, "ID_PARTICIPANT_ROLE");
                string graphics = DataAccess.GetStringFieldValue(dataRow, "VIEW_GRAPHICS");
                // ACCESS_ALL_REQUESTS falls back to "N", and the data source query and comments
                // permissions fall back to empty text rather than null.
                string accessAll = DataAccess.GetStringFieldValue(dataRow, "ACCESS_ALL_REQUESTS", "N");
                // SUPERVISOR_ACCESSRIGHTS is a bit set decoded below; the -1 fallback for null has
                // every bit set.
                int supervisorAccessRight = DataAccess.GetInt32FieldValue(dataRow, "SUPERVISOR_ACCESSRIGHTS", -1);
                string dataSourceQuery = DataAccess.GetStringFieldValue(dataRow, "DATASOURCE_QUERY", string.Empty);
                string commentsPerm = DataAccess.GetStringFieldValue(dataRow, "COMMENTS_PERMISSIONS", string.Empty);
                string globalScope = DataAccess.GetStringFieldValue(dataRow, "GLOBAL_SCOPE");
                int idParticipant = DataAccess.GetInt32FieldValue(dataRow, "ID_PARTICIPANT", -1);

                attributesList.Clear();
                attributesList.Add("Id", participantName);
                // The participant Id is its NAME; that same name is what the swimlane lookups
                // below and the Performer of activities refer to.
                node = AddXmlElement(xmlDocOut, node, "Participant", null, attributesList);

                attributesList.Clear();
                // ID_PARTICIPANT_TYPE is written twice: as the ParticipantType attribute here and
                // as the Type extended attribute below.
                attributesList.Add("Type", participantType);
                AddXmlElement(xmlDocOut, node, "ParticipantType", null, attributesList);

                AddXmlElement(xmlDocOut, node, "Description", EncodeText(participantDescription, isHtmlEncode), null);

                node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);

                attributesList.Clear();
                attributesList.Add("Name", "Role");
                attributesList.Add("Value", participantRole);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "Type");
                attributesList.Add("Value", participantType);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "ViewGraphics");
                attributesList.Add("Value", graphics);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "AccessAllRequests");
                attributesList.Add("Value", accessAll);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "ReassignAction");
                // Bit 1 is ReassignAction, bit 2 CancelRequest, bit 4 ViewStatistics, e.g. a value
                // of 5 gives Y, N, Y; a null value becomes -1, so all three come out Y.
                attributesList.Add("Value", ((supervisorAccessRight & 1) == 1 ? "Y" : "N"));
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "CancelRequest");
                attributesList.Add("Value", ((supervisorAccessRight & 2) == 2 ? "Y" : "N"));
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "ViewStatistics");
                attributesList.Add("Value", ((supervisorAccessRight & 4) == 4 ? "Y" : "N"));
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "Scope");
                // Scope maps GLOBAL_SCOPE through the notification mapping, Y to GLOBAL and N to
                // PROCESS.
                attributesList.Add("Value", notificationMapping[globalScope]);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // The participant detail set supplies four lists, USERS, GROUPS, DIRECTORY and
                // COORDINATOR, each flattened below into one comma-separated Value.
                dsChild = GetProcessXpdlParticipantsDetails(idParticipant);

                // Users mapped to the participant (comma separated)
                StringBuilder mapValues = new StringBuilder();
                // Every user name is appended with a trailing comma and the last comma is then cut
                // off, e.g. rows u1 and u2 give "u1,u2"; with no rows the Value is empty text.
                foreach (DataRowView dataRowUsers in dsChild.Tables["USERS"].DefaultView) {
                    string userName = DataAccess.GetStringFieldValue(dataRowUsers, "USERNAME");
                    mapValues.Append(userName + ",");
                }
                if (mapValues.Length != 0) {
                    mapValues.Remove(mapValues.Length - 1, 1);
                }

                attributesList.Clear();
                attributesList.Add("Name", "MapToUsers");
                attributesList.Add("Value", mapValues.ToString());
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // Groups mapped to the participant (comma separated)
                mapValues = new StringBuilder();
                foreach (DataRowView dataRow1 in dsChild.Tables["GROUPS"].DefaultView) {
                    string directoryName = DataAccess.GetStringFieldValue(dataRow1, "DIRNAME");
                    string groupName = DataAccess.GetStringFieldValue(dataRow1, "GROUPNAME");
                    // Groups are written as directory name, backslash, group name, e.g. directory
                    // D and group G give "D\G", joined by commas.
                    mapValues.Append(directoryName + "\\" + groupName + ",");
                }
                if (mapValues.Length != 0) {
                    mapValues.Remove(mapValues.Length - 1, 1);
                }

                attributesList.Clear();
                attributesList.Add("Name", "MapToGroups");
                attributesList.Add("Value", mapValues.ToString());
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // Directories mapped to the participant (comma separated)
                mapValues = new StringBuilder();
                foreach (DataRowView dataRow1 in dsChild.Tables["DIRECTORY"].DefaultView) {
                    string directoryName = DataAccess.GetStringFieldValue(dataRow1, "DIRNAME");
                    // Directories are joined by commas the same way, with the trailing comma
                    // removed.
                    mapValues.Append(directoryName + ",");
                }
                if (mapValues.Length != 0) {
                    mapValues.Remove(mapValues.Length - 1, 1);
                }

                attributesList.Clear();
                attributesList.Add("Name", "MapToDirectories");
                attributesList.Add("Value", mapValues.ToString());
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // Coordinators mapped to the participant (comma separated)
                mapValues = new StringBuilder();
                foreach (DataRowView dataRowUsers in dsChild.Tables["COORDINATOR"].DefaultView) {
                    string userName = DataAccess.GetStringFieldValue(dataRowUsers, "USERNAME");
                    // Coordinators are joined by commas the same way as the mapped users.
                    mapValues.Append(userName + ",");
                }
                if (mapValues.Length != 0) {
                    mapValues.Remove(mapValues.Length - 1, 1);
                }

                attributesList.Clear();
                attributesList.Add("Name", "MapToCoordinators");
                attributesList.Add("Value", mapValues.ToString());
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // retrieving of the SwimLaneWidth, SwimLaneHeight of the current participant
                XmlNode nodeLocal =
                    xmlDoc.SelectSingleNode(
                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants/xp:Participant[@Id=" + ToXPathLiteral(participantName) +
                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneWidth']", ns);
                // SwimLaneWidth is looked up in the saved XPDL under the Participant with the same
                // Id; ImportNode copies it deeply into the output document, since nodes cannot be
                // appended across documents directly; without a saved value the default "180" is
                // written.
                if (nodeLocal != null) {
                    node.AppendChild(xmlDocOut.ImportNode(nodeLocal, true));
                }
                else {
                    attributesList.Clear();
                    attributesList.Add("Name", "SwimLaneWidth");
                    attributesList.Add("Value", "180");
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                }

                nodeLocal = xmlDoc.SelectSingleNode(
                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Participants/xp:Participant[@Id=" + ToXPathLiteral(participantName) +
                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneHeight']", ns);
                // SwimLaneHeight follows the same lookup, with "97" written when the saved XPDL
                // has no value.
                if (nodeLocal != null) {
                    node.AppendChild(xmlDocOut.ImportNode(nodeLocal, true));
                }
                else {
                    attributesList.Clear();
                    attributesList.Add("Name", "SwimLaneHeight");
                    attributesList.Add("Value", "97");
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                }

                attributesList.Clear();
                attributesList.Add("Name", "DataSourceQuery");
                // The data source query is the only participant extended attribute passed through
                // EncodeText.
                attributesList.Add("Value", EncodeText(dataSourceQuery, isHtmlEncode));
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                attributesList.Clear();
                attributesList.Add("Name", "CommentsPermissions");
                attributesList.Add("Value", commentsPerm);
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                // Two steps close ExtendedAttributes and then Participant, leaving the cursor at
                // Participants for the next row.
                node = node.ParentNode; //Switch to Participant level (close ExtendedAttributes)
                node = node.ParentNode; //Switch to Participants level (close Participant)
            }
            // Back at WorkflowProcess so that Applications becomes a sibling of Participants.
            node = node.ParentNode; //Switch to WorkflowProcess level (close Participants)

            // Applications element
            node = AddXmlElement(xmlDocOut, node, "Applications", null, null);

            // add specific application element
            try {
                // Each WFAPPLICATION row is an application bound to one activity, so the same
                // application used by two activities is written twice with different Ids.
                processDataSet = GetProcessXpdlInformation(processId, -1, -1);
                foreach (DataRowView applicationRow in processDataSet.Tables["WFAPPLICATION"].DefaultView) {
                    int idActivity = DataAccess.GetInt32FieldValue(applicationRow, "ID_ACTIVITY", -1);
                    String activityName = DataAccess.GetStringFieldValue(applicationRow, "ACTIVITY_NAME");
                    String applicationName = DataAccess.GetStringFieldValue(applicationRow, "APPLICATION_NAME");
                    String applicationDescription = DataAccess.GetStringFieldValue(applicationRow, "DESCRIPTION");
                    String applicationType = DataAccess.GetStringFieldValue(applicationRow, "ID_APP_TYPE");

                    attributesList.Clear();
                    // The Id joins application and activity names with an underscore, e.g.
                    // application A on activity B gives "A_B"; the activity's Tool element builds
                    // the same Id, which links the two.
                    attributesList.Add("Id", applicationName + "_" + activityName);
                    node = AddXmlElement(xmlDocOut, node, "Application", null, attributesList);

                    AddXmlElement(xmlDocOut, node, "Description", EncodeText(applicationDescription, isHtmlEncode), null);

                    // Add FormalParameters
                    dsChild = GetProcessXpdlApplicationParameters(processId, idActivity);

                    // The flag records whether FormalParameters was opened, so the close below
                    // runs only then and the cursor stays correct when there are no parameters.
                    empty = dsChild.Tables["APPLICATIONPARAMETER"].DefaultView.Count == 0;

                    if (!empty) {
                        node = AddXmlElement(xmlDocOut, node, "FormalParameters", null, null);
                    }

                    // Index is a 1-based counter in row order, e.g. three parameters get 1, 2 and
                    // 3, unlike data field parameters, which take DISP_ORDER.
                    int iterator = 0;
                    foreach (DataRowView applicationParametersRow in dsChild.Tables["APPLICATIONPARAMETER"].DefaultView) {
                        string paramName = DataAccess.GetStringFieldValue(applicationParametersRow, "PARAM");
                        string direction = DataAccess.GetStringFieldValue(applicationParametersRow, "DIRECTION");
                        string paramDatatype = DataAccess.GetStringFieldValue(applicationParametersRow, "PARAM_DATATYPE");

                        iterator++;
                        attributesList.Clear();
                        attributesList.Add("Id", paramName);
                        attributesList.Add("Index", iterator);
                        attributesList.Add("Mode", direction);
                        node = AddXmlElement(xmlDocOut, node, "FormalParameter", null, attributesList);

                        if (paramDatatype == "FILE") {
                            attributesList.Clear();
                            attributesList.Add("Id", "File");
                            node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                            AddXmlElement(xmlDocOut, node, "DeclaredType", null, attributesList);
                            node = node.ParentNode; //Switch to FormalParameter level (close DataType)
                        }
                        else {
                            attributesList.Clear();
                            // A null parameter type is treated as TEXT, so it is written as
                            // STRING.
                            attributesList.Add("Type", (paramDatatype != null ? dataTypeMapping[paramDatatype] : dataTypeMapping["TEXT"]));
                            node = AddXmlElement(xmlDocOut, node, "DataType", null, null);
                            AddXmlElement(xmlDocOut, node, "BasicType", null, attributesList);
                            node = node.ParentNode; //Switch to FormalParameter level (close DataType)
                        }
                        node = node.ParentNode; //Switch to FormalParameters level (close FormalParameter)
                    }

                    // Close FormalParameters element if it is open
                    if (!empty) {
                        // Closes FormalParameters only if it was opened above.
                        node = node.ParentNode;
                    }

                    // Add extended attributes of application
                    node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);

                    // Every application gets a Type entry with its application type code and a
                    // Class entry with its application name.
                    attributesList.Clear();
                    attributesList.Add("Name", "Type");
                    attributesList.Add("Value", applicationType);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    attributesList.Clear();
                    attributesList.Add("Name", "Class");
                    attributesList.Add("Value", applicationName);
                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                    // Two steps close ExtendedAttributes and then Application, returning to
                    // Applications for the next row.
                    node = node.ParentNode;
                    node = node.ParentNode;
                }
            } finally {
                processDataSet?.Dispose();
            }
            // Back at WorkflowProcess so that Activities becomes a sibling of Applications.
            node = node.ParentNode; //Switch to WorkflowProcess level (close Applications)

            // Activities element
            node = AddXmlElement(xmlDocOut, node, "Activities", null, null);

            // Add specific Activities element
            try {
                // Each WFACTIVITY row becomes one Activity element; a synthetic end activity is
                // appended after the loop.
                processDataSet = GetProcessXpdlInformation(processId, -1, -1);
                foreach (DataRowView activityRow in processDataSet.Tables["WFACTIVITY"].DefaultView) {
                    int idActivity = DataAccess.GetInt32FieldValue(activityRow, "ID_ACTIVITY", -1);
                    int idreldataLimit = DataAccess.GetInt32FieldValue(activityRow, "ID_RELDATA_LIMIT", -1);

                    String activityName = DataAccess.GetStringFieldValue(activityRow, "NAME");
                    String applicationName = DataAccess.GetStringFieldValue(activityRow, "APPLICATION_NAME");
                    String activityDescription = DataAccess.GetStringFieldValue(activityRow, "DESCRIPTION");
                    String activityType = DataAccess.GetStringFieldValue(activityRow, "ID_ACTIVITY_TYPE");
                    String unitPerDuration = DataAccess.GetStringFieldValue(activityRow, "ID_DURATION_UNIT");
                    // LIMIT falls back to 0, which both suppresses the Limit element and skips the
                    // raw Limit extended attribute.
                    int limitDuration = DataAccess.GetInt32FieldValue(activityRow, "LIMIT", 0);

                    String washoursDuration = DataAccess.GetStringFieldValue(activityRow, "DURATION_WORKHOUR");

                    String subflowName = DataAccess.GetStringFieldValue(activityRow, "SUBPROCESS");
                    // SUBPROCESS_VERSION -1 means no pinned version: the SubFlow element then has
                    // no Version attribute and the not-found message names no version.
                    int subflowVersion = DataAccess.GetInt32FieldValue(activityRow, "SUBPROCESS_VERSION", -1);
                    String execution = DataAccess.GetStringFieldValue(activityRow, "ID_EXEC_TYPE");
                    // The finally block disposes this activity's detail set; any exception, such
                    // as a missing sub-process, is not caught here and ends the whole export.
                    try {
                        string participantName;
                        if (activityType == "SUBFLOW") {
                            ProcessDefinitionsManager processManager = new ProcessDefinitionsManager(myDataAccess);
                            // For a subflow the referenced sub-process is looked up first; with no
                            // row the export stops with a message such as "The sub-process X v3
                            // was not found.", the version part appearing only when one is stored.
                            DataSet ds = processManager.GetSubProcessActivityProcess(processId, idActivity);
                            if (ds.Tables["SUB_PROCESS"].Rows.Count == 0)
                                throw new Exception("The sub-process " + subflowName +
                                                    (subflowVersion != -1 ? " v" + subflowVersion.ToString() : string.Empty) + " was not found.");

                            // The sub-process's current VERSION, not the pinned one, is passed to
                            // the detail query; the lookup set is disposed as soon as the version
                            // is read.
                            int currentVersion = DataAccess.GetInt32FieldValue(ds.Tables["SUB_PROCESS"].Rows[0], "VERSION", -1);
                            ds.Dispose();
                            dsChild = GetProcessXpdlActivitiesDetails(processId, idActivity, true, subflowName, currentVersion);
                        }
                        else
                            dsChild = GetProcessXpdlActivitiesDetails(processId, idActivity, false, string.Empty, -1);

                        attributesList.Clear();
                        attributesList.Add("Id", activityName);
                        // The activity Id is its NAME, which transitions use for From and To and
                        // the layout lookups below use to find saved positions.
                        node = AddXmlElement(xmlDocOut, node, "Activity", null, attributesList);

                        AddXmlElement(xmlDocOut, node, "Description", EncodeText(activityDescription, isHtmlEncode), null);

                        // The converted limit is computed twice with the same arguments; zero
                        // writes no Limit element, and the raw stored limit is exported separately
                        // as an extended attribute below.
                        if (GetLimitInMinutes(limitDuration, unitPerDuration) != 0) {
                            AddXmlElement(xmlDocOut, node, "Limit", Convert.ToString(GetLimitInMinutes(limitDuration, unitPerDuration)), null);
                        }

                        // Only APPLICATION, SUBFLOW and MANUAL activities get an Implementation;
                        // every other type gets a Route element in the switch below.
                        if (activityType == "APPLICATION" || activityType == "SUBFLOW" || activityType == "MANUAL") {
                            node = AddXmlElement(xmlDocOut, node, "Implementation", null, null);

                            switch (activityType) {
                                case "APPLICATION":
                                    attributesList.Clear();
                                    attributesList.Add("Id", applicationName + "_" + activityName);
                                    attributesList.Add("Type", "APPLICATION");
                                    // The Tool Id repeats the application Id built in the
                                    // Applications section, which links the activity to its
                                    // application.
                                    node = AddXmlElement(xmlDocOut, node, "Tool", null, attributesList);
                                    break;
                                case "SUBFLOW":
                                    attributesList.Clear();
                                    attributesList.Add("Id", subflowName);
                                    attributesList.Add("Execution", execution);
                                    if (subflowVersion != -1) {
                                        // Version is written only when the activity pins a
                                        // sub-process version.
                                        attributesList.Add("Version", subflowVersion);
                                    }

                                    node = AddXmlElement(xmlDocOut, node, "SubFlow", null, attributesList);
                                    break;
                                case "MANUAL":
                                    // The cursor moves into the No element so that the close two
                                    // levels up below works the same for all three kinds.
                                    node = AddXmlElement(xmlDocOut, node, "No", null, null);
                                    break;
                            }

                            // Activity Parameters
                            if (activityType != "MANUAL") {
                                // ActualParameters is opened only when the activity has parameter
                                // rows; the same flag closes it below.
                                empty = dsChild.Tables["ACTION_PARAMETER"].Rows.Count == 0;
                                if (!empty) node = AddXmlElement(xmlDocOut, node, "ActualParameters", null, null);

                                if (activityType == "SUBFLOW") {
                                    DataView dvParameters = dsChild.Tables["ACTION_PARAMETER"].DefaultView;
                                    // Two filtered passes write parameters with a DISP_ORDER first
                                    // and those without after, e.g. rows A (null) and B (2) are
                                    // written as B then A; the filter stays set on this view
                                    // afterwards.
                                    foreach (string filter in new string[] { "DISP_ORDER IS NOT NULL", "DISP_ORDER IS NULL" }) {
                                        dvParameters.RowFilter = filter;
                                        foreach (DataRowView parametersRow in dvParameters) {
                                            attributesList.Clear();
                                            attributesList.Add("Name", DataAccess.GetStringFieldValue(parametersRow, "PARAM"));
                                            attributesList.Add("Direction", DataAccess.GetStringFieldValue(parametersRow, "DIRECTION"));

                                            // Lang is added only when PARAM_LANG is stored.
                                            if (DataAccess.GetStringFieldValue(parametersRow, "PARAM_LANG") != null) {
                                                attributesList.Add("Lang", DataAccess.GetStringFieldValue(parametersRow, "PARAM_LANG"));
                                            }

                                            // A parameter mapped to a data field is written as
                                            // that field's name in plain text; any other mapping
                                            // writes the literal VALUE_PARAM_TEXT through the
                                            // CDATA variant.
                                            if (DataAccess.GetStringFieldValue(parametersRow, "MAPTO") == "RELDATA") {
                                                AddXmlElement(xmlDocOut, node, "ActualParameter", DataAccess.GetStringFieldValue(parametersRow, "VALUE_PARAM"), attributesList);
                                            }
                                            else {
                                                AddXmlCDataElement(xmlDocOut, node, "ActualParameter", DataAccess.GetStringFieldValue(parametersRow, "VALUE_PARAM_TEXT"), attributesList);
                                            }
                                        }
                                    }
                                }
                                else {
                                    // Tool parameters carry no Name or Direction attributes, and
                                    // their literal values come from VALUE_PARAM rather than
                                    // VALUE_PARAM_TEXT.
                                    foreach (DataRowView parametersRow in dsChild.Tables["ACTION_PARAMETER"].DefaultView) {
                                        attributesList.Clear();
                                        if (DataAccess.GetStringFieldValue(parametersRow, "PARAM_LANG") != null) {
                                            attributesList.Add("Lang", DataAccess.GetStringFieldValue(parametersRow, "PARAM_LANG"));
                                        }

                                        if (DataAccess.GetStringFieldValue(parametersRow, "MAPTO") == "RELDATA") {
                                            AddXmlElement(xmlDocOut, node, "ActualParameter", DataAccess.GetStringFieldValue(parametersRow, "VALUE_PARAM"), attributesList);
                                        }
                                        else {
                                            AddXmlCDataElement(xmlDocOut, node, "ActualParameter", DataAccess.GetStringFieldValue(parametersRow, "VALUE_PARAM"), attributesList);
                                        }
                                    }
                                }
                                // Closes ActualParameters only if it was opened, returning to Tool
                                // or SubFlow.
                                if (!empty) node = node.ParentNode; //Switch to Tool/SubFlow level (close ActualParameters)

                                // Activity Parameters with initial Value
                                empty = dsChild.Tables["ACTION_PARAMETER_INOUT"].DefaultView.Count == 0;
                                // Initial values of parameters go into an ExtendedAttributes
                                // container under Tool or SubFlow, opened only when such rows
                                // exist.
                                if (!empty) node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);

                                foreach (DataRowView parametersRowInOut in dsChild.Tables["ACTION_PARAMETER_INOUT"].DefaultView) {
                                    string param = DataAccess.GetStringFieldValue(parametersRowInOut, "PARAM");
                                    int idDataDefault = DataAccess.GetInt32FieldValue(parametersRowInOut, "ID_RELDATA_DEFAULT", -1);
                                    string relDataDefName = DataAccess.GetStringFieldValue(parametersRowInOut, "RELDATA_DEFAULT_NAME");
                                    string valueText = DataAccess.GetStringFieldValue(parametersRowInOut, "VALUE_TEXT");

                                    attributesList.Clear();
                                    attributesList.Add("Name", "ParameterInitValue");
                                    attributesList.Add("Value", param);

                                    // A parameter with a default data field is written with that
                                    // field's name as text; otherwise its literal VALUE_TEXT is
                                    // written through the CDATA variant, and in both cases the
                                    // Value attribute is the parameter name.
                                    if (idDataDefault != -1) {
                                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", relDataDefName, attributesList);
                                    }
                                    else {
                                        AddXmlCDataElement(xmlDocOut, node, "ExtendedAttribute", valueText, attributesList);
                                    }
                                }
                                // Closes the parameter ExtendedAttributes only if it was opened.
                                if (!empty) node = node.ParentNode; //Switch to Tool/SubFlow level (close ExtendedAttributes)
                            }
                            // Two steps go from Tool, SubFlow or No through Implementation to
                            // Activity; MANUAL skips the parameter block, so its cursor is already
                            // at No here.
                            node = node.ParentNode.ParentNode; //Switch to Activity level (close Implementation)
                        }

                        switch (activityType) {
                            case "APPLICATION":
                            case "MANUAL":
                                // The performer is the first PARTICIPANT_NAME row's NAME; an empty
                                // table or a null name both fall back to "SYSTEM".
                                if (dsChild.Tables["PARTICIPANT_NAME"].DefaultView.Count > 0) {
                                    DataRow participantRow = dsChild.Tables["PARTICIPANT_NAME"].Rows[0];
                                    participantName = DataAccess.GetStringFieldValue(participantRow, "NAME") ?? "SYSTEM";
                                }
                                else {
                                    participantName = "SYSTEM";
                                }

                                AddXmlElement(xmlDocOut, node, "Performer", participantName, null);
                                break;
                            case "SUBFLOW":
                                // Do nothing
                                break;
                            default:
                                // Every activity type other than APPLICATION, MANUAL and SUBFLOW
                                // gets a Route element; SUBFLOW gets neither a Performer nor a
                                // Route.
                                AddXmlElement(xmlDocOut, node, "Route", null, null);
                                break;
                        }

                        // handle transition restrictions
                        int fromCount = GetProcessActivityFrom(processId, idActivity);
                        int toCount = GetProcessActivityTo(processId, idActivity);
                        // TransitionRestrictions is written only when either count exceeds 1; a
                        // Join is added for a GetProcessActivityFrom count above 1, and a Split
                        // for a GetProcessActivityTo count above 1.
                        if (fromCount > 1 || toCount > 1) {
                            node = AddXmlElement(xmlDocOut, node, "TransitionRestrictions", null, null);
                            node = AddXmlElement(xmlDocOut, node, "TransitionRestriction", null, null);

                            // One Type serves both Join and Split: XOR only for exactly two
                            // outgoing transitions of which one is an otherwise, AND in every
                            // other case, e.g. counts 3 and 1 give an AND Join, and counts 2 and 2
                            // with one otherwise give an XOR Join and an XOR Split.
                            attributesList.Clear();
                            // Two outgoing transitions, one of them an otherwise: exclusive split
                            if (toCount == 2 && GetProcessActivityFromOtherwise(processId, idActivity) == 1) {
                                attributesList.Add("Type", "XOR");
                            }
                            else attributesList.Add("Type", "AND");

                            if (fromCount > 1) {
                                // The Join is created and the cursor returns straight to
                                // TransitionRestriction so that a Split can follow as its sibling.
                                node = AddXmlElement(xmlDocOut, node, "Join", null, attributesList);

                                node = node.ParentNode;
                            }
                            if (toCount > 1) {
                                // Split is created from the shared Type before the loop below
                                // clears the buffer for each TransitionRef.
                                node = AddXmlElement(xmlDocOut, node, "Split", null, attributesList);
                                node = AddXmlElement(xmlDocOut, node, "TransitionRefs", null, null);

                                foreach (DataRowView transitionRow in dsChild.Tables["ACTION_TRANSITION"].DefaultView) {
                                    // Each TransitionRef Id is the ID_TRANSITION number as text,
                                    // matching the Id the Transitions section gives the same
                                    // transition.
                                    string transitionId = Convert.ToString(DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION", -1));
                                    attributesList.Clear();
                                    attributesList.Add("Id", transitionId);
                                    AddXmlElement(xmlDocOut, node, "TransitionRef", null, attributesList);
                                }

                                // Two steps close TransitionRefs and Split, returning to
                                // TransitionRestriction.
                                node = node.ParentNode.ParentNode; // Switch to TransitionRestriction level
                            }

                            // Two steps close TransitionRestriction and TransitionRestrictions,
                            // returning to Activity.
                            node = node.ParentNode.ParentNode; // Switch to Activity level
                        }

                        node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);

                        // activity details
                        DataRow activityDetRow = dsChild.Tables["EXTENDED_ATTRIBUTE"].Rows[0];
                        // The first EXTENDED_ATTRIBUTE row of the detail set is read without a
                        // count check, so each activity is expected to have one.
                        var assignType = DataAccess.GetStringFieldValue(activityDetRow, "ID_ASSIGN_TYPE");
                        var assignActionAs = DataAccess.GetInt32FieldValue(activityDetRow, "ID_ACTIVITY_ASSIGN_AS", -1);
                        var assignData = DataAccess.GetInt32FieldValue(activityDetRow, "ID_RELDATA_ASSIGN", -1);
                        string notifyAssignTodo = DataAccess.GetStringFieldValue(activityDetRow, "NOTIFY_ASSIGN_TODO");
                        string notifyTodo = DataAccess.GetStringFieldValue(activityDetRow, "NOTIFY_TODO");
                        string notifyDelay = DataAccess.GetStringFieldValue(activityDetRow, "NOTIFY_DELAY");
                        string notifyCancelAssign = DataAccess.GetStringFieldValue(activityDetRow, "NOTIFY_CANCEL_ASSIGN");
                        string notifyErrorAssign = DataAccess.GetStringFieldValue(activityDetRow, "NOTIFY_ERROR_ASSIGN");
                        string completeAsync = DataAccess.GetStringFieldValue(activityDetRow, "COMPLETE_ASYNC");
                        string skipFirstDelay = DataAccess.GetStringFieldValue(activityDetRow, "SKIP_FIRST_DELAY");
                        string directHistoryLoop = DataAccess.GetStringFieldValue(activityDetRow, "DIRECT_LOOP_HISTORY");
                        string split = DataAccess.GetStringFieldValue(activityDetRow, "SPLIT");
                        int? activityBlockId = DataAccess.GetNullableInt32FieldValue(activityDetRow, "ID_ACTIVITY_BLOCK");
                        string visible = DataAccess.GetStringFieldValue(activityDetRow, "VISIBLE");
                        int overdueDuration = DataAccess.GetInt32FieldValue(activityDetRow, "OVERDUE_DURATION", -1);
                        // A null OVERDUE_DURATION is written as "-1"; the string is never null, so
                        // the OverdueDuration entry is always present.
                        string overdueDurationStr = overdueDuration.ToString();
                        string overdueDurationUnit = DataAccess.GetStringFieldValue(activityDetRow, "OVERDUE_DURATION_UNIT");

                        //history help
                        string helpActivity = DataAccess.GetStringFieldValue(activityDetRow, "HELP");
                        string helpLinkActivity = DataAccess.GetStringFieldValue(activityDetRow, "HELP_LINK");
                        string helpMailActivity = DataAccess.GetStringFieldValue(activityDetRow, "HELP_MAIL");

                        attributesList.Clear();
                        attributesList.Add("Name", "AssignType");
                        // AssignType is written for every activity, even when its value is null.
                        attributesList.Add("Value", assignType);
                        AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        if (assignActionAs != -1) {
                            attributesList.Clear();
                            attributesList.Add("Name", "AssignActionAs");
                            // The assign-as activity is exported by name, not by id, so the
                            // reference can be matched by activity name.
                            attributesList.Add("Value", GetProcessActivityName(processId, assignActionAs));
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        if (assignData != -1) {
                            attributesList.Clear();
                            attributesList.Add("Name", "DatafieldAssign");
                            attributesList.Add("Value", GetProcessActivityRelDataName(assignData));
                            // DatafieldAssign is written only when the data field id resolves to a
                            // non-null name.
                            if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        attributesList.Clear();
                        attributesList.Add("Name", "NotifyAssignTodo");
                        attributesList.Add("Value", notifyAssignTodo);
                        // From here on, each stored value is written as a Name/Value entry only
                        // when it is not null, so absent settings leave no entry at all.
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "NotifyTodo");
                        attributesList.Add("Value", notifyTodo);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "NotifyDelay");
                        attributesList.Add("Value", notifyDelay);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "NotifyCancelAssign");
                        attributesList.Add("Value", notifyCancelAssign);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "NotifyErrorAssign");
                        attributesList.Add("Value", notifyErrorAssign);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "CompleteAsync");
                        attributesList.Add("Value", completeAsync);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "SkipFirstDelay");
                        attributesList.Add("Value", skipFirstDelay);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "DirectLoopHistory");
                        attributesList.Add("Value", directHistoryLoop);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "Split");
                        attributesList.Add("Value", split);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        if (activityBlockId != null) {
                            attributesList.Clear();
                            attributesList.Add("Name", "ActivityBlockId");
                            // The activity block is exported by the activity name of its id.
                            attributesList.Add("Value", GetProcessActivityName(processId, activityBlockId.Value));
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        attributesList.Clear();
                        attributesList.Add("Name", "Visible");
                        attributesList.Add("Value", visible);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        if (limitDuration != 0) {
                            attributesList.Clear();
                            attributesList.Add("Name", "Limit");
                            // This entry holds the raw stored limit, paired with the DurationUnit
                            // code below, while the Limit element above holds the converted value.
                            attributesList.Add("Value", limitDuration);
                            if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        if (idreldataLimit != -1) {
                            attributesList.Clear();
                            attributesList.Add("Name", "ReldataLimit");
                            // The limit data field is exported by name and only when the name
                            // lookup returns non-null.
                            attributesList.Add("Value", GetProcessActivityRelDataName(idreldataLimit));
                            if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        attributesList.Clear();
                        attributesList.Add("Name", "DurationUnit");
                        attributesList.Add("Value", unitPerDuration);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "DurationWorkhour");
                        attributesList.Add("Value", washoursDuration);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "OverdueDuration");
                        attributesList.Add("Value", overdueDurationStr);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "OverdueDurationUnit");
                        attributesList.Add("Value", overdueDurationUnit);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "Help");
                        // The trimmed copy is used only to test for null; the Help entry carries
                        // the untrimmed text as its content, with no Value attribute.
                        participantName = helpActivity == null ? helpActivity : helpActivity.Trim();
                        if (participantName != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", helpActivity, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "HelpLink");
                        attributesList.Add("Value", helpLinkActivity);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        attributesList.Clear();
                        attributesList.Add("Name", "HelpMail");
                        attributesList.Add("Value", helpMailActivity);
                        if (attributesList["Value"] != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                        // xPos is rebuilt from the saved entry's Name and Value attributes rather
                        // than imported whole, so any other attributes or children it had are not
                        // carried over; nothing is written when absent.
                        XmlNode nodeImport = xmlDoc.SelectSingleNode(
                                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) +
                                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='xPos']", ns);
                        if(nodeImport!=null){
                            attributesList.Clear();
                            attributesList.Add("Name", nodeImport.Attributes["Name"].Value);
                            attributesList.Add("Value", nodeImport.Attributes["Value"].Value);
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        nodeImport = xmlDoc.SelectSingleNode(
                                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) +
                                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='yPos']", ns);
                        if(nodeImport!=null){
                            attributesList.Clear();
                            attributesList.Add("Name", nodeImport.Attributes["Name"].Value);
                            attributesList.Add("Value", nodeImport.Attributes["Value"].Value);
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        nodeImport = xmlDoc.SelectSingleNode(
                                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) +
                                        "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='IconSize']", ns);
                        // A saved IconSize is copied; only when it is "custom" are IconWidth and
                        // IconHeight copied too, and without a saved entry IconSize "large" is
                        // written.
                        if (nodeImport != null) {
                            attributesList.Clear();
                            attributesList.Add("Name", nodeImport.Attributes["Name"].Value);
                            attributesList.Add("Value", nodeImport.Attributes["Value"].Value);
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

                            if (nodeImport.Attributes["Value"].Value == "custom") {
                                nodeImport = xmlDoc.SelectSingleNode(
                                                "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) +
                                                "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='IconWidth']", ns);
                                if(nodeImport!=null){
                                    attributesList.Clear();
                                    attributesList.Add("Name", nodeImport.Attributes["Name"].Value);
                                    attributesList.Add("Value", nodeImport.Attributes["Value"].Value);
                                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                                }

                                nodeImport = xmlDoc.SelectSingleNode(
                                                "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) +
                                                "]/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='IconHeight']", ns);
                                if(nodeImport!=null){
                                    attributesList.Clear();
                                    attributesList.Add("Name", nodeImport.Attributes["Name"].Value);
                                    attributesList.Add("Value", nodeImport.Attributes["Value"].Value);
                                    AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                                }
                            }
                        }
                        else {
                            attributesList.Clear();
                            attributesList.Add("Name", "IconSize");
                            attributesList.Add("Value", "large");
                            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                        }

                        //activity Notification
                        empty = dsChild.Tables["ACTION_NOTIFICATION"].DefaultView.Count == 0;

                        // Notifications sit in an ActivityNotifications element nested inside an
                        // ExtendedAttribute of the same name; the cursor ends inside the inner
                        // element, and both levels are closed after the loop.
                        if (!empty) {//Add Notification Element
                            attributesList.Clear();
                            attributesList.Add("Name", "ActivityNotifications");
                            node = AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
                            attributesList.Clear();
                            attributesList.Add("xmlns:DalviVio", engineXpdlSchemaUrl);
                            node = AddXmlElement(xmlDocOut, node, "ActivityNotifications", null, attributesList);
                        }

                        foreach (DataRowView detailRows in dsChild.Tables["ACTION_NOTIFICATION"].DefaultView) {
                            string noteEvent = DataAccess.GetStringFieldValue(detailRows, "ID_NOTIFY_TYPE");
                            string mapTo = DataAccess.GetStringFieldValue(detailRows, "MAPTO");
                            int idParticipant = DataAccess.GetInt32FieldValue(detailRows, "ID_PARTICIPANT", -1);
                            int idActivityNext = DataAccess.GetInt32FieldValue(detailRows, "ID_ACTIVITY_NOTIFY", -1);
                            string aEmailAddress = DataAccess.GetStringFieldValue(detailRows, "EMAILS_ADDR");

                            // ID_RELDATA is read into idreldataLimit; the activity's ReldataLimit
                            // entry has already been written, so reusing the variable here does
                            // not change it.
                            idreldataLimit = DataAccess.GetInt32FieldValue(detailRows, "ID_RELDATA", -1);
                            int idAssociatedTemplate = DataAccess.GetInt32FieldValue(detailRows, "ID_RELDATA_TEMPLATE", -1);

                            String condition = DataAccess.GetStringFieldValue(detailRows, "CONDITION");
                            // A null CONDITION_LANG is written as "VBS".
                            String condition_lang = DataAccess.GetStringFieldValue(detailRows, "CONDITION_LANG", "VBS");

                            /*
                            * Each notification consists of:
                            * ActivityNotification Element
                            *      Condition Element (optional)
                            */
                            attributesList.Clear();
                            attributesList.Add("Event", noteEvent);
                            attributesList.Add("RecipientType", mapTo);

                            // The To attribute depends on the recipient type: a participant,
                            // activity or data field id is resolved to its name and a mail type
                            // uses the stored address list; any other type writes no To.
                            switch (mapTo) {
                                case "PARTICIPANT":
                                    attributesList.Add("To", GetProcessParticipantName(idParticipant));
                                    break;

                                case "ACTIVITY":
                                    attributesList.Add("To", GetProcessActivityName(processId, idActivityNext));
                                    break;

                                case "RELDATA":
                                    attributesList.Add("To", GetProcessActivityRelDataName(idreldataLimit));
                                    break;

                                case "EMAILS_ADDR":
                                    attributesList.Add("To", aEmailAddress);
                                    break;

                                default:
                                    break;
                            }

                            if (idAssociatedTemplate != -1) {
                                // The template is exported by the name of its data field, only
                                // when one is stored.
                                attributesList.Add("Template", GetProcessActivityRelDataName(idAssociatedTemplate));
                            }

                            // The cursor enters the notification so that an optional Condition
                            // becomes its child; it returns to the container at the end of each
                            // row.
                            node = AddXmlElement(xmlDocOut, node, "ActivityNotification", null, attributesList);
                            if (condition != null) {
                                attributesList.Clear();
                                attributesList.Add("Lang", condition_lang);
                                AddXmlCDataElement(xmlDocOut, node, "Condition", condition, attributesList);
                            }

                            node = node.ParentNode; // Switch to Notification level
                        }

                        // Two steps close ActivityNotifications and its wrapping
                        // ExtendedAttribute, only if they were opened.
                        if (!empty) node = node.ParentNode.ParentNode; //Switch to ExtendedAttributes level (close Notification Elements)

                        // Two steps close the activity's ExtendedAttributes and then Activity,
                        // returning to Activities for the next row.
                        node = node.ParentNode; //Switch to Activity level
                        node = node.ParentNode; //Switch to Activities level
                    }
                    finally {
                        // Disposes this activity's detail set even when writing it throws.
                        dsChild?.Dispose();
                    }
                }
                // Global Close Activities element
                attributesList.Clear();
                // The synthetic "_END" activity is a Route with an XOR Join; transitions without a
                // target activity are pointed at it in the Transitions section.
                attributesList.Add("Id", "_END");
                node = AddXmlElement(xmlDocOut, node, "Activity", null, attributesList);
                AddXmlElement(xmlDocOut, node, "Route", null, null);

                node = AddXmlElement(xmlDocOut, node, "TransitionRestrictions", null, null);
                node = AddXmlElement(xmlDocOut, node, "TransitionRestriction", null, null);
                attributesList.Clear();
                attributesList.Add("Type", "XOR");
                AddXmlElement(xmlDocOut, node, "Join", null, attributesList);
                // Two steps close TransitionRestriction and TransitionRestrictions, returning to
                // the _END Activity.
                node = node.ParentNode.ParentNode; // Switch to Activity level

                // The saved ExtendedAttributes of _END, if any, are copied whole into the new _END
                // activity.
                XmlNode nodeEnd = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id='_END']/xp:ExtendedAttributes", ns);
                if (nodeEnd != null) {
                    node.AppendChild(xmlDocOut.ImportNode(nodeEnd, true));
                }
                node = node.ParentNode; // Switch to Activities level
            }
            finally {
                processDataSet?.Dispose();
            }
            // Back at WorkflowProcess so that Transitions becomes a sibling of Activities.
            node = node.ParentNode; // Switch to WorkflowProcess level (Close Activities)

            // Add Transitions element
            node = AddXmlElement(xmlDocOut, node, "Transitions", null, null);
            try {
                processDataSet = GetProcessXpdlTransition(processId);
                foreach (DataRowView transitionRow in processDataSet.Tables["WFPROCESS_TRANSITION"].DefaultView) {
                    // A null ID_TRANSITION is written as Id 0.
                    int idTransition = DataAccess.GetInt32FieldValue(transitionRow, "ID_TRANSITION", 0);
                    string nameActivityFrom = DataAccess.GetStringFieldValue(transitionRow, "NAME");
                    string nameActivityTo = DataAccess.GetStringFieldValue(transitionRow, "NAME_ACTIVITY_TO");
                    string condition = DataAccess.GetStringFieldValue(transitionRow, "CONDITION");
                    string condition_lang = DataAccess.GetStringFieldValue(transitionRow, "CONDITION_LANG", "VBS");
                    string conditionType = DataAccess.GetStringFieldValue(transitionRow, "ID_CONDITION_TYPE");
                    string exceptionType = DataAccess.GetStringFieldValue(transitionRow, "ID_EXCEPTION_TYPE");

                    attributesList.Clear();
                    attributesList.Add("Id", idTransition);
                    attributesList.Add("From", nameActivityFrom);
                    // A null target activity name makes the transition end at the synthetic "_END"
                    // activity.
                    attributesList.Add("To", nameActivityTo ?? "_END");

                    node = AddXmlElement(xmlDocOut, node, "Transition", null, attributesList);

                    // A null condition type, or any type not listed below, writes no Condition
                    // element.
                    if (conditionType != null) {
                        switch (conditionType) {
                            case "CONDITION":
                                attributesList.Clear();
                                attributesList.Add("Type", "CONDITION");
                                attributesList.Add("Lang", condition_lang);
                                // Plain conditions keep their text through the CDATA variant, with
                                // Lang defaulting to "VBS".
                                AddXmlCDataElement(xmlDocOut, node, "Condition", condition, attributesList);
                                break;
                            case "OTHERWISE":
                                attributesList.Clear();
                                attributesList.Add("Type", "OTHERWISE");
                                AddXmlElement(xmlDocOut, node, "Condition", null, attributesList);
                                break;
                            case "EXCEPTION":
                                attributesList.Clear();
                                attributesList.Add("Type", "EXCEPTION");
                                // For CANCEL exceptions with a condition, the three known cancel
                                // markers map to a SubType, e.g. the user cancel marker gives
                                // CANCEL_USER; any other condition text gives an empty SubType.
                                if (exceptionType == "CANCEL" && condition != null) {
                                    string label = "";
                                    switch (condition) {
                                        case "<WF_EXCEPTION_CANCEL_USER>":
                                            label = "CANCEL_USER";
                                            break;
                                        case "<WF_EXCEPTION_CANCEL_SUPERVISOR>":
                                            label = "CANCEL_SUPERVISOR";
                                            break;
                                        case "<WF_EXCEPTION_CANCEL_SYSTEM>":
                                            label = "CANCEL_SYSTEM";
                                            break;
                                    }
                                    attributesList.Add("SubType", label);
                                }

                                // The exception Condition carries the exception type code as its
                                // text.
                                AddXmlElement(xmlDocOut, node, "Condition", exceptionType, attributesList);
                                break;
                            case "DEFAULTEXCEPTION":
                                attributesList.Clear();
                                attributesList.Add("Type", "DEFAULTEXCEPTION");
                                AddXmlElement(xmlDocOut, node, "Condition", null, attributesList);
                                break;
                        }
                    }

                    // The saved transition is matched on Id, From and To together; the numeric Id
                    // needs only plain quotes, while names go through ToXPathLiteral; its
                    // ExtendedAttributes are copied whole.
                    XmlNode nodeImport = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition[@Id='" + idTransition + "' and @From=" + ToXPathLiteral(nameActivityFrom) + " and @To=" + ToXPathLiteral(nameActivityTo ?? "_END") + "]/xp:ExtendedAttributes", ns);
                    if (nodeImport != null) {
                        node.AppendChild(xmlDocOut.ImportNode(nodeImport, true));
                    }

                    // Closes Transition, returning to Transitions for the next row.
                    node = node.ParentNode; //Switch to Transitions level (close Transition)
                }
            }
            finally {
                processDataSet?.Dispose();
            }
            node = node.ParentNode; // Switch to WorkflowProcess level (Close Transitions)
            // Process-level ExtendedAttributes are the last child of WorkflowProcess.
            node = AddXmlElement(xmlDocOut, node, "ExtendedAttributes", null, null);

            attributesList.Clear();
            attributesList.Add("Name", "Help");

            // Help is written as element text with no Value attribute, only when the process has
            // help text.
            if (help != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", help, attributesList);
            attributesList.Clear();
            attributesList.Add("Name", "HelpLink");
            attributesList.Add("Value", helpLink);
            if (helpLink != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "HelpMail");
            attributesList.Add("Value", helpMail);
            if (helpMail != null) AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            // extended attributes
            StringBuilder categories = new StringBuilder();
            try {
                // The category names of the process are collected from the WFPROCESS table of the
                // category query.
                processDataSet = processReportsManager.GetProcessCategories(processId);
                foreach (DataRowView dataRow in processDataSet.Tables["WFPROCESS"].DefaultView) {
                    string cat = DataAccess.GetStringFieldValue(dataRow, "Name");
                    categories.Append(cat + ",");
                }
            }
            finally {
                processDataSet?.Dispose();
            }
            // The trailing comma is removed, e.g. categories A and B give "A,B"; with none the
            // Value is empty text.
            if (categories.Length != 0) {
                categories.Remove(categories.Length - 1, 1);
            }

            attributesList.Clear();
            attributesList.Add("Name", "Categories");
            attributesList.Add("Value", categories.ToString());
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "NotifyComplete");
            attributesList.Add("Value", isnofityComplete);
            // NotifyComplete, ArchiveActivityResult, ProcessDataDatabaseFileStorage,
            // DurationWorkhour, Subflow and BuiltInForm are written for every process with their
            // stored values, null included.
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "ArchiveActivityResult");
            attributesList.Add("Value", archiveActivityResult);
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "ProcessDataDatabaseFileStorage");
            attributesList.Add("Value", implode);
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "DurationWorkhour");
            attributesList.Add("Value", durationWorkhours);
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "Subflow");
            attributesList.Add("Value", subflow);
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            attributesList.Clear();
            attributesList.Add("Name", "BuiltInForm");
            attributesList.Add("Value", builtInForm);
            AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);

            // Graphical information
            XmlNode xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_BEGIN_POINT_X']", ns);
            // Each graph setting is copied whole from the saved XPDL when present; nothing is
            // written for a missing one.
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_BEGIN_POINT_Y']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_SCROLL_POS_X']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_SCROLL_POS_Y']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_ZOOM_X']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_ZOOM_Y']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPHIC_MODE']", ns);
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }

            //Handle comments for all versions
            var nodelist =
                    xmlDoc.SelectNodes(
                        "//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_COMMENT']", ns);
            // All saved GRAPH_COMMENT entries are copied in document order; with no saved XPDL the
            // list is empty and none are written.
            if (nodelist != null) {
                foreach (XmlNode item in nodelist) {
                    node.AppendChild(xmlDocOut.ImportNode(item, true));
                }

            }

            // retrieve the SwimLaneMode, SwimLaneView
            xmlnode = xmlDoc.SelectSingleNode("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='SwimLaneMode']", ns);
            // A saved SwimLaneMode entry is copied whole; otherwise the mode "N" with a vertical
            // view is written.
            if (xmlnode != null) {
                node.AppendChild(xmlDocOut.ImportNode(xmlnode, true));
            }
            else {
                attributesList.Clear();
                attributesList.Add("Name", "SwimLaneMode");
                attributesList.Add("Value", "N");
                attributesList.Add("View", "Vertical");
                AddXmlElement(xmlDocOut, node, "ExtendedAttribute", null, attributesList);
            }
            // The finished document is returned as an indented string through the helper.
            return Helper.GetIndentedXmlString(xmlDocOut);
        }

        // Builds an XPath string literal for any text, including quotes of either kind.
        private static string ToXPathLiteral(string value) {
            // A null value becomes the empty literal ''.
            if (value == null) return "''";
            // Text without a single quote is wrapped in single quotes, and text with single but no
            // double quotes in double quotes.
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            // Text with both quote kinds is split at each single quote and rebuilt with concat,
            // e.g. a'b"c gives concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        #endregion
    }
}
