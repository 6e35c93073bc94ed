/*
 * Design-time data access for the variables ("process data") of a workflow process. It reads and
 * writes the tables that hold a data item's definition, its link to a process, its default dataset
 * and that dataset's values, and the participants allowed to see it. It also lists the element
 * paths of an XML file held in a data item. All SQL goes through one shared DataAccess. Writing
 * methods open their own transaction only when none is active, so calls made inside another
 * method, or inside a caller's transaction, commit or roll back as one unit. The remaining methods
 * are read-only lookups.
 */
namespace Selnotec.Workflow.Processes.Design {
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Xml;
    using Selnotec.My.Collections;
    using Selnotec.My.Data;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Processes.Runtime;

    /// <summary>
    /// Holds no state besides the DataAccess, so one instance can serve many calls as long as they
    /// share that object's connection and transaction state.
    /// </summary>
    public class ProcessDataManager {

        /// <summary>
        /// Shared by every method. Its IsActiveTransaction flag decides whether a method starts its
        /// own transaction or joins the caller's.
        /// </summary>
        private readonly DataAccess myDataAccess;

        #region Private methods

        /// <summary>
        /// Returns a DataSet with one XML_FIELDS row per element path found below the node chosen
        /// by xpath. The XML comes either from a file on disk or from the VALUE_FILE_CONTENT
        /// column, depending on where the dataset keeps its content. Missing content, a non-.xml
        /// file or a missing node all give the same empty table, so callers can bind the result
        /// without null checks.
        /// </summary>
        public DataSet GetXmlFields(Hashtable namespaces, Hashtable excludedNodes, string xpath, bool excludeRootNode, int workflowDataSetId, Selnotec.Workflow.Engine.Settings settings) {
            var dataManager = new WorkflowDataManager(settings, this.myDataAccess);
            // IsDataSetFileStoreInDatabase is true only for FILE datasets flagged STOREINDB='Y'.
            // Every other dataset, including non-FILE ones, goes down the file-path branch.
            if (this.IsDataSetFileStoreInDatabase(workflowDataSetId) == false) {
                //It is a file datatype
                var filePath = dataManager.GetWorkflowDataFilePath(workflowDataSetId, true);
                return ProcessDataManager.HelperXmlGetFormFields(namespaces, excludedNodes, xpath, excludeRootNode, filePath);
            }
            // Only the content column is requested. A DBNull content leaves byteArray null, which
            // the byte[] overload turns into the empty table.
            var dataRow = dataManager.GetWorkflowDataValue(workflowDataSetId, new string[] {"VALUE_FILE_CONTENT"});
            byte[] byteArray = null;
            if (dataRow["VALUE_FILE_CONTENT"] != DBNull.Value)
                byteArray = (byte[]) dataRow["VALUE_FILE_CONTENT"];

            return ProcessDataManager.HelperXmlGetFormFields(namespaces, excludedNodes, xpath, excludeRootNode, byteArray);
        }

        /// <summary>
        /// Builds the result shape shared by every exit of the XML helpers: one XML_FIELDS table
        /// with four string columns. Only FIELD_NAME and FIELD_DATATYPE are filled later; the
        /// description and default value stay DBNull.
        /// </summary>
        private static DataSet HelperXmlGetEmptyFormFields() {
            var dataSet = new DataSet {
                Tables = {"XML_FIELDS"}
            };
            dataSet.Tables["XML_FIELDS"].Columns.Add("FIELD_NAME", typeof(string));
            dataSet.Tables["XML_FIELDS"].Columns.Add("FIELD_DATATYPE", typeof(string));
            dataSet.Tables["XML_FIELDS"].Columns.Add("FIELD_DESCRIPTION", typeof(string));
            dataSet.Tables["XML_FIELDS"].Columns.Add("FIELD_DEFAULT_VALUE", typeof(string));
            return dataSet;
        }

        /// <summary>
        /// File-based entry point. It reads the whole file into memory and hands it to the byte[]
        /// overload, so both storage modes share one parser and one path builder.
        /// </summary>
        private static DataSet HelperXmlGetFormFields(Hashtable namespaces, Hashtable excludedNodes, string xpath,
            bool excludeRootNode, string filePath) {
            // A null path and a path that does not exist both give an empty table rather than an
            // exception.
            if (filePath == null || File.Exists(filePath) == false)
                return ProcessDataManager.HelperXmlGetEmptyFormFields();
            // The extension check ignores case, so "Form.XML" is accepted and "form.xsd" returns
            // the empty table without the file being opened.
            if (String.Equals(Path.GetExtension(filePath), ".xml", StringComparison.OrdinalIgnoreCase) == false)
                return ProcessDataManager.HelperXmlGetEmptyFormFields();
            // The stream is closed right after the read. If the read throws, the exception goes up
            // to the caller.
            var fileStreamXmlFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            var byteArray = Helper.StreamToByteArray(fileStreamXmlFile, 65536);
            fileStreamXmlFile.Close();
            return ProcessDataManager.HelperXmlGetFormFields(namespaces, excludedNodes, xpath, excludeRootNode, byteArray);
        }

        /// <summary>
        /// Parses the bytes, selects the start node with xpath, collects its element paths through
        /// HelperXmlExtractNodes, then turns each path into a field name. A malformed document
        /// makes Load throw an XmlException, which is not caught here.
        /// </summary>
        private static DataSet HelperXmlGetFormFields(Hashtable namespaces, Hashtable excludedNodes, string xpath,
            bool excludeRootNode, byte[] fileContent) {

            var xmlDocument = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external DTDs or entities referenced by
            // the document while loading it.
            xmlDocument.XmlResolver = null;
            var itemList = new ArrayList();
            var dataSetFormFields = ProcessDataManager.HelperXmlGetEmptyFormFields();
            // Null and zero-length content both return the empty schema before any parsing is
            // tried.
            if (fileContent == null)
                return dataSetFormFields;
            if (fileContent.Length == 0)
                return dataSetFormFields;
            Stream mstrXmlContent = new MemoryStream(fileContent);
            xmlDocument.Load(mstrXmlContent);
            mstrXmlContent.Close();
            mstrXmlContent.Dispose();
            // Each key of namespaces is a prefix and its value the URI. Prefixes used in xpath
            // must be registered here or SelectSingleNode throws for an undefined prefix.
            XmlNamespaceManager nameSpaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            foreach (String ns in namespaces.Keys) {
                nameSpaceManager.AddNamespace(ns, namespaces[ns].ToString());
            }
            // A document with no root element, or an xpath matching nothing, leaves itemList empty
            // and produces a table with no rows.
            if (xmlDocument.DocumentElement != null) {
                var node = xmlDocument.SelectSingleNode(xpath, nameSpaceManager);
                if (node != null) {
                    // The walk starts with an empty path, so returned paths are relative to the
                    // selected node. Attributes are not collected on this call because false is
                    // passed.
                    itemList = ProcessDataManager.HelperXmlExtractNodes(itemList, node, excludedNodes, "", excludeRootNode, false);
                }
            }
            // Worked example: for <r><a>x</a><b/><b/></r> with r selected and excludeRootNode
            // false, the walk yields "", "/a", "/b[1]", "/b[2]". The empty entry is skipped, and
            // the others become field names "a", "b1" and "b2".
            foreach (Object item in itemList) {
                var dataRow = dataSetFormFields.Tables["XML_FIELDS"].NewRow();
                var itemValue = item.ToString();
                // The empty path stands for the start node itself. The row made just above is
                // dropped without being added to the table.
                if (itemValue.Length == 0)
                    continue;
                // Drops the leading "/" and then every bracket, so positional indexes fold into
                // the name: "/b[2]" becomes "b2", and "/a/c[1]" becomes "a/c1".
                itemValue = itemValue.Substring(1, itemValue.Length - 1);
                itemValue = itemValue.Replace("[", string.Empty);
                itemValue = itemValue.Replace("]", string.Empty);
                dataRow["FIELD_NAME"] = itemValue;
                // Every extracted field is typed TEXT. No type is inferred from the XML content.
                dataRow["FIELD_DATATYPE"] = "TEXT";
                dataSetFormFields.Tables["XML_FIELDS"].Rows.Add(dataRow);
            }
            return dataSetFormFields;
        }

        /// <summary>
        /// Recursive depth-first walk that appends slash-separated paths to itemList and returns
        /// that same list. Repeated sibling element names get 1-based positional indexes such as
        /// "/item[1]" and "/item[2]". With excludeRootNode true, a node is listed only if it has a
        /// text or CDATA child or has no children at all, so only leaf-like elements appear.
        /// Mixed-content nodes are listed at most once because of rootNodeAdded.
        /// </summary>
        private static ArrayList HelperXmlExtractNodes(ArrayList itemList, XmlNode rootNode, Hashtable excludedNodes,
            string pathToThisNode, bool excludeRootNode, bool extractAttributes) {
            var rootNodeAdded = false;
            var foundSiblings = new Hashtable ();
            var indexList = new Hashtable();
            // When excludeRootNode is false, every visited node, including the start node with an
            // empty path, is listed before its children.
            if (excludeRootNode == false) {
                itemList.Add(pathToThisNode);
                rootNodeAdded = true;
            }
            // Attribute paths follow their owner's path and come before any child paths.
            if (extractAttributes && rootNode.Attributes != null) {
                if (rootNode.Attributes.Count.Equals(0) == false) {
                    itemList = ProcessDataManager.HelperXmlExtractAttributes(itemList, rootNode, pathToThisNode);
                }
            }
            // First pass: count the elements by name. Only element nodes can push a count above 1.
            // Other node kinds such as "#text" are recorded once and never incremented, so they
            // never get an index.
            if (rootNode.HasChildNodes) {
                // This counting runs before the exclusion check, so an excluded sibling still
                // makes its same-named siblings indexed.
                foreach (XmlNode xmlChildNode in rootNode.ChildNodes) {
                    if (xmlChildNode.NodeType == XmlNodeType.Element && foundSiblings.Contains(xmlChildNode.Name)) {
                        foundSiblings[xmlChildNode.Name] = ((int) foundSiblings[xmlChildNode.Name] + 1);
                    } else if (!foundSiblings.Contains(xmlChildNode.Name))
                        foundSiblings.Add(xmlChildNode.Name, 1);
                }
                // Only names seen more than once get an index counter, starting at 1. Unique names
                // keep a plain "/name" step.
                foreach (String nodeName in foundSiblings.Keys) {
                    if ((int) foundSiblings[nodeName] != 1) {
                        indexList.Add(nodeName, 1);
                    }
                }
                // Second pass, in document order, so indexes match XPath positions: the third <b>
                // gets [3] whether or not other siblings come between.
                foreach (XmlNode xmlChildNode in rootNode.ChildNodes) {
                    // Names are upper-cased before the lookup, so the keys in excludedNodes must
                    // be stored upper-case for exclusion to match.
                    if (excludedNodes.Contains(xmlChildNode.Name.ToUpper()) == false) {
                        switch (xmlChildNode.NodeType) {
                            case XmlNodeType.Element:
                                // The counter moves on after each repeated sibling, so the next
                                // one with that name gets the next index.
                                if (indexList.Contains(xmlChildNode.Name)) {
                                    itemList = ProcessDataManager.HelperXmlExtractNodes(itemList, xmlChildNode, excludedNodes, 
                                        String.Format("{0}/{1}[{2}]", pathToThisNode, xmlChildNode.Name, indexList[xmlChildNode.Name]), excludeRootNode, extractAttributes);
                                    indexList[xmlChildNode.Name] = ((int) indexList[xmlChildNode.Name] + 1);
                                } else {
                                    itemList = ProcessDataManager.HelperXmlExtractNodes(itemList, xmlChildNode, excludedNodes, 
                                        pathToThisNode + "/" + xmlChildNode.Name, excludeRootNode, extractAttributes);
                                }
                                break;
                            // A text or CDATA child marks its parent as a field holding a value.
                            // With excludeRootNode true, this is the only way a non-empty element
                            // gets listed.
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA: {
                                if (rootNodeAdded == false) {
                                    itemList.Add(pathToThisNode);
                                    rootNodeAdded = true;
                                }
                                break;
                            }
                        }
                    }
                }
            } else {
                // A childless node is always listed once. If it was already added at the top, it
                // is not added a second time.
                if (rootNodeAdded)
                    return itemList;
                itemList.Add(pathToThisNode);
            }
            return itemList;
        }

        private static ArrayList HelperXmlExtractAttributes(ArrayList itemList, XmlNode rootNode,
            string pathToThisNode) {
            if (rootNode.Attributes == null)
                return itemList;
            foreach (XmlAttribute xmlAttribute in rootNode.Attributes) {
                itemList.Add(pathToThisNode + "/@" + xmlAttribute.Name);
            }
            return itemList;
        }

        /// <summary>
        /// Adds one participant restriction row for a process data item. Within
        /// UpdateRestrictParticipant it joins that method's transaction and commits nothing itself.
        /// </summary>
        private void InsertRestrictParticipant(int processId, int processDataId, int participantId) {
            DbDataAdapter dbDataAdapter = null;
            DataSet dataSet = null;
            // True when no transaction is active yet. Only then does this method own the
            // transaction, so only then does it commit or roll back. A caller's transaction is
            // left for the caller to finish.
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                // Loads the restriction table's columns with no rows, so the new row gets the
                // right schema. The new row is in Added state, so ExecuteUpdates sends it as an
                // insert.
                dataSet = this.GetEmptyRestrictParticipants();
                var dataRow = dataSet.Tables[0].NewRow();
                dataRow["ID_PROCESS"] = processId;
                dataRow["ID_RELDATA"] = processDataId;
                dataRow["ID_PARTICIPANT"] = participantId;
                dataSet.Tables[0].Rows.Add(dataRow);

                // The select names all three key columns and its parameters. CreateAdapter builds
                // the adapter used to write the row from this command.
                var dbCommand =
                    "SELECT ID_PROCESS, ID_RELDATA, ID_PARTICIPANT FROM WFPROCESS_RELDATA_RESTRICT WHERE ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA AND ID_PARTICIPANT=@ID_PARTICIPANT";
                dbDataAdapter = this.myDataAccess.CreateAdapter(dbCommand, true);
                // If the row already exists, the database error goes to the catch block. The catch
                // rolls back only a transaction this method opened, then rethrows.
                this.myDataAccess.ExecuteUpdates(dbDataAdapter, dataSet, "WFPROCESS_RELDATA_RESTRICT");

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                // Rollback happens only for a transaction started here. Inside a caller's
                // transaction, the rethrown exception leaves the rollback decision to that caller.
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            } finally {
                if ((dbDataAdapter != null)) {
                    dbDataAdapter.Dispose();
                }
                if ((dataSet != null)) {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the restriction row matching process, data item and participant. The row is
        /// loaded first and marked Deleted, so ExecuteUpdates runs the parameterized delete through
        /// the delete adapter.
        /// </summary>
        private void DeleteRestrictParticipant(int processId, int processDataId, int participantId) {
            DbDataAdapter dbDataAdapter = null;
            DataSet dataSet = null;
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                var dbCommand =
                    "DELETE FROM WFPROCESS_RELDATA_RESTRICT WHERE ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA AND ID_PARTICIPANT=@ID_PARTICIPANT";
                // The three criteria match the delete command's parameters. They select the row
                // that will be marked for deletion.
                var filterCriterias = new FilterCriteriaCollection();
                filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
                filterCriterias.Add(new FilterCriteria("ID_RELDATA", processDataId, ComparisonOperators.Equal));
                filterCriterias.Add(new FilterCriteria("ID_PARTICIPANT", participantId, ComparisonOperators.Equal));
                dbDataAdapter = this.myDataAccess.CreateDeleteAdapter(dbCommand);
                dataSet = GetRestrictParticipants(null, null, filterCriterias);
                // Only the first matching row is marked. When nothing matches, the dataset has no
                // changes, so nothing is deleted and no error is raised.
                if (dataSet.Tables[0].Rows.Count > 0) {
                    dataSet.Tables[0].Rows[0].Delete();
                }
                this.myDataAccess.ExecuteUpdates(dbDataAdapter, dataSet, "WFPROCESS_RELDATA_RESTRICT");

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            } finally {
                if ((dbDataAdapter != null)) {
                    dbDataAdapter.Dispose();
                }
                if ((dataSet != null)) {
                    dataSet.Dispose();
                }
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Deletes a data item from a process: its default workflow dataset first, then its
        /// WFRELDATA row, all in one transaction that is owned here or joined from the caller.
        /// </summary>
        public void DeleteProcessData(int processDataId, int processId,Selnotec.Workflow.Engine.Settings settings) {
            DataSet dataSet = null;
            DbDataAdapter dbDataAdapter = null;
            var parameters = new Hashtable();
            // DeleteWorkflowData runs on the same DataAccess. If this method opened the
            // transaction, that deletion is committed or rolled back together with the WFRELDATA
            // delete.
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                // Delete workflow dataset value: do not need to do it here, there is a cascade deletion set on SQL Server
                // so the deletion of a dataset will force a deletion of all its values 

                // WFDATASET workflow dataset
                parameters.Add("@ID_RELDATA", processDataId);
                parameters.Add("@ID_PROCESS", processId);
                var sql = "SELECT ID_DATASET_DEFAULT FROM WFPROCESS_RELDATA WHERE ID_RELDATA=@ID_RELDATA AND ID_PROCESS=@ID_PROCESS";
                // A missing link row gives -1, which is then passed to DeleteWorkflowData as the
                // dataset id.
                int workflowDatasetId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(sql, parameters), -1);
                // The WFRELDATA row is loaded before the dataset is deleted. That query
                // inner-joins WFDATASET through ID_DATASET_DEFAULT, so after the dataset is gone
                // it would find no row and nothing would be deleted below.
                dataSet = this.GetProcessData(processDataId, new string[] {"ID_RELDATA"});
                WorkflowDataManager workflowdDataManager = new WorkflowDataManager(settings, myDataAccess);
                workflowdDataManager.DeleteWorkflowData(workflowDatasetId);
                // WFRELDATA process data

                sql = "DELETE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
                // Marking the loaded row Deleted lets ExecuteUpdates send this DELETE with
                // ID_RELDATA taken from the row. If no row was loaded, no WFRELDATA delete is
                // sent.
                dbDataAdapter = this.myDataAccess.CreateDeleteAdapter(sql);
                if (dataSet.Tables[0].Rows.Count > 0) {
                    dataSet.Tables[0].Rows[0].Delete();
                }
                this.myDataAccess.ExecuteUpdates(dbDataAdapter, dataSet, "WFRELDATA");

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            } finally {
                if ((dataSet != null)) {
                    dataSet.Dispose();
                }
                if ((dbDataAdapter != null)) {
                    dbDataAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Moves one data item up or down in a process's display order. ReOrderColumn first runs on
        /// the DISP_ORDER values of the rows in dataSetProcessData. MoveRow then moves the row with
        /// the given identifier inside the set chosen by filterCriterias and sortColumns. Both
        /// steps share one transaction.
        /// </summary>
        public void MoveProcessDataDisplayOrder(int identifier, RowMoveAction moveAction, KeyedList sortColumns,
             FilterCriteriaCollection filterCriterias, DataSet dataSetProcessData) {
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                // These two calls run in this order, so MoveRow works on the DISP_ORDER values
                // that ReOrderColumn left.
                this.myDataAccess.ReOrderColumn("DISP_ORDER", new []{"ID_RELDATA"}, "WFPROCESS_RELDATA", dataSetProcessData);
                // WFPROCESS_RELDATA rows are keyed by ID_RELDATA and ID_PROCESS together, so both
                // key columns are given to MoveRow.
                this.myDataAccess.MoveRow(identifier, moveAction, "DISP_ORDER", new []{"ID_RELDATA", "ID_PROCESS"}, "WFPROCESS_RELDATA", filterCriterias, sortColumns, false);

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw; 
            }
        }

        /// <summary>
        /// Rencalcule de l'ordre d'afichage 
        /// </summary>
        /// <param name="processId">Id of the process</param>
        /// <param name="userLanguageCode">Language of the user (for the select)</param>
        /// <remarks>
        /// Methode creee pour corriger un bug lors de la copie de dossiers au niveau de l'ordre d'affichage, qui deconnait totalement le tri
        /// sachant que ce cas est tres rare, mais preferable
        /// </remarks>
        public void ReOrderProcessData(int processId,string userLanguageCode) {

            // Reads every data item of the process sorted by DISP_ORDER ascending, then hands that
            // set to ReOrderColumn. The rows therefore reach it in their current display order.
            var filterCriteria = new FilterCriteriaCollection();
            filterCriteria.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
            var sortColumns = new KeyedList {
                {"DISP_ORDER", "ASC"}
            };
            // Page number and page size 0 are not -1, so the paged ExecuteQuery overload is used
            // with those values. No transaction is opened here.
            var dataSet = this.GetProcessData(0, 0, new string[] { "ID_RELDATA", "NAME", "DESCRIPTION", "ID_DATASET_DEFAULT", "DISP_ORDER", "DIRECTION", "DATATYPE_DESCRIPTION" }, sortColumns, filterCriteria, userLanguageCode);
            this.myDataAccess.ReOrderColumn("DISP_ORDER", new[] { "ID_RELDATA" }, "WFPROCESS_RELDATA", dataSet);
            dataSet.Dispose();
        }

        /// <summary>
        /// Saves a dataset shaped like the one from GetProcessData(int). Each table name maps to an
        /// adapter built from a select of the columns to write, and ExecuteUpdates applies the
        /// changed rows of each table.
        /// </summary>
        public void UpdateProcessData(DataSet dataSetProcessData) {
            KeyedList keyedList = null;
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                // Keys in keyedList must equal the table names in dataSetProcessData, because
                // ExecuteUpdates pairs each adapter with its table by that name.
                keyedList = new KeyedList();
                var sqlSelect =
                    "SELECT ID_RELDATA, NAME, DESCRIPTION, ID_PROCESS, ID_DATATYPE, FORMAT_STRING, " +
                    "FORMAT_CULTURE, FORMAT_PRECISION, FORMAT_TIMEZONE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
                keyedList.Add("WFRELDATA", myDataAccess.CreateAdapter(sqlSelect, true));

                sqlSelect =
                    "SELECT ID_DATASET, ID_DATATYPE, DATE_CREATION, DATE_UPDATE, RUNTIME, STOREINDB FROM WFDATASET WHERE WFDATASET.ID_DATASET=@ID_DATASET";
                keyedList.Add("WFDATASET", myDataAccess.CreateAdapter(sqlSelect, true));

                sqlSelect =
                    "SELECT ID_PROCESS, ID_RELDATA, ID_DATASET_DEFAULT, DIRECTION, RESTRICT_ALL, " +
                    "DISP_ORDER, DISP_HOME, DISP_LIST, DISP_SEARCH, DISP_SIZE, READ_ONLY, VISIBLE FROM WFPROCESS_RELDATA " +
                    "WHERE WFPROCESS_RELDATA.ID_RELDATA=@ID_RELDATA " +
                    "  AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
                keyedList.Add("WFPROCESS_RELDATA", myDataAccess.CreateAdapter(sqlSelect, true));
                // Optional, update dataset values
                if (dataSetProcessData.Tables.Contains("WFDATASET_VALUE") &&
                    dataSetProcessData.Tables["WFDATASET_VALUE"].Rows.Count > 0) {
                    // The WFDATASET_VALUE adapter is added only when that table exists and has
                    // rows. A dataset without values therefore never touches WFDATASET_VALUE.
                    sqlSelect =
                        "SELECT ID_DATASET, NUM_VALUE, VALUE_TEXT, VALUE_DATETIME, VALUE_NUMERIC, VALUE_FILE_NAME, " +
                        "VALUE_FILE_SIZE, VALUE_FILE_CONTENTTYPE, VALUE_FILE_DESCRIPTION, VALUE_FILE_ORIGINALPATH, " +
                        "VALUE_FILE_DATELASTMODIFIED, VALUE_FILE_CONTENT FROM WFDATASET_VALUE " +
                        "WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET";
                    keyedList.Add("WFDATASET_VALUE", myDataAccess.CreateAdapter(sqlSelect, true));
                }
                this.myDataAccess.ExecuteUpdates(keyedList, dataSetProcessData);

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            } finally {
                // Every adapter made so far is disposed, whether the update succeeded or threw.
                if (keyedList != null) {
                    foreach (DbDataAdapter Adapter in keyedList.Values) {
                        Adapter.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Stamps a process as modified: DATE_UPDATE is set to the current UTC time and
        /// ID_USER_UPDATE to the given user's id, then the row is written back.
        /// </summary>
        public void UpdateProcessDate(int processId, WorkflowUserIdentity currentUserIdentity) {
            DbDataAdapter dbDataAdapter = null;
            var originalInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (originalInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            try {
                // The same select serves both to load the row and to build the update adapter, so
                // the loaded columns match the ones the adapter writes.
                string sqlSelect ="SELECT ID_PROCESS, ID_FOLDER, NAME, DESCRIPTION, VERSION, LIMIT, ID_DURATION_UNIT, " +
                    "ID_PROCESS_STATUS, DATE_CREATION, DATE_UPDATE, ID_USER_CREATION, ID_USER_UPDATE, HELP, HELP_LINK, " +
                    "HELP_MAIL, ARCHIVE_ACTIVITY_RESULT, NOTIFY_COMPLETE, XPDL_WF, DURATION_WORKHOUR, SUBFLOW, ACCESSLEVEL FROM WFPROCESS " +
                    "WHERE ID_PROCESS=@ID_PROCESS";
                var parameters = new Hashtable {{"@ID_PROCESS", processId}};
                DataSet dataSet = myDataAccess.ExecuteQuery(sqlSelect, parameters, "WFPROCESS");
                // An unknown process id is not an error. The method commits any transaction it
                // opened and returns without changes.
                if (dataSet.Tables[0].Rows.Count == 0) {
                    if (originalInActiveTransaction) {
                        this.myDataAccess.CommitTransaction();
                    }
                    return;
                }
                // UTC is used, so stored times do not depend on the server's time zone.
                dataSet.Tables["WFPROCESS"].Rows[0]["DATE_UPDATE"] = DateTime.UtcNow;
                dataSet.Tables["WFPROCESS"].Rows[0]["ID_USER_UPDATE"] = currentUserIdentity.UserId;
                dbDataAdapter = this.myDataAccess.CreateAdapter(sqlSelect, true);
                this.myDataAccess.ExecuteUpdates(dbDataAdapter, dataSet, "WFPROCESS");

                if (originalInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            } finally {
                if ((dbDataAdapter != null)) {
                    dbDataAdapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Makes the set of participants restricted for one data item equal participantList. Stored
        /// participants missing from the list are deleted, and list entries not yet stored are
        /// inserted. Example: stored {1,2} and list {2,3} delete 1, insert 3 and keep 2. All
        /// changes share one transaction.
        /// </summary>
        public void UpdateRestrictParticipant(int processId, int processRelDataId, ArrayList participantList) {
            DataSet dataSetRestrictParticipants = null;
            // The nested Delete/InsertRestrictParticipant calls see this transaction as active, so
            // they neither commit nor roll back on their own.
            var originalTransactionInActive = !myDataAccess.IsActiveTransaction;
            if (originalTransactionInActive) {
                myDataAccess.BeginTransaction();
            }
            try {
                // The stored rows are loaded once, before any change. Later checks use this
                // snapshot, not the table as it is after the deletions.
                var filterCriterias = new FilterCriteriaCollection();
                filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
                filterCriterias.Add(new FilterCriteria("ID_RELDATA", processRelDataId, ComparisonOperators.Equal));
                dataSetRestrictParticipants = GetRestrictParticipants(null, null, filterCriterias);
                // Delete unselected participants
                int participantId;
                foreach (DataRow dataRow in dataSetRestrictParticipants.Tables["WFPROCESS_RELDATA_RESTRICT"].Rows) {
                    participantId = DataAccess.GetInt32FieldValue(dataRow, "ID_PARTICIPANT", -1);
                    // ArrayList.Contains compares with Equals on boxed values, so a stored id
                    // matches only an Int32 entry in the list. The insert loop below converts each
                    // entry with Convert.ToInt32.
                    if (participantList.Contains(participantId) == false) {
                        this.DeleteRestrictParticipant(processId, processRelDataId, participantId);
                    }
                }
                // Insert new participants
                dataSetRestrictParticipants.Tables["WFPROCESS_RELDATA_RESTRICT"].DefaultView.Sort = "ID_PARTICIPANT";
                // DefaultView.Find needs the view sorted on the searched column, which is why the
                // sort on ID_PARTICIPANT is set before this loop.
                foreach (Object item in participantList) {
                    participantId = Convert.ToInt32(item);
                    // Find returns -1 when no stored row has that participant id, so only
                    // participants not yet in the snapshot are inserted.
                    if (dataSetRestrictParticipants.Tables["WFPROCESS_RELDATA_RESTRICT"].DefaultView.Find(participantId) < 0) {
                        this.InsertRestrictParticipant(processId, processRelDataId, participantId);
                    }
                }

                if (originalTransactionInActive) {
                    myDataAccess.CommitTransaction();
                }
            } catch {
                if (originalTransactionInActive) {
                    myDataAccess.RollbackTransaction();
                }
                throw ;
            } finally {
                if (dataSetRestrictParticipants != null) {
                    dataSetRestrictParticipants.Dispose();
                }
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="providerName">Type of the database provider</param>
        /// <param name="connectionString">String used to connect to the database</param>
        public ProcessDataManager(string providerName, string connectionString) {
            // Creates its own DataAccess from the provider name and connection string. No
            // transaction is active until a writing method starts one.
            myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="myDataAccess">Instance of the DataAccess class</param>
        public ProcessDataManager(DataAccess myDataAccess) {
            // Shares the caller's DataAccess. If a transaction is already active on it, the
            // writing methods join that transaction instead of committing.
            this.myDataAccess = myDataAccess;
        }
        #endregion
        #region Methods public

        /// <summary>
        /// Get the number of process data depending on input parameters.
        /// </summary>
        /// <param name="filterCriterias">Filter collection that allow user to filter the records</param>
        /// <returns>An integer</returns>
        public int CountProcessData(FilterCriteriaCollection filterCriterias) {
            var sqlParameters = new Hashtable();
            var dbCommand = "SELECT COUNT(WFRELDATA.ID_RELDATA) FROM WFRELDATA," + 
                "WFPROCESS_RELDATA,WFDATATYPE WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA " +
                "AND WFRELDATA.ID_DATATYPE = WFDATATYPE.ID_DATATYPE";
            // ID_PROCESS and ID_RELDATA exist in more than one joined table, so their criteria are
            // pointed at qualified columns. This changes the SqlField of the caller's criteria
            // objects.
            if (filterCriterias.Contains("ID_PROCESS")) {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_RELDATA.ID_PROCESS";
            }
            if (filterCriterias.Contains("ID_RELDATA")) {
                filterCriterias["ID_RELDATA"].SqlField = "WFRELDATA.ID_RELDATA";
            }
            dbCommand += this.myDataAccess.BuildFilterCriterias(sqlParameters, filterCriterias, "AND");
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters));
        }

        /// <summary>
        /// Retrieves all processes depending on input parameters.
        /// </summary>
        /// <param name="pageNumber">Index or number of the page to return</param>
        /// <param name="pageSize">Number of records per page</param>
        /// <param name="selectedColumns">Columns to return</param>
        /// <param name="sortColumns">Column name(s) to sort the return records</param>
        /// <param name="filterCriterias">Filter collection that allow user to filter the records</param>
        /// <returns>A DataSet</returns>
        private DataSet GetProcesses(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias) {
            string dbColumns;
            var sqlParameters = new Hashtable();
            var customColumns = new Hashtable();
            if (selectedColumns == null) {
                dbColumns = "WFPROCESS.*";
            } else {
                foreach (var columnName in selectedColumns) {
                    customColumns.Add(columnName, null);
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            // No WHERE exists yet, so BuildFilterCriterias is given "WHERE" to open the clause.
            var dbCommand = "SELECT " + dbColumns + " FROM WFPROCESS";
            dbCommand += this.myDataAccess.BuildFilterCriterias(sqlParameters, filterCriterias, "WHERE");
            if (sortColumns != null) {
                dbCommand += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }
            return this.myDataAccess.ExecuteQuery(dbCommand, sqlParameters, "WFPROCESS", pageNumber, pageSize);
        }

        /// <summary>
        /// Retrieves the process corresponding to the processId input parameters.
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <param name="selectedColumns">Columns to return</param>
        /// <param name="includeRelations">True includes relations</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcess(int processId, string[] selectedColumns, bool includeRelations) {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
            return this.GetProcesses(0, 0, selectedColumns, null, filterCriterias);
        }

        /// <summary>
        /// Retrieves the process folders depending on input parameters.
        /// </summary>
        /// <param name="selectedColumns">Columns to return</param>
        /// <param name="filterCriterias">Filter collection that allow user to filter the records</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcessFolders(string[] selectedColumns, FilterCriteriaCollection filterCriterias) {
            string dbColumns;
            var parameters = new Hashtable();
            var customColumns = new Hashtable();
            if (selectedColumns == null) {
                dbColumns = "WFFOLDER.*";
            } else {
                foreach (var columnName in selectedColumns) {
                    customColumns.Add(columnName, null);
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            var dbCommand = "SELECT " + dbColumns + " FROM WFFOLDER";
            dbCommand += this.myDataAccess.BuildFilterCriterias(parameters, filterCriterias, "WHERE");
            return this.myDataAccess.ExecuteQuery(dbCommand, parameters, "WFFOLDER");
        }

        /// <summary>
        /// Retrieves all process data types depending on input parameters.
        /// </summary>
        /// <param name="userLanguageCode">Language of the user (for the localized description)</param>
        /// <returns>A DataSet</returns>
        public DataSet GetDataTypes(string userLanguageCode) {
            return GetDataTypes(null, new[] {"ID_DATATYPE", "DESCRIPTION" }, userLanguageCode);
        }

        /// <summary>
        /// Retrieves one or all process data types depending on input parameters.
        /// </summary>
        /// <param name="dataTypeId">Identifier of the requested data type</param>
        /// <param name="selectedColumns">Columns to return, pass null value to get all columns</param>
        /// <param name="userLanguageCode">Language of the user (for the localized description)</param>
        /// <returns>A DataSet</returns>
        public DataSet GetDataTypes(string dataTypeId, string[] selectedColumns, string userLanguageCode) {
            System.String cultureCode;
            System.String dbColumns;
            var parameters = new Hashtable();
            var customColumns = new KeyedList();
            // userLanguageCode must not be null, since ToUpper is called on it. Only FR and EN are
            // kept. "fr" becomes "FR", and any other code such as "DE" falls back to "EN".
            userLanguageCode = userLanguageCode.ToUpper();
            if (userLanguageCode != "FR" && userLanguageCode != "EN") {
                // Par defaut Anglais
                cultureCode = "EN";
            } else {
                cultureCode = userLanguageCode;
            }
            if (selectedColumns == null) {
                dbColumns = "WFDATATYPE.*";
            } else {
                foreach (var columnName in selectedColumns) {
                    switch (columnName) {
                        // KeyedList entries pair an output name with a source expression, where
                        // null means the name itself is used. "DESCRIPTION" is read from
                        // DESCRIPTION_FR or DESCRIPTION_EN and keeps the name DESCRIPTION.
                        case "*":
                            customColumns.Add("WFDATATYPE.*", null);
                            break;
                        case "DESCRIPTION":
                            customColumns.Add("DESCRIPTION", "DESCRIPTION_" + cultureCode);
                            break;
                        default:
                            customColumns.Add(columnName, null);
                            break;
                    }
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            var dbCommand = "SELECT " + dbColumns + " FROM WFDATATYPE";
            // With no id filter, the unparameterized ExecuteQuery overload is used.
            if (String.IsNullOrEmpty(dataTypeId) == false) {
                parameters.Add("@ID_DATATYPE", dataTypeId);
                dbCommand += " WHERE ID_DATATYPE =@ID_DATATYPE";
                return this.myDataAccess.ExecuteQuery(dbCommand, parameters, "WFDATATYPE");
            } else {
                dbCommand += " ORDER BY DISP_ORDER";
                return this.myDataAccess.ExecuteQuery(dbCommand, "WFDATATYPE");
            }
        }

        /// <summary>
        /// Retrieves all process data types depending on input parameters.
        /// </summary>
        /// <param name="pageNumber">Index or number of the page to return</param>
        /// <param name="pageSize">Number of records per page</param>
        /// <param name="selectedColumns">Columns to return</param>
        /// <param name="sortColumns">Column name(s) to sort the return records</param>
        /// <param name="filterCriterias">Filter collection that allow user to filter the records</param>
        /// <param name="userLanguageCode">Language used for internationalization</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcessData(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, string userLanguageCode) {
            string dbColumns;
            var sqlParameters = new Hashtable();
            var customColumns = new KeyedList();
            // The code is upper-cased only when it is FR or EN. Anything else becomes EN, so "fr"
            // selects DESCRIPTION_FR.
            if (userLanguageCode.ToUpper() != "FR" && userLanguageCode.ToUpper() != "EN") {
                // Par defaut Anglais
                userLanguageCode = "EN";
            } else {
                userLanguageCode = userLanguageCode.ToUpper();
            }
            if (selectedColumns == null) {
                dbColumns = "WFPROCESS_RELDATA.*";
            } else {
                // Columns present in several joined tables are qualified with the table that owns
                // the wanted value, so the SQL is not ambiguous. For example, "ID_RELDATA" becomes
                // WFRELDATA.ID_RELDATA.
                foreach (var columnName in selectedColumns) {
                    switch (columnName) {
                        case "*":
                            customColumns.Add("WFPROCESS_RELDATA.*", null);
                            break;
                        case "ID_PROCESS":
                            customColumns.Add("WFPROCESS_RELDATA.ID_PROCESS", null);
                            break;
                        case "ID_RELDATA":
                            customColumns.Add("WFRELDATA.ID_RELDATA", null);
                            break;
                        case "ID_DATATYPE":
                            customColumns.Add("WFDATATYPE.ID_DATATYPE", null);
                            break;
                        case "DISP_ORDER":
                            customColumns.Add("WFPROCESS_RELDATA.DISP_ORDER", null);
                            break;
                        // DATATYPE_DESCRIPTION is an output alias. With language "FR" it reads
                        // WFDATATYPE.DESCRIPTION_FR.
                        case "DATATYPE_DESCRIPTION":
                            customColumns.Add("DATATYPE_DESCRIPTION", "WFDATATYPE.DESCRIPTION_" + userLanguageCode);
                            break;
                        default:
                            customColumns.Add(columnName, null);
                            break;
                    }
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            var dbCommand =
                "SELECT " + dbColumns + " FROM WFRELDATA,WFPROCESS_RELDATA,WFDATATYPE " +
                "WHERE WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA " +
                "AND WFRELDATA.ID_DATATYPE = WFDATATYPE.ID_DATATYPE";
            // filterCriterias must not be null here, since it is indexed directly. The ID_PROCESS
            // criterion is redirected to the link table's column.
            if (filterCriterias["ID_PROCESS"] != null) {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_RELDATA.ID_PROCESS";
            }
            dbCommand += this.myDataAccess.BuildFilterCriterias(sqlParameters, filterCriterias, "AND ");
            if (sortColumns != null) {
                // A DISP_ORDER sort key is replaced by WFPROCESS_RELDATA.DISP_ORDER at the same
                // position, keeping its direction. Example: {"DISP_ORDER","ASC"} becomes
                // {"WFPROCESS_RELDATA.DISP_ORDER","ASC"}. The caller's KeyedList is changed in
                // place.
                if (sortColumns.IndexOf("DISP_ORDER") > -1) sortColumns.Replace(sortColumns.IndexOf("DISP_ORDER"), "WFPROCESS_RELDATA.DISP_ORDER", sortColumns[sortColumns.IndexOf("DISP_ORDER")]);
                dbCommand += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }
            // Only -1 in either argument turns paging off. 0 values still go to the paged
            // overload.
            return (pageNumber == -1 || pageSize == -1) ? this.myDataAccess.ExecuteQuery(dbCommand, sqlParameters, "WFPROCESS_RELDATA") 
                                                        : this.myDataAccess.ExecuteQuery(dbCommand, sqlParameters, "WFPROCESS_RELDATA", pageNumber, pageSize);
        }

        /// <summary>
        /// Get a new identifier for a process data
        /// </summary>
        /// <returns>Identifier for a new data/returns>
        public int GetNewProcessDataIdentifier() {
            var dbCommand = "SELECT MAX(ID_RELDATA) FROM WFRELDATA";
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand)) + 1;
        }

        /// <summary>
        /// Get a new data display order for the process
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>New data display order </returns>
        public int GetNewProcessDataDispOrder(int processId) {
            var dbCommand = "SELECT MAX(DISP_ORDER) FROM WFPROCESS_RELDATA WHERE WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
            var sqlParameters = new Hashtable {{"@ID_PROCESS", processId}};
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters)) + 1;
        }

        /// <summary>
        /// Retrieves the identifier of the data set from a process/process data
        /// </summary>
        /// <param name="relDataId">Identifier of the process/process data</param>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>Identifier of the data set</returns>
        public int GetDataSetDefaultId(int relDataId, int processId) {
            var dbCommand = "SELECT ID_DATASET_DEFAULT FROM WFPROCESS_RELDATA WHERE ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA";
            var sqlParameters = new Hashtable
             {
                 { "@ID_PROCESS", processId },
                 { "@ID_RELDATA", relDataId }
             };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters, -1), -1);
        }

        /// <summary>
        /// Retrieves the identifier of the data set from a process/process data
        /// </summary>
        /// <param name="relDataName">Name of the process/process data</param>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>Identifier of the data set</returns>
        public int GetDataSetDefaultId(string relDataName, int processId) {
            var dbCommand = 
                "SELECT WFPROCESS_RELDATA.ID_DATASET_DEFAULT FROM WFRELDATA, WFPROCESS_RELDATA " +
                "WHERE WFRELDATA.ID_PROCESS=WFPROCESS_RELDATA.ID_PROCESS " +
                "  AND WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA " +
                "  AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS " +
                "  AND WFRELDATA.NAME=@NAME";
            var sqlParameters = new Hashtable
             {
                 { "@ID_PROCESS", processId },
                 { "@NAME", relDataName }
             };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters, -1), -1);
        }

        /// <summary>
        /// Retrieves the identifier of the data set from a process/process data
        /// </summary>
        /// <param name="relDataName">Name of the process/process data</param>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>Identifier of the data set</returns>
        public int GetRelDataId(string relDataName, int processId) {
            var dbCommand =
                "SELECT WFRELDATA.ID_RELDATA FROM WFRELDATA, WFPROCESS_RELDATA " +
                "WHERE WFRELDATA.ID_PROCESS=WFPROCESS_RELDATA.ID_PROCESS " +
                "  AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS " +
                "  AND WFRELDATA.NAME=@NAME";
            var sqlParameters = new Hashtable
             {
                 { "@ID_PROCESS", processId },
                 { "@NAME", relDataName }
             };
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters, -1), -1);
        }

        /// <summary>
        /// Retrieves an empty data set with all tables from workflow
        /// </summary>
        /// <returns>An empty DataSet</returns>
        public DataSet GetEmptyProcessData() {
            return this.GetProcessData(-1);
        }

        /// <summary>
        /// Retrieves all process data(s) depending on input parameters.
        /// </summary>
        /// <param name="processDataId">Identifier of the process data</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcessData(int processDataId) {
            var dbCommand = "SELECT WFRELDATA.* FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA";
            var parameters = new Hashtable {{"@ID_RELDATA", processDataId}};
            var dataSet = this.myDataAccess.ExecuteQuery(dbCommand, parameters, "WFRELDATA");
            dbCommand =
                "SELECT WFPROCESS_RELDATA.* FROM WFPROCESS_RELDATA " +
                "WHERE WFPROCESS_RELDATA.ID_RELDATA=@ID_RELDATA AND WFPROCESS_RELDATA.ID_PROCESS=@ID_PROCESS";
            // When the data item row is missing, -1 is used so the follow-up queries still run.
            // They return empty tables that keep their schema.
            if (dataSet.Tables["WFRELDATA"].Rows.Count > 0) {
                parameters.Add("@ID_PROCESS", DataAccess.GetInt32FieldValue(dataSet.Tables["WFRELDATA"].Rows[0], "ID_PROCESS", -1));
            } else {
                parameters.Add("@ID_PROCESS", -1);
            }
            this.myDataAccess.FillTableFromQuery(dbCommand, parameters, dataSet, "WFPROCESS_RELDATA");
            dbCommand = "SELECT WFDATASET.* FROM WFDATASET WHERE WFDATASET.ID_DATASET=@ID_DATASET";
            parameters = new Hashtable();
            // The link row's default dataset id drives both remaining queries. A missing link row,
            // or a null ID_DATASET_DEFAULT, gives -1.
            if (dataSet.Tables["WFPROCESS_RELDATA"].Rows.Count > 0) {
                parameters.Add("@ID_DATASET", DataAccess.GetInt32FieldValue(dataSet.Tables["WFPROCESS_RELDATA"].Rows[0],
                                                                            "ID_DATASET_DEFAULT", -1));
            } else {
                parameters.Add("@ID_DATASET", -1);
            }
            this.myDataAccess.FillTableFromQuery(dbCommand, parameters, dataSet, "WFDATASET");
            dbCommand = "SELECT WFDATASET_VALUE.* FROM WFDATASET_VALUE WHERE WFDATASET_VALUE.ID_DATASET=@ID_DATASET";
            // Reuses the parameters holding @ID_DATASET, so the values come from the same dataset
            // as the WFDATASET row.
            this.myDataAccess.FillTableFromQuery(dbCommand, parameters, dataSet, "WFDATASET_VALUE");
            return dataSet;
        }

        /// <summary>
        /// Get the identifier of a process folders
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>An integer</returns>
        public int GetProcessFolderIdentifier(int processId) {
            var dbCommand = "SELECT ID_FOLDER FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable {{"@ID_PROCESS", processId}};
            return DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), -1);
        }

        /// <summary>
        /// Retrieves the process data depending on input parameters.
        /// </summary>
        /// <param name="processDataId">Identifier of the process data</param>
        /// <param name="selectedColumns">Columns to return</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcessData(int processDataId, string[] selectedColumns) {
            string dbColumns;
            var parameters = new Hashtable();
            var customColumns = new KeyedList();
            if (selectedColumns == null) {
                dbColumns = "WFRELDATA.*";
            } else {
                foreach (var columnName in selectedColumns) {
                    switch (columnName) {
                        case "*":
                            customColumns.Add("WFRELDATA.*", null);
                            break;
                        case "ID_RELDATA":
                            customColumns.Add("WFRELDATA.ID_RELDATA", null);
                            break;
                        case "ID_PROCESS":
                            customColumns.Add("WFRELDATA.ID_PROCESS", null);
                            break;
                        case "ID_DATATYPE":
                            customColumns.Add("WFRELDATA.ID_DATATYPE", null);
                            break;
                        default:
                            customColumns.Add(columnName, null);
                            break;
                    }
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            var dbCommand =
                "SELECT " + dbColumns + " FROM WFRELDATA, WFPROCESS_RELDATA, WFDATASET " +
                "WHERE WFRELDATA.ID_RELDATA=@ID_RELDATA " +
                "AND WFRELDATA.ID_RELDATA=WFPROCESS_RELDATA.ID_RELDATA " +
                "AND WFPROCESS_RELDATA.ID_DATASET_DEFAULT=WFDATASET.ID_DATASET";
            parameters.Add("@ID_RELDATA", processDataId);
            return this.myDataAccess.ExecuteQuery(dbCommand, parameters, "WFRELDATA");
        }

        /// <summary>
        /// Get the participant who have acces to a process data
        /// </summary>
        /// <param name="selectedColumns">Columns to select</param>
        /// <param name="sortColumns">Column to sort by</param>
        /// <param name="filterCriterias">Criteria on which records are selected</param>
        /// <returns></returns>
        public DataSet GetRestrictParticipants(string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias) {
            string dbColumns;
            var sqlParameters = new Hashtable();
            var customColumns = new KeyedList();
            if (selectedColumns == null) {
                dbColumns = "WFPROCESS_RELDATA_RESTRICT.*";
            } else {
                foreach (var columnName in selectedColumns) {
                    // ID_PARTICIPANT exists in both joined tables, so it is read from the
                    // restriction table under its own name.
                    if (columnName == "ID_PARTICIPANT") {
                        customColumns.Add(columnName, "WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT");
                    } else {
                        customColumns.Add(columnName, null);
                    }
                }
                dbColumns = this.myDataAccess.BuildSelectStatement(customColumns);
            }
            var dbCommand = "SELECT " + dbColumns +
                " FROM WFPROCESS_RELDATA_RESTRICT, WFPARTICIPANT WHERE WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT = WFPARTICIPANT.ID_PARTICIPANT";
            if (filterCriterias.Contains("ID_PARTICIPANT")) {
                filterCriterias["ID_PARTICIPANT"].SqlField = "WFPROCESS_RELDATA_RESTRICT.ID_PARTICIPANT";
            }
            if (filterCriterias.Contains("ID_PROCESS")) {
                filterCriterias["ID_PROCESS"].SqlField = "WFPROCESS_RELDATA_RESTRICT.ID_PROCESS";
            }
            dbCommand += this.myDataAccess.BuildFilterCriterias(sqlParameters, filterCriterias, "AND");
            if (sortColumns != null) {
                dbCommand += this.myDataAccess.BuildOrderByStatement(sortColumns);
            }
            return this.myDataAccess.ExecuteQuery(dbCommand, sqlParameters, "WFPROCESS_RELDATA_RESTRICT");
        }

        /// <summary>
        /// Retrieves an empty data set with the table WFPROCESS_RELDATA_RESTRICT from workflow
        /// </summary>
        /// <returns>An empty DataSet</returns>
        private DataSet GetEmptyRestrictParticipants() {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", -1, ComparisonOperators.Equal));
            return GetRestrictParticipants(null, null, filterCriterias);
        }

        /// <summary>
        /// Retrieves all participants depending on a process
        /// </summary>
        /// <param name="ProcessId">Identifier of the process</param>
        /// <returns>A DataSet</returns>
        public DataSet GetProcessParticipants(int processId) {
            var sqlParameters = new Hashtable();
            var dbCommand = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT,WFPARTICIPANT.NAME " +
                "FROM WFPARTICIPANT,WFPROCESS_PARTICIPANT " +
                "WHERE WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
                "AND WFPROCESS_PARTICIPANT.ID_PROCESS=@ID_PROCESS " +
                "AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE<>'SUPERVISOR' " +
                "ORDER BY WFPARTICIPANT.NAME";
            sqlParameters.Add("@ID_PROCESS", processId);
            return this.myDataAccess.ExecuteQuery(dbCommand, sqlParameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// Get and Increment a counter (used to create unique id for relations).
        /// </summary>
        /// <param name="counterName">Name of the counter</param>
        /// <returns>New counter value. Returns 0 if database fails/returns>
        public int GetWfCounter(string counterName) {
            var isInActiveTransaction = !this.myDataAccess.IsActiveTransaction;
            if (isInActiveTransaction) {
                this.myDataAccess.BeginTransaction();
            }
            int newCounter;
            try {
                var sqlParameters = new Hashtable {{"@COUNTERNAME", counterName}};
                // The increment happens in SQL, so the new value is computed from the stored one
                // rather than from a value read earlier.
                var dbCommand = "UPDATE WFCOUNTER SET COUNTER_VALUE = COUNTER_VALUE + 1 WHERE ID_COUNTER=@COUNTERNAME";
                this.myDataAccess.ExecuteNonQuery(dbCommand, sqlParameters);
                dbCommand = "SELECT COUNTER_VALUE AS NEW_COUNTER FROM WFCOUNTER WHERE ID_COUNTER=@COUNTERNAME";
                newCounter = DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, sqlParameters));
                if (isInActiveTransaction) {
                    this.myDataAccess.CommitTransaction();
                }
            } catch {
                if (isInActiveTransaction) {
                    this.myDataAccess.RollbackTransaction();
                }
                throw;
            }
            return newCounter;
        }

        /// <summary>
        /// Tests if the process is a subflow
        /// </summary>
        /// <param name="processId">Identifier of the process to test</param>
        /// <returns>TRUE if the process is a subflow</returns>
        public bool IsSubflow(int processId) {
            var parameters = new Hashtable();
            var dbCommand = "SELECT count(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS AND SUBFLOW = 'Y'";
            parameters.Add("@ID_PROCESS", processId);
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Tests if the process is used as a subflow
        /// </summary>
        /// <param name="processId">Identifier of the process to test</param>
        /// <returns>TRUE if the process is used as a subflow</returns>
        public bool IsSubflowUsed(int processId) {
            var dbCommand = "SELECT count(WFPROCESS.ID_PROCESS) FROM WFACTIVITY, WFPROCESS " + 
                "WHERE WFPROCESS.ID_PROCESS=@ID_PROCESS AND WFACTIVITY.SUBPROCESS = WFPROCESS.NAME";
            var parameters = new Hashtable {{"@ID_PROCESS", processId}};
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Is Process Read Only
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public bool IsProcessReadOnly(int processId) {
            var dbCommand = "SELECT count(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS AND ID_PROCESS_STATUS IN ('ARCHIVE','ACTIVE')";
            var parameters = new Hashtable {{"@ID_PROCESS", processId}};
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Is Process a built-in form type
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public bool IsProcessBuiltInForm(int processId) {
            var dbCommand = "SELECT BUILTIN_FORM FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS";
            var parameters = new Hashtable { { "@ID_PROCESS", processId } };
            return DataAccess.GetStringFieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), "N") == "Y";
        }

        /// <summary>
        /// Is Process DataType Value Exist
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="processDataId"></param>
        /// <param name="processDataType"></param>
        /// <returns></returns>
        public bool IsProcessDataTypeValueExist(int processId, int processDataId, string processDataType) {
            var dbCommand =
                "SELECT COUNT(WFDATASET_VALUE.ID_DATASET) FROM WFDATASET_VALUE, WFDATASET, WFPROCESS_RELDATA " +
                "WHERE WFDATASET_VALUE.ID_DATASET=WFDATASET.ID_DATASET " +
                "AND WFDATASET.ID_DATASET=WFPROCESS_RELDATA.ID_DATASET_DEFAULT " +
                "AND ID_PROCESS=@ID_PROCESS AND ID_RELDATA=@ID_RELDATA AND ID_DATATYPE=@ID_DATATYPE";
            var parameters = new Hashtable
             {
                 { "@ID_PROCESS", processId }, 
                 { "@ID_RELDATA", processDataId }, 
                 { "@ID_DATATYPE", processDataType }
             };
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Is Data used
        /// </summary>
        /// <param name="processDataId"></param>
        /// <param name="processId"></param>
        /// <param name="processDataName"></param>
        /// <returns></returns>
        public bool IsDataUsed(int processDataId, int processId, string processDataName) {
            var parameters = new Hashtable {{"@ID_RELDATA", processDataId}, {"@ID_PROCESS", processId}};
            var dbCommand = "SELECT count(ID_PROCESS) FROM WFACTIVITY_PARAM WHERE ID_RELDATA=@ID_RELDATA AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), 0) > 0)
                return true;

            dbCommand = "SELECT count(ID_ACTIVITY) FROM WFACTIVITY WHERE ID_RELDATA_ASSIGN=@ID_RELDATA AND ID_PROCESS_ASSIGN=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), 0) > 0)
                return true;

            // Conditions are searched by substring. Name "Amount" becomes "%Amount%", which also
            // matches a condition that mentions "TotalAmount".
            parameters.Add("@PROCESSDATANAME", (processDataName != null) ? "%" + processDataName + "%" : String.Empty);
            dbCommand = "SELECT count(ID_PROCESS) FROM WFPROCESS_TRANSITION WHERE CONDITION LIKE @PROCESSDATANAME AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), 0) > 0)
                return true;

            dbCommand = "SELECT count(ID_PROCESS) FROM WFACTIVITY_NOTIFY WHERE CONDITION LIKE @PROCESSDATANAME AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters), 0) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Determines if a data can be deleted. A data cannot be deleted if it used by an activity, a notification or a transition as a param, notification or condition.
        /// </summary>
        /// <param name="processDataId">Identifier of process data to check</param>
        /// <param name="processId">Identifier of the process to which the process data belong</param>
        /// <returns>True if the data can be deleted</returns>
        public bool IsProcessDataDeletionAllowed(int processDataId, int processId) {
            DataRow dataRow;
            string aDataName;
            string sDataType;
            var parameters = new Hashtable();
            parameters.Add ("@ID_RELDATA", processDataId);
            parameters.Add("@ID_PROCESS", processId);
            // Name and type are read first because the condition checks search by name. A missing
            // data item leaves both empty.
            var dataSet = this.myDataAccess.ExecuteQuery("SELECT NAME, ID_DATATYPE FROM WFRELDATA WHERE ID_RELDATA=@ID_RELDATA", parameters, "WFRELDATA");
            if (dataSet.Tables["WFRELDATA"].Rows.Count > 0) {
                dataRow = dataSet.Tables["WFRELDATA"].Rows[0];
                aDataName = DataAccess.GetStringFieldValue(dataRow, "NAME", string.Empty);
                sDataType = DataAccess.GetStringFieldValue(dataRow, "ID_DATATYPE", string.Empty);
            } else {
                aDataName = string.Empty;
                sDataType = string.Empty;
            }
            // Vérifie si la donnée est utilisé par une activité
            string dbCommand = "SELECT COUNT(ID_PROCESS) FROM WFACTIVITY_PARAM WHERE (ID_RELDATA=@ID_RELDATA OR ID_RELDATA_DEFAULT=@ID_RELDATA) AND ID_PROCESS=@ID_PROCESS";
            // Any activity parameter that uses the item, directly or as its default, blocks
            // deletion.
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0)
                return false;
            // related data in transition or notification condition 
            parameters.Add("@DATANAME", "%<" + aDataName + ">%");
            // Example: name "Invoice" gives the pattern "%<Invoice>%", matched against transition
            // and notification conditions.
            var dbCommand1 = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS_TRANSITION WHERE CONDITION LIKE @DATANAME AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand1, parameters)) > 0)
                return false;
            var dbCommand2 = "SELECT COUNT(ID_PROCESS) FROM WFACTIVITY_NOTIFY WHERE CONDITION LIKE @DATANAME AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand2, parameters)) > 0)
                return false;
            // related data in transition or notification condition should also consider <DATANAME.XPATH>
            parameters.Remove ("@DATANAME");
            // Second pattern for dotted references: "Invoice" gives "%<Invoice.%>%", matching text
            // such as "<Invoice.total>". For FILE data items only transition conditions are
            // checked with it; for other types only notification conditions.
            parameters.Add ("@DATANAME", "%<" + aDataName + ".%>%");
            if (sDataType == "FILE") {
                dbCommand1 = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS_TRANSITION WHERE CONDITION LIKE @DATANAME AND ID_PROCESS=@ID_PROCESS";
                if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand1, parameters)) > 0)
                    return false;
            } else {
                dbCommand2 = "SELECT COUNT(ID_PROCESS) FROM WFACTIVITY_NOTIFY WHERE CONDITION LIKE @DATANAME AND ID_PROCESS=@ID_PROCESS";
                if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand2, parameters)) > 0)
                    return false;
            }
            // Vérifie si la donnée est utilisé par l'assignation de dossier
            dbCommand = "SELECT COUNT(ID_ACTIVITY) FROM WFACTIVITY WHERE ID_PROCESS_ASSIGN=@ID_PROCESS AND ID_RELDATA_ASSIGN=@ID_RELDATA";
            // The parameter table still holds @DATANAME from the condition checks. These id-based
            // queries use only @ID_PROCESS and @ID_RELDATA.
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0)
                return false;
            // Vérifie si la donnée est utilisé par une notification
            dbCommand = "SELECT COUNT(ID_PROCESS) FROM WFACTIVITY_NOTIFY WHERE (ID_RELDATA=@ID_RELDATA OR ID_RELDATA_TEMPLATE=@ID_RELDATA) AND ID_PROCESS=@ID_PROCESS";
            if (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Return true if the participant is participant in the process
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="participantId"></param>
        /// <returns></returns>
        public bool IsParticipantInProcess(int processId, int participantId) {
            var dbCommand = "SELECT COUNT(ID_PARTICIPANT) FROM WFPROCESS_PARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT " +
                "  AND ID_PROCESS=@ID_PROCESS " + "  AND ID_PARTICIPANT_ROLE<>'SUPERVISOR'";
            var parameters = new Hashtable
             {
                 { "@ID_PROCESS", processId },
                 { "@ID_PARTICIPANT", participantId }
             };
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Is Process RelData stores in database
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <returns>true if file data are stored in database</returns>
        public bool IsProcessRelDataStoreInDatabase(int processId) {
            var dbCommand = "SELECT COUNT(ID_PROCESS) FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS " + 
                "  AND RELDATA_STOREINDB='Y'";
            var parameters = new Hashtable { { "@ID_PROCESS", processId } };
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Verify if dataset are stored in database
        /// </summary>
        /// <param name="datasetId">Identifier of the dataset</param>
        /// <returns>true if file data are stored in database</returns>
        public bool IsDataSetFileStoreInDatabase(int datasetId) {
            var dbCommand = "SELECT COUNT(ID_DATASET) FROM WFDATASET WHERE ID_DATASET=@ID_DATASET " + 
                "  AND ID_DATATYPE='FILE'  AND STOREINDB='Y'";
            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Verify if content are stored in database
        /// </summary>
        /// <param name="datasetId">Identifier of the dataset</param>
        /// <returns>true if file data are stored in database</returns>
        public bool IsDataSetFileInDatabaseExists(int datasetId) {
            var dbCommand = "SELECT COUNT(ID_DATASET) FROM WFDATASET_VALUE WHERE ID_DATASET=@ID_DATASET " + "  AND VALUE_FILE_CONTENT IS NOT NULL";
            var parameters = new Hashtable { { "@ID_DATASET", datasetId } };
            return (DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Teste la présence d'un fichier ayant les extensions passées
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <param name="extensions">Extensions to check with wildcard</param>
        /// <returns>TRUE if a file is am with the right extension is in the database</returns>
        public bool IsDataFilePresent(int processId, string extensions) {
            // Entries are not trimmed. ".pdf, .doc" gives ".pdf" and " .doc", and the second
            // pattern then needs a space before ".DOC".
            var arrayExtensions = extensions.Split(new[] {','});
            var parameters = new Hashtable {{"@ID_PROCESS", processId}};
            var dbCommand = " SELECT COUNT(ID_PROCESS) FROM WFPROCESS_RELDATA, WFDATASET_VALUE " + 
                "WHERE WFPROCESS_RELDATA.ID_DATASET_DEFAULT=WFDATASET_VALUE.ID_DATASET " +
                "AND WFPROCESS_RELDATA.ID_PROCESS = @ID_PROCESS";
            // One LIKE per extension, joined with OR inside parentheses so they do not mix with
            // the AND conditions before them. ".pdf,.doc" adds "(… LIKE @EXTENSION0) OR (… LIKE
            // @EXTENSION1)" with values "%.PDF" and "%.DOC".
            dbCommand += " AND (";
            for (var index = 0; index < arrayExtensions.Length; index++) {
                parameters.Add("@EXTENSION" + index, "%" + arrayExtensions[index].ToUpper());
                dbCommand += (index > 0 ? " OR " : "") + "(UPPER(VALUE_FILE_NAME) LIKE @EXTENSION" + index + ")";
            }
            dbCommand += ")";
            return(DataAccess.GetInt32FieldValue(this.myDataAccess.ExecuteScalar(dbCommand, parameters)) > 0);
        }

        /// <summary>
        /// Is a process data name exists
        /// </summary>
        /// <param name="processId">Identifier of the process</param>
        /// <param name="processDataName">New value of process data</param>
        /// <param name="processDataId">Current process data Identifier</param>
        /// <returns>TRUE if the process data name already exists in the process</returns>
        public bool ProcessDataExists(int processId, string processDataName, int processDataId) {
            var filterCriterias = new FilterCriteriaCollection();
            filterCriterias.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
            filterCriterias.Add(new FilterCriteria("NAME", processDataName, ComparisonOperators.Equal));
            // Add id exclusion if we are updating
            filterCriterias.Add(new FilterCriteria("ID_RELDATA", processDataId, ComparisonOperators.NotEqual));
            // CountProcessData qualifies the ID_PROCESS and ID_RELDATA criteria for its
            // three-table join. NAME is passed through unqualified.
            return (this.CountProcessData(filterCriterias) > 0);
        }
        #endregion
    }
}
