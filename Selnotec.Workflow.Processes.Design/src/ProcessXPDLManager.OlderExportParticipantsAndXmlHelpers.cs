/*
 * Builds an XPDL 2.1 XML string for one stored process and its participants, and provides helpers
 * that create namespaced elements, attributes, CDATA and Base64 content.
 * ExportProcessParticipantToXPDL reads the process row, the application row and the participant
 * rows through ProcessReportsManager and GetApplicationsOfAProcess. It then moves a single cursor
 * node down and back up the tree as it appends each element through addXmlElement. Every element
 * is created by createXmlElement and createXmlAttribute, which put it in the XPDL namespace unless
 * another namespace is given. For each participant, reference lists come from
 * getTempParticipantBasedRefMap and request/profile fragments are copied from the process's stored
 * designer XML, so that XML must be loaded before the participant loop runs.
 */
namespace Selnotec.Workflow.Processes.Design {
	#region Imports

	using System;
	using System.Data;
	using System.Collections;
	using System.IO;
	using System.Web;
	using System.Xml;
	using System.Text;

	#endregion //Imports

	public partial class ProcessXPDLManager
	{
		/// <summary>
		/// Returns the indented XPDL text for one process. processDateUpdate is written as-is into
		/// both Created elements, and engineXpdlSchemaUrl becomes the Type attribute of the
		/// Script/Debugger/Option element. isHtmlEncode controls whether documentation and remarks
		/// text is HTML-encoded first. Any data access or XML load failure propagates to the
		/// caller.
		/// </summary>
		public string ExportProcessParticipantToXPDL(int processId, string userLanguageCode, string processDateUpdate, string engineXpdlSchemaUrl, bool isHtmlEncode)
		{
			int processVersion = 0, processTimeN = 0, participantKey = 0, limit = 0;
			string processIdentifier = null, processDocumentation = null, timeUnit = null, processIsPX = null,
				processName = null, ProcessDescription = null, processType = null,
				designerText = null, categoryId = null,
				participantId = null, participantDescription = null, xPDLTagParticipantType = null,
				deadlineType = null, moveStrategy = null, answerType = null, escalationCount = null,
				versionLimit = null, referenceValue = null, referenceKey = null, referenceMapValue = null,
				suspendProcess = null;
			// xmlEngineSchemaDocument holds the process's stored designer XML and is only read
			// from. xmlXpdlDocument is the output that all new nodes belong to.
			XmlDocument xmlEngineSchemaDocument = null, xmlXpdlDocument = null;
			// xmlXpdlNode is the moving cursor: each nested addXmlElement result becomes the new
			// parent, and ParentNode steps back out, so every descent must be matched by the right
			// number of ParentNode steps.
			XmlNode xmlXpdlNode = null, workflowProcessesNode = null, tmpNode = null;
			XmlDeclaration xmlDeclaration = null;
			// keyedListXmlElementText is one scratch attribute list reused for every element, so
			// it is cleared before each new set of attributes; otherwise attributes from the
			// previous element would be added again.
			Selnotec.My.Collections.KeyedList keyedListXmlElementText = null, xpdlReferenceMap = null,
				xpdlDeadlineMap = null;
			DataSet dataSet = null, designerDataSet = null;

			IEnumerator dataRowEnum, RefEnums = null;


			ProcessReportsManager processReportsManager = null;

			#region Added for Designer
			Hashtable designerVersionInfo = null;
			// Accumulates one comma-separated reference list at a time; it is replaced with a new
			// builder before each list.
			StringBuilder typeOfList = new StringBuilder();
			XmlNamespaceManager xmlNsMgr = null;
			#endregion Added for Designer

			processReportsManager = new ProcessReportsManager(jm);
			dataSet = new DataSet();
			designerDataSet = new DataSet();

			xmlEngineSchemaDocument = new XmlDocument();
			xmlXpdlDocument = new XmlDocument();
			keyedListXmlElementText = new Selnotec.My.Collections.KeyedList();

			#region Modified for Designer
			// Maps a participant's answer type onto the exported Answer_Type value: ACTIVE becomes
			// PROCESS and INACTIVE becomes ORGANIZATION.
			xpdlReferenceMap = new Selnotec.My.Collections.KeyedList();
			xpdlReferenceMap.Add("ACTIVE", "PROCESS");
			xpdlReferenceMap.Add("INACTIVE", "ORGANIZATION");

			// Maps the process validation status onto the Name element's Model attribute; both
			// LATE and NB_ALERT export as LATE, and ON_TIME is written with a hyphen.
			xpdlDeadlineMap = new Selnotec.My.Collections.KeyedList();
			xpdlDeadlineMap.Add("ALERT", "ALERT");
			xpdlDeadlineMap.Add("ON_TIME", "ON-TIME");
			xpdlDeadlineMap.Add("LATE", "LATE");
			xpdlDeadlineMap.Add("NB_ALERT", "LATE");
			#endregion Modified for Designer

			xmlDeclaration = xmlXpdlDocument.CreateXmlDeclaration("1.0", "utf-8", null);

			#region Added for Designer
			// The manager shares the designer document's NameTable and binds the "xpdl" prefix,
			// which the participant XPath queries need in order to match elements in the XPDL
			// namespace.
			xmlNsMgr = new XmlNamespaceManager(xmlEngineSchemaDocument.NameTable);
			xmlNsMgr.AddNamespace("xpdl", "http://www.wfmc.org/2008/XPDL2.1");
			#endregion Added for Designer

			#region Buil xpdl Nodes

			try
			{
				// Row 0 of the process table is read unconditionally, so an unknown processId
				// fails here with an index exception that the catch rethrows. The finally block
				// still disposes the DataSet.
				dataSet = processReportsManager.GetProcess(new string[] { ProcessReportsManager.PROCESS_ID, ProcessReportsManager.DESCRIPTION, ProcessReportsManager.PROCESS_VERSION, ProcessReportsManager.PROCESS_TIMEN, ProcessReportsManager.PROCESS_TIMEU, ProcessReportsManager.VALIDATION_STATUS, ProcessReportsManager.STR_ACTIVATION_PROCESS_RELATION, ProcessReportsManager.PROCESS_TYPE, ProcessReportsManager.DESIGNER_TEXT, ProcessReportsManager.PROCESS_CATEGORY_ID }, processId, userLanguageCode);

				// Fetching Process specific information
				DataRow dataRow = dataSet.Tables[ProcessReportsManager.PROCESS_TABLE_NAME].Rows[0];
				processIdentifier = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.PROCESS_ID);
				processDocumentation = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.DESCRIPTION);
				processVersion = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataRow, ProcessReportsManager.PROCESS_VERSION, 0);
				processTimeN = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataRow, ProcessReportsManager.PROCESS_TIMEN, 0);
				timeUnit = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.PROCESS_TIMEU);
				processIsPX = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.VALIDATION_STATUS);
				suspendProcess = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.STR_ACTIVATION_PROCESS_RELATION);
				processType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.PROCESS_TYPE);
				designerText = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.DESIGNER_TEXT);
				categoryId = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.PROCESS_CATEGORY_ID);

			}
			catch
			{
				throw;
			}
			finally
			{
				if (dataSet != null)
				{
					dataSet.Dispose();
				}
			}

			// Attributes for the root ProcessDefinitions element, which is created in the XPDL
			// namespace.
			keyedListXmlElementText.Add("xmlns", "http://www.wfmc.org/2008/XPDL2.1");
			keyedListXmlElementText.Add("Name", "Process Definition Model");
			keyedListXmlElementText.Add("Id", "ENGINE_WF_MODEL");
			// DocumentElement is still null here, so the declaration is inserted into the empty
			// document and ends up ahead of the root element that is added next.
			xmlXpdlDocument.InsertBefore(xmlDeclaration, xmlXpdlDocument.DocumentElement);
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlDocument, "ProcessDefinitions", "http://www.wfmc.org/2008/XPDL2.1",
				null, keyedListXmlElementText);

			workflowProcessesNode = xmlXpdlNode;

			#region Modified for Designer
			// Fetching Designer Version Information
			designerVersionInfo = Helper.GetAppVerInfo();

			#region Process Header
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, workflowProcessesNode, "PackageHeader", null, null);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "XPDLVersion", "1.0", null);
			// Vendor text is the fixed schema string followed by the version, product and client
			// entries from Helper.GetAppVerInfo, joined with Helper.DESIGNER_VERSION_SEPARATOR.
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Vendor", "WFMC (http://www.wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd)" + designerVersionInfo[Helper.VERSION_INFO] + Helper.DESIGNER_VERSION_SEPARATOR + designerVersionInfo[Helper.PRODUCT_INFO] + Helper.DESIGNER_VERSION_SEPARATOR + designerVersionInfo[Helper.CLIENT_INFO], null);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Created", processDateUpdate, null);

			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("SchemaLocation", "http://www.wfmc.org/2008/XPDL2.1 http://www.wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd");
			addXmlElement(xmlXpdlDocument, workflowProcessesNode, "ConformanceClass", null, keyedListXmlElementText);

			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Name", "http://www.wfmc.org/standards/docs/TC-1025_schema_10_xpdl.xsd");
			addXmlElement(xmlXpdlDocument, workflowProcessesNode, "Script", null, keyedListXmlElementText);
			#endregion Process Header

			// Second Script element that holds the Debugger/Option pair; the cursor goes Script,
			// then Debugger, and then back up to Script.
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, workflowProcessesNode, "Script", null, null);
			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Id", "text/vbscript");
			keyedListXmlElementText.Add("Name", "text/vbscript");
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Debugger", null, keyedListXmlElementText);

			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Type", engineXpdlSchemaUrl);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Option", null, keyedListXmlElementText);

			xmlXpdlNode = xmlXpdlNode.ParentNode;

			#region Fetching Application Details
			try
			{
				// Only row 0 of the applications table is used; its PROCESS_ID and DESCRIPTION
				// supply the Application Id, the Documentation text and, later, the
				// Person/UserName value.
				dataSet = GetApplicationsOfAProcess(processId);
				DataRow dataRow = dataSet.Tables[ProcessReportsManager.APPLICATIONS_TABLE_NAME].Rows[0];

				processName = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.PROCESS_ID);
				ProcessDescription = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.DESCRIPTION);
			}
			catch
			{
				throw;
			}

			xmlXpdlNode = addXmlElement(xmlXpdlDocument, workflowProcessesNode, "Applications", null, null);
			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Id", processName);
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Application", null, keyedListXmlElementText);

			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Name", "Application");
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagData", null, keyedListXmlElementText);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Documentation", ProcessDescription, null);
			// Two steps up, from Application through Applications, return the cursor to the root
			// ProcessDefinitions element.
			xmlXpdlNode = xmlXpdlNode.ParentNode.ParentNode;
			#endregion Fetching Application Details
			#endregion Modified for Designer

			#region Process Body
			#region Fetching General Information
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, workflowProcessesNode, "WorkflowProcesses", null, null);
			keyedListXmlElementText.Clear();
			// ActivationProcess carries the process type only when the activation relation is
			// exactly "ACTIVE"; any other value, including null, writes the literal string "NULL".
			if (suspendProcess == "ACTIVE")
			{
				keyedListXmlElementText.Add("ActivationProcess", processType);
			}
			else
			{
				keyedListXmlElementText.Add("ActivationProcess", "NULL");
			}
			keyedListXmlElementText.Add("Id", processIdentifier);
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "WorkflowProcess", null, keyedListXmlElementText);

			// The designer XML is loaded only when present. If it is absent, the document stays
			// empty, so the later Participant lookups find nothing and the NULL fallbacks are
			// written. Malformed designer text throws XmlException here.
			if (designerText != null)
			{
				xmlEngineSchemaDocument.LoadXml(designerText);
			}

			#region Process Header
			// Converts the stored deadline to minutes. For example, 2 with unit "Hour" gives 120,
			// and 3 with a null unit (treated as days) gives 4320. A zero result omits both
			// DurationUnit and Limit.
			processTimeN = timeToText(processTimeN, timeUnit);
			keyedListXmlElementText.Clear();
			if (processTimeN != 0)
			{
				keyedListXmlElementText.Add("DurationUnit", "Minute");
			}
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "ProcessHeader", null, keyedListXmlElementText);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Created", processDateUpdate, null);
			// With isHtmlEncode true the text is HTML-encoded here, and InnerText escapes it again
			// on output. So "<" is written as "&amp;lt;".
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Documentation", htmlEncodeDecode(processDocumentation, isHtmlEncode), null);
			if (processTimeN != 0)
			{
				addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Limit", Convert.ToString(processTimeN), null);
			}
			// Back from ProcessHeader to WorkflowProcess, so Name is added as a sibling of
			// ProcessHeader.
			xmlXpdlNode = xmlXpdlNode.ParentNode;

			keyedListXmlElementText.Clear();
			keyedListXmlElementText.Add("Model", xpdlDeadlineMap[processIsPX]);
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Name", null, keyedListXmlElementText);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "BusinessKey", categoryId, null);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Version", Convert.ToString(processVersion), null);
			// Status text depends on the language code: "EN" gives Enabled and "FR" gives Activé.
			// Any other code passes null, which createXmlElement turns into an empty element.
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Status", (userLanguageCode == "EN" ? "Enabled" : (userLanguageCode == "FR" ? "Activé" : null)), null);
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Person", null, null);
			addXmlElement(xmlXpdlDocument, xmlXpdlNode, "UserName", processName, null);
			xmlXpdlNode = xmlXpdlNode.ParentNode;

			// The first ParentNode leaves Person for Name and this one leaves Name for
			// WorkflowProcess, where the participants' Applications element is then added.
			xmlXpdlNode = xmlXpdlNode.ParentNode;
			#endregion Process Header
			#endregion Fetching General Information

			#region Fetching Participant Details
			xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Applications", null, null);
			try
			{
				dataSet = processReportsManager.GetProcessParticipants(new string[] { ProcessReportsManager.PARTICIPANT_ID, ProcessReportsManager.XPDL_TAG_PARTICIPANT_NAME, ProcessReportsManager.XPDL_TAG_PARTICIPANT_TYPE, ProcessReportsManager.DEADLINE_TYPE, ProcessReportsManager.MOVE_STRATEGY, ProcessReportsManager.ANSWER_TYPE, ProcessReportsManager.ESCALATION_COUNT, ProcessReportsManager.LIMIT, ProcessReportsManager.VERSION_LIMIT, ProcessReportsManager.DESIGNER_TEXT, ProcessReportsManager.DATE_UPDATED }, processId, userLanguageCode);
				// Sorting the default view by PARTICIPANT_ID makes the Application elements appear
				// in participant-id order rather than in the order the rows were returned.
				dataSet.Tables[ProcessReportsManager.PARTICIPANT_TABLE_NAME].DefaultView.Sort =
					ProcessReportsManager.PARTICIPANT_ID;
				dataRowEnum = dataSet.Tables[ProcessReportsManager.PARTICIPANT_TABLE_NAME].DefaultView.GetEnumerator();
				while (dataRowEnum.MoveNext())
				{
					DataRowView dataRowView = (DataRowView)dataRowEnum.Current;

					participantId = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.PROCESS_ID);
					participantDescription = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.DESCRIPTION);
					xPDLTagParticipantType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.XPDL_TAG_PARTICIPANT_TYPE);
					deadlineType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.DEADLINE_TYPE);
					moveStrategy = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.MOVE_STRATEGY);
					// limit is read as a bit mask. When the column is missing the default -1 has
					// every bit set, so all three flags below export as ACTIVE.
					limit = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataRowView, ProcessReportsManager.LIMIT, -1);
					escalationCount = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.ESCALATION_COUNT, string.Empty);
					versionLimit = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.VERSION_LIMIT, string.Empty);
					answerType = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRowView, ProcessReportsManager.ANSWER_TYPE);
					// The numeric participant key selects the reference-map tables; it is -1 when
					// the column has no value.
					participantKey = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataRowView, ProcessReportsManager.PARTICIPANT_ID, -1);

					#region Modified for Designer
					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Id", participantId);
					// The cursor descends twice per participant, into Application and then into
					// TagExtendedAttributes; the two ParentNode steps at the end of the loop undo
					// this so the next participant becomes a sibling.
					xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Application", null,
						keyedListXmlElementText);
					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", xPDLTagParticipantType);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagData", null, keyedListXmlElementText);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "Documentation", htmlEncodeDecode(participantDescription, isHtmlEncode), null);
					xmlXpdlNode = addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttributes", null, null);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "Description");
					keyedListXmlElementText.Add("Value", deadlineType);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "Name");
					keyedListXmlElementText.Add("Value", xPDLTagParticipantType);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "TagType");
					keyedListXmlElementText.Add("Value", moveStrategy);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "DeadlineType");
					// Bit 1 of limit drives DeadlineType, bit 2 DelegationAuthority and bit 4
					// SimulationMode. For example, limit 5 (binary 101) gives ACTIVE, INACTIVE,
					// ACTIVE.
					if ((limit & 1) == 1)
					{
						keyedListXmlElementText.Add("Value", "ACTIVE");
					}
					else
					{
						keyedListXmlElementText.Add("Value", "INACTIVE");
					}
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "DelegationAuthority");
					if ((limit & 2) == 2)
					{
						keyedListXmlElementText.Add("Value", "ACTIVE");
					}
					else
					{
						keyedListXmlElementText.Add("Value", "INACTIVE");
					}
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "SimulationMode");
					if ((limit & 4) == 4)
					{
						keyedListXmlElementText.Add("Value", "ACTIVE");
					}
					else
					{
						keyedListXmlElementText.Add("Value", "INACTIVE");
					}
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);


					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "Answer_Type");

					keyedListXmlElementText.Add("Value", xpdlReferenceMap[answerType]);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					#region Reference Maps
					try
					{
						// The returned DataSet is expected to contain the four tables
						// ParticipantRef_APM, ParticipantRef_QLF, ProcessRef_UsrGrp and
						// ProcessRef_Organization, which are read by name below.
						designerDataSet = getTempParticipantBasedRefMap(participantKey);

						#region Participant Map- Validation Action References
						RefEnums = designerDataSet.Tables["ParticipantRef_APM"].DefaultView.GetEnumerator();
						typeOfList = new StringBuilder();
						while (RefEnums.MoveNext())
						{
							referenceValue = Selnotec.My.Data.DataAccess.GetStringFieldValue((DataRowView)RefEnums.Current, ProcessReportsManager.reference_value);
							// Each value is followed by a comma, and the last comma is removed
							// below. Rows "A" and "B" give "A,B", and an empty table gives an
							// empty Value attribute.
							typeOfList.Append(referenceValue + ",");
						}
						if (typeOfList.Length != 0)
						{
							typeOfList.Remove(typeOfList.Length - 1, 1);
						}
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "ValidationRefMap");
						keyedListXmlElementText.Add("Value", typeOfList.ToString());
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
						#endregion Participant Map- Validation Action References

						#region Participant Map- Qualification References
						RefEnums = designerDataSet.Tables["ParticipantRef_QLF"].DefaultView.GetEnumerator();
						typeOfList = new StringBuilder();
						while (RefEnums.MoveNext())
						{
							DataRowView dataRow = (DataRowView)RefEnums.Current;
							referenceKey = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.REF_KEY);
							referenceMapValue = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, ProcessReportsManager.REF_VALUE);
							// Qualification entries are written as key=value pairs; keys K1 and K2
							// with values 1 and 2 give "K1=1,K2=2".
							typeOfList.Append(referenceKey + "=" + referenceMapValue + ",");
						}
						if (typeOfList.Length != 0)
						{
							typeOfList.Remove(typeOfList.Length - 1, 1);
						}
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "QualificationRefMap");
						keyedListXmlElementText.Add("Value", typeOfList.ToString());
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
						#endregion Participant Map- Qualification References

						#region Process Map UserGroup References
						// Only the REF_KEY column of each user-group row is exported, not its
						// value.
						RefEnums = designerDataSet.Tables["ProcessRef_UsrGrp"].DefaultView.GetEnumerator();
						typeOfList = new StringBuilder();
						while (RefEnums.MoveNext())
						{
							referenceKey = Selnotec.My.Data.DataAccess.GetStringFieldValue((DataRowView)RefEnums.Current, ProcessReportsManager.REF_KEY);
							typeOfList.Append(referenceKey + ",");
						}
						if (typeOfList.Length != 0)
						{
							typeOfList.Remove(typeOfList.Length - 1, 1);
						}
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "PerformerRefMap");
						keyedListXmlElementText.Add("Value", typeOfList.ToString());
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
						#endregion Process Map UserGroup References

						#region Process Map - Organization References
						RefEnums = designerDataSet.Tables["ProcessRef_Organization"].DefaultView.GetEnumerator();
						typeOfList = new StringBuilder();
						while (RefEnums.MoveNext())
						{
							referenceValue = Selnotec.My.Data.DataAccess.GetStringFieldValue((DataRowView)RefEnums.Current, ProcessReportsManager.reference_value);
							typeOfList.Append(referenceValue + ",");
						}
						if (typeOfList.Length != 0)
						{
							typeOfList.Remove(typeOfList.Length - 1, 1);
						}
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "OrganisationRefMap");
						keyedListXmlElementText.Add("Value", typeOfList.ToString());
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
						#endregion Process Map - Organization References
					}
					catch
					{
						throw;
					}
					#endregion Reference Maps

					#region Change Request/ Profile/ Dialog Details
					// Looks up the REQ RefObject under this participant's TagData in the designer
					// XML. A match is deep-copied into the output; with no match a Request
					// attribute with the text "NULL" is written instead.
					tmpNode = xmlEngineSchemaDocument.SelectSingleNode("//xpdl:Participant[@Id='" + participantId + "']/xpdl:TagData/xpdl:RefObject[@ObjectType='REQ']", xmlNsMgr);
					if (tmpNode != null)
					{
						// ImportNode is needed because a node owned by the designer document
						// cannot be appended to a different XmlDocument; the deep import also
						// brings the node's children and attributes.
						xmlXpdlNode.AppendChild(xmlXpdlDocument.ImportNode(tmpNode, true));
					}
					else
					{
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "Request");
						keyedListXmlElementText.Add("Value", "NULL");
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
					}
					// Same lookup and fallback as for REQ, but for the PROF object, written as
					// Profile when absent.
					tmpNode = xmlEngineSchemaDocument.SelectSingleNode("//xpdl:Participant[@Id='" + participantId + "']/xpdl:TagData/xpdl:RefObject[@ObjectType='PROF']", xmlNsMgr);
					if (tmpNode != null)
					{
						xmlXpdlNode.AppendChild(xmlXpdlDocument.ImportNode(tmpNode, true));
					}
					else
					{
						keyedListXmlElementText.Clear();
						keyedListXmlElementText.Add("Name", "Profile");
						keyedListXmlElementText.Add("Value", "NULL");
						addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
					}
					#endregion Change Request/ Profile/ Dialog Details

					#region Participant Description and Remarks
					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "Remarks");
					// The Remarks value comes from the ESCALATION_COUNT column, defaulting to an
					// empty string, and is HTML-encoded when isHtmlEncode is set.
					keyedListXmlElementText.Add("Value", htmlEncodeDecode(escalationCount, isHtmlEncode));
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);

					keyedListXmlElementText.Clear();
					keyedListXmlElementText.Add("Name", "VersionFlags");
					keyedListXmlElementText.Add("Value", versionLimit);
					addXmlElement(xmlXpdlDocument, xmlXpdlNode, "TagExtendedAttribute", null, keyedListXmlElementText);
					#endregion Participant Description and Remarks

					// Two steps up, out of TagExtendedAttributes and Application, leave the cursor
					// on Applications for the next participant.
					xmlXpdlNode = xmlXpdlNode.ParentNode;
					xmlXpdlNode = xmlXpdlNode.ParentNode;
					#endregion Modified for Designer
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (dataSet != null)
				{
					dataSet.Dispose();
				}
			}
			#endregion Fetching Participant Details

			xmlXpdlNode = xmlXpdlNode.ParentNode;

			#endregion Process Body
			#endregion Buil xpdl Nodes

			// The cursor position no longer matters here; the whole document, declaration
			// included, is serialized with indentation by Helper.
			return Helper.GetIndentedXMLString(xmlXpdlDocument);
		}

		/// <summary>
		/// Converts an amount in a named unit to whole minutes by adding it to DateTime.MinValue
		/// and measuring the span. Months and years use the calendar from 1 January of year 1, so 1
		/// "Month" gives 44640 (31 days) and 1 "Year" gives 525600. Units other than the six listed
		/// leave the span at zero, and a negative amount throws because the result would fall
		/// before DateTime.MinValue.
		/// </summary>
		private int timeToText(int deadlineD,string deadlineM)
		{
			DateTime startTime= DateTime.MinValue, endTime=DateTime.MinValue;

			startTime = new DateTime(startTime.Ticks);
			startTime = DateTime.MinValue;
			endTime = new DateTime(startTime.Ticks);
			// A null unit is treated as "Day"; matching is case-sensitive, so "day" falls through
			// and returns 0.
			deadlineM = deadlineM == null ? "Day" : deadlineM;
			switch(deadlineM)
			{
				case "Day": endTime = endTime.AddDays(deadlineD); break;
				case "Hour": endTime = endTime.AddHours((double)deadlineD); break;
				case "Month": endTime = endTime.AddMonths(deadlineD); break;
				case "Minute": endTime = endTime.AddMinutes((double)deadlineD); break;
				case "Second": endTime = endTime.AddSeconds((double)deadlineD); break;
				case "Year": endTime = endTime.AddYears(deadlineD); break;
			}
			TimeSpan timeDifferential = new TimeSpan(endTime.Ticks - startTime.Ticks);
			// The int cast keeps whole minutes; for example, 90 seconds returns 1.
			return (int)timeDifferential.TotalMinutes;
		}

		#region Modified For Designer - added method
		/// <summary>
		/// Creates an element with an explicit namespace, text and attributes, and appends it to
		/// parentNode. A null namespace falls back to XPDL inside createXmlElement.
		/// </summary>
		public XmlNode addXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementNameSpace, string elementText, Selnotec.My.Collections.KeyedList attributeList)
		{
			XmlNode newNode = null;
			newNode = createXmlElement(documentXml, elementName, elementNameSpace, elementText,
				attributeList);
			parentNode.AppendChild(newNode);
			return newNode;
		}

		/// <summary>
		/// Reads the entire file into memory and defers to the byte-array overload, so the file's
		/// contents end up Base64-encoded as the element's text.
		/// </summary>
		public XmlNode addXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName,string elementNameSpace,
			Selnotec.My.Collections.KeyedList attributeList, string elementFilePath)
		{
			Byte[] byteArray = null;
			byteArray = File.ReadAllBytes(elementFilePath);
			return addXmlElement(documentXml, parentNode, elementName,elementNameSpace, attributeList, byteArray);
		}

		/// <summary>
		/// Writes the bytes as Base64 text. It also adds an explicit xmlns attribute carrying the
		/// XPDL namespace through the reserved xmlns namespace URI, so the element declares the
		/// namespace in the serialized output.
		/// </summary>
		public XmlNode addXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementNameSpace,
			Selnotec.My.Collections.KeyedList attributeList, byte[] elementFileContent)
		{
			XmlNode newNode = null;
			XmlAttribute newAttribute = null;
			newNode = createXmlElement(documentXml, elementName, elementNameSpace, null, attributeList);
			newAttribute = documentXml.CreateAttribute("xmlns", "xmlns", "http://www.w3.org/2000/xmlns/");
			newAttribute.InnerText = "http://www.wfmc.org/2008/XPDL2.1";
			newNode.Attributes.Append(newAttribute);
			newNode.InnerText = Convert.ToBase64String(elementFileContent, 0, elementFileContent.Length);
			parentNode.AppendChild(newNode);
			return newNode;
		}

		/// <summary>
		/// Most calls in this file use this overload: the element always gets the XPDL namespace,
		/// and the fourth argument is its text, not a namespace.
		/// </summary>
		public XmlNode addXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementText,
			Selnotec.My.Collections.KeyedList attributeList)
		{
			XmlNode newNode = null;
			newNode = createXmlElement(documentXml, elementName, null, elementText,
				attributeList);
			parentNode.AppendChild(newNode);
			return newNode;
		}

		/// <summary>
		/// Creates the element empty and adds one CDATA section only when the text is non-empty, so
		/// null or "" produces an empty element without CDATA.
		/// </summary>
		public XmlNode addXmlCDataElement(XmlDocument documentXml, XmlNode parentNode, string elementName,
			string elementText, Selnotec.My.Collections.KeyedList attributeList)
		{
			XmlNode newNode = null;
			XmlNode cDataNode = null;
			newNode = addXmlElement(documentXml, parentNode, elementName, null, attributeList);
			if (elementText != null && elementText.Length > 0)
			{
				cDataNode = documentXml.CreateNode(XmlNodeType.CDATA, "", "");
				cDataNode.InnerText = elementText;
				newNode.AppendChild(cDataNode);
			}
			return newNode;
		}

		public XmlElement createXmlElement(XmlDocument documentXml, string nodeName, string nodeNameSpace,
			string nodeText, Selnotec.My.Collections.KeyedList attributeList)
		{
			XmlElement elementNode = null;
			string xmlAttributeValue = null;
			// A null namespace always falls back to XPDL 2.1, so elements never end up in the
			// empty namespace through this method.
			if (nodeNameSpace == null) nodeNameSpace = "http://www.wfmc.org/2008/XPDL2.1";
			elementNode = documentXml.CreateElement(nodeName, nodeNameSpace);
			// A null text still sets InnerText to "", which keeps such elements empty rather than
			// absent; setting InnerText escapes markup characters.
			elementNode.InnerText = (nodeText == null) ? "" : nodeText;
			if (attributeList != null && attributeList.Count > 0)
			{
				// Attributes are added in the key order of the KeyedList, and each value is
				// converted with Convert.ToString.
				foreach (object attributeName in attributeList.Keys)
				{
					xmlAttributeValue = Convert.ToString(attributeList[attributeName]);
					elementNode = createXmlAttribute(documentXml, elementNode, Convert.ToString(attributeName),
						xmlAttributeValue, nodeNameSpace);
				}
			}
			return elementNode;
		}

		public XmlElement createXmlAttribute(XmlDocument documentXml, XmlElement newElement, string attributeName,
			string attributeValue, string nodeNameSpace)
		{
			XmlAttribute nodeAttr = null;
			// The attribute is created by name only, so it has no namespace prefix; a null value
			// is written as an empty string.
			nodeAttr = documentXml.CreateAttribute(attributeName);
			nodeAttr.InnerText = (attributeValue == null) ? string.Empty : attributeValue;
			newElement.Attributes.Append(nodeAttr);
			return newElement;
		}

		/// <summary>
		/// Returns null and unencoded input as-is. Encoding goes through the current HTTP request's
		/// server utility, so encoding requires a live HttpContext; for example, "&lt;b&gt;"
		/// becomes "&amp;lt;b&amp;gt;" before InnerText escapes it again.
		/// </summary>
		private string htmlEncodeDecode(string sourceString, bool htmlEncode)
		{
			if (sourceString != null)
			{
				if (!htmlEncode)
				{
					return (sourceString);
				}
				else
				{
					return (HttpContext.Current.Server.HtmlEncode(sourceString));
				}
			}
			else
			{
				return (sourceString);
			}
		}
		#endregion Modified For Designer - added method
	}
}
