/*
 * Builds an XPDL 1.0 package for one stored business process and returns it as indented XML text.
 * The method reads the process header, the responsible participant, data fields, participants,
 * applications, activities, transitions and categories through report and filter calls. It writes
 * each part into a new XmlDocument by moving one cursor element down with addXmlElement and back
 * up with ParentNode. When the process row holds a previously saved XPDL, that text is loaded into
 * a second document, pruned, and queried by XPath so its layout nodes can be copied or rebuilt in
 * the output. Sections run in a fixed order, and each must leave the cursor where the next one
 * starts.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Processes.Design
{
	/// <summary>
	/// Provides routines to Export/Migrate the Process in XML format conforming to XPDL specifications by WFMC.
	/// </summary>
	public partial class ProcessXPDLManager
	{
		#region Routines to Export as XPDL

		#region ExportProcessToXPDL

		/// <summary>
		/// Exports the Business Process (given by argument processId) in XML format conforming to XPDL specifications.
		/// </summary>
		/// <param name="processId">The process id of the Business Process to be exported.</param>
		/// <param name="userLanguageCode">The User's Culture Name, these are globalization culture names, later so that the content can rightly reflect the data in the proper / current culture format.</param>
		/// <param name="processDateUpdate">The last modified date time of the Business Process in string format.</param>
		/// <param name="engineXpdlSchemaUrl">The URL to the Engine's XPDL Schema file.</param>
		/// <param name="isHtmlEncode">Determines whether XML special characters has to be encoded to their HTML equivalent.</param>
		/// <param name="isFileInclude">Determines whether to include Data set (file or binary object) contents while exporting.</param>
		/// <param name="engineDataSetPath">The path of the file which holds the DataSet contents.</param>
		/// <returns>The XPDL document as an indented XML string.</returns>
		public string ExportProcessToXPDL(int processId, string userLanguageCode, string processDateUpdate, string engineXpdlSchemaUrl, bool isHtmlEncode, bool isFileInclude, string engineDataSetPath)
		{
			// The reports manager serves the header, data field, participant and category queries.
			// processDS is reassigned to each section's main result in turn, and detailsDS to the
			// per-row detail lookups.
			ProcessReportsManager processReportsRequest = new ProcessReportsManager(gs_databaseName);
			DataSet processDS = new DataSet();
			DataSet detailsDS = new DataSet();

			// tempDocument holds the previously stored XPDL, or stays empty when there is none,
			// and is only read after pruning; document is the output serialized at the end. Nodes
			// move from the first to the second through ImportNode, because a node owned by one
			// XmlDocument cannot be appended to another.
			XmlDocument tempDocument, document;
			// currentElement is the single write cursor: each addXmlElement call that opens a
			// container moves it down, and each matching ParentNode step moves it back up. Within
			// a section the steps down and up must balance, or the next section lands under the
			// wrong parent.
			XmlNode rootElement, currentElement, tempNode;
			XmlNodeList tempNodeList;
			XmlDeclaration xmlDeclaration;
			XmlNamespaceManager xmlNsManager;

			// One attribute list is shared by every element written. Each block clears it before
			// adding its own pairs, so an element gets exactly the pairs added since the last
			// Clear; leaving out a Clear would carry the previous element's attributes over.
			KeyedList attributes;
			// Lookup tables from stored codes to the values written in the output, filled once
			// below and read with the indexer for fields, parameters, participants and the
			// publication status.
			KeyedList DATA_TYPES, BOOLEAN_VALUES, PUBLICATION_STATUSES;

			DataRow dataRow;
			DataRowView detailRowView;
			// DVE walks the rows of a section's main table and DVE2 the detail rows of the current
			// item; both enumerate DataView rows, so Current has to be cast to DataRowView.
			IEnumerator DVE, DVE2;
			Hashtable htAppVerInfo;
			WorkflowDataSetsManager dataSetsManager;
			// Reused to join names into one delimited Value for the participant member lists and
			// the process categories; each use starts from a new builder.
			StringBuilder listBuilder = null;

			string processName = null, processDescription = null, processLimitUnit = null, processStatus = null;
			string processOwner = null, processPublished = null, isSubProcess = null, processAccessLevel = null;
			string storedXpdl = null, processAuthor = null, processInstructions = null, processInstructionsUrl = null;
			string processInstructionsTarget = null, processNotification = null, processArchiving = null, processSecurity = null;
			string responsibleName = null, responsibleDescription = null;
			string tempValue = null, categoryName = null;
			// activityId and referencedDataFieldId are shared between sections and loops and are
			// reassigned from each row before use; parameterIndex is the 1-based position counter
			// for application parameters.
			int processVersion = 0, processLimit = 0, activityId = 0, parameterIndex = 0, referencedDataFieldId = 0;
			// Records whether an optional container was opened before a detail loop, so that the
			// later climb out of it happens only when the container exists.
			bool isEmptyList = false;

			tempDocument = new XmlDocument();
			// With no resolver set, loading the stored XPDL text does not fetch any external
			// resource it refers to, such as a DTD.
			tempDocument.XmlResolver = null;
			document = new XmlDocument();

			attributes = new KeyedList();
			DATA_TYPES = new KeyedList();
			BOOLEAN_VALUES = new KeyedList();
			PUBLICATION_STATUSES = new KeyedList();

			dataSetsManager = new WorkflowDataSetsManager(gs_databaseName);

			xmlDeclaration = document.CreateXmlDeclaration("1.0", "utf-8", null);
			// Every XPath query against the stored XPDL passes this manager, which binds the
			// prefix ns to the XPDL 1.0 namespace; without it, namespaced elements in that
			// document could not be matched by prefix.
			xmlNsManager = new XmlNamespaceManager(tempDocument.NameTable);
			xmlNsManager.AddNamespace("ns", "http://www.wfmc.org/2002/XPDL1.0");

			// Four data type codes are mapped, and the code at resource 1393 maps to itself.
			// Type-element blocks test for the code at resource 1394 first and give it a separate
			// element instead of a looked-up type.
			DATA_TYPES.Add(ResourceStrings.Get(345), ResourceStrings.Get(2498));
			DATA_TYPES.Add(ResourceStrings.Get(346), ResourceStrings.Get(2499));
			DATA_TYPES.Add(ResourceStrings.Get(1393), ResourceStrings.Get(1393));
			DATA_TYPES.Add(ResourceStrings.Get(1394), ResourceStrings.Get(2500));

			// Two-entry map applied to the participant boolean setting before it is written.
			BOOLEAN_VALUES.Add(ResourceStrings.Get(160), ResourceStrings.Get(1446));
			BOOLEAN_VALUES.Add(ResourceStrings.Get(159), ResourceStrings.Get(1445));

			// Status map for the publication attribute; the codes at resources 76 and 300 both map
			// to the same output value, resource 2504.
			PUBLICATION_STATUSES.Add(ResourceStrings.Get(2501), ResourceStrings.Get(2502));
			PUBLICATION_STATUSES.Add(ResourceStrings.Get(2047), ResourceStrings.Get(2503));
			PUBLICATION_STATUSES.Add(ResourceStrings.Get(76), ResourceStrings.Get(2504));
			PUBLICATION_STATUSES.Add(ResourceStrings.Get(300), ResourceStrings.Get(2504));

			try
			{
				// Reads the process header columns for one process in the user's language; the
				// column names requested here are the ones read back from the first row below.
				processDS = processReportsRequest.GetProcess(new string[] {
					ResourceStrings.Get(62), ResourceStrings.Get(66), ResourceStrings.Get(548), ResourceStrings.Get(2515),
					ResourceStrings.Get(2516), ResourceStrings.Get(1551), ResourceStrings.Get(353), ResourceStrings.Get(323),
					ResourceStrings.Get(2517), ResourceStrings.Get(2518), ResourceStrings.Get(2356), ResourceStrings.Get(2519),
					ResourceStrings.Get(2466), ResourceStrings.Get(1988), ResourceStrings.Get(2520), ResourceStrings.Get(2521),
					ResourceStrings.Get(2522), ResourceStrings.Get(2523), ResourceStrings.Get(2524), ResourceStrings.Get(2525) }, processId, userLanguageCode);

				// Only the first row of the header table is used. A process id with no row makes
				// Rows[0] throw, and the finally block still disposes the data set before the
				// exception leaves the method.
				dataRow = processDS.Tables[ResourceStrings.Get(286)].Rows[0];
				processName = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(62));
				processDescription = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(66));
				processVersion = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(548), 0);
				processLimit = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(2515), 0);
				processLimitUnit = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2516));
				processStatus = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(1551));
				processOwner = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2517));
				// The published flag falls back to resource 159 when the column gives no value;
				// the participant flag checks also write resource 159 for a cleared bit.
				processPublished = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2518), ResourceStrings.Get(159));
				isSubProcess = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2356));
				processSecurity = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2525));
				processAccessLevel = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2519));
				storedXpdl = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2466));
				processAuthor = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(1988));
				processInstructions = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2520));
				processInstructionsUrl = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2521));
				processInstructionsTarget = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2522));
				processNotification = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2523));
				processArchiving = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2524));
			}
			catch
			{
				throw;
			}
			finally
			{
				// Disposes the header data set whether reading succeeded or not; every value
				// needed later has already been copied into a local.
				if (processDS != null)
					processDS.Dispose();
			}

			// The three attributes of the Package root are fixed resource values; none of them
			// comes from the process.
			attributes.Add(ResourceStrings.Get(2526), ResourceStrings.Get(2527));
			attributes.Add(ResourceStrings.Get(2528), ResourceStrings.Get(2529));
			attributes.Add("Id", ResourceStrings.Get(2530));

			// DocumentElement is still null here, and InsertBefore with a null reference node
			// appends. The declaration therefore becomes the document's first child, and the
			// Package element added next follows it.
			document.InsertBefore(xmlDeclaration, document.DocumentElement);

			// The root is created through the addXmlElement overload that takes a namespace and is
			// given the XPDL namespace; the later calls pass no namespace argument.
			rootElement = addXmlElement(document, document/*Insert Child */, "Package", "http://www.wfmc.org/2002/XPDL1.0", null, attributes);
			currentElement = rootElement;

			// Application version info; three of its values, joined by the separator at resource
			// 110, make up the Vendor text written just below.
			htAppVerInfo = Helper.GetAppVerInfo();

			// 1. PackageHeader

			currentElement = addXmlElement(document, rootElement/*Insert Child */, "PackageHeader", null, null);
			addXmlElement(document, currentElement, "XPDLVersion", "1.0", null);
			addXmlElement(document, currentElement, "Vendor", "Selnotec Corporation Limited; " + htAppVerInfo[ResourceStrings.Get(109)] + ResourceStrings.Get(110) + htAppVerInfo[ResourceStrings.Get(111)] + ResourceStrings.Get(110) + htAppVerInfo[ResourceStrings.Get(112)], null);
			addXmlElement(document, currentElement, "Created", processDateUpdate, null);

			// Two attribute-only elements are placed directly under the root, each with a single
			// attribute and no content.
			attributes.Clear();
			attributes.Add(ResourceStrings.Get(2537), ResourceStrings.Get(2538));
			addXmlElement(document, rootElement, ResourceStrings.Get(2539), null, attributes);
			attributes.Clear();
			attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2540));
			addXmlElement(document, rootElement, ResourceStrings.Get(2541), null, attributes);

			// A Script element under the root gets one child with a fixed Id and Name, and that
			// child holds an ExternalPackage pointing at the engine schema URL. The cursor then
			// returns to Script, but the blocks that follow address rootElement directly.
			currentElement = addXmlElement(document, rootElement, "Script", null, null);

			attributes.Clear();
			attributes.Add("Id", ResourceStrings.Get(2543));
			attributes.Add("Name", ResourceStrings.Get(2543));
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2544), null, attributes);

			attributes.Clear();
			attributes.Add("href", engineXpdlSchemaUrl);
			addXmlElement(document, currentElement, "ExternalPackage", null, attributes);

			currentElement = currentElement.ParentNode;

			try
			{
				// The unfiltered filterData call, with -1 for both ids, returns several tables for
				// the process. Here only the first row of table 2128 is read, and its name and
				// description are used both in the package-level Participants list and in the
				// process header.
				processDS = filterData(processId, -1, -1);
				dataRow = processDS.Tables[ResourceStrings.Get(2128)].Rows[0];
				responsibleName = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(62));
				responsibleDescription = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(66));
			}
			catch
			{
				throw;
			}

			// The package-level list holds exactly one Participant, built from the responsible
			// values just read; the two ParentNode steps then return the cursor from Participant
			// to the root.
			currentElement = addXmlElement(document, rootElement, "Participants", null, null);
			attributes.Clear();
			attributes.Add("Id", responsibleName);
			currentElement = addXmlElement(document, currentElement, "Participant", null, attributes);
			attributes.Clear();
			attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(1450));
			addXmlElement(document, currentElement, "ParticipantType", null, attributes);
			addXmlElement(document, currentElement, "Description", responsibleDescription, null);
			currentElement = currentElement.ParentNode.ParentNode;

			// 2. Workflow process

			currentElement = addXmlElement(document, rootElement, ResourceStrings.Get(2549), null, null);

			// Process attributes: a sub-process carries its stored access level and any other
			// process the fixed value at resource 2551, followed by the process name as Id.
			attributes.Clear();
			if (isSubProcess == ResourceStrings.Get(160))
				attributes.Add(ResourceStrings.Get(2550), processAccessLevel);
			else
				attributes.Add(ResourceStrings.Get(2550), ResourceStrings.Get(2551));
			attributes.Add("Id", processName);
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2552), null, attributes);

			// Previously saved XPDL, used to keep layout information
			if (storedXpdl != null)
			{
				// The stored XPDL is parsed, and every node matching the XPath at resource 2553 is
				// removed before any later lookup runs, so none of those nodes can reach the
				// output.
				tempDocument.LoadXml(storedXpdl);
				tempNodeList = tempDocument.SelectNodes(ResourceStrings.Get(2553), xmlNsManager);
				// The matches are copied into an array first, so the removals run over a fixed set
				// instead of the node list the query returned.
				XmlNode[] removedNodes = new XmlNode[tempNodeList.Count];
				for (int i = 0; i < removedNodes.Length; i++)
					removedNodes[i] = tempNodeList[i];
				foreach (XmlNode removedNode in removedNodes)
				{
					tempNode = removedNode.ParentNode;
					tempNode.RemoveChild(removedNode);
					// A parent left with no child nodes and no attributes after a removal is
					// removed too, so pruning leaves no empty wrapper; a parent that still has
					// content or attributes is kept.
					if (tempNode.ChildNodes.Count == 0 && tempNode.Attributes.Count == 0)
					{
						tempNode.ParentNode.RemoveChild(tempNode);
					}
				}
			}

			// From here on processLimit holds what getLimitInUnit returns for the stored limit and
			// unit; zero means that neither the limit attribute nor the limit element is written.
			processLimit = getLimitInUnit(processLimit, processLimitUnit);

			attributes.Clear();
			if (processLimit != 0)
				attributes.Add(ResourceStrings.Get(2554), ResourceStrings.Get(2509));
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2555), null, attributes);
			addXmlElement(document, currentElement, "Created", processDateUpdate, null);
			addXmlElement(document, currentElement, "Description", encodeText(processDescription, isHtmlEncode), null);
			if (processLimit != 0)
				addXmlElement(document, currentElement, ResourceStrings.Get(2556), Convert.ToString(processLimit), null);
			currentElement = currentElement.ParentNode;

			attributes.Clear();
			// The stored status goes through PUBLICATION_STATUSES. Author, version, language and
			// the responsible participant are written under this element, and the cursor is left
			// on it once the nested 2563 element is closed.
			attributes.Add(ResourceStrings.Get(2557), PUBLICATION_STATUSES[processStatus]);
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2558), null, attributes);
			addXmlElement(document, currentElement, ResourceStrings.Get(2559), processAuthor, null);
			addXmlElement(document, currentElement, ResourceStrings.Get(1623), Convert.ToString(processVersion), null);
			// The language text comes from comparing the user language code with two resource
			// values: a match with resource 23 writes resource 2562, a match with resource 24
			// writes resource 2561, and any other code passes null as content.
			addXmlElement(document, currentElement, ResourceStrings.Get(2560), userLanguageCode == ResourceStrings.Get(23) ? ResourceStrings.Get(2562) : userLanguageCode == ResourceStrings.Get(24) ? ResourceStrings.Get(2561) : null, null);
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2563), null, null);
			addXmlElement(document, currentElement, ResourceStrings.Get(2564), responsibleName, null);
			currentElement = currentElement.ParentNode;

			// Formal parameters of a sub process
			if (isSubProcess == ResourceStrings.Get(160))
			{
				// From the status element the cursor climbs to the process element before the
				// parameter container is added, so the container becomes a child of the process.
				currentElement = currentElement.ParentNode;
				currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2565), null, null);

				try
				{
					processDS = filterData(processId, -1, -1);
					// Table 1688 of the unfiltered filterData result has one row per formal
					// parameter. Rows are written in the view's order, and each index is taken
					// from the row, with -1 when absent.
					DVE = processDS.Tables[ResourceStrings.Get(1688)].DefaultView.GetEnumerator();

					while (DVE.MoveNext())
					{
						DataRowView rowView = (DataRowView)DVE.Current;
						string parameterName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(62));
						int formalParameterIndex = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(56), -1);
						string parameterMode = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(105));
						string parameterType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(104));

						attributes.Clear();
						attributes.Add("Id", parameterName);
						attributes.Add(ResourceStrings.Get(2566), formalParameterIndex);
						attributes.Add(ResourceStrings.Get(2567), parameterMode);
						currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2568), null, attributes);

						// A parameter whose type equals resource 1394 gets a 2570 element with the
						// fixed Id 2543 inside the type wrapper. Every other type gets a 2569
						// element whose type attribute comes from DATA_TYPES.
						if (DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(104)) != ResourceStrings.Get(1394))
						{
							attributes.Clear();
							attributes.Add(ResourceStrings.Get(122), DATA_TYPES[parameterType]);
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
							addXmlElement(document, currentElement, ResourceStrings.Get(2569), null, attributes);
							currentElement = currentElement.ParentNode;
						}
						else
						{
							attributes.Clear();
							attributes.Add("Id", ResourceStrings.Get(2543));
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
							addXmlElement(document, currentElement, ResourceStrings.Get(2570), null, attributes);
							currentElement = currentElement.ParentNode;
						}

						// Closes the parameter element; after the loop the cursor is on the
						// parameter container.
						currentElement = currentElement.ParentNode;
					}
				}
				catch
				{
					throw;
				}
			}

			// Data fields
			try
			{
				processDS = processReportsRequest.GetProcessData(new string[] {
					ResourceStrings.Get(2571), ResourceStrings.Get(2462), ResourceStrings.Get(2572), ResourceStrings.Get(1710),
					ResourceStrings.Get(2573), ResourceStrings.Get(2574), ResourceStrings.Get(2575), ResourceStrings.Get(2576),
					ResourceStrings.Get(2577), ResourceStrings.Get(2578), ResourceStrings.Get(2579), ResourceStrings.Get(1684),
					ResourceStrings.Get(2580), ResourceStrings.Get(2581), ResourceStrings.Get(2582), ResourceStrings.Get(2583),
					ResourceStrings.Get(2584), ResourceStrings.Get(2585) }, processId, userLanguageCode);

				// Both paths meet here. Without formal parameters the cursor was on the status
				// element, with them on the parameter container; in either case one step up
				// reaches the process element, where DataFields is added.
				currentElement = currentElement.ParentNode;
				currentElement = addXmlElement(document, currentElement, "DataFields", null, null);

				// One data field element is written per row of table 1696, in the view's order;
				// each row's detail data is fetched separately through filterData with that row's
				// value id and owner id.
				DVE = processDS.Tables[ResourceStrings.Get(1696)].DefaultView.GetEnumerator();

				while (DVE.MoveNext())
				{
					DataRowView rowView = (DataRowView)DVE.Current;
					string fieldName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(62));
					string fieldDescription = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(66));
					string fieldType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(104));
					string fieldSetting1 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2587));
					string fieldSetting2 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2588));
					int fieldSize = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2589), -1);
					int fieldPrecision = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2590), -1);
					int fieldValueId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(1700), -1);
					int fieldOwnerId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(1679), -1);
					string fieldSetting3 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1777));
					string fieldSetting4 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2591));
					string fieldSetting5 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2592));
					string fieldSetting6 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2593));
					int fieldSortOrder = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2594), -1);
					// A field counts as a free list only when this column equals resource 160; any
					// other value, including none, means its list entries are read from the detail
					// table.
					bool isFreeList = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2595)) == ResourceStrings.Get(160);
					string fieldSetting7 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2596));

					attributes.Clear();
					attributes.Add("Id", fieldName);
					attributes.Add(ResourceStrings.Get(2597), ResourceStrings.Get(2598));
					// Each field element gets its name as Id and a fixed attribute pair, then the
					// same type-wrapper choice as the formal parameters.
					currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2599), null, attributes);

					if (fieldType != ResourceStrings.Get(1394))
					{
						attributes.Clear();
						attributes.Add(ResourceStrings.Get(122), DATA_TYPES[fieldType]);
						currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
						addXmlElement(document, currentElement, ResourceStrings.Get(2569), null, attributes);
						currentElement = currentElement.ParentNode;
					}
					else
					{
						attributes.Clear();
						attributes.Add("Id", ResourceStrings.Get(2543));
						currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
						addXmlElement(document, currentElement, ResourceStrings.Get(2570), null, attributes);
						currentElement = currentElement.ParentNode;
					}

					try
					{
						// detailsDS is replaced for every field: its table 1703 holds the initial
						// value row and its table 1716 the list entries.
						detailsDS = filterData(processId, fieldValueId, fieldOwnerId);

						// Initial value
						if (detailsDS.Tables[ResourceStrings.Get(1703)].DefaultView.Count != 0)
						{
							dataRow = detailsDS.Tables[ResourceStrings.Get(1703)].Rows[0];
							string textValue = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2215));
							double numericValue = DataAccess.GetDoubleFieldValue(dataRow, ResourceStrings.Get(2214), 0d);
							DateTime dateValue = DataAccess.GetDateTimeFieldValue(dataRow, ResourceStrings.Get(2212), DateTime.MinValue);
							string fileValue = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2213));

							if (fieldType == ResourceStrings.Get(345))
							{
								addXmlCDataElement(document, currentElement, ResourceStrings.Get(2600), textValue, null);
							}
							else if (fieldType == ResourceStrings.Get(346))
							{
								// Numbers use the invariant culture so the text does not follow
								// the server's culture; 1234.5, for example, is written as 1234.5
								// and never with a comma as the decimal separator.
								tempValue = Convert.ToString(numericValue, CultureInfo.InvariantCulture);
								addXmlElement(document, currentElement, ResourceStrings.Get(2600), tempValue, null);
							}
							else if (fieldType == ResourceStrings.Get(1393))
							{
								// Dates use the pattern at resource 316 and the culture named at
								// resource 2468, both fixed, so the output does not follow the
								// user's culture.
								tempValue = dateValue.ToString(ResourceStrings.Get(316), new CultureInfo(ResourceStrings.Get(2468)));
								addXmlElement(document, currentElement, ResourceStrings.Get(2600), tempValue, null);
							}
							else if (fieldType == ResourceStrings.Get(1394))
							{
								tempValue = fileValue;
								// Keeps only the text after the last occurrence of the separator
								// at resource 1013. A value A, separator, B, separator, C yields
								// C; a value without the separator is kept whole, because
								// LastIndexOf returns -1 and the start becomes 0. The result stays
								// in tempValue and is reused below as the file name attribute.
								tempValue = tempValue.Substring(tempValue.LastIndexOf(ResourceStrings.Get(1013)) + 1);
								addXmlElement(document, currentElement, ResourceStrings.Get(2600), tempValue, null);
							}
						}

						addXmlElement(document, currentElement, "Description", encodeText(fieldDescription, isHtmlEncode), null);

						// The field's extended-attribute container is opened here and closed after
						// the file-content block; every entry below is one of its children.
						currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

						// List entries: one ExtendedAttribute per detail row with the entry text
						// as content, or, for a free list, one entry with the fixed value at
						// resource 2604 and the text at resource 25.
						if (!isFreeList)
						{
							DVE2 = detailsDS.Tables[ResourceStrings.Get(1716)].DefaultView.GetEnumerator();
							while (DVE2.MoveNext())
							{
								detailRowView = (DataRowView)DVE2.Current;
								string listValue = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(62));
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2602));
								attributes.Add("Value", ResourceStrings.Get(1473));
								addXmlElement(document, currentElement, "ExtendedAttribute", listValue, attributes);
							}
						}
						else
						{
							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2602));
							attributes.Add("Value", ResourceStrings.Get(2604));
							addXmlElement(document, currentElement, "ExtendedAttribute", ResourceStrings.Get(25), attributes);
						}

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2605));
						attributes.Add("Value", fieldSetting1);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2606));
						attributes.Add("Value", fieldSetting2);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						// Size, precision and sort order are written only when the row gave a
						// value other than -1, the default passed to the reader; the other
						// settings are added without any check.
						if (fieldSize != -1)
						{
							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2607));
							attributes.Add("Value", fieldSize);
							addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
						}

						if (fieldPrecision != -1)
						{
							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2608));
							attributes.Add("Value", fieldPrecision);
							addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
						}

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2609));
						attributes.Add("Value", fieldSetting3);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2610));
						attributes.Add("Value", fieldSetting4);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2611));
						attributes.Add("Value", fieldSetting5);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2612));
						attributes.Add("Value", fieldSetting6);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						if (fieldSortOrder != -1)
						{
							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2613));
							attributes.Add("Value", fieldSortOrder);
							addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
						}

						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2614));
						attributes.Add("Value", fieldSetting7);
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						// File content of the data field
						if (detailsDS.Tables[ResourceStrings.Get(1703)].DefaultView.Count != 0 && fieldType == ResourceStrings.Get(1394))
						{
							dataRow = detailsDS.Tables[ResourceStrings.Get(1703)].Rows[0];
							int dataSetId = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(2355), -1);
							string fileDescription = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2615));
							double fileSize = DataAccess.GetDoubleFieldValue(dataRow, ResourceStrings.Get(2616), 0d);
							string fileContentType = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2617));
							string fileLocation = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2213));
							int dataSetVersion = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(1939), -1);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2543));
							currentElement = addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add(ResourceStrings.Get(2618), engineXpdlSchemaUrl);
							// The inner element carries the schema URL, the file name, the encoded
							// description, the size, the content type and the stored location as
							// attributes; whether content is embedded is decided next.
							attributes.Add(ResourceStrings.Get(2619), tempValue);
							attributes.Add("Description", encodeText(fileDescription, isHtmlEncode));
							attributes.Add(ResourceStrings.Get(2620), fileSize);
							attributes.Add(ResourceStrings.Get(2621), fileContentType);
							attributes.Add(ResourceStrings.Get(2622), fileLocation);

							// With inclusion on, a value of resource 159 in column 1936 (also its
							// default) hands the data sets manager's file path to the path
							// overload, and only when that file exists. Otherwise a non-DBNull
							// binary column 545 is passed as bytes. In every other case the
							// element carries attributes only.
							if (isFileInclude)
							{
								if (DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(1936), ResourceStrings.Get(159)) == ResourceStrings.Get(159))
								{
									string filePath = dataSetsManager.GetWorkflowDataSetFilePath(dataSetId, dataSetVersion, engineDataSetPath);
									if (File.Exists(filePath))
										addXmlElement(document, currentElement, ResourceStrings.Get(2543), null, attributes, filePath);
									else
										addXmlElement(document, currentElement, ResourceStrings.Get(2543), null, attributes);
								}
								else if (dataRow[ResourceStrings.Get(545)] != DBNull.Value)
								{
									addXmlElement(document, currentElement, ResourceStrings.Get(2543), null, attributes, (byte[])dataRow[ResourceStrings.Get(545)]);
								}
								else
								{
									addXmlElement(document, currentElement, ResourceStrings.Get(2543), null, attributes);
								}
							}
							else
							{
								addXmlElement(document, currentElement, ResourceStrings.Get(2543), null, attributes);
							}

							// Closes the file ExtendedAttribute and returns to the field's
							// extended-attribute container.
							currentElement = currentElement.ParentNode;
						}

						// Two steps up: from the extended-attribute container to the field
						// element, then to DataFields, ready for the next row.
						currentElement = currentElement.ParentNode;
						currentElement = currentElement.ParentNode;
					}
					catch
					{
						throw;
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (processDS != null)
					processDS.Dispose();
			}

			// Participants
			currentElement = currentElement.ParentNode;
			// After the data fields the cursor is on DataFields; one step up returns to the
			// process element, where the process-level Participants list is added.
			currentElement = addXmlElement(document, currentElement, "Participants", null, null);

			try
			{
				processDS = processReportsRequest.GetProcessParticipants(new string[] {
					ResourceStrings.Get(2623), ResourceStrings.Get(256), ResourceStrings.Get(257), ResourceStrings.Get(258),
					ResourceStrings.Get(2624), ResourceStrings.Get(2625), ResourceStrings.Get(2626), ResourceStrings.Get(2627),
					ResourceStrings.Get(2628), ResourceStrings.Get(2174), ResourceStrings.Get(2629) }, processId, userLanguageCode);
				// Sorting the view by column 56 fixes the order in which participants are written;
				// the enumerator below walks the sorted view.
				processDS.Tables[ResourceStrings.Get(313)].DefaultView.Sort = ResourceStrings.Get(56);

				DVE = processDS.Tables[ResourceStrings.Get(313)].DefaultView.GetEnumerator();

				while (DVE.MoveNext())
				{
					DataRowView rowView = (DataRowView)DVE.Current;
					string participantName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(62));
					string participantDescription = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(66));
					string participantType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1530));
					string participantSetting1 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1536));
					string participantSetting2 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1538));
					int participantFlags = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(1548), -1);
					string participantSetting3 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1535), string.Empty);
					string participantSetting4 = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(1544), string.Empty);
					string participantBooleanSetting = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(236));
					int participantId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(233), -1);

					attributes.Clear();
					attributes.Add("Id", participantName);
					currentElement = addXmlElement(document, currentElement, "Participant", null, attributes);

					attributes.Clear();
					attributes.Add(ResourceStrings.Get(122), participantType);
					addXmlElement(document, currentElement, "ParticipantType", null, attributes);

					addXmlElement(document, currentElement, "Description", encodeText(participantDescription, isHtmlEncode), null);

					currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1624));
					attributes.Add("Value", participantSetting1);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(122));
					attributes.Add("Value", participantType);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1625));
					attributes.Add("Value", participantSetting2);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1626));
					// Three flags come from single bits of one integer: bits 1, 2 and 4 each write
					// resource 160 when set and resource 159 when clear. Flags 5 (binary 101) give
					// 160, 159, 160; the default -1 has every bit set, so it gives 160 for all
					// three.
					if ((participantFlags & 1) == 1)
						attributes.Add("Value", ResourceStrings.Get(160));
					else
						attributes.Add("Value", ResourceStrings.Get(159));
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1627));
					if ((participantFlags & 2) == 2)
						attributes.Add("Value", ResourceStrings.Get(160));
					else
						attributes.Add("Value", ResourceStrings.Get(159));
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1628));
					if ((participantFlags & 4) == 4)
						attributes.Add("Value", ResourceStrings.Get(160));
					else
						attributes.Add("Value", ResourceStrings.Get(159));
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1613));
					// The boolean setting is written as translated through BOOLEAN_VALUES.
					attributes.Add("Value", BOOLEAN_VALUES[participantBooleanSetting]);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					try
					{
						// getParticipantDetails returns four tables that are read in turn; each
						// becomes one ExtendedAttribute whose Value joins the texts of that
						// table's rows.
						detailsDS = getParticipantDetails(participantId);

						DVE2 = detailsDS.Tables[ResourceStrings.Get(303)].DefaultView.GetEnumerator();
						listBuilder = new StringBuilder();
						while (DVE2.MoveNext())
						{
							detailRowView = (DataRowView)DVE2.Current;
							string memberName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(71));
							listBuilder.Append(memberName + ResourceStrings.Get(265));
						}
						// Each name is appended with the separator at resource 265, and the final
						// character is removed afterwards, so names A and B give A, separator, B.
						// An empty table leaves the builder empty, nothing is removed, and an
						// empty Value is written.
						if (listBuilder.Length != 0)
							listBuilder.Remove(listBuilder.Length - 1, 1);
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2630));
						attributes.Add("Value", listBuilder.ToString());
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						DVE2 = detailsDS.Tables[ResourceStrings.Get(1496)].DefaultView.GetEnumerator();
						listBuilder = new StringBuilder();
						while (DVE2.MoveNext())
						{
							detailRowView = (DataRowView)DVE2.Current;
							string itemName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1610));
							string itemValue = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1582));
							// Each entry joins the item name and value with the separator at
							// resource 1013 before adding the list separator; the same trailing
							// trim follows.
							listBuilder.Append(itemName + ResourceStrings.Get(1013) + itemValue + ResourceStrings.Get(265));
						}
						if (listBuilder.Length != 0)
							listBuilder.Remove(listBuilder.Length - 1, 1);
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2631));
						attributes.Add("Value", listBuilder.ToString());
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						DVE2 = detailsDS.Tables[ResourceStrings.Get(1504)].DefaultView.GetEnumerator();
						listBuilder = new StringBuilder();
						while (DVE2.MoveNext())
						{
							detailRowView = (DataRowView)DVE2.Current;
							string itemName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1610));
							listBuilder.Append(itemName + ResourceStrings.Get(265));
						}
						if (listBuilder.Length != 0)
							listBuilder.Remove(listBuilder.Length - 1, 1);
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2632));
						attributes.Add("Value", listBuilder.ToString());
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

						DVE2 = detailsDS.Tables[ResourceStrings.Get(1451)].DefaultView.GetEnumerator();
						listBuilder = new StringBuilder();
						while (DVE2.MoveNext())
						{
							detailRowView = (DataRowView)DVE2.Current;
							string memberName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(71));
							listBuilder.Append(memberName + ResourceStrings.Get(265));
						}
						if (listBuilder.Length != 0)
							listBuilder.Remove(listBuilder.Length - 1, 1);
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2633));
						attributes.Add("Value", listBuilder.ToString());
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
					}
					catch
					{
						throw;
					}

					// Two layout nodes are looked up in the stored XPDL with an XPath built around
					// the participant name. A match is deep-copied with ImportNode; otherwise a
					// fixed default entry is written. With no stored XPDL the lookups find
					// nothing, so the defaults are used.
					tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2634) + participantName + ResourceStrings.Get(2635), xmlNsManager);
					if (tempNode != null)
					{
						currentElement.AppendChild(document.ImportNode(tempNode, true));
					}
					else
					{
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2636));
						attributes.Add("Value", ResourceStrings.Get(2637));
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
					}

					tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2634) + participantName + ResourceStrings.Get(2638), xmlNsManager);
					if (tempNode != null)
					{
						currentElement.AppendChild(document.ImportNode(tempNode, true));
					}
					else
					{
						attributes.Clear();
						attributes.Add("Name", ResourceStrings.Get(2639));
						attributes.Add("Value", ResourceStrings.Get(2640));
						addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
					}

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(2641));
					attributes.Add("Value", encodeText(participantSetting3, isHtmlEncode));
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(1629));
					attributes.Add("Value", participantSetting4);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					// Two steps up: from the extended-attribute container to Participant, then to
					// Participants.
					currentElement = currentElement.ParentNode;
					currentElement = currentElement.ParentNode;
				}
			}
			catch
			{
				throw;
			}

			// Applications
			currentElement = currentElement.ParentNode;
			// One step up from Participants reaches the process element, and Applications is added
			// as its child.
			currentElement = addXmlElement(document, currentElement, "Applications", null, null);

			try
			{
				processDS = filterData(processId, -1, -1);
				DVE = processDS.Tables[ResourceStrings.Get(57)].DefaultView.GetEnumerator();

				while (DVE.MoveNext())
				{
					DataRowView rowView = (DataRowView)DVE.Current;
					activityId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(1907), -1);
					string applicationName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2643));
					string applicationPrefix = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2224));
					string applicationDescription = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(66));
					string applicationType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(67));

					attributes.Clear();
					// The application Id joins prefix and name with the separator at resource 488.
					// An application-type activity builds its implementation Id the same way from
					// its own prefix and activity name, so the two match when the names agree.
					attributes.Add("Id", applicationPrefix + ResourceStrings.Get(488) + applicationName);
					currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(115), null, attributes);
					addXmlElement(document, currentElement, "Description", encodeText(applicationDescription, isHtmlEncode), null);

					try
					{
						detailsDS = filterData(processId, activityId);
						DVE2 = detailsDS.Tables[ResourceStrings.Get(2644)].DefaultView.GetEnumerator();
						// A parameter container is opened only when table 2644 of the
						// application's details has rows; isEmptyList remembers this so that the
						// closing step matches.
						isEmptyList = detailsDS.Tables[ResourceStrings.Get(2644)].DefaultView.Count == 0;
						if (!isEmptyList)
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2565), null, null);

						// Parameter positions are counted from 1 for each application in the
						// view's order, whereas formal parameters take their index from the row.
						parameterIndex = 0;
						while (DVE2.MoveNext())
						{
							detailRowView = (DataRowView)DVE2.Current;
							string parameterName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2350));
							string parameterMode = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(105));
							string parameterType = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2645));
							parameterIndex++;

							attributes.Clear();
							attributes.Add("Id", parameterName);
							attributes.Add(ResourceStrings.Get(2566), parameterIndex);
							attributes.Add(ResourceStrings.Get(2567), parameterMode);
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2568), null, attributes);

							if (parameterType == ResourceStrings.Get(1394))
							{
								attributes.Clear();
								attributes.Add("Id", ResourceStrings.Get(2543));
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
								addXmlElement(document, currentElement, ResourceStrings.Get(2570), null, attributes);
								currentElement = currentElement.ParentNode;
							}
							else
							{
								attributes.Clear();
								// A non-file parameter with no type gets the type mapped for the
								// code at resource 345.
								if (parameterType != null)
									attributes.Add(ResourceStrings.Get(122), DATA_TYPES[parameterType]);
								else
									attributes.Add(ResourceStrings.Get(122), DATA_TYPES[ResourceStrings.Get(345)]);
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(145), null, null);
								addXmlElement(document, currentElement, ResourceStrings.Get(2569), null, attributes);
								currentElement = currentElement.ParentNode;
							}

							currentElement = currentElement.ParentNode;
						}
					}
					catch
					{
						throw;
					}

					// Closes the parameter container only when it was opened; climbing without
					// that check would leave the cursor one level too high.
					if (!isEmptyList)
						currentElement = currentElement.ParentNode;

					currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(122));
					attributes.Add("Value", applicationType);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					attributes.Clear();
					attributes.Add("Name", ResourceStrings.Get(135));
					attributes.Add("Value", applicationPrefix);
					addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

					// Two steps up: from the extended-attribute container to the application
					// element, then to Applications.
					currentElement = currentElement.ParentNode;
					currentElement = currentElement.ParentNode;
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (processDS != null)
					processDS.Dispose();
			}

			// Activities
			currentElement = currentElement.ParentNode;
			// One step up from Applications reaches the process element, where the activities
			// container is added.
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2646), null, null);

			try
			{
				processDS = filterData(processId, -1, -1);
				DVE = processDS.Tables[ResourceStrings.Get(1554)].DefaultView.GetEnumerator();

				while (DVE.MoveNext())
				{
					DataRowView rowView = (DataRowView)DVE.Current;
					activityId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(1907), -1);
					referencedDataFieldId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2647), -1);
					string activityName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(62));
					string applicationPrefix = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2224));
					string activityDescription = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(66));
					string activityType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2327));
					string activityLimitUnit = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2516));
					int activityLimit = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2515), 0);
					string activityNotification = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2523));
					string subProcessName = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2357));
					int subProcessVersion = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2358), -1);
					string subProcessExecution = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2648));

					try
					{
						try
						{
							// An activity whose type equals resource 2356 calls a sub-process. Its
							// definition must be in table 2649 of GetSubProcess, and the version
							// number from that row selects the detail data. Other types ask for
							// details without sub-process arguments.
							if (activityType == ResourceStrings.Get(2356))
							{
								DataSet subProcessDS = new WorkflowDefinitionsManager(gs_databaseName).GetSubProcess(processId, activityId);
								if (subProcessDS.Tables[ResourceStrings.Get(2649)].Rows.Count == 0)
								{
									// A missing sub-process stops the whole export; the message
									// includes the name, and the version only when one was stored,
									// that is, not -1.
									throw new Exception(ResourceStrings.Get(2650) + subProcessName + (subProcessVersion != -1 ? ResourceStrings.Get(2651) + subProcessVersion : string.Empty) + ResourceStrings.Get(2652));
								}
								int subProcessVersionNumber = DataAccess.GetInt32FieldValue(subProcessDS.Tables[ResourceStrings.Get(2649)].Rows[0], ResourceStrings.Get(548), -1);
								subProcessDS.Dispose();
								detailsDS = filterData(processId, activityId, true, subProcessName, subProcessVersionNumber);
							}
							else
							{
								detailsDS = filterData(processId, activityId, false, string.Empty, -1);
							}

							attributes.Clear();
							attributes.Add("Id", activityName);
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2653), null, attributes);
							addXmlElement(document, currentElement, "Description", encodeText(activityDescription, isHtmlEncode), null);

							// The converted limit is written only when it is non-zero; the raw
							// stored limit and its unit are written again among the extended
							// attributes below.
							if (getLimitInUnit(activityLimit, activityLimitUnit) != 0)
							{
								addXmlElement(document, currentElement, ResourceStrings.Get(2556), Convert.ToString(getLimitInUnit(activityLimit, activityLimitUnit)), null);
							}

							// Implementation
							if (activityType == ResourceStrings.Get(2654) || activityType == ResourceStrings.Get(2356) || activityType == ResourceStrings.Get(2655))
							{
								// Implementation is written for three types only; every other type
								// goes straight on to the performer step with the cursor still on
								// the activity element.
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2656), null, null);

								if (activityType == ResourceStrings.Get(2654))
								{
									attributes.Clear();
									attributes.Add("Id", applicationPrefix + ResourceStrings.Get(488) + activityName);
									attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2654));
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2657), null, attributes);
								}
								else if (activityType == ResourceStrings.Get(2356))
								{
									attributes.Clear();
									attributes.Add("Id", subProcessName);
									attributes.Add(ResourceStrings.Get(2658), subProcessExecution);
									if (subProcessVersion != -1)
										attributes.Add(ResourceStrings.Get(1623), subProcessVersion);
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2659), null, attributes);
								}
								else if (activityType == ResourceStrings.Get(2655))
								{
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2660), null, null);
								}

								// Types other than resource 2655 write actual parameters from
								// table 2661 and parameter references from table 2670, each inside
								// a container opened only when its table has rows.
								if (activityType != ResourceStrings.Get(2655))
								{
									isEmptyList = detailsDS.Tables[ResourceStrings.Get(2661)].Rows.Count == 0;
									if (!isEmptyList)
									{
										currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2662), null, null);

										if (activityType == ResourceStrings.Get(2356))
										{
											DataView parameterView = detailsDS.Tables[ResourceStrings.Get(2661)].DefaultView;
											// Sub-process parameters are written in two passes,
											// one per row filter, so rows matching the first
											// filter come before those matching the second. A row
											// matching neither is left out and a row matching both
											// appears twice; the last filter stays set on the view
											// afterwards.
											foreach (string rowFilter in new string[] { ResourceStrings.Get(2663), ResourceStrings.Get(2664) })
											{
												parameterView.RowFilter = rowFilter;
												DVE2 = parameterView.GetEnumerator();
												while (DVE2.MoveNext())
												{
													detailRowView = (DataRowView)DVE2.Current;
													attributes.Clear();
													attributes.Add("Name", DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2350)));
													attributes.Add(ResourceStrings.Get(146), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(105)));
													// When the value type column equals resource 2665,
													// the parameter goes out as plain text from column
													// 2667; otherwise it goes into CDATA, from column
													// 2668 in this sub-process branch.
													if (DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1503)) == ResourceStrings.Get(2665))
														addXmlElement(document, currentElement, ResourceStrings.Get(2666), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2667)), attributes);
													else
														addXmlCDataElement(document, currentElement, ResourceStrings.Get(2666), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2668)), attributes);
												}
											}
										}
										else
										{
											DVE2 = detailsDS.Tables[ResourceStrings.Get(2661)].DefaultView.GetEnumerator();
											while (DVE2.MoveNext())
											{
												detailRowView = (DataRowView)DVE2.Current;
												attributes.Clear();
												// Outside the sub-process case an extra attribute is
												// added only when column 2669 has a value, and both
												// text forms read column 2667.
												if (DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2669)) != null)
													attributes.Add(ResourceStrings.Get(516), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2669)));
												if (DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1503)) == ResourceStrings.Get(2665))
													addXmlElement(document, currentElement, ResourceStrings.Get(2666), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2667)), attributes);
												else
													addXmlCDataElement(document, currentElement, ResourceStrings.Get(2666), DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2667)), attributes);
											}
										}
									}

									// Closing the actual-parameter container only when it was
									// opened keeps the cursor on the implementation child before
									// the reference container is considered.
									if (!isEmptyList)
										currentElement = currentElement.ParentNode;

									DVE2 = detailsDS.Tables[ResourceStrings.Get(2670)].DefaultView.GetEnumerator();
									isEmptyList = detailsDS.Tables[ResourceStrings.Get(2670)].DefaultView.Count == 0;
									if (!isEmptyList)
										currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

									while (DVE2.MoveNext())
									{
										detailRowView = (DataRowView)DVE2.Current;
										string parameterName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2350));
										int parameterValueId = DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(2671), -1);
										string parameterReference = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2672));
										string parameterText = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2215));

										attributes.Clear();
										attributes.Add("Name", ResourceStrings.Get(2673));
										attributes.Add("Value", parameterName);
										// A row with a value id writes its reference column as
										// plain text; a row without one, -1, writes its free text
										// inside CDATA.
										if (parameterValueId != -1)
											addXmlElement(document, currentElement, "ExtendedAttribute", parameterReference, attributes);
										else
											addXmlCDataElement(document, currentElement, "ExtendedAttribute", parameterText, attributes);
									}

									if (!isEmptyList)
										currentElement = currentElement.ParentNode;
								}

								// Two steps up: from the type-specific child, 2657, 2659 or 2660,
								// to the implementation element, then to the activity element.
								currentElement = currentElement.ParentNode.ParentNode;
							}

							// Performer
							if (activityType == ResourceStrings.Get(2654) || activityType == ResourceStrings.Get(2655))
							{
								// The performer name comes from the first row of table 234; no
								// row, or a null name, falls back to resource 2674. Sub-process
								// activities get neither a performer nor the empty element written
								// for the other types.
								if (detailsDS.Tables[ResourceStrings.Get(234)].DefaultView.Count > 0)
								{
									dataRow = detailsDS.Tables[ResourceStrings.Get(234)].Rows[0];
									tempValue = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(62));
									if (tempValue == null)
										tempValue = ResourceStrings.Get(2674);
								}
								else
								{
									tempValue = ResourceStrings.Get(2674);
								}
								addXmlElement(document, currentElement, ResourceStrings.Get(2675), tempValue, null);
							}
							else if (activityType != ResourceStrings.Get(2356))
							{
								addXmlElement(document, currentElement, ResourceStrings.Get(2676), null, null);
							}

							// Transition restrictions
							int incomingTransitionCount = getIncomingTransitionCount(processId, activityId);
							int outgoingTransitionCount = getOutgoingTransitionCount(processId, activityId);
							// Transition restrictions are written only when the activity has more
							// than one incoming or more than one outgoing transition.
							if (incomingTransitionCount > 1 || outgoingTransitionCount > 1)
							{
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2677), null, null);
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2678), null, null);

								attributes.Clear();
								// One type attribute serves both join and split: resource 2679
								// only for exactly two outgoing transitions with one of them
								// conditional, otherwise resource 163. Two outgoing with one
								// conditional gives 2679 and three outgoing gives 163; below two
								// outgoing, && stops early and the conditional count is never
								// queried.
								if (outgoingTransitionCount == 2 && getConditionalTransitionCount(processId, activityId) == 1)
									attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2679));
								else
									attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(163));

								if (incomingTransitionCount > 1)
								{
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2680), null, attributes);
									currentElement = currentElement.ParentNode;
								}

								if (outgoingTransitionCount > 1)
								{
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2681), null, attributes);
									currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2682), null, null);
									// The split lists one reference per row of table 2683, with
									// the transition id as Id (-1 when absent); the two steps that
									// follow climb from the reference container through the split
									// to the restriction element.
									DVE2 = detailsDS.Tables[ResourceStrings.Get(2683)].DefaultView.GetEnumerator();
									while (DVE2.MoveNext())
									{
										detailRowView = (DataRowView)DVE2.Current;
										string transitionReference = Convert.ToString(DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(2298), -1));
										attributes.Clear();
										attributes.Add("Id", transitionReference);
										addXmlElement(document, currentElement, ResourceStrings.Get(2684), null, attributes);
									}
									currentElement = currentElement.ParentNode.ParentNode;
								}

								// Two steps up: from the restriction element through its container
								// back to the activity element.
								currentElement = currentElement.ParentNode.ParentNode;
							}

							// Activity extended attributes
							currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

							// The activity's extended attributes come from the first row of table
							// 2685, so the detail data must hold that row; an empty table makes
							// Rows[0] throw and the export stops.
							dataRow = detailsDS.Tables[ResourceStrings.Get(2685)].Rows[0];
							string activitySetting1 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(1555));
							int linkedActivityId = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(2349), -1);
							int linkedDataFieldId = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(2686), -1);
							string activitySetting2 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2687));
							string activitySetting3 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2688));
							string activitySetting4 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2689));
							string activitySetting5 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2690));
							string activitySetting6 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2691));
							string activitySetting7 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2692));
							string activitySetting8 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(1777));
							int activityNumericSetting = DataAccess.GetInt32FieldValue(dataRow, ResourceStrings.Get(2693), -1);
							// As text this setting is never null, so it is always written; when
							// the reader falls back to its default it appears as -1.
							string activitySetting9 = activityNumericSetting.ToString();
							string activitySetting10 = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2694));
							string activityInstructions = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2520));
							string activityInstructionsUrl = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2521));
							string activityInstructionsTarget = DataAccess.GetStringFieldValue(dataRow, ResourceStrings.Get(2522));

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2695));
							attributes.Add("Value", activitySetting1);
							addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							if (linkedActivityId != -1)
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2696));
								attributes.Add("Value", getActivityName(processId, linkedActivityId));
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							if (linkedDataFieldId != -1)
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2697));
								attributes.Add("Value", getDataFieldName(linkedDataFieldId));
								// Reading back the Value just added acts as a null check: an entry
								// whose value is null is skipped, so a null data field name or a
								// setting with no value writes no ExtendedAttribute.
								if (attributes["Value"] != null)
									addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2698));
							attributes.Add("Value", activitySetting2);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2699));
							attributes.Add("Value", activitySetting3);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2700));
							attributes.Add("Value", activitySetting4);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2701));
							attributes.Add("Value", activitySetting5);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2702));
							attributes.Add("Value", activitySetting6);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2703));
							attributes.Add("Value", activitySetting7);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2609));
							attributes.Add("Value", activitySetting8);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							// This entry carries the raw stored limit, not the converted one. A
							// boxed number is never null, so the check that follows always passes,
							// and the entry is written whenever the limit is non-zero.
							if (activityLimit != 0)
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2556));
								attributes.Add("Value", activityLimit);
								if (attributes["Value"] != null)
									addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							// Uses the referenced data field read from the activity row; this has
							// to come before the actions loop, which overwrites
							// referencedDataFieldId with each action's own field.
							if (referencedDataFieldId != -1)
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2704));
								attributes.Add("Value", getDataFieldName(referencedDataFieldId));
								if (attributes["Value"] != null)
									addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2554));
							attributes.Add("Value", activityLimitUnit);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2705));
							attributes.Add("Value", activityNotification);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2706));
							attributes.Add("Value", activitySetting9);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2707));
							attributes.Add("Value", activitySetting10);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2708));
							// The instructions are written as element text, not as a Value
							// attribute, whenever they are non-null; the trimmed copy only feeds
							// that test, and the untrimmed text is what is written.
							tempValue = activityInstructions == null ? activityInstructions : activityInstructions.Trim();
							if (tempValue != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", activityInstructions, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2709));
							attributes.Add("Value", activityInstructionsUrl);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							attributes.Clear();
							attributes.Add("Name", ResourceStrings.Get(2710));
							attributes.Add("Value", activityInstructionsTarget);
							if (attributes["Value"] != null)
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

							// Layout information kept from the previously saved XPDL
							tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2711) + activityName + ResourceStrings.Get(2712), xmlNsManager);
							// Three layout entries for this activity are rebuilt from only the
							// Name and Value attributes of the stored nodes, not copied whole.
							// When absent, the first two are left out and the third gets a fixed
							// default.
							if (tempNode != null)
							{
								attributes.Clear();
								attributes.Add("Name", tempNode.Attributes["Name"].Value);
								attributes.Add("Value", tempNode.Attributes["Value"].Value);
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2711) + activityName + ResourceStrings.Get(2713), xmlNsManager);
							if (tempNode != null)
							{
								attributes.Clear();
								attributes.Add("Name", tempNode.Attributes["Name"].Value);
								attributes.Add("Value", tempNode.Attributes["Value"].Value);
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2711) + activityName + ResourceStrings.Get(2714), xmlNsManager);
							if (tempNode != null)
							{
								attributes.Clear();
								attributes.Add("Name", tempNode.Attributes["Name"].Value);
								attributes.Add("Value", tempNode.Attributes["Value"].Value);
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}
							else
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2715));
								attributes.Add("Value", ResourceStrings.Get(2716));
								addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
							}

							// Actions of the activity
							DVE2 = detailsDS.Tables[ResourceStrings.Get(2717)].DefaultView.GetEnumerator();
							// When the actions table has rows, an ExtendedAttribute wrapper and an
							// inner element carrying the schema URL are opened, and each action
							// becomes a child of the inner element.
							isEmptyList = detailsDS.Tables[ResourceStrings.Get(2717)].DefaultView.Count == 0;
							if (!isEmptyList)
							{
								attributes.Clear();
								attributes.Add("Name", ResourceStrings.Get(2718));
								currentElement = addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
								attributes.Clear();
								attributes.Add(ResourceStrings.Get(2618), engineXpdlSchemaUrl);
								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2718), null, attributes);
							}

							while (DVE2.MoveNext())
							{
								detailRowView = (DataRowView)DVE2.Current;
								string actionName = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2304));
								string actionValueType = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(1503));
								int actionParticipantId = DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(233), -1);
								int actionActivityId = DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(2719), -1);
								string actionTextValue = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2720));
								referencedDataFieldId = DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(1679), -1);
								int actionTargetDataFieldId = DataAccess.GetInt32FieldValue(detailRowView, ResourceStrings.Get(2721), -1);
								string actionExpression = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2722));
								string actionExpressionLanguage = DataAccess.GetStringFieldValue(detailRowView, ResourceStrings.Get(2723), ResourceStrings.Get(2724));

								attributes.Clear();
								attributes.Add(ResourceStrings.Get(2725), actionName);
								attributes.Add(ResourceStrings.Get(2726), actionValueType);
								// The action's target attribute depends on its value type: a
								// participant name, an activity name, a data field name or the
								// text value; any other type writes no target.
								if (actionValueType == ResourceStrings.Get(2727))
									attributes.Add(ResourceStrings.Get(2728), getParticipantName(actionParticipantId));
								else if (actionValueType == ResourceStrings.Get(2729))
									attributes.Add(ResourceStrings.Get(2728), getActivityName(processId, actionActivityId));
								else if (actionValueType == ResourceStrings.Get(2665))
									attributes.Add(ResourceStrings.Get(2728), getDataFieldName(referencedDataFieldId));
								else if (actionValueType == ResourceStrings.Get(2720))
									attributes.Add(ResourceStrings.Get(2728), actionTextValue);

								if (actionTargetDataFieldId != -1)
									attributes.Add(ResourceStrings.Get(2730), getDataFieldName(actionTargetDataFieldId));

								currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2731), null, attributes);

								if (actionExpression != null)
								{
									attributes.Clear();
									attributes.Add(ResourceStrings.Get(516), actionExpressionLanguage);
									addXmlCDataElement(document, currentElement, ResourceStrings.Get(2732), actionExpression, attributes);
								}

								currentElement = currentElement.ParentNode;
							}

							// Closes the inner actions element and its wrapper, but only when they
							// were opened.
							if (!isEmptyList)
								currentElement = currentElement.ParentNode.ParentNode;

							// Two steps up: from the extended-attribute container to the activity
							// element, then to the activities container for the next row.
							currentElement = currentElement.ParentNode;
							currentElement = currentElement.ParentNode;
						}
						catch (Exception e)
						{
							throw e;
						}
					}
					finally
					{
						// Runs for every activity, also when an exception leaves the block, so
						// each activity's details are disposed before the next are fetched.
						if (detailsDS != null)
							detailsDS.Dispose();
					}
				}

				// End activity
				attributes.Clear();
				// After the stored activities a fixed end activity is appended with Id 2733, the
				// same empty 2676 element used for activities without a performer, and a join
				// restriction; transitions with no target point at this Id.
				attributes.Add("Id", ResourceStrings.Get(2733));
				currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2653), null, attributes);
				addXmlElement(document, currentElement, ResourceStrings.Get(2676), null, null);
				currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2677), null, null);
				currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2678), null, null);
				attributes.Clear();
				attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2679));
				addXmlElement(document, currentElement, ResourceStrings.Get(2680), null, attributes);
				currentElement = currentElement.ParentNode.ParentNode;

				// A matching stored layout node is copied under the end activity element, where
				// the cursor stands after the two-step climb above.
				tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2734), xmlNsManager);
				if (tempNode != null)
					currentElement.AppendChild(document.ImportNode(tempNode, true));

				// Back on the activities container; the next block climbs on to the process
				// element.
				currentElement = currentElement.ParentNode;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (processDS != null)
					processDS.Dispose();
			}

			// Transitions
			currentElement = currentElement.ParentNode;
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2735), null, null);

			try
			{
				// One transition element is written per row of table 2112 from getTransitions,
				// with its id (0 when absent), source name and target name.
				processDS = getTransitions(processId);
				DVE = processDS.Tables[ResourceStrings.Get(2112)].DefaultView.GetEnumerator();

				while (DVE.MoveNext())
				{
					DataRowView rowView = (DataRowView)DVE.Current;
					int transitionId = DataAccess.GetInt32FieldValue(rowView, ResourceStrings.Get(2298), 0);
					string transitionFrom = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(62));
					string transitionTo = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2736));
					string conditionExpression = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2722));
					string conditionLanguage = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2723), ResourceStrings.Get(2724));
					string conditionType = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2737));
					string conditionValue = DataAccess.GetStringFieldValue(rowView, ResourceStrings.Get(2738));

					attributes.Clear();
					attributes.Add("Id", transitionId);
					attributes.Add(ResourceStrings.Get(2739), transitionFrom);
					// A null target becomes the end activity's Id, so that transition connects to
					// the activity appended above.
					attributes.Add(ResourceStrings.Get(2728), transitionTo != null ? transitionTo : ResourceStrings.Get(2733));
					currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2740), null, attributes);

					// The condition depends on its type: the expression type writes the expression
					// in CDATA with its language, resource 2724 when none is stored; two types
					// write an empty element with the type only; resource 2742 writes the
					// condition value as text. Any other type, or none, writes no condition.
					if (conditionType != null)
					{
						if (conditionType == ResourceStrings.Get(2722))
						{
							attributes.Clear();
							attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2722));
							attributes.Add(ResourceStrings.Get(516), conditionLanguage);
							addXmlCDataElement(document, currentElement, ResourceStrings.Get(2732), conditionExpression, attributes);
						}
						else if (conditionType == ResourceStrings.Get(2741))
						{
							attributes.Clear();
							attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2741));
							addXmlElement(document, currentElement, ResourceStrings.Get(2732), null, attributes);
						}
						else if (conditionType == ResourceStrings.Get(2742))
						{
							attributes.Clear();
							attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2742));
							// The extra attribute is added only when the condition value equals
							// resource 2743 and an expression exists; three known expressions map
							// to three targets, and any other expression writes an empty string.
							if (conditionValue == ResourceStrings.Get(2743) && conditionExpression != null)
							{
								string conditionTarget = "";
								if (conditionExpression == ResourceStrings.Get(2744))
									conditionTarget = ResourceStrings.Get(2745);
								else if (conditionExpression == ResourceStrings.Get(2746))
									conditionTarget = ResourceStrings.Get(2747);
								else if (conditionExpression == ResourceStrings.Get(2748))
									conditionTarget = ResourceStrings.Get(2749);
								attributes.Add(ResourceStrings.Get(2750), conditionTarget);
							}
							addXmlElement(document, currentElement, ResourceStrings.Get(2732), conditionValue, attributes);
						}
						else if (conditionType == ResourceStrings.Get(2751))
						{
							attributes.Clear();
							attributes.Add(ResourceStrings.Get(122), ResourceStrings.Get(2751));
							addXmlElement(document, currentElement, ResourceStrings.Get(2732), null, attributes);
						}
					}

					// The stored layout node for a transition is found by id, source and target
					// together, with the same end-activity substitution for a null target, and is
					// deep-copied into the transition.
					tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2752) + transitionId + ResourceStrings.Get(2753) + transitionFrom + ResourceStrings.Get(2754) + (transitionTo == null ? ResourceStrings.Get(2733) : transitionTo) + ResourceStrings.Get(2755), xmlNsManager);
					if (tempNode != null)
						currentElement.AppendChild(document.ImportNode(tempNode, true));

					// Closes the transition; after the loop the cursor is on the transitions
					// container.
					currentElement = currentElement.ParentNode;
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (processDS != null)
					processDS.Dispose();
			}

			// Process extended attributes
			currentElement = currentElement.ParentNode;
			// One step up from the transitions container reaches the process element, where the
			// process-level extended attributes are written.
			currentElement = addXmlElement(document, currentElement, ResourceStrings.Get(2601), null, null);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2708));
			// Process instructions are written as element text, and the URL and target as Value
			// attributes, each only when non-null; the entries after the category list have no
			// null check.
			if (processInstructions != null)
				addXmlElement(document, currentElement, "ExtendedAttribute", processInstructions, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2709));
			attributes.Add("Value", processInstructionsUrl);
			if (processInstructionsUrl != null)
				addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2710));
			attributes.Add("Value", processInstructionsTarget);
			if (processInstructionsTarget != null)
				addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			try
			{
				processDS = processReportsRequest.GetProcessCategories(processId);
				DVE = processDS.Tables[ResourceStrings.Get(286)].DefaultView.GetEnumerator();
				// Category names are appended with the separator at resource 265, and the last
				// character is trimmed after the data set is disposed, giving the same delimited
				// form as the participant member lists.
				listBuilder = new StringBuilder();

				while (DVE.MoveNext())
				{
					categoryName = DataAccess.GetStringFieldValue((DataRowView)DVE.Current, "Name");
					listBuilder.Append(categoryName + ResourceStrings.Get(265));
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (processDS != null)
					processDS.Dispose();
			}

			if (listBuilder.Length != 0)
				listBuilder.Remove(listBuilder.Length - 1, 1);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2756));
			attributes.Add("Value", listBuilder.ToString());
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2757));
			attributes.Add("Value", processArchiving);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2758));
			attributes.Add("Value", processOwner);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2759));
			attributes.Add("Value", processPublished);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2705));
			attributes.Add("Value", processNotification);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2760));
			attributes.Add("Value", isSubProcess);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			attributes.Clear();
			attributes.Add("Name", ResourceStrings.Get(2761));
			attributes.Add("Value", processSecurity);
			addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);

			// Layout information kept from the previously saved XPDL
			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2762), xmlNsManager);
			// Process-level layout nodes from the stored XPDL are deep-copied when present: seven
			// single lookups and one that copies every match, none of them with a default.
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2763), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2764), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2765), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2766), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2767), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2768), xmlNsManager);
			if (tempNode != null)
				currentElement.AppendChild(document.ImportNode(tempNode, true));

			tempNodeList = tempDocument.SelectNodes(ResourceStrings.Get(2769), xmlNsManager);
			if (tempNodeList != null)
			{
				foreach (XmlNode importedNode in tempNodeList)
				{
					currentElement.AppendChild(document.ImportNode(importedNode, true));
				}
			}

			// This last lookup does have a default: when it is absent, an entry with Value 159 and
			// an extra attribute at resource 2772 is written instead.
			tempNode = tempDocument.SelectSingleNode(ResourceStrings.Get(2770), xmlNsManager);
			if (tempNode != null)
			{
				currentElement.AppendChild(document.ImportNode(tempNode, true));
			}
			else
			{
				attributes.Clear();
				attributes.Add("Name", ResourceStrings.Get(2771));
				attributes.Add("Value", ResourceStrings.Get(159));
				attributes.Add(ResourceStrings.Get(2772), ResourceStrings.Get(841));
				addXmlElement(document, currentElement, "ExtendedAttribute", null, attributes);
			}

			// Back on the process element once the container is closed; no further elements are
			// added.
			currentElement = currentElement.ParentNode;

			// The finished document, with the declaration inserted at the start, is returned as
			// indented text through Helper.
			return Helper.GetIndentedXMLString(document);
		}

		#endregion ExportProcessToXPDL

		#endregion Routines to Export as XPDL
	}
}
