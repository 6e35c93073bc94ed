/*
 * Merges a workflow step's form data with data from other files named in the workflow context, and
 * returns the updated context as XML. Merge parses the context and removes the LOG_FILE_PATH and
 * TEMP_FILE_PATH parameters. It then builds settings and a logger into instance fields, purges
 * stale temp files and loads the FORM_DATA file into a DataSet. ProcessForm overlays tables and
 * FORM_STATUS columns from each numbered TRANSFERRED_DATA_CONTAINER file, writes the result to a
 * new temp file and repoints FORM_DATA at it. ProcessParameters then loads that file as HTML,
 * merges div elements from each numbered CONVERTED_DATA_CONTAINER file, saves the result and
 * repoints FORM_DATA again before Merge serializes the context.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;
using DalviVio.My;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Applications.MergeForm
{
    public class MergeForm
    {
        
        /// <summary>
        /// Verbosity passed with each WriteLog call: the low value tags only the abort message in
        /// Merge, and the high value tags every progress message.
        /// </summary>
        internal const int C_VERBOSITY_LOW = 1;
        internal const int C_VERBOSITY_HIGH = 2;
        /// <summary>
        /// Merge throws unless this parameter holds a ContextFileReference; ProcessForm and
        /// ProcessParameters use the same name as a literal.
        /// </summary>
        internal const string C_ARGUMENT_FORM_DATA = "FORM_DATA";

        /// <summary>
        /// Each Merge call assigns these before any private helper runs, and the helpers read the
        /// temp folder and logger from them, so a later Merge on the same instance replaces them.
        /// </summary>
        internal MergeFormSettings moSettings; 
        internal LogHelper moLogger;
 
        public MergeForm()
        {

        }

        /// <summary>
        /// Any exception inside is logged at low verbosity when a logger exists, then rethrown as a
        /// new plain Exception whose message embeds the full text of the original. The context is
        /// disposed in every case, after GetXml has produced the result.
        /// </summary>
        public string Merge(string workflowContext)
        {

            string lsLogFilePath = null;
            string lsTempFilePath = null;
            ContextParameters loRuntimeContext = null;
            string lsUpdatedWorkflowContext = null;

            try
            {
                loRuntimeContext = new ContextParameters(workflowContext);
                
                // verify first if the log parameter is listed in the context parameters of the step...
                if (loRuntimeContext.Contains("LOG_FILE_PATH") == true)
                {
                    // The parameter is removed whether or not it has a value, so it is absent from
                    // the returned XML.
                    if (loRuntimeContext["LOG_FILE_PATH"].HasValue == true)
                    {
                        lsLogFilePath = (string) loRuntimeContext["LOG_FILE_PATH"].Value;
                    }

                    loRuntimeContext.Remove("LOG_FILE_PATH");
                    loRuntimeContext.Update();
                }

                // verify first if the temp parameter is listed in the context parameters of the step...
                if (loRuntimeContext.Contains("TEMP_FILE_PATH") == true)
                {
                    if (loRuntimeContext["TEMP_FILE_PATH"].HasValue == true)
                    {
                        lsTempFilePath = (string) loRuntimeContext["TEMP_FILE_PATH"].Value;
                    }
                    
                    loRuntimeContext.Remove("TEMP_FILE_PATH");
                    loRuntimeContext.Update();
                }

                // loads back the settings from the configuration file...
                moSettings = new MergeFormSettings(lsLogFilePath, lsTempFilePath);

                // gets a logger class to store data along runs in a log file...
                moLogger = new LogHelper(moSettings.LogFilesPath, moSettings.LogLevel);
                // LOG_FILE_PATH went to MergeFormSettings as its configuration file argument and
                // TEMP_FILE_PATH as its data path argument. Each is null when absent or empty, and
                // the settings then fall back to configuration.
                moLogger.WriteLog("begin merging form to submit to the system or to be used by a user...", C_VERBOSITY_HIGH);
                
                // A lifespan of zero or less turns purging off; the log text adds an s only above
                // one, so 1 gives hour and 1.5 gives hours.
                if (moSettings.TempFilesLifeSpan > 0)
                {
                    moLogger.WriteLog("will delete any file in the folder " + moSettings.TempFilesPath + " older than " + moSettings.TempFilesLifeSpan + " hour" + (moSettings.TempFilesLifeSpan > 1 ? "s" : ""), C_VERBOSITY_HIGH);
                    // ProcessForm and ProcessParameters write their results into this same folder,
                    // so outputs from earlier runs are deleted once they are older than the
                    // lifespan.
                    DeleteFiles(moSettings.TempFilesPath, moSettings.TempFilesLifeSpan);
                }

                moLogger.WriteLog("reading the form from the workflow context...", C_VERBOSITY_HIGH);

                // checks if there is something in the workflow context that match the name expected for the form
                // there is only accepting one form per step to process for now...
                if (loRuntimeContext.Contains(C_ARGUMENT_FORM_DATA) == true && loRuntimeContext[C_ARGUMENT_FORM_DATA].Type == typeof(ContextFileReference))
                {
                    // start processing the data...
                    moLogger.WriteLog("begin processing form...", C_VERBOSITY_HIGH);
                    
                    ContextFileReference loTransferredFormData = (ContextFileReference) loRuntimeContext[C_ARGUMENT_FORM_DATA].Value;
                    XmlReader loFormParsedData = null;
                    DataSet loFormDataSet = null;

                    try
                    {
                        // open datafile...
                        loFormParsedData = new XmlTextReader(loTransferredFormData.Path) { XmlResolver = null };
                        // With XmlResolver set to null, the reader does not fetch external entity
                        // or DTD references. ReadXml uses an inline schema when the file has one
                        // and infers tables otherwise.
                        loFormDataSet = new DataSet();
                        loFormDataSet.ReadXml(loFormParsedData);
                        loFormParsedData.Close();

                        // A FORM_STATUS table is required: if it is missing, the indexer yields
                        // null and the member access throws into the outer catch. When both
                        // columns exist, the id comes from the first row, so the table then needs
                        // at least one row; REQUEST_TYPE is only checked.
                        if (loFormDataSet.Tables["FORM_STATUS"].Columns.Contains("REQUEST_ID") == true && loFormDataSet.Tables["FORM_STATUS"].Columns.Contains("REQUEST_TYPE") == true)
                        {
                            moLogger.RequestId = loFormDataSet.Tables["FORM_STATUS"].Rows[0]["REQUEST_ID"].ToString();
                            moLogger.WriteLog("Request_Id is " + moLogger.RequestId , C_VERBOSITY_HIGH );
                        }

                        // process the form and merge the data back in the runtime context
                        ProcessForm(loRuntimeContext, loFormDataSet);
                    }
                    finally
                    {
                        // Closing here covers a ReadXml failure before the Close above.
                        if (loFormParsedData != null)
                        {
                            loFormParsedData.Close();
                        }
                        
                        if (loFormDataSet != null)
                        {
                            loFormDataSet.Dispose();
                        }
                    }
                }
                else
                {
                    // The message reaches the caller wrapped by the catch below.
                    throw new Exception("no form data found or form type is not expected...");
                }

                // gets the content of all contxt parameters; to be used in the rest of the processing...
                ProcessParameters(loRuntimeContext);
                lsUpdatedWorkflowContext = loRuntimeContext.GetXml();
            }
            catch (Exception ex)
            {
                // Skipped when this instance has never created a logger, as when the first call
                // fails while parsing the context or loading settings.
                if (moLogger != null)
                {
                    moLogger.WriteLog("an error occured while processing, unable to process form, aborting -> " + ex.ToString(), C_VERBOSITY_LOW);
                }

                throw new Exception("an error occured while processing, unable to process form, aborting -> " + ex.ToString());
            }
            finally
            {
                if (loRuntimeContext != null)
                {
                    loRuntimeContext.Dispose();
                }
            }
            
            moLogger.WriteLog("done processing, returning the updated workflow context back to the runtime API...", C_VERBOSITY_HIGH);
            return lsUpdatedWorkflowContext;
        }

        /// <summary>
        /// Walks TRANSFERRED_DATA_CONTAINER1, 2 and so on in order, each with an optional
        /// TRANSFERRED_DATA_TABLE_NAMESn list, and merges that container's XML into the form
        /// DataSet. Tables are replaced and column values overwritten, so a later container wins
        /// over an earlier one for the same name. The loop stops at the first index that is missing
        /// or not a file reference: with containers 1, 2 and 4, only 1 and 2 are read. The merged
        /// DataSet then goes to a new temp file and FORM_DATA is repointed at it.
        /// </summary>
        private void ProcessForm(DalviVio.My.Data.ContextParameters poRuntimeContext, DataSet poFormDataSet)
        {
            int lnCounter = 1;
            string lsArgumentContainerName = "TRANSFERRED_DATA_CONTAINER" + lnCounter;
            string lsArgumentTablesName = "TRANSFERRED_DATA_TABLE_NAMES" + lnCounter;
            const string lsMainFormTableName = "FORM_STATUS";
            string[] loTableCollection = null;
            ContextFileReference loArgumentContainer = null;

            moLogger.WriteLog("begin reading attachment(s)...", C_VERBOSITY_HIGH);
                        
            while (poRuntimeContext.Contains(lsArgumentContainerName) && poRuntimeContext[lsArgumentContainerName].Type == typeof(ContextFileReference))
            {
                moLogger.WriteLog("begin processing the file container in the context parameter named " + lsArgumentContainerName + "...", C_VERBOSITY_HIGH);
                loArgumentContainer = (ContextFileReference)poRuntimeContext[lsArgumentContainerName].Value;
                
                // check first if the file exist...
                if (string.IsNullOrEmpty( loArgumentContainer.Path ))
                {
                    // the file doesn't exist, skip it
                    moLogger.WriteLog("container in the context parameter named " + lsArgumentContainerName + " does not exist anymore, skipping it...", C_VERBOSITY_HIGH);
                    // The index still advances for a skipped container; a continue without it
                    // would ask for the same name forever.
                    lnCounter++;
                    lsArgumentContainerName = "TRANSFERRED_DATA_CONTAINER" + lnCounter;
                    lsArgumentTablesName = "TRANSFERRED_DATA_TABLE_NAMES" + lnCounter;
                    continue;
                }

                // get the list of tables that need to be merge with the incomming data (client side)
                if (poRuntimeContext.Contains(lsArgumentTablesName) == true && poRuntimeContext[lsArgumentTablesName].Type == typeof(string) && !string.IsNullOrEmpty(((string)poRuntimeContext[lsArgumentTablesName].Value).ToString()))
                {
                    // The list is split on commas without trimming, so "A, B" yields " B", which
                    // matches nothing; an empty value counts as no list.
                    string lsTableList = ((string) poRuntimeContext[lsArgumentTablesName].Value).ToString();
                 
                    moLogger.WriteLog("container in the context parameter named " + lsArgumentTablesName + ", list to merge from is " + lsTableList, C_VERBOSITY_HIGH);
                    loTableCollection = lsTableList.Split(',');
                }
                else
                {
                    // set this to null to save time later. it means we want to use everything, so we don't need to go methodically through every single item
                    moLogger.WriteLog("container in the context parameter named " + lsArgumentTablesName + " not found, will merge from all tables in the container...", C_VERBOSITY_HIGH);
                    loTableCollection = null;
                }

                // loads the transferred data...
                XmlReader loRawTransferredFormData = null;
                DataSet loTransferredFormData = null;

                try
                {
                    // open datafile...
                    loRawTransferredFormData = new XmlTextReader(loArgumentContainer.Path) { XmlResolver = null };
                    loTransferredFormData = new DataSet();
                    loTransferredFormData.ReadXml(loRawTransferredFormData);
                    loRawTransferredFormData.Close();

                    // With no list, every container table except FORM_STATUS replaces or joins the
                    // form's tables. Then every column of the container's FORM_STATUS goes into
                    // the form's first row, so the container needs a FORM_STATUS table or the
                    // lookup gives null and throws.
                    if (loTableCollection == null || loTableCollection.Length == 0)
                    {
                        // find the main table first...
                        foreach (DataTable loDataTable in loTransferredFormData.Tables)
                        {
                            if (loDataTable.TableName.Equals(lsMainFormTableName) == false)
                            {
                                moLogger.WriteLog("merging the table " + loDataTable.TableName, C_VERBOSITY_HIGH);
                                AddFormTable(poFormDataSet, loDataTable);
                            }
                        }

                        foreach (DataColumn loDataColumn in loTransferredFormData.Tables[lsMainFormTableName].Columns)
                        {
                            moLogger.WriteLog("merging the column " + loDataColumn.ColumnName, C_VERBOSITY_HIGH);
                            AddFormParameter (loTransferredFormData, poFormDataSet, lsMainFormTableName, loDataColumn.ColumnName);
                        }
                    }
                    else
                    {
                        // select only the table names that match...
                        foreach (string lsTableName in loTableCollection)
                        {
                            // An entry ending in * is a prefix match: ADDR* takes tables such as
                            // ADDRESS and FORM_STATUS columns such as ADDR_CITY. A lone * leaves
                            // an empty prefix that every name starts with. StartsWith here is
                            // case-sensitive and uses the current culture.
                            if (lsTableName.EndsWith("*"))
                            {
                                string lsTempTableName = lsTableName.Substring(0, lsTableName.Length - 1);
                                foreach (DataTable loDataTable in loTransferredFormData.Tables)
                                {
                                    if (loDataTable.TableName.Equals(lsMainFormTableName) == false && loDataTable.TableName.StartsWith(lsTempTableName))
                                    {
                                        moLogger.WriteLog("merging the table " + loDataTable.TableName, C_VERBOSITY_HIGH);
                                        AddFormTable(poFormDataSet, loDataTable);
                                    }
                                }

                                foreach (DataColumn loDataColumn in loTransferredFormData.Tables[lsMainFormTableName].Columns)
                                {
                                    if (loDataColumn.ColumnName.StartsWith(lsTempTableName))
                                    {
                                        moLogger.WriteLog("merging the column " + loDataColumn.ColumnName, C_VERBOSITY_HIGH);
                                        AddFormParameter(loTransferredFormData, poFormDataSet, lsMainFormTableName, loDataColumn.ColumnName);
                                    }
                                }
                            } 
                            else if (loTransferredFormData.Tables.Contains(lsTableName))
                            {
                                moLogger.WriteLog("merging the table " + lsTableName, C_VERBOSITY_HIGH);
                                AddFormTable(poFormDataSet, loTransferredFormData.Tables[lsTableName]);
                            }
                            else if (loTransferredFormData.Tables[lsMainFormTableName].Columns.Contains(lsTableName))
                            {
                                // An exact name is tried as a FORM_STATUS column only when no
                                // table has that name; a name matching neither is skipped without
                                // logging.
                                moLogger.WriteLog("merging the column " + lsTableName, C_VERBOSITY_HIGH);
                                AddFormParameter(loTransferredFormData, poFormDataSet, lsMainFormTableName, lsTableName);
                            }
                        }
                    }
                }
                finally
                {
                    // The tables merged from this container are copies, so nothing in the form
                    // still refers to the container DataSet.
                    if (loRawTransferredFormData != null)
                    {
                        loRawTransferredFormData.Close();
                    }
                }             

                // move to the next file...
                lnCounter++;
                lsArgumentContainerName = "TRANSFERRED_DATA_CONTAINER" + lnCounter;
                lsArgumentTablesName = "TRANSFERRED_DATA_TABLE_NAMES" + lnCounter;
            }

            // serialize the dataset after processing and change the value of the workflow context parameter to what it should be
            string lsFileName = System.Guid.NewGuid().ToString() + ".raw.xml";
            // A fresh GUID name means each run writes a new file instead of overwriting its input.
            // TempFilesPath has no trailing separator, hence the added backslash.
            string lsFilePath = moSettings.TempFilesPath + "\\" + lsFileName;
            FileInfo loResultingFileInfo;

            moLogger.WriteLog("start rewriting data to file " + lsFilePath, C_VERBOSITY_HIGH);
            // WriteSchema embeds the schema, so column types, including those added by
            // AddFormParameter, come back on a later ReadXml.
            poFormDataSet.WriteXml(lsFilePath, XmlWriteMode.WriteSchema);
            loResultingFileInfo = new FileInfo(lsFilePath);
            
            // modify the saved object...
            ContextFileReference loTempResultedFormData = (ContextFileReference) poRuntimeContext["FORM_DATA"].Value;
            // The reference is changed in place and then Update is called, so the context
            // describes the new file: size read from disk, new path and a UTC modification time.
            loTempResultedFormData.Size = loResultingFileInfo.Length;
            loTempResultedFormData.Path = lsFilePath;
            loTempResultedFormData.DateLastModified = System.DateTime.Now.ToUniversalTime();
            poRuntimeContext.Update("FORM_DATA");

            moLogger.WriteLog("ok, new form data file saved...", C_VERBOSITY_HIGH);
        }

        /// <summary>
        /// Copies one FORM_STATUS value from row 0 of the source to row 0 of the target, first
        /// adding the column with the source's data type if the target lacks it. Both FORM_STATUS
        /// tables need at least one row, and no other row is touched. If the target column already
        /// has another type, the value must convert to it or the assignment throws.
        /// </summary>
        private void AddFormParameter(System.Data.DataSet poFromDataSet, System.Data.DataSet poToDataSet, string psMainFormTableName, string psColumnName)
        {
            if (poToDataSet.Tables[psMainFormTableName].Columns.Contains(psColumnName) == false)
            {
                poToDataSet.Tables[psMainFormTableName].Columns.Add(psColumnName, poFromDataSet.Tables[psMainFormTableName].Columns[psColumnName].DataType);
            }
            
            poToDataSet.Tables[psMainFormTableName].Rows[0][psColumnName] = poFromDataSet.Tables[psMainFormTableName].Rows[0][psColumnName];
        }

        /// <summary>
        /// A same-named table is swapped whole rather than merged by rows: a form ITEMS table with
        /// 3 rows and an incoming ITEMS with 1 row leaves 1 row. Copy is needed because a DataTable
        /// can belong to only one DataSet.
        /// </summary>
        private void AddFormTable(System.Data.DataSet poFormDataSet, System.Data.DataTable poNewDataTable)
        {
            // looks if the table is already there, if it is, just add a new one on top...
            if (poFormDataSet.Tables.Contains(poNewDataTable.TableName) == true)
            {
                poFormDataSet.Tables.Remove(poNewDataTable.TableName);
                poFormDataSet.Tables.Add(poNewDataTable.Copy());
            }
            else
            {
                poFormDataSet.Tables.Add(poNewDataTable.Copy());
            }
        }

        /// <summary>
        /// Loads the file FORM_DATA points to, which after ProcessForm is that method's output, as
        /// an HTML document that must have a head and a title. For each CONVERTED_DATA_CONTAINERn,
        /// read with the same stop-at-first-gap rule as ProcessForm, it copies id-bearing divs into
        /// that document through AddFormNode. It copies either all of them or only those named in
        /// CONVERTED_DATA_TABLE_NAMESn. The result is saved as a new .html temp file and FORM_DATA
        /// is repointed at it.
        /// </summary>
        private void ProcessParameters(DalviVio.My.Data.ContextParameters poRuntimeContext)
        {
            int lnCounter = 1;
            string lsArgumentContainerName = "CONVERTED_DATA_CONTAINER" + lnCounter;
            string lsArgumentTablesName = "CONVERTED_DATA_TABLE_NAMES" + lnCounter;
            string[] loTableCollection = null;
            ContextFileReference loArgumentContainer = null;
            ContextFileReference loResultContainer = null;
            
            moLogger.WriteLog("parsing through the list of parameters in the context...", C_VERBOSITY_HIGH);

            // Leaves the context unchanged and writes no file.
            if (poRuntimeContext.Contains("FORM_DATA") == false || poRuntimeContext["FORM_DATA"].Type != typeof(ContextFileReference))
            {
                moLogger.WriteLog("no parameter to convert in the form, operation successfull without doing anything...", C_VERBOSITY_HIGH);
                return;
            }
            
            DalviVio.My.HtmlAgilityPack.HtmlDocument loParsedDataFile = null;
            DalviVio.My.HtmlAgilityPack.HtmlNode loApexNode = null;
            DalviVio.My.HtmlAgilityPack.HtmlNode loPreviouslyAddedDocNode = null;

            moLogger.WriteLog("begin reading artifact container file data...", C_VERBOSITY_HIGH);
            loResultContainer = (ContextFileReference)poRuntimeContext["FORM_DATA"].Value;

            // instanciate the HTML document that will hold the data...
            loParsedDataFile = new DalviVio.My.HtmlAgilityPack.HtmlDocument();
            // Keeps tag and attribute names in their source case when the document is saved.
            loParsedDataFile.OptionOutputOriginalCase = true;
            loParsedDataFile.Load(loResultContainer.Path);

            loApexNode = loParsedDataFile.DocumentNode.SelectSingleNode("//head");
            if (loApexNode == null)
            {
                throw new Exception("unable to find the HEAD tag in the file, something is wrong in the file provided...");
            }

            // The XPath //title is absolute, so it finds the first title anywhere in the document;
            // new divs are inserted after it in insertion order.
            loPreviouslyAddedDocNode = loApexNode.SelectSingleNode("//title");
            if (loPreviouslyAddedDocNode == null)
            {
                throw new Exception("unable to find the TITLE tag in the document header, something is wrong in the file provided...");
            }
                
            while (poRuntimeContext.Contains(lsArgumentContainerName) && poRuntimeContext[lsArgumentContainerName].Type == typeof(ContextFileReference))
            {               
                moLogger.WriteLog("begin processing the html template file container in the context parameter named " + lsArgumentContainerName + "...", C_VERBOSITY_HIGH);
                loArgumentContainer = (ContextFileReference)poRuntimeContext[lsArgumentContainerName].Value;

                // check first if the file exist...
                if (string.IsNullOrEmpty(loArgumentContainer.Path))
                {
                    // the file doesn't exist, skip it
                    moLogger.WriteLog("htlml template container in the context parameter named " + lsArgumentContainerName + " does not exist anymore, skipping it...", C_VERBOSITY_HIGH);
                    lnCounter++;
                    lsArgumentContainerName = "CONVERTED_DATA_CONTAINER" + lnCounter;
                    lsArgumentTablesName = "CONVERTED_DATA_TABLE_NAMES" + lnCounter;
                    continue;
                }

                // get the list of tables that need to be merge with the incomming data (client side)
                if (poRuntimeContext.Contains(lsArgumentTablesName) == true && poRuntimeContext[lsArgumentTablesName].Type == typeof(string) && !string.IsNullOrEmpty(((string)poRuntimeContext[lsArgumentTablesName].Value).ToString()))
                {
                    string lsTableList = ((string)poRuntimeContext[lsArgumentTablesName].Value).ToString();

                    moLogger.WriteLog("htlml template container in the context parameter named " + lsArgumentTablesName + ", list to merge from is " + lsTableList, C_VERBOSITY_HIGH);
                    // Same untrimmed comma split as in ProcessForm, but entries here are exact div
                    // ids only, with no * prefix form.
                    loTableCollection = lsTableList.Split(',');
                }
                else
                {
                    // set this to null to save time later. it means we want to use everything, so we don't need to go methodically through every single item
                    moLogger.WriteLog("htlml template container in the context parameter named " + lsArgumentTablesName + " not found, will merge from all nodes in the container...", C_VERBOSITY_HIGH);
                    loTableCollection = null;
                }

                DalviVio.My.HtmlAgilityPack.HtmlDocument loTransferredData = null;
    
                loTransferredData = new DalviVio.My.HtmlAgilityPack.HtmlDocument();
                loTransferredData.OptionOutputOriginalCase = true;
                loTransferredData.Load(loArgumentContainer.Path);

                if (loTableCollection == null || loTableCollection.Length == 0)
                {
                    // we just start at the root node and take everything...
                    System.Collections.Generic.IEnumerable<DalviVio.My.HtmlAgilityPack.HtmlNode> loHtmlNodes = loTransferredData.DocumentNode.SelectNodes("//div[@id]");
                    // SelectNodes gives null rather than an empty set when nothing matches.
                    // //div[@id] also matches divs nested in other matched divs, so a nested div
                    // is merged again on its own after its parent. Each node is cloned before it
                    // is handed on.
                    if (loHtmlNodes != null)
                    {
                        foreach (DalviVio.My.HtmlAgilityPack.HtmlNode loHtmlNode in loHtmlNodes)
                        {
                            moLogger.WriteLog("merging the tag named " + loHtmlNode.Id, C_VERBOSITY_HIGH);
                            AddFormNode(loParsedDataFile, loHtmlNode.Clone(), ref loApexNode, ref loPreviouslyAddedDocNode);
                        }
                    }
                }
                else
                {
                    // select only the table names that match...
                    foreach (string lsTableName in loTableCollection)
                    {
                        moLogger.WriteLog("merging the tag named " + lsTableName, C_VERBOSITY_HIGH);
                        // The id is placed inside the XPath string literal as is, so an id
                        // containing a single quote makes the expression invalid; an id with no
                        // matching div is skipped.
                        DalviVio.My.HtmlAgilityPack.HtmlNode loHtmlNode = loTransferredData.DocumentNode.SelectSingleNode("//div[@id='" + lsTableName + "']");
                        if (loHtmlNode != null)
                        {
                            AddFormNode(loParsedDataFile, loHtmlNode.Clone(), ref loApexNode, ref loPreviouslyAddedDocNode);
                        }
                    }
                }

                // move to the next file...
                lnCounter++;
                lsArgumentContainerName = "CONVERTED_DATA_CONTAINER" + lnCounter;
                lsArgumentTablesName = "CONVERTED_DATA_TABLE_NAMES" + lnCounter;
            }

            // serialize the dataset after processing and change the value of the workflow context parameter to what it should be
            string lsFileName = System.Guid.NewGuid().ToString() + ".html";
            // FORM_DATA ends up pointing at this .html file, and that is the reference Merge
            // returns in the context.
            string lsFilePath = moSettings.TempFilesPath + "\\" + lsFileName;
            FileInfo loResultingFileInfo;
           
            moLogger.WriteLog("start writing resulting data to " + lsFilePath, C_VERBOSITY_HIGH);
            loParsedDataFile.Save(lsFilePath);
            
            loResultingFileInfo = new FileInfo(lsFilePath);

            // modify the saved object...
            ContextFileReference loTempResultedFormData = (ContextFileReference) poRuntimeContext["FORM_DATA"].Value;
            loTempResultedFormData.Size = loResultingFileInfo.Length;
            loTempResultedFormData.Path = lsFilePath;
            loTempResultedFormData.DateLastModified = System.DateTime.Now.ToUniversalTime();
            poRuntimeContext.Update("FORM_DATA");

            moLogger.WriteLog("ok, new form file saved...", C_VERBOSITY_HIGH);
        }

        /// <summary>
        /// If the target has a div with the same id, only its inner HTML is replaced and that div
        /// keeps its own attributes. Otherwise the node becomes a child of the head element right
        /// after the last insertion, and the ref moves to it. For example, new divs A then B land
        /// as title, A, B. The refs carry this position across every container of one
        /// ProcessParameters run.
        /// </summary>
        private void AddFormNode(DalviVio.My.HtmlAgilityPack.HtmlDocument poRootNode, DalviVio.My.HtmlAgilityPack.HtmlNode poNewNode, ref DalviVio.My.HtmlAgilityPack.HtmlNode poApexNode, ref DalviVio.My.HtmlAgilityPack.HtmlNode poPreviouslyAddedDocNode)
        {
            DalviVio.My.HtmlAgilityPack.HtmlNode loCurrentForm = poRootNode.DocumentNode.SelectSingleNode("//div[@id='" + poNewNode.Id + "']");
            
            if (loCurrentForm != null)
            {
                // there is no automatic replace method for nodes :-((
                loCurrentForm.InnerHtml = poNewNode.InnerHtml;
            }
            else
            {
                poApexNode.InsertAfter(poNewNode, poPreviouslyAddedDocNode);
                poPreviouslyAddedDocNode = poNewNode;
            }
        }

        /// <summary>
        /// Deletes files directly in the folder, not in subfolders, whose local last write time is
        /// older than now minus the given hours. With 1.5 hours at 12:00, a file written at 10:29
        /// goes and one written at 10:31 stays. An exception from Delete, such as for a file in
        /// use, ends the loop and aborts the whole Merge through its catch.
        /// </summary>
        private void DeleteFiles(string psDirectoryName, double pnHourRange)
        {
            DirectoryInfo loWorkingDirectory = new DirectoryInfo(psDirectoryName);
            
            foreach (FileInfo loFileInfo in loWorkingDirectory.EnumerateFiles())
            {
                if (loFileInfo.LastWriteTime < System.DateTime.Now.AddHours(-pnHourRange))
                {
                    loFileInfo.Delete();
                }
            }
        }
    }
}
